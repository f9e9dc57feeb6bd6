/*
 * Shows the startup splash scene on fragment layer 50. Create loads it from its asset path. Right
 * after the fragment reports it has appeared, ReadyToTransition is raised, so subscribers can move
 * on to the next fragment. The parameterless constructor exists for Yuzu.
 */
using System;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.Fragments
{
    /// <summary>
    /// Заставка при старте.
    /// Splash at startup.
    /// </summary>
    public class FragmentSplash : Fragment 
    {
        /*************************************************************************/
        #region Публичного интерфейс/Public interface
        /*************************************************************************/
        /// <summary>
        /// Готовность к переходу на новый фрагмент.
        /// Ready to move to a new fragment.
        /// </summary>
        public event Action ReadyToTransition;
        #endregion Публичного интерфейс/Public interface
        /*************************************************************************/

        private const string AssetPath = "Group_Start/Assets_Splash/Scenes/Splash";

        /// <summary>
        /// Layer 50 is given to the private constructor, which passes it to the base Fragment.
        /// </summary>
        public static FragmentSplash Create() => Load<FragmentSplash>(AssetPath, new FragmentSplash(50));

        /*************************************************************************/
        #region Яку/Yuzu
        /*************************************************************************/
        [Obsolete("For Yuzu only")]
        public FragmentSplash()
        {
        }
        #endregion Яку/Yuzu
        /*************************************************************************/

        private FragmentSplash(int fragmentLayer) : base(fragmentLayer)
        {
        }

        /*************************************************************************/
        #region Жизненный цикл/Life cycle
        /*************************************************************************/
        protected override void OnDidAppear()
        {
            // Base handling runs before the event is raised.
            base.OnDidAppear();
            
            // Raised on every appearance. If no one has subscribed, nothing happens.
            ReadyToTransition?.Invoke();
        }
        #endregion Жизненный цикл/Life cycle
        /*************************************************************************/
    }
}
