/*
 * Builds the scrollable list of package entries, one per row of the package table, and later hides
 * entries whose one-time purchase is already owned. Create makes a small or large prefab for each
 * row and places it under the scroll area's first child. It routes each box's buy callback through
 * GroupBuyItem to the handler that was passed in. GroupUpdateItem indexes itemList by table row,
 * so it depends on Create having filled the list. Removed entries are deactivated and moved under
 * wasteBasket.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupPackage : MonoBehaviour {
	public delegate void OnBuyHandler(int index);
	
	public tk2dTextMesh vipText;
	public tk2dTextMesh title;
	public GameObject wasteBasket;
	public tk2dUIScrollableArea list;
	public List<PackageItemBox> itemList;

	OnBuyHandler onBuy;

	public void Create(GameObject itemL, GameObject itemS, OnBuyHandler hanlder) {
		DataManager dataMgr = DataManager.Instance;
		DataTable data = dataMgr.dataTable;
		
		// The handler is stored only once, so later Create calls keep the first handler.
		if(onBuy == null) {
			onBuy = hanlder;
		}
		
		title.text = DataManager.Instance.GetString("ST_EVENTSHOP_0000003");
		vipText.text = DataManager.Instance.GetString("ST_PACKAGE_SHOP_000010");
		list.Value = 0;
		
		int itemCount = data.st_package.Count;
		
		// Once the list holds at least one box per table row, nothing more is built, so repeated
		// Create calls do not duplicate entries.
		if(itemList.Count >= itemCount) {
			return;
		}
		
		if(itemList == null) {
			itemList = new List<PackageItemBox>();
		}
		
		for(int i = 0; i < itemCount; i++) {
			GameObject packageItem = null;
			
			// A BannerSize of exactly 1 selects the small prefab; any other value selects the
			// large one.
			if(data.st_package[i].BannerSize == 1f) {
				packageItem = Instantiate(itemS) as GameObject;
			} else {
				packageItem = Instantiate(itemL) as GameObject;
			}
			
			packageItem.SetActive(true);
			packageItem.transform.parent = list.transform.GetChild(0);
			packageItem.transform.localPosition = Vector3.zero;
			
			PackageItemBox itemBox = packageItem.GetComponent<PackageItemBox>();
			// The box receives row index i, so its position in itemList matches its row in
			// st_package.
			itemBox.Init(i, GroupBuyItem);
			itemList.Add(itemBox);
		}
	}
	
	void GroupBuyItem(int index) {
		if(onBuy != null) {
			onBuy(index);
		}
	}

	public void GroupUpdateItem() {
		DataManager dataMgr = DataManager.Instance;
		DataTable data = dataMgr.dataTable;
		AccountData.AccountDataInfo dataInfo = dataMgr.GetAccountData;
		
		for(int i = 0; i < data.st_package.Count; ++i) {
			if(data.st_package[i].OnlyOnePurchase) {
				if(data.st_package[i].Character != 0 && dataInfo.FindCharacterFromList(data.st_package[i].Character)) {
					itemList[i].BuyState = true;
					ItemRemove(i);
				}
				else if(data.st_package[i].WeaponParts != 0 && dataInfo.FindWeaponPartsList(data.st_package[i].WeaponParts)) {
					itemList[i].BuyState = true;
					ItemRemove(i);
				}
				else if(data.st_package[i].Index == 19 && dataInfo.itemData.PackageBox_19) {
					itemList[i].BuyState = true;
					ItemRemove(8);
				}
				else if(data.st_package[i].Index == 7 && dataInfo.itemData.PackageBox_7) {
					itemList[i].BuyState = true;
					ItemRemove(5);
				}
				else {
					// Entries still for sale are removed and registered again as fixed-size layout
					// items.
					list.ContentLayoutContainer.RemoveLayout(itemList[i].item);
					list.ContentLayoutContainer.AddLayout(itemList[i].item, tk2dUILayoutItem.FixedSizeLayoutItem());
				}
			} else {
				list.ContentLayoutContainer.RemoveLayout(itemList[i].item);
				list.ContentLayoutContainer.AddLayout(itemList[i].item, tk2dUILayoutItem.FixedSizeLayoutItem());
			}
		}
	}
	
	/// <summary>
	/// The object is hidden and reparented rather than destroyed, so the itemList positions stay
	/// valid.
	/// </summary>
	void ItemRemove(int index) {
		list.ContentLayoutContainer.RemoveLayout(itemList[index].item);
		itemList[index].item.gameObject.SetActive(false);
		itemList[index].item.transform.parent = wasteBasket.transform;
	}
}
