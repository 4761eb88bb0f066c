namespace GlobalData
{
	/// <summary>
	/// ST_ATTENDANCE_INFO.Type: what a day of attendance gives. Zero gives nothing; 1 and 2 are
	/// jewel and material as in the other reward tables, and Jewel2 is a second jewel row kind.
	/// </summary>
	public enum eAttendanceRewardType
	{
		Jewel = 1,
		Material = 2,
		Jewel2 = 3,
	}
}
