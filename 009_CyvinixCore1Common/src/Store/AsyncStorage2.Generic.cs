using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Lime;

namespace Cyvinix.Core1.Common.Store {
	/// <summary>
	/// A store of members kept in one file. Each storage type (T) has its own instance, made by
	/// Activate, which loads the file. A change is made on a clone of the member, which then replaces
	/// the stored one; the file is written at once or, by default, soon after on the thread pool.
	/// </summary>
	public partial class AsyncStorage2<T> : AsyncStorage2 where T : AsyncStorage2<T> {
		public delegate void ChangeDelegate<M>( ref M member ) where M : class, IAsyncStorage2Member;

		public static T Instance { get; private set; }

		private readonly object sync = new object( );
		private Dictionary<String, IAsyncStorage2Member> members = new Dictionary<String, IAsyncStorage2Member>( );
		private String storagePath;
		private Persistence persistence;
		private Persistence.Format format;
		private Boolean isSaveScheduled;

		protected static void Activate( Func<T> factory, String storagePath, Func<Persistence> yuzuFactory, Persistence.Format format, Boolean trackExternalChanges, Int64 occupationSize )
		{
			var storage = factory( );
			storage.storagePath = storagePath;
			storage.persistence = yuzuFactory( );
			storage.format = format;
			storage.Load( );
			Instance = storage;
		} // Activate(..)

		/// <summary>
		/// The stored member, or a new one when none was stored yet (the new one is not stored).
		/// </summary>
		public M Get<M>( ) where M : class, IAsyncStorage2Member, new( )
		{
			lock( sync ) {
				return members.TryGetValue( KeyOf<M>( ), out var member ) ? (M)member : new M( );
			}
		} // Get<M>()

		public static void Change<M>( ChangeDelegate<M> change, Boolean saveImmediately = false ) where M : class, IAsyncStorage2Member, new( )
		{
			var storage = Instance;
			if( storage == null ) {
				return;
			}
			M member;
			lock( storage.sync ) {
				member = storage.members.TryGetValue( KeyOf<M>( ), out var stored ) ? (M)stored.Clone( ) : new M( );
			}
			change( ref member );
			lock( storage.sync ) {
				storage.members[KeyOf<M>( )] = member;
			}
			member.OnChanged( );
			if( saveImmediately ) {
				storage.Save( );
			} else {
				storage.ScheduleSave( );
			}
		} // Change<M>(..)

		private static String KeyOf<M>( ) => typeof( M ).FullName;

		private void Load( )
		{
			if( !File.Exists( storagePath ) ) {
				return;
			}
			using( var stream = File.OpenRead( storagePath ) ) {
				members = persistence.ReadObject<Dictionary<String, IAsyncStorage2Member>>( storagePath, stream ) ?? new Dictionary<String, IAsyncStorage2Member>( );
			}
		} // Load()

		private void ScheduleSave( )
		{
			lock( sync ) {
				if( isSaveScheduled ) {
					return;
				}
				isSaveScheduled = true;
			}
			ThreadPool.QueueUserWorkItem( _ => Save( ) );
		} // ScheduleSave()

		/// <summary>
		/// Writes a temporary file and then moves it over the old one, so a crash mid-write keeps
		/// the previous save.
		/// </summary>
		private void Save( )
		{
			lock( sync ) {
				isSaveScheduled = false;
				var directory = Path.GetDirectoryName( storagePath );
				if( !String.IsNullOrEmpty( directory ) ) {
					Directory.CreateDirectory( directory );
				}
				var temporaryPath = storagePath + ".tmp";
				using( var stream = new FileStream( temporaryPath, FileMode.Create ) ) {
					persistence.WriteObject( storagePath, stream, members, format );
				}
				File.Move( temporaryPath, storagePath, true );
			}
		} // Save()
	} // class AsyncStorage2<T>
} // namespace Cyvinix.Core1.Common.Store
