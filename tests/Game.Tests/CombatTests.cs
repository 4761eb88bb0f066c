using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class CombatTests : EngineTest
    {
        [Fact]
        public void PlayerShotsKillForScoreAndEnemyContactHurtsThePlayer()
        {
            Phase("Phase1", Enemies(2));
            StartStage("Phase1");
            Host.RunUntil(() => Node.CreatedEnemyCount == 2, 300);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            Enemy[] enemies = UnitControlManager.Instance.EnemyList.ToArray();
            Player.ScoreRate = 0.5f;                       // adds: the rate becomes 1.5
            int life = play.currentLife;

            enemies[0].transform.position = Player.MainWeapon.projectileSlotData[0].slot.position;
            Assert.True(Host.RunUntil(() => enemies[0].GetGameInfo.life < 20, 60));
            Assert.True(Host.RunUntil(() => Node.KilledEnemyCount == 1, 60));
            Assert.Equal(75, play.gainScore);
            Assert.Equal(3, play.gainExp);
            Assert.Equal(50, Node.PhaseScore);

            enemies[1].transform.position = Player.transform.position;
            Host.Step(2);
            Assert.Equal(life - 5, play.currentLife);
        }
    }
}
