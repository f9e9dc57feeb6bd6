/*
 * Keeps tournament state for one tournament type in local storage and answers the
 * ITournamentService calls from that state, with no network round trip. Each instance uses
 * tournamentTypeName as its key into a shared Storage.TournamentsItemsMap, and every read and
 * write goes through AsyncStorage2, where Change lambdas edit the entry in place. Registration has
 * two steps: RegisterPlayer clears the entry when the tournament id changes and records a
 * RegistrationIntent, whose ToSuccess writes the player entry, assigns the team id and reports
 * back. SendScore needs that player entry to exist, and FetchTeam returns the stored bot opponents
 * only for the matching team id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Core1 = Cyvinix.Core1.Common;

namespace CyvaNex.Common.Tournament
{
	/// <summary>
	/// Implements the tournament service entirely against local storage: registration, score
	/// sending and team fetching all complete synchronously from the stored state, and only a
	/// score sent without a registered player fails.
	/// </summary>
	public class DummyTournamentService : ITournamentService
	{
		/// <summary>
		/// Key into Storage.TournamentsItemsMap; all instances built with the same name read and
		/// write the same stored entry.
		/// </summary>
		private readonly string tournamentTypeName;
		private readonly DummyTournamentPreset preset;
		
		/// <summary>
		/// Reads through the store on every access instead of caching, so it reflects the latest
		/// Change; the lookup relies on the entry the constructor creates.
		/// </summary>
		public Dictionary<string, TournamentInfo> TournamentsInfos =>
			Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Instance.Get<Storage>().TournamentsItemsMap[tournamentTypeName].TournamentInfos;

		/// <summary>
		/// Fixed id that RegistrationIntent writes as the Id of the stored player entry.
		/// </summary>
		public string PlayerSaveId => "PlayerSaveId";
		/// <summary>
		/// AddOpponent and AddOpponents notify it after they change the bot list.
		/// </summary>
		public Core1.Utils.SubscriptionHelper Changed { get; } = new Core1.Utils.BasicSubscriptionHelper("DummyTournamentService");
		/// <summary>
		/// Starts true because the infos come from local storage and nothing has to load.
		/// </summary>
		public bool IsTournamentsInfosLoaded { get; private set; } = true;

		public DummyTournamentService(string tournamentTypeName, DummyTournamentPreset preset)
		{
			this.tournamentTypeName = tournamentTypeName;
			this.preset = preset;

			// Creates an empty entry only when this tournament type has none, so earlier stored
			// state is kept and the indexer lookups in the other members find the key instead of
			// throwing KeyNotFoundException.
			if (!Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Instance.Get<Storage>().TournamentsItemsMap.ContainsKey(tournamentTypeName))
			{
				Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) => s.TournamentsItemsMap[tournamentTypeName] = new Storage.TournamentStorageItem(), true);
			}
		}

		/// <summary>
		/// Holds the latest registration request; each RegisterPlayer call replaces it.
		/// </summary>
		private RegistrationIntent registrationIntent;
		private SendScoreIntent sendScoreIntent;

		public void RegisterPlayer(ITournamentService.RegisterPlayerInfo info, Action<ITournamentService.RegistrationResult> callback)
		{
			// A different tournament id starts a new tournament: the old bots and player entry are
			// dropped and TeamId is kept. Example: stored "t1" and request "t2" leave BotsTeam
			// empty, PlayerInfo null and CurrentTournamentId "t2"; the same id changes nothing.
			if (Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Instance.Get<Storage>().TournamentsItemsMap[tournamentTypeName].CurrentTournamentId != info.TournamentId)
			{
				Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) =>
				{
					var map = s.TournamentsItemsMap[tournamentTypeName];
					map.BotsTeam.Clear();
					map.PlayerInfo = null;
					map.CurrentTournamentId = info.TournamentId;
				}, true);
			}

			// Only records the request; RegistrationIntent.ToSuccess or ToFailed is what invokes
			// the callback.
			registrationIntent = new RegistrationIntent(tournamentTypeName, PlayerSaveId)
			{
				Info = info,
				Callback = callback
			};
		}

		public void UpdateConfig()
		{
		}

		/// <summary>
		/// Always completes at once; with success when a player entry is stored, and with
		/// failure when PlayerInfo is null because the player never registered.
		/// </summary>
		public void SendScore(ITournamentService.SendScoreInfo info, Action<ITournamentService.SendScoreResult> callback)
		{
			// The intent is built and completed in one step; inside the storage change, ToSuccess
			// falls back to ToFailed when no player is stored.
			new SendScoreIntent(tournamentTypeName)
			{
				Info = info,
				Callback = callback
			}.ToSuccess();
		}

		public void FetchTeam(ITournamentService.FetchTeamInfo info, Action<ITournamentService.FetchTeamResult> callback)
		{
			var item = Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Instance.Get<Storage>().TournamentsItemsMap[tournamentTypeName];
			
			// The callback runs only when a callback is given and the requested team id equals the
			// stored one; otherwise the call returns without reporting anything. A TeamId never
			// assigned is null, so a request with a null TeamId matches it.
			if (info.TeamId == item.TeamId && callback != null)
			{
				// Opponents come from the stored bots, with each bot's Id as its SaveId;
				// PlayerScore is 0 while no player is stored.
				var result = new ITournamentService.FetchTeamResult
				{
					Opponents = item.BotsTeam.Select(b => new TournamentMember
					{
						Name = b.Name,
						Score = b.Score,
						SaveId = b.Id
					}).ToList(),
					PlayerScore = item.PlayerInfo?.Score ?? 0
				};
				
				callback.Invoke(result);
			}
		}

		#region Custom functions

		/// <summary>
		/// Adds information about opponent when fetching team list
		/// </summary>
		private void AddOpponent(string name, int score)
		{
			Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) =>
			{
				// Id is the default 36-character Guid text minus its first 12 characters, leaving
				// 24 characters that start one character before the second hyphen.
				s.TournamentsItemsMap[tournamentTypeName].BotsTeam.Add(new Storage.PlayerInfo
				{
					Name = name,
					Score = score,
					Id = Guid.NewGuid().ToString().Substring(12)
				});
			}, true);
			
			// Subscribers are notified only after the change has been handed to the store.
			Changed?.Notify();
		}

		/// <summary>
		/// Adds information about opponents when fetching team list
		/// </summary>
		private void AddOpponents(List<(string name, int score)> opponents)
		{
			// A single Change call covers the whole list and is followed by one notification, not
			// one per opponent.
			Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) =>
			{
				foreach (var opponent in opponents)
				{
					s.TournamentsItemsMap[tournamentTypeName].BotsTeam.Add(new Storage.PlayerInfo
					{
						Name = opponent.name,
						Score = opponent.score,
						Id = Guid.NewGuid().ToString().Substring(12)
					});
				}
			}, true);

			Changed?.Notify();
		}

		#endregion

		#region Intents

		private class RegistrationIntent
		{
			private readonly string tournamentTypeName;
			private readonly string playerSaveId;
			
			public ITournamentService.RegisterPlayerInfo Info { get; set; }
			public Action<ITournamentService.RegistrationResult> Callback { get; set; }

			public RegistrationIntent(string tournamentTypeName, string playerSaveId)
			{
				this.tournamentTypeName = tournamentTypeName;
				this.playerSaveId = playerSaveId;
			}

			public void ToSuccess()
			{
				Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) =>
				{
					var map = s.TournamentsItemsMap[tournamentTypeName];
					// The team id is generated only when none is stored and then kept, even across
					// tournament changes, because RegisterPlayer's reset leaves it alone.
					if (string.IsNullOrEmpty(map.TeamId))
					{
						map.TeamId = Guid.NewGuid().ToString().Substring(12);
					}

					// Replaces any earlier player entry, with the score starting from Info.Score.
					map.PlayerInfo = new Storage.PlayerInfo
					{
						Name = Info.PlayerName,
						Score = Info.Score,
						Id = playerSaveId
					};
					
					// The callback runs inside the Change lambda, so it sees the entry just
					// written, and the result repeats the stored team id and score.
					Callback?.Invoke(new ITournamentService.RegistrationResult
					{
						TeamId = map.TeamId,
						Score = map.PlayerInfo.Score,
						TournamentId = Info.TournamentId,
						Success = true
					});
					
				}, true);
			}

			/// <summary>
			/// The failure result carries only the tournament id, so TeamId stays null and Score
			/// stays 0.
			/// </summary>
			public void ToFailed()
			{
				Callback?.Invoke(new ITournamentService.RegistrationResult
				{
					TournamentId = Info.TournamentId,
					Success = false
				});
			}
		}

		private class SendScoreIntent
		{
			private readonly string tournamentTypeName;
			
			public ITournamentService.SendScoreInfo Info { get; set; }
			public Action<ITournamentService.SendScoreResult> Callback { get; set; }

			public SendScoreIntent(string tournamentTypeName)
			{
				this.tournamentTypeName = tournamentTypeName;
			}

			public void ToSuccess()
			{
				Core1.Store.AsyncStorage2<Core1.Store.LocalUnsafeStorage>.Change<Storage>((ref Storage s) =>
				{
					var map = s.TournamentsItemsMap[tournamentTypeName];
					// With no registered player the score has nowhere to go, so the failure result
					// is reported and the entry is left untouched.
					if (map.PlayerInfo == null)
					{
						ToFailed();
						return;
					}
					
					// The delta is added to the stored total. Example: stored 40 and ScoreDelta 15
					// give 55, which is returned as Score; a negative delta lowers the total.
					map.PlayerInfo.Score += Info.ScoreDelta;

					Callback?.Invoke(new ITournamentService.SendScoreResult
					{
						Score = map.PlayerInfo.Score,
						Success = true
					});
				}, true);
			}

			public void ToFailed()
			{
				// Only Success is set; NeedRegistration and Score keep their defaults, false and
				// 0.
				Callback?.Invoke(new ITournamentService.SendScoreResult
				{
					Success = false
				});
			}
		}
		#endregion
		
		/// <summary>
		/// Root object in the store, holding one TournamentStorageItem for each tournament type
		/// name.
		/// </summary>
		private class Storage : Core1.Store.IAsyncStorage2Member
		{
			[YuzuMember]
			public Dictionary<string, TournamentStorageItem> TournamentsItemsMap { get; set; } = new Dictionary<string, TournamentStorageItem>();

			public Core1.Store.IAsyncStorage2Member Clone()
			{
				// MemberwiseClone is shallow, so the clone shares the original's
				// TournamentsItemsMap dictionary and the items in it.
				return (Storage)MemberwiseClone();
			}

			public void OnChanged()
			{
			}

			/// <summary>
			/// State of one tournament type: its infos, the registered player, the team id, the
			/// current tournament id and the bot opponents.
			/// </summary>
			public class TournamentStorageItem
			{
				[YuzuMember]
				public Dictionary<string, TournamentInfo> TournamentInfos { get; set; } = new Dictionary<string, TournamentInfo>();
				
				[YuzuMember]
				public PlayerInfo PlayerInfo { get; set; }
				
				[YuzuMember]
				public string TeamId { get; set; }
				
				[YuzuMember]
				public string CurrentTournamentId { get; set; }
				
				[YuzuMember]
				public List<PlayerInfo> BotsTeam { get; } = new List<PlayerInfo>();
			}

			public class PlayerInfo
			{
				[YuzuMember]
				public string Id { get; set; }
				
				[YuzuMember]
				public string Name { get; set; }
				
				[YuzuMember]
				public int Score { get; set; }
			}
		}
	}
}
