/*
 * Combat checks on a one-phase stage: a pilot shot killing an enemy for score and experience, an
 * enemy touching the pilot, and an enemy bullet whose damage depends on its property. Each test
 * declares its phase and any prefabs before StartStage, waits with Host.RunUntil for the phase to
 * create its enemies, then moves objects into contact and steps frames before reading the in-game
 * data.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class CombatTests : EngineTest
    {
        [Fact]
        public void PlayerShotsKillForScoreAndEnemyContactHurtsThePlayer()
        {
            Phase("Phase1", Enemies(2));
            StartStage("Phase1");
            // Waits, with a limit of 300, until both enemies exist; the indices used below depend
            // on it.
            Host.RunUntil(() => Node.CreatedEnemyCount == 2, 300);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            // Copied to an array, so the live enemy list changing as enemies die leaves these two
            // references in place.
            Enemy[] enemies = UnitControlManager.Instance.EnemyList.ToArray();
            Player.ScoreRate = 0.5f;                       // adds: the rate becomes 1.5
            int life = play.currentLife;

            // Placed on the pilot's first muzzle so the pilot's own fire hits it; the first wait
            // proves a hit landed, the second that the kill was counted.
            enemies[0].transform.position = Player.MainWeapon.projectileSlotData[0].slot.position;
            Assert.True(Host.RunUntil(() => enemies[0].GetGameInfo.life < 20, 60));
            Assert.True(Host.RunUntil(() => Node.KilledEnemyCount == 1, 60));
            // Worked: the phase credits 50 (asserted below), times the raised rate of 1.5, gives
            // 75.
            Assert.Equal(75, play.gainScore);
            Assert.Equal(3, play.gainExp);
            Assert.Equal(50, Node.PhaseScore);

            // The second enemy is laid on the pilot, and two steps let the contact register.
            enemies[1].transform.position = Player.transform.position;
            Host.Step(2);
            Assert.Equal(life - 5, play.currentLife);
        }

        /// An enemy with a gun whose bullets have the given property, as its prefab would hold it.
        static void ArmedEnemyPrefab(eUnitProperty bulletProperty)
        {
            GameObject gun = Host.NewPrefab("Prefabs/Weapon/EnemyGun");
            GameObject muzzle = Child("Muzzle", gun.transform);
            Add<Weapon>(gun, w =>
            {
                w.weaponLaunchType = eWeaponLaunchType.NORMAL;
                w.actSlotCount = new[] { 1 };
                w.projectileSlotData = new[] { new Weapon.ProjectileSlotData
                {
                    // A speed of 0 keeps each fired bullet where it left the muzzle, so the test
                    // can find it and move the pilot onto it.
                    slot = muzzle.transform, projectilePrefabName = new[] { "EnemyBullet" },
                    projectileMoveSpeed = new float[] { 0 }, projectileDamageRadius = new float[1], destroyTime = 5f,
                } };
            });
            GameObject bullet = Host.NewPrefab("Prefabs/Projectile/EnemyBullet");
            bullet.layer = (int)GlobalLayer.PROJECTILE_ENEMY_LAYER;
            Add<Projectile>(bullet, b => { b.aiName = ""; b.property = bulletProperty; b.mainCollider = Add<CircleCollider2D>(bullet, k => k.radius = 5); });
            GameObject enemy = Host.NewPrefab("Prefabs/Enemy/Enemy2");
            enemy.layer = EnemyLayer;
            Add<Enemy>(enemy, e =>
            {
                e.aiName = "";
                e.mainWeaponSlot = Child("WeaponSlot", enemy.transform).transform;
                Add<BoxCollider2D>(enemy, k => k.size = new Vector2(40, 40));
                e.lifeUI = Add<EnemyLifeUI>(Child("LifeUI", enemy.transform), l => Wire(l, l.transform, 0));
            });
        }

        [Theory]
        [InlineData(eUnitProperty.RED, 7)]                 // another property than the pilot's: its attack power
        [InlineData(eUnitProperty.NONE, 0)]                // the pilot's own property: absorbed
        public void AnEnemyShotHurtsThePlayerUnlessItHasThePlayersProperty(eUnitProperty bulletProperty, int damage)
        {
            Phase("Phase1", go => Add<CreateEnemyAction>(go, a => { a.enemyIndex = 2; a.level = 1; a.stateValueKey.hashKey = "Enemy".GetHashCode(); a.enemyType = FSM.BaseAction.EnemyType.GROUP; }));
            // The prefabs are registered before StartStage, so they are in place when the phase
            // creates its enemy.
            ArmedEnemyPrefab(bulletProperty);
            StartStage("Phase1");
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;
            Enemy enemy = UnitControlManager.Instance.EnemyList.First();
            enemy.transform.position = new Vector3(100, 700, 0);
            int life = play.currentLife;

            Assert.True(Host.RunUntil(() => UnitControlManager.Instance.ProjectileList.Any(p => p.gameObject.activeSelf && p.name.StartsWith("EnemyBullet")), 300));
            Projectile shot = UnitControlManager.Instance.ProjectileList.First(p => p.gameObject.activeSelf && p.name.StartsWith("EnemyBullet"));
            // The enemy moves off the bullet's spot before the pilot is put there, so only the
            // bullet, not contact with the enemy, can cost life.
            enemy.transform.position = new Vector3(400, 700, 0);
            Player.transform.position = shot.transform.position;
            Host.Step(2);
            // RED costs 7 and NONE costs 0; in both cases the bullet is expected to be gone.
            Assert.Equal(life - damage, play.currentLife);
            Assert.False(shot.gameObject.activeSelf);
        }
    }
}
