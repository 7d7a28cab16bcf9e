/*
 * Builds a real or complex sample vector from text files that hold one hex value per line, from
 * two parallel files, or from one file with two whitespace-separated columns. The constructor
 * registers the vector's parameters and keeps the second-file parameter in step with the chosen
 * format. DoBuildVector reads the parameters, selects one of three lazy parsers, counts the
 * samples, applies attenuation and wraps the values with metadata. The parsers record bad lines
 * and format flags in shared fields. LogIfAnyErrorWhileParsingFile reports them when an
 * enumeration finishes, and wasErrorReported ensures that happens only once per build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using DortaTor.Csa;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Data.Enumerations;
using DortaTor.Csa.Evaluation.Data.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Objects;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Dialogs;
using DortaTor.Csa.Validation;
using DortaTor.Csa.VectorGenerator;

namespace Vector.File
{
    public class HexFileVector : VectorBuilderBase<ISampleData>
    {
        #region Constructor
        public HexFileVector()
        {
            isDisposed = false;
            wasErrorReported = false;
            // Each parser fills this list and the two flags below, and the reporter drains them,
            // so they must start empty and clear.
            lineWithInvalidSamples = new List<int>();
            isInterleavedFileInvalid = false;
            isTabSeparatedFileInvalid = false;
            isComplex = false;

            // The main file is always read. The format decides whether it is read as plain,
            // interleaved or tab-separated.
            fileNameParam = new VectorParameter<string>(
                "File Path", string.Empty,
                new FilePathValidator(false, new[] { FilterEntry.Create("Hex Files", "*.hex") }));

            // This parameter starts overridden. FileFormatParamChanged changes whether it may be
            // blank and whether it is overridden whenever the format changes.
            secondFileNameParam = new VectorParameter<string>(
                "Second File Path", string.Empty,
                new FilePathValidator(true, new[] { FilterEntry.Create("Hex Files", "*.hex") }))
            {
                IsOverriden = true
            };

            // Resolution is limited to 1 to 64 bits. It sets the DisplayScale in DoBuildVector and
            // does not affect parsing.
            resolutionParam = new VectorParameter<int>(
                "Resolution", 16,
                new VirtualRangeValidator<int>(1, 64, 1, Prefixes.None, Units.Bits));

            // Attenuation is a non-negative dB value. Zero skips the scaling step entirely.
            dBAttenuationParam = new VectorParameter<double>(
                "Attenuation", 0d,
                new VirtualRangeValidator<double>(0, double.MaxValue, 1, Prefixes.None, Units.dB));

            dataRateParam = new VectorParameter<double>("Data Rate", 100e6d);

            unsignedDataParam = new VectorParameter<bool>("Unsigned Data", false);

            // These exact strings are compared in DoBuildVector, in FileFormatParamChanged and in
            // the error texts, so renaming one here means changing every comparison.
            fileFormatParam = new VectorParameter<string>(
                "File Format", "Real Vector",
                new VirtualEnumerationValidator<string>(
                    new[]
                    {
                        "Real Vector",
                        "Complex - Interleaved",
                        "Complex - Separate Files",
                        "Complex - Tab Separated"
                    }));

            InternalParameters.Add(fileFormatParam);
            InternalParameters.Add(fileNameParam);
            InternalParameters.Add(secondFileNameParam);
            InternalParameters.Add(resolutionParam);
            InternalParameters.Add(dBAttenuationParam);
            InternalParameters.Add(dataRateParam);
            InternalParameters.Add(unsignedDataParam);

            // Unsubscribed in Dispose so the parameter does not keep this builder alive.
            fileFormatParam.DataChanged += FileFormatParamChanged;

            // Errors are recorded against this provider keyed by the vector's path, and cleared at
            // the start of every build.
            validation = ValidationMessageService.OpenProvider(this.GetPath());
            messageBoxService = new WpfMessageBoxService();
        }
        #endregion Constructor

        #region Overrides
        protected override ISampleData DoBuildVector()
        {
            // Resetting wasErrorReported lets a new build raise its own message box even if the
            // last build already reported.
            validation.ClearErrors(this);
            wasErrorReported = false;

            var inPhaseFilePath = fileNameParam.Data;
            var quadratureFilePath = secondFileNameParam.Data;
            var isFileInterleaved = fileFormatParam.Data.EqualsOrdinal("Complex - Interleaved", true);
            var isSeparatedFiles = fileFormatParam.Data.EqualsOrdinal("Complex - Separate Files", true);
            var isTabSeparatedFile = fileFormatParam.Data.EqualsOrdinal("Complex - Tab Separated", true);
            // isComplex is stored in a field because the single-file ParseFile reads it to choose
            // interleaved mode. It must be set here before the lazy sequence is first enumerated.
            isComplex = isFileInterleaved || isSeparatedFiles || isTabSeparatedFile;
            var isUnsigned = unsignedDataParam.Data;
            var dbAttenuation = dBAttenuationParam.Data;
            var resolution = resolutionParam.Data;
            var datarate = dataRateParam.Data;

            var sampleCount = 0;
            var preAttSamples = Enumerable.Empty<double>();
            // A missing file leaves preAttSamples empty and sampleCount at zero without raising
            // any error.
            if (isSeparatedFiles)
            {
                if (System.IO.File.Exists(inPhaseFilePath) && System.IO.File.Exists(quadratureFilePath))
                {
                    preAttSamples = ParseFile(inPhaseFilePath, quadratureFilePath, isUnsigned);
                    // Count() runs the lazy parser through both files. Each valid pair yields two
                    // values, so 3 good rows give 6 values and a sampleCount of 3.
                    sampleCount = preAttSamples.Count() / 2;
                }
            }
            else
            {
                if (System.IO.File.Exists(inPhaseFilePath))
                {
                    // In complex formats values come in I/Q pairs, so the count is halved. A real
                    // vector counts one value per sample.
                    preAttSamples = isTabSeparatedFile ? ParseTabSeparatedFile(inPhaseFilePath, isUnsigned) : ParseFile(inPhaseFilePath, isUnsigned);
                    sampleCount = preAttSamples.Count() / (isComplex ? 2 : 1);
                }
            }

            // Apply attenuation
            if (dbAttenuation > 0)
            {
                // Converts dB to a linear amplitude factor, for example 6 dB gives 10^(-0.3) ≈
                // 0.501.
                var linearGain = Math.Pow(10d, -dbAttenuation / 20.0d);
                // ToList enumerates the parser a second time. wasErrorReported stops that pass
                // from showing the errors again.
                preAttSamples = preAttSamples.Select(sample => sample * linearGain).ToList();
            }

            // With the default resolution of 16 bits, DisplayScale is 1/2^15 = 1/32768, which maps
            // a signed 16-bit full scale to about ±1.
            var metaData = new DataMetaInformation
            {
                IsComplex = isComplex,
                Resolution = resolution,
                Format = isUnsigned ? BinaryNumberFormat.Unsigned : BinaryNumberFormat.Signed,
                BytesPerSample = 4,
                
                // Ensure that Source path are unique if we want to build multiple AWGs
                SourceId = 0,
                SourcePathType = SourcePathType.File,
                SourcePath = this.GetPath(),

                SampleCount = sampleCount,
                DisplayScale = 1 / Math.Pow(2, (resolution - 1)),        DisplayOffset = 0.0
            };

            // Sample data with too many samples is rejected by the constructor. That case is
            // turned into a validation error instead of an exception.
            try
            {
                if (isComplex)
                    return new ComplexSampleData(metaData, preAttSamples, sampleCount, (decimal)datarate, true);

                return new SampleData(metaData, preAttSamples, sampleCount, (decimal)datarate);
            }
            catch (ArgumentOutOfRangeException ex) when (ex.ParamName == "sampleCount")
            {
                // Only the sample-count range error is caught. The user sees the file name(s) and
                // the runtime limit, and an empty vector is returned in place of the data.
                validation.AddError(this, "Hex File " + fileNameParam.Data + (fileFormatParam.Data == "Complex - Separate Files" ? " and " + secondFileNameParam.Data : string.Empty),
                    ValidationMessageCode.ValueOutOfRange,
                    $"Vector can not contain more than {SampleData.RuntimeMaxSampleSetCount} samples");

                return new SampleData();
            }
        }

        /// <summary>
        /// Setting isDisposed also makes any running parser stop its loop and throw
        /// ObjectDisposedException at the end.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    fileFormatParam.DataChanged -= FileFormatParamChanged;
                }
                isDisposed = true;
            }
            base.Dispose(disposing);
        }
        #endregion Overrides

        #region Private methods

        private IEnumerable<double> ParseFile(string filePath, bool isUnsigned)
        {
            var lineNb = 1;
            using (var it = System.IO.File.ReadLines(filePath).GetEnumerator())
            {
                if (isComplex)
                {
                    while (!isDisposed && it.MoveNext())
                    {
                        var inPhaseStringValue = it.Current;
                        if (!it.MoveNext())
                        {
                            isInterleavedFileInvalid = true;
                            break;
                        }
                        var quadratureStringValue = it.Current;
                        if (isUnsigned)
                        {
                            ushort inPhaseValue;
                            ushort quadratureValue;
                            if (ushort.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                                ushort.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                            {
                                yield return inPhaseValue;
                                yield return quadratureValue;
                            }
                            else
                            {
                                // Both lines of a bad pair are recorded, since there is no telling
                                // which of the two failed, and the pair is dropped.
                                lineWithInvalidSamples.AddRange(new[] { lineNb, lineNb+1 });
                            }
                        }
                        else
                        {
                            short inPhaseValue;
                            short quadratureValue;
                            if (short.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                                short.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                            {
                                yield return inPhaseValue;
                                yield return quadratureValue;
                            }
                            else
                            {
                                lineWithInvalidSamples.AddRange(new[] { lineNb, lineNb + 1 });
                            }
                        }
                        lineNb += 2;
                    }
                }
                else
                {
                    // Real mode: each line is one sample, and unparsable lines are skipped but
                    // remembered.
                    while (!isDisposed && it.MoveNext())
                    {
                        if (isUnsigned)
                        {
                            ushort inPhaseValue;
                            if (ushort.TryParse(it.Current, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue))
                            {
                                yield return inPhaseValue;
                            }
                            else
                            {
                                lineWithInvalidSamples.Add(lineNb);
                            }
                        }
                        else
                        {
                            short inPhaseValue;
                            if (short.TryParse(it.Current, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue))
                            {
                                yield return inPhaseValue;
                            }
                            else
                            {
                                lineWithInvalidSamples.Add(lineNb);
                            }

                        }
                        lineNb++;
                    }
                }
            }
            // This code only runs when a consumer enumerates to the end. A consumer that stops
            // early never triggers the report.
            LogIfAnyErrorWhileParsingFile();
            if (isDisposed)
            {
                throw new ObjectDisposedException("The iterator has been disposed!");
            }
        }

        private IEnumerable<double> ParseTabSeparatedFile(string filePath, bool isUnsigned)
        {
            var lineNb = 1;
            using (var it = System.IO.File.ReadLines(filePath).GetEnumerator())
            {
                while (!isDisposed && it.MoveNext())
                {
                    // A null separator array splits on any whitespace, so tabs and spaces both
                    // work and runs of them count as one.
                    var values = it.Current?.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    var inPhaseStringValue = string.Empty;
                    var quadratureStringValue = string.Empty;

                    try
                    {
                        // A line with fewer than two tokens, including a blank line, throws here.
                        // That ends parsing for the rest of the file.
                        inPhaseStringValue = values?[0];
                        quadratureStringValue = values?[1];
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        Trace.WriteLine($"Error occurred parsing tab separated file with file path {filePath}: {e}");
                        isTabSeparatedFileInvalid = true;
                        break;
                    }

                    if (isUnsigned)
                    {
                        ushort inPhaseValue;
                        ushort quadratureValue;
                        if (ushort.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                            ushort.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                        {
                            yield return inPhaseValue;
                            yield return quadratureValue;
                        }
                        else
                        {
                            lineWithInvalidSamples.Add(lineNb);
                        }
                    }
                    else
                    {
                        short inPhaseValue;
                        short quadratureValue;
                        if (short.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                            short.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                        {
                            yield return inPhaseValue;
                            yield return quadratureValue;
                        }
                        else
                        {
                            lineWithInvalidSamples.Add(lineNb);
                        }
                    }
                    lineNb++;
                }
            }
            LogIfAnyErrorWhileParsingFile();
            if (isDisposed)
            {
                throw new ObjectDisposedException("The iterator has been disposed!");
            }
        }

        private IEnumerable<double> ParseFile(string filePath, string secondFilePath, bool isUnsigned)
        {
            var lineNb = 1;
            using (var inPhaseValues = System.IO.File.ReadLines(filePath).GetEnumerator())
            using (var quadratureValues = System.IO.File.ReadLines(secondFilePath).GetEnumerator())
            {
                // The loop ends at the shorter file. Extra lines in the longer file are dropped
                // silently.
                while (!isDisposed && inPhaseValues.MoveNext() && quadratureValues.MoveNext())
                {
                    var inPhaseStringValue = inPhaseValues.Current;
                    var quadratureStringValue = quadratureValues.Current;
                    if (isUnsigned)
                    {
                        ushort inPhaseValue;
                        ushort quadratureValue;
                        if (ushort.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                            ushort.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                        {
                            yield return inPhaseValue;
                            yield return quadratureValue;
                        }
                        else
                        {
                            lineWithInvalidSamples.Add(lineNb);
                        }
                    }
                    else
                    {
                        short inPhaseValue;
                        short quadratureValue;
                        if (short.TryParse(inPhaseStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out inPhaseValue) &&
                            short.TryParse(quadratureStringValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out quadratureValue))
                        {
                            yield return inPhaseValue;
                            yield return quadratureValue;
                        }
                        else
                        {
                            lineWithInvalidSamples.Add(lineNb);
                        }
                    }
                    lineNb++;
                }
            }
            LogIfAnyErrorWhileParsingFile();
            if (isDisposed)
            {
                throw new ObjectDisposedException("The iterator has been disposed!");
            }
        }

        private void FileFormatParamChanged(object sender, DeviceDataChangedEventArgs e)
        {
            // Separate files need a second path, so a blank path is no longer accepted and the
            // user may edit the parameter.
            if (fileFormatParam.Data.EqualsOrdinal("Complex - Separate Files", true))
            {
                secondFileNameParam.Validator.RunIfType<FilePathValidator>(p => p.BlankIsValid = false);
                RemoveParameterOverrides(new[] { "Second File Path" });
            }
            else
            {
                // Other formats accept a blank second path and force it empty through an override,
                // so it is not validated or shown as required.
                secondFileNameParam.Validator.RunIfType<FilePathValidator>(p => p.BlankIsValid = true);
                var keyValuePairs = new StringKeyDictionary<string>
                {
                    { "Second File Path", string.Empty }
                };
                ApplyParameterOverrides(keyValuePairs);
            }
        }

        /// <summary>
        /// Turns the collected parse problems into validation errors, trace lines and one warning
        /// box. Every flag and list is cleared, so the next enumeration starts clean.
        /// </summary>
        private void LogIfAnyErrorWhileParsingFile()
        {
            // A second enumeration within the same build finds the same problems again. Its state
            // is dropped so the user is not warned twice.
            if (wasErrorReported)
            {
                lineWithInvalidSamples.Clear();
                isInterleavedFileInvalid = false;
                isTabSeparatedFileInvalid = false;
                return;
            }

            var errorList = new List<string>();
            var traceMessage = "HexFileVector: Error parsing hex file for vector generation";
            if (isInterleavedFileInvalid)
            {
                var reason = $"Unexpected end of file : Missing a quadrature sample.";
                Trace.WriteLine($"{traceMessage} - {reason}");
                errorList.Add(reason);
                validation.AddError(this, "Hex File " + fileNameParam.Data,
                    ValidationMessageCode.FileReadError, reason);
                wasErrorReported = true;
                isInterleavedFileInvalid = false;
            }
            if (isTabSeparatedFileInvalid)
            {
                var reason = $"Error parsing tab separated file - Please ensure tab separation formatting is correct";
                Trace.WriteLine($"{traceMessage} - {reason}");
                errorList.Add(reason);
                validation.AddError(this, "Text File " + fileNameParam.Data,
                    ValidationMessageCode.FileReadError, reason);
                wasErrorReported = true;
                isTabSeparatedFileInvalid = false;
            }
            if (lineWithInvalidSamples.Any())
            {
                var reason = $"Invalid samples on line(s) " + string.Join(", ", lineWithInvalidSamples.Take(10)) + (lineWithInvalidSamples.Count > 10 ? ", and more." : string.Empty);
                Trace.WriteLine($"{traceMessage} - {reason}");
                errorList.Add(reason);
                validation.AddError(this, "Hex File " + fileNameParam.Data + (fileFormatParam.Data == "Complex - Separate Files" ? " and " + secondFileNameParam.Data : string.Empty),
                    ValidationMessageCode.FileReadError, reason);
                wasErrorReported = true;
                lineWithInvalidSamples.Clear();
            }

            // The box is shown only if this call found something to report, and all reasons go
            // into one message.
            if (errorList.Any())
            {
                var messageBoxParameters = new MessageBoxParameters(
                    $"The following errors were encountered when parsing the Hex file for sample data:\n\n" +
                    $"{string.Join(Environment.NewLine, errorList)}" +
                    $"\n\nPlease ensure that the correct File Format is selected and that the sample data in the file is formatted correctly", "Error parsing Hex file",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                messageBoxService.ShowMessageBox(messageBoxParameters);
                errorList.Clear();
            }
        }
        #endregion Private methods

        #region Private variables
        private readonly IMessageBoxService messageBoxService;
        private bool isDisposed;
        private readonly ValidationMessageProvider validation;
        private bool wasErrorReported;
        /// <summary>
        /// Shared by all three parsers and drained by LogIfAnyErrorWhileParsingFile.
        /// </summary>
        private readonly List<int> lineWithInvalidSamples;
        private bool isInterleavedFileInvalid;
        private bool isTabSeparatedFileInvalid;
        /// <summary>
        /// Set in DoBuildVector and read by the single-file ParseFile during its lazy enumeration.
        /// </summary>
        private bool isComplex;
        private readonly VectorParameter<string> fileNameParam;
        private readonly VectorParameter<string> secondFileNameParam;
        private readonly VectorParameter<int> resolutionParam;
        private readonly VectorParameter<double> dBAttenuationParam;
        private readonly VectorParameter<double> dataRateParam;
        private readonly VectorParameter<bool> unsignedDataParam;
        private readonly VectorParameter<string> fileFormatParam;
        #endregion Private variables
    }
}
