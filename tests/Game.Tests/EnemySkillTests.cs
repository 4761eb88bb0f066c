using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class EnemySkillTests : EngineTest
    {
        // J30: an enemy whose row names a trigger skill takes it at spawn (SetSkill); the trigger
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
            Resources.Load<GameObject>("Prefabs/Enemy/Enemy1").AddComponent<BoxCollider>();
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

        static Enemy Spawn(int row, float x)
        {
            Enemy e = UnitManager.Instance.CreateEnemy(DataManager.Instance.GetEnemyTable(row), eUnitType.ENEMY);
            e.transform.position = new Vector3(x, 500, 0);
            e.Show(true);
            return e;
        }

        static BigEnemy BigEnemy()
        {
            GameObject p = Host.NewPrefab("Prefabs/BigEnemy/BigOne");
            Add<BigEnemy>(p, b => { b.aiName = ""; b.bigEnemyWeaponInfo = new BigEnemy.BigEnemyWeaponInfo[0]; Add<BoxCollider2D>(p, k => k.size = new Vector2(60, 60)); });
            BigEnemy big = UnitManager.Instance.CreateBigEnemy(DataManager.Instance.GetBigEnemyTable(1));
            big.transform.position = new Vector3(400, 500, 0);
            big.Show(true);
            return big;
        }
    }
}
