/*
 * A shop slot for one upgrade material. Init binds it to a material Index and a purchase callback,
 * and picks up its icon, count and price text from the first three children. The buy button looks
 * up the price row and opens a purchase popup with OnBuy as its callback. OnBuy spends jewels,
 * saves, and passes the Index to the callback, which updates counts and plays the animations
 * exposed below.
 */
using UnityEngine;

public class AccountMaterial : MonoBehaviour
{
	public Animation clickAnim1;
	public tk2dSpriteAnimator clickAnim2;
	
	public Animation upgradeAnim;
	public Animation shortageMaterialAnim;
	public tk2dTextMesh balloonText;
	
	/// <summary>
	/// Receives the material Index given to Init, not the slot position.
	/// </summary>
	public delegate void OnHandler(int index);

	private int _index;
	private OnHandler _handler;

	private GameObject _material;
	private tk2dTextMesh _count;
	private tk2dTextMesh _price;
	
	public GameObject Material
	{
		get { return _material;}
		set { _material = value;}
	}
	
	public tk2dTextMesh Count
	{
		get { return _count;}
		set { _count = value;}
	}
	
	public tk2dTextMesh Price
	{
		get { return _price;}
		set { _price = value;}
	}
	
	public void Init(int index, OnHandler handler)
	{
		_index = index;
		_handler = handler;
		
		// Child order matters: 0 is the icon, 1 the count text, 2 the price text.
		Material = transform.GetChild (0).gameObject;
		Count = transform.GetChild (1).GetComponent<tk2dTextMesh>();
		Price = transform.GetChild (2).GetComponent<tk2dTextMesh>();
		
		balloonText.text = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_000015");
	}

	void OnBuyButton ()
	{
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
		
		var dataManager = DataManager.Instance;
		var dataTable = dataManager.dataTable;
		
		// The loop does not stop at a match, so the last row with this Index wins; if no row
		// matches, row 0 is used.
		int listIndex = 0;
		
		for (int i=0; i<dataTable.st_upgrade_material.Count; i++)
		{
			if (_index == dataTable.st_upgrade_material[i].Index)
			{
				listIndex = i;
			}
		}
		
		int price = DataManager.Instance.dataTable.st_upgrade_material[listIndex].Price;
		
		// OnBuy is handed to the popup as its callback, and the price goes in as the last
		// argument.
		PopupManager.Instance.OpenPopup("Purchase", 0, OnBuy, null, "ST_PURCHASE_0000007",price);
	}

	void OnBuy ()
	{
		var dataManager = DataManager.Instance;
		var dataTable = dataManager.dataTable;

		int listIndex = 0;
		
		for (int i=0; i<dataTable.st_upgrade_material.Count; i++)
		{
			if (_index == dataTable.st_upgrade_material [i].Index)
			{
				listIndex = i;
			}
		}
        UmengMgr.Buy(string.Format("MaterialShop{0}", listIndex), dataTable.st_upgrade_material[listIndex].SaleCount, dataTable.st_upgrade_material[listIndex].Price);

		int price = dataTable.st_upgrade_material [listIndex].Price;
		int myGold =(int)dataManager.GetAccountData.jewel.Value;
		
		// With fewer jewels than the price, for example 40 against 50, the shop popup opens
		// instead and nothing is spent.
		if (myGold < price)
		{
			MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
			PopupManager.Instance.OpenPopup("PropertyShop", 0);
			return;
		}
			
		// Without a handler, nothing is charged or saved.
		if(_handler != null)
		{
			MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
			// Jewels are taken off and saved before the handler adds the material.
			dataManager.GetAccountData.SaveJewel(-price);
			MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();
			
			dataManager.SaveToPlayerPrefabs();
			
			_handler(_index);
		}
	}
	
	public void ClickAnimPlay()
	{
		clickAnim2.Play();
		clickAnim1.Play();
	}
	
	public void UpgradeAnimPlay()
	{
		upgradeAnim.Play();
	}
	
	public void ShortageMaterialAnimPlay()
	{
		shortageMaterialAnim.Play();
	}
}
