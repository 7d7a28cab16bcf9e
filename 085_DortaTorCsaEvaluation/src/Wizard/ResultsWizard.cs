using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard.Loader;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// A wizard for storing previously captured data.
    /// </summary>
    public class ResultsWizard : Wizard
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResultsWizard"/> class.
        /// </summary>
        /// <param name="uniqueId">Unique id for the wizard.</param>
        /// <param name="title">Title for the wizard.</param>
        /// <param name="width">Width provided to wizard's control.</param>
        /// <param name="navigation">Defines if the wizard should follow a strict or random step navigation sequence.</param>
        /// <param name="steps">A list of wizard step for the wizard step collection.</param>
        public ResultsWizard(string uniqueId, string title, int width, WizardNavigationSequence navigation, params WizardStep[] steps)
            : base(uniqueId, title, width, navigation, false, steps)
        {
            // All five result buttons are created with the wizard, so derived code and views can
            // rely on them being non-null unless a subclass replaces them. Next and Previous use
            // the single-argument button constructor.
            this.ExportResultsButton = new WizardButton("Export", "e133", true);
            this.ImportResultsButton = new WizardButton("Import", "e132", true);
            this.ClearResultsButton = new WizardButton("Clear All", "e11b", true);
            this.NextResultsButton = new WizardButton("Next");
            this.PreviousResultsButton = new WizardButton("Previous");
        }

        /// <summary>
        /// Gets or sets key in capture manager used when resolving analysis command queue for current results.
        /// </summary>
        public string AnalysisIndicator { get; set; }

        /// <summary>
        /// Gets the wizard button used to clear all results.
        /// </summary>
        public WizardButton ClearResultsButton { get; protected set; }

        /// <summary>
        /// Gets the wizard button used to Export results.
        /// </summary>
        public WizardButton ExportResultsButton { get; protected set; }

        /// <summary>
        /// Gets the wizard button used to import results.
        /// </summary>
        public WizardButton ImportResultsButton { get; protected set; }

        /// <summary>
        /// Gets the wizard button used to show next results.
        /// </summary>
        public WizardButton NextResultsButton { get; protected set; }

        /// <summary>
        /// Gets the wizard button used to show previous results.
        /// </summary>
        public WizardButton PreviousResultsButton { get; protected set; }

        /// <summary>
        /// Automatically add a date and time step, for each distinct date and time parameter found in the provided parameter collection.
        /// Returns true if a step was added.
        /// </summary>
        /// <param name="collection">Parameter collection to search for date and time parameters.</param>
        public bool TryAddDateTimeStep(IDeviceParameterCollection collection)
        {
            // Ids containing "date" or "time" are selected, then grouped by Name, keeping the
            // first in collection order. For example, two parameters both named "Start Time" with
            // ids "a.time" and "b.time" yield one step parameter, for "a.time".
            var timeParams = new List<WizardStepParameter>();

            // get only unique parameters
            var dtParameters =
                (from p in collection
                 where p.UniqueId.Contains("date", true) ||
                       p.UniqueId.Contains("time", true)
                 group p by p.Name into grp
                 select grp.First()).ToList();

            if (dtParameters.Any())
            {
                // Each entry is read-only, so its IsEnabled reads false even though true is passed
                // here. The widget is round-tripped through its string name, and "3" gives
                // DecimalPlaces = 3.
                dtParameters.ForEach(p => timeParams.Add(new WizardStepParameter(
                    p.UniqueId,
                    -1,
                    true,
                    true,
                    null,
                    p.Name,
                    p.Widget.ToString(),
                    "3")));

                // Inserting at index 0 puts this step ahead of every step passed to the
                // constructor. Each successful call inserts another such step at the front.
                this.Steps.Insert(0, new WizardStep("General Capture Results", Loader.StepExpandedPreference.Expanded, null, timeParams.ToArray()));

                return true;
            }

            // No matching parameter, including an empty collection, leaves Steps unchanged.
            return false;
        }
    }
}
