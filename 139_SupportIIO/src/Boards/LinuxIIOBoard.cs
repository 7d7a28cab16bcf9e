/*
 * Prepares a Linux IIO board once its hardware is attached. It first asks the controller for its
 * IIO context. If that context cannot be obtained or lacks a session id attribute, the board is
 * marked legacy and only an explanatory configuration wizard is added. Otherwise it configures the
 * FPGA through a setup handler when driver paths are given, then registers device-tree properties
 * as virtual parameters, reads their values, and builds a wizard from the visible ones. Subclasses
 * supply the driver resources and an extra FPGA setup step that the setup handler calls back.
 */
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.Evaluation.Wizard;
using DortaTor.Csa.Evaluation.Wizard.Loader;
using DortaTor.Csa.Hardware;
using DortaTor.Csa.Hardware.Protocol;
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
using Support.IIO.Controllers;
using System;
using System.Linq;

namespace Support.IIO.Boards
{
    public abstract class LinuxIIOBoard : BoardBase
    {
        /// <summary>
        /// Obtained once in the constructor and used both for the device-tree virtual parameters
        /// and for the legacy text parameter.
        /// </summary>
        private VirtualParameterSupport parameterSupport;
        /// <summary>
        /// Filled by the legacy check and kept afterwards; it stays null when no context handler
        /// exists or no result is returned.
        /// </summary>
        private IIOContext context;
        private bool isLegacy = false;

        /// <summary>
        /// Gives the driver paths and device-tree properties; a null or empty list makes the
        /// matching setup step be skipped with a log line.
        /// </summary>
        public abstract DriverResources Resources { get; }
        /// <summary>
        /// Passed to the FPGA setup handler as a callback, so it runs inside that handler's
        /// transaction rather than being called here.
        /// </summary>
        protected abstract void CustomFpgaSetup();

        public LinuxIIOBoard(IChipFactory chipFactory) : base(chipFactory)
        {
            parameterSupport = this.GetParameterSupport();
        }

        public bool IsLegacy => isLegacy;

        protected override void OnHardwareAdded()
        {
            // The assignment records the legacy state for IsLegacy before returning, so a legacy
            // board never reaches FPGA or device-tree setup.
            if ((isLegacy = HandleLegacySDCard())) 
            {
                return;
            }

            // Both steps share one try block, so if FPGA setup throws, device-tree setup is
            // skipped too and the failure is only logged.
            try
            {
                if (Resources.DtDriverPaths?.Any() ?? false)
                {
                    SetupFpga();
                }
                else
                {
                    TraceLogger.WriteLine($"Driver Resources were not initialized for {this.Name}. Skipping SetupFpgaHandler");
                }
                if (Resources.DeviceTreeProperties?.Any() ?? false)
                {
                    SetupDeviceTreeProperties();
                }
                else
                {
                    TraceLogger.WriteLine($"Driver Resources were not initialized for {this.Name}. Skipping DeviceTreeProperties setup.");
                }
               
            }
            catch (Exception ex)
            {
                TraceLogger.WriteLine($"FPGA setup failed. Continuing plugin load. {ex}");
            }
        }

        /// <summary>
        /// Builds a new controller on each read; the legacy wizard does not use this property and
        /// always creates its own DtPropertiesWizardController.
        /// </summary>
        protected virtual IWizardController DeviceTreeWizardController => new DtPropertiesWizardController();

        protected virtual void SetupDeviceTreeProperties()
        {
            Resources.DeviceTreeProperties.ForEach(p =>
            {
                // Skipping properties that are already parameters keeps repeated hardware
                // additions from registering duplicates.
                if (!this.Parameters.Contains(p))
                {
                    parameterSupport.AddVirtualParameter(p);
                }
            });
            var getDtPropsHandler = this.LookupHandler(SupportedIIOHandlers.ReadDeviceTreeProperties);
            getDtPropsHandler.TryConfigure<ReadDeviceTreePropertiesHandler>(h => h.DeviceTreeProperties = Resources.DeviceTreeProperties);
            // The handler reads the current property values from the controller before the wizard
            // is built; TryThrow then raises any failure from that transaction.
            TransactionManager.ExecuteTransaction(getDtPropsHandler);
            getDtPropsHandler.TryThrow();
            // Only visible properties become wizard steps, but hidden ones were still registered
            // and read above.
            var steps = Resources.DeviceTreeProperties.Where(p => p.IsVisible).Select(p => new WizardStepParameter(p) { NameOverride = p.FriendlyName, WidgetOverride = p.Widget });
            this.AddWizard(new Wizard("dtPropertiesWizard", "Configuration", 300, WizardNavigationSequence.Random, true, new WizardStep("DeviceTree Properties", StepExpandedPreference.Collapsed, string.Empty, steps.ToArray()))
            {
                ShowInitSubmitButton = true,
                Controller = DeviceTreeWizardController
            });
        }

        private bool HandleLegacySDCard()
        {
            // Returns false, meaning not legacy, only when the handler exists, yields a non-null
            // context, and that context has hw_session_id; every other path builds the legacy
            // wizard and returns true.
            if (this.TryLookupHandler(SupportedIIOHandlers.GetIIOContext, out var ctxHandler))
            {
                TransactionManager.ExecuteTransaction(ctxHandler);
                ctxHandler.TryGetResult(out context);
                if (context != null && context.Attributes.ContainsKey("hw_session_id"))
                {
                    // If the context doesn't contain hw_session_id, then this is a legacy Kuiper SD Card image.
                    // If the controller is using such an image, skip setting up the DTProperties and FPGA.
                    return false;
                }
            }

            var legacyText = "The version of Linux running on the controller does not support board/system level configuration, so this Configuration Wizard has been disabled.\r\n\r\n" +
                        "Chip level configuration, data capture and/or waveform generation (as applicable) are available, however, there may be compatibility issues due to differences between the Linux configuration and expectations of the board and related chip plug-ins. \r\n\r\n" +
                        " More information about Kuiper Linux for Evaluation and the latest SD card image are available at the link below.\r\n" +
                        " https://wiki.example/linux-images-for-evaluation\r\n\r\n" +
                        "The button below will open the Wiki page in your browser.";

            // The text names the carrier and mezzanine only when both attributes are present;
            // otherwise the generic text above is kept.
            if (context != null &&
                context.Attributes.TryGetValue("hw_carrier", out var carrier) &&
                context.Attributes.TryGetValue("hw_mezzanine", out var mezzanine))
            {
                legacyText = $"The version of Linux running on the {carrier} does not support board/system level configuration, so this Configuration Wizard has been disabled.\r\n\r\n" +
                        "Chip level configuration, data capture and/or waveform generation (as applicable) are available, however, there may be compatibility issues due to differences between the Linux configuration and expectations of the " +
                        $"{mezzanine} board and related chip plug-ins. \r\n\r\n" +
                        " More information about Kuiper Linux for Evaluation and the latest SD card image are available at the link below.\r\n" +
                        " https://wiki.example/linux-images-for-evaluation\r\n\r\n" +
                        "The button below will open the Wiki page in your browser.";
            }
            parameterSupport.CreateStringParameter("legacysdcarddisplaytext", legacyText);

            // The id is the name passed to CreateStringParameter with a "virtual-parameter-"
            // prefix, which ties this text step to that parameter.
            var legacyParam = new WizardStepParameter("virtual-parameter-legacysdcarddisplaytext", "LegacyText", Widgets.Text.ToString(), false, "0") { ShowParameterLabel = false };
            var wizard = new Wizard("dtPropertiesWizard", "Configuration", 300, WizardNavigationSequence.Random, true, new WizardStep("Unsupported Linux version",
                    StepExpandedPreference.Collapsed, string.Empty, legacyParam))
            {
                ShowInitSubmitButton = true,
                Controller = new DtPropertiesWizardController()
            };
            wizard.SubmitButton.Label = "Navigate to Wiki";

            this.AddWizard(wizard);
            return true;
        }

        private void SetupFpga()
        {
            // Deferred query: the board names are collected when the handler enumerates it, not at
            // this line.
            var deviceNames = this.ChildDevices.OfType<IIOCaptureChip>().Select(c => c.BoardName);
            var setupHandler = this.LookupHandler(SupportedIIOHandlers.SetupFpga);
            setupHandler.TryConfigure<SetupFpgaHandler>(h => h.Resources = Resources,
                                                        h => h.CustomSetup = CustomFpgaSetup,
                                                        h => h.ContextDeviceNames = deviceNames);
            TransactionManager.ExecuteTransaction(setupHandler);
            setupHandler.TryThrow();
        }
    }
}
