/*
 * Drives the end-of-stage result screen for both normal stages and boss raids. OnEnable resets
 * every panel and plays the result music. It then sets the title and the next-stage and retry
 * buttons from the in-game and account data held by DataManager, and starts either ShowAni or
 * ShowAni_BossRaid. Those coroutines add the score bonuses, save the result, count score, jewels
 * and experience up, reveal the hit counters one by one and start StarAni, which calls
 * GainMaterial to grant stage materials per star. While a coroutine runs, isUIInputBlock makes the
 * button handlers return at once; the boss-raid path ends in SetGradeData, which ranks the stored
 * raid points and may open the reward popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Scene references in the public fields are serialized Unity fields assigned on the component; the
/// private fields below carry state from OnEnable to the coroutines and button handlers.
/// </summary>
public class ResultUI : MonoBehaviour
{
    public GameObject VIP;
    public GameObject topUI;
    public GameObject bottomUI;
    public GameObject centerUI;
    public GameObject nextStageBtn;
    public GameObject disableNextStage;
    public GameObject retryBtn;
    public GameObject disableRetry;
    public GameObject pilotFace;
    public GameObject newImg;
    public GameObject levelUpImg;
    /// <summary>
    /// Star objects revealed in order by StarAni; its length also caps the star count StarAni
    /// accepts.
    /// </summary>
    public GameObject[] star;
    public GameObject resultMissionFail;
    /// <summary>
    /// Segments of the experience gauge; the count-up loop lights the first ones in proportion to
    /// the fill ratio, so the array length sets the gauge resolution.
    /// </summary>
    public GameObject[] exp;
    /// <summary>
    /// Material reward panels indexed 0 and 1 by GainMaterialCor, in step with materialItem and
    /// materialText.
    /// </summary>
    public GameObject[] reward;
    public GameObject highScoreImg;
    public GameObject bossRaidTotalHighScoreImg;
    public GameObject stageStepImg;
    public GameObject[] materialObj;

    public tk2dTextMesh titleText;
    public tk2dTextMesh scoreText;
    public tk2dTextMesh coinText;
    public tk2dTextMesh highScore;
    public tk2dTextMesh bonusText;
    public tk2dTextMesh killCount;
    public tk2dTextMesh excellentCount;
    public tk2dTextMesh niceCount;
    public tk2dTextMesh clearCount;
    public tk2dTextMesh missCount;
    public tk2dTextMesh perpectText;
    public tk2dTextMesh gainMaterialText;
    public tk2dTextMesh[] levelText;
    public tk2dTextMesh[] materialText;
    public tk2dUIProgressBar expProgress;
    public NumUI stageNum;
    public Animator animator;
    public PropertyStore gamePropertyStoreUI;
    public tk2dSprite[] materialItem;

    /// <summary>
    /// Called when leaving through Exit, or through NextStage when the next stage is a cash stage
    /// not yet bought; when null nothing is called.
    /// </summary>
    public Action onExit;

    /// <summary>
    /// True while a result coroutine is animating; the button handlers check it and ignore the
    /// click.
    /// </summary>
    bool isUIInputBlock;
    /// <summary>
    /// Stage index captured in OnEnable so Retry and NextStage work from the stage just played,
    /// even if stageSelectIndex changes in the meantime.
    /// </summary>
    int stageIndex;
    bool isBossRaid;
    int bossRaidIndex;

    void OnEnable()
    {
        // Stays hidden unless ShowAni finds jewel doubling active.
        VIP.SetActive(false);

        //RESET VALUES
        GameSceneManager.Instance.phaseResultUI.gameObject.SetActive(false);
        // Read first because StarCntResult, called further down, chooses its score table by this
        // flag.
        isBossRaid = DataManager.Instance.GetInGameData.isBossRaid;
        bossRaidIndex = DataManager.Instance.GetInGameData.bossRaidIndex;

        for (int i = 0; i < reward.Length; i++)
            reward[i].SetActive(false);

        // The boss UI is hidden only when a unit control manager exists in the scene.
        if (UnitControlManager.Instance != null)
            UnitControlManager.Instance.bossUI.gameObject.SetActive(false);

        GameSceneManager.Instance.gameSound.Stop("BGM_InGame");
		GameSceneManager.Instance.gameSound.Stop("BGM_Boss");
        GameSceneManager.Instance.gameSound.PlayAudio("BGM_Result", true, eSoundType.BGM);
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_Action", eSoundType.FX);


        pilotFace.SetActive(false);
        bottomUI.SetActive(true);
        topUI.SetActive(false);
        centerUI.SetActive(false);
        animator.SetTrigger("ResultAni");

        levelUpImg.SetActive(false);
        for (int i = 0; i < star.Length; i++)
            star[i].SetActive(false);
        resultMissionFail.SetActive(false);

        scoreText.text = "0";
        coinText.text = "0";
        // GetMaxExp(level) is treated as the cumulative experience at which that level ends, so
        // the gauge shows progress between the previous level's threshold and this one. With
        // thresholds 100 and 250 and preExp 175 at level 3, the ratio is (175 - 100) / 150 = 0.5;
        // at level 1 the lower bound is 0.
        int maxExp = DataManager.Instance.GetMaxExp((int)DataManager.Instance.GetAccountData.level.Value);
        int tempMaxExp = 0;
        if (DataManager.Instance.GetAccountData.level.Value > 1)
            tempMaxExp = DataManager.Instance.GetMaxExp((int)DataManager.Instance.GetAccountData.level.Value - 1);

        float expRatio = (float)(DataManager.Instance.GetInGameData.preExp - tempMaxExp) / (float)(maxExp - tempMaxExp);
        expProgress.Value = expRatio;

        for (int i = 0; i < levelText.Length; i++)
            levelText[i].text = DataManager.Instance.GetAccountData.level.Value.ToString();

        // Shown as a percentage because ShowAni adds gainScore × level × 0.01 (times ScoreRate) as
        // a bonus, so level 7 reads 7%.
        bonusText.text = DataManager.Instance.GetAccountData.level.Value.ToString() + "%";

        // && binds tighter than ||, so the next-stage button is disabled either when the run was
        // not cleared and clearStageIndex is below the selected index, or when the index has
        // reached the table's Count. Since the table is indexed elsewhere with stageSelectIndex -
        // 1, an index equal to Count is the last stage and has no successor.
        if (!GameSceneManager.Instance.isClear && DataManager.Instance.GetAccountData.clearStageIndex.Value < DataManager.Instance.GetInGameData.stageSelectIndex ||
            DataManager.Instance.dataTable.st_stage_info.Count <= DataManager.Instance.GetInGameData.stageSelectIndex)
        {
            nextStageBtn.SetActive(false);
            disableNextStage.SetActive(true);
            titleText.text = DataManager.Instance.GetString("ST_RESULT_POPUP_000002");
        }
        else
        {
            // StarCntResult runs only in this branch, so rankStarCount is left untouched when the
            // next stage is unavailable.
            titleText.text = DataManager.Instance.GetString("ST_RESULT_POPUP_000001");
            StarCntResult();
            nextStageBtn.SetActive(true);
            disableNextStage.SetActive(false);
        }

        int currentStageIndex = DataManager.Instance.GetInGameData.stageSelectIndex;
        int currentScore = DataManager.Instance.GetAccountData.GetStageHighScore(DataManager.Instance.GetInGameData.stageSelectIndex);
        // Boss raids show the raid index and the stored raid total high score instead of the
        // stage's values.
        if(isBossRaid)
        {
            currentStageIndex = bossRaidIndex;
            currentScore = (int)DataManager.Instance.GetAccountData.bossRaidData.highScore.Value;
        }

        stageNum.SetValue(currentStageIndex);
        highScore.text = currentScore.ToString();

        newImg.gameObject.SetActive(false);
        killCount.gameObject.SetActive(false);
        excellentCount.gameObject.SetActive(false);
        niceCount.gameObject.SetActive(false);
        clearCount.gameObject.SetActive(false);
        missCount.gameObject.SetActive(false);
        perpectText.gameObject.SetActive(false);
        highScoreImg.SetActive(false);
        bossRaidTotalHighScoreImg.SetActive(false);
        stageStepImg.SetActive(false);
        for (int i = 0; i < exp.Length; i++)
            exp[i].SetActive(false);

        // Reset on every enable so a blocked state left from an earlier showing cannot carry over
        // to this one.
        isUIInputBlock = false;
        stageIndex = DataManager.Instance.GetInGameData.stageSelectIndex;
        retryBtn.SetActive(true);
        disableRetry.SetActive(false);

        gainMaterialText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000010");

        // The high score label sits at y 106 for stages and 60 for boss raids, where the material
        // row is hidden.
        Vector3 vec = highScore.transform.localPosition;
        if (!isBossRaid)
        {
            vec.y = 106.0f;
            highScore.transform.localPosition = vec;
			gainMaterialText.gameObject.SetActive(true);
            for (int i = 0; i < materialObj.Length; i++)
                materialObj[i].SetActive(true);
            highScoreImg.SetActive(true);
            stageStepImg.SetActive(true);
            StartCoroutine(ShowAni());
        }
        else
        {
            vec.y = 60.0f;
            highScore.transform.localPosition = vec;
			gainMaterialText.gameObject.SetActive(false);
            for (int i = 0; i < materialObj.Length; i++)
                materialObj[i].SetActive(false);

            nextStageBtn.SetActive(false);
            disableNextStage.SetActive(true);
            bossRaidTotalHighScoreImg.SetActive(true);

            // Retry gives way to its disabled image once the raid attempt count has reached the
            // constant BossRaidCount.
            if (DataManager.Instance.GetAccountData.bossRaidData.bossRaidCount.Value >= DataManager.Instance.GetConstantValue().BossRaidCount)
            {
                retryBtn.SetActive(false);
                disableRetry.SetActive(true);
            }

            StartCoroutine(ShowAni_BossRaid());
        }
    }

    /// <summary>
    /// Ranks the raid points that ShowAni_BossRaid stored into a grade and saves it. With S, A, B
    /// and C thresholds of 1000, 700, 400 and 100, 500 points fail S, fail A (not at least 700),
    /// and match B at i = 2 (below 700, at least 400). Points below C's threshold keep NONE.
    /// Returns without saving when the raid table has no entry for the index.
    /// </summary>
    void SetGradeData()
    {
        DataManager dataMgr = DataManager.Instance;
        GlobalData.eBossRaidGrade myGrade = GlobalData.eBossRaidGrade.NONE;
        int myPoint = (int)dataMgr.GetAccountData.bossRaidData.myPoint.Value;

        DataTable.ST_BOSSRAID_INFO currentBossInfo = dataMgr.GetBossRaidInfoTable(dataMgr.GetInGameData.bossRaidIndex);
        if (currentBossInfo == null)
            return;

        BossRewardInfo currentGradeInfo = null;
        // Ordered from S down to C; the range test below assumes each threshold is lower than the
        // one before it.
        int[] gradePoints = new int[] { currentBossInfo.GradeS.GradePoint, 
                             currentBossInfo.GradeA.GradePoint, 
                             currentBossInfo.GradeB.GradePoint, 
                             currentBossInfo.GradeC.GradePoint};

        for (int i = 0; i < gradePoints.Length; i++)
        {
            if (i >= 4)
                continue;

            if (i == 0) currentGradeInfo = currentBossInfo.GradeS;
            else if (i == 1) currentGradeInfo = currentBossInfo.GradeA;
            else if (i == 2) currentGradeInfo = currentBossInfo.GradeB;
            else if (i == 3) currentGradeInfo = currentBossInfo.GradeC;

            if (currentGradeInfo == null)
                continue;

            if (i == 0)
            {
                if (myPoint >= gradePoints[i])
                {
                    myGrade = GlobalData.eBossRaidGrade.S_GRADE;
                    break;
                }
            }
            else
            {
                // The cast assumes the enum's A, B and C values equal the loop indices 1, 2 and 3.
                if (i > 0 && myPoint < gradePoints[i - 1] && myPoint >= gradePoints[i])
                {
                    myGrade = (GlobalData.eBossRaidGrade)i;
                    break;
                }
            }
        }

        dataMgr.GetAccountData.SetBossRaidMyGrade(myGrade);
        dataMgr.SaveToPlayerPrefabs();

        // Opens the reward popup only when the attempt count equals BossRaidCount exactly, that
        // is, on the last allowed raid; afterwards the receive time is recorded, the raid data is
        // reset with InitLastData and saved again.
        if ((int)myGrade > -1 && dataMgr.GetAccountData.bossRaidData.bossRaidCount.Value == dataMgr.GetConstantValue().BossRaidCount)
        {
            PopupManager popMgr = PopupManager.Instance;
            popMgr.OpenPopup("BossRaidRewardPopup", 0, null, null, (int)myGrade, currentGradeInfo);
            dataMgr.GetAccountData.SetBossRaidReceiveReward(DateTime.Now);
            dataMgr.GetAccountData.bossRaidData.InitLastData();
            dataMgr.SaveToPlayerPrefabs();
        }
    }

    /// <summary>
    /// Runs the normal-stage result sequence: bonuses and save first, then timed reveals of score,
    /// experience, counters and stars, then the package, analytics and reward popups.
    /// </summary>
    IEnumerator ShowAni()
    {
        isUIInputBlock = true;
        DataManager dataMgr = DataManager.Instance;

        int gainJewelCnt = dataMgr.GetInGameData.gainJewel;
        int gainScoreCnt = dataMgr.GetInGameData.gainScore;
        int tempCnt = 0;

        int level = (int)dataMgr.GetAccountData.level.Value;
        int tempMaxExp = 0;
        if (dataMgr.GetAccountData.level.Value > 1)
            tempMaxExp = dataMgr.GetMaxExp((int)dataMgr.GetAccountData.level.Value - 1);
        int maxExp = dataMgr.GetMaxExp((int)dataMgr.GetAccountData.level.Value);
        int divideNum = exp.Length;
        int score = dataMgr.GetInGameData.gainScore;
        int additionalPref = 0;
        // prevHighScore and isNewStageOpenCash are read before
        // the save below, so later checks use the values as they were at that moment.
        int prevHighScore = dataMgr.GetAccountData.GetStageHighScore(dataMgr.GetInGameData.stageSelectIndex);
        bool isNewStageOpenCash = dataMgr.GetAccountData.clearStageIndex.Value < dataMgr.GetInGameData.stageSelectIndex;

        // Perfect bonus: with no miss, clear or nice hits, each excellent is worth 100000 extra
        // points, so 12 excellents add 1200000.
        if(dataMgr.GetInGameData.missCount == 0 && dataMgr.GetInGameData.clearCount == 0 && dataMgr.GetInGameData.niceCount == 0)
        {
            additionalPref = (dataMgr.GetInGameData.excellentCount * 100000);
        }

        // Level bonus on top, truncated: a gainScore of 20000 at level 5 with ScoreRate 1 adds
        // 20000 × 5 × 0.01 = 1000. It uses gainScore before the bonus is added below.
        additionalPref += (int)(dataMgr.GetInGameData.gainScore * (float)dataMgr.GetAccountData.level.Value * 0.01f * (float)UnitControlManager.Instance.ScoreRate);

        score += additionalPref;
        // Written back into the in-game data before the save so the stored result includes the
        // bonus; gainScoreCnt still holds the pre-bonus value, which the count-up phases rely on.
        dataMgr.GetInGameData.gainScore += additionalPref;


        // Saved before the first wait, so the result is stored even if the coroutine is stopped
        // later.
        dataMgr.SaveToPlayerPrefabsResult(GameSceneManager.Instance.isClear);

		yield return new WaitForSeconds(0.2f);
        topUI.SetActive(true);
        centerUI.SetActive(true);
        gamePropertyStoreUI.gameObject.SetActive(true);
        gamePropertyStoreUI.SetJewelCoinText();
        yield return new WaitForSeconds(1.0f);

        if (!GameSceneManager.Instance.isClear)
        {
            resultMissionFail.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }

        float timer = 0.0f;
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_Score", eSoundType.FX);
        // At max level the gauge is filled at once and the one-second count-up loop is skipped.
        if (dataMgr.GetMaxLevel() == level)
            expProgress.Value = 1f;
        else
        {
            // timer itself is the interpolation ratio, so the loop lasts about one second;
            // Mathf.Lerp clamps t to 0..1, so the final frame's overshoot past 1 still shows the
            // exact totals.
            while (timer < 1.0f)
            {
                timer += GameTimer.smoothDeltaTime;
                float tempRatio = timer;

                tempCnt = (int)Mathf.Lerp(0, gainScoreCnt, tempRatio);
                scoreText.text = tempCnt.ToString();
                tempCnt = (int)Mathf.Lerp(0, gainJewelCnt, tempRatio);
                coinText.text = tempCnt.ToString();
                tempCnt = (int)Mathf.Lerp(0, dataMgr.GetInGameData.gainExp, tempRatio);
                tempCnt += dataMgr.GetInGameData.preExp;

                float expRatio = (float)(tempCnt - tempMaxExp) / (float)(maxExp - tempMaxExp);

                // Each frame restarts from the current level: while the animated experience
                // reaches a level's threshold, the next level's band is taken and the ratio is
                // recomputed inside it. With thresholds 250 and 450 for levels 3 and 4 and tempCnt
                // 350, one pass gives levelsGained 1 and ratio (350 - 250) / 200 = 0.5, and the
                // labels show level 4.
                int tempLv = maxExp;
                int preLv = tempMaxExp;
                int levelsGained = 0;

                while (tempCnt >= tempLv)
                {
                    levelsGained++;
                    tempLv = dataMgr.GetMaxExp(level + levelsGained);
                    preLv = dataMgr.GetMaxExp(level + levelsGained - 1);

                    expRatio = (float)(tempCnt - preLv) / (float)(tempLv - preLv);

                    levelUpImg.SetActive(true);
                    for (int i2 = 0; i2 < levelText.Length; i2++)
                        levelText[i2].text = (level + levelsGained).ToString();
                }

                // Segments up to and including index tempExp are lit, so with 10 segments and a
                // ratio of 0.5 tempExp is 5 and six segments show.
                int tempExp = (int)Mathf.Lerp(0, divideNum, expRatio);

                for (int i2 = 0; i2 < divideNum; i2++)
                    exp[i2].SetActive((i2 <= tempExp) ? true : false);

                expProgress.Value = expRatio;

                yield return null;
            }
        }

        // Doubling changes only the local count and the label: after a 0.4 s pause the counter
        // shows twice the gained jewels.
        if (dataMgr.GetAccountData.IsJewelDouble())
        {
            GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_StageOpen", eSoundType.FX);
            VIP.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            gainJewelCnt *= 2;
            coinText.text = gainJewelCnt.ToString();
        }

        // The five counters are revealed in a fixed order, 0.2 s apart, each with the same sound.
        killCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        killCount.text = dataMgr.GetInGameData.killEnemyCount.ToString() + "/" + dataMgr.GetInGameData.createEnemyCount.ToString();
        yield return new WaitForSeconds(0.2f);

        excellentCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        excellentCount.text = dataMgr.GetInGameData.excellentCount.ToString();
        yield return new WaitForSeconds(0.2f);

        niceCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        niceCount.text = dataMgr.GetInGameData.niceCount.ToString();
        yield return new WaitForSeconds(0.2f);

        clearCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        clearCount.text = dataMgr.GetInGameData.clearCount.ToString();
        yield return new WaitForSeconds(0.2f);

        missCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        missCount.text = dataMgr.GetInGameData.missCount.ToString();
        yield return new WaitForSeconds(0.2f);

        // Displays the perfect bonus computed at the start, and only on a clear.
        if (GameSceneManager.Instance.isClear && dataMgr.GetInGameData.missCount == 0 && dataMgr.GetInGameData.clearCount == 0 && dataMgr.GetInGameData.niceCount == 0)
        {
            perpectText.gameObject.SetActive(true);
            perpectText.text = "+" + (dataMgr.GetInGameData.excellentCount * 100000).ToString();
            yield return new WaitForSeconds(0.3f);
        }

        // score includes both bonuses and prevHighScore was read before the save, so the NEW mark
        // appears only when this run beat the earlier record.
        if (score > prevHighScore)
        {
            newImg.gameObject.SetActive(true);
            highScore.text = score.ToString();
        }

        // Stars shown here come from the kill ratio: above 90% three, above 80% two, otherwise
        // one, and none on failure. The wait after each start matches StarAni's 0.2 s per star
        // (0.6, 0.4, 0.2), so the next phase begins when the stars finish. This is separate from
        // the page-score rankStarCount set by StarCntResult.
        int starCount = 0;
        if (!GameSceneManager.Instance.isClear)
        {
            StartCoroutine(StarAni(0));
        }
        else
        {
            float killRatio = (float)dataMgr.GetInGameData.killEnemyCount / (float)dataMgr.GetInGameData.createEnemyCount;
            if (killRatio > 0.9f)
            {
                starCount = 3;
                StartCoroutine(StarAni(3));
                yield return new WaitForSeconds(0.6f);
            }
            else if (killRatio > 0.8f)
            {
                starCount = 2;
                StartCoroutine(StarAni(2));
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                starCount = 1;
                StartCoroutine(StarAni(1));
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Second count-up: the score label moves from the pre-bonus value to the full score over
        // 0.5 s, because the first phase only counted to gainScoreCnt.
        if (additionalPref > 0)
        {
            timer = 0.0f;
            while (timer < 0.5f)
            {
                timer += GameTimer.smoothDeltaTime;
                float tempRatio = timer / 0.5f;

                tempCnt = (int)Mathf.Lerp((float)gainScoreCnt, (float)(gainScoreCnt + additionalPref), tempRatio);
                scoreText.text = tempCnt.ToString();

                yield return null;
            }
        }

        // Input is unblocked before the package and reward popups open.
        isUIInputBlock = false;
        ClearOpenPackage();

        // Analytics event named after the current stage group; Score is sent in whole units of
        // 100000 points, so 2350000 becomes 2.
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary["Score"] = (score / 100000).ToString();
        dictionary["RankStar"] = starCount.ToString();
        dictionary["Is Clear"] = GameSceneManager.Instance.isClear.ToString();
        dictionary["MainCharacter"] = dataMgr.GetInGameData.mainCharIndex.ToString();
        dictionary["SubCharacter"] = dataMgr.GetInGameData.subCharIndex.ToString();

        UmengMgr.SetEventMap(GameSceneManager.Instance.stageManager.CurrentGroup.name, dictionary);

        // Uses the value read before the save: true only when this stage lay beyond the last
        // cleared one.
        if (isNewStageOpenCash)
        {
            GameSceneManager.Instance.OpenRewardPopup();
        }

		PopupManager.Instance.IsWarringCheck ();
        yield break;
    }

    /// <summary>
    /// Boss-raid variant of ShowAni with the same bonus, count-up, counter and star phases. It
    /// stores the run score as raid points before saving, has no jewel doubling step, compares
    /// against the stored raid total high score, and ends with SetGradeData instead of the package
    /// and analytics steps.
    /// </summary>
    IEnumerator ShowAni_BossRaid()
    {
        isUIInputBlock = true;
        DataManager dataMgr = DataManager.Instance;

        int gainJewelCnt = dataMgr.GetInGameData.gainJewel;
        int gainScoreCnt = dataMgr.GetInGameData.gainScore;
        int tempCnt = 0;

        int level = (int)dataMgr.GetAccountData.level.Value;
        int tempMaxExp = 0;
        if (dataMgr.GetAccountData.level.Value > 1)
            tempMaxExp = dataMgr.GetMaxExp((int)dataMgr.GetAccountData.level.Value - 1);
        int maxExp = dataMgr.GetMaxExp((int)dataMgr.GetAccountData.level.Value);
        int divideNum = exp.Length;
        int score = dataMgr.GetInGameData.gainScore;
        // Read before the save below, so the NEW check compares with the value stored before this
        // run was saved.
        int totalScore = (int)DataManager.Instance.GetAccountData.bossRaidData.highScore.Value;

        int additionalPref = 0;
        if (dataMgr.GetInGameData.missCount == 0 && dataMgr.GetInGameData.clearCount == 0 && dataMgr.GetInGameData.niceCount == 0)
        {
            additionalPref = (dataMgr.GetInGameData.excellentCount * 100000);
        }

        additionalPref += (int)(dataMgr.GetInGameData.gainScore * (float)dataMgr.GetAccountData.level.Value * 0.01f * (float)UnitControlManager.Instance.ScoreRate);

        score += additionalPref;
        dataMgr.GetInGameData.gainScore += additionalPref;

        // The full score with both bonuses becomes the raid points that SetGradeData ranks at the
        // end.
        DataManager.Instance.GetAccountData.SetBossRaidMyPoint(score);

        dataMgr.SaveToPlayerPrefabsResult(GameSceneManager.Instance.isClear);

        yield return new WaitForSeconds(0.2f);
        topUI.SetActive(true);
        centerUI.SetActive(true);
        gamePropertyStoreUI.gameObject.SetActive(true);
        gamePropertyStoreUI.SetJewelCoinText();
        yield return new WaitForSeconds(1.0f);

        if (!GameSceneManager.Instance.isClear)
        {
            resultMissionFail.SetActive(true);
            yield return new WaitForSeconds(0.1f);
        }

        float timer = 0.0f;
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_Score", eSoundType.FX);
        if (dataMgr.GetMaxLevel() == level)
            expProgress.Value = 1f;
        else
        {
            while (timer < 1.0f)
            {
                timer += GameTimer.smoothDeltaTime;
                float tempRatio = timer;

                tempCnt = (int)Mathf.Lerp(0, gainScoreCnt, tempRatio);
                scoreText.text = tempCnt.ToString();
                tempCnt = (int)Mathf.Lerp(0, gainJewelCnt, tempRatio);
                coinText.text = tempCnt.ToString();
                tempCnt = (int)Mathf.Lerp(0, dataMgr.GetInGameData.gainExp, tempRatio);
                tempCnt += dataMgr.GetInGameData.preExp;

                float expRatio = (float)(tempCnt - tempMaxExp) / (float)(maxExp - tempMaxExp);

                int tempLv = maxExp;
                int preLv = tempMaxExp;
                int levelsGained = 0;

                while (tempCnt >= tempLv)
                {
                    levelsGained++;
                    tempLv = dataMgr.GetMaxExp(level + levelsGained);
                    preLv = dataMgr.GetMaxExp(level + levelsGained - 1);

                    expRatio = (float)(tempCnt - preLv) / (float)(tempLv - preLv);

                    levelUpImg.SetActive(true);
                    for (int i2 = 0; i2 < levelText.Length; i2++)
                        levelText[i2].text = (level + levelsGained).ToString();
                }

                int tempExp = (int)Mathf.Lerp(0, divideNum, expRatio);

                for (int i2 = 0; i2 < divideNum; i2++)
                    exp[i2].SetActive((i2 <= tempExp) ? true : false);

                expProgress.Value = expRatio;

                yield return null;
            }
        }

        killCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        killCount.text = dataMgr.GetInGameData.killEnemyCount.ToString() + "/" + dataMgr.GetInGameData.createEnemyCount.ToString();
        yield return new WaitForSeconds(0.2f);

        excellentCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        excellentCount.text = dataMgr.GetInGameData.excellentCount.ToString();
        yield return new WaitForSeconds(0.2f);

        niceCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        niceCount.text = dataMgr.GetInGameData.niceCount.ToString();
        yield return new WaitForSeconds(0.2f);

        clearCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        clearCount.text = dataMgr.GetInGameData.clearCount.ToString();
        yield return new WaitForSeconds(0.2f);

        missCount.gameObject.SetActive(true);
        GameSceneManager.Instance.gameSound.PlayAudio("Result_achievement", false, eSoundType.FX);
        missCount.text = dataMgr.GetInGameData.missCount.ToString();
        yield return new WaitForSeconds(0.2f);

        if (GameSceneManager.Instance.isClear && dataMgr.GetInGameData.missCount == 0 && dataMgr.GetInGameData.clearCount == 0 && dataMgr.GetInGameData.niceCount == 0)
        {
            perpectText.gameObject.SetActive(true);
            perpectText.text = "+" + (dataMgr.GetInGameData.excellentCount * 100000).ToString();
            yield return new WaitForSeconds(0.3f);
        }

        if (score > totalScore)
        {
            newImg.gameObject.SetActive(true);
            highScore.text = score.ToString();
        }

        if (!GameSceneManager.Instance.isClear)
        {
            StartCoroutine(StarAni(0));
        }
        else
        {
            float killRatio = (float)dataMgr.GetInGameData.killEnemyCount / (float)dataMgr.GetInGameData.createEnemyCount;
            if (killRatio > 0.9f)
            {
                StartCoroutine(StarAni(3));
                yield return new WaitForSeconds(0.6f);
            }
            else if (killRatio > 0.8f)
            {
                StartCoroutine(StarAni(2));
                yield return new WaitForSeconds(0.4f);
            }
            else
            {
                StartCoroutine(StarAni(1));
                yield return new WaitForSeconds(0.2f);
            }
        }

        if (additionalPref > 0)
        {
            timer = 0.0f;
            while (timer < 0.5f)
            {
                timer += GameTimer.smoothDeltaTime;
                float tempRatio = timer / 0.5f;

                tempCnt = (int)Mathf.Lerp((float)gainScoreCnt, (float)(gainScoreCnt + additionalPref), tempRatio);
                scoreText.text = tempCnt.ToString();

                yield return null;
            }
        }

        isUIInputBlock = false;

        // Grading runs last, after input is unblocked, so the reward popup it may open appears
        // over the finished screen.
        SetGradeData();

        yield break;
    }

    /// <summary>
    /// Reveals count stars one by one, 0.2 s apart, each with its own sound, and after each wait
    /// calls GainMaterial with that star's index. A count above star.Length becomes 0, so no star
    /// shows, and count 0 ends at once. With count 3, GainMaterial gets 0, 1 and 2.
    /// </summary>
    IEnumerator StarAni(int count)
    {
        int cnt = 0;
        if (count > star.Length)
            count = 0;

        int curCount = count;
        while (curCount > 0)
        {
            star[cnt].gameObject.SetActive(true);

            if (cnt == 0)
                GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_RankStar1", eSoundType.FX);
            else if (cnt == 1)
                GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_RankStar2", eSoundType.FX);
            else if (cnt == 2)
                GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_RankStar3", eSoundType.FX);

            yield return new WaitForSeconds(0.2f);
            // cnt++ passes the index before incrementing; GainMaterial grants nothing for index 0,
            // so the second and third stars bring the two materials.
            GainMaterial(cnt++);
            curCount--;
            GameSceneManager.Instance.gameSound.PlayOneShotAudio("Result_Reward", eSoundType.FX);
        }
    }

    /// <summary>
    /// Puts the pilot face back and hides the panels OnEnable works with, so the next enable starts
    /// from the same state.
    /// </summary>
    void OnDisable()
    {
        pilotFace.SetActive(true);
        animator.StopPlayback();
        topUI.SetActive(false);
        bottomUI.SetActive(false);
        centerUI.SetActive(false);
    }

    /// <summary>
    /// Restores the stage index captured in OnEnable before reopening the item store for the same
    /// stage; boss raids reopen the raid popup instead.
    /// </summary>
    public void Retry()
    {
        if (isUIInputBlock)
            return;

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);

        if (!isBossRaid)
        {
            DataManager.Instance.GetInGameData.stageSelectIndex = stageIndex;
            GameSceneManager.Instance.OpenItemStorePopup();
        }
        else
            GameSceneManager.Instance.OpenBossRaidPopup();

        PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
    }

    /// <summary>
    /// Works on the stage after the one played. If it must be bought with cash and has not been,
    /// the result music stops and the player goes back through onExit instead; the stage-select
    /// step is saved only when onExit is set.
    /// </summary>
    public void NextStage()
    {
        if (isUIInputBlock)
            return;

        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);

        DataTable.ST_STAGE_INFO nextInfo = DataManager.Instance.GetStageTable(stageIndex + 1);
        if (nextInfo.CashBuy && !DataManager.Instance.GetAccountData.newStageBuyState)
        {
            GameSceneManager.Instance.gameSound.Stop("BGM_Result");
            if (onExit != null)
            {
                DataManager.Instance.GetStepData.SaveMainMenuStep(GlobalData.MAINMENU_STEP.GO_STAGESELECT);
                onExit();
            }
            return;
        }

        DataManager.Instance.GetInGameData.stageSelectIndex = stageIndex + 1;

        GameSceneManager.Instance.OpenItemStorePopup();

        PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);
    }

    /// <summary>
    /// Stops the result music, calls onExit, closes the block box, then marks the main menu to open
    /// stage select unless its step is already the lobby.
    /// </summary>
    public void Exit()
    {
        if (isUIInputBlock)
            return;

        GameSceneManager.Instance.gameSound.Stop("BGM_Result");
        GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);

        if (onExit != null)
            onExit();

        PopupManager.Instance.ShowBlockBox(false, PopupManager.POPUPTYPE.NONE);

        if (DataManager.Instance.GetStepData.mainMenuStep != GlobalData.MAINMENU_STEP.LOBBY)
            DataManager.Instance.GetStepData.SaveMainMenuStep(GlobalData.MAINMENU_STEP.GO_STAGESELECT);
    }

    /// <summary>
    /// Sets rankStarCount from the hit points earned out of PageCount × 50, with excellent worth
    /// 50, nice 30 and clear 5. With 10 pages the maximum is 500; 8 excellents, 1 nice and 1 clear
    /// give 435, or 87%, which is 2 stars. 90% or more gives 3, and below 60% keeps the default 1.
    /// </summary>
    void StarCntResult()
    {
        GlobalData.InGameData Data = DataManager.Instance.GetInGameData;
        Data.rankStarCount = 1;
        float maxScore = 0f;    // 최대스코어
        float gainScore = 0f;   // 획득 스코어

        if (!isBossRaid)
        {
            List<DataTable.ST_STAGE_INFO> st_stage_info = DataManager.Instance.dataTable.st_stage_info;
            // The row is stageSelectIndex - 1, so stage indices here start at 1.
            maxScore = st_stage_info[DataManager.Instance.GetInGameData.stageSelectIndex - 1].PageCount * 50; // 각 스테이지의 페이지 수 적용
        }
        else
        {
            DataTable.ST_BOSSRAID_INFO currentInfo = DataManager.Instance.GetBossRaidInfoTable(bossRaidIndex);
            if (currentInfo != null)
                maxScore = currentInfo.PageCount * 50; // 각 스테이지의 페이지 수 적용
        }

        gainScore = (Data.excellentCount * 50) + (Data.niceCount * 30) + (Data.clearCount* 5);
        float realScoreRatio = (float)(gainScore / maxScore) * 100;

        if (realScoreRatio >= 90f)
        {
            Data.rankStarCount = 3;
        }
        else if (realScoreRatio < 90f && realScoreRatio >= 60f)
        {
            Data.rankStarCount = 2;
        }
    }


    /// <summary>
    /// Looks up the two materials for the current stage and grants the one tied to slot: 1 gives
    /// the first material in reward slot 0, 2 gives the second in slot 1, and any other slot grants
    /// nothing. Boss raids use material 1 with a count of 1 for both.
    /// </summary>
    void GainMaterial(int slot)
    {
        int stage = 0;
        int material1 = 0, material1Count = 0, material2 = 0, material2Count = 0;
        if (!isBossRaid)
        {
            stage = DataManager.Instance.GetInGameData.stageSelectIndex;
            DataTable.ST_STAGE_INFO info = DataManager.Instance.GetStageTable(stage);
            material1 = info.Material1;
            material1Count = info.Material1Count;
            material2 = info.Material2;
            material2Count = info.Material2Count;
        }
        else
        {
            stage = bossRaidIndex;
            DataTable.ST_BOSSRAID_INFO info = DataManager.Instance.GetBossRaidInfoTable(bossRaidIndex);

            material1 = 1;
            material1Count = 1;
            material2 = 1;
            material2Count = 1;
        }
        switch (slot)
        {
            case 1:
                GainMaterialCor(GameSceneManager.Instance.isClear, 0, material1, material1Count);
                break;
            case 2:
                GainMaterialCor(GameSceneManager.Instance.isClear, 1, material2, material2Count);
                break;
        }
    }

    /// <summary>
    /// args holds the reward slot, the material id and the count, in that order. Nothing happens on
    /// a failed run or when the id is 0, which the code treats as no material. The count label
    /// stays blank for a single item, and the count is added to the account's stock of that
    /// material.
    /// </summary>
    void GainMaterialCor(bool isClear, params int[] args)
    {
        if (!isClear)
            return;

        AccountData.AccountDataInfo Data = DataManager.Instance.GetAccountData;

        int material = args[1];
        int materialCount = args[2];

        if (material == 0)
            return;

        reward[args[0]].SetActive(true);
        // Sprite names follow Material0<id>_Active, so id 3 gives Material03_Active.
        materialItem[args[0]].SetSprite("Material0" + material + "_Active");
        if (materialCount > 1)
            materialText[args[0]].text = materialCount.ToString();
        else
            materialText[args[0]].text = string.Empty;

        int useCount = Data.GetMaterial(material);
        // useCount += materialCount passes the new total to SetMaterial.
        Data.SetMaterial(material, useCount += materialCount);
    }

    /// <summary>
    /// Until the tutorial progress value reaches 6 a default notice popup opens instead; that check
    /// comes before the input-block check, so the notice can open during the animation.
    /// </summary>
    void OnClickUpgradeButton()
    {
        if (DataManager.Instance.GetAccountData.tutorialComplete.Value < 6)
        {
            PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000006", "ST_SHOP_EVENT_000007");
        }
        else
        {
            if (isUIInputBlock)
                return;

            GameSceneManager.Instance.ClickedAction(GlobalData.MAINMENU_STEP.OPEN_UPGRADEPOPUP);
        }
    }

    /// <summary>
    /// Ignored while the result animation blocks input.
    /// </summary>
    void OnClickPackageButton()
    {
        if (isUIInputBlock)
            return;

        GameSceneManager.Instance.ClickedAction(GlobalData.MAINMENU_STEP.OPEN_PACKAGEPOPUP);
    }

    /// <summary>
    /// After a failed stage it opens the package store with the packages listed on that stage's row
    /// (index stageSelectIndex - 1); after a clear it opens package 19 only when the account's
    /// cleared stage index is exactly 2.
    /// </summary>
    void ClearOpenPackage()
    {
        if (!GameSceneManager.Instance.isClear)
        {
            DataTable dataTable = DataManager.Instance.dataTable;
            int currentStageIndex = DataManager.Instance.GetInGameData.stageSelectIndex;
            List<int> packageIndexList = dataTable.st_stage_info[currentStageIndex-1].PackageIndex;

            PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, new object[]
            {
                PackageStorePopup.PACKAGE_STATE.SOLO,
                0,
                packageIndexList
            });
        }
        else
        {
            if (DataManager.Instance.GetAccountData.clearStageIndex.Value == 2)
            {
                PopupManager.Instance.OpenPopup("PackageStore", 0, null, null, new object[]
                {
                    PackageStorePopup.PACKAGE_STATE.SOLO,
                    19,
                    null
                });
            }
        }
    }
}
