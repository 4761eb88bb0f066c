/*
 * Registers the pause, support and exit-confirm popups on a started stage, then drives them
 * through their handlers. Escape opens Pause and sets GameTimer.Pause. Cancel leaves the timer
 * paused until a countdown ends, which is polled for. A second Escape, followed by OK on Pause and
 * then on the exit confirmation, loads MainMenu.
 */
using UnityEngine;
using Xunit;
using static Game.Tests.StageFixtures;

namespace Game.Tests
{
    public class PauseTests : EngineTest
    {
        [Fact]
        public void EscapePausesResumeCountsDownAndExitConfirmLeavesToTheMainMenu()
        {
            Phase("Phase1", Enemies(1));
            StartStage("Phase1");
            PausePopup pause = Popup<PausePopup>("Pause");
            Popup<SupportPopup>("Support");
            GameExitConfirmPopup confirm = Popup<GameExitConfirmPopup>("GameExitConfirm");

            Host.PressKey(KeyCode.Escape);
            Host.Step();
            Assert.True(PopupManager.Instance.IsOpenPopup("Pause"));
            Assert.True(GameTimer.Pause);

            PopupManager.Instance.FindSavePrefab("Pause").GetComponent<PausePopup>().OnCancel();
            Assert.True(GameTimer.Pause);                  // the countdown runs first
            Assert.True(RunPaced(() => !GameTimer.Pause, 200));

            Host.PressKey(KeyCode.Escape);
            Host.Step();
            PopupManager.Instance.FindSavePrefab("Pause").GetComponent<PausePopup>().OnOkNotClose();
            Assert.True(PopupManager.Instance.IsOpenPopup("GameExitConfirm"));
            PopupManager.Instance.FindSavePrefab("GameExitConfirm").GetComponent<GameExitConfirmPopup>().OnOk();
            Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainMenu", 60));
        }
    }
}
