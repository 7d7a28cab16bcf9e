  using DortaTor.Csa.App.Profiling.Metrics;
  using DortaTor.Csa.Evaluation.Usage;
  using DortaTor.Csa.Settings;
  using System.Collections.Generic;
  
  namespace DortaTor.Csa.Evaluation.Metrics
  {
      /// <summary>
      /// Captures usage statistics for user preferences
      /// </summary>
      public class UserPreferenceMetric : UsageMetricBase
      {
          /// <summary>
          /// Initializes a new instance of the <see cref="UserPreferenceMetric"/> class.
          /// </summary>
          /// <param name="preferenceSettings">All configurable setting objects to log</param>
          public UserPreferenceMetric(IEnumerable<ConfigurationSetting> preferenceSettings)
              : base("UserPreference")
          {
              // Each setting becomes one measure keyed by its name. The values are captured when
              // the metric is built, not when it is logged.
              preferenceSettings.ForEach(pref => SetMeasure(pref.Name, pref.Value));
          }
  
          /// <summary>
          /// Logs user preference usage
          /// </summary>
          /// <param name="preferenceSettings">Settings to log</param>
          public static void LogUserStartupPreference(IEnumerable<ConfigurationSetting> preferenceSettings)
          {
              // Builds and logs in one step, so the current values of the settings are what get
              // recorded.
              UsageLogger.LogUsage(new UserPreferenceMetric(preferenceSettings));
          }
      }
  }
