/*
 * Validates and deletes a user's time request, reads time request summaries for a user or an
 * approver, and builds empty input DataSet schemas for the approve, review, submit and reject
 * steps. DeleteTimeRequest checks the INPUT_MAIN table and calls ValidateDeleteTimeRequest. That
 * method looks up the request by REQUEST_ID, compares its owner with moBaton.iUserId and checks
 * for linked time entries, and only then does the delete statement run through CDBManager. Every
 * method uses the shared moBaton field, which is passed to CDiagnostics, CDBManager and CTools and
 * collects error messages. Each method logs a starting diagnosis and logs the finishing one in a
 * finally block, so it runs on every exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// Business logic for time requests: validation, deletion, summaries and input schemas.
    /// </summary>
    public partial class CTimeSheet
    {
        #region  Deleting Time Request
        /// <summary>
        /// Validation function for delete Timerequest
        /// </summary>
        /// <param name="oDsInput"> As System.Data.DataSet </param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDeleteTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failure, so every early return and the catch path report Failure unless
            // the last step of the try block sets Success.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            DataSet oTimeRequestValidation = null;
            int iRequestId = -1;
            string sSQL = string.Empty;
            List<string> oParams = null;
            List<string> oArgs = null;
            string sFilter = string.Empty;
            string sActual = string.Empty;
            // Tracks the ownership result separately from iReturn, so a mismatch can be recorded
            // while the remaining check still runs.
            bool bIsValid = true;
            DataSet ods = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                // Rejects a null set, a set without an INPUT_MAIN table, or an INPUT_MAIN with no
                // rows. Thrown types derive from Exception, so the catch below turns this into an
                // UnknownException message carrying the structure error text, and the method
                // returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.InputStructureError));
                }

                // Field-level checks run first; on Failure the method returns before any database
                // object is created or any query is built.
                if (ValidateDataDeleteTimeRequest(oDsInput) is CEnumerator.ReturnCode.Failure) return iReturn;

                oDBManager = new CDBManager(ref moBaton);
                oTimeRequestValidation = new DataSet();
                sSQL = string.Empty;
                oParams = new List<string>();

                // Only the first INPUT_MAIN row is read. A REQUEST_ID that does not parse, such as
                // "abc", or a DBNull that prints as an empty string, leaves iRequestId at 0
                // because TryParse writes 0 on failure, so the lookup runs with "0".
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), out iRequestId);
                oParams.Add(iRequestId.ToString());
                // The request id is the only parameter; CSQLManager builds the statement text from
                // the module, the statement id and this list.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestSqlSatements.GetUserTimeRequestDetail, oParams);
                oTimeRequestValidation = oDBManager.GetData(sSQL, false);
                // No DataSet, no table or zero rows means the request id did not resolve. The
                // method records the user verification error and stops before reaching the
                // ownership or time entry checks.
                if (oTimeRequestValidation == null || oTimeRequestValidation.Tables.Count < 1 || oTimeRequestValidation.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest,(int)CEnumerator.TimeRequestMessages.UserVerificationError), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    iReturn = CEnumerator.ReturnCode.Failure;
                    return iReturn;
                }

                // For not allowing deleting other users request
                if (oTimeRequestValidation.Tables[0].Rows[0]["USER_ID"].ToString() != moBaton.iUserId.ToString())
                {
                    // The comparison is between the string forms of the first row's USER_ID and
                    // moBaton.iUserId, so an owner of 7 with a caller of 5 lands here. The flag is
                    // cleared instead of returning, so the time entry check can still add its own
                    // message, and the caller may receive two errors.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest,(int)CEnumerator.TimeRequestMessages.DeleteUserVerificationError), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    bIsValid = false;
                }

                //------------ To check Timeentry exist --------------
                ods = new DataSet();
                // The parameter list is rebuilt so that the time entry statement receives exactly
                // one value, the same request id used in the lookup.
                sSQL = string.Empty;
                oParams = new List<string>();
                oParams.Add(iRequestId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestSqlSatements.CheckTimeEntryExist, oParams);
                ods = oDBManager.GetData(sSQL, false);
                // Only a missing DataSet or one with no tables fails here. A table with zero rows
                // passes on to the count check and is treated as having no time entries.
                if (ods == null || ods.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.UserVerificationError), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    iReturn = CEnumerator.ReturnCode.Failure;
                    return iReturn;
                }

                // Blocks deletion when the first row's CNT value reads exactly "1". The test
                // compares text, so values such as "0" or "2" do not match and fall through to the
                // ownership result.
                if (ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0 && ods.Tables[0].Rows[0]["CNT"].ToString() == "1")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.DeleteTimeRequest), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    iReturn = CEnumerator.ReturnCode.Failure;
                    return iReturn;
                }


                // Reached only when the time entry check did not block. Success also needs the
                // owner check to have passed; otherwise iReturn stays Failure and the ownership
                // message is already recorded.
                if (bIsValid)
                    iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception, including the structure error thrown above, becomes one error
                // message carrying its text. iReturn is still Failure here because Success is only
                // assigned by the last statement of the try block.
                oParams = new List<string>();
                oParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.UnknownException, oParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, so each
                // starting diagnosis call is paired with a finishing call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oParams = null;
                oDBManager = null;
                oArgs = null;
                oTimeRequestValidation = null;
                ods = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Delete Time Request 
        /// </summary>
        /// <param name="oDsInput"> As System.Data.DataSet </param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode DeleteTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> oParams = null;
            List<string> oArgs = null;
            List<string> oSql = null;
            string sSQL = string.Empty;
            CTools oTools = null;
            CWorkBreakdownStructure oWorkBreakdown = new CWorkBreakdownStructure(ref moBaton);
            int iRequestId = -1;
            

            try
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);                
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Repeats the structural check before validation, so malformed input is reported
                // before any validation query. The throw is caught by this method's own catch
                // block.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.InputStructureError));
                }

                // The lookup, ownership and time entry checks must all pass before the delete
                // statement is built. The validator has already added its messages, so this path
                // returns Failure without adding another.
                if (ValidateDeleteTimeRequest(oDsInput) is CEnumerator.ReturnCode.Failure)
                {
                    return iReturn;
                }

                oSql = new List<string>();
                // Parses the id again from the first INPUT_MAIN row with the same fallback to 0,
                // so validation and deletion act on the same value.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), out iRequestId);
                oParams = new List<string>();
                oParams.Add(iRequestId.ToString());
                // ExecuteSQL takes a list of statements; here the list holds the single delete
                // statement for this request id.
                oSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestSqlSatements.DeleteTimeRequest, oParams));
                  
                // A result other than Success returns Failure, and this method adds no message of
                // its own.
                if (oDBManager.ExecuteSQL(oSql) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }   

                iReturn = CEnumerator.ReturnCode.Success;
            }

            catch (Exception exc)
            {
                // Wraps the exception text in the module's unknown exception message. The method
                // then returns Failure, since Success is set only after ExecuteSQL succeeds.
                oParams = new List<string>();
                oParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.UnknownException, oParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oDBManager = null;
                oParams = null;
                oSql = null;
            }
            return iReturn;
        }


        #region Time request Grid Summary details
        /// <summary>
        /// To get the time request summary data of the user.
        /// </summary>
        /// <param name="iUserId">User id</param>
        /// <param name="iRowCount">Row Count</param>
        /// <param name="sFilterCondition">Additional condition</param>
        /// <param name="sFieldlist"></param>
        /// <returns><paramref name="oDataset"/> having the time request summary data</returns>
        /// <example>The following code example demonstrate how to call GetTimeRequestDetails</example>
        /// <code>
        /// CTimeSheet oTimeSheetAgent;
        /// System.Data.DataSet oDsTimeRequest;
        /// int iUserId=1;
        /// int iRowCount=0;
        /// string sFilterCondition=null;
        /// oTimeSheetAgent=new CTimeSheet();
        /// oDsTimeRequest=oTimeSheetAgent.GetTimeRequestDetails(iUserId,iRowCount,sFilterCondition); 
        /// </code>
        public DataSet GetTimeRequestDetails(int iUserId, int iRowCount, string sFilterCondition, string sFieldlist = "")
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oParams = null;
            string sSQL = string.Empty;
            DataSet oDataset = new DataSet();
            string actualfield = string.Empty;
            string finalfield = string.Empty;
            string sCondition = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oClsTools = new CTools(ref moBaton);


                // User ids below 1, such as 0 or -1, are rejected before any query. This method
                // has no catch, so the exception reaches the caller after the finally block logs
                // the finishing stage.
                if (iUserId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.InputStructureError));
                }

                oDataset = new DataSet();
                sSQL = string.Empty;

                oParams = new List<string>();
                oParams.Add(iUserId.ToString());
                // The user id is the single parameter given to the user summary statement.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestSqlSatements.GetUserTimeRequestSummary, oParams);

                // The DataSet returned by GetData replaces the one created above and is passed
                // back to the caller unchanged.
                oDataset = oDBManager.GetData(sSQL, true);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oParams = null;
            }

            return oDataset;
        }
        /// <summary>
        /// To get the time request summary data for the approver.
        /// </summary>
        /// <param name="iUserId">User id</param>
        /// <param name="iRowCount">Row Count</param>
        /// <param name="sFilterCondition">Additional condition</param>
        /// <param name="sFieldlist"></param>
        /// <returns><paramref name="oDataset"/> having the time request summary data</returns>
        /// <example>The following code example demonstrate how to call GetApproverTimeRequestDetails</example>
        /// <code>
        /// CTimeSheet oTimeSheetAgent;
        /// System.Data.DataSet oDsTimeRequest;
        /// int iUserId=1;
        /// int iRowCount=0;
        /// string sFilterCondition=null;
        /// oTimeSheetAgent=new CTimeSheet();
        /// oDsTimeRequest=oTimeSheetAgent.GetApproverTimeRequestDetails(iUserId,iRowCount,sFilterCondition); 
        /// </code>
        public DataSet GetApproverTimeRequestDetails(int iUserId, int iRowCount, string sFilterCondition, string sFieldlist = "")
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oParams = null;
            string sSQL = string.Empty;
            DataSet oDataset = new DataSet();
            string actualfield = string.Empty;
            string finalfield = string.Empty;
            string sCondition = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oClsTools = new CTools(ref moBaton);


                // Applies the same range rule as the user summary: an id below 1 throws straight
                // to the caller, because this method has no catch.
                if (iUserId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestMessages.InputStructureError));
                }

                oDataset = new DataSet();
                sSQL = string.Empty;

                oParams = new List<string>();
                oParams.Add(iUserId.ToString());
                // The only difference from GetTimeRequestDetails is the statement id, which
                // selects the approver summary instead of the user summary.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeRequest, (int)CEnumerator.TimeRequestSqlSatements.GetApproverTimeRequestSummary, oParams);
               
                oDataset = oDBManager.GetData(sSQL, true);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oParams = null;
            }

            return oDataset;
        }
        #endregion
        #endregion

        #region Approve Time Request
        /// <summary>
        /// Schema declaration of approve time request
        /// </summary>
        /// <returns> Schema of the approve Time request</returns>
        public DataSet GetSchemaApproveTimeRequest()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsTimeApprove = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                oTools = new CTools(ref moBaton);

                //Add PROCESS DATA MAIN
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column of the header table, and it is added with two
                // extra flags that the detail columns do not receive.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oDsTimeApprove.Tables.Add(oDt);
                // The primary key is set after the table joins the DataSet. Adding a second
                // INPUT_MAIN row with the same PROCESS_ID then raises a constraint error, and a
                // null key value is refused as well.
                oDsTimeApprove.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsTimeApprove.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDt = new DataTable();
                // The detail table has no key, so several rows can share one PROCESS_ID, one per
                // REQUEST_ID with its REMARKS. No DataRelation links it to INPUT_MAIN, so rows are
                // matched by value only.
                oDt.TableName = "APPROVE_DTL";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Integer);
                // REMARKS is the only detail column given an extra flag.
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.VarChar, true);
                oDsTimeApprove.Tables.Add(oDt);

                
            }
            finally
            {
                // This method has no catch block, so an error while building the schema reaches
                // the caller after the finishing diagnosis is logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oDt = null;
                oTools = null;
            }

            return oDsTimeApprove;
        }
        #endregion

        #region Review Time Request
        /// <summary>
        /// Schema declaration of Review time request
        /// </summary>
        /// <returns> Schema of the Review Time request</returns>
        public DataSet GetSchemaReviewTimeRequest()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsReview = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                oTools = new CTools(ref moBaton);

                //Add PROCESS DATA MAIN
                oDt = new DataTable();
                // Builds the same INPUT_MAIN header as the approve schema, with the same
                // PROCESS_ID key and duplicate rule.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oDsReview.Tables.Add(oDt);
                oDsReview.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsReview.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDt = new DataTable();
                // Only the table name differs from the approve detail table; the columns and flags
                // are identical, and there is no key or relation.
                oDt.TableName = "REVIEW_DTL";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.VarChar, true);
                oDsReview.Tables.Add(oDt);

            }
            finally
            {
                // Runs even when schema building throws, keeping the starting and finishing
                // diagnosis calls paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oDt = null;
                oTools = null;
            }

            return oDsReview;
        }
        #endregion

        #region Submit Time Request
        /// <summary>
        /// Schema declaration of Submit time request
        /// </summary>
        /// <returns> Schema of the Submit Time request</returns>
        public DataSet GetSchemaSubmitTimeRequest()
        {   
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsSubmit = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                oTools = new CTools(ref moBaton);

                //Add PROCESS DATA MAIN
                oDt = new DataTable();
                // The header table and its primary key follow the same pattern as the approve and
                // review schemas.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oDsSubmit.Tables.Add(oDt);
                oDsSubmit.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSubmit.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDt = new DataTable();
                // Holds one row per request to submit, linked to the header only by PROCESS_ID
                // value.
                oDt.TableName = "SUBMIT_DTL";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.VarChar, true);
                oDsSubmit.Tables.Add(oDt);

            }
            finally
            {
                // No catch block here either, so errors propagate once the finishing diagnosis has
                // been logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oDt = null;
                oTools = null;
            }

            return oDsSubmit;
        }
        #endregion

        #region Reject Time Request
        /// <summary>
        /// Schema declaration of Reject time request
        /// </summary>
        /// <returns> Schema of the Reject Time request</returns>
        public DataSet GetSchemaRejectTimeRequest()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsReject = new DataSet();
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartingStage);
                oTools = new CTools(ref moBaton);

                //Add PROCESS DATA MAIN
                oDt = new DataTable();
                // The header is keyed on PROCESS_ID, so the header table accepts at most one row
                // per process id.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, true);
                oDsReject.Tables.Add(oDt);
                oDsReject.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsReject.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDt = new DataTable();
                // The reject detail table mirrors the other detail tables; a reason for each
                // REQUEST_ID goes in REMARKS.
                oDt.TableName = "REJECT_DTL";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.VarChar, true);
                oDsReject.Tables.Add(oDt);


            }
            finally
            {
                // Logs the finishing stage on both normal return and exception.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishingStage);
                oDiag = null;
                oDt = null;
                oTools = null;
            }

            return oDsReject;
        }
        #endregion
    }
}
