// ReSharper disable once CheckNamespace
namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    ///   Special wizard used for a view model settings wizard.
    ///   Provides buttons for restoring settings and rerunning the analysis.
    /// </summary>
    public class AnalysisSettingsWizard : Wizard
    {
        #region Public Constructors and Destructors

        public AnalysisSettingsWizard(string uniqueId, string title, int width, WizardNavigationSequence navigation, params WizardStep[] steps)
          : base(uniqueId, title, width, navigation, false, steps)
        {
            // Three of the buttons share one icon code.
            this.DynamicSettings = new WizardButton("Dynamic Settings", "e13b", true);
            this.RestoreActive = new WizardButton("Restore Active Settings", @"e103", true);
            this.RerunAnalysis = new WizardButton("Rerun Analysis", @"e103", true);
            this.RestoreDefaults = new WizardButton("Restore Defaults", @"e103", true);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// RestoreActive and RerunAnalysis can be replaced by derived classes. RestoreDefaults and
        /// DynamicSettings are fixed once constructed.
        /// </summary>
        public WizardButton RestoreActive { get; protected set; }

        public WizardButton RerunAnalysis { get; protected set; }

        public WizardButton RestoreDefaults { get; }

        public WizardButton DynamicSettings { get; }

        #endregion
    }
}
