using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Input validation

        /// <summary>
        /// Checks a request contract against the validation rules of its type (and of the contracts it
        /// holds). Each broken rule is added to the baton's messages.
        /// </summary>
        /// <typeparam name="T">Type of the request contract.</typeparam>
        /// <param name="oInputData">The request to check.</param>
        /// <returns>Success when every rule holds, otherwise Failure.</returns>
        public CEnumerator.ReturnCode ValidateInputData<T>(T oInputData)
        {
            List<CMessage> lstMessages = new List<CMessage>();
            if (new CTools(ref moBaton).ValidateInputData(oInputData, ref lstMessages))
            {
                return CEnumerator.ReturnCode.Success;
            }
            foreach (CMessage oMessage in lstMessages)
            {
                moBaton.Messages.Add(oMessage);
            }
            return CEnumerator.ReturnCode.Failure;
        }

        #endregion Input validation
    }
}
