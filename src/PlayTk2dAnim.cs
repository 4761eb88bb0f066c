using UnityEngine;

/// <summary>
/// Inspector toggles that play or stop the attached sprite animation once and then clear
/// themselves.
/// </summary>
public class PlayTk2dAnim : MonoBehaviour 
{
	public bool play = false;
	public bool stop = false;

	private tk2dSpriteAnimator spriteAnim;

	// Use this for initialization
	void Start() 
	{
		spriteAnim = GetComponent<tk2dSpriteAnimator>();
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (play == true)
		{
			spriteAnim.Play();
			play = false;
		}

		// When both are set in the same frame, the stop runs second and wins.
		if (stop == true)
		{
			spriteAnim.Stop();
			stop = false;
		}
	}
}
