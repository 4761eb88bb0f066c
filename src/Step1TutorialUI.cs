/*
 * Fills each tutorial text mesh with a localized string.
 */
using UnityEngine;

public class Step1TutorialUI : MonoBehaviour
{
    public tk2dTextMesh[] text;

    private void OnEnable()
    {
        // Runs on every enable, so texts refresh whenever shown.
        for(int i = 0; i < text.Length; i++)
        {
            // {기본 텍스트} + 1, 2, 3...
            text[i].text = DataManager.Instance.GetString("ST_InGame_Tuto0000" + (i + 1), 0);
        }
    }
}
