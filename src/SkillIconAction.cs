/// 스킬 아이콘 연출

using UnityEngine;

public class SkillIconAction : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns the most recently awoken instance.
	/// </summary>
	private static SkillIconAction instance = null;
	public static SkillIconAction Instance { get { return instance; } }

	public Animator animator;
	public tk2dSprite skillIcon;

	private float duration = 0f;
	private bool isActive = false;
	private bool isPlay = false;

	void Awake ()
	{
		instance = this;
	}

	void Update ()
	{
		if (isActive)
			IconAction ();
	}

	public void SkillCoolTime (bool start)
	{
		isActive = start;
	}

	/// <summary>
	/// Given a nonzero frame time, one play lasts two frames. The first resets duration to 0 and
	/// sets IsBool; the second makes duration negative, clears IsBool, sets speed 1.5 and
	/// deactivates the icon.
	/// </summary>
	private void IconAction ()
	{
		duration -= GameTimer.smoothDeltaTime;

		if (!isPlay) {
			isPlay = true;
			duration = 0f;
			animator.SetBool ("IsBool", true);
		}

		if (animator.GetBool ("IsBool") && duration < 0f) {
			isActive = false;
			isPlay = false;
			animator.speed = 1.5f;
			animator.SetBool ("IsBool", false);
		}
	}

	public void IconSprite (int index)
	{
		// Indices other than 0 and 1 leave the sprite unchanged.
		switch (index) {
		case 0:
			skillIcon.SetSprite ("skill_Icon_lionvoice");
			break;
		case 1:
			skillIcon.SetSprite ("skill_Icon_gigan");
			break;
		}

	}
}
