/*
 * Records file uploads and notifies users of document changes, working on DataSets whose
 * INPUT_MAIN table carries one request per row. The GetSchema methods build empty INPUT_MAIN
 * tables in the shapes that AddUploadDetails, UpdateUploadDetails and RemoveUploadDetails read.
 * AddUploadDetails writes the new FILE_UPLOAD_ID back into row 0, and the update and remove paths
 * need that value to find the record. All methods share moBaton, which supplies the login name,
 * server id and client time zone and collects error messages. A failing method returns
 * ReturnCode.NEGATIVE and puts its reason in moBaton.Messages rather than throwing.
 */
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using static Wrench_Shared.CEnumerator.Document;
using System.Linq;
using System.ServiceModel;
using Wrench_DataContract.Utilities;
using System.Security.Cryptography;
using static Wrench_Shared.CEnumerator.Administration;
using Wrench_DataContract.Document;
using Wrench_Radar;

namespace PelvaNix
{
    /// <summary>
    /// Documents Module
    /// </summary>
    /// 
    public partial class CDocument
    {

        #region Methods
        /// <summary>
        ///  Mail Sending for DocumentModification
        /// </summary>
        /// <param name="roDsInput">roDsInput</param>
        /// <param name="sErr">sErr</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode SendMailForDocumentModificationBulk(ref DataSet roDsInput, ref string sErr)
        {
            // Readies roDsInput for the bulk mail step and then sends the mail. It makes sure
            // INPUT_MAIN has per-row status and error columns and that a CONSOLIDATED_MAIL_DTLS
            // table exists. It then lets CollectInfoForDocumentModificationMailBulk fill the
            // dataset, and its result decides whether oMail.ConsolidateAndSendMail runs. The
            // return value is whatever ConsolidateAndSendMail returns, or NEGATIVE if collection
            // fails or an exception is thrown.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CMail oMail = new CMail(ref moBaton);
            CEnumerator.ReturnCode retValue = CEnumerator.ReturnCode.NEGATIVE;

            // Only used in the finally block, where an empty list is passed to ExitHandler.
            List<string> lsFilesInTempFolder = null;
            
            
            // If roDsInput has no INPUT_MAIN table, the Tables indexer returns null and the
            // Columns access throws. The catch then logs that exception and the method returns
            // NEGATIVE.
            try
            {
                // WrenchDiagnosis - Write the entry into the log
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                oTools = new CTools(ref moBaton);

                //Check whether the final input dataset has _PROCESS_STATUS_ column to mark the success or failure status.
                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                {
                    // Each column is added only when it is missing. This lets a dataset that has
                    // already been through this method come back without a duplicate-column
                    // exception, and any values it already holds are kept.
                    roDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                }

                //Check whether the final input dataset has _NUCLEUS_ERROR_MESSAGE_ column to mark the success or failure status.
                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                {
                    roDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                }

                /* --------Taking new Dataset to store Consolidated Mail Details ----------*/
                if (!roDsInput.Tables.Contains("CONSOLIDATED_MAIL_DTLS"))
                {
                    // The table is created only when the dataset lacks it, so a repeat call reuses
                    // the existing table and keeps its rows. The table actually added is the one
                    // returned by CreateTableConsolidatedMail.
                    DataTable dtConsolidatedMailDtls = new DataTable();
                    dtConsolidatedMailDtls.TableName = "CONSOLIDATED_MAIL_DTLS";

                    dtConsolidatedMailDtls = oMail.CreateTableConsolidatedMail();
                    roDsInput.Tables.Add(dtConsolidatedMailDtls);
                    
                }
                /* ------------------------------------------------------------------------*/

                // Get the list of users to whom mail needs to be send
                if (CollectInfoForDocumentModificationMailBulk(ref roDsInput) == CEnumerator.ReturnCode.POSITIVE)
                {
                    //Consolidate the mail and send
                    retValue = oMail.ConsolidateAndSendMail(ref roDsInput, ref sErr);
                }
                else
                {
                    // No message is added here. Any explanation for the failure has to come from
                    // the collecting step.
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
            }
            catch (System.Exception exc)
            {
                // Only the raw exception text is logged, and retValue stays NEGATIVE.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                //WrenchDiagnosis - Entry of the function's end into the log
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;

                // This also runs on the early NEGATIVE return and after a caught exception.
                // ExitHandler always receives a new empty list, a null first argument and false.
                lsFilesInTempFolder = new List<string>();
                //Release the unused resources of the main tools class
                oTools.ExitHandler(null, ref lsFilesInTempFolder, false);
                oTools = null;

                lsFilesInTempFolder = null;
                oMail = null;
            }

            return retValue;
        }
        #endregion
        #region SmartSearch
        /// <summary>
        /// Schema for adding the upload details.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaAddUploadDetails()
        {
            // Builds the input shape for AddUploadDetails. It is a DataSet holding one INPUT_MAIN
            // table with PROCESS_ID and FILE_NAME. There is no catch block, so an exception from
            // AddInputDataColumn reaches the caller after the completion entry is logged.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oMainTable = null;
            CTools oTools = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                oTools = new CTools(ref moBaton);

                oMainTable = new DataTable();
                oDsInput = new DataSet();
                oMainTable.TableName = "INPUT_MAIN";
                //Columns

                oTools.AddInputDataColumn(ref oMainTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                // AddUploadDetails rejects a request whose FILE_NAME in row 0 is empty or only
                // whitespace.
                oTools.AddInputDataColumn(ref oMainTable, "FILE_NAME", CEnumerator.DBManager.DataTypes.Text, true, false);


                oDsInput.Tables.Add(oMainTable);

                // As a primary key, PROCESS_ID must be non-null and unique within the table.
                // Adding two rows with the same PROCESS_ID throws a constraint exception.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;
                oMainTable = null;
            }
            return oDsInput;

        }

        /// <summary>
        /// Schema for updating the upload details.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaUpdateUploadDetails()
        {
            // Builds the input shape for UpdateUploadDetails. The table is keyed on PROCESS_ID,
            // and FILE_UPLOAD_ID names the record to change. Every other column is optional,
            // because UpdateUploadDetails writes only the columns that are not DBNull.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oMainTable = null;
            CTools oTools = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                oTools = new CTools(ref moBaton);

                oMainTable = new DataTable();
                oDsInput = new DataSet();
                oMainTable.TableName = "INPUT_MAIN";
                //Columns

                oTools.AddInputDataColumn(ref oMainTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                // FILE_UPLOAD_ID is the value AddUploadDetails writes back into its own input row.
                // UpdateUploadDetails accepts it only when it parses to a positive int.
                oTools.AddInputDataColumn(ref oMainTable, "FILE_UPLOAD_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "FILE_ID", CEnumerator.DBManager.DataTypes.Text, true, false);
                // A STATUS equal to UploadStatus.Uploaded makes UpdateUploadDetails also set
                // REGISTERED_ON and REGISTERED_BY.
                oTools.AddInputDataColumn(ref oMainTable, "STATUS", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "FILE_URL", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "REMARKS", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "ERROR", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oMainTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, true, false);


                oDsInput.Tables.Add(oMainTable);

                // This is the same PROCESS_ID key rule as the add schema, so duplicate PROCESS_ID
                // values are refused.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;
                oMainTable = null;
            }
            return oDsInput;

        }

        /// <summary>
        /// Schema for removing the upload details.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaRemoveUploadDetails()
        {
            // Builds the input shape for RemoveUploadDetails. Only FILE_UPLOAD_ID is read from it,
            // and only from row 0.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oMainTable = null;
            CTools oTools = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                oTools = new CTools(ref moBaton);

                oMainTable = new DataTable();
                oDsInput = new DataSet();
                oMainTable.TableName = "INPUT_MAIN";
                //Columns

                oTools.AddInputDataColumn(ref oMainTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Numeric, true, true);
                oTools.AddInputDataColumn(ref oMainTable, "FILE_UPLOAD_ID", CEnumerator.DBManager.DataTypes.Numeric, true, false);


                oDsInput.Tables.Add(oMainTable);

                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;
                oMainTable = null;
            }
            return oDsInput;

        }

        /// <summary>
        /// Add Upload Details
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode AddUploadDetails(ref DataSet oDsInput)
        {
            // Adds one upload record for row 0 of INPUT_MAIN and ignores any further rows. It
            // takes a new id from GetNextId and stores the file name with Pending status, the
            // login name, the server id and the current time. On success it writes the id into the
            // row's FILE_UPLOAD_ID so callers can pass the same row on to UpdateUploadDetails.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode vRetVal = CEnumerator.ReturnCode.NEGATIVE;
            CTools oTools = new CTools(ref moBaton);
            List<string> lparameters = null;
            string sSQL = string.Empty;
            DataSet oDsCols;
            int iFileUploadID = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                // The checks are short-circuited in order, so a null dataset or a missing
                // INPUT_MAIN stops before any row is indexed. The FILE_NAME check only trims for
                // the blank test. The value stored later is the untrimmed text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString().Trim().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
                // The id is taken before the statement runs. If execution fails, the id is not
                // written back to the input row.
                iFileUploadID = GetNextId(CEnumerator.Document.Identifiers.Documents, 1);

                CDBManager oDBmanager = new CDBManager(ref moBaton);
                oDsCols = new DataSet();

                CSQLManager.MakeParm(ref oDsCols, "FILE_UPLOAD_ID", CEnumerator.DBManager.DataTypes.Numeric, iFileUploadID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Every value goes through MakeParm with the Equals operator, and GetSQL turns
                // that column set into the statement for UPLOAD_DETAILS.
                CSQLManager.MakeParm(ref oDsCols, "ORIGINAL_F_NAME", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // A new record always starts as Pending. The status is stored as the enum's
                // integer value.
                CSQLManager.MakeParm(ref oDsCols, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.UploadStatus.Pending).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsCols, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsCols, "SERVER_ID", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The timestamp comes from oTools.GetDate at second accuracy.
                CSQLManager.MakeParm(ref oDsCols, "UPLOADED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.Equals);


                sSQL = CSQLManager.GetSQL("UPLOAD_DETAILS", oDsCols);

                vRetVal = oDBmanager.ExecuteSQL(sSQL);

                // The Documents module message 26 is used for an execution failure. Input errors
                // use the DocumentManagement messages 2 and 1.
                if (vRetVal != CEnumerator.ReturnCode.POSITIVE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Documents, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }

                // The column is added as int when the caller's table lacks it, for example a table
                // not built from GetSchemaAddUploadDetails. Row 0 can then carry the new id back.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_UPLOAD_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_UPLOAD_ID", typeof(int));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_UPLOAD_ID"] = iFileUploadID;

                return CEnumerator.ReturnCode.POSITIVE;
            }
            catch (System.Exception exc)
            {
                // An exception logs DocumentManagement message 1 with the exception text and
                // returns NEGATIVE.
                vRetVal = CEnumerator.ReturnCode.NEGATIVE;
                lparameters = new List<string>();
                lparameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, lparameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                moDiag = null;

                lparameters = null;
                oDsCols = null;
                oTools = null;
            }
            return vRetVal;
        }

        /// <summary>
        /// Update Upload Details
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UpdateUploadDetails(ref DataSet oDsInput)
        {
            // Changes an existing upload record, named by FILE_UPLOAD_ID in row 0 of INPUT_MAIN.
            // Only the optional columns that are not DBNull are put into the SET clause. If STATUS
            // is the Uploaded value, a registration time and the current login are added as well.
            // The SET clause and the id fill DocumentManagement SQL template 1030, which
            // RemoveUploadDetails also uses.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBmanager;
            CEnumerator.ReturnCode vRetVal = CEnumerator.ReturnCode.NEGATIVE;
            CTools oTools = new CTools(ref moBaton);
            List<string> lparameters = null;
            List<string> lsqlList = null;
            string sSetStatement = string.Empty;
            DataSet oDsCols;
            int iFileUploadID = -1;
            int _iStatus = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                // Row 0 must exist and must hold a FILE_UPLOAD_ID. A missing FILE_UPLOAD_ID column
                // throws from the row indexer and ends in the catch block instead of here.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
                // A value such as "0", "-5" or "abc" is rejected with the same message as missing
                // input. So is DBNull, whose ToString is empty.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_UPLOAD_ID"].ToString(), out iFileUploadID) || iFileUploadID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
                    oDBmanager = new CDBManager(ref moBaton);

                oDsCols = new DataSet();
                
                // Every column tested here must exist in INPUT_MAIN, or the row indexer throws.
                // The table from GetSchemaUpdateUploadDetails has all of them.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "FILE_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "FILE_URL", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "REMARKS", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ERROR"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "ERROR", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ERROR"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"] != DBNull.Value)
                    CSQLManager.MakeParm(ref oDsCols, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);         

                // When STATUS is DBNull or not a number, TryParse sets _iStatus to 0 and no error
                // is raised.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"].ToString(), out _iStatus);

                // Example: if row 0 holds only FILE_UPLOAD_ID and a STATUS equal to Uploaded, the
                // SET clause gets STATUS, REGISTERED_ON and REGISTERED_BY.
                if (_iStatus == (int)CEnumerator.UploadStatus.Uploaded)
                {
                    CSQLManager.MakeParm(ref oDsCols, "REGISTERED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDsCols, "REGISTERED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // A new DataSet has no tables until MakeParm adds one. When every optional column
                // is DBNull and the status is not Uploaded, nothing is executed and the method
                // still returns POSITIVE.
                if (oDsCols != null)
                {
                    if (oDsCols.Tables.Count > 0)
                    {
                        if (oDsCols.Tables[0].Rows.Count > 0)
                        {
                            // The SET clause is built with moBaton.clientTimeZone, which the
                            // DateTime parameter REGISTERED_ON goes through. Template 1030 then
                            // takes the SET clause first and the upload id second.
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCols);
                            lsqlList = new List<string>();
                            
                            List<string> lsSQLParameters = new List<string>();

                            lsSQLParameters.Add(sSetStatement);
                            lsSQLParameters.Add(iFileUploadID.ToString());
                            lsqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 1030, lsSQLParameters));
                            if (oDBmanager.ExecuteSQL(lsqlList) != CEnumerator.ReturnCode.POSITIVE)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Documents, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                                return CEnumerator.ReturnCode.NEGATIVE; 
                            }
                        }
                    }
                }
                // Returning POSITIVE here covers both the case where the update ran and the case
                // where there was nothing to update.
                return CEnumerator.ReturnCode.POSITIVE;
            }
            catch (System.Exception exc)
            {
                vRetVal = CEnumerator.ReturnCode.NEGATIVE;
                lparameters = new List<string>();
                lparameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, lparameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                moDiag = null;
                oDBmanager = null;
                lparameters = null;
                oTools = null;
            }
            return vRetVal;
        }

        /// <summary>
        /// Remove Upload Details
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode RemoveUploadDetails(ref DataSet oDsInput)
        {
            // Marks the upload named by FILE_UPLOAD_ID in row 0 as removed. It sets only STATUS to
            // UploadStatus.Removed through the same template 1030 used by UpdateUploadDetails, and
            // no row is deleted here. Its input checks and failure messages match
            // UpdateUploadDetails.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBmanager;
            CEnumerator.ReturnCode vRetVal = CEnumerator.ReturnCode.NEGATIVE;
            CTools oTools = new CTools(ref moBaton);
            List<string> lparameters = null;
            List<string> lsqlList = null;
            string sSetStatement = string.Empty;
            DataSet oDsCols;
            int iFileUploadID = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_UPLOAD_ID"].ToString(), out iFileUploadID) || iFileUploadID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE;
                }
                oDBmanager = new CDBManager(ref moBaton);

                oDsCols = new DataSet();

                // STATUS is the only column in the SET clause, so every other stored field keeps
                // its value.
                CSQLManager.MakeParm(ref oDsCols, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.UploadStatus.Removed).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsCols);
                lsqlList = new List<string>();
                
                List<string> lsSQLParameters = new List<string>();

                lsSQLParameters.Add(sSetStatement);
                lsSQLParameters.Add(iFileUploadID.ToString());
                // The parameter order is the SET clause first and the upload id second, as
                // template 1030 expects.
                lsqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 1030, lsSQLParameters));
                
                if (oDBmanager.ExecuteSQL(lsqlList) != CEnumerator.ReturnCode.POSITIVE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Documents, 26, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
                    return CEnumerator.ReturnCode.NEGATIVE; 
                }
                return CEnumerator.ReturnCode.POSITIVE;
            }
            catch (System.Exception exc)
            {
                vRetVal = CEnumerator.ReturnCode.NEGATIVE;
                lparameters = new List<string>();
                lparameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, lparameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                moDiag = null;
                oDBmanager = null;
                lparameters = null;
                oTools = null;
            }
            return vRetVal;
        }

        /// <summary>
        /// Get Upload List
        /// </summary>
        /// <param name="oDsUploadList"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetUploadList(ref DataSet oDsUploadList, string sFilterCondition, bool bShowFilesAddedByOthers = false)
        {

            // Fills oDsUploadList with upload records through DocumentManagement SQL template 250
            // or 271, with the caller's filter text added to the query. Template 250 is given the
            // current login name, and template 271 is not. Template 271 is used only when
            // bShowFilesAddedByOthers is true and oTools.IsAdminUser reports the current login as
            // an admin.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBmanager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode vRetVal = CEnumerator.ReturnCode.NEGATIVE;
            List<string> lparameters;
            string sSQL = string.Empty;
            List<string> lsParams = null;
            CTools oTools = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);
                // A non-empty filter that does not begin with "and" (case-insensitive, leading
                // spaces ignored) gets "AND " in front. For example, "STATUS = 1" becomes "AND
                // STATUS = 1", while " and STATUS = 1" is left as is. A null filter throws on
                // Length, and the catch turns that into a NEGATIVE return.
                if (sFilterCondition.Length > 0 && sFilterCondition.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase) == false)
                {
                    sFilterCondition = "AND " + sFilterCondition;
                }
                if (bShowFilesAddedByOthers == false)
                {
                    lsParams = new List<string>();
                    lsParams.Add(moBaton.msLoginName);
                    // Every single quote in the filter is replaced with the *_NCS_SINGLE_QUOTES_*
                    // token before the filter goes into the template.
                    lsParams.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 250, lsParams);
                }
                else
                {
                    oTools = new CTools(ref moBaton);
                    // A non-admin who asks for files added by others gets the same template 250
                    // query as a caller who did not ask.
                    if (oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        lsParams = new List<string>();
                        lsParams.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 271, lsParams);
                    }
                    else
                    {
                        lsParams = new List<string>();
                        lsParams.Add(moBaton.msLoginName);
                        lsParams.Add(sFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 250, lsParams);
                    }                
                    
                }

                // On success the caller's dataset is replaced by what GetData returns for the
                // built query.
                oDsUploadList = oDBmanager.GetData(sSQL, false);
                return CEnumerator.ReturnCode.POSITIVE;
            }
            catch (System.Exception exc)
            {
                lparameters = new List<string>();
                lparameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Documents, 1, lparameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NEGATIVE);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                moDiag = null;
                oDBmanager = null;
                lparameters = null;
                lsParams = null;
            }
            // This point is reached only after an exception, so vRetVal is still NEGATIVE. The
            // success path returns from inside the try block.
            return vRetVal;
        }
        #endregion
    }
}
