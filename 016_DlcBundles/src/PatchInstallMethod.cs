/*
 * Sets when patches install: even while active, only when inactive, or only on request.
 */
namespace DlcBundles
{
	public enum PatchInstallMethod
	{
		Force,
		WhenDetached,
		Manual
	}
}
