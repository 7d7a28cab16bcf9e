/*
 * Registers a concrete type in a Windsor container as a named component for the Transaction
 * service.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.App.Installers
{
    static class InstallerHelperMethods
    {
        internal static void RegisterTransaction(IWindsorContainer container, Type transactionType)
        {
            // The component name comes from transactionType via ComponentName, so this
            // implementation can be resolved by name.
            container.Register(Component.For<Transaction>().ImplementedBy(transactionType).Named(transactionType.ComponentName()));
        }
    }
}
