/*
 * Fills the row of AccountMaterial slots from the upgrade-material table, with slot i showing
 * table row i, and keeps their icons and counts in step with the account. A slot's purchase calls
 * BuyMaterial, which starts CountingText to add the sale quantity and animate the count, then
 * saves and redraws. Render can also play the upgrade animation on up to two slots, and
 * ShortageMaterial plays one slot's shortage animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AccountMaterialMgr : MonoBehaviour
{
	public tk2dTextMesh title;
	public AccountMaterial[] accountMaterialList;
	
	private List<DataTable.ST_UPGRADE_MATERIAL> _upgradeMaterialList;
	
	/// <summary>
	/// Caches the table list. Init, Render and CountingText index into it, so Awake must have run
	/// before they are called.
	/// </summary>
	private void Awake ()
	{
		if (_upgradeMaterialList == null)
		{
			_upgradeMaterialList = DataManager.Instance.dataTable.st_upgrade_material;
		}
	}
	
	public void Init ()
	{
		DataManager dataManager = DataManager.Instance;
		DataTable dataTable = dataManager.dataTable;
		
		title.text = dataManager.GetString("ST_PIOLOT_UPGRADE_000010");
		
		// Each slot needs a table row at the same position, so the table must have at least as
		// many rows as there are slots.
		for (int i=0; i<accountMaterialList.Length; i++)
		{
			int index = _upgradeMaterialList[i].Index;
			accountMaterialList[i].Init(index, BuyMaterial);
			
			int priceCount = dataTable.st_upgrade_material[i].SaleCount;
			string textStr = dataManager.GetString("ST_CHARACTERS_SHOP_000001");
			accountMaterialList[i].Price.text = string.Format("{0} (x{1})", textStr, priceCount);
		}
		
		Render ();
	}
	
	private void BuyMaterial (int index)
	{
		// StartCoroutine runs CountingText up to its first yield at once, so the account count is
		// already raised when the save and Render below run.
		StartCoroutine(CountingText(index));
		
		DataManager.Instance.SaveToPlayerPrefabs();
		Render ();
	}
	
	public void Render (int slot1 = -1, int slot2= -1)
	{
		AccountData.AccountDataInfo accountData = DataManager.Instance.GetAccountData;
		
		for (int i=0; i<accountMaterialList.Length; i++)
		{
			int count = accountData.GetMaterial(_upgradeMaterialList[i].Index);

			// Zero hides both icon and number, one shows only the icon, and two or more show the
			// icon with its number.
			if (count > 0)
			{
				accountMaterialList[i].Material.SetActive (true);
				
				if (count > 1)
				{
					accountMaterialList[i].Count.gameObject.SetActive (true);
					accountMaterialList[i].Count.text = count.ToString ();
				}
				else
				{
					accountMaterialList[i].Count.gameObject.SetActive (false);
				}
			}
			else
			{
				accountMaterialList[i].Material.SetActive (false);
				accountMaterialList[i].Count.gameObject.SetActive (false);
			}
		}
		
		// slot1 and slot2 are slot positions; -1 means no animation.
		if (slot1 != -1)
		{
			accountMaterialList[slot1].UpgradeAnimPlay();				
		}
		
		if (slot2 != -1)
		{
			accountMaterialList[slot2].UpgradeAnimPlay();
		}
	}
	
	private IEnumerator CountingText (int index)
	{
		DataManager dataManager = DataManager.Instance;
		AccountData.AccountDataInfo accountData = dataManager.GetAccountData;
		
		float t = 0.0F;
		int listIndex = 0;
		
		// Takes the first row with a matching Index; if none matches, slot 0 is used.
		for (int i=0; i<_upgradeMaterialList.Count; i++)
		{
			if (index == _upgradeMaterialList[i].Index)
			{
				listIndex = i;
				
				break;
			}
		}
		
		accountMaterialList[listIndex].ClickAnimPlay();
		
		int saleCount = _upgradeMaterialList[listIndex].SaleCount;
		int saveCount = accountData.GetMaterial(index);
		
		// The new total is stored before the animation starts, so the save does not wait for it.
		accountData.SetMaterial(index, (saveCount + saleCount));
		
		while (t < 0.8f) 
		{
			t += Time.smoothDeltaTime;
			
			// Lerp clamps t to 0..1. With 3 owned and 5 sold, t of 0.4 shows 3 + 0.4 × 5 = 5. The
			// loop ends at t 0.8, short of the total, so the line after it writes the exact sum.
			int count = (int)Mathf.Lerp(saveCount, (saveCount + saleCount), t);
			
			accountMaterialList[listIndex].Count.text = count.ToString ();
			
			yield return 0;
		}
		
		accountMaterialList[listIndex].Count.text = (saveCount + saleCount).ToString();
	}
	
	/// <summary>
	/// index is a slot position here, not a material Index.
	/// </summary>
	public void ShortageMaterial (int index)
	{
		accountMaterialList[index].ShortageMaterialAnimPlay();
	}
}
