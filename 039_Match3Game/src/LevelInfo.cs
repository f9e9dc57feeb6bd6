using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Match3.Game
{
	/// <summary>
	/// One level: its board text, limits and goals. A level is read as "name = value" lines; a
	/// "board =" line is followed by the board's own text up to the first empty line.
	/// </summary>
	public class LevelInfo
	{
		public string board;
		public string items = string.Empty;
		public int turnLimit;
		public int timeLimit;
		public int scoreGoal;
		public int scoreMultiplier = 1;
		public int resource1Goal;
		public int resource2Goal;
		public int resource3Goal;
		public int stones;
		public int stoneInterval;
		public int stonesBoardLimit;
		public int blockerBombs;
		public int blockerBombInterval;
		public int blockerBombCapacity;
		public int trashPeriod;
		public int mysteryBagPeriod;
		public MysteryBagSpawnSet mysteryBagSpawns;
		public int tornados;
		public bool noMusic;
		public int difficulty;
		public int directorStrategy;
		public int helperOffset;
		public FillControl fillControl;
		public bool isLongboardPreviewSkipped;
		public int hold1stLongboardAreaForMoves;

		public bool IsKbLevel { get; set; }
		public bool IsHard { get; set; }
		public string Cornerstone { get; set; }
		public int MarbleKindGoal { get; set; }
		public int MarbleKindGoal2 { get; set; }
		public int MarbleCountGoal { get; set; }
		public int MarbleCountGoal2 { get; set; }
		public int AnyBonusGoal { get; set; }
		public int BombBonusGoal { get; set; }
		public int KiteBonusGoal { get; set; }
		public int LightningBonusGoal { get; set; }
		public int LineBonusGoal { get; set; }
		public int WaffleGoal { get; set; }
		public int IceGoal { get; set; }
		public int TrashGoal { get; set; }
		public int TrashInnateLevelOneGoal { get; set; }
		public int TrashInnateLevelTwoGoal { get; set; }
		public int TrashPackGoal { get; set; }
		public int HardTrashGoal { get; set; }
		public int MovingHardTrashGoal { get; set; }
		public int GravityCapGoal { get; set; }
		public int ObstacleGoal { get; set; }
		public int PadPackGoal { get; set; }
		public int CoverFoldGoal { get; set; }
		public int MarbleDamagerGoal { get; set; }
		public int InfinitySlicesGoal { get; set; }
		public bool DesertGoal { get; set; }
		public bool PlagueGoal { get; set; }

		public virtual Guid StatisticsKey { get; set; }

		public bool IsBranchLevel { get; set; }

		/// <summary>
		/// The level file this level was read from.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Identifies the level's content, so a cached board is reused only for the same level.
		/// </summary>
		public string Hash { get; private set; }

		/// <summary>
		/// Marble kinds the level spawns, leaving out the last item, which is the resource one.
		/// </summary>
		public int NumNonResourceMarbles => Math.Max(items.Length - 1, 1);

		public LevelInfo() : this(Guid.NewGuid())
		{
		}

		public LevelInfo(Guid statisticsKey)
		{
			StatisticsKey = statisticsKey;
		}

		/// <summary>
		/// Goal marble kinds are saved by their marble number, which is also their ItemKind value.
		/// </summary>
		public static ItemKind TransformSavedItemKind(int savedKind) => (ItemKind)savedKind;

		public void LoadLevel(TextReader reader)
		{
			string line;
			while ((line = reader.ReadLine()) != null && line.Trim().Length > 0) {
				var separator = line.IndexOf('=');
				if (separator < 0) {
					throw new Lime.Exception("Invalid level line: [{0}]", line);
				}
				var name = line.Substring(0, separator).Trim();
				var value = line.Substring(separator + 1).Trim();
				if (name == nameof(board)) {
					var text = new StringBuilder();
					while ((line = reader.ReadLine()) != null && line.Length > 0) {
						text.Append(line).Append('\n');
					}
					board = text.ToString();
					break;
				}
				SetValue(name, value);
			}
		}

		/// <summary>
		/// Writes the values that differ from a new level, then the board, in the form LoadLevel
		/// reads, ending with an empty line.
		/// </summary>
		public void SaveLevel(TextWriter writer)
		{
			OnSave();
			var defaults = new LevelInfo();
			foreach (var member in typeof(LevelInfo).GetMembers(BindingFlags.Public | BindingFlags.Instance)) {
				var field = member as FieldInfo;
				var property = member as PropertyInfo;
				var type = field?.FieldType ?? property?.PropertyType;
				if (type == null || member.Name == nameof(board) || member.Name == nameof(FileName) || (property != null && property.SetMethod?.IsPublic != true) ||
					!(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid))) {
					continue;
				}
				var value = field != null ? field.GetValue(this) : property.GetValue(this);
				if (value != null && !value.Equals(field != null ? field.GetValue(defaults) : property.GetValue(defaults))) {
					writer.WriteLine($"{member.Name} = {Convert.ToString(value, CultureInfo.InvariantCulture)}");
				}
			}
			if (board != null) {
				writer.WriteLine($"{nameof(board)} =");
				foreach (var line in board.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
					writer.WriteLine(line);
				}
			}
			writer.WriteLine();
		}

		/// <summary>
		/// Called before the level is written; subclasses save their own data here.
		/// </summary>
		public virtual void OnSave()
		{
		}

		/// <summary>
		/// Marble kinds the level spawns, read from its items: digits 1 to 9 and 'à', 'á', 'â' for
		/// marbles 9 to 11, as the board reads them.
		/// </summary>
		public List<ItemKind> GetAllowedItems()
		{
			return items.Select(c => c switch {
				'à' => ItemKind.ItemMarble9,
				'á' => ItemKind.ItemMarble10,
				'â' => ItemKind.ItemMarble11,
				_ when c >= '0' && c <= '9' => ItemKind.ItemMarble1 + (Math.Clamp(c - '0', 1, 11) - 1),
				_ => throw new Lime.Exception($"Can't convert char \"{c}\" to ItemKind."),
			}).ToList();
		}

		/// <summary>
		/// What limits the level: turns, time or both.
		/// </summary>
		public (bool Turns, bool Time) GetLevelType() => (turnLimit > 0, timeLimit > 0);

		public void OnLoad()
		{
			using var sha = SHA1.Create();
			var fields = string.Join(";", GetType().GetFields().Select(f => $"{f.Name}={f.GetValue(this)}"));
			Hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(fields + board)));
		}

		private void SetValue(string name, string value)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			var field = GetType().GetField(name, flags);
			var property = field == null ? GetType().GetProperty(name, flags) : null;
			var type = field?.FieldType ?? property?.PropertyType ?? throw new Lime.Exception("Unknown level value: {0}", name);
			var parsed = type.IsEnum ? Enum.Parse(type, value) : type == typeof(Guid) ? Guid.Parse(value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (field != null) {
				field.SetValue(this, parsed);
			} else {
				property.SetValue(this, parsed);
			}
		}
	}
}
