/*
 * Popup that wraps an UpgradeMgr: Init sets up the manager, Render draws one index and tells an
 * optional listener, and cancelling slides the lower view back to the current pilot.
 */
using UnityEngine;
using System;

//업그레이드 팝업.
public class UpgradePopup : BasePopup
{
    public UpgradeMgr upgradeMgr ;
    public PackageGoods packageGoods;

    public delegate void Onhandler(int index);
    private Onhandler onHandler_ = null;

    // 이 팝업창이 사용될 때 갖고 있어야 할 초기화 인자들을 여기가 받는다.
    public override void Init (Action onOkHandler, Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);
        upgradeMgr.Init();
    }

    public void DelegateDescription(Onhandler handler)
    {
        // Only one listener is kept; a later call replaces an earlier one.
        onHandler_ = handler;
    }
    public override void OnCancel()
    {
        base.OnCancel( );

        // The main menu scene may be absent, in which case only the base cancel runs.
        if(MainMenuScene.Instance != null)
        {
            int index = MainMenuScene.Instance.pilotManager.CurrentPilot ;
            MainMenuScene.Instance.lowerViewManager.PilotSlideMove(index) ;
        }
    }

    public void Render(int index)
    {
        upgradeMgr.Render(index);
        if(onHandler_ != null)
        {
            onHandler_(index);
        }
    }

}
