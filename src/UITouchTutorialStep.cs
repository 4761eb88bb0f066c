/*
 * A tutorial step that makes the player tap one UI object. It waits until the object exists, moves
 * it under this step in front of the block box, and sizes and places the input collider and touch
 * image over it. A click passes a simulated click to the object's tk2dUIItem and ends the step,
 * and StepOut puts the object back where it was.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UITouchTutorialStep : BaseTutorialStep
{
    public bool showBlockBox = true;
    private Transform targetParent_;
    private Vector3 targetPos_;
    public string objectName;
    private GameObject targetObject_;
    public bool isPopupUI = false;

    public override void StepIn(Action endDelegate)
    {
        base.StepIn(endDelegate);
        gameTutorial.input.gameObject.SetActive(true);
        gameTutorial.touchImg.SetActive(true);
        gameTutorial.blockBox.SetActive(showBlockBox);
        StartCoroutine(StepInCoroutine());
    }

    IEnumerator StepInCoroutine()
    {
        targetObject_ = GameObject.Find(objectName);
        // Polls once a frame; GameObject.Find returns only active objects, so an inactive target
        // keeps the step waiting.
        while (targetObject_ == null)
        {
            yield return 0;
            targetObject_ = GameObject.Find(objectName);
        }

        // The original world position and parent are saved so StepOut can restore them.
        targetPos_ = targetObject_.transform.position;
        targetParent_ = targetObject_.transform.parent;
        Vector3 actPos = targetObject_.transform.position;
        if (isPopupUI == false)
        {
            // For non-popup UI, the x position of the popup camera is added to the target's x.
            actPos.x += PopupManager.Instance.camera.transform.position.x;
        }
        actPos.z = gameObject.transform.position.z + 30;
        targetObject_.transform.position = actPos;
        targetObject_.transform.parent = this.gameObject.transform;
        // The input area copies the size of whichever collider the target has, a 3D one first;
        // with neither, it keeps its old size.
        if (targetObject_.collider != null)
        {
            ((BoxCollider2D)gameTutorial.input.collider2D).size = targetObject_.collider.bounds.size;
        }
        else if (targetObject_.collider2D != null)
        {
            ((BoxCollider2D)gameTutorial.input.collider2D).size = targetObject_.collider2D.bounds.size;
        }
        // The input and touch image sit 40 units lower in z than the moved target.
        actPos.z = gameObject.transform.position.z - 10;
        gameTutorial.input.transform.position = actPos;
        gameTutorial.touchImg.transform.position = actPos;
        // The handler is attached only after everything is in place, so a click can't arrive
        // before the target is set.
        gameTutorial.input.OnClick += OnClick;
        yield return 0;
    }

    public void OnClick()
    {
        tk2dUIItem item = targetObject_.GetComponent<tk2dUIItem>();
        item.SimulateClick();
        onEnd();
    }

    public override void StepOut()
    {
        base.StepOut();
        // The block box is set active again whatever showBlockBox was.
        gameTutorial.blockBox.SetActive(true);
        gameTutorial.input.OnClick -= OnClick;
        targetObject_.transform.parent = targetParent_;
        targetObject_.transform.position = targetPos_;
        gameTutorial.input.gameObject.SetActive(false);
        gameTutorial.touchImg.SetActive(false);
    }
}
