/*
 * Plays the star upgrade effect for one pilot. Render stores the character index and shows only
 * that pilot object, and it must run before StarUpAnimStart reads that index. StarUpAnimStart
 * shows one star object per held star, starts the main animator and, after 1.23 s, triggers "Star"
 * plus the last shown star's index. OnStarPopup hides the stars and starts the star state popup
 * coroutine on the saved StoreCover prefab. WinkState swaps each eye object with its wink.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StarUpgradeAction : MonoBehaviour {

	[Serializable]
	public class AnimStar
	{
		public GameObject parent;
		public Animator[] anim;
		public GameObject[] Obj;
	}

	[Serializable]
	public class EyeWink{
		public GameObject eye;
		public GameObject wink;
	}
	
	//======================================================================
	//	Inspector Value
	//======================================================================
	public Animator starUpAnim;
	public GameObject[] pilot;
	public AnimStar animStar;
	public EyeWink[] eyeWink;

	//======================================================================
	//	Initialize
	//======================================================================
	int initIndex = 0;

	public void Render(int index)
	{
		initIndex = index;
		for(int i = 0 ; i < pilot.Length ; i++) {
			if(i == initIndex) {
				pilot[i].SetActive(true);
			}
			else {
				pilot[i].SetActive(false);
			}
		}
	}
	//======================================================================
	//	Function
	//======================================================================

	//비주얼 액션
	public void StarUpAnimStart()
	{
		DataManager dataMgr = DataManager.Instance;
		DataTable dataTable = dataMgr.dataTable;

		// Ends as the last index below both starCount and the anim count, or 0 with no stars. For
		// example, 3 stars give index 2 and trigger "Star2".
		int index = 0;
        int starCount = dataMgr.GetAccountData.GetFindCharacterStarCount(dataTable.st_character[initIndex].Index);
		
		for(int i = 0 ; i < animStar.anim.Length; i++)
		{
			if(i < starCount) {
				index = i;
					
				animStar.Obj[i].gameObject.SetActive(true);
			}
			else {
				animStar.Obj[i].gameObject.SetActive(false);
			}
		}

		starUpAnim.SetTrigger("Start");

		StartCoroutine(StarStart(index));
	}

	IEnumerator StarStart(int index)
	{
		yield return new WaitForSeconds(1.23f);
		
		animStar.parent.gameObject.SetActive(true);
		// The trigger name is built from the index, so each anim entry needs a matching "StarN"
		// trigger.
		animStar.anim[index].SetTrigger("Star" + index);
	}

	//팝업을 온시키기
	void OnStarPopup()
	{
		animStar.parent.gameObject.SetActive(false);

		// Looks up the stored StoreCover prefab and runs the star state popup coroutine on it.
		GameObject storeCover = PopupManager.Instance.FindSavePrefab("StoreCover");
		StoreCoverPopup coverPopup = storeCover.GetComponent<StoreCoverPopup>();
		StartCoroutine(coverPopup.stateMgr.CallStarStatePopupActive());
	}

	/// <summary>
	/// 윙크 상태
	/// </summary>
	public void WinkState(bool show)
	{
		// Each pair shows either its wink object or its eye object, never both.
		for(int i = 0 ; i < eyeWink.Length ; i++) {
			eyeWink[i].wink.SetActive(show);
			eyeWink[i].eye.SetActive(!show);
		}
	}
}
