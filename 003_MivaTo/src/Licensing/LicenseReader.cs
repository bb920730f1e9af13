using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Diagnostics2;

namespace Licensing
{
    /// <summary>
    /// Reads licence data from a licence module loaded at run time and turns the reflected result
    /// into a LicenseRecord.
    /// </summary>
    internal class LicenseReader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseReader()
        {
            Bootstrapper.Probes.Touch();
        }

        /// <summary>
        /// Maps a module kind to the type name looked up in the loaded assembly. Only kinds 1, 2
        /// and 5 have a name. Any other kind gives an empty name, so the type lookup finds nothing
        /// and the later activation fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ResolveTypeName(int kind)
        {
            if (kind == 1)
            {
                return Localization.StringTable.dnq(53764);
            }
            if (kind == 2)
            {
                return Localization.StringTable.dnq(53828);
            }
            if (kind == 5)
            {
                return Localization.StringTable.dnq(53890);
            }
            return "";
        }

        /// <summary>
        /// The instance and type are passed by ref so the caller keeps them. The assembly is loaded
        /// and the type created only while the instance is still null, and later calls reuse both.
        /// The module method gets both string arguments in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LicenseRecord CreateAndInvokeRecord(ref object instance, ref Type type, string assemblyPath, string firstArgument, string secondArgument, int kind)
        {
            if (instance == null)
            {
                // Assembly.LoadFile needs an absolute path and throws if the file is missing or
                // unreadable. Nothing here catches that, so the exception reaches the caller.
                Assembly assembly = Assembly.LoadFile(assemblyPath);
                type = assembly.GetType(LicenseReader.ResolveTypeName(kind));
                instance = Activator.CreateInstance(type);
            }
            // Whatever the module returns goes to ParseRecord. A result that is not a byte-array
            // list gives a default record, not an exception.
            return LicenseReader.ParseRecord(type.InvokeMember(Localization.StringTable.dnq(53956), BindingFlags.InvokeMethod, null, instance, new object[]
            {
                firstArgument,
                secondArgument
            }));
        }

        /// <summary>
        /// Same contract as CreateAndInvokeRecord, except that a setting can force a new instance
        /// on every call. Each step is logged with the kind so a failure can be traced to its
        /// stage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LicenseRecord LoadAndInvokeRecord(ref object instance, ref Type type, string assemblyPath, string argument, int kind)
        {
            // When this setting is on, the load branch is skipped and a new instance is created
            // from the type already held. The caller must then have filled in the type on an
            // earlier call, or the activation fails.
            bool mustCreate = Localization.StringTable.dnp(672);
            if (!mustCreate)
            {
                Logger.GetInstance().Write(Localization.StringTable.dnq(53988) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
                if (instance == null)
                {
                    Logger.GetInstance().Write(Localization.StringTable.dnq(54066) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
                    Assembly assembly = Assembly.LoadFile(assemblyPath);
                    Logger.GetInstance().Write(Localization.StringTable.dnq(54144) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
                    type = assembly.GetType(LicenseReader.ResolveTypeName(kind));
                    // A freshly loaded type always needs an instance. A cached instance with a
                    // cached type skips creation and is reused.
                    mustCreate = true;
                }
            }
            if (mustCreate)
            {
                Logger.GetInstance().Write(Localization.StringTable.dnq(54222) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
                instance = Activator.CreateInstance(type);
                Logger.GetInstance().Write(Localization.StringTable.dnq(54300) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
            }
            Logger.GetInstance().Write(Localization.StringTable.dnq(54378) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
            object value = type.InvokeMember(Localization.StringTable.dnq(54456), BindingFlags.InvokeMethod, null, instance, new object[]
            {
                argument
            });
            Logger.GetInstance().Write(Localization.StringTable.dnq(54486) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
            LicenseRecord result = LicenseReader.ParseRecord(value);
            Logger.GetInstance().Write(Localization.StringTable.dnq(54564) + kind, Localization.StringTable.dnq(52702), LogLevel.Info, false);
            return result;
        }

        /// <summary>
        /// Invokes a boolean member on the module. The result is unboxed directly, so a null or
        /// non-bool return throws InvalidCastException or NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LoadAndInvokeBool(ref object instance, ref Type type, string assemblyPath, string argument, int kind)
        {
            if (instance == null)
            {
                Assembly assembly = Assembly.LoadFile(assemblyPath);
                type = assembly.GetType(LicenseReader.ResolveTypeName(kind));
                instance = Activator.CreateInstance(type);
            }
            return (bool)type.InvokeMember(Localization.StringTable.dnq(54642), BindingFlags.InvokeMethod, null, instance, new object[]
            {
                argument
            });
        }

        /// <summary>
        /// Invokes a parameterless member that returns text. The cast gives null if the member
        /// returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LoadAndInvokeText(ref object instance, ref Type type, string assemblyPath, int kind)
        {
            if (instance == null)
            {
                Assembly assembly = Assembly.LoadFile(assemblyPath);
                type = assembly.GetType(LicenseReader.ResolveTypeName(kind));
                instance = Activator.CreateInstance(type);
            }
            // A null argument array means the member is called with no parameters.
            return (string)type.InvokeMember(Localization.StringTable.dnq(54670), BindingFlags.InvokeMethod, null, instance, null);
        }

        /// <summary>
        /// Decodes the module's positional list of byte arrays. Each field sits at a fixed index,
        /// so the order here must match what the module writes. Slots 0-33 are fixed, slot 34 holds
        /// the property count, and property key/value pairs start at slot 35.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LicenseRecord ParseRecord(object data)
        {
            Logger.GetInstance().Write(Localization.StringTable.dnq(54704), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            LicenseRecord record = new LicenseRecord();
            List<byte[]> list;
            // A result of the wrong type, including a non-null object that is not a List<byte[]>,
            // returns an all-default record without logging. A null result also reaches the
            // indexing below, where it throws.
            try
            {
                // Only the cast is guarded. A list that is too short, or a slot too small for
                // ToInt32, still throws IndexOutOfRangeException or ArgumentException to the
                // caller.
                list = (List<byte[]>)data;
            }
            catch (Exception)
            {
                return record;
            }
            Logger.GetInstance().Write(Localization.StringTable.dnq(54746), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            // Flag slots count as true only when their first byte is exactly 1. Any other value
            // reads as false.
            record.IsActive = (list[0][0] == 1);
            record.LicenseKey = FeatureGate.der(list[1]);
            // Integer slots need at least four bytes and are read in the machine's byte order,
            // which is little-endian on the usual .NET Framework targets.
            record.KeyVersion = BitConverter.ToInt32(list[2], 0);
            record.ActivationCount = BitConverter.ToInt32(list[3], 0);
            record.IsTrial = (list[4][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(54788), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.ExpiryDate = FeatureGate.des(list[5]);
            record.IsLifetime = (list[6][0] == 1);
            record.GraceDays = BitConverter.ToInt32(list[7], 0);
            record.DaysUsed = BitConverter.ToInt32(list[8], 0);
            record.IsOffline = (list[9][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(54830), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.UpdateWindow = BitConverter.ToInt32(list[10], 0);
            record.SeatLimit = BitConverter.ToInt32(list[11], 0);
            record.IsSubscription = (list[12][0] == 1);
            record.MachineId = FeatureGate.der(list[13]);
            record.AllowRemote = (list[14][0] == 1);
            record.AllowLocal = (list[15][0] == 1);
            record.IsBlocked = (list[16][0] == 1);
            record.IsSuspended = (list[17][0] == 1);
            record.UseHardware = (list[18][0] == 1);
            record.UseNetwork = (list[19][0] == 1);
            record.UseFallback = (list[20][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(54872), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.TrialLimit = BitConverter.ToInt32(list[21], 0);
            record.DaysLeft = BitConverter.ToInt32(list[22], 0);
            record.IsEvaluation = (list[23][0] == 1);
            record.ContactEmail = FeatureGate.der(list[24]);
            record.ProductName = FeatureGate.der(list[25]);
            // The tier values are cast without checking, so an unknown number becomes an enum
            // value with no name, and the tier comparisons in LicenseRecord treat it as matching
            // no tier.
            record.PrimaryTier = (LicenseReader.LicenseFlags.LicenseTier)BitConverter.ToInt32(list[26], 0);
            record.SecondaryTier = (LicenseReader.LicenseFlags.LicenseTier)BitConverter.ToInt32(list[27], 0);
            record.FallbackTier = (LicenseReader.LicenseFlags.LicenseTier)BitConverter.ToInt32(list[28], 0);
            Logger.GetInstance().Write(Localization.StringTable.dnq(54914), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            // Only the first byte is used, written as its decimal text. For example, a slot
            // starting with byte 3 gives "3".
            record.ServerUrl = list[29][0].ToString();
            Logger.GetInstance().Write(Localization.StringTable.dnq(54956), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.IsRenewable = (list[30][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(55000), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.RenewalCount = BitConverter.ToInt32(list[31], 0);
            Logger.GetInstance().Write(Localization.StringTable.dnq(55044), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.IsMigrated = (list[32][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(55088), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.IsTransferable = (list[33][0] == 1);
            Logger.GetInstance().Write(Localization.StringTable.dnq(55132), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            int propertyCount = BitConverter.ToInt32(list[34], 0);
            Logger.GetInstance().Write(Localization.StringTable.dnq(55176), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            record.Properties = new SortedList<string, string>();
            Logger.GetInstance().Write(Localization.StringTable.dnq(55220), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            // Pairs are read from slot 35 + 2i for the key and the slot after it for the value.
            // For example, with a count of 2, slots 35/36 and 37/38 are read. A negative count
            // reads no pairs.
            for (int i = 0; i < propertyCount; i++)
            {
                int index = 35 + i * 2;
                string key = FeatureGate.der(list[index]);
                string value = FeatureGate.der(list[index + 1]);
                // SortedList.Add throws ArgumentException on a duplicate key or a null key, which
                // aborts the whole parse.
                record.Properties.Add(key, value);
            }
            Logger.GetInstance().Write(Localization.StringTable.dnq(55262), Localization.StringTable.dnq(52702), LogLevel.Info, false);
            return record;
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Container for the licence tier enum. The enum values are persisted as integers in slots
        /// 26-28.
        /// </summary>
        public class LicenseFlags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public LicenseFlags()
            {
                Bootstrapper.Probes.Touch();
            }

            internal static bool NestedAlwaysTrue()
            {
                return true;
            }

            internal static bool NestedAlwaysFalse()
            {
                return false;
            }

            /// <summary>
            /// The numeric values are what the module writes, so members must not be renumbered.
            /// Declaration order does not matter.
            /// </summary>
            public enum LicenseTier
            {
                none = 0,
                flatbed = 2,
                feeder = 1,
                duplex = 8,
                flatbedCamera = 7,
                callback = 5,
                // The tiers the licence scheme's dialogs and checks name besides these.
                Site = 9,
                Professional = 10,
                Personal = 11,
                Enterprise = 12,
                Oem = 13,
                Subscription = 14,
                Standard = 15,
                Advanced = 16
            }
        }
    }
}
