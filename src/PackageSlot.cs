/*
 * Lobby slot whose handlers play a button sound and open store-related popups according to the
 * upper view's state. In the lobby state the popup opens at once. In the stage state a block box
 * is shown, the upper view animation is started with 2 seconds, and a coroutine waits the same 2
 * seconds before opening the popup. The main and sub character handlers act only in the lobby, and
 * only when the account holds a positive character index. The component also caches the children
 * of inBossRaid and switches two colliders and the prism object together.
 */
using UnityEngine;
using System.Collections;

public class PackageSlot : MonoBehaviour
{
    public GameObject inBossRaid;

    public BoxCollider spriteCol1;
    public BoxCollider spriteCol2;
    public GameObject prism;

    /// <summary>
    /// Filled once by Init from the direct children of inBossRaid; it stays null until Init runs.
    /// </summary>
    GameObject[] bossRaidChildren;


    public void Init()
    {
        // The null check makes repeat calls do nothing, so children added to inBossRaid after the
        // first call are not picked up.
        if (bossRaidChildren == null)
        {
            SetChild(inBossRaid, ref bossRaidChildren);
        }
    }


    /// <summary>
    /// Replaces the array passed by ref with one entry per direct child of parent, in transform
    /// order; grandchildren are not included, and a parent with no children yields an empty array
    /// rather than null.
    /// </summary>
    private void SetChild(GameObject parent, ref GameObject[] children)
    {
        int childCount = parent.transform.childCount;

        children = new GameObject[childCount];

        for (int i = 0; i < childCount; i++)
        {
            children[i] = parent.transform.GetChild(i).gameObject;
        }
    }

    public void OnCharacterStatePopup()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;
        // The sound plays before the state check, so it also plays when neither branch runs.
        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INLOBBY)
        {
            PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.CHARACTER);
        }
        else if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INSTAGE)
        {
            PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.EXCEIPTION);

            // Uses the same 2-second value as the wait in OnCharacterStatePopupCall, which opens
            // the popup when that wait ends.
            mainMenu.upperViewManager.CallOnAnimStart(2f);

            StartCoroutine(OnCharacterStatePopupCall());

        }

    }

    public void OnMainCharacterStatePopup()
    {
        // An index of zero or less returns silently, without playing the sound.
        if (DataManager.Instance.GetAccountData.mainCharacterIndex.Value <= 0)
            return;

        MainMenuScene mainMenu = MainMenuScene.Instance;

        // Unlike OnCharacterStatePopup, the stage state does nothing here.
        if (mainMenu.upperViewManager.GetInState != UpperViewManager.INSTATE.INLOBBY)
            return;


        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

       

        PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.MAINCHARACTER);
        
    }

    public void OnSubCharacterStatePopup()
    {
        if (DataManager.Instance.GetAccountData.subCharacterIndex.Value <= 0)
            return;

        MainMenuScene mainMenu = MainMenuScene.Instance;

        if (mainMenu.upperViewManager.GetInState != UpperViewManager.INSTATE.INLOBBY)
            return;


        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.SUBCHARACTER);
    }

    /// <summary>
    /// After the 2-second wait, a tutorialComplete value below 3 opens the Default popup with two
    /// string keys instead of the character store; from 3 upward the store opens.
    /// </summary>
    IEnumerator OnCharacterStatePopupCall()
    {
        yield return new WaitForSeconds(2f);

        string pointname = "ST_SHOP_EVENT_000008";
        if (DataManager.Instance.GetAccountData.tutorialComplete.Value < 3)
        {
            PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", pointname);
        }
        else
        {
            PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.CHARACTER);
        }

    }


    /// <summary>
    /// Opens the character popup only when the slide reports a TOUCH direction, and returns if the
    /// scene or its slide is missing.
    /// </summary>
    public void CharacterInfoView()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;

        if (mainMenu == null)
            return;
        if (mainMenu.slide == null)
            return;
        if (mainMenu.slide.SlideDirection != UITouchSlide.Direction.TOUCH)
            return;

        OnCharacterStatePopup();
    }


    void OnWeaponPartsStorePopup()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;
        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        // NONE returns after the sound has already played; other states fall through to the lobby
        // and stage branches.
        if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.NONE)
        {
            return;
        }

        if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INLOBBY)
        {
            PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.PARTS);
        }
        else if (mainMenu.upperViewManager.GetInState == UpperViewManager.INSTATE.INSTAGE)
        {
            PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.EXCEIPTION);

            mainMenu.upperViewManager.CallOnAnimStart(2f);

            StartCoroutine(OnWeaponPartsStorePopupCall());
        }
        
    }

    IEnumerator OnWeaponPartsStorePopupCall()
    {
        yield return new WaitForSeconds(2f);

        PopupManager.Instance.OpenPopup("StoreCover", 0, null, null, StoreCoverPopup.POPUPTYPE.PARTS);
    }


    /// <summary>
    /// Both colliders and the prism are always switched to the same value.
    /// </summary>
    public void SpriteColliderActive(bool show)
    {
        spriteCol1.enabled = show;
        spriteCol2.enabled = show;
        prism.SetActive(show);
    }


    void OnBossRaid()
    {
		PopupManager Pmgr = PopupManager.Instance;
        MainMenuScene mainMenu = MainMenuScene.Instance;
        mainMenu.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);

        // Boss raid needs clearStageIndex of at least 9 and newStageBuyState true. For example,
        // clearStageIndex 12 with newStageBuyState false still gets the notice popup. No upper
        // view state is checked here.
        if (DataManager.Instance.GetAccountData.clearStageIndex.Value < 9 || !DataManager.Instance.GetAccountData.newStageBuyState)
        {
            
            Pmgr.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", "ST_BOSSSTAGE_000013");
        }
        else
        {
            PopupManager.Instance.OpenPopup("BossRaidPopup", 0);
        }


    }
    

    void OnLobbyGo()
    {
        MainMenuScene mainMenu = MainMenuScene.Instance;

        // Starts the upper view animation with a 0 delay and opens no popup.
        mainMenu.upperViewManager.CallOnAnimStart(0f);
    }

}
