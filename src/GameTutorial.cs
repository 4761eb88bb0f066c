/*
 * Hosts named tutorials as a popup and plays one of them, chosen by the first Init argument. Each
 * tutorial chains the BaseTutorialStep components found on its step object. Each step gets
 * NextStep as its end callback, which runs StepOut on the current step and StepIn on the next.
 * After the last step, the popup hides itself and cancels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameTutorial : BasePopup
{
	[Serializable]
	public class Tutorial
	{
		[SerializeField]
		public string tutorialName;

		[SerializeField]
		public GameObject stepObject;

		private BaseTutorialStep[] step;

		private int currentIndex;

		private Action onEnd;

		public void StartTutorial(Action endDelegate)
		{
			this.onEnd = endDelegate;
			this.currentIndex = 0;
			this.stepObject.SetActive(true);
			// Steps run in the order GetComponents returns them on stepObject. Only the first one
			// is explicitly enabled.
			this.step = this.stepObject.GetComponents<BaseTutorialStep>();
			for (int i = 0; i < this.step.Length; i++)
			{
				this.step[i].enabled = false;
			}
			this.step[this.currentIndex].enabled = true;
			this.step[this.currentIndex].StepIn(this.NextStep);
		}

		public void NextStep()
		{
			this.step[this.currentIndex].StepOut();
			this.currentIndex++;
			if (this.currentIndex < this.step.Length)
			{
				this.step[this.currentIndex].StepIn(this.NextStep);
				return;
			}
			this.onEnd();
		}
	}

	public GameObject blockBox;

	public GameObject slideUI;
	
	public GameObject touchImg;

	public BubbleBoxUI bubbleUI;

	public tk2dUIItem input;

	public List<GameTutorial.Tutorial> tutorialList;

	private GameTutorial.Tutorial tutorial;
	
	public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg)
	{
		CameraManager.Instance.ShowLoading(false, false);
		base.Init(onOkHandler, onCloseHandler, arg);
		// Set before any step starts, because every step reads this static field in StepIn.
		BaseTutorialStep.gameTutorial = this;
		StartTutorial(arg[0] as string);
	}

	public void StartTutorial(string name)
	{
		// An unknown name leaves tutorial null, so nothing runs and IsPlay returns false.
		this.tutorial = this.FindTutorial(name);
		if (this.tutorial == null)
		{
			return;
		}
		this.tutorial.StartTutorial(this.OnTutorialEnd);
	}

	private void OnTutorialEnd()
	{
		CompleteMainMenuTotorial();
		OnCancel();
	}

	private void CompleteMainMenuTotorial()
	{
		CameraManager.Instance.ShowCamera(false);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// This is separate from Tutorial.NextStep. It increments the saved tutorialComplete counter
	/// and persists it when DataManager exists.
	/// </summary>
	public static void NextStep()
	{
		if (DataManager.Instance != null)
		{
			var value = DataManager.Instance.GetAccountData.tutorialComplete.Value;
			DataManager.Instance.GetAccountData.tutorialComplete.Value = value + 1u;
			DataManager.Instance.SaveToPlayerPrefabs();
		}
	}

	private GameTutorial.Tutorial FindTutorial(string name)
	{
 		return tutorialList.Find(item => item.tutorialName == name);
	}

	public bool IsPlay()
	{
		if (tutorial == null)
		{
			return false;
		}
		return true;
	}
}
