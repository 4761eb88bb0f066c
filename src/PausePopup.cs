/*
 * A pause popup that freezes play when it opens, shows a Support popup alongside it and cancels
 * that popup again on close.
 */
using UnityEngine;
using System;

public class PausePopup : BasePopup {
    SupportPopup support;

    /// <summary>
    /// When a UnitControlManager exists, this disables the shop button, pauses GameTimer unless
    /// timeScale is already 0, idles the main character and holds input. The Support popup is
    /// always opened and moved to y 150, z 40, keeping its x.
    /// </summary>
    override public void Init(Action onOkHandler, Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);

        if (UnitControlManager.Instance != null)
        {
            UnitControlManager.Instance.ShopUIBtnEnable(false);

            if (Time.timeScale != 0.0f)
                GameTimer.Pause = true;
            
            UnitControlManager.Instance.ChangeMainCharacterMove(eCharacterMoveType.IDLE, new Vector3(0f, 0f));

            InputManager.Instance.IsHold = true;
        }

        var selected_popup  = PopupManager.Instance.OpenPopup("Support");
        support             = selected_popup.GetComponent<SupportPopup>();

        Vector3 pos = selected_popup.transform.localPosition;
        selected_popup.transform.localPosition = new Vector3(pos.x, 150f, 40f);
    }

    public override void OnOkNotClose()
    {
        base.OnOkNotClose();
    }

    /// <summary>
    /// The base cancel runs first, then the Support popup opened in Init is cancelled as well.
    /// </summary>
    public override void OnCancel()
    {
        base.OnCancel();

        support.OnCancel();
    }
}
