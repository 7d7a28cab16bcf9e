// Stand-in for the libiio C# binding (libiio-sharp, namespace iio): iio.Context and iio.ScanContext,
// the members that 052 (IIOWCFServerHelper) and 119 (Hardware.IIOSupport) call, handed on to libiio.
namespace iio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>An IIO context created from a URI such as "usb:1.2.3", "ip:host" or "xml:file".</summary>
    public class Context : IDisposable
    {
        private IntPtr ctx;

        public Context(string uri)
        {
            ctx = Native.iio_create_context_from_uri(uri);
            if (ctx == IntPtr.Zero)
            {
                Native.Check(-Marshal.GetLastWin32Error(), "Unable to create IIO context " + uri);
            }

            xml = Native.Str(Native.iio_context_get_xml(ctx));
            name = Native.Str(Native.iio_context_get_name(ctx));
            description = Native.Str(Native.iio_context_get_description(ctx));
            attrs = new Dictionary<string, string>();
            for (uint i = 0; i < Native.iio_context_get_attrs_count(ctx); i++)
            {
                Native.Check(Native.iio_context_get_attr(ctx, i, out IntPtr attrName, out IntPtr value), "Unable to read context attribute");
                attrs[Native.Str(attrName)] = Native.Str(value);
            }

            devices = Enumerable.Range(0, (int)Native.iio_context_get_devices_count(ctx))
                .Select(i => new Device(Native.iio_context_get_device(ctx, (uint)i))).ToList();
        }

        public string xml { get; }

        public string name { get; }

        public string description { get; }

        public Dictionary<string, string> attrs { get; }

        public List<Device> devices { get; }

        /// <summary>Timeout in milliseconds of later operations on this context.</summary>
        public uint timeout
        {
            set { Native.Check(Native.iio_context_set_timeout(ctx, value), "Unable to set timeout"); }
        }

        /// <summary>The device with the given name or ID, or null.</summary>
        public Device get_device(string name)
        {
            return devices.Find(d => d.name == name) ?? devices.Find(d => d.id == name);
        }

        public void Dispose()
        {
            if (ctx != IntPtr.Zero)
            {
                Native.iio_context_destroy(ctx);
                ctx = IntPtr.Zero;
            }
        }
    }

    /// <summary>Scans once, on construction, for contexts; each list maps a context URI to its description.</summary>
    public class ScanContext
    {
        public Dictionary<string, string> dns_sd_backend_contexts { get; } = Scan("ip");

        public Dictionary<string, string> usb_backend_contexts { get; } = Scan("usb");

        private static Dictionary<string, string> Scan(string backend)
        {
            var found = new Dictionary<string, string>();
            IntPtr scan = Native.iio_create_scan_context(backend, 0);
            if (scan == IntPtr.Zero)
            {
                return found; // backend not built into this libiio
            }

            try
            {
                long count = Native.Check((long)Native.iio_scan_context_get_info_list(scan, out IntPtr list), "Unable to scan " + backend + " contexts");
                for (int i = 0; i < count; i++)
                {
                    IntPtr info = Marshal.ReadIntPtr(list, i * IntPtr.Size);
                    found[Native.Str(Native.iio_context_info_get_uri(info))] = Native.Str(Native.iio_context_info_get_description(info));
                }

                Native.iio_context_info_list_free(list);
            }
            finally
            {
                Native.iio_scan_context_destroy(scan);
            }

            return found;
        }
    }
}
