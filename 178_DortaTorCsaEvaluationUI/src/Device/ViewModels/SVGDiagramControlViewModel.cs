/*
 * Holds the path of an SVG image file for a diagram view; the path starts empty and is stored
 * through the base SetPropertyValue helper.
 */
namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
    public class SVGDiagramControlViewModel : ViewModelBase
    {
        string svgImageFilePath = string.Empty;

        public SVGDiagramControlViewModel()
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor, then assigns through the property rather than
        /// the field.
        /// </summary>
        public SVGDiagramControlViewModel(string svgImageFilePath):this()
        {
            this.SvgImageFilePath = svgImageFilePath;

        }

        public string SvgImageFilePath
        {
            get { return this.svgImageFilePath; }
            set { this.SetPropertyValue(ref this.svgImageFilePath, value); }
        }
    }
}
