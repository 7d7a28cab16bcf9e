/*
 * Resets parameters of the context object to their defaults under write access. If the context is
 * access-controlled, DoInvoke takes write access first and always releases it in the finally
 * block. A context that implements IDeviceParameterManagement restores its defaults in one call.
 * Otherwise a device context resets its bit-field parameters first and then all of its other
 * parameters. A context of neither kind only takes and releases access.
 */
using DortaTor.Csa.Evaluation.Devices.Interfaces;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Interfaces;
using DortaTor.Csa.Objects;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.Csa.Evaluation.Control
{
    /// <summary>
    /// SetToSoftwareDefaultsTransaction is a scriptable <see cref="Transaction"/> that sets the software value of all registers to the corresponding default value.
    /// </summary>
    [Transaction(
    IsScriptable = true,
    ScriptedName = "SetToSoftwareDefaults",
    UpdatesHardware = false,
    UpdatesDevice = false,
    UpdatesSoftware = true,
    HelpText = "Sets software value of all registers to the default value")]
    public class SetToSoftwareDefaultsTransaction : Transaction, IContextAware
    {
        #region Variables
        /// <summary>
        /// The object to reset; it is read and written under LockObject.
        /// </summary>
        private IObjectNode context;
        #endregion  

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetToSoftwareDefaultsTransaction"/> class.
        /// </summary>
        public SetToSoftwareDefaultsTransaction() : base(true)
        {
        }
        #endregion

        #region Public properties - IContextAware
        /// <summary>
        /// Gets or sets the transaction context.
        /// </summary>
        public IObjectNode Context
        {
            get
            {
                lock (LockObject)
                {
                    return this.context;
                }
            }

            set
            {
                lock (LockObject)
                {
                    this.context = value;
                }
            }
        }
        #endregion

        #region Protected methods - Transaction
        /// <summary>
        /// Does the actual invoke of all Parameters.
        /// </summary>
        protected override void DoInvoke()
        {
            IDeviceParameterManagement parameterManagementContext = Context as IDeviceParameterManagement;
            IDevice deviceContext = Context as IDevice;
            // Stays null when the context is not access-controlled, so the finally block has
            // nothing to release.
            IDisposable access = null;
            try
            {
                Context.RunIfType<IAccessControlledResource>(r =>
                {
                    access = r.AccessControl.GetAccess(AccessLevel.Write);
                });

                // Parameter management takes precedence, so a context that is also an IDevice
                // never reaches the per-parameter loops.
                if (parameterManagementContext != null)
                {
                    parameterManagementContext.RestoreParameterDefaults();
                }
                else if (deviceContext != null)
                {
                    IEnumerable<IBitField> bitFieldParams = deviceContext.Parameters
                        .OfType<IBitField>();

                    foreach (IBitField parameter in bitFieldParams)
                    {
                        parameter.SetToDefault();
                    }

                    // The runtime-type check leaves out the bit fields reset above, so each
                    // parameter is reset once, bit fields before the rest.
                    IEnumerable<IDeviceParameter> otherParameters = deviceContext.Parameters
                        .Where(p => !typeof(IBitField).IsAssignableFrom(p.GetType()));

                    foreach (IDeviceParameter parameter in otherParameters)
                    {
                        parameter.SetToDefault();
                    }
                }
            }
            finally
            {
                // Runs even when a reset throws, so write access never stays held.
                access?.Dispose();
            }
        }
        #endregion
    }
}
