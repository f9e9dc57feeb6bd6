// Stand-in for the Android runtime member that Robot.Layer3.Android (043) calls: resource ids are fixed here, so there is nothing to refresh.
namespace Android.Runtime
{
	public static partial class ResourceIdManager
	{
		/// <summary>Ids keep the values written in the code; no packaged app gives newer ones.</summary>
		public static void UpdateIdValues() { }
	}
}
