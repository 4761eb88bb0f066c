/*
 * Shared enums for language, currency, grades and main menu steps.
 */
using UnityEngine;

namespace GlobalData {
	public enum LanguageType
	{
		KOREAN = 1,
		CHINESE = 2,
	}

	public enum eMoneyType
	{
		COIN,
        JEWEL,
		CASH
	}

	public enum eStageClearGrade {
		NONE = 0,
		EXCELLENT = 1,
		NICE = 2,
		CLEAR = 3,
		MISS = 4,
	}

	public enum eBossRaidGrade {
		/// <summary>
		/// NONE is -1, so S_GRADE starts at 0 and TOTAL equals the grade count, 4.
		/// </summary>
		NONE = -1, 
		S_GRADE,
		A_GRADE,
		B_GRADE,
		C_GRADE,
		TOTAL,
	}
	
	public enum MAINMENU_STEP {
		NONE = 0,
		LOBBY,
		GO_STAGESELECT,
		OPEN_UPGRADEPOPUP,
		OPEN_PACKAGEPOPUP,
	}
}
