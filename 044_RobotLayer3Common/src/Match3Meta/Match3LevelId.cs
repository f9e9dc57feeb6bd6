/*
 * An identifier for a match-3 level made of a city id and an index within it. Yuzu fills it
 * through the setters, while other code builds it through the internal constructor.
 */
using System;
using System.Collections.Generic;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta
{
	public struct Match3LevelId
	{
		[YuzuMember]
		public string CityId
		{
			readonly get { return cityId; }
			[Obsolete("Yuzu Only")]
			set { cityId = value; }
		}

		[YuzuMember]
		public int Index
		{
			readonly get { return index; }
			[Obsolete("Yuzu Only")]
			set { index = value; }
		}

		internal Match3LevelId(string cityId, int index)
		{
			this.cityId = cityId;
			this.index = index;
		}

		/// <summary>
		/// The struct does not override Equals, so the default comparer compares CityId and Index
		/// field by field.
		/// </summary>
		public static readonly EqualityComparer<Match3LevelId> Comparer = EqualityComparer<Match3LevelId>.Default;

		private string cityId;
		private int index;
	}
}
