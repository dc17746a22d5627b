using System;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// Compares doubles within a tolerance, so that firmware versions such as 1.09 match whatever
    /// rounding their double carries.
    /// </summary>
    internal static class RealExtensions
    {
        /// <summary>
        /// The largest difference at which two values still count as equal.
        /// </summary>
        internal class Epsilon
        {
            public Epsilon(double value)
            {
                Value = value;
            }

            public double Value { get; private set; }
        }

        internal static bool IsEqualTo(this double value, double other, Epsilon epsilon)
        {
            return Math.Abs(value - other) < epsilon.Value;
        }
    }
}
