/*
 * A tutorial step that shows or hides one named object and then ends. With rootName set, it
 * searches every child of that root at once, inactive ones included. Without it, it uses
 * GameObject.Find, which sees only active objects, and retries each frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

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
            var root = GameObject.Find(rootName);
            Transform[] transforms = root != null ? root.GetComponentsInChildren<Transform>(true) : new Transform[0];
            GameObject target = null;
            for (int i = 0; i < transforms.Length; i++)
            {
                // There is no break, so if several children share the name the last one in
                // traversal order is used.
                if (transforms[i].name == objectName)
                {
                    target = transforms[i].gameObject;
                }
            }
            if (target != null)
            {
                target.SetActive(enable);
            }
            else
            {
                Debug.Log("????");
            }
            // The step ends whether or not the object was found.
            onEnd();
        }
    }

    IEnumerator StepCoroutine()
    {
        var target = GameObject.Find(objectName);
        // When hiding, a missing object ends the wait at once; when showing, it waits until an
        // active object with that name appears.
        while (target == null && enable)
        {
            yield return 0;
            target = GameObject.Find(objectName);
        }
        if (target != null)
        {
            target.SetActive(enable);
        }
        onEnd();
    }

    public override void StepOut()
    {

    }
}
