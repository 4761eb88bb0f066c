using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Element types match what HFParticleSystem.Create and HFSpriteSystem.Create return.
/// </summary>
public class Effect
{
	public List<GameObject> particles = new List<GameObject>();
	public List<tk2dSpriteAnimator> sprites = new List<tk2dSpriteAnimator>();
	
	public Effect()
	{

	
	}
	
}
