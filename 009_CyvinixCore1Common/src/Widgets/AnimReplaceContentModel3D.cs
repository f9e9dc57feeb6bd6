/*
 * A Model3D whose content file is an animatable property. A change to AnimContentsPath goes
 * through the Animated component's callback into fillStateHelper.ModelChanged, and the helper was
 * built with FillStateInner as its fill routine. FillStateInner copies the path into ContentsPath,
 * loads the external scenes and then runs the stored trigger again. The helper is started in
 * OnBuilt, and OnTrigger keeps each trigger in the pending fields until the next fill run clears
 * them.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Widgets
{
	[TangerineRegisterNode()]
	[TangerineMenuPath("Custom/Animable/")]
	[TangerineNodeBuilder("BuildForTangerine")]
	public class AnimReplaceContentModel3D : Model3D, IPropertyLocker
	{
		private readonly Animated<AnimReplaceContentModel3D> animatableNodeBehaviour;
		private readonly FillStateHelper fillStateHelper;

		/// <summary>
		/// Target path set through AnimContentsPath. It differs from the base ContentsPath until
		/// FillStateInner copies it across.
		/// </summary>
		private string contentsPath;
		

		[YuzuMember]
		[TangerineFileProperty(new[] { "fbx" })]
		public string AnimContentsPath
		{
			get => contentsPath;
			[Obsolete("Yuzu Only")]
			set => animatableNodeBehaviour.SetAnimatedField(ref contentsPath, in value);
		}

		private bool isFillStateSuppressed;
		
		/// <summary>
		/// The last trigger received, kept so that FillStateInner can run it again after a swap. A
		/// null pending value means there is nothing to replay.
		/// </summary>
		private string pendingTriggerProperty;
		private object pendingTriggerValue;
		private double pendingTriggerTimeCorrection;

		public AnimReplaceContentModel3D()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
			animatableNodeBehaviour = new Animated<AnimReplaceContentModel3D>(() => fillStateHelper.ModelChanged(null));
			Components.Add(animatableNodeBehaviour);
		}

		/// <summary>
		/// base.OnTrigger acts at once on the current content. The same arguments are then stored,
		/// and the Animated component is notified of the change.
		/// </summary>
		public override void OnTrigger(string property, object value, double animationTimeCorrection = 0)
		{
			base.OnTrigger(property, value, animationTimeCorrection);
			pendingTriggerProperty = property;
			pendingTriggerValue = value;
			pendingTriggerTimeCorrection = animationTimeCorrection;
			animatableNodeBehaviour.NotifyAnimatedPropertyChanged();
		}
		
		protected override void OnBuilt()
		{
			base.OnBuilt();

			// Guarded by IsStarted, so repeated OnBuilt calls start the helper only once.
			if (!fillStateHelper.IsStarted)
				fillStateHelper.Start();
		}

		protected virtual void FillStateInner(bool animated)
		{
			try
			{
				// There is nothing to do when no path is set, a swap is already running, or the
				// target is already loaded. For example, contentsPath "a.fbx" with ContentsPath
				// "a.fbx" returns here.
				if (string.IsNullOrEmpty(contentsPath) || isFillStateSuppressed || ContentsPath == contentsPath)
					return;

				// Set before ContentsPath changes, so a nested call reached during the swap stops
				// at the check above.
				isFillStateSuppressed = true;

				try
				{
					ContentsPath = contentsPath;

					this.LoadExternalScenes();
					
					// The trigger is replayed only after LoadExternalScenes, so it is applied to
					// the scenes just loaded.
					if (pendingTriggerValue != null)
						base.OnTrigger(pendingTriggerProperty, pendingTriggerValue, pendingTriggerTimeCorrection);
				}
				finally
				{
					// The flag is cleared even if loading throws; the trigger is cleared in every case.
					isFillStateSuppressed = false;
				}
			}
			finally
			{
				pendingTriggerProperty = null;
				pendingTriggerValue = null;
				pendingTriggerTimeCorrection = 0;
			}
		}

		private void BuildForTangerine()
		{
			NotifyOnBuilt();
		}
		
		/// <summary>
		/// ContentsPath is reported as locked for both internal and external callers; every other
		/// property is unlocked.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			switch (propertyName)
			{
				case nameof(ContentsPath):
					return true;
			}

			return false;
		}
	}
}
