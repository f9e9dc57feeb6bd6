using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;

namespace Cyvinix.Core1.Common.Store {
	/// <summary>
	/// A store of members kept in one file. Each storage type (T) has its own instance, made by
	/// Activate, which loads the file. A change is made on a clone of the member, which then replaces
	/// the stored one; the file is written at once or, by default, soon after on the thread pool.
	/// DataChanged tells by member type what has changed: a subscriber to one type at each change of
	/// it, a subscriber to every type the types changed in a second together, on the main thread (a
	/// change saved at once tells them at once); ChangeDate, kept with the members, is the time of
	/// the last change.
	/// </summary>
	public partial class AsyncStorage2<T> : AsyncStorage2 where T : AsyncStorage2<T> {
		public static T Instance { get; private set; }

		public SubscriptionHelper<Type> DataChanged => dataChanged;

		public DateTimeOffset ChangeDate { get; private set; }

		private readonly object sync = new object( );
		private Dictionary<String, IAsyncStorage2Member> members = new Dictionary<String, IAsyncStorage2Member>( );
		private String storagePath;
		private Persistence persistence;
		private Persistence.Format format;
		private Boolean isSaveScheduled;
		private readonly ChangedTypes dataChanged = new ChangedTypes( );
		private readonly HashSet<Type> untoldTypes = new HashSet<Type>( );
		private Boolean isTellingScheduled;
		private static readonly TimeSpan TellingDelay = TimeSpan.FromSeconds( 1 );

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
		/// The stored member; one that was not stored yet is created and stored, so that later calls
		/// see the same member.
		/// </summary>
		public M Get<M>( ) where M : class, IAsyncStorage2Member, new( )
		{
			lock( sync ) {
				if( !members.TryGetValue( KeyOf<M>( ), out var member ) ) {
					members[KeyOf<M>( )] = member = new M( );
				}
				return (M)member;
			}
		} // Get<M>()

		// A Change of a member made inside a running Change of the same member edits the copy that
		// the outer Change is editing, so the outer one does not save over it.
		[ThreadStatic] private static Dictionary<String, IAsyncStorage2Member> changingField;
		private static Dictionary<String, IAsyncStorage2Member> changing => changingField ??= new Dictionary<String, IAsyncStorage2Member>( );
		public static void Change<M>( AsyncStorage2MemberProcessor<M> change, Boolean saveImmediately = false ) where M : class, IAsyncStorage2Member, new( )
		{
			var storage = Instance;
			if( storage == null ) {
				return;
			}
			M member;
			if( changing.TryGetValue( KeyOf<M>( ), out var open ) ) {
				member = (M)open;
				change( ref member );
				changing[KeyOf<M>( )] = member;
				return;
			}
			Byte[] before = null;
			lock( storage.sync ) {
				if( storage.members.TryGetValue( KeyOf<M>( ), out var stored ) ) {
					before = storage.Serialize( stored );
					member = (M)stored.Clone( );
				} else {
					member = new M( );
				}
			}
			changing[KeyOf<M>( )] = member;
			try { change( ref member ); member = (M)changing[KeyOf<M>( )]; } finally { changing.Remove( KeyOf<M>( ) ); }
			// A change that leaves what is saved of a stored member as it was is kept, but it is no
			// change: nothing is dated, saved or notified.
			var unchanged = before != null && before.AsSpan( ).SequenceEqual( storage.Serialize( member ) );
			lock( storage.sync ) {
				storage.members[KeyOf<M>( )] = member;
				if( !unchanged ) {
					storage.ChangeDate = DateTimeOffset.UtcNow;
				}
			}
			if( unchanged ) {
				return;
			}
			member.OnChanged( );
			storage.Saved( saveImmediately );
			storage.dataChanged.Each.Notify( typeof( M ) );
			storage.Gather( typeof( M ), saveImmediately );
		} // Change<M>(..)

		/// <summary>
		/// A helper that notifies its subscribers whenever the member M changes.
		/// </summary>
		public SubscriptionHelper CreateSubscriptionHelperForType<M>( String tag, Int32 subscriptionsCountLimit = 0 ) where M : class, IAsyncStorage2Member
		{
			ISubscription subscription = null;
			BasicSubscriptionHelper helper = null;
			helper = new BasicSubscriptionHelper( tag, subscriptionsCountLimit,
				onSubscriptionStarted: ( ) => DataChanged.Subscribe( ref subscription, null, typeof( M ), _ => ( (SubscriptionHelper)helper ).Notify( ) ),
				onSubscriptionEnded: ( ) => subscription?.Unsubscribe( ) );
			return helper;
		} // CreateSubscriptionHelperForType<M>(..)

		/// <summary>
		/// A copy whose members are clones of these, with the same change date and file settings.
		/// </summary>
		public T Clone( )
		{
			var clone = (T)MemberwiseClone( );
			lock( sync ) {
				clone.members = new Dictionary<String, IAsyncStorage2Member>( );
				foreach( var pair in members ) {
					clone.members[pair.Key] = pair.Value.Clone( );
				}
			}
			return clone;
		} // Clone()

		/// <summary>
		/// Takes the members and change date of another storage (such as a downloaded save) and
		/// writes them at once.
		/// </summary>
		public void Replace( T source )
		{
			var copy = source.Clone( );
			SetData( copy.members, copy.ChangeDate, true );
		} // Replace(..)

		/// <summary>
		/// Drops every member and writes the empty storage at once.
		/// </summary>
		public void Reset( ) => SetData( new Dictionary<String, IAsyncStorage2Member>( ), DateTimeOffset.UtcNow, true );

		/// <summary>
		/// Drops every member; the empty storage is written soon after, like a change.
		/// </summary>
		public void SoftReset( ) => SetData( new Dictionary<String, IAsyncStorage2Member>( ), DateTimeOffset.UtcNow, false );

		public void SerializeToStream( Stream stream )
		{
			lock( sync ) {
				( persistence ?? PersistenceLibrary.ForGameProgress ).WriteObject( storagePath, stream, new StorageData { Members = members, ChangeDate = ChangeDate }, format );
			}
		} // SerializeToStream(..)

		/// <summary>
		/// Reads members and change date written by SerializeToStream; false, with nothing
		/// changed, when the stream holds no storage.
		/// </summary>
		public Boolean TryReadFromStream( Stream stream )
		{
			var data = ( persistence ?? PersistenceLibrary.ForGameProgress ).ReadObject<StorageData>( storagePath, stream );
			if( data?.Members == null ) {
				return false;
			}
			lock( sync ) {
				members = data.Members;
				ChangeDate = data.ChangeDate;
			}
			return true;
		} // TryReadFromStream(..)

		private void SetData( Dictionary<String, IAsyncStorage2Member> newMembers, DateTimeOffset changeDate, Boolean saveImmediately )
		{
			List<Type> types;
			lock( sync ) {
				types = new List<Type>( );
				foreach( var member in members.Values ) {
					types.Add( member.GetType( ) );
				}
				foreach( var member in newMembers.Values ) {
					types.Add( member.GetType( ) );
				}
				members = newMembers;
				ChangeDate = changeDate;
			}
			if( storagePath != null ) {
				Saved( saveImmediately );
			}
			DataChanged.Notify( new HashSet<Type>( types ) );
		} // SetData(..)

		private void Saved( Boolean saveImmediately )
		{
			if( saveImmediately ) {
				Save( );
			} else {
				ScheduleSave( );
			}
		} // Saved(..)

		private void Gather( Type type, Boolean tellNow )
		{
			lock( sync ) {
				untoldTypes.Add( type );
				if( !tellNow ) {
					if( isTellingScheduled ) {
						return;
					}
					isTellingScheduled = true;
				}
			}
			if( tellNow ) {
				TellTogether( false );
			} else {
				System.Threading.Tasks.Task.Delay( TellingDelay ).ContinueWith( _ => Application.InvokeOnMainThread( ( ) => TellTogether( true ) ) );
			}
		} // Gather(..)

		// A telling at once leaves the scheduled one waiting, so no second one is scheduled beside it.
		private void TellTogether( Boolean scheduled )
		{
			HashSet<Type> types;
			lock( sync ) {
				types = new HashSet<Type>( untoldTypes );
				untoldTypes.Clear( );
				if( scheduled ) {
					isTellingScheduled = false;
				}
			}
			if( types.Count > 0 ) {
				dataChanged.Together.Notify( types );
			}
		} // TellTogether(..)

		private static String KeyOf<M>( ) => typeof( M ).FullName;

		private Byte[] Serialize( IAsyncStorage2Member member )
		{
			var stream = new MemoryStream( );
			( persistence ?? PersistenceLibrary.ForGameProgress ).WriteObject( storagePath, stream, member, format );
			return stream.ToArray( );
		} // Serialize(..)

		private void Load( )
		{
			if( !File.Exists( storagePath ) ) {
				return;
			}
			using( var stream = File.OpenRead( storagePath ) ) {
				TryReadFromStream( stream );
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
					SerializeToStream( stream );
				}
				File.Move( temporaryPath, storagePath, true );
			}
		} // Save()

		/// <summary>
		/// DataChanged: subscribers to one type are told by Each, subscribers to every type by
		/// Together; its Notify tells both.
		/// </summary>
		private class ChangedTypes : SubscriptionHelper<Type> {
			public readonly SubscriptionHelper<Type> Each = new BasicSubscriptionHelper<Type>( nameof( DataChanged ) );
			public readonly SubscriptionHelper<Type> Together = new BasicSubscriptionHelper<Type>( nameof( DataChanged ) );

			void SubscriptionHelper<Type>.Subscribe( ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Type key, Action<Type> onChanged ) => Each.Subscribe( ref subscription, onAssignSubscription, key, onChanged );
			void SubscriptionHelper<Type>.Subscribe( ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action<IEnumerable<Type>> onChanged ) => Together.Subscribe( ref subscription, onAssignSubscription, onChanged );
			Boolean SubscriptionHelper<Type>.HasSubscription( Type key ) => Each.HasSubscription( key );

			void SubscriptionHelper<Type>.Notify( Type key )
			{
				Each.Notify( key );
				Together.Notify( key );
			} // Notify(..)

			void SubscriptionHelper<Type>.Notify( IEnumerable<Type> keys )
			{
				Each.Notify( keys );
				Together.Notify( keys );
			} // Notify(..)

			void SubscriptionHelper<Type>.NotifyAll( )
			{
				Each.NotifyAll( );
				Together.NotifyAll( );
			} // NotifyAll()
		} // class ChangedTypes
	} // class AsyncStorage2<T>

	public delegate void AsyncStorage2MemberProcessor<M>( ref M member ) where M : class, IAsyncStorage2Member;
} // namespace Cyvinix.Core1.Common.Store
