/*
 * Counts two text meshes up through random figures for half a second after the timer is reset. It
 * can also hide itself and open the item shop popup with the stage title turned off.
 */
using System.Collections;
using UnityEngine;

public class LineEffect : MonoBehaviour {

	public Animator animset;
	
	public tk2dTextMesh randomText1;
	public tk2dTextMesh randomText2;
		
	private float timer;
	private int randomValue;

	private void OnLineEffectActive() {
		timer = 0.0f;
		gameObject.SetActive(false);

		MainMenuScene.Instance.stageStepManager.StageTitleActive(false);
		GameObject obj = PopupManager.Instance.OpenPopup("ItemShop", 0, null, null, new object[] {"ST_LAUNCH_READY_SCENE_000006", "ST_LAUNCH_READY_SCENE_000001"});
		ItemControl itemControl = obj.GetComponent<ItemControl>();
		itemControl.ShowSprite(true, false, false);
	}

	void Update() {
		timer += GameTimer.smoothDeltaTime;		
		StartCoroutine(RandomText());
	}
	
	IEnumerator RandomText() {
		if(timer < 0.5f) {
			float templet = Random.Range(10000000.0f, 100000000.0f);
			// Lerp by timer keeps the shown value under half of a random figure between ten and
			// one hundred million. At timer 0.25 and a figure of 40,000,000, it shows 10,000,000.
			randomValue = (int)Mathf.Lerp(0, templet, timer);
			randomText1.text = randomValue.ToString();
			randomText2.text = randomValue.ToString();
			yield return 0;
		}
	}
}
