using UnityEngine;

/// <summary>
/// Field types match what HFParticleSystem.Create and HFSpriteSystem.Create return.
/// </summary>
public class Effect
{
	public GameObject particle;
	public tk2dSpriteAnimator sprite;
	
	public Effect()
	{

	
	}
	
}
