/*
 * Owns the graph source for the system held by the given manager, initialising it with the broker.
 * Dispose disposes it once; repeated calls do nothing.
 */
using System;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.UI.ViewModels
{
   public class EvalSystemViewModel : IDisposable
   {
      private readonly EvalSystemGraphSource graphSource;
      private bool disposed;

      public EvalSystemViewModel(IEvalSystemManager systemManager, ITransactionBroker broker)
      {
         graphSource = new EvalSystemGraphSource();
         graphSource.Initialize(systemManager.System, broker);
      }

      public EvalSystemGraphSource GraphSource
      {
         get
         {
            return graphSource;
         }
      }

#region IDisposable Members

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing)
      {
         if (!disposed)
         {
            if (disposing)
            {
               graphSource.Dispose();
            }

            disposed = true;
         }
      }

#endregion
   }
}
