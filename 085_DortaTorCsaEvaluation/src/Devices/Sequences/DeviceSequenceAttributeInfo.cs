/*
 * Keeps a help text and a prebuilt TransactionAttribute for each DeviceSequenceId, and TryGetInfo
 * looks them up by sequence id. Every prebuilt attribute is marked scriptable and carries a
 * scripted name made of "@" and the sequence id. The attributes set the UpdatesHardware flag, the
 * UpdatesSoftware flag, both flags or neither. Ids missing from the table fall back to the Custom
 * entry, which has help text but no scripted name. The static fields are initialized in textual
 * order, so the attribute fields are built before availableAttributes, the table that references
 * them.
 */
using System.Collections.Generic;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// Defines DeviceSequence property attributes
    /// </summary>
    public static class DeviceSequenceAttributeInfo
    {
        #region Sequence Help Messages

        /// <summary>
        /// Help message for the ApplySettings TransactionAttribute
        /// </summary>
        public const string ApplySettingsHelpText =
            "Attempt to align Device state to the Current Software state." +
            " Note action changes from context to context, example contexts include" +
            " Chip and Memory map. To change context see SET CONTEXT.";

        /// <summary>
        /// Help message for the ReadSettings TransactionAttribute
        /// </summary>
        public const string ReadSettingsHelpText =
            "Read back all the settings currently applied to the device and update software state to reflect this.";

        /// <summary>
        /// Help message for the DiffSettings TransactionAttribute
        /// </summary>
        public const string DiffSettingsHelpText =
            "Check the settings held in software compared to those held on the device," +
            " this may simply indicate that the settings are not the same.";

        /// <summary>
        /// Help message for the reset TransactionAttribute
        /// </summary>
        public const string ResetHelpText =
            "Initiate a reset from software. This should bring the device out of reset and" +
            " establish basic communications.";

        /// <summary>
        /// Help message for the AutoApply TransactionAttribute
        /// </summary>
        public const string AutoApplyHelpText =
            "Apply settings as they are changed";

        /// <summary>
        /// Help message for the CheckState TransactionAttribute
        /// </summary>
        public const string CheckStateHelpText =
            "Regularly check settings on the Device";

        /// <summary>
        /// Help message for the Setup TransactionAttribute
        /// </summary>
        public const string SetupHelpText =
            "Do initial setup of a Device";

        /// <summary>
        /// Help Message for the ReadGpios TransactionAttribute
        /// </summary>
        public const string ReadGpiosHelpText =
            "Read back GPIO state for board or chip level";

        /// <summary>
        /// Help message for the WriteGpios TransactionAttribute
        /// </summary>
        public const string WriteGpiosHelpText =
            "Write GPIOs at board or chip level";

        /// <summary>
        /// Help Message for the DetectChips TransactionAttriobute
        /// </summary>
        public const string DetectChipsHelpText =
            "Detect chips that are present on a board, board level only.";

        /// <summary>
        /// Help Message for the ConfigureChannels TransactionAttribute
        /// </summary>
        public const string ConfigureChannelsHelpText = "Configure channels for data capture";

        /// <summary>
        /// Help Message for the AsyncDataCapture TransactionAttribute
        /// </summary>
        public const string AsyncDataCaptureHelpText = "Initiate a data capture and return immediately";

        /// <summary>
        /// Help Message for the DataCapture TransactionAttribute
        /// </summary>
        public const string DataCaptureHelpText = "Initiate a data capture and wait for its completion";

        /// <summary>
        /// Help Message for the WaitOnDataCapture TransactionAttribute
        /// </summary>
        public const string WaitOnDataCaptureHelpText = "Wait for a pending Async Data Capture to complete (or fail)";

        /// <summary>
        /// Help Message for the StopCapture TransactionAttribute
        /// </summary>
        public const string StopCaptureHelpText = "Stop a running Data Capture.";

        #endregion

        /// <summary>
        /// Specific TransactionAttributes for each sequence
        /// </summary>
        private static readonly TransactionAttribute ApplySettings = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.ApplySettings),
            HelpText = ApplySettingsHelpText,
        };

        private static readonly TransactionAttribute ReadSettings = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.ReadSettings),
            HelpText = ReadSettingsHelpText,
        };

        /// <summary>
        /// DiffSettings sets UpdatesSoftware and leaves UpdatesHardware unset, the same flag
        /// pattern as ReadSettings.
        /// </summary>
        private static readonly TransactionAttribute DiffSettings = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.DiffSettings),
            HelpText = DiffSettingsHelpText,
        };

        /// <summary>
        /// Reset sets only UpdatesHardware, the same flag pattern as ApplySettings.
        /// </summary>
        private static readonly TransactionAttribute Reset = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.Reset),
            HelpText = ResetHelpText,
        };

        private static readonly TransactionAttribute AutoApply = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.AutoApply),
            HelpText = AutoApplyHelpText,
        };

        /// <summary>
        /// CheckState sets neither update flag, so both keep the default values that
        /// TransactionAttribute gives them.
        /// </summary>
        private static readonly TransactionAttribute CheckState = new TransactionAttribute
        {
            IsScriptable = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.CheckState),
            HelpText = CheckStateHelpText,
        };

        /// <summary>
        /// Setup sets only UpdatesHardware.
        /// </summary>
        private static readonly TransactionAttribute Setup = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.Setup),
            HelpText = SetupHelpText,
        };

        /// <summary>
        /// ReadGpios sets only UpdatesSoftware, while its counterpart WriteGpios below sets only
        /// UpdatesHardware.
        /// </summary>
        private static readonly TransactionAttribute ReadGpios = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.ReadGpios),
            HelpText = ReadGpiosHelpText,
        };

        /// <summary>
        /// WriteGpios sets only UpdatesHardware.
        /// </summary>
        private static readonly TransactionAttribute WriteGpios = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.WriteGpios),
            HelpText = WriteGpiosHelpText,
        };

        /// <summary>
        /// DetectChips sets only UpdatesSoftware.
        /// </summary>
        private static readonly TransactionAttribute DetectChips = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesSoftware  = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.DetectChips),
            HelpText = DetectChipsHelpText,
        };

        /// <summary>
        /// ConfigureChannels is one of the attributes that set both UpdatesHardware and
        /// UpdatesSoftware.
        /// </summary>
        private static readonly TransactionAttribute ConfigureChannels = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.ConfigureChannels),
            HelpText = ConfigureChannelsHelpText,
        };

        /// <summary>
        /// AsyncDataCapture sets both update flags, the same as DataCapture below. The two differ
        /// here only in scripted name and help text.
        /// </summary>
        private static readonly TransactionAttribute AsyncDataCapture = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.AsyncDataCapture),
            HelpText = AsyncDataCaptureHelpText,
        };

        private static readonly TransactionAttribute DataCapture = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            UpdatesSoftware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.DataCapture),
            HelpText = DataCaptureHelpText,
        };

        /// <summary>
        /// WaitOnDataCapture sets neither update flag, like CheckState.
        /// </summary>
        private static readonly TransactionAttribute WaitOnDataCapture = new TransactionAttribute
        {
            IsScriptable = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.WaitOnDataCapture),
            HelpText = WaitOnDataCaptureHelpText,
        };

        /// <summary>
        /// StopCapture sets only UpdatesHardware.
        /// </summary>
        private static readonly TransactionAttribute StopCapture = new TransactionAttribute
        {
            IsScriptable = true,
            UpdatesHardware = true,
            ScriptedName = string.Format("@{0}", DeviceSequenceId.StopCapture),
            HelpText = StopCaptureHelpText,
        };

        /// <summary>
        /// Lookup table for all available attributes
        /// </summary>
        private static Dictionary<DeviceSequenceId, TransactionAttribute> availableAttributes =
            new Dictionary<DeviceSequenceId, TransactionAttribute>
            {
                { DeviceSequenceId.ApplySettings, ApplySettings },
                { DeviceSequenceId.ReadSettings, ReadSettings },
                { DeviceSequenceId.DiffSettings, DiffSettings },
                { DeviceSequenceId.Reset, Reset },
                { DeviceSequenceId.AutoApply, AutoApply },
                { DeviceSequenceId.CheckState, CheckState },
                { DeviceSequenceId.Setup, Setup },
                { DeviceSequenceId.ReadGpios, ReadGpios },
                { DeviceSequenceId.WriteGpios, WriteGpios },
                { DeviceSequenceId.DetectChips, DetectChips },
                { DeviceSequenceId.ConfigureChannels, ConfigureChannels },
                { DeviceSequenceId.AsyncDataCapture, AsyncDataCapture },
                { DeviceSequenceId.DataCapture, DataCapture },
                { DeviceSequenceId.WaitOnDataCapture, WaitOnDataCapture },
                { DeviceSequenceId.StopCapture, StopCapture },
                { DeviceSequenceId.Custom, new TransactionAttribute
                    {
                        IsScriptable = true,
                        HelpText = "No available help text for current transaction.",
                    }
                },
            };

        /// <summary>
        /// Attempts to get an available TransactionAttribute for a given Available TransactionId
        /// </summary>
        /// <param name="sequenceId">The Available TransactionId to get attributes for</param>
        /// <param name="info">the available TransactionAttributes</param>
        /// <returns>True if the Attributes TryGetInfo is supported</returns>
        public static bool TryGetInfo(DeviceSequenceId sequenceId, out TransactionAttribute info)
        {
            // A hit returns the shared static instance, not a copy. The attribute's properties are
            // settable, as the object initializers show, so a change made by one caller is seen by
            // every later lookup of the same id.
            if (availableAttributes.TryGetValue(sequenceId, out info))
            {
                // True means the id had its own entry, and that includes DeviceSequenceId.Custom
                // itself.
                return true;
            }

            // An id missing from the table still gets a usable attribute: the Custom entry, which
            // is scriptable, has only a generic help text and no ScriptedName.
            info = availableAttributes[DeviceSequenceId.Custom];
            // False tells the caller that info holds the Custom fallback and not an entry for the
            // requested id. A caller that ignores the return value still gets a non-null
            // attribute.
            return false;
        }
    }
}
