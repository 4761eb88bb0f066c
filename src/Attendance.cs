/*
 * Builds the daily attendance board when its object wakes: one AttendanceItem per entry in objPos.
 * Slots up to the stored attendance counter are marked as reached, and the slot equal to the
 * counter grants today's reward. Afterwards it stores today's date and saves, and OnNextLevel
 * moves on to the MainMenu scene.
 */
using UnityEngine;

public class Attendance : MonoBehaviour
{
    readonly string AttendanceItemPath = "Prefabs/MainMenu/AttendanceItem";
    public SoundManager soundManager;
    public GameSound gameSound;
    public GameObject parent;
    public tk2dTextMesh addReward;
    public tk2dTextMesh titleText;

    public Vector3[] objPos;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        CameraManager.Instance.ShowLoading(false);
        soundManager.InstanceInit();
        gameSound.Init();
        gameSound.PlayAudio("Main_BGM", true, eSoundType.FX);

        Create();
        DataManager.Instance.GetAccountData.SaveDateTime();
        DataManager.Instance.SaveToPlayerPrefabs();
    }

    private void Create()
    {
        AccountData.AccountDataInfo accountData = DataManager.Instance.GetAccountData;
        GameObject prefab = Resources.Load(AttendanceItemPath) as GameObject;
        int getAdd = 0;

        for (int i = 0; i < objPos.Length; i++)
        {
            GameObject obj = Instantiate(prefab) as GameObject;
            obj.transform.parent = parent.transform;
            obj.transform.localPosition = objPos[i];
            AttendanceItem item = obj.GetComponent<AttendanceItem>();

            // The wrap check sits inside this branch and fires on the first pass, since slot 0
            // always qualifies. With 7 slots and a counter of 7, the counter drops to 0 and slot 0
            // gets the reward.
            if (i <= accountData.dateData.giftPresentIndex.Value)
            {
                if (accountData.dateData.giftPresentIndex.Value >= objPos.Length)
                    accountData.SaveGiftPresentIndex(-objPos.Length);

                if (i == accountData.dateData.giftPresentIndex.Value)
                {
                    //Add
                    getAdd = item.Init(true, i, true);
                }
                else
                {
                    item.Init(true, i, false);
                }
            }
            else
                item.Init(false, i, false);
        }
        // getAdd stays 0 if no slot matched the counter.
        SetText(getAdd);
        // Advances the counter past today's slot, so AttendancePopupManager reads today's reward
        // at counter minus one.
        accountData.SaveGiftPresentIndex(1);
        UmengMgr.BonusCoin(getAdd, 2);
    }

    private void SetText(int count)
    {
        titleText.text = DataManager.Instance.GetString("ST_DAILY_EVENT_000001");
        string getAddReward = DataManager.Instance.GetString("ST_DAILY_EVENT_000003");
        addReward.text = string.Format(getAddReward, count);
    }

    void OnNextLevel()
    {
        gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
        CameraManager.Instance.ShowLoading(true);
        // ShowLoading(true) has just reset the percent to 0, so adding 100 fills the bar.
        CameraManager.Instance.SetLoadingPercent(100f);
        Application.LoadLevel("MainMenu");
    }
}
