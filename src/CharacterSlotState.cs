/*
 * Tracks the lobby's main and sub character slots. For every row of the character table it records
 * the matching child object under each slot, and it switches the slot markers and property icons
 * to match the selected rows. Indices passed in are row positions in st_character, and -1 means an
 * empty slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterSlotState : MonoBehaviour {
	[Serializable]
	public class ActiveCheck {
		public tk2dSprite mainProperty;
		public tk2dSprite subProperty;

		public GameObject mainSlotActive;
		public GameObject subSlotActive;
		public GameObject partsSlotActive;
	}

	/// <summary>
	/// Pairs a character id from the table's Index column with the object that shows it.
	/// </summary>
	public class PilotObject {
		public int pilotIndex;
		public GameObject pilot;
	}
	
	public GameObject mainCharSlotSprite;
	
	public GameObject mainSlot;
	public GameObject subSlot;
	
	public ActiveCheck activeCheck;
	
	private List<PilotObject> mainSlotObjectList = new List<PilotObject>();
	private List<PilotObject> subSlotObjectList = new List<PilotObject>();
	
	public List<PilotObject> MainCharacterList {
		get { return mainSlotObjectList; }
	}  
	
	public List<PilotObject> SubCharacterList {
		get { return subSlotObjectList; }
	}  
	
	/**
	 * 선택된 캐릭터에 따라서 슬롯에 표시하기.
	 */
	public void Init(int main, int sub) {
		SetCharacter();
		MainSlotCheck(main);	
		SubSlotCheck(sub);
	}
	
	/// <summary>
	/// 메인 캐릭터 슬롯활성화.
	/// </summary>
	public void MainSlotCheck(int index) {
		if(index >= 0) {
			activeCheck.mainSlotActive.SetActive(true);
			mainCharSlotSprite.SetActive(false);
		} else {
			activeCheck.mainSlotActive.SetActive(false);
			mainCharSlotSprite.SetActive(true);
		}
	}

	/// <summary>
	/// 서브 캐릭터 슬롯활성화.
	/// </summary>
	public void SubSlotCheck(int index) {
		if(index >= 0) {
			activeCheck.subSlotActive.SetActive(true);
		} else {
			activeCheck.subSlotActive.SetActive(false);
		}
	}

	/// <summary>
	/// 메인 캐릭터 속성.
	/// </summary>
	public void MainProperties(int mainIndex, int subIndex) {
		if(mainIndex < 0) return;

		int targetIndex = DataManager.Instance.dataTable.st_character[mainIndex].Index;
		DataTable.ST_CHARACTER st_char = DataManager.Instance.GetCharacterUnitData(targetIndex);
		if(subIndex == -1) {
			activeCheck.subProperty.gameObject.SetActive(false);
		}
		
		if(mainIndex >= 0) {
			activeCheck.mainProperty.gameObject.SetActive(true);	
			activeCheck.mainProperty.SetSprite(st_char.PropertyName);
		}
	}

	/// <summary>
	/// 서브 캐릭터 속성.
	/// </summary>
	public void SubProperties(int mainIndex, int subIndex) {
		if(subIndex < 0) return;

		int targetIndex = DataManager.Instance.dataTable.st_character[subIndex].Index;
		DataTable.ST_CHARACTER st_char = DataManager.Instance.GetCharacterUnitData(targetIndex);

		if(mainIndex == -1) {
			activeCheck.mainProperty.gameObject.SetActive(false);
		}
		
		if(subIndex >= 0) {
			activeCheck.subProperty.gameObject.SetActive(true);			
			activeCheck.subProperty.SetSprite(st_char.PropertyName);
		}
	}

	/// <summary>
	/// 장착 캐릭터 활성화 비활성화.
	/// </summary>
	public void CharacterActive(bool show) {
		mainSlot.SetActive(!show);
		subSlot.SetActive(!show);
	}
	
	/// <summary>
	/// 캐릭터 참조.
	/// </summary>
	private void SetCharacter() {
		DataManager data = DataManager.Instance;
		int childCount = mainSlot.transform.GetChild(0).childCount;
		for(int i = 0; i < data.dataTable.st_character.Count; i++) {
			mainSlotObjectList.Add(Create(i, mainSlot));
			subSlotObjectList.Add(Create(i, subSlot));
		}
	}

	/// <summary>
	/// Expects the slot's first child to hold one child per table row in the same order, so row 3
	/// maps to child 3.
	/// </summary>
	private PilotObject Create(int index, GameObject obj) {
		Transform pilotHolder = obj.transform.GetChild(0);
		PilotObject pilotObj = new PilotObject();
		pilotObj.pilotIndex = DataManager.Instance.dataTable.st_character[index].Index;
		pilotObj.pilot = pilotHolder.transform.GetChild(index).gameObject;
		return pilotObj;
	}
}
