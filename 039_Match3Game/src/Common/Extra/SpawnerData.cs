/*
 * Holds the settings for one weighted spawn entry: the SpawnKind to produce, its group, weight and
 * minimum, plus four advanced values (Max, Amount, IsFull, IsOnce) that count only when IsAdvanced
 * is set. Yuzu fills the properties through setters reserved for it. The advanced four are written
 * only when IsAdvancedSpawn returns true, and equality ignores them on plain entries in the same
 * way. SpawnerExtra's enumerator reads these values to decide which kind of spawn entry to build
 * for each setting.
 */
using System;
using Cyvinix.Core1.Common;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Yuzu;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, хранящий сведения о порождении механик\n\n" +
		"A data set that stores information about the mechanics spawning"
	)]
	public class SpawnerData : ICloneable, IEquatable<SpawnerData>
	{
		private int group;
		private SpawnKind spawnKind;
		private int min;
		private bool isAdvanced;
		private int weight;
		private int max;
		private int amount;
		private bool isFull;
		private bool isOnce;

		/// <summary>
		/// Uses the name of ItemKind.ItemMarble4 as the mechanic id.
		/// </summary>
		public SpawnerData()
			: this(ItemKind.ItemMarble4.ToString()) { }

		/// <summary>
		/// Defaults are group 0, Min 0 and a plain entry of weight 100. The advanced values start
		/// at Max 10, Amount 1, IsFull true and IsOnce false, so turning IsAdvanced on begins from
		/// a range that passes IsValidRange (1 &lt;= 10 - 0).
		/// </summary>
		public SpawnerData(string mechanicId)
			: this(0, 0, false, 100, 10, 1, true, false, new SpawnKind(mechanicId, new SpecificLevel())) { }

		public SpawnerData(int group, int min, bool isAdvanced, int weight, int max, int amount, bool isFull, bool isOnce, SpawnKind spawnKind)
		{
			Group = group;
			Min = min;
			IsAdvanced = isAdvanced;
			Weight = weight;
			Max = max;
			Amount = amount;
			IsFull = isFull;
			IsOnce = isOnce;
			SpawnKind = spawnKind;
		}

		/// <summary>
		/// MemberwiseClone copies every value field, then SpawnKind is replaced with Cloner.Clone's
		/// result instead of the reference that MemberwiseClone copied from this instance.
		/// </summary>
		public SpawnerData Clone()
		{
			var clone = (SpawnerData)MemberwiseClone();
			clone.SpawnKind = Cloner.Clone(SpawnKind);

			return clone;
		}

		/// <summary>
		/// Group, Weight, Min, IsAdvanced and SpawnKind must match. Max, Amount, IsFull and IsOnce
		/// are compared only when IsAdvanced is true, the same condition that decides whether Yuzu
		/// writes them. Example: two plain entries that differ only in Max (10 vs 20) are equal,
		/// but if both are advanced they are not. This instance's SpawnKind is dereferenced, so it
		/// must not be null.
		/// </summary>
		public bool Equals(SpawnerData other)
		{
			if (other == null ||
				Group != other.Group ||
				Weight != other.Weight ||
				Min != other.Min ||
				IsAdvanced != other.IsAdvanced ||
				!SpawnKind.Equals(other.SpawnKind)
				)
			{
				return false;
			}
			return !IsAdvanced || (Max == other.Max && Amount == other.Amount && IsFull == other.IsFull && IsOnce == other.IsOnce);
		}

		public override bool Equals(object other)
		{
			return Equals(other as SpawnerData);
		}

		public override int GetHashCode()
		{
			return Group ^ SpawnKind.GetHashCode() ^ Weight ^ Min ^ Max ^ Amount ^ IsFull.GetHashCode() ^ IsOnce.GetHashCode() ^ IsAdvanced.GetHashCode();
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		#region Yuzu Only

#pragma warning disable 0809

		[YuzuMember]
		[TangerineIgnore]
		[Obsolete("Use \"SpawnKind\" instead")]
		public string Kind { get; set; }

		[YuzuMember]
		[TangerineTooltip(
			"Номер группы в которую включен элемент порождения.\n\n" +
			"Number of the group in which element is included."
		)]
		public int Group
		{
			get { return group; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { group = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Тип порождаемого элемента.\n\n" +
			"Type of the spawning element."
		)]
		public SpawnKind SpawnKind
		{
			get { return spawnKind; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { spawnKind = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Минимальное количество порождаемого элемента.\n\n" +
			"Minimal count of spawning element."
		)]
		public int Min
		{
			get { return min; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { min = value; }
		}

		/// <summary>
		/// The only member marked YuzuRequired, so serialized data is expected to carry it; its
		/// value decides whether the four advanced members below are written at all.
		/// </summary>
		[YuzuRequired]
		[TangerineTooltip(
			"Используются ли дополнительные настройки.\n\n" +
			"Are advanced options being used."
		)]
		public bool IsAdvanced
		{
			get { return isAdvanced; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { isAdvanced = value; }
		}

		[YuzuMember]
		[TangerineTooltip(
			"Шанс (вес) успешности порождения.\n\n" +
			"Chance (wight) of successful spawning."
		)]
		public int Weight
		{
			get { return weight; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { weight = value; }
		}

		/// <summary>
		/// Written only when IsAdvancedSpawn returns true; the same condition guards Amount, IsFull
		/// and IsOnce.
		/// </summary>
		[YuzuMember]
		[YuzuSerializeIf(nameof(IsAdvancedSpawn))]
		[TangerineTooltip(
			"Максимальное количество порождаемого элемента.\n\n" +
			"Maximal count of spawning element."
		)]
		public int Max
		{
			get { return max; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { max = value; }
		}

		[YuzuMember]
		[YuzuSerializeIf(nameof(IsAdvancedSpawn))]
		[TangerineTooltip(
			"Требуемое количество элементов, которое выпадет в диапазоне от Min до Max.\n\n" +
			"The required number of elements, which will drop in the range from Min to Max chips."
		)]
		public int Amount
		{
			get { return amount; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { amount = value; }
		}

		[YuzuMember]
		[YuzuSerializeIf(nameof(IsAdvancedSpawn))]
		[TangerineTooltip(
			"Чекбокс (галочка), которая отвечает за отрезание диапазона. Если галочка снята, то энтри перезапустит отсчет сразу после выпадения требуемого количества Item'ов, не дожидаясь конца диапазона (выпадения Max фишек). Если галочка установлена, то энтри не перезапустится, пока не выпадет Max фишек, даже если требуемые элементы уже выпали.\n\n" +
			"checkbox (tick), which is responsible for cutting the range. If the checkbox is unchecked, then Entry will restart the countdown immediately after the required number of Items has dropped out, without waiting for the end of the range (Max chips dropped out). If the checkbox is checked, the entry will not restart until Max chips are dropped, even if the required Items have already dropped out."
		)]
		public bool IsFull
		{
			get { return isFull; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { isFull = value; }
		}

		[YuzuMember]
		[YuzuSerializeIf(nameof(IsAdvancedSpawn))]
		[TangerineTooltip(
			"Чекбокс (галочка), при установке которой энтри отыгрывается только один раз за уровень (не перезапускается вообще). " +
			"Если снята, энтри перезапускается бесконечное количество раз.\n\n" +
			"Сheckbox (tick), when installed, the entry will be played only once per level (it will not be restarted at all). " +
			"If unchecked, Entry is restarted an infinite number of times."
		)]
		public bool IsOnce
		{
			get { return isOnce; }
			[Obsolete("Yuzu only"), YuzuOnly]
			set { isOnce = value; }
		}

		/// <summary>
		/// Plain entries always pass. Advanced ones need a positive Amount and Max, and Amount no
		/// larger than Max - Min: with Min 2 and Max 10, Amount 8 passes and 9 fails.
		/// </summary>
		public bool IsValidRange => !IsAdvanced || (Amount > 0 && Max > 0 && Amount <= Max - Min);

		/// <summary>
		/// Named by the YuzuSerializeIf attributes to decide whether the advanced members are
		/// serialized.
		/// </summary>
		[Obsolete("Yuzu only")]
		public bool IsAdvancedSpawn()
		{
			return IsAdvanced;
		}

#pragma warning restore 0809

		#endregion
	}
}
