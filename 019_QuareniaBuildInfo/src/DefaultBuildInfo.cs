/*
 * An IBuildInfo that returns the version name and number passed to its constructor, unchanged.
 */
namespace Quarenia.BuildInfo
{
    public class DefaultBuildInfo : IBuildInfo
    {
        public string VersionName { get; }
        public string VersionNumber { get; }

        public DefaultBuildInfo(string version, string number)
        {
            VersionName = version;
            VersionNumber = number;
        }
    }
}
