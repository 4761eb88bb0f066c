/// <summary>
/// Builds and caches one skill state object per eSKILL value in m_initState. InitState creates a
/// state only the first time a skill is seen, except WIDE_LASER and ATK_UP, which get a new object
/// on every call that replaces the stored one. CreateNewState is a factory switch that returns a
/// new instance on each call. Unknown values log an error and fall back to a plain TSkillState, so
/// the cache never gets a null entry.
/// </summary>
public class SkillFSM : TGameFSM<eSKILL> {


    public override void InitState( eSKILL state ) {
        // Example: calling InitState(LIONVOICE) twice keeps the first object, while calling
        // InitState(WIDE_LASER) twice leaves the second new object in the dictionary and drops the
        // first from it.
        if( m_initState.ContainsKey( state ) && state != eSKILL.WIDE_LASER && state != eSKILL.ATK_UP){
            return;
        }

        // The indexer adds the key when it's absent and overwrites it when present, which is how
        // the two rebuilt skills are replaced.
        m_initState[ state ] = CreateNewState( state );
    }

    /// <summary>
    /// Each call returns a new object; code that needs the shared instance for a skill should read
    /// it from m_initState after InitState.
    /// </summary>
    public TSkillState<eSKILL> CreateNewState( eSKILL state ){
        TSkillState<eSKILL> result;
        // Every skill that needs its own behaviour needs a case here; any value without one falls
        // to the default branch and gets a state with only base behaviour.
        switch( state ) {
        case eSKILL.LIONVOICE : result = new LionVoiceState(); break;
        case eSKILL.GIGANTFIST : result = new GigantFistState(); break;
        case eSKILL.COIN_1 : result = new OneCoinState(); break;
        case eSKILL.COIN_10 : result = new TenCoinState(); break;
        case eSKILL.FUEL_RECOVER : result = new FuelRecoverState(); break;
        case eSKILL.WIDE_LASER : result = new WideLaserState(); break;
        case eSKILL.ATK_UP : result = new AtkUpState(); break;
        case eSKILL.MAGNETIC : result = new MagneticState(); break;
        case eSKILL.ATKPOW_UP : result = new AtkPowUpState(); break;
        case eSKILL.ATKSPEED_UP : result = new AtkSpeedUpState(); break;
        case eSKILL.FULL_POWER : result = new FullPowerState(); break;
        case eSKILL.UPGRADE_LV2 : result = new UpgradeLv2State(); break;
        case eSKILL.UPGRADE_LV3 : result = new UpgradeLv3State(); break;
        case eSKILL.UPGRADE_LV4 : result = new UpgradeLv4State(); break;
        case eSKILL.MAGNETIC_UP : result = new MagneticUpState(); break;
        case eSKILL.BUY_FULL_LEVELUP : result = new BuyFullLevelUpState(); break;
        case eSKILL.BUY_SHIELD : result = new BuyShieldState(); break;
        case eSKILL.BUY_SCOREBONUS : result = new BuyScoreBonusState(); break;
        case eSKILL.STAR_MAGNETIC_BUFF : result = new StarMagneticBuffState(); break;
        case eSKILL.STAR_SCORE_BUFF : result = new StarScoreBuffState(); break;
        case eSKILL.TRIGGER_SUICIDE : result = new TriggerSuicideState(); break;
        case eSKILL.TRIGGER_SPLIT : result = new TriggerSplitState(); break;
        case eSKILL.TRIGGER_SHIELD : result = new TriggerShieldState(); break;
        case eSKILL.TRIGGER_BOMBER_CROSS : result = new TriggerBomberCrossState(); break;
        case eSKILL.SCALE_UP : result = new ScaleUpState(); break;
        case eSKILL.RANGE_EXPLOSION : result = new RangeExplosionState(); break;
        case eSKILL.SELF_COPY : result = new SelfCopyState(); break;
        case eSKILL.MAKE_SHIELD : result = new MakeShieldState(); break;
        case eSKILL.KRAKEN01 : result = new Kraken01State(); break;
        case eSKILL.KRAKEN02 : result = new Kraken02State(); break;
        case eSKILL.KRAKEN03 : result = new Kraken03State(); break;
        case eSKILL.KRAKEN04 : result = new Kraken04State(); break;
        case eSKILL.H280_01 : result = new H280_01State(); break;
        case eSKILL.H280_03 : result = new H280_03State(); break;
        case eSKILL.HE280R_TRANSFORM : result = new HE280R_TransformState(); break;
        case eSKILL.HE280R_RIFLE01 : result = new HE280R_Rifle01State(); break;
        case eSKILL.HE280R_RIFLE02 : result = new HE280R_Rifle02State(); break;
        case eSKILL.HE280R_RIFLE03 : result = new HE280R_Rifle03State(); break;
        case eSKILL.HE280R_RIFLE04 : result = new HE280R_Rifle04State(); break;
        case eSKILL.HE280R_CANNON : result = new HE280R_CannonState(); break;
        case eSKILL.HE280R_CANNON3 : result = new HE280R_Cannon3State(); break;
        case eSKILL.HE280R_ROLLING : result = new HE280R_RollingState(); break;
        case eSKILL.GIANTMANTIS_01 : result = new GiantMantis_01State(); break;
        case eSKILL.GIANTMANTIS_02 : result = new GiantMantis_02State(); break;
        case eSKILL.GIANTMANTIS_03 : result = new GiantMantis_03State(); break;
        case eSKILL.GIANTMANTIS_04 : result = new GiantMantis_04State(); break;
        case eSKILL.WILDBEETLE_01 : result = new WidleBeetle_01State(); break;
        case eSKILL.WILDBEETLE_02 : result = new WidleBeetle_02State(); break;
        case eSKILL.WILDBEETLE_03 : result = new WidleBeetle_03State(); break;
        case eSKILL.WILDBEETLE_04 : result = new WidleBeetle_04State(); break;
        case eSKILL.SCORE : result = new ScoreState(); break;
        case eSKILL.TRIGGER_BODYRUSH: result = new TriggerBodyRushState(); break;
        case eSKILL.BODY_RUSH : result = new BodyRushState(); break;
        case eSKILL.BLOOD_SHADOW : result = new BloodShadowState(); break;
        case eSKILL.EAGLE_EYES : result = new EagleEyesState(); break;
        case eSKILL.BATTLESHIP_FRONT_READY : result = new BattleShipFrontReadyState(); break;
        case eSKILL.BATTLESHIP_MIDDLE_READY : result = new BattleShipMiddleReadyState(); break;
        case eSKILL.BATTLESHIP_END_READY : result = new BattleShipEndReadyState(); break;
        case eSKILL.BATTLESHIP_SUMMONENEMY_01 : result = new BattleShipSummonEnemy01State(); break;
        case eSKILL.BATTLESHIP_SUMMONENEMY_02 : result = new BattleShipSummonEnemy02State(); break;
        case eSKILL.KINGBLADE : result = new KingBladeSkill(); break;
        case eSKILL.GUILTYDRAGON : result = new GuiltyDragonSkill(); break;
        case eSKILL.BATTLESHIP_CANNON_LASER : result = new BattleShipCannonLaserState(); break;
        case eSKILL.WP_ABSORBER_SKILL : result = new WPAbsorberSkillState(); break;
        case eSKILL.GUID_BODY_RUSH : result = new GuidBodyRushState(); break;
        case eSKILL.DOOMGUARD_HEAD_CANNON : result = new DoomGuardHeadCannonState(); break;
        default:
            // The message carries both the enum name and its integer value, so a number with no
            // matching name can still be identified in the log.
            LogManager.Instance.Log( LogManager.eLogType.ERROR,
                    "[SkillFSM::CreateNewState]Unknow state : " +
                        state + "("+((int)state) +")",
                    "Log.txt", true
            );
            // The fallback keeps callers working without a null check, at the cost of a skill that
            // does only what the base state does.
            result = new TSkillState<eSKILL>();
            break;
        }

        return result;
    }
}
