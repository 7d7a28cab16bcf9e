/*
 * Turns the results wizard's steps into one flat list of display rows. Each step except "General
 * Capture Results" gets a header row and then one row per parameter, and a row whose name matches
 * the row before it hides its name label. The constructor stores the wizard, and PopulateResults
 * then reads its steps.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using DortaTor.Csa.Evaluation.Data.UI.Wizard.ViewModels;

namespace DortaTor.Csa.Evaluation.Data.UI.Resources
{
    /// <summary>
    /// Interaction logic for ExportResultsView.xaml
    /// </summary>
    public partial class ExportResultsView : UserControl
    {
        private ResultsWizardViewModel rWizard;

        /// <summary>
        /// PopulateResults only appends to this collection, so calling it again adds every row a
        /// second time.
        /// </summary>
        ObservableCollection<AnalysisParameterViewModel> parameters = new ObservableCollection<AnalysisParameterViewModel>();

        public ExportResultsView(ResultsWizardViewModel rWizard)
        {
            this.InitializeComponent();
            rWizard.AssertNotNull("rWizard");
            //modifying so this UserControl has a reference back to the ViewModel
            this.rWizard = rWizard;
        }

        public ObservableCollection<AnalysisParameterViewModel> Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public void PopulateResults()
        {
            // This is set only by parameter rows, not header rows, so it carries over between
            // steps. If step one ends with parameter X and step two starts with X, the second X
            // also hides its label.
            String lastParameterName = String.Empty;
            this.rWizard.Steps.Where(n => !n.Name.Equals("General Capture Results")).ForEach(s =>
            {
                //add header 
                Parameters.Add(new AnalysisParameterViewModel(String.Empty, 0, s.Name, true));
                s.Parameters.ForEach(p =>
                {
                    var apvm = new AnalysisParameterViewModel(p.ParameterViewModel.ParameterDisplayValue, p.Index, p.ParameterViewModel.ParameterName, false);
                    // For names A, A, B, the labels show for A, stay hidden for the second A, and
                    // show for B.
                    if (lastParameterName.Equals(apvm.Name))
                    {
                        apvm.IsNameLabelVisible = false;
                    }
                    lastParameterName = apvm.Name;
                    Parameters.Add(apvm);
                });
            });
        }
    }
}
