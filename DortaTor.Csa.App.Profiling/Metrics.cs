// CustomMetric and UserOptInMetric: the metrics that DortaTor.Csa.App.UI (019) logs for session actions and for the
// user's opt-in choice.
namespace DortaTor.Csa.App.Profiling.Metrics
{
    /// <summary>A named metric whose measures the caller adds.</summary>
    public class CustomMetric : UsageMetricBase
    {
        public CustomMetric(string name)
            : base(name)
        {
        }

        public void AddMeasure(string name, string value)
        {
            this.SetMeasure(name, value);
        }
    }

    /// <summary>Records that the user opted in to, or out of, usage logging.</summary>
    public class UserOptInMetric : UsageMetricBase
    {
        public UserOptInMetric(bool optedIn)
            : base("UserOptIn")
        {
            this.SetMeasure("OptIn", $"{optedIn}");
        }
    }
}
