using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Wizard.Loader;

namespace DortaTor.Csa.Evaluation.Wizard
{
    /// <summary>
    /// Definition of a wizard.
    /// </summary>
    public class Wizard
    {
        /// <summary>
        /// Lazily created and then shared, so every caller of None gets the same instance.
        /// </summary>
        private static Wizard none;

        /// <summary>
        /// Initializes a new instance of the <see cref="Wizard"/> class.
        /// </summary>
        /// <param name="uniqueId">Unique id for the wizard.</param>
        /// <param name="title">Title for the wizard.</param>
        /// <param name="width">Width provided to wizard's control.</param>
        /// <param name="navigation">Defines if the wizard should follow a strict or random step navigation sequence.</param>
        /// <param name="isInitializationWizard">Determines if the wizard is to be displayed automatically after <see cref="IDevice"/> detection.</param>
        /// <param name="steps">An array of wizard step to be loaded into the wizard's step collection.</param>
        public Wizard(string uniqueId, string title, int width, WizardNavigationSequence navigation, bool isInitializationWizard, params WizardStep[] steps)
        {
            this.Id = uniqueId;
            this.Title = title;
            this.Width = width;
            this.NavigationSequence = navigation;
            this.IsInitializationWizard = isInitializationWizard;
            // "Apply" is the submit label unless the XML constructor overrides it with a non-empty
            // label.
            this.SubmitButton = new WizardButton("Apply");
            this.Steps = new List<WizardStep>();

            // An explicit null for steps gives an empty list rather than a null Steps.
            if (steps != null)
            {
                this.Steps.AddRange(steps);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Wizard"/> class.
        /// </summary>
        /// <param name="wizardInfo">Wizard information provided by serialized wizard collection definition.</param>
        public Wizard(WizardInfo wizardInfo)
            : this(wizardInfo.UniqueId, wizardInfo.Title, wizardInfo.Width.SafeCast(300), WizardNavigationSequence.Random, wizardInfo.IsInitializationWizard, wizardInfo.Steps.Select(s => WizardList.Materialize(s)).ToArray())
        {
            // The chained constructor always sets Random. Here only Ordered maps to Ordered; any
            // other value stays Random.
            this.NavigationSequence = wizardInfo.NavigationSequence == WizardNavigationSequenceInfo.Ordered ? WizardNavigationSequence.Ordered : WizardNavigationSequence.Random;
            this.ShowPopupSubmitButton = wizardInfo.ShowPopupSubmitButton;
            this.ShowPopupSummaryButton = wizardInfo.ShowPopupSummaryButton;
            this.ShowInitSubmitButton = wizardInfo.ShowInitSubmitButton;
            this.ShowInitSummaryButton = wizardInfo.ShowInitSummaryButton;

            // Without a submit-button element the button keeps "Apply". ActionSequenceName is
            // always copied, even when null. The labels are replaced only by non-empty text.
            if (wizardInfo.SubmitButton != null)
            {
                this.SubmitButton.ActionSequenceName = wizardInfo.SubmitButton.ActionSequence;
                this.SubmitButton.Label = string.IsNullOrEmpty(wizardInfo.SubmitButton.Label) ? this.SubmitButton.Label : wizardInfo.SubmitButton.Label;
                this.SubmitButton.AfterClickLabel = string.IsNullOrEmpty(wizardInfo.SubmitButton.AfterClickLabel) ? this.SubmitButton.AfterClickLabel : wizardInfo.SubmitButton.AfterClickLabel;
            }

            // An empty controller type name leaves Controller null rather than a default
            // controller.
            if (!string.IsNullOrEmpty(wizardInfo.ControllerTypeName))
            {
                // Type.GetType returns null for a name it cannot resolve; that case falls back to
                // DefaultWizardController. A resolved type without a public parameterless
                // constructor throws. A type that is not an IWizardController yields null through
                // the as cast.
                this.Controller = !(Type.GetType(wizardInfo.ControllerTypeName) is Type controllerType) // load controller type
                    ? new DefaultWizardController()
                    : Activator.CreateInstance(controllerType) as IWizardController;
            }
        }

        /// <summary>
        /// Gets a standard instance representing no wizard.
        /// </summary>
        public static Wizard None
        {
            get
            {
                if (none == null)
                {
                    // Created with no steps, so params gives an empty array and None has an empty
                    // step list.
                    none = new Wizard("none", "No Wizard Set", 200, WizardNavigationSequence.Ordered, false);
                }

                return none;
            }
        }

        /// <summary>
        /// Gets a unique id for the wizard.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets or sets a title for the wizard, displayed at top of Wizard UI control.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a width in pixels provided to wizard's Wizard UI control.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this wizard is to be displayed automatically after initial platform detection.
        /// </summary>
        public bool IsInitializationWizard { get; set; }

        /// <summary>
        /// Gets a collection of wizard steps defined for the wizard.
        /// </summary>
        public List<WizardStep> Steps { get; set; }

        /// <summary>
        /// Gets a value indicating whether the wizard should follow a strict or random step navigation sequence.
        /// </summary>
        public WizardNavigationSequence NavigationSequence { get; internal set; }

        /// <summary>
        /// Gets or sets a controller to handle various events in regard to clicking on the wizard's control.
        /// </summary>
        public IWizardController Controller { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a submit button is to be displayed on the popup version of the Wizard UI.
        /// </summary>
        public bool ShowPopupSubmitButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a summary button is to be displayed on the popup version of the Wizard UI.
        /// </summary>
        public bool ShowPopupSummaryButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a submit button is to be displayed on the initialization version of the Wizard UI.
        /// </summary>
        public bool ShowInitSubmitButton { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a summary button is to be displayed on the initialization version of the Wizard UI.
        /// </summary>
        public bool ShowInitSummaryButton { get; set; }

        /// <summary>
        /// Gets or sets a <see cref="WizardButton"/> object used to define submit button behavior.
        /// </summary>
        public WizardButton SubmitButton { get; private set; }
    }
}
