/*
 * Changes and deletes submittal records. UpdateSubmittal uploads an optional new report file, then
 * opens a transaction and runs one batch of SQL for the header fields, the removed and added
 * recipients and the number generator record. The detach, attach and update file steps, the custom
 * properties and the address book follow inside the same transaction. Finally commits on Success
 * or ProcessWithErrors and rolls back on anything else. A failed file step only downgrades the
 * result to ProcessWithErrors, while a failed custom property save rolls the update back.
 * RemoveSubmittal reads the file ids and reference number, runs three delete statements, then
 * deletes the files and marks the number deleted.
 */
using Wrench_Utilities;
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.ComponentModel.DataAnnotations;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using System.Data.SqlClient;
using static Wrench_Shared.CEnumerator.DBManager;
using PelvaNix;
using Wrench_FileManager;
using System.Net.Mail;
using System.Xml.Serialization;
using System.IO;
using static Wrench_Shared.CEnumerator.DiagnosisTraceAttributes;
using DocumentType = Wrench_Shared.CEnumerator.Document.DocumentType;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// Expects INPUT_MAIN with one row, plus the recipient remove and add tables and the file
        /// detach, add and update tables, all read by name; a missing one throws and ends in the
        /// catch block. Any PROCESS_DETAILS rows produced by the file steps are copied into
        /// oDsInput, which the caller keeps.
        /// </summary>
        public ReturnCode UpdateSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oCTools = null;
            CUtility oCUtility = null;
            CNumberGenerator oCNumberGenerator = new CNumberGenerator(ref moBaton);
            CDocument oCDoc = null;

            // rc starts as FieldCheckError, so every early return and any exception before the
            // result is set leads finally to a rollback. rct records whether this call began a
            // transaction.
            ReturnCode rc = ReturnCode.FieldCheckError;
            ReturnCode rct = ReturnCode.TransactionNotStarted;
            CCustomProperties oCCustomProperties = null;
            DataSet oDsFields = null;
            DataSet oDsInputRemove = null;
            DataSet oDsInputAdd = null;
            DataSet dsInputProperty = null;
            DataSet oDsData = null;
            DataRow[] dRows = null;
            DataRow oDR = null;
            DataRow oDrMain = null;
            List<string> sIncluded = null, sCommands = null;
            DataTable oDtRows = null;
            string sRefNo = string.Empty, sMessage = string.Empty, sTransactionHistory = string.Empty, sOptional = string.Empty;
            bool bResult = true;
            bool bResult1 = true;
            int iTaskID = 0, iFileID = -1, iNewId = 0, iStatus = 0, iTemplateID = -1, iExistingFileID = -1;
            string sNewFileName = string.Empty;
            int iOrderID = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.WrenchTask);

                #region Validation

                //Checking for Empty Tables or Missing Columns
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SUBMITTALS, 2, null, 1));
                    return ReturnCode.FieldCheckError;
                }


                if (ValidateUpdateSubmittal(oDsInput) == ReturnCode.FieldCheckError)
                {
                    return ReturnCode.FieldCheckError;
                }


                #endregion

                oCDoc = new CDocument(ref moBaton);
                #region Upload Report 
                // A report is uploaded only when both REPORT_FILE_URL and REPORT_FILE_NAME are
                // non-empty. ManageFile sets iFileID through ref, and a failed upload returns
                // before any transaction exists.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_NAME"].ToString().Length > 0)
                {
                    sNewFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_NAME"].ToString().Trim();
                    /* Upload the file */

                    if (oCDoc.ManageFile(DocumentType.SUBMITTALS, sNewFileName, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"].ToString(), string.Empty, 0, ref iFileID, "", -1, "", "", 0, 0, 0, null, -1, -1) != ReturnCode.Success)
                    {
                        return ReturnCode.FieldCheckError;
                    }
                }
                #endregion

                oDbManager = new CDBManager(ref moBaton);
                // REMOVE_REPORT parses to 0 when blank or non-numeric, so only an explicit 1 asks
                // for the report to be removed.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMOVE_REPORT"].ToString(), out iStatus);
                #region Remove Existing Report
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iNewId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iTaskID);
                // The current REPORT_FILE_ID is fetched only when a new report was uploaded or
                // removal was asked for. Otherwise iExistingFileID stays -1, and the report column
                // and file are left alone.
                if (iFileID > 0 || iStatus == 1)
                {

                    dsInputProperty = new DataSet();
                    oDbManager = new CDBManager(ref moBaton);
                    /* Fill the sql parameters */
                    CSQLManager.MakeParm(ref dsInputProperty, "SUBMITTAL_ID", DataTypes.INTEGER, iNewId.ToString(), DBOperators.Equal_To);
                    // Only VariableInitializationError counts as failure here; it adds a
                    // submittals message and returns.
                    if (oDbManager.GetFieldValue<int>("SUBMITTAL_MST", "REPORT_FILE_ID", ref iExistingFileID, dsInputProperty) == ReturnCode.VariableInitializationError)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SUBMITTALS, 35, null, 1));
                        return ReturnCode.FieldCheckError;
                    }
                }
                #endregion

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                // Only SQLTransactionError aborts. In that case rct is not TransactionBegun, so
                // finally attempts no rollback.
                rct = oDbManager.DBTransaction(DBTransactionCode.TransactionBegin);
                if (rct == ReturnCode.SQLTransactionError)
                {
                    return ReturnCode.FieldCheckError;
                }

                sRefNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_REF_NO"].ToString();
                // oCTools is created right after the transaction begins, so finally always has it
                // when a transaction is open.
                oCTools = new CTools(ref moBaton);
                dsInputProperty = new DataSet();
                // Columns whose input is DBNull are left out of the SET list, so only the fields
                // the caller fills are updated. LAST_EDITED_BY and LAST_EDITED_ON are always set.
                CSQLManager.MakeParm(ref dsInputProperty, "SUBMITTAL_REF_NO", DataTypes.STRING, sRefNo, DBOperators.Equal_To);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_DESC"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "SUBMITTAL_DESC", DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_DESC"].ToString(), DBOperators.Equal_To);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "SUBMITTAL_TYPE", DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString(), DBOperators.Equal_To);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "ORDER_ID", DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), DBOperators.Equal_To);
                }
                CSQLManager.MakeParm(ref dsInputProperty, "LAST_EDITED_BY", DataTypes.STRING, moBaton.msLoginName, DBOperators.Equal_To);
                CSQLManager.MakeParm(ref dsInputProperty, "LAST_EDITED_ON", DataTypes.DATE, oCTools.GetDate(TimeAccuracy.TIME, true), DBOperators.Equal_To);
                // A new report replaces REPORT_FILE_ID; with no new report but a stored one, an
                // empty value is passed to clear it. For example, REMOVE_REPORT 1 with stored
                // report 57 and no upload clears the column, and file 57 is deleted after the SQL
                // batch.
                if (iFileID > 0)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "REPORT_FILE_ID", DataTypes.INTEGER, iFileID.ToString(), DBOperators.Equal_To);
                }
                else
                    if (iExistingFileID > 0)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "REPORT_FILE_ID", DataTypes.INTEGER, "", DBOperators.Equal_To);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsInputProperty, "EXT_AGENCY_TRN_NO", DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString(), DBOperators.Equal_To);
                }

                sIncluded = new List<string>();
                sIncluded.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsInputProperty));
                sIncluded.Add(iNewId.ToString());

                sCommands = new List<string>();
                // All statements collect in sCommands and run in one ExecuteSQL call below. The
                // header update comes first, then one delete per removed recipient keyed by login
                // name and recipient type, then one insert per added recipient.
                sCommands.Add(CSQLManager.GetSQL(Modules.SUBMITTALS, 1002, sIncluded));
                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows.Count; i++)
                {
                    sIncluded = new List<string>();
                    sIncluded.Add(iNewId.ToString());
                    sIncluded.Add(oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows[i]["LOGIN_NAME"].ToString());
                    sIncluded.Add(oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_REMOVE"].Rows[i]["RECIPIENT_TYPE"].ToString());
                    sCommands.Add(CSQLManager.GetSQL(Modules.SUBMITTALS, 2002, sIncluded));
                }
                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count; i++)
                {
                    dsInputProperty = new DataSet();
                    CSQLManager.MakeParm(ref dsInputProperty, "SUBMITTAL_ID", DataTypes.INTEGER, iNewId.ToString(), DBOperators.Equal_To);
                    CSQLManager.MakeParm(ref dsInputProperty, "LOGIN_NAME", DataTypes.STRING, oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString(), DBOperators.Equal_To);
                    CSQLManager.MakeParm(ref dsInputProperty, "RECIPIENT_TYPE", DataTypes.INTEGER, oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["RECIPIENT_TYPE"].ToString(), DBOperators.Equal_To);
                    sCommands.Add(CSQLManager.GetSQL("SUBMITTAL_RECIPIENTS", dsInputProperty));
                }
                #region NumberGeneration

                /*Validate Gen No ID*/
                dsInputProperty = new DataSet();
                // TEMPLATE_ID is looked up by the reference number and the submittal object type.
                // The return code is not used, and iTemplateID keeps -1 unless the lookup sets it.
                CSQLManager.MakeParm(ref dsInputProperty, "GEN_NO", DataTypes.STRING, sRefNo, DBOperators.Equal_To);
                CSQLManager.MakeParm(ref dsInputProperty, "OBJECT_TYPE", DataTypes.INTEGER, ((int)CDBEnumManager.EnumObjectType.clsSubmittal).ToString(), DBOperators.Equal_To);
                oDbManager.GetFieldValue<int>("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref iTemplateID, dsInputProperty);


                dsInputProperty = new DataSet();
                // The number generator statement sets LAST_GENERATED_NO to the reference number.
                // It is given ORDER_ID and SUBMITTAL_TYPE as raw input text, plus the template id.
                CSQLManager.MakeParm(ref dsInputProperty, "LAST_GENERATED_NO", DataTypes.STRING, sRefNo, DBOperators.Equal_To);
                sIncluded = new List<string>();
                sIncluded.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsInputProperty));
                sIncluded.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                sIncluded.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString());
                sIncluded.Add(iTemplateID.ToString());
                sCommands.Add(CSQLManager.GetSQL(Modules.NGEN, 1011, sIncluded));


                /*4. Records can't be updated then return Error*/
                if (oDbManager.ExecuteSQL(sCommands) == (ReturnCode.SQLTransactionError))
                {
                    // Only SQLTransactionError is treated as failure. Returning FieldCheckError
                    // makes finally roll back the open transaction.
                    bResult = false;
                    return ReturnCode.FieldCheckError;
                }
                #endregion
                if (iFileID > 0)
                {
                    // A replication request is raised only for a newly uploaded report, and only
                    // after the batch has run.
                    oCDoc.CreateAutoReplicationRequest(iFileID);
                }

                // The return code of this call is not used.
                oCNumberGenerator.UpdateNumberGenerationStatus(sRefNo, (int)CDBEnumManager.EnumObjectType.clsSubmittal, iNewId);
                #region Remove Existing File
                // Runs whenever a stored report id was fetched, which covers both replacing and
                // removing the report. Any exception from the delete is discarded, so the update
                // carries on.
                if (iExistingFileID > 0)
                {
                    //Remove prevuious file
                    try
                    {
                        oDsInputRemove = oCDoc.GetSchemaDeleteFile();
                        oDrMain = oDsInputRemove.Tables["INPUT_MAIN"].NewRow();
                        oDrMain["PROCESS_ID"] = 1;
                        oDrMain["FILE_ID"] = iExistingFileID;
                        oDsInputRemove.Tables["INPUT_MAIN"].Rows.Add(oDrMain);
                        oCDoc.DeleteFile(oDsInputRemove, false);
                    }
                    catch
                    { }
                }
                #endregion
                sTransactionHistory = " Submittal " + "'" + sRefNo + "'" + " is updated. ";
                #region Attaching Files to Submittals
                // Each file step builds a fresh schema dataset with one INPUT_MAIN row carrying
                // the task id from the input's PROCESS_ID and the submittal id. It copies the
                // caller's rows into that dataset and then calls the step.
                if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Rows.Count > 0)
                {
                    oDsInputAdd = new DataSet();
                    oDsInputAdd = GetSchemaDetachSubmittalFiles();

                    oDrMain = oDsInputAdd.Tables["INPUT_MAIN"].NewRow();
                    oDrMain["PROCESS_ID"] = iTaskID;
                    oDrMain["SUBMITTAL_ID"] = iNewId;
                    oDsInputAdd.Tables["INPUT_MAIN"].Rows.Add(oDrMain);
                    // AcceptChanges marks the new main row as unchanged before the file rows are
                    // merged in.
                    oDsInputAdd.AcceptChanges();

                    try
                    {
                        // A merge error is swallowed, and the step then runs with whatever rows
                        // were merged.
                        oDsInputAdd.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Merge(oDsInput.Tables["INPUT_SUBMITTAL_FILES_DETACH"]);
                    }
                    catch
                    {
                    }
                    // A failing step sets bResult1, so the result becomes ProcessWithErrors and
                    // the transaction still commits. The step's PROCESS_DETAILS rows go into the
                    // caller's dataset, either merged into an existing table or added as a copy,
                    // because a DataTable can belong to only one DataSet.
                    if (DetachSubmittalFiles(oDsInputAdd) == ReturnCode.FieldCheckError)
                    {
                        bResult1 = false;
                        if (oDsInputAdd.Tables.Contains("PROCESS_DETAILS") && oDsInputAdd.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsInputAdd.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                oDtRows = new DataTable();
                                oDtRows = oDsInputAdd.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(oDtRows);
                            }
                        }
                    }
                }
                // The attach schema may lack ORDER_ID, so the column is added before the row is
                // filled with the parsed order id.
                if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Count > 0)
                {
                    oDsInputAdd = new DataSet();
                    oDsInputAdd = GetSchemaAttachSubmittalFiles();
                    if (!oDsInputAdd.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                    {
                        oDsInputAdd.Tables["INPUT_MAIN"].Columns.Add("ORDER_ID", typeof(int));
                    }

                    oDrMain = oDsInputAdd.Tables["INPUT_MAIN"].NewRow();
                    oDrMain["PROCESS_ID"] = iTaskID;
                    oDrMain["SUBMITTAL_ID"] = iNewId;
                    oDrMain["ORDER_ID"] = iOrderID;
                    oDsInputAdd.Tables["INPUT_MAIN"].Rows.Add(oDrMain);
                    oDsInputAdd.AcceptChanges();

                    try
                    {
                        oDsInputAdd.Tables["INPUT_SUBMITTAL_FILES_ADD"].Merge(oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"]);
                    }
                    catch
                    {
                    }
                    // Same failure handling as the detach step: ProcessWithErrors, with the
                    // transaction kept.
                    if (AttachSubmittalFiles(oDsInputAdd) == ReturnCode.FieldCheckError)
                    {
                        bResult1 = false;
                        if (oDsInputAdd.Tables.Contains("PROCESS_DETAILS") && oDsInputAdd.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsInputAdd.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                oDtRows = new DataTable();
                                oDtRows = oDsInputAdd.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(oDtRows);
                            }
                        }
                    }
                    try
                    {
                        // The step's version of these rows is merged back into the caller's
                        // INPUT_SUBMITTAL_FILES_ADD table, and any merge error is swallowed.
                        oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Merge(oDsInputAdd.Tables["INPUT_SUBMITTAL_FILES_ADD"]);
                    }
                    catch
                    {
                    }
                }
                #endregion
                #region Attaching Files to Submittals-Update
                if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Rows.Count > 0)
                {
                    oDsInputAdd = new DataSet();
                    oDsInputAdd = GetSchemaUpdateSubmittalFiles();

                    oDrMain = oDsInputAdd.Tables["INPUT_MAIN"].NewRow();
                    oDrMain["PROCESS_ID"] = iTaskID;
                    oDrMain["SUBMITTAL_ID"] = iNewId;
                    oDsInputAdd.Tables["INPUT_MAIN"].Rows.Add(oDrMain);
                    oDsInputAdd.AcceptChanges();

                    try
                    {
                        oDsInputAdd.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Merge(oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"]);
                    }
                    catch
                    {
                    }
                    // Same failure handling as the other file steps.
                    if (UpdateSubmittalFiles(oDsInputAdd) == ReturnCode.FieldCheckError)
                    {
                        bResult1 = false;
                        if (oDsInputAdd.Tables.Contains("PROCESS_DETAILS") && oDsInputAdd.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsInputAdd.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                oDtRows = new DataTable();
                                oDtRows = oDsInputAdd.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(oDtRows);
                            }
                        }
                    }
                    try
                    {
                        // As with attach, the step's rows are merged back into the caller's table.
                        oDsInput.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Merge(oDsInputAdd.Tables["INPUT_SUBMITTAL_FILES_UPDATE"]);
                    }
                    catch
                    {
                    }
                }
                #endregion Attaching Files to Submittals-Update
                #region Modify Custom Property Values
                if (oDsInput.Tables.Contains("SUBMITTAL_CUSTOM_PROPERTY") && oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    oCCustomProperties = new CCustomProperties(ref moBaton);
                    dsInputProperty = oCCustomProperties.GetSchemaSaveCustomProperties();
                    dRows = null;
                    // Only rows for this submittal pass the filter; for submittal 42 it reads
                    // OBJECT_TYPE = n AND OBJECT_ID = 42, where n is the submittal object type.
                    // Rows for other objects are ignored.
                    dRows = oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)ObjectType.SUBMITTAL + " AND OBJECT_ID = " + iNewId);
                    if (dRows != null && dRows.Length > 0)
                    {
                        oDsData = new DataSet();
                        // Merging the selected rows into an empty DataSet creates one table that
                        // holds them, read below as Tables[0].
                        oDsData.Merge(dRows);
                        oDR = null;
                        // Adds one INPUT_MAIN row for the submittal at revision 0, then one
                        // INPUT_PROPERTIES row per selected property with its field, value and LOV
                        // id.
                        oDR = dsInputProperty.Tables["INPUT_MAIN"].NewRow();
                        oDR["PROCESS_ID"] = 1;
                        oDR["OBJECT_ID"] = iNewId;
                        oDR["OBJECT_TYPE"] = (int)ObjectType.SUBMITTAL;
                        oDR["OBJECT_REV_NO"] = 0;
                        dsInputProperty.Tables["INPUT_MAIN"].Rows.Add(oDR);
                        for (int j = 0; j < oDsData.Tables[0].Rows.Count; j++)
                        {
                            oDR = null;
                            oDR = dsInputProperty.Tables["INPUT_PROPERTIES"].NewRow();
                            oDR["PROCESS_ID"] = 1;
                            oDR["CHAR_FIELD"] = oDsData.Tables[0].Rows[j]["CHAR_FIELD"];
                            oDR["CHAR_VALUE"] = oDsData.Tables[0].Rows[j]["CHAR_VALUE"];
                            oDR["LOV_ID"] = oDsData.Tables[0].Rows[j]["LOV_ID"];
                            dsInputProperty.Tables["INPUT_PROPERTIES"].Rows.Add(oDR);
                        }
                        dsInputProperty.AcceptChanges();

                        // Unlike a failed file step, a failed save returns FieldCheckError, so the
                        // whole update is rolled back.
                        if (oCCustomProperties.SaveCustomProperties(ref dsInputProperty) != ReturnCode.Success)
                        {

                            rc = ReturnCode.FieldCheckError;
                            return rc;
                        }

                    }
                }
                #endregion

                #region Update Address Book
                // Runs only when recipients were added. The distinct query takes the submittal id
                // and the current login and lists the e-mail addresses to store.
                if (oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"] != null && oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count > 0)
                {
                    sCommands = new List<string>();
                    sIncluded = new List<string>();
                    sIncluded.Add(iNewId.ToString());
                    sIncluded.Add(moBaton.msLoginName.ToString());

                    sCommands.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(Modules.SUBMITTALS, 18, sIncluded)));
                    oDsData = oDbManager.GetData(sCommands);

                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        oDsFields = new DataSet();
                        oCUtility = new CUtility(ref moBaton);
                        oDsFields = oCUtility.GetSchemaManageAddressBook();
                        // The address book entry is owned by the current user as a user object,
                        // with the submittal type as its sub type.
                        oDR = oDsFields.Tables["INPUT_MAIN"].NewRow();
                        oDR["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        oDR["OBJECT_TYPE"] = ((int)ObjectType.USER).ToString();
                        oDR["OBJECT_ID"] = moBaton.msLoginName;
                        oDR["OBJECT_SUB_TYPE"] = ((int)ObjectType.SUBMITTAL).ToString();
                        oDsFields.Tables["INPUT_MAIN"].Rows.Add(oDR);
                        for (int j = 0; j < oDsData.Tables[0].Rows.Count; j++)
                        {
                            sOptional = string.Empty;
                            sMessage = string.Empty;
                            // GetEmailName yields the values stored as EMAIL_NAME and COMPANY.
                            // Addresses it does not accept are skipped, and a DBNull address is
                            // not copied.
                            if (oCUtility.GetEmailName(oDsData.Tables[0].Rows[j]["EMAIL_ADDRESS"].ToString(), ref sOptional, ref sMessage) == ReturnCode.Success)
                            {
                                oDR = oDsFields.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                oDR["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                if (oDsData.Tables[0].Rows[j]["EMAIL_ADDRESS"] != DBNull.Value)
                                {
                                    oDR["EMAIL_ADDRESS"] = oDsData.Tables[0].Rows[j]["EMAIL_ADDRESS"].ToString();
                                }
                                if (sOptional.Length > 0)
                                {
                                    oDR["EMAIL_NAME"] = sOptional;
                                }
                                if (sMessage.Length > 0)
                                {
                                    oDR["COMPANY"] = sMessage;
                                }
                                oDsFields.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(oDR);
                            }
                        }
                        // ManageAddressBook is called only when at least one address was accepted,
                        // and its result is not used.
                        if (oDsFields.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                        {
                            oCUtility.ManageAddressBook(ref oDsFields);
                        }

                    }
                }
                #endregion Update Address Book

                // bResult turns false only just before a return, so on this path the outcome rests
                // on bResult1.
                if (bResult && bResult1 != false)
                {
                    rc = ReturnCode.Success;
                }
                else
                {
                    rc = ReturnCode.ProcessWithErrors;
                }
                if (sTransactionHistory.Length > 0)
                {
                    // A failed history log only downgrades the result to ProcessWithErrors, and
                    // the data changes still commit.
                    if (LogOperation(LogOperations.SMT_UPDATED, iNewId, sTransactionHistory) == ReturnCode.VariableInitializationError)
                    {
                        rc = ReturnCode.ProcessWithErrors;
                    }
                }

            }
            catch (Exception e)
            {
                // rc keeps its value, which is FieldCheckError unless the exception came after the
                // result was set, and finally acts on it.
                List<string> sInputs = new List<string>();
                sInputs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WDT, 1, sInputs, 1));
            }
            finally
            {
                // The flag is reset before the commit, so no second commit or rollback is tried.
                // On this path a failed commit makes the returned code FieldCheckError.
                if (rc == ReturnCode.Success || rc == ReturnCode.ProcessWithErrors)
                {
                    if (rct == ReturnCode.TransactionBegun)
                    {
                        rct = ReturnCode.TransactionNotStarted;
                        if (oDbManager.DBTransaction(DBTransactionCode.TransactionCommit) != ReturnCode.Success)
                        {
                            oCTools.TransactionErrorLogger("Method Name : " + "CreateTransmittal" + "\t" + " Transaction Commit Failed");
                            rc = ReturnCode.FieldCheckError;
                        }
                    }
                }
                else
                {
                    // Any other result rolls back a transaction begun here, and a failed rollback
                    // is logged.
                    if (rct == ReturnCode.TransactionBegun)
                    {
                        rct = ReturnCode.TransactionNotStarted;
                        if (oDbManager.DBTransaction(DBTransactionCode.TransactionRollBack) != ReturnCode.Success)
                        {
                            oCTools.TransactionErrorLogger("Method Name : " + "CreateTransmittal" + "\t" + " Transaction Rollback Failed");
                            rc = ReturnCode.FieldCheckError;
                        }
                    }
                }
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.WrenchTaskCompleted);
                oDiagnostics = null;
                oDbManager = null;
                oCTools = null;
                oCNumberGenerator = null;
                oDsFields = null;
                oDsInputAdd = null;
                sIncluded = null; sCommands = null; sOptional = null;
                oDtRows = null;
                oCCustomProperties = null;
                dsInputProperty = null;
                oDsData = null;
                dRows = null;
                oDR = null;
                oDsInputRemove = null;
                oCDoc = null;
                oDrMain = null;
                oCUtility = null;
            }
            return rc;
        }
        /// <summary>
        /// Deletes the submittal given by SUBMITTAL_ID in INPUT_MAIN. Returns Success once the
        /// delete statements run, whatever the file deletion and number marking report.
        /// </summary>
        public ReturnCode RemoveSubmittal(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CDocument oCDoc = null;
            ReturnCode rc = ReturnCode.FieldCheckError;
            // Starts as an empty DataSet, so when the submittal has no files the delete-file step
            // below is skipped.
            DataSet oDsData = new DataSet();
            DataSet oDsRecords;
            DataRow oDrMain = null;
            List<string> sCommands = null;
            int iSubmittalId = 0, iSubmittalFileId = -1;
            string rfNo = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.WrenchTask);

                #region Validation

                //Checking for Empty Tables or Missing Columns
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SUBMITTALS, 2, null, 1));
                    return ReturnCode.FieldCheckError;
                }
                if (ValidateRemoveSubmittal(oDsInput) == ReturnCode.FieldCheckError)
                {
                    return ReturnCode.FieldCheckError;
                }

                #endregion
                // A non-numeric SUBMITTAL_ID parses to 0, and the queries then run with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);
                oCDoc = new CDocument(ref moBaton);
                oDbManager = new CDBManager(ref moBaton);
                List<string> lsCom = new List<string>();
                lsCom.Add(iSubmittalId.ToString());
                sCommands = new List<string>();
                // Two queries run in one call: table 0 lists the submittal's file ids, and table 1
                // holds its reference number.
                sCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.SUBMITTALS, 12, lsCom), "SUBMITTAL_FILE_ID"));
                sCommands.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.SUBMITTALS, 6, lsCom), "SUBMITTAL_REF_NO"));

                oDsRecords = new DataSet();
                oDsRecords = oDbManager.GetData(sCommands);
                if (oDsRecords != null && oDsRecords.Tables.Count > 0 && oDsRecords.Tables[0].Rows.Count > 0)
                {
                    oDsData = oCDoc.GetSchemaDeleteFile();
                    // Adds one delete-schema row per file, with PROCESS_ID 1, 2, 3 and so on; a
                    // non-numeric id becomes 0.
                    for (int i = 0; i < oDsRecords.Tables[0].Rows.Count; i++)
                    {
                        iSubmittalFileId = -1;
                        Int32.TryParse(oDsRecords.Tables[0].Rows[i]["SUBMITTAL_FILE_ID"].ToString(), out iSubmittalFileId);
                        oDrMain = oDsData.Tables["INPUT_MAIN"].NewRow();
                        oDrMain["PROCESS_ID"] = i + 1;
                        oDrMain["FILE_ID"] = iSubmittalFileId;
                        oDsData.Tables["INPUT_MAIN"].Rows.Add(oDrMain);
                    }
                }
                if (oDsRecords != null && oDsRecords.Tables.Count > 0 && oDsRecords.Tables[1].Rows.Count > 0)
                {
                    // rfNo stays empty when no reference number row comes back.
                    rfNo = oDsRecords.Tables[1].Rows[0]["SUBMITTAL_REF_NO"].ToString();
                }

                sCommands = new List<string>();
                lsCom = new List<string>();
                lsCom.Add(iSubmittalId.ToString());
                // The three delete statements run as one ExecuteSQL call, and no transaction is
                // begun in this method. Any code other than Success fails the call before any file
                // is touched.
                sCommands.Add(CSQLManager.GetSQL(Modules.SUBMITTALS, 2003, lsCom));
                sCommands.Add(CSQLManager.GetSQL(Modules.SUBMITTALS, 2004, lsCom));
                sCommands.Add(CSQLManager.GetSQL(Modules.SUBMITTALS, 2005, lsCom));

                if (oDbManager.ExecuteSQL(sCommands) != ReturnCode.Success)
                {
                    return ReturnCode.FieldCheckError;
                }
                rc = ReturnCode.Success;
                // Files are deleted only after the statements succeed, and the result of
                // DeleteFile is not used.
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    oCDoc.DeleteFile(oDsData, false);
                }
                CNumberGenerator oCNumberGenerator = new CNumberGenerator(ref moBaton);
                // Passes the reference number, which may be empty, and the submittal object type;
                // the result is not used.
                oCNumberGenerator.MarkDeletedNumbers(rfNo, (int)CDBEnumManager.EnumObjectType.clsSubmittal);
            }
            catch (Exception e)
            {
                List<string> sInputs = new List<string>();
                sInputs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SUBMITTALS, 1, sInputs, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.WrenchTaskCompleted);
                oDiagnostics = null;
                oDbManager = null;
                sCommands = null;
                oDsData = null;
                oCDoc = null;
                oDrMain = null;

            }
            return rc;
        }
    }
}
