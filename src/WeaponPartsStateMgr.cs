/*
 * Shows the name, description and image of one weapon-parts table row. Init starts at the row
 * whose Index matches the account's equipped parts. SetIndex moves to a requested row, skipping
 * rows not for sale in the direction of travel. SetTableIndex jumps to a row by its Index value.
 * indexInTable holds the current row position and also sets the direction for the next SetIndex.
 */
using UnityEngine;

using System;
public class WeaponPartsStateMgr : MonoBehaviour {
    public tk2dTextMesh equipText;
    public tk2dTextMesh partsName;
    public tk2dTextMesh description;
    public tk2dSprite partsImg;
    /// <summary>
    /// Row position within st_weapon_parts, not the row's Index value.
    /// </summary>
    private int indexInTable;
    public void Init()
    {
        DataManager manager = DataManager.Instance;
        DataTable table = manager.dataTable;
        for (int i = 0; i < manager.dataTable.st_weapon_parts.Count; ++i)
        {
            // When no row matches, indexInTable ends at 0, so the first row is shown.
            if (table.st_weapon_parts[i].Index == (int)manager.GetAccountData.mainWeaponParts.Value)
            {
                indexInTable = i;
                break; 
            }
            else
            {
                indexInTable = 0;
            }
        }
        

        DataTable.ST_WEAPON_PARTS st = DataManager.Instance.dataTable.st_weapon_parts[indexInTable];
        partsName.text = DataManager.Instance.GetString(st.WeaponName);
        description.text = DataManager.Instance.GetString(st.Description);
        equipText.text = manager.GetString("ST_CHARACTERS_SHOP_000012"); // 장착 중
    }
    public void SetIndex(int slotIndex)
    {
        // Slot indices outside the table return without any change.
        if (DataManager.Instance.dataTable.st_weapon_parts.Count <= slotIndex || slotIndex < 0)
            return;

        int next_index = slotIndex;
        bool moveRight = true;
        // Moving from the last row to 0 counts as right and from 0 to the last row as left;
        // otherwise the indices are compared. With 4 rows, at row 3 a request for 0 moves right.
        if ((DataManager.Instance.dataTable.st_weapon_parts.Count -1) == this.indexInTable && slotIndex == 0)
        {
            moveRight = true;
        }
        else if (indexInTable == 0 && slotIndex == (DataManager.Instance.dataTable.st_weapon_parts.Count -1))
        {
            moveRight = false;
        }
        else if (indexInTable < slotIndex)
        {
            moveRight = true;
        }
        else
        {
            moveRight = false;
        }

        //판매여부 검색
        while(!DataManager.Instance.dataTable.st_weapon_parts[next_index].Sale)
        {
            if(!moveRight)
            {
                next_index--;
                if (next_index < 0) next_index = (DataManager.Instance.dataTable.st_weapon_parts.Count - 1);
            }
            else
            {
                next_index++;
                if (next_index > (DataManager.Instance.dataTable.st_weapon_parts.Count - 1)) next_index = 0;
            }

            if(next_index == slotIndex)
            {
                return;
            }
        }

        indexInTable = next_index;

        DataTable.ST_WEAPON_PARTS st = DataManager.Instance.dataTable.st_weapon_parts[indexInTable];
        partsName.text = DataManager.Instance.GetString(st.WeaponName);
        description.text = DataManager.Instance.GetString(st.Description);
        // Unlike Init, this also updates the sprite, using the row's SpriteName.
        partsImg.SetSprite(st.SpriteName);

        if (MainMenuScene.Instance != null)
        {
            // The indicator buttons are updated only when a MainMenuScene instance exists.
            MainMenuScene.Instance.indigator.SetActiveBtns(indexInTable);
        }
    }

    public void SetTableIndex(int tableIndex)
    {
        // Looks the row up by its Index value rather than by position; when no row matches, the
        // text is left unchanged.
        DataTable.ST_WEAPON_PARTS st = DataManager.Instance.dataTable.st_weapon_parts.Find(item => item.Index == tableIndex);
        this.indexInTable = DataManager.Instance.dataTable.st_weapon_parts.IndexOf(st);
        if (st == null)
            return;
        
        partsName.text = DataManager.Instance.GetString(st.WeaponName);
        description.text = DataManager.Instance.GetString(st.Description);
    }

}
