/*
 * Defines the shape of the input DataSet that an update-transmittal call accepts, and checks a
 * filled DataSet against that shape. GetSchemaUpdateTransmittal builds empty tables for the
 * transmittal header and for the recipients, documents, attachments, distribution options,
 * distribution-option files and custom properties to add, remove or update. The three document
 * tables are cloned from the attach, detach and update document schemas.
 * ValidateDataUpdateTransmittal runs CTools.ValidateInputDataTable over each table by name and
 * returns Success only when every check passes. Both methods pass the instance's moBaton by
 * reference to CDiagnostics and CTools, and validation appends its messages to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_FileManager;



namespace PelvaNix
{
	public partial class CTransmittal
	{
        #region Update transmittal

        /// <summary>
        /// Function will get the schema of Update Transmittal
        /// </summary>
        public DataSet GetSchemaUpdateTransmittal()
        {
            // Entry and exit are traced through this object. The exit call sits in the finally
            // block, so it runs even when building a table throws; this method has no catch, so
            // any exception reaches the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsDocAttachments = null;
            DataSet oDsRefDocAttachments = null;
            DataSet oDsUpdateDocAttachments = null;
            DataSet oDs = null;
            DataTable oDt = null;



            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // One CTools instance adds the columns for every table built here.
                oTools = new CTools(ref moBaton);
                oDt = new DataTable();
                oDs = new DataSet();

                // Keep this column list in step with the fields string for INPUT_MAIN in
                // ValidateDataUpdateTransmittal; both name the same twelve columns in the same
                // order.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "TRANS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "PROJECT_ID", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_DESC", CEnumerator.DBManager.DataTypes.NVarchar, true);
                // CREATED_ON is declared as NVarchar, not a date type, so callers put the date in
                // as text.
                oTools.AddInputDataColumn(ref oDt, "CREATED_ON", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "LCS_CODE", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "TRANS_REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oDs.Tables.Add(oDt);
                // Setting PrimaryKey makes PROCESS_ID unique and non-null in this table, so a
                // DataSet holds at most one header row per process id. The tables built below with
                // AddInputDataColumn get no key and may carry many rows for one PROCESS_ID.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                // oDt is reused for every table. A fresh DataTable is assigned before each build
                // because the previous one now belongs to oDs, and adding columns to it would
                // change that table.
                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_MAIL_DETAILS_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "USER_CATEGORY", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Int, true);               
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                // Differs from the add and update recipient tables only by having no NO_OF_COPIES
                // column.
                oDt.TableName = "INPUT_TRANS_MAIL_DETAILS_REMOVE";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "USER_CATEGORY", CEnumerator.DBManager.DataTypes.Int, true);                
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_MAIL_DETAILS_UPDATE";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "USER_CATEGORY", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Int, true);               
                oDs.Tables.Add(oDt);


                //to get the schema of attach transmittal document
                oDsDocAttachments = new DataSet();
                // The document-detail tables are not built here but copied from the attach, detach
                // and update document schema methods, so any change to those schemas changes these
                // three tables too.
                oDsDocAttachments = GetSchemaAttachTransmittalDocs();
                if (oDsDocAttachments != null && oDsDocAttachments.Tables.Count > 0)
                {
                    oDt = null;
                    oDt = new DataTable();
                    // Clone copies the columns and constraints with no rows. A copy is needed
                    // because a DataTable can belong to only one DataSet, and the source table
                    // stays in oDsDocAttachments.
                    oDt = oDsDocAttachments.Tables["INPUT_TRANS_DOC_DETAILS"].Clone();
                    // All three sources name their table INPUT_TRANS_DOC_DETAILS. Renaming each
                    // clone before Add gives them distinct names, since a DataSet rejects a second
                    // table with a name it already holds.
                    oDt.TableName = "INPUT_TRANS_DOC_DETAILS_ADD";
                    oDs.Tables.Add(oDt);
                }

                //to get the schema of detach transmittal document
                oDsRefDocAttachments = new DataSet();
                oDsRefDocAttachments = GetSchemaDetachTransmittalDocs();
                // If the detach schema has no INPUT_TRANS_DOC_DETAILS, no REMOVE table is added.
                // ValidateDataUpdateTransmittal then fails any input that lacks
                // INPUT_TRANS_DOC_DETAILS_REMOVE.
                if (oDsRefDocAttachments != null && oDsRefDocAttachments.Tables.Contains("INPUT_TRANS_DOC_DETAILS"))
                {
                    oDt = null;
                    oDt = new DataTable();
                    oDt = oDsRefDocAttachments.Tables["INPUT_TRANS_DOC_DETAILS"].Clone();
                    oDt.TableName = "INPUT_TRANS_DOC_DETAILS_REMOVE";
                    oDs.Tables.Add(oDt);
                }

                //to get the schema of update transmittal documents
                oDsUpdateDocAttachments = new DataSet();
                // Same pattern for the update document schema; without its table,
                // INPUT_TRANS_DOC_DETAILS_UPDATE is absent and validation of such input fails.
                oDsUpdateDocAttachments = GetSchemaUpdateTransmittalDocs();
                if (oDsUpdateDocAttachments != null && oDsUpdateDocAttachments.Tables.Contains("INPUT_TRANS_DOC_DETAILS"))
                {
                    oDt = null;
                    oDt = new DataTable();
                    oDt = oDsUpdateDocAttachments.Tables["INPUT_TRANS_DOC_DETAILS"].Clone();
                    oDt.TableName = "INPUT_TRANS_DOC_DETAILS_UPDATE";
                    oDs.Tables.Add(oDt);
                }

                oDt = null;

                oDt = new DataTable();
                // Attachments are named by FILE_ID. The add table also carries a DESCRIPTION,
                // while the remove table carries only PROCESS_ID and FILE_ID.
                oDt.TableName = "INPUT_TRANS_ATTACHMENTS_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "DESCRIPTION", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_ATTACHMENTS_REMOVE";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                // Distribution options are given per DOC_TYPE, and NEED_REF_DOC appears only on
                // the add table.
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                // Unlike the other groups, custom properties have no add/remove pair; one table
                // holds all property rows. Here four columns take false as the last
                // AddInputDataColumn argument. These are the same four that
                // ValidateDataUpdateTransmittal puts in its mandatory list for a non-empty table.
                oDt = new DataTable();
                oDt.TableName = "TRANS_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.NVarchar, false);
                oTools.AddInputDataColumn(ref oDt, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oTools.AddInputDataColumn(ref oDt, "LOV_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                // Files per distribution option: each row carries DOC_TYPE, IDOC_ID and FILE_ID,
                // with IS_CHECKED and REMARKS. The remove table below keeps only the identifying
                // columns.
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "IS_CHECKED", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "REMARKS", CEnumerator.DBManager.DataTypes.NVarchar, true);
                oDs.Tables.Add(oDt);

                oDt = null;

                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false);
                oTools.AddInputDataColumn(ref oDt, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Int, true);                
                oDs.Tables.Add(oDt);
            }
            finally
            {
                // Runs whether or not a build step threw. Clearing the locals here does not touch
                // oDs, which the return below still reads.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                oDsDocAttachments = null;
                oDsRefDocAttachments = null;
                oDsUpdateDocAttachments = null;
                oDt = null;
            }
            // The returned DataSet holds no rows. It always has eleven tables, plus up to three
            // cloned document tables, for fourteen when every source schema supplies
            // INPUT_TRANS_DOC_DETAILS.
            return oDs;
        }

        /// <summary>
        /// Function will validate the input schema for update transmittal method
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateTransmittal(DataSet oDsInput, bool bNeedValidateMandatoryColumns = true)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failed and is set to Success in one place only, so every early return,
            // caught exception or failed check leaves the result Failed.
            CEnumerator.ReturnCode eConfigReq = CEnumerator.ReturnCode.Failed;
            string osTableName = string.Empty;
            string osMandatoryFields = string.Empty;
            string osFieldsToValidate = string.Empty;
            // oErrors gathers per-table errors from ValidateInputDataTable through ref. They are
            // copied to moBaton.Messages in the finally block.
            List<CMessage> oErrors = null;
            List<string> oArgList = null;
            // One flag per table, all starting false, so a table whose check never runs counts as
            // failed.
            bool bTransMainSchemaValidated = false;
            bool bDetailAddSchemaValidated = false;
            bool bDetailRemoveSchemaValidated = false;
            bool bDetailUpdateSchemaValidated = false;
            bool bTransAttachmentAddSchemaValidated = false;
            bool bTransAttachmentRemoveSchemaValidated = false;
            bool bTransDstnOptionAddSchemaValidated = false;
            bool bTransDstnOptionRemoveSchemaValidated = false;
            bool bTransCustomPropSchemaValidated = false;
            bool bTransDstnOptFilesAddValidated = false;
            bool bTransDstnOptFilesRemoveValidated = false;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);
                oErrors = new List<CMessage>();

                // A null DataSet skips every check, and the else branch below adds
                // WRENCH_TBL_NOT_FOUND.
                if (oDsInput != null)
                {
                    // A count gate runs before any per-table work. For example, a DataSet with
                    // only INPUT_MAIN and one recipient table (count 2) is rejected with
                    // INVALID_INPUT under the DCM module. One built by GetSchemaUpdateTransmittal
                    // has at least eleven tables and passes. The return inside try still runs the
                    // finally block.
                    if (oDsInput.Tables.Count < 6)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DCM, (int)CTransmittalSchemaManager.Messages.INVALID_INPUT, null, 1));
                        return eConfigReq;
                    }

                    oTools = new CTools(ref moBaton);

                    #region validate input main tbl
                    // The tables are checked one after another with no early exit, so a single
                    // call reports errors from every table, not only from the first that fails.
                    osTableName = "INPUT_MAIN";
                    osFieldsToValidate = "PROCESS_ID,TRANS_ID, TRANS_REF_NO,TRANS_CATEGORY, TRANS_TYPE_CODE, PROJECT_ID,TRANS_DESC,CREATED_ON,LCS_CODE,TRANS_REPORT_FILE_ID,REMARKS,XCHANGE_CODE";
                    // With the default true, the header must also carry TRANS_REF_NO,
                    // TRANS_CATEGORY and TRANS_TYPE_CODE; with false, only PROCESS_ID and TRANS_ID
                    // are mandatory.
                    if (bNeedValidateMandatoryColumns)
                            osMandatoryFields = "PROCESS_ID,TRANS_ID,TRANS_REF_NO,TRANS_CATEGORY,TRANS_TYPE_CODE";
                        else  //this will be executed when we pass only transmittal id and process id in adapter to change the LCS
                            osMandatoryFields = "PROCESS_ID,TRANS_ID";
                    bTransMainSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate, osMandatoryFields);
                    #endregion


                    #region validate input transmittal mail details add tbl
                    osTableName = "INPUT_TRANS_MAIL_DETAILS_ADD";
                    osFieldsToValidate = "PROCESS_ID,LOGIN_NAME,USER_CATEGORY,NO_OF_COPIES";
                    // The calls for the recipient, attachment and distribution-option tables pass
                    // only the table name and fields list, with no mandatory list.
                    bDetailAddSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion


                    #region validate input transmittal mail details remove tbl
                    osTableName = "INPUT_TRANS_MAIL_DETAILS_REMOVE";
                    osFieldsToValidate = "PROCESS_ID,LOGIN_NAME,USER_CATEGORY";
                    bDetailRemoveSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion

                    #region validate input transmittal mail details Update tbl
                    osTableName = "INPUT_TRANS_MAIL_DETAILS_UPDATE";
                    osFieldsToValidate = "PROCESS_ID,LOGIN_NAME,USER_CATEGORY,NO_OF_COPIES";;
                    bDetailUpdateSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion

                    #region validate input transmittal attachments add tbl
                    osTableName = "INPUT_TRANS_ATTACHMENTS_ADD";
                    osFieldsToValidate = "PROCESS_ID,FILE_ID,DESCRIPTION";
                    bTransAttachmentAddSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion


                    #region validate input transmittal attachments remove tbl
                    osTableName = "INPUT_TRANS_ATTACHMENTS_REMOVE";
                    osFieldsToValidate = "PROCESS_ID,FILE_ID";
                    bTransAttachmentRemoveSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion

                    #region validate trans distribution option add tbl
                    osTableName = "INPUT_TRANS_DISTRIBUTION_OPTION_ADD";
                    osFieldsToValidate = "PROCESS_ID,DOC_TYPE,NEED_REF_DOC";
                    bTransDstnOptionAddSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion


                    #region validate trans distribution option remove tbl
                    osTableName = "INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE";
                    osFieldsToValidate = "PROCESS_ID,DOC_TYPE";
                    bTransDstnOptionRemoveSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion


                    #region validate trans custom properties tbl update
                    osTableName = "TRANS_CUSTOM_PROPERTY";
                    osFieldsToValidate = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                    // The name indexer returns null for a missing table, so this guard also covers
                    // a DataSet without TRANS_CUSTOM_PROPERTY; only a table with rows gets the
                    // four-field list.
                    if (oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0)
                        osMandatoryFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    else
                        osMandatoryFields = string.Empty;
                    // This flag is not part of the long condition at the end but is tested in the
                    // nested if, so a failure here still leaves the result Failed.
                    bTransCustomPropSchemaValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate);
                    #endregion


                    #region validate transmittal distribution option add files tbl
                    osTableName = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD";
                    osFieldsToValidate = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID,IS_CHECKED,REMARKS";
                    // With rows present, the document type and IS_CHECKED are required, while the
                    // ids (a row may name a document or a file alone) and REMARKS stay optional.
                    if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"] != null && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                        osMandatoryFields = "PROCESS_ID,DOC_TYPE,IS_CHECKED";
                    else
                        osMandatoryFields = string.Empty;
                    bTransDstnOptFilesAddValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate, osMandatoryFields);
                    #endregion

                    #region validate transmittal distribution option remove files tbl
                    osTableName = "INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE";
                    osFieldsToValidate = "PROCESS_ID,DOC_TYPE,IDOC_ID,FILE_ID";
                    // As with the add table, the mandatory list depends on whether rows exist.
                    // With rows, PROCESS_ID and DOC_TYPE are mandatory while IDOC_ID and FILE_ID
                    // stay optional; a missing or empty table is checked with an empty list.
                    if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"] != null && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                        osMandatoryFields = "PROCESS_ID,DOC_TYPE";
                    else
                        osMandatoryFields = string.Empty;
                    bTransDstnOptFilesRemoveValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oErrors, ref oDsInput, osTableName, osFieldsToValidate, osMandatoryFields);
                    #endregion


                    // The three document-detail tables are only checked for presence by name, not
                    // field by field. For example, every flag true but
                    // INPUT_TRANS_DOC_DETAILS_UPDATE missing leaves eConfigReq Failed, and no
                    // message names the missing table.
                    if (bTransMainSchemaValidated && bDetailAddSchemaValidated && bDetailRemoveSchemaValidated && bDetailUpdateSchemaValidated &&
                        bTransAttachmentAddSchemaValidated && bTransAttachmentRemoveSchemaValidated && bTransDstnOptionAddSchemaValidated
                         && bTransDstnOptionRemoveSchemaValidated && bTransDstnOptFilesAddValidated && bTransDstnOptFilesRemoveValidated
                         && oDsInput.Tables.Contains("INPUT_TRANS_DOC_DETAILS_ADD") && oDsInput.Tables.Contains("INPUT_TRANS_DOC_DETAILS_REMOVE") 
                         && oDsInput.Tables.Contains("INPUT_TRANS_DOC_DETAILS_UPDATE"))                    
                            if (bTransCustomPropSchemaValidated)
                            eConfigReq = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // Reported under the TRANSMITTAL module, whereas the count gate above reports
                    // under DCM.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, (int)CTransmittalSchemaManager.Messages.WRENCH_TBL_NOT_FOUND, null, 1));
                }
            }
            catch (Exception oEx)
            {
                // Any exception thrown during the checks becomes an APP_ERROR message carrying the
                // exception text, and the method returns Failed instead of throwing.
                oArgList = new List<string>();
                oArgList.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, (int)CTransmittalSchemaManager.Messages.APP_ERROR, oArgList, 1));
            }
            finally
            {
                // Because the copy happens in finally, errors gathered before an exception are
                // still reported, after the APP_ERROR message, as well as on the normal path.
                if (oErrors != null && oErrors.Count > 0)
                    moBaton.Messages.AddRange(oErrors);

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oArgList = null;
                oErrors = null;
                oDiagnostics = null;
            }
            // Callers get only the code; the reasons for a failure are in moBaton.Messages.
            return eConfigReq;
        }
        #endregion
    }
}
