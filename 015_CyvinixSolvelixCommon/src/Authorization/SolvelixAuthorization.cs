/*
 * Resolves which server save belongs to the local user ids and publishes it as SaveId. It also
 * registers every user id on that save. Subscription events, environment changes and network
 * request changes all feed StateHelper.ProcessState, which runs OnProcessStateInner to choose the
 * next InnerState. Each transition then runs OnStateChangedInner, which disposes the old state's
 * requests, publishes the save id and starts the new state's requests. The usual path is Idle,
 * then FindingSave, then CreatingNewSave if no save is found, then AttachingPrimary or
 * AttachingSecondary, then back to Idle. Ids known to the server are kept in a persisted
 * PresentedOnServerIds set. Activate must be called exactly once before Instance is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Identification;
using Quarenia.Network;
using Quarenia.Solvelix.Server.Requests;
using System.Threading;

namespace Cyvinix.Solvelix.Common.Authorization
{
	public class SolvelixAuthorization
	{
		public enum StateType
		{
			Initializing,
			Unauthorized,
			Authorized
		}

		/// <summary>
		/// Supplies a change signal that re-runs processing, a readiness gate checked before any
		/// work, and a cloned shared storage that is uploaded when a new save is created.
		/// </summary>
		public interface IEnvironment
		{
			SubscriptionHelper Changed { get; }
			bool IsReady { get; }
			SharedStorage GetClonedStorageForNewSave();
		}

		public readonly SubscriptionHelper Changed;
		private readonly IEnvironment environment;

		public static SolvelixAuthorization Instance { get; private set; }
		private readonly StateHelper<InnerState> stateHelper;

		private ISubscription localUserIdSubscription;
		private ISubscription environmentSubscription;

		/// <summary>
		/// These are the user ids the current resolution was started for. They are compared with
		/// LocalUserIdManager on each pass to detect changes.
		/// </summary>
		private string actualPrimaryUserId;
		private List<string> actualSecondaryUserIds = new List<string>();

		private NetworkRequest<SaveGameResult> creatingSaveRequest;

		private NetworkRequest<List<FindSavesResult>> findSaveRequest;
		/// <summary>
		/// This is the FindingSave queue. The primary id is taken first, then the secondary ids in
		/// order, one per request. findSaveActiveUserId holds the id of the request in flight.
		/// </summary>
		private string findSaveActiveUserId;
		private string findSavePrimaryUserId;
		private List<string> findSaveSecondaryUserIds = new List<string>();

		/// <summary>
		/// Each request field is owned by the state that starts it and is disposed when that state
		/// is left.
		/// </summary>
		private NetworkRequest<RegisterDeviceResult> attachingPrimaryRequest;
		private List<NetworkRequest<RegisterDeviceResult>> attachingSecondaryRequests;

		/// <summary>
		/// actualSaveId is the working id. externalSaveId is what SaveId exposes, and it is set
		/// only when FindingSave or CreatingNewSave is left while the primary id is unchanged.
		/// </summary>
		private bool isActualSaveIdPrimary;
		private string actualSaveId;
		private string externalSaveId;
		public string SaveId { get { return externalSaveId; } }


		private SolvelixAuthorization(IEnvironment environment)
		{
			this.environment = environment;
			Changed = new BasicSubscriptionHelper(nameof(SolvelixAuthorization));
			stateHelper = new StateHelper<InnerState>(InnerState.Idle, OnProcessStateInner, OnStateChangedInner);
		}

		private void Initialize()
		{
			// Both subscriptions call ProcessState, so any change to the user ids or the
			// environment re-evaluates the state machine.
			LocalUserIdManager.Instance.Changed.Subscribe(ref localUserIdSubscription, null, stateHelper.ProcessState);
			environment.Changed.Subscribe(ref environmentSubscription, null, stateHelper.ProcessState);
		}
		
		private void OnStateChangedInner(InnerState newState, InnerState oldState)
		{
			// Cleanup of the old state runs first, so a request from the left state cannot trigger
			// processing in the new one.
			switch (oldState) {
				case InnerState.Idle:
					break;
				case InnerState.FindingSave:
					findSaveRequest?.Dispose();
					findSaveRequest = null;
					findSaveActiveUserId = null;
					findSavePrimaryUserId = null;
					findSaveSecondaryUserIds.Clear();
					break;
				case InnerState.CreatingNewSave:
					creatingSaveRequest?.Dispose();
					creatingSaveRequest = null;
					break;
				case InnerState.AttachingPrimary:
					attachingPrimaryRequest?.Dispose();
					attachingPrimaryRequest = null;
					break;
				case InnerState.AttachingSecondary:
					if (attachingSecondaryRequests != null) {
						foreach (var attachingSecondaryRequest in attachingSecondaryRequests) {
							attachingSecondaryRequest.Dispose();
						}
						attachingSecondaryRequests = null;
					}
					break;
			}
			switch (oldState) {
				case InnerState.FindingSave:
				case InnerState.CreatingNewSave:
					// The id is published only if the primary user is still the one the search or
					// creation ran for. Leaving FindingSave for CreatingNewSave publishes nothing,
					// because actualSaveId is null then.
					if (actualSaveId != null && actualPrimaryUserId == LocalUserIdManager.Instance.GetPrimaryUserId()) {
						externalSaveId = actualSaveId;
						Changed.Notify();
					}
					break;
			}
			switch (newState) {
				case InnerState.Idle:
					break;
				case InnerState.FindingSave:
					actualSaveId = null;
					isActualSaveIdPrimary = false;

					findSavePrimaryUserId = actualPrimaryUserId;
					// The list is copied because the search queue is consumed item by item, and
					// that must not shrink actualSecondaryUserIds.
					findSaveSecondaryUserIds = new List<string>(actualSecondaryUserIds);
					break;
				case InnerState.CreatingNewSave:
					actualSaveId = null;
					isActualSaveIdPrimary = false;

					// The storage is cloned on the calling thread. Only the compression runs on
					// the thread pool, and the request is created back on the main thread.
					var clonedStorage = environment.GetClonedStorageForNewSave();

					ThreadPool.QueueUserWorkItem(i => {
						var compressedStorage = SolvelixExtendedSaveInfo.CompressStorage(clonedStorage);
						ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => {
							var saveInfo = SolvelixExtendedSaveInfo.BuildFromCompressedStorage(compressedStorage, false);
							creatingSaveRequest = NetworkManager.Instance.ExecuteRequest<SaveGameResult>(new SaveGameAction<SolvelixExtendedSaveInfo>(saveInfo), SaveGameAction<SolvelixExtendedSaveInfo>.DefaultHandler, new RequestParams(//not batching, beacause need to get result imediatly
								BatchingType.NoBatch,
								default(CachingType),
								null,
								ClearMethod.GCAfterComplete,
								RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))
							));
							// Until this callback assigns creatingSaveRequest, the field stays
							// null and CreatingNewSave processing just waits.
							creatingSaveRequest.Changed += _ => stateHelper.ProcessState();
						});

					});


					break;
				case InnerState.AttachingPrimary:
					attachingPrimaryRequest = NetworkManager.Instance.ExecuteRequest<RegisterDeviceResult>(new RegisterDeviceAction(actualSaveId, actualPrimaryUserId), RegisterDeviceAction.DefaultHandler, new RequestParams(
						BatchingType.NoBatch,
						default(CachingType),
						null,
						ClearMethod.GCAfterComplete,
						RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))
					));
                    attachingPrimaryRequest.Changed += _ => stateHelper.ProcessState();
					break;
				case InnerState.AttachingSecondary:
					// One request is sent per secondary id, all at the same time. With no
					// secondary ids the list is empty and there is nothing to wait for.
					attachingSecondaryRequests = new List<NetworkRequest<RegisterDeviceResult>>();
					foreach (var userId in actualSecondaryUserIds) {
						attachingSecondaryRequests.Add(
							NetworkManager.Instance.ExecuteRequest<RegisterDeviceResult>(new RegisterDeviceAction(actualSaveId, userId), RegisterDeviceAction.DefaultHandler, new RequestParams(
								BatchingType.NoBatch,
								default(CachingType),
								null,
								ClearMethod.GCAfterComplete,
								RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))
							))
						);
					}
					foreach (var attachingSecondaryRequest in attachingSecondaryRequests) {
						attachingSecondaryRequest.Changed += _ => stateHelper.ProcessState();
					}
					break;
			}
		}

		private void OnProcessStateInner()
		{
			// Nothing runs until the environment is ready. The next Changed event from the
			// environment re-enters this method.
			if (!environment.IsReady) {
				return;
			}
			// A primary id change withdraws the published SaveId at once, in any state. The
			// restart itself happens only from Idle, because actualPrimaryUserId keeps the old
			// value until then.
			var isPrimaryUserChanged = actualPrimaryUserId != LocalUserIdManager.Instance.GetPrimaryUserId();
			if (isPrimaryUserChanged) {
				if (externalSaveId != null) {
					externalSaveId = null;
					Changed.Notify();
				}
			} 
			switch (stateHelper.Value) {
				case InnerState.Idle:
					if (isPrimaryUserChanged) {
						actualPrimaryUserId = LocalUserIdManager.Instance.GetPrimaryUserId();
						actualSecondaryUserIds = LocalUserIdManager.Instance.GetSecondaryUserIds().ToList();
						// With no primary id the search is skipped entirely and a new save is
						// created, even when secondary ids exist.
						if (actualPrimaryUserId != null) {
							stateHelper.Value = InnerState.FindingSave;
						} else {
							stateHelper.Value = InnerState.CreatingNewSave;
						}
					} else {
						var newSecondaryUserIds = LocalUserIdManager.Instance.GetSecondaryUserIds().ToList();

						// Equal counts plus membership is checked. For example, [a,b] against
						// [b,a] counts as unchanged, and [a] against [b] counts as changed.
						var secondaryUserIdsChanged = actualSecondaryUserIds.Count != newSecondaryUserIds.Count || newSecondaryUserIds.Any(t => !actualSecondaryUserIds.Contains(t));
						if (secondaryUserIdsChanged) {
							actualSecondaryUserIds = newSecondaryUserIds;
							// If the save already belongs to the primary user, only the
							// secondaries need attaching. Otherwise the search starts again with
							// the new ids.
							if (actualSaveId != null && isActualSaveIdPrimary) {
								stateHelper.Value = InnerState.AttachingSecondary;
							} else {
								stateHelper.Value = InnerState.FindingSave;
							}
						}
					}
					break;
				case InnerState.FindingSave:
					if (findSaveRequest != null) {
						// Until the request completes successfully this state does nothing. The
						// retry strategy handles repeats.
						if (!findSaveRequest.IsCompeteSuccessful) {
							break;
						}
						var findRes = findSaveRequest.Response;
						// Only the first result's SaveId is used.
						var foundSaveId = findRes?.FirstOrDefault()?.SaveId;
						if (foundSaveId != null) {
							actualSaveId = foundSaveId;
							// The save counts as primary whenever a primary id exists, even if it
							// was found through a secondary id.
							isActualSaveIdPrimary = actualPrimaryUserId != null;
							AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>((ref LocalStorage s) => {
								s.PresentedOnServerIds.Add(findSaveActiveUserId);
							});
							Changed.Notify();
						} else if (AsyncStorage2<LocalEncryptedStorage>.Instance.Get<LocalStorage>().PresentedOnServerIds.Contains(findSaveActiveUserId)) {
                            AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>((ref LocalStorage s) => {
                                s.PresentedOnServerIds.Remove(findSaveActiveUserId);
                            });
                            ResetProgressByGdpr();
                        }
						findSaveRequest.Dispose();
						findSaveRequest = null;
					}
					if (actualSaveId != null) {
						// For example, with primary P and secondary S, a search for P finds
						// nothing and a search for S finds save X. Since X is primary and S is not
						// P, the state becomes AttachingPrimary, which registers P on X. A save
						// found by P itself goes straight to AttachingSecondary.
						stateHelper.Value = isActualSaveIdPrimary && actualPrimaryUserId != findSaveActiveUserId ? InnerState.AttachingPrimary : InnerState.AttachingSecondary;
					} else {
						if (findSavePrimaryUserId != null) {
							findSaveActiveUserId = findSavePrimaryUserId;
							findSavePrimaryUserId = null;
						} else if (findSaveSecondaryUserIds.Count > 0) {
							findSaveActiveUserId = findSaveSecondaryUserIds[0];
							findSaveSecondaryUserIds.RemoveAt(0);
						} else {
							// Once every id has been searched without a result, a new save is
							// created.
							stateHelper.Value = InnerState.CreatingNewSave;
							break;
						}
						findSaveRequest = NetworkManager.Instance.ExecuteRequest<List<FindSavesResult>>(new FindSavesAction(new FindSavesInfo(null, new[] { findSaveActiveUserId }, Enumerable.Empty<FindSavesInfo.IdInfo>())), FindSavesAction.DefaultHandler, new RequestParams(//not batching, beacause need to get result imediatly
							BatchingType.NoBatch,
							default(CachingType),
							null,
							ClearMethod.GCAfterComplete,
							RepeatRequestStrategies.ExponentialBackoff(true, TimeSpan.FromSeconds(1))
						));
						findSaveRequest.Changed += request => stateHelper.ProcessState();
					}
					break;
				case InnerState.CreatingNewSave:
					if (creatingSaveRequest != null) {
						if (creatingSaveRequest.IsCompeteSuccessful) {
							// A successful response without a SaveId returns to Idle with no save,
							// and Changed is still notified.
							actualSaveId = creatingSaveRequest.Response?.SaveId;
							isActualSaveIdPrimary = actualPrimaryUserId != null;
							Changed.Notify();
							if (actualSaveId != null) {
								stateHelper.Value = isActualSaveIdPrimary ? InnerState.AttachingPrimary : InnerState.AttachingSecondary;
							} else {
								stateHelper.Value = InnerState.Idle;
							}
						}
					}
					break;
				case InnerState.AttachingPrimary:
					// A null request counts as finished, so the primary id is recorded as present
					// either way.
					if (attachingPrimaryRequest == null || attachingPrimaryRequest.IsCompeteSuccessful) {
						AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>((ref LocalStorage s) => {
							s.PresentedOnServerIds.Add(actualPrimaryUserId);
						});

						stateHelper.Value = InnerState.AttachingSecondary;
					}
					break;
				case InnerState.AttachingSecondary:
					if (attachingSecondaryRequests != null) {
						// The state waits until every secondary registration has succeeded, then
						// records all of them.
						if (attachingSecondaryRequests.Any(request => !request.IsCompeteSuccessful)) {
							break;
						}
					}
					AsyncStorage2<LocalEncryptedStorage>.Change<LocalStorage>((ref LocalStorage s) => {
						foreach (var userId in actualSecondaryUserIds) {
							s.PresentedOnServerIds.Add(userId);
						}
					});
					stateHelper.Value = InnerState.Idle;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Throws on a second call. Subscriptions are made only after Instance is assigned.
		/// </summary>
		public static void Activate(IEnvironment environment)
		{
			if (Instance != null) {
				throw new InvalidOperationException($"{nameof(SolvelixAuthorization)} already activated");
			}

			Instance = new SolvelixAuthorization(environment);
			Instance.Initialize();
		}

        /// <summary>
        /// Resets the shared, local encrypted and local unsafe storages together.
        /// </summary>
        public static void ResetProgressByGdpr() {
            Core1.Common.Log.Instance.Info("Reset game progress by GDPR request");
            AsyncStorage2<SharedStorage>.Instance.Reset();
            AsyncStorage2<LocalEncryptedStorage>.Instance.Reset();
            AsyncStorage2<LocalUnsafeStorage>.Instance.Reset();
        }

		/// <summary>
		/// Persisted inside LocalEncryptedStorage. It holds the user ids known to have a save on
		/// the server.
		/// </summary>
		private class LocalStorage : IAsyncStorage2Member
		{
			[Yuzu.YuzuMember]
			public HashSet<string> PresentedOnServerIds = new HashSet<string>();

		    public void OnChanged()
		    {
		    }

		    /// <summary>
		    /// The set is copied so that editing a clone leaves the original unchanged.
		    /// </summary>
		    public IAsyncStorage2Member Clone()
			{
				var cloned = (LocalStorage)MemberwiseClone();
				cloned.PresentedOnServerIds = new HashSet<string>(PresentedOnServerIds);
				return cloned;
			}
		}

		private enum InnerState
		{
			Idle,
			FindingSave,
			CreatingNewSave,
			AttachingPrimary,
			AttachingSecondary,
		}
	}
}
