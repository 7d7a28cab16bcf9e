/*
 * Finds and runs protocol handlers on an object node by StandardHandlerId, turning each id into a
 * string and passing it to the string-keyed TryExecuteHandler, LookupHandler and TryLookupHandler
 * overloads. Two kinds of key are used: execution and LookupHandler pass the enum member's name,
 * while TryLookupHandler passes the name held in StandardIdLookup, reached through AsIdString. The
 * two lookups reject Custom, LookupHandler by throwing and TryLookupHandler by returning false.
 */
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Objects;
using System;
using System.Collections.Generic;

namespace DortaTor.Csa.Hardware.Protocol
{
    public static class StandardHandlerResolverExtension
    {
        /// <summary>
        /// Maps each id to the string that TryLookupHandler searches for. Ids backed by an
        /// interface take that interface's component name, and the rest take their own enum name.
        /// FpgaLoad has the same value as FpgaImageLoad, so it uses that entry.
        /// </summary>
        private static readonly Dictionary<StandardHandlerId, string> StandardIdLookup = new Dictionary<StandardHandlerId, string>
        {
            [StandardHandlerId.Custom] = String.Empty,

            [StandardHandlerId.FirmwareCheck] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IFirmwareCheckHandler)),
            [StandardHandlerId.FirmwareLoad] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IFirmwareLoadHandler)),
            [StandardHandlerId.FpgaImageLoad] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IFpgaImageLoadHandler)),
            [StandardHandlerId.FpgaImageCheck] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IFpgaImageCheckHandler)),

            [StandardHandlerId.GpioDirection] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IGpioDirectionHandler)),
            [StandardHandlerId.GpioRead] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IGpioReadHandler)),
            [StandardHandlerId.GpioWrite] = Csa.ComponentNameExtensions.ContextComponentName(typeof(IGpioWriteHandler)),

            [StandardHandlerId.SpiRead] = Csa.ComponentNameExtensions.ContextComponentName(typeof(ISpiReadHandler)),
            [StandardHandlerId.SpiWrite] = Csa.ComponentNameExtensions.ContextComponentName(typeof(ISpiWriteHandler)),
            [StandardHandlerId.SpiWriteRead] = Csa.ComponentNameExtensions.ContextComponentName(typeof(ISpiWriteReadHandler)),

            [StandardHandlerId.I2CWriteRead] = Csa.ComponentNameExtensions.ContextComponentName(typeof(II2CWriteReadHandler)),

            // The controller handlers that the capture boards' sequences run by id have no interface of their own: their
            // id is their name, as TryExecuteHandler looks them up.
            [StandardHandlerId.ResetController] = nameof(StandardHandlerId.ResetController),
            [StandardHandlerId.ControllerRecycle] = nameof(StandardHandlerId.ControllerRecycle),
            [StandardHandlerId.ControllerReset] = nameof(StandardHandlerId.ControllerReset),
            [StandardHandlerId.FpgaReset] = nameof(StandardHandlerId.FpgaReset),
            [StandardHandlerId.FpgaCheck] = nameof(StandardHandlerId.FpgaCheck),
            [StandardHandlerId.FpgaMemoryMapReload] = nameof(StandardHandlerId.FpgaMemoryMapReload),
            [StandardHandlerId.FpgaMemoryMapCheck] = nameof(StandardHandlerId.FpgaMemoryMapCheck),
            [StandardHandlerId.ConnectionCheck] = nameof(StandardHandlerId.ConnectionCheck),
            [StandardHandlerId.ControllerPowerCheck] = nameof(StandardHandlerId.ControllerPowerCheck),
            [StandardHandlerId.DetectHardware] = nameof(StandardHandlerId.DetectHardware),
            [StandardHandlerId.HardwareDetection] = nameof(StandardHandlerId.HardwareDetection),
        };

        /// <summary>
        /// Runs the handler with no props and no target, through the overload below.
        /// </summary>
        public static bool TryExecuteHandler<TResult>(this IObjectNode node,
                                                      StandardHandlerId handlerId,
                                                      out TResult result)
        {
            return node.TryExecuteHandler(handlerId, props: null, null, out result);
        }

        public static bool TryExecuteHandler<TResult>(this IObjectNode node,
                                                      StandardHandlerId handlerId,
                                                      string props,
                                                      IEvalConnector target,
                                                      out TResult result)
        {
            // Every id, Custom included, is passed on as its enum member name and not through
            // AsIdString. FpgaLoad and FpgaImageLoad share a value, so ToString may yield either
            // name.
            var handlerIdString = handlerId.ToString();

            return node.TryExecuteHandler(handlerIdString, props, target, out result);
        }

        public static ProtocolHandler LookupHandler(this IObjectNode node, StandardHandlerId handlerId, IEvalConnector target = null)
        {
            var handlerIdString = handlerId.ToString();

            // Custom is refused here with an exception, while TryLookupHandler returns false for
            // it instead.
            if (handlerId == StandardHandlerId.Custom)
            {
                throw new Csa.Exceptions.Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), $"Custom handlers may not be retrieved using this method");
            }

            return node.LookupHandler(handlerIdString, target);
        }

        public static bool TryLookupHandler(this IObjectNode node,
                                            StandardHandlerId handlerId,
                                            out ProtocolHandler handler)
        {
            // Same lookup with a null target.
            return node.TryLookupHandler(handlerId, null, out handler);
        }

        public static bool TryLookupHandler(this IObjectNode node,
                                            StandardHandlerId handlerId,
                                            IEvalConnector target,
                                            out ProtocolHandler handler)
        {
            // Custom has no standard name to look up, so the handler is null and the result false
            // without querying the node.
            if (handlerId == StandardHandlerId.Custom)
            {
                handler = null;

                return false;
            }
            else
            {
                // Unlike LookupHandler, this uses the name from the table. For ids backed by an
                // interface, the key is therefore the interface's component name and not the enum
                // name, such as FirmwareCheck.
                var handlerIdString = handlerId.AsIdString();

                return node.TryLookupHandler(handlerIdString, target, out handler);
            }
        }

        public static string AsIdString(this StandardHandlerId id)
        {
            // The indexer throws KeyNotFoundException for a value outside the table, such as
            // (StandardHandlerId)99; every declared member has an entry.
            return StandardIdLookup[id];
        }
    }
}
