namespace DortaTor.Csa.Evaluation.Usage;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Plugins;

/// <summary>
/// Measures the usage of plugins.
/// </summary>
public class PluginUsageMetric : DurationMetric
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PluginUsageMetric"/> class.
    /// </summary>
    /// <param name="plugin">Plugin that is being measured. May be null.</param>
    public PluginUsageMetric(IPlugin? plugin)
        : base("PluginUsage")
    {
        // A null plugin still records all three measures, so every metric of this kind carries the
        // same keys.
        if (plugin is null)
        {
            SetMeasure("PluginId", "UnknownBoard");
            SetMeasure("Version", "0.0.0");
            SetMeasure("Dependencies", string.Empty);
        }
        else
        {
            // Each dependency becomes "id version", joined by ", ", e.g. "A 1.0.0, B 2.1.0"; no
            // dependencies gives an empty string.
            var dependencies = string.Join(", ", plugin.Dependencies.Select(d => $"{d.PackageId} {d.SemanticPackageVersion}"));

            SetMeasure("PluginId", plugin.PluginId ?? string.Empty);
            SetMeasure("Version", plugin.SemanticPackageVersion ?? string.Empty);
            SetMeasure("Dependencies", dependencies);
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginUsageMetric"/> class.
    /// </summary>
    /// <param name="plugin">Plugin that is being measured. May be null.</param>
    /// <param name="loadTime">The amount of time the plugin took to load.</param>
    public PluginUsageMetric(IPlugin? plugin, TimeSpan loadTime)
        : this(plugin)
    {
        // The "G" format gives the general long form, e.g. 1.5 seconds becomes
        // "0:00:00:01.5000000".
        SetMeasure("LoadTime", $"{loadTime:G}");
    }
}
