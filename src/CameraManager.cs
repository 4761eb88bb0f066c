/*
 * Loading screen and camera switch, reached through a static Instance set in Awake. ShowLoading
 * toggles the loading screen and resets its progress to 0. SetLoadingPercent adds to the progress,
 * caps it at 100 and mirrors it in the percent text and the bar width.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance
	{
		get
		{
			return instance;
		}
	}
	private static CameraManager instance = null;
	public GameObject loading;
	public GameObject loadingBar;

	public GameObject camera;
	public tk2dTextMesh loadingPercentText;
	public tk2dTextMesh headPhoneText;

	private float loadPercent = 0;

	/// <summary>
	/// Each Awake overwrites the instance, and the object starts hidden.
	/// </summary>
	void Awake()
	{
		instance = this;

		this.gameObject.SetActive(false);

		if(this.loading != null)
		{
			this.loading.SetActive(false);
		}
	}
	
	// Camera 기본 셋팅
	public void ShowCamera(bool show)
	{
        // Refuses to turn the camera off while the loading screen is showing.
        if (loading.activeSelf && show == false)
            return;
		this.camera.SetActive(show);
	}

	// 전체 로딩화면 셋팅 
	public void ShowLoading(bool show,bool cameraOff = true)
	{
        if (this.loading != null)
        {
            this.loading.SetActive(show);
            // 기본적으로 프리팹에서 로딩되는 값을 0으로 초기화
            this.loadPercent = 0f;
            this.SetLoadingPercent(this.loadPercent);
            this.headPhoneText.text = DataManager.Instance.GetString("ST_SOUND_INFO__0000001");
        }
		this.gameObject.SetActive(show);
        if(cameraOff)
            this.camera.SetActive(show);
	}

	public void SetLoadingPercent(float percent)
	{
		// Adds to the progress rather than setting it: two calls with 30 give 60.
		this.loadPercent += percent;
		// 로딩은 100%가 최대이므로
		if(this.loadPercent > 100f)
		{
			this.loadPercent = 100f;
		}

		// 퍼센트 텍스트
		this.loadingPercentText.text = ((int)this.loadPercent).ToString() + "%";

		// 바
		Vector3 loadingBarSize;
		if( this.loadingBar != null)
		{
			loadingBarSize = this.loadingBar.transform.localScale;
			// Full progress maps to an x scale of 30: 50 percent gives 15, and 0 is raised to 1.
			loadingBarSize.x = this.loadPercent * 30f / 100f;	// 원래값이 30
			if(loadingBarSize.x <= 0)
			{
				loadingBarSize.x = 1;
			}
			this.loadingBar.transform.localScale = loadingBarSize;
		}
	}
}
