/*
 * Test doubles for the hardware UI tests' container: a device block factory that builds no device
 * blocks, and a component factory that passes plug-in component lookups by id to the generic
 * factory.
 */
using System;
using System.Xml.Linq;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Interfaces;
using DortaTor.Csa.Factories;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.Tests;

namespace DortaTor.Csa.Hardware.UI.Tests
{
    internal static class Fakes
    {
        internal sealed class NoDeviceBlocks : IDeviceBlockFactory
        {
            /// <summary>
            /// Returns null for every device model element, so no device block is ever built.
            /// </summary>
            public IDeviceBlock CreateDeviceBlock(XElement deviceModelElement) => null;
        }

        /// <summary>
        /// Creates the components of plug-in extensions by their extension id.
        /// </summary>
        internal sealed class ComponentFactory : IEvalComponentFactory
        {
            private readonly IGenericFactory factory;

            public ComponentFactory(IGenericFactory factory)
            {
                this.factory = factory;
            }

            public IEvalComponent GetById(string componentId) => this.factory.GetById<IEvalComponent>(componentId);

            /// <summary>
            /// A null from the generic factory counts as not found; nothing is caught here, so a
            /// lookup that throws still throws.
            /// </summary>
            public bool TryGetById(string componentId, out IEvalComponent component)
            {
                component = this.GetById(componentId);
                return component != null;
            }

            public void Release(IEvalComponent component) => this.factory.Release(component);

            /// <summary>
            /// Disposal does nothing, so the wrapped generic factory is left alone.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
