/*
 * Registers a submittal's file as a document and reads submittal data for display.
 * RegisterSubmittalFiles validates the input, then either copies the submittal file into a new
 * stored file and adds it as a document, or replaces an existing document with a temporary copy.
 * Both paths begin a database transaction just before the document call. The final SET update, the
 * inline commit and the rollback in finally all depend on the transaction flag eTrnReturn.
 * GetSubmittalDetails runs up to three queries for one submittal and names the result tables by
 * position, and GetSubmittalWorkspace builds a list query and a total-count query for one login's
 * workspace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// Returns I_Success when the file row is updated and any transaction begun here is
        /// committed. Returns I_Warning when that much is done but reading the reference number or
        /// file name, or logging, fails afterwards. Returns I_Failed on a validation, lookup,
        /// document or SQL failure. The INPUT_MAIN row of oDsInput may gain IDOC_ID and NEW_FILE_ID
        /// columns, and because the dataset is changed in place the caller sees them after return.
        /// </summary>
        public CEnumerator.ReturnCode RegisterSubmittalFiles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbmanager = null;
            CTools oLocalTools = null;
            // Starts as I_Failed, so every early return before the success point reports failure
            // and leads finally to roll back an open transaction.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.I_Failed;
            // Holds I_Success only after a successful Begin, and is reset to I_None once the
            // transaction is committed or rolled back, so finally acts only on a transaction still
            // open. It stays I_None when neither document table has rows, and the SQL update then
            // runs with no transaction begun here.
            CEnumerator.ReturnCode eTrnReturn = CEnumerator.ReturnCode.I_None;
            CDocument oDocument;
            DataSet oDsParam = null, oDsIdoc, oDsFileReplace, oDsSchemaIdoc = null, oDsOrigin = null;
            DataSet oDsExtAgencyTrnNo = null;
            DataRow oDr = null;
            List<string> sErrorList = null;
            List<string> sParam = null;
            List<string> sParam1 = null;
            string sLogMessage = string.Empty;
            // iIdocId starts at -1, and a value of 0 or less later means no IDOC_ID has been
            // produced yet and it must be looked up from DOC_INFO.
            int iSubmittalId = 0, iSubmittalFileId = -1, iFileId = -1, iIdocId = -1, iFileIdNew = -1, iGenoKey = -1, iDocOriginCode = -1;
            string sSubmittalRefNo = string.Empty, sOriginalName = string.Empty, sExtAgencyTrnNo = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSENTRYLOGGER);

                // A failed check returns before any database object or transaction is created.
                if (ValidateRegisterSubmittalFiles(oDsInput) == CEnumerator.ReturnCode.I_Failed)
                    return eReturn;
                                
                // TryParse writes 0 when the text is not an integer, so a blank or non-numeric
                // SUBMITTAL_FILE_ID or FILE_ID becomes 0 here, not the -1 the locals started with.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_FILE_ID"].ToString(), out iSubmittalFileId);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);              

                oDbmanager = new CDBManager(ref moBaton);
                oDocument = new CDocument(ref moBaton);

                //Input Params
                sParam = new List<string>();
                sParam.Add(iSubmittalId.ToString());                

                //To get the External Agency Transmission Number.
                oDsExtAgencyTrnNo = new DataSet();
                // The header query is cut down to the single column EXT_AGENCY_TRN_NO. If the
                // submittal has no header row, sExtAgencyTrnNo stays empty and the agency number
                // step in the replace branch is skipped.
                oDsExtAgencyTrnNo = oDbmanager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Submittals, (int)CEnumerator.Submittal.SubmittalQueries.GetSubmittalHeader, sParam), "EXT_AGENCY_TRN_NO"));
                if (oDsExtAgencyTrnNo != null && oDsExtAgencyTrnNo.Tables.Count > 0 && oDsExtAgencyTrnNo.Tables[0].Rows.Count > 0)
                {
                    sExtAgencyTrnNo = oDsExtAgencyTrnNo.Tables[0].Rows[0]["EXT_AGENCY_TRN_NO"].ToString();
                }
                

                // INPUT_DOC_DETAILS and INPUT_REPLACE_FILE_DETAILS are both read by name, so the
                // input must carry them; a missing table throws and ends in the catch block. The
                // replace branch runs only when INPUT_DOC_DETAILS is empty. When both tables are
                // empty, no document work or transaction happens and FILE_ID from INPUT_MAIN is
                // used as given.
                if (oDsInput.Tables["INPUT_DOC_DETAILS"].Rows.Count > 0)
                {
                    // Copies the stored file identified by SUBMITTAL_FILE_ID on the current server
                    // into a new file id. This runs before the transaction is begun.
                    if (oDocument.CopyVaultToVault(iSubmittalFileId, moBaton.iServerId, ref iFileIdNew, CEnumerator.Document.DocumentType.DOCUMENT) != CEnumerator.ReturnCode.I_Success)
                        return eReturn;

                    //Newly generated FILE_ID will be mapped to the FILE_ID of the Add Document Schema 
                    oDsInput.Tables["INPUT_DOC_DETAILS"].Rows[0]["FILE_ID"] = iFileIdNew;

                    // Works on a copy so that the caller's INPUT_MAIN survives for the column
                    // writes below. INPUT_MAIN must be removed before the rename, because a
                    // DataSet rejects two tables with the same name. After the swap, the document
                    // details sit in INPUT_MAIN, which is the table the results are read back
                    // from.
                    oDsIdoc = oDsInput.Copy();
                    oDsIdoc.Tables.Remove("INPUT_MAIN");
                    oDsIdoc.Tables["INPUT_DOC_DETAILS"].TableName = "INPUT_MAIN";
                    
                    //Begin Transaction
                    eTrnReturn = oDbmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.I_Begin);
                    // If Begin fails, no transaction is open and eTrnReturn is I_Failed rather
                    // than I_Success, so finally attempts no rollback.
                    if (eTrnReturn == CEnumerator.ReturnCode.I_Failed)
                        return CEnumerator.ReturnCode.I_Failed;

                    // oDsIdoc is passed by ref, and FILE_ID and IDOC_ID are read from its
                    // INPUT_MAIN row afterwards. A failure here returns I_Failed with the
                    // transaction open, so finally rolls it back.
                    if (oDocument.AddDocument(ref oDsIdoc) != CEnumerator.ReturnCode.I_Success)
                        return eReturn;

                    // iFileId is replaced by the FILE_ID left in the row after AddDocument; before
                    // the call that row held the new copy's id written above.
                    Int32.TryParse(oDsIdoc.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
                    Int32.TryParse(oDsIdoc.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIdocId);                    

                    //Inserting FILE_ID and IDOC_ID in oDsInput which will be used to update the SUBMITTAL_FILE
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("IDOC_ID", typeof(int));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] = iIdocId;

                    //Inserting NEW_FILE_ID in oDsInput which will be used to update the SUBMITTAL_FILE
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_FILE_ID"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_FILE_ID", typeof(int));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"] = iFileId;


                }
                else if (oDsInput.Tables["INPUT_REPLACE_FILE_DETAILS"].Rows.Count > 0)
                {
                    string sTempFileUrl = string.Empty;
                    // CopyFromVault fills sTempFileUrl with the location of a copy of the current
                    // submittal file, and that location goes to Replace through the TEMP_FILE_URL
                    // column.
                    if (oDocument.CopyFromVault(iSubmittalFileId, moBaton.iServerId, ref sTempFileUrl) != CEnumerator.ReturnCode.I_Success)
                        return eReturn;

                    oDsFileReplace = oDsInput.Copy();

                    //Add TEMP_FILE_URL coloumn for ReplaceFile                    
                    if (!oDsFileReplace.Tables["INPUT_REPLACE_FILE_DETAILS"].Columns.Contains("TEMP_FILE_URL"))
                        oDsFileReplace.Tables["INPUT_REPLACE_FILE_DETAILS"].Columns.Add("TEMP_FILE_URL");
                    oDsFileReplace.Tables["INPUT_REPLACE_FILE_DETAILS"].Rows[0]["TEMP_FILE_URL"] = sTempFileUrl;

                    // Same swap as in the add branch: the copy's INPUT_MAIN is dropped first, then
                    // the replace details are renamed so that they are read as INPUT_MAIN.
                    oDsFileReplace.Tables.Remove("INPUT_MAIN");
                    oDsFileReplace.Tables["INPUT_REPLACE_FILE_DETAILS"].TableName = "INPUT_MAIN";
                    
                    //Begin Transaction
                    eTrnReturn = oDbmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.I_Begin);
                    if (eTrnReturn == CEnumerator.ReturnCode.I_Failed)
                        return CEnumerator.ReturnCode.I_Failed;

                    // A DataSet is a reference type, so the NEW_FILE_ID read on the next line
                    // comes from the same row object that Replace received. A failure returns
                    // I_Failed with the transaction open, which finally rolls back.
                    if (oDocument.Replace(oDsFileReplace) != CEnumerator.ReturnCode.I_Success)
                        return eReturn;

                    // iFileId now holds the replacement's file id; an empty value parses to 0,
                    // which the id check below rejects.
                    Int32.TryParse(oDsFileReplace.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"].ToString(), out iFileId);

                    //Inserting NEW_FILE_ID in oDsInput which will be used to update the SUBMITTAL_FILE
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NEW_FILE_ID"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("NEW_FILE_ID", typeof(int));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"] = iFileId;

                    // In this branch iIdocId is still its -1 initializer, so the block runs
                    // whenever Replace yields a positive file id. It fetches that file's IDOC_ID
                    // and GENO_KEY.
                    if (iFileId > 0 && iIdocId <= 0) 
                    {
                        //Parameters 
                        sParam = new List<string>();
                        sParam.Add(iFileId.ToString());

                        //To Get IDOC_ID and GENO_KEY of the NEW_FILE_ID (i.e NEW IDOC)
                        sParam1 = new List<string>();
                        sParam1.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Documents, (int)CEnumerator.Document.DocumentQueries.GetFileIndexDetails, sParam), "IDOC_ID,GENO_KEY"));

                        oDsOrigin = new DataSet();
                        oDsOrigin = oDbmanager.GetData(sParam1);
                        // With no index row, iIdocId stays -1 and is looked up from DOC_INFO after
                        // the branch instead.
                        if (oDsOrigin != null && oDsOrigin.Tables.Count > 0 && oDsOrigin.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDsOrigin.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIdocId);
                            Int32.TryParse(oDsOrigin.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                            //To Get DOC_ORIGIN_CODE using GENO_KEY
                            oDsParam = new DataSet();
                            CSQLManager.MakeParm(ref oDsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.V_INTEGER, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                            // A failed DOC_ORIGIN_CODE read adds a record-not-found message and
                            // returns I_Failed, so finally rolls back the open transaction.
                            if (oDbmanager.GetFieldValue<int>("DP_LEVEL_DOC", "DOC_ORIGIN_CODE", ref iDocOriginCode, oDsParam) == CEnumerator.ReturnCode.I_Failed)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTS, (int)CEnumerator.Document.DocumentMsg.RecordNotFound), "", -1, -1, "", 1);
                                return eReturn;
                            }

                            //Add RFA/Item Number Manually.
                            if (iDocOriginCode == 1 && sExtAgencyTrnNo.ToString().Length > 0)
                            {
                                //If Document is External agency(iOriginCode=1), Add RFA/Item Number Schema.
                                oDsSchemaIdoc = new DataSet();
                                // Starts from the empty update schema and adds one INPUT_MAIN row
                                // that uses the new IDOC_ID as both PROCESS_ID and IDOC_ID.
                                oDsSchemaIdoc = oDocument.GetSchemaUpdateDocument();
                                oDr = oDsSchemaIdoc.Tables["INPUT_MAIN"].NewRow();
                                oDr["PROCESS_ID"] = iIdocId;
                                oDr["IDOC_ID"] = iIdocId;
                                // Rows[0] of the header result is safe to read here, because a
                                // non-empty sExtAgencyTrnNo means the header query returned a row.
                                oDr["EXT_AGENCY_TRN_NO"] = oDsExtAgencyTrnNo.Tables[0].Rows[0]["EXT_AGENCY_TRN_NO"];
                                oDsSchemaIdoc.Tables["INPUT_MAIN"].Rows.Add(oDr);
                                                                
                                // A failed update returns I_Failed, and finally rolls back the
                                // open transaction.
                                if (oDocument.UpdateDocument(oDsSchemaIdoc) != CEnumerator.ReturnCode.I_Success)
                                    return eReturn;
                            }
                        }
                    }
                }

                //File Id cannot be 0 or negative
                if (iFileId <= 0)
                {
                    // This message is reached, for example, with iFileId 0 when neither document
                    // table has rows and INPUT_MAIN's FILE_ID is blank.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalMsg.AddFileToDatabaseFailed), "", -1, -1, "", 1);
                    return eReturn;
                }
                //iIdocId cannot be 0 or negative
                if (iIdocId <= 0)
                {
                    //Get IDOC_ID
                    oDsParam = new DataSet();
                    // Looks up IDOC_ID in DOC_INFO by the resolved file id. A failed lookup
                    // returns I_Failed without adding a message here.
                    CSQLManager.MakeParm(ref oDsParam, "FILE_ID", CEnumerator.DBManager.DataTypes.V_INTEGER, iFileId.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                    if (oDbmanager.GetFieldValue<int>("DOC_INFO", "IDOC_ID", ref iIdocId, oDsParam) == CEnumerator.ReturnCode.I_Failed)
                    {
                        return eReturn;
                    }
                }

                // oLocalTools exists only from here on, which is why the rollback path in finally
                // creates one when it is still null.
                oLocalTools = new CTools(ref moBaton);

                // Builds the SET list for the registration from the current login, the current
                // date and time in the database date-time format, and the resolved file and IDOC
                // ids.
                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.V_STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.V_EQUAL);
                CSQLManager.MakeParm(ref oDsParam, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.V_DATETIME, oLocalTools.GetDate(CEnumerator.TimeAccuracy.C_DATETIMEACCURACYTIME, true, CEnumerator.Utilities.CustomDateFormat.SendDbDateTimeFormat), CEnumerator.DBManager.DBOperators.V_EQUAL);
                CSQLManager.MakeParm(ref oDsParam, "FILE_ID", CEnumerator.DBManager.DataTypes.V_INTEGER, iFileId.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                CSQLManager.MakeParm(ref oDsParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.V_INTEGER, iIdocId.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                //Input Params
                sParam = new List<string>();
                // GetSQL receives the SET statement, which is built with the client time zone,
                // followed by SUBMITTAL_ID and SUBMITTAL_FILE_ID, in that order.
                sParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParam));
                sParam.Add(iSubmittalId.ToString());
                sParam.Add(iSubmittalFileId.ToString());

                sParam1 = new List<string>();
                sParam1.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittals, (int)CEnumerator.Submittal.SubmittalQueries.RegisterSubmittalFiles, sParam));

                // A failed update returns I_Failed, and if a transaction was begun above, finally
                // rolls it back.
                if (oDbmanager.ExecuteSQL(sParam1) == CEnumerator.ReturnCode.I_Failed)
                {
                    return eReturn;
                }

                //Commit
                if (eTrnReturn == CEnumerator.ReturnCode.I_Success)
                {
                    // The flag is reset before committing, so finally neither commits again nor
                    // rolls back. A failed commit is logged and returns I_Failed.
                    eTrnReturn = CEnumerator.ReturnCode.I_None;
                    if (oDbmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.I_Commit) != CEnumerator.ReturnCode.I_Success)
                    {
                        oLocalTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed");
                        return eReturn;
                    }
                }

                // The registration is done at this point, so later failures only downgrade the
                // result to I_Warning and never undo the update.
                eReturn = CEnumerator.ReturnCode.I_Success;


                //To Get the Substitutal Ref No
                oDsParam = new DataSet();
                CSQLManager.MakeParm(ref oDsParam, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.V_INTEGER, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                if (oDbmanager.GetFieldValue<string>("SUBMITTAL_MST", "SUBMITTAL_REF_NO", ref sSubmittalRefNo, oDsParam) != CEnumerator.ReturnCode.I_Success)
                {
                    eReturn = CEnumerator.ReturnCode.I_Warning;
                    return eReturn;
                }

                // To get the Orginal Name
                oDsParam = new DataSet();
                // The original name is looked up in FILE_INDEX with the submittal's old file id,
                // not with the new file id.
                CSQLManager.MakeParm(ref oDsParam, "FILE_ID", CEnumerator.DBManager.DataTypes.V_INTEGER, iSubmittalFileId.ToString(), CEnumerator.DBManager.DBOperators.V_EQUAL);
                if (oDbmanager.GetFieldValue<string>("FILE_INDEX", "ORIGINAL_F_NAME", ref sOriginalName, oDsParam) != CEnumerator.ReturnCode.I_Success)
                {
                    eReturn = CEnumerator.ReturnCode.I_Warning;
                    return eReturn;
                }

                // For example, file 'plan.pdf' on submittal 'SM-0012' gives: Submittal file
                // 'plan.pdf' of Submittal 'SM-0012' is registered.
                sLogMessage = "Submittal file '" + sOriginalName + "' of Submittal '" + sSubmittalRefNo + "' is registered.";


                if (LogOperation(Wrench_Shared.CEnumerator.LogOperations.FileRegistration, iSubmittalId, sLogMessage) == CEnumerator.ReturnCode.I_Failed)
                {
                    eReturn = CEnumerator.ReturnCode.I_Warning;
                    return eReturn;
                }
            }
            catch (Exception e)
            {
                // eReturn keeps the value it held when the exception was thrown. Before the
                // success point that value is I_Failed, so finally rolls back an open transaction.
                sErrorList = new List<string>();
                sErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalMsg.Exception, sErrorList), "", -1, -1, "", 1);
            }
            finally
            {
                // I_Success and I_Warning commit a transaction that is still open; any other
                // result rolls it back.
                if (eReturn == CEnumerator.ReturnCode.I_Success || eReturn == CEnumerator.ReturnCode.I_Warning)
                {
                    if (eTrnReturn == CEnumerator.ReturnCode.I_Success)
                    {
                        eTrnReturn = CEnumerator.ReturnCode.I_None;
                        if (oDbmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.I_Commit) != CEnumerator.ReturnCode.I_Success)
                        {
                            oLocalTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed");
                            eReturn = CEnumerator.ReturnCode.I_Failed;
                        }
                    }
                }
                else
                {
                    if (eTrnReturn == CEnumerator.ReturnCode.I_Success)
                    {
                        eTrnReturn = CEnumerator.ReturnCode.I_None;
                        //Rollback
                        if (oDbmanager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.I_Rollback) != CEnumerator.ReturnCode.I_Success)
                        {
                            // Rollback can be reached before oLocalTools is created, so it is
                            // created here to log the failure.
                            if (oLocalTools == null)
                                oLocalTools = new CTools(ref moBaton);
                            oLocalTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed");
                            eReturn = CEnumerator.ReturnCode.I_Failed;
                        }
                    }
                }
                
                // The exit diagnostic runs on every path, including early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSEXITLOGGER);
                oDiag = null;
                oDbmanager = null;
                oLocalTools = null;
                oDsParam = null;
                sErrorList = null;
                sParam = null;
                sParam1 = null;
                oDsExtAgencyTrnNo = null;
                oDsSchemaIdoc = null;
                oDr = null;
                oDocument = null;
                oDsOrigin = null;
                oDsFileReplace = null;
                oDsIdoc = null;
            }
            return eReturn;
        }

        /// <summary>
        /// Fills oDsSubmittalProperties with the requested parts of one submittal, each part in a
        /// table named after it. A null or empty property list requests all three parts.
        /// </summary>
        public CEnumerator.ReturnCode GetSubmittalDetails(int iSubmittalId, ref DataSet oDsSubmittalProperties, List<CEnumerator.Submittal.SubmittalProperties> eSubmittalProperties = null)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbmanager = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.I_Failed;
            List<string> sParam = null;
            List<string> sErrorList = null;
            bool bAllParam = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSENTRYLOGGER);

                // Only negative ids are rejected; 0 passes and is sent to the queries.
                if (iSubmittalId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTS, (int)CEnumerator.Document.DocumentMsg.IdocIdNotFound), "", -1, -1, "", 1);
                    return eReturn;
                }

                if (eSubmittalProperties == null || eSubmittalProperties.Count <= 0)
                {
                    bAllParam = true;
                }

                oDbmanager = new CDBManager(ref moBaton);
                sParam = new List<string>();
                sParam.Add(iSubmittalId.ToString());

                // sqlList and dsRenameTable grow in step, so index i of one names the result of
                // index i of the other. The order comes from these if blocks, not from the
                // caller's list: requesting RecipientDetails then SubmittalHeader gives
                // SUBMITTAL_HEADER then RECIPIENT_DETAILS.
                List<string> sqlList = new List<string>();
                List<string> dsRenameTable = new List<string>();

                if (bAllParam || eSubmittalProperties.Contains(CEnumerator.Submittal.SubmittalProperties.SubmittalHeader))
                {
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittals, (int)CEnumerator.Submittal.SubmittalQueries.GetSubmittalHeader, sParam));

                    dsRenameTable.Add("SUBMITTAL_HEADER");
                }

                if (bAllParam || eSubmittalProperties.Contains(CEnumerator.Submittal.SubmittalProperties.fileDetails))
                {
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittals, (int)CEnumerator.Submittal.SubmittalQueries.GetFileDetails, sParam));

                    dsRenameTable.Add("FILE_DETAILS");
                }

                if (bAllParam || eSubmittalProperties.Contains(CEnumerator.Submittal.SubmittalProperties.RecipientDetails))
                {
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittals, (int)CEnumerator.Submittal.SubmittalQueries.GetRecipientDetails, sParam));

                    dsRenameTable.Add("RECIPIENT_DETAILS");
                }

                // The ref parameter is assigned before the check, so on the failure below the
                // caller still holds whatever GetData returned.
                oDsSubmittalProperties = oDbmanager.GetData(sqlList);

                // Fewer tables than queries means a part is missing, and the call fails. Any extra
                // tables keep their default names.
                if (oDsSubmittalProperties == null || oDsSubmittalProperties.Tables.Count < dsRenameTable.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalMsg.GetSubmittalDetailsFailed), "", -1, -1, "", 1);
                    return eReturn;
                }

                // Names are assigned by position, matching the order in which the queries were
                // added.
                for (int i = 0; i < dsRenameTable.Count; i++)
                {
                    oDsSubmittalProperties.Tables[i].TableName = dsRenameTable[i];
                }

                eReturn = CEnumerator.ReturnCode.I_Success;
            }
            catch (Exception e)
            {
                sErrorList = new List<string>();
                sErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AUTOMAIL, (int)CEnumerator.Common.CommonMsg.Exception, sErrorList), "", -1, -1, "", 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSEXITLOGGER);
                oDiag = null;
                oDbmanager = null;
                sParam = null;
                sErrorList = null;
            }
            return eReturn;
        }

        /// <summary>
        /// Returns I_Success when GetData yields at least one table. As built below, table 0 holds
        /// the listed submittals and table 1 holds the total count.
        /// </summary>
        public CEnumerator.ReturnCode GetSubmittalWorkspace(string sLoginName, int iRowCount, string sFieldList, string sFilterCondition, ref DataSet oDsWorkspace)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.I_Failed;

            DataSet oDS = null;
            List<string> sParam = null;
            List<string> sProName = null;
            List<string> sErrorList = null;
            string sCount = string.Empty;
            string sOrder = string.Empty;
            string sSecurityChar = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSENTRYLOGGER);

                // A null sLoginName throws here and ends in the catch block; an empty one adds a
                // login-name message and fails.
                if (sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalMsg.LoginNameNotFound), "", -1, -1, "", 1);
                    return eReturn;
                }

                sOrder = "";
                // A positive iRowCount limits the list to that many submittals, newest
                // SUBMITTED_ON first; for example, 50 gives TOP 50 with ORDER BY SUBMITTED_ON
                // DESC. A value of 0 or less leaves both strings empty, so all rows come back with
                // no ordering clause.
                if (iRowCount > 0)
                {
                    sCount = "TOP " + iRowCount;
                    sOrder = "ORDER BY SUBMITTED_ON DESC";
                }


                //Get Unique security charcter search                
                sParam = new List<string>();
                sParam.Add(((int)CEnumerator.Submittal.Submittals.SUBMITTALS).ToString());

                sProName = new List<string>();
                sProName.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)CEnumerator.Document.DocumentQueries.GetUniqueColumnValues, sParam));

                oDS = new DataSet();
                oDbManager = new CDBManager(ref moBaton);
                oDS = oDbManager.GetData(sProName);

                // CHAR_LIST is given a leading comma so that it can be appended to a
                // comma-separated field list; a list value X becomes ,X. An empty CHAR_LIST leaves
                // sSecurityChar empty.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0 && oDS.Tables[0].Rows[0]["CHAR_LIST"].ToString().Length > 0)
                {
                    sSecurityChar = oDS.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    if (sSecurityChar.Length > 0)
                    {
                        sSecurityChar = "," + sSecurityChar;
                    }
                }

                // The default field list includes the security columns. A caller-supplied list is
                // used as given, although the security columns still go to the query as its fourth
                // value.
                if (sFieldList.Length == 0)
                {
                    sFieldList = @"SUBMITTAL_ID,SUBMITTAL_REF_NO,SUBMITTAL_DESC,ORDER_NO,ORDER_ID,CREATED_BY,CREATED_ON,SUBMITTED_BY,
                    SUBMITTED_ON,REPORT_FILE_ID,EXT_AGENCY_TRN_NO,LAST_EDITED_BY,LAST_EDITED_ON,TRANS_DESC,OPERATION_TYPE" + sSecurityChar;
                }

                // A filter without a leading WHERE is treated as extra AND conditions, so AND
                // SUBMITTED_BY = 'x' becomes WHERE 1=1 AND SUBMITTED_BY = 'x'. An empty filter
                // adds nothing.
                if (sFilterCondition.Trim().Length > 0 && !sFilterCondition.StartsWith("WHERE"))
                {
                    sFilterCondition = "WHERE 1=1 " + sFilterCondition;
                }

                //Datatable DS[0] for getting paginated data.
                sParam = new List<string>();
                // GetSQL receives four values in this order: the TOP clause, the login name, the
                // ORDER BY clause, then the security columns or an empty string, which keeps the
                // count at four.
                sParam.Add(sCount);
                sParam.Add(sLoginName);
                sParam.Add(sOrder);
                if (sSecurityChar.Length > 0)
                {
                    sParam.Add(sSecurityChar);
                }
                else
                {
                    sParam.Add(string.Empty);
                }

                sProName = new List<string>();
                // FilterFields trims the select list first, the filter is appended after it, and
                // MakeDistinct wraps the whole text.
                sProName.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalQueries.GetSubmittalWorkspace, sParam), sFieldList) + " " + sFilterCondition));

                //Datatable DS[1] for getting total filter count.
                sParam = new List<string>();
                sParam.Add(sLoginName);
                // The count query gets only the login name, so TOP does not apply and the total
                // covers every row that matches the filter.
                sProName.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalQueries.GetSubmittalWorkspaceForTotalCount, sParam), "COUNT(1) TOTAL_COUNT") + " " + sFilterCondition);

                oDsWorkspace = new DataSet();
                oDsWorkspace = oDbManager.GetData(sProName);

                // A result holding only the list table still counts as success.
                if (oDsWorkspace != null && oDsWorkspace.Tables.Count > 0)
                {
                    eReturn = CEnumerator.ReturnCode.I_Success;
                }
            }
            catch (Exception e)
            {
                sErrorList = new List<string>();
                sErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUBMITTALS, (int)CEnumerator.Submittal.SubmittalMsg.Exception, sErrorList), "", -1, -1, "", 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.C_CLSEXITLOGGER);
                oDiag = null;
                oDbManager = null;
                oDS = null;
                sProName = null;
                sErrorList = null;
                sParam = null;
            }
            return eReturn;
        }
    }
}
