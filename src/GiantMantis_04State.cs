/*
 * Drives a rolling charge for the current boss in phases held in shared fields. The boss first
 * turns toward a pose facing away from the main character over a few frames. For one second after
 * that, LateUpdateState keeps re-aiming at the main character. PostUpdateState then charges along
 * the last aim, speeding up each frame until the boss leaves the screen area, puts it 1000 units
 * from its start on the opposite side, and rolls it back home. Finally it turns the boss back to
 * its starting rotation, and EndState restores height, hit state and effect.
 */
using UnityEngine;
using static DataTable;

public class GiantMantis_04State : TSkillState<eSKILL>
{
    #region Variable
    // EffectName
    private string effectName;

    /// <summary>
    /// BeginState jumps straight to SKILL_ATTACK. The charge switches to SKILL_END_WAIT when the
    /// boss leaves the area.
    /// </summary>
    private enum eSkillStep
    {
        SKILL_START,
        SKILL_START_WAIT,
        SKILL_ATTACK,
        SKILL_END_WAIT,
    }

    private bool attackStart = false;
    private bool effectAction = false;

    /// <summary>
    /// This counts up from zero once the opening turn ends. The first second is spent aiming, and
    /// after that the step switch runs.
    /// </summary>
    private float castingTime = 0; // 지연시간
    /// <summary>
    /// This is added to the charge speed every frame, not every second. The return leg adds 10 more
    /// on top of it.
    /// </summary>
    private float attackSpeed = 30f; // 공격 속도

    /// <summary>
    /// Current charge speed, starting at the boss's moveSpeed. With moveSpeed 100, attack frames
    /// use 130, 160, 190 and so on, each multiplied by that frame's delta time to get the step
    /// length.
    /// </summary>
    private float orginSpeed = 0;

    /// <summary>
    /// The boss position at start. The return leg heads back here, and EndState snaps the final
    /// height to its y.
    /// </summary>
    private Vector3 orginPos = Vector3.zero;
    private Vector3 targetPos = Vector3.zero;
    private Vector3 originTargetPos = Vector3.zero;
    /// <summary>
    /// Unit direction from the boss toward the main character in the xy plane, set while aiming.
    /// The charge moves along it.
    /// </summary>
    private Vector3 dirLookTarget = Vector3.zero;

    private eSkillStep skillStep = eSkillStep.SKILL_START;

    /// <summary>
    /// Set once the boss is back within 30 units of orginPos, or on death. It switches
    /// PostUpdateState to the closing turn.
    /// </summary>
    private bool arrive = false;

    private Effect collisionEffect;

    /// <summary>
    /// The rotation at start, restored by the closing turn and again by EndState.
    /// </summary>
    private Quaternion originLocalRot;
    private Quaternion targetLocalrot;
    /// <summary>
    /// The rotation when the return leg ends, which is the starting point of the closing turn.
    /// </summary>
    private Quaternion beforeRot;

    /// <summary>
    /// Lerp factor shared by the opening turn and the closing turn. The opening turn resets it to
    /// 0.1 when it finishes.
    /// </summary>
    private float turnFactor;

    private bool rotateEnd;

    /// <summary>
    /// Seconds the closing turn runs before EndState is called.
    /// </summary>
    private float delayTime;
    #endregion
    #region Function
    public GiantMantis_04State()
    {
        m_eState = eSKILL.GIANTMANTIS_04;
    }

    public override void BeginState()
    {
        base.BeginState();

        var st_skill = (DataTable.ST_SKILL)m_arg[0];
        if (st_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }

        effectName = st_skill.EffectName[0];
        effectAction = false;
        castingTime = 0;
        orginSpeed = UnitControlManager.Instance.CurrentBoss.moveSpeed; // 구해온 속도값 
        attackSpeed = 30;

        attackStart = false;

        orginPos = UnitControlManager.Instance.CurrentBoss.transform.position;
        targetPos = orginPos;
        originTargetPos = Vector3.zero;
        dirLookTarget = Vector3.zero;

        skillStep = eSkillStep.SKILL_START;

        arrive = false;

        originLocalRot = UnitControlManager.Instance.CurrentBoss.transform.localRotation;

        turnFactor = 0.1f;

        rotateEnd = false;

        delayTime = 0.5f;

        // Arg1 is indexed by boss level, so level 1 reads Arg1[0]. The row needs an entry for
        // every level the boss can have.
        UnitControlManager.Instance.CurrentBoss.SkillActDamage = (int)st_skill.Arg1[UnitControlManager.Instance.CurrentBoss.GetGameInfo.level - 1];
        UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", true);

        // The boss cannot be hit during the charge. EndState clears this on any exit where the
        // boss still exists.
        UnitControlManager.Instance.CurrentBoss.UnHitable = true;

        skillStep = eSkillStep.SKILL_ATTACK;

        if (UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
        {
            UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = true;
        }

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Gmantis_Attack_ThrilBody", eSoundType.FX);

        // Without a main character, the direction stays (1,1,0) and normalises to a diagonal. The
        // rotation keeps forward on +z and points the up axis from the main character toward the
        // boss.
        Vector3 lookDir = Vector3.one;
        if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
        {
            lookDir = UnitControlManager.Instance.CurrentBoss.transform.position - UnitControlManager.Instance.MainCharacter.transform.position;
        }
        lookDir.z = 0;
        lookDir.Normalize();

        targetLocalrot = Quaternion.LookRotation(new Vector3(0, 0, 1), lookDir);
    }

    #region WhatsThis
    // 회전이 부자연스러움
    private void ToTargetRotation()
    {
        if (rotateEnd == true)
        {
            return;
        }

        // Each frame adds 0.2 to the lerp factor: 0.3, 0.5, 0.7, 0.9, 1.1. Lerp clamps at 1, so
        // the turn ends once the factor passes 1, after five frames.
        if (turnFactor < 1f)
        {
            turnFactor += 0.2f;
            UnitControlManager.Instance.CurrentBoss.transform.localRotation = Quaternion.Lerp(originLocalRot, targetLocalrot, turnFactor);
        }
        else
        {
            turnFactor = 0.1f;
            rotateEnd = true;
        }
    }

    /// <summary>
    /// Returns true while the boss is inside the native screen rectangle widened by 300 on every
    /// side. With a width of 1280, the allowed x range is -300 to 1580.
    /// </summary>
    private bool IsInArea()
    {
        if (UnitControlManager.Instance.CurrentBoss.transform.position.x < -300)
        {
            return false;
        }
        if (UnitControlManager.Instance.CurrentBoss.transform.position.x > (UnitControlManager.Instance.gameCamera.nativeResolutionWidth + 300))
        {
            return false;
        }

        if (UnitControlManager.Instance.CurrentBoss.transform.position.y < -300)
        {
            return false;
        }
        if (UnitControlManager.Instance.CurrentBoss.transform.position.y > (UnitControlManager.Instance.gameCamera.nativeResolutionHeight + 300))
        {
            return false;
        }

        return true;
    }
    #endregion

    /// <summary>
    /// This runs only during the one-second aim window. It re-aims each frame at the main
    /// character, or at (240,-100) when there is none.
    /// </summary>
    public override void LateUpdateState()
    {
        if (attackStart == false)
        {
            return;
        }

        Vector3 tPos = new Vector3(240, -100, UnitControlManager.Instance.CurrentBoss.transform.position.z);
        if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
        {
            tPos = UnitControlManager.Instance.MainCharacter.transform.position;
        }

        Vector3 bossPos = UnitControlManager.Instance.CurrentBoss.transform.position;
        // The local holds boss-minus-target, which is used for the rotation. The field below holds
        // the opposite, target-minus-boss, which the charge follows.
        Vector3 dirLookTarget = bossPos - tPos;
        dirLookTarget.z = 0;
        dirLookTarget.Normalize();

        this.dirLookTarget = (tPos - bossPos);
        this.dirLookTarget.z = 0;
        this.dirLookTarget.Normalize();

        originTargetPos = orginPos + this.dirLookTarget * 1000;

        UnitControlManager.Instance.CurrentBoss.transform.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), dirLookTarget);
    }

    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {// 사망                        
            // The animation is cleared here because EndState does not reset "Rolling".
            if (UnitControlManager.Instance.CurrentBoss != null)
                UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", false);

            arrive = true;

            EndState();            
            return;
        }

        // Nothing else runs until the opening turn finishes. That turn takes a fixed number of
        // frames, whatever the delta time.
        ToTargetRotation();

        if (rotateEnd == false)
        {
            return;
        }

        if (arrive == false)
        {
            castingTime += GameTimer.smoothDeltaTime;
            // attackStart stays true for the first second, letting LateUpdateState keep aiming.
            // After that the direction is frozen and the steps run.
            if (castingTime <= 1f)
            {
                attackStart = true;
            }
            else
            {
                attackStart = false;

                switch (skillStep)
                {
                    case eSkillStep.SKILL_START: // 시작
                        break;
                    case eSkillStep.SKILL_START_WAIT: // 준비동작
                        break;
                    case eSkillStep.SKILL_ATTACK: // 공격

                        // The trail effect is spawned once per charge under the boss's effect
                        // slot. Its first child is then reset so it sits exactly on the slot.
                        if (effectAction == false)
                        {
                            if (collisionEffect == null)
                            {
                                collisionEffect = HFEffectManager.Instance.PlayEffect(
                                           effectName,
                                           false,
                                           UnitControlManager.Instance.CurrentBoss.effectSlot,
                                           Vector3.zero,
                                           Vector3.zero,
                                           Vector3.one
                                           );
                                UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localPosition = Vector3.zero;
                                UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localRotation = Quaternion.identity; // 각도에 따른 보정
                                UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localScale = Vector3.one;
                            }

                            effectAction = true;
                        }

                        // targetPos accumulates the movement, and the position is written from it
                        // each frame.
                        orginSpeed += attackSpeed;
                        targetPos += dirLookTarget * GameTimer.smoothDeltaTime * orginSpeed;
                        UnitControlManager.Instance.CurrentBoss.transform.position = targetPos;

                        // 이동위치 계산
                        if (IsInArea() == false)
                        {
                            // Leaving the area puts the boss 1000 units from orginPos on the side
                            // opposite the charge. For example, charging right from x 500 restarts
                            // it at x -500, and it rolls back in from there.
                            UnitControlManager.Instance.CurrentBoss.transform.position = orginPos - dirLookTarget * 1000;
                            orginSpeed = UnitControlManager.Instance.CurrentBoss.moveSpeed; // 속도 초기화

                            skillStep = eSkillStep.SKILL_END_WAIT;
                            targetPos = UnitControlManager.Instance.CurrentBoss.transform.position;
                        }


                        break;
                    case eSkillStep.SKILL_END_WAIT: // 종료대기
                    {
                        // On the return leg, speed grows by 40 per frame, and MoveTowards never
                        // overshoots orginPos. Being within 30 units counts as home.
                        if (Vector3.Distance(UnitControlManager.Instance.CurrentBoss.transform.position, orginPos) > 30f)
                        {
                            orginSpeed += attackSpeed + 10;
                            dirLookTarget = orginPos - UnitControlManager.Instance.CurrentBoss.transform.position;
                            dirLookTarget.z = 0;
                            dirLookTarget.Normalize();
                            targetPos = Vector3.MoveTowards(targetPos, orginPos, GameTimer.smoothDeltaTime * orginSpeed);
                            UnitControlManager.Instance.CurrentBoss.transform.position = targetPos;
                        }
                        else
                        {
                            // The collider and the effect are shut down only once, guarded by
                            // effectAction.
                            if (effectAction == true)
                            {
                                if (UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
                                {
                                    UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = false;
                                }

                                if (collisionEffect != null)
                                {
                                    HFEffectManager.Instance.StopEffect(collisionEffect);
                                    collisionEffect = null;
                                }



                                effectAction = false;
                            }

                            UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rolling", false);

                            arrive = true; // 마무리

                            // 되돌아오기 연출
                            beforeRot = UnitControlManager.Instance.CurrentBoss.transform.localRotation;
                        }                            
                        break;                            
                    }
                    default:
                        break;
                }
            }
        }
        else // 어느 위치에서든 도달하여 끝작업 시작
        {
            // The closing phase needs a main character. Without one, the state ends at once.
            if (UnitControlManager.Instance == null || UnitControlManager.Instance.MainCharacter == null)
            {
                EndState();
                return;
            }

            // turnFactor goes 0.4, 0.7 and 1.0, so the turn back completes in three frames.
            // Meanwhile the state waits out the 0.5 seconds.
            delayTime -= GameTimer.smoothDeltaTime;
            if (delayTime > 0)
            {
                turnFactor += 0.3f;
                UnitControlManager.Instance.CurrentBoss.transform.localRotation = Quaternion.Lerp(beforeRot, originLocalRot, turnFactor);
            }
            else
            {
                EndState();
                return;
            }

        }
    }

    public override void EndState()
    {
        // This runs on every exit. It restores the start rotation, keeps the final x and z but
        // snaps y back to the start height, and clears UnHitable.
        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.transform.localRotation = originLocalRot;
            targetPos = UnitControlManager.Instance.CurrentBoss.transform.position;
            targetPos.y = orginPos.y;
            UnitControlManager.Instance.CurrentBoss.transform.position = targetPos;

            UnitControlManager.Instance.CurrentBoss.UnHitable = false;
            UnitControlManager.Instance.CurrentBoss.UseSkillend();

        }

        // Stops the trail if the skill ended before the return leg stopped it.
        if (collisionEffect != null)
        {
            HFEffectManager.Instance.StopEffect(collisionEffect);
        }
        collisionEffect = null;

        base.EndState();
        m_caller.RemoveState(m_eState);
    }
    #endregion
}
