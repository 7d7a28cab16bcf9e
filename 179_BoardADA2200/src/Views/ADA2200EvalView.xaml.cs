/*
 * A WPF view for an ADA2200 evaluation board that does two things. When an extension configuration
 * arrives, it reads a "Wizards" element into a wizard list, picks one wizard and binds a new
 * WizardViewModel to the left pane. Clicking the chip's label or rectangle highlights that
 * rectangle by first resetting the borders of rectangles held in the canvas's grids.
 */
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using DortaTor.Csa.UI.Views;
using DortaTor.Csa.Plugins.Extensions;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.UI.Dialogs;

namespace Board.ADA2200.Views
{
    public partial class ADA2200EvalView : ObjectNodeViewBase, IExtensionConfigurationProcessor
    {
        /// <summary>
        /// Stays null until ProcessExtensionConfiguration finds a usable wizard; after that it is
        /// also the left pane's DataContext.
        /// </summary>
        private WizardViewModel wizardViewModel;


        public ADA2200EvalView()
        {
            InitializeComponent();            
        }

        #region IExtensionConfigurationProcessor

        public void ProcessExtensionConfiguration(ExtensionConfiguration configuration)
        {
            Wizard wizard = null;

            // Matches by local name only, so the element's XML namespace is ignored; the first
            // match wins, and if there is none the method does nothing.
            var wizardsElement = (from XElement e in configuration.Element.Elements() where e.Name.LocalName == "Wizards" select e).FirstOrDefault();

            if (wizardsElement != null)
            {
                var serializer = new XmlSerializer(typeof(WizardList));
                // The "as" cast yields null instead of throwing when the result is not a
                // WizardList; malformed XML still makes Deserialize throw.
                var list = serializer.Deserialize(wizardsElement.CreateReader()) as WizardList;
                // ReSharper disable once PossibleNullReferenceException
                var wizards = list == null ? null : list.Materialize();

                if (wizards != null)
                {
                    // Prefers the wizard flagged for initialization and otherwise falls back to
                    // the first one; an empty list leaves wizard null and the view model unset.
                    wizard = wizards.FirstOrDefault(w => w.IsInitializationWizard) ?? wizards.FirstOrDefault();

                    if (wizard != null)
                    {
                        // The node is cast to IDevice with "as", so a node that doesn't implement
                        // it is passed as null.
                        this.wizardViewModel = new WizardViewModel(this.ObjectNode as IDevice, wizard, new WpfMessageBoxService(), DortaTor.Csa.Objects.ObjectNodeExtensions.GetMediator(this.ObjectNode));
                        this.LeftPaneControl.DataContext = this.wizardViewModel;
                    }
                }
            };
        }

        #endregion IExtensionConfigurationProcessor

        /// <summary>
        /// This function gets woken by the user clicking on the chip.
        /// </summary>
        /// <param name="sender">If the sender has the name of the chip, the appopriate rectangle is picked out</param>
        /// <param name="e"> The additional mouse button event args.</param>
        private void ChipMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Shapes.Rectangle rct_clicked = null;
            // Exact type checks, so subclasses of TextBlock or Rectangle are not handled; the text
            // must equal the chip rectangle's Name.
            if (sender.GetType() == typeof(System.Windows.Controls.TextBlock))
            {
                var textblk_name_clicked = (sender as System.Windows.Controls.TextBlock).Text;

                if (textblk_name_clicked == this.ADA2200_Chip.Name) rct_clicked = this.ADA2200_Chip;
            }
            else if (sender.GetType() == typeof(System.Windows.Shapes.Rectangle))
            {
                rct_clicked = sender as System.Windows.Shapes.Rectangle;
            }

            if (rct_clicked != null)
            {
                // Set all the chip borders to 1
                foreach (var child in this.MainCanvas.Children)
                {
                    // Only rectangles that sit directly inside Grid children of MainCanvas are
                    // reset to 1; rectangles anywhere else keep their thickness.
                    if (child.GetType() == typeof(System.Windows.Controls.Grid))
                    {
                        foreach (var grandChild in (child as System.Windows.Controls.Grid).Children)
                        {
                            if (grandChild.GetType() == typeof(System.Windows.Shapes.Rectangle))
                            {
                                (grandChild as System.Windows.Shapes.Rectangle).StrokeThickness = 1;
                            }
                        }
                    }
                }

                rct_clicked.StrokeThickness = 2;
                rct_clicked = null;

            }
        }
    }
}
