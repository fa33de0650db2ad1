using System;

namespace Wrench_Shared
{
    /// <summary>
    /// Table and column names by number: lstTables[(int)CEnumerator.WrenchTables.X] is table X and
    /// lstColumns[(int)CEnumerator.WrenchColumns.Y] is column Y (each enum member is named as its table or column).
    /// </summary>
    public static class NameCollection
    {
        #region Name lists

        /// <summary>Table names, indexed by CEnumerator.WrenchTables value.</summary>
        public static readonly string[] lstTables = MakeList(typeof(CEnumerator.WrenchTables));

        /// <summary>Column names, indexed by CEnumerator.WrenchColumns value.</summary>
        public static readonly string[] lstColumns = MakeList(typeof(CEnumerator.WrenchColumns));

        /// <summary>The names of an enum's members at the index of their values.</summary>
        private static string[] MakeList(Type oEnumType)
        {
            int iMax = 0;
            foreach (int iValue in Enum.GetValues(oEnumType))
            {
                iMax = Math.Max(iMax, iValue);
            }
            string[] asNames = new string[iMax + 1];
            foreach (int iValue in Enum.GetValues(oEnumType))
            {
                asNames[iValue] = Enum.GetName(oEnumType, iValue);
            }
            return asNames;
        }

        #endregion
    }
}
