/*
 * Shows the result popup at the end of a phase and drives its timed sequence from Update. Show
 * records the grade and updates the running combo, map alpha and scroll speed. It then calls Init
 * to reset the timers and fill the score-item pool, and starts the animators. From then on each
 * frame advances one clock. That clock counts up the kill number, releases score items, pays the
 * combo bonus in twelve shares, steps the shown combo toward its new value, fades out after 2
 * seconds and hides everything after 3.3 seconds. The combo value and the map alpha and speed
 * persist across phases; Init clears them only when called with true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 페이즈 결고 UI
/// </summary>
public class PhaseResultUI : MonoBehaviour
{
    #region Enum, Const

    /// <summary>
    /// Starting value for m_maxScoreItem. While that field is 0, MakeScoreItem and
    /// BonusScoreNumCount stop at their count checks, because 0 &gt;= 0. Show sets it to 12 after
    /// calling Init.
    /// </summary>
    private const int MaxScoreItem = 0;

    #endregion Enum, Const

    #region Parameters

    /// <summary>
    /// 페이즈 번호 오브젝트
    /// </summary>
    public Animator phaseNumObj;

    /// <summary>
    /// 페이즈 번호 텍스트
    /// </summary>
    public tk2dSprite phaseNumText01, phaseNumText10;

    /// <summary>
    /// 그레이드 오브젝트
    /// </summary>
    public Animator[] gradeTextObj;

    /// <summary>
    /// 타임 보너스 오브젝트
    /// </summary>
    public Animator timeBonusObj;

    /// <summary>
    /// X 오브젝트
    /// </summary>
    public Animator XObj;

    /// <summary>
    /// X 숫자 텍스트
    /// </summary>
    public tk2dSprite xNumText01, xNumText02;

    /// <summary>
    /// 킬 카운트 텍스트 오브젝트
    /// </summary>
    public Animator textAnimator;

    /// <summary>
    /// 킬 카운트 텍스트
    /// </summary>
    public tk2dTextMesh killCountText, defaultText, totalCountText;

    /// <summary>
    /// 현재 판정 그레이드
    /// </summary>
    private GlobalData.eStageClearGrade m_gradeText = GlobalData.eStageClearGrade.NONE;

    /// <summary>
    /// 페이드 타이머
    /// </summary>
    private float m_fadeTimer;

    /// <summary>
    /// 페이드 시간
    /// </summary>
    private float m_fadeTime;

    /// <summary>
    /// 페이드 아웃 시간
    /// </summary>
    private float m_fadeOutTime;

    /// <summary>
    /// 시퀀스 끝나는 시간
    /// </summary>
    private float m_fadeEndTime;

    /// <summary>
    /// 시작 파라매터
    /// </summary>
    private string startParameter = "Start";

    /// <summary>
    /// 끝 파라매터
    /// </summary>
    private string endParameter = "End";

    /// <summary>
    /// UI 시작을 했는지 체크
    /// </summary> 
    private bool m_isMoveStart = false;

    /// <summary>
    /// 죽인 몬스터 카운트 체크
    /// </summary>
    private bool m_isKillCount = false;

    /// <summary>
    /// 스코어 아이템 나옴 체크
    /// </summary>
    private bool m_isMakeScoreItem = false;

    /// <summary>
    /// 죽인 몬스터 숫자
    /// </summary>
    private int m_enemyCount = 0;

    /// <summary>
    /// 표시 할 리지드 수
    /// </summary>
    private int m_killCountDisplay = 0;

    /// <summary>
    /// 라지드 리시트 리스트
    /// </summary>
    private List<Projectile> m_scoreItemList = new List<Projectile>();

    /// <summary>
    /// 스코어 아이템 나와야 할 총 개수
    /// </summary>
    private int m_maxScoreItem = MaxScoreItem;

    /// <summary>
    /// 스코어 아이템 카운트
    /// </summary>
    private int m_scoreItemCount = 0;

    /// <summary>
    /// 아이템 생성 타이머
    /// </summary>
    private float m_timer = 0f;

    /// <summary>
    /// 아이템 생성 딜레이
    /// </summary>
    private float m_makeDelay = 0f;

    /// <summary>
    /// 보너스 점수 시작했는지 체크
    /// </summary>
    private bool m_isBonusScore = false;

    /// <summary>
    /// 보너스 계산에 쓰는 콤보 수
    /// </summary>
    private int ms_ScoreCount = 0;

    /// <summary>
    /// 페이즈 점수
    /// </summary>
    private int m_phaseScore = 0;

    /// <summary>
    /// 총 점수
    /// </summary>
    private int scoreTotal = 0;

    /// <summary>
    /// 보너스 추가 대기 타이머
    /// </summary>
    private float m_scoreStartTimer = 0f;

    /// <summary>
    /// 보너스 시작했는지 체크
    /// </summary>
    private bool m_isScoreStart = false;

    /// <summary>
    /// 보너스 표시 숫자
    /// </summary>
    private int m_bonusCountDisplay = 0;

    /// <summary>
    /// 보너스 표시 타임
    /// </summary>
    private long ms_ScoreTimer;

    /// <summary>
    /// 보너스 표시 시작 타임
    /// </summary>
    private long ms_ScoreStart;

    /// <summary>
    /// 보너스 체크 타임
    /// </summary>
    private long ms_ScoreCheck;

    /// <summary>
    /// 보너스 체크 시작 타임
    /// </summary>
    private long ms_ScoreCheckStart;

    /// <summary>
    /// 표시된 킬카운트 위치
    /// </summary>
    private Vector3 m_placeDisplay;

    /// <summary>
    /// 아이템 떨어지기 시작하는 위치
    /// </summary>
    private Vector3 m_fallDistance = new Vector3(240f, 490f, 60f);

    /// <summary>
    /// 위치 계산 기준 너비
    /// </summary>
    private float fMatriaWidth = 0.6f;

    /// <summary>
    /// 카메라 화면비
    /// </summary>
    private float AspectRatio;

    /// <summary>
    /// 표시 위치 오프셋
    /// </summary>
    private float m_displayOffset;

    /// <summary>
    /// 아이템 시작 위치 오프셋
    /// </summary>
    private float m_heightMin;

    /// <summary>
    /// 페이즈 번호
    /// </summary>
    private int m_totalNum;

    /// <summary>
    /// 콤보 카운트
    /// </summary>
    private int m_comboNumPre, m_comboNumRes;

    /// <summary>
    /// Seconds on the fade clock before ComboNumCount may run. Init resets it to 0.15.
    /// </summary>
    private float XTimer = 0.15f;

    /// <summary>
    /// Countdown between single combo steps in ComboNumCount. It starts at 0, so the first step
    /// happens on the first eligible frame.
    /// </summary>
    private float m_ComboTimer;

    /// <summary>
    /// Combo value after the latest grade. The on-screen number (m_comboNumPre) counts toward this
    /// value over several frames.
    /// </summary>
    public int CurrentComboNum
    {
        get { return m_comboNumRes; }
    }
    //---------------------------------------------
    private float m_mapAlpha;
    /// <summary>
    /// Lower and upper bounds for the map alpha that SetCurrentComboNum raises or lowers on each
    /// grade.
    /// </summary>
    public float minMapAlpha = 0f;
    public float maxMapAlpha = 0.9f;
    public float CurrentMapAlpha
    {
        get { return m_mapAlpha; }
    }

    /// <summary>
    /// Current scroll speed, kept within minMapScrolSpeed..maxMapScrolSpeed by SetCurrentComboNum.
    /// </summary>
    private int m_mapScrollSpeed = 100;
    public int minMapScrolSpeed = 100;
    public int maxMapScrolSpeed = 500;
    public int CurrentMapScrolSpeed
    {
        get { return m_mapScrollSpeed; }
    }

    /// <summary>
    /// Step sizes per grade: NICE and CLEAR use the Nice values (added or subtracted), EXCELLENT
    /// adds the Excellent values, and MISS drops both back to their minimums.
    /// </summary>
    public float alphaNice = 0.1f;
    public float alphaExcellent = 0.2f;
    public int speedNice = 110;
    public int speedExcellent = 200;

    #endregion Parameters

    #region Unity Funtion

    /// <summary>
    /// Resets every per-phase state and hides all child objects. Show calls it before activating,
    /// so any value Show sets afterwards (m_maxScoreItem, m_makeDelay, ms_ScoreCount) must stay
    /// after that call or it would be wiped. With init true it also clears the combo, alpha and
    /// speed that otherwise carry over between phases.
    /// </summary>
    public void Init(bool init = false)
    {
        //=========================================
        // 페이즈 이미지 설정
        m_totalNum = StageManager.Instance.CurrentGroup.CurrentIndex + 1;

        if (phaseNumObj != null)
            phaseNumObj.gameObject.SetActive(false);
        if (phaseNumText01 != null)
            phaseNumText01.gameObject.SetActive(false);
        if (phaseNumText10 != null)
            phaseNumText10.gameObject.SetActive(false);
        //=========================================
        //=========================================
        // 킬 수
        if (gradeTextObj != null)
        {
            for (int i = 0; i < gradeTextObj.Length; i++)
            {
                if (gradeTextObj[i] == null)
                    continue;

                gradeTextObj[i].gameObject.SetActive(false);
            }
        }

        if (timeBonusObj != null)
            timeBonusObj.gameObject.SetActive(false);
        if (XObj != null)
            XObj.gameObject.SetActive(false);
        if (xNumText01 != null)
            xNumText01.gameObject.SetActive(false);
        if (xNumText02 != null)
            xNumText02.gameObject.SetActive(false);
        if (textAnimator != null)
            textAnimator.gameObject.SetActive(false);
        //=========================================
        // 타이머 초기화
        m_gradeText = GlobalData.eStageClearGrade.NONE;
        // The fade clock counts up from 0. Items start after m_fadeTime (1.1 s) has counted down,
        // fade-out starts at 2 s, and the end comes at 3.3 s.
        m_fadeTimer = 0f;
        m_fadeTime = 1.1f;
        m_fadeOutTime = 2f;
        m_fadeEndTime = 3.3f;

        startParameter = "Start";
        endParameter = "End";

        m_isMoveStart = false;
        m_isKillCount = false;
        m_isMakeScoreItem = false;

        m_enemyCount = 0;
        m_killCountDisplay = 0;

        //=========================================
        // 떨어지는 속도 설정
        AspectRatio = UnitControlManager.Instance.gameCamera.camera.aspect;
        // Places this popup m_displayOffset below the game board and puts the item start height a
        // further m_heightMin below that. For example, a board at y = 500 with a 0.5625 aspect
        // gives a popup at y = 275 and items at y = 171.875.
        if (UnitControlManager.Instance.gameBoard != null)
        {
            m_placeDisplay = this.gameObject.transform.position;

            // Offsets scale with the camera aspect. With aspect 0.5625: m_displayOffset = 240 * 0.5625 /
            // 0.6 = 225 and m_heightMin = 110 * 0.5625 / 0.6 = 103.125.
            m_displayOffset = 240 * AspectRatio / fMatriaWidth;
            m_heightMin = 110 * AspectRatio / fMatriaWidth;

            m_placeDisplay.y = UnitControlManager.Instance.gameBoard.transform.position.y - m_displayOffset;
            m_fallDistance.y = m_placeDisplay.y - m_heightMin;

            this.gameObject.transform.position = m_placeDisplay;
        }
        //=========================================
        // Projectile 갯수만큼 만들기
        this.gameObject.SetActive(false);
        if (m_scoreItemList == null)
        {
            m_scoreItemList = new List<Projectile>();
        }

        // The pool is filled only while empty, so repeated Init calls reuse the same projectiles.
        // Creation failures are skipped, so the list can hold fewer than 12.
        if (m_scoreItemList.Count <= 0)
        {
            m_scoreItemList.Clear();
            Projectile.InitData data = new Projectile.InitData();
            data.prefabName = "FX_ScoreItem";
            data.moveSpeed = 0;
            data.owner = null;
            data.targetObj = null;
            for (int i = 0; i < 12; i++)
            {
                Projectile scoreItem = UnitManager.Instance.CreateProjectile(data);
                if (scoreItem != null)
                {
                    // Each pooled item waits hidden at the start position until MakeScoreItem
                    // turns it on and sets its "Move" flag.
                    scoreItem.gameObject.transform.position = m_fallDistance;
                    scoreItem.gameObject.SetActive(false);
                    m_scoreItemList.Add(scoreItem);
                }
            }
        }

        m_maxScoreItem = 0;
        m_scoreItemCount = 0;
        m_timer = 0;
        m_makeDelay = 0;

        m_isBonusScore = false;
        ms_ScoreCount = 0;
        scoreTotal = 0;
        m_scoreStartTimer = 0;
        m_isScoreStart = false;
        m_bonusCountDisplay = 0;
        // Base score that the combo bonus multiplies; it is read from the current stage node on
        // each Init.
        m_phaseScore = StageManager.Instance.CurrentGroup.CurrentNode.PhaseScore;
        // Tick intervals of DateTime (100 ns each): 300000 ticks is 30 ms per kill-count step and
        // 600000 ticks is 60 ms per bonus share.
        ms_ScoreTimer = 300000;
        ms_ScoreStart = DateTime.Now.Ticks;
        ms_ScoreCheck = 600000;
        ms_ScoreCheckStart = DateTime.Now.Ticks;

        XTimer = 0.15f;
        m_ComboTimer = 0;

        if (init)
        {
            m_comboNumPre = 0;
            m_comboNumRes = 0;

            m_mapAlpha = minMapAlpha;
            m_mapScrollSpeed = minMapScrolSpeed;
        }
    }

    /// <summary>
    /// Applies one phase grade to the running combo and the map alpha and speed, then notifies
    /// listeners. For example, with combo 7: CLEAR gives 3 (integer halving), NICE gives 8,
    /// EXCELLENT gives 10 and MISS gives 0. m_comboNumPre keeps the old value so the display can
    /// count from it.
    /// </summary>
    private void SetCurrentComboNum(GlobalData.eStageClearGrade grade)
    {
        m_comboNumPre = m_comboNumRes;
        switch (grade)
        {
            case GlobalData.eStageClearGrade.MISS:
                m_comboNumRes = 0;

                m_mapAlpha = minMapAlpha;
                m_mapScrollSpeed = minMapScrolSpeed;
                break;
            case GlobalData.eStageClearGrade.CLEAR:
                m_comboNumRes /= 2;
                if (m_comboNumRes < 0)
                    m_comboNumRes = 0;

                m_mapAlpha -= alphaNice;
                if (m_mapAlpha < minMapAlpha)
                    m_mapAlpha = minMapAlpha;

                // Speed moves down for CLEAR and is clamped at the minimum. With defaults, 150 -
                // 110 = 40 becomes 100.
                m_mapScrollSpeed -= speedNice;
                if (m_mapScrollSpeed < minMapScrolSpeed)
                    m_mapScrollSpeed = minMapScrolSpeed;
                break;
            case GlobalData.eStageClearGrade.NICE:
                m_comboNumRes += 1;

                m_mapAlpha += alphaNice;
                if (m_mapAlpha > maxMapAlpha)
                    m_mapAlpha = maxMapAlpha;

                // With defaults, 450 + 110 = 560 is clamped to 500.
                m_mapScrollSpeed += speedNice;
                if (m_mapScrollSpeed > maxMapScrolSpeed)
                    m_mapScrollSpeed = maxMapScrolSpeed;
                break;
            case GlobalData.eStageClearGrade.EXCELLENT:
                m_comboNumRes += 3;

                m_mapAlpha += alphaExcellent;
                if (m_mapAlpha > maxMapAlpha)
                    m_mapAlpha = maxMapAlpha;

                m_mapScrollSpeed += speedExcellent;
                if (m_mapScrollSpeed > maxMapScrolSpeed)
                    m_mapScrollSpeed = maxMapScrolSpeed;
                break;
        }

        // Fires after both combo fields, alpha and speed are updated, so a handler reads the new
        // values through the public properties.
        if (onComboChange != null)
            onComboChange();
    }

    /// <summary>
    /// 몬스터 숫자 카운트
    /// </summary>
    private void CountKillNum()
    {
        //=========================================
        // 세팅했는지 체크
        if (!m_isKillCount)
            return;

        // Counting waits half a second on the fade clock. The tick reference was set in Init, so
        // the first pass subtracts about 0.5 s and the first increment happens at once.
        if (m_fadeTimer < 0.5f)
            return;
        //=========================================

        //=========================================
        // 표시 숫자가 죽인 숫자보다 많으면
        if (m_killCountDisplay >= m_enemyCount)
        {
            // Once the shown count reaches the target, both counts are cleared and counting stops
            // until the next Show.
            m_killCountDisplay = 0;
            m_enemyCount = 0;
            m_isKillCount = false;
            return;
        }
        //=========================================

        //=========================================
        // 숫자 증가 값을 뺀 후
        ms_ScoreTimer -= System.DateTime.Now.Ticks - ms_ScoreStart;
        // The elapsed ticks since the last frame were subtracted above; resetting the reference
        // makes the next frame measure only its own time. The step is wall-clock based, so it does
        // not follow GameTimer scaling.
        ms_ScoreStart = System.DateTime.Now.Ticks;
        //=========================================
        // 0이하가되면 숫자 증가;
        if (ms_ScoreTimer < 0)
        {
            ms_ScoreTimer = 300000;
            m_killCountDisplay++;
            killCountText.text = m_killCountDisplay.ToString();
        }
        //=========================================
    }

    /// <summary>
    /// 스코어 아이템 생성
    /// </summary>
    private void MakeScoreItem()
    {
        //=========================================
        // 생성했는지 체크
        if (!m_isMakeScoreItem)
            return;

        // 리스트 만들어 졌는지 체크
        if (m_scoreItemList == null)
            return;

        // 리스트 갯수가 0보다 큰지 체크
        if (m_scoreItemList.Count <= 0)
            return;

        // 텍스트 이펙트 끝나는 시간을 지났는지 체크
        if (m_fadeTime > 0)
            return;
        //=========================================

        //=========================================
        // 만들 갯수 보다 대간 만들었나 체크
        if (m_scoreItemCount >= m_maxScoreItem)
        {
            // All items are out. Stopping here also stops the per-frame re-arming below, so the
            // 0.3 s wait in BonusScoreAdd can finally run out.
            m_isMakeScoreItem = false;
            return;
        }
        //=========================================

        //=========================================
        // 증가 타이머 추가
        m_timer += GameTimer.smoothDeltaTime;
        //=========================================
        // 시간단위로 나옴
        if (m_timer >= m_makeDelay && m_scoreItemList[m_scoreItemCount] != null)
        {
            // Items are released in pool order, one each m_makeDelay (0.05 s in Show). The index
            // advances only on release, so twelve items take at least about 0.55 s after the
            // first.
            m_scoreItemList[m_scoreItemCount].gameObject.SetActive(true);
            m_scoreItemList[m_scoreItemCount].unitObject.SetBool("Move", true);
            m_scoreItemCount++;
            m_timer = 0;
        }
        //=========================================

        //=========================================
        // 보너스 점수 추가 대기 시작
        m_isBonusScore = true;
        // This re-arms on every frame while items are still being released. The bonus count
        // therefore begins about 0.3 s after the last item comes out.
        m_scoreStartTimer = 0.3f;
        //=========================================
    }
    /// <summary>
    /// 접수 더하기
    /// </summary>
    private void BonusScoreAdd()
    {
        if (!m_isBonusScore)
            return;

        // This runs after MakeScoreItem in the same Update, so the 0.3 s can expire only on frames
        // where no re-arm happened.
        m_scoreStartTimer -= GameTimer.smoothDeltaTime;
        if (m_scoreStartTimer <= 0)
        {
            m_isScoreStart = true;
            m_isBonusScore = false;
            return;
        }
    }

    /// <summary>
    /// 보너스 점수 표옥
    /// </summary>
    private void BonusScoreNumCount()
    {
        //=========================================
        // 세팅했는지 체크
        if (!m_isScoreStart)
            return;
        //=========================================

        //=========================================
        // 표시 횟수가 최대 개수 이상이면
        if (m_bonusCountDisplay >= m_maxScoreItem)
        {
            // With m_maxScoreItem at 0 this check returns before the divisions below, so they
            // never divide by zero.
            m_isScoreStart = false;
            return;
        }
        //=========================================

        //=========================================
        // 숫자 증가 값을 뺀 후
        ms_ScoreCheck -= System.DateTime.Now.Ticks - ms_ScoreCheckStart;
        ms_ScoreCheckStart = System.DateTime.Now.Ticks;
        //=========================================
        // 0이하가되면 숫자 증가;
        if (ms_ScoreCheck < 0)
        {
            // Each tick hands one share of phaseScore × combo to SetScore; the last share also
            // carries the remainder. For example, phase score 100 and combo 5 give 500/12 = 41 for
            // shares 1–11 and 41 + 500 % 12 = 49 for the twelfth, which sums to 500.
            ms_ScoreCheck = 600000;
            if (m_bonusCountDisplay < m_maxScoreItem - 1)
            {
                scoreTotal = m_phaseScore * ms_ScoreCount / m_maxScoreItem;

            }
            else
                scoreTotal = m_phaseScore * ms_ScoreCount / m_maxScoreItem + m_phaseScore * ms_ScoreCount % m_maxScoreItem;

            UnitControlManager.Instance.SetScore(scoreTotal);
            m_bonusCountDisplay++;
        }
        //=========================================
    }

    /// <summary>
    /// 페이즈가 끝나면 그대로 나타났다가 서서히 사라짐
    /// </summary>
    private void FadeOut()
    {
        //=========================================
        // 페이즈 이미지
        if (phaseNumObj.gameObject.activeSelf)
        {
            // Runs on every frame after the fade-out time. Setting the same animator bools again
            // keeps the End state held until End hides the object.
            phaseNumObj.SetBool(startParameter, false);
            phaseNumObj.SetBool(endParameter, true);
        }
        //=========================================
        if (textAnimator.gameObject.activeSelf)
        {
            textAnimator.SetBool(startParameter, false);
            textAnimator.SetBool(endParameter, true);
        }
        //=========================================
        // 그레이드 폰트
        switch (m_gradeText)
        {
            // The gradeTextObj slots are fixed: 0 EXCELLENT, 1 NICE, 2 CLEAR, 3 MISS, matching the
            // order Show uses.
            case GlobalData.eStageClearGrade.EXCELLENT:
                gradeTextObj[0].SetBool(startParameter, false);
                gradeTextObj[0].SetBool(endParameter, true);
                break;
            case GlobalData.eStageClearGrade.NICE:
                gradeTextObj[1].SetBool(startParameter, false);
                gradeTextObj[1].SetBool(endParameter, true);
                break;
            case GlobalData.eStageClearGrade.CLEAR:
                gradeTextObj[2].SetBool(startParameter, false);
                gradeTextObj[2].SetBool(endParameter, true);
                break;
            case GlobalData.eStageClearGrade.MISS:
                gradeTextObj[3].SetBool(startParameter, false);
                gradeTextObj[3].SetBool(endParameter, true);
                break;
        }
        //=========================================
        // 타임 보너스
        timeBonusObj.SetBool(startParameter, false);
        timeBonusObj.SetBool(endParameter, true);
        //=========================================
        // x텍스트 그광 점수
        XObj.SetBool(startParameter, false);
        XObj.SetBool(endParameter, true);
        //=========================================
    }

    /// <summary>
    /// 페이즈 끝
    /// </summary>
    private void End()
    {
        // Clears the phase-clear state that Show sets on NICE or EXCELLENT.
        if (UnitControlManager.Instance.MainCharacter != null)
            UnitControlManager.Instance.MainCharacter.SetPhaseClear(false);
        if (UnitControlManager.Instance.SubCharacter != null)
            UnitControlManager.Instance.SubCharacter.SetPhaseClear(false);

        //=========================================
        // Projectile 다 비우기
        for (int i = 0; i < m_scoreItemList.Count; i++)
        {
            if (m_scoreItemList[i] == null)
                continue;

            // Hides every pooled item but keeps it in the list for the next phase's Init to reuse.
            m_scoreItemList[i].gameObject.SetActive(false);
        }
        //=========================================

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the phase number as up to two digit sprites named 'n' plus the digit. For phase 12
    /// these are "n2" and "n1". For phase 7 only the ones sprite is shown, because the tens digit
    /// is 0.
    /// </summary>
    private void SetPhaseNum()
    {
        if (phaseNumObj == null)
            return;

        phaseNumObj.gameObject.SetActive(true);

        int d1 = m_totalNum % 10;
        int d10 = m_totalNum / 10;

        if (phaseNumText01 != null)
        {
            phaseNumText01.gameObject.SetActive(true);
            phaseNumText01.SetSprite('n' + d1.ToString());
        }

        if (phaseNumText10 != null && d10 > 0)
        {
            phaseNumText10.gameObject.SetActive(true);
            phaseNumText10.SetSprite('n' + d10.ToString());
        }

        phaseNumObj.SetBool(startParameter, true);

    }

    /// <summary>
    /// Draws m_comboNumPre, the value being counted, not the final combo. The X mark moves to x =
    /// -30 for two digits and to x = -20 for one, so the number stays beside it. For example, combo
    /// 14 shows "n1" then "n4".
    /// </summary>
    private void SetComboNum()
    {
        int comboNum = m_comboNumPre;

        int d1 = comboNum % 10;
        int d10 = comboNum / 10;

        Vector3 vec = XObj.transform.localPosition;
        if (d10 > 0)
        {
            if (xNumText01 != null)
            {
                xNumText01.gameObject.SetActive(true);
                xNumText01.SetSprite('n' + d10.ToString());
            }
            if (xNumText02 != null)
            {
                xNumText02.gameObject.SetActive(true);
                xNumText02.SetSprite('n' + d1.ToString());
                vec.x = -30;
                XObj.transform.localPosition = vec;
            }
        }
        else
        {
            if (xNumText01 != null)
            {
                xNumText01.gameObject.SetActive(true);
                xNumText02.gameObject.SetActive(false);
                xNumText01.SetSprite('n' + d1.ToString());
                vec.x = -20;
                XObj.transform.localPosition = vec;
            }
        }
    }

    /// <summary>
    /// Moves the shown combo one step toward m_comboNumRes every 0.15 s. For example, going from 2
    /// to 5 redraws at 3, 4 and 5. The "Effect" trigger fires only on upward steps.
    /// </summary>
    private void ComboNumCount()
    {
        if (m_comboNumPre == m_comboNumRes)
            return;

        if (m_comboNumPre > m_comboNumRes)
        {
            m_ComboTimer -= GameTimer.smoothDeltaTime;
            if (m_ComboTimer <= 0)
            {
                m_ComboTimer = 0.15f;
                m_comboNumPre--;

                SetComboNum();
            }
        }
        else if (m_comboNumPre < m_comboNumRes)
        {
            m_ComboTimer -= GameTimer.smoothDeltaTime;
            if (m_ComboTimer <= 0)
            {
                m_ComboTimer = 0.15f;
                m_comboNumPre++;

                SetComboNum();
                XObj.SetTrigger("Effect");
            }
        }
    }

    /// <summary>
    /// Raised by SetCurrentComboNum after each grade, including the reset on MISS.
    /// </summary>
    public System.Action onComboChange;

    #endregion Unity Funtion

    #region Function

    /// <summary>
    /// UI 시작
    /// </summary>
    /// <param name="grade"></param>
    /// <param name="killCount"></param>
    /// <param name="totalCount"></param>
    /// <param name="showFont"></param>
    public void Show(GlobalData.eStageClearGrade grade, int killCount, int totalCount, bool showFont = true)
    {
        // NONE grades and a missing grade array leave the popup untouched and the combo unchanged.
        if (gradeTextObj == null)
            return;

        if (grade == GlobalData.eStageClearGrade.NONE)
            return;

        SetCurrentComboNum(grade);

        // A kill count above the total is clamped to it. On MISS it goes one lower, so a missed
        // phase never shows all enemies killed. For example, 25 kills of 20 on MISS shows 19.
        if (killCount > totalCount)
        {
            killCount = totalCount;

            if (grade == GlobalData.eStageClearGrade.MISS)
                killCount = totalCount - 1;
        }

        // The clamped kill count is added to the run's total before Init resets this popup's own
        // counters.
        DataManager.Instance.GetInGameData.killEnemyCount += killCount;
        Init();
        this.gameObject.SetActive(true);
        m_isMoveStart = true;

        SetPhaseNum();

        m_gradeText = grade;
        // With showFont false the kill-count text stays hidden and CountKillNum never runs for
        // this phase.
        textAnimator.gameObject.SetActive(showFont);
        m_isKillCount = showFont;
        if (m_isKillCount)
        {
            m_enemyCount = killCount;
            killCountText.text = m_killCountDisplay.ToString();
            totalCountText.text = totalCount.ToString();
            textAnimator.SetBool(startParameter, true);
        }

        // Set after Init on purpose, since Init zeroes both. Twelve matches the pool size that
        // Init creates.
        m_maxScoreItem = 12;
        m_makeDelay = 0.05f;

        // Takes the combo after this grade was applied, so the bonus already includes it. On MISS
        // it is 0.
        ms_ScoreCount = m_comboNumRes;

        ms_ScoreCheck = 600000;
        m_isMakeScoreItem = true;
        switch (m_gradeText)
        {
            case GlobalData.eStageClearGrade.EXCELLENT:
                gradeTextObj[0].gameObject.SetActive(true);
                gradeTextObj[0].SetBool(startParameter, true);
                GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Grade_Excellent", eSoundType.FX);
                break;
            case GlobalData.eStageClearGrade.NICE:
                gradeTextObj[1].gameObject.SetActive(true);
                gradeTextObj[1].SetBool(startParameter, true);
                GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Grade_Nice", eSoundType.FX);
                break;
            case GlobalData.eStageClearGrade.CLEAR:
                gradeTextObj[2].gameObject.SetActive(true);
                gradeTextObj[2].SetBool(startParameter, true);
                break;
            case GlobalData.eStageClearGrade.MISS:
                gradeTextObj[3].gameObject.SetActive(true);
                gradeTextObj[3].SetBool(startParameter, true);
                // MISS releases no items; the bonus chain is never armed, so no bonus score is
                // paid.
                m_isMakeScoreItem = false;
                break;
        }

        timeBonusObj.gameObject.SetActive(true);
        timeBonusObj.SetBool(startParameter, true);

        XObj.gameObject.SetActive(true);
        // The X number is drawn at the pre-grade combo first; ComboNumCount then counts it to the
        // new value.
        SetComboNum();
        XObj.SetBool(startParameter, true);

        DataManager.Instance.GetInGameData.SetStageClearGradeCount(grade);

        if (grade == GlobalData.eStageClearGrade.NICE || grade == GlobalData.eStageClearGrade.EXCELLENT)
        {
            if (UnitControlManager.Instance.MainCharacter != null)
                UnitControlManager.Instance.MainCharacter.SetPhaseClear(true);
            if (UnitControlManager.Instance.SubCharacter != null)
                UnitControlManager.Instance.SubCharacter.SetPhaseClear(true);
        }
    }
    #endregion Function
    #region Timer

    /// <summary>
    /// Nothing runs until Show sets m_isMoveStart. End deactivates the object, which stops these
    /// calls until the next Show.
    /// </summary>
    private void Update()
    {
        if (!m_isMoveStart)
            return;

        m_fadeTimer += GameTimer.smoothDeltaTime;
        // Counts down from 1.1 s; MakeScoreItem waits until it is 0 or less, which lets the grade
        // text animate first.
        m_fadeTime -= GameTimer.smoothDeltaTime;

        CountKillNum();
        MakeScoreItem();
        BonusScoreAdd();
        BonusScoreNumCount();
        // Combo counting waits 0.15 s into the sequence.
        if (m_fadeTimer >= XTimer)
            ComboNumCount();
        //=========================================
        // 2초 뒤에 페이드 아웃 시작
        if (m_fadeTimer > m_fadeOutTime)
        {
            FadeOut();
        }
        //=========================================
        // 3.3초 뒤에 페이즈 끝
        if (m_fadeTimer > m_fadeEndTime)
        {
            // Both the fade-out and End blocks run on every frame past 3.3 s until End hides the
            // object.
            End();
        }
        //=========================================
    }

    #endregion Timer
}
