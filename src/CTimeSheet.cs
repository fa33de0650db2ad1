/*
 * Checks that a time sheet submission data set has the input tables and columns it needs, and
 * returns failure unless both table checks pass. Messages from the table checks go into a local
 * list, which is added to the shared baton's messages at the end, even after an exception.
 * Diagnostics are started before the work and ended in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Data.SqlClient;


namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Shared baton passed by reference to diagnostics and tools; its message list receives the
        /// failures reported here.
        /// </summary>
        CBaton moBaton;
        private CEnumerator.ReturnCode ValidateDataSubmitTimeSheet(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.eFailure;
            string sDataTableName = string.Empty;
            string sColType = string.Empty;
            string sCols = string.Empty;
            List<CMessage> omsgs = null;
            List<string> arrValues = null;
            bool isInputMainValidated = false;
            bool isInputDetailValidated = false;

            try
            {
                oDiag.WrenchDiagnosis();

                // A null data set, or one with no tables, fails at once before any table is
                // checked; the finally block still ends diagnostics.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)TIMESHEET.eMessage.eDataSetInCorrectFormat), "", -1, -1, "", 1, null,
                         CEnumerator.MessageType.eFail, null, CEnumerator.ReturnCode.eFailure, null);
                    return eReturnCode;

                }
                CTools oTools = new CTools(ref moBaton);

                omsgs = new List<CMessage>();


                sDataTableName = "INPUT_MAIN";
                sColType = "PROCESS_ID";
                sCols = "PROCESS_ID";
                // Both tables are validated even if the first check fails, so messages about both
                // reach the caller.
                isInputMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref omsgs, ref oDsInput, sDataTableName, sColType, sCols);


                sDataTableName = "SUBMIT_DTL";
                sColType = "PROCESS_ID,TL_ID";
                sCols = "PROCESS_ID,TL_ID";
                isInputDetailValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref omsgs, ref oDsInput, sDataTableName, sColType, sCols);

                // Success needs both results to be true; otherwise eReturnCode keeps its initial
                // failure value.
                if (isInputMainValidated)
                {
                    if (isInputDetailValidated)
                    {
                        eReturnCode = CEnumerator.ReturnCode.eSuccsess;
                    }
                }
            }
            catch (Exception ex)
            {
                arrValues = new List<string>();
                arrValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)TIMESHEET.eMessage.eSystemException, arrValues), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.eFail, null, CEnumerator.ReturnCode.eFailure, null);
            }
            finally
            {
                //Add Messages to CBaton integration
                if (omsgs != null && omsgs.Count > 0)
                {
                    // Added in finally, so table messages reach the baton even after an exception;
                    // they come after any exception message added in catch.
                    moBaton.Messages.AddRange(omsgs);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEnd);
                
                oDiag = null;
                omsgs = null;
                arrValues = null;
            }
            return eReturnCode;
        }


}
}
