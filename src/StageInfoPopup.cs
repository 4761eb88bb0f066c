/*
 * Shows a boss raid confirmation with enemy and player power and routes the answer. Init reads
 * both powers from the arguments and finds the saved ItemShop control. OnOk copies the boss raid
 * flag into in-game data, buys skills and starts the ready step for the current scene;
 * GoToUpgradePopup instead closes both popups and opens upgrades. LateUpdate makes the enemy power
 * blink between two colours.
 */
using UnityEngine;

public class StageInfoPopup : BasePopup {
	public tk2dTextMesh titleText;
	public tk2dTextMesh enemyPowerText;
	public tk2dTextMesh myPowerText;
	public tk2dTextMesh descText;
	public tk2dTextMesh okBtnText;
	public tk2dTextMesh cancelBtnText;
	public tk2dTextMesh upgradeBtnText;

	private DataManager dataMgr;
	private int enemy;
	private int mine;
    private float timer;
	private ItemControl itemControl;

    public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);
		dataMgr = DataManager.Instance;
        timer = 0f;
        // arg[0] must be a boxed int enemy power and arg[1] the player's power; other types fail
        // the cast.
        this.enemy = (int)arg[0];
        this.mine = (int)arg[1];

		titleText.text = dataMgr.GetString("ST_STAGE_SCENE_000006", 0); // 보스 레이드
		// The strings use inline ^C colour codes for the label and the number.
		enemyPowerText.text = "^CFFC000FF" + dataMgr.GetString("ST_STAGE_SCENE_000007", 0) + " : ^CFF0000FF" + this.enemy.ToString(); // 적 전투력 : 0000000
		myPowerText.text = "^CFFC000FF" + dataMgr.GetString("ST_STAGE_SCENE_000008", 0) + " : ^cffff" + mine.ToString(); 								// 나의 전투력 : 0000000
		descText.text = dataMgr.GetString("ST_STAGE_SCENE_000009", 0); 												// 팝업레이아웃 참고
		okBtnText.text = dataMgr.GetString("ST_PURCHASE_JEWEL_000003", 0);	// 예
		cancelBtnText.text = dataMgr.GetString("ST_PURCHASE_JEWEL_000004", 0);	// 아니오
		upgradeBtnText.text = dataMgr.GetString("ST_STAGE_SCENE_000010", 0); // 보스레이드 등록

		GameObject obj = PopupManager.Instance.FindSavePrefab("ItemShop");
		// itemControl stays unset when no saved ItemShop exists; OnOk and GoToUpgradePopup both
		// use it.
		if(null != obj){
			itemControl = obj.GetComponent<ItemControl>();
		}
    }

    public override void OnOk()
    {
        base.OnOk();
		if (dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
		{
            dataMgr.GetInGameData.isBossRaid = itemControl.OpenByBossRaid;
			itemControl.BuySkill();
			PopupManager.Instance.RemovePopup("Upgrade");
			MainMenuScene.Instance.OnReayBtnDown();
		}
		else if(dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
		{
            // In the game scene the in-game data is reinitialised with Init(false) before the boss
            // raid flag is set, so this order decides which value remains.
            dataMgr.GetInGameData.Init(false);
            dataMgr.GetInGameData.isBossRaid = itemControl.OpenByBossRaid;
			itemControl.BuySkill();
			GameSceneManager.Instance.OnReadyBtnDown();
		}
        // The boss raid count is recorded and saved for either scene.
        if (itemControl.OpenByBossRaid)
        {
            DataManager.Instance.GetAccountData.SetBossRaidCount();
            DataManager.Instance.SaveToPlayerPrefabs();
        }
		// The item shop is closed last, after its flag and BuySkill have been used.
		itemControl.OnCancel();
	}

	public void GoToUpgradePopup(){
		base.OnCancel();
		itemControl.OnCancel();
		
		if (dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
		{
			MainMenuScene.Instance.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
		}
		else if(dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
		{
			GameSceneManager.Instance.ClickedAction(GlobalData.MAINMENU_STEP.OPEN_UPGRADEPOPUP);
		}
	}

	public override void OnCancel()
	{
		base.OnCancel();			// 팝업 닫기
	}
    
    void LateUpdate() {
    	if(!this.gameObject.activeSelf){return;}
        timer+= GameTimer.smoothDeltaTime;
        
        // The number shows the second colour from 0.5 to 1 second, then the first again as timer
        // resets, giving a one-second blink.
        if (timer >= 0.5f && timer < 1f) {
            enemyPowerText.text = "^CFFC000FF" + dataMgr.GetString("ST_STAGE_SCENE_000007", 0) + " : ^CFF9D9DFF" + this.enemy.ToString();
        } 
        else if (timer >= 1f) {
            enemyPowerText.text = "^CFFC000FF" + dataMgr.GetString("ST_STAGE_SCENE_000007", 0) + " : ^CFF0000FF" + this.enemy.ToString();
            timer = 0f;
        }
    }
}
