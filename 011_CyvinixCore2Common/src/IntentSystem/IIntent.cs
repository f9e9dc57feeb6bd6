/*
 * A contract for an object whose Handle call carries out the intent.
 */
using JetBrains.Annotations;

namespace Cyvinix.Core2.Common.IntentSystem
{
	[UsedImplicitly]
	public interface IIntent
	{
		void Handle();
	}
}
