/*
 * Base for popups. OnEnable and OnDisable keep PopupManager.ShowPopupCount equal to the number of
 * active popups, and Init stores the ok and close callbacks. The button methods run a callback,
 * hide the popup and hide the block box. The button sound component is static and shared by every
 * popup.
 */
using UnityEngine;
using System;

public class BasePopup : MonoBehaviour
{
	//공통적으로 필요한 객체들을 이곳에서 선언.
    protected static GameSound gameSound=null;

    private Action onCancelHadler = null;
    private Action onOkHadler = null;
    void OnEnable()
    {
        //팝업시스템.
        PopupManager.Instance.ShowPopupCount += 1;
    }

    void OnDisable()
    {
        PopupManager.Instance.ShowPopupCount -= 1;
    }

	//팝업을 초기화 해서 창을 띄운다.
    public virtual void Init(Action onOkHandler,Action onCloseHandler,params object[] arg)
    {
        this.onCancelHadler = onCloseHandler;
        this.onOkHadler = onOkHandler;
    }
	
	//팝업에서 사용할 효과음 셋팅.
    public virtual void SetSound()
    {
        if(gameSound == null)
        {
            gameSound = (GameObject.Find("GameSound") as GameObject).GetComponent<GameSound>();
        }
    }
	//확인버튼을 누르면
    public virtual void OnOk()
    {
        if (onOkHadler != null)
            onOkHadler();
        // Deactivating first triggers OnDisable, so the count checked next already excludes this
        // popup.
        this.gameObject.SetActive(false);
        if (PopupManager.Instance.ShowPopupCount == 0)
        {
            PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
        }
    }
	//확인버튼을 눌렀지만 창을 종료하지 않는다.
    public virtual void OnOkNotClose()
    {
        if (onOkHadler != null)
            onOkHadler();
        if (PopupManager.Instance.ShowPopupCount == 0)
        {
            PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
        }
    }
	//닫기버튼을 누르면
    public virtual void OnCancel()
    {
        // Looks up the GameSound object by name on first use.
        if (gameSound == null)
        {
            SetSound();
        }
        gameSound.PlayOneShotAudio("Button_04",eSoundType.FX);

        if (onCancelHadler != null)
            onCancelHadler();

        this.gameObject.SetActive(false);
        // Unlike OnOk, hides the block box whatever the popup count is.
        PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
    }
}
