/*
 * A scriptable transaction that moves the UI to a Vector Generator. When FindVectorGenerator finds
 * one, it runs a NavigateToPathTransaction with the generator as context. Otherwise it opens the
 * Vector Generator tool view docked at the bottom and selects its tab.
 */
using System;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI.Management;
using DortaTor.Csa.UI.Transactions;

namespace DortaTor.Vector.Common.Transactions
{
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "NavigateToVectorGenerator", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false,
                 HelpText = "Navigates to a Vector Generator.")]
    public class NavigateToVectorGeneratorTransaction : VectorGeneratorTransactionBase
    {
        protected override void DoInvoke()
        {
            var generator = FindVectorGenerator();
            if (generator == null)
            {
                var showTabTransaction = TransactionManager.TransactionBroker.Create<ShowToolTabTransaction>();
                // The position is passed as the enum member's name, here the string "Bottom".
                showTabTransaction.Position = Enum.GetName(typeof(TabDockPosition), TabDockPosition.Bottom);
                showTabTransaction.ViewId = "Support.DortaTor.Vector.Common.VectorGeneratorToolView";

                // The tab is shown before it is selected, and both transactions use the same
                // ViewId.
                TransactionManager.ExecuteTransaction(showTabTransaction);
                var selectTabTransaction = TransactionManager.TransactionBroker.Create<SelectTabTransaction>();
                selectTabTransaction.ViewId = "Support.DortaTor.Vector.Common.VectorGeneratorToolView";
                TransactionManager.ExecuteTransaction(selectTabTransaction);
                return;
            }


            var navTransaction = TransactionManager.TransactionBroker.Create<NavigateToPathTransaction>();
            navTransaction.Context = generator;
            TransactionManager.ExecuteTransaction(navTransaction);
        }
    }
}
