/// <summary>
/// Engine layer numbers Item compares with gameObject.layer; the same numbers as GlobalLayer.
/// ITEM_COLLISION is the main character's item-pickup dummy.
/// </summary>
public enum eCollisionLayer
{
	ITEM_COLLISION = (int)eUnitType.ITEM_COLLISION,
}
