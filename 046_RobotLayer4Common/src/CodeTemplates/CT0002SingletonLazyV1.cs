/*
 * Lazy singleton: Lazy<T> creates the instance on the first read of Instance. DemoProperty calls
 * Initialize on every read, so the costly value is computed on first use rather than at
 * construction.
 */
using Cyvinix.Core1.Common.Utils;
using System;
using System.Threading;

namespace Robot.Layer4.Common.CodeTemplates
{
    public class CT0002SingletonLazyV1
    {
        public static CT0002SingletonLazyV1 Instance => lazyInstance.Value;

        private static readonly Lazy<CT0002SingletonLazyV1> lazyInstance = new Lazy<CT0002SingletonLazyV1>(() => new CT0002SingletonLazyV1());

        private bool isInitialized;
        private int demoValue; // Значение которое нужно вычислить лениво.

        public int DemoProperty
        {
            get
            {
                Initialize();
                return demoValue;
            }
        }

        private CT0002SingletonLazyV1()
        {
        }

        public void Initialize()
        {
            // Once the flag is set, later calls return at once, so the calculation runs only on
            // the first call.
            if (isInitialized) return;
            demoValue = DemoHardCalculation();
            isInitialized = true;
        }

        private int DemoHardCalculation()
        {
            Thread.Sleep(10);
            return 10;
        }
    }
}
