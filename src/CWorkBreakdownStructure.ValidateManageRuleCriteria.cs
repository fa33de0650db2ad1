/*
 * Checks a request to manage the criteria of a task's rule set, reading the first INPUT_MAIN row
 * and the INPUT_RULE_CRITERIA_DTL rows of the given DataSet. Header checks run first: the task,
 * the rule set link, update permission, the calendar and unique rule IDs. Only if they all pass
 * does a cyclic reference check run over the criteria rows, followed by per-row checks of rule,
 * reference, date type and operators. Every failure adds a message to moBaton.Messages, and
 * per-row failures also log an entry in a PROCESS_DETAILS table, which is added to the input
 * DataSet if absent. The input DataSet is changed in place, and the result is
 * CompletedSuccessfully only when no check failed.
 */
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;

namespace PelvaNix
{
public partial class CWorkBreakdownStructure
{
    /// <summary>Validates the criteria for managing a rule set.</summary>
    /// <returns>Success as ReturnCode.CompletedSuccessfully, otherwise ReturnCode.FailedWithinException.</returns>
    private Wrench_Shared.CEnumerator.ReturnCode ValidateManageRuleCriteria(System.Data.DataSet oDsInput)
    {
        // Diagnostics object tied to the shared baton. Entry is logged at the start of the try and
        // exit in finally, so each call is paired.
        CDiagnostics oControl = new CDiagnostics(ref moBaton);
        CDBManager oDB = null;
        CSecurity oSecurity = null;
        CTools oTool = null;

        // Starts as failure, and only the last step of the try sets success. Every early return
        // and the catch therefore report FailedWithinException.
        CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FailedWithinException;
        System.Data.DataSet oDS = null;
        System.Data.DataSet oDS2 = null;
        System.Data.DataTable dtInputTable = null;
        System.Data.DataTable dtTaskCriteria = null;
        System.Data.DataTable dtbRefTable = null;
        List<string> loMessage = null;
        List<string> asQueryVariables;

        // Initialised to -1, but TryParse always overwrites it and stores 0 when the value does
        // not parse.
        int nRuleSetId = -1;
        int nTaskId = 0;
        int nRuleId = 0;
        int nCalendarId = 0;
        int nProcessId = 0;
        int nReferenceType = 0;
        int nReferenceId = 0;
        int nCriteriaDateType = 0;
        int nConstraintReferenceType = 0;
        int nConstraintReferenceId = 0;
        int nConstraintDateType = 0;

        CEnumerator.ReturnCode eCyclicStatus = default(CEnumerator.ReturnCode);

        // bValidationSuccess collects failures across all checks and rows. bSuccess and bError are
        // reset for each criteria row and gate the checks that depend on a valid rule or reference
        // ID.
        bool bValidationSuccess = true;
        bool bSuccess = true;
        bool bError = false;
        bool bIsCyclic = false;

        string sTaskName = string.Empty;
        string sFunctionName = string.Empty;
        string sCriteriaRule = string.Empty;
        string sCriteriaOperator = string.Empty;
        string sConstraintOperator = string.Empty;

        try
        {
            oControl.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.En);

            // Requires at least two tables and an INPUT_MAIN table with at least one row, of which
            // only the first is read. Bad input is thrown so the catch turns it into a message.
            if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN")
                || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
            {
                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2, null, 1));
            }   // End of if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN")....

            // A missing or non-numeric value leaves 0, which the ID check below rejects for the
            // rule set and the task.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out nRuleSetId);
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nProcessId);
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId);

            // Further data checks happen in ValidateDataManageRuleCriteria. When it reports
            // failure, this returns at once with the failure code, before any database lookup.
            if (ValidateDataManageRuleCriteria(oDsInput) == CEnumerator.ReturnCode.FailedWithinException)
            {
                // The validation has failed.
                // Return control.
                return eReturnCode;
            }   //End of if (ValidateDataManageRuleCriteria(oDsInput) == CEnumerator.ReturnCode.FailedWithinException)

            // Both IDs must be positive. For example, a RULE_SET_ID of abc parses to 0 and throws
            // here.
            if (nRuleSetId <= 0 || nTaskId <= 0)
            {
                // The validation has failed.
                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2, null, 1));
            }   // End of if (nRuleSetId <= 0 || nTaskId <= 0)

            // The helpers are created only after the input checks pass. All of them share the
            // baton, so their messages go to the same list.
            oDB = new CDBManager(ref moBaton);
            oSecurity = new CSecurity(ref moBaton);
            oTool = new CTools(ref moBaton);

            oDS = new System.Data.DataSet();
            // A fresh DataSet is built for each lookup so that parameters from an earlier lookup
            // do not carry over into the filter.
            CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            oDB.GetFieldValue<string>("WBS_DETAILS", "TASK_NAME", ref sTaskName, oDS);
            // An empty task name is taken to mean the task does not exist. A message is recorded
            // and checking continues, so later errors are also collected.
            if (sTaskName.Length == 0)
            {
                // Task does not exist
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 257, null, 1));
                bValidationSuccess = false;
            }   // End of if (sTaskName.Length == 0)

            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out nRuleSetId);
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskId);

            oDS = new System.Data.DataSet();
            // Both parameters filter the row count, so the rule set must be linked to this
            // specific task in WBS_TASK_RULE_SET.
            CSQLManager.MakeParm(ref oDS, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nRuleSetId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oDB.GetRowCount("WBS_TASK_RULE_SET", "RULE_SET_ID", oDS) < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 258, null, 1));
                bValidationSuccess = false;
            }   // End of if (oDB.GetRowCount("WBS_TASK_RULE_SET", "RULE_SET_ID", oDS) < 1)

            // The permission check is skipped when the upper-cased login name equals ADMIN. For
            // other users, any result other than Permitted for updating the task fails validation,
            // and no message is added at this point.
            if (nTaskId > 0 && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
            {
                if ((int)oSecurity.CheckSecurity(CEnumerator.Objects.WorkBreakdownStructure, nTaskId, CEnumerator.Task.Security.Update, moBaton.msLoginName, false) != (int)CEnumerator.SecurityAccess.Permitted)
                {
                    bValidationSuccess = false;
                }   // End of if (oSecurity.CheckSecurity(CEnumerator.Objects.WorkBreakdownStructure, nTaskId.....
            }   // End of if (nTaskId > 0 && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))

            // CALENDAR_ID is not checked for being positive. An unparseable value becomes 0 and is
            // looked up as 0 in CALENDAR_MASTER.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), out nCalendarId);

            oDS = new System.Data.DataSet();
            CSQLManager.MakeParm(ref oDS, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nCalendarId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oDB.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oDS) < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 249, null, 1));
                bValidationSuccess = false;
            }   // End of if (oDB.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oDS) < 1)

            // Per-row failures below write to PROCESS_DETAILS, so the table must exist before the
            // loop. The table returned by CreateTableProcessDetails is the one added to the
            // caller's DataSet.
            if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
            {
                dtInputTable = new System.Data.DataTable();
                dtInputTable.TableName = "PROCESS_DETAILS";
                dtInputTable = oTool.CreateTableProcessDetails();
                oDsInput.Tables.Add(dtInputTable);
            }   // End Of IF oDsInput.Tables.Contains("PROCESS_DETAILS")

            if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count > 0)
            {
                // Each RULE_ID may appear only once. For example, rows with rule IDs 5, 5 and 7
                // give 2 distinct rows against 3 input rows, so message 356 is added.
                dtTaskCriteria = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].DefaultView.ToTable(true, new string[] { "RULE_ID" });
                if (dtTaskCriteria != null && dtTaskCriteria.Rows.Count > 0 && dtTaskCriteria.Rows.Count != oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 356, null, 1));
                    bValidationSuccess = false;
                }   // End of if (dtTaskCriteria != null && dtTaskCriteria.Rows.Count > 0 && dtTaskCriteria....
            }   // End of if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count > 0)

            // Header failures stop here with all their messages already collected, so the cyclic
            // check and per-row checks run only on a valid header.
            if (!bValidationSuccess) return eReturnCode;

            //Check For Cyclic Exists
            if (!oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("LINK_SL_NO"))
                oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Add("LINK_SL_NO", typeof(int));

            // LINK_SL_NO is added to the criteria table first so that the copy made below carries
            // that column into the cyclic check.
            dtbRefTable = new System.Data.DataTable();
            // The check works on a copy passed by reference. The caller's rows are replaced only
            // after the check finishes without a cycle or a failure.
            dtbRefTable = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Copy();

            // RULE_ID and REF_ID are named as the columns that link one criteria row to another.
            // bIsCyclic and the returned status are read separately.
            eCyclicStatus = oTool.CheckCyclicRefExists(ref dtbRefTable, ref bIsCyclic, "RULE_ID", "REF_ID");
            // A cycle is reported with message 69 and returns before the status is looked at.
            if (bIsCyclic)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 69, null, 1));
                return eReturnCode;
            }

            // A failed check returns without adding a message here and leaves the caller's
            // criteria rows unchanged.
            if (eCyclicStatus == CEnumerator.ReturnCode.FailedWithinException) return eReturnCode;

            // The original rows are cleared and the checked copy is merged in, so the input now
            // holds the copy's rows and values. The copy is then emptied.
            oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Clear();
            oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Merge(dtbRefTable);
            dtbRefTable.Clear();

            // The column is renamed SL_NO on the caller's table, so the caller sees the check's
            // result under that name.
            if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("LINK_SL_NO"))
                oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns["LINK_SL_NO"].ColumnName = "SL_NO";

            #region CRITERIA
            //Rule criteria Validation
            for (int nRow = 0; nRow < oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count; nRow++)
            {
                // Per-row flags and strings are reset so that a failure or a rule description from
                // the previous row does not carry into this one.
                bError = false;
                bSuccess = true;
                sCriteriaRule = string.Empty;
                sCriteriaOperator = string.Empty;
                sConstraintOperator = string.Empty;
                // Each numeric field falls back to 0 when it is empty or non-numeric. The
                // operators are kept as raw text.
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["RULE_ID"].ToString(), out nRuleId);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["REF_TYPE"].ToString(), out nReferenceType);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["REF_ID"].ToString(), out nReferenceId);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["REF_CRITERIA_DATE_TYPE"].ToString(), out nCriteriaDateType);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["CONSTRAINT_REF_TYPE"].ToString(), out nConstraintReferenceType);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["CONSTRAINT_REF_ID"].ToString(), out nConstraintReferenceId);
                int.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["CONSTRAINT_REF_DATE_TYPE"].ToString(), out nConstraintDateType);
                sCriteriaOperator = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["CRITERIA_OPERATOR"].ToString();
                sConstraintOperator = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[nRow]["CONSTRAINT_OPERATOR"].ToString();

                // A non-positive rule ID is logged against the task's ID and name, since there is
                // no rule to name. bError skips the database lookup, and bSuccess skips the rest
                // of the row.
                if (nRuleId <= 0)
                {
                    // Rule does not exist
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 250, null, 1));
                    sFunctionName = string.Empty;
                    sFunctionName = "Rule Set Criteria Create";
                    // Each failure first adds its message and then reads the last message back
                    // into the PROCESS_DETAILS text, so these two calls must stay in this order.
                    // For example, the entry reads Failed to create criteria followed directly by
                    // message 250.
                    oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nTaskId,
                        sTaskName, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    bValidationSuccess = false;
                    bSuccess = false;
                    bError = true;
                }   // End of if (nRuleId <= 0)

                if (nRuleId > 0 && !bError)
                {
                    asQueryVariables = new List<string>();
                    asQueryVariables.Add(nRuleSetId.ToString());
                    asQueryVariables.Add(nRuleId.ToString());
                    // SQL 104 is fetched with the rule set ID and the rule ID as its variables, in
                    // that order.
                    oDS2 = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 104, asQueryVariables));
                    // A null DataSet, no tables or no rows all count as the rule not being found
                    // in this rule set. The entry still names the task, because sCriteriaRule is
                    // empty at this point.
                    if (oDS2 == null || oDS2.Tables.Count == 0 || oDS2.Tables[0].Rows.Count == 0)
                    {
                        // Rule does not exist
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 250, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Set Criteria Create";
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nTaskId,
                            sTaskName, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                        bSuccess = false;
                    }
                    else
                    {
                        // The description becomes the name used for this rule in every later
                        // PROCESS_DETAILS entry for the row.
                        sCriteriaRule = oDS2.Tables[0].Rows[0]["RULE_DESCRIPTION"].ToString();
                    }
                }
                // The remaining checks run only when the rule was found. Each check is
                // independent, so one row can add several messages.
                if (bSuccess)
                {
                    // Enum.TryParse accepts any integer string, so IsDefined is what rejects
                    // unknown types. For example, 99 parses to an unnamed value, IsDefined returns
                    // false, and message 251 is added.
                    if (!Enum.TryParse<CEnumerator.Project.RuleCriteriaRefType>(nReferenceType.ToString(), out CEnumerator.Project.RuleCriteriaRefType eReferenceType)
                            || !Enum.IsDefined(typeof(CEnumerator.Project.RuleCriteriaRefType), eReferenceType))
                    {
                        // Reference ID Type not supported
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 251, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Criteria Create";
                        // From here on, entries name the rule, by nRuleId and its description,
                        // instead of the task.
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                            sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                    }   // End of if (!Enum.TryParse<CEnumerator.Project.RuleCriteriaRefType>(...

                    // A WorkingParameter reference needs a positive REF_ID that exists as a
                    // RULE_ID in ORDER_RULE, plus a date type of Current or Original.
                    if (nReferenceType == (int)CEnumerator.Project.RuleCriteriaRefType.WorkingParameter)
                    {
                        // bError is reused here only to skip the ORDER_RULE lookup when the ID is
                        // not positive. Both a non-positive ID and a missing rule give message
                        // 252.
                        bError = false;
                        if (nReferenceId <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 252, null, 1));
                            sFunctionName = string.Empty;
                            sFunctionName = "Rule Criteria Create";
                            oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                            bValidationSuccess = false;
                            bError = true;
                        }

                        if (nReferenceId > 0 && !bError)
                        {
                            oDS2 = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref oDS2, "RULE_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nReferenceId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // Existence is checked by counting ORDER_RULE rows whose RULE_ID
                            // equals the reference ID; zero rows means the rule is missing.
                            if (oDB.GetRowCount("ORDER_RULE", "RULE_ID", oDS2) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 252, null, 1));
                                sFunctionName = string.Empty;
                                sFunctionName = "Rule Criteria Create";
                                oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                    sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                bValidationSuccess = false;
                            }
                        }

                        // Only Current and Original pass this switch. Any other number, including
                        // 0 from an empty field unless one of them has that value, gives message
                        // 253.
                        switch (nCriteriaDateType)
                        {
                            case (int)CEnumerator.Project.RuleCriteriaRefDateType.Current:
                            case (int)CEnumerator.Project.RuleCriteriaRefDateType.Original:
                                break;   // Valid Values
                            default:
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 253, null, 1));
                                sFunctionName = string.Empty;
                                sFunctionName = "Rule Criteria Create";
                                oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                    sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                bValidationSuccess = false;
                                break;
                        }   // End of switch (nCriteriaDateType)
                    }

                    // For a Date reference, any defined RuleCriteriaRefDateType member is
                    // accepted, whereas the WorkingParameter switch above names only Current and
                    // Original.
                    if (nReferenceType == (int)CEnumerator.Project.RuleCriteriaRefType.Date
                            && (!Enum.TryParse<CEnumerator.Project.RuleCriteriaRefDateType>(nCriteriaDateType.ToString(), out CEnumerator.Project.RuleCriteriaRefDateType eCriteriaDateType)
                                || !Enum.IsDefined(typeof(CEnumerator.Project.RuleCriteriaRefDateType), eCriteriaDateType)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 253, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Criteria Create";
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                            sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                    }   // Reference type is Date

                    // The criteria operator must be exactly + or - with no trimming. An empty
                    // value, a + with a leading space, or the word plus all fail with message 67.
                    if (sCriteriaOperator.Length == 0 || (sCriteriaOperator != "+" && sCriteriaOperator != "-"))
                    {
                        // Criteria Operator must be + or -
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 67, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Criteria Create";
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                            sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                    }

                    // The constraint operator is optional. When present it is compared
                    // upper-cased, so less than passes but LESS_THAN fails with message 68.
                    if (sConstraintOperator.Length > 0 && sConstraintOperator.ToUpper() != "GREATER THAN" && sConstraintOperator.ToUpper() != "LESS THAN")
                    {
                        // Constraint Operator is not valid
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 68, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Criteria Create";
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                            sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                    }

                    // A constraint reference type without an operator fails with message 70. This
                    // entry is logged against Objects.RuleSet, unlike the other entries.
                    if (nConstraintReferenceType > 0 && sConstraintOperator.Length == 0)
                    {
                        // Constraint operator cannot be empty if constraint reference type is present
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 70, null, 1));
                        sFunctionName = string.Empty;
                        sFunctionName = "Rule Criteria Create";
                        oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.RuleSet, nRuleId,
                            sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bValidationSuccess = false;
                    }

                    // Constraint checks run only for a positive constraint reference type. A value
                    // of 0, from an empty or non-numeric field, means no constraint and skips
                    // them.
                    if (nConstraintReferenceType > 0)
                    {
                        // TryParse accepts any integer here too, so the IsDefined test decides the
                        // outcome. Failure adds message 254.
                        if (!Enum.TryParse<CEnumerator.Project.RuleConstraintCriteriaRefType>(nConstraintReferenceType.ToString(), out CEnumerator.Project.RuleConstraintCriteriaRefType eConstraintRefType)
                                || !Enum.IsDefined(typeof(CEnumerator.Project.RuleCriteriaRefType), nConstraintReferenceType))
                        {
                            // Reference ID Type not supported
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 254, null, 1));
                            sFunctionName = string.Empty;
                            sFunctionName = "Rule Criteria Create";
                            oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                            bValidationSuccess = false;
                        }

                        // A WorkingParameter constraint needs a positive CONSTRAINT_REF_ID present
                        // in ORDER_RULE, else message 255. It also needs a date type of Current or
                        // Original, else message 256.
                        if (nConstraintReferenceType == (int)CEnumerator.Project.RuleCriteriaRefType.WorkingParameter)
                        {
                            bError = false;
                            if (nConstraintReferenceId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 255, null, 1));
                                sFunctionName = string.Empty;
                                sFunctionName = "Rule Criteria Create";
                                oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                    sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                bValidationSuccess = false;
                                bError = true;
                            }

                            if (nConstraintReferenceId > 0 && !bError)
                            {
                                oDS2 = new System.Data.DataSet();
                                CSQLManager.MakeParm(ref oDS2, "RULE_ID", CEnumerator.DBManager.DataTypes.GeneralNumber, nConstraintReferenceId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDB.GetRowCount("ORDER_RULE", "RULE_ID", oDS2) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 255, null, 1));
                                    sFunctionName = string.Empty;
                                    sFunctionName = "Rule Criteria Create";
                                    oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                        sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    bValidationSuccess = false;
                                }
                            }

                            switch (nConstraintDateType)
                            {
                                case (int)CEnumerator.Project.RuleConstraintCriteriaRefDateType.Current:
                                case (int)CEnumerator.Project.RuleConstraintCriteriaRefDateType.Original:
                                    break;   // Valid Values
                                default:
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 256, null, 1));
                                    sFunctionName = string.Empty;
                                    sFunctionName = "Rule Criteria Create";
                                    oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                        sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    bValidationSuccess = false;
                                    break;
                            }   // End of switch (nConstraintDateType)
                        }

                        // A Date constraint needs a date type that is a defined
                        // RuleConstraintCriteriaRefDateType member, else message 256.
                        if (nConstraintReferenceType == (int)CEnumerator.Project.RuleCriteriaRefType.Date
                                && (!Enum.TryParse<CEnumerator.Project.RuleConstraintCriteriaRefDateType>(nConstraintDateType.ToString(), out CEnumerator.Project.RuleConstraintCriteriaRefDateType eConstraintDateType)
                                    || !Enum.IsDefined(typeof(CEnumerator.Project.RuleConstraintCriteriaRefDateType), eConstraintDateType)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 256, null, 1));
                            sFunctionName = string.Empty;
                            sFunctionName = "Rule Criteria Create";
                            oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sFunctionName, CEnumerator.Objects.WorkBreakdownStructure, nRuleId,
                                sCriteriaRule, CEnumerator.ReturnCode.FailedWithinException, "Failed to create criteria" + moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                            bValidationSuccess = false;
                        }   // Reference type is Date

                    }
                }
            }   // End of for (int nRow = 0; nRow < oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count; nRow++)
            #endregion

            // Success requires that no header or row check has cleared bValidationSuccess. The row
            // loop never returns early, so every row is checked.
            if (bValidationSuccess)
                eReturnCode = CEnumerator.ReturnCode.CompletedSuccessfully;
        }   // End of try
        catch (Exception oException)
        {
            // Thrown input errors and unexpected exceptions both end here. The exception text is
            // passed into message 1, and the return code stays FailedWithinException.
            loMessage = new List<string>();
            loMessage.Add(oException.Message);

            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, loMessage, 1));
        }   // End of catch (Exception oException)
        finally
        {
            // Exit diagnosis runs on every path, including the early returns inside the try, and
            // pairs with the entry call.
            oControl.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ex);
            // Local references are dropped here. The input DataSet keeps the PROCESS_DETAILS table
            // and the criteria changes made above.
            oControl = null;
            oDB = null;
            loMessage = null;
            asQueryVariables = null;
            oSecurity = null;
            oTool = null;
            oDS = null;
            oDS2 = null;
            dtbRefTable = null;
            dtInputTable = null;
            dtTaskCriteria = null;
        }   //End of finally

        // Returns the code set in the try, or the initial failure code when the try returned early
        // or threw.
        return eReturnCode;

    }   // End of ValidateManageRuleCriteria
}   // End of CWorkBreakdownStructure
}   // End of NameSpace
