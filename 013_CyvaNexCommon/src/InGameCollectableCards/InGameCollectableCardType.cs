/*
 * Holds one collectable card's serialized settings: id, display name, description, animation
 * marker, the ids of lists that include it, and a context-to-text map. GetTextDataByContext looks
 * a context up in that map and falls back to the entry stored under the empty-string key. The
 * class-level attribute points the editor's label at GetIdForTangerine, which shows the card by
 * its Id.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;

namespace CyvaNex.Common.InGameCollectableCards
{
	[TangerineTooltip ("Тип, содержащий настройки InGameCollectableCard.\n\nThe type that contains the InGameCollectableCard settings.")]
	[TangerineToStringUsingMethod("GetIdForTangerine")]
	public class InGameCollectableCardType
	{
		string id;
		[YuzuMember]
		[TangerineTooltip ("Идентификатор InGameCollectableCard.\n\nId of the InGameCollectableCard.")]
		public string Id
		{
			get { return id; }
			[Obsolete ("Yuzu Only")]
			set { id = value; }
		}

		string name;
		[YuzuMember]
		[TangerineTooltip ("Название InGameCollectableCard.\n\nName of the InGameCollectableCard.")]
		public string Name
		{
			get { return name; }
			[Obsolete ("Yuzu Only")]
			set { name = value; }
		}

		string description;
		[YuzuMember]
		[TangerineTooltip ("Описание InGameCollectableCard.\n\nDescription of the InGameCollectableCard.")]
		public string Description
		{
			get { return description; }
			[Obsolete ("Yuzu Only")]
			set { description = value; }
		}

		string animationMarkerId;
		[YuzuMember]
		[TangerineTooltip ("Анимационный маркер.\n\nAn animation marker.")]
		public string AnimationMarkerId
		{
			get { return animationMarkerId; }
			[Obsolete ("Yuzu Only")]
			set { animationMarkerId = value; }
		}

		List<string> listIds = new List<string>();
		[YuzuMember]
		[TangerineTooltip ("Идентификаторы списков, в которые включен текущая карточка.\n\nIds of the lists in which the current card is included.")]
		public List<string> ListIds
		{
			get { return listIds; }
			[Obsolete ("Yuzu Only")]
			set { listIds = value; }
		}

		[YuzuMember]
		[Obsolete ("Yuzu Only")]
		[TangerineTooltip ("Текст от контекста. Например, используется для разных картинок воспоминаний.\n\nText from context. For example, it is used for different pictures of memories.")]
		public Dictionary<string, string> ContextualTextData { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// An exact match wins; otherwise the empty-string entry is used; otherwise the result is
		/// null. For example, with entries "" → "A" and "x" → "B", "x" gives "B" and "y" gives "A".
		/// Without the "" entry, "y" gives null. A null context makes Dictionary.TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public string GetTextDataByContext(string context)
		{
			if (ContextualTextData.TryGetValue(context, out string result)) {
				return result;
			}
			if (!ContextualTextData.TryGetValue("", out result)) {
				return null;
			}
			return result;
		}

		[Obsolete ("Tangerine Only")]
		public static string GetIdForTangerine(InGameCollectableCardType source)
		{
			// A null source throws NullReferenceException here.
			return source.Id;
		}
	}
}
