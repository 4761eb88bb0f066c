/*
 * Serializable per-sound state: an AudioSource with pause flag, time, sound type, fade settings
 * and a hidden orignVolum value.
 */
using UnityEngine;
using System;

[Serializable]
public class SoundSource {

	public AudioSource audio;
	public bool bPause = false;
	public float time;
	public eSoundType type = eSoundType.FX;

	public eFadeType fadeType = eFadeType.NORMAL;
	public float fadeTime = 0.0f;

	public float CurrentFadeTime { get; set; }

	[HideInInspector]
	public float orignVolum = 0.0f;
}
