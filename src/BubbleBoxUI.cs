/*
 * Types a string into a text mesh a few characters at a time and calls a callback after the user
 * has read it. A first click shows the whole text, and a later click after the text is complete
 * ends it.
 */
using System;
using System.Collections;
using UnityEngine;


public class BubbleBoxUI : MonoBehaviour
{
	public bool IsPlay
	{
		get
		{
			return this.isPlay;
		}
	}
	
	public void Play(string str, Action endDelegate)
	{
		this.endDelegate = endDelegate;
		base.StartCoroutine(this.StringAni(str));
	}
	
	private IEnumerator StringAni(string str)
	{
		this.text.text = string.Empty;
		this.arrow.SetActive(false);
		long lastTime = DateTime.Now.Ticks;
		// step counts down in DateTime ticks; 500000 ticks is 50 ms per character. Starting at -1
		// reveals text on the first frame.
		long step = -1L;
		string sentence = str;
		// Starting at 1 means the first reveal shows two characters.
		int stringCount = 1;
		for (;;)
		{
			step -= DateTime.Now.Ticks - lastTime;
			lastTime = DateTime.Now.Ticks;
			if (step < 0L)
			{
				step = 500000L;
				if (stringCount < sentence.Length)
				{
					stringCount++;
					this.text.text = sentence.Substring(0, stringCount);
					if (stringCount == sentence.Length)
					{
						this.arrow.SetActive(true);
					}
				}
			}
			if (Input.GetMouseButtonDown(0))
			{
				// For an empty string, the first click only shows the arrow, and a second click
				// ends the loop.
				if (stringCount != sentence.Length)
				{
					stringCount = sentence.Length;
					this.text.text = sentence;
					this.arrow.SetActive(true);
				}
				else
				{
					this.text.text = sentence;
					this.arrow.SetActive(false);
					break;
				}
			}
			yield return 0;
		}
		this.endDelegate();
		yield break;
	}

	public tk2dTextMesh text;

	public GameObject arrow;

	private Action endDelegate;

	private bool isPlay;
}
