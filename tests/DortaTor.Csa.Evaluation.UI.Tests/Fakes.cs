using System;
using System.Linq;
using DortaTor.Csa.Dialogs;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Evaluation.UI.Tests
{
    /// <summary>
    /// Adds its step to a total, as a scriptable transaction that the user runs from a view.
    /// </summary>
    [Transaction(IsScriptable = true)]
    public class CountTransaction : Transaction
    {
        public static int Total;

        [TransactionProperties(IsScriptable = true, ScriptOrder = 0, DefaultValue = "1")]
        public int Step { get; set; }

        protected override void DoInvoke() => Total += this.Step;
    }

    /// <summary>
    /// A transaction whose run fails.
    /// </summary>
    [Transaction(IsScriptable = true)]
    public class FailTransaction : Transaction
    {
        protected override void DoInvoke() => throw new InvalidOperationException("the chip did not answer");
    }

    /// <summary>
    /// Creates transactions by type, or by their component name as a macro line names them, as the program's
    /// container does for the ones its installers register; dialog services get a stand-in that answers nothing,
    /// the other services none.
    /// </summary>
    internal sealed class TypeFactory : IGenericFactory
    {
        public TService Create<TService>()
        {
            var constructor = typeof(TService).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return (TService)constructor.Invoke(constructor.GetParameters().Select(p => p.ParameterType.IsAssignableFrom(typeof(NoDialogs)) ? new NoDialogs() : null).ToArray());
        }

        public TService GetById<TService>(string id)
        {
            var type = typeof(TypeFactory).Assembly.GetTypes().FirstOrDefault(t => typeof(Transaction).IsAssignableFrom(t) && !t.IsAbstract && t.ComponentName() == id)
                ?? throw new InvalidOperationException("No transaction " + id);
            return (TService)Activator.CreateInstance(type);
        }

        public void Release<TService>(TService instance)
        {
        }
    }
}
