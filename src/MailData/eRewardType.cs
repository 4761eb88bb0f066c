namespace MailData
{
	/// <summary>
	/// Reward kind of a mail or stage reward (ST_STAGE_INFO.RewardType), compared as its number.
	/// Zero is no reward; jewel 1 and material 2 as in the boss-raid reward rows.
	/// </summary>
	public enum eRewardType
	{
		Jewel = 1,
		Material = 2,
		Character = 3,
	}
}
