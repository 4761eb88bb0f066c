using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class StepManager : MonoBehaviour
{
	static StepManager inst;

	public static StepManager Instance
	{
		get
		{
			return inst;
		}
		private set
		{
			inst = value;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	public void StepUpdate()
	{
		if(DataManager.Instance.GetStepData.mainMenuStep == GlobalData.MAINMENU_STEP.GO_STAGESELECT)
		{
			Flag();
		}
		else
		{
			StartCoroutine(Step());
		}
	}

	IEnumerator Step()
	{
		while (CameraManager.Instance.loading.activeSelf == true)
		{
			yield return 0;
		}
		Flag ();	
	}

	void Flag()
	{		
		DataManager step = DataManager.Instance;
		if(step.GetStepData.mainMenuStep != 0  && step.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
		{
			MainMenuStep(step.GetStepData.mainMenuStep);
		}
		else if( step.GetStepData.inGameStep != 0 && step.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
		{
			InGameStep(step.GetStepData.inGameStep);
		}
		step.GetStepData.StepClear();
	}
	
	void MainMenuStep(GlobalData.MAINMENU_STEP step)
	{
		var main = MainMenuScene.Instance;

		switch(step)
		{
		case GlobalData.MAINMENU_STEP.GO_STAGESELECT:
			main.upperViewManager.CallOnAnimStart(0f);
			break;
		case GlobalData.MAINMENU_STEP.OPEN_PACKAGEPOPUP:
			main.upperViewManager.packageStoreBtn.OnStoreButtonClick();
			break;
		case GlobalData.MAINMENU_STEP.OPEN_UPGRADEPOPUP:
			main.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
			break;
		}	
	}

	void InGameStep(GlobalData.INGAME_STEP step)
	{
		switch (step)
		{
		}
	}
}
