/*
 * Popup wrapper that passes its first argument to a CharacterInfoManager as the starting row,
 * re-renders the panel and its property button on request, and clears preview projectiles on
 * cancel.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInfoPopup : BasePopup {
	public delegate void OnHandler(int index);

	public CharacterInfoManager infoManager;

	private List<int> pilotIndexList;
	public List<int> PilotIndexList {
		get { return pilotIndexList; }
		set { pilotIndexList = value; }
	}

	private OnHandler actionEvent;

	#region 상속함수
	/// <summary>
	/// arg[0] must be a boxed int, or the cast throws.
	/// </summary>
	public override void Init(System.Action onOkHandler, System.Action onCloseHandler, params object[] arg) {
		base.Init(onOkHandler, onCloseHandler, arg);
		infoManager.Init((int)arg[0]);
	}
	#endregion

	public void DelegateDescription(OnHandler handler) {
		actionEvent = handler;
	}

	/// <summary>
	/// 정보창 컨트롤 리스트 갱신
	/// </summary>
	public void Render(int index) {		
		infoManager.Render(index);
		infoManager.propertyButton.Render(index);		
		if(actionEvent != null)
			actionEvent(index);		
	}

	public override void OnCancel() {
		base.OnCancel ();
		infoManager.ReleaseProjectile();
	}
}
