/*
 * Builds the visual side of a match-3 board: it loads a board scene from data, pulls textures and
 * widgets out of it, and prepares the render containers that the rest of the partial Board class
 * draws into. The constructor runs strictly top to bottom. The scene frame is loaded first,
 * because nearly every later step reads nodes from it or from `anims`, the board's own clone of
 * its "BoardScene" node. Texture tables are filled with fallbacks so most slots are never null.
 * Board-specific extra setup is left to `CtorPartial`, which runs last, after every field here is
 * assigned.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;
using Match3.Game.Common;
using Yuzu.Json;
using Cyvinix.Core1.Common.Utils;
using Match3.Game.Common.Components.Mechanics;
using System;

namespace Match3.Game
{
	public partial class Board : LogicBoard, IContextSeeker, ILinkerResolver, ILayeredRenderer, ISpawnResolver
	{
		/// <summary>
		/// Passes the version to LogicBoard, so base state such as Width and Height is already set
		/// by the time this body reads it to size `anims`.
		/// </summary>
		public Board(int version) : base(version)
		{
			// Loads the scene frame synchronously and stores it in BoardAnimsFrame. Every lookup
			// by node id below reads from this frame or from clones of its nodes.
			BoardAnimsFrame = Cyvinix.Core1.Common.Assets.AssetsManager.Instance
				.GetSimpleSync<Frame>(
					Match3GlobalEnvironment.Instance.GetPathToDataResource(BoardScenePath)).Value;

			// In bot testing mode the spline gears, particle emitters and audio nodes are stripped
			// from the loaded frame before anything is cloned from it, so `anims` and every marble
			// widget built below are created without them.
			if (Match3GlobalEnvironment.Instance.IsBotTestingMode) {
				// ToList makes a copy of the matches first, so unlinking nodes does not change the
				// Descendants sequence while it is being walked.
				BoardAnimsFrame.Descendants.OfType<SplineGear>().ToList().ForEach(w => w.UnlinkAndDispose());
				BoardAnimsFrame.Descendants.OfType<ParticleEmitter>().ToList().ForEach(w => w.UnlinkAndDispose());
				BoardAnimsFrame.Descendants.OfType<Audio>().ToList().ForEach(w => w.UnlinkAndDispose());
			}

			// The processor gets a reference to this board while the constructor is still running,
			// so any field it reads during its own construction must already be set above this
			// line.
			boardProcessor = new BoardProcessor(this);

			dropCapsuleTemplate = BoardAnimsFrame["CornerStone"];

			// Holds four texture variants per marble index. Rows 0 to 3 come from the images named
			// "Marble", "MarbleNoShadow", "MarbleShadow" and "Shadow" in the mechanic's visual.
			marbleTextures = new ITexture[4, NumMarbles];

			var marbleTemplateAux = BoardAnimsFrame["MarbleUniversalTemplate"];
			// The template is detached from the frame but kept in the local variable. Only the
			// clones made from it in the loop are attached to the board frame.
			marbleTemplateAux.Unlink();
			for (int i = 0; i < NumMarbles; i++) {
				var marbleId = GetMarbleAnimationWidgetId(i);
				string skinnedMarbleId = string.Empty;
				ITexture mb = null, noShadow = null, marbleShadow = null, shadow = null;
				// Textures and a skin id are only read when the mechanic type is available and
				// provides a visual. Otherwise all four variants stay null here and get replaced
				// by empty textures below.
				if (MechanicTypesManager.Instance.TryGetAvailableMechanicTypeById(marbleId, out var mechanicType)
					&& mechanicType.TryGetVisualAndParts(out var visual, out _)) {
					if (visual.TryFind<Lime.Image>("Marble", out var marbleImage)) {
						mb = marbleImage.Texture;
					}
					if (visual.TryFind<Lime.Image>("MarbleNoShadow", out var noShadowImage)) {
						noShadow = noShadowImage.Texture;
					}
					if (visual.TryFind<Lime.Image>("MarbleShadow", out var marbleShadowImage)) {
						marbleShadow = marbleShadowImage.Texture;
					}
					if (visual.TryFind<Lime.Image>("Shadow", out var shadowImage)) {
						shadow = shadowImage.Texture;
					}
					// When a skin id exists, the widget looked up later is the one whose id is the
					// marble id with the skin id appended.
					var skinId = mechanicType.GetSkinId();
					if (!string.IsNullOrEmpty(skinId)) {
						skinnedMarbleId = marbleId + skinId;
					}
				}

				// Missing variants are replaced with empty SerializableTexture instances, so no
				// slot of marbleTextures is left null after the loop.
				if (mb == null) {
					mb = new SerializableTexture();
				}
				marbleTextures[0, i] = mb;
				marbleTextures[1, i] = noShadow ?? new SerializableTexture();
				marbleTextures[2, i] = marbleShadow ?? new SerializableTexture();
				marbleTextures[3, i] = shadow ?? new SerializableTexture();

				// Picks the marble widget in this order: a skinned widget, then an existing plain
				// widget, then a fresh clone of the template. When the skinned one wins, the plain
				// one is disposed, and the skinned one is renamed at the next step so later
				// lookups by the plain marble id find it.
				var skinMarble = BoardAnimsFrame.Nodes.FirstOrDefault(node => node.Id == skinnedMarbleId)?.AsWidget;
				var marbleWidget = BoardAnimsFrame.Nodes.FirstOrDefault(node => node.Id == marbleId)?.AsWidget;
				if (skinMarble != null) {
					marbleWidget?.UnlinkAndDispose();
					marbleWidget = skinMarble;
				} else if (marbleWidget == null) {
					marbleWidget = marbleTemplateAux.Clone<Frame>();
					marbleWidget.AddToNode(BoardAnimsFrame);
				}

				// Renaming makes the chosen widget answer to the plain marble id whichever of the
				// three sources it came from.
				marbleWidget.Id = marbleId;
				marbleWidget.TryRunAnimation(marbleId, "Particles");

				// The main texture goes into both the top-level "Marble" image and the one inside
				// "MarbleGroup", so both show the same texture.
				marbleWidget.Image("Marble").Texture = mb;
				marbleWidget["MarbleGroup"].Image("Marble").Texture = mb;
			}

			// Replaces the "Shadow" variant of marble index 3, whatever the loop put there, with a
			// texture loaded by path.
			marbleTextures[3, 3] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Shadow"));

			// Only indices 3 through 10 receive textures. Every other slot stays null, and the
			// array length is NumMarbles.
			mysteryBagTextures = new ITexture[NumMarbles];
			mysteryBagTextures[3] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag10"));
			mysteryBagTextures[4] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag11"));
			mysteryBagTextures[5] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag12"));
			mysteryBagTextures[6] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag13"));
			mysteryBagTextures[7] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag14"));
			mysteryBagTextures[8] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag15"));
			mysteryBagTextures[9] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag16"));
			mysteryBagTextures[10] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/MBag17"));

			// This path is used as given, without GetPathToDataResource, unlike the textures
			// around it.
			cornerstoneTexture = new SerializableTexture("Group_Match3/Assets_Icons/Sprites/IconDrop");
			montpensierTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Montpensier"));
			timeBonusTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/timeBonus"));

			// A single-element array, so index 0 is the only valid highlight texture.
			highlightTextures = new[]{
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Add")),
			};

			chainTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Chain03"));
			lockTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Lock"));
			keyTexture = new SerializableTexture(Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/Key"));

			// Indexed as [tile index, variant]. Column 0 is filled for all 16 indices; column 1 is
			// filled only for 1, 2, 3, 4, 5, 6 and 7.
			waffleTiles = new ITexture[16, 2];
			waffleTiles[6, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/001"));
			waffleTiles[3, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/002"));
			waffleTiles[7, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/003"));
			waffleTiles[9, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/004"));
			waffleTiles[11, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/005"));
			waffleTiles[12, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/006"));
			waffleTiles[14, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/007"));
			waffleTiles[13, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/008"));
			waffleTiles[15, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/009"));
			waffleTiles[6, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/010"));
			waffleTiles[3, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/011"));
			waffleTiles[7, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/012"));
			waffleTiles[2, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/013"));
			waffleTiles[2, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/014"));
			waffleTiles[4, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/015"));
			waffleTiles[4, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/016"));
			waffleTiles[1, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/017"));
			waffleTiles[1, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/018"));
			waffleTiles[8, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/019"));
			waffleTiles[10, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/020"));
			waffleTiles[0, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/021"));
			waffleTiles[5, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/022"));
			waffleTiles[5, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/023"));

			// Fills each missing variant with its primary texture, so no waffleTiles entry is null
			// after this loop. For example, index 9 has no second variant, so [9, 1] becomes the
			// same object as [9, 0].
			for (int i = 0; i < 16; i++) {
				if (waffleTiles[i, 1] == null) {
					waffleTiles[i, 1] = waffleTiles[i, 0];
				}
			}

			waffleCorners = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Corners"));

			//level, tier
			waffleTiers = new ITexture[4, 4];
			// Only entries where the tier is no greater than the level are loaded. For example,
			// level 2 gets tiers 0 to 2, while [0, 1] and [1, 2] stay null.
			waffleTiers[0, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier0"));
			waffleTiers[1, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier1"));
			waffleTiers[1, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier1-1"));
			waffleTiers[2, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2"));
			waffleTiers[2, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2-1"));
			waffleTiers[2, 2] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2-2"));
			waffleTiers[3, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3"));
			waffleTiers[3, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-1"));
			waffleTiers[3, 2] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-2"));
			waffleTiers[3, 3] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-3"));

			waffleTiers[0, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier0"));
			waffleTiers[1, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier1"));
			waffleTiers[1, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier1-1"));
			waffleTiers[2, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2"));
			waffleTiers[2, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2-1"));
			waffleTiers[2, 2] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier2-2"));
			waffleTiers[3, 0] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3"));
			waffleTiers[3, 1] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-1"));
			waffleTiers[3, 2] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-2"));
			waffleTiers[3, 3] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BakingMold/Tier3-3"));

			// The array index equals the binary number spelled by the four-digit file name. For
			// example, index 5 loads "0101" and index 12 loads "1100". Slot 0 is an empty texture
			// rather than a loaded file.
			boardFrameTextures = new[]{
				// 0
				new SerializableTexture(),
				// 1
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0001")),
				// 2
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0010")),
				// 3
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0011")),
				// 4
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0100")),
				// 5
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0101")),
				// 6
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0110")),
				// 7
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/0111")),
				// 8
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1000")),
				// 9
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1001")),
				// 10
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1010")),
				// 11
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1011")),
				// 12
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1100")),
				// 13
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1101")),
				// 14
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1110")),
				// 15
				new SerializableTexture(Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameBoard/1111"))
			};

			// Uses the same index scheme as boardFrameTextures, but loads from the tutorial
			// highlight folder. Slot 0 is again empty.
			boardHighlightFrameTextures = new[]{
				// 0
				new SerializableTexture(),
				// 1
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0001")),
				// 2
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0010")),
				// 3
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0011")),
				// 4
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0100")),
				// 5
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0101")),
				// 6
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0110")),
				// 7
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/0111")),
				// 8
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1000")),
				// 9
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1001")),
				// 10
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1010")),
				// 11
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1011")),
				// 12
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1100")),
				// 13
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1101")),
				// 14
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1110")),
				// 15
				new SerializableTexture(Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/TutorialHighlight/1111"))
			};

			// Computes one transform per marble index once here, so CalcMontpensierTransform is
			// not called again for the same index after construction.
			montpensierTransforms = new Matrix32[NumMarbles];
			for (int i = 0; i < montpensierTransforms.Length; i++) {
				montpensierTransforms[i] = CalcMontpensierTransform(i);
			}

			hiddenPartsTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FieldHidden"));

			horizontalBonusTextures = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Bonuses/LineHoriz"));
			verticalBonusTextures = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Bonuses/LineVert"));

			FlashBombBaseTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Bonuses/LightningBase"));
			FlashBombCoreTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Bonuses/Lightning"));

			crackTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/crack"));

			circleTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/BoardDef/CircleEmpty"));
			deepDesertTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/deep_desert"));

			// Clones the scene node, so the board owns a separate widget tree and BoardAnimsFrame
			// stays available as a source of prototypes.
			anims = BoardAnimsFrame.FindNode("BoardScene").Clone() as Widget;
			anims.Position = Vector2.Zero;
			// The scene is resized to the board's cell grid. For example, a 9 by 9 board is 9 *
			// CellSize on each side.
			anims.Size = new Vector2(Width, Height) * LogicBoard.CellSize;

			// This layered container becomes the render target for board content and draws through
			// RenderHelper. It is added under `anims`, and the teleport container and desert
			// renderer below are wired into it.
			widgets = new LayeredContainer {
				Position = Vector2.Zero,
				Pivot = Vector2.Zero,
				Size = anims.Size,
				OnRender = RenderHelper
			};
			mechanicsLinker = new MechanicsLinker(this);
			// The mechanics container is created hidden, with FreezeInvisible turned off. It is
			// not attached to `anims` in this constructor.
			mechanicsContainer = new Widget {
				Id = "MechanicsContainer",
				Position = Vector2.Zero,
				Pivot = Vector2.Zero,
				Size = Vector2.One * 100f,
				Visible = false,
				FreezeInvisible = false
			};
			// `overlays` is looked up in the cloned scene after `widgets` is added, so it refers
			// to the board's own copy and not the prototype frame.
			anims.AddNode(widgets);
			overlays = anims["Overlays"];

			// desert
			if (anims.TryFind<Widget>("DesertEffect", out var desertWidget) && anims.TryFind<Widget>("DesertPatch", out var patchWidget)) {
				// Only the effect widget is detached and given the desert layer. The patch widget
				// stays where it is in the scene and is handed to the renderer along with
				// `widgets`.
				desertWidget.Unlink();
				desertWidget.Layer = BoardLayerResolver.Resolve(BoardLayer.Desert);
				desertRenderer = new DesertRenderer(this, desertWidget, patchWidget, widgets);
				desertRenderer.SetSize(Width, Height);
			}

			// teleports
			teleportsContainer = anims["TeleportEffects"];
			// The teleport effects node is moved from the scene into the layered container, on the
			// portals layer, so it renders among the board layers.
			teleportsContainer.Unlink();
			teleportsContainer.Layer = BoardLayerResolver.Resolve(BoardLayer.Portals);
			widgets.AddNode(teleportsContainer);

			// colors
			var palette = BoardAnimsFrame["Palette"];
			// The configured palette animation is run first, so the colours read next are those of
			// that palette rather than the frame's default pose.
			palette.TryRunAnimation(Match3GlobalEnvironment.Instance.Config.PaletteName);
			// Sized one larger than the palette's child count so the last slot can hold the extra
			// colour assigned below.
			this.palette = new Color4[ palette.Nodes.Count + 1 ];
			for ( int i = 0; i < palette.Nodes.Count; i++ )
			{
				// Each child is cast to Widget to read its Color, then the colour is multiplied by
				// itself before it is stored.
				this.palette[ i ] = ( palette.Nodes[ i ] as Widget ).Color;
				this.palette[ i ] = this.palette[ i ] * this.palette[ i ];
			}
			// wall hiding color
			this.palette[ ^ 1 ] = Color4.Gray * Color4.Gray;

			// All four wall texture entries load the same sprite path. Each entry is still a
			// separate SerializableTexture instance.
			horizontalWallsTextures = new[] {
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01")
			};

			// Sizes are kept parallel to the texture array, so index i here belongs to
			// horizontalWallsTextures[i]. The same holds for the vertical pair below.
			horizontalWallsTextureSizes = new[]{
				(Vector2) horizontalWallsTextures[0].ImageSize,
				(Vector2) horizontalWallsTextures[1].ImageSize,
				(Vector2) horizontalWallsTextures[2].ImageSize,
				(Vector2) horizontalWallsTextures[3].ImageSize
			};

			verticalWallsTextures = new[] {
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01"),
				new SerializableTexture("Group_Match3Game/Group_Board/Group_Walls/Assets_HardWall01/Sprites/Part01")
			};

			verticalWallsTextureSizes = new[]{
				(Vector2) verticalWallsTextures[0].ImageSize,
				(Vector2) verticalWallsTextures[1].ImageSize,
				(Vector2) verticalWallsTextures[2].ImageSize,
				(Vector2) verticalWallsTextures[3].ImageSize
			};

			// Galantine level nodes are matched by the "Level" prefix, and the number after it
			// picks the row. For example, "Level3" gives Substring(5) = "3", so it is stored at
			// index 2.
			var levelLength = "Level".Length;
			var enumType = typeof(GalantineTextureType);
			var galantineTextureTypes = Enum.GetValues(enumType);
			var galantineNodes = BoardAnimsFrame[ "Galantine" ].Nodes.Where( node => node.Id.StartsWith( "Level" ) ).ToList();
			// A two-dimensional array indexed by [texture type, level], where each cell holds the
			// textures of the children of the node named after that enum value. Rows for levels
			// that have no matching node stay null.
			galantineTextures = new ITexture[ galantineTextureTypes.Length, galantineNodes.Count ][];
			galantineBlowsPath = new string[galantineNodes.Count][];
			foreach ( var levelNode in galantineNodes ) {
				// Nodes whose id after "Level" is not an integer are skipped entirely.
				if ( int.TryParse( levelNode.Id.Substring( levelLength ), out var levelId ) ) {
					foreach ( GalantineTextureType textureType in galantineTextureTypes ) {
						// The enum name is used as the child node id. For example, a value named X
						// reads the children of the level node's child "X", in node order.
						galantineTextures[ ( int ) textureType, levelId - 1 ] =
							levelNode.Find<Widget>( Enum.GetName( enumType, textureType ) ).Nodes
								.Select( node => node.AsWidget.Texture ).ToArray();
					}

					// Stores node paths, not textures, built as the level id, "Blows" and the
					// child id. For example, "Level3/Blows/B1" is stored in slot 2.
					galantineBlowsPath[ levelId - 1 ] = levelNode.Find<Widget>( "Blows" ).Nodes
						.Select( node => string.Join( "/", levelNode.Id, "Blows", node.Id ) ).ToArray();
				}
			}

			// Unlike the board and butter frame tables, slot 0 here loads an actual "0000" texture
			// instead of an empty one.
			galantineFrameTextures = new ITexture[ 16 ];
			galantineFrameTextures[ 0 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0000" ) );
			galantineFrameTextures[ 1 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0001" ) );
			galantineFrameTextures[ 2 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0010" ) );
			galantineFrameTextures[ 3 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0011" ) );
			galantineFrameTextures[ 4 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0100" ) );
			galantineFrameTextures[ 5 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0101" ) );
			galantineFrameTextures[ 6 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0110" ) );
			galantineFrameTextures[ 7 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/0111" ) );
			galantineFrameTextures[ 8 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1000" ) );
			galantineFrameTextures[ 9 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1001" ) );
			galantineFrameTextures[ 10 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1010" ) );
			galantineFrameTextures[ 11 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1011" ) );
			galantineFrameTextures[ 12 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1100" ) );
			galantineFrameTextures[ 13 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1101" ) );
			galantineFrameTextures[ 14 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1110" ) );
			galantineFrameTextures[ 15 ] = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource( "Shell/Board/FrameJelly/1111" ) );

			// Follows the same binary-name indexing as boardFrameTextures, again with an empty
			// texture in slot 0.
			butterFrameTextures = new[]{
				// 0
				new SerializableTexture(),
				// 1
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0001")),
				// 2
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0010")),
				// 3
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0011")),
				// 4
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0100")),
				// 5
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0101")),
				// 6
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0110")),
				// 7
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/0111")),
				// 8
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1000")),
				// 9
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1001")),
				// 10
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1010")),
				// 11
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1011")),
				// 12
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1100")),
				// 13
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1101")),
				// 14
				new SerializableTexture(
					Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1110")),
				// 15
				new SerializableTexture(Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/FrameButter/1111"))
			};

			iceBombIcoTexture = new SerializableTexture(
				Match3GlobalEnvironment.Instance.GetPathToDataResource("Shell/Board/Items/IceBombIco"));

			// Starts empty and is keyed by cell coordinate. Nothing is added to it in this
			// constructor.
			animatedButter = new Dictionary<IntVector2, Widget>();

			// The prototypes are taken from BoardAnimsFrame, not from `anims`, and are given the
			// scores layer here.
			addScoreProto = BoardAnimsFrame.FindNode("AddScore");
			addScoreProto.Layer = Match3GlobalEnvironment.Instance.ScoresLayer;
			addScoreComboProto = BoardAnimsFrame.FindNode("AddScoreCombo");
			addScoreComboProto.Layer = Match3GlobalEnvironment.Instance.ScoresLayer;

			// The layer is set on this prototype before the eight copies below are cloned from it.
			var addScoreProtoNew = BoardAnimsFrame.FindNode("AddScoreNew");
			addScoreProtoNew.Layer = Match3GlobalEnvironment.Instance.ScoresLayer;
			addScoreProtosNew = new Node[8];
			// Each clone i keeps only its own text node. For example, clone 2 keeps "ScoreText3",
			// renames it "ScoreText", and disposes ScoreText1, 2 and 4 through 8. The loop expects
			// all eight numbered nodes to be present in every clone.
			for (int i = 0; i < addScoreProtosNew.Length; ++i) {
				addScoreProtosNew[i] = addScoreProtoNew.Clone();
				for (int dup = 0; dup < addScoreProtosNew.Length; ++dup) {
					var node = addScoreProtosNew[i].FindNode($"ScoreText{dup + 1}");
					if (i != dup) {
						node.UnlinkAndDispose();
					} else {
						node.Id = "ScoreText";
					}
				}
			}

			// Score popups use the container found in the board's cloned scene.
			scoreContainer = anims["Scores"];

			// Runs after every field above is assigned, so code in CtorPartial can read any of
			// them.
			CtorPartial();
		}
	}
}
