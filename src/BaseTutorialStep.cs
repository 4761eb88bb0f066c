/*
 * Stores the end callback a step calls when finished; StepOut is an empty cleanup hook.
 */
using System;
using UnityEngine;


public class BaseTutorialStep : MonoBehaviour
{
	public static GameTutorial gameTutorial;

	protected Action onEnd;

	public virtual void StepIn(Action endDelegate)
	{
		this.onEnd = endDelegate;
	}

	public virtual void StepOut()
	{
	}
}
