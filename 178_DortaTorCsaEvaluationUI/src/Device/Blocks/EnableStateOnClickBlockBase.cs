using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.UI;
using DortaTor.Csa.UI.Interfaces;
using DortaTor.Csa.UI.Transactions;
using DortaTor.Csa.Transactions;
namespace DortaTor.Csa.Evaluation.UI.Device.Blocks
{
	/// <summary>
	/// A block that enables or disables itself when clicked on
	/// </summary>
	public abstract class EnableStateOnClickBlockBase : Evaluation.Devices.Block, IRuntimeClickable
	{
		#region IRuntimeClickable Members

		/// <summary>
		/// Will be called when the item is clicked on.  Generally, blocks will expect this method to toggle their enable property, and LayoutPathElements will expect this method to highlight the full path
		/// </summary>
		/// <param name="isDoubleClick">Indicates whether the click was a double click, or just a single click.</param>
		public void RuntimeClicked(bool isDoubleClick)
		{
			// The default toggle runs only when the block provides a drilldown that actually has a
			// target; otherwise the block's enabled state is toggled.
			var performDefaultClickAction = true;

			this.RunIfType((IDrilldownProvider dd) =>
			{
				if (dd.HasDrilldown)
				{
					performDefaultClickAction = false;
					// A block with a drilldown never toggles its enabled state on click, even when
					// the drilldown handler below returns early.
					HandleDrilldownClick(dd, isDoubleClick);
				}

			});
			if (performDefaultClickAction)
			{
				HandleDefaultClick();
			}
		}

		#endregion

		/// <summary>
		/// Handles the default click action that should occur when this block is clicked on.
		/// </summary>
		protected virtual void HandleDefaultClick()
		{
			this.IsEnabled = !this.IsEnabled;
			this.CalculateOutputs();
		}

		private void HandleDrilldownClick(IDrilldownProvider drilldownBlock, bool isDoubleClick)
		{
			// Navigation is allowed only while runtime editing is permitted and the block is
			// enabled.
			if (!AllowRuntimeEditing || !IsEnabled)
			{
				return;
			}

			if (string.IsNullOrEmpty(drilldownBlock.Drilldown.SubDeviceName))
			{
				return;
			}

			// Only a double click navigates to the sub-device; a single click on a drilldown block
			// does nothing.
			switch (isDoubleClick)
			{
				case true:
					var navTransaction = TransactionManager.TransactionBroker.Create<NavigateToRelativePathTransaction>();
					navTransaction.RelativePath = drilldownBlock.Drilldown.SubDeviceName;
					navTransaction.Command.Execute(null);
					break;
				default:
					break;
			}
		}
	}
}
