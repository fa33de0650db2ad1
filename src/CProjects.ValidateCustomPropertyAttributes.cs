/*
 * Validates every row of the ADD_CUSTOM_RULE_DTL table in an input DataSet before custom rules are
 * added, and returns Success only when all rows pass, or (ReturnCode)(-1) otherwise. Failed checks
 * append a message to moBaton.Messages, and all but the empty-lookup case then pass that newest
 * message to CTools.FillProcessDetails together with oDtErrorDetails. Most checks record the fault
 * and carry on, so one call can report several problems. An unknown rule, a missing characteristic
 * or an empty lookup result stops the method at once. Checks read the database through CDBManager
 * with SQL text from CSQLManager, and compare rows of the same input table through
 * DataTable.Select, with ToNumericSqlParameter turning cell values into integer text and
 * RuleSetFilter building the RULE_SET_ID condition.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Xml.XPath;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Each recorded failure is handed to FillProcessDetails with oDtErrorDetails, iProcessId,
        /// sErrorReason, iObjectID and sObjectDesc. Exceptions raised inside the body are caught
        /// here and reported as a message rather than passed to the caller.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCustomPropertyAttributes(DataSet oDsInput, int iOrderID, int iObjectID, string sObjectDesc, string sErrorReason, int iOperation, ref DataTable oDtErrorDetails)
        {
            var oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            // Starts as the failure code -1 and becomes Success only after the loop, so every
            // early return, the thrown input error and any caught exception all yield -1.
            var eResult = (CEnumerator.ReturnCode)(-1);
            CTools oTools = null;
            DataSet oDsReqRuleDet = null;
            DataSet oDsCheck = null;
            DataSet oDsExistRuleDet = null;
            DataRow[] foundrows = null;
            List<string> lstParameter = null;
            List<string> lstInputParameters = null;
            List<string> lstSQL = null;
            var iOrderIdCustomRule = -1;
            var iProcessId = -1;
            var iCount = 0;
            var iRuleID = -1;
            // Cleared by each non-fatal check while the loop keeps going, so later rows are still
            // examined; it alone decides Success after the loop.
            bool bIsValid = true;
            // Only receives the parsed date from the DATA_TYPE "3" check; its starting value is
            // not read.
            var sTempDate = System.DateTime.Now;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // The request needs at least two tables, an INPUT_MAIN table with a row, and an
                // ORDER_ID that parses as Int32. Otherwise the exception below is caught by this
                // method's own catch, so the caller gets -1 and a PROJECTS 1 message carrying the
                // exception's text.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderIdCustomRule))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }
                oDB = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A missing or non-numeric PROCESS_ID is not treated as an error: TryParse then
                // sets iProcessId to 0, and that 0 goes into every error-detail entry.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
                // With no ADD_CUSTOM_RULE_DTL rows nothing is checked, bIsValid stays true and the
                // method returns Success.
                if (oDsInput.Tables.Contains("ADD_CUSTOM_RULE_DTL") && oDsInput.Tables["ADD_CUSTOM_RULE_DTL"] != null && oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
                {
                    for (int iRowCounter = 0; iRowCounter < oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count; iRowCounter++)
                    {
                        // Reset for each row so a RULE_ID parsed for an earlier row cannot carry
                        // into this row's duplicate and existing-rule checks.
                        iRuleID = -1;
                        // A row must name its rule by RULE_ID or by RULE_DESCRIPTION; with neither
                        // it is flagged but still runs through the remaining checks.
                        if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_DESCRIPTION"].ToString().Length == 0 && oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_ID"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                            // The message is added first so Messages[Count - 1] is that same text;
                            // every later error entry follows this pattern.
                            oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                            bIsValid = false;
                        }
                        if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_ID"].ToString().Length > 0)
                        {
                            // A non-numeric RULE_ID makes TryParse set iRuleID to 0, which also
                            // keeps the row out of the RULE_ID branches below that need iRuleID >
                            // 0.
                            Int32.TryParse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_ID"].ToString(), out iRuleID);
                            oDsCheck = new DataSet();
                            CSQLManager.MakeParm(ref oDsCheck, "RULE_ID", CEnumerator.DBManager.DataTypes.DBBigInt, iRuleID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // An unknown rule ends the whole call at once with -1, so later rows
                            // are not checked at all.
                            if (oDB.GetRowCount("ORDER_RULE", "RULE_ID", oDsCheck) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 284));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                                return eResult;
                            }
                        }
                        lstParameter = new List<string>();
                        // CHAR_ID passes through ToNumericSqlParameter, so a blank or non-numeric
                        // value is sent as -1 rather than as raw text.
                        lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"]));
                        oDsExistRuleDet = new DataSet();
                        oDsExistRuleDet = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 41, lstParameter));
                        // The characteristic row read here supplies LOV_TYPE, DATA_TYPE and
                        // CHAR_NAME for the checks below; without it the call stops with -1.
                        if (oDsExistRuleDet == null || oDsExistRuleDet.Tables.Count <= 0 || oDsExistRuleDet.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 285));
                            oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                            bIsValid = false;
                            return eResult;
                        }
                        // When LOV_TYPE is "1" the row must carry a LOV_ID; for any other LOV_TYPE
                        // it must carry VALUE instead.
                        if (oDsExistRuleDet.Tables[0].Rows[0]["LOV_TYPE"].ToString().Equals("1"))
                        {
                            if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length == 0)
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(oDsExistRuleDet.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 120, lstParameter));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                            }
                        }
                        else
                        {
                            if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["VALUE"].ToString().Length == 0)
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(oDsExistRuleDet.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 121, lstParameter));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                            }
                            // For DATA_TYPE "3", VALUE must parse as a DateTime; an empty VALUE
                            // fails both this test and the one above, so it produces two entries,
                            // PROJECTS 121 and COMMON 23.
                            if (oDsExistRuleDet.Tables[0].Rows[0]["DATA_TYPE"].ToString().Equals("3") && !DateTime.TryParse(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["VALUE"].ToString(), out sTempDate))
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(oDsExistRuleDet.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 23, lstParameter));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                            }
                        }
                        iCount = 0;
                        // Both lookups go to the database in one GetData call; the code reads the
                        // class result from table 0 and the LOV result from table 1, matching the
                        // order the SQL is added to this list.
                        lstInputParameters = new List<string>();
                        lstParameter = new List<string>();
                        lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"]));
                        // CLASS_ID is turned into integer text first, so a non-numeric class is
                        // looked up as -1.
                        lstInputParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.EXCHANGE, 75, lstParameter));
                        if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length > 0)
                        {
                            iCount++;
                            lstParameter = new List<string>();
                            lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"]));
                            lstInputParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 42, lstParameter));
                        }
                        oDsCheck = new DataSet();
                        oDsCheck = oDB.GetData(lstInputParameters);
                        // A null or table-less result stops the call with -1 and, unlike the other
                        // failures, adds only a message with no error-detail entry.
                        if (oDsCheck == null || oDsCheck.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NENO, 26));
                            return eResult;
                        }
                        // iCount was only counting the queries above; reset to 0 it now indexes
                        // the result tables, starting with the class query.
                        iCount = 0;
                        if (oDsCheck.Tables.Count > iCount && oDsCheck.Tables[iCount] != null && oDsCheck.Tables[iCount].Rows.Count > 0)
                        {
                            // The class query is judged by its COUNT column; a "0" there or no row
                            // at all both give error 286.
                            if (oDsCheck.Tables[iCount].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 286));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 286));
                            oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                            bIsValid = false;
                        }
                        if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length > 0)
                        {
                            // Index 1 is the LOV query's table, present only when LOV_ID was sent;
                            // no table or no rows there gives error 287.
                            iCount++;
                            if (oDsCheck.Tables.Count <= iCount || oDsCheck.Tables[iCount] == null || oDsCheck.Tables[iCount].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 287));
                                oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                bIsValid = false;
                            }
                        }
                        // Duplicate check inside the input table: the filter keys on RULE_ID when
                        // one was parsed, else on RULE_DESCRIPTION, in each case with CHAR_ID,
                        // CLASS_ID and OBJECT_TYPE, plus LOV_ID when this row has one and
                        // RULE_SET_ID when the table has that column.
                        if (iRuleID > 0)
                        {
                            if (!oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
                            {
                                if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length == 0)
                                {
                                    // Cell values are placed into the filter text as they stand,
                                    // so they are compared as expression literals by
                                    // DataTable.Select.
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_ID =" + iRuleID.ToString() + "AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"]);
                                }
                                else
                                {
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_ID =" + iRuleID.ToString() + "AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + "AND LOV_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"]);
                                }
                            }
                            else
                            {
                                if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length == 0)
                                {
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_ID =" + iRuleID.ToString() + "AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + " AND " + RuleSetFilter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_SET_ID"]));
                                }
                                else
                                {
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_ID =" + iRuleID.ToString() + "AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + "AND LOV_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"] + " AND " + RuleSetFilter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_SET_ID"]));
                                }
                            }
                        }
                        else
                        {
                            if (!oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
                            {
                                if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length == 0)
                                {
                                    // Single quotes in the description are doubled so it stays one
                                    // string literal in the Select expression; for example it's
                                    // becomes 'it''s'.
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION = '" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_DESCRIPTION"].ToString().Replace("'", "''") + "' AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"]);
                                }
                                else
                                {
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION = '" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_DESCRIPTION"].ToString().Replace("'", "''") + "' AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + "AND LOV_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"]);
                                }

                            }
                            else
                            {
                                if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"].ToString().Length == 0)
                                {
                                    // RuleSetFilter lets an empty RULE_SET_ID match only rows
                                    // whose RULE_SET_ID is also empty or null, instead of
                                    // producing a bare "RULE_SET_ID = " term.
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION = '" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_DESCRIPTION"].ToString().Replace("'", "''") + "' AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + " AND " + RuleSetFilter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_SET_ID"]));
                                }
                                else
                                {
                                    foundrows = oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Select("RULE_DESCRIPTION = '" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_DESCRIPTION"].ToString().Replace("'", "''") + "' AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"] + "AND LOV_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["LOV_ID"] + " AND " + RuleSetFilter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["RULE_SET_ID"]));

                                }

                            }
                        }
                        // The current row matches its own filter, so a match count above one means
                        // another row shares the same key; each such row flags error 123 for
                        // itself.
                        if (foundrows != null && foundrows.Length > 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 123));
                            oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                            bIsValid = false;
                        }
                        // For a rule that already exists, PROJECTS query 182 is run with CHAR_ID,
                        // CLASS_ID, OBJECT_TYPE and RULE_ID, and any returned row gives error 122
                        // naming the characteristic.
                        if (iRuleID > 0)
                        {
                            if (oDsInput.Tables.Contains("REMOVE_CUSTOM_RULE_DTL") && oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"] != null && oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count > 0)
                            {
                                // A removal row with the same RULE_ID, CHAR_ID, CLASS_ID and
                                // OBJECT_TYPE in this request skips the database check, so
                                // removing and re-adding the same entry together is not flagged by
                                // error 122.
                                foundrows = oDsInput.Tables["REMOVE_CUSTOM_RULE_DTL"].Select("RULE_ID =" + iRuleID.ToString() + " AND CHAR_ID = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"] + " AND  CLASS_ID =" + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"] + " AND OBJECT_TYPE = " + oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"]);
                                if (foundrows == null || foundrows.Length < 1)
                                {
                                    lstParameter = new List<string>();
                                    lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"]));
                                    lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"]));
                                    lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"]));
                                    lstParameter.Add(iRuleID.ToString());
                                    oDsCheck = new DataSet();
                                    oDsCheck = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 182, lstParameter));
                                    if (oDsCheck != null && oDsCheck.Tables.Count > 0 && oDsCheck.Tables[0].Rows.Count > 0)
                                    {
                                        lstParameter = new List<string>();
                                        // CHAR_NAME comes from the characteristic row fetched
                                        // earlier for this same input row.
                                        lstParameter.Add(oDsExistRuleDet.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 122, lstParameter));
                                        oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                        bIsValid = false;
                                    }
                                }
                            }
                            else
                            {
                                // With no removal rows in the request, the database check runs for
                                // every row that has a positive RULE_ID.
                                lstParameter = new List<string>();
                                lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CHAR_ID"]));
                                lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["CLASS_ID"]));
                                lstParameter.Add(ToNumericSqlParameter(oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows[iRowCounter]["OBJECT_TYPE"]));
                                lstParameter.Add(iRuleID.ToString());
                                oDsCheck = new DataSet();
                                oDsCheck = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 182, lstParameter));
                                if (oDsCheck != null && oDsCheck.Tables.Count > 0 && oDsCheck.Tables[0].Rows.Count > 0)
                                {
                                    lstParameter = new List<string>();
                                    lstParameter.Add(oDsExistRuleDet.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 122, lstParameter));
                                    oTools.FillProcessDetails(oDtErrorDetails, iProcessId, sErrorReason, CEnumerator.Objects.CUSTOM_RULES, iObjectID, sObjectDesc, CEnumerator.ReturnCode.Problem, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.System);
                                    bIsValid = false;
                                }
                            }
                        }
                    }
                }
                // Reached only when no check stopped the call early; a single flagged row anywhere
                // in the loop keeps the result at -1.
                if (bIsValid)
                {
                    eResult = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Any exception, including the input error thrown above, lands here: its text
                // becomes a parameter of PROJECTS message 1 and the result stays -1. Entries
                // written before the exception stay in oDtErrorDetails, but none is added for the
                // exception itself.
                lstParameter = new List<string>();
                lstParameter.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, lstParameter));
            }
            finally
            {
                // Runs on every exit, including the early returns, so the End diagnosis is paired
                // with the Begin call made at the start of the try.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = new CDiagnostics(ref moBaton);
                oDB = null;
                oTools = null;
                oDsReqRuleDet = null;
                oDsCheck = null;
                lstInputParameters = null;
                lstParameter = null;
                lstSQL = null;
                foundrows = null;
                oDsExistRuleDet = null;
                oDiagnostic = null;
            }
            return eResult;
        }

        /// <summary>
        /// Turns a cell value into integer text for SQL parameters. Convert.ToString gives an empty
        /// string for null or DBNull, and any text that does not parse as Int64 becomes "-1". For
        /// example " 42" gives "42", while "12a" and a blank cell both give "-1".
        /// </summary>
        private static string ToNumericSqlParameter(object oValue)
        {
            long lValue;
            return Int64.TryParse(Convert.ToString(oValue), out lValue) ? lValue.ToString() : "-1";
        }

        /// <summary>
        /// Builds the RULE_SET_ID part of a DataTable filter. An empty or null value matches rows
        /// whose RULE_SET_ID is also empty or null.
        /// </summary>
        private static string RuleSetFilter(object oValue)
        {
            string sValue = Convert.ToString(oValue);
            // Converting RULE_SET_ID to a string lets ISNULL replace a DBNull with '' and compare
            // it against '' whatever the column's type; a value such as 7 instead gives the plain
            // term RULE_SET_ID = 7.
            return sValue.Length == 0 ? "ISNULL(CONVERT(RULE_SET_ID, 'System.String'), '') = ''" : "RULE_SET_ID = " + sValue;
        }
    }
}
