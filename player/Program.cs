/*
 * Parses the command line, points the host's save data and player prefs at a data directory, and
 * then drives the first scenes frame by frame. Run builds the Init scene by hand and registers
 * builders for the title and attendance scenes, so the game's own scene loads create them. It
 * follows scene changes by polling Application.loadedLevelName; in each scene it prints text and
 * the account, then clicks the button that leads on. The exit code is 0 at the end or on a quit, 1
 * when a wait runs out and 2 for a bad argument.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GamePlayer
{
    /// The start: plays the engine's part for the first scene and no more. It builds the Init
    /// scene, registers the title and attendance scenes, runs frames, taps the title's buttons and
    /// prints each scene it enters, the intro text, the account and where the tap leads.
    ///
    ///   dotnet run --project player [-- --time-limit YYYY-MM-DD] [--data-dir DIR]
    public static class Program
    {
        public static int Main(string[] args)
        {
            var timeLimit = new InitScene.TimeLimitState();
            string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");
            // Arguments are read in pairs, so a lone trailing argument is ignored: "--data-dir"
            // with no value leaves the default directory.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--time-limit")
                {
                    DateTime end = DateTime.ParseExact(args[i + 1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    // A date such as 2030-01-15 becomes year 2030, month 1 and day 15, with
                    // timeLimit switched on.
                    timeLimit = new InitScene.TimeLimitState { timeLimit = true, year = end.Year, month = end.Month, day = end.Day };
                }
                else if (args[i] == "--data-dir") dataDir = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: Player [--time-limit YYYY-MM-DD] [--data-dir DIR]");
                    return 2;
                }
            }
            // The paths are set before Host.Reset and before any scene is built.
            Directory.CreateDirectory(dataDir);
            Host.SetPersistentDataPath(dataDir);
            Host.SetPlayerPrefsFile(Path.Combine(dataDir, "PlayerPrefs.json"));
            Host.Reset();
            return Run(timeLimit);
        }

        static int Run(InitScene.TimeLimitState timeLimit)
        {
            // The builders are registered before the first load, so a later LoadScene of either
            // name builds that scene's objects.
            Host.RegisterScene("TitleScene", () => Scenes.BuildTitle());
            Host.RegisterScene("AttendanceScene", () => Scenes.BuildAttendance());
            // The Init scene is loaded and then built here, not through a registered builder.
            Host.LoadScene("InitScene");
            Scenes.BuildInit(timeLimit);
            Console.WriteLine("Scene: InitScene");

            if (!WaitForScene("TitleScene")) return Ended();
            Console.WriteLine("Scene: TitleScene");
            TitleScene title = GameObject.Find("TitleScene").GetComponent<TitleScene>();
            Console.WriteLine("Intro: " + title.introText.text);
            PrintAccount();
            Host.Step();
            if (!title.touchBtn.activeSelf)
            {
                // The intro's animation ends by showing its touch button, as the clip would.
                title.introTouchBtn.SetActive(true);
                Console.WriteLine("Tap: intro");
                title.introTouchBtn.GetComponent<tk2dUIItem>().SimulateClick();
            }
            Console.WriteLine("Tap: title");
            title.touchBtn.GetComponent<tk2dUIItem>().SimulateClick();
            // Any scene other than the title ends the wait; if it is not the attendance scene, the
            // run stops there with 0.
            if (!Host.RunUntil(() => Application.loadedLevelName != "TitleScene", 600)) return Ended();
            Console.WriteLine("Scene: " + Application.loadedLevelName);
            if (Application.loadedLevelName != "AttendanceScene") return 0;

            Attendance attendance = GameObject.Find("Attendance").GetComponent<Attendance>();
            Console.WriteLine("Attendance: " + attendance.titleText.text + " " + attendance.addReward.text);
            PrintAccount();
            Console.WriteLine("Tap: next");
            attendance.transform.Find("Next").GetComponent<tk2dUIItem>().SimulateClick();
            if (!Host.RunUntil(() => Application.loadedLevelName != "AttendanceScene", 600)) return Ended();
            Console.WriteLine("Scene: " + Application.loadedLevelName);
            return 0;
        }

        static void PrintAccount()
        {
            AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;
            Console.WriteLine("Account: level " + account.level.Value + ", jewels " + account.jewel.Value);
        }

        /// <summary>
        /// The limit here is 60 * 60 = 3600, six times the 600 allowed after each tap.
        /// </summary>
        static bool WaitForScene(string name)
        {
            return Host.RunUntil(() => Application.loadedLevelName == name, 60 * 60);
        }

        static int Ended()
        {
            // A quit requested by the game counts as success; otherwise the run names the scene
            // where it stopped and returns 1.
            Console.WriteLine(Host.QuitRequested ? "The game exited." : "Stopped in scene " + Application.loadedLevelName + ".");
            return Host.QuitRequested ? 0 : 1;
        }
    }
}
