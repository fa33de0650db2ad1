/*
 * Checks and carries out the attaching of files to a task as related files, and checks the input
 * for removing related files. AttachRelatedFile first checks the input's shape, then calls
 * ValidateDataAttachRelatedFile and ValidateAttachRelatedFile. It then builds one
 * TASK_RELATED_FILES statement per input row. A row with a FILE_URL first registers a new file
 * through CDocument.ManageFile; otherwise the row's FILE_ID is used. All statements run inside one
 * database transaction, and the finally block commits or rolls it back. Each method reports
 * problems by adding entries to moBaton.Messages, returns Fail by default and sets Success only
 * after every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Related Tasks

        /// <summary>
        /// Applies the business rules for attaching related files: the caller's permission on the
        /// task, duplicate attachments, rows with neither a file id nor a URL, unknown purposes,
        /// and the owning WBS status. Permission and per-row failures clear bValidationSuccess and
        /// carry on, so one call reports every bad row. Failures in the status lookup return at
        /// once. Each per-row failure is recorded twice: as a baton message and through
        /// FillProcessDetails into the PROCESS_DETAILS table.
        /// </summary>
        private CEnumerator.ReturnCode ValidateAttachRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CTools oTools;
            CMessage oMessage = null;
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Fail;
            DataSet odsTable = null;
            DataSet odsPram = null;
            string sSQL = string.Empty;
            string sMsg = string.Empty;
            string sExtraInfo = string.Empty;
            string sErrorDescription = string.Empty;
            List<string> saMessage = null;
            List<string> saPram = null;
            bool bValidationSuccess = true;
            int iTaskId = -1;
            int iWBSId = -1;
            int iStatusId = 0;
            int iFileId = 0;
            int iProcessId = 0;
            int iPurposeId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);
                // Rejects the request with message 2 when there are fewer than two tables,
                // INPUT_MAIN is missing or empty, or its TASK_ID is not an integer. In that case
                // the method returns Fail before any database object is created.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                        !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                        !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "",
                                     -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                     CEnumerator.ReturnCode.Fail, null);
                    return eReturnValue;
                }

                // PROCESS_ID is optional here. int.TryParse leaves iProcessId at 0 when the value
                // is blank or not numeric, and that 0 is what gets written to PROCESS_DETAILS.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                oDBMgr = new CDBManager(ref moBaton);
                CSecurity oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Any answer other than Allow fails validation but does not stop it. The process
                // detail is filled with the newest message in moBaton.Messages rather than one
                // built here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.AttachRelatedItem,
                                            moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    bValidationSuccess = false;
                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sExtraInfo, CEnumerator.Objects.Task,
                        iTaskId, sErrorDescription, CEnumerator.ReturnCode.Fail, moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                // Each INPUT_TASK_RELATED_FILE_CREATE row must name either an existing file
                // through FILE_ID or a new upload through FILE_URL. For example, FILE_ID "abc"
                // parses to 0, so the row counts as valid only if FILE_URL is non-blank.
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count; i++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_ID"].ToString(), out iFileId);
                    if (iFileId > 0)
                    {
                        odsPram = new DataSet();
                        CSQLManager.MakeParm(ref odsPram, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.None);
                        CSQLManager.MakeParm(ref odsPram, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, iFileId.ToString(), CEnumerator.DBManager.DBOperators.None);

                        // A count above zero in TASK_RELATED_FILES for this task and file pair
                        // means the file is already attached. That fails the row with message 445.
                        if (oDBMgr.GetRowCount("TASK_RELATED_FILES", "RELATED_FILE_ID", odsPram) > 0)
                        {
                            bValidationSuccess = false;
                            oMessage = CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 445);
                            moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                                    CEnumerator.ReturnCode.Fail, null);
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sExtraInfo, CEnumerator.Objects.Task,
                                                        iTaskId, sErrorDescription, CEnumerator.ReturnCode.Fail, oMessage);
                        }
                    }
                    else if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_URL"].ToString().Trim().Length == 0)
                    {
                        //No file id and file url available, so cannot continue...
                        bValidationSuccess = false;
                        oMessage = CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 443);
                        moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                                CEnumerator.ReturnCode.Fail, null);
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sExtraInfo, CEnumerator.Objects.Task,
                                                    iTaskId, sErrorDescription, CEnumerator.ReturnCode.Fail, oMessage);
                    }

                    // PURPOSE_ID is optional per row. A blank or non-numeric value resets
                    // iPurposeId to 0 through TryParse, so an earlier row's purpose never carries
                    // over and the existence check is skipped.
                    int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["PURPOSE_ID"].ToString(), out iPurposeId);
                    if (iPurposeId > 0)
                    {
                        odsPram = new DataSet();
                        CSQLManager.MakeParm(ref odsPram, "PURPOSE_ID", CEnumerator.DBManager.DataTypes.Number, iPurposeId.ToString(), CEnumerator.DBManager.DBOperators.None);
                        if (oDBMgr.GetRowCount("ASSOCIATION_PURPOSE", "PURPOSE_ID", odsPram) == 0)
                        {
                            bValidationSuccess = false;
                            oMessage = CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 446);
                            moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                                    CEnumerator.ReturnCode.Fail, null);
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, sExtraInfo, CEnumerator.Objects.Task,
                                                        iTaskId, sErrorDescription, CEnumerator.ReturnCode.Fail, oMessage);
                        }
                    }
                }

                //Check Task Status
                odsPram = new DataSet();
                // Looks up the task's WBS_ID in WBS_DETAILS. When this yields no positive id, the
                // whole status check below is skipped, and the result depends only on the flags
                // set above.
                CSQLManager.MakeParm(ref odsPram, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.None);
                oDBMgr.GetFieldValue("WBS_DETAILS", "WBS_ID", ref iWBSId, odsPram);
                if (iWBSId > 0)
                {
                    odsTable = new DataSet();
                    saPram = new List<string>();
                    saPram.Add(iWBSId.ToString());
                    // Fetches module query 1 for this WBS id, with the field list narrowed to
                    // STATUS.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1, saPram)
                        , "STATUS");
                    odsTable = oDBMgr.GetData(sSQL);
                    // A null DataSet or one with no tables means the query itself failed. This
                    // returns Fail with RADAR message 26 regardless of the earlier flags.
                    if (odsTable == null || odsTable.Tables.Count == 0) //Execute SQL failed
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 26, null, 1), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Fail, null);
                        return eReturnValue;
                    }
                    // An empty result, meaning the WBS has no status row, is its own failure
                    // (message 558). A STATUS value that does not parse leaves iStatusId at 0.
                    if (odsTable.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(odsTable.Tables[0].Rows[0]["STATUS"].ToString(), out iStatusId);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 558, null, 1), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Fail, null);
                        return eReturnValue;
                    }
                    // A status of 2 rejects the attachment with message 442 and returns at once.
                    if (iStatusId == 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 442, null, 1), "",
                            -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                            CEnumerator.ReturnCode.Fail, null);
                        return eReturnValue;
                    }
                }


                // Success is returned only when no permission or per-row check cleared the flag;
                // otherwise the method still returns Fail.
                if (bValidationSuccess)
                {
                    eReturnValue = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception e)
            {
                // Any exception, including a missing table or column in the per-row loop, becomes
                // message 1 carrying the exception text, and the method returns Fail.
                saMessage = new List<string>();
                saMessage.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, saMessage), "",
                                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                    CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                // Runs on every path, including the early returns, so each OnEntry diagnosis is
                // paired with an OnExit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                oDiag = null;
                oDBMgr = null;
                odsPram = null;
                saPram = null;
                saMessage = null;
            }
            return eReturnValue;
        }

        /// <summary>
        /// Attaches every row of INPUT_TASK_RELATED_FILE_CREATE to the task in INPUT_MAIN.
        /// Statements are only collected while rows are processed and run together after the loop.
        /// A failing row therefore means no TASK_RELATED_FILES row from this call is saved,
        /// although ManageFile may already have been called for earlier rows.
        /// </summary>
        private CEnumerator.ReturnCode AttachRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CTools oTools;
            // The finally block commits or rolls back only when this holds Success from the Begin
            // call. Early returns before Begin leave it at its initial value, so no commit or
            // rollback is attempted.
            CEnumerator.ReturnCode eTransaction = 0;
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Fail;
            DataSet odsTable = null;
            DataSet odsPram = null;
            string sSQL = string.Empty;
            string sExtraInfo = string.Empty;
            List<string> saSQL = null;
            List<string> saMessage = null;
            int iTaskId = -1;
            int iTaskRevNo = -1;
            int iFileId = -1;
            int iPrimaryKey = -1;

            // These helpers are created outside the try block. An exception from their
            // constructors reaches the caller instead of becoming a baton message.
            oDBMgr = new CDBManager(ref moBaton);
            oTools = new CTools(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            // The GPS values keep their defaults of 0 and null when the input has no GPS columns.
            // A value that does not parse also becomes 0 through TryParse.
            decimal dLatitude = 0;
            decimal dLongitude = 0;
            float lfAltitude = 0;
            string sLocation = string.Empty;
            string sFileName = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                // Checks the shape before any validation. At least two tables are needed, and both
                // INPUT_MAIN and the create table must have rows. If either table is missing
                // entirely, the indexer yields null, and the resulting exception is reported
                // through the catch block as message 1.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "",
                                     -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                     CEnumerator.ReturnCode.Fail, null);
                    return eReturnValue;
                }

                // The two validations run in order, and either failure returns Fail.
                // ValidateAttachRelatedFile runs only after ValidateDataAttachRelatedFile
                // succeeds.
                if (ValidateDataAttachRelatedFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnValue;
                }

                if (ValidateAttachRelatedFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnValue;
                }

                // TASK_ID is read again here; ValidateAttachRelatedFile has already required it to
                // be an integer.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                //Get TASK_REV_NO
                odsPram = new DataSet();
                CSQLManager.MakeParm(ref odsPram, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.None);
                // The revision number is read once and used for every row and for the log entry.
                oDBMgr.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref iTaskRevNo, odsPram);

                //Attach related files to task
                saSQL = new List<string>();
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count; i++)
                {
                    // Reset per row so that the id comes only from ManageFile or from this row's
                    // FILE_ID.
                    iFileId = 0;
                    // A non-blank FILE_URL takes priority: a row carrying both FILE_URL and
                    // FILE_ID uploads a new file and ignores the given FILE_ID.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_URL"].ToString().Trim().Length > 0)
                    {
                        //The files should not be added to the file manager first. If the intended related file is already available in file manager we would have received the FILE_ID.
                        //This Else code block is executed only when a preexisting file is not intended to be added as related file.
                        // We have received the FILE_URL, which means that the user intends to upload a new file. So adding this new file to the file manager.
                        //FILE_MANAGER will call the correct save method after it returns the FILE_TYPE and FILE_FORMAT
                        if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Columns.Contains("GPS_LOCATION"))
                        {
                            //The Latitude, Longitude and Altitude values will come in separately only when the GPS_LOCAIOTN is present.
                            if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Columns.Contains("GPS_LATITUDE"))
                            {
                                // GPS_LATITUDE, GPS_LONGITUDE and GPS_ALTITUDE are each read only
                                // if their column exists and GPS_LOCATION is present. A missing or
                                // unparsable value is passed to ManageFile as 0.
                                decimal.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["GPS_LATITUDE"].ToString(), out dLatitude);
                            }
                            if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Columns.Contains("GPS_LONGITUDE"))
                            {
                                decimal.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["GPS_LONGITUDE"].ToString(), out dLongitude);
                            }

                            if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Columns.Contains("GPS_ALTITUDE"))
                            {
                                float.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["GPS_ALTITUDE"].ToString(), out lfAltitude);
                            }

                            if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["GPS_LOCATION"] != null)
                            {
                                // The location text is taken as it stands from the row.
                                sLocation = oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["GPS_LOCATION"].ToString();
                            }
                            else
                            {
                                sLocation = null;
                            }

                        }
                        else
                        {
                            sLocation = null;
                        }

                        // ManageFile registers the uploaded file and returns its id through
                        // iFileId. A result of -1 aborts the whole method before the transaction
                        // begins, so the statements built for earlier rows are dropped.
                        // IS_ENCRYPTED goes through int.Parse, so a blank or non-numeric value
                        // throws and is reported as message 1.
                        if ((int)oDocument.ManageFile(CEnumerator.Document.DocumentType.TreeNode, oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_NAME"].ToString(),
                                                oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_URL"].ToString(),
                                                oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["SOURCE_FILE_LOCATION"].ToString(),
                                                int.Parse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["IS_ENCRYPTED"].ToString()),
                                                ref iFileId, "", -1, "", "", dLatitude, dLongitude, lfAltitude, sLocation, -1, -1) == -1)
                        {
                            //Message included by the Document.ManageFile method.
                            return eReturnValue;
                        }
                        // sFileName is overwritten on each row, so the single log entry names only
                        // the last row's file. With three rows, only the third file name is
                        // logged.
                        sFileName = oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_NAME"].ToString();
                    }
                    else
                    {
                        //This Else code is only when a preexisting file in the file manager is to be added as a related file.
                        //The FILE_ID of this preexisting file is expected to be present in the input.
                        int.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["FILE_ID"].ToString(), out iFileId);


                        //If this related file is a preexisting file, then the file name should be matched with the FILE_INDEX.ORIGINAL_F_NAME to get the
                        //Name of the related file to be displayed in a message

                        odsPram = new DataSet();
                        CSQLManager.MakeParm(ref odsPram, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, iFileId.ToString(), CEnumerator.DBManager.DBOperators.None);
                        // Reads the stored original file name so that the log message can name the
                        // existing file.
                        oDBMgr.GetFieldValue("FILE_INDEX", "ORIGINAL_F_NAME", ref sFileName, odsPram);


                    }

                    // A new RELATED_FILE_ID is drawn for each row, even though the row is not
                    // saved until the transaction runs.
                    iPrimaryKey = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.RelatedFileId);
                    // Cleared before building, so this row's parameter set does not reuse the
                    // previous row's parameters.
                    odsTable = null;
                    CSQLManager.MakeParm(ref odsTable, "RELATED_FILE_ID", CEnumerator.DBManager.DataTypes.Number, iPrimaryKey.ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Number, iTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, iFileId.ToString(), CEnumerator.DBManager.DBOperators.None);
                    // PURPOSE_ID, REMARKS and the REF_OBJECT values are passed as the row's raw
                    // text. PURPOSE_ID was checked in ValidateAttachRelatedFile only when it
                    // parsed to a positive number.
                    CSQLManager.MakeParm(ref odsTable, "PURPOSE_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["PURPOSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["REF_OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows[i]["REF_OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.None);
                    // ATTACHED_ON and LAST_EDITED_ON each call GetDate separately, at minute
                    // accuracy in the system date-time format.
                    CSQLManager.MakeParm(ref odsTable, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.SystemDateTime), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.None);
                    CSQLManager.MakeParm(ref odsTable, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.SystemDateTime), CEnumerator.DBManager.DBOperators.None);

                    //Add to saSQL list
                    saSQL.Add(CSQLManager.GetSQL("TASK_RELATED_FILES", odsTable));
                }

                //Execute transactions

                eTransaction = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // If Begin fails, the method returns before any statement runs. eTransaction holds
                // Fail, so the finally block neither commits nor rolls back.
                if (eTransaction == CEnumerator.ReturnCode.Fail)
                {
                    return eReturnValue;
                }

                //Save data
                if (oDBMgr.ExecuteSQL(saSQL) != CEnumerator.ReturnCode.Success)
                {
                    // Executes the whole list of collected statements. A failure adds RADAR
                    // message 26 and returns Fail, and the finally block then rolls back the open
                    // transaction.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 26, null, 1), "",
                                        -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                        CEnumerator.ReturnCode.Fail, null);
                    return eReturnValue;
                }

                // The log entry is written once per call, after the statements have run but before
                // the commit in the finally block.
                LogOperation(CEnumerator.LogOperations.RelatedFileAdd, CEnumerator.Objects.Task, iTaskId, iTaskRevNo, string.Concat("Related file '", sFileName, "' added."));

                if (eReturnValue != CEnumerator.ReturnCode.Warning)
                {
                    eReturnValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // An exception thrown after Begin leaves eReturnValue at Fail. The finally block
                // then rolls back the transaction.
                saMessage = new List<string>();
                saMessage.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, saMessage), "",
                                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                    CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                // Ends the transaction only when Begin succeeded: commit on Success, rollback
                // otherwise. eTransaction is reset first so this runs once. A failed commit or
                // rollback is written to the transaction error log and turns the result into Fail.
                if (eReturnValue == CEnumerator.ReturnCode.Success)
                {
                    if (eTransaction == CEnumerator.ReturnCode.Success)
                    {
                        eTransaction = 0;
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" +
                              " Transaction Commit Failed", null);
                            eReturnValue = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                {
                    if (eTransaction == CEnumerator.ReturnCode.Success)
                    {
                        eTransaction = 0;
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : AttachRelatedItem" + "\t" +
                              " Transaction Rollback Failed", null);
                            eReturnValue = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                // Diagnostics exit runs after the commit or rollback, on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                oDiag = null;
                oDBMgr = null;
                oTools = null;
                odsTable = null;
                saSQL = null;
                saMessage = null;
                oDocument = null;
            }

            return eReturnValue;
        }


        /// <summary>
        /// Checks the input for removing related files. Both INPUT_MAIN and
        /// INPUT_TASK_RELATED_FILE_REMOVE are checked through ValidateInputDataTable, and the
        /// messages from both are collected before any is added to the baton. Success requires both
        /// table checks to pass. The table-count message 24 is reported but does not by itself
        /// decide the result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Fail;
            List<string> saMessage = null;
            List<CMessage> oMessages = null;
            string sTableName = string.Empty;
            string sMandatoryFields = string.Empty;
            string sRequiredFields = string.Empty;
            bool bMainDataValidation = false;
            bool bDescDataValidation = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    CTools oTools = new CTools(ref moBaton);
                    if (oDsInput.Tables.Count < 2)
                    {
                        //InputTables Tables Count validation
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24));
                    }

                    #region Main Attributes

                    sTableName = "INPUT_MAIN";
                    // Both field lists for INPUT_MAIN are PROCESS_ID and TASK_ID.
                    sMandatoryFields = "PROCESS_ID" + "," + "TASK_ID";
                    sRequiredFields = "PROCESS_ID" + "," + "TASK_ID";
                    bMainDataValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName
                        , sMandatoryFields, sRequiredFields);
                    #endregion

                    #region INPUT_TASK_RELATED_FILE_REMOVE Attributes

                    sTableName = "INPUT_TASK_RELATED_FILE_REMOVE";
                    sMandatoryFields = "PROCESS_ID" + "," + "RELATED_FILE_ID";

                    // sRequiredFields is replaced only when the remove table exists and has rows.
                    // Otherwise it still holds the INPUT_MAIN list, PROCESS_ID and TASK_ID, when
                    // the remove table is checked below.
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_REMOVE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows.Count > 0)
                    {
                        sRequiredFields = "PROCESS_ID" + "," + "RELATED_FILE_ID";
                    }
                    
                    bDescDataValidation = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref oDsInput, sTableName
                        , sMandatoryFields, sRequiredFields);

                    #endregion

                    // All collected messages are moved to the baton at once, so a single call
                    // reports every problem found in both tables.
                    foreach (CMessage oMsg in oMessages)
                    {
                        moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                             CEnumerator.ReturnCode.Fail, null);
                    }

                    if (bMainDataValidation &&  bDescDataValidation)
                    {
                        eReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null input adds message 2 and returns Fail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "",
                                         -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Fail, null);
                }
            }
            catch (Exception e)
            {

                saMessage = new List<string>();
                saMessage.Add(e.Message);
                // Any exception is reported as message 1 with its text, and the method returns
                // Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, saMessage), "",
                                     -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                     CEnumerator.ReturnCode.Fail, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                oDiag = null;
                oMessages = null;
                saMessage = null;
            }

            return eReturnValue;
        }

        #endregion

    }
}
