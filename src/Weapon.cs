/*
 * Spawns and fires projectiles from a set of slots every frame once CreateWeapon has supplied a
 * WeaponData and Equiped is set true. LateUpdate gates firing on the owner being active, the
 * weapon being equipped, the owner not being stunned and the start delay having run out. Fire then
 * dispatches by launch type, while laser beams are spawned only once, inside CreateWeapon. Each
 * spawn goes through MakeProjectile, which reuses a pooled projectile or creates one, picks a
 * target and works out a rotation. SetProjectileData then places the projectile and fires it,
 * reading the projectile and targetRotation fields that MakeProjectile just wrote.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// The prefab name is appended to this folder to build the Resources.Load path used by
    /// CreateProjectile.
    /// </summary>
    private const string PROJECTILE_PATH = "Prefabs/Projectile/"; // 프리팹 파일이 위치한 경로

    /// <summary>
    /// Per-instance weapon parameters passed to CreateWeapon and kept by reference in wData. The
    /// level is 1-based: level 1 reads index 0 of every per-level array in this class and in the
    /// slot data.
    /// </summary>
    public class WeaponData
    {
        public string prefabName;  // 프리팹이름
        public eWeaponShotType shotType;    // 발사 타입 ( 연사, 스킵 )
        public int level;          // 무기 레벨
        public float fireSpeed;    // 발사 속도
        public BaseUnit ownerUnit; // 주인 정보
        public int shotCount;    // 스킵 발사 개수
        public float skipTime;    // 스킵 텀 시간
    }

    /// <summary>
    /// Configuration for one spawn point. Its arrays are indexed by weapon level minus one. Its
    /// private timers are used only by the ACTION_SLOT path, which gives each slot an independent
    /// rhythm.
    /// </summary>
    [System.Serializable]
    public class ProjectileSlotData
    {
        public Transform slot;
        public bool isRotFromParent;
        public bool isStick;    // 붙여서 같이 이동하기위해 프로젝트타일의 부모를 슬롯으로 세팅함, 각도는 프로젝타일을 회전하지 않음 초기 로테이션각도에 고정됨
        public bool isStickRoate;   // isStick 가 체크되었을때 각도 회전 여부
        public float angle;
        public eWeaponLaunchType launchType;    // 슬롯별 발사 타입 (타겟팅 여부 판단)
        public eWeaponShotType shotType;
        public float fireDelayTime = 0.0f;

        /// <summary>
        /// Seconds between shots for this slot at each level, despite the name: CurrentTime
        /// accumulates until it reaches this value. A slot whose array is shorter than the weapon
        /// level is skipped by MakeProjecitleByActionSlot.
        /// </summary>
        public float[] fireSpeed;

        /// <summary>
        /// Read only when this slot's shotType is SKIP. shotCount gives the shots per burst and
        /// skipTime gives the pause after a burst, both per level.
        /// </summary>
        public int[] shotCount;
        public float[] skipTime;
      
        public float[] projectileMoveSpeed;
        public float[] projectileDamageRadius;
        public string[] projectilePrefabName;

        /// <summary>
        /// When set, MakeProjectile passes changeTime and the changeSpeedByLevel entry to the
        /// projectile. That entry is indexed by the owner's game info level, not the weapon level.
        /// </summary>
        public bool doChangeSpeed;
        public float changeTime;
        public float[] changeSpeedByLevel;
             
        /// <summary>
        /// Copied onto the projectile's DestroyTime on every spawn from this slot.
        /// </summary>
        public float destroyTime;
        
        /// <summary>
        /// Passed to the projectile's SetChangeAngleData on every spawn from this slot.
        /// </summary>
        public string pathName;

        /// <summary>
        /// Per-slot timers for ACTION_SLOT firing. All three are reset by InitSlotCurrentSkipTime
        /// whenever Equiped changes.
        /// </summary>
        private float currentTime;
        private float currentSkipTime;
        private int currentShotCount;
        public Animation slotAnimation;

        /// <summary>
        /// Grows from zero each frame. The slot does not fire until this value exceeds
        /// fireDelayTime.
        /// </summary>
        public float CurrentDelayTime { get; set; }

        public float CurrentTime
        {
            get { return currentTime; }
            set { currentTime = value; }
        }

        public float CurrentSkipTime
        {
            get { return currentSkipTime; }
            set { currentSkipTime = value; }
        }

        public int CurrentShotCount
        {
            get { return currentShotCount; }
            set { currentShotCount = value; }
        }
    }

    /// <summary>
    /// Sweep offset that SetProjectileData adds to each projectile's rotation. CheckAutoRotate
    /// advances it once per volley, not once per frame.
    /// </summary>
    [System.Serializable]
    public struct AutoRotate
    {
        public bool doRotate;          // true이면 회전
        public bool repeat;            // true이면 끝 각도 도달시 다시 앞의 각도로 돌아옴
        /// <summary>
        /// Degrees added per volley. Its sign sets which way the sweep runs from startAngle towards
        /// endAngle.
        /// </summary>
        public float angleTerm;        // 회전 속도
        public float startAngle;       // 시작 각도
        public float endAngle;         // 끝 각도
    }

    /// <summary>
    /// An empty name turns off the fire effect. ShowFireEffect and OffFireEffectAll both return
    /// early in that case.
    /// </summary>
    public string fireEffectName = string.Empty;       // 프로젝타일 발사 이펙트
    /// <summary>
    /// Subtracted from the projectile spawn position to give the effect position.
    /// </summary>
    public Vector3 fireEffectPos = Vector3.zero;       // 이펙트 보정 위치
    public Vector3 fireEffectScale = Vector3.one;      // 이펙트 보정 사이즈
    public string fireSoundName = string.Empty;        // 프로젝타일 발사 사운드

    public eWeaponLaunchType weaponLaunchType;    // 무기 사용 타입
    public ProjectileSlotData[] projectileSlotData;   // 투사체 생성 슬롯 데이터
    /// <summary>
    /// Number of leading slots fired at each level. It is read at level minus one in CreateWeapon
    /// and clamped to the number of slots.
    /// </summary>
    public int[] actSlotCount;  // 각 레벨에서 발사 슬롯수
    /// <summary>
    /// LateUpdate counts this down each frame until it reaches zero or below, so the value is used
    /// up. orignFireDelayTime keeps the value captured in CreateWeapon.
    /// </summary>
    public float fireDelayTime;   // 시작 후 발사 딜레이시간
    public AutoRotate autoRotateInfo; // 탄환 회전 정보
    public float[] castingTime;  // 캐스팅 홀드 시간

    public int prcreateProjectileCount; // 미리 생성할 탄수

    private Animation animationController;

    /// <summary>
    /// Starts at startAngle minus angleTerm, so the first CheckAutoRotate step lands exactly on
    /// startAngle. For example, with startAngle 0 and angleTerm 10 it starts at -10, and the first
    /// volley uses 0.
    /// </summary>
    private float autoRotateAngle;              // 자동회전각도
    /// <summary>
    /// Only ever +1 or -1. It multiplies angleTerm in CheckAutoRotate.
    /// </summary>
    private int repeatRotateDirection;          // 자동회전 방향(+1, -1)
    /// <summary>
    /// Seconds accumulated towards the next volley. Setting it to wData.fireSpeed makes the next
    /// call fire immediately, because one more frame pushes it past the threshold.
    /// </summary>
    private float fireTime;                     // 연사 타이머
    /// <summary>
    /// SKIP-mode state: fireCount counts the volleys fired in the current burst, and fireSkipTime
    /// measures the pause after it.
    /// </summary>
    private float fireSkipTime;                 // 스킵 타이머
    private int fireCount;                      // 스킵 발사수

    private Animator weaponAnimator;
    /// <summary>
    /// Used as the z of every projectile that SetProjectileData positions. It is changed only
    /// through SetProjectileDepth.
    /// </summary>
    private float projectileDepth        = 1000.0f;               // 프로젝타일 깊이(z)
    private Projectile.InitData pInitData = null;           // 프로젝타일 생성 정보
    /// <summary>
    /// The most recently spawned projectile. It is shared by MakeProjectile, IsTargetInArea,
    /// SetProjectileData and the firing loops, so each must act on it before the next spawn
    /// overwrites it.
    /// </summary>
    private Projectile projectile;                          // 생성한 프로젝타일
    private Vector3 zeroPosition    = Vector3.zero;         // 원점 위치
    /// <summary>
    /// Z rotation in degrees. MakeProjectile resets it from the slot angle on each spawn, it may be
    /// adjusted for targeting or owner side, and SetProjectileData applies it.
    /// </summary>
    private float targetRotation;           // 회전각도를 타겟팅 할때 각도저장
    private Vector3 position;               // 위치 포인터
    private Vector3 worldPos;               // 월드 위치 포인터
    private Vector3 localPos;               // 로컬 위치 포인터
    private string projectilePrefabPath;            // 프로젝타일 프리팹 경로와 이름
    private GameObject projectileObj;       // 프리팹이 로드된 Obj
    /// <summary>
    /// Scratch values for Angle, kept as fields rather than locals.
    /// </summary>
    private float x;
    private float y;
    private float rDir;                   // 타겟팅시 회전각도
    private Effect fireEfffect;

    // Manager
    private UnitControlManager ucMng;
    private DataManager dataMng;
    private HFEffectManager effectMng;
    private UnitManager unitMng;
    private GameSound gameSound;

    /// <summary>
    /// Lowered by 0.01 for every projectile MakeProjectile spawns, so successive projectiles get
    /// different pivot depths. It is reset to 0.01 by InitInstance and whenever LateUpdate finds
    /// the weapon idle.
    /// </summary>
    private float pivotDepth = 0.01f;   // 프로젝타일 피벗 깊이

    private WeaponData wData = null; // 무기의 정보

    public WeaponData WeaponInfo
    {
        get { return wData; }
        set { wData = value; }
    }

    private bool equiped;   // true 장착중이면
    /// <summary>
    /// The setter starts or stops the weapon's own Animation only when that animation does not play
    /// automatically. It also resets the sweep angle and the per-slot timers, and it depends on
    /// CreateWeapon having cached the managers and set wData.
    /// </summary>
    public bool Equiped
    {
        get { return equiped; }
        set 
        {
            equiped = value;

            if (null != animationController && false == animationController.playAutomatically)
            {
                if (true == value)
                {
                    if (false == animationController.isPlaying)
                        animationController.Play();
                }
                else
                {
                    animationController.Stop();
                }
            }
            
            InitAutoRotateAngle();
            // Passing the new value also plays the slots' non-automatic animations on equip and
            // stops them on unequip.
            InitSlotCurrentSkipTime(value);
        }
    }

    /// <summary>
    /// Number of slots each volley fires, set in CreateWeapon from actSlotCount. Every firing loop
    /// runs from slot 0 up to this count.
    /// </summary>
    private int slotInfoCount;  // 투사체 생성 슬롯 카운팅
    public int SlotInfoCount
    {
        get { return slotInfoCount; }
        set { slotInfoCount = value; }
    }

    /// <summary>
    /// Trigger name sent to the owner's Animator on each shot. Leaving it empty turns off the
    /// attack animation.
    /// </summary>
    private string attackAniName = string.Empty;
    public string AttackAniName
    {
        set { attackAniName = value; }
    }

    /// <summary>
    /// Copy of fireDelayTime taken in CreateWeapon, before LateUpdate starts counting the live
    /// value down.
    /// </summary>
    private float orignFireDelayTime;   // 최초 발사 딜레이시간
    public float OrignFireDelayTime
    {
        get { return orignFireDelayTime; }
    }

    /// <summary>
    /// Caches the legacy Animation of each slot and of the weapon itself for later play and stop
    /// calls. Slots with no entry, no transform or no Animation are left without a slotAnimation.
    /// </summary>
    private void Start()
    {
        if (null == projectileSlotData)
            return;

        for (int i = 0; i < projectileSlotData.Length; ++i)
        {
            if (null == projectileSlotData[i])
                continue;

            if (null == projectileSlotData[i].slot)
                continue;
            
            if (null == projectileSlotData[i].slot.animation)
                continue;

            projectileSlotData[i].slotAnimation = projectileSlotData[i].slot.animation;
        }
        animationController = animation;
    }

    /// <summary>
    /// Fetches each manager singleton only while its field is still null. It then puts the weapon
    /// back to an unequipped state, so Equiped must be set true after CreateWeapon before anything
    /// fires.
    /// </summary>
    private void InitInstance()
    {
        if (null == ucMng)
            ucMng = UnitControlManager.Instance;

        if (null == dataMng)
            dataMng = DataManager.Instance;

        if (null == effectMng)
            effectMng = HFEffectManager.Instance;

        if (null == unitMng)
            unitMng = UnitManager.Instance;

        // The sound source is taken only when a GameSceneManager exists. PlayFireSound relies on
        // it in the in-game scene.
        if (null == gameSound && null != GameSceneManager.Instance)
            gameSound = GameSceneManager.Instance.gameSound;

        pivotDepth = 0.01f;
        equiped = false;
        InitAutoRotateAngle();
        InitSlotCurrentSkipTime(false);
    }

    /// <summary>
    /// Configures the weapon from createData, and rejects null data or a negative level. For
    /// example, with actSlotCount {1,3,5} and level 2, three slots fire, but only two if just two
    /// slots are configured.
    /// </summary>
    public void CreateWeapon(WeaponData createData)
    {
        if (null == createData)
            return;

        if (createData.level < 0)
            return;

        InitInstance();

        // 무기 정보 복사
        wData = createData;
        // Primes the timer so the first volley fires on the first eligible frame.
        fireTime = wData.fireSpeed;
        slotInfoCount = actSlotCount[(wData.level - 1)];

        if (slotInfoCount > projectileSlotData.Length)
            slotInfoCount = projectileSlotData.Length;

        // Beams are spawned once here, parented to their slots, and left firing. Fire returns
        // early for these types, so no timed spawning follows.
        if (eWeaponLaunchType.LASER_BEAM == weaponLaunchType
            || eWeaponLaunchType.LASER_BEAM_TARGETED == weaponLaunchType)
        {
            MakeLaserBeam();
        }

        repeatRotateDirection = 1;
        // Same starting offset that InitAutoRotateAngle sets, applied here without its scene
        // check.
        autoRotateAngle = autoRotateInfo.startAngle - autoRotateInfo.angleTerm;

        orignFireDelayTime = fireDelayTime;

        // Attack triggers from PlayAttackAni go to the owner's animator, not to one on the weapon.
        weaponAnimator = wData.ownerUnit.unitObject;
    }

    /// <summary>
    /// Returns the first active enemy in list order whose position lies inside the native screen
    /// rectangle and within 10 units of the weapon's z. It does not look for the nearest one. For
    /// example, with the weapon at z 50, an enemy at z 55 qualifies and one at z 61 does not.
    /// Returns null if none qualifies.
    /// </summary>
    private GameObject GetGuidedEnemyTarget()
    {
        var list = ucMng.EnemyList;

        if (null != list)
        {
            var targetEnemy = list.GetEnumerator();

            while (targetEnemy.MoveNext())
            {
                var currentEnemy = targetEnemy.Current;

                if (null != currentEnemy && true == currentEnemy.gameObject.activeSelf)
                {
                    if (currentEnemy.transform.position.x >= 0.0f
                    &&  currentEnemy.transform.position.x <= ucMng.gameCamera.nativeResolutionWidth
                    &&  currentEnemy.transform.position.y >= 0.0f
                    &&  currentEnemy.transform.position.y <= ucMng.gameCamera.nativeResolutionHeight
                    && (currentEnemy.transform.position.z >= transform.position.z - 10.0f
                    &&  currentEnemy.transform.position.z <= transform.position.z + 10.0f))
                        {
                        return currentEnemy.gameObject;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Checks the target of the projectile field, not one passed in. Unlike GetGuidedEnemyTarget it
    /// tests only x and y against the screen bounds, with no z check.
    /// </summary>
    private bool IsTargetInArea()   // 화면 내에 타겟이 있는지 검사해 리턴
    {
        if(null == projectile)
            return false;

        if (null == projectile.TargetObject)
            return false;

        if (false == projectile.TargetObject.activeSelf)
            return false;

        if (projectile.TargetObject.transform.position.x < 0.0f
            || projectile.TargetObject.transform.position.x > ucMng.gameCamera.nativeResolutionWidth
            || projectile.TargetObject.transform.position.y < 0.0f
            || projectile.TargetObject.transform.position.y > ucMng.gameCamera.nativeResolutionHeight)
            return false;

        return true;
    }

    /// <summary>
    /// Atan2 takes dx first, so the angle is measured from the +y axis, and negating it turns it
    /// into Unity's counter-clockwise z rotation in degrees. For example, a target straight to the
    /// right (dx 1, dy 0) gives atan2 of pi/2, which becomes -90 and turns an upward-facing
    /// projectile to point right. A target straight above gives 0.
    /// </summary>
    float Angle(Vector3 to, Vector3 from)
    {
        x = to.x - from.x;
        y = to.y - from.y;
        rDir = Mathf.Atan2(x, y);

        return -((rDir * 180) / Mathf.PI);
    }

    /// <summary>
    /// Loads and instantiates the prefab on each call and registers the new projectile with
    /// UnitControlManager. A missing prefab returns without creating anything, and the projectile
    /// field keeps its previous value.
    /// </summary>
    private void CreateProjectile(Projectile.InitData createData)      // 프로젝타일을 생성 slot 위치에 생성한다.
    {        
        projectilePrefabPath = PROJECTILE_PATH + createData.prefabName;

        projectileObj = (GameObject)Resources.Load(projectilePrefabPath);
        if (null == projectileObj)
            return;

        projectileObj = (GameObject)Instantiate(projectileObj);

        projectile = projectileObj.GetComponent<Projectile>();
        
        // 프로젝 타일 데이터 넘기기
        projectile.Create(createData, false);

        ucMng.AddToProjectileList(projectile);
    }
    
    /// <summary>
    /// Stops only the most recent effect, since ShowFireEffect overwrites fireEfffect on every
    /// shot. Does nothing outside the in-game scene or when no effect name is set.
    /// </summary>
    public void OffFireEffectAll()
    {
        if (dataMng.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
            return;

        if (string.Empty == fireEffectName)
            return;

        if (null != fireEfffect)
        {
            effectMng.StopEffect(fireEfffect);
            fireEfffect = null;
        }
    }

    private void ShowFireEffect(Transform parent, Vector3 pos)
    {
        if (dataMng.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
            return;

        if (string.Empty == fireEffectName)
            return;

        // For example, a spawn position of (100,200,1000) with fireEffectPos (0,10,0) plays the
        // effect at (100,190,1000).
        pos -= fireEffectPos; // 이펙트 보정 위치

        fireEfffect = effectMng.PlayEffect(fireEffectName, true, null, pos, Vector3.zero, fireEffectScale);
    }

    private void PlayFireSound()
    {
        if (dataMng.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
            return;

        if (string.Empty == fireSoundName)
            return;

        // Relies on gameSound having been cached by InitInstance.
        gameSound.PlayAudio(fireSoundName, false, eSoundType.FX);
    }

    public void SetProjectileDepth(float depth)
    {
        projectileDepth = depth;
    }

    private void PlayAttackAni()
    {
        if (null == weaponAnimator || attackAniName == string.Empty)
            return;

        weaponAnimator.SetTrigger(attackAniName);
    }

    /// <summary>
    /// For each active slot, takes a projectile from the pool or creates one, and for
    /// LASER_BEAM_TARGETED picks a target. It then aims it, parents it to the slot and fires it
    /// once, with no fire effect or sound. Pooled projectiles are updated through
    /// GetProjectileInfo, while new ones are built from a fresh InitData.
    /// </summary>
    private void MakeLaserBeam()
    {
        if (null == projectileSlotData)
            return;

        for (int i = 0; i < slotInfoCount; ++i)
        {
            if (i >= slotInfoCount)
                return;

            // The pool is keyed by the hash of the level's prefab name.
            projectile = unitMng.IsInProjectilePool(projectileSlotData[i].projectilePrefabName[wData.level - 1].GetHashCode());

            if (null != projectile)   // 풀 안에 동일 이름이 있으면
            {
                projectile.GetProjectileInfo.moveSpeed = projectileSlotData[i].projectileMoveSpeed[wData.level - 1];
                projectile.GetProjectileInfo.damageRadius = projectileSlotData[i].projectileDamageRadius[wData.level - 1];
                projectile.GetProjectileInfo.owner = wData.ownerUnit;

                // Player-side owners aim at the active boss, or otherwise at the first on-screen
                // enemy. Enemy-side owners aim at the main character. Any other owner type leaves
                // the target as it was.
                if (weaponLaunchType == eWeaponLaunchType.LASER_BEAM_TARGETED)
                {
                    
                    if(projectile.Owner.unitType == eUnitType.MAINCHARACTER ||
                        projectile.Owner.unitType == eUnitType.SUBCHARACTER ||
                        projectile.Owner.unitType == eUnitType.WEAPONPARTS )
                    {
                        if (null != ucMng.CurrentBoss
                        && true == ucMng.CurrentBoss.gameObject.activeSelf)
                        {
                            projectile.GetProjectileInfo.targetObj = ucMng.CurrentBoss.gameObject;
                        }
                        else
                        {
                            projectile.GetProjectileInfo.targetObj = GetGuidedEnemyTarget();
                        }
                    }
                    else
                    {
                        if(projectile.Owner.unitType == eUnitType.ENEMY||
                            projectile.Owner.unitType == eUnitType.ENEMY_PART ||
                            projectile.Owner.unitType == eUnitType.BOSS ||
                            projectile.Owner.unitType == eUnitType.BIG_ENEMY )
                        {
                            if (null != ucMng.MainCharacter)
                            {
                                projectile.GetProjectileInfo.targetObj = ucMng.MainCharacter.gameObject;
                            }
                            else
                            {
                                projectile.GetProjectileInfo.targetObj = null;
                            }
                        }
                        
                    }
                }

            }
            else    // 풀 안에 없으면
            {
                pInitData = null;
                pInitData = new Projectile.InitData();

                // 생성에 필요한 정보 채우기
                pInitData.prefabName = projectileSlotData[i].projectilePrefabName[wData.level - 1];
                pInitData.moveSpeed = projectileSlotData[i].projectileMoveSpeed[wData.level - 1];
                pInitData.damageRadius = projectileSlotData[i].projectileDamageRadius[wData.level - 1];
                pInitData.owner = wData.ownerUnit;

                if (weaponLaunchType == eWeaponLaunchType.LASER_BEAM_TARGETED)
                {
                    if (pInitData.owner.unitType == eUnitType.MAINCHARACTER ||
                        pInitData.owner.unitType == eUnitType.SUBCHARACTER ||
                        pInitData.owner.unitType == eUnitType.WEAPONPARTS)
                    {
                        if (null != ucMng.CurrentBoss
                        && true == ucMng.CurrentBoss.gameObject.activeSelf)
                        {
                            pInitData.targetObj = ucMng.CurrentBoss.gameObject;
                        }
                        else
                        {
                            pInitData.targetObj = GetGuidedEnemyTarget();
                        }
                    }
                    else
                    {
                        if (pInitData.owner.unitType == eUnitType.ENEMY ||
                            pInitData.owner.unitType == eUnitType.ENEMY_PART ||
                            pInitData.owner.unitType == eUnitType.BOSS ||
                            pInitData.owner.unitType == eUnitType.BIG_ENEMY)
                        {
                            if (null != ucMng.MainCharacter)
                            {
                                pInitData.targetObj = ucMng.MainCharacter.gameObject;
                            }
                            else
                            {
                                pInitData.targetObj = null;
                            }
                        }
                        
                    }
                }

                projectile = unitMng.CreateProjectile(pInitData, false, false);
            }
           

            if (null == projectile)
                return;

            // The slot angle is the default. It is replaced by the aim angle only when the target
            // is on screen and higher on screen than the owner.
            targetRotation = projectileSlotData[i].angle;

            // 타겟팅
            if (null != projectile &&
                null != projectile.TargetObject  && 
                true == projectile.TargetObject.activeSelf &&
                IsTargetInArea()
                && projectile.TargetObject.transform.position.y > projectile.Owner.transform.position.y)
            {
                targetRotation = Angle(projectile.TargetObject.transform.position, projectileSlotData[i].slot.transform.position);
            }

            // Resetting to identity before the world-space Rotate keeps a pooled projectile's old
            // rotation from adding to the new one.
            projectile.transform.rotation = Quaternion.identity;    // 로테이션 초기화
            projectile.transform.Rotate(0, 0, targetRotation ,Space.World);

            // Parenting to the slot makes the beam follow the slot for its whole life.
            projectile.transform.parent = projectileSlotData[i].slot;
            projectile.transform.position = projectileSlotData[i].slot.position; // 생성 위치 슬롯으로 세팅

            projectile.SetFire(true);

            PlayAttackAni();
        }
    }

    /// <summary>
    /// Finishes a spawn made by MakeProjectile. Unless both stick flags are set, it adds the sweep
    /// offset to targetRotation, sets the world rotation, and moves the projectile to pos at
    /// projectileDepth. It then plays the effect, sound and attack trigger, and fires.
    /// </summary>
    private void SetProjectileData(Vector3 pos ,Transform effectParent,bool isStick = false,bool isStickRotate = false)
    {
        if (null == projectile)
            return;

        // With both isStick and isStickRotate set, the projectile keeps the zero local position
        // and identity local rotation that MakeProjectile gave it under the slot. It therefore
        // turns with the slot.
        if (!isStick || !isStickRotate)
        {
            // targetRotation was reset by MakeProjectile for this spawn, so the sweep offset is
            // added only once per projectile.
            if(true == autoRotateInfo.doRotate)
                targetRotation += autoRotateAngle;

            projectile.transform.rotation = Quaternion.identity;    // 로테이션 초기화
            projectile.transform.Rotate(0, 0, targetRotation, Space.World);

            localPos = pos;
            // projectileDepth is the z depth set through SetProjectileDepth; it is unrelated to
            // wData.fireSpeed.
            localPos.z = projectileDepth;
            projectile.transform.position = localPos;
        }
       
        ShowFireEffect(effectParent, localPos);

        PlayFireSound();

        PlayAttackAni();

        projectile.SetFire(true);
    }

    /// <summary>
    /// Gets a projectile for slot index, from the pool when one with the same prefab-name hash is
    /// there, otherwise newly created. It then assigns its target, speed and path data, rotation,
    /// pivot depth, lifetime and optional slot parenting. It leaves the result in projectile and
    /// targetRotation for SetProjectileData.
    /// </summary>
    private void MakeProjectile(int index)
    {
        projectile = unitMng.IsInProjectilePool(projectileSlotData[index].projectilePrefabName[wData.level - 1].GetHashCode());

        if (null != projectile)   // 풀 안에 동일 이름이 있으면
        {
            projectile.GetProjectileInfo.moveSpeed = projectileSlotData[index].projectileMoveSpeed[wData.level - 1];
            projectile.GetProjectileInfo.damageRadius = projectileSlotData[index].projectileDamageRadius[wData.level - 1];
            projectile.GetProjectileInfo.owner = wData.ownerUnit;

            // The pooled branch also counts SUB_WEAPON owners as player side. The creation branch
            // below does not.
            if(projectile.Owner.unitType == eUnitType.MAINCHARACTER ||
                projectile.Owner.unitType == eUnitType.SUBCHARACTER ||
                projectile.Owner.unitType == eUnitType.WEAPONPARTS ||
                projectile.Owner.unitType == eUnitType.SUB_WEAPON)
            {
                if (null != ucMng.CurrentBoss
                && true == ucMng.CurrentBoss.gameObject.activeSelf)
                {
                    projectile.GetProjectileInfo.targetObj = ucMng.CurrentBoss.gameObject;
                }
                else
                {
                    projectile.GetProjectileInfo.targetObj = GetGuidedEnemyTarget();
                }
            }
            else
            {
                if (projectile.Owner.unitType == eUnitType.ENEMY ||
                            projectile.Owner.unitType == eUnitType.ENEMY_PART ||
                            projectile.Owner.unitType == eUnitType.BOSS ||
                            projectile.Owner.unitType == eUnitType.BIG_ENEMY)
                {
                    if (null != ucMng.MainCharacter)
                    {
                        projectile.GetProjectileInfo.targetObj = ucMng.MainCharacter.gameObject;
                    }
                    else
                    {
                        projectile.GetProjectileInfo.targetObj = null;
                    }
                }
            }

            ucMng.AddToProjectileList(projectile);
        }
        else    // 풀 안에 없으면
        {
            pInitData = null;
            pInitData = new Projectile.InitData();

            // 생성에 필요한 정보 채우기
            pInitData.prefabName = projectileSlotData[index].projectilePrefabName[wData.level - 1];
            pInitData.moveSpeed = projectileSlotData[index].projectileMoveSpeed[wData.level - 1];
            pInitData.damageRadius = projectileSlotData[index].projectileDamageRadius[wData.level - 1];
            pInitData.owner = wData.ownerUnit;

            if (pInitData.owner.unitType == eUnitType.MAINCHARACTER ||
                pInitData.owner.unitType == eUnitType.SUBCHARACTER ||
                pInitData.owner.unitType == eUnitType.WEAPONPARTS)
            {
                if (null != ucMng.CurrentBoss
                && true == ucMng.CurrentBoss.gameObject.activeSelf)
                {
                    pInitData.targetObj = ucMng.CurrentBoss.gameObject;
                }
                else
                {
                    pInitData.targetObj = GetGuidedEnemyTarget();
                }
            }
            else
            {
                if (pInitData.owner.unitType == eUnitType.ENEMY ||
                            pInitData.owner.unitType == eUnitType.ENEMY_PART ||
                            pInitData.owner.unitType == eUnitType.BOSS ||
                            pInitData.owner.unitType == eUnitType.BIG_ENEMY)
                {
                    if (null != ucMng.MainCharacter)
                    {
                        pInitData.targetObj = ucMng.MainCharacter.gameObject;
                    }
                    else
                    {
                        pInitData.targetObj = null;
                    }
                }
            }

            // Boss, big enemy and enemy part owners pass true as the last argument to
            // CreateProjectile; every other owner passes false.
            if( pInitData.owner.unitType == eUnitType.BOSS || 
                pInitData.owner.unitType == eUnitType.BIG_ENEMY|| 
                pInitData.owner.unitType == eUnitType.ENEMY_PART )
            {
                projectile = unitMng.CreateProjectile(pInitData, true, true);
            }
            else
            {
                projectile = unitMng.CreateProjectile(pInitData, true, false);
            }
        }

        if (null == projectile)
            return;

        if(projectileSlotData[index].doChangeSpeed)
            projectile.SetChangeSpeedData(
                projectileSlotData[index].changeTime,
                projectileSlotData[index].changeSpeedByLevel[wData.ownerUnit.GetGameInfo.level - 1]);

        projectile.SetChangeAngleData(projectileSlotData[index].pathName);

        // Rotation starts from the slot angle. The later branches either replace it with an aim
        // angle or add offsets to it.
        targetRotation = projectileSlotData[index].angle;

        // Aims at an on-screen target. Player-side owners aim only when the target is more than 20
        // units above them, so with the owner at y 100 a target at y 115 keeps the slot angle and
        // one at y 130 is aimed at.
        if (weaponLaunchType == eWeaponLaunchType.TARGETED)
        {
            // 타겟팅
            if (null != projectile &&
                null != projectile.TargetObject  && 
                true == projectile.TargetObject.activeSelf &&
                IsTargetInArea() 
                )
            {
                if (projectile.Owner.unitType == eUnitType.MAINCHARACTER ||
                projectile.Owner.unitType == eUnitType.SUBCHARACTER ||
                projectile.Owner.unitType == eUnitType.WEAPONPARTS)
                {
                    if (projectile.TargetObject.transform.position.y > projectile.Owner.transform.position.y + 20.0f )
                    {
                        targetRotation = Angle(projectile.TargetObject.transform.position, projectileSlotData[index].slot.transform.position);
                    }
                }
                else
                {
                    targetRotation = Angle(projectile.TargetObject.transform.position, projectileSlotData[index].slot.transform.position);
                }
            }
            else
            {
                // 공격대상이 없으면 아래 방향으로
                if (null == projectile.TargetObject)
                {
                    if (projectile.Owner.unitType == eUnitType.ENEMY ||
                    projectile.Owner.unitType == eUnitType.ENEMY_PART ||
                    projectile.Owner.unitType == eUnitType.ENEMY_SUMMON ||
                    projectile.Owner.unitType == eUnitType.BIG_ENEMY ||
                    projectile.Owner.unitType == eUnitType.BOSS)
                        targetRotation += 180.0f;
                }
            }
        }
        else if(weaponLaunchType == eWeaponLaunchType.ACTION_SLOT) // 슬롯 회전
        {
            targetRotation += projectileSlotData[index].slot.transform.localRotation.eulerAngles.z;

            if (null != this.animationController)
                targetRotation += projectileSlotData[index].slot.transform.rotation.eulerAngles.z;

            if (projectileSlotData[index].isRotFromParent && null != this.transform.parent)
                targetRotation += this.transform.parent.transform.rotation.eulerAngles.z;

        }

        // Untargeted enemy shots are flipped and follow the owner's own z rotation. For example, a
        // slot angle of 10 with the owner at local z 0 gives 190.
        if (wData.ownerUnit.unitType == eUnitType.ENEMY ||
            wData.ownerUnit.unitType == eUnitType.ENEMY_PART ||
            wData.ownerUnit.unitType == eUnitType.BOSS ||
            wData.ownerUnit.unitType == eUnitType.BIG_ENEMY )
        {
            if (weaponLaunchType != eWeaponLaunchType.TARGETED)
                targetRotation += 180.0f + wData.ownerUnit.transform.localRotation.eulerAngles.z;     // 프로젝타일 회전
        }

        // Starting from 0.01, the first spawn uses 0.0, the next -0.01, and so on. Once the value
        // reaches -100 it restarts at -0.01.
        pivotDepth -= 0.01f;

        if(pivotDepth <= -100)
        {
            pivotDepth = -0.01f;
        }

        projectile.SetPivotDepth(pivotDepth);

        projectile.DestroyTime = projectileSlotData[index].destroyTime;

        // Parenting to the slot makes the projectile move with it. SetProjectileData still
        // overwrites the rotation and world position unless isStickRoate is also set.
        if(projectileSlotData[index].isStick)
        {
            
            projectile.transform.parent = projectileSlotData[index].slot;
			projectile.transform.localPosition = Vector3.zero;
			projectile.transform.localScale = Vector3.one;
			projectile.transform.localRotation = Quaternion.identity;

        }

    }

    /// <summary>
    /// Accumulates frame time and fires every slot once the interval is reached. Subtracting the
    /// interval keeps the remainder: with fireSpeed 0.2 and fireTime reaching 0.25, one volley
    /// fires and 0.05 carries over. At most one volley fires per frame.
    /// </summary>
    private void MakeProjecitleByContinue()
    {
        if (null == projectileSlotData)
            return;

        fireTime += GameTimer.smoothDeltaTime;

        if (fireTime >= wData.fireSpeed)
        {
            CheckAutoRotate();

            for (int i = 0; i < slotInfoCount; ++i)
            {
                if (i >= slotInfoCount)
                    return;

                MakeProjectile(i);

                SetProjectileData(projectileSlotData[i].slot.position, projectileSlotData[i].slot,
                    projectileSlotData[i].isStick, projectileSlotData[i].isStickRoate);
            }

            fireTime -= wData.fireSpeed;
        }
    }

    /// <summary>
    /// Fires bursts of shotCount volleys at fireSpeed intervals, then waits skipTime before
    /// starting again. The frame that ends the wait only resets the counters and primes fireTime,
    /// so the next burst starts on the following frame. For example, shotCount 3, fireSpeed 0.1 and
    /// skipTime 1 give three volleys, then a pause of about one second.
    /// </summary>
    private void MakeProjecitleBySkip()
    {
        if (null == projectileSlotData)
            return;

        if (fireSkipTime >= wData.skipTime)
        {
            fireSkipTime = 0.0f;
            fireCount = 0;
            // Priming the timer makes the first volley of the new burst fire without waiting a
            // full interval.
            fireTime = wData.fireSpeed;

            InitAutoRotateAngle();

            return;
        }
        else if (fireCount >= wData.shotCount)
        {
            fireSkipTime += GameTimer.smoothDeltaTime; 

            return;
        }

        fireTime += GameTimer.smoothDeltaTime;

        if (fireTime >= wData.fireSpeed)
        {
            CheckAutoRotate();

            for (int i = 0; i < slotInfoCount; ++i)
            {
                if (i >= slotInfoCount)
                    return;

                MakeProjectile(i);

                SetProjectileData(projectileSlotData[i].slot.position, projectileSlotData[i].slot,
                    projectileSlotData[i].isStick, projectileSlotData[i].isStickRoate);
            }

            fireTime -= wData.fireSpeed;

            fireCount  += 1;
        }
    }

    /// <summary>
    /// Timed like continuous fire. Each projectile is reparented to the weapon before
    /// SetProjectileData and given the level's casting time, and StartCasting is called after it
    /// fires. This reparenting overrides any isStick parent set in MakeProjectile.
    /// </summary>
    private void MakeProjecitleByCasting()
    {
        if (null == projectileSlotData)
            return;

        fireTime += GameTimer.smoothDeltaTime;

        if (fireTime >= wData.fireSpeed)
        {
            CheckAutoRotate();

            for(int i = 0; i < slotInfoCount; ++i)
            {
                if (i >= slotInfoCount)
                    return;

                MakeProjectile(i);
                
                projectile.transform.parent = this.transform;   // 이동을 위해 부모를 주인으로 바꿈
                projectile.CastingTIme = castingTime[wData.level - 1];

                SetProjectileData(projectileSlotData[i].slot.position, projectileSlotData[i].slot,
                    projectileSlotData[i].isStick, projectileSlotData[i].isStickRoate);

                projectile.StartCasting(wData.level);
            }

            fireTime -= wData.fireSpeed;
        }
    }

    /// <summary>
    /// Each slot runs its own delay, interval and optional burst timers using its per-level arrays.
    /// Slots whose arrays do not reach the current level are skipped entirely.
    /// </summary>
    private void MakeProjecitleByActionSlot()
    {
        if (null == projectileSlotData)
            return;

        for (int i = 0; i < slotInfoCount; ++i)
        {
            if (i >= slotInfoCount)
                return;

            if (wData.level > projectileSlotData[i].fireSpeed.Length)
                continue;
            else if (projectileSlotData[i].shotType == eWeaponShotType.SKIP &&
                (wData.level > projectileSlotData[i].shotCount.Length ||
                 wData.level > projectileSlotData[i].skipTime.Length))
                continue;


            projectileSlotData[i].CurrentDelayTime += GameTimer.smoothDeltaTime;

            if (projectileSlotData[i].CurrentDelayTime <= projectileSlotData[i].fireDelayTime)
                continue;


            if (projectileSlotData[i].shotType == eWeaponShotType.SKIP)
            {
                // The frame that ends a pause only resets the slot and primes CurrentTime to the
                // interval, so the next burst fires on the following frame.
                if (projectileSlotData[i].CurrentSkipTime >= projectileSlotData[i].skipTime[(wData.level - 1)])
                {
                    projectileSlotData[i].CurrentSkipTime = 0.0f;
                    projectileSlotData[i].CurrentShotCount = 0;
                    projectileSlotData[i].CurrentTime = projectileSlotData[i].fireSpeed[(wData.level - 1)];

                    continue;
                }
                else if (projectileSlotData[i].CurrentShotCount >= projectileSlotData[i].shotCount[(wData.level - 1)])
                {
                    projectileSlotData[i].CurrentSkipTime += GameTimer.smoothDeltaTime;
                    continue;
                }
            }

            // The interval timer runs only while the slot is not pausing between bursts.
            projectileSlotData[i].CurrentTime += GameTimer.smoothDeltaTime;

            if (projectileSlotData[i].CurrentTime < projectileSlotData[i].fireSpeed[(wData.level - 1)])
                continue;

            // 프로젝타일 생성 ----
            MakeProjectile(i);

            // The slot's own launchType decides aiming here. MakeProjectile's TARGETED branch
            // checks the weapon's launch type, which is ACTION_SLOT on this path. Player-side
            // owners again need the target more than 20 units above them.
            if(projectileSlotData[i].launchType == eWeaponLaunchType.TARGETED &&
                null != projectile &&
                null != projectile.TargetObject &&
                true == projectile.TargetObject.activeSelf &&
                IsTargetInArea())
            {
                if (projectile.Owner.unitType == eUnitType.MAINCHARACTER ||
                   projectile.Owner.unitType == eUnitType.SUBCHARACTER ||
                   projectile.Owner.unitType == eUnitType.WEAPONPARTS)
                {
                    if (projectile.TargetObject.transform.position.y > projectile.Owner.transform.position.y + 20.0f)
                    {
                        targetRotation = Angle(projectile.TargetObject.transform.position, projectileSlotData[i].slot.transform.position);
                    }
                }
                else
                {
                    targetRotation = Angle(projectile.TargetObject.transform.position, projectileSlotData[i].slot.transform.position);
                }
            }

            SetProjectileData(projectileSlotData[i].slot.position, projectileSlotData[i].slot,
                projectileSlotData[i].isStick, projectileSlotData[i].isStickRoate);

            // Subtracting the interval rather than zeroing keeps the leftover time for the next
            // shot.
            projectileSlotData[i].CurrentTime -= projectileSlotData[i].fireSpeed[(wData.level - 1)];

            if (projectileSlotData[i].shotType == eWeaponShotType.SKIP)
                projectileSlotData[i].CurrentShotCount += 1;
            
        }
    }

    // 주인이 스턴 상태인지 검사
    private bool CheckState()
    {
        if (null == wData.ownerUnit)
            return false;
        BaseUnit ownerUnit = wData.ownerUnit;
        if (null == ownerUnit)
            return false;

        if (ownerUnit.UnitState.state == eUnitState.STUN)
            return true;
        return false;
    }


    /// <summary>
    /// Does nothing outside the in-game scene, which leaves the sweep angle where it was.
    /// </summary>
    private void InitAutoRotateAngle()
    {
        if (dataMng.GetGlobalGameData.currentSceneType != GlobalData.eSceneType.INGAME_SCENE)
            return;

        autoRotateAngle = autoRotateInfo.startAngle - autoRotateInfo.angleTerm;
    }

    /// <summary>
    /// Runs only for ACTION_SLOT weapons. It primes each active slot's interval timer so the slot
    /// fires as soon as its delay passes, and clears the burst and delay counters. When fire is
    /// true it plays each slot's non-automatic animation, and when false it stops it.
    /// </summary>
    private void InitSlotCurrentSkipTime(bool fire)
    {
        if (weaponLaunchType != eWeaponLaunchType.ACTION_SLOT)
            return;

        for (int i = 0; i < slotInfoCount; ++i)
        {
            if (i >= slotInfoCount)
                return;

            // The interval timer is left unchanged when the slot's fireSpeed array does not reach
            // the current level.
            if (wData.level <= projectileSlotData[i].fireSpeed.Length)
                projectileSlotData[i].CurrentTime = projectileSlotData[i].fireSpeed[(wData.level - 1)];
            projectileSlotData[i].CurrentSkipTime = 0.0f;
            projectileSlotData[i].CurrentShotCount = 0;
            projectileSlotData[i].CurrentDelayTime = 0.0f;

            if (null == projectileSlotData[i].slot)
                continue;
            
            if (null == projectileSlotData[i].slotAnimation)
                continue;

            if (projectileSlotData[i].slotAnimation.playAutomatically)
                continue;

            if (fire)
            {
                if (false == projectileSlotData[i].slotAnimation.isPlaying)
                    projectileSlotData[i].slotAnimation.Play();
            }
            else
            {
                projectileSlotData[i].slotAnimation.Stop();
            }
        }
    }

    /// <summary>
    /// Advances the sweep once per volley. With repeat it bounces between the ends, holding each
    /// end for two volleys: start 0, end 30, term 10 gives 0,10,20,30,30,20,10,0,0,10. Without
    /// repeat it jumps back to the start, giving 0,10,20,30,0,10. An angleTerm of 0 leaves the
    /// angle fixed.
    /// </summary>
    private void CheckAutoRotate()
    {
        if (false == autoRotateInfo.doRotate)
            return;

        autoRotateAngle += autoRotateInfo.angleTerm * repeatRotateDirection;

        if (autoRotateInfo.repeat)
        {
            if (autoRotateInfo.angleTerm > 0.0f)
            {
                if (autoRotateAngle > autoRotateInfo.endAngle)
                {
                    autoRotateAngle = autoRotateInfo.endAngle;
                    repeatRotateDirection = -1;
                }

                if (autoRotateAngle < autoRotateInfo.startAngle)
                {
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = 1;
                }
            }
            else if (autoRotateInfo.angleTerm < 0.0f)
            {
                if (autoRotateAngle < autoRotateInfo.endAngle)
                {
                    autoRotateAngle = autoRotateInfo.endAngle;
                    repeatRotateDirection = -1;
                }

                if (autoRotateAngle > autoRotateInfo.startAngle)
                {
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = 1;
                }
            }
        }
        else
        {
            if (autoRotateInfo.angleTerm > 0.0f)
            {
                if (autoRotateAngle > autoRotateInfo.endAngle)
                {
                    // Both checks run in the same call. After the wrap to startAngle, the second
                    // check also matches and sets the direction back to +1.
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = -1;
                }

                if (autoRotateAngle <= autoRotateInfo.startAngle)
                {
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = 1;
                }
            }
            else if (autoRotateInfo.angleTerm < 0.0f)
            {
                if (autoRotateAngle < autoRotateInfo.endAngle)
                {
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = -1;
                }

                if (autoRotateAngle >= autoRotateInfo.startAngle)
                {
                    autoRotateAngle = autoRotateInfo.startAngle;
                    repeatRotateDirection = 1;

                }
            }
        }

    }

    /// <summary>
    /// Clears runtime references and the equipped flag but keeps wData. It does not stop the fire
    /// effect, which OffFireEffectAll must do before fireEfffect is dropped here.
    /// </summary>
    public void Release()
    {
        equiped = false;
        projectile = null;
        pInitData = null;

        fireEfffect = null;
    }

    /// <summary>
    /// Dropping wData makes LateUpdate return at its first check until CreateWeapon runs again.
    /// </summary>
    public void ReleaseImmediate()
    {
        wData = null;
        equiped = false;
    }

    /// <summary>
    /// CASTING and ACTION_SLOT are chosen by launch type. Every other non-beam type is handled by
    /// wData.shotType, and a shot type other than CONTINUE or SKIP fires nothing.
    /// </summary>
    private void Fire()          // 발사 함수
    {
        if(weaponLaunchType == eWeaponLaunchType.LASER_BEAM||
            weaponLaunchType == eWeaponLaunchType.LASER_BEAM_TARGETED)
            return;

        switch (weaponLaunchType)
        {
            case eWeaponLaunchType.CASTING:
                MakeProjecitleByCasting();
                break;
            case eWeaponLaunchType.ACTION_SLOT:
                MakeProjecitleByActionSlot();
                break;
            default:
                {
                    switch (wData.shotType)
                    {
                        case eWeaponShotType.CONTINUE:
                            MakeProjecitleByContinue();
                            break;
                        case eWeaponShotType.SKIP:
                            MakeProjecitleBySkip();
                            break;
                    } 
                }
                break;
        }
    }

    private void LateUpdate()
    {
        if (null == wData)// 무기정보 체크
            return;

        if (null != wData.ownerUnit)
        {
            if (false == wData.ownerUnit.gameObject.activeSelf)
                return;
        }

        // While a main-character weapon has no registered main character in the game scene, it
        // neither fires nor resets its timers.
        if (dataMng.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE
            && wData.ownerUnit.unitType == eUnitType.MAINCHARACTER
            && null == ucMng.MainCharacter)
            return;


        // 주인 체크
        if (!equiped || null == projectileSlotData || CheckState())
        {
            // Idling primes the timers, so firing resumes at once when the weapon is equipped
            // again or the stun ends. The start delay is not restored here.
            fireTime = wData.fireSpeed;
            fireSkipTime = 0.0f;
            fireCount = 0;
            pivotDepth = 0.01f;
            
            return;
        }

        // 연사 시작 딜레이. 
        if (fireDelayTime > 0.0f)
        {
            // The frame on which the delay runs out still does not fire. Firing begins on the next
            // frame.
            fireDelayTime -= GameTimer.smoothDeltaTime;
            return;
        }

        Fire(); // 무기 발사
    }
}
