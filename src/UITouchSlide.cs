/*
 * Turns left-mouse or touch drags over UI colliders into a swipe direction, checked once per frame
 * in LateUpdate. A ray from uiCamera, skipping the DUMMY_COLLISION layer, must hit slidBoxCollider
 * or the optional touchBoxCollider. The press position is stored on the button-down frame, and
 * later frames compare the offset in screen pixels with dragValue. Callers read SlideDirection,
 * and assigning it also drops any pending press.
 */
using UnityEngine;

public class UITouchSlide : MonoBehaviour 
{
	#region Enum
	public enum Direction
	{
		NONE = 0,
		UP,
		DOWN,
		LEFT,
		RIGHT,
		TOUCH,
	}
	#endregion
	
	
	#region Variable
	// 터치 체크 박스 콜라이더
	public BoxCollider slidBoxCollider;
	public BoxCollider touchBoxCollider;
	public Camera uiCamera;
	
	/// <summary>
	/// This is the minimum offset in screen pixels from the press point before a swipe is reported;
	/// with 2.0, a 3-pixel move to the right gives RIGHT.
	/// </summary>
	public float dragValue = 2.0f;
	#endregion
	
	
	#region Private Variable
	Direction _direction;
	Vector3 _firstTouchPos;	
	/// <summary>
	/// True while a press that began on a collider is being tracked and no swipe has been reported
	/// yet.
	/// </summary>
	bool _useFirstTouch = false;
	#endregion
	
	
	#region Property
	public Direction SlideDirection
	{
		get
		{
			return _direction;
		}
		set
		{
			_direction = value;
			_useFirstTouch = false;
		}
		
	}
	#endregion
	
	
	#region Unity Function
	void LateUpdate()
	{
		MouseProcess();
	}
	#endregion
	
	
	#region Touch
	void MouseProcess()
	{
		if(Input.GetMouseButton(0))
		{
			Vector3 pos = Input.mousePosition;
			Ray ray = uiCamera.ScreenPointToRay(pos);
			RaycastHit hit;
			
			int layerMask = ~(1 << LayerMask.NameToLayer("DUMMY_COLLISION"));

			if(Physics.Raycast(ray, out hit, 1000.0f, layerMask))
			{
				if(hit.collider == slidBoxCollider)
				{	
					// 처음 클릭 했을 시점부터 체크
					if(_useFirstTouch == false && Input.GetMouseButtonDown(0))
					{
						_useFirstTouch = true;
						_firstTouchPos = pos;
					}
					// 처음 클릭 했으니 드래그 체크
					else if(_useFirstTouch == true)
					{
						// 마우스 포지션의 초기값을 뺀다
						pos = pos - _firstTouchPos;
						// X is tested before Y, so a diagonal offset of (-5, 5) with dragValue 2
						// gives LEFT, not UP.
						if(pos.x < -dragValue)
						{
							_direction = Direction.LEFT;
							_useFirstTouch = false;
						}
						else if(pos.x > dragValue)
						{
							_direction = Direction.RIGHT;
							_useFirstTouch = false;
						}
						else if(pos.y > dragValue)
						{
							_direction = Direction.UP;
							_useFirstTouch = false;
						}
						else if(pos.y < -dragValue)
						{
							_direction = Direction.DOWN;
							_useFirstTouch = false;
						}
					}
					else if(_useFirstTouch == false)
					{
						// Reached while held after a swipe was reported, or after a press that
						// began elsewhere, so a reported swipe lasts only until the next frame
						// held over the collider.
						_direction = Direction.NONE;
					}
				}
				else if(touchBoxCollider != null && hit.collider == touchBoxCollider)
				{
					// 처음 클릭 했을 시점부터 체크
					if(_useFirstTouch == false && Input.GetMouseButtonDown(0))
					{
						_useFirstTouch = true;
						_firstTouchPos = pos;
					}
					// 처음 클릭 했으니 드래그 체크
					else if(_useFirstTouch == true)
					{
						// Unlike the slide collider, a held press here reports TOUCH until the
						// offset passes dragValue.
						_direction = Direction.TOUCH;
						// 마우스 포지션의 초기값을 뺀다
						pos = pos - _firstTouchPos;
						if(pos.x < -dragValue)
						{
							_direction = Direction.LEFT;
							_useFirstTouch = false;
						}
						else if(pos.x > dragValue)
						{
							_direction = Direction.RIGHT;
							_useFirstTouch = false;
						}
						else if(pos.y > dragValue)
						{
							_direction = Direction.UP;
							_useFirstTouch = false;
						}
						else if(pos.y < -dragValue)
						{
							_direction = Direction.DOWN;
							_useFirstTouch = false;
						}
					}
					else if(_useFirstTouch == false)
					{
						_direction = Direction.NONE;
					}
				}
			}
		}
		else
		{
			// A release that ends a tracked press without a swipe keeps the current value, so a
			// tap on touchBoxCollider still reports TOUCH on this frame and becomes NONE on the
			// next.
			if(_useFirstTouch == false)
				_direction = Direction.NONE;
			_useFirstTouch = false;
		}
	}
	#endregion
	
	void OnCharacterInfoPopup()
	{
		MainMenuScene.Instance.lowerViewManager.slotView.CharacterInfoView();
		
	}
}
