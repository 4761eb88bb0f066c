/*
 * Bit flags for tile flipping and 90-degree rotation.
 */
using UnityEngine;

[System.Flags]
public enum tk2dTileFlags
{
	None = 0,
	/// <summary>
	/// These use bits 24 to 26, leaving the low 24 bits unused by the flags.
	/// </summary>
	FlipX = 1<<24,
	FlipY = 1<<25,
	Rot90 = 1<<26,
}
