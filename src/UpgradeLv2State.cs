using UnityEngine;
using FSM;

public class UpgradeLv2State : TSkillState<eSKILL>
{
	// 선정된 스킬 슬롯 정보
	private DataTable.ST_SKILL	__selectedSkillSlot;

	// 보스 스킬로 업그레이디 할건지 여부
	private bool				__isBossSkill = true;
	
	// @brief 레벨
	private int					__lv = 2;

	public UpgradeLv2State()
	{
		m_eState = eSKILL.UPGRADE_LV2;			
	}
	
	/**
	 * @brief TState<T> override, 진입 시 호출
	 */
	public override void BeginState()
	{
		base.BeginState();
		
		// 선정된 스킬 슬롯 정보
		__selectedSkillSlot = (DataTable.ST_SKILL)m_arg[0];
		
		// 슬롯이 없어요
		if (__selectedSkillSlot == null)
		{
			EndState();
			return;
		}
		
		// D, L, R 보스
		__lv = 2;


		// 보스 스킬 여부
		__isBossSkill = true;
		if (m_arg.Length >= 2)
		{
			if (m_arg[1] != null)
			{
				__isBossSkill = (bool)m_arg[1];
			}
		}


		// 업글 가능한 주인공이 없으면
		if (UnitControlManager.Instance.MainCharacter == null)
		{
			EndState();
			return;
		}

		// 레벨 설정 (사운드에 영향)
		UnitControlManager.Instance.MainCharacter.GetGameInfo.level = __lv;

		// 파츠 레벨 설정 (모양에 영향)
		if (UnitControlManager.Instance.MainCharacter.UpgradeParts != null)
		{
			UnitControlManager.Instance.MainCharacter.UpgradeParts.Level = __lv;
		}

		// D 보스 : 무기알파 setting
		if(UnitControlManager.Instance.AddWeapon != null)
		{
			UnitControlManager.Instance.AddWeapon.GetGameInfo.level = __lv;
		}

		// 버프 넣음
		UnitControlManager.Instance.MainCharacter.AddBuff(eSKILL.UPGRADE_LV2);

		// D 보스 : 서브 추가
		if(UnitControlManager.Instance.SubCharacter != null)
		{
			UnitControlManager.Instance.SubCharacter.GetGameInfo.level = __lv;

			// 파츠 레벨 설정 (모양에 영향)
			if (UnitControlManager.Instance.SubCharacter.UpgradeParts != null)
			{
				UnitControlManager.Instance.SubCharacter.UpgradeParts.Level = __lv;
			}
			
			// 버프 넣음
			UnitControlManager.Instance.SubCharacter.AddBuff(eSKILL.UPGRADE_LV2);
		}

		// MAX POWR 중이라면 Transfrom 변경 안한다
		if (!UnitControlManager.Instance.MainCharacter.BuffType.Contains(eSKILL.FULL_POWER))
		{
			//change upgradeweapon as level;						
			UnitControlManager.Instance.MainCharacter.ChangeWeaponLevel(__lv);
			
			// 모습 변경
			if (UnitControlManager.Instance.MainCharacter.UpgradeParts != null)
			{
				UnitControlManager.Instance.MainCharacter.UpgradeParts.SetTransform();
			}
			
			// D 보스 : 무기알파 setting
			if(UnitControlManager.Instance.AddWeapon != null)
			{
				UnitControlManager.Instance.AddWeapon.Upgrade(__lv);
			}

			// D 보스 : 서브 추가
			if(UnitControlManager.Instance.SubCharacter != null)
			{
				UnitControlManager.Instance.SubCharacter.ChangeWeaponLevel(__lv);
			}
		}

		// 보스 스킬일때
		if (__isBossSkill)
		{
			// 결과 색상
			Vector3 _pos = UnitControlManager.Instance.MainCharacter.transform.position;
			_pos.z -= 400;

			GameSceneManager.Instance.gameSound.PlayOneShotAudio("UI_Upgrade", eSoundType.FX);
			HFEffectManager.Instance.PlayEffect("FX_Transform",
			                                    true,
			                                    UnitControlManager.Instance.MainCharacter.transform,
			                                    _pos,
			                                    Vector3.zero,
			                                    new Vector3(1.5f, 1.5f, 1.5f));
		}

		EndState();
	}
	
	/**
	 * @brief TState<T> override, 탈퇴시 호출
	 */
	public override void EndState()
	{
		base.EndState();
		
		m_caller.RemoveState(m_eState);
	}
}
