using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Devices.Parameters.Adaptors;
using DortaTor.Csa.Evaluation.Chips.Data.Interfaces;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Settings;
using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;

namespace DortaTor.Csa.Evaluation.Chips.Data
{
    /// <summary>
    /// A sub-device that acts as an information repository for special settings for data analyzers
    /// </summary>
    /// <seealso cref="IDevice" />
    /// <remarks>
    /// Although this uses a parameter list this is actually not intended to be a parameter list for use in the setup tab.
    /// Instead it is used as a storage for parameters that a portion of analysis wizard uses so we can retain single instances of the parameters.
    /// </remarks>
    public class AnalysisSettingsSubDevice : SubDeviceBase, IAnalysisSettingsSubDevice
    {
        /// <summary>
        /// One adaptor per analyzer id. Each adaptor owns the ConfigurationSettings instance that
        /// GetSettings hands back.
        /// </summary>
        private readonly StringKeyDictionary<SettingsToParametersAdaptor> adaptors = new StringKeyDictionary<SettingsToParametersAdaptor>();
        private DeviceParameterCollection parameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisSettingsSubDevice"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public AnalysisSettingsSubDevice(IObjectNode parent)
        {
            parent.AssertNotNull("parent");

            this.Parent = parent;
            this.parameters = new DeviceParameterCollection();
            this.Name = "Analysis Settings SubDevice";
        }

        /// <summary>
        /// Gets the configuration parameters for the device.
        /// Each item in the list must be unique (i.e. no duplicate instances allowed).
        /// Class libraries that define parameters needing automatic variable name generation should use the <see cref="DeviceConfigurationParameter.SubstituteKeyword(string)" /> method.
        /// </summary>
        /// <value>
        /// The configuration parameters.
        /// </value>
        public override IDeviceParameterCollection Parameters
        {
            get { return this.parameters; }
        }

        /// <inheritdoc/>
        public override DeviceParameterEnableHierarchy EnableHierarchy
        {
            // The grandparent must be an IDevice, or the cast throws. This sub-device borrows its
            // enable hierarchy, sequences, wizards and validation manager from that grandparent.
            get { return ((IDevice)this.Parent.Parent).EnableHierarchy; }
        }

        /// <summary>
        /// Gets the sequences. This is a collection of named targets. Targets can either be delays or constants to aid in writing
        /// to registers or setting other sequence targets.
        /// </summary>
        /// <value>
        /// The sequences.
        /// </value>
        public override IDeviceSequenceCollection Sequences
        {
            get
            { return ((IDevice)this.Parent.Parent).Sequences; }
        }

        /// <summary>
        /// Gets the wizard types supported by this device.
        /// </summary>
        /// <value>
        /// The wizard types.
        /// </value>
        public override IWizardCollection Wizards
        {
            get { return ((IDevice)this.Parent.Parent).Wizards; }
        }

        /// <summary>
        /// Gets an object that tracks the validation for the device
        /// </summary>
        public override DeviceValidationManager ValidationManager
        {
            get { return ((IDevice)Parent.Parent).ValidationManager; }
        }

        /// <inheritdoc />
        public void AddNewSettings(string analyzerId, ConfigurationSettings settings)
        {
            analyzerId.AssertNotNullOrEmpty(nameof(analyzerId));
            settings.AssertNotNull(nameof(settings));

            // The adaptor is subscribed before its parameters are copied. Later changes to its
            // parameter list are then mirrored by OnParameterListChanged.
            var adaptor = new SettingsToParametersAdaptor(analyzerId, settings);
            adaptor.ParameterListChanged += OnParameterListChanged;
            // Removing before adding replaces any earlier adaptor for the same id instead of
            // throwing on a duplicate key.
            if (adaptors.TryGetValue(analyzerId, out var oldAdaptor))
            {
                oldAdaptor.ParameterListChanged -= OnParameterListChanged;
                foreach (var old in oldAdaptor.Parameters)
                {
                    this.parameters.Remove(old.UniqueId);
                }

                oldAdaptor.Dispose();
            }

            adaptors.Remove(analyzerId);
            adaptors.Add(analyzerId, adaptor);
            foreach (var item in adaptor.Parameters)
            {
                this.parameters.Add(item);
            }
        }

        /// <inheritdoc />
        public ConfigurationSettings GetSettings(string id)
        {
            id.AssertNotNullOrEmpty(nameof(id));

            // If the id is unknown, TryGetValue leaves adaptor null, so the method returns null
            // rather than throwing.
            adaptors.TryGetValue(id, out var adaptor);

            return adaptor?.Settings;
        }

        /// <inheritdoc />
        public void LoadSettings(string analyzerId, ISettingsProvider settings)
        {
            analyzerId.AssertNotNullOrEmpty(nameof(analyzerId));
            settings.AssertNotNull(nameof(settings));

            // Values can only be loaded into settings that already exist, so AddNewSettings must
            // run first for this id.
            if (GetSettings(analyzerId) == null)
            {
                throw new ArgumentException($"Settings for {analyzerId} have not been added to the {nameof(AnalysisSettingsSubDevice)}.");
            }

            // The provider's settings are copied into the stored instance through a save/restore
            // round-trip. The stored instance is never swapped out, so the adaptor and its
            // parameters keep pointing at the same object.
            GetSettings(analyzerId).RestoreSettings(settings.Settings.SaveSettings());
        }

        /// <inheritdoc />
        public void RestoreToDefaults()
        {
            Parameters.ForEach(p => p.SetToDefault());
        }

        /// <inheritdoc />
        public bool CheckEnabled(string analysisId)
        {
            analysisId.AssertNotNullOrEmpty(nameof(analysisId));

            var settings = GetSettings(analysisId);
            var isEnabled = settings?.Items.GetSetting("IsEnabled");
            // A missing or unparsable "IsEnabled" value counts as enabled.
            if (bool.TryParse(isEnabled?.Value, out var isHistEnabled))
            {
                return isHistEnabled;
            }

            return true;
        }

        /// <inheritdoc/>
        public override void DeSerializeNode(XElement info)
        {
            // The base call restores the parameter values first. Each adaptor then pulls those
            // values back into its ConfigurationSettings.
            base.DeSerializeNode(info);

            foreach (var key in adaptors.Keys)
            {
                var l = new DeviceParameterCollection();

                // Only parameters whose UniqueId starts with "virtual-parameter-" followed by this
                // analyzer id, and that no other adaptor holds, belong to this adaptor.
                Parameters.Where(p => Regex.IsMatch(p.UniqueId, "^virtual-parameter-" + key)
                    && !adaptors.Values.Any(a => a.Id != key && a.Parameters.Any(o => o.UniqueId == p.UniqueId))).ForEach(p => l.Add(p));
                adaptors[key].RestoreSettingsFromParameters(l);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal, Parameters returns null.
                this.parameters = null;

                this.adaptors.Values.ForEach(a => a.Dispose());
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// This keeps this collection in step with one adaptor's parameter list. It adds ids that
        /// are new and drops this adaptor's ids that no longer exist.
        /// </summary>
        private void OnParameterListChanged(object sender, EventArgs e)
        {
            var adaptor = sender as SettingsToParametersAdaptor;

            // For add copy parameters from the adaptor list to the our list
            foreach (var parameter in adaptor.Parameters)
            {
                // The UniqueId check stops a parameter that is already present from being added
                // twice.
                if (!parameters.TryGetParameter(parameter.UniqueId, out var ignored))
                {
                    parameters.Add(parameter);
                }
            }

            // For remove remove a parameter from our list if no items in the adaptor list with the ID exists
            List<string> removeIds = new List<string>();
            // Only parameters carrying this adaptor's id prefix are candidates for removal. Other
            // analyzers' parameters are left alone.
            foreach (var self in parameters.Where(n => Regex.IsMatch(n.UniqueId, "^virtual-parameter-" + adaptor.Id)
                && !adaptors.Values.Any(a => a != adaptor && a.Parameters.Any(p => p.UniqueId == n.UniqueId))))
            {
                if (adaptor.Parameters.All(p => p.UniqueId != self.UniqueId))
                {
                    removeIds.Add(self.UniqueId);
                }
            }

            // Removal happens after the loop so the collection is not modified while it is being
            // enumerated.
            removeIds.ForEach(p => parameters.Remove(p));
        }
    }
}
