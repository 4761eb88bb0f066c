/*
 * Purchase confirmation popup whose title, body and price come from Init's arguments, and which
 * plays a purchase sound when confirmed.
 */
using System;
using UnityEngine;

public class PuchaseByCashPopup : BasePopup
{
	public tk2dTextMesh title;
	public tk2dTextMesh ok;
	public tk2dTextMesh content;
	public tk2dTextMesh priceText;
    public GameObject popup;
	/// <summary>
	/// arg needs at least three entries: [0] title key, [1] content key, [2] price.
	/// </summary>
	public override void Init(Action onOkHandler, Action onCloseHandler, params object[] arg)
	{
		base.Init(onOkHandler, onCloseHandler, arg);
		
		DataManager data_mgr = DataManager.Instance;
		
		title.text = data_mgr.GetString(arg[0].ToString());
		ok.text = data_mgr.GetString("ST_CHARACTERS_SHOP_000001");
		content.text = data_mgr.GetString(arg[1] as string);
		// For example, a price of 1100 shows "1100" followed by the ST_WON text.
		priceText.text = arg[2].ToString() + data_mgr.GetString ("ST_WON");
	}
	
	public override void OnOk ()
	{
		base.OnOk ();
		gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
	}
}
