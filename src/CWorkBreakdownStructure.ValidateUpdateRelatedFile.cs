/*
 * Validates and carries out removal of task-related files, and validates updates to them, for work
 * breakdown structure tasks. Each method reads its request from named tables in the input DataSet
 * (INPUT_MAIN plus a per-file table) and reports problems by adding messages to the shared
 * moBaton. RemoveRelatedFile first runs the data-shape check and then ValidateRemoveRelatedFile,
 * and only then deletes rows, files and writes log entries. The validators share one pattern:
 * per-row permission checks, then a check that the task's linked WBS, if any, is not Completed.
 * Every method starts at UserApprovalPending and becomes Successful only after all checks pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;



using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region RemoveRelatedFile

        /// <summary>
        /// Checks that the caller may remove each listed related file and that the owning task's
        /// WBS is still open. Any early return leaves the result at UserApprovalPending, so callers
        /// treat anything but Successful as a refusal.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveRelatedFile(DataSet oDsInput)
        {
            // The diagnostics object is started in the try and stopped in the finally, so every
            // return path, including the early ones, is timed.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr;
            CSecurity oSecurity;
            CTools oTool;
            CMessage oMessage = null;
            // Starts as the failure value; only the final step of the try block changes it to
            // Successful.
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.UserApprovalPending;
            DataSet oDSTemp = null;
            DataSet oDSTemp1 = null;
            string sSQL = string.Empty;
            string sErrDescription = string.Empty;
            string sProcessStageDescription = string.Empty;
            List<string> oParameters = null;
            List<string> oPara = null;
            int iTaskID = -1;
            int iWBSID = -1;
            int tWBSStatus = 0;
            int iFileID = 0;
            int iProcessID = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Fetching task ID
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID)))
                {
                    // Covers a null input, fewer than two tables, a missing or empty INPUT_MAIN,
                    // and a TASK_ID that does not parse as an integer.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                    return returnValue;
                }
                // A missing or non-numeric PROCESS_ID is not rejected; TryParse leaves iProcessID
                // at 0 and that 0 is passed to FillProcessDetails.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);

                oDBMgr = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTool = new CTools(ref moBaton);

                //File Secured to be deleted.
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows.Count; i++)
                {
                    // TryParse sets iFileID to 0 when RELATED_FILE_ID is empty or non-numeric,
                    // which sends the row to the else branch below with message 448.
                    Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows[i]["RELATED_FILE_ID"].ToString(), out iFileID);
                    if (iFileID > 0)
                    {
                        // The related file id, not the task id, is passed as the object id for the
                        // CanRelatedFilesUpdate check against the current login name. Rows are
                        // checked in order, and the first refused row ends validation.
                        if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iFileID, CEnumerator.Task.Security.CanRelatedFilesUpdate, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Allowed)
                        {
                            //the user is having Security rights for updation
                        }
                        else
                        {
                            // On a refusal, the most recently added baton message is used as the
                            // reason recorded in the PROCESS_DETAILS table.
                            oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sErrDescription, CEnumerator.Objects.Task,
                             iTaskID, sProcessStageDescription, CEnumerator.ReturnCode.UserApprovalPending, moBaton.Messages[moBaton.Messages.Count - 1],
                                -1, CEnumerator.ErrorType.User);
                            return returnValue;
                        }
                    }
                    else
                    {
                        // Example: rows with RELATED_FILE_ID 5 and 0 pass the check for 5 if it is
                        // allowed, then stop here on 0 with message 448.
                        oMessage = CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 448);
                        moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sErrDescription, CEnumerator.Objects.Task,
                            iTaskID, sProcessStageDescription, CEnumerator.ReturnCode.UserApprovalPending, oMessage, -1, CEnumerator.ErrorType.User);
                        return returnValue;
                    }
                }

                //checking wheather the task assigned to WBS or not
                oDSTemp1 = new DataSet();
                CSQLManager.MakeParm(ref oDSTemp1, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskID.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                // iWBSID starts at -1, so if the lookup does not set it because the task has no
                // WBS_DETAILS row, the status checks below are skipped.
                oDBMgr.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref iWBSID, oDSTemp1);
                if (iWBSID > 0)
                {
                    //to get the WBS status
                    oDSTemp = new DataSet();
                    oPara = new List<string>();
                    oPara.Add(iWBSID.ToString());
                    // Query 1 is built with the WBS id as its parameter and trimmed to the STATUS
                    // column before it runs.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt,
                        1, oPara), "STATUS");
                    oDSTemp = oDBMgr.GetData(sSQL, false);
                    // Three outcomes end validation: no result set gives WBS message 26, an empty
                    // result gives message 558, and a Completed status gives message 442.
                    if (oDSTemp == null || oDSTemp.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                    if (oDSTemp.Tables[0].Rows.Count > 0)
                    {
                        // A non-numeric STATUS parses to 0, which is then compared with the
                        // Completed value.
                        Int32.TryParse(oDSTemp.Tables[0].Rows[0]["STATUS"].ToString(), out tWBSStatus);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 558), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                    if (tWBSStatus == (int)CEnumerator.WBS.Status.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 442), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                }
                // Reached only when every listed file passed its security check and the WBS, if
                // any, is not Completed.
                returnValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception becomes TaskMgt message 1 with the exception text as its
                // parameter, and the result stays UserApprovalPending.
                sErrDescription = ex.Message;
                oParameters = new List<string>();
                oParameters.Add(sErrDescription);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 1, oParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error,
                        null, CEnumerator.ReturnCode.UserApprovalPending);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                //Cleaning All
                oDiag = null;
                oDBMgr = null;
                oDSTemp1 = null;
                oPara = null;
                oParameters = null;
                oSecurity = null;
            }
            return returnValue;
        }

        /// <summary>
        /// Removes each related file listed in INPUT_TASK_RELATED_FILE_REMOVE. It validates first,
        /// then for each row reads the stored file details, runs the delete statement, deletes the
        /// stored file and logs the removal.
        /// </summary>
        private CEnumerator.ReturnCode RemoveRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDocument oDocument = new CDocument(ref moBaton);
            CDBManager oDBMgr;
            DataSet oDSData = null;
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.UserApprovalPending;
            List<string> oParameters = null, oParameter = null;
            string sSQL = string.Empty;
            string sErrDescription = string.Empty;
            string FileName = string.Empty;
            List<SQL> oSqlInputs = null;
            DataSet oDSTemp1 = new DataSet();
            DataSet oDS = null;
            DataRow dr;
            int iFileID = -1;
            int iTaskID = -1;
            int iRevNo = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                    return returnValue;
                }

                // The data-shape check runs before the permission and WBS check, so the per-row
                // loops in ValidateRemoveRelatedFile run only on input that passed it.
                if (ValidateDataRemoveRelatedFile(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return returnValue;
                }
                if (ValidateRemoveRelatedFile(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return returnValue;
                }
                oDBMgr = new CDBManager(ref moBaton);
                oParameters = new List<string>();
                oSqlInputs = new List<SQL>();

                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows.Count; i++)
                {
                    // Reset for each row so a failed lookup cannot carry the previous row's file
                    // id forward.
                    iFileID = -1;
                    oDSTemp1 = new DataSet();
                    CSQLManager.MakeParm(ref oDSTemp1, "RELATED_FILE_ID",
                        CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows[i]["RELATED_FILE_ID"].ToString(),
                        CEnumerator.DBManager.DBOperators.Equal);
                    // Reads FILE_ID for this related file. The value is replaced a few lines below
                    // by the FILE_ID column returned from query 313.
                    oDBMgr.GetFieldValue<int>("TASK_RELATED_FILES", "FILE_ID", ref iFileID, oDSTemp1);

                    oParameter = new List<string>();
                    oParameter.Add(oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows[i]["RELATED_FILE_ID"].ToString());

                    // Query 313 returns TASK_ID, FILE_ID, TASK_REV_NO and ORIGINAL_F_NAME for the
                    // related file. These are needed for both the file deletion and the log entry,
                    // so they are read before the row is deleted.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 313, oParameter);

                    oDS = new DataSet();
                    oDS = oDBMgr.GetData(sSQL, false);
                    if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                    {
                        // A related file id with no matching record stops processing with message
                        // 3. Rows earlier in the table have already been removed by then.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                    // Non-numeric values parse to 0 here, so a bad TASK_ID or TASK_REV_NO would be
                    // logged as 0.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                    Int32.TryParse(oDS.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileID);
                    Int32.TryParse(oDS.Tables[0].Rows[0]["TASK_REV_NO"].ToString(), out iRevNo);
                    FileName = oDS.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();

                    // A fresh statement list is built per row, so each ExecuteSQL call carries
                    // only this row's delete statement with the related file id as its parameter.
                    oSqlInputs = new List<SQL>();
                    oParameters = new List<string>();
                    oParameters.Add(oDsInput.Tables["INPUT_TASK_RELATED_FILE_REMOVE"].Rows[i]["RELATED_FILE_ID"].ToString());
                    oSqlInputs.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 2064),
                        Parameter = oParameters
                    });

                    if (oDBMgr.ExecuteSQL(oSqlInputs) != CEnumerator.ReturnCode.Successful)
                    {
                        // A failed delete stops the loop with WBS message 26. Statements and file
                        // deletions already issued for earlier rows are not rolled back here.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }

                    // The delete-file request is built from the document module's own schema. Its
                    // INPUT_MAIN row carries PROCESS_ID 1 and the stored FILE_ID read from query
                    // 313.
                    oDSData = oDocument.GetSchemaDeleteFile();
                    dr = null;
                    dr = oDSData.Tables["INPUT_MAIN"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    dr["FILE_ID"] = iFileID;
                    oDSData.Tables["INPUT_MAIN"].Rows.Add(dr);
                    // AcceptChanges marks the new row as unchanged before the DataSet is handed to
                    // DeleteFile.
                    oDSData.AcceptChanges();
                    oDocument.DeleteFile(oDSData, false);
                    // One log entry is written per removed file against the task id and revision
                    // read from query 313, and it quotes the original file name.
                    LogOperation(CEnumerator.LogOperations.OperatedonTaskRelatedFile, CEnumerator.Objects.Task, iTaskID, iRevNo, @"Related file '" + FileName + "' removed.");
 
                }
                // Reached only after every row was deleted. An empty remove table still returns
                // Successful after validation.
                returnValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                sErrDescription = ex.Message;
                oParameters = new List<string>();
                oParameters.Add(sErrDescription);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 1, oParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                //Cleaning All
                oDiag = null;
                oDBMgr = null;
                oParameter = null;
                oParameters = null;
                oDocument = null;
                oDSData = null;
                oDSTemp1 = null;
            }
            return returnValue;
        }

        #endregion

        #region UpdateRelatedFile

        /// <summary>
        /// Checks that the input has the table and column layout an update needs: INPUT_MAIN with
        /// PROCESS_ID and TASK_ID, and INPUT_TASK_RELATED_FILE_UPDATE with the listed columns.
        /// Messages are collected locally and copied to the baton only when a check fails.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            string TableName = string.Empty, ColumnNames = string.Empty, KeyColumns = string.Empty;
            CEnumerator.ReturnCode vReturn = CEnumerator.ReturnCode.UserApprovalPending;
            List<CMessage> oMessages = null;
            List<string> oParameters = null;
            bool IsTrue, IsTrue1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    CTools oT = new CTools(ref moBaton);
                    // Message 24 is only queued in the local list, so it reaches the baton only if
                    // one of the two table checks below also fails.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 24));
                    }
                    TableName = "INPUT_MAIN";
                    ColumnNames = "PROCESS_ID,TASK_ID";
                    KeyColumns = "PROCESS_ID,TASK_ID";
                    // Both table checks always run, so the messages from both tables are gathered
                    // before any are reported.
                    IsTrue = oT.ValidateInputDataTable(CEnumerator.Modules.TaskMgt, ref oMessages, ref oDsInput, TableName, ColumnNames,
                        KeyColumns);

                    TableName = "INPUT_TASK_RELATED_FILE_UPDATE";
                    ColumnNames = "PROCESS_ID,RELATED_FILE_ID,FILE_ID,PURPOSE_ID,REMARKS,FILE_URL,FILE_NAME,SOURCE_FILE_LOCATION,IS_ENCRYPTED";
                    // The update table is keyed on PROCESS_ID and RELATED_FILE_ID only when it
                    // exists and has rows. Otherwise the key list set for INPUT_MAIN is passed
                    // unchanged.
                    if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_UPDATE") && oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows.Count > 0)
                    {
                        KeyColumns = "PROCESS_ID,RELATED_FILE_ID";
                    }

                    IsTrue1 = oT.ValidateInputDataTable(CEnumerator.Modules.TaskMgt, ref oMessages, ref oDsInput, TableName, ColumnNames,
                        KeyColumns);
                    // Both table checks must pass. If either fails, every queued message,
                    // including message 24, is added to the baton as an error.
                    if (IsTrue && IsTrue1)
                    {
                        vReturn = CEnumerator.ReturnCode.Successful;
                    }
                    else
                    {
                        foreach (CMessage oMsg in oMessages)
                        {
                            moBaton.Messages.Add(oMsg, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        }
                    }
                }
                else
                {
                    // A null input adds message 2 and returns UserApprovalPending without running
                    // the table checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                }
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 1, oParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                //Cleaning All
                oDiag = null;
                oMessages = null;
                oParameters = null;
            }
            return vReturn;
        }


        /// <summary>
        /// Checks each file in INPUT_TASK_RELATED_FILE_UPDATE: that it names a stored file or URL,
        /// that the caller may update it, and that any PURPOSE_ID exists. It then checks that the
        /// task's WBS, if linked, is not Completed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateRelatedFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr;
            CSecurity oSecurity;
            CTools oTool;
            CMessage oMessage = null;
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.UserApprovalPending;
            DataSet oDSTemp = null;
            DataSet oDSTemp1 = null;
            string sSQL = string.Empty;
            string sErrDescription = string.Empty;
            string sProcessStageDescription = string.Empty;
            List<string> oParameters = null;
            List<string> oPara = null;
            // Cleared when any row names an unknown purpose. It does not stop the loop, but it
            // keeps the final result from becoming Successful.
            bool blnFlagPurposeSearch = true;
            int iTaskID = -1;
            int iWBSID = -1;
            int iWBSStatus = 0;
            int iProcessID = 0, iPurposeID = -1, iRelatedFileID = -1;
            bool blnIsFileExists = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Fetching task ID
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || (!Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                    return returnValue;
                }
                // As in the remove check, a non-numeric PROCESS_ID becomes 0 and is used as is.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessID);

                oDBMgr = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTool = new CTools(ref moBaton);

                //File Secured to be updated.
                for (int i = 0; i < oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows.Count; i++)
                {
                    // Reset per row so that one row's FILE_ID or FILE_URL cannot count for the
                    // next row.
                    blnIsFileExists = false;
                    Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["RELATED_FILE_ID"].ToString(), out iRelatedFileID);
                    // A non-null FILE_ID is enough. FILE_URL is consulted only when FILE_ID is
                    // DBNull.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_ID"] != DBNull.Value)
                    {
                        blnIsFileExists = true;
                    }
                    else if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_URL"] != DBNull.Value)
                    {
                        blnIsFileExists = true;
                    }
                    else
                    {
                        // Example: a row with both FILE_ID and FILE_URL set to DBNull stops
                        // validation here with message 443.
                        oMessage = CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 443);
                        moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sErrDescription, CEnumerator.Objects.Task,
                        iTaskID, sProcessStageDescription, CEnumerator.ReturnCode.UserApprovalPending, oMessage, -1, CEnumerator.ErrorType.User);
                        return returnValue;
                    }
                    // The same CanRelatedFilesUpdate check as removal, keyed by the related file
                    // id. A refused row records the latest baton message in PROCESS_DETAILS and
                    // ends validation.
                    if (blnIsFileExists && (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iRelatedFileID, CEnumerator.Task.Security.CanRelatedFilesUpdate, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed))
                    {
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sErrDescription, CEnumerator.Objects.Task,
                            iTaskID, sProcessStageDescription, CEnumerator.ReturnCode.UserApprovalPending, moBaton.Messages[moBaton.Messages.Count - 1],
                            -1, CEnumerator.ErrorType.User);
                        return returnValue;
                    }
                    // PURPOSE_ID is optional. A DBNull value or a parsed value of 0 or less skips
                    // the purpose lookup.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["PURPOSE_ID"] != DBNull.Value)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["PURPOSE_ID"].ToString(), out iPurposeID);

                        if (iPurposeID > 0)
                        {
                            oDSTemp1 = new DataSet();
                            CSQLManager.MakeParm(ref oDSTemp1, "PURPOSE_ID",
                                CEnumerator.DBManager.DataTypes.Int, iPurposeID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            // Counts ASSOCIATION_PURPOSE rows with this PURPOSE_ID. Zero means the
                            // purpose does not exist.
                            if (oDBMgr.GetRowCount("ASSOCIATION_PURPOSE", "PURPOSE_ID", oDSTemp1) == 0)
                            {
                                // Unlike the other row failures, this one does not return. Later
                                // rows and the WBS checks still run, so several bad purposes can
                                // each add message 446.
                                blnFlagPurposeSearch = false;
                                oMessage = CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 446);
                                moBaton.Messages.Add(oMessage, "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                                oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessID, sErrDescription, CEnumerator.Objects.Task,
                                    iTaskID, sProcessStageDescription, CEnumerator.ReturnCode.UserApprovalPending, oMessage, -1, CEnumerator.ErrorType.User);
                            }
                        }
                    }
                }
                //checking wheather the task assigned to WBS or not
                oDSTemp1 = new DataSet();
                CSQLManager.MakeParm(ref oDSTemp1, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, iTaskID.ToString(),
                    CEnumerator.DBManager.DBOperators.Equal);
                // As in the remove check, an iWBSID left at -1 means no WBS is linked and the
                // status checks are skipped.
                oDBMgr.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref iWBSID, oDSTemp1);
                if (iWBSID > 0)
                {
                    //to get the WBS status
                    oDSTemp = new DataSet();
                    oPara = new List<string>();
                    oPara.Add(iWBSID.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt,
                        1, oPara), "STATUS");
                    oDSTemp = oDBMgr.GetData(sSQL, false);
                    // Same three outcomes as in removal: WBS message 26 for no result set, 558 for
                    // no rows, and 442 when the WBS is Completed.
                    if (oDSTemp == null || oDSTemp.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                    if (oDSTemp.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oDSTemp.Tables[0].Rows[0]["STATUS"].ToString(), out iWBSStatus);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 558), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                    if (iWBSStatus == (int)CEnumerator.WBS.Status.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 442), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UserApprovalPending);
                        return returnValue;
                    }
                }
                // Example: all rows pass security and the WBS is open, but one row's PURPOSE_ID 7
                // has no ASSOCIATION_PURPOSE row. The flag is false, so the method returns
                // UserApprovalPending with message 446 already reported.
                if (blnFlagPurposeSearch)
                {
                    returnValue = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // As elsewhere, an exception becomes message 1 carrying its text, and the result
                // stays UserApprovalPending.
                sErrDescription = ex.Message;
                oParameters = new List<string>();
                oParameters.Add(sErrDescription);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskMgt, 1, oParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error,
                        null, CEnumerator.ReturnCode.UserApprovalPending);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                //Cleaning All
                oDiag = null;
                oDBMgr = null;
                oDSTemp1 = null;
                oPara = null;
                oParameters = null;
                oSecurity = null;
            }
            return returnValue;
        }

        #endregion
    }
}
