/*
 * Popup for buying a skill charge during a game. Open reads the stored charges and shows either
 * that count, when any remain, or the jewel price from the constant table. OnBuy uses a charge or
 * spends jewels, runs the buy callback, saves and closes through OnClose. OnClose resumes FX
 * sounds and runs the cancel callback, so a buy runs both callbacks. FX sounds stay paused while
 * the popup is open.
 */
using UnityEngine;

public class SkillPurchase : MonoBehaviour
{
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh priceText;
	public tk2dTextMesh conutText;
	public tk2dTextMesh freeText;
	public GameObject priceObject;
	public GameObject countObject;
	
	private DataManager _dataManager;
	private int _price;
	/// <summary>
	/// Holds the charges counted when Open ran; OnBuy reads this copy.
	/// </summary>
	private uint _count;
	
	private System.Action _buyCallBack;
	private System.Action _cancelCallBack;
	
	public void Open(System.Action onBuyHandler, System.Action onCancelHandler)
	{
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
		
		_buyCallBack = onBuyHandler;
		_cancelCallBack = onCancelHandler;
		
		_price = 0;
		_count = 0;
		
		_dataManager = DataManager.Instance;
		
		freeText.text = _dataManager.GetString ("ST_ITEM_DESCRIPTION_000004") + "X";
		titleText.text = _dataManager.GetString ("ST_PURCHASE_0000004");
		descriptionText.text = _dataManager.GetString ("ST_PURCHASE_0000005");
		
		_count = _dataManager.GetAccountData.itemData.skillChargeCount.Value;
		
		// Any stored charge makes this purchase free and hides the price.
		if (_count > 0)
		{
			priceObject.SetActive (false);
			countObject.SetActive (true);
			
			conutText.text = _count.ToString ();
		}
		else
		{
			priceObject.SetActive (true);
			countObject.SetActive (false);
			
			// The price comes from row 0 of the constant table.
			_price = _dataManager.dataTable.st_constant_value [0].SkillPrice;
			priceText.text = _price.ToString ();
		}
		
		gameObject.SetActive (true);
		
		GameSceneManager.Instance.gameSound.PauseAllByType(eSoundType.FX);
	}
	
	public void OnClose ()
	{
        GameSceneManager.Instance.gameSound.ResumeAllByType(eSoundType.FX);
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("Button_04", eSoundType.FX);
		gameObject.SetActive (false);
		
		if(_cancelCallBack != null)
		{
			_cancelCallBack();
		}
	}
	
	public void OnBuy ()
	{
		// Stored charges are used first; no jewels are spent while any remain.
		if (_count > 0)
		{
			_dataManager.GetAccountData.itemData.skillChargeCount.Value -=1;
			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
			
			if(_buyCallBack != null)
			{
				_buyCallBack();
			}
			
			_dataManager.SaveToPlayerPrefabs();
			
			OnClose ();
			
			return;
		}
		
		// With too few jewels, the store opens and the popup stays open with FX still paused.
		if (_price > _dataManager.GetAccountData.jewel.Value)
		{
			if (GameSceneManager.Instance != null)
			{
				GameSceneManager.Instance.OpenGamePropertyStoreUI(0);
			}
			return;
		}
		
		GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
		UmengMgr.Buy("BuySkill", 1, _price);
		
		// A negative amount spends the price.
		_dataManager.GetAccountData.SaveJewel(-_price);
		
		if(_buyCallBack != null)
		{
			_buyCallBack();
		}
		
		_dataManager.SaveToPlayerPrefabs();
		
		OnClose ();
	}
}
