/*
 * Sets up a DataManager that survives scene loads, then writes the chosen pilot and stage indices
 * into its in-game data on Awake. In SELECT mode the stage is fixed at 100 instead, and the
 * Stage100 prefab's node name list is rebuilt from the assigned nodes.
 */
using UnityEngine;

public class DesignDataTable : MonoBehaviour {

    public GameObject data;

    public enum E
    {
        NONE,
        SELECT
    }


    public int mainPilotIndex;
    public int subPilotIndex;
    public E e;
    public int stageIndex;
    public StageNode[] node;

    readonly string nodePath = "Prefabs/Stage/Stage100";
    void Awake()
    {
        Init();
    }


    void Init()
    {
        // DontDestroyOnLoad keeps the data object, and so its DataManager, alive across scene
        // loads.
        DontDestroyOnLoad(data);

        DataManager manager = data.GetComponent<DataManager>();

        manager.LoadToPlayerPrefabs();

        manager.GetInGameData.Init(true);
        manager.GetInGameData.mainCharIndex = mainPilotIndex;
        manager.GetInGameData.subCharIndex = subPilotIndex;

        if(e ==  E.NONE)
        {
            manager.GetInGameData.stageSelectIndex = stageIndex;
        }
        else
        {
            manager.GetInGameData.stageSelectIndex = 100;

            GameObject evenstStage = Resources.Load(nodePath) as GameObject;
            evenstStage.name = "Stage100";

            StageGroup group = evenstStage.GetComponent<StageGroup>();
            group.nodeNameList.Clear();

            for (int i = 0; i < node.Length; i++)
            {
                // Keeps each node's ToString text up to the first space, so that text must contain
                // a space; with none, IndexOf gives -1 and Substring throws.
                string TmpStr = node[i].ToString().Substring(0, node[i].ToString().IndexOf(" "));  
                group.nodeNameList.Add(TmpStr);
            }
        }

    }

}
