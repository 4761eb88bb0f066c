/*
 * Builds and runs a boss made of several parts. Create (first spawn) or Reuse (later spawns) takes
 * per-level stats, the AI name, weapons, attached enemy parts, boosters, skills and drop items
 * from inspector arrays and a data-table row, then leaves the object hidden until Show(true). A
 * named state machine steers the boss through values and callback delegates pushed in
 * SetStateMachine: Move, UseSkill, Die, ActChange, CallUseSkill, ActChangeEnd, CallDestroy, paths
 * and aiCondition counters. HarmDamage keeps the HP bar current. At zero life it stops weapons and
 * colliders, drops items and starts either a die animation or an explosion countdown, which
 * LateUpdate plays out frame by frame until ForceDie pays rewards and releases the parts.
 */
using System.Collections;
using System.Collections.Generic;
using FSM;
using static DataTable;
using UnityEngine;

/// <summary>
/// Create runs once per instance and records the act-change counters that Reuse restores later, so
/// Reuse needs an instance that went through Create first. Both leave the boss hidden.
/// </summary>
public class Boss : BaseUnit
{
    /// <summary>
    /// Data-table row for this boss. Its Life, AttackPower, AttackSpeed, GainExp and GainScore
    /// lists are indexed by level - 1, so level 1 reads entry 0.
    /// </summary>
    DataTable.ST_BOSS mBossInfo;
    public DataTable.ST_BOSS BossInfo
    {
        get { return mBossInfo; }
        set { mBossInfo = value; }
    }

    /// <summary>
    /// One enemy unit attached as a breakable part. index is the enemy table key passed to
    /// GetEnemyTable, slot is the transform the part is parented to, and isHide is inverted into
    /// ShowParts. destroyEffectName and destroyEffectScale set the effect played when the part
    /// dies. effectObj stays inactive until then. destroyEffect holds the playing effect so
    /// ReleaseParts can stop it.
    /// </summary>
    [System.Serializable]
    public struct PartInfo
    {
        public int index;
        public Transform slot;
        public Enemy enemy;
        public bool isSkill;
        public bool isHide;
        public string destroyEffectName;
        public Vector3 destroyEffectScale;
        public GameObject effectObj;
        
        [HideInInspector]
        public Effect destroyEffect;
    }

    /// <summary>
    /// Per-weapon setup. shotCount, skipTime and atkSpeed are per-level arrays read at level - 1,
    /// and an empty atkSpeed falls back to the boss table's AttackSpeed. Weapons flagged isSkill
    /// are ignored by ControlMainWeapon and SetBossMainAtkAnim but are still switched by SetAttack.
    /// animName is the animator bool that mirrors the weapon's Equiped state; attackAnimName is
    /// handed to the weapon.
    /// </summary>
    [System.Serializable]
    public struct BossWeaponInfo
    {
        public string weaponPrefabName;
        public eWeaponShotType shotType;
        public int[] shotCount;
        public float[] skipTime;
        public float[] atkSpeed;
        public Transform slot;
        public Weapon weapon;
        public bool isSkill;
        public string animName;
        public string attackAnimName;
    }

    /// <summary>
    /// A booster slot. normalBooster is the effect name that MakeBooster plays into boosterSlot.
    /// </summary>
    [System.Serializable]
    public struct BoosterInfo
    {
        public Transform boosterSlot;
        public string normalBooster;
    }

    /// <summary>
    /// AI state-group name per level. Level n uses entry n - 1; a level past the end of the array
    /// keeps the current aiName.
    /// </summary>
    public string[] bossAIName;
    public PartInfo[] enemyPart;
    /// <summary>
    /// Skill table keys. When CallUseSkill runs, the state machine's int value skillIndex picks a
    /// position in this array. For example, skillIndex 1 with {101, 205} uses skill 205.
    /// </summary>
    public int[] skillIndex;
    public BossWeaponInfo[] bossWeaponInfo;
    /// <summary>
    /// Parallel lists. PreMakeDropItem makes itemCount[i] copies of item table key itemIndex[i] for
    /// the death drop; an itemIndex entry with no matching itemCount entry makes no items.
    /// </summary>
    public List<int> itemIndex;
    public List<int> itemCount;
    /// <summary>
    /// Body colliders. Their enabled state gates contact damage in the trigger callbacks.
    /// HarmDamage disables them on death and Reuse enables them again.
    /// </summary>
    public Collider2D[] collisionCollider;
    /// <summary>
    /// Deals skill damage to the player while enabled. InitData and ForceDie switch it off; this
    /// class never switches it on.
    /// </summary>
    public Collider2D skillCollisionCollider;
    /// <summary>
    /// When set, death plays the Die animation for dieAniTime seconds with one explosion per frame.
    /// Otherwise death runs the timed countdown of DieEffectCount explosion ticks.
    /// </summary>
    public bool hasDieAni;
    public float dieAniTime;
    /// <summary>
    /// Indexed like actChangeGoalCount. When counter i reaches zero and entry i exists, that object
    /// becomes the centre of the run-away explosions.
    /// </summary>
    public GameObject[] actChangeEffectObj;
    public GameObject dieEffectObj;
    public GameObject skillTargetObj;
    public BoosterInfo[] boosterInfo;
    public Transform effectSlot;
    public Transform uiSlot;
    /// <summary>
    /// One countdown per act. SetGoalActChange lowers the first positive entry, and reaching zero
    /// starts that act change. Reuse restores the values Create copied into
    /// originalActChangeGoalCount.
    /// </summary>
    public int[] actChangeGoalCount;
    /// <summary>
    /// SetStateMachine stores each path it holds in the state machine under its key's hash, so AI
    /// states can fetch it.
    /// </summary>
    public PathSystem pathSystem;
    public Color hitColor;
    /// <summary>
    /// Counters exposed to the AI as int values under the hashes of "aiCondition0", "aiCondition1"
    /// and so on. SetAiCondition raises them and InitAiCondition zeroes them.
    /// </summary>
    public int[] aiCondition;
    /// <summary>
    /// Optional drop point. Without it, items drop at the boss's own position.
    /// </summary>
    public GameObject itemDropPosObj;

    List<Boss> bossList = new List<Boss>();
    public List<Boss> PartBossList
    {
        get { return bossList; }
    }
    
    /// <summary>
    /// Set through BossAppearAtkStop. While true, Update adds frame time to checkTime until it
    /// reaches bossAppearAtkStopTime, then re-enables the main character's attack once. This class
    /// only re-enables that attack; it does not disable it when the flag is set.
    /// </summary>
    bool bBossAppearAtkStop = false;
    float checkTime = 0f;
    public float bossAppearAtkStopTime = 3.5f;
    public bool BossAppearAtkStop
    {
        set { bBossAppearAtkStop = value; }
    }

    #region Ani, Color
    /// <summary>
    /// Set when a boss without a die animation dies. ExplosionEffect_Die runs while it is true.
    /// </summary>
    bool bDie = false;
    float dieTimer = 0f;

    /// <summary>
    /// Number of explosion ticks, spaced creteEffTimer apart, before a death without animation
    /// calls ForceDie. With the default 50 and the 0.1 s interval set in InitData, that is about
    /// five seconds.
    /// </summary>
    public int DieEffectCount = 50;
    int dieEffectCount = 0;
    float dieEffectMakeTimer = 0f;
    float dieEffectMakeTimeStep = 0.8f;

    float runawayAtkTime = 0f;
    float runawayAtkTimeStep = 0.3f;
    bool bChange = false;

    /// <summary>
    /// True while the die animation plays. ExplosionEffect_DieAfterDieAni spawns explosions until
    /// dieTimer passes dieAniTime.
    /// </summary>
    bool bDieAni = false;

    /// <summary>
    /// Counts run-away explosion ticks. The sequence ends at 50 ticks when dieEffectObj is set and
    /// at 30 when it is not.
    /// </summary>
    int runawayDieEffectMakeCount = 0;

    /// <summary>
    /// Skill table key last used by CallUseSkill. The trigger callbacks look it up to decide
    /// whether to stun the player.
    /// </summary>
    int m_nSkillTableIndex = 0;
    /// <summary>
    /// Drives ExplosionEffect_RunAway. SetGoalActChange sets it when the finished act has an effect
    /// object. Show(false), ForceDie and the end of the run-away sequence clear it.
    /// </summary>
    bool bIsAtk = false;
    /// <summary>
    /// Makes each explosion sequence play the Boss_Kill sound once. Each sequence clears it again
    /// when it ends.
    /// </summary>
    bool bSpecialDieOk = false;

    string dieRndname;
    Vector3 dieRndpos = Vector3.zero;
    Vector3 dieRndS;
    /// <summary>
    /// Interval between explosion ticks in the run-away sequence and in death without animation.
    /// The field is zero until InitData sets it to 0.1 s.
    /// </summary>
    float creteEffTimer = 0;
    /// <summary>
    /// Act-change effect object whose position centres the run-away explosions.
    /// </summary>
    GameObject eff;

    /// <summary>
    /// Effect handles created by MakeBooster; Release stops them.
    /// </summary>
    Effect[] boosterEffect;
    #endregion
    #region property
    /// <summary>
    /// Mirrors the Move bool in the state machine. The state machine is updated only where this
    /// class calls SetBoolValue, so setting this property alone does not reach the AI.
    /// </summary>
    public bool Move
    {
        get { return bMove; }
        set { bMove = value; }
    }
    bool bMove = true;

    public bool BuseSkill
    {
        get { return bBuseSkill; }
        set { bBuseSkill = value; }
    }
    bool bBuseSkill = false;

    public bool UnHitable
    {
        get { return bUnHitable; }
        set { bUnHitable = value; }
    }
    bool bUnHitable = false;
    
    /// <summary>
    /// SetPathMovePause raises this flag together with a timer that PathMovePauseControl counts
    /// down.
    /// </summary>
    public bool PathMovePause
    {
        get { return bPathMovePause; }
        set { bPathMovePause = value; }
    }
    bool bPathMovePause = false;
    #endregion

    float pathMovePauseTimer = 0.0f;
    bool bUsePathMovePauseTimer = false;
    /// <summary>
    /// Copy of the inspector act-change counters, taken in Create. Reuse copies it back so each
    /// spawn starts with full countdowns.
    /// </summary>
    int[] originalActChangeGoalCount;

    #region initialization
    /// <summary>
    /// Shared by Create and Reuse, so a reused boss starts with the same flags and timers as a
    /// fresh one, and with the skill collider disabled.
    /// </summary>
    void InitData()
    {
        InitInstance();

        bMove = true;
        bBuseSkill = false;
        bDieAni = false;
        bSpecialDieOk = false;
        bChange = false;
        // Tick interval for the death and run-away explosion sequences.
        creteEffTimer = 0.1f;

        bPathMovePause = false;
        pathMovePauseTimer = 0.0f;
        bUsePathMovePauseTimer = false;

        bBossAppearAtkStop = false;
        checkTime = 0f;

        if (skillCollisionCollider != null)
            skillCollisionCollider.enabled = false;
    }

    public void Create(ST_BOSS createData, int level = 1)
    {
        InitData();

        if (mBossInfo == null)
            mBossInfo = new ST_BOSS();

        mBossInfo = createData;

        unitType = eUnitType.BOSS;

        GameInfo info = new GameInfo();

        // Each stat is read at level - 1, and only when its list is long enough. For example, a
        // Life list with three entries gives level 3 the value Life[2], while level 4 leaves
        // info.life at its GameInfo default.
        info.level = level;
        if (mBossInfo.Life != null && mBossInfo.Life.Count > level - 1)
            info.life = mBossInfo.Life[level - 1];
        if (mBossInfo.AttackPower != null && mBossInfo.AttackPower.Count > level - 1)
            info.attackPower = mBossInfo.AttackPower[level - 1];
        if (mBossInfo.AttackSpeed != null && mBossInfo.AttackSpeed.Count > level - 1)
            info.attackSpeed = mBossInfo.AttackSpeed[level - 1];

        // Create assigns aiName directly. Reuse goes through ResetStateMachine so the running
        // state machine can be swapped.
        if (bossAIName != null && bossAIName.Length >= level)
            aiName = bossAIName[level - 1];

        // SetGoalActChange decrements actChangeGoalCount in place, so this snapshot is what lets
        // Reuse restore the counters.
        originalActChangeGoalCount = new int[actChangeGoalCount.Length];
        for (int i = 0 ; i < originalActChangeGoalCount.Length ; i++)
            originalActChangeGoalCount[i] = actChangeGoalCount[i];

        transform.localRotation = Quaternion.identity;
        // Init receives the level before the build steps, which read it back through
        // GetGameInfo.level for part levels, weapon levels and fire speeds.
        Init(info);

        //////////////////////////////////////////////////////////////////////////////
        // Boss Booster
        MakeBooster();

        //////////////////////////////////////////////////////////////////////////////
        // Parts
        MakeParts();

        //////////////////////////////////////////////////////////////////////////////
        // Weapon
        MakeWeapon();

        //////////////////////////////////////////////////////////////////////////////
        // Skill
        SetSkill();

        //////////////////////////////////////////////////////////////////////////////
        // StateMachine
        SetStateMachine();

        // Only preloads item prefabs. Item instances are made by PreMakeDropItem, which only Reuse
        // calls.
        LoadDropItemResources();

        // The boss is built hidden. Show(true) later activates it, re-runs Init and pushes the
        // state machine values.
        Show(false);
    }

    void LoadDropItemResources()
    {
        // Clears the boss drop list, so a first spawn carries no pre-made items. Items whose table
        // is missing are skipped.
        if (itemIndex.Count <= 0)
            return;

        unitControlManagerInstance.ClearBossDropItem();

        for (int index = 0 ; index < itemIndex.Count ; ++index)
        {
            DataTable.ST_ITEM table = dataManagerInstance.GetItemTable(itemIndex[index]);

            if (null != table)
            {
                unitManagerInstance.LoadItemResource(table.PrefabName);
            }
        }
    }

    void ResetStateMachine(string newAiName)
    {
        // An empty name, or the name already in use, keeps the current state machine. Otherwise
        // the old one is released and the StateMachine component is fetched again; SetStateMachine
        // later pushes values for the new aiName.
        if (newAiName == string.Empty)
            return;

        if (aiName == newAiName)
            return;

        aiName = newAiName;

        stateMachine.Release();
        stateMachine = GetComponent<StateMachine> ();
    }

    public void Reuse(int level)
    {
        InitData();

        unitType = eUnitType.BOSS;

        GameInfo info = new GameInfo();

        info.level = level;
        if (mBossInfo.Life != null && mBossInfo.Life.Count > level - 1)
            info.life = mBossInfo.Life[level - 1];
        if (mBossInfo.AttackPower != null && mBossInfo.AttackPower.Count > level - 1)
            info.attackPower = mBossInfo.AttackPower[level - 1];
        if (mBossInfo.AttackSpeed != null && mBossInfo.AttackSpeed.Count > level - 1)
            info.attackSpeed = mBossInfo.AttackSpeed[level - 1];

        if (bossAIName != null && bossAIName.Length >= level)
            ResetStateMachine(bossAIName[level - 1]);

        // Restores the act-change counters used up in the previous life.
        for (int i = 0 ; i < actChangeGoalCount.Length ; i++)
            actChangeGoalCount[i] = originalActChangeGoalCount[i];

        transform.localRotation = Quaternion.identity;
        // After Init, Reuse differs from Create in each build step. It re-activates booster slots
        // hidden by StopBooster instead of replaying effects, and it re-levels existing parts or
        // creates new ones where ForceDie cleared them. It also refreshes existing weapons instead
        // of creating them, pre-makes drop items and re-pushes the state machine values.
        Init(info);

        //////////////////////////////////////////////////////////////////////////////
        // Boss Booster
        ResetMakeBooster();

        //////////////////////////////////////////////////////////////////////////////
        // Parts
        MakeParts();

        //////////////////////////////////////////////////////////////////////////////
        // Weapon
        ResetWeapon();

        //////////////////////////////////////////////////////////////////////////////
        // Item
        PreMakeDropItem();

        //////////////////////////////////////////////////////////////////////////////
        // StateMachine
        SetStateMachine();
        // Undoes the collider shutdown that HarmDamage performs at death.
        SetColliderEnable(true);

        Show(false);
    }

    void SetStateMachine()
    {
        // Without a state machine, or when it has no state group named aiName, none of the values
        // below reach the AI. All keys are string GetHashCode values, so the AI must look them up
        // with the same strings.
        if(stateMachine == null)
            return;

        if(stateMachine.FindStateGroup(aiName) == null)
        {
            return;
        }

        //////////////////////////////////////////////////////////////////////////////
        // Setting StateMachine Value
        stateMachine.SetBoolValue("Move".GetHashCode(), bMove);
        stateMachine.SetBoolValue("UseSkill".GetHashCode(), bBuseSkill);

        // These delegates let the AI call back into CallUseSkill, ActChangeEnd and CallDestroy.
        // CallUseSkill is registered only when skills exist; the act-change callbacks only when at
        // least one act counter exists.
        if (skillIndex != null && skillIndex.Length > 0)
        {
            stateMachine.SetObjectValue("CallUseSkill".GetHashCode(), new MethodCallAction.OnMethodHandler(CallUseSkill));
        }

        // Die is pushed only for bosses with a die animation.
        if (hasDieAni)
        {
            stateMachine.SetBoolValue("Die".GetHashCode(), bDieAni);
        }

        if (actChangeGoalCount.Length > 0)
        {
            stateMachine.SetBoolValue("ActChange".GetHashCode(), bChange);
            stateMachine.SetObjectValue("ActChangeEnd".GetHashCode(), new MethodCallAction.OnMethodHandler(ActChangeEnd));

            stateMachine.SetObjectValue("CallDestroy".GetHashCode(), new MethodCallAction.OnMethodHandler(CallDestroy));
        }

        if (pathSystem != null)
        {
            // Paths that GetPath returns as null are skipped.
            for (int index = 0 ; index < pathSystem.pathIndexList.Count ; ++index)
            {
                Path path = pathSystem.GetPath(index);

                if (path == null)
                    continue;

                stateMachine.SetObjectValue(path.key.hashKey, path);
            }
        }

        if (aiCondition != null)
        {
            // For example, aiCondition {0, 2} stores 0 under the hash of "aiCondition0" and 2
            // under the hash of "aiCondition1".
            for (int index = 0 ; index < aiCondition.Length ; ++index)
            {
                string key = "aiCondition" + index.ToString();
                stateMachine.SetIntValue(key.GetHashCode(), aiCondition[index]);
            }
        }
    }
    #endregion

    #region Event Parts
    void MakeParts()
    {
        for(int index = 0;index < enemyPart.Length;index++)
        {
            // A part whose enemy table is missing is skipped and keeps whatever enemy reference it
            // had.
            ST_ENEMY table = dataManagerInstance.GetEnemyTable(enemyPart[index].index);
            if(table == null)
                continue;

            // A part is created once and re-leveled with ReUse on later spawns. ForceDie and
            // EnemyPartsRelease clear the reference, which makes this step create a new part.
            if(enemyPart[index].enemy == null)
            {
                enemyPart[index].enemy = unitManagerInstance.CreateEnemy(table, eUnitType.ENEMY_PART, GetGameInfo.level);
            }
            else
            {
                enemyPart[index].enemy.ReUse(GetGameInfo.level);
            }
            
            enemyPart[index].enemy.ShowParts(!enemyPart[index].isHide);
            enemyPart[index].enemy.transform.parent = enemyPart[index].slot;
            enemyPart[index].enemy.transform.localPosition = Vector3.zero;
            enemyPart[index].enemy.transform.localRotation = Quaternion.identity;
            enemyPart[index].enemy.transform.localScale = Vector3.one;
            // The part reports its death through OnEnemyPartsDie, using the PartIndex set just
            // below.
            enemyPart[index].enemy.onEnemyDie = OnEnemyPartsDie;

            // A scale left at zero on x or y would make the destroy effect zero-sized, so it falls
            // back to unit scale.
            if (enemyPart[index].destroyEffectScale.x == 0 ||
                enemyPart[index].destroyEffectScale.y == 0)
                enemyPart[index].destroyEffectScale = Vector3.one;

            enemyPart[index].enemy.PartIndex = index;

            if (enemyPart[index].effectObj != null)
                enemyPart[index].effectObj.SetActive(false);

            // Parts start with AI off. SetAttack and ControlPartsWeapon turn them on.
            enemyPart[index].enemy.EnableAI(false);
        }
    }

    void OnEnemyPartsDie(int partsIndex)
    {
        // partsIndex comes from the part's PartIndex. Values at or past the array length are
        // ignored.
        if (enemyPart == null)
            return;

        if (partsIndex >= enemyPart.Length)
            return;

        // The effect is parented to the part's slot, and its handle is kept so ReleaseParts can
        // stop it.
        enemyPart[partsIndex].destroyEffect = HFEffectManager.Instance.PlayEffect(enemyPart[partsIndex].destroyEffectName,
                                                                            false,
                                                                            enemyPart[partsIndex].slot,
                                                                            enemyPart[partsIndex].slot.position,
                                                                            Vector3.zero,
                                                                            enemyPart[partsIndex].destroyEffectScale);

        if (enemyPart[partsIndex].effectObj != null)
            enemyPart[partsIndex].effectObj.SetActive(true);
    }

    void ReleaseParts()
    {
        if (enemyPart == null)
            return;

        if (enemyPart.Length <= 0)
            return;

        // Hides every part's damage object and stops any destroy effect still recorded. ForceDie
        // calls this after the parts themselves are released.
        for (int index = 0 ; index < enemyPart.Length ; ++index)
        {
            if (enemyPart[index].effectObj != null)
                enemyPart[index].effectObj.SetActive(false);

            if (enemyPart[index].destroyEffect == null)
                continue;

            HFEffectManager.Instance.StopEffect(enemyPart[index].destroyEffect);
        }
    }
    #endregion

    #region Event Weapon
    void MakeWeapon()
    {
        if (bossWeaponInfo == null)
            return;

        if (bossWeaponInfo.Length <= 0)
            return;

        // Entries with no prefab name get no weapon.
        for(int index = 0;index < bossWeaponInfo.Length;index++)
        {
            if (string.IsNullOrEmpty(bossWeaponInfo[index].weaponPrefabName))
                continue;

            Weapon.WeaponData weaponData = new Weapon.WeaponData();

            weaponData.prefabName = bossWeaponInfo[index].weaponPrefabName;

            if (bossWeaponInfo[index].weapon == null)
                bossWeaponInfo[index].weapon = gameObject.AddComponent<Weapon>();

            weaponData.level = GetGameInfo.level;

            weaponData.shotType = bossWeaponInfo[index].shotType;

            // Fire speed is read at level - 1. With atkSpeed {1.0, 0.8}, a level 2 boss fires at
            // 0.8. An empty array uses the boss table's AttackSpeed for that level.
            if (bossWeaponInfo[index].atkSpeed.Length <= 0)
                weaponData.fireSpeed = mBossInfo.AttackSpeed[GetGameInfo.level - 1];
            else
                weaponData.fireSpeed = bossWeaponInfo[index].atkSpeed[GetGameInfo.level - 1];

            weaponData.ownerUnit = this;

            // SKIP weapons take the per-level shot count and skip time when those arrays are long
            // enough, and otherwise keep the WeaponData defaults. CONTINUE weapons have both set
            // to zero.
            if (weaponData.shotType == eWeaponShotType.SKIP)
            {
                if (bossWeaponInfo[index].shotCount != null && bossWeaponInfo[index].shotCount.Length > GetGameInfo.level - 1)
                    weaponData.shotCount = bossWeaponInfo[index].shotCount[GetGameInfo.level - 1];
                
                if (bossWeaponInfo[index].skipTime != null && bossWeaponInfo[index].skipTime.Length > GetGameInfo.level - 1)
                    weaponData.skipTime = bossWeaponInfo[index].skipTime[GetGameInfo.level - 1];
            }
            else if (weaponData.shotType == eWeaponShotType.CONTINUE)
            {
                weaponData.shotCount = 0;
                weaponData.skipTime = 0;
            }

            // The entry ends up holding whatever CreateWeapon returns. A null result leaves the
            // entry without a weapon, and the slot setup below is skipped.
            bossWeaponInfo[index].weapon = unitManagerInstance.CreateWeapon(weaponData);

            if (bossWeaponInfo[index].weapon == null)
                continue;

            bossWeaponInfo[index].weapon.gameObject.transform.parent = bossWeaponInfo[index].slot;
            bossWeaponInfo[index].weapon.gameObject.transform.localPosition = Vector3.zero;
            bossWeaponInfo[index].weapon.AttackAniName = bossWeaponInfo[index].attackAnimName;

            // Weapons start unequipped. SetAttack or ControlMainWeapon starts them firing.
            bossWeaponInfo[index].weapon.Equiped = false;
        }
    }

    public IEnumerator PreCreateProjectileCoroutine()
    {
        if (bossWeaponInfo != null && bossWeaponInfo.Length > 0)
        {
            // LoadingStep is raised for as long as the coroutine runs, so the scene's loading
            // count includes it, and lowered after the last slot. With no weapons it is not
            // touched.
            if (gameSceneManagerInstance != null)
                gameSceneManagerInstance.LoadingStep++;

            for (int index = 0 ; index < bossWeaponInfo.Length ; ++index)
            {
                if (bossWeaponInfo[index].weapon == null ||
                    bossWeaponInfo[index].weapon.projectileSlotData == null)
                    continue;

                for (int slotIndex = 0 ; slotIndex < bossWeaponInfo[index].weapon.projectileSlotData.Length ; ++slotIndex)
                {
                    for (int count = 0 ; count < bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].projectilePrefabName.Length; ++count)
                    {
                        // Prefabs already in the pool, looked up by the hash of their name, are
                        // not loaded again.
                        if (unitManagerInstance.IsInProjectilePool(bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].projectilePrefabName[count].GetHashCode()) != null)
                            continue;

                        Projectile.InitData projectileData = new Projectile.InitData();
                        projectileData.prefabName = bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].projectilePrefabName[count];
                        int appendCount = bossWeaponInfo[index].weapon.prcreateProjectileCount;
                        if (appendCount <= 0)
                            appendCount = 1;

                        unitManagerInstance.LoadProjectileResource(projectileData.prefabName);
                    }

                    // Yields one frame per projectile slot, which spreads the loading across
                    // frames.
                    yield return 0;
                }
            }

            if (gameSceneManagerInstance != null)
                gameSceneManagerInstance.LoadingStep--;
        }
    }

    void ResetWeapon()
    {
        if (bossWeaponInfo == null)
            return;

        if (bossWeaponInfo.Length <= 0)
            return;

        for(int index = 0;index < bossWeaponInfo.Length;index++)
        {
            // Only weapons that already exist are refreshed. An entry without a weapon stays
            // without one on Reuse, since only Create calls MakeWeapon.
            if (bossWeaponInfo[index].weapon == null)
                continue;

            if (bossWeaponInfo[index].atkSpeed.Length <= 0)
                bossWeaponInfo[index].weapon.WeaponInfo.fireSpeed = mBossInfo.AttackSpeed[GetGameInfo.level - 1];
            else
                bossWeaponInfo[index].weapon.WeaponInfo.fireSpeed = bossWeaponInfo[index].atkSpeed[GetGameInfo.level - 1];

            // Each spawn starts from OrignFireDelayTime, whatever fireDelayTime held before.
            bossWeaponInfo[index].weapon.fireDelayTime = bossWeaponInfo[index].weapon.OrignFireDelayTime;

            bossWeaponInfo[index].weapon.AttackAniName = bossWeaponInfo[index].attackAnimName;

            if (bossWeaponInfo[index].weapon.WeaponInfo.shotType == eWeaponShotType.SKIP)
            {
                if (bossWeaponInfo[index].shotCount != null && bossWeaponInfo[index].shotCount.Length > GetGameInfo.level - 1)
                    bossWeaponInfo[index].weapon.WeaponInfo.shotCount = bossWeaponInfo[index].shotCount[GetGameInfo.level - 1];
                
                if (bossWeaponInfo[index].skipTime != null && bossWeaponInfo[index].skipTime.Length > GetGameInfo.level - 1)
                    bossWeaponInfo[index].weapon.WeaponInfo.skipTime = bossWeaponInfo[index].skipTime[GetGameInfo.level - 1];
            }

            bossWeaponInfo[index].weapon.WeaponInfo.level = GetGameInfo.level;
            // The slot count follows the level through actSlotCount[level - 1].
            bossWeaponInfo[index].weapon.SlotInfoCount = bossWeaponInfo[index].weapon.actSlotCount[GetGameInfo.level - 1];

            bossWeaponInfo[index].weapon.Equiped = false;
        }
    }
    #endregion

    #region Event Booster
    void MakeBooster()
    {
        if (boosterInfo == null)
            return;

        // Plays one effect per booster and keeps it in boosterEffect so Release can stop it. Each
        // slot's first child is then reset to the slot's origin, with no rotation and unit scale.
        boosterEffect = new Effect[boosterInfo.Length];
        for(int index = 0;index < boosterInfo.Length;index++)
        {
            boosterEffect[index] = hfEffectManagerInstance.PlayEffect(boosterInfo[index].normalBooster,
                                                false,
                                                boosterInfo[index].boosterSlot,
                                                boosterInfo[index].boosterSlot.position,
                                                Vector3.zero,
                                                Vector3.one);

            boosterInfo[index].boosterSlot.GetChild(0).transform.localPosition = Vector3.zero;
            boosterInfo[index].boosterSlot.GetChild(0).transform.localRotation = Quaternion.identity;
            boosterInfo[index].boosterSlot.GetChild(0).transform.localScale = Vector3.one;
        }
    }

    void ResetMakeBooster()
    {
        if (boosterInfo == null)
            return;

        // Re-activates slots hidden by StopBooster without replaying their effects.
        for (int index = 0 ; index < boosterInfo.Length ; ++index)
            boosterInfo[index].boosterSlot.gameObject.SetActive(true);
    }

    public void StopBooster()
    {
        if (boosterInfo == null)
            return;

        for (int index = 0 ; index < boosterInfo.Length ; ++index)
            boosterInfo[index].boosterSlot.gameObject.SetActive(false);
    }
    #endregion

    #region Event Skill
    void SetSkill()
    {
        if (skillIndex == null || skillIndex.Length <= 0)
            return;

        // Each skill key that has a table is passed to InitSkill; keys without a table are
        // skipped. Only Create calls this.
        for (int i = 0 ; i < skillIndex.Length ; ++i)
        {
            ST_SKILL table = dataManagerInstance.GetSkillTable(skillIndex[i]);
            if(table != null)
            {
                InitSkill(table);
            }
        }
    }
    #endregion

    #region Item
    void PreMakeDropItem()
    {
        if (itemIndex.Count <= 0)
            return;

        // Clears drop items from a previous spawn before making new ones.
        unitControlManagerInstance.ClearBossDropItem();

        for (int index = 0 ; index < itemIndex.Count ; ++index)
        {
            DataTable.ST_ITEM table = dataManagerInstance.GetItemTable(itemIndex[index]);

            if (null != table)
            {
                // For example, itemIndex {10, 20} with itemCount {3} makes three hidden copies of
                // item 10 and none of item 20.
                if (index >= itemCount.Count)
                    continue;

                for (int count = 0 ; count < itemCount[index] ; ++count)
                {
                    Item itemInstance = unitManagerInstance.CreateItem(table);
                    if (itemInstance == null)
                        continue;
                    
                    // Items stay hidden until HarmDamage calls MakeBossDropItem at death.
                    itemInstance.Show(false);
                    unitControlManagerInstance.AddToBossDropItem(itemInstance);
                }
            }
        }
    }
    #endregion
    
    #region Functions
    
    #region BossSkill

    #endregion

    #region battleship Attack

    public void SetBossMainAtkAnim(bool act = false)
    {
        if (bossWeaponInfo == null)
            return;

        if (bossWeaponInfo.Length <= 0)
            return;

        bool attack = false;

        // For each non-skill weapon with an animator bool name, the bool follows Equiped, or is
        // forced true when act is set. The deck sound plays once for every weapon that ends up
        // attacking, so two attacking weapons play it twice. The explosion sequences call this
        // after SetAttack(false), which drives the bools to false with no sound.
        for (int index = 0 ; index < bossWeaponInfo.Length ; ++index)
        {
            attack = false;
            if (bossWeaponInfo[index].animName == string.Empty)
                continue;

            if (bossWeaponInfo[index].weapon == null)
                continue;
            
            if (bossWeaponInfo[index].isSkill)
                continue;

            unitObject.SetBool(bossWeaponInfo[index].animName, bossWeaponInfo[index].weapon.Equiped);

            if (bossWeaponInfo[index].weapon.Equiped)
            {
                attack = true;
            }

            if (act)
            {
                unitObject.SetBool(bossWeaponInfo[index].animName, true);
                attack = true;
            }

            if (attack)
            {
                GameSceneManager.Instance.gameSound.PlayAudio("Battleship_Deck1",
                    false,
                    eSoundType.FX);
            }
        }
    }

    #endregion

    #region Public
    public void EnableAI(bool enable)
    {
    }

    public void Show(bool show)
    {
        // Hiding unequips the weapons, stops the parts firing and ends any run-away explosion
        // sequence. Showing re-runs Init with the stored GameInfo and re-pushes the state machine
        // values.
        gameObject.SetActive(show);
        if(!show)
        {
            SetAttack(false);
            bIsAtk = false;
        }
        else
        {
            Init(GetGameInfo);
            SetStateMachine();
        }

        if (this != null)
        {

            // Move follows visibility and UseSkill is cleared either way, so a shown boss starts
            // moving and a hidden one stops.
            bMove = show;
            bBuseSkill = false;

            stateMachine.SetBoolValue("Move".GetHashCode(), bMove);
            stateMachine.SetBoolValue("UseSkill".GetHashCode(), bBuseSkill);
        }

        // The boss HP bar shows with the boss, and the current face shows only while the boss is
        // hidden.
        unitControlManagerInstance.ShowBossUI(show, GetGameInfo.life);
        unitControlManagerInstance.SetBossHP(GetGameInfo.life);

        unitControlManagerInstance.ShowCurrentFace(!show);
    }

    public void SetAttack(bool fire)
    {
        if(bossWeaponInfo != null)
        {
            for(int index = 0;index < bossWeaponInfo.Length;index++)
            {
                if (bossWeaponInfo[index].weapon == null)
                    continue;

                // Applies to every weapon, skill weapons included, unlike ControlMainWeapon.
                bossWeaponInfo[index].weapon.Equiped = fire;
            }
        }

        if (enemyPart != null)
        {
            for (int index = 0 ; index < enemyPart.Length ; ++index)
            {
                if (enemyPart[index].enemy == null)
                    continue;
                
                // Parts are switched by enabling their state machine directly. ControlPartsWeapon
                // instead uses EnableAI for the parts it lists.
                enemyPart[index].enemy.stateMachine.enabled = fire;
                enemyPart[index].enemy.SetFire(fire);
            }
        }
    }

    public void ControlMainWeapon(int[] index, bool fire, bool allStop = false)
    {
        if (bossWeaponInfo == null)
            return;

        // A boss that is not moving, is in an act change or has no life left always forces a full
        // stop, and a fire request becomes a stop for the listed weapons too.
        if (!bMove || bChange || GetGameInfo.life <= 0)
        {
            allStop = true;
            fire = false;
        }

        if (allStop)
        {
            for (int i = 0 ; i < bossWeaponInfo.Length ; ++i)
            {
                if (bossWeaponInfo[i].weapon == null)
                    continue;

                if (bossWeaponInfo[i].isSkill)
                    continue;

                bossWeaponInfo[i].weapon.Equiped = false;
            }
        }

        // For example, index {0, 2} with fire true equips weapons 0 and 2 and leaves the rest as
        // they were. Indices past the array, entries without a weapon and skill weapons are
        // skipped.
        for (int itemp = 0 ; itemp < index.Length ; ++itemp)
        {
            if (index[itemp] >= bossWeaponInfo.Length)
                continue;

            if (bossWeaponInfo[index[itemp]].weapon == null)
                continue;

            if (bossWeaponInfo[index[itemp]].isSkill)
                continue;

            bossWeaponInfo[index[itemp]].weapon.Equiped = fire;
        }
    }

    public void ControlPartsWeapon(int[] index, bool fire, bool allStop = false)
    {
        if (enemyPart == null)
            return;

        if (!bMove || bChange || GetGameInfo.life <= 0f)
        {
            allStop = true;
            fire = false;
        }

        // A full stop disables every part's state machine and firing. The listed parts are then
        // switched through EnableAI and SetFire.
        if (allStop)
        {
            for (int i = 0 ; i < enemyPart.Length ; ++i)
            {
                if (enemyPart[i].enemy == null)
                    continue;

                enemyPart[i].enemy.stateMachine.enabled = false;
                enemyPart[i].enemy.SetFire(false);
            }
        }

        for (int itemp = 0 ; itemp < index.Length ; ++itemp)
        {
            if (index[itemp] >= enemyPart.Length)
                continue;

            if (enemyPart[index[itemp]].enemy == null)
                continue;

            enemyPart[index[itemp]].enemy.EnableAI(fire);
            enemyPart[index[itemp]].enemy.SetFire(fire);
        }
    }

    public void InitAiCondition()
    {
        if (aiCondition == null)
            return;

        // Zeroes every counter and pushes each zero, so the AI sees the reset.
        for (int index = 0 ; index < aiCondition.Length ; ++index)
        {
            aiCondition[index] = 0;
            string key = "aiCondition" + index.ToString();
            stateMachine.SetIntValue(key.GetHashCode(), aiCondition[index]);
        }
    }

    public void SetAiCondition(int index)
    {
        if (aiCondition == null)
            return;

        if (index >= aiCondition.Length)
            return;

        // For example, aiCondition[1] at 2 becomes 3 and is stored under the hash of
        // "aiCondition1". Indices past the array are ignored.
        aiCondition[index]++;

        string key = "aiCondition" + index.ToString();
        stateMachine.SetIntValue(key.GetHashCode(), aiCondition[index]);
    }

    public void SetPathMovePause(float time)
    {
        // Pauses path movement for time seconds. PathMovePauseControl ends the pause.
        bPathMovePause = true;
        pathMovePauseTimer = time;
        bUsePathMovePauseTimer = true;
    }

    void PathMovePauseControl()
    {
        if (!bUsePathMovePauseTimer)
            return;

        // The countdown runs only while the boss may move, so a stopped boss keeps its remaining
        // pause time.
        if (!bMove)
            return;

        pathMovePauseTimer -= GameTimer.smoothDeltaTime;

        // The pause lifts only once the timer is spent and no skill is running. During a skill it
        // holds even after the time is up.
        if (pathMovePauseTimer <= 0 && bBuseSkill == false)
        {
            bPathMovePause = false;
            bUsePathMovePauseTimer = false;
        }
    }

    /// <summary>
    /// Life is pushed to the boss HP bar after base.HarmDamage applies the hit. The death branch
    /// runs on every hit that lands while life is at or below zero, as long as the object is still
    /// active.
    /// </summary>
    public override void HarmDamage(int nDamage)
    {
        // Hits on an inactive boss, or while there is no unit control manager, change nothing.
        if (!gameObject.activeSelf ||
            unitControlManagerInstance == null)
            return;

        // The hit colour is applied before the damage, so it shows even on the killing hit.
        SetHitEffectColor();

        base.HarmDamage(nDamage);

        unitControlManagerInstance.SetBossHP(GetGameInfo.life);

        if(GetGameInfo.life <= 0)
        {
            // On death, the main character becomes unbeatable by skills and the drop items are
            // released at itemDropPosObj or the boss position. Then weapons and parts stop,
            // colliders switch off and Move is lowered in the state machine.
            if (unitControlManagerInstance.MainCharacter != null)
            {
                unitControlManagerInstance.MainCharacter.UnbeatableBySkill = true;
            }

            Vector3 pos = transform.position;

            if (itemDropPosObj != null)
                pos = itemDropPosObj.transform.position;

            unitControlManagerInstance.MakeBossDropItem(pos);

            SetAttack(false);
            SetColliderEnable(false);

            bMove = false;
            stateMachine.SetBoolValue("Move".GetHashCode(), bMove);

            // The pause timer is armed with a large value while Move is false, so
            // PathMovePauseControl does not count it down.
            bUsePathMovePauseTimer = true;
            pathMovePauseTimer = 1000;

            // With a die animation, the Die bool is set on both the state machine and the
            // animator, and ExplosionEffect_DieAfterDieAni takes over. Without one, bDie starts
            // ExplosionEffect_Die.
            if(hasDieAni)
            {
                if(unitObject != null)
                {
                    bDieAni = true;
                    stateMachine.SetBoolValue("Die".GetHashCode(), bDieAni);
                    unitObject.SetBool("Die", true);
                }
            }
            else
            {
                bDie = true;
            }

            if (enemyPart != null)
            {
                for (int i = 0 ; i < enemyPart.Length ; ++i)
                {
                    // Parts that are still alive and have a life bar are forced to die with the
                    // boss. Dead parts, and parts without lifeUI, are left alone.
                    if (enemyPart[i].enemy == null ||
                        enemyPart[i].enemy.GetGameInfo.life <= 0)
                        continue;

                    if (enemyPart[i].enemy.lifeUI == null)
                        continue;

                    enemyPart[i].enemy.ForceDie();
                }
            }
        }
    }

    #region Call Skill

    public void CallUseSkill()
    {
        if (skillIndex == null || skillIndex.Length <= 0)
            return;

        // UseSkill is raised before the index check and stays raised until UseSkillend, even when
        // the index read from the state machine is out of range and no skill starts.
        bBuseSkill = true;
        stateMachine.SetBoolValue("UseSkill".GetHashCode(), bBuseSkill);

        int index = stateMachine.GetIntValue("skillIndex".GetHashCode());
        if (index < 0 || index >= skillIndex.Length)
            return;

        // The table key, not the array position, is remembered for the stun check in the trigger
        // callbacks.
        UseSkillImmediate(skillIndex[index]);
        m_nSkillTableIndex = skillIndex[index];
    }

    public void UseSkillend()
    {
        // Movement resumes only if the boss is still alive, so a skill that ends after death does
        // not restart it.
        if(GetGameInfo.life > 0)
            bMove = true;

        bBuseSkill = false;

        stateMachine.SetBoolValue("Move".GetHashCode(), bMove);
        stateMachine.SetBoolValue("UseSkill".GetHashCode(), bBuseSkill);
    }

    #endregion

    public void SetColliderEnable(bool enable)
    {
        if (collisionCollider != null)
        {
            for (int index = 0 ; index < collisionCollider.Length ; ++index)
            {
                if (collisionCollider[index] == null)
                    continue;

                collisionCollider[index].enabled = enable;
            }
        }

        if (enemyPart != null)
        {
            for (int index = 0 ; index < enemyPart.Length ; ++index)
            {
                if (enemyPart[index].enemy == null)
                    continue;

                // Part colliders are switched together with the boss's own, so on death the parts
                // stop receiving trigger contacts too.
                if (enemyPart[index].enemy.collider2DList != null)
                {
                    for (int i = 0 ; i < enemyPart[index].enemy.collider2DList.Length ; ++i)
                        enemyPart[index].enemy.collider2DList[i].enabled = enable;
                }
            }
        }
    }

    public void SetGoalActChange()
    {
        if (actChangeGoalCount.Length <= 0)
            return;

        // Each call lowers only the first counter still above zero. With {2, 1}: the first call
        // gives {1, 1}, the second gives {0, 1} and starts act change 0, and the third gives {0,
        // 0} and starts act change 1.
        for (int index = 0 ; index < actChangeGoalCount.Length ; ++index)
        {
            if (actChangeGoalCount[index] <= 0)
                continue;

            actChangeGoalCount[index]--;

            if (actChangeGoalCount[index] <= 0)
            {
                if (unitControlManagerInstance != null && unitControlManagerInstance.MainCharacter != null)
                {
                    // Both the boss and the main character stop attacking during the act change.
                    // ActChangeEnd re-enables only the main character.
                    unitControlManagerInstance.MainCharacter.SetAttack(false);
                }
                
                SetAttack(false);

                bChange = true;
                stateMachine.SetBoolValue("ActChange".GetHashCode(), bChange);

                if (actChangeEffectObj != null)
                {
                    if (index < actChangeEffectObj.Length && actChangeEffectObj[index] != null)
                    {
                        // When this act has an effect object, the run-away explosion sequence
                        // starts around it.
                        bIsAtk = true;
                        eff = actChangeEffectObj[index];
                    }
                }
            }

            return;
        }
    }

    public void ActChangeEnd()
    {
        if (unitControlManagerInstance != null && unitControlManagerInstance.MainCharacter != null)
        {
            // Called through the ActChangeEnd delegate registered in SetStateMachine. The boss's
            // own weapons stay unequipped until something equips them again.
            unitControlManagerInstance.MainCharacter.SetAttack(true);
        }

        bChange = false;
        stateMachine.SetBoolValue("ActChange".GetHashCode(), bChange);
    }

    public void CallDestroy()
    {
        // Reached through the CallDestroy delegate, which SetStateMachine registers only when act
        // counters exist.
        ForceDie();
    }

    public override void ForceDie ()
    {
        // Projectiles still parented under weapon slots are detached, so they are not deactivated
        // or moved along with the boss's hierarchy.
        for (int index = 0 ; index < bossWeaponInfo.Length ; ++index)
        {
            if (bossWeaponInfo[index].weapon == null)
                continue;

            for (int slotIndex = 0 ; slotIndex < bossWeaponInfo[index].weapon.projectileSlotData.Length ; ++slotIndex)
            {
                if (bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].slot == null)
                    continue;

                if(bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].slot.childCount <= 0)
                    continue;

                while (bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].slot.childCount > 0)
                    bossWeaponInfo[index].weapon.projectileSlotData[slotIndex].slot.GetChild(0).parent = null;
            }
        }

        bIsAtk = false;

        if (skillCollisionCollider != null)
            skillCollisionCollider.enabled = false;
        
        // Rewards are read at level - 1. Exp goes to the in-game data; score goes to the unit
        // control manager and to the current stage node's phase score.
        dataManagerInstance.GetInGameData.gainExp += mBossInfo.GainExp[GetGameInfo.level - 1];

        unitControlManagerInstance.SetScore(mBossInfo.GainScore[GetGameInfo.level - 1]); // 스코어를 올려야 함

		StageManager.Instance.CurrentGroup.CurrentNode.PhaseScore += mBossInfo.GainScore[GetGameInfo.level - 1];

        unitControlManagerInstance.ShowCurrentFace(true);

        Vector3 pos = new Vector3(240, 400, 50);
        hfEffectManagerInstance.PlayEffect("FX_Blink",
                                        true,
                                        null,
                                        pos,
                                        Vector3.zero,
                                        Vector3.one);
        // BossBomb plays at dieEffectObj's position when that is set, and at the boss position
        // otherwise. FX_Blink above plays at a fixed position with no parent.
        pos = transform.position;
        if (dieEffectObj != null)
            pos = dieEffectObj.transform.position;

        unitControlManagerInstance.ShowBossUI(false, 0f);

        hfEffectManagerInstance.PlayEffect("BossBomb",
                                        true,
                                        null,
                                        pos,
                                        Vector3.zero,
                                        Vector3.one);

        gameSceneManagerInstance.gameSound.PlayAudio("Die_BossBigExp",
                                                    false,
                                                    eSoundType.FX);

        // Parts are released and their references cleared, so the next MakeParts creates new ones.
        // Parts without a slot are skipped and keep their reference.
        for (int index = 0 ; index < enemyPart.Length ; ++index)
        {
            if (enemyPart[index].slot == null)
                continue;

            if (enemyPart[index].enemy == null)
                continue;

            enemyPart[index].enemy.Release();
            enemyPart[index].enemy = null;
        }
        ReturnHitEffectColor();
        // Runs after the parts are gone, to stop their destroy effects and hide their damage
        // objects.
        ReleaseParts();

        base.ForceDie();
    }

    public void EnemyPartsRelease(int index)
    {
        if (enemyPart.Length <= 0)
            return;

        if (enemyPart.Length <= index)
            return;

        if (enemyPart[index].enemy == null)
            return;

        // Only drops the reference; the part itself is not released here. The next MakeParts
        // creates a replacement.
        enemyPart[index].enemy = null;
    }

    public override void Release()
    {
        // The base release runs first, then the parts are released and the booster effects
        // stopped. boosterEffect is cleared, so a second Release skips the stop loop.
        base.Release();

        if(enemyPart != null)
        {
            for(int index = 0;index < enemyPart.Length;index++)
            {
                if(enemyPart[index].enemy == null)
                    continue;

                enemyPart[index].enemy.Release();
                enemyPart[index].enemy = null;
            }
        }
        
        if (boosterEffect != null)
        {
            for (int index = 0 ; index < boosterEffect.Length ; ++index)
            {
                hfEffectManagerInstance.StopEffect(boosterEffect[index]);
            }
        }
        boosterEffect = null;
    }
    #endregion
    #region Trigger
    /// <summary>
    /// Projectiles on the player-attack layer are ignored; only the player's body takes contact
    /// damage. The skill collider deals skill damage, and skill state WILDBEETLE_04 also stuns the
    /// player for Arg2[0] seconds. Body contact deals attack power once, however many colliders are
    /// enabled.
    /// </summary>
    void OnTriggerEnter2D (Collider2D other)
    {
        if (!gameObject.activeSelf)
            return;

        if (other == null) return;

        if (other.gameObject.layer == (int)eLayerType.LAYER_PLAYER_ATTACK)
            return;

        if (!other.gameObject.activeSelf)
            return;

        // The skill branch does not return, so one contact can deal both skill damage and body
        // damage. Neither applies while the main character has ActSkill set.
        if (skillCollisionCollider != null &&
            skillCollisionCollider.enabled &&
            other.gameObject.layer == (int)eLayerType.LAYER_PLAYER &&
            unitControlManagerInstance != null &&
            unitControlManagerInstance.MainCharacter != null &&
            unitControlManagerInstance.MainCharacter.gameObject.activeSelf &&
            !unitControlManagerInstance.MainCharacter.ActSkill)
        {
            unitControlManagerInstance.MainCharacter.HarmDamage(SkillActDamage);
            // The skill is looked up by the key CallUseSkill stored last.
            if (unitControlManagerInstance.GetSkill(m_nSkillTableIndex).SkillState == (int)eSKILL.WILDBEETLE_04)
            {
                unitControlManagerInstance.MainCharacter.SetUnitState(eUnitState.STUN, unitControlManagerInstance.GetSkill(m_nSkillTableIndex).Arg2[0]);
                unitControlManagerInstance.MainCharacter.SetStun(true);

                gameSound.PlayOneShotAudio("WBeetle_Attack_HornBody_Hit", eSoundType.FX);
            }
        }

        if (collisionCollider != null)
        {
            for (int i = 0 ; i < collisionCollider.Length ; ++i)
            {
                if (collisionCollider[i] == null)
                    continue;

                if (!collisionCollider[i].enabled)
                    continue;

                if (other.gameObject.layer == (int)eLayerType.LAYER_PLAYER &&
                    unitControlManagerInstance != null &&
                    unitControlManagerInstance.MainCharacter != null &&
                    unitControlManagerInstance.MainCharacter.gameObject.activeSelf &&
                    !unitControlManagerInstance.MainCharacter.ActSkill)
                {
                    unitControlManagerInstance.MainCharacter.HarmDamage((int)GetGameInfo.attackPower);

                    return;
                }
            }
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Applies the same rules as OnTriggerEnter2D on every physics step the player stays
        // inside, so skill and contact damage land again each step.
        if (!gameObject.activeSelf)
            return;

        if (other == null) return;

        if (!other.gameObject.activeSelf)
            return;

        if (other.gameObject.layer == (int)eLayerType.LAYER_PLAYER_ATTACK)
            return;

        if (skillCollisionCollider != null &&
            skillCollisionCollider.enabled &&
            other.gameObject.layer == (int)eLayerType.LAYER_PLAYER &&
            unitControlManagerInstance != null &&
            unitControlManagerInstance.MainCharacter != null &&
            unitControlManagerInstance.MainCharacter.gameObject.activeSelf &&
            !unitControlManagerInstance.MainCharacter.ActSkill)
        {
            unitControlManagerInstance.MainCharacter.HarmDamage(SkillActDamage);
            if (unitControlManagerInstance.GetSkill(m_nSkillTableIndex).SkillState == (int)eSKILL.WILDBEETLE_04)
            {
                unitControlManagerInstance.MainCharacter.SetUnitState(eUnitState.STUN, unitControlManagerInstance.GetSkill(m_nSkillTableIndex).Arg2[0]);
                unitControlManagerInstance.MainCharacter.SetStun(true);

                gameSound.PlayOneShotAudio("WBeetle_Attack_HornBody_Hit", eSoundType.FX);
            }
        }

        if (collisionCollider != null)
        {
            for (int i = 0 ; i < collisionCollider.Length ; ++i)
            {
                if (collisionCollider[i] == null)
                    continue;

                if (!collisionCollider[i].enabled)
                    continue;

                if (other.gameObject.layer == (int)eLayerType.LAYER_PLAYER &&
                    unitControlManagerInstance != null &&
                    unitControlManagerInstance.MainCharacter != null &&
                    unitControlManagerInstance.MainCharacter.gameObject.activeSelf &&
                    !unitControlManagerInstance.MainCharacter.ActSkill)
                {
                    unitControlManagerInstance.MainCharacter.HarmDamage((int)GetGameInfo.attackPower);

                    return;
                }
            }
        }
    }
    #endregion

    void ExplosionEffect_DieAfterDieAni()
    {
        if (!bDieAni)
            return;

        if (!bSpecialDieOk)
        {
            gameSound.PlayOneShotAudio("Boss_Kill", eSoundType.FX);
            bSpecialDieOk = true;
        }

        SetBossMainAtkAnim();

        // This sequence spawns one explosion per frame, with no interval, until dieTimer reaches
        // dieAniTime, then calls ForceDie.
        dieTimer += GameTimer.smoothDeltaTime;
            
        dieRndname = "Explosion";

        // Integer Random.Range(0, 4) returns 0 to 3, so each of the four explosion names has an
        // equal chance; 0 keeps "Explosion".
        int rnd = Random.Range(0, 4);
        if (rnd == 1)
            dieRndname = "Explosion02";
        else if (rnd == 2)
            dieRndname = "Explosion03";
        else if (rnd == 3)
            dieRndname = "Explosion04";

        if (dieEffectObj != null)
        {
            dieRndpos = dieEffectObj.transform.position;
        }
        else
        {
            dieRndpos = transform.position;
        }

        // z is lowered by 200, and x and y are jittered. Integer Random.Range excludes its upper
        // bound, so x moves by -200 to 199 and y by -150 to 39.
        dieRndpos.z -= 200;
        dieRndpos.x += Random.Range(-200, 200);
        dieRndpos.y += Random.Range(-150, 40);
        dieRndS = new Vector3(1.5f, 1.5f, 1.5f);
        hfEffectManagerInstance.PlayEffect(dieRndname,
                                        true,
                                        null,
                                        dieRndpos,
                                        Vector3.zero,
                                        dieRndS);

        if (dieTimer >= dieAniTime)
        {
            bSpecialDieOk = false;
            bDieAni = false;
            dieTimer = 0;
            ForceDie();
        }
    }

    void ExplosionEffect_RunAway()
    {
        if (!bIsAtk)
            return;

        if (!bSpecialDieOk)
        {
            gameSound.PlayOneShotAudio("Boss_Kill", eSoundType.FX);
            bSpecialDieOk = true;
        }

        SetBossMainAtkAnim();

        runawayAtkTime += GameTimer.smoothDeltaTime;
        // One tick every creteEffTimer seconds, which is 0.1 s after InitData.
        if (runawayAtkTime >= creteEffTimer)
        {
            dieRndname = "Explosion";

            int rnd = Random.Range(0, 4);
            if (rnd == 1)
                dieRndname = "Explosion02";
            else if (rnd == 2)
                dieRndname = "Explosion03";
            else if (rnd == 3)
                dieRndname = "Explosion04";

            if (dieEffectObj != null)
            {
                if (eff != null)
                    dieRndpos = eff.transform.position;
                else
                    dieRndpos = dieEffectObj.transform.position;
                
                // dieRndpos is not reset inside this loop, so the four offsets build on each other
                // and the effects spread out in a random walk from the start point.
                for (int i = 0 ; i < 4 ; ++i)
                {
                    dieRndpos.x += Random.Range(-150, 150);
                    dieRndpos.y += Random.Range(-100, 100);
                    dieRndpos.z -= 30;
                    dieRndS = Vector3.one;
                    hfEffectManagerInstance.PlayEffect(dieRndname,
                                                    true,
                                                    null,
                                                    dieRndpos,
                                                    Vector3.zero,
                                                    dieRndS);
                }
            }
            else
            {
                dieRndpos = transform.position;
                dieRndpos.x += Random.Range(-100, 100);
                dieRndpos.y += Random.Range(-50, 85);
                dieRndpos.z -= 200;
                dieRndS = new Vector3(1.5f, 1.5f, 1.5f);
                hfEffectManagerInstance.PlayEffect(dieRndname,
                                                true,
                                                null,
                                                dieRndpos,
                                                Vector3.zero,
                                                dieRndS);
            }

            runawayDieEffectMakeCount++;
            runawayAtkTime = 0f;
            // With dieEffectObj the sequence lasts 50 ticks, about five seconds at 0.1 s, and
            // otherwise 30 ticks. Reaching the limit clears bIsAtk and ends the sequence without
            // killing the boss.
            if (dieEffectObj != null)
            {
                if (runawayDieEffectMakeCount >= 50)
                {
                    bSpecialDieOk = false;
                    bIsAtk = false;
                    runawayDieEffectMakeCount = 0;
                }
            }
            else
            {
                if (runawayDieEffectMakeCount >= 30)
                {
                    bSpecialDieOk = false;
                    bIsAtk = false;
                    runawayDieEffectMakeCount = 0;
                }
            }
        }
    }

    void ExplosionEffect_Die()
    {
        if (!bDie)
            return;

        if (!bSpecialDieOk)
        {
            gameSound.PlayOneShotAudio("Boss_Kill", eSoundType.FX);
            bSpecialDieOk = true;
        }

        // Hides the boss HP bar for the whole countdown.
        if (unitControlManagerInstance.bossUI != null)
            unitControlManagerInstance.bossUI.gameObject.SetActive(false);

        SetBossMainAtkAnim();

        dieEffectMakeTimer += GameTimer.smoothDeltaTime;

        if (dieEffectMakeTimer >= creteEffTimer)
        {
            dieRndname = "Explosion";

            int rnd = Random.Range(0, 4);
            if (rnd == 1)
                dieRndname = "Explosion02";
            else if (rnd == 2)
                dieRndname = "Explosion03";
            else if (rnd == 3)
                dieRndname = "Explosion04";

            if (dieEffectObj != null)
            {
                // Three effects per tick, each offset afresh from dieEffectObj by -150 to 149 on x
                // and y.
                for(int i = 0;i < 3;i++)
                {
                    dieRndpos = dieEffectObj.transform.position;
                    dieRndpos.x += Random.Range(-150, 150);
                    dieRndpos.y += Random.Range(-150, 150);
                    dieRndpos.z -= 30;
                    dieRndS = Vector3.one;
                    hfEffectManagerInstance.PlayEffect(dieRndname,
                                                    true,
                                                    null,
                                                    dieRndpos,
                                                    Vector3.zero,
                                                    dieRndS);
                }
                
            }
            else
            {
                dieRndpos = transform.position;
                dieRndpos.x += Random.Range(-100, 100);
                dieRndpos.y += Random.Range(-50, 85);
                dieRndpos.z -= 200;
                dieRndS = new Vector3(1.5f, 1.5f, 1.5f);
                hfEffectManagerInstance.PlayEffect(dieRndname,
                                                true,
                                                null,
                                                dieRndpos,
                                                Vector3.zero,
                                                dieRndS);
            }

            dieEffectCount++;
            dieEffectMakeTimer = 0;

            // After DieEffectCount ticks, the death flags are reset and ForceDie pays the rewards
            // and releases the boss. For example, 50 ticks at 0.1 s is about five seconds, and 150
            // effects when dieEffectObj is set.
            if (dieEffectCount >= DieEffectCount)
            {
                bDie = false;
                dieTimer = 0;
                bDieAni = false;

                dieEffectCount = 0;

                ForceDie();
            }
        }
    }

    void ShowExplosionEffect()
    {
        // Each sequence checks its own flag, so more than one can run in the same frame, for
        // example a run-away sequence still finishing when death begins.
        ExplosionEffect_DieAfterDieAni();
        ExplosionEffect_RunAway();
        ExplosionEffect_Die();
    }
    #endregion
    void Update()
    {
        // PrevUpdate and PostUpdate run every frame before the appear-stop timer is checked.
        PrevUpdate();
        PostUpdate();

        if (bBossAppearAtkStop)
        {
            checkTime += GameTimer.smoothDeltaTime;

            // With the default 3.5 s, the main character regains its attack 3.5 s after the flag
            // is set, and the timer then resets for the next use.
            if (checkTime >= bossAppearAtkStopTime)
            {
                if (unitControlManagerInstance != null && unitControlManagerInstance.MainCharacter != null)
                {
                    unitControlManagerInstance.MainCharacter.SetAttack(true);
                }

                bBossAppearAtkStop = false;
                checkTime = 0f;
            }
        }
    }
    void LateUpdate()
    {
        // The skill state update runs before the active check. The explosions, the hit effect and
        // the pause countdown run only while the boss is active.
        LateUpdateSkillFSM();

        if (!gameObject.activeSelf)
            return;

        ShowExplosionEffect();

        if (GetHitEffect != null)
            GetHitEffect.LateUpdate();

        PathMovePauseControl();
    }
}
