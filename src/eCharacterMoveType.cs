/*
 * Enumerates character movement directions, with LEFT and RIGHT as signed values -1 and 1 around
 * IDLE.
 */
using UnityEngine;

public enum eCharacterMoveType
{
	LEFT = -1,
	IDLE = 0,
	RIGHT = 1,
	UP = 2,
	DOWN = 3
}
