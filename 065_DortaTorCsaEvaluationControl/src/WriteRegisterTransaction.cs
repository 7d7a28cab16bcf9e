/*
 * Writes one register to hardware through its owning map's controller, under read-write access on
 * the memory map. The register comes from RegisterToWrite or, when that is null, from the first
 * map holding a register at Address. Both paths end in DoWrite, and a register that no map holds
 * raises a not-found exception.
 */
using System;
using System.Linq;
using System.Numerics;
using DortaTor.Csa.Evaluation.MemoryMap;
using DortaTor.Csa.Exceptions;
using DortaTor.Csa.ThreadSafe;
using DortaTor.Csa.Transactions;

namespace DortaTor.Csa.Evaluation.Control {

    [Transaction(IsScriptable = true,
                 ScriptedName = "WriteRegister",
                 UpdatesHardware = true,
                 UpdatesDevice = true,
                 UpdatesSoftware = true,
                 HelpText = "Writes the specified register value to hardware. " +
                            "This operation updates the ACE.Device and ACE.Software values.")]
    public class WriteRegisterTransaction : RawWriteRegisterTransaction {
        public WriteRegisterTransaction() {
            // Minus one marks Data as unset, so by default DoWrite keeps the register's current
            // data.
            Data = BigInteger.MinusOne;
        }

        protected override void DoInvoke() {
            IRegister regToWrite = RegisterToWrite;

            ExceptionHelpers.AssertParameterNotNull(MemoryMap, nameof(MemoryMap));
            using(MemoryMap.AccessControl.GetAccess(AccessLevel.ReadWrite)) {
                if(regToWrite == null) {
                    // find the first register matching the address.
                    foreach(IRegisterMap map in MemoryMap.RegisterMaps) {
                        // Maps are searched in RegisterMaps order, and the first match wins, so
                        // later maps with a register at the same address are not written.
                        regToWrite = map.Registers.FirstOrDefault(reg => reg.Address == Address);
                        if(regToWrite != null) {
                            DoWrite(map, regToWrite);
                            return;
                        }
                    }

                    throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterAddressNotFound), "Register not found at address 0x{0:X4}".FormatCurrent(Address));
                } else {
                    // Each map is checked with Contains so that the write goes through the
                    // controller of the map that holds this register.
                    IRegisterMap regMap = MemoryMap.RegisterMaps.FirstOrDefault(rmap => rmap.Registers.Contains(regToWrite));
                    if(regMap == null) {
                        throw new Exception<RegisterOperationExceptionArgs>(new RegisterOperationExceptionArgs(RegisterOperationError.RegisterAddressNotFound), "Register not found at address 0x{0:X4}".FormatCurrent(regToWrite.Address));
                    }

                    DoWrite(regMap, regToWrite);
                }
            }
        }

        private void DoWrite(IRegisterMap map, IRegister regToWrite) {
            // only write the data if it has been set.
            if(!Data.Equals(BigInteger.MinusOne)) {
                regToWrite.Data = Data;
            }
            // The controller write happens even when Data was unset, which sends the register's
            // existing data.
            map.MapController.WriteRegister(regToWrite);
        }
    }
}
