/*
 * Holds the display data for one wizard button: label, optional image source, glyph flag and
 * tooltip, plus after-click label and action sequence name, which are set only through properties.
 */
namespace DortaTor.Csa.Evaluation.Wizard
{
	public class WizardButton
	{
		public WizardButton(string label)
			: this(label, null)
		{
		}

		public WizardButton(string label, string imageSource)
		{
			Label = label;
			ImageSource = imageSource;
		}

		public WizardButton(string label, string imageSource, bool useGlyph)
		{
			Label = label;
			ImageSource = imageSource;
			UseGlyph = useGlyph;
		}

        /// <summary>
        /// Chains to the two-argument constructor, so UseGlyph keeps its default of false.
        /// </summary>
        public WizardButton(string label, string imageSource, string tooltip) : this(label,imageSource)
        {
            Tooltip = tooltip;
        }

		public string ImageSource { get; set; }
		public bool UseGlyph { get; set; }

		public string Label { get; set; }
		public string AfterClickLabel { get; set; }
		public string ActionSequenceName { get; set; }
        public string Tooltip { get; set; }
    }
}
