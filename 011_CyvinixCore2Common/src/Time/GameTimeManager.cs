/*
 * Keeps the game's clocks. On every environment frame it advances session counters, derives the
 * current, system and verified times, and updates persisted totals kept in a Storage record of
 * AsyncStorage2<SharedStorage>, then raises TimeTicked. A date from IVerifiedDateProvider, once
 * accepted, anchors verified time to the system clock, and a speed-up offset is added on top to
 * get Now and the totals. OnAttached must run before any value is read, because it hooks the frame
 * event and performs a zero-delta update. OnDetached drops both the event handler and the provider
 * subscription.
 */
using System;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Yuzu;

namespace Cyvinix.Core2.Common.Time
{
	public class GameTimeManager : ITimeManager
	{
		public interface IEnvironment
		{
			delegate void OnFrameUpdating(double frameDelta, double gameDelta, double speedUpDelta);

			event OnFrameUpdating FrameUpdating;
		}

		public interface IVerifiedDateProvider
		{
			SubscriptionHelper Changed { get; }

			DateTimeOffset? VerifiedDate { get; }
		}

		[PublicAPI]
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public DateTimeOffset CreationTime = DateTimeOffset.MinValue;

			[YuzuMember]
			public double TotalInGameTime;

			/// <summary>
			/// Sum of every speedUpDelta ever applied, in seconds; it shifts Now and the totals
			/// across sessions.
			/// </summary>
			[YuzuMember]
			public double CheatTimeOffset;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			/// <summary>
			/// All fields are value types, so the memberwise copy shares no state with the source.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (Storage)MemberwiseClone();
		}

		private double frameTime;
		private double sessionInGameTime;
		private double sessionRealTime;
		/// <summary>
		/// Speed-up seconds gathered in this session only, unlike the persisted CheatTimeOffset.
		/// </summary>
		private double runtimeCheatOffset;

		private double totalInGameTime;
		private double totalRealTime;

		private DateTimeOffset? beginTime;

		private DateTimeOffset now;
		private DateTimeOffset systemNow;
		private DateTimeOffset verifiedNow;

		/// <summary>
		/// System time at which verifiedDate was taken; null until a verified date has been
		/// accepted.
		/// </summary>
		private DateTimeOffset? verifiedSinceSystemDate;
		private DateTimeOffset verifiedDate;

		private readonly IEnvironment environment;
		private readonly IVerifiedDateProvider verifiedDateProvider;

		private readonly SubscriptionHelper verificationChanged;
		private ISubscription verificationSubscription;

		private event Action TimeTicked;

		event Action ITimeManager.TimeTicked
		{
			add => TimeTicked += value;
			remove => TimeTicked -= value;
		}

         public GameTimeManager(IEnvironment environment, IVerifiedDateProvider verifiedDateProvider)
         {
             this.environment = environment;
             this.verifiedDateProvider = verifiedDateProvider;

             verificationChanged = new BasicSubscriptionHelper(nameof(GameTimeManager));
         }

         SubscriptionHelper ITimeManager.VerificationChanged => verificationChanged;

         double ITimeManager.FrameTime => frameTime;

         double ITimeManager.SessionInGameTime => sessionInGameTime;

         double ITimeManager.SessionRealTime => sessionRealTime;

         DateTimeOffset ITimeManager.Now => now;

         DateTimeOffset ITimeManager.SystemNow => systemNow;

         DateTimeOffset ITimeManager.VerifiedNow => verifiedNow;

         /// <summary>
         /// Only OnVerifiedDateChanged sets the anchor, and never back to null, so once true this
         /// stays true.
         /// </summary>
         bool ITimeManager.IsVerified => verifiedSinceSystemDate != null;

         double ITimeManager.TotalInGameTime => totalInGameTime;

         double ITimeManager.TotalRealTime => totalRealTime;

         private void OnFrameUpdating(double frameDelta, double gameDelta, double speedUpDelta)
         {
             frameTime = frameDelta;

             // Session in-game time counts speed-ups as played time.
             sessionInGameTime += gameDelta + speedUpDelta;
             runtimeCheatOffset += speedUpDelta;

             AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
             {
                 storage.CheatTimeOffset += speedUpDelta;

                 systemNow = DateTimeOffset.Now;

                 // Without verification the system clock stands in for the verified one.
                 if (verifiedSinceSystemDate == null)
                 {
                     verifiedNow = systemNow;
                     now = systemNow + TimeSpan.FromSeconds(storage.CheatTimeOffset);
                 }
                 else
                 {
                     // Verified time advances with the system clock from its anchor. Example: if
                     // the provider date was one hour ahead of the system clock at anchoring, ten
                     // system minutes later verifiedNow is that date plus ten minutes.
                     verifiedNow = verifiedDate + (systemNow - verifiedSinceSystemDate.Value);
                     now = verifiedNow + TimeSpan.FromSeconds(storage.CheatTimeOffset);
                 }

                 // The first update fixes the session start, so sessionRealTime begins at zero
                 // plus any speed-ups.
                 var bt = beginTime ?? systemNow;
                 beginTime = bt;

                 sessionRealTime = (systemNow - bt).TotalSeconds + runtimeCheatOffset;

                 if (storage.CreationTime == DateTimeOffset.MinValue)
                 {
                     storage.CreationTime = systemNow;
                 }

                 storage.TotalInGameTime += gameDelta;

                 totalInGameTime = storage.TotalInGameTime + storage.CheatTimeOffset;
                 // Based on Now, so the speed-up offset counts. Example: a record created 100 s
                 // ago with a CheatTimeOffset of 3600 gives 3700.
                 totalRealTime = (now - storage.CreationTime).TotalSeconds;
             }, false);

             TimeTicked?.Invoke();
         }

         private void OnVerifiedDateChanged()
         {
             var vd = verifiedDateProvider.VerifiedDate;

             if (vd == null)
             {
                 return;
             }

             var sysNow = DateTimeOffset.Now;

             // A provider date within five minutes of the system clock counts as agreeing, so the
             // system clock itself is anchored and verified time then equals system time.
             if (Math.Abs((sysNow - vd.Value).TotalMinutes) <= 5)
             {
                 verifiedDate = sysNow;
                 verifiedSinceSystemDate = sysNow;
             }
             else
             {
                 verifiedDate = vd.Value;
                 verifiedSinceSystemDate = sysNow;
             }

             verificationChanged.Notify();
         }

         void ITimeManager.OnAttached()
         {
             frameTime = 0.0;

             verifiedDateProvider.Changed.Subscribe(ref verificationSubscription, null, OnVerifiedDateChanged);

             environment.FrameUpdating += OnFrameUpdating;
             // A zero-delta update fills every time value before the first real frame.
             OnFrameUpdating(0, 0, 0);
         }

         void ITimeManager.OnDetached()
         {
             verificationSubscription?.Unsubscribe();
             verificationSubscription = null;

             environment.FrameUpdating -= OnFrameUpdating;
         }

         double ITimeManager.CalcAndStoreAntiCheatPositiveDeltaTime(ref double? stored)
         {
             // The first call only records the baseline and reports no elapsed time.
             if (stored == null)
             {
                 stored = totalRealTime;
                 return 0.0;
             }

             var delta = totalRealTime - stored.Value;

             // A backwards jump leaves stored unchanged, so nothing is reported until
             // TotalRealTime passes the old value again. Example: with stored 500 and now 450 it
             // returns 0 and keeps 500; at 520 it returns 20.
             if (delta < 0)
             {
                 return 0.0;
             }

             stored = totalRealTime;
             return delta;
         }

         double ITimeManager.CalcAndStoreAntiCheatNegativeDeltaTime(ref double? stored)
         {
             if (stored == null)
             {
                 stored = totalRealTime;
                 return 0.0;
             }

             var delta = totalRealTime - stored.Value;
             // Unlike the positive variant, the baseline follows TotalRealTime even when it went
             // backwards. Example: stored 500 and now 450 returns 0 and stores 450; a later 470
             // then returns 20.
             stored = totalRealTime;

             if (delta < 0)
             {
                 return 0.0;
             }

             return delta;
         }

         double ITimeManager.GetAntiCheatPositiveOverheadTime(double? stored)
         {
             if (stored == null)
             {
                 return 0.0;
             }

             var delta = totalRealTime - stored.Value;

             // Reports how far stored lies ahead of TotalRealTime. Example: stored 500 and now 450
             // gives 50; any other case gives 0.
             if (delta < 0)
             {
                 return -delta;
             }

             return 0.0;
         }

         double ITimeManager.GetAntiCheatNegativeOverheadTime(double? stored)
         {
             return 0.0;
         }
     }
}
