// IUsageLoggingSettings: the settings that the usage-logging providers (126, 156) read and the opt-in dialog of
// DortaTor.Csa.App.UI (019) writes; 019's UsageLoggingSettings implements it.
namespace DortaTor.Csa.App.Profiling.Interfaces
{
    /// <summary>The user's usage-logging consent and the details sent with each metric.</summary>
    public interface IUsageLoggingSettings
    {
        string ApplicationName { get; }

        string ApplicationTheme { get; }

        string ApplicationVersion { get; }

        string InstanceId { get; }

        bool IsFirstUse { get; }

        bool IsPrivacyStatementNew { get; }

        string PrivacyStatementPath { get; }

        string UserId { get; }

        bool UserOptedIn { get; set; }

        void Save();
    }
}
