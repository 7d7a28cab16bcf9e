/*
 * Navigation tree node describing a page of wizards. It copies grid sizing and the per-wizard
 * placements from a WizardNodeInfo into read-only properties and sets its view name and weight. It
 * derives its component info from its parent on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTor.Csa.Evaluation.Chips.CustomNodes.Models;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Chips.CustomNodes
{
	public class WizardNode : ObjectNode<IObjectNode, IObjectNode>, ICustomNode, IComponentInfoProvider, IDisposable
	{
		/// <summary>
		/// Defaults to the view name "Wizards" and weight -1.
		/// </summary>
		public WizardNode(WizardNodeInfo wizardNodeInfo) : this(wizardNodeInfo, "Wizards", -1)
		{
		}

		public WizardNode(WizardNodeInfo wizardNodeInfo, string nodeName, int nodeWeight)
		{
			nodeName.AssertNotNullOrEmpty(nameof(nodeName), "Wizard nodes must be supplied a unique name!");
			this.ModifiableNavigationControl.GenericViewName = nodeName;
			this.ModifiableNavigationControl.ViewWeight = nodeWeight;
			UseManualSizing = wizardNodeInfo.UseManualSizing;
			NumberOfRows = wizardNodeInfo.NumberOfRows;
			NumberOfColumns = wizardNodeInfo.NumberOfColumns;

			ShowDefaultNavigationButton = wizardNodeInfo.ShowDefaultNavigationButton;
			// If Item or Items is null, WizardList stays null, which is why Dispose clears it with
			// a null check.
			WizardList = wizardNodeInfo.Item?.Items?.Select(wiz =>
																new WizardNodeElement(wiz.WizardId,
																					  wiz.Row,
																					  wiz.Column,
																					  wiz.RowSpan,
																					  wiz.ColumnSpan,
																					  wiz.IsDeferred,
																					  wiz.ShowWizardExpander,
																					  wiz.Width)).ToList();
			NavigationControl.TreeGroupId = wizardNodeInfo.TreeGroupId;
			// The node name is taken from the navigation view name just set, keeping the two
			// equal; SetCustomNodeName keeps them equal later.
			this.SetName(this.ModifiableNavigationControl.GenericViewName);
		}

		public string NumberOfRows { get; }

		public string NumberOfColumns { get; }

		public List<WizardNodeElement> WizardList { get; }

		public bool UseManualSizing { get; }

		/// <summary>
		/// Rebuilt on each read; for a parent whose component id is "X", the id is "X.WizardNode".
		/// Throws when Parent is null or is not an IComponentInfoProvider.
		/// </summary>
		public IComponentInfo Info
		{
			get
			{
				if (Parent is IComponentInfoProvider parent)
				{
					return new CustomObjectInfo(parent.Info.ComponentId + ".WizardNode",
												parent.Info.Name + " Wizard Config View",
												$"Wizard Node for the {parent.Info.Name} chip");
				}

				throw new InvalidOperationException("Cannot provide component info!");
			}
		}

		public void SetCustomNodeName(string name)
		{
			this.ModifiableNavigationControl.GenericViewName = name;
			this.SetName(name);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				WizardList?.Clear();
			}
		}
	}
}
