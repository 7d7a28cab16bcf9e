using System;
using DortaTor.Csa.Validation;

namespace DortaTor.Csa.Evaluation.Devices.Sequences
{
    /// <summary>
    /// Extensions for <see cref="DeviceSequenceTransaction"/>.
    /// </summary>
    public static class DeviceSequenceTransactionExtensions
    {
        /// <summary>
        /// Adds an error message.
        /// </summary>
        /// <param name="deviceSequenceTransaction">Instance to target.</param>
        /// <param name="message">Message content.</param>
        /// <param name="propertyName">Associated property name.</param>
        /// <param name="code">Message code.</param>
        /// <returns>Newly created message.</returns>
        public static ValidationMessage AddErrorMessage(
            this DeviceSequenceTransaction deviceSequenceTransaction,
            string message,
            string propertyName = "",
            ValidationMessageCode code = ValidationMessageCode.None)
        {
            // Null and empty are treated alike, so the default "" falls back to the step's
            // FriendlyName and the message is tied to a visible step name rather than a blank
            // property.
            string propName = String.IsNullOrEmpty(propertyName) ? deviceSequenceTransaction.FriendlyName : propertyName;
            // The transaction itself is passed as the message source, so the message stays
            // attached to this step; the message returned is the one built by AddMessage.
            return deviceSequenceTransaction.Validation.AddMessage(deviceSequenceTransaction, propName, ValidationMessageType.Error, code, message);
        }
        /// <summary>
        /// Adds an info message.
        /// </summary>
        /// <param name="deviceSequenceTransaction">Instance to target.</param>
        /// <param name="message">Message content.</param>
        /// <param name="propertyName">Associated property name.</param>
        /// <param name="code">Message code.</param>
        /// <returns>Newly created message.</returns>
        public static ValidationMessage AddInfoMessage(
            this DeviceSequenceTransaction deviceSequenceTransaction,
            string message,
            string propertyName = "",
            ValidationMessageCode code = ValidationMessageCode.None)
        {
            // Same fallback as for errors: an omitted property name becomes the step's
            // FriendlyName.
            string propName = String.IsNullOrEmpty(propertyName) ? deviceSequenceTransaction.FriendlyName : propertyName;
            // Differs from the error helper only in the message type; keep the three helpers in
            // step when changing the argument order.
            return deviceSequenceTransaction.Validation.AddMessage(deviceSequenceTransaction, propName, ValidationMessageType.Informational, code, message);
        }
        /// <summary>
        /// Adds an warning message.
        /// </summary>
        /// <param name="deviceSequenceTransaction">Instance to target.</param>
        /// <param name="message">Message content.</param>
        /// <param name="propertyName">Associated property name.</param>
        /// <param name="code">Message code.</param>
        /// <returns>Newly created message.</returns>
        public static ValidationMessage AddWarningMessage(
            this DeviceSequenceTransaction deviceSequenceTransaction,
            string message,
            string propertyName = "",
            ValidationMessageCode code = ValidationMessageCode.None)
        {
            // An omitted or empty property name again resolves to FriendlyName so the warning
            // names its step.
            string propName = String.IsNullOrEmpty(propertyName) ? deviceSequenceTransaction.FriendlyName : propertyName;
            // Only the Warning type distinguishes this call from the other two helpers.
            return deviceSequenceTransaction.Validation.AddMessage(deviceSequenceTransaction, propName, ValidationMessageType.Warning, code, message);
        }
    }
}
