/// <summary>
/// Engine layer numbers Boss compares with gameObject.layer; the same numbers as GlobalLayer.
/// The player's shots are on the projectile layer.
/// </summary>
public enum eLayerType
{
	LAYER_PLAYER = (int)eUnitType.MAINCHARACTER,
	LAYER_PLAYER_ATTACK = (int)eUnitType.PROJECTILE,
}
