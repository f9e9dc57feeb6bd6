/*
 * Gives the two Cyvinix lifecycle providers an explicit ICitronLifeCycleProvider implementation,
 * and each member delegates to the Cyvinix interface on the same object. Registration wraps the
 * Citron consumer in CitronConsumerAdapter together with this provider, so the consumer receives
 * the Citron view in OnRegistered.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;

namespace Cyvinix.Core1.Common.CyvinixLifeCycle
{
	/// <summary>
	/// The Cyvinix lifecycle providers serve Citron consumers too: these pass the Citron calls on
	/// to the Cyvinix ones.
	/// </summary>
	public partial class CyvinixComponent<C> : ICitronLifeCycleProvider
	{
		bool ICitronLifeCycleProvider.isOnAnimatedSupported() => ((ICyvinixLifeCycleProvider)this).isOnAnimatedSupported();

		/// <summary>
		/// Each call builds a new adapter.
		/// </summary>
		void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer) =>
			((ICyvinixLifeCycleProvider)this).RegConsumer(new CitronConsumerAdapter(consumer, this));

		/// <summary>
		/// Returns the component's Owner directly, whereas the frame asks its Cyvinix interface.
		/// </summary>
		Node ICitronLifeCycleProvider.GetOwner() => Owner;

		bool ICitronLifeCycleProvider.IsInGame() => ((ICyvinixLifeCycleProvider)this).IsInGame();

		bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue) => SetAnimatedField(ref field, in newValue);
	}

	public partial class CyvinixBaseFrame : ICitronLifeCycleProvider
	{
		bool ICitronLifeCycleProvider.isOnAnimatedSupported() => ((ICyvinixLifeCycleProvider)this).isOnAnimatedSupported();

		void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer) =>
			((ICyvinixLifeCycleProvider)this).RegConsumer(new CitronConsumerAdapter(consumer, this));

		Node ICitronLifeCycleProvider.GetOwner() => ((ICyvinixLifeCycleProvider)this).GetOwner();

		bool ICitronLifeCycleProvider.IsInGame() => ((ICyvinixLifeCycleProvider)this).IsInGame();

		/// <summary>
		/// The cast makes sure the Cyvinix interface's SetAnimatedField is the one called.
		/// </summary>
		bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue) => ((ICyvinixLifeCycleProvider)this).SetAnimatedField(ref field, in newValue);
	}
}
