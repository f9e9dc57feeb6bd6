/*
 * Singleton that records when game sessions were last active and derives the gap between the
 * previous and current session. Activate creates it; Initialize hooks session starts, runs the
 * session-start step for the session already in progress, and subscribes twice to shared storage.
 * One subscription stamps the current session on any storage change, and the other fires Changed
 * when this manager's own record changes. The record keeps two dates: the last activity of the
 * current session and of the previous one.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Time;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using System;

namespace Cyvinix.Core2.Common.SessionsManagement
{

  public class SessionsManager
  {
    public static SessionsManager Instance { get; private set; }
    private ISubscription globalStorageSubscription;
    private ISubscription storageSubscription;
    public readonly SubscriptionHelper Changed;
    /// <summary>
    /// Null until the first session-start step; after it, never negative.
    /// </summary>
    public TimeSpan? TimeDeltaBetweenSessions { get; private set; }

    private SessionsManager()
    {
      this.Changed = new BasicSubscriptionHelper(nameof(SessionsManager), 64);
    }

    private void Initialize()
    {
      Game.Instance.GameSessionBegan += new Action(this.OnGameSessionBegan);
      // Handles the session in progress at activation without waiting for the event.
      this.OnGameSessionBegan();
      // Any shared storage change refreshes the current session's last change date, which is then
      // the previous session's end at the next start.
      AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref this.globalStorageSubscription, null, new Action<System.Collections.Generic.IEnumerable<Type>>(this.OnGameSessionAdvanced));
      AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref this.storageSubscription, null, typeof (SessionsManager.Storage), _ => this.Changed.Notify());
    }

    private void OnGameSessionBegan() => AsyncStorage2<SharedStorage>.Change(new AsyncStorage2MemberProcessor<SessionsManager.Storage>(this.CalcTimeDeltaBetweenSessions), true);

    private void OnGameSessionAdvanced(System.Collections.Generic.IEnumerable<Type> c) => AsyncStorage2<SharedStorage>.Change((ref SessionsManager.Storage storage) => storage.CurrentSessionLastChangeDate = new DateTimeOffset?(TimeManager.Instance.Now), false);

    public static void Activate()
    {
      // A second call throws rather than subscribing again.
      if (SessionsManager.Instance != null)
        throw new InvalidOperationException("SessionsManager already activated");
      SessionsManager.Instance = new SessionsManager();
      SessionsManager.Instance.Initialize();
    }

    private void CalcTimeDeltaBetweenSessions(ref SessionsManager.Storage storage)
    {
      // Current moves to previous before now is stamped, so the delta runs from the previous
      // session's last activity to this start; previous at 100 s and now at 400 s give 300 s.
      storage.LastSessionLastChangeDate = storage.CurrentSessionLastChangeDate;
      storage.CurrentSessionLastChangeDate = new DateTimeOffset?(TimeManager.Instance.Now);
      this.TimeDeltaBetweenSessions = storage.LastSessionLastChangeDate.HasValue
        ? (storage.CurrentSessionLastChangeDate - storage.LastSessionLastChangeDate).Value
        : TimeSpan.Zero;
      // A clock set backwards would give a negative span, which is clamped to zero.
      if (this.TimeDeltaBetweenSessions < TimeSpan.Zero)
        this.TimeDeltaBetweenSessions = new TimeSpan?(TimeSpan.Zero);
    }

    private class Storage : IAsyncStorage2Member
    {
      [Yuzu.YuzuMember]
      public DateTimeOffset? LastSessionLastChangeDate;
      [Yuzu.YuzuMember]
      public DateTimeOffset? CurrentSessionLastChangeDate;

      void IAsyncStorage2Member.OnChanged()
      {
      }

      /// <summary>
      /// A shallow copy is complete because both fields are value types.
      /// </summary>
      IAsyncStorage2Member IAsyncStorage2Member.Clone() => (SessionsManager.Storage) this.MemberwiseClone();
    }
  }
}
