/*
 * Debug buttons drive a StageManager: it is initialized in Start, then buttons start background
 * playback, pass a loop index that rises by one per press starting at 1, and play the event stage.
 */
using UnityEngine;

public class BackgroundTest : MonoBehaviour {

    public StageManager manager;
    int index = 1;
    int loopIndex = 1;
	// Use this for initialization
	void Start () {
        manager.Init();
	}

    private void OnGUI()
    {
        if(GUILayout.Button("Start"))
        {
            manager.PlayBackground();
        }

        if(GUILayout.Button("Change Index"))
        {
            manager.SetChangeLoopIndex(loopIndex);
            loopIndex++;
        }

        if (GUILayout.Button("PlayEventStage"))
        {            
            manager.PlayEventStage();
            index++;
        }
    }


}
