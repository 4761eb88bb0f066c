using UnityEngine;


/// <summary>
/// Unnumbered members count up from the one before, so inserting a member shifts every later value.
/// </summary>
public enum eProjectileActionType
{
	NONE = 0,
	STRAIGHT,
	GUIDED,
	ROCKET,
	LASER_BEAM,
	REFRACTION,
	GUIDED_TARGETTING,
	CHANGE_SPEED,
	CHANGE_ANGLE
}
public enum eProjectileDamageType
{
	NONE = 0,
	NORMAL,
	EXPLORSION,
	PIERCING,
	PENETRATE,
	STUN,
	DESTROY_BULLET
}

public enum eProjectileCreateType
{
	BULLET = 0,
	SKILLEFFECT,
	SKILLEFFECT_EFFECT,
	SKILLEFFECT_KILL,
	SKILLEFFECT_TARGET,
	SHOW_UI,
	FX_EFFECT,
	SKILLEFFECT_KILL_NONETARGET
}

public enum eItemType
{
	NONE = 0,
	COIN_1,
	COIN_10,
	SCORE,
	ITEM
}

public enum eFadeType
{
	NORMAL = 0,
	IN,
	OUT	
}


public enum eEnemyType
{
	NORMAL = 0, //특별 공격 이펙트가 없는 .
	OFFENSIVE,	// 공격 시에 특별한 공격 이펙트가 있는 .
	RUSH		// 일시를 멈춰 돌진 하는 것
}
