using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class ShopTests : EngineTest
    {
        [Fact]
        public void TheShopPausesSellsForJewelsAndResumesWithTheItemsApplied()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            for (int i = 0; i < 3; i++) account.itemData.shopItem[i].Value = 0;
            uint jewels = account.jewel.Value;
            GameStoreUI shop = game.gameStoreUI;

            game.OnGameShopBtnDown();
            Assert.True(GameTimer.Pause);
            Assert.True(shop.gameObject.activeSelf);
            foreach (int item in new[] { 1, 2 })           // shield and score bonus
            {
                shop.toggleBtn[item].IsOn = true;          // a press on the item
                shop.toggleGroup.SelectedIndex = item;
                shop.OnSkillButtonDown();
                shop.OnSkillButtonUp();
            }
            shop.OnGameStart();
            Assert.Equal(jewels - 200 - 300, account.jewel.Value);
            Assert.Equal(new[] { 44, 45 }, DataManager.Instance.GetInGameData.buyItemList);
            Assert.True(GameTimer.Pause);                  // the countdown runs first

            Assert.True(RunPaced(() => !GameTimer.Pause, 200));
            Assert.False(shop.gameObject.activeSelf);
            Assert.Contains(eSKILL.BUY_SHIELD, Player.BuffType);
            Assert.Equal(3, Player.ProtectedDamage);
            Assert.Equal(1.5f, UnitControlManager.Instance.ScoreRate);
        }
    }
}
