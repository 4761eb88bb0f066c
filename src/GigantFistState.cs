/*
 * Casts a skill that zooms and poses the main character for CastingTime seconds, then fires three
 * projectiles from the weapon slot as the state ends. BeginState reads damage, speed and damage
 * rate from the skill row in m_arg[0], freezes the other units and starts the zoom and cut-in.
 * PostUpdateState counts the timers each frame and calls EndState once the play time reaches
 * CastingTime. EndState restores the character and units, calls Fire, and removes the state from
 * its caller.
 */
using UnityEngine;

public class GigantFistState : TSkillState<eSKILL> {
    /// <summary>
    /// 사용할 이펙트명
    /// 0 : 투사체
    /// 1 : 팔 이펙트
    /// </summary>
    private string _effectName;

    private string _effectName1;

    /// <summary>
    /// 캐릭터 애니메이션 시간
    /// </summary>
    private float _castingTime;

    /// <summary>
    /// 데미지
    /// </summary>
    private float _damage;

    /// <summary>
    /// 날라가는 속도
    /// </summary>
    private float _moveSpeed;

    /// <summary>
    /// 플레이 타임
    /// </summary>
    private float _playTime;

    /// <summary>
    /// 확대 연출 타임
    /// </summary>
    private float _scaleUpTime;

    /// <summary>
    /// 추가 점프시간
    /// </summary>
    private float _addJumpTime = 2f;

    /// <summary>
    /// 확대 여부
    /// </summary>
    private bool canScaleUp = true;

    // 캐릭터 팔 이펙트
    private Projectile _effectProjectile;

    // 이펙트의 팔 부분 찾기
    private Transform[] _childObjects;

    // 캐릭터 위치조정
    private MainCharcterUpdatePosition _colorPositionControl = new MainCharcterUpdatePosition();

    private bool _skillOn;

    private float _attackDamageRate;

    //--Blink_Start--//

    /// <summary>
    /// 캐릭터 연출 타임
    /// 캐릭터 연출 타임이 지나면 Blink 연출
    /// </summary>
    private float _characterFxBlinkTime;

    //--Blink_End--//

    public GigantFistState() {
        m_eState = eSKILL.GIGANTFIST;
    }

    public override void BeginState() {
        base.BeginState();

        var gameInfoLevel = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
        if (gameInfoLevel < 0)
            gameInfoLevel = 0;

        // Damage and speed come from the per-level arrays, indexed by level minus one and clamped
        // to zero. The damage rate always uses the first entry of Arg3.
        var stiSkill = (DataTable.ST_SKILL) m_arg[0];
        _effectName = stiSkill.EffectName[0];
        _effectName1 = stiSkill.EffectName[1];
        _castingTime = stiSkill.CastingTime;
        _scaleUpTime = stiSkill.ScaleUpTime;
        _damage = stiSkill.Arg1[gameInfoLevel];
        _moveSpeed = stiSkill.Arg2[gameInfoLevel];
        _attackDamageRate = stiSkill.Arg3[0];

        //--Blink_Start--//
        _characterFxBlinkTime = stiSkill.FxBlinkTime;
        //! --Blink_End--//

        _playTime = 0f;
        canScaleUp = true;
        _addJumpTime = 2f;
        _effectProjectile = null;

        if (_colorPositionControl == null)
            _colorPositionControl = new MainCharcterUpdatePosition();

        _skillOn = _colorPositionControl.Init();

        UnitControlManager.Instance.SetAllUnitAction(false);
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("activeSKILL", eSoundType.FX);
        UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(true);

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Blackknight_Skill_Start", eSoundType.FX);
        // 캐릭터 확대 애니메이션 활성화
        UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(canScaleUp);

        // CutScene
        UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, true);

        // 캐릭터에 붙어 있는 트렌스폼 검색
        _childObjects = UnitControlManager.Instance.MainCharacter.unitObject.GetComponentsInChildren<Transform>();

        UnitControlManager.Instance.TagAble = false;
    }

    /// <summary>
    /// Creates the arm effect as a non-moving, untargeted projectile with zero damage. It is
    /// parented to the first child Transform named "Bip001 R Forearm" with unit scale and no local
    /// rotation, then left inactive. If no child has that name, it stays unparented.
    /// </summary>
    private void MakeFistEffect() {
        // 캐릭터 팔 이펙트 생성
        var projectileInitData = new Projectile.InitData();
        projectileInitData.prefabName = _effectName1;
        projectileInitData.moveSpeed = 0;
        projectileInitData.owner = UnitControlManager.Instance.MainCharacter;
        projectileInitData.targetObj = null;
        _effectProjectile = UnitManager.Instance.CreateProjectile(projectileInitData);

        // If creation fails, the cached field stays null.
        if (_effectProjectile == null)
            return;

        _effectProjectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET;
        _effectProjectile.OwnDamage = 0.0f;

        if (_childObjects == null)
            return;

        for (int i = 0; i < _childObjects.Length; ++i) {
            if (_childObjects[i].name == "Bip001 R Forearm") {
                _effectProjectile.gameObject.transform.parent = _childObjects[i];
                _effectProjectile.gameObject.transform.position = _childObjects[i].position;
                _effectProjectile.gameObject.transform.localScale = Vector3.one;
                _effectProjectile.gameObject.transform.localPosition = _childObjects[i].localPosition;
                _effectProjectile.gameObject.transform.localRotation = Quaternion.identity;
                break;
            }
        }
        _effectProjectile.gameObject.SetActive(false);
    }

    public override void PostUpdateState() {
        _playTime += GameTimer.smoothDeltaTime;
        _addJumpTime -= GameTimer.smoothDeltaTime;
        _scaleUpTime -= GameTimer.smoothDeltaTime;
        _characterFxBlinkTime -= GameTimer.smoothDeltaTime;

        // 카메라 위치 조정
        if (_scaleUpTime <= 0f && canScaleUp) {
            // When ScaleUpTime runs out, the zoom-out starts and the zoom-in is switched off. Both
            // happen only once, because canScaleUp becomes false; on that frame the position
            // update is skipped.
            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(canScaleUp);
            canScaleUp = false;

            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(canScaleUp);
        }
        else if (_skillOn) {
            _colorPositionControl.UpdataCharacterPosX();
            _colorPositionControl.UpdataCharacterPosY();
        }

        //--Blink_Start--//
        if (_addJumpTime <= 0) {
            // The cut-in is hidden after two seconds, and the call repeats on every later frame.
            UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, false);
        }

        if (_characterFxBlinkTime <= 0) {
            _colorPositionControl.ShowBlinkEffect();
        }
        //! --Blink_End--//

        if (_playTime >= _castingTime) {
            // EndState runs once playTime reaches CastingTime, and it is where the projectiles are
            // actually fired.
            EndState();
        }
    }

    /// <summary>
    /// 세방향으로 발사
    /// </summary>
    private void Fire() {
        // The middle shot (i = 0) starts at the weapon slot at full scale. The side shots start
        // 130 units left or right and 100 units lower, at 0.77 scale.
        for (int i = 0; i < 3; i++) {
            var projectileInitData = new Projectile.InitData();
            projectileInitData.prefabName = _effectName;
            projectileInitData.moveSpeed = _moveSpeed;
            projectileInitData.owner = UnitControlManager.Instance.MainCharacter;
            projectileInitData.targetObj = null;
            var projectile = UnitManager.Instance.CreateProjectile(projectileInitData);

            // A failed creation returns from the method, so the remaining shots of the three are
            // not fired.
            if (projectile == null)
                return;

            Vector3 pos = UnitControlManager.Instance.MainCharacter.mainWeaponSlot.position;
            // 세방향 오브젝트별로 짤때 80(%) 옆으로 기울였음 그거에 대한 보정값 
            if (i == 1) {
                pos.x -= 130.00f;
                pos.y -= 100.00f;
                projectile.transform.localScale = new Vector3(0.77f, 0.77f, 0.77f);
            }
            else if (i == 2) {
                pos.x += 130.00f;
                pos.y -= 100.00f;
                projectile.transform.localScale = new Vector3(0.77f, 0.77f, 0.77f);
            }

            projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET;
            projectile.OwnDamage = _damage;
            // Each shot carries both the flat damage and the damage rate and has no target, so it
            // flies on its own.
            projectile.OwnDamageRate = _attackDamageRate;
            projectile.transform.position = pos;

            projectile.SetFire(true);
        }
    }

    public override void EndState() {
        if (_skillOn)
            _colorPositionControl.End();

        _colorPositionControl = null;

        // The character and units are restored here, since this state has no separate animation
        // countdown.
        UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
        UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(canScaleUp);
        UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(false);
        UnitControlManager.Instance.SetAllUnitAction(true);
        _effectProjectile = null;

        // Fire comes before base.EndState and RemoveState, and it reads the main character's
        // weapon slot for the launch point.
        Fire();
        // BeginState sets this back to 2 on the next cast.
        _addJumpTime = 3;
        UnitControlManager.Instance.TagAble = true;
        base.EndState();

        m_caller.RemoveState(m_eState);
    }
}
