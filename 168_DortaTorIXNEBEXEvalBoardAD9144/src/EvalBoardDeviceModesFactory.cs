/*
 * Turns an eval board display name into a device subclass whose constructor loads that device's
 * mode table. Callers reach it through one shared factory object: GetInstance creates the object
 * on its first call and returns the same object afterwards. CreateEvalBoardDeviceModes builds a
 * new table object on every call, so a table is never shared between two results. The five
 * subclasses differ only in N, Np and the mode numbers and field values they add.
 */
using System;
using DortaTor.Csa;

namespace DortaTor.IXNEBEX.EvalBoard.AD9144
{
    public class EvalBoardDeviceModesFactory
    {
        /// <summary>
        /// Stays null until the first GetInstance call creates the factory.
        /// </summary>
        private static EvalBoardDeviceModesFactory instance;

        /// <summary>
        /// Being private, this leaves GetInstance as the only way to get a factory.
        /// </summary>
        private EvalBoardDeviceModesFactory()
        {
            // hide constructor for singleton
        }

        public static EvalBoardDeviceModesFactory GetInstance()
        {
            if (instance == null)
            {
                instance = new EvalBoardDeviceModesFactory();
            }
            return instance;
        }

        public EvalBoardDeviceModes CreateEvalBoardDeviceModes(string evalBoardDisplayName)
        {
            // Only one leading "*" is removed, so "*AD9144" becomes "AD9144". The Length check
            // keeps a lone "*" from becoming an empty string; that name matches nothing and
            // reaches the exception. A null name throws NullReferenceException here from the
            // Length access.
            if (evalBoardDisplayName.Length > 1 && evalBoardDisplayName.StartsWithOrdinal("*", true))
            {
                // Remove "*" version of name in case that was used with AD9144
                evalBoardDisplayName = evalBoardDisplayName.Substring(1);
            }
            // Both "AD9144" and "AD80314" get the AD9144 table.
            if (evalBoardDisplayName.EqualsIgnoreCase("AD9144") ||
                evalBoardDisplayName.EqualsIgnoreCase("AD80314"))
            {
                return new EvalBoardDeviceModesAD9144();
            }
            if (evalBoardDisplayName.EqualsIgnoreCase("AD9135"))
            {
                return new EvalBoardDeviceModesAD9135();
            }
            if (evalBoardDisplayName.EqualsIgnoreCase("AD9136"))
            {
                return new EvalBoardDeviceModesAD9136();
            }
            if (evalBoardDisplayName.EqualsIgnoreCase("AD9152"))
            {
                return new EvalBoardDeviceModesAD9152();
            }
            if (evalBoardDisplayName.EqualsIgnoreCase("AD9154"))
            {
                return new EvalBoardDeviceModesAD9154();
            }
            // The message shows the name after any "*" was stripped, so "*AD9999" reports
            // "AD9999".
            throw new ArgumentException("Unknown eval board: " + evalBoardDisplayName);
        }
    }

    /// <summary>
    /// Modes 8 to 10 are dual-link capable and 11 to 13 are not, so GetModesAvailForLink(true)
    /// returns three of the six records.
    /// </summary>
    class EvalBoardDeviceModesAD9136 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9136()
        {
            N = 16;
            Np = 16;

            // Each key given to Add is also given to the record constructor, which keeps every
            // ModeMap key equal to its record's Mode; Add throws if a key repeats. In every entry
            // of these tables, F = 1 goes with HD = true and K = {32}, while F of 2 or 4 goes with
            // HD = false and K = {16, 32}.
            ModeMap.Add(8, new EvalBoardJesd204ModeParams(8) { M = 1, L = 4, S = 2, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            ModeMap.Add(11, new EvalBoardJesd204ModeParams(11) { M = 2, L = 8, S = 2, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(12, new EvalBoardJesd204ModeParams(12) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(13, new EvalBoardJesd204ModeParams(13) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
        }
    }


    /// <summary>
    /// This table has the same six modes and field values as the AD9136 table; only N differs, 11
    /// here instead of 16.
    /// </summary>
    class EvalBoardDeviceModesAD9135 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9135()
        {
            N = 11;
            Np = 16;

            ModeMap.Add(8, new EvalBoardJesd204ModeParams(8) { M = 1, L = 4, S = 2, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });

            ModeMap.Add(11, new EvalBoardJesd204ModeParams(11) { M = 2, L = 8, S = 2, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(12, new EvalBoardJesd204ModeParams(12) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(13, new EvalBoardJesd204ModeParams(13) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
        }
    }

    /// <summary>
    /// This table matches the AD9144 table entry for entry: modes 0 to 7, 9 and 10, with no mode 8.
    /// Modes 0 to 3 are not dual-link capable; 4 to 7, 9 and 10 are.
    /// </summary>
    class EvalBoardDeviceModesAD9154 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9154()
        {
            N = 16;
            Np = 16;

            ModeMap.Add(0, new EvalBoardJesd204ModeParams(0) { M = 4, L = 8, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(1, new EvalBoardJesd204ModeParams(1) { M = 4, L = 8, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(2, new EvalBoardJesd204ModeParams(2) { M = 4, L = 4, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(3, new EvalBoardJesd204ModeParams(3) { M = 4, L = 2, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(4, new EvalBoardJesd204ModeParams(4) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(5, new EvalBoardJesd204ModeParams(5) { M = 2, L = 4, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(6, new EvalBoardJesd204ModeParams(6) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(7, new EvalBoardJesd204ModeParams(7) { M = 2, L = 1, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
        }
    }

    /// <summary>
    /// All six modes here have IsDualLinkCapable false, so GetModesAvailForLink(true) returns an
    /// empty list and GetModesAvailForLink(false) returns all six.
    /// </summary>
    class EvalBoardDeviceModesAD9152 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9152()
        {
            N = 16;
            Np = 16;

            // M, L, S, F, K and HD match the same-numbered AD9144 modes; only the dual-link flag
            // differs.
            ModeMap.Add(4, new EvalBoardJesd204ModeParams(4) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(5, new EvalBoardJesd204ModeParams(5) { M = 2, L = 4, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(6, new EvalBoardJesd204ModeParams(6) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(7, new EvalBoardJesd204ModeParams(7) { M = 2, L = 1, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
        }
    }

    /// <summary>
    /// This table also serves "AD80314" and names with one leading "*".
    /// </summary>
    class EvalBoardDeviceModesAD9144 : EvalBoardDeviceModes
    {
        public EvalBoardDeviceModesAD9144()
        {
            N = 16;
            Np = 16;

            // No two entries share the same M, L, S and F, so DetermineModeFromJESDParams finds at
            // most one record. For example, (2, 4, 1, 1) returns mode 4, while (1, 4, 2, 1)
            // returns null because that set appears only as mode 8 in the AD9135 and AD9136
            // tables.
            ModeMap.Add(0, new EvalBoardJesd204ModeParams(0) { M = 4, L = 8, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = false });
            ModeMap.Add(1, new EvalBoardJesd204ModeParams(1) { M = 4, L = 8, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(2, new EvalBoardJesd204ModeParams(2) { M = 4, L = 4, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(3, new EvalBoardJesd204ModeParams(3) { M = 4, L = 2, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = false });
            ModeMap.Add(4, new EvalBoardJesd204ModeParams(4) { M = 2, L = 4, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            ModeMap.Add(5, new EvalBoardJesd204ModeParams(5) { M = 2, L = 4, S = 2, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(6, new EvalBoardJesd204ModeParams(6) { M = 2, L = 2, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(7, new EvalBoardJesd204ModeParams(7) { M = 2, L = 1, S = 1, F = 4, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
            ModeMap.Add(9, new EvalBoardJesd204ModeParams(9) { M = 1, L = 2, S = 1, F = 1, K = new int[] { 32 }, HD = true, IsDualLinkCapable = true });
            // Mode 8 is missing from this table, so GetParams(8) throws KeyNotFoundException.
            ModeMap.Add(10, new EvalBoardJesd204ModeParams(10) { M = 1, L = 1, S = 1, F = 2, K = new int[] { 16, 32 }, HD = false, IsDualLinkCapable = true });
        }
    }
}
