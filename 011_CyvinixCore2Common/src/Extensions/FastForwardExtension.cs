/*
 * Advances selected nodes through time in steps while sibling branches stay frozen, and runs a
 * callback for each node once its requested time has passed. Requests are queued per game in a
 * static dictionary. The first request for a game hands a step callback to the game's FastForward,
 * and each step re-registers itself while requests remain. Each step advances by the smallest
 * remaining delta among the queued requests and subtracts that amount from every request.
 */
using Cyvinix.Core2.Common.GameSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Extensions
{
    public static class FastForwardExtension
    {
        /// <summary>
        /// Delta is the time still to advance and shrinks with each step. OnPrepare is mutable only
        /// so that it can be cleared after its first call.
        /// </summary>
        private class ForwardRequest
        {
            public float Delta;
            public readonly Node Node;
            public Action OnPrepare;
            public readonly Action OnDone;

            public ForwardRequest(float delta, Node node, Action onPrepare, Action onDone)
            {
                Delta = delta;
                Node = node;
                OnPrepare = onPrepare;
                OnDone = onDone;
            }
        }

        /// <summary>
        /// Static and keyed by Game, so every game has its own queue that persists across calls.
        /// </summary>
        private static readonly Dictionary<Game, List<ForwardRequest>> PendingRequests = new Dictionary<Game, List<ForwardRequest>>();

        public static void FastForward(this Game game, float delta, Node node, Action onPrepare = null, Action onDone = null)
        {
            if (!PendingRequests.TryGetValue(game, out var requestList))
            {
                requestList = new List<ForwardRequest>();
                PendingRequests[game] = requestList;
            }
            
            requestList.Add(new ForwardRequest(delta, node, onPrepare, onDone));
            // Only the first request in an empty queue starts the stepping. If requests are
            // already queued, a step is already registered and will read the new request from the
            // shared list.
            if (requestList.Count > 1)
            {
                return;
            }

            FastForwardFromRequests(game);
        }

        internal static void FastForwardFromRequests(Game game)
        {
            game.FastForward(() =>
            {
                PendingRequests.TryGetValue(game, out var requestsList);
                // An empty queue gives a zero-length step with no completion action.
                if (requestsList == null || requestsList.Count == 0)
                {
                    return (0.0f, null);
                }

                // The step length is the minimum remaining delta. For queued deltas 2 and 5, this
                // step advances 2, the first request finishes, and the second keeps 3 for the next
                // step.
                float minDelta = Single.MaxValue;
                // Precompute nodes to be frozen/unfrozen in batches
                // Using sets to ensure no duplicated operations
                var frozenNodes = new HashSet<Node>();
                var unfrozenNodes = new HashSet<Node>();
                foreach (var request in requestsList)
                {
                    // Do rewind when it's the first batch operation
                    request.OnPrepare?.Invoke();
                    // A request can stay queued through several steps, so clearing OnPrepare keeps
                    // it from running more than once.
                    request.OnPrepare = null;

                    if (request.Delta < minDelta)
                    {
                        minDelta = request.Delta;
                    }
                    
                    Node node = request.Node;
                    // This node must be animated
                    unfrozenNodes.Add(node);
                    // Don't freeze node animated on this request
                    frozenNodes.Remove(node);

                    // All hierarchy up to the root must be unfrozen, else animations won't work
                    Node parent;
                    // Climbs to the root and marks each ancestor unfrozen. Stopping at an ancestor
                    // that is already marked is valid because its own ancestors were marked when
                    // it was added.
                    while ((parent = node.Parent) != null)
                    {
                        // This parent is already in collection, so other parents are
                        if (!unfrozenNodes.Add(parent))
                        {
                            break;
                        }
                        
                        // Don't freeze this node animated on this request
                        frozenNodes.Remove(parent);
                        // Remember siblings nodes to be frozen
                        foreach (var siblingNode in parent.Nodes.Where(elNode => !unfrozenNodes.Contains(elNode)))
                        {
                            frozenNodes.Add(siblingNode);
                        }
                        node = parent;
                    }
                }

                List<ForwardRequest> finishedRequests = new List<ForwardRequest>();
                // The loop runs backwards so that RemoveAt does not shift entries that have not
                // been visited yet.
                for (int i = requestsList.Count - 1; i >= 0; i--)
                {
                    var request = requestsList[i];
                    request.Delta -= minDelta;
                    if (request.Delta <= 0)
                    {
                        requestsList.RemoveAt(i);
                        finishedRequests.Add(request);
                    }
                }
                
                // Nodes that were already frozen are left as they are and not unfrozen after the step.
                frozenNodes.RemoveWhere(n => n.Frozen);
                foreach (var node in frozenNodes)
                {
                    node.Frozen = true;
                }
                
                // Requests that still have time left get another step registered.
                if (requestsList.Count > 0)
                {
                    FastForwardFromRequests(game);
                }

                // The completion action unfreezes only the nodes this step froze, then notifies
                // the requests that finished in this step.
                return (minDelta, () =>
                {
                    foreach (var node in frozenNodes)
                    {
                        node.Frozen = false;
                    }
                    foreach (var request in finishedRequests)
                    {
                        request.OnDone?.Invoke();
                    }
                });
            });
        }
    }
}
