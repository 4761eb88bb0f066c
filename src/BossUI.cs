using UnityEngine;

/// <summary>
/// Boss life gauge. Init(0) on hide leaves an empty gauge.
/// </summary>
public class BossUI : MonoBehaviour {

	public tk2dUIProgressBar		gauge;

	private float					maxLife;

	public void Init(float maxLife)
	{
		this.maxLife = maxLife;

		if (gauge != null)
		{
			gauge.Value = (maxLife > 0f) ? 1f : 0f;
		}
	}

	public void SetHP(float life)
	{
		if (gauge == null)
			return;

		gauge.Value = (maxLife > 0f) ? Mathf.Clamp01(life / maxLife) : 0f;
	}
}
