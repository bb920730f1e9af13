/*
 * Reads scanner capabilities through EZTwain containers and turns them into plain .NET values. A
 * capability comes back as a List<object> of ints, doubles or strings when the container
 * enumerates items, or as a ScanRange when its format code is 6. The getters fetch a container
 * with EZTwain.Get and pass it to getResolution or GetCapValues; the ones that free it do so only
 * after all values are read. Several getters pad an empty list with a single "None" entry.
 * SetResolution snaps the requested dpi to what the device reports before applying it.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Atalasoft.EZTwain;
using Localization;

namespace Colors
{
    internal class DeviceOptions
    {
        private const int Key3 = 3;

        private const int Key4 = 4;

        private const int Key5 = 5;

        private const int Key6 = 6;

        public const int KindNone = 0;

        public const int KindFlag = 1;

        public const int KindChoice = 2;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeviceOptions()
        {
            Startup2.Probes.Touch();
        }

        /// <summary>
        /// Item type codes 0 through 6 are read as integers; GetCapValues checks for 7 (doubles)
        /// first and treats every other code as a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsIntegerType(int ca)
        {
            switch (EZTwain.CONTAINER_ItemType(ca))
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads each item in index order. The type query takes only the container, so all items
        /// are read the same way. An empty container gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<object> GetCapValues(int ca)
        {
            List<object> list = new List<object>();
            for (int i = 0; i < EZTwain.CONTAINER_ItemCount(ca); i++)
            {
                object item;
                if (EZTwain.CONTAINER_ItemType(ca) == 7)
                {
                    item = EZTwain.CONTAINER_FloatValue(ca, i);
                    list.Add(item);
                }
                else if (IsIntegerType(ca))
                {
                    item = EZTwain.CONTAINER_IntValue(ca, i);
                    list.Add(item);
                }
                else
                {
                    item = EZTwain.CONTAINER_StringValue(ca, i);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Format code 6 is the case that getResolution and SetResolution handle as a min/max/step
        /// range instead of an item list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDropDown(int ca)
        {
            return EZTwain.CONTAINER_Format(ca) == 6;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> GetOptionNames()
        {
            List<object> list = new List<object>();
            // Each value becomes display text through ErrorMessages.LookupPrimaryMessage; when the
            // device reports no items, the result is a one-element list holding "None".
            int cap = EZTwain.Get(4386);
            foreach (int capValue in GetCapValues(cap))
            {
                list.Add(ErrorMessages.LookupPrimaryMessage(capValue));
            }
            if (list.Count == 0)
            {
                list.Add("None");
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetCurrentOption()
        {
            int currentCap = EZTwain.GetCurrent(4386);
            // A zero handle means no current-value container came back, which yields an empty
            // string instead of a lookup.
            if (currentCap == 0)
            {
                return "";
            }
            return ErrorMessages.LookupPrimaryMessage(EZTwain.CONTAINER_CurrentValueInt(currentCap));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<object> GetOptionLabels()
        {
            List<object> list = new List<object>();
            // Same shape as GetOptionNames, but it reads a different capability and maps values
            // through LookupSecondaryMessage.
            int cap = EZTwain.Get(257);
            foreach (int capValue in GetCapValues(cap))
            {
                list.Add(ErrorMessages.LookupSecondaryMessage(capValue));
            }
            if (list.Count == 0)
            {
                list.Add("None");
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object getResolution(int cap)
        {
            if (!IsDropDown(cap))
            {
                return GetCapValues(cap);
            }
            object capMinValue = EZTwain.CONTAINER_MinValue(cap);
            object capMaxValue = EZTwain.CONTAINER_MaxValue(cap);
            object capStepSize = EZTwain.CONTAINER_StepSize(cap);
            return new ScanRange(capMinValue, capMaxValue, capStepSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetResolutionOptions()
        {
            int memory = EZTwain.Get(4377);
            object resolution = getResolution(memory);
            EZTwain.CONTAINER_Free(memory);
            return resolution;
        }

        /// <summary>
        /// Pads an empty list in place with "None". A ScanRange passes through because its type
        /// name lacks "List". A null argument throws inside the try and is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void checkIsNull(object ss)
        {
            try
            {
                if (ss.GetType().Name.Contains("List"))
                {
                    List<object> list = (List<object>)ss;
                    if (list.Count == 0)
                    {
                        list.Add("None");
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetSpecialOptions()
        {
            // Same flow as GetResolutionOptions plus checkIsNull padding; GetColorOptions and
            // GetPageOptions repeat it for other capability codes.
            int cap = EZTwain.Get(4387);
            object resolution = getResolution(cap);
            checkIsNull(resolution);
            EZTwain.CONTAINER_Free(cap);
            return resolution;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetColorOptions()
        {
            int cap = EZTwain.Get(4353);
            object resolution = getResolution(cap);
            checkIsNull(resolution);
            EZTwain.CONTAINER_Free(cap);
            return resolution;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetPageOptions()
        {
            int cap = EZTwain.Get(4355);
            object resolution = getResolution(cap);
            checkIsNull(resolution);
            EZTwain.CONTAINER_Free(cap);
            return resolution;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDefaultSourceName()
        {
            StringBuilder sb = new StringBuilder();
            // The buffer is sized to 64 characters before EZTwain writes the name into it; a false
            // return gives an empty string.
            sb.EnsureCapacity(64);
            if (!EZTwain.GetDefaultSourceName(sb))
            {
                return "";
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> ListSourceNames()
        {
            List<object> list = new List<object>();
            StringBuilder sb = new StringBuilder();
            if (EZTwain.GetSourceList())
            {
                sb.EnsureCapacity(64);
                while (EZTwain.GetNextSourceName(sb))
                {
                    string text = sb.ToString();
                    if (!text.Equals("AUVIDWIA Virtual WIA Scanner") && !text.Equals("TP-LINK, Inc."))
                    {
                        list.Add(text);
                    }

                    sb.EnsureCapacity(64);
                }
            }
            else
            {
                list.Add("default");
            }
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetResolution(double dpi)
        {
            // Returns without touching the device when StringTable.dnp(16) is true.
            if (StringTable.dnp(16))
            {
                return;
            }

            double closestDistance = double.MaxValue;
            // double.MaxValue marks "no target found". It remains only when the list case sees no
            // values, and then no resolution is set.
            double target = double.MaxValue;
            int cap = EZTwain.Get(4377);
            if (IsDropDown(cap))
            {
                double capMinValue = EZTwain.CONTAINER_MinValue(cap);
                double capMaxValue = EZTwain.CONTAINER_MaxValue(cap);
                target = dpi;
                // The range case clamps into [min, max]: with min 75 and max 600, a request of
                // 1200 becomes 600 and 50 becomes 75, while 300 is kept as is.
                if (dpi < capMinValue)
                {
                    target = capMinValue;
                }
                if (dpi > capMaxValue)
                {
                    target = capMaxValue;
                }
            }
            else
            {
                // The list case picks the nearest value. For 150, 300 and 600 with a request of
                // 400, the distances are 250, 100 and 200, so 300 wins. On a tie, the strict <
                // keeps the earlier value.
                foreach (object value in GetCapValues(cap))
                {
                    double candidate = (double)value;
                    if (Math.Abs(dpi - candidate) < closestDistance)
                    {
                        closestDistance = Math.Abs(dpi - candidate);
                        target = candidate;
                    }
                }
            }
            EZTwain.CONTAINER_Free(cap);

            if (target != double.MaxValue)
            {
                EZTwain.SetResolution(target);
            }
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
