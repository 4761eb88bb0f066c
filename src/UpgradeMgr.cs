/*
 * Sets up the upgrade screen by finding the main character's row in the character table and wiring
 * the slot manager to the material manager's render and shortage callbacks.
 */
using UnityEngine;

public class UpgradeMgr : MonoBehaviour 
{
	public UpgradeSlotMgr slotMgr;
	public AccountMaterialMgr materialMgr;
	
	UpgradePopup _popup;
	int _currentIndex;

	#region Property
	public UpgradePopup Popup
	{
		get { return _popup; }
	}
	
	public int CurrentIndex 
	{
		get { return _currentIndex; }
	}
	#endregion
	
	public void Init()
	{
		DataTable dt = DataManager.Instance.dataTable;
		
		_currentIndex = (int)DataManager.Instance.GetAccountData.mainCharacterIndex.Value;
		// Converts the stored table Index into a row position: if row 2 has Index 1003, a stored
		// 1003 gives 2. With no match, the raw value stays.
		for(int i = 0; i < dt.st_character.Count; i++)
		{
			if(_currentIndex == dt.st_character[i].Index)
			{
				_currentIndex = i;
			}
		}
		
		materialMgr.Init();
		slotMgr.Init(_currentIndex, new UpgradeSlotMgr.OnAccountMaterialRenderHandler(materialMgr.Render), new UpgradeSlotMgr.OnAccountShortageMaterialHandler(materialMgr.ShortageMaterial));
	}
	
	public void Render(int index)
	{
		slotMgr.Render(index, false);
		materialMgr.Render(-1, -1);
	}
}
