/*
 * Validates, adds and removes checklist trigger attachments, and processes checklist thread rows
 * one object at a time. Every method shares moBaton, which carries the message list and the
 * current user id. Each method logs diagnosis Entry and Exit around its work, and all but the
 * schema builder report problems as messages on moBaton with a ReturnCode instead of throwing.
 * Adding an attachment validates first, then stores files through CDocument, then runs all insert
 * statements in one ExecuteSQL call. Removal looks up the attachments' file ids, runs the remove
 * statements as one batch, then deletes those files through CDocument.
 * GetSchemaChecklistThreadData builds the CHECKLIST_THREAD_DATA table that the DataSet overload of
 * ProcessCheckList reads row by row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix

{
    public partial class CChecklist
    {
        #region Process
        /// <summary>
        /// This method will validate and handle the request 
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public List<CMessageDetail> ProcessCheckList(DataSet oDsInput)
        {
            CUtility oCUtility = new CUtility(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            string sSPName = string.Empty;
            // iDataObjectId starts at 101, but each row's TryParse overwrites it, so that starting
            // value never reaches the output.
            int iRowEffected = 0, iProcessId = 0, iDataObjectId = 101, iDataObjectType = -1;
            var oChecklistMessages = new List<CMessageDetail>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null DataSet, a DataSet with no tables, a missing CHECKLIST_THREAD_DATA table
                // and an empty one are all handled alike: message 2 is added and an exception is
                // thrown, which the catch below turns into a further message, so an empty list is
                // returned.
                if ((oDsInput is null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("CHECKLIST_THREAD_DATA") || oDsInput.Tables["CHECKLIST_THREAD_DATA"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 2));
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 2));
                }

                var oCTools = new CTools(ref moBaton);

                // The row count is read once and bounds the loop, so there is one ProcessCheckList
                // call per input row.
                iRowEffected = oDsInput.Tables["CHECKLIST_THREAD_DATA"].Rows.Count;
                for (int iCnt = 0; iCnt < iRowEffected; iCnt++)
                {
                    // ProcessId on the shared message collection is set before the call, so it
                    // holds the current row's index while that row is processed.
                    moBaton.Messages.ProcessId = iProcessId;

                    // TryParse writes 0 when the text does not parse, so OBJECT_ID "abc" or a
                    // DBNull cell (whose ToString gives an empty string) is processed as object 0,
                    // and the same holds for OBJECT_TYPE.
                    int.TryParse(oDsInput.Tables["CHECKLIST_THREAD_DATA"].Rows[iCnt]["OBJECT_ID"].ToString(), out iDataObjectId);
                    int.TryParse(oDsInput.Tables["CHECKLIST_THREAD_DATA"].Rows[iCnt]["OBJECT_TYPE"].ToString(), out iDataObjectType);


                    // This calls the two-integer overload of ProcessCheckList, not this DataSet
                    // method.
                    eReturnCode = ProcessCheckList(iDataObjectId, iDataObjectType);

                    // One detail is recorded per row. ProcessId is the loop counter (0, 1, 2 in
                    // row order), not the PROCESS_ID column, and ProcessDesc is the return code's
                    // enum name, for example "Failed".
                    oChecklistMessages.Add(new CMessageDetail()
                    {
                        ProcessId = iProcessId,
                        ObjectId = iDataObjectId,
                        ObjectType = (CEnumerator.Objects)iDataObjectType,
                        ObjectDesc = "ProcessCheckList",
                        ProcessDesc = (eReturnCode).ToString()
                    });
                    // ProcessStatus is overwritten for every row, so after the loop it holds the
                    // last row's return code.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(eReturnCode);
                    iProcessId++;
                }
            }
            catch (Exception Ex)
            {
                // An exception from any row ends the loop, but the details already added for
                // earlier rows are still returned.
                moBaton.Messages.Add(Ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }
            return oChecklistMessages;
        }
        #endregion Process

        #region Schema
        /// <summary>
        /// Provides Input schema for Checklist module
        /// </summary>
        /// 
        public CEnumerator.ReturnCode GetSchemaChecklistThreadData(ref DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();
            DataTable oDt = null;
            DataRow oDr = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                var oCTools = new CTools(ref moBaton);
                // All three columns are integers; ProcessCheckList reads only OBJECT_ID and
                // OBJECT_TYPE from this table.
                oDt = new DataTable();
                oDt.TableName = "CHECKLIST_THREAD_DATA";
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.typeInt, false);
                oCTools.AddInputDataColumn(ref oDt, "OBJECT_ID", CEnumerator.DBManager.DataTypes.typeInt, true);
                oCTools.AddInputDataColumn(ref oDt, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.typeInt, true);

                // There is no catch here, so an exception from Tables.Add, such as
                // DuplicateNameException when the caller's DataSet already has
                // CHECKLIST_THREAD_DATA, reaches the caller after the finally block logs the Exit
                // diagnosis.
                oDsInput.Tables.Add(oDt);
                eReturnCode = CEnumerator.ReturnCode.SuccessAndChangesMade;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null; oDt = null;
            }
            return eReturnCode;
        }

        #endregion Schema

        #region To Validate Checkpoint Attachment
        /// <summary>
        /// Checks every add-checkpoint-attachment entry before anything is written, adding a
        /// message for each problem. It returns SuccessAndChangesMade only when all entries pass,
        /// and Failed otherwise. Entries with other OPERATION_ID values are ignored, so input with
        /// no add entries passes.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCheckPointAttachment(ChecklistTransaction oAddCheckPointAttathment)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CUtility oCUtil = null;
            CTools oCTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            List<string> arrMessages = null;
            bool bReturn = true;
            DataSet oDSOutput = null;
            List<ChecklistTriggerAttachment> checkpointAttachment = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCDBManager = new CDBManager(ref moBaton);
                oCUtil = new CUtility(ref moBaton);


                if (oAddCheckPointAttathment is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 2));
                    return eReturnCode;
                }


                // A null checklistTriggerAttachments list makes Where throw, and the catch reports
                // that as message 1 with Failed.
                checkpointAttachment = oAddCheckPointAttathment.checklistTriggerAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.Checklist.Operations.addCheckpointAttachment).ToList();

                if (checkpointAttachment != null && checkpointAttachment.Count > 0)
                {
                    for (int i = 0; i < checkpointAttachment.Count; i++)
                    {
                        // FILE_ID is nullable: a null or non-positive id goes to the name and URL
                        // check, while a positive id must match a row in FILE_INDEX.
                        if (checkpointAttachment[i].FILE_ID > 0)
                        {
                            oDSOutput = new DataSet();
                            CSQLManager.MakeParm(ref oDSOutput, "FILE_ID", CEnumerator.DBManager.DataTypes.typeInt, checkpointAttachment[i].FILE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                            if (oCDBManager.GetRowCount(CEnumerator.Document.TableNames.FILE_INDEX.ToString(), "FILE_ID", oDSOutput) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 312));
                                bReturn = false;
                                // continue keeps the loop going, so every bad entry gets its own
                                // message, while bReturn stays false and the result stays Failed.
                                continue;
                            }
                        }
                        else if (checkpointAttachment[i].FILE_NAME.Length <= 0 || checkpointAttachment[i].FILE_URL.Length <= 0)
                        {
                            // Without a positive FILE_ID the entry must carry both a file name and
                            // a URL; a null FILE_NAME or FILE_URL throws on Length and is reported
                            // through the catch as message 1.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 428));
                            bReturn = false;
                            continue;
                        }
                    }
                }

                if (bReturn)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndChangesMade;
                }
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the argument list of message 1, and eReturnCode
                // keeps Failed.
                arrMessages = new List<string>(); arrMessages.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 1, arrMessages));
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                arrMessages = null;
                oCTools = null;

            }
            return eReturnCode;
        }
        #endregion To Validate Checkpoint Attachment

        #region AddChecklistTriggerAttachment
        /// <summary>
        /// Adds attachment rows for each add-checkpoint-attachment entry. Each entry either stores
        /// the file named by its URL or reuses an existing FILE_ID, then gets one row in
        /// CHECKLIST_TRIGGER_ATTACHMENTS.
        /// </summary>
        public CEnumerator.ReturnCode AddChecklistTriggerAttachment(ChecklistTransaction oAddAChecklistTriggerAttachment)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> arrMessages = null;
            List<string> lsSQLObjects = null;
            CTools oCTools = null;
            DataSet oInputDataSet = null;
            string sSQL = string.Empty;
            List<ChecklistTriggerAttachment> oChecklistAttachments = null;
            CDocument oCDocument = null;
            int iFileId = -1;
            int iNewAttachmentID = -1;
            // If any module throws back any failure than changing this bool variable value.
            bool bReturn = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                //If the input object is null
                if (oAddAChecklistTriggerAttachment == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 2));
                    return eReturnCode;
                }
                // Validation repeats the same filter, so any invalid entry stops the whole request
                // before a file is stored or a row written; the validator has already added the
                // messages.
                if (ValidateCheckPointAttachment(oAddAChecklistTriggerAttachment) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                lsSQLObjects = new List<string>();
                oCDocument = new CDocument(ref moBaton);
                oInputDataSet = new DataSet();
                iFileId = -1;


                oChecklistAttachments = oAddAChecklistTriggerAttachment.checklistTriggerAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.Checklist.Operations.addCheckpointAttachment).ToList();

                if (oChecklistAttachments != null && oChecklistAttachments.Count > 0)
                {
                    for (int iAttNo = 0; iAttNo < oChecklistAttachments.Count; iAttNo++)
                    {
                        // A non-empty FILE_URL takes precedence: even when a positive FILE_ID is
                        // also supplied, the file is stored through ManageFile as a
                        // ChecklistAttachmentDoc and its id comes back in iFileId through ref.
                        if (oChecklistAttachments[iAttNo].FILE_URL != null && oChecklistAttachments[iAttNo].FILE_URL.Length > 0)
                        {


                            if (oCDocument.ManageFile(CEnumerator.Document.DocumentType.ChecklistAttachmentDoc, oChecklistAttachments[iAttNo].FILE_NAME, oChecklistAttachments[iAttNo].FILE_URL, "", 0, ref iFileId, "", -1, "", "", decimal.Zero, decimal.Zero, 0, null, -1, -1) == CEnumerator.ReturnCode.Failed)
                            {
                                // A failed file store skips only this entry. The other entries are
                                // still inserted, and bReturn records the failure for the final
                                // return code.
                                bReturn = false;
                                continue;
                            }
                            //Else build the query to add the same in database.
                        }
                        else
                        {
                            // The validator passes an entry without a URL only when its FILE_ID is
                            // positive and found in FILE_INDEX, so this cast has a value.
                            iFileId = (int)oChecklistAttachments[iAttNo].FILE_ID;
                        }

                        // Every entry takes a fresh TRIGGER_ATTACHMENTS_ID, including entries
                        // whose file came from a previous iteration's input.
                        iNewAttachmentID = GetNextId(CEnumerator.Checklist.Identifiers.TRIGGER_ATTACHMENTS_ID);
                        oInputDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oInputDataSet, "TRIGGER_ATTACHMENTS_ID", CEnumerator.DBManager.DataTypes.typeInt, iNewAttachmentID.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        CSQLManager.MakeParm(ref oInputDataSet, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.typeInt, oChecklistAttachments[iAttNo].CHECKLIST_TRIGGER_ID.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        CSQLManager.MakeParm(ref oInputDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.typeInt, oChecklistAttachments[iAttNo].CHECKLIST_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        CSQLManager.MakeParm(ref oInputDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.typeInt, iFileId.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        // The attaching user comes from the baton, and the timestamp is the
                        // current time formatted as a SQL date.
                        CSQLManager.MakeParm(ref oInputDataSet, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.typeInt, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.opEqual);
                        CSQLManager.MakeParm(ref oInputDataSet, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.typeDateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Accurate, false, CEnumerator.Utilities.CustomDateFormat.dtSQLDate), CEnumerator.DBManager.DBOperators.opEqual);

                        // Statements are only collected here; none runs until the loop has
                        // finished.
                        lsSQLObjects.Add(CSQLManager.GetSQL(CEnumerator.Checklist.TableNames.CHECKLIST_TRIGGER_ATTACHMENTS.ToString(), oInputDataSet));
                    }
                }

                // All collected statements go to the database in one ExecuteSQL call. When it
                // fails, Failed is returned, and nothing here removes files already stored by
                // ManageFile. With no statements, the call is skipped.
                if (lsSQLObjects.Count > 0 && (int)oCDBManager.ExecuteSQL(lsSQLObjects) == (int)CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                // For example, three entries with one failed ManageFile call insert two rows and
                // return SubmitSuccessAndChangesMade. If every entry succeeds, or none matched the
                // add operation, the method returns SuccessAndChangesMade.
                if (bReturn)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndChangesMade;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.SubmitSuccessAndChangesMade;
                }

            }

            catch (Exception Ex)
            {
                arrMessages = new List<string>(); arrMessages.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 1, arrMessages));
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                lsSQLObjects = null;
                oCTools = null;
                arrMessages = null;
            }
            return eReturnCode;
        }

        #endregion AddChecklistTriggerAttachment

        #region Remove ChecklistTriggerAttachment

        /// <summary>
        /// Removes the trigger attachments marked with the remove operation and then deletes the
        /// files they pointed to.
        /// </summary>
        public CEnumerator.ReturnCode RemoveChecklistTriggerAttachment(ChecklistTransaction oRemoveChecklistTriggerAttachment)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> arrMessages = null;
            List<string> lsSQLObjects = null;
            string sSQL = string.Empty;
            List<ChecklistTriggerAttachment> oChecklistAttachments = null;
            string oAttachments = String.Empty;
            DataSet oGetTriggerAttDS = null;
            DataSet oFileAttDS = null;
            CDocument oCDocument = null;
            DataRow oDr = null;
            string sSPName = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                var ocUtil = new CUtility(ref moBaton);
                oCDBManager = new CDBManager(ref moBaton);
                var ocTool = new CTools(ref moBaton);
                oCDocument = new CDocument(ref moBaton);

                if (oRemoveChecklistTriggerAttachment is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 2));
                    return eReturnCode;
                }
                lsSQLObjects = new List<string>();
                var oCDoc = new CDocument(ref moBaton);
                oChecklistAttachments = oRemoveChecklistTriggerAttachment.checklistTriggerAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.Checklist.Operations.removeCheckpointAttachment).ToList();


                if (oChecklistAttachments != null && oChecklistAttachments.Count > 0)
                {
                    // The ids are joined into one comma-separated parameter, for example 5 and 9
                    // become "5,9". This lookup runs before removal so the attachments' FILE_ID
                    // values can still be read.
                    oAttachments = string.Join(",", oChecklistAttachments.Select(x => x.TRIGGER_ATTACHMENTS_ID).ToList());

                    var arrlstSqlparam = new List<string>();
                    arrlstSqlparam.Add(oAttachments.ToString());

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Checklist, (int)CEnumerator.Checklist.SPNames.GET_TRIGGER_ATTACHMNT, arrlstSqlparam);


                    oGetTriggerAttDS = new DataSet();
                    // The empty DataSet created above is replaced by the one GetData returns.
                    oGetTriggerAttDS = oCDBManager.GetData(sSQL, false);

                    for (int iAttNo = 0; iAttNo < oChecklistAttachments.Count; iAttNo++)
                    {
                        arrlstSqlparam = new List<string>();
                        // A null TRIGGER_ATTACHMENTS_ID makes Value throw. Because execution comes
                        // after this loop, no remove statement has run when the catch reports
                        // message 1.
                        arrlstSqlparam.Add(oChecklistAttachments[iAttNo].TRIGGER_ATTACHMENTS_ID.Value.ToString());

                        lsSQLObjects.Add(CSQLManager.GetSQL(CEnumerator.Modules.Checklist, (int)CEnumerator.Checklist.SPNames.REMOVE_CHECKLIST_TRIGGER_ATTACHMENTS, arrlstSqlparam));
                    }
                }
                if (lsSQLObjects.Count > 0)
                {
                    // All remove statements run in one ExecuteSQL call, and a failure returns
                    // Failed before any file is touched.
                    if ((int)oCDBManager.ExecuteSQL(lsSQLObjects) == (int)CEnumerator.ReturnCode.Failed)
                    {
                        return eReturnCode;
                    }
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndChangesMade;
                    // GetSchemaDeleteFile supplies the input DataSet whose INPUT_MAIN table
                    // DeleteFile reads.
                    oFileAttDS = oCDocument.GetSchemaDeleteFile();

                    // When the lookup found no rows, the attachment rows are still removed but no
                    // file deletion is attempted.
                    if (oGetTriggerAttDS != null && oGetTriggerAttDS.Tables.Count > 0 && oGetTriggerAttDS.Tables[0].Rows.Count > 0)
                    {
                        for (int iSchemaCnt = 0; iSchemaCnt < oGetTriggerAttDS.Tables[0].Rows.Count; iSchemaCnt++)
                        {
                            oDr = null;

                            oDr = oFileAttDS.Tables["INPUT_MAIN"].NewRow();
                            // PROCESS_ID numbers the rows from 1, so two looked-up attachments
                            // become process ids 1 and 2, each carrying its FILE_ID.
                            oDr["PROCESS_ID"] = iSchemaCnt + 1;
                            oDr["FILE_ID"] = oGetTriggerAttDS.Tables[0].Rows[iSchemaCnt]["FILE_ID"];
                            oFileAttDS.Tables["INPUT_MAIN"].Rows.Add(oDr);
                            oFileAttDS.AcceptChanges();

                        }

                        if (oCDocument.DeleteFile(oFileAttDS) != CEnumerator.ReturnCode.SuccessAndChangesMade)
                        {
                            return eReturnCode;
                        }
                    }
                }

            }

            catch (Exception Ex)
            {
                // Exceptions, including those from the lookup or from DeleteFile, are reported as
                // message 1 with the exception text as its argument.
                arrMessages = new List<string>(); arrMessages.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Checklist, 1, arrMessages));
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCDBManager = null;
                lsSQLObjects = null;
                arrMessages = null;
            }
            return eReturnCode;
        }
        #endregion Remove ChecklistTriggerAttachment
    }
}
