/*
 * Displays the account level as text and lights a row of gauge objects in proportion to progress
 * through the current level. Init must run to refresh both; at level 1 the gauge is left
 * untouched.
 */
using UnityEngine;

public class Account : MonoBehaviour
{
    public tk2dTextMesh levelText;
    public GameObject[] guage;
    
    public void Init()
    {
        LevelUpdate();
        ExpUpdate();
    }

    private void LevelUpdate()
    {
        levelText.text = DataManager.Instance.GetAccountData.level.Value.ToString();
    }

    private void ExpUpdate()
    {
        int level =(int)DataManager.Instance.GetAccountData.level.Value;
        int maxExp = DataManager.Instance.GetMaxExp(level);
        int preMaxExp = DataManager.Instance.GetMaxExp(level -1);
        // Experience is cumulative, so the previous level's threshold is subtracted to get
        // progress within this level.
        int currentExp = (int)DataManager.Instance.GetAccountData.exp.Value - preMaxExp;
        
        if(level == 1)
            return;
        
        float ratio = (float)currentExp / (float)(maxExp - preMaxExp);
        // Lerp clamps the ratio to 0..1 and the cast truncates: with thresholds 100 and 200, exp
        // 150 and 10 objects, targetExp is 5, so indices 0 to 5 light.
        int targetExp = (int)Mathf.Lerp(0, guage.Length, ratio);
        for(int i = 0; i < guage.Length; i++)
        {
            if(i <= targetExp)
            {
                guage[i].SetActive(true);
            }
            else
            {
                guage[i].SetActive(false);
            }
        }

        
    }
}
