/*
 * Checks how death on a stage is revived. Die forces a lethal hit, and each death opens the
 * respawn UI and pauses the timer. OnRespawn restores life to 200 and counts the revive. The first
 * test dies three times and expects the held revive item to be spent and 200 and 300 jewels to be
 * paid. A fourth death then ends the stage as failed, even when onStageClear is called before the
 * result shows. The second test gives one revive item but only 50 jewels after a jewel revive, and
 * expects the item to be used with no jewels taken.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class RespawnTests : EngineTest
    {
        /// <summary>
        /// Setting life to 1 first makes the 5 damage lethal whatever life the player had.
        /// </summary>
        static void Die()
        {
            DataManager.Instance.GetInGameData.currentLife = 1;
            Player.HarmDamage(5);
        }

        [Fact]
        public void DeathRevivesWithAnOwnedReviveThenJewelsAtMostThreeTimesThenFails()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            uint jewels = account.jewel.Value;

            for (int death = 0; death < 3; death++)
            {
                Die();
                Assert.True(Host.RunUntil(() => game.respawnUI.gameObject.activeSelf && GameTimer.Pause, 120));
                game.respawnUI.OnRespawn();
                Assert.False(game.respawnUI.gameObject.activeSelf);
                Assert.Equal(200, DataManager.Instance.GetInGameData.currentLife);
                Assert.Equal(death + 1, game.CurrentRespawnCount);
                Host.RunSeconds(2);                        // past the respawn's grace period
            }
            // After three revives the held item count is 0 and two jewel revives cost 200 and 300,
            // 500 in total.
            Assert.Equal(0u, account.itemData.respawnCount.Value);
            Assert.Equal(jewels - 200 - 300, account.jewel.Value);

            Die();
            Assert.True(Host.RunUntil(() => game.StageEnd, 600));   // the fail result has started
            StageManager.Instance.onStageClear();                  // and the stage clears before it shows
            Assert.True(Host.RunUntil(() => game.resultUI.gameObject.activeSelf, 600));
            Assert.False(game.isClear);
            Assert.False(game.respawnUI.gameObject.activeSelf);
        }

        // A revive item got after a jewel revive is used, however many jewels that revive's price
        // asked.
        [Fact]
        public void AHeldReviveIsUsedWithTooFewJewelsForTheLastPrice()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            // With no item held, this first revive must be paid in jewels.
            account.itemData.respawnCount.Value = 0;
            Die();
            Assert.True(Host.RunUntil(() => game.respawnUI.gameObject.activeSelf && GameTimer.Pause, 120));
            game.respawnUI.OnRespawn();
            Host.RunSeconds(2);

            account.itemData.respawnCount.Value = 1;
            // 50 jewels is fewer than the next jewel price, so only the item can pay for this
            // revive.
            account.jewel.Value = 50;
            Die();
            Assert.True(Host.RunUntil(() => game.respawnUI.gameObject.activeSelf && GameTimer.Pause, 120));
            game.respawnUI.OnRespawn();
            Assert.False(game.respawnUI.gameObject.activeSelf);
            Assert.Equal(0u, account.itemData.respawnCount.Value);
            Assert.Equal(50u, account.jewel.Value);
        }
    }
}
