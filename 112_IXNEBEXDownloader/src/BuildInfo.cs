/*
 * Holds a branch name as a compile-time constant, inlined wherever it is read.
 */
namespace IXNEBEXDownloader
{
    static class BuildInfo
    {
        public const string BranchName = "release/BelmeTor";
    }
}
