/// <summary>
/// Serializable data holders for weapon firing settings, boss rewards, upgrades and star skills;
/// they contain no methods and no checks, so array lengths and values are not constrained here.
/// </summary>
[System.Serializable]
public class BigEnemyWeaponInfo
{
    [System.Serializable]
    public class WeaponInfo
    {
        /// <summary>
        /// Array fields left unset also stay null, since nothing in these classes allocates them.
        /// </summary>
        public string WeaponName = null;
        public int ShotType;
        public int[] ShotCount;
        public double[] SkipTime;
        public double[] AttackSpeed;
    }

    public WeaponInfo[] Weapon;
}

[System.Serializable]
public class WeaponPartsInfo
{
    /// <summary>
    /// Same fields as BigEnemyWeaponInfo.WeaponInfo, but the two are separate types and cannot be
    /// assigned to each other.
    /// </summary>
    public string WeaponName = null;
    public int ShotType;
    public int[] ShotCount;
    public double[] SkipTime;
    public double[] AttackSpeed;
}

[System.Serializable]
public class BossRewardInfo
{
    public int GradePoint;
    public int[] RewardType;
    public int[] RewardIndex;
    public int[] RewardCount;
}

[System.Serializable]
public class UpgradeInfo
{
    public double[] Value;
    public int[] UI;
    public int[] Material1;
    public int[] Material1Count;
    public int[] Material2;
    public int[] Material2Count;
    public int[] Price;
}


[System.Serializable]
public class StarSkillInfo
{
    public int[] Skill;
    public double[] SkillArg;


    public int[] WeaponParts;
    public int[] WeaponLev;
}
