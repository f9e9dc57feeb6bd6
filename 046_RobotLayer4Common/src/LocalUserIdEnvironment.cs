/*
 * Fulfils the local user id manager's environment with an empty constructor.
 */
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.Identification;

namespace Robot.Layer4.Common
{
	public class LocalUserIdEnvironment : LocalUserIdManager.IEnvironment
	{
		public LocalUserIdEnvironment()
		{
		}
	}
}
