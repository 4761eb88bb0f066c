using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : LobbyTest
    {
        [Fact]
        public void J7_MainMenuStartOpensThePackageStoreAndShowsPilotsLevelAndJewels()
        {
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
        public void J8_SlideToAnOwnedPilotAndEquipItAsMainEmptiesTheSubSlotThatHeldIt()
        {
            Lobby(a => { a.AddCharacterList(2); a.SaveMainCharacterSlot(1); a.SaveSubCharacterSlot(2); });

            lobby.pilotManager.PilotSlideMove(UITouchSlide.Direction.LEFT);
            Assert.Equal(1, lobby.pilotManager.CurrentPilot);
            Click(lobby.upperViewManager.equipBtn, "OnMainSelectBtn");

            Assert.Equal(2u, Saved().mainCharacterIndex.Value);
            Assert.Equal(0u, Saved().subCharacterIndex.Value);
            Assert.False(lobby.lowerViewManager.charSlotState.SubCharacterList[1].pilot.activeSelf);
        }

        [Fact]
        public void J10_UpgradeTakesJewelsAndBothMaterialsAndAddsAStarAndIsRefusedWithoutMaterials()
        {
            Lobby(a => a.SaveMainCharacterSlot(1));
            lobby.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
            UpgradeSlotMgr slots = Open<UpgradePopup>("Upgrade").upgradeMgr.slotMgr;

            Click(slots.upgradeSlot[1], "OnUpgradeButton");

            AccountData.AccountDataInfo saved = Saved();
            Assert.Equal(1u, saved.FindCharacter(1).power.Value);
            Assert.Equal(150000u - 100, saved.jewel.Value);
            Assert.Equal(2, saved.GetMaterial(3));
            Assert.Equal(4, saved.GetMaterial(1));
            Host.RunSeconds(6.5f);
            Assert.True(Open<StoreCoverPopup>("StoreCover").stateMgr.star[0].activeSelf);
            Assert.False(Open<StoreCoverPopup>("StoreCover").stateMgr.star[1].activeSelf);

            Account.SetMaterial(1, 0);
            Click(slots.upgradeSlot[0], "OnUpgradeButton");
            Assert.Equal(0u, Account.FindCharacter(1).fuel.Value);
            Assert.Equal(150000u - 100, Account.jewel.Value);
        }

        [Fact]
        public void J11_BuyAMaterialWithJewelsAndTooFewJewelsOpenTheJewelShop()
        {
            Lobby(a => a.SaveMainCharacterSlot(1));
            lobby.upperViewManager.packageStoreBtn.OnUpgradeButtonClick();
            AccountMaterial material = Open<UpgradePopup>("Upgrade").upgradeMgr.materialMgr.accountMaterialList[1];

            Click(material, "OnBuyButton");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            Assert.Equal(9, Saved().GetMaterial(2));
            Assert.Equal(150000u - 200, Saved().jewel.Value);

            Account.jewel.Value = 100;
            Click(material, "OnBuyButton");
            Click(Open<PuchasePopup>("Purchase"), "OnButton");
            Assert.True(popups.IsOpenPopup("PropertyShop"));
            Assert.Equal(9, Account.GetMaterial(2));
            Assert.Equal(100u, Account.jewel.Value);
        }
    }
}
