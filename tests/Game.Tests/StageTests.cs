using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class StageTests : EngineTest
    {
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
            Host.RunUntil(() => first.CreatedEnemyCount == 2, 300);
            Assert.Equal(2, first.CreatedEnemyCount);

            int clears = 0;
            first.onStageNodeClear += () => clears++;
            KillAll();
            Assert.True(Host.RunUntil(() => Node != first && Node != null && Node.CreatedEnemyCount == 1, 1200));
            Assert.Equal(1, clears);
            Assert.Equal(2, first.KilledEnemyCount);
            Assert.Equal(2, DataManager.Instance.GetInGameData.killEnemyCount);   // counted by the phase result
            Assert.Equal(1, DataManager.Instance.GetInGameData.excellentCount);

            KillAll();
            Assert.True(Host.RunUntil(() => game.resultUI.gameObject.activeSelf, 3000));
            Assert.Equal(1, clears);
            Assert.True(game.isClear);
        }
    }
}
