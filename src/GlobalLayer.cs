/// <summary>
/// Engine layer numbers of the prefabs, as Projectile compares them with gameObject.layer. The
/// unit layers share eUnitType's numbers (the layers are named after it); the other layers take
/// the numbers after it. eLayerType, eDefineLayer and eCollisionLayer name the same numbers.
/// </summary>
public enum GlobalLayer
{
	ENEMY_LAYER = (int)eUnitType.ENEMY,
	PARTS_ENEMY_LAYER = (int)eUnitType.ENEMY_PART,
	BOSS_LAYER = (int)eUnitType.BOSS,
	BIG_ENEMY_LAYER = (int)eUnitType.BIG_ENEMY,

	PROJECTILE_ENEMY_LAYER = 23,
	TEMP_OBJECT = 24,
	OBSTACLE_LAYER = 25,
	OBSTACLE_UI_LAYER = 26,
}
