/*
 * Tutorial step that shows the bubble UI with the localized text for tableID; the step ends when
 * the bubble's playback calls endDelegate.
 */
using UnityEngine;
using System;

public class BubbleBoxTutorialStep : BaseTutorialStep
{
    public string tableID;
    public override void StepIn(System.Action endDelegate)
    {
        base.StepIn(endDelegate);
        gameTutorial.bubbleUI.gameObject.SetActive(true);
        gameTutorial.bubbleUI.Play(DataManager.Instance.GetString(tableID), endDelegate);
    }
    public override void StepOut()
    {
        gameTutorial.bubbleUI.gameObject.SetActive(false);
    }
}
