/*
 * Tutorial step that adds one of each of the first three shop items to the account's item data,
 * then ends at once without waiting for the player.
 */
using UnityEngine;
using System;

public class AddItemStep : BaseTutorialStep
{
	public int itemCount;
	public override void StepIn(System.Action endDelegate)
	{
		base.StepIn(endDelegate);
		// Each read-then-write raises one slot by one, so a slot holding 5 becomes 6.
		uint count = DataManager.Instance.GetAccountData.itemData.shopItem[0].Value;
		DataManager.Instance.GetAccountData.itemData.shopItem[0].Value = count + 1;
        count = DataManager.Instance.GetAccountData.itemData.shopItem[1].Value;
        DataManager.Instance.GetAccountData.itemData.shopItem[1].Value = count + 1;
        count = DataManager.Instance.GetAccountData.itemData.shopItem[2].Value;
        DataManager.Instance.GetAccountData.itemData.shopItem[2].Value = count + 1;
        
		onEnd();
	}
	public override void StepOut()
	{
		base.StepOut();
	}
}
