/*
 * A frame linked to a camera in one of two directions. In CameraProxy mode, before late update, it
 * turns its own position and scale into a camera position and zoom and writes them to the camera.
 * In SelfAdjust mode, after late update, it positions and scales itself from the camera.
 * Initialization needs both SetCamera and being in game, in either order, and stores the camera
 * parameters at that moment as the initial ones.
 */
using Cyvinix.Core1.Common.Camera;
using Cyvinix.Core1.Common.CitronLifeCycle;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using System;
using Exception = System.Exception;

namespace Robot.Layer3.Common.CutscenesSystem.CGI
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Cut Scenes/")]
    public class ComputerGeneratedImageryWidget :
        CitronBaseFrame,
        IPropertyLocker
    {

        public enum Behaviour
        {
            CameraProxy,
            SelfAdjust,
            Disabled
        }
        

        /// <summary>
        /// A public field, read at every late update, so a change takes effect at the next one.
        /// Disabled matches neither update hook.
        /// </summary>
        public Behaviour BehaviourMode = Behaviour.SelfAdjust;

        Camera? camera;
        bool isInitialized;
        
        Vector2 initialCameraPosition = Vector2.Zero;
        float initialCameraZoom = 1f;


        public ComputerGeneratedImageryWidget() => Init();

        public ComputerGeneratedImageryWidget(Vector2 position) : base(position) => Init();

        private void Init()
        {
            Anchors = Anchors.Center;
            Rotation = 0f;
            CtorPartial();
        }

        public void SetCamera(Camera camera)
        {
            // A null camera throws here instead of leaving the widget uninitialized.
            this.camera = camera ?? throw new NullReferenceException();
            TryInitialize();
        }

        /**
         * camera == null for using camera referenced in SetCamera
         */
        public void GetCameraParameters(out Vector2 position, out float zoom, Camera externalCamera = null)
        {
            // With an external camera this also works before initialization. zoom is Scale.X, or 1
            // when that is about 0. For example, a viewport of 800x600, Position (100,50), Scale
            // 2, Size 200x100 and Pivot 0.5 give ((400-100)/2+100, (300-50)/2+50) = (250,175).
            var assertedCamera = externalCamera ?? camera;
            if (!isInitialized && assertedCamera == null) {
                throw new Exception("CGIWidget is not initialized, pleas call SetCamera");
            }

            zoom = Scale.X;
            if (zoom.EqualsApproximate(0f)) {
                zoom = 1;
            }

            var pivot = Size * Pivot;
            // This is the inverse of the SelfAdjust formula in OnUpdated, so the two modes agree
            // on how widget and camera correspond. Rotation is ignored.
            position = (-Position + assertedCamera.ViewportSize / 2f) / zoom + pivot;
        }
        
        public void GetInitialCameraParameters(out Vector2 position, out float zoom)
        {
            if (!isInitialized) {
                throw new Exception("CGIWidget is not initialized, pleas call SetCamera");
            }
            
            position = initialCameraPosition;
            zoom = initialCameraZoom;
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
            TryInitialize();
        }
        
        #region Private

        private void OnUpdated(Behaviour allowedBehaviour)
        {
            if (!isInitialized) return;
            // Each late-update hook passes the mode it serves, so only the hook matching
            // BehaviourMode does anything.
            if (allowedBehaviour != BehaviourMode) return;

            switch (BehaviourMode) {
                case Behaviour.CameraProxy: {
                    GetCameraParameters(out var pos, out var z, externalCamera: null);
                    camera.Zoom = z;
                    camera.Position = pos;
                    break;
                }
                case Behaviour.SelfAdjust: {
                    var viewportSize = camera.ViewportSize;

                    // camera.Zoom scales both axes equally.
                    Scale = new Vector2(camera.Zoom, camera.Zoom);

                    var zoom = camera.Zoom;
                    var pivot = Size * Pivot;
                    Position = viewportSize / 2f - ((camera.Position - pivot) * zoom);
                    break;
                }
            }
        }

        protected override void OnInGameChanged()
        {
            base.OnInGameChanged();
            TryInitialize();
        }

        private void TryInitialize()
        {
            if (isInitialized) return;
            if (camera == null) return;
            if (!IsInGamePattern.IsInGame(this)) return;
            
            isInitialized = true;
            // Captured once only. Because isInitialized stays true, later SetCamera calls change
            // the camera but never these initial values.
            GetCameraParameters(out initialCameraPosition, out initialCameraZoom, externalCamera: null);
        }

        #endregion

        #region Attributes

        /// <summary>
        /// CameraProxy writes to the camera in the pre-late-update hook; SelfAdjust reads from it
        /// in the post-late-update hook.
        /// </summary>
        private void CtorPartial()
        {
            Components.Add(new PreLateUpdate<ComputerGeneratedImageryWidget>(delta => OnUpdated(Behaviour.CameraProxy)));
            Components.Add(new PostLateUpdate<ComputerGeneratedImageryWidget>(delta => OnUpdated(Behaviour.SelfAdjust)));
        }

        /// <summary>
        /// Size, Rotation and Anchors are reported as locked. Init fixes Anchors at Center and
        /// Rotation at 0, and the position formulas take no rotation into account.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            switch (propertyName) {
                case nameof(Size):
                case nameof(Rotation):
                case nameof(Anchors): return true;
            }

            return false;
        }

        #endregion
    }
}
