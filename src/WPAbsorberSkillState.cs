using UnityEngine;
using System.Collections.Generic;
using FSM;
/**
 * @brief 일정 시간동안 무기 파츠가 보스에게서 날아오는 적 탄환을 회수한다. 
 * (일정 시간 후에 사라진다)
 */

public class WPAbsorberSkillState  : TSkillState<eSKILL>
{
	// @brief 스킬 쿨타임
	private float	__skillCoolTime;											// DB
	// @brief 스킬 지속 시간
	private float	__skillRunTime;												// DB
	// @brief 이펙트 슬롯에 모으는 시간
	private float	__skillCastingTime;											// DB
	// @brief 탄환 회수 반경
	private float	__wpAbsorberRadius;											// DB
	// @brief 무기의 회수 위치 (기존 무기에서 이동된 위치) 의 offset 값
	private Vector3	__wpAbsorberOffset = Vector3.zero;							// DB

	// @brief 이펙트 이름
	private string	__effName = string.Empty;

	// @brief 스킬 발동시간
	private float	__curSlotTime;
	private float	__curTime;
	private float	__curSkillCoolTime;

	// @brief 회수된 적 발사체가 무기로 이동하는 시간
	private float	__bulletMoveTime;

	// @brief 이펙트 슬롯에 모아 스킬이 발동 한건지 여부
	private bool	__actFlag;

	// @brief 발동 상태 플래그 변수
	private eWP_ABSORBER_STATE	__actState;

	// @brief 발동되는 동안 보이는 이펙트
	private Projectile[]	__actEffect = new Projectile[2];

	// @brief 이펙트 슬롯의 현재 포지션
	private Vector3		__curSlotPos = Vector3.zero;

	// @brief 날아갈 이펙트 슬롯에 모일 위치
	private Vector3		__moveToSlotPos = Vector3.zero;

	// @brief 적 발사체의 Z축에 offset
	private float		__bulletOffsetZ;


	// @brief 회수되는 적 발사체
	private class AbsorberProjectilesClass
	{
		// @bried 개체
		public Projectile	obj;

		// @brief 경과 시간 (__bulletMoveTime 이상경과하면 사라진다)
		public float		time;

		// @brief 시작 위치
		public Vector3		frompos;

		// @brief 종료 위치
		public Vector3		topos;
	}

	// @brief 회수되는 적 발사체 리스트
	private LinkedList<AbsorberProjectilesClass> __absorberProjectiles = new LinkedList<AbsorberProjectilesClass>();


	/**
	 * @enum eWP_ABSORBER_STATE
	 * @brief 발동 상태
	 */
	private enum eWP_ABSORBER_STATE
	{
		ENTER = 0,					// 진입
		ABSORBING,					// 회수 중
		RETURN,						// 제자리로 돌아가는 중
		FINISH,						// 종료
	}


	// @brief 생성자
	public WPAbsorberSkillState()
	{
		m_eState = eSKILL.WP_ABSORBER_SKILL;			
	}


	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();

		// 선정된 스킬 슬롯 정보
		DataTable.ST_SKILL _selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];

		// 무기가 없으면!
		if (UnitControlManager.Instance == null || UnitControlManager.Instance.MainCharacter == null || UnitControlManager.Instance.AddWeapon == null || _selectedSkillSlot == null)
		{
			EndState();
			return;
		}

		// 스킬 쿨타임
		__skillCoolTime = _selectedSkillSlot.CoolTime;
		// 스킬 지속 시간
		__skillRunTime = _selectedSkillSlot.RunTime;
		// 캐스팅 시간
		__skillCastingTime = _selectedSkillSlot.CastingTime;
		// 적 탄환 회수 반경
		__wpAbsorberRadius = _selectedSkillSlot.Arg1[0];
		// 적 발사체 회수 중심의 오프셋
		__wpAbsorberOffset.x = _selectedSkillSlot.Arg2[0];
		__wpAbsorberOffset.y = _selectedSkillSlot.Arg2[1];
		__wpAbsorberOffset.z = _selectedSkillSlot.Arg2[2];
		// 이펙트 
		__effName = _selectedSkillSlot.EffectName[0];

		// 변수 초기화
		__curSlotTime = 0.0f;
		__curSkillCoolTime = 0.0f;
		__curTime = 0.0f;

		// 플래그 초기화
		__actFlag = false;
		// Objects caught in range take this many seconds to fly to the weapon part, and
		// Absorbering removes them once their time reaches it.
		__bulletMoveTime = 0.3f;
		__actState = eWP_ABSORBER_STATE.ENTER;

		__curSlotPos = UnitControlManager.Instance.AddWeapon.transform.localPosition;
		// Used as each catch target's z in ActSkill, so caught bullets end at the weapon's
		// world depth less the offset's z.
		__bulletOffsetZ = UnitControlManager.Instance.AddWeapon.transform.position.z - __wpAbsorberOffset.z;

		// 이펙트 배열 초기화
		if (__actEffect == null)
		{
			__actEffect = new Projectile[2];
		}

		// A fresh list on every entry, so nodes from an earlier activation are never carried over.
		__absorberProjectiles = new LinkedList<AbsorberProjectilesClass>();
	}


	//!< 스킬모드가 되면 이펙트 슬롯으로 이펙트가 모인 후 이펙트를 발사한다 ENTER
	private void MoveToCenter()
	{
		// 이펙트가 모이기 전까지
		if (__actState != eWP_ABSORBER_STATE.ENTER)
		{
			return;
		}

		// Stays in ENTER until the casting time has built up; the effects are spawned once, on the
		// first frame past it.
		if (__curSlotTime >= __skillCastingTime)
		{
			if (!__actFlag)
			{
				// 포지션 초기화
				UnitControlManager.Instance.AddWeapon.transform.localPosition = __wpAbsorberOffset;
				__curSlotPos = UnitControlManager.Instance.AddWeapon.transform.localPosition;


				// 초기화
				Projectile.InitData _actData = new Projectile.InitData();
				_actData.prefabName = __effName;
				_actData.moveSpeed = 0;										// D, L, R, 중간 보스 제거 왼쪽 파츠 : 0.0f, 오른쪽 파츠 : 0.0f
				_actData.owner = UnitControlManager.Instance.CurrentBoss;
				_actData.targetObj = null;



				// 왼쪽과 오른쪽의 이펙트를 슬롯의 자식으로 한다.
				for (int i = 0; i < __actEffect.Length; i++)
				{
					// One effect for each entry of __actEffect, parented to effectSlot[i], so
					// effectSlot must have at least as many entries.
					__actEffect[i] = UnitManager.Instance.CreateProjectile(_actData, false, false);
					if (__actEffect[i] == null)
					{
						continue;
					}
					__actEffect[i].projectileCreateType = eProjectileCreateType.SKILLEFFECT;
					__actEffect[i].OwnDamage = 0.0f;

					Transform _parent = UnitControlManager.Instance.AddWeapon.effectSlot[i].transform;

					Vector3 _pos = UnitControlManager.Instance.AddWeapon.effectSlot[i].transform.position;
					// Moved 10 units along z from the slot.
					_pos.z += 10;

					__actEffect[i].gameObject.transform.parent = _parent;
					__actEffect[i].gameObject.transform.position = _pos;

					__actEffect[i].SetFire(true);
					// Plays inside the loop, so the sound can start once for each effect that was
					// created.
					GameSceneManager.Instance.gameSound.PlayAudio("WP_absorber", false, eSoundType.FX);
				}

				__actFlag = true;

				// 이펙트가 발사되어 발동 시작
				__actState = eWP_ABSORBER_STATE.ABSORBING;
			}

			return;
		}

		// 이펙트 이동
		__curSlotTime += GameTimer.smoothDeltaTime;

		// 이펙트 이동 시간 / 슬롯에 모이는 시간
		float _moveTimeRatio = __curSlotTime / __skillCastingTime;
		// The start point is the position taken at entry and the ratio grows each frame, so this
		// is a lerp from a fixed start. With casting 0.5 and a 0.1 step, the part is 20% of the
		// way after one frame.
		Vector3 _curSlotPos = Vector3.Lerp(__curSlotPos, __wpAbsorberOffset, _moveTimeRatio);
		
		UnitControlManager.Instance.AddWeapon.transform.localPosition	= _curSlotPos;
	}


	//!< 회수 중인 발사체 리스트에 이미 있는지 검색한다
	private bool FindFromAbsorberProjectileList(Projectile obj)
	{
		foreach(AbsorberProjectilesClass n in __absorberProjectiles)
		{
			if(n.obj == null)
				continue;
			
			if(n.obj == obj)
				return true;
		}
		
		return false;
	}

	// 회수 반경 안의 발사체
	private void ActSkill()
	{
		// 발사된 상태에서만 검사한다
		if (__actState != eWP_ABSORBER_STATE.ABSORBING)
		{
			return;
		}

		// 발동이 끝나면
		if (__curSkillCoolTime >= __skillRunTime)
		{
			// 흡수 이펙트를 해제한다
			for (int i = 0; i < __actEffect.Length; i++)
			{
				if (__actEffect[i] == null)
				{
					continue;
				}
				__actEffect[i].SetFire(false);
				__actEffect[i].Release();
				__actEffect[i] = null;
			}

			__actState = eWP_ABSORBER_STATE.RETURN;
		}



		// 상황이 연출되고 있는 와즁에도 적 발사체 검사는 진행됨
		__curSkillCoolTime += GameTimer.smoothDeltaTime;

		// 회수 유지하는 동안은 탐색한다
		if(__curSkillCoolTime < __skillRunTime - __bulletMoveTime)
		{
			foreach(Projectile bullet in UnitControlManager.Instance.ProjectileList)
			{
				// 발사체 없으면
				if(bullet == null)
					continue;

				// 꺼져 있는거는 넘어간다
				if(!bullet.gameObject.activeSelf)
					continue;

				// 리스트에 이미 있으면
				if(FindFromAbsorberProjectileList(bullet))
					continue;


				// 로켓이나 관통탄, 양방향 발사체는 무기에 넣지 않는다
				if (bullet.projectileActionType == eProjectileActionType.ROCKET ||
				    bullet.projectileDamageType == eProjectileDamageType.PENETRATE ||
				    bullet.projectileDamageType == eProjectileDamageType.PIERCING)
					continue;

				// 무기 발사체는 제외한다
				if(bullet == __actEffect[0] || bullet == __actEffect[1])
					continue;

				// 아군 발사체는 제외한다
				if(bullet.Owner != null)
				{
					if(bullet.Owner.unitType == eUnitType.MAINCHARACTER ||
					   bullet.Owner.unitType == eUnitType.WEAPONPARTS ||
					   bullet.Owner.unitType == eUnitType.SUBCHARACTER ||
					   bullet.Owner.unitType == eUnitType.SUB_WEAPON)
						continue;
				}


				// 범위 안인지 체크
				AbsorberProjectilesClass node = new AbsorberProjectilesClass();
				node.obj = null;
				node.time = 0;
				node.frompos = Vector3.zero;
				node.topos = Vector3.zero;

				Vector3 _frompos = bullet.transform.position;
				Vector3 _topos = UnitControlManager.Instance.AddWeapon.leftAnimController.transform.position;
				_topos.z = __bulletOffsetZ;

				// 거리 밖이면 우측 파츠 좌표로 계산해본다
				if(__wpAbsorberRadius < Vector3.Distance(_frompos, _topos))
				{
					// 우측
					_topos = UnitControlManager.Instance.AddWeapon.rightAnimController.transform.position;
					_topos.z = __bulletOffsetZ;
				}

				if (__wpAbsorberRadius >= Vector3.Distance(_frompos, _topos))
				{
					// The object's state machine is released so that this list alone moves it from
					// then on.
					bullet.stateMachine.Release();

					node.obj = bullet;
					node.frompos = _frompos;
					node.topos = _topos;

					__absorberProjectiles.AddFirst(node);
				}
			}
		}


		Absorbering();
	}  

	// 적 발사체 이동
	private void Absorbering()
	{
		if (__absorberProjectiles.Count <= 0)
		{
			return;
		}

		LinkedList<AbsorberProjectilesClass> _tempList = new LinkedList<AbsorberProjectilesClass>();

		foreach(AbsorberProjectilesClass node in __absorberProjectiles)
		{
			if(node.obj == null)
			{
				continue;
			}

			// Leaves on the frame after its time reaches the move time, so it gets one more frame
			// at its last eased position.
			if (node.time >= __bulletMoveTime)
			{
				node.obj.ForceDie();
				_tempList.AddFirst(node);
				continue;
			}

			// 이동 중인 발사체의 현재 진행시간
			node.time += GameTimer.smoothDeltaTime;

			// 천천히 주인공 무기로 다가간다
			float _ratio = node.time / __bulletMoveTime;
			if (_ratio >= 1.0f)
				_ratio = 0.9999f;

			// 위치 갱신
			// D, L, R 좌표 보정
			node.obj.transform.position = new Vector3(FSM.Util.easeInCirc(node.frompos.x, node.topos.x, _ratio), FSM.Util.easeInCirc(node.frompos.y, node.topos.y, _ratio), FSM.Util.easeInCirc(node.frompos.z, node.topos.z, _ratio));
		}

		// 흡수되어버린 발사체 리스트 삭제
		if (_tempList.Count > 0)
		{
			foreach(AbsorberProjectilesClass node in _tempList)
			{
				__absorberProjectiles.Remove(node);
			}
			_tempList.Clear();
		}
	}


	//!< 이펙트 슬롯의 포지션을 원치로 복귀
	private void ReturnTo()
	{
		if (__actState != eWP_ABSORBER_STATE.RETURN)
		{
			return;
		}

		// 스킬 쿨타임 체크
		if (__curTime >= __skillCoolTime)
		{
			// 이펙트의 포지션 원위치
			UnitControlManager.Instance.AddWeapon.transform.localPosition = UnitControlManager.Instance.MainCharacter.addWeaponSlot.position;

			// 스킬 종료
			__actState = eWP_ABSORBER_STATE.FINISH;
		}


		// 스킬 쿨타임 체크
		__curTime += GameTimer.smoothDeltaTime;

		// 이펙트 이동 시간 / 슬롯에 모으는 시간
		float _moveTimeRatio = __curTime / __skillCoolTime;
		// Starts from __curSlotPos, which MoveToCenter set to the offset, and reaches the slot
		// after __skillCoolTime seconds.
		Vector3 _curSlotPos = Vector3.Lerp(__curSlotPos, UnitControlManager.Instance.MainCharacter.addWeaponSlot.position, _moveTimeRatio);
		
		UnitControlManager.Instance.AddWeapon.transform.localPosition	= _curSlotPos;
	}


	/**
	 * @brief TState<T> override, 갱신시 호출
	 */
	public override void PostUpdateState ()
	{
		base.PostUpdateState();

		MoveToCenter();			// 이펙트가 모인다

		ActSkill();				// 이펙트가 발사되고 적 발사체를 회수한다.

		ReturnTo();				// 이펙트의 포지션을 원위치로 복귀

		// 마무리 단계에 이펙트가 발사중이면, 다 날아갈때까지 계속 유지한다.
		if(__actState == eWP_ABSORBER_STATE.FINISH)
		{
			// In FINISH the state stays alive until every caught object has flown in and been
			// removed.
			if(__absorberProjectiles.Count > 0)
			{
				Absorbering();
			}
			else
			{
				EndState();
				return;
			}
		}
	}

	
	/**
	 * @brief 스킬 종료시 발사체 회복
	 */
	private void ClearProjectile()
	{
		LinkedList<AbsorberProjectilesClass> _tempList = new LinkedList<AbsorberProjectilesClass>();

		foreach(AbsorberProjectilesClass node in __absorberProjectiles)
		{
			if(node.obj == null)
			{
				continue;
			}

			node.obj.ForceDie();
			_tempList.AddFirst(node);
			continue;
		}

		// 흡수되어버린 발사체 리스트 삭제
		if (_tempList.Count > 0)
		{
			foreach(AbsorberProjectilesClass node in _tempList)
			{
				__absorberProjectiles.Remove(node);
			}
			_tempList.Clear();
		}
		__absorberProjectiles.Clear();


		// 이펙트 발사 체 삭제
		if (__actEffect != null)
		{
			for (int i = 0; i < __actEffect.Length; i++)
			{
				if (__actEffect[i] == null)
				{
					continue;
				}
				__actEffect[i].SetFire(false);
				__actEffect[i].Release();
			}
		}
		// Set to null, so BeginState must make the array again on the next entry.
		__actEffect = null;

		if (UnitControlManager.Instance != null && UnitControlManager.Instance.AddWeapon != null)
		{
			// The weapon is given back its movement and its skill flag is cleared on every exit,
			// the early one in BeginState too.
			UnitControlManager.Instance.AddWeapon.Move	= true;
			UnitControlManager.Instance.AddWeapon.skillInfo.actSkill	= false;
		}
	}
	

	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		ClearProjectile();

		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}
}
