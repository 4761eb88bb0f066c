/*
 * Runs one enemy unit from a data-table row. Create reads the row's per-level lists to set life,
 * attack power and attack speed, builds a weapon under mainWeaponSlot, loads its projectile
 * resources, applies the spawn skill and boosters, and leaves the unit hidden with firing off.
 * ReUse rebuilds the same stats from the stored row for a pooled instance and refills the
 * drop-item queue. HarmDamage updates the life bar and hit colour, and it calls ForceDie once life
 * reaches zero. ForceDie pays out experience and score, plays the explosion, drops items and
 * raises onEnemyDie. Update drives the body-rush delay, the attack animation, and the hit-move and
 * hit-effect timers, while the trigger callbacks deal contact damage to the main character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy : BaseUnit
{
	/// <summary>
	/// Data row for this enemy; its per-level lists (Life, AttackPower, ShotCount, GainExp and
	/// others) are read at index level - 1.
	/// </summary>
	private DataTable.ST_ENEMY enemyInfo = null;
	private Weapon weapon = null;
    /// <summary>
    /// Raised at the very end of ForceDie with partIndex, after base.ForceDie has run.
    /// </summary>
    public delegate void OnEnemyDie(int partsIndex);
    public OnEnemyDie onEnemyDie;

    public Transform mainWeaponSlot = null;
    public Transform[] boosterSlot = null;

    public string explosionEffect;
    public EnemyLifeUI lifeUI = null;
    public string attackAniName;
    public Collider2D[] collider2DList = null;

    private int myIndex = -1;
    private string boosterName = "EnemyBooster";
	
	/// <summary>
	/// Counts up in Stun until it passes UnitState.arg[0].
	/// </summary>
	private float stunCheckTime = 0f;
	private float bombSmokeTime = 0f;
	private float hitMoveCheckTime = 0f;
	private float showHitEffectCheckTime = 0f;

    private int maxLife = 0;
    /// <summary>
    /// Set by Show and ShowParts; ActSkillTimer does nothing while it is false.
    /// </summary>
    private bool isShow = false;
    /// <summary>
    /// Filled by PreMakeDropItem during ReUse, drained by MakeDropItem on death, and cleared and
    /// set to null by Release.
    /// </summary>
    private Queue<Item> dropItemQueue = new Queue<Item>();

    private DataTable.ST_SKILL skill = null;

	private bool hitMove = false;
	private bool showHitEffect = false;
    private int partIndex = 0;
	private Effect boosterEffect = null;
    private Effect shieldEffect = null;

    /// <summary>
    /// Property captured after Create's Init; ReUse restores property from it right after its own
    /// Init.
    /// </summary>
    private eUnitProperty originProperty;

    #region 프로퍼티

    public DataTable.ST_ENEMY EnemyInfo
    {
        get { return enemyInfo; }
        set { enemyInfo = value; }
    }

    public int Myindex
    {
        get { return myIndex; }
        set { myIndex = value; }
    }
    public Weapon GetWeapon
    {
        get { return weapon; }
        set { weapon = value; }
    }

    public DataTable.ST_SKILL Skill
    {
        get { return skill; }
        set { skill = value; }
    }

	public bool HitMove
	{
		get {return hitMove;}
		set {hitMove = value;}
	}
	
	public bool ShowHitEffect
	{
		get {return showHitEffect;}
		set {showHitEffect = value;}
	}
	
	public int PartIndex
	{
		get {return partIndex;}
		set {partIndex = value;}
	}

    #endregion

	private Vector2 mousePos;

    private Vector2 bodyRushVec = new Vector2();
    private int collisionDamage = 0;

    private Character mainCharacter = null;
    private Character subCharacter = null;

    /// <summary>
    /// Shared reset for Create and ReUse: clears the hit-move, hit-effect and skill timers and
    /// caches both characters from UnitControlManager.
    /// </summary>
    private void InitData()
    {
        InitInstance();

        hitMove = false;
        hitMoveCheckTime = 0f;

        showHitEffect = false;
        showHitEffectCheckTime = 0f;

        skillActTimer = 0f;

        mainCharacter = UnitControlManager.Instance.MainCharacter;
        subCharacter = UnitControlManager.Instance.SubCharacter;
    }

    /// <summary>
    /// Sets up a new enemy; level 1 reads entry 0 of every per-level list, and unitType decides how
    /// life is scaled.
    /// </summary>
    public void Create(DataTable.ST_ENEMY createData, eUnitType type, int createIndex, int level = 1)
    {
        InitData();

        myIndex = createIndex;

        enemyInfo = createData;
        unitType = type;

        // Stays 0 when the Life list is null or shorter than level.
        maxLife = 0;

        if (unitType == eUnitType.ENEMY)
        {
            if (enemyInfo.Life != null)
            {
                if (enemyInfo.Life.Count > level - 1)
                    maxLife = (int)(enemyInfo.Life[level - 1] + (stageManagerInstance.StageCount * 0.05f * enemyInfo.Life[level - 1]));
            }
        }
        else if (unitType == eUnitType.ENEMY_PART || unitType == eUnitType.ENEMY_SUMMON)
        {
            if (enemyInfo.Life != null)
            {
                if (enemyInfo.Life.Count > level - 1)
                    maxLife = enemyInfo.Life[level - 1];
            }
        }

        GameInfo objGameInfo = new GameInfo();
        objGameInfo.level = level;
        objGameInfo.life = maxLife;

        if (enemyInfo.AttackPower != null)
        {
            if (enemyInfo.AttackPower.Count > level - 1)
                objGameInfo.attackPower = enemyInfo.AttackPower[level - 1];
        }

        if (enemyInfo.AttackSpeed != null)
        {
            if (enemyInfo.AttackSpeed.Count > level - 1)
                objGameInfo.attackSpeed = enemyInfo.AttackSpeed[level - 1];
        }

        // Init must come first, because MakeWeapon and ResetWeapon read GetGameInfo.level and
        // attackSpeed.
        Init(objGameInfo);

        // The weapon has to exist before PreCreateProjectile, which walks its projectileSlotData.
        MakeWeapon();
        PreCreateProjectile();
        SetSkill();

        MakeBooster(boosterName);
        ShowBooster(false);

        // The enemy starts inactive, with its collider disabled and the weapon not firing, until
        // Show(true) is called.
        Show(false);
        SetFire(false);

        stateMachine.SetBoolValue("HitMove".GetHashCode(), hitMove);

        originProperty = property;

        if(lifeUI != null)
        {
            lifeUI.Init(maxLife);
            lifeUI.SetHP(maxLife);
        }
    }

    public void ReUse(int level = 1)
    {   
        // Reactivates the pooled object before its state is rebuilt; unitType and enemyInfo keep
        // the values from Create.
        gameObject.SetActive(true);
        
        InitData();
        
        // Unlike Create, maxLife is not zeroed first, so a Life list that is too short keeps the
        // previous maxLife.
        if (unitType == eUnitType.ENEMY)
        {
            if (enemyInfo.Life != null)
            {
                if (enemyInfo.Life.Count > level - 1)
                    maxLife = (int)(enemyInfo.Life[level - 1] + (stageManagerInstance.StageCount * 0.05f * enemyInfo.Life[level - 1]));
            }
        }
        else if (unitType == eUnitType.ENEMY_PART || unitType == eUnitType.ENEMY_SUMMON)
        {
            if (enemyInfo.Life != null)
            {
                if (enemyInfo.Life.Count > level - 1)
                    maxLife = enemyInfo.Life[level - 1];
            }
        }

        GameInfo objGameInfo = new GameInfo();
        objGameInfo.level = level;
        objGameInfo.life = maxLife;

        if (enemyInfo.AttackPower != null)
        {
            if (enemyInfo.AttackPower.Count > level - 1)
                objGameInfo.attackPower = enemyInfo.AttackPower[level - 1];
        }

        if (enemyInfo.AttackSpeed != null)
        {
            if (enemyInfo.AttackSpeed.Count > level - 1)
                objGameInfo.attackSpeed = enemyInfo.AttackSpeed[level - 1];
        }

        Init(objGameInfo);
        // Restores the property captured at Create before the re-capture at the end of this
        // method.
        property = originProperty;

        // Reuses the existing weapon and only updates its level-dependent data, instead of
        // building a new one.
        ResetWeapon();
        SetSkill();

        // Drop items are prepared only on reuse, not in Create.
        PreMakeDropItem();

		ResetMaterial();
		
        stateMachine.SetBoolValue("HitMove".GetHashCode(), hitMove);

        Show(false);
        SetFire(false);

        originProperty = property;
        
        if(lifeUI != null)
        {
            lifeUI.Init(maxLife);
            lifeUI.SetHP(maxLife);
        }
    }

    /// <summary>
    /// Builds the weapon only when WeaponName is non-empty. SKIP shots take ShotCount and SkipTime
    /// for the level, CONTINUE zeroes both, and any other shot type keeps the WeaponData defaults.
    /// </summary>
    void MakeWeapon()
    {
        if (string.IsNullOrEmpty(enemyInfo.WeaponName) == false)
        {
            Weapon.WeaponData data = new Weapon.WeaponData();
            data.prefabName = enemyInfo.WeaponName;
            data.level = GetGameInfo.level;
            data.fireSpeed = GetGameInfo.attackSpeed;
            data.ownerUnit = this;

            data.shotType = (eWeaponShotType)enemyInfo.ShotType;
            if (data.shotType == eWeaponShotType.SKIP)
            {
                data.shotCount = enemyInfo.ShotCount[GetGameInfo.level - 1];
                data.skipTime = enemyInfo.SkipTime[GetGameInfo.level - 1];
            }
            else if (data.shotType == eWeaponShotType.CONTINUE)
            {
                data.shotCount = 0;
                data.skipTime = 0f;
            }

            weapon = unitManagerInstance.CreateWeapon(data);
            if (weapon != null)
            {
                // Parents the weapon at the slot origin, unequipped; SetFire later toggles
                // Equiped.
                weapon.gameObject.transform.parent = mainWeaponSlot;
                weapon.gameObject.transform.localPosition = Vector3.zero;
                weapon.Equiped = false;
                weapon.AttackAniName = attackAniName;
            }
        }
    }

    void ResetWeapon()
    {
        if (weapon == null) return;
        weapon.WeaponInfo.level = GetGameInfo.level;
        weapon.WeaponInfo.fireSpeed = GetGameInfo.attackSpeed;
        // The active slot count comes from the weapon's own per-level table at level - 1.
        weapon.SlotInfoCount = weapon.actSlotCount[GetGameInfo.level - 1];
        weapon.fireDelayTime = weapon.OrignFireDelayTime;

        if (weapon.WeaponInfo.shotType == eWeaponShotType.SKIP)
        {
            weapon.WeaponInfo.shotCount = enemyInfo.ShotCount[GetGameInfo.level - 1];
            weapon.WeaponInfo.skipTime = enemyInfo.SkipTime[GetGameInfo.level - 1];
        }
    }

    /// <summary>
    /// Frame-spread form of PreCreateProjectile: it yields once after each resource load, and
    /// LoadingStep is raised before the loop and lowered after it.
    /// </summary>
    public IEnumerator PreCreateProjectileCoroutine()
    {
        if (weapon != null)
        {
            if (unitManagerInstance != null)
            {
                if (gameSceneManagerInstance != null) gameSceneManagerInstance.LoadingStep += 1;

                for (int i = 0; i < weapon.projectileSlotData.Length; i++)
                {
                    for (int j = 0; j < weapon.projectileSlotData[i].projectilePrefabName.Length; j++)
                    {
                        // Prefabs already pooled, looked up by the hash of their name, are
                        // skipped.
                        if (unitManagerInstance.IsInProjectilePool(weapon.projectileSlotData[i].projectilePrefabName[j].GetHashCode()) != null)
                            continue;

                        Projectile.InitData data = new Projectile.InitData();
                        data.prefabName = weapon.projectileSlotData[i].projectilePrefabName[j];

                        if (data == null) continue;

                        unitManagerInstance.LoadProjectileResource(data.prefabName);
                        yield return 0;
                    }
                }
                if (gameSceneManagerInstance != null) gameSceneManagerInstance.LoadingStep -= 1;
            }
        }
    }

    /// <summary>
    /// Synchronous form used by Create; it loads every projectile prefab of every slot that is not
    /// yet in the pool.
    /// </summary>
    void PreCreateProjectile()
    {
        if (weapon == null) return;
        if (unitManagerInstance == null) return;

        for (int i = 0; i < weapon.projectileSlotData.Length; i++)
        {
            for (int j = 0; j < weapon.projectileSlotData[i].projectilePrefabName.Length; j++)
            {
                if (unitManagerInstance.IsInProjectilePool(weapon.projectileSlotData[i].projectilePrefabName[j].GetHashCode()) != null)
                    continue;

                Projectile.InitData data = new Projectile.InitData();
                data.prefabName = weapon.projectileSlotData[i].projectilePrefabName[j];

                if (data == null) continue;

                unitManagerInstance.LoadProjectileResource(data.prefabName);
            }
        }
    }

    /// <summary>
    /// Only a positive SkillIndex loads a skill; the row is passed to InitSkill before any
    /// immediate use.
    /// </summary>
    void SetSkill()
    {
        if (enemyInfo.SkillIndex > 0)
        {
            skill = dataManagerInstance.GetSkillTable(enemyInfo.SkillIndex);

            if (skill != null)
            {
                InitSkill(skill);

                // SkillType 0 fires the skill at spawn. For TRIGGER_BODYRUSH, RunTime becomes the delay
                // that ActSkillTimer waits before acting.
                if (skill.SkillType == 0)
                {
                    UseSkillImmediate((eSKILL)skill.SkillState, this);

                    if (skill.SkillState == (int) eSKILL.TRIGGER_BODYRUSH)
                        SkillActTime = (int)skill.RunTime;
                }
            }
        }
    }

    /// <summary>
    /// Plays the booster effect at every slot, but boosterEffect keeps only the last one created,
    /// and that is the one ForceDie and Release stop.
    /// </summary>
    void MakeBooster(string boosterName)
    {
        if (boosterSlot == null) return;

        for (int i = 0; i < boosterSlot.Length; i++)
        {
            boosterEffect = hfEffectManagerInstance.PlayEffect(boosterName, false, boosterSlot[i], boosterSlot[i].position, Vector3.zero, Vector3.one);
        }
    }

    /// <summary>
    /// Sets the Attack flag only while the object is active, the weapon is equipped and the table
    /// allows attack animation, so the value it passes is always true.
    /// </summary>
    void PlayAtkAni()
    {
        if (gameObject.activeSelf == false) return;
        if (unitObject == null || weapon == null) return;
        if (weapon.Equiped == false) return;
        if (enemyInfo.IsAtkAni == false) return;

        unitObject.SetBool("Attack", weapon.Equiped);
    }

    /// <summary>
    /// Builds hidden Item objects for the death drop. It returns early when the queue still holds
    /// items, so repeated reuse without a death does not stack duplicates.
    /// </summary>
    void PreMakeDropItem()
    {
        if(enemyInfo.Item.Count <= 0)
            return;

        if (dropItemQueue == null) dropItemQueue = new Queue<Item>();
        else if (dropItemQueue.Count > 0) return;

        dropItemQueue.Clear();
        for (int i = 0; i < enemyInfo.Item.Count; i++)
        {

            // Item ids with no table row, or items the manager fails to create, are skipped.
            DataTable.ST_ITEM data = dataManagerInstance.GetItemTable(enemyInfo.Item[i]);
            if (data != null)
            {
                Item tempObj = unitManagerInstance.CreateItem(data);

                if (tempObj == null) continue;

                tempObj.Show(false);
                dropItemQueue.Enqueue(tempObj);
            }
        }
    }

    /// <summary>
    /// Releases every queued item at the enemy's position with staggered delays: three items get
    /// 0.04, 0.07 and 0.10 seconds. This empties the queue for the next ReUse.
    /// </summary>
    void MakeDropItem()
    {
        if (dropItemQueue == null) return;
        if (dropItemQueue.Count <= 0) return;

        int count = dropItemQueue.Count;
        float waitTime = 0.01f;

        for (int i = 0; i < count; i++)
        {
            waitTime += 0.03f;
            Item dropItem = dropItemQueue.Dequeue();
            dropItem.ReUse(waitTime, this.transform.position);
        }
    }

    public void SetFire(bool fire)
    {
        if (weapon == null)
            return;

        weapon.Equiped = fire;
    }

    /// <summary>
    /// Toggles the collider, the active state, firing and isShow together.
    /// </summary>
    public void Show(bool show)
    {
        if (this.transform.collider2D != null)
            this.transform.collider2D.enabled = show;

        this.gameObject.SetActive(show);
        SetFire(show);

        isShow = show;
    }

    /// <summary>
    /// Same as Show but leaves the weapon's firing state untouched.
    /// </summary>
    public void ShowParts(bool show)
    {
        if (this.transform.collider2D != null)
            this.transform.collider2D.enabled = show;

        this.gameObject.SetActive(show);
        isShow = show;
    }

    public void EnableAI(bool enable)
    {
        stateMachine.enabled = enable;
    }

    public void SetEnableCollider(bool enable)
    {
        if (this.transform.collider2D == null)
            return;

        this.transform.collider2D.enabled = enable;
    }

    /// <summary>
    /// Swaps the weapon prefab while keeping its equipped state. The old weapon is released before
    /// the new one is requested, so a failed creation leaves weapon null, and AttackAniName is not
    /// copied over here.
    /// </summary>
    public void ChangeMainWeapon(string weaponName, float weaponSpeed)
    {
        if (weapon == null) return;

        bool isEquiped = weapon.Equiped;

        Weapon.WeaponData data = new Weapon.WeaponData();
        data.prefabName = weaponName;

        weapon.Release();

        data.level = GetGameInfo.level;
        data.fireSpeed = weaponSpeed;
        data.ownerUnit = this;

        data.shotType = (eWeaponShotType)enemyInfo.ShotType;
        if (data.shotType == eWeaponShotType.SKIP)
        {
            data.shotCount = enemyInfo.ShotCount[GetGameInfo.level - 1];
            data.skipTime = enemyInfo.SkipTime[GetGameInfo.level - 1];
        }
        else if (data.shotType == eWeaponShotType.CONTINUE)
        {
            data.shotCount = 0;
            data.skipTime = 0f;
        }

        weapon = unitManagerInstance.CreateWeapon(data);

        if (weapon == null)
            return;

        weapon.gameObject.transform.parent = mainWeaponSlot;
        weapon.gameObject.transform.localPosition = Vector3.zero;
        weapon.Equiped = isEquiped;
    }

    /// <summary>
    /// Returns true only when the object is active and unitObject exists; no animator value is
    /// changed.
    /// </summary>
    public bool ChangeCharacterMoveAnim(bool move)
    {
        if (gameObject.activeSelf == false)
            return false;

        if (unitObject == null)
            return false;

        return true;
    }

    public bool ChangeCharacterSkillAnim(bool actSkill)
    {
        if (gameObject.activeSelf == false)
            return false;

        if (unitObject == null)
            return false;

        unitObject.SetBool("ActSkill", actSkill);

        return true;
    }

    public void ShowBooster(bool show)
    {
        if (boosterSlot == null) return;

        for (int i = 0; i < boosterSlot.Length; i++)
        {
            boosterSlot[i].gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Damage is ignored once life is at or below 0, so ForceDie runs once per life. The life bar
    /// is revealed on the first hit.
    /// </summary>
    public override void HarmDamage(int nDamage)
    {
        if (GetGameInfo.life <= 0) return;

        base.HarmDamage(nDamage);

        if (lifeUI != null)
        {
            if (lifeUI.gameObject.activeSelf == false)
                lifeUI.Show(true);

            lifeUI.SetHP(GetGameInfo.life);
        }

        SetHitEffectColor();
        if (GetGameInfo.life <= 0)
        {
            ForceDie();
        }
    }

    /// <summary>
    /// Removes the buff first, then fires four projectiles from the enemy at 0, 90, 180 and 270
    /// degrees, each dealing the level's Arg1 damage. It stops early if the pool returns null.
    /// </summary>
    void BomberCross()
    {
        RemoveBuff(eSKILL.TRIGGER_BOMBER_CROSS);
        Projectile.InitData data = new Projectile.InitData();
        data.prefabName = skill.EffectName[0];
        data.moveSpeed = 1000f;
        data.owner = null;
        data.targetObj = null;
        for (int i = 0; i < 4; i++)
        {
            Projectile obj = unitManagerInstance.CreateProjectile(data, true, false);
            if (obj == null) return;
            obj.projectileCreateType = eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET;
            obj.OwnDamage = skill.Arg1[GetGameInfo.level - 1];
            obj.transform.rotation = Quaternion.identity;
            obj.transform.Rotate(0f, 0f, i * 90f, Space.Self);
            Vector3 temp = transform.position;
            temp.z = 1000f;
            obj.transform.position = temp;
            obj.SetChangeSpeedData(0.2f, 300f);
            obj.SetFire(true);
        }
    }

    /// <summary>
    /// Kept between calls: when the random roll is 0, the name from the previous explosion is
    /// reused, starting with "Explosion".
    /// </summary>
    string explosionType = "Explosion";
    int randIndex = 0;
    public void PlayExplosion()
    {  
        if (unitType == eUnitType.ENEMY)
        {
            randIndex = UnityEngine.Random.Range(0, 4);

            if (randIndex == 1)
                explosionType = "Explosion02";
            else if (randIndex == 2)
                explosionType = "Explosion03";
            else if (randIndex == 3)
                explosionType = "Explosion04";

            hfEffectManagerInstance.PlayEffect(explosionType, true, null, transform.position, Vector3.zero, Vector3.one);
            gameSceneManagerInstance.gameSound.PlayAudio("Die_Monster", false, eSoundType.FX);
        }
        else if (unitType == eUnitType.ENEMY_PART)
        {
            // A destroyed part tells the current boss to change its goal action and release that
            // part index.
            if (unitControlManagerInstance != null && unitControlManagerInstance.CurrentBoss != null)
            {
                unitControlManagerInstance.CurrentBoss.SetGoalActChange();
                unitControlManagerInstance.CurrentBoss.EnemyPartsRelease(partIndex);
            }

            hfEffectManagerInstance.PlayEffect("BigEnemyExp", true, null, transform.position, Vector3.zero, new Vector3(2f, 2f, 2f));
            gameSceneManagerInstance.gameSound.PlayAudio("Boss_Skill_Explosion", false, eSoundType.FX);
        }
        else if (unitType == eUnitType.ENEMY_SUMMON)
        {
            gameSceneManagerInstance.gameSound.PlayAudio("Die_Monster", false, eSoundType.FX);
        }
    }

    /// <summary>
    /// Death sequence: stop firing, detach projectiles, hide the life bar, explode, pay rewards,
    /// then run the base death and raise onEnemyDie.
    /// </summary>
    public override void ForceDie()
    {
        SetFire(false);
        
        if (weapon != null)
        {
            for (int i = 0; i < weapon.projectileSlotData.Length; i++)
            {
                if (weapon.projectileSlotData[i].slot == null) continue;
                if (weapon.projectileSlotData[i].slot.childCount <= 0) continue;
                // Each pass detaches child 0, which lowers childCount until the slot is empty.
                while (weapon.projectileSlotData[i].slot.childCount > 0)
                {
                    weapon.projectileSlotData[i].slot.GetChild(0).parent = null;
                }
            }
        }

        if (lifeUI != null)
        {
            lifeUI.Show(false);
        }

        PlayExplosion();

        // Experience and score are paid only when the GainExp or GainScore list has an entry for
        // the level; score goes both to the manager and to the current node's PhaseScore.
        if ((GetGameInfo.level - 1) < enemyInfo.GainExp.Count)
        {
            dataManagerInstance.GetInGameData.gainExp += enemyInfo.GainExp[GetGameInfo.level - 1];
        }

        if ((GetGameInfo.level - 1) < enemyInfo.GainScore.Count && unitControlManagerInstance != null)
        {
            unitControlManagerInstance.SetScore(enemyInfo.GainScore[GetGameInfo.level - 1]);
        }

        if ((GetGameInfo.level - 1) < enemyInfo.GainScore.Count)
        {
            stageManagerInstance.CurrentGroup.CurrentNode.PhaseScore += enemyInfo.GainScore[GetGameInfo.level - 1];
        }

        if (boosterEffect != null) hfEffectManagerInstance.StopEffect(boosterEffect);
        boosterEffect = null;

        if (BuffType.Contains(eSKILL.TRIGGER_BOMBER_CROSS))
        {
            BomberCross();
        }

        // Summons skip the queued item drop, but the current node's MakeDropItem still runs for
        // every unit type.
        if (unitType != eUnitType.ENEMY_SUMMON)
            MakeDropItem();

        ReturnHitEffectColor();

        stageManagerInstance.CurrentGroup.CurrentNode.MakeDropItem(transform.position);

        base.ForceDie();
        
        if (onEnemyDie != null) onEnemyDie(partIndex);
    }

    public override void Release()
    {
        base.Release();

        if (weapon != null)
            weapon.Release();

        if(dropItemQueue != null)
            dropItemQueue.Clear();
        // Set to null so PreMakeDropItem creates a fresh queue if this instance is reused.
        dropItemQueue = null;

        if (boosterEffect != null) hfEffectManagerInstance.StopEffect(boosterEffect);
        boosterEffect = null;
    }

    #region 스킬 관련

    /// <summary>
    /// Called per frame while stunned. Firing stays off until the elapsed time passes arg[0]
    /// seconds, then firing resumes and the unit state clears; only ENEMY and ENEMY_PART call
    /// SetStun(false).
    /// </summary>
    void Stun()
    {
        stunCheckTime += GameTimer.smoothDeltaTime;

        if (stunCheckTime > (float)(UnitState.arg[0]))
        {
            if (unitType == eUnitType.ENEMY || unitType == eUnitType.ENEMY_PART)
                SetStun(false);

            stunCheckTime = 0f;
            SetFire(true);
            ClearUnitState();
        }
        else
        {
            SetFire(false);
        }
    }

    #endregion
	
	
	
	// HitMove 체크 : 히트모션 처리 해주자.
    void CheckHitMove()
    {
		// Keeps the HitMove state-machine flag true for 0.5 seconds after a hit, then clears it;
		// parts never use hit motion.
		if(!hitMove || unitType == eUnitType.ENEMY_PART) return;

        hitMoveCheckTime += GameTimer.smoothDeltaTime;
		if(hitMoveCheckTime <= 0.5f)
		{
            stateMachine.SetBoolValue("HitMove".GetHashCode(), hitMove);
		}
		else
		{
			hitMove = false;
			hitMoveCheckTime = 0f;
			stateMachine.SetBoolValue("HitMove".GetHashCode(), hitMove);
		}
	}
    
	/// <summary>
	/// Clears showHitEffect once the configured ShowHitEffectInterval has passed.
	/// </summary>
	void CheckShowHitEffect()
	{
		if(showHitEffect == false) return;

		showHitEffectCheckTime += GameTimer.smoothDeltaTime;
		
		if(showHitEffectCheckTime >= dataManagerInstance.GetConstantValue().ShowHitEffectInterval)
		{
			showHitEffectCheckTime = 0f;
			showHitEffect = false;
		}
	}

    float skillActTimer = 0f;
    /// <summary>
    /// Runs the delayed follow-up of a TRIGGER_BODYRUSH spawn skill. With RunTime 3, about 3
    /// seconds after the enemy is shown it loads the skill whose id is Arg1[0], disables the AI,
    /// and uses that skill. SkillActTime is then zeroed, so this fires once per spawn.
    /// </summary>
    void ActSkillTimer()
    {
        if (isShow == false) return;
        if (SkillActTime <= 0f) return;
        if (BuffType.Contains(eSKILL.TRIGGER_BODYRUSH) == false) return;

        skillActTimer += GameTimer.smoothDeltaTime;
        if (skillActTimer >= SkillActTime)
        {
            // The local skill shadows the field; this.skill is still the spawn skill that holds
            // the follow-up id.
            DataTable.ST_SKILL skill = dataManagerInstance.GetSkillTable((int)this.skill.Arg1[0]);
            if (skill != null)
            {
                EnableAI(false);

                InitSkill(skill);
                UseSkillImmediate((eSKILL)skill.SkillState, skill, this);

                // BODY_RUSH contact damage is the follow-up skill's Arg2 for the current level.
                if (skill.SkillState == (int)eSKILL.BODY_RUSH)
                    SkillActDamage = (int)skill.Arg2[GetGameInfo.level - 1];
            }

            skillActTimer = 0f;
            SkillActTime = 0f;
        }
    }

    void Update()
	{
		PrevUpdate();

        PostUpdate();

        ActSkillTimer();

        // Parts never drive the attack animation.
        if (unitType == eUnitType.ENEMY || unitType == eUnitType.ENEMY_SUMMON)
            PlayAtkAni();

		CheckHitMove();

		CheckShowHitEffect();
	}

    /// <summary>
    /// The hit-flash timer advances only while the game is not paused.
    /// </summary>
    void LateUpdate()
    {
        if (GameTimer.Pause == true) return;

        if (GetHitEffect != null)
        {
            GetHitEffect.LateUpdate();
        }
    }
    
    /// <summary>
    /// Reacts to contact with the main unit. Contact is ignored only when the character is both
    /// using a skill and unbeatable.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (gameObject.activeSelf == false) return;
        if (other == null) return;
        if (other.gameObject.layer == (int)eDefineLayer.NON_TARGET) return;

        if (other.gameObject.layer == (int)eDefineLayer.MAIN_UNIT)
        {
            if (unitControlManagerInstance == null) return;
            mainCharacter = unitControlManagerInstance.MainCharacter;
            if (mainCharacter == null) return;
            if (mainCharacter.gameObject.activeSelf == false) return;
            if (mainCharacter.ActSkill && mainCharacter.Unbeatable) return;

            if (BuffType.Contains(eSKILL.BODY_RUSH))
            {
                // During BODY_RUSH the enemy takes damage equal to its remaining life, which
                // drives it to 0 and into ForceDie, yet the contact damage below is still dealt.
                HarmDamage(GetGameInfo.life);
            }

            if (GetGameInfo == null) return;
            collisionDamage = (int)GetGameInfo.attackPower;
            mainCharacter.HarmDamage(collisionDamage);
        }

    }

    /// <summary>
    /// Fires on each physics step while overlapping, so contact damage repeats. The outer test uses
    /// the cached character and skips contact if either ActSkill or Unbeatable is set.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (gameObject.activeSelf == false) return;
        if (other == null) return;
        if (other.gameObject.activeSelf == false) return;

        if (other.gameObject.layer == (int)eDefineLayer.MAIN_UNIT && mainCharacter != null && mainCharacter.ActSkill == false && mainCharacter.Unbeatable == false)
        {
            if (unitControlManagerInstance == null) return;
            mainCharacter = unitControlManagerInstance.MainCharacter;
            if (mainCharacter == null) return;
            if (mainCharacter.gameObject.activeSelf == false) return;
            if (mainCharacter.ActSkill && mainCharacter.Unbeatable) return;

            if (BuffType.Contains(eSKILL.BODY_RUSH))
            {
                HarmDamage(GetGameInfo.life);
            }

            if (GetGameInfo == null) return;
            collisionDamage = (int)GetGameInfo.attackPower;
            mainCharacter.HarmDamage(collisionDamage);
        }

    }
}
