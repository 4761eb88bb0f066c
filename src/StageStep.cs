/*
 * Builds and drives the stage select map. StageCreate reads the cleared stage index from account
 * data, creates one SelectStep prefab for each slot the parent transform lists, and registers them
 * as toggle buttons. StageLoad then sets each button's StepControl as cleared, passed, sealed or
 * locked. SpriteShowControl shows the map, plays the unlock animation for the current stage,
 * scrolls to it and may open a boss raid reward popup. The shared field stepControl is set for
 * each button before LockStep, ClearStep and PreStep act on it. PurchaseStageState starts a cash
 * purchase, and BuyStage unlocks the remembered stage on success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StageStep : MonoBehaviour {

	//======================================================================
	//	not inspector value
	//======================================================================
	int beforePurchaseStageIndex = 0;		//구입시도 했던 스테이지 인덱스를 기억해두는 값!
	/// <summary>
	/// Step index of the highest cleared stage, which is clearStageIndex minus one. It stays 0 when
	/// nothing is cleared, so step 0 then takes the ClearStep path.
	/// </summary>
	int max = 0;							//최대값
	/// <summary>
	/// Starts as clearStageIndex, so it points at the first uncleared stage. For example,
	/// clearStageIndex 5 gives currentIndex 5 and max 4.
	/// </summary>
	int currentIndex = 0;					//현재 인덱스
	private StepControl stepControl;		//스탭 컨트롤 컴포넌트
	List<DataTable.ST_STAGE_INFO> list;		//스테이지 정보 리스트
	private List<StepControl> stepControlList = new List<StepControl>();	//스탭 리스트
	/// <summary>
	/// Name of the last CashBuy step that LockStep handled. OpenStep and NewStep compare control
	/// names against it, so that step stays hidden until newStageBuyState is set.
	/// </summary>
	string lockedFalse = string.Empty;

	//======================================================================
	//	inspector value
	//======================================================================
	public tk2dUIScrollableArea scrollable;			//스크롤 컴포넌트
	public tk2dUIToggleButtonGroup toggleButton;	//토글 버튼 컴포넌트	
	public StageStepTransform parent;				//부모 트랜스폼 컴포넌트
	public GameObject currentStage;					//현재 도달 게임 오브젝트
	public GameObject blockBox;						//터치 블록 오브젝트

	public List<StepControl> StepControlList
	{
		get { return stepControlList; }
	}

	public int StageIndex
	{
		get { return currentIndex; }
		set { currentIndex = value; }
	}

	public void StageCreate()
	{
		currentIndex = (int) DataManager.Instance.GetAccountData.clearStageIndex.Value;

		if(currentIndex != 0) {
			max = currentIndex - 1;
		}

		// Buttons are built only while the group is empty. A second StageCreate call keeps the
		// existing steps and also skips StageLoad.
		if(toggleButton.ToggleBtns.Length == 0) {
			//툴 버튼 갯수를 부모 트랜스폼으로 넘겨준다.
			tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[parent.transStepsList.Count];

			for(int i = 0 ; i < parent.transStepsList.Count ; i++) {
				// Each slot gets a new prefab instance under the parent's own parent, with the
				// position and scale stored for that slot.
				GameObject stepObj = Resources.Load("Prefabs/MainMenu/SelectStep") as GameObject;
				stepObj = (GameObject) Instantiate(stepObj);
				stepObj.transform.parent = parent.transform.parent;
				stepObj.transform.localPosition = parent.transStepsList[i].position;
				stepObj.transform.localScale = parent.transStepsList[i].scale;
				tk2dUIToggleButton button = stepObj.GetComponent<tk2dUIToggleButton>();
				toggleBtns[i] = button;
			}

			toggleButton.AddNewToggleButtons(toggleBtns);

			//버튼 셋팅
			StageLoad();
		}
	}
	
	void StageLoad()
	{
		//변수 초기화
		list = DataManager.Instance.dataTable.st_stage_info;
		DataTable.ST_STAGE_INFO info;
		//최대 스텝 도달
		for(int i = 0 ; i < list.Count ; i++)
		{
			// Copy of i for the lambda. Button i matches the row whose Index is i + 1, so table
			// indexes are 1-based and buttons are 0-based.
			int index = i;
			info = list.Find(item => index + 1 == item.Index);
				
			if(info != null)
			{
				// Expects ToggleBtns to have a button for every matched row.
				stepControl = toggleButton.ToggleBtns[index].GetComponent<StepControl>(); //이벤트스위치 대신 사용	
				// The name joins the table Index with the BossIconOn flag, for example "12False".
				// LockStep stores this name in lockedFalse.
				stepControl.gameObject.name = info.Index.ToString() + info.BossIconOn.ToString(); 

				// Reads list[index], which is the same row as info only while the table is sorted
				// by Index.
				if(list[index].CashBuy) {
					LockStep();
				}

				// Only the step at max takes ClearStep. Every other step goes to PreStep, which
				// opens earlier steps and seals later ones.
				if(index == max) {
					ClearStep(index);
				}
				else {
					PreStep(index);
				}

				//튜토리얼때문에 쓰는거
				stepControl.Init(index, PurchaseStageState);
				stepControlList.Add(stepControl);
			}
		}

		// The touch block stays on until SpriteShowControl or IconBumpAnim turns it off.
		blockBox.SetActive(true);
	}
		
	/// <summary>
	/// 잠금 상태인 스테이지를 보여주는지 안보여주는지 여부를 체크하여 활성화
	/// </summary>
	void LockStep()
	{
		// The step is left as it is when currentIndex is the last table row.
		if(currentIndex == DataManager.Instance.dataTable.st_stage_info.Count - 1) return; //마지막 레벨인 경우

		//잠금 상태가 구매가 된 상태라면!
		if(DataManager.Instance.GetAccountData.newStageBuyState) {
			stepControl.LockedActive(false, true);	
		}
		else {
			stepControl.LockedActive(true, false);
		}
		// Remembered so the open and new-step paths can recognise this locked step by name.
		lockedFalse = stepControl.name;
	}

	/// <summary>
	/// 이 스테이지는 완료된 상태입니다!
	/// </summary>
	void ClearStep(int i)
	{
		OpenStep(list[i].BossIconOn, list[i].MiddleBossOn, stepControl);
		stepControl.stageText.gameObject.SetActive(true); //글씨 활성화하고
		stepControl.stageText.SetValue(i + 1);            //값 셋팅하고
		AccountData.AccountDataInfo acc = DataManager.Instance.GetAccountData;

		// Skips stars when stageDataList has no entry for i. Otherwise stars are drawn only after
		// IconBumpAnim has set the stage's openState.
		if(acc.stageDataList.Count <= i) return;
		if(acc.stageDataList[max].openState){
			StarAction(max, stepControl);
		}
	}

	/// <summary>
	/// 이건 이미 밟은 스테이지!!
	/// </summary>
	void PreStep(int i)
	{
		// Steps below max are cleared stages and open with their stars. Steps above max are sealed
		// with the icon that matches their boss flags.
		if(i < max) {
			OpenStep(list[i].BossIconOn, list[i].MiddleBossOn, stepControl);
			stepControl.stageText.gameObject.SetActive(true);  //글씨 활성화하고
			stepControl.stageText.SetValue(i + 1);			 //값 셋팅하고
			StarAction(i, stepControl);
		}
		else{
			SealStep(i, list[i].BossIconOn, list[i].MiddleBossOn, stepControl);
		}
	}

	/// <summary>
	/// 이미지의 일련의 과정!
	/// </summary>
	public void SpriteShowControl(bool show)
	{
		this.gameObject.SetActive(show);

		if(show == false)
			return;

		// When currentIndex equals the step count, every stage is cleared: nothing is highlighted
		// and the view does not scroll.
		if(currentIndex == stepControlList.Count) { //마지막 스테이지 클리어는 따로 구해서 해주도록 하자.
			blockBox.SetActive(false);
			return;
		}

		//처음 해보는 유저를 위한 설명서
		if(currentIndex == 0)
		{
			// A first-time player gets stage one as a new normal step, without the unlock
			// animation.
			stepControlList[currentIndex].NewNormalStep();
			blockBox.SetActive(false);
		}
		else//스테이지 스탭의 일정한 진행
		{
			StartCoroutine(IconBumpAnim(stepControlList[currentIndex]));
		}

		// Scroll value is 1 minus the current step's y divided by the last step's y. For example,
		// y 200 against 1000 gives 0.8.
		scrollable.Value = 1 - StepControlList[StageIndex].transform.localPosition.y / StepControlList[StepControlList.Count - 1].transform.localPosition.y;
		CheckBossRaidReward();
	}

	/// <summary>
	/// 보스 레이드 보상 팝업
	/// </summary>
	void CheckBossRaidReward()
	{
		DataManager dataMgr = DataManager.Instance;
		AccountData.AccountDataInfo acc = dataMgr.GetAccountData;

		// Returns when CheckBossRaidRewardTime is true or the raid count is below the constant
		// BossRaidCount.
		if(acc.CheckBossRaidRewardTime()) return;
		if((long) acc.bossRaidData.bossRaidCount.Value < dataMgr.GetConstantValue().BossRaidCount) return;

		GlobalData.eBossRaidGrade grade = (GlobalData.eBossRaidGrade)(int) acc.bossRaidData.lastMyGrade.Value;
		int point = (int) acc.bossRaidData.myPoint.Value;
		// A negative grade or a point total of zero or less leaves nothing to reward.
		if((int) grade < 0 || point <= 0) return;

		DataTable.ST_BOSSRAID_INFO info = dataMgr.GetBossRaidInfoTable((int) acc.bossRaidData.lastBossStageIndex.Value);
		if(info == null) return;

		BossRewardInfo reward = null;
		// A grade with no case leaves reward null, and the popup still opens with it.
		switch(grade)
		{
			case GlobalData.eBossRaidGrade.S_GRADE:
				reward = info.GradeS;
				break;
			case GlobalData.eBossRaidGrade.A_GRADE:
				reward = info.GradeA;
				break;
			case GlobalData.eBossRaidGrade.B_GRADE:
				reward = info.GradeB;
				break;
			case GlobalData.eBossRaidGrade.C_GRADE:
				reward = info.GradeC;
				break;
		}

		// After the popup, the receive time is stamped, the last raid data is reset and everything
		// is saved, so a single result opens the popup only once.
		PopupManager.Instance.OpenPopup("BossRaidRewardPopup", 0, null, null, new object[] {(int) grade, reward});
		acc.SetBossRaidReceiveReward(DateTime.Now);
		acc.bossRaidData.InitLastData();
		dataMgr.SaveToPlayerPrefabs();
	}

	/// <summary>
	/// The stage clear open anim.
	/// </summary>
	/// <param name="step">Step.</param>
	IEnumerator IconBumpAnim(StepControl step)
	{
		AccountData.AccountDataInfo acc = DataManager.Instance.GetAccountData;
		
		// Guards the case where the current index is past the last step.
		if(currentIndex >= StepControlList.Count){
			NewStep(list[currentIndex].BossIconOn, list[currentIndex].MiddleBossOn, step);
			blockBox.SetActive(false);
			yield break;
		}

		// The max entry's openState records whether the unlock has played. When it is false: wait
		// 0.5 s, play the sound, bump the icon and start the stars, wait 1 s, show the stage as
		// new, then save the flag. Later visits go straight to NewStep.
		if(acc.stageDataList[max].openState == false)
		{
			yield return new WaitForSeconds(0.5f);
			MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_StageOpen", eSoundType.FX);
			OpenStep(list[currentIndex].BossIconOn, list[currentIndex].MiddleBossOn, step, true);
			StartCoroutine(Star());
			yield return new WaitForSeconds(1.0f);
			NewStep(list[currentIndex].BossIconOn, list[currentIndex].MiddleBossOn, step);
			// 끝나고 열리는 셋팅 해뜀!!
			acc.stageDataList[max].openState = true;
			DataManager.Instance.SaveToPlayerPrefabs();
		}
		else {
			NewStep(list[currentIndex].BossIconOn, list[currentIndex].MiddleBossOn, step);
		}
		blockBox.SetActive(false);
	}

	IEnumerator Star()
	{
		// yield return 0 only waits one frame, and the method then continues.
		if(currentIndex < 0) {
			yield return 0;
		}

		AccountData.AccountDataInfo acc = DataManager.Instance.GetAccountData;
		// Lights one star per rank star of the max stage, 0.16 s apart. For example, 3 stars
		// finish after about 0.48 s.
		int cnt = (int) acc.stageDataList[max].rankStar.Value;
		GameObject[] starAction = stepControlList[max].starAction;
		for(int i = 0 ; i < cnt ; i++) {
			starAction[i].SetActive(true);
			starAction[i].GetComponent<Animator>().SetTrigger("Start");
			yield return new WaitForSeconds(0.16f);
		}
	}

	void StarAction(int index, StepControl control)
	{
		AccountData.AccountDataInfo acc = DataManager.Instance.GetAccountData;
		// Turns on the first rankStar stars and turns off the rest. For example, 2 stars out of 3
		// gives on, on, off.
		int len = control.starAction.Length;
		// An index past stageDataList leaves the stars as they are.
		if(index >= acc.stageDataList.Count) return;
		int cnt = (int) acc.stageDataList[index].rankStar.Value;

		for(int i = 0 ; i < len ; i++) {
			if(i < cnt) {
				control.StarAction(i, true);
			}
			else {
				control.StarAction(i, false);
			}
		}
	}

	/// <summary>
	/// 제일 최근 스테이지 입니다!
	/// </summary>
	void NewStep(bool boss, bool middleBoss, StepControl control)
	{
		//맨 처음 실행하면!
		if(DataManager.Instance.GetAccountData.stageDataList.Count == 0) {
			// With no saved stage data, the locked step is not shown as new.
			if(control.name == lockedFalse) return;
		}

		//최근 구입을 누른 스테이지라면
		if(control.name == lockedFalse)
			if(!DataManager.Instance.GetAccountData.newStageBuyState) return;
		
		// Boss wins over middle boss, and middle boss wins over normal.
		if(boss) { control.NewBossStep(); }
		else if(middleBoss){ control.NewMiddleBossStep(); }
		else { control.NewNormalStep(); }
	}

	/// <summary>
	/// 이번에 여러분이 새로 열게되는 스테이지 에요!
	/// </summary>
	void OpenStep(bool boss, bool middleBoss, StepControl control, bool bum = false)
	{
		//맨 처음 실행하면!
		if(DataManager.Instance.GetAccountData.stageDataList.Count == 0) {
			// Same lock rule as NewStep: the locked step opens only after the purchase flag is
			// set.
			if(control.name == lockedFalse) return;
		}

		//최근 구입을 누른 스테이지라면
		if(control.name == lockedFalse)
			if(!DataManager.Instance.GetAccountData.newStageBuyState) return;
			
		// bum adds a bump of the matching step type. Only IconBumpAnim passes true.
		if(boss) { 
			control.OpenBossStep();
			if(bum) {
				control.BumpIcon(StepControl.STEPTYPE.BOSS);
			}
		} 
		else if(middleBoss){ 
			control.OpenMiddleBossStep();
			if(bum) {
				control.BumpIcon(StepControl.STEPTYPE.MIDDLE);
			}
		} 
		else { 
			control.OpenNormalStep();
			if(bum) {
				control.BumpIcon(StepControl.STEPTYPE.NORMAL);
			}
		}
	}

	/// <summary>
	/// 봉인된 스테이지 입니다.!!
	/// </summary>
	void SealStep(int index, bool boss, bool middleBoss, StepControl control)
	{
		if(boss) { control.SealBossStep(); }
		else if(middleBoss){ control.SealMiddleBossStep(); }
		else { control.SealNormalStep(); }
	}

	//======================================================================
	//	Event
	//======================================================================
	
	//자물쇠 열어줌
	public void PurchaseStageState(int index)
	{
		AccountData.AccountDataInfo acc = DataManager.Instance.GetAccountData;
		int toggleIndex = this.toggleButton.SelectedIndex; //토글 버튼 값으로!
		
		//잠금해제 요건이 다른 게 생기면 여기 지역변수로 사용하시길!
		if(list[index].CashBuy && !acc.newStageBuyState)
		{
			//결제를 시도했다라고 이 값에 신호를 준다!
			beforePurchaseStageIndex = index;

			// Price, product id and name come from the first row of the constant table. BuyStage
			// receives the result.
			DataTable.ST_CONSTANT_VALUE value = DataManager.Instance.dataTable.st_constant_value[0];
			GallenexMgr.Instance.Gallenex_Pay_Console(
				value.StageID.ToString(),
				value.StageOpenPrice.ToString(),
				"1",
				value.StageOpen,
				"1",
				string.Empty, string.Empty, BuyStage);

			// Clears the selection, so the manager's entry methods find -1 and do not enter the
			// stage.
			toggleButton.SelectedIndex = -1;
		}
	}

	//유가 아이템을 습득!!
	void BuyStage(bool success, string ssid, string pbid)
	{
		//결제 시도전에 백그라운드나 다른 경로로 빠져나갔다가 왔다!
		if(!success)
		{
			// A failed payment shows the default popup with two string keys and leaves the lock as
			// it is.
			PopupManager.Instance.OpenPopup("Default", 2, null, null, new object[2] {"ST_PURCHASE_JEWEL_000007", "ST_PURCHASE_JEWEL_000008"});
			return;
		}

		DataTable.ST_CONSTANT_VALUE value = DataManager.Instance.dataTable.st_constant_value[0];
		//언락 하는 게 비싸다..ㅠㅠ
		UmengMgr.PayItem(value.StageOpenPrice, "UNLock", 1, 0, UmengMgr.PaySource.AppStore);

		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_LockStageOpen", eSoundType.FX);
		// newStageBuyState is a single account flag, not one per stage. Once it is set, LockStep,
		// OpenStep and NewStep treat the CashBuy step as bought.
		DataManager.Instance.GetAccountData.newStageBuyState = true;
		DataManager.Instance.SaveToPlayerPrefabs();

		// The callback carries no stage index, so it uses the index stored when the purchase
		// began.
		stepControlList[beforePurchaseStageIndex].LockedActive(false, false);
	}
}
