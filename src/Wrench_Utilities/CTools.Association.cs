using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Wrench_Shared;

namespace Wrench_Utilities
{
    public partial class CTools
    {
        #region Associations

        /// <summary>
        /// The object type and the wording of a kind of file attached to an object (a document type):
        /// the object type of the same name (-1 when there is none) and the type's name in words
        /// ("Bid Document"); an unknown type leaves both as they were.
        /// </summary>
        /// <param name="iDocType">The document type of the attached file.</param>
        /// <param name="iObjectType">Set to its object type.</param>
        /// <param name="sDescription">Set to its name in words.</param>
        public void GetAssociationDescription(int iDocType, ref int iObjectType, ref string sDescription)
        {
            string sName = Enum.GetName(typeof(CEnumerator.Document.DocumentType), iDocType);
            if (sName == null)
            {
                return;
            }
            iObjectType = Enum.TryParse(sName, true, out CEnumerator.Objects eObject) ? (int)eObject : (int)CEnumerator.Objects.None;
            sName = Regex.Replace(sName.Replace('_', ' '), "([a-z])([A-Z])", "$1 $2").Trim();
            sDescription = sName.ToUpperInvariant() == sName ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sName.ToLowerInvariant()) : sName;
        }

        #endregion
    }
}
