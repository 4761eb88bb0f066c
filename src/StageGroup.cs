/*
 * Holds one stage's ordered list of node prefabs and the enemy, big enemy and boss indexes it
 * needs, and steps through the nodes one at a time. Init starts two coroutines. One instantiates
 * each named node under this object and wires its clear callback, drop-table index and Init. The
 * other pre-creates units through UnitManager and, when finished, lowers
 * GameSceneManager.LoadingStep, which Init raised by one. StartStage plays the node at the current
 * index, NextStage releases it and moves on, and IsStageFinish tells whether the current node is
 * the last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageGroup : MonoBehaviour
{
    #region Inspector
    public string backGround = "Space_BG";
    #endregion

    private const string nodePrefabPath = "Prefabs/StagePhase/";

    public int[]             dropItemTableIndex;

    public List<string>     nodeNameList;
    public StageNode[]      nodeList;
    public List<int>        enemyIndex;
    public List<int>        bigEnemyIndex;
    public List<int>        bossIndex;

    /// <summary>
    /// step counts StartStage calls; index is the position of the playing node in nodeList.
    /// </summary>
    private int step;
    private int index;

    public int CurrentIndex
    {
        get{
            return index;
        }
    }

    public int CurrentStep
    {
        get{
            return step;
        }
    }

    /// <summary>
    /// Returns null once index has moved past the last node, e.g. index 3 with three nodes.
    /// </summary>
    public StageNode CurrentNode
    {
        get{

            if (nodeList.Length > index)
            {
                return nodeList[index];
            }


            return null;
        }
    }

    IEnumerator LoadStageNode(StageNode.OnStageNodeClearDelegate onClear)
    {
        // One slot per name, so node order follows nodeNameList.
        nodeList = new StageNode[ nodeNameList.Count ];

        for (int x = 0; x < nodeNameList.Count; ++x)
        {
            GameObject nodePrefab       = Resources.Load(nodePrefabPath + nodeNameList[ x ])as GameObject;
            GameObject nodeObj          = Instantiate(nodePrefab)as GameObject;
            nodeObj.transform.parent    = transform;
            nodeObj.transform.localPosition = Vector3.zero;

            StageNode  stageNode            = nodeObj.GetComponent<StageNode>();
            if (null == stageNode)
            {
                continue;
            }


            nodeList[ x ]         = stageNode;
            // Waits a frame after each instantiated node to spread the loading over frames.
            yield return 0;
        }

        Resources.UnloadUnusedAssets();

        for (int x = 0; x < nodeList.Length; ++x)
        {

            nodeList[x].gameObject.SetActive(false);
            nodeList[x].onStageNodeClear = onClear;
            // dropItemTableIndex may be shorter than nodeList; nodes without a matching entry keep
            // their own value.
            if (dropItemTableIndex.Length > x)
            {
                nodeList[x].DropItemTableIndex = dropItemTableIndex[x];
            }
            nodeList[x].Init();
            yield return 0;
        }
    }

    IEnumerator PreMakeEnemy()
    {
        #region 일반
        for (int x = 0; x < enemyIndex.Count; ++x)
        {
            DataTable.ST_ENEMY enemyTable       = DataManager.Instance.GetEnemyTable(enemyIndex[ x ]);
            if (null == enemyTable) continue;

            Enemy enemy                         = UnitManager.Instance.PreCreateEnemy(enemyTable, eUnitType.ENEMY, 1);

            // Yields before every second entry after the first, at x = 2, 4, 6 and so on; with
            // five enemy indexes it pauses twice. Entries skipped by continue never yield.
            if (x > 0 && x % 2 == 0)
            {
                yield return 0;
            }


            StartCoroutine(enemy.PreCreateProjectileCoroutine());
            CameraManager.Instance.SetLoadingPercent(0.5f);
        }
        #endregion


        #region 큰 몬스터
        for (int x = 0; x < bigEnemyIndex.Count; ++x)
        {
            DataTable.ST_BIG_ENEMY bigEnemyTable    = DataManager.Instance.GetBigEnemyTable(bigEnemyIndex[ x ]);
            if (null == bigEnemyTable) continue;
            if (x > 0 && x % 2 == 0)
            {
                yield return 0;
            }

            BigEnemy bigEnemy                       = UnitManager.Instance.PreCreateBigEnemy(bigEnemyTable, 1);
            StartCoroutine(bigEnemy.PreCreateProjectileCoroutine());
            if (!DataManager.Instance.GetGlobalGameData.IsBossRaid)
            {
                CameraManager.Instance.SetLoadingPercent(5f);
            } else
            {
                CameraManager.Instance.SetLoadingPercent(0.5f);
            }

        }
        #endregion

        #region 보스
        for (int x = 0; x < bossIndex.Count; ++x)
        {
            DataTable.ST_BOSS bossTable             = DataManager.Instance.GetBossTable(bossIndex[ x ]);
            if (null == bossTable) continue;
            Boss boss                               = UnitManager.Instance.PreCreateBoss(bossTable);

            if (x > 0 && x % 2 == 0)
            {
                yield return 0;
            }


            StartCoroutine(boss.PreCreateProjectileCoroutine());
            if (!DataManager.Instance.GetGlobalGameData.IsBossRaid)
            {
                CameraManager.Instance.SetLoadingPercent(10f);
            }
            else
            {
                CameraManager.Instance.SetLoadingPercent(1f);
            }
        }
        #endregion
        yield return new WaitForSeconds(0.1f);

        // Balances the increment in Init, so the counter returns to its earlier value only after
        // all three loops and the 0.1 s wait.
        GameSceneManager.Instance.LoadingStep -= 1;
    }

    public void Init(StageNode.OnStageNodeClearDelegate onClear)
    {
        // LoadStageNode runs until its first yield, so when Init returns only the first node is in
        // place and the rest arrive one per frame.
        StartCoroutine(LoadStageNode(onClear));
        index   = 0;
        step    = 0;

        GameSceneManager.Instance.LoadingStep              += 1;
        StartCoroutine(PreMakeEnemy());
    }


    public void StartStage()
    {
        // The first node already had Init called in LoadStageNode, so only PlayStage is needed
        // here.
        nodeList[ index ].gameObject.SetActive(true);
        nodeList[ index ].PlayStage();
        ++step;
    }

    public void NextStage()
    {
        nodeList[ index ].Release();
        nodeList[ index ].gameObject.SetActive(false);

        // Moving past the last node calls Release and leaves index equal to nodeList.Length.
        ++index;
        if (nodeList.Length <= index)
        {
            Release();
            return;
        }
        nodeList[ index ].gameObject.SetActive(true);
        nodeList[ index ].Init();
        nodeList[ index ].PlayStage();
    }

    public bool IsStageFinish()
    {
        // True when the current node is the last one; e.g. with three nodes, index 2 gives 3 <= 3.
        if (nodeList.Length <= index + 1) return true;
        return false;
    }


    public void Release()
    {
    }
}
