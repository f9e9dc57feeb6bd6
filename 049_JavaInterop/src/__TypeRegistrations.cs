/*
 * Registers a resolver with TypeManager for Java classes in the "timber/log" package, mapping each
 * Java class name to a .NET type name through a lazily built table, then loading that type by
 * name.
 */
namespace Java.Interop {

	internal class __TypeRegistrations {

		static string[] package_timber_log_mappings;

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[]{
					"timber/log",
				},
				new System.Converter<string, System.Type>[]{
					new System.Converter<string, System.Type>(lookup_timber_log_package),
				});
		}

		private static System.Type Lookup (string[] mappings, string javaType)
		{
			string type = TypeManager.LookupTypeMapping (mappings, javaType);
			// An unmapped Java class yields null instead of a type.
			if (type == null) {
				return null;
			}
			return System.Type.GetType (type);
		}

		private static System.Type lookup_timber_log_package (string klass)
		{
			// The table is built on the first lookup and reused afterward.
			if (package_timber_log_mappings == null) {
				package_timber_log_mappings = new string[]{
					"timber/log/Timber:TimberLog.Timber",
					"timber/log/Timber$DebugTree:TimberLog.Timber/DebugTree",
					"timber/log/Timber$Tree:TimberLog.Timber/Tree",
				};
			}
			return Lookup (package_timber_log_mappings, klass);
		}
	}
}
