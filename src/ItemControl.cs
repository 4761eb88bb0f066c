/*
 * Runs the item-selection popup shown before a stage or a boss raid. Init and ShowSprite reset
 * shared state (selected skill objects, tempMoneyBox prices, cursor, totalMoney preview), and
 * ShowSprite also sets the boss, background, material rewards and enemy power for the selected
 * stage or for the raid. OnSkillButtonDown toggles a slot and deducts or refunds its jewel price
 * from the totalMoney preview only; nothing is saved until OnGameStart calls BuySkill, which uses
 * up owned stock or charges jewels and persists. OnClose and OnCancel discard the preview, and
 * LateUpdate blinks the enemy power text while the stage outranks the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemControl : BasePopup
{
	#region Members
	public tk2dTextMesh itemText; // 팝업 메인 타이틀 텍스트
	public tk2dTextMesh tipText;  // 팝업 서브 타이틀 텍스트 (설명: 팝업 하단 / 아이템 설명:팝업 상단)
	public tk2dTextMesh titleText; // 팝업 서브 타이틀 텍스트
	public tk2dTextMesh countText; // 설명 1개 (현재 Stage 솨수)

	public tk2dSprite backSprite; // 배경 스프라이트
	public tk2dSprite bossImg;   // 보스 이미지
	public tk2dTextMesh enemyPowerText; // 적 파워 텍스트

	public tk2dUIToggleButtonGroup toggleGroup;

	public tk2dUIItem startBtn;

	public tk2dSlicedSprite gainPossibleMaterial;

	public GameObject[] skill; // 스킬 오브젝트

	public GameObject[] cursor; // 커서 오브젝트

	public List<MaterialItem> materialItemList = new List<MaterialItem>(); // 재료 아이템

	public List<tk2dTextMesh> itemPriceText = new List<tk2dTextMesh>(); // 아이템 가격 텍스트

	public List<tk2dTextMesh> itemCountText = new List<tk2dTextMesh>(); // 아이템 수량 텍스트

	public List<tk2dTextMesh> freeText = new List<tk2dTextMesh>(); // 아이템의 무료 문구

	public List<GameObject> priceObject = new List<GameObject>(); // 아이템 가격 표시

	public List<GameObject> countObject = new List<GameObject>(); // 아이템 수량 표시

	private PropertyStore mainProperty;
	private PropertyStore gameProperty;

	/// <summary>
	/// Price recorded per slot when that slot is selected, zero otherwise; index i lines up with
	/// skill[i], cursor[i] and shopItem[i], and BuySkill acts only on slots with a positive entry.
	/// </summary>
	private int[] tempMoneyBox = new int[3]; // 사용하려는 템 갯수 만큼의 재화가 다 있나 확인 하기위해 사용

	/// <summary>
	/// Jewel preview: starts at the account balance and drops as unowned items are picked; BuySkill
	/// reuses it as the total to charge.
	/// </summary>
	private int totalMoney; // 전체의 돈

	/// <summary>
	/// Set by OnSkillButtonDown and read by OnSkillButtonUp to decide whether the pressed skill
	/// object stays active.
	/// </summary>
	private bool isSelectSkill;

	public System.Action onOpenPropertyStoreCoin;

	/// <summary>
	/// Set by ShowSprite; it switches to raid visuals, skips the power check in OnGameStart and
	/// changes what OnCancel opens next.
	/// </summary>
	private bool isBossItem = false; // 보스 레이드 진입시..

	/// <summary>
	/// Assigned only in ShowSprite, while BuySkill, OnSkillButtonDown and LateUpdate read it, so
	/// ShowSprite has to run before them.
	/// </summary>
	private DataManager Dm;

	// 적파워 값
	private int stageEnemyPower;
	// 유저 적파워값
	private int playerEnemyPower;

	// 적파워 레이어 연출 변수
	private float enemypowerTime;

	// 보스 이미지 Origin 위치
	private Vector3 bossImgOriginPos = Vector3.zero;
	// 백그라운드 이미지 Origin 위치
	private Vector3 backImgOriginPos = Vector3.zero;
	// 백그라운드 이미지 Origin Scale
	private Vector3 backImgOriginScale = Vector3.zero;

	#endregion

	#region Properties

	/// <summary>
	/// Write-only; PopupManager uses it to resync the preview with the account jewel balance.
	/// </summary>
	public int TotalMoney
	{
		set { totalMoney = value; }
	}

	public bool OpenByBossRaid
	{
		get { return isBossItem; }
	}

	#endregion
	#region MonoBehaviours

	/// <summary>
	/// Stores the authored transforms so BossSprite can undo the fixed positions and scale set by
	/// BossRaidSprite.
	/// </summary>
	private void Awake()
	{
		// OriginPos 설정..
		bossImgOriginPos = bossImg.transform.localPosition;
		backImgOriginPos = backSprite.transform.localPosition;
		backImgOriginScale = backSprite.transform.localScale;
	}

	#endregion
	#region OverridedExtendMethodsByInspector

	/// <summary>
	/// Needs at least two extra arguments: arg[0] and arg[1] are string keys for the title and
	/// subtitle, and a shorter array throws on the index.
	/// </summary>
	public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg)
	{
		base.Init(onOkHandler, onCloseHandler, arg);

		DataManager data_manager = DataManager.Instance;
		string tempStr = string.Empty;
		// 무료 텍스트 설정
		if(freeText.Count > 0)
		{
			if(freeText[0] != null)
			{
				tempStr = data_manager.GetString( "ST_ITEM_DESCRIPTION_000004" );
			}
		}

		// tempStr stays empty unless freeText[0] exists, so every entry then shows just " X".
		for(int i = 0 ; i < freeText.Count ; i++)
		{
			freeText[i].text = tempStr + " X";
		}

		// 아이템 금액 초기화
		for(int i = 0 ; i < priceObject.Count ; i++)
		{
			// Expects countObject, itemCountText, itemPriceText and shopItem to be at least as
			// long as priceObject. Example: shopItem[1] = 2 hides the price, shows the count
			// object and writes "2"; shopItem[1] = 0 shows GetItemPrice(1) instead.
			uint itemPurchase = data_manager.GetAccountData.itemData.shopItem[i].Value;
			if(0 < itemPurchase)
			{
				priceObject[i].SetActive(false);
				countObject[i].SetActive(true);
				itemCountText[i].text = itemPurchase.ToString();
			}
			else
			{
				int price = GetItemPrice(i);
				itemPriceText[i].text = price.ToString();

				priceObject[i].SetActive(true);
				countObject[i].SetActive(false);
			}
		}

		// 아이템 타이틀에 맞추어 텍스트 출력
		string title = arg[0] as string;
		string subTitle = arg[1] as string;

		itemText.text = DataManager.Instance.GetString(title);
		titleText.text = DataManager.Instance.GetString(subTitle);
		tipText.text = DataManager.Instance.GetString("ST_ITEM_DESCRIPTION_000001");

		isSelectSkill = false;
		totalMoney = (int)DataManager.Instance.GetAccountData.jewel.Value;

		ToggleBtnInit();
		BuyMoneyInit();
		// 선택 표시 커서 초기화
		CursorInit();

		tempMoneyBox[0] = 0;
		tempMoneyBox[1] = 0;
		tempMoneyBox[2] = 0;
	}

	/// <summary>
	/// select sets the visibility of the in-game property store only when inGame is true; bossRaid
	/// chooses between stage setup and raid visuals.
	/// </summary>
	public void ShowSprite(bool select, bool inGame = false, bool bossRaid = false)
	{
		Dm = DataManager.Instance;
		isBossItem = bossRaid;
		enemyPowerText.gameObject.SetActive(false);
		if(isBossItem == false)
		{
			// stageSelectIndex is 1-based, so 3 reads st_stage_info[2]; at 0 the whole stage setup
			// is skipped and earlier images, texts and power values stay.
			int idx = Dm.GetInGameData.stageSelectIndex - 1;
			if( idx >= 0)
			{
				List<DataTable.ST_STAGE_INFO> info = DataManager.Instance.dataTable.st_stage_info;
				BossSprite(info[idx].EnemyImgIndex);
				BackSprite(info[idx].BackgroundImgIndex);

				// 재료 스프라이트 활성화 / 비활성화
				SetMaterialItem(idx);

				countText.text = info[idx].PageCount + Dm.GetString("ST_STAGE_INFO_0001");

				stageEnemyPower = info[idx].EnemyPower;
				DataTable data = Dm.dataTable;
				int mainCharIndex = (int)DataManager.Instance.GetAccountData.mainCharacterIndex.Value;
				AccountData.AccountDataInfo.ChracterData mainSpaceShip = DataManager.Instance.GetAccountData.FindCharacter(mainCharIndex);

				DataTable.ST_UPGRADE_PILOT mainspaceShipUpgrade = null;

				// Linear search for the upgrade row whose Index equals the main character index;
				// the first match wins.
				for(int i = 0 ; i < DataManager.Instance.dataTable.st_upgrade_pilot.Count ; i++)
				{
					if(mainCharIndex == DataManager.Instance.dataTable.st_upgrade_pilot[i].Index)
					{
						mainspaceShipUpgrade = DataManager.Instance.dataTable.st_upgrade_pilot[i];
						break;
					}
				}

				// 적파워를 그냥 UI파워로 하기로 합니다..
				if(mainspaceShipUpgrade != null && mainSpaceShip != null)
				{
					playerEnemyPower = mainspaceShipUpgrade.Power.UI[((int)mainSpaceShip.power.Value)];
				}

				// 파워가 비정상인지 판별..
				enemyPowerText.gameObject.SetActive(true);
				// A tie counts as strong enough. Both branches differ only in the color prefix
				// before the number; the weaker case also flags underPower and copies
				// UnderPowerDmg from the first constant row.
				if(stageEnemyPower <= playerEnemyPower)
				{
					enemyPowerText.text = "^CFFC000FF" + Dm.GetString("ST_STAGE_SCENE_000007") +" : ^cffff"+stageEnemyPower.ToString();
					Dm.GetInGameData.underPower = false;
				}
				else
				{
					enemyPowerText.text = "^CFFC000FF" + Dm.GetString("ST_STAGE_SCENE_000007") +" : ^CFF0000FF"+stageEnemyPower.ToString();
					Dm.GetInGameData.underPower = true;
					DataTable.ST_CONSTANT_VALUE consts = Dm.dataTable.st_constant_value[0];
					Dm.GetInGameData.underPowerDmgRate = consts.UnderPowerDmg;
				}
			}
		}
		else
		{
			// Zeroing both powers means the comparisons in OnGameStart and LateUpdate never fire
			// for a raid.
			stageEnemyPower = 0;
			playerEnemyPower = 0;
			Dm.GetInGameData.underPower = false;
			BossRaidSprite();
			for(int i = 0 ; i < materialItemList.Count ; i++)
			{
				if(materialItemList[i] == null){ continue; }
				if(materialItemList[i].sprite == null){ continue; }
				materialItemList[i].sprite.SetActive(false);
			}
			countText.gameObject.SetActive(false);
		}

		isSelectSkill = false;
		if(tempMoneyBox == null)
		{
			tempMoneyBox = new int[3];
		}
		else
		{
			tempMoneyBox[0] = 0;
			tempMoneyBox[1] = 0;
			tempMoneyBox[2] = 0;
		}

		ToggleBtnInit();
		BuyMoneyInit();
		// Unlike Init, the cursor starts on slot 0 here.
		CursorInit(0);
		totalMoney = (int)Dm.GetAccountData.jewel.Value;
		Dm.GetGlobalGameData.IsBossRaid = bossRaid;
		if(inGame == true)
		{
			GamePropertyStore().SetLevel( ( int )Dm.GetAccountData.level.Value );
			GamePropertyStore().gameObject.SetActive(select);

			GamePropertyStore().SetJewelCoinText();
		}

		// For a stage, SetMaterialItem has just set this object's state; a raid leaves it as the
		// previous call set it.
		if(gainPossibleMaterial.gameObject.activeSelf == true)
		{
			tk2dTextMesh textMesh = gainPossibleMaterial.GetComponentInChildren<tk2dTextMesh>();;
			string str = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000009");
			DataManager.Instance.GetInGameData.SetTextPopup(gainPossibleMaterial, textMesh, str);
		}
	}

	/// <summary>
	/// 선택한 스킬을 구입한다. (게임씬, 메인씬)
	/// </summary>
	public bool BuySkill()
	{
		// Each active skill object queues index i plus 43 in buyItemList; nothing is charged at
		// this step.
		for ( int i = 0; i < skill.Length; ++i)
		{
			if ( skill[i].activeSelf == false) continue;
			DataManager.Instance.GetInGameData.buyItemList.Add(i + 43); // 해당목록에 추가만 함
		}

		// totalMoney becomes the sum to charge. Example: slot 0 owns 1 and slot 2 costs 300, both
		// selected: shopItem[0] drops to 0, totalMoney ends at 300 and only slot 2 is reported to
		// UmengMgr.
		totalMoney = 0;

		if ( tempMoneyBox != null )
		{
			for ( int i = 0; i < tempMoneyBox.Length; ++i )
			{
				if ( tempMoneyBox [ i ] <= 0) continue;
				uint itemPurchase = Dm.GetAccountData.itemData.shopItem[i].Value;
				if(itemPurchase > 0)
				{
					Dm.GetAccountData.itemData.shopItem[i].Value = itemPurchase - 1;
				}
				else
				{
					totalMoney += tempMoneyBox[ i];
					UmengMgr.Buy("ShopItem" + i, 1, tempMoneyBox[ i]);
				}
			}
		}

		// Subtracts the sum from the saved balance, then persists the account.
		DataManager.Instance.GetAccountData.SaveJewel( -totalMoney );
		DataManager.Instance.SaveToPlayerPrefabs();

		// 총 돈을 가지고 있는 totalMomney 보이도록
		// 어느 씬이냐 에 따라서 보여주기만 하면 됨
		if(MainMenuScene.Instance != null)
		{
			// Shows the real saved balance, replacing the preview shown while selecting.
			MainPropertyStore().SetJewelCoinText();
		}
		else
		{
			GamePropertyStore().SetJewelCoinText();
		}

		// Always returns true.
		return true;
	}

	/// <summary>
	/// Same reset as the end of Init, without touching titles or prices; used when a selection
	/// can't be paid for.
	/// </summary>
	private void InitData()
	{
		isSelectSkill = false;
		totalMoney = (int)DataManager.Instance.GetAccountData.jewel.Value;
		ToggleBtnInit();
		BuyMoneyInit();

		// 선택 표시 커서 초기화
		CursorInit();

		tempMoneyBox[0] = 0;
		tempMoneyBox[1] = 0;
		tempMoneyBox[2] = 0;
	}

	private void ToggleBtnInit()
	{
		if ( skill == null) return;
		for ( int i = 0; i < skill.Length; ++i)
		{
			if ( skill[i] == null) continue;
			skill[i].SetActive(false);
		}
	}

	private void BuyMoneyInit()
	{
		if ( tempMoneyBox == null ) tempMoneyBox = new int[3];
		for ( int i = 0; i < tempMoneyBox.Length; ++i)
			tempMoneyBox[ i] = 0;
	}

	// 아이템 위치에 커서 초기화
	private void CursorInit( int index = -1)
	{
		// Hides every cursor; -1 leaves none shown, and any other index must be valid for cursor.
		if ( cursor == null) return;

		for (int i = 0; i < cursor.Length; ++i)
		{
			cursor[i].SetActive(false);
		}

		// 커서 초기화
		if ( index == -1) return;
		cursor[index].SetActive(true);
	}

	// 보스레이드
	private void BossRaidSprite()
	{
		// Raid art uses fixed transforms; BossSprite restores the originals the next time a stage
		// is shown.
		bossImg.SetSprite( DataManager.Instance.GetInGameData.bossRaidIconName);
		bossImg.transform.localPosition = new Vector3(-10f, 8f, 0.5f);

		backSprite.SetSprite("LI_02");
		backSprite.transform.localPosition = new Vector3(0f, 4f, 0.6f);
		backSprite.transform.localScale = new Vector3(5.407575f, 5.216492f, 1f);
	}

	private void BossSprite(int index)
	{
		// An index outside 0 to 7 keeps the previous sprite, but the transforms are still
		// restored.
		switch(index)
		{
			case 0:		bossImg.SetSprite("kraken_00");		break;
			case 1:		bossImg.SetSprite("LI_04");			break;
			case 2:		bossImg.SetSprite("H280_r");		break;
			case 3:		bossImg.SetSprite("he-380_04");		break;
			case 4:		bossImg.SetSprite("mantis_05");		break;
			case 5:		bossImg.SetSprite("beetle_06");		break;
			case 6:		bossImg.SetSprite("monster_07");	break;
			case 7:		bossImg.SetSprite("battleship");	break;
		}

		//보스 이미지와 배경 이미지 복구 시키기..
		bossImg.transform.localPosition = bossImgOriginPos;
		backSprite.transform.localPosition = backImgOriginPos;
		backSprite.transform.localScale = backImgOriginScale;
	}

	private void BackSprite(int index)
	{
		switch(index)
		{
			case 0:		backSprite.SetSprite("cloud_00");	break;
			case 1:		backSprite.SetSprite("ice_01");		break;
			case 2:		backSprite.SetSprite("LI_05");		break;
			case 3:		backSprite.SetSprite("desert_03");	break;
			case 4:		backSprite.SetSprite("forest_04");	break;
			case 5:		backSprite.SetSprite("space_05");	break;
		}

		// ShowSprite calls this after BossSprite, so these fixed values replace the background
		// transform it just restored.
		backSprite.transform.localPosition = new Vector3(57.8803f, 1.843559f, 0.6f);
		backSprite.transform.localScale = Vector3.one;
	}

	// 아이템 가격 가져오기
	private int GetItemPrice(int index)
	{
		// Maps a slot to a shop item id priced in COIN for a count of 1; any slot other than 0 to
		// 2 costs 0.
		switch(index)
		{
			case 0:	return DataManager.Instance.GetShopItemPrice( 1, GlobalData.eMoneyType.COIN, 1 );
			case 1:	return DataManager.Instance.GetShopItemPrice( 3, GlobalData.eMoneyType.COIN, 1 );
			case 2:	return DataManager.Instance.GetShopItemPrice( 4, GlobalData.eMoneyType.COIN, 1 );
			default: return 0;
		}
	}

	// 스킬 ON (누르는 중)	아이템 활성화 상태
	public void OnSkillButtonDown()
	{
		// 누르지 않았으면 리턴
		if(toggleGroup.SelectedIndex == -1) return;

		// The description key ends with slot + 1, so slot 0 reads "ST_ITEM_DESCRIPTION_000001".
		int tempIndex = toggleGroup.SelectedIndex;
		// 아이템 설명 출력
		tipText.text = DataManager.Instance.GetString("ST_ITEM_DESCRIPTION_00000"+ (tempIndex + 1));
		// 선택 표시 출력
		CursorInit(tempIndex);
		// 해당 아이템에 가격 설정
		tempMoneyBox[tempIndex] = GetItemPrice(tempIndex);
		// skill 목록 중에 선택한 버튼의 해당 스킬을 활성화
		skill[tempIndex].SetActive(!skill[tempIndex].activeInHierarchy);

		// 만약 스킬이 활성화 되었다면 돈이 충분한지 체크해야함
		if(skill[tempIndex].activeInHierarchy == true)
		{
			// The price is compared only for unowned items, since an owned item costs nothing.
			// Failing opens the jewel shop and resets every selection.
			if(Dm.GetAccountData.itemData.shopItem[tempIndex].Value == 0 && tempMoneyBox[tempIndex] > totalMoney)
			{
				if(GameSceneManager.Instance != null)
				{
					GamePropertyStore().OnAccountJewel();
				}
				if(MainMenuScene.Instance != null)
				{
					MainPropertyStore().OnAccountJewel();
				}

				// Clears every slot and restores the full balance, dropping earlier selections as
				// well.
				InitData();
				return;
			}

			isSelectSkill = true;
			uint itemPurchase = Dm.GetAccountData.itemData.shopItem[tempIndex].Value;
			// Example: totalMoney 1000 and an unowned price of 300 show 700; an owned item leaves
			// the preview unchanged.
			if(itemPurchase == 0)
			{
				totalMoney -= tempMoneyBox[tempIndex];
			}

			// 총 돈을 가지고 있는 totalMomney 보이도록..
			// 어느 씬이냐 에 따라서 보여주기만 하면 됨
			if(GameSceneManager.Instance != null)
			{
				GamePropertyStore().SetJewelText(totalMoney.ToString());
			}

			if(MainMenuScene.Instance != null)
			{
				MainPropertyStore().SetJewelText(totalMoney.ToString());
			}

			toggleGroup.SelectedIndex = -1;
		}
		else
		{
			// On deselect an unowned item refunds its price; an owned one only refreshes its count
			// text.
			uint itemPurchase = Dm.GetAccountData.itemData.shopItem[tempIndex].Value;
			if(itemPurchase == 0)
			{
				totalMoney += tempMoneyBox[ tempIndex ];
			}
			else
			{
				itemCountText[tempIndex].text = itemPurchase.ToString();
			}

			tempMoneyBox[ tempIndex ] = 0;
			isSelectSkill = false;

			// 총 돈을 가지고 있는 totalMomney 보이도록..
			// 어느 씬이냐 에 따라서 보여주기만 하면 됨
			if(GameSceneManager.Instance != null)
			{
				GamePropertyStore().SetJewelText(totalMoney.ToString());
			}

			if(MainMenuScene.Instance != null)
			{
				MainPropertyStore().SetJewelText(totalMoney.ToString());
			}

			toggleGroup.SelectedIndex = -1;
		}
	}

	// 스킬 OFF (유저가 손을 땜)
	public void OnSkillButtonUp()
	{
		// 누르지 않았으면 리턴
		if(toggleGroup.SelectedIndex == -1) return;

		// 버튼을 누른 손가락을 땐 상태
		// 선택되지 않은 스킬은 비활성화
		skill[toggleGroup.SelectedIndex].SetActive(isSelectSkill);
		toggleGroup.SelectedIndex = -1;
	}

	// 스킬
	public void OnSkillClicked()
	{
		// gameSound is created on first use by SetSound.
		if( gameSound == null )
			SetSound();
		gameSound.PlayOneShotAudio("Button_03", eSoundType.FX);
	}

	/// <summary>
	/// Calls base.OnCancel directly, so it never re-enters the override below; then clears the
	/// stage step toggle, the preview and the slot prices.
	/// </summary>
	public void OnClose()
	{
		base.OnCancel();

		if(MainMenuScene.Instance != null)
		{
			MainMenuScene.Instance.stageStepManager.StepToggleIndex(-1);
		}

		totalMoney = 0;
		tempMoneyBox[0] = tempMoneyBox[1] = tempMoneyBox[2] = 0;
		isSelectSkill = false;

		// Game scene is checked first, so the main menu store is updated only when no
		// GameSceneManager exists.
		if(GameSceneManager.Instance != null)
		{
			GamePropertyStore().SetJewelCoinText();
		}
		else if(MainMenuScene.Instance != null)
		{
			MainPropertyStore().SetJewelCoinText();
		}
	}

	/// <summary>
	/// After closing, a raid popup returns to the default popup with those two keys while
	/// clearStageIndex is below 9 or newStageBuyState is false, and to BossRaidPopup otherwise.
	/// </summary>
	public override void OnCancel()
	{
		OnClose();

		if(isBossItem == true)
		{
			PopupManager popupManager = PopupManager.Instance;
			if(MainMenuScene.Instance != null)
			{
				MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
			}


			if((int)DataManager.Instance.GetAccountData.clearStageIndex.Value < 9
				 || DataManager.Instance.GetAccountData.newStageBuyState == false)
			{
				popupManager.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", "ST_BOSSSTAGE_000013");
			}
			else
			{
				popupManager.OpenPopup("BossRaidPopup");
			}
		}
	}

	/// <summary>
	/// Finds the object named GamePropertyStoreUI once and caches its PropertyStore.
	/// </summary>
	private PropertyStore MainPropertyStore()
	{
		if(mainProperty == null)
		{
			GameObject mainPropertyObject = GameObject.Find("GamePropertyStoreUI");
			mainProperty = mainPropertyObject.GetComponent<PropertyStore>();
		}
		return mainProperty;
	}
	/// <summary>
	/// Same lazy lookup by the GamePropertyStoreUI name, cached in its own field.
	/// </summary>
	private PropertyStore GamePropertyStore()
	{
		if(gameProperty == null)
		{
			GameObject gamePropertyObject = GameObject.Find("GamePropertyStoreUI");
			gameProperty = gamePropertyObject.GetComponent<PropertyStore>();
		}
		return gameProperty;
	}
	/// <summary>
	/// 게임 시작버튼 누를때 호출
	/// </summary>
	public void OnGameStart()
	{
		// An underpowered stage opens StageInfoPopup with both powers and returns before anything
		// is bought; raids skip this check.
		if(isBossItem == false)
		{
			if(stageEnemyPower > playerEnemyPower)
			{
				PopupManager.Instance.OpenPopup("StageInfoPopup", 0, null, null, stageEnemyPower, playerEnemyPower);
				return;
			}
		}

		if(MainMenuScene.Instance != null)
		{
			DataManager.Instance.GetInGameData.isBossRaid = isBossItem;
			BuySkill();
			PopupManager.Instance.RemovePopup("Upgrade");
			MainMenuScene.Instance.OnReayBtnDown();
		}
		else
		{
			// In the game scene InGameData.Init(false) runs first, then isBossRaid is set and
			// items are bought.
			DataManager.Instance.GetInGameData.Init(false);
			DataManager.Instance.GetInGameData.isBossRaid = isBossItem;
			BuySkill();
			GameSceneManager.Instance.OnReadyBtnDown();
		}

		// The raid count is reduced and saved only after BuySkill has saved the purchase.
		if(isBossItem)
		{
			// 보스레이드 횟수 차감 및 저장
			DataManager.Instance.GetAccountData.SetBossRaidCount();
			DataManager.Instance.SaveToPlayerPrefabs();
		}

		// Runs after BuySkill has saved, so the jewel text it refreshes shows the charged balance.
		OnClose();
	}

	/// <summary>
	/// Material1 of 0 or less hides every material slot and gainPossibleMaterial; otherwise slot 0
	/// shows the sprite built from the index, so Material1 = 3 gives "Material03_Active".
	/// </summary>
	private void SetMaterialItem(int stageIndex)
	{
		DataTable.ST_STAGE_INFO stageInfo = DataManager.Instance.dataTable.st_stage_info[stageIndex];

		int materialIndex = stageInfo.Material1;
		int materialCount = stageInfo.Material1Count;
		// 재료가 없으면 모두 숨긴다
		if(materialIndex <= 0)
		{
			for(int i = 0 ; i < materialItemList.Count ; i++)
			{
				if(materialItemList[i] == null){ continue; }
				if(materialItemList[i].sprite == null){ continue; }
				materialItemList[i].sprite.SetActive(false);
			}
			gainPossibleMaterial.gameObject.SetActive(false);
			return;
		}
		else
		{
			gainPossibleMaterial.gameObject.SetActive(true);
		}
		materialItemList[0].sprite.SetActive(true);
		materialItemList[0].material.gameObject.SetActive(true);
		materialItemList[0].material.SetSprite("Material0"+materialIndex.ToString()+"_Active");

		// A count of 0 or less hides and clears the count text.
		if(materialCount > 0)
		{
			materialItemList[0].cntText.gameObject.SetActive(true);
			materialItemList[0].cntText.text = materialCount.ToString();
		}
		else
		{
			materialItemList[0].cntText.gameObject.SetActive(false);
			materialItemList[0].cntText.text = string.Empty;
		}

		materialIndex = stageInfo.Material2;
		materialCount = stageInfo.Material2Count;
		// When there is no second material, the slot container stays shown while its icon and
		// count are hidden.
		if(materialIndex <= 0)
		{
			materialItemList[1].sprite.SetActive(true);	// '없음'을 표시해야하는 부분도 있으므로..
			materialItemList[1].material.gameObject.SetActive(false);
			materialItemList[1].cntText.gameObject.SetActive(false);
		}
		else
		{
			materialItemList[1].sprite.SetActive(true);
			materialItemList[1].material.gameObject.SetActive(true);
			materialItemList[1].material.SetSprite("Material0"+materialIndex.ToString()+"_Active");

			if(materialCount > 0)
			{
				materialItemList[1].cntText.gameObject.SetActive(true);
				materialItemList[1].cntText.text = materialCount.ToString();
			}
			else
			{
				materialItemList[1].cntText.gameObject.SetActive(false);
				materialItemList[1].cntText.text = string.Empty;
			}
		}
	}

	#region LateUpdate
	/// <summary>
	/// Needs Dm from ShowSprite. The timer cycles each second: from 0.5 to 1.0 s an alternate color
	/// shows, and at 1.0 s it returns to the ShowSprite text and resets; the timer is not reset
	/// between openings.
	/// </summary>
	private void LateUpdate()
	{
		if(this.gameObject.activeSelf == false) { return; }
		if( !this.enemyPowerText.gameObject.activeSelf ) {	return;	}
		if(stageEnemyPower > playerEnemyPower)
		{
			enemypowerTime += GameTimer.smoothDeltaTime;
			if(0.5f <= enemypowerTime && enemypowerTime < 1.0f)
			{
				enemyPowerText.text = "^CFFC000FF" + Dm.GetString("ST_STAGE_SCENE_000007") +" : ^CFF9D9DFF" + stageEnemyPower.ToString();
			}
			else if(enemypowerTime >= 1.0f)
			{
				enemyPowerText.text = "^CFFC000FF" + Dm.GetString("ST_STAGE_SCENE_000007") +" : ^CFF0000FF" + stageEnemyPower.ToString();
				enemypowerTime = 0.0f;
			}
		}
	}
	#endregion

	#endregion
	#region Nested Classes

	/// <summary>
	/// One reward slot set in the inspector: the container, the material icon and its count text.
	/// </summary>
	[System.Serializable]
	public class MaterialItem
	{
		public GameObject sprite;
		public tk2dSprite material;
		public tk2dTextMesh cntText;
	}

	#endregion
}
