using DortaTor.Csa.Settings;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Data.Exporters
{
    /// <summary>
    /// Settings for configuring <see cref="DataSetExporter"/>
    /// </summary>
    /// <seealso cref="FileExporterSettings" />
    public class DataSetExporterSettings : FileExporterSettings
    {
        private ConfigurationSetting sourceComponentId;
        private ConfigurationSetting selectedSeriesTypeIds;
        private ConfigurationSetting preferAggregatedFormat;

        /// <summary>
        /// Gets the name of this setting.
        /// </summary>
        /// <value>The name of the settings.</value>
        public override string SettingsName => "DataSetExporterSettings";

        /// <summary>
        /// Gets or sets the source component identifier, the <see cref="IComponent"/>'s Id from which the <see cref="IDataSet"/> origins.
        /// </summary>
        /// <value>The source component identifier.</value>
        public string SourceComponentId
        {
            get => sourceComponentId.Value;
            set => sourceComponentId.Value = value;
        }

        /// <summary>
        /// Gets or sets the selected type ids, if empty all series with all ids will be exported to the folder.
        /// </summary>
        /// <value>The selected type ids.</value>
        public IEnumerable<string> SelectedSeriesTypeIds
        {
            // Empty means no selection, which exports every series type.
            get => selectedSeriesTypeIds.Items.Select(i => i.Value);
            // Each id is stored as its own child setting, replacing any previous list.
            set => selectedSeriesTypeIds.Item = value.Select(v => new ConfigurationSetting("SeriesTypeId", v)).ToArray();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to prefer an instance of <see cref="IMultiDataTarget"/> if the exporter supports it, e.g. multi line export if >1 lines are requested.
        /// </summary>
        /// <value><c>true</c> if extension specific aggregated format should be used; otherwise, <c>false</c>.</value>
        public bool PreferAggregatedFormat
        {
            // Unparsable or empty text reads as false.
            get { _ = bool.TryParse(preferAggregatedFormat.Value, out var val); return val; }
            set => preferAggregatedFormat.Value = value.ToString();
        }

        /// <summary>
        /// Settings configured after serialization are ready for configuration, but configuration should be lazy in case values are changed
        /// </summary>
        /// <remarks>Invoked by <see cref="!:Configure()">Configure</see> to do lazy initialization.
        /// Initialize the actual configuration setting from the Serialized settings.</remarks>
        protected override void DoConfigureSettings()
        {
            base.DoConfigureSettings();
            // Each backing setting is reused if already serialized, otherwise created with a
            // default: empty id, empty selection, and aggregated format preferred.
            sourceComponentId = Settings.Items.GetSetting("SourceComponentId") ?? Settings.AddItem(new ConfigurationSetting("SourceComponentId", string.Empty));
            selectedSeriesTypeIds = Settings.Items.GetSetting("SelectedSeriesTypes") ?? Settings.AddItem(new ConfigurationSetting("SelectedSeriesTypes", string.Empty));
            preferAggregatedFormat = Settings.Items.GetSetting("PreferAggregatedFormat") ?? Settings.AddItem(new ConfigurationSetting("PreferAggregatedFormat", bool.TrueString));
        }
    }
}
