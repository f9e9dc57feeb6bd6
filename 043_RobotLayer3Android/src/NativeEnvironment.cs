/*
 * Android native environment whose initialization hook and editor method are both empty.
 */
using Robot.Layer3.Common;
using Robot.Layer3.Common.Native;

namespace Robot.Layer3.Android
{
    public class NativeEnvironment : INativeEnvironment
    {
        void INativeEnvironment.OnInitializing()
        {

        }

        public void ShowMatch3Editor()
        {
        }
    }
}
