using FSM;
using UnityEngine;
using Xunit;
using static Game.Tests.SkillFixtures;

namespace Game.Tests
{
    public class PilotSkillTests : EngineTest
    {
        // The skill button uses the main pilot's skill while a chain step is filled; it
        // damages the enemy on screen and clears the shots there but leaves skill effects to their
        // skills, and the button is refused while the cooldown runs. With no step left, the buy
        // button opens SkillPurchase, which buys three steps for jewels and saves.
        [Fact]
        public void SkillButtonUsesThePilotSkillOnceACooldownAndBuyRefillsTheChain()
        {
            Character main = GameScene(mainSkill: 1);
            Enemy enemy = NewEnemy(new Vector3(0, 100, 0), 1000);
            ChainUI chain = UnitControlManager.Instance.chainUI;
            StageFixtures.ProjectilePrefab("Ball", 5);
            Projectile shot = UnitManager.Instance.CreateProjectile(new Projectile.InitData { prefabName = "Ball", owner = enemy });
            Projectile effect = UnitManager.Instance.CreateProjectile(new Projectile.InitData { prefabName = "Ball" });
            effect.projectileCreateType = eProjectileCreateType.SKILLEFFECT;
            shot.SetFire(true);
            effect.SetFire(true);
            shot.transform.position = effect.transform.position = new Vector3(300, 700, 0);
            Host.Step();
            int life = enemy.GetGameInfo.life;
            Assert.True(shot.gameObject.activeSelf);

            chain.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill(eSKILL.LIONVOICE));
            Assert.False(shot.gameObject.activeSelf);
            Assert.True(effect.gameObject.activeSelf);
            Assert.True(chain.CoolTime > 0);
            Assert.True(Host.RunUntil(() => !main.CheckSkill(eSKILL.LIONVOICE), 300));
            Assert.True(enemy.GetGameInfo.life < life);

            Assert.Equal("0", chain.chainStepText.text);
            UnitControlManager.Instance.IncreaseChain(1);
            chain.skillBtn.SimulateClick();
            Host.Step();
            Assert.False(main.CheckSkill(eSKILL.LIONVOICE));
            Assert.True(Host.RunUntil(() => chain.CoolTime == 0, 200));
            chain.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill(eSKILL.LIONVOICE));
            Assert.Equal("0", chain.chainStepText.text);

            DataManager.Instance.GetAccountData.itemData.skillChargeCount.Value = 0;
            uint jewel = DataManager.Instance.GetAccountData.jewel.Value;
            chain.skillBuyBtn.SimulateClick();
            Assert.True(chain.skillPurchase.gameObject.activeSelf);
            chain.skillPurchase.OnBuy();
            Assert.Equal(jewel - 30, DataManager.Instance.GetAccountData.jewel.Value);
            Assert.Equal("3", chain.chainStepText.text);
            Assert.Equal(3u, DataManager.Instance.GetAccountData.skillCount.Value);
            Assert.True(GameTimer.Pause);
            Assert.True(Host.RunUntil(() => !GameTimer.Pause, 300));
        }
    
        // On a stage, each other pilot's skill (the pilot row's main
        // skill), used from the skill button, runs through SkillFSM to its end and hits or kills the
        // enemy beyond the gun's reach: GuiltyDragon itself, the others through their projectile
        // prefabs, which fly straight up (ProjectileChangeMove) or home in on their target
        // (ProjectileGuidAction) in state groups as the editor holds them. Eagle Eyes sends the
        // arrows left after the enemy to the big enemies.
        [Theory]
        [InlineData(2)]
        [InlineData(28)]
        [InlineData(29, 2)]
        [InlineData(66)]
        [InlineData(67)]
        public void EachPilotSkillRunsFromTheButtonAndDamagesTheEnemy(int skill, int bigEnemies = 0)
        {
            Character main = SkillStage(skill);
            Enemy enemy = UnitManager.Instance.CreateEnemy(DataManager.Instance.GetEnemyTable(1), eUnitType.ENEMY);
            enemy.transform.position = main.mainWeaponSlot.position + new Vector3(0, 400, 0);
            enemy.Show(true);
            for (int i = 0; i < bigEnemies; i++) StageFixtures.BigEnemy();
            int life = enemy.GetGameInfo.life;
            Host.Step();
            UnitControlManager.Instance.chainUI.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill((eSKILL)skill));
            Assert.True(Host.RunUntil(() => !main.CheckSkill((eSKILL)skill), 900));
            // Hit (life down) or killed.
            Assert.True(Host.RunUntil(() => enemy.GetGameInfo.life < life, 600));
            Assert.True(UnitControlManager.Instance.TagAble);            // the units act again
        }

        // Eagle Eyes on a boss whose parts take every arrow marks and hits the parts, and ends.
        [Fact]
        public void EagleEyesOnABossWhosePartsTakeEveryArrowHitsThePartsAndEnds()
        {
            BossSkillTests.BossPrefab(118);
            Character main = SkillStage((int)eSKILL.EAGLE_EYES);
            Boss boss = UnitManager.Instance.CreateBoss(DataManager.Instance.GetBossTable(2), 1);
            boss.transform.position = new Vector3(240, 500, 0);
            boss.Show(true);
            Enemy part = boss.enemyPart[0].enemy;
            int life = part.GetGameInfo.life;
            Assert.True(Host.RunUntil(() => main.IsAttack, 600));    // the boss's entrance holds fire
            UnitControlManager.Instance.chainUI.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill(eSKILL.EAGLE_EYES));
            Assert.True(Host.RunUntil(() => !main.CheckSkill(eSKILL.EAGLE_EYES), 900));
            Assert.True(Host.RunUntil(() => part.GetGameInfo.life < life, 600));
        }

        /// A stage whose player's main skill is the given one, with the projectiles the skills fire.
        static Character SkillStage(int skill)
        {
            StageFixtures.Phase("Phase1", StageFixtures.Enemies(1));
            Shot("FX_A", "ProjectileMove");
            Shot("FX_B", "ProjectileGuid");
            StageFixtures.StartStage(() =>
            {
                DataManager.Instance.GetCharacterUnitData(1).MainSkillIndex = skill;
                ProjectileChangeMove move = Flight<ProjectileChangeMove>(StateManager.Instance, "ProjectileMove");
                move.unitKey = Key("Unit"); move.moveSpeedKey = Key("MoveSpeed"); move.moveDirection = Vector3.up;
                ProjectileGuidAction guide = Flight<ProjectileGuidAction>(StateManager.Instance, "ProjectileGuid");
                guide.guidType = ProjectileGuidAction.GuidType.Targetting; guide.unitKey = Key("Unit"); guide.moveSpeedKey = Key("MoveSpeed"); guide.moveDirection = Vector3.up;
            }, "Phase1");
            return StageFixtures.Player;
        }

        /// A group whose state flies the projectile until a hit-count child takes over.
        static T Flight<T>(StateManager states, string name) where T : BaseAction
        {
            StateGroup g = NewGroup(states, name);
            T a = Part<T>(g);
            AddState(g, true, a).childIndex.Add(1);
            AddState(g, false, Part<HitCountCondition>(g));
            return a;
        }

        static void Shot(string name, string ai)
        {
            Projectile p = StageFixtures.ProjectilePrefab(name, 30);
            p.aiName = ai;
            p.gameObject.AddComponent<StateMachine>();
            p.gameObject.AddComponent<MovableObject>();
        }
    }
}
