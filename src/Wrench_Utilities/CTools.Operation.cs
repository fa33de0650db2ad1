using System;
using Wrench_Shared;

namespace Wrench_Utilities
{
    /// <summary>
    /// Names of the operations a request row asks for.
    /// </summary>
    public partial class CTools
    {
        #region Operation codes

        /// <summary>
        /// The code of an operation id on an object kind: "&lt;kind&gt;.&lt;operation name&gt;", the
        /// operation named as CEnumerator.Operations names it (its number when it has no name).
        /// </summary>
        /// <param name="eObjectType">The kind of object the operation is on.</param>
        /// <param name="iOperationId">The OPERATION_ID of the request row.</param>
        /// <returns>The operation code.</returns>
        public string GetOperationCode(CEnumerator.OperationType eObjectType, int iOperationId)
        {
            string sOperation = Enum.GetName(typeof(CEnumerator.Operations), iOperationId) ?? iOperationId.ToString();
            return eObjectType.ToString() + "." + sOperation;
        }

        #endregion
    }
}
