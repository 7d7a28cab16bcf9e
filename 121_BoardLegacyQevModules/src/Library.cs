/*
 * Finds where legacy evaluation modules are installed and works out where their installers,
 * version files and updaters are, by reading HKLM registry values and building download URLs and
 * local paths. Module and updater-type lookups append the classId to fixed registry roots. Each
 * download method returns a DownloadSourceAndDestination that pairs a URL with a file path. The
 * URL is built under UrlBase, taken from the static chip table, or read from downloaded
 * version-file text. The file path is in a fresh random folder under the temp directory. The only
 * shared state is the temp base fixed at construction and the read-only chip table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DortaTor.Csa.Logging;
using Microsoft.Win32;
namespace Board.LegacyQevModules
{
    /// <summary>
    /// Has no mutable state after construction, so its methods can be called in any order.
    /// </summary>
    public class QuikEvalFunctionality : IQuikEvalFunctionality
    {
        /// <summary>
        /// Prefix for installers under quikeval/ and version files under software/version/. The
        /// trailing slash lets names be appended directly.
        /// </summary>
        private const string UrlBase = "https://updates.example/";

        /// <summary>
        /// Every registry root ends in a backslash so that a classId can be appended directly to
        /// form the module's subkey.
        /// </summary>
        private const string RaldarenRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\DortaTor\\";
        private const string LtcRegistryKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Linear Technology\\";
        /// <summary>
        /// The WOW6432Node roots are where 64-bit Windows shows the 32-bit view of HKLM\SOFTWARE.
        /// They let a module registered by a 32-bit installer be found from a 64-bit process.
        /// </summary>
        private const string LtcRegistryKeyx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Linear Technology\\";
        private const string LtcRegistryKeyx64_alt = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\Linear Technology Corp.\\";
        private const string RaldarenRegistryKeyx64 = "HKEY_LOCAL_MACHINE\\SOFTWARE\\WOW6432Node\\DortaTor\\";

        /// <summary>
        /// Fixed at construction as the ACE folder under the user's temp directory. GetTempPath
        /// adds a random child folder to it on each call.
        /// </summary>
        private readonly string tempPathBase;

        public QuikEvalFunctionality()
        {
            this.tempPathBase = Path.Combine(Path.GetTempPath(), "ACE");
        }

        public int MutexTimeoutMs
        {
            // Constant 1000 ms. This class does not use it itself; it only exposes it through the
            // interface.
            get { return 1000; }
        }

        public string FindModule(string classId)
        {
            // Tries the five roots in this order and returns the first non-null Location value. If
            // none of them has it, the result is null. For example, a module registered only under
            // WOW6432Node\Linear Technology Corp. is found on the fifth lookup.
            return FindModule(classId, RaldarenRegistryKey) ?? FindModule(classId, RaldarenRegistryKeyx64) ?? FindModule(classId, LtcRegistryKey) ?? FindModule(classId, LtcRegistryKeyx64) ?? FindModule(classId, LtcRegistryKeyx64_alt);
        }

        public string MuFindUpdater(string modulePath)
        {
            // For a module at C:\x\Mod.dll the candidate is C:\x\ModUpdater.exe. Null comes back
            // when that file is absent, so callers must treat null as "no updater".
            var dir = Path.GetDirectoryName(modulePath);
            var exeName = Path.GetFileNameWithoutExtension(modulePath) + "Updater.exe";

            var updaterPath = Path.Combine(dir, exeName);
            return File.Exists(updaterPath) ? updaterPath : null;
        }

        public bool NewVersionAvailable(string modulePath, string versionText)
        {
            // example file contents:
            //    002.0000.0000.013,<installer url>,2.7.2.128

            // File format: f3, url, f5 (standard MS numbering)
            var split = versionText.Split(',');
            // The version text must split into exactly three comma-separated fields. Empty text
            // gives one field and so throws here, and so does a URL containing a comma.
            if (split.Length != 3)
            {
                throw new DortaTor.Csa.Exceptions.Exception<QevExceptionArgs>(new QevExceptionArgs(), "Could not determine new version information, the downloaded version file was invalid.");
            }

            Version newVersion;
            // Only the third field is compared; the first field is ignored. Trim strips
            // surrounding whitespace and a trailing newline from the downloaded file.
            // Version.TryParse accepts two to four numeric parts, so anything else is reported as
            // an invalid file.
            if (!Version.TryParse(split[2].Trim(), out newVersion))
            {
                throw new DortaTor.Csa.Exceptions.Exception<QevExceptionArgs>(new QevExceptionArgs(), "Could not determine new version information, the downloaded version file was invalid.");
            }

            // Reads the version resource of the installed module file.
            // FileVersionInfo.GetVersionInfo throws FileNotFoundException if modulePath does not
            // exist.
            var localFileInfo = FileVersionInfo.GetVersionInfo(modulePath);
            var onFile = new Version(localFileInfo.FileMajorPart, localFileInfo.FileMinorPart, localFileInfo.FileBuildPart, localFileInfo.FilePrivatePart);

            return newVersion.CompareTo(onFile) > 0;
        }

        public DownloadSourceAndDestination GetInstallerUrlAndPath(string classId)
        {
            // For classId A1234 this yields ins1234.msi, fetched from UrlBase +
            // quikeval/ins1234.msi and saved in a new random temp folder.
            var fileName = GetInstallerName(classId);
            var url = new Uri(UrlBase + "quikeval/" + fileName);
            var filePath = Path.Combine(GetTempPath(), fileName);

            return new DownloadSourceAndDestination(url, filePath);
        }

        public DownloadSourceAndDestination GetInstallerUrlAndPath(string classId, string qevName)
        {
            // The lookup key is qevName matched against the table's ChipName column, not its
            // QevName column.
            var installerUrl = GetInstallerUrl(qevName);
            if (string.IsNullOrEmpty(installerUrl))
            {
                // Falls back to the name derived from the classId when the table has no entry.
                return GetInstallerUrlAndPath(classId);
            }
            else
            {
                var url = new Uri(installerUrl);
                // Takes the last segment of the URL path so that the saved file keeps the table's
                // own name and extension, which can be .msi or .exe.
                var fileName = Path.GetFileName(url.LocalPath);
                var filePath = Path.Combine(GetTempPath(), fileName);
                return new DownloadSourceAndDestination(url, filePath);
            }
        }

        public DownloadSourceAndDestination GetVersionFileUrlAndPath(string classId)
        {
            // The file is named after the raw classId. It is saved under its own random temp
            // folder, separate from any installer path built later.
            var fileName = classId + ".txt";
            var url = new Uri(UrlBase + "software/version/" + fileName);
            var filePath = Path.Combine(GetTempPath(), fileName);

            return new DownloadSourceAndDestination(url, filePath);
        }

        public DownloadSourceAndDestination GetNewVersionUrlAndPath(string classId, string versionText)
        {
            // example file contents:
            //   002.0000.0000.013,<installer url>,2.7.2.128
            //	 f3, url, f5

            var split = versionText.Split(',');
            // Same three-field check as in NewVersionAvailable. The two methods parse the text
            // independently, so each rejects a malformed file on its own.
            if (split.Length != 3)
            {
                throw new DortaTor.Csa.Exceptions.Exception<QevExceptionArgs>(new QevExceptionArgs(), "Could not determine new version information, the downloaded version file was invalid.");
            }

            // Uses the second field as an absolute URL. new Uri throws UriFormatException if that
            // field is relative or malformed.
            var url = new Uri(split[1].Trim());
            // The saved name comes from the classId, not from the URL, so the local file is always
            // ins<...>.msi even if the URL points elsewhere.
            var fileName = GetInstallerName(classId);
            var filePath = Path.Combine(GetTempPath(), fileName);

            return new DownloadSourceAndDestination(url, filePath);
        }

        public UpdaterType GetUpdaterType(string classId)
        {
            var sb = new StringBuilder();
            // Reads only the DortaTor root, not the other four roots FindModule searches. A module
            // found under one of those roots therefore reports Unspecified here unless this key
            // also exists.
            sb.Append(RaldarenRegistryKey);
            sb.Append(classId);
            var keyBase = sb.ToString();
            var keyName = "UpdaterType";

            string updater;
            try
            {
                // Registry.GetValue with a null default gives null when either the subkey or the
                // value is missing. The as string cast also turns a non-string value such as a
                // DWORD into null.
                updater = Registry.GetValue(keyBase, keyName, null) as string;
            }
            catch (IOException ex)
            {
                // Registry read failures are logged and treated as no value, so the method returns
                // Unspecified instead of throwing.
                TraceLogger.WriteLine(string.Format("{0}", ex));
                updater = null;
            }
            catch (System.Security.SecurityException ex)
            {
                TraceLogger.WriteLine(string.Format("{0}", ex));
                updater = null;
            }

            if (updater == null)
            {
                return UpdaterType.Unspecified;
            }

            // The comparisons are exact and case-sensitive, so generic or GENERIC falls through to
            // the logged Unspecified case.
            if (updater == "Generic")
            {
                return UpdaterType.Generic;
            }

            if (updater == "Module")
            {
                return UpdaterType.Module;
            }

            if (updater == "None")
            {
                return UpdaterType.None;
            }



            // Any other text is logged so that it can be diagnosed, but it gets the same result as
            // a missing value.
            TraceLogger.WriteLine("Unexpected Legacy Qev Updater Registry Key value: " + updater);
            return UpdaterType.Unspecified;
        }

        /// <summary>
        /// Reads the Location value under baseKey + classId. It returns null for a missing key or
        /// value, a non-string value, or a caught IOException or SecurityException. Returning null
        /// lets the public FindModule move on to the next root.
        /// </summary>
        private string FindModule(string classId, string baseKey)
        {
            var sb = new StringBuilder();
            sb.Append(baseKey);
            sb.Append(classId);
            var keyBase = sb.ToString();
            var keyName = "Location";

            try
            {
                return Registry.GetValue(keyBase, keyName, null) as string;
            }
            catch (IOException ex)
            {
                TraceLogger.WriteLine(string.Format("{0}", ex));
                return null;
            }
            catch (System.Security.SecurityException ex)
            {
                TraceLogger.WriteLine(string.Format("{0}", ex));
                return null;
            }
        }

        private string GetTempPath()
        {
            // Each call creates a different random folder name, so two downloads never share a
            // folder. The folder is only named here, not created.
            return Path.Combine(this.tempPathBase, Path.GetRandomFileName());
        }

        private string GetInstallerName(string classId)
        {
            // Requires a classId of at least two characters; a shorter one throws
            // IndexOutOfRangeException. If the second character is an uppercase C, the whole id is
            // kept, so xC12 gives insxC12.msi. Otherwise the first character is dropped, so A1234
            // gives ins1234.msi.
            return "ins" + (classId[1] == 'C' ? classId : classId.Substring(1)) + ".msi";
        }

        private string GetInstallerUrl(string qevName)
        {
            var allInstallerLinksStatic = installerLinks;
            // The comparison is ordinal and case-sensitive. With no match, FirstOrDefault returns
            // a default tuple whose DownloadUrl is null, and a null qevName matches nothing.
            // Either way the empty check below handles it without an exception.
            var element = allInstallerLinksStatic.FirstOrDefault(qev => String.Equals(qev.ChipName, qevName)).DownloadUrl;
            if (!string.IsNullOrEmpty(element))
            {
                return element;
            }
            else
            {
                TraceLogger.WriteLine("[QuikEvalFunctionality.GetInstallerUrl] Installer URL not present in the QuickEvalRepo - " + qevName);
                return null;
            }

        }

        /// <summary>
        /// Static and shared by all instances. Lookup uses only ChipName and DownloadUrl, and the
        /// first matching row wins. Several chips point at the same installer URL, and QevName is
        /// not read by this class.
        /// </summary>
        private static readonly List<(string ChipName, string QevName, string DownloadUrl)>
            installerLinks = new List<(string ChipName, string QevName, string DownloadUrl)> {
            ("ADL5920", "EvalADL5920", "https://updates.example/quikeval/ins5596.msi"),
            ("LT3964", "DC2424A", "https://updates.example/quikeval/ins3964.msi"),
            ("LTC1660", "DC2795A-A", "https://updates.example/quikeval/ins1661.msi"),
            ("LTC1661", "DC2789A-A", "https://updates.example/quikeval/ins1661.msi"),
            ("LTC1662", "DC2789A-B", "https://updates.example/quikeval/ins1661.msi"),
            ("LTC1664", "DC2795A-C", "https://updates.example/quikeval/ins1661.msi"),
            ("LTC1665", "DC2795A-B", "https://updates.example/quikeval/ins1661.msi"),
            ("LTC2310-12", "DC1563A-E", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2310-14", "DC1563A-J", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2310-16", "DC2425A-B", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2311-12", "DC1563A-D", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2311-14", "DC1563A-I", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2311-16", "DC2425A-A", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2312-12", "DC1563A-C", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2312-14", "DC1563A-H", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2313-12", "DC1563A-B", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2313-14", "DC1563A-G", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2314", "DC1563A-F", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2315", "DC1563A-A", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2320-12", "DC2395A-G", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2320-14", "DC2395A-D", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2320-16", "DC2395A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2321-12", "DC1996A-F", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2321-14", "DC1996A-D", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2321-16", "DC1996A-B", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2323-12", "DC1996A-E", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2323-14", "DC1996A-C", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2323-16", "DC1996A-A", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2324-12", "DC2395A-H", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2324-14", "DC2395A-E", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2324-16", "DC2395A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2325-13", "DC2395A-I", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2325-15", "DC2395A-F", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2325-16", "DC2395A-C", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2326-16", "DC1908A-I", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2326-18", "DC1908A-F", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2327-16", "DC1908A-H", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2327-18", "DC1908A-E", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2328-16", "DC1908A-G", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2328-18", "DC1908A-D", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2333-16", "DC2365A-H", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2333-18", "DC2365A-D", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2335-16", "DC2412A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2335-18", "DC2412A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2336", "DC1908A-C", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2337", "DC1908A-B", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2338", "DC1908A-A", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2341-16", "DC2581A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2341-18", "DC2581A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2343-16", "DC2094A-F", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2343-18", "DC2094A-C", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2344-16", "DC2520A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2344-18", "DC2520A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2345-16", "DC2326A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2345-18", "DC2326A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2347-16", "DC2094A-E", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2347-18", "DC2094A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2348-16", "DC2094A-D", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2348-18", "DC2094A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2353-16", "DC2365A-G", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2353-18", "DC2365A-C", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2357-16", "DC2365A-F", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2357-18", "DC2365A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2358-16", "DC2365A-E", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2358-18", "DC2365A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2368-24", "DC2289A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2372-16", "DC2071A-E", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2372-18", "DC2071A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2373-16", "DC2071A-D", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2373-18", "DC2071A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2374-16", "DC2071A-C", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2376-20", "DC1925A-C", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2377-20", "DC1925A-B", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2378-20", "DC1925A-A", "https://updates.example/quikeval/ins2315.msi"),
            ("LTC2380-24", "DC2289A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2449", "DC1410B", "https://updates.example/quikeval/ins2449.msi"),
            ("LTC2498", "DC1410A", "https://updates.example/quikeval/ins2449.msi"),
            ("LTC2500-32", "DC2222A-A", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2508-32", "DC2222A-B", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2512-24", "DC2222A-C", "https://updates.example/quikeval/ins2374.msi"),
            ("LTC2662-12", "DC2692A-B", "https://updates.example/quikeval/ins2662.msi"),
            ("LTC2662-16", "DC2692A-A", "https://updates.example/quikeval/ins2662.msi"),
            ("LTC2664-12", "DC2376A-B", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2664-16", "DC2376A-A", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2666-12", "DC2196A-B", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2666-16", "DC2196A-A", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2668-12", "DC2025A-B", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2668-16", "DC2025A-A", "https://updates.example/quikeval/ins2668.msi"),
            ("LTC2672-12", "DC2903A-B", "https://updates.example/quikeval/ins2662.msi"),
            ("LTC2672-16", "DC2903A-A", "https://updates.example/quikeval/ins2662.msi"),
            ("LTC2874", "DC1880A", "https://updates.example/quikeval/ins2874.msi"),
            ("LTC2943", "DC1812A-A", "https://updates.example/quikeval/ins2943.msi"),
            ("LTC2943-1", "DC1812A-C", "https://updates.example/quikeval/ins2943.msi"),
            ("LTC2944", "DC1812A-B", "https://updates.example/quikeval/ins2943.msi"),
            ("LTC2946", "DC2156A", "https://updates.example/quikeval/ins2946.msi"),
            ("LTC2947", "DC2334A", "https://updates.example/quikeval/ins2947.msi"),
            ("LTC2947-65", "DC2826A", "https://updates.example/quikeval/ins2947-65.msi"),
            ("LTC2949", "DC2732A-A", "https://updates.example/quikeval/ins2949.msi"),
            ("LTC2983", "DC2209A", "https://updates.example/quikeval/ins2983.msi"),
            ("LTC2984", "DC2399A", "https://updates.example/quikeval/ins2984.msi"),
            ("LTC2986", "DC2508A", "https://updates.example/quikeval/ins2986.msi"),
            ("LTC2986-1", "DC2618A", "https://updates.example/quikeval/ins2986-1.msi"),
            ("LTC2991", "DC1785A", "https://updates.example/quikeval/ins2991.msi"),
            ("LTC2992", "DC2561A", "https://updates.example/quikeval/ins2992.msi"),
            ("LTC3300-1", "DC2064A", "https://updates.example/quikeval/em33001.exe"),
            ("LTC3350", "DC1937", "https://updates.example/quikeval/ins3350.msi"),
            ("LTC3351", "DC2464AA", "https://updates.example/quikeval/ins3351.msi"),
            ("LTC3375", "DC1921", "https://updates.example/quikeval/ins3375.msi"),
            ("LTC3589", "DC1558A", "https://updates.example/quikeval/ins3589.msi"),
            ("LTC3589-1", "DC1808A", "https://updates.example/quikeval/ins35891.msi"),
            ("LTC3589-2", "DC1808B-B", "https://updates.example/quikeval/ins35892.msi"),
            ("LTC3676", "DC1976A-A", "https://updates.example/quikeval/ins3676.msi"),
            ("LTC3676-1", "DC1976A-B", "https://updates.example/quikeval/ins36761.msi"),
            ("LTC4155", "DC1674A-A", "https://updates.example/quikeval/ins4155.msi"),
            ("LTC4156", "DC1674A-B", "https://updates.example/quikeval/ins4156.msi"),
            ("LTC4261", "DC998A", "https://updates.example/quikeval/ins4261.msi"),
            ("LTC4266", "DC1366", "https://updates.example/quikeval/em4266.exe"),
            ("LTC4271", "DC1679", "https://updates.example/quikeval/em4271.exe"),
            ("LTC4291", "DC2685", "https://updates.example/quikeval/ins4291.msi"),
            ("LTC4316", "DC2217A", "https://updates.example/quikeval/ins4316.msi"),
            ("LTC5586", "DC2349A", "https://updates.example/quikeval/ins5586.msi"),
            ("LTC5589", "DC2391A-A", "https://updates.example/quikeval/ins5599.msi"),
            ("LTC5594", "DC2645A", "https://updates.example/quikeval/ins5594.msi"),
            ("LTC5596", "EvalLTC5596", "https://updates.example/quikeval/ins5596.msi"),
            ("LTC5597", "DC3128A", "https://updates.example/quikeval/ins5596.msi"),
            ("LTC5599", "DC2091A", "https://updates.example/quikeval/ins5599.msi"),
            ("LTC6802", "DC1331A", "https://updates.example/quikeval/em6802.exe"),
            ("LTC6802-2", "DC1393A", "https://updates.example/quikeval/em6802-2.exe"),
            ("LTC6803-1", "DC1651A", "https://updates.example/quikeval/em6803-1.exe"),
            ("LTC6803-2", "DC1652A", "https://updates.example/quikeval/em6803-2.exe"),
            ("LTC6803-3", "DC1653A", "https://updates.example/quikeval/em6803-3.exe"),
            ("LTC6803-4", "DC1654A", "https://updates.example/quikeval/em6803-4.exe"),
            ("LTC6804", "DC2100B", "https://updates.example/quikeval/insDC2100AC.msi"),
            ("LTC6804-1", "DC1894A", "https://updates.example/quikeval/ins6804-1.msi"),
            ("LTC6804-2", "DC1942A", "https://updates.example/quikeval/ins6804-2.msi"),
            ("LTC6811-1", "DC2259A", "https://updates.example/quikeval/ins6811-1.msi"),
            ("LTC6811-2", "DC2260A", "https://updates.example/quikeval/ins6811-2.msi"),
            ("LTC6945", "DC1649A-A", "https://updates.example/quikeval/n20m6945.msi"),
            ("LTC6946-1", "DC1705B-A", "https://updates.example/quikeval/n20m6945.msi"),
            ("LTC6946-2", "DC1705B-B", "https://updates.example/quikeval/n20m6945.msi"),
            ("LTC6946-3", "DC1705B-C", "https://updates.example/quikeval/n20m6945.msi"),
            ("LTC6946-4", "DC1705C-D", "https://updates.example/quikeval/n20m6945.msi"),
            ("LTC6947", "DC1846A", "https://updates.example/quikeval/ins6947.msi"),
            ("LTC6948-1", "DC1959B-A", "https://updates.example/quikeval/ins6947.msi"),
            ("LTC6948-2", "DC1959B-B", "https://updates.example/quikeval/ins6947.msi"),
            ("LTC6948-3", "DC1959B-C", "https://updates.example/quikeval/ins6947.msi"),
            ("LTC6948-4", "DC1959B-D", "https://updates.example/quikeval/ins6947.msi"),
            ("LTC6950", "DC1795A", "https://updates.example/quikeval/ins6950.msi"),
            ("LTC6952", "DC2609A", "https://updates.example/quikeval/ins6952.exe"),
            ("LTC6953", "DC2610A", "https://updates.example/quikeval/ins6952.exe"),
            ("LTC6954-1", "DC1954A-A", "https://updates.example/quikeval/ins6954.msi"),
            ("LTC6954-2", "DC1954A-B", "https://updates.example/quikeval/ins6954.msi"),
            ("LTC6954-3", "DC1954A-C", "https://updates.example/quikeval/ins6954.msi"),
            ("LTC6954-4", "DC1954A-D", "https://updates.example/quikeval/ins6954.msi"),
            ("LTC7871", "DC2886A", "https://updates.example/quikeval/ins7871.msi"),
            ("LTC7872", "DC3038A", "https://updates.example/quikeval/ins7872.msi"),
            ("LTM2895", "DC2589A", "https://updates.example/quikeval/ins2895.msi"),
            ("LTM2985", "DC2872A", "https://updates.example/quikeval/ins2985.msi"),
            ("LTM9057", "DC2819A", "https://updates.example/quikeval/ins2946.msi"),
            ("LTM9100", "DC2423A-A", "https://updates.example/quikeval/ins4261.msi")
        };
    }

    /// <summary>
    /// Abstraction over an asynchronous file download. It reports progress and completion through
    /// the supplied event handlers and must be disposed by its owner.
    /// </summary>
    public interface IDownloader : IDisposable
    {
        /// <summary>
        /// Starts downloading uri to filePath. Progress and completion arrive through the two
        /// handlers rather than through a return value.
        /// </summary>
        void DownloadFileAsync(Uri uri, string filePath, ProgressChangedEventHandler downloadProgressChanged, AsyncCompletedEventHandler downloadFileCompleted);

        /// <summary>
        /// Asks a download started by DownloadFileAsync to stop.
        /// </summary>
        void CancelAsync();

        /// <summary>
        /// Takes the Uri that a later download will use and prepares proxy settings for it.
        /// </summary>
        void ResolveProxy(Uri uri);
    }
}
