/*
 * Fragments here play a show animation chosen by a transition type: Normal, FadeIn or FadeOut,
 * each a name prefix followed by an optional subclass suffix. The static helpers in Factory<T>
 * load a new T or reuse the one the caller passes, set its type, and add it to an activity.
 * ShowNormal reports through a callback when the fragment reaches ToBeShown. ShowFadeIn returns an
 * enumerator that keeps yielding until then. A FadeOut fragment removes itself once it has
 * appeared. After a Normal show animation, pending asset bundles are applied, and the animation
 * waits until no bundle is still being applied.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Cyvinix.Core1.Common.BundleManager;
using Cyvinix.Core1.Common.Utils;

namespace Robot.Layer3.Common.Common
{
    /// <summary>
    /// A concrete type, so the Factory statics can be called with T set to
    /// SimpleTransitionFragment.
    /// </summary>
    public class SimpleTransitionFragment : TransitionFragment.Factory<SimpleTransitionFragment>
    {
    }
    
    public abstract class TransitionFragment : Fragment
    {
        protected const string NormalPrefix = "Normal";
        protected const string FadeInPrefix = "FadeIn";
        protected const string FadeOutPrefix = "FadeOut";
        
        /// <summary>
        /// TryCreate reads Path from this attribute on T, but only when the caller passes no path.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class AssetPathAttribute : Attribute
        {
            public readonly string Path;
            public AssetPathAttribute(string path) => Path = path;
        }
        
        public abstract class Factory<T> : TransitionFragment where T : TransitionFragment
        {
            #region Static
            
            /// <summary>
            /// The local starts as null, so each call to this overload loads a new fragment.
            /// </summary>
            public static void ShowNormal(Activity activity, Action onShowed, string path = default)
            {
                T reusableFragment = default;
                ShowNormal(activity, onShowed, ref reusableFragment, path);
            }

            /// <summary>
            /// A null reusableFragment is loaded and written back, so the caller can keep it for
            /// later calls. A non-null one is taken out of its activity and reused.
            /// </summary>
            public static void ShowNormal(Activity activity, Action onShowed, ref T reusableFragment, string path = default)
            {
                TryCreate(Type.Normal, path, ref reusableFragment);
                var fragment = reusableFragment;
                activity.AddFragment(fragment);

                ISubscription subscription = default;
                // The handler unsubscribes at the first Showed state, before onShowed runs, so
                // onShowed runs at most once per call, even when it shows the fragment again.
                fragment.StateChanged.Subscribe(
                    ref subscription,
                    onChanged: () => {
                        if (fragment.VisibilityState == Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState.ToBeShown) {
                            subscription?.Unsubscribe();
                            onShowed?.Invoke();
                        }
                    }
                );
            }
            
            /// <summary>
            /// The result is an IEnumerator&lt;object&gt; typed as object. Each MoveNext yields
            /// default while the fragment has not reached ToBeShown, and the sequence ends once it
            /// has.
            /// </summary>
            public static object ShowFadeIn(Activity activity, string path = default)
            {
                T reusableFragment = default;
                return ShowFadeIn(activity, ref reusableFragment, path);
            }

            public static object ShowFadeIn(Activity activity, ref T reusableFragment, string path = default)
            {
                TryCreate(Type.FadeIn, path, ref reusableFragment);
                var fragment = reusableFragment;
                activity.AddFragment(fragment);
                // The local iterator runs lazily: the state is first checked at the first
                // MoveNext, not when this method returns.
                return InvokeInternal().GetEnumerator();

                System.Collections.Generic.IEnumerable<object> InvokeInternal()
                {
                    while (fragment.VisibilityState != Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState.ToBeShown) {
                        yield return default;
                    }
                }
            }
            
            public static void ShowFadeOut(Activity activity, string path = default)
            {
                T reusableFragment = default;
                ShowFadeOut(activity, ref reusableFragment, path);
            }

            /// <summary>
            /// Nothing here waits for the fragment. OnDidAppear removes a FadeOut fragment once it
            /// has appeared.
            /// </summary>
            public static void ShowFadeOut(Activity activity, ref T reusableFragment, string path = default)
            {
                TryCreate(Type.FadeOut, path, ref reusableFragment);
                activity.AddFragment(reusableFragment);
            }

            /// <summary>
            /// Loads T from the given path, or from T's AssetPathAttribute if no path is given,
            /// when nothing is passed in. Otherwise it pulls the passed fragment out of its
            /// activity. In both cases it then sets the transition type before the caller adds the
            /// fragment.
            /// </summary>
            private static void TryCreate(Type type, string path, ref T reusableFragment)
            {
                if (reusableFragment == null) {
                    reusableFragment =
                        Node.Load<T>(path ?? typeof(T).GetCustomAttribute<AssetPathAttribute>().Path);
                } else {
                    // The fragment is removed at once so that the caller's following AddFragment
                    // can add it again.
                    reusableFragment.RemoveFromActivityImmediately();
                }

                reusableFragment.Reinitialize(type);
            }
        
            #endregion
        }

        /// <summary>
        /// Set only through Reinitialize, before the fragment is added. It selects the show
        /// animation name and what happens after the fragment appears.
        /// </summary>
        protected Type TransitionType;
        
        protected enum Type
        {
            FadeIn,
            FadeOut,
            Normal
        }
        
        public TransitionFragment() : base(70)
        {
            
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();
        }

        /// <summary>
        /// The first tuple element comes unchanged from the base result. The second becomes prefix
        /// plus suffix: for example "FadeIn" with the default empty suffix, or "NormalDark" if a
        /// subclass returns "Dark".
        /// </summary>
        protected override (string, string) OnGetShowAnimationName()
        {
            var showAnimation = string.Empty;
            
            switch (TransitionType) {
                case Type.Normal:
                    showAnimation = NormalPrefix + GetAnimationSuffix();
                    break;
                case Type.FadeIn:
                    showAnimation = FadeInPrefix + GetAnimationSuffix();
                    break; 
                case Type.FadeOut:
                    showAnimation = FadeOutPrefix + GetAnimationSuffix();
                    break;
            }
            
            var (hideAnimation, _) = base.OnGetShowAnimationName();
            return (hideAnimation, showAnimation);
        }

        /// <summary>
        /// FadeOut fragments remove themselves as soon as they have appeared, so ShowFadeOut needs
        /// no follow-up call.
        /// </summary>
        protected override void OnDidAppear()
        {
            base.OnDidAppear();
            switch (TransitionType) {
                case Type.FadeOut:
                    RemoveFromActivityImmediately();
                    break;
            }
        }

        protected override IEnumerator<object> OnStartShowAnimation(ValueHolderClass<Func<Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState, bool>> tryGotoStateActionHolder)
        {
            var enumerator = base.OnStartShowAnimation(tryGotoStateActionHolder);
            yield return enumerator; // in case of return set tryGotoStateActionHolder.value = null - something like 'finally' block
            
            // This runs only after the base animation enumerator has been yielded, so the
            // state-change callback is cleared once the animation has finished.
            tryGotoStateActionHolder.Value = null;
            if (TransitionType == Type.Normal)
            {
                // Only Normal transitions apply pending bundles. The loop yields null each step
                // until HasApplyings is false, or until no AssetBundleManager instance exists.
                AssetBundleManager.Instance?.ApplyPending();
                while (AssetBundleManager.Instance?.HasApplyings() == true) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Subclasses override this to choose animation variants. The value is appended to
        /// whichever of the three prefixes applies.
        /// </summary>
        protected virtual string GetAnimationSuffix() => string.Empty;

        /// <summary>
        /// Private, but the nested Factory&lt;T&gt; can call it from TryCreate.
        /// </summary>
        private void Reinitialize(Type type)
        {
            TransitionType = type;
        }
    }
}
