/*
 * Records one processing step on a defect issue and then queues notification mail for it.
 * ProcessIssue reads the issue's stored row and works out the previous and next status. It then
 * collects SQL text in oListString: an optional IS_ACTIVE reset, a new or edited process-log row,
 * image links, a close or reopen update and, last, the issue header update. That list runs in one
 * ExecuteSQL call, and only after it succeeds is the process id written back to the header, a
 * status change logged and mail recipients chosen by the status transition. Mail details gathered
 * by CMail.FrameMailStructure are sent in a background task on a copied baton, so the method
 * returns without waiting for delivery.
 */
#region "References"
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Newtonsoft.Json;
using System.Security.Policy;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Document;
using Wrench_DataContract.Mail;
#endregion

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns Success only once the SQL batch has run. The null-input, missing-issue and
        /// exception paths add a message to moBaton.Messages. Because oReturnCode is set to Success
        /// before the mail section, an exception thrown while choosing or framing mail is caught
        /// and still returns Success. The header's ISSUE_PROCESS_ID is updated in place, so after
        /// the call the caller sees the log row id.
        /// </summary>
        public CEnumerator.ReturnCode ProcessIssue(IssueProcessLog oIssueProcess)
        {
            #region "Variable Declaration"
            // Starts as Failure, so an exception thrown before the batch succeeds returns Failure
            // from the catch path.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Used for the issue read, the batch and the recipient reads; the close branch
            // replaces it with a fresh instance before its COUNT query.
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oListString = null;
            List<string> generic = null;
            CTools oTools = null;
            DataSet oDS = null;
            CDocument oCDocument = null;
            List<string> parameters = null;
            DataSet oDsCurIssue = null;
            DataSet oParameters = null;
            List<SQL> lstParam = null;
            DataSet oDsUserList = null;
            MailRequest oMR = null;
            MailList oML = null;
            CMail oMail = null;
            DataSet oDsMailDetails = null;

            // Set when any of the three recipient tables in the approver, to-user and owner branch
            // has rows; it decides whether that request is framed.
            bool bMailsAvailable = false;
            // Given to each MailList as PROCESS_ID and raised by one after each request is built,
            // so two requests in one call carry 1 and 2.
            int processId = 1;
            // Status stored on the issue before this step. It stays -1 only until the read,
            // because TryParse writes 0 when the value does not parse.
            int intPreviousStatus = -1;
            string strPreviousStatus = string.Empty;
            string strCurrentStatus = string.Empty;
            // Requested status from the header. It stays -1 when ISSUE_STATUS is null, and then
            // only the reopen test below can still match, when the stored status is 4 or 5.
            int intNextStatus = -1;
            // Set when SQL 110 reports a non-zero COUNT on a close step; it keeps ISSUE_STATUS and
            // ACTUAL_FINISH_DATE out of the header update.
            bool bIsClosed = false;
            string strIssueRefno = string.Empty;
            string strSQL = string.Empty;
            // Process-log row id that the image rows use and that is written back to the header.
            // It is a new id from GetNextId, or the caller's id on operation 18.
            int issueProcessId = -1;
            int issueId = -1;
            // Close date. It stays default(DateTime) unless the next status is 5.
            DateTime procDts = default(DateTime);

            #endregion

            try
            {
                #region "Method Calls"
                // Paired with the Exit call in finally, which runs on every return path below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oCDocument = new CDocument(ref moBaton);
                oMail = new CMail(ref moBaton);
                #endregion

                #region "Validation"
                // A null request adds message 2 and returns before anything is read or queued.
                if (oIssueProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IssueManagement, 2, null, 1));
                    oReturnCode = CEnumerator.ReturnCode.Failure;
                    return oReturnCode;
                }
                // On a Failure from ValidateProcessIssue nothing has been queued or written yet.
                if (ValidateProcessIssue(oIssueProcess) == CEnumerator.ReturnCode.Failure)
                {
                    oReturnCode = CEnumerator.ReturnCode.Failure;
                    return oReturnCode;
                }
                #endregion


                #region "Populate"

                // Statements are appended here in a fixed order for the single ExecuteSQL call;
                // nothing is written to the database before that call.
                oListString = new List<string>();

                #region "SQL - Header"

                issueId = (int)oIssueProcess.issueProcessHeader.ISSUE_ID;
                if (oIssueProcess.issueProcessHeader.ISSUE_STATUS != null)
                {
                    intNextStatus = (int)oIssueProcess.issueProcessHeader.ISSUE_STATUS;
                }

                generic = new List<string>();
                generic.Add(Convert.ToString(oIssueProcess.issueProcessHeader.ISSUE_ID));
                // Query 20 loads the stored issue row by id. Its ISSUE_REF_NO feeds the change-log
                // text, and its ISSUE_STATUS feeds the transition rules.
                string strSql = CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 20);

                lstParam = new List<SQL>()
                {
                    new SQL {Query = strSql, Parameter = generic}
                };

                oDsCurIssue = new DataSet();
                oDsCurIssue = oDBManager.GetData(lstParam);
                // A missing issue adds message 3 and returns Failure before any statement is
                // queued.
                if (oDsCurIssue == null || oDsCurIssue.Tables.Count < 1 || oDsCurIssue.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IssueManagement, 3, null, 1));
                    oReturnCode = CEnumerator.ReturnCode.Failure;
                    return oReturnCode;
                }
                strIssueRefno = oDsCurIssue.Tables[0].Rows[0]["ISSUE_REF_NO"].ToString();
                // A status that does not parse becomes 0 here, because TryParse writes 0 to its
                // out argument on failure.
                Int32.TryParse(oDsCurIssue.Tables[0].Rows[0]["ISSUE_STATUS"].ToString(), out intPreviousStatus);
                // A move from 2 back to 1 is treated as coming from 0. ISSUE_PREVIOUS_STATUS is
                // then logged as 0, and the change log uses GetStatusMessage(0) for the old
                // status.
                if (intPreviousStatus == 2 && intNextStatus == 1)
                    intPreviousStatus = 0;
                #region "IS_ACTIVE update"
                // A move from 4, 5 or 6 back to 2 first queues SQL 1024, which sets IS_ACTIVE to 0
                // for this issue id. For example, 5 to 2 adds this update, the reopen update and
                // the header update to the batch.
                if ((intPreviousStatus == 4 &&
                        intNextStatus == 2) ||
                        (intPreviousStatus == 5 &&
                        intNextStatus == 2) ||
                        (intPreviousStatus == 6 &&
                        intNextStatus == 2))
                {
                    oParameters = new DataSet();
                    // GetSetStatement turns this parameter set into the text passed as the first
                    // argument of SQL 1024, with the issue id second.
                    CSQLManager.MakeParm(ref oParameters, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.Equal);
                    string strGenParam = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters);
                    // The update is queued only when GetSetStatement returns text.
                    if (!string.IsNullOrEmpty(strGenParam))
                    {
                        parameters = new List<string>();
                        parameters.Add(strGenParam);
                        parameters.Add(issueId.ToString());
                        oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1024, parameters));
                    }
                }
                #endregion

                if (oIssueProcess.issueProcessHeader != null)
                {
                    // Operation 18 edits an existing process-log row, identified by the
                    // ISSUE_PROCESS_ID supplied by the caller. No new id is taken on this path, so
                    // issueProcessId takes the caller's id. It is used for image rows and is written
                    // back to the header at the end.
                    if (oIssueProcess.issueProcessHeader.OPERATION_ID != null && oIssueProcess.issueProcessHeader.OPERATION_ID == 18)
                    {
                        // If the caller's ISSUE_PROCESS_ID does not parse, issueProcessId keeps
                        // its -1.
                        int intEditProcessId;
                        if (int.TryParse(Convert.ToString(oIssueProcess.issueProcessHeader.ISSUE_PROCESS_ID), out intEditProcessId))
                        {
                            issueProcessId = intEditProcessId;
                        }
                        // On operation 18 only IS_ACTIVE can change. With IS_ACTIVE null no
                        // parameter is made, and SQL 1021 is queued only if GetSetStatement still
                        // returns text.
                        oParameters = new DataSet();
                        if (oIssueProcess.issueProcessHeader.IS_ACTIVE != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.IS_ACTIVE), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        string strGenParam = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters);
                        if (!string.IsNullOrEmpty(strGenParam))
                        {
                            parameters = new List<string>();
                            parameters.Add(strGenParam);
                            parameters.Add(Convert.ToString(oIssueProcess.issueProcessHeader.ISSUE_PROCESS_ID));
                            oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1021, parameters));
                        }
                    }
                    else
                    {
                        // The id is taken before the batch runs so that image rows queued below
                        // can refer to the same log row.
                        issueProcessId = GetNextId(Wrench_Shared.CEnumerator.DefectManagement.Identifiers.ISSUE_PROCESS_ID, 1);
                        oParameters = new DataSet();
                        CSQLManager.MakeParm(ref oParameters, "ISSUE_PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(issueProcessId), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "ISSUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, issueId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // USER_ID falls back to the session user in moBaton when the request names
                        // none.
                        if (oIssueProcess.issueProcessHeader.USER_ID != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.USER_ID), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oParameters, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oIssueProcess.issueProcessHeader.ISSUE_STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "ISSUE_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.ISSUE_STATUS), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // COMMENTS takes the request's COMMENTS when that is non-empty, otherwise
                        // RECTIFICATION_REMARKS when that is not null, even if it is empty. When
                        // both are missing, no COMMENTS value is set.
                        if (!String.IsNullOrEmpty(oIssueProcess.issueProcessHeader.COMMENTS))
                        {
                            CSQLManager.MakeParm(ref oParameters, "COMMENTS", CEnumerator.DBManager.DataTypes.STRING, Convert.ToString(oIssueProcess.issueProcessHeader.COMMENTS), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oIssueProcess.issueProcessHeader.RECTIFICATION_REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "COMMENTS", CEnumerator.DBManager.DataTypes.STRING, oIssueProcess.issueProcessHeader.RECTIFICATION_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                        }
                        CSQLManager.MakeParm(ref oParameters, "LOG_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Datetime), CEnumerator.DBManager.DBOperators.Equal);
                        if (oIssueProcess.issueProcessHeader.IS_ACTIVE != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.IS_ACTIVE), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        if (oIssueProcess.issueProcessHeader.RECTIFICATION_STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oParameters, "RECTIFICATION_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.RECTIFICATION_STATUS), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        // Stores the stored status after the 2-to-1 remap, so that case records 0.
                        CSQLManager.MakeParm(ref oParameters, "ISSUE_PREVIOUS_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(intPreviousStatus), CEnumerator.DBManager.DBOperators.Equal);
                        oListString.Add(CSQLManager.GetSQL("ISSUE_PROCESS_LOG", oParameters));
                    }
                }
                #endregion

                #region "SQL - Images"

                // Each image entry either relinks an existing file to this step, stores a new
                // upload, or references a known FILE_ID.
                if (oIssueProcess.issueProcessImages != null && oIssueProcess.issueProcessImages.Count > 0)
                {
                    oCDocument = new CDocument(ref moBaton);

                    for (int i = 0; i < oIssueProcess.issueProcessImages.Count; i++)
                    {
                        if (oIssueProcess.issueProcessImages[i].OPERATION_ID != null)
                        {
                            // Operation 17 queues SQL 1018 with a set statement that assigns this
                            // step's ISSUE_PROCESS_ID, plus the issue id and FILE_ID. It then
                            // skips the ISSUE_IMAGES row built below.
                            if (oIssueProcess.issueProcessImages[i].OPERATION_ID == 17)
                            {
                                oParameters = new DataSet();
                                CSQLManager.MakeParm(ref oParameters, "ISSUE_PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(issueProcessId), CEnumerator.DBManager.DBOperators.Equal);
                                
                                parameters = new List<string>();                                
                                parameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters));
                                parameters.Add(issueId.ToString());
                                parameters.Add(Convert.ToString(oIssueProcess.issueProcessImages[i].FILE_ID));
                                oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1018, parameters));
                                continue;
                            }
                        }
                        int intFileId = -1;
                        // A TEMP_FILE_URL marks a new upload, which ManageFile stores as a defect
                        // management file; it returns the file's id through intFileId. A failure
                        // returns at once, before ExecuteSQL, so none of the queued statements
                        // run.
                        if (!string.IsNullOrEmpty(oIssueProcess.issueProcessImages[i].TEMP_FILE_URL))
                        {
                            if (oCDocument.ManageFile(CEnumerator.Document.DocumentType.DEFECT_MANAGEMENT_FILE, oIssueProcess.issueProcessImages[i].ORIGINAL_FILE_NAME,
                                oIssueProcess.issueProcessImages[i].TEMP_FILE_URL, "", 0, ref intFileId, "", -1, ""
                                , oIssueProcess.issueProcessImages[i].FILE_BASE64_STRING, 0, 0, 0, null, -1, -1) != CEnumerator.ReturnCode.Success)
                            {
                                oReturnCode = CEnumerator.ReturnCode.Failure;
                                return oReturnCode;
                            }
                        }
                        else
                        {
                            // Otherwise the entry's FILE_ID is used. A null or unparsable value
                            // gives 0, because TryParse writes 0 on failure, and no image row is
                            // made.
                            int.TryParse(Convert.ToString(oIssueProcess.issueProcessImages[i].FILE_ID), out intFileId);
                        }

                        // Only positive file ids get an ISSUE_IMAGES row, with IMAGE_TYPE 2 and
                        // this step's ISSUE_PROCESS_ID.
                        if (intFileId > 0)
                        {
                            oParameters = new DataSet();
                            CSQLManager.MakeParm(ref oParameters, "ISSUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, issueId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oParameters, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, intFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oParameters, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, "2", CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oParameters, "ISSUE_PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, issueProcessId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            oListString.Add(CSQLManager.GetSQL("ISSUE_IMAGES", oParameters));// Issue process image logging
                        }
                    }
                }

                #endregion

                #region "SQL - Closure and Non Active Logs"

                // Status 5 is the close step. SQL 110, given the issue id and the session user,
                // returns a COUNT, and any value other than "0" marks the issue as already closed
                // for the header update below.
                if (intNextStatus == 5)
                {
                    #region "Prepare Dynamic Function params, Close Operation"
                    oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                    oTools = new CTools(ref moBaton);
                    parameters = new List<string>();
                    parameters.Add(Convert.ToString(issueId));
                    parameters.Add(Convert.ToString(moBaton.iUserId));
                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 110, parameters);
                    
                    oDS = new DataSet();
                    oDS = oDBManager.GetData(strSQL);
                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0 && !oDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        bIsClosed = true;
                    }
                    // The close date is the request's ACTUAL_FINISH_DATE, or the current time from
                    // CTools when the request gives none.
                    if (oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE != null)
                    {
                        procDts = oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE.Value;
                    }
                    else
                    {
                        procDts = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Datetime));
                    }
                    #endregion
                    #region "Prepare Dynamic params, Close Operation"
                    // SQL 1009 is queued on every close step, whatever COUNT returned. It sets
                    // IS_CLOSED to 1 and CLOSED_ON to procDts, with the issue id and session user
                    // as further arguments.
                    oParameters = new DataSet();
                    CSQLManager.MakeParm(ref oParameters, "IS_CLOSED", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oParameters, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, procDts.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    parameters = new List<string>();
                    parameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters));
                    parameters.Add(issueId.ToString());
                    parameters.Add(moBaton.iUserId.ToString());

                    oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1009, parameters));
                    #endregion
                }
                else if (((intPreviousStatus == 5 && intNextStatus != 5) ||
                        (intPreviousStatus == 4 && intNextStatus != 4)))
                {
                    #region "Prepare Dynamic params, Issue Reopen Operation"
                    oParameters = new DataSet();
                    CSQLManager.MakeParm(ref oParameters, "IS_CLOSED", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oParameters, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.Equal);
                    parameters = new List<string>();
                    parameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters));
                    parameters.Add(issueId.ToString());
                    oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1010, parameters));
                    #endregion
                }
                #endregion

                #region "SQL - Issue Header Update"

                #region "Prepare Dynamic params, Issue Header Update"
                // SQL 1005 is queued on every path that reaches this point and is the last
                // statement in the batch.
                oParameters = new DataSet();
                CSQLManager.MakeParm(ref oParameters, "ISSUE_ID", CEnumerator.DBManager.DataTypes.INTEGER, issueId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oIssueProcess.issueProcessHeader.USER_ID != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.USER_ID), CEnumerator.DBManager.DBOperators.Equal);
                }
                // ISSUE_STATUS is left unchanged when SQL 110 reported the issue as closed.
                if (oIssueProcess.issueProcessHeader.ISSUE_STATUS != null && !bIsClosed)
                {
                    CSQLManager.MakeParm(ref oParameters, "ISSUE_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.ISSUE_STATUS), CEnumerator.DBManager.DBOperators.Equal);
                }
                if (oIssueProcess.issueProcessHeader.RECTIFICATION_STATUS != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "RECTIFICATION_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(oIssueProcess.issueProcessHeader.RECTIFICATION_STATUS), CEnumerator.DBManager.DBOperators.Equal);
                }
                if (oIssueProcess.issueProcessHeader.RECTIFICATION_REMARKS != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "RECTIFICATION_REMARKS", CEnumerator.DBManager.DataTypes.STRING, oIssueProcess.issueProcessHeader.RECTIFICATION_REMARKS, CEnumerator.DBManager.DBOperators.Equal);
                }
                // RECTIFIED_BY and RECTIFIED_ON are set to the session user and the current time
                // on every step, whatever the request contains.
                CSQLManager.MakeParm(ref oParameters, "RECTIFIED_BY", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(moBaton.iUserId), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParameters, "RECTIFIED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Datetime), CEnumerator.DBManager.DBOperators.Equal);
                // When the status is not 5, procDts is still default(DateTime), which the SQL
                // layer writes as NULL, so a step that is not a close clears ACTUAL_FINISH_DATE.
                if (!bIsClosed)
                {
                    // On a close step that SQL 110 did not flag, this writes the same procDts used
                    // for CLOSED_ON.
                    CSQLManager.MakeParm(ref oParameters, "ACTUAL_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, procDts.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                
                parameters = new List<string>();
                parameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameters));
                parameters.Add(issueId.ToString());

                oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 1005, parameters));
                #endregion
                #endregion

                #region "SQL - Execute"
                // Batch order is: IS_ACTIVE reset, process-log row, image statements, close or
                // reopen update, header update.
                if (oListString.Count > 0)
                {
                    // A failed batch returns before the id write-back, the status log and the
                    // mail.
                    if (oDBManager.ExecuteSQL(oListString) == CEnumerator.ReturnCode.Failure)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Failure;
                        return oReturnCode;
                    }
                    // The id is written back only after the batch succeeds. On the operation-18
                    // path it is the caller's id.
                    oIssueProcess.issueProcessHeader.ISSUE_PROCESS_ID = issueProcessId;

                    // The change is logged only when the requested status differs from the stored
                    // one after the 2-to-1 remap. For example, 3 to 3 logs nothing, and 2 to 1
                    // logs a change from status 0.
                    if (oIssueProcess.issueProcessHeader.ISSUE_STATUS != null && oIssueProcess.issueProcessHeader.ISSUE_STATUS != intPreviousStatus)
                    {
                        strPreviousStatus = GetStatusMessage(intPreviousStatus);
                        strCurrentStatus = GetStatusMessage((int)oIssueProcess.issueProcessHeader.ISSUE_STATUS);
                        LogOperation(CEnumerator.DefectManagement.Operations.STATUSCHANGED, string.Concat("Issue '", strIssueRefno, "' status changed from ", strPreviousStatus, " to ", strCurrentStatus, "."), (int)oIssueProcess.issueProcessHeader.ISSUE_ID, 70);
                    }

                    // Success is set before mail is prepared, so later mail errors do not change
                    // the result.
                    oReturnCode = CEnumerator.ReturnCode.Success;

                    #region "Mail"

                    // One DataSet, passed by ref, collects the details from every
                    // FrameMailStructure call below and is sent once at the end.
                    oDsMailDetails = new DataSet();
                    // Next status 4 mails the user ids from SQL 26, narrowed to USER_ID, under
                    // sub-operation 3.
                    if (intNextStatus == 4)
                    {
                        #region "New - > Closed: Owner"

                        //**OPERATION_ID = 94 PARAMS **
                        //    LINKED_ID
                        //    USER_ID
                        generic = new List<string>();
                        generic.Add(Convert.ToString(issueId));
                        generic.Add("");
                        oDsUserList = new DataSet();
                        oDsUserList = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 26, generic), "USER_ID"));

                        if (oDsUserList != null && oDsUserList.Tables.Count > 0 && oDsUserList.Tables[0].Rows.Count > 0)
                        {
                            List<MailInternalUser> mailInternalUsers = new List<MailInternalUser>();

                            // row.Field<int> needs USER_ID to be a non-null int. A null value
                            // throws, which the catch block handles while the result stays
                            // Success.
                            mailInternalUsers = oDsUserList.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = 0
                            }).ToList();

                            oML = new MailList();
                            oMR = new MailRequest();
                            oMR.mailList = new List<MailList>();
                            oML.PROCESS_ID = processId;
                            // Each header names the issue in OBJECT_ID with operation 94. Only
                            // SUB_OPERATION_ID differs across the four requests in this method: 3,
                            // 6, 7 and 8.
                            oML.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { issueId },
                                OPERATION_ID = 94,
                                SUB_OPERATION_ID = 3,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1
                            };

                            oML.mailInternalUsers = new List<MailInternalUser>();
                            oML.mailInternalUsers.AddRange(mailInternalUsers);

                            oMR.mailList.Add(oML);
                            // Raising processId here gives each MailList in this call a distinct
                            // PROCESS_ID.
                            processId++;
                            oMail.FrameMailStructure(oMR, ref oDsMailDetails);
                        }
                        #endregion
                    }
                    // Any move into 2 from another status mails the users from SQL 24 under
                    // sub-operation 6. Moves from 4, 5 or 6 into 2 also match the next block, so
                    // two requests are framed, with processId 1 and 2.
                    if (intPreviousStatus != 2 && intNextStatus == 2)
                    {
                        #region "Open\In Progress -> Completion: Resp User"

                        //**OPERATION_ID = 94 PARAMS **
                        //    LINKED_ID
                        //    USER_ID
                        generic = new List<string>();
                        generic.Add(Convert.ToString(issueId));
                        generic.Add("");
                        oDsUserList = new DataSet();
                        oDsUserList = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 24, generic), "USER_ID"));

                        if (oDsUserList != null && oDsUserList.Tables.Count > 0 && oDsUserList.Tables[0].Rows.Count > 0)
                        {
                            List<MailInternalUser> mailInternalUsers = new List<MailInternalUser>();

                            mailInternalUsers = oDsUserList.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = 0
                            }).ToList();

                            oML = new MailList();
                            oMR = new MailRequest();
                            oMR.mailList = new List<MailList>();
                            oML.PROCESS_ID = processId;
                            oML.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { issueId },
                                OPERATION_ID = 94,
                                SUB_OPERATION_ID = 6,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1
                            };

                            oML.mailInternalUsers = new List<MailInternalUser>();
                            oML.mailInternalUsers.AddRange(mailInternalUsers);

                            oMR.mailList.Add(oML);
                            processId++;
                            oMail.FrameMailStructure(oMR, ref oDsMailDetails);
                        }
                        #endregion
                    }
                    // These five transitions mail under sub-operation 7 in one MailList. The
                    // recipients are the approver from query 20 and the users from SQL 25 and SQL
                    // 26. oListString is reused as a list of queries here, since the batch has
                    // already run.
                    if (intPreviousStatus == 1 && intNextStatus == 6 ||
                        (intPreviousStatus == 2 && intNextStatus == 6) ||
                        (intPreviousStatus == 4 && intNextStatus == 2) ||
                        (intPreviousStatus == 5 && intNextStatus == 2) ||
                        (intPreviousStatus == 6 && intNextStatus == 2))
                    {
                        #region "Open -> Completion: Verifiers/Approvers and Resolved -> Completion,Closed/Cancelled/Resolved-Re-Open : Verifiers/Approvers/ToUsers/RespUser "

                        //**OPERATION_ID = 94 PARAMS **
                        //    LINKED_ID
                        //    USER_ID
                        generic = new List<string>();
                        generic.Add(Convert.ToString(issueId));
                        generic.Add("");
                        oListString = new List<string>();
                        oListString.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 20, generic), "APPROVER"));//APPROVER
                        oListString.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 25, generic), "USER_ID"));//TO
                        oListString.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 26, generic), "USER_ID"));//OWNER
                        oDsUserList = new DataSet();
                        oDsUserList = oDBManager.GetData(oListString);

                        if (oDsUserList != null && oDsUserList.Tables.Count > 0)
                        {
                            oML = new MailList();
                            oMR = new MailRequest();
                            oMR.mailList = new List<MailList>();
                            oML.PROCESS_ID = processId;
                            oML.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { issueId },
                                OPERATION_ID = 94,
                                SUB_OPERATION_ID = 7,
                                EXT_MAIL_TYPE = 1,
                                CONTENT_TYPE = 1
                            };

                            oML.mailInternalUsers = new List<MailInternalUser>();
                            // Only the first row's APPROVER is used.
                            if (oDsUserList.Tables[0].Rows.Count > 0)//APPROVER
                            {
                                oML.mailInternalUsers.Add(new MailInternalUser
                                {
                                    USER_ID = Convert.ToInt32(oDsUserList.Tables[0].Rows[0]["APPROVER"]),
                                    MAIL_MODE = 0
                                });
                                bMailsAvailable = true;
                            }
                            if (oDsUserList.Tables[1].Rows.Count > 0)//TO - User list 
                            {
                                List<MailInternalUser> arg = oDsUserList.Tables[1].AsEnumerable().Select(row => new MailInternalUser
                                {
                                    USER_ID = row.Field<int>("USER_ID"),
                                    MAIL_MODE = 0
                                }).ToList();
                                oML.mailInternalUsers.AddRange(arg);
                                bMailsAvailable = true;
                            }
                            if (oDsUserList.Tables[2].Rows.Count > 0)//Owner user
                            {
                                List<MailInternalUser> arg = oDsUserList.Tables[2].AsEnumerable().Select(row => new MailInternalUser
                                {
                                    USER_ID = row.Field<int>("USER_ID"),
                                    MAIL_MODE = 0
                                }).ToList();
                                oML.mailInternalUsers.AddRange(arg);
                                bMailsAvailable = true;
                            }
                            // processId is raised even when no recipients were found and nothing
                            // is framed.
                            oMR.mailList.Add(oML);
                            processId++;

                            if (bMailsAvailable)
                            {
                                oMail.FrameMailStructure(oMR, ref oDsMailDetails);
                            }
                        }
                        #endregion
                    }
                    // A close step mails SQL 26's users under sub-operation 8, leaving out the
                    // session user who made the change. If that leaves no one, nothing is framed
                    // and processId is not raised.
                    if (intNextStatus == 5)
                    {
                        #region "Resolved"

                        //**OPERATION_ID = 94 PARAMS **
                        //    LINKED_ID
                        //    USER_ID
                        generic = new List<string>();
                        generic.Add(Convert.ToString(issueId));
                        generic.Add("");
                        oListString = new List<string>();
                        oListString.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IssueManagement, 26, generic), "USER_ID"));
                        oDsUserList = new DataSet();
                        oDsUserList = oDBManager.GetData(oListString);

                        if (oDsUserList != null && oDsUserList.Tables.Count > 0 && oDsUserList.Tables[0].Rows.Count > 0)
                        {
                            List<MailInternalUser> mailInternalUsers = new List<MailInternalUser>();

                            mailInternalUsers = oDsUserList.Tables[0].AsEnumerable().Where(row => row.Field<int>("USER_ID") != moBaton.iUserId).Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = 0
                            }).ToList();
                            if (mailInternalUsers.Count > 0)
                            {
                                oML = new MailList();
                                oMR = new MailRequest();
                                oMR.mailList = new List<MailList>();
                                oML.PROCESS_ID = processId;
                                oML.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int> { issueId },
                                    OPERATION_ID = 94,
                                    SUB_OPERATION_ID = 8,
                                    EXT_MAIL_TYPE = 1,
                                    CONTENT_TYPE = 1
                                };

                                oML.mailInternalUsers = new List<MailInternalUser>();
                                oML.mailInternalUsers.AddRange(mailInternalUsers);

                                oMR.mailList.Add(oML);
                                processId++;
                                oMail.FrameMailStructure(oMR, ref oDsMailDetails);
                            }
                        }

                        #endregion
                    }
                    // Mail is sent only if framing produced at least one row in the first table.
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        CUtility oCUtility = new CUtility(ref moBaton);
                        // The background task gets its own CMail, built on a baton copy from
                        // CUtility.CopyBaton rather than on moBaton.
                        CBaton oBaton = oCUtility.CopyBaton(moBaton);
                        CMail oMailThread = new CMail(ref oBaton);
                        // The task is started and not awaited. Its outcome does not affect the
                        // returned code, and the catch block here does not catch its exceptions.
                        Task.Factory.StartNew(() => {
                            oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ADD, ref oDsMailDetails,true,true);
                        });
                    }
                    #endregion
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                #region "Exception"

                // Any exception adds message 1 carrying ex.Message. oReturnCode keeps the value it
                // had, which is Success if the batch had already run.
                generic = new List<string>();
                generic.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.IssueManagement, 1, generic, 1));

                #endregion
            }
            finally
            {
                // Runs after every return above and after exceptions. oDsMailDetails is not
                // cleared here and stays captured by any started mail task.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oListString = null;
                oTools = null;
                generic = null;
                parameters = null;
                oCDocument = null;
                oDsCurIssue = null;
                oParameters = null;
                lstParam = null;
                oDsUserList = null;
                oMR = null;
                oML = null;
            }
            // Reached only after the catch block or after try ends without returning; the early
            // returns inside try leave through finally.
            return oReturnCode;
        }
    }
}
