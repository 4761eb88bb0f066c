/*
 * Pools and plays named effects built from particle-system parts and tk2d sprite parts. Init must
 * run first: it registers each configured HFEffectSystem by effectName and pre-creates one
 * inactive instance of every part into queues keyed by the hash of the object's name. PlayEffect
 * takes instances from those queues or creates new ones, then places and starts them. It either
 * hands back an Effect handle for StopEffect or leaves release to HFAutoRelease, which calls the
 * public SetReUse methods. Finished handles are recycled through effectsQueue, and ReleaseAll
 * destroys whatever sits in the pools.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HFEffectManager : MonoBehaviour 
{
	private static HFEffectManager _Instance;
	public static HFEffectManager Instance
	{
		get { return _Instance; }
		private set { _Instance = value; }
	}

	/// <summary>
	/// Set up in the inspector; entries can be found by name only after Init.
	/// </summary>
	public List<HFEffectSystem> hfEffectSystems;

	/// <summary>
	/// Filled by Init; a later system with the same effectName replaces an earlier one.
	/// </summary>
	private Dictionary<string, HFEffectSystem> dicHFEffectSystems = new Dictionary<string, HFEffectSystem>();

	// 시스템 파티클 Area
	private Dictionary<int, Queue<GameObject>> dicReuseParticleObjs = new Dictionary<int, Queue<GameObject>>();
	// Sprite Area
	private Dictionary<int, Queue<tk2dSpriteAnimator>> dicReuseSpriteObjs = new Dictionary<int, Queue<tk2dSpriteAnimator>>();

	/// <summary>
	/// Empty Effect handles given back by StopEffect, reused by the next PlayEffect that needs a
	/// handle; Init empties it.
	/// </summary>
	private Queue<Effect> effectsQueue = new Queue<Effect>();
	
	
	/// <summary>
	/// The first instance wins; a later one removes only this component and leaves its GameObject
	/// in place.
	/// </summary>
	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Only the registered instance clears the static reference, so destroying a rejected duplicate
	/// leaves the singleton intact.
	/// </summary>
	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Init 으로 리턴을 주면 메모리 DownSize 에 어려움 발생할 수 있기 때문에 Coroutine 으로 제작
	/// </summary>
	/// <returns>The particle effect.</returns>
	/// <param name="name">Name.</param>
	/// <param name="count">Count.</param>
	public IEnumerator PrepareParticleEffect(string name, int count)
	{
		if (hfEffectSystems == null)	{ yield break; }
		if (count <= 0)	{ yield break; }
		
		HFEffectSystem effectSystem = null;
		if (dicHFEffectSystems.ContainsKey(name))
		{
			effectSystem = dicHFEffectSystems[name];
		}
		if (effectSystem == null)	{ yield break; }
		
		// Adds count extra pooled instances of each particle part, one per frame; e.g. count 3
		// with two parts makes 6 objects over 9 yields. Sprite parts are not prepared here.
		for	(int j = 0; j < count; ++j)
		{
			for (int i = 0; i < effectSystem.hfParticleSystems.Count; ++i)
			{
				if (effectSystem.hfParticleSystems[i] == null)	{ continue; }
				
				GameObject particleObj = effectSystem.hfParticleSystems[i].Create(i);
				particleObj.particleSystem.Stop();
				particleObj.particleSystem.Clear();
				particleObj.SetActive(false);
				SetReUseParticleObj(particleObj.particleSystem.name, particleObj);
				
				yield return null;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Places and starts every part of the named effect; returns null when autoRelease is true,
	/// otherwise an Effect holding every particle and sprite played, for StopEffect.
	/// </summary>
	public Effect PlayEffect(string name, bool autoRelease, Transform inParent, Vector3 pos, Vector3 rotate, Vector3 scale)
	{
		if (hfEffectSystems == null)	{ return null; }
		
		HFEffectSystem effectSystem = null;
		if (dicHFEffectSystems.ContainsKey(name))
		{
			effectSystem = dicHFEffectSystems[name];
		}
		
		if (effectSystem == null)	{ return null; }
		
		Effect returnEffect = null;
		
		// With autoRelease nothing tracks the parts here, so they return to the pools only through
		// SetReUse calls made elsewhere, such as HFAutoRelease.OnStop.
		if (autoRelease == false)
		{
			if (effectsQueue.Count > 0)
			{
				returnEffect = effectsQueue.Dequeue();
			}
			else
			{
				returnEffect = new Effect();
			}
		}
		
		for (int i = 0; i < effectSystem.hfParticleSystems.Count; ++i)
		{
			if (effectSystem.hfParticleSystems[i] == null)	{ continue; }
			if (effectSystem.hfParticleSystems[i].particleSystem == null)	{ continue; }
			
			GameObject particleObj = GetReUseParticleObj(effectSystem.hfParticleSystems[i].particleSystem.name);
			
			if (particleObj == null)
			{
				particleObj = effectSystem.hfParticleSystems[i].Create(i);
			}

			// An instance still parented to a different transform is left where it is and replaced
			// by a fresh one; the replaced object is not re-queued.
			if (particleObj.transform.parent != null && particleObj.transform.parent != inParent)
			{
				// Parent 가 변하게 되면 새로운 Particle 을 뿌린다.
				particleObj = effectSystem.hfParticleSystems[i].Create(i);
			}
			
			if (autoRelease == false)
			{
				returnEffect.particles.Add(particleObj);
			}

			if (particleObj != null)
			{
				// With a null inParent the object keeps its current parent, normally none for
				// pooled objects, since SetReUseParticleObj detaches them.
				if (inParent != null)
				{
					particleObj.transform.parent = inParent;
				}
				
				// Position is in world space while scale is local, so scale multiplies with the
				// new parent's scale.
				particleObj.transform.position = pos;
				particleObj.transform.Rotate(rotate);
				particleObj.transform.localScale = scale;
				
				particleObj.SetActive(true);
				particleObj.particleSystem.Play();
			}
		}
		
		for (int i = 0; i < effectSystem.hfSpriteSystems.Count; ++i)
		{
			if (effectSystem.hfSpriteSystems[i] == null)	{ continue; }
			
			tk2dSpriteAnimator spriteAni = GetReUseSpriteObj(effectSystem.hfSpriteSystems[i].spriteAnimator.name);
			
			if (spriteAni == null)
			{
				spriteAni = effectSystem.hfSpriteSystems[i].Create(i);
			}
			
			if (spriteAni.transform.parent != null && spriteAni.transform.parent != inParent)
			{
				// Parent 가 변하게 되면 새로운 SpriteAni 을 뿌린다.
				spriteAni = effectSystem.hfSpriteSystems[i].Create(i);
			}
			
			spriteAni.gameObject.SetActive(true);
			
			if (inParent != null)
			{
				spriteAni.transform.parent = inParent;
			}
			
			spriteAni.transform.position = pos;
			// Rotation is reset first so the requested angles apply from identity instead of
			// adding to the rotation left by a previous use.
			spriteAni.transform.rotation = Quaternion.identity;
			spriteAni.transform.Rotate(rotate);
			spriteAni.transform.localScale = scale;
			
			// Stop before Play restarts the clip from its first frame even if it was still
			// running.
			spriteAni.Stop();
			spriteAni.Play();
			
			if (autoRelease == false)
			{
				returnEffect.sprites.Add(spriteAni);
			}
		}
		
		// Null when autoRelease is true or the effect name is not registered.
		return returnEffect;
	}

	public void StopEffect(Effect effect)
	{
		// A null handle, such as the one returned for autoRelease, is ignored.
		if (effect == null)	{ return; }

		// Every part goes back to its pool under its object name, then the handle is emptied and
		// recycled. Callers must not keep using an Effect after passing it here, since a later
		// PlayEffect may hand it out again.
		foreach (GameObject particle in effect.particles)
		{
			if (particle != null)
			{
				SetReUseParticleObj(particle.name, particle.gameObject);
			}
		}
		
		foreach (tk2dSpriteAnimator sprite in effect.sprites)
		{
			if (sprite != null)
			{
				SetReUseSpriteObj(sprite.name, sprite);
			}
		}
		
		effect.particles.Clear();
		effect.sprites.Clear();
		
		effectsQueue.Enqueue(effect);
	}

	public void ReleaseAll()
	{
		// Only pooled, idle instances are destroyed; objects that are still playing stay alive.
		// The dictionaries are set to null: the SetReUse methods recreate them on the next return,
		// and meanwhile the Get methods return null, so PlayEffect creates new objects.
		if (dicReuseParticleObjs != null)
		{
			foreach (Queue<GameObject> queue in dicReuseParticleObjs.Values)
			{
				while (queue.Count > 0)
				{
					DestroyImmediate(queue.Dequeue());
				}
				queue.Clear();
			}
			dicReuseParticleObjs.Clear();
			dicReuseParticleObjs = null;
		}

		if (dicReuseSpriteObjs != null)
		{
			foreach (Queue<tk2dSpriteAnimator> queue in dicReuseSpriteObjs.Values)
			{
				while (queue.Count > 0)
				{
					tk2dSpriteAnimator spriteAni = queue.Dequeue();
					if (spriteAni != null)
					{
						DestroyImmediate(spriteAni.gameObject);
					}
				}
				queue.Clear();
			}
			dicReuseSpriteObjs.Clear();
			dicReuseSpriteObjs = null;
		}
	}





	private bool CheckReUseParticleObj(string key, GameObject particleObj)
	{
		if (dicReuseParticleObjs == null)	{ return false; }
		// Reports whether this exact object is already queued under the key; Contains scans the
		// queue linearly.
		if (dicReuseParticleObjs.ContainsKey(key.GetHashCode()) == false)	{ return false; }
		return dicReuseParticleObjs[key.GetHashCode()].Contains(particleObj);
	}

	public void SetReUseParticleObj(string key, GameObject particleObj)
	{
		if (dicReuseParticleObjs == null)
		{
			dicReuseParticleObjs = new Dictionary<int, Queue<GameObject>>();
		}
		
		// Keys are string hash codes, so two names with equal hashes share one queue.
		if (dicReuseParticleObjs.ContainsKey(key.GetHashCode()) == false)
		{
			dicReuseParticleObjs.Add(key.GetHashCode(), new Queue<GameObject>());
		}
		
		// Detaching keeps pooled objects alive when their former parent is destroyed and clears
		// them for the parent check in PlayEffect.
		if (particleObj.transform.parent != null)
		{
			particleObj.transform.parent = null;
		}
		
		particleObj.SetActive(false);
		dicReuseParticleObjs[key.GetHashCode()].Enqueue(particleObj);
	}

	private GameObject GetReUseParticleObj(string key)
	{
		if (dicReuseParticleObjs == null)	{ return null; }
		if (dicReuseParticleObjs.ContainsKey(key.GetHashCode()) == false)	{ return null; }
		if (dicReuseParticleObjs[key.GetHashCode()] == null)	{ return null; }
		// Null means no pooled instance is available, and PlayEffect then creates one.
		if (dicReuseParticleObjs[key.GetHashCode()].Count <= 0)	{ return null; }
		
		return dicReuseParticleObjs[key.GetHashCode()].Dequeue();
	}
	
	private bool CheckReUseSpriteObj(string key, tk2dSpriteAnimator spriteAni)
	{
		if (dicReuseSpriteObjs == null)	{ return false; }
		if (dicReuseSpriteObjs.ContainsKey(key.GetHashCode()) == false)	{ return false; }
		return dicReuseSpriteObjs[key.GetHashCode()].Contains(spriteAni);
	}

	public void SetReUseSpriteObj(string key, tk2dSpriteAnimator spriteAni)
	{
		if (dicReuseSpriteObjs == null)
		{
			dicReuseSpriteObjs = new Dictionary<int, Queue<tk2dSpriteAnimator>>();
		}
		
		if (dicReuseSpriteObjs.ContainsKey(key.GetHashCode()) == false)
		{
			dicReuseSpriteObjs.Add(key.GetHashCode(), new Queue<tk2dSpriteAnimator>());
		}
		
		if (spriteAni.transform.parent != null)
		{
			spriteAni.transform.parent = null;
		}

        // Stops a clip that may still be running before the object is hidden and queued.
        if (spriteAni != null) spriteAni.Stop();
		spriteAni.gameObject.SetActive(false);
		dicReuseSpriteObjs[key.GetHashCode()].Enqueue(spriteAni);
	}

	private tk2dSpriteAnimator GetReUseSpriteObj(string key)
	{
		if (dicReuseSpriteObjs == null)	{ return null; }
		if (dicReuseSpriteObjs.ContainsKey(key.GetHashCode()) == false)	{ return null; }
		if (dicReuseSpriteObjs[key.GetHashCode()] == null)	{ return null; }
		if (dicReuseSpriteObjs[key.GetHashCode()].Count <= 0)	{ return null; }

		return dicReuseSpriteObjs[key.GetHashCode()].Dequeue();
	}

    public void Init()
    {
        // Each call adds one more pooled instance per part and never empties existing pools, so
        // calling it twice doubles the prepared set.
        if (hfEffectSystems == null) { return; }

        for (int j = 0; j < hfEffectSystems.Count; ++j)
        {
            if (hfEffectSystems[j] == null) { continue; }

            for (int i = 0; i < hfEffectSystems[j].hfParticleSystems.Count; ++i)
            {
                if (hfEffectSystems[j].hfParticleSystems[i] == null) { continue; }

                GameObject particleObj = hfEffectSystems[j].hfParticleSystems[i].Create(j);
                if (particleObj == null) { continue; }
                particleObj.particleSystem.Stop();
                particleObj.particleSystem.Clear();
                particleObj.SetActive(false);
                SetReUseParticleObj(particleObj.particleSystem.name, particleObj);
            }

            for (int i = 0; i < hfEffectSystems[j].hfSpriteSystems.Count; ++i)
            {
                if (hfEffectSystems[j].hfSpriteSystems[i] == null) { continue; }

                tk2dSpriteAnimator spriteAni = hfEffectSystems[j].hfSpriteSystems[i].Create(j);
                if (spriteAni == null) { continue; }
                spriteAni.StopAndResetFrame();
                spriteAni.gameObject.SetActive(false);
                SetReUseSpriteObj(spriteAni.name, spriteAni);
            }

            // Registration comes after pooling, so a system whose parts all fail to create can
            // still be played by name.
            dicHFEffectSystems[hfEffectSystems[j].effectName] = hfEffectSystems[j];
        }

        // Recycled handles are dropped; handles still held by callers stay valid until they are
        // passed to StopEffect.
        effectsQueue.Clear();
    }
}
