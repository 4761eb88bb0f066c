using UnityEngine;

public class GuidBodyRushState : TSkillState<eSKILL> 
{
	#region Serialize Fields

	#endregion Serialize Fields
	
	#region Member Variables
	
	#endregion Member Variables
	public float currentTime;
	
	private float InitDeltaTime = 1.0f;
	private float InitDestroyTime = 4.0f;
	
	public int step;
	public Enemy enemy;
	private Quaternion iniRotation;

	
	private float Speed = 200.0f;
	private float targetRotationSpeed = 0.0f;

	Vector3 targetPos = Vector3.zero;

	#region Constructor
	
	public GuidBodyRushState() 
	{
		m_eState = eSKILL.GUID_BODY_RUSH;
	}
	
	#endregion Constructor
	
	#region Functions - Override

	public override void BeginState() 
	{
		base.BeginState();

		enemy = m_arg[0] as Enemy;
		InitDeltaTime = (float)m_arg[1];
		InitDestroyTime = (float)m_arg[2];
		this.Speed = (float)m_arg[3];
		this.targetRotationSpeed = (float)m_arg[4];
		
		step = 0;
		currentTime = 0;
		
		iniRotation = enemy.transform.rotation;
		targetPos = Vector3.zero;
	}

	public override void PostUpdateState()
	{	
		base.PostUpdateState();

		switch(step)
		{
		case 0:		//준비시간	
			StartStep();
			break;
		case 1:		//이동시간
			Move();
			break;
		default:	//삭제
			EndState();
			break;
		}
	}

	#endregion Functions - Override
	
	#region Functions - Custom

	private void StartStep()
	{
		currentTime += Time.smoothDeltaTime;
		if(currentTime > InitDeltaTime)
		{
			currentTime -= InitDeltaTime;
			step = 1;
		} 
	}
	
	private void Move()
	{
		currentTime += Time.smoothDeltaTime;
		if(currentTime > InitDestroyTime)
		{
			currentTime = 0;
			step = 2;//삭제
		}

		if(UnitControlManager.Instance.MainCharacter != null)
		{
			targetPos = UnitControlManager.Instance.MainCharacter.transform.position;
		}
		else
		{
			targetPos = new Vector3(240.0f, -100.0f, enemy.transform.position.z);
		}
		 
		Vector3 targetVec = targetPos - enemy.transform.position;
		targetVec.Normalize();
		
		targetVec = Vector3.RotateTowards(enemy.transform.up, -targetVec, targetRotationSpeed * Time.smoothDeltaTime, 1.0f);
		
		enemy.transform.up = targetVec;
		
		targetVec = targetVec * -Speed * Time.smoothDeltaTime; 
		enemy.transform.position += targetVec;
		#if UNITY_EDITOR
		Debug.DrawRay(enemy.transform.position, targetVec * 2000 , Color.black, 5.0f);
		#endif
	}

	public override void EndState()
	{
		base.EndState();

		enemy.transform.rotation = iniRotation;

		m_caller.RemoveState(m_eState);

		enemy.ForceDieByTimeLimit();


		if(UnitControlManager.Instance.MainCharacter != null)
		{
			enemy.PlayExplosion();
		}
		
	}

	#endregion Functions - Custom
}
