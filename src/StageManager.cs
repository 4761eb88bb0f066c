/*
 * Runs a level: loads the stage group prefab and its background, starts nodes, and reacts when a
 * node is cleared. Init must come before PlayStage and PlayBackground, since it builds groupList,
 * backgroundList and curGroup. Each StageGroup reports a cleared node to OnStageNodeClear, which
 * counts it and starts OnStageClearAnim. That coroutine waits for enemy-side projectiles to
 * finish, then either raises onStageClear or advances the group. Background changes between groups
 * go through InOutAnimator, whose midpoint and end callbacks swap the background and start the
 * next group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageManager : MonoBehaviour
{
    public delegate void        OnClearDelegate();

    #region Inspector
    public OnClearDelegate          onStageClear;
    public FSM.StateGroup[]         clearCondition;
    public tk2dCamera               camera;
    public InOutAnimator            inOutAnimator;
    private GameBackground          background;
    #endregion

    private Dictionary<string, GameBackground>      backgroundList = new Dictionary<string, GameBackground>();

    public StageGroup[]             groupList;
    private int                     groupIndex  = 0;

    public Animator                 stageStart;
    public Animator                 stageClear;
    public Animator                 missionFail;
    public Animator                 missionClear;
    public Animator                 tagText;

    private StageGroup              curGroup    = null;
    public StageGroup CurrentGroup
    {
        get
        {
            return curGroup;
        }
    }

    private int                     stageCount      = 0;
    public int StageCount
    {
        get{
            return stageCount;
        }
    }
    #region static
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before this object awakes and
    /// after it is destroyed.
    /// </summary>
    private static StageManager instance;
    public static StageManager Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion
    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Init()
    {

        // LoadBackGround reads groupList[0], so the group must be loaded first.
        LoadStageGroup();
        LoadBackGround();
        for (int x = 0; x < groupList.Length; ++x)
        {
            groupList[ x ].Init(OnStageNodeClear);
        }
        groupIndex          = 0;
        curGroup            = groupList[ groupIndex ];
        stageCount          = 0;
    }

    public void LoadStageGroup()
    {
        // Without DataManager the groupList set in the inspector is kept as is.
        if (null == DataManager.Instance) return;
        for (int x = 0; x < groupList.Length; ++x)
        {
            DestroyImmediate(groupList[x].gameObject);
        }

        // Any existing groups are destroyed and replaced by exactly one, loaded from the selected
        // stage number or, in boss raid, from the raid prefab name.
        groupList               = new StageGroup[ 1 ];

        string stagePath        = "prefabs/Stage/" + "Stage" + DataManager.Instance.GetInGameData.stageSelectIndex.ToString();

        if (DataManager.Instance.GetInGameData.isBossRaid)
        {
            stagePath = "prefabs/Stage/" + DataManager.Instance.GetInGameData.bossRaidStagePrefabName;
        }
        GameObject stagePrefab      = Resources.Load(stagePath)as GameObject;
        GameObject stageObj         = Instantiate(stagePrefab)as GameObject;
        stageObj.name               = stagePrefab.name;
        stageObj.transform.parent   = transform;
        groupList[ 0 ]              = stageObj.GetComponent<StageGroup>();
    }

    void LoadBackGround()
    {
        string bgPath               = "prefabs/StageBackGround/" + groupList[ 0 ].backGround;
        GameObject bgPrefab         = Resources.Load(bgPath)as GameObject;
        GameObject bgObj            = Instantiate(bgPrefab)as GameObject;
        // Keyed by the group's backGround name, which the lookups in PlayBackground and
        // OnEventStageClear depend on.
        backgroundList[ groupList[ 0 ].backGround ]      = bgObj.GetComponent<GameBackground>();
        bgObj.SetActive(false);
    }

    public void PlayStage()
    {
        if (null != stageStart)
        {
            stageStart.SetTrigger("Start");
        }

        curGroup.gameObject.SetActive(true);
        curGroup.StartStage();

    }

    public void PlayEventStage()
    {

    }

    public void PlayBackground()
    {
        background      = backgroundList[ curGroup.backGround ];
        background.gameObject.SetActive(true);
        background.Init(camera);
        background.StartScroll(0);
    }

    void OnStageNodeClear()
    {
        ++stageCount;
        StartCoroutine(OnStageClearAnim());
    }

    void OnEventStageClear()
    {
        ++groupIndex;
        // Wraps to the first group; with a single group the index stays 0.
        if (groupIndex >= groupList.Length) groupIndex = 0;
        curGroup                                   = groupList[ groupIndex ];
        // The chosen background's animatorIndex selects the transition; OnInAnimation swaps the
        // background halfway and OnOutAnimation starts the group at the end.
        inOutAnimator.BackgroundAnimation(backgroundList[ curGroup.backGround ].animatorIndex, curGroup, null, OnInAnimation, OnOutAnimation);
    }

    IEnumerator OnStageClearAnim()
    {
        yield return new WaitForSeconds(2.0f);

        // Loops once per frame while any active projectile is still on the enemy side. Such a
        // projectile is not an FX or UI type, and it is owned by nobody or by a unit that is not
        // the main character, weapon parts, sub character or sub weapon.
        bool makeOneMore = true;
        while (makeOneMore)
        {
            makeOneMore = false;
            foreach (Projectile item in UnitControlManager.Instance.ProjectileList)
            {
                if (null == item) continue;
                makeOneMore = item.projectileCreateType != eProjectileCreateType.FX_EFFECT && item.projectileCreateType != eProjectileCreateType.SHOW_UI && item.gameObject.activeSelf
                    && (null == item.GetProjectileInfo.owner
                        || (item.GetProjectileInfo.owner.unitType != eUnitType.MAINCHARACTER
                            && item.GetProjectileInfo.owner.unitType != eUnitType.WEAPONPARTS
                            && item.GetProjectileInfo.owner.unitType != eUnitType.SUBCHARACTER
                            && item.GetProjectileInfo.owner.unitType != eUnitType.SUB_WEAPON));
                if (makeOneMore)
                {
                    break;
                }

            }
            if (makeOneMore) yield return 0;
        }
        yield return 0;

        // Clears the list and starts auto release only after the enemy projectiles are gone.
        UnitControlManager.Instance.ClearProjectileList();
        UnitManager.Instance.AutoRelease();

        if (curGroup.IsStageFinish())
        {
            // onStageClear fires only while a main character exists, after the background is sped
            // up.
            if (null != onStageClear && null != UnitControlManager.Instance && null != UnitControlManager.Instance.MainCharacter)
            {
                background.SetSpeed(1500, 2.0f);
                onStageClear();
            }
        } else
        {
            // The start animation replays only if the group has not yet run StartStage.
            if (null != stageStart && 0 == curGroup.CurrentStep)
            {
                stageStart.SetTrigger("Start");
            }
            while (UnitManager.Instance.IsAutoRelease) yield return 0;
            // Runs after the wait for auto release to end, so projectiles are cleared a second
            // time before the group advances.
            UnitControlManager.Instance.ClearProjectileList();
            curGroup.NextStage();
        }
    }

    public void SetBackgroundSpeed(float speed, float time = 1)
    {
        background.SetSpeed(speed, time);
    }

    public void SetBackgroundMask(float alpha)
    {
        background.SetBlackMaskAlpha(alpha);
    }

    public void SetChangeLoopIndex(int index)
    {
        background.SetLoopIndex(index);
    }

    public void SetChangeBackground(string name)
    {
        // Unknown names are ignored and the current background stays active.
        if (!backgroundList.ContainsKey(name)) return;

        if (null != background) background.gameObject.SetActive(false);

        backgroundList[ name ].gameObject.SetActive(true);
        backgroundList[ name ].Init(camera);
        backgroundList[ name ].StartScroll(0);
        background = backgroundList[ name ];
    }

    #region Animation
    void OnInAnimation(StageGroup stage, EventStageGroup eventStage)
    {
        // A stage argument turns rush mode off and switches to that stage's background; an event
        // stage only turns rush mode on.
        if (null != stage)
        {
            UnitControlManager.Instance.SetRushMode(false);
            SetChangeBackground(stage.backGround);
        } else if (null != eventStage)
        {
            UnitControlManager.Instance.SetRushMode(true);
        }
    }

    void OnOutAnimation(StageGroup stage, EventStageGroup eventStage)
    {
        if (null != stage)
        {
            if (null != stageStart)
            {
                stageStart.SetTrigger("Start");
            }
            stage.gameObject.SetActive(true);
            stage.StartStage();
        } else if (null != eventStage)
        {
            // An event stage takes the place of the current group, which is hidden.
            curGroup.gameObject.SetActive(false);
            eventStage.gameObject.SetActive(true);
            eventStage.StartStage();
        }
    }
    #endregion
}
