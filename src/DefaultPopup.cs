using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// A confirmation popup whose button set and text labels are chosen by btnType.
/// </summary>
public class DefaultPopup : BasePopup
{
    // 각 버튼의 오브젝트 등록을 위한 변수
    public GameObject[] btnObj;

   
    public List<PopupText> textList = new List<PopupText>();


    [Serializable]
    public class PopupText
    {
        public tk2dTextMesh[] textArray;

    }

    /// <summary>
    /// 팝업 초기화.
    /// </summary>
    public void Init(int btnType, Action onOk, Action onClose, params System.Object[] arg)
    {
        // The base init runs first so the callbacks and arguments are stored before the view
        // changes.
        base.Init(onOk, onClose, arg);

        // 모든 버튼을 비활성화한다.
        for (int i = 0; i < btnObj.Length; i++)
        {
            // Every button set is hidden first so only the one for btnType stays visible.
            btnObj[i].SetActive(false);
        }

        // 보상 id만 받을 것인지 팝업 프리팹의 index를 받을 것인지에 대해 정해져있지 않으므로 아래와 같이 받음.
        btnObj[btnType].SetActive(true);
        // arg must hold at least two values, used as string table keys. btnType must be a valid
        // index into both btnObj and textList.
        textList[btnType].textArray[0].text = DataManager.Instance.GetString(arg[0].ToString());
        textList[btnType].textArray[1].text = DataManager.Instance.GetString(arg[1].ToString());
        textList[btnType].textArray[2].text = DataManager.Instance.GetString("ST_PURCHASE_JEWEL_000003");

        // The fourth label is optional; only layouts with exactly four labels get it.
        if (textList[btnType].textArray.Length == 4)
        {
            textList[btnType].textArray[3].text = DataManager.Instance.GetString("ST_PURCHASE_JEWEL_000004");
        }
    }

    public override void OnOk()
    {
        base.OnOk();
    }

    public override void OnCancel()
    {
        base.OnCancel();
    }

    private void OnBuyProcess()
    {
        // 구입 프로세스.
        PopupManager.Instance.OpenPopup("PropertyShop");
        OnCancel();
    }

    public void Popup()
    {

    }


}
