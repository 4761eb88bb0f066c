/*
 * Wraps StageStep for the main menu. It forwards creation and show calls and replays the end and
 * flash triggers on steps below the current stage. A selected toggle becomes a stage entry by
 * storing the 1-based stage number for the next scene, while NotClickAcitive holds the touch block
 * for one second. OnScroll cycles a background animation through three planet clips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageStepManager : MonoBehaviour {

	//======================================================================
	//	not inspector value
	// =====================================================================
	string backGround = string.Empty;
	Animation backGroundAni;

	public StageStep stageStep;			//스테이지 스탭 올인원
	public LineEffect lineEffect;		//스테이지에 들어가는 라인 이펙트
	public GameObject titleObj;
	public tk2dTextMesh title;
	//======================================================================
	//	Start() off
	//======================================================================

	public void Init()
	{
		// The background animation is fetched once and then reused.
		if(backGroundAni == null){
			this.backGroundAni = MainMenuScene.Instance.upperViewManager.backGroundMove.anim;
		}

		title.text = DataManager.Instance.GetString("ST_STAGE_SCENE_000001", 0);
	}

	//======================================================================
	//	Start() on
	//======================================================================

	public void StageCreate()
	{
		stageStep.StageCreate();
	}
	
	//======================================================================
	//	function
	//======================================================================

	//버튼 인덱스
	public void StepToggleIndex(int value)
	{
		stageStep.toggleButton.SelectedIndex = value;
	}

	/// <summary>
	/// 이미지의 일련의 과정!
	/// </summary>
	public void SpriteShowControl(bool show)
	{
		stageStep.SpriteShowControl(show);

		if(show == false)
			return;

		List<StepControl> step = stageStep.StepControlList;
		for(int i = 0 ; i < step.Count ; i++)
		{
			// Steps before StageIndex with an active object get End and Start triggers. A step can
			// match more than one of these branches.
			if(i < stageStep.StageIndex && step[i].normalStep.step.activeSelf)
			{
				step[i].normalStep.rotation.SetTrigger("End");
				step[i].normalStep.flash.SetTrigger("Start");
			}
			if(i < stageStep.StageIndex && step[i].boss.activeSelf)
			{
				step[i].bossStep.rotation.SetTrigger("End");
				step[i].bossStep.flash.SetTrigger("Start");
			}
			if(i < stageStep.StageIndex && step[i].middleStep.step.activeSelf)
			{
				step[i].middleStep.rotation.SetTrigger("End");
				step[i].middleStep.flash.SetTrigger("Start");
			}
		}

		PopupManager.Instance.IsWarringCheck();
	}

	//======================================================================
	//	전투 진입
	//======================================================================

	//전투에 진입 하는 플로우
	void OnStageStep()
	{
		int index = stageStep.toggleButton.SelectedIndex;
		
		//인덱스가 -1 이면 선택이 없는 것이니까....
		if(index == -1) {
			return;
		}

		DataManager dataMgr = DataManager.Instance;
		AccountData.AccountDataInfo acc = dataMgr.GetAccountData;
		// Toggle indexes are 0-based, and the in-game stage number is one higher.
		int selectStage = index + 1;
		int stageIndex = (int) acc.clearStageIndex.Value;

		// Entry is allowed up to the next uncleared stage. For example, with clearStageIndex 4,
		// indexes 0 to 4 pass.
		if(stageIndex >= index) {
			StartCoroutine(NotClickAcitive()); 				//대충 잠깐 막아버리고!
			LineEffect("Start", true);
			dataMgr.GetInGameData.stageSelectIndex = selectStage; //다음 신에서 사용할 인게임 상에 값을 넘기는 특성 게임정보에 SELECT 스테이지를 셋팅 해둠
		}
	}

	IEnumerator NotClickAcitive()
	{
		//터치 방지 블록!
		stageStep.blockBox.SetActive(true);

		//출발 사운드! 
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_02", eSoundType.FX);
		yield return new WaitForSeconds(1.0f);
		
		//다 변했을테니 스테이지로 올라가세요
		stageStep.blockBox.SetActive(false);
	}

	void LineEffect(string strAnim, bool active)
	{
		lineEffect.gameObject.SetActive(active);

		// The effect moves to the selected button only if the mouse button was released this
		// frame. Its z is fixed at 240.
		if(Input.GetMouseButtonUp(0)) {
			Vector3 pos = stageStep.toggleButton.ToggleBtns[stageStep.toggleButton.SelectedIndex].transform.position;
			lineEffect.gameObject.transform.position = new Vector3(pos.x, pos.y, 240.0f);
		}
		lineEffect.animset.SetTrigger(strAnim);
	}

	/// <summary>
	/// 퀵팩 닫음!
	/// </summary>
	void OnQuickPackageClose()
	{
		int index = stageStep.toggleButton.SelectedIndex;

		//인덱스가 -1 이면 선택이 없는 것이니까....
		if(index == -1) {
			return;
		}

		// Same entry check as OnStageStep.
		int selectStage = index + 1;

		DataManager dataMgr = DataManager.Instance;
		AccountData.AccountDataInfo acc = dataMgr.GetAccountData;
		int stageIndex = (int) acc.clearStageIndex.Value;
		
		if(stageIndex >= index) {
			StartCoroutine(NotClickAcitive()); 				//대충 잠깐 막아버리고!
			LineEffect("Start", true);
			dataMgr.GetInGameData.stageSelectIndex = selectStage; //다음 신에서 사용할 인게임 상에 값을 넘기는 특성 게임정보에 SELECT 스테이지를 셋팅 해둠
		}
	}
	
	public void StageTitleActive(bool show)
	{
		if(titleObj != null) {
			titleObj.SetActive(show);
		}
	}

	void OnScroll()
	{
		// Scrolls are ignored while a clip is playing. The first call only stores Planet1. Each
		// later call plays the stored clip and moves on, wrapping from Planet3 back to Planet1.
		if(backGroundAni.isPlaying) return;

		if(backGround == string.Empty){
			this.backGround = "Planet1";
			return;
		}

		switch(backGround)
		{
			case "Planet1":
				this.backGround = "Planet2";
				backGroundAni.Play("Planet1");
				break;
			case "Planet2":
				this.backGround = "Planet3";
				backGroundAni.Play("Planet2");
				break;
			case "Planet3":
				this.backGround = "Planet1";
				backGroundAni.Play("Planet3");
				break;
		}
	}
}
