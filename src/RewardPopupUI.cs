/*
 * Shows a received present and credits it to the account in the same call: jewels, several
 * materials or a character tag, then saves. index and count are parallel lists read by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardPopupUI : MonoBehaviour
{
	public GameObject materialObject;
	public GameObject jewelObject;
	public tk2dSprite []materialImg;
	public tk2dTextMesh[] materialText;
	public tk2dTextMesh jewelText;
	
	public tk2dSprite characterImg;
	public tk2dTextMesh title;
	public tk2dTextMesh text1;
	
	public void Init(int type, List<int> index, List<int> count)
	{
		title.text = DataManager.Instance.GetString ("ST_PRESENT_000001");
		text1.text = DataManager.Instance.GetString ("ST_PRESENT_000002");
		
		// All three reward views start hidden, and only the matching one is shown.
		materialObject.SetActive (false);
		jewelObject.SetActive (false);
		characterImg.gameObject.SetActive (false);
		
		switch (type)
		{
		case (int)MailData.eRewardType.Jewel:
			{
				jewelObject.SetActive (true);
				// Only the first count entry is used for jewels.
				jewelText.text = count[0].ToString ();
				
				DataManager.Instance.GetAccountData.SaveJewel (count[0]);
				UmengMgr.BonusCoin((int)count[0],4);
			}
			break;
			
		case (int)MailData.eRewardType.Material:
			{
				materialObject.SetActive (true);
				
				// Entry i uses materialImg[i] and materialText[i], so both arrays and index need
				// at least count.Count entries.
				for (int i=0; i<count.Count; i++)
				{
					materialImg[i].SetSprite(string.Format("Material0{0}_Active", index[i]));
					
					// A single item shows no number.
					if (count[i] > 1)
						materialText[i].text = count[i].ToString ();
					else
						materialText[i].text = string.Empty;
					
					// Adds to the amount already owned; for example, 2 owned plus 3 received gives
					// 5.
					int save = DataManager.Instance.GetAccountData.GetMaterial(index[i]) + count[i];
					DataManager.Instance.GetAccountData.SetMaterial (index[i], save);
				}
			}
			break;
			
		case (int)MailData.eRewardType.Character:
			{
				characterImg.gameObject.SetActive (true);
				
				characterImg.SetSprite(string.Format("Tag_{0}",index[0]));
				DataManager.Instance.GetAccountData.AddCharacterList (index[0]);
			}
			break;
		}
		
		// Saves for every type, including one not listed above.
		DataManager.Instance.SaveToPlayerPrefabs ();
	}
}
