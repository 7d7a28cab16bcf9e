// ToolUsageMetric: the metric that the docking adapter (042) and tools (019, 144) take when a tool opens and log
// when it closes.
namespace DortaTor.Csa.App.Profiling.Metrics
{
    /// <summary>Measures how long a tool, named by its id, stays in use.</summary>
    public class ToolUsageMetric : DurationMetric
    {
        public ToolUsageMetric(string toolId)
            : base("ToolUsage")
        {
            this.SetMeasure("ToolId", toolId);
        }
    }
}
