// Stand-in for the libiio C# binding (libiio-sharp, namespace iio): iio.Device and iio.IOBuffer,
// the members that 052 (IIOWCFServerHelper) and 119 (Hardware.IIOSupport) call, handed on to libiio.
namespace iio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    public class Device
    {
        internal readonly IntPtr dev;

        internal Device(IntPtr dev)
        {
            this.dev = dev;
            id = Native.Str(Native.iio_device_get_id(dev));
            name = Native.Str(Native.iio_device_get_name(dev)) ?? string.Empty;
            label = Native.Str(Native.iio_device_get_label(dev)) ?? string.Empty;
            channels = Enumerable.Range(0, (int)Native.iio_device_get_channels_count(dev))
                .Select(i => new Channel(this, Native.iio_device_get_channel(dev, (uint)i))).ToList();
            attrs = Enumerable.Range(0, (int)Native.iio_device_get_attrs_count(dev))
                .Select(i => new Attr(Attr.Kind.Device, dev, Native.Str(Native.iio_device_get_attr(dev, (uint)i)))).ToList();
            debug_attrs = Enumerable.Range(0, (int)Native.iio_device_get_debug_attrs_count(dev))
                .Select(i => new Attr(Attr.Kind.Debug, dev, Native.Str(Native.iio_device_get_debug_attr(dev, (uint)i)))).ToList();
        }

        public string id { get; }

        public string name { get; }

        public string label { get; }

        public List<Channel> channels { get; }

        public List<Attr> attrs { get; }

        public List<Attr> debug_attrs { get; }

        /// <summary>The channel with the given name or ID, or null.</summary>
        public Channel get_channel(string name)
        {
            return channels.Find(c => c.name == name) ?? channels.Find(c => c.id == name);
        }

        public uint reg_read(uint addr)
        {
            Native.Check(Native.iio_device_reg_read(dev, addr, out uint value), "Unable to read register");
            return value;
        }

        public void reg_write(uint addr, uint value)
        {
            Native.Check(Native.iio_device_reg_write(dev, addr, value), "Unable to write register");
        }
    }

    /// <summary>A sample buffer of a device; holds the samples of its enabled channels.</summary>
    public class IOBuffer : IDisposable
    {
        internal IntPtr buf;

        public IOBuffer(Device device, uint samples_count, bool circular = false)
        {
            this.samples_count = samples_count;
            buf = Native.iio_device_create_buffer(device.dev, (UIntPtr)samples_count, circular);
            if (buf == IntPtr.Zero)
            {
                Native.Check(-Marshal.GetLastWin32Error(), "Unable to create buffer");
            }
        }

        public uint samples_count { get; }

        /// <summary>Fetches a new set of samples from the hardware; returns the number of bytes read.</summary>
        public int refill()
        {
            return (int)Native.Check((long)Native.iio_buffer_refill(buf), "Unable to refill buffer");
        }

        /// <summary>Sends the samples to the hardware; returns the number of bytes written.</summary>
        public int push()
        {
            return (int)Native.Check((long)Native.iio_buffer_push(buf), "Unable to push buffer");
        }

        /// <summary>Copies interleaved sample data into the buffer, at most its size.</summary>
        public void fill(byte[] array)
        {
            IntPtr start = Native.iio_buffer_start(buf);
            long size = (long)Native.iio_buffer_end(buf) - (long)start;
            Marshal.Copy(array, 0, start, (int)Math.Min(size, array.Length));
        }

        public void Dispose()
        {
            if (buf != IntPtr.Zero)
            {
                Native.iio_buffer_destroy(buf);
                buf = IntPtr.Zero;
            }
        }
    }
}
