/*
 * Drives one upgrade row, showing its progress bar, price and two material icons for the current
 * level. Init stores the slot's ids and the click handler. Render sets the bar either at once or
 * with an animated 0.1 step, then SetSlot fills the price, the MaterialSlot payload and the icons.
 * After a click the icons wait 2 seconds, and pressing the button plays a sound and passes the
 * shared MaterialSlot to the handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UpgradeSlot : MonoBehaviour 
{
	public delegate void OnHandler(MaterialSlot materialSlot);
	OnHandler _eventHandler;
	
	[System.Serializable]
	public class Material
	{
		public tk2dTextMesh count;
		public tk2dSprite item;
	}
	
	public tk2dTextMesh valueText;
	public tk2dUIProgressBar bar;
	public tk2dTextMesh price;
	
	public Material material_1, material_2;
	
	public Animation upgradeSlot;
	public Animation shortageAnim1;
	public Animation shortageAnim2;
	
	public GameObject maxIcon;
	
	int _charIndex;
	
	/// <summary>
	/// This single payload is reused, and its fields keep their last values until SetSlot
	/// overwrites them.
	/// </summary>
	MaterialSlot _materialSlot = new MaterialSlot();
	
	public void Init(int index1, int index2, OnHandler handler)
	{
		_materialSlot.Index = index1;
		_charIndex = index2;
		_eventHandler = handler;
	}
	
	void OnUpgradeButton()
	{
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		
		if(_eventHandler != null)
		{
			_eventHandler(_materialSlot);
		}
	}
	
	public void Render(int charIndex, UpgradeInfo info, int dataValue, bool click = false)
	{
		List<DataTable.ST_UPGRADE_PILOT> upgradePilot = DataManager.Instance.dataTable.st_upgrade_pilot;
		_charIndex = charIndex;
		float stTime = 0;
		
		if(click)
		{
			stTime = 2;
			StartCoroutine(MoveBar(0,0.02f));
		}
		else
		{
			stTime = 0;
			// For example, dataValue 4 gives 0.4, and 10 fills the bar.
			bar.Value = dataValue * 0.1f;
		}
		
		for (int i = 0; i < upgradePilot.Count; i++)
		{
			if (_charIndex == upgradePilot[i].Index) break;
		}
		
		SetSlot(info, dataValue, stTime);
	}
		
	IEnumerator MoveBar(int index, float value)
	{
		float len = 0;
		 // Adding 0.02 per frame stops after five frames at 0.10, so the bar grows by one level's
		 // 0.1.
		 while(len < 0.09f)
		{
			len += value;
			bar.Value = bar.Value + value;
			yield return 0;
		}
	}
	
	void SetSlot(UpgradeInfo info, int value, float time)
	{
		List<DataTable.ST_UPGRADE_MATERIAL> upgradeMaterial = DataManager.Instance.dataTable.st_upgrade_material;

		// A level past the end of Price leaves everything as it was; Material1, Material2 and
		// their counts are read at the same level, so they must be at least as long.
		if(info.Price.Length <= value) return;
		
		price.text = info.Price[value].ToString();
		
		for (int i = 0; i < upgradeMaterial.Count; i++)
		{
			int Index = upgradeMaterial[i].Index;
			if (Index == info.Material1[value])
			{
				// Stores the row position in st_upgrade_material, not the table Index; with no
				// match the previous value stays.
				_materialSlot.slot1Index = i;
			}
			if (Index == info.Material2[value])
			{
				_materialSlot.slot2Index = i;
			}
		}
		
		_materialSlot.slot1Cnt = info.Material1Count[value];
		_materialSlot.slot2Cnt = info.Material2Count[value];
		
		StartCoroutine(SetIcon(material_1, info.Material1[value], info.Material1Count[value], time));
		StartCoroutine(SetIcon(material_2, info.Material2[value], info.Material2Count[value], time));
		
	}
	
	IEnumerator SetIcon(Material material, int materialIndex, int cnt, float time)
	{
		yield return new WaitForSeconds(time);
		List<DataTable.ST_UPGRADE_MATERIAL> upgradeMaterial = DataManager.Instance.dataTable.st_upgrade_material;
		
		// Id 0 hides both icon and count, while a count of 0 or less leaves them as they were.
		if(materialIndex == 0)
		{
			material.item.gameObject.SetActive(false);
			material.count.gameObject.SetActive(false);
		}
		else
		{
			if(cnt > 0)
			{
				for(int i = 0; i < upgradeMaterial.Count; i++)
				{
					if(materialIndex == upgradeMaterial[i].Index)
					{
						string Icon = upgradeMaterial[i].Icon;
						material.item.gameObject.SetActive(true);
						material.item.SetSprite(Icon);
						break;
					}
				}
				
				// A single item shows only its icon.
				if(cnt > 1)
				{
					material.count.gameObject.SetActive(true);
					material.count.text = cnt.ToString();
				}
				else
				{
					material.count.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public class MaterialSlot
	{
		/// <summary>
		/// Index is the slot id from Init, the slotNIndex fields are rows in st_upgrade_material,
		/// and the slotNCnt fields are the amounts needed.
		/// </summary>
		public int Index;
		public int slot1Index;
		public int slot1Cnt;
		public int slot2Index;
		public int slot2Cnt;
	}
}
