namespace GlobalData
{
	/// <summary>
	/// Values of AccountDataInfo.tutorialComplete at which an adventure-stage tutorial popup opens;
	/// GameTutorial.NextStep counts it up by one. uint constants rather than an enum, so they stand
	/// as case labels of a switch on tutorialComplete.Value.
	/// </summary>
	public static class eTutorialCheck
	{
		public const uint AdventureStep1 = 1;
		public const uint AdventureStep3 = 3;
		public const uint AdventureStep4 = 4;
		public const uint AdventureStep6 = 6;
	}
}
