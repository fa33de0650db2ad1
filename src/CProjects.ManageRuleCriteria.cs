/*
 * Stores, reads and checks the date-criteria rules of a rule set, working on DataSets whose table
 * and column names must match those used below. Saving turns the INPUT_MAIN row and every
 * INPUT_RULE_CRITERIA_DTL row into SQL text: a delete of any existing header and detail, then
 * inserts. Those statements go to the database manager as one list. The cyclic-reference check
 * walks REF_ID to RULE_ID chains in the same detail table, writing SL_NO values into it as it
 * goes, so the caller's DataSet is changed in place. Every method shares the moBaton context.
 * Failures are reported as moBaton messages plus a return code, except in the two methods without
 * a catch, where exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Needs INPUT_MAIN with at least one row carrying RULE_SET_ID, CALENDAR_ID and
        /// IS_PLANNED_AS_FORECAST, and an INPUT_RULE_CRITERIA_DTL table. Only the first INPUT_MAIN
        /// row is read. The result is OK only when the queued statements execute with OK;
        /// validation failure, an exception or a failed execution all give Error.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageRuleCriteria(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager odbManager = null;
            // Starting at Error means every early return, and the catch path, report Error unless
            // the execution step explicitly sets OK.
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
            DataSet oDsParams = null;
            List<string> oParams = null;
            List<string> oParamReps = null;
            List<string> arrSQLsToExecute = null;
            int iRuleSetId = 0;

            try
            {
                oDiagno.WrenchDiagnosis();

                #region validation
                //Check the input arguments
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains("INPUT_MAIN") == false
                                     || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This exception is caught by the method's own catch, so the caller gets Error
                    // plus a moBaton message rather than the exception itself.
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2));
                }

                // On Error the method stops before any SQL is built, and this method adds no
                // message of its own on that path.
                if (ValidateManageRuleCriteria(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Error)
                {
                    return iRetVal;
                }
                #endregion

                arrSQLsToExecute = new List<string>();
                odbManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A non-numeric or DBNull RULE_SET_ID (DBNull.ToString() gives "") leaves
                // iRuleSetId at 0, and every statement below is then built with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out iRuleSetId);

                oDsParams = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, iRuleSetId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);

                // Deletes are queued only when exactly one header row exists. A count of 0 means
                // there is nothing to remove. A count above 1 also skips the deletes, yet the new
                // header and details are still queued.
                if (odbManager.GetRowCount("ORDER_RULE_DATE_CRITERIA", "RULE_SET_ID", oDsParams) == 1)
                {
                    oParamReps = new List<string>();
                    oParamReps.Add(iRuleSetId.ToString());

                    // The detail delete is queued ahead of the header delete, so in list order the
                    // child rows are removed before their parent.
                    arrSQLsToExecute.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, Wrench_Shared.CEnumerator.SQLs.RULE_DATE_CRITERIA_DTL_DEL_1, oParamReps));
                    arrSQLsToExecute.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, Wrench_Shared.CEnumerator.SQLs.RULE_DATE_CRITERIA_DEL_1, oParamReps));
                }
                // A fresh parameter set is started for each statement, so the RULE_SET_ID filter
                // or a previous detail row's values are not carried into the next GetSQL call.
                oDsParams = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, iRuleSetId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CALENDAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "IS_PLANNED_AS_FORECAST", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PLANNED_AS_FORECAST"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                // The header statement is built from the parameter names and values for
                // ORDER_RULE_DATE_CRITERIA. It is queued unconditionally, so the header is written
                // even when the detail table has no rows.
                arrSQLsToExecute.Add(Wrench_SQLBank.CSQLManager.GetSQL("ORDER_RULE_DATE_CRITERIA", oDsParams));

                // One detail statement per input row, each tied to the same RULE_SET_ID; rows are
                // taken in table order.
                for (int i = 0; i < oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count; i++)
                {
                    oDsParams = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, iRuleSetId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["RULE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "REF_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["REF_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "REF_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["REF_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "REF_CRITERIA_DATE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["REF_CRITERIA_DATE_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CRITERIA_OPERATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_STRING, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CRITERIA_OPERATOR"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["DURATION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    // Constraint fields are sent only when CONSTRAINT_REF_TYPE has text; an empty
                    // string and DBNull both give length 0, so such a row gets no constraint
                    // parameters at all.
                    if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_REF_TYPE"].ToString().Length > 0)
                    {
                        if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_OPERATOR"].ToString().Length > 0)
                        {
                            // The operator text is compared after ToUpper, so "greater than"
                            // becomes ">" and "Less Than" becomes "<". Any other non-empty text
                            // adds no CONSTRAINT_OPERATOR parameter, while the three constraint
                            // reference fields below are still added.
                            if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_OPERATOR"].ToString().ToUpper().Equals("GREATER THAN"))
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CONSTRAINT_OPERATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_STRING, ">", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            else if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_OPERATOR"].ToString().ToUpper().Equals("LESS THAN"))
                            {
                                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CONSTRAINT_OPERATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_STRING, "<", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                        }
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CONSTRAINT_REF_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_REF_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CONSTRAINT_REF_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_REF_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CONSTRAINT_REF_DATE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["CONSTRAINT_REF_DATE_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    // SL_NO is optional; when present, for example after CheckCyclicRefExist has
                    // numbered the rows, each row's value is passed on, and a null SL_NO becomes
                    // an empty string.
                    if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("SL_NO") == true)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[i]["SL_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    arrSQLsToExecute.Add(Wrench_SQLBank.CSQLManager.GetSQL("ORDER_RULE_DATE_CRITERIA_DTL", oDsParams));
                }
                if (arrSQLsToExecute.Count > 0)
                {
                    // Any result other than OK from ExecuteSQL leaves iRetVal at Error.
                    if (odbManager.ExecuteSQL(arrSQLsToExecute) == Wrench_Shared.CEnumerator.ReturnCode.OK)
                    {
                        iRetVal = Wrench_Shared.CEnumerator.ReturnCode.OK;
                    }
                }
                else
                {
                    iRetVal = Wrench_Shared.CEnumerator.ReturnCode.NoDataFound;
                }
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in BIZLOGIC message 1 and not rethrown, so callers
                // must inspect both the return code and moBaton.Messages.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                // The closing diagnosis call runs on every exit, including the early return after
                // validation.
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oDiagno = null;
                odbManager = null;
                oDsParams = null;
                oParams = null;
                oParamReps = null;
                arrSQLsToExecute = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Reads the stored detail rows for one rule set through RULE_CRITERIA_DTL_SEL_1. There is
        /// no catch, so the NucleusException for an id below 1 or for a result with no tables
        /// propagates to the caller after the finally block runs. A table with zero rows is
        /// returned normally.
        /// </summary>
        public DataSet GetOrderRuleDateCriteriaDetails(int iRuleSetId)
        {
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager odbManager = new Wrench_Utilities.CDBManager(ref moBaton);
            DataSet odsRuleDetails = null;
            List<string> oParams = null;
            string sQuery = string.Empty;
            try
            {
                oDiagno.WrenchDiagnosis();

                #region validation
                if (iRuleSetId < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2));
                }
                #endregion
                oParams = new List<string>();
                oParams.Add(iRuleSetId.ToString());

                odsRuleDetails = odbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, Wrench_Shared.CEnumerator.SQLs.RULE_CRITERIA_DTL_SEL_1, oParams));
                if (odsRuleDetails == null || odsRuleDetails.Tables.Count <= 0)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 154));
                }
                // The first result table is renamed so callers can address it as RULE_CRITERIA_DTL
                // instead of by position.
                odsRuleDetails.Tables[0].TableName = "RULE_CRITERIA_DTL";

            }
            finally
            {
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oParams = null;
                oDiagno = null;
                odbManager = null;
            }
            return odsRuleDetails;
        }

        /// <summary>
        /// Builds an empty input DataSet holding INPUT_MAIN with numeric PROCESS_ID, ORDER_ID and
        /// RULE_SET_ID columns for a caller to fill. There is no catch, so any failure while
        /// building it propagates.
        /// </summary>
        public DataSet GetSchemaProcessOrderRuleDateCriteria()
        {
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet odsInputValues = null;
            DataTable odtInput = null;
            try
            {
                oDiagno.WrenchDiagnosis();
                Wrench_Utilities.CTools oclsTools = new Wrench_Utilities.CTools(ref moBaton);

                odsInputValues = new DataSet();
                odtInput = new DataTable();
                odtInput.TableName = "INPUT_MAIN";

                oclsTools.AddInputDataColumn(ref odtInput, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, false, false, null, null, null, false, false, 0);
                oclsTools.AddInputDataColumn(ref odtInput, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, false, false, null, null, null, false, false, 0);
                oclsTools.AddInputDataColumn(ref odtInput, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.C_NUMERIC, false, false, null, null, null, false, false, 0);
                odsInputValues.Tables.Add(odtInput);
                // Making PROCESS_ID the primary key makes the DataTable reject a null or repeated
                // PROCESS_ID, so each filled row needs a distinct, non-null value.
                odsInputValues.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInputValues.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oDiagno = null;
                odtInput = null;
            }
            return odsInputValues;
        }

        /// <summary>
        /// Returns 1 when some REF_ID chain in INPUT_RULE_CRITERIA_DTL loops back on itself, -1 on
        /// an exception, and 0 once every row has an SL_NO. The table must have an SL_NO column,
        /// since the Select below filters on it; rows whose SL_NO is already set are never used as
        /// starting points. As a side effect, rows get SL_NO values in dependency order, so a
        /// referenced rule is numbered before the rule that refers to it.
        /// </summary>
        public int CheckCyclicRefExist(ref DataSet oDsInput)
        {
            int result = 0;
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            List<string> oParams = null;
            DataRow[] oRow = null;
            int iRuleId = 0;
            int iSlNo = 1;
            int iRefRuleId = 0;
            int iEndExec = 0;
            List<int> iRuleIds = new List<int>();
            try
            {

                oDiagno.WrenchDiagnosis();

                // On the normal path each pass numbers at least one row with the starting row's
                // RULE_ID, which is what lets the loop end; a found cycle leaves rows unnumbered,
                // so the loop breaks instead.
                while (iEndExec == 0)
                {
                    //Get the source table rule id to initialize search
                    oRow = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("SL_NO IS NULL");
                    if (oRow != null && oRow.Length > 0)
                    {
                        int.TryParse(oRow[0]["RULE_ID"].ToString(), out iRuleId);
                        int.TryParse(oRow[0]["REF_ID"].ToString(), out iRefRuleId);
                        // Example: rows A (RULE_ID 10, REF_ID 20) and B (RULE_ID 20, REF_ID 30).
                        // The walk reaches B, finds no rule 30, so B gets SL_NO 1 and A gets 2. If
                        // B instead had REF_ID 10, the walk would visit 20, then 10, meet 20 again
                        // and return 1 with nothing numbered.
                        result = CheckCyclicRefExist(iRuleId, iRefRuleId, ref iSlNo, ref iRuleIds, ref oDsInput);
                        if (result == 1)
                        {
                            break;
                        }
                    }

                    else
                    {
                        //Exit the loop
                        iEndExec = 1;
                    }
                    // The counter and visited list are reset so each starting row gets its own
                    // cycle check. Numbers from earlier passes are not reused, because the
                    // recursive step jumps past the current maximum when the counter value is
                    // already taken.
                    iSlNo = 1;
                    iRuleIds = new List<int>();
                }
            }
            catch (Exception Ex)
            {
                result = -1;
                oParams = new List<string>();
                oParams.Add(Ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PURSUIT, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oDiagno = null;
                oParams = null;
                iRuleIds = null;
            }
            return result;
        }

        /// <summary>
        /// Follows one chain depth-first: it records the referenced rule, recurses into that rule's
        /// first unnumbered row, then numbers the current rule's first unnumbered row on the way
        /// back. The visited list and the counter are passed by ref, so the whole chain of one pass
        /// shares them, and recursion depth equals the chain length. Only a visited referenced id
        /// counts as a cycle; the starting RULE_ID itself is never added to the list.
        /// </summary>
        int CheckCyclicRefExist(int iRuleID, int iRefRuleId, ref int iSlNo, ref List<int> iRuleIDs, ref DataSet oDsInput)
        {
            int result = 0;
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            List<string> oParams = null;
            DataRow[] oRow = null;
            DataRow[] oDrw = null;
            int iRefId = 0;

            try
            {
                oDiagno.WrenchDiagnosis();
                //Checking whether rule ID is already in the list
                if (iRuleIDs.Contains(iRefRuleId))
                {
                    result = 1;
                    return result;
                }
                //Add the ref rule id to the list
                iRuleIDs.Add(iRefRuleId);

                // A REF_ID that matches no unnumbered RULE_ID, such as a non-rule reference or a
                // rule numbered in an earlier pass, ends the chain here. For example, with A→C and
                // B→C, the pass starting at B finds C already numbered and numbers only B.
                oRow = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("RULE_ID=" + iRefRuleId + " AND SL_NO IS NULL");
                if (oRow != null && oRow.Length > 0)
                {
                    int.TryParse(oRow[0]["REF_ID"].ToString(), out iRefId);

                    result = CheckCyclicRefExist(iRefRuleId, iRefId, ref iSlNo, ref iRuleIDs, ref oDsInput);

                    if (result == 1)
                    {
                        return result;
                    }
                }
                //Set the sl no in the source table
                if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("SL_NO=" + iSlNo).Length > 0)
                {
                    // Reached when the counter value is already used. Example: after a pass leaves
                    // SL_NO 1 and 2, the next pass starts with the counter at 1, finds 1 taken,
                    // reads MAX(SL_NO)=2, and numbers its row 3, leaving the counter at 4.
                    int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("SL_NO=MAX(SL_NO)")[0]["SL_NO"].ToString(), out iSlNo);
                    iSlNo = iSlNo + 1;

                    // Only the first unnumbered row with this RULE_ID is numbered; any further rows with the
                    // same RULE_ID stay null and are picked up by a later pass of the outer loop.
                    oDrw = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("RULE_ID=" + iRuleID + " AND SL_NO IS NULL");
                    if (oDrw != null && oDrw.Length > 0)
                    {
                        // If no unnumbered row with this RULE_ID remains, the counter stays
                        // unchanged and nothing is written.
                        oDrw[0]["SL_NO"] = iSlNo;
                        iSlNo = iSlNo + 1;
                    }
                }
                else
                {
                    oDrw = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Select("RULE_ID=" + iRuleID + " AND SL_NO IS NULL");
                    if (oDrw != null && oDrw.Length > 0)
                    {
                        oDrw[0]["SL_NO"] = iSlNo;
                        iSlNo = iSlNo + 1;
                    }
                }
            }
            catch (Exception Ex)
            {
                // The error is recorded as a PURSUIT message and -1 is returned to the calling
                // level, which stops only on 1.
                result = -1;
                oParams = new List<string>();
                oParams.Add(Ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PURSUIT, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oDiagno = null;
                oParams = null;
            }
            return result;
        }

        /// <summary>
        /// Passes when the order has no area rows, when the lookup yields no table, or when every
        /// row has WEIGHTAGE 100. Otherwise it reports which parent areas are involved and returns
        /// Error. The return value is the only signal; the messages explain it.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateAreaHierarchy(int iOrderId)
        {
            Wrench_Utilities.CDiagnostics oDiagno = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager odbManager = null;
            Wrench_Shared.CEnumerator.ReturnCode iRetVal = Wrench_Shared.CEnumerator.ReturnCode.Error;
            List<string> oParams = null;
            List<string> oParamReps = null;
            string sSQL = string.Empty;
            DataSet odsAreaDetails = null;
            string sAreaCode = string.Empty;
            int iParentAreaId = 0;
            string sAreaIds = string.Empty;
            try
            {
                oDiagno.WrenchDiagnosis();

                //Variable initialization
                odbManager = new Wrench_Utilities.CDBManager(ref moBaton);
                sSQL = string.Empty;

                oParamReps = new List<string>();
                oParamReps.Add(iOrderId.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, Wrench_Shared.CEnumerator.SQLs.GET_ORD_AREA_DTL_1, oParamReps);

                odsAreaDetails = new DataSet();
                odsAreaDetails = odbManager.GetData(sSQL);

                // The check compares the count of rows with WEIGHTAGE = 100 against the total, so
                // a single row with any other weightage triggers the error path.
                if (odsAreaDetails != null && odsAreaDetails.Tables.Count > 0 && odsAreaDetails.Tables[0].Rows.Count > 0 &&
                    odsAreaDetails.Tables[0].Select("WEIGHTAGE = 100").Length != odsAreaDetails.Tables[0].Rows.Count)
                {
                    for (int i = 0; i < odsAreaDetails.Tables[0].Rows.Count; i++)
                    {
                        int.TryParse(odsAreaDetails.Tables[0].Rows[i]["PARENT_ORD_AREA_ID"].ToString(), out iParentAreaId);
                        // Builds a comma list of parent ids: parents 5 and 7 give "5,7," and the
                        // trailing comma is cut below to leave "5,7". A non-numeric parent becomes
                        // 0, and repeated parents are kept, as in "5,5".
                        sAreaIds = sAreaIds + iParentAreaId + ",";
                    }
                    if (sAreaIds.Length > 0)
                    {
                        sAreaIds = sAreaIds.Substring(0, sAreaIds.Length - 1);
                    }
                    sSQL = string.Empty;
                    oParamReps = new List<string>();
                    oParamReps.Add(sAreaIds);

                    // The whole id list is substituted into AREA_CODE_SEL_5 as a single
                    // replacement value.
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, Wrench_Shared.CEnumerator.SQLs.AREA_CODE_SEL_5, oParamReps);
                    odsAreaDetails = new DataSet();
                    odsAreaDetails = odbManager.GetData(sSQL);
                    if (odsAreaDetails != null && odsAreaDetails.Tables.Count > 0 && odsAreaDetails.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < odsAreaDetails.Tables[0].Rows.Count; i++)
                        {
                            sAreaCode = sAreaCode + odsAreaDetails.Tables[0].Rows[i]["AREA_CODE"].ToString() + ",";
                        }
                        if (sAreaCode.Length > 0)
                        {
                            sAreaCode = sAreaCode.Substring(0, sAreaCode.Length - 1);
                        }

                        oParams = new List<string>();
                        oParams.Add(sAreaCode);
                    }

                    // oParams is set only when the area-code lookup returned rows, giving message
                    // 75 with codes such as "N1,N2"; otherwise message 81 is used without
                    // parameters.
                    if (oParams != null)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 75, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 81), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
                    }
                    // This early return still runs the finally block, and iRetVal is still Error
                    // here.
                    return iRetVal;
                }

                iRetVal = Wrench_Shared.CEnumerator.ReturnCode.OK;
            }
            catch (Exception ex)
            {
                // On an exception, BIZLOGIC message 1 carries the exception text and the method
                // returns Error, since iRetVal was never set to OK.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, oParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Error, null);
            }
            finally
            {
                oDiagno.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfCatchOrFinally);

                oDiagno = null;
                odbManager = null;
                oParamReps = null;
                oParams = null;
                odsAreaDetails = null;
            }
            return iRetVal;
        }
    }
}
