/*
 * A weapon attachment unit that builds a set of weapons from a weapon-parts table row, keeps them
 * at its level and trails the main character. Create or CreateSubWeapon stores the row and builds
 * one weapon per WeaponInfo entry into matching slot transforms, left unequipped until SetAttack.
 * Upgrade and ChangeWeapon push a new level into those weapons and fire level triggers on the two
 * animators. Each frame, Update computes a follow step into centerPosition and LateUpdate applies
 * it. CheckActSkillTime meanwhile counts attack time toward a timed skill that stops the
 * following.
 */
using UnityEngine;

public class WeaponParts : BaseUnit
{
    /// <summary>
    /// skillActTime is indexed by level - 1. Once actSkill is set, it blocks another timed
    /// activation and the reposition done in Show.
    /// </summary>
    [System.Serializable]
    public struct SkillInfo
    {
        public bool hasSkill;
        public int skillIndex;
        public float[] skillActTime;
        public bool actSkill;
    }

    private DataTable.ST_WEAPON_PARTS characterParts;

    public DataTable.ST_WEAPON_PARTS CharacterPartsInfo
    {
        get
        {
            return characterParts;
        }
    }

    public string leftUIWeaponIndex;
    public string rightUIWeaponIndex;
    public string centerUIWeaponIndex;

    public SkillInfo skillInfo;

    public GameObject[] effectSlot;

    private bool isAttack = false;

    public bool IsAttack
    {
        get
        {
            return isAttack;
        }
    }

    /// <summary>
    /// These are the parent transforms for the created weapons, index-matched to the table's
    /// WeaponInfo list. MakeWeapon and ChangeMainWeapon need at least that many entries.
    /// </summary>
    public Transform[] weaponSlot;

    /// <summary>
    /// Creation builds one weapon per WeaponInfo entry in the same order, so
    /// characterParts.WeaponInfo[i] describes weapon[i].
    /// </summary>
    private Weapon[] weapon;

    public Weapon[] GetWeapon
    {
        get
        {
            return weapon;
        }

        set
        {
            weapon = value;
        }
    }

    public Animator leftAnimController;
    public Animator rightAnimController;

    /// <summary>
    /// When true, FollowMove does nothing and the part keeps whatever position it is given.
    /// </summary>
    public bool attatchedToCharacter = false;

    private bool move = false;
    /// <summary>
    /// Follow tuning is set from outside. baseSpeed is the normal chase speed, speedAccel is added
    /// on top when far away, and followSpeed caps the result.
    /// </summary>
    private float baseSpeed = 0.0f;
    private float speedAccel = 0.0f;
    private float followSpeed = 0.0f;

    public bool Move
    {
        get
        {
            return move;
        }

        set
        {
            move = value;
        }
    }

    public float Speed
    {
        get
        {
            return baseSpeed;
        }

        set
        {
            baseSpeed = value;
        }
    }

    public float SpeedAccel
    {
        set
        {
            speedAccel = value;
        }
    }

    public float FollowSpeed
    {
        set
        {
            followSpeed = value;
        }
    }

    /// <summary>
    /// Offset accumulated by FollowMove during Update, applied to the local position in LateUpdate
    /// and then cleared.
    /// </summary>
    private Vector3 centerPosition = Vector3.zero;
    private Vector3 seekerPosition = Vector3.zero;

    private float movePower = 0.0f;
    private float speed = 0.0f;
    private float speedLimit = 0.0f;

    /// <summary>
    /// Builds the part at the given 1-based level, reading every per-level list at level - 1. Stats
    /// are set first because MakeWeapon reads the attack speed that Init stores, and the skill is
    /// set up after the weapons exist.
    /// </summary>
    public void Create(DataTable.ST_WEAPON_PARTS createData, eUnitType eType, int level = 1)
    {
        InitInstance();

        if (characterParts == null)
        {
            characterParts = new DataTable.ST_WEAPON_PARTS();
        }

        characterParts = createData;
        unitType = eType;

        GameInfo gameInfo = new GameInfo();

        gameInfo.level = level;
        // Life is set to -1 rather than a table value. Attack power and speed are copied only when
        // the table has an entry for this level, otherwise they keep GameInfo's defaults.
        gameInfo.life = -1;
        if (characterParts.AttackPower != null && characterParts.AttackPower.Count > level - 1)
        {
            gameInfo.attackPower = characterParts.AttackPower[level - 1];
        }

        if (characterParts.AttackSpeed != null && characterParts.AttackSpeed.Count > level - 1)
        {
            gameInfo.attackSpeed = characterParts.AttackSpeed[level - 1];
        }

        Init(gameInfo);

        MakeWeapon(level);

        SetSkill();

        Move = true;
        centerPosition = Vector3.zero;
        seekerPosition = Vector3.zero;
        movePower = 0.0f;
        speed = 0.0f;
        speedLimit = 0.0f;
    }

    /// <summary>
    /// Variant for weapons hung on caller-supplied parents. It does not call Init with the new
    /// GameInfo, takes fire speed straight from the table, and sets Move false so the part does not
    /// follow the character.
    /// </summary>
    public void CreateSubWeapon(DataTable.ST_WEAPON_PARTS createData, eUnitType eType, Transform[] parent, int level = 1)
    {
        InitInstance();

        if (characterParts == null)
        {
            characterParts = new DataTable.ST_WEAPON_PARTS();
        }

        characterParts = createData;
        unitType = eType;

        GameInfo gameInfo = new GameInfo();

        gameInfo.level = level;
        gameInfo.life = -1;

        MakeWeapon_Sub(level, parent);

        // Unlike Create, AttackPower is indexed without a length check, so the table needs an
        // entry for this level.
        AtkPower = characterParts.AttackPower[level - 1];

        Move = false;
    }

    /// <summary>
    /// Builds one weapon per WeaponInfo entry. SKIP shots take shot count and skip time from the
    /// level's column, CONTINUE shots zero both, and any other shot type keeps the WeaponData
    /// defaults.
    /// </summary>
    private void MakeWeapon(int level)
    {
        weapon = new Weapon[characterParts.WeaponInfo.Count];

        for (int i = 0; i < characterParts.WeaponInfo.Count; i++)
        {
            Weapon.WeaponData tempWeapon = new Weapon.WeaponData();

            tempWeapon.prefabName = characterParts.WeaponInfo[i].WeaponName;

            if (tempWeapon != null)
            {
                tempWeapon.level = level;
                tempWeapon.fireSpeed = GetGameInfo.attackSpeed;

                tempWeapon.ownerUnit = this;

                tempWeapon.shotType = (eWeaponShotType)characterParts.WeaponInfo[i].ShotType;
                if (tempWeapon.shotType == eWeaponShotType.SKIP)
                {
                    // At level 2, a SKIP entry with ShotCount {3, 4, 5} gets ShotCount[1] = 4.
                    tempWeapon.shotCount = characterParts.WeaponInfo[i].ShotCount[level - 1];
                    tempWeapon.skipTime = (float)characterParts.WeaponInfo[i].SkipTime[level - 1];
                }
                else if (tempWeapon.shotType == eWeaponShotType.CONTINUE)
                {
                    tempWeapon.shotCount = 0;
                    tempWeapon.skipTime = 0.0f;
                }

                // A null result leaves that slot empty, and the loop continues with the next
                // entry.
                weapon[i] = unitManagerInstance.CreateWeapon(tempWeapon);


                if (weapon[i] != null)
                {
                    weapon[i].gameObject.transform.parent = weaponSlot[i];
                    weapon[i].gameObject.transform.localPosition = Vector3.zero;

                    // Weapons start unequipped; SetAttack or ChangeWeapon equips them.
                    weapon[i].Equiped = false;
                }
            }
        }

        isAttack = false;
    }

    /// <summary>
    /// Same construction as MakeWeapon, but each weapon goes under the given transforms, which must
    /// cover every WeaponInfo entry. Fire speed is read from AttackSpeed directly.
    /// </summary>
    private void MakeWeapon_Sub(int level, Transform[] parent)
    {
        weapon = new Weapon[characterParts.WeaponInfo.Count];

        for (int i = 0; i < characterParts.WeaponInfo.Count; i++)
        {
            Weapon.WeaponData tempWeapon = new Weapon.WeaponData();

            tempWeapon.prefabName = characterParts.WeaponInfo[i].WeaponName;

            if (tempWeapon != null)
            {
                tempWeapon.level = level;
                tempWeapon.fireSpeed = characterParts.AttackSpeed[level - 1];

                tempWeapon.ownerUnit = this;

                tempWeapon.shotType = (eWeaponShotType)characterParts.WeaponInfo[i].ShotType;
                if (tempWeapon.shotType == eWeaponShotType.SKIP)
                {
                    tempWeapon.shotCount = characterParts.WeaponInfo[i].ShotCount[level - 1];
                    tempWeapon.skipTime = (float)characterParts.WeaponInfo[i].SkipTime[level - 1];
                }
                else if (tempWeapon.shotType == eWeaponShotType.CONTINUE)
                {
                    tempWeapon.shotCount = 0;
                    tempWeapon.skipTime = 0.0f;
                }

                weapon[i] = unitManagerInstance.CreateWeapon(tempWeapon);


                if (weapon[i] != null)
                {
                    weapon[i].gameObject.transform.parent = parent[i];
                    weapon[i].gameObject.transform.localPosition = Vector3.zero;

                    weapon[i].Equiped = false;
                }
            }
        }

        isAttack = false;
    }

    /// <summary>
    /// Skill setup happens only in the in-game scene, and only for parts flagged with a skill whose
    /// row exists.
    /// </summary>
    private void SetSkill()
    {
        if (!skillInfo.hasSkill)
        {
            return;
        }

        if (dataManagerInstance.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
        {
            return;
        }
        DataTable.ST_SKILL skillData = dataManagerInstance.GetSkillTable(skillInfo.skillIndex);
        if (skillData == null)
        {
            return;
        }

        InitSkill(skillData);
    }

    /// <summary>
    /// Attack time accumulated toward the timed skill; it grows only while isAttack is true.
    /// </summary>
    float actSkillTimer = 0.0f;

    /// <summary>
    /// Called from LateUpdate. The timer pauses while the part is inactive, outside the in-game
    /// scene or not attacking. It stops once actSkill is set, so the skill fires at most once until
    /// actSkill is cleared.
    /// </summary>
    void CheckActSkillTime()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        if (dataManagerInstance.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
        {
            return;
        }

        if (!skillInfo.hasSkill || skillInfo.actSkill)
        {
            return;
        }

        if (!isAttack)
        {
            return;
        }

        actSkillTimer += GameTimer.smoothDeltaTime;

        // With skillActTime = {6, 5, 4} at level 2, the skill fires after 5 seconds of accumulated
        // attack time. Following is switched off first by setting Move false.
        if (actSkillTimer >= skillInfo.skillActTime[GetGameInfo.level - 1])
        {
            Move = false;

            skillInfo.actSkill = true;
            UseSkillImmediate(skillInfo.skillIndex);

            actSkillTimer = 0.0f;
        }
    }

    /// <summary>
    /// Showing the part snaps it to the main character's world position, except after its skill has
    /// been activated.
    /// </summary>
    public void Show(bool show)
    {
        this.gameObject.SetActive(show);

        if (show == true)
        {
            if (skillInfo.actSkill == false)
            {
                if (unitControlManagerInstance != null)
                {
                    if (unitControlManagerInstance.MainCharacter != null)
                    {
                        this.transform.position = unitControlManagerInstance.MainCharacter.transform.position;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every weapon's equip state follows the attack flag. CheckActSkillTime also uses this flag to
    /// decide whether its timer runs.
    /// </summary>
    public void SetAttack(bool attack)
    {
        this.isAttack = attack;

        if (weapon != null)
        {
            int weaponCount = weapon.Length;
            for (int i = 0; i < weaponCount; i++)
            {
                weapon[i].Equiped = attack;
            }
        }
    }

    /// <summary>
    /// Replaces each weapon with the given prefab at the part's current level, keeping the table's
    /// shot settings for that slot. Each old weapon is released before its replacement is created.
    /// Fire speed is then overridden with weaponSpeed, and equip state is matched to isAttack.
    /// </summary>
    public void ChangeMainWeapon(string prefabsName, float weaponSpeed)
    {
        Weapon.WeaponData tempWeapon = new Weapon.WeaponData();

        tempWeapon.prefabName = prefabsName;

        int weaponCount = weapon.Length;
        for (int i = 0; i < weaponCount; i++)
        {
            weapon[i].Release();

            tempWeapon.level = GetGameInfo.level;
            tempWeapon.fireSpeed = GetGameInfo.attackSpeed;

            tempWeapon.ownerUnit = this;

            tempWeapon.shotType = (eWeaponShotType)characterParts.WeaponInfo[i].ShotType;
            if (tempWeapon.shotType == eWeaponShotType.SKIP)
            {
                tempWeapon.shotCount = characterParts.WeaponInfo[i].ShotCount[GetGameInfo.level - 1];
                tempWeapon.skipTime = (float)characterParts.WeaponInfo[i].SkipTime[GetGameInfo.level - 1];
                Debug.Log("mainWeaponinfo.skipTime    " + characterParts.WeaponInfo[i].SkipTime[GetGameInfo.level - 1]);
            }
            else if (tempWeapon.shotType == eWeaponShotType.CONTINUE)
            {
                tempWeapon.shotCount = 0;
                tempWeapon.skipTime = 0.0f;
            }

            weapon[i] = unitManagerInstance.CreateWeapon(tempWeapon);


            // If a creation fails, the loop stops. That slot stays null and later slots keep their
            // previous weapons.
            if (weapon[i] == null)
            {
                return;
            }

            weapon[i].gameObject.transform.parent = weaponSlot[i];
            weapon[i].gameObject.transform.localPosition = Vector3.zero;

            weapon[i].WeaponInfo.fireSpeed = weaponSpeed;
            weapon[i].Equiped = isAttack;

            
        }
    }

    /// <summary>
    /// Re-levels the existing weapons in place. Each one is unequipped, given the level's shot
    /// settings and active slot count, and then equipped again, whatever isAttack is. Levels below
    /// 1 are ignored.
    /// </summary>
    public void ChangeWeapon(int level)
    {
        if (weapon == null)
        {
            return;
        }

        if (level <= 0)
        {
            return;
        }

        for (int i = 0; i < weapon.Length; i++)
        {
            weapon[i].Equiped = false;

            weapon[i].WeaponInfo.level = level;
            if (weapon[i].WeaponInfo.shotType == eWeaponShotType.SKIP)
            {
                weapon[i].WeaponInfo.shotCount = characterParts.WeaponInfo[i].ShotCount[level - 1];
                weapon[i].WeaponInfo.skipTime = (float)characterParts.WeaponInfo[i].SkipTime[level - 1];
            }
            else if (weapon[i].WeaponInfo.shotType == eWeaponShotType.CONTINUE)
            {
                weapon[i].WeaponInfo.shotCount = 0;
                weapon[i].WeaponInfo.skipTime = 0.0f;
            }

            // actSlotCount is indexed like the table lists, at level - 1.
            weapon[i].SlotInfoCount = weapon[i].actSlotCount[level - 1];

            weapon[i].Equiped = true;
        }

    }

    /// <summary>
    /// Plays the Step triggers for the current level, where Upgrade plays Transform triggers.
    /// Nothing plays when the part is inactive or either animator is missing.
    /// </summary>
    public void SetTransform()
    {
        if (gameObject.activeSelf == false)
        {
            return;
        }

        if (leftAnimController == null || rightAnimController == null)
        {
            return;
        }

        if (GetGameInfo.level == 1)
        {
            
            leftAnimController.SetTrigger("Transform00");
            rightAnimController.SetTrigger("Transform00");
        }
        else if (GetGameInfo.level == 2)
        {
            leftAnimController.SetTrigger("Step01");
            rightAnimController.SetTrigger("Step01");
        }
        else if (GetGameInfo.level == 3)
        {
            leftAnimController.SetTrigger("Step02");
            rightAnimController.SetTrigger("Step02");
        }
        else if (GetGameInfo.level == 4 || GetGameInfo.level == dataManagerInstance.GetConstantValue().MaxLevel)
        {
            leftAnimController.SetTrigger("Step03");
            rightAnimController.SetTrigger("Step03");
        }

        if (weaponPartsType == eWeaponPartsType.ROTATION_SHIELD)
        {
            SetRotationSpeed(GetGameInfo.level);
        }
    }

    /// <summary>
    /// The GameInfo for the new level is rebuilt first, so stats change even while the part is
    /// hidden. Weapon re-levelling, triggers and rotation run only while it is active.
    /// </summary>
    public void Upgrade(int level)
    {
        GameInfo gameInfo = new GameInfo();

        gameInfo.level = level;
        gameInfo.life = -1;
        if (characterParts.AttackPower != null && characterParts.AttackPower.Count > level - 1)
        {
            gameInfo.attackPower = characterParts.AttackPower[level - 1];
        }

        if (characterParts.AttackSpeed != null && characterParts.AttackSpeed.Count > level - 1)
        {
            gameInfo.attackSpeed = characterParts.AttackSpeed[level - 1];
        }

        Init(gameInfo);

        if (this.gameObject.activeSelf == false)
        {
            return;
        }

        ChangeWeapon(level);

        if (leftAnimController == null || rightAnimController == null)
        {
            return;
        }

        if (level == 1)
        {
            leftAnimController.SetTrigger("Transform00");
            rightAnimController.SetTrigger("Transform00");
        }
        else if (level == 2)
        {
            leftAnimController.SetTrigger("Transform01");
            rightAnimController.SetTrigger("Transform01");
        }
        else if (level == 3)
        {
            leftAnimController.SetTrigger("Transform02");
            rightAnimController.SetTrigger("Transform02");
        }
        else if (level == 4 || level == dataManagerInstance.GetConstantValue().MaxLevel)
        {
            leftAnimController.SetTrigger("Transform03");
            rightAnimController.SetTrigger("Transform03");
        }

        if (weaponPartsType == eWeaponPartsType.ROTATION_SHIELD)
        {
            SetRotationSpeed(level);
        }
    }

    /// <summary>
    /// Rotation triggers for ROTATION_SHIELD parts are fired on unitObject and skipped while it is
    /// missing or disabled.
    /// </summary>
    private void SetRotationSpeed(int level)
    {
        if (unitObject == null)
        {
            return;
        }

        if (unitObject.enabled == false)
        {
            return;
        }

        if (level == 1)
        {
            unitObject.SetTrigger("Rotation01");
        }
        else if (level == 2)
        {
            unitObject.SetTrigger("Rotation02");
        }
        else if (level == 3)
        {
            unitObject.SetTrigger("Rotation03");
        }
        else if (level == 4 || level == dataManagerInstance.GetConstantValue().MaxLevel)
        {
            unitObject.SetTrigger("Rotation04");
        }
    }

    public eWeaponPartsType weaponPartsType = eWeaponPartsType.WEAPON_SHOT;

    private void MovePosition(Vector3 pos)
    {
        centerPosition += pos;
    }

    /// <summary>
    /// Computes this frame's step toward the main character into centerPosition. Only the x gap
    /// counts, since y and z are zeroed.
    /// </summary>
    public void FollowMove()
    {
        if (attatchedToCharacter == true)
        {
            return;
        }

        if (Move == false)
        {
            return;
        }

        if (unitControlManagerInstance == null)
        {
            return;
        }

        if (unitControlManagerInstance.MainCharacter == null)
        {
            return;
        }

        seekerPosition = unitControlManagerInstance.MainCharacter.transform.position - this.transform.position;

        seekerPosition.y = 0.0f;
        seekerPosition.z = 0.0f;

        // Speed restarts from Speed on every call, so speedAccel is added once rather than
        // compounding. With Speed 300, speedAccel 50 and followSpeed 320, the step speed is 320.
        // Within 35 units on x it drops to Speed / 3, which is 100 here, and that value is also
        // its own cap.
        speed = Speed;
        speedLimit = followSpeed;

        if (seekerPosition.x > -35.0f && seekerPosition.x < 35.0f)
        {
            speed = Speed / 3.0f;
            speedLimit = speed;
        }
        else
        {
            speed += speedAccel;
        }

        if (speed >= speedLimit)
        {
            speed = speedLimit;
        }

        // movePower is the distance allowed this frame: the smoothed frame time multiplied by the
        // chosen speed.
        movePower = GameTimer.smoothDeltaTime * speed;
        if (seekerPosition.magnitude < movePower)
        {
            MovePosition(seekerPosition);

            centerPosition = Vector3.zero;
            movePower = 0.0f;
        }
        else
        {
            // The gap direction is scaled to exactly movePower before being added.
            seekerPosition.Normalize();
            seekerPosition *= movePower;
            MovePosition(seekerPosition);
        }
    }

    /// <summary>
    /// Besides the base release, each owned weapon is released, its GameObject is destroyed, and
    /// the table row reference is dropped.
    /// </summary>
    public override void Release()
    {
        base.Release();

        characterParts = null;

        if (weapon != null)
        {
            for (int i = 0; i < weapon.Length; i++)
            {
                weapon[i].Release();
                GameObject.Destroy(weapon[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Applies the offset computed during Update to the local position. When Move is false, the
    /// accumulated offset is left untouched.
    /// </summary>
    void LateUpdate()
    {
        CheckActSkillTime();

        if (Move == false)
        {
            return;
        }

        this.transform.localPosition += centerPosition;
        centerPosition = Vector3.zero;
    }

    /// <summary>
    /// PrevUpdate and PostUpdate run before the scene-specific work. In the in-game scene the
    /// animator is kept enabled, the part follows the character, and its y is pinned to the
    /// character's y. In the main UI scene the animator is disabled.
    /// </summary>
    void Update()
    {
        Vector3 pos;

        PrevUpdate();

        PostUpdate();

        if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
        {
            if (unitObject != null)
            {
                if (unitObject.enabled == false)
                {
                    unitObject.enabled = true;
                }
            }

            FollowMove();

            if (Move == true)
            {
                pos = this.transform.position;

                if (unitControlManagerInstance.MainCharacter != null)
                {
                    pos.y = unitControlManagerInstance.MainCharacter.transform.position.y;
                }
                this.transform.position = pos;
            }
        }
        else if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
        {
            if (unitObject != null)
            {
                if (unitObject.enabled == true)
                {
                    unitObject.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Forwards the depth to every weapon, so the weapons must already have been created.
    /// </summary>
    public void SetProjectileDepth(float depth)
    {
        int weaponCount = weapon.Length;
        for (int i = 0; i < weaponCount; i++)
        {
            weapon[i].SetProjectileDepth(depth);
        }
    }
}
