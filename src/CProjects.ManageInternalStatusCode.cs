/*
 * Validates and applies a batch of add, update and remove requests for internal status codes on
 * one order, held in a DataSet whose INPUT_MAIN row supplies the ORDER_ID.
 * ManageInternalStatusCode is the public entry point. It calls ValidateManageInternalStatusCode,
 * which first calls ValidateDataManageInternalStatusCode for per-table shape checks and then runs
 * database lookups. Only when both pass does it build one list of SQL statements and run them in a
 * single ExecuteSQL call. The methods report problems by adding messages to moBaton.Messages and
 * returning a ReturnCode, so callers read the messages instead of catching exceptions;
 * GetSchemaManageProjectReference separately builds an empty input DataSet with INPUT_MAIN,
 * ADD_ORDER_REF and REMOVE_ORDER_REF tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web.Services.Description;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
                       
namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Validates data management internal status code.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataManageInternalStatusCode(DataSet oDsInput)
        {
            // Diagnostics are opened with APP here and closed with DONE in the finally block, so
            // every exit pairs the two calls, including the early return for too few tables.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as UNSUCCESSFUL and becomes SUCCESSFUL only when all four table checks pass,
            // so an early return or a caught exception reports failure.
            CEnumerator.ReturnCode meReturnCode = CEnumerator.ReturnCode.UNSUCCESSFUL;
            String sTableName = String.Empty;
            String sPrimaryKeys = String.Empty;
            String sUniqueRows = String.Empty;
            // Collects the messages produced by the CTools checks; the finally block copies them
            // into moBaton.Messages, so they still reach the baton when an exception cuts the
            // checks short.
            List<CMessage> oMessages = null;
            List<String> sMessageParts = null;
            // One flag per input table, each set by its own check; all four must be true for
            // success.
            Boolean lbInputMainValidated = false;
            Boolean lbInputValidated = false;
            Boolean lbRemoveInputValidated = false;
            Boolean lbUpdateInputValidated = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APP);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // With fewer than four tables, the method adds BIZLOGIC message 36 and returns
                    // UNSUCCESSFUL before any per-table check runs.
                    if ((oDsInput.Tables.Count < 4))
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        return meReturnCode;
                    }
                    else
                    {
                        CTools oTools = new CTools(ref moBaton);
                        sTableName = "INPUT_MAIN";
                        // INPUT_MAIN passes PROCESS_ID and ORDER_ID as both the key list and the
                        // unique-row list.
                        sPrimaryKeys = "PROCESS_ID,ORDER_ID";
                        sUniqueRows = "PROCESS_ID,ORDER_ID";
                        // All four checks run even if an earlier one fails, and each appends to
                        // the same oMessages list, so one call can report problems in several
                        // tables at once.
                        lbInputMainValidated = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTS, ref oMessages, ref oDsInput, sTableName, sPrimaryKeys, sUniqueRows);

                        sTableName = "ADD_INT_STATUS_CODE";
                        // The add table's key list names all four columns, while the unique-row
                        // list set below uses only PROCESS_ID and INT_STATUS_CODE.
                        sPrimaryKeys = "PROCESS_ID,INT_STATUS_CODE,INT_STATUS_DESC,REVISION_REQUIRED";
                        // For the add table, unique-row columns are passed only when it has more
                        // than one row; with zero or one row an empty string is passed. The update
                        // and remove tables use a threshold of more than zero rows instead.
                        if (oDsInput.Tables.Contains("ADD_INT_STATUS_CODE") && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 1)
                        {
                            sUniqueRows = "PROCESS_ID,INT_STATUS_CODE";
                        }
                        else
                        {
                            sUniqueRows = String.Empty;
                        }
                        lbInputValidated = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTS, ref oMessages, ref oDsInput, sTableName, sPrimaryKeys, sUniqueRows);

                        sTableName = "UPDATE_INT_STATUS_CODE";
                        sPrimaryKeys = "PROCESS_ID,INT_STATUS_CODE,INT_STATUS_DESC,REVISION_REQUIRED";
                        // Uniqueness on PROCESS_ID and INT_STATUS_CODE is requested whenever the
                        // update table has any row; an absent or empty table gets an empty string.
                        if (oDsInput.Tables.Contains("UPDATE_INT_STATUS_CODE") && oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count > 0)
                        {
                            sUniqueRows = "PROCESS_ID,INT_STATUS_CODE";
                        }
                        else
                        {
                            sUniqueRows = String.Empty;
                        }
                        lbUpdateInputValidated = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTS, ref oMessages, ref oDsInput, sTableName, sPrimaryKeys, sUniqueRows);

                        sTableName = "REMOVE_INT_STATUS_CODE";
                        // Remove rows are keyed on PROCESS_ID and INT_STATUS_CODE alone, and
                        // INT_STATUS_CODE is the only column the delete statements in
                        // ManageInternalStatusCode read from them.
                        sPrimaryKeys = "PROCESS_ID,INT_STATUS_CODE";
                        if (oDsInput.Tables.Contains("REMOVE_INT_STATUS_CODE") && oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count > 0)
                        {
                            sUniqueRows = "PROCESS_ID,INT_STATUS_CODE";
                        }
                        else
                        {
                            sUniqueRows = String.Empty;
                        }
                        lbRemoveInputValidated = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.PROJECTS, ref oMessages, ref oDsInput, sTableName, sPrimaryKeys, sUniqueRows);

                        if ((lbInputMainValidated && lbInputValidated && lbUpdateInputValidated && lbRemoveInputValidated))
                        {
                            meReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
                        }
                    }
                }
                else
                {
                    // A null DataSet takes this branch and adds PROJECTS message 2, while the
                    // return code stays UNSUCCESSFUL.
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single message part of PROJECTS message 1, and
                // the method still returns UNSUCCESSFUL.
                sMessageParts = new List<String>();
                sMessageParts.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, sMessageParts, (int)CEnumerator.MessageEnviroment.BizTalk));
            }
            finally
            {
                // Runs on every exit, so messages gathered before an exception are kept; the check
                // skips a list that is empty or was never created because the input was null.
                if ((oMessages != null && oMessages.Count > 0))
                {
                    this.moBaton.Messages.AddRange(oMessages);
                }
                
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DONE);

                oDiag = null;
                oMessages = null;
                sPrimaryKeys = null;
                sMessageParts = null;
            }
            return meReturnCode;
        }

        /// <summary>
        /// Validates manage internal status code.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageInternalStatusCode(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            CEnumerator.ReturnCode meReturnCode = CEnumerator.ReturnCode.UNSUCCESSFUL;
            DataSet oDsTemp = null;
            DataSet oDsTemp2 = null;
            List<String> sMessageParts = null;
            List<String> sWhereParts = null;
            List<String> sSQL = null;
            String sInternalStatusCodes = String.Empty;
            // Receives the COUNT from the second add-query result. If parsing fails, TryParse sets
            // it to 0, which the check treats as no conflict.
            Int32 liCheckFiledCount = -1;
            // Parsed from ORDER_ID of the first INPUT_MAIN row and passed as the project id to
            // every lookup query.
            Int32 liProjectID = -1;
            // Starts true and is cleared by each failed content check. These checks do not return
            // early, so all of them can add their messages before the result is decided.
            Boolean lbValidationPassed = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APP);

                // The || chain short-circuits, so Rows[0] is read only after a row is known to
                // exist. A null set, fewer than four tables, no INPUT_MAIN row or a non-integer
                // ORDER_ID throws a NucleusException, and the catch below then adds PROJECTS
                // message 1 with that exception's Message as its part.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liProjectID))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                }
                else if (ValidateDataManageInternalStatusCode(oDsInput) == CEnumerator.ReturnCode.UNSUCCESSFUL)
                {
                    // If initial validation failed, error messages will be already appended to baton by above ValidateDataManageInternalStatusCode() call
                    return meReturnCode;
                }

                // The lists and the database manager are created only after validation, so the
                // early return above never touches the database.
                sWhereParts = new List<String>();
                sSQL = new List<String>();
                oDbMgr = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("ADD_INT_STATUS_CODE") && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    // Each add code is wrapped between the two fixed marker strings, and the
                    // results are joined with commas into one where-part, which both add queries
                    // receive unchanged.
                    String[] saIntStatusCodes = oDsInput.Tables["ADD_INT_STATUS_CODE"].AsEnumerable().Select(row => String.Concat("N*_ZENDAVO_SINGLE_QUOTES_*", row.Field<String>("INT_STATUS_CODE"), "*_ZENDAVO_SINGLE_QUOTES_*")).ToArray();
                    sInternalStatusCodes = String.Join(",", saIntStatusCodes);
                    sWhereParts.Add(sInternalStatusCodes);
                    // COMM query 39 takes only the code list; the first cell of its result is
                    // compared below with the number of distinct add codes.
                    sSQL.Add(CSQLManager.GetSQL(Modules.COMM, 39, sWhereParts));

                    sWhereParts = new List<String>();
                    sWhereParts.Add(sInternalStatusCodes);
                    sWhereParts.Add(liProjectID.ToString());
                    // PROJECTS query 37 takes the code list and the project id. Both statements go
                    // to one GetData call, and the checks below read query 39's result from table
                    // 0 and query 37's COUNT from table 1.
                    sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 37, sWhereParts));

                    oDsTemp = new DataSet();
                    oDsTemp = oDbMgr.GetData(sSQL, false);
                    // Fewer than two result tables, or an empty first table, ends the method with
                    // BIZLOGIC message 26 and UNSUCCESSFUL before any content comparison.
                    if (oDsTemp == null || oDsTemp.Tables.Count < 2 || oDsTemp.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 26, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        return meReturnCode;
                    }

                    // The comparison is on strings. For codes A, B, A, C the distinct count is 3
                    // and renders as "3"; a first cell of "3" passes, while "2" adds message 125
                    // and clears the flag.
                    if (!oDsInput.Tables["ADD_INT_STATUS_CODE"].AsEnumerable().Select(row => row.Field<String>("INT_STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsTemp.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 125, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }

                    // A COUNT above zero from query 37 adds message 133. If table 1 has no row,
                    // the indexer throws and the catch reports PROJECTS message 1 instead.
                    Int32.TryParse(oDsTemp.Tables[1].Rows[0]["COUNT"].ToString(), out liCheckFiledCount);
                    if (liCheckFiledCount > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 133, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }

                    // Comparing distinct codes with the row count catches a code repeated within
                    // the request itself: rows A, B, A give 2 distinct codes against 3 rows, which
                    // adds message 126.
                    if (!oDsInput.Tables["ADD_INT_STATUS_CODE"].AsEnumerable().Select(row => row.Field<String>("INT_STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count.ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 126, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }
                }

                // Update rows reuse query 37 alone; here its COUNT must equal the number of
                // distinct update codes for this order.
                if (oDsInput.Tables.Contains("UPDATE_INT_STATUS_CODE") && oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    String[] saIntStatusCodes = oDsInput.Tables["UPDATE_INT_STATUS_CODE"].AsEnumerable().Select(row => String.Concat("N*_ZENDAVO_SINGLE_QUOTES_*", row.Field<String>("INT_STATUS_CODE"), "*_ZENDAVO_SINGLE_QUOTES_*")).ToArray();
                    sInternalStatusCodes = String.Join(",", saIntStatusCodes);
                    sWhereParts = new List<String>();
                    sWhereParts.Add(sInternalStatusCodes);
                    sWhereParts.Add(liProjectID.ToString());
                    // A fresh SQL list is needed because the add branch's list still holds its two
                    // statements.
                    sSQL = new List<String>();
                    sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 37, sWhereParts));

                    oDsTemp = new DataSet();
                    oDsTemp = oDbMgr.GetData(sSQL, false);
                    // Only one result table is read here, so the threshold is fewer than one table
                    // rather than two.
                    if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 26, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        return meReturnCode;
                    }
                    else if (!oDsInput.Tables["UPDATE_INT_STATUS_CODE"].AsEnumerable().Select(row => row.Field<String>("INT_STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 125, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }
                }

                // Removal runs the same query-37 count check as update, followed by a second
                // query, 163.
                if (oDsInput.Tables.Contains("REMOVE_INT_STATUS_CODE") && oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    String[] saIntStatusCodes = oDsInput.Tables["REMOVE_INT_STATUS_CODE"].AsEnumerable().Select(row => String.Concat("N*_ZENDAVO_SINGLE_QUOTES_*", row.Field<String>("INT_STATUS_CODE"), "*_ZENDAVO_SINGLE_QUOTES_*")).ToArray();
                    sInternalStatusCodes = String.Join(",", saIntStatusCodes);
                    sWhereParts = new List<String>();
                    sWhereParts.Add(sInternalStatusCodes);
                    sWhereParts.Add(liProjectID.ToString());
                    sSQL = new List<String>();
                    sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 37, sWhereParts));

                    oDsTemp = new DataSet();
                    oDsTemp = oDbMgr.GetData(sSQL, false);
                    if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 26, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        return meReturnCode;
                    }
                    else if (!oDsInput.Tables["REMOVE_INT_STATUS_CODE"].AsEnumerable().Select(row => row.Field<String>("INT_STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 125, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }

                    // sInternalStatusCodes still holds the joined remove codes from above, and
                    // they are reused for query 163.
                    sWhereParts = new List<String>();
                    sWhereParts.Add(sInternalStatusCodes);
                    sWhereParts.Add(liProjectID.ToString());
                    sSQL = new List<String>();
                    sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 163, sWhereParts));
                    oDsTemp2 = new DataSet();
                    oDsTemp2 = oDbMgr.GetData(sSQL, false);
                    // Message 127 is added only when query 163's COUNT renders exactly as "1". A
                    // missing table, no rows, or any other value such as 0 or 2 passes this check.
                    if (oDsTemp2 != null && oDsTemp2.Tables.Count > 0 && oDsTemp2.Tables[0].Rows.Count > 0 && oDsTemp2.Tables[0].Rows[0]["COUNT"].ToString().Equals("1"))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 127, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                        lbValidationPassed = false;
                    }
                }

                if (lbValidationPassed)
                {
                    meReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
                }
            }
            catch (Exception ex)
            {
                sMessageParts = new List<String>();
                sMessageParts.Add(ex.Message);
                // The caught exception's text is reported as PROJECTS message 1, and the return
                // code stays UNSUCCESSFUL.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, sMessageParts, (int)CEnumerator.MessageEnviroment.BizTalk));
            }
            finally
            {
                // Runs on every exit, including the early return after the shape check and the
                // three returns after failed GetData calls.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DONE);
                
                oDiag = null;
                oDbMgr = null;
                oDsTemp = null;
                sMessageParts = null;
                sWhereParts = null;
                sSQL = null;
                oDsTemp2 = null;
            }
            return meReturnCode;
        }

        /// <summary>
        /// Manages the internal status code.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageInternalStatusCode(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            // Stays UNSUCCESSFUL on a validation failure, an exception or a failed ExecuteSQL;
            // PROCESS_NOTHING is used only when no statement was built.
            CEnumerator.ReturnCode meReturnCode = CEnumerator.ReturnCode.UNSUCCESSFUL;
            DataSet oDsTemp = null;
            List<String> sMessageParts = null;
            List<String> sWhereParts = null;
            List<String> sSQL = null;
            String sSetStatement = String.Empty;
            Int32 liProjectID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APP);

                // The same guard as in validation is repeated here because liProjectID is needed
                // below to build every statement.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liProjectID))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, (int)CEnumerator.MessageEnviroment.BizTalk));
                }
                else if (ValidateManageInternalStatusCode(oDsInput) == CEnumerator.ReturnCode.UNSUCCESSFUL)
                {
                    // If initial validation failed, error messages will be already appended to baton by above ValidateManageInternalStatusCode() call
                    return meReturnCode;
                }

                // All statements go into one list in the order removes, adds, updates, and that
                // list is executed once at the end. A code removed and re-added in the same
                // request therefore has its delete ahead of its insert.
                sSQL = new List<String>();
                if (oDsInput.Tables.Contains("REMOVE_INT_STATUS_CODE") && oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    for (Int32 liIndex = 0; liIndex < oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows.Count; liIndex++)
                    {
                        sWhereParts = new List<String>();
                        sWhereParts.Add(liProjectID.ToString());
                        sWhereParts.Add(oDsInput.Tables["REMOVE_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_CODE"].ToString());
                        // Statement 2037 takes the project id first and the code second, the
                        // reverse of the code-then-id order used by query 37 in validation.
                        sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 2037, sWhereParts));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_INT_STATUS_CODE") && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    for (Int32 liIndex = 0; liIndex < oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count; liIndex++)
                    {
                        // A new parameter DataSet is created for each row, so parameters from one
                        // row never carry into the next.
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, liProjectID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDsTemp, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        CSQLManager.MakeParm(ref oDsTemp, "INT_STATUS_DESC", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_DESC"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        // REVISION_REQUIRED becomes an INTEGER parameter only when it is neither
                        // DBNull nor empty text; otherwise no parameter is made for it.
                        if (oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[liIndex]["REVISION_REQUIRED"] != DBNull.Value && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[liIndex]["REVISION_REQUIRED"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[liIndex]["REVISION_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        }
                        // GetSQL, given the table name ORDER_INT_STATUS_CODES and this row's
                        // parameters, yields one statement per add row.
                        sSQL.Add(CSQLManager.GetSQL("ORDER_INT_STATUS_CODES", oDsTemp));
                    }
                }

                if (oDsInput.Tables.Contains("UPDATE_INT_STATUS_CODE") && oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count > 0)
                {
                    for (Int32 liIndex = 0; liIndex < oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows.Count; liIndex++)
                    {
                        oDsTemp = new DataSet();
                        // INT_STATUS_DESC and REVISION_REQUIRED each become a parameter only when
                        // their text is non-empty. DBNull renders as an empty string, so null
                        // values are skipped too.
                        if (oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_DESC"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "INT_STATUS_DESC", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_DESC"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        }
                        if (oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[liIndex]["REVISION_REQUIRED"].ToString().Length > 0)
                        {
                            // Here REVISION_REQUIRED is passed as VARCHAR, while the add branch
                            // passes it as INTEGER.
                            CSQLManager.MakeParm(ref oDsTemp, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[liIndex]["REVISION_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.NONE);
                        }
                        // If neither column produced a parameter, no statement is generated for
                        // that row, so an update row that carries only a code adds nothing to the
                        // batch.
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            // The set clause is built from the parameters using
                            // moBaton.clientTimeZone and passed to statement 1008 as the first
                            // part, followed by the code and then the project id.
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                            sWhereParts = new List<String>();
                            sWhereParts.Add(sSetStatement);
                            sWhereParts.Add(oDsInput.Tables["UPDATE_INT_STATUS_CODE"].Rows[liIndex]["INT_STATUS_CODE"].ToString());
                            sWhereParts.Add(liProjectID.ToString());
                            sSQL.Add(CSQLManager.GetSQL(Modules.PROJECTS, 1008, sWhereParts));
                        }
                    }
                }

                oDbMgr = new CDBManager(ref moBaton);
                // An empty list means every table was absent or empty, or every update row lacked
                // both values; that case returns PROCESS_NOTHING without calling ExecuteSQL.
                if (sSQL.Count > 0)
                {
                    // Any result from ExecuteSQL other than SUCCESSFUL leaves the return code at
                    // UNSUCCESSFUL.
                    if (oDbMgr.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        meReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
                    }
                }
                else
                {
                    meReturnCode = CEnumerator.ReturnCode.PROCESS_NOTHING;
                }
            }
            catch (Exception ex)
            {
                sMessageParts = new List<String>();
                sMessageParts.Add(ex.Message);
                // Exceptions from validation, statement building or execution all end here as
                // PROJECTS message 1 carrying the exception text.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, sMessageParts, (int)CEnumerator.MessageEnviroment.BizTalk));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DONE);

                oDiag = null;
                oDbMgr = null;
                oDsTemp = null;
                sMessageParts = null;
                sWhereParts = null;
                sSQL = null;
            }
            return meReturnCode;
        }
        /// <summary>
        /// Gets the schema manage project reference.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManageProjectReference()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtTable = null;

            // This method has no catch block, so an exception propagates to the caller after the
            // finally block closes diagnostics.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APP);

                CTools oTools = new CTools(ref moBaton);

                // The result describes the expected input. INPUT_MAIN has PROCESS_ID and ORDER_ID,
                // and ADD_ORDER_REF and REMOVE_ORDER_REF each have PROCESS_ID and REF_ORDER_ID,
                // all added as INTEGER columns through AddInputDataColumn.
                oDsSchema = new DataSet();

                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsSchema.Tables.Add(oDtTable);

                oDtTable = null;
                // A new DataTable is created before each further table, because a DataTable
                // already added to a DataSet cannot be added again.
                oDtTable = new DataTable();
                oDtTable.TableName = "ADD_ORDER_REF";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtTable, "REF_ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsSchema.Tables.Add(oDtTable);

                oDtTable = null;
                oDtTable = new DataTable();
                oDtTable.TableName = "REMOVE_ORDER_REF";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oTools.AddInputDataColumn(ref oDtTable, "REF_ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER);
                oDsSchema.Tables.Add(oDtTable);

                // Only INPUT_MAIN gets a primary key, set on PROCESS_ID alone; the two reference
                // tables have none.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DONE);

                oDiag = null;
                oDtTable = null;
            }
            // The DataSet holds only column definitions and no rows.
            return oDsSchema;
        }
    }
}
