/*
 * Applies an edit to an existing transmittal inside one database transaction. It covers the header
 * fields, mailing list, reference-number bookkeeping, report-file link, attached documents,
 * attachments, distribution options, custom properties, number-generation status and the sender's
 * address book. Each step reads named tables of the input DataSet. It then either queues SQL text
 * in lstSql to run in batches through oDBManager.ExecuteSQL, or hands a reshaped DataSet to a
 * sibling helper such as DetachTransmittalDocs, AttachTransmittalDocs, UpdateTransmittalDocs or
 * SaveCustomProperties. Any step that fails returns at once, and the finally block then rolls
 * back. The transaction is committed only when retValue has reached Successful or
 * SuccessWithNotification. Messages and the current login come from the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Utilities;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        #region "Public Methods"

        /// <summary>
        /// Update transmittal information
        /// </summary>
        /// <param name="oDsInput">Transmittal Update Input Dataset</param>
        /// <returns>Returns 1 on success, -1 on failure</returns>
        public ReturnCode UpdateTransmittal(DataSet oDsInput)
        {
            // The exit marker is written in the finally block, so every return path records both
            // entry and exit.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CUtility oUtility = null;
            // The number generator is only used near the end, to update the status of the
            // transmittal's reference number once all data writes have passed.
            var oNumberGen = new CNumberGenerator(ref moBaton);
            CCustomProperties oCustomProperties = null;

            // retValue stays Failed until the very end of the try block. Every early return
            // therefore leaves it Failed, and the finally block rolls the transaction back.
            ReturnCode retValue = ReturnCode.Failed;

            // dbTransactionCode shows whether a transaction was actually begun. The finally block
            // commits or rolls back only when it is Successful, so returns before BeginTransaction
            // touch no transaction.
            ReturnCode dbTransactionCode = ReturnCode.Failed;
            DataSet dsTransParams = null;
            DataSet dsTransDocs = null;
            DataSet dsTransDocsUpdate = null;
            DataSet dsTransDocsRemove = null;
            DataSet dsCustomDetails = null;
            DataSet dsCustomMergeDataset = null;
            DataSet dsTransmittalDetails = null;

            DataRow drInput = null;
            DataRow drTransDocsRemove = null;
            DataRow drTransDocsUpdate = null;

            DataRow[] orows = null;

            DataTable oDtOutputSummary = null;

            List<string> listOfErrorDetails = null;
            List<string> sqlParams = null;
            List<string> lstSql = null;
            List<string> lstSqlParam = null;

            string sMessage = string.Empty;
            string sTransmittalRef = string.Empty;
            string sTrnTypeCode = string.Empty;
            string sToName = string.Empty;
            string sCompany = string.Empty;

            int iTransID = -1;
            int iProcessId = -1;
            // Mailing-list rows are numbered 1, 2, 3 and so on, in the order they appear in
            // INPUT_TRANS_MAIL_DETAILS_ADD.
            int iSLNo = 1;
            int iProjectId = -1;
            int iNumberGenerationId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EnteringMethod);

                // Only the first INPUT_MAIN row is ever read. Later steps index other tables by
                // name without checking for them, such as
                // INPUT_TRANS_DOC_DETAILS_ADD/REMOVE/UPDATE, the attachment tables and the
                // distribution-option tables, so a caller must supply all of them, even when they
                // are empty.
                if (oDsInput == null || oDsInput.Tables.Count < 6 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // A critical Transmittal message 2 is queued for the caller; no transaction
                    // exists yet, so nothing needs undoing.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Transmittal, 2), "", -1, -1, "", 1, null,
                        MessageType.Critical, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                // Validation runs before the transaction is begun, so a rejected input leaves the
                // database untouched and the finally block skips commit and rollback.
                if (ValidateUpdateTransmittal(oDsInput) == ReturnCode.Failed)
                {
                    return ReturnCode.Failed;
                }

                oDBManager = new CDBManager(ref moBaton);

                // From here on, writes made through oDBManager belong to this transaction. If it
                // cannot be started, the method returns without changing anything.
                dbTransactionCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTransaction);
                if (dbTransactionCode == ReturnCode.Failed)
                {
                    return ReturnCode.Failed;
                }

                // int.TryParse overwrites the out value, so a missing or non-numeric TRANS_ID
                // becomes 0 rather than keeping its starting -1; the same holds for PROCESS_ID.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // The reference number is kept because it is needed again for the
                // number-generation lookup, the LAST_GENERATED_NO update and the status updates at
                // the end.
                sTransmittalRef = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString();

                oTools = new CTools(ref moBaton);


                // dsTransParams collects column/value pairs for the header UPDATE. A column is
                // added only when its INPUT_MAIN value is not DBNull, so a null in the input
                // leaves that stored column unchanged instead of clearing it.
                dsTransParams = new DataSet();

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "TRANS_REF_NO", DataTypes.String,
                        sTransmittalRef, DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "TRANS_CATEGORY", DataTypes.Char,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "TRANS_TYPE_CODE", DataTypes.String,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "PROJECT_ID", DataTypes.Char,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESC"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "TRANS_DESC", DataTypes.String,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESC"].ToString(), DBOperators.Equalto);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "CREATED_ON", DataTypes.DateTime,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString(), DBOperators.Equalto);
                }

                // Editor and edit time are always written, whatever the input holds, so every
                // successful update stamps the current login.
                CSQLManager.MakeParm(ref dsTransParams, "LAST_EDITED_BY", DataTypes.String, moBaton.msLoginName,
                    DBOperators.Equalto);
                // The edit time is taken at second accuracy, shifted to the client's time zone and
                // formatted day-month-year hours-minutes-seconds.
                CSQLManager.MakeParm(ref dsTransParams, "LAST_EDITED_ON", DataTypes.DateTime,
                    oTools.GetDate(TimeAccuracy.Second,CommonConstants.ApplyClientTimeZone,CustomDateFormat.ddMMyyHHmmss), DBOperators.Equalto);

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "LCS_CODE", DataTypes.String,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"] != System.DBNull.Value)
                {
                    // The input column TRANS_REPORT_FILE_ID is written to the REPORT_FILE_ID
                    // column of the transmittal row.
                    CSQLManager.MakeParm(ref dsTransParams, "REPORT_FILE_ID", DataTypes.Char,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "REMARKS", DataTypes.String,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), DBOperators.Equalto);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_CODE"] != System.DBNull.Value)
                {
                    CSQLManager.MakeParm(ref dsTransParams, "XCHANGE_CODE", DataTypes.String,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_CODE"].ToString(), DBOperators.Equalto);
                }

                // TRANSMIT_OLD_REVISION is optional. It is skipped when the column is absent, and
                // also when its value is empty or DBNull, since DBNull.ToString() yields an empty
                // string.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANSMIT_OLD_REVISION"))
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref dsTransParams, "TRANSMIT_OLD_REVISION", DataTypes.Char,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"].ToString(), DBOperators.Equalto);
                    }
                }

                oDBManager = new CDBManager(ref moBaton);

                // GetSetStatement turns the collected pairs into SET-clause text, applying the
                // client time zone. The UPDATE_TRANSMITTAL_MAIN template takes this text first and
                // the transmittal id second.
                var strFields = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTransParams);

                sqlParams = new List<string>();
                sqlParams.Add(strFields);
                sqlParams.Add(iTransID.ToString());
                // lstSql holds the first batch: the header update, the mailing-list rewrite, the
                // reference-number update and the report link, all executed together further down.
                lstSql = new List<string>();
                lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                    (int)ResultIds.TransmittalResult.UPDATE_TRANSMITTAL_MAIN, sqlParams));

                // Existing mailing-list rows are deleted only when new ones are supplied. The list
                // is therefore replaced as a whole, and an empty add table keeps the current
                // recipients.
                if (oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"] != null &&
                    oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    sqlParams = new List<string>();
                    sqlParams.Add(iTransID.ToString());
                    lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                        (int)ResultIds.TransmittalResult.REMOVE_TRANSMITTAL_MAIL_DETAILS, sqlParams));
                }

                // Each added recipient becomes one insert into TRANS_TO_CC_DL_DET. LOGIN_NAME
                // fills USER_ID, USER_CATEGORY fills TO_CC_DL, and the running iSLNo fills SL_NO.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count; i++)
                {
                    dsTransParams = new DataSet();
                    CSQLManager.MakeParm(ref dsTransParams, "TRANS_ID", DataTypes.Char,
                        iTransID.ToString(), DBOperators.Equalto);
                    CSQLManager.MakeParm(ref dsTransParams, "USER_ID", DataTypes.String,
                        oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"].ToString(),
                        DBOperators.Equalto);
                    CSQLManager.MakeParm(ref dsTransParams, "TO_CC_DL", DataTypes.Char,
                        oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["USER_CATEGORY"].ToString(),
                        DBOperators.Equalto);
                    CSQLManager.MakeParm(ref dsTransParams, "NO_OF_COPIES", DataTypes.Char,
                        oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["NO_OF_COPIES"].ToString(),
                        DBOperators.Equalto);
                    CSQLManager.MakeParm(ref dsTransParams, "SL_NO", DataTypes.Char, iSLNo.ToString(),
                        DBOperators.Equalto);

                    lstSql.Add(CSQLManager.GetSQL("TRANS_TO_CC_DL_DET", dsTransParams));
                    iSLNo++;
                }
                

                // Reference-number bookkeeping happens only when the input carries a TRANS_REF_NO.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"] != System.DBNull.Value)
                {
                    sqlParams = new List<string>();
                    sqlParams.Add(iTransID.ToString());
                    // The stored transmittal row is read so that type code and project id can fall
                    // back on saved values when the input leaves them DBNull.
                    dsTransmittalDetails = oDBManager.GetData(CSQLManager.GetSQL(Modules.Transmittal,
                        (int)CEnumerator.ResultIds.TransmittalResult.GET_TRANSMITTAL_DETAILS_BY_ID, sqlParams), false);

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"] != System.DBNull.Value)
                    {
                        sTrnTypeCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString();
                    }
                    else if (dsTransmittalDetails != null && dsTransmittalDetails.Tables.Count > 0 &&
                             dsTransmittalDetails.Tables[0].Rows.Count > 0)
                    {
                        sTrnTypeCode = dsTransmittalDetails.Tables[0].Rows[0]["TRANS_TYPE_CODE"].ToString();
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"] != System.DBNull.Value)
                    {
                        // Convert.ToInt32 throws on a non-numeric project id. The catch block
                        // turns that into a critical message, and the transaction is rolled back.
                        iProjectId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString());
                    }
                    else if (dsTransmittalDetails != null && dsTransmittalDetails.Tables.Count > 0 &&
                             dsTransmittalDetails.Tables[0].Rows.Count > 0)
                    {
                        iProjectId = Convert.ToInt32(dsTransmittalDetails.Tables[0].Rows[0]["PROJECT_ID"].ToString());
                    }

                    dsTransParams = new DataSet();
                    // The number-generation template is found by matching GEN_NO to this reference
                    // number with the transmittal object type. iNumberGenerationId starts at -1
                    // before this lookup.
                    CSQLManager.MakeParm(ref dsTransParams, "GEN_NO", DataTypes.String, sTransmittalRef,
                        DBOperators.Equalto);
                    CSQLManager.MakeParm(ref dsTransParams, "OBJECT_TYPE", DataTypes.Char,
                        CommonConstants.OBJECT_TYPE_TR.ToString(),
                        DBOperators.Equalto);
                    oDBManager.GetFieldValue("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref iNumberGenerationId,
                        dsTransParams);

                    // The reference number is recorded as LAST_GENERATED_NO for the template
                    // selected by project id, type code and template id, which are passed in that
                    // order after the SET text.
                    dsTransParams = new DataSet();
                    CSQLManager.MakeParm(ref dsTransParams, "LAST_GENERATED_NO", DataTypes.String,
                        sTransmittalRef, DBOperators.Equalto);

                    sqlParams = new List<string>();

                    sqlParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTransParams));
                    sqlParams.Add(iProjectId.ToString());
                    sqlParams.Add(sTrnTypeCode);
                    sqlParams.Add(iNumberGenerationId.ToString());
                    lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                        (int)ResultIds.TransmittalResult.UPDATE_TRANS_LAST_GENERATED_NO, sqlParams));
                }

                // Update report file id in Reference_link table
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"].ToString().Length > 0)
                {
                    // The reference link for the report file is pointed at this transmittal by
                    // setting OBJECT_ID. The template is filled with the file id, the transmittal
                    // object type and 0.
                    dsTransParams = new DataSet();
                    CSQLManager.MakeParm(ref dsTransParams, "OBJECT_ID", DataTypes.Char, iTransID.ToString(),
                        DBOperators.Equalto);

                    sqlParams = new List<string>();
                    sqlParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTransParams));
                    sqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"].ToString());
                    sqlParams.Add(CommonConstants.OBJECT_TYPE_TR.ToString());
                    sqlParams.Add(0.ToString());
                    lstSql.Add(CSQLManager.GetSQL(Modules.FMS, (int)ResultIds.RADAR.UpdateReference_Link, sqlParams));
                }

                // If the first batch fails, the method returns Failed and the finally block rolls
                // back everything queued so far.
                if (lstSql.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(lstSql) == ReturnCode.Failed)
                    {
                        return ReturnCode.Failed;
                    }
                }

                sMessage = "Transmittal information modified.";
                // The log entry is written only after the header batch has succeeded.
                LogOperation(LogOperations.TransmittalAdditionalModification, iTransID, sMessage);

                // Suppress log entries for documents that are removed and added again
                if ((oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count > 0) &&
                    (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Rows.Count > 0))
                {
                    // The flag column is added only when the remove table lacks it. Rows marked 0
                    // below are the ones whose removal is paired with a re-add of the same
                    // document.
                    if (!oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Columns.Contains("CAN_WRITE_LOG"))
                    {
                        oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Columns.Add("CAN_WRITE_LOG", typeof(Int32));
                        oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Columns["CAN_WRITE_LOG"].DefaultValue = 1;
                    }

                    // For each added document, the first remove row with the same IDOC_ID gets
                    // flag 0. For example, removing 12 and 15 while adding 12 marks only the row
                    // for 12.
                    for (int osDocIdIndex = 0; osDocIdIndex < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count;
                        osDocIdIndex++)
                    {
                        // The Select filter is built by concatenating the IDOC_ID value into
                        // "IDOC_ID = n", so the value is expected to be numeric.
                        orows =
                            oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Select("IDOC_ID = " +
                                                                                     (oDsInput.Tables[
                                                                                         "INPUT_TRANS_DOC_DETAILS_ADD"]
                                                                                         .Rows[osDocIdIndex]["IDOC_ID"])
                                .ToString());

                        if (orows != null && orows.Length > 0)
                        {
                            orows[0]["CAN_WRITE_LOG"] = 0;
                        }
                    }

                    // AcceptChanges marks the flag edits as unchanged before the table is merged
                    // into the detach input.
                    oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].AcceptChanges();
                }

                //Removing files
                if ((oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"].Rows.Count > 0))
                {
                    dsTransDocsRemove = new DataSet();
                    // The schema helper supplies a DataSet with an INPUT_MAIN table and an
                    // INPUT_TRANS_DOC_DETAILS table, which DetachTransmittalDocs reads.
                    dsTransDocsRemove = GetSchemaDetachTransmittalDocs();
                    drTransDocsRemove = dsTransDocsRemove.Tables["INPUT_MAIN"].NewRow();
                    drTransDocsRemove["PROCESS_ID"] = iProcessId;
                    drTransDocsRemove["TRANS_ID"] = iTransID;

                    // A single INPUT_MAIN row carries the process and transmittal ids for all the
                    // documents being detached.
                    dsTransDocsRemove.Tables["INPUT_MAIN"].Rows.Add(drTransDocsRemove);
                    dsTransDocsRemove.AcceptChanges();

                    // Merge copies the requested removals, including any CAN_WRITE_LOG flags, into
                    // the helper's detail table.
                    dsTransDocsRemove.Tables["INPUT_TRANS_DOC_DETAILS"]
                        .Merge(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_REMOVE"]);

                    // Detaching runs before attaching. A document listed in both tables is
                    // therefore removed first and added back afterwards.
                    if (DetachTransmittalDocs(dsTransDocsRemove) == ReturnCode.Failed)
                    {
                        return ReturnCode.Failed;
                    }
                }

                //Adding new files to a transmittal
                if ((oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count > 0))
                {
                    dsTransDocs = new DataSet();
                    // The attach input is built the same way as the detach input: one header row
                    // plus the add rows merged into INPUT_TRANS_DOC_DETAILS.
                    dsTransDocs = GetSchemaAttachTransmittalDocs();
                    drInput = dsTransDocs.Tables["INPUT_MAIN"].NewRow();
                    drInput["PROCESS_ID"] = iProcessId;
                    drInput["TRANS_ID"] = iTransID;

                    dsTransDocs.Tables["INPUT_MAIN"].Rows.Add(drInput);
                    dsTransDocs.AcceptChanges();

                    dsTransDocs.Tables["INPUT_TRANS_DOC_DETAILS"]
                        .Merge(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"]);

                    // When attaching fails, the helper's PROCESS_DETAILS rows are handed back
                    // through oDsInput. They are merged if the caller already has that table,
                    // otherwise a copy is added. The caller can then see per-document results even
                    // though the transaction is rolled back.
                    if (AttachTransmittalDocs(dsTransDocs) == ReturnCode.Failed)
                    {
                        if (dsTransDocs.Tables.Contains("PROCESS_DETAILS") &&
                            dsTransDocs.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(dsTransDocs.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                oDtOutputSummary = new DataTable();
                                oDtOutputSummary = dsTransDocs.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(oDtOutputSummary);
                            }
                        }

                        return ReturnCode.Failed;
                    }
                }

                // Document-level updates follow the same pattern as attaching, including copying
                // PROCESS_DETAILS back into oDsInput on failure.
                if ((oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_UPDATE"].Rows.Count > 0))
                {
                    dsTransDocsUpdate = new DataSet();
                    dsTransDocsUpdate = GetSchemaUpdateTransmittalDocs();
                    drTransDocsUpdate = dsTransDocsUpdate.Tables["INPUT_MAIN"].NewRow();
                    drTransDocsUpdate["PROCESS_ID"] = iProcessId;
                    drTransDocsUpdate["TRANS_ID"] = iTransID;

                    dsTransDocsUpdate.Tables["INPUT_MAIN"].Rows.Add(drTransDocsUpdate);
                    dsTransDocsUpdate.AcceptChanges();

                    dsTransDocsUpdate.Tables["INPUT_TRANS_DOC_DETAILS"]
                        .Merge(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_UPDATE"]);

                    if (UpdateTransmittalDocs(dsTransDocsUpdate) == ReturnCode.Failed)
                    {
                        if (dsTransDocsUpdate.Tables.Contains("PROCESS_DETAILS") &&
                            dsTransDocsUpdate.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(dsTransDocsUpdate.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                oDtOutputSummary = new DataTable();
                                oDtOutputSummary = dsTransDocsUpdate.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(oDtOutputSummary);
                            }
                        }

                        return ReturnCode.Failed;
                    }
                }

                // lstSql is replaced before each later batch, so statements that have already run
                // are not executed a second time.
                lstSql = new List<string>();
                //remove documents
                if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows.Count > 0)
                {
                    // One delete statement per FILE_ID is queued. These removals run before the
                    // additions below, so a file removed and re-added in the same call passes the
                    // "already attached" check.
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows.Count; i++)
                    {
                        sqlParams = new List<string>();
                        sqlParams.Add(iTransID.ToString());
                        sqlParams.Add(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_REMOVE"].Rows[i]["FILE_ID"].ToString());
                        lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                            (int)CEnumerator.ResultIds.TransmittalResult.REMOVE_ATTACHMENT_FROM_TM_ON_ID, sqlParams));
                    }

                    if (lstSql.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(lstSql) == ReturnCode.Failed)
                        {
                            return ReturnCode.Failed;
                        }
                    }
                }

                lstSql = new List<string>();
                //Attach documents
                if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count > 0)
                {
                    // To avoid add duplicate file Id into transmittal
                    if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count >
                        new DataView(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"])
                        .ToTable(true, new string[] { "FILE_ID" }).Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Transmittal, 66),
                            "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed);
                        return ReturnCode.Failed;
                    }

                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count; i++)
                    {
                        dsTransParams = new DataSet();
                        CSQLManager.MakeParm(ref dsTransParams, "FILE_ID", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["FILE_ID"].ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "TRANS_ID", DataTypes.Char,
                            iTransID.ToString(), DBOperators.Equalto);
                        // Reject files that are already attached to the transmittal
                        if (oDBManager.GetRowCount("TRANSMITTAL_ATTACHMENT", "TRANS_ID", dsTransParams) > 0)
                        {

                            // A file already present in TRANSMITTAL_ATTACHMENT for this
                            // transmittal is rejected with the same message 66. The first conflict
                            // stops the whole update.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Transmittal, 66),
                                "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed);
                            return ReturnCode.Failed;
                        }
                        sqlParams = new List<string>();
                        // To Get doc Id and latest file revision
                        lstSqlParam = new List<string>();
                        sqlParams.Add(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["FILE_ID"].ToString());
                        oDBManager = new CDBManager(ref moBaton);

                        // FilterFields narrows the latest-revision query to IDOC_ID and
                        // INT_REV_NO, which link the attachment to a document revision.
                        lstSqlParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.FMS,
                            (int)CEnumerator.ResultIds.RADAR.GET_LATEST_REVISION_FILE_DETAILS_BY_FILE_ID, sqlParams),
                            "IDOC_ID,INT_REV_NO"));

                        dsCustomMergeDataset = oDBManager.GetData(lstSqlParam, false);

                        dsTransParams = new DataSet();
                        CSQLManager.MakeParm(ref dsTransParams, "TRANS_ID", DataTypes.Char,
                            iTransID.ToString(), DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "FILE_ID", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["FILE_ID"].ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "DESCRIPTION", DataTypes.String,
                            oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["DESCRIPTION"].ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "ATTACHED_BY", DataTypes.Char,
                            moBaton.iUserId.ToString(),
                            DBOperators.Equalto);
                        // add current time 
                        CSQLManager.MakeParm(ref dsTransParams, "ATTACHED_ON", DataTypes.DateTime,
                            oTools.GetDate(TimeAccuracy.Second), DBOperators.Equalto);

                        // When no revision row is found for the file, the insert leaves out
                        // IDOC_ID and INT_REV_NO.
                        if (dsCustomMergeDataset != null && dsCustomMergeDataset.Tables.Count > 0 &&
                            dsCustomMergeDataset.Tables[0].Rows.Count > 0)
                        {
                            CSQLManager.MakeParm(ref dsTransParams, "IDOC_ID", DataTypes.Char,
                                dsCustomMergeDataset.Tables[0].Rows[0]["IDOC_ID"].ToString(), DBOperators.Equalto);
                            CSQLManager.MakeParm(ref dsTransParams, "INT_REV_NO", DataTypes.Char,
                                dsCustomMergeDataset.Tables[0].Rows[0]["INT_REV_NO"].ToString(), DBOperators.Equalto);
                        }

                        lstSql.Add(CSQLManager.GetSQL("TRANSMITTAL_ATTACHMENT", dsTransParams));
                    }

                    if (lstSql.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(lstSql) == ReturnCode.Failed)
                        {
                            return ReturnCode.Failed;
                        }
                    }
                }
                // Distribution Options
                lstSql = new List<string>();
                // Removals and additions of distribution options and their files all go into one
                // batch, which is run together further down. Removal statements are queued ahead
                // of inserts.
                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows.Count; i++)
                    {
                        sqlParams = new List<string>();
                        sqlParams.Add(iTransID.ToString());
                        sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_REMOVE"].Rows[i]["DOC_TYPE"]
                            .ToString());
                        lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                            (int)CEnumerator.ResultIds.TransmittalResult
                                .REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID, sqlParams));
                    }
                }

                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count; i++)
                    {
                        dsTransParams = new DataSet();
                        CSQLManager.MakeParm(ref dsTransParams, "TRANS_ID", DataTypes.Char,
                            iTransID.ToString(), DBOperators.Equalto);
                        // The type code comes straight from INPUT_MAIN, so a DBNull there is
                        // written as an empty string, with no fallback to the stored value.
                        CSQLManager.MakeParm(ref dsTransParams, "TRANS_TYPE_CODE", DataTypes.String,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString(), DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "DOC_TYPE", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows[i]["DOC_TYPE"].ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "NEED_REF_DOC", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows[i]["NEED_REF_DOC"].ToString(),
                            DBOperators.Equalto);

                        lstSql.Add(CSQLManager.GetSQL("DISTRIBUTION_OPTION_TRANSMITTAL", dsTransParams));
                    }
                }

                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count; i++)
                    {
                        sqlParams = new List<string>();
                        sqlParams.Add(iTransID.ToString());
                        sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["DOC_TYPE"]
                            .ToString());
                        // The delete template depends on which keys the row carries. With both
                        // IDOC_ID and FILE_ID it deletes by doc type, document and file. With
                        // IDOC_ID and a DBNull FILE_ID it deletes by document. With a DBNull
                        // IDOC_ID and a FILE_ID it deletes by file. Otherwise it deletes by doc
                        // type alone.
                        if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["IDOC_ID"] !=
                                System.DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["IDOC_ID"].ToString()
                                .Length > 0 &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["FILE_ID"] !=
                            System.DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["FILE_ID"].ToString()
                                .Length > 0)
                        {
                            sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]
                                ["IDOC_ID"].ToString());
                            sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]
                                ["FILE_ID"].ToString());
                            lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                                (int)CEnumerator.ResultIds.TransmittalResult
                                    .REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID_FILEID,
                                sqlParams));
                        }
                        else if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["IDOC_ID"] !=
                                  System.DBNull.Value
                                  && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["IDOC_ID"]
                                      .ToString().Length > 0
                                  && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["FILE_ID"]
                                  == System.DBNull.Value)
                        {
                            sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]
                                ["IDOC_ID"].ToString());
                            lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                                (int)CEnumerator.ResultIds.TransmittalResult
                                    .REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID,
                                sqlParams));
                        }
                        else if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["IDOC_ID"] ==
                                  System.DBNull.Value
                                  && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["FILE_ID"]
                                  != System.DBNull.Value
                                  && oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]["FILE_ID"]
                                      .ToString().Length > 0)

                        {
                            sqlParams.Add(oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[i]
                                ["FILE_ID"].ToString());
                            lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                                (int)CEnumerator.ResultIds.TransmittalResult
                                    .REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_FILEID, sqlParams));
                        }
                        else
                        {
                            lstSql.Add(CSQLManager.GetSQL(Modules.Transmittal,
                                (int)CEnumerator.ResultIds.TransmittalResult
                                    .REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE, sqlParams));
                        }
                    }
                }

                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count; i++)
                    {
                        dsTransParams = new DataSet();
                        // GetNextId reserves one new key for each inserted row, so every
                        // distribution-option file row gets its own id.
                        CSQLManager.MakeParm(ref dsTransParams, "TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID",
                            DataTypes.Char, GetNextId(Transmittal.Identifiers.TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID,
                                1).ToString(), DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "TRANS_ID", DataTypes.Char,
                            iTransID.ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "DOC_TYPE", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["DOC_TYPE"].ToString(),
                            DBOperators.Equalto);

                        // IDOC_ID and FILE_ID are included only when they are non-empty. Otherwise
                        // the columns are left out of the insert entirely.
                        if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"] !=
                                System.DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"].ToString()
                                .Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsTransParams, "IDOC_ID", DataTypes.Char,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"]
                                    .ToString(), DBOperators.Equalto);
                        }

                        if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"] !=
                                System.DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"].ToString()
                                .Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsTransParams, "FILE_ID", DataTypes.Char,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"]
                                    .ToString(), DBOperators.Equalto);
                        }

                        CSQLManager.MakeParm(ref dsTransParams, "IS_CHECKED", DataTypes.Char,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IS_CHECKED"]
                                .ToString(),
                            DBOperators.Equalto);
                        CSQLManager.MakeParm(ref dsTransParams, "REMARKS", DataTypes.String,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["REMARKS"].ToString(),
                            DBOperators.Equalto);

                        lstSql.Add(CSQLManager.GetSQL("TRANSMITTAL_DISTRIBUTION_OPTION_FILES", dsTransParams));
                    }
                }

                if (lstSql.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(lstSql) == ReturnCode.Failed)
                    {
                        return ReturnCode.Failed;
                    }
                }


                // Custom properties are saved only when at least one row targets the transmittal
                // object type. Field<int> throws on a DBNull OBJECT_TYPE, and the catch block then
                // rolls back.
                if (oDsInput.Tables.Contains("TRANS_CUSTOM_PROPERTY") && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null &&
                    oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    if (oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().Any(row =>
                        CommonConstants.OBJECT_TYPE_TR == row.Field<int>("OBJECT_TYPE")))
                    {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                        dsCustomDetails = new DataSet();
                        dsCustomMergeDataset = new DataSet();


                        dsCustomDetails = oCustomProperties.GetSchemaSaveCustomProperties();
                        // Only rows for this transmittal are kept. If TR rows exist but none match
                        // iTransID, CopyToDataTable throws on the empty sequence, and the update
                        // is rolled back through the catch block.
                        dsCustomMergeDataset.Merge(oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().
                            Where(row => row.Field<int>("OBJECT_TYPE") == CommonConstants.OBJECT_TYPE_TR
                                         && row.Field<int>("OBJECT_ID") == iTransID).CopyToDataTable<DataRow>());

                        drInput = null;
                        drInput = dsCustomDetails.Tables["INPUT_MAIN"].NewRow();
                        // The header row tells the property save which object to update. The
                        // revision is fixed at 0 for transmittals.
                        drInput["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        drInput["OBJECT_ID"] = iTransID;
                        drInput["OBJECT_TYPE"] = CommonConstants.OBJECT_TYPE_TR;
                        drInput["OBJECT_REV_NO"] = 0;
                        dsCustomDetails.Tables["INPUT_MAIN"].Rows.Add(drInput);

                        // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are projected into
                        // INPUT_PROPERTIES; any other input columns are dropped.
                        dsCustomDetails.Tables["INPUT_PROPERTIES"].Merge(new DataView(
                                dsCustomMergeDataset.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD",
                            "CHAR_VALUE", "LOV_ID"));
                        dsCustomDetails.AcceptChanges();

                        if (oCustomProperties.SaveCustomProperties(ref dsCustomDetails) == ReturnCode.Failed)
                        {
                            return ReturnCode.Failed;
                        }
                    }
                }

                // Update number status in number generation module
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"] != System.DBNull.Value)
                {
                    // A failed status update does not fail the edit. It only downgrades the result
                    // to SuccessWithNotification, which is still committed.
                    if (oNumberGen.UpdateNumberGenerationStatus
                            (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString(),
                             (int)CEnumerator.TemplateModules.Transmittal, iTransID, false) != ReturnCode.Successful)
                    {
                        retValue = ReturnCode.SuccessWithNotification;
                    }

                    // MarkDeletedNumbers is also non-fatal in the same way. Either failure alone
                    // is enough to set SuccessWithNotification.
                    if (oNumberGen.MarkDeletedNumbers
                            (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString(), (int)CEnumerator.TemplateModules.Transmittal)
                         != ReturnCode.Successful)
                    {
                        retValue = ReturnCode.SuccessWithNotification;
                    }
                }

                // To add businss contacts if any new mailing list added
                if (oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"] != null && oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    // The address-book step runs only when recipients were added. It reads the
                    // distinct e-mail addresses for this transmittal, passing the transmittal id
                    // and the current login.
                    lstSql = new List<string>();

                    sqlParams = new List<string>();

                    sqlParams.Add(iTransID.ToString());
                    sqlParams.Add(moBaton.msLoginName.ToString());

                    lstSql.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(Modules.Transmittal,
                           (int)ResultIds.TransmittalResult.GET_EMAIL_ADDRESS_BY_TRANS_ID, sqlParams), 0, ""));

                    dsCustomDetails = oDBManager.GetData(lstSql, false);

                    if (dsCustomDetails != null && dsCustomDetails.Tables.Count > 0 &&
                        dsCustomDetails.Tables[0].Rows.Count > 0)
                    {
                        dsCustomMergeDataset = new DataSet();

                        oUtility = new CUtility(ref moBaton);

                        dsCustomMergeDataset = oUtility.GetSchemaManageAddressBook();

                        // One INPUT_MAIN row makes the current login the owner of the contacts,
                        // typed as a user contact with the transmittal sub-type.
                        drInput = dsCustomMergeDataset.Tables["INPUT_MAIN"].NewRow();
                        drInput["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        drInput["OBJECT_TYPE"] = CommonConstants.CONTACT_DETAIL_USER.ToString();
                        drInput["OBJECT_ID"] = moBaton.msLoginName;
                        drInput["OBJECT_SUB_TYPE"] = CommonConstants.OBJECT_TYPE_TR.ToString();

                        dsCustomMergeDataset.Tables["INPUT_MAIN"].Rows.Add(drInput);

                        for (int i = 0; i < dsCustomDetails.Tables[0].Rows.Count; i++)
                        {
                            sToName = "";
                            sCompany = "";

                            // Only addresses that GetEmailName can split successfully become
                            // contact rows. Name and company are set only when non-empty, so
                            // otherwise they keep the column defaults.
                            if (oUtility.GetEmailName(dsCustomDetails.Tables[0].Rows[i]["EMAIL_ADDRESS"].ToString(), ref sToName, ref sCompany) ==
                                 ReturnCode.Successful)
                            {
                                drInput = dsCustomMergeDataset.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();

                                drInput["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();

                                if (dsCustomDetails.Tables[0].Rows[i]["EMAIL_ADDRESS"] != System.DBNull.Value)
                                {
                                    drInput["EMAIL_ADDRESS"] = dsCustomDetails.Tables[0].Rows[i]["EMAIL_ADDRESS"].ToString();
                                }
                                if (sToName.Length > 0)
                                {
                                    drInput["EMAIL_NAME"] = sToName;
                                }
                                if (sCompany.Length > 0)
                                {
                                    drInput["COMPANY"] = sCompany;
                                }

                                dsCustomMergeDataset.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(drInput);
                            }
                        }

                        if (dsCustomMergeDataset.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                        {
                            // ManageAddressBook runs only when at least one address was parsed,
                            // and its return value does not change retValue.
                            oUtility.ManageAddressBook(ref dsCustomMergeDataset);
                        }
                    }

                }

                // Reaching this line means every step passed. SuccessWithNotification is kept as
                // it is, and any other value becomes Successful.
                if (retValue != ReturnCode.SuccessWithNotification)
                {
                    retValue = ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text fills Transmittal message 1 as a critical message. retValue
                // is not changed here.
                listOfErrorDetails = new List<string>();
                listOfErrorDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Transmittal, 1, listOfErrorDetails), "", -1, -1,
                    "",
                    1, null, MessageType.Critical, null, ReturnCode.Failed);
            }
            finally
            {
                // Both success codes commit. If the commit fails, it is logged and the method
                // reports Failed.
                if (retValue == ReturnCode.Successful || retValue == ReturnCode.SuccessWithNotification)
                {
                    if (dbTransactionCode == ReturnCode.Successful)
                    {
                        // The flag is cleared before the commit or rollback call, so the
                        // transaction is ended only once.
                        dbTransactionCode = ReturnCode.Failed;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTransaction) !=
                            ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdateTransmittal" + '\t' +
                                                          " Transaction Commit Failed");
                            retValue = ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Every other outcome, including all early returns and caught exceptions,
                    // rolls back the transaction when one was begun. A failed rollback is logged
                    // and reported as Failed.
                    if (dbTransactionCode == ReturnCode.Successful)
                    {
                        dbTransactionCode = ReturnCode.Failed;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollbackTransaction) !=
                            ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name :UpdateTransmittal" + '\t' +
                                                          " Transaction Rollback Failed");
                            retValue = ReturnCode.Failed;
                        }
                    }
                }

                // The exit marker is recorded after the transaction has been settled.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.ExitingMethod);

                // The local references are cleared once the work is finished.
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oNumberGen = null;
                oCustomProperties = null;
                dsTransParams = null;
                dsTransmittalDetails = null;
                dsTransDocsUpdate = null;
                dsTransDocsRemove = null;
                dsTransDocs = null;
                dsCustomDetails = null;
                drInput = null;
                drTransDocsRemove = null;
                drTransDocsUpdate = null;
                orows = null;
                listOfErrorDetails = null;
                sqlParams = null;
                lstSql = null;
                lstSqlParam = null;
                oDtOutputSummary = null;
                dsCustomMergeDataset = null;
                oUtility = null;
            }

            // The result reflects the commit or rollback outcome, since the finally block may have
            // changed retValue to Failed.
            return retValue;
        }

        #endregion "Public Methods"
    }
}
