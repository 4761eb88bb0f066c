using UnityEngine;

/// <summary>
/// Life bar child of an enemy. Init hides it; the enemy shows it on the first hit.
/// </summary>
public class EnemyLifeUI : MonoBehaviour {

	public tk2dUIProgressBar		gauge;

	private int						maxLife;

	public void Init(int life)
	{
		maxLife = life;

		if (gauge != null)
		{
			gauge.Value = (maxLife > 0) ? 1f : 0f;
		}

		Show(false);
	}

	public void SetHP(int life)
	{
		if (life < 0)
			life = 0;

		if (gauge == null)
			return;

		gauge.Value = (maxLife > 0) ? Mathf.Clamp01((float)life / (float)maxLife) : 0f;
	}

	public void Show(bool show)
	{
		gameObject.SetActive(show);
	}
}
