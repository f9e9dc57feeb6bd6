/*
 * Gives SharedStorage a static Activate that passes all its arguments, unchanged, to the inherited
 * Activate.
 */
using System;
using Lime;

namespace Cyvinix.Core1.Common.Store {
	public class SharedStorage : AsyncStorage2<SharedStorage> {
		public static void Activate( String storagePath, Func<Lime.Persistence> yuzuFactory, Lime.Persistence.Format format, Boolean trackExternalChanges, Int64 occupationSize )
		{
			// A factory lambda is handed over instead of an instance, so object creation is left
			// to the inherited Activate.
			Activate( () => new SharedStorage( ), storagePath, yuzuFactory, format, trackExternalChanges, occupationSize );
		} // Activate(..)
	} // class SharedStorage
} // namespace Cyvinix.Core1.Common.Store
