using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.StorageManagement;
using Yuzu;

namespace Cyvinix.Core1.Common.Store {
	public class AsyncStorage2 {
		public class AsyncStorage2OccupationReason : Cyvinix.Core1.Common.StorageManagement.StorageManager.IOccupationReason {
			String Cyvinix.Core1.Common.StorageManagement.StorageManager.IOccupationReason.Id => nameof( AsyncStorage2OccupationReason );

			/// <summary>
			/// Equality needs both the same reason type and the same Id, so any instance of this
			/// reason matches any other and disk space held by all stores counts as one tag.
			/// </summary>
			Boolean Cyvinix.Core1.Common.StorageManagement.StorageManager.IOccupationReason.IsEqualsTo( Cyvinix.Core1.Common.StorageManagement.StorageManager.IOccupationReason another ) => another is AsyncStorage2OccupationReason && ( (Cyvinix.Core1.Common.StorageManagement.StorageManager.IOccupationReason)this ).Id == another.Id;
		} // class AsyncStorage2OccupationReason

		/// <summary>
		/// What a storage file holds: the members by type name and the time of the last change.
		/// </summary>
		public class StorageData {
			[YuzuMember]
			public Dictionary<String, IAsyncStorage2Member> Members = new Dictionary<String, IAsyncStorage2Member>( );

			[YuzuMember]
			public DateTimeOffset ChangeDate;
		} // class StorageData
	} // class AsyncStorage2
} // namespace Cyvinix.Core1.Common.Store
