/*
 * Replaces or detaches the documents linked to a submittal, with every step reporting through the
 * shared moBaton message list. UpdateSubmittalFiles handles each row of
 * INPUT_SUBMITTAL_FILES_UPDATE on its own. A row with a FILE_URL is first stored through
 * CDocument.ManageFile, and its old file id is queued for deletion. SQL template 1003 then sets
 * the remarks, doc type and any new file id, and row failures go to a PROCESS_DETAILS table
 * returned in the input DataSet. DetachSubmittalFiles runs one SQL 2001 per listed id in a single
 * call and only then hands the ids to CDocument.DeleteFile. In both methods, physical file
 * deletion comes after the database work.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region "Update functions"

        /// <summary>
        /// The function updates the submittal original/archived/supporting documents.
        /// </summary>
        /// <param name="oDsInput">Contains submittal details in INPUT_MAIN table and submittal document details in INPUT_SUBMITTAL_FILES_UPDATE table.</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateSubmittalFiles(DataSet oDsInput)
        {
            // Diagnostics are written on entry here and on exit in the finally block, so the exit
            // entry is also written on the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CDocument oDocument = null;
            // Starts as Failure and becomes Success only when at least one row's SQL update
            // succeeds; a row with nothing to set changes neither this nor bOverallStatus.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDSDB = null;
            DataSet oDSData = new DataSet();
            DataSet oDSDeleteFile = new DataSet();
            DataSet oDsManageFile = null;
            DataSet oDsNextSubmittalMetaData = null;
            DataTable oDTProcessDetail;
            DataRow oDRDelete = null;
            DataRow oDRManageFile = null;
            List<string> lstMsgParams = null;
            List<string> lstSQLs = null;
            string sPassPhrase = string.Empty;
            string sSalt = string.Empty;
            string sInitVector = string.Empty;
            string sFileName = string.Empty;
            List<string> lstParams;
            string sMsg = string.Empty;
            int iSubmittalID = 0;
            int iSubmittalFileID = -1;
            // Stays -1 when the row has no FILE_URL or ManageFile returns no row; the checks for a
            // value above 0 below decide whether the replacement columns are written and whether
            // replication is requested.
            int iNewSubmittalFileID = -1;
            int iDocPath = -1;
            int iProcessID = 0;
            int iOrderID = 0;
            string sFileToSave = string.Empty;
            // Cleared by any row that fails in ManageFile or in the SQL update; it is combined
            // with eRetVal after the loop to report partial success.
            bool bOverallStatus = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WriteEnter);

                // INPUT_MAIN must exist with at least one row, and the DataSet must hold at least
                // two tables; anything less adds warning message 2 and returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1), "", -1,
                        -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                if (ValidateUpdateSubmittalFiles(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eRetVal;//errmsg
                }

                // A non-numeric SUBMITTAL_ID leaves iSubmittalID at 0, because TryParse writes 0
                // on failure.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalID);

                oDocument = new CDocument(ref moBaton);
                // The schema returned here replaces the empty DataSet from the declaration; delete
                // rows from every loop pass collect in it until after the loop.
                oDSDeleteFile = oDocument.GetSchemaDeleteFile();

                // Get Order ID
                oDBManager = new CDBManager(ref moBaton);

                DataSet oDSSubmittal = new DataSet();
                CSQLManager.MakeParm(ref oDSSubmittal, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.Integer, iSubmittalID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                // ORDER_ID is read from SUBMITTAL_MST for this submittal and used as OBJECT_ID for
                // every newly stored file.
                oDBManager.GetFieldValue<int>("SUBMITTAL_MST", "ORDER_ID", ref iOrderID, oDSSubmittal);

                oTools = new CTools(ref moBaton);
                oDTProcessDetail = new DataTable();
                oDTProcessDetail = oTools.CreateTableProcessDetails();

                // This is only a starting value; each row overwrites it from its own PROCESS_ID,
                // and an unparsable value gives 0.
                iProcessID = 1;
                // Each row is handled on its own: a failed file store or a failed SQL update
                // records a process detail and moves on to the next row.
                for (int intRow = 0; intRow < oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows.Count; intRow++) //For update, one by one files is getting replaced and updated. So, client will send one submittal file at a time
                {
                    iNewSubmittalFileID = -1;
                    iSubmittalFileID = -1;
                    // The -1 reset above only holds for an empty cell handled before parsing; a
                    // non-numeric SUBMITTAL_FILE_ID ends as 0, because TryParse writes 0 on
                    // failure.
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["SUBMITTAL_FILE_ID"].ToString(), out iSubmittalFileID);
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["PROCESS_ID"].ToString(), out iProcessID);
                    sMsg = "Update submittal files";

                    // A non-empty FILE_URL means this row replaces the stored file; with an empty
                    // FILE_URL, only remarks and doc type are updated on the existing record.
                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["FILE_URL"].ToString().Length > 0)
                    {
                        sFileName = oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["FILE_NAME"].ToString().Trim();
                        int iEncrypted = 0;
                        int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["IS_ENCRYPTED"].ToString(), out iEncrypted);

                        // Manage file will create entries in DOCUMENT_MST, DOCUMENT_DETAILS and DOCUMENT_PATH table
                        oDsManageFile = new DataSet();
                        // A fresh schema for each row means ManageFile receives exactly one
                        // INPUT_MAIN row, which is why PROCESS_ID can be fixed at 1.
                        oDsManageFile = oDocument.GetSchemaManageFile();
                        oDRManageFile = oDsManageFile.Tables["INPUT_MAIN"].NewRow();
                        oDRManageFile["PROCESS_ID"] = 1;
                        oDRManageFile["FILE_NAME"] = sFileName;
                        oDRManageFile["FILE_URL"] = oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["FILE_URL"].ToString();
                        oDRManageFile["SOURCE_LOCATION"] = oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["SOURCE_LOCATION"].ToString();
                        oDRManageFile["IS_ENCRYPTED"] = iEncrypted;
                        oDRManageFile["OPERATION_ID"] = -1;
                        // The new file is stored as an archived document owned by the order found
                        // above, not by the submittal.
                        oDRManageFile["DOC_TYPE"] = (int)CEnumerator.DocType.WrenchArchivedDocument;
                        oDRManageFile["OBJECT_ID"] = iOrderID;
                        oDRManageFile["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.Order; // This is not required but, we have to pass to advance further in the logic
                        oDsManageFile.Tables["INPUT_MAIN"].Rows.Add(oDRManageFile);

                        // On failure, the row's process detail takes the newest baton message,
                        // which CDocument added. No deletion is queued and no SQL runs, so the
                        // submittal keeps its old file.
                        if (oDocument.ManageFile(ref oDsManageFile) != CEnumerator.ReturnCode.Success)//Errmsg is already handled by CDocument
                        {
                            oTools.FillProcessDetails(oDTProcessDetail, iProcessID, sMsg, CEnumerator.Objects.Submittal, iSubmittalFileID,
                                        sFileName, CEnumerator.ReturnCode.Failure,
                                        moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1,
                                        CEnumerator.ErrorType.Error);
                            bOverallStatus = false;
                            continue;//Continue with next doc update
                        }

                        // Get the document path id from ManageFile dataset
                        if (oDsManageFile != null && oDsManageFile.Tables.Count > 0 && oDsManageFile.Tables[0].Rows.Count > 0)
                        {
                            // ManageFile returns its results through the same DataSet by ref;
                            // FILE_ID is read from the first row of its first table.
                            int.TryParse(oDsManageFile.Tables[0].Rows[0]["FILE_ID"].ToString(), out iNewSubmittalFileID);
                        }

                        // The old file is queued for deletion as soon as the new file is stored;
                        // if the SQL update below fails, the entry is switched to the new file.
                        // Deletion itself runs only after the loop.
                        oDRDelete = oDSDeleteFile.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID is the one-based input row position, so the third input row
                        // gives 3.
                        oDRDelete["PROCESS_ID"] = intRow + 1;
                        oDRDelete["FILE_ID"] = iSubmittalFileID;
                        oDSDeleteFile.Tables["INPUT_MAIN"].Rows.Add(oDRDelete);
                    }
                    // Prepare the replaced statement
                    lstSQLs = new List<string>();

                    oDSDB = new DataSet();
                    // A DBNull REMARKS leaves the column out of the SET clause; an empty string is
                    // still written.
                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["REMARKS"] != System.DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDSDB, "REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                    }
                    //Parameters for update statement on the record which is getting replaced.
                    if (iNewSubmittalFileID > 0)
                    {
                        CSQLManager.MakeParm(ref oDSDB, "SUBMITTAL_FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iNewSubmittalFileID.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDSDB, "REPLACED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDSDB, "REPLACED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.MilliSecond, true), CEnumerator.DBManager.DBOperators.EqualsTo); // Current Date - UTC
                    }

                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["SUBMITTAL_DOC_TYPE_ID"] != System.DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDSDB, "SUBMITTAL_DOC_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["SUBMITTAL_DOC_TYPE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                    }

                    // With no remarks, no new file id and no doc type, no parameter row exists;
                    // the row is skipped with no SQL and no process detail.
                    if (oDSDB != null && oDSDB.Tables.Count != 0 && oDSDB.Tables[0].Rows.Count != 0)
                    {
                        lstParams = new List<string>();
                        // Template 1003 receives the SET clause, the submittal id and the old
                        // submittal file id, in this order; the old id is passed even when the SET
                        // clause changes it.
                        lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSDB));
                        lstParams.Add(iSubmittalID.ToString());
                        lstParams.Add(iSubmittalFileID.ToString());
                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1003, lstParams));

                        if (oDBManager.ExecuteSQL(lstSQLs) != CEnumerator.ReturnCode.Success)//errmsg is already handled in CDBManager
                        {
                            // oDRDelete is this row's own delete entry here, because a row with a
                            // FILE_URL that reached this point added it in this pass. Retargeting
                            // it to the new id removes the file that was just stored and keeps the
                            // old one, and with no new id the entry is dropped.
                            if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["FILE_URL"].ToString().Length > 0)
                            {
                                if (iNewSubmittalFileID > 0)
                                {
                                    oDRDelete["FILE_ID"] = iNewSubmittalFileID;
                                }
                                else
                                {
                                    oDSDeleteFile.Tables["INPUT_MAIN"].Rows.Remove(oDRDelete);
                                }
                            }
                            // The failure is keyed by the old submittal file id and reports the
                            // newest baton message, which CDBManager added.
                            oTools.FillProcessDetails(oDTProcessDetail, iProcessID, sMsg, CEnumerator.Objects.Submittal, iSubmittalFileID,
                                        sFileName, CEnumerator.ReturnCode.Failure,
                                        moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1,
                                        CEnumerator.ErrorType.Error);
                            bOverallStatus = false;
                            continue;//Continue with next doc update
                        }
                        else
                        {
                            if (iNewSubmittalFileID > 0)
                            {
                                // Call auto replication funciton to enable the auto replication to the archived document
                                oDocument.CreateAutoReplicationRequest(iNewSubmittalFileID);
                            }

                            // The column is added on the first successful row. Rows that fail or
                            // are skipped keep DBNull, and successful rows without a new file get
                            // -1.
                            if (!oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Columns.Contains("NEW_SUBMITTAL_FILE_ID"))
                            {
                                oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Columns.Add("NEW_SUBMITTAL_FILE_ID", typeof(int));
                            }

                            oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows[intRow]["NEW_SUBMITTAL_FILE_ID"] = iNewSubmittalFileID;
                            eRetVal = CEnumerator.ReturnCode.Success;
                        }
                    }//Nothing to do

                }

                // Deletion runs once for all queued rows after the loop, and its result does not
                // change eRetVal.
                if (oDSDeleteFile != null && oDSDeleteFile.Tables.Count > 0 && oDSDeleteFile.Tables[0].Rows.Count > 0)
                {
                    oDocument.DeleteFile(oDSDeleteFile, false);
                }

                // For example, with two rows where one updates and one fails in ManageFile,
                // eRetVal is Success and bOverallStatus is false, so the caller gets
                // SuccessWithNotification. If every row fails, it stays Failure.
                if (!bOverallStatus && eRetVal == CEnumerator.ReturnCode.Success)
                {
                    eRetVal = CEnumerator.ReturnCode.SuccessWithNotification; //To indicate partial success
                }

                if (oDTProcessDetail != null && oDTProcessDetail.Rows.Count > 0)
                {
                    // An existing PROCESS_DETAILS table is merged into; otherwise this table is
                    // renamed and attached, so the caller finds it under that name either way.
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oDTProcessDetail);
                    }
                    else
                    {
                        oDTProcessDetail.TableName = "PROCESS_DETAILS";
                        oDsInput.Tables.Add(oDTProcessDetail);
                    }
                }
            }
            catch (Exception oEx)
            {
                // Only the exception message is kept in message 1; eRetVal keeps whatever value it
                // had when the exception was thrown, so earlier successful rows can still return
                // Success.
                lstMsgParams = new List<string>();
                lstMsgParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lstMsgParams, 1), "", -1,
                    -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WriteExit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDSDB = null;
                oDsManageFile = null;
                lstMsgParams = null;
                oDSDeleteFile = null;
                oDRDelete = null;
                oDocument = null;
                lstSQLs = null;
                oDTProcessDetail = null;
                lstParams = null;
            }

            return eRetVal;
        }
        #endregion

        /// <summary>
        /// The function detach the submittal original/archived/supporting documents from submittal.
        /// NOTE: This function will delete the records from SUBMITTAL_DOCUMENTS and DOCUMENT_PATH tables. And also update uploadcomplete to 5 and move the physical files to improper directory in Docswalk
        /// These updates are happening in the delete file function. Just to be on the safer side and not to create multiple places where we do file management, this function
        /// is calling the same site function which deletes files 
        /// </summary>
        /// <param name="oDsInput">Contains submittal details in INPUT_MAIN table and submittal document ids in INPUT_SUBMITTAL_FILES_DETACH table.</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode DetachSubmittalFiles(DataSet oDsInput)
        {
            // Diagnostics are written on entry here and on exit in the finally block, including on
            // the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDocument oDocument = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            DataSet oDSDB = null;
            DataSet oDSDeleteFile = new DataSet();
            DataRow oDRDelete = null;
            List<string> lstMsgParams = null;
            List<string> lstSQLs = null;
            List<string> lstParams;
            int iSubmittalID = 0;
            int iSubmittalFileID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WriteEnter);

                // This is the same input guard as in UpdateSubmittalFiles: a missing or empty
                // INPUT_MAIN adds warning message 2 and returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1), "", -1,
                        -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                if (ValidateDetachSubmittalFiles(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eRetVal;//errmsg
                }

                // A non-numeric SUBMITTAL_ID leaves iSubmittalID at 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalID);

                oDocument = new CDocument(ref moBaton);
                // The delete schema is filled with one row per detached id while the SQL list is
                // built.
                oDSDeleteFile = oDocument.GetSchemaDeleteFile();

                // Created once outside the loop, so every detach statement goes to ExecuteSQL in a
                // single call.
                lstSQLs = new List<string>();
                for (int intRow = 0; intRow < oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows.Count; intRow++)
                {
                    // DataSet which is going to hold all the input data for deleting file(s)
                    iSubmittalFileID = -1;
                    // A non-numeric SUBMITTAL_FILE_ID becomes 0 rather than -1, because TryParse
                    // writes 0 on failure.
                    int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows[intRow]["SUBMITTAL_FILE_ID"].ToString(), out iSubmittalFileID);

                    oDRDelete = oDSDeleteFile.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID is the one-based input row position, matching the numbering used
                    // in UpdateSubmittalFiles.
                    oDRDelete["PROCESS_ID"] = intRow + 1;
                    oDRDelete["FILE_ID"] = iSubmittalFileID;
                    oDSDeleteFile.Tables["INPUT_MAIN"].Rows.Add(oDRDelete);

                    // Prepare delete sql
                    lstParams = new List<string>();
                    lstParams.Add(iSubmittalID.ToString());
                    lstParams.Add(iSubmittalFileID.ToString());
                    // Template 2001 receives the submittal id and then the submittal file id.
                    lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2001, lstParams));

                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // If the SQL batch fails, the method returns before DeleteFile runs, so no
                // physical files are touched and the queued delete rows are discarded.
                if (oDBManager.ExecuteSQL(lstSQLs) != CEnumerator.ReturnCode.Success)//errmsg is already handled in CDBManager
                {
                    return eRetVal;
                }

                // Success is set before the file deletion, and DeleteFile's result is not checked,
                // so only an exception from it changes what the caller sees.
                eRetVal = CEnumerator.ReturnCode.Success;

                // Delete the physical files (mark upload complete =5), DOCUMENT_PATH, SUBMITTAL_DOCUMENTS table
                if (oDSDeleteFile != null && oDSDeleteFile.Tables.Count > 0 && oDSDeleteFile.Tables[0].Rows.Count > 0)
                {
                    oDocument.DeleteFile(oDSDeleteFile, false);
                }

            }
            catch (Exception oEx)
            {
                lstMsgParams = new List<string>();
                lstMsgParams.Add(oEx.Message);
                // The exception message is wrapped in message 1; if the exception came from
                // DeleteFile, eRetVal is already Success and is still returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lstMsgParams, 1), "", -1,
                    -1, "", 1, null, CEnumerator.MessageType.Warning, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WriteExit);
                oDiagnostics = null;
                lstMsgParams = null;
                oDSDeleteFile = null;
                oDRDelete = null;
                oDocument = null;
                lstSQLs = null;
                lstParams = null;
            }

            return eRetVal;
        }
    }
}
