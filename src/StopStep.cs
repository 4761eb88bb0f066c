/*
 * Tutorial step that pauses or resumes the game timer according to stop, then ends at once.
 */
using UnityEngine;
using System;

public class StopStep : BaseTutorialStep
{
	public bool stop;
	public override void StepIn(System.Action endDelegate)
	{
		base.StepIn(endDelegate);
		if(stop)
			GameTimer.Pause = true;
		else
			GameTimer.Pause = false;

		// The main character is set idle and input is turned off while stopped, or back on when
		// resuming.
		if(InputManager.Instance != null)
		{
            UnitControlManager.Instance.ChangeMainCharacterMove(eCharacterMoveType.IDLE, Vector3.zero);
			
			InputManager.Instance.enabled = !stop;
		}
			
		if(GameSceneManager.Instance != null)
			GameSceneManager.Instance.TutorialStopStep = stop;
		
		onEnd();
	}
	public override void StepOut()
	{
		base.StepOut();
	}
}
