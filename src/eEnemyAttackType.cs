/*
 * Enumerates enemy attack kinds with explicit values, with NONE as 0.
 */
using UnityEngine;

public enum eEnemyAttackType
{
	NONE = 0,
	NORMAL = 1,
	LASER = 2,
	APPROACH = 3,
	STRAIGHT = 4
}
