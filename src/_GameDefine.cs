using GlobalData;

//! 프로토콜 에러 코드
public enum eProtocolErrorCode
{
	/// <summary>
	/// Values are explicit, so reordering changes nothing. Success equals the HTTP 200 OK status.
	/// </summary>
	Success = 200,
	NotFindProtocal = 9999,
}

public enum eUnitType
{
	/// <summary>
	/// NONE is 0, the value an unset field of this type holds.
	/// </summary>
	NONE = 0,

	/// <summary>
	/// Later members count up from 10, so SUBCHARACTER is 11 and SUB_WEAPON is 22. Add only at the
	/// end to keep existing numbers.
	/// </summary>
	MAINCHARACTER = 10, // 주인공
	SUBCHARACTER, // 부가캐릭터
	ENEMY, // 적군
	ENEMY_PART, //에너미 파츠
	ITEM, // 아이템
	BOSS, // 보스
	PROJECTILE, // 투사체
	WEAPONPARTS,// 무기파츠
	DUMMY_COLLISION,// 충돌용 더미
	BIG_ENEMY,// 대형몹
	ITEM_COLLISION,// 아이템충돌용더미
	ENEMY_SUMMON, // 적 소환 
	SUB_WEAPON, // 서브무기. 
}

public enum eWeaponPartsType
{
	NONE = 0,

	WEAPON_SHOT,// 무기
	ROTATION_SHIELD,// 회전방어
}

public enum eWeaponLaunchType
{
	NONE = 0,

	NORMAL, // 일반
	TARGETED, // 타겟팅
	BUCKSHOT, // 산탄
	LASER_BEAM, // 빔
	LASER_BEAM_TARGETED, // 타겟팅 빔
	CASTING, // 주문캐스팅
	ACTION_SLOT, //액션슬롯연동
}

public enum eUnitState
{
	NONE = 0,

	STUN,// 기절
	RUSH,// 몸통박치기
	INVINCIBLE,// 무적
}

public enum eUnitProperty
{
	NORMAL = 0,

	BLUE,
	RED,
	/// <summary>
	/// TOTAL is 3, the count of entries above it, and stays so only while it remains last.
	/// </summary>
	TOTAL,

	NONE = NORMAL,
	ICE = BLUE,
	HELL = RED,
	MAXCOUNT = TOTAL,
}

public enum eSoundType
{
	FX = 0,
	BGM,
}

public enum eWeaponShotType
{
	NONE = 0,

	SKIP,
	CONTINUE,
}

public enum eSoundPlayType
{
	ONESHOT = 0,
	PLAYAUDIO,
	MULTYPLAY,
}

public enum eSkillType
{
	/// <summary>
	/// Values are explicit, so ACTIVE stays 1 whatever the order.
	/// </summary>
	PASSIVE = 0, // 패시브
	ACTIVE = 1,	// 액티브
}

/// <summary>
/// Values after LIONVOICE are implicit, so inserting or reordering an entry shifts every later
/// number. New skills belong at the end. For example, GIANTMANTIS_01 is 35 and
/// DOOMGUARD_HEAD_CANNON is 77.
/// </summary>
public enum eSKILL
{
	NONE = 0,

	LIONVOICE = 1,						// 라이온 보이스
	GIGANTFIST,							// 기간트 피스트
	COIN_1,								// 코인 추가 1개
	COIN_10,							// 코인 추가 10개
	FUEL_RECOVER,						// 연료 회복
	WIDE_LASER,							// 빅레이저
	ATK_UP,								// 공격력 증가
	MAGNETIC,							// 마그네틱 영향범위 증가
	ATKPOW_UP,							// 공격력 증가(패시브)
	ATKSPEED_UP,						// 공격속도 증가(패시브)
	TRIGGER_SUICIDE,					// 트리거 스킬 자폭
	TRIGGER_SPLIT,						// 트리거 스킵 분리
	TRIGGER_SHIELD,						// 트리거 스킬 쉴드
	SCALE_UP,							// 스케일 업
	RANGE_EXPLOSION,					// 범위폭발
	SELF_COPY,							// 자기복제
	MAKE_SHIELD,						// 아군 쉴드 생성
	KRAKEN01,							// 크라켄 캐논
	KRAKEN02,							// 크라켄 캐논
	KRAKEN03,							// 크라켄 캐논
	KRAKEN04,							// 크라켄 캐논
	H280_01,							// 초계정 샷건
	H280_02,							// 초계정 샷건
	H280_03,							// 초계정 샷건
	SCORE,								// 강제적 점수증가
	TRIGGER_BODYRUSH,					// 트리거 스킬 - 몸통 박치기 
	BODY_RUSH,							// 몸통박치기
	BLOOD_SHADOW,						// 블러드 쉐도우
	EAGLE_EYES,							// 이글 아이즈
	FULL_POWER,							// 풀 파워
	HE280R_TRANSFORM,					// 정공기 변신
	HE280R_CANNON,						// 정공기_메뉴얼 캐논
	HE280R_ROLLING,						// 정공기_횟전 캐논
	MAGNETIC_UP,						// 마그네틱 진화
	GIANTMANTIS_01,						// 자이언트 캔서 골드 손 소환1차
	GIANTMANTIS_02,						// 자이언트 캔서 골드 손 소환2차	
	GIANTMANTIS_03,						// 자이언트 캔서 골드 손 소환3차
	GIANTMANTIS_04,						// 자이언트 캔서 화이트 2 소환1차
	GIANTMANTIS_05,						// 자이언트 캔서 화이트 2 소환2차
	GIANTMANTIS_06,						// 자이언트 캔서 화이트 2 소환3차
	GIANTMANTIS_07,						// 자이언트 캔서 화이트 1 소환1차
	GIANTMANTIS_08,						// 자이언트 캔서 화이트 1 소환2차
	GIANTMANTIS_09,						// 자이언트 캔서 화이트 1 소환3차
	WILDBEETLE_01,						// 와일드비틀 무적1~2무장3 소환1차
	WILDBEETLE_02,						// 와일드비틀 무적1~2무장3 소환2차
	WILDBEETLE_03,						// 와일드비틀 무적1~2무장3 소환3차
	WILDBEETLE_04,						// 와일드비틀 무적1 소환1차
	WILDBEETLE_05,						// 와일드비틀 무적1 소환2차
	WILDBEETLE_06,						// 와일드비틀 무적1 소환3차
	WILDBEETLE_07,						// 와일드비틀 무적2 소환1차
	WILDBEETLE_08,						// 와일드비틀 무적2 소환2차
	WILDBEETLE_09,						// 와일드비틀 무적2 소환3차
	HE280R_CANNON3,						// 정공기_매뉴얼캐논3
	BUY_FULL_LEVELUP,					// (상점전용)풀 레벨업
	BUY_SHIELD,							// (상점전용)쉴드
	BUY_SCOREBONUS,						// (상점전용)점수보너스
	UPGRADE_LV2,						// 이글아이즈 업그레이드 레벨2
	UPGRADE_LV3,						// 이글아이즈 업그레이드 레벨3
	UPGRADE_LV4,						// 이글아이즈 업그레이드 레벨4
	TRIGGER_BOMBER_CROSS,				// 트리거 스킬 - 폭격기 출현

	BATTLESHIP_FRONT_READY,
	BATTLESHIP_MIDDLE_READY,
	BATTLESHIP_END_READY,

	BATTLESHIP_SUMMONENEMY_01,			// 전함 적 소환1
	BATTLESHIP_SUMMONENEMY_02,			// 전함 적 소환2

	KINGBLADE,							// 킹블레이드
	GUILTYDRAGON,						// 길티드래곤 

	BATTLESHIP_CANNON_LASER,			// 전함캐논 - 레이져

	WP_ABSORBER_SKILL,					// 장갑이탈 - 무기흡수스킬

	GUID_BODY_RUSH,						// 길티드래곤 돌진

	STAR_MAGNETIC_BUFF,					// 운석파괴 - 마그네틱 업
	STAR_SCORE_BUFF,					// 운석파괴 - 코인 업

	HE280R_RIFLE01,						// 라이플 1단계
	HE280R_RIFLE02,						// 라이플 2단계
	HE280R_RIFLE03,						// 라이플 3단계
	HE280R_RIFLE04,						// 라이플 4단계
	DOOMGUARD_HEAD_CANNON,				// 둠가드 몸통레이저
}
