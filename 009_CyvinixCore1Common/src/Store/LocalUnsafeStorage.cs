/*
 * Gives LocalUnsafeStorage a static Activate that passes all its arguments, unchanged, to the
 * inherited Activate.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Store {
	public class LocalUnsafeStorage : AsyncStorage2<LocalUnsafeStorage> {
		/// <summary>
		/// occupationSize defaults to 0, so callers may leave it out; the other arguments must be
		/// given.
		/// </summary>
		public static void Activate( String storagePath, Func<Lime.Persistence> yuzuFactory, Lime.Persistence.Format format, Boolean trackExternalChanges, Int64 occupationSize = 0 )
		{
			Activate( () => new LocalUnsafeStorage( ), storagePath, yuzuFactory, format, trackExternalChanges, occupationSize );
		} // Activate(..)
	} // class LocalUnsafeStorage
} // namespace Cyvinix.Core1.Common.Store
