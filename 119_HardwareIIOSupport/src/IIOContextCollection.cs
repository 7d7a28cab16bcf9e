namespace Hardware.IIOSupport
{
    using System.Collections.Generic;
    using System.Linq;
    using DortaTor.Csa;
    using Hardware.IIOSupport.InfoClasses;

    /// <summary>
    /// The IIO contexts that are open in this process, by URI: IIOContextScanner adds each context
    /// it creates, a context removes itself when disposed, and handlers look one up by URI.
    /// </summary>
    public static class IIOContextCollection
    {
        private static readonly List<IIOContext> Contexts = new List<IIOContext>();

        public static bool TryAcquireContext(string uri, out IIOContext context)
        {
            lock (Contexts)
            {
                context = Contexts.LastOrDefault(c => c.Uri.EqualsOrdinal(uri) && !c.IsDisposing);
                return context != null;
            }
        }

        internal static void AddContextToCollection(IIOContext context)
        {
            lock (Contexts)
            {
                Contexts.Add(context);
            }
        }

        internal static void RemoveContextFromCollection(IIOContext context)
        {
            lock (Contexts)
            {
                Contexts.Remove(context);
            }
        }
    }
}
