/*
 * Hosts a store cover popup whose mode comes from the first Init argument: character info
 * (current, main or sub pilot), weapon parts, or pilot upgrade. Each mode shows or opens its own
 * detail panels, builds the onHandler multicast that redraws those panels for an index, gives the
 * shared StoreCoverInput a start index and count, and sets up the page indicator and package
 * offer. StoreCoverInput later calls Render with the wrapped index, and Render routes it through
 * onHandler according to the mode. OnCancel closes the mode's child popup and returns the main
 * menu indicator to the character view.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreCoverPopup : BasePopup
{
    public enum POPUPTYPE
    {
        NONE,
        CHARACTER,
        PARTS,
        UPGRADE,
        MAINCHARACTER,
        SUBCHARACTER,
    }

    public CoverStateMgr stateMgr;
    public StoreCoverInput input;

    public tk2dTextMesh titleText;
    public WeaponPartsStateMgr weaponPartsState;
    public WeaponPartsDetail weaponPartsDetail;
    public Transform indigator;
    public tk2dTextMesh description;

    public POPUPTYPE PopupType
    {
        get { return popupType; }
        set { popupType = value; }
    }

    private POPUPTYPE popupType = POPUPTYPE.NONE;

    public delegate void OnHandler(int index);
    private OnHandler onHandler;

    private CharacterInfoPopup characterPopup;
    private UpgradePopup upgradePopup;
    /// <summary>
    /// Row positions in the character table, not table Index values, in display order: main pilot,
    /// then sub pilot, then the other owned pilots. Only upgrade mode builds it.
    /// </summary>
    private List<int> characterIndexList;

    public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);

        // All three panels start hidden, so only the mode chosen below turns its own panels back
        // on.
        stateMgr.gameObject.SetActive(false);
        weaponPartsState.gameObject.SetActive(false);
        weaponPartsDetail.gameObject.SetActive(false);
        SetPopupType((POPUPTYPE)arg[0]);

        // Runs after the mode is set, and in every mode the description button calls into
        // stateMgr.
        input.Init(stateMgr.OnStarStatePopupActive);
    }

    /// <summary>
    /// Used by the character modes: the index is a row position, and the input cycles over the
    /// whole character table.
    /// </summary>
    private void SetMainIndex(int index)
    {
        DataTable dataTable = DataManager.Instance.dataTable;

        stateMgr.Init(index, POPUPTYPE.NONE, null);

        input.CurrentIndex = index;

        SetIndigator(dataTable.st_character.Count);
        input.Count = dataTable.st_character.Count;
    }

    #region POP 타입
    private void SetPopupType(POPUPTYPE type)
    {
        PopupType = type;
        switch (PopupType)
        {
            case POPUPTYPE.CHARACTER:
                Character();
                break;
            case POPUPTYPE.PARTS:
                Parts();
                break;
            case POPUPTYPE.UPGRADE:
                Upgrade();
                break;
            case POPUPTYPE.MAINCHARACTER:
                MainCharacter();
                break;
            case POPUPTYPE.SUBCHARACTER:
                SubCharacter();
                break;
        }
    }

    /// <summary>
    /// Registers this popup's indicator with the main menu and draws count dots with
    /// input.CurrentIndex selected, so callers set that index first.
    /// </summary>
    private void SetIndigator(int count)
    {
        DataTable dataTable = DataManager.Instance.dataTable;

        MainMenuScene main = MainMenuScene.Instance;
        if (main != null)
        {
            main.indigator.indigatorList.Add(indigator);
        }
        main.indigator.Render(input.CurrentIndex, count, UnitIndigator.INDI.STORECOVER);
    }
    #endregion

    #region 캐릭터 정보 관련
    private void Character()
    {
        titleText.text = DataManager.Instance.GetString("ST_CHARACTER_INFO_0000001");
        // The info popup opens with the input's previous index; the explicit Render after
        // SetMainIndex redraws it at the current pilot.
        GameObject go = PopupManager.Instance.OpenPopup("CharacterInfo", 0, null, null, input.CurrentIndex);
        // The child popup component is cached on first open and reused after that.
        if (characterPopup == null)
        {
            characterPopup = go.GetComponent<CharacterInfoPopup>();
        }

        stateMgr.gameObject.SetActive(true);

        characterPopup.DelegateDescription(input.DescriptionRender);

        // Plain assignment followed by += replaces any earlier chain, so each swipe redraws both
        // the info popup and the state manager.
        onHandler = characterPopup.Render;
        onHandler += stateMgr.Render;

        SetMainIndex(MainMenuScene.Instance.pilotManager.CurrentPilot);
        characterPopup.Render(input.CurrentIndex);

        description.gameObject.SetActive(true);
        input.DescriptionButtonShow(true);

        // The first constant row lists the packages offered here; QuickPackage opens the one the
        // player picks.
        List<int> list = DataManager.Instance.dataTable.st_constant_value[0].CharacterPresent;
        characterPopup.infoManager.packageGoods.SetPackage(0, 0, list, QuickPackage);
    }

    private void MainCharacter()
    {
        int index = -1;
        DataTable dataTable = DataManager.Instance.dataTable;
        // Maps the account's main pilot Index to its row position; if several rows match, the last
        // one wins.
        for (int i = 0; i < dataTable.st_character.Count; i++)
        {
            if (dataTable.st_character[i].Index == (int)DataManager.Instance.GetAccountData.mainCharacterIndex.Value)
            {
                index = i;
            }
        }
        // With no matching row the popup keeps its panels hidden and sets no handler and no
        // indicator.
        if (index < 0)
        {
            return;
        }

        titleText.text = DataManager.Instance.GetString("ST_CHARACTER_INFO_0000001");
        GameObject go = PopupManager.Instance.OpenPopup("CharacterInfo", 0, null, null, index);
        if (characterPopup == null)
        {
            characterPopup = go.GetComponent<CharacterInfoPopup>();
        }

        stateMgr.gameObject.SetActive(true);
        characterPopup.DelegateDescription(input.DescriptionRender);

        onHandler = characterPopup.Render;
        onHandler += stateMgr.Render;

        SetMainIndex(index);
        characterPopup.Render(index);

        description.gameObject.SetActive(true);
        input.DescriptionButtonShow(true);

        List<int> list = DataManager.Instance.dataTable.st_constant_value[0].CharacterPresent;
        characterPopup.infoManager.packageGoods.SetPackage(0, 0, list, QuickPackage);
    }

    /// <summary>
    /// Works like MainCharacter but starts from the sub pilot slot.
    /// </summary>
    private void SubCharacter()
    {
        int index = -1;
        DataTable dataTable = DataManager.Instance.dataTable;
        for (int i = 0; i < dataTable.st_character.Count; i++)
        {
            if (dataTable.st_character[i].Index == (int)DataManager.Instance.GetAccountData.subCharacterIndex.Value)
            {
                index = i;
            }
        }
        if (index < 0)
        {
            return;
        }

        titleText.text = DataManager.Instance.GetString("ST_CHARACTER_INFO_0000001");
        GameObject go = PopupManager.Instance.OpenPopup("CharacterInfo", 0, null, null, index);
        if (characterPopup == null)
        {
            characterPopup = go.GetComponent<CharacterInfoPopup>();
        }

        stateMgr.gameObject.SetActive(true);
        characterPopup.DelegateDescription(input.DescriptionRender);

        onHandler = characterPopup.Render;
        onHandler += stateMgr.Render;

        SetMainIndex(index);
        characterPopup.Render(index);

        description.gameObject.SetActive(true);
        input.DescriptionButtonShow(true);

        List<int> list = DataManager.Instance.dataTable.st_constant_value[0].CharacterPresent;
        characterPopup.infoManager.packageGoods.SetPackage(0, 0, list, QuickPackage);
    }
    #endregion

    /// <summary>
    /// Example: with table Index values 1,2,3,4, main 3, sub 0 and owned pilots 1, 3 and 4, the
    /// list is [2, 0, 3]: the main pilot first, the sub skipped because it is 0, then the owned
    /// rows in table order.
    /// </summary>
    private void CharIndexCreate()
    {
        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;

        int mainCharIndex = (int)dataMgr.GetAccountData.mainCharacterIndex.Value;
        int subCharIndex = (int)dataMgr.GetAccountData.subCharacterIndex.Value;

        // The list is reused across calls and cleared, so a rebuild never keeps older rows.
        if (characterIndexList == null) characterIndexList = new List<int>();
        characterIndexList.Clear();

        AddIndex(mainCharIndex);
        if (subCharIndex != 0) AddIndex(subCharIndex);

        for (int i = 0; i < dataTable.st_character.Count; ++i)
        {
            int tableIndex = dataTable.st_character[i].Index;

            if (tableIndex != mainCharIndex && tableIndex != subCharIndex 
                && dataMgr.GetAccountData.FindCharacterFromList(tableIndex))
            {
                characterIndexList.Add(i);
            }
        }
        
        // The state manager starts at the main pilot's row and receives the list to map positions
        // itself; input indexes into the list, so it starts at 0 with Count set to the list
        // length.
        stateMgr.Init(characterIndexList[0], PopupType, characterIndexList);

        input.CurrentIndex = 0;
        input.Count = characterIndexList.Count;
        input.DescriptionButtonShow(true);

        SetIndigator(characterIndexList.Count);
    }

    /// <summary>
    /// Adds every row whose Index equals the given value.
    /// </summary>
    private void AddIndex(int index)
    {
        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;

        for (int i = 0; i < dataTable.st_character.Count; ++i)
        {
            int tableIndex = dataTable.st_character[i].Index;

            if (index == tableIndex)
            {
                characterIndexList.Add(i);
            }
        }
    }

    #region 무기 정보 관련
    private void Parts()
    {
        titleText.text = DataManager.Instance.GetString("ST_WEAPON_PARTS_SHOP_000001");
        weaponPartsDetail.gameObject.SetActive(true);

        weaponPartsState.gameObject.SetActive(true);
        // The equipped part's table Index goes to the state panel before either panel runs Init.
        weaponPartsState.SetTableIndex((int)DataManager.Instance.GetAccountData.mainWeaponParts.Value);
        
        weaponPartsDetail.Init();
        weaponPartsState.Init();

        weaponPartsDetail.SetCurrentTableIndex((int)DataManager.Instance.GetAccountData.mainWeaponParts.Value);

        onHandler = weaponPartsState.SetIndex;
        onHandler += weaponPartsDetail.SetCurrentIndex;

        int mainIndex = 0;
        int saleIndexCount = 0;
        // A single pass counts the parts on sale for the indicator and finds the row of the
        // equipped part, which stays row 0 if none matches.
        for (int i = 0; i < DataManager.Instance.dataTable.st_weapon_parts.Count; ++i)
        {
            if (DataManager.Instance.dataTable.st_weapon_parts[i].Sale) saleIndexCount += 1;

            if (DataManager.Instance.dataTable.st_weapon_parts[i].Index == (int)DataManager.Instance.GetAccountData.mainWeaponParts.Value) {
				mainIndex = i;
			}
        }

        input.CurrentIndex = mainIndex;
        // Swipes cycle over every part row, while the indicator shows one dot per part on sale.
        input.Count = DataManager.Instance.dataTable.st_weapon_parts.Count;
        input.DescriptionButtonShow(false);

        SetIndigator(saleIndexCount);

        description.gameObject.SetActive(false);

        List<int> list = DataManager.Instance.dataTable.st_constant_value[0].PartsPresent;
        weaponPartsDetail.packageGoods.SetPackage(0, 0, list, QuickPackage);
    }
    #endregion

    #region 파일럿 강화 관련
    private void Upgrade()
    {
        titleText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000001");
        GameObject go = PopupManager.Instance.OpenPopup("Upgrade");
        if (upgradePopup == null)
        {
            upgradePopup = go.GetComponent<UpgradePopup>();
        }

        stateMgr.gameObject.SetActive(true);

        // Must run before defaultIndex is read: it fills characterIndexList and resets
        // input.CurrentIndex to 0, so the first render shows the main pilot.
        CharIndexCreate();

        upgradePopup.DelegateDescription(input.DescriptionRender);

        onHandler = upgradePopup.Render;
        onHandler += stateMgr.Render;

        int defaultIndex = characterIndexList[input.CurrentIndex];
        upgradePopup.Render(defaultIndex);

        description.gameObject.SetActive(true);
        int firstCount = DataManager.Instance.dataTable.st_constant_value[0].UpgradeBeginnerPresent;
        int strongCount = DataManager.Instance.dataTable.st_constant_value[0].UpgradeStrongPresent;
        // Upgrade offers pass two counts and no index list, unlike the other modes.
        upgradePopup.packageGoods.SetPackage(firstCount, strongCount, null, QuickPackage);
    }
    #endregion

    public void Render(int index, bool left)
    {
        // In parts mode the handlers get the raw row index, and the input then takes whatever
        // index weaponPartsDetail settled on, keeping the two in step.
        if (PopupType == POPUPTYPE.PARTS)
        {
            if (onHandler != null)
            {
                onHandler(index);
            }

            input.CurrentIndex = weaponPartsDetail.currentIndex;
        }
        else if (PopupType == POPUPTYPE.UPGRADE)
        {
            if (characterIndexList != null)
            {
                if (onHandler != null)
                {
                    // Upgrade positions are translated through characterIndexList to table rows
                    // before the redraw.
                    onHandler(characterIndexList[index]);
                }
            }
        }
        else
        {
            // Character modes also slide the pilot display in the swipe direction before
            // redrawing.
            if (left)
            {
                MainMenuScene.Instance.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            }
            else
            {
                MainMenuScene.Instance.pilotManager.PilotSlideMove(UITouchSlide.Direction.RIGHT);
            }

            if (onHandler != null)
            {
                onHandler(index);
            }
        }
    }

    public override void OnCancel()
    {
        // The list is dropped only in the character modes.
        if (PopupType == POPUPTYPE.CHARACTER || PopupType == POPUPTYPE.MAINCHARACTER || PopupType == POPUPTYPE.SUBCHARACTER)
        {
            if (characterIndexList != null)
            {
                characterIndexList.Clear();
                characterIndexList = null;
            }
        }

        base.OnCancel();
        // Cleared after the base cancel, so no handler still points at the closed panels.
        onHandler = null;

        if (PopupType == POPUPTYPE.CHARACTER || PopupType == POPUPTYPE.MAINCHARACTER || PopupType == POPUPTYPE.SUBCHARACTER)
        {
            if (characterPopup != null) characterPopup.OnCancel();
        }
        else if (PopupType == POPUPTYPE.UPGRADE)
        {
            // Child popups close together with this one; upgradePopup is set only in upgrade mode.
            upgradePopup.OnCancel();
        }

        DataTable dataTable = DataManager.Instance.dataTable;
        int count = dataTable.st_character.Count;
        int mainCharIndex = (int)DataManager.Instance.GetAccountData.mainCharacterIndex.Value;
        // Converts the main pilot's table Index to its row position for the character indicator;
        // if no row matches, the raw Index value is used.
        for (int i = 0; i < count; ++i)
        {
            if (mainCharIndex == dataTable.st_character[i].Index)
            {
                mainCharIndex = i;
            }
        }
        // A pilot with no table row opened nothing, so SetIndigator added no dots to take away.
        if (MainMenuScene.Instance.indigator.indigatorList.Contains(indigator))
            MainMenuScene.Instance.indigator.RemoveIndigator();
        // The main menu indicator returns to character mode, showing the main pilot among all
        // rows.
        MainMenuScene.Instance.indigator.Render(mainCharIndex, count, UnitIndigator.INDI.CHARACTER);
    }

    public int GetCurrentIndex()
    {
        return input.GetCurrentIndex();
    }

    private void QuickPackage(int index, List<int> indexList)
    {
        // Opens the package store in SOLO state for the chosen package index and its list.
        object[] obj = new object[3] { PackageStorePopup.PACKAGE_STATE.SOLO, index, indexList };
        PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, obj);
    }

    public void PresentUpdate()
    {
        // UPGRADE and NONE have no present display, so they refresh nothing.
        switch (PopupType)
        {
            case POPUPTYPE.CHARACTER:
            case POPUPTYPE.MAINCHARACTER:
            case POPUPTYPE.SUBCHARACTER:
                characterPopup.infoManager.packageGoods.PresentUpdate();
                break;
            case POPUPTYPE.PARTS:
                weaponPartsDetail.packageGoods.PresentUpdate();
                break;
        }
    }
}
