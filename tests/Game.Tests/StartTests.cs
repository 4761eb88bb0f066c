/*
 * Exercises the start flow from the program entry through the splash, title, attendance, tutorial
 * and support popups, checking both scene changes and the account data saved to PlayerPrefs. Some
 * tests run Program.Main against a data folder. Others build single scenes with the Scenes helpers
 * and drive them with simulated clicks, SendMessage calls and host steps. Lobby prepares just
 * enough of the main menu for popups opened through PopupManager. Saved reads back the serialized
 * account so a test can look for specific JSON fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// The start, the title, attendance, the tutorial and the support menu.
    public class StartTests : EngineTest
    {
        /// <summary>
        /// Read again on every access, so it reflects whichever account DataManager holds after a
        /// reload.
        /// </summary>
        static AccountData.AccountDataInfo Account { get { return DataManager.Instance.GetAccountData; } }

        /// The lobby objects the popups talk to, without running the main menu's own start.
        static MainMenuScene Lobby()
        {
            Scenes.BuildCommon();
            MainMenuScene menu = Scenes.Build<MainMenuScene>("MainMenu", m =>
            {
                m.lobbySound = Sound("Button_04");
                m.upperViewManager = new GameObject("Upper").AddComponent<UpperViewManager>();
                m.upperViewManager.property = new GameObject("Property").AddComponent<PropertyStore>();
                m.upperViewManager.property.myJewel = new GameObject("Jewel").AddComponent<tk2dTextMesh>();
                m.enabled = false;
            });
            DataManager.Instance.GetGlobalGameData.currentSceneType = GlobalData.eSceneType.MAINUI_SCENE;
            return menu;
        }

        /// <summary>
        /// Tests match literal fragments such as "\"showIntro\":true" against this string, so the
        /// field names and spacing in the saved JSON matter.
        /// </summary>
        static string Saved() { return PlayerPrefs.GetString("AccountData"); }

        [Fact]
        public void StartMakesAFreshAccountThenLoadsTheSavedOne()
        {
            // The first run creates a fresh account; its starting jewel count is recorded and
            // checked.
            Assert.Equal(0, Program.Main(new[] { "--data-dir", folder }));
            Assert.Equal("MainMenu", Application.loadedLevelName);
            uint jewels = Account.jewel.Value;
            Assert.Equal(150000u + 10u, jewels);

            // A second run with the same folder must load the saved account, so the jewel count
            // stays the same instead of being reset.
            Assert.Equal(0, Program.Main(new[] { "--data-dir", folder }));
            Assert.Equal("MainMenu", Application.loadedLevelName);
            Assert.Equal(jewels, Account.jewel.Value);
            Assert.True(Account.showIntro);
            // A normal start never calls the Android exit.
            Assert.DoesNotContain(Host.AndroidCalls, c => c.EndsWith("ExitGame()"));
        }

        [Fact]
        public void PastThePlayPeriodTheGameExitsBeforeTheTitle()
        {
            // With a time limit already past, startup requests quit and calls the Android exit,
            // and the title scene is not loaded.
            Assert.Equal(0, Program.Main(new[] { "--time-limit", "2000-01-01", "--data-dir", folder }));
            Assert.True(Host.QuitRequested);
            Assert.Contains(Host.AndroidCalls, c => c.EndsWith("ExitGame()"));
            Assert.NotEqual("TitleScene", Application.loadedLevelName);
        }

        // The splash logo fades in from transparent, then out, before the title.
        [Fact]
        public void TheSplashLogoFadesInThenOutBeforeTheTitle()
        {
            SpriteRenderer logo = Scenes.BuildInit(new InitScene.TimeLimitState()).splash[0].splash[0];
            var alphas = new List<float>();
            // Records the logo's alpha on every step until the title scene loads, for at most 600
            // steps.
            Assert.True(Host.RunUntil(() => { alphas.Add(logo.color.a); return Application.loadedLevelName == "TitleScene"; }, 600));
            // Zip pairs each alpha with the one before it, so any step that rises by more than
            // 0.01 shows the fade-in; for example, 0.20 followed by 0.25 gives a rise of 0.05.
            Assert.Contains(alphas.Skip(1).Zip(alphas, (a, before) => a - before), rise => rise > 0.01f);
            // A last alpha below 0.1 shows that the logo faded out again before the title.
            Assert.True(alphas[alphas.Count - 1] < 0.1f);
        }

        [Fact]
        public void TitlePlaysTheIntroOnceThenTapLeadsOnAndEscapeExits()
        {
            Data();
            // With today's date saved, the tap leads to the main menu; setting the day to 0 later
            // sends the same tap to attendance instead.
            Account.SaveDateTime();
            TitleScene title = Scenes.BuildTitle();
            Assert.True(title.animator.GetBool("Intro"));
            Assert.Contains("\"showIntro\":true", Saved());
            // The start button stays hidden until the intro's touch button is clicked.
            Assert.False(title.touchBtn.activeSelf);

            title.introTouchBtn.GetComponent<tk2dUIItem>().SimulateClick();
            Assert.True(title.touchBtn.activeSelf);
            title.touchBtn.GetComponent<tk2dUIItem>().SimulateClick();
            // One step lets the scene load requested by the click take effect.
            Host.Step();
            Assert.Equal("MainMenu", Application.loadedLevelName);

            Account.dateData.day.Value = 0;
            title = Scenes.BuildTitle();
            Assert.True(title.touchBtn.activeSelf);
            title.touchBtn.GetComponent<tk2dUIItem>().SimulateClick();
            Host.Step();
            Assert.Equal("AttendanceScene", Application.loadedLevelName);

            // A fresh title gets one step before Escape is pressed, and a second step to act on
            // the key.
            title = Scenes.BuildTitle();
            Host.Step();
            Host.PressKey(KeyCode.Escape);
            Host.Step();
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void AttendanceGrantsTodaysRewardAndTheLobbyPopupPaysTheExtra()
        {
            Data();
            // With gift index 1, today's reward adds 2 of material 1 and moves the index on to 2,
            // which the following asserts check.
            Account.dateData.giftPresentIndex.Value = 1;
            int materials = Account.GetMaterial(1);
            Attendance attendance = Scenes.BuildAttendance();

            Assert.Equal(materials + 2, Account.GetMaterial(1));
            Assert.Equal(2u, Account.dateData.giftPresentIndex.Value);
            Assert.Equal((uint)DateTime.Now.Day, Account.dateData.day.Value);
            Assert.Contains("\"giftPresentIndex\"", Saved());
            // The text is compared with the literal as shown.
            Assert.Equal("추가 보상 보석 5개", attendance.addReward.text);
            attendance.transform.Find("Next").GetComponent<tk2dUIItem>().SimulateClick();
            Host.Step();
            Assert.Equal("MainMenu", Application.loadedLevelName);

            Lobby();
            Account.dateData.attendancePopup = true;
            // The extra-reward popup is hidden first, so the check after opening shows that the
            // attendance popup turns it on.
            AddRewardPopup reward = StageFixtures.Popup<AttendancePopupManager>("Attendance").addRewardPopup;
            reward.gameObject.SetActive(false);
            uint jewels = Account.jewel.Value;

            GameObject opened = PopupManager.Instance.OpenPopup("Attendance");
            Host.RunSeconds(0.3f);
            reward = opened.GetComponent<AttendancePopupManager>().addRewardPopup;
            Assert.True(reward.gameObject.activeSelf);
            // Closing the extra reward pays 5 jewels, clears attendancePopup and saves the
            // account.
            reward.SendMessage("OnClose");
            Assert.Equal(jewels + 5u, Account.jewel.Value);
            Assert.False(Account.dateData.attendancePopup);
            Assert.Contains("\"attendancePopup\":false", Saved());
        }

        [Fact]
        public void TutorialStepsChainToTheEndAndTheStepIsSaved()
        {
            Data();
            Lobby();
            GameTutorial tutorial = StageFixtures.Popup<GameTutorial>("Tutorial");
            // The tutorial's step object is built inactive under the tutorial, with its step
            // components in order: a 0.5 s wait, an item grant, a UI enable whose root is missing,
            // and a stop with stop set to false.
            var steps = new GameObject("Tutorial01");
            steps.transform.parent = tutorial.transform;
            steps.SetActive(false);
            steps.AddComponent<WaitTutorialStep>().time = 0.5f;
            steps.AddComponent<AddItemStep>();
            steps.AddComponent<UIEnableStep>().rootName = "NoSuchRoot";   // a root not in the scene: the step just ends
            steps.AddComponent<StopStep>().stop = false;
            tutorial.tutorialList = new List<GameTutorial.Tutorial> { new GameTutorial.Tutorial { tutorialName = "Tutorial01", stepObject = steps } };
            uint items = Account.itemData.shopItem[0].Value;

            // The last argument names the tutorial to open; NextStep then starts the first step.
            GameObject opened = PopupManager.Instance.OpenPopup("Tutorial", 0, null, null, "Tutorial01");
            GameTutorial.NextStep();
            Assert.True(opened.activeSelf);
            // The item count is unchanged at this point because the 0.5 s wait is still running.
            Assert.Equal(items, Account.itemData.shopItem[0].Value);
            // 0.6 s covers the wait; the remaining steps then run, close the popup, add one item
            // and save tutorialComplete as 1.
            Host.RunSeconds(0.6f);

            Assert.False(opened.activeSelf);
            Assert.Equal(items + 1u, Account.itemData.shopItem[0].Value);
            Assert.Equal(1u, Account.tutorialComplete.Value);
            Assert.Contains("\"tutorialComplete\"", Saved());
        }

        [Fact]
        public void SupportSwitchesSoundShowsTheAboutTextOfTheMarketAndExits()
        {
            Data();
            MainMenuScene menu = Lobby();
            // The sub popup is hidden first, so the check after OnAbout shows that OnAbout opens
            // it.
            StageFixtures.Popup<SupportPopup>("Support").subPopup.SetActive(false);
            menu.supportMenu = new GameObject("Support").AddComponent<SupportMenu>();
            menu.supportMenu.otherGameObj = new GameObject("OtherGame");
            DataManager.Instance.GetGlobalGameData.FXSound_On = true;
            DataManager.Instance.GetGlobalGameData.BGMSound_On = true;

            // The operator id is given as the market code's number in text; Init then hides
            // otherGameObj for this market.
            Host.OperatorId = ((int)DataManager.MarketCode.联通).ToString();
            menu.supportMenu.Init();
            Assert.False(menu.supportMenu.otherGameObj.activeSelf);
            menu.supportMenu.SendMessage("OnSupportPopup");
            GameObject opened = PopupManager.Instance.FindSavePrefab("Support");
            Assert.True(opened.activeSelf);
            // This button toggles only the FX sound, and the first slide's off graphic becomes
            // active.
            opened.SendMessage("OnSoundButton_1");
            Assert.False(DataManager.Instance.GetGlobalGameData.FXSound_On);
            Assert.True(DataManager.Instance.GetGlobalGameData.BGMSound_On);
            Assert.True(opened.GetComponent<SupportPopup>().slideStateList[0].off.activeSelf);
            opened.SendMessage("OnAbout");
            Assert.True(opened.GetComponent<SupportPopup>().subPopup.activeSelf);
            Assert.Equal("연통 고객센터", opened.GetComponent<SupportPopup>().subPopupText.text);
            // OnExit is sent to the support menu, not to the popup, and requests quit.
            menu.supportMenu.SendMessage("OnExit");
            Assert.True(Host.QuitRequested);
        }
    }
}
