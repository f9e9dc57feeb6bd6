/*
 * Gives the maintenance-info system its under-maintenance window, a scene path paired with the
 * fixed fallback 50. It also sends the system's restart request to Game.Instance.Restart.
 */
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.MaintainInfo;
using Cyvinix.Core2.Common.GameSystem;

namespace Robot.Layer4.Common
{
    public class MaintainInfoEnvironment : IMaintainInfoEnvironment
    {
        public (string ConfigName, int Fallback) UnderMaintenanceWindowInfo { get; }

        public MaintainInfoEnvironment()
        {
            UnderMaintenanceWindowInfo = ( "Assets_Fragments/Scenes/FragmentUnderMaintenance", 50 );
        }

        void IMaintainInfoEnvironment.RestartGame()
        {
            Game.Instance.Restart();
        }
    }
}
