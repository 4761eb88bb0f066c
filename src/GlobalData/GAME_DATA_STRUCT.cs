using UnityEngine;
using System.Collections.Generic;

namespace GlobalData
{
	/// <summary>
	/// Settings and session-wide values. Init resets the high score and turns both sound settings
	/// back on.
	/// </summary>
	public class GlobalGameData
	{
        public eSceneType currentSceneType;		
        public int currentHighScore;

        public bool BGMSound_On = true;
        public bool FXSound_On = true;

		//	보스 레이드
        public bool IsBossRaid;
        public bool packageStoreActive;

		public GlobalGameData()
		{
		}

		/// <summary>
		/// This reset leaves currentSceneType, IsBossRaid and packageStoreActive unchanged.
		/// </summary>
		public void Init()
		{
			currentHighScore = 0;
            BGMSound_On = true;
            FXSound_On = true;
		}

		/// <summary>
		/// The score is stored without comparing it to the current value, so a lower score replaces
		/// a higher one.
		/// </summary>
		public void SaveHighScore(int score)
		{
			currentHighScore = score;
		}

	}

	public class StepData
	{
		//	메인메뉴 스텝
		public MAINMENU_STEP mainMenuStep;

		//	인게임 스텝
        public INGAME_STEP inGameStep;

		public StepData()
		{
		}

		public void SaveMainMenuStep(MAINMENU_STEP step)
		{
			mainMenuStep = step;
		}

		public void SaveInGameStep(INGAME_STEP step)
		{
			inGameStep = step;
		}

		/// <summary>
		/// Both steps return to NONE together.
		/// </summary>
		public void StepClear()
		{
			mainMenuStep = MAINMENU_STEP.NONE;
			inGameStep = INGAME_STEP.NONE;
		}
	}

	public class InGameData
	{	
		public int mainCharIndex;
        public int subCharIndex;

        public int mainWeaponPartsIndex;
        public int subWeaponPartsIndex;

		public int maxLife;			// 두 캐릭터의 합산 체력 
		public int currentLife;		// 두 캐릭터의 합산 체력
		public int extendLife;

		//	인게임 시 획득 경험치
		public int preExp;	// 인게임 진행 시점 이전 경험치 기록, xp 바 보여줄 때의 베이스
		public int gainExp;

		//	인게임시 획득 재화
		public int gainJewel;	// 코인, 스테이지 종료 후 최종 획득양은 일치해야 하므로 기록해둔다.

		public int gainScore;	// 스테이지 종료 후 최종 획득양은 일치해야 하므로 기록해둔다.
		//	현재 선택한 스테이지 정보
        public int stageSelectIndex;

        public List<int> buyItemList;

		//	등급별 클리어 횟수
		public int excellentCount;
		public int niceCount;
		public int clearCount;
		public int missCount;

		//	집계된 별수
		public int rankStarCount;


		//	적 생성 횟수
		public int createEnemyCount;
		//	적 죽은 횟수
		public int killEnemyCount;

		
		// 컨티뉴 or 이어 하기 시 해당 플레이에 의해 강화된 레벨이 리셋되어야 함
		// 그것을 판단하기 위한 기준으로 넣은 변수
		public int mainOrignLevel;
		public int subOrignLevel;

		//	보스 레이드
		public bool isBossRaid;
		public int bossRaidIndex;
		public string bossRaidStagePrefabName;
		public string bossRaidIconName;


		//	저격 버프 관련 변수
		public bool underPower;
		public float underPowerDmgRate;

		public InGameData()
		{
		}

		/// <summary>
		/// The exp baseline is read from the account at this call, so it must run before in-game
		/// exp is added to the account. Passing false keeps the boss-raid selection across a reset.
		/// </summary>
		public void Init(bool bossRaidInfoInit = true)
		{
			maxLife = 0;
			currentLife = 0;
			extendLife = 0;

            preExp = (int)DataManager.Instance.GetAccountData.exp.Value;
			gainExp = 0;
			gainJewel = 0;
			gainScore = 0;

			rankStarCount = 0;

            // A new list is always created, so code holding the old reference keeps an emptied
            // list rather than the live one.
            if (buyItemList != null)
            {
                buyItemList.Clear();
                buyItemList = null;
            }
            buyItemList = new List<int>();

			createEnemyCount = 0;
			killEnemyCount = 0;

			//	등급 초기화
			excellentCount = 0;
			niceCount = 0;
			clearCount = 0;
			missCount = 0;

			//	저격 버프 초기화
			underPower = false;
			underPowerDmgRate = 0.0f;

			//	보스 레이드 초기화 제외 처리 여부
			if (bossRaidInfoInit)
			{
				isBossRaid = false;
				bossRaidIndex = 0;
				bossRaidStagePrefabName = string.Empty;
				bossRaidIconName = string.Empty;
			}
		}

		//	인게임 시작 시점, 캐릭터 정보도 리셋 추가
		public void InGameInit()
		{
			mainCharIndex = 0;
            subCharIndex = 0;

            mainWeaponPartsIndex = 0;
            subWeaponPartsIndex = 0;

			//	원래대로 처리
			mainOrignLevel = 0;
            subOrignLevel = 0;

			Init();
		}

		//	함대 전체 맥스 라이프 반환
		public int MaxLife()
		{
			maxLife = 0;
			currentLife = 0;

			//	메인 캐릭터
			if (UnitControlManager.Instance.MainCharacter != null)
			{
				maxLife += UnitControlManager.Instance.MainCharacter.GetGameInfo.life;
				currentLife = maxLife;
			}

			//	서브 캐릭터
			if (UnitControlManager.Instance.SubCharacter != null)
			{
				maxLife += UnitControlManager.Instance.SubCharacter.GetGameInfo.life;
				currentLife = maxLife;
			}

			return maxLife;
		}

        /// <summary>
        /// Resizes the background sprite to fit the text. The text is detached from its parent and
        /// set to unit scale so its bounds are measured unscaled. The padding of 20 and 4 is
        /// divided by the original scale to keep it in parent units. A null sprite with non-null
        /// text throws.
        /// </summary>
        public void SetTextPopup(tk2dSlicedSprite sprite, tk2dTextMesh text, string str)
        {
			if (text == null)
				return;


            Transform parentBk = text.transform.parent;
            // The parent must be restored after measuring, otherwise the text stays at scene root.
            text.transform.parent = null;


            text.text = str;
            text.ForceBuild();
            Vector3 scale = text.transform.localScale;
            text.transform.localScale = Vector3.one;

            sprite.dimensions = new Vector2(
                        text.renderer.bounds.size.x + (20 / scale.x),
                        text.renderer.bounds.size.y + (4 / scale.y));

            text.transform.localScale = scale;
            text.transform.parent = parentBk;

            // The sprite is shifted left by half its width and the text right by half, so the
            // popup's centre lines up with the pivot. The extra 1.5 raises the text slightly.
            sprite.gameObject.transform.localPosition = new Vector3(
                                        -(sprite.dimensions.x * 0.5f),
                                        sprite.gameObject.transform.localPosition.y,
                                        sprite.gameObject.transform.localPosition.z);

            text.gameObject.transform.localPosition = new Vector3(
                                       (sprite.dimensions.x * 0.5f),
                                       (sprite.dimensions.y * 0.5f) + 1.5f,
                                       text.gameObject.transform.localPosition.z);
        }

		//	등급별 획득 개수 카운팅은 보스 레이드, 일반 스테이지 공용.
		public void SetStageClearGradeCount(eStageClearGrade grade)
		{
			// Grades without a case here leave every counter unchanged.
			switch(grade)
			{
				//	최우수
				case eStageClearGrade.EXCELLENT:
					{
						excellentCount += 1;
					}
					break;
				//	우수
				case eStageClearGrade.NICE:
					{
						niceCount += 1;
					}
					break;
				//	클리어
				case eStageClearGrade.CLEAR:
					{
						clearCount += 1;
					}
					break;
				//	미스
				case eStageClearGrade.MISS:
					{
						missCount += 1;
					}
					break;
			}
		}

		//	강화된 레벨 기준으로 리셋
		public void SetCharacterOrignLevel(int level)
		{
			// The same level is stored for both the main and the sub character.
			mainOrignLevel = level;
            subOrignLevel = level;
		}

		/// <summary>
		/// Returns the damage unchanged when the buff is off. Otherwise it adds the truncated
		/// bonus; for example, 150 at a rate of 0.25 adds 37, giving 187. The parameter is modified
		/// only locally.
		/// </summary>
		public int SetUnderPowerDamage(int damage)
		{
			if (!underPower)
			{
				return damage;
			}

			//	버프 활성화 상태
			return damage += (int) (damage * underPowerDmgRate);
		}

	}



}
