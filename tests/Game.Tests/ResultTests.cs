/*
 * Clears a one-phase stage by killing its only enemy and checks what the result saves. Exp is set
 * to 98 beforehand so the clear levels the account up, and retry is hidden so the result can be
 * seen re-enabling it. Once the reward popup shows, the test checks the level, jewels, clear
 * index, three stars, and a high score kept both in memory and in PlayerPrefs. Retry and NextStage
 * each open the item shop with the stage index set to 1 and then 2. Exit loads MainMenu.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class ResultTests : EngineTest
    {
        [Fact]
        public void AClearedStageSavesItsResultsAndRewardThenRetryNextAndExitLeadOn()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            account.exp.Value = 98;
            account.myPurchase.Value = 10000;
            uint jewels = account.jewel.Value;
            play.gainJewel = 5;
            game.resultUI.retryBtn.SetActive(false);       // as a boss raid result at its limit leaves it
            game.resultUI.disableRetry.SetActive(true);

            UnitControlManager.Instance.EnemyList.First.Value.HarmDamage(1000);
            Assert.True(Host.RunUntil(() => game.rewardPopup.gameObject.activeSelf, 3000));
            Assert.True(game.resultUI.retryBtn.activeSelf);
            Assert.False(game.resultUI.disableRetry.activeSelf);
            Assert.Equal(2u, account.level.Value);        // 98 + 3 exp passes the 100 of level 1
            // The 5 jewels gained in play count twice, and 500 more are added on top.
            Assert.Equal(jewels + 5 * 2 + 500, account.jewel.Value);
            Assert.Equal(1u, account.clearStageIndex.Value);
            Assert.Equal(3, play.rankStarCount);
            Assert.True(game.resultUI.star[2].activeSelf);
            Assert.True(play.gainScore >= 100000);         // perfect: every phase excellent
            Assert.Equal(play.gainScore, account.GetStageHighScore(1));
            Assert.Equal(play.gainScore, PlayerPrefsScore());

            // The ItemShop popup must be registered before Retry, which opens it.
            Popup<ItemControl>("ItemShop", 3);            // three shop items
            game.resultUI.Retry();
            GameObject shop = PopupManager.Instance.FindSavePrefab("ItemShop");
            Assert.True(shop.activeSelf);                  // the item shop, whose start loads the stage
            Assert.Equal(1, play.stageSelectIndex);
            // Hidden again, so the check after NextStage sees the shop reopened, not left open by
            // Retry.
            shop.SetActive(false);
            account.newStageBuyState = true;               // stage 2 is a paid stage
            game.resultUI.NextStage();
            Assert.True(shop.activeSelf);
            Assert.Equal(2, play.stageSelectIndex);

            game.resultUI.Exit();
            Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 60));
        }

        /// <summary>
        /// Parses the "AccountData" JSON saved in PlayerPrefs, so the high score is read back from
        /// storage rather than from the in-memory account.
        /// </summary>
        static int PlayerPrefsScore()
        {
            var saved = LitJson.JsonMapper.ToObject<AccountData.AccountDataInfo>(PlayerPrefs.GetString("AccountData"));
            return saved.GetStageHighScore(1);
        }
    }
}
