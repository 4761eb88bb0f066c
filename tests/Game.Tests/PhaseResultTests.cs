/*
 * Kills the stage's only enemy and checks how the phase result adds to the score. The kill gives
 * 50. The result panel shows the EXCELLENT grade, and once it closes the score has grown by that
 * 50 times a combo of 3. Calling Show directly with MISS then checks that the kill count reads
 * "0".
 */
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class PhaseResultTests : EngineTest
    {
        [Fact]
        public void AnExcellentPhaseAddsItsComboBonusToTheScore()
        {
            Phase("Phase1", Enemies(1));
            GameSceneManager game = StartStage("Phase1");
            // Waits for the phase to spawn its enemy, so EnemyList has a first entry to damage.
            Host.RunUntil(() => Node.CreatedEnemyCount == 1, 300);
            GlobalData.InGameData play = DataManager.Instance.GetInGameData;

            UnitControlManager.Instance.EnemyList.First.Value.HarmDamage(1000);
            Assert.Equal(50, play.gainScore);
            Assert.True(Host.RunUntil(() => game.phaseResultUI.gameObject.activeSelf, 120));
            Assert.True(game.phaseResultUI.gradeTextObj[0].gameObject.activeSelf);   // EXCELLENT
            Assert.Equal(1, play.excellentCount);
            Assert.True(RunPaced(() => !game.phaseResultUI.gameObject.activeSelf, 600));   // the bonus counts on the wall clock
            Assert.Equal(50 + 50 * 3, play.gainScore);     // phase score times the combo of 3

            game.phaseResultUI.Show(GlobalData.eStageClearGrade.MISS, 0, 1);   // a phase with no kill
            Assert.Equal("0", game.phaseResultUI.killCountText.text);
        }
    }
}
