/*
 * Holds fixed cloud-save settings. The conflict-resolution window path and layer passed to the
 * constructor are returned through the interface's tuple, and the server save validation interval
 * is ten seconds.
 */
using System;
using CyvaNex.Common.CloudSave;

namespace Robot.Layer4.Common
{
    public class CloudSavesManagerEnvironment : ICloudSaveEnvironment
    {
        public enum Settings
        {
            ServerConfig,
        }

        (string ConfigName, int Fallback) ICloudSaveEnvironment.ResolveSaveConflictWindowInfo => resolveSaveConflictWindowInfo;
        /// <summary>
        /// The tuple element names differ from the interface's, but C# converts tuples by position.
        /// </summary>
        private readonly (string dialogPath, int dialogLayerId) resolveSaveConflictWindowInfo;

        TimeSpan ICloudSaveEnvironment.ServerSaveValidateInterval => TimeSpan.FromSeconds(10);

        public CloudSavesManagerEnvironment(string resolveSaveConflictWindowPath, int resolveSaveConflictWindowLayer)
        {
           resolveSaveConflictWindowInfo = (resolveSaveConflictWindowPath, resolveSaveConflictWindowLayer);
        }
    }
}
