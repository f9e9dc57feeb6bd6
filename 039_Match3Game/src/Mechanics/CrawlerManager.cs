/*
 * Tracks crawlers and the crawler areas they sit on, keyed by board position, and moves crawlers
 * between neighbouring areas. When an area holding an idle crawler is hit, the crawler is sent in
 * a random direction to an adjacent empty area inside the active region, or freed if there is
 * none. The move is followed through TakingOff and Landing events, and Landing re-keys the crawler
 * at its new position. Global hit, break and free events are tracked only while at least one area
 * is registered.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game.Mechanics
{
	public class CrawlerManager : Disposable
	{
		private enum CrawlerState
		{
			Idle,
			MoveToArea
		}

		private enum CrawlerAreaState
		{
			Empty,
			WaitForCrawler,
			ContainsCrawler
		}

		/// <summary>
		/// Crawler is the crawler reserved for or sitting on the area; State tells whether the area
		/// is empty, reserved for a crawler in flight, or occupied.
		/// </summary>
		private class CrawlerAreaInfo
		{
			public ICrawlerArea CrawlerArea;
			public ICrawler Crawler;
			public CrawlerAreaState State;
		}

		private class CrawlerInfo
		{
			public ICrawler Crawler;
			public CrawlerState State;
		}

		private readonly Dictionary<IntVector2, CrawlerAreaInfo> crawlerAreas;
		private readonly Dictionary<IntVector2, CrawlerInfo> crawlers;

		private IntRectangle activeRegion;
		private int flyingCrawlersCount;

		/// <summary>
		/// The counter rises on TakingOff and falls on Landing, so it is nonzero only while some
		/// crawler is between those two events.
		/// </summary>
		public bool ContainsActiveCrawlers => flyingCrawlersCount > 0;

		public CrawlerManager(IntRectangle region)
		{
			crawlerAreas = new Dictionary<IntVector2, CrawlerAreaInfo>();
			crawlers = new Dictionary<IntVector2, CrawlerInfo>();
			activeRegion = region;
		}

		public void Register(IntVector2 position, ICrawlerArea area)
		{
			if (crawlerAreas.ContainsKey(position)) {
				return;
			}

			var crawlerAreaInfo = new CrawlerAreaInfo { CrawlerArea = area };

			// An area and its crawler may register in either order; whichever registers second
			// links the two and marks the area occupied.
			if (crawlers.TryGetValue(position, out var crawlerInfo)) {
				crawlerAreaInfo.Crawler = crawlerInfo.Crawler;
				crawlerAreaInfo.State = CrawlerAreaState.ContainsCrawler;
			}

			if (crawlerAreas.Count == 0) {
				StartTrackingGlobalEvents();
			}
			crawlerAreas.Add(position, crawlerAreaInfo);
		}

		public void Register(IntVector2 position, ICrawler crawler)
		{
			if (crawlers.ContainsKey(position)) {
				return;
			}

			crawler.TakingOff += OnCrawlerTakingOff;
			crawler.Landing += OnCrawlerLanding;
			crawlers.Add(position, new CrawlerInfo { Crawler = crawler });

			if (crawlerAreas.TryGetValue(position, out var crawlerAreaInfo)) {
				crawlerAreaInfo.Crawler = crawler;
				crawlerAreaInfo.State = CrawlerAreaState.ContainsCrawler;
			}
		}

		public void SetActiveRegion(IntRectangle region)
		{
			activeRegion = region;
		}

		public bool IsIdleCrawler(IntVector2 position)
		{
			// Only the area's state is checked here, not the crawler's own Idle or MoveToArea
			// state.
			return
				crawlerAreas.TryGetValue(position, out var crawlerAreaInfo) &&
				crawlerAreaInfo.State == CrawlerAreaState.ContainsCrawler;
		}

		protected override void PerformDispose()
		{
			StopTrackingGlobalEvents();

			foreach (var (_, crawler) in crawlers) {
				crawler.Crawler.TakingOff -= OnCrawlerTakingOff;
				crawler.Crawler.Landing -= OnCrawlerLanding;
			}

			crawlerAreas.Clear();
			crawlers.Clear();
		}

		private void OnAreaHit(IntVector2 position, CrawlerAreaInfo crawlerAreaInfo)
		{
			if (crawlerAreaInfo.State != CrawlerAreaState.ContainsCrawler) {
				return;
			}

			// A crawler that is already moving is not sent again.
			if (!crawlers.TryGetValue(position, out var crawlerInfo) || crawlerInfo.State != CrawlerState.Idle) {
				return;
			}

			// With no free neighbour to move to, the crawler is released.
			if (!TrySendCrawler(position, crawlerInfo)) {
				crawlerAreaInfo.Crawler?.Free();
			}
		}

		private void OnAreaBreak(IntVector2 position, CrawlerAreaInfo crawlerAreaInfo)
		{
			if (crawlerAreaInfo.State == CrawlerAreaState.ContainsCrawler) {
				crawlerAreaInfo.Crawler?.Free();
			}
			// Event tracking stops when the last area is removed.
			if (crawlerAreas.Remove(position) && crawlerAreas.Count == 0) {
				StopTrackingGlobalEvents();
			}
		}

		private void OnCrawlerTakingOff(ICrawler crawler, Direction direction)
		{
			flyingCrawlersCount++;
		}

		private void OnCrawlerLanding(ICrawler crawler, Direction direction)
		{
			foreach (var (position, crawlerInfo) in crawlers) {
				if (!crawlerInfo.Crawler.Equals(crawler)) {
					continue;
				}

				// Example: a crawler keyed at (2,3) that lands in a direction whose vector is
				// (1,0) is re-keyed at (3,3).
				var newPosition = position + direction.ToIntVector();
				// The dictionary is changed inside the foreach, which works only because the loop
				// breaks right after.
				crawlers.Remove(position);
				crawlers.Add(newPosition, crawlerInfo);

				// Landing on an area makes the area occupied and the crawler idle; landing
				// anywhere else sends the crawler on again or frees it.
				if (crawlerAreas.TryGetValue(newPosition, out var crawlerAreaInfo)) {
					crawlerAreaInfo.State = CrawlerAreaState.ContainsCrawler;
					crawlerInfo.State = CrawlerState.Idle;
				}
				else if (!TrySendCrawler(newPosition, crawlerInfo)) {
					crawler.Free();
				}
				flyingCrawlersCount--;
				break;
			}
		}

		private void OnCrawlerFree(IntVector2 position, CrawlerInfo crawlerInfo)
		{
			crawlerInfo.Crawler.TakingOff -= OnCrawlerTakingOff;
			crawlerInfo.Crawler.Landing -= OnCrawlerLanding;
			crawlers.Remove(position);

			if (crawlerAreas.TryGetValue(position, out var crawlerAreaInfo)) {
				crawlerAreaInfo.Crawler = null;
				crawlerAreaInfo.State = CrawlerAreaState.Empty;
			}
		}

		private bool TrySendCrawler(IntVector2 takeOffPosition, CrawlerInfo crawlerInfo)
		{
			// Directions are tried in shuffled order, so the first valid neighbour found is
			// random.
			foreach (var direction in DirectionHelpers.AllDirections.Shuffle()) {
				if (TrySendCrawler(takeOffPosition, crawlerInfo, direction)) {
					return true;
				}
			}
			return false;
		}

		private bool TrySendCrawler(IntVector2 takeOffPosition, CrawlerInfo crawlerInfo, Direction direction)
		{
			var landingPosition = takeOffPosition + direction.ToIntVector();
			// The target must lie in the active region, be a registered area and be Empty; an area
			// already reserved for another flying crawler is refused.
			if (
				!activeRegion.Contains(landingPosition) ||
				!crawlerAreas.TryGetValue(landingPosition, out var crawlerAreaInfo) ||
				crawlerAreaInfo.State != CrawlerAreaState.Empty
			) {
				return false;
			}

			// The take-off area is cleared and the target reserved before Move is called, so a
			// second crawler cannot pick the same target while this one is in flight.
			if (crawlerAreas.TryGetValue(takeOffPosition, out var takeOffCrawlerAreaInfo)) {
				takeOffCrawlerAreaInfo.State = CrawlerAreaState.Empty;
				takeOffCrawlerAreaInfo.Crawler = null;
			}

			crawlerAreaInfo.State = CrawlerAreaState.WaitForCrawler;
			crawlerAreaInfo.Crawler = crawlerInfo.Crawler;

			crawlerInfo.State = CrawlerState.MoveToArea;
			crawlerInfo.Crawler.Move(direction);
			return true;
		}

		private void OnMechanicHit(IMechanic mechanic, MechanicHitData hitData)
		{
			if (!MechanicFactory.IsCrawlerArea(mechanic)) {
				return;
			}

			foreach (var (position, crawlerAreaInfo) in crawlerAreas) {
				if (crawlerAreaInfo.CrawlerArea.Equals(mechanic)) {
					OnAreaHit(position, crawlerAreaInfo);
					break;
				}
			}
		}

		private void OnMechanicBreak(IMechanic mechanic, MechanicBreakData breakData)
		{
			if (!MechanicFactory.IsCrawlerArea(mechanic)) {
				return;
			}

			foreach (var (position, crawlerAreaInfo) in crawlerAreas) {
				if (crawlerAreaInfo.CrawlerArea.Equals(mechanic)) {
					OnAreaBreak(position, crawlerAreaInfo);
					break;
				}
			}
		}

		private void OnMechanicFree(IMechanic mechanic)
		{
			if (!MechanicFactory.IsCrawler(mechanic)) {
				return;
			}

			foreach (var (position, crawlerInfo) in crawlers) {
				if (crawlerInfo.Crawler.Equals(mechanic)) {
					OnCrawlerFree(position, crawlerInfo);
					break;
				}
			}
		}

		private void StartTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit += OnMechanicHit;
			MechanicFactory.MechanicBreak += OnMechanicBreak;
			MechanicFactory.MechanicFree += OnMechanicFree;
		}

		private void StopTrackingGlobalEvents()
		{
			MechanicFactory.MechanicHit -= OnMechanicHit;
			MechanicFactory.MechanicBreak -= OnMechanicBreak;
			MechanicFactory.MechanicFree -= OnMechanicFree;
		}
	}
}
