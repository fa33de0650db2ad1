/*
 * Records one processing step on a snag and sends the mails that step calls for. ProcessSnag
 * checks the request, reads the snag's stored row for its reference number and previous status,
 * and compares that status with the one the request asks for. From that pair of statuses it queues
 * SQL in oSQLStatements: log-row changes, image links, closing data and the snag update. It runs
 * the whole list in one ExecuteSQL call, so no statement runs until all have been built. After
 * that call succeeds it writes an audit entry if the status changed, gathers mail recipients per
 * transition into oDsMailDetails, and saves those mails on a background task.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DefectManagement;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Document;
using static Wrench_Shared.CEnumerator.DBManager;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.Utilities;
using MailRequest = Wrench_DataContract.Mail.MailRequest;
using Document = Wrench_Shared.CEnumerator.Document;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        public ReturnCode ProcessSnag(SnagProcessLog oSnagProcess)
        {
            // Starts as FAILED so that every early return and every exception thrown before the
            // batch succeeds reports failure; only the step after ExecuteSQL sets SUCCESSFUL.
            ReturnCode oReturnCode = ReturnCode.FAILED;
            CDiagnostics oCDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> oParamList = null;
            List<string> oSQLStatements = null;
            CTools oCTools = null;
            DataSet oDs = null;
            CDocument oCDocument = null;
            List<string> oParam = null;
            List<Wrench_DataContract.Utilities.SQL> oSQLList = null;
            DataSet oCurrentSnagLog = null;
            DataSet oDsProcess = null;
            DataSet dsProces = null;
            MailRequest oMailRequest = null;
            MailList oMailList = null;
            CMail odMailFactory = null;
            DataSet oDsMailDetails = null;
            // Stays -1 on the operation 18 path, where no new log id is reserved.
            int iSnagId = -1;
            int iSnagProcessId = -1;
            int iFileId = -1;
            string sStatement = string.Empty;
            string sRefNum = string.Empty;
            bool bType = false;
            // PROCESS_ID for the next mail list framed into oDsMailDetails; it starts at 1 and
            // goes up by one per mail block.
            int iProcessId = 1;
            // Overwritten by int.TryParse before first use; a failed parse sets it to 0, not 1.
            int iStatus = 1;
            // Requested status; it stays -1 when the request carries none, which matches no status
            // check below except the reopen branch's "!=" tests.
            int iCurrentStatus = -1;
            string sOldValue = string.Empty;
            string sNewValue = string.Empty;
            // Set when query 109 returns a non-zero COUNT for this snag and the current user; the
            // snag update then leaves SNAG_STATUS and ACTUAL_FINISH_DATE out.
            bool bChkApproverId = false;
            List<string> oRow = null;
            DataSet oDS = null;
            // Left at default(DateTime) unless the request closes the snag; the snag update writes
            // this value either way.
            DateTime oActualDate = default(DateTime);
            string sWhere = string.Empty;

            try
            {
                // Pairs with the ProcedureBlockExit call in finally, which runs on every return
                // path.
                oCDiagnostic.WrenchDiagnosis(DiagnosisTrigger.ProcedureBlockEntry);
                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                oCDocument = new CDocument(ref moBaton);
                odMailFactory = new CMail(ref moBaton);

                if (oSnagProcess == null)
                {
                    // A null request is reported as an exception-type message and nothing is read
                    // or written.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, (int)Sec43Msgs.E_INPUT_INVALID), FilePath(), -1, -1, "", (int)MessageType.EXCEPTION);
                    return oReturnCode;
                }

                // A failed validation returns FAILED before any database access.
                if (ValidateProcessSnag(oSnagProcess) == ReturnCode.FAILED)
                {
                    return oReturnCode;
                }

                oSQLStatements = new List<string>();

                iSnagId = oSnagProcess.snagProcessHeader.SNAG_ID.Value;

                if (oSnagProcess.snagProcessHeader.SNAG_STATUS != null)
                {
                    iCurrentStatus = oSnagProcess.snagProcessHeader.SNAG_STATUS.Value;
                }

                oParamList = new List<string>();
                oParamList.Add(oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                // Query 7 is keyed only by the snag id here; its first row supplies SNAG_REF_NO
                // and SNAG_STATUS.
                sStatement = CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 7);
                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                oSQLList.Add(new Wrench_DataContract.Utilities.SQL { Query = sStatement, Parameter = oParamList });

                oCurrentSnagLog = new DataSet();
                oCurrentSnagLog = oCDBManager.GetData(oSQLList) as DataSet;

                // No stored row means the snag is unknown, so a warning is added and nothing is
                // queued.
                if (oCurrentSnagLog == null || oCurrentSnagLog.Tables.Count < 1 || oCurrentSnagLog.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, (int)Sec43Msgs.W_SNAG_NOTAVAIL), FilePath());
                    return oReturnCode;
                }

                sRefNum = oCurrentSnagLog.Tables[0].Rows[0]["SNAG_REF_NO"].ToString();
                // iStatus is the status stored before this call. A DBNull or non-numeric
                // SNAG_STATUS turns into an empty or unparseable string, so iStatus becomes 0.
                int.TryParse(oCurrentSnagLog.Tables[0].Rows[0]["SNAG_STATUS"].ToString(), out iStatus);
                #region Reset the previous status.
                // Moving from stored status 2 back to requested status 1 is treated as coming from
                // NEW_OR_CREATED. The log's SNAG_PREVIOUS_STATUS, the audit text and the mail
                // checks below all see that value.
                if (iStatus == 2 && iCurrentStatus == 1)
                {
                    iStatus = (int)SnagStatus.NEW_OR_CREATED;
                }
                #endregion
                #region Update Latest snag log as current is false.
                // Fires when the stored status is 4, 5 or 6 and the request asks for 2; the same
                // pairs also trigger the multi-role mail further down.
                if (((iStatus == 4 && (iCurrentStatus == 2) ||
                    ((iStatus == 5 && (iCurrentStatus == 2))) ||
                    ((iStatus == 6 && (iCurrentStatus == 2))))))
                {
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "IS_ACTIVE", DataTypes.INTEGER, "0", DBOperators.EQUALS);
                    // GetSetStatement turns the parameter set into a set clause, using the client
                    // time zone; statement 1023 is queued only if that clause is non-empty.
                    sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                    if (!String.IsNullOrEmpty(sWhere))
                    {
                        oParamList = new List<string>();
                        oParamList.Add(sWhere);
                        oParamList.Add(iSnagId.ToString());
                        // Statement 1023 takes the set clause and the snag id, so it sets
                        // IS_ACTIVE = 0 for this snag rather than for a single log row.
                        oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1023, oParamList));
                    }
                }
                #endregion
                if (oSnagProcess.snagProcessHeader != null)
                {
                    // Operation 18 edits an existing log row named by the request's
                    // SNAG_PROCESS_ID instead of adding one. Only IS_ACTIVE can be changed, and if
                    // the request gives none, oDS stays empty and statement 1020 is queued only
                    // when a set clause still comes back.
                    if (oSnagProcess.snagProcessHeader.OPERATION_ID.HasValue && oSnagProcess.snagProcessHeader.OPERATION_ID == 18)
                    {
                        oDS = new DataSet();
                        if (oSnagProcess.snagProcessHeader.IS_ACTIVE != null)
                        {
                            CSQLManager.MakeParm(ref oDS, "IS_ACTIVE", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.IS_ACTIVE.ToString(), DBOperators.EQUALS);
                        }
                        sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                        if (!String.IsNullOrEmpty(sWhere))
                        {
                            oParamList = new List<string>();
                            oParamList.Add(sWhere);
                            oParamList.Add(oSnagProcess.snagProcessHeader.SNAG_PROCESS_ID.ToString());
                            oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1020, oParamList));
                        }
                    }
                    else
                    {
                        // Every other operation reserves a fresh log id; this id keys the new row,
                        // is used for image links and is written back to the header after the
                        // batch succeeds.
                        iSnagProcessId = GetNextId(CEnumerator.DefectManagement.Identifiers.SNAG_PROCESS, 1);
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "SNAG_PROCESS_ID", DataTypes.INTEGER, iSnagProcessId.ToString(), DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDs, "SNAG_ID", DataTypes.INTEGER, iSnagId.ToString(), DBOperators.EQUALS);

                        // The log row always gets a USER_ID; if the request has none, the
                        // logged-in user from moBaton is used.
                        if (oSnagProcess.snagProcessHeader.USER_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_ID", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.USER_ID.Value.ToString(), DBOperators.EQUALS);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "USER_ID", DataTypes.INTEGER, moBaton.iUserId.ToString(), DBOperators.EQUALS);
                        }
                        if (oSnagProcess.snagProcessHeader.SNAG_STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "SNAG_STATUS", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.SNAG_STATUS.Value.ToString(), DBOperators.EQUALS);
                        }

                        // COMMENTS takes the request's comments, falls back to
                        // RECTIFICATION_REMARKS when comments are null or empty, and is left out
                        // when both are missing.
                        if (!String.IsNullOrEmpty(oSnagProcess.snagProcessHeader.COMMENTS))
                        {
                            CSQLManager.MakeParm(ref oDs, "COMMENTS", DataTypes.STRING, oSnagProcess.snagProcessHeader.COMMENTS.ToString(), DBOperators.EQUALS);
                        }
                        else if (oSnagProcess.snagProcessHeader.RECTIFICATION_REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "COMMENTS", DataTypes.STRING, oSnagProcess.snagProcessHeader.RECTIFICATION_REMARKS, DBOperators.EQUALS);
                        }
                        // LOG_DATE comes from CTools.GetDate, not from the request.
                        CSQLManager.MakeParm(ref oDs, "LOG_DATE", DataTypes.DATE, oCTools.GetDate(TimeAccuracy.DateTime), DBOperators.EQUALS);
                        if (oSnagProcess.snagProcessHeader.IS_ACTIVE != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "IS_ACTIVE", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.IS_ACTIVE.Value.ToString(), DBOperators.EQUALS);
                        }
                        if (oSnagProcess.snagProcessHeader.RECTIFICATION_STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "RECTIFICATION_STATUS", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.RECTIFICATION_STATUS.Value.ToString(), DBOperators.EQUALS);
                        }
                        // Stores the stored status, after the 2-to-1 reset above, so the log row
                        // keeps the status the snag had before this step.
                        CSQLManager.MakeParm(ref oDs, "SNAG_PREVIOUS_STATUS", DataTypes.INTEGER, iStatus.ToString(), DBOperators.EQUALS);
                        // Builds the statement for table SNAG_PROCESS_LOG from the columns
                        // collected in oDs; it runs only with the rest of the batch.
                        oSQLStatements.Add(CSQLManager.GetSQL("SNAG_PROCESS_LOG", oDs));
                    }
                }
                #region Used to update/insert into SNAG_IMAGES Table.
                if (oSnagProcess.snagProcessImages != null && oSnagProcess.snagProcessImages.Count > 0)
                {
                    // Creates a new CDocument on moBaton for the image uploads.
                    oCDocument = new CDocument(ref moBaton);
                    // Picks the log id that image rows point at: for example, a header with
                    // operation 18 and SNAG_PROCESS_ID 57 links images to 57, while any other
                    // operation uses the id reserved above.
                    string sImageProcessId = (oSnagProcess.snagProcessHeader.OPERATION_ID.HasValue && oSnagProcess.snagProcessHeader.OPERATION_ID == 18) ? oSnagProcess.snagProcessHeader.SNAG_PROCESS_ID.ToString() : iSnagProcessId.ToString();
                    for (int iLoop = 0; iLoop < oSnagProcess.snagProcessImages.Count; iLoop++)
                    {
                        // Operation 17 only relinks an existing image file to the log row. When
                        // the header used operation 18, the request's SNAG_PROCESS_ID is used.
                        if (oSnagProcess.snagProcessImages[iLoop].OPERATION_ID.HasValue && oSnagProcess.snagProcessImages[iLoop].OPERATION_ID == 17)
                        {
                            oDS = new DataSet();
                            // Statement 1017 takes the set clause, the snag id and the image's
                            // FILE_ID, so it repoints the existing image row at this log id.
                            CSQLManager.MakeParm(ref oDS, "SNAG_PROCESS_ID", DataTypes.INTEGER, sImageProcessId, DBOperators.EQUALS);
                            oParamList = new List<string>();
                            oParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                            oParamList.Add(iSnagId.ToString());
                            oParamList.Add(oSnagProcess.snagProcessImages[iLoop].FILE_ID.ToString());
                            oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1017, oParamList));
                            continue;
                        }
                        // Reset for each image so a file id from the previous image cannot carry
                        // over into this one.
                        iFileId = -1;
                        if (!String.IsNullOrEmpty(oSnagProcess.snagProcessImages[iLoop].TEMP_FILE_URL))
                        {
                            // A temporary file URL means a new upload. ManageFile stores it as a
                            // SNAG_IMAGES document and returns its id through iFileId, with the
                            // base64 content passed as the last argument.
                            if (oCDocument.ManageFile(Document.DocumentType.SNAG_IMAGES
                                                                       , oSnagProcess.snagProcessImages[iLoop].ORIGINAL_FILE_NAME
                                                                       , oSnagProcess.snagProcessImages[iLoop].TEMP_FILE_URL
                                                                       , ""
                                                                       , 0
                                                                       , ref iFileId, "", -1, "", oSnagProcess.snagProcessImages[iLoop].FILE_BASE64_STRING) != ReturnCode.SUCCESSFUL)
                            {
                                // An upload failure stops the whole call before ExecuteSQL, so
                                // none of the queued statements runs.
                                return ReturnCode.FAILED;
                            }
                        }
                        else
                        {
                            // Without an upload, the request's FILE_ID is reused; a null FILE_ID
                            // becomes "" and parses to 0.
                            int.TryParse(oSnagProcess.snagProcessImages[iLoop].FILE_ID.ToString(), out iFileId);
                        }

                        // Only positive file ids get a SNAG_IMAGES row; a zero or negative id is
                        // skipped without a message.
                        if (iFileId > 0)
                        {
                            oDs = new DataSet();
                            CSQLManager.MakeParm(ref oDs, "SNAG_ID", DataTypes.INTEGER, iSnagId.ToString(), DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDs, "FILE_ID", DataTypes.INTEGER, iFileId.ToString(), DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDs, "IMAGE_TYPE", DataTypes.INTEGER, "2", DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oDs, "SNAG_PROCESS_ID", DataTypes.INTEGER, sImageProcessId, DBOperators.EQUALS);
                            oSQLStatements.Add(CSQLManager.GetSQL("SNAG_IMAGES", oDs));
                        }
                    }
                }
                #endregion

                #region Used for inserting contractor details
                // Closing the snag: query 109, run with the snag id and current user, decides
                // whether the snag update may still write SNAG_STATUS and ACTUAL_FINISH_DATE.
                if (iCurrentStatus == (int)SnagStatus.CLOSED)
                {
                    oCDBManager = new CDBManager(ref moBaton);
                    oCTools = new CTools(ref moBaton);
                    oRow = new List<string>();
                    oRow.Add(iSnagId.ToString());
                    oRow.Add(moBaton.iUserId.ToString());
                    sStatement = CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 109, oRow);
                    DataSet oDsChkcount = new DataSet();
                    oDsChkcount = oCDBManager.GetData(sStatement) as DataSet;
                    if (oDsChkcount != null)
                    {
                        if (oDsChkcount.Tables.Count > 0 && oDsChkcount.Tables[0].Rows.Count > 0)
                        {
                            // COUNT is compared as text, so any value other than exactly "0",
                            // including a non-numeric one, sets the flag; a missing table or row
                            // leaves it false.
                            if (!oDsChkcount.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                bChkApproverId = true;
                            }
                        }
                    }
                    // The finish date comes from the request if given, otherwise from the current
                    // time string parsed by Convert.ToDateTime.
                    if (oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE.HasValue)
                    {
                        oActualDate = oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE.Value;
                    }
                    else
                    {
                        oActualDate = Convert.ToDateTime(oCTools.GetDate(TimeAccuracy.DateTime));
                    }

                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IS_CLOSED", DataTypes.INTEGER, "1", DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDs, "CLOSED_ON", DataTypes.DATE, oActualDate.ToString(), DBOperators.EQUALS);
                    oParamList = new List<string>();
                    oParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                    oParamList.Add(iSnagId.ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    // Statement 1007 takes the set clause (IS_CLOSED = 1 and CLOSED_ON), the snag
                    // id and the current user id.
                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1007, oParamList));
                }
                else if ((iStatus == (int)SnagStatus.CLOSED && iCurrentStatus != (int)SnagStatus.CLOSED)
                         || (iStatus == (int)SnagStatus.CONTRACTOR_ASSIGNED && iCurrentStatus != (int)SnagStatus.CONTRACTOR_ASSIGNED))
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "IS_CLOSED", DataTypes.INTEGER, "0", DBOperators.EQUALS);
                    // CLOSED_ON gets an empty value while IS_CLOSED goes back to 0; statement 1008
                    // takes only the set clause and the snag id.
                    CSQLManager.MakeParm(ref oDs, "CLOSED_ON", DataTypes.DATE, "", DBOperators.EQUALS);
                    oParamList = new List<string>();
                    oParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                    oParamList.Add(iSnagId.ToString());
                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1008, oParamList));
                }

                #endregion

                // The snag row update is queued on every path, so the batch always holds at least
                // this statement.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "SNAG_ID", DataTypes.INTEGER, iSnagId.ToString(), DBOperators.EQUALS);
                // Unlike the log row, the snag's USER_ID is changed only when the request supplies
                // one.
                if (oSnagProcess.snagProcessHeader.USER_ID != null)
                {
                    CSQLManager.MakeParm(ref oDs, "USER_ID", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.USER_ID.Value.ToString(), DBOperators.EQUALS);
                }
                if (oSnagProcess.snagProcessHeader.SNAG_STATUS != null && !bChkApproverId)
                {
                    CSQLManager.MakeParm(ref oDs, "SNAG_STATUS", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.SNAG_STATUS.Value.ToString(), DBOperators.EQUALS);
                }
                if (oSnagProcess.snagProcessHeader.RECTIFICATION_STATUS != null)
                {
                    CSQLManager.MakeParm(ref oDs, "RECTIFICATION_STATUS", DataTypes.INTEGER, oSnagProcess.snagProcessHeader.RECTIFICATION_STATUS.Value.ToString(), DBOperators.EQUALS);
                }
                if (oSnagProcess.snagProcessHeader.RECTIFICATION_REMARKS != null)
                {
                    CSQLManager.MakeParm(ref oDs, "RECTIFICATION_REMARKS", DataTypes.STRING, oSnagProcess.snagProcessHeader.RECTIFICATION_REMARKS, DBOperators.EQUALS);
                }
                // RECTIFIED_BY and RECTIFIED_ON are always the current user and the current time,
                // whatever the request holds.
                CSQLManager.MakeParm(ref oDs, "RECTIFIED_BY", DataTypes.INTEGER, moBaton.iUserId.ToString(), DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDs, "RECTIFIED_ON", DataTypes.DATE, oCTools.GetDate(TimeAccuracy.DateTime), DBOperators.EQUALS);
                if (!bChkApproverId)
                {
                    // oActualDate is only set in the CLOSED branch. On other paths default(DateTime)
                    // clears the date: a closed snag sent back to Open or Resolved is not finished.
                    CSQLManager.MakeParm(ref oDs, "ACTUAL_FINISH_DATE", DataTypes.DATE, oActualDate.ToString(), DBOperators.EQUALS);
                }


                oParamList = new List<string>();
                oParamList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                oParamList.Add(iSnagId.ToString());
                oSQLStatements.Add(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 1002, oParamList));

                if (oSQLStatements.Count > 0)
                {
                    // Runs the queued statements in order (log deactivation, log row, images,
                    // closing data, snag update). A failure returns FAILED and skips the audit
                    // entry and all mail.
                    if (oCDBManager.ExecuteSQL(oSQLStatements) == ReturnCode.FAILED)
                    {
                        return oReturnCode;
                    }
                }

                // Hands the reserved log id back to the caller through the request object.
                oSnagProcess.snagProcessHeader.SNAG_PROCESS_ID = iSnagProcessId;
                oReturnCode = ReturnCode.SUCCESSFUL;

                if (oSnagProcess.snagProcessHeader.SNAG_STATUS != null)
                {
                    // The audit entry compares the requested status with the stored one after the
                    // reset, so for example stored 2 and requested 1 is logged as a change from
                    // NEW_OR_CREATED.
                    if (iStatus != oSnagProcess.snagProcessHeader.SNAG_STATUS.Value)
                    {
                        sOldValue = GetStatusMessage(iStatus);
                        sNewValue = GetStatusMessage(oSnagProcess.snagProcessHeader.SNAG_STATUS.Value);
                        LogOperation(CEnumerator.DefectManagement.Operations.SNAG_STATUS_CHANGE, "Snag '" + sRefNum + "' status changed from " + sOldValue + " to " + sNewValue + ".", oSnagProcess.snagProcessHeader.SNAG_ID.Value, 69);
                        // The statements are committed at this point, so the result is SUCCESSFUL
                        // whether or not the status changed.
                        oReturnCode = ReturnCode.SUCCESSFUL;
                    }
                }
                #region Mail Integration
                // Every FrameMailStructure call below appends into this one dataset by ref; it is
                // sent once at the end if it holds any rows.
                oDsMailDetails = new DataSet();

                #region Send mail to thread members
                // CONTRACTOR_ASSIGNED request: each USER_ID from query 13 gets a TO mail with
                // sub-operation SNAG_THREAD_SUB_MSNG.
                if (iCurrentStatus == (int)SnagStatus.CONTRACTOR_ASSIGNED)
                {
                    oParamList = new List<string>();
                    oParamList.Add(iSnagId.ToString());
                    oParamList.Add("");
                    oDsProcess = new DataSet();
                    oDsProcess = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 13, oParamList), "USER_ID")) as DataSet;

                    if (oDsProcess != null && oDsProcess.Tables.Count > 0 && oDsProcess.Tables[0].Rows.Count > 0)
                    {
                        List<MailInternalUser> memberUsers = oDsProcess.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                        {
                            USER_ID = row.Field<Int32>("USER_ID"),
                            MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO,
                        }).ToList();

                        oMailList = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iSnagId }, OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_NEW_LOG, SUB_OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_THREAD_SUB_MSNG, EXT_MAIL_TYPE = (int)CEnumerator.MailType.INTERNAL, CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.TEXT };

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMailList.mailInternalUsers.AddRange(memberUsers);

                        oMailRequest.mailList.Add(oMailList);
                        // Increments before framing so the next mail block gets its own
                        // PROCESS_ID.
                        iProcessId = iProcessId + 1;
                        odMailFactory.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                    }
                }
                #endregion
                #region Send mail to approver based on operations performed.
                // A request for status 2 from any other stored status mails the users from query
                // 11 with sub-operation SNAG_QA_REJECT; with the reset above, stored 2 and
                // requested 1 does not qualify.
                if (iStatus != 2 && iCurrentStatus == 2)
                {
                    oParamList = new List<string>();
                    oParamList.Add(iSnagId.ToString());
                    oParamList.Add("");

                    oDsProcess = new DataSet();
                    oDsProcess = oCDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 11, oParamList), "USER_ID")) as DataSet;

                    if (oDsProcess != null && oDsProcess.Tables.Count > 0 && oDsProcess.Tables[0].Rows.Count > 0)
                    {
                        List<MailInternalUser> rejectUsers = oDsProcess.Tables[0].AsEnumerable().Select(row => new MailInternalUser
                        {
                            USER_ID = row.Field<Int32>("USER_ID"),
                            MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO,
                        }).ToList();

                        oMailList = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iSnagId }, OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_NEW_LOG, SUB_OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_QA_REJECT, EXT_MAIL_TYPE = (int)CEnumerator.MailType.INTERNAL, CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.TEXT };

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        oMailList.mailInternalUsers.AddRange(rejectUsers);

                        oMailRequest.mailList.Add(oMailList);
                        iProcessId = iProcessId + 1;
                        odMailFactory.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                    }
                }
                #endregion

                #region Send mail to multiple roles
                // These five stored/requested pairs mail one list that joins the approver, the
                // query 12 users and the query 13 users. The three queries are sent together and
                // are read as tables 0, 1 and 2 in that order.
                if ((iStatus == 1 && iCurrentStatus == 6) ||
                    (iStatus == 2 && iCurrentStatus == 6) ||
                    (iStatus == 4 && iCurrentStatus == 2) ||
                    (iStatus == 5 && iCurrentStatus == 2) ||
                    (iStatus == 6 && iCurrentStatus == 2))
                {
                    oParamList = new List<string>();
                    oParamList.Add(iSnagId.ToString());
                    oParamList.Add("");
                    // Reuses oSQLStatements as a list of read queries; the update batch has
                    // already run by this point.
                    oSQLStatements = new List<string>();
                    oSQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 7, oParamList), "APPROVER"));
                    oSQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 12, oParamList), "USER_ID"));
                    oSQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 13, oParamList), "USER_ID"));

                    // GetData gets all three queries in one call.
                    dsProces = new DataSet();
                    dsProces = oCDBManager.GetData(oSQLStatements) as DataSet;

                    if (dsProces != null && dsProces.Tables.Count > 0)
                    {
                        oMailList = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iSnagId }, OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_NEW_LOG, SUB_OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_ASSIGNED_TO_APPROVER, EXT_MAIL_TYPE = (int)CEnumerator.MailType.INTERNAL, CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.TEXT };

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        if (dsProces.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row's APPROVER is mailed; Convert.ToInt32 throws on a
                            // DBNull approver, which the catch below reports.
                            oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(dsProces.Tables[0].Rows[0]["APPROVER"]), MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO });
                            bType = true;
                        }

                        if (dsProces.Tables[1].Rows.Count > 0)
                        {
                            List<MailInternalUser> memberUsers = dsProces.Tables[1].AsEnumerable().Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<Int32>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO,
                            }).ToList();

                            oMailList.mailInternalUsers.AddRange(memberUsers);
                            bType = true;
                        }
                        if (dsProces.Tables[2].Rows.Count > 0)
                        {
                            List<MailInternalUser> supervisorUsers = dsProces.Tables[2].AsEnumerable().Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<Int32>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO,
                            }).ToList();

                            oMailList.mailInternalUsers.AddRange(supervisorUsers);
                            bType = true;
                        }

                        oMailRequest.mailList.Add(oMailList);
                        // The PROCESS_ID is used up even if bType stays false and nothing is
                        // framed.
                        iProcessId = iProcessId + 1;

                        // Frames the mail only when at least one of the three tables gave a
                        // recipient.
                        if (bType)
                        {
                            odMailFactory.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        }
                    }
                }
                #endregion

                #region Send mail to supervisor/member

                // Closing mails the users from query 13, except the user doing the close; if only
                // that user is returned, no mail is framed.
                if (iCurrentStatus == (int)SnagStatus.CLOSED)
                {
                    oParamList = new List<string>();
                    oParamList.Add(iSnagId.ToString());
                    oParamList.Add("");
                    oSQLStatements = new List<string>();
                    oSQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DEFECT_MANAGEMENT, 13, oParamList), "USER_ID"));

                    dsProces = new DataSet();
                    dsProces = oCDBManager.GetData(oSQLStatements) as DataSet;

                    if (dsProces != null && dsProces.Tables.Count > 0 && dsProces.Tables[0].Rows.Count > 0)
                    {
                        List<MailInternalUser> supervisorUsers = dsProces.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("USER_ID") != moBaton.iUserId)
                                                                             .Select(row => new MailInternalUser
                                                                             {
                                                                                 USER_ID = row.Field<Int32>("USER_ID"),
                                                                                 MAIL_MODE = (int)CEnumerator.Mail.MailMode.TO,
                                                                             }).ToList();
                        if (supervisorUsers.Count > 0)
                        {
                            oMailList = new MailList();
                            oMailRequest = new MailRequest();
                            oMailRequest.mailList = new List<MailList>();
                            oMailList.PROCESS_ID = iProcessId;
                            oMailList.mailHeader = new MailHeader { OBJECT_ID = new List<int> { iSnagId }, OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_NEW_LOG, SUB_OPERATION_ID = (int)CEnumerator.Mail.SnagIntegration.SNAG_SUP_SUB_MSNG, EXT_MAIL_TYPE = (int)CEnumerator.MailType.INTERNAL, CONTENT_TYPE = (int)CEnumerator.Mail.MailContentType.TEXT };

                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailInternalUsers.AddRange(supervisorUsers);

                            oMailRequest.mailList.Add(oMailList);
                            iProcessId = iProcessId + 1;
                            odMailFactory.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        }
                    }
                }
                #endregion
                // Sends mail only when framing produced rows in the first table.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oCUtilityTask = new CUtility(ref moBaton);
                    // The task gets a copy of the baton and its own CMail, so it does not work on
                    // moBaton while the caller goes on using it.
                    CBaton batonTask = oCUtilityTask.CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref batonTask);
                    // The task is not awaited: ProcessSnag returns before the mails are saved, and
                    // an exception inside the task does not reach the catch below.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SAVE, ref oDsMailDetails, true, true);
                    });
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception after the batch has run, for example while building mail, leaves
                // oReturnCode SUCCESSFUL, so the caller gets success plus this error message.
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, (int)Sec43Msgs.S_ERROR, oParam), FilePath(), -1, -1, "", (int)MessageType.EXCEPTION);
            }
            finally
            {
                // Logs the procedure exit on every path and drops the helper references.
                oCDiagnostic.WrenchDiagnosis(DiagnosisTrigger.ProcedureBlockExit);
                oCDiagnostic = null;
                oCDBManager = null;
                oSQLStatements = null;
                oCTools = null;
                oParam = null;
                oDS = null;
                oParamList = null;
                oCDocument = null;
                oSQLList = null;
                oCurrentSnagLog = null;
                oDsProcess = null;
                oMailRequest = null;
                oMailList = null;
            }

            return oReturnCode;
        }
    }
}
