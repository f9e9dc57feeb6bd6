/*
 * Gives LocalEncryptedStorage a static Activate that passes all its arguments, unchanged, to the
 * inherited Activate.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Store {
	public class LocalEncryptedStorage : AsyncStorage2<LocalEncryptedStorage> {
		public static void Activate( String storagePath, Func<Lime.Persistence> yuzuFactory, Lime.Persistence.Format format, Boolean trackExternalChanges, Int64 occupationSize )
		{
			// A factory lambda is passed rather than an instance, so the inherited Activate
			// creates the object itself.
			Activate( () => new LocalEncryptedStorage( ), storagePath, yuzuFactory, format, trackExternalChanges, occupationSize );
		} // Activate(..)
	} // class LocalEncryptedStorage
} // namespace Cyvinix.Core1.Common.Store
