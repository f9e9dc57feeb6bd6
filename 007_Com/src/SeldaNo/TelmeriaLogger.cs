/*
 * Static shortcuts in the SeldaNo namespace that forward each log level (v, d, i, w and e) with
 * its tag and text to the same-named uppercase method of the binding's logger.
 */
using Com.Telmeria.Xamarin.Util;

namespace SeldaNo
{
	public class TelmeriaLogger
	{
		public static void v(string tag, string log)
		{
			// The full namespace is needed because inside SeldaNo the bare name TelmeriaLogger
			// resolves to this class, which has no V method.
			Com.Telmeria.Xamarin.Util.TelmeriaLogger.V(tag, log);
		}

		public static void d(string tag, string log)
		{
			Com.Telmeria.Xamarin.Util.TelmeriaLogger.D(tag, log);
		}

		public static void i(string tag, string log)
		{
			Com.Telmeria.Xamarin.Util.TelmeriaLogger.I(tag, log);
		}

		public static void w(string tag, string log)
		{
			Com.Telmeria.Xamarin.Util.TelmeriaLogger.W(tag, log);
		}

		public static void e(string tag, string log)
		{
			Com.Telmeria.Xamarin.Util.TelmeriaLogger.E(tag, log);
		}
	}
}
