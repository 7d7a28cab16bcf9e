/*
 * Turns wizard node descriptions into children of a device. Each WizardNodeInfo becomes a
 * WizardNode named after its NodeId, and the nodes are passed to the caller's addChild callback in
 * array order.
 */
using System;
using DortaTor.Csa.Evaluation.Chips.CustomNodes;
using DortaTor.Csa.Evaluation.CustomNodes;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Objects;

namespace DortaTor.Csa.Evaluation.Chips.Extensions
{
    using DortaTor.Csa.Evaluation.Control;

    public static class CustomNodeExtensions
    {
        public static void AddWizardNodes(this IDevice device, Action<IObjectNode> addChild, params WizardNodeInfo[] wizardNodes)
        {
            ValidationExtensions.AssertNotNull(device, "device");
            ValidationExtensions.AssertNotNull(addChild, "addChild");
            ValidationExtensions.AssertNotNull(wizardNodes, "wizardNodes");

            foreach (var wizard in wizardNodes)
            {
                var wizardNode = new WizardNode(wizard);
                // The name is set before addChild is invoked, so the receiver gets the node with
                // its NodeId already applied.
                wizardNode.SetCustomNodeName(wizard.NodeId);
                addChild.Invoke(wizardNode);
            }
        }
    }
}
