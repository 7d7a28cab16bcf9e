/*
 * Builds the table of JESD204 link modes the evaluation board code can offer, and exposes a
 * per-device subset of it. The abstract base constructor first creates all twenty-four parameter
 * objects into protected properties and only then allocates an empty ModeMap. Each derived
 * constructor runs afterwards and picks the modes its device supports with AddMode, which keys
 * them by Id. Some derived classes also replace the CalcComplexRealVM member on an object they
 * just added; this touches only that instance's copy, because every instance builds its own table.
 * Callers read the result through ModeMap or through GetAllModes, which returns the chosen modes
 * ordered by Mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DortaTor.IXNEBEX.EvalBoard.AD9172
{
    // ReSharper disable InconsistentNaming

    public abstract class EvalBoardDeviceModes
    {
        /// <summary>
        /// Runs before any derived constructor body, so the mode objects and the empty map both
        /// exist by the time a subclass calls AddMode; a subclass that adds nothing leaves ModeMap
        /// empty and GetAllModes then returns an empty list.
        /// </summary>
        public EvalBoardDeviceModes()
        {
            // The table is built while ModeMap is still null, so CreateModesTable may only assign
            // the modeNN properties; an AddMode call from inside it would throw
            // NullReferenceException.
            CreateModesTable();

            // Starts empty, so which modes end up here is decided only by the derived constructor.
            ModeMap = new Dictionary<int, EvalBoardJesd204ModeParams>();
        }

        /// <summary>
        /// Lookup from Id to parameters for the modes this device supports; the entries are created
        /// with constructor arguments 0 to 23 in the same order as their Mode values.
        /// </summary>
        public Dictionary<int, EvalBoardJesd204ModeParams> ModeMap { get; private set; }

        /// <summary>
        /// The twenty-four candidate modes, filled once per instance by CreateModesTable; protected
        /// so subclasses can pass them to AddMode and adjust them, while the private setter leaves
        /// the base class as the only place that replaces them.
        /// </summary>
        protected EvalBoardJesd204ModeParams mode00 { get; private set; }
        protected EvalBoardJesd204ModeParams mode01 { get; private set; }
        protected EvalBoardJesd204ModeParams mode02 { get; private set; }
        protected EvalBoardJesd204ModeParams mode03 { get; private set; }
        protected EvalBoardJesd204ModeParams mode04 { get; private set; }
        protected EvalBoardJesd204ModeParams mode05 { get; private set; }
        protected EvalBoardJesd204ModeParams mode06 { get; private set; }
        protected EvalBoardJesd204ModeParams mode07 { get; private set; }
        protected EvalBoardJesd204ModeParams mode08 { get; private set; }
        protected EvalBoardJesd204ModeParams mode09 { get; private set; }
        protected EvalBoardJesd204ModeParams mode10 { get; private set; }
        protected EvalBoardJesd204ModeParams mode11 { get; private set; }
        protected EvalBoardJesd204ModeParams mode12 { get; private set; }
        protected EvalBoardJesd204ModeParams mode13 { get; private set; }
        protected EvalBoardJesd204ModeParams mode14 { get; private set; }
        protected EvalBoardJesd204ModeParams mode15 { get; private set; }
        protected EvalBoardJesd204ModeParams mode16 { get; private set; }
        protected EvalBoardJesd204ModeParams mode17 { get; private set; }
        protected EvalBoardJesd204ModeParams mode18 { get; private set; }
        protected EvalBoardJesd204ModeParams mode19 { get; private set; }
        protected EvalBoardJesd204ModeParams mode20 { get; private set; }
        protected EvalBoardJesd204ModeParams mode21 { get; private set; }
        protected EvalBoardJesd204ModeParams mode22 { get; private set; }
        protected EvalBoardJesd204ModeParams mode23 { get; private set; }


        /// <summary>
        /// Returns a new list on each call, sorted by Mode rather than by insertion order, so for
        /// EvalBoardDeviceModesAD9175, which adds mode23 after mode17, the list still ends with
        /// mode23. Adding or removing items in the list leaves ModeMap unchanged, but the items are
        /// the same objects the map holds.
        /// </summary>
        public List<EvalBoardJesd204ModeParams> GetAllModes()
        {
            return ModeMap.Values.OrderBy((t) => t.Mode).ToList();
        }

        /// <summary>
        /// Registers a mode under its Id and hands the same object back, which lets a derived
        /// constructor chain an assignment such as AddMode(mode15).CalcComplexRealVM = ...; since
        /// the object is shared with the modeNN property and the map, the change shows in both.
        /// Dictionary.Add throws ArgumentException if the same Id is added twice.
        /// </summary>
        protected EvalBoardJesd204ModeParams AddMode(EvalBoardJesd204ModeParams p)
        {
            this.ModeMap.Add(p.Id, p);
            return p;
        }


        /// <summary>
        /// Creates one parameter object per mode. Every entry here keeps the JESD204
        /// octets-per-frame relation F = M × S × Np / (8 × L): mode00 gives 2 × 1 × 16 / (8 × 1) =
        /// 4 and mode12 gives 2 × 8 × 12 / (8 × 8) = 3. All entries also share K = 32, HD = true,
        /// IsDualLink = false and N no greater than Np.
        /// </summary>
        private void CreateModesTable()
        {
            // Post-incremented, so the constructor arguments run 0 to 23 in the order the entries
            // appear; inserting or reordering an entry shifts every later Id and with it the keys
            // derived classes get in ModeMap.
            Int32 modeId = 0;
            // Complex entries like this one pair IsComplex = true with
            // GetComplexRealVMAlwaysComplex and allow both link selections; the real-only entries
            // further down pair IsComplex = false with GetComplexRealVMAlwaysReal.
            mode00 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 0,
                M = 2,
                L = 1,
                S = 1,
                F = 4,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 375MHz"
            };
            // Doubling M from mode00 at the same frame size doubles the lane count: 4 × 1 × 16 /
            // (8 × 2) = 4.
            mode01 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 1,
                M = 4,
                L = 2,
                S = 1,
                F = 4,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Dual Chan - 375MHz"
            };
            // Six converters on three lanes keep F at 4: 6 × 1 × 16 / (8 × 3) = 4.
            mode02 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 2,
                M = 6,
                L = 3,
                S = 1,
                F = 4,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Triple Chan - 375MHz"
            };
            // Spreading mode00's two converters over two lanes halves the frame: 2 × 1 × 16 / (8 ×
            // 2) = 2.
            mode03 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 3,
                M = 2,
                L = 2,
                S = 1,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 750MHz"
            };
            mode04 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 4,
                M = 4,
                L = 4,
                S = 1,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Dual Chan - 750MHz"
            };
            // With Np = 12 on one lane the frame shrinks to 2 × 1 × 12 / 8 = 3 octets.
            mode05 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 5,
                M = 2,
                L = 1,
                S = 1,
                F = 3,
                K = 32,
                HD = true,
                N = 12,
                Np = 12,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 500MHz (12b)"
            };
            mode06 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 6,
                M = 4,
                L = 2,
                S = 1,
                F = 3,
                K = 32,
                HD = true,
                N = 12,
                Np = 12,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Dual Chan - 500MHz (12b)"
            };
            // Four converters on a single lane give the largest frame in the table, F = 4 × 1 × 16
            // / 8 = 8.
            mode07 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 7,
                M = 4,
                L = 1,
                S = 1,
                F = 8,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Dual Chan - 187MHz"
            };
            // mode08 and mode09 share M, L, N and Desc and differ only in S and F: doubling S from
            // 1 to 2 doubles F from 1 to 2 with the lane count fixed. Desc therefore does not
            // identify an entry; the pairs 10/11, 13/14, 15/16, 18/19 and 20/21 share descriptions
            // too.
            mode08 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 8,
                M = 2,
                L = 4,
                S = 1,
                F = 1,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 1500M"
            };
            mode09 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 9,
                M = 2,
                L = 4,
                S = 2,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 1500M"
            };


            // First real-only entry. Every eight-lane entry in the table (modes 10 to 12, 15 to
            // 17, 20 and 21) is limited to SingleDualLink.SINGLE, while every entry with fewer
            // lanes allows BOTH.
            mode10 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 10,
                M = 2,
                L = 8,
                S = 2,
                F = 1,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 3000MHz"
            };
            mode11 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 11,
                M = 2,
                L = 8,
                S = 4,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 3000MHz"
            };
            // Besides mode17, the only real eight-lane entry with Np = 12; S = 8 then gives F = 2
            // × 8 × 12 / (8 × 8) = 3.
            mode12 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 12,
                M = 2,
                L = 8,
                S = 8,
                F = 3,
                K = 32,
                HD = true,
                N = 12,
                Np = 12,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 4000MHz (12b)"
            };

            // Matches mode08 except that N is 11 while Np stays 16. F follows Np, not N: 2 × 1 ×
            // 16 / (8 × 4) = 1, so N and Np are separate inputs and must be set independently.
            mode13 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 13,
                M = 2,
                L = 4,
                S = 1,
                F = 1,
                K = 32,
                HD = true,
                N = 11,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 1500MHz (11b)"
            };
            mode14 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 14,
                M = 2,
                L = 4,
                S = 2,
                F = 2,
                K = 32,
                HD = true,
                N = 11,
                Np = 16,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 1500MHz (11b)"
            };
            mode15 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 15,
                M = 2,
                L = 8,
                S = 2,
                F = 1,
                K = 32,
                HD = true,
                N = 11,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 3000MHz (11b)"
            };
            mode16 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 16,
                M = 2,
                L = 8,
                S = 4,
                F = 2,
                K = 32,
                HD = true,
                N = 11,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 3000MHz (11b)"
            };
            // N = 11 with Np = 12 gives the same frame as mode12, 2 × 8 × 12 / (8 × 8) = 3.
            mode17 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 17,
                M = 2,
                L = 8,
                S = 8,
                F = 3,
                K = 32,
                HD = true,
                N = 11,
                Np = 12,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 3400MHz (11b)"
            };

            // Modes 18 to 21 use a single converter and are real-only; 18 and 19 fit on four lanes
            // and allow both link selections, 20 and 21 use eight and are single-link only.
            mode18 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 18,
                M = 1,
                L = 4,
                S = 2,
                F = 1,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 300MHz"
            };
            mode19 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 19,
                M = 1,
                L = 4,
                S = 4,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 300MHz"
            };
            mode20 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 20,
                M = 1,
                L = 8,
                S = 4,
                F = 1,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 6000MHz"
            };
            mode21 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 21,
                M = 1,
                L = 8,
                S = 8,
                F = 2,
                K = 32,
                HD = true,
                N = 16,
                Np = 16,
                IsDualLink = false,
                IsComplex = false,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.SINGLE,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysReal,
                Desc = "Single Chan - 6000MHz"
            };




            // mode22 and mode23 are identical except for N (12 against 11) and Desc; with Np = 12
            // in both they share the frame F = 2 × 4 × 12 / (8 × 4) = 3.
            mode22 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 22,
                M = 2,
                L = 4,
                S = 4,
                F = 3,
                K = 32,
                HD = true,
                N = 12,
                Np = 12,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 2000MHz (12b)"
            };
            mode23 = new EvalBoardJesd204ModeParams(modeId++)
            {
                Mode = 23,
                M = 2,
                L = 4,
                S = 4,
                F = 3,
                K = 32,
                HD = true,
                N = 11,
                Np = 12,
                IsDualLink = false,
                IsComplex = true,
                CalcNumDacs = EvalBoardJesd204ModeParams.NumDacsBasedOnSingleOrDualLinkAndRealOrComplex,
                DualLinkSelections = SingleDualLink.BOTH,
                CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVMAlwaysComplex,
                Desc = "Single Chan - 2000MHz (11b)"
            };



        }
    }

    /// <summary>
    /// Offers only modes 0, 3 and 5, all with M = 2 and one or two lanes; GetAllModes returns them
    /// in that order.
    /// </summary>
    public class EvalBoardDeviceModesAD9171 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9171()
        {
            AddMode(mode00);
            AddMode(mode03);
            AddMode(mode05);
        }
    }

    /// <summary>
    /// Takes the shared complex modes 0 to 9 plus modes 13 to 17 and 23, leaving out 10 to 12 and
    /// 18 to 22.
    /// </summary>
    public class EvalBoardDeviceModesAD9175 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9175()
        {
            AddMode(mode00);
            AddMode(mode01);
            AddMode(mode02);
            AddMode(mode03);
            AddMode(mode04);
            AddMode(mode05);
            AddMode(mode06);
            AddMode(mode07);
            AddMode(mode08);
            AddMode(mode09);
            
            AddMode(mode13);
            AddMode(mode14);

            // The returned objects are this instance's own mode15 and mode16, so swapping
            // GetComplexRealVMAlwaysReal for GetComplexRealVM here changes only this device's
            // entries; mode17 below is added unchanged and keeps AlwaysReal.
            AddMode(mode15).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;
            AddMode(mode16).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;


            AddMode(mode17);

            AddMode(mode23);
        }
    }


    /// <summary>
    /// Holds the same selection and the same CalcComplexRealVM replacements as
    /// EvalBoardDeviceModesAD9174: modes 0 to 12 and 18 to 22, none of modes 13 to 17 or 23.
    /// </summary>
    public class EvalBoardDeviceModes_AD9176 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModes_AD9176()
        {
            AddMode(mode00);
            AddMode(mode01);
            AddMode(mode02);
            AddMode(mode03);
            AddMode(mode04);
            AddMode(mode05);
            AddMode(mode06);
            AddMode(mode07);
            AddMode(mode08);
            AddMode(mode09);

            // The three eight-lane real modes get GetComplexRealVM in place of
            // GetComplexRealVMAlwaysReal; the real modes 18 to 21 added below keep AlwaysReal.
            AddMode(mode10).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;
            AddMode(mode11).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;
            AddMode(mode12).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;

            AddMode(mode18);
            AddMode(mode19);
            AddMode(mode20);
            AddMode(mode21);
            AddMode(mode22);
        }
    }
    /// <summary>
    /// Same selection and overrides as EvalBoardDeviceModes_AD9176, so a change meant for both has
    /// to be made in each constructor.
    /// </summary>
    public class EvalBoardDeviceModesAD9174 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9174()
        {
            AddMode(mode00);
            AddMode(mode01);
            AddMode(mode02);
            AddMode(mode03);
            AddMode(mode04);
            AddMode(mode05);
            AddMode(mode06);
            AddMode(mode07);
            AddMode(mode08);
            AddMode(mode09);

            AddMode(mode10).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;
            AddMode(mode11).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;
            AddMode(mode12).CalcComplexRealVM = EvalBoardJesd204ModeParams.GetComplexRealVM;

            AddMode(mode18);
            AddMode(mode19);
            AddMode(mode20);
            AddMode(mode21);
            AddMode(mode22);
        }
    }

    /// <summary>
    /// Lists modes 13 to 17 like EvalBoardDeviceModesAD9175 but without mode23, and adds mode15 and
    /// mode16 without the CalcComplexRealVM replacement, so here they keep
    /// GetComplexRealVMAlwaysReal.
    /// </summary>
    public class EvalBoardDeviceModesAD9173 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9173()
        {
            AddMode(mode00);
            AddMode(mode01);
            AddMode(mode02);
            AddMode(mode03);
            AddMode(mode04);
            AddMode(mode05);
            AddMode(mode06);
            AddMode(mode07);
            AddMode(mode08);
            AddMode(mode09);

            AddMode(mode13);
            AddMode(mode14);
            AddMode(mode15);
            AddMode(mode16);
            AddMode(mode17);
        }
    }

    /// <summary>
    /// Differs from EvalBoardDeviceModesAD9174 by leaving out mode22 and by adding modes 10 to 12
    /// unchanged.
    /// </summary>
    public class EvalBoardDeviceModesAD9172 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9172()
        {
            AddMode(mode00);
            AddMode(mode01);
            AddMode(mode02);
            AddMode(mode03);
            AddMode(mode04);
            AddMode(mode05);
            AddMode(mode06);
            AddMode(mode07);
            AddMode(mode08);
            AddMode(mode09);

            // No replacement follows these calls, so CalcComplexRealVM stays
            // GetComplexRealVMAlwaysReal for modes 10 to 12 on this device.
            AddMode(mode10);
            AddMode(mode11);
            AddMode(mode12);

            AddMode(mode18);
            AddMode(mode19);
            AddMode(mode20);
            AddMode(mode21);
        }
    }

    // ReSharper restore InconsistentNaming
}
