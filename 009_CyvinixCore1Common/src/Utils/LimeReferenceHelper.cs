/*
 * Resolves a set of TType objects from the Lime node tree and holds weak references to them.
 * Targets are found by a relative path, the owner, the owner and its descendants, or an id in
 * NodeIndexationRegistry. Each setting is serialized with Yuzu. Changing one goes through
 * stateHelper, which is built with FillState as its callback. When the lifecycle provider supports
 * animation, the change goes through the provider instead, and the refill waits for OnAnimated.
 * The provider's built, in-game and owner-change callbacks also request refills. FillState calls
 * onCleanInstance on the old targets, rebuilds the list, calls onSetupInstance for each new target
 * and finally onInstancesChanged.
 */
namespace Cyvinix.Core1.Common.Utils;

using Cyvinix.Core1.Common.CitronLifeCycle;
using System;
using System.Collections.Generic;
using System.Linq;
using global::Yuzu;
using _LimeNode = Lime.Node;

#pragma warning disable S3241
public class LimeReferenceHelper<TType> : Lime.Animable, ICitronLifeCycleConsumer
	where TType : class
{
	private ISubscription? subscription;

	private Action<TType>? onSetupInstance;
	private Action<TType>? onCleanInstance;
	private Action? onInstancesChanged;

	private readonly FillStateHelper stateHelper;
	/// <summary>
	/// Weak references do not keep targets alive. Every reader skips entries whose target has been
	/// collected.
	/// </summary>
	private readonly List<WeakReference<TType>> referencedInstances = new();

	private readonly ICitronLifeCycleProvider? lifeCycleProvider;
	/// <summary>
	/// Fixed at construction from the provider, and false when there is none. It decides which path
	/// each property setter takes.
	/// </summary>
	private readonly bool isOnAnimatedSupported;
	/// <summary>
	/// Set when an animated field write reports a change and cleared by OnAnimated. Several changed
	/// fields in one pass therefore cause a single refill.
	/// </summary>
	private bool hasAnimatedChange;

	private string targetPath = "";
	private ReferenceTargetPathTypeEnum targetPathType;
	private bool parentRelative = true;
	private bool includeComponents = true;
	private string? componentId = "";

	/// <summary>
	/// Used only by Yuzu. It builds stateHelper without the FillState callback and leaves
	/// lifeCycleProvider null, so every setter goes through stateHelper.
	/// </summary>
	[Obsolete("Yuzu Only", true)]
	public LimeReferenceHelper()
	{
		stateHelper = new(false);
	}

	public LimeReferenceHelper(
		ICitronLifeCycleProvider lifeCycleProvider,
		string targetPath = "",
		ReferenceTargetPathTypeEnum targetPathType = ReferenceTargetPathTypeEnum.Relative,
		bool parentRelative = true,
		bool includeComponents = true,
		string? componentId = "",
		Action<TType>? onSetupInstance = null,
		Action<TType>? onCleanInstance = null,
		Action? onInstancesChanged = null)
	{
		this.targetPath = targetPath;
		this.targetPathType = targetPathType;
		this.parentRelative = parentRelative;
		this.includeComponents = includeComponents;
		this.componentId = componentId;

		Resetup(
			onSetupInstance,
			onCleanInstance,
			onInstancesChanged);

		stateHelper = new(false, true, FillState);

		this.lifeCycleProvider = lifeCycleProvider;
		isOnAnimatedSupported = lifeCycleProvider?.isOnAnimatedSupported() == true;

		// Registration comes last because OnRegistered throws unless the provider it receives is
		// the one already stored in lifeCycleProvider.
		lifeCycleProvider?.RegConsumer(this);
	}

	public void Resetup(
		Action<TType>? onSetupInstance,
		Action<TType>? onCleanInstance,
		Action? onInstancesChanged = null)
	{
		this.onSetupInstance = onSetupInstance;
		this.onCleanInstance = onCleanInstance;
		this.onInstancesChanged = onInstancesChanged;
	}

	/// <summary>
	/// Copies the five settings straight into the fields, bypassing the setters and their animated
	/// path, then asks for one refill. The callbacks are not copied, and a null argument changes
	/// nothing.
	/// </summary>
	public void SyncSetWith(LimeReferenceHelper<TType>? another)
	{
		if (another is null)
		{
			return;
		}

		targetPath = another.targetPath;
		targetPathType = another.targetPathType;
		parentRelative = another.parentRelative;
		includeComponents = another.includeComponents;
		componentId = another.componentId;

		stateHelper.ModelChanged(false);
	}

	public void ProcessReferencedInstances(Action<TType> action)
	{
		foreach (var referenceWeak in referencedInstances)
		{
			if (referenceWeak.TryGetTarget(out var value))
			{
				action(value);
			}
		}
	}

	public IEnumerable<TType> EnumerateReferencedInstances()
	{
		foreach (var referenceWeak in referencedInstances)
		{
			if (referenceWeak.TryGetTarget(out var value))
			{
				yield return value;
			}
		}
	}

	public TType? GetFirstOrDefaultInstance()
	{
		foreach (var referenceWeak in referencedInstances)
		{
			if (referenceWeak.TryGetTarget(out var value))
			{
				return value;
			}
		}

		return default;
	}

	public bool IsEmpty()
	{
		foreach (var referenceWeak in referencedInstances)
		{
			if (referenceWeak.TryGetTarget(out _))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Counts only live references and stops at the second one. For example, [collected, A, B]
	/// returns true at B, while [A, collected] returns false.
	/// </summary>
	public bool IsMany()
	{
		var acc = 0;
		foreach (var referenceWeak in referencedInstances)
		{
			if (referenceWeak.TryGetTarget(out _))
			{
				acc += 1;
				if (acc > 1)
				{
					return true;
				}
			}
		}

		return false;
	}

	private void FillState(bool isAnimated)
	{
		// Old targets are cleaned before the list is cleared, so every instance that was set up
		// gets a matching clean call.
		if (onCleanInstance is not null)
		{
			foreach (var referenceWeak in referencedInstances)
			{
				if (referenceWeak.TryGetTarget(out var reference))
				{
					onCleanInstance(reference);
				}
			}
		}

		referencedInstances.Clear();

		// This must run before EnumerateTargetNodes. For the indexed modes it renews the registry
		// subscription, and EnumerateIndexedNodes yields nothing while that subscription is null.
		FillStatePartial();

		foreach (var node in EnumerateTargetNodes())
		{
			// The node itself is taken when components are excluded or no component id is set.
			// With IncludeComponents true and an empty ComponentId, both the node and each of its
			// TType components are added. With ComponentId "x", the node is skipped and only
			// matching components are taken.
			if (!this.IncludeComponents || string.IsNullOrEmpty(this.ComponentId))
			{
				if (node is TType nodeOk)
				{
					onSetupInstance?.Invoke(nodeOk);
					referencedInstances.Add(new(nodeOk));
				}
			}

			if (this.IncludeComponents)
			{
				if (string.IsNullOrEmpty(this.ComponentId))
				{
					foreach (var component in node.Components)
					{
						if (component is TType componentOk)
						{
							onSetupInstance?.Invoke(componentOk);
							referencedInstances.Add(new(componentOk));
						}
					}
				}
				else
				{
					foreach (var component in node.Components)
					{
						// A component matches when its own Id equals ComponentId. A
						// multi-referencable component instead contributes whatever FindById
						// returns for that id.
						if (component is IReferencableComponent referencableComponent
							&& referencableComponent.Id == this.ComponentId
							&& component is TType componentOk)
						{
							onSetupInstance?.Invoke(componentOk);
							referencedInstances.Add(new(componentOk));
						}

						if (component is IMultiReferencableComponent<TType> multiReferencableComponent)
						{
							foreach (var instance in multiReferencableComponent.FindById(this.ComponentId))
							{
								onSetupInstance?.Invoke(instance);
								referencedInstances.Add(new(instance));
							}
						}
					}
				}
			}
		}

		// Runs after every fill, even when the resulting set is empty or unchanged.
		onInstancesChanged?.Invoke();
	}

	private IEnumerable<_LimeNode> EnumerateTargetNodes()
	{
		switch (this.TargetPathType)
		{
			case ReferenceTargetPathTypeEnum.Indexed:
			case ReferenceTargetPathTypeEnum.IndexedLocal:
			case ReferenceTargetPathTypeEnum.IndexedFirstInContext:
			{
				Func<IEnumerable<_LimeNode>>? enumerable = null;

				// The registry query is built as a delegate and only runs when this loop
				// enumerates it.
				EnumerateIndexedNodes(ref enumerable);

				if (enumerable is not null)
				{
					foreach (var item in enumerable())
					{
						yield return item;
					}
				}

				break;
			}

			case ReferenceTargetPathTypeEnum.Relative:
				if (string.IsNullOrEmpty(this.TargetPath))
				{
					break;
				}

				if (lifeCycleProvider!.GetOwner() is { } owner)
				{
					var baseNode = this.ParentRelative ? owner.Parent : owner;

					// Both '/' and '\' separate segments. All segments but the last walk from
					// baseNode: ".." goes to the parent, and any other segment goes through
					// TryFindNode. For example, with ParentRelative, "../Panel/Button" starts at
					// the owner's parent, goes up once, finds "Panel", then yields every
					// descendant at any depth with Id "Button". A segment that is not found makes
					// baseNode null, and nothing is yielded.
					var splitPath = this.TargetPath.Split('/', '\\');

					for (var i = 0; i < splitPath.Length - 1; i++)
					{
						var pathComponent = splitPath[i];

						var node = pathComponent switch
						{
							".." => baseNode?.Parent,
							_ => baseNode?.TryFindNode(pathComponent),
						};

						baseNode = node;
					}

					if (baseNode is not null)
					{
						foreach (var descendant in baseNode.Descendants)
						{
							if (descendant.Id == splitPath[^1])
							{
								yield return descendant;
							}
						}
					}
				}

				break;

			case ReferenceTargetPathTypeEnum.Owner:
				if (lifeCycleProvider!.GetOwner() is { } ownerNode)
				{
					yield return ownerNode;
				}

				break;

			case ReferenceTargetPathTypeEnum.Descendants:
				if (lifeCycleProvider!.GetOwner() is { } rootNode)
				{
					// Includes the owner itself as well as all of its descendants.
					foreach (var node in rootNode.SelfAndDescendants)
					{
						yield return node;
					}
				}

				break;
		}
	}

	#region ICitronLifeCycleConsumer

	void ICitronLifeCycleConsumer.OnRegistered(ICitronLifeCycleProvider provider)
	{
		if (!ReferenceEquals(provider, this.lifeCycleProvider))
		{
			throw new InvalidOperationException($"LifeCycleConsumer registered for inconsistent provider");
		}
	}

	void ICitronLifeCycleConsumer.OnBuilt()
	{
		stateHelper.Start();
	}

	void ICitronLifeCycleConsumer.OnInGameChanged()
	{
		// Only the indexed modes depend on the in-game state, because FillStatePartial subscribes
		// to the registry only while IsInGame is true.
		switch (this.TargetPathType)
		{
			case ReferenceTargetPathTypeEnum.Indexed:
			case ReferenceTargetPathTypeEnum.IndexedLocal:
			case ReferenceTargetPathTypeEnum.IndexedFirstInContext:
				stateHelper.ModelChanged(false);
				break;
		}
	}

	void ICitronLifeCycleConsumer.OnOwnerChanged()
	{
		// Only the path- and owner-based modes depend on which node owns the helper.
		switch (this.TargetPathType)
		{
			case ReferenceTargetPathTypeEnum.Relative:
			case ReferenceTargetPathTypeEnum.Owner:
			case ReferenceTargetPathTypeEnum.Descendants:
				stateHelper.ModelChanged(false);
				break;
		}
	}

	void ICitronLifeCycleConsumer.OnAnimated()
	{
		// Refills at most once per animation pass, and only when an animated write reported a
		// change since the last pass.
		if (!hasAnimatedChange)
		{
			return;
		}

		hasAnimatedChange = false;

		stateHelper.ModelChanged(false);
	}
	#endregion ICitronLifeCycleConsumer

	#region Yuzu

	[YuzuMember]
	public string TargetPath
	{
		get => this.targetPath;
		// This pattern is shared by all five setters. Without animation support,
		// stateHelper.SetField stores the value. With it, the provider stores the value and
		// reports whether it changed, and only hasAnimatedChange is set; the refill waits for
		// OnAnimated.
		set
		{
			if (!this.isOnAnimatedSupported)
			{
				stateHelper.SetField(ref targetPath, in value);
				return;
			}

			this.hasAnimatedChange |= lifeCycleProvider?.SetAnimatedField(ref targetPath, in value) == true;
		}
	}

	[YuzuMember]
	public ReferenceTargetPathTypeEnum TargetPathType
	{
		get => this.targetPathType;
		set
		{
			if (!this.isOnAnimatedSupported)
			{
				stateHelper.SetField(ref targetPathType, in value);
				return;
			}

			this.hasAnimatedChange |= lifeCycleProvider?.SetAnimatedField(ref targetPathType, in value) == true;
		}
	}

	[YuzuMember]
	public bool ParentRelative
	{
		get => this.parentRelative;
		set
		{
			if (!this.isOnAnimatedSupported)
			{
				stateHelper.SetField(ref parentRelative, in value);
				return;
			}

			this.hasAnimatedChange |= lifeCycleProvider?.SetAnimatedField(ref parentRelative, in value) == true;
		}
	}

	[YuzuMember]
	public string? ComponentId
	{
		get => this.componentId;
		set
		{
			if (!this.isOnAnimatedSupported)
			{
				stateHelper.SetField(ref componentId, in value);
				return;
			}

			this.hasAnimatedChange |= lifeCycleProvider?.SetAnimatedField(ref componentId, in value) == true;
		}
	}

	[YuzuMember]
	public bool IncludeComponents
	{
		get => this.includeComponents;
		set
		{
			if (!this.isOnAnimatedSupported)
			{
				stateHelper.SetField(ref includeComponents, in value);
				return;
			}

			this.hasAnimatedChange |= lifeCycleProvider?.SetAnimatedField(ref includeComponents, in value) == true;
		}
	}

	#endregion Yuzu

	#region Support

	/// <summary>
	/// With no subscription, the result is empty. Otherwise the delegate picks a search by mode.
	/// IndexedLocal keeps only nodes under the owner. IndexedFirstInContext uses the seeker to find
	/// a context node with at least one match, then takes only the first match inside it. Indexed
	/// searches the whole registry.
	/// </summary>
	private void EnumerateIndexedNodes(ref Func<IEnumerable<_LimeNode>>? enumerable)
	{
		if (this.subscription is null)
		{
			enumerable = Enumerable.Empty<Lime.Node>;
			return;
		}

		// TargetPath and the owner are read when the delegate runs, not when it is built.
		enumerable = () =>
		{
			switch(this.TargetPathType)
			{
				case ReferenceTargetPathTypeEnum.IndexedLocal:
					return NodeIndexationRegistry.GetNodesById<_LimeNode>(
						TargetPath,
						lifeCycleProvider!.GetOwner()!);

				case ReferenceTargetPathTypeEnum.IndexedFirstInContext:
				{
					var seeker = new DefaultNodesContextSeeker(lifeCycleProvider!.GetOwner());

					var context = seeker.FindContext<_LimeNode>(
						node => NodeIndexationRegistry
							.GetNodesById<_LimeNode>(TargetPath, node)
							.Any());

					return NodeIndexationRegistry
						.GetNodesById<_LimeNode>(TargetPath, context)
						.Take(1);
				}

				default:
					return NodeIndexationRegistry.GetNodesById<_LimeNode>(
						TargetPath);
			}
		};
	}

	private void FillStatePartial()
	{
		// The old subscription is always dropped, so switching to a non-indexed mode leaves none
		// behind.
		subscription?.Unsubscribe();
		subscription = null;

		switch (this.TargetPathType)
		{
			case ReferenceTargetPathTypeEnum.Indexed:
			case ReferenceTargetPathTypeEnum.IndexedLocal:
			case ReferenceTargetPathTypeEnum.IndexedFirstInContext:
				break;

			default:
				return;
		}

		if (lifeCycleProvider!.IsInGame()
			&& !string.IsNullOrEmpty(TargetPath))
		{
			// Any onChanged call made while Subscribe is still running is ignored. Only registry
			// changes that arrive afterwards for TargetPath request a refill.
			var suppressed = true;

			NodeIndexationRegistry.Changed.Subscribe(
				ref subscription,
				TargetPath,
				onChanged: _ =>
				{
					if (suppressed)
					{
						return;
					}

					stateHelper.ModelChanged(false);
				});

			suppressed = false;
		}
	}

	#endregion Support
}
