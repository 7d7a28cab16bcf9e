/*
 * Exposes an analyzer's named configuration settings as typed properties and uses them to decide
 * which source paths the analyzer accepts. Each property reads or writes the string value of a
 * ConfigurationSetting. Getters parse that string into a bool, double or enum, falling back to a
 * fixed value where the text is blank, and comma-separated lists are split into sequences. A
 * subclass assigns Settings and then calls ConfigureUISettings, which finds each setting by key or
 * adds it with a default. Until that call the backing fields are null, so every property and
 * IsAllowed depend on that order. IsAllowed filters a path through the allow and deny lists,
 * compiling each list into a regex that is cached until its source setting changes.
 */
namespace DortaTor.Csa.Evaluation.Data.Analysis
{
    using DortaTor.Csa.Evaluation.Analyzers.Interfaces;
    using DortaTor.Csa.Evaluation.Data.Analysis.Enumerations;
    using DortaTor.Csa.Evaluation.Data.Analysis.Interfaces;
    using DortaTor.Csa.Settings;
    using DortaTor.Csa.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Default implementation of analysis settings.
    /// </summary>
    public class AnalysisSettingsBase : ISettingsProvider, IAnalyzerUISettings, IAnalyzerRangeSettings, IAnalyzerInputSettings, ICustomModifiers, IAnalyzerUnitSettings
    {
        /// <summary>
        /// Each field holds the ConfigurationSetting found or created by the configure methods.
        /// Reading a property through a still-null field throws NullReferenceException.
        /// </summary>
        private ConfigurationSetting graphSeriesStyle;
        private ConfigurationSetting graphSeriesType;
        private ConfigurationSetting displayName;
        private ConfigurationSetting iconOverride;
        private ConfigurationSetting allowPerChannelMultiplot;
        private ConfigurationSetting defaultRangeXMin;
        private ConfigurationSetting defaultRangeXMax;
        private ConfigurationSetting defaultRangeYMin;
        private ConfigurationSetting defaultRangeYMax;
        private ConfigurationSetting useAutoZoom;
        private ConfigurationSetting autoZoomMode;
        private ConfigurationSetting allowedSourcePaths;
        private ConfigurationSetting disallowedSourcePaths;
        private ConfigurationSetting dependsOnIds;
        private ConfigurationSetting isEnabled;
        /// <summary>
        /// Lazily compiled forms of the allow and deny lists. A null value means IsAllowed rebuilds
        /// the regex from the current setting text on its next call.
        /// </summary>
        private Regex allowedRegex;
        private Regex disallowedRegex;
        private ConfigurationSetting allowToggleCustomAnnotations;
        private ConfigurationSetting enableXMeasureAnnotation;
        private ConfigurationSetting enableYMeasureAnnotation;
        private ConfigurationSetting allowToggleCursorModifier;
        private ConfigurationSetting enableShow3dBAnnotation;
        private ConfigurationSetting allowToggleLogAxis;
        private ConfigurationSetting yAxisUnitFilterOverrides;
        private ConfigurationSetting yAxisSelectedUnitFilter;
        private ConfigurationSetting xAxisSelectedUnitFilter;
        private ConfigurationSetting allowToggleMultipleUnitAxes;
        private ConfigurationSetting showXUnitSelector;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisSettingsBase"/> class.
        /// </summary>
        /// <param name="settingsName">The name of the settings.</param>
        protected AnalysisSettingsBase(string settingsName)
        {
            // Only the name is stored here. Settings is left for the subclass to assign, and it
            // must do so before calling ConfigureUISettings.
            this.SettingsName = settingsName;
        }

        /// <inheritdoc />
        public string SettingsName { get; }

        /// <inheritdoc />
        public ConfigurationSettings Settings { get; protected set; }

        /// <inheritdoc />
        public string DisplayName
        {
            get => this.displayName.Value;
            set => this.displayName.Value = value;
        }

        /// <inheritdoc />
        public string GraphSeriesStyle
        {
            get
            {
                var result = "LineSeriesStyle";
                // A null or empty stored value falls back to "LineSeriesStyle", which is also the
                // default that ConfigureUISettings writes.
                result = string.IsNullOrEmpty(this.graphSeriesStyle.Value) ? result : this.graphSeriesStyle.Value;
                return result;
            }

            set => this.graphSeriesStyle.Value = value;
        }

        /// <inheritdoc />
        public AnalysisPlotType GraphSeriesType
        {
            get
            {
                var result = AnalysisPlotType.LineSeries;
                // Parses the member name written by the setter. This overload of Enum.TryParse
                // compares names case-sensitively.
                Enum.TryParse<AnalysisPlotType>(this.graphSeriesType.Value, out result);
                return result;
            }

            // The "G" format writes the member name, so LineSeries is stored as "LineSeries" and
            // the getter parses it back.
            set => this.graphSeriesType.Value = value.ToString("G");
        }

        /// <inheritdoc />
        public string IconOverride
        {
            get => this.iconOverride.Value;
            set => this.iconOverride.Value = value;
        }

        /// <inheritdoc />
        public bool AllowPerChannelMultiplot
        {
            get
            {
                var result = false;
                // bool.TryParse accepts "True" or "False" in any letter case. Null or any other
                // text leaves the result false.
                bool.TryParse(this.allowPerChannelMultiplot.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public double DefaultRangeXMin
        {
            get
            {
                var result = 0.0d;
                // Parsing uses the current culture's number format. Null or unparsable text yields
                // 0.0, and the stored default is "0", so an unedited X range reads 0 to 0.
                double.TryParse(this.defaultRangeXMin.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public double DefaultRangeYMin
        {
            get
            {
                var result = 0.0d;
                double.TryParse(this.defaultRangeYMin.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public double DefaultRangeXMax
        {
            get
            {
                var result = 0.0d;
                double.TryParse(this.defaultRangeXMax.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public double DefaultRangeYMax
        {
            get
            {
                var result = 0.0d;
                double.TryParse(this.defaultRangeYMax.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public bool UseAutoZoom
        {
            get
            {
                var result = false;
                bool.TryParse(this.useAutoZoom.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public AutoZoomMode AutoZoomMode
        {
            get
            {
                // The stored default is "AutoZoomToDefault", so a freshly created setting parses
                // to this same member.
                var result = AutoZoomMode.AutoZoomToDefault;
                Enum.TryParse<AutoZoomMode>(this.autoZoomMode.Value, out result);
                return result;
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> AllowedSourcePaths
        {
            get
            {
                // A blank value gives an empty sequence. Otherwise the text is split on commas and
                // each entry trimmed, so "A, B ,C" gives "A", "B", "C". Empty entries such as the
                // one in "A,,B" are kept as empty strings.
                return string.IsNullOrWhiteSpace(this.allowedSourcePaths.Value)
                    ? Enumerable.Empty<string>()
                    : this.allowedSourcePaths.Value.Split(',').Select(s => s.Trim());
            }

            set
            {
                // Joining with ", " round-trips through the getter's Split and Trim. Nulling the
                // cached regex makes the next IsAllowed call compile the new list.
                this.allowedSourcePaths.Value = string.Join(", ", value);
                this.allowedRegex = null;
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> DisallowedSourcePaths
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.disallowedSourcePaths.Value)
                    ? Enumerable.Empty<string>()
                    : this.disallowedSourcePaths.Value.Split(',').Select(s => s.Trim());
            }

            set
            {
                // Same rule as the allow list: the text is stored joined and the deny regex is
                // dropped, so it is rebuilt on the next check.
                this.disallowedSourcePaths.Value = string.Join(", ", value);
                this.disallowedRegex = null;
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> DependsOnIds
        {
            get
            {
                // A blank value falls back to the single id "RawSamples", the same as the stored
                // default, so this sequence is never empty.
                return string.IsNullOrWhiteSpace(this.dependsOnIds.Value)
                    ? new string[] { "RawSamples" }
                    : this.dependsOnIds.Value.Split(',').Select(s => s.Trim());
            }

            // No cached state depends on this list, so only the text is replaced.
            set => this.dependsOnIds.Value = string.Join(", ", value);
        }

        /// <inheritdoc />
        public bool IsEnabled
        {
            get
            {
                var result = false;
                bool.TryParse(this.isEnabled.Value, out result);
                return result;
            }

            // bool.ToString writes "True" or "False", which the getter's bool.TryParse reads back.
            set => this.isEnabled.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool AllowToggleCustomAnnotations
        {
            get
            {
                var result = false;
                bool.TryParse(this.allowToggleCustomAnnotations.Value, out result);
                return result;
            }

            set => this.allowToggleCustomAnnotations.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool EnableShow3dBAnnotation
        {
            get
            {
                var result = false;
                bool.TryParse(this.enableShow3dBAnnotation.Value, out result);
                return result;
            }

            set => this.enableShow3dBAnnotation.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool AllowToggleLogAxis
        {
            get
            {
                var result = false;
                bool.TryParse(this.allowToggleLogAxis.Value, out result);
                return result;
            }

            set => this.allowToggleLogAxis.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool EnableXMeasureAnnotation
        {
            get
            {
                var result = false;
                bool.TryParse(this.enableXMeasureAnnotation.Value, out result);
                return result;
            }

            set => this.enableXMeasureAnnotation.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool EnableYMeasureAnnotation
        {
            get
            {
                var result = false;
                bool.TryParse(this.enableYMeasureAnnotation.Value, out result);
                return result;
            }

            set => this.enableYMeasureAnnotation.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool AllowToggleCursorModifier
        {
            get
            {
                var result = false;
                bool.TryParse(this.allowToggleCursorModifier.Value, out result);
                return result;
            }

            set => this.allowToggleCursorModifier.Value = value.ToString();
        }

        /// <inheritdoc />
        public string YAxisUnitFilterOverrides
        {
            // The string is returned exactly as stored. No parsing or default is applied here,
            // unlike the flag and range properties.
            get => this.yAxisUnitFilterOverrides.Value;

            set => this.yAxisUnitFilterOverrides.Value = value;
        }

        /// <inheritdoc />
        public string YAxisSelectedUnitFilter
        {
            get => this.yAxisSelectedUnitFilter.Value;

            set => this.yAxisSelectedUnitFilter.Value = value;
        }

        /// <inheritdoc />
        public string XAxisSelectedUnitFilter
        {
            get => this.xAxisSelectedUnitFilter.Value;

            set => this.xAxisSelectedUnitFilter.Value = value;
        }

        /// <inheritdoc />
        public bool AllowToggleMultipleUnitAxes
        {
            get
            {
                // The result is declared inline and is left false when the text is missing or is
                // not a boolean.
                bool.TryParse(this.allowToggleMultipleUnitAxes.Value, out bool result);
                return result;
            }

            set =>
                this.allowToggleMultipleUnitAxes.Value =
                    value.ToString();
        }

        /// <inheritdoc />
        public bool ShowXUnitSelector
        {
            get
            {
                bool.TryParse(this.showXUnitSelector.Value, out bool result);
                return result;
            }

            set => this.showXUnitSelector.Value = value.ToString();
        }

        /// <inheritdoc />
        public bool IsAllowed(string sourcePath)
        {
            // A blank path, or one equal to this fixed identifier under EqualsOrdinal with its
            // flag set, is rejected before either list is consulted.
            if (string.IsNullOrWhiteSpace(sourcePath) || sourcePath.EqualsOrdinal("AB4BBA13-1CB3-4E2F-9801-97A62A74A3F9", true))
            {
                return false;
            }

            // A blank allow list imposes no restriction. The default written by
            // ConfigureInputSettings is "*".
            if (!string.IsNullOrWhiteSpace(this.allowedSourcePaths.Value))
            {
                // The regex is built once from the comma-separated list and then reused. Setting
                // AllowedSourcePaths or running ConfigureInputSettings clears the cache.
                this.allowedRegex = this.allowedRegex ?? this.allowedSourcePaths.Value.GetRegexFromCsv(RegexOptions.IgnoreCase);
                if (!this.allowedRegex.IsMatch(sourcePath))
                {
                    return false;
                }
            }

            // The deny list is checked after the allow list, so a path matching both lists is
            // rejected. A blank deny list rejects nothing.
            if (!string.IsNullOrWhiteSpace(this.disallowedSourcePaths.Value))
            {
                this.disallowedRegex = this.disallowedRegex ?? this.disallowedSourcePaths.Value.GetRegexFromCsv(RegexOptions.IgnoreCase);
                if (this.disallowedRegex.IsMatch(sourcePath))
                {
                    return false;
                }
            }

            // Reached only when the path is non-blank, is not the fixed identifier, matches any
            // non-blank allow list and does not match any non-blank deny list.
            return true;
        }

        /// <summary>
        /// Must run after Settings is assigned. Each key is looked up first and added with its
        /// default only when absent, so loaded values are kept and a second call adds no duplicate
        /// entries.
        /// </summary>
        protected void ConfigureUISettings()
        {
            this.graphSeriesStyle = this.Settings.Items.GetSetting("GraphSeriesStyle")
                ?? this.Settings.AddItem(new ConfigurationSetting("GraphSeriesStyle", "LineSeriesStyle"));

            this.graphSeriesType = this.Settings.Items.GetSetting("GraphSeriesType")
                ?? this.Settings.AddItem(new ConfigurationSetting("GraphSeriesType", AnalysisPlotType.LineSeries.ToString("G")));

            this.displayName = this.Settings.Items.GetSetting("DisplayName")
                ?? this.Settings.AddItem(new ConfigurationSetting("DisplayName", string.Empty));

            this.iconOverride = this.Settings.Items.GetSetting("IconOverride")
                ?? this.Settings.AddItem(new ConfigurationSetting("IconOverride", string.Empty));

            this.allowPerChannelMultiplot = this.Settings.Items.GetSetting("AllowPerChannelMultiplot")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowPerChannelMultiplot", "False"));

            this.allowToggleCustomAnnotations = this.Settings.Items.GetSetting("AllowToggleCustomAnnotations")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowToggleCustomAnnotations", "False"));

            this.enableXMeasureAnnotation = this.Settings.Items.GetSetting("EnableXMeasureAnnotation")
                ?? this.Settings.AddItem(new ConfigurationSetting("EnableXMeasureAnnotation", "True"));

            this.enableYMeasureAnnotation = this.Settings.Items.GetSetting("EnableYMeasureAnnotation")
                ?? this.Settings.AddItem(new ConfigurationSetting("EnableYMeasureAnnotation", "True"));

            this.allowToggleCursorModifier = this.Settings.Items.GetSetting("AllowToggleCursorModifier")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowToggleCursorModifier", "True"));

            this.enableShow3dBAnnotation = this.Settings.Items.GetSetting("EnableShow3dBAnnotation")
                ?? this.Settings.AddItem(new ConfigurationSetting("EnableShow3dBAnnotation", "False"));

            this.allowToggleLogAxis = this.Settings.Items.GetSetting("AllowToggleLogAxis")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowToggleLogAxis", "False"));

            // Range, input and unit settings are configured in that order. ConfigureUnitFilters is
            // virtual, so a subclass override runs at this point.
            this.ConfigureRangeSettings();

            this.ConfigureInputSettings();

            this.ConfigureUnitFilters();

            // IsEnabled defaults to "True", so a newly added analyzer setting starts enabled.
            this.isEnabled = this.Settings.Items.GetSetting("IsEnabled")
                ?? this.Settings.AddItem(new ConfigurationSetting("IsEnabled", bool.TrueString));

            // The widget is set after the lookup, so it applies equally to a loaded setting and to
            // one just created.
            this.isEnabled.Widget = Widgets.None;
        }

        /// <summary>
        /// An override must still assign all five unit fields, for example by calling this base
        /// method, or the unit properties throw when read.
        /// </summary>
        protected virtual void ConfigureUnitFilters()
        {
            this.allowToggleMultipleUnitAxes = this.Settings.Items.GetSetting("AllowToggleMultipleUnitAxes")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowToggleMultipleUnitAxes", "False"));

            this.yAxisUnitFilterOverrides = this.Settings.Items.GetSetting("YAxisUnitFilterOverrides")
                ?? this.Settings.AddItem(new ConfigurationSetting("YAxisUnitFilterOverrides", string.Empty));

            // The default Y filter is "Codes" and the default X filter is "Time (ms)". These are
            // stored as plain strings and are not checked here.
            this.yAxisSelectedUnitFilter = this.Settings.Items.GetSetting("YAxisSelectedUnitFilter")
                ?? this.Settings.AddItem(new ConfigurationSetting("YAxisSelectedUnitFilter", "Codes"));

            this.xAxisSelectedUnitFilter = this.Settings.Items.GetSetting("XAxisSelectedUnitFilter")
                ?? this.Settings.AddItem(new ConfigurationSetting("XAxisSelectedUnitFilter", "Time (ms)"));

            this.showXUnitSelector = this.Settings.Items.GetSetting("ShowXUnitSelector")
                ?? this.Settings.AddItem(new ConfigurationSetting("ShowXUnitSelector", "True"));
        }

        /// <summary>
        /// All four bounds default to "0" and auto zoom defaults to off, so a new analyzer starts
        /// with a zero default range.
        /// </summary>
        private void ConfigureRangeSettings()
        {
            this.defaultRangeXMin = this.Settings.Items.GetSetting("DefaultRangeXMin")
                ?? this.Settings.AddItem(new ConfigurationSetting("DefaultRangeXMin", "0"));

            this.defaultRangeXMax = this.Settings.Items.GetSetting("DefaultRangeXMax")
                ?? this.Settings.AddItem(new ConfigurationSetting("DefaultRangeXMax", "0"));

            this.defaultRangeYMin = this.Settings.Items.GetSetting("DefaultRangeYMin")
                ?? this.Settings.AddItem(new ConfigurationSetting("DefaultRangeYMin", "0"));

            this.defaultRangeYMax = this.Settings.Items.GetSetting("DefaultRangeYMax")
                ?? this.Settings.AddItem(new ConfigurationSetting("DefaultRangeYMax", "0"));

            this.useAutoZoom = this.Settings.Items.GetSetting("UseAutoZoom")
                ?? this.Settings.AddItem(new ConfigurationSetting("UseAutoZoom", "False"));

            this.autoZoomMode = this.Settings.Items.GetSetting("AutoZoomMode")
                ?? this.Settings.AddItem(new ConfigurationSetting("AutoZoomMode", "AutoZoomToDefault"));
        }

        /// <summary>
        /// Only the deny list starts blank. The allow list defaults to "*" and dependencies default
        /// to "RawSamples", matching the getters' fallbacks.
        /// </summary>
        private void ConfigureInputSettings()
        {
            this.allowedSourcePaths = this.Settings.Items.GetSetting("AllowedSourcePaths")
                ?? this.Settings.AddItem(new ConfigurationSetting("AllowedSourcePaths", "*"));

            this.disallowedSourcePaths = this.Settings.Items.GetSetting("DisallowedSourcePaths")
                ?? this.Settings.AddItem(new ConfigurationSetting("DisallowedSourcePaths", string.Empty));

            this.dependsOnIds = this.Settings.Items.GetSetting("DependsOnIds")
                ?? this.Settings.AddItem(new ConfigurationSetting("DependsOnIds", "RawSamples"));

            // Both caches are cleared because the list settings may now be different objects with
            // different text, and regexes built from the old text would be stale.
            this.allowedRegex = null;
            this.disallowedRegex = null;
        }
    }
}
