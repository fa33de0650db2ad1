namespace Wrench_SQLBank.Utilities
{
    /// <summary>
    /// Reads database values of any form (DBNull, numbers, text) as plain values.
    /// </summary>
    public static class Convert
    {
        /// <summary>The value as an int; 0 when it is empty or not a number.</summary>
        public static int ToInteger(object oValue)
        {
            int iValue;
            return oValue == null || oValue == System.DBNull.Value ? 0 : int.TryParse(System.Convert.ToString(oValue, System.Globalization.CultureInfo.InvariantCulture), out iValue) ? iValue : 0;
        }

        /// <summary>The value as a flag: true for true/yes or a number other than 0.</summary>
        public static bool ToBoolean(object oValue)
        {
            string sValue = oValue == null || oValue == System.DBNull.Value ? string.Empty : System.Convert.ToString(oValue, System.Globalization.CultureInfo.InvariantCulture).Trim();
            bool bValue;
            return bool.TryParse(sValue, out bValue) ? bValue : sValue.Equals("yes", System.StringComparison.OrdinalIgnoreCase) || ToInteger(sValue) != 0;
        }
    }
}
