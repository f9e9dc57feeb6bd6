/*
 * Defines the data of one quest, which Yuzu reads and writes and which the Tangerine editor shows
 * by id and localized name. Each stored value is a property with a setter marked for serializer
 * use, backed by a field with a default: a fresh GUID for the id, empty collections and a single
 * phase. The phase fields let several quest entries form one multi-phase quest; IsLastPhase and
 * IsNextPhaseOf check this. Nested classes hold per-character settings and the character and image
 * transforms stored for after each cutscene.
 */
using CyvaNex.Common.InGameCollectableCards;
using Lime;
using System;
using System.Collections.Generic;
using Yuzu;

namespace Robot.Layer3.Common.QuestSystem
{
	/// <summary>
	/// The editor labels each quest with the string that GetIdForTangerine returns, not with
	/// ToString.
	/// </summary>
	[TangerineToStringUsingMethod(nameof(GetIdForTangerine))]
	public class QuestType
	{
		[YuzuMember]
		public string Id {
			get { return id; }
			[Obsolete("Yuzu Only")]
			set { id = value; }
		}
		/// <summary>
		/// A new instance gets a random GUID string, so two quests created in code do not share an
		/// id. A deserialized id replaces it through the setter.
		/// </summary>
		private string id = Guid.NewGuid().ToString();

		[YuzuMember]
		public string Name {
			get { return name; }
			[Obsolete("Yuzu Only")]
			set { name = value; }
		}
		/// <summary>
		/// Defaults to an empty string rather than null, so a new quest's name is not null when
		/// GetIdForTangerine formats it.
		/// </summary>
		private string name = "";

		[YuzuMember]
		public int StarsCost {
			get { return starsCost; }
			[Obsolete("Yuzu Only")]
			set { starsCost = value; }
		}
		private int starsCost;

		[YuzuMember]
		public string IconPath {
			get { return iconPath; }
			[Obsolete("Yuzu Only")]
			set { iconPath = value; }
		}
		private string iconPath;

		[YuzuMember]
		public string CutscenePath {
			get { return cutscenePath; }
			[Obsolete("Yuzu Only")]
			set { cutscenePath = value; }
		}
		private string cutscenePath;

		/// <summary>
		/// Keyed by string and starts empty. Lookups need no null check unless the setter is given
		/// null.
		/// </summary>
		[YuzuMember]
		public Dictionary<string, CharacterTransform> CharacterIdToCharacterTransformAfterCutsceneMap {
			get { return characterIdToCharacterTransformAfterCutsceneMap; }
			[Obsolete("Yuzu Only")]
			set { characterIdToCharacterTransformAfterCutsceneMap = value; }
		}
		private Dictionary<string, CharacterTransform> characterIdToCharacterTransformAfterCutsceneMap = new Dictionary<string, CharacterTransform>();

		[YuzuMember]
		public ComputerGeneratedImageryTransform ComputerGeneratedImageryTransformAfterCutscene {
			get { return computerGeneratedImageryTransformAfterCutscene; }
			[Obsolete("Yuzu Only")]
			set { computerGeneratedImageryTransformAfterCutscene = value; }
		}
		/// <summary>
		/// This is a reference type with no initializer, so it is null until it is set; readers
		/// must handle the null case.
		/// </summary>
		private ComputerGeneratedImageryTransform computerGeneratedImageryTransformAfterCutscene;

		[YuzuMember]
		public string AppearanceCutscenePath {
			get { return appearanceCutscenePath; }
			[Obsolete("Yuzu Only")]
			set { appearanceCutscenePath = value; }
		}
		private string appearanceCutscenePath;

		/// <summary>
		/// Has the same shape as the cutscene map above but is kept separately for the appearance
		/// cutscene.
		/// </summary>
		[YuzuMember]
		public Dictionary<string, CharacterTransform> CharacterIdToCharacterTransformAfterAppearanceCutsceneMap {
			get { return characterIdToCharacterTransformAfterAppearanceCutsceneMap; }
			[Obsolete("Yuzu Only")]
			set { characterIdToCharacterTransformAfterAppearanceCutsceneMap = value; }
		}
		private Dictionary<string, CharacterTransform> characterIdToCharacterTransformAfterAppearanceCutsceneMap = new Dictionary<string, CharacterTransform>();

		[YuzuMember]
		public ComputerGeneratedImageryTransform ComputerGeneratedImageryTransformAppearanceAfterCutscene {
			get { return computerGeneratedImageryTransformAppearanceAfterCutscene; }
			[Obsolete("Yuzu Only")]
			set { computerGeneratedImageryTransformAppearanceAfterCutscene = value; }
		}
		/// <summary>
		/// Null until set, like the transform for after the main cutscene.
		/// </summary>
		private ComputerGeneratedImageryTransform computerGeneratedImageryTransformAppearanceAfterCutscene;

		[YuzuMember]
		public Dictionary<string, int> ItemsProgress {
			get { return itemsProgress; }
			[Obsolete("Yuzu Only")]
			set { itemsProgress = value; }
		}
		/// <summary>
		/// Maps a string key to an int and starts empty.
		/// </summary>
		private Dictionary<string, int> itemsProgress = new Dictionary<string, int>();

		[YuzuMember]
		public Dictionary<string, Character> Characters {
			get { return characters; }
			[Obsolete("Yuzu Only")]
			set { characters = value; }
		}
		private Dictionary<string, Character> characters = new Dictionary<string, Character>();

		[YuzuMember]
		public List<string> AvailableRoomIds {
			get { return availableRoomIds; }
			[Obsolete("Yuzu Only")]
			set { availableRoomIds = value; }
		}
		private List<string> availableRoomIds = new List<string>();

		/// <summary>
		/// These quest-wide lists start empty; each Character also holds its own lists of the same
		/// kind.
		/// </summary>
		[YuzuMember]
		public List<string> SharedDisabledNavigationPointIds {
			get { return sharedDisabledNavigationPointIds; }
			[Obsolete("Yuzu Only")]
			set { sharedDisabledNavigationPointIds = value; }
		}
		private List<string> sharedDisabledNavigationPointIds = new List<string>();

		[YuzuMember]
		public List<string> SharedDisabledNavigationPointGroupIds {
			get { return sharedDisabledNavigationPointGroupIds; }
			[Obsolete("Yuzu Only")]
			set { sharedDisabledNavigationPointGroupIds = value; }
		}
		private List<string> sharedDisabledNavigationPointGroupIds = new List<string>();

		/// <summary>
		/// Holds ids as strings. Nothing here checks that they exist or are unique, so a repeated
		/// id stays in the list twice.
		/// </summary>
		[YuzuMember]
		public List<string> NextQuestIds {
			get { return nextQuestIds; }
			[Obsolete("Yuzu Only")]
			set { nextQuestIds = value; }
		}
		private List<string> nextQuestIds = new List<string>();

		[YuzuMember]
		public List<string> RequiredFinishedQuestIds {
			get { return requiredFinishedQuestIds; }
			[Obsolete("Yuzu Only")]
			set { requiredFinishedQuestIds = value; }
		}
		private List<string> requiredFinishedQuestIds = new List<string>();

		/// <summary>
		/// Zero-based index of this entry within its quest's phases. With the defaults 0 and 1, the
		/// quest is both its first and its last phase.
		/// </summary>
		[YuzuMember]
		public int CurrentPhaseIndex {
			get { return currentPhaseIndex; }
			[Obsolete("Yuzu Only")]
			set { currentPhaseIndex = value; }
		}
		private int currentPhaseIndex = 0;

		[YuzuMember]
		public int PhasesCount {
			get { return phasesCount; }
			[Obsolete("Yuzu Only")]
			set { phasesCount = value; }
		}
		/// <summary>
		/// Starts at 1. IsNextPhaseOf requires a count above 1, so single-phase entries never
		/// chain.
		/// </summary>
		private int phasesCount = 1;

		[YuzuMember]
		public bool IsUnbeatable {
			get { return isUnbeatable; }
			[Obsolete("Yuzu Only")]
			set { isUnbeatable = value; }
		}
		private bool isUnbeatable;

		[YuzuMember]
		public List<QuestDayThingType> AddThingTypes {
			get { return addThingTypes; }
			[Obsolete("Yuzu Only")]
			set { addThingTypes = value; }
		}
		/// <summary>
		/// Lists of types to add sit beside lists of ids to remove, for both things and memories;
		/// all of them start empty.
		/// </summary>
		private List<QuestDayThingType> addThingTypes = new List<QuestDayThingType>();

		[YuzuMember]
		public List<string> RemoveThingIds {
			get { return removeThingIds; }
			[Obsolete("Yuzu Only")]
			set { removeThingIds = value; }
		}
		private List<string> removeThingIds = new List<string>();

		[YuzuMember]
		public List<InGameCollectableCardType> AddMemoryTypes {
			get { return addMemoryTypes; }
			[Obsolete("Yuzu Only")]
			set { addMemoryTypes = value; }
		}
		private List<InGameCollectableCardType> addMemoryTypes = new List<InGameCollectableCardType>();

		[YuzuMember]
		public List<string> RemoveMemoryIds {
			get { return removeMemoryIds; }
			[Obsolete("Yuzu Only")]
			set { removeMemoryIds = value; }
		}
		private List<string> removeMemoryIds = new List<string>();

		[YuzuMember]
		public string WorldPath {
			get { return worldPath; }
			[Obsolete("Yuzu Only")]
			set { worldPath = value; }
		}
		/// <summary>
		/// Null by default, like Description and EmotionMarkerId, so readers must handle a missing
		/// value.
		/// </summary>
		private string worldPath;

		[YuzuMember]
		public string Description {
			get { return description; }
			[Obsolete("Yuzu Only")]
			set { description = value; }
		}
		private string description;

		[YuzuMember]
		public string EmotionMarkerId {
			get { return emotionMarkerId; }
			[Obsolete("Yuzu Only")]
			set { emotionMarkerId = value; }
		}
		private string emotionMarkerId;

		/// <summary>
		/// True when the index is the last one for PhasesCount. For example, PhasesCount 3 gives
		/// true only at index 2. Nothing keeps the index in range, and any index outside 0 to
		/// PhasesCount - 1 gives false.
		/// </summary>
		public bool IsLastPhase => CurrentPhaseIndex == PhasesCount - 1;

		/// <summary>
		/// Worked example: when both entries have PhasesCount 3, an entry at index 1 is the next
		/// phase of one at index 0. No entry is the next phase of one at index 2, because that
		/// entry is last. Entries with different counts, or with a count of 1, never match. A null
		/// questType throws NullReferenceException.
		/// </summary>
		public bool IsNextPhaseOf(QuestType questType) =>
			!questType.IsLastPhase &&
			PhasesCount>1 &&
			PhasesCount == questType.PhasesCount &&
			CurrentPhaseIndex == questType.CurrentPhaseIndex + 1;

		[Obsolete("Tangerine Only")]
		public static string GetIdForTangerine(QuestType source) => $"{source.Id} {source.Name.Localize()}";

		/// <summary>
		/// Per-character settings of a quest, stored in Characters under a string key.
		/// </summary>
		public class Character
		{
			[YuzuMember]
			public bool IsNailed {
				get { return isNailed; }
				[Obsolete("Yuzu Only")]
				set { isNailed = value; }
			}
			private bool isNailed = false;

			[YuzuMember]
			public string ParallelAnimationId {
				get { return parallelAnimationId; }
				[Obsolete("Yuzu Only")]
				set { parallelAnimationId = value; }
			}
			private string parallelAnimationId;

			/// <summary>
			/// Per-character counterparts of the quest's shared lists of disabled navigation point
			/// and group ids; both start empty.
			/// </summary>
			[YuzuMember]
			public List<string> DisabledNavigationPointIds {
				get { return disabledNavigationPointIds; }
				[Obsolete("Yuzu Only")]
				set { disabledNavigationPointIds = value; }
			}
			private List<string> disabledNavigationPointIds = new List<string>();

			[YuzuMember]
			public List<string> DisabledNavigationPointGroupIds {
				get { return disabledNavigationPointGroupIds; }
				[Obsolete("Yuzu Only")]
				set { disabledNavigationPointGroupIds = value; }
			}
			private List<string> disabledNavigationPointGroupIds = new List<string>();
		}

		/// <summary>
		/// A pair of position and rotation. The empty constructor leaves both at zero.
		/// </summary>
		public class CharacterTransform
		{
			public CharacterTransform() { }

			/// <summary>
			/// Assigns through the properties, so any logic added to the setters also runs here.
			/// </summary>
			public CharacterTransform(Vector2 position, float rotation)
			{
				Position = position;
				Rotation = rotation;
			}

			[YuzuMember]
			public Vector2 Position {
				get { return position; }
				[Obsolete("Yuzu Only")]
				set { position = value; }
			}
			private Vector2 position;

			[YuzuMember]
			public float Rotation {
				get { return rotation; }
				[Obsolete("Yuzu Only")]
				set { rotation = value; }
			}
			private float rotation;
		}

		/// <summary>
		/// Holds zoom, position, size and pivot; all four are zero after the empty constructor.
		/// </summary>
		public class ComputerGeneratedImageryTransform
		{
			public ComputerGeneratedImageryTransform() { }

			/// <summary>
			/// Takes zoom first but assigns it last, so callers must pass the arguments in the
			/// order zoom, position, size, pivot.
			/// </summary>
			public ComputerGeneratedImageryTransform(float zoom, Vector2 position, Vector2 size, Vector2 pivot)
			{
				Position = position;
				Size = size;
				Pivot = pivot;
				Zoom = zoom;
			}

			[YuzuMember]
			public Vector2 Position {
				get { return position; }
				[Obsolete("Yuzu Only")]
				set { position = value; }
			}
			private Vector2 position;

			[YuzuMember]
			public float Zoom {
				get { return zoom; }
				[Obsolete("Yuzu Only")]
				set { zoom = value; }
			}
			private float zoom;

			[YuzuMember]
			public Vector2 Size {
				get { return size; }
				[Obsolete("Yuzu Only")]
				set { size = value; }
			}
			private Vector2 size;

			[YuzuMember]
			public Vector2 Pivot {
				get { return pivot; }
				[Obsolete("Yuzu Only")]
				set { pivot = value; }
			}
			private Vector2 pivot;
		}
	}
}
