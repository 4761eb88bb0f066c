/*
 * Shows the reward for one boss raid grade and adds its material rewards to the account as the
 * popup is built. Init needs arg[0] to be an int grade and arg[1] a BossRewardInfo, and stops when
 * the grade is NONE or the info is null. Otherwise it hides the three grade panels, logs the
 * grade, and shows one panel. S shows jewels and two materials, A and B share one panel with one
 * material, and C shows only jewels. Jewel counts are only displayed here, while materials pass
 * through GainMaterialCor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BossRaidRewardPopup :BasePopup {
	
public tk2dTextMesh				titleText;
public tk2dTextMesh				descText;

public GameObject				gradeS;
public GameObject				gradeAB;
public GameObject				gradeC;

public tk2dSprite				rewardS01;
public tk2dSprite				rewardS02;
public tk2dSprite				rewardAB;


public tk2dTextMesh				rewardS01CountText;
public tk2dTextMesh				rewardS02CountText;
public tk2dTextMesh				rewardABCountText;

public tk2dTextMesh				jewelRewardTextS;
public tk2dTextMesh				jewelRewardTextAB;
public tk2dTextMesh				jewelRewardTextC;



/// <summary>
/// 초기화.
/// </summary>
public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg){
	
	base.Init(onOkHandler,onCloseHandler,arg);
	
	
	//.. 보상 인포 가져오기.
	GlobalData.eBossRaidGrade grade = (GlobalData.eBossRaidGrade)((int)arg[0]);
	BossRewardInfo rewardInfo = (BossRewardInfo)arg[1];
	if (grade == GlobalData.eBossRaidGrade.NONE || rewardInfo == null) return;
	
	DataManager dataManager = DataManager.Instance;
	string gradeRawText = "";
	string rewardText = dataManager.GetString("ST_BOSSSTAGE_000012");
	
	//.. 보상정보가 있는 등급을 활성화한다.
	gradeS.SetActive(false);
	gradeAB.SetActive(false);
	gradeC.SetActive(false);
	
	//..우만 로그.
	Dictionary<string, string> dicAttrs = new Dictionary<string, string>();
	// Enum concatenation logs the member name, for example "S_GRADE".
	dicAttrs["Grade"] = grade + "";
	UmengMgr.SetEventMap("BossRaid", dicAttrs);
	
	switch(grade){
		
		case GlobalData.eBossRaidGrade.S_GRADE:
		
			// The grade letter is wrapped around the looked-up reward text, and the result is
			// appended to the description.
			gradeRawText = "(S" + rewardText + ")";
			gradeS.SetActive(true);
			
			//..젬
			if (jewelRewardTextS != null){
				if (rewardInfo.RewardType[0] == 1){
					jewelRewardTextS.text = rewardInfo.RewardCount[0].ToString();
				}
			}
		
			//.. 아이템1 보상
			if (rewardS01 != null){
				if (rewardInfo.RewardType[1] == 2){
					
					rewardS01.SetSprite("Material0" + rewardInfo.RewardIndex[1] +"_Active");
					rewardS01CountText.text = rewardInfo.RewardCount[1].ToString();
					
					//...보스레이드 s등급 재화 지급
					GainMaterialCor(rewardInfo.RewardIndex[1], rewardInfo.RewardCount[1]);
				}
			}
			//.. 아이템2 보상 
			if (rewardS02 != null){
				if (rewardInfo.RewardType[2] == 2){
					
					rewardS02.SetSprite("Material0" + rewardInfo.RewardIndex[2] +"_Active");
					rewardS02CountText.text = rewardInfo.RewardCount[2].ToString();
					
					//...보스레이드 s등급 재화 지급
					GainMaterialCor(rewardInfo.RewardIndex[2], rewardInfo.RewardCount[2]);
				}
			}
			break;
		
		case GlobalData.eBossRaidGrade.A_GRADE:
		case GlobalData.eBossRaidGrade.B_GRADE:
			
			// A and B share the gradeAB panel and differ only in this letter.
			if (grade == GlobalData.eBossRaidGrade.A_GRADE){			                 
				gradeRawText = "(A" + rewardText + ")";
			}else if (grade == GlobalData.eBossRaidGrade.B_GRADE){			
				gradeRawText = "(B" + rewardText + ")";
			}
			gradeAB.SetActive(true);
			
			//..젬
			if (jewelRewardTextAB != null){
				if (rewardInfo.RewardType[0] == 1){
					jewelRewardTextAB.text = rewardInfo.RewardCount[0].ToString();
				}
			}
			
			//.. 아이템1 보상 보상은 한개.
			if (rewardAB != null){
				if (rewardInfo.RewardType[1] == 2){
					
					rewardAB.SetSprite("Material0" + rewardInfo.RewardIndex[1] +"_Active");
					rewardABCountText.text = rewardInfo.RewardCount[1].ToString();
					
					//...보스레이드 A, B등급 재화 지급
					GainMaterialCor(rewardInfo.RewardIndex[1], rewardInfo.RewardCount[1]);
				}
			}
			break;
			
		// Grade C grants no materials; its jewel count is only displayed.
		case GlobalData.eBossRaidGrade.C_GRADE:
			gradeRawText = "(C" + rewardText + ")";
			gradeC.SetActive(true);
			
			//..젬
			if (jewelRewardTextC != null){
				if (rewardInfo.RewardType[0] == 1){
					jewelRewardTextC.text = rewardInfo.RewardCount[0].ToString();
				}
			}
			break;
		}
	
	titleText.text = dataManager.GetString("ST_BOSSSTAGE_000010");
	descText.text = dataManager.GetString("ST_BOSSSTAGE_000011") + gradeRawText;
	
}


public override void OnCancel(){
	base.OnCancel();
}

private void GainMaterialCor(params int[] args){
	
	AccountData.AccountDataInfo accountInfo = DataManager.Instance.GetAccountData;
	
	// args[0] is the material index and args[1] the count. Index 0 means no material, so nothing
	// is added.
	int materialIndex = args[0];
	int count = args[1];
	
	if (materialIndex == 0) return;
	
	// Reads the current amount and writes back the sum, e.g. 12 held plus 3 granted stores 15.
	int value = accountInfo.GetMaterial(materialIndex);
	accountInfo.SetMaterial(materialIndex, value + count);
}

}
