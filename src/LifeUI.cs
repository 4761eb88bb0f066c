/*
 * Shows a life bar. Init sets the maximum and SetGauge stores the current value and its text.
 * LateUpdate redraws the bar from curLife divided by life and turns on the store button's Arrow
 * animation below 30 percent.
 */
using UnityEngine;

public class LifeUI : MonoBehaviour {
	
	public tk2dUIProgressBar		gauge;
	public GameObject				graph;

	public tk2dTextMesh				curHPText;
	public tk2dTextMesh				maxHPText;

	private float					life            = 10f;
	
	private float					curLife;
	/// <summary>
	/// Never assigned, so it stays 0 and UpdateUI runs on every frame with positive elapsed time.
	/// </summary>
	private readonly float			UPDATE_WAIT;
	private float					updateElapsed;

    public Animator                 storeBtnAnimator;

	public void Init(float maxGauge)
	{
		graph.gameObject.SetActive(true);

		gauge.Value = 0;
		life		= maxGauge;
		curLife		= 0;
		
		maxHPText.text = maxGauge.ToString();
        updateElapsed = 0;
	}

	/// <summary>
	/// Negative values are clamped to 0; the bar catches up on the next LateUpdate.
	/// </summary>
	public void SetGauge(float gauge)
	{
        if (gauge < 0)
            gauge = 0;
		curLife = gauge;
		curHPText.text  = gauge.ToString();
	}

	/// <summary>
	/// Sets the bar at once, with no clamping, and hides the graph when the ratio is 0 or less.
	/// </summary>
	public void SetGaugeImmidiat(float value)
    {
        curLife         = value;
		gauge.Value     = curLife / life;

        if (gauge.Value <= 0f)
            graph.gameObject.SetActive(false);
	}

    public void LateUpdate ()
    {
        updateElapsed += GameTimer.smoothDeltaTime;
        if (UPDATE_WAIT < updateElapsed)
        {
            updateElapsed -= UPDATE_WAIT;
            UpdateUI();
        }
    }
    /// <summary>
    /// Example: curLife 2 of life 10 gives 0.2 and sets Arrow. A ratio of exactly 0.3 leaves Arrow
    /// unchanged.
    /// </summary>
    private void UpdateUI()
	{
		gauge.Value = curLife / life;

        if (storeBtnAnimator.gameObject.activeSelf)
        {
            if (gauge.Value < 0.3f)
            {
                if (!storeBtnAnimator.GetBool("Arrow"))
                    storeBtnAnimator.SetBool("Arrow", true);
            }
            else if (gauge.Value > 0.3f)
            {
                if (storeBtnAnimator.GetBool("Arrow"))
                    storeBtnAnimator.SetBool("Arrow", false);
            }
        }
	}
}
