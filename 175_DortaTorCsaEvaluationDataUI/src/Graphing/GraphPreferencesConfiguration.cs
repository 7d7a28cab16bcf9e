/*
 * Exposes graphing preferences as boolean properties backed by named configuration settings in a
 * settings collection called "Graphing". The constructor creates that collection, hooks its update
 * event and calls ConfigureSettings, which finds each setting by name or adds it with a default,
 * and reapplies its instructions, checkbox widget and validator. Each property parses its
 * setting's stored string on every read, so it reflects the current value. Only the alternative
 * fill source preference is pushed straight into the SciChart engine, at construction and after
 * every settings update. The first instance built becomes the static Instance.
 */
using DortaTor.Csa.Evaluation.Data.UI.Interfaces;
using DortaTor.Csa.Settings;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using SciChart.Charting;
using System;
using System.Xml.Serialization;

namespace DortaTor.Csa.Evaluation.Data.UI.Graphing
{
    [GlobalSettings]
    public class GraphPreferencesConfiguration : ISettingsProviderDetails, IGraphPreferences
    {
        #region Class Members
        private const string SettingsProviderName = "Graphing";
        private ConfigurationSetting useAlternativeFillSource;
        private ConfigurationSetting useParallelRendering;
        private ConfigurationSetting useHardwareAcceleration;
        private ConfigurationSetting throwOnHardwareRendererFailed;
        private ConfigurationSetting enableImpossibleMode;
        private ConfigurationSetting enableRenderDebugInfo;
        #endregion Class Members

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public GraphPreferencesConfiguration()
        {
            // The collection must exist before ConfigureSettings runs, because that method reads
            // and adds to Settings.Items; SettingsName is already "Graphing" here because property
            // initializers run before the constructor body.
            Settings = new ConfigurationSettings
            {
                Name = SettingsName
            };
            // Every update reruns ConfigureSettings, which re-fetches the setting objects and
            // re-pushes the fill source flag to SciChart.
            Settings.SettingsUpdated += OnSettingsUpdated;
            ConfigureSettings();

            // Only the first constructed instance is stored; later instances keep their own
            // settings but are not reachable through Instance.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// A value that is not a valid boolean string parses as false, so a garbled stored value
        /// turns the feature off rather than throwing.
        /// </summary>
        public bool EnableImpossibleMode { get => bool.TryParse(enableImpossibleMode.Value, out bool convertedBool) && convertedBool; }

        public bool ThrowOnHardwareRendererFailed { get => bool.TryParse(throwOnHardwareRendererFailed.Value, out bool convertedBool) && convertedBool;  }

        public bool UseHardwareAcceleration { get => bool.TryParse(useHardwareAcceleration.Value, out bool convertedBool) && convertedBool; }

        /// <summary>
        /// Controls the behavior for the 'GradientFillArea' style, in which the Upper / Lower parts of the fill are drawn as separate polygons.
        /// Upper polygon drawn as StrokeThickness style
        /// Fill polygon drawn as a Polygon
        /// Lower polygon drawn as StrokeThickness style
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use alternative fill source]; otherwise, <c>false</c>.
        /// </value>
        public bool UseAlternativeFillSource { get => bool.TryParse(useAlternativeFillSource.Value, out bool convertedBool) && convertedBool; }

        /// <summary>
        /// Use parallel processing for data transforms in SciChart (ex. drag/zoom)
        /// </summary>
        public bool UseParallelRendering { get => bool.TryParse(useParallelRendering.Value, out bool convertedBool) && convertedBool; }

        /// <summary>
        /// Enables optional debug information in the log when rendering fails.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable render debug information]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableRenderDebugInfo { get => bool.TryParse(enableRenderDebugInfo.Value, out bool convertedBool) && convertedBool; }
        #endregion Public Properties

        #region Interface Implementations for ISettingsDetails

        public string SettingsHeader { get => "Analysis Graphing Preferences"; }

        public string SettingsDescription { get => "Configurable graphing options for ACE analysis view. Generally used to improve graphing performance and debug options. Some settings may require a restart for changes to take effect."; }

        /// <inheritdoc />
        [XmlIgnore]
        public ConfigurationSettings Settings { get; }

        /// <summary>
        /// The singleton instance of the class.
        /// </summary>
        internal static GraphPreferencesConfiguration Instance { get; private set; }

        /// <summary>
        /// Also used as the collection name in the constructor, so changing it changes which stored
        /// settings group is loaded.
        /// </summary>
        public string SettingsName { get; } = SettingsProviderName;

        #endregion Interface Implementations for ISettingsDetails

        #region Private Members

        /// <summary>
        /// Handles the event fired when configuration settings have changed.
        /// </summary>
        private void OnSettingsUpdated(object sender, EventArgs eventArgs)
        {
            ConfigureSettings();
        }

        /// <summary>
        /// The field assignments must finish before the last line, since UseAlternativeFillSource
        /// reads its field and would fail on the first call if that field were still null.
        /// </summary>
        private void ConfigureSettings()
        {
            // The lookup name and the name given to the new ConfigurationSetting must match
            // exactly; if they differed, the lookup would never find the added item and each call
            // would add another copy. Hardware acceleration and parallel rendering default to
            // "True", the other four to "False".
            useHardwareAcceleration = Settings.Items.GetSetting("Use Hardware Acceleration") ?? Settings.AddItem(new ConfigurationSetting("Use Hardware Acceleration", bool.TrueString));
            useHardwareAcceleration.Instructions = "Use your Graphics Card with DirectX to reduce CPU usage, disabling this may improve compatibility.";
            // Instructions, widget and validator are set on every call, whether the setting was
            // just found or newly added.
            useHardwareAcceleration.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

            throwOnHardwareRendererFailed = Settings.Items.GetSetting("Throw On Hardware Renderer Failed") ?? Settings.AddItem(new ConfigurationSetting("Throw On Hardware Renderer Failed", bool.FalseString));
            throwOnHardwareRendererFailed.Instructions = "Throw exceptions if you don't support DirectX, otherwise, it will silently downgrade to using software rendering.";
            throwOnHardwareRendererFailed.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

             enableImpossibleMode = Settings.Items.GetSetting("Enable Impossible Mode") ?? Settings.AddItem(new ConfigurationSetting("Enable Impossible Mode", bool.FalseString));
             enableImpossibleMode.Instructions = "Enable experimental data-processing algorithms. These are best used for large data sets. Leave this mode OFF unless your point count is huge.";
             enableImpossibleMode.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

             useAlternativeFillSource = Settings.Items.GetSetting("Use Alternative Fill Source") ?? Settings.AddItem(new ConfigurationSetting("Use Alternative Fill Source", bool.FalseString));
             useAlternativeFillSource.Instructions = "When hardware acceleration is enabled, this can improve compatibility when enabled.";
             useAlternativeFillSource.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

             useParallelRendering = Settings.Items.GetSetting("Use Parallel Rendering") ?? Settings.AddItem(new ConfigurationSetting("Use Parallel Rendering", bool.TrueString));
             useParallelRendering.Instructions = "Use multi-threading to render graphs, disabling this may improve compatibility.";
             useParallelRendering.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

             enableRenderDebugInfo = Settings.Items.GetSetting("Enable Render Debug Info") ?? Settings.AddItem(new ConfigurationSetting("Enable Render Debug Info", bool.FalseString));
             enableRenderDebugInfo.Instructions = "Output debug information to the log when graphs do not render.";
             enableRenderDebugInfo.SetUnserializedProperties<bool>(Widgets.CheckBox, new EmptyValidator<bool>());

            // Copies the parsed flag into SciChart's static engine setting, so it applies to every
            // chart in the process, not only to charts that read this instance.
            VisualXcceleratorEngine.UseAlternativeFillSource = UseAlternativeFillSource;
        }

        #endregion Private Members
    }
}
