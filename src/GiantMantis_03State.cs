/// <summary>
/// Runs a timed two-weapon volley for the current boss. BeginState reads the skill row, starts the
/// "Wave" animation and sets the fire speed of weapon slots 4 and 5 while leaving them unequipped.
/// PostUpdateState runs one timer that arms both weapons at RunTime and ends the state at
/// CastingTime. EndState disarms them, reports the skill finished and removes this state from its
/// caller.
/// </summary>
public class GiantMantis_03State : TSkillState<eSKILL>
{
    #region Variable
    private float castingTime = 0;
    private float fireTime = 0;
    private float fireSpeed = 0;

    private float skillRunTime = 0;

    int leftWeapon = 4;
    int rightWeapon = 5;
    #endregion
    #region Function
    public GiantMantis_03State()
    {
        m_eState = eSKILL.GIANTMANTIS_03;
    }

    public override void BeginState()
    {
        base.BeginState();

        // The first argument must be the skill row. A null row, a missing boss or a boss with no
        // life left ends the state before any weapon is touched.
        var st_skill = (DataTable.ST_SKILL)m_arg[0];
        if (st_skill == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {
            EndState();
            return;
        }

        castingTime = st_skill.CastingTime;
        skillRunTime = st_skill.RunTime;

        fireSpeed = st_skill.Arg1[0];

        fireTime = 0;

        leftWeapon = 4;
        rightWeapon = 5;

        // 공격 애니메이션
        UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Wave", true);

        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;
    }

   

    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {// 사망
            EndState();
            return;
        }

        fireTime += GameTimer.smoothDeltaTime;
        // One timer drives both thresholds. With RunTime 1 and CastingTime 3, the weapons fire
        // from the one-second mark until the state ends at three seconds. If RunTime is not below
        // CastingTime, arming and ending fall on the same frame.
        if (fireTime >= skillRunTime)
        {
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = true;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = true;
        }

        if (fireTime >= castingTime)
        {
            EndState();
            return;
        }
        
    }

    public override void EndState()
    {
        // This is also reached from a failed start, so boss access is guarded, while the base
        // cleanup and RemoveState run either way.
        if(UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Wave", false);

            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;

            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }

        base.EndState();
        m_caller.RemoveState(m_eState);
    }
    #endregion
}
