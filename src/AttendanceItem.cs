/*
 * Draws one attendance day, either jewels or a material icon, with its amount and day label. When
 * asked, it also grants that day's reward to the account and logs it to analytics. The caller gets
 * back the row's AddReward value.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttendanceItem : MonoBehaviour
{
	[System.Serializable]
	public class ItemInfo
	{
		public GameObject give;
		public tk2dTextMesh dayText;
		public tk2dSprite item;
		public GameObject jewel;
		public tk2dTextMesh priceCnt;
	}
	
	public ItemInfo itemInfo;

	/// <summary>
	/// show true displays the received marker and hides the day label. typeIndex is the day's row
	/// in the attendance table. add true grants the reward.
	/// </summary>
	public int Init (bool show, int typeIndex, bool add = false)
	{
		itemInfo.give.SetActive (show);
		itemInfo.dayText.gameObject.SetActive (!show);
		
		List<DataTable.ST_ATTENDANCE_INFO> list = DataManager.Instance.dataTable.st_attendance_info;
		AccountData.AccountDataInfo accountData = DataManager.Instance.GetAccountData;
		
		int type = list [typeIndex].Type;
		int count = list [typeIndex].Count;
		int materialIndex = list [typeIndex].Material;
		
		if (add)
		{
			var param = new System.Collections.Generic.Dictionary<string, string>();
			param["index"] = typeIndex.ToString();
			
			UmengMgr.SetEventMap("Attendance",param);
		}
		
		// Any type other than these leaves the jewel and icon visibility as it was.
		switch (type)
		{
		// Both jewel types share one path.
		case (int)GlobalData.eAttendanceRewardType.Jewel:
		case (int)GlobalData.eAttendanceRewardType.Jewel2:
			{
				itemInfo.jewel.SetActive (true);
				itemInfo.item.gameObject.SetActive (false);
				
				if (add)
				{
					accountData.SaveJewel (count);
					UmengMgr.BonusCoin(count, 2);
					
				}
			}
			break;
			
		case (int)GlobalData.eAttendanceRewardType.Material:
			{
				itemInfo.jewel.SetActive (false);
				itemInfo.item.gameObject.SetActive (true);
				
				// Material 3 gives "Material03_Active".
				itemInfo.item.SetSprite(string.Format("Material0{0}_Active",materialIndex));
				
				
				if (add)
				{
					int saveCount = accountData.GetMaterial (materialIndex);
					saveCount += count;
					accountData.SetMaterial (materialIndex, saveCount);
				}
			}
			break;
		}
		
		
		// A single item shows no amount text; 5 shows "+ 5".
		if (count > 1)
		{
			itemInfo.priceCnt.text = "+ " + count.ToString ();
		}
		else
		{
			itemInfo.priceCnt.text = string.Empty;
		}
		
		string day = DataManager.Instance.GetString ("ST_DATE_0000001");
		// Days are numbered from one, so row 0 shows day 1.
		itemInfo.dayText.text = string.Format(day, (typeIndex + 1) );

		return list [typeIndex].AddReward;
	}
}
