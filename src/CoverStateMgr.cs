/*
 * Renders the store cover for one character row. It shows only that pilot's object, darkens it
 * when the account does not own the character, sets the name balloon and sprite, focuses the page
 * indicator, and lights one star for each star the account holds for that character. curIndex
 * keeps the last rendered row so the star state popup can later be opened for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoverStateMgr : MonoBehaviour {
	public tk2dSlicedSprite balloon;
	public tk2dTextMesh nameText;
	public tk2dSprite qrCode;
	public tk2dTextMesh statBtnText;
	public StarStatePopup starStatePopup;
	public Transform starBtnPos;
	public GameObject[] pilot;
	public GameObject[] star;
	private int curIndex;
	private int buyIndex;
	private StoreCoverPopup.POPUPTYPE popupType;
	private List<int> indexList;
	
	private bool starShow;
	public bool StarShow {
		get { return starShow; }
		set { starShow = value; }
	}

	public void Init(int index, StoreCoverPopup.POPUPTYPE type = StoreCoverPopup.POPUPTYPE.NONE, List<int> indexList = null) {
		popupType = type;
		this.indexList = indexList;
		Render(index);
	}
	
	/// <summary>
	/// 커버창 랜더.
	/// </summary>
	public void Render(int index) {
		// SetStar runs before StarShow is cleared here, so it sees the value StarShow held before
		// this call.
		curIndex = index;
		SetPilot(index);
		SetText(index);
		SetStar(index);
		StarShow = false;
	}
	
	/// <summary>
	/// 파일럿 리스트.
	/// </summary>
	private void SetPilot(int index) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		for(int i = 0; i < pilot.Length; i++) {
			if(i == index) {
				pilot[i].gameObject.SetActive(true);
				//현재 보유한 캐릭터인지 검사해서 검으면 소유하지 않은 캐릭터.
				if(!data.GetAccountData.FindCharacterFromList(st.st_character[i].Index)) {
					tk2dSprite[] sprites = pilot[i].GetComponentsInChildren<tk2dSprite>();
					foreach(tk2dSprite sprite in sprites) {
						sprite.color = Color.black;
					}
				} else {
					tk2dSprite[] sprites = pilot[i].GetComponentsInChildren<tk2dSprite>();
					foreach(tk2dSprite sprite in sprites) {
						sprite.color = Color.white;
					}
				}
			} else {
				pilot[i].gameObject.SetActive(false);
			}
		}
	}	

	/// <summary>
	/// 스프라이트와 이름.
	/// </summary>
	private void SetText(int index) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		qrCode.SetSprite(st.st_character[index].SpriteName);

		string tag = st.st_character[index].PilotName;
		string str = data.GetString(tag);
		data.GetInGameData.SetTextPopup(balloon, nameText, str);

		Indigator(index);	

		statBtnText.text = data.GetString("ST_PIOLOT_UPGRADE_000014");
	}
	
	/// <summary>
	/// 캐릭터 구매 또는 강화일 경우 인디게이터 포커싱.
	/// </summary>
	private void Indigator(int index) {
		// In upgrade mode, the indicator position is where index sits in indexList, so indexList
		// must be set. With indexList {2, 5, 7} and index 5, buyIndex becomes 1. An index that is
		// missing leaves buyIndex at its previous value.
		if(popupType == StoreCoverPopup.POPUPTYPE.UPGRADE) {
			for(int i = 0; i < indexList.Count; i++) {
				if(index == indexList[i]) {
					buyIndex = i;
				}								
			}
			MainMenuScene.Instance.indigator.SetActiveBtns(buyIndex);
		} else {
			MainMenuScene.Instance.indigator.SetActiveBtns(index);
		}
	}

	/// <summary>
	/// 별 표시 (구매한 캐릭터만).
	/// </summary>
	public void SetStar(int index) {
		if(StarShow) return;

		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		int finedIndex = st.st_character[index].Index;
		int starCount = DataManager.Instance.GetAccountData.GetFindCharacterStarCount(finedIndex);
		if(starCount == 0) {
			for(int i = 0; i < star.Length; i++) {
				star[i].SetActive(false);
			}
			return;			
		}
		// Example: a star count of 3 with five star objects turns on the first three and turns off
		// the rest.
		for(int i = 0; i < star.Length; i++) {
			if(starCount > i) {
				star[i].SetActive(true);
			}
			else {
				star[i].SetActive(false);
			}
		}
	}

	public IEnumerator CallStarStatePopupActive() {
		yield return new WaitForSeconds(0.3f);
		OnStarStatePopupActive();
	}

	/// <summary>
	/// Toggles the popup's visibility and renders it for curIndex, whether it is being shown or
	/// hidden.
	/// </summary>
	public void OnStarStatePopupActive() {
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		bool active = starStatePopup.gameObject.activeSelf;
		starStatePopup.gameObject.SetActive(!active);
		starStatePopup.Render(curIndex);
	}
}
