/*
 * Checks and applies changes to the timesheet approver and user pairs of one order, read from a
 * DataSet whose INPUT_MAIN table carries ORDER_ID and whose ADD_TIMESHEET_USERS,
 * UPDATE_TIMESHEET_USERS and REMOVE_TIMESHEET_USERS tables each hold APPROVER and USER columns.
 * ManageTimesheetUsers first calls ValidateManageTimesheetUsers, which runs count queries against
 * the database and adds a message to moBaton.Messages for each failed check. When that step does
 * not give -1, it queues remove, then update, then add statements and runs them in one ExecuteSQL
 * call. Both methods log begin and end through CDiagnostics and turn any exception into a message.
 */
namespace PelvaNix
{
    #region "using..."

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Wrench_DataContract;
    using Wrench_MessageBank;
    using Wrench_Radar;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    using static Wrench_Shared.CEnumerator;

    #endregion

    public partial class CProjects
    {
        /// <summary>
        /// Starts as BusinessLogicError and becomes Success only at the end, when no check cleared
        /// wSkippedValidationForValidFormat. Most failed checks only clear that flag, so one pass
        /// can report several messages. Missing query results return at once.
        /// </summary>
        private ReturnCode ValidateManageTimesheetUsers(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            ReturnCode ioReturnCode = ReturnCode.BusinessLogicError;
            DataSet wDataSet = null;
            List<string> wParms = null;
            List<string> wSQLs = null;
            string wProjectIDList = string.Empty;
            string wUserList = string.Empty;
            string wApproverUserList = string.Empty;
            int wOrderID = -1;
            int wCount = -1;
            bool wSkippedValidationForValidFormat = true;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProc);

                // The same input shape is required as in ManageTimesheetUsers: at least three
                // tables, an INPUT_MAIN row and a numeric ORDER_ID. Otherwise the throw is caught
                // below and becomes message 1, and the result stays BusinessLogicError.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                  || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out wOrderID))
                    throw (new NucleusException(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 2, null, 1)));


                // The result of ValidateDataManageTimesheetUsers stops validation only when its
                // value, cast to short, is -1. Any other value continues to the database checks.
                if ((short)ValidateDataManageTimesheetUsers(oDsInput) == -1)
                    return ioReturnCode;


                oDBManager = new CDBManager(ref moBaton);


                if (oDsInput.Tables.Contains("ADD_TIMESHEET_USERS") && oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    // Compares the number of distinct APPROVER+USER concatenations with the row
                    // count to detect repeated pairs. For example, rows (A1,U1), (A1,U1), (A2,U3)
                    // give 2 distinct against 3 rows, so message 344 is added and the database
                    // checks for adds are skipped.
                    if (oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => row.Field<string>("APPROVER") + row.Field<string>("USER")).Distinct().ToArray().Length.ToString() != oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count.ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 344, null));
                        wSkippedValidationForValidFormat = false;
                    }
                    else
                    {
                        // Each value is wrapped in the *_NCS_SINGLE_QUOTES_* marker and joined
                        // with commas. wProjectIDList therefore holds the approver values, not
                        // project IDs.
                        var _APPROVER = oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APPROVER") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                        wProjectIDList = String.Join(",", _APPROVER);
                        var _USER = oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("USER") + "*_NCS_SINGLE_QUOTES_*").ToArray();
                        wUserList = String.Join(",", _USER);
                        // Builds one condition per row, "(APPROVER=... AND USERS=...)", and joins
                        // them with OR. The result goes to SQL 20.
                        var _UNIQUE = oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => "(APPROVER=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APPROVER") + "*_NCS_SINGLE_QUOTES_*" + " AND USERS=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("USER") + "*_NCS_SINGLE_QUOTES_*" + ")").ToArray();
                        wApproverUserList = String.Join(" OR ", _UNIQUE);

                        wParms = new List<string>();
                        wParms.Add(wProjectIDList);
                        wParms.Add(wOrderID.ToString());
                        wSQLs = new List<string>();
                        // SQL 17 runs twice, first with the approver list and then with the user
                        // list. The three statements go to GetData together, and their results
                        // come back as tables 0, 1 and 2 in the same order.
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 17, wParms));

                        wParms = new List<string>();
                        wParms.Add(wUserList);
                        wParms.Add(wOrderID.ToString());
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 17, wParms));

                        wParms = new List<string>();
                        wParms.Add(wApproverUserList);
                        wParms.Add(wOrderID.ToString());
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 20, wParms));

                        wDataSet = new DataSet();
                        wDataSet = oDBManager.GetData(wSQLs, false);
                        // All three result tables are needed. Too few tables or an empty first
                        // table returns at once with message 26 instead of only clearing the flag.
                        if (wDataSet == null || wDataSet.Tables.Count < 3 || wDataSet.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.USR_MAINTENANCE_CUSTOMER, 26, null));
                            return ioReturnCode;
                        }

                        // The number of distinct requested approvers must equal COUNT from the
                        // first query. For example, approvers A1, A1, A2 give 2, so a COUNT of 1
                        // adds message 291.
                        if (oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => row.Field<string>("APPROVER")).Distinct().ToArray().Length.ToString() != wDataSet.Tables[0].Rows[0]["COUNT"].ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 291, null));
                            wSkippedValidationForValidFormat = false;
                        }
                        // Same rule for distinct users against COUNT from the second query. A
                        // mismatch adds message 292.
                        if (oDsInput.Tables["ADD_TIMESHEET_USERS"].AsEnumerable().Select(row => row.Field<string>("USER")).Distinct().ToArray().Length.ToString() != wDataSet.Tables[1].Rows[0]["COUNT"].ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 292, null));
                            wSkippedValidationForValidFormat = false;
                        }
                        // If COUNT cannot be parsed, TryParse sets wCount to 0, which passes. Any
                        // positive COUNT from the pair query fails, reported with the same message
                        // 292 as the user check.
                        int.TryParse(wDataSet.Tables[2].Rows[0]["COUNT"].ToString(), out wCount);
                        if (wCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 292, null));
                            wSkippedValidationForValidFormat = false;
                        }
                    }
                }

                if (oDsInput.Tables.Contains("UPDATE_TIMESHEET_USERS") && oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    wApproverUserList = string.Empty;
                    // Unlike the add section, identical conditions are removed with Distinct
                    // before joining. The column is spelled USERs here.
                    var _UNIQUE = oDsInput.Tables["UPDATE_TIMESHEET_USERS"].AsEnumerable().Select(row => "(APPROVER=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APPROVER") + "*_NCS_SINGLE_QUOTES_*" + " AND USERs=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("USER") + "*_NCS_SINGLE_QUOTES_*" + ")").Distinct().ToArray();

                    if (_UNIQUE != null)
                        wApproverUserList = String.Join(" OR ", _UNIQUE);

                    if (wApproverUserList.Length > 0)
                    {
                        wParms = new List<string>();
                        wSQLs = new List<string>();

                        wParms.Add(wApproverUserList);
                        wParms.Add(wOrderID.ToString());
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 20, wParms));
                        wDataSet = new DataSet();
                        wDataSet = oDBManager.GetData(wSQLs, false);
                        // When the query returns no table or no row, the update check is skipped
                        // without a message, so updates can pass validation unchecked.
                        if (wDataSet != null && wDataSet.Tables.Count > 0 && wDataSet.Tables[0].Rows.Count > 0)
                        {
                            // The number of distinct requested pairs must equal the COUNT of
                            // matching pairs from SQL 20. Otherwise message 276 is added.
                            if (oDsInput.Tables["UPDATE_TIMESHEET_USERS"].AsEnumerable().Select(row => row.Field<string>("APPROVER") + row.Field<string>("USER")).Distinct().ToArray().Length.ToString() != wDataSet.Tables[0].Rows[0]["COUNT"].ToString())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 276, null));
                                wSkippedValidationForValidFormat = false;
                            }
                        }
                    }
                }

                if (oDsInput.Tables.Contains("REMOVE_TIMESHEET_USERS") && oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    // Conditions are not deduplicated here, but the comparison below still uses
                    // distinct pairs. Repeated remove rows therefore count once.
                    var _UNIQUE = oDsInput.Tables["REMOVE_TIMESHEET_USERS"].AsEnumerable().Select(row => "(APPROVER=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("APPROVER") + "*_NCS_SINGLE_QUOTES_*" + " AND USERs=" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("USER") + "*_NCS_SINGLE_QUOTES_*" + ")").ToArray();
                    wApproverUserList = String.Join(" OR ", _UNIQUE);
                    wParms = new List<string>();
                    wParms.Add(wApproverUserList);
                    wParms.Add(wOrderID.ToString());
                    wSQLs = new List<string>();
                    wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 20, wParms));
                    wDataSet = new DataSet();
                    wDataSet = oDBManager.GetData(wSQLs, false);
                    // A missing or empty result returns at once with message 26, as in the add
                    // section.
                    if (wDataSet == null || wDataSet.Tables.Count < 1 || wDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.USR_MAINTENANCE_CUSTOMER, 26, null));
                        return ioReturnCode;
                    }
                    // Every distinct pair to remove must be matched by SQL 20's COUNT. A mismatch
                    // adds message 291, the same message as the add section's approver check.
                    if (oDsInput.Tables["REMOVE_TIMESHEET_USERS"].AsEnumerable().Select(row => row.Field<string>("APPROVER") + row.Field<string>("USER")).Distinct().ToArray().Length.ToString() != wDataSet.Tables[0].Rows[0]["COUNT"].ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 291, null));
                        wSkippedValidationForValidFormat = false;
                    }
                }

                if (wSkippedValidationForValidFormat)
                {
                    // validation successful
                    ioReturnCode = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException for bad input, is reported as
                // message 1 carrying ex.Message. The return code is left at its earlier value.
                List<string> wMessageParams = new List<string>();

                wMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 1, wMessageParams));
            }
            finally
            {
                // Runs on every path, including the early returns, so each BeginProc is paired
                // with an EndProc.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProc);

                oDiagnostics = null;
                oDBManager = null;
                wDataSet = null;
                wParms = null;
                wSQLs = null;
            }

            return ioReturnCode;
        }

        /// <summary>
        /// Returns Success only when validation does not give -1, at least one statement was built
        /// and ExecuteSQL reports Success. It returns DevelopmentError when no change rows exist,
        /// and otherwise BusinessLogicError.
        /// </summary>
        public ReturnCode ManageTimesheetUsers(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            ReturnCode ioReturnCode = ReturnCode.BusinessLogicError;
            DataSet wDataSet = null;
            List<string> wParms = null;
            List<string> wSQLs = null;
            int wOrderID = -1;
            string wParameters = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProc);

                // Repeats the input check because wOrderID is parsed here for use in every
                // statement below.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out wOrderID))
                    throw (new NucleusException(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 2, null, 1)));

                // Any validation result other than -1 after the cast to short lets the changes be
                // built.
                if ((short)ValidateManageTimesheetUsers(oDsInput) == -1)
                    return ioReturnCode;
                // One list collects statements from all three tables, so they reach the database
                // in a single ExecuteSQL call.
                wSQLs = new List<string>();

                // Removals are queued first, so a pair both removed and added in the same request
                // is deleted before it is re-added.
                if (oDsInput.Tables.Contains("REMOVE_TIMESHEET_USERS") && oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    for (int index = 0; index < oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows.Count; index++)
                    {         
                        wParms = new List<string>();
                        wParms.Add(wOrderID.ToString());
                        wParms.Add(oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows[index]["APPROVER"].ToString());
                        wParms.Add(oDsInput.Tables["REMOVE_TIMESHEET_USERS"].Rows[index]["USER"].ToString());
                        // SQL 2030 takes the order ID, approver and user in that order for each
                        // row.
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 2030, wParms));
                    }
                }

                if (oDsInput.Tables.Contains("UPDATE_TIMESHEET_USERS") && oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    for (int index = 0; index < oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows.Count; index++)
                    {
                        wDataSet = new DataSet();
                        // A DBNull cell also gives an empty string through ToString. Empty values
                        // take the else branch and pass null as the parameter value.
                        if (oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows[index]["CAN_MANAGE_OTHERS_TIMELOG"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref wDataSet, "CAN_MANAGE_OTHERS_TIMELOG", CEnumerator.DBManager.DataTypes.DBNumeric, oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows[index]["CAN_MANAGE_OTHERS_TIMELOG"].ToString(), CEnumerator.DBManager.DBOperators.DBEqual);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref wDataSet, "CAN_MANAGE_OTHERS_TIMELOG", CEnumerator.DBManager.DataTypes.DBNumeric, null, CEnumerator.DBManager.DBOperators.DBEqual);
                        }

                        // Turns the one-parameter DataSet into the text passed as the first
                        // argument of SQL 1042, followed by order, approver and user.
                        wParameters = CSQLManager.GetSetStatement(moBaton.clientTimeZone, wDataSet);
                        wParms = new List<string>();
                        wParms.Add(wParameters);
                        wParms.Add(wOrderID.ToString());
                        wParms.Add(oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows[index]["APPROVER"].ToString());
                        wParms.Add(oDsInput.Tables["UPDATE_TIMESHEET_USERS"].Rows[index]["USER"].ToString());
                        wSQLs.Add(CSQLManager.GetSQL(Modules.ERROR_ENGINE, 1042, wParms));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_TIMESHEET_USERS") && oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count > 0)
                {
                    for (int index = 0; index < oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows.Count; index++)
                    {
                        // A fresh parameter DataSet per row keeps the values of one row out of the
                        // next row's statement.
                        wDataSet = new DataSet();
                        CSQLManager.MakeParm(ref wDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.DBNumeric, wOrderID.ToString(), CEnumerator.DBManager.DBOperators.DBEqual);
                        CSQLManager.MakeParm(ref wDataSet, "APPROVER", CEnumerator.DBManager.DataTypes.DBUnicodeString, oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[index]["APPROVER"].ToString(), CEnumerator.DBManager.DBOperators.DBEqual);
                        CSQLManager.MakeParm(ref wDataSet, "USERS", CEnumerator.DBManager.DataTypes.DBUnicodeString, oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[index]["USER"].ToString(), CEnumerator.DBManager.DBOperators.DBEqual);
                        // CAN_MANAGE_OTHERS_TIMELOG becomes a parameter only when the cell is not
                        // DBNull. An absent value is left out of the statement instead of being
                        // set.
                        if (oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[index]["CAN_MANAGE_OTHERS_TIMELOG"] != (object)System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref wDataSet, "CAN_MANAGE_OTHERS_TIMELOG", CEnumerator.DBManager.DataTypes.DBUnicodeString, oDsInput.Tables["ADD_TIMESHEET_USERS"].Rows[index]["CAN_MANAGE_OTHERS_TIMELOG"].ToString(), CEnumerator.DBManager.DBOperators.DBEqual);
                        }
                        // Builds the statement for the TSHT_APPROVAL_SETTINGS table from the
                        // parameters collected for this row.
                        wSQLs.Add(CSQLManager.GetSQL("TSHT_APPROVAL_SETTINGS", wDataSet));
                    }
                }

                // The database manager is created only after every statement is built, so a
                // failure while building statements never opens it.
                oDBManager = new CDBManager(ref moBaton);
                // An empty list means none of the three change tables had rows. That returns
                // DevelopmentError without touching the database.
                if (wSQLs.Count > 0)
                {
                    // Any result other than Success from ExecuteSQL leaves the return code at
                    // BusinessLogicError.
                    if (oDBManager.ExecuteSQL(wSQLs) == ReturnCode.Success)
                    {
                        ioReturnCode = ReturnCode.Success;
                    }
                }
                else
                {
                    ioReturnCode = ReturnCode.DevelopmentError;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from any step are reported as message 1 with their text, and the
                // method returns its current code, which is BusinessLogicError unless the
                // statements already ran with Success.
                List<string> wMessageParams = new List<string>();

                wMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ERROR_ENGINE, 1, wMessageParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProc);

                oDiagnostics = null;
                oDBManager = null;
                wDataSet = null;
                wParms = null;
                wSQLs = null;
            }

            return ioReturnCode;
        }

    }
}
