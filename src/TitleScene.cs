/*
 * Title screen. Awake starts the title music, loads the intro text and decides whether to play the
 * intro animation. On the first run the intro plays and showIntro is saved at once. Later runs go
 * straight to the tap screen through OnScreenTapAtIntro. A later tap frees unused assets, shows
 * the loading screen and loads either the attendance scene or the main menu, depending on the
 * account's date check. Escape outside loading calls the exit handler.
 */
using UnityEngine;

public class TitleScene : MonoBehaviour
{
    public Shader fontShader;
    public SoundManager soundManager;
    public GameSound titleSound;
    public GameObject introObj;
    public tk2dTextMesh introText;
    public Animator animator;
    public GameObject introTouchBtn;
    public GameObject touchBtn;

    void Awake()
    {
        soundManager.InstanceInit();
        titleSound.Init();
        titleSound.ResumeAll();
        titleSound.PlayAudio("Main_BGM", true);

        introText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_CINOPSIS");
        introObj.SetActive(true);
        introTouchBtn.SetActive(false);
        touchBtn.SetActive(false);
        
        //인트로 여부 체크
        if (DataManager.Instance.GetAccountData.showIntro)
        {
            OnScreenTapAtIntro();
        }
        else
        {
            animator.SetBool("Intro", true);
            DataManager.Instance.GetAccountData.showIntro = true;
            DataManager.Instance.SaveToPlayerPrefabs();
        }
    }

    public void OnScreenTapAtIntro()
    {
        titleSound.PlayOneShotAudio("Main_action");
        animator.SetBool("Intro", false);
        introObj.SetActive(false);
        introTouchBtn.SetActive(false);
        touchBtn.SetActive(true);
    }

    public void OnScreenTap()
    {
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();

        CameraManager.Instance.ShowLoading(true, true);

        // DateTimeCheck returning true sends the player to the attendance reward scene; otherwise
        // the main menu loads.
        if(DataManager.Instance.GetAccountData.DateTimeCheck())                // 출석보상 타입이면
        {
            Application.LoadLevel("AttendanceScene");
        }
        else
        {
            Application.LoadLevel("MainMenu");
        }
        
    }

    public void OnIntroEnd()
    {
    }

    void Update()
    {
        // Escape is ignored while the loading object is active, so exit cannot start during a
        // scene load.
        if (!CameraManager.Instance.loading.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            System.Action action = new System.Action(PopupManager.Instance.OnQuitGame); 
            GallenexMgr.Instance.OnExit();
        }
    }
}
