/*
 * Lays out one placeholder child per character of a dialog line. FillState matches existing
 * children to the incoming list by TanPath, refilling and moving the matches and creating
 * placeholders for new characters. It then moves out children whose character is gone, reorders
 * the rest to their list index, and finally moves the first active child to the front. Every child
 * is cast to DialogCharacterPlaceholderWidget. Each placeholder's StateStabilized is forwarded as
 * CharacterStateStabilized, and the query methods read activity and visibility from the children.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Cut Scenes/")]
	public class DialogContainerCharactersPlaceholderWidget : CitronBaseFrame
	{
		public event Action CharacterStateStabilized;

		[YuzuMember]
		public string CharacterPlaceholderTanPath
		{
			get => characterPlaceholderTanPath;
			[Obsolete("Yuzu Only")]
			set => characterPlaceholderTanPath = value;
		}
		
		[YuzuMember]
		public Vector2 OffsetPositionCharacter
		{
			get => offsetPositionCharacter;
			[Obsolete("Yuzu Only")]
			set => offsetPositionCharacter = value;
		}
		
		/// <summary>
		/// FillState sets this to -1 and then to the index of the first active child found after
		/// reordering.
		/// </summary>
		private int activeCharacterIndex;
		
		private string characterPlaceholderTanPath = "Group_Cutscenes/Assets_GUI/Scenes/DialogCharacterPlaceholder";
		private Vector2 offsetPositionCharacter;
		
		public DialogContainerCharactersPlaceholderWidget()
		{
			
		}

		public DialogContainerCharactersPlaceholderWidget(Vector2 position) : base(position)
		{
			
		}
		
		public void FillState(List<DialogCharacter> characters)
		{
			void CreateAndAddCharactersPlaceholder(int index)
			{
				if (string.IsNullOrEmpty(CharacterPlaceholderTanPath)) return;

				var placeholder = AssetsManager.Instance.GetSimpleSync<DialogCharacterPlaceholderWidget>(
					CharacterPlaceholderTanPath,
					AssetsManager.PreloadAssetsType.Always).Value;
				if (placeholder == null) return;

				placeholder.Initialize(characters[index], true);
				// The offset is scaled by list index. With an offset of (300, 0), the character at
				// index 2 is shifted by (600, 0) from the asset's own position.
				placeholder.Position += OffsetPositionCharacter * index;
				placeholder.StateStabilized += DialogContainerCharactersPlaceholderStateStabilized;
				AddNode(placeholder);
			}

			activeCharacterIndex = -1;
			// The count is taken before the loop, so placeholders created inside it are not
			// searched. Two entries with the same new TanPath therefore each get their own
			// placeholder.
			var characterPlaceholdersCount = Nodes.Count;

			for (var i = 0; i < characters.Count; i++)
			{
				if (characterPlaceholdersCount > 0)
				{
					for (var j = 0; j < characterPlaceholdersCount; j++)
					{
						var characterPlaceholder = (DialogCharacterPlaceholderWidget)Nodes[j];
						if (characterPlaceholder.Character.TanPath != null && 
						    characterPlaceholder.Character.TanPath.Equals(characters[i].TanPath))
						{
							characterPlaceholder.FillState(characters[i]);
							// A reused placeholder gets an absolute X of OffsetPositionCharacter.X
							// times its list index and keeps its Y.
							characterPlaceholder.Position = new Vector2(
								OffsetPositionCharacter.X * i,
								characterPlaceholder.Position.Y
							);
							break;
						}
						// A new placeholder is created only after the last existing child has
						// failed to match.
						if (j == characterPlaceholdersCount - 1)
						{
							CreateAndAddCharactersPlaceholder(i);
						}
					}
				}
				else
				{
					CreateAndAddCharactersPlaceholder(i);
				}
			}

			//Not exited DialogCharacterPlaceholder handled
			var characterPlaceholderToTransition = new List<(DialogCharacterPlaceholderWidget characterPlaceholder, int newIndex)>();
			// The count is taken again so newly created placeholders are included; the walk runs
			// from the end backwards.
			characterPlaceholdersCount = Nodes.Count;
			for (var i = characterPlaceholdersCount - 1; i >= 0; i--)
			{
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)Nodes[i];
				for (var j = 0; j < characters.Count; j++)
				{
					if (characterPlaceholder.Character.TanPath != null && 
					    characterPlaceholder.Character.TanPath.Equals(characters[j].TanPath))
					{
						//Производится обработка этого DialogCharacterPlaceholder в отдельном Блоке. Из-за изменения может быть разрушен порядок. Позиция для обработки может поменяться в ходе его работы. Обработка идет от последнего в списке к первому, что не нарушает индексацию пока обработка не требует передвижения объекта.
						characterPlaceholderToTransition.Add((characterPlaceholder, j));
						break;
					}
					// A character missing from the list is moved out; its placeholder stays a
					// child until its own state machine unlinks it.
					if (j == characters.Count - 1)
					{
						characterPlaceholder.MoveOut();
					}
				}

				// With an empty list the inner loop never runs, so every child is moved out here.
				if (characters.Count == 0)
				{
					characterPlaceholder.MoveOut();
				}
			}
			
			foreach (var characterPlaceholderParams in characterPlaceholderToTransition)
			{
				// Moves are done after the scan so the loop's indexes stay valid. Each matched
				// child moves to its character's index in the list.
				this.Nodes.Move(Nodes.IndexOf(characterPlaceholderParams.characterPlaceholder),
					characterPlaceholderParams.newIndex);
			}
				
			for (var i = 0; i < Nodes.Count; i++)
			{
				var node = Nodes[i];
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)node;
				
				// Only the first active child is handled. activeCharacterIndex keeps its index
				// from before the move to the front.
				if (characterPlaceholder.Character.IsActive)
				{
					activeCharacterIndex = i;
					Nodes.Move(Nodes.IndexOf(characterPlaceholder), 0);
					return;
				}
			}
		}
		
		public void ClearCharacters()
		{
			// Removes all children at once, with no hide animations.
			Nodes.Clear();
		}

		public void Hide()
		{
			for (var i = Nodes.Count - 1; i >= 0; i--)
			{
				var node = Nodes[i];
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)node;
				characterPlaceholder?.MoveOutByDialog();
			}
		}

		public void GetActiveCharactersId(List<string> activeCharacters)
		{
			for (var i = Nodes.Count - 1; i >= 0; i--)
			{
				var node = Nodes[i];
				var spriteNode = (DialogCharacterPlaceholderWidget)node;
				// Characters that are hiding are skipped, and so are those whose widget has no id
				// yet.
				if (spriteNode.Character.IsActive &&
				    !spriteNode.IsMoveOut())
				{
					var achievementId = spriteNode.GetCharacterId();
					if (achievementId != null)
					{
						activeCharacters.Add(achievementId);
					}
				}
			}
		}

		public void GetActiveCharactersName(List<(string, int)> activeCharacters)
		{
			for (var i = Nodes.Count - 1; i >= 0; i--)
			{
				var node = Nodes[i];
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)node;
				if (characterPlaceholder.Character.IsActive && !characterPlaceholder.IsMoveOut())
				{
					// Every entry gets the same number, activeCharacterIndex + 1; for example 1
					// when the active child was at index 0.
					activeCharacters.Add((characterPlaceholder.GetCharacterName(), activeCharacterIndex + 1));
				}
			}
		}
		
		public bool IsLockedForDialog()
		{
			// Returns true while any child is not in a settled visible state; an empty container
			// returns false.
			foreach (var node in Nodes)
			{
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)node;
				if (!characterPlaceholder.IsShown())
				{
					return true;
				}
			}

			return false;
		}

		public void MoveIn()
		{
			foreach (var node in Nodes)
			{
				var characterPlaceholder = (DialogCharacterPlaceholderWidget)node;
				characterPlaceholder.MoveIn();
			}
		}

		private void DialogContainerCharactersPlaceholderStateStabilized()
		{
			CharacterStateStabilized?.Invoke();
		}
	}
}
