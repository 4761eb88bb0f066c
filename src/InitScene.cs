/*
 * Boot scene: it checks an optional play-period end date, caps the screen resolution and starts
 * analytics. It then plays the splash groups one after another, meanwhile loading saved data into
 * a DataManager kept across scenes. Once the splash ends and sets initFinish, Update loads
 * TitleScene. Escape exits whenever the loading screen is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitScene : MonoBehaviour
{
    [Serializable]
    public class Splash
    {
        public SpriteRenderer[] splash;
    }

    [Serializable]
    public class TimeLimitState
    {
        /// <summary>
        /// year, month and day give the end date, which is compared at midnight; they are used only
        /// while timeLimit is true.
        /// </summary>
        public bool timeLimit;
        public int year;
        public int month;
        public int day;
    }

    public Splash[] splash;
    public DataManager dataManager;
    public Camera camera;
    public GameObject splashCamera;
    public TimeLimitState timeLimitState;

    public float splashTime = 1.0f;
    /// <summary>
    /// Set by StartSplash at its end and read by Update.
    /// </summary>
    public bool initFinish = false;

    /// <summary>
    /// Startup order: play-period check, resolution cap, short wait, analytics init, splash, then
    /// data load. Update loads TitleScene once initFinish is true, which the splash sets at its end.
    /// </summary>
    private IEnumerator Start()
    {
        AndroidUtil.CallStatic("UnityInitSceneStart");

        splashCamera.gameObject.SetActive(false);

        if (timeLimitState.timeLimit == true)
        {
            // https://msdn.microsoft.com/ko-kr/library/system.datetime.compare(v=vs.110).aspx
            DateTime endDate = new DateTime(timeLimitState.year, timeLimitState.month, timeLimitState.day, 0, 0, 0);
            // Builds the current local date and time to the second.
            DateTime curDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day,
                DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

            // A result above zero means the end date has passed; the game exits only if the exit
            // manager exists.
            if (DateTime.Compare(curDate, endDate) > 0 && GallenexMgr.Instance != null)
            {
                // 게임 종료.
                GallenexMgr.Instance.OnExit();
            }
        }

        if (Screen.width > 720)
        {
            // Width is capped at 720 and the height keeps the camera aspect: at aspect 1.6 the
            // height is 450.
            Screen.SetResolution(720, (int)(720 / camera.aspect), true);
        }

        Application.targetFrameRate = 60;

        yield return new WaitForSeconds(0.2f);

        #region UMeng
        {
            UmengMgr.Init();
        }
        #endregion

        splashCamera.gameObject.SetActive(true);
        // The splash runs alongside the rest; after one frame, the data loads while it plays.
        StartCoroutine(StartSplash());

        yield return 0;

        Init();

        // Set after the load, so a saved value cannot turn it on.
        DataManager.Instance.GetGlobalGameData.packageStoreActive = false;
    }

    private void Init()
    {
        #region Init
        {
            // Keeps the data object alive through the TitleScene load.
            DontDestroyOnLoad(dataManager.gameObject);

            dataManager.LoadToPlayerPrefabs();
            dataManager.GetGlobalGameData.currentSceneType = GlobalData.eSceneType.INIT_SCENE;

            // One music setting drives both BGM and FX.
            var mode = GallenexMgr.Instance.GetMusicState();

            dataManager.GetGlobalGameData.BGMSound_On = mode;
            dataManager.GetGlobalGameData.FXSound_On = mode;
        }
        #endregion
    }
	
	private void Update ()
    {
		// LoadLevel is called every frame from here until the scene changes.
		if (initFinish)
        {
			NextScene ();
		}
		
		// Escape exits only while the loading screen is hidden.
		if (!CameraManager.Instance.loading.activeSelf)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				GallenexMgr.Instance.OnExit ();
			}
		}
	}
	
	private void NextScene ()
	{
        Application.LoadLevel("TitleScene");
	}
	
    /// <summary>
    /// Each splash group fades from fully transparent to opaque and back over splashTime. F runs
    /// from 1 to 0; while F is at or above 0.5 the else branch fades in, then alpha is 2F, the
    /// fade-out of the second half.
    /// </summary>
    public IEnumerator StartSplash()
    {
        // Cleared first, so Update cannot move on while a rerun of the splash is playing.
        initFinish = false;

        for (int i = 0; i < splash.Length; i++)
        {
            float alpha = splashTime;

            while (alpha > 0.0f)
            {
                alpha -= GameTimer.smoothDeltaTime;

                // Worked number: with splashTime 1 and alpha 0.7, F is 0.7, the else branch maps
                // it to 0.4, and the sprites get alpha 0.6. At alpha 0.3, F doubles to 0.6 and the
                // sprites fade out through 0.6.
                float F = alpha / splashTime;

                if (0.5f > F)
                {
                    F *= 2.0f;
                    float estimatedAlpha = Mathf.Lerp (0f, 1f,F);

                    for (int j = 0; j < splash[i].splash.Length; j++)
                    {
                        splash[i].splash[j].color = new Color(1, 1, 1, estimatedAlpha);
                    }
                }
                else
                {
                    F -= 0.5f;
                    F *= 2.0f;
                    float estimatedAlpha = Mathf.Lerp(1, 0,F);

                    for (int j = 0; j < splash[i].splash.Length; j++)
                    {
                        splash[i].splash[j].color = new Color(1, 1, 1, estimatedAlpha);
                    }
                }

                yield return 0;
            }
        }

        // All groups are done, so the next Update loads TitleScene.
        initFinish = true;
    }
}
