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
            // ...
            Assert.True(popups.IsOpenPopup("PackageStore"));
            Assert.Equal("2", lobby.upperViewManager.account.levelText.text);
            Assert.Equal("4321", lobby.upperViewManager.property.myJewel.text);
            Assert.Equal(3, lobby.pilotManager.InfoDataList.Count);
            Assert.False(lobby.pilotManager.InfoDataList[0].Key().activeSelf);
            Assert.True(lobby.pilotManager.InfoDataList[1].Key().activeSelf);
            Assert.Equal("스테이지 선택", lobby.stageStepManager.title.text);
        }
    }
}
