/*
 * Hands a particle or tk2d sprite effect back to HFEffectManager's pools once it has finished
 * playing. Each enable arms a one-time check in the next Update, which schedules OnStop after the
 * longest non-looping play time. OnStop stops, pools and deactivates the object, so the next
 * enable starts the cycle again.
 */
using UnityEngine;

public class HFAutoRelease : MonoBehaviour 
{
	private ParticleSystem particleSys;
	private tk2dSpriteAnimator spriteAni;

	private bool isActive = false;

	void Awake()
	{
		particleSys = GetComponent<ParticleSystem>();
		spriteAni = GetComponent<tk2dSpriteAnimator>();
	}
	
	void OnEnable()
	{
		isActive = true;
	}

	void Update () 
	{
		if (isActive)
		{
			float tempDuration = 0f;
			
			if (particleSys != null)
			{
				if (particleSys.loop != true)
					tempDuration = particleSys.duration;
			}
			
			if (spriteAni != null)
			{
				if (spriteAni.CurrentClip != null)
				{
					if (spriteAni.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop &&
					  	spriteAni.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.LoopSection &&
						spriteAni.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.RandomLoop)
					{
						// Clip length in seconds, e.g. 12 frames at 24 fps gives 0.5.
						float spriteTime = spriteAni.CurrentClip.frames.Length / spriteAni.CurrentClip.fps;
						if (tempDuration < spriteTime)
							tempDuration = spriteTime;
					}
				}
			}
			
			// If every part loops, the delay stays 0.
			Invoke("OnStop", tempDuration);
			isActive = false;
		}
	}

	void OnStop()
	{
		if (particleSys != null)
		{
			particleSys.Stop();
			particleSys.Clear();
			HFEffectManager.Instance.SetReUseParticleObj(name, particleSys.gameObject);
		}

		if (spriteAni != null)
		{
			spriteAni.StopAndResetFrame();
			HFEffectManager.Instance.SetReUseSpriteObj(name, spriteAni);
		}
		
		gameObject.SetActive(false);
	}
}
