/// <summary>
/// Engine layer numbers BigEnemy compares with gameObject.layer; the same numbers as GlobalLayer.
/// NON_TARGET is the item-pickup dummy, which enemies ignore (Enemy ignores layer 20 too).
/// </summary>
public enum eDefineLayer
{
	MAIN_UNIT = (int)eUnitType.MAINCHARACTER,
	NON_TARGET = (int)eUnitType.ITEM_COLLISION,
}
