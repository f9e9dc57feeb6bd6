/*
 * Keeps one process-wide BuildInfo whose version name and number come from the wrapped IBuildInfo;
 * Instance stays null until Initialize runs.
 */
using System;
namespace Quarenia.BuildInfo
{
    public class BuildInfo
    {
        public static object QuareniaInitializerTag => typeof(BuildInfo);
        public static BuildInfo? Instance { get; private set; }

        public string VersionName     => _implementation.VersionName;
        public string VersionNumber   => _implementation.VersionNumber;

        private readonly IBuildInfo _implementation;

        private BuildInfo(IBuildInfo implementation)
        {
            _implementation = implementation;
        }

        public static void Initialize(IBuildInfo implementation)
        {
            // A second call throws instead of replacing the existing implementation.
            if (Instance != null)
            {
                throw new InvalidOperationException("BuildInfo already initialized");
            }

            Instance = new BuildInfo(implementation);
        }
    }
}
