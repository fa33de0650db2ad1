using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Checks the input of RegisterFiles: INPUT_MAIN with PROCESS_ID, IDOC_ID and FILE_ID given
        /// in every row, and the ORDER_ID and FILE_PATH columns present (they may be empty). Each
        /// fault goes on the baton; returns Exception when there is one, otherwise Success.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRegisterFiles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<CMessage> lstMessages = new List<CMessage>();

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (new CTools(ref moBaton).ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref lstMessages, ref oDsInput, "INPUT_MAIN",
                                                                   "PROCESS_ID,IDOC_ID,FILE_ID,ORDER_ID,FILE_PATH", "ORDER_ID,FILE_PATH"))
                {
                    return CEnumerator.ReturnCode.Success;
                }
                foreach (CMessage oMessage in lstMessages)
                {
                    moBaton.Messages.Add(oMessage);
                }
                return CEnumerator.ReturnCode.Exception;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
            }
        }
    }
}
