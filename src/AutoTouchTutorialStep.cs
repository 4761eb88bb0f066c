/*
 * Runs a tutorial step that waits for a named scene object to exist, then lifts it in front of the
 * tutorial overlay and clicks it automatically. StepCoroutine saves the object's parent and
 * position before moving it and resizing the shared input collider to it. It then calls OnClick,
 * which fires the object's click and the end callback. StepOut, called by the tutorial sequence
 * afterwards, puts the object back where it was.
 */
using System;
using System.Collections;
using UnityEngine;


public class AutoTouchTutorialStep : BaseTutorialStep
{
	private Transform srcParent;

	private Vector3 srcPos;

	public string objectName;

	private GameObject targetObject;

	public bool isPopupUI;

	public bool showBlockBox = true;

	public override void StepIn(Action endDelegate)
	{
		base.StepIn(endDelegate);
		base.StartCoroutine(StepCoroutine());
	}
	
	private IEnumerator StepCoroutine()
	{
		// GameObject.Find is polled once per frame, so the step can start before the target has
		// been created.
		this.targetObject = GameObject.Find(this.objectName);
		while (this.targetObject == null)
		{
			yield return 0;
			this.targetObject = GameObject.Find(this.objectName);
		}
		gameTutorial.input.gameObject.SetActive(true);
		gameTutorial.blockBox.SetActive(this.showBlockBox);
		if (this.targetObject == null || this.targetObject.transform == null)
		{
			Debug.LogError(this.objectName + " - if (targetObject == null)");
		}
		// These values are captured before the object is moved, so StepOut can put it back
		// exactly.
		this.srcPos = this.targetObject.transform.position;
		this.srcParent = this.targetObject.transform.parent;
		Vector3 position = this.targetObject.transform.position;
		if (!this.isPopupUI)
		{
			position.x += PopupManager.Instance.camera.transform.position.x;
		}
		// The object sits 30 units further along z than this step, and the input and touch image
		// sit 10 units nearer. This keeps the overlay ordered relative to the step itself.
		position.z = base.transform.position.z + 30f;
		this.targetObject.transform.position = position;
		this.targetObject.transform.parent = base.transform;
		if (this.targetObject.collider != null)
		{
			(gameTutorial.input.collider2D as BoxCollider2D).size = this.targetObject.collider.bounds.size;
		}
		else if(this.targetObject.collider2D != null)
		{
			(gameTutorial.input.collider2D as BoxCollider2D).size = this.targetObject.collider2D.bounds.size;
		}
		position.z = base.transform.position.z - 10f;
		gameTutorial.input.transform.position = position;
		gameTutorial.touchImg.transform.position = position;
		// The handler is attached and then invoked at once, so the click happens without the user
		// touching anything. onEnd then leads to StepOut, which detaches it again.
		gameTutorial.input.OnClick += OnClick;
		OnClick();
		yield return 0;
		yield break;
	}

	public void OnClick()
	{
		this.targetObject.GetComponent<tk2dUIItem>().SimulateClick();
		this.onEnd();
	}

	public override void StepOut()
	{
		base.StepOut();
		gameTutorial.blockBox.SetActive(true);
		gameTutorial.input.OnClick -= OnClick;
		this.targetObject.transform.parent = this.srcParent;
		this.targetObject.transform.position = this.srcPos;
		gameTutorial.input.gameObject.SetActive(false);
	}
}
