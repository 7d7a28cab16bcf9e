/*
 * Builds the scripted device list from the object store's root node. It takes the first EvalSystem
 * and walks its subsystems to their components (the boards). Each chip and then each board is
 * formatted as "Name (scripting path)". GetResult wraps the list in a MultiValueResultItem.
 */
namespace DortaTor.Csa.Hardware.UI.Transactions
{
    using System.Collections.Generic;
    using System.Linq;

    using DortaTor.Csa.Evaluation;
    using DortaTor.Csa.Evaluation.Remoting;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Remoting;
    using DortaTor.Csa.Transactions;

    /// <summary>
    /// Lists the devices of the eval system as "Name (path)", chips first and then boards, as
    /// ListAvailableContexts numbers them; SET CONTEXT takes a zero-based position in this list.
    /// </summary>
    [Transaction(IsScriptable = true,
                        ScriptedName = "GetDevices",
                        UpdatesDevice = false,
                        HelpText = "List the devices and their context paths; SET CONTEXT takes a device's position in the list")]
    public class GetDevicesTransaction : Transaction, ITransactionResult<IEnumerable<string>>, ISerializableResultTransaction
    {
        private readonly IObjectNode root;

        public GetDevicesTransaction(ObjectStore objectStore)
        {
            objectStore.AssertNotNull(nameof(objectStore));
            this.root = objectStore.RootNode;
        }

        public IEnumerable<string> Result { get; set; }

        public IResponseItem GetResult() => new MultiValueResultItem(this.Result);

        protected override void DoInvoke()
        {
            // With no EvalSystem under the root, Take(1) yields nothing and the list is empty.
            // Only the first system is read even if there are more. ToList is needed because
            // boards is enumerated twice below.
            var boards = this.root.Children.OfType<EvalSystem>().Take(1).SelectMany(system => system.Children).SelectMany(subsys => subsys.Components).ToList();
            // All chips come first, in board order, and then the boards. For example, B1 holding
            // C1 and C2 plus B2 holding C3 give C1, C2, C3, B1, B2, so position 0 is C1.
            this.Result = boards.SelectMany(board => board.Children).Concat<IObjectNode>(boards)
                .Select(device => $"{device.Name} ({device.GetScriptingPath()})").ToList();
        }
    }
}
