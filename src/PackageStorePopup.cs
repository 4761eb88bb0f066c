/*
 * Popup that either shows one unbought package (solo mode) or the full package list (group mode),
 * and applies a purchase's rewards to the account. Init reads the mode from arg[0]; solo mode also
 * needs arg[1] as a package Index and arg[2] as a List<int> of candidate indices or null. BuyItem
 * takes a row position in st_package and stores it in currentIndex; each reward method then reads
 * its own column from that row, after which the data is saved and any open views are refreshed.
 * Whether a package is bought comes from groupPackage's item list, so the group view is built even
 * when a solo package is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PackageStorePopup : BasePopup
{
    public GroupPackage groupPackage = null;
    public SoloPackage soloPackage = null;
    public GameObject cloneLItem = null;
    public GameObject cloneSItem = null;
    /// <summary>
    /// Row position in datatables, not a package Index; BuyItem sets it before the reward methods
    /// read it.
    /// </summary>
    private int currentIndex;

    private List<DataTable.ST_PACKAGE> datatables = null;
    private PACKAGE_STATE pstate = PACKAGE_STATE.SOLO;

        
    public enum PACKAGE_STATE
    {
        NONE,
        SOLO,
        GROUP,
    }


    public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg)
    {
        base.Init(onOkHandler, onCloseHandler, arg);

        if (datatables == null)
        {
            datatables = DataManager.Instance.dataTable.st_package;
        }

        // Going through int lets arg[0] be either a boxed int or a boxed PACKAGE_STATE. NONE
        // matches no case, so nothing is opened.
        pstate = (PACKAGE_STATE)(int)arg[0];

        switch (pstate)
        {
            case PACKAGE_STATE.SOLO:
                OpenSoloPackage((int)arg[1], (List<int>)arg[2]);
                break;
            case PACKAGE_STATE.GROUP:
                OpenGroupPackage();
                break;
        }
    }


    private void OpenSoloPackage(int index, List<int> list)
    {
        DataTable dataTable = DataManager.Instance.dataTable;
        AccountData.AccountDataInfo data = DataManager.Instance.GetAccountData;

        
        if (soloPackage.onExit == null)
            soloPackage.onExit = OnCancel;

        List<int> packages = null;

        // With a list, the first entry not yet bought is shown; if every entry is bought, control
        // falls through to closing. Without a list, an index of 0 means nothing to show.
        if (list != null)
        {
            packages = list;
            for (int i = 0; i < packages.Count; i++)
            {
                if (!PackageBuyState(packages[i]))
                {
                    this.groupPackage.gameObject.SetActive(false);
                    this.soloPackage.gameObject.SetActive(true);
                    this.soloPackage.Create(packages[i], cloneLItem, cloneSItem, SoloBuyItem);

                    return;
                }
            }
        }
        else
        {
            if (index != 0)
            {
                if (!PackageBuyState(index))
                {
                    this.groupPackage.gameObject.SetActive(false);
                    this.soloPackage.gameObject.SetActive(true);
                    this.soloPackage.Create(index, cloneLItem, cloneSItem, SoloBuyItem);

                    return;
                }
            }
        }

        // Reached when no package qualifies: both views are hidden and OnCancel closes the popup.
        this.groupPackage.gameObject.SetActive(false);
        this.soloPackage.gameObject.SetActive(false);

        OnCancel();
        
    }

    private void OpenGroupPackage()
    {
        this.groupPackage.gameObject.SetActive(true);
        this.soloPackage.gameObject.SetActive(false);

        groupPackage.Create(cloneLItem, cloneSItem, GroupBuyItem);
        groupPackage.GroupUpdateItem();

    }


    /// <summary>
    /// Calls OpenGroupPackage first so that groupPackage.itemList is filled; this also activates
    /// the group view, which OpenSoloPackage then hides again. Row i of st_package is paired with
    /// itemList[i], so both must share the same order. Indices 7 and 19 return true when their
    /// account flag is set, whatever the item says. An index not found within itemList.Count rows
    /// returns false and counts as unbought.
    /// </summary>
    public bool PackageBuyState(int index)
    {
        OpenGroupPackage();

        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;
        int count = this.groupPackage.itemList.Count;

        for (int i = 0; i < count; i++)
        {
            if (index == 7)
                if (dataMgr.GetAccountData.itemData.PackageBox_7)
                {
                    return true;
                }

            if (index == 19)
                if (dataMgr.GetAccountData.itemData.PackageBox_19)
                {
                    return true;
                }

            if (dataTable.st_package[i].Index == index)
            {
                bool temp = (this.groupPackage.itemList[i]).BuyState;

                return temp;
            }
        }

        return false;
    }


    private void SoloBuyItem(int index)
    {
        this.BuyItem(index);
	}

    private void GroupBuyItem(int index)
    {
        // The value of groupPackage.list is saved before the purchase and restored after
        // GroupUpdateItem, so the refresh leaves it as it was.
        float value = groupPackage.list.Value;

        this.BuyItem(index);

        groupPackage.GroupUpdateItem();
        groupPackage.list.Value = value;
    }

    private void BuyItem(int index)
    {
        this.currentIndex = index;

        // Here index is a row position, and the flags for package Index 7 and 19 are the ones
        // PackageBuyState checks.
        if (datatables[index].Index == 19)
        { 
            DataManager.Instance.GetAccountData.itemData.PackageBox_19 = true;
		}
        if (datatables[index].Index == 7)
        {
            DataManager.Instance.GetAccountData.itemData.PackageBox_7 = true;
        }

        this.AddCharacterList();
        this.AddWeaponPartsList();
        this.SetJewel();
        this.SetMaterial();
        this.SetShopItem();
		
		// Saved only after all five reward steps have run.
		DataManager.Instance.SaveToPlayerPrefabs();

		// The lower view is refreshed only in the main UI scene.
		if(DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
			MainMenuScene.Instance.lowerViewManager.normalInfo.PresentUpdate();
		
		GameObject pobj = PopupManager.Instance.FindSavePrefab("StoreCover");
		if(pobj != null && pobj.activeSelf)
		{
			StoreCoverPopup Popup = pobj.GetComponent<StoreCoverPopup>();
			Popup.PresentUpdate();
		}
    }

    private void AddCharacterList()
    {
        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;
        // A Character of 0 means the package grants no character.
        int addCharacter = datatables[currentIndex].Character;
        
        if (addCharacter != 0)
        {
            dataMgr.GetAccountData.AddCharacterList(addCharacter);

            // Finds the row position of the granted character, because PilotKeyUpdate takes a
            // position and not an Index.
            for (int i = 0; i < dataMgr.dataTable.st_character.Count; i++)
            {
                if (dataTable.st_character[i].Index == addCharacter)
                {
                    if(dataMgr.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
                        MainMenuScene.Instance.pilotManager.PilotKeyUpdate(i);
                }
            }
        }

		GameObject pobj = PopupManager.Instance.FindSavePrefab("StoreCover");
		if(pobj != null && pobj.activeSelf)
		{
			// CurrentPilot is used as a row position in st_character. The open StoreCover state
			// view is re-rendered only when the current pilot is the one just granted.
			int mainIndex = MainMenuScene.Instance.pilotManager.CurrentPilot;
			int indexconvert = dataTable.st_character[mainIndex].Index;
			if(indexconvert == addCharacter)
			{
				StoreCoverPopup Popup = pobj.GetComponent<StoreCoverPopup>();
		
				for(int i = 0; i < dataTable.st_character.Count; ++i)
				{
                    if (dataTable.st_character[i].Index == addCharacter)
                    {
                        Popup.stateMgr.Render(i);
                    }
				}
			}
		}
    }

    private void AddWeaponPartsList()
    {
        int addWeapon = datatables[currentIndex].WeaponParts;

        if (addWeapon != 0)
        {
            DataManager.Instance.GetAccountData.AddWeaponPartsList(addWeapon);
        }
    }

    private void SetJewel()
    {
        int value = datatables[currentIndex].Jewel;

        // The Jewel value is passed even when it is 0; the jewel text is then refreshed for
        // whichever scene is current.
        DataManager.Instance.GetAccountData.SaveJewel(value);

        if (DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.MAINUI_SCENE)
        {
            MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();
        }
        else if (DataManager.Instance.GetGlobalGameData.currentSceneType == GlobalData.eSceneType.INGAME_SCENE)
        {
            GameSceneManager.Instance.gamePropertyStoreUI.SetJewelCoinText();
        }
    }

    private void SetMaterial()
    {
        DataManager dataMgr = DataManager.Instance;
        DataTable dataTable = dataMgr.dataTable;

        // MaterialIndex and MaterialCount are parallel lists sized by MaterialIndex. For example,
        // MaterialIndex [3] and MaterialCount [5] with 2 already owned sets material 3 to 7.
        int matlength = datatables[currentIndex].MaterialIndex.Count;
        for (int i = 0; i < matlength; i++)
        {
            int num = datatables[currentIndex].MaterialIndex[i];
            int count = datatables[currentIndex].MaterialCount[i];
            int baseValue = dataMgr.GetAccountData.GetMaterial(num);

            dataMgr.GetAccountData.SetMaterial(num, baseValue + count);
        }


		// If the Upgrade popup is open and active, its material view is redrawn with -1, -1.
		GameObject pobj = PopupManager.Instance.FindSavePrefab("Upgrade");
		if(pobj != null && pobj.activeSelf)
		{
            UpgradePopup ugPopup = pobj.GetComponent<UpgradePopup>();
			ugPopup.upgradeMgr.materialMgr.Render(-1, -1);
		}
        
    }

    private void SetShopItem()
    {
        // Shop item slots 0, 1 and 2 receive max, shield and scoreup; revive and skill go to
        // separate counters. Each value is cast to uint before being added.
        DataManager.Instance.GetAccountData.itemData.shopItem[0].Value += (uint)datatables[currentIndex].max;
        DataManager.Instance.GetAccountData.itemData.shopItem[1].Value += (uint)datatables[currentIndex].shield;
        DataManager.Instance.GetAccountData.itemData.shopItem[2].Value += (uint)datatables[currentIndex].scoreup;
        DataManager.Instance.GetAccountData.itemData.respawnCount.Value += (uint)datatables[currentIndex].revive;
        DataManager.Instance.GetAccountData.itemData.skillChargeCount.Value += (uint)datatables[currentIndex].skill;
    }
}
