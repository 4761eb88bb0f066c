/*
 * Shows the account's jewel count and level and opens store-related popups from either the main
 * menu or the game scene. SetStageSeal gates content on cleared stages and shows a notice popup
 * when the check fails.
 */
using UnityEngine;

public class PropertyStore : MonoBehaviour {
    public tk2dTextMesh myJewel;
    public tk2dTextMesh myLevel;

    public void SetJewelCoinText(){
		myJewel.text = DataManager.Instance.GetAccountData.jewel.Value.ToString();
	}

    public void SetJewelText(string jewel){
        myJewel.text = jewel;
    }

    /// <summary>
    /// The account level, shown by the game scene's store; a store without the text ignores it.
    /// </summary>
    public void SetLevel(int level){
        if (myLevel != null)
            myLevel.text = level.ToString();
    }

    #region STORE
	public void OnAccountJewel()
	{
		(MainMenuScene.Instance != null ? MainMenuScene.Instance.lobbySound : GameSceneManager.Instance.gameSound).PlayOneShotAudio("Button_04", eSoundType.FX);
  		// The click sound comes from the lobby when MainMenuScene exists, otherwise from the game
  		// scene.
  		GameObject savePopup = PopupManager.Instance.OpenPopup("PropertyShop", 0);
		PropertyStorePopup storePopup = savePopup.GetComponent<PropertyStorePopup>();
	}

    #endregion
    public bool SetStageSeal(int index)
    {
        AccountData.AccountDataInfo account = DataManager.Instance.GetAccountData;

        // Passes when clearStageIndex is at least index, e.g. 5 cleared allows index 5 but not 6.
        if ((int)account.clearStageIndex.Value >= index)
        {
            return true;
        }
        else
        {
            PopupManager.Instance.OpenPopup("Default", 2, null, null, "ST_SHOP_EVENT_000001", "ST_SHOP_EVENT_000002");
            return false;
        }
    }
    public void SimplePurchaseOpen(string type, int lackPrice)
    {
        // type and lackPrice are passed through as popup arguments.
        PopupManager.Instance.OpenPopup("SimplePurchase", 0, null, null, type, lackPrice);
    }
}
