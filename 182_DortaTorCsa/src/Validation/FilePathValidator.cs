using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI;

namespace DortaTor.Csa.Validation
{
    /// <summary>
    /// Validator that validates a file path.
    /// </summary>
    public class FilePathValidator : IValidator<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilePathValidator"/> class with the specified blank
        /// string handling.
        /// </summary>
        /// <param name="blankIsValid">
        /// <see langword="true"/> if <see langword="string.Empty"/> is a valid file path; otherwise, <see langword="false"/>.
        /// </param>
        public FilePathValidator(bool blankIsValid)
        {
            BlankIsValid = blankIsValid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePathValidator"/> class with the specified blank
        /// string handling and file filter entries.
        /// </summary>
        /// <param name="blankIsValid">
        /// <see langword="true"/> if <see langword="string.Empty"/> is a valid file path; otherwise, <see langword="false"/>.
        /// </param>
        /// <param name="filterEntries">
        /// The file filter entries.
        /// </param>
        public FilePathValidator(bool blankIsValid, IEnumerable<FilterEntry> filterEntries)
        {
            // The single-argument constructor leaves FilterEntries null; Validate never reads the
            // filters, which only matter to consumers of this property.
            BlankIsValid = blankIsValid;
            FilterEntries = filterEntries;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [blank is valid].
        /// </summary>
        public bool BlankIsValid { get; set; }

        /// <summary>
        /// Gets or sets the file filter entries for the file path validator.
        /// </summary>
        public IEnumerable<FilterEntry> FilterEntries { get; set; }

        /// <summary>
        /// Meta-type of validator.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ValidatorType Type
        {
            get
            {
                return ValidatorType.FilePath;
            }
        }

        /// <summary>
        /// Gets the widgets that are compatible with this validator.
        /// </summary>
        /// <value>
        /// The compatible widgets.
        /// </value>
        public IEnumerable<Widgets> CompatibleWidgets
        {
            get
            {
                return ValidatorWidgets.FilePathWidgets;
            }
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="data">
        /// The data to validate.
        /// </param>
        /// <returns>
        /// The result of the validation.
        /// </returns>
        public ValidationResult Validate(string data)
        {
            // Null and empty are treated alike; whitespace is not blank here and goes on to the
            // file check.
            if (string.IsNullOrEmpty(data))
            {
                if (BlankIsValid == false)
                {
                    return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueRequired, "File path is required");
                }

                return ValidationResult.Success;
            }

            // Variables such as %TEMP% are expanded before the check, but the error message shows
            // the path as the user typed it.
            var expandedData = Environment.ExpandEnvironmentVariables(data);
            // File.Exists returns false instead of throwing for invalid paths, directories or
            // paths the process cannot access, so all of these report FileNotFound.
            if (!File.Exists(expandedData))
            {
                return new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.FileNotFound, "File {0} not found".FormatCurrent(data));
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Creates the <see cref="ValidationViewModel"/> for this validator.
        /// </summary>
        /// <returns>
        /// The <see cref="ValidationViewModel"/> instance that was created.
        /// </returns>
        public ViewModels.ValidationViewModel CreateValidationViewModel()
        {
            return new ViewModels.ValidationViewModel(this);
        }
    }
}
