/*
 * On a Linux IIO board that is not legacy and supports writing device-tree properties, the wizard
 * action writes the board's device-tree properties, reloads the FPGA overlay and reads the
 * properties back. It then gives every capture chip on the board a freshly fetched IIO context,
 * sets up channels and repopulates each chip's initialization wizard. Any other device gets a web
 * page opened instead, and the action reports success. Each step runs as a transaction and is
 * checked with TryThrow before the next, so a failure stops the sequence. The other wizard
 * callbacks do nothing.
 */
using System;
using System.Linq;
using System.Diagnostics;
using DortaTor.Csa.Evaluation;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.ViewModels;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Logging;
using DortaTor.Csa.PluginSupport;
using DortaTor.Csa.Transactions;
using DortaTor.Csa.UI;
using Hardware.IIOSupport;
using Hardware.IIOSupport.InfoClasses;
using Hardware.IIOSupport.Linux;
using Hardware.IIOSupport.Protocol;
using Hardware.IIOSupport.Protocol.Linux;
using Support.IIO.Chips;
using Support.IIO.Models;
using Support.IIO.Boards;

namespace Support.IIO.Controllers
{
    public class DtPropertiesWizardController : IWizardController
    {
        public void Dispose(WizardViewModel wizard)
        {
        }

        public bool ExecuteWizardAction(WizardViewModel wizard)
        {
            try
            {
                var device = wizard.Device;
                // All three conditions must hold. A non-Linux device, a legacy board or a board
                // without the write handler goes to the else branch.
                if (device is LinuxIIOBoard board && !board.IsLegacy && board.TryLookupHandler(SupportedIIOHandlers.WriteDeviceTreeProperties, out ProtocolHandler writeDtPropsHandler))
                {
                    // If the handler cannot be configured as a write handler, nothing runs and the
                    // method returns false.
                    if (writeDtPropsHandler.TryConfigure<WriteDeviceTreePropertiesHandler>(h =>
                    {
                        h.DeviceTreeProperties = board.Resources.DeviceTreeProperties;
                    }))
                    {
                        TransactionManager.ExecuteTransaction(writeDtPropsHandler);
                        writeDtPropsHandler.TryThrow();

                        var reconfigureFpgaHandler = board.LookupHandler(SupportedIIOHandlers.SetupFpga);
                        // Runs after the write, using the same Resources object whose
                        // DeviceTreeProperties were just written, with ForceReloadOverlay set.
                        reconfigureFpgaHandler.TryConfigure<SetupFpgaHandler>(h => h.Resources = board.Resources,
                                                                              h => h.ForceReloadOverlay = true);
                        TransactionManager.ExecuteTransaction(reconfigureFpgaHandler);
                        reconfigureFpgaHandler.TryThrow();

                        var readDtPropsHandler = board.LookupHandler(SupportedIIOHandlers.ReadDeviceTreeProperties);
                        // Reads back into the same DeviceTreeProperties object that was written
                        // above.
                        readDtPropsHandler.TryConfigure<ReadDeviceTreePropertiesHandler>(h =>
                        {
                            h.DeviceTreeProperties = board.Resources.DeviceTreeProperties;
                        });
                        TransactionManager.ExecuteTransaction(readDtPropsHandler);
                        readDtPropsHandler.TryThrow();

                        // ToList snapshots the chips before the loop, and each chip gets its own
                        // GetIIOContext transaction.
                        board.ChildDevices.OfType<IIOCaptureChip>().ToList().ForEach(c =>
                        {
                            var contextHandler = board.LookupHandler(SupportedIIOHandlers.GetIIOContext);
                            TransactionManager.ExecuteTransaction(contextHandler);
                            // A missing or null context throws, which skips the remaining chips;
                            // the catch below logs it and rethrows it.
                            if (!contextHandler.TryGetResult(out IIOContext iioContext) || iioContext == null)
                            {
                                throw new InvalidOperationException("Could not fetch the IIO context after the overlay reload.");
                            }
                            c.ContextInformation = iioContext;
                            // Channels are set up only when the new device info lists at least
                            // one.
                            if (c.DeviceInfo.Channels.Any())
                            {
                                c.SetUpChannels();
                            }
                            c.PopulateInitializationWizardAsync();
                        });
                        return true;
                    }
                }
                else
                {
                    Process.Start("https://wiki.vendor.example/linux-images");
                    return true;
                }
            }
            catch (Exception e)
            {
                // A failure from any step is logged with the full exception text and then passed
                // on to the caller.
                TraceLogger.WriteLine($"Device Tree Properties Wizard Action failed: {e}");
                throw e;
            }
            // Reached only when TryConfigure on the write handler fails.
            return false;
        }

        public void Initialize(WizardViewModel wizard)
        {
        }

        public void ParameterDataChanged(WizardStepParameterViewModel parameter)
        {
        }

        public object StepControl(WizardStepViewModel step)
        {
            return null;
        }

        public bool ValidateStep(WizardStepViewModel step)
        {
            return true;
        }
    }
}
