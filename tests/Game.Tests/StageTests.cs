/*
 * Drives whole stages through the engine host. Fixtures register phases by name, StartStage plays
 * them in the order given, and each test kills enemies or the boss, then waits for the next node
 * or for the result screen. Node is read fresh on each poll, so a node captured earlier can be
 * compared with it to tell one phase from the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class StageTests : EngineTest
    {
        /// <summary>
        /// The enemy list is copied to an array first because each kill can take the enemy out of
        /// the live list while the loop runs; every enemy takes 1000 damage.
        /// </summary>
        static void KillAll()
        {
            foreach (Enemy e in UnitControlManager.Instance.EnemyList.ToArray()) e.HarmDamage(1000);
        }

        [Fact]
        public void PhasesCreateTheirEnemiesAndClearInOrderToTheResult()
        {
            Phase("Phase1", Enemies(2));
            Phase("Phase2", Enemies(1));
            GameSceneManager game = StartStage("Phase1", "Phase2");
            StageNode first = Node;
            // The result of RunUntil is not checked here, so a timeout shows up as the failed
            // Assert that follows.
            Host.RunUntil(() => first.CreatedEnemyCount == 2, 300);
            Assert.Equal(2, first.CreatedEnemyCount);

            int clears = 0;
            // The handler is attached only to the first node, so the count must still be 1 after
            // the last phase ends.
            first.onStageNodeClear += () => clears++;
            KillAll();
            // The next phase is recognised by a Node that is not null, is not the first one, and
            // has created its single enemy.
            Assert.True(Host.RunUntil(() => Node != first && Node != null && Node.CreatedEnemyCount == 1, 1200));
            Assert.Equal(1, clears);
            Assert.Equal(2, first.KilledEnemyCount);
            Assert.Equal(2, DataManager.Instance.GetInGameData.killEnemyCount);   // counted by the phase result

            KillAll();
            // Clearing the last phase shows the result UI instead of starting another node.
            Assert.True(Host.RunUntil(() => game.resultUI.gameObject.activeSelf, 3000));
            Assert.Equal(1, clears);
            Assert.True(game.isClear);
        }
    

        [Fact]
        public void ABossPhaseCreatesItsBossAndClearsWhenTheBossIsGone()
        {
            Phase("Phase1", Enemies(1));
            Phase("BossPhase", ABoss());
            GameSceneManager game = StartStage("Phase1", "BossPhase");
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            KillAll();
            Assert.True(Host.RunUntil(() => UnitControlManager.Instance.CurrentBoss != null, 1200));
            Boss boss = UnitControlManager.Instance.CurrentBoss;
            // The boss is created under the instantiated boss phase object, which gives its parent
            // the "(Clone)" name.
            Assert.Equal("BossPhase(Clone)", boss.transform.parent.name);

            boss.transform.position = new Vector3(240, 200, 0);
            boss.Show(true);                               // as the boss's entrance does
            Assert.True(Host.RunUntil(() => boss.GetGameInfo.life < 50, 120));
            // The gauge is expected to equal life divided by 50; for example, a life of 40 gives
            // 0.8.
            Assert.Equal(boss.GetGameInfo.life / 50f, UnitControlManager.Instance.bossUI.gauge.Value);   // the life bar
            boss.HarmDamage(1000);
            Assert.True(Host.RunUntil(() => game.resultUI.gameObject.activeSelf, 3000));
            Assert.Null(UnitControlManager.Instance.CurrentBoss);
            Assert.Equal(30 + 3, DataManager.Instance.GetInGameData.gainExp);
            Assert.True(game.isClear);
        }
    }
}
