/*
 * Hands out pre-sized temporary files for capture and takes them back for reuse, keeping the files
 * under a per-instance session folder inside the configured temp location. GetFile first looks for
 * a released file of the exact requested size, then for the smallest larger one, and creates a new
 * file only when none is available; ReleaseFile puts a file back into the pool keyed by the size
 * the caller reports. Both maps and the running byte count are shared state guarded by one lock. A
 * settings change moves pooled files to the new folder, and Dispose deletes every tracked file and
 * the session folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

using DortaTor.Csa;

namespace DortaTor.Csa.Evaluation.Capture
{
    public class TempCaptureFileProvider : IDisposable
    {
        /// <summary>
        /// Running total of bytes the provider believes its files occupy; it is recalibrated from
        /// disk only when isApprox is true.
        /// </summary>
        private long usedTempBytes;
        /// <summary>
        /// Random leaf name fixed for this instance, so a relocated session folder keeps the same
        /// last segment.
        /// </summary>
        private readonly string sessionSubFolder = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
        /// <summary>
        /// Released files ready for reuse, keyed by the size reported on release; sets compare
        /// paths case-insensitively.
        /// </summary>
        private Dictionary<long, HashSet<string>> availableFiles = new Dictionary<long, HashSet<string>>();
        private Dictionary<long, HashSet<string>> filesInUse = new Dictionary<long, HashSet<string>>();
        private bool isApprox = true;
        private readonly object syncObj = new object();
        private bool isDisposed;

        public TempCaptureFileProvider(ApplicationCaptureSettings settings)
        {
            settings.AssertNotNull(nameof(settings));

            // Only the first instance constructed becomes the static Instance and supplies the
            // static Settings; later instances still work but are not published.
            if (Instance == null)
            {
                Instance = this;
                Settings = settings;
            }

            CaptureSettings = settings;
            CaptureSettings.Settings.SettingsUpdated += HandleCaptureSettingsUpdated;
            TempSessionFolder = ResolveQualifiedSessionSubFolder();
        }

        ~TempCaptureFileProvider()
        {
            this.Dispose(false);
        }

        public static TempCaptureFileProvider Instance { get; private set; }

        public static ApplicationCaptureSettings Settings { get; private set; }

        public ApplicationCaptureSettings CaptureSettings { get; private set; }

        private string TempSessionFolder { get; set; }

        public string GetFile(long expectedBytes)
        {
            AssertNotDisposed();

            expectedBytes.AssertGreaterThanOrEqualTo(0L, nameof(expectedBytes));
            // Sizes are bounded to 0..MaxFileBytes before the lock is taken, so an invalid request
            // throws before any pool state changes.
            expectedBytes.AssertLessThanOrEqualTo(CaptureSettings.MaxFileBytes, nameof(expectedBytes));
            lock (syncObj)
            {
                try
                {
                    var retfile = string.Empty;
                    // Exact-size match first; otherwise the smallest key above the request with a
                    // non-empty set, e.g. a request for 100 with pooled sizes 200 and 500 takes
                    // from 200.
                    if (!(this.availableFiles.TryGetValue(expectedBytes, out var flist) && flist.Any()))
                    {
                        flist = this.availableFiles
                                    .Where(item => item.Key > expectedBytes && item.Value.Any())
                                    .OrderBy(item => item.Key)
                                    .Select(item => item.Value).FirstOrDefault();
                    }

                    if (flist != null)
                    {
                        retfile = flist.FirstOrDefault();
                        flist.Remove(retfile);
                    }

                    if (!string.IsNullOrEmpty(retfile))
                    {
                        var existingFi = new FileInfo(retfile);
                        // A pooled file whose real length already matches is returned without
                        // touching disk; a larger one falls through and is resized below.
                        if (existingFi.Length == expectedBytes)
                        {
                            AddToFilesInUse(expectedBytes, retfile);
                            return retfile;
                        }
                    }
                    else
                    {
                        // A new name is combined with the session folder; if that folder is empty
                        // because no temp location is configured, the path is relative.
                        retfile = Path.Combine(this.TempSessionFolder, Path.GetRandomFileName());
                    }

                    AddToFilesInUse(expectedBytes, retfile);

                    using (var fs = File.OpenWrite(retfile))
                    {
                        // The file's old length is subtracted before truncating, so reusing a
                        // 200-byte file for 100 bytes leaves the running total 100 lower.
                        usedTempBytes -= fs.Length;
                        fs.SetLength(0);
                        // Space is checked after truncation so the file's previous size does not
                        // count against the new request.
                        AssertFreeSpace(TempSessionFolder, expectedBytes);
                        fs.SetLength(expectedBytes);
                        usedTempBytes += expectedBytes;
                    }

                    return retfile;
                }
                catch (Exception ex)
                {
                    // IO errors pass through unchanged; any other failure, including the space
                    // check's InvalidOperationException, is wrapped as an IOException.
                    if (ex is IOException)
                    {
                        throw;
                    }

                    throw new IOException("Could not allocate a temporary file for capture", ex);
                }
            }
        }

        public void ReleaseFile(string path, long sizeInBytes)
        {
            this.AssertNotDisposed();

            path.AssertNotNullOrEmpty(nameof(path));
            // Only existing files can be released, because the file may be moved into the session
            // folder below.
            path.AssertFileExists(path, "File must exist in order to release it for re-use!");
            sizeInBytes.AssertGreaterThanOrEqualTo(0L, nameof(sizeInBytes));

            lock (this.syncObj)
            {
                path = Path.GetFullPath(path);
                // The normalized path is removed from every size bucket in both maps first, so a
                // file is pooled under only the size given in this call.
                this.filesInUse.Values.ForEach(fl => fl.Remove(path));
                this.availableFiles.Values.ForEach(fl => fl.Remove(path));

                if (!this.availableFiles.TryGetValue(sizeInBytes, out var flist))
                {
                    flist = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    this.availableFiles[sizeInBytes] = flist;
                }

                var fi = new FileInfo(path);
                // Files outside the session folder are moved into it under their own file name, so
                // CleanUp and Dispose later delete them together with the folder.
                if (!string.IsNullOrWhiteSpace(TempSessionFolder) &&
                     !fi.DirectoryName.StartsWithOrdinal(TempSessionFolder, true))
                {
                    path = Path.Combine(TempSessionFolder, fi.Name);
                    File.Move(fi.FullName, path);
                }

                flist.Add(path);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            try
            {
                if (!isDisposed)
                {
                    // The static Instance and Settings are cleared only by the instance that set
                    // them.
                    if (Instance == this)
                    {
                        Instance = null;
                        Settings = null;
                    }

                    CaptureSettings.Settings.SettingsUpdated -= HandleCaptureSettingsUpdated;

                    // Deletes both pooled and in-use files before removing the session folder.
                    CleanUp(false);
                    ApplicationDataPathSettings.DeleteTempDirectory(TempSessionFolder);
                }
            }
            finally
            {
                // Set in finally so the instance counts as disposed even if deleting files or the
                // folder throws.
                isDisposed = true;
            }
        }

        private void AddToFilesInUse(long expectedBytes, string path)
        {
            if (!filesInUse.TryGetValue(expectedBytes, out var inuse))
            {
                inuse = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                filesInUse[expectedBytes] = inuse;
            }

            inuse.Add(path);
        }

        private void AssertFreeSpace(string sessionDir, long requiredSize)
        {
            // Below half of MaxTempBytes the cheap estimate is trusted; e.g. with a limit of 1000,
            // 300 used plus 100 requested is under 500 and returns at once.
            if (usedTempBytes + requiredSize < CaptureSettings.MaxTempBytes / 2)
            {
                return;
            }

            if (isApprox)
            {
                // At or above half the limit, the estimate is replaced once by summing the actual
                // sizes of all files under the session folder.
                usedTempBytes = Directory.GetFiles(sessionDir, "*", SearchOption.AllDirectories)
                                         .Select(f => new FileInfo(f)).Sum(fi => fi.Length);
                isApprox = false;
            }

            if (CaptureSettings.MaxTempBytes - usedTempBytes >= requiredSize)
            {
                return;
            }

            // When the space is still insufficient, pooled files are deleted and the check is
            // repeated before giving up.
            CleanUp(true);

            if (CaptureSettings.MaxTempBytes - usedTempBytes < requiredSize)
            {
                throw new InvalidOperationException("Not enough free temp file space! Reserve more disk space or reduce capture size!");
            }
        }

        private void AssertNotDisposed()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException("This Temp File Provider has been disposed!");
            }
        }

        private void CleanUp(bool availableOnly)
        {
            // availableOnly true frees only pooled files; false also drops in-use files, which
            // only Dispose does.
            var flist = availableOnly
                ? this.availableFiles.Values.SelectMany(f => f).ToList()
                : this.availableFiles.Values.Concat(this.filesInUse.Values).SelectMany(f => f).ToList();
            this.availableFiles.Clear();

            if (!availableOnly)
            {
                this.filesInUse.Clear();
            }

            var existingFiles = flist.Select(f => new FileInfo(f));
            foreach (var fi in existingFiles)
            {
                if (fi.Exists)
                {
                    // Only files still present on disk reduce the byte count, so files already
                    // deleted elsewhere are skipped.
                    usedTempBytes -= fi.Length;
                    File.Delete(fi.FullName);
                }
            }
        }

        private string ResolveQualifiedSessionSubFolder()
        {
            if (string.IsNullOrWhiteSpace(CaptureSettings.ExpandedTempLocation))
            {
                return string.Empty;
            }

            var expandedInfo = new DirectoryInfo(CaptureSettings.ExpandedTempLocation);
            // An "ACE" level is added unless the location or its parent is already named "ACE";
            // e.g. a location named Temp becomes Temp/ACE/<session name>.
            var sd = expandedInfo.Name.EqualsOrdinal("ACE", true) ||
                     expandedInfo.Parent != null && expandedInfo.Parent.Name.EqualsOrdinal("ACE", true) ?
                Path.Combine(expandedInfo.FullName, this.sessionSubFolder) :
                Path.Combine(expandedInfo.FullName, "ACE", this.sessionSubFolder);

            if (!string.IsNullOrWhiteSpace(sd) && !Directory.Exists(sd))
            {
                Directory.CreateDirectory(sd);
            }

            return sd;
        }

        private void HandleCaptureSettingsUpdated(object sender, EventArgs e)
        {
            // Move any existing temp files to the new location
            lock (syncObj)
            {
                var newSessionFolder = this.ResolveQualifiedSessionSubFolder();
                // File sizes at the new location are unknown to the estimate, so the next space
                // check will rescan the folder.
                this.isApprox = true;
                foreach (var fl in availableFiles.Values)
                {
                    // Each set is copied before clearing so it can be refilled with the moved
                    // paths while being iterated.
                    var existingFiles = fl.ToList();
                    fl.Clear();
                    foreach (var fileName in existingFiles)
                    {
                        var newPath = Path.Combine(newSessionFolder, Path.GetFileName(fileName));
                        File.Move(fileName, newPath);
                        fl.Add(newPath);
                    }
                }

                TempSessionFolder = this.ResolveQualifiedSessionSubFolder();
            }
        }
    }
}
