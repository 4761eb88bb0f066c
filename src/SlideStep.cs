/*
 * Tutorial step that shows the slide hint and waits for a drag. The drag must run from a press to
 * more than 100 pixels away while the button is still held. It then forces the main menu slide
 * left for one frame and ends the step.
 */
using System;
using System.Collections;
using UnityEngine;


public class SlideStep : BaseTutorialStep
{
	public override void StepIn(Action endDelegate)
	{
		base.StepIn(endDelegate);
		gameTutorial.slideUI.SetActive(true);
		base.StartCoroutine(this.slideCheck());
	}

	private IEnumerator slideCheck()
	{
		Vector3 touchStart = Vector3.zero;
		// Waiting one frame keeps the press that started this step from counting as the drag's
		// start.
		yield return 0;
		bool hasFirstTouch = false;
		float dist = 0f;
		for (;;)
		{
			if (Input.GetMouseButtonDown(0))
			{
				touchStart = Input.mousePosition;
				hasFirstTouch = true;
			}
			else if (Input.GetMouseButton(0) && hasFirstTouch)
			{
				dist = (Input.mousePosition - touchStart).sqrMagnitude;
				// sqrMagnitude is compared with 10000, which is a distance of 100 pixels without a
				// square root.
				if (dist > 10000f)
				{
					break;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				hasFirstTouch = false;
			}
			yield return 0;
		}
		// The direction is held for exactly one frame, then reset to NONE before onEnd.
		MainMenuScene.Instance.slide.SlideDirection = UITouchSlide.Direction.LEFT;
		yield return 0;
		MainMenuScene.Instance.slide.SlideDirection = UITouchSlide.Direction.NONE;
		this.onEnd();
		yield break;
	}

	public override void StepOut()
	{
		base.StepOut();
		gameTutorial.slideUI.SetActive(false);
	}
}
