/*
 * Scrolls each layer of one background piece vertically at its own speed, and Init snaps the
 * layers back to the local positions cached in Awake. GameBackground stacks these pieces by their
 * height and calls Init and anim.Play when it reuses one.
 */
using UnityEngine;

public class BackgroundNode : MonoBehaviour 
{
	public Animation anim;
	

	#region Serialize Fields
	public float height = 0;
	public Transform[] layer;
	public float[] layerSpeed;
	#endregion Serialize Fields
	
	#region Member Variables
	
	#endregion Member Variables

	
	#region Unity Base
	private Vector3[] iniPositionArray;

	void Awake () 
	{
		iniPositionArray = new Vector3[layer.Length];
		for(int i = 0; i < layer.Length; i++)
		{
			iniPositionArray[i] = layer[i].transform.localPosition;
		}

		anim = animation;
	}
	#endregion Unity Base

	#region Functions - Override
	
	public void Init()
	{
		for(int i = 0; i < layer.Length; i++)
		{
			layer[i].localPosition = iniPositionArray[i];
		}
	}
	
	#endregion Functions - Override
	
	#region Functions - Custom
	
	#endregion Functions - Custom

	void LateUpdate()
	{
			for(int i = 0; i < layer.Length; ++i)
			{
				// layerSpeed is indexed in step with layer, so it needs at least as many entries
				// as layer.
				if(layerSpeed[i] == 0)	continue;
					
				Vector3 vec = layer[i].localPosition;
				vec.y += layerSpeed[i] * GameTimer.smoothDeltaTime;
				layer[i].localPosition = vec;
			}
	}
}
