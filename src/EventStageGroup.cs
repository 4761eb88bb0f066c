/*
 * Plays its StageNode children one after another, each for loopDelay seconds, wrapping back to the
 * first node. It calls the clear callback once the number of node switches reaches loopCount. Init
 * must run first to hide the nodes and store the callback. StartStage then plays node 0.
 */
using UnityEngine;

public class EventStageGroup : MonoBehaviour 
{
	#region Serialize Fields
	public StageNode[] nodeList;
	public int backGroundIndex;
	public int loopCount = 5;
	public float loopDelay = 1.0f;
	#endregion Serialize Fields
	
	#region Member Variables
	private int playCount;
	private float elapsed;
	private StageNode.OnStageNodeClearDelegate callback;
	
	public StageNode CurrentNode
	{
		get 
		{
			if(nodeList.Length > currentIndex)
				return nodeList[currentIndex];
			else 
				return null;
		}
	}
	
	private int currentIndex;
	#endregion Member Variables

	public void Init(StageNode.OnStageNodeClearDelegate onClear)
	{
		callback = onClear;

		for(int i = 0; i < nodeList.Length; ++i)
		{
			nodeList[i].gameObject.SetActive(false);
		}
		currentIndex = 0;
		elapsed = 0;
		playCount = 0;
	}	
	
	public void StartStage()
	{
		currentIndex = 0;
		elapsed = 0;
		playCount = 0;
		
		nodeList[currentIndex].gameObject.SetActive(true);
		nodeList[currentIndex].Init();
		nodeList[currentIndex].PlayStage();
	}

	void LateUpdate()
	{
		elapsed += GameTimer.smoothDeltaTime;
		if(elapsed > loopDelay)
		{
			elapsed -= loopDelay;
			
			nodeList[currentIndex].Release();
			nodeList[currentIndex].gameObject.SetActive(false);
			currentIndex++;
			
			if(currentIndex >= nodeList.Length)
				currentIndex = 0;

			// Example: with loopCount 5 there are five switches after StartStage, so six node
			// plays, and the callback fires on the sixth tick, about 6 s in with loopDelay 1.
			if(playCount == loopCount)
			{
				Release();

				if(callback != null)
				{
					callback();
				}
			}
			else
			{
				playCount++;
				nodeList[currentIndex].gameObject.SetActive(true);
				nodeList[currentIndex].Init();
				nodeList[currentIndex].PlayStage();
			}
		}
	}

	public void Release()
	{
		
	}
}
