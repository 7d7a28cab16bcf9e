namespace Hardware.IIOSupport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Hardware.IIOSupport.InfoClasses;

    /// <summary>
    /// Finds IIO context URIs (USB, network by DNS-SD, the local kernel) and opens contexts through
    /// libiio. A URI is "usb:bus.address.interface", "ip:host", "serial:port,baud", "local:" or
    /// "xml:file".
    /// </summary>
    public static class IIOContextScanner
    {
        /// <summary>
        /// Opens the context of the URI and adds it to IIOContextCollection; throws
        /// IIOContextException when libiio cannot open it.
        /// </summary>
        public static IIOContext CreateContext(string uri)
        {
            iio.Context ctx;
            try
            {
                ctx = new iio.Context(uri);
            }
            catch (Exception e)
            {
                throw new IIOContextException(uri, e.Message);
            }

            var context = new IIOContext(ref ctx, uri);
            IIOContextCollection.AddContextToCollection(context);
            return context;
        }

        public static IEnumerable<string> SearchForContexts(bool usb, bool dns, bool local)
        {
            var uris = new List<string>();
            if (usb || dns)
            {
                var scan = new iio.ScanContext();
                if (usb)
                {
                    uris.AddRange(scan.usb_backend_contexts.Keys);
                }

                if (dns)
                {
                    uris.AddRange(scan.dns_sd_backend_contexts.Keys);
                }
            }

            if (local && System.IO.Directory.Exists("/sys/bus/iio/devices") && System.IO.Directory.EnumerateFileSystemEntries("/sys/bus/iio/devices").Any())
            {
                uris.Add("local:");
            }

            return uris;
        }
    }
}
