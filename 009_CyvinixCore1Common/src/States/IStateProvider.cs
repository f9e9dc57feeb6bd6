using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.States
{
	/// <summary>
	/// Gives a state id by subscription; onChanged tells that the result may have changed.
	/// </summary>
	public interface IStateProvider
	{
		void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker);
	}
}
