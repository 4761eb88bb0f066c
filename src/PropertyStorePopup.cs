/*
 * Jewel store popup. Start fills each row's labels from the shop money table. OnJewelBuy sends the
 * selected row's shop index, price, count and name to a payment call, and SDKBuy handles the
 * result. On success, SDKBuy plays a sound, shows a confirmation, credits the jewels through
 * JewelBuyCount and reports the purchase. On failure, it shows a message instead. Either way, the
 * toggle selection is cleared.
 */
using UnityEngine;

public class PropertyStorePopup : BasePopup
{
	[System.Serializable]
	public struct PropertyState
	{
		public int shopIndex;
		public tk2dTextMesh name;
		public tk2dTextMesh jewel;
		public tk2dTextMesh cash;
	}

	public tk2dUIToggleButtonGroup jewelToggle;
	public tk2dTextMesh titleText;
	
	/// <summary>
	/// Rows are matched by position to st_shop_money entries, so this list needs at least as many
	/// entries as the table.
	/// </summary>
	public System.Collections.Generic.List<PropertyStorePopup.PropertyState> jewelList = new System.Collections.Generic.List<PropertyStorePopup.PropertyState>();

	private tk2dTextMesh myJewel;

	private void Start()
	{
		DataManager instance = DataManager.Instance;
		if (DataManager.Instance == null)
		{
			return;
		}

		int count = instance.dataTable.st_shop_money.Count;
	
		for (int i = 0; i < count; i++) {
			PropertyStorePopup.PropertyState item = jewelList [i];
			item.shopIndex = instance.dataTable.st_shop_money [i].ShopIndex;
			// The key is built by appending i+1 to the prefix, so row 0 uses a key ending in 1.
			item.name.text = instance.GetString ("ST_SHOP_JEWEL_NAME_00000" + (i + 1), 0);
			item.jewel.text = instance.GetShopMoneyBuyCount (item.shopIndex).ToString ();
			// Integer division drops the remainder, so a price of 1050 displays as 10.
			int won = instance.GetShopMoneyPrice (item.shopIndex) / 100;
			item.cash.text = won.ToString () + instance.GetString ("ST_WON", 0);
			// PropertyState is a struct, so item is a copy; writing it back is what keeps the new
			// shopIndex.
			jewelList [i] = item;
		}
	}

	public override void OnCancel ()
	{
		base.OnCancel ();
		if(GameSceneManager.Instance == null)
		{
			return;
		}
		// The in-game store UI is hidden only when the result screen isn't showing.
		if(GameSceneManager.Instance.gamePropertyStoreUI.gameObject.activeSelf == true 
		   && GameSceneManager.Instance.resultUI.gameObject.activeSelf == false)
		{
			GameSceneManager.Instance.gamePropertyStoreUI.gameObject.SetActive(false);
		}

		if (GameSceneManager.Instance.respawnUI != null 
		    && GameSceneManager.Instance.respawnUI.gameObject.activeSelf == true)
		{
			GameSceneManager.Instance.respawnUI.ResetCountDown();
		}
	}

	public void OnJewelBuy()
	{
		// A negative SelectedIndex means no row is selected, so nothing is bought.
		if (this.jewelToggle.SelectedIndex < 0)
			return;
		int num = this.jewelList[this.jewelToggle.SelectedIndex].shopIndex;
		
		string realMoney = DataManager.Instance.GetShopMoneyPrice(num).ToString();
		string count = DataManager.Instance.GetShopMoneyBuyCount(num).ToString();
		string productName = DataManager.Instance.GetShopMoneyName(num);
		GallenexMgr.Instance.Gallenex_Pay_Console(num.ToString(), realMoney, "1", productName, count, string.Empty, string.Empty, SDKBuy);
	}


	private void SDKBuy(bool success, string ssid, string pbid)
	{
		// The row is read again from the toggle when the callback arrives, so the selection must
		// still be set at that point.
		if( jewelToggle.SelectedIndex == -1)
			return;

		if(!success)
		{
			PopupManager.Instance.OpenPopup("Default", 2, null, null, new object[]
			                                {
				"ST_PURCHASE_JEWEL_000007",
				"ST_PURCHASE_JEWEL_000008"
			});
			jewelToggle.SelectedIndex = -1;
			return;
		}
		if(gameSound == null)
			SetSound();
		
		gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		
		PopupManager.Instance.OpenPopup("Default", 2, null, null, new object[]
		                                {
			"ST_PURCHASE_JEWEL_000001",
			"ST_PURCHASE_JEWEL_000002"
		});
		// The credited count and the reported price both come from the selected row's shop index.
		int num = DataManager.Instance.GetShopMoneyBuyCount(jewelList[jewelToggle.SelectedIndex].shopIndex);
		JewelBuyCount(num);
		int price = DataManager.Instance.GetShopMoneyPrice(jewelList[jewelToggle.SelectedIndex].shopIndex);
		UmengMgr.Pay(price, num, UmengMgr.PaySource.AppStore);
		jewelToggle.SelectedIndex = -1;
	}

	private void JewelBuyCount(int cnt)
	{
		AccountData.AccountDataInfo accountData = DataManager.Instance.GetAccountData;
		accountData.SaveJewel(cnt);
		if(myJewel == null)
		{
			// The jewel label is located by name on first use and cached afterwards.
			GameObject obj = GameObject.Find("MyJewelText") as GameObject;
			myJewel = obj.GetComponent<tk2dTextMesh>();
		}
		
		myJewel.text = accountData.jewel.Value.ToString();

		DataManager.Instance.SaveToPlayerPrefabs();

		if(PopupManager.Instance != null)
		{
			PopupManager.Instance.RefreshItemShopTotalMoney();
		}

	}
}
