using Lime;

namespace Cyvinix.Core1.Common.CyvinixLifeCycle
{
	/// <summary>
	/// Lifecycle source; consumers register through RegConsumer and get the callbacks in
	/// ICyvinixLifeCycleConsumer.
	/// </summary>
	public interface ICyvinixLifeCycleProvider
	{
		public bool isOnAnimatedSupported();
		public void RegConsumer(ICyvinixLifeCycleConsumer consumer);
		public Node GetOwner();
		public bool IsInGame();
		/// <summary>
		/// Returns bool, presumably whether the field changed; the ref target is written in place.
		/// </summary>
		public bool SetAnimatedField<T>(ref T field, in T newValue);
	}

	public interface ICyvinixLifeCycleConsumer
	{
		public void OnRegistered(ICyvinixLifeCycleProvider provider);

		public void OnBuilt();

		public void OnInGameChanged();

		public void OnOwnerChanged();

		public void OnAnimated();
	}
}
