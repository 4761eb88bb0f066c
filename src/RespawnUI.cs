/*
 * Runs the revive-offer popup shown after a failure. Open shows the pilot panel, waits 0.6 s, then
 * activates the popup, which runs OnEnable and starts the CountDown coroutine. The popup then
 * lowers the music and, after another 0.3 s, pauses GameTimer. CountDown measures wall-clock ticks
 * from DateTime, so it keeps running while the game is paused. Each second it lowers the shown
 * number and drives the pilot-glass, flash and shake effects. Zero leads to OnClose and
 * onGameOver, while OnRespawn pays with an item or gems and raises onRespawn. If the player has
 * neither, the store opens and ResetCountDown restarts the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 부활 UI
/// </summary>
public class RespawnUI : MonoBehaviour
{
    /// <summary>
    /// UI 타이틀 이름
    /// </summary>
    public tk2dTextMesh title;

    /// <summary>
    /// 부활 버튼 이름
    /// </summary>
    public tk2dTextMesh button;

    /// <summary>
    /// 부활 아이템 개수
    /// </summary>
    public tk2dTextMesh countText;

    /// <summary>
    /// 설명
    /// </summary>
    public tk2dTextMesh text;

    /// <summary>
    /// 카운트 다운 텍스트
    /// </summary>
    public tk2dSprite countDown;

    /// <summary>
    /// 무료 부활 아이템 텍스트
    /// </summary>
    public tk2dTextMesh freeText;

    /// <summary>
    /// 팝업 부활
    /// </summary>
    public System.Action onGameOver;

    /// <summary>
    /// 팝업 부활
    /// </summary>
    public System.Action onRespawn;

    /// <summary>
    /// 카운트 다운 시간
    /// </summary>
    public int time;

    /// <summary>
    /// 카운트 다운 타임 체크
    /// </summary>
    private long ms_countDown;

    /// <summary>
    /// 카운트 다운 길이값 빼줄 때 사용할 값
    /// </summary>
    private long ms_timerDown;

    /// <summary>
    /// 카운트 다운 시작 시간
    /// </summary>
    private long ms_countStart;

    /// <summary>
    /// Ticks until the next ShowPilotFaceGlass step.
    /// </summary>
    private long setDelay;

    private long flashDelay;

    private long flashTime;

    /// <summary>
    /// Ticks until the next face shake. eshakeTime is how long a shake lasts, and eshankeSum grows
    /// after each shake so the gaps shrink.
    /// </summary>
    private long eshakeDelay;

    private long eshakeTime;

    private long eshankeSum;

    /// <summary>
    /// 카운트 다운 숫자
    /// </summary>
    private int nsum;

    /// <summary>
    /// While true, CountDown holds the number at the start value instead of counting.
    /// </summary>
    private bool m_isReady = false;

    public bool OpenConfirmPopup
    {
        get { return m_isReady; }
        set { m_isReady = value; }
    }

    private bool m_pauseCount = false;

    /// <summary>
    /// Pausing keeps the effects running but stops the number from dropping, and stops the offer
    /// sound.
    /// </summary>
    public bool CountPause
    {
        get { return m_pauseCount; }
        set
        {
            m_pauseCount = value;

            if (value)
            {
                GameSceneManager.Instance.gameSound.Stop("UI_ReviveOffer");
            }
        }
    }

    /// <summary>
    /// 부활 가격
    /// </summary>
    private int price;

    /// <summary>
    /// Vertical position before scaling
    /// </summary>
    private float? m_baseY;

    /// <summary>
    /// 가격 표시 오브젝트
    /// </summary>
    public GameObject priceObject;

    /// <summary>
    /// 부활 아이템 개수 표시 오브젝트
    /// </summary>
    public GameObject countObject;

    void OnEnable()
    {
        // Scales the popup height to an 800-pixel reference screen. The first base y is cached, so
        // repeated enables do not compound the scaling. For example, a 1600-pixel screen gives a
        // scale of 0.5 and moves base y 200 to 100.
        float scaleY = 800f / Screen.currentResolution.height;

        Vector3 localPos = gameObject.transform.localPosition;
        if (!m_baseY.HasValue)
            m_baseY = localPos.y;
        localPos.y = m_baseY.Value * scaleY;
        gameObject.transform.localPosition = localPos;

        DataManager data = DataManager.Instance;

        freeText.text = data.GetString("ST_ITEM_DESCRIPTION_000004") + "X";

        uint itemRespawnCount = data.GetAccountData.itemData.respawnCount.Value;
        // Shows the remaining item count when the player owns revive items. Otherwise it shows a
        // gem price taken from the table by how many respawns were already used. Only that branch
        // sets price, which OnRespawn later checks.
        if (itemRespawnCount > 0)
        {
            priceObject.SetActive(false);
            countObject.SetActive(true);
            countText.text = itemRespawnCount.ToString();
        }
        else
        {
            priceObject.SetActive(true);
            countObject.SetActive(false);
            DataTable.ST_CONSTANT_VALUE constantValue = DataManager.Instance.dataTable.st_constant_value[0];
            price = constantValue.RevivePrice[GameSceneManager.Instance.CurrentRespawnCount];
            button.text = price.ToString();
        }

        title.text = data.GetString("ST_REVIVE_POPUP_000001");
        text.text = data.GetString("ST_REVIVE_POPUP_000002");

        nsum = time;
        ms_countStart = System.DateTime.Now.Ticks;
        // One second is 10,000,000 DateTime ticks. The first glass step comes at 1.5 s, the first
        // flash at 0.1 s and lasts 0.5 s, and the first shake comes at 0.9 s and lasts 0.2 s.
        ms_timerDown = 10000000;
        setDelay = 15000000;
        flashDelay = 1000000;
        flashTime = 5000000;
        eshakeDelay = 9000000;
        eshakeTime = 2000000;
        eshankeSum = 100000;
        countDown.SetSprite('d' + nsum.ToString());
        // The countdown starts from the enable itself, so calling Open is enough to begin
        // counting.
        StartCoroutine(CountDown());

        m_isReady = false;

        UnitControlManager.Instance.ShopUIBtnEnable(false);
    }

    /// <summary>
    /// Coroutine that shows the pilot face and offer line, then the popup itself. The text id ends
    /// in the face index plus one, so index 2 reads "ST_CHARACTERS_OFFER_MENT_000003".
    /// </summary>
    public IEnumerator Open()
    {
        PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.NONE);
        InputManager.Instance.IsHold = true;
        UnitControlManager.Instance.MainCharacter.SetAttack(false);
        if (UnitControlManager.Instance.AppearanceFaceHideByBossPhase)
            UnitControlManager.Instance.appearanceFace.gameObject.SetActive(true);

        UnitControlManager.Instance.pilotPopup.gameObject.SetActive(true);
        string textId = "ST_CHARACTERS_OFFER_MENT_00000" + (UnitControlManager.Instance.CurrentPilotFaceIndex + 1);
        DataManager.Instance.GetInGameData.SetTextPopup(UnitControlManager.Instance.pilotPopup, UnitControlManager.Instance.pilotText, DataManager.Instance.GetString(textId));

        UnitControlManager.Instance.appearanceFace.SetTrigger("FailMissionStart");
        UnitControlManager.Instance.CurrentCharacterFaceUIMissionFail(true);

        yield return new WaitForSeconds(0.6f);
        PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
        // Activating here runs OnEnable, which starts the countdown at the same moment the sound
        // is lowered.
        gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PauseAll();
        GameSceneManager.Instance.gameSound.SetAudioVolume("BGM_InGame", 0.3f, eSoundType.BGM);
        GameSceneManager.Instance.gameSound.SetAudioVolume("BGM_Boss", 0.3f, eSoundType.BGM);
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_ReviveOffer", eSoundType.FX);
        StartCoroutine(StartOpen());
    }

    /// <summary>
    /// Restarts the count after the store closed or was used. It matches OnEnable except that the
    /// first shake comes at 0.8 s. It also clears the face effects left from the earlier run.
    /// </summary>
    public void ResetCountDown()
    {
        if (GameSceneManager.Instance.gamePropertyStoreUI != null && GameSceneManager.Instance.gamePropertyStoreUI.gameObject.activeSelf)
            GameSceneManager.Instance.gamePropertyStoreUI.gameObject.SetActive(false);

        nsum = time;
        ms_countStart = System.DateTime.Now.Ticks;
        ms_timerDown = 10000000;
        setDelay = 15000000;
        flashDelay = 1000000;
        flashTime = 5000000;
        eshakeDelay = 8000000;
        eshakeTime = 2000000;
        eshankeSum = 100000;
        countDown.SetSprite('d' + nsum.ToString());

        UnitControlManager.Instance.CurrentCharacterFaceUIMissionFail(true);
        UnitControlManager.Instance.CharacterFaceUIHitBackShow(false);
        UnitControlManager.Instance.PilotFaceGlassInit();

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_ReviveOffer", eSoundType.FX);
        StartCoroutine(CountDown());

        m_isReady = false;
    }

    /// <summary>
    /// Pauses GameTimer 0.3 s after the popup appears. The countdown uses DateTime and is not
    /// affected by it.
    /// </summary>
    private IEnumerator StartOpen()
    {
        yield return new WaitForSeconds(0.3f);
        GameTimer.Pause = true;
    }

    /// <summary>
    /// Per-frame loop: the ticks since the last frame are subtracted from every running timer, and
    /// each timer fires and reloads on its own when it goes below zero. It ends by calling OnClose
    /// when the number reaches 0.
    /// </summary>
    private IEnumerator CountDown()
    {
        int step = 0;
        while (nsum > 0)
        {
            if (m_isReady)
            {
                nsum = time;
                yield return 0;
                continue;
            }

            ms_countDown = System.DateTime.Now.Ticks - ms_countStart;

            ms_timerDown -= ms_countDown;
            setDelay -= ms_countDown;
            flashDelay -= ms_countDown;
            eshakeDelay -= ms_countDown;

            // Every full second lowers the number. The sprite is redrawn only while the number is
            // above 0, so "d0" is never requested.
            if (ms_timerDown < 0)
            {
                ms_timerDown = 10000000;
                if(!m_pauseCount)
                    nsum--;
                if (nsum > 0)
                    countDown.SetSprite('d' + nsum.ToString());
            }

            // The glass step sequence is 0, 1, 2, 3, 4, then 4 repeated, since step stops growing
            // at 4. After the shown step becomes 1, 2, 3 and 4, the next waits are 0.5 s, 0.1 s,
            // 1.5 s and then 0.5 s.
            if (setDelay < 0)
            {
                UnitControlManager.Instance.ShowPilotFaceGlass(step);

                if (step < 4)
                    step++;

                if (step == 2)
                {
                    setDelay = 1000000;
                }
                else if(step == 3)
                {
                    setDelay = 15000000;
                }
                else
                {
                    setDelay = 5000000;
                }
            }

            // During a flash the mission-fail face is off on each frame until the 0.5 s runs out.
            // The flash then restarts after 1.5 s.
            if (flashDelay < 0 && flashTime > 0)
            {
                UnitControlManager.Instance.CurrentCharacterFaceUIMissionFail(false);
                flashTime -= ms_countDown;
            }

            if (flashTime < 0)
            {
                UnitControlManager.Instance.CurrentCharacterFaceUIMissionFail(true);
                flashDelay = 15000000;
                flashTime = 5000000;
            }

            if (eshakeDelay < 0 && eshakeTime > 0)
            {
                UnitControlManager.Instance.CharacterFaceUIHitBackShow(true);
                eshakeTime -= ms_countDown;
            }

            if (eshakeTime < 0)
            {
                UnitControlManager.Instance.CharacterFaceUIHitBackShow(false);
                // Each shake shortens the gap to the next one by 90 ms: 0.8 s, then 0.71 s, then
                // 0.62 s. Once eshankeSum passes 0.9 s the gap is negative and shakes follow one
                // another without pause.
                eshankeSum += 900000;
                eshakeDelay = 9000000 - eshankeSum;
                eshakeTime = 2000000;
            }        

            ms_countStart = System.DateTime.Now.Ticks;
            yield return 0;
        }

        // The number reached 0, so the offer ends as a game over.
        StopAllCoroutines();
        OnClose();
    }

    /// <summary>
    /// 부활 버튼 클릭
    /// </summary>
    public void OnRespawn()
    {
        // Ignores taps while a block box is up, such as during Open's 0.6 s lead-in.
        if (PopupManager.Instance != null && PopupManager.Instance.BlockBoxActiveState())
            return;

        // With no revive item and too few gems, the countdown stops and the store opens instead
        // of reviving.
        // m_isReady holds the count until ResetCountDown restarts it.
        if (DataManager.Instance.GetAccountData.itemData.respawnCount.Value == 0 && (int)DataManager.Instance.GetAccountData.jewel.Value < price)
        {
            StopAllCoroutines();
            m_isReady = true;
            GameSceneManager.Instance.gameSound.Stop("UI_ReviveOffer");
            GameSceneManager.Instance.OpenGamePropertyStoreUI(0);
            return;
        }

        uint itemRespawnCount = DataManager.Instance.GetAccountData.itemData.respawnCount.Value;

        // A revive item is used before any gems.
        if (itemRespawnCount > 0)
        {
            DataManager.Instance.GetAccountData.itemData.respawnCount.Value = itemRespawnCount - 1;
        }
        else
        {
            //우선 차감
            DataManager.Instance.GetAccountData.SaveJewel(-price);
            // Records the gem purchase, tagged with the current respawn count.
            UmengMgr.Buy("Respawn" + GameSceneManager.Instance.CurrentRespawnCount, 1, price);
        }

        // Saves the new item or gem balance before the revive continues.
        DataManager.Instance.SaveToPlayerPrefabs();

        GameSceneManager.Instance.dieBack.SetActive(false);
        UnitControlManager.Instance.ShopUIBtnEnable(true);

        GameSceneManager.Instance.gameSound.ResumeAll();
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
        GameSceneManager.Instance.gameSound.SetAudioVolume("BGM_InGame", 1f, eSoundType.BGM);
        GameSceneManager.Instance.gameSound.SetAudioVolume("BGM_Boss", 1f, eSoundType.BGM);
        GameSceneManager.Instance.gameSound.Stop("UI_ReviveOffer");
        PopupManager.Instance.ShowBlockBox(false);
        if (onRespawn != null)
            onRespawn();
    }

    /// <summary>
    /// 닫기 버튼 클릭
    /// </summary>
    public void OnClose()
    {
        // Does nothing while a block box is shown, so a countdown that ends then does not raise
        // onGameOver.
        if (PopupManager.Instance != null && PopupManager.Instance.BlockBoxActiveState())
            return;

        // Resumes game time that StartOpen paused, then leaves a block box up while onGameOver
        // takes over.
        GameTimer.Pause = false;
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
        GameSceneManager.Instance.dieBack.SetActive(false);
        UnitControlManager.Instance.ShopUIBtnEnable(true);
        UnitControlManager.Instance.CurrentCharacterFaceUIMissionFail(false);
        UnitControlManager.Instance.CharacterFaceUIHitBackShow(false);
        PopupManager.Instance.ShowBlockBox(true, PopupManager.POPUPTYPE.NONE);
        GameSceneManager.Instance.gameSound.Stop("UI_ReviveOffer");
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_MissionFail", eSoundType.FX);
        if (onGameOver != null)
            onGameOver();
    }
}
