// Stand-in for the Lime engine: the device language and culture that Cyvinix.Solvelix.Common reports, taken from the process culture.
using System.Globalization;

namespace Lime
{
	public static partial class Localization
	{
		public static CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentUICulture;

		public static string GetCurrentLanguage() => GetCurrentCultureInfo().TwoLetterISOLanguageName;
	}
}
