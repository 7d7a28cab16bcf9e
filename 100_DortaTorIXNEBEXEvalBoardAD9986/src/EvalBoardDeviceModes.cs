/*
 * Defines a fixed catalogue of JESD204 B and C link configurations as protected
 * EvalBoardJesd204ModeParams fields, plus a lookup map holding only the entries a derived class
 * registers. The base constructor fills every field through CreateModesTable and then creates an
 * empty ModeMap. A derived constructor body runs after that, so by the time a subclass calls
 * AddMode the map exists. GetAllModes, GetModesAvailForLink and DetermineModeFromJESDParams read
 * only ModeMap, so a table entry that was never passed to AddMode is invisible to all three.
 * Entries are keyed by the Id each object carries.
 */
using DortaTor.IXNEBEX.EvalBoard.AD9986.Enumerations;
using DortaTor.HsxEvalPack.Jesd204Lib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.AD9986
{
    /// <summary>
    /// Abstract, so only a subclass can be created. The subclass decides which of the table's
    /// entries become visible by passing these fields to AddMode.
    /// </summary>
    public abstract class EvalBoardDeviceModes
    {
        /// <summary>
        /// Fields for the B-protocol rows. Each is assigned once, in CreateModesTable, and is
        /// protected so a derived class can register it or read its values. B mode numbers skip 7,
        /// 11 and 13.
        /// </summary>
        protected EvalBoardJesd204ModeParams mode4B;
        protected EvalBoardJesd204ModeParams mode5B;
        protected EvalBoardJesd204ModeParams mode6B;
        protected EvalBoardJesd204ModeParams mode8B;
        protected EvalBoardJesd204ModeParams mode9B;
        protected EvalBoardJesd204ModeParams mode10B;
        protected EvalBoardJesd204ModeParams mode12B;
        protected EvalBoardJesd204ModeParams mode14B;
        protected EvalBoardJesd204ModeParams mode15B;
        protected EvalBoardJesd204ModeParams mode16B;
        protected EvalBoardJesd204ModeParams mode17B;
        protected EvalBoardJesd204ModeParams mode18B;

        /// <summary>
        /// The two B rows numbered 62 and 63. They have the same M, L, S and F values as mode12C
        /// and mode18C, so they differ from those rows only in DataProtocol and K.
        /// </summary>
        protected EvalBoardJesd204ModeParams mode62B;
        protected EvalBoardJesd204ModeParams mode63B;

        /// <summary>
        /// C-protocol rows, one for each mode number from 0 to 36 with no gaps. Many of these
        /// numbers also appear among the B fields, so Mode alone does not identify a row.
        /// </summary>
        protected EvalBoardJesd204ModeParams mode0C;
        protected EvalBoardJesd204ModeParams mode1C;
        protected EvalBoardJesd204ModeParams mode2C;
        protected EvalBoardJesd204ModeParams mode3C;
        protected EvalBoardJesd204ModeParams mode4C;
        protected EvalBoardJesd204ModeParams mode5C;
        protected EvalBoardJesd204ModeParams mode6C;
        protected EvalBoardJesd204ModeParams mode7C;
        protected EvalBoardJesd204ModeParams mode8C;
        protected EvalBoardJesd204ModeParams mode9C;
        protected EvalBoardJesd204ModeParams mode10C;
        protected EvalBoardJesd204ModeParams mode11C;
        protected EvalBoardJesd204ModeParams mode12C;
        protected EvalBoardJesd204ModeParams mode13C;
        protected EvalBoardJesd204ModeParams mode14C;
        protected EvalBoardJesd204ModeParams mode15C;
        protected EvalBoardJesd204ModeParams mode16C;
        protected EvalBoardJesd204ModeParams mode17C;
        protected EvalBoardJesd204ModeParams mode18C;
        protected EvalBoardJesd204ModeParams mode19C;
        protected EvalBoardJesd204ModeParams mode20C;
        protected EvalBoardJesd204ModeParams mode21C;
        protected EvalBoardJesd204ModeParams mode22C;
        protected EvalBoardJesd204ModeParams mode23C;
        protected EvalBoardJesd204ModeParams mode24C;
        protected EvalBoardJesd204ModeParams mode25C;
        protected EvalBoardJesd204ModeParams mode26C;
        protected EvalBoardJesd204ModeParams mode27C;
        protected EvalBoardJesd204ModeParams mode28C;
        protected EvalBoardJesd204ModeParams mode29C;
        protected EvalBoardJesd204ModeParams mode30C;
        protected EvalBoardJesd204ModeParams mode31C;
        protected EvalBoardJesd204ModeParams mode32C;
        protected EvalBoardJesd204ModeParams mode33C;
        protected EvalBoardJesd204ModeParams mode34C;
        protected EvalBoardJesd204ModeParams mode35C;
        protected EvalBoardJesd204ModeParams mode36C;

        /// <summary>
        /// The table fields are filled first and the map second, and both happen before any derived
        /// constructor body can call AddMode. Because ModeMap is assigned after CreateModesTable
        /// returns, a call to AddMode from inside CreateModesTable would find the map still null.
        /// </summary>
        public EvalBoardDeviceModes()
        {
            CreateModesTable();
            // A fresh empty map for each instance, so registrations made by one subclass instance
            // are not seen by another.
            ModeMap = new Dictionary<int, EvalBoardJesd204ModeParams>();
        }

        /// <summary>
        /// Builds all 51 rows, 14 B and 37 C, with object initializers. A maintainer adding a row
        /// should keep the pattern every row shares: M × Np × S equals F × 8 × L, N equals Np, HD
        /// and IsDualLink are false, K is 32 for B rows, and CalcNumDacs is the same delegate. Only
        /// mode20C sets IsComplex false, and it pairs that with GetComplexRealVMAlwaysReal. The row
        /// comments show each row's constructor value and its product check.
        /// </summary>
        private void CreateModesTable()
        {
            // Post-incremented, so the first row receives 0 and each later row one more: B rows
            // get 0 to 13 and C rows get 14 to 50. Moving or inserting a row shifts the value
            // passed to every row after it.
            int idIncVal = 0;

            // Value 0; 8 × 12 × 1 = 96 = 6 × 8 × 2. It has the same M, L, S and F as mode4C, so
            // only DataProtocol tells them apart in a lookup; K is 32 here and 128 there.
            mode4B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 4,
                M = 8,
                L = 2,
                S = 1,
                F = 6,
                K = 32,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 4 (B)"
            };

            // Value 1; 4 × 16 × 1 = 64 = 4 × 8 × 2. It matches mode5C except for protocol and K,
            // which is 64 there.
            mode5B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 5,
                M = 4,
                L = 2,
                S = 1,
                F = 4,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 5 (B)"
            };

            // Value 2; 2 × 16 × 1 = 32 = 2 × 8 × 2. Its C counterpart, mode6C, has K of 128.
            mode6B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 6,
                M = 2,
                L = 2,
                S = 1,
                F = 2,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 6 (B)"
            };

            // Value 3; 6 × 16 × 1 = 96 = 4 × 8 × 3. This is the only B row with L of 3.
            mode8B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 8,
                M = 6,
                L = 3,
                S = 1,
                F = 4,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 8 (B)"
            };

            // Value 4; 8 × 16 × 1 = 128 = 4 × 8 × 4. It matches mode9C apart from protocol and K.
            mode9B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 9,
                M = 8,
                L = 4,
                S = 1,
                F = 4,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 9 (B)"
            };

            // Value 5; 4 × 16 × 1 = 64 = 2 × 8 × 4. It matches mode10C apart from protocol and K.
            mode10B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 10,
                M = 4,
                L = 4,
                S = 1,
                F = 2,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 10 (B)"
            };

            // Value 6; 2 × 16 × 2 = 64 = 2 × 8 × 4. Unlike most shared numbers, mode12C has S 1
            // and F 1, so the two mode 12 rows also differ in S and F.
            mode12B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 12,
                M = 2,
                L = 4,
                S = 2,
                F = 2,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 12 (B)"
            };

            // Value 7; 12 × 16 × 1 = 192 = 4 × 8 × 6. This is the first B row set to SINGLE; every
            // row in the table with L of 6 or 8 is SINGLE.
            mode14B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 14,
                M = 12,
                L = 6,
                S = 1,
                F = 4,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 14 (B)"
            };

            // Value 8; 8 × 16 × 1 = 128 = 2 × 8 × 8.
            mode15B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 15,
                M = 8,
                L = 8,
                S = 1,
                F = 2,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 15 (B)"
            };

            // Value 9; 16 × 16 × 1 = 256 = 4 × 8 × 8. M of 16 is the table's largest, shared only
            // with mode11C and mode16C.
            mode16B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 16,
                M = 16,
                L = 8,
                S = 1,
                F = 4,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 16 (B)"
            };

            // Value 10; 4 × 16 × 1 = 64 = 1 × 8 × 8.
            mode17B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 17,
                M = 4,
                L = 8,
                S = 1,
                F = 1,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 17 (B)"
            };

            // Value 11; 2 × 16 × 4 = 128 = 2 × 8 × 8. mode18C has S 2 and F 1 instead, so the two
            // mode 18 rows differ beyond protocol.
            mode18B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 18,
                M = 2,
                L = 8,
                S = 4,
                F = 2,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 18 (B)"
            };

            // Value 12; 2 × 16 × 1 = 32 = 1 × 8 × 4. L is 4, and the row returns to BOTH.
            mode62B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 62,
                M = 2,
                L = 4,
                S = 1,
                F = 1,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 62 (B)"
            };

            // Value 13; 2 × 16 × 2 = 64 = 1 × 8 × 8. This is the last B row.
            mode63B = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 63,
                M = 2,
                L = 8,
                S = 2,
                F = 1,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.B,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 63 (B)"
            };

            // Value 14, the first C row; 8 × 12 × 1 = 96 = 12 × 8 × 1. For every C row, F × K is
            // 256 when F is 1, 2, 4 or 8, and 768 when F is 3, 6 or 12. Here it is 12 × 64 = 768.
            mode0C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 0,
                M = 8,
                L = 1,
                S = 1,
                F = 12,
                K = 64,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 0 (C)"
            };

            // Value 15; 4 × 16 × 1 = 64 = 8 × 8 × 1, and F × K = 8 × 32 = 256.
            mode1C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 1,
                M = 4,
                L = 1,
                S = 1,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 1 (C)"
            };

            // Value 16; 2 × 16 × 1 = 32 = 4 × 8 × 1, and F × K = 4 × 64 = 256.
            mode2C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 2,
                M = 2,
                L = 1,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 2 (C)"
            };

            // Value 17; 8 × 16 × 1 = 128 = 8 × 8 × 2, and F × K = 256.
            mode3C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 3,
                M = 8,
                L = 2,
                S = 1,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 3 (C)"
            };

            // Value 18; 8 × 12 × 1 = 96 = 6 × 8 × 2, and F × K = 6 × 128 = 768.
            mode4C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 4,
                M = 8,
                L = 2,
                S = 1,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 4 (C)"
            };

            // Value 19; 64 = 4 × 8 × 2, and F × K = 4 × 64 = 256.
            mode5C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 5,
                M = 4,
                L = 2,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 5 (C)"
            };

            // Value 20; 32 = 2 × 8 × 2, and F × K = 2 × 128 = 256.
            mode6C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 6,
                M = 2,
                L = 2,
                S = 1,
                F = 2,
                K = 128,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 6 (C)"
            };

            // Value 21; 12 × 16 × 1 = 192 = 8 × 8 × 3, and F × K = 8 × 32 = 256. This mode number
            // has no B row.
            mode7C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 7,
                M = 12,
                L = 3,
                S = 1,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 7 (C)"
            };

            // Value 22; 6 × 16 × 1 = 96 = 4 × 8 × 3, and F × K = 4 × 64 = 256.
            mode8C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 8,
                M = 6,
                L = 3,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 8 (C)"
            };

            // Value 23; 128 = 4 × 8 × 4, and F × K = 256.
            mode9C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 9,
                M = 8,
                L = 4,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 9 (C)"
            };

            // Value 24; 64 = 2 × 8 × 4, and F × K = 2 × 128 = 256.
            mode10C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 10,
                M = 4,
                L = 4,
                S = 1,
                F = 2,
                K = 128,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 10 (C)"
            };

            // Value 25; 16 × 16 × 1 = 256 = 8 × 8 × 4, and F × K = 8 × 32 = 256.
            mode11C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 11,
                M = 16,
                L = 4,
                S = 1,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 11 (C)"
            };

            // Value 26; 2 × 16 × 1 = 32 = 1 × 8 × 4, and F × K = 1 × 256. It shares M, L, S and F
            // with mode62B, not with mode12B.
            mode12C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 12,
                M = 2,
                L = 4,
                S = 1,
                F = 1,
                K = 256,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 12 (C)"
            };

            // Value 27; 2 × 12 × 4 = 96 = 3 × 8 × 4, and F × K = 3 × 256 = 768.
            mode13C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 13,
                M = 2,
                L = 4,
                S = 4,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 13 (C)"
            };

            // Value 28; 12 × 16 × 1 = 192 = 4 × 8 × 6, and F × K = 4 × 64 = 256.
            mode14C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 14,
                M = 12,
                L = 6,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 14 (C)"
            };

            // Value 29; 8 × 16 × 1 = 128 = 2 × 8 × 8, and F × K = 2 × 128 = 256.
            mode15C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 15,
                M = 8,
                L = 8,
                S = 1,
                F = 2,
                K = 128,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 15 (C)"
            };

            // Value 30; 16 × 16 × 1 = 256 = 4 × 8 × 8, and F × K = 4 × 64 = 256.
            mode16C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 16,
                M = 16,
                L = 8,
                S = 1,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 16 (C)"
            };

            // Value 31; 4 × 16 × 1 = 64 = 1 × 8 × 8, and F × K = 256.
            mode17C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 17,
                M = 4,
                L = 8,
                S = 1,
                F = 1,
                K = 256,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 17 (C)"
            };

            // Value 32; 2 × 16 × 2 = 64 = 1 × 8 × 8. It shares M, L, S and F with mode63B.
            mode18C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 18,
                M = 2,
                L = 8,
                S = 2,
                F = 1,
                K = 256,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 18 (C)"
            };

            // Value 33; 2 × 8 × 4 = 64 = 1 × 8 × 8. This is the only row with N and Np of 8.
            mode19C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 19,
                M = 2,
                L = 8,
                S = 4,
                F = 1,
                K = 256,
                HD = false,
                N = 8,
                Np = 8,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 19 (C)"
            };

            // Value 34; 1 × 16 × 4 = 64 = 1 × 8 × 8. This is the only row with M of 1 and the only
            // one with IsComplex false, paired with GetComplexRealVMAlwaysReal; keep those two
            // settings together when editing.
            mode20C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 20,
                M = 1,
                L = 8,
                S = 4,
                F = 1,
                K = 256,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "JESD204 mode 20 (C)"
            };

            // Value 35; 8 × 16 × 2 = 256 = 8 × 8 × 4, and F × K = 8 × 32 = 256.
            mode21C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 21,
                M = 8,
                L = 4,
                S = 2,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 21 (C)"
            };

            // Value 36; 2 × 12 × 2 = 48 = 3 × 8 × 2, and F × K = 3 × 256 = 768.
            mode22C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 22,
                M = 2,
                L = 2,
                S = 2,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 22 (C)"
            };

            // Value 37; 4 × 12 × 2 = 96 = 3 × 8 × 4, and F × K = 768.
            mode23C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 23,
                M = 4,
                L = 4,
                S = 2,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 23 (C)"
            };

            // Value 38; 8 × 12 × 2 = 192 = 3 × 8 × 8, and F × K = 768.
            mode24C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 24,
                M = 8,
                L = 8,
                S = 2,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 24 (C)"
            };

            // Value 39; 4 × 12 × 1 = 48 = 6 × 8 × 1, and F × K = 6 × 128 = 768.
            mode25C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 25,
                M = 4,
                L = 1,
                S = 1,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 25 (C)"
            };

            // Value 40; 4 × 12 × 2 = 96 = 6 × 8 × 2, and F × K = 768.
            mode26C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 26,
                M = 4,
                L = 2,
                S = 2,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 26 (C)"
            };

            // Value 41; 4 × 12 × 1 = 48 = 3 × 8 × 2. It has the same M and L as mode26C but half
            // its S and F, with K doubled.
            mode27C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 27,
                M = 4,
                L = 2,
                S = 1,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 27 (C)"
            };

            // Value 42; 8 × 12 × 2 = 192 = 6 × 8 × 4, and F × K = 6 × 128 = 768.
            mode28C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 28,
                M = 8,
                L = 4,
                S = 2,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 28 (C)"
            };

            // Value 43; 8 × 12 × 1 = 96 = 3 × 8 × 4, and F × K = 3 × 256 = 768.
            mode29C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 29,
                M = 8,
                L = 4,
                S = 1,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 29 (C)"
            };

            // Value 44; 4 × 16 × 2 = 128 = 4 × 8 × 4, and F × K = 4 × 64 = 256.
            mode30C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 30,
                M = 4,
                L = 4,
                S = 2,
                F = 4,
                K = 64,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 30 (C)"
            };

            // Value 45; 4 × 16 × 4 = 256 = 8 × 8 × 4, and F × K = 8 × 32 = 256.
            mode31C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 31,
                M = 4,
                L = 4,
                S = 4,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 31 (C)"
            };

            // Value 46; 4 × 12 × 4 = 192 = 6 × 8 × 4, and F × K = 6 × 128 = 768.
            mode32C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 32,
                M = 4,
                L = 4,
                S = 4,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 32 (C)"
            };

            // Value 47; 2 × 16 × 8 = 256 = 8 × 8 × 4. S of 8 is the table's largest, shared with
            // mode34C and mode36C.
            mode33C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 33,
                M = 2,
                L = 4,
                S = 8,
                F = 8,
                K = 32,
                HD = false,
                N = 16,
                Np = 16,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 33 (C)"
            };

            // Value 48; 2 × 12 × 8 = 192 = 6 × 8 × 4, and F × K = 768.
            mode34C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 34,
                M = 2,
                L = 4,
                S = 8,
                F = 6,
                K = 128,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 34 (C)"
            };

            // Value 49; 4 × 12 × 4 = 192 = 3 × 8 × 8, and F × K = 768.
            mode35C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 35,
                M = 4,
                L = 8,
                S = 4,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 35 (C)"
            };

            // Value 50, the last row; 2 × 12 × 8 = 192 = 3 × 8 × 8. A row appended after it would
            // receive 51.
            mode36C = new EvalBoardJesd204ModeParams(idIncVal++)
            {
                Mode = 36,
                M = 2,
                L = 8,
                S = 8,
                F = 3,
                K = 256,
                HD = false,
                N = 12,
                Np = 12,
                DataProtocol = Jesd204ProtocolEnum.C,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "JESD204 mode 36 (C)"
            };
        }

        /// <summary>
        /// Registers an entry and returns the same object, so a subclass can register a field and
        /// use it in one expression. Only entries passed here are seen by the lookup methods below.
        /// </summary>
        protected EvalBoardJesd204ModeParams AddMode(EvalBoardJesd204ModeParams p)
        {
            // Dictionary.Add throws ArgumentException when the key is already present. Registering
            // the same entry twice, or two entries with equal Id, fails rather than overwriting
            // the first.
            ModeMap.Add(p.Id, p);
            return p;
        }

        /// <summary>
        /// Returns a new list, so reordering or clearing it leaves ModeMap unchanged. An empty map
        /// gives an empty list.
        /// </summary>
        public List<EvalBoardJesd204ModeParams> GetAllModes()
        {
            // Sorts first by DataProtocol, in the order of the enum's underlying values, then by
            // Mode. The second key is needed because B and C reuse mode numbers. For example, with
            // mode5B, mode4B and mode4C registered, the B rows come out as 4 then 5, and mode4C
            // sits in the C group.
            return ModeMap.Values.OrderBy(t => t.DataProtocol).ThenBy(t => t.Mode).ToList();
        }

        /// <summary>
        /// Splits the registered entries on IsDualLink alone; DualLinkSelections is not consulted.
        /// Unlike GetAllModes, the result is not sorted and follows the dictionary's enumeration
        /// order.
        /// </summary>
        public List<EvalBoardJesd204ModeParams> GetModesAvailForLink(bool dualLinkOnly)
        {
            if (dualLinkOnly)
            {
                // As built, every table row has IsDualLink false, so this branch returns none of
                // them.
                return ModeMap.Values.Where(t => t.IsDualLink).ToList<EvalBoardJesd204ModeParams>();
            }
            else
            {
                // This branch returns every registered table row whose IsDualLink is still false
                // as built.
                return ModeMap.Values.Where(t => !t.IsDualLink).ToList<EvalBoardJesd204ModeParams>();
            }
        }

        /// <summary>
        /// Finds a registered entry from protocol plus M, L, S and F; K, N, Np and HD are not
        /// compared. Within each protocol no two table rows share M, L, S and F, but across
        /// protocols they can. For example, m 2, l 4, s 1, f 1 gives mode62B with B and mode12C
        /// with C.
        /// </summary>
        public EvalBoardJesd204ModeParams DetermineModeFromJESDParams(int m, int l, int s,  int f,
            Jesd204ProtocolEnum dataProtocol)
        {
            // A linear scan of the registered entries. If a subclass registers two entries with
            // equal values, FirstOrDefault returns whichever the dictionary enumerates first.
            var mode = ModeMap.Values.FirstOrDefault(t => t.DataProtocol == dataProtocol &&
               t.M == m && t.L == l && t.S == s && t.F == f);

            // No match, including an empty map, ends in a plain System.Exception rather than a
            // null result. That includes values of table rows that were never passed to AddMode.
            if (mode == null)
            {
                throw new Exception("JESD204 configuration not found.");
            }

            return mode;
        }

        /// <summary>
        /// Set only in the constructor, and the private setter keeps others from replacing it. The
        /// getter hands out the Dictionary itself, though, so entries can also be added or removed
        /// through it without AddMode.
        /// </summary>
        public Dictionary<int, EvalBoardJesd204ModeParams> ModeMap { get; private set; }
    }
}
