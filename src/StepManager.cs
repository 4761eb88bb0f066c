/*
 * Applies a pending main-menu or in-game step recorded in DataManager's step data. The step runs
 * only while the matching scene type is current, and the pending step is cleared either way.
 * StepUpdate applies it at once for GO_STAGESELECT. Otherwise it waits until the loading screen is
 * hidden.
 */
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
		// GO_STAGESELECT skips the wait for the loading screen. Any other value is applied only
		// after loading.activeSelf becomes false.
		if(DataManager.Instance.GetStepData.mainMenuStep == GlobalData.MAINMENU_STEP.GO_STAGESELECT)
		{
			ApplyPendingStep();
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
		ApplyPendingStep ();	
	}

	void ApplyPendingStep()
	{		
		DataManager dataMgr = DataManager.Instance;
		// A zero value means no pending step; the scene-type check keeps a main-menu step from
		// running in game and the reverse.
		if(dataMgr.GetStepData.mainMenuStep != 0  && dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
		{
			MainMenuStep(dataMgr.GetStepData.mainMenuStep);
		}
		else if( dataMgr.GetStepData.inGameStep != 0 && dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
		{
			InGameStep(dataMgr.GetStepData.inGameStep);
		}
		// Clears the pending step even when nothing ran, so a step recorded for the other scene is
		// dropped.
		dataMgr.GetStepData.StepClear();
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
