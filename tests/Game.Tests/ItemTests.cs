using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class ItemTests : EngineTest
    {
        [Fact]
        public void AKilledEnemyDropsItsRowAndPickupsApplyTheirEffect()
        {
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            play.currentLife = 100;
            Enemy enemy = UnitControlManager.Instance.EnemyList.First();
            enemy.transform.position = new Vector3(400, 400, 0);

            enemy.HarmDamage(1000);
            Host.Step(10);
            Item[] drops = UnitControlManager.Instance.ItemList.Where(i => i.gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { "Coin", "Fuel" }, drops.Select(i => i.ItemInfo.Name).OrderBy(n => n));
            Assert.All(drops, i => Assert.Equal(new Vector3(400, 400, 0), i.transform.position));

            Player.transform.position = new Vector3(400, 400, 0);
            Host.Step(3);
            Assert.Equal(1, play.gainJewel);
            Assert.Equal(120, play.currentLife);           // fuel: a tenth of the 200 max life
            Assert.All(drops, i => Assert.False(i.gameObject.activeSelf));
        }
    }
}
