/*
 * The version name and number that BuildInfo reads and exposes.
 */
namespace Quarenia.BuildInfo
{
    public interface IBuildInfo
    {
        public string VersionName { get; }
        public string VersionNumber { get; }
    }
}
