/*
 * Finds one child client of a parent client and publishes it as a wrapper. Resolve asks the
 * subclass for the parent's children, keeps only those of type TClient, takes the one at Index and
 * wraps it with the parent's platform properties and resource provider; a null parent, a missing
 * child or one of the caught exceptions yields no wrapper. Setting ClientWrapper raises
 * ClientChanged whenever the reference changes, so subscribers learn about both new clients and
 * lost ones.
 */
using System;
using System.Linq;
using DortaTor.EvalClient;
using DortaTor.Hermes;
using DortaTor.Peitho;

namespace DortaTor.Csa.DeviceApiSupport.Resolvers
{
    public abstract class ClientResolverBase<TParent, TClient> : IClientResolver<TParent>, IClientProvider<TClient>
        where TParent : class
        where TClient : class 
    {
        // Fields
        private IClientWrapper<TClient> clientWrapper;
        // Events
        public event EventHandler ClientChanged;
        // Properties
        public int Index { get; set; }
        public IClientWrapper<TClient> ClientWrapper
        {
            get
            {
                return this.clientWrapper;
            }

            private set
            {
                // Reference comparison: each successful Resolve builds a new wrapper and so raises
                // the event, while repeated failed resolves raise it only once.
                if (this.clientWrapper != value)
                {
                    this.clientWrapper = value;
                    this.OnClientChanged(new EventArgs());
                }
            }
        }
        // Methods
        public void Resolve(IClientWrapper<TParent> parentWrapper)
        {
            IClientWrapper<TClient> wrapper = null;
            if (parentWrapper != null)
            {
                try
                {
                    // Index counts only TClient children: with children [board A, other, board B]
                    // and Index 1 the result is board B; an Index past the end or below zero gives
                    // null.
                    TClient client = GetChildren(parentWrapper.Client).Where(c => c is TClient).ElementAtOrDefault(this.Index) as TClient;
                    if (client != null)
                    {
                        wrapper = new ClientWrapper<TClient>(client, parentWrapper.PlatformProperties, parentWrapper.ServerResourceProvider);
                    }
                }
                catch (ComponentCreationException)
                {                    
                }
                catch (HermesException)
                {                    
                }
                catch (InvalidOperationException)
                {                    
                }
                catch (ServerException)
                {                    
                }
            }
            this.ClientWrapper = wrapper;
        }
        protected abstract System.Collections.Generic.IEnumerable<object> GetChildren(TParent parent);
        /// <summary>
        /// Raises the ClientChanged event.
        /// </summary>
        /// <param name="e"><see cref="EventArgs" /> instance containing event data.</param>
        protected virtual void OnClientChanged(EventArgs e)
        {
            e.Raise(this, ref this.ClientChanged); 
        }
    }
}
