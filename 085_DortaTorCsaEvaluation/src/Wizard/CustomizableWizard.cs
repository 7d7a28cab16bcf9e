/*
 * Extends the base wizard with two lists of custom buttons, primary and secondary, created empty
 * in the constructor so callers can add to them straight away.
 */
using System.Collections.Generic;

namespace DortaTor.Csa.Evaluation.Wizard
{
    public class CustomizableWizard : Wizard
    {
        public CustomizableWizard(string uniqueId, string title, int width,
                                WizardNavigationSequence navigation,
                                params WizardStep[] steps)
                                : base(uniqueId, title, width, navigation, false, steps)
        {
            PrimaryWizardButtons = new List<CustomWizardButton>();
            SecondaryWizardButtons = new List<CustomWizardButton>();
        }

        public List<CustomWizardButton> PrimaryWizardButtons { get; set; }
        public List<CustomWizardButton> SecondaryWizardButtons { get; set; }

    }

}
