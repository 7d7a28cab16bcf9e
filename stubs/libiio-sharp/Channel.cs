// Stand-in for the libiio C# binding (libiio-sharp, namespace iio): iio.Channel and iio.Attr,
// the members that 052 (IIOWCFServerHelper) and 119 (Hardware.IIOSupport) call, handed on to libiio.
namespace iio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    public class Channel
    {
        /// <summary>Sample layout of a channel, as libiio's struct iio_data_format.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DataFormat
        {
            public uint length;
            public uint bits;
            public uint shift;
            [MarshalAs(UnmanagedType.U1)] public bool is_signed;
            [MarshalAs(UnmanagedType.U1)] public bool is_fully_defined;
            [MarshalAs(UnmanagedType.U1)] public bool is_be;
            [MarshalAs(UnmanagedType.U1)] public bool with_scale;
            public double scale;
            public uint repeat;
        }

        private readonly IntPtr chn;

        internal Channel(Device device, IntPtr chn)
        {
            this.chn = chn;
            id = Native.Str(Native.iio_channel_get_id(chn));
            name = Native.Str(Native.iio_channel_get_name(chn)) ?? string.Empty;
            output = Native.iio_channel_is_output(chn);
            scan_element = Native.iio_channel_is_scan_element(chn);
            index = Native.iio_channel_get_index(chn);
            format = Marshal.PtrToStructure<DataFormat>(Native.iio_channel_get_data_format(chn));
            attrs = Enumerable.Range(0, (int)Native.iio_channel_get_attrs_count(chn))
                .Select(i => Native.Str(Native.iio_channel_get_attr(chn, (uint)i)))
                .Select(a => new Attr(Attr.Kind.Channel, chn, a, Native.Str(Native.iio_channel_attr_get_filename(chn, a)))).ToList();
        }

        public string id { get; }

        public string name { get; }

        public bool output { get; }

        public bool scan_element { get; }

        public long index { get; }

        public DataFormat format { get; }

        public List<Attr> attrs { get; }

        public void enable() => Native.iio_channel_enable(chn);

        public void disable() => Native.iio_channel_disable(chn);

        public bool is_enabled() => Native.iio_channel_is_enabled(chn);

        /// <summary>The samples of this channel in the buffer, converted unless raw is set.</summary>
        public byte[] read(IOBuffer buffer, bool raw = false)
        {
            var data = new byte[buffer.samples_count * format.length / 8 * Math.Max(format.repeat, 1)];
            var read = raw
                ? Native.iio_channel_read_raw(chn, buffer.buf, data, (UIntPtr)data.Length)
                : Native.iio_channel_read(chn, buffer.buf, data, (UIntPtr)data.Length);
            Array.Resize(ref data, (int)read);
            return data;
        }
    }

    /// <summary>A device, debug or channel attribute.</summary>
    public class Attr
    {
        internal enum Kind { Device, Debug, Channel }

        private readonly Kind kind;
        private readonly IntPtr owner;

        internal Attr(Kind kind, IntPtr owner, string name, string filename = null)
        {
            this.kind = kind;
            this.owner = owner;
            this.name = name;
            this.filename = filename ?? name;
        }

        public string name { get; }

        public string filename { get; }

        public string read()
        {
            var text = new StringBuilder(1024);
            Check((long)(kind == Kind.Channel ? Native.iio_channel_attr_read(owner, name, text, (UIntPtr)text.Capacity)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_read(owner, name, text, (UIntPtr)text.Capacity)
                : Native.iio_device_attr_read(owner, name, text, (UIntPtr)text.Capacity)));
            return text.ToString();
        }

        public bool read_bool()
        {
            bool value;
            Check(kind == Kind.Channel ? Native.iio_channel_attr_read_bool(owner, name, out value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_read_bool(owner, name, out value)
                : Native.iio_device_attr_read_bool(owner, name, out value));
            return value;
        }

        public long read_long()
        {
            long value;
            Check(kind == Kind.Channel ? Native.iio_channel_attr_read_longlong(owner, name, out value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_read_longlong(owner, name, out value)
                : Native.iio_device_attr_read_longlong(owner, name, out value));
            return value;
        }

        public double read_double()
        {
            double value;
            Check(kind == Kind.Channel ? Native.iio_channel_attr_read_double(owner, name, out value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_read_double(owner, name, out value)
                : Native.iio_device_attr_read_double(owner, name, out value));
            return value;
        }

        public void write(string value)
        {
            Check((long)(kind == Kind.Channel ? Native.iio_channel_attr_write(owner, name, value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_write(owner, name, value)
                : Native.iio_device_attr_write(owner, name, value)));
        }

        public void write(bool value)
        {
            Check(kind == Kind.Channel ? Native.iio_channel_attr_write_bool(owner, name, value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_write_bool(owner, name, value)
                : Native.iio_device_attr_write_bool(owner, name, value));
        }

        public void write(long value)
        {
            Check(kind == Kind.Channel ? Native.iio_channel_attr_write_longlong(owner, name, value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_write_longlong(owner, name, value)
                : Native.iio_device_attr_write_longlong(owner, name, value));
        }

        public void write(double value)
        {
            Check(kind == Kind.Channel ? Native.iio_channel_attr_write_double(owner, name, value)
                : kind == Kind.Debug ? Native.iio_device_debug_attr_write_double(owner, name, value)
                : Native.iio_device_attr_write_double(owner, name, value));
        }

        private void Check(long ret) => Native.Check(ret, "Unable to access attribute " + name);
    }
}
