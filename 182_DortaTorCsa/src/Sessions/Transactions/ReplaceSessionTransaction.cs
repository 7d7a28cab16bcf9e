/*
 * Opens a session file in place of an open one by staging it first and promoting it only when
 * staging took hold. With no active session, it falls back to the plain open of the base
 * transaction.
 */
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Sessions.Transactions
{
    public class ReplaceSessionTransaction : OpenSessionTransaction
    {
        public ReplaceSessionTransaction(ISessionManager sessionManager) : base(sessionManager)
        {
        }

        protected override void DoInvoke()
        {

            if (this.SessionManager.HasActiveSession())
            {
                this.SessionManager.StageSession(this.FilePath);
                if (this.SessionManager.HasStaged)
                {
                    this.SessionManager.PromoteSession();
                }
            }
            else
            {
                base.DoInvoke();
            }

        }
    }
}
