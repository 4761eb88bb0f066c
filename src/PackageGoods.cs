/*
 * Holds two package indices and forwards a press on either button to a handler together with a
 * shared index list. PresentUpdate sets the image to the first unbought present for the open store
 * cover's type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PackageGoods : MonoBehaviour {
	public delegate void OnGoodsHandler(int index, List<int> indexList);
	
	public tk2dSprite imgSprite;

	OnGoodsHandler	onGoods;
	int	oneDayPackIndex;
	int	packageIndex;
	List<int> indexList;

	/// <summary>
	/// The values are stored before the refresh, and the handler is called only from the button
	/// methods.
	/// </summary>
	public void SetPackage(int index1, int index2, List<int> list, OnGoodsHandler handler) {
		oneDayPackIndex = index1;
		packageIndex = index2;
		indexList = list;
		onGoods = handler;
		
		PresentUpdate();
	}

	void OnGoods_1() {
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		
		if(onGoods != null) {
			onGoods(oneDayPackIndex, indexList);
		}
	}
	
	void OnGoods_2() {
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		
		if(onGoods != null) {
			onGoods(packageIndex, indexList);
		}
	}

	public void PresentUpdate() {
		if(imgSprite == null) {
			return;
		}

		DataTable data = DataManager.Instance.dataTable;
		
		GameObject tempPrefab = PopupManager.Instance.FindSavePrefab("PackageStore");
		PackageStorePopup packageStore = null;
		
		// When no store instance is saved, one is opened in GROUP state and cancelled at once, so
		// that PackageBuyState can be queried below.
		if(tempPrefab == null) {
			tempPrefab = PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, PackageStorePopup.PACKAGE_STATE.GROUP);
			tempPrefab.GetComponent<PackageStorePopup>().OnCancel();
		}
		
		packageStore = tempPrefab.GetComponent<PackageStorePopup>();

		GameObject storeCoverPrefab = PopupManager.Instance.FindSavePrefab("StoreCover");
		StoreCoverPopup storeCoverPopup = null;
		List<int> presentList = new List<int>();
		// With no cover popup or another popup type, the list stays empty and the image is left
		// unchanged.
		if(storeCoverPrefab != null) {
			storeCoverPopup = storeCoverPrefab.GetComponent<StoreCoverPopup>();
			
			switch(storeCoverPopup.PopupType) {
			case StoreCoverPopup.POPUPTYPE.CHARACTER:
			case StoreCoverPopup.POPUPTYPE.MAINCHARACTER:
			case StoreCoverPopup.POPUPTYPE.SUBCHARACTER:
				presentList = DataManager.Instance.dataTable.st_constant_value[0].CharacterPresent;
				break;
			case StoreCoverPopup.POPUPTYPE.PARTS:
				presentList = DataManager.Instance.dataTable.st_constant_value[0].PartsPresent;
				break;
			}
		}
		
		// The first present that is not bought and has a matching package row sets the sprite and
		// ends the search.
		for(int i = 0; i < presentList.Count; ++i) {
			int presentIndex = presentList[i];
			
			if(packageStore.PackageBuyState(presentIndex) == false) {
				for(int j = 0; j < data.st_package.Count; j++) {
					if(presentIndex == data.st_package[j].Index) {
						imgSprite.SetSprite(data.st_package[j].NameKey);
						return;
					}
				}
			}
		}
	}
}
