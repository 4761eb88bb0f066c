/*
 * Shows the attendance jewel reward and credits it on close. Init stores the amount and a callback
 * and fills the texts. OnClose adds the jewels, clears the attendance flag, saves, refreshes the
 * jewel display, hides the popup and its backdrop, then runs the callback.
 */
using UnityEngine;

public class AddRewardPopup : MonoBehaviour
{
    public tk2dTextMesh titleText;
    public tk2dTextMesh ok;
    public tk2dTextMesh mainText;
    public tk2dTextMesh cntText;
    public GameObject back;

    public System.Action onOpenAction = null;

    private int jewelCnt = 0;
    private DataManager dataManager = null;
    public void Init(int cnt, System.Action action)
    {
        dataManager = DataManager.Instance;
        onOpenAction = action;

        //Text set
        if (dataManager != null)
        {
            this.titleText.text = dataManager.GetString("ST_DAILY_EVENT_000005");
            this.ok.text = dataManager.GetString("ST_PURCHASE_JEWEL_000003");
            this.mainText.text = dataManager.GetString("ST_DAILY_EVENT_000006");
        }
        this.cntText.text = cnt.ToString();
        jewelCnt = cnt;
    }

    private void OnClose()
    {
        if (dataManager != null)
        {
            // Crediting and saving happen before the popup hides, and only when Init found a
            // DataManager.
            this.dataManager.GetAccountData.SaveJewel(jewelCnt);
            this.dataManager.GetAccountData.dateData.attendancePopup = false;
            this.dataManager.SaveToPlayerPrefabs();
            MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();
        }

        this.gameObject.SetActive(false);
        back.SetActive(false);

        // AttendancePopupManager passes its OnCancel here, so closing this popup also closes the
        // manager popup.
        if (onOpenAction != null)
        {
            onOpenAction();
        }
    }
}
