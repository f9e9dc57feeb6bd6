/*
 * Uses the current world id as the AI scripts' environment id, and the world manager's
 * world-changed notification as its change signal.
 */
using Cyvinix.Core1.Common.Utils;
using Robot.Layer3.Common.World;
using Robot.Layer3.Common.World.AiScripts;

namespace Robot.Layer4.Common
{
    public class AiScriptsEnvironment : IAiScriptsEnvironment
    {
        public SubscriptionHelper EnvironmentIdChanged => WorldManager.Instance.WorldChanged;

        public int GetEnvironmentId()
        {
            return WorldManager.Instance.GetWorldId();
        }
    }
}
