using UnityEngine;
using System.Collections;

/// <summary>
/// In-game skill charge panel: shows how many main-skill uses are left, counts down the skill's
/// cool time, and when no use is left swaps the skill button for a buy button that opens the
/// skill purchase popup. After the popup closes, a three-step countdown resumes play.
/// </summary>
public class ChainUI : MonoBehaviour
{
	public tk2dUIItem				skillBtn;
	public tk2dUIItem				skillBuyBtn;
	public tk2dTextMesh				chainStepText;
	public tk2dSprite				countText;
	public SkillPurchase			skillPurchase;

	private float					coolTime;

	/// <summary>
	/// Seconds left before the main skill can be used again; above 0 blocks it.
	/// </summary>
	public float CoolTime
	{
		get { return coolTime; }
		set { coolTime = value; }
	}

	private bool					pauseCoolCount = false;
	public bool PauseCoolCount
	{
		get { return pauseCoolCount; }
		set { pauseCoolCount = value; }
	}

	private bool					pauseSkillBuyCount = false;
	/// <summary>
	/// Holds the resume countdown on its current digit, as when the pause popup opens over it.
	/// </summary>
	public bool PauseSkillBuyCount
	{
		get { return pauseSkillBuyCount; }
		set { pauseSkillBuyCount = value; }
	}

	// One digit of the resume countdown, in unscaled seconds, since the game is paused.
	private const float				COUNT_STEP_TIME = 0.5f;

	public void Init()
	{
		coolTime			= 0f;
		pauseCoolCount		= false;
		pauseSkillBuyCount	= false;

		if(countText != null)
		{
			countText.gameObject.SetActive(false);
		}

		if(skillPurchase != null)
		{
			skillPurchase.gameObject.SetActive(false);
		}

		// Taken off first so that calling Init again does not hook the handlers twice.
		if(skillBtn != null)
		{
			skillBtn.OnClick -= OnSkillBtn;
			skillBtn.OnClick += OnSkillBtn;
		}

		if(skillBuyBtn != null)
		{
			skillBuyBtn.OnClick -= OnSkillBuyBtn;
			skillBuyBtn.OnClick += OnSkillBuyBtn;
		}
	}

	/// <summary>
	/// Shows the uses left. With none left the buy button replaces the skill button.
	/// </summary>
	public void SetChainStep(int step)
	{
		if(chainStepText != null)
		{
			chainStepText.text = step.ToString();
		}

		SetSkillBuyBtn(step <= 0);
	}

	public void SetSkillBuyBtn(bool show)
	{
		if(skillBuyBtn != null)
		{
			skillBuyBtn.gameObject.SetActive(show);
		}

		if(skillBtn != null)
		{
			skillBtn.gameObject.SetActive(!show);
		}
	}

	/// <summary>
	/// Counts the main skill's cool time down in game time. CoolTime is set before the first
	/// yield, so the skill is blocked from the frame it was used.
	/// </summary>
	public IEnumerator CoolCount()
	{
		coolTime = 0f;
		if(UnitControlManager.Instance != null &&
			UnitControlManager.Instance.MainCharacter != null &&
			UnitControlManager.Instance.MainCharacter.MainSkill != null)
		{
			coolTime = UnitControlManager.Instance.MainCharacter.MainSkill.CoolTime;
		}

		while(coolTime > 0f)
		{
			yield return null;

			if(pauseCoolCount)
			{
				continue;
			}

			coolTime -= GameTimer.smoothDeltaTime;
			if(coolTime < 0f)
			{
				coolTime = 0f;
			}
		}

		coolTime = 0f;
	}

	#region Buttons
	public void OnSkillBtn()
	{
		if(UnitControlManager.Instance == null)
		{
			return;
		}

		UnitControlManager.Instance.UseMainCharacterMainSkill();
	}

	/// <summary>
	/// Pauses play and opens the purchase popup. A buy refills the uses; closing, after a buy or
	/// not, starts the resume countdown.
	/// </summary>
	public void OnSkillBuyBtn()
	{
		if(skillPurchase == null || skillPurchase.gameObject.activeSelf)
		{
			return;
		}

		if(GameSceneManager.Instance != null && GameSceneManager.Instance.StageEnd)
		{
			return;
		}

		if(countText != null && countText.gameObject.activeSelf)
		{
			return;
		}

		GameTimer.Pause = true;
		if(InputManager.Instance != null)
		{
			InputManager.Instance.IsHold = true;
		}

		skillPurchase.Open(OnSkillBuy, OnSkillPurchaseClose);
	}

	void OnSkillBuy()
	{
		if(UnitControlManager.Instance == null)
		{
			return;
		}

		UnitControlManager.Instance.ResetChainGage();
	}

	void OnSkillPurchaseClose()
	{
		if(countText != null && countText.gameObject.activeSelf)
		{
			return;
		}

		StartCoroutine(SkillBuyCount());
	}

	/// <summary>
	/// Shows 3, 2, 1 and then resumes play. Unscaled time is used because the game is paused;
	/// while PauseSkillBuyCount is set the digit holds.
	/// </summary>
	IEnumerator SkillBuyCount()
	{
		int countdown = 3;
		if(countText != null)
		{
			countText.gameObject.SetActive(true);
			countText.SetSprite("d" + countdown.ToString());
		}

		float stepStart = Time.realtimeSinceStartup;
		while(countdown > 0)
		{
			yield return null;

			if(pauseSkillBuyCount)
			{
				stepStart = Time.realtimeSinceStartup;
				continue;
			}

			if(Time.realtimeSinceStartup - stepStart < COUNT_STEP_TIME)
			{
				continue;
			}

			stepStart = Time.realtimeSinceStartup;
			countdown--;
			if(countdown > 0 && countText != null)
			{
				countText.SetSprite("d" + countdown.ToString());
			}
		}

		if(countText != null)
		{
			countText.gameObject.SetActive(false);
		}

		GameTimer.Pause = false;
		if(InputManager.Instance != null)
		{
			InputManager.Instance.IsHold = false;
		}
	}
	#endregion
}
