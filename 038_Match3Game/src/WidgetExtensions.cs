/*
 * Extension helpers for the Lime node tree that cover text fitting, marker-based animation
 * control, child reordering, null-tolerant lookups, bounding boxes and a blend from a pose to an
 * animation marker. Most helpers are independent one-liners, but the blend path is a chain:
 * BlendToAnimationTask picks a 2D or 3D routine, the 2D routine samples the target pose through
 * ApplyAnimationImmediately and BonesHack, and the 3D routine reads keyframes through
 * InterpolateAnimator. The bounding-box helpers work the same way, with
 * CalcAABBConsideringChildren seeding an empty rectangle that IncludePoint grows while the
 * recursive helper walks visible children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lime;

namespace Match3.Game
{
    public static class WidgetExtensions
    {
        /// <summary>
        /// Returns null rather than throwing when the widget is not a TType, so callers can chain a
        /// null check.
        /// </summary>
        public static TType As<TType>(this Widget obj) where TType : class => obj as TType;

        /// <summary>
        /// Size times Scale, computed locally; rotation and the scales of ancestors are not taken
        /// into account.
        /// </summary>
        public static Vector2 CalcActualSize(this Widget widget)
        {
            return widget.Size * widget.Scale;
        }
        
        public static void SetTextAndMinify(this IText iText, string text)
        {
            iText.Text = text;
            iText.OverflowMode = TextOverflowMode.Minify;
        }

        public static void Minify(this IText iText)
        {
            iText.OverflowMode = TextOverflowMode.Minify;
        }

        /// <summary>
        /// Measures the current text first and calls the fitting routine only when it is wider than
        /// maxWidth, so text that already fits keeps its font height.
        /// </summary>
        public static void FitTextIfItOverflows(this SimpleText field, float maxWidth, float minFontHeight)
        {
            float width = field.MeasureText().Width;
            if (width > maxWidth)
            {
                field.FitTextInsideWidgetArea(minFontHeight);
            }
        }
        
        /// <summary>
        /// Starts the animation from the given marker and returns the same node so calls can be
        /// chained.
        /// </summary>
        public static Node RunAnimationAndReturn(this Node node, string animation)
        {
            node.RunAnimation(animation, null);
            return node;
        }

        /// <summary>
        /// Checks the mouse against the rectangle from (0,0) to Size in the widget's own
        /// coordinates, so scale, rotation and position are already handled by LocalMousePosition.
        /// </summary>
        public static bool IsMouseInWidgetSpace(this Widget widget)
        {
            Rectangle area = new Rectangle(Vector2.Zero, widget.Size);
            return area.Contains(widget.LocalMousePosition());
        }

        public static Button Button(this Node node, string id) => node.Find<Button>(id);

        public static Image Image(this Node node, string id) => node.Find<Image>(id);

        /// <summary>
        /// Set node time from one marker to another. 
        /// </summary>
        /// <param name="node">Any node that have animation that has markers with names: 
        /// start and end</param>
        /// <param name="start">The name of the initial marker.</param>
        /// <param name="end">The name of the final marker.</param>
        /// <param name="value">Interpolation factor between the two markers.</param>
        public static void InterpolateBetweenMarkers(this Node node, string start, string end, float value)
        {
            // Both markers are looked up in the default animation, and the factor is applied with
            // Lime's amount-first Lerp: value 0.25 between markers at 1s and 3s gives time 1.5s.
            Marker from = node.DefaultAnimation.Markers.Find(start);
            Marker to = node.DefaultAnimation.Markers.Find(end);
            node.DefaultAnimation.Time = Mathf.Lerp(value, (float)from.Time, (float)to.Time);
        }

        /// <summary>
        /// Maps value within [0, maxValue] onto the time span between two markers of the default
        /// animation.
        /// </summary>
        public static void SetAnimationTime(this Widget widget, string markerFrom, string markerTo, float value,
            float maxValue)
        {
            double timeMarkerFrom = widget.DefaultAnimation.Markers.Find(markerFrom).Time;
            double timeMarkerTo = widget.DefaultAnimation.Markers.Find(markerTo).Time;
            // Example: markers at 1.0s and 3.0s with value 5 and maxValue 10 give 1.0 + 0.5 * 2.0
            // = 2.0s; a maxValue of zero makes the fraction non-finite.
            widget.DefaultAnimation.Time = timeMarkerFrom + value / maxValue * (timeMarkerTo - timeMarkerFrom);
        }

        /// <summary>
        /// Restarts nothing if the requested animation is already current; the return value tells
        /// the caller whether a new run was started.
        /// </summary>
        public static bool SwitchAnimation(this Node node, string animation)
        {
            if (node.CurrentAnimation != animation)
            {
                node.RunAnimation(animation, null);
                return true;
            }

            return false;
        }

        public static bool IsAnimationBeforeMarker(this Node node, string markerId)
        {
            var marker = node.DefaultAnimation.Markers.Find(markerId);
            // Time is converted to frames before comparing, so the test is against the marker's
            // frame index; this is the exact complement of HasAnimationPassedMarker.
            return AnimationUtils.SecondsToFrames(node.DefaultAnimation.Time) < marker.Frame;
        }

        public static bool HasAnimationPassedMarker(this Node node, string markerId)
        {
            var marker = node.DefaultAnimation.Markers.Find(markerId);
            return AnimationUtils.SecondsToFrames(node.DefaultAnimation.Time) >= marker.Frame;
        }

        /// <summary>
        /// Estimate time in seconds till next animation stop
        /// </summary>
        public static double EstimateRunTime(this Node node)
        {
            var anim = node.DefaultAnimation;
            if (!anim.IsRunning)
            {
                // A stopped animation has no remaining run time.
                return 0;
            }

            foreach (var marker in anim.Markers)
            {
                if (marker.Time >= anim.Time)
                {
                    // A jump marker loops or redirects playback, so no finite stop time can be
                    // predicted.
                    if (marker.Action == MarkerAction.Jump)
                    {
                        return double.MaxValue;
                    }

                    // Play markers do not halt playback and are skipped; any other action is
                    // treated as the stopping point.
                    if (marker.Action != MarkerAction.Play)
                    {
                        double runtime = marker.Time - anim.Time;
                        if (node is Frame)
                        {
                            // Frames can play faster or slower than real time, so the remaining
                            // animation time is divided by their speed: 2s remaining at speed 2 is
                            // 1s.
                            runtime /= (node as Frame).AnimationSpeed;
                        }

                        return runtime;
                    }
                }
            }

            // No stopping marker lies ahead, so the animation is treated as running indefinitely.
            return double.MaxValue;
        }

        public static void InsertAfter(this Node widget, Node target)
        {
            // Unlinking before reading the target's index matters: if the moved node was an
            // earlier sibling, removing it shifts the target down by one, and the index must
            // reflect the list after removal.
            widget.Unlink();
            var parent = target.Parent;
            parent.Nodes.Insert(parent.Nodes.IndexOf(target) + 1, widget);
        }

        public static void InsertBefore(this Node widget, Node target)
        {
            // Same unlink-first order as InsertAfter, so the index is taken from the list without
            // the moved node.
            widget.Unlink();
            var parent = target.Parent;
            parent.Nodes.Insert(parent.Nodes.IndexOf(target), widget);
        }

        /// <summary>
        /// Depth-first, pre-order walk that yields every descendant of type T, optionally only
        /// those whose Id equals id; a null id matches any Id.
        /// </summary>
        public static IEnumerable<T> DescendantsOf<T>(this Node root, string id = null) where T : Node
        {
            foreach (var child in root.Nodes)
            {
                if (child is T item && (id == null || item.Id == id)) 
                {
                    yield return item;
                }

                // Recursion goes into every child with children, including children that did not
                // match, so matches nested under non-matching nodes are still found.
                if (child.Nodes.Count > 0)
                {
                    foreach (var descendant in DescendantsOf<T>(child, id))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the root itself first, then the engine's own Descendants sequence.
        /// </summary>
        public static IEnumerable<Node> SameAndDescendants(this Node root)
        {
            yield return root;

            foreach (var item in root.Descendants)
            {
                yield return item;
            }
        }

        /// <summary>
        /// The clone is inserted directly after the original in the same parent, so it draws in the
        /// same place in the sibling order; the node must have a parent.
        /// </summary>
        public static Node CloneInplace(this Node node)
        {
            Node cloned = node.Clone();
            int index = node.Parent.Nodes.IndexOf(node);
            node.Parent.Nodes.Insert(index + 1, cloned);
            return cloned;
        }

        /// <summary>
        /// Does nothing when no node with that id exists or it is not a widget; when found, the
        /// assignment replaces any handler already set on Clicked.
        /// </summary>
        public static void SafeClicked(this Node root, string btnName, Action clicked)
        {
            if (root.TryFindNode(btnName) is Widget btn)
            {
                btn.Clicked = clicked;
            }
        }

        /// <summary>
        /// Only Button nodes are affected; other node types with the same id are ignored.
        /// </summary>
        public static void SafeEnabled(this Node root, string btnName, bool value)
        {
            if (root.TryFindNode(btnName) is Button btn)
            {
                btn.Enabled = value;
            }
        }

        /// <summary>
        /// Scales the widget uniformly by the smaller of the width and height ratios so it fits
        /// inside its parent without distortion, then positions it by its pivot within the parent.
        /// </summary>
        public static void FitToContainer(this Widget widget)
        {
            Widget parent = widget.Parent.AsWidget;
            float sx = (float)parent.Width / widget.Width;
            float sy = (float)parent.Height / widget.Height;
            // Example: parent 200x100 and widget 100x100 give sx 2 and sy 1, so the scale is 1 and
            // the height fills exactly.
            float s = Math.Min((float)sx, (float)sy);
            widget.Scale = Vector2.One * s;
            // With a pivot of (0.5, 0.5) this places the widget at the parent's centre.
            widget.Position = widget.Pivot * parent.Size;
        }

        /// <summary>
        /// Squeezes a single-line text horizontally instead of wrapping it, and shrinks the height
        /// by a smaller amount controlled by heightScaleFactor.
        /// </summary>
        public static void RescaleToFitWidth(this Widget textWidget, float heightScaleFactor = 0.5f)
        {
            float uninfluencedWidth = textWidget.Width;
            // A very wide temporary width lets MeasureText report the unwrapped text size; the
            // original width is restored or replaced below.
            textWidget.Width = 9999;
            Vector2 desiredSize = (textWidget as IText).MeasureText().Size;
            
            if (desiredSize.X > uninfluencedWidth)
            {
                // The extra 20 units give the widened text some margin so it does not wrap again
                // at the new width.
                textWidget.Width = desiredSize.X + 20;
                float scaleX = uninfluencedWidth / desiredSize.X;
                // Lime's Lerp takes the amount first, so this is 1 + heightScaleFactor * (scaleX -
                // 1): original width 100 and desired width 200 give scaleX 0.5 and, with the
                // default factor 0.5, scaleY 0.75.
                float scaleY = Mathf.Lerp(heightScaleFactor, 1, scaleX);
                textWidget.Scale = new Vector2(scaleX, scaleY);
            }
            else
            {
                textWidget.Width = uninfluencedWidth;
            }
        }

        /// <summary>
        /// Follows path segment by segment, looking each id up under the node found for the
        /// previous one, and returns null on a null root, an empty path or any missing step.
        /// </summary>
        public static Widget FindSafe(this Node root, params string[] path)
        {
            if (root == null || path.Length == 0)
            {
                return null;
            }

            for (int i = 0; i < path.Length; i++)
            {
                string node = path[i];
                root = root.TryFindNode(node);
                if (root == null)
                {
                    return null;
                }
            }

            // The final node is returned through AsWidget, so the caller gets a Widget view of
            // whatever the last segment named.
            return root.AsWidget;
        }

        public static Vector2 CalcCenterInSpaceOf(this Widget widget, Widget container)
        {
            // The transition matrix maps the widget's local coordinates into the container's, so
            // transforming half of Size gives the widget's centre as seen by the container.
            var widgetSpaceTransition = widget.CalcTransitionToSpaceOf(container);
            return widgetSpaceTransition.TransformVector(widget.Size * 0.5f);
        }

        public static bool IsDescendantOf(this Node self, Node ancestor)
        {
            // Starts from the parent, so a node is not reported as a descendant of itself.
            for (var node = self.Parent; node != null; node = node.Parent)
            {
                if (node == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Nothing is captured immediately: the work is handed to a presenter attached after root's
        /// rendering, and the bitmap reaches the caller only through the action.
        /// </summary>
        public static void GetBitmap(this Widget widget, Widget root, Action<Bitmap> action)
        {
            var presenter = new GetBitmapPresenter(widget, action);
            root.CompoundPostPresenter.Add(presenter);
        }

        /// <summary>
        /// Moves <see cref="Node"/> to foreground (first child).
        /// </summary>
        public static void MoveToForeground(this Node node)
        {
            // A node without a parent is left untouched; otherwise it becomes child 0, which Lime
            // draws on top of its siblings.
            var nodeParent = node.Parent;
            if (nodeParent != null)
            {
                node.Unlink();
                nodeParent.Nodes.Insert(0, node);
            }
        }
        
        /// <summary>
        /// Blends a node from its current pose to the pose at markerId over time seconds, picking
        /// the 3D routine for Node3D roots and the 2D routine for everything else, and yields that
        /// routine for the task runner to execute.
        /// </summary>
        public static IEnumerator<object> BlendToAnimationTask(
            this Node node,
            Lime.Animation animation,
            string markerId,
            double time = 0.1,
            bool requiredPlay = false,
            params Node[] ignoredNodes)
        {
            if (node is Node3D node3d)
            {
                yield return Blend3DToAnimationTask(node3d, animation, markerId, time, requiredPlay, ignoredNodes);
            }
            else
            {
                yield return Blend2DToAnimationTask(node, animation, markerId, time, requiredPlay, ignoredNodes);
            }
        }

        private static IEnumerator<object> Blend2DToAnimationTask(
             Node node,
             Lime.Animation animation,
             string markerId,
             double time = 0.1,
             bool requiredPlay = false,
             params Node[] ignoredNodes)
        {
            // Particle nodes are excluded by exact type match, so their state is neither recorded
            // nor overwritten during the blend.
            var nodesTypeIgnoreBlend = new List<Type> {typeof(ParticleEmitter), typeof(ParticlesMagnet), typeof(ParticleModifier)};
            // Each current/wanted list pair is filled by the same loop over the same nodes list,
            // so index i in both refers to the same node; this alignment is what the blend loop
            // relies on.
            var bonesCurrentState = new List<Tuple<Bone, Vector2, float>>();
            var boneWantedState = new List<Tuple<Bone, Vector2, float>>();
            var pointCurrentState = new List<Tuple<DistortionMeshPoint, Vector2, Color4>>();
            var pointWantedState = new List<Tuple<DistortionMeshPoint, Vector2, Color4>>();
            var widgetCurrentState =
                new List<Tuple<Widget, Vector2, Vector2, Vector2, float, Color4>>();
            var widgetWantedState =
                new List<Tuple<Widget, Vector2, Vector2, Vector2, float, Color4>>();
            var modelNodeCurrentState = new List<Tuple<Node3D, Vector3, Vector3, Quaternion>>();
            var modelNodeWantedState = new List<Tuple<Node3D, Vector3, Vector3, Quaternion>>();
            bool isBonesInNode = false;

            // Filter nodes
            List<Node> nodes = node.Descendants.ToList();

            foreach (var ignoredNode in ignoredNodes)
            {
                nodes.Remove(ignoredNode);
            }

            // Iterates backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                if (nodesTypeIgnoreBlend.Any((nodeType) => nodes[i].GetType() == nodeType))
                {
                    nodes.RemoveAt(i);
                }
            }

            // Copy function
            var copyCurrentAnimatorsState = new Action<List<Tuple<Widget, Vector2, Vector2, Vector2, float, Color4>>,
                List<Tuple<DistortionMeshPoint, Vector2, Color4>>, List<Tuple<Bone, Vector2, float>>,
                List<Tuple<Node3D, Vector3, Vector3, Quaternion>>>((ws, ps, bs, ms) =>
            {
                foreach (var node in nodes)
                {
                    var widget = node as Widget;
                    var distortionMeshWidget = node as DistortionMeshPoint;
                    var bone = node as Bone;
                    var node3d = node as Node3D;

                    // Each node goes into at most one list, chosen in the order widget, mesh
                    // point, bone, 3D node. Rotations are wrapped to [0, 360) so interpolateAngle
                    // can choose the short way round.
                    if (widget != null)
                    {
                        ws.Add(new Tuple<Widget, Vector2, Vector2, Vector2, float, Color4>(widget,
                            widget.Position, widget.Scale, widget.Size, Mathf.Wrap360(widget.Rotation), widget.Color));
                    }
                    else if (distortionMeshWidget != null)
                    {
                        ps.Add(new Tuple<DistortionMeshPoint, Vector2, Color4>(distortionMeshWidget,
                            distortionMeshWidget.Position, distortionMeshWidget.Color));
                    }
                    else if (bone != null)
                    {
                        // Captured by the lambda, so the flag set during the first copy is also in
                        // effect for the later BonesHack calls.
                        isBonesInNode = true;
                        bs.Add(new Tuple<Bone, Vector2, float>(bone, bone.Position, Mathf.Wrap360((bone.Rotation))));
                    }
                    else if (node3d != null)
                    {
                        ms.Add(new Tuple<Node3D, Vector3, Vector3, Quaternion>(node3d, node3d.Position, node3d.Scale,
                            node3d.Rotation));
                    }
                }
            });


            // Copy current states
            copyCurrentAnimatorsState(widgetCurrentState, pointCurrentState, bonesCurrentState, modelNodeCurrentState);

            // Reset times and stop animations
            nodes.ForEach((d) => d.DefaultAnimation.Time = 0);
            // Every descendant animation is rewound and stopped so that only the requested
            // animation contributes to the sampled target pose.
            nodes.ForEach((d) => d.DefaultAnimation.IsRunning = false);

            // Run animation and get wanted states
            animation.Run(markerId);
            if (isBonesInNode)
            {
                // Bones are only resolved by updates, so the zero-time updates make their effect
                // visible before the target pose is read.
                node.BonesHack();
            }

            // Applies the just-started animation to the tree at once, so the second copy records
            // the pose at the marker rather than the old pose.
            node.ApplyAnimationImmediately(animation, true, true);
            copyCurrentAnimatorsState(widgetWantedState, pointWantedState, boneWantedState, modelNodeWantedState);

            // Return current states
            nodes.ForEach((d) => d.DefaultAnimation.Time = 0);
            nodes.ForEach((d) => d.DefaultAnimation.IsRunning = false);
            // Everything is stopped again so no animation runs over the values the blend writes
            // frame by frame.
            node.DefaultAnimation.IsRunning = false;

            // Temporary delete animators
            var animators = new List<Tuple<Node, List<IAnimator>>>();
            // The try/finally makes sure detached animators are restored even when the task is
            // cancelled and its enumerator disposed partway through the blend.
            try
            {
                foreach (var n in nodes)
                {
                    var detachedAnimators = new List<IAnimator>();
                    IAnimator a;
                    if (n.Animators.TryFind("Position", out a))
                    {
                        detachedAnimators.Add(a);
                    }
                    
                    if (n.Animators.TryFind("Scale", out a))
                    {
                        detachedAnimators.Add(a);
                    }

                    if (n.Animators.TryFind("Size", out a))
                    {
                        detachedAnimators.Add(a);
                    }
                    
                    if (n.Animators.TryFind("Rotation", out a))
                    {
                        detachedAnimators.Add(a);
                    }
                    
                    if (n.Animators.TryFind("Color", out a))
                    {
                        detachedAnimators.Add(a);
                    }
                    
                    animators.Add(new Tuple<Node, List<IAnimator>>(n, detachedAnimators));
                    
                    // These animators are removed so they cannot overwrite the interpolated
                    // Position, Scale, Size, Rotation and Color while the blend runs.
                    detachedAnimators.ForEach((animator) => n.Animators.Remove(animator));
                }

                // Interpolation
                Func<float, float, float, float> interpolateAngle = (float v1, float v2, float t) =>
                {
                    // Interpolates angles along the shorter arc: from 350 to 10, delta -340
                    // becomes -1 * (340 - 360) = 20, so the angle moves 350 to 370 instead of
                    // sweeping back 340 degrees.
                    var delta = v2 - v1;
                    if (Mathf.Abs(delta) > 180)
                    {
                        delta = Mathf.Sign(delta) * (Mathf.Abs(delta) - 360);
                    }

                    return v1 + delta * t;
                };

                // SinMotion yields a blend factor per frame over the given duration; each yield
                // below hands control back until the next frame.
                foreach (var blend in Task.SinMotion((float) time))
                {
                    for (int i = 0; i < widgetCurrentState.Count; i++)
                    {
                        var currentState = widgetCurrentState[i];
                        var wantedState = widgetWantedState[i];
                        var output = currentState.Item1;
                        output.Position = Vector2.Lerp(blend, currentState.Item2, wantedState.Item2);
                        output.Scale = Vector2.Lerp(blend, currentState.Item3, wantedState.Item3);
                        output.Size = Vector2.Lerp(blend, currentState.Item4, wantedState.Item4);
                        output.Rotation =
                            interpolateAngle(currentState.Item5, wantedState.Item5, blend);
                        output.Color = Lime.Color4.Lerp(blend, currentState.Item6, wantedState.Item6);
                    }

                    for (int i = 0; i < pointCurrentState.Count; i++)
                    {
                        var currentState = pointCurrentState[i];
                        var wantedState = pointWantedState[i];
                        var output = currentState.Item1;
                        output.Position = Vector2.Lerp(blend, currentState.Item2, wantedState.Item2);
                        output.Color = Lime.Color4.Lerp(blend, currentState.Item3, wantedState.Item3);
                    }

                    for (int i = 0; i < bonesCurrentState.Count; i++)
                    {
                        var currentState = bonesCurrentState[i];
                        var wantedState = boneWantedState[i];
                        var output = currentState.Item1;
                        output.Position = Vector2.Lerp(blend, currentState.Item2, wantedState.Item2);
                        output.Rotation = interpolateAngle(currentState.Item3, wantedState.Item3, blend);
                    }

                    for (int i = 0; i < modelNodeCurrentState.Count; i++)
                    {
                        var currentState = modelNodeCurrentState[i];
                        var wantedState = modelNodeWantedState[i];
                        var output = currentState.Item1;
                        output.Position = Vector3.Lerp(blend, currentState.Item2, wantedState.Item2);
                        output.Scale = Vector3.Lerp(blend, currentState.Item3, wantedState.Item3);
                        // 3D rotations use spherical interpolation so the in-between orientations
                        // stay valid.
                        output.Rotation = Quaternion.Slerp(currentState.Item4, wantedState.Item4, blend);
                    }

                    if (isBonesInNode)
                    {
                        // Bone arrays need updates to reflect the new bone positions on every
                        // frame of the blend.
                        node.BonesHack();
                    }

                    yield return null;
                }
            }
            finally
            {
                // Return animators
                foreach (var tupleAnimator in animators)
                {
                    tupleAnimator.Item2.ForEach((animator) => tupleAnimator.Item1.Animators.Add(animator));
                }
            }

            // Optionally starts the real animation from the marker once the pose has been reached,
            // with animators already restored by the finally block.
            if (requiredPlay)
            {
                animation.Run(markerId);
            }
        }

        /// <summary>
        /// Samples an animator at frame from its keyframes, interpolating between the last key at
        /// or before the frame and the first key at or after it; returns null when there are no
        /// keys.
        /// </summary>
        private static T? InterpolateAnimator<T>(Animator<T> animator, int frame, Func<T, T, float, T> interpolator) where T : struct
        {
            var keyframes = animator.ReadonlyKeys;
            var index1 = animator.ReadonlyKeys.FindLastIndex((k) => k.Frame <= frame);
            var index2 = animator.ReadonlyKeys.FindIndex((k) => k.Frame >= frame);
            
            if (index1 == -1 && index2 == -1)
            {
                return null;
            }
            else if (index2 == -1 || index1 == index2)
            {
                return keyframes[index1].Value;
            }
            else if (index1 == -1)
            {
                return keyframes[index2].Value;
            }

            var k1 = keyframes[index1];
            var k2 = keyframes[index2];
            // Example: keys at frames 0 and 10 and frame 4 give the factor 4 / 10 = 0.4 passed to
            // the interpolator.
            var interpolatedValue = interpolator(k1.Value, k2.Value, (frame - k1.Frame) / (float) (k2.Frame - k1.Frame));
            return interpolatedValue;
        }

        private static IEnumerator<object> Blend3DToAnimationTask(
            Node3D node,
            Lime.Animation animation,
            string markerId,
            double time = 0.1,
            bool requiredPlay = false,
            params Node[] ignoredNodes)
        {
            // Meshes with bones in any submesh are skipped, and the root is put first, so every
            // per-item list below shares the same index order.
            var items = node.Descendants.OfType<Node3D>()
                .Where(i => !(i is Mesh3D) || ((Mesh3D) i).Submeshes.All(sm => sm.Bones.Count == 0))
                .ToList();
            items.Insert(0, node);
            var srcPositions = items.Select(i => i.Position).ToList();
            var srcRotations = items.Select(i => i.Rotation).ToList();
            var srcScales = items.Select(i => i.Scale).ToList();
            // Target values come from the animation's keyframes at the marker frame rather than
            // from playing it, so the scene is not disturbed while sampling.
            int targetFrame = animation.Markers[markerId].Frame;
            var dstPositions = items
                .Select(i => i.Animators["Position", animation.Id] as Animator<Vector3>)
                .Select(a => InterpolateAnimator<Vector3>(a, targetFrame, (v0, v1, t) => Vector3.Lerp(t, v0, v1)))
                .ToList();
            var dstRotations = items
                .Select(i => i.Animators["Rotation", animation.Id] as Animator<Quaternion>)
                .Select(a => InterpolateAnimator<Quaternion>(a, targetFrame, Quaternion.Slerp))
                .ToList();
            var dstScales = items
                .Select(i => i.Animators["Scale", animation.Id] as Animator<Vector3>)
                .Select(a => InterpolateAnimator<Vector3>(a, targetFrame, (v0, v1, t) => Vector3.Lerp(t, v0, v1)))
                .ToList();
            // Stopping the animation leaves the writes below as the only source of change to these
            // values during the blend.
            animation.IsRunning = false;
            double timeInterval = 0;
            // The loop runs one more pass once time is reached, with the factor clamped so that
            // the last pass writes a blend factor of exactly 1.
            bool lastPass = false;
            while (!lastPass)
            {
                lastPass = timeInterval >= time;
                // Eased factor sin(min(elapsed / time, 1) * pi / 2): with time 0.1 and 0.05s
                // elapsed it is sin(pi / 4), about 0.707.
                var t = Mathf.Sin((float)Math.Min(timeInterval / time, 1) * Mathf.HalfPi);
                for (int i = 0; i < items.Count; i++)
                {
                    var item = items[i];
                    var srcPosition = srcPositions[i];
                    var srcRotation = srcRotations[i];
                    var srcScale = srcScales[i];
                    var dstPosition = dstPositions[i];
                    var dstRotation = dstRotations[i];
                    var dstScale = dstScales[i];
                    // A property without keyframes in this animation keeps its current value
                    // instead of being blended.
                    if (dstPosition.HasValue)
                    {
                        item.Position = Vector3.Lerp(t, srcPosition, dstPosition.Value);
                    }
                    if (dstRotation.HasValue)
                    {
                        item.Rotation = Quaternion.Slerp(srcRotation, dstRotation.Value, t);
                    }
                    if (dstScale.HasValue)
                    {
                        item.Scale = Vector3.Lerp(t, srcScale, dstScale.Value);
                    }
                }
                // Elapsed time grows by the current task's frame delta; the pass that reaches time
                // sets lastPass, and the clamp makes its factor exactly 1.
                timeInterval += Task.Current.Delta;
                yield return null;
            }
            if (requiredPlay)
            {
                animation.Run(markerId);
            }
        }
        
        /// <summary>
        /// Public entry point: the node's own animators are triggered too, and children are then
        /// processed with their own running animations.
        /// </summary>
        public static void ApplyAnimationImmediately(
            this Node node,
            Lime.Animation animation = null, 
            bool recursively = true,
            bool requiredRunningCheck = true)
        {
            node.ApplyAnimationImmediately(true, animation, recursively, requiredRunningCheck);
        }
        
        private static void ApplyAnimationImmediately(
            this Node node,
            bool requiredTriggerSelf,
            Lime.Animation animation = null, 
            bool recursively = true,
            bool requiredRunningCheck = true)
        {
            // With no animation given, each of the node's animations is processed, skipping those
            // not running when requiredRunningCheck is set.
            if (animation == null)
            {
                foreach (var anim in node.Animations)
                {
                    if (requiredRunningCheck && !anim.IsRunning) continue;
                    InvokeAnimationTriggers(node, anim, requiredTriggerSelf);
                }
            }
            else if (!requiredRunningCheck || animation.IsRunning)
            {
                InvokeAnimationTriggers(node, animation, requiredTriggerSelf);
            }
            if (recursively)
            {
                foreach (var child in node.Nodes)
                {
                    // Recursive calls pass no animation and disable self-triggering, because each
                    // parent already triggers and applies its direct children's animators.
                    child.ApplyAnimationImmediately(false, null, true, requiredRunningCheck);
                }
            }
        }

        /// <summary>
        /// Executes trigger animators bound to this animation at its current frame, on the node
        /// itself when requested and on every direct child.
        /// </summary>
        private static void InvokeAnimationTriggers(Node node, Lime.Animation animation, bool requiredTriggerSelf)
        {
            if (requiredTriggerSelf)
            {
                foreach (var animator in node.Animators)
                {
                    if (!animator.IsTriggerable || animator.AnimationId != animation.Id) continue;
                    animator.ExecuteTrigger(animation.Frame, 0);
                }
            }

            foreach (var child in node.Nodes)
            {
                foreach (var animator in child.Animators)
                {
                    if (!animator.IsTriggerable || animator.AnimationId != animation.Id) continue;
                    animator.ExecuteTrigger(animation.Frame, 0);
                    // Children's animators are also applied at the animation's current time, so
                    // their values are written immediately instead of on the next update.
                    animator.Apply(animation.Time);
                }
            }
        }
        
        /// <summary>
        /// Four zero-time updates are run in a row so bone changes spread through the bone arrays
        /// in child nodes; a single pass is not taken to be enough.
        /// </summary>
        public static void BonesHack(this Node node)
        {
            for (int i = 0; i < 4; i++)
            {
                node.Update(0); // Provide Immediately translations for all BoneArrays in child nodes
            }
        }

        /// <summary>
        /// Pre-order walk of children; with recursively false only direct children are yielded.
        /// </summary>
        public static IEnumerable<Node> SelectAll(this Node node, bool recursively = true)
        {
            foreach (var child in node.Nodes)
            {
                yield return child;
                if (!recursively)
                {
                    continue;
                }
                foreach (var c in child.SelectAll(recursively))
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        ///   Compute ContentsRect including also child widgets
        /// </summary>
        public static Rectangle CalcAABBConsideringChildren(this Widget widget)
        {
            // The starting rectangle has A greater than B, which IncludePoint treats as empty, so
            // the first point sets both edges; if nothing showable is found this inverted
            // rectangle is returned.
            var someHuge = new Rectangle(1, 1, -1, -1);
            // The identity transform leaves the result in the widget's own coordinates, ignoring
            // its position, scale and rotation in its parent.
            var local = CalcAABBConsideringChildrenHelper(widget, Matrix32.Identity, someHuge);

            return local;
        }

        private static Rectangle CalcAABBConsideringChildrenHelper(Widget widget, Matrix32 transform, Rectangle extent)
        {
            // Only these content-drawing types contribute their corners; container widgets add
            // area only through their children.
            bool isShowable = widget is Image ||
                              widget is SimpleText ||
                              widget is DistortionMesh ||
                              widget is NineGrid ||
                              widget is RichText ||
                              widget is Movie;

            if (isShowable)
            {
                // All four corners are transformed, so rotated children still produce a box that
                // encloses them.
                extent = IncludePoint(extent, transform.TransformVector(widget.Size * new Vector2(0.0f, 0.0f)));
                extent = IncludePoint(extent, transform.TransformVector(widget.Size * new Vector2(0.0f, 1.0f)));
                extent = IncludePoint(extent, transform.TransformVector(widget.Size * new Vector2(1.0f, 1.0f)));
                extent = IncludePoint(extent, transform.TransformVector(widget.Size * new Vector2(1.0f, 0.0f)));
            }

            foreach (var node in widget.Nodes)
            {
                var currentWidget = node as Widget;
                // Invisible widgets are skipped along with their whole subtree.
                if (currentWidget != null && currentWidget.Visible)
                {
                    // The child's local-to-parent transform is combined with the accumulated
                    // transform, so nested children end up in the top widget's coordinates.
                    var transform1 = currentWidget.CalcLocalToParentTransform() * transform;
                    extent = CalcAABBConsideringChildrenHelper(currentWidget, transform1, extent);
                }
            }

            return extent;
        }

        private static Rectangle IncludePoint(Rectangle sender, Vector2 point)
        {
            Rectangle rec = sender;
            // Left greater than right marks an empty extent, so the point becomes both edges;
            // otherwise only the edge the point lies beyond moves.
            if (rec.Left > rec.B.X)
            {
                rec.Left = point.X;
                rec.Right = point.X;
            }
            else if (point.X < rec.A.X)
            {
                rec.AX = point.X;
            }
            else if (point.X > rec.B.X)
            {
                rec.BX = point.X;
            }

            // Y is handled on its own in the same way, so a point can widen one axis and not the
            // other.
            if (rec.A.Y > rec.B.Y)
            {
                rec.Top = point.Y;
                rec.Bottom = point.Y;
            }
            else if (point.Y < rec.A.Y)
            {
                rec.AY = point.Y;
            }
            else if (point.Y > rec.B.Y)
            {
                rec.BY = point.Y;
            }

            return rec;
        }

        public static void RunAnimationAndDie(this Node node, string markerId, string animationId = null)
        {
            var anim = node.RunAnimation(markerId, animationId);
            // Schedules the node to unlink itself once the animation has stopped for certain,
            // removing it from the tree after it plays.
            anim.ScheduleAssuredStopped(node.Unlink, true);
        }

        public static void RunAnimationWithDelayAndDie(this Widget widget, float delay, string markerId, string animationId = null)
        {
            // A zero or negative delay runs the animation and removal right away with no task.
            if (delay <= 0)
            {
                widget.RunAnimationAndDie(markerId, animationId);
                return;
            }

            // The widget stays hidden during the delay, and the delay task runs on the parent's
            // tasks; it is shown again just before its animation starts.
            widget.Visible = false;
            widget.Parent.Tasks.Add(Task.Delay(
                delay,
                () =>
                {
                    widget.Visible = true;
                    widget.RunAnimationAndDie(markerId, animationId);
                })
            );
            
        }

        public static void AddHeaderByTemplate(this ListView listView, Widget whereToFindWidget, string headerTemplateName)
        {
            Widget header;
            // The template is cloned so it stays in place for reuse; the copy becomes the first
            // item of the list view, and nothing happens when the template is not found.
            if (whereToFindWidget.TryFind(headerTemplateName, out header))
            {
                listView.Insert(0, header.Clone() as Widget);
            }
        }
    }
}
