/*
 * Drop and pickup checks: KillForDrops starts a one-enemy stage, points the phase at a drop row,
 * kills the enemy with damage far above its life and returns the items left shown. The tests then
 * bring the pilot to the drops, or each drop to the pilot, and check that the item is taken and
 * its effect reaches the in-game data or the pilot.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class ItemTests : EngineTest
    {
        /// A stage whose one enemy, killed at (400, 400) on the given drop row, leaves the drops shown.
        static Item[] KillForDrops(int dropRow)
        {
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            // Set before the kill, so the death reads this row.
            Node.DropItemTableIndex = dropRow;
            Enemy enemy = UnitControlManager.Instance.EnemyList.First();
            enemy.transform.position = new Vector3(400, 400, 0);
            enemy.HarmDamage(1000);
            Host.Step(10);
            // Only active items count; the array is a snapshot taken 10 steps after the kill.
            return UnitControlManager.Instance.ItemList.Where(i => i.gameObject.activeSelf).ToArray();
        }

        [Fact]
        public void AKilledEnemyDropsItsRowAndPickupsApplyTheirEffect()
        {
            Item[] drops = KillForDrops(1);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            // Life is lowered to 100 so the fuel's gain has room to show.
            play.currentLife = 100;
            // Names are sorted so the drop order does not matter.
            Assert.Equal(new[] { "Coin", "Fuel" }, drops.Select(i => i.ItemInfo.Name).OrderBy(n => n));
            Assert.All(drops, i => Assert.Equal(new Vector3(400, 400, 0), i.transform.position));

            Player.transform.position = new Vector3(400, 400, 0);
            Host.Step(3);
            Assert.Equal(1, play.gainJewel);
            Assert.Equal(120, play.currentLife);           // fuel: a tenth of the 200 max life
            Assert.All(drops, i => Assert.False(i.gameObject.activeSelf));
        }

        // The other pickups, from drop row 2: each, brought to the pilot, applies its branch of
        // Item.UseItemSkill (score, power-up, wide laser, full power, a plain skill: the magnet).
        [Fact]
        public void EachKindOfPickupAppliesItsBranch()
        {
            Item[] drops = KillForDrops(2);
            // A Laser weapon prefab is registered for the wide laser pickup's weapon change.
            SkillFixtures.WeaponPrefab("Laser");
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            int score = play.gainScore;

            var effects = new (string item, Func<bool> applied)[]
            {
                ("Score", () => play.gainScore == score + 500),
                ("Magnet", () => Player.MagneticRadius == 90),
                ("PowerUp", () => Player.GetGameInfo.level == 2 && Player.BuffType.Contains(eSKILL.UPGRADE_LV2)),
                ("WideLaser", () => Player.BuffType.Contains(eSKILL.WIDE_LASER) && Player.MainWeapon.WeaponInfo.prefabName == "Laser"),
                ("FullPower", () => Player.BuffType.Contains(eSKILL.FULL_POWER)),
            };
            Assert.Equal(effects.Select(e => e.item).OrderBy(n => n), drops.Select(i => i.ItemInfo.Name).OrderBy(n => n));
            foreach (var (name, applied) in effects)
            {
                Item item = drops.Single(i => i.ItemInfo.Name == name);
                // Each effect must be absent before its own pickup, so no earlier pickup can
                // account for it.
                Assert.False(applied(), name);
                item.transform.position = Player.transform.position;
                Host.Step(3);
                Assert.False(item.gameObject.activeSelf, name);
                Assert.True(applied(), name);
            }
        }
    }
}
