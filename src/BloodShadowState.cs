/*
 * Casts a skill that waits out a delay, then launches one homing projectile every 0.1 seconds of
 * smoothed game time at a list of chosen targets, and then ends itself. BeginState loads per-level
 * values from the skill table row in m_arg[0], freezes the other units and starts the zoom, cut-in
 * and sound. PostUpdateState then runs every frame: it counts the timers down, restores the
 * character through AnimationEnd and, once the damage delay has passed, calls SetTargetUnit before
 * MakeProjectile. SetTargetUnit fills _targetList and resets _count, and MakeProjectile walks that
 * list by _count, so the two share both fields. When the play time passes _castingRunTime,
 * EndState releases the position controller and the list and removes this state from its caller.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BloodShadowState : TSkillState<eSKILL> {

    /// <summary>
    /// 사용할 이펙트명
    /// 0 : 대상 왼쪽에서 발사
    /// 1 : 대상 오른쪽에서 발사
    /// </summary>
    private string[] _effectName = new string[2];

    /// <summary>
    /// 캐릭터 애니메이션 시간
    /// </summary>
    private float _castingTime;

    /// <summary>
    /// 데미지 시간
    /// </summary>
    private float _runTime;

    /// <summary>
    /// 플레이타임
    /// </summary>
    private float _playTime;

    /// <summary>
    /// 데미지
    /// </summary>
    private float _damage;

    /// <summary>
    /// 날라가는 속도
    /// </summary>
    private float _moveSpeed;

    /// <summary>
    /// 확대 연출 타임
    /// </summary>
    private float _scaleUpTime;

    /// <summary>
    /// 확대 여부
    /// </summary>
    private bool canScaleUp = true;

    /// <summary>
    /// 스킬 타겟
    /// </summary>
    private int _skillTarget;

    /// <summary>
    /// 추가 점프시간
    /// </summary>
    private float _addJumpTime = 2f;

    /// <summary>
    /// 스킬 경과 시간
    /// </summary>
    private float _skillTime;

    /// <summary>
    /// 스킬 실행 간격
    /// </summary>
    private float _skillDelay = 0.1f;

    /// <summary>
    /// 스킬 발동 중
    /// </summary>
    private bool _skillOn;

    /// <summary>
    /// 애니메이션 종료 여부
    /// </summary>
    private bool _animationEnd;

    /// <summary>
    /// 타겟 리스트
    /// </summary>
    private List<BaseUnit> _targetList = new List<BaseUnit>();

    /// <summary>
    /// 카운트
    /// </summary>
    private int _count;

    /// <summary>
    /// 실행 시간(공격 시점 / 시간)
    /// </summary>
    private float _castingRunTime;

    /// <summary>
    /// 발사 위치 오프셋 거리
    /// </summary>
    private float _minmaxHeight = 200f;

    //--Blink_Start--//

    /// <summary>
    /// 캐릭터 연출 타임
    /// 캐릭터 연출 타임이 지나면 Blink 연출
    /// </summary>
    private float _characterFxBlinkTime;

    //--Blink_End--//

    // 캐릭터 위치조정
    private MainCharcterUpdatePosition _colorPositionControl = new MainCharcterUpdatePosition();

    /// <summary>
    /// 보스 공격 데미지 비율
    /// </summary>
    private float _bossAttackDamageRate;

    /// <summary>
    /// 타겟당 체력 비율 데미지
    /// </summary>
    private float _damageRate;

    /// <summary>
    /// 타겟 검색 완료 여부
    /// </summary>
    private bool _bCheckBoss;

    public BloodShadowState() {
        m_eState = eSKILL.BLOOD_SHADOW;
    }

    public override void BeginState() {
        base.BeginState();

        var gameInfoLevel = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
        if (gameInfoLevel < 0)
            gameInfoLevel = 0;

        // The skill row is expected at m_arg[0]. The per-level arrays Arg1 to Arg3 are indexed by
        // the character level minus one, clamped to zero, while Arg4 always uses its first entry.
        var stiSkill = (DataTable.ST_SKILL)m_arg[0];
        _scaleUpTime = stiSkill.ScaleUpTime;
        _castingTime = stiSkill.CastingTime;
        _runTime = stiSkill.RunTime;  //레벨별
        // The number of projectiles to launch. SetTargetUnit uses up a copy of this count while it
        // assigns boss parts.
        _skillTarget = (int)stiSkill.Arg1[gameInfoLevel];
        _damage = stiSkill.Arg2[gameInfoLevel];
        _moveSpeed = stiSkill.Arg3[gameInfoLevel];
        _bossAttackDamageRate = stiSkill.Arg4[0];

        _effectName[0] = stiSkill.EffectName[0];
        _effectName[1] = stiSkill.EffectName[1];

        //--Blink_Start--//
        _characterFxBlinkTime = stiSkill.FxBlinkTime;
        //! --Blink_End--//

        _playTime = 0f;
        canScaleUp = true;
        _addJumpTime = 2f;
        _skillTime = 0f;
        _skillDelay = 0.1f;
        _count = 0;
        _minmaxHeight = 200f;
        // Total run length is the damage delay plus two intervals more than the number of
        // projectiles; RunTime 1.0 with five targets gives 1.0 + 7 × 0.1 = 1.7 seconds. This uses
        // the starting value of _runTime, before PostUpdateState begins counting it down.
        _castingRunTime = _runTime + ((_skillTarget + 2) * _skillDelay);
        _animationEnd = false;
        // A fresh list is created for each run, since EndState sets this field to null.
        _targetList = new List<BaseUnit>();

        _bCheckBoss = false;

        // EndState also nulls the position controller, so a second run of the same state object
        // recreates it here.
        if (_colorPositionControl == null)
            _colorPositionControl = new MainCharcterUpdatePosition();


        // The result of Init decides whether the position controller is updated each frame and
        // whether EndState calls its End.
        _skillOn = _colorPositionControl.Init();

        // Other units stay frozen until AnimationEnd turns them back on after CastingTime.
        UnitControlManager.Instance.SetAllUnitAction(false);
        UnitControlManager.Instance.MainCharacter.SetAnimation("ActSkill");
        UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(true);

        // 캐릭터 확대 애니메이션 활성화
        UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(true);
        // CutScene
        UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, true);

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("KingLion_Skill_Start", eSoundType.FX);
        // Tagging stays disabled until EndState.
        UnitControlManager.Instance.TagAble = false;
    }

    //< 함수

    /// <summary>
    /// 화면 안쪽인지 체크
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private bool IsInArea(Vector3 pos) {
        // Accepts only points at least 20 units inside the camera's native resolution on every
        // side; with a width of 720, x must lie between 20 and 700.
        if (pos.x < 20 ||
            pos.x > UnitControlManager.Instance.gameCamera.nativeResolutionWidth - 20 ||
            pos.y < 20 ||
            pos.y > UnitControlManager.Instance.gameCamera.nativeResolutionHeight - 20) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 스킬 타겟 검색
    /// </summary>
    private void SetTargetUnit() {
        // Targets are fixed once the boss path succeeds, or once the enemy path finds any enemy.
        // Until then, the search is retried on every frame.
        if (_bCheckBoss)
            return;

        // The list can be null here because the no-enemy branch below and EndState both set it to
        // null.
        if (_targetList == null)
            _targetList = new List<BaseUnit>();

        _targetList.Clear();

        // In the boss branch, _damageRate splits the boss damage rate evenly over all projectile
        // slots, whether those slots go to parts or to the boss body.
        if (UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf) {
            _damageRate = _bossAttackDamageRate / _skillTarget;
            var remainTarget = _skillTarget;

            if (UnitControlManager.Instance.CurrentBoss.enemyPart != null) {
                for (int i = 0; i < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++i) {
                    // Leaving here once parts have taken every slot returns before _bCheckBoss is
                    // set, so the list is cleared and built again on the next frame.
                    if (remainTarget <= 0) {
                        return;
                    }
                    // A part is skipped when it is missing, inactive, has no collider, has an
                    // empty Life list, or lies outside the 20-unit screen margin.
                    if (UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy == null ||
                         UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.activeSelf == false ||
                        UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.collider2D == null ||
                        UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life.Count <= 0 ||
                        IsInArea(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position) == false) {
                        continue;
                    }

                    if (_targetList.Contains(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy) == false)
                        _targetList.Add(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy);
                    // The slot count drops even when the part was already in the list.
                    remainTarget--;
                }
            }

            // Without a collision collider, or when the boss is off screen, the boss body gets no
            // slots and the search is tried again next frame. Parts already added stay in the list
            // for this frame.
            if (UnitControlManager.Instance.CurrentBoss.collisionCollider == null)
                return;

            // 남은 카운트가 보스 데미지
            if (IsInArea(UnitControlManager.Instance.CurrentBoss.transform.position) == false)
                return;
            if (remainTarget <= 0)
                return;
            // Each remaining slot targets the boss body once. Five slots with two valid parts give
            // [part, part, boss, boss, boss], and each hit is worth one fifth of the boss damage
            // rate times its target's life.
            for (int i = 0; i < remainTarget; ++i)
                _targetList.Add(UnitControlManager.Instance.CurrentBoss);

            _bCheckBoss = true;
            // This return skips the reset of _count at the end of the method.
            return;
        }
        else {
            // With no enemies of either kind, the list is dropped, so MakeProjectile does nothing
            // and the search repeats next frame.
            if (UnitControlManager.Instance.EnemyList.Count <= 0 &&
                UnitControlManager.Instance.BigEnemyList.Count <= 0) {
                _targetList.Clear();
                _targetList = null;
                _count = 0;
                return;
            }

            if (_targetList == null)
                _targetList = new List<BaseUnit>();

            _targetList.Clear();

            if (UnitControlManager.Instance.EnemyList.Count > 0) {
                // Slot i picks index i, wrapping around the enemy list; with three enemies and
                // five slots, the indices are 0, 1, 2, 0, 1.
                for (int i = 0; i < _skillTarget; ++i) {
                    if (i < UnitControlManager.Instance.EnemyList.Count) {
                        _count = i;
                    }
                    else {
                        _count = i % UnitControlManager.Instance.EnemyList.Count;
                    }

                    // tick counts every entry, including null or inactive ones. A slot whose index
                    // lands on such an entry adds nothing, so the list can end shorter than
                    // _skillTarget.
                    int tick = 0;
                    foreach (var enemy in UnitControlManager.Instance.EnemyList) {
                        if (enemy == null || enemy.gameObject.activeSelf == false) {
                            ++tick;
                            continue;
                        }

                        if (_count == tick) {
                            _targetList.Add(enemy);
                            break;
                        }
                        ++tick;
                    }
                }
            }

            if (UnitControlManager.Instance.BigEnemyList.Count > 0) {
                // Big enemies only get the slots that normal enemies did not fill. If those slots
                // are zero or fewer, the targets are fixed and the method returns.
                var bigCount = _skillTarget - _targetList.Count;
                if (bigCount <= 0) {
                    _count = 0;
                    _bCheckBoss = true;
                    return;
                }

                // Each big-enemy slot carries an equal share of the boss damage rate, which
                // MakeProjectile applies to that big enemy's own life.
                _damageRate = _bossAttackDamageRate / bigCount;

                for (int i = 0; i < bigCount; ++i) {
                    if (i < UnitControlManager.Instance.BigEnemyList.Count) {
                        _count = i;
                    }
                    else {
                        _count = i % UnitControlManager.Instance.BigEnemyList.Count;
                    }

                    int tick = 0;
                    // Unlike the normal-enemy loop, null entries here do not advance tick, so the
                    // index counts only non-null big enemies, while the wrap-around above uses the
                    // full list count.
                    foreach (var bigEnemy in UnitControlManager.Instance.BigEnemyList) {
                        if (bigEnemy == null)
                            continue;

                        if (tick == _count) {
                            _targetList.Add(bigEnemy);
                            break;
                        }
                        ++tick;
                    }
                }
            }

        }

        // Targets are now fixed even if the list came out empty, in which case no projectile is
        // fired.
        _count = 0;
        _bCheckBoss = true;
    }

    /// <summary>
    /// 애니메이션 종료시 카운트
    /// </summary>
    private void AnimationEnd() {
        // The countdown runs only once per cast, and CastingTime is tracked apart from the play
        // time that ends the state.
        if (_animationEnd)
            return;

        _castingTime -= GameTimer.smoothDeltaTime;
        if (_castingTime <= 0.0f) {
            // When the casting countdown runs out, the character leaves the skill pose, the other
            // units resume, and the current canScaleUp value is passed through to the scale-down
            // call.
            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(canScaleUp);
            UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(false);
            UnitControlManager.Instance.SetAllUnitAction(true);
            UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
            _animationEnd = true;
        }
    }

    /// <summary>
    /// 투사체 생성
    /// </summary>
    private void MakeProjectile() {
        // Nothing fires while there is no list, the list is empty, or every slot has been used.
        if (_targetList == null)
            return;
        if (_targetList.Count <= 0)
            return;
        if (_count >= _targetList.Count)
            return;

        // 데미지를 적용하는 간격 체크 ( Time.deltaTime 과는 조금 다른 값 )
        _skillTime += GameTimer.smoothDeltaTime;
        // One projectile per 0.1 second interval; time past the interval counts toward the next
        // one. A null target still uses up its slot.
        if (_skillTime >= _skillDelay) {
            // 투사체 생성
            if (_targetList[_count] != null) {
                // attackIndex picks the entry of _effectName: 0 when the launch point lies left of
                // the target, 1 otherwise.
                var attackIndex = 0;
                var pos = _targetList[_count].transform.position;

                // 대상 주변 8방향 중 한 곳에서 발사
                var direction = Random.Range(0, 8);
                // Random.Range with int bounds excludes the upper bound, so direction runs from 0
                // to 7: four diagonal and four straight offsets of _minmaxHeight (200) units.
                if (direction == 0) {
                    pos.x += _minmaxHeight;
                    pos.y -= _minmaxHeight;
                }
                else if (direction == 1) {
                    pos.x += _minmaxHeight;
                    pos.y += _minmaxHeight;
                }
                else if (direction == 2) {
                    pos.x -= _minmaxHeight;
                    pos.y -= _minmaxHeight;
                }
                else if (direction == 3) {
                    pos.x -= _minmaxHeight;
                    pos.y += _minmaxHeight;
                }
                else if (direction == 4) {
                    pos.x += _minmaxHeight;
                }
                else if (direction == 5) {
                    pos.x -= _minmaxHeight;
                }
                else if (direction == 6) {
                    pos.y += _minmaxHeight;
                }
                else if (direction == 7) {
                    pos.y -= _minmaxHeight;
                }

                // Launch points straight above or below the target (directions 6 and 7) have an
                // equal x, so they also use effect 1.
                if (pos.x >= _targetList[_count].transform.position.x)
                    attackIndex = 1;

                // Normal enemies take this flat value, while bosses, boss parts and big enemies
                // below take a share of their own life instead.
                float attackRate = _damage; // 공격 데미지

                var projectileInitData = new Projectile.InitData();
                projectileInitData.prefabName = _effectName[attackIndex];
                projectileInitData.moveSpeed = _moveSpeed;
                projectileInitData.owner = UnitControlManager.Instance.MainCharacter;
                projectileInitData.targetObj = _targetList[_count].gameObject;

                BaseUnit targetUnit = _targetList[_count];
                if (targetUnit.unitType == eUnitType.BOSS) {
                    // The projectile homes on the boss's skillTargetObj when one is set. The
                    // launch angle below is still computed from the boss transform.
                    var boss = _targetList[_count].gameObject.GetComponent<Boss>();
                    if (boss != null) {
                        // 콜라이더가 있는 객체를 목표로 지정
                        if (boss.skillTargetObj != null)
                            projectileInitData.targetObj = boss.skillTargetObj;

                        // The boss's Life entry for its level minus one is multiplied by
                        // _damageRate; with 10000 life and a rate of 0.02, a hit deals 200.
                        attackRate = boss.BossInfo.Life[boss.GetGameInfo.level - 1] * _damageRate;
                    }
                }
                else if (targetUnit.unitType == eUnitType.ENEMY_PART) {
                    var rareEnemy = _targetList[_count].gameObject.GetComponent<Enemy>();
                    if (rareEnemy != null) {
                        attackRate = rareEnemy.EnemyInfo.Life[rareEnemy.GetGameInfo.level - 1] * _damageRate;
                    }
                }
                else if (targetUnit.unitType == eUnitType.BIG_ENEMY) {
                    var bigEnemy = _targetList[_count].gameObject.GetComponent<BigEnemy>();
                    if (bigEnemy != null) {
                        attackRate = bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1] * _damageRate;
                    }
                }

                var projectile = UnitManager.Instance.CreateProjectile(projectileInitData);
                if (projectile != null) {
                    projectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT_TARGET;
                    projectile.transform.position = pos;
                    projectile.OwnDamage = attackRate;

                    //1. 방향 구하기
                    Vector3 startPos = projectile.transform.position;
                    Vector3 endPos = _targetList[_count].transform.position;
                    Vector3 newPos = endPos - startPos;

                    //2. 곱해질 값은 완성될 리소스에서 pivot이 세워질 방향의 반대 방향에 1.0f 로 지정하면 된다.
                    newPos.z = 0.0f;
                    newPos.Normalize();
                    // LookRotation with +z as forward and the flattened direction as up turns the
                    // projectile's local up axis toward the target in the screen plane.
                    projectile.transform.rotation = Quaternion.LookRotation(new Vector3(0.0f, 0.0f, 1.0f), newPos);

                    projectile.SetFire(true);
                }
            }
            // Subtracting the interval instead of zeroing keeps any extra time for the next shot.
            // A null entry or a failed creation still uses up its slot here.
            _skillTime -= _skillDelay;
            _count++;
        }
    }

    //> 함수

    public override void PostUpdateState() {
        // All timers move by the same smoothed delta each frame.
        _playTime += GameTimer.smoothDeltaTime;
        _addJumpTime -= GameTimer.smoothDeltaTime;
        _scaleUpTime -= GameTimer.smoothDeltaTime;
        _runTime -= GameTimer.smoothDeltaTime;
        _characterFxBlinkTime -= GameTimer.smoothDeltaTime;

        // 카메라 위치 조정
        if (_scaleUpTime <= 0f && canScaleUp) {
            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(false);
            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(true);
            canScaleUp = false;
        }
        else if (_skillOn) {
            _colorPositionControl.UpdataCharacterPosX();
            _colorPositionControl.UpdataCharacterPosY();
        }

        //--Blink_Start--//
        if (_addJumpTime <= 0) {
            // After two seconds the cut-in is hidden, and this call repeats on every later frame.
            UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, false);
        }

        if (_characterFxBlinkTime <= 0) {
            // Once FxBlinkTime has passed, the blink effect is requested again on every frame.
            _colorPositionControl.ShowBlinkEffect();
        }
        //! --Blink_End--//

        AnimationEnd();

        // Targets and projectiles start only after RunTime, and SetTargetUnit returns at once
        // after the targets are fixed.
        if (_runTime <= 0.0f) {
            SetTargetUnit();
            MakeProjectile();
        }

        // The test is strictly greater, so with a 1.7-second total the state ends on the first
        // frame past 1.7 seconds.
        if (_playTime > _castingRunTime) {
            EndState();
            return;
        }
    }

    public override void EndState() {
        // End is called only when Init succeeded in BeginState.
        if (_skillOn)
            _colorPositionControl.End();

        // The controller is dropped here and recreated in BeginState.
        _colorPositionControl = null;

        _addJumpTime = 2.0f;
        UnitControlManager.Instance.TagAble = true;
        if (_targetList != null) {
            _targetList.Clear();
            _targetList = null;
        }

        base.EndState();

        // Removing the state from its caller is the last step, after base.EndState.
        m_caller.RemoveState(m_eState);
    }
}
