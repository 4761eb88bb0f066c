/*
 * Runs a boss charge skill in time-based phases, after setting skill damage, making the boss
 * unhittable and enabling its skill collider. For the first second, LateUpdateState turns the
 * boss's up axis away from the main character and records that character's position. From one to
 * two seconds the boss accelerates toward the recorded position while above a target height, with
 * an effect attached. After two seconds it accelerates back up to its start height, and the state
 * ends at the casting time or on the boss's death.
 */
using UnityEngine;

public class WidleBeetle_04State : TSkillState<eSKILL>
{
    private string EffectName;
    
    private bool IsHit;
    private float _FrameTime;
    private float ActTime;
    private float _Speed;
    private float _SpeedStep = 28f;
    private bool _IsTargetLock;

    private Effect _Effect;
    

    /// <summary>
    /// The descent runs only while the boss's y is above this height.
    /// </summary>
    private float TargetHeightPos;

    private Vector3 StartPosition = Vector3.zero;
    private Vector3 MovePosition = Vector3.zero;
    private Vector3 PlayerPosition = Vector3.zero;

    public WidleBeetle_04State()
    {
        m_eState = eSKILL.WILDBEETLE_04;
    }

    public override void BeginState()
    {
        base.BeginState();


        DataTable.ST_SKILL m_skill = (DataTable.ST_SKILL)m_arg[0];

        if (m_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }
        EffectName = m_skill.EffectName[0];


        ActTime = m_skill.CastingTime;
        //진행 여부
        IsHit = false;
        _FrameTime = 0;


        //이동에관한 변수
        _Speed = UnitControlManager.Instance.CurrentBoss.moveSpeed + 100f;
        // Speed starts at the boss's move speed plus 100 and grows by this step every frame of
        // movement, not every second. Example: 60 frames of movement add 840.
        _SpeedStep = 14;

        //타격 방향에관한 변수
        _IsTargetLock = false;


        StartPosition = UnitControlManager.Instance.CurrentBoss.transform.position;
        // StartPosition keeps the start point for the return; MovePosition is the position that is
        // actually moved each frame.
        MovePosition = StartPosition;
        PlayerPosition = Vector3.zero;
        TargetHeightPos = 100f;


        //타격량 설정
        UnitControlManager.Instance.CurrentBoss.SkillActDamage = (int)m_skill.Arg1[UnitControlManager.Instance.CurrentBoss.GetGameInfo.level - 1];
        

        // The damage set just above reads Arg1 at the boss level minus one, so level 1 reads
        // Arg1[0].
        UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("HornBody");
        UnitControlManager.Instance.CurrentBoss.UnHitable = true;


        if(UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
        { UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = true; }
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("WBeetle_Attack_HornBody", eSoundType.FX);
    }


    public override void LateUpdateState()
    {
        if(_IsTargetLock == false) { return; }

        Vector3 targetPos = new Vector3(240, 100, UnitControlManager.Instance.CurrentBoss.transform.position.z);
        if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
        {
            targetPos = UnitControlManager.Instance.MainCharacter.transform.position;
        }
        
        Vector3 pos = UnitControlManager.Instance.CurrentBoss.transform.position;
        // Z is zeroed so the aim stays in the x-y plane; LookRotation keeps forward on +z and
        // points the boss's up axis away from the target.
        Vector3 normal = pos - targetPos;

        // The last position recorded here is the point the descent phase later moves toward.
        PlayerPosition = targetPos;
        normal.z = 0;
        normal.Normalize();
        UnitControlManager.Instance.CurrentBoss.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), normal);
    }

    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }


        _FrameTime += GameTimer.smoothDeltaTime;
        if(_FrameTime < ActTime)
        {
            // Each phase is chosen from elapsed time alone; with a casting time of 2 seconds or
            // less the return phase never runs.
            if(_FrameTime <= 1)
            {
                _IsTargetLock = true;
            }
            else if (_FrameTime > 1 && _FrameTime <= 2)
            {
                _IsTargetLock = false;

                // The limit is the higher of the locked y and the player's current y, so a player
                // who has risen since the lock stops the descent sooner.
                TargetHeightPos = PlayerPosition.y;
                if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
                {
                    TargetHeightPos = Mathf.Max(PlayerPosition.y, UnitControlManager.Instance.MainCharacter.transform.position.y);
                }

                if (UnitControlManager.Instance.CurrentBoss.transform.position.y > TargetHeightPos)//목표지점까지 이동
                {
                    // IsHit marks that the descent has begun, so the effect is created and
                    // effectSlot's first child is reset only on the first descent frame.
                    if (IsHit == false)
                    {
                        if(_Effect == null)
                        {
                            _Effect = HFEffectManager.Instance.PlayEffect(EffectName, false, UnitControlManager.Instance.CurrentBoss.effectSlot, Vector3.zero,Vector3.zero,Vector3.one);
                        }
                        
                        UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localPosition = Vector3.zero;
                        UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localRotation = Quaternion.identity;
                        UnitControlManager.Instance.CurrentBoss.effectSlot.GetChild(0).transform.localScale = Vector3.one;

                        IsHit = true;
                    }



                    _Speed += _SpeedStep * 1;

                    Vector3 normal = PlayerPosition - UnitControlManager.Instance.CurrentBoss.transform.position;
                    normal.z = 0;
                    normal.Normalize();
                    // MovePosition accumulates the motion apart from the transform, and the
                    // direction is recomputed each frame toward the locked position.
                    MovePosition += normal * GameTimer.smoothDeltaTime * _Speed;

                    UnitControlManager.Instance.CurrentBoss.transform.position = MovePosition;
                }
            }
            else if (_FrameTime > 2)
            {
                //원점으로 가야한다.
                if (UnitControlManager.Instance.CurrentBoss.transform.position.y < StartPosition.y)
                {
                    // On the first return frame after a descent, the skill collider is disabled
                    // and the effect is stopped.
                    if (IsHit == true)
                    {
                        if (UnitControlManager.Instance.CurrentBoss.skillCollisionCollider != null)
                        { UnitControlManager.Instance.CurrentBoss.skillCollisionCollider.enabled = false; }
                        if (_Effect != null)
                        {
                            HFEffectManager.Instance.StopEffect(_Effect);
                            _Effect = null;
                        }
                        IsHit = false;
                    }

                    // _Speed is not reset, so the return starts at whatever speed the descent
                    // ended with.
                    _Speed += _SpeedStep * 1;

                    Vector3 normal = StartPosition - UnitControlManager.Instance.CurrentBoss.transform.position;
                    normal.z = 0;
                    normal.Normalize();
                    MovePosition += normal * GameTimer.smoothDeltaTime * _Speed;
                    // Clamping y keeps the last frame from overshooting the start height, which
                    // also ends this branch on the next frame.
                    if(MovePosition.y >StartPosition.y)
                    {
                        MovePosition.y = StartPosition.y;
                    }

                    UnitControlManager.Instance.CurrentBoss.transform.position = MovePosition;
                    UnitControlManager.Instance.CurrentBoss.gameObject.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), new Vector3(0, 0 ,0));
                }
            }
        }
        else
        {

            EndState();
            return;
        }
    }

    public override void EndState()
    {
        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            // Restores the hittability set in BeginState; the effect is stopped here too in case
            // the state ends mid-descent.
            UnitControlManager.Instance.CurrentBoss.UnHitable = false;    
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }
        if(_Effect != null)
        {
            HFEffectManager.Instance.StopEffect(_Effect);
        }
        _Effect = null;
        base.EndState();
        m_caller.RemoveState(m_eState);
    }
}
