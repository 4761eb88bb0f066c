/*
 * Starts a one-phase stage and gives the tag UI a sprite collection with two names. It then sends
 * the tag button's message and the clip event's message, and checks that the main and sub
 * characters, and their portraits, trade places.
 */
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
            var portraits = tag.gameObject.AddComponent<tk2dSpriteCollectionData>();
            portraits.spriteNames.AddRange(new[] { "Tag_1", "Tag_2" });
            tag.mainSprite.Collection = tag.subSprite.Collection = portraits;
            // Init is called after the collection is assigned to both sprites, so the portraits
            // take their ids from it.
            tag.Init();
            Host.RunSeconds(1);

            tag.SendMessage("OnClicked");                  // the tag button
            // The swap happens on the clip's event message, which is sent directly here.
            tag.SendMessage("OnAnimActive");               // the tag clip's event
            Host.Step();
            Assert.Same(sub, Player);
            Assert.Same(main, UnitControlManager.Instance.SubCharacter);
            // The former sub character takes the main character's unit type and is active.
            Assert.Equal(eUnitType.MAINCHARACTER, sub.unitType);
            Assert.True(sub.gameObject.activeSelf);
            Assert.Equal("Tag_2", portraits.spriteNames[tag.mainSprite.spriteId]);   // the portraits swap too
            Assert.Equal("Tag_1", portraits.spriteNames[tag.subSprite.spriteId]);
        }
    }
}
