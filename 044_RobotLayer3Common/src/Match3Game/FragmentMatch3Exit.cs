/*
 * Builds the Match-3 exit popup and connects its buttons and loss visuals to an owner-supplied
 * environment. Create runs the private constructor, which stores the environment and hooks the
 * close button to RemoveFromActivity and the exit button to LoseHelper.PerformCommonExit, then
 * hands the instance to Node.Load with the scene asset. After deserialization LoseHelper is
 * initialised with this fragment and environment.OnExitPerformed. The appear, will-disappear and
 * disappear lifecycle calls are then forwarded to it, with the current goal progress items
 * supplied on appear.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.Common;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
    /// <summary>
    /// Фрагмент диалога выхода из М3
    /// </summary>
    public class FragmentMatch3Exit : PopupFragment
    {
        private const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3ExitPopup";

        /// <summary>
        /// Only the private constructor sets this, so OnAfterDeserialization and OnAppeared, which
        /// both dereference it, need an instance built through Create.
        /// </summary>
        private readonly IEnvironment environment;

        #region Visual Content

        /// <summary>
        /// Ссылка на виджет выхода из М3
        /// Link to Widget of exot from M3
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Ссылка на виджет выхода из М3.\nLink to Widget of exot from M3.")]
        [SuppressMessage("ReSharper", "ValueParameterNotUsed")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        public LimeReferenceHelper<Widget> ButtonExitReference
        {
            get => buttonExitReferenceHelper;
            [Obsolete("Yuzu Only")] set => buttonExitReferenceHelper.SyncSetWith(value);
        }
        private readonly LimeReferenceHelper<Widget> buttonExitReferenceHelper;

        /// <summary>
        /// Ссылка на виджет закрытия диалога
        /// Link to Widget of close dialog
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Ссылка на виджет закрытия фрагмента.\nLink to Widget of close current fragment.")]
        [SuppressMessage("ReSharper", "ValueParameterNotUsed")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        public LimeReferenceHelper<Widget> ButtonCloseReference
        {
            get => buttonCloseReferenceHelper;
            [Obsolete("Yuzu Only")] set => buttonCloseReferenceHelper.SyncSetWith(value);
        }
        private readonly LimeReferenceHelper<Widget> buttonCloseReferenceHelper;
        
        /// <summary>
        /// A helper collection of visual components that manage the gameplay loss logic.
        /// Коллекция хелперов визуальных компонентов, которые управляют логикой проигрыша в геймплее.
        /// </summary>
        [YuzuMember]
        public LoseFragmentHelper LoseHelper
        {
            get => loseHelper;
            [Obsolete("Yuzu Only")] set => loseHelper = value;
        }
        private LoseFragmentHelper loseHelper;

        #endregion
        
        [Obsolete("For Yuzu only")]
        public FragmentMatch3Exit()
        {
            buttonExitReferenceHelper = new LimeReferenceHelper<Widget>(this);
            buttonCloseReferenceHelper = new LimeReferenceHelper<Widget>(this);
        }

        private FragmentMatch3Exit(IEnvironment environment) : this()
        {
            this.environment = environment;
            HitTestTarget = true; //Защита раскликивания
            
            buttonCloseReferenceHelper.Resetup(w => w.Clicked += RemoveFromActivity, w => w.Clicked -= RemoveFromActivity);
            // The lambda reads LoseHelper when it runs, not now: the constructor leaves loseHelper
            // unset, so this wiring relies on the helper having been filled from the asset before
            // the lambda is invoked.
            buttonExitReferenceHelper.Resetup(w => w.Clicked += LoseHelper.PerformCommonExit, w => w.Clicked -= LoseHelper.PerformCommonExit);
        }

        /// <summary>
        /// Runs once the YuzuMember values, including LoseHelper, have been read, and passes the
        /// owner's OnExitPerformed as the exit callback.
        /// </summary>
        [YuzuAfterDeserialization]
        public void OnAfterDeserialization() => LoseHelper.Init(this, environment.OnExitPerformed);

        protected override void OnAppeared()
        {
            base.OnAppeared();
            // Goal progress is fetched on each appearance, so the popup shows the state at the
            // moment it opens rather than when it was created.
            LoseHelper.OnAppeared(environment.GetGoalsProgress().GetItems(), false);
        }

        protected override void OnWillDisappear()
        {
            base.OnWillDisappear();
            LoseHelper.OnWillDisappear();
        }

        protected override void OnDisappeared()
        {
            base.OnDisappeared();
            LoseHelper.OnDisappeared();
        }

        [SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
        public static FragmentMatch3Exit Create(IEnvironment environment)
        {
            var instance = new FragmentMatch3Exit(environment);
            return Node.Load<FragmentMatch3Exit>(AssetPath, instance, false);
        }

        /// <summary>
        /// What the popup needs from its owner: the action to run once exit is performed, and the
        /// goal progress shown on appearance.
        /// </summary>
        public interface IEnvironment
        {
            void OnExitPerformed();
            Match3GoalItemProgressCollection GetGoalsProgress();
        }
    }
}
