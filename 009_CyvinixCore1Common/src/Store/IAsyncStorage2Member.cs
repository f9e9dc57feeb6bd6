namespace Cyvinix.Core1.Common.Store
{
	/// <summary>
	/// A part of an AsyncStorage2; changes are made on a clone, which then replaces the stored one.
	/// </summary>
	public interface IAsyncStorage2Member
	{
		void OnChanged();
		IAsyncStorage2Member Clone();
	}
}
