/*
 * Runs the lobby's upper panel and the animated switch between the lobby and the stage map.
 * inState gates OnAnimStart: from INLOBBY it fires the Start triggers, from INSTAGE the Back
 * triggers, and both branches set NONE, so presses during a switch are ignored. OnBack then sets
 * INSTAGE, while OnStart restores INLOBBY only after GoLobbyTime seconds. OnSpriteShowControl
 * toggles which lobby parts are visible.
 */
using UnityEngine;
using System.Collections;
using AccountData;

public class UpperViewManager : MonoBehaviour
{
	public enum INSTATE
	{
		NONE = 0,
		INLOBBY,
		INSTAGE
	}
	public Account account;
	public PropertyStore property;
	public BackGroundSpriteMove backGroundMove;
	public GameObject inputBox;
    public LineEffect lineEffect;
    public CharacterEquipButton equipBtn;
    public PackageStoreButton packageStoreBtn;

    private Animator anim;
    private bool spriteShow = false;
	/// <summary>
	/// Starts as INLOBBY, so the first OnAnimStart opens the stage map.
	/// </summary>
	private INSTATE inState = INSTATE.INLOBBY;
    private float lobbyTime;

	/// <summary>
	/// 현재 로비 씬이 어떤 상태인지 파악하기위해 쓰임.
	/// StartBtn 이나 OnBack에서 이 변수를 바꿔줌.
	/// 스테이지 선택 후 게임 씬 실행되자마자 StartBtn 이 실행되는걸 회피하기 위해 씀.
	/// </summary>
	public INSTATE GetInState
	{
		get { return this.inState; }
	}

    /// <summary>
    /// Delay in seconds that StartOn waits before OnAnimStart accepts input again. CallOnAnimStart
    /// sets it.
    /// </summary>
    public float GoLobbyTime
    {
        get { return lobbyTime; }
        set { lobbyTime = value; }
    }

	void Awake()
	{
		// The Animator is fetched once here, before OnAnimStart sets its triggers.
		if (anim == null)
		{
			anim = gameObject.GetComponent<Animator>();
		}
	}

	public void Init()
	{
		var umMgr = DataManager.Instance;
		var data = umMgr.dataTable;
		var accountData = umMgr.GetAccountData;
		var lobbyScene = MainMenuScene.Instance;

		this.account.Init();
		this.property.SetJewelCoinText();
		// The equip button gets null as its first handler, and routes main and sub character
		// selection to the lower view manager.
		equipBtn.Init(null, OnMainCharacterSelectBtn, OnSubCharacterSelectBtn);
	}

    public void RefrashJewelCoinTextByWeaponPartsStore()
    {
        property.SetJewelCoinText();
    }

    public void OpenPropertyStoreJewel()
    {
        property.OnAccountJewel();
    }

    public void CallOnAnimStart(float lobbyTime)
    {
        // The delay is stored before the switch starts, so a later OnStart waits this value.
        GoLobbyTime = lobbyTime;
        OnAnimStart();
    }

    public void OnMainCharacterSelectBtn()
    {
        MainMenuScene.Instance.lowerViewManager.MainCharacterSelectBtn();
    }

    public void OnSubCharacterSelectBtn()
    {
        MainMenuScene.Instance.lowerViewManager.SubCharacterSelectBtn();
    }

	private void OnAnimStart()
	{
		var contrl = MainMenuScene.Instance;

		// Up_STGAE_Anim.anim
		if (inState == INSTATE.INLOBBY)
		{
			// With main character index 0, a popup opens and the state stays INLOBBY, so the map
			// does not open.
			if (DataManager.Instance.GetAccountData.mainCharacterIndex.Value == 0)
			{
				PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_STGAE_VIEW_000001", "ST_STGAE_VIEW_000002");

				return;
			}
			
			contrl.lobbySound.PlayOneShotAudio("UI_StageMapIn", eSoundType.FX);
            contrl.stageStepManager.StageCreate();

			inState = INSTATE.NONE;
			anim.SetTrigger("Start");
			//Up_STG_UI.anim
			contrl.lowerViewManager.AnimSet.SetTrigger("Start");
		}

		else if (inState == INSTATE.INSTAGE)
		{
			contrl.lobbySound.PlayOneShotAudio("UI_StageMapOut", eSoundType.FX);
			inState = INSTATE.NONE;
			anim.SetTrigger("Back");
			// Up_STG_UI.anim
			contrl.lowerViewManager.AnimSet.SetTrigger("Back");
		}
	}

    void OnStart()
    {
        // The coroutine, not this method, restores INLOBBY. The lobby parts reappear at once, but
        // input stays blocked for lobbyTime seconds.
        StartCoroutine(StartOn());
        MainMenuScene.Instance.pilotManager.gameObject.SetActive(true);
        equipBtn.gameObject.SetActive(true);
        MainMenuScene.Instance.lowerViewManager.Show_Once(true);
    }

    IEnumerator StartOn()
    {
        yield return new WaitForSeconds(lobbyTime);
        inState = INSTATE.INLOBBY;
    }

	void OnBack()
	{
		inState = INSTATE.INSTAGE;
		MainMenuScene.Instance.lowerViewManager.ScoreState();
		MainMenuScene.Instance.stageStepManager.SpriteShowControl(true);
	}

	void OnSpriteShowControl()
	{
		var control = MainMenuScene.Instance;
		// Each call flips spriteShow. When it is true, the pilot, equip button and lower view are
		// hidden; when false, the stage sprites are turned off and the pilot sprites are reset.
		spriteShow = !spriteShow;

		if (spriteShow)
		{
			control.pilotManager.gameObject.SetActive(false);
			equipBtn.gameObject.SetActive(false);
			control.lowerViewManager.Show_Once(false);
		}
		else
		{
			control.stageStepManager.SpriteShowControl(false);
			control.pilotManager.PilotSpriteInit();
		}

		// The input box is active only while spriteShow is false.
		inputBox.SetActive(!spriteShow);
		backGroundMove.Refresh(spriteShow);
		control.lowerViewManager.Show_Every(spriteShow);
	}

    public void EquipButton(int index)
    {
        equipBtn.Render(index);
    }

    public void PilotSlideMove()
    {
        // Only the equip animation object is hidden; the button itself stays active.
        equipBtn.equipAnim.gameObject.SetActive(false);
    }
}
