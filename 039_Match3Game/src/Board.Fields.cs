/*
 * Declares the board's fields: scene nodes and prototypes, textures and per-kind tables, mechanic
 * collections keyed by cell, render chains ordered by resolved layer, and flags for transitions,
 * longboard preview and debug views. Cell-keyed dictionaries use IntVector2 positions. Several of
 * them hold lists, so one cell can carry many underlays, dying mechanics, decorators or
 * intercellulars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components;
using Match3.Game.Common.Extra.SpawnEntries;
using Match3.Game.Mechanics;

namespace Match3.Game
{
	/// <summary>
	/// The board's state: the scene it is drawn from, its textures and the mechanics placed on it.
	/// </summary>
	public partial class Board
	{
		protected const string BoardScenePath = "Shell/Board/Board";
		/// <summary>
		/// Marble kinds are 1 to 16 and index the marble tables directly.
		/// </summary>
		protected const int NumMarbles = (int)ItemKind.ItemMarble16 + 1;
		private const float transitionTime = 0.5f;

		/// <summary>
		/// BoardAnimsFrame, widgets, overlays and IsNeedCalculatedMesh are protected internal, so
		/// any code in the same assembly can reach them, not only subclasses.
		/// </summary>
		protected internal Frame BoardAnimsFrame;
		protected Frame frame;
		protected Widget parent;
		protected Widget anims;
		protected internal LayeredContainer widgets;
		protected internal Widget overlays;
		protected Widget scoreContainer;
		protected Widget teleportsContainer;
		protected Widget mechanicsContainer;
		protected Node dropCapsuleTemplate;
		protected Node addScoreProto;
		protected Node addScoreComboProto;
		protected Node[] addScoreProtosNew;
		protected Frame hiddenObjectFrame;
		protected bool isHiddenObjectFrameMissed;

		/// <summary>
		/// This table is two-dimensional, unlike most texture tables here, so each entry is found
		/// by two indices.
		/// </summary>
		protected ITexture[,] marbleTextures;
		protected ITexture[] mysteryBagTextures;
		protected Matrix32[] montpensierTransforms;
		protected ITexture montpensierTexture;
		protected ITexture cornerstoneTexture;
		protected ITexture timeBonusTexture;
		protected ITexture chainTexture;
		protected ITexture lockTexture;
		protected ITexture keyTexture;
		protected ITexture hiddenPartsTexture;
		protected ITexture horizontalBonusTextures;
		protected ITexture verticalBonusTextures;
		protected ITexture crackTexture;
		protected ITexture circleTexture;
		protected ITexture deepDesertTexture;
		protected ITexture iceBombIcoTexture;
		protected ITexture waffleCorners;
		protected ITexture[,] waffleTiles;
		protected ITexture[,] waffleTiers;
		protected ITexture[] boardFrameTextures;
		protected ITexture[] boardHighlightFrameTextures;
		protected ITexture[] butterFrameTextures;
		protected ITexture[] highlightTextures;
		protected ITexture[] horizontalWallsTextures;
		protected ITexture[] verticalWallsTextures;
		protected Vector2[] horizontalWallsTextureSizes;
		protected Vector2[] verticalWallsTextureSizes;
		/// <summary>
		/// A two-dimensional array of texture arrays, so each [i, j] slot holds its own array.
		/// </summary>
		protected ITexture[,][] galantineTextures;
		protected ITexture[] galantineFrameTextures;
		protected string[][] galantineBlowsPath;
		protected Vector2[,] galantineVertexOffsets;
		protected Color4[] palette;
		/// <summary>
		/// These are public fields, so code outside the board can read and assign them.
		/// </summary>
		public ITexture FlashBombBaseTexture;
		public ITexture FlashBombCoreTexture;

		protected BoardProcessor boardProcessor;
		protected MechanicsLinker mechanicsLinker;
		private DesertRenderer desertRenderer;
		private MarbleWidgetPool marbleWidgetPool;
		private readonly RenderQueue mechanicRenderQueue = new RenderQueue();
		/// <summary>
		/// The sorted dictionary keeps keys in order, so enumeration visits the layers by ascending
		/// resolved index.
		/// </summary>
		private readonly SortedDictionary<int, BoardLayer> boardLayersOrderedByResolved = new SortedDictionary<int, BoardLayer>();
		/// <summary>
		/// One chain per resolved layer index, made on first use.
		/// </summary>
		private readonly LayeredRenderChain[] renderChains = new LayeredRenderChain[Enum.GetValues<BoardLayer>().Max(BoardLayerResolver.Resolve) + 1];
		protected ConfluentMeshGroup<Waffle> ConfluentMeshesForWaffles;

		protected Dictionary<IntVector2, Widget> animatedButter;
		/// <summary>
		/// Groups cell positions under an integer key. The HashSet ignores a cell added twice to
		/// the same group.
		/// </summary>
		private readonly Dictionary<int, HashSet<IntVector2>> areas = new Dictionary<int, HashSet<IntVector2>>();
		/// <summary>
		/// Attached widgets are held by weak reference, so a widget dropped elsewhere can still be
		/// collected. Each entry keeps the minimum and maximum cell it spans.
		/// </summary>
		private List<(WeakReference<Widget> WeakReference, IntVector2 MinPos, IntVector2 MaxPos)> attachedWidgets;
		private readonly Dictionary<IntVector2, Widget> debugCells = new Dictionary<IntVector2, Widget>();
		/// <summary>
		/// Holds at most one mechanic per cell, unlike the list-valued maps below.
		/// </summary>
		private readonly Dictionary<IntVector2, IMechanic> mechanics = new Dictionary<IntVector2, IMechanic>();
		/// <summary>
		/// Underlays, dying mechanics and decorators are kept in lists, so several of them can
		/// share one cell.
		/// </summary>
		private readonly Dictionary<IntVector2, List<IMechanic>> underlays = new Dictionary<IntVector2, List<IMechanic>>();
		private readonly Dictionary<IntVector2, List<IMechanic>> dyingMechanics = new Dictionary<IntVector2, List<IMechanic>>();
		private readonly Dictionary<IntVector2, List<IMechanic>> decoratorsByPosition = new Dictionary<IntVector2, List<IMechanic>>();
		private readonly Dictionary<IMechanic, DecoratorDescription> decoratorDescriptions = new Dictionary<IMechanic, DecoratorDescription>();
		/// <summary>
		/// Intercellulars are listed per cell, and intercellularDescriptions maps each one back to
		/// its description.
		/// </summary>
		private readonly Dictionary<IntVector2, List<IIntercellular>> intercellulars = new Dictionary<IntVector2, List<IIntercellular>>();
		private readonly Dictionary<IIntercellular, IntercellularDescription> intercellularDescriptions = new Dictionary<IIntercellular, IntercellularDescription>();
		private readonly List<IntercellularDescription> pendingIntercellulars = new List<IntercellularDescription>();
		private readonly Dictionary<GoalType, int> stashedGoalsCount = new Dictionary<GoalType, int>();
		protected readonly Dictionary<int, SpawnerGroup> spawnerGroups = new Dictionary<int, SpawnerGroup>();
		protected Cell[] cellsFromTopToBottom;
		protected int[,] cellVariations;

		protected BoardLayer currentRenderingLayer;
		protected Color4 globalColor = Color4.White;
		protected float time;
		protected float fieldTransitionProgress;
		protected bool isTransitionLocked;
		protected bool isLongboardPreview;
		protected Tuple<int, int> visibleLongboardRange;
		protected bool isDebugCellsVisible;
		protected bool refreshDesert;
		protected bool playIceCubeBreakSound;
		protected bool playIceCubeAppearAnimations;
		protected bool allowStonesSpawnEverywhere;
		protected bool suppressCapsuleTemplpate;
		protected internal bool IsNeedCalculatedMesh;

		/// <summary>
		/// An event field is null until a handler is added, so raising it needs a null check.
		/// </summary>
		public event Action LongboardPreviewChanged;
	}
}
