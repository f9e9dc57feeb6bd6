/*
 * A static map from ids to the nodes registered under them, with change notifications batched by
 * transactions. RegisterNode and UnregisterNode update the map and record the id as changed.
 * Changed is notified only when the last open transaction is disposed, and it receives every id
 * collected since the previous notification. Changes made while no transaction is open stay queued
 * until a later transaction closes. Queries return the nodes for an id, optionally filtered by
 * type and by a common parent.
 */
namespace Cyvinix.Core1.Common.Utils;

using Lime;
using System;
using System.Collections.Generic;
using System.Linq;

public static class NodeIndexationRegistry
{
	public static readonly SubscriptionHelper<string> Changed;

	private static readonly Dictionary<string, List<Node>> NodesByIdMap;

	private static readonly HashSet<Transaction> Transactions;
	private static readonly List<string> ChangedIds;

	static NodeIndexationRegistry()
	{
		NodesByIdMap = new();

		Transactions = new();
		ChangedIds = new();

		Changed = new BasicSubscriptionHelper<string>(
			nameof(NodeIndexationRegistry), 500);
	}

	public static void RegisterNode(Node node, string id)
	{
		if (!NodesByIdMap.TryGetValue(id, out var nodes))
		{
			nodes = new();
		}

		// There is no duplicate check. Registering the same node twice lists it twice, and an id
		// can appear several times in one batch.
		ChangedIds.Add(id);

		nodes.Add(node);

		NodesByIdMap[id] = nodes;
	}

	public static void UnregisterNode(Node node, string id)
	{
		if (!NodesByIdMap.TryGetValue(id, out var nodes))
		{
			return;
		}

		// Removing a node that is not listed records no change.
		if (!nodes.Remove(node))
		{
			return;
		}

		ChangedIds.Add(id);

		// Ids with no nodes left are removed, so the map holds no empty lists.
		if (nodes.Count == 0)
		{
			NodesByIdMap.Remove(id);
		}
	}

	public static IDisposable BeginTransaction()
	{
		var transaction = new Transaction();

		Transactions.Add(transaction);

		return transaction;
	}

	private static void OnTransactionDisposed(Transaction transaction)
	{
		// A second Dispose of the same transaction is ignored because it is no longer in the set.
		if (!Transactions.Remove(transaction))
		{
			return;
		}

		if (Transactions.Count != 0)
		{
			return;
		}

		if (ChangedIds.Count <= 0)
		{
			return;
		}

		if (ChangedIds.Count != 0)
		{
			// The list is copied and cleared before notifying, so ids recorded by handlers during
			// Notify go into the next batch.
			var ids = ChangedIds.ToArray();
			ChangedIds.Clear();
			Changed.Notify(ids);
		}
		else
		{
			Changed.Notify(Enumerable.Empty<string>());
		}
	}

	public static IEnumerable<Node> GetNodesById(string id)
	{
		if (NodesByIdMap.TryGetValue(id, out var nodes))
		{
			// Returns the stored list itself rather than a copy, so it reflects later
			// registrations.
			return nodes;
		}

		return Enumerable.Empty<Node>();
	}

	public static IEnumerable<T> GetNodesById<T>(string id)
		where T : Node
	{
		if (NodesByIdMap.TryGetValue(id, out var nodes))
		{
			return nodes.OfType<T>();
		}

		return Enumerable.Empty<T>();
	}

	public static IEnumerable<Node> GetNodesById(string id, Node commonParent)
	{
		if (NodesByIdMap.TryGetValue(id, out var nodes))
		{
			// This overload also accepts commonParent itself. The generic overload below keeps
			// only nodes for which DescendantOf(commonParent) is true.
			return nodes.Where(node => ReferenceEquals(node, commonParent) || node.DescendantOf(commonParent));
		}

		return Enumerable.Empty<Node>();
	}

	public static IEnumerable<T> GetNodesById<T>(string id, Node commonParent)
		where T : Node
	{
		if (NodesByIdMap.TryGetValue(id, out var nodes))
		{
			return nodes.OfType<T>().Where(node => node.DescendantOf(commonParent));
		}

		return Enumerable.Empty<T>();
	}

	private class Transaction : IDisposable
	{
		public void Dispose()
		{
			OnTransactionDisposed(this);
		}
	}
}
