/// <summary>
/// Runs a two-rifle burst for the current boss. BeginState reads the skill row, plays the "Rifle"
/// animation and a ready sound, and gives weapon slots 0 and 1 the row's fire speed while they are
/// unequipped. PostUpdateState arms both once at CastingTime and ends the state at RunTime, on one
/// shared timer. EndState disarms them, reports the skill finished and removes this state from its
/// caller.
/// </summary>
public class WidleBeetle_01State : TSkillState<eSKILL>
{
    #region Variable
    private float castingTime = 0;
    private float firingTime = 0;

    private float skillRunTime = 0;
    private float fireSpeed = 0;
    /// <summary>
    /// Makes the arming happen once instead of on every frame after CastingTime.
    /// </summary>
    private bool arriveTime = false;

    int leftWeapon = 0;
    int rightWeapon = 1;
    #endregion
    #region Function
    public WidleBeetle_01State()
    {
        m_eState = eSKILL.WILDBEETLE_01;
    }

    public override void BeginState()
    {
        base.BeginState();

        // The first argument must be the skill row. Without it, or without a living boss, the
        // state ends before anything starts.
        var st_skill = (DataTable.ST_SKILL)m_arg[0];
        if (st_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }

        castingTime = st_skill.CastingTime;
        skillRunTime = st_skill.RunTime;

        fireSpeed = st_skill.Arg1[0];

        firingTime = 0;

        arriveTime = false;

        leftWeapon = 0;
        rightWeapon = 1;

        // 공격 애니메이션
        UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", true);

        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("WBeetle_Attack_Ready", eSoundType.FX);
    }


    #region WhatsThis
    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {// 사망
            EndState();
            return;
        }

        // Here CastingTime opens the firing window and RunTime closes it. With CastingTime 0.5 and
        // RunTime 2, the rifles fire for 1.5 seconds.
        firingTime += GameTimer.smoothDeltaTime;
        if (firingTime >= castingTime && arriveTime == false)
        {
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = true;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = true;

            arriveTime = true;
        }

        if (firingTime >= skillRunTime)
        {
            EndState();
            return;
        }
    }
    #endregion

    public override void EndState()
    {
        // This is also reached from a failed start, so boss access is guarded, while the base
        // cleanup and RemoveState run either way.
        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Rifle", false);

            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;

            UnitControlManager.Instance.CurrentBoss.UseSkillend();

        }

        base.EndState();
        m_caller.RemoveState(m_eState);
    }
    #endregion
}
