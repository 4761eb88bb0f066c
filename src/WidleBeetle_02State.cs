/// <summary>
/// Runs a horn weapon attack for the current boss. BeginState reads the skill row, starts the
/// "Horn" animation and the wing sound, and leaves weapon slots 2 and 3 unequipped. PostUpdateState
/// arms them with the row's fire speed from RunTime onward and ends the state at CastingTime.
/// EndState disarms them, reports the skill finished and removes this state from its caller.
/// </summary>
public class WidleBeetle_02State : TSkillState<eSKILL>
{
    #region Variable
    private float castingTime = 0;
    private float attackTime = 0;
    private float runTime = 0;

    private float fireSpeed = 0;

    int leftWeapon = 2;
    int rightWeapon = 3;
    #endregion
    #region Function
    public WidleBeetle_02State()
    {
        m_eState = eSKILL.WILDBEETLE_02;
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
        runTime = st_skill.RunTime;

        // Stored now but applied to the weapons only once the timer reaches RunTime.
        fireSpeed = st_skill.Arg1[0];

        attackTime = 0;

        leftWeapon = 2;
        rightWeapon = 3;

        // 공격 애니메이션
        UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Horn", true);

        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
        UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("WBeetle_Attack_Wing", eSoundType.FX);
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

        // Past RunTime, equip and fire speed are written again every frame until the end. For
        // example, RunTime 1 and CastingTime 2.5 give 1.5 seconds of fire.
        attackTime += GameTimer.smoothDeltaTime;
        if (attackTime >= runTime)
        {
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = true;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = true;

            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.WeaponInfo.fireSpeed = fireSpeed;
        }

        if (attackTime >= castingTime)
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
            UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Horn", false);

            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[leftWeapon].weapon.Equiped = false;
            UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[rightWeapon].weapon.Equiped = false;

            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }

        base.EndState();
        m_caller.RemoveState(m_eState);
    }
    #endregion
}
