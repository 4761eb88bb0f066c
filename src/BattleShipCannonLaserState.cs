/*
 * Runs a boss's two-volley laser cannon skill as a state, stepped once per frame through
 * PostUpdateState. BeginState reads timing from the skill's table row and plays effects on boss
 * sockets 14 and 15. FirstFire fires stationary lasers there after RunTime. SecondFire then waits
 * out CoolTime, plays effects on sockets 16 and 17, waits RunTime again and fires there. firstFire
 * carries the phase between the two methods. EndState destroys the lasers, tells the boss the
 * skill ended and removes this state from its caller.
 */
using UnityEngine;

public class BattleShipCannonLaserState : TSkillState<eSKILL>
{
	#region Member Variables
	private string effectName;
	private string weaponName;
	/// <summary>
	/// Shared wait timer: it counts up to delay before the first volley, is reset to 0 after it,
	/// and is reused for the delay before the second volley.
	/// </summary>
	private float firstVeryfyTime;
	/// <summary>
	/// Time since BeginState; the state ends only once this reaches totalTime and the second volley
	/// has fired.
	/// </summary>
	private float secondVeryfyTime;
	private float delay;
	private float casting;
	private float totalTime;
	private int firstSocketIndex = 14;
	private int	secondSocketIndex = 15;
	private int thirdSocketIndex = 16;
	private int	fourthSocketIndex = 17;
	/// <summary>
	/// Slots 0-1 hold the first volley and slots 2-3 the second; a slot stays null if
	/// ReCreateProjectile returned null.
	/// </summary>
	private Projectile[] attack = new Projectile[4];
	private FireType firstFire;

	private bool showCasting;
	#endregion Member Variables

	#region Constructor

	public BattleShipCannonLaserState() 
	{
		m_eState = eSKILL.BATTLESHIP_CANNON_LASER;
	}

	#endregion Constructor

	#region Functions - Override

	public override void BeginState() 
	{
		base.BeginState();

		// The socket indices are set again on every start, so both volleys use boss sockets 14 to
		// 17.
		firstSocketIndex = 14;
		secondSocketIndex = 15;
		thirdSocketIndex = 16;
		fourthSocketIndex = 17;

		DataTable.ST_SKILL arg = (DataTable.ST_SKILL)m_arg[0];
		
		if(arg == null || UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}
		
		effectName = arg.EffectName[0];
		weaponName = arg.EffectName[1];
		delay = arg.RunTime;
		casting = arg.CoolTime;
		// Example: CastingTime 1 and CoolTime 2 give totalTime 4. With RunTime 0.5 the first
		// volley fires at 0.5 s, the cooldown ends near 2.5 s, the second volley fires near 3 s
		// and the state ends at 4 s.
		totalTime = (arg.CastingTime * 2) + casting;
		attack = new Projectile[4];
		firstVeryfyTime = 0;
		secondVeryfyTime = 0;
		firstFire = FireType.NoFire;
		showCasting = false;

		for (int i = firstSocketIndex; i < secondSocketIndex + 1; ++i)
		{
			HFEffectManager.Instance.PlayEffect(effectName, true, UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].slot, UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].slot.transform.position, Vector3.zero, Vector3.one);
		}
	}

	#endregion Functions - Override

	#region Functions - Custom
	private void FirstFire()
	{
		if(UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			return;
		}
			
		if(firstFire != FireType.NoFire)
		{
			return;
		}
		
		firstVeryfyTime += GameTimer.smoothDeltaTime;
		if(firstVeryfyTime < delay)
		{
			return;
		}
		
		for (int i = 0; i < 2; ++i)
		{
			Projectile.InitData initData = new Projectile.InitData();
			initData.prefabName = weaponName;
			initData.moveSpeed = 0;
			initData.owner = UnitControlManager.Instance.CurrentBoss;
			initData.targetObj = null;


			attack[i] = UnitManager.Instance.ReCreateProjectile(initData);
			if(attack[i] == null)   continue;
			attack[i].projectileCreateType = eProjectileCreateType.BULLET;
			attack[i].OwnDamage = 0;	

			// i + firstSocketIndex maps slots 0-1 to sockets 14-15, and parenting keeps each
			// zero-speed laser attached as its socket moves.
			attack[i].transform.parent = UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i + firstSocketIndex].slot;
			attack[i].transform.position = UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i + firstSocketIndex].slot.transform.position;
			attack[i].SetFire(true);

			if (UnitControlManager.Instance.CurrentBoss.unitObject != null)
			{
				UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("CannonFire_First"); 
			}
		}
		GameSceneManager.Instance.gameSound.PlayAudio("Item_Laser", false, eSoundType.FX);
		
		firstVeryfyTime = 0;
		firstFire = FireType.Fire;
	}
	
	private void SecondFire()
	{
		if(UnitControlManager.Instance.CurrentBoss != null && UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			return;
		}
		
		if(firstFire != FireType.Fire)
		{
			return;
		}
		
		// CoolTime is consumed here and only reloaded by BeginState.
		if(casting > 0)
		{
			casting -= GameTimer.smoothDeltaTime;
			return;
		}
			
		
		// showCasting makes the socket 16-17 effects play once, on the first frame after the
		// cooldown, while the delay below is still counting.
		if(!showCasting)
		{	
			
			for (int i = thirdSocketIndex; i < fourthSocketIndex + 1; ++i)
			{
				HFEffectManager.Instance.PlayEffect(effectName, true, UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].slot, UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i].slot.transform.position, Vector3.zero, Vector3.one);
			}
			showCasting = true;
		}
		
		
		
		firstVeryfyTime += GameTimer.smoothDeltaTime;
		if(firstVeryfyTime < delay)
		{
			return;
		}
		
		for (int i = 2; i < 4; ++i)
		{
			Projectile.InitData initData = new Projectile.InitData();
			initData.prefabName = weaponName;
			initData.moveSpeed = 0;
			initData.owner = UnitControlManager.Instance.CurrentBoss;
			initData.targetObj = null;
			
			attack[i] = UnitManager.Instance.ReCreateProjectile(initData);
			if(attack[i] == null)   continue;
			
			attack[i].projectileCreateType = eProjectileCreateType.BULLET;
			attack[i].OwnDamage = 0;	
			
			attack[i].transform.parent = UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i + firstSocketIndex].slot;
			attack[i].transform.position = UnitControlManager.Instance.CurrentBoss.bossWeaponInfo[i + firstSocketIndex].slot.transform.position;
			attack[i].SetFire(true);
			
			if (UnitControlManager.Instance.CurrentBoss.unitObject != null)
			{
				UnitControlManager.Instance.CurrentBoss.unitObject.SetTrigger("CannonFire_Second"); 
			}
		}
		GameSceneManager.Instance.gameSound.PlayAudio("Item_Laser", false, eSoundType.FX);
		
		firstVeryfyTime = 0;
		firstFire = FireType.SecondFire; 
	}
	
	public override void PostUpdateState()
	{
		base.PostUpdateState();

		if(UnitControlManager.Instance.CurrentBoss == null || UnitControlManager.Instance.CurrentBoss.GetGameInfo.life <= 0)
		{
			EndState();
			return;
		}
		
		
		secondVeryfyTime += GameTimer.smoothDeltaTime;
		// FirstFire runs before SecondFire, so in the frame the first volley fires SecondFire
		// already sees Fire and starts the cooldown.
		FirstFire();
		SecondFire();
		// Both conditions are needed: the state outlasts totalTime if the second volley is late,
		// and it waits for totalTime if the volley fired early.
		if(secondVeryfyTime >= totalTime && firstFire == FireType.SecondFire)
		{
			EndState();
			return;
		}
	}

	public override void EndState()
	{
		if(attack != null)
		{
			for (int i = 0; i < attack.Length; i++)
			{		
				if(attack[i] == null)
				{
					continue;
				}
				Object.DestroyImmediate(attack[i].gameObject);
				attack[i] = null;
			}
			attack = null;
		}

		if(UnitControlManager.Instance.CurrentBoss!= null)
		{
			UnitControlManager.Instance.CurrentBoss.UseSkillend();
		}
		
		base.EndState();

		//다 되면 나를 삭제
		m_caller.RemoveState(m_eState);
	}
	#endregion Functions - Custom

	private enum FireType
	{
		NoFire = 0,
		Fire = 1,
		SecondFire = 2,
	}
}
