/*
 * Shows a pilot's name, fuel and power upgrade labels and star count, plus an image of the lobby
 * present package. Render reads the character row and the account's owned copy of that character.
 * PresentUpdate shows the first LobbyPresent package the store reports as not bought.
 * OnQuickPackage opens the store in SOLO state with the LobbyPresent list.
 */
using UnityEngine;
using System.Collections.Generic;

public class NormalInfoText : MonoBehaviour {
	public tk2dSlicedSprite sprite;
	public tk2dSlicedSprite sprite2;
	public tk2dSlicedSprite sprite3;
	
	public tk2dTextMesh nameText;
	public tk2dTextMesh nameText2;
	public tk2dTextMesh nameText3;

	public GameObject[] star;
	
	public tk2dSprite imgSprite;

	public void Init(int index) {
		Render(index);
	    PresentUpdate();
	}

	public void Render(int index) {
		DataManager dataMgr = DataManager.Instance;
		DataTable data = dataMgr.dataTable;
		
		// The upgrade table is indexed by the same row index as st_character.
		DataTable.ST_CHARACTER chData = data.st_character[index];
		AccountData.AccountDataInfo.ChracterData chFindData = dataMgr.GetAccountData.FindCharacter(chData.Index);
		string label = dataMgr.GetString(chData.PilotName, 0);
		dataMgr.GetInGameData.SetTextPopup(sprite, nameText, label);
		
		// An unowned character or level 0 uses UI[0] without the colour prefix. Otherwise the
		// level indexes the UI list, so fuel level 2 shows Fuel.UI[2] after the ^C colour code.
		if(chFindData != null && chFindData.fuel.Value != 0) {
			label = dataMgr.GetString("ST_PIOLOT_UPGRADE_000002", 0) 
			+ " ^CFFC000FF" + data.st_upgrade_pilot[index].Fuel.UI[(int)chFindData.fuel.Value];
			 
		} else {
			label = dataMgr.GetString("ST_PIOLOT_UPGRADE_000002", 0) 
			+ " " + data.st_upgrade_pilot[index].Fuel.UI[0];
		}
		
		dataMgr.GetInGameData.SetTextPopup(sprite2, nameText2, label);
		
		if(chFindData != null && chFindData.power.Value != 0) {
			label = dataMgr.GetString("ST_PIOLOT_UPGRADE_000003", 0) 
			+ " ^CFFC000FF" + data.st_upgrade_pilot[index].Power.UI[(int)chFindData.power.Value];
		} else {
			label = dataMgr.GetString("ST_PIOLOT_UPGRADE_000003", 0) 
			+ " " + data.st_upgrade_pilot[index].Power.UI[0];
		}
		
		dataMgr.GetInGameData.SetTextPopup(sprite3, nameText3, label);
		
		// The first starCount star objects are shown; for example, 3 stars out of 5 objects
		// activates star[0] to star[2].
		int starCount = dataMgr.GetAccountData.GetFindCharacterStarCount(chData.Index);
		for(int i = 0; i < star.Length; ++i) {
			if(starCount > i) {
				star[i].SetActive(true);
			}
			else {
				star[i].SetActive(false);
			}
		}
	}

	public void PresentUpdate() {
		DataTable data = DataManager.Instance.dataTable;
		
		GameObject tempPrefab = PopupManager.Instance.FindSavePrefab("PackageStore");
		// Without a saved store prefab, the image keeps its current sprite.
		if(tempPrefab == null) {
			return;
		}
		
		PackageStorePopup packageStore = tempPrefab.GetComponent<PackageStorePopup>();
		
		// The first unbought present that has a matching package row sets the sprite and ends the
		// search. If every present is bought, the sprite is unchanged.
		for(int i = 0; i < data.st_constant_value[0].LobbyPresent.Count; ++i) {
			int presentIndex = data.st_constant_value[0].LobbyPresent[i];
			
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

	void OnQuickPackage() {
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
			
		DataTable data = DataManager.Instance.dataTable;
		
		List<int> presentList = data.st_constant_value[0].LobbyPresent;
		PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, PackageStorePopup.PACKAGE_STATE.SOLO, 0, presentList);
	}
}
