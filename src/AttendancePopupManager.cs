/*
 * Shows the attendance reward without turning the camera off. It looks up today's reward amount
 * and hands it to AddRewardPopup with this popup's OnCancel as the close callback. That child is
 * revealed after 0.2 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class AttendancePopupManager : BasePopup
{
    public AddRewardPopup addRewardPopup;
    public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg)
    {
        CameraManager.Instance.ShowLoading(false,false);
        base.Init(onOkHandler, onCloseHandler, arg);

        // Attendance.Create has already advanced the counter past today's slot, so subtracting 1
        // gives today's row in st_attendance_info.
        int index = (int)DataManager.Instance.GetAccountData.dateData.giftPresentIndex.Value - 1;
        int cnt = DataManager.Instance.dataTable.st_attendance_info[index].AddReward;

        addRewardPopup.Init(cnt, OnCancel);

        StartCoroutine(OpenPopup());
    }

    IEnumerator OpenPopup()
    {
        yield return new WaitForSeconds(0.2f);
        addRewardPopup.gameObject.SetActive(true);
    }

    public override void OnCancel()
    {
       
        base.OnCancel();

    }
}
