/*
 * A wizard button that also carries an ApplyDeferredParametersOverride flag, set at construction
 * and changeable afterwards.
 */
namespace DortaTor.Csa.Evaluation.Wizard
{
    public class CustomWizardButton : WizardButton
    {
        public CustomWizardButton(string label, string imageSource, bool useGlyph,
            bool applyDeferredParametersOverride) : base(label, imageSource, useGlyph)
        {
            ApplyDeferredParametersOverride = applyDeferredParametersOverride;
        }

        public bool ApplyDeferredParametersOverride { get; set; }
    }
}
