/*
 * Casts a screen-wide skill: after RunTime it plays an opening effect, deals one life-proportional
 * hit to the boss and its parts, and spreads flat damage over the on-screen enemies until
 * CastingTime. BeginState loads the first entries of the skill row's arrays from m_arg[0], freezes
 * the other units and starts the zoom and cut-in, and PostUpdateState then drives everything from
 * _playTime. ShowEffect and BossDamage each act once, guarded by _openingEffectShown and
 * _effectShow. Damage runs every frame and moves through a snapshot of the enemy list in step with
 * elapsed time. SkillAnimEnd restores the character after a fixed 2.37 seconds, while CastingTime
 * separately ends the state.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class LionVoiceState : TSkillState<eSKILL> {
    /// <summary>
    /// 사용할 이펙트명
    /// </summary>
    private string _effectName;

    private string _effectName1;

    /// <summary>
    /// 캐릭터 애니메이션 시간
    /// </summary>
    private float _castingTime;

    /// <summary>
    /// 데미지 시간
    /// </summary>
    private float _runTime;

    /// <summary>
    /// 데미지
    /// </summary>
    private float _damage;

    /// <summary>
    /// 체력 비율 데미지
    /// </summary>
    private float _damageRate;

    /// <summary>
    /// 플레이 타임
    /// </summary>
    private float _playTime;

    /// <summary>
    /// 연출 타임
    /// </summary>
    private float _effectShowTime;

    /// <summary>
    /// 확대 연출 타임
    /// </summary>
    private float _scaleUpTime;

    /// <summary>
    /// 확대 여부
    /// </summary>
    private bool canScaleUp = true;

    /// <summary>
    /// 추가 점프시간
    /// </summary>
    private float _addJumpTime = 2f;

    /// <summary>
    /// 스킬 발동 중
    /// </summary>
    private bool _skillOn;

    /// <summary>
    /// 이펙트 표현
    /// </summary>
    private bool _effectShow;

    /// <summary>
    /// 스킬 애니메이션
    /// </summary>
    private bool _skillAnim;

    /// <summary>
    /// 총 몬스터의 공격시간 ( 2.377sec )
    /// </summary>
    private float _skillTotalAnimTime = 2.37f;

    // 캐릭터 위치조정
    private MainCharcterUpdatePosition _colorPositionControl = new MainCharcterUpdatePosition();

    // 벌어지는 폭발의 시간
    private float _explosionShowTime;

    // 폭발 리소스 생성 카운트
    private int _explosionTick;

    // 이펙트 연출 여부
    private bool _openingEffectShown;

    // 리스트에 넣기
    private List<Enemy> _enemyList = new List<Enemy>();

    // 리스트에 넣기
    private List<BigEnemy> _bigEnemyList = new List<BigEnemy>();

    // 데미지 적용 카운트
    private int _enemyDamageCount;
    private int _bigEnemyDamageCount;

    //--Blink_Start--//

    /// <summary>
    /// 캐릭터 연출 타임
    /// 캐릭터 연출 타임이 지나면 Blink 연출
    /// </summary>
    private float _characterFxBlinkTime;

    //--Blink_End--//

    public LionVoiceState() {
        m_eState = eSKILL.LIONVOICE;
    }

    public override void BeginState() {
        base.BeginState();
        _enemyDamageCount = 0;
        _bigEnemyDamageCount = 0;

        var gameInfoLevel = UnitControlManager.Instance.MainCharacter.GetGameInfo.level - 1;
        if (gameInfoLevel < 0)
            gameInfoLevel = 0;

        // Unlike the other skills, damage and damage rate ignore the character level and always
        // use the first entries.
        var stiSkill = (DataTable.ST_SKILL) m_arg[0];
        _castingTime = stiSkill.CastingTime;
        _scaleUpTime = stiSkill.ScaleUpTime;
        _runTime = stiSkill.RunTime;
        _damage = stiSkill.Arg1[0];
        _damageRate = stiSkill.Arg2[0];

        _effectName = stiSkill.EffectName[0];
        _effectName1 = stiSkill.EffectName[1];

        //--Blink_Start--//
        _characterFxBlinkTime = stiSkill.FxBlinkTime;
        //--Blink_End--//

        _playTime = 0f;
        _effectShowTime = 0f;
        canScaleUp = true;
        _addJumpTime = 2f;
        // Damage waits this long before it first applies hits. The value is never reset during a
        // run, so every later call applies.
        _explosionShowTime = 0.04f;

        _effectShow = false;
        _openingEffectShown = false;
        _skillTotalAnimTime = 2.37f;
        _skillAnim = false;
        _explosionTick = 0;

        if (_colorPositionControl == null)
            _colorPositionControl = new MainCharcterUpdatePosition();

        _skillOn = _colorPositionControl.Init();

        UnitControlManager.Instance.SetAllUnitAction(false);
        UnitControlManager.Instance.MainCharacter.SetAnimation("ActSkill");
        UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(true);

        // 캐릭터 확대 애니메이션 활성화
        UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleUpAnim(canScaleUp);

        // CutScene
        UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, true);

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("KingLion_Skill_Start", eSoundType.FX);
        UnitControlManager.Instance.TagAble = false;


        // The snapshot lists start empty, so the first Damage call copies the current enemies.
        _enemyList.Clear();
        _bigEnemyList.Clear();
    }

    public override void PostUpdateState() {
        _playTime += GameTimer.smoothDeltaTime;
        _addJumpTime -= GameTimer.smoothDeltaTime;
        _scaleUpTime -= GameTimer.smoothDeltaTime;
        _characterFxBlinkTime -= GameTimer.smoothDeltaTime;

        // 카메라 위치 조정
        if (_scaleUpTime <= 0f && canScaleUp) {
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
            UnitControlManager.Instance.ShowCutScene(UnitControlManager.Instance.MainCharacter.cutInIndex - 1, false);
        }

        if (_characterFxBlinkTime <= 0) {
            _colorPositionControl.ShowBlinkEffect();
        }
        //! --Blink_End--//

        if (_runTime < _playTime) {
            ShowEffect();
            BossDamage();
            Damage();
        }

        // 보스 위치에 폭발 연출 생성
        if (_effectShow && _explosionTick < 15 && UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf) {
            _effectShowTime += GameTimer.smoothDeltaTime;
            if (_effectShowTime >= 0.07f) {
                var pos = UnitControlManager.Instance.CurrentBoss.gameObject.transform.position;
                // Integer Random.Range excludes the upper bound, so offsets run from −65 to 64 in
                // x and from −35 to 109 in y, drawn 30 units nearer on z.
                pos.x = pos.x + Random.Range(-65, 65);
                pos.y = pos.y + Random.Range(-35, 110);
                pos.z = pos.z - 30;

                GameSceneManager.Instance.gameSound.PlayAudio("Hit", false, eSoundType.FX);

                HFEffectManager.Instance.PlayEffect("SkillExplosion", true, null, pos, Vector3.zero, Vector3.one);

                _explosionTick++;
                _effectShowTime = 0f;
            }
        }

        SkillAnimEnd();

        if (_playTime > _castingTime) {
            // This is a last call before ending. The rate is clamped to 1, so every enemy left in
            // the snapshot is handled.
            Damage();

            EndState();
        }
    }

    private void ShowEffect() {
        if (_openingEffectShown)
            return;
        //* 연출 시작
        var position = new Vector3(240, 400, 400);
        // Both opening effects play at a fixed position, the second 60 units further on z.
        HFEffectManager.Instance.PlayEffect(_effectName, true, null, position, Vector3.zero, Vector3.one);

        position.z = position.z + 60;

        HFEffectManager.Instance.PlayEffect(_effectName1, true, null, position, Vector3.zero, Vector3.one);

        _openingEffectShown = true;
    }

    private bool IsInArea(Vector3 pos) {
        // Points up to 40 units beyond the left, right and bottom edges and up to 50 units beyond
        // the top still count, so slightly off-screen units are hit.
        if (pos.x < -40 ||
            pos.x >= UnitControlManager.Instance.gameCamera.nativeResolutionWidth + 40 ||
            pos.y < -40 ||
            pos.y >= UnitControlManager.Instance.gameCamera.nativeResolutionHeight + 50) {
            return false;
        }
        return true;
    }


    //< 강제 폭발 이펙트
    private void ShowSkillExplosionEffect(Vector3 pos) {
        var position = pos;
        // Explosions are drawn 50 units lower on z than the hit point.
        position.z = position.z - 50;
        HFEffectManager.Instance.PlayEffect("SkillExplosion", true, null, position, Vector3.zero, Vector3.one);

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Hit", eSoundType.FX);
    }

    //> 강제 폭발 이펙트

    //< 보스 데미지
    private void BossDamage() {
        // Returns without setting _effectShow while no active boss exists, so the check repeats
        // every frame after RunTime until one appears.
        if (_effectShow || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.gameObject.activeSelf == false)
            return;

        if (IsInArea(UnitControlManager.Instance.CurrentBoss.transform.position)) {
            ShowSkillExplosionEffect(UnitControlManager.Instance.CurrentBoss.transform.position);
            // The boss loses its level's Life value times _damageRate, truncated; with 20000 life
            // and 0.05, that is 1000.
            UnitControlManager.Instance.CurrentBoss.HarmDamage(
                (int) (UnitControlManager.Instance.CurrentBoss.BossInfo.Life[UnitControlManager.Instance.CurrentBoss.GetGameInfo.level - 1] * _damageRate));
        }

        if (UnitControlManager.Instance.CurrentBoss.enemyPart != null) {
            for (int i = 0; i < UnitControlManager.Instance.CurrentBoss.enemyPart.Length; ++i) {
                // Parts are skipped when missing, inactive, with an empty Life list, or outside
                // the area. Unlike BloodShadow, there is no collider check.
                if (UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy == null ||
                    UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.gameObject.activeSelf == false ||
                    UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life.Count <= 0 ||
                    IsInArea(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position) == false) {
                    continue;
                }
                ShowSkillExplosionEffect(UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.transform.position);
                UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.HarmDamage(
                    (int) (UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.EnemyInfo.Life[
                        UnitControlManager.Instance.CurrentBoss.enemyPart[i].enemy.GetGameInfo.level - 1] * _damageRate));
            }
        }
        // This is set even when neither the boss nor any part was in the area, so the hit is never
        // retried.
        _effectShow = true;
    }

    //> 보스 데미지

    //< 데미지
    private void Damage() {
        // With no normal enemies, the method returns before reaching the big-enemy loop as well.
        if (UnitControlManager.Instance.EnemyList == null || UnitControlManager.Instance.EnemyList.Count <= 0)
            return;

        // 데미지 시작
        if (_enemyList.Count == 0) {
            // The snapshot is taken only while it is empty, so enemies spawned later are not
            // added.
            _enemyList.AddRange(UnitControlManager.Instance.EnemyList);
        }

        _explosionShowTime -= GameTimer.smoothDeltaTime;
        if (_explosionShowTime < 0f) {
            // rate is the share of the damage window, from RunTime to CastingTime, that has
            // passed. With 10 enemies, RunTime 1, CastingTime 3 and a play time of 2, rate is 0.5
            // and the first 5 snapshot entries are handled.
            var rate = (_playTime - _runTime) / (_castingTime - _runTime);
            if (rate > 1f)
                rate = 1f;
            var lerp = (int) Mathf.Lerp(0f, _enemyList.Count, rate);

            // Every index up to lerp is used up, including null or out-of-area enemies, so each
            // snapshot entry is considered once.
            while (_enemyDamageCount < lerp) {
                var enemy = _enemyList[_enemyDamageCount];
                if (enemy != null && IsInArea(enemy.transform.position)) {
                    var damage = (int) _damage;
                    // Enemies sharing the character's property take the damage multiplied by the
                    // character's PropertyDamage.
                    if (UnitControlManager.Instance.MainCharacter.property == enemy.property)
                        damage = (int) (_damage * UnitControlManager.Instance.MainCharacter.CharacterInfo.PropertyDamage);

                    ShowSkillExplosionEffect(enemy.transform.position);
                    enemy.HarmDamage(damage);
                }
                _enemyDamageCount++;
            }

            // Big enemies take a share of their own life rather than the flat damage, paced by the
            // same rate.
            lerp = (int) Mathf.Lerp(0f, _bigEnemyList.Count, rate);
            while (_bigEnemyDamageCount < lerp) {
                var bigEnemy = _bigEnemyList[_bigEnemyDamageCount];
                if (bigEnemy != null && IsInArea(bigEnemy.transform.position)) {
                    ShowSkillExplosionEffect(bigEnemy.transform.position);
                    bigEnemy.HarmDamage((int) (bigEnemy.EnemyInfo.Life[bigEnemy.GetGameInfo.level - 1] * _damageRate));
                }
                _bigEnemyDamageCount++;
            }
        }
    }

    //> 데미지

    //--SkillAnimEnd_Start--//

    /// <summary>
    /// 스킬 점프 하여 착지하는 시간을 맞춰야 하기 때문에
    /// 스킬 애니메이션의 끝나는 시간을 코딩으로 체크하여 애니메이션을 OFF 한다
    /// </summary>
    private void SkillAnimEnd() {
        // Acts once, after 2.37 seconds of smoothed time.
        if (_skillAnim)
            return;

        _skillTotalAnimTime -= GameTimer.smoothDeltaTime;
        if (_skillTotalAnimTime <= 0.0f) {
            UnitControlManager.Instance.MainCharacter.ChangeCharacterScaleDownAnim(canScaleUp);
            UnitControlManager.Instance.MainCharacter.ChangeCharacterSkillAnim(false);
            UnitControlManager.Instance.SetAllUnitAction(true);
            // Sets the cut-in countdown to three seconds, so the hide call in PostUpdateState
            // waits until it runs out again.
            _addJumpTime = 3f;
            // Tagging is turned back on here rather than in EndState.
            UnitControlManager.Instance.TagAble = true;
            UnitControlManager.Instance.MainCharacter.UnbeatableBySkill = true;
            _skillAnim = true;
        }
    }

    //--SkillAnimEnd_End--//

    public override void EndState() {
        if (_skillOn)
            _colorPositionControl.End();

        // The controller is dropped here and recreated in BeginState.
        _colorPositionControl = null;

        base.EndState();

        m_caller.RemoveState(m_eState);
    }
}
