/*
 * A stage with one phase starts with none of the shop's three items owned. Each test opens the
 * in-game shop and picks items through Choose, which presses each item's toggle. It then calls
 * OnGameStart and checks the account's jewels, the in-game bought-item list and, after the
 * countdown, the effects on the pilot and the score rate. All of this state lives in the
 * DataManager singleton that the stage set up.
 */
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
            GameSceneManager game = StageOwningNoShopItem();
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            uint jewels = account.jewel.Value;
            GameStoreUI shop = game.gameStoreUI;

            game.OnGameShopBtnDown();
            Assert.True(GameTimer.Pause);
            Assert.True(shop.gameObject.activeSelf);
            // Choose presses items in the order given, so index 1 (200 jewels) is charged before
            // index 2 (300 jewels).
            Choose(shop, 1, 2);                            // shield and score bonus
            shop.OnGameStart();
            // Both items are unowned, so both are charged: a balance of 1000 would end at 1000 -
            // 200 - 300 = 500.
            Assert.Equal(jewels - 200 - 300, account.jewel.Value);
            // StageFixtures.GameScene gives shop item i the skill index 43 + i, so items 1 and 2
            // are recorded as 44 and 45.
            Assert.Equal(new[] { 44, 45 }, DataManager.Instance.GetInGameData.buyItemList);
            Assert.True(GameTimer.Pause);                  // the countdown runs first

            // RunPaced sleeps 16 ms a frame because the countdown is timed by the wall clock, so
            // 200 frames allow about 3.2 s for the game to resume.
            Assert.True(RunPaced(() => !GameTimer.Pause, 200));
            Assert.False(shop.gameObject.activeSelf);
            Assert.Contains(eSKILL.BUY_SHIELD, Player.BuffType);
            Assert.Equal(3, Player.ProtectedDamage);
            Assert.Equal(1.5f, UnitControlManager.Instance.ScoreRate);
        }

        // Two unowned items that together cost more than the balance: the second is refused and
        // the selection cleared, so nothing is charged.
        [Fact]
        public void AnItemPastWhatTheChosenItemsLeaveIsRefused()
        {
            GameSceneManager game = StageOwningNoShopItem();
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            // A balance of 350 covers item 1 (200) but not items 1 and 2 together (500).
            account.jewel.Value = 350;
            // The refusal opens the "PropertyShop" popup, so its prefab has to be registered with
            // the PopupManager before the shop is used.
            Popup<PropertyStorePopup>("PropertyShop");

            game.OnGameShopBtnDown();
            Choose(game.gameStoreUI, 1, 2);
            Assert.True(PopupManager.Instance.IsOpenPopup("PropertyShop"));
            game.gameStoreUI.OnGameStart();
            // Refusing the second item clears the whole selection, so the first item's 200 is not
            // charged either.
            Assert.Equal(350u, account.jewel.Value);
            Assert.Empty(DataManager.Instance.GetInGameData.buyItemList);
        }

        // An owned item costs no jewels, so it is chosen past what the balance covers.
        [Fact]
        public void AnOwnedItemIsChosenPastTheBalance()
        {
            GameSceneManager game = StageOwningNoShopItem();
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            account.jewel.Value = 350;
            // Owning one of item 2 makes it free, so only item 1's price counts against the 350.
            account.itemData.shopItem[2].Value = 1;
            Popup<PropertyStorePopup>("PropertyShop");

            game.OnGameShopBtnDown();
            Choose(game.gameStoreUI, 1, 2);
            game.gameStoreUI.OnGameStart();
            // Only item 1 is paid for: 350 - 200 = 150. The owned item 2 is consumed instead,
            // which is why its count drops to 0 below.
            Assert.Equal(350u - 200, account.jewel.Value);
            Assert.Equal(0u, account.itemData.shopItem[2].Value);
            Assert.Equal(new[] { 44, 45 }, DataManager.Instance.GetInGameData.buyItemList);
        }

        /// A stage started with none of the shop's three items owned.
        static GameSceneManager StageOwningNoShopItem()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            // Ownership is zeroed after StartStage because the kept account data is initialised
            // while the stage is being started.
            for (int i = 0; i < 3; i++) DataManager.Instance.GetAccountData.itemData.shopItem[i].Value = 0;
            return game;
        }

        static void Choose(GameStoreUI shop, params int[] items)
        {
            foreach (int item in items)
            {
                // The item's toggle is switched on and the group's index is set before the
                // button-down and button-up calls, so the shop reads both when it handles the
                // press.
                shop.toggleBtn[item].IsOn = true;          // a press on the item
                shop.toggleGroup.SelectedIndex = item;
                shop.OnSkillButtonDown();
                shop.OnSkillButtonUp();
            }
        }
    }
}
