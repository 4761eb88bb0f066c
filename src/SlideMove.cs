/*
 * Moves a group of objects horizontally toward a target x and keeps them in a looping row by
 * relocating members that pass the ends. Create stores one BaseSlideMove per mode in obj, and
 * SelectObject picks the active one by list position. SetSlide jumps there directly, while
 * SetSlideDir only sets a new target and direction. Each SlideMoveUpdate call eases the parent's
 * local x toward the target in proportion to the remaining distance and snaps it once within one
 * unit. Current and target positions and direction flags are kept per mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlideMove : MonoBehaviour {
	public enum SELECTMODE{
		PILOT,
		PARTS,

		/// <summary>
		/// TOTAL sizes the per-mode arrays.
		/// </summary>
		TOTAL
	};

	[System.Serializable]
	public class BaseSlideMove{
		public GameObject[] obj;		// 생성객체
		public GameObject parentObj;	// 그룹
		public float objSpeed;			// 이동속도
		/// <summary>
		/// Wrap thresholds: index 0 is the left bound, index 1 the right bound used when moving
		/// right, and the last entry the jump distance.
		/// </summary>
		public int[] valuePos;			// 위치값
	}

	public int pilotLength;				// 파일럿 길이
	public int partsLength;				// 부품 길이 기어, 부스터, 바디
	public int pilotSpeed;				// 파일럿 이동속도
	public int partsSpeed;				// 사용하지 않는 항목
	public List<BaseSlideMove> obj;		// 위 모든 항목 데이터 저장

	private BaseSlideMove baseSlide;	// 컨트롤 오브젝트 정보
	private Vector3[] curPos = new Vector3[(int)SELECTMODE.TOTAL];	// 현재 위치값
	private Vector3[] reachPos = new Vector3[(int)SELECTMODE.TOTAL];// 목표 위치값
	private bool[] isLeftSlideMove = new bool[(int)SELECTMODE.TOTAL];			// 왼쪽 슬라이드 이동
	private bool[] isRightSlideMove = new bool[(int)SELECTMODE.TOTAL];			// 오른쪽 슬라이드 이동
	/// <summary>
	/// Index into the per-mode arrays, set by SelectObject.
	/// </summary>
	private int curSlideMode = 0;		// 현재 슬라이드 모드
	
	public void Init(SELECTMODE select){
		if(null == obj){
	        obj = new List<BaseSlideMove>();
		}

		int characterLength = DataManager.Instance.dataTable.st_character.Count;
		PilotManager pilot = MainMenuScene.Instance.pilotManager;
		
		GameObject[] objs = new GameObject[characterLength];
		
		for(int i=0; i<characterLength; ++i){
			// Reads PilotManager.InfoDataList, so the pilot list must be built before this.
			objs[i] = pilot.InfoDataList[i].infoData.gameObject;
		}
		
		
		// Adds one entry per call; SelectObject later finds it by position, so the pilot entry
		// must be at index 0.
		Create(characterLength, pilot.gameObject, pilotLength, pilotSpeed, objs);
		SelectObject(select);
        
    }

	public void Create(int count, GameObject parentObj, int length, int speed, params GameObject[] args)
	{
		int objLength = count;
		BaseSlideMove bass = new BaseSlideMove();
    	bass.obj = new GameObject[objLength];
		try
		{    	
			// With count 0 the size is -1 and the allocation throws; the error is logged and
			// rethrown. A single object leaves valuePos empty.
			bass.valuePos = new int[objLength-1];
		}
		catch
		{
			Debug.Log("Character DataTable None");
			throw;
		}
		bass.parentObj = parentObj;
		bass.objSpeed = speed;

    	for(int i=0; i<objLength; i++)
    	{
    		bass.obj[i] = args[i];
    		if(i < bass.valuePos.Length)
    		{
    			// With 4 objects and length 600, valuePos is {-600, 1500, 2400}; with 5 it is
    			// {-600, 1500, 2400, 3000}, each middle entry after index 1 adding 1.5 lengths to
    			// the one before.
    			if(i == 0)
    			{
    				bass.valuePos[i] = -length;
    			}
    			else if(i == bass.valuePos.Length-1)
    			{
    				bass.valuePos[i] = (objLength * length);
    			}
    			else if(1 < i)
    			{
    				bass.valuePos[i] = bass.valuePos[i-1] + length + (int)(length * 0.5f);
    			}
    			else
				{
					bass.valuePos[i] = length * 2 + (int)(length * 0.5f);
				}
			}
    	}

		obj.Add(bass);
	}

	public void SelectObject(SELECTMODE select){
		curSlideMode = (int)select;
		switch(select){
			case SELECTMODE.PILOT:
				// PARTS reads obj[1], which exists only if a second entry has been added.
				baseSlide = obj[(int)SELECTMODE.PILOT];
				break;
			case SELECTMODE.PARTS:
				baseSlide = obj[(int)SELECTMODE.PARTS];
				break;
		}
    }
	
	public void SetSlide(float reachPos){
		this.reachPos[curSlideMode].x=reachPos;
    	// Jumps straight to the target with no easing, keeping y and z.
    	this.curPos[curSlideMode]=baseSlide.parentObj.transform.localPosition;
		Vector3 tempPos=new Vector3(this.reachPos[curSlideMode].x, this.curPos[curSlideMode].y, this.curPos[curSlideMode].z);
    	baseSlide.parentObj.transform.localPosition = tempPos;
		
		//////////////////////
		// INIT ObjectPos
		for(int i=0; i<baseSlide.obj.Length; ++i){
			Vector3 temp = baseSlide.obj[i].transform.position;
    		int speLength = baseSlide.valuePos.Length-1;
			
			// Objects left of valuePos[0] in world space are moved right by the last entry so the
			// row has no gap.
			if(temp.x < baseSlide.valuePos[0]){
				baseSlide.obj[i].transform.position = new Vector3(temp.x+baseSlide.valuePos[speLength], temp.y, temp.z);
			}
		}		
	}

	// 슬라이드 움직임 처리
	public void SetSlideDir(bool right, float reachPos){
		isRightSlideMove[curSlideMode] = right;
		isLeftSlideMove[curSlideMode] = !right;
		// Only the target and direction change here; movement happens in SlideMoveUpdate.
		this.reachPos[curSlideMode].x=reachPos;
	}
	public void SlideMoveUpdate(){
		if(null == baseSlide){
			return;
		}
		
    	this.curPos[curSlideMode]=baseSlide.parentObj.transform.localPosition;
		Vector3 tempPos=new Vector3(this.reachPos[curSlideMode].x, this.curPos[curSlideMode].y, this.curPos[curSlideMode].z);
		
		if(isLeftSlideMove[curSlideMode]){
    		Vector3 moveDirTemp = this.curPos[curSlideMode]-tempPos;
    		// Moves by remaining distance × smoothDeltaTime × objSpeed, so steps shrink near the
    		// target; e.g. 600 away with speed 5 at 0.02 s moves 60, then 54.
    		baseSlide.parentObj.transform.localPosition-=moveDirTemp*GameTimer.smoothDeltaTime*baseSlide.objSpeed;

			// The test uses the position read before this frame's move; once within one unit it
			// snaps and clears the flag.
			if(this.curPos[curSlideMode].x < this.reachPos[curSlideMode].x+1){
				baseSlide.parentObj.transform.localPosition=tempPos;
				isLeftSlideMove[curSlideMode]= false;
			}

		}else if(isRightSlideMove[curSlideMode]){
			Vector3 moveDirTemp = tempPos - this.curPos[curSlideMode];
    		baseSlide.parentObj.transform.localPosition+=moveDirTemp*GameTimer.smoothDeltaTime*baseSlide.objSpeed;
			
			if(this.curPos[curSlideMode].x > this.reachPos[curSlideMode].x-1){
				baseSlide.parentObj.transform.localPosition=tempPos;
				isRightSlideMove[curSlideMode]= false;
			}
		}

		// Wrapping runs only while still moving, so the snapping frame does no relocation.
		if(isLeftSlideMove[curSlideMode] == true || isRightSlideMove[curSlideMode] == true){
			for(int i=0; i<baseSlide.obj.Length; ++i){
				Vector3 temp = baseSlide.obj[i].transform.position;
    			int speLength = baseSlide.valuePos.Length-1;

				Vector3 objTemp = baseSlide.obj[i].transform.position;
				
				if(objTemp.x < baseSlide.valuePos[0] && isLeftSlideMove[curSlideMode] == true){
					baseSlide.obj[i].transform.position = new Vector3(temp.x+baseSlide.valuePos[speLength], temp.y, temp.z);
				}
				// This check reads the position after the left wrap above may have changed it.
				if(baseSlide.obj[i].transform.position.x > baseSlide.valuePos[1] && isRightSlideMove[curSlideMode] == true){
					baseSlide.obj[i].transform.position = new Vector3(temp.x-baseSlide.valuePos[speLength], temp.y, temp.z);
				}
			}
		}
	}
}
