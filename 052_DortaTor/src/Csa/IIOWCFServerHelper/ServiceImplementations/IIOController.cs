/*
 * Wraps one iio context, opened from an identifier, to read device metadata, capture sample
 * buffers, and read or write device attributes and registers. The constructor opens the context
 * and takes a one-time snapshot of its devices, channels and attributes into info objects, while
 * the other public methods work on the live context. RunCapture enables the device's channels,
 * fills a buffer on a separate task, and disables the channels and frees the buffer in its finally
 * block. ReadDeviceParameter and WriteDeviceParameter route either to register access or to typed
 * attribute access, where the attribute is found by name and a read or write delegate is chosen by
 * the requested type name. Dispose releases the context, and the object should not be used after
 * that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DortaTor.Csa.IIOWCFServerHelper.IIOInfoObjects;
using DortaTor.Csa.WCFServiceUtility.InfoObjects;

namespace DortaTor.Csa.IIOWCFServerHelper.ServiceImplementations
{
    public class IIOController : IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and cleared only by Dispose; members other than Dispose
        /// and PollController dereference it without a null check, so they throw after disposal.
        /// </summary>
        private iio.Context controllerContext;

        /// <summary>
        /// Keys are full CLR type names as produced by Type.ToString, e.g. "System.Double"; with
        /// OrdinalIgnoreCase a ValueType of "system.double" still selects read_double, while a
        /// short name such as "double" finds no entry and ReadAttributeValue throws
        /// NotSupportedException.
        /// </summary>
        private readonly Dictionary<string, Func<iio.Attr, object>> readAttributeFuncs =
            new Dictionary<string, Func<iio.Attr, object>>(StringComparer.OrdinalIgnoreCase)
            {
                { typeof(string).ToString(), attr => attr.read() },
                { typeof(bool).ToString(), attr => attr.read_bool() },
                { typeof(long).ToString(), attr => attr.read_long() },
                { typeof(double).ToString(), attr => attr.read_double() },
            };

        /// <summary>
        /// Uses the same four keys as readAttributeFuncs; each delegate unboxes value with a direct
        /// cast, so the boxed type must match exactly, e.g. ValueType "System.Int64" with a boxed
        /// int throws InvalidCastException.
        /// </summary>
        private readonly Dictionary<string, Action<iio.Attr, object>> writeAttributeActions =
            new Dictionary<string, Action<iio.Attr, object>>(StringComparer.OrdinalIgnoreCase)
            {
                { typeof(string).ToString(), (attr, value) => attr.write((string)value) },
                { typeof(bool).ToString(), (attr, value) => attr.write((bool)value) },
                { typeof(long).ToString(), (attr, value) => attr.write((long)value) },
                { typeof(double).ToString(), (attr, value) => attr.write((double)value) },
            };

        /// <summary>
        /// Constructor. Obtains context and initializes system info object.
        /// </summary>
        /// <param name="identifier">ID for context upon which controller is based.</param>
        public IIOController(string identifier)
        {
            // Identifier is stored first and the context is built from it; if the iio.Context
            // constructor throws, no controller exists and the service's TryToSetController
            // reports failure.
            Identifier = identifier;
            controllerContext = new iio.Context(Identifier);
            ConnectionType = controllerContext.name;
            // ControllerBoardName is a fixed label rather than a value read from the hardware, and
            // the device tree is copied only here, so later hardware changes are not reflected in
            // SystemInformation.
            SystemInformation = new ContextInfo()
            {
                AttributesInfo = controllerContext.attrs,
                DevicesInfo = ExtractDeviceInfo(controllerContext.devices),
                Description = controllerContext.description,
                ControllerBoardName = "GenericIIOControllerBoard",
            };
        }

        /// <summary>
        /// Contextual system information
        /// </summary>
        public ContextInfo SystemInformation { get; }

        /// <summary>
        /// Controller identifier associated with the current context.
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// The connection type associated with the current context.
        /// </summary>
        public string ConnectionType { get; }

        /// <summary>
        /// Attempts to poll the communication line to verify connectivity
        /// </summary>
        /// <returns>True or False depending on whether or not signal can be read.</returns>
        public bool PollController()
        {
            // Any exception while enumerating or reading counts as a lost connection; the service
            // uses this false result to rebuild the controller.
            try
            {
                iio.Device device = controllerContext.devices.FirstOrDefault();
                // A context with no devices has nothing to probe, so it is reported as reachable.
                if (device == null) { return true; }
                iio.Attr attribute = device.attrs.FirstOrDefault();
                // The value read is discarded; only whether the first attribute of the first
                // device can be read matters, and a device without attributes also counts as
                // reachable.
                attribute?.read();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a capture According to the information passed along via the input capture argument.
        /// </summary>
        /// <param name="captureInformation">Capture information provided by the consumer.</param>
        /// <returns>Raw byte data.</returns>
        public byte[] RunCapture(DataCaptureInfo captureInformation)
        {
            iio.Device device = controllerContext.get_device(captureInformation.DeviceName);
            uint captureSize = captureInformation.CaptureSizeBytes;
            // Integer division: 4096 capture bytes at 2 bytes per sample gives 2048 samples, while
            // 4095 bytes gives 2047; BytesPerSample must be non-zero, which the service's
            // ValidateDataCaptureInputs checks before calling.
            uint sampleCount = (uint)(captureSize / captureInformation.BytesPerSample);
            // This zero-filled array is only a placeholder; the task replaces it with the channel
            // data, whose length follows the channel reads rather than captureSize.
            byte[] result = new byte[captureSize];
            Task task = null;
            iio.IOBuffer buffer = null;
            try
            {
                //Enable channels
                device.channels.ForEach(c =>
                {
                    c.enable();
                    if (!c.is_enabled())
                    {
                        throw new InvalidOperationException("Channel must be enabled in order to read from. Channel name: " + c.name);
                    }
                });

                // The task is started and waited on at once, so the caller blocks; Wait wraps a
                // failure in an AggregateException, which is why the catch inspects
                // InnerException.
                task = new Task(() =>
                {
                    if (captureInformation.AllChannels)
                    {
                        // The sample count is split among channels: 2048 samples over 4 channels
                        // gives a 512-sample buffer, and each channel's bytes are appended in
                        // channel order, so result holds one block per channel rather than
                        // interleaved samples.
                        buffer = new iio.IOBuffer(device, (uint)(sampleCount / device.channels.Count()), captureInformation.CircularBuffer);
                        buffer.refill();
                        result = device.channels.SelectMany((c) => c.read(buffer, captureInformation.RawRead)).ToArray();
                    }
                    else
                    {
                        buffer = new iio.IOBuffer(device, sampleCount, captureInformation.CircularBuffer);
                        buffer.refill();
                        // Single-channel case: the whole sample count goes to one buffer, and
                        // ChannelName must name a channel of this device.
                        result = device.get_channel(captureInformation.ChannelName).read(buffer, captureInformation.RawRead);
                    }
                });

                task.Start();
                task.Wait();
            }
            catch (Exception e)
            {
                // A task failure whose inner message contains "-110" is reported as a
                // TimeoutException.
                if (e.InnerException?.Message?.Contains("-110") == true)
                {
                    string message = "Capture failed due to timeout exception";
                    Console.WriteLine(message);
                    throw new TimeoutException(message);
                }
                else if(task != null && task.Exception != null)
                {
                    // Any other failure inside the task becomes OperationCanceledException
                    // carrying the aggregate message.
                    string message = $"Operation ended prematurely due to {task.Exception.Message}";
                    Console.WriteLine(message);
                    throw new OperationCanceledException(message);
                }
                else
                {
                    // Reached for errors raised outside the task, such as a channel that could not
                    // be enabled.
                    string message = $"Capture failed due to {e.Message}";
                    Console.WriteLine(message);
                    throw new InvalidOperationException(message);
                }
            }
            finally
            {
                //Disable Channels
                device.channels.ForEach(c =>
                {
                    // Runs on success and failure alike, so channels end disabled and the buffer
                    // is released after every capture; buffer is visible here because the task
                    // assigned the captured local before Wait returned.
                    c.disable();
                });

                if(buffer != null)
                {
                    buffer.Dispose();
                    buffer = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Sets the active context timeout if the context has been initial to a network context, otherwise this method is inert. 
        /// </summary>
        /// <param name="timeout">Timeout to set in ms.</param>
        public void SetContextTimeout(uint timeout)
        {
            // Only the current context holds this value; when the service reconnects it builds a
            // new controller, so the timeout must be set again.
            controllerContext.timeout = timeout;
        }

        public object ReadDeviceParameter(DeviceParameterTransactionInfo info)
        {
            try
            {
                // IsRegisterTransaction picks a raw register read, returned boxed, over a typed
                // attribute read.
                return info.IsRegisterTransaction ? ReadRegisterValue(info) : ReadAttributeValue(info);
            }
            catch(Exception e)
            {
                // Every failure, including NotSupportedException for an unknown type, is rethrown
                // as InvalidOperationException whose message is the original one prefixed with a
                // space; the original exception is not attached as inner.
                throw new InvalidOperationException(" " + e.Message);
            }
        }

        /// <summary>
        /// Same routing and wrapping as ReadDeviceParameter; writeValue must already be boxed as
        /// the exact type the chosen path casts to.
        /// </summary>
        public void WriteDeviceParameter (DeviceParameterTransactionInfo info, object writeValue)
        {
            try
            {
                if (info.IsRegisterTransaction)
                    WriteRegisterValue(info, writeValue);
                else
                    WriteAttributeValue(info, writeValue);
            }
            catch(Exception e)
            {
                throw new InvalidOperationException(" " + e.Message);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Safely disposes of a context and sets it to null.
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // A failing context dispose is swallowed so the service can still open a new
                    // controller; the field is cleared either way, which makes a second Dispose a
                    // no-op.
                    controllerContext?.Dispose();
                }
                catch
                {
                    //Do nothing.
                }
                controllerContext = null;
            }
        }

        private List<DeviceInfo> ExtractDeviceInfo(List<iio.Device> devices)
        {
            // Null or empty input gives an empty list, so the device, channel and attribute lists
            // built by these helpers are never null.
            if (devices == null || !devices.Any()) { return new List<DeviceInfo>(); }

            return devices.Select(device => new DeviceInfo()
            {
                Name = device.name,
                ID = device.id,
                ChannelsInfo = ExtractChannelInfo(device.channels),
                AttributesInfo = ExtractAttributeInfo(device.attrs),
            }).ToList();
        }

        private List<ChannelInfo> ExtractChannelInfo(List<iio.Channel> channels)
        {
            if(channels == null || !channels.Any()) { return new List<ChannelInfo>(); }

            return channels.Select(channel => new ChannelInfo()
            {
                ID = channel.id,
                Name = channel.name,
                Output = channel.output,
                AttributesInfo = ExtractAttributeInfo(channel.attrs),
                DataFormat = ExtractDataFormat(channel.format),
                Index = channel.index,
            }).ToList();
        }

        private List<AttributeInfo> ExtractAttributeInfo(List<iio.Attr> attributes)
        {
            if (attributes == null || !attributes.Any()) { return new List<AttributeInfo>(); }

            // Only name and filename are copied, so building the snapshot performs no attribute
            // reads.
            return attributes.Select(attribute => new AttributeInfo()
            {
                Name = attribute.name,
                FileName = attribute.filename
            }).ToList();
        }

        /// <summary>
        /// Field-by-field copy of the iio format into the info-object DataFormat.
        /// </summary>
        private DataFormat ExtractDataFormat(iio.Channel.DataFormat format)
        {
            return new DataFormat()
            {
                length = format.length,
                bits = format.bits,
                shift = format.shift,
                is_signed = format.is_signed,
                is_fully_defined = format.is_fully_defined,
                is_be = format.is_be,
                with_scale = format.with_scale,
                scale = format.scale,
                repeat = format.repeat
            };
        }

        private void WriteRegisterValue(DeviceParameterTransactionInfo info, object writeValue)
        {
            iio.Device device;
            ValidateRegisterTransactionInfo(info, out device);

            // Unboxing cast: writeValue must be a boxed uint, and a boxed int or long throws
            // InvalidCastException, which WriteDeviceParameter turns into
            // InvalidOperationException.
            device.reg_write(info.RegisterAddress, (uint)writeValue);
        }

        private void WriteAttributeValue(DeviceParameterTransactionInfo info, object writeValue)
        {
            Action<iio.Attr, object> writeValueAction;
            // The type is checked before the attribute is looked up, so an unsupported type fails
            // with NotSupportedException even when the attribute does not exist.
            if (!writeAttributeActions.TryGetValue(info.ValueType, out writeValueAction))
            {
                throw new NotSupportedException("Cannot write " + writeValue.ToString() + " to the attribute " + info.AttributeName + ": The type " + info.ValueType + " is not supported.");
            }
            iio.Attr Attribute;
            ValidateAttributeTransactionInfo(info, out Attribute);

            writeValueAction(Attribute, writeValue);
        }

        private object ReadRegisterValue(DeviceParameterTransactionInfo info)
        {
            iio.Device device;
            ValidateRegisterTransactionInfo(info, out device);

            return device.reg_read(info.RegisterAddress);
        }
            

        /// <summary>
        /// Resolves DeviceName in the live context; an unknown name throws
        /// InvalidOperationException naming the device.
        /// </summary>
        private void ValidateRegisterTransactionInfo(DeviceParameterTransactionInfo info, out iio.Device device)
        {
            Helper.AssertNotNull(info.RegisterAddress, nameof(info.RegisterAddress));
            Helper.AssertNotNull(info.DeviceName, nameof(info.DeviceName));

            device = controllerContext.get_device(info.DeviceName);
            if (device == null )
            {
                throw new InvalidOperationException("No Device named " + info.DeviceName + " in current context");
            }
        }

        private object ReadAttributeValue(DeviceParameterTransactionInfo info)
        {
            Func<iio.Attr,object> readValueFunc;
            // Uses the same full type-name keys as the write path, e.g. "System.Boolean" selects
            // read_bool.
            if(!readAttributeFuncs.TryGetValue(info.ValueType, out readValueFunc))
            {
                throw new NotSupportedException("Cannot read attribute " + info.AttributeName + ": The type " + info.ValueType + " is not supported.");
            }
            iio.Attr attribute;
            ValidateAttributeTransactionInfo(info, out attribute);
            return readValueFunc(attribute);
        }

        /// <summary>
        /// Resolves info to one iio.Attr through a device-level or channel-level lookup; names
        /// compare case-insensitively and the first match wins.
        /// </summary>
        private void ValidateAttributeTransactionInfo(DeviceParameterTransactionInfo info, out iio.Attr attribute)
        {
            Helper.AssertNotNull(info.DeviceName, nameof(info.DeviceName));
            Helper.AssertNotNull(info.AttributeName, nameof(info.AttributeName));
            if (info.IsChannelAttribute)
            {
                Helper.AssertNotNull(info.ChannelName, nameof(info.ChannelName));
            }

            iio.Device device = controllerContext.get_device(info.DeviceName);
            attribute = null;
            // IsDeviceAttribute is tested first, so a device attribute wins when both flags are
            // set; when neither is set, attribute stays null and the channel-form error is thrown.
            if (info.IsDeviceAttribute)
            {
                attribute = device.attrs.Find(attr => attr.name.Equals(info.AttributeName, StringComparison.OrdinalIgnoreCase));
            }
            else if (info.IsChannelAttribute)
            {
                iio.Channel channel = device.channels.Find(chan => chan.name.Equals(info.ChannelName, StringComparison.OrdinalIgnoreCase));
                attribute = channel.attrs.Find(attr => attr.name.Equals(info.AttributeName, StringComparison.OrdinalIgnoreCase));
            }
            if (attribute == null)
            {
                throw info.IsDeviceAttribute ? 
                    new InvalidOperationException("Failed to locate attribute: " + info.AttributeName + " in device " + info.DeviceName)
                  : new InvalidOperationException("Failed to locate attribute: " + info.AttributeName + " in channel " + info.ChannelName + " of device " + info.DeviceName);
            }
        }
    }
}
