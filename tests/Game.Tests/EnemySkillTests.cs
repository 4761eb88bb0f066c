using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class EnemySkillTests : EngineTest
    {
        // An enemy whose row names a trigger skill takes it at spawn (SetSkill); the trigger
        // then acts through BuffState as the enemy is hit (suicide, split, shield, bomber cross)
        // or through ActSkillTimer once shown for its run time (body rush, also on a big enemy):
        // the effect is seen, and the state that acts ends (not running, its buff gone).
        [Theory]
        [InlineData(11, 3, eSKILL.TRIGGER_SUICIDE, "blast")]     // grows twice, then its blast kills the neighbour
        [InlineData(12, 3, eSKILL.TRIGGER_SPLIT, "split")]       // dying, it leaves two copies at half life
        [InlineData(13, 2, eSKILL.MAKE_SHIELD, "shield")]        // below 70% a shield cuts the next hit to a quarter
        [InlineData(15, 3, eSKILL.TRIGGER_BOMBER_CROSS, "cross")] // dying, it fires four shots
        [InlineData(14, 0, eSKILL.BODY_RUSH, "rush")]            // after 1 s it rushes down off the screen
        [InlineData(-1, 0, eSKILL.BODY_RUSH, "rush")]            // the same on a big enemy
        public void EnemyTriggerSkillActsWhenHitOrTimedAndEnds(int row, int hits, eSKILL act, string shows)
        {
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            Resources.Load<GameObject>("Prefabs/Enemy/Enemy1").AddComponent<BoxCollider>();   // the split reads its width
            BaseUnit unit = row > 0 ? Spawn(row, 100) : BigEnemy();
            Enemy neighbour = Spawn(1, 150);
            Host.Step();
            int life = unit.GetGameInfo.life, shots = UnitControlManager.Instance.ProjectileList.Count;
            float startY = unit.transform.position.y, lowest = startY;

            for (int i = 0; i < hits; i++) { unit.HarmDamage(40); Host.Step(); }
            Func<bool> seen = shows switch
            {
                "blast" => () => unit.transform.localScale.x > 2f && neighbour.GetGameInfo.life <= 0,
                "split" => () => UnitControlManager.Instance.EnemyList.Count(e => e.EnemyInfo.Index == 12 && e.gameObject.activeSelf && e.GetGameInfo.life == 50) == 2,
                "shield" => () => unit.GetGameInfo.life == life - 50 && unit.BuffType.Contains(eSKILL.MAKE_SHIELD),
                "cross" => () => UnitControlManager.Instance.ProjectileList.Count >= shots + 4,
                _ => () => startY - lowest > 300f,
            };
            bool saw = false;
            Assert.True(Host.RunUntil(() =>
            {
                lowest = Math.Min(lowest, unit.transform.position.y);
                saw |= seen();
                return saw && !unit.CheckSkill(act) && !unit.BuffType.Contains(act);
            }, 600));
            if (shows == "rush") Assert.False(unit.gameObject.activeSelf);
        }

        // Guided rush: a phase's GuidBodyRushAction, beside the create action that made its
        // enemy, starts GUID_BODY_RUSH: after its delay the enemy turns to the pilot and dashes at
        // it, and at the end of its run it is taken out (ForceDieByTimeLimit).
        [Fact]
        public void PhaseGuidBodyRushDashesItsEnemyAtThePilotAndEnds()
        {
            GameObject p = Host.NewPrefab("Prefabs/Enemy/Rusher");
            Add<Enemy>(p, e => { e.aiName = ""; p.AddComponent<MovableObject>(); });
            Phase("Phase1", go =>
            {
                Add<CreateEnemyAction>(go, a => { a.enemyIndex = 16; a.level = 1; a.stateValueKey.hashKey = "Rusher".GetHashCode(); a.enemyType = FSM.BaseAction.EnemyType.GROUP; });
                Add<GuidBodyRushAction>(go, a => { a.enemySlot.hashKey = "Rusher".GetHashCode(); a.startDelay = 0.3f; a.moveTime = 1f; });
            });
            StartStage("Phase1");
            Enemy rusher = UnitControlManager.Instance.EnemyList.First(e => e.EnemyInfo.Index == 16);
            rusher.transform.position = Player.transform.position + new Vector3(150, 400, 0);
            rusher.Show(true);
            float far = Vector3.Distance(rusher.transform.position, Player.transform.position), nearest = far;

            Assert.True(Host.RunUntil(() => rusher.CheckSkill(eSKILL.GUID_BODY_RUSH), 10));
            Assert.True(Host.RunUntil(() =>
            {
                nearest = Math.Min(nearest, Vector3.Distance(rusher.transform.position, Player.transform.position));
                return !rusher.CheckSkill(eSKILL.GUID_BODY_RUSH);
            }, 300));
            Assert.True(nearest < far - 300);
            Assert.False(rusher.gameObject.activeSelf);
        }

        // WP absorber: the main pilot's weapon part, its skill timer run out while attacking
        // (CheckActSkillTime), starts WPAbsorberSkillState: the part moves out to its offset, draws
        // in an enemy shot within reach and destroys it, then comes back, and the state ends,
        // handing the part its movement back.
        [Fact]
        public void WeaponPartAbsorberStartsFromItsTimerDrawsInAnEnemyShotAndEnds()
        {
            Phase("Phase1", Enemies(1));
            PartsPrefab();
            StartStage(() => DataManager.Instance.GetAccountData.SaveSlotMainWeaponParts(1), "Phase1");
            WeaponParts part = UnitControlManager.Instance.AddWeapon;
            Vector3 home = part.transform.localPosition;

            Assert.True(Host.RunUntil(() => part.CheckSkill(eSKILL.WP_ABSORBER_SKILL), 300));
            Assert.True(part.skillInfo.actSkill);
            Assert.True(Host.RunUntil(() => part.transform.localPosition == new Vector3(0, 150, 0), 60));
            Projectile shot = UnitManager.Instance.CreateProjectile(new Projectile.InitData { prefabName = "Bullet" });
            shot.SetFire(true);
            shot.transform.position = part.leftAnimController.transform.position + new Vector3(0, 60, 0);
            Host.Step(5);
            Assert.True(Vector3.Distance(shot.transform.position, part.leftAnimController.transform.position) < 60);
            Assert.True(Host.RunUntil(() => !shot.gameObject.activeSelf, 60));

            Assert.True(Host.RunUntil(() => !part.CheckSkill(eSKILL.WP_ABSORBER_SKILL), 300));
            Assert.False(part.skillInfo.actSkill);
            Assert.True(part.Move);
            Assert.NotEqual(new Vector3(0, 150, 0), part.transform.localPosition);
            var next = new System.Collections.Generic.HashSet<Projectile>();
            for (int i = 0; i < 40; i++) next.Add(UnitManager.Instance.CreateProjectile(new Projectile.InitData { prefabName = "Bullet" }));
            Assert.Equal(40, next.Count);                   // its effects went back to the pool once each
        }

        /// The weapon part prefab of st_weapon_parts row 1, with its absorber skill (row 169).
        static void PartsPrefab()
        {
            GameObject p = Host.NewPrefab("Prefabs/WeaponParts/Parts1");
            Add<WeaponParts>(p, w =>
            {
                w.aiName = "";
                w.attatchedToCharacter = true;
                w.skillInfo = new WeaponParts.SkillInfo { hasSkill = true, skillIndex = 169, skillActTime = new[] { 0.5f } };
                w.weaponSlot = new[] { Child("WeaponSlot", p.transform).transform };
                w.effectSlot = new[] { Child("EffectL", p.transform), Child("EffectR", p.transform) };
                w.leftAnimController = Add<Animator>(Child("Left", p.transform));
                w.rightAnimController = Add<Animator>(Child("Right", p.transform));
                w.leftAnimController.transform.localPosition = new Vector3(-30, 0, 0);
                w.rightAnimController.transform.localPosition = new Vector3(30, 0, 0);
            });
        }

        static Enemy Spawn(int row, float x)
        {
            Enemy e = UnitManager.Instance.CreateEnemy(DataManager.Instance.GetEnemyTable(row), eUnitType.ENEMY);
            e.transform.position = new Vector3(x, 500, 0);
            e.Show(true);
            return e;
        }
    }
}
