using UnityEngine;
using Xunit;
using static Game.Tests.SkillFixtures;

namespace Game.Tests
{
    public class ItemSkillTests : EngineTest
    {
        // An item or store skill row used on the main pilot runs through its SkillFSM state:
        // what the state changes shows while it runs (a timed one for its run time of 1 s) and is
        // undone at its end, where it has one.
        [Theory]
        [InlineData(3, 0f, 1f, 1f)]        // one coin
        [InlineData(4, 0f, 10f, 10f)]      // ten coins
        [InlineData(25, 0f, 500f, 500f)]   // score
        [InlineData(5, 20f, 30f, 30f)]     // fuel: a tenth of the max life back
        [InlineData(8, 0f, 60f, 60f)]      // magnet
        [InlineData(34, 0f, 90f, 0f)]      // magnet up for its run time
        [InlineData(44, 0f, 3f, 3f)]       // bought shield
        [InlineData(45, 1f, 1.5f, 1.5f)]   // bought score bonus
        [InlineData(46, 1f, 2f, 2f)]       // upgrade levels
        [InlineData(47, 1f, 3f, 3f)]
        [InlineData(48, 1f, 4f, 4f)]
        [InlineData(43, 1f, 5f, 5f)]       // bought full level
        [InlineData(7, 1f, 5f, 1f)]        // attack up for its run time
        [InlineData(32, 1f, 5f, 1f)]       // full power for its run time
        [InlineData(6, 0f, 1f, 0f)]        // wide laser for its run time
        public void ItemSkillChangesItsValueForItsRunTime(int index, float before, float during, float after)
        {
            Character main = GameScene();
            WeaponPrefab("Laser");
            DataManager.Instance.GetInGameData.currentLife = 20;
            DataTable.ST_SKILL skill = DataManager.Instance.GetSkillTable(index);
            Assert.Equal(before, Reading(main, index));

            main.InitSkill(skill);
            if (index == 8) main.UseSkill(eSKILL.MAGNETIC, skill, main);
            else main.UseSkill(skill);
            Host.Step(3);
            Assert.Equal(during, Reading(main, index));

            Host.RunSeconds(1.5f);
            Assert.Equal(after, Reading(main, index));
            if (index != 5) Assert.False(main.CheckSkill((eSKILL)skill.SkillState)); // fuel keeps no end of its own
        }

        static float Reading(Character main, int index)
        {
            var game = DataManager.Instance.GetInGameData;
            switch (index)
            {
                case 3: case 4: return game.gainJewel;
                case 25: return game.gainScore;
                case 5: return game.currentLife;
                case 8: case 34: return main.MagneticRadius;
                case 44: return main.ProtectedDamage;
                case 45: return UnitControlManager.Instance.ScoreRate;
                case 6: return main.BuffType.Contains(eSKILL.WIDE_LASER) && main.MainWeapon.WeaponInfo.prefabName == "Laser" ? 1 : 0;
                default: return main.GetGameInfo.level;
            }
        }
    }
}
