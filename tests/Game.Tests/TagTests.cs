using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class TagTests : EngineTest
    {
        [Fact]
        public void TagSwapsTheMainAndSubPilots()
        {
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            Character main = Player, sub = UnitControlManager.Instance.SubCharacter;
            CharacterChange tag = UnitControlManager.Instance.charChangeUI;
            Host.RunSeconds(1);

            tag.SendMessage("OnClicked");                  // the tag button
            tag.SendMessage("OnAnimActive");               // the tag clip's event
            Host.Step();
            Assert.Same(sub, Player);
            Assert.Same(main, UnitControlManager.Instance.SubCharacter);
            Assert.Equal(eUnitType.MAINCHARACTER, sub.unitType);
            Assert.True(sub.gameObject.activeSelf);
        }
    }
}
