/// <summary>
/// Static helpers for one upgrade attempt. TryUpgrade reads the level through GetLevel, then calls
/// SetUpgrade and returns true when perfect is set or when CheckUpgrade passes. GetLevel reports
/// level, star and exp as 1, and CheckUpgrade returns false, so only a perfect attempt returns
/// true. SetUpgrade looks up the material row and the character data, and returns early if either
/// is missing.
/// </summary>
public class UpgradeSystem
{
	public static void GetLevel(AccountData.AccountDataInfo.ChracterData characterData, out int level, out int star, out float exp)
	{
		star = 1;
		level = 1;
		exp = 1;
	}

	public static bool CheckUpgrade(int level)
	{
		return false;
	}

	public static void SetUpgrade(AccountData.AccountDataInfo.ChracterData characterData, int materialIndex)
	{
		var materialTable = DataManager.Instance.dataTable.st_upgrade_material.Find(item => item.Index == materialIndex);
		var chracterTable = DataManager.Instance.GetCharacterUnitData((int)characterData.index.Value);

		if (materialTable == null || chracterTable == null)
		{
			return;
		}
	}

	public static bool TryUpgrade(AccountData.AccountDataInfo.ChracterData characterData, int materialIndex, bool perfect = false)
	{
		int level;
		int star;
		float exp;

		GetLevel(characterData, out level, out star, out exp);

		if (perfect)
		{
			SetUpgrade(characterData, materialIndex);

			return true;
		}

		if (CheckUpgrade(level))
		{
			SetUpgrade(characterData, materialIndex);

			return true;
		}

		return false;
	}
}
