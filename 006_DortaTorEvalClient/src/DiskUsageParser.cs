namespace DortaTor.EvalClient
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Parses the output of the Linux 'df' command to determine the disk space used
	/// </summary>
	public class DiskUsageParser
	{
		public static long ParseDiskUsage(string input)
		{
			// Takes the fourth whitespace-separated field from the start of the input, so input
			// must begin with a data row rather than the df header.
			const string pattern = @"^\S+\s+\S+\s+\S+\s+(\S+)";

			Regex regex = new Regex(pattern);

			Match match = regex.Match(input);
			if (!match.Success)
			{
				throw new InvalidOperationException("Failed to match disk usage pattern.");
			}

			return ConvertToBytes(match.Groups[1].Value);
		}

		// Convert size string to bytes
		private static long ConvertToBytes(string sizeStr)
		{
			// The last character is the unit suffix; an empty string throws here.
			char unit = sizeStr[sizeStr.Length - 1];
			// Invariant culture so "1.5" parses the same on every locale; a suffix outside K, M, G
			// and T makes the parse throw.
			double value = double.Parse(sizeStr.TrimEnd('K', 'M', 'G', 'T'), CultureInfo.InvariantCulture);

			switch (unit)
			{
				case 'K':
					// Binary multiples, for example "1.5K" gives 1536 bytes and "2M" gives
					// 2097152.
					return (long)(value * 1024);
				case 'M':
					return (long)(value * 1024 * 1024);
				case 'G':
					return (long)(value * 1024 * 1024 * 1024);
				case 'T':
					return (long)(value * 1024 * 1024 * 1024 * 1024);
				default:
					return (long)value;
			}
		}
	}
}
