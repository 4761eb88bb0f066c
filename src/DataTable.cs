using System.Collections.Generic;

/// <summary>
/// Asset holding every game table as a list. Lookups in DataManager scan these lists, so row order
/// decides which duplicate wins.
/// </summary>
public class DataTable : UnityEngine.ScriptableObject
{
    // ST_USERLEVEL
    public List<ST_USERLEVEL> st_userlevel = new List<ST_USERLEVEL>();
    // ST_SHOP_MONEY
    public List<ST_SHOP_MONEY> st_shop_money = new List<ST_SHOP_MONEY>();
    // ST_SHOP_ITEM
    public List<ST_SHOP_ITEM> st_shop_item = new List<ST_SHOP_ITEM>();
    // ST_SHOP_CHARACTER
    public List<ST_SHOP_CHARACTER> st_shop_character = new List<ST_SHOP_CHARACTER>();
    // ST_SHOP_PARTS
    public List<ST_SHOP_PARTS> st_shop_parts = new List<ST_SHOP_PARTS>();
    // ST_PACKAGE
    public List<ST_PACKAGE> st_package = new List<ST_PACKAGE>();
    // ST_CONSTANT_VALUE
    public List<ST_CONSTANT_VALUE> st_constant_value = new List<ST_CONSTANT_VALUE>();
    // ST_UPGRADE_PILOT
    public List<ST_UPGRADE_PILOT> st_upgrade_pilot = new List<ST_UPGRADE_PILOT>();
    // ST_UPGRADE_MATERIAL
    public List<ST_UPGRADE_MATERIAL> st_upgrade_material = new List<ST_UPGRADE_MATERIAL>();
    // ST_ATTENDANCE_INFO
    public List<ST_ATTENDANCE_INFO> st_attendance_info = new List<ST_ATTENDANCE_INFO>();
    // ST_CHARACTER
    public List<ST_CHARACTER> st_character = new List<ST_CHARACTER>();
    // ST_WEAPON_PARTS
    public List<ST_WEAPON_PARTS> st_weapon_parts = new List<ST_WEAPON_PARTS>();
    // ST_ENEMY
    public List<ST_ENEMY> st_enemy = new List<ST_ENEMY>();
    // ST_BIG_ENEMY
    public List<ST_BIG_ENEMY> st_big_enemy = new List<ST_BIG_ENEMY>(); // 中型战机
    // ST_BOSS
    public List<ST_BOSS> st_boss = new List<ST_BOSS>();
    // ST_ITEM
    public List<ST_ITEM> st_item = new List<ST_ITEM>();
    // ST_SKILL
    public List<ST_SKILL> st_skill = new List<ST_SKILL>();
    // ST_DROPITEM
    public List<ST_DROPITEM> st_dropitem = new List<ST_DROPITEM>();
    // ST_STAGE_INFO
    public List<ST_STAGE_INFO> st_stage_info = new List<ST_STAGE_INFO>();
    // ST_BOSSRAID_INFO
    public List<ST_BOSSRAID_INFO> st_bossraid_info = new List<ST_BOSSRAID_INFO>();

    /// <summary>
    /// UserLv and ExpForLvUp are read by GetLevel, GetMaxLevel and GetMaxExp, which assume rows in
    /// ascending level order.
    /// </summary>
    [System.Serializable]
    public class ST_USERLEVEL
    {
        public int UserLv; // 玩家等级
        public int ExpForLvUp; // 升级所需经验
        public int LvBonus; //  等级的加成(取得金币,经验
    }

    [System.Serializable]
    public class ST_SHOP_MONEY
    {
        /* 商店ID 宝石名称 价格 购买上限 */
        public int ShopIndex; // 商店ID
        public string JewelName; // 宝石名称
        public int Price; // 价格
        public int BuyCount; // 购买上限
    }

    [System.Serializable]
    public class ST_SHOP_ITEM
    {
        /* ID 货币类型 等级区分 现金购买 Sale 技能编号 图标名称 */
        public int Index; // ID
        /// <summary>
        /// Compared with the cast value of GlobalData.eMoneyType in GetShopItemPrice and
        /// GetShopItemSale, so the numbers must match that enum.
        /// </summary>
        public int MoneyType; // 货币类型 3 现金   4 强化结晶
        public List<int> ChaLv; //  等级区分
        /// <summary>
        /// Indexed by level - 1 in GetShopItemPrice, so element 0 is the level 1 price.
        /// </summary>
        public List<int> MoneyForBuy; // 现金购买
        /// <summary>
        /// Indexed by level - 1 in GetShopItemSale, in step with MoneyForBuy.
        /// </summary>
        public List<int> Sale; // Sale
        public int SkillIndex; // 技能编号
        public string IconName; // 图标名称
    }

    [System.Serializable]
    public class ST_SHOP_CHARACTER
    {
        /* 角色编号 玩家等级 Sale 宝石购买 */
        public int ChaIndex; // 角色编号
        public int UserLv; // 玩家等级
        public int Sale; // Sale
        public int CashForBuy; // 宝石购买
    }

    [System.Serializable]
    public class ST_SHOP_PARTS
    {
        /*
         * 玩家等级
         * Sale
         * 宝石购买
         */
        public int PartsIdx;
        public int UserLv;
        public int Sale;
        public int CashForBuy;
    }

    [System.Serializable]
    public class ST_PACKAGE
    {
        /*
         * ID
         * 名称键
         * 价格
         * 角色编号
         * 武器配件编号
         * 宝石
         * Material_IDX[]
         * Material_CNT[]
         * 紧急复活
         * 全技能使用
         * 最大化
         * 保护罩
         * 额外积分
         * BannerSize
         */
        public int Index;
        public string NameKey;
        public int price;
        public int Character;
        public int WeaponParts;
        public int Jewel;
        public List<int> MaterialIndex;
        public List<int> MaterialCount;
        public int revive;
        public int skill;
        public int max;
        public int shield;
        public int scoreup;
        public bool OnlyOnePurchase;
        public double BannerSize;
    }

    [System.Serializable]
    public class ST_CONSTANT_VALUE
    {
        /*
         * 最大等级
         * 紧急复活
         * 表示下一秒时间
         * BossRaidCount
         * BossRaidID
         * BossRaidRetry
         * BossRaidRetryPrice
         * 技能使用金额
         * 阶段编号
         * 阶段解锁
         * 舞台完美通关所需金额
         */
        public int MaxLevel;
        public List<int> RevivePrice;
        public float ShowHitEffectInterval;
        public int BossRaidCount;
        public int BossRaidID;
        public string BossRaidRetry;
        public int BossRaidRetryPrice;
        public int SkillPrice;
        public int StageID;
        public string StageOpen;
        public int StageOpenPrice;

        /* 노말
         * 루키
         * 新兵
         * 正常价格
         */
        public List<int> LobbyPresent;
        public List<int> CharacterPresent;
        public int UpgradeBeginnerPresent;
        public int UpgradeStrongPresent;
        public List<int> PartsPresent;
        public float UnderPowerDmg;
    }

    [System.Serializable]
    public class ST_UPGRADE_PILOT
    {
        /* ID 驾驶员 FuelCost FuelEnhance PowerCost PowerEnhance PropertyCost PropertyEnhance StarSkill MaxLevel */
        public int Index;
        public UpgradeInfo Fuel;
        public UpgradeInfo Power;
        public UpgradeInfo Property;
        public List<StarSkillInfo> StarSkill;
        public int MaxStar;
        public string Description;
    }

    [System.Serializable]
    public class ST_UPGRADE_MATERIAL
    {
        /* 编号 图标名称 销售金额 距离Jewel(用Jewel转换单价时用) */
        public int Index;
        public string Icon;
        public int SaleCount;
        public int Price;
    }

    [System.Serializable]
    public class ST_ATTENDANCE_INFO
    {
        /* 出勤类型 达成报酬类型 达成报酬编号 出勤日额外报酬类型 */
        public int Type;
        public int Material;
        public int Count;
        public int AddReward;
    }

    [System.Serializable]
    public class ST_CHARACTER
    {
        /* ID 姓名 Life AttackPower AttackSpeed AttackSupply 地址 Weapon Name Weapon地址 Weapon类型 WeaponCoolTime BulletCount 主技术_ID 副 Skill_ID AtkPowerStep 属性编号 属性名称 属性伤害
         * 角色姓名 驾驶员名称 危机描述 2D图片名称 星级状态 名称 */
        public int Index;
        public string Name;
        public List<int> Life;
        public List<int> AttackPower;
        public List<float> AttackSpeed;
        public string PrefabName;
        public string Description;
        public int LifeStep;
        public string WeaponName;
        public int ShotType;
        public List<float> SkipTime;
        public List<int> ShotCount;
        public int MainSkillIndex;
        public int SubSkillIndex;
        public int AtkPowerStep;
        public int PropertyIndex;
        public string PropertyName;
        public int PropertyDamage;
        public string CharacterName;
        public string PilotName;
        public string HpName;
        public string SpriteName;
        public List<string> StarStateName;
    }

    [System.Serializable]
    public class ST_WEAPON_PARTS
    {
        /* ID 部件名 卖出标志 配件 Attack AttackPower 攻击速度 attackspeed Weapon地址 配件详细录入 最大功率 最 大 速度 配件等级 武器名 机枪 详情画面层2 易申请者 blueprintss name 强度上限 速度上限
         * 表示武器镜牌提升数值 色图名 */
        public int Index;
        public string Name;
        public bool Sale;
        public List<int> AttackPower;
        public List<float> AttackSpeed;
        public string PrefabName;
        public string Description;
        public int MaxPower;
        public int Power;
        public float MaxSpeed;
        public float Speed;
        public List<WeaponPartsInfo> WeaponInfo;
        public string WeaponName;
        public string SpriteName;
    }

    [System.Serializable]
    public class ST_ENEMY
    {
        /* ID 姓名 Life AttackPower AttackSpeed AttackSupply prefabName Description WeaponName 武器类型 武器采集 武器时差 武器赤热速度 
         * SkillIndex 技能编号 Item 道具编号 IsAtkAni 是否进行射击动画 EXP GainExp 意义 GainScore 名称加 获取黄金 */
        public int Index;
        public string Name;
        public List<int> Life;
        public List<int> AttackPower;
        public List<float> AttackSpeed;
        public string PrefabName;
        public string Description;
        public string WeaponName;
        public int ShotType;
        public List<int> ShotCount;
        public List<float> SkipTime;
        public List<float> DashSpeed;
        public int SkillIndex;
        public List<int> Item;
        public bool IsAtkAni;
        public List<int> GainExp;
        public List<int> GainScore;
    }

    [System.Serializable]
    public class ST_BIG_ENEMY
    {
        /* ID 姓名 Life AttackPower AttackSpeed 路线原 prefabName 描述 武器信息 技能编号 物品列表 经验表达式 Score表达式 */
        public int Index;
        public string Name;
        public List<int> Life;
        public List<int> AttackPower;
        public List<float> AttackSpeed;
        public string PrefabName;
        public string Destription;
        public List<WeaponPartsInfo> WeaponInfo;
        public int SkillIndex;
        public List<int> ItemIndex;
        public List<int> GainExp;
        public List<int> GainScore;
    }

    [System.Serializable]
    public class ST_BOSS
    {
        /* ID 姓名 Life AttackPower AttackSpeed attackspeed prefabName Description GainExp GainScore StringKey 显示界面几次 */
        public int Index;
        public string Name;
        public List<int> Life;
        public List<int> AttackPower;
        public List<float> AttackSpeed;
        public string PrefabName;
        public string Description;
        public List<int> GainExp;
        public List<int> GainScore;
        public string StringKey;
        public List<int> UILevel;
    }

    [System.Serializable]
    public class ST_ITEM
    {
        /* ID 姓名 prefabName 技能编号 射击物品表记Y/N */
        public int Index;
        public string Name;
        public string PrefabName;
        public int SkillIndex;
        public bool ShotItemText;
    }

    [System.Serializable]
    public class ST_SKILL
    {
        /* ID Skill类型 姓名 Icon Name 效果图 技能类型:1 伤害类; 2 自动类 Arg 铸造时间 放大时间 冷却时间 持续时间 发型时间(shine time) 说明 */
        public int Index;
        public int SkillState;
        public string Name;
        public string IconName;
        public List<string> EffectName;
        public int SkillType;
        public List<float> Arg1;
        public List<float> Arg2;
        public List<float> Arg3;
        public List<float> Arg4;
        public float CastingTime;
        public float ScaleUpTime;
        public float CoolTime;
        public float RunTime;
        public float FxBlinkTime;
        public string Description;
    }

    [System.Serializable]
    public class ST_DROPITEM
    {
        /* ID 项目信息 掉落总数 落下率 */
        public int Index;
        public List<int> ItemIndex;
        public List<int> TotalDropCount;
        public List<int> DropRate;
    }

    [System.Serializable]
    public class ST_STAGE_INFO
    {
        /* ID EnemyImgIndex 背景图形指数 掉落奖励类型 掉落奖励编号 掉落奖励数量 默认材料1 默认素材1数量 默认素材2 默认素材2数量 包编号 指导 现金输入 页面数 敌人战机 */
        public int Index;
        public int EnemyImgIndex;
        public int BackgroundImgIndex;
        public bool BossIconOn;
        public bool MiddleBossOn;
        public int RewardType;
        public List<int> RewardIndex;
        public List<int> RewardAmount;
        public int Material1;
        public int Material1Count;
        public int Material2;
        public int Material2Count;
        public List<int> PackageIndex;
        public List<int> Tutorial;
        public bool CashBuy;
        public int PageCount;
        public int EnemyPower;
    }

    [System.Serializable]
    public class ST_BOSSRAID_INFO
    {
        /* ID 舞台名称 BgIconName GradeS GradeA GradeB GradeC 页面数 */
        public int Index;
        public string StageName;
        public string BGIconName;
        public BossRewardInfo GradeS;
        public BossRewardInfo GradeA;
        public BossRewardInfo GradeB;
        public BossRewardInfo GradeC;
        public int PageCount;
    }
}
