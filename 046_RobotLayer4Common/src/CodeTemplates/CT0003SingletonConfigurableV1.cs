/*
 * Singleton that needs a parameter, so nothing exists until Activate is called with the value.
 * Activate builds the instance, stores the value and then subscribes the instance to changes of
 * the DemoStorage member in the shared async storage. Instance stays null before activation, and a
 * second Activate throws InvalidOperationException.
 */
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using System;

namespace Robot.Layer4.Common.CodeTemplates
{
    public class CT0003SingletonConfigurableV1
    {
#region Demo Storage
        private class DemoStorage : IAsyncStorage2Member
        {
            void IAsyncStorage2Member.OnChanged()
            {
            }

            IAsyncStorage2Member IAsyncStorage2Member.Clone()
            {
                // MemberwiseClone makes a shallow copy, which is enough while the class has no
                // fields.
                return (DemoStorage) MemberwiseClone();
            }
        }
#endregion

        public static CT0003SingletonConfigurableV1 Instance { get; private set; }

        private readonly int demoField;
        
        private ISubscription demoSubscription;

        private CT0003SingletonConfigurableV1(int demoParameter)
        {
            demoField = demoParameter;
        }

        private void Initialize()
        {
            // The subscription token is written into demoSubscription through ref, and
            // DemoOnChanged receives the type that changed.
            AsyncStorage2<SharedStorage>.Instance.DataChanged.Subscribe(ref demoSubscription, null, typeof(DemoStorage), DemoOnChanged);
        }

        private void DemoOnChanged(Type type)
        {
        }

        public static void Activate(int demoParameter)
        {
            if (Instance != null) throw new InvalidOperationException("CT0003SingletonConfigurableV1 already activated");

            Instance = new CT0003SingletonConfigurableV1(demoParameter);
            Instance.Initialize();
        }
    }
}
