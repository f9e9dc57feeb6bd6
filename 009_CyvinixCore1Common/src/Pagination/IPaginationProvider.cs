using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Cyvinix.Core1.Common.Pagination
{
	public interface IPaginationStartPageProvider
	{
		int GetStartPageIndex();
	}

	/// <summary>
	/// Gives the pages of a PaginationComponent; Changed tells that the set of pages changed.
	/// </summary>
	public interface IPaginationProvider : IPaginationStartPageProvider
	{
		SubscriptionHelper Changed { get; }
		void OnStart();
		void OnStop();
		Widget GetPage(int index);
		int GetPagesCount();
		void PreloadPages(HashSet<int> indexes);
	}

	/// <summary>
	/// Shows the progress between two pages and reports a page picked by the user.
	/// </summary>
	public interface IPaginationProgressAcceptor
	{
		event Action<int> PageSelected;
		void FillState(int count, int fromIndex, int toIndex, double fraction);
	}
}
