/*
 * Deletes an evaluation subsystem, picked either by the SubsystemName parameter among the children
 * of the first EvalSystem under the store root, or by the context node set through IContextAware.
 * The name, when set, takes precedence and overwrites the context. Deletion runs in a fixed order:
 * close any tabs showing the subsystem, release every attached controller held by its components,
 * then remove it from its parent system and clear it.
 */
namespace DortaTor.Csa.Evaluation.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa.Factories;
    using DortaTor.Csa.Hardware.Enumerations;
    using DortaTor.Csa.Hardware.Interfaces;
    using DortaTor.Csa.Hardware.UI.Transactions;
    using DortaTor.Csa.Interfaces;
    using DortaTor.Csa.Objects;
    using DortaTor.Csa.Transactions;
    using DortaTor.Csa.UI.Transactions;

    /// <summary>
    /// Define a <see cref="DeleteSubsystemTransaction"/> transaction to remove the context if it is a subsystem.
    /// </summary>
    [Transaction(IsScriptable = true, ScriptedName = "DeleteSubsystem", UpdatesDevice = false, HelpText = "Delete subsystem if current context is a subsystem or based on the SubsystemName parameter")]
    public class DeleteSubsystemTransaction : Transaction, IContextAware
    {
        /// <summary>
        /// Root node captured once at construction; name lookups in DoInvoke search its children.
        /// </summary>
        private readonly IObjectNode root;
        private EvalSubsystem context;
        private string subsytemName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteSubsystemTransaction"/> class.
        /// </summary>
        /// <param name="store">The object store holding the system root object.</param>
        public DeleteSubsystemTransaction(ObjectStore store)
        {
            store.AssertNotNull("ObjectStore");

            this.root = store.RootNode;
        }

        /// <summary>
        /// Gets or sets context setter to accept IObjectNode and cast to eval subsystem
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                return this.context;
            }
            set
            {
                // The as-cast turns any node that is not an EvalSubsystem into null, so DoInvoke
                // later throws InvalidOperationException instead of failing on a cast.
                this.context = value as EvalSubsystem;
            }
        }

        /// <summary>
        /// Gets or sets name of subsystem to delete
        /// </summary>
        [TransactionProperties(IsScriptable = true, ScriptOrder = 1, HelpText = "Subsystem to delete", DefaultValue = "")]
        public string SubsystemName
        {
            get
            {
                return this.subsytemName;
            }
            set
            {
                this.subsytemName = value;
            }
        }

        /// <summary>
        /// Do the invoke operation
        /// </summary>
        protected override void DoInvoke()
        {
            // A null name means the context set earlier is used; an empty string still triggers a
            // lookup.
            if (subsytemName != null)
            {
                EvalSystem system = this.root.Children.OfType<EvalSystem>().FirstOrDefault();
                // The name is copied into a local for the lambda below.
                string sname = this.subsytemName;
                // The first child whose Name matches is chosen, so with duplicate names only the
                // earliest one is deleted.
                this.context = system.Children.Where(ss => ss.Name == sname).FirstOrDefault();

                if (context == null)
                {
                    throw new Exception($"Could not locate subsystem named {subsytemName}.");
                }
            }

            if (context is EvalSubsystem)
            {
                try
                {
                    // A factory exception from Create means no view exists, so the catch below
                    // skips tab closing and deletion continues.
                    CloseContextTabsTransaction tab = TransactionManager.TransactionBroker.Create<CloseContextTabsTransaction>();
                    if (tab != null)
                    {
                        tab.Context = this.context;
                        TransactionManager.ExecuteTransaction(tab);
                    }
                }
                catch (DortaTor.Csa.Exceptions.Exception<FactoryExceptionArgs>)
                {
                    // Do nothing if there is no view.
                }

                // One release transaction is reused, with only its acquirer swapped before each
                // execution.
                ReleaseControllerTransaction releaseTrx = TransactionManager.TransactionBroker.Create<ReleaseControllerTransaction>();
                // ToList fixes the set of acquirers before any release runs; only acquirers whose
                // controller is currently Attached are included.
                IEnumerable<IControllerAcquirer> acquirers = this.context.Children.OfType<IControllerComponent>().Select(c => c.Acquirer).Where(a => a != null && a.Controller.AttachmentState == ControllerAttachmentState.Attached).ToList();
                foreach (IControllerAcquirer controllerAcquirer in acquirers)
                {
                    releaseTrx.ControllerAcquirer = controllerAcquirer;
                    TransactionManager.ExecuteTransaction(releaseTrx);
                }

                ((EvalSystem)this.context.Parent).RemoveSubsystem(this.context);
                // The subsystem is cleared only after it is detached from its parent.
                this.context.Clear();
                // Dropping the reference means a repeated invoke without a name hits the exception
                // below.
                this.context = null;
            }
            else
            {
                throw new InvalidOperationException("Context is not set/valid, must be an Eval Subsystem!");
            }
        }
    }
}
