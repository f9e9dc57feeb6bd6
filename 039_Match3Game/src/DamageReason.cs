/*
 * Records why an item took damage as a string id plus an optional parent reason, so one action can
 * be traced through the effects it sets off. The factories build ids from fixed prefixes and
 * sometimes append an item kind, direction or walker order; the matching IsFrom checks compare ids
 * by equality or by prefix and parse those suffixes back out. With recursive set, a check also
 * walks up the parent chain. Each instance also keeps its own set of items to skip, and may
 * collect score that child reasons pass up to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Yuzu;

namespace Match3.Game
{
	/// <summary>
	/// In the debugger the whole chain is shown, root first, for example "Tap -&gt; Explode".
	/// </summary>
	[DebuggerDisplay("{" + nameof(Display) + "}")]
	public class DamageReason
	{
		private const string Tap = "Tap";
		private const string Match = "Match: ";
		private const string AutoMatch = "AutoMatch: ";
		private const string SwipePrefix = "Swipe";
		private const string BreakableTrash = "Breakable Trash";
		private const string BonusLine = "FireLineBonus";
		private const string BonusLineLine = "Line+Line";
		private const string BonusLineBomb = "Line+Bomb";
		private const string BonusKite = "DestroyCellWithKite";
		private const string BonusKiteTakeOff = "KiteTakeoff";
		private const string BonusBomb = "Explode";
		private const string BonusFlashPrefix = "FlashTask";
		private const string BonusFlashFlash = "Flash+Flash";
		private const string BonusSwipePrefix = "BonusSwipe";
		private const string BonusComboRemoval = "BonusComboRemoval";
		private const string PowerUpShovel = "Shovel";
		private const string PowerUpCrossHammer = "CrossHammer";
		private const string Walker = "Walker";
		private const string LongBoardCleanUp = "LongBoardCleanUp";
		private const string CollapseCoverFold = "CollapseCoverFold";
		private const string Plague = "Plague";
		private const string SurpriseBox = "SurpriseBox";
		private const string WinCascadeFirework = "WonCascadeFirework";
		private const string MarbleDamager = "MarbleDamager";
		private const string MarbleDamagerBolt = "MarbleDamagerBolt";
		private const string LinkedBrickBreak = "LinkedBrickBreak";
		private const string SyncLinkedBrickBreak = "SyncLinkedBrickBreak";
		private const string Cheat = "Cheat";
		private const string ReplaceItemKind = "ReplaceItemKind";
		/// <summary>
		/// Separates the parts of the Flash and Walker ids; the other suffixed ids have no
		/// separator.
		/// </summary>
		private const char PartsDelimiter = '.';

		private readonly string reasonId;
		/// <summary>
		/// Only this reason's own exclusions; ancestors' sets are consulted only by a recursive
		/// IsHitExcluded.
		/// </summary>
		private readonly HashSet<Item> dontHitItems;

		/// <summary>
		/// Null means this reason does not collect score, so AddScore passes the points on to the
		/// parent.
		/// </summary>
		public int? AccumulatedScore;

		public DamageReason Parent { get; }

		/// <summary>
		/// Follows Parent until it reaches a reason with no parent; a reason with no parent is its
		/// own root.
		/// </summary>
		public DamageReason RootReason => Parent?.RootReason ?? this;

		[Obsolete("For debug attribute usage only")]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string Display => Parent != null ? $"{Parent.Display} -> {reasonId}" : reasonId;

		public DamageReason (string reason, DamageReason parent = null)
		{
			reasonId = reason;
			dontHitItems = new HashSet<Item>();
			Parent = parent;
		}

		public void ExcludeHit(Item item)
		{
			dontHitItems.Add(item);
		}

		/// <summary>
		/// Checks this reason's set first; with recursive set, each ancestor is asked in turn, and
		/// false comes back once the chain ends.
		/// </summary>
		public bool IsHitExcluded(Item item, bool recursive = false)
		{
			if (dontHitItems.Contains(item)) {
				return true;
			}
			return recursive ? Parent?.IsHitExcluded(item, recursive) ?? false : false;
		}

		/// <summary>
		/// Adds the points to the nearest reason in the chain, starting with this one, whose
		/// AccumulatedScore has a value. Example: parent holds 10, child holds null;
		/// child.AddScore(5) makes the parent 15 and returns true. Returns false when no reason in
		/// the chain collects score.
		/// </summary>
		public bool AddScore(int score)
		{
			if (AccumulatedScore.HasValue) {
				AccumulatedScore += score;
				return true;
			}
			return Parent?.AddScore(score) ?? false;
		}

		public static DamageReason FromTap(DamageReason parent = null)
		{
			return new DamageReason(Tap, parent);
		}

		public static DamageReason FromMatch(ItemKind itemKind, DamageReason parent = null)
		{
			// The id is "Match: " followed by the kind's name; "AutoMatch: ..." does not start
			// with "Match: ", so the two checks never confuse each other.
			return new DamageReason(Match + itemKind.ToString(), parent);
		}

		public static DamageReason FromAutoMatch(ItemKind itemKind, DamageReason parent = null)
		{
			return new DamageReason(AutoMatch + itemKind.ToString(), parent);
		}

		public static DamageReason FromSwipe(IntVector2 direction, DamageReason parent = null)
		{
			// The vector is turned into a Direction first, so both overloads produce the same id
			// format.
			return FromSwipe(DirectionHelpers.ToDirection(direction), parent);
		}

		public static DamageReason FromSwipe(Direction direction, DamageReason parent = null)
		{
			// The direction name is appended with no separator; IsFromSwipe strips the prefix by
			// length to parse it back.
			return new DamageReason(SwipePrefix + direction.ToString(), parent);
		}

		public static DamageReason FromBreakableTrash(DamageReason parent = null)
		{
			return new DamageReason(BreakableTrash, parent);
		}

		public static DamageReason FromLine(DamageReason parent = null)
		{
			return new DamageReason(BonusLine, parent);
		}

		public static DamageReason FromDoubleLine(DamageReason parent = null)
		{
			return new DamageReason(BonusLineLine, parent);
		}

		public static DamageReason FromLineAndBomb(DamageReason parent = null)
		{
			return new DamageReason(BonusLineBomb, parent);
		}

		public static DamageReason FromKite(DamageReason parent = null)
		{
			return new DamageReason(BonusKite, parent);
		}

		public static DamageReason FromKiteTakeOff(DamageReason parent = null)
		{
			return new DamageReason(BonusKiteTakeOff, parent);
		}

		public static DamageReason FromBomb(DamageReason parent = null)
		{
			return new DamageReason(BonusBomb, parent);
		}

		public static DamageReason FromFlash(ItemKind destroyKind, DamageReason parent = null)
		{
			return FromFlash(destroyKind, ItemKind.None, parent);
		}

		/// <summary>
		/// Example: destroyKind K with no spawn kind gives "FlashTask.K"; with spawn kind S it
		/// gives "FlashTask.K.S". IsFromFlash splits on the delimiter to recover them.
		/// </summary>
		public static DamageReason FromFlash(ItemKind destroyKind, ItemKind spawnKind, DamageReason parent = null)
		{
			string reason = (spawnKind == ItemKind.None)
				? $"{BonusFlashPrefix}{PartsDelimiter}{destroyKind}"
				: $"{BonusFlashPrefix}{PartsDelimiter}{destroyKind}{PartsDelimiter}{spawnKind}";
			return new DamageReason(reason, parent);
		}

		public static DamageReason FromDoubleFlash(DamageReason parent = null)
		{
			return new DamageReason(BonusFlashFlash, parent);
		}

		public static DamageReason FromBonusSwipe(IntVector2 direction, DamageReason parent = null)
		{
			return FromBonusSwipe(DirectionHelpers.ToDirection(direction), parent);
		}

		public static DamageReason FromBonusSwipe(Direction direction, DamageReason parent = null)
		{
			return new DamageReason(BonusSwipePrefix + direction.ToString(), parent);
		}

		public static DamageReason FromBonusComboRemoval(DamageReason parent = null)
		{
			return new DamageReason(BonusComboRemoval, parent);
		}

		public static DamageReason FromShovel(DamageReason parent = null)
		{
			return new DamageReason(PowerUpShovel, parent);
		}

		public static DamageReason FromCrossHammer(DamageReason parent = null)
		{
			return new DamageReason(PowerUpCrossHammer, parent);
		}

		public static DamageReason FromWalker(Direction direction, int walkerOrder, DamageReason parent = null)
		{
			// The id has three parts, for example "Walker.<direction>.2"; IsFromWalker needs
			// exactly three parts to parse it.
			string reason = $"{Walker}{PartsDelimiter}{direction}{PartsDelimiter}{walkerOrder}";
			return new DamageReason(reason, parent);
		}

		public static DamageReason FromLongBoardCleanUp(DamageReason parent = null)
		{
			return new DamageReason(LongBoardCleanUp, parent);
		}

		public static DamageReason FromCollapseCoverFold(DamageReason parent = null)
		{
			return new DamageReason(CollapseCoverFold, parent);
		}

		public static DamageReason FromPlague(DamageReason parent = null)
		{
			return new DamageReason(Plague, parent);
		}

		public static DamageReason FromSurpriseBox(DamageReason parent = null)
		{
			return new DamageReason(SurpriseBox, parent);
		}

		public static DamageReason FromWinCascadeFirework(DamageReason parent = null)
		{
			return new DamageReason(WinCascadeFirework, parent);
		}

		public static DamageReason FromMarbleDamager(DamageReason parent = null)
		{
			return new DamageReason(MarbleDamager, parent);
		}

		public static DamageReason FromMarbleDamagerBolt(ItemKind itemKind, DamageReason parent = null)
		{
			// The kind name follows the prefix directly. IsFromMarbleDamager uses equality, so
			// these ids do not count as plain MarbleDamager.
			return new DamageReason(MarbleDamagerBolt + itemKind.ToString(), parent);
		}

		public static DamageReason FromLinkedBrickBreak(DamageReason parent = null)
		{
			return new DamageReason(LinkedBrickBreak, parent);
		}

		public static DamageReason FromSyncLinkedBrickBreak(DamageReason parent = null)
		{
			return new DamageReason(SyncLinkedBrickBreak, parent);
		}

		public static DamageReason FromCheat(DamageReason parent = null)
		{
			return new DamageReason(Cheat, parent);
		}

		public static DamageReason FromReplaceItemKind(DamageReason parent = null)
		{
			return new DamageReason(ReplaceItemKind, parent);
		}

		public static bool IsFromTap(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, Tap, recursive);
		}

		public static bool IsFromMatch(DamageReason damage, bool recursive = false)
		{
			return IsFromMatch(damage, out var _, recursive);
		}

		public static bool IsFromMatch(DamageReason damage, out ItemKind itemKind, bool recursive = false)
		{
			// Tries a normal match first and then an auto match; if both fail, itemKind ends as
			// None.
			return IsFromMatchOnly(damage, out itemKind, recursive) ||
				IsFromAutoMatchOnly(damage, out itemKind, recursive);
		}

		public static bool IsFromAutoMatch(DamageReason damageReason, bool recursive = false)
		{
			return IsFromAutoMatch(damageReason, out var _, recursive);
		}

		public static bool IsFromAutoMatch(DamageReason damage, out ItemKind itemKind, bool recursive = false)
		{
			return IsFromAutoMatchOnly(damage, out itemKind, recursive);
		}

		public static bool IsFromSwipe(DamageReason damage, bool recursive = false)
		{
			// Prefix test only, so any suffix counts. "BonusSwipe..." ids do not start with
			// "Swipe", so bonus swipes are not counted here.
			return IsReasonStartsWith(damage, SwipePrefix, recursive, out _);
		}

		public static bool IsFromSwipe(DamageReason damage, out Direction direction, bool recursive = false)
		{
			direction = Direction.Undefined;
			// Because of the &&, the prefix must match and the rest of the id must also parse as a
			// Direction; otherwise the result is false.
			return IsReasonStartsWith(damage, SwipePrefix, recursive, out var found) && found.Substring(SwipePrefix.Length).TryParseEnum(out direction);
		}

		public static bool IsFromBonus(DamageReason damage, bool recursive = false)
		{
			// True for any of eight bonus ids. BonusSwipe and BonusComboRemoval are not part of
			// this group. Double flash is checked on its own because "Flash+Flash" does not start
			// with "FlashTask".
			return IsFromLine(damage, recursive) ||
				IsFromBomb(damage, recursive) ||
				IsFromKite(damage, recursive) ||
				IsFromFlash(damage, recursive) ||
				IsFromKiteTakeOff(damage, recursive) ||
				IsFromDoubleLine(damage, recursive) ||
				IsFromLineAndBomb(damage, recursive) ||
				IsFromDoubleFlash(damage, recursive);
		}

		public static bool IsFromPowerUp(DamageReason damage, bool recursive = false)
		{
			return IsFromShovel(damage, recursive) || IsFromCrossHammer(damage, recursive);
		}

		public static bool IsFromMechanic(DamageReason damage, bool recursive = false)
		{
			// Groups nine board-mechanic ids. LongBoardCleanUp, WinCascadeFirework, Cheat and
			// ReplaceItemKind are not part of this group.
			return IsFromBreakableTrash(damage, recursive) ||
				IsFromWalker(damage, recursive) ||
				IsCollapseCoverFold(damage, recursive) ||
				IsFromPlague(damage, recursive) ||
				IsFromSurpriseBox(damage, recursive) ||
				IsFromMarbleDamager(damage, recursive) ||
				IsFromMarbleDamagerBolt(damage, recursive) || 
				IsFromLinkedBrickBreak(damage, recursive) ||
				IsFromSyncLinkedBrickBreak(damage, recursive);
		}

		public static bool IsFromBreakableTrash(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BreakableTrash, recursive);
		}

		public static bool IsFromLine(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusLine, recursive);
		}

		public static bool IsFromDoubleLine(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusLineLine, recursive);
		}

		public static bool IsFromLineAndBomb(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusLineBomb, recursive);
		}

		public static bool IsFromKite(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusKite, recursive);
		}

		public static bool IsFromKiteTakeOff(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusKiteTakeOff, recursive);
		}

		public static bool IsFromBomb(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusBomb, recursive);
		}

		public static bool IsFromFlash(DamageReason damage, bool recursive = false)
		{
			// Accepts any "FlashTask" id, whether or not its kind parts can be parsed.
			return IsReasonStartsWith(damage, BonusFlashPrefix, recursive, out _);
		}

		public static bool IsFromFlash(DamageReason damage, out ItemKind destroyKind, bool recursive = false)
		{
			return IsFromFlash(damage, out destroyKind, out _, recursive);
		}
		
		public static bool IsFromFlash(DamageReason damage, out ItemKind destroyKind, out ItemKind spawnKind, bool recursive = false)
		{
			destroyKind = ItemKind.None;
			spawnKind = ItemKind.None;
			if (!IsReasonStartsWith(damage, BonusFlashPrefix, recursive, out var found)) {
				return false;
			}
			var parts = found.Split(PartsDelimiter);
			// Valid only with two or three parts and parseable kinds. For example, "FlashTask.K"
			// gives destroyKind K and spawnKind None, while a four-part id returns false.
			return (parts[0] == BonusFlashPrefix) && ((parts.Length == 2 && parts[1].TryParseEnum(out destroyKind)) || (parts.Length == 3 && parts[1].TryParseEnum(out destroyKind) && parts[2].TryParseEnum(out spawnKind)));
		}

		public static bool IsFromDoubleFlash(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusFlashFlash, recursive);
		}

		public static bool IsFromBonusSwipe(DamageReason damage, bool recursive = false)
		{
			return IsReasonStartsWith(damage, BonusSwipePrefix, recursive, out _);
		}

		public static bool IsFromBonusSwipe(DamageReason damage, out Direction direction, bool recursive = false)
		{
			direction = Direction.Undefined;
			return IsReasonStartsWith(damage, BonusSwipePrefix, recursive, out var found) && found.Substring(BonusSwipePrefix.Length).TryParseEnum(out direction);
		}

		public static bool IsFromBonusComboRemoval(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, BonusComboRemoval, recursive);
		}

		public static bool IsFromShovel(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, PowerUpShovel, recursive);
		}
		
		public static bool IsFromCrossHammer(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, PowerUpCrossHammer, recursive);
		}

		public static bool IsFromWalker(DamageReason damage, bool recursive = false)
		{
			// Prefix test only, so the direction and order parts are not validated here.
			return IsReasonStartsWith(damage, Walker, recursive, out _);
		}

		public static bool IsFromWalker(DamageReason damage, out Direction direction, out int walkerOrder, bool recursive = false)
		{
			direction = Direction.Undefined;
			walkerOrder = 0;
			if (!IsReasonStartsWith(damage, Walker, recursive, out var found)) {
				return false;
			}
			var parts = found.Split(PartsDelimiter);
			// Needs exactly three parts; the second is parsed with Enum.TryParse and the third as
			// an int. Example: "Walker.<direction>.2" yields walkerOrder 2.
			return (parts.Length == 3 && Enum.TryParse(parts[1], out direction) && int.TryParse(parts[2], out walkerOrder));
		}

		public static bool IsFromLongBoardCleanUp(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, LongBoardCleanUp, recursive);
		}

		public static bool IsCollapseCoverFold(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, CollapseCoverFold, recursive);
		}

		public static bool IsFromPlague(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, Plague, recursive);
		}

		public static bool IsFromSurpriseBox(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, SurpriseBox, recursive);
		}

		public static bool IsFromWinCascadeFirework(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, WinCascadeFirework, recursive);
		}

		public static bool IsFromMarbleDamager(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, MarbleDamager, recursive);
		}

		public static bool IsFromMarbleDamagerBolt(DamageReason damage, bool recursive = false)
		{
			return IsReasonStartsWith(damage, MarbleDamagerBolt, recursive, out _);
		}

		public static bool IsFromMarbleDamagerBolt(DamageReason damage, out ItemKind itemKind, bool recursive = false)
		{
			// ItemRandom2 is what the caller gets when no reason in the checked chain starts with
			// the bolt prefix.
			itemKind = ItemKind.ItemRandom2;
			if (IsReasonStartsWith(damage, MarbleDamagerBolt, recursive, out string found)) {
				// Everything after the prefix, up to the end of the id, is parsed as the item
				// kind.
				return found.Substring(MarbleDamagerBolt.Length, found.Length - MarbleDamagerBolt.Length).TryParseEnum(out itemKind);
			}
			return false;
		}

		public static bool IsFromLinkedBrickBreak(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, LinkedBrickBreak, recursive);
		}

		public static bool IsFromSyncLinkedBrickBreak(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, SyncLinkedBrickBreak, recursive);
		}

		public static bool IsFromCheat(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, Cheat, recursive);
		}

		public static bool IsFromReplaceItemKind(DamageReason damage, bool recursive = false)
		{
			return IsReasonEquals(damage, ReplaceItemKind, recursive);
		}

		/// <summary>
		/// Matches the shape of the IsFrom checks, so any of them can be passed around as a value.
		/// </summary>
		public delegate bool CheckSourceDelegate(DamageReason reason, bool recursive = false);

		public static bool Contains(DamageReason iterable, DamageReason target)
		{
			// Compares ids only, not instances, and always walks the whole chain; a null target
			// gives a null id and therefore false.
			return IsReasonEquals(iterable, target?.reasonId, recursive: true);
		}

		private static bool IsFromMatchOnly(DamageReason damage, out ItemKind itemKind, bool recursive = false)
		{
			itemKind = ItemKind.None;
			return IsReasonStartsWith(damage, Match, recursive, out string found) && found.Substring(Match.Length).TryParseEnum(out itemKind);
		}

		private static bool IsFromAutoMatchOnly(DamageReason damage, out ItemKind itemKind, bool recursive = false)
		{
			itemKind = ItemKind.None;
			return IsReasonStartsWith(damage, AutoMatch, recursive, out string found) && found.Substring(AutoMatch.Length).TryParseEnum(out itemKind);
		}

		/// <summary>
		/// Stops on a null reason, a null id or a null reasonId. When not recursive, the loop
		/// checks only the first reason before breaking out.
		/// </summary>
		private static bool IsReasonEquals(DamageReason damage, string id, bool recursive)
		{
			while (damage != null && damage.reasonId != null && id != null) {
				if (damage.reasonId.Equals(id)) {
					return true;
				}
				if (!recursive) {
					break;
				}
				damage = damage.Parent;
			}
			return false;
		}

		/// <summary>
		/// Works like IsReasonEquals but tests by prefix, and returns the full matched id so
		/// callers can parse its suffix; foundReason is null whenever the result is false.
		/// </summary>
		private static bool IsReasonStartsWith(DamageReason damage, string id, bool recursive, out string foundReason)
		{
			while (damage != null && damage.reasonId != null && id != null) {
				if (damage.reasonId.StartsWith(id)) {
					foundReason = damage.reasonId;
					return true;
				}
				if (!recursive) {
					break;
				}
				damage = damage.Parent;
			}
			foundReason = null;
			return false;
		}
	}
}
