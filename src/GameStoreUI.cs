/*
 * Runs the in-game item shop popup. ShowSprite opens it, resets the selection state, and fills in
 * prices, stage art and material slots. While the player picks item slots with OnSkillButtonDown
 * and OnSkillButtonUp, moneyValue tracks the jewel balance shown on screen. OnGameStart commits
 * the choice through BuySkill, which uses up owned shop items or charges jewels and saves the
 * account, then closes through OnCancel. CloseCount hides the popup, counts down 3, 2, 1, unpauses
 * play and applies any bought skills to the main character. One slot index addresses skillInfo,
 * toggleBtn, buyMoney, cursor and the price and count lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameStoreUI : MonoBehaviour {

    /// <summary>
    /// One shop slot. skillIndex keys the skill table, and CheckHasSkill sets haveSkill when the
    /// main character already has that buff. iconLock is shown for owned slots, and BuySkill treats
    /// the slot as bought when its skill object is active.
    /// </summary>
    [Serializable]
    public class SkillInfo
    {
        public GameObject      iconLock;
        public GameObject      skill;
        public int             skillIndex;
        public bool            haveSkill;
    }
    /// <summary>
    /// One stage reward material slot, filled by SetMaterialItem: back is the slot background,
    /// material the icon and cntText the amount.
    /// </summary>
    [Serializable]
    public class MaterialItem
    {
        public GameObject      back;
        public tk2dSprite      material;
        public tk2dTextMesh    cntText;
    }
    public GameObject           storePopupBase;
    public GameObject           backImg;
    public tk2dSprite           countText;
    public GameObject           buyImg;
    public GameObject           continueImg;   
       
    public tk2dTextMesh         itemText;
    public tk2dTextMesh         tipText;
    public tk2dTextMesh         titleText;
    public GameObject           materialTitleObj;
    public tk2dTextMesh         materialTitleText;
    public tk2dSprite           backSprite;
    public tk2dSprite           bossImg;

    public tk2dUIToggleButtonGroup toggleGroup;
    public tk2dUIItem              buyBtn;

    public tk2dSlicedSprite        gainPossibleMaterial;
    public List<MaterialItem>      materialItemList = new List<MaterialItem>();
    public List<tk2dTextMesh>      itemPriceText = new List<tk2dTextMesh>();
    public List<tk2dTextMesh>      itemCountText = new List<tk2dTextMesh>();
    public List<tk2dTextMesh>      freeText = new List<tk2dTextMesh>();
    public List<GameObject>        priceObject = new List<GameObject>();
    public List<GameObject>        countObject = new List<GameObject>();

    public SkillInfo[]             skillInfo;
    public GameObject[]            cursor;
    public tk2dUIToggleButton[]    toggleBtn;

    private PropertyStore          mainPropertyStore;
    private PropertyStore          gamePropertyStore;
    /// <summary>
    /// During selection this is the balance shown after reserved prices are taken off. BuySkill
    /// reuses it for the total jewels actually charged.
    /// </summary>
    private int                    moneyValue;
    /// <summary>
    /// Result of the last OnSkillButtonDown; OnSkillButtonUp writes it into the pressed toggle's
    /// IsOn.
    /// </summary>
    private bool                   check;
    private DataManager            dataManager;
    private GameSound              gameSound;
    /// <summary>
    /// Price reserved per slot, 0 for unselected slots. BuySkill treats a positive entry as a
    /// purchase.
    /// </summary>
    private int[]                  buyMoney = new int[3] { 0, 0, 0 };

    /// <summary>
    /// Ticks left in the current countdown step. 5000000 ticks of 100 ns each is 0.5 seconds.
    /// </summary>
    private long                   startTick;
    private long                   prevTick;
    /// <summary>
    /// Set by BuySkill when any slot was bought, so that CloseCount applies those skills.
    /// </summary>
    private bool                   buy;
    /// <summary>
    /// While true, CloseCount keeps running half-second steps without lowering the count.
    /// </summary>
    private bool                   countPause;

    /// <summary>
    /// Write-only. ShowSprite and InitData also overwrite moneyValue from the account jewel total.
    /// </summary>
    public int TotalMoney
    {
        set
        {
            moneyValue = value;
        }
    }

    public bool CountPause
    {
        get { return countPause; }
        set { countPause = value; }
    }

    /// <summary>
    /// Must run before ShowSprite, OnSkillClicked or CloseCount, because they use the cached data
    /// manager and game sound.
    /// </summary>
    public void Init()
    {
        dataManager = DataManager.Instance;
        gameSound   = GameSceneManager.Instance.gameSound;
    }

    public void ShowSprite(bool select)
    {
        DataManager dataManager = DataManager.Instance;

        // The free label is fetched only when the first entry exists. Every entry gets the label
        // followed by X.
        string freeStr = string.Empty;
        if (freeText.Count > 0 && freeText[0] != null)
            freeStr = dataManager.GetString("ST_ITEM_DESCRIPTION_000004");

        for (int i = 0; i < freeText.Count; i++)
        {
            freeText[i].text = freeStr + "X";
        }

        // A slot with owned shop items (value above 0) shows its count; otherwise it shows the
        // price from GetItemPrice. priceObject, countObject, itemPriceText, itemCountText and
        // shopItem must all follow the same slot order.
        for (int i = 0; i < priceObject.Count; i++)
        {
            uint value = DataManager.Instance.GetAccountData.itemData.shopItem[i].Value;
            if (value > 0)
            {
                priceObject[i].SetActive(false);
                countObject[i].SetActive(true);
                itemCountText[i].text = value.ToString();
            }
            else
            {
                int price = GetItemPrice(i);
                itemPriceText[i].text = price.ToString();
                priceObject[i].SetActive(true);
                countObject[i].SetActive(false);
            }
        }

        // Pauses all game audio; CloseCount resumes it.
        gameSound.PauseAll();

        GameSceneManager.Instance.gamePropertyStoreUI.gameObject.SetActive(true);

        GameSceneManager.Instance.gamePropertyStoreUI.SetJewelCoinText();
        gameObject.SetActive(true);
        backImg.SetActive(true);
        storePopupBase.SetActive(true);
        countText.gameObject.SetActive(false);

        // The in-game shop button stays disabled until CloseCount turns it back on.
        UnitControlManager.Instance.ShopUIBtnEnable(false);        

        itemText.text  = this.dataManager.GetString("ST_LAUNCH_READY_SCENE_000006");
        titleText.text = this.dataManager.GetString("ST_LAUNCH_READY_SCENE_000001");
        tipText.text   = this.dataManager.GetString("ST_ITEM_DESCRIPTION_000001");

        // Resets the session: balance reloaded from the account, a half-second countdown step and
        // no purchase pending.
        check      = false;
        moneyValue = (int)this.dataManager.GetAccountData.jewel.Value;

        startTick     = 5000000L;
        prevTick      = 0;
        buy = false;

        // Clears skills from earlier purchases so BuySkill and CloseCount see only this session's
        // picks.
        this.dataManager.GetInGameData.buyItemList.Clear();

        ToggleBtnInit();
        BuyMoneyInit();

        // The cursor starts on slot 0.
        CursorInit(0);

        if (!this.dataManager.GetInGameData.isBossRaid)
        {
            // stageSelectIndex counts from 1; a value of 0 gives -1 and leaves stage art and
            // materials untouched. For example, stageSelectIndex 3 reads row 2 of st_stage_info.
            int index = this.dataManager.GetInGameData.stageSelectIndex - 1;
            if (index >= 0)
            {
                BossSprite(this.dataManager.dataTable.st_stage_info[index].EnemyImgIndex);
                BackSprite(this.dataManager.dataTable.st_stage_info[index].BackgroundImgIndex);
                SetMaterialItem(index);
            }
        }
        else
        {
            // A boss raid uses the raid icon and hides the material header, every material slot
            // and the count sprite.
            BossRaidSprite();
            materialTitleObj.SetActive(false);
            for (int i = 0; i < materialItemList.Count; i++)
            {
                if (materialItemList[i] == null)
                	continue;
                if (materialItemList[i].back == null)
                	continue;
                
                materialItemList[i].back.SetActive(false);
            }
            countText.gameObject.SetActive(false);
        }

        // The property store is shown only when select is true, but its level and jewel text are
        // refreshed either way.
        GamePropertyStore().SetLevel((int)DataManager.Instance.GetAccountData.level.Value);
		GamePropertyStore().gameObject.SetActive(select);
		GamePropertyStore().SetJewelCoinText();

        this.dataManager.GetInGameData.SetTextPopup(gainPossibleMaterial, materialTitleText, this.dataManager.GetString("ST_PIOLOT_UPGRADE_000009"));
    }

    /// <summary>
    /// Commits the selection. Every slot whose skill object is active is appended to buyItemList
    /// and sets buy; at three or more entries the store button is hidden. For each slot with a
    /// positive buyMoney, one owned shop item is used if there is one; otherwise its price is added
    /// to the charge and reported through UmengMgr. Example: buyMoney {100, 0, 50} with stock {2,
    /// 0, 0} leaves stock 1 in slot 0 and charges 50. Always returns true.
    /// </summary>
    public bool BuySkill()
    {
        DataManager dataManager = DataManager.Instance;
        for (int i = 0; i < skillInfo.Length; i++)
        {
            if (skillInfo[i].skill.activeSelf)
            {
                this.dataManager.GetInGameData.buyItemList.Add(skillInfo[i].skillIndex);
                buy = true;
            }
        }

        if (this.dataManager.GetInGameData.buyItemList.Count >= 3)
        {
            GameSceneManager.Instance.storeBtn.gameObject.SetActive(false);
        }

        // From here on, moneyValue holds the amount charged instead of the balance shown.
        moneyValue = 0;
        if (buyMoney != null)
        {
            for (int i = 0; i < buyMoney.Length; i++)
            {
                if (buyMoney[i] > 0)
                {
                    uint value = dataManager.GetAccountData.itemData.shopItem[i].Value;
                    if (value > 0)
                    {
                        dataManager.GetAccountData.itemData.shopItem[i].Value = value - 1;
                    }
                    else
                    {
                        moneyValue += buyMoney[i];
                        UmengMgr.Buy("ShopItem" + i, 1, buyMoney[i]);
                    }
                }
            }
        }

        // Takes the charge off the jewel total and saves the account, including the lowered
        // shopItem counts.
        this.dataManager.GetAccountData.SaveJewel(-moneyValue);
        this.dataManager.SaveToPlayerPrefabs();

        GamePropertyStore().SetJewelCoinText();

        return true;
    }

    /// <summary>
    /// Drops every pending selection after a failed purchase: balance reloaded, toggles off,
    /// ownership rechecked, prices zeroed and all cursors hidden.
    /// </summary>
    private void InitData()
    {
        check = false;
        moneyValue = (int)dataManager.GetAccountData.jewel.Value;

        ToggleBtnInit();
        BuyMoneyInit();

        CursorInit(-1);

        buyMoney[0] = buyMoney[1] = buyMoney[2] = 0;
    }

    /// <summary>
    /// Turns every non-null toggle off, then refreshes ownership and the buy/continue images.
    /// </summary>
    private void ToggleBtnInit()
    {
        if (toggleBtn == null)
            return;
        for (int i = 0; i < toggleBtn.Length; ++i)
        {
            if (toggleBtn[i] == null)
                continue;
            toggleBtn[i].IsOn = false;
        }

        CheckHasSkill();
    }

    /// <summary>
    /// A slot counts as owned when the main character's BuffType already holds the table's
    /// SkillState, and owned slots show their lock icon. A slot whose table is missing is skipped,
    /// so its lock is left as it is and it does not clear haveAll. When haveAll stays true, the
    /// continue image replaces the buy image.
    /// </summary>
    private void CheckHasSkill()
    {
        bool haveAll = true;
        for (int i = 0; i < skillInfo.Length; i++)
        {
            skillInfo[i].haveSkill = false;
            DataTable.ST_SKILL skill_table = DataManager.Instance.GetSkillTable(skillInfo[i].skillIndex);
            if (skill_table == null)
                continue;

            if (UnitControlManager.Instance.MainCharacter.BuffType.Contains((eSKILL)skill_table.SkillState))
            {
                skillInfo[i].haveSkill = true;
            }

            skillInfo[i].iconLock.SetActive(skillInfo[i].haveSkill);

            if (skillInfo[i].haveSkill == false)
            {
                haveAll = false;
            }
        }

        buyImg.SetActive(!haveAll);
        continueImg.SetActive(haveAll);
    }

    private void BuyMoneyInit()
    {
        if (buyMoney == null)
            buyMoney = new int[3];
        for (int i = 0; i < buyMoney.Length; i++)
        {
            buyMoney[i] = 0;
        }
    }

    /// <summary>
    /// With -1 every cursor is hidden; any other index must be within the cursor array.
    /// </summary>
    private void CursorInit(int index = -1)
    {
        if (cursor == null)
            return;
        // 전부 끔
        for (int i = 0; i < cursor.Length; i++)
        {
            cursor[i].SetActive(false);
        }

        if (index == -1)
            return;

        // 하나만 켬
        cursor[index].SetActive(true);
    }

    /// <summary>
    /// Picks the boss sprite from the stage's EnemyImgIndex; an index outside cases 0 to 7 keeps
    /// the current sprite.
    /// </summary>
    private void BossSprite(int index)
    {
        switch (index)
        {
        case 0:
            bossImg.SetSprite("kraken_00");
            break;

        case 1:
            bossImg.SetSprite("LI_04");
            break;

        case 2:
            bossImg.SetSprite("H280_r");
            break;

        case 3:
            bossImg.SetSprite("he-380_04");
            break;

        case 4:
            bossImg.SetSprite("mantis_05");
            break;

        case 5:
            bossImg.SetSprite("beetle_06");
            break;

        case 6:
            bossImg.SetSprite("monster_07");
            break;

        case 7:
            bossImg.SetSprite("battleship");
            break;
        }
    }

    /// <summary>
    /// Picks the background from BackgroundImgIndex; an index outside cases 0 to 5 keeps the
    /// current sprite.
    /// </summary>
    private void BackSprite(int index)
    {
        switch (index)
        {
        case 0:
            backSprite.SetSprite("cloud_00");
            break;

        case 1:
            backSprite.SetSprite("ice_01");
            break;

        case 2:
            backSprite.SetSprite("LI_05");
            break;

        case 3:
            backSprite.SetSprite("desert_03");
            break;

        case 4:
            backSprite.SetSprite("forest_04");
            break;

        case 5:
            backSprite.SetSprite("space_05");
            break;
        }
    }

    /// <summary>
    /// Raids use the raid icon name, with fixed positions and scale for both sprites.
    /// </summary>
    private void BossRaidSprite()
    {
        bossImg.SetSprite(dataManager.GetInGameData.bossRaidIconName);
        bossImg.transform.localPosition = new Vector3(-10f, 8f, 0.5f);

        backSprite.SetSprite("LI_02");
        backSprite.transform.localPosition = new Vector3(0f, 4f, 0.6f);
        backSprite.transform.localScale    = new Vector3(5.407575f, 5.216492f, 1f);
    }

    /// <summary>
    /// Handles a toggle press. Owned slots are forced off. Turning a toggle on reserves its price
    /// in buyMoney and, if no owned shop item covers it, lowers the shown balance; turning it off
    /// gives the price back. If there is no stock and the price is above the balance, the jewel
    /// top-up opens and InitData drops every selection.
    /// </summary>
    public void OnSkillButtonDown()
    {
        if (toggleGroup.SelectedIndex == -1)
            return;
        if (skillInfo.Length <= toggleGroup.SelectedIndex)
            return;

        DataManager dataManager = DataManager.Instance;
        int            index    = toggleGroup.SelectedIndex;

        // The tip key follows the slot number: slot 0 reads ST_ITEM_DESCRIPTION_000001 and slot 2
        // reads ST_ITEM_DESCRIPTION_000003.
        tipText.text = this.dataManager.GetString("ST_ITEM_DESCRIPTION_00000" + (index + 1));

        // 커서 이동
        CursorInit(index);

        // 이미 보유한 스킬이면? 말고
        if (skillInfo[index].haveSkill)
        {
            // check becomes false. SelectedIndex is kept, so if OnSkillButtonUp runs next it turns
            // this toggle off again.
            check = !skillInfo[index].haveSkill;
            skillInfo[index].skill.SetActive(false);
            toggleBtn[index].IsOn = false;
            toggleBtn[index].offStateGO.SetActive(true);
            toggleBtn[index].onStateGO.SetActive(false);
            return;
        }

        // The price is stored even when stock will cover it, so buyMoney stays positive for
        // BuySkill.
        buyMoney[index] = GetItemPrice(index);

        // 구매하려면 그 스킬을 켜야 한다
        if (toggleBtn[index].IsOn)
        {
            // 돈이 없다
            if (dataManager.GetAccountData.itemData.shopItem[index].Value == 0 && buyMoney[index] > moneyValue)
            {
                if (GameSceneManager.Instance != null)
                    GamePropertyStore().OnAccountJewel();
                // Returns without clearing SelectedIndex, so OnSkillButtonUp applies check, which
                // is now false, to this toggle.
                InitData();
                return;
            }

            // 있다
            check = true;

            // Jewels come off only when the slot has no stock. Example: balance 500 and price 120
            // with no stock gives 380.
            uint value = dataManager.GetAccountData.itemData.shopItem[index].Value;
            if (value == 0)
                moneyValue -= buyMoney[index];
            
            if (GameSceneManager.Instance != null)
                GamePropertyStore().SetJewelText(moneyValue.ToString());

            // Clearing SelectedIndex makes OnSkillButtonUp return early, so the toggle keeps the
            // state it already has.
            toggleGroup.SelectedIndex = -1;
        }
        else // 구매 해제
        {
            // Undoing a pick gives the price back only if it was taken off (no stock); otherwise
            // the stock count is redrawn.
            uint value = dataManager.GetAccountData.itemData.shopItem[index].Value;
            if (value == 0)
                moneyValue += buyMoney[index];
            else
            {
                itemCountText[index].text = value.ToString();
            }
            buyMoney[index] = 0;
            check = false;

            if (GameSceneManager.Instance != null)
                GamePropertyStore().SetJewelText(moneyValue.ToString());
            
            toggleGroup.SelectedIndex = -1;
        }
    }

    /// <summary>
    /// Slots 0, 1 and 2 map to shop ids 1, 3 and 4, priced in COIN for a count of 1; any other slot
    /// costs 0.
    /// </summary>
    private int GetItemPrice(int index)
    {
        switch(index)
        {
            case 0:
                return DataManager.Instance.GetShopItemPrice(1, GlobalData.eMoneyType.COIN, 1);
            case 1:
                return DataManager.Instance.GetShopItemPrice(3, GlobalData.eMoneyType.COIN, 1);
            case 2:
                return DataManager.Instance.GetShopItemPrice(4, GlobalData.eMoneyType.COIN, 1);
        }

        return 0;
    }

    /// <summary>
    /// Acts only when OnSkillButtonDown left SelectedIndex set: it writes check into that toggle
    /// and clears the selection.
    /// </summary>
    public void OnSkillButtonUp()
    {
        if (toggleGroup.SelectedIndex == -1)
            return;

        int index = toggleGroup.SelectedIndex;
        toggleBtn[index].IsOn = check;
        toggleGroup.SelectedIndex = -1;
    }

    public void OnSkillClicked()
    {
        gameSound.PlayOneShotAudio("Button_03");
    }

    /// <summary>
    /// Adds every buyMoney entry back to moneyValue, clears the selection and redraws the jewel
    /// text. This happens before the block-box check, so it runs even when the close is refused.
    /// </summary>
    public void OnCancel()
    {
        if (MainMenuScene.Instance != null) MainMenuScene.Instance.stageStepManager.StepToggleIndex(-1);

        moneyValue += (buyMoney[0] + buyMoney[1] + buyMoney[2]);
        buyMoney[0] = buyMoney[1] = buyMoney[2] = 0;
        check = false;
        GamePropertyStore().SetJewelText(moneyValue.ToString());

        if (PopupManager.Instance != null)
            if (PopupManager.Instance.BlockBoxActiveState())
                return;
        
        // Plays the close sound, hides dieBack and starts CloseCount. prevTick is set to now, so
        // the first step counts only time since this call.
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04");

        GameSceneManager.Instance.dieBack.SetActive(false);

        prevTick = DateTime.Now.Ticks;
        startTick = 5000000L;

        StartCoroutine(CloseCount());
    }

    /// <summary>
    /// Hides the shop and property store and shows d3. Each frame subtracts elapsed ticks from
    /// startTick; once it drops below 0 a new half-second step begins and num falls unless
    /// CountPause is set. With no pause, num goes 3, 2, 1, 0 over about 1.5 seconds. The loop exits
    /// only at 0, and then the timer pause and input hold are released.
    /// </summary>
    IEnumerator CloseCount()
    {
        GamePropertyStore().gameObject.SetActive(false);

        storePopupBase.SetActive(false);
        backImg.SetActive(false);
        countText.gameObject.SetActive(true);

        int             num = 3;
        countText.SetSprite("d3");
        while (num > 0)
        {
            // Elapsed time comes from DateTime ticks, so the countdown follows wall-clock time,
            // not Unity's time scale.
            startTick -= DateTime.Now.Ticks - prevTick;
            prevTick = DateTime.Now.Ticks;
            if (startTick < 0)
            {
                startTick = 5000000L;
                if (!CountPause)
                    num--;
                if (num > 0)
                    countText.SetSprite("d" + num.ToString());
            }
            yield return 0;
        }

        if (num <= 0)
        {
            countText.gameObject.SetActive(false);
            GameTimer.Pause            = false;
            InputManager.Instance.IsHold   = false;
        }
        
        // Runs only when BuySkill recorded a purchase and a main character exists.
        if (buy && UnitControlManager.Instance.MainCharacter != null)
            UnitControlManager.Instance.MainCharacter.Unbeatable = true;

        StopAllCoroutines();
        
        if (buy && UnitControlManager.Instance.MainCharacter != null)
        {
            // Each bought skill index is looked up; missing tables are skipped, and the rest are
            // set up and fired at once.
            for (int i = 0; i < this.dataManager.GetInGameData.buyItemList.Count; ++i)
            {
                DataTable.ST_SKILL skill_table = this.dataManager.GetSkillTable(this.dataManager.GetInGameData.buyItemList[i]);
                if (skill_table == null)
                    continue;

                UnitControlManager.Instance.MainCharacter.InitSkill(skill_table);
                UnitControlManager.Instance.MainCharacter.UseSkillImmediate(skill_table);
            }
        }
        
        UnitControlManager.Instance.ShopUIBtnEnable(true);
        GameSceneManager.Instance.holdObject.SetActive(true);
        gameSound.ResumeAll();
        gameObject.SetActive(false);
    }


    private PropertyStore MainPropertyStore()
    {
        if (mainPropertyStore == null)
        {
            GameObject storeObject = GameObject.Find("GamePropertyStoreUI");
            mainPropertyStore = storeObject.GetComponent<PropertyStore>();
        }

        return mainPropertyStore;
    }

    /// <summary>
    /// On first use, finds the object named GamePropertyStoreUI and caches its PropertyStore; that
    /// object must exist at that point.
    /// </summary>
    private PropertyStore GamePropertyStore()
    {
        if (gamePropertyStore == null)
        {
            GameObject storeObject = GameObject.Find("GamePropertyStoreUI");
            gamePropertyStore = storeObject.GetComponent<PropertyStore>();
        }

        return gamePropertyStore;
    }

    /// <summary>
    /// Commits purchases first, then takes the normal close path so CloseCount applies them.
    /// </summary>
    public void OnGameStart()
    {
        BuySkill();

        OnCancel();
    }

    /// <summary>
    /// Fills the two reward slots from the stage row. When Material1 is 0 or less, every slot and
    /// the header are hidden. Otherwise slot 0 uses Material0 plus the id plus _Active (id 3 gives
    /// Material03_Active) and shows its count only above 0. Slot 1 always shows its background, and
    /// its icon only for a positive Material2. materialItemList needs at least two entries.
    /// </summary>
    private void SetMaterialItem(int stageIndex)
    {
        int material = this.dataManager.dataTable.st_stage_info[stageIndex].Material1;
        int cnt = this.dataManager.dataTable.st_stage_info[stageIndex].Material1Count;
        if (material <= 0)
        {
            for (int i = 0; i < materialItemList.Count; i++)
            {
                if (materialItemList[i] == null)
                    continue;
                if (materialItemList[i].back == null)
                    continue;
                materialItemList[i].back.SetActive(false);
            }
            gainPossibleMaterial.gameObject.SetActive(false);
        }
        else
        {
            gainPossibleMaterial.gameObject.SetActive(true);
            materialItemList[0].back.SetActive(true);
            materialItemList[0].material.gameObject.SetActive(true);
            materialItemList[0].material.SetSprite("Material0" + material + "_Active");
            if (cnt > 0)
            {
                materialItemList[0].cntText.gameObject.SetActive(true);
                materialItemList[0].cntText.text = cnt.ToString();
            }
            else
            {
                materialItemList[0].cntText.gameObject.SetActive(false);
                materialItemList[0].cntText.text = string.Empty;
            }

            material = this.dataManager.dataTable.st_stage_info[stageIndex].Material2;
            cnt = this.dataManager.dataTable.st_stage_info[stageIndex].Material2Count;
            if (material <= 0)
            {
                materialItemList[1].back.SetActive(true);
                materialItemList[1].material.gameObject.SetActive(false);
                materialItemList[1].cntText.gameObject.SetActive(false);
            }
            else
            {
                materialItemList[1].back.SetActive(true);
                materialItemList[1].material.gameObject.SetActive(true);
                materialItemList[1].material.SetSprite("Material0" + material + "_Active");

                if (cnt > 0)
                {
                    materialItemList[1].cntText.gameObject.SetActive(true);
                    materialItemList[1].cntText.text = cnt.ToString();
                }
                else
                {
                    materialItemList[1].cntText.gameObject.SetActive(false);
                    materialItemList[1].cntText.text = string.Empty;
                }
            }
        }
    }
}
