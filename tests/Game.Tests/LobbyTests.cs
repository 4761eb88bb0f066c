/*
 * Drives the lobby as a player would, through LobbyTest's helpers: Lobby applies an account setup
 * and opens the lobby, Click and SendMessage fire button handlers, and Open fetches a popup by
 * name. The asserts read either the live Account or what Saved() returns. The account holds 150000
 * jewels unless a setup changes it, so the costs show as 150000 minus the price. Cash purchases
 * first get a failing answer after a few frames, and a success is then delivered by calling
 * GallenexMgr.Instance.OnSuccess directly.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : LobbyTest
    {
        [Fact]
        public void MainMenuStartOpensThePackageStoreAndShowsPilotsLevelAndJewels()
        {
            // The setup runs on the account before the lobby opens, so the header shows level 2
            // and 4321 jewels.
            Lobby(a => { a.level.Value = 2; a.jewel.Value = 4321; });

            Assert.True(popups.IsOpenPopup("PackageStore"));
            Assert.Equal("2", lobby.upperViewManager.account.levelText.text);
            Assert.Equal("4321", lobby.upperViewManager.property.myJewel.text);
            Assert.Equal(3, lobby.pilotManager.InfoDataList.Count);
            Assert.False(lobby.pilotManager.InfoDataList[0].Key().activeSelf);
            Assert.True(lobby.pilotManager.InfoDataList[1].Key().activeSelf);
            Assert.Equal("스테이지 선택", lobby.stageStepManager.title.text);
        }

        [Fact]
        public void SlideToAnOwnedPilotAndEquipItAsMainEmptiesTheSubSlotThatHeldIt()
        {
            // Pilot 2 is owned and sits in the sub slot while pilot 1 is main.
            Lobby(a => { a.AddCharacterList(2); a.SaveMainCharacterSlot(1); a.SaveSubCharacterSlot(2); });

            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            // CurrentPilot counts from 0, so 1 here is character index 2, as the saved main index
            // shows.
            Assert.Equal(1, lobby.pilotManager.CurrentPilot);
            Click(lobby.upperViewManager.equipBtn, "OnMainSelectBtn");

            Assert.Equal(2u, Saved().mainCharacterIndex.Value);
            // Equipping pilot 2 as main sets the sub slot that held it to 0 and hides that slot's
            // pilot image.
            Assert.Equal(0u, Saved().subCharacterIndex.Value);
            Assert.False(lobby.lowerViewManager.charSlotState.SubCharacterList[1].pilot.activeSelf);
        }

        [Fact]
        public void EquippingAPilotNotOwnedLeavesTheSlotForTheNextSave()
        {
            Lobby(a => { a.AddCharacterList(2); a.SaveMainCharacterSlot(1); });
            // Two slides left reach CurrentPilot 2, character 3, which is not owned, so the main
            // equip is refused and main stays 1.
            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            Click(lobby.upperViewManager.equipBtn, "OnMainSelectBtn");
            // One slide back reaches the owned pilot 2, which the sub button then saves.
            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.RIGHT);
            Click(lobby.upperViewManager.equipBtn, "OnSubSelectBtn");

            Assert.Equal(1u, Saved().mainCharacterIndex.Value);
            Assert.Equal(2u, Saved().subCharacterIndex.Value);
        }

        [Fact]
        public void BuyAPilotWithJewelsTooFewOpenTheJewelShop()
        {
            UnitPrefabs();
            // 2999 is one jewel short of the 3000 that pilot 3 costs, the gap between 5000 and the
            // 2000 left after the second try.
            Lobby(a => { a.SaveMainCharacterSlot(1); a.jewel.Value = 2999; });
            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            // The info popup opened from the slot view carries the purchase button for the pilot
            // on show, here pilot 3.
            Click(lobby.lowerViewManager.slotView, "OnCharacterStatePopup");
            PropertyButton buy = Open<CharacterInfoPopup>("CharacterInfo").infoManager.propertyButton;

            Click(buy, "OnPurchase");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            // With too few jewels the jewel shop opens instead, and neither the pilot list nor the
            // jewel count changes.
            Assert.True(popups.IsOpenPopup("PropertyShop"));
            Assert.False(Account.FindCharacterFromList(3));
            Assert.Equal(2999u, Account.jewel.Value);

            Account.jewel.Value = 5000;
            Click(buy, "OnPurchase");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            Assert.True(Saved().FindCharacterFromList(3));
            Assert.Equal(2000u, Saved().jewel.Value);
        }

        [Fact]
        public void UpgradeTakesJewelsAndBothMaterialsAndAddsAStarAndIsRefusedWithoutMaterials()
        {
            Lobby(a => a.SaveMainCharacterSlot(1));
            lobby.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
            UpgradeSlotMgr slots = Open<UpgradePopup>("Upgrade").upgradeMgr.slotMgr;

            // Slot 1 raises power by one star for 100 jewels and materials, leaving 2 of material
            // 3 and 4 of material 1.
            Click(slots.upgradeSlot[1], "OnUpgradeButton");

            AccountData.AccountDataInfo saved = Saved();
            Assert.Equal(1u, saved.FindCharacter(1).power.Value);
            Assert.Equal(150000u - 100, saved.jewel.Value);
            Assert.Equal(2, saved.GetMaterial(3));
            Assert.Equal(4, saved.GetMaterial(1));
            // 6.5 s lets the cover popup come up, showing exactly one star for power 1.
            Host.RunSeconds(6.5f);
            Assert.True(Open<StoreCoverPopup>("StoreCover").stateMgr.star[0].activeSelf);
            Assert.False(Open<StoreCoverPopup>("StoreCover").stateMgr.star[1].activeSelf);

            // With material 1 at 0, the fuel upgrade in slot 0 is refused: fuel stays 0 and no
            // jewels are taken.
            Account.SetMaterial(1, 0);
            Click(slots.upgradeSlot[0], "OnUpgradeButton");
            Assert.Equal(0u, Account.FindCharacter(1).fuel.Value);
            Assert.Equal(150000u - 100, Account.jewel.Value);
        }

        [Fact]
        public void BuyAMaterialWithJewels()
        {
            Lobby(a => a.SaveMainCharacterSlot(1));
            lobby.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
            // List entry 1 is material 2, whose count becomes 9 for 200 jewels.
            AccountMaterial material = Open<UpgradePopup>("Upgrade").upgradeMgr.materialMgr.accountMaterialList[1];

            Click(material, "OnBuyButton");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            Assert.Equal(9, Saved().GetMaterial(2));
            Assert.Equal(150000u - 200, Saved().jewel.Value);
        }
    
        [Fact]
        public void WeaponPartsBrowseEquipAnOwnedPartAndBuyTheNextWithJewels()
        {
            UnitPrefabs();
            // Only weapon part 1 is owned, so the first swipe lands on part 2, which must be
            // bought.
            Lobby(a => { a.SaveMainCharacterSlot(1); a.AddWeaponPartsList(1); });
            Click(lobby.lowerViewManager.slotView, "OnWeaponPartsStorePopup");
            StoreCoverPopup cover = Open<StoreCoverPopup>("StoreCover");
            WeaponPartsDetail parts = cover.weaponPartsDetail;

            // Equipping the owned part on show saves it as main and shows the equip mark.
            Click(parts, "OnEquip");
            Assert.Equal(1u, Saved().mainWeaponParts.Value);
            Assert.True(parts.equipImg.activeSelf);

            Swipe(cover.input);
            Assert.Equal(1, parts.currentIndex);
            Assert.False(parts.equipImg.activeSelf);
            // On a part not owned OnEquip asks to buy it; confirming buys part 2 for 1500 jewels
            // and equips it at once.
            Click(parts, "OnEquip");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            Assert.True(Saved().FindWeaponPartsList(2));
            Assert.Equal(2u, Saved().mainWeaponParts.Value);
            Assert.Equal(150000u - 1500, Saved().jewel.Value);
        }

        [Fact]
        public void StageMapSelectsAClearedOrNextStageNotALockedOneAndPaysTheBossRaidReward()
        {
            // Stage 1 cleared with a score, plus raid attempts, points, last boss stage and grade
            // A, so opening the map finds a raid reward due and opens its popup.
            Lobby(a =>
            {
                a.SaveMainCharacterSlot(1);
                a.SaveClearStageIndex(1);
                a.SaveStageScore(1, 500, 2);
                a.bossRaidData.bossRaidCount.Value = 3;
                a.bossRaidData.myPoint.Value = 700;
                a.SetLastBossStageIndex(1);
                a.SetBossRaidMyGrade(GlobalData.eBossRaidGrade.A_GRADE);
            });
            OpenStageMap();
            StageStep map = lobby.stageStepManager.stageStep;
            Assert.Equal(3, map.StepControlList.Count);
            Assert.True(popups.IsOpenPopup("BossRaidRewardPopup"));
            Assert.True(Saved().CheckBossRaidRewardTime());

            // Entry 2 is locked, so selecting it leaves stageSelectIndex at 0.
            map.toggleButton.SelectedIndex = 2;
            lobby.stageStepManager.SendMessage("OnStageStep");
            Assert.Equal(0, DataManager.Instance.GetInGameData.stageSelectIndex);

            // Entry 1, the stage after the cleared one, selects stage index 2: the entry index
            // plus one.
            map.toggleButton.SelectedIndex = 1;
            lobby.stageStepManager.SendMessage("OnStageStep");
            Assert.Equal(2, DataManager.Instance.GetInGameData.stageSelectIndex);

            map.toggleButton.SelectedIndex = -1;           // the quick package closes with no stage picked
            lobby.stageStepManager.SendMessage("OnQuickPackageClose");
            Assert.Equal(2, DataManager.Instance.GetInGameData.stageSelectIndex);
        }

        [Fact]
        public void PreGameItemsUseOwnedItemsThenJewelsFillTheBuyListSaveAndLoadTheGame()
        {
            // Registering an empty GameScene lets the load at the end complete in the host.
            Host.RegisterScene("GameScene", () => { });
            // Items 1 and 2 are set to none in stock; item 0 keeps its starting count.
            Lobby(a => { a.SaveMainCharacterSlot(1); a.itemData.shopItem[1].Value = 0; a.itemData.shopItem[2].Value = 0; });
            OpenStageMap();
            lobby.stageStepManager.stageStep.toggleButton.SelectedIndex = 0;
            lobby.stageStepManager.SendMessage("OnStageStep");
            lobby.stageStepManager.lineEffect.SendMessage("OnLineEffectActive");
            ItemControl items = Open<ItemControl>("ItemShop");

            // Item 0 comes from stock and item 1 is bought: buyItemList holds 43 and 44, item 0's
            // stock drops to 0 and 200 jewels go.
            foreach (int i in new[] { 0, 1 })
            {
                items.toggleGroup.SelectedIndex = i;
                Click(items, "OnSkillButtonDown");
            }
            Click(items, "OnGameStart");
            // Three frames let the scene load finish before loadedLevelName is read.
            Host.Step(3);

            Assert.Equal(new[] { 43, 44 }, DataManager.Instance.GetInGameData.buyItemList);
            Assert.Equal(150000u - 200, Saved().jewel.Value);
            Assert.Equal(0u, Saved().itemData.shopItem[0].Value);
            Assert.Equal("GameScene", Application.loadedLevelName);
        }

        // An owned item costs no jewels, so it is chosen with none left.
        [Fact]
        public void AnOwnedItemIsChosenWithNoJewels()
        {
            Host.RegisterScene("GameScene", () => { });
            // Item 0 has one in stock and the account has no jewels.
            Lobby(a => { a.SaveMainCharacterSlot(1); a.jewel.Value = 0; a.itemData.shopItem[0].Value = 1; });
            OpenStageMap();
            lobby.stageStepManager.stageStep.toggleButton.SelectedIndex = 0;
            lobby.stageStepManager.SendMessage("OnStageStep");
            lobby.stageStepManager.lineEffect.SendMessage("OnLineEffectActive");
            ItemControl items = Open<ItemControl>("ItemShop");

            items.toggleGroup.SelectedIndex = 0;
            Click(items, "OnSkillButtonDown");
            Click(items, "OnGameStart");
            Host.Step(3);

            // The one item is still chosen and its stock spent, while the jewels stay at 0.
            Assert.Equal(new[] { 43 }, DataManager.Instance.GetInGameData.buyItemList);
            Assert.Equal(0u, Saved().itemData.shopItem[0].Value);
            Assert.Equal(0u, Saved().jewel.Value);
        }

        [Fact]
        public void JewelShopUnpaidShowsTheFailureAndGrantsNothingThePaidAnswerGrantsAndSaves()
        {
            Lobby();
            // Step(1) lets the shop popup open, and Step(2) after buying lets the failing answer
            // arrive.
            lobby.upperViewManager.property.OnAccountJewel();
            Host.Step(1);
            PropertyStorePopup shop = Open<PropertyStorePopup>("PropertyShop");
            shop.jewelToggle.SelectedIndex = 0;
            shop.OnJewelBuy();
            Host.Step(2);

            // Unpaid: the failure popup shows, no jewels are granted, nothing is saved and the
            // pack choice is cleared.
            Assert.True(popups.IsOpenPopup("Default"));
            Assert.Equal("결제 실패", Open<DefaultPopup>("Default").textList[2].textArray[0].text);
            Assert.Equal(150000u, Account.jewel.Value);
            Assert.Equal("", PlayerPrefs.GetString("AccountData"));
            Assert.Equal(-1, shop.jewelToggle.SelectedIndex);
            shop.OnJewelBuy();                             // Buy again with no pack picked: nothing happens

            // A paid answer grants the pack that is picked, so pack 0 is picked again first: 100
            // jewels, with 600 added to myPurchase.
            shop.jewelToggle.SelectedIndex = 0;
            GallenexMgr.Instance.OnSuccess("{\"iq\":101,\"b\":\"\",\"c\":\"\"}");
            Assert.Equal(150100u, Saved().jewel.Value);
            Assert.Equal(600u, Saved().myPurchase.Value);
        }

        [Fact]
        public void PaidStageUnlockIsRefusedUnpaidAndOpensTheStageWhenPaid()
        {
            Lobby(a => { a.SaveMainCharacterSlot(1); a.SaveClearStageIndex(1); a.SaveStageScore(1, 500, 2); });
            OpenStageMap();
            // Entry 1 is the stage after the cleared one, held behind a paid lock.
            StepControl paid = lobby.stageStepManager.stageStep.StepControlList[1];
            Assert.True(paid.locked.activeSelf);

            Click(paid, "OnPurchase");
            Click(Open<PuchaseByCashPopup>("PuchaseByCash"), "OnOk");
            Host.Step(2);
            // Unpaid, the failure popup shows and newStageBuyState stays false.
            Assert.True(popups.IsOpenPopup("Default"));
            Assert.False(Account.newStageBuyState);

            // Paid: the unlock is saved and 1999 goes to myPurchase.
            GallenexMgr.Instance.OnSuccess("{\"iq\":101,\"b\":\"\",\"c\":\"\"}");
            Assert.True(Saved().newStageBuyState);
            Assert.Equal(1999u, Saved().myPurchase.Value);
        }

        [Fact]
        public void PackageAndBossRaidRetryUnpaidShowTheFailureAndGrantNothingPaidGrantAndSave()
        {
            // Nine stages cleared, the paid stage bought, three raid attempts spent today and 700
            // points, so the raid popup shows the retry button.
            Lobby(a =>
            {
                a.SaveClearStageIndex(9);
                a.newStageBuyState = true;
                a.SetBossRaidLastConnect(System.DateTime.Now);
                for (int i = 0; i < 3; i++) a.SetBossRaidCount();
                a.SetBossRaidMyPoint(700);
            });
            PackageItemBox package = Open<PackageStorePopup>("PackageStore").groupPackage.itemList[0];
            Click(package, "OnBuyButton");
            Host.Step(2);
            Assert.Equal("결제 실패", Open<DefaultPopup>("Default").textList[2].textArray[0].text);
            Assert.Equal(150000u, Account.jewel.Value);
            Assert.Equal("", PlayerPrefs.GetString("AccountData"));

            // Package 0 paid: 500 jewels, material 1 up to 6 and 600 to myPurchase.
            GallenexMgr.Instance.OnSuccess("{\"iq\":101,\"b\":\"\",\"c\":\"\"}");
            Assert.Equal(150500u, Saved().jewel.Value);
            Assert.Equal(6, Saved().GetMaterial(1));
            Assert.Equal(600u, Saved().myPurchase.Value);

            Click(Open<DefaultPopup>("Default"), "OnCancel");
            Click(lobby.lowerViewManager.slotView, "OnBossRaid");
            BossRaidPopup raid = Open<BossRaidPopup>("BossRaidPopup");
            // The retry is paid through the cash popup; unpaid, the retry button stays and the 700
            // points are kept.
            Click(raid, "ReTry");
            Click(Open<PuchaseByCashPopup>("PuchaseByCash"), "OnOk");
            Host.Step(2);
            Assert.Equal("결제 실패", Open<DefaultPopup>("Default").textList[2].textArray[0].text);
            Assert.True(raid.reTryBtn.activeSelf);
            Assert.Equal(700u, Saved().bossRaidData.myPoint.Value);

            // Paid: the points reset to 0, the button hides and a second 600 brings myPurchase to
            // 1200.
            GallenexMgr.Instance.OnSuccess("{\"iq\":101,\"b\":\"\",\"c\":\"\"}");
            Assert.False(raid.reTryBtn.activeSelf);
            Assert.Equal(0u, Saved().bossRaidData.myPoint.Value);
            Assert.Equal(1200u, Saved().myPurchase.Value);
        }

        [Fact]
        public void BossRaidShowsAttemptsPointsAndGradeAndResetsOnANewDay()
        {
            Lobby(a =>
            {
                a.SaveClearStageIndex(9);
                a.newStageBuyState = true;
                a.SetBossRaidLastConnect(System.DateTime.Now);
                // One attempt used and 700 points today show as 1 / 3; the setup sets no grade, so
                // grade A for 700 points is stored by opening the popup.
                a.SetBossRaidCount();
                a.SetBossRaidMyPoint(700);
            });
            Click(lobby.lowerViewManager.slotView, "OnBossRaid");
            BossRaidPopup raid = Open<BossRaidPopup>("BossRaidPopup");

            Assert.EndsWith("1 / 3", raid.raidCountText.text);
            Assert.True(raid.gradeMark[1].selected.activeSelf);
            Assert.Equal((uint)GlobalData.eBossRaidGrade.A_GRADE, Saved().bossRaidData.lastMyGrade.Value);

            raid.OnCancel();
            // A last connect one day back makes the next opening reset attempts and points to 0.
            Account.SetBossRaidLastConnect(System.DateTime.Now.AddDays(-1));
            Click(lobby.lowerViewManager.slotView, "OnBossRaid");
            Assert.Equal(0u, Saved().bossRaidData.bossRaidCount.Value);
            Assert.Equal(0u, Saved().bossRaidData.myPoint.Value);
        }

        [Fact]
        public void StoreCoverShowsTheOwnedPilotsStarsTheUnownedOneDimmedAndThePackageBanner()
        {
            UnitPrefabs();
            // Only pilot 1 is owned, with power 1, so one star shows.
            Lobby(a => { a.SaveMainCharacterSlot(1); a.FindCharacter(1).power.Value = 1; });
            Click(lobby.lowerViewManager.slotView, "OnCharacterStatePopup");
            StoreCoverPopup cover = Open<StoreCoverPopup>("StoreCover");
            CoverStateMgr card = cover.stateMgr;

            Assert.True(card.pilot[0].activeSelf);
            Assert.True(card.star[0].activeSelf);
            Assert.False(card.star[1].activeSelf);
            tk2dSprite banner = Open<CharacterInfoPopup>("CharacterInfo").infoManager.packageGoods.imgSprite;
            // The banner's sprite name is looked up by its id in the collection's name list.
            Assert.Equal("ST_PACKAGE_02", banner.Collection.spriteNames[banner.spriteId]);

            // Swiping the cover moves the lobby to pilot 2, not owned: its card is tinted black
            // and no star shows.
            Swipe(cover.input);
            Assert.Equal(1, lobby.pilotManager.CurrentPilot);
            Assert.False(card.pilot[0].activeSelf);
            Assert.Equal(Color.black, card.pilot[1].GetComponent<tk2dSprite>().color);
            Assert.False(card.star[0].activeSelf);
        }
    }
}
