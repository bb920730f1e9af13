using Licensing2;
using Localization;
using Startup2;
using LicenseRecord = App.Core.LicenseStatus;

namespace App.Core
{
    /// <summary>
    /// A static front that forwards to LicenseGuard.GetCurrentLicense, so every access goes through
    /// the same refresh and handler dispatch instead of reading currentLicense directly.
    /// </summary>
    internal static class LicenseAccess
    {
        public static LicenseManager2 License
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return LicenseGuard.GetCurrentLicense(); }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static LicenseRecord LicenseStatus()
        {
            // This calls GetCurrentLicense itself rather than going through License, so each call
            // both refreshes the license and returns the active record of the manager it gets
            // back.
            return LicenseGuard.GetCurrentLicense().GetActiveRecord();
        }
    }
    internal class LicenseGuard
    {            
        /// <summary>
        /// Created in the static constructor and returned by GetCurrentLicense. No code in this
        /// class reassigns it afterwards.
        /// </summary>
        internal static LicenseManager2 currentLicense=null;

        internal delegate void StateChangedHandler();

        /// <summary>
        /// If either isLocked or isInvalid is true, GetCurrentLicense skips the dsv refresh and the
        /// check, and returns the stored manager as it is.
        /// </summary>
        internal static bool isLocked = false;

        internal static bool isInvalid = false;

        internal static System.Threading.Timer recheckTimer = null;

        /// <summary>
        /// Non-null only while a Checked notification is waiting for a subscriber. It is cleared
        /// once Checked is raised.
        /// </summary>
        internal static System.Threading.Timer validationTimer = null;

        private static StateChangedHandler lockedHandler;

        internal static event StateChangedHandler Locked
        {
            // Synchronized on a static accessor locks on the type object, so concurrent subscribes
            // cannot lose a combined delegate. This lock is separate from DataClient.dpl, which
            // guards the places where the handler is read.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                lockedHandler = (StateChangedHandler)System.Delegate.Combine(lockedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                lockedHandler = (StateChangedHandler)System.Delegate.Remove(lockedHandler, value);
            }
        }

        private static StateChangedHandler expiredHandler;

        internal static event StateChangedHandler Expired
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                expiredHandler = (StateChangedHandler)System.Delegate.Combine(expiredHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                expiredHandler = (StateChangedHandler)System.Delegate.Remove(expiredHandler, value);
            }
        }

        public delegate void LicenseEventHandler();

        private static LicenseEventHandler checkedHandler;

        /// <summary>
        /// Raised by ScheduleValidation, either at once when a subscriber exists or later by the
        /// validation timer.
        /// </summary>
        public static event LicenseEventHandler Checked
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                checkedHandler = (LicenseEventHandler)System.Delegate.Combine(checkedHandler, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized | System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                checkedHandler = (LicenseEventHandler)System.Delegate.Remove(checkedHandler, value);
            }
        }

        /// <summary>
        /// Set before Expired is raised and before the reflection scan, so both run at most once
        /// while the flag stays set, even if the scan throws or a handler calls back into the
        /// check.
        /// </summary>
        internal static bool isReported = false;

        /// <summary>
        /// Example: a call at t=0 with no Checked subscriber starts a 2000 ms timer. A subscribe at
        /// t=3s lets the tick at t=4s raise Checked once and clear the timer. A repeat call while
        /// the timer exists returns, so timers never stack.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ScheduleValidation()
        {
            lock (DataClient.dpl)
            {
                if (checkedHandler != null)
                {
                    if (validationTimer != null)
                    {
                        // Stops further callbacks before the reference is dropped. Ticks already
                        // queued can still run, but they see a null field and do nothing.
                        validationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                        validationTimer = null;
                    }
                    // The handler runs while DataClient.dpl is held. The monitor is reentrant for
                    // the same thread, so the handler may call GetCurrentLicense again.
                    checkedHandler();
                    return;
                }
                if (validationTimer != null)
                {
                    return;
                }
                validationTimer = new System.Threading.Timer(OnValidationTick, null, 2000, 2000);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void OnValidationTick(object state)
        {
            lock (DataClient.dpl)
            {
                // Both tests are needed. Without a subscriber the timer keeps ticking, and a stale
                // tick arriving after another path already fired finds the field null and exits.
                if (checkedHandler != null && validationTimer != null)
                {
                    validationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    validationTimer = null;
                    checkedHandler();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CheckObfuscationAttributes()
        {
            // When StringTable.dnp(840) is false, nothing happens: no Expired, no scan, and no
            // Locked handling.
            if (!StringTable.dnp(840))
            {
                return;
            }
            if (!isReported)
            {
                isReported = true;
                if (expiredHandler != null)
                {
                    expiredHandler();
                }
                // These two looked-up strings are compared with each attribute's runtime type full
                // name and with its Feature value.
                string attributeTypeName = StringTable.dnq(78448);
                string feature = StringTable.dnq(78528);
                try
                {
                    // If GetTypes or any later step throws, the empty catch abandons the rest of
                    // the scan. Because isReported is already true, the scan is never retried.
                    System.Type[] types = typeof(LicenseGuard).Assembly.GetTypes();
                    for (int typeIndex = 0; typeIndex < types.Length; typeIndex++)
                    {
                        object[] attributes = types[typeIndex].GetCustomAttributes(false);
                        bool isMarked = false;
                        for (int attributeIndex = 0; attributeIndex < attributes.Length; attributeIndex++)
                        {
                            // The name test comes first, and && skips the cast unless the names
                            // match. A different type sharing that name would make the cast throw
                            // and end the scan in the catch.
                            if (attributes[attributeIndex].GetType().FullName == attributeTypeName
                                && ((System.Reflection.ObfuscationAttribute)attributes[attributeIndex]).Feature == feature)
                            {
                                isMarked = true;
                                break;
                            }
                        }
                        if (!isMarked)
                        {
                            continue;
                        }
                        // GetMethods() with no arguments returns only public methods, both static
                        // and instance, including inherited ones.
                        System.Reflection.MethodInfo[] methods = types[typeIndex].GetMethods();
                        for (int methodIndex = 0; methodIndex < methods.Length; methodIndex++)
                        {
                            System.Reflection.MethodInfo method = methods[methodIndex];
                            object[] methodAttributes = method.GetCustomAttributes(false);
                            for (int attributeIndex = 0; attributeIndex < methodAttributes.Length; attributeIndex++)
                            {
                                if (methodAttributes[attributeIndex].GetType().FullName != attributeTypeName)
                                {
                                    continue;
                                }
                                if (((System.Reflection.ObfuscationAttribute)methodAttributes[attributeIndex]).Feature != feature)
                                {
                                    continue;
                                }
                                // A null target and empty arguments suit only static parameterless
                                // methods; any other method throws into the outer catch. A method
                                // with two matching attributes is invoked twice, because this loop
                                // does not break.
                                method.Invoke(null, new object[0]);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // This part runs on every call whose gate passes, not only the first one.
            lock (DataClient.dpl)
            {
                if (lockedHandler != null)
                {
                    if (recheckTimer != null)
                    {
                        recheckTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                        recheckTimer = null;
                    }
                    // Unlike Expired, Locked is raised on every passing check while a subscriber
                    // exists.
                    lockedHandler();
                }
                else if (recheckTimer == null)
                {
                    // With no subscriber, a single 2000 ms timer retries until someone subscribes
                    // to Locked.
                    recheckTimer = new System.Threading.Timer(OnRecheckTick, null, 2000, 2000);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void OnRecheckTick(object state)
        {
            lock (DataClient.dpl)
            {
                if (lockedHandler != null && recheckTimer != null)
                {
                    recheckTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    recheckTimer = null;
                    lockedHandler();
                }
            }
        }

        /// <summary>
        /// Each read with neither flag set repeats the dsv call, using the current LicenseContext
        /// and this type, followed by the check. It then returns currentLicense.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static LicenseManager2 GetCurrentLicense()
        {
            lock (DataClient.dpl)
            {
                if (!isLocked && !isInvalid)
                {
                    new DataClient().dsv(System.ComponentModel.LicenseManager.CurrentContext, typeof(LicenseGuard), null, true, false, false, false, "", "", null, false, false, false);
                    CheckObfuscationAttributes();
                }
                return currentLicense;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SaveLicenseKey(string licenseText)
        {
            // The text is converted with DataClient.dts and passed along, so the text file is
            // written as well. The byte[] overload passes null, so only the key file is written.
            SaveLicenseKey(DataClient.dts(licenseText), licenseText);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SaveLicenseKey(byte[] licenseKey)
        {
            SaveLicenseKey(licenseKey, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SaveLicenseKey(byte[] licenseKey, string licenseText)
        {
            // When StringTable.dnp(844) is true, nothing is saved anywhere.
            if (StringTable.dnp(844))
            {
                return;
            }
            try
            {
                // Saving into the LicenseContext is best-effort. A null context is skipped, errors
                // are ignored, and the file writes below still happen.
                System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
                if (context != null)
                {
                    context.SetSavedLicenseKey(typeof(LicenseGuard), System.Convert.ToBase64String(licenseKey));
                }
            }
            catch
            {
            }
            // The same storeName feeds drp, drq and drr to build the key, text and fallback paths.
            string storeName = DataClient.drs(StringTable.dnq(69300));
            try
            {
                string keyPath = DataClient.drp(storeName);
                DataClient.dtt(keyPath, licenseKey);
                if (licenseText != null)
                {
                    string textPath = DataClient.drq(storeName);
                    // The text file holds two lines: the given text and the base64 of
                    // StringTable.dno applied to the key.
                    System.IO.File.WriteAllLines(textPath, new string[]
                    {
                        licenseText,
                        System.Convert.ToBase64String(StringTable.dno(licenseKey))
                    });
                }
            }
            catch (System.Exception)
            {
                try
                {
                    // Reached when either the key write or the text write fails, including a text
                    // failure after the key was already written. Errors here are swallowed as
                    // well, so file saving never throws to the caller.
                    string fallbackPath = DataClient.drr(storeName);
                    DataClient.dtt(fallbackPath, licenseKey);
                }
                catch
                {
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] GetLicenseData()
        {
            // Returns whatever DataClient.dpr holds, without taking DataClient.dpl.
            return DataClient.dpr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void InstallLicense(string licenseText)
        {
            lock (DataClient.dpl)
            {
                // Unlike the read in GetCurrentLicense, this passes true in the fifth argument
                // along with the license text. It runs even when isLocked or isInvalid is set,
                // then repeats the check so handlers fire.
                new DataClient().dsv(System.ComponentModel.LicenseManager.CurrentContext, typeof(LicenseGuard), null, true, true, false, false, "", licenseText, null, false, false, false);
                CheckObfuscationAttributes();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void InstallLicense(byte[] licenseKey)
        {
            lock (DataClient.dpl)
            {
                // This overload passes the key in the slot after the text and leaves the text
                // empty.
                new DataClient().dsv(System.ComponentModel.LicenseManager.CurrentContext, typeof(LicenseGuard), null, true, true, false, false, "", "", licenseKey, false, false, false);
                CheckObfuscationAttributes();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LicenseGuard()
        {
            // All state is static, so an instance only triggers Probes.Touch.
            Probes.Touch();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LicenseGuard()
        {
            // The static constructor runs once before the first use of a static member. It creates
            // the manager and resets the flags and timers to the same values the field
            // initializers give them.
            Probes.Touch();
            currentLicense = new LicenseManager2();
            isLocked = false;
            isInvalid = false;
            recheckTimer = null;
            validationTimer = null;
            isReported = false;
        }
    }
}
