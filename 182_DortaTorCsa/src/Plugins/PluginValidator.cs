/*
 * Validates plugin XML files against bundled XSD schemas, choosing the schema set from the file
 * kind. An XsdValidator is built lazily for each kind, kept in a shared static cache under a lock,
 * and handed out as a clone. The instance methods run a validation, replace ErrorMessages and
 * WarningMessages with the outcome, trace the result and raise FileValidated with the file path.
 * The two-argument ValidateFile uses the skipRead flag to take the overload path that only checks
 * validity instead of also returning the parsed element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.IOSupport;
using DortaTor.Csa.Logging;
using DortaTor.Csa.Validation;
using System.IO;
using System.Xml.Serialization;

namespace DortaTor.Csa.Plugins
{
    public class PluginValidator
    {
        /// <summary>
        /// Kind of plugin XML; GetValidator returns null for None because no schema applies to it.
        /// </summary>
        public enum PluginXmlType
        {
            DeviceView,

            Extensions,

            Wizard,

            None
        }

        /// <summary>
        /// Relative paths with backslash separators; GetValidator combines them with the executable
        /// path.
        /// </summary>
        private const string CommonXsdFileName = "Schemas\\Common.xsd";

        private const string BoardRepositoryXsdFileName = "Schemas\\BoardRepository.xsd";

        private const string ConfigXsdFileName = "Schemas\\Config.xsd";

        private const string DeviceApiXsdFileName = "Schemas\\DeviceApi.xsd";

        private const string DeviceModelXsdFileName = "Schemas\\DeviceModel.xsd";

        private const string EvalComponentContentViewXsdFileName = "Schemas\\EvalComponentContentView.xsd";

        private const string EvaluationComponentsXsdFileName = "Schemas\\EvaluationComponents.xsd";

        private const string ExtensionXsdFileName = "Schemas\\Extensions.xsd";

        private const string StandardMemoryChipXsdFileName = "Schemas\\StandardMemoryChip.xsd";

        private const string StandardCaptureChipXsdFileName = "Schemas\\StandardCaptureChip.xsd";

        private const string WizardXsdFileName = "Schemas\\Wizard.xsd";

        private const string GpioPortDefinitionFileName = "Schemas\\GpioPortDefinition.xsd";

        private const string CustomNodesDefinitionFileName = "Schemas\\CustomNodesDefinition.xsd";

        private const string VirtualParameterDefinitionFileName = "Schemas\\VirtualParameterDefinition.xsd";

        private const string SubDevicesFileName = "Schemas\\SubDevices.xsd";

        private const string DeviceViewToolbarDefinitionFileName = "Schemas\\DeviceViewToolbarDefinition.xsd";

        private const string DeviceChannelDefinitionFileName = "Schemas\\DeviceChannelDefinition.xsd";

        private const string VectorRepositoryXsdFileName = "Schemas\\VectorRepository.xsd";

        /// <summary>
        /// Set by both constructors; the public one stores an empty sequence.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "Reviewed, potentially used for dependency injection.")]
        private readonly IEnumerable<KeyValuePair<string, PluginXmlType>> files;

        /// <summary>
        /// Both message lists are cleared at the start of each validation, so they hold only the
        /// latest file's results.
        /// </summary>
        private readonly List<string> errorMessages = new List<string>();

        private readonly List<string> warningMessages = new List<string>();

        /// <summary>
        /// Master validators per kind, shared by all instances and guarded by locking the
        /// dictionary itself; the capacity matches the three kinds that have schemas.
        /// </summary>
        private static readonly Dictionary<PluginXmlType, XsdValidator> XsdValidators = new Dictionary<PluginXmlType, XsdValidator>(3);

        /// <summary>
        /// File-name suffixes mapped to kinds; DeviceView has no suffix, so that kind is reached
        /// only through the enum overload of GetValidator.
        /// </summary>
        private static readonly Dictionary<string, PluginXmlType> FilePatternToType = new Dictionary<string, PluginXmlType>
        {
            { ".Extensions.xml", PluginXmlType.Extensions },
            { ".aceext", PluginXmlType.Extensions },
            { ".Wizards.xml", PluginXmlType.Wizard },
            { ".acewizards", PluginXmlType.Wizard }
        };

        /// <summary>
        /// Set only for the duration of the two-argument ValidateFile call, so the shared overload
        /// knows whether to read the element.
        /// </summary>
        private bool skipRead;

        public PluginValidator()
        {
            this.files = Enumerable.Empty<KeyValuePair<string, PluginXmlType>>();
            this.PluginId = string.Empty;
        }

        private PluginValidator(string pluginId, IEnumerable<KeyValuePair<string, PluginXmlType>> files)
        {
            this.files = files;
            this.PluginId = pluginId;
        }

        /// <summary>
        /// Raised with the file path after a validation finishes, valid or not; in the read path it
        /// is raised even when reading throws.
        /// </summary>
        public event EventHandler<EventArgs<string>> FileValidated;

        public IEnumerable<string> ErrorMessages
        {
            get
            {
                return this.errorMessages;
            }
        }

        public IEnumerable<string> WarningMessages
        {
            get
            {
                return this.warningMessages;
            }
        }

        /// <summary>
        /// Excluded from XML serialization; the public constructor sets it to an empty string.
        /// </summary>
        [XmlIgnore]
        public string PluginId { get; private set; }

        public static XsdValidator GetValidator(string fileNameOrPath)
        {
            // When no suffix matches, FirstOrDefault yields a default pair whose Key is null,
            // which selects None and so a null validator; e.g. X.aceext selects Extensions.
            KeyValuePair<string, PluginXmlType> value = FilePatternToType.FirstOrDefault(p => fileNameOrPath.EndsWithOrdinal(p.Key, true));
            if (string.IsNullOrEmpty(value.Key))
            {
                return GetValidator(PluginXmlType.None);
            }
            else
            {
                return GetValidator(value.Value);
            }
        }

        public static XsdValidator GetValidator(PluginXmlType xmlType)
        {
            XsdValidator xsdValidator;
            IEnumerable<string> schemaFiles = Enumerable.Empty<string>();
            // Checked before taking the lock, since None has no cache entry and no schemas.
            if (xmlType == PluginXmlType.None)
            {
                return null;
            }

            lock (XsdValidators)
            {
                if (XsdValidators.TryGetValue(xmlType, out xsdValidator))
                {
                    // Both return paths hand out a clone, not the cached instance.
                    return xsdValidator.Clone();
                }

                xsdValidator = new XsdValidator();
                switch (xmlType)
                {
                    case PluginXmlType.DeviceView:
                        schemaFiles = GetDeviceViewSchemas();
                        break;

                    case PluginXmlType.Extensions:
                        schemaFiles = GetExtensionsSchemas();
                        break;

                    case PluginXmlType.Wizard:
                        schemaFiles = GetWizardSchemas();
                        break;
                }

                // Schemas are added in list order, with Common first for each kind.
                foreach (string schemaFile in schemaFiles)
                {
                    string path = Path.Combine(CommonExtensions.GetExecutablePath(XsdValidators), schemaFile);

                    xsdValidator.AddSchema(path);
                }

                // Cached only after all schemas are added, while the lock is still held, so no
                // other caller sees a partly built validator.
                XsdValidators[xmlType] = xsdValidator;
                return xsdValidator.Clone();
            }
        }

        public bool ValidateFile(string path, PluginXmlType xmlType)
        {
            // Routes the shared overload onto the path that skips returning the element; the
            // finally resets the flag even if validation throws.
            skipRead = true;
            try
            {
                XElement element;
                return this.ValidateFile(path, xmlType, out element);
            }
            finally
            {
                skipRead = false;
            }
        }

        /// <summary>
        /// Reads and returns the parsed element unless skipRead is set.
        /// </summary>
        public bool ValidateFile(string path, PluginXmlType xmlType, out XElement element)
        {
            XsdValidator xsdValidator = null;
            element = null;
            xsdValidator = GetValidator(xmlType);
            // The element stays null on this path.
            if (skipRead)
            {
                element = null;
                return this.ValidateXmlFile(path, xsdValidator);
            }

            return this.ValidateXmlFile(path, xsdValidator, out element);
        }

        private static IEnumerable<string> GetDeviceViewSchemas()
        {
            return new List<string>
            {
                PluginValidator.CommonXsdFileName,
                PluginValidator.DeviceModelXsdFileName,
                PluginValidator.ConfigXsdFileName,
                PluginValidator.StandardMemoryChipXsdFileName,
                PluginValidator.StandardCaptureChipXsdFileName,
                PluginValidator.WizardXsdFileName,
                PluginValidator.GpioPortDefinitionFileName,
                PluginValidator.CustomNodesDefinitionFileName,
                PluginValidator.VirtualParameterDefinitionFileName,
                PluginValidator.DeviceChannelDefinitionFileName,
                PluginValidator.DeviceViewToolbarDefinitionFileName,
                PluginValidator.SubDevicesFileName
            };
        }

        /// <summary>
        /// Includes every schema constant in the class, a superset of the device-view and wizard
        /// sets.
        /// </summary>
        private static IEnumerable<string> GetExtensionsSchemas()
        {
            return new List<string>
            {
                PluginValidator.CommonXsdFileName,
                PluginValidator.ExtensionXsdFileName,
                PluginValidator.BoardRepositoryXsdFileName,
                PluginValidator.ConfigXsdFileName,
                PluginValidator.DeviceApiXsdFileName,
                PluginValidator.DeviceModelXsdFileName,
                PluginValidator.EvalComponentContentViewXsdFileName,
                PluginValidator.EvaluationComponentsXsdFileName,
                PluginValidator.StandardMemoryChipXsdFileName,
                PluginValidator.StandardCaptureChipXsdFileName,
                PluginValidator.WizardXsdFileName,
                PluginValidator.GpioPortDefinitionFileName,
                PluginValidator.CustomNodesDefinitionFileName,
                PluginValidator.VirtualParameterDefinitionFileName,
                PluginValidator.DeviceChannelDefinitionFileName,
                PluginValidator.DeviceViewToolbarDefinitionFileName,
                PluginValidator.SubDevicesFileName,
                PluginValidator.VectorRepositoryXsdFileName
            };
        }

        private static IEnumerable<string> GetWizardSchemas()
        {
            return new List<string>
            {
                PluginValidator.CommonXsdFileName,
                PluginValidator.WizardXsdFileName
            };
        }

        private bool ValidateXmlFile(string path, XsdValidator validator)
        {
            string fname = '.' + path.Substring(path.LastIndexOfOrdinal("\\"));
            bool rc = false;

            this.warningMessages.Clear();
            this.errorMessages.Clear();

            try
            {
                // Warnings and errors are copied only when the file is invalid.
                rc = validator.IsValid(path);
                if (!rc)
                {
                    this.warningMessages.AddRange(validator.Warnings);
                    this.errorMessages.AddRange(validator.Errors);
                }
            }
            catch (Exception<FileStreamExceptionArgs> x)
            {
                // Only file-stream exceptions are caught here and turned into an error message,
                // with rc left false; any other exception propagates before the trace and the
                // event.
                TraceLogger.WriteLine("Error validating schema for \"{0}\": {1}", fname, x);
                this.errorMessages.Add(x.Message);
            }

            TraceLogger.WriteLine("{0} schema is {1}", fname, rc ? "valid" : "invalid");
            new EventArgs<string>(path).Raise(this, ref FileValidated);
            return rc;
        }

        private bool ValidateXmlFile(string path, XsdValidator validator, out XElement element)
        {
            string fname = '.' + path.Substring(path.LastIndexOfOrdinal("\\"));
            bool rc = false;

            this.warningMessages.Clear();
            this.errorMessages.Clear();

            element = null;

            // The finally traces and raises FileValidated even when SafeReadAndValidate rethrows;
            // rc is then still false, so the file is logged as invalid.
            try
            {
                this.SafeReadAndValidate(path, validator, ref element, fname, ref rc);
            }
            finally
            {
                TraceLogger.WriteLine("{0} schema is {1}", fname, rc ? "valid" : "invalid");
                new EventArgs<string>(path).Raise(this, ref FileValidated);
            }

            return rc;
        }

        /// <summary>
        /// rc and element are passed by reference so the caller's finally sees the result. On an
        /// exception the message is traced and rethrown, and the finally copies the validator's
        /// warnings and errors whenever rc is false, including after an exception.
        /// </summary>
        private void SafeReadAndValidate(string path, XsdValidator validator, ref XElement element, string fname, ref bool rc)
        {
            try
            {
                rc = validator.ReadAndValidate(path, out element);
            }
            catch (Exception exc)
            {
                TraceLogger.WriteLine("Error validating schema for \"{0}\": {1}", fname, exc.Message);
                throw;
            }
            finally
            {
                if (!rc)
                {
                    this.warningMessages.AddRange(validator.Warnings);
                    this.errorMessages.AddRange(validator.Errors);
                }
            }
        }
    }
}
