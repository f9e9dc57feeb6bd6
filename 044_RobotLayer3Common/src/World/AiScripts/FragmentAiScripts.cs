/*
 * An input fragment that runs one AiScriptsController per available controllable character and
 * drives them through a Detached, Working and Disabled state machine. Every update, appearance and
 * disappearance calls stateHelper.ProcessState, which moves Detached to Working once the fragment
 * is attached, rebuilds the controller set after CharacterManager signals an availability change,
 * pushes the DisableLock state to every controller, and switches between Working and Disabled
 * depending on whether any controller is not disabled. While not detached it listens to
 * AiScriptsManager.ItemTapped and passes items chosen by the player to the controllers. Character
 * movements whose reason is not AiScriptsManager.Reason are relayed to every controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.InteractionScenes;
using Robot.Layer3.Common.World.Items;

namespace Robot.Layer3.Common.World.AiScripts
{
	public class FragmentAiScripts : FragmentInput, AiScriptsController.IAiScriptControllerCollection
	{
		public readonly LockHelper DisableLock;
		private readonly IInteractionSceneEnvironment interactionSceneEnvironment;
		private readonly StateHelper<FragmentAiScripts.State> stateHelper;
		private readonly Dictionary<ICharacter, AiScriptsController> characterControllers;
		private bool changedAvailableCharacters;
		public event Action ItemByPlayerSet;

		/// <summary>
		/// Detached and Working map directly, and Disabled is reported as Pending.
		/// </summary>
		public override InputFragmentState InputState
		{
			get
			{
				switch (this.stateHelper.Value)
				{
					case FragmentAiScripts.State.Detached:
						return InputFragmentState.Detached;
					case FragmentAiScripts.State.Working:
						return InputFragmentState.Working;
					default:
						return InputFragmentState.Pending;
				}
			}
		}

		public FragmentAiScripts(IInteractionSceneEnvironment interactionSceneEnvironment, int fragmentLayer) :
			base(fragmentLayer)
		{
			this.characterControllers = new Dictionary<ICharacter, AiScriptsController>();
			this.interactionSceneEnvironment = interactionSceneEnvironment;
			this.stateHelper = new StateHelper<FragmentAiScripts.State>(State.Detached, this.ProcessStateInner,
				OnStateChangedInner);
			// Both lock callbacks re-run state processing at once, so the controllers'
			// IsEnabledDesired follows the lock without waiting for the next update.
			this.DisableLock = new LockHelper(this.stateHelper.ProcessState, this.stateHelper.ProcessState);
		}

		protected override void OnUpdating(float delta)
		{
			this.stateHelper.ProcessState();
			base.OnUpdating(delta);
		}

		IEnumerable<AiScriptsController> AiScriptsController.IAiScriptControllerCollection.GetAiScriptControllers()
		{
			foreach (KeyValuePair<ICharacter, AiScriptsController> pair in this.characterControllers)
				yield return pair.Value;
		}

		public string GetInfo()
		{
			return nameof(FragmentAiScripts) + $" State = {this.stateHelper.Value}" +
			       $" Controllers({this.characterControllers.Count}):" +
			       "\n\t" +
			       string.Join("\n\t", this.characterControllers.Values.Select(controller =>
				       controller.GetInfo().Replace("\n", "\n\t")));
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			CharacterManager.Instance.CharacterMoved += this.ChangedCharacterStateInSpace;
			CharacterManager.Instance.SubscribeOnAvailableCharacters(this.ChangeAvailableCharacters);
			this.stateHelper.ProcessState();
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			CharacterManager.Instance.CharacterMoved -= this.ChangedCharacterStateInSpace;
			CharacterManager.Instance.UnsubscribeOnAvailableCharacters(this.ChangeAvailableCharacters);
			this.stateHelper.ProcessState();
		}

		private void DetachCharacter(AiScriptsController controller)
		{
			controller.IsAttached = false;
		}

		private void AttachCharacter(AiScriptsController controller)
		{
			controller.IsAttached = true;
		}

		private void ChangedCharacterStateInSpace(string characterId, object reason, int environmentId)
		{
			if (reason == AiScriptsManager.Reason)
				return;
			foreach (AiScriptsController controller in this.characterControllers.Values)
				controller.OnCharacterMoved(characterId, environmentId);
		}

		private void ChangeAvailableCharacters()
		{
			// Only sets a flag; the controller set is rebuilt later inside
			// ProcessStateForDetachment, during state processing.
			this.changedAvailableCharacters = true;
		}

		/// <summary>
		/// Leaving Detached adds each existing controller as a node, attaches it and subscribes to
		/// taps; entering Detached detaches every controller, unsubscribes and clears the
		/// dictionary.
		/// </summary>
		private void OnStateChangedInner(FragmentAiScripts.State newState, FragmentAiScripts.State oldState)
		{
			if (oldState == FragmentAiScripts.State.Detached)
			{
				foreach (AiScriptsController controller in this.characterControllers.Values)
				{
					this.AddNode(controller);
					this.AttachCharacter(controller);
				}

				AiScriptsManager.Instance.ItemTapped += this.OnSetItem;
			}

			if (newState == FragmentAiScripts.State.Detached)
			{
				foreach (KeyValuePair<ICharacter, AiScriptsController> pair in this.characterControllers)
					this.DetachCharacter(pair.Value);
				AiScriptsManager.Instance.ItemTapped -= this.OnSetItem;
				this.characterControllers.Clear();
			}
		}

		private void ProcessStateInner()
		{
			switch (this.stateHelper.Value)
			{
				case FragmentAiScripts.State.Detached:
					if (this.IsAttached)
						this.stateHelper.Value = FragmentAiScripts.State.Working;
					break;

				case FragmentAiScripts.State.Working:
					if (this.ProcessStateForDetachment())
						break;
					// An empty controller set also counts as Disabled.
					if (this.characterControllers.Count == 0 || this.characterControllers.Values.All(controller =>
						controller.State == AiScriptsController.StateType.Disabled))
						this.stateHelper.Value = FragmentAiScripts.State.Disabled;
					break;

				case FragmentAiScripts.State.Disabled:
					if (this.ProcessStateForDetachment())
						break;
					if (this.characterControllers.Count > 0 && this.characterControllers.Values.Any(controller =>
						controller.State != AiScriptsController.StateType.Disabled))
						this.stateHelper.Value = FragmentAiScripts.State.Working;
					break;
			}
		}

		/// <summary>
		/// Returns true when the fragment has just been moved to Detached, which tells the caller
		/// to skip the Working and Disabled checks for this pass.
		/// </summary>
		private bool ProcessStateForDetachment()
		{
			if (this.changedAvailableCharacters)
			{
				this.changedAvailableCharacters = false;
				// Copied to a list because it is walked once for each existing controller below.
				List<ICharacter> availableCharacters = CharacterManager.Instance.GetAvailableControllableCharacters().ToList();
				foreach (ICharacter character in availableCharacters)
				{
					if (!this.characterControllers.ContainsKey(character))
					{
						AiScriptsController controller =
							new AiScriptsController(character, this.interactionSceneEnvironment, this);
						this.AddNode(controller);
						this.characterControllers[character] = controller;
					}
				}

				// Removals are collected first because the dictionary can't be changed while it is
				// being enumerated.
				var controllersToRemove = new List<ICharacter>();
				foreach (KeyValuePair<ICharacter, AiScriptsController> pair in this.characterControllers)
				{
					var found = false;
					foreach (ICharacter availableCharacter in availableCharacters)
					{
						if (!availableCharacter.Equals(pair.Key))
							continue;
						found = true;
						break;
					}

					if (!found)
					{
						this.DetachCharacter(pair.Value);
						controllersToRemove.Add(pair.Key);
					}
					else
					{
						this.AttachCharacter(pair.Value);
					}
				}

				foreach (ICharacter character in controllersToRemove)
					this.characterControllers.Remove(character);
			}

			foreach (KeyValuePair<ICharacter, AiScriptsController> pair in this.characterControllers)
				pair.Value.IsEnabledDesired = !this.DisableLock.IsLocked();
			if (!this.IsAttached)
			{
				// Removing a handler that is no longer attached does nothing, so the second
				// removal in OnStateChangedInner is harmless.
				AiScriptsManager.Instance.ItemTapped -= this.OnSetItem;
				this.stateHelper.Value = FragmentAiScripts.State.Detached;
				return true;
			}

			return false;
		}

		private void OnSetItem(IStaticItem itemWidget)
		{
			// Unavailable items and taps that arrive while Detached are ignored.
			if (!itemWidget.IsAvailable())
				return;
			FragmentAiScripts.State state = this.stateHelper.Value;
			if (state != FragmentAiScripts.State.Working && state != FragmentAiScripts.State.Disabled)
				return;
			// If any controller accepts the item, ItemByPlayerSet is raised once and state
			// processing runs again after the loop.
			var accepted = false;
			// Every controller is offered the item, even after another one accepts it.
			foreach (AiScriptsController controller in this.characterControllers.Values)
			{
				if (!controller.OnSetItemByPlayer(itemWidget))
					continue;
				accepted = true;
			}

			if (!accepted)
				return;
			ItemByPlayerSet?.Invoke();
			this.stateHelper.ProcessState();
		}

		/// <summary>
		/// Explicit interface implementation that gives controllers the base FastForward through
		/// the collection interface.
		/// </summary>
		void
			AiScriptsController.IAiScriptControllerCollection.FastForward(float delta, Node node, Action onPrepare,
				Action onDone)
		{
			base.FastForward(delta, node, onPrepare, onDone);
		}

		private enum State
		{
			Detached,
			Working,
			Disabled,
		}
	}
}
