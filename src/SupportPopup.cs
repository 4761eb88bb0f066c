/*
 * Runs the settings popup: fills the localized labels, sets the FX and BGM on/off sliders from the
 * saved global flags, and switches those sounds through whichever scene's sound object is current.
 * About and counsel both replace the main panel with a shared sub panel whose title and body are
 * set before it is shown; the same toggle later hides it and brings the main panel back. Slider
 * index 0 always means FX and index 1 always means BGM.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SupportPopup : BasePopup
{
    public tk2dTextMesh title;
    public tk2dTextMesh sound1;
    public tk2dTextMesh sound2;
    public tk2dTextMesh about;
    public tk2dTextMesh countsel;
    public tk2dTextMesh ok;
    public tk2dTextMesh subOk;
    public tk2dTextMesh subText;

    public GameObject mainPopup;
    public GameObject subPopup;

    public GameObject okBtn;

    public tk2dTextMesh subPopupText;

    /// <summary>
    /// Index 0 is the FX slider and index 1 the BGM slider; each entry pairs the on and off
    /// visuals.
    /// </summary>
    public List<SlideState> slideStateList;

    private GameSound sound;
    private DataManager manager;

    [Serializable]
    public class SlideState
    {
        public GameObject on;
        public GameObject off;
    }

    public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);
        manager = DataManager.Instance;
        title.text = manager.GetString("ST_SETTING_0000001");
        sound1.text = manager.GetString("ST_SETTING_0000002");
        sound2.text = manager.GetString("ST_SETTING_0000003");
        countsel.text = manager.GetString("ST_SETTING_0000005");
        about.text = manager.GetString("ST_SETTING_0000006");
        ok.text = manager.GetString("ST_PURCHASE_JEWEL_000003");
        // The sub panel's OK reuses the main OK label.
        subOk.text = ok.text;

        OnOff(0, manager.GetGlobalGameData.FXSound_On);
        OnOff(1, manager.GetGlobalGameData.BGMSound_On);

        // The sound source follows the scene: lobby sound with the OK button shown in the main UI,
        // game sound with it hidden in game; in any other scene sound stays unset.
        if ( manager.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE )
        {
            if (MainMenuScene.Instance != null)
            {
                sound = MainMenuScene.Instance.lobbySound;
                okBtn.SetActive(true);
            }
        }
        else if ( manager.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE )
        {
            if (GameSceneManager.Instance != null)
            {
                sound = GameSceneManager.Instance.gameSound;
                okBtn.SetActive(false);
            }
        }
    }

    public override void OnOk()
    {
        base.OnOk();

        PlayOneShot();
    }

    public override void OnCancel()
    {
        base.OnCancel();
    }

    public override void SetSound()
    {
        base.SetSound();
    }

    private void OnAbout()
    {
        PlayOneShot();
        mainPopup.SetActive(false);
        // The sub panel title reuses the About label, and the body text is chosen by market code;
        // unknown codes get the same text as the first case.
        subText.text = about.text;

        DataManager.MarketCode mCode = manager.GetMarketCode();
        switch (mCode)
        {
            case DataManager.MarketCode.基地:
                subPopupText.text = manager.GetString("ST_ABOUT_0000001_JS");
                break;
            case DataManager.MarketCode.联通:
                subPopupText.text = manager.GetString("ST_ABOUT_0000001_LT");
                break;
            case DataManager.MarketCode.电信:
                subPopupText.text = manager.GetString("ST_ABOUT_0000001_DX");
                break;
            default:
                subPopupText.text = manager.GetString("ST_ABOUT_0000001_JS");
                break;
        }
        // The sub panel is hidden at this point, so this toggle shows it.
        OnSubPopupActive();
    }

    private void OnCounsel()
    {
        PlayOneShot();
        mainPopup.SetActive(false);
        subText.text = countsel.text;

        subPopupText.text = manager.GetString("ST_GAMEINSTRUCTION");

        OnSubPopupActive();
    }

    private void OnSubPopupActive()
    {
        PlayOneShot();
        // Works as a toggle: opening only shows the sub panel, while closing turns the main panel
        // back on before hiding the sub panel.
        bool show = !subPopup.activeSelf;
        if (show == false)
        {
            mainPopup.SetActive(true);
        }
        subPopup.SetActive(show);
    }

    private void OnSoundButton_1()
    {
        PlayOneShot();
        // Flips the current saved FX flag; BarMove applies the new state and saves it.
        bool show = !manager.GetGlobalGameData.FXSound_On;
        SoundBtn(0, show);
    }

    private void OnSoundButton_2()
    {
        PlayOneShot();
        bool show = !manager.GetGlobalGameData.BGMSound_On;
        SoundBtn(1, show);
    }
    
    private void SoundBtn(int index, bool show)
    {
        BarMove(index, show);
    }

    /// <summary>
    /// Applies one slider change in three steps: the sound type is turned on or off, the saved flag
    /// is updated, and the slider visuals are swapped. Each branch does all three for its index.
    /// </summary>
    private void BarMove(int index, bool show)
    {
        if (show)
        {
            if (index == 0)
            {
                sound.OnSoundByType(eSoundType.FX);
                manager.GetGlobalGameData.FXSound_On = true;
                OnOff(index, show);
            }
            else
            {
                sound.OnSoundByType(eSoundType.BGM);
                manager.GetGlobalGameData.BGMSound_On = true;
                OnOff(index, show);
            }
        }
        else
        {
            if (index == 0)
            {
                sound.OffSoundByType(eSoundType.FX);
                manager.GetGlobalGameData.FXSound_On = false;
                OnOff(index, show);
            }
            else
            {
                sound.OffSoundByType(eSoundType.BGM);
                manager.GetGlobalGameData.BGMSound_On = false;
                OnOff(index, show);
            }
        }
    }

    private void OnOff(int index, bool show)
    {
        // The on and off visuals are always opposite.
        slideStateList[index].on.SetActive(show);
        slideStateList[index].off.SetActive(!show);
    }

    private void PlayOneShot()
    {
        // Plays the click through the current scene's sound; in any other scene no click plays.
        if ( DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
        {
            MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        }
        else if ( DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
        {
            GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
        }
    }
}
