/*
 * Holds a ParticleSystem template; Create stores the given index, then clones the template's
 * GameObject at its position, unrotated, keeping its name.
 */
using UnityEngine;
using System;

[System.Serializable]
public class HFParticleSystem
{
	public ParticleSystem particleSystem;
	int myIndex = -1;

	
	public HFParticleSystem()
	{
	}


	public void OnStop()
	{
	}

	public GameObject Create( int iIndex )
	{
		// Stored before the null check, so GetIndex returns it even when Create returns null.
		myIndex = iIndex;
		if( null == particleSystem )
			return null;

		GameObject go = GameObject.Instantiate( particleSystem.gameObject , particleSystem.transform.position , Quaternion.identity ) as GameObject;
		go.name = particleSystem.gameObject.name;
		return go;
	}
	
	public int GetIndex()
	{
		return myIndex;
	}
}
