/*
 * Runs a grenade strike for the current boss. BeginState reads names and numbers from the skill
 * row, starts the "Grenade" animation and places a warning marker projectile at the main
 * character's position. PostUpdateState releases the marker when the boss's Move flag is false,
 * plays a throw effect at a hand bone at 1.7 seconds, and from CastingTime on calls Damage every
 * frame. Damage clears the marker, fires bursts of blasts every 0.3 seconds at random spots around
 * the target point, and hits the main character at most once when in range on x. It ends after
 * eleven bursts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WidleBeetle_03State : TSkillState<eSKILL>
{
    #region Variable
    /// <summary>
    /// EffectName entries 0, 1 and 2 hold the marker prefab, the blast effect and the throw effect,
    /// so the row needs all three.
    /// </summary>
    private string skillPrefabName = string.Empty;
    private string skillEffectName = string.Empty;
    private string bombEffectName = string.Empty;

    private float castingTime = 0; // 지연시간
    /// <summary>
    /// Elapsed time since start. It drives both the 1.7-second throw effect and the CastingTime
    /// check.
    /// </summary>
    private float weaponEffectTime = 0; // 무기이펙트 출력 지연시간
    /// <summary>
    /// Arg1[0] is the half-width of the square where blasts land and of the x range that hits the
    /// main character.
    /// </summary>
    private float blastRadius = 0;

    private float randPosX = 0;
    private float randPosY = 0;

    /// <summary>
    /// Ensures the main character is hit at most once per cast.
    /// </summary>
    private bool invenAttack = false;
    private bool effectPlayed = false;
    

    /// <summary>
    /// The target point is fixed at start. Blasts and the hit check keep using it even if the
    /// character moves away.
    /// </summary>
    private Vector3 decalPos = Vector3.zero; // 데칼 포지션
    private Vector3 sumPos = Vector3.zero;

    private Projectile resultProjectile;

    private float runSkillTime = 0.3f; // 스킬 진행 시간 지연

    private Transform[] childTrans;

    /// <summary>
    /// Arg2 values 0 to 2 offset the throw effect from the hand bone, and values 3 to 5 give its
    /// rotation. At least six entries are needed.
    /// </summary>
    private List<float> pos;

    private bool damageSound;

    /// <summary>
    /// Number of blast bursts fired so far.
    /// </summary>
    private int nRunEffectCount = 0;
    #endregion
    #region Function
    public WidleBeetle_03State()
    {
        m_eState = eSKILL.WILDBEETLE_03;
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

        castingTime = st_skill.CastingTime;
        skillPrefabName = st_skill.EffectName[ 0];
        skillEffectName = st_skill.EffectName[1];
        bombEffectName = st_skill.EffectName[2];
        blastRadius = st_skill.Arg1[0];
        pos = st_skill.Arg2;

        weaponEffectTime = 0;
        runSkillTime = 0.3f;
        randPosX = 0;
        randPosY = 0;

        invenAttack = false;
        effectPlayed = false;
        damageSound = false;
        nRunEffectCount = 0;

        // 공격 애니메이션
        UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Grenade", true);

        decalPos = new Vector3(240, 100, UnitControlManager.Instance.CurrentBoss.transform.position.z);
        if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
        {
            decalPos = UnitControlManager.Instance.MainCharacter.transform.position;
        }      
        decalPos.z -= 250; // 캐릭터에게 모일지 않도록 설정

        // 발사체 생성
        Projectile.InitData initData = new Projectile.InitData();
        initData.prefabName = skillPrefabName;
        initData.moveSpeed = 0;
        initData.owner = null;
        initData.targetObj = null;
        // A zero-speed projectile with no owner or target, used only as a ground marker. If
        // creation returns null, the skill still runs without a marker.
        resultProjectile = UnitManager.Instance.CreateProjectile(initData,false, false);

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Wbeetle_Attack_Grenade", eSoundType.FX);

        if (resultProjectile != null)
        {
            resultProjectile.projectileCreateType = eProjectileCreateType.SKILLEFFECT;
            resultProjectile.transform.position = decalPos;
            resultProjectile.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
            resultProjectile.gameObject.SetActive(true);
            GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_Attack_warn", eSoundType.FX);

        }
        // Cached once, so the hand bone is found by name in this array when the throw effect is
        // due.
        childTrans = UnitControlManager.Instance.CurrentBoss.unitObject.GetComponentsInChildren<Transform>();

    }

    private void Damage()
    {
        // This is checked before the burst timer. The state therefore ends on the call after the
        // eleventh burst, about 3.3 seconds past CastingTime.
        if (nRunEffectCount > 10)
        {
            EndState();
            return;
        }
        if (resultProjectile != null)
        {
            resultProjectile.gameObject.SetActive(false);
            resultProjectile.Release();
            resultProjectile = null;
        }
        if (damageSound == false)
        {
            GameSceneManager.Instance.gameSound.PlayOneShotAudio("Boss_Skill_Explosion", eSoundType.FX);
            damageSound = true;
        }

        // A burst of two blasts fires when the timer runs out. With the timer reset to 0.3, bursts
        // come every 0.3 seconds, the first one 0.3 seconds in.
        runSkillTime -= GameTimer.smoothDeltaTime;
        if (runSkillTime <= 0f)
        {
            // 데미지 이펙트
            for (int i = 0; i < 2; ++i)
            {
                sumPos = decalPos;
                sumPos.z -= 300;

                // Random.Range with ints excludes its maximum, so a radius of 50.9 gives whole
                // offsets from -50 to 49 on each axis. Both blasts sit 300 further toward -z than
                // the marker.
                randPosX = Random.Range(-(int)blastRadius, (int)blastRadius);
                randPosY = Random.Range(-(int)blastRadius, (int)blastRadius);

                sumPos.x += randPosX;
                sumPos.y += randPosY;

                HFEffectManager.Instance.PlayEffect(
                          skillEffectName,
                          true,
                          null,
                          sumPos,
                          Vector3.zero,
                          Vector3.one
                          );
            }
            runSkillTime = 0.3f;
            nRunEffectCount++;
        }

        if (invenAttack == false)
        {
            float mainPos = 240;
            if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
            {
                mainPos = UnitControlManager.Instance.MainCharacter.transform.position.x;
            }

            // Only x is compared. With the marker at x 240 and a radius of 60, a character
            // anywhere from x 180 to 300 is hit, whatever its y. The check repeats every frame
            // until it hits, so walking into range later still counts.
            if(mainPos >= (decalPos.x - blastRadius) && mainPos <= (decalPos.x + blastRadius))
            {
                if (UnitControlManager.Instance != null && UnitControlManager.Instance.MainCharacter != null)
                {
                    // The damage is the boss's attackPower truncated to an int.
                    UnitControlManager.Instance.MainCharacter.HarmDamage((int)UnitControlManager.Instance.CurrentBoss.GetGameInfo.attackPower);
                }
                invenAttack = true;
            }
            
        }
    }


    public override void PostUpdateState()
    {
        base.PostUpdateState();

        if (UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
        {// 사망
            EndState();
            return;
        }        

        // The marker may be released here before CastingTime. Damage and EndState release it only
        // if it is still held, so it is released once.
        if (UnitControlManager.Instance.CurrentBoss.Move == false && resultProjectile != null)
        {
            resultProjectile.gameObject.SetActive(false);
            resultProjectile.Release();
            resultProjectile = null;
        }

        weaponEffectTime += GameTimer.smoothDeltaTime;
        // The throw effect plays once. If the bone is not found, the search repeats on every later
        // frame.
        if (weaponEffectTime >= (1.7f) && (effectPlayed == false))
        {
            if (childTrans != null)
            {
                for (int i = 0; i < childTrans.Length; ++i)
                {
                    if (childTrans[i].name == "Bip001 R Finger1")
                    {
                        Vector3 vecTemp = childTrans[i].position;
                        vecTemp.x += pos[0];
                        vecTemp.y += pos[1];
                        vecTemp.z += pos[2];
                        HFEffectManager.Instance.PlayEffect(
                                bombEffectName,
                                true,
                                null,
                                vecTemp,
                                new Vector3(pos[3], pos[4], pos[5]),
                                new Vector3(3f, 3f, 3f)
                                );
                        effectPlayed = true;
                        break;
                    }
                    
                }
            }
        }
        
        // Damage runs every frame from CastingTime onward, and each call advances the burst timer.
        if (weaponEffectTime >= castingTime)
        {
            Damage();
        }
    }

    public override void EndState()
    {
        // Covers exits before Damage ran, including death and a failed start.
        if (resultProjectile != null)
        {
            resultProjectile.gameObject.SetActive(false);
            resultProjectile.Release();
            resultProjectile = null;
        }

        if (UnitControlManager.Instance.CurrentBoss != null)
        {
            UnitControlManager.Instance.CurrentBoss.unitObject.SetBool("Grenade", false);
            UnitControlManager.Instance.CurrentBoss.UseSkillend();
        }

        base.EndState();
        m_caller.RemoveState(m_eState);
    }
    #endregion
}
