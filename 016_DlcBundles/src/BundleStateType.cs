/*
 * Names the stages a bundle passes through, from initializing to up to date.
 */
namespace DlcBundles
{
	public enum BundleStateType
	{
		Initializing,
		Installing,
		Downloading,
		NeedUpdate,
		WaitForInstall,
		IsUpToDate
	}
}
