using UnityEngine;


public class UnitUpgradeParts : MonoBehaviour
{
	//파츠가 가지는 Animator
	public Animator unitObj;
	
	//업그레이드 레벨
	private int level;


	// 파츠의 레벨을 설정한다.
	public int Level
	{
		get
		{
			return level;
		}

		set
		{
			level = value;
		}
	}

	//생성
	public void Create( int lev )
	{
		level = lev;

		Show(false);//비활성화 한다.
	}

	public void Show( bool show )
	{
		gameObject.SetActive(show);
	}

	//업그레이드 레벨 설정
	public void TransForm(int lev)
	{
		// Without an Animator the level is not stored either.
		if(unitObj == null) return;

		level = lev;

		// 자신이 활성화 상태가 아니면 변형시키지 않는다
		if(gameObject.activeSelf == false) return;

		unitObj.SetInteger("Upgrade", lev);
	}

	//업그레이드 레벨을 설정한다
	public void SetTransform()
	{
		if(unitObj == null) return;

		// 자신이 활성화 상태가 아니면 변형시키지 않는다
		if(gameObject.activeSelf == false) return;

		// Replays the stored level, so a level set by TransForm while this object was inactive
		// reaches the Animator once it is shown and this is called.
		unitObj.SetInteger("Upgrade", level);
	}
}
