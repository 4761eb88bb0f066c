/*
 * Fills the star state popup for one character row. It sets the title and one label per
 * StarStateName, then highlights the StarState entry whose count equals the account's star count
 * for that character. SetStar enables the animators of matching entries, and disables the rest
 * while restoring the default materials.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StarStatePopup : MonoBehaviour 
{
	/// <summary>
	/// One star tier: the star count it stands for, its bar animator and its star animators.
	/// </summary>
	[Serializable]
	public class StarState{
		public int count = 0;
		public Animator bar;
		public Animator[] star;
	}
	
	#region InspectorValue
	//===========================================================
	//	Inspector Value
	//===========================================================
	public tk2dTextMesh title;

	public Material defaultBar;
	public Material defaultStar;
	public tk2dTextMesh[] starState;
	public List<StarState> starStateList;

	#endregion
	
	//===========================================================
	//	function
	//===========================================================

	/// <summary>
	/// 별 상태 인덱스
	/// </summary>
	/// <param name="index">Index.</param>
	public void Render(int index)
	{
		//캐릭터는 보유 한 상태?
		DataManager dataMgr = DataManager.Instance;
		DataTable table = dataMgr.dataTable;

		title.text = dataMgr.GetString("ST_PIOLOT_UPGRADE_000014", 0);
		// Expects a starState label for every name in the row.
		for(int i = 0 ; i < table.st_character[index].StarStateName.Count ; i++) {
			starState[i].text = dataMgr.GetString(table.st_character[index].StarStateName[i], 0);
		}

		//별 보유 갯수!
		int starCount = dataMgr.GetAccountData.GetFindCharacterStarCount(table.st_character[index].Index);
		SetStar(starCount);
	}

	void SetStar(int cnt)
    {
        for (int i = 0; i < starStateList.Count; i++)
        {
            // Every entry whose count matches is enabled. If no entry matches, all of them are
            // disabled.
            if (starStateList[i].count == cnt)
            {
                starStateList[i].bar.enabled = true;

                for (int j = 0; j < starStateList[i].star.Length; j++)
                {
                    starStateList[i].star[j].enabled = true;
                }

            }
            else
            {
                starStateList[i].bar.enabled = false;
                // Entries that do not match get the default materials back.
                starStateList[i].bar.renderer.material = defaultBar;

                for(int j = 0 ; j < starStateList[i].star.Length ; j++)
                {
                    starStateList[i].star[j].enabled = false;
                    starStateList[i].star[j].renderer.material = defaultStar;
                }
            }
        }
	}
}
