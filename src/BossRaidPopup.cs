/*
 * Runs the daily boss raid status popup: Init fills the localized labels, shows the accumulated
 * point as digit sprites, and picks the grade that point reaches. That grade and the stage index
 * are written to account data, and every change is saved through SaveToPlayerPrefabs. SetPopupText
 * assigns m_dataManager, so it must run before SetTotalPoint, SetGradeData, SetTimer and the
 * purchase methods, which all use that field. Update calls SetTimer every frame to count down to
 * local midnight and reset the day's data. The retry purchase chain runs ReTry, then BuyRetryOK,
 * then CompleteReTryeBuy, which rebuilds the popup in Init's order. CheckBossRaidReward consumes a
 * stored grade by opening BossRaidRewardPopup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BossRaidPopup :BasePopup {

[System.Serializable]
public class GradeMark{
public tk2dTextMesh gradePointText;
public GameObject selected;
public tk2dTextMesh jewelRewardText;
public tk2dTextMesh itemRewardCountText;
public tk2dTextMesh itemReward02CountText;
public tk2dSprite itemReward;
public tk2dSprite itemReward02;
}

public tk2dTextMesh					titleText;
public tk2dTextMesh					raidCountText;
public tk2dTextMesh					closeText;
public tk2dTextMesh					raidTimeText;
public tk2dTextMesh					rewardGradeText;
public tk2dTextMesh					descText;
public tk2dSprite					stageIndex;
public List<tk2dSprite>				numSpriteList = new List<tk2dSprite>();		
public GameObject					continueBtn;
public GameObject					reTryBtn;

public GradeMark[] gradeMark = new GradeMark[4];

private DateTime					untilTime;
private DateTime					currentTime;
private	DateTime					lastTime;
private	TimeSpan					counter;

private DataManager m_dataManager;



/// <summary>
/// 보스레이드 보상이 있으면 보상 팝업으로 연결한다.
/// </summary>
void CheckBossRaidReward(){
	
	// Reads the singleton itself instead of m_dataManager, so this method does not depend on
	// SetPopupText having run.
	DataManager dataManager = DataManager.Instance;
	
	// 보상을 받은 횟수가 0이상이면 리턴한다.
	if (dataManager.GetAccountData.CheckBossRaidRewardTime()) return;	
	
	// 받은 마지막 등급이 없으면 리턴한다.
	GlobalData.eBossRaidGrade grade = (GlobalData.eBossRaidGrade)dataManager.GetAccountData.bossRaidData.lastMyGrade.Value;
	if ((int)grade <= -1) return;
	
	// 보스레이드 정보를 불러온다.
	DataTable.ST_BOSSRAID_INFO st_bossRaidInfo = dataManager.GetBossRaidInfoTable((int)dataManager.GetAccountData.bossRaidData.lastBossStageIndex.Value);
	if (st_bossRaidInfo == null) return;
	
	// 등급에 해당하는 보상 정보를 가져온다.
	BossRewardInfo rewardInfo = null;
	// A grade outside S to C, such as NONE, leaves rewardInfo null; the popup still opens, and
	// BossRaidRewardPopup.Init returns early on a null reward info.
	switch(grade){
		case GlobalData.eBossRaidGrade.S_GRADE: 	{rewardInfo = st_bossRaidInfo.GradeS; 	break;}
		case GlobalData.eBossRaidGrade.A_GRADE:		{rewardInfo = st_bossRaidInfo.GradeA; 	break;}
		case GlobalData.eBossRaidGrade.B_GRADE:		{rewardInfo = st_bossRaidInfo.GradeB;	break;}
		case GlobalData.eBossRaidGrade.C_GRADE:		{rewardInfo = st_bossRaidInfo.GradeC;	break;}
	}
	
	
	// 보스레이드 보상 팝업으로 연결한다.
	PopupManager popupManager = PopupManager.Instance;
	// The last two arguments arrive as arg[0] (an int grade) and arg[1] (the reward info), the
	// order and types BossRaidRewardPopup.Init casts them to.
	popupManager.OpenPopup("BossRaidRewardPopup", 0, null, null, (int)grade, rewardInfo);
	
	//.보스레이드 보상 팝업으로 연결한 시간을 저장한다.
	dataManager.GetAccountData.SetBossRaidReceiveReward(DateTime.Now);
	
	// 저장되어 있는 마지막 보상 정보를 초기화한다.
	dataManager.GetAccountData.bossRaidData.InitLastData();
	
	
	// 데이터를 저장한다.
	dataManager.SaveToPlayerPrefabs();
}




/// <summary>
/// 팝업 텍스트를 설정한다.
/// </summary>
void SetPopupText(){
	
	// Every later use of m_dataManager in this class relies on this assignment.
	m_dataManager = DataManager.Instance;
	//....날짜를 한 번 계신해서 지난 날짜면 데이터를 초기화한다.
	currentTime = DateTime.Now;
	int yyyy = (int)m_dataManager.GetAccountData.bossRaidData.lastConnect.year.Value;
	int mm = (int)m_dataManager.GetAccountData.bossRaidData.lastConnect.month.Value;
	int dd = (int)m_dataManager.GetAccountData.bossRaidData.lastConnect.day.Value;
	//...처음 접속한게 아니라면.
	if (!(yyyy == 0 && mm == 0 && dd == 0)){
		
		//... 보스레이드의 마지막 클리어 날짜가 현재 날짜와 다르다면 데이터르 초기화한다.
		if (yyyy != currentTime.Year || mm != currentTime.Month || dd != currentTime.Day){
			
			//.. 보스레이드 사용 정보를 초기화한다.
			InitBossRaidData();
		}
	}
	//...마지막 접속시간 정보를 변경한다.
	m_dataManager.GetAccountData.SetBossRaidLastConnect(currentTime);
	
	//.. 데이터 저장한다.
	m_dataManager.SaveToPlayerPrefabs();
	
	
	// Rebuilt from the date just saved, so lastTime is today at 00:00; SetTimer compares against
	// it every frame.
	lastTime = new DateTime((int)m_dataManager.GetAccountData.bossRaidData.lastConnect.year.Value,
							(int)m_dataManager.GetAccountData.bossRaidData.lastConnect.month.Value,
							(int)m_dataManager.GetAccountData.bossRaidData.lastConnect.day.Value);


	titleText.text = m_dataManager.GetString("ST_BOSSSTAGE_000001");
	// Produces text such as "label : 2 / 5", where 2 is the stored use count and 5 the constant
	// limit.
	raidCountText.text = m_dataManager.GetString("ST_BOSSSTAGE_000002") + " : "
		 			   + m_dataManager.GetAccountData.bossRaidData.bossRaidCount.Value + " / "
		 			   + m_dataManager.GetConstantValue().BossRaidCount;
	closeText.text = m_dataManager.GetString("ST_BOSSSTAGE_000003");
	rewardGradeText.text = m_dataManager.GetString("ST_BOSSSTAGE_000007");
	descText.text = m_dataManager.GetString("ST_BOSSSTAGE_000008");
}

/// <summary>
/// 현재 누적 포인트에 맞기 숫자를 변경한다.
/// </summary>
void SetTotalPoint(){
	
	int totalPoint = (int)m_dataManager.GetAccountData.bossRaidData.myPoint.Value;
	int digit = 0;
	
	// Sprite i shows digit totalPoint / 10^i % 10, so element 0 is the ones place; for 4072 with
	// four sprites the names are d2, d7, d0, d4, and extra sprites show d0 as leading zeros.
	for (int i = 0; i < numSpriteList.Count; ++i){
		
		if (i == 0){
			digit = totalPoint % 10;
		}else{
			int placeValue = 1;
			for (int j = 0; j < i; ++j){
				placeValue *= 10;
			}
			//.. count2 =  111 / 100 % 10 = 1
			digit = totalPoint / (placeValue) % 10;
		}
		// A char plus a string concatenates, giving names like "d7".
		numSpriteList[i].SetSprite('d' + digit.ToString());
	}
	
}


/// <summary>
/// 보스레이드 정보를 초기화한다.
/// </summary>
void InitBossRaidData(){
	// Resets the raid data and saves at once, so the reset survives even if the popup closes right
	// after.
	m_dataManager.GetAccountData.bossRaidData.Init();
	m_dataManager.SaveToPlayerPrefabs();
}

/// <summary>
/// 타이머를 설정한다.
/// </summary>
void SetTimer(){
	
	currentTime = DateTime.Now;
	
	// untilTime is the next local midnight; at 21:15:30 the counter is 2h 44m 30s, and Days is
	// never shown because the span stays under 24 hours.
	untilTime = currentTime.Date.AddDays(1);
	counter = untilTime - currentTime;
	
	raidTimeText.text = counter.Hours.ToString() + m_dataManager.GetString("ST_BOSSSTAGE_000004") + " " +counter.Minutes.ToString() + m_dataManager.GetString("ST_BOSSSTAGE_000005") + " " + counter.Seconds.ToString() + m_dataManager.GetString("ST_BOSSSTAGE_000006");
	
	// The span is always positive, so all three parts read zero only when less than one whole
	// second is left before midnight; the data is then reset and the popup closed.
	if(counter.Hours <= 0 && counter.Minutes <= 0 && counter.Seconds <= 0){
		InitBossRaidData();
		OnCancel();
	}
	
	
	//..처음 접속한게 아니라면.
	if (!(lastTime.Year == 0 && lastTime.Month == 0 && lastTime.Day == 0)){
		
		//... 보스레이드의 마지막 클리어 날짜가 현재 날짜와 다르다면 데이터르 초기화한다.
		if (lastTime.Year != currentTime.Year || lastTime.Month != currentTime.Month || lastTime.Day != currentTime.Day){
			
			//.. 보스레이드 사용 정보를 초기화한다.
			InitBossRaidData();
		}
	}
}

/// <summary>
/// 플레이어의 누적포인트에 맞기 등급을 기록한다.
/// </summary>
void SetGradeData(){
	// Stays NONE when the point is below every threshold.
	GlobalData.eBossRaidGrade grade = GlobalData.eBossRaidGrade.NONE;
	int totalPoint = (int)m_dataManager.GetAccountData.bossRaidData.myPoint.Value;
	
	// The stage index is fixed to 1, and that table row's stage prefab and icon names are copied
	// into in-game data.
	m_dataManager.GetInGameData.bossRaidIndex = 1;
	DataTable.ST_BOSSRAID_INFO st_bossRaidInfo = m_dataManager.GetBossRaidInfoTable(m_dataManager.GetInGameData.bossRaidIndex);
	
	if (st_bossRaidInfo == null) return;
	
	m_dataManager.GetInGameData.bossRaidStagePrefabName = st_bossRaidInfo.StageName;
	m_dataManager.GetInGameData.bossRaidIconName = st_bossRaidInfo.BGIconName;
		
	
	BossRewardInfo rewardInfo = null;
	
	// Thresholds run in S, A, B, C order. A grade at index i is chosen when the point is below
	// index i-1 and at or above index i. With S=1000, A=700, B=400, C=100, a point of 550 selects
	// index 2. (eBossRaidGrade)i therefore maps indices 1 to 3 directly to enum values.
	int[] gradePointArray = new int[4] {st_bossRaidInfo.GradeS.GradePoint,
										st_bossRaidInfo.GradeA.GradePoint,
										st_bossRaidInfo.GradeB.GradePoint,
										st_bossRaidInfo.GradeC.GradePoint
		};
	
	for (int i = 0; i < gradeMark.Length; ++i){
		
		// Marks beyond the fourth are left untouched.
		if (i >= 4) continue;
		
		//.. 등급에 맞는 보상 정보를 가져온다.
		if (i == 0)											{rewardInfo = st_bossRaidInfo.GradeS; }	//...S
		else if (i == 1)									{rewardInfo = st_bossRaidInfo.GradeA; }	//...A
		else if (i == 2)									{rewardInfo = st_bossRaidInfo.GradeB; }	//...B
		else if (i == 3)									{rewardInfo = st_bossRaidInfo.GradeC; }	//...C
		
		if (rewardInfo == null) continue;
		
		
		//.. 포인트
		if (gradeMark[i].gradePointText != null){
			string pointLabel = m_dataManager.GetString("ST_BOSSSTAGE_000005");
			gradeMark[i].gradePointText.text = rewardInfo.GradePoint.ToString() + pointLabel;
		}
		
		//.. 선택됨
		if (gradeMark[i].selected != null){
			// Every mark is hidden first, so after the loop only the matched grade's mark is
			// visible.
			gradeMark[i].selected.gameObject.SetActive(false);
		}
		//.. 젬 보상
		if (gradeMark[i].jewelRewardText != null){
			// The jewel count is shown only when slot 0's type is 1, and material slots only when
			// their type is 2; a material index of 3 gives the sprite "Material03_Active".
			if (rewardInfo.RewardType[0] == 1){
				gradeMark[i].jewelRewardText.text = rewardInfo.RewardCount[0].ToString();
			}
		}
		//.. 아이템1 보상
		if (gradeMark[i].itemReward != null){
			if (rewardInfo.RewardType[1] == 2){
				
				gradeMark[i].itemReward.SetSprite("Material0" + rewardInfo.RewardIndex[1] +"_Active");
				gradeMark[i].itemRewardCountText.text = rewardInfo.RewardCount[1].ToString();
			}
		}
		//.. 아이템2 보상 
		if (gradeMark[i].itemReward02 != null){
			if (rewardInfo.RewardType[2] == 2){
				
				gradeMark[i].itemReward02.SetSprite("Material0" + rewardInfo.RewardIndex[2] +"_Active");
				gradeMark[i].itemReward02CountText.text = rewardInfo.RewardCount[2].ToString();
			}
		}
		
		
		//.. 등급 등록
		if (i == 0){
			if (totalPoint >= gradePointArray[i]){
				gradeMark[i].selected.gameObject.SetActive(true);
				grade = GlobalData.eBossRaidGrade.S_GRADE;
			}
			
		}else if (i > 0){
			if (totalPoint < gradePointArray[i - 1] && totalPoint >= gradePointArray[i]){
				gradeMark[i].selected.gameObject.SetActive(true);
				grade = (GlobalData.eBossRaidGrade)i;
			}
		}
	}
	
	
	//....등급 기록
	m_dataManager.GetAccountData.SetLastBossStageIndex(m_dataManager.GetInGameData.bossRaidIndex);	// 클리어한 보스레이드 스테이지 인덱스를 기록한다.
	m_dataManager.GetAccountData.SetBossRaidMyGrade(grade);
	m_dataManager.SaveToPlayerPrefabs();
	
	//.. 버튼 처리.
	closeText.gameObject.SetActive(false);
	continueBtn.SetActive(true);
	reTryBtn.SetActive(false);

	
	//.. 계속하기 한 횟수가 보스레이드 총 개수 이상이면 리트라이 버튼 처리한다.
	bool showReBtn = false;
	
	// The retry button replaces continue once the use count reaches the constant limit.
	if ((long)m_dataManager.GetAccountData.bossRaidData.bossRaidCount.Value >= m_dataManager.GetConstantValue().BossRaidCount){
		showReBtn = true;
	}

	//..보상정보 시간보다 현재시간이 높다면 리트라이 버튼 처리한다.
	currentTime = DateTime.Now;
	
	// Year, month and day are each tested on their own in that order; a stored reward date of the
	// same day makes the day test true.
	if(currentTime.Year < (int)m_dataManager.GetAccountData.bossRaidData.receiveReward.year.Value){
		showReBtn = true;
	}else if (currentTime.Month < (int)m_dataManager.GetAccountData.bossRaidData.receiveReward.month.Value){
		showReBtn = true;
	}else if (currentTime.Day <= (int)m_dataManager.GetAccountData.bossRaidData.receiveReward.day.Value){
		showReBtn = true;
	}
	
	if (showReBtn){
		
		//... 계속하기 카운트를 초기화하다.
		m_dataManager.GetAccountData.bossRaidData.bossRaidCount.Value = 0;		
		m_dataManager.SaveToPlayerPrefabs();
		
		//.. 보스레이드 다시하기 버튼을 활성화한다.
		closeText.gameObject.SetActive(true);
		continueBtn.SetActive(false);
		reTryBtn.SetActive(true);
	}
	
}

/// <summary>
/// 초기화.
/// </summary>
public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg){
	base.Init(onOkHandler,onCloseHandler,arg);
	
	// 팝업 텍스트를 설정한다.
	SetPopupText();
	
	// 총 포인트를 설정한다.
	SetTotalPoint();
	
	// 그레이드 정보를 설정한다.
	SetGradeData();
}

public void Continue(){
	// Closes this popup before opening the item shop. The third ShowSprite flag is true only when
	// the current scene is the in-game scene.
	OnCancel();
	
	// 상자 상점으로 이동한다.
	GameObject itemShopPopup = PopupManager.Instance.OpenPopup("ItemShop", 0 , null, null, "ST_LAUNCH_READY_SCENE_000006", "ST_LAUNCH_READY_SCENE_000001");
	if (itemShopPopup == null) return;
	ItemControl ic = itemShopPopup.GetComponent<ItemControl>();
	if (ic == null) return;
	bool open = m_dataManager.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE ? true : false;
	ic.ShowSprite(true, open, true);
}

public void ReTry(){
	
	DataTable.ST_CONSTANT_VALUE constantValue = m_dataManager.dataTable.st_constant_value[0];
	
	// The price is integer-divided by 100 for display, so 550 shows as 5.
	PopupManager.Instance.OpenPopup("PuchaseByCash", 0, BuyRetryOK, null, "ST_PURCHASE_0000010", "ST_PURCHASE_0000011", constantValue.BossRaidRetryPrice / 100);
}


/// <summary>
/// Runs as the purchase popup's OK callback and starts payment, with CompleteReTryeBuy as the
/// result handler.
/// </summary>
public void BuyRetryOK(){
	DataTable.ST_CONSTANT_VALUE constantValue = m_dataManager.dataTable.st_constant_value[0];
	GallenexMgr.Instance.Gallenex_Pay_Console(constantValue.BossRaidID.ToString(),constantValue.BossRaidRetryPrice.ToString(), "1",
			constantValue.BossRaidRetry, constantValue.BossRaidCount.ToString(), "", "", CompleteReTryeBuy);
	
}
public void CompleteReTryeBuy(bool success, string ssid, string pbid){
	// A failed payment shows a message and changes no data.
	if (!success){ 
	PopupManager.Instance.OpenPopup("Default", 2, null,	null, "ST_PURCHASE_JEWEL_000007" , "ST_PURCHASE_JEWEL_000008");
		return;
	}
	PopupManager.Instance.OpenPopup("Default", 2, null,	null, "ST_PURCHASE_JEWEL_000001" , "ST_PURCHASE_JEWEL_000002");
	DataTable.ST_CONSTANT_VALUE constantValue = m_dataManager.dataTable.st_constant_value[0];
	UmengMgr.PayItem(constantValue.BossRaidRetryPrice, "BossRaid"
		, 1, 0, UmengMgr.PaySource.AppStore);
	// After a successful payment, the raid data is reset and the three setup steps rerun in Init's
	// order, so the labels, digits, grade and buttons reflect the reset.
	InitBossRaidData();
	SetPopupText();
	SetTotalPoint();
	SetGradeData();
}


/// <summary>
/// Runs every frame while the popup is active, so the countdown text refreshes continuously.
/// </summary>
void Update(){
	SetTimer();
}
}
