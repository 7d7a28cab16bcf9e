using System;
using System.Collections.Concurrent;

#if DOTNET4
using System.Runtime.Remoting.Messaging;
#endif
#if DOTNET4X
using System.Runtime.Remoting.Messaging;
#endif


namespace DortaTor.Csa.Transactions
{
    public class PollingEventArgs:EventArgs
    {
        private IPollingTask task;
        private PollingStatus status;
        public PollingEventArgs(IPollingTask task, PollingStatus status)
        {
          this.task  = task;
          this.status  = status;
        }

        public IPollingTask Task { get { return task; } }
        public PollingStatus Status { get { return status; } }
    }
    
  }
