using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Logging;
using ICSharpCode.SharpZipLib.Zip;
using NuGet.Configuration;

namespace DortaTor.Csa.PackageManagement.Package
{
#pragma warning disable RS0016 // Add public types and members to the declared API

    /// <summary>
    /// Credentials storage handling insight NuGet - derived NuGet package manager & feed
    /// </summary>
    public class CsaPackageSource : PackageSource, IDisposable
    {
        private string storedUsername;
        /// <summary>
        /// Holds whatever SerializedPassword was given, or the Base64 DPAPI text from
        /// EncryptPassword. Null or empty is kept as it is.
        /// </summary>
        private string storedPassword; // This will store the encrypted password
        private bool isAceZip = false;

        /// <summary>
        /// Initializes a new instance of <see cref="CsaPackageSource"/> class.
        /// If used with sourcepath references ZIP file, the zip file is extracted during loading.
        /// </summary>
        /// <param name="source">feed path.</param>
        /// <param name="name">name of the feed.</param>
        public CsaPackageSource(string source, string name)
            : base(CheckSource(source), name)
        {
            // check if the source is ZIP file
            this.isAceZip =
                source.EndsWithOrdinal(".acezip", true) ||
                source.EndsWithOrdinal(".zip", true);
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. isAceZip stays false here, so
        /// Dispose deletes nothing for such an instance.
        /// </summary>
        public CsaPackageSource() : base(string.Empty, string.Empty) { }

        /// <summary>
        /// CheckSource runs before this body. A missing or unreadable zip throws FileLoadException
        /// before any credentials are stored.
        /// </summary>
        public CsaPackageSource(string source, string name, string username, string password) : base(CheckSource(source), name)
        {
            // check if the source is ZIP file
            this.isAceZip =
                source.EndsWithOrdinal(".acezip", true) ||
                source.EndsWithOrdinal(".zip", true);

            this.storedUsername = username;
            // Throws if DPAPI encryption fails, so the object is never created holding a raw
            // password.
            this.storedPassword = EncryptPassword(password);
        }

        #region Public methods

        /// <summary>
        /// Uses this method to force set account (username/ api-key) for CsaPackageSource.
        /// </summary>
        /// <param name="username">account's username</param>
        /// <param name="password">account's raw api-key</param>
        public void SetCredentials(string username, string password)
        {
            this.storedUsername = username;
            // Protected with CurrentUser scope, so only the same Windows account can read the key
            // back.
            this.storedPassword = EncryptPassword(password); // Encrypt the raw API key
        }

        /// <summary>
        /// Gets the encrypted password for serialization.
        /// </summary>
        /// <returns>Encrypted password</returns>
        internal string GetEncryptedPassword()
        {
            return this.storedPassword;
        }

        public event EventHandler<EventArgs<string>> ErrorMessageChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/Sets the file system path to the location of this package source.
        /// </summary>
        public new string Source
        {
            get
            {
                return base.Source;
            }
            set
            {
                // Each assignment of a zip path extracts it again into a new temporary folder. The
                // stored Source is that folder, not the zip.
                var previousSource = base.Source;
                var previousWasZip = this.isAceZip;
                base.Source = CheckSource(value);
                this.isAceZip =
                    value.EndsWithOrdinal(".acezip", true) ||
                    value.EndsWithOrdinal(".zip", true);
                // The folder extracted for the previous zip Source is no longer used.
                if (previousWasZip && !string.IsNullOrEmpty(previousSource) && Directory.Exists(previousSource))
                {
                    Directory.Delete(Path.GetDirectoryName(previousSource), true);
                }
            }
        }

        /// <summary>
        /// Error message if any associated with this source
        /// </summary>
        [XmlIgnore]
        public string ErrorMessage { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether the package source has authentication error.
        /// </summary>
        [XmlIgnore]
        public bool HasAuthenticationError => this.IsAuthenticationError(this.ErrorMessage);

        /// <summary>
        /// Gets a value indicating whether the package source requires authentication.
        /// </summary>
        [XmlIgnore]
        public bool RequiresAuthentication => !string.IsNullOrEmpty(this.UserName);

        /// <summary>
        /// Gets a value indicating whether the package source has or requires credentials.
        /// </summary>
        [XmlIgnore]
        public bool HasCredentials => !string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.ApiKey);

        /// <summary>
        /// Gets the account's username
        /// </summary>
        [XmlIgnore]
        public string UserName => this.storedUsername;

        /// <summary>
        /// Gets the account's api key (decrypted)
        /// </summary>
        [XmlIgnore]
        public string ApiKey => this.DecryptPassword(this.storedPassword);

        /// <summary>
        /// Gets/Sets the account's username for serialize/deserialize purpose.
        /// </summary>
        [XmlElement("Username")]
        public string SerializedUsername
        {
            get
            {
                return this.storedUsername;
            }
            set
            {
                this.storedUsername = value;
            }
        }

        /// <summary>
        /// Gets/Sets the account's password (encrypted) for serialize/deserialize purpose.
        /// </summary>
        [XmlElement("EncryptedPassword")]
        public string SerializedPassword
        {
            get
            {
                return this.storedPassword;
            }
            set
            {
                this.storedPassword = value;
            }
        }

        public PackageSourceCredential CreateCredential()
        {
            // Null when the username or the decrypted key is empty. This includes a key that could
            // not be decrypted.
            if(!HasCredentials) return null;

            try
            {
                // The key is passed as clear text because ApiKey is already decrypted. Any failure
                // here is treated the same as having no credentials.
                return new PackageSourceCredential(Name, UserName, ApiKey, true, null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypts the password using DPAPI.
        /// </summary>
        /// <param name="password">Raw password</param>
        /// <returns>Encrypted password as Base64 string</returns>
        private string EncryptPassword(string password)
        {
            // Null and empty pass through unchanged, so HasCredentials stays false.
            if (string.IsNullOrEmpty(password))
            {
                return password;
            }

            try
            {
                byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(password);
                byte[] encryptedBytes = ProtectedData.Protect(plainTextBytes, null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(encryptedBytes);
            }
            catch (CryptographicException ex)
            {
                TraceLogger.WriteLine($"ERROR: Failed to encrypt password for {Name}: {ex.Message}");
                TraceLogger.WriteLine("Password will not be stored. Please check DPAPI availability on this system.");
                // Rethrown so the raw password is never stored as a fallback.
                throw; // Re-throw to prevent storing unencrypted password
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"ERROR: Unexpected error encrypting password for {Name}: {ex.Message}");
                // Every other failure also surfaces as CryptographicException, so callers handle
                // one exception type.
                throw new CryptographicException($"Failed to encrypt password: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Decrypts the password using DPAPI.
        /// </summary>
        /// <param name="encryptedPassword">Encrypted password as Base64 string</param>
        /// <returns>Decrypted password</returns>
        internal string DecryptPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword))
            {
                return encryptedPassword;
            }

            try
            {
                // Text that is not Base64 raises FormatException and is returned as it is, so
                // plain-text values read from serialized settings still work.
                byte[] encryptedBytes = Convert.FromBase64String(encryptedPassword);
                byte[] plainTextBytes = ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);
                return System.Text.Encoding.UTF8.GetString(plainTextBytes);
            }
            catch (FormatException)
            {
                // Handle legacy plain text passwords - migration scenario
                return encryptedPassword;
            }
            catch (CryptographicException ex)
            {
                // Log error and return empty - don't fallback to encrypted data
                TraceLogger.WriteLine($"WARNING: Failed to decrypt password for {Name}: {ex.Message}");
                TraceLogger.WriteLine("This may indicate the password was encrypted by a different user account.");
                // An empty result makes HasCredentials false, so CreateCredential returns null.
                return string.Empty;
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"WARNING: Unexpected error decrypting password for {Name}: {ex.Message}");
                return encryptedPassword; // Fallback for other unexpected issues
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal void SetErrorMessage(string message)
        {
            if (this.ErrorMessage != message)
            {
                this.ErrorMessage = message;
                // Raised only on an actual change, compared ordinally.
                new EventArgs<string>(message).Raise(this, ref this.ErrorMessageChanged);
            }
        }

        private bool IsAuthenticationError(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            var message = errorMessage.ToLowerInvariant();
            // Case-insensitive substring check. For example, "Response status code 401" counts as
            // an authentication error.
            return message.Contains("401") ||
                   message.Contains("unauthorized") ||
                   message.Contains("authentication") ||
                   message.Contains("credentials") ||
                   message.Contains("access denied") ||
                   message.Contains("forbidden") ||
                   message.Contains("invalid api key") ||
                   message.Contains("invalid token");
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // cleanup extracted folder if exists
                if (this.isAceZip && Directory.Exists(this.Source))
                {
                    // A zip Source looks like <temp>\<random>\feed.zip. Deleting its parent also
                    // removes the random folder.
                    Directory.Delete(Path.GetDirectoryName(this.Source), true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Verifies the given Path when the Source is assigned.
        /// </summary>
        /// <param name="path">Directory path in which saved package are stored</param>
        private static string CheckSource(string path)
        {
            // Decided by extension only, ignoring case. Any other path is treated as a folder and
            // returned unchanged, even if it does not exist.
            var isAceZip =
                path.EndsWithOrdinal(".acezip", true) ||
                path.EndsWithOrdinal(".zip", true);

            // If path is a folder
            if (!isAceZip)
            {
                if (Directory.Exists(path))
                {
                    // check if the folder contains symbols.nupkg and rename it if found
                    CopyAndRenameSymbolsNupkg(path);
                }
                return path;
            }

            // Else if the file references a zip file, extract the ZIP
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new FileLoadException("File \"{0}\" does not exist.".FormatCurrent(path));
                }

                // The random segment gives each extraction its own folder. The last segment reuses
                // the zip's file name as a directory name.
                var extractPath = Path.Combine(ApplicationDataPathSettings.TempDataFolder, Path.GetRandomFileName(), Path.GetFileName(path));
                // Clears any leftover from an earlier extraction into the same path.
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }

                FastZip zip = new FastZip();
                // A null filter extracts every entry.
                zip.ExtractZip(path, extractPath, null);

                // check if the folder contains symbols.nupkg and rename it if found
                CopyAndRenameSymbolsNupkg(extractPath);

                return extractPath;
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-file case above, reaches the caller as
                // FileLoadException with the cause as the inner exception.
                throw new FileLoadException(ex.Message, ex);
            }
        }

        private static void CopyAndRenameSymbolsNupkg(string directoryPath)
        {
            DirectoryInfo dir = new DirectoryInfo(directoryPath);

            // iterate all symbols.nupkg files
            dir.TryGetFiles("*.symbols.nupkg", SearchOption.AllDirectories, out var files);
            foreach (var pkg in files)
            {
                // "x.symbols.nupkg" becomes "x.nupkg". The file is copied, not moved, and an
                // existing .nupkg is never overwritten.
                var pkgName = pkg.FullName.Replace(".symbols.nupkg", ".nupkg");
                if (!File.Exists(pkgName))
                {
                    ExceptionExtensions.TryExecute(() => pkg.CopyTo(pkgName), true, $"{pkg.Name} file couldn't be renamed.");
                }
            }
        }
    }
}
