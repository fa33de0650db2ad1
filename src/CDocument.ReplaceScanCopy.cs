/*
 * Handles replacing a document's stored file with a scanned copy, plus two lookups run against the
 * SQL bank. ReplaceScanCopy is the entry point: it reads FILE_ID from the first INPUT_MAIN row and
 * calls ValidatReplaceScanCopy. That method runs ValidateDataReplaceScanCopy and then checks that
 * the document exists and is not checked out. ReplaceScanCopy then marks the file checked out,
 * hands the input to Checkin as an UploadRevision, and logs the activity for some document types.
 * If Checkin fails, it clears the check-out fields again. GetSchemaReplaceScanCopy builds the
 * empty INPUT_MAIN table that callers fill in, and most failures are reported as messages on
 * moBaton with a Failure return code.
 */
using Newtonsoft.Json;
using System;
using WrenchBase = Wrench_Shared;
using WrenchDB = Wrench_Utilities;
using DC = Wrench_DataContract;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using FileKey = Wrench_Shared.CEnumerator.Document.FileKey;
using FileVersion = Wrench_Shared.CEnumerator.Document.FileVersion;
using Document = Wrench_Shared.CEnumerator.Document;
using FromSource = Wrench_Shared.CEnumerator.Document.FromSource;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using Newtonsoft;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CDocument
    {
        //Process to Get File Origin Details
        public CEnumerator.ReturnCode GetFileOriginDetails(Int32 iFileID, ref DataSet oDsFileOriginDetails)
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);
            WrenchDB.CDBManager objCDBManager = null;
            // The result starts as Failure, so every early return and the catch block report
            // failure without setting it again.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            List<string> lstMessageAugments = null;
            List<string> lstQueryParams = null;
            List<string> lstTableNames = null;
            List<DC.Utilities.SQL> lstSQL = null;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Only negative IDs are refused here; zero passes and reaches the query.
                if (iFileID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                    return enReturn;
                }
                objCDBManager = new WrenchDB.CDBManager(ref moBaton);

                lstTableNames = new List<string>();
                lstSQL = new List<DC.Utilities.SQL>();

                lstQueryParams = new List<string>();
                // The file ID is the only positional parameter of the bank query, passed as text.
                lstQueryParams.Add(iFileID.ToString());
                // The query text comes from the SQL bank by its BizLogic id, and the parameter
                // list travels beside it for CDBManager to apply.
                lstSQL.Add(new DC.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLBank.BizLogic.GetFileOriginDetails), Parameter = lstQueryParams });
                // One table name is recorded per query, so the list's count is the number of
                // result tables the check below expects.
                lstTableNames.Add(WrenchBase.CEnumerator.Document.ResultSetTable.FILE_ORIGIN.ToString());

                // The caller's dataset passed by ref is replaced by whatever GetData returns,
                // including null.
                oDsFileOriginDetails = objCDBManager.GetData(lstSQL);


                // With one query, a null result or a dataset with zero tables fails here; the
                // caller still receives that partial or null dataset through the ref parameter.
                if (oDsFileOriginDetails == null || oDsFileOriginDetails.Tables.Count < lstTableNames.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.UnableToRetrieveData));
                    return enReturn;
                }

                // Renaming the first table to FILE_ORIGIN lets callers read it by name instead of
                // by position.
                oDsFileOriginDetails.Tables[0].TableName = lstTableNames[0];

                enReturn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception Ex)
            {
                // The exception text is added to the message as an augment; the exception is not
                // rethrown, so the caller only sees Failure.
                lstMessageAugments = new List<string>();
                lstMessageAugments.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.Exception, lstMessageAugments));
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so entry and exit
                // diagnosis calls always pair up.
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                objCommonFunctions = null;
                objCDBManager = null;
                lstTableNames = null;
                lstQueryParams = null;
                lstMessageAugments = null;
            }

            return enReturn;
        }

        public DataSet GetSchemaReplaceScanCopy()
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);

            DataSet odsInput = null;
            DataTable odtInput = null;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // CTools supplies AddInputDataColumn, which creates each typed column on the table
                // passed by ref.
                WrenchDB.CTools objWrenchTools = new WrenchDB.CTools(ref moBaton);

                odtInput = new DataTable();
                odsInput = new DataSet();

                // The name must equal Document.InputTables.INPUT_MAIN.ToString(), which is the
                // name the validators and ReplaceScanCopy look up.
                odtInput.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column given true for the fifth argument, and it is also
                // the column made primary key below.
                objWrenchTools.AddInputDataColumn(ref odtInput, "PROCESS_ID", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, true);
                objWrenchTools.AddInputDataColumn(ref odtInput, "FILE_ID", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, false, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "REV_NO_INDEX", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "USER_REV_NO_INDEX", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "USER_REV_NO_VALUE", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "TEMP_FILE_URL", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "COMMENTS", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "SOURCE_LOCATION", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "FILE_COMPOSITION", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "ORIGINAL_F_NAME", WrenchBase.CEnumerator.DBManager.DataTypes.Text, false, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "FILE_LAST_MODIFIED_ON", WrenchBase.CEnumerator.DBManager.DataTypes.DateTime, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "IS_PUBLISHED", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "FILE_TYPE", WrenchBase.CEnumerator.DBManager.DataTypes.Text, false, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "IS_ENCRYPTED", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "NEW_FILE_ID", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "MANAGE_PRESERVED_FILE", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "LCS_CODE", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "USER_REV_SERIES_ID", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "REV_NO_VALUE", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false);
                objWrenchTools.AddInputDataColumn(ref odtInput, "REV_REQUIRED", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, true, false);
                // USER_REV_NO_STATUS is the only column given a non-null extra argument, "0".
                objWrenchTools.AddInputDataColumn(ref odtInput, "USER_REV_NO_STATUS", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, false, false, "0");
                // The four GPS columns are added to the schema, but they are not in the column
                // list that ValidateDataReplaceScanCopy passes to the table checker.
                objWrenchTools.AddInputDataColumn(ref odtInput, "GPS_LATITUDE", WrenchBase.CEnumerator.DBManager.DataTypes.DecimalID, true, false, null);
                objWrenchTools.AddInputDataColumn(ref odtInput, "GPS_LONGITUDE", WrenchBase.CEnumerator.DBManager.DataTypes.DecimalID, true, false, null);
                objWrenchTools.AddInputDataColumn(ref odtInput, "GPS_ALTITUDE", WrenchBase.CEnumerator.DBManager.DataTypes.Float, true, false, null);
                objWrenchTools.AddInputDataColumn(ref odtInput, "GPS_LOCATION", WrenchBase.CEnumerator.DBManager.DataTypes.Text, true, false, null);

                // The table is added to the dataset first, and the key is then set through the
                // dataset's table lookup.
                odsInput.Tables.Add(odtInput);

                // With PROCESS_ID as primary key, the DataTable rejects a row whose PROCESS_ID is
                // null or repeats another row's value when that row is added.
                odsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }

            finally
            {
                // There is no catch block, so an exception from column creation reaches the caller
                // after this exit diagnosis runs.
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                objCommonFunctions = null;
                odtInput = null;
            }

            return odsInput;
        }

        private CEnumerator.ReturnCode ValidateDataReplaceScanCopy(DataSet oDsInput)
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            string sInputMandatoryTableColumns = string.Empty;
            string sInputTable = string.Empty;
            string sInputTableColumnNames = string.Empty;
            List<CMessage> lstMessages = null;
            List<string> lstMessageAugments = null;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // A null dataset gets the InputNotSpecified message and leaves the result at
                // Failure.
                if (oDsInput != null)
                {
                    // The table checker writes its messages into this local list; the finally
                    // block moves them onto moBaton.
                    lstMessages = new List<CMessage>();

                    // A dataset with no tables is reported with a Utilities-module message rather
                    // than a BizLogic one.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.MessageBank.Utilities.NoTableExistsInInputDataset));
                        return enReturn;
                    }

                    // Validate input parameters
                    WrenchDB.CTools objCommonFunctionsTools = new WrenchDB.CTools(ref moBaton);

                    sInputTable = CEnumerator.Document.InputTables.INPUT_MAIN.ToString();
                    // The comma-separated list names the 21 columns the checker accepts for
                    // INPUT_MAIN.
                    sInputTableColumnNames = "PROCESS_ID,FILE_ID,REV_NO_INDEX,USER_REV_NO_INDEX,USER_REV_NO_VALUE," +
                        "TEMP_FILE_URL,COMMENTS,SOURCE_LOCATION,FILE_COMPOSITION,ORIGINAL_F_NAME,FILE_LAST_MODIFIED_ON," +
                        "IS_PUBLISHED,FILE_TYPE,IS_ENCRYPTED,NEW_FILE_ID,MANAGE_PRESERVED_FILE,LCS_CODE,USER_REV_SERIES_ID," +
                        "REV_NO_VALUE,REV_REQUIRED,USER_REV_NO_STATUS";
                    // Only these three columns are required to carry values; the others in the
                    // list may be left empty.
                    sInputMandatoryTableColumns = "PROCESS_ID,FILE_ID,ORIGINAL_F_NAME";

                    // The checker returns a bool, and only true turns the result into Success; the
                    // dataset and message list are passed by ref, and the last argument is null.
                    if (objCommonFunctionsTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref lstMessages, ref oDsInput, sInputTable, sInputTableColumnNames, sInputMandatoryTableColumns, null))
                    {
                        enReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.InputNotSpecified));
                }

            }
            catch (Exception Ex)
            {
                lstMessageAugments = new List<string>();
                lstMessageAugments.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.Exception, lstMessageAugments));
            }
            finally
            {
                // Copying the messages here means checker messages reach moBaton on every path,
                // including when an exception is caught.
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }

                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                lstMessageAugments = null;
                lstMessages = null;
                objCommonFunctions = null;
            }

            return enReturn;
        }

        /// <summary>
        /// To validate replacing the scanned copy
        /// </summary>
        private CEnumerator.ReturnCode ValidatReplaceScanCopy(DataSet oDsInput)
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            WrenchDB.CDBManager objCDBManager = null;
            DataTable dtFileProperties = null;
            List<string> lstMessageAugments = null;
            // Holds FILE_ID parsed from the first input row; it stays 0 if parsing fails, but that
            // case returns before the ID is used.
            int iDocId = 0;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                objCDBManager = new WrenchDB.CDBManager(ref moBaton);

                // Only the first INPUT_MAIN row is read; a missing table, an empty table, or a
                // FILE_ID that does not parse as Int32 (for example "abc", or DBNull, whose
                // ToString is empty) all give InputNotSpecified.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(Document.InputTables.INPUT_MAIN.ToString()) ||
                   oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Rows.Count < 1 ||
                   !Int32.TryParse(oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Rows[0][Document.InputColumns.FILE_ID.ToString()].ToString(), out iDocId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.InputNotSpecified));
                    return enReturn;
                }

                // The callee has already recorded its own messages, so a failure here just returns
                // Failure.
                if (ValidateDataReplaceScanCopy(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return enReturn;
                }


                // lstMessageAugments is still null at this point, so the message is built without
                // augments.
                if (!IsFileExists(iDocId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.DocumentDoesNotExist, lstMessageAugments));
                    return enReturn;
                }

                dtFileProperties = new DataTable();

                DataSet dsParams = new DataSet();
                // A null table is treated as a processing failure, and an empty table as a missing
                // document.
                dtFileProperties = GetFileProperties(iDocId);
                if (dtFileProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.UnableToProcessRequest));
                    return enReturn;
                }
                else if (dtFileProperties.Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.DocumentDoesNotExist));
                    return enReturn;
                }

                // IS_CHECKEDOUT is compared as text, so only a value whose string form is exactly
                // "1" blocks the replacement; 0, DBNull and any other value pass.
                if (dtFileProperties.Rows[0]["IS_CHECKEDOUT"].ToString().Equals("1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.UnableToPerformRequestedOperationBecauseTheDocumentIsCheckedOut));
                    return enReturn;
                }

                // Success is reached only after the input, schema, existence, property and
                // check-out checks have all passed.
                enReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                lstMessageAugments = new List<string>();
                lstMessageAugments.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.Exception, lstMessageAugments));
            }
            finally
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                objCommonFunctions = null;
                dtFileProperties = null;
                lstMessageAugments = null;
            }

            return enReturn;
        }

        /// <summary>
        /// Process to Replace Scan Copy file
        /// </summary>
        /// <returns>
        /// Success or Failure
        /// </returns>
        public CEnumerator.ReturnCode ReplaceScanCopy(DataSet oDsInput)
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);
            WrenchDB.CDBManager objCDBManager = null;
            WrenchDB.CTools objCommonFunctionsTools = null;
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;
            // This default matters only until the real type is read from the file properties after
            // Checkin.
            Wrench_Shared.CEnumerator.Document.DocumentType enDocumentType = Wrench_Shared.CEnumerator.Document.DocumentType.UploadDocument;
            DataSet odsParams = null;
            DataTable dtFileProperties = null;
            List<string> lstMessageAugments = null;
            List<string> lstQueryParams = null;
            int iDocumentId = 0;
            int iInteralRevNo = 0;
            int iInternalRevSeq = 0;
            int iFileId = 0;
            string sQuery = String.Empty;
            string sSetStatement = string.Empty;
            string sActivityLogComments = string.Empty;
            string sOperationName = string.Empty;
            // Never changes, so Checkin is always called with false for this argument.
            bool bIsPackaged = false;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Repeats the validator's input guard because this method needs its own parsed
                // FILE_ID for the updates below.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(Document.InputTables.INPUT_MAIN.ToString()) ||
                   oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Rows.Count < 1 ||
                   !Int32.TryParse(oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Rows[0][Document.InputColumns.FILE_ID.ToString()].ToString(), out iFileId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.InputNotSpecified));
                    return enReturn;
                }

                objCommonFunctionsTools = new WrenchDB.CTools(ref moBaton);
                objCDBManager = new WrenchDB.CDBManager(ref moBaton);

                // The validator has already recorded the reason for failure, so nothing is added
                // here.
                if (ValidatReplaceScanCopy(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return enReturn;
                }


                // These parameters mark the file as checked out by the current login, with the
                // current date and a fixed comment.
                odsParams = new DataSet();

                CSQLManager.MakeParm(ref odsParams, "IS_CHECKEDOUT", WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, "1");
                CSQLManager.MakeParm(ref odsParams, "COUT_BY", WrenchBase.CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName);
                // The date from GetDate, using ddmmyyy accuracy, is turned into a string before it
                // becomes a parameter.
                CSQLManager.MakeParm(ref odsParams, "COUT_ON", WrenchBase.CEnumerator.DBManager.DataTypes.DateTime, objCommonFunctionsTools.GetDate(WrenchBase.CEnumerator.TimeAccuracy.ddmmyyy, true).ToString());
                CSQLManager.MakeParm(ref odsParams, "COUT_COMMENT", WrenchBase.CEnumerator.DBManager.DataTypes.Text, "Document replaced with scanned copy.");

                // GetSetStatement turns the parameter dataset into SET-clause text, taking the
                // client time zone into account.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParams);

                // The parameters are positional: the SET text first, then the file ID. The same
                // CheckOutDocument bank query is used again below to clear these fields.
                lstQueryParams = new List<string>();
                lstQueryParams.Add(sSetStatement);
                lstQueryParams.Add(iFileId.ToString());

                sQuery = CSQLManager.GetSQL(WrenchBase.CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLBank.BizLogic.CheckOutDocument, lstQueryParams);

                // An empty query skips the update without a message, and the flow continues as if
                // the check-out had been applied.
                if (sQuery.Length > 0)
                {
                    if (objCDBManager.ExecuteSQL(sQuery) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.MessageBank.Utilities.UnableToExecuteSQL));
                        return enReturn;
                    }
                }

                // Properties are read after the check-out update but before Checkin, so the
                // revision values logged later come from this read.
                dtFileProperties = GetFileProperties(iFileId);

                // Adds an int OPERATION column to the caller's own dataset when it is missing, so
                // the input is changed in place.
                if (!oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Columns.Contains(Document.InputColumns.OPERATION.ToString()))
                {
                    oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Columns.Add(Document.InputColumns.OPERATION.ToString(), typeof(int));
                }

                // Only the first row is tagged; Checkin receives the dataset as an UploadRevision
                // operation.
                oDsInput.Tables[Document.InputTables.INPUT_MAIN.ToString()].Rows[0][Document.InputColumns.OPERATION.ToString()] = (int)CEnumerator.Document.Operations.UploadRevision;

                if (Checkin(oDsInput, bIsPackaged, false) == CEnumerator.ReturnCode.Success)
                {
                    // This check runs only after Checkin has succeeded, so a missing property row
                    // returns Failure while the check-in already stands.
                    if (dtFileProperties == null || dtFileProperties.Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.UnableToProcessRequest));
                        return enReturn;
                    }

                    // A value that does not parse leaves its variable at 0, and the method
                    // continues without a message.
                    Int32.TryParse(dtFileProperties.Rows[0][Wrench_Shared.CEnumerator.Document.FileProperties.IDOC_ID.ToString()].ToString(), out iDocumentId);
                    Int32.TryParse(dtFileProperties.Rows[0][Wrench_Shared.CEnumerator.Document.FileProperties.INT_REV_NO.ToString()].ToString(), out iInteralRevNo);
                    Int32.TryParse(dtFileProperties.Rows[0][Wrench_Shared.CEnumerator.Document.FileProperties.VERSION_NO.ToString()].ToString(), out iInternalRevSeq);

                    // The cell is unboxed directly to the enum, so it must hold a value of the
                    // enum's underlying type; DBNull or another boxed type throws, and the catch
                    // block turns that into Failure.
                    enDocumentType = (CEnumerator.Document.DocumentType)(dtFileProperties.Rows[0][Wrench_Shared.CEnumerator.Document.FileProperties.DOC_TYPE.ToString()]);

                    // Only these four document types get an activity-log entry; any other type
                    // falls to default and still ends in Success with no log.
                    switch (enDocumentType)
                    {
                        case Wrench_Shared.CEnumerator.Document.DocumentType.UploadDocument:
                        case Wrench_Shared.CEnumerator.Document.DocumentType.EmailDocument:
                        case Wrench_Shared.CEnumerator.Document.DocumentType.NewDocument:
                        case Wrench_Shared.CEnumerator.Document.DocumentType.TemplateDocument:
                            odsParams = new DataSet();
                            // The document ID is the lookup key used to read DOC_NO from DOC_INFO.
                            CSQLManager.MakeParm(ref odsParams, Document.FileProperties.IDOC_ID.ToString(), WrenchBase.CEnumerator.DBManager.DataTypes.NumericID, iDocumentId.ToString());
                            // The DOC_NO value is written into sOperationName through the ref
                            // argument, and a failed read ends the method with Failure after the
                            // check-in.
                            if (objCDBManager.GetFieldValue<string>("DOC_INFO", Document.FileProperties.DOC_NO.ToString(), ref sOperationName, odsParams) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.UnableToProcessRequest));
                                return enReturn;
                            }
                            // For a DOC_NO of A-17 this gives " Document 'A-17' has been replaced
                            // with scanned copy. ", with a leading and trailing space.
                            sActivityLogComments = " Document " + "'" + sOperationName + "'" + " has been replaced with scanned copy. ";
                            // -1 is passed as the third argument, and the revision number and
                            // sequence come from the properties read before Checkin.
                            LogOperation(CEnumerator.Document.Operations.UploadRevision, iDocumentId, -1/*RFC*/, iInteralRevNo, iInternalRevSeq, sActivityLogComments);
                            break;
                        default:
                            break;
                    }

                    enReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    //Check In failed, check in the document back using sQuery
                    odsParams = new DataSet();
                    // Clearing sQuery makes sure the check below tests the newly built revert
                    // query and not the earlier check-out query.
                    sQuery = String.Empty;
                    // Reverting sets IS_CHECKEDOUT to 0 and sets the three COUT fields to null,
                    // undoing the values written before Checkin.
                    CSQLManager.MakeParm(ref odsParams, Wrench_Shared.CEnumerator.Document.DocumentProperties.IS_CHECKEDOUT.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.NumericID, "0");
                    CSQLManager.MakeParm(ref odsParams, Wrench_Shared.CEnumerator.Document.DocumentProperties.COUT_BY.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null);
                    CSQLManager.MakeParm(ref odsParams, Wrench_Shared.CEnumerator.Document.DocumentProperties.COUT_ON.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, null);
                    CSQLManager.MakeParm(ref odsParams, Wrench_Shared.CEnumerator.Document.DocumentProperties.COUT_COMMENT.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null);

                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParams);

                    lstQueryParams = new List<string>();
                    lstQueryParams.Add(sSetStatement);
                    lstQueryParams.Add(iFileId.ToString());

                    // Uses the same bank query as the check-out, so only the SET text differs
                    // between marking and clearing.
                    sQuery = CSQLManager.GetSQL(WrenchBase.CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLBank.BizLogic.CheckOutDocument, lstQueryParams);

                    if (sQuery.Length > 0)
                    {
                        if (objCDBManager.ExecuteSQL(sQuery) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.MessageBank.Utilities.UnableToExecuteSQL));
                            return enReturn;
                        }
                    }

                    // The method returns Failure even when the revert succeeds, because the
                    // replacement itself did not happen.
                    enReturn = CEnumerator.ReturnCode.Failure;
                }
            }
            catch (Exception Ex)
            {
                // An exception after the check-out update goes straight here, and the check-out
                // fields are not cleared on this path.
                lstMessageAugments = new List<string>();
                lstMessageAugments.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.Exception, lstMessageAugments));
            }
            finally
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                objCommonFunctions = null;
                objCDBManager = null;
                objCommonFunctionsTools = null;
                odsParams = null;
                dtFileProperties = null;
                lstMessageAugments = null;
                lstQueryParams = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Check the same user rev number exits for that Doc
        /// </summary>
        public bool IsUserRevisionExits(Int32 iDoc_Id, string sUserRevNoValue)
        {
            //LOCAL DECLARATIONS
            WrenchDB.CDiagnostics objCommonFunctions = new WrenchDB.CDiagnostics(ref moBaton);
            DataSet ds = null;
            int iCount = 0;
            List<string> strParams = null;
            List<DC.Utilities.SQL> lstSQL = null;
            bool bReturn = false;

            try
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // A negative ID or an empty value throws NucleusException. A null value throws at
                // .Length instead. With no catch block, either exception reaches the caller after
                // the exit diagnosis runs.
                if (iDoc_Id < 0 || sUserRevNoValue.Length == 0)
                {
                    throw new WrenchBase.NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.MessageBank.BizLogic.InputNotSpecified));
                }


                WrenchDB.CDBManager objCDBManager = new WrenchDB.CDBManager(ref moBaton);

                ds = new DataSet();
                strParams = new List<string>();
                // The parameters are positional: the document ID first, then the user revision
                // value.
                strParams.Add(iDoc_Id.ToString());
                strParams.Add(sUserRevNoValue.ToString());
                lstSQL = new List<DC.Utilities.SQL>();
                lstSQL.Add(new DC.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLBank.BizLogic.IsUserRevisionExits), Parameter = strParams });
                // The empty DataSet created above is replaced by the query result, which may be
                // null.
                ds = objCDBManager.GetData(lstSQL);

                // The method returns true only when the first row's CNT parses as a positive
                // number; a null result, no tables, no rows or an unparsable CNT all give false.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(ds.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                    if (iCount > 0)
                    {
                        bReturn = true;
                    }
                }
            }
            finally
            {
                objCommonFunctions.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                objCommonFunctions = null;
                strParams = null;
                lstSQL = null;

            }

            return bReturn;
        }
    }
}
