using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataManagerTests : EngineTest
    {
        [Fact]
        public void SavedAccountLoadsBackFromPlayerPrefs()
        {
            DataManager data = Make<DataManager>("DataManager");
            data.GetAccountData.Init();
            data.GetAccountData.jewel.Value = 1234;
            data.GetAccountData.SetMaterial(2, 9);
            data.GetAccountData.showIntro = true;
            data.SaveToPlayerPrefabs();

            Host.SetPlayerPrefsFile(Path.Combine(folder, "PlayerPrefs.json"));
            data.GetAccountData = null;
            data.LoadToPlayerPrefabs();

            Assert.Equal(1234u, data.GetAccountData.jewel.Value);
            Assert.Equal(9, data.GetAccountData.GetMaterial(2));
            Assert.True(data.GetAccountData.showIntro);
        }

        [Fact]
        public void FirstLoadWithNothingSavedGivesAFreshAccount()
        {
            DataManager data = Make<DataManager>("DataManager");
            data.LoadToPlayerPrefabs();

            Assert.Equal(1u, data.GetAccountData.level.Value);
            Assert.Equal(150000u, data.GetAccountData.jewel.Value);
            Assert.Equal(4, data.GetAccountData.GetMaterial(1));
            Assert.False(data.GetAccountData.showIntro);
        }
    }
}
