/*
 * Records a tool-usage metric and then asks TraceLogger to show the log, passing it notepad.exe.
 */
using DortaTor.Csa.App.Profiling.Metrics;
using DortaTor.Csa.Evaluation.Usage;
using DortaTor.Csa.Logging;
using DortaTor.Csa.UI.Commands;

namespace DortaTor.Csa.App.UI.Commands
{
    public sealed class ShowLogCommand : CommandBase
    {
        public ShowLogCommand()
        {
        }

        public override void Execute(object parameter)
        {
            ToolUsageMetric toolUsageMetric = new ToolUsageMetric("tool.ShowLogFile");
            UsageLogger.LogUsage(toolUsageMetric);
            TraceLogger.ShowLog("notepad.exe");
        }
    }
}
