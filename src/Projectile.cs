/*
 * Runs one pooled projectile from spawn to removal. Create resets it from an InitData and the
 * serialized settings. StartCasting can show it held in place until castingTime runs out, and
 * SetFire turns it on or off. While it is fired, LateUpdate handles every unpaused frame: bounds,
 * rocket acceleration, the one-time speed change, trail restore, FX lifetime and DestroyTime, and
 * any of these can end it through ForceDie. The Unity trigger callbacks send hits to
 * CheckCollision, which chooses EnemyDamage, BigEnemyDamage, BossDamage or MainCharacterDamage by
 * owner type and target layer; those methods then scale the damage by create type and damage type.
 */
using UnityEngine;
using static DataTable;

public class Projectile : BaseUnit
{
    /// <summary>
    /// Spawn parameters that Create stores as initData. PrefabName, TargetObject, Owner and
    /// GetProjectileInfo read from it directly, so those properties need Create to have run first.
    /// </summary>
    public class InitData
    {
        public string   prefabName;
        /// <summary>
        /// Copied into moveSpeed by Create, SetFire(true) and StartCasting, so rocket acceleration
        /// and the one-time speed change both start again from this value on every launch.
        /// </summary>
        public float    moveSpeed       = 1000.0f;
        /// <summary>
        /// ExplosionDamage measures this as a flat distance with z ignored, and it skips a unit
        /// only when the distance is larger than the radius. A unit exactly on the edge still takes
        /// splash damage.
        /// </summary>
        public float    damageRadius;

        /// <summary>
        /// A null owner sends hits through the ownerless branch of CheckCollision, which uses
        /// this.damage. Otherwise the owner's unit type decides which targets can be hit and where
        /// the base damage comes from.
        /// </summary>
        public BaseUnit owner;
        /// <summary>
        /// SKILLEFFECT_KILL hits damage only this object, and so do SKILLEFFECT_TARGET hits on big
        /// enemies. IsTargetInArea also checks it.
        /// </summary>
        public GameObject targetObj;
    }

	public Transform         pivot;
    public eProjectileCreateType    projectileCreateType;
    public eProjectileActionType    projectileActionType;
    public eProjectileDamageType    projectileDamageType;
    /// <summary>
    /// Fraction removed from the second and later hits of a PIERCING shot. For example, 100 damage
    /// with a rate of 0.3 gives (int)(100 * 0.7) = 70. The first hit only sets shortRange and stays
    /// at full damage.
    /// </summary>
    public float piercingReduceRate;

    /// <summary>
    /// Seconds of continued overlap that OnTriggerStay2D collects before a PENETRATE shot hits
    /// again.
    /// </summary>
    public float penetrateTerm;
    /// <summary>
    /// Multiplier for every PENETRATE hit, applied with truncation: 250 damage at 0.5 becomes 125.
    /// </summary>
    public float penetrateAtkRate;
	/// <summary>
	/// Multiplier for splash damage in ExplosionDamage: a 100 hit at 0.4 deals 40 to each unit
	/// inside damageRadius.
	/// </summary>
	public float         explosionDamageRate;
	/// <summary>
	/// An empty name turns off every explosion effect played through ShowExplosionEffect.
	/// </summary>
	public string        explosionEffectName;
    /// <summary>
    /// When true, the hit effect is placed on the target's position. When false, it is placed one
    /// collider height above this projectile's collider centre.
    /// </summary>
    public bool attachHitEffect;
    /// <summary>
    /// Each path in this system is written into the state machine under its own hash key every time
    /// SetStateMachine runs.
    /// </summary>
    public FSM.PathSystem   pathSystem;

    /// <summary>
    /// Turns on the per-frame work in LateUpdate after the casting check. SetFire sets it, Create
    /// and StartCasting clear it, and CheckCastingTime sets it when a cast is released.
    /// </summary>
    private bool            isFireProjectile           = false;
    
    /// <summary>
    /// Base damage set through OwnDamage. Ownerless hits and most skill-effect create types use it
    /// directly, in place of the owner's attack power.
    /// </summary>
    private float           damage                     = 0;
    /// <summary>
    /// Multiplier applied to a target's per-level Life value by the skill-effect create types, so
    /// the damage grows with the target's health table and not with this.damage.
    /// </summary>
    private float           damageRate                 = 0;
    /// <summary>
    /// Working value for CheckCollision. It is not reset between calls, so a branch that assigns
    /// nothing passes on the value left by the previous hit.
    /// </summary>
    private int             collisionDamage            = 0; 

    /// <summary>
    /// A single timer shared by every collider this projectile overlaps, not one timer per target.
    /// </summary>
    private float           penetrateBaseTime          = 0;

    private ParticleSystem  attachParticleSystem       = null;
    private TrailRenderer   trailRenderer              = null;

    /// <summary>
    /// trailRendererBaseTime holds the trail length found in Create. trailRendererTime counts down
    /// to the point where LateUpdate restores that length after SetFire or StartCasting set it to
    /// zero.
    /// </summary>
    private float           trailRendererBaseTime      = 0.0f;
    private float           trailRendererTime          = 0.0f;

    /// <summary>
    /// enemy, bigEnemy and projectile hold the result of the latest cast and are overwritten on
    /// each hit; they carry no state from one hit to the next.
    /// </summary>
    private Enemy           enemy;
    private BigEnemy        bigEnemy;
    private Projectile      projectile;
    /// <summary>
    /// Start point for boss hit effects. It is copied from the projectile's position and moved 200
    /// along z before Explosion or Hit_02 is played.
    /// </summary>
    private Vector3         bossHitPosition            = Vector3.zero;
    private Vector3         position                   = Vector3.zero;
    /// <summary>
    /// Random.Range(0, 2) on integers gives 0 or 1. 0 picks a negative turn and 1 a positive one.
    /// </summary>
    private int             refractionState            = -1;
    private float           refractionAngle            = 0.0f;

    /// <summary>
    /// False until the first PIERCING hit. After that, every hit on any target is reduced by
    /// piercingReduceRate. Create resets it only when the damage type is PIERCING.
    /// </summary>
    private bool            shortRange                 = false;

    /// <summary>
    /// Hidden while casting and shown again when the cast is released, together with
    /// castProjectileCollider.
    /// </summary>
    public GameObject[]     fxProjectileObj;
    /// <summary>
    /// For main-character laser beams, SetLaserBeamCollider turns this on and off to match the
    /// character's IsAttack flag.
    /// </summary>
    public Collider2D       mainCollider;
    public Collider2D[]     castProjectileCollider;

    /// <summary>
    /// Played once when a cast is released, not when SetFire is called.
    /// </summary>
    public string           soundFXName; 

    /// <summary>
    /// Direction written to the state machine's "Dir" value. Create and SetStateMachine set it back
    /// to straight up, and Refraction replaces it with the rotated up vector after each hit.
    /// </summary>
    private Vector3         refraction                 = new Vector3 (0.0f,1.0f,0.0f);
    /// <summary>
    /// Seconds a tracking SKILLEFFECT_TARGET shot survives after its hit. It goes back to 0.4 only
    /// when it runs out, so an interrupted countdown continues from where it stopped.
    /// </summary>
    private float           targetTime                 = 0.4f;
    private ChangeSpeedData changeSpeedData            = new ChangeSpeedData ();

    /// <summary>
    /// Twice the normal size, used only for the FX_PropertyHit effect when the two properties
    /// differ.
    /// </summary>
    private Vector3         scale                      = new Vector3(2.0f,2.0f,2.0f);

    /// <summary>
    /// Filled with fixed values by Create and passed to Init. Release sets it to null, and Create
    /// builds a new one when it finds it null.
    /// </summary>
    private GameInfo        gameInfo                   = new GameInfo();

    private InitData        initData;

    /// <summary>
    /// LateUpdate counts this down while it is positive and calls ForceDie when it reaches zero. A
    /// value of zero or less turns the timed removal off.
    /// </summary>
    private float           destroyTime;

    /// <summary>
    /// Settings for ROCKET shots. RocketUpdata adds accelRate to moveSpeed once per fired frame
    /// while bAccel is true.
    /// </summary>
    [System.Serializable]
    public class RocketData
    {
        public float            maxSpeed        = 0;

        /// <summary>
        /// Added once per frame, not scaled by time. Starting at 1000, sixty frames give 1600
        /// whatever the frame rate.
        /// </summary>
        public float            accelRate       = 10.0f;
            
        public bool             bAccel          = true;
    }

    public RocketData     rocketData;

    private float           castingTime = 0;

    private float           fxShowTime  = 0.0f;

    private bool            isTracking    = false;

    private string           pathName     = string.Empty;

    private Boss              boss;

    /// <summary>
    /// A one-time switch to changeSpeed once changeTime seconds of fired time have passed, for
    /// CHANGE_SPEED shots only.
    /// </summary>
    public class ChangeSpeedData
    {
        public float        changeSpeed;

        public float        changeTime = 0.5f;
    }

    public bool BFire
    {
	    get 
        {
		    return isFireProjectile;
	    }
    }

	public float OwnDamage 
    {
		get 
        {
			return damage;
		}
		set 
        {
		    damage = value;			
		}
	}

    public float OwnDamageRate
    {
        get
        {
            return damageRate;
        }

        set 
        {
            damageRate = value;
        }
    }

    /// <summary>
    /// Must be positive before StartCasting for the cast to be released, because CheckCastingTime
    /// counts down only while it is above zero.
    /// </summary>
    public float CastingTIme
    {
        get
        {
            return castingTime;
        }

        set 
        {
            castingTime = value;
        }
    }

    /// <summary>
    /// Lifetime in seconds for FX_EFFECT shots. CheckFXProjecitle compares its own running timer
    /// against this value.
    /// </summary>
    public float FxShowTime
    {
        set 
        {
            fxShowTime = value;
        } 
    }

    /// <summary>
    /// PrefabName, TargetObject, Owner and GetProjectileInfo read initData directly, so they have
    /// nothing to read until Create has stored it.
    /// </summary>
    public string PrefabName
    {
        get
        {
            return this.initData.prefabName;
        }
    }

    public GameObject TargetObject
    {
        get
        {
            return this.initData.targetObj;
        }
    }

    public BaseUnit Owner
    {
        get 
        {
            return this.initData.owner;
        }
    }

    public InitData GetProjectileInfo
    {
        get 
        {
            return this.initData;
        }
    }

	public float DestroyTime 
    {
		get{ return destroyTime;}
		set{ destroyTime = value;}
	}

    /// <summary>
    /// Resets a new or reused instance. Calling InitInstance before Init with fixed game info gives
    /// it a clean unit state. It finds a trail, pushes state into the state machine, then calls
    /// SetFire(false), which leaves the object inactive until SetFire(true) or StartCasting.
    /// </summary>
    public void Create(InitData data, bool reUse = false)
    {
        InitInstance();

        this.initData = data;

        this.isFireProjectile = false;

		unitType = eUnitType.PROJECTILE;

        moveSpeed = this.initData.moveSpeed;

        refraction = new Vector3 (0, 1, 0);

        // Release sets gameInfo to null, so a reused instance needs a new object here before the
        // fields below are written.
        if (this.gameInfo == null)
        {
            this.gameInfo = new GameInfo ();
        }

        // Fixed starting values that do not depend on InitData. Real damage comes from OwnDamage
        // or from the owner at the moment of the hit.
        this.gameInfo.level = 1;
        this.gameInfo.life = -1;
        this.gameInfo.attackPower = 0;
        this.gameInfo.attackSpeed = 0; 
        
        Init (this.gameInfo);

        // Searches this object and its children first. When no trail is found, it searches again
        // from an attached ParticleSystem's object.
        trailRenderer = GetComponentInChildren<TrailRenderer>();

        if (trailRenderer == null)
        {
            attachParticleSystem = GetComponent<ParticleSystem>();

            if (attachParticleSystem != null)
            {
                trailRenderer = attachParticleSystem.gameObject.GetComponentInChildren<TrailRenderer>();
            }
        }

        if (trailRenderer != null)
        {
            // Stores the prefab trail length so it can be brought back after SetFire or
            // StartCasting set it to zero.
            trailRendererTime = trailRenderer.time;
            trailRendererBaseTime =  trailRenderer.time;
        }

        // On reuse this call is skipped, but SetFire below calls SetStateMachine anyway, so the
        // machine still gets Fire set to false.
        if (!reUse)
        {
            SetStateMachine();
        }

        // isFireProjectile was cleared above, so this deactivates the GameObject and sets the
        // trail to zero.
        SetFire (isFireProjectile);

        if (projectileDamageType == eProjectileDamageType.PIERCING)
        {
            shortRange = false;
        }

        castState       = false;

        // Re-arms the one-time speed change so a reused CHANGE_SPEED shot can switch speed again.
        InitChangeMoveSpeedUpdata(false);
    }

    /// <summary>
    /// Pushes the current fire flag, refraction direction, speed and paths into the state machine.
    /// It does nothing when there is no machine or when no state group matches aiName. Values are
    /// keyed by string hash codes, so the keys on both sides must hash the same way.
    /// </summary>
    void SetStateMachine()
    {
        if (stateMachine == null)
        {
            return;
        }

        if (stateMachine.FindStateGroup(aiName) == null)
        {
            return;
        }

        stateMachine.SetBoolValue("Fire".GetHashCode(), isFireProjectile);

        // Each call points a REFRACTION shot straight up again, which drops any turn applied by
        // earlier hits.
        if (projectileActionType == eProjectileActionType.REFRACTION)
        {
            refraction = new Vector3 (0, 1, 0);
            stateMachine.SetObjectValue("Dir".GetHashCode(), refraction);
        }

        if (projectileActionType == eProjectileActionType.CHANGE_SPEED)
        {
            // Resets a CHANGE_SPEED shot to its current moveSpeed each time the state is pushed,
            // including on SetFire and on cast release.
            ChangeUnitMoveSpeed(aiName, moveSpeed);
        }

        if (pathSystem)
        {
            for (int i = 0; i < pathSystem.pathIndexList.Count; ++i)
            {
                FSM.Path path = pathSystem.GetPath(i);

                stateMachine.SetObjectValue(path.key.hashKey, path);
            }
        }
    }


    /// <summary>
    /// Speeds up a ROCKET shot each fired frame by adding accelRate and passing the new speed to
    /// the state group.
    /// </summary>
    void RocketUpdata()
    {
        if (projectileActionType != eProjectileActionType.ROCKET)
        {
            return;
        }

        if (rocketData.bAccel == false)
        {
            return;
        }

        moveSpeed = moveSpeed + rocketData.accelRate;

        ChangeUnitMoveSpeed(aiName, moveSpeed);
    }

    float changeMoveSpeedTime   = 0.0f;

    bool  eventChangeMoveSpeed  = false;

    /// <summary>
    /// Passing true marks the speed change as done and blocks further changes. Passing false
    /// re-arms it. Both set the elapsed time to zero.
    /// </summary>
    void InitChangeMoveSpeedUpdata(bool change)
    {
        changeMoveSpeedTime = 0.0f;

        eventChangeMoveSpeed = change;
    }

    /// <summary>
    /// Collects smoothed frame time and switches speed exactly once. With changeTime 0.5 and frames
    /// of about 0.016 s, the switch happens on roughly the 32nd fired frame, after which
    /// eventChangeMoveSpeed stops the method until it is re-armed.
    /// </summary>
    void ChangeMoveSpeedUpdata()
    {
        if (projectileActionType != eProjectileActionType.CHANGE_SPEED)
        {
            return;
        }

        if (eventChangeMoveSpeed)
        {
            return;
        }
        
        changeMoveSpeedTime = changeMoveSpeedTime + GameTimer.smoothDeltaTime;

        if (changeMoveSpeedTime >= changeSpeedData.changeTime)
        {
            InitChangeMoveSpeedUpdata(true);

            moveSpeed = changeSpeedData.changeSpeed;

            ChangeUnitMoveSpeed(aiName, moveSpeed);
        }
    }

	/// <summary>
	/// After this call gameInfo is null, and only Create builds it again.
	/// </summary>
	public override void Release() 
    {
		base.Release ();

        gameInfo    = null;
	}

	/// <summary>
	/// When act is true, the unit is reinitialized from initData's speed and its current game info
	/// before the flag is set. In both cases the state is pushed, the object's active state follows
	/// act, and the trail is set to zero. LateUpdate restores the trail when its countdown ends;
	/// that countdown is not reset here.
	/// </summary>
	public void SetFire(bool act) 
    {
	    if (act)
        {
            InitInstance();

            moveSpeed = this.initData.moveSpeed;

            Init(this.GetGameInfo);
        }

        isFireProjectile = act;

        SetStateMachine();

        // An inactive GameObject receives no LateUpdate or trigger callbacks, so SetFire(false)
        // stops all of this projectile's per-frame and collision logic.
        gameObject.SetActive(act);

        if (trailRenderer != null)
        {
            trailRenderer.time = 0.0f;
        }
    }
    
    /// <summary>
    /// True while a cast is held. CheckCastingTime clears it when castingTime runs out.
    /// </summary>
    bool castState = false;
 
    /// <summary>
    /// Shows the projectile in its cast pose without moving it. The state machine is disabled, the
    /// FX objects and cast colliders are hidden, and the animation trigger matches level.
    /// CheckCastingTime later releases it. initData and stateMachine must both exist, since both
    /// are used without a check.
    /// </summary>
    public void StartCasting(int level)
    {
        moveSpeed = this.initData.moveSpeed;

        Init(this.GetGameInfo);

        isFireProjectile = false;

        SetStateMachine();

        // Disabling the machine keeps the projectile from following its movement states until the
        // cast is released.
        stateMachine.enabled = false;

        gameObject.SetActive(true);

        SetCastingLevel(level);

        ShowFXProjectileObj(false);

        if (trailRenderer != null)
        {
            trailRenderer.time = 0.0f;
        }

        castState = true; 
    }

    /// <summary>
    /// Applies only to CHANGE_SPEED shots. It re-arms the switch but does not reset
    /// changeMoveSpeedTime. If the switch already fired, the elapsed time is already past
    /// changeTime, so the new speed is applied on the next fired frame.
    /// </summary>
    public void SetChangeSpeedData(float time, float speed)
    {
        if (projectileActionType != eProjectileActionType.CHANGE_SPEED)
        {
            return;
        }

        this.changeSpeedData.changeTime  = time;

        this.changeSpeedData.changeSpeed = speed;

        eventChangeMoveSpeed = false;
    }

    /// <summary>
    /// Writes a path name to the state machine's "Path" value for CHANGE_ANGLE shots. It needs a
    /// pathSystem and ignores an empty name.
    /// </summary>
    public void SetChangeAngleData(string name)
    {
        if (projectileActionType != eProjectileActionType.CHANGE_ANGLE)
        {
            return;
        }

        if (pathSystem == null)
        {
            return;
        }

        if (name == string.Empty)
        {
            return;
        }

        pathName = name;

        stateMachine.SetObjectValue("Path".GetHashCode(), pathName);
    }

    /// <summary>
    /// Adds h to the pivot's local z each call, so the changes add up: two calls with 5 move it by
    /// 10 in total.
    /// </summary>
    public void SetPivotDepth(float h)
    {
        if (!pivot)
        {
            return;
        }
        
        Vector3 pos = pivot.transform.localPosition;

        pos.z = pos.z + h;

        pivot.transform.localPosition = pos;
    }

    /// <summary>
    /// Levels 1 to 4 set the triggers Cast01 to Cast04. Any other level sets nothing. SHOW_UI shots
    /// and a missing or disabled unitObject also skip this.
    /// </summary>
    void SetCastingLevel(int level)
    {
        if (projectileCreateType == eProjectileCreateType.SHOW_UI)
        {
            return;
        }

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
            unitObject.SetTrigger("Cast01");
        }
        else if (level == 2)
        {
            unitObject.SetTrigger("Cast02");
        }
        else if (level == 3)
        {
            unitObject.SetTrigger("Cast03");
        }
        else if (level == 4)
        {
            unitObject.SetTrigger("Cast04");
        }
    }

    /// <summary>
    /// Re-arms the CHANGE_SPEED switch and deactivates the object through SetFire(false) before the
    /// base removal runs.
    /// </summary>
    public override void ForceDie()
    {
        if (projectileActionType == eProjectileActionType.CHANGE_SPEED)
        {
            InitChangeMoveSpeedUpdata(false);
        }

        SetFire(false);

        base.ForceDie();
    }

    /// <summary>
    /// Shows or hides the FX objects and turns the cast colliders on or off together. Null array
    /// entries are skipped.
    /// </summary>
    void ShowFXProjectileObj(bool show)
    {
        if (fxProjectileObj != null)
        {
            for (int i = 0; i < fxProjectileObj.Length; ++i)
            {
                if (fxProjectileObj[i] == null)
                {
                    continue;
                }

                fxProjectileObj[i].SetActive(show);
            }
        }

        if (castProjectileCollider != null)
        {
            for (int i = 0; i < castProjectileCollider.Length; ++i)
            {
                if (castProjectileCollider[i] == null)
                {
                    continue;
                }

                castProjectileCollider[i].enabled = show;
            }
        }
    }

    /// <summary>
    /// Places the effect one collider height above the projectile's collider centre: a centre y of
    /// 500 with height 40 gives 540. Without a 2D collider it uses the transform position. z is
    /// then moved 100 before the effect plays.
    /// </summary>
    void ShowSkillExplosionEffectToEnemy()
    {
        position = this.gameObject.transform.position;

        if(this.transform.collider2D != null)
        {
            position = this.transform.collider2D.bounds.center;

            position.y = position.y + this.transform.collider2D.bounds.size.y;
        }

        position.z = position.z - 100.0f;

        hfEffectManagerInstance.PlayEffect("SkillExplosion", true, null, position, Vector3.zero, Vector3.one);

        gameSceneManagerInstance.gameSound.PlayOneShotAudio("Die_Monster", eSoundType.FX);
    }

    /// <summary>
    /// Plays the property-mismatch effect when both units have a property and the two differ.
    /// Otherwise it plays the plain Hit effect and sound.
    /// </summary>
    void ShowHitEffectToEnemy(BaseUnit targetUnit, bool isBigEnemy = false)
    {
        position = gameObject.transform.position;

        if (attachHitEffect == false)
        {
            if(this.transform.collider2D != null)
            {
                position = this.transform.collider2D.bounds.center;

                position.y = position.y + this.transform.collider2D.bounds.size.y;
            }
        }
        else
        {
            position = targetUnit.transform.position;
        }

        position.z = position.z - 100.0f;


        if (this.property != eUnitProperty.NONE && targetUnit.property != eUnitProperty.NONE && this.property != targetUnit.property)
        {
            hfEffectManagerInstance.PlayEffect("FX_PropertyHit", true, null, position, Vector3.zero, scale);

            gameSceneManagerInstance.gameSound.PlayAudio("Ingame_PulsePropertyHit", false, eSoundType.FX);
        }
        else
        {
            hfEffectManagerInstance.PlayEffect("Hit", true, null, position, Vector3.zero, Vector3.one);

            gameSceneManagerInstance.gameSound.PlayOneShotAudio("Hit", eSoundType.FX);
        }
    }

    /// <summary>
    /// Returns damage unchanged unless all of these hold: the shot is a main-character laser beam,
    /// the main character has the WIDE_LASER buff, and the skill table entry exists. In that case
    /// it returns life times Arg3[0], truncated; for example 2000 * 0.05 = 100. It reads the
    /// owner's type, so a LASER_BEAM shot needs a non-null owner.
    /// </summary>
    int SetLaserBeamDamage(float life, int damage)
    {
        if (projectileActionType != eProjectileActionType.LASER_BEAM)
        {
            return damage;
        }

        if (initData.owner.unitType != eUnitType.MAINCHARACTER)
        {
            return damage;
        }

        if (unitControlManagerInstance == null)
        {
            return damage;
        }

        if (unitControlManagerInstance.MainCharacter == null)
        {
            return damage;
        }

        if (unitControlManagerInstance.MainCharacter.BuffType.Contains(eSKILL.WIDE_LASER) == false)
        {
            return damage;
        }

        ST_SKILL skill = dataManagerInstance.GetSkillTable(6);

        if(skill == null)
        {
            return damage;
        }

        damage = (int)(life * skill.Arg3[0]);

        return damage;
    }

    /// <summary>
    /// Adds the hit to the current stage node's totals, to one of two counters depending on whether
    /// the owner is the main character or a weapon part. Other owners are not counted.
    /// </summary>
    void SetTotalDamage(int damage)
    {
        if (initData.owner == null)
        {
            return;
        }

        if (initData.owner.unitType == eUnitType.MAINCHARACTER)
        {
            stageManagerInstance.CurrentGroup.CurrentNode.TotalMainDamage += damage;
        }
        else if (initData.owner.unitType == eUnitType.WEAPONPARTS)
        {
            stageManagerInstance.CurrentGroup.CurrentNode.TotalAddWeaponDamage += damage;
        }
    }

    /// <summary>
    /// Damages an Enemy component only when it lies inside the rectangle from (0,0) to the native
    /// resolution. The create type then chooses how damage is calculated and whether the shot ends.
    /// </summary>
    void EnemyDamage(BaseUnit targetUnit, int damage)
    {
        enemy = targetUnit as Enemy;

        if(enemy == null)
        {
            return;
        }

        if (unitControlManagerInstance == null)
        {
            return;
        }

        // An off-screen target is ignored completely, so a shot that hits it is not used up.
        if (enemy.transform.position.x < 0 || enemy.transform.position.x > unitControlManagerInstance.gameCamera.nativeResolutionWidth ||
            enemy.transform.position.y < 0 || enemy.transform.position.y > unitControlManagerInstance.gameCamera.nativeResolutionHeight)
        {
            return;
        }

        // Only the assigned target counts. Enemy parts take damage, while any other enemy is
        // removed outright with ForceDie.
        if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL)
        {
            if(targetUnit.gameObject != this.initData.targetObj)
            {
                return;
            }

            ShowSkillExplosionEffectToEnemy ();

            // Splash is applied before the kill, so neighbours still take it even though the
            // centre is removed.
            ExplosionDamage(enemy, damage); 

            if (enemy.unitType == eUnitType.ENEMY_PART)
            {
                enemy.HarmDamage(damage);
            }
            else
            {
                enemy.ForceDie();
            }

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
        else if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET)
        {
            // Hits any enemy. A part takes Life at its level times damageRate: Life[1] = 3000 at
            // level 2 with a rate of 0.1 gives 300.
            ShowSkillExplosionEffectToEnemy();

            if (enemy.unitType == eUnitType.ENEMY_PART)
            {
                // Level n reads index n - 1. If the table is too short, the incoming damage is
                // kept.
                if (enemy.EnemyInfo.Life.Count > enemy.GetGameInfo.level - 1)
                {
                    damage = (int)(enemy.EnemyInfo.Life[enemy.GetGameInfo.level - 1] * damageRate);
                }

                enemy.HarmDamage(damage);
            }
            else
            {
                // This value does not change the kill; it only sets the splash damage passed to
                // ExplosionDamage below.
                damage = (int)this.damage;

                enemy.ForceDie();
            }

            ExplosionDamage(enemy, damage);

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
        else if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET)
        {
            // The shot is not ended here. isTracking lets IsInArea end it once targetTime runs
            // out.
            ShowSkillExplosionEffectToEnemy ();

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                isTracking = true;
            }

            enemy.HitMove = false;

            damage = (int)this.damage;

            ExplosionDamage(enemy, damage); 

            enemy.HarmDamage (damage);
        }
        else
        {
            // The laser adjustment applies only to enemy parts that have a Life entry for their
            // level.
            if (enemy.unitType == eUnitType.ENEMY_PART && enemy.EnemyInfo.Life.Count > enemy.GetGameInfo.level - 1)
            {
                damage = SetLaserBeamDamage(enemy.EnemyInfo.Life[enemy.GetGameInfo.level - 1], damage);
            }

            // SKILLEFFECT replaces any laser result with this.damage, or with Life times
            // damageRate for parts.
            if (projectileCreateType == eProjectileCreateType.SKILLEFFECT)
            {
                ShowSkillExplosionEffectToEnemy ();

                damage = (int)this.damage;

                if (enemy.unitType == eUnitType.ENEMY_PART && enemy.EnemyInfo.Life.Count > enemy.GetGameInfo.level - 1)
                {
                    damage = (int)(enemy.EnemyInfo.Life[enemy.GetGameInfo.level - 1] * this.damageRate);
                }
            }
                
            // Penetrate and pierce scaling are applied after the create-type base, so they reduce
            // skill damage as well.
            if(projectileDamageType == eProjectileDamageType.PENETRATE)
            {
                damage = (int)(damage * penetrateAtkRate);
            }
            
            if(projectileDamageType == eProjectileDamageType.PIERCING)
            {
                if(shortRange == false)
                {
                    shortRange = true;
                }
                else
                {
                    damage = (int)(damage * (1.0f - piercingReduceRate));
                }
            }

            enemy.HitMove = false;

            ExplosionDamage(enemy, damage); 

            enemy.HarmDamage (damage);
          
            // Plays the hit effect only when the enemy survived and has not shown one before. The
            // flag is stored on the enemy, so a second projectile does not repeat the effect while
            // the flag is still set.
            if(enemy.GetGameInfo.life > 0 && enemy.ShowHitEffect == false)
            {
                ShowHitEffectToEnemy(targetUnit);

                enemy.ShowHitEffect = true;
            }

            // Records the direct damage after scaling. Splash damage from ExplosionDamage is not
            // added.
            SetTotalDamage(damage);

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
    }

    /// <summary>
    /// Works like EnemyDamage for big enemies, with these differences. SKILLEFFECT_KILL deals
    /// this.damage and does not remove the target. SKILLEFFECT_TARGET also requires the assigned
    /// target. SKILLEFFECT_KILL_NONETARGET falls through to the general branch. The laser
    /// adjustment applies whenever a Life entry exists, and the hit effect plays on every hit the
    /// target survives.
    /// </summary>
    void BigEnemyDamage(BaseUnit targetUnit, int damage)
    {
        bigEnemy = targetUnit as BigEnemy;

        if (bigEnemy == null)
        {
            return;
        }

        if (unitControlManagerInstance == null)
        {
            return;
        }

        if (bigEnemy.transform.position.x < 0 || bigEnemy.transform.position.x > unitControlManagerInstance.gameCamera.nativeResolutionWidth ||
            bigEnemy.transform.position.y < 0 || bigEnemy.transform.position.y > unitControlManagerInstance.gameCamera.nativeResolutionHeight)
        {
            return;
        }

        if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL)
        {
            if(targetUnit.gameObject != this.initData.targetObj)
            {
                return;
            }

            ShowSkillExplosionEffectToEnemy ();

            damage = (int)this.damage; 

            ExplosionDamage(bigEnemy, damage); 

            bigEnemy.HarmDamage(damage);

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
        else if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET)
        {
            if(targetUnit.gameObject != this.initData.targetObj)
            {
                return;
            }

            ShowSkillExplosionEffectToEnemy ();

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                isTracking = true;
            }

            damage = (int)this.damage; 

            ExplosionDamage(bigEnemy, damage); 

            bigEnemy.HarmDamage (damage);
        }
        else
        {
            // The laser adjustment runs first, so NONETARGET's Life-based damage below replaces
            // it, and penetrate or pierce scaling then reduces the result.
            if (bigEnemy.EnemyInfo.Life.Count > bigEnemy.GetGameInfo.level - 1)
            {
                damage = SetLaserBeamDamage(bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1], damage);
            }

            if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET)
            {
                ShowSkillExplosionEffectToEnemy ();

                if (bigEnemy.EnemyInfo.Life.Count > bigEnemy.GetGameInfo.level - 1)
                {
                    damage = (int)(bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1] * damageRate);
                }
            }

            if(projectileDamageType == eProjectileDamageType.PENETRATE)
            {
                damage = (int)(damage * penetrateAtkRate);
            }

            if(projectileDamageType == eProjectileDamageType.PIERCING)
            {
                if(shortRange == false)
                {
                    shortRange = true;
                }
                else
                {
                    damage = (int)(damage * (1.0f - piercingReduceRate));
                }
            }

            ExplosionDamage(bigEnemy, damage); 

            bigEnemy.HarmDamage(damage);

            if (bigEnemy.GetGameInfo.life > 0)
            {
                ShowHitEffectToEnemy(targetUnit, true);
            }

            SetTotalDamage(damage);

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
    }

    /// <summary>
    /// Uses the boss field, which the caller sets from the current boss. The hit is ignored while
    /// the boss is inactive or while any of its colliders has its centre above the top of the
    /// screen.
    /// </summary>
    void BossDamage(int damage)
    {
        if (unitControlManagerInstance == null)
        {
            return;
        }

        if (boss == null)
        {
            return;
        }

        if (boss.gameObject.activeSelf == false)
        {
            return;
        }

        if (boss.collisionCollider != null)
        {
            for (int i = 0; i < boss.collisionCollider.Length; ++i)
            {
                // A single collider still above the screen cancels the whole hit, so a boss that
                // is only partly on screen takes no damage.
                if (boss.collisionCollider[i].bounds.center.y > unitControlManagerInstance.gameCamera.nativeResolutionHeight)
                {
                    return;
                }
            }
        }

        // An unhittable boss takes no damage, but it still absorbs shots that are neither
        // penetrating nor piercing.
        if (boss.UnHitable)
        {
            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }

            return;
        }

        bossHitPosition = gameObject.transform.position;

        // SKILLEFFECT_TARGET shots play an explosion, deal this.damage and, unless they penetrate
        // or pierce, start the tracking countdown instead of ending now.
        if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET)
        {
            bossHitPosition.z = bossHitPosition.z - 200;

            hfEffectManagerInstance.PlayEffect("Explosion", true, null, bossHitPosition, Vector3.zero, Vector3.one);

            gameSceneManagerInstance.gameSound.PlayOneShotAudio("Hit", eSoundType.FX);

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                isTracking = true;
            }

            damage = (int)this.damage;

            boss.HarmDamage(damage);
        }
        else
        {               
            // Order of steps: laser adjustment, pierce reduction, penetrate scaling, then the
            // create-type base. For KILL and NONETARGET that base replaces the scaled value, so
            // those shots are not reduced by pierce or penetrate against a boss.
            if (boss.BossInfo.Life.Count > boss.GetGameInfo.level - 1)
            {
                damage = SetLaserBeamDamage(boss.BossInfo.Life[boss.GetGameInfo.level - 1], damage);
            }

            if(projectileDamageType == eProjectileDamageType.PIERCING)
            {
                if(shortRange == false)
                {
                    shortRange = true;
                }
                else
                {
                    damage = (int)(damage * (1.0f - piercingReduceRate));
                }
            }

            if(projectileDamageType == eProjectileDamageType.PENETRATE)
            {
                damage = (int)(damage * penetrateAtkRate);
            }

            if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET)
            {
                if (boss.BossInfo.Life.Count > boss.GetGameInfo.level - 1)
                {
                    damage = (int)(boss.BossInfo.Life[boss.GetGameInfo.level - 1] * damageRate);
                }
            }
            else if (projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL)
            {
                damage = (int)(this.damage);
            }
            
            boss.HarmDamage(damage);

            SetTotalDamage(damage);

            // The z offset is added only when the boss survives. The SKILLEFFECT_KILL explosion
            // below therefore appears at the unshifted position when the hit was fatal.
            if (boss.GetGameInfo.life > 0)
            {
                bossHitPosition.z = bossHitPosition.z - 200;

                gameSceneManagerInstance.gameSound.PlayOneShotAudio("Hit", eSoundType.FX);

                if (projectileCreateType != eProjectileCreateType.SKILLEFFECT)
                {
                    hfEffectManagerInstance.PlayEffect("Hit_02", true, null, bossHitPosition, Vector3.zero, Vector3.one);
                }
            }
            
            if(projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL)
            {
                hfEffectManagerInstance.PlayEffect("Explosion", true, null, bossHitPosition, Vector3.zero, Vector3.one);
            }

            if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
            {
                ForceDie();
            }
        }
    }

	/// <summary>
	/// Damages the main character unless the stage is clear, the character is missing, a skill is
	/// active or either invincibility flag is set. In those cases it returns before ForceDie, so
	/// the shot is not used up.
	/// </summary>
	void MainCharacterDamage(int damage) {
        if (gameSceneManagerInstance.isClear)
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

        if (unitControlManagerInstance.MainCharacter.ActSkill)
        {
            return;
        }

        if (unitControlManagerInstance.MainCharacter.Unbeatable)
        {
            return;
        }

        if (unitControlManagerInstance.MainCharacter.UnbeatableBySkill)
        {
            return;
        }

        // Pierce reduction comes before penetrate scaling, and shortRange is the same flag used
        // against enemies, so an earlier enemy hit already counts as the first hit.
        if (projectileDamageType == eProjectileDamageType.PIERCING)
        {
            if(shortRange == false)
            {
                shortRange = true;
            }
            else
            {
                damage = (int)(damage * (1.0f - piercingReduceRate));
            }
        }
       
        if(projectileDamageType == eProjectileDamageType.PENETRATE)
        {
            damage = (int)(damage * penetrateAtkRate);
        }

        unitControlManagerInstance.MainCharacter.HarmDamage(damage);

        if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
        {
            ForceDie();
        }
	}

	/// <summary>
	/// Splash damage for EXPLORSION shots. damage times explosionDamageRate reaches every enemy and
	/// big enemy within damageRadius of the centre, measured in x and y. The centre unit is in its
	/// own list at distance 0, so it takes the splash as well as the caller's direct hit.
	/// </summary>
	void ExplosionDamage(BaseUnit center, int damage)
	{
		if (projectileDamageType != eProjectileDamageType.EXPLORSION)
        {
			return;
        }

		if (unitControlManagerInstance == null)
        {
			return;
		}

        // Truncated once, then used for every unit: 90 * 0.5 gives 45 to each unit in range.
        damage = (int)(damage * explosionDamageRate);

		ShowExplosionEffect(null, center.gameObject.transform.position, Vector3.one);

		if (unitControlManagerInstance.EnemyList != null && unitControlManagerInstance.EnemyList.Count > 0) 
        {
			foreach(Enemy enemy in unitControlManagerInstance.EnemyList) 
            {
                if (enemy == null)
                {
                    continue;
                }

				Vector3 epos = enemy.transform.position;
				Vector3 cpos = center.gameObject.transform.position;
					
				// z is zeroed so that depth differences between units do not change the distance.
				epos.z = 0;
				cpos.z = 0;

				// Example: with a radius of 150, a unit 120 away takes the splash and one 200 away
				// is skipped.
				if (initData.damageRadius < Vector3.Distance(cpos, epos))
                {
                    continue;
                }

				ShowExplosionEffect(null, enemy.transform.position, Vector3.one);

				enemy.HarmDamage(damage);
			}                                                 
		}

		if (unitControlManagerInstance.BigEnemyList != null && unitControlManagerInstance.BigEnemyList.Count > 0) 
        {
			foreach(BigEnemy bigEnemy in unitControlManagerInstance.BigEnemyList) 
            {
                if (bigEnemy == null)
                {
                    continue;
                }
				
				Vector3 epos = bigEnemy.gameObject.transform.position;
				Vector3 cpos = center.gameObject.transform.position;

				epos.z = 0;
				cpos.z = 0;
				
				if (initData.damageRadius < Vector3.Distance(cpos, epos))
                {
                    continue;
                }

				ShowExplosionEffect(null, bigEnemy.transform.position, Vector3.one);

				bigEnemy.HarmDamage(damage);
			}
		}
    }

    /// <summary>
    /// Plays explosionEffectName only in the in-game scene and only when a name is set, with z
    /// moved 200.
    /// </summary>
    void ShowExplosionEffect(Transform parent, Vector3 pos, Vector3 scale)
    {
        if (dataManagerInstance.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
        {
            return;
        }

        if (explosionEffectName == string.Empty)
        {
            return;
        }

        pos.z = pos.z - 200;

        hfEffectManagerInstance.PlayEffect(explosionEffectName, true , null, pos, Vector3.zero, scale);
    }

    /// <summary>
    /// Turns a REFRACTION shot by a random 10 to 35 degrees to the left or right, and makes its new
    /// local up the state machine's travel direction. Turns add up over hits, since each rotation
    /// starts from the current orientation.
    /// </summary>
    void Refraction()
    {
        if (projectileActionType != eProjectileActionType.REFRACTION)
        {
            return;
        }

        refractionState = Random.Range(0, 2);

        if (refractionState == 0)
        {
            refractionAngle = Random.Range(-35.0f, -10.0f);
        }
        else if (refractionState == 1)
        {
            refractionAngle = Random.Range(10.0f, 35.0f);
        }

        this.transform.Rotate(0, 0, refractionAngle, Space.Self);

        refraction = this.transform.up;
        
        stateMachine.SetObjectValue("Dir".GetHashCode(), refraction);
    }

    /// <summary>
    /// Decides what a contact means based on the owner. A null owner uses this.damage and routes by
    /// the target's unit type. Player-side owners use layers, attack power and properties.
    /// Enemy-side owners can hurt only the main character.
    /// </summary>
    void CheckCollision(BaseUnit targetUnit)
    {
        if (this.initData.owner == null)
        {
            // The ownerless branch applies no layer, screen-life or property check, so it can hit
            // either side.
            collisionDamage = (int)this.damage;

            if (targetUnit.unitType == eUnitType.MAINCHARACTER)
            {
            	MainCharacterDamage(collisionDamage);
            }
           	else if (targetUnit.unitType == eUnitType.ENEMY)
            {
				EnemyDamage(targetUnit, collisionDamage);
            }
            else if (targetUnit.unitType == eUnitType.BIG_ENEMY)
            {
                BigEnemyDamage(targetUnit, collisionDamage);
            }
        }
        else if (this.initData.owner.unitType == eUnitType.MAINCHARACTER || 
                 this.initData.owner.unitType == eUnitType.SUBCHARACTER || 
                 this.initData.owner.unitType == eUnitType.WEAPONPARTS || 
                 this.initData.owner.unitType == eUnitType.SUB_WEAPON)
        {
            if (unitControlManagerInstance == null)
            {
                return;
            }
    
            // Player shots do nothing once the player's life in the in-game data is zero or less.
            if(dataManagerInstance.GetInGameData.currentLife <= 0)
            {
                return;
            }

            if (targetUnit.gameObject.layer == (int)GlobalLayer.PROJECTILE_ENEMY_LAYER)
            {
                projectile = targetUnit as Projectile;

                if (projectile != null)
                {
                    // Skill shots destroy enemy-owned or ownerless bullets and then carry on, so
                    // the damage steps below still run for this contact.
                    if (projectileCreateType == eProjectileCreateType.SKILLEFFECT || 
                        projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL || 
                        projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET ||
                        projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET)
                    {
                        if(projectile.initData.owner == null || 
                           projectile.initData.owner.unitType == eUnitType.ENEMY || 
                           projectile.initData.owner.unitType == eUnitType.ENEMY_PART ||
                           projectile.initData.owner.unitType == eUnitType.BOSS)
                        {
                            projectile.ForceDie();
                        }
                    }

                    // DESTROY_BULLET shots remove only enemy-owned bullets and stop there. On any
                    // other layer they return at once, so they never deal damage.
                    if(projectileDamageType == eProjectileDamageType.DESTROY_BULLET)
                    {
                        if (projectile.initData.owner != null &&
                            (projectile.initData.owner.unitType == eUnitType.ENEMY || 
                             projectile.initData.owner.unitType == eUnitType.ENEMY_PART ||
                             projectile.initData.owner.unitType == eUnitType.BOSS))
                        {
                            projectile.ForceDie();

                            return;
                        }
                    }
                }
            }
            else
            {
                if(projectileDamageType == eProjectileDamageType.DESTROY_BULLET)
                {
                    return;
                }
            }


            // Base damage is read at the moment of impact from the current attack power of the
            // owner's slot in the manager, not from this.damage. If that slot is empty,
            // collisionDamage keeps its previous value.
            if (this.initData.owner.unitType == eUnitType.MAINCHARACTER)
            {
                if (unitControlManagerInstance.MainCharacter != null)
                {
                    collisionDamage = (int)(unitControlManagerInstance.MainCharacter.GetGameInfo.attackPower);
                }
            }
            else if (this.initData.owner.unitType == eUnitType.SUBCHARACTER)
            {
                if (unitControlManagerInstance.SubCharacter != null)
                {
                    collisionDamage = (int)(unitControlManagerInstance.SubCharacter.GetGameInfo.attackPower);
                }
            }
            else if (this.initData.owner.unitType == eUnitType.WEAPONPARTS)
            {
                if (unitControlManagerInstance.AddWeapon != null)
                {
                    collisionDamage = (int)(unitControlManagerInstance.AddWeapon.GetGameInfo.attackPower);
                }
            }
            else if (this.initData.owner.unitType == eUnitType.SUB_WEAPON)
            {
                collisionDamage = (int)(this.initData.owner.AtkPower);
            }

            // For main-character laser beams with WIDE_LASER, a fixed per-hit value from the
            // character replaces attack power.
            if (projectileActionType == eProjectileActionType.LASER_BEAM)
            {
                if(unitControlManagerInstance.MainCharacter != null)
                {
                    if (unitControlManagerInstance.MainCharacter.BuffType.Contains(eSKILL.WIDE_LASER))
                    {
                        collisionDamage = unitControlManagerInstance.MainCharacter.laserBeamDps;
                    }
                }
            }

            if (targetUnit.gameObject.layer == (int)GlobalLayer.PARTS_ENEMY_LAYER || 
                targetUnit.gameObject.layer == (int)GlobalLayer.ENEMY_LAYER)
            {
                // When the properties match, damage is multiplied by the character's
                // PropertyDamage: 50 with a factor of 2 gives 100. When they differ, the
                // character's propertyPower replaces it. When either side has no property, nothing
                // changes.
                if (this.property != eUnitProperty.NONE && targetUnit.property != eUnitProperty.NONE && this.property == targetUnit.property)
                {
                    if(unitControlManagerInstance.MainCharacter != null)
                    {
                        collisionDamage *= unitControlManagerInstance.MainCharacter.CharacterInfo.PropertyDamage;
                    }
                }
                else if (this.property != eUnitProperty.NONE && targetUnit.property != eUnitProperty.NONE && this.property != targetUnit.property)
                {
                    if(unitControlManagerInstance.MainCharacter != null)
                    {
                        collisionDamage = (int)(unitControlManagerInstance.MainCharacter.GetGameInfo.propertyPower); 
                    }    
                }

                EnemyDamage(targetUnit, collisionDamage);

                // Refraction follows every enemy, big enemy or boss hit, including hits that were
                // ignored as off-screen, and it does nothing for other action types.
                Refraction();
            }

            if (targetUnit.gameObject.layer == (int)GlobalLayer.BIG_ENEMY_LAYER)
            {
                BigEnemyDamage(targetUnit, collisionDamage);

                Refraction();
            }

            if (targetUnit.gameObject.layer == (int)GlobalLayer.BOSS_LAYER)
            {
                boss = unitControlManagerInstance.CurrentBoss;

                BossDamage(collisionDamage);

                Refraction();
            }
        }
        else if (this.initData.owner.unitType == eUnitType.ENEMY || 
                 this.initData.owner.unitType == eUnitType.ENEMY_PART ||
                 this.initData.owner.unitType == eUnitType.BOSS ||
                 this.initData.owner.unitType == eUnitType.BIG_ENEMY)
        {
            // Only the main character and weapon parts are valid targets, and only the main
            // character can actually take damage below.
            if(targetUnit == null)
            {
                return;
            }

            if(targetUnit.unitType != eUnitType.MAINCHARACTER && targetUnit.unitType != eUnitType.WEAPONPARTS)
            {
                return;
            }

            if(unitControlManagerInstance == null || unitControlManagerInstance.MainCharacter == null)
            {
                return;
            }

            // Whatever the target, the property is compared with the main character's. A match
            // destroys the shot without dealing damage.
            if (this.property == unitControlManagerInstance.MainCharacter.property)
            {
                if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
                {
                    ForceDie();
                }
            }
            else
            {
                if (targetUnit.unitType == eUnitType.MAINCHARACTER)
                {
                    if(this.initData.owner.unitType == eUnitType.ENEMY || this.initData.owner.unitType == eUnitType.ENEMY_PART)
                    {
                        enemy = this.initData.owner as Enemy;

                        if(enemy == null)
                        {
                            return;
                        }

                        if(enemy.EnemyInfo == null)
                        {
                            return;
                        }

                        // Enemy damage comes from the owner's current attack power. For BOSS
                        // owners it is taken from the manager's current boss instead of the owner
                        // reference.
                        collisionDamage = (int)(enemy.GetGameInfo.attackPower);
                    }
                    else if(this.initData.owner.unitType == eUnitType.BIG_ENEMY)
                    {
                        bigEnemy = this.initData.owner as BigEnemy;

                        if(bigEnemy == null)
                        {
                            return;
                        }

                        if(bigEnemy.EnemyInfo == null)
                        {
                            return;
                        }

                        collisionDamage = (int)(bigEnemy.GetGameInfo.attackPower);
                    }
                    else if(this.initData.owner.unitType == eUnitType.BOSS)
                    {
                        boss = unitControlManagerInstance.CurrentBoss;

                        if(boss == null)
                        {
                            return;
                        }

                        if(boss.BossInfo == null)
                        {
                            return;
                        }

                        collisionDamage = (int)(boss.GetGameInfo.attackPower);
                    }
                    
                    MainCharacterDamage(collisionDamage);
                }
            }
        }
    }

    /// <summary>
    /// True only when the assigned target exists, is active and lies at least 20 units inside every
    /// screen edge.
    /// </summary>
    bool IsTargetInArea()
    {
        if(this.initData.targetObj == null)
        {
            return false;
        }

        if(this.initData.targetObj.activeSelf == false)
        {
            return false;
        }

        if(unitControlManagerInstance == null)
        {
            return false;
        }

       if (this.initData.targetObj.transform.position.x < 20.0f ||
            this.initData.targetObj.transform.position.x > unitControlManagerInstance.gameCamera.nativeResolutionWidth - 20.0f ||
            this.initData.targetObj.transform.position.y < 20.0f ||
            this.initData.targetObj.transform.position.y > unitControlManagerInstance.gameCamera.nativeResolutionHeight - 20.0f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts down a held cast. When the count ends, it marks the shot as fired and detaches it
    /// from its parent. A SHOW_UI shot is then removed; any other shot gets its FX and colliders
    /// back, turns its machine on, pushes its state and starts the Move animation and launch sound.
    /// </summary>
    void CheckCastingTime()
    {
        if (castState)
        {
            if (castingTime > 0.0f)
            {
                castingTime = castingTime - GameTimer.smoothDeltaTime;

                if (castingTime <= 0.0f)
                {
                    castState = false;

                    isFireProjectile = true;

                    // With the parent cleared, the shot keeps its world position and stops
                    // following whatever it was attached to during the cast.
                    this.transform.parent = null;

                    if (projectileCreateType == eProjectileCreateType.SHOW_UI)
                    {
                        ForceDie();
                    }
                    else
                    {
                        ShowFXProjectileObj(true);

                        stateMachine.enabled = true;

                        SetStateMachine();

                        if (unitObject != null && unitObject.enabled == true)
                        {
                            unitObject.SetBool("Move", true);
                        }

                        gameSceneManagerInstance.gameSound.PlayOneShotAudio(soundFXName, eSoundType.FX);
                    }
                }
            }
        }
    }

    /// <summary>
    /// In the main UI scene, only the UI obstacle layer matters, and it removes the shot. In game,
    /// obstacles can stop enemy shots, and any other BaseUnit contact goes to CheckCollision.
    /// TEMP_OBJECT contacts are ignored in both scenes.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other == null)
        {
            return;
        }

        if (other.gameObject.layer == (int)GlobalLayer.TEMP_OBJECT)
        {
            return;
        }

        if (dataManagerInstance == null)
        {
            Debug.Log("GameObject name " + gameObject.name);
        }

        if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
        {
            if (other.gameObject.layer == (int)GlobalLayer.OBSTACLE_UI_LAYER)
            {
                ForceDie();
            }
        }
        else if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
        {
            // An inactive collider is ignored, so a contact with it neither deals damage nor ends
            // the shot.
            if (other.gameObject.activeSelf == false)
                return;

            // Obstacle contacts never reach CheckCollision, and laser beams and penetrating or
            // piercing shots always pass through obstacles.
            if (other.gameObject.layer == (int)GlobalLayer.OBSTACLE_LAYER)
            {
                if (projectileActionType != eProjectileActionType.LASER_BEAM)
                {
                    if (projectileDamageType != eProjectileDamageType.PENETRATE && projectileDamageType != eProjectileDamageType.PIERCING)
                    {
                        // Obstacles stop only non-laser, non-penetrating enemy shots. Player and
                        // ownerless shots pass through them.
                        if (this.initData.owner != null &&
                            (this.initData.owner.unitType == eUnitType.ENEMY ||
                            this.initData.owner.unitType == eUnitType.ENEMY_PART ||
                            this.initData.owner.unitType == eUnitType.BIG_ENEMY ||
                            this.initData.owner.unitType == eUnitType.ENEMY_SUMMON ||
                            this.initData.owner.unitType == eUnitType.BOSS))
                        {

                            // The effect is placed on the obstacle's position, not on the
                            // projectile's.
                            hfEffectManagerInstance.PlayEffect("Hit_3D", true, null, other.gameObject.transform.position, Vector3.zero, Vector3.one);

                            gameSceneManagerInstance.gameSound.PlayOneShotAudio("Hit", eSoundType.FX);

                            ForceDie();
                        }
                    }

                }
                
            }
            else
            {

                // Contacts without a BaseUnit are ignored.
                BaseUnit targetUnit = other.GetComponent<BaseUnit>();

                if (targetUnit != null)
                {
                    CheckCollision(targetUnit);
                }
            }
        }
    }

    /// <summary>
    /// Repeats hits for PENETRATE shots while they overlap. Time from every overlapping collider
    /// goes into one timer, so with a term of 0.2 and two targets the timer fills about twice as
    /// fast. Each time it crosses the term, the hit goes to whichever collider made the crossing
    /// call, and the timer resets.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other == null)
        {
            return;
        }

        if (other.gameObject.activeSelf == false)
        {
            return;
        }

        if (projectileDamageType != eProjectileDamageType.PENETRATE)
        {
            return;
        }

        penetrateBaseTime = penetrateBaseTime + GameTimer.smoothDeltaTime;

        if (penetrateBaseTime >= penetrateTerm)
        {
            BaseUnit targetUnit = other.GetComponent<BaseUnit>();
            
            if (targetUnit != null)
            {
                CheckCollision(targetUnit);
            }

            penetrateBaseTime = 0.0f;
        }
    }

    float fxValueTime = 0.0f;

    /// <summary>
    /// Turns an FX_EFFECT shot off once its timer reaches fxShowTime. Because the check comes
    /// before the increment, the shot turns off one frame after the limit is reached. The timer is
    /// reset only on expiry.
    /// </summary>
    void CheckFXProjecitle()
    {
        if (projectileCreateType != eProjectileCreateType.FX_EFFECT)
        {
            return;
        }

        if (fxValueTime >= fxShowTime)
        {
            fxValueTime = 0.0f;

            SetFire(false);

            return;
        }

        fxValueTime = fxValueTime + GameTimer.smoothDeltaTime;
    }

    /// <summary>
    /// Removes shots that leave the play area. Laser beams and SKILLEFFECT shots are exempt. The
    /// margin depends on the create type and the scene.
    /// </summary>
    void IsInArea()
    {   
        if (projectileActionType == eProjectileActionType.LASER_BEAM || 
            projectileCreateType == eProjectileCreateType.SKILLEFFECT)
        {
            return;
        }

        if (unitControlManagerInstance == null)
        {
            return;
        }

        if(projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET ||
            projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL ||
            projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET)
        {
            // Targeted skill shots get a 400-unit margin on every side, so they can curve back in
            // from well outside the screen.
            if (transform.position.x <= -400.0f || 
                transform.position.x >= unitControlManagerInstance.gameCamera.nativeResolutionWidth + 400.0f || 
                transform.position.y <= -400.0f ||
                transform.position.y >= unitControlManagerInstance.gameCamera.nativeResolutionHeight + 400.0f)
            {
                ForceDie();
            }

            // Ends a tracking shot targetTime seconds after its hit and sets the timer back to 0.4
            // for next time.
            if(isTracking)
            {
                targetTime = targetTime - GameTimer.smoothDeltaTime;

                if(targetTime <= 0.0f)
                {
                    ForceDie();

                    targetTime = 0.4f;

                    isTracking = false;
                }
            }
        }
        else if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
        {
            // In game, the margins are 40 units to the left and right, 100 below and 50 above the
            // screen.
            if (transform.position.x < -40.0f || 
                transform.position.x >= unitControlManagerInstance.gameCamera.nativeResolutionWidth + 40.0f || 
                transform.position.y < - 100.0f ||
                transform.position.y >= unitControlManagerInstance.gameCamera.nativeResolutionHeight + 50.0f)
            {
                ForceDie();
            }
        }
        else if (dataManagerInstance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
        {
            // In the main UI scene only y is checked, and the upper limit is 250 units below the
            // top of the screen.
            if (transform.position.y < - 100.0f || 
                transform.position.y >= unitControlManagerInstance.gameCamera.nativeResolutionHeight - 250.0f)
            {
                ForceDie();
            }
        }
    }

    /// <summary>
    /// Keeps a main-character laser beam's collider enabled only while the character is attacking,
    /// and only in the in-game scene.
    /// </summary>
    void SetLaserBeamCollider()
    {
        if (projectileActionType != eProjectileActionType.LASER_BEAM)
        {
            return;
        }

        if (dataManagerInstance.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
        {
            return;
        }

        if (initData.owner.unitType != eUnitType.MAINCHARACTER)
        {
            return;
        }

        if (mainCollider == null)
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

        mainCollider.enabled = unitControlManagerInstance.MainCharacter.IsAttack;
    }

    /// <summary>
    /// Does nothing while the game timer is paused. The casting countdown runs first because a held
    /// cast is not yet fired. Fired shots then run the bounds, speed, trail, FX-lifetime and
    /// timed-removal steps in that order, and any of them may call ForceDie.
    /// </summary>
    void LateUpdate() 
    {
        if (GameTimer.Pause)
        {
           return;
        }

        CheckCastingTime();

        if (isFireProjectile == false)
        {
            return;
        }

        IsInArea();
        RocketUpdata();
        ChangeMoveSpeedUpdata();

        if (trailRenderer != null)
        {
            trailRendererTime = trailRendererTime -GameTimer.smoothDeltaTime;

            // After SetFire or StartCasting set the trail to zero, the prefab length is restored
            // once the countdown ends, and the countdown then starts again from that length.
            if (trailRendererTime <= 0)
            {
                trailRenderer.time = trailRendererBaseTime;

                trailRendererTime  = trailRendererBaseTime;
            }
        }

        CheckFXProjecitle();

        if (this.DestroyTime > 0)
        {
            this.DestroyTime -= GameTimer.smoothDeltaTime;

            if (this.DestroyTime <= 0)
            {
                ForceDie();
            }
        }
    }
}
