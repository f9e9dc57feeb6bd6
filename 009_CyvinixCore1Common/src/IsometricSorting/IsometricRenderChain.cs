/*
 * Depth-sorts isometric members drawn while a host is active, then emits them into the host's
 * render chain in dependency order. IsometricHostRenderChainBuilder wraps a normal builder: it
 * begins its host on the Global singleton, runs the wrapped builder (members register through
 * Global.AddMember), then finishes the host. Finishing runs Flush, which tests dirty members
 * pairwise, records "A is behind B" links in a shared dependency map and orders members by a
 * depth-first walk. Only one host is active at a time; a nested host whose BeginHost fails simply
 * lets its members join the outer host.
 */
using System;
using System.Collections.Generic;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.IsometricSorting
{
    /// <summary>
    /// Promises client IsometricMember will be added in sorted list
    /// </summary>
    public class IsometricHost
    {
        /// <summary>
        /// Queried each time IsDebugMode is read, so debug output can be switched between frames.
        /// </summary>
        public interface IDebugModeProvider
        {
            bool IsIsometricHostDebugMode();
        }

        /// <summary>
        /// Process-wide singleton holding at most one active host plus the fixation transform state
        /// handed to members.
        /// </summary>
        public class Global
        {
            public static readonly Global Instance = new Global();

            public IDebugModeProvider DebugModeProvider;

            private IsometricHost activeHost;
            /// <summary>
            /// Inverse of the fixation transform, computed once per BeginHost and passed to every
            /// member added during that host's frame.
            /// </summary>
            private Matrix32? activeFixationLocalToWorldTransformInverse;
            private Func<Matrix32?> fixationLocalToWorldTransformProvider;
            
            /// <summary>
            /// Write-once: a second assignment after a non-null value throws, so the provider is
            /// fixed for the rest of the process.
            /// </summary>
            public Func<Matrix32?> FixationLocalToWorldTransformProvider
            {
                set
                {
                    if (fixationLocalToWorldTransformProvider != null)
                    {
                        throw new Exception("Oops!");
                    }

                    fixationLocalToWorldTransformProvider = value;
                }
            }

            public bool IsDebugMode => DebugModeProvider?.IsIsometricHostDebugMode() ?? false;

            private Global()
            {
            }

            /// <summary>
            /// Fails without side effects while another host is active. Otherwise it activates the
            /// host, caches the inverse fixation transform (null if there is no provider or it
            /// returns null) and bumps the host's frame version through Prepare.
            /// </summary>
            public bool BeginHost(IsometricHost host, RenderChain renderChain)
            {
                if (activeHost != null)
                {
                    return false;
                }

                activeHost = host;
                activeFixationLocalToWorldTransformInverse = fixationLocalToWorldTransformProvider?.Invoke()?.CalcInversed();
                activeHost.Prepare(renderChain);

                return true;
            }

            /// <summary>
            /// A call from any host other than the active one is ignored, so an inner builder whose
            /// BeginHost failed cannot flush the outer host.
            /// </summary>
            public void FinishHost(IsometricHost host)
            {
                if (activeHost != host)
                {
                    // запросивший остановку хост не активный, ничего не делаем
                    return;
                }

                activeHost.Flush();
                activeHost = null;
            }

            public bool AddMember(
                IsometricMember member,
                RenderChain selfRenderChain,
                out int activeFrameVersion,
                out IDictionary<IsometricMember, List<IsometricMember>> hostDependency,
                out Matrix32? fixationLocalToWorldTransformInverse)
            {
                // With no active host, the member goes unsorted into its own render chain. Version
                // -1 never matches a host version, which starts at 1 and is incremented before
                // use.
                if (activeHost == null)
                {
                    member.Chainable.AddToIsometricRenderChain(selfRenderChain);
                    activeFrameVersion = -1;
                    hostDependency = null;
                    fixationLocalToWorldTransformInverse = null;
                    return false;
                }

                activeFrameVersion = activeHost.currentFrameVersion;
                hostDependency = activeHost.dependency;
                fixationLocalToWorldTransformInverse = activeFixationLocalToWorldTransformInverse;
                // True only when the member was queued for sorting; false when a running flush
                // emitted it at once.
                return activeHost.AddMember(member);
            }
        }

        /// <summary>
        /// Maps a member B to the members found behind B (drawn before it in the walk). Flush does
        /// not clear it; members receive it through CheckHost and AddMember.
        /// </summary>
        private readonly SortedDictionary<IsometricMember, List<IsometricMember>> dependency =
            new SortedDictionary<IsometricMember, List<IsometricMember>>();

        private RenderChain renderChain;
        /// <summary>
        /// Last frame's members; swapped with activeRenderList at the end of each Flush so neither
        /// list is reallocated.
        /// </summary>
        private List<IsometricMember> previousRenderList = new List<IsometricMember>();
        private List<IsometricMember> activeRenderList = new List<IsometricMember>();
        private readonly List<IsometricMember> drawList = new List<IsometricMember>();
        /// <summary>
        /// Starts at 1, so the first Prepare makes the first real frame version 2.
        /// </summary>
        private int currentFrameVersion = 1;
        /// <summary>
        /// Set only while Flush runs; members added then bypass sorting (see AddMember).
        /// </summary>
        private bool flushActive;

        private void Prepare(RenderChain renderChain)
        {
            this.renderChain = renderChain;
            currentFrameVersion++;
        }

        private void Flush()
        {
            flushActive = true;

            HashSet<IsometricMember> debugMembers = null;
            if (Global.Instance.IsDebugMode)
            {
                debugMembers = new HashSet<IsometricMember>();
            }
            
            // Members from the previous frame are checked against the new version and map before
            // the current members are compared.
            for (int i = previousRenderList.Count - 1; i >= 0; i--)
            {
                var member = previousRenderList[i];
                member.CheckHost(currentFrameVersion, dependency);
            }

            var count = activeRenderList.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                var member1 = activeRenderList[i];
                member1.CheckHost(currentFrameVersion, dependency);
                // Clean members are skipped as the outer member but can still be compared as
                // member2 for a dirty one.
                if (!member1.IsDirty)
                {
                    continue;
                }
                member1.BeginProvidingBehindOf();

                debugMembers?.Add(member1);

                for (int j = count - 1; j >= 0; j--)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    var member2 = activeRenderList[j];

                    // The reverse test is done here only when member2 is clean; a dirty member2
                    // runs its own outer pass, which tests (member2, member1) itself.
                    if (!TryPlaceBehind(member1, member2))
                    {
                        if (!member2.IsDirty)
                        {
                            TryPlaceBehind(member2, member1);
                        }
                    }
                }
            }

            // Keys are walked in SortedDictionary order, and each unvisited key starts a
            // depth-first placement.
            foreach (var member in dependency.Keys)
            {
                if (!member.Visited)
                {
                    PlaceDependently(member, dependency, drawList);
                }
            }
            // Active members the walk never reached are appended, last-added first.
            for (var i = activeRenderList.Count - 1; i >= 0; i--)
            {
                var member = activeRenderList[i];
                if (!member.Visited)
                {
                    drawList.Add(member);
                }
            }

            // drawList is walked from its end, so the last placed member is added to the render
            // chain first; in debug mode, each member's debug output goes in just before it.
            for (var i = drawList.Count - 1; i >= 0; i--)
            {
                var member = drawList[i];
                if (debugMembers != null)
                {
                    member.Chainable.AddDebugToIsometricRenderChain(renderChain, debugMembers.Contains(member), member.UndefinedSortingType);
                }
                member.Chainable.AddToIsometricRenderChain(renderChain);
            }

            drawList.Clear();

            flushActive = false;

            // swap lists
            var temporary = activeRenderList;
            activeRenderList = previousRenderList;
            previousRenderList = temporary;
            activeRenderList.Clear();
        }

        /// <summary>
        /// Returns true whenever A is behind B, even if the link already existed. The Contains
        /// check keeps links unique, so ProvideBehindOf is called once per new link.
        /// </summary>
        private bool TryPlaceBehind(IsometricMember objA, IsometricMember objB)
        {
            if (!objA.IsBehindOf(objB))
            {
                return false;
            }

            if (!dependency.TryGetValue(objB, out var child))
            {
                child = new List<IsometricMember>();
                dependency[objB] = child;
            }
            if (!child.Contains(objA))
            {
                child.Add(objA);
                objA.ProvideBehindOf(objB);
            }
            return true;
        }

        /// <summary>
        /// Post-order walk: everything behind obj is added before obj. Visited is set before
        /// recursing, so a cycle stops instead of looping. For example, with B→[A] and A→[C],
        /// visiting B yields C, A, B.
        /// </summary>
        private static void PlaceDependently(
            IsometricMember obj,
            IReadOnlyDictionary<IsometricMember, List<IsometricMember>> dependency,
            ICollection<IsometricMember> drawList)
        {
            obj.Visited = true;
            if (dependency.TryGetValue(obj, out var child))
            {
                foreach (var m in child)
                {
                    if (!m.Visited)
                    {
                        PlaceDependently(m, dependency, drawList);
                    }
                }
            }
            drawList.Add(obj);
        }
        
        /// <summary>
        /// Queues the member for the next Flush, unless a flush is already running.
        /// </summary>
        private bool AddMember(IsometricMember member)
        {
            if (flushActive)
            {
                // если хост уже начал просчет использования сортировок, сразу просчитываем сортировку для объекта
                member.Chainable.AddToIsometricRenderChain(renderChain);
                return false;
            }

            activeRenderList.Add(member);
            return true;
        }
    }

    /// <summary>
    /// Обёртка провоцирующая вызов методов для лекгковесных членов хостов до добавления в итоговый рендер-чейн.
    /// </summary>
    public class IsometricHostRenderChainBuilder : IRenderChainBuilder
    {
        private readonly IRenderChainBuilder targetBuilder;
        private readonly IsometricHost isometricHost;

        /// <summary>
        /// Each wrapper owns its own host, so separate subtrees sort independently unless nested.
        /// </summary>
        public IsometricHostRenderChainBuilder(IRenderChainBuilder targetBuilder)
        {
            this.targetBuilder = targetBuilder;
            isometricHost = new IsometricHost();
        }
        
        public void AddToRenderChain(RenderChain chain)
        {
            // BeginHost fails when an outer host is active; the wrapped builder's members then
            // join the outer host.
            bool hasBegun = IsometricHost.Global.Instance.BeginHost(isometricHost, chain);
            try
            {
                targetBuilder.AddToRenderChain(chain);
            }
            finally
            {
                // Finishing only a host this call began keeps a nested wrapper from flushing the
                // outer host early; finally guarantees the flush even if the wrapped builder
                // throws.
                if (hasBegun)
                {
                    IsometricHost.Global.Instance.FinishHost(isometricHost);
                }
            }
        }

        public IRenderChainBuilder Clone(Node newOwner)
        {
            // The clone wraps the new owner's builder and gets a new host rather than sharing this
            // one.
            return new IsometricHostRenderChainBuilder(newOwner.RenderChainBuilder);
        }
    }
}
