/*
 * Tracks the widgets registered under one id in NodeIndexationRegistry and reports the differences
 * to callbacks. Start subscribes to registry change notifications for the id. On each notification
 * the handler reads the current widgets, calls onClear for those that left and onFill for new
 * ones, calls onEmpty when none remain, and calls onChanged last. Stop calls onClear for every
 * tracked widget and drops the subscription.
 */
namespace Cyvinix.Core1.Common.Utils;

using Lime;
using System;
using System.Collections.Generic;
using System.Linq;

// Provides a common indexation processing for multiple results changes.
public class NodeIndexationProcessHelper
{
	public bool IsStarted { get; private set; }

	private string desiredWidgetId;
	private readonly Action<Widget> onFill;
	private readonly Action<Widget> onClear;
	private readonly Action onEmpty;
	private readonly Action onChanged;

	private readonly HashSet<Widget> indexationWidgets = new();
	private ISubscription nodeIndexationSubscription;

	public NodeIndexationProcessHelper(
		Action<Widget> onFill,
		Action<Widget> onClear,
		Action onEmpty,
		Action onChanged)
	{
		this.onFill = onFill;
		this.onClear = onClear;
		this.onEmpty = onEmpty;
		this.onChanged = onChanged;
	}

	public void Start(string desiredWidgetId)
	{
		// An empty id stops any current run, calls onEmpty and leaves the helper not started.
		var clear = string.IsNullOrEmpty(desiredWidgetId);

		// Starting again with the same id does nothing. A different id first stops the current
		// run, which calls onClear for each tracked widget.
		if (IsStarted)
		{
			if (this.desiredWidgetId != desiredWidgetId)
			{
				Stop();
			}
			else
			{
				return;
			}
		}

		this.desiredWidgetId = desiredWidgetId;

		if (clear)
		{
			onEmpty?.Invoke();
			return;
		}

		IsStarted = true;

		// Nothing is read from the registry here. The tracked set stays empty until a change
		// notification reaches OnNodeIndexationStoreComponentChanged.
		NodeIndexationRegistry.Changed.Subscribe(
			ref this.nodeIndexationSubscription,
			desiredWidgetId,
			onChanged: OnNodeIndexationStoreComponentChanged);
	}

	public void Stop()
	{
		if (indexationWidgets is not null)
		{
			foreach (Widget widget in indexationWidgets)
			{
				onClear(widget);
			}

			indexationWidgets.Clear();
		}

		this.nodeIndexationSubscription?.Unsubscribe();
		this.desiredWidgetId = null;
		this.nodeIndexationSubscription = null;
		IsStarted = false;
	}

	public int GetCount()
	{
		return indexationWidgets.Count;
	}

	private void OnNodeIndexationStoreComponentChanged(string obj)
	{
		var achievementButtons = NodeIndexationRegistry.GetNodesById<Widget>(this.desiredWidgetId);
		// Example: with {A,B} tracked and the registry now holding {B,C}, B is removed from the
		// snapshot and C becomes new. The handler then calls onClear(A) and onFill(C), and {B,C}
		// stays tracked.
		var indexationSnapshot = new HashSet<Widget>(indexationWidgets);

		indexationWidgets.Clear();

		var recievedWidgets = new List<Widget>();

		foreach (var button in achievementButtons)
		{
			if (!indexationSnapshot.Remove(button))
			{
				recievedWidgets.Add(button);
			}

			indexationWidgets.Add(button);
		}

		foreach (Widget widget in indexationSnapshot)
		{
			onClear?.Invoke(widget);
		}

		foreach (Widget widget in recievedWidgets)
		{
			onFill?.Invoke(widget);
		}

		if (indexationWidgets.Count <= 0)
		{
			onEmpty?.Invoke();
		}

		onChanged?.Invoke();
	}
}
