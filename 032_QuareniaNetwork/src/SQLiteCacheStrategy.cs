/*
 * Stores response bytes in an SQLite table keyed by the pair of universal id and context id. One
 * connection is opened lazily in the documents folder on first use and then reused, and each
 * access makes sure the table exists. Writes look up the existing row first and then update it or
 * insert a new one, so repeated puts for one pair replace its data instead of adding rows.
 */
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using SQLite;

namespace Quarenia.Network
{
	public class SQLiteCacheStrategy : ICachingStrategy
	{
		public const string DefaultDatabaseName = "QuareniaNetworkCacheSQLite";
		/// <summary>
		/// Open read-write, create the file if it is absent, and share the page cache between
		/// connections.
		/// </summary>
		public const SQLiteOpenFlags Flags =
			SQLiteOpenFlags.ReadWrite |
			SQLiteOpenFlags.Create |
			SQLiteOpenFlags.SharedCache;


		[Table("CachedItems")]
		[Preserve(AllMembers = true)]
		private class CacheItem
		{
			/// <summary>
			/// Surrogate key used by Update and Delete; lookups go by the two id columns.
			/// </summary>
			[PrimaryKey][AutoIncrement]
			public int Id { get; set; }
			public string UniversalId { get; set; }
			public string ContextId { get; set; }
			public byte[] Data { get; set; }
		}

		private SQLiteConnection activeDB;

		public static string GetDatabasePath(string databaseName)
		{
			var documentsDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			// A null name falls back to the default database name, for example
			// "QuareniaNetworkCacheSQLite.db3" under the documents folder.
			return Path.Combine(documentsDir, $"{databaseName ?? DefaultDatabaseName}.db3");
		}

		#region ICachingStrategy implementation

		public byte[] FindData(string contextId, string universalId)
		{
			return GetCachedItem(contextId, universalId)?.Data;
		}

		public void PutData(string contextId, string universalId, byte[] data)
		{
			SQLiteConnection db = GetDB();
			CacheItem item = GetCachedItem(contextId, universalId);
			CacheItem updatedItem = new CacheItem()
			{
				UniversalId = universalId,
				ContextId = contextId,
				Data = data,
			};
			if (item == null) {
				db.Insert(updatedItem);
				return;
			}

			// Reusing the found row's Id turns the write into an update of that row.
			updatedItem.Id = item.Id;
			db.Update(updatedItem);
		}
		
		public bool DropCacheFor(string contextId, string universalId)
		{
			SQLiteConnection db = GetDB();
			CacheItem item = GetCachedItem(contextId, universalId);
			// False when no row matches or the delete removed nothing.
			return item != null && db.Delete<CacheItem>(item.Id) > 0;
		}

		#endregion

		private SQLiteConnection GetDB()
		{
			if (activeDB == null) {
				// This strategy always uses the default name.
				string dbPath = GetDatabasePath(DefaultDatabaseName);
				
				FileInfo fileInfo = new FileInfo(dbPath);
				// Creates the folder if it is missing; the Create flag lets the connection create
				// the file itself.
				fileInfo.Directory.Create();
				
				activeDB = new SQLiteConnection(dbPath, Flags, true);
			}

			// Called on every access, not only when the connection opens, so the table exists
			// before each query.
			activeDB.CreateTable<CacheItem>();

			return activeDB;
		}

		[CanBeNull]
		private CacheItem GetCachedItem(string contextId, string universalId)
		{
			var db = GetDB();
			if (db == null) return null;
			
			// Column names come from nameof, so renaming a property keeps the query in step, and
			// the values are bound as ? parameters.
			string request = $"SELECT * FROM CachedItems WHERE {nameof(CacheItem.UniversalId)} = ?"
				+ $" AND {nameof(CacheItem.ContextId)} = ?";
			
			// When no row matches, FirstOrDefault gives null, which FindData returns as null data.
			return db.Query<CacheItem>(request, universalId, contextId).FirstOrDefault();
		}
	}
}
