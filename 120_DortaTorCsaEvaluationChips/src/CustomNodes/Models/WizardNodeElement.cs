/*
 * Immutable placement record for one wizard in a wizard node's grid: row, column and spans kept as
 * strings, plus deferral, expander visibility and width, all fixed at construction.
 */
namespace DortaTor.Csa.Evaluation.Chips.CustomNodes.Models
{
	public class WizardNodeElement
	{
		/// <summary>
		/// Parameter order is row, column, rowSpan, columnSpan, and callers must pass values in
		/// that order.
		/// </summary>
		public WizardNodeElement(string wizardId, string row, string column, string rowSpan, string columnSpan, bool isDeferred, bool showWizardExpander, double width)
		{
			WizardId = wizardId;
			Row = row;
			RowSpan = rowSpan;
			Column = column;
			ColumnSpan = columnSpan;
			IsDeferred = isDeferred;
			ShowWizardExpander = showWizardExpander;
			Width = width;
		}

		public string ColumnSpan { get; }

		public string RowSpan { get; }

		public string Column { get; }

		public string Row { get; }

		public string WizardId { get; }

		public bool IsDeferred { get; }
		public bool ShowWizardExpander { get; }
		public double Width { get; }
	}
}
