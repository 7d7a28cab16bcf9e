using System;
using System.IO;
using System.Linq;
using System.Security;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Extensions
{
    /// <summary>
    /// Provides a set of extensible functions for validating filepaths, directories,
    /// and file permissions
    /// </summary>
    public static class FileValidationExtensions
    {
        /// <summary>
        /// Verifies if a given path corresponds to a valid directory folder.
        /// </summary>
        /// <param name="directoryPath">The path to the directory to validate.</param>
        /// <returns>Whether or not the provided path contains a valid directory path.</returns>
        public static ValidationResult ValidateDirectoryExists(this string directoryPath)
        {
            // Environment variables are expanded first, so "%TEMP%" is checked as the real folder.
            try
            {
                string expandedPath = Environment.ExpandEnvironmentVariables(directoryPath);
                
                return Directory.Exists(expandedPath) 
                    ? ValidationResult.Success 
                    : new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, "Folder does not exist");
            }
            catch (SecurityException ex)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"Security Exception detected. Directory is not valid: {ex}");
            }
        }
        
        /// <summary>
        /// Verifies if the application has read write permission for a given directory path.
        /// </summary>
        /// <param name="directoryPath">The path to the directory to validate.</param>
        /// <returns>Whether or not the provided directory path contains a valid read write file path.</returns>
        public static ValidationResult ValidateReadWriteDirectory(this string directoryPath)
        {
            try
            {
                string expandedPath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(directoryPath));
                // Demands full file I/O permission on the absolute path. Full trust passes every demand,
                // so the folder is then listed and a file is created in it (deleted on close); a missing
                // or unreadable or unwritable folder fails there.
                var filePermission = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.AllAccess, expandedPath);
                
                filePermission.Demand();
                Directory.EnumerateFileSystemEntries(expandedPath).Any();
                using (File.Create(Path.Combine(expandedPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }

                return ValidationResult.Success;
            }
            catch (SecurityException ex)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"Security Exception detected. Directory is not valid: {ex}");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueInvalid, $"Directory is not valid: {ex.Message}");
            }
        }
    }
}
