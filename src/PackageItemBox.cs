/*
 * One package entry: it shows the package image and buy label, starts a payment when pressed, and
 * on success reports its row index through the callback. GroupPackage creates it and sets
 * BuyState.
 */
using UnityEngine;
using System;

public class PackageItemBox : MonoBehaviour {
	public delegate void OnPackageHandler(int index);

	public tk2dUILayout item;
	public tk2dSprite img;
	public tk2dTextMesh buyText;
	
	OnPackageHandler onBuy;
	int packageIndex;
	int packagePrice;
	/// <summary>
	/// Set by GroupPackage when the package is already owned; this class never reads it.
	/// </summary>
	bool buyState;
	
	public bool BuyState {
		get { return buyState; }
		set { buyState = value; }
	}

	/// <summary>
	/// index is a row position in st_package, not the row's Index field.
	/// </summary>
	public void Init(int index, OnPackageHandler handler) {
		DataManager dataMgr = DataManager.Instance;
		DataTable data = dataMgr.dataTable;

		this.packageIndex = index;
		onBuy = handler;

		img.SetSprite(data.st_package[index].NameKey);
		buyText.text = DataManager.Instance.GetString("ST_CHARACTERS_SHOP_000001");
	}
	
	public void OnBuyButton() {
		DataManager dataMgr = DataManager.Instance;
		DataTable data = dataMgr.dataTable;

		packagePrice = 0;
		int itemIndex = 0;
		string itemName = string.Empty;

		// The payment call receives the item's Index and price as strings with quantity "1"; the
		// result arrives in BuyPackage.
		packagePrice = data.st_package[packageIndex].price;
		itemIndex = data.st_package[packageIndex].Index;
		itemName = dataMgr.GetString(data.st_package[packageIndex].NameKey);
		GallenexMgr.Instance.Gallenex_Pay_Console(itemIndex.ToString(), packagePrice.ToString() , "1", itemName, "1", string.Empty, string.Empty, BuyPackage);
		
		// The click sound is chosen by scene type, and other scene types play none.
		if(DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE) {
			MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		} else if(DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE) {
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
		}
	}
	
	/// <summary>
	/// packagePrice is the field filled in OnBuyButton, so a result is expected only after a press.
	/// A failure shows the error popup and skips the callback. A success shows the confirmation,
	/// logs the price under "Package" plus the row index, plays the sound and then notifies onBuy.
	/// </summary>
	void BuyPackage(bool success, string ssid, string pbid) {
		if(!success) {
			PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_PURCHASE_JEWEL_000007", "ST_PURCHASE_JEWEL_000008");
			return;
		}
		
		PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_PURCHASE_JEWEL_000001", "ST_PURCHASE_JEWEL_000002");
		UmengMgr.PayItem(packagePrice, "Package"+packageIndex.ToString(), 1, 0.0, UmengMgr.PaySource.AppStore);
		
		if(DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE) {
			MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		} else if(DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE) {
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		}
		
		if(onBuy != null) {
			onBuy(packageIndex);
		}

	}
}
