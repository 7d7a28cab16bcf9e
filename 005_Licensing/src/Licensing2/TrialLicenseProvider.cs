/*
 * Runs three timer-driven trial checks (an expiry date, a count of days in use, and a launch
 * count) together with a LicenseManager hook, a License subclass, interop structs and an RSA key
 * holder. Each check callback takes the shared ixX9qfG0u4F lock, updates and persists its state
 * through oJi9ILbG415, and compares it with a limit from its settings object. Once past the limit,
 * an instance increments counter.YsW9nRUkHtk one time and tests whether the counter meets the
 * zh793mYEi4s rule. If it does, the callback calls the host-service actions, disposes its own
 * timer, and may show a message with tokens filled in. When xRE93jiGjOM is set, it then calls
 * Fte9IPKSWVm and mJA9IBV7aNy.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Licensing2
{
    internal partial class TrialLicenseProvider : LicenseProvider
    {
        private partial class ExpiryCheck
        {
            /// <summary>
            /// Timer callback; the state argument is ignored. The stored date
            /// tEw90vTDgen.clq9arWhRMf is raised to the current time only when now has reached or
            /// passed it, so it holds the later of the two. If the stored date is tomorrow and the
            /// clock is set back a week, it stays at tomorrow, and the limit test below still sees
            /// the later value.
            /// </summary>
            internal void CheckExpiry(object state)
            {
                // ixX9qfG0u4F is the same lock that DaysUsageCheck and LaunchCountCheck take, so
                // the three callbacks never update state or the counter at the same time; the
                // finally block always releases it.
                Monitor.Enter(ixX9qfG0u4F);
                try
                {
                    if (DateTime.Compare(DateTime.Now, tEw90vTDgen.clq9arWhRMf) >= 0)
                    {
                        tEw90vTDgen.clq9arWhRMf = DateTime.Now;
                        // Persists the raised date right away, so the forward-only value carries
                        // over to later runs.
                        oJi9ILbG415(ref tEw90vTDgen, odl90d1do8U, true, null);
                    }
                    // qVN93xo8Txc is the limit date; reaching it exactly counts as expired.
                    if (tEw90vTDgen.clq9arWhRMf >= uaW900qpPXA.qVN93xo8Txc)
                    {
                        // rlB90nFsS9n makes each instance add to the counter only once, even
                        // though its timer keeps firing while the limit stays exceeded.
                        if (rlB90nFsS9n == false)
                        {
                            counter.YsW9nRUkHtk++;
                            rlB90nFsS9n = true;
                        }
                        // With zh793mYEi4s true, enforcement waits until YsW9nRUkHtk reaches
                        // nYR9n4ak4QT. For example, with nYR9n4ak4QT at 2, a first increment to 1
                        // does nothing, and a later increment to 2 runs the block. With it false,
                        // any nonzero count is enough.
                        if ((uaW900qpPXA.zh793mYEi4s == true && counter.nYR9n4ak4QT <= counter.YsW9nRUkHtk) ||
                           (uaW900qpPXA.zh793mYEi4s == false && counter.YsW9nRUkHtk > 0))
                        {
                            // The empty catch keeps any failure in the enforcement steps from
                            // leaving the callback; the lock is still released by the finally.
                            try
                            {
                                // PP893aHuSuI chooses which of the two action codes is passed to
                                // daZ9dNZUXnp.
                                if (uaW900qpPXA != null && uaW900qpPXA.PP893aHuSuI)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)12);
                                }
                                else
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)3);
                                }
                                // The protection kind chooses the handler for the s6w9dZ3KD48()
                                // result: hIE9dOpn9ar for HDD and JY89dEDdY7R for
                                // ExternalAssembly. Other kinds skip both.
                                if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.HDD)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().hIE9dOpn9ar(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                                }
                                if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.ExternalAssembly)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().JY89dEDdY7R(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                                }
                                // Disposing the timer stops it from scheduling more checks after
                                // enforcement has begun.
                                ExpiryTimer.Dispose();
                                // o9u93ccAEbg gates the message. Its text EBt93VQo30q has one
                                // token replaced by the limit date and another by the current
                                // time, both formatted with DateTime.ToString in the current
                                // culture.
                                if (uaW900qpPXA.o9u93ccAEbg)
                                {
                                    string piMessage = uaW900qpPXA.EBt93VQo30q;
                                    piMessage = piMessage.Replace(ReplacementTokens.Bls9a84HSng, uaW900qpPXA.qVN93xo8Txc.ToString());
                                    piMessage = piMessage.Replace(ReplacementTokens.ygx9a9BD9BA, DateTime.Now.ToString());
                                    // When xRE93jiGjOM is set, these steps run before the message
                                    // is shown. Errors from Fte9IPKSWVm are ignored, and
                                    // MainWindowHandle is IntPtr.Zero when the process has no main
                                    // window.
                                    if (uaW900qpPXA.xRE93jiGjOM)
                                    {
                                        if (Vrv96yNo8ig == true)
                                        {
                                            // The new timer fires first after oGD96EEhMtL and then
                                            // every 30000 ms. It is kept in the static Ggu90UmAE8I
                                            // so the reference stays alive; an unreferenced
                                            // System.Threading.Timer can be collected.
                                            TimerCallbackHost.Ggu90UmAE8I = new Timer(new TimerCallback(new TimerCallbackHost().pWo90QbDH19), null,
                                                                oGD96EEhMtL, 30000);
                                        }
                                        try
                                        {
                                            Fte9IPKSWVm(
                                                Process.GetCurrentProcess().MainWindowHandle,
                                                 false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // ShowMessage runs while the lock is still held, so the other
                                    // two checks wait on ixX9qfG0u4F until it returns.
                                    ShowMessage(piMessage);
                                }
                                // This call also depends only on xRE93jiGjOM, so it runs whether
                                // or not a message was shown. Its exceptions are ignored, and the
                                // return still passes through the finally that releases the lock.
                                if (uaW900qpPXA.xRE93jiGjOM)
                                {
                                    try
                                    {
                                        mJA9IBV7aNy(gNL9I421EN5(), 1);
                                    }
                                    catch
                                    {
                                    }
                                    return;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(ixX9qfG0u4F);
                }
            }
        }
        /// <summary>
        /// Counts whole days of use in usageState.K4d9aXbBeA6, measured from the last recorded date
        /// QSR9a2xVsVF, and enforces once the count exceeds settings.Yj193EaMUti.
        /// </summary>
        private class DaysUsageCheck
        {
            /// <summary>
            /// Static slot that DisposeDaysTimer clears to null.
            /// </summary>
            internal static DaysUsageCheck DaysCurrent;
            internal Timer UsageTimer;
            private LicenseSettings settings;
            private UsageState usageState;
            internal ActivationCounter counter;
            /// <summary>
            /// Set after the first increment of counter.YsW9nRUkHtk, so this instance adds at most
            /// one to it.
            /// </summary>
            private bool counted;
            /// <summary>
            /// Passed to oJi9ILbG415 as the type argument whenever usageState is persisted.
            /// </summary>
            private Type stateType;
            private byte[] primaryBytes;
            private byte[] secondaryBytes;
            /// <summary>
            /// The byte arrays are first set to empty and then replaced by the arguments, so they
            /// hold whatever the caller passed, null included. UsageTimer and counter are not set
            /// here, and both must be assigned before the timer fires because CheckUsageDays
            /// dereferences them.
            /// </summary>
            public DaysUsageCheck(LicenseSettings settings, UsageState usageState,
                                        Type stateType, byte[] primaryBytes, byte[] secondaryBytes)
            {
                this.primaryBytes = new byte[0];
                this.secondaryBytes = new byte[0];
                this.settings = settings;
                this.usageState = usageState;
                this.stateType = stateType;
                this.primaryBytes = primaryBytes;
                this.secondaryBytes = secondaryBytes;
            }
            /// <summary>
            /// Safe to call when UsageTimer is null. It does not take the lock, so a callback that
            /// is already running may still finish.
            /// </summary>
            public void DisposeDaysTimer()
            {
                if (UsageTimer != null) UsageTimer.Dispose();
                DaysCurrent = null;
            }
            internal void CheckUsageDays(object state)
            {
                Monitor.Enter(ixX9qfG0u4F);
                try
                {
                    int previousDays;
                    previousDays = usageState.K4d9aXbBeA6;
                    // previousDays equals the stored count, so this test is true whenever the
                    // whole-day gap between now and QSR9a2xVsVF is nonzero, in either direction.
                    if (
                        previousDays !=
                        usageState.K4d9aXbBeA6 +
                        Math.Abs(DateTime.Now.Subtract(usageState.QSR9a2xVsVF).Days))
                    {
                        DateTime now = DateTime.Now;
                        // Days are added only when now is after the stored date. For a stored date
                        // of the 10th at midnight and a current time of the 13th at 09:00, Days is
                        // 3 and the count grows by 3. If the clock went back a day or more,
                        // nothing is added, but the date below is still reset.
                        if (now.CompareTo(usageState.QSR9a2xVsVF)
                            > 0)
                        {
                            usageState.K4d9aXbBeA6 +=
                                Math.Abs(DateTime.Now.Subtract(usageState.QSR9a2xVsVF).Days);
                        }
                        now = DateTime.Now;
                        // The new stored date is today at midnight, so the next gap is measured
                        // from the start of the day and partial days are not counted twice.
                        DateTime today = new DateTime(
                            now.Year,
                            DateTime.Now.Month,
                            DateTime.Now.Day);
                        usageState.QSR9a2xVsVF = today;
                        // The updated count goes to the host service before the state is
                        // persisted.
                        HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().Eux9dLg2uru(
                            usageState.K4d9aXbBeA6);
                        oJi9ILbG415(ref usageState,
                                           stateType,
                                           true, null);
                    }
                    // The comparison is strict. With a limit of 30, day 30 passes and day 31
                    // triggers enforcement.
                    if (usageState.K4d9aXbBeA6 >
                        settings.Yj193EaMUti)
                    {
                        if (counted == false)
                        {
                            counter.YsW9nRUkHtk++;
                            counted = true;
                        }
                        // This uses the same counter rule as the expiry check, driven by
                        // settings.zh793mYEi4s and nYR9n4ak4QT.
                        if ((settings.zh793mYEi4s == true &&
                             counter.nYR9n4ak4QT <= counter.YsW9nRUkHtk) ||
                            (settings.zh793mYEi4s == false &&
                             counter.YsW9nRUkHtk > 0))
                        {
                            // Failures in the enforcement steps are swallowed here, as in the
                            // expiry check.
                            try
                            {
                                if (settings != null && settings.PP893aHuSuI)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)12);
                                }
                                else
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)3);
                                }
                                if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.HDD)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().hIE9dOpn9ar(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                                }
                                if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.ExternalAssembly)
                                {
                                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().JY89dEDdY7R(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                                }
                                // Stops further day checks from this timer.
                                UsageTimer.Dispose();
                                // tVa93DqTIJN gates the message qgl93ADtLYk. Its three tokens
                                // become days used, the day limit and days remaining. Remaining is
                                // clamped at zero, so a limit of 30 with 33 days used shows 0, not
                                // -3.
                                if (settings.tVa93DqTIJN)
                                {
                                    int remaining;
                                    remaining = settings.Yj193EaMUti - usageState.K4d9aXbBeA6;
                                    if (remaining < 0) remaining = 0;
                                    string piMessage =
                                        settings.qgl93ADtLYk;
                                    piMessage = piMessage.Replace(
                                        ReplacementTokens.MB696T9h2Lu,
                                        usageState.K4d9aXbBeA6.ToString());
                                    piMessage = piMessage.Replace(
                                        ReplacementTokens.Fcb96zs8Om0,
                                        settings.Yj193EaMUti.ToString());
                                    piMessage = piMessage.Replace(
                                        ReplacementTokens.ufc965obdyj,
                                        remaining.ToString());
                                    // Same 30-second timer and Fte9IPKSWVm step as the expiry
                                    // check, and it runs only when xRE93jiGjOM is set.
                                    if (settings.xRE93jiGjOM)
                                    {
                                        if (Vrv96yNo8ig == true)
                                        {
                                            TimerCallbackHost.Ggu90UmAE8I = new Timer(new TimerCallback(new TimerCallbackHost().pWo90QbDH19), null,
                                                                oGD96EEhMtL, 30000);
                                        }
                                        try
                                        {
                                            Fte9IPKSWVm(
                                                Process.GetCurrentProcess().MainWindowHandle,
                                                 false);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    ShowMessage(piMessage);
                                }
                                // Runs after any message, and only when xRE93jiGjOM is set; the
                                // return leaves through the finally.
                                if (settings.xRE93jiGjOM)
                                {
                                    try
                                    {
                                        mJA9IBV7aNy(gNL9I421EN5(), 1);
                                    }
                                    catch
                                    {
                                    }
                                    return;
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(ixX9qfG0u4F);
                }
            }
        }
        /// <summary>
        /// Counts launches in usageState.yAr9a7Z0xJh and enforces once the count reaches
        /// settings.rFX93iSr7Eo.
        /// </summary>
        private class LaunchCountCheck
        {
            /// <summary>
            /// Static slot that DisposeLaunchTimer clears to null.
            /// </summary>
            internal static LaunchCountCheck LaunchCurrent;
            internal Timer LaunchTimer;
            private LicenseSettings settings;
            private UsageState usageState;
            internal ActivationCounter counter;
            /// <summary>
            /// Ensures this instance increments counter.YsW9nRUkHtk only once.
            /// </summary>
            private bool counted;
            private Type stateType;
            private byte[] primaryBytes;
            private byte[] secondaryBytes;
            /// <summary>
            /// Safe to call when LaunchTimer is null; it does not take ixX9qfG0u4F.
            /// </summary>
            public void DisposeLaunchTimer()
            {
                if (LaunchTimer != null) LaunchTimer.Dispose();
                LaunchCurrent = null;
            }

            /// <summary>
            /// As with DaysUsageCheck, LaunchTimer and counter must be assigned by the caller
            /// before CheckLaunchCount runs.
            /// </summary>
            public LaunchCountCheck(LicenseSettings settings, UsageState usageState,
                                       Type stateType, byte[] primaryBytes, byte[] secondaryBytes)
            {
                this.primaryBytes = new byte[0];
                this.secondaryBytes = new byte[0];
                this.settings = settings;
                this.usageState = usageState;
                this.stateType = stateType;
                this.primaryBytes = primaryBytes;
                this.secondaryBytes = secondaryBytes;
            }
            internal void CheckLaunchCount(object state)
            {
                Monitor.Enter(ixX9qfG0u4F);
                try
                {
                    // Every call adds one launch. The new count is reported through ayy9SqMn74p
                    // and persisted before it is compared, so a failure later on does not undo the
                    // increment.
                    usageState.yAr9a7Z0xJh++;
                    HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().ayy9SqMn74p(usageState.yAr9a7Z0xJh);
                    oJi9ILbG415(ref usageState, stateType,
                                       true, null);
                    // This test is inclusive, unlike the strict day limit. With a limit of 5, the
                    // fifth call triggers enforcement.
                    if (usageState.yAr9a7Z0xJh >= settings.rFX93iSr7Eo)
                    {
                        if (counted == false)
                        {
                            counter.YsW9nRUkHtk++;
                            counted = true;
                        }
                        if ((settings.zh793mYEi4s == true &&
                             counter.nYR9n4ak4QT <= counter.YsW9nRUkHtk) ||
                            (settings.zh793mYEi4s == false &&
                             counter.YsW9nRUkHtk > 0))
                        {
                            // Unlike the other two checks, this block has no catch-all. An
                            // exception from these calls leaves the method once the finally has
                            // released the lock.
                            if (settings != null && settings.PP893aHuSuI)
                            {
                                HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)12);
                            }
                            else
                            {
                                HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().daZ9dNZUXnp((ProtectionAction.IKWuFP4jwy3QNwpjRtf)3);
                            }
                            if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.HDD)
                            {
                                HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().hIE9dOpn9ar(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                            }
                            if (HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().yQR9dH1tM3O() == ProtectionContext.ProtectionKind.ExternalAssembly)
                            {
                                HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().JY89dEDdY7R(HostServices.xc8Wxk4avIaGDEsbCvV.SVE9wD979yS().s6w9dZ3KD48());
                            }
                            // Stops further launch checks from this timer.
                            LaunchTimer.Dispose();
                            // EQT93s0W4PD gates the message MR293BSsLmA. Its tokens become
                            // launches used, the launch limit and launches remaining, clamped at
                            // zero.
                            if (settings.EQT93s0W4PD)
                            {
                                int remaining;
                                remaining = settings.rFX93iSr7Eo - usageState.yAr9a7Z0xJh;
                                if (remaining < 0) remaining = 0;
                                string piMessage = settings.MR293BSsLmA;
                                piMessage = piMessage.Replace(
                                    ReplacementTokens.YkQ9aqtgvAo,
                                    usageState.yAr9a7Z0xJh.ToString());
                                piMessage = piMessage.Replace(
                                    ReplacementTokens.qBe9a6oSPdk,
                                    settings.rFX93iSr7Eo.ToString());
                                piMessage = piMessage.Replace(
                                    ReplacementTokens.UpS96GqCx9t,
                                    remaining.ToString());
                                // Same 30-second timer and Fte9IPKSWVm step as the other checks;
                                // its errors are ignored.
                                if (settings.xRE93jiGjOM)
                                {
                                    if (Vrv96yNo8ig == true)
                                    {
                                        TimerCallbackHost.Ggu90UmAE8I = new Timer(new TimerCallback(new TimerCallbackHost().pWo90QbDH19), null,
                                                            oGD96EEhMtL, 30000);
                                    }
                                    try
                                    {
                                        Fte9IPKSWVm(
                                            Process.GetCurrentProcess().MainWindowHandle,
                                            false);
                                    }
                                    catch
                                    {
                                    }
                                }
                                ShowMessage(piMessage);
                            }
                            // The final mJA9IBV7aNy call is wrapped on its own so its failure is
                            // ignored.
                            if (settings.xRE93jiGjOM)
                            {
                                try
                                {
                                    mJA9IBV7aNy(gNL9I421EN5(), 1);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(ixX9qfG0u4F);
                }
            }
        }
        /// <summary>
        /// The attribute tells LicenseManager to use TrialLicenseProvider when validating this
        /// type.
        /// </summary>
        [LicenseProvider(typeof(TrialLicenseProvider))]
        private class LicenseValidator
        {
            /// <summary>
            /// LicenseManager.Validate reads the LicenseProvider attribute on ActivationCounter,
            /// not the one on this class, and throws LicenseException when no valid license is
            /// granted.
            /// </summary>
            private void ValidateLicense()
            {
                LicenseManager.Validate(typeof(ActivationCounter));
            }

            public LicenseValidator()
            {
            }
        }
        /// <summary>
        /// A License that only keeps the object and key given to its constructor.
        /// </summary>
        private class EmbeddedLicense : License
        {
            private object licensedObject;
            private string licenseKey;
            /// <summary>
            /// Returns the constructor's key unchanged, null included.
            /// </summary>
            public override string LicenseKey
            {
                get
                {
                    return licenseKey;
                }
            }
            /// <summary>
            /// Empty, so disposing has no effect and LicenseKey stays readable.
            /// </summary>
            public override void Dispose()
            {
            }

            public EmbeddedLicense(object licensedObject, string licenseKey)
            {
                this.licensedObject = licensedObject;
                this.licenseKey = licenseKey;
            }
        }

        /// <summary>
        /// Marshaled in declaration order, with every string and array stored inline in the struct.
        /// The IntPtr fields are pointer-sized, so the layout differs between 32- and 64-bit
        /// processes.
        /// </summary>
        internal struct NativeFileInfo
        {
            public IntPtr Reserved;
            public int Flags;
            /// <summary>
            /// ByValTStr stores the string inline in SizeConst characters, including the
            /// terminating null, and truncates longer values. Character width follows the struct's
            /// default ANSI CharSet.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string Description;
            public uint Attributes;
            /// <summary>
            /// Marshaled as 8 inline bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Identifier;
            public int Index;
            public uint WriteTime;
            public uint Tag;
            public IntPtr Module;
            /// <summary>
            /// These NativeRecordInfo fields are embedded by value, not referenced through
            /// pointers.
            /// </summary>
            public NativeRecordInfo PrimaryRange;
            public NativeRecordInfo SecondaryRange;
            public NativeRecordInfo TertiaryRange;
            /// <summary>
            /// A bool field marshals by default as a 4-byte Win32 BOOL.
            /// </summary>
            public bool IsActive;
            public NativeRecordInfo QuaternaryRange;
            public NativeRecordInfo QuinaryRange;
            public int Count;
            public int Offset;
        }
        /// <summary>
        /// Embedded by value in NativeFileInfo; each instance carries two 16-character inline
        /// names.
        /// </summary>
        internal struct NativeRecordInfo
        {
            public IntPtr Address;
            public NativeShortName StartName;
            public NativeShortName EndName;
            public int Length;
        }

        /// <summary>
        /// Wraps one inline 16-character string so it can be embedded by value.
        /// </summary>
        internal struct NativeShortName
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Name;
        }
        internal partial class LicenseRsa : System.Security.Cryptography.RSA
        {
            private const int FirstMode = 1;
            internal static byte[] DefaultKeyBytes;
            private const int SecondMode = 2;
            /// <summary>
            /// Inside this class, KeySize means the field declared below, which hides the inherited
            /// RSA.KeySize property, so this constructor sets only that field.
            /// </summary>
            public LicenseRsa()
            {
                KeySize = 256;
            }

            /// <summary>
            /// Stores the size divided by 8 with integer division: 2048 gives 256, the same as the
            /// default constructor, and 1020 gives 127.
            /// </summary>
            public LicenseRsa(int keySizeInBits)
            {
                KeySize = keySizeInBits / 8;
            }

            internal int KeySize;
            /// <summary>
            /// These fields hold the usual RSA key components: primes P and Q, their CRT exponents,
            /// the CRT coefficient, the private exponent D, the public exponent E and the modulus
            /// N.
            /// </summary>
            internal RsaKeyPart PrimeP;
            internal RsaKeyPart PrimeQ;
            internal RsaKeyPart ExponentP;
            internal RsaKeyPart ExponentQ;
            internal RsaKeyPart Coefficient;
            internal RsaKeyPart PrivateExponent;
            internal RsaKeyPart PublicExponent;
            internal RsaKeyPart Modulus;
        }
    }
}
