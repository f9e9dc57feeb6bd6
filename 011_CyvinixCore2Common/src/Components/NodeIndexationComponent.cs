/*
 * Keeps the owner node registered in NodeIndexationRegistry under one id while its conditions
 * hold, and removes it when they stop holding. A FillStateHelper runs FillState: it is started
 * once the component is built, then asked to refill when the in-game owner changes, when an
 * animated value changes, and when the activity's fragments change while a front-most rule is set.
 * FillState compares the wanted id and node with the last registered pair, so each change leads to
 * at most one unregister and one register.
 */
using System;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// [Art]
	/// Регистрирует виджет в системе для быстрого доступа к нему.
	///
	/// Registers a widget in the system for quick access to it.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Indexation/")]
	[TangerineTooltip("[Art]\nРегистрирует виджет в системе для быстрого доступа к нему.\n\nRegisters a widget in the system for quick access to it.")]
	public partial class NodeIndexationComponent : CitronComponent<NodeIndexationComponent>
	{
		#region --Types--
		
		/// <summary>
		/// Each value other than None selects one Fragment check, applied to the fragment closest
		/// to the owner.
		/// </summary>
		public enum OnlyIfFrontMostType
		{
			None,
			InFrontmostUncovered,
			InFrontmostIndependent,
			InUncoveredDependent,
			InFrontmostExceptTool
		}
		
		#endregion
		
		#region --Fields--
		
		private readonly FillStateHelper fillStateHelper;
		[Obsolete]
		private string overrideId = "";
		/// <summary>
		/// Id the node is currently registered under, or null when nothing is registered; always
		/// set together with indexedNode.
		/// </summary>
		private string usedOwnerId;
		[Obsolete]
		private OnlyIfFrontMostType onlyIfFrontMost;
		[Obsolete]
		private bool checkForIsActive;
		[Obsolete]
		private bool enabled = true;
		/// <summary>
		/// Held only while OnlyIfFrontMost is not None, and dropped as soon as it becomes None.
		/// </summary>
		private ISubscription fragmentsSubscription;
		
		#endregion

		#region --Properties--
		
		[YuzuMember]
		public string OverrideId
		{
			get => overrideId;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref overrideId, ref value);
			}
		}

		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref enabled, ref value);
			}
		}

		[YuzuMember]
		public OnlyIfFrontMostType OnlyIfFrontMost
		{
			get => onlyIfFrontMost;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref onlyIfFrontMost, ref value);
			}
		}

		[YuzuMember]
		[TangerineTooltip("Если true, то начавшие исчезать фргменты не будут учитываться при анализе OnlyIfFrontMost\n\nIf true, then the fragments that have started to disappear will not be taken into account\nin the analysis of OnlyIfFrontMost")]
		public bool CheckForIsActive
		{
			get => checkForIsActive;
			[Obsolete("Yuzu Only")]
			set
			{
				SetAnimatedField(ref checkForIsActive, ref value);
			}
		}
		
		#endregion
		
		#region --Methods--

		public NodeIndexationComponent()
		{
			// FillState is the only callback passed, so unregistering happens inside FillState
			// whenever the conditions fail.
			fillStateHelper = new FillStateHelper(
				false,
				true,
				false,
				FillState);
		}
		
		protected override void OnBuilt()
		{
			base.OnBuilt();
			
			fillStateHelper.Start();
		}
		
		protected override void OnInGameOwnerChanged()
		{ 
			base.OnInGameOwnerChanged();
			
			fillStateHelper.ModelChanged();
		}
		
		protected override void OnAnimated()
		{
			base.OnAnimated();
			
			fillStateHelper.ModelChanged();
		}
		
		/// <summary>
		/// The owner is registered under OverrideId, or its own Id when that is empty, while the
		/// component is enabled, the owner is in game and, if asked, its fragment is in front.
		/// </summary>
		private void FillState(bool animated)
		{
			var owner = Owner;
			// For example, with Enabled true, an in-game owner with Id "Button", an empty
			// OverrideId and OnlyIfFrontMost None, id becomes "Button"; setting OverrideId to
			// "Play" makes the next fill unregister "Button" and register "Play".
			bool isIndexed = Enabled && owner != null && owner.IsInGame() && IsFrontMostAsRequired(owner);
			string id = isIndexed ? (string.IsNullOrEmpty(OverrideId) ? owner.Id : OverrideId) : null;
			// With both ids empty the owner is treated as not indexed.
			if (string.IsNullOrEmpty(id))
			{
				id = null;
			}

			// Comparing the node as well catches a new owner that has the same id.
			if (id == usedOwnerId && owner == indexedNode)
			{
				return;
			}

			if (usedOwnerId != null)
			{
				// Uses the stored node and id rather than the current owner, so the entry that was
				// actually registered is the one removed.
				NodeIndexationRegistry.UnregisterNode(indexedNode, usedOwnerId);
			}

			usedOwnerId = id;
			indexedNode = id == null ? null : owner;
			if (id != null)
			{
				NodeIndexationRegistry.RegisterNode(owner, id);
			}
		}

		private Node indexedNode;

		private bool IsFrontMostAsRequired(Node owner)
		{
			if (OnlyIfFrontMost == OnlyIfFrontMostType.None)
			{
				fragmentsSubscription?.Unsubscribe();
				fragmentsSubscription = null;
				return true;
			}

			// The fragment order changes without the owner noticing, so the activity's changes
			// lead to a refill.
			if (fragmentsSubscription == null)
			{
				// With no activity the call is skipped, the field stays null, and the next fill
				// tries again.
				ActivityManager.Instance.GetActivity()?.FragmentsChanged.Subscribe(
					ref fragmentsSubscription, null, () => fillStateHelper.ModelChanged());
			}

			// A node outside any fragment gets null here and fails every front-most rule.
			var fragment = Fragment.FindClosestFragmentFor(owner);
			switch (OnlyIfFrontMost)
			{
				case OnlyIfFrontMostType.InFrontmostUncovered:
					return fragment?.IsFrontmostUncovered(CheckForIsActive) ?? false;
				case OnlyIfFrontMostType.InFrontmostIndependent:
					return fragment?.IsFrontmostIndependent(CheckForIsActive) ?? false;
				case OnlyIfFrontMostType.InUncoveredDependent:
					return fragment?.IsUncoveredDependent(CheckForIsActive) ?? false;
				case OnlyIfFrontMostType.InFrontmostExceptTool:
					return fragment?.IsFrontmostExceptTool(CheckForIsActive) ?? false;
				default:
					return false;
			}
		}

		#endregion
	}
}
