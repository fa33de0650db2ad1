/*
 * This code updates a file record's URN and checkout path, reads file details for one file or for
 * many, builds the input schemas callers fill in, and converts a stored file to PDF.
 * UpdateFileDetails first runs ValidateUpdateFileDetails, which in turn runs
 * ValidateDataUpdateFileDetails. Only then does it build a SET clause and run UPDATE_FILE_DETAILS.
 * CreatePDF resolves an auto-attached file id, copies the file through CopyDocument, decrypts it
 * when flagged, and then either returns the path or overwrites the working copy with PDF content.
 * Methods log Enter and Exit through CDiagnostics. Most failures become messages on
 * moBaton.Messages plus a ReturnCode rather than thrown exceptions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Web;
using Wrench_DataContract.Utilities;
using System.IO;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Only the first INPUT_MAIN row is used. The method returns Failure for missing input,
        /// failed validation, a failed SQL run or an exception. It returns NoRowsFound when both
        /// URN and COUT_PATH are empty, because there is nothing to set, and Success after the
        /// update runs.
        /// </summary>
        public CEnumerator.ReturnCode UpdateFileDetails(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            // Enter is paired with the Exit call in the finally block, so every early return below
            // is still logged on the way out.
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Success;
            List<string> loDetails = null;
            List<string> loParmList = null;
            List<string> loSQL = null;
            Int32 liFileId = -1;
            string lsURNPath = string.Empty;
            string lsCoutPath = string.Empty;
            CDBManager loDBManager = new CDBManager(ref moBaton);

            DataSet loDs = null;

            CTools loTools = null;
            string lsSqlStatement = String.Empty;

            try
            {
                loTools = new CTools(ref moBaton);

                // This guard requires a table named INPUT_MAIN with at least one row.
                // ValidateUpdateFileDetails repeats a looser version of the same check.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.INPUT_MISSING));
                    loReturnCode = CEnumerator.ReturnCode.Failure;
                    return loReturnCode;
                }

                if (this.ValidateUpdateFileDetails(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    loReturnCode = CEnumerator.ReturnCode.Failure;
                    return loReturnCode;
                }
                // These reads use Tables[0] while the guard checked INPUT_MAIN by name, so
                // INPUT_MAIN is expected to be the first table. DBNull.ToString() yields an empty
                // string, so a null URN or COUT_PATH counts as not supplied.
                lsURNPath = oDsInput.Tables[0].Rows[0]["URN"].ToString();
                lsCoutPath = oDsInput.Tables[0].Rows[0]["COUT_PATH"].ToString();
                // Example: URN "X" with an empty COUT_PATH sets only URN and URN_UPDATED_ON. An
                // empty COUT_PATH with a non-empty URN works the same way the other round. Both
                // empty skips the update and goes to NoRowsFound.
                if (lsURNPath.Length > 0 || lsCoutPath.Length > 0)
                {
                    loDs = new DataSet();
                    // FILE_ID has already passed the not-null check in
                    // ValidateDataUpdateFileDetails. If the text still does not parse, TryParse
                    // sets liFileId to 0.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out liFileId);
                    if (lsURNPath.Length > 0)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["URN"] != DBNull.Value)
                        {
                            // loDs collects the column parameters handed to GetSetStatement below.
                            // Each MakeParm call receives it by ref.
                            CSQLManager.MakeParm(ref loDs, "URN", CEnumerator.DBManager.DataTypes.String, lsURNPath, CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // URN_UPDATED_ON is stamped with the current date, at day accuracy, only
                        // when a URN is written. Changing COUT_PATH alone leaves it untouched.
                        CSQLManager.MakeParm(ref loDs, "URN_UPDATED_ON", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.Standard), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (lsCoutPath.Length > 0)
                    {
                        CSQLManager.MakeParm(ref loDs, "COUT_PATH", CEnumerator.DBManager.DataTypes.String, lsCoutPath, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // The client time zone from moBaton is passed along with the collected
                    // parameters when the SET text is built.
                    lsSqlStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs);

                    loSQL = new List<string>();
                    loParmList = new List<string>();
                    // loParmList is positional: the SET text goes first and the file id second, in
                    // the order GetSQL receives them for UPDATE_FILE_DETAILS.
                    loParmList.Add(lsSqlStatement);
                    loParmList.Add(liFileId.ToString());
                    loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.SQL.UPDATE_FILE_DETAILS, loParmList));
                    // A failed execution returns Failure without adding a message of its own here.
                    if (loDBManager.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.Failure)
                    {
                        loReturnCode = CEnumerator.ReturnCode.Failure;
                        return loReturnCode;
                    }
                    
                }
                else
                {
                    // NoRowsFound here means no field was given to update, not that the file
                    // record is missing.
                    loReturnCode = CEnumerator.ReturnCode.NoRowsFound;
                    return loReturnCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes Failure, with an EXCEPTION message that carries ex.Message
                // as its detail.
                loReturnCode = CEnumerator.ReturnCode.Failure;
                loDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.EXCEPTION, loDetails));
            }
            finally
            {
                // The finally block runs on every early return as well, so the Exit diagnosis is
                // always recorded.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loParmList = null;
                loSQL = null;
                loDetails = null;
                loDBManager = null;
                loDs = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// This returns Success only if the column checks pass and, for a positive FILE_ID, three
        /// further checks pass. File properties must exist. A URN change on a document needs
        /// MANAGE_FILES access. A COUT_PATH change must come from the user in COUT_BY. Any
        /// exception leaves the result at Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateFileDetails(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            // The result starts as Failure, so every early return and the catch path report
            // Failure without setting it again.
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> loDetails = null;
            CSecurity loSecurity = null;
            DataTable loDtFileDetails = null;

            Boolean lbIsPostValidationSuccess = true;
            Int32 liFileId = -1;
            CEnumerator.SecurityAccess loSecurityAccess = CEnumerator.SecurityAccess.NoAccess;
            List<CMessage> loMsgs = new List<CMessage>();
            Int32 liIDOCId = -1;

            try
            {
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.INPUT_MISSING));
                    return loReturnCode;
                }

                // The column and key checks run before any database lookup. Their messages are
                // added by ValidateDataUpdateFileDetails itself.
                if (this.ValidateDataUpdateFileDetails(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return loReturnCode;
                }

                // When FILE_ID is 0 or negative, the block below is skipped entirely and the flag
                // stays true. Example: FILE_ID 0 leads straight to Success.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out liFileId);

                //Validations
                if (liFileId > 0)
                {
                    loDtFileDetails = new DataTable();
                    // IDOC_ID, DOC_TYPE and COUT_BY are read from the first row GetFileProperties
                    // returns. An empty or null result adds NO_FILE_PROPERTIES.
                    loDtFileDetails = GetFileProperties(liFileId);
                    if (loDtFileDetails != null && loDtFileDetails.Rows.Count > 0)
                    {
                        // The security check applies only when a URN is supplied. A request that
                        // only sets COUT_PATH skips it.
                        if (oDsInput.Tables[0].Rows[0]["URN"].ToString().Length > 0)
                        {
                            loSecurity = new CSecurity(ref moBaton);
                            Int32.TryParse(loDtFileDetails.Rows[0]["IDOC_ID"].ToString(), out liIDOCId);
                            // DOC_TYPE is compared as text with the number behind
                            // HierarchyType.DOCUMENT. Any other type is granted Allowed without
                            // calling CheckSecurity.
                            if (((Int32)CEnumerator.HierarchyType.DOCUMENT).ToString() == loDtFileDetails.Rows[0]["DOC_TYPE"].ToString()) //Document
                            {
                                loSecurityAccess = loSecurity.CheckSecurity(CEnumerator.Objects.DOCUMENT, liIDOCId, CEnumerator.Document.Security.MANAGE_FILES, moBaton.msLoginName, false);
                            }
                            else //Design Document
                            {
                                loSecurityAccess = CEnumerator.SecurityAccess.Allowed;
                            }
                            // A denied or partial access result returns Failure, and no message is
                            // added at this point.
                            if (loSecurityAccess != CEnumerator.SecurityAccess.Allowed)
                            {
                                return loReturnCode;
                            }
                        }

                        // The string != comparison is ordinal and case-sensitive. The login name
                        // must match COUT_BY exactly before a COUT_PATH can be written.
                        if (oDsInput.Tables[0].Rows[0]["COUT_PATH"].ToString().Length > 0 && moBaton.msLoginName != loDtFileDetails.Rows[0]["COUT_BY"].ToString())
                        {
                            // This sets the flag instead of returning, so the method still reaches
                            // the final check and returns Failure there.
                            lbIsPostValidationSuccess = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.NO_FILE_CHECKOUT));
                        }
                    }
                    else
                    {
                        lbIsPostValidationSuccess = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.NO_FILE_PROPERTIES));
                    }
                }

                if (lbIsPostValidationSuccess)
                {
                    loReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                loDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.EXCEPTION, loDetails));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                oDsInput = null;
                loDetails = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// This checks INPUT_MAIN through ValidateInputDataTable: PROCESS_ID and FILE_ID must be
        /// non-null, and together they form the key. It returns Success only when that call returns
        /// true.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateFileDetails(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;

            string lsSchemaDataTable = string.Empty;
            string lsExpression = string.Empty;
            string lsKey = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loErrDetails;

            try
            {
                if (oDsInput != null)
                {
                    loMessages = new List<CMessage>();
                    // A DataSet with no tables gets the DataManager INVALID_DATA message rather
                    // than the Document INPUT_MISSING message.
                    if (oDsInput.Tables.Count >= 1)
                    {
                        CTools loTools = new CTools(ref moBaton);
                        lsSchemaDataTable = "INPUT_MAIN";
                        lsExpression = "PROCESS_ID,FILE_ID"; // Not Null Check
                        lsKey = "PROCESS_ID,FILE_ID";  //Key Check
                        // ValidateInputDataTable gathers its messages in loMessages, not directly
                        // on moBaton. The finally block forwards them.
                        if (loTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref loMessages, ref oDsInput, lsSchemaDataTable, lsExpression, lsKey, null))
                        {
                            loReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataManager, (Int32)CEnumerator.DataManager.Message.INVALID_DATA, null));
                    }
                    //There are messages pending to be displayed at the end of this block
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.INPUT_MISSING));
                }
            }
            catch (Exception ex)
            {
                loErrDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.EXCEPTION, loErrDetails));
            }
            finally
            {
                // The messages are forwarded in finally, so anything gathered before an exception
                // still reaches moBaton.Messages.
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loErrDetails = null;
                loMessages = null;
                loDiagnostics = null;
            }
            return loReturnCode;
        }

        /// <summary>
        ///  GetFileDetails
        /// </summary>
        public CEnumerator.ReturnCode GetFileDetails(Int32 iFileId, ref DataSet oDsFileDetails)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            CDBManager loDBManager = null;
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> loDetails = null;
            List<string> loSQL = null;
            List<string> loParmList = null;

            try
            {
                if (iFileId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.INPUT_MISSING));
                    return loReturnCode;
                }

                loDBManager = new CDBManager(ref moBaton);
                CTools loTools = new CTools(ref moBaton);
                loParmList = new List<string>();

                loParmList.Add(iFileId.ToString());
                loSQL = new List<string>();
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.SQL.GET_FILE_DETAILS, loParmList));

                // GetData receives false as its second argument here, just as it does in the other
                // reads in this document.
                oDsFileDetails = loDBManager.GetData(loSQL, false);

                if (oDsFileDetails == null || oDsFileDetails.Tables.Count < 1 || oDsFileDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.FILE_DETAILS_NOT_EXIST));
                    return loReturnCode;
                }

                // The first table is renamed so callers can index it by name. CreatePDF reads
                // Tables["FILE_DETAILS"] for ORIGINAL_F_NAME.
                oDsFileDetails.Tables[0].TableName = "FILE_DETAILS";

                loReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                loDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.EXCEPTION, loDetails));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loParmList = null;
                loSQL = null;
                loDetails = null;
            }
            return loReturnCode;
        }

        /// <summary>
        ///  GetSchemaFileDetails
        /// </summary>
        public DataSet GetSchemaFileDetails()
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
            DataTable loInputMainDt = null;
            DataSet loDs = new DataSet();
            try
            {
                CTools loTools = new CTools(ref moBaton);
                loInputMainDt = new DataTable();
                loInputMainDt.TableName = "INPUT_MAIN";
                loTools.AddInputDataColumn(ref loInputMainDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                loTools.AddInputDataColumn(ref loInputMainDt, "IDOC_ID", CEnumerator.DBManager.DataTypes.Numeric, true);//IDOC_ID=LATEST VERSION IDOC_ID
                loTools.AddInputDataColumn(ref loInputMainDt, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Numeric, true);
                loTools.AddInputDataColumn(ref loInputMainDt, "VERSION_NO", CEnumerator.DBManager.DataTypes.Numeric, true);
                loTools.AddInputDataColumn(ref loInputMainDt, "DOC_NO", CEnumerator.DBManager.DataTypes.String, true);
                loTools.AddInputDataColumn(ref loInputMainDt, "SHEET_NO", CEnumerator.DBManager.DataTypes.String, true);
                loTools.AddInputDataColumn(ref loInputMainDt, "LATEST_FILE_ONLY", CEnumerator.DBManager.DataTypes.Numeric, true);
                loDs.Tables.Add(loInputMainDt);
                // The primary key on PROCESS_ID makes DataTable reject a second row with the same
                // PROCESS_ID when the caller fills the table.
                loDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loInputMainDt = null;
            }
            return loDs;
        }


        /// <summary>
        ///  GetFileDetails
        /// </summary>
        public CEnumerator.ReturnCode GetFileDetails(DataSet oDsInput, ref DataSet oDsResult)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            CDBManager loDBManager = null;
            List<string> loDetails = null;
            List<SQL> loSQL = null;
            string lsInputTableName = string.Empty;
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> loParamList = null;

            try
            {      
                // Whatever the first table is called, it is renamed INPUT_MAIN. A null DataSet or
                // one with no tables throws here and ends up as an EXCEPTION message.
                oDsInput.Tables[0].TableName = "INPUT_MAIN";

                // Example: login id 42 gives the table name "INPUT_FILE42", so each login id works
                // with its own table name.
                lsInputTableName = "INPUT_FILE" + moBaton.miLoginId.ToString();
                // prepare temporary table for input
                {
                    loDBManager = new CDBManager(ref moBaton);
                    loSQL = new List<SQL>();                    
                    loParamList = new List<string>();
                    loParamList.Add(lsInputTableName);
                    loSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.SQL.CREATE_TEMP_INPUT_FILE, loParamList) });
                    loReturnCode = loDBManager.ExecuteSQL(loSQL);                   
                }

                // The first table's rows are written into the named table. Only a Failure from
                // this call stops the method before the select runs.
                loReturnCode = loDBManager.ExecuteSQL(oDsInput.Tables[0], lsInputTableName, true);
                if (loReturnCode == CEnumerator.ReturnCode.Failure)
                {
                    return loReturnCode;
                }
                loSQL = new List<SQL>();                
                loParamList = new List<string>();
                loParamList.Add(lsInputTableName);
                loSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.SQL.SELECT_FILE_DETAILS, loParamList) });
                // oDsResult is replaced with the select result. Callers read the file details from
                // the returned DataSet, not from oDsInput.
                oDsResult = loDBManager.GetData(loSQL, false);
                if (oDsResult != null && oDsResult.Tables.Count > 0)
                {
                    loReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                loDetails = new List<string>() { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.EXCEPTION, loDetails));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDBManager = null;
                loDetails = null;
                loSQL = null;
            }
            return loReturnCode;
        }

        /// <summary>
        ///  GetSchemaCreatePDF
        /// </summary>
        public DataSet GetSchemaCreatePDF()
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
            DataTable loInputMainDt = null;
            DataSet loDs = new DataSet();
            try
            {
                CTools loTools = new CTools(ref moBaton);
                loInputMainDt = new DataTable();
                loInputMainDt.TableName = "INPUT_MAIN";
                loTools.AddInputDataColumn(ref loInputMainDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                // FILE_ID is added with false flags, while PROCESS_ID uses true flags. CreatePDF
                // separately requires FILE_ID to parse as an integer.
                loTools.AddInputDataColumn(ref loInputMainDt, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, false, false);
                loDs.Tables.Add(loInputMainDt);
                loDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loInputMainDt = null;
            }
            return loDs;
        }

        /// <summary>
        /// CreatePDF
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns> This will convert a file to PDF format</returns>
        public CEnumerator.ReturnCode CreatePDF(ref DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            Int32 liFileId = -1;
            List<string> loParmList = null;
            CDBManager loDBManager = null;
            DataSet loDs = null;
            DataSet loFileDetails = null;
            DataSet loTempSchema = null;
            CFileManager loFileManager = null;

            string lsOriginalfName = string.Empty;
            string lsPDFfName = string.Empty;
            String lsCompleteUrl = string.Empty;
            String lsTempUrl = string.Empty;
            string lsTempFilePath = string.Empty;
            string lsSourceFileFullPath = string.Empty;
            DataRow loRow = null;

            string lsDecryptedFilePath = string.Empty;
            string lsRandomDecryptedFileName = string.Empty;
            string lsEncryptedDecryptedTempFileFullPath = string.Empty;

            Int32 liIsEncrypted = 0;

            try
            {

                loDBManager = new CDBManager(ref moBaton);
                // A missing INPUT_MAIN, no rows, or a FILE_ID that does not parse as an integer
                // all give INPUT_MISSING and Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out liFileId))
                {
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.Message.INPUT_MISSING));
                        return loReturnCode;
                    }
                    ;
                }

                if (oDsInput != null && oDsInput.Tables.Count > 0)
                {
                    // These output columns are added as string columns when absent, so the
                    // caller's schema does not need to declare them.
                    if (!oDsInput.Tables[0].Columns.Contains("FILE_URL"))
                        oDsInput.Tables[0].Columns.Add("FILE_URL");
                    if (!oDsInput.Tables[0].Columns.Contains("IS_AUTO_ATTACHED"))
                        oDsInput.Tables[0].Columns.Add("IS_AUTO_ATTACHED");
                }
                loParmList = new List<string>();
                loDs = new DataSet();
                loParmList.Add(liFileId.ToString());
                // If the auto-attached lookup returns a row, that row's FILE_ID replaces liFileId.
                // Example: input FILE_ID 10 with a returned FILE_ID 25 means the copy and the
                // details below use 25, and IS_AUTO_ATTACHED becomes "1".
                loDs = loDBManager.GetData(new List<string>() { CSQLManager.GetSQL(CEnumerator.Modules.Document, (Int32)CEnumerator.Document.SQL.GET_AUTO_ATTACHED_DETAILS_FILE_WISE, loParmList) }, false);
                if (loDs != null && loDs.Tables.Count > 0)
                {
                    if (loDs.Tables[0].Rows.Count > 0 && oDsInput.Tables[0].Rows[0]["FILE_ID"] != null)
                    {
                        Int32.TryParse(loDs.Tables[0].Rows[0]["FILE_ID"].ToString(), out liFileId);
                        oDsInput.Tables[0].Rows[0]["IS_AUTO_ATTACHED"] = "1";
                    }
                    else
                        oDsInput.Tables[0].Rows[0]["IS_AUTO_ATTACHED"] = "0";
                    // Committing the flag leaves the caller's rows in the Unchanged state.
                    oDsInput.AcceptChanges();
                }
                else
                {
                    // A null or table-less lookup result returns Failure without a message.
                    return loReturnCode;

                }

                // Copy the file for viewing without security check
                loTempSchema = this.GetSchemaCopyDocument();
                // The CopyDocument schema is extended only if it lacks these columns, so a schema
                // that already has them is reused as it is.
                if (!loTempSchema.Tables["INPUT_MAIN"].Columns.Contains("FILE_OPERATION"))
                    loTempSchema.Tables["INPUT_MAIN"].Columns.Add("FILE_OPERATION", typeof(Int32));
                if (!loTempSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY"))
                    loTempSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_SECURITY", typeof(Int32));
                loRow = loTempSchema.Tables["INPUT_MAIN"].NewRow();
                // A single row is built: PROCESS_ID 1, the resolved file id, the VIEW operation
                // and SKIP_SECURITY set to 1.
                loRow["PROCESS_ID"] = 1;
                loRow["FILE_ID"] = liFileId;
                loRow["FILE_OPERATION"] = (Int32)CEnumerator.FileOperation.VIEW;
                loRow["SKIP_SECURITY"] = 1;
                loTempSchema.Tables["INPUT_MAIN"].Rows.Add(loRow);
                loTempSchema.AcceptChanges();
                // FILE_URL is read from this row after CopyDocument returns. Only a Failure result
                // stops the method here.
                if (this.CopyDocument(ref loTempSchema) == CEnumerator.ReturnCode.Failure)
                {
                    return loReturnCode;
                }

                // The details supply IS_ENCRYPTED for the decrypt step and ORIGINAL_F_NAME for the
                // working copy's name.
                if (GetFileDetails(liFileId, ref loFileDetails) == CEnumerator.ReturnCode.Failure)
                {
                    return loReturnCode; ;
                }
                if (loFileDetails != null && loFileDetails.Tables.Count > 0 && loFileDetails.Tables[0].Rows.Count > 0)
                {
                    // A missing or non-numeric IS_ENCRYPTED leaves liIsEncrypted at 0, and the
                    // decrypt step is skipped.
                    Int32.TryParse(loFileDetails.Tables[0].Rows[0]["IS_ENCRYPTED"].ToString(), out liIsEncrypted);
                }

                loFileManager = new CFileManager(ref moBaton);
                // The paths below are joined with string +, so the returned temp path needs to end
                // with a directory separator for the file names to land inside it.
                lsTempUrl = loFileManager.GetTempFilePath();

                lsSourceFileFullPath = loTempSchema.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString();

                if (liIsEncrypted == 1)
                {
                    //decrypt file
                    lsDecryptedFilePath = lsTempUrl;
                    if (!Directory.Exists(lsDecryptedFilePath))
                        Directory.CreateDirectory(lsDecryptedFilePath);

                    // The name uses a two-digit year, full month name, day and 12-hour time,
                    // followed by a random file name and ".txt". This keeps repeated calls from
                    // colliding.
                    lsRandomDecryptedFileName = System.DateTime.Now.ToString("yy_MMMM_dd_hhmmss_") + Path.GetRandomFileName() + ".txt";
                    lsDecryptedFilePath = Path.Combine(lsDecryptedFilePath, lsRandomDecryptedFileName);

                    // The encrypted input is taken from the temp folder under the same file name
                    // as the copied source.
                    lsEncryptedDecryptedTempFileFullPath = Path.Combine((lsTempUrl + Path.GetFileName(lsSourceFileFullPath)));

                    new CCryptography(ref moBaton).DecryptFile(lsEncryptedDecryptedTempFileFullPath, lsDecryptedFilePath);

                    // Only the file name part of the source path is swapped for the decrypted
                    // name. The later temp-folder paths therefore point at the decrypted file.
                    lsSourceFileFullPath = lsSourceFileFullPath.Replace(Path.GetFileName(lsSourceFileFullPath), lsRandomDecryptedFileName);
                }


                // check for AUTO_ATTACHED flag - if yes then do not copy the file
                if (oDsInput.Tables[0].Rows[0]["IS_AUTO_ATTACHED"].ToString() == "1")
                {
                    // Auto-attached files return Success right away with the path, and no PDF
                    // conversion is done.
                    oDsInput.Tables[0].Rows[0]["FILE_URL"] = lsSourceFileFullPath;
                    oDsInput.AcceptChanges();
                    loReturnCode = CEnumerator.ReturnCode.Success;
                    return loReturnCode;
                }

                // Conversion requires a non-empty FILE_URL from CopyDocument. Otherwise the method
                // returns Failure without a message.
                if (loTempSchema != null && loTempSchema.Tables.Count > 0 &&
                    loTempSchema.Tables.Contains("INPUT_MAIN") && loTempSchema.Tables["INPUT_MAIN"].Rows.Count > 0
                    && loTempSchema.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString().Trim().Length > 0)
                {
                    if (loFileDetails != null && loFileDetails.Tables.Count > 0 && loFileDetails.Tables["FILE_DETAILS"].Rows.Count > 0)
                    {
                        // The working copy takes the stored original file name, and with it that
                        // name's extension.
                        lsOriginalfName = loFileDetails.Tables["FILE_DETAILS"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                    }
                    lsTempUrl = loFileManager.GetTempFilePath();
                    // Example: temp path "C:\T\" and source name "abc.dat" give "C:\T\abc.dat".
                    // This is the temp file that will finally hold the PDF content.
                    lsCompleteUrl = Path.Combine(new string[] { (string)(lsTempUrl + Path.GetFileName(lsSourceFileFullPath)) });
                    // Create a separate file with its original name
                    lsTempFilePath = Path.Combine(new string[] { (string)(lsTempUrl + lsOriginalfName) });
                    if (File.Exists(lsTempFilePath))
                    {
                        // File.Copy with overwrite fails on a read-only target, so the attributes
                        // are reset to Normal first.
                        File.SetAttributes(lsTempFilePath, FileAttributes.Normal);
                    }
                    File.Copy(lsCompleteUrl, lsTempFilePath, true);

                    //Get the PDF manager.
                    lsPDFfName = Path.Combine(new string[] { (string)(lsTempUrl + Path.GetFileNameWithoutExtension(lsSourceFileFullPath) + ".pdf") });
                    // Example: source "abc.dat" gives "C:\T\abc.pdf". The name is passed by ref
                    // and compared as an int against Success.
                    if (loFileManager.CreatePDF(lsTempFilePath, ref lsPDFfName) == (Int32)CEnumerator.ReturnCode.Success)
                    {
                        try
                        {
                            //Delete the orignal-name file.
                            if (File.Exists(lsTempFilePath))
                                File.Delete(lsTempFilePath);
                        }
                        catch
                        {
                            //Leave if deletion fails.
                        }

                        //Copy file to orginal location.
                        if (File.Exists(lsCompleteUrl))
                        {
                            // The attributes are cleared for the same reason as before: so the PDF
                            // can overwrite this file.
                            File.SetAttributes(lsCompleteUrl, FileAttributes.Normal);
                        }
                        // The PDF content replaces the temp copy while keeping the copy's name and
                        // extension. FILE_URL then reports the source path.
                        File.Copy(lsPDFfName, lsCompleteUrl, true);
                        oDsInput.Tables[0].Rows[0]["FILE_URL"] = lsSourceFileFullPath;

                        try
                        {
                            //Delete the PDF file.
                            if (File.Exists(lsPDFfName))
                                File.Delete(lsPDFfName);
                        }
                        catch
                        {
                            //Leave if deletion fails.
                        }
                    }
                    else
                        return loReturnCode;
                }
                else
                    return loReturnCode;
                // Success is set only after the PDF has been copied back. Every other path in this
                // block has already returned Failure.
                loReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this catch adds the raw exception text instead of an
                // EXCEPTION message.
                moBaton.Messages.Add(ex.Message);
                loReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loParmList = null;
                // Exit is logged from finally, so the early returns above are logged as well.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDs = null;
                loDBManager = null;
                loTempSchema = null;
                loFileManager = null;
                loRow = null;
                loDiagnostics = null;
            }
            return loReturnCode;
        }
    }
}
