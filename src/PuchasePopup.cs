/*
 * Confirmation popup for spending jewels. Init takes a content string key and a boxed int price.
 * If the account has fewer jewels than the price, OnButton opens the jewel store and hides this
 * panel. Otherwise it confirms.
 */
using UnityEngine;

public class PuchasePopup : BasePopup
{
	public tk2dTextMesh title;

	public tk2dTextMesh ok;

	public tk2dTextMesh content;
	
	public tk2dTextMesh priceText;
	
	public GameObject popup;

	private int price;
	
	public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg)
	{
		base.Init(onOkHandler, onCloseHandler, arg);
		DataManager instance = DataManager.Instance;
		title.text = instance.GetString("ST_PURCHASE_0000006", 0);
		ok.text = instance.GetString("ST_CHARACTERS_SHOP_000001", 0);
		content.text = instance.GetString(arg[0] as string, 0);
		// arg[1] must be a boxed int, because unboxing with this cast throws for any other type.
		price = (int)arg[1];
		this.priceText.text = arg[1].ToString();
	}

	private void OnButton()
	{
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		int jewel = (int)DataManager.Instance.GetAccountData.jewel.Value;
		if(jewel < price)
		{
			// PopupActive is passed to OpenPopup so the panel hidden below can be shown again.
			PopupManager.Instance.OpenPopup("PropertyShop", 0, null, PopupActive);
			popup.SetActive(false);
			return;
		}
		OnOk();
	}

	private void PopupActive()
	{
		popup.SetActive(true);
	}

}
