/*
 * Adds LocalNotification to the initializer. It registers a module that installs an
 * AndroidNotificationManager, built with the optional decorator, into LocalNotificationManager,
 * and passes the native environment module's tag along.
 */
using Quarenia.Common.Initializer;

namespace Quarenia.LocalNotifications.Android
{
    public static class QuareniaInitializerExtensions
    {
        public static void LocalNotification(this QuareniaInitializer quareniaInitializer,AndroidNotificationManager.INotificationDecorator notificationDecorator=null)
        {
            quareniaInitializer.RegisterModule(
                LocalNotificationManager.QuareniaInitializerTag,
                ()=>LocalNotificationManager.Initialize(new AndroidNotificationManager(notificationDecorator)),
                Native.Android.NativeEnvironment.QuareniaInitializerTag);
        }
    }
}
