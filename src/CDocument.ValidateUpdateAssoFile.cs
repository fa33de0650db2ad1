/*
 * Validates, deletes and reads file associations, and builds and checks the input schema for
 * reading details from a file. Public entry points take a DataSet whose first "INPUT_MAIN" row
 * carries the fields. Validators first check the table's shape with CTools.ValidateInputDataTable,
 * then confirm existence by counting rows in FILE_INFO_ASSO or FILE_INDEX through CDBManager.
 * Problems are reported by appending messages to the shared moBaton.Messages, and each method
 * returns Failure unless every check passes. DeleteAssoFile runs ValidateDeleteAssoFile before
 * executing its single SQL statement, and every method brackets its work with WrenchDiagnosis
 * Start and End.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Data.SqlClient;
using Wrench_DataContract.Utilities;
using System.Security.Cryptography;
using Wrench_FileManager;
using Wrench_Radar;
using Newtonsoft.Json;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;



namespace PelvaNix
{
    public partial class CDocument
    {
        #region"Manage Associated File"

        /// <summary>
        /// This function is used to validate the given file association before it is updated
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken </returns>
        public CEnumerator.ReturnCode ValidateUpdateAssoFile(DataSet oDsInput)
        {

            // Created before the try so the finally block can always log the matching End, even on
            // an early return or an exception.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            // Starts as Failure and is switched to Success only as the last step, so an early
            // return or a caught exception reports Failure.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsQurey = null;
            List<string> strValue = null;
            // Gathers the outcome of the checks that do not return at once, so one call can add
            // several messages (missing association and bad type, for example) before failing.
            bool IsvalidStatus = true;
            int iAssoFile = 0;
            int iFileID = 0;
            int eAssoFileType = 0;
            string strMessage = "";
            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The tests short-circuit in order, so Rows[0] is read only once a row exists.
                // FILE_ASSO_ID must parse as an int: "12" gives 12, while "" or "abc" throws here,
                // and the catch below turns that into message 100001 carrying the exception's
                // Message text.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"].ToString(), out iAssoFile))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004, null));
                }


                // Shape check of INPUT_MAIN. It has already put its own messages on moBaton, so
                // this only returns Failure, and the finally block still runs.
                if (ValidateDataUpdateAssoFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    IsvalidStatus = false;
                    return eRetCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                oDsQurey = new DataSet();


                // Builds an equality parameter on FILE_ASSO_ID in oDsQurey, which GetRowCount uses
                // to count matching FILE_INFO_ASSO rows. A count of zero means the association
                // does not exist.
                CSQLManager.MakeParm(ref oDsQurey, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.TypeInteger, iAssoFile.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Does not return on a missing association, so the type checks below can still add
                // their messages in the same call.
                if (oDBManager.GetRowCount("FILE_INFO_ASSO", "FILE_ASSO_ID", oDsQurey) == 0)
                {
                    IsvalidStatus = false;


                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100116));
                }
                // A DataRow field holding no value reads as DBNull, not null. Its ToString is
                // empty, so TryParse fails and no type-specific check runs or adds a message. A
                // missing FILE_ASSO_TYPE column makes the indexer throw, which lands in the catch.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"] != null)
                {
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_TYPE"].ToString(), out eAssoFileType))
                    {
                        // Enum.IsDefined on an int accepts only numbers equal to a declared
                        // FileAssociationType member. Any other number is rejected with message
                        // 100113.
                        if (!Enum.IsDefined(typeof(CEnumerator.Document.FileAssociationType), eAssoFileType))
                        {
                            IsvalidStatus = false;


                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100113));
                        
                        }
                        else
                        {
                            if (eAssoFileType == (int)CEnumerator.Document.FileAssociationType.Document)
                            {
                                // A fresh DataSet keeps the FILE_ASSO_ID parameter added earlier
                                // out of this FILE_INDEX query.
                                oDsQurey = new DataSet();
                                // The parse result is not checked. An unparseable or empty
                                // ASSO_FILE_ID leaves iFileID at 0, so the lookup searches for
                                // FILE_ID 0.
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ASSO_FILE_ID"].ToString(), out iFileID);
                                CSQLManager.MakeParm(ref oDsQurey, "FILE_ID", CEnumerator.DBManager.DataTypes.TypeInteger, iFileID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A Document association must point at a file that has a row in
                                // FILE_INDEX.
                                if (oDBManager.GetRowCount("FILE_INDEX", "FILE_ID", oDsQurey) == 0)
                                {
                                    IsvalidStatus = false;


                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100114));
                                }
                            }
                            else if (eAssoFileType == (int)CEnumerator.Document.FileAssociationType.External)
                            {
                                // An External association needs non-empty FILE_ASSO_INFO. DBNull
                                // converts to an empty string, so a missing value fails this test.
                                if (string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_INFO"].ToString()))
                                {
                                    IsvalidStatus = false;


                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100115));

                                }

                            }

                        }
                    }
                }
                // Reached only when nothing threw, so the flag alone decides between Success and
                // Failure.
                if (IsvalidStatus)
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // Any exception, including the NucleusException thrown by the guard above, becomes
                // message 100001 with the exception text, and eRetCode stays Failure.
                strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));
            }
            finally
            {
                // Runs on every exit path, early returns included, so each Start has a matching
                // End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oDsQurey = null;
                strValue = null;
            }
            return eRetCode;
        }
        /// <summary>
        /// This function is used to valdiate input dataset for UpdateAssoFile
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken datatype:CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataUpdateAssoFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            string strTableName = string.Empty;
            string strPrimaryKeys = string.Empty;
            string strColumnsMandatory = string.Empty;
            // Collects messages that ValidateInputDataTable adds through its ref argument. The
            // finally block merges them into moBaton, so they are reported even if an exception
            // follows.
            List<CMessage> Messages = null;
            List<string> strValue = null;

            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oCTools = new CTools(ref moBaton);

                Messages = new List<CMessage>();
                if (oDsInput != null)
                {
                    // An empty DataSet is reported with message 180009 under the Temp module, not
                    // the Document module.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Temp, (int)CEnumerator.MessageID.DTD_MSG_180009));
                        return eRetCode;
                    }
                    else
                    {
                        CTools oTool = new CTools(ref moBaton);
                        // INPUT_MAIN TABLE
                        strTableName = "INPUT_MAIN";
                        // Comma-separated column lists handed to ValidateInputDataTable. Both
                        // lists name PROCESS_ID and FILE_ASSO_ID, and its boolean result alone
                        // decides Success.
                        strColumnsMandatory = "PROCESS_ID,FILE_ASSO_ID";
                        strPrimaryKeys = "PROCESS_ID,FILE_ASSO_ID";

                        if (oTool.ValidateInputDataTable(CEnumerator.Modules.Document, ref Messages, ref oDsInput, strTableName, strColumnsMandatory, strPrimaryKeys))
                        {
                            eRetCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
                else
                {
                    // A null DataSet gets message 100004 directly, with no exception thrown.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004));
                }
            }
            catch (Exception oExp)
            {
                strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));
            }
            finally
            {
                // The merge sits in finally so messages gathered before a failure are not lost.
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                strValue = null;
                Messages = null;
                oDiag = null;
            }
            return eRetCode;
        }


        /// <summary>
        /// This function is used to delete the given file association
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken </returns>
        public CEnumerator.ReturnCode DeleteAssoFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            List<string> strValue = null;
            List<string> strPara = null;
            List<string> lstSql = null;
            string strMessage = "";
            DataSet oDsEDMSMaster;
            int iAssoFile = 0;
            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Unlike the validator, this guard does not parse FILE_ASSO_ID. That check happens
                // inside ValidateDeleteAssoFile, which fails unless the id parses.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004, null));
                }

                // Validation must come first: it checks the input's shape and confirms the
                // association exists, adding its own messages before returning Failure.
                if (ValidateDeleteAssoFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eRetCode;
                }
                // The parse result can be ignored here because ValidateDeleteAssoFile has already
                // proved FILE_ASSO_ID is an integer.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"].ToString(), out iAssoFile);

                oDsEDMSMaster = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                lstSql = new List<string>();


                // The association id is the only parameter substituted into the statement that
                // GetSQL returns for SQLID_2059.
                strPara = new List<string>();
                strPara.Add(iAssoFile.ToString());
                lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.SQLID.SQLID_2059, strPara));



                // The list holds exactly one statement at this point. A Failure from ExecuteSQL
                // ends the call with Failure, and no success message is added.
                if (lstSql.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(lstSql) == CEnumerator.ReturnCode.Failure)
                    {
                        eRetCode = CEnumerator.ReturnCode.Failure;
                        return eRetCode;
                    }
                }
                // Success here means only that ExecuteSQL did not report Failure. The number of
                // rows affected is not checked.
                eRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                strValue = null;
                lstSql = null;
                strPara = null;
            }
            return eRetCode;
        }
        /// <summary>
        /// This function is used to valdiate input dataset for DeleteAssoFile
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken datatype:CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateDeleteAssoFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsQurey = null;
            bool IsvalidStatus = true;
            int iAssoFile = 0;
            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Same guard as the update validator. A missing table, a missing row or a
                // non-integer FILE_ASSO_ID throws into the catch, which records message 100001.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"].ToString(), out iAssoFile))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004, null));
                }


                // Runs the shared shape check, which requires PROCESS_ID and FILE_ASSO_ID in
                // INPUT_MAIN, before any database access.
                if (ValidateDataUpdateAssoFile(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    IsvalidStatus = false;
                    return eRetCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                oDsQurey = new DataSet();


                CSQLManager.MakeParm(ref oDsQurey, "FILE_ASSO_ID", CEnumerator.DBManager.DataTypes.TypeInteger, iAssoFile.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Deleting needs only an existing association row. No type or target-file check is
                // made here.
                if (oDBManager.GetRowCount("FILE_INFO_ASSO", "FILE_ASSO_ID", oDsQurey) == 0)
                {
                    IsvalidStatus = false;


                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100116));
                }


                if (IsvalidStatus)
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // Records the exception text as message 100001. eRetCode keeps its Failure value.
                List<string> strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oDsQurey = null;
            }
            return eRetCode;
        }
        /// <summary>
        /// This function is used to valdiate input dataset for DeleteAssoFile
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken datatype:CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataDeleteAssoFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            string strTableName = string.Empty;
            string strPrimaryKeys = string.Empty;
            string strColumnsMandatory = string.Empty;
            List<CMessage> Messages = null;
            List<string> strValue = null;

            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oCTools = new CTools(ref moBaton);

                Messages = new List<CMessage>();
                if (oDsInput != null)
                {
                    // Mirrors the update shape check: an empty DataSet yields the Temp-module
                    // message 180009 and returns Failure, and the finally block still merges any
                    // collected messages.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Temp, (int)CEnumerator.MessageID.DTD_MSG_180009));
                        return eRetCode;
                    }
                    else
                    {
                        CTools oTool = new CTools(ref moBaton);
                        // INPUT_MAIN TABLE
                        strTableName = "INPUT_MAIN";
                        // Passes the same mandatory and key column lists as
                        // ValidateDataUpdateAssoFile, so both methods make the same
                        // ValidateInputDataTable call.
                        strColumnsMandatory = "PROCESS_ID,FILE_ASSO_ID";
                        strPrimaryKeys = "PROCESS_ID,FILE_ASSO_ID";




                        if (oTool.ValidateInputDataTable(CEnumerator.Modules.Document, ref Messages, ref oDsInput, strTableName, strColumnsMandatory, strPrimaryKeys))
                        {
                            eRetCode = CEnumerator.ReturnCode.Success;
                        }
                    }

                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004));
                }



            }
            catch (Exception oExp)
            {
                strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));
            }
            finally
            {
                // Collected messages are copied to moBaton on every exit, including the early
                // return for an empty DataSet.
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                strValue = null;
                Messages = null;
                oDiag = null;
            }
            return eRetCode;
        }
        /// <summary>
        /// This function used to fetch associated file details for the given file
        /// </summary>
        /// <param name="iFileID">indicate the file Id whose associations are fetched</param>
        /// <param name="oDsAssoFileDetails">Dataset receiving the associated file details</param>
        /// <returns>Return code indicating success or failure of the task undertaken </returns>

        public CEnumerator.ReturnCode GetAssoFileDetails(int iFileID, ref DataSet oDsAssoFileDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
           
            List<string> strValue = null;
            List<string> strPara = null;
            List<string> strTableNames = null;
            List<SQL> listSql = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Only negative ids are rejected. Zero passes through and is used in the query as
                // it is.
                if (iFileID < 0)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004));
                    return eRetCode;
                }
                oDBManager = new CDBManager(ref moBaton);

                // strTableNames runs parallel to listSql: entry i names the table that query i
                // returns. The count test below compares against it to confirm each query produced
                // a table.
                strTableNames = new List<string>();
                listSql = new List<SQL>();



                #region "Get File Info Asso"

                strPara = new List<string>();
                strPara.Add(iFileID.ToString());
                // The query text comes from GetSQL for Document id 295, and the file id is its
                // only parameter.
                listSql.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 295), Parameter = strPara });
                strTableNames.Add("FILE_INFO_ASSO");


                 // The caller's DataSet is replaced through the ref parameter before the check. On
                 // the failure path below the caller sees whatever GetData returned, including
                 // null.
                 oDsAssoFileDetails = oDBManager.GetData(listSql, false);
                // With one query queued, a result with no tables (or a null result) fails with
                // message 100112.
                if (oDsAssoFileDetails == null || oDsAssoFileDetails.Tables.Count < strTableNames.Count)
                {
                   
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100112));
                    return eRetCode;
                }
                // Renames the first result table to FILE_INFO_ASSO so callers can find it by name
                // instead of by position.
                oDsAssoFileDetails.Tables[0].TableName = strTableNames[0];





                #endregion

                eRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                strValue = new List<string>();
                strValue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strValue));

            }
            finally
            {
                // Only references are cleared here. The caller's DataSet stays as assigned above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                strTableNames = null;
                strValue = null;
                strPara = null;
            }
            return eRetCode;
        }
        #endregion
        #region "Getting the details from Filenet"
       
        



        /// <summary>
        /// This function is used to create schema for GetDetailsFromFile
        /// </summary>
        /// <returns>DataSet in the created schema datatype:DataSet</returns>
        public DataSet GetSchemaGetDetailsFromFile()
        {
            // Returns an empty INPUT_MAIN table with no rows for callers to fill. There is no
            // catch, so an exception reaches the caller after the finally block logs End.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable dtTable = null;

            DataSet oDsOutput = new DataSet();
            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oDataTool = new CTools(ref moBaton);

                // INPUT_MAIN TABLE
                dtTable = new DataTable();
                dtTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column added with true for the last flag, and it is also
                // the single primary-key column set below.
                oDataTool.AddInputDataColumn(ref dtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.TypeInteger, true, true);
                oDataTool.AddInputDataColumn(ref dtTable, "FILE_ID", CEnumerator.DBManager.DataTypes.TypeInteger,true, false);
                oDataTool.AddInputDataColumn(ref dtTable, "TEMP_FILE_URL", CEnumerator.DBManager.DataTypes.TypeString, true, false);
                oDataTool.AddInputDataColumn(ref dtTable, "FILE_NAME", CEnumerator.DBManager.DataTypes.TypeString, true, false);
                // TEMPLATE_ID belongs to the schema, and ValidateDataGetDetailsFromFile names it
                // in both of its column lists.
                oDataTool.AddInputDataColumn(ref dtTable, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.TypeInteger, true, false); //for Template Migration
                // Once PROCESS_ID is the primary key, the DataTable rejects a row with a duplicate
                // or null PROCESS_ID when it is added.
                oDsOutput.Tables.Add(dtTable);

                // INPUT_MAIN TABLE KEY
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                dtTable = null;
            }
            return oDsOutput;
        }

        /// <summary>
        /// This function is used to valdiate input dataset for GetDetailsFromFile
        /// </summary>
        /// <param name="oDsInput">Input dataset datatype:DataSet</param>
        /// <returns>Return code indicating success or failure of the task undertaken datatype:CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataGetDetailsFromFile(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            string strTableName = string.Empty;
            string strColumnsToCheck = string.Empty;
            string strColumnsMandatory = string.Empty;
            List<CMessage> Messages = null;
            List<string> strvalue = null;
            try
            {
                // Wrench Diagnosis process has been starting Here..  
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Unlike the other validators, null or empty input throws instead of adding its
                // message directly. The catch then records it as message 100001 with the exception
                // text.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100004, null));
                }

                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Temp, (int)CEnumerator.MessageID.DTD_MSG_180009, null));
                }

                CTools oCTools = new CTools(ref moBaton);
                Messages = new List<CMessage>();


                // INPUT_MAIN TABLE
                strTableName = "INPUT_MAIN";
                // Five columns are named in the first list, and only PROCESS_ID and TEMPLATE_ID in
                // the second. ValidateInputDataTable's boolean result decides Success.
                strColumnsToCheck = "PROCESS_ID,FILE_ID,TEMP_FILE_URL,FILE_NAME,TEMPLATE_ID";  //For Template Migration
                strColumnsMandatory = "PROCESS_ID,TEMPLATE_ID";
                if (oCTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref Messages, ref oDsInput, strTableName, strColumnsToCheck, strColumnsMandatory))
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // Failure is set again in the catch, so a caught exception always reports Failure.
                eRetCode = CEnumerator.ReturnCode.Failure;
                strvalue = new List<string>();
                strvalue.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.MessageID.DTD_MSG_100001, strvalue));
            }
            finally
            {
                // Messages from ValidateInputDataTable are merged into moBaton on every exit, even
                // after an exception.
                if (Messages != null && Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(Messages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                Messages = null;
                strvalue = null;
            }
            return eRetCode;
        }
        #endregion
    }
}
