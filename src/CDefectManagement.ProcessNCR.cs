/*
 * Runs one workflow step of a nonconformance report. It reads the report's stored status, type and
 * reference number, then queues a batch of SQL statements and runs them in one ExecuteSQL call.
 * The batch can hold reminder deactivation, a new or recalled process log row, image links, the
 * closing or reopening of under-observation rows, and the report update. After the write, an audit
 * entry is recorded when the status changed, and notification mails for certain transitions are
 * framed into one shared DataSet. A background task then sends them. The baton supplies the user
 * id, client time zone and message list, and the stored status read at the start drives every
 * transition check both before and after the write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using Wrench_DataContract;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator;
using Task = System.Threading.Tasks.Task;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
		
		/// <summary>
		/// The header's NCR_STATUS is the requested new status, and it is compared throughout with
		/// the status stored in the database. NCR_ID.Value is read here without a null check, so a
		/// request with no id that passes validation throws and is reported as UNKNOWN_EXCEPTION.
		/// On success the header's NCR_PROCESS_ID is overwritten, so the caller can see which log
		/// id was used.
		/// </summary>
		public ReturnCode ProcessNCR(NCRProcessLog oNCRProcess)
		{
            // Every early return hands back this Failure value. The only assignment to Success
            // comes after the batch has been written.
            ReturnCode nRetVal = ReturnCode.Failure;
			// The diagnostics object is called once here and again from finally with the Finally
			// trigger, so each call of this method is bracketed whichever way it exits.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			// Despite its name, this list collects the SQL statements of the write batch. Only the
			// catch block reuses it, to carry the exception text into the error message.
			List<string> oErrorList = null;
            List<string> oParm = null;
            CTools oTools = null;
			int nId = -1;
			DataSet oDS = null;
            CDocument oDocument = null;
            int nFileID = -1;
            // p is the argument list for the GetSQL templates. A fresh list is assigned before
            // each statement or lookup, so arguments never carry over from one statement to the
            // next.
            List<string> p = null;
            int nProcessId = -1;
            DataSet oDsNCR = null;
            // Holds the report's status before this call. After the database read it drives every
            // transition test, the previous-status column of the log, the audit text and the mail
            // conditions.
            int nNCRCurrentStatus = 0;
            string query = string.Empty;
            string dataRowMessage = string.Empty;
            string updatedStatusMessage = string.Empty;
            string referenceNo = string.Empty;
            int nNCRType = -1;
            DataSet dsUpdateParm;
            string fieldValue;
            // Only the close branch can set this flag. Every other path leaves it false, so the
            // report update then carries NCR_STATUS and ACTUAL_FINISH_DATE.
            bool sendMail = false;
            DataSet approverLookup = null;
            MailRequest mailRequest;
            MailList mailList;
            CMail oMail;
            // Shared collector for all framed mails. Each notification block passes it by ref to
            // FrameMailStructure, and one background send at the end reads it.
            DataSet oDsMailDetails = null;
            bool isNotEmpty = false;
            // Numbers the mail lists of this call, starting at 1, and is bumped after each block
            // that builds a request. A move from COMPLIANCE_PENDING to PENDING fires both the
            // forward-for-verify and the status-update blocks, so their lists get PROCESS_ID 1 and
            // 2.
            int processId = 1;
            // Stays default(DateTime) unless the requested status is CLOSED. In that case it holds
            // the finish time used for both CLOSED_ON and ACTUAL_FINISH_DATE.
            DateTime processTime = default;
            List<string> sqlParam = null;
            try
			{
                oDiagnostics.WrenchDiagnosis();

                // All helpers are built over the same baton, passed by ref. The baton carries the
                // user id, client time zone and message list used below.
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oDocument = new CDocument(ref moBaton);
                oMail = new CMail(ref moBaton);
                // A null request is rejected with INVALID_REQUEST before any database access.
                if (oNCRProcess == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NCR,
                        (int)Wrench_Shared.CEnumerator.NCR.Messages.INVALID_REQUEST, null, (int)Wrench_Shared.CEnumerator.MessageType.Error));
                    return nRetVal;
                }

                // Validation runs before anything is read or queued. This method adds no message
                // of its own when it fails.
                if (ValidateProcessNCR(oNCRProcess) == ReturnCode.Failure)
                {
                    return nRetVal;
                }

                oErrorList = new List<string>();
                // nId keys every statement and lookup below: the status query, reminders, log row,
                // images, observations, report update, audit entry and mail lookups.
                nId = oNCRProcess.nCRProcessHeader.NCR_ID.Value;
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS.HasValue)
                {
                    nNCRCurrentStatus = oNCRProcess.nCRProcessHeader.NCR_STATUS.Value;
                }
                // The first read fetches the stored status, type and reference number of the
                // report by its id alone.
                p = new List<string>();
                p.Add(oNCRProcess.nCRProcessHeader.NCR_ID.ToString());
                query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.NCR, (int)Wrench_Shared.CEnumerator.NCR.SQLs.NCR_STATUS_QUERY);

                List<SQL> oSQLNCRStatusQuery = new List<SQL>();
                oSQLNCRStatusQuery.Add(new SQL { Query = query, Parameter = p });

                oDsNCR = new DataSet();
                // The empty DataSet assigned just above is replaced by whatever GetData returns,
                // which may be null. The check below covers null, no table and no row alike.
                oDsNCR = oDBManager.GetData(oSQLNCRStatusQuery);


                if (oDsNCR == null || oDsNCR.Tables.Count < 1 || oDsNCR.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NCR,
                            (int)Wrench_Shared.CEnumerator.NCR.Messages.NCR_NOT_FOUND, null, (int)Wrench_Shared.CEnumerator.MessageType.Error));
                    return nRetVal;
                }

                // The status read from the database replaces the one sent by the caller. All later
                // comparisons of the current status use the stored value, so a stale client status
                // cannot steer the transition logic.
                int.TryParse(oDsNCR.Tables[0].Rows[0]["NCR_STATUS"].ToString(), out nNCRCurrentStatus);
                // int.TryParse writes 0 when parsing fails, so an unparsable NCR_TYPE_ID yields 0
                // rather than the initial -1. The same holds for the NCR_STATUS read just above.
                int.TryParse(oDsNCR.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out nNCRType);
                // The reference number is used only in the audit text after the write.
                referenceNo = oDsNCR.Tables[0].Rows[0]["NCR_REF_NO"].ToString();
                /*After Qc Verify reject scenario the NCR status will go back to the previous status */
                if (nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.REJECT_QC_VERIFY)
                {
                    // With this remap, the log's previous-status column and the audit text both
                    // report OPEN instead of PENDING. The later comparison then sees a change from
                    // OPEN to REJECT_QC_VERIFY.
                    nNCRCurrentStatus = (int)Wrench_Shared.CEnumerator.NCRStatus.OPEN;
                }

                /*This block is to deactivate the existing reminder records when the ncr status is updated to pending*/
                if ((nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.COMPLIANCE_PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING)
                     || (nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING) ||
                     (nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.APPROVED_QC_VERIFY && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING))
                {
                    // The three cases are moves into PENDING from COMPLIANCE_PENDING, CLOSED or
                    // APPROVED_QC_VERIFY. Each sets IS_ACTIVE to 0 on the report's reminder rows
                    // through UPDATE_NCR_REMINDER.
                    dsUpdateParm = new DataSet();
                    CSQLManager.MakeParm(ref dsUpdateParm, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.NUMBER, "0",
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    // GetSetStatement renders the parameter DataSet, with the client time zone,
                    // into the text passed as the template's first argument. If that text is null
                    // or empty, no statement is queued.
                    fieldValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm);

                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        p = new List<string>();
                        p.Add(fieldValue);
                        p.Add(nId.ToString());
                        oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NCR,
                            (int)Wrench_Shared.CEnumerator.NCR.SQLs.UPDATE_NCR_REMINDER, p));
                    }
                }
                /*process_log insert sql*/
                if (oNCRProcess.nCRProcessHeader != null && oNCRProcess.nCRProcessHeader.OPERATION_ID != null &&
                   oNCRProcess.nCRProcessHeader.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.RecallProcess)
                {
                    // On recall no new log row is inserted, and the existing log id comes from the
                    // header. If it does not parse as an int, the -1 sentinel is kept for the
                    // image statements below.
                    if (!int.TryParse(oNCRProcess.nCRProcessHeader.NCR_PROCESS_ID.ToString(), out nProcessId))
                    {
                        nProcessId = -1;
                    }
                        dsUpdateParm = new DataSet();
                    // Only IS_ACTIVE is updated on a recalled log row. Without it the DataSet
                    // stays empty, and the statement is queued only if GetSetStatement still
                    // returns text.
                    if (oNCRProcess.nCRProcessHeader.IS_ACTIVE != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.IS_ACTIVE.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    fieldValue = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm);
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        p = new List<string>();
                        p.Add(fieldValue);
                        // The raw header value is passed here, not the parsed nProcessId, so the
                        // -1 fallback never reaches this statement.
                        p.Add(oNCRProcess.nCRProcessHeader.NCR_PROCESS_ID.ToString());

                        oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NCR,
                            (int)Wrench_Shared.CEnumerator.NCR.SQLs.UPDATE_NCR_PROCESS, p));
                    }
                }
                else
                {
                    // The new log id is taken before any SQL runs, so the image rows below can
                    // reference it in the same batch.
                    nProcessId = GetNextId(Wrench_Shared.CEnumerator.DefectManagement.Identifiers.NCR_PROCESS, 1);

                    dsUpdateParm = new DataSet();
                    // A new log row is built column by column. NCR_PROCESS_ID, NCR_ID, USER_ID,
                    // LOG_DATE and NCR_PREVIOUS_STATUS are always set, and the rest only when the
                    // header carries them.
                    CSQLManager.MakeParm(ref dsUpdateParm, "NCR_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, nProcessId.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsUpdateParm, "NCR_ID", CEnumerator.DBManager.DataTypes.NUMBER, nId.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    // Without a USER_ID in the header, the log is attributed to the logged-in
                    // user.
                    if (oNCRProcess.nCRProcessHeader.USER_ID != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.USER_ID.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    // NCR_STATUS here is the requested status, so each log row records the move
                    // from NCR_PREVIOUS_STATUS to this value.
                    if (oNCRProcess.nCRProcessHeader.NCR_STATUS != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "NCR_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.NCR_STATUS.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    // COMMENTS falls back to RECTIFICATION_REMARKS only when the comments are null
                    // or empty. A null in both leaves the column unset.
                    if (!string.IsNullOrEmpty(oNCRProcess.nCRProcessHeader.COMMENTS))
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "COMMENTS", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.COMMENTS.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    else if (oNCRProcess.nCRProcessHeader.RECTIFICATION_REMARKS != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "COMMENTS", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.RECTIFICATION_REMARKS,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    // LOG_DATE comes from oTools.GetDate at millisecond accuracy, not from the
                    // request, so the caller cannot set the row's time.
                    CSQLManager.MakeParm(ref dsUpdateParm, "LOG_DATE", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Milliseconds,
                        false, CEnumerator.Utilities.CustomDateFormat.None),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    if (oNCRProcess.nCRProcessHeader.IS_ACTIVE != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.IS_ACTIVE.Value.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    if (oNCRProcess.nCRProcessHeader.RECTIFICATION_STATUS != null)
                    {
                        CSQLManager.MakeParm(ref dsUpdateParm, "RECTIFICATION_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.RECTIFICATION_STATUS.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    // The status read at the start, after the reject remap, is stored as the
                    // previous status. For example, a PENDING report rejected at QC verify logs
                    // OPEN here.
                    CSQLManager.MakeParm(ref dsUpdateParm, "NCR_PREVIOUS_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, nNCRCurrentStatus.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);

                        // The two-argument GetSQL builds the statement from the table name and the
                        // column DataSet. The row joins the same batch as the image rows that
                        // point at nProcessId.
                        oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL("NCR_PROCESS_LOG",
                        dsUpdateParm));
                }
                // Images are handled only when the list is present and non-empty. Each entry adds
                // at most one statement.
                if (oNCRProcess.nCRProcessImages != null && oNCRProcess.nCRProcessImages.Count > 0)
                {
                    // A fresh CDocument is made for the image loop, replacing the one created at
                    // the start.
                    oDocument = new CDocument(ref moBaton);
                    for (int i = 0; i < oNCRProcess.nCRProcessImages.Count; i++)
                    {
                        // RecallImages re-points an existing image row to the current process id.
                        // Every other operation attaches an image: from a temp upload if
                        // TEMP_FILE_URL is set, otherwise from the given FILE_ID.
                        if (oNCRProcess.nCRProcessImages[i].OPERATION_ID != null &&
                            oNCRProcess.nCRProcessImages[i].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.RecallImages)
                        {

                            dsUpdateParm = new DataSet();
                            // The row is matched by report id and FILE_ID and gets nProcessId.
                            // That is either the newly allocated log id or, on a recall, the id
                            // parsed from the header.
                            CSQLManager.MakeParm(ref dsUpdateParm, "NCR_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, nProcessId.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);

                            p = new List<string>();
                            p.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm));
                            p.Add(nId.ToString());
                            p.Add(oNCRProcess.nCRProcessImages[i].FILE_ID.ToString());
                            oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NCR,
                            (int)Wrench_Shared.CEnumerator.NCR.SQLs.UPDATE_NCR_IMAGES_PROCESS_ID, p));
                        }
                        else
                        {
                            // The id is reset for every image, so a failed parse or an empty
                            // upload cannot reuse the previous image's id.
                            nFileID = -1;
                            if (!string.IsNullOrEmpty(oNCRProcess.nCRProcessImages[i].TEMP_FILE_URL))
                            {
                                // ManageFile stores the uploaded temp file as an NCR image
                                // document, and the base64 content is handed over with the temp
                                // URL. nFileID is passed by ref so it can receive the stored
                                // file's id, which is linked below.
                                if (oDocument.ManageFile(Wrench_Shared.CEnumerator.Document.DocumentType.NCR_IMAGE,
                                    oNCRProcess.nCRProcessImages[i].ORIGINAL_FILE_NAME,
                                    oNCRProcess.nCRProcessImages[i].TEMP_FILE_URL,
                                    "", 0,
                                    ref nFileID, "", -1, "", oNCRProcess.nCRProcessImages[i].FILE_BASE64_STRING) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                                {
                                    // If storing an uploaded file fails, the whole call returns
                                    // failure before any SQL has run.
                                    return nRetVal;
                                }
                            }
                            else
                            {
                                // A FILE_ID that does not parse leaves nFileID at 0, which the
                                // check below treats like a missing file.
                                int.TryParse(oNCRProcess.nCRProcessImages[i].FILE_ID.ToString(), out nFileID);
                            }

                            // Only positive file ids are linked. A missing, zero or unparsable
                            // FILE_ID is skipped without an error.
                            if (nFileID > 0)
                            {
                                dsUpdateParm = new DataSet();
                                CSQLManager.MakeParm(ref dsUpdateParm, "NCR_ID", CEnumerator.DBManager.DataTypes.NUMBER, nId.ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUALS);
                                CSQLManager.MakeParm(ref dsUpdateParm, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER, nFileID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUALS);
                                // Images attached through this method are always stored with
                                // IMAGE_TYPE 2.
                                CSQLManager.MakeParm(ref dsUpdateParm, "IMAGE_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, "2",
                                    CEnumerator.DBManager.DBOperators.EQUALS);
                                CSQLManager.MakeParm(ref dsUpdateParm, "NCR_PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, nProcessId.ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUALS);

                                // Each attached image becomes one NCR_IMAGES row tying the report,
                                // the file and this call's log id together.
                                oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL("NCR_IMAGES",
                                    dsUpdateParm));
                            }
                        }
                    }
                }

                /*if the ncr status is updated to closed then the under observation records are closed*/
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED)
                {
                    // The close branch builds its own CDBManager and CTools. The batch and the
                    // mail lookups after this point use these new instances.
                    oDBManager = new CDBManager(ref moBaton);
                    oTools = new CTools(ref moBaton);
                    p = new List<string>();
                    p.Add(nId.ToString());
                    p.Add(moBaton.iUserId.ToString());
                    // The count query is limited to this report and the current user from the
                    // baton, not the header's USER_ID.
                    query = Wrench_SQLBank.CSQLManager.GetSQL(Modules.NCR, (int)NCR.SQLs.GET_UNDER_OBSERVATION_OBSERVATION_COUNT, p);

                    oDS = new DataSet();
                    oDS = oDBManager.GetData(query);
                    // The COUNT column is compared as text against "0". Any other value, including
                    // a non-numeric one, marks the report as still having observations under this
                    // user. The step then sets sendMail, which despite its name holds back the
                    // status and finish-date columns of the report update below.
                    if ((oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0 && !oDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                    {
                        sendMail = true;
                    }
                    // A finish date sent by the caller wins. Otherwise the server time is used.
                    if (oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE != null)
                    {
                        processTime = oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE.Value;
                    }
                    else
                    {
                        // GetDate returns text, so it is parsed back with Convert.ToDateTime under
                        // the current culture before being formatted again for the SQL parameters.
                        processTime = Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Milliseconds,
                            false, CEnumerator.Utilities.CustomDateFormat.None));
                    }
                    dsUpdateParm = new DataSet();
                    // The under-observation rows of this report for the current user are marked
                    // closed. They get CLOSED_ON equal to processTime, the same value written to
                    // ACTUAL_FINISH_DATE.
                    CSQLManager.MakeParm(ref dsUpdateParm, "IS_CLOSED", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsUpdateParm, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATE, processTime.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    p = new List<string>();
                    p.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm));
                    p.Add(nId.ToString());
                    p.Add(moBaton.iUserId.ToString());

                    oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Modules.NCR, (int)NCR.SQLs.UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT, p));
                }
                else if (((nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED && oNCRProcess.nCRProcessHeader.NCR_STATUS != (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED)
                    || (nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.COMPLIANCE_PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS != (int)Wrench_Shared.CEnumerator.NCRStatus.COMPLIANCE_PENDING)))
                {
                    // Reached only when the requested status is not CLOSED. Leaving CLOSED or
                    // COMPLIANCE_PENDING reopens the report's under-observation rows for every
                    // user, with IS_CLOSED 0 and an empty CLOSED_ON. For example, stored CLOSED
                    // with requested PENDING takes this branch, while stored COMPLIANCE_PENDING
                    // with requested COMPLIANCE_PENDING does not.
                    dsUpdateParm = new DataSet();
                    CSQLManager.MakeParm(ref dsUpdateParm, "IS_CLOSED", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsUpdateParm, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATE, "", CEnumerator.DBManager.DBOperators.EQUALS);

                    p = new List<string>();
                    p.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm));
                    p.Add(nId.ToString());
                    oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Modules.NCR, (int)NCR.SQLs.UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT_WITHOUT_USERID, p));
                }
                /*NCR update sql*/
                dsUpdateParm = new DataSet();
                // The report update always sets NCR_ID and the rectification fields below. The
                // optional fields are added only when they are present in the header.
                CSQLManager.MakeParm(ref dsUpdateParm, "NCR_ID", CEnumerator.DBManager.DataTypes.NUMBER, nId.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                // Unlike the log row, the report's USER_ID changes only when the header supplies
                // one. There is no fallback to the logged-in user here.
                if (oNCRProcess.nCRProcessHeader.USER_ID != null)
                {
                    CSQLManager.MakeParm(ref dsUpdateParm, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.USER_ID.Value.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                }
                // NCR_STATUS goes into the update only when no observation under this user was
                // still open at close. If one was, the report keeps its stored status while the
                // observations are still closed and the process log still records CLOSED.
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS != null && !sendMail)
                {
                    CSQLManager.MakeParm(ref dsUpdateParm, "NCR_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.NCR_STATUS.Value.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if (oNCRProcess.nCRProcessHeader.RECTIFICATION_STATUS != null)
                {
                    CSQLManager.MakeParm(ref dsUpdateParm, "RECTIFICATION_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, oNCRProcess.nCRProcessHeader.RECTIFICATION_STATUS.Value.ToString(),
                            CEnumerator.DBManager.DBOperators.EQUALS);
                }

                // A null leaves the stored remarks unchanged, while an empty string is still
                // written.
                if (oNCRProcess.nCRProcessHeader.RECTIFICATION_REMARKS != null)
                {
                    CSQLManager.MakeParm(ref dsUpdateParm, "RECTIFICATION_REMARKS", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.RECTIFICATION_REMARKS.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                }

                // RECTIFIED_BY and RECTIFIED_ON are overwritten on every call, including
                // status-only changes and recalls.
                CSQLManager.MakeParm(ref dsUpdateParm, "RECTIFIED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsUpdateParm, "RECTIFIED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Milliseconds,
                        false, CEnumerator.Utilities.CustomDateFormat.None),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                // ACTUAL_FINISH_DATE follows the same rule as NCR_STATUS. On a non-close
                // transition processTime is still default(DateTime), which the SQL layer writes
                // as NULL, so the column is cleared.
                if (!sendMail)
                {
                    CSQLManager.MakeParm(ref dsUpdateParm, "ACTUAL_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, processTime.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }

                p = new List<string>();
                // UPDATE_NCR receives the rendered SET text and the report id. This statement is
                // always queued, so the batch is never empty when it reaches ExecuteSQL.
                p.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdateParm));
                p.Add(nId.ToString());
                oErrorList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NCR,
                    (int)Wrench_Shared.CEnumerator.NCR.SQLs.UPDATE_NCR, p));

                // All collected statements run in a single ExecuteSQL call only after every
                // statement has been built. A failed image upload returns earlier, so nothing from
                // this request is written. Nothing here rolls back files already stored by
                // ManageFile for earlier images in the same list.
                if (oErrorList.Count > 0 && oDBManager.ExecuteSQL(oErrorList) == ReturnCode.Failure)
                {
                    return nRetVal;
                }
                // nProcessId is taken from GetNextId only on the log-insert path. After a recall
                // it holds the recalled log id from the header.
                oNCRProcess.nCRProcessHeader.NCR_PROCESS_ID = nProcessId;
                // The comparison uses the stored, possibly remapped status. For example, a PENDING
                // report rejected at QC verify is logged as changing from OPEN to the reject
                // status.
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS != null)
                {
                    // An audit entry is written only when the status really changes. A type that
                    // is neither Quality nor Safety gets no entry.
                    if (nNCRCurrentStatus != oNCRProcess.nCRProcessHeader.NCR_STATUS.Value)
                    {
                    // GetStatusMessage turns both status numbers into the text used in the audit
                    // line.
                    dataRowMessage = GetStatusMessage(nNCRCurrentStatus);
                    updatedStatusMessage = GetStatusMessage(oNCRProcess.nCRProcessHeader.NCR_STATUS.Value);

                        if (nNCRType == (int)Wrench_Shared.CEnumerator.NCRType.Quality)
                        {
                            // The audit entry carries the report id and the NCR page identifier.
                            // Its text names the reference number and both statuses.
                            this.LogOperation(Wrench_Shared.CEnumerator.DefectManagement.Operations.UpdateStatus, "NonConformance Quality '" + referenceNo + "' status changed from " + dataRowMessage + " to " + updatedStatusMessage + ".", nId, (int)Wrench_Shared.CEnumerator.MasterPageIdentifier.NCR);
                        }
                        else if (nNCRType == (int)Wrench_Shared.CEnumerator.NCRType.Safety)
                        {
                            this.LogOperation(Wrench_Shared.CEnumerator.DefectManagement.Operations.UpdateStatus, "NonConformance Safety '" + referenceNo + "' status changed from " + dataRowMessage + " to " + updatedStatusMessage + ".", nId, (int)Wrench_Shared.CEnumerator.MasterPageIdentifier.NCR);
                        }
                    }
                }


                // Success is set once the database work is done. A later exception while building
                // mail still reports an error message but returns Success.
                nRetVal = ReturnCode.Success;

                //Mail Section Start
                oDsMailDetails = new DataSet();
                //ncr created
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.COMPLIANCE_PENDING)
                {
                    // Entering COMPLIANCE_PENDING notifies the users returned by LM_NCR_USERS.
                    // FilterFields is applied with USER_ID, the only column read from the result.
                    p = new List<string>();
                    p.Add(nId.ToString());
                    // Every mail lookup in this method passes the report id and an empty second
                    // argument to its template.
                    p.Add("");
                    approverLookup = new DataSet();
                    approverLookup = oDBManager.GetData(
                        Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.LM_NCR_USERS, p), "USER_ID"));
                    if (approverLookup != null && approverLookup.Tables.Count > 0 && approverLookup.Tables[0].Rows.Count > 0)
                    {
                        // Extract the data from the DataTable and create MailInternalUser instances
                        List<MailInternalUser> mailInternalUsers = approverLookup.Tables[0].AsEnumerable()
                            .Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                            })
                            .ToList();

                        // Each notification gets one MailList wrapped in its own MailRequest. The
                        // header names the report as the object, and the sub-operation picks the
                        // kind of notification.
                        mailList = new MailList();
                        mailRequest = new MailRequest();
                        mailRequest.mailList = new List<MailList>();
                        mailList.PROCESS_ID = processId;
                        mailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { nId },
                            OPERATION_ID = (int)Operations.MailProcess,
                            SUB_OPERATION_ID = (int)Operations.MailNCRCreateNotification,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMail.NCRWeb,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Dynamic
                        };
                        mailList.mailInternalUsers = new List<MailInternalUser>();
                        mailList.mailInternalUsers.AddRange(mailInternalUsers);
                        mailRequest.mailList.Add(mailList);
                        processId += 1;

                        // FrameMailStructure gets the shared oDsMailDetails by ref. Nothing is
                        // sent at this point.
                        oMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                    }
                }
                //ncr fwd for verify
                if (nNCRCurrentStatus != (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING)
                {
                    // Any move into PENDING from another stored status notifies the approvers from
                    // LM_NCR_APPROVER. A move into PENDING from COMPLIANCE_PENDING, CLOSED or
                    // APPROVED_QC_VERIFY also fires the status-update block below.
                    p = new List<string>();
                    p.Add(nId.ToString());
                    p.Add("");
                    approverLookup = new DataSet();
                    approverLookup = oDBManager.GetData(
                        Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.LM_NCR_APPROVER, p), "USER_ID"));
                    if (approverLookup != null && approverLookup.Tables.Count > 0 && approverLookup.Tables[0].Rows.Count > 0)
                    {
                        // Extract the data from the DataTable and create MailInternalUser instances
                        List<MailInternalUser> mailInternalUsers = approverLookup.Tables[0].AsEnumerable()
                            .Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                            })
                            .ToList();

                        mailList = new MailList();
                        mailRequest = new MailRequest();
                        mailRequest.mailList = new List<MailList>();
                        mailList.PROCESS_ID = processId;
                        mailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { nId },
                            OPERATION_ID = (int)Operations.MailProcess,
                            SUB_OPERATION_ID = (int)Operations.MailNCRForwardForVerifyNotification,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMail.NCRWeb,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Dynamic
                        };
                        mailList.mailInternalUsers = new List<MailInternalUser>();
                        mailList.mailInternalUsers.AddRange(mailInternalUsers);
                        mailRequest.mailList.Add(mailList);
                        processId += 1;

                        oMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                    }
                }
                //ncr status updated
                if (nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.REJECT_QC_VERIFY && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.APPROVED_QC_VERIFY ||
                    nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.APPROVED_QC_VERIFY ||
                    nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.COMPLIANCE_PENDING && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING ||
                    nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING ||
                    nNCRCurrentStatus == (int)Wrench_Shared.CEnumerator.NCRStatus.APPROVED_QC_VERIFY && oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.PENDING)
                {
                    // The five listed transitions notify the approver, the quality persons and the
                    // users together in one mail list.
                    p = new List<string>();
                    p.Add(nId.ToString());
                    p.Add("");
                    sqlParam = new List<string>();
                    // The status query is reused here with APPROVER as the filter field.
                    // LM_NCR_QUALITY_PERSON and LM_NCR_USERS follow, and all three run in one
                    // GetData call.
                    sqlParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.NCR_STATUS_QUERY, p), "APPROVER"));
                    sqlParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.LM_NCR_QUALITY_PERSON, p), "USER_ID"));
                    sqlParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.LM_NCR_USERS, p), "USER_ID"));

                    approverLookup = new DataSet();
                    approverLookup = oDBManager.GetData(sqlParam);
                    // Three result sets are expected in order: the approver, the quality persons
                    // and the users. Tables 1 and 2 are indexed without a count check, so GetData
                    // must return all three whenever it returns any.
                    if (approverLookup != null && approverLookup.Tables.Count > 0)
                    {
                        mailList = new MailList();
                        mailRequest = new MailRequest();
                        mailRequest.mailList = new List<MailList>();
                        mailList.PROCESS_ID = processId;
                        mailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { nId },
                            OPERATION_ID = (int)Operations.MailProcess,
                            SUB_OPERATION_ID = (int)Operations.MailNCRUpdateStatusNotification,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMail.NCRWeb,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Dynamic
                        };
                        mailList.mailInternalUsers = new List<MailInternalUser>();
                        // A report with no approver row still mails the other two groups. If all
                        // three are empty, isNotEmpty stays false and no mail is framed.
                        if (approverLookup.Tables[0].Rows.Count > 0)
                        {
                            mailList.mailInternalUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(approverLookup.Tables[0].Rows[0]["APPROVER"]),
                                MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                            });
                            isNotEmpty = true;
                        }
                        if (approverLookup.Tables[1].Rows.Count > 0)
                        {
                            // All quality-person rows are added as TO recipients. A user who
                            // appears in more than one group is added once per group, since
                            // AddRange does not remove duplicates.
                            var users = approverLookup.Tables[1].AsEnumerable()
                                .Select(row => new MailInternalUser
                                {
                                    USER_ID = row.Field<int>("USER_ID"),
                                    MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                                })
                                .ToList();
                            mailList.mailInternalUsers.AddRange(users);
                            isNotEmpty = true;
                        }
                        if (approverLookup.Tables[2].Rows.Count > 0)
                        {
                            var user = approverLookup.Tables[2].AsEnumerable()
                            .Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                            })
                            .ToList();
                            mailList.mailInternalUsers.AddRange(user);
                            isNotEmpty = true;
                        }

                        mailRequest.mailList.Add(mailList);
                        // processId advances even when no recipient was found and the list is not
                        // framed.
                        processId += 1;
                        if (isNotEmpty)
                        {
                            oMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                        }
                    }
                }
                //ncr close under ob
                if (oNCRProcess.nCRProcessHeader.NCR_STATUS == (int)Wrench_Shared.CEnumerator.NCRStatus.CLOSED)
                {
                    // Closing notifies the report's users from LM_NCR_USERS except the current
                    // user. For example, with users 5 and 7 and the report closed by user 7, only
                    // user 5 is mailed. If the current user is the only row, no mail is framed.
                    p = new List<string>();
                    p.Add(nId.ToString());
                    p.Add("");
                    sqlParam = new List<string>();
                    sqlParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.NCR, (int)NCR.SQLs.LM_NCR_USERS, p), "USER_ID"));
                    approverLookup = new DataSet();
                    approverLookup = oDBManager.GetData(sqlParam);
                    if (approverLookup != null && approverLookup.Tables.Count > 0 && approverLookup.Tables[0].Rows.Count > 0)
                    {
                        // Extract the data from the DataTable and create MailInternalUser instances
                        List<MailInternalUser> mailInternalUsers = approverLookup.Tables[0].AsEnumerable()
                            .Where(row => row.Field<int>("USER_ID") != moBaton.iUserId)
                            .Select(row => new MailInternalUser
                            {
                                USER_ID = row.Field<int>("USER_ID"),
                                MAIL_MODE = (int)CEnumerator.Mail.ModeType.TO
                            })
                            .ToList();
                        if (mailInternalUsers.Count > 0)
                        {
                            mailList = new MailList();
                            mailRequest = new MailRequest();
                            mailRequest.mailList = new List<MailList>();
                            mailList.PROCESS_ID = processId;
                            mailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { nId },
                                OPERATION_ID = (int)Operations.MailProcess,
                                SUB_OPERATION_ID = (int)Operations.MailNCRClosedNotification,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMail.NCRWeb,
                                CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Dynamic
                            };
                            mailList.mailInternalUsers = new List<MailInternalUser>();
                            mailList.mailInternalUsers.AddRange(mailInternalUsers);
                            mailRequest.mailList.Add(mailList);
                            processId += 1;

                            oMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                        }
                    }
                }
                // Mails are sent only if at least one block framed a row.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The background task gets its own copy of the baton and its own CMail. This
                    // keeps the send from sharing state with this request, which may finish first.
                    // The task is not awaited, so send errors are not seen by the caller.
                    CBaton oBaton = oUtility.CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref oBaton);
                    // The discard assignment starts the send and drops the returned task.
                    _ = Task.Factory.StartNew(() =>
                    {
                        // The lambda captures the oDsMailDetails variable itself. No later line of
                        // this method reassigns it, so the task reads the DataSet framed above.
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Read, ref oDsMailDetails, true, true);
                    });
                }
                    //Mail Section End
                }
            catch (Exception msg)
			{
				// The exception text replaces the statement list and becomes the argument of the
				// UNKNOWN_EXCEPTION message added to the baton.
				oErrorList = new List<string>();
				oErrorList.Add(msg.Message);

				moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NCR,
					(int)Wrench_Shared.CEnumerator.NCR.Messages.UNKNOWN_EXCEPTION, oErrorList, (int)Wrench_Shared.CEnumerator.MessageType.Error));
			}
			finally
			{
				// The closing diagnostics call runs on every exit, including the early returns
				// inside try.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Finally);

				// Clearing these locals does not touch the mail task, which holds its own baton
				// copy and CMail.
				oDiagnostics = null;
				oDBManager = null;
                oParm = null;
                oTools = null;
                oErrorList = null;
				p = null;
            }
			// Reached after the catch or at the normal end. Early returns inside try leave through
			// finally without reaching this line.
			return nRetVal;
		}
	}
}
