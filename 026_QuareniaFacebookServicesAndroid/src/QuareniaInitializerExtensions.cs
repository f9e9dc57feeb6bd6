/*
 * Adds a QuareniaInitializer extension that registers the Facebook module, whose setup creates the
 * AndroidFacebookServices singleton; the native environment's tag is also passed.
 */
using Quarenia.Common.Initializer;

namespace Quarenia.FacebookServices.Android
{
	public static class QuareniaInitializerExtensions
	{
		public static void FacebookServices(this QuareniaInitializer quareniaInitializer)
		{
			quareniaInitializer.RegisterModule(
				Quarenia.FacebookServices.FacebookServices.QuareniaInitializerTag,
				() =>
				{
					AndroidFacebookServices.Initialize();
				},
				Native.Android.NativeEnvironment.QuareniaInitializerTag);
		}
	}
}
