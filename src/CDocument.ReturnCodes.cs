/*
 * Declares two enums nested in the partial CDocument class: result codes with fixed integer
 * values, and the three kinds of cross-reference change.
 */
#region NameSpaces
using System;
using Wrench_DataContract.Document;
#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Enums
        #region Enum ReturnCodes
        /// <summary>
        /// Return codes
        /// </summary>
        public enum ReturnCodes
        {
            /// <summary>
            /// Explicit values: casting gives 1, -1 or 0, and NoDocuments is the zero value.
            /// </summary>
            Success = 1,
            Failure = -1,
            NoDocuments = 0
        }
        #endregion Enum ReturnCodes
        #region Enum XrefOperation
        /// <summary>
        /// Enumerator - Cross Reference Operation
        /// </summary>
        public enum XrefOperation
        {
            /// <summary>
            /// Implicit values 0, 1, 2 follow declaration order, so reordering renumbers them.
            /// </summary>
            Add,
            Update,
            Remove
        }
        #endregion Enum XrefOperation
        #endregion Enums
    }
}
