/*
 * Checks a rule-set change request held in a DataSet against both its own contents and the
 * database, and returns SUCCESS only when every check passes. It first requires a well-formed
 * INPUT_MAIN row and a passing ValidateDataManageRuleSet, then runs separate check groups for the
 * ADD_RULE_SET, UPDATE_RULE_SET and REMOVE_RULE_SET tables, each only when that table is present
 * and has rows. Business-rule failures add an error to moBaton.Messages and clear a shared success
 * flag, so later checks still run and several problems can be reported in one call. A failed or
 * empty database read adds a database error and returns IERROR at once, and any exception is
 * turned into a single validate-exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using W_Shared = Wrench_Shared;
using W_MessageBank = Wrench_MessageBank;
using W_SQLBank = Wrench_SQLBank;
using W_Utilities = Wrench_Utilities;
namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns IERROR unless every check below passes; callers read the reasons from
        /// moBaton.Messages, since the return code alone does not say which check failed.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageRuleSet(DataSet oDsInput)
        {
            // Start is logged here and Finish in the finally block, so the pair is written even on
            // the early returns and on exceptions.
            W_Utilities.CDiagnostics theCDiag = new W_Utilities.CDiagnostics(ref moBaton);
            W_Utilities.CDBManager theCDBManager = null;
            System.Collections.Generic.List<string> theList;
            // Starts as IERROR and is changed only at the very end, so every early return and the
            // catch path yield IERROR without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode ret = Wrench_Shared.CEnumerator.ReturnCode.IERROR;
            DataSet oDS = null;
            DataSet oParmDS = null;
            DataSet theDS = null;
            List<string> theSQLList;
            string sRuleSetIDs = string.Empty;
            string sDupRuleSetNames = string.Empty;
            // Holds the ORDER_ID parsed from INPUT_MAIN and is passed as the project id to every
            // query below.
            Int32 nProjID = -1;
            Int32 nCount = -1;
            Int32 nDBType = -1;
            Int32 nPassInType = -1;
            // Cleared by any business-rule failure; it is never set back to true, so one failure
            // anywhere decides the final result.
            bool bSuccess = true;
            bool bDupRuleSetName = false;
            bool bTypeIssue = false;
            bool bRuleExist = false;
            try
            {
                theCDiag.WrenchDiagnosis(W_Shared.CEnumerator.DiagnosisTrigger.Start);
                // The input must have at least seven tables and an INPUT_MAIN table whose first
                // row has an ORDER_ID that parses as Int32. A value such as "abc" or an empty cell
                // fails the parse. The exception thrown here is caught by this method's own catch,
                // so the caller sees a validate-exception message carrying this text, not a thrown
                // error.
                if ((oDsInput == null) ||
                    oDsInput.Tables.Count < 7 ||
                    (!oDsInput.Tables.Contains(W_Shared.CEnumerator.TableNames.INPUT_MAIN.ToString())) ||
                    (oDsInput.Tables[W_Shared.CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows.Count < 1) ||
                    (!Int32.TryParse(oDsInput.Tables[W_Shared.CEnumerator.TableNames.INPUT_MAIN.ToString()].Rows[0]["ORDER_ID"].ToString(), out nProjID)))
                {
                    throw new W_Shared.NucleusException(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_INPUT_DS_INCOMPLETE));
                }

                // When the data-level checks report IERROR, stop before any database work. No
                // message is added here.
                if (ValidateDataManageRuleSet(oDsInput) == W_Shared.CEnumerator.ReturnCode.IERROR)
                {
                    return ret;
                }
                // The database manager is created only after the input shape has been accepted,
                // and every query below goes through this one instance.
                theCDBManager = new W_Utilities.CDBManager(ref moBaton);
                #region Insert Rule Set Checks
                // The add checks run only when the ADD_RULE_SET table exists and has at least one
                // row, so an empty table skips them entirely.
                if (oDsInput.Tables.Contains(W_Shared.CEnumerator.TableNames.ADD_RULE_SET.ToString()) &&
                    oDsInput.Tables[W_Shared.CEnumerator.TableNames.ADD_RULE_SET.ToString()].Rows.Count > 0)
                {
                    // Each name is escaped by doubling its single quotes, prefixed with N and
                    // wrapped in NCS_SINGLE_QUOTES, and a null name becomes an empty string. With
                    // q standing for that character, names A and B'C join as N{q}A{q},N{q}B''C{q},
                    // so all names are checked in one query.
                    string[] sArray = oDsInput.Tables[W_Shared.CEnumerator.TableNames.ADD_RULE_SET.ToString()].AsEnumerable()
                                     .Select(row => "N" + W_Shared.CEnumerator.SpecialChar.NCS_SINGLE_QUOTES + (row.Field<string>("RULE_SET_NAME") ?? string.Empty).Replace("'", "''") + W_Shared.CEnumerator.SpecialChar.NCS_SINGLE_QUOTES).ToArray();
                    sDupRuleSetNames = string.Join(",", sArray);
                    theList = new System.Collections.Generic.List<string>();
                    theList.Add(sDupRuleSetNames);
                    theList.Add(nProjID.ToString());
                    theSQLList = new List<string>(); // This list will hold all of the SQL statements that need to be executed.
                    theSQLList.Add(W_SQLBank.CSQLManager.GetSQL(W_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.CustomSQLInventory.VALIDATE_DUP_RULESETNAME, theList));
                    oDS = new DataSet();
                    // GetData receives a list of statements; here it holds one, so its result is
                    // expected in Tables[0].
                    oDS = theCDBManager.GetData(theSQLList, false);
                    // A null result, no table or no row is treated as a failed database call, not
                    // as "no duplicates".
                    if ((oDS == null) || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, Wrench_Shared.CEnumerator.MessageInventory.CSTM_DB_EXEC_ERR),
                            string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
                        return ret;
                    }
                    // If COUNT does not parse, TryParse leaves nCount at 0, and the names are then
                    // treated as not duplicated.
                    Int32.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out nCount);
                    if (nCount > 0)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_EXIST),
                            string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // Rule set name {name} already exist in the system.
                        bSuccess = false;
                    }
                    // DataTable.Select filters the add rows, and one row with a null RULE_SET_TYPE
                    // or with a value outside the DISPOSITION and PERCENTAGE integers is enough to
                    // fail. The error is added once for the whole table, not once per bad row.
                    if (oDsInput.Tables[W_Shared.CEnumerator.TableNames.ADD_RULE_SET.ToString()].Select(W_Shared.CEnumerator.TableColumnNames.RULE_SET_TYPE + " IS NULL").Length > 0 ||
                        oDsInput.Tables[W_Shared.CEnumerator.TableNames.ADD_RULE_SET.ToString()].Select(W_Shared.CEnumerator.TableColumnNames.RULE_SET_TYPE + " NOT IN (" + Convert.ToInt32(W_Shared.CEnumerator.ProgressValueType.DISPOSITION) + " , " + Convert.ToInt32(W_Shared.CEnumerator.ProgressValueType.PERCENTAGE) + ")").Length > 0)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_PROGRESS_TYPE_INVALID),
                            string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // progress type is invalid.
                        bSuccess = false;
                    }
                }
                #endregion
                #region Update Rule Set Checks
                if (oDsInput.Tables.Contains(W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()) &&
                    oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows.Count > 0)
                {
                    // The three update flags collect results across all rows, so each related
                    // message is added at most once after the loop, however many rows hit it.
                    bDupRuleSetName = false;
                    // Field<Int32> needs every RULE_SET_ID to be a non-null Int32; any other value
                    // throws and ends in the catch block.
                    int[] nArray = oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].AsEnumerable()
                                    .Select(row => row.Field<Int32>(W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString())).ToArray();
                    sRuleSetIDs = String.Join(",", nArray);
                    for (int i = 0; i < oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows.Count; i++)
                    {
                        // The duplicate-name query and the type check run only for rows with a
                        // non-empty RULE_SET_NAME.
                        if (oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.RULE_SET_NAME.ToString()].ToString().Length > 0)
                        {
                            theList = new System.Collections.Generic.List<string>();
                            theList.Add(nProjID.ToString());
                            theList.Add(oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString()].ToString());
                            // The name's single quotes are doubled before it goes into the SQL
                            // template, so O'Hara is passed as O''Hara.
                            theList.Add(oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.RULE_SET_NAME.ToString()].ToString().Replace("'", "''"));
                            theSQLList = new List<string>(); // This list will hold all of the SQL statements that need to be executed.
                            theSQLList.Add(W_SQLBank.CSQLManager.GetSQL(W_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.CustomSQLInventory.VALIDATE_UPDATE_RULE_SET, theList));
                            oDS = new DataSet();
                            oDS = theCDBManager.GetData(theSQLList, false);
                            if ((oDS == null) || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, Wrench_Shared.CEnumerator.MessageInventory.CSTM_DB_EXEC_ERR),
                                    string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
                                return ret;
                            }
                            // This query's count column is CNT, not COUNT as in the other queries.
                            // Any value above zero marks a duplicate name for this rule set within
                            // the project.
                            Int32.TryParse(oDS.Tables[0].Rows[0]["CNT"].ToString(), out nCount);
                            if (nCount > 0)
                            {
                                bDupRuleSetName = true;
                            }
                            // Although this sits inside the row loop, the filter checks the whole
                            // update table, so a single bad or null RULE_SET_TYPE sets the flag.
                            if (oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Select(W_Shared.CEnumerator.TableColumnNames.RULE_SET_TYPE + " IS NULL").Length > 0 ||
                                oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Select(W_Shared.CEnumerator.TableColumnNames.RULE_SET_TYPE + " NOT IN (" + Convert.ToInt32(W_Shared.CEnumerator.ProgressValueType.DISPOSITION) + " , " + Convert.ToInt32(W_Shared.CEnumerator.ProgressValueType.PERCENTAGE) + ")").Length > 0)
                            {
                                bTypeIssue = true;
                            }
                        }
                        // A new parameter DataSet is built for each row so the filter holds only
                        // the current RULE_SET_ID.
                        oParmDS = new DataSet();
                        W_SQLBank.CSQLManager.MakeParm(ref oParmDS, W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString()].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // The stored PROGRESS_VALUE_TYPE for this rule set is read into nDBType. A
                        // read failure adds a read error and stops validation at once.
                        if (theCDBManager.GetFieldValue(W_Shared.CEnumerator.TableNames.ORDER_RULE_SET_MSTR.ToString(), W_Shared.CEnumerator.TableColumnNames.PROGRESS_VALUE_TYPE.ToString(), ref nDBType, oParmDS) == W_Shared.CEnumerator.ReturnCode.IERROR)
                        {
                            theList = new System.Collections.Generic.List<string>();
                            theList.Add("task");
                            moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RULE, Wrench_Shared.CEnumerator.MessageInventory.CSTM_COMMON_READ_ERR, theList),
                                    string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
                            return ret;
                        }
                        // An unparseable or empty PROGRESS_VALUE_TYPE leaves nPassInType at 0,
                        // which is then compared with the stored type like any other value.
                        Int32.TryParse(oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.PROGRESS_VALUE_TYPE.ToString()].ToString(), out nPassInType);

                        // The rule lookup runs only when the requested type differs from the
                        // stored one; rows that keep their type are not checked against
                        // ORDER_RULE.
                        if (nPassInType != nDBType)
                        {
                            //check one rule exist
                            theDS = new DataSet();
                            W_SQLBank.CSQLManager.MakeParm(ref theDS, W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].Rows[i][W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString()].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // Any positive row count in ORDER_RULE for this RULE_SET_ID marks that
                            // a type change is blocked.
                            if (theCDBManager.GetRowCount(W_Shared.CEnumerator.TableNames.ORDER_RULE.ToString(), W_Shared.CEnumerator.TableColumnNames.RULE_ID.ToString(), theDS) > 0)
                            {
                                //exist rule set in rule, can not change rule set type.
                                bRuleExist = true;
                            }
                        }
                    }
                    // The messages are added after the loop, in a fixed order: duplicate name,
                    // invalid type, and then type change blocked by existing rules.
                    if (bDupRuleSetName)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_EXIST),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // Rule set name {name} already exist in the system.
                        bSuccess = false;
                    }
                    if (bTypeIssue)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_PROGRESS_TYPE_INVALID),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // progress type is invalid.
                        bSuccess = false;
                    }
                    if (bRuleExist)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_USEDIN_RULE),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // some updated rule sets can not change type.
                        bSuccess = false;
                    }
                    // This ownership query gets the comma-joined update ids and the project id,
                    // and its COUNT is compared below with the number of distinct input ids.
                    theList = new System.Collections.Generic.List<string>();
                    theList.Add(sRuleSetIDs);
                    theList.Add(nProjID.ToString());
                    theSQLList = new System.Collections.Generic.List<string>(); // This list will hold all of the SQL statements that need to be executed.
                    theSQLList.Add(W_SQLBank.CSQLManager.GetSQL(W_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.CustomSQLInventory.COUNT_RULE_SET_BY_PROJ_ID, theList));
                    oDS = new DataSet();
                    oDS = theCDBManager.GetData(theSQLList, false);
                    // As with the add check, an empty result counts as a database failure and
                    // returns IERROR without reporting the flags already gathered beyond those
                    // added above.
                    if ((oDS == null) || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, Wrench_Shared.CEnumerator.MessageInventory.CSTM_DB_EXEC_ERR),
                            string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
                        return ret;
                    }
                    // Duplicates are removed before counting and the comparison is done as
                    // strings. For example, ids 3, 3 and 8 give a distinct count of 2, so a COUNT
                    // of 1 adds the not-match-project message.
                    if (!oDsInput.Tables[W_Shared.CEnumerator.TableNames.UPDATE_RULE_SET.ToString()].AsEnumerable()
                                    .Select(row => row.Field<Int32>(W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString())).Distinct().ToArray().Length.ToString().Equals(oDS.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_NOT_MATCH_PROJ),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // Some of the passed-in rule sets do not belong to the passed-in project
                        bSuccess = false;
                    }
                }
                #endregion
                #region Remove Rule Set Checks
                // The remove checks run only when REMOVE_RULE_SET exists and has rows. Its ids
                // replace the earlier value of sRuleSetIDs.
                if (oDsInput.Tables.Contains(W_Shared.CEnumerator.TableNames.REMOVE_RULE_SET.ToString()) &&
                    oDsInput.Tables[W_Shared.CEnumerator.TableNames.REMOVE_RULE_SET.ToString()].Rows.Count > 0)
                {
                    int[] nArray = oDsInput.Tables[W_Shared.CEnumerator.TableNames.REMOVE_RULE_SET.ToString()].AsEnumerable()
                                   .Select(row => row.Field<Int32>(W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString())).ToArray();
                    sRuleSetIDs = String.Join(",", nArray);
                    theList = new System.Collections.Generic.List<string>();
                    theList.Add(sRuleSetIDs);
                    theList.Add(nProjID.ToString());
                    // Both statements go into one GetData call, and their results are read back by
                    // position: the ownership count from Tables[0] and the linked-rule count from
                    // Tables[1].
                    theSQLList = new System.Collections.Generic.List<string>(); // This list will hold all of the SQL statements that need to be executed.
                    theSQLList.Add(W_SQLBank.CSQLManager.GetSQL(W_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.CustomSQLInventory.COUNT_RULE_SET_BY_PROJ_ID, theList));
                    // A new parameter list is built because the second template receives only the
                    // id list, without the project id.
                    theList = new System.Collections.Generic.List<string>();
                    theList.Add(sRuleSetIDs);
                    theSQLList.Add(W_SQLBank.CSQLManager.GetSQL(W_Shared.CEnumerator.Modules.RULE, Wrench_Shared.CEnumerator.CustomSQLInventory.VALIDATE_REMOVE_RULE_BY_RULESET_ID, theList));
                    oDS = new DataSet();
                    oDS = theCDBManager.GetData(theSQLList, false);
                    // At least two tables and a row in the first are required. An empty second
                    // table is not guarded here, so reading its first row throws and is reported
                    // by the catch block.
                    if ((oDS == null) || oDS.Tables.Count < 2 || oDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, Wrench_Shared.CEnumerator.MessageInventory.CSTM_DB_EXEC_ERR),
                            string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
                        return ret;
                    }

                    // This uses the same distinct-count rule as the update check. Ids 4, 4 and 9
                    // count as 2 and must match the COUNT of the first result.
                    if (!oDsInput.Tables[W_Shared.CEnumerator.TableNames.REMOVE_RULE_SET.ToString()].AsEnumerable()
                                    .Select(row => row.Field<Int32>(W_Shared.CEnumerator.TableColumnNames.RULE_SET_ID.ToString())).Distinct().ToArray().Length.ToString().Equals(oDS.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_NOT_MATCH_PROJ),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // Some of the passed-in rule sets do not belong to the passed-in project
                        bSuccess = false;
                    }
                    nCount = 0;
                    // If the value does not parse, nCount stays at 0 and the rule sets are treated
                    // as having no linked rules.
                    Int32.TryParse(oDS.Tables[1].Rows[0]["COUNT"].ToString(), out nCount);
                    if (nCount > 0)
                    {
                        moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_RULESET_USED_IN_RULE),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR); // Some of the passed-in rule sets have rule associated
                        bSuccess = false;
                    }
                }
                #endregion
                // SUCCESS is set only here, after every group has run without clearing bSuccess.
                if (bSuccess)
                {
                    ret = W_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception Exc)
            {
                // Every exception, including the NucleusException thrown for incomplete input, is
                // reduced to one message holding its text, and the method returns the IERROR it
                // started with.
                theList = new System.Collections.Generic.List<string>();
                theList.Add(Exc.Message);
                moBaton.Messages.Add(W_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MANAGE_RULE_SET, Wrench_Shared.CEnumerator.MessageInventory.CSTM_VALIDATE_EXCEPTION, theList),
                        string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, W_Shared.CEnumerator.ReturnCode.IERROR);
            }
            finally
            {
                // This runs on every exit path, after the return value has already been decided;
                // the references are then cleared.
                theCDiag.WrenchDiagnosis(W_Shared.CEnumerator.DiagnosisTrigger.Finish);
                theCDiag = null;
                theCDBManager = null;
                oDS = null;
                theDS = null;
                theList = null;
                theSQLList = null;
                oParmDS = null;
            }
            return ret;
        }
    }
}
