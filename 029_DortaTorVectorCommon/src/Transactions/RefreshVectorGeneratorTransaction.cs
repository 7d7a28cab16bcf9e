/*
 * A scriptable transaction that finds a Vector Generator from its context and name filter and
 * calls its Refresh. If none is found, it throws InvalidOperationException naming the context path
 * and the filter.
 */
using System;
using DortaTor.Csa.Objects;
using DortaTor.Csa.Transactions;

namespace DortaTor.Vector.Common.Transactions
{
    [Serializable]
    [Transaction(IsScriptable = true, ScriptedName = "RefreshVectorGenerator", UpdatesHardware = false, UpdatesDevice = false, UpdatesSoftware = false,
                 HelpText = "Refresh the Vector Generator and update its Data Store.")]
    public class RefreshVectorGeneratorTransaction : VectorGeneratorTransactionBase
    {
        protected override void DoInvoke()
        {
            var generator = FindVectorGenerator();
            if( generator == null )
                throw new InvalidOperationException("Could not find a Vector Generator from path=" + Context?.GetPath() + " and name filter=" + NameFilter);

            generator.Refresh();
        }
    }
}
