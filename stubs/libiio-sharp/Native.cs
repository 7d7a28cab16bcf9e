// Stand-in for the libiio C# binding (libiio-sharp, namespace iio): the C API entry points of libiio
// (libiio.dll; on Debian libiio0, mapped by libiio-sharp.dll.config) that the classes of this stand-in call.
namespace iio
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal static class Native
    {
        private const string Lib = "libiio.dll";

        [DllImport(Lib)] internal static extern void iio_strerror(int err, StringBuilder dst, UIntPtr len);

        [DllImport(Lib)] internal static extern IntPtr iio_create_scan_context(string backend, uint flags);
        [DllImport(Lib)] internal static extern void iio_scan_context_destroy(IntPtr ctx);
        [DllImport(Lib)] internal static extern IntPtr iio_scan_context_get_info_list(IntPtr ctx, out IntPtr info);
        [DllImport(Lib)] internal static extern void iio_context_info_list_free(IntPtr info);
        [DllImport(Lib)] internal static extern IntPtr iio_context_info_get_description(IntPtr info);
        [DllImport(Lib)] internal static extern IntPtr iio_context_info_get_uri(IntPtr info);

        [DllImport(Lib, SetLastError = true)] internal static extern IntPtr iio_create_context_from_uri(string uri);
        [DllImport(Lib)] internal static extern void iio_context_destroy(IntPtr ctx);
        [DllImport(Lib)] internal static extern IntPtr iio_context_get_xml(IntPtr ctx);
        [DllImport(Lib)] internal static extern IntPtr iio_context_get_name(IntPtr ctx);
        [DllImport(Lib)] internal static extern IntPtr iio_context_get_description(IntPtr ctx);
        [DllImport(Lib)] internal static extern uint iio_context_get_attrs_count(IntPtr ctx);
        [DllImport(Lib)] internal static extern int iio_context_get_attr(IntPtr ctx, uint index, out IntPtr name, out IntPtr value);
        [DllImport(Lib)] internal static extern uint iio_context_get_devices_count(IntPtr ctx);
        [DllImport(Lib)] internal static extern IntPtr iio_context_get_device(IntPtr ctx, uint index);
        [DllImport(Lib)] internal static extern int iio_context_set_timeout(IntPtr ctx, uint timeoutMs);

        [DllImport(Lib)] internal static extern IntPtr iio_device_get_id(IntPtr dev);
        [DllImport(Lib)] internal static extern IntPtr iio_device_get_name(IntPtr dev);
        [DllImport(Lib)] internal static extern IntPtr iio_device_get_label(IntPtr dev);
        [DllImport(Lib)] internal static extern uint iio_device_get_channels_count(IntPtr dev);
        [DllImport(Lib)] internal static extern IntPtr iio_device_get_channel(IntPtr dev, uint index);
        [DllImport(Lib)] internal static extern uint iio_device_get_attrs_count(IntPtr dev);
        [DllImport(Lib)] internal static extern IntPtr iio_device_get_attr(IntPtr dev, uint index);
        [DllImport(Lib)] internal static extern uint iio_device_get_debug_attrs_count(IntPtr dev);
        [DllImport(Lib)] internal static extern IntPtr iio_device_get_debug_attr(IntPtr dev, uint index);
        [DllImport(Lib)] internal static extern int iio_device_reg_read(IntPtr dev, uint address, out uint value);
        [DllImport(Lib)] internal static extern int iio_device_reg_write(IntPtr dev, uint address, uint value);

        [DllImport(Lib)] internal static extern IntPtr iio_device_attr_read(IntPtr dev, string attr, StringBuilder dst, UIntPtr len);
        [DllImport(Lib)] internal static extern int iio_device_attr_read_bool(IntPtr dev, string attr, [MarshalAs(UnmanagedType.U1)] out bool val);
        [DllImport(Lib)] internal static extern int iio_device_attr_read_longlong(IntPtr dev, string attr, out long val);
        [DllImport(Lib)] internal static extern int iio_device_attr_read_double(IntPtr dev, string attr, out double val);
        [DllImport(Lib)] internal static extern IntPtr iio_device_attr_write(IntPtr dev, string attr, string src);
        [DllImport(Lib)] internal static extern int iio_device_attr_write_bool(IntPtr dev, string attr, [MarshalAs(UnmanagedType.U1)] bool val);
        [DllImport(Lib)] internal static extern int iio_device_attr_write_longlong(IntPtr dev, string attr, long val);
        [DllImport(Lib)] internal static extern int iio_device_attr_write_double(IntPtr dev, string attr, double val);

        [DllImport(Lib)] internal static extern IntPtr iio_device_debug_attr_read(IntPtr dev, string attr, StringBuilder dst, UIntPtr len);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_read_bool(IntPtr dev, string attr, [MarshalAs(UnmanagedType.U1)] out bool val);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_read_longlong(IntPtr dev, string attr, out long val);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_read_double(IntPtr dev, string attr, out double val);
        [DllImport(Lib)] internal static extern IntPtr iio_device_debug_attr_write(IntPtr dev, string attr, string src);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_write_bool(IntPtr dev, string attr, [MarshalAs(UnmanagedType.U1)] bool val);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_write_longlong(IntPtr dev, string attr, long val);
        [DllImport(Lib)] internal static extern int iio_device_debug_attr_write_double(IntPtr dev, string attr, double val);

        [DllImport(Lib)] internal static extern IntPtr iio_channel_get_id(IntPtr chn);
        [DllImport(Lib)] internal static extern IntPtr iio_channel_get_name(IntPtr chn);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool iio_channel_is_output(IntPtr chn);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool iio_channel_is_scan_element(IntPtr chn);
        // C long: 32 bits on Windows, 64 on Linux; the low 32 bits hold the index either way.
        [DllImport(Lib)] internal static extern int iio_channel_get_index(IntPtr chn);
        [DllImport(Lib)] internal static extern IntPtr iio_channel_get_data_format(IntPtr chn);
        [DllImport(Lib)] internal static extern uint iio_channel_get_attrs_count(IntPtr chn);
        [DllImport(Lib)] internal static extern IntPtr iio_channel_get_attr(IntPtr chn, uint index);
        [DllImport(Lib)] internal static extern IntPtr iio_channel_attr_get_filename(IntPtr chn, string attr);
        [DllImport(Lib)] internal static extern void iio_channel_enable(IntPtr chn);
        [DllImport(Lib)] internal static extern void iio_channel_disable(IntPtr chn);
        [DllImport(Lib)] [return: MarshalAs(UnmanagedType.U1)] internal static extern bool iio_channel_is_enabled(IntPtr chn);
        [DllImport(Lib)] internal static extern UIntPtr iio_channel_read(IntPtr chn, IntPtr buf, byte[] dst, UIntPtr len);
        [DllImport(Lib)] internal static extern UIntPtr iio_channel_read_raw(IntPtr chn, IntPtr buf, byte[] dst, UIntPtr len);

        [DllImport(Lib)] internal static extern IntPtr iio_channel_attr_read(IntPtr chn, string attr, StringBuilder dst, UIntPtr len);
        [DllImport(Lib)] internal static extern int iio_channel_attr_read_bool(IntPtr chn, string attr, [MarshalAs(UnmanagedType.U1)] out bool val);
        [DllImport(Lib)] internal static extern int iio_channel_attr_read_longlong(IntPtr chn, string attr, out long val);
        [DllImport(Lib)] internal static extern int iio_channel_attr_read_double(IntPtr chn, string attr, out double val);
        [DllImport(Lib)] internal static extern IntPtr iio_channel_attr_write(IntPtr chn, string attr, string src);
        [DllImport(Lib)] internal static extern int iio_channel_attr_write_bool(IntPtr chn, string attr, [MarshalAs(UnmanagedType.U1)] bool val);
        [DllImport(Lib)] internal static extern int iio_channel_attr_write_longlong(IntPtr chn, string attr, long val);
        [DllImport(Lib)] internal static extern int iio_channel_attr_write_double(IntPtr chn, string attr, double val);

        [DllImport(Lib, SetLastError = true)] internal static extern IntPtr iio_device_create_buffer(IntPtr dev, UIntPtr samples, [MarshalAs(UnmanagedType.U1)] bool cyclic);
        [DllImport(Lib)] internal static extern void iio_buffer_destroy(IntPtr buf);
        [DllImport(Lib)] internal static extern IntPtr iio_buffer_refill(IntPtr buf);
        [DllImport(Lib)] internal static extern IntPtr iio_buffer_push(IntPtr buf);
        [DllImport(Lib)] internal static extern IntPtr iio_buffer_start(IntPtr buf);
        [DllImport(Lib)] internal static extern IntPtr iio_buffer_end(IntPtr buf);

        internal static string Str(IntPtr p) => p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

        /// <summary>Throws when libiio answered with a negative error code; the message names the code, e.g. "-110".</summary>
        internal static long Check(long ret, string what)
        {
            if (ret < 0)
            {
                var text = new StringBuilder(256);
                iio_strerror((int)-ret, text, (UIntPtr)text.Capacity);
                throw new Exception($"{what}: {ret} ({text})");
            }

            return ret;
        }
    }
}
