/*
 * Identifies cities by a string Id. There are fixed instances for the pool and the main sequence,
 * an external city tied to a folder path, and a virtual city whose config comes from a factory.
 * Order follows CityManager.EnumerateCities, which is re-read on every comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Match3.Meta
{
	[System.Diagnostics.DebuggerDisplay("City {Id}")]
	public class City
	{
		static List<City> allCities => CityManager.EnumerateCities().ToList();

		public string Id { get; }

		public City(string id)
		{
			Id = id;
		}

		sealed class OrderComparer : IComparer<City>
		{
			public int Compare(City lhs, City rhs)
			{
				// A city missing from the list has index -1, so it sorts before every listed city.
				return allCities.IndexOf(lhs).CompareTo(allCities.IndexOf(rhs));
			}
		}

		sealed class IdEqualityComparer : IEqualityComparer<City>
		{
			public bool Equals(City lhs, City rhs)
			{
				// Null or empty Ids never compare equal, not even a city with itself.
				return !string.IsNullOrEmpty(lhs?.Id) && !string.IsNullOrEmpty(rhs?.Id) && lhs.Id == rhs.Id;
			}

			public int GetHashCode(City city)
			{
				return city?.Id.GetHashCode() ?? 0;
			}
		}

		public static readonly IComparer<City> Comparer = new OrderComparer();

		public static readonly IEqualityComparer<City> EqualityComparer = new IdEqualityComparer();
		
		public static readonly City Pool = new City("Pool");

		public static readonly City Main = new City("MainSequence");
	}

	public class ExternalCity : City
	{
		public string FolderPath { get; }

		public ExternalCity(string folderPath) : base("External")
		{
			FolderPath = folderPath;
		}

		public static readonly ExternalCity None = new ExternalCity(string.Empty);
	}

	public class VirtualCity : City
	{
		private readonly Func<CityConfig> configFactory;

		public VirtualCity(string id, Func<CityConfig> configFactory) : base(id)
		{
			this.configFactory = configFactory;
		}

		public CityConfig GetConfig()
		{
			// Returns null when no factory was given.
			return configFactory?.Invoke();
		}
	}
}
