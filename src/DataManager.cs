using UnityEngine;
using LitJson;

/// <summary>
/// Holds the loaded tables and the player's account, game, in-game and step data, and persists the
/// account as JSON under a PlayerPrefs key.
/// </summary>
public class DataManager : MonoBehaviour
{
    //==================================================
    // Singleton Property
    private static DataManager instance = null;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so this is null before the object wakes and after it
    /// is destroyed, and callers must not cache it across scenes.
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            return instance;
        }
    }
    //==================================================

    // 각종 테이블의 데이터를 받아와서 관리.
    [HideInInspector]
    public DataTable dataTable;

    // Language Set 관련 Table
    [HideInInspector]
    public StringTable stringTable;

    // animstr.unity3d에 들어있는 폰트.
    public Font font;

    /// <summary>
    /// The numeric values are the operator IDs returned by GetOPID, and GetMarketCode matches them
    /// one to one, so changing a value breaks detection for that channel.
    /// </summary>
    public enum MarketCode
    {
        /// <summary>
        /// Fallback for any operator ID not listed below.
        /// </summary>
        ETC = 1,     // 기타
        电信 = 10004762, // 电信
        基地 = 10005034, // 基地
        联通 = 10005036, // 联通
    }

    //==================================================
    // 계정 데이터 구조체 선언.
    private AccountData.AccountDataInfo accountData = new AccountData.AccountDataInfo();

    // 게임 데이터 구조체 선언.
    private GlobalData.GlobalGameData GameData = new GlobalData.GlobalGameData();

    // 인게임 데이터 구조체 선언.
    private GlobalData.InGameData InGameData = new GlobalData.InGameData();

    // 스탭 데이터 구조체 선언.
    private GlobalData.StepData StepData = new GlobalData.StepData();

    /// <summary>
    /// GetString only handles KOREAN and CHINESE; any other value makes every lookup return an
    /// empty string.
    /// </summary>
    public GlobalData.LanguageType languageType = GlobalData.LanguageType.KOREAN;

    //==================================================
    // 각 계정 데이터에 접근할 수 있게 프로퍼티 기능의 Get, Set 정의.
    public AccountData.AccountDataInfo GetAccountData
    {
        get
        {
            return accountData;
        }
        set
        {
            accountData = value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 각 게임 데이터에 접근할 수 있게 프로퍼티 기능의 Get, Set 정의.
    public GlobalData.GlobalGameData GetGlobalGameData
    {
        get
        {
            return GameData;
        }
        set
        {
            GameData = value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 각 인게임 데이터에 접근할 수 있게 프로퍼티 기능의 Get, Set 정의.
    public GlobalData.InGameData GetInGameData
    {
        get
        {
            return InGameData;
        }
        set
        {
            InGameData = value;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////
    // 각 스탭 데이터에 접근할 수 있게 프로퍼티 기능의 Get, Set 정의.
    public GlobalData.StepData GetStepData
    {
        get
        {
            return StepData;
        }
        set
        {
            StepData = value;
        }
    }
    //==================================================

    // PlayerPrefabs key Value
    private const string AccountDataKey = "AccountData";			// 계정 데이터
    /// <summary>
    /// Declared as a key but not read by any method in this class.
    /// </summary>
    private const string TableDataKey = "TableData";			// 각 데이터 테이블

    //==================================================
    // 초기화
    void Awake()
    {
        // The last DataManager to wake replaces any earlier instance without warning.
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    //==================================================
    /// <summary>
    /// 임시 계정 데이터 초기화
    /// </summary>
    public void TempAccountDataInit()
    {
        if (accountData == null)
        {
            accountData = new AccountData.AccountDataInfo();
        }

        // Init runs even on an existing object, so this resets the account in place rather than
        // only filling in a missing one.
        accountData.Init();
        // Saving right away overwrites any stored account with the fresh one.
        SaveToPlayerPrefabs();
    }

    //==================================================
    // 계정 데이터 저장.
    public void SaveToPlayerPrefabs()
    {
        // json Data 형식으로 변환.
        string json = JsonMapper.ToJson(accountData);

        // The whole account is stored as one JSON string under "AccountData"; a later save
        // replaces it completely.
        PlayerPrefs.SetString(AccountDataKey, json);
        // Flushes to disk now, so progress survives if the app is killed before a normal quit.
        PlayerPrefs.Save();
    }

    // 계정 데이터 저장.
    public void SaveToPlayerPrefabsResult(bool clear)
    {
        // Invalid account data is neither updated nor written, and the run's rewards are dropped.
        if (!accountData.CheckData())
        {
            LogManager.Instance.Log(LogManager.eLogType.WARNING,
                                    "SaveToPlayerPrefabs() Fail => Wrong Data ~~!! ", "Log.txt", true);
            return;
        }

        // This is the live in-game object, not a copy, so doubling gainJewel below changes the
        // value seen by later readers.
        GlobalData.InGameData tempData = DataManager.Instance.GetInGameData;

        // Experience is applied before jewels and score, and does not depend on whether the stage
        // was cleared.
        accountData.SaveExp(tempData.gainExp);

        // 유저 정보 업데이트
        UmengMgr.BonusCoin(tempData.gainJewel, 3);

        // The jewel double check comes after the bonus report, so the report gets the undoubled
        // amount. For example, 50 gained is reported as 50 and saved as 100.
        if (accountData.IsJewelDouble())
            tempData.gainJewel *= 2;

        accountData.SaveJewel(tempData.gainJewel);

        // The score is saved whether or not the stage is cleared; only the clear index depends on
        // clear.
        accountData.SaveStageScore(tempData.stageSelectIndex, tempData.gainScore, tempData.rankStarCount);

        if (clear)
            accountData.SaveClearStageIndex(DataManager.Instance.GetInGameData.stageSelectIndex);

        // json Data 형식으로 변환.
        string json = JsonMapper.ToJson(accountData);

        PlayerPrefs.SetString(AccountDataKey, json);
        PlayerPrefs.Save();
    }

    // 계정 데이터 불러오기.
    public void LoadToPlayerPrefabs()
    {
        // With no saved key this returns an empty string.
        string json = PlayerPrefs.GetString(AccountDataKey);

        accountData = JsonMapper.ToObject<AccountData.AccountDataInfo>(json);

        // If deserializing gives null, a freshly initialized account is used but not saved until
        // the next save call.
        if (accountData == null)
        {
            accountData = new AccountData.AccountDataInfo();
            accountData.Init();
        }

    }

    //==================================================
    /// <summary>
    /// 자신의 레벨을 구하는 함수.
    /// 레벨별 필요경험치 테이블에서 가장 가까운 최소의 경험치를 필요로 하는 레벨을 찾는다.
    /// </summary>
    public int GetLevel(int exp)
    {
        // Returns 0 when the table is not loaded, so callers cannot tell a missing table from an
        // unknown value.
        if (dataTable == null)
            return 0;

        if (dataTable.st_userlevel == null)
            return 0;

        // Rows are assumed to be in ascending ExpForLvUp order. The first row whose requirement is
        // at least exp wins: with thresholds 100 and 250, exp 100 gives level 1 and exp 101 gives
        // level 2.
        for (int i = 0; i < dataTable.st_userlevel.Count; i++)
        {
            if (dataTable.st_userlevel[i].ExpForLvUp < exp)
                continue;

            return dataTable.st_userlevel[i].UserLv;
        }

        // Experience above the last threshold returns 0, not the maximum level.
        return 0;
    }

    /// <summary>
    /// 최대 레벨을 구하는 함수. 
    /// </summary>
    public int GetMaxLevel()
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_userlevel == null)
            return 0;

        // Reads the last row, so the table must be in level order, and an empty list throws.
        return dataTable.st_userlevel[dataTable.st_userlevel.Count - 1].UserLv;
    }

    /// <summary>
    /// 최대 경험치를 구하는 함수. 
    /// </summary>
    public int GetMaxExp(int level)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_userlevel == null)
            return 0;

        for (int i = 0; i < dataTable.st_userlevel.Count; i++)
        {
            if (dataTable.st_userlevel[i].UserLv != level)
                continue;

            return dataTable.st_userlevel[i].ExpForLvUp;
        }

        return 0;
    }

    // StringTable 에서 찾는 함수.
    public string GetString(string key, int fontSize = 0)
    {
        // A missing table or key gives an empty string, not the key, so missing translations show
        // as blank text.
        if (stringTable == null)
            return string.Empty;

        if (stringTable.stringtablelist == null)
            return string.Empty;

        // A linear scan on every call. With duplicate keys the first row wins.
        for (int i = 0; i < stringTable.stringtablelist.Count; i++)
        {
            if (stringTable.stringtablelist[i].Key != key)
                continue;

            if (languageType == GlobalData.LanguageType.KOREAN)
                return stringTable.stringtablelist[i].Korean;
            else
            if (languageType == GlobalData.LanguageType.CHINESE)
                return stringTable.stringtablelist[i].Chinese;
        }

        return string.Empty;
    }

    /// <summary>
    /// 상점에 있는 젬의 구입 회수를 구하는 함수.
    /// </summary>
    public int GetShopMoneyBuyCount(int index)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_money == null)
            return 0;

        // Returns the first row matching ShopIndex; 0 means either no match or no table.
        for (int i = 0; i < dataTable.st_shop_money.Count; i++)
        {
            if (dataTable.st_shop_money[i].ShopIndex != index)
                continue;

            return dataTable.st_shop_money[i].BuyCount;
        }

        return 0;
    }

    /// <summary>
    /// 상점에 있는 젬의 가격을 구하는 함수.
    /// </summary>
    public int GetShopMoneyPrice(int index)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_money == null)
            return 0;

        for (int i = 0; i < dataTable.st_shop_money.Count; i++)
        {
            if (dataTable.st_shop_money[i].ShopIndex != index)
                continue;

            return dataTable.st_shop_money[i].Price;
        }

        return 0;
    }

    /// <summary>
    /// 상점에 있는 젬의 이름을 구하는 함수.
    /// </summary>
    public string GetShopMoneyName(int index)
    {
        if (dataTable == null)
            return string.Empty;

        if (dataTable.st_shop_money == null)
            return string.Empty;

        for (int i = 0; i < dataTable.st_shop_money.Count; i++)
        {
            if (dataTable.st_shop_money[i].ShopIndex != index)
                continue;

            return dataTable.st_shop_money[i].JewelName;
        }

        return string.Empty;
    }

    /// <summary>
    /// 상점 아이템 가격을 구하는 함수.
    /// </summary>
    public int GetShopItemPrice(int index, GlobalData.eMoneyType moneyType, int level)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_item == null)
            return 0;

        // A row must match both Index and MoneyType, so the same item can have separate price rows
        // per currency.
        for (int i = 0; i < dataTable.st_shop_item.Count; i++)
        {
            if (dataTable.st_shop_item[i].Index != index)
                continue;

            if (dataTable.st_shop_item[i].MoneyType != (int)moneyType)
                continue;

            // level is 1-based; 0 or a level past the end of MoneyForBuy throws.
            return dataTable.st_shop_item[i].MoneyForBuy[level - 1];
        }

        return 0;
    }

    /// <summary>
    /// 상점 아이템의 할인 정보를 구하는 함수.
    /// </summary>
    public int GetShopItemSale(int index, GlobalData.eMoneyType moneyType, int level)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_item == null)
            return 0;

        for (int i = 0; i < dataTable.st_shop_item.Count; i++)
        {
            if (dataTable.st_shop_item[i].Index != index)
                continue;

            if (dataTable.st_shop_item[i].MoneyType != (int)moneyType)
                continue;

            // Same 1-based level rule as the price lookup; Sale must be at least as long as the
            // largest level used.
            return dataTable.st_shop_item[i].Sale[level - 1];
        }

        return 0;
    }

    /// <summary>
    /// 상점 SHOP권 캐릭터 레벨을 구하는 함수.
    /// </summary>
    public int GetShopCharacterUserLevel(int index)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_character == null)
            return 0;

        for (int i = 0; i < dataTable.st_shop_character.Count; i++)
        {
            if (dataTable.st_shop_character[i].ChaIndex != index)
                continue;

            return dataTable.st_shop_character[i].UserLv;
        }

        return 0;
    }

    /// <summary>
    /// 상점 캐릭터 가격을 구하는 함수. 
    /// </summary>
    public int GetShopCharacterCashForBuy(int index)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_character == null)
            return 0;

        for (int i = 0; i < dataTable.st_shop_character.Count; i++)
        {
            if (dataTable.st_shop_character[i].ChaIndex != index)
                continue;

            return dataTable.st_shop_character[i].CashForBuy;
        }

        return 0;
    }

    /// <summary>
    /// 상점 무기 파츠 가격을 구하는 함수.
    /// </summary>
    public int GetPartsShopCashForBuy(int index)
    {
        if (dataTable == null)
            return 0;

        if (dataTable.st_shop_parts == null)
            return 0;

        for (int i = 0; i < dataTable.st_shop_parts.Count; i++)
        {
            if (dataTable.st_shop_parts[i].PartsIdx != index)
                continue;

            return dataTable.st_shop_parts[i].CashForBuy;
        }

        return 0;
    }

    /// <summary>
    /// 캐릭터 유니트 정보 반환 함수.
    /// </summary>
    public DataTable.ST_CHARACTER GetCharacterUnitData(int index)
    {
        // Unlike the shop lookups, these Find calls throw if dataTable is null and return null
        // when no row matches.
        return dataTable.st_character.Find(item => item.Index == index);
    }

    /// <summary>
    /// 상수 값 정보 반환 함수.
    /// </summary>
    public DataTable.ST_CONSTANT_VALUE GetConstantValue()
    {
        // The constants live in the first row only; an empty list throws.
        return dataTable.st_constant_value[0];
    }

    /// <summary>
    /// 보스 테이블 정보 반환 함수.
    /// </summary>
    public DataTable.ST_BOSS GetBossTable(int index)
    {
        return dataTable.st_boss.Find(item => item.Index == index);
    }

    /// <summary>
    /// 적 테이블 정보 반환 함수.
    /// </summary>
    public DataTable.ST_ENEMY GetEnemyTable(int index)
    {
        return dataTable.st_enemy.Find(item => item.Index == index);
    }

    /// <summary>
    /// 중형 적 테이블 정보 반환 함수.
    /// </summary>
    public DataTable.ST_BIG_ENEMY GetBigEnemyTable(int index)
    {
        return dataTable.st_big_enemy.Find(item => item.Index == index);
    }

    /// <summary>
    /// 무기 파츠 정보 반환 함수.
    /// </summary>
    public DataTable.ST_WEAPON_PARTS GetWeaponPartsTable(int index)
    {
        return dataTable.st_weapon_parts.Find(item => item.Index == index);
    }

    /// <summary>
    /// 스킬 정보 반환 함수.
    /// </summary>
    public DataTable.ST_SKILL GetSkillTable(int index)
    {
        return dataTable.st_skill.Find(item => item.Index == index);
    }

    /// <summary>
    /// 아이템 정보 반환 함수.
    /// </summary>
    public DataTable.ST_ITEM GetItemTable(int index)
    {
        return dataTable.st_item.Find(item => item.Index == index);
    }

    /// <summary>
    /// 드롭 아이템 정보 반환 함수.
    /// </summary>
    public DataTable.ST_DROPITEM GetDropItemTable(int index)
    {
        return dataTable.st_dropitem.Find(item => item.Index == index);
    }

    /// <summary>
    /// 스테이지 정보 반환 함수.
    /// </summary>
    public DataTable.ST_STAGE_INFO GetStageTable(int index)
    {
        return dataTable.st_stage_info.Find(item => item.Index == index);
    }

    /// <summary>
    /// 보스레이드 정보 반환 함수.
    /// </summary>
    public DataTable.ST_BOSSRAID_INFO GetBossRaidInfoTable(int index)
    {
        return dataTable.st_bossraid_info.Find(item => item.Index == index);
    }

    /// <summary>
    /// Runs the Android Java side through AndroidUtil, so results depend on the platform plugin
    /// being there.
    /// </summary>
    public static string GetDeviceInfo()
    {
        return AndroidUtil.CallStatic<string>("getDeviceInfo");
    }


    public MarketCode GetMarketCode()
    {
        // Convert.ToInt32 throws on a non-numeric operator ID and returns 0 for null, and 0 falls
        // through to ETC.
        int marketCode = System.Convert.ToInt32(GetOPID());
        switch (marketCode)
        {
            case (int)MarketCode.基地:
                {
                    return MarketCode.基地;
                }
            case (int)MarketCode.电信:
                {
                    return MarketCode.电信;
                }
            case (int)MarketCode.联通:
                {
                    return MarketCode.联通;
                }
            default:
                {
                    return MarketCode.ETC;
                }
        }
    }

    public static string GetOPID()
    {
        return AndroidUtil.CallStatic<string>("getOPID");
    }
}
