/*
 * Drives the pilot-selection carousel in the main menu. Init builds one InfoData per character
 * table row from the child PilotInfoData components. It then has SlideMove place the row so the
 * account's main character is centred, darkens locked pilots and restores owned ones to full
 * colour. Swipes step curPilotIndex and the slide target by one character width, wrapping at both
 * ends, and notify the indicator and the upper and lower views. Only the current pilot and its two
 * wrapped neighbours stay active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PilotManager:MonoBehaviour{
	// 파일러 정보를 담는 클래스
	public class InfoData{
		public int index;				// Character Index
		public int propertyIndex;		// Property Index
		public PilotInfoData  infoData;	// Pilot Info
		
		PilotInfoData.Data GetData(){return infoData.GetData;}
		public GameObject Key(){return GetData().key;}
		public tk2dSprite[] Head(){return GetData().head;}
		public tk2dSprite[] Body(){return GetData().body;}
		public tk2dSprite[] Hip(){return GetData().hip;}
	}

	private SlideMove slideMove;					// 슬라이드 컨트롤러
	private List<InfoData> infoDataList = new List<InfoData>();	// pilotInfoData 리스트
	private tk2dSpriteAnimator[] eyeAnims;			// 눈몬스터 애니메이션 저장용

	// 슬라이드 무브 데이터
	private float reachPos;							// 슬라이드 모션 목표 위치값
	/// <summary>
	/// Position of the selected pilot in infoDataList and in the table rows, not the table Index
	/// value.
	/// </summary>
	private int curPilotIndex;						// 현재 선택한 캐릭터 Index
	private int characterLength;					// 캐릭터 길이
	/// <summary>
	/// Slide distance per character; a target of i * -length puts pilot 3 at -1800.
	/// </summary>
	private readonly float length = 600f;			// 캐릭터 정보 크기 길이

	public List<InfoData> InfoDataList{
		get{return infoDataList;}
	}

	public int CurrentPilot{
		get{return curPilotIndex;}
	}

	// 초기화
	public void Init(){
		characterLength = DataManager.Instance.dataTable.st_character.Count;
		Create();

		if(null ==slideMove){
			slideMove = MainMenuScene.Instance.slideMove;
		}

		// SlideMove.Init reads InfoDataList, so Create must have filled it first; SetSlide and
		// SlideMovePilot also depend on the list and on the curPilotIndex chosen there.
		slideMove.Init(SlideMove.SELECTMODE.PILOT);

		PilotSpriteInit();
		SetSlide();
		SetCharacter();
		SlideMovePilot(curPilotIndex);
	}

	private void Create(){
		PilotInfoData[] infoDatas = new PilotInfoData[characterLength];
		// Children are matched to table rows by order, so row i gets the i-th PilotInfoData found;
		// there must be at least characterLength of them.
		infoDatas = gameObject.GetComponentsInChildren<PilotInfoData>();

		DataManager dataMgr = DataManager.Instance;
		DataTable dataTable = dataMgr.dataTable;

		if(null ==eyeAnims){
    		eyeAnims = new tk2dSpriteAnimator[characterLength];
		}

		for(int i=0; i<characterLength; i++){
			InfoData infoData = new InfoData();
			infoData.index = dataTable.st_character[i].Index;
			// Only a row whose Index equals the main character moves curPilotIndex; if none
			// matches it keeps its previous value.
			if(infoData.index == (int)dataMgr.GetAccountData.mainCharacterIndex.Value) // 실제 선택된 charactrIndex
			{
				curPilotIndex = i;
			}
			infoData.propertyIndex = dataTable.st_character[i].PropertyIndex;
			infoDatas[i].Init();
			infoData.infoData = infoDatas[i];
			infoDataList.Add(infoData);
			eyeAnims[i] = infoDatas[i].GetEyeSpriteAnim();
		}
	}

	public void PilotSpriteInit()
	{
		for(int i = 0; i < eyeAnims.Length; ++i)
			eyeAnims[i].Play("EyeIdle");

		//처음에는 모두 꾸민 상태로 나오게 예외처리
		for(int i = 0; i < infoDataList.Count; i++){
			// Only pilots whose key object is active are darkened, each part to its own grey level
			// with alpha kept.
			if (infoDataList[i].Key().activeSelf)
			{
				infoDataList[i].Key().SetActive(true);
				SpriteColor(infoDataList[i].Head(), 0);
				SpriteColor(infoDataList[i].Body(), 0.07f);
				SpriteColor(infoDataList[i].Hip(), 0.15f);
			}
		}
	}

	// 슬라이드 오브젝트 배치
	private void SetSlide(){
		DataManager dataMgr = DataManager.Instance;
		DataTable dataTable = dataMgr.dataTable;
		AccountData.AccountDataInfo account = dataMgr.GetAccountData;

		for(int i=0; i<dataTable.st_character.Count; ++i){
			// A main character index of 0 centres the first pilot; otherwise the first row with
			// that Index sets the target, e.g. row 2 gives 2 * -600 = -1200. With no match,
			// reachPos keeps its earlier value.
			if(account.mainCharacterIndex.Value != 0){
				if(account.mainCharacterIndex.Value == dataTable.st_character[i].Index){
					reachPos = i * -length;
					break;
				}
			}else{
				reachPos = 0;
				break;
			}
		}

		slideMove.SetSlide(reachPos);
	}

	private void SetCharacter()
	{
		DataManager dataMgr = DataManager.Instance;
		for(int i=0; i<dataMgr.dataTable.st_character.Count;++i)
		{
			int charIndex = (int)dataMgr.dataTable.st_character[i].Index;
			// Owned characters get their key hidden and full colour, overriding the darkening from
			// PilotSpriteInit, which must run first.
			if(dataMgr.GetAccountData.FindCharacterFromList(charIndex))
			{
				PilotKeyUpdate(i);
			}
		}
	}

	private void SpriteColor(tk2dSprite[] sprite, float value){
		for(int i=0; i<sprite.Length; ++i){
			PilotKeyState(sprite[i], value);
		}
	}
	private void SpriteColor(tk2dSprite[] sprite){
		for(int i=0; i<sprite.Length; ++i){
			PilotKeyState(sprite[i]);
		}
	}

	// 슬라이드 이동
	public void PilotSlideMove(UITouchSlide.Direction dir){
		switch(dir){
		case UITouchSlide.Direction.LEFT:			//슬라이드를 왼쪽으로 움직임 <<== 다음캐릭터 
			// Moving left pushes the target one width further negative, e.g. -1200 to -1800, and
			// advances to the next pilot.
			slideMove.SetSlideDir(false, reachPos-=length);
			PilotSlideMove(++curPilotIndex);
			break;
		case UITouchSlide.Direction.RIGHT:			//슬라이드를 오른쪽으로 움직임 <<== 이전캐릭터
			slideMove.SetSlideDir(true, reachPos+=length);
			PilotSlideMove(--curPilotIndex);
			break;
		}
	}

	private void PilotSlideMove(int index){
		MainMenuScene mainMenu = MainMenuScene.Instance;
		
    	// The caller has already stepped curPilotIndex; only out-of-range values are wrapped, so
    	// stepping past the last pilot returns to 0 and stepping below 0 goes to the last.
    	if(0 > index){
			curPilotIndex = characterLength -1;
		}else if(characterLength <= index){
			curPilotIndex = 0;
		}
		mainMenu.indigator.SetActiveBtns(curPilotIndex);
		mainMenu.upperViewManager.PilotSlideMove();
		mainMenu.lowerViewManager.PilotSlideMove(curPilotIndex);
		SlideMovePilot(curPilotIndex);
	}

	public void PilotAni(int index){
		// Indices outside the eye animator array are ignored.
		if(eyeAnims.Length <= index || 0 > index)return;
		
		eyeAnims[index].Play("Wink");
		// The coroutine returns the eyes to EyeIdle after 0.5 seconds.
		StartCoroutine(SpriteAni(index));
	}

	IEnumerator SpriteAni(int index){
		yield return new WaitForSeconds(0.5f);
		eyeAnims[index].Play("EyeIdle");
	}
	
	// Sprite Color 변경
    void PilotKeyState(tk2dSprite sprite, float value){
        // Sets red, green and blue to the same grey and leaves alpha unchanged.
        Color color = sprite.color;
		color.r = value;
		color.g = value;
		color.b = value;
		sprite.color=color;
    }
    void PilotKeyState(tk2dSprite sprite){
        Color color = sprite.color;
		color.r = 1;
		color.g = 1;
		color.b = 1;
		sprite.color=color;
    }

	// 파일럿 부품에 대한 Key 체크용 
	public void PilotKeyUpdate(int index){
		// Reverses the locked look: hides the key and sets every part back to white.
		infoDataList[index].Key().SetActive(false);
		SpriteColor(infoDataList[index].Head());
		SpriteColor(infoDataList[index].Body());
		SpriteColor(infoDataList[index].Hip());
	}
	
	// 슬라이드가 이동할때 보여지는 오브젝트 체크용
	private void SlideMovePilot(int moveIndex){
		// Everything is hidden first so only the current pilot and its neighbours remain active.
		for(int i=0; i<infoDataList.Count; ++i){
			PilotActive(i, false);
		}
		PilotActive(moveIndex, true);
		PilotActive(moveIndex-1, true); //left
		PilotActive(moveIndex+1, true); //right
	}
	
	// 파일럿 오브젝트 Active T/F
	private void PilotActive(int i, bool show){
		// Wraps one step past either end, so with 5 pilots moveIndex 0 shows 4, 0 and 1.
		int index = i;
		if(infoDataList.Count <= index){
			index = 0;
		}else if(0 > index){
			index = infoDataList.Count -1;
		}
		infoDataList[index].infoData.gameObject.SetActive(show);
	}
	
	//////////////////////테스트용
	void OnTest(){
	}
}
