/*
 * Confirmation popup showing a title and description looked up from string keys in its first two
 * arguments; confirming runs the base OK handling, then cancels the saved Pause popup if found.
 */
using System;
using UnityEngine;

public class GameExitConfirmPopup : BasePopup
{
	public tk2dTextMesh title;

	public tk2dTextMesh desc;

	public tk2dTextMesh btnText;

	public override void Init(Action onOk, Action onClose, params object[] arg)
	{
		base.Init(onOk, onClose, arg);
		// Needs at least two arguments; each is converted to a lookup key via ToString.
		this.title.text = DataManager.Instance.GetString(arg[0].ToString());
		this.desc.text = DataManager.Instance.GetString(arg[1].ToString());
		this.btnText.text = DataManager.Instance.GetString("ST_PURCHASE_JEWEL_000003");
	}

	public override void OnOk()
	{
		base.OnOk();
		GameObject pausePopupObject = PopupManager.Instance.FindSavePrefab("Pause");
		if (null == pausePopupObject)
		{
			return;
		}
		PausePopup pausePopup = pausePopupObject.GetComponent<PausePopup>();
		pausePopup.OnCancel();
	}

	public override void OnCancel()
	{
		base.OnCancel();
	}
}
