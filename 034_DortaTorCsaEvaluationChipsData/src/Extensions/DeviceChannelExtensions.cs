/*
 * Builds capture channels for a data-capture device from its channel definitions, and loads the
 * device-wide capture settings from the same definitions. The public extension methods check their
 * arguments, cast the IDevice to IDataCaptureDevice with `as`, and pass it to a private builder.
 * Each builder looks up one channel definition and creates a DeviceDataSource or
 * NullDeviceDataSource. For each capture parameter, the builder either binds the channel to the
 * device's global value or parses a default through SetChannelParameterValue.
 * ConfigureGlobalCaptureSettings runs that same parser over the global parameter list, writing
 * into device.GlobalCaptureSettings. Only the regular builder also copies channel configuration
 * defaults onto the device and can clear its UseGlobalCaptureParameters flag.
 */
using DortaTor.Csa.Evaluation.Capture;
using DortaTor.Csa.Evaluation.Capture.Standard;
using DortaTor.Csa.Evaluation.Capture.Interfaces;
using DortaTor.Csa.Evaluation.Chips.Channels;
using DortaTor.Csa.Evaluation.Data;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Plugins;
using DortaTor.Csa.Validation;
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;

using Enumerate = DortaTor.Csa.Evaluation.Chips.Channels.CaptureParameterOptions;

namespace DortaTor.Csa.Evaluation.Chips.Data.Extensions
{
    /// <summary>
    /// Device Channel extension methods.
    /// </summary>
    public static class DeviceChannelExtensions
    {
        /// <summary>
        /// The capture parameters contained  in each CaptureParameter element within the Channel element.
        /// </summary>
        private static readonly string[] CaptureParameterIds = new[]
        {
            "bitoffset",
            "bytespersample",
            "displayscale",
            "displayunits",
            "encoding",
            "isenabled",
            "resolution",
            "samplecount",
            "samplefreq",
            "unitsprefix",
            "updatemode",
            "captureinterval",
            "displayoffset",
            "iscomplex",
            "timeoffset",
            "timeout",
            "strokethickness",
            "strokedasharray",
            "pointmarker",
            "decimalplaces"
        };

        /// <summary>
        ///     Creates a Channel object inferring the type given the index.
        /// </summary>
        /// <param name="definitions">
        /// The device channel definitions
        /// </param>
        /// <param name="channelId">
        ///     The index of a channel.
        /// </param>
        /// <param name="parent">The parent device of the Channel</param>
        /// <param name="bindings">Device parameter bindings</param>
        /// <returns>The newly created Device Channel.</returns>
        public static DeviceDataSource MaterializeChannel(
            this DeviceChannelDefinitions definitions,
            int channelId,
            IDevice parent,
            DeviceParameterBindingCollection bindings)
        {
            definitions.AssertNotNull(nameof(definitions));
            parent.AssertNotNull(nameof(parent));
            channelId.AssertNotNull(nameof(channelId));
            bindings.AssertNotNull(nameof(bindings));

            // The `as` cast yields null for a parent that does not implement IDataCaptureDevice,
            // and that null device is what the builder receives.
            return CreateNewDeviceChannel(
                 parent as IDataCaptureDevice,
                definitions,
                channelId,
                bindings);
        }

        /// <summary>
        /// Creates a Channel object inferring the type given the index.
        /// </summary>
        /// <param name="definitions">
        /// The device channel definitions.
        /// </param>
        /// <param name="channelId">
        /// The index of a channel.
        /// </param>
        /// <param name="parent">The parent device of the Channel.</param>
        /// <param name="bindings">Device parameter bindings.</param>
        /// <returns>The newly created Device Channel.</returns>
        public static NullDeviceDataSource MaterializeDummyChannel(
            this DeviceChannelDefinitions definitions,
            int channelId,
            IDevice parent,
            DeviceParameterBindingCollection bindings)
        {
            definitions.AssertNotNull(nameof(definitions));
            parent.AssertNotNull(nameof(parent));
            channelId.AssertNotNull(nameof(channelId));
            bindings.AssertNotNull(nameof(bindings));

            // Same argument checks and cast as MaterializeChannel, but the builder picks the dummy
            // channel by its Id rather than by position.
            return CreateNewDummyDeviceChannel(
                 parent as IDataCaptureDevice,
                definitions,
                channelId,
                bindings);
        }

        /// <summary>
        /// Sets the devices global capture settings.
        /// </summary>
        /// <param name="definitions">
        /// The device channel definitions
        /// </param>
        /// <param name="parent">
        /// The parent.
        /// </param>
        public static void ConfigureGlobalCaptureSettings(
            this DeviceChannelDefinitions definitions,
            IDevice parent)
        {
            // Unlike the two Materialize methods, this entry point asserts nothing about its
            // arguments before building the global settings.
            SetupGlobalCaptureData(
                 parent as IDataCaptureDevice,
                definitions);
        }

        /// <summary>
        /// Returns a DeviceChannel object created from a configuration file.
        /// </summary>
        /// <param name="device">The data capture device.</param>
        /// <param name="definitions">Device channel definitions.</param>
        /// <param name="index">Index of a channel.</param>
        /// <param name="bindings">Device parameter bindings.</param>
        /// <returns>A DeviceChannel object created from a configuration file.</returns>
        private static DeviceDataSource CreateNewDeviceChannel(IDataCaptureDevice device, DeviceChannelDefinitions definitions, int index, DeviceParameterBindingCollection bindings)
        {
            // The channel is picked by position in the Channel list, so index 2 means the third
            // definition. If definitions or ChannelList is null, the null-conditional chain gives
            // null and the method returns null before touching the device.
            var channelDefinition = definitions?.ChannelList?.Channel[index];

            if (channelDefinition == null)
            {
                return null;
            }

            // Defaults are written before the parameter loop because that loop may set
            // UseGlobalCaptureParameters to false; copying the defaults afterwards would overwrite
            // that with the configured default.
            SetDeviceChannelConfigurationDefaults(device, definitions);

            var channelName = channelDefinition.Name;
            var channelId = channelDefinition.Id;
            var captureParameters = channelDefinition.ChannelCaptureParameters?.CaptureParameters;
            // When the definition has no ChannelCaptureParameters element, the lifted value is
            // null and the `?? true` makes unlisted parameters follow the global settings.
            var useGlobal = channelDefinition.ChannelCaptureParameters?.UseGlobalIfUndefined ?? true;

            var dataInfo = new DataMetaInformation();
            var channel = new DeviceDataSource(device, (DataMetaInformation)dataInfo.Clone(), channelId, channelName);

            // With no parameter list, every id in CaptureParameterIds except "isenabled" is bound
            // to the global value, which is 19 of the 20 entries.
            if (captureParameters == null)
            {
                foreach (var captureParameterId in CaptureParameterIds)
                {
                    // "isenabled" is skipped in all the global-binding loops here, so a channel
                    // only gets its own value for it when a parameter sets it through
                    // SetChannelParameterValue.
                    if (captureParameterId.Equals("isenabled"))
                    {
                        continue;
                    }

                    channel.CaptureSettings.BindToGlobal(device, bindings, captureParameterId);
                }
            }
            else
            {
                // The plugin id is read once and used only to tag validation messages for
                // parameter ids the switch does not recognise.
                var componentId = device.GetPluginId();

                foreach (var capParam in captureParameters)
                {
                    if (capParam.BindToGlobalParameter)
                    {
                        // The enum member name is lowercased to match the string keys used
                        // elsewhere; for example, the member BitOffset becomes "bitoffset".
                        channel.CaptureSettings.BindToGlobal(device, bindings, capParam.Id.ToString().ToLowerInvariant());
                    }
                    else
                    {
                        SetChannelParameterValue(componentId, channel.CaptureSettings, capParam);
                        // One locally valued parameter is enough to switch the whole device away
                        // from global capture parameters, and nothing in this method sets the flag
                        // back to true.
                        device.ChannelConfiguration.UseGlobalCaptureParameters = false;
                    }
                }

                if (useGlobal)
                {
                    // Worked case: if the list holds BitOffset and Resolution, Except leaves the
                    // other 18 ids, and skipping "isenabled" binds 17 of them to global. Listed
                    // ids with no entry in the array change nothing here.
                    var enumIds = captureParameters.Select(param => param.Id.ToString().ToLowerInvariant());
                    // Except also removes duplicates, so each remaining id is bound only once.
                    var data = CaptureParameterIds.Except(enumIds);

                    foreach (var capParam in data)
                    {
                        if (capParam.Equals("isenabled"))
                        {
                            continue;
                        }

                        channel.CaptureSettings.BindToGlobal(device, bindings, capParam);
                    }
                }
            }
            return channel;
        }

        /// <summary>
        /// Sets device channel configuration default values.
        /// </summary>
        /// <param name="device">The data capture device.</param>
        /// <param name="definitions">Device channel definitions.</param>
        private static void SetDeviceChannelConfigurationDefaults(IDataCaptureDevice device, DeviceChannelDefinitions definitions)
        {
            var defaultValues = definitions?.ChannelConfigurationDefaults;

            if (defaultValues == null)
            {
                return;
            }

            device.ChannelConfiguration.UseGlobalCaptureParameters = defaultValues.UseGlobalCaptureParameters;
            device.ChannelConfiguration.Interleaved = defaultValues.Interleaved;
            device.ChannelConfiguration.UseStreaming = defaultValues.UseStreaming;
            device.ChannelConfiguration.AutoSequence = defaultValues.AutoSequence;
            device.ChannelConfiguration.BypassDemuxer = defaultValues.BypassDemuxer;
            device.ChannelConfiguration.StreamingBufferByteSize = defaultValues.StreamingBufferByteSize;
        }

        /// <summary>
        /// Returns a dummy DeviceChannel object created from a configuration file.
        /// </summary>
        /// <param name="device">The dummy data capture device.</param>
        /// <param name="definitions">Device channel definitions.</param>
        /// <param name="index">Index of a dummy channel.</param>
        /// <param name="bindings">Device parameter bindings.</param>
        /// <returns>A dummy DeviceChannel object created from a configuration file.</returns>
        private static NullDeviceDataSource CreateNewDummyDeviceChannel(IDataCaptureDevice device, DeviceChannelDefinitions definitions, int index, DeviceParameterBindingCollection bindings)
        {
            // Dummy channels are matched on their Id, not their position. If ids repeat,
            // FirstOrDefault takes the first match, and with no match the method returns null.
            var channelDefinition = definitions?.ChannelList?.DummyChannel?.FirstOrDefault(c => c.Id.Equals(index));

            if (channelDefinition == null)
            {
                return null;
            }

            // The dummy builder neither applies ChannelConfigurationDefaults nor changes
            // UseGlobalCaptureParameters, so building a dummy channel leaves the device
            // configuration untouched.
            var channelName = channelDefinition.Name;
            var channelId = channelDefinition.Id;
            var captureParameters = channelDefinition.ChannelCaptureParameters?.CaptureParameters;
            var useGlobal = channelDefinition.ChannelCaptureParameters?.UseGlobalIfUndefined ?? true;

            var dataInfo = new DataMetaInformation();
            var channel = new NullDeviceDataSource(device, (DataMetaInformation)dataInfo.Clone(), channelId, channelName);

            if (captureParameters == null)
            {
                foreach (var captureParameterId in CaptureParameterIds)
                {
                    if (captureParameterId.Equals("isenabled"))
                    {
                        continue;
                    }

                    channel.CaptureSettings.BindToGlobal(device, bindings, captureParameterId);
                }
            }
            else
            {
                foreach (var capParam in captureParameters)
                {
                    if (capParam.BindToGlobalParameter)
                    {
                        channel.CaptureSettings.BindToGlobal(device, bindings, capParam.Id.ToString().ToLowerInvariant());
                    }
                    else
                    {
                        // Here the plugin id is looked up again for every locally valued parameter
                        // instead of once before the loop.
                        SetChannelParameterValue(device.GetPluginId(), channel.CaptureSettings, capParam);
                    }
                }
                // Unlisted parameters are bound to global the same way as in
                // CreateNewDeviceChannel, including the skip of "isenabled".
                if (useGlobal)
                {
                    var enumIds = captureParameters.Select(param => param.Id.ToString().ToLowerInvariant());
                    var data = CaptureParameterIds.Except(enumIds);

                    foreach (var capParam in data)
                    {
                        if (capParam.Equals("isenabled"))
                        {
                            continue;
                        }

                        channel.CaptureSettings.BindToGlobal(device, bindings, capParam);
                    }
                }

            }
            return channel;
        }

        /// <summary>
        /// Sets a default value for a channel capture parameter.
        /// </summary>
        /// <param name="componentId">
        /// The component identifier.
        /// </param>
        /// <param name="captureParameters">
        /// Standard channel parameters.
        /// </param>
        /// <param name="capParam">
        /// Configurable channel parameter.
        /// </param>
        private static void SetChannelParameterValue(string componentId, StandardCaptureParameters captureParameters, CaptureParamsDefCaptureParameters capParam)
        {
            // The keys written here are the lowercased parameter names. "continuouscapturelimit"
            // and "enablecontinuouscapturelimit" are not in CaptureParameterIds, so the builders
            // never bind those two to global; they only get values set here.
            switch (capParam.Id)
            {
                case Enumerate.IsEnabled:
                    // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                    // white space allowed. Any other text throws FormatException and a null string
                    // throws ArgumentNullException, and neither is caught in this method.
                    captureParameters.SetDefaultValue("isenabled", bool.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.IsComplex:
                    captureParameters.SetDefaultValue("iscomplex", bool.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.BitOffset:
                    // int.Parse without a culture argument reads the text with the current
                    // culture, unlike the floating-point cases below.
                    captureParameters.SetDefaultValue("bitoffset", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.Resolution:
                    captureParameters.SetDefaultValue("resolution", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.BytesPerSample:
                    captureParameters.SetDefaultValue("bytespersample", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.DisplayScale:
                    // double.Parse and decimal.Parse use the invariant culture, so the decimal
                    // separator in the configuration is a dot whatever the machine's settings.
                    captureParameters.SetDefaultValue("displayscale", double.Parse(capParam.DefaultValue, CultureInfo.InvariantCulture));
                    break;
                case Enumerate.SampleCount:
                    // BigInteger holds sample counts beyond the range of long; text that is not an
                    // integer throws FormatException.
                    captureParameters.SetDefaultValue("samplecount", BigInteger.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.SampleFreq:
                    // The sample frequency is parsed as decimal, which keeps decimal fractions
                    // such as 0.1 exact, with a dot as the separator.
                    captureParameters.SetDefaultValue("samplefreq", decimal.Parse(capParam.DefaultValue, CultureInfo.InvariantCulture));
                    break;
                case Enumerate.DisplayUnits:
                    // Enum.Parse here is case-sensitive, so the text must spell a Units member
                    // exactly. It also accepts a number, which is converted even if no member has
                    // that value.
                    captureParameters.SetDefaultValue("displayunits", (Units)Enum.Parse(typeof(Units), capParam.DefaultValue));
                    break;
                case Enumerate.UnitsPrefix:
                    captureParameters.SetDefaultValue("unitsprefix", (Prefixes)Enum.Parse(typeof(Prefixes), capParam.DefaultValue));
                    break;
                case Enumerate.UpdateMode:
                    captureParameters.SetDefaultValue("updatemode", (Evaluation.Capture.Enumerations.CaptureUpdateMode)Enum.Parse(typeof(Evaluation.Capture.Enumerations.CaptureUpdateMode), capParam.DefaultValue));
                    break;
                case Enumerate.Encoding:
                    captureParameters.SetDefaultValue("encoding", (Evaluation.Data.Enumerations.BinaryNumberFormat)Enum.Parse(typeof(Evaluation.Data.Enumerations.BinaryNumberFormat), capParam.DefaultValue));
                    break;
                case Enumerate.TimeOffset:
                    // Time offset is parsed with the invariant culture like the other double
                    // values, so "0.5" reads the same on every machine.
                    captureParameters.SetDefaultValue("timeoffset", double.Parse(capParam.DefaultValue, CultureInfo.InvariantCulture));
                    break;
                case Enumerate.ContinuousCaptureLimit:
                    // Uses BigInteger for the same reason as samplecount; an invalid string throws
                    // FormatException.
                    captureParameters.SetDefaultValue("continuouscapturelimit", BigInteger.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.EnableContinuousCaptureLimit:
                    captureParameters.SetDefaultValue("enablecontinuouscapturelimit", bool.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.CaptureInterval:
                    captureParameters.SetDefaultValue("captureinterval", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.DisplayOffset:
                    captureParameters.SetDefaultValue("displayoffset", double.Parse(capParam.DefaultValue, CultureInfo.InvariantCulture));
                    break;
                case Enumerate.Timeout:
                    captureParameters.SetDefaultValue("timeout", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.StrokeThickness:
                    captureParameters.SetDefaultValue("strokethickness", int.Parse(capParam.DefaultValue));
                    break;
                case Enumerate.StrokeDashArray:
                    // Stroke dash array and point marker are stored as the raw configuration
                    // strings, with no parsing or checking here.
                    captureParameters.SetDefaultValue("strokedasharray", capParam.DefaultValue);
                    break;
                case Enumerate.PointMarker:
                    captureParameters.SetDefaultValue("pointmarker", capParam.DefaultValue);
                    break;
                case Enumerate.DecimalPlaces:
                    captureParameters.SetDefaultValue("decimalplaces", int.Parse(capParam.DefaultValue));
                    break;
                // An unrecognised id does not throw. A Reason message with code Csa2004 is
                // recorded against the plugin id, and the parameter is skipped.
                default:
                    var message = $@"The parameter ID {capParam.Id} does not represent a valid capture parameter.";
                    LoadPluginValidationProvider.AddMessage(
                        componentId,
                        ValidationMessageType.Reason,
                        ValidationMessageCode.Csa2004,
                        message);
                    break;
            }
        }

        /// <summary>
        ///     Initializes common capture parameters (global settings) for each device data source.
        /// </summary>
        /// <param name="device">
        ///     The target device being updated.
        /// </param>
        /// <param name="definitions">
        ///     The device channel definitions
        /// </param>
        private static void SetupGlobalCaptureData(
            IDataCaptureDevice device,
            DeviceChannelDefinitions definitions)
        {
            // global capture data.
            var globalCaptureParameters = definitions.GlobalCaptureParameters.CaptureParameters;
            var componentId = device.GetPluginId();
            // Global parameters go through the same switch as channel parameters, so the same
            // parsing rules, exceptions and unknown-id message apply to them.
            foreach (var capParam in globalCaptureParameters)
            {
                SetChannelParameterValue(componentId, device.GlobalCaptureSettings, capParam);
            }
        }
    }
}
