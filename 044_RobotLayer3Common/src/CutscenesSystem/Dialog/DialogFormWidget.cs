/*
 * Shows one line of a cutscene dialog: a speaker panel slides in on the left or right, the text is
 * typed out by a rich-text animation, answer buttons are labelled, and the panel slides out again.
 * FillState supplies the text, answers, speaker and visibility, then advances a state machine held
 * in a StateHelper. ProcessStateInner handles one step for the current state, and
 * OnStateChangedInner runs the typing animation and arrow side effects when the state changes.
 * Further steps come from ProcessState calls subscribed to the mode animation stopping and the
 * rich text finishing, and from Hide and TrySkipTextAnimation. OnBuilt must run before FillState
 * so there are buttons to match answers against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.RichTextAnimation;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
    [TangerineRegisterNode]
    [TangerineMenuPath("Custom/Cut Scenes/")]
    public class DialogFormWidget: CitronBaseFrame, IPropertyLocker
    {
        /// <summary>
        /// Animation whose markers "Start", "Restart", "Stop" and "Invisible" drive the typing
        /// effect around the rich text.
        /// </summary>
        private const string TextTypingAnimationName = "TextTyping";
        
        /// <summary>
        /// "To" states run an animation and move straight to the matching "-ing" state, which waits
        /// for that animation to stop. VisibleLeft, VisibleRight and Typed are the settled states.
        /// </summary>
        private enum State
        {
            Invisible,
            ToVisibleLeft,
            ShowingLeft,
            VisibleLeft,
            ToVisibleRight,
            ShowingRight,
            VisibleRight,
            ToTyping,
            Typing,
            Typed,
            ToInvisibleLeft,
            HidingLeft,
            ToInvisibleRight,
            HidingRight
        }

        public event Action Shown;
        
        /// <summary>
        /// Child nodes are looked up by these ids, so renaming a node in the scene breaks the
        /// lookup.
        /// </summary>
        private readonly NodeReference<RichTextAnimationWidget> dialogRichTextRef = new NodeReference<RichTextAnimationWidget>("RichTextAnimationWidget");
        private readonly NodeReference<DialogFormTitleNameWidget> leftTitleRef = new NodeReference<DialogFormTitleNameWidget>("LeftTitle");
        private readonly NodeReference<DialogFormTitleNameWidget> rightTitleRef = new NodeReference<DialogFormTitleNameWidget>("RightTitle");
        private readonly NodeReference<Button> skipButtonRef = new NodeReference<Button>("SkipButton");
        private readonly NodeReference<Frame> arrowImageGroupRef = new NodeReference<Frame>("ArrowImageGroup");
        
        /// <summary>
        /// Resolved on every access. The titles and the arrow group are null-checked before use, so
        /// scenes may leave them out.
        /// </summary>
        private DialogFormTitleNameWidget LeftTitle => leftTitleRef?.GetNode(this);
        private DialogFormTitleNameWidget RightTitle => rightTitleRef?.GetNode(this);
        public Button SkipButton => skipButtonRef?.GetNode(this);

        private RichTextAnimationWidget DialogRichText => dialogRichTextRef?.GetNode(this);
        
        /// <summary>
        /// The descendant buttons whose Id equals some answer's ButtonId. Rebuilt on every
        /// FillState.
        /// </summary>
        private readonly List<Button> answerButtons = new List<Button>();
        /// <summary>
        /// Every Button below this widget, collected in OnBuilt. Until then the list is empty and
        /// no answer finds a button.
        /// </summary>
        private List<Button> buttons = new List<Button>();

        /// <summary>
        /// The speaker name and side captured when the panel was shown. Typed compares them with
        /// the current speaker to detect a change.
        /// </summary>
        private string nameCharacter = "";
        private string dialogText = "";

        private bool activeLeft;
        private bool isVisible;

        private readonly StateHelper<State> stateHelper;

        /// <summary>
        /// Set by SkipTextAnimation, read in Typing and cleared in Typed.
        /// </summary>
        private bool skipTyping;

        private (string characterName, int titleStyleIndex) activeCharacter;

        /// <summary>
        /// The character from the last show. Its Order is compared with the next speaker's Order to
        /// pick the fast show marker.
        /// </summary>
        private DialogCharacter dialogCharacter;
        private IList<DialogWidget.Answer> dialogAnswers;
        private DialogCharacter activeDialogCharacter;

        private bool isAnimated = true;
        private Frame ArrowImageGroup => arrowImageGroupRef?.GetNode(this);
        
        /// <summary>
        /// Set by Hide. Typing skips the text when it is set, Typed starts the hide animation when
        /// it is set, and Invisible clears it.
        /// </summary>
        private bool isForceHide;

        /// <summary>
        /// Stored through Yuzu and delegated to the helper. IsPropertyLocked blocks external edits
        /// to it.
        /// </summary>
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListModeAnimationIds)), TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        public string ModeAnimationId
        {
            get => selectModeAnimationsHelper.DisplayAnimationId;
            set => selectModeAnimationsHelper.DisplayAnimationId = value;
        }
        
        [YuzuMember]
        [TangerineDropDownListPropertyEditor(nameof(TangerineListTitleStyleAnimationIds)), TangerineStaticProperty]
        [Obsolete("Yuzu Only")]
        public string TitleStyleAnimationId
        {
            get => selectTitleStyleAnimationsHelper.DisplayAnimationId;
            set => selectTitleStyleAnimationsHelper.DisplayAnimationId = value;
        }

        private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;
        private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectTitleStyleAnimationsHelper;
        
        public DialogFormWidget()
        {
            selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");
            selectTitleStyleAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "TitleStyle");

            // The widget starts Invisible. The helper calls ProcessStateInner to process the
            // current state and OnStateChangedInner on transitions.
            stateHelper = new StateHelper<State>(State.Invisible, ProcessStateInner, OnStateChangedInner);
        }
        
        /// <summary>
        /// Only stores the new data and processes one step. Whether the panel shows, retypes,
        /// switches speaker or hides is decided by the current state.
        /// </summary>
        public void FillState(string dialogText, IList<DialogWidget.Answer> dialogAnswers,
            DialogCharacter activeDialogCharacter, (string characterName, int titleStyleIndex) activeCharacter, bool isVisible)
        {
            this.dialogText = dialogText;
            this.dialogAnswers = dialogAnswers;
            this.activeDialogCharacter = activeDialogCharacter;
            this.isVisible = isVisible;
            
            // Runs the title-style marker named by the style index. For example, index 2 runs
            // marker "2" on the title-style animation.
            this.TryRunAnimation(activeCharacter.Item2.ToString(), selectTitleStyleAnimationsHelper.AnimationId);
            this.activeCharacter = activeCharacter;

            answerButtons.Clear();
            
            // A button is added once for each answer that names it. So two answers with the same
            // ButtonId add that button twice.
            foreach (var b in buttons)
            {
                foreach (var answer in this.dialogAnswers)
                {
                    if (b.Id == answer.ButtonId)
                    {
                        answerButtons.Add(b);
                    }
                }
            }

            FillStatePartial();
        }

        private void FillStatePartial()
        {
            stateHelper.ProcessState();
        }

        /// <summary>
        /// Returns false when no typing is in progress or the text is not visible, so the caller
        /// can treat the input as something other than a skip.
        /// </summary>
        public bool TrySkipTextAnimation()
        {
            if (!DialogRichText.IsAnimationActive || !DialogRichText.GloballyVisible)
            {
                return false;
            }

            SkipTextAnimation();
            
            return true;
        }

        public IEnumerable<(string, object)> TangerineListModeAnimationIds() =>
            selectModeAnimationsHelper.TangerineListAnimationIds();
        
        public IEnumerable<(string, object)> TangerineListTitleStyleAnimationIds() =>
            selectTitleStyleAnimationsHelper.TangerineListAnimationIds();

        private void SkipTextAnimation()
        {
            skipTyping = true;
            stateHelper.ProcessState();
        }

        /// <summary>
        /// On entering ToTyping, "Restart" is used when coming from Typed, which means new text for
        /// the same speaker. Otherwise "Start" is used, after the panel has just become visible.
        /// </summary>
        private void OnStateChangedInner(State newState, State oldState)
        {
            switch (newState)
            {
                case State.ToTyping:
                    var restartOrStart = oldState == State.Typed ? "Restart" : "Start"; 
                    TryRunAnimation(restartOrStart, TextTypingAnimationName);
                    
                    break;
                case State.Invisible:
                    
                    TryRunAnimation("Invisible", TextTypingAnimationName);
                    // Clears the text so a reshown panel does not flash the previous line.
                    DialogRichText.Text = "";
                    
                    break;
                // Typed is the only state that raises Shown and shows the continue arrow.
                case State.Typed:
                    
                    Shown?.Invoke();

                    if (ArrowImageGroup != null)
                    {
                        ArrowImageGroup.Visible = true;
                    }

                    TryRunAnimation("Stop", TextTypingAnimationName);
                    
                    break;
            }
            
            // The arrow is hidden on every exit from Typed or Invisible, so it is visible only
            // while the text is fully typed.
            if (oldState == State.Typed || oldState == State.Invisible)
            {
                if (ArrowImageGroup != null)
                {
                    ArrowImageGroup.Visible = false;
                }
            }
        }

        private void ProcessStateInner()
        {
            switch (stateHelper.Value)
            {
                // When visible and not force-hidden, the speaker's name goes to the title on the
                // speaker's side and the matching show starts. Otherwise the pending force-hide
                // flag is dropped.
                case State.Invisible:
                    
                    if (isVisible && !isForceHide)
                    {
                        nameCharacter = activeCharacter.characterName;
                        activeLeft = activeDialogCharacter.IsLeft;

                        if (activeDialogCharacter.IsLeft)
                        {
                            if (LeftTitle != null)
                            {
                                LeftTitle.TitleName = nameCharacter;
                            }
                            
                            stateHelper.Value = State.ToVisibleLeft;

                        }
                        else
                        {
                            if (RightTitle != null)
                            {
                                RightTitle.TitleName = nameCharacter;
                            }
                            
                            stateHelper.Value = State.ToVisibleRight;
                        }
                    }
                    else
                    {
                        isForceHide = false;
                        
                        if (!isAnimated)
                        {
                            isForceHide = false;
                            
                            var lastMarker = this.GetAnimationCurrentRunningMarkerId(selectModeAnimationsHelper.AnimationId);

                            if (lastMarker != null && (lastMarker.Equals("ShowLeft") || lastMarker.Equals("ShowRight")))
                            {
                                stateHelper.Value = activeDialogCharacter.IsActive ? State.ToInvisibleLeft : State.ToInvisibleRight;
                            }
                        }
                    }
                    
                    break;
                case State.ToVisibleLeft:
                    
                    // If the panel is already settled on a show marker and the new speaker's Order
                    // differs from the previous one, "FastShowLeft" is used; otherwise "ShowLeft".
                    // For example, a speaker with Order 1 followed by one with Order 2 while shown
                    // gives FastShowLeft.
                    ProcessCommonState(isAnimated ? IsShown() && dialogCharacter.Order != activeDialogCharacter.Order  ? "FastShowLeft" : "ShowLeft" : "ShowLeft", State.ShowingLeft);

                    // Recorded after the marker is chosen, so the comparison above sees the
                    // previous speaker.
                    dialogCharacter = activeDialogCharacter;
                    
                    break;
                case State.ToVisibleRight:
                    
                    ProcessCommonState(isAnimated ? IsShown() && dialogCharacter.Order != activeDialogCharacter.Order  ? "FastShowRight" : "ShowRight" : "ShowRight", State.ShowingRight);

                    dialogCharacter = activeDialogCharacter;
                    
                    break;
                // Advances once the mode animation has stopped. The stop subscription made in
                // ProcessCommonState triggers this check.
                case State.ShowingLeft:
                    
                    if (!this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || !isAnimated)
                    {
                        stateHelper.Value = State.VisibleLeft;
                    }
                    
                    break;
                case State.ShowingRight:
                    
                    if (!this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || !isAnimated)
                    {
                        stateHelper.Value = State.VisibleRight;
                    }

                    break;
                // Both sides go to typing the same way. The side only matters for the show and
                // hide markers.
                case State.VisibleLeft:
                case State.VisibleRight:
                    
                    stateHelper.Value = State.ToTyping;
                    
                    break;
                case State.ToTyping:
                    
                    // Setting Text here, with the typing animation started on entering ToTyping,
                    // lets the rich text animate the new line.
                    DialogRichText.Text = dialogText;;

                    if (!isAnimated)
                    {
                        DialogRichText.SkipAnimation();
                        DialogRichText.Visible = isVisible;
                    }

                    // Each collected button receives the Text of every answer with its Id. With
                    // duplicate ids, the last matching answer wins.
                    if (dialogAnswers != null)
                    {
                        foreach (var button in answerButtons)
                        {
                            foreach (var answer in dialogAnswers)
                            {
                                if (button.Id == answer.ButtonId)
                                {
                                    button.Text = answer.Text;
                                }
                            }
                        }
                    }
                    
                    if (!isAnimated)
                    {
                        if (Animations.TryFind(TextTypingAnimationName, out var animation))
                        {
                            animation.Rewind();
                        }
                    }

                    // Typing is set before subscribing, so the completion callback is handled by
                    // the Typing case and not by ToTyping.
                    stateHelper.Value = State.Typing;
                    DialogRichText.SubscribeOrInvoke(stateHelper.ProcessState);

                    break;
                case State.Typing:

                    // A skip request or a forced hide completes the text at once, so the next
                    // check sees it finished.
                    if (skipTyping || isForceHide)
                    {
                        DialogRichText.SkipAnimation();
                    }

                    if (DialogRichText.IsFinished)
                    {
                        stateHelper.Value = State.Typed;
                    }
                    
                    break;
                // Checks run in priority order. A changed speaker or side goes through Invisible,
                // which shows the new speaker. A requested hide plays the hide on the current
                // side. Changed text for the same speaker is retyped.
                case State.Typed:

                    skipTyping = false;
                    
                    if (!isAnimated)
                    {
                        if (Animations.TryFind(TextTypingAnimationName, out var animation))
                        {
                            animation.Rewind();
                        }
                    }
                    
                    if (nameCharacter != activeCharacter.characterName || activeLeft != activeDialogCharacter.IsLeft)
                    {
                        stateHelper.Value = State.Invisible;
                    }
                    else if (!isVisible || isForceHide)
                    {
                        isForceHide = false;
                        isVisible = false;
                        
                        // Because a side change is caught by the first branch, the side here is
                        // the one currently shown.
                        stateHelper.Value = activeDialogCharacter.IsLeft ? State.ToInvisibleLeft : State.ToInvisibleRight;
                    }
                    else
                    {
                        // For example, FillState with a new line for the same speaker and side
                        // lands here and returns to ToTyping, which runs "Restart".
                        if (DialogRichText.Text != dialogText)
                        {
                            stateHelper.Value = State.ToTyping;
                        }
                    }

                    break;
                case State.ToInvisibleLeft:
                    
                    ProcessCommonState("HideLeft", State.HidingLeft);

                    break;
                case State.HidingLeft:
                    
                    if (!this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || !isAnimated)
                    {
                        stateHelper.Value = State.Invisible;
                    }
                    
                    break;
                case State.ToInvisibleRight:
                    
                    ProcessCommonState("HideRight", State.HidingRight);

                    break;
                case State.HidingRight:
                    
                    if (!this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) || !isAnimated)
                    {
                        stateHelper.Value = State.Invisible;
                    }

                    break;
                default:
                    // Reached only for a State value outside the enum.
                    throw new ArgumentOutOfRangeException();
            }

            // Runs the marker on the mode animation, moves to the waiting state, then subscribes
            // so that the animation stopping processes the waiting state again.
            void ProcessCommonState(string animationName, State nextState)
            {
                TryRunAnimation(animationName, selectModeAnimationsHelper.AnimationId);
                if (!isAnimated)
                {
                    this.RewindAnimation(selectModeAnimationsHelper.AnimationId);
                }
                    
                stateHelper.Value = nextState;

                this.SubscribeAnimationStopped(selectModeAnimationsHelper.AnimationId, stateHelper.ProcessState);
            }
        }

        /// <summary>
        /// Takes effect at the next step that reads the flag. During a show animation it waits
        /// until the text is typed, and during typing it completes the text first.
        /// </summary>
        public void Hide()
        {
            isForceHide = true;
            stateHelper.ProcessState();
        }

        /// <summary>
        /// True when the mode animation has a current marker, has stopped and rests on neither hide
        /// marker, meaning the panel has settled on a show.
        /// </summary>
        public bool IsShown()
        {
            var lastMarker = this.GetAnimationCurrentRunningMarkerId(selectModeAnimationsHelper.AnimationId);
            return (lastMarker != null && !this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId) &&
                    !lastMarker.Equals("HideLeft") && !lastMarker.Equals("HideRight"));
        }

        public bool IsTyped()
        {
            return DialogRichText.IsFinished;
        }

        /// <summary>
        /// Buttons are collected once after the scene is built. Buttons added later are not seen by
        /// FillState.
        /// </summary>
        protected override void OnBuilt()
        {
            base.OnBuilt();

            buttons = Descendants.OfType<Button>().ToList();
        }
        
        /// <summary>
        /// Internal edits are never locked. External edits are locked only for the two animation-id
        /// properties.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
#pragma warning disable 618
                case nameof(TitleStyleAnimationId):
                case nameof(ModeAnimationId):
#pragma warning restore 618
                    return true;
                default:
                    return false;
            }
        }
    }
}
