namespace SeldaNo
{
	/// <summary>
	/// Which parts of the SDK TelmeriaCore.Initialize starts; any value other than Campaigns or
	/// Support starts all of them.
	/// </summary>
	public enum SeldaNoProviderType
	{
		SeldaNoProviderTypeCampaigns,
		SeldaNoProviderTypeSupport,
		Unity
	}

	/// <summary>
	/// When the contact-us option is offered; the names match the platform enum's constants.
	/// </summary>
	public enum HsEnableContactUs
	{
		Always,
		AfterViewingFaqs,
		AfterMarkingAnswerUnhelpful,
		Never
	}

	public enum HsOperator
	{
	}

	public enum HsAddFAQsToDeviceSearch
	{
		Never
	}

	/// <summary>
	/// Values are the platform's action type numbers, cast as they come.
	/// </summary>
	public enum InboxMessageActionType
	{
	}

	/// <summary>
	/// Values are the platform's failure reason numbers, cast as they come.
	/// </summary>
	public enum AuthenticationFailureReason
	{
	}

	/// <summary>
	/// Values are the platform's action type numbers, cast as they come.
	/// </summary>
	public enum TelmeriaActionType
	{
		RequestAppSupport
	}
}
