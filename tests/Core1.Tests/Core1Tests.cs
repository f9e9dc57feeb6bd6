/*
 * Exercises the Core1 common library through static singletons: local and shared storages
 * activated on files, change notices from the shared storage, merging of entity collections,
 * OR-of-AND availability conditions, an entity list whose notices wait for a transaction lock, an
 * index subscription, in-game time kept across time-manager setups, and pagination over scenes
 * with conditions. Because storages, the time manager and the entity list manager are
 * process-wide, the assembly attribute turns off parallel runs. Each storage test activates a new
 * file from TempFile, so data from other tests or earlier runs is not read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Native;
using Cyvinix.Core1.Common.Pagination;
using Cyvinix.Core1.Common.StorageManagement;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Core1Tests
{
	/// <summary>
	/// The GUID makes each call a new path, for example core1-&lt;32 hex digits&gt;-local.json in
	/// the temp folder.
	/// </summary>
	private static string TempFile(string name) => Path.Combine(Path.GetTempPath(), $"core1-{Guid.NewGuid():N}-{name}");

	[Fact]
	public void StorageIsSavedAndLoadedBack()
	{
		var path = TempFile("local.json");
		LocalUnsafeStorage.Activate(path, () => PersistenceLibrary.ForGameProgress, Persistence.Format.Json, false, 0);
		// On a fresh file the lock flag starts unset.
		Assert.False(AssetBundleManager.IsBasicManagerUsageLocked());

		AssetBundleManager.LockBasicManagerUsage();
		// A new activation reads the file written by the change.
		LocalUnsafeStorage.Activate(path, () => PersistenceLibrary.ForGameProgress, Persistence.Format.Json, false, 0);

		// This passes only if the flag set by the lock came back when the storage was activated
		// again.
		Assert.True(AssetBundleManager.IsBasicManagerUsageLocked());
	}

	/// <summary>
	/// A shared-storage member holding one serialized int; MemberwiseClone copies Value, so a clone
	/// is independent of the original.
	/// </summary>
	public class CounterMember : IAsyncStorage2Member
	{
		[Yuzu.YuzuMember]
		public int Value;

		public void OnChanged() { }

		public IAsyncStorage2Member Clone() => (CounterMember)MemberwiseClone();
	}

	[Fact]
	public void SharedStorageSaveTravelsWithItsChangeDate()
	{
		SharedStorage.Activate(TempFile("cloud.json"), () => PersistenceLibrary.ForGameProgress, Persistence.Format.Json, false, 0);
		var changedTypes = new List<Type>();
		ISubscription subscription = null;
		// The callback may receive null for the types, which is replaced by an empty array before
		// adding.
		SharedStorage.Instance.DataChanged.Subscribe(ref subscription, null, types => changedTypes.AddRange(types ?? new Type[0]));
		// Passing true saves at once, so DataChanged has already reported CounterMember when
		// Change returns.
		SharedStorage.Change((ref CounterMember member) => member.Value = 7, true);
		Assert.Contains(typeof(CounterMember), changedTypes);

		// A save is uploaded as a stream and read back into a new storage, as the cloud save does.
		var stream = new MemoryStream();
		SharedStorage.Instance.Clone().SerializeToStream(stream);
		stream.Position = 0;
		var downloaded = new SharedStorage();
		Assert.True(downloaded.TryReadFromStream(stream));
		// The change date travels in the serialized data, so it matches after the round trip.
		Assert.Equal(SharedStorage.Instance.ChangeDate, downloaded.ChangeDate);

		// Reset brings the member back to its default 0, and Replace then takes the downloaded
		// data, giving back 7.
		SharedStorage.Instance.Reset();
		Assert.Equal(0, SharedStorage.Instance.Get<CounterMember>().Value);
		SharedStorage.Instance.Replace(downloaded);
		Assert.Equal(7, SharedStorage.Instance.Get<CounterMember>().Value);
		subscription.Unsubscribe();
	}

	/// <summary>
	/// A second member type, so that one notice can carry two types.
	/// </summary>
	public class NameMember : IAsyncStorage2Member
	{
		[Yuzu.YuzuMember]
		public string Name;

		public void OnChanged() { }

		public IAsyncStorage2Member Clone() => (NameMember)MemberwiseClone();
	}

	[Fact]
	public void ChangesAreToldByTypeAtOnceAndToEveryTypeTogether()
	{
		SharedStorage.Activate(TempFile("told.json"), () => PersistenceLibrary.ForGameProgress, Persistence.Format.Json, false, 0);
		var byType = 0;
		var together = new List<HashSet<Type>>();
		ISubscription byTypeSubscription = null, togetherSubscription = null;
		// This subscription counts only notices for CounterMember.
		SharedStorage.Instance.DataChanged.Subscribe(ref byTypeSubscription, null, typeof(CounterMember), _ => byType++);
		// This subscription gets each batch of changed types; null batches are skipped.
		SharedStorage.Instance.DataChanged.Subscribe(ref togetherSubscription, null, types => {
			if (types != null)
				together.Add(new HashSet<Type>(types));
		});
		SharedStorage.Change((ref CounterMember member) => member.Value = 1);
		SharedStorage.Change((ref NameMember member) => member.Name = "a");
		// A change that leaves the member as it was is no change.
		SharedStorage.Change((ref CounterMember member) => member.Value = 1);
		// The count stays at 2 after the repeated assignment of 1, and the batch list is still
		// empty because nothing has been saved yet.
		Assert.Equal(2, byType);
		Assert.Empty(together);

		// A change saved at once tells the changes gathered before it together with it.
		SharedStorage.Change((ref CounterMember member) => member.Value = 2, true);
		// The save adds one to the per-type count: 2 becomes 3.
		Assert.Equal(3, byType);
		// One batch holds both types: the pending NameMember change is sent together with the
		// saved CounterMember change.
		Assert.Equal(new HashSet<Type> { typeof(CounterMember), typeof(NameMember) }, Assert.Single(together));

		// Else they are told a second later, on the main thread.
		SharedStorage.Change((ref NameMember member) => member.Name = "b");
		// Polls up to 100 times with 50 ms sleeps, about 5 s, pumping the main-thread queue each
		// time so the delayed notice can run.
		for (var i = 0; i < 100 && together.Count < 2; i++) {
			Thread.Sleep(50);
			Application.ProcessPendingActions();
		}
		// The second batch is the delayed NameMember change.
		Assert.Contains(typeof(NameMember), together[1]);
		byTypeSubscription.Unsubscribe();
		togetherSubscription.Unsubscribe();
	}

	public class SumEntity : IMergeableEntity
	{
		public int Sum;

		/// <summary>
		/// The cast throws if the other entity is not a SumEntity.
		/// </summary>
		public void MergeWith(IMergeableEntity entity) => Sum += ((SumEntity)entity).Sum;
	}

	[Fact]
	public void LaterCollectionsMergeIntoClonesOfEarlierOnes()
	{
		var cityEntity = new SumEntity { Sum = 1 };
		// The clone function copies each SumEntity and passes other items through; the null
		// collection adds nothing.
		var merged = new List<object>().MergeEntitiesCollections(
			e => e is SumEntity sum ? new SumEntity { Sum = sum.Sum } : e,
			new List<object> { cityEntity, "name" }, null, new List<object> { new SumEntity { Sum = 2 } });

		// Two items remain, the SumEntity and the string, because the later SumEntity is merged
		// into the earlier one rather than appended.
		Assert.Equal(2, merged.Count);
		// The clone holds 1 + 2 = 3.
		Assert.Equal(3, ((SumEntity)merged[0]).Sum);
		// The original keeps 1, so the merge was applied to the clone only.
		Assert.Equal(1, cityEntity.Sum);
	}

	[Fact]
	public void ConditionsPassWhenAnyAndGroupPasses()
	{
		var conditions = new AvailabilityConditions();
		var failing = new AvailabilityConditions.AndConditions();
		failing.List.Add(new ConditionAlways());
		failing.List.Add(new ConditionNever());
		conditions.OrConditions.Add(failing);
		// The only AND group fails because ConditionNever is false.
		Assert.False(conditions.CheckImmediately());

		var passing = new AvailabilityConditions.AndConditions();
		passing.List.Add(new ConditionInverse(new ConditionNever()));
		conditions.OrConditions.Add(passing);
		// Inverting ConditionNever gives a group that passes, and one passing group makes the
		// whole OR list pass.
		Assert.True(conditions.CheckImmediately());
	}

	[Fact]
	public void EntitiesListNotifiesOnceWhenTransactionIsReleased()
	{
		var manager = TestEntitiesListManager.Instance;
		var notifications = 0;
		ISubscription subscription = null;
		manager.Changed.Subscribe(ref subscription, () => notifications++);
		// The counter is reset after subscribing, so only notices caused by the steps below are
		// counted.
		notifications = 0;

		LockHelper.ILock transaction = null;
		// While the transaction lock is held, the change and the replacement below send no notice.
		manager.TransactionLock.Lock(ref transaction);
		var first = System.Linq.Enumerable.First(manager.EnumerateEntities());
		manager.ChangeEntity(first, 1);
		manager.AddNewEntityInstead(first);
		Assert.Equal(0, notifications);

		transaction.Free();
		// Freeing the lock sends a single notice for both steps.
		Assert.Equal(1, notifications);
		var replacement = System.Linq.Enumerable.First(manager.EnumerateEntities());
		// The new first entity reports itself as replacing the old one smoothly.
		Assert.Equal(IListEntity.AfterType.InsteadSmooth, replacement.IsAfterOf(first, false));
		subscription.Unsubscribe();
	}

	[Fact]
	public void IndexSubscriptionReportsOnlyRealChanges()
	{
		long index = 5;
		var changes = 0;
		// The index delegate returns the current value of index with no time left; changes counts
		// the change callbacks.
		var generator = new DelegatableOptimizedNaiveIndexGeneratorSubscription(out var subscription, () => changes++,
			null, (out TimeSpan? leftTime) => { leftTime = null; return index; }, null);
		generator.Start();

		Assert.Equal(5, subscription.GetIndex());
		// NotifyChanged reads the index again; 5 equals the last value, so no callback runs.
		generator.NotifyChanged();
		Assert.Equal(0, changes);
		index = 6;
		generator.NotifyChanged();
		// After index becomes 6 the next NotifyChanged reports exactly one change.
		Assert.Equal(1, changes);
		Assert.Equal(6, subscription.GetIndex());
	}

	[Fact]
	public void InGameTimeIsKeptAcrossSessions()
	{
		SharedStorage.Activate(TempFile("shared.json"), () => PersistenceLibrary.ForGameProgress, Persistence.Format.Json, false, 0);
		// The native environment is process-wide, so it is initialized only when no earlier test
		// has done so.
		if (NativeEnvironment.Instance == null)
		{
			NativeEnvironment.Initialize(new Device());
		}
		TimeManager.Resetup(new BasicTimeManager());
		// A 50 ms sleep followed by pumping pending actions lets the time manager add at least
		// 0.05 s.
		Thread.Sleep(50);
		Application.ProcessPendingActions();
		var played = TimeManager.Instance.TotalInGameTime;
		Assert.True(played >= 0.05);

		// A second Resetup starts a new session, whose total must not fall below the first
		// session's.
		TimeManager.Resetup(new BasicTimeManager());
		Assert.True(TimeManager.Instance.TotalInGameTime >= played);
	}

	[Fact]
	public void PaginationStartsAtTheGivenSceneAmongActiveOnes()
	{
		// Of the three scenes the first is locked, so two active pages remain.
		var provider = new ConditionalScenesPaginationProvider();
		provider.Scenes.Add(Scene("Locked", new ConditionNever()));
		provider.Scenes.Add(Scene("Open", new ConditionAlways()));
		provider.Scenes.Add(Scene("Chosen", new ConditionAlways()));
		provider.Provider = new StartPage { Index = 2 };
		var pagination = (IPaginationProvider)provider;

		pagination.OnStart();

		Assert.Equal(2, pagination.GetPagesCount());
		// The start provider gives index 2, Chosen's place among all scenes; among the active ones
		// Chosen sits at index 1.
		Assert.Equal(1, pagination.GetStartPageIndex());
		pagination.OnStop();
	}

	private class StartPage : IPaginationStartPageProvider
	{
		public int Index;
		public int GetStartPageIndex() => Index;
	}

	/// <summary>
	/// Wraps one condition in a single AND group inside a single OR list, so the scene is active
	/// exactly when that condition passes.
	/// </summary>
	private static ConditionalScenesPaginationProvider.ConditionalScene Scene(string path, AvailabilityConditionBase condition)
	{
		var conditions = new AvailabilityConditions();
		var group = new AvailabilityConditions.AndConditions();
		group.List.Add(condition);
		conditions.OrConditions.Add(group);
		return new ConditionalScenesPaginationProvider.ConditionalScene { Path = path, Conditions = conditions };
	}
}
