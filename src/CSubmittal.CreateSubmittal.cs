/*
 * Creates a submittal record from a caller's DataSet. It registers an optional report file, then
 * inserts the submittal master row, one recipient row per requested recipient, and the
 * number-generator update as a single SQL batch inside a database transaction. After the batch
 * runs it attaches files, saves transmittal-type custom properties and adds recipients' e-mail
 * addresses to the user's address book. It writes the new SUBMITTAL_ID back into INPUT_MAIN. The
 * finally block commits when the result is SUCCESSFUL or SUCCESSFUL_WITH_MESSAGE and otherwise
 * rolls back, so any early FAIL return after BEGIN undoes the batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;


namespace PelvaNix

{
    public partial class CSubmittal
    {
        /// <summary>
        /// Expects INPUT_MAIN with one row plus the recipients, files and optional custom-property
        /// tables. It returns SUCCESSFUL, SUCCESSFUL_WITH_MESSAGE when only a non-fatal step
        /// failed, or FAIL with a message on moBaton.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateSubmittal(System.Data.DataSet oDsInput)
        {
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager _CDBManager = null;
            CTools _CTools = null;
            CUtility _CUtility = null;
            CNumberGenerator _CNumberGenerator = new CNumberGenerator(ref moBaton);
            CDocument _CDocument = null;
            Wrench_Shared.CEnumerator.ReturnCode vDBTransaction = default(Wrench_Shared.CEnumerator.ReturnCode);
            // Starts as FAIL so that every early return and every exception ends in the rollback
            // branch of the finally block, unless a later step sets it to a success code.
            Wrench_Shared.CEnumerator.ReturnCode vReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAIL;
            CCustomProperties _CCustomProperties = null;
            System.Data.DataSet wDsInput = null;
            System.Data.DataSet wDsInput1 = null;
            System.Data.DataRow wDr = null;
            System.Data.DataRow wDr1 = null;
            System.Collections.Generic.List<string> wlsParameters = null;
            System.Collections.Generic.List<string> wlsSQL = null;
            System.Data.DataTable dtFiles = null;
            System.String wsSubmittalNo = string.Empty;
            // Together with bTransmittalFilesStatus, this decides between SUCCESSFUL and
            // SUCCESSFUL_WITH_MESSAGE once all steps have run.
            System.Boolean bNonProcessInterrupt = true;
            System.Boolean bTransmittalFilesStatus = true;
            System.Int32 wiKeyValue = 0;
            System.Int32 wiProcessId = -1;
            System.Int32 wiTemplateID = -1;
            System.String wsFileName = string.Empty;

            System.Int32 wiFileID = -1;
            System.Int32 iSubmittalDocTypeID = -1;
            System.Int32 iOrderID = 0;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Needs at least three tables, including INPUT_MAIN with at least one row. Only
                // row 0 of INPUT_MAIN is read anywhere below.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 3 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentModules, 2), "", -1, -1, "");
                    return CEnumerator.ReturnCode.FAIL;
                }

                //Validate incoming data.
                if (ValidateCreateSubmittal(oDsInput) == CEnumerator.ReturnCode.FAIL)
                {
                    return CEnumerator.ReturnCode.FAIL;
                }

                // A report file is registered only when REPORT_FILE_URL is non-empty. Otherwise
                // wiFileID stays -1, and that value is written to REPORT_FILE_ID and skips
                // replication later.
                _CDocument = new CDocument(ref moBaton);
                //Create File Entry.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"].ToString().Length > 0)
                {
                    // A blank REPORT_FILE_NAME falls back to the last path segment of the URL. For
                    // example, "reports/r1.pdf" gives "r1.pdf".
                    wsFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_NAME"].ToString().Trim();
                    if (wsFileName.Length == 0)
                        wsFileName = Path.GetFileName(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"].ToString());
                    if (_CDocument.ManageFile(CEnumerator.Document.DocumentType.REQUEST, wsFileName,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPORT_FILE_URL"]
                        .ToString(), "", 0, ref wiFileID) != CEnumerator.ReturnCode.SUCCESSFUL)
                        return CEnumerator.ReturnCode.FAIL;
                }


                // int.TryParse writes 0 to its out value when parsing fails, so an empty or
                // non-numeric PROCESS_ID gives 0, not the initial -1. ORDER_ID below is handled
                // the same way.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out wiProcessId);

                //Get next id
                wiKeyValue = GetNextId(CEnumerator.Submittal.Identifiers.SUBMITTAL_ID, 1);
                _CDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                //Start Transaction
                vDBTransaction = _CDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                // Any return below this point leaves vReturnCode at FAIL. The finally block then
                // rolls back this transaction instead of committing it.
                if (vDBTransaction == CEnumerator.ReturnCode.FAIL)
                {
                    return CEnumerator.ReturnCode.FAIL;
                }

                // The caller supplies the submittal reference number. It is used for the master
                // row, to find the number template, and as the last generated number.
                wsSubmittalNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_REF_NO"].ToString();

                // database update
                _CTools = new CTools(ref moBaton);

                // Each MakeParm call adds one column/value pair to wDsInput. GetSQL then turns the
                // collected pairs into the statement for SUBMITTAL_MST. The status always starts
                // at 0, and the created and edited stamps both use the current login and date.
                wDsInput = new System.Data.DataSet();

                // insert statement. 
                CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.INTEGER, wiKeyValue.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_REF_NO", CEnumerator.DBManager.DataTypes.VARCHAR, wsSubmittalNo,
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_DESC", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_DESC"].ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_TYPE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "0",
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "CREATED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName,
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, _CTools.GetDate(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName,
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, _CTools.GetDate(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "REPORT_FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, wiFileID.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref wDsInput, "EXT_AGENCY_TRN_NO", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXT_AGENCY_TRN_NO"].ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);

                // The statements are collected in order and run together by one ExecuteSQL call:
                // the master insert, then recipients, then the generator update.
                wlsSQL = new List<string>();
                wlsSQL.Add(CSQLManager.GetSQL("SUBMITTAL_MST", wDsInput));

                // Each recipient row yields one insert into SUBMITTAL_RECIPIENTS. Every insert
                // carries the same new SUBMITTAL_ID, so a request with three recipients adds three
                // statements.
                for (int i = 0; i < oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count; i++)
                {
                    // A fresh DataSet is needed for each statement, because MakeParm appends to
                    // whatever parameters wDsInput already holds.
                    wDsInput = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref wDsInput, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.INTEGER, wiKeyValue.ToString(),
                     CEnumerator.DBManager.DBOperators.EQUALS);

                    CSQLManager.MakeParm(ref wDsInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["LOGIN_NAME"].ToString(),
                     CEnumerator.DBManager.DBOperators.EQUALS);

                    CSQLManager.MakeParm(ref wDsInput, "RECIPIENT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows[i]["RECIPIENT_TYPE"].ToString(),
                     CEnumerator.DBManager.DBOperators.EQUALS);

                    wlsSQL.Add(CSQLManager.GetSQL("SUBMITTAL_RECIPIENTS", wDsInput));

                }


                wDsInput = new System.Data.DataSet();
                //Generate number
                CSQLManager.MakeParm(ref wDsInput, "GEN_NO", CEnumerator.DBManager.DataTypes.VARCHAR, wsSubmittalNo.ToString(),
                 CEnumerator.DBManager.DBOperators.EQUALS);

                // The generator records a number under its template's object type, a submittal's 39 (CNumberGenerator.ValidateGeneratedNumber).
                CSQLManager.MakeParm(ref wDsInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CDBEnumManager.EnumObjectType.clsSubmittal).ToString(),
                 CEnumerator.DBManager.DBOperators.EQUALS);

                // Finds the TEMPLATE_ID of the generator detail whose GEN_NO equals the submittal
                // reference number. When no template is found, the method fails with BizLogic
                // message 300 and the open transaction is rolled back.
                if (_CDBManager.GetFieldValue<int>("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref wiTemplateID, wDsInput) == CEnumerator.ReturnCode.FAIL)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 300), "", -1, -1, "");
                    return CEnumerator.ReturnCode.FAIL;
                }

                wDsInput = new System.Data.DataSet();
                // The SET clause stores the submittal number as LAST_GENERATED_NO. The three
                // values that follow fill statement 1011's WHERE values in this order: order id,
                // submittal type, template id.
                CSQLManager.MakeParm(ref wDsInput, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.VARCHAR, wsSubmittalNo.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                wlsParameters = new List<string>();
                wlsParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, wDsInput));

                // where values..
                wlsParameters.Add(iOrderID.ToString());
                // Single quotes are doubled because this value goes into SQL text as a literal.
                // For example, O'Neil becomes O''Neil.
                wlsParameters.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString().Replace("'", "''"));
                wlsParameters.Add(wiTemplateID.ToString());

                wlsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DBManager, 1011, wlsParameters));

                // If the whole batch fails, the method returns FAIL with nothing committed.
                if (_CDBManager.ExecuteSQL(wlsSQL) == CEnumerator.ReturnCode.FAIL)
                {
                    bNonProcessInterrupt = false;
                    return CEnumerator.ReturnCode.FAIL;
                }

                // Replication is requested only for a file that was actually registered above,
                // meaning an id greater than zero.
                if (wiFileID > 0)
                {
                    _CDocument.CreateAutoReplicationRequest(wiFileID);
                }

                // update number generation status
                _CNumberGenerator.UpdateNumberGenerationStatus(wsSubmittalNo, (int)CDBEnumManager.EnumObjectType.clsSubmittal, wiKeyValue, false);


                // Writes the new key back into the caller's INPUT_MAIN, adding the column if it is
                // missing. AcceptChanges then marks the caller's rows as unchanged.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SUBMITTAL_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("SUBMITTAL_ID", typeof(Int32));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"] = wiKeyValue;
                oDsInput.AcceptChanges();


                string wsRemarks = " Submittal " + "'" + wsSubmittalNo + "'" + " is created. ";
                #region "Start - Attachment"
                //Create file entries.
                if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Count > 0)
                {
                    // This instance is replaced on the next line by the schema DataSet that
                    // AttachSubmittalFiles expects.
                    System.Data.DataSet dsAttachmentInput = new System.Data.DataSet();

                    dsAttachmentInput = GetSchemaAttachSubmittalFiles();

                    // The schema may lack these columns, so they are added before the row is
                    // filled. SKIP_EDIT_SECURITY = 1 and ORDER_ID are passed to
                    // AttachSubmittalFiles along with the process and submittal ids.
                    if (!dsAttachmentInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    {
                        dsAttachmentInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(Int32));
                    }

                    if (!dsAttachmentInput.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                    {
                        dsAttachmentInput.Tables["INPUT_MAIN"].Columns.Add("ORDER_ID", typeof(Int32));
                    }

                    wDr1 = dsAttachmentInput.Tables["INPUT_MAIN"].NewRow();
                    wDr1["PROCESS_ID"] = wiProcessId;
                    wDr1["SUBMITTAL_ID"] = wiKeyValue;
                    wDr1["SKIP_EDIT_SECURITY"] = 1;
                    wDr1["ORDER_ID"] = iOrderID;

                    dsAttachmentInput.Tables["INPUT_MAIN"].Rows.Add(wDr1);
                    dsAttachmentInput.AcceptChanges();

                    // Copies the caller's file rows into the attachment request.
                    dsAttachmentInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Merge(oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"]);

                    // A failed attachment does not abort creation. It sets the flag that
                    // downgrades the result to SUCCESSFUL_WITH_MESSAGE, and it copies any
                    // PROCESS_DETAILS rows into the caller's DataSet, merging or adding the table
                    // as needed.
                    if (AttachSubmittalFiles(dsAttachmentInput) == CEnumerator.ReturnCode.FAIL)
                    {
                        bTransmittalFilesStatus = false;
                        if (dsAttachmentInput.Tables.Contains("PROCESS_DETAILS") && dsAttachmentInput.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(dsAttachmentInput.Tables["PROCESS_DETAILS"]);
                            else
                            {
                                dtFiles = new DataTable();
                                dtFiles = dsAttachmentInput.Tables["PROCESS_DETAILS"].Copy();
                                oDsInput.Tables.Add(dtFiles);
                            }
                        }
                    }


                    // Merges the file rows back into the caller's table, so the caller sees
                    // whatever AttachSubmittalFiles wrote to them.
                    oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Merge(dsAttachmentInput.Tables["INPUT_SUBMITTAL_FILES_ADD"]);

                }

                #endregion "End - Attachment"

                #region "Save Custom Properties"
                // The DataTableCollection indexer returns null for a missing table, so an absent
                // SUBMITTAL_CUSTOM_PROPERTY table simply skips this block.
                if (oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"] != null && oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // Only properties whose OBJECT_TYPE is the Transmittal module are saved, and
                    // only if at least one row has that type.
                    if (oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Modules.Transmittal == row.Field<Int32>("OBJECT_TYPE")))
                    {
                        wDsInput = new System.Data.DataSet();

                        CSQLManager.MakeParm(ref wDsInput, "TRANS_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_TYPE"].ToString(),
                           CEnumerator.DBManager.DBOperators.EQUALS);

                        _CDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                        // Resolves the transmittal type id whose TRANS_CODE equals SUBMITTAL_TYPE.
                        // If the lookup fails, DocumentModules message 35 is reported and
                        // everything is rolled back.
                        if (_CDBManager.GetFieldValue<int>("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", ref iSubmittalDocTypeID, wDsInput) == CEnumerator.ReturnCode.FAIL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentModules, 35), "", -1, -1, "");
                            return CEnumerator.ReturnCode.FAIL;
                        }

                        _CCustomProperties = new CCustomProperties(ref moBaton);
                        wDsInput = new System.Data.DataSet();
                        wDsInput1 = new System.Data.DataSet();

                        wDsInput = _CCustomProperties.GetSchemaSaveCustomProperties();

                        // The save schema must have at least two tables. Both INPUT_MAIN and
                        // INPUT_PROPERTIES are used below.
                        if (wDsInput == null || wDsInput.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentModules, 36), "", -1, -1, "");
                            return CEnumerator.ReturnCode.FAIL;
                        }

                        // Keeps only the Transmittal rows whose OBJECT_ID equals the resolved type
                        // id. CopyToDataTable throws on an empty sequence, so at least one row
                        // must match. Otherwise the catch records the error and the transaction is
                        // rolled back.
                        wDsInput1.Merge(oDsInput.Tables["SUBMITTAL_CUSTOM_PROPERTY"].AsEnumerable().Where(row => (int)CEnumerator.Modules.Transmittal == row.Field<Int32>("OBJECT_TYPE") && row.Field<Int32>("OBJECT_ID") == iSubmittalDocTypeID).CopyToDataTable());

                        wDr = null;
                        wDr = wDsInput.Tables["INPUT_MAIN"].NewRow();
                        wDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        wDr["OBJECT_ID"] = wiKeyValue;
                        // The properties are saved against the new submittal itself, with the
                        // Submittal module type, the new key as OBJECT_ID, and revision 0.
                        wDr["OBJECT_TYPE"] = (int)CEnumerator.Modules.Submittal;
                        wDr["OBJECT_REV_NO"] = 0;
                        wDsInput.Tables["INPUT_MAIN"].Rows.Add(wDr);
                        // Only four columns are copied into INPUT_PROPERTIES: PROCESS_ID,
                        // CHAR_FIELD, CHAR_VALUE and LOV_ID. The distinct flag passed to ToTable
                        // is false, so duplicate rows are kept.
                        wDsInput.Tables["INPUT_PROPERTIES"].Merge(new DataView(wDsInput1.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID"));

                        wDsInput.AcceptChanges();
                        // Unlike a failed attachment, a failed property save is fatal: the method
                        // returns FAIL and the finally block rolls back.
                        if (_CCustomProperties.SaveCustomProperties(ref wDsInput) == CEnumerator.ReturnCode.FAIL)
                        {
                            vReturnCode = CEnumerator.ReturnCode.FAIL;
                            return vReturnCode;
                        }
                    }

                }
                #endregion
                if (oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"] != null && oDsInput.Tables["INPUT_SUBMITTAL_RECIPIENTS_ADD"].Rows.Count > 0)
                {

                    wlsSQL = new List<string>();
                    wlsParameters = new List<string>();
                    wlsParameters.Add(wiKeyValue.ToString());
                    wlsParameters.Add(moBaton.msLoginName.ToString());
                    // Runs DocumentModules query 18 with the new submittal id and the current
                    // login, with DISTINCT applied. Its rows supply the EMAIL_ADDRESS values that
                    // are offered to the address book.
                    wlsSQL.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DocumentModules, 18, wlsParameters), 0, ""));
                    wDsInput = _CDBManager.GetData(wlsSQL, false);

                    if (wDsInput != null && wDsInput.Tables.Count > 0 && wDsInput.Tables[0].Rows.Count > 0)
                    {

                        wDsInput1 = new System.Data.DataSet();
                        _CUtility = new CUtility(ref moBaton);
                        wDsInput1 = _CUtility.GetSchemaManageAddressBook();

                        // A single INPUT_MAIN row sets the address book's owner: the current user,
                        // filed under the Submittal sub-type.
                        wDr = wDsInput1.Tables["INPUT_MAIN"].NewRow();
                        wDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        wDr["OBJECT_TYPE"] = ((int)CEnumerator.Modules.User).ToString();
                        wDr["OBJECT_ID"] = moBaton.msLoginName;
                        wDr["OBJECT_SUB_TYPE"] = ((int)CEnumerator.Modules.Submittal).ToString();
                        wDsInput1.Tables["INPUT_MAIN"].Rows.Add(wDr);

                        for (int j = 0; j < wDsInput.Tables[0].Rows.Count; j++)
                        {
                            string wsEmailName = "";
                            string wsCompany = "";

                            // Only addresses that GetEmailName parses successfully are added. Name
                            // and company are filled only when non-empty, and the address only
                            // when it is not DBNull.
                            if (_CUtility.GetEmailName(wDsInput.Tables[0].Rows[j]["EMAIL_ADDRESS"].ToString(), ref wsEmailName, ref wsCompany) == CEnumerator.ReturnCode.SUCCESSFUL)
                            {
                                wDr = wDsInput1.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                wDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();

                                if (wDsInput.Tables[0].Rows[j]["EMAIL_ADDRESS"] != DBNull.Value)
                                    wDr["EMAIL_ADDRESS"] = wDsInput.Tables[0].Rows[j]["EMAIL_ADDRESS"].ToString();

                                if (wsEmailName.Length > 0)
                                    wDr["EMAIL_NAME"] = wsEmailName;
                                if (wsCompany.Length > 0)
                                    wDr["COMPANY"] = wsCompany;
                                wDsInput1.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(wDr);

                            }
                        }

                        // ManageAddressBook is called once, with all collected addresses, and only
                        // when there is at least one. Its outcome does not change vReturnCode.
                        if (wDsInput1.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                        {
                            _CUtility.ManageAddressBook(ref wDsInput1);
                        }
                    }
                }

                // Any step marked as non-fatal downgrades an otherwise successful run to
                // SUCCESSFUL_WITH_MESSAGE. The transaction is still committed in that case.
                if (bNonProcessInterrupt == true && bTransmittalFilesStatus != false)
                {

                    vReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;

                }
                else
                {
                    vReturnCode = CEnumerator.ReturnCode.SUCCESSFUL_WITH_MESSAGE;
                }


                // insert log
                if (wsRemarks.Length > 0)
                {
                    // A failed log write also downgrades the result to SUCCESSFUL_WITH_MESSAGE
                    // instead of failing the creation.
                    if (LogOperation(CEnumerator.LogOperations.TRANSMITTAL, wiKeyValue, wsRemarks) == CEnumerator.ReturnCode.FAIL)
                    {
                        vReturnCode = CEnumerator.ReturnCode.SUCCESSFUL_WITH_MESSAGE;
                    }
                }


            }
            catch (Exception exc)
            {
                wlsParameters = new System.Collections.Generic.List<string>();
                wlsParameters.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 1, wlsParameters), "", -1, -1, "");
            }
            finally
            {

                //End Transaction
                if (vReturnCode == CEnumerator.ReturnCode.SUCCESSFUL || vReturnCode == CEnumerator.ReturnCode.SUCCESSFUL_WITH_MESSAGE)
                {
                    // Commit or rollback is attempted only when BEGIN returned SUCCESSFUL.
                    // Clearing vDBTransaction before the call records that the transaction has
                    // been handled.
                    if (vDBTransaction == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        vDBTransaction = default(CEnumerator.ReturnCode);
                        // If the commit fails, the whole call becomes FAIL even though every
                        // earlier step succeeded.
                        if (_CDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.END) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            _CTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed", null);
                            vReturnCode = CEnumerator.ReturnCode.FAIL;
                        }
                    }
                }
                else
                {
                    if (vDBTransaction == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        vDBTransaction = default(CEnumerator.ReturnCode);
                        // If the rollback itself fails, the error is logged and the result stays
                        // FAIL.
                        if (_CDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            _CTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed", null);
                            vReturnCode = CEnumerator.ReturnCode.FAIL;
                        }
                    }
                }

                // Ends the diagnosis started at the top of the try block. It runs on every path,
                // including early returns and exceptions.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                _CDiagnostics = null;
                _CDBManager = null;
                _CTools = null;
                _CNumberGenerator = null;
                wDsInput = null;
                wDsInput1 = null;
                wDr = null;
                wDr1 = null;
                wlsParameters = null;
                wlsSQL = null;
                dtFiles = null;
                _CCustomProperties = null;
                _CDocument = null;
                _CUtility = null;
            }

            return vReturnCode;
        }
    }
}
