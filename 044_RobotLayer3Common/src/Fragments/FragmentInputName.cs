/*
 * Lets the player edit their name in one or more text fields and save it to the player profile.
 * The fields, accept button and filter are set in the editor and serialized with Yuzu. Their
 * events are hooked during Setup. When editing ends, the text is trimmed and an empty name is
 * replaced with the profile's default. On accept, the name is saved at once, or only after an
 * optional ITextFilter answers through a callback. Animation markers play on entering and leaving
 * input and on each filtering stage. A fast-skip request from an enclosing host runs the same
 * accept path as the button.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.Player;
using Yuzu;

namespace Robot.Layer3.Common.Fragments
{
    /// <summary>
    /// Фрагмент ввода имени игрока.
    /// Player name input fragment.
    /// </summary>
    public class FragmentInputName : FragmentInput
    {
        /// <summary>
        /// Points at the InputText widgets holding the name. Every loop over them reads or writes
        /// all the referenced instances, not just one.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Ссылка на InputText ввода имени игрока.\nLink to InputText for input player name.")]
        public LimeReferenceHelper<InputText> InputFieldReference {
            get => inputFieldWidgetHelper;
            // The backing helper is readonly, so the Yuzu setter hands the deserialized value to
            // SyncSetWith on the existing instance instead of replacing it.
            [Obsolete("Yuzu Only")] set => inputFieldWidgetHelper.SyncSetWith(value);
        }
        
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Ссылка на виджет применения имени игрока.\nLink to widget for accept player name.")]
        public LimeReferenceHelper<Widget> AcceptButtonReference {
            get => acceptButtonWidgetHelper;
            [Obsolete("Yuzu Only")] set => acceptButtonWidgetHelper.SyncSetWith(value);
        }
        
        /// <summary>
        /// The filter is optional. When it is null, OnAcceptButtonClicked saves the name without
        /// any filtering step.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip("Фильт для анализа введенного имени\nFilter to parse the entered name")]
        public ITextFilter TextFilter {
            get => textFilter;
            [Obsolete("Yuzu Only")] set => textFilter = value;
        }
        
        /// <summary>
        /// This property and the marker properties below read and write through
        /// selectCustomAnimationsHelper. Its animation was given the id "Mode" in the constructor.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListCustomAnimationIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид анимации вызванной при вводе текста.\nThe id of the animation called when entering text.")]
        public string AnimationModeId {
            get => selectCustomAnimationsHelper.DisplayAnimationId;
            [Obsolete("Yuzu Only")] set => selectCustomAnimationsHelper.DisplayAnimationId = value;
        }
        
        /// <summary>
        /// Each marker property maps one enum value to a marker id in the helper. The defaults are
        /// the strings paired with the enum values in the constructor.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид маркера при начале ввода имени.\nThe id of the marker when starting to enter the name.")]
        public string ToInputMarkerId {
            get => selectCustomAnimationsHelper.GetMarkerId(InputAnimation.ToInput);
            [Obsolete("Yuzu Only")]set => selectCustomAnimationsHelper.SetMarkerId(InputAnimation.ToInput, value);
        }

        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид маркера в конце ввода имени.\nThe id of the marker when ending to enter the name.")]
        public string FromInputMarkerId {
            get => selectCustomAnimationsHelper.GetMarkerId(InputAnimation.FromInput);
            [Obsolete("Yuzu Only")]set => selectCustomAnimationsHelper.SetMarkerId(InputAnimation.FromInput, value);
        }

        /// <summary>
        /// These properties are handled by a second helper, whose animation was given the id
        /// "FilteringState", so filtering markers play apart from the input markers.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListFilteringStateAnimationIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Идентификатор анимации запускаемой от состоянии фильтрации текста\nId of the animation triggered by the text filtering state")]
        public string AnimationFilteringStateId
        {
            get => selectFilteringStateAnimationsHelper.DisplayAnimationId;
            [Obsolete("Yuzu Only")] set => selectFilteringStateAnimationsHelper.DisplayAnimationId = value;
        }
        
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListFilteringStateMarkerIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид маркера, когда происходит фильтрация текста.\nThe id of the marker when the text is being filtered.")]
        public string FilteringMarkerId {
            get => selectFilteringStateAnimationsHelper.GetMarkerId(FilteringStateMarker.Filtering);
            [Obsolete("Yuzu Only")] set => selectFilteringStateAnimationsHelper.SetMarkerId(FilteringStateMarker.Filtering, value);
        }
        
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListFilteringStateMarkerIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид маркера, когда закончилась фильтрация текста.\nThe id of the marker when the text is ending filtered.")]
        public string UnfilteredMarkerId {
            get => selectFilteringStateAnimationsHelper.GetMarkerId(FilteringStateMarker.Unfiltered);
            [Obsolete("Yuzu Only")] set => selectFilteringStateAnimationsHelper.SetMarkerId(FilteringStateMarker.Unfiltered, value);
        }
        
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListFilteringStateMarkerIds))]
        [TangerineStaticProperty]
        [TangerineTooltip("Ид маркера, когда закончилась фильтрация текста.\nThe id of the marker when the text is ending filtered.")]
        public string FilteredMarkerId {
            get => selectFilteringStateAnimationsHelper.GetMarkerId(FilteringStateMarker.Filtered);
            [Obsolete("Yuzu Only")] set => selectFilteringStateAnimationsHelper.SetMarkerId(FilteringStateMarker.Filtered, value);
        }
        
        /// <summary>
        /// Reports Idle while attached and Detached otherwise. No other state is ever returned.
        /// </summary>
        public override InputFragmentState InputState =>
            IsAttached ? InputFragmentState.Idle : InputFragmentState.Detached;
        
        private enum InputAnimation
        {
            ToInput,
            FromInput
        }
        
        private enum FilteringStateMarker
        {
            /// <summary>Начальное состояние</summary>
            Unfiltered,
            /// <summary>Имя игрока проходит фильтрацию</summary>
            Filtering,
            /// <summary>Фильтрация прошла, имя игрока доступно.</summary>
            Filtered
        }

        private const string FragmentInputNameAssetPath = "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentInputName";

        /// <summary>
        /// Set in OnAppeared and cleared in OnDisappeared. Null when no enclosing context supplies
        /// an IFastSkippableHost.
        /// </summary>
        private IFastSkippableHost? currentFastSkippableHost;
        private ISubscription? fastSkippableHostSubscription;
        
        private readonly LimeReferenceHelper<InputText> inputFieldWidgetHelper;
        private readonly LimeReferenceHelper<Widget> acceptButtonWidgetHelper;
        private ITextFilter textFilter;
        private readonly SelectAnimationsHelper<InputAnimation> selectCustomAnimationsHelper;
        private readonly SelectAnimationsHelper<FilteringStateMarker> selectFilteringStateAnimationsHelper;

        /// <summary>
        /// Used only by Create with layer 50. It runs the Yuzu constructor first, so the helpers
        /// exist before Setup hooks their events.
        /// </summary>
        private FragmentInputName(int fragmentLayer) : this()
        {
            Setup(fragmentLayer);
        }
        
        /*************************************************************************/
        #region Инициализация/Initialize
        /*************************************************************************/
        protected override void Setup(int fragmentLayer)
        {
            base.Setup(fragmentLayer);
            
            // Resetup gets a handler that hooks the input events, a matching handler that removes
            // them, and FillState as the third argument.
            inputFieldWidgetHelper.Resetup(
                self =>
                {
                    self.InputBeginning += OnInputStarting;
                    self.InputFinished += OnInputFinished;
                },
                self =>
                {
                    self.InputBeginning -= OnInputStarting;
                    self.InputFinished -= OnInputFinished;
                },
                FillState);

            // The accept widget is handled the same way: its Clicked event is hooked and unhooked
            // in pairs, with FillState as the third argument.
            acceptButtonWidgetHelper.Resetup(
                self => self.Clicked += OnAcceptButtonClicked,
                self => self.Clicked -= OnAcceptButtonClicked,
                FillState);
        }
        #endregion Инициализация/Initialize
        /*************************************************************************/
        /*************************************************************************/
        #region Жизненный цикл/Life cycle
        /*************************************************************************/
        protected override void OnAppeared()
        {
            base.OnAppeared();
            // Looks for the fast-skip host in the contexts around this node each time the fragment
            // appears.
            currentFastSkippableHost = new DefaultNodesContextSeeker(this).FindContext<IFastSkippableHost>();
            // Subscribes through a ref field so the subscription can be dropped again in
            // OnDisappeared. With no host, nothing is subscribed.
            currentFastSkippableHost?.Changed.Subscribe(ref fastSkippableHostSubscription, null, OnFastSkipRequired);
        }
        
        protected override void OnDisappeared()
        {
            base.OnDisappeared();
            currentFastSkippableHost = null;
            // The host reference is cleared first. The subscription is then ended so
            // OnFastSkipRequired is no longer called while the fragment is hidden.
            fastSkippableHostSubscription?.Unsubscribe();
        }
        #endregion Жизненный цикл/Life cycle
        /*************************************************************************/
        
        /*************************************************************************/
        #region Обновление стейта/Update state

        private void FillState()
        {
            // Loads the saved profile name into every referenced field.
            foreach (var inputTextWidget in inputFieldWidgetHelper.EnumerateReferencedInstances())
            {
                inputTextWidget.Text = PlayerProfile.Instance.PlayerName;
            }
            
            foreach (var inputTextWidget in inputFieldWidgetHelper.EnumerateReferencedInstances())
            {
                inputTextWidget.Text = PlayerProfile.Instance.PlayerName;
            }
        }
        
        private void OnInputStarting()
        {
            // TryRunAnimation runs the ToInput marker only if the helper can play it.
            selectCustomAnimationsHelper.TryRunAnimation(InputAnimation.ToInput);
        }
        
        private void OnInputFinished()
        {
            // Normalizes the text as soon as editing ends, so the fields show what accepting would
            // save.
            var isChangedFixName = GetFixedName(out var fixedName);
            // Fields are rewritten only when GetFixedName reports a change. Text that needed no
            // trimming is left as typed.
            if (isChangedFixName)
            {
                foreach (var inputTextWidget in inputFieldWidgetHelper.EnumerateReferencedInstances())
                {
                    inputTextWidget.Text = fixedName;
                }
            }
            // Runs FromInput whether or not the text was changed.
            selectCustomAnimationsHelper.TryRunAnimation(InputAnimation.FromInput);
        }
        
        private void OnAcceptButtonClicked()
        {
            // The result flag is ignored here. Only the normalized name matters, and for blank
            // input that is the default name.
            GetFixedName(out string? name);
            
            // With no filter, the name is saved and the fragment removed at once.
            if (TextFilter == null)
            {
                AcceptedAndExit(name);
                return;
            }
            
            // The Filtering marker shows that an answer is pending. The filter's callback then
            // switches to Filtered or Unfiltered.
            selectFilteringStateAnimationsHelper.TryRunAnimation(FilteringStateMarker.Filtering);
            TextFilter.FilterText(name, output =>
            {
                // The callback returns a tuple of the filter's output text and a flag.
                var (filteringOutputName, result) = output;
                // When the flag is true, the output is written into the fields and the fragment
                // stays open, so the player must accept again to save it.
                if (result)
                {
                    selectFilteringStateAnimationsHelper.TryRunAnimation(FilteringStateMarker.Filtered);
                    foreach (var inputTextWidget in inputFieldWidgetHelper.EnumerateReferencedInstances())
                    {
                        inputTextWidget.Text = filteringOutputName;
                    }
                }
                else
                {
                    // When the flag is false, the name normalized before filtering is saved, not
                    // the filter's output.
                    selectFilteringStateAnimationsHelper.TryRunAnimation(FilteringStateMarker.Unfiltered);
                    AcceptedAndExit(name);
                }
            });
        }
        
        private void AcceptedAndExit(string name)
        {
            // The profile is written before the fragment leaves its activity.
            PlayerProfile.Instance.PlayerName = name;
            RemoveFromActivity();
        }

        /// <summary>
        /// Собирает имя из поля ввода InputText, обрезает по краям и заменяет на дефолтное имя, если пусто.
        /// Collects the name from the InputText field, trims the edges and replaces it with the default name if it is empty.
        /// </summary>
        /// <param name="name">Новое имя. New name.</param>
        /// <returns>Флаг, что поле ввода не содержит пробелов или "имя по умолчанию" для исправления имени. 
        /// This flag indicates that the input field does not contain spaces or the "default name" to fix the name.</returns>
        private bool GetFixedName(out string name)
        {
            // Starts empty, so with no referenced fields the name falls back to the default. With
            // several fields, the last one enumerated wins.
            var inputName = string.Empty;
            foreach (var widget in inputFieldWidgetHelper.EnumerateReferencedInstances())
            {
                inputName = widget.Text;
            }

            // Blank or whitespace-only input becomes DefaultPlayerName and always counts as a
            // change.
            if (string.IsNullOrWhiteSpace(inputName))
            {
                name = PlayerProfile.Instance.DefaultPlayerName;
                return true;
            }
            
            var trimmedInputName = inputName; // не смог придумать как одним методом получить строку без пробелов и флаг того, что строка без пробелов поменялась.
            // Example: "  Bob " trims to "Bob". The lengths 6 and 3 differ, so the method returns
            // true. Plain "Bob" returns false.
            name = inputName.Trim();
            // Trim only removes characters from the ends, so a length change is enough to show
            // that something was trimmed.
            return trimmedInputName.Length != name.Length;
        }
        
        private void OnFastSkipRequired()
        {
            // Runs on each host change. It continues only when the host exists and asks for fast
            // skip; a null host gives a null comparison that is not true.
            if (currentFastSkippableHost?.IsFastSkipRequired != true) return;
            // A fast skip behaves exactly like pressing accept, including the filter step.
            OnAcceptButtonClicked();
        }
        #endregion Обновление стейта/Update state
        /*************************************************************************/

        public static FragmentInputName Create() => Load<FragmentInputName>(FragmentInputNameAssetPath, new FragmentInputName(50));
        
        /*************************************************************************/
        #region Яку/Yuzu
        /*************************************************************************/
        [Obsolete("For Yuzu only")]
        public FragmentInputName()
        {
            // The empty string means no path is set here. The editor assigns the reference
            // instead.
            inputFieldWidgetHelper = new LimeReferenceHelper<InputText>(this, "");
            acceptButtonWidgetHelper = new LimeReferenceHelper<Widget>(this, "");
            // Each enum value is paired with its default marker name. The getters and setters
            // above go through these pairs.
            selectCustomAnimationsHelper = new SelectAnimationsHelper<InputAnimation>(this, "Mode",
                new[]
                {
                    (InputAnimation.FromInput, "FromInput"), 
                    (InputAnimation.ToInput, "ToInput"),
                });
            // The filtering states get their own helper and animation id, "FilteringState", kept
            // apart from the input markers.
            selectFilteringStateAnimationsHelper = new SelectAnimationsHelper<FilteringStateMarker>(this, "FilteringState",
                new[]
                {
                    (FilteringStateMarker.Filtering, "Filtering"),
                    (FilteringStateMarker.Unfiltered, "Unfiltered"),
                    (FilteringStateMarker.Filtered, "Filtered"),
                });
        }
        
        /// <summary>
        /// Список доступных для выбора пользователем ID анимации.
        /// List of animation IDs available for selection by the user.
        /// </summary>
        public IEnumerable<(string, object?)> TangerineListCustomAnimationIds() =>
            selectCustomAnimationsHelper.TangerineListAnimationIds();

        /// <summary>
        /// Список доступных для выбора пользователем кастомных ID маркера.
        /// List of custom marker IDs available for selection by the user. 
        /// </summary>
        public IEnumerable<(string, object?)> TangerineListCustomMarkerIds() =>
            selectCustomAnimationsHelper.TangerineListMarkerIds(false);
        
        /// <summary>
        /// Список доступных для выбора пользователем ID анимации.
        /// List of animation IDs available for selection by the user.
        /// </summary>
        public IEnumerable<(string, object?)> TangerineListFilteringStateAnimationIds() =>
            selectFilteringStateAnimationsHelper.TangerineListAnimationIds();

        /// <summary>
        /// Список доступных для выбора пользователем ID маркера заполнения.
        /// List of fill marker IDs available for user selection.
        /// </summary>
        public IEnumerable<(string, object?)> TangerineListFilteringStateMarkerIds() =>
            selectFilteringStateAnimationsHelper.TangerineListMarkerIds(false);
        #endregion Яку/Yuzu
        /*************************************************************************/
    }
}
