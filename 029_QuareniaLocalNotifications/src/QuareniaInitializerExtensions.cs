/*
 * Adds a LocalNotification hook that registers a deferred LocalNotificationManager.Initialize call
 * under the manager's tag, passing the chosen backend through.
 */
using Quarenia.Common.Initializer;
using Quarenia.Common;

namespace Quarenia.LocalNotifications
{
    public static class QuareniaInitializerExtensions
    {

        public static void LocalNotification(this QuareniaInitializer quareniaInitializer, ILocalNotificationImplementation implementation)
        {
            quareniaInitializer.RegisterModule(LocalNotificationManager.QuareniaInitializerTag, () => LocalNotificationManager.Initialize(implementation));
        }
    }
}
