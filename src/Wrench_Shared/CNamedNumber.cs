namespace Wrench_Shared
{
    /// <summary>
    /// A member of a CEnumerator group that also holds nested types, and so cannot be an enum (CEnumerator.Tables):
    /// its number, read with an (int) cast, and its name, which ToString() and a string conversion give (the table
    /// name the callers build SQL, field reads and DataSet tables with).
    /// </summary>
    public readonly struct CNamedNumber
    {
        #region Members

        private readonly int miValue;
        private readonly string msName;

        #endregion

        #region Constructor

        /// <summary>A member with its number and its name.</summary>
        public CNamedNumber(int iValue, string sName)
        {
            miValue = iValue;
            msName = sName;
        }

        #endregion

        #region Conversions

        /// <summary>The member's number.</summary>
        public static explicit operator int(CNamedNumber oValue)
        {
            return oValue.miValue;
        }

        /// <summary>The member's name.</summary>
        public static implicit operator string(CNamedNumber oValue)
        {
            return oValue.msName;
        }

        /// <summary>The member's name.</summary>
        public override string ToString()
        {
            return msName;
        }

        #endregion
    }
}
