/*
 * Scene singleton that opens popups by key: it looks up a prefab in prefabList, reuses the pooled
 * instance with that key or creates one under parentObj, activates it and calls Init on its
 * DefaultPopup or BasePopup. A touch-blocking box (the first child) and a popup camera are toggled
 * along with ShowPopupCount. RemovePopup and Release destroy instances and empty the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupManager : MonoBehaviour
{
	#region

	public enum POPUPTYPE
	{
		NONE,
		EXCEIPTION
	}

	#endregion
	#region Member

	public tk2dCamera  camera;
	/// <summary>
	/// Set in every Awake and cleared in OnDestroy; the most recent Awake wins.
	/// </summary>
	private static PopupManager instance = null;

	public GameObject parentObj; // 팝업을 생성했을 때 붙는 위치
	/// <summary>
	/// Taken from the first child in Awake, so that child must exist.
	/// </summary>
	private GameObject blockBox; // 터치 블락 객체

	/// <summary>
	/// Inspector prefabs by key; pool holds the created instances under the same keys.
	/// </summary>
	public List<KeyPair> prefabList = new List<KeyPair>();

	private List<KeyPair> pool = new List<KeyPair>();
	private int showPopupCount;
	#endregion

	#region Properties

	public static PopupManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Exposes the pool list itself, not a copy.
	/// </summary>
	public List<KeyPair> PrefabSaveList
	{
		get { return pool; }
	}

	public int ShowPopupCount
	{
		get{ return showPopupCount; }
		set{ showPopupCount = value; }
	}

	#endregion
	#region MonoBehaviour

	private void Awake()
	{
		instance = this;
		ShowPopupCount = 0;
		blockBox = gameObject.transform.GetChild(0).gameObject;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	#endregion
	#region Public

	/// <summary>
	/// 팝업이 하나라도 열려있으면 터치가 블락됩니다.
	/// </summary>
	public void ShowBlockBox(bool show, POPUPTYPE type = POPUPTYPE.NONE)
	{
		// The camera is only touched while the CameraManager object is inactive. The block box
		// follows show for EXCEIPTION, otherwise only while ShowPopupCount is below 1; this class
		// sets that count only in Awake.
		if(CameraManager.Instance.gameObject.activeSelf == false && ShowPopupCount < 1 && show == false)
		{
			camera.gameObject.SetActive(false);
		}
		else if(CameraManager.Instance.gameObject.activeSelf == false)
		{
			if(show == true) camera.gameObject.SetActive(true);
		}

		if(type == POPUPTYPE.EXCEIPTION)
		{

			blockBox.SetActive(show);
		}
		else if(ShowPopupCount < 1)
		{

			blockBox.SetActive(show);
		}
	}

	/// <summary>
	/// 현재 블락박스가 켜져있는지 확인
	/// true면 켜져잇고... flase면 꺼져있다
	/// </summary>
	/// <returns><c>true</c>, if box active state was blocked, <c>false</c> otherwise.</returns>
	public bool BlockBoxActiveState()
	{
		return blockBox.activeSelf;
	}

	public GameObject OpenPopup(string key, int btnType = 0, System.Action onOk = null, System.Action onClose = null, params object[] arg)
	{
		// An unknown key makes GetPopup return null and the next line throws. Reopening a key
		// re-inits the same pooled instance, and btnType is used only for "Default".
		ShowBlockBox(true);
		GameObject obj = GetPopup(key);
		obj.SetActive(true);

		if(key == "Default")
		{

			DefaultPopup popup = obj.GetComponent<DefaultPopup>();

			if(popup != null)
			{
				popup.Init(btnType, onOk, onClose, arg);
			}
		}
		else
		{
			BasePopup basepopup = obj.GetComponent<BasePopup>();
			basepopup.Init(onOk, onClose, arg);
		}

		return obj;
	}

	public void RefreshItemShopTotalMoney()
	{
		// A newly created instance is refreshed only if its prefab starts active, and is then
		// hidden.
		GameObject itemShopPop = FindSavePrefab("ItemShop");

		if(itemShopPop == null)
		{
			// 안열려있으면 새로 창을 만듬
			itemShopPop = GetPopup("ItemShop");
			SubRefreshItemShopTotalMoney(itemShopPop);
			itemShopPop.SetActive(false);
		}
		else
		{
			SubRefreshItemShopTotalMoney(itemShopPop);
		}
	}

	private void SubRefreshItemShopTotalMoney(GameObject obj)
	{
		ItemControl itemControl = obj.GetComponent<ItemControl>();

		if(itemControl == null)
		{
			return;
		}

		if(itemControl.gameObject.activeSelf == false)
		{
			return;
		}

		itemControl.TotalMoney = (int)DataManager.Instance.GetAccountData.jewel.Value;
	}

	/// <summary>
	/// Returns the pooled instance when one exists; with no prefab it logs the key and returns
	/// null.
	/// </summary>
	private GameObject GetPopup(string key)
	{
		GameObject prefab = FindPrefab(key);

		if(prefab != null)
		{
			GameObject obj = FindSavePrefab(key);

			if(obj != null)
			{
				return obj;
			}

			return CreatePopup(prefab, key);
		}

		Debug.LogError(key);

		return null;
	}

	private GameObject CreatePopup(GameObject prefab, string key)
	{
		GameObject popup = Instantiate(prefab) as GameObject;

		// Keeps the prefab's z depth and centers x and y under parentObj.
		popup.transform.parent = parentObj.transform;
		popup.transform.localPosition = new Vector3(0, 0, popup.transform.localPosition.z);

		KeyPair pair = new KeyPair();
		pair.key = key;
		pair.prefab = popup;
		pool.Add(pair);

		return popup;
	}

	#endregion
	#region Function

	private GameObject FindPrefab(string key)
	{
		KeyPair pair = prefabList.Find(item => item.key == key);
             
		if(pair != null)
		{
			return pair.prefab;
		}

		return null;
	}
	// 현재 팝업 창이 열려있는지 체크
	public bool IsOpenPopup(string key)
	{
		KeyPair pair = pool.Find(item => item.key == key );
		return pair != null && pair.prefab.gameObject.activeSelf;
	}

	// 풀에 담겨있는 팝업중에 원하는 팝업을 찾아줌..
	public GameObject FindSavePrefab(string key)
	{
		KeyPair pair = pool.Find(item => item.key == key);
             
		if(pair != null)
			return pair.prefab;

		return null;
	}

	/// <summary>
	/// Destroys the first pooled match, so the next OpenPopup for that key builds a new instance.
	/// </summary>
	public void RemovePopup(string key)
	{
		KeyPair pair = pool.Find(item => item.key == key);

		if(pair != null)
		{
			Destroy(pair.prefab);
			pool.Remove(pair);
		}
	}

	public void OnQuitGame()
	{
		// With the tutorial unfinished, temporary account data is reset before exit.
		if(DataManager.Instance.GetAccountData.tutorialComplete.Value == 0)
		{
			DataManager.Instance.TempAccountDataInit();
		}

		if(GallenexMgr.Instance != null)
		{
			GallenexMgr.Instance.OnExit();
		}
	}

	public void IsWarringCheck()
	{
		// Logs each active pooled popup while the block box is up and the main camera object is
		// inactive.
		if(blockBox.activeSelf && !CameraManager.Instance.camera.activeSelf)
		{
			for(int i = 0 ; i < pool.Count ; i++)
			{
				if(pool[i].prefab.activeSelf)
				{
					Debug.Log("Warring : " + pool[i].prefab.name);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every child of parentObj, pooled or not, empties the pool, then hides the block box
	/// if ShowPopupCount is below 1.
	/// </summary>
	public void Release()
	{
		// 활성화 되어있는 팝업들을 비활성화 시킴
		for(int i = 0 ; i < pool.Count ; i++)
		{
			if(pool[i].prefab.activeSelf)
			{
				pool[i].prefab.SetActive(false);
			}
		}

		// 팝업을 삭제해보자
		while(parentObj.transform.childCount > 0)
		{
			DestroyImmediate(parentObj.transform.GetChild(0).gameObject);
		}

		pool.Clear();

		Instance.ShowBlockBox(false);
	}

	#endregion
	#region Nested Classes

	[System.Serializable]
	public class KeyPair
	{
		public string key;
		public GameObject prefab;
	}

	#endregion
}
