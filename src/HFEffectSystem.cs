/*
 * Serializable bundle of an effect name with its particle and sprite template lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class HFEffectSystem
{
	public string effectName;
	public List<HFParticleSystem> hfParticleSystems;
	public List<HFSpriteSystem> hfSpriteSystems;

	public HFEffectSystem()
	{
	}
}
