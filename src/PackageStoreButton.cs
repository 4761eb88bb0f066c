/*
 * Click handlers for the upgrade store and the package store, following the same pattern. In the
 * lobby the popup opens at once. In the stage state a block box is shown, a 2-second upper view
 * animation starts, and the coroutine call opens the matching popup after a 2-second wait. The
 * upgrade path is gated on tutorialComplete reaching 6, both on click and again when the delayed
 * popup opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 패키지스토어 button 컴포넌트
/// </summary>
public class PackageStoreButton : MonoBehaviour
{
    public void OnUpgradeButtonClick()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;
        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        
        // The tutorial check comes before the state check, so the notice popup opens in any state,
        // with no block box or transition.
        if (DataManager.Instance.GetAccountData.tutorialComplete.Value < 6)
        {
            PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", "ST_SHOP_EVENT_000007");
        }
        else if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INLOBBY)
        {
            PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.UPGRADE);
        }
        else if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INSTAGE)
        {
            PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.EXCEIPTION);

            mainMenu.upperViewManager.CallOnAnimStart(2f);

            StartCoroutine(call("Upgrade"));

        }
    }

    public void OnStoreButtonClick()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;
        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        
        
        if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INLOBBY)
        {
            // GROUP is passed as the first extra argument, which PackageStorePopup.Init reads as
            // its mode.
            PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, PackageStorePopup.PACKAGE_STATE.GROUP);
        }
        else if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INSTAGE)
        {
            PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.EXCEIPTION);

            mainMenu.upperViewManager.CallOnAnimStart(2f);

            StartCoroutine(call("PackageStore"));
        }
    }

    /// <summary>
    /// Chooses the popup by name after the 2-second wait; any name other than the two cases does
    /// nothing. The Upgrade case checks the tutorial value again at the moment the popup opens.
    /// </summary>
    IEnumerator call(string name)
    {
        yield return new WaitForSeconds(2f);

        switch(name)
        {
            case "Upgrade":
                {
                    if (DataManager.Instance.GetAccountData.tutorialComplete.Value < 6)
                    {
                        PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", "ST_SHOP_EVENT_000007");
                    }
                    else
                    {
                        PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.UPGRADE);
                    }
                }
                break;
            case "PackageStore":
                {
                    PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, PackageStorePopup.PACKAGE_STATE.GROUP);
                }
                break;
        }


    }
}
