/*
 * Drives the lower lobby view. It finds the table rows of the account's main and sub pilots, sets
 * up the parts, slot and package views, and keeps the equipped pilot objects, slot markers and
 * property icons in step with mainChar and subChar. Choosing a pilot for either slot goes through
 * CharacterSelectBtn. mainChar and subChar are row positions in st_character and -1 for an empty
 * slot; Save turns them into character ids, with 0 for empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LowerViewManager : MonoBehaviour {
	public PartsSelect partsSelect;
	public CharacterSlotState charSlotState;	
	public PackageSlot slotView;
	public tk2dTextMesh scoreText;
	public Transform indigator;
	public GameObject moveObj;
	public NormalInfoText normalInfo;
	public GameObject scoreObj;
	public GameObject activeCheck;
	private Animator anim;
	public Animator AnimSet {
		get { return anim; }
	}
	private bool partsActive;
	public bool PartsActive {
		get { return partsActive; }
	}
	
	private void Awake() {
		anim = gameObject.GetComponent<Animator>();
	}
	
	public void Init() {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		var ctrl = MainMenuScene.Instance;
		
		// Both start at -1, so an id that is absent from the table leaves its slot empty.
		mainChar = subChar = -1;
		for(int i = 0; i < st.st_character.Count; i++) {
			int index = st.st_character[i].Index;
			if(index == (int)data.GetAccountData.mainCharacterIndex.Value) {
				mainChar = i;
			}
			if(index == (int)data.GetAccountData.subCharacterIndex.Value) {
				subChar = i;
			}
		}
		
		partsSelect.Init();
		charSlotState.Init(mainChar, subChar);
		slotView.Init();
		CharacterRender();
		
		int pilotMax = st.st_character.Count;
		int currentPilot = ctrl.pilotManager.CurrentPilot;
		ctrl.indigator.Render(currentPilot, pilotMax, UnitIndigator.INDI.CHARACTER);
		normalInfo.Init(currentPilot);
		ctrl.upperViewManager.EquipButton(currentPilot);		
	}
	
	public void ScoreState() {
		int newScore = (int)DataManager.Instance.GetAccountData.bossRaidData.totalHightScore.Value;
		StartCoroutine(NewSpriteCoroutine(newScore));
	}
	
	/// <summary>
	/// Waits half a second, then counts from 0 to score over about one second of smoothed time. At
	/// timer 0.4 and a score of 5000, the text shows 2000. Lerp clamps t at 1, so the last frame
	/// shows the exact score.
	/// </summary>
	IEnumerator NewSpriteCoroutine(int score) {
		float timer = 0.0f;
		int curScore = 0;
		
		yield return new WaitForSeconds(0.5f);
		
		while(timer < 1.0f) {
			timer += GameTimer.smoothDeltaTime;
			
			curScore = (int)Mathf.Lerp(0, score, timer);
			scoreText.text = curScore.ToString();
			
			yield return 0;
		}
		yield return new WaitForSeconds(5.0f);
	}
		
	public void Show_Once(bool show) {
		moveObj.SetActive(show);
		normalInfo.gameObject.SetActive(show);
		MainMenuScene.Instance.indigator.gameObject.SetActive(show);
		
		if(show) {
			MainMenuScene.Instance.supportMenu.AnimBack();
		} else {
			MainMenuScene.Instance.supportMenu.AnimStart();
		}
	}
	
	/// <summary>
	/// CharacterActive inverts its argument, so show true hides the character slots and
	/// activeCheck, while the other views get show as given.
	/// </summary>
	public void Show_Every(bool show) {
		charSlotState.CharacterActive(show);
		partsSelect.SpriteShowControl(show);
		slotView.SpriteColliderActive(show);
		scoreObj.SetActive(show);
		activeCheck.SetActive(!show);		
	}
	
	/// <summary>
	/// 파일럿 변경시 인포.
	/// </summary>
	public void PilotSlideMove(int index) {
		normalInfo.Render(index);
		MainMenuScene.Instance.upperViewManager.EquipButton(index);
	}
	
	public void MainCharacterSelectBtn() {
		CharacterSelectBtn(ref mainChar, ref subChar);
	}
	
	public void SubCharacterSelectBtn() {
		CharacterSelectBtn(ref subChar, ref mainChar);
	}
	
	/// <summary>
	/// charIndex is the slot being set and subCharIndex is the other one. Unless CharBuy is set,
	/// the pilot is the one pilotManager currently shows. If both slots end up on the same row, the
	/// other slot is cleared. With mainChar 2 and subChar 4, choosing row 2 for the sub slot leaves
	/// subChar at 2 and mainChar at -1.
	/// </summary>
	private void CharacterSelectBtn(ref int charIndex, ref int subCharIndex) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		int pilot = charIndex;
		if(!CharBuy) {
			pilot = MainMenuScene.Instance.pilotManager.CurrentPilot;
		}
		BuyIndex = pilot;
		int targetIndex = st.st_character[pilot].Index;
		if(!data.GetAccountData.FindCharacterFromList(targetIndex)) {
		}

		if(data.GetAccountData.FindCharacterFromList(targetIndex)) {
			charIndex = pilot;
			if(mainChar == subChar) {
				charSlotState.SubCharacterList[charIndex].pilot.SetActive(false);
				subCharIndex = - 1;
			}
			CharacterRender();
			// Sets and saves only when the pilot is owned; choosing one that is not owned leaves
			// the slot as it was.
			Save();
			MainMenuScene.Instance.upperViewManager.EquipButton(charIndex);
			CharBuy = false;		
		}
	}

	private bool charBuy;
	public bool CharBuy {
		get { return charBuy; }
		set { charBuy = value; }
	}
	private int mainChar;
	public int MainChar {
		get { return mainChar; }
		set { mainChar = value; }
	}
	private int subChar;
	public int SubChar {
		get { return subChar; }
		set { subChar = value; }
	}
	private int buyIndex;
	public int BuyIndex {
		get { return buyIndex; }
		set { buyIndex = value; }
	}

	/// <summary>
	/// Adds the character at row BuyIndex to the owned list and saves before pilotManager updates
	/// that row.
	/// </summary>
	private void CharacterBuy(int code, string ssid, string pbid) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		int targetIndex = st.st_character[BuyIndex].Index;
		data.GetAccountData.AddCharacterList(targetIndex);
		data.SaveToPlayerPrefabs();
		MainMenuScene.Instance.pilotManager.PilotKeyUpdate(BuyIndex);
	}
	
	/// <summary>
	/// 마우스 클릭 시 캐릭터 장착 랜더.
	/// </summary>
	private void CharacterRender() {		
		//슬롯들 켜기.
		SetCharacter(charSlotState.MainCharacterList, mainChar);
		SetCharacter(charSlotState.SubCharacterList, subChar);
		//메인 서브 슬롯 체크.
		charSlotState.MainSlotCheck(mainChar);	
		charSlotState.SubSlotCheck(subChar);
		//캐릭터 속성 비교.		
		charSlotState.MainProperties(mainChar, subChar);
		charSlotState.SubProperties(mainChar, subChar);
	}
	/// <summary>
	/// 캐릭터 장착 여부 저장. (인덱스 아님)
	/// </summary>
	public void Save() {
		// The locals shadow the fields; an empty slot (-1) is saved as id 0.
		int mainChar = 0;
		int subChar = 0;
		if(this.mainChar != -1) {
			mainChar = DataManager.Instance.dataTable.st_character[this.mainChar].Index;
		}
		if(this.subChar != -1) {
			subChar = DataManager.Instance.dataTable.st_character[this.subChar].Index;
		}
		DataManager.Instance.GetAccountData.SaveMainCharacterSlot(mainChar);
		DataManager.Instance.GetAccountData.SaveSubCharacterSlot(subChar);
		DataManager.Instance.SaveToPlayerPrefabs();
	}
	
	/// <summary>
	/// 선택된 캐릭터를 켜주고 선택되지 않은 것을 꺼준다.
	/// </summary>
	private void SetCharacter(List<CharacterSlotState.PilotObject> pilotList, int index) {
		// An index of -1 matches no row, so every object is hidden.
		for(int i = 0; i < pilotList.Count; i++) {
			if(index == i) {
				MainMenuScene.Instance.pilotManager.PilotAni(i);
				pilotList[i].pilot.SetActive(true);
				pilotList[i].pilot.GetComponent<Animator>().SetTrigger("Select");
			}
			else {
				pilotList[i].pilot.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 메인 캐릭터의 인덱스 값을 리턴.
	/// </summary>
	public int GetMainCharaterIndex() {
		if(mainChar == -1) {
			return 0;
		} else {
			return DataManager.Instance.dataTable.st_character[mainChar].Index;
		}
	}
	
	/// <summary>
	/// 서브 캐릭터의 인덱스 값을 리턴.
	/// </summary>
	public int GetSubCharacterIndex() {
		if(subChar == -1) {
			return 0;
		} else {
			return DataManager.Instance.dataTable.st_character[subChar].Index;
		}
	}
}
