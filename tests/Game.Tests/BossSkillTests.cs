/*
 * Drives each boss pattern end to end in the test host. BossPrefab registers a boss prefab whose
 * only skill entry is the pattern under test. The theory starts a one-enemy stage, spawns that
 * boss, fires CallUseSkill and steps frames until the skill flag clears. Shows turns the expected
 * sign ("part:Name", "equip:3", "move", ...) into a predicate whose baselines are read when it is
 * built, so it is called after the boss is placed and before the skill starts. A case can also ask
 * for a minimum duration, a time scale and a lost part.
 */
using System;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class BossSkillTests : EngineTest
    {
        // A boss pattern, picked by the AI's "skillIndex" value, runs from Boss.CallUseSkill:
        // while it runs the boss shows what the pattern does (parts or the boss play its animation,
        // its weapons are equipped, it moves, shoots or summons), and at its end UseSkillend hands
        // the boss back to its AI (UseSkill false, Move true). WidleBeetle's grenade bursts come
        // 0.3 s apart, eleven of them. The rushes end at a low frame rate too (timeScale 4 gives
        // fifteen frames a second), and BattleShip's summons when one hatch is destroyed.
        [Theory]
        [InlineData(18, "part:LegAttack1")]   // Kraken
        [InlineData(19, "equip:0")]
        [InlineData(20, "part:LegAttack2")]
        [InlineData(21, "shot")]
        [InlineData(22, "boss:MissileFire")]  // H280
        [InlineData(24, "move")]
        [InlineData(31, "boss:ChangeRobot")]  // HE280R
        [InlineData(73, "fire:0")]
        [InlineData(74, "fire:1")]
        [InlineData(75, "fire:2")]
        [InlineData(76, "fire:3")]
        [InlineData(32, "fire:4")]
        [InlineData(53, "fire:4")]
        [InlineData(33, "move")]
        [InlineData(33, "move", 0f, 4f)]
        [InlineData(35, "equip:1")]           // GiantMantis
        [InlineData(36, "equip:4")]
        [InlineData(37, "equip:5")]
        [InlineData(38, "move")]
        [InlineData(38, "move", 0f, 4f)]
        [InlineData(44, "equip:0")]           // WidleBeetle
        [InlineData(45, "equip:3")]
        [InlineData(46, "hurt", 3.3f)]
        [InlineData(47, "move")]
        [InlineData(61, "boss:FrontFire")]    // BattleShip
        [InlineData(62, "boss:MiddleFire")]
        [InlineData(63, "boss:CannonTransform")]
        [InlineData(64, "summon")]
        [InlineData(65, "summon")]
        [InlineData(65, "summon", 0f, 1f, 26)]
        [InlineData(68, "shot")]
        public void BossPatternRunsFromCallUseSkillToUseSkillend(int state, string shows, float lasts = 0, float timeScale = 1, int lostPart = -1)
        {
            // The prefab's skill list holds 100 + state, and the asserts below expect that entry
            // to run as eSKILL state, e.g. 146 runs as 46.
            BossPrefab(100 + state);
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            Boss boss = UnitManager.Instance.CreateBoss(DataManager.Instance.GetBossTable(2), 1);
            boss.transform.position = new Vector3(480, 450, 0);
            boss.Show(true);
            // 0 here points at the single entry the prefab put in skillIndex.
            boss.GetComponent<FSM.StateMachine>().SetIntValue("skillIndex".GetHashCode(), 0);
            Host.Step();
            // Built only now, after one frame, so the start position, projectile count, enemy
            // counter and life it compares against are those from just before the skill.
            Func<bool> seen = Shows(boss, shows);
            // saw is latched with |= because a sign such as an animator bool or an equipped weapon
            // may hold for only part of the pattern and be gone when the skill ends.
            bool saw = false;
            float start = Time.time;

            // Only the rush cases raise it, and only after the setup frame, so the pattern alone
            // runs at the scaled rate.
            Time.timeScale = timeScale;
            boss.CallUseSkill();
            // Only the case with lostPart 26 releases a part, and it does so after the skill has
            // begun, so the summon must still end with that part gone.
            if (lostPart >= 0) boss.EnemyPartsRelease(lostPart);
            Assert.True(boss.BuseSkill);
            Assert.True(boss.CheckSkill((eSKILL)state));
            // Each frame first folds the sign into saw, then the loop stops once CheckSkill no
            // longer reports the pattern; RunUntil gives false if 900 frames pass first.
            Assert.True(Host.RunUntil(() => { saw |= seen(); return !boss.CheckSkill((eSKILL)state); }, 900));
            Assert.True(saw);
            // lasts guards patterns that must not end early: the 3.3 s for state 46 equals eleven
            // bursts times the 0.3 s gap; every other case passes 0.
            Assert.True(Time.time - start >= lasts);
            Assert.False(boss.BuseSkill);
            Assert.True(boss.Move);
        }

        static Func<bool> Shows(Boss boss, string what)
        {
            // w[1] exists only for the kinds written with a colon; the other kinds never read it.
            string[] w = what.Split(':');
            Vector3 start = boss.transform.position;
            int shots = UnitControlManager.Instance.ProjectileList.Count;
            // These baselines are fixed when Shows is called, not each time the predicate runs.
            int made = UnitControlManager.Instance.CreateEnemyIndex, life = DataManager.Instance.GetInGameData.currentLife;
            switch (w[0])
            {
                // True once any slot with a part enemy has that enemy's body animator bool w[1]
                // set; slots with no enemy are skipped.
                case "part": return () => Array.Exists(boss.enemyPart, p => p.enemy != null && p.enemy.unitObject.GetBool(w[1]));
                case "boss": return () => boss.unitObject.GetBool(w[1]);
                case "equip": return () => boss.bossWeaponInfo[int.Parse(w[1])].weapon.Equiped;
                // Reads the part enemy in slot w[1] directly, so that slot must hold one; it
                // counts only while the part is active and its weapon is equipped.
                case "fire": return () => { Enemy p = boss.enemyPart[int.Parse(w[1])].enemy; return p.gameObject.activeSelf && p.GetWeapon.Equiped; };
                // More than 50 units from where the boss stood when Shows was called, e.g. from
                // (480, 450) to beyond (530, 450).
                case "move": return () => Vector3.Distance(start, boss.transform.position) > 50;
                case "hurt": return () => DataManager.Instance.GetInGameData.currentLife < life;
                case "shot": return () => UnitControlManager.Instance.ProjectileList.Count > shots;
                // Any other kind, here "summon", passes once the enemy creation counter has grown.
                default: return () => UnitControlManager.Instance.CreateEnemyIndex > made;
            }
        }

        /// A boss prefab as the editor holds the big ones: part slots with part enemies (those the
        /// patterns use), weapon slots with skill weapons, a body animator and an effect slot.
        internal static void BossPrefab(int skill)
        {
            GameObject part = Host.NewPrefab("Prefabs/Enemy/Part");
            part.layer = (int)eUnitType.ENEMY_PART;
            Add<Enemy>(part, e =>
            {
                e.aiName = "";
                Add<BoxCollider2D>(part, k => k.size = new Vector2(40, 40));
                e.unitObject = Add<Animator>(Child("Body", part.transform));
                Child("Tip", Child("Arm", e.unitObject.transform).transform);
                e.lifeUI = Add<EnemyLifeUI>(Child("LifeUI", part.transform), l => Wire(l, l.transform, 0));
            });

            GameObject p = Host.NewPrefab("Prefabs/Boss/BossX");
            p.layer = BossLayer;
            p.AddComponent<FSM.StateMachine>();
            p.AddComponent<MovableObject>();
            // Slots listed here get part index 3 and the rest 0; the fire cases read enemyPart 0
            // to 4 and the lost-part case slot 26, all in this list.
            int[] used = { 0, 1, 2, 3, 4, 15, 26, 27 };
            Add<Boss>(p, b =>
            {
                b.aiName = "";
                b.moveSpeed = 100;
                b.skillIndex = new[] { skill };
                b.enemyPart = new Boss.PartInfo[28];
                for (int i = 0; i < 28; i++)
                    b.enemyPart[i] = new Boss.PartInfo { index = Array.IndexOf(used, i) >= 0 ? 3 : 0, slot = Child("PartSlot" + i, p.transform).transform };
                b.bossWeaponInfo = new Boss.BossWeaponInfo[18];
                // Only weapon slots 0 to 5 name a prefab, which covers every equip case (0, 1, 3,
                // 4, 5); the other slots get none.
                for (int i = 0; i < 18; i++)
                    b.bossWeaponInfo[i] = new Boss.BossWeaponInfo { weaponPrefabName = i < 6 ? "PilotGun" : null, isSkill = true, animName = "Weapon" + i, attackAnimName = "",
                        atkSpeed = new float[0], slot = Child("WeaponSlot" + i, p.transform).transform };
                // Set to empty arrays and lists rather than left null, so boss code that walks
                // them finds nothing.
                b.boosterInfo = new Boss.BoosterInfo[0];
                b.actChangeGoalCount = new int[0];
                b.itemIndex = new System.Collections.Generic.List<int>();
                b.itemCount = new System.Collections.Generic.List<int>();
                // The boss's own 100 by 100 box is the one listed as its collision collider.
                b.collisionCollider = new Collider2D[] { Add<BoxCollider2D>(p, k => k.size = new Vector2(100, 100)) };
                b.unitObject = Add<Animator>(Child("Body", p.transform));
                Child("Bip001 R Finger1", b.unitObject.transform);
                b.effectSlot = Child("EffectSlot", p.transform).transform;
                Child("Effect", b.effectSlot);
            });
        }
    }
}
