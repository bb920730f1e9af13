/*
 * Holds a device-reported range as untyped objects. Minimum, maximum and step are fixed at
 * construction through private setters, while Value is a separate read/write slot.
 * DeviceOptions.getResolution builds one from a container's min, max and step.
 */
using System.Runtime.CompilerServices;

namespace Colors
{
    internal class ScanRange
    {
        /// <summary>
        /// Null until Value is assigned; nothing checks it against the bounds or the step.
        /// </summary>
        private object _v;

        private object _MinValue;

        private object _MaxValue;

        /// <summary>
        /// Kept exactly as given, so its numeric type depends on what the caller passed in.
        /// </summary>
        private object _StepSize;

        /// <summary>A range as the device gave it; its current value is set later.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScanRange(object minimum, object maximum, object step)
        {
            SetMinValue(minimum);
            SetMaxValue(maximum);
            SetStepSize(step);
        }

        public object Value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _v;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _v = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetMinimum()
        {
            return _MinValue;
        }

        /// <summary>
        /// Private, like the other two setters, so only the constructor sets the bounds and the
        /// step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMinValue(object value)
        {
            _MinValue = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetMaximum()
        {
            return _MaxValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetMaxValue(object value)
        {
            _MaxValue = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetStep()
        {
            return _StepSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetStepSize(object value)
        {
            _StepSize = value;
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
