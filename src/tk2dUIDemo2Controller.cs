/*
 * Steps a tk2d UI layout through a fixed list of bounds, animating each resize over 0.15 seconds.
 * Start puts the layout's own starting bounds in the first slot. LateUpdate resets the last slot
 * every frame to the camera's current screen extents.
 */
using UnityEngine;
using System.Collections;

public class tk2dUIDemo2Controller : tk2dUIBaseDemoController
{    
    public tk2dUILayout windowLayout;
	int currRect = 0;
	
	// Screen-relative offsets and sizes
	Vector3[] minOffsets = new Vector3[] { 
		Vector3.zero, 						// center
		new Vector3(-0.8f, -0.7f, 0), 		// left
		new Vector3(-0.9f, -0.9f, 0), 		// bottom left
		new Vector3(-1, -0.9f, 0), 			// bottom right
		new Vector3(-1.0f, -1.0f, 0), 		// full screen
		Vector3.zero };						// center
	
	/// <summary>
	/// Entries pair with minOffsets by index, so both arrays must keep the same length.
	/// </summary>
	Vector3[] maxOffsets = new Vector3[] { 
		Vector3.one, 						// center
		new Vector3(0.8f, 0.7f, 0), 		// left
		new Vector3(0.9f, 0.9f, 0), 		// bottom left
		new Vector3(0.6f, 0.7f, 0), 		// bottom right
		new Vector3(1.0f, 1.0f, 0), 		// fullscreen
		Vector3.one };						// center
		
	
	/// <summary>
	/// Cleared while a resize runs, so calls that come during the animation are ignored.
	/// </summary>
	bool inEvent = true;
	
	void Start()
	{
        minOffsets[0] = windowLayout.GetMinBounds();
        maxOffsets[0] = windowLayout.GetMaxBounds();
	}
	
	IEnumerator NextButtonPressed()
	{
		if (inEvent == true)
		{
			inEvent = false;
			
			// With six entries, index 5 wraps back to 0.
			currRect = (currRect + 1) % minOffsets.Length;

			yield return StartCoroutine(coResizeLayout(windowLayout, minOffsets[currRect], maxOffsets[currRect], 0.15f ));
            inEvent = true;
		}
	
	}
	
	void LateUpdate()
	{
		// The last slot follows the screen, so stepping to it fits the window to the current
		// screen size.
		int last = minOffsets.Length - 1;
		minOffsets[last].Set (tk2dCamera.Instance.ScreenExtents.xMin, tk2dCamera.Instance.ScreenExtents.yMin, 0);
		maxOffsets[last].Set (tk2dCamera.Instance.ScreenExtents.xMax, tk2dCamera.Instance.ScreenExtents.yMax, 0);
	}
}
