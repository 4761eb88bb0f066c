/*
 * Toggles a popup and, when it opens, fills its two text meshes with strings fetched by key and
 * each mesh's font size.
 */
using UnityEngine;

public class UpgradeInformation : MonoBehaviour
{
	public GameObject popup;
	
	public TextMesh titleText;
	public TextMesh propertyText;
	
	void OnPopup()
	{
		popup.SetActive(!popup.activeSelf);
		
		// This is read after the toggle, so the text refreshes only when the popup opens.
		if(popup.activeSelf)
		{
            titleText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000011", titleText.fontSize);
            propertyText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000012", propertyText.fontSize);
		}
	}
}
