/*
 * Maps a controller's component ID to the matching FPGA register driver, memory driver or default
 * system clock. Three IDs are matched exactly and the "ADS8" and "ADS9" families by prefix. Any
 * other ID makes the driver methods throw Exception<ProtocolExceptionArgs> and makes the clock
 * method return NaN. CreateHad builds its drivers from the IFpga interface, Create uses ISpi or
 * IFpga depending on the family, and CreateMemoryIo falls back to Create for its register driver.
 */
using System;

using DortaTor.Csa.Exceptions;
using DortaTor.Csa.Hardware.Exceptions;
using DortaTor.Csa.Hardware.Interfaces;
using DortaTor.Csa.Hardware.UnifiedSpiMaster;


namespace DortaTor.Csa.Hardware.SdpSupport.UnifiedSpiMaster
{
    internal static class FpgaIoFactory
    {
        public static IFpgaRegisterIo CreateHad(IController ctrl)
        {
            ctrl.AssertNotNull(nameof(ctrl));

            sdpApi1.Peripherals.IFpga sdpFpga = null;
            // The IFpga interface is requested before the ID is checked, so a controller without
            // it fails here even when its ID would be unsupported anyway.
            var cmpId = ctrl.ControllerComponentInfo.ComponentId;
            if (!ctrl.TryGetInterface(out sdpFpga))
                throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the IFpga object!");

            if (cmpId.EqualsIgnoreCase("ADS7V1") || cmpId.EqualsIgnoreCase("ADS7V2"))
            {
                // The control clock is set on the IFpga object before the driver is created:
                // 25,000,000 here and 30,000,000 for the next ID. The prefix families leave it
                // unchanged.
                sdpFpga.fpgaControlSClk = 25 * 1000 * 1000;
                return new HadBlackfinFpgaRegisterIo(sdpFpga);
            }

            if (cmpId.EqualsIgnoreCase("SDPH1"))
            {
                sdpFpga.fpgaControlSClk = 30 * 1000 * 1000;
                return new HadBlackfinFpgaRegisterIo(sdpFpga);
            }

            // Prefix match with the flag set to true, so every ID starting with these four
            // characters takes this path, not just one exact name.
            if (cmpId.StartsWithOrdinal("ADS8", true) || cmpId.StartsWithOrdinal("ADS9", true))
                return new HadFx3FpgaRegisterIo(sdpFpga);

            throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Unsupported Controller type");
        }

        public static IFpgaRegisterIo Create(IController ctrl)
        {
            ctrl.AssertNotNull(nameof(ctrl));

            sdpApi1.Peripherals.ISpi spi;
            var cmpId = ctrl.ControllerComponentInfo.ComponentId;
            // Unlike CreateHad, the exact-ID branches here need the ISpi interface, and only the
            // prefix families ask for IFpga.
            if (cmpId.EqualsIgnoreCase("ADS7V1") || cmpId.EqualsIgnoreCase("ADS7V2"))
            {
                if (!ctrl.TryGetInterface(out spi))
                    throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the ISpi object!");

                return new HsdacAds7FpgaRegisterIo(spi);
            }

            if (cmpId.EqualsIgnoreCase("SDPH1"))
            {
                if (!ctrl.TryGetInterface(out spi))
                    throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the ISpi object!");

                return new HsdacSdpH1FpgaRegisterIo(spi);
            }

            if (cmpId.StartsWithOrdinal("ADS8", true) || cmpId.StartsWithOrdinal("ADS9", true))
            {
                sdpApi1.Peripherals.IFpga sdpFpga = null;
                if (!ctrl.TryGetInterface(out sdpFpga))
                    throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the IFpga object!");

                return new HsdacFx3FpgaRegisterIo(sdpFpga);
            }
            throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Unsupported Controller type");
        }

        /// <summary>
        /// Memory access exists only for ADS7V1, ADS7V2 and SDPH1. When no register driver is
        /// given, one is created from the controller, because the memory driver asserts on it.
        /// </summary>
        public static IFpgaMemoryIo CreateMemoryIo(IController ctrl, HsdacBlackfinFpgaMemoryIo.MemorySegment segment, IFpgaRegisterIo registerIo = null)
        {
            ctrl.AssertNotNull(nameof(ctrl));

            var cmpId = ctrl.ControllerComponentInfo.ComponentId;
            if (cmpId.EqualsIgnoreCase("ADS7V1") || cmpId.EqualsIgnoreCase("ADS7V2") || cmpId.EqualsIgnoreCase("SDPH1"))
            {
                if (!ctrl.TryGetInterface(out sdpApi1.Peripherals.IFpga sdpFpga))
                    throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Could not get the IFpga object!");
                
                // The fallback uses Create, the 8-bit path, not CreateHad; a caller that passes
                // its own registerIo decides which driver the memory object writes its
                // configuration through.
                return new HsdacBlackfinFpgaMemoryIo(sdpFpga, registerIo ?? Create(ctrl), segment);
            }

            throw new Exception<ProtocolExceptionArgs>(new ProtocolExceptionArgs(), "Unsupported Controller type");
        }

        public static double GetDefaultSystemClock(IController ctrl)
        {
            ctrl.AssertNotNull(nameof(ctrl));

            var cmpId = ctrl.ControllerComponentInfo.ComponentId;
            // Returns 200,000,000 for the three exact IDs and 250,000,000 for the prefix families,
            // as a double.
            if (cmpId.EqualsIgnoreCase("ADS7V1") || cmpId.EqualsIgnoreCase("ADS7V2") || cmpId.EqualsIgnoreCase("SDPH1"))
                return 200 * 1000 * 1000.0;

            if (cmpId.StartsWithOrdinal("ADS8", true) || cmpId.StartsWithOrdinal("ADS9", true))
                return 250 * 1000 * 1000.0;

            // NaN marks an unknown controller; callers must test it with double.IsNaN, because NaN
            // compares unequal to everything, itself included.
            return double.NaN;
        }
    }
}
