/*
 * Drives the main and sub equip buttons for a character in the main menu. Init stores three
 * callbacks only while each field is still null, so later calls keep the first ones. Render
 * decides which buttons and notices show from the account's main and sub indices and ownership.
 * OnEquipActive opens and closes the equip animation. The select handlers either open a purchase
 * popup for an unowned character while the store cover is shown, or run the equip callback.
 * MainPurchase and SubPurchase equip only if the character is owned after the purchase callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterEquipButton:MonoBehaviour {
	
public GameObject mainBtn;
public GameObject subBtn;
public GameObject mainNotice;
public GameObject subNotice;	

public Animator equipAnim;
	
public tk2dSpriteAnimator equipAnimator1;
public tk2dSpriteAnimator equipAnimator2;	
	
public Action onPurchaseAction;
public Action onEquipMainAction;
public Action onEquipSubAction;


private int _currentIndex;
	
public int CurrentIndex{ 
	get{
		return _currentIndex;
	}set{
		_currentIndex = value;
	}
}

public void Init(Action purchaseAction, Action mainAction, Action SubAction) {
	if(onPurchaseAction == null) {
		onPurchaseAction = purchaseAction;
	}
	
	if(onEquipMainAction == null) {
		onEquipMainAction = mainAction;
		// += builds a multicast delegate, so the caller's action runs first and EquipButtonClose
		// second.
		onEquipMainAction += EquipButtonClose;
	}
	
	if(onEquipSubAction == null) {
		onEquipSubAction = SubAction;
		onEquipSubAction += EquipButtonClose;
	}
		equipAnim.gameObject.SetActive(false);
		// The animation object is hidden in every case, and the Animator component is disabled
		// only for tutorialComplete values 0 and 4.
		if (DataManager.Instance.GetAccountData.tutorialComplete.Value == 0 || DataManager.Instance.GetAccountData.tutorialComplete.Value == 4) {
			equipAnim.enabled = false;
		} else {
			equipAnim.enabled = true;
		}
		
}

public void Render(int index) {
	DataManager dataManager = DataManager.Instance;
	DataTable dataTable = dataManager.dataTable;

	int main = (int)dataManager.GetAccountData.mainCharacterIndex.Value;
	int sub = (int)dataManager.GetAccountData.subCharacterIndex.Value;
	// index is a row in st_character, while charIndex is that row's Index, the value stored as
	// main or sub.
	int charIndex = dataTable.st_character[index].Index;

	// With nothing equipped, both buttons show and no notice.
	if(main == 0 && sub == 0) {
		SelectButton(true, true);
		return;
	}

	// An equipped main character hides the main button and shows its notice, and likewise for sub.
	// An unowned character passes (false, false), which SelectButton treats like (true, true).
	if(dataManager.GetAccountData.FindCharacterFromList(charIndex)) {
		if(main == charIndex) {
			SelectButton(false, true);
		} else if(sub == charIndex) {
			SelectButton(true, false);
		} else {
			SelectButton(true, true);
		}
	} else {
		SelectButton(false, false);
	}
}

public void SelectButton(bool main, bool sub) {
	// && binds tighter than ||, so equal flags show both buttons with no notices; otherwise each
	// hidden button's notice appears in its place.
	if (!main && !sub || (main && sub)) {
		mainBtn.SetActive(true);
		subBtn.SetActive(true);
		SelectNotice(false, false);
	} else {
		mainBtn.SetActive(main);
		subBtn.SetActive(sub);
		SelectNotice(!main, !sub);
	}
}

public void SelectNotice(bool main, bool sub) {
	mainNotice.SetActive(main);
	subNotice.SetActive(sub);
}

void OnEquipActive() {
	DataManager dataManager = DataManager.Instance;
	DataTable dataTable = dataManager.dataTable;
	
	MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04",eSoundType.FX);
	
	// Uses the pilot manager's current pilot, not the index last passed to Render.
	int currPilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
	int charIndex = dataTable.st_character[currPilot].Index;
	// An unowned character opens the character state popup unless the store cover is active, in
	// which case the animation toggles as for an owned one.
	if(!dataManager.GetAccountData.FindCharacterFromList(charIndex)) {
		GameObject storeCover = PopupManager.Instance.FindSavePrefab("StoreCover");
		if(storeCover == null || !storeCover.activeSelf) {
			MainMenuScene.Instance.lowerViewManager.slotView.OnCharacterStatePopup();
			return;
		}
	}
	
	// Toggles: a hidden animation stops both sprite animators and plays "Start", and a shown one
	// is closed.
	bool isActive = equipAnim.gameObject.activeSelf;
	if(!isActive) {
		equipAnimator1.Stop();
		equipAnimator2.Stop();
		equipAnim.gameObject.SetActive(true);
		equipAnim.SetTrigger("Start");
	} else {
		EquipButtonClose();
	}
}

public void EquipButtonClose() {
	// Restarts the sprite animators stopped in OnEquipActive and plays "Back".
	equipAnimator1.Play();
	equipAnimator2.Play();	
	
	if(equipAnim.gameObject.activeSelf) {
		equipAnim.SetTrigger("Back");
	}
	
	if (gameObject.activeSelf) {
		// Unity cannot start a coroutine on an inactive GameObject, so the delayed hide is skipped
		// in that case.
		StartCoroutine(EquipFalse());
	}
}
IEnumerator EquipFalse() {
	// The 0.3 second wait lets the "Back" animation play before the object is hidden.
	yield return new WaitForSeconds(0.3f);
	equipAnim.gameObject.SetActive(false);
}
void OnMainSelectBtn() {
	GameObject storeCover = PopupManager.Instance.FindSavePrefab("StoreCover");
	// Only with the store cover active is an unowned character offered for purchase, with
	// MainPurchase as the popup's OK callback.
	if(storeCover != null && storeCover.activeSelf) {

		int currPilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
		int charIndex = DataManager.Instance.dataTable.st_character[currPilot].Index;
		if(!DataManager.Instance.GetAccountData.FindCharacterFromList(charIndex)) {
			int buyPrice = DataManager.Instance.GetShopCharacterCashForBuy(charIndex);
			PopupManager.Instance.OpenPopup("Purchase", 0, MainPurchase, null, "ST_PURCHASE_0000002", buyPrice);
			return;
		}
	}

	if(onEquipMainAction != null) {
		onEquipMainAction();
	}
}
void MainPurchase() {

	if(onPurchaseAction != null) {
		onPurchaseAction();
	}
	
	int currPilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
	int charIndex = DataManager.Instance.dataTable.st_character[currPilot].Index;
	// Equipping happens only if the character is in the owned list by the time onPurchaseAction
	// returns.
	if (!DataManager.Instance.GetAccountData.FindCharacterFromList(charIndex)) {
		return;
	}else {
		if(onEquipMainAction != null) {
			onEquipMainAction();
		}
	}
}

void OnSubSelectBtn() {
	GameObject storeCover = PopupManager.Instance.FindSavePrefab("StoreCover");
	// Same purchase path as OnMainSelectBtn, but SubPurchase is the OK callback.
	if(storeCover != null && storeCover.activeSelf) {
		int currPilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
		int charIndex = DataManager.Instance.dataTable.st_character[currPilot].Index;
		if(!DataManager.Instance.GetAccountData.FindCharacterFromList(charIndex)) {
			int buyPrice = DataManager.Instance.GetShopCharacterCashForBuy(charIndex);
			PopupManager.Instance.OpenPopup("Purchase", 0, SubPurchase, null, "ST_PURCHASE_0000002", buyPrice);
			return;
		}
	}
	
	if(onEquipSubAction != null) {
		onEquipSubAction();
	}
}
void SubPurchase() {
		
	if(onPurchaseAction != null) {
		onPurchaseAction();
	}
	
	int currPilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
	int charIndex = DataManager.Instance.dataTable.st_character[currPilot].Index;
	// As in MainPurchase, the sub equip action runs only once ownership is confirmed.
	if (!DataManager.Instance.GetAccountData.FindCharacterFromList(charIndex)) {
		return;
	}else {
		if(onEquipSubAction != null) {
			onEquipSubAction();
		}
	}
	
	
}
}
