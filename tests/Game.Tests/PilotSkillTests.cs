using UnityEngine;
using Xunit;
using static Game.Tests.SkillFixtures;

namespace Game.Tests
{
    public class PilotSkillTests : EngineTest
    {
        // J28: the skill button uses the main pilot's skill while a chain step is filled; it
        // damages the enemy on screen, and the button is refused while the cooldown runs. With no
        // step left, the buy button opens SkillPurchase, which buys three steps for jewels and saves.
        [Fact]
        public void SkillButtonUsesThePilotSkillOnceACooldownAndBuyRefillsTheChain()
        {
            Character main = GameScene(mainSkill: 1);
            Enemy enemy = NewEnemy(new Vector3(0, 100, 0), 1000);
            ChainUI chain = UnitControlManager.Instance.chainUI;
            Host.Step();
            int life = enemy.GetGameInfo.life;

            chain.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill(eSKILL.LIONVOICE));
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
    
        // J28: each other pilot's skill, used from the skill button, runs through SkillFSM to its
        // end; GuiltyDragon's hits the enemy on screen itself (the others hit through projectile
        // prefabs, not built here).
        [Theory]
        [InlineData(2)]
        [InlineData(28)]
        [InlineData(29)]
        [InlineData(66)]
        [InlineData(67)]
        public void EachPilotSkillRunsFromTheButtonToItsEnd(int skill)
        {
            Character main = GameScene(mainSkill: skill);
            Enemy enemy = NewEnemy(new Vector3(100, 300, 0), 1000);
            Host.Step();
            UnitControlManager.Instance.chainUI.skillBtn.SimulateClick();
            Host.Step();
            Assert.True(main.CheckSkill((eSKILL)skill));
            Assert.True(Host.RunUntil(() => !main.CheckSkill((eSKILL)skill), 900));
            if (skill == 67) Assert.True(enemy.GetGameInfo.life < 1000);
        }
    }
}
