/*
 * Copy options: overwriting off, latest-version-only on, disk-space check off.
 */
namespace DortaTor.EvalClient
{
	public class FileCopyPreferences
	{
		public bool OverwriteExisting = false;
		public bool LatestVersionOnly = true;
		public bool CheckDiskSpace;
		public FileFilters Exclude;
	}
}
