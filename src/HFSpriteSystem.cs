/*
 * Holds a tk2dSpriteAnimator template; Create stores the index, clones the animator's GameObject
 * at its position, unrotated, and returns the clone's animator.
 */
using UnityEngine;
using System;

[System.Serializable]
public class HFSpriteSystem
{
	public tk2dSpriteAnimator spriteAnimator;

	int myIndex = -1;

	
	public HFSpriteSystem()
	{
	}

	public tk2dSpriteAnimator Create( int iIndex )
	{
		// Set before the null check, so GetIndex reflects it even when nothing is created.
		myIndex = iIndex;
		if( null == spriteAnimator )
			return null;

		GameObject go = GameObject.Instantiate( spriteAnimator.gameObject , spriteAnimator.transform.position , Quaternion.identity ) as GameObject;
		go.name = spriteAnimator.gameObject.name;
		return go.GetComponent<tk2dSpriteAnimator>();
	}

	public int GetIndex()
	{
		return myIndex;
	}
}
