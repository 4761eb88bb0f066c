/*
 * Drives a support menu panel: its Animator transitions, the exit flow, the support popup and an
 * other-games button. The market code reported by DataManager decides whether the other-games
 * object is shown and which page that button opens.
 */
using System;
using UnityEngine;


public class SupportMenu : MonoBehaviour
{
    public Animator anim;
    
    public GameObject otherGameObj;
    
    public void Init()
    {
        DataManager.MarketCode code = DataManager.Instance.GetMarketCode();
        // One market code hides the other-games entry; every other code shows it.
        if ( code == DataManager.MarketCode.联通 )
        {
            otherGameObj.SetActive(false);
        }
        else
        {
            otherGameObj.SetActive(true);
        }
    }
    
    private void OnExit()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        System.Action popupHandlerCallback = PopupManager.Instance.OnQuitGame;
        // After the click sound, exiting is handed to GallenexMgr.
        GallenexMgr.Instance.OnExit();
    }

    private void OnSupportPopup()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        GameObject temp = PopupManager.Instance.OpenPopup("Support");
        Vector3 pos = temp.transform.localPosition;
        // Keeps x and z but pins the popup at local y 60.
        temp.transform.localPosition = new Vector3(pos.x, 60f, pos.z);
    }

    public void AnimStart()
    {
        anim.SetTrigger("Start");
    }

    public void AnimBack()
    {
        anim.SetTrigger("Back");
    }

    private void OnOtherGame()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        DataManager.MarketCode mCode = DataManager.Instance.GetMarketCode();
        // Two codes each pick their own page; every other code, including the one that hides the
        // button, falls back to the first page.
        switch (mCode)
        {
            case DataManager.MarketCode.基地:
                Application.OpenURL("http://g.10086.cn");
                break;
            case DataManager.MarketCode.电信:
                Application.OpenURL("http://play.cn");
                break;
            default:
                Application.OpenURL("http://g.10086.cn");
                break;
        }
    }
}
