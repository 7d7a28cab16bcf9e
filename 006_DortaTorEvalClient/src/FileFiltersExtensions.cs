/*
 * Maps a file filter to extension strings: TAR also yields GZ, and any other filter yields its
 * enum name.
 */
namespace DortaTor.EvalClient
{
	using System.Collections.Generic;

	public static class FileFiltersExtensions
	{
		public static IEnumerable<string> ToFileExtension(this FileFilters filter)
		{
			return filter == FileFilters.TAR
				? new[] { "TAR", "GZ" }
				: new[] { filter.ToString() };
		}
	}
}
