using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tutorial step that activates or deactivates a named object, either anywhere in the scene or
/// under a named root.
/// </summary>
public class UIEnableStep : BaseTutorialStep
{
    public string rootName;
    public string objectName;
    public bool enable;

    public override void StepIn(Action endDelegate)
    {
        base.StepIn(endDelegate);
        if (string.IsNullOrEmpty(rootName))
        {
            StartCoroutine(StepCoroutine());
        }
        else
        {
            // Searching with inactive children included lets this branch find and re-enable an
            // object that GameObject.Find cannot see.
            var root = GameObject.Find(rootName);
            Transform[] tms = root != null ? root.GetComponentsInChildren<Transform>(true) : new Transform[0];
            GameObject o = null;
            for (int i = 0; i < tms.Length; i++)
            {
                // No break, so if several children share the name, the last one in hierarchy order
                // wins.
                if (tms[i].name == objectName)
                {
                    o = tms[i].gameObject;
                }
            }
            if (o != null)
            {
                o.SetActive(enable);
            }
            else
            {
                Debug.Log("????");
            }
            // The step ends on the same frame, whether or not the object was found.
            onEnd();
        }
    }

    IEnumerator StepCoroutine()
    {
        var o = GameObject.Find(objectName);
        // When enabling, waits frame by frame for the object to appear; when disabling, a missing
        // object simply ends the step.
        while (o == null && enable)
        {
            yield return 0;
            o = GameObject.Find(objectName);
        }
        if (o != null)
        {
            o.SetActive(enable);
        }
        onEnd();
    }

    public override void StepOut()
    {

    }
}
