/*
 * Copies Time.time and smoothDeltaTime into statics each Update; Pause sets timeScale to 0 or 1,
 * hides the popup block box on resume and passes the state to the unit manager.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour
{
	public static float time;
	static bool pause = false;
	public static float smoothDeltaTime;

	public static bool Pause
	{
		get { return pause; }
		set
		{
			pause = value;
			if (value == true)
			{
				Time.timeScale = 0;
			}
			else
			{
				Time.timeScale = 1;
				if(PopupManager.Instance != null)
				{
					PopupManager.Instance.ShowBlockBox(false);
				}
				
			}
			if(UnitControlManager.Instance != null)
			{
				UnitControlManager.Instance.SetSkillCoolTimePuse(value);
			}
		}		
	}

	void Update()
	{
		smoothDeltaTime = Time.smoothDeltaTime;
		time = Time.time;
	}
}
