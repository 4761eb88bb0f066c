/*
 * Turns player input into main-character movement through UnitControlManager, and exposes itself
 * as a static singleton. Init must run first: it registers the instance, fetches the control
 * manager, computes pixel-to-world scale factors and leaves input held. Update does nothing until
 * IsHold is set false. After that it runs the touch path each frame, which follows one finger and
 * turns its per-frame drag into a move direction. Release clears the singleton.
 */
using UnityEngine;


/// <summary>
/// 입력 매니저 (모바일에서는 터치 매니저)
/// </summary>		
public class InputManager : MonoBehaviour
{
	
	private static InputManager instance;
	// 입력 멈춤
	private bool isHold = true;
	// 터치 FinderID
	private int nFingerID;
	// 월드 좌표로 변경된 방향 벡터
	private Vector3 direction;
	// 플레이어 컨트롤
	private UnitControlManager unitControlManager;
	
	// 디바이스 픽셀 갭
	private float fHeightSize;
	private float fWidthSize;
	
	private Vector3 lastTouchPos;
	private float fSpeed = 10.0f;
	
	public static InputManager Instance {
		get { return instance;}
	}

	public bool IsHold {
		get { return isHold;}
		set { isHold = value;}
	}
	
	public void Init ()
	{
		instance = this;
		isHold = true;
		nFingerID = -1;
		if (null == unitControlManager)
		{
			unitControlManager = UnitControlManager.Instance;				
		}
		
		// 480 units span the screen width, so a 960-pixel-wide screen gives 0.5 per pixel. Height
		// uses 480 divided by the camera aspect: 960x640 gives 480/1.5 = 320 units over 640
		// pixels, also 0.5.
		fWidthSize = 1.0f / Screen.width * 480;
		fHeightSize = 1.0f / Screen.height * (480 / tk2dCamera.Instance.camera.aspect);
	}
	
	/// <summary>
	/// 키보드 입력 프로세스
	/// </summary>	
	void InputProcess ()
	{
		if (null == unitControlManager)
		{
			return ;
		}
		
		direction.x = 0.0f;
		direction.y = 0.0f;
		
		// The character is reset to IDLE first, so it stops when no key is held. Each held key
		// then overrides the move type and a later key wins: right plus up ends as UP with both x
		// and y set.
		unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.IDLE, direction);
		if(Input.GetKey("left")) {
			direction.x = -fSpeed;
			unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.LEFT, direction);
		}
		if(Input.GetKey("right")) {
			direction.x = fSpeed;
			unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.RIGHT, direction);
		}
		if(Input.GetKey("up")) {
			direction.y = fSpeed;
			unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.UP, direction);
		}		
		if(Input.GetKey("down")) {
			direction.y = -fSpeed;
			unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.DOWN, direction);
		}
		
		if( Input.GetKeyDown("z")) {
			unitControlManager.MainCharacter.SetAttack (!unitControlManager.MainCharacter.IsAttack);
		}
		
		unitControlManager.GameBackgroundMove ();
	}
	
	/// <summary>
	/// 터치 프로세스
	/// </summary>	
	void TouchProcess ()
	{		
		if (null == unitControlManager)
		{
			return ;
		}

		
		Touch[] myTouches = Input.touches;
				
		for(int i=0; i < myTouches.Length; i++) 
		{
			// While no finger is tracked, only the first new touch is claimed. Its start position
			// seeds the drag, and it is not processed further this frame.
			if( nFingerID == -1 && myTouches[i].phase == TouchPhase.Began )
			{
				nFingerID = myTouches[i].fingerId;
				lastTouchPos = myTouches[i].position;
				continue ;
			}
			
			if( nFingerID == myTouches[i].fingerId ) {
				if( myTouches[i].phase == TouchPhase.Moved )
				{
					Vector2 prevPos = lastTouchPos;
					Vector2 delta = (myTouches[i].position - prevPos);			
					// The drag since the previous frame is scaled to world units. A zero x drag
					// counts as LEFT.
					direction.x = delta.x * fWidthSize;
					direction.y = delta.y * fHeightSize;
					lastTouchPos = myTouches[i].position;
					if( direction.x > 0.0f ) {					
						unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.RIGHT, direction);
					} else {
						unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.LEFT, direction);
					}
				}
				else if(myTouches[i].phase == TouchPhase.Ended || myTouches[i].phase == TouchPhase.Canceled ) {
					// Lifting or cancelling frees the slot, so the next Began touch is claimed.
					nFingerID = -1;											
					direction = Vector3.zero;
					unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.IDLE, direction);
					lastTouchPos = myTouches[i].position;
				}
				else if(myTouches[i].phase == TouchPhase.Stationary) {
					direction = Vector3.zero;
					unitControlManager.ChangeMainCharacterMove (eCharacterMoveType.IDLE, direction);
				}
				
				// Once the tracked finger is handled, the remaining touches are ignored this
				// frame.
				break ;
			}
		}
		

		unitControlManager.GameBackgroundMove ();
	}
		
	
	/// <summary>
	/// Clears the variable.
	/// </summary>	
	public void Release ()
	{
		instance = null;
	}
	
	void Update ()
	{
		if(isHold) {
			return ;
		}
		
		TouchProcess ();
	}
}
