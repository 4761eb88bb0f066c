/*
 * A tutorial step that ends itself after time seconds; WaitForSeconds counts scaled time, so
 * Time.timeScale changes how long it waits.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WaitTutorialStep : BaseTutorialStep
{
    public float time;

    public override void StepIn(Action endDelegate)
    {
        base.StepIn(endDelegate);
        StartCoroutine(Timer());
    }

    IEnumerator Timer()
    {
        yield return new WaitForSeconds(time);
        onEnd();
    }

    public override void StepOut()
    {
        base.StepOut();
    }
}
