/*
 * Scrolls a vertical background built from reused BackgroundNode pieces, stacked in the order
 * given by loopInfo sequences, and drives speed lines and a mask sprite's alpha. Init hides the
 * pieces, reads the camera's screen size and starts the speed-line spawner. StartScroll then
 * stacks pieces up past the screen top, each moved down by its own MoveSprite coroutine. The
 * topmost piece, lastIndex, calls CreateSprite to stack the next piece above it, so the chain
 * renews itself. SetSpeed and SetBlackMaskAlpha change the shared scrollSpeed and speed-line
 * interval while this runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameBackground : MonoBehaviour 
{
	[System.Serializable]
	public class BGLoopInfo
	{
		public int[] indexArray;
		public bool isLoop = true;                                                                

		private int currentIndex;
		
		public void Init()
		{
			currentIndex = 0;
		}
		
		/// <summary>
		/// Returns map indices in order. Example: {2, 3} with isLoop false yields 2, then 3, then
		/// -1 until Init is called again.
		/// </summary>
		public int GetNextIndex()
		{
			if(currentIndex >= indexArray.Length)
			{
				if(!isLoop)
					return -1;
					
				currentIndex = 0;
			}
			int retIndex = indexArray[currentIndex];
			
			currentIndex++;
			return retIndex;
		}
	}

	#region Serialize Fields
	public SpriteRenderer blackMask;
	public float speedLineVelocity = 6.0f;		//배경 속도에 대해 5 -> 11
	public SpriteRenderer[] speedLine;
	public float removelength = 100.0f;			//처리 속도를 높이기 위해 화면 밖일 경우 그래픽적으로 보이지 않을 수 있는 화면 상단 추가 길이
	public float createLength = 0;				//sprite가 생성되는 화면 하단에 추가되는 길이
	#endregion Serialize Fields
	
	#region Member Variables
	/// <summary>
	/// Seconds between speed lines; the huge start value keeps ShowSpeedLine from spawning any
	/// until SetBlackMaskAlpha sets a real interval.
	/// </summary>
	private float speedLineInterval = 1000000000;
	
	private float height;
	private float screenWidth;
	public float width;
	/// <summary>
	/// Downward scroll in local units per second, shared by every MoveSprite and MoveSpeedLine
	/// coroutine and reset to 1400 by Init and StartScroll.
	/// </summary>
	private float scrollSpeed = 1400.0f;
	public BackgroundNode[] map;
	
	public int animatorIndex = -1;	// 애니메이터를 갖고 있는 맵 인덱스
	private tk2dCamera gameCamera;
	
	public List<BGLoopInfo> loopInfo;
	private BGLoopInfo currentLoop;
	private int currentLoopIndex;
	
	public float PosX
	{
		get { return posX; }
		set { posX = value; }
	}
	#endregion Member Variables
	
	private int lastIndex;
	private float posX;
	private bool isLoop;
	
	// 인스펙터에 보여지려고 만듬
	[SerializeField]
	private bool inspectorLoop;

	#region Unity Base
	public void Init(tk2dCamera camera)
	{	
		scrollSpeed = 1400.0f;
		posX = 0;
		lastIndex = 0;

		// With no pieces or no loop sequences Init stops here, leaving the screen size unread and
		// the speed lines not started.
		if(map.Length == 0)
			return;
			
		if(loopInfo.Count == 0)
			return;
				
		isLoop = false;
		currentLoop = null;
		currentLoopIndex = -1;
		
		for(int i = 0; i < map.Length; ++i)
		{
			map[i].gameObject.SetActive(false);
		}
		
		height = camera.ScreenExtents.height;
		screenWidth = camera.ScreenExtents.width;

		for(int i = 0; i < speedLine.Length; ++i)
		{
			speedLine[i].gameObject.SetActive(false);
		}
		
		StartCoroutine(ShowSpeedLine());
	}
	
	public void StartScroll(int loopIndex = 0)
	{
		scrollSpeed = 1400.0f;
		
		if(loopInfo.Count <= loopIndex || loopIndex < 0)
		{
			Debug.LogWarning("loopIndex error ");
			loopIndex = 0;		// 루프인덱스가 잘못이면 0으로 처리
		}
		
		if(currentLoopIndex == loopIndex)
			return;
		
		currentLoopIndex = loopIndex;
		currentLoop = loopInfo[loopIndex];
		currentLoop.Init();
		
		float position = 0;
		// x 경계값을 설정 
		float borderLine = width - screenWidth;
		
		// PosX scales the overflow width beyond the screen. Example: width 1000, screen width 800
		// and PosX 0.5 put the pieces at x -100.
		float explorePosX = -borderLine * PosX;
		
		// Stacks pieces from y 0 upward until their total height reaches the camera's screen
		// height; each piece gets its own MoveSprite coroutine.
		while(true)
		{
			if(height > position)
			{
				int nextIndex = currentLoop.GetNextIndex();												// 다음에 출력될 인덱스를 검색
				// -1 means a non-looping sequence ran out, so the next sequence in loopInfo takes
				// over, wrapping to 0 past the end.
				if(nextIndex == -1)
				{
					SetLoopIndex(currentLoopIndex + 1);													// 다음 인덱스로 넘김
					nextIndex = currentLoop.GetNextIndex();												// 다음에 출력될 인덱스를 검색
				}
				
				map[nextIndex].transform.localPosition = new Vector3(explorePosX, position, map[nextIndex].transform.localPosition.z);
				position += map[nextIndex].height;														// y의 길이만큼 추가함
				map[nextIndex].gameObject.SetActive(true);												// 활성화
				
				StartCoroutine(MoveSprite(nextIndex));													// 코루틴으로 처리(이동)
				lastIndex = nextIndex;
			}
			else
			{
				break;
			}
		}
	}
	
	public void SetLoopIndex(int index)
	{
		if(loopInfo.Count <= index)
		{
			index = 0;
		}
		
		if(index == currentLoopIndex)
		{
			if(currentLoop != null)
				currentLoop.Init();
			return;
		}
		
		currentLoopIndex = index;
		currentLoop = loopInfo[index];
		currentLoop.Init();
	}

	void LateUpdate()
	{
	}

	// 방어코드
	public void Release()
	{
		isLoop = false;

		for(int i = 0; i < map.Length; ++i)
		{
			map[i].gameObject.SetActive(false);
		}
	}
	
	private void CreateSprite()
	{
		int nextIndex = currentLoop.GetNextIndex();												// 다음에 출력될 인덱스를 검색
		if(nextIndex == -1)
		{
			SetLoopIndex(currentLoopIndex + 1);													// 다음 인덱스로 넘김
			nextIndex = currentLoop.GetNextIndex();												// 다음에 출력될 인덱스를 검색
		}
		
		// The new piece sits on the top edge of the last one (its y plus its height) and keeps its
		// own z.
		Vector3 tempPos = map[lastIndex].transform.localPosition;
		tempPos.y = tempPos.y + map[lastIndex].height;
		tempPos.z = map[nextIndex].transform.localPosition.z;
		map[nextIndex].gameObject.SetActive(true);
		map[nextIndex].transform.localPosition = tempPos;
		
		StartCoroutine(MoveSprite(nextIndex));
		lastIndex = nextIndex;

		map[nextIndex].Init();
		if(map[nextIndex].anim != null)
		{
			map[nextIndex].anim.Play();
		}
	}

	
	#endregion Functions - Override
	
	#region Functions - Custom

	// 에디터 백그라운드에 배치 기반 코루틴
	private IEnumerator ShowSpeedLine()
	{
		float waitTime = 0;
		int i = 0;
		int maxLine = speedLine.Length-1;
		for(;;)
		{
			while(waitTime < speedLineInterval)
			{
				waitTime += Time.smoothDeltaTime;
				yield return 0;
			}
			waitTime = 0;
			
			StartCoroutine(MoveSpeedLine(i));
			i++;
			if(i > maxLine) i = 0;
		}
	}
	
	// speedline - backgound 
	private IEnumerator MoveSpeedLine(int index)
	{
		if(speedLine.Length == 0)
			yield break;
				
		speedLine[index].gameObject.SetActive(true);	
		Vector3 pos = speedLine[index].transform.localPosition;
		// Example: at scroll speed 1400 and velocity 6 a line drops 8400 units per second,
		// crossing from 1536 to -800 in about 0.28 s.
		pos.y = 1536;	
		while(true)
		{
			// Speed lines scale with the background speed scrollSpeed, so SetSpeed also speeds them up.
			pos.y -= scrollSpeed * speedLineVelocity * GameTimer.smoothDeltaTime;
			
			if(pos.y < -800)	//화면 크러 800
			{
				speedLine[index].gameObject.SetActive(false);
				
				break;
			}
			else
			{
				speedLine[index].transform.localPosition = pos;
			}
			yield return null;	
		}
	}
	
	private IEnumerator MoveSprite(int index)
	{
		float iniPositionZ = map[index].transform.localPosition.z;
		float createPositionY = height + createLength;
		float removePositionY = -map[index].height - removelength;
		
		// percentage is where the piece's world y lies between the remove and create lines;
		// Lerp(20, 0, percentage) lowers z by up to 20 for a piece at the bottom and by nothing at
		// the top.
		float percentage = (map[index].transform.position.y - removePositionY) / (createPositionY - removePositionY);
		
		map[index].transform.position = new Vector3(map[index].transform.position.x, map[index].transform.position.y, map[index].transform.position.z - Mathf.Lerp(20f, 0f, percentage));

		
		float removeLine = -map[index].height - removelength;		// 화면 아래 어느정도 길이에 도착했을 때 지울지
		float createLine = height - map[index].height + createLength;		// 이 길이 이하로 떨어지면 스프라이트를 생성해서 이어 붙인다.
		while (true)
		{			
			float speed = scrollSpeed * GameTimer.smoothDeltaTime;			//게임속도에 따른 speed 조절
			float movspeed = 20 * GameTimer.smoothDeltaTime;
			
			Vector3 position = map[index].transform.localPosition;
			float borderLine = width - screenWidth;
			
				float explorePosX = -borderLine * PosX;
			
			position.y -= speed;
			position.x = explorePosX;
			
			position.z -= movspeed;
			map[index].transform.localPosition = position;			
			Vector3 newPos = map[index].transform.localPosition;	
			
			
			
			if(newPos.y < removeLine)					
			{
				position.z = iniPositionZ;
				map[index].transform.localPosition = position;
				
				map[index].gameObject.SetActive(false);	

				break;	// 스프라이트 삭제!
			}
			else
			{
				// Only the topmost piece spawns the next one, and CreateSprite moves lastIndex on,
				// so the spawn happens once rather than every frame.
				if(lastIndex == index)
				{
					if(map[index].transform.localPosition.y < createLine)
					{
						CreateSprite();		
						
					}
				}
			}
			
	
			
			yield return null;	
		}
	}
	

	public void SetSpeed(float speed, float time)
	{
		StartCoroutine(SpeedChange(speed, time));
	}
	
	private IEnumerator SpeedChange(float to, float time)
	{
		float orgTime = time;
		float elapsedTime = 0;
		float t = 0;
		
		float orgWidth = scrollSpeed;
		
		while(elapsedTime < orgTime)
		{
			elapsedTime += GameTimer.smoothDeltaTime;
			// Example: going from 1400 to 700 over 2 s gives 1050 after 1 s; a time of 0 or less
			// skips the loop and sets the target at once.
			t = elapsedTime / orgTime;
			
			scrollSpeed = Mathf.Lerp(orgWidth, to, t);
			yield return 0;
		}
		
		scrollSpeed = to;
	}
	
	
	
	public void SetBlackMaskAlpha(float alpha)
	{
		// The mask fades over 1 s. Above alpha 0.8 lines spawn every 0.1 s, above 0.4 every 0.2 s,
		// and otherwise effectively never.
		StartCoroutine(AlphaChange(alpha, 1f));
		
		if(alpha > 0.8)
			speedLineInterval = 0.1f;
		else if(alpha > 0.4)
			speedLineInterval = 0.2f;
		else
			speedLineInterval = 99999f;
	}
	
	private IEnumerator AlphaChange(float to, float time)
	{
		Color newColor = blackMask.color;
		float t = 0;
		float elapsedTime = 0;
		
		float orgAlpha = newColor.a;
		
		while(elapsedTime < time)
		{
			elapsedTime += GameTimer.smoothDeltaTime;
			t = elapsedTime / time;
			
			newColor.a = Mathf.Lerp(orgAlpha, to, t);
			blackMask.color = newColor;
			yield return 0;
		}
	}
	#endregion Functions - Custom
}
