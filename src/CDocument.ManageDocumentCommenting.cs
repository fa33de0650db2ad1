/*
 * Carries out document commenting and file registration requests on CDocument. Each request takes
 * or returns DataSets and reports through a CEnumerator.ReturnCode, with messages added to
 * moBaton.Messages. Write paths validate the input DataSet, turn its rows into SQL text through
 * CSQLManager, and hand all statements to a single CDBManager.ExecuteSQL call. Read paths build
 * one query and return what CDBManager.GetData yields through a ref parameter.
 * ManageDocumentCommenting needs ValidateManageDocumentCommenting to pass before it looks up the
 * document revision and queues add and delete statements, and two schema builders describe the
 * input tables the callers are expected to fill.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Web;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Registers one file detail record from the first row of INPUT_MAIN, ignoring any further
        /// rows. Returns Sucessful only when the insert executes; a failed ExecuteSQL leaves
        /// Exception without adding a message here, while thrown errors are reported through the
        /// catch block.
        /// </summary>
        public CEnumerator.ReturnCode RegisterFiles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Exception so every early return and the catch block report failure unless
            // the insert is confirmed.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Exception;
            DataSet oDsSQLParams = null;
            List<string> oErrorMessage = null;
            List<string> SQLs = null;

            string sPath = string.Empty;
            int nFetchRecordCount = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // Thrown rather than returned so the catch block puts the text of message 2 inside
                // message 1 before returning Exception.
                if (oDsInput == null || (oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") != true || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                }
                // Only an Exception result stops here; any other return from ValidateRegisterFiles
                // lets registration go ahead.
                if (ValidateRegisterFiles(oDsInput) == CEnumerator.ReturnCode.Exception)
                {
                    return ReturnCode; //Return -1 if incorrect data passed to function
                }
                SQLs = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                // Reserves one new identifier for the detail row before the parameters are built,
                // so the insert carries its own key.
                nFetchRecordCount = GetNextId(CEnumerator.Document.Identifiers.DOC_REGISTER_FILE_DTL_ID, 1);
                oDsSQLParams = new DataSet();
                // All values are read from Rows[0]; a DBNull value turns into an empty string
                // through ToString, and a column missing from INPUT_MAIN makes the DataRow indexer
                // throw, which lands in the catch.
                CSQLManager.MakeParm(ref oDsSQLParams, "REGISTER_FILE_DTL_ID", CEnumerator.DBManager.DataTypes.INTEGER, nFetchRecordCount.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsSQLParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsSQLParams, "FILE_PATH", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_PATH"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsSQLParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsSQLParams, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // The named statement REGISTER_FILE_DETAILS is filled from the parameter set, so
                // the list holds exactly this one statement.
                SQLs.Add(CSQLManager.GetSQL("REGISTER_FILE_DETAILS", oDsSQLParams));
                if (SQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(SQLs) == CEnumerator.ReturnCode.Sucessful)
                    {
                        ReturnCode = CEnumerator.ReturnCode.Sucessful;
                    }
                }
                else
                {
                    ReturnCode = CEnumerator.ReturnCode.NoResults;
                }
                return ReturnCode;
            }
            catch (Exception ex)
            {
                // Message 1 takes the exception text as its parameter, so callers see the cause in
                // moBaton.Messages.
                oErrorMessage = new List<string>();
                oErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorMessage, 1));
                return ReturnCode;
            }
            finally
            {
                // Runs on every exit, including early returns and the catch, so the End diagnosis
                // always pairs with the Begin one.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oDsSQLParams = null;
                oErrorMessage = null;
                SQLs = null;
            }
        }
        /// <summary>
        /// Returns registered file rows through oDsRegisteredFileDetails, optionally narrowed by a
        /// filter built from the first table of oDsFilterCondition. Reports Sucessful whenever
        /// GetData returns without throwing, even if no rows come back.
        /// </summary>
        public CEnumerator.ReturnCode GetRegisteredFiles(ref DataSet oDsRegisteredFileDetails, DataSet oDsFilterCondition)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Exception;
            CUtility oCUtility = null;
            List<string> oErrorMessage = null;
            List<string> oParameterList = null;
            List<SQL> SQLs = null;

            #region VARIABLE_DECLARATION 
            string sFilterCriteria = string.Empty;
            string sSQL = string.Empty;
            #endregion

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);

                // A null, tableless or empty filter set yields no criteria, so query 282 runs
                // unfiltered.
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > 0 && oDsFilterCondition.Tables[0].Rows.Count > 0)
                {
                    sFilterCriteria = oCUtility.MakeFilterCondition(oDsFilterCondition);
                }
                else
                {
                    sFilterCriteria = string.Empty;
                }

                if (sFilterCriteria.Length > 0)
                {
                    // The criteria must join the query as an AND clause. Text that already starts
                    // with and, ignoring case and leading spaces, is used as it is; otherwise it
                    // is wrapped, so ORDER_ID = 5 becomes AND ( ORDER_ID = 5 ) with surrounding
                    // spaces.
                    if (!sFilterCriteria.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
                    {
                        sFilterCriteria = " AND ( " + sFilterCriteria + " ) ";
                    }
                }

                oParameterList = new List<string>();
                // The criteria string, possibly empty, is the only parameter substituted into
                // query 282.
                oParameterList.Add(sFilterCriteria);
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 282, oParameterList);

                SQLs = new List<SQL>();
                // FilterCriteria is set on the SQL object only when it is non-empty, so an
                // unfiltered request carries no FilterCriteria value.
                if (sFilterCriteria.Length > 0)
                {
                    SQLs.Add(new SQL() { Query = sSQL, FilterCriteria = sFilterCriteria });
                }
                else
                {
                    SQLs.Add(new SQL() { Query = sSQL });
                }
                // The result replaces whatever DataSet the caller passed in.
                oDsRegisteredFileDetails = oDBManager.GetData(SQLs); ;

                ReturnCode = CEnumerator.ReturnCode.Sucessful;
                return ReturnCode;
            }
            catch (Exception ex)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorMessage, 1));
                return ReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oDsFilterCondition = null;
                oErrorMessage = null;
                oParameterList = null;
                SQLs = null;
                oCUtility = null;
            }
        }

        /// <summary>
        /// Builds the input layout for ManageDocumentCommenting. INPUT_MAIN holds PROCESS_ID and
        /// IDOC_ID, ADD_DOCUMENT_COMMENTING holds PATH, MACHINE_NAME and COMMENT_TYPE, and
        /// DELETE_DOCUMENT_COMMENTING holds COMMENT_TYPE, each table also carrying PROCESS_ID.
        /// INPUT_MAIN is keyed on PROCESS_ID, so adding two rows with the same PROCESS_ID is
        /// rejected. There is no catch, so an error while building reaches the caller after the End
        /// diagnosis.
        /// </summary>
        private DataSet GetSchemaManageDocumentCommenting()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oDataTable = null;
            DataSet oDataSet = new DataSet();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CTools oCTools = new CTools(ref moBaton);
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oCTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "ADD_DOCUMENT_COMMENTING";
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                oCTools.AddInputDataColumn(ref oDataTable, "PATH", CEnumerator.DBManager.DataTypes.STRING, true);
                oCTools.AddInputDataColumn(ref oDataTable, "MACHINE_NAME", CEnumerator.DBManager.DataTypes.STRING, true);
                oCTools.AddInputDataColumn(ref oDataTable, "COMMENT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oDataSet.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "DELETE_DOCUMENT_COMMENTING";
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                oCTools.AddInputDataColumn(ref oDataTable, "COMMENT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true);
                oDataSet.Tables.Add(oDataTable);

                // Defining Primary Key of the Table
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDataTable = null;
            }
            return oDataSet;
        }
        /// <summary>
        /// Adds at most one comment record and deletes any number of comment types for the document
        /// named in INPUT_MAIN, sending all statements in one ExecuteSQL call. Returns Sucessful
        /// only when validation passes, the revision row is found and execution succeeds. When
        /// there are no add or delete rows, nothing is executed and Sucessful is still returned.
        /// </summary>
        public CEnumerator.ReturnCode ManageDocumentCommenting(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Exception;
            DataSet oDataSet = null;

            DataSet oDsSQLParams = null;
            List<string> oErrorMessage = null;
            List<string> oParameterList = null;
            List<string> oSQLStatements = null;

            string sCommentType = string.Empty;
            string sPath = string.Empty;
            int nIDocId = -1;
            int nIntRevNo = -1;
            int nVersionNo = -1;
            int nDocCommentId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // IDOC_ID in the first INPUT_MAIN row must parse as an int; a DBNull value gives
                // an empty string, fails the parse and returns Exception with message 2.
                if (oDsInput == null || (oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") != true || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nIDocId) != true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return ReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                // The validator repeats the IDOC_ID check and records its own messages, so a
                // failure here returns without adding another.
                if (ValidateManageDocumentCommenting(ref oDsInput) != CEnumerator.ReturnCode.Sucessful)
                {
                    return ReturnCode; // Validation Failure
                }

                // RetrieveDocumentRevisionNoBasedOnIDOCID
                oParameterList = new List<string>();
                oParameterList.Add(nIDocId.ToString());
                // Query 249, given only the document id, supplies INT_REV_NO and VERSION_NO from
                // its first row; when it returns no row, message 258 is added and Exception is
                // returned.
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 249, oParameterList), false);
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258));
                    return ReturnCode;
                }


                // The parse results are not checked. A column value that is not an int leaves the
                // number at 0, because TryParse sets its out argument to 0 on failure, and that 0
                // goes into the comment record.
                int.TryParse(oDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nIntRevNo);
                int.TryParse(oDataSet.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nVersionNo);
                // The comment id is taken once per call and only the add statement below uses it.
                nDocCommentId = GetNextId(CEnumerator.Document.Identifiers.DOC_COMMENT_ID, 1);

                oSQLStatements = new List<string>();
                // Only the first ADD_DOCUMENT_COMMENTING row becomes an insert. The user id and
                // login name come from moBaton, not from the input.
                if (oDsInput.Tables.Contains("ADD_DOCUMENT_COMMENTING") && oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Rows.Count > 0)
                {
                    oDsSQLParams = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQLParams, "DOC_COMMENT_ID", CEnumerator.DBManager.DataTypes.INTEGER, nDocCommentId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, nIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INTEGER, nIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "VERSION_NO", CEnumerator.DBManager.DataTypes.INTEGER, nVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "COMMENT_TYPE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Rows[0]["COMMENT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // PATH and MACHINE_NAME pass through CTools.CompileSQL before becoming
                    // parameters; the other values are used as read.
                    CSQLManager.MakeParm(ref oDsSQLParams, "PATH", CEnumerator.DBManager.DataTypes.STRING, oCTools.CompileSQL(oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Rows[0]["PATH"].ToString()), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQLParams, "MACHINE_NAME", CEnumerator.DBManager.DataTypes.STRING, oCTools.CompileSQL(oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Rows[0]["MACHINE_NAME"].ToString()), CEnumerator.DBManager.DBOperators.EqualTo);

                    // The named statement DOCUMENT_COMMENTING is filled from the parameter set
                    // built above and queued ahead of any deletes.
                    oSQLStatements.Add(CSQLManager.GetSQL("DOCUMENT_COMMENTING", oDsSQLParams));
                }
                if (oDsInput.Tables.Contains("DELETE_DOCUMENT_COMMENTING") && oDsInput.Tables["DELETE_DOCUMENT_COMMENTING"].Rows.Count > 0)
                {
                    // Each delete row yields its own statement from query 2056, with document id,
                    // current user id and comment type in that order. For example, rows with
                    // COMMENT_TYPE 0 and 1 give two statements.
                    for (int nCnt = 0; nCnt < oDsInput.Tables["DELETE_DOCUMENT_COMMENTING"].Rows.Count; nCnt++)
                    {
                        oParameterList = new List<string>();
                        oParameterList.Add(nIDocId.ToString());
                        oParameterList.Add(moBaton.iUserId.ToString());
                        oParameterList.Add(oDsInput.Tables["DELETE_DOCUMENT_COMMENTING"].Rows[nCnt]["COMMENT_TYPE"].ToString());

                        oSQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2056, oParameterList));
                    }
                }
                // The Count test skips the database when nothing was queued. A failed execution
                // adds message 26 from the validation messages module and keeps ReturnCode at
                // Exception.
                if (oSQLStatements.Count > 0 && oDBManager.ExecuteSQL(oSQLStatements) != CEnumerator.ReturnCode.Sucessful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATIONMESSAGES, 26));
                    return ReturnCode; //ReturnCode=-1 
                }
                ReturnCode = CEnumerator.ReturnCode.Sucessful;
                return ReturnCode;
            }
            catch (Exception ex)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorMessage, 1));
                return ReturnCode; //ReturnCode = -1 is for exception
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oErrorMessage = null;
                oDBManager = null;
                oSQLStatements = null;
                oDsSQLParams = null;
                oParameterList = null;
                oCTools = null;
            }
        }
        /// <summary>
        /// Checks the input before ManageDocumentCommenting writes anything: a parseable IDOC_ID,
        /// the checks in ValidateDataUndoCheckOut, that the document exists, and the COMMENT_TYPE
        /// values in the add and delete tables. It stops at the first failure and returns
        /// Exception; Sucessful means every check passed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageDocumentCommenting(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Exception;
            List<string> oErrorMessage = null;

            int nIDocId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                if (oDsInput == null || (oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") != true || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nIDocId) != true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return ReturnCode;
                }

                // Validate Data Validations
                if (ValidateDataUndoCheckOut(oDsInput) != CEnumerator.ReturnCode.Sucessful)
                {
                    // No message is added on this path; whatever ValidateDataUndoCheckOut recorded
                    // is what the caller sees.
                    return ReturnCode;// ReturnCode=-1 is validation messages as per the scenario
                }
                //To check if document is in database
                if (IsDocumentExists(nIDocId) != true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 19));
                    return ReturnCode;
                }
                if (oDsInput.Tables.Contains("ADD_DOCUMENT_COMMENTING") && oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Rows.Count > 0 && oDsInput.Tables["ADD_DOCUMENT_COMMENTING"].Select("COMMENT_TYPE IS NULL OR COMMENT_TYPE NOT IN(0,1)").Length > 0)
                {
                    // The Select filter matches any row whose COMMENT_TYPE is null or outside 0
                    // and 1. A single row with COMMENT_TYPE 2 among valid rows is enough to reject
                    // the whole request with message 247, and a missing or empty table skips the
                    // check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 247));
                    return ReturnCode; //ReturnCode=-1 for validation message
                }
                if (oDsInput.Tables.Contains("DELETE_DOCUMENT_COMMENTING") && oDsInput.Tables["DELETE_DOCUMENT_COMMENTING"].Rows.Count > 0 && oDsInput.Tables["DELETE_DOCUMENT_COMMENTING"].Select("COMMENT_TYPE IS NULL OR COMMENT_TYPE NOT IN(0,1)").Length > 0)
                {
                    // The delete table follows the same rule and message, and is checked only
                    // after the add table has passed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 247));
                    return ReturnCode; //ReturnCode=-1 for validation message
                }
                ReturnCode = CEnumerator.ReturnCode.Sucessful;
                return ReturnCode;
            }
            catch (Exception ex)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorMessage, 1));
                return ReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oErrorMessage = null;
            }
        }
        /// <summary>
        /// Reads the current user's comment details for a document into roDsDocCommentDetails,
        /// choosing the query by whether a comment type is given.
        /// </summary>
        public CEnumerator.ReturnCode GetDocumentCommentingDetails(int iDocId, int? iCommentType, ref DataSet roDsDocCommentDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Exception;
            List<string> oErrorMessage = null;
            List<string> SQLParameter = null;
            string sSQL = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // A document id of zero or below returns NoResults without querying and leaves the
                // caller's DataSet untouched.
                if (iDocId > 0)
                {
                    // A type of 0 or more selects query 285 with document id, user id and type. A
                    // null or negative type selects query 284 with only document id and user id,
                    // so a call with 10 and null runs query 284 with 10 and the current user id.
                    if (iCommentType != null && iCommentType >= 0)
                    {
                        SQLParameter = new List<string>();
                        SQLParameter.Add(iDocId.ToString());
                        SQLParameter.Add(moBaton.iUserId.ToString());
                        SQLParameter.Add(iCommentType.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 285, SQLParameter);
                    }
                    else
                    {
                        SQLParameter = new List<string>();
                        SQLParameter.Add(iDocId.ToString());
                        SQLParameter.Add(moBaton.iUserId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 284, SQLParameter);
                    }
                }
                else
                {
                    ReturnCode = CEnumerator.ReturnCode.NoResults;
                    return ReturnCode;
                }


                // An empty statement from GetSQL is reported as NoResults and is not sent to the
                // database.
                if (sSQL.Length > 0)
                {
                    oDBManager = new CDBManager(ref moBaton);
                    roDsDocCommentDetails = new DataSet();
                    // The DataSet created on the line above is replaced by the result of GetData.
                    roDsDocCommentDetails = oDBManager.GetData(sSQL);
                }
                else
                {
                    ReturnCode = CEnumerator.ReturnCode.NoResults;
                    return ReturnCode;
                }

                ReturnCode = CEnumerator.ReturnCode.Sucessful;
                return ReturnCode;
            }
            catch (Exception ex)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oErrorMessage, 1));
                return ReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                oErrorMessage = null;
                SQLParameter = null;
            }
        }

        /// <summary>
        /// Describes the input for a file detail update: an INPUT_MAIN table with PROCESS_ID,
        /// FILE_ID, URN and COUT_PATH, keyed on PROCESS_ID so that duplicate PROCESS_ID rows are
        /// rejected. Like the commenting schema builder it has no catch, so failures reach the
        /// caller after the End diagnosis.
        /// </summary>
        public DataSet GetSchemaUpdateFileDetails()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataTable oDataTable = null;
            DataSet oDataSet = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CTools oCTools = new CTools(ref moBaton);
                oDataTable = new DataTable();
                oDataSet = new DataSet();

                oDataTable.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oCTools.AddInputDataColumn(ref oDataTable, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, false);
                oCTools.AddInputDataColumn(ref oDataTable, "URN", CEnumerator.DBManager.DataTypes.STRING, true);
                oCTools.AddInputDataColumn(ref oDataTable, "COUT_PATH", CEnumerator.DBManager.DataTypes.STRING, true);
                oDataSet.Tables.Add(oDataTable);

                // Defining Primary Key of the Table
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDataTable = null;
            }
            return oDataSet;
        }

    }
}
