using System;

namespace Wrench_Shared
{
    /// <summary>
    /// Helpers the callers use on enum values.
    /// </summary>
    public static class CEnumExtension
    {
        #region Conversions
        /// <summary>
        /// Returns the number of an enum value (e.g. a SQL bank query number).
        /// </summary>
        /// <param name="eValue">The enum value.</param>
        /// <returns>Its underlying number.</returns>
        public static int ToInt32(this Enum eValue)
        {
            return Convert.ToInt32(eValue);
        }
        #endregion
    }
}
