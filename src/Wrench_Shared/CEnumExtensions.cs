using System;

namespace Wrench_Shared
{
    /// <summary>
    /// Reads an enum member as the number it stands for (CPersonalFolder.GetObjectPersonalFolderDetails.cs: DocumentSubType.X.AsInteger()).
    /// </summary>
    public static class CEnumExtensions
    {
        #region Methods

        /// <summary>The number of an enum member.</summary>
        public static int AsInteger(this Enum eValue)
        {
            return Convert.ToInt32(eValue);
        }

        #endregion
    }
}
