/*
 * Controls the select and purchase buttons for the pilot at curPilot. Init sets the compare label
 * from the account's main and sub characters and hands three callbacks to CharacterEquipButton.
 * Render then decides which of main, sub or buy choices apply to that row. Purchasing adds the
 * character to the account, deducts jewels, saves, and refreshes the pilot sprites, the upper view
 * and the store cover popup. The compare button toggles isView and calls the refresh action given
 * to Init.
 */
using UnityEngine;

public class PropertyButton : MonoBehaviour {
	public GameObject nowEquipBtn;		//현재 선택캐릭터
	public tk2dTextMesh compareText;	//스펙 미리보기
	public tk2dTextMesh nowEquipText;	//현재 선택중
	public CharacterEquipButton equipButton;

	/// <summary>
	/// Row position in the character table, set by Render and read later by the select and purchase
	/// handlers.
	/// </summary>
	private int curPilot;
	private bool isView;
	/// <summary>
	/// Decides whether CharacterStore also selects the purchased pilot as main: true via the
	/// purchase popup, false on the direct path.
	/// </summary>
	private bool isStore;
	private System.Action refresh;

	public void Init(int index, System.Action action, ref bool tag){
		refresh = action;
		DataManager dataMgr = DataManager.Instance;

		// With no main character the label offers base specs; once a main character is set the
		// second condition always holds, so isView becomes true whatever the sub character is.
		if(dataMgr.GetAccountData.mainCharacterIndex.Value == 0){
			isView = false;
			compareText.text = dataMgr.GetString("ST_CHARACTERS_SHOP_000010", 0); // 기본스펙 보기
		}else if(dataMgr.GetAccountData.subCharacterIndex.Value == 0 
		|| (dataMgr.GetAccountData.mainCharacterIndex.Value != 0 && dataMgr.GetAccountData.subCharacterIndex.Value != 0)){
			isView = true;
			compareText.text = dataMgr.GetString("ST_CHARACTERS_SHOP_000009", 0); // 스펙 비교보기
		}
		// The caller receives the same flag through the ref parameter.
		tag = isView;

        nowEquipText.text = dataMgr.GetString("ST_CHARACTERS_SHOP_000012", 0); // 현재 선택중

        // The equip animation stays enabled until tutorialComplete reaches 4.
        if (DataManager.Instance.GetAccountData.tutorialComplete.Value == 4)
        {
            equipButton.equipAnim.enabled = false;
        }
        else
        {
            equipButton.equipAnim.enabled = true;
        }

        // The three callbacks are buy-and-equip, select as main and select as sub.
        equipButton.Init(OnPurchaseNowEquip,MainSelectButton,SubSelectButton);
		Render(index);
	}

	public void Render(int index){
		curPilot = index;
		
		DataManager dataMgr = DataManager.Instance;
		DataTable dataTable = dataMgr.dataTable;

    	int key = (int)dataTable.st_character[index].Index;
		if(dataMgr.GetAccountData.FindCharacterFromList(key)){
			// For owned characters the flags mark which roles can still be chosen: main is false
			// when already main, sub is false when already sub.
			if(key == (int)dataMgr.GetAccountData.mainCharacterIndex.Value){
				SelectBtn(false, true); 			// 메인 선택중
			}else if(key == (int)dataMgr.GetAccountData.subCharacterIndex.Value){
				SelectBtn(true, false); 			// 보조 선택중
			}else{
				SelectBtn(true, true); 				// 메인, 보조 선택하기
			}
			nowEquipBtn.SetActive(false);
			equipButton.gameObject.SetActive(true);
		}else{
			// Unowned: both flags false, which shows nowEquipBtn; for Index 2 the next lines hide
			// it again along with the equip button, so this order matters.
			SelectBtn(false, false);
			// 기본 캐릭터는 장비터치 잠그기
			if (key == 2) {
				nowEquipBtn.SetActive(false);
				equipButton.gameObject.SetActive(false);
			} else {
				equipButton.gameObject.SetActive(true);
			}
		}
		equipButton.EquipButtonClose();
        equipButton.CurrentIndex = index;
	}

	private void SelectBtn(bool main, bool sub){
		// nowEquipBtn is visible only when neither role can be chosen.
		if(main == false && sub == false){
			nowEquipBtn.SetActive(true);
		}else{
			nowEquipBtn.SetActive(false);
		}
		equipButton.SelectButton(main, sub);
	}

	private void MainSelectButton()
	{
		DataManager dataMgr = DataManager.Instance;
		MainMenuScene mainMenu = MainMenuScene.Instance;
		int key = curPilot;
		
		// Both select handlers store the row position curPilot, not the table Index, in the lower
		// view.
		mainMenu.lowerViewManager.MainChar = key;
		MainMenuScene.Instance.lowerViewManager.CharBuy = true;
		
		mainMenu.upperViewManager.OnMainCharacterSelectBtn();
		SelectBtn(false, true);
	}

	private void SubSelectButton()
	{
		DataManager dataMgr = DataManager.Instance;
		MainMenuScene mainMenu = MainMenuScene.Instance;
		int key = (int)dataMgr.dataTable.st_character[curPilot].Index;
		
		mainMenu.lowerViewManager.SubChar = curPilot;
		MainMenuScene.Instance.lowerViewManager.CharBuy = true;
		mainMenu.upperViewManager.OnSubCharacterSelectBtn();
		SelectBtn(true, false);
	}

	//캐릭터 구매  - Coin
	private void OnPurchase(){
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		isStore = true;
		// The price is looked up by table Index; CharacterStore runs only when the popup's OK is
		// taken.
		int characterIndex = (int)DataManager.Instance.dataTable.st_character[curPilot].Index;
		int cash = DataManager.Instance.GetShopCharacterCashForBuy(characterIndex);
		PopupManager.Instance.OpenPopup("Purchase", 0, CharacterStore, null, "ST_PURCHASE_0000002", cash);
	}

	private void OnPurchaseNowEquip(){
		isStore = false;
		CharacterStore();
	}


	private void CharacterStore(){
		DataManager dataMgr = DataManager.Instance;
		DataTable dataTable = dataMgr.dataTable;
		MainMenuScene mainMenu = MainMenuScene.Instance;
		PilotManager pilot = mainMenu.pilotManager;
		
		int characterIndex = (int)dataTable.st_character[curPilot].Index;
		int cash = dataMgr.GetShopCharacterCashForBuy(characterIndex);
		int jewel = (int)dataMgr.GetAccountData.jewel.Value;
		
		mainMenu.lobbySound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		
		// 데이터 계산 관련
		dataMgr.GetAccountData.AddCharacterList(characterIndex);
		// Ownership is recorded and the price subtracted by passing its negation to SaveJewel,
		// before anything is saved.
		dataMgr.GetAccountData.SaveJewel(-cash);
		
        MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();
		// Only the popup path also makes the new pilot the main character, before the save below.
		if(isStore){
			MainSelectButton();
		}
		dataMgr.SaveToPlayerPrefabs();

		UmengMgr.Buy(DataManager.Instance.dataTable.st_character[curPilot].Name, 1, DataManager.Instance.GetShopCharacterCashForBuy(characterIndex));

		// Brightens the bought pilot in the carousel using the same row position.
		pilot.PilotKeyUpdate(curPilot);
		
		mainMenu.upperViewManager.equipBtn.SelectButton(true, true);

		GameObject popUp = PopupManager.Instance.FindSavePrefab("StoreCover");
		StoreCoverPopup storeCoverPopup = popUp.GetComponent<StoreCoverPopup>();
		// Requires a saved StoreCover popup; its state view is re-rendered for the bought row.
		storeCoverPopup.stateMgr.Render(curPilot);
	}

    // 스펙 비교 보기참고
    // 상호 변경
 void OnCompareBtn()
{
	MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
	DataManager dataMgr = DataManager.Instance;
	// Comparison needs both a main and a sub character; otherwise the button does nothing, not
	// even refresh.
	if(dataMgr.GetAccountData.subCharacterIndex.Value == 0
	|| dataMgr.GetAccountData.mainCharacterIndex.Value == 0)
	return;

		isView = !isView;

        if (isView)
        {
			compareText.text = dataMgr.GetString("ST_CHARACTERS_SHOP_000009", 0);
        }
        else
        {
			compareText.text = dataMgr.GetString("ST_CHARACTERS_SHOP_000010", 0);
        }

        if (null != refresh)
        {
            refresh();
        }
    }
}
