/*
 * These methods of the partial CTransmittal class describe the input shape for removing a
 * transmittal and for updating its documents, check that input, and carry out the removal.
 * RemoveTransmittal calls ValidateRemoveTransmittal, which calls ValidateDataRemoveTransmittal. It
 * then opens a database transaction, reads the reference number and document rows, and detaches
 * any documents through DetachTransmittalDocs. Next it runs one batch of SQL statements, commits,
 * logs the removal and marks the reference number as deleted. ValidateUpdateTransmittalDocs
 * follows the same pattern: it checks the input's structure and then hands off to
 * ValidateTransmittalDocs. Every method writes its errors to moBaton.Messages and marks START and
 * END diagnosis around its work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using System.Web;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Returns a DataSet with one table, INPUT_MAIN, holding the integer columns PROCESS_ID and
        /// TRANS_ID. Callers fill one row of it and pass the set to RemoveTransmittal, which reads
        /// TRANS_ID from row 0.
        /// </summary>
        public DataSet GetSchemaRemoveTransmittal()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsSchema = null;
            DataTable dt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                CTools oTools = new CTools(ref moBaton);

                odsSchema = new DataSet();
                dt = new DataTable();

                dt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true, null, null, null, false, false, 0);    

                oTools.AddInputDataColumn(ref dt, "TRANS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);


                odsSchema.Tables.Add(dt);

                // With PROCESS_ID as the primary key, the DataTable refuses a second row that has
                // the same PROCESS_ID, so each process id appears once.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
               
            }
            finally
            {
                // There is no catch, so an exception while building the columns goes to the caller
                // after the END diagnosis has run, and no schema is returned.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                dt = null;
            }

            return odsSchema;
        }


        /// <summary>
        /// Checks only the structure of the removal input and returns SUCCESS only when
        /// ValidateInputDataTable accepts INPUT_MAIN. Messages from that call go into a local list
        /// and are copied into moBaton.Messages in the finally block, so they reach the caller on
        /// every exit path, including the early return.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveTransmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.ERROR;

            string sTableName = string.Empty;
            string sExpectedCols = string.Empty;
            string sNotNullCols = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oTitleData = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // A DataSet with no tables gets the PUBLIC message 36 and returns ERROR before
                    // any column check; the finally block still runs.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PUBLIC, 36), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                        return nReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // Both columns are listed as required and as expected, so a null TRANS_ID is
                    // reported here before ValidateRemoveTransmittal tries to parse it.
                    sNotNullCols = "PROCESS_ID,TRANS_ID";
                    sExpectedCols = "PROCESS_ID,TRANS_ID";

                   

                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oMessages, ref oDsInput, sTableName, sNotNullCols, sExpectedCols, null))
                    {
                        nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }

                }
                else
                {
                    // A null DataSet gets TRANSMITTAL message 2, the same code
                    // ValidateRemoveTransmittal uses for a negative id.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                }

            }
            catch (Exception ex)
            {
                // Any exception becomes TRANSMITTAL message 1 with the exception text as its title
                // data, and the return code stays ERROR.
                oTitleData = new List<string>();
                oTitleData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oTitleData), "", -1, -1, "", CEnumerator.MessageType.ERROR);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oMessages = null;
                oTitleData = null;
            }
            return nReturnCode;

        }


        /// <summary>
        /// Decides whether a removal may proceed. The steps run in order: structure, column data, a
        /// parsed id, the security check, and a lookup of the transmittal's status row. It returns
        /// SUCCESS only when every step passes and access is ALLOW.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTransmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.ERROR;

            DataSet odsForSecurity = null;

            List<string> oTitleData = null;

            int sTransId = -1;

            bool bSecurityCheck = true;

            int intTransStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // This guard comes before ValidateDataRemoveTransmittal so that reading Rows[0]
                // further down cannot fail on a missing table or an empty table.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }

                if (ValidateDataRemoveTransmittal(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return nReturnCode;
                }


                // Int32.TryParse writes 0 when the text does not parse, so the -1 start value
                // never survives this line. For example, "42" gives 42 and "-3" gives -3.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out sTransId);

                // Only a parsed negative id is rejected here, with TRANSMITTAL message 2.
                if (sTransId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }


                //Check for Transmittals Document Operations Security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Any answer other than ALLOW only clears the flag. The status lookup below still
                // runs, so a missing transmittal row is reported with message 90 even when access
                // was denied.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, (int)CEnumerator.Objects.TRANSMITTAL, CEnumerator.Transmittal.Security.TRANSMITT_OPERATIONS, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOW)
                {
                    bSecurityCheck = false;
                    }
                CDBManager oDBMgr = new CDBManager(ref moBaton);

                //Checking the transmittal status for deletion of transmittal
                odsForSecurity = new DataSet();
                // Builds a one-condition filter, TRANS_ID equal to the parsed id, that
                // GetFieldValue uses to find the TRANSMITTAL_MST row.
                CSQLManager.MakeParm(ref odsForSecurity, "TRANS_ID", CEnumerator.DBManager.DataTypes.INTEGER, sTransId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // If reading TRANS_STATUS for that id does not return SUCCESS, the method adds
                // TRANSMITTAL message 90 and returns ERROR.
                if (oDBMgr.GetFieldValue<int>("TRANSMITTAL_MST", "TRANS_STATUS", ref intTransStatus, odsForSecurity) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }

                // When security was denied the method returns ERROR here without adding a message
                // of its own.
                if (bSecurityCheck)
                {
                    nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception ex)
            {
                oTitleData = new List<string>();
                oTitleData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oTitleData), "", -1, -1, "", CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                odsForSecurity = null;
                oTitleData = null;
            }
            return nReturnCode;

        }

        /// <summary>
        /// Removes a transmittal in one database transaction. It reads the reference number and
        /// attached documents, detaches the documents if any exist, and builds a list of SQL
        /// statements that it executes in one call. After a successful commit it logs the removal
        /// and marks the reference number deleted. nCommit records whether a transaction is still
        /// open, and the finally block uses it to commit or roll back whatever the try block left
        /// open.
        /// </summary>
        public CEnumerator.ReturnCode RemoveTransmittal(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr = null;
            CTools oTools = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.ERROR;
            CEnumerator.ReturnCode nCommit = default(CEnumerator.ReturnCode);
            

            DataSet odsTransaction = null;
            DataSet odsGet = null;
            DataRow dr;
            DataSet dsFileUpload = null;

            List<string> oTitleData = null;

            List<string> oOut = null;
            List<string> oInput = null;
            List<string> oValidateIn = null;
            List<string> oGetData = null;


            string strRmkDesc = string.Empty;
            string strTransRefNo = string.Empty;

            Int32 sTransId = -1;
            
            Int32 nFileUploadID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oTools = new CTools(ref moBaton);
                // Checks the same shape as ValidateRemoveTransmittal, and it returns before the
                // transaction starts, so nothing has to be rolled back.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }

                if (ValidateRemoveTransmittal(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return nReturnCode;
                }

                // The id is parsed again from the same cell. ValidateRemoveTransmittal has already
                // rejected negative values.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out sTransId);
                oDBMgr = new CDBManager(ref moBaton);
                // nCommit holds the result of BEGIN. If BEGIN fails the method returns at once,
                // and the finally block does no transaction work because nCommit is ERROR.
                nCommit = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);

               

                if (nCommit == CEnumerator.ReturnCode.ERROR)
                {
                    return CEnumerator.ReturnCode.ERROR;
                }
                // oValidateIn and oGetData each carry the id as the single parameter for the
                // GetSQL templates built below.
                oValidateIn = new List<string>();
                oValidateIn.Add(sTransId.ToString());

                oGetData = new List<string>();
                oGetData.Add(sTransId.ToString());
                

                oOut = new List<string>();
                // Statement 3001 is the first entry of oOut, the list later passed as a whole to
                // ExecuteSQL.
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 3001, oGetData));

                oInput = new List<string>();
                // Two reads are made. Query 4 is reduced to TRANS_REF_NO and query 27 to TRANS_ID
                // and IDOC_ID. The code below takes table 0 as the reference-number result and
                // table 1 as the document rows.
                oInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 4, oGetData), "TRANS_REF_NO"));
                oInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 27, oGetData), "TRANS_ID,IDOC_ID"));               
                odsGet = new DataSet();
                odsGet = oDBMgr.GetData(oInput, false);
                // If fewer than two result tables come back, the method returns message 90 with
                // the transaction open, so the finally block rolls it back.
                if (odsGet == null || odsGet.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }
                // Detaching runs only when both the reference row and at least one document row
                // exist. Otherwise the removal goes straight on to the SQL batch.
                if (odsGet.Tables[0].Rows.Count > 0 && odsGet.Tables[1].Rows.Count > 0)
                {
                    odsTransaction = new DataSet();
                    // The detach input reuses the id as PROCESS_ID. The details table loses its
                    // PROCESS_ID column, takes the TRANS_ID and IDOC_ID rows through Merge, which
                    // also adds the TRANS_ID column, and then renames TRANS_ID to PROCESS_ID. For
                    // id 42 with documents 7 and 9, this gives INPUT_MAIN (42, 42) and details
                    // (42, 7) and (42, 9). The column must be removed before the rename, or the
                    // renamed column would clash with the existing one.
                    odsTransaction = GetSchemaDetachTransmittalDocs();
                    dr = odsTransaction.Tables["INPUT_MAIN"].NewRow();
                    dr["PROCESS_ID"] = sTransId;
                    dr["TRANS_ID"] = sTransId;
                    odsTransaction.Tables["INPUT_MAIN"].Rows.Add(dr);
                    odsTransaction.Tables["INPUT_TRANS_DOC_DETAILS"].Columns.Remove("PROCESS_ID");
                    odsTransaction.Tables["INPUT_TRANS_DOC_DETAILS"].Merge(odsGet.Tables[1]);
                    odsTransaction.Tables["INPUT_TRANS_DOC_DETAILS"].Columns["TRANS_ID"].ColumnName = "PROCESS_ID";
                    // AcceptChanges hands the rows to DetachTransmittalDocs in the Unchanged state
                    // rather than Added.
                    odsTransaction.AcceptChanges();
                    // If detaching fails, the method returns ERROR while nReturnCode is still
                    // ERROR, so the finally block rolls back the open transaction.
                    if (DetachTransmittalDocs(odsTransaction) == CEnumerator.ReturnCode.ERROR)
                    {
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }

                 dsFileUpload = new DataSet();
                 // Filters UPLOAD_DETAILS on three equal conditions: the transmittal id as
                 // OBJECT_ID, the TRANSMITTAL object type, and the CLEANED_UP status.
                 CSQLManager.MakeParm(ref dsFileUpload, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, sTransId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                 CSQLManager.MakeParm(ref dsFileUpload, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.TRANSMITTAL).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                 CSQLManager.MakeParm(ref dsFileUpload, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Files.CLEANED_UP).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                 
                 oDBMgr.GetFieldValue<Int32>("UPLOAD_DETAILS", "FILE_UPLOAD_ID", ref nFileUploadID, dsFileUpload);                



                //Mark TRANSMITTAL_MST,TRANSMITTAL_DOC and TRANSMITTAL_REMARKS as Inactive
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2020, oValidateIn));
                // These statements are added after 3001, all with the id as their only parameter.
                // The order of the list is the order in which ExecuteSQL receives them.
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2016, oValidateIn));
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2011, oValidateIn));
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2007, oValidateIn));
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2006, oValidateIn));
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2008, oValidateIn));
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.PUBLIC, 2057, oValidateIn));
                //Mark Attachments as Deleted
                oValidateIn = new List<string>();
                // The upload statement 2022 takes two parameters in this order: the numeric
                // TRANSMITTAL object type, then the id.
                oValidateIn.Add(((int)CEnumerator.Objects.TRANSMITTAL).ToString());
                oValidateIn.Add(sTransId.ToString());
                oOut.Add(CSQLManager.GetSQL(CEnumerator.Modules.UPLOAD, 2022, oValidateIn));

                // The whole batch is run in one ExecuteSQL call, and nReturnCode becomes SUCCESS
                // only if that call reports SUCCESS.
                if (oOut.Count > 0 && oDBMgr.ExecuteSQL(oOut) == CEnumerator.ReturnCode.SUCCESS)
                {
                    nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

                if (nReturnCode == CEnumerator.ReturnCode.SUCCESS && nCommit == CEnumerator.ReturnCode.SUCCESS)
                {
                    // nCommit is set to ERROR before the commit, so the finally block will neither
                    // commit again nor roll back. If the commit fails, the failure is logged and
                    // ERROR is returned, and the finally block then does no further transaction
                    // work.
                    nCommit = CEnumerator.ReturnCode.ERROR;
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : Remove Transmittal" + "\t" + " Transaction Commit Failed");
                        return CEnumerator.ReturnCode.ERROR;
                    }
                }

                // A failed batch returns ERROR with the transaction still open, so the finally
                // block rolls it back.
                if (nReturnCode != CEnumerator.ReturnCode.SUCCESS)
                {
                    return nReturnCode;
                }

                // These steps run after the commit. An exception here is recorded as message 1 by
                // the catch, but the database changes are already committed and the method still
                // returns SUCCESS. For example, the reference TR-7 gives the remark " Transmittal
                // 'TR-7' has been removed. ".
                strTransRefNo = odsGet.Tables[0].Rows[0]["TRANS_REF_NO"].ToString();
                strRmkDesc = " Transmittal " + "'" + strTransRefNo + "'"  + " has been removed. ";

                //Call the LogOperation subroutine to log the transmittal removal
                LogOperation(CEnumerator.LogOperations.TRANSMITTAL_REMOVED, (Int32)sTransId, strRmkDesc);

                //Mark the Transmittal Number Generated as Deleted in NUMBERS table
                CNumberGenerator CNG = new CNumberGenerator(ref moBaton);
                // The reference number is marked deleted together with the TRANSMITTAL object
                // type, outside the committed transaction.
                CNG.MarkDeletedNumbers(strTransRefNo, (int)CEnumerator.Objects.TRANSMITTAL);

            }
            catch (Exception ex)
            {
                oTitleData = new List<string>();
                oTitleData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oTitleData), "", -1, -1, "", CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Closes any transaction the try block left open. On success with the transaction
                // still open it commits. On failure with the transaction still open it rolls back.
                // nCommit is reset before each call so the transaction is closed only once.
                if(nReturnCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if(nCommit == CEnumerator.ReturnCode.SUCCESS)
                    {
                        nCommit = CEnumerator.ReturnCode.ERROR;
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : RemoveTransmittal" + "\t" + " Transaction Commit Failed");
                            // This assignment affects only the final return below. A return
                            // statement inside the try has already fixed its value before the
                            // finally block runs.
                            nReturnCode = CEnumerator.ReturnCode.ERROR;
                        }
                    }                    
                }
                else if(nCommit == CEnumerator.ReturnCode.SUCCESS)
                {
                    nCommit = CEnumerator.ReturnCode.ERROR;
                    // Rolling back covers every failure after BEGIN: too few result tables, a
                    // failed detach, a failed batch, or an exception before the commit.
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.SUCCESS)
                    {
                     oTools.TransactionErrorLogger("Method Name :RemoveTransmittal" + "\t" + " Transaction Rollback Failed");
                        nReturnCode = CEnumerator.ReturnCode.ERROR;
                    }
                }
                   

              

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBMgr = null;
                oTools = null;             
                odsTransaction = null;
                odsGet = null;
                dr = null;
                oTitleData = null;               
                oOut = null;
                oInput = null;                
                oValidateIn = null;
                oGetData = null; 
            }
            return nReturnCode;

        }


        /// <summary>
        /// Returns the two-table input shape for updating a transmittal's documents. INPUT_MAIN has
        /// PROCESS_ID and TRANS_ID and is keyed on PROCESS_ID. INPUT_TRANS_DOC_DETAILS holds one
        /// row per document, linked to the main row through PROCESS_ID.
        /// </summary>
        public DataSet GetSchemaUpdateTransmittalDocs()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet odsSchema = null;
            DataTable dt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oTools = new CTools(ref moBaton);

                dt = new DataTable();
                odsSchema = new DataSet();

                dt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "TRANS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0); 

                odsSchema.Tables.Add(dt);

                // Only INPUT_MAIN gets a primary key, so the details table accepts any number of
                // rows with the same PROCESS_ID.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                dt = null;
                // The first table stays in odsSchema. dt is reused for the new details table.
                dt = new DataTable();
                dt.TableName = "INPUT_TRANS_DOC_DETAILS";
                oTools.AddInputDataColumn(ref dt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false, null, null, null, false, false, 0); 
                oTools.AddInputDataColumn(ref dt, "COPIES", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);                
                oTools.AddInputDataColumn(ref dt, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);

                oTools.AddInputDataColumn(ref dt, "USER_REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_INDEX", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);

                oTools.AddInputDataColumn(ref dt, "OVERRIDEN_BY", CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);

                oTools.AddInputDataColumn(ref dt, "ROUTE_ON_RELEASE", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);

                oTools.AddInputDataColumn(ref dt, "PRINT_SIZE", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);

                // EXPECTED_RCPT_DATE is declared as DATE, while EXPECTED_RECEIVE_BACK_DATE is
                // declared as STRING.
                oTools.AddInputDataColumn(ref dt, "EXPECTED_RCPT_DATE", CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false, 0);

                oTools.AddInputDataColumn(ref dt, "EXPECTED_RECEIVE_BACK_DATE", CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref dt, "VERSION_NO", CEnumerator.DBManager.DataTypes.INTEGER, true, false, null, null, null, false, false, 0);
                // UpdateTransmittalDocs reads IS_OLD_REVISION on every row; as in the attach schema, 0 is the current revision.
                oTools.AddInputDataColumn(ref dt, "IS_OLD_REVISION", CEnumerator.DBManager.DataTypes.INTEGER, true, false, "0", null, null, false, false, 0);

                // The details table is added without a key or a relation, so rows are linked to
                // INPUT_MAIN only by matching PROCESS_ID values.
                odsSchema.Tables.Add(dt);

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oTools = null;
                dt = null;
            }

            return odsSchema;
        }


        /// <summary>
        /// Checks the structure of both update tables. ValidateInputDataTable runs on both before
        /// the results are combined, so messages about both tables are collected in one pass. It
        /// returns SUCCESS only when both checks return true.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateTransmittalDocs(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.ERROR;

            string sTableName = string.Empty;
            string sExpectedCols = string.Empty;
            string sNotNullCols = string.Empty;

            List<CMessage> oMessages = null;

            List<string> oTitleData = null;

            bool nStatInMain = false;
            bool nStatInTransDocs = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                CTools oTools = new CTools(ref moBaton);
                oMessages = new List<CMessage>();

                if (oDsInput != null)
                {
                    // Fewer than two tables gets the PUBLIC message 36 and an immediate ERROR,
                    // before either table is checked.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PUBLIC, 36), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                        return nReturnCode;
                    }

                    CTools oTool = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sNotNullCols = "PROCESS_ID, TRANS_ID";
                    sExpectedCols = "PROCESS_ID,TRANS_ID";

                    nStatInMain = oTool.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oMessages, ref oDsInput,
                                                        sTableName, sNotNullCols, sExpectedCols, null);

                    sTableName = "INPUT_TRANS_DOC_DETAILS";
                    // Many optional detail columns are listed as not-null here, while only
                    // PROCESS_ID and IDOC_ID are listed as expected columns.
                    sNotNullCols = "PROCESS_ID,IDOC_ID,COPIES,REMARKS,USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_NO_VALUE,ROUTE_ON_RELEASE,PRINT_SIZE,EXPECTED_RCPT_DATE,EXPECTED_RECEIVE_BACK_DATE,INT_APPR_STATUS_CODE,INT_REV_NO,VERSION_NO";
                    sExpectedCols = "PROCESS_ID,IDOC_ID";

                    // The same oMessages list is passed again, so messages from the INPUT_MAIN
                    // check and the details check are copied into moBaton together in the finally
                    // block.
                    nStatInTransDocs = oTool.ValidateInputDataTable(CEnumerator.Modules.TRANSMITTAL, ref oMessages, ref oDsInput,
                                                        sTableName, sNotNullCols, sExpectedCols, null);

                    // Both flags must be true; a failure in either table leaves ERROR.
                    if (nStatInMain)
                    {
                        if (nStatInTransDocs)
                        {
                            nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                }

            }
            catch (Exception ex)
            {
                oTitleData = new List<string>();
                oTitleData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oTitleData), "", -1, -1, "", CEnumerator.MessageType.ERROR);
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oTitleData = null;
                oMessages = null;
                oDiag = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Gates a document update in three steps: the input's shape, the column data, then
        /// ValidateTransmittalDocs with the ATTACH operation. It returns SUCCESS only when that
        /// last check returns SUCCESS.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateTransmittalDocs(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.ERROR;

            List<string> oTitleData = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // Only INPUT_MAIN is checked by name and for rows here. The details table is
                // checked later by ValidateDataUpdateTransmittalDocs.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) 
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2), "", -1, -1, "", CEnumerator.MessageType.ERROR);
                    return nReturnCode;
                }

                if (ValidateDataUpdateTransmittalDocs(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return nReturnCode;
                }


                // Updated documents are checked with the ATTACH operation code, so any rule that
                // ValidateTransmittalDocs ties to ATTACH applies to them as well.
                if (ValidateTransmittalDocs(oDsInput, CEnumerator.Transmittal.Operations.ATTACH) == CEnumerator.ReturnCode.SUCCESS)
                {
                    nReturnCode = CEnumerator.ReturnCode.SUCCESS; 
                }

            }
            catch (Exception ex)
            {
                oTitleData = new List<string>();
                oTitleData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oTitleData), "", -1, -1, "", CEnumerator.MessageType.ERROR);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oTitleData = null;
            }

            return nReturnCode;
        }

      
    }
}
