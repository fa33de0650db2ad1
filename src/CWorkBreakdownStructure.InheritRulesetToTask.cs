/*
 * Checks whether a task's predecessor links are met before it starts or completes, and copies the
 * rules of a rule set onto every task that matches the rule set's link criteria.
 * ValidateTaskLinkingConstraints reads the task's predecessor links and looks up each
 * predecessor's actual start or finish date. It adds one warning row for every predecessor that
 * lacks the date its link type needs. InheritRulesetToTask loads the rule set and its criteria and
 * finds the matching tasks. For each task it fills the INPUT_* tables of one reused update schema
 * and passes them to UpdateTask, recording per-task failures in an error table. Both methods
 * report through the shared moBaton and log module access and return.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_DataContract;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns ParentTaskLinkingValidSuccessfully when no predecessor lacks its required date,
        /// and NoResultReturned when one does or when an exception is caught. roDsConstraintDetails
        /// is rebuilt only when predecessor rows exist, so with no predecessors the caller's
        /// dataset is left as passed and the result is still success; an eStart_Complete that is
        /// neither Start nor Complete gives an empty table and success.
        /// </summary>
        public CEnumerator.ReturnCode ValidateTaskLinkingConstraints(int iTaskId,  CEnumerator.Task.Start_Complete eStart_Complete, ref DataSet roDsConstraintDetails)
        {
            //Variable Declarations
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Stays NoResultReturned unless the check at the end finds bReturnValue still true.
            CEnumerator.ReturnCode eReturnCode = ReturnCode.NoResultReturned;
            List<string> oslMessageToDisplay;
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager oCDBManager;
            List<string> oSQLToExecute;
            List<string> oslParameter;
            DataSet oDsPredecessorConstraints;
            DataRow[] odaRow;
            DataSet oDsFieldCriteria;
            DateTime? dtFieldValue = null;

            // Set false by the first predecessor found without its required date and never set
            // back, so one miss fails the whole call.
            bool bReturnValue = true ; // Status will be set in case of failure conditions.

            try
            {
                //Log that the module has been accessed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleAccess);

                oSQLToExecute = new List<string>();

                // Local Variables.
                oslParameter = new List<string>();

                oslParameter.Add(iTaskId.ToString());
                // The task id is the only SQL parameter; the query is asked for PRE_TASK_ID and
                // TYPE, the two columns the loops below read.
                oSQLToExecute.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, (int)Task.SQLStatements.WBS_TASK_LINK_CONSTRAINTS_SELECT, oslParameter), "PRE_TASK_ID, TYPE"));

                oCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDsPredecessorConstraints = new DataSet();
                // The empty DataSet made on the line above is replaced by whatever GetData
                // returns, which the next check guards against being null or empty.
                oDsPredecessorConstraints = oCDBManager.GetData(oSQLToExecute);

                // Only when the sql execute return back a valid  dataset continue the validations with 
                if (oDsPredecessorConstraints != null && oDsPredecessorConstraints.Tables.Count > 0 && oDsPredecessorConstraints.Tables[0].Rows.Count > 0)
                {
                    // A fresh two-column table (PRE_TASK_ID, WARNING) is built here, one row per
                    // unmet predecessor, replacing anything the caller passed in.
                    roDsConstraintDetails = new DataSet();
                    roDsConstraintDetails.Tables.Add();
                    roDsConstraintDetails.Tables[0].Columns.Add("PRE_TASK_ID", typeof(int));
                    roDsConstraintDetails.Tables[0].Columns.Add("WARNING", typeof(string));


                    //Start Constraints  SS (Start-Start) and FS (Finish-Start) 
                    if (eStart_Complete == CEnumerator.Task.Start_Complete.Start)
                    {
                        //Select the constraints constraints  SS (Start-Start) and FS (Finish-Start) 
                        odaRow = oDsPredecessorConstraints.Tables[0].Select("TYPE = 'SS' OR TYPE = 'FS'");
                        // With only FF or SF links and a Start request, this is empty and the
                        // method reports success.
                        if (odaRow.Length != 0)
                        {
                            // Loop through all the Constraints buid error message and buid the response in DataSet.
                            for (int i = 0; i < odaRow.Length; i++)
                            {
                                oDsFieldCriteria = new DataSet();
                                // A Start-Start link needs the predecessor to have an actual start
                                // date; for example, predecessor 42 with an empty ACT_START_DATE
                                // yields the row (42, warning text).
                                if (odaRow[i]["TYPE"].ToString() == "SS")
                                {
                                    oDsFieldCriteria = new DataSet();
                                    CSQLManager.MakeParm(ref oDsFieldCriteria, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, odaRow[i]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // A result of -1 from the lookup skips the predecessor
                                    // entirely: no warning is added and bReturnValue is not
                                    // changed, so a failed lookup does not fail the check.
                                    if ((int)oCDBManager.GetFieldValue("WBS_DETAILS", "ACT_START_DATE", ref dtFieldValue, oDsFieldCriteria) != -1)
                                    {
                                        if (!dtFieldValue.HasValue)
                                        {
                                            bReturnValue = false;
                                            oslMessageToDisplay = new List<string>();
                                            // The warning text is filled with two parameters, the
                                            // login name and the current time to the second.
                                            oslMessageToDisplay.Add(moBaton.msLoginName);
                                            oslMessageToDisplay.Add(oCTools.GetDate(CEnumerator.TimeAccuracy.Second));
                                            // The warning also goes to the shared message list as
                                            // an Information message.
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                                            DataRow oDrNew = roDsConstraintDetails.Tables[0].NewRow();

                                            oDrNew["PRE_TASK_ID"] = Convert.ToInt32(odaRow[i]["PRE_TASK_ID"].ToString());
                                            // The message is built again from the same parameters,
                                            // so the WARNING column holds the same text as the
                                            // message added above.
                                            oDrNew["WARNING"] = CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay);

                                            roDsConstraintDetails.Tables[0].Rows.Add(oDrNew);
                                        }
                                    }
                                }
                                // A Finish-Start link needs the predecessor to have an actual
                                // finish date before this task can start.
                                if (odaRow[i]["TYPE"].ToString() == "FS")
                                {
                                    oDsFieldCriteria = new DataSet();
                                    CSQLManager.MakeParm(ref oDsFieldCriteria, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, odaRow[i]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if ((int)oCDBManager.GetFieldValue("WBS_DETAILS", "ACT_FINISH_DATE", ref dtFieldValue, oDsFieldCriteria) != -1)
                                    {
                                        if (!dtFieldValue.HasValue)
                                        {
                                            bReturnValue = false;
                                            oslMessageToDisplay = new List<string>();
                                            oslMessageToDisplay.Add(moBaton.msLoginName);
                                            oslMessageToDisplay.Add(oCTools.GetDate(CEnumerator.TimeAccuracy.Second));
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                                            DataRow oDrNew = roDsConstraintDetails.Tables[0].NewRow();
                                            oDrNew["PRE_TASK_ID"] = Convert.ToInt32(odaRow[i]["PRE_TASK_ID"].ToString());
                                            oDrNew["WARNING"] = CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay); ;

                                            roDsConstraintDetails.Tables[0].Rows.Add(oDrNew);
                                        }
                                    }
                                }

                            }
                        }
                    }
                    //Complete Constraints  FF (Finish-Finish) and SF (Start-Finish)
                    else if (eStart_Complete == CEnumerator.Task.Start_Complete.Complete)
                    {
                        //Select the constraints constraints  FF (Finish-Finish) and SF (Start-Finish)
                        odaRow = oDsPredecessorConstraints.Tables[0].Select("TYPE = 'FF' OR TYPE = 'SF'");
                        // With only SS or FS links and a Complete request, this is empty and the
                        // method reports success.
                        if (odaRow.Length != 0)
                        {
                            // Loop through all the Constraints buid error message and buid the response in DataSet.
                            for (int i = 0; i < odaRow.Length; i++)
                            {

                                // A Finish-Finish link needs the predecessor's actual finish date
                                // before this task can complete.
                                if (odaRow[i]["TYPE"].ToString() == "FF")
                                {
                                    oDsFieldCriteria = new DataSet();
                                    CSQLManager.MakeParm(ref oDsFieldCriteria, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, odaRow[i]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if ((int)oCDBManager.GetFieldValue("WBS_DETAILS", "ACT_FINISH_DATE", ref dtFieldValue, oDsFieldCriteria) != -1)
                                    {
                                        if (!dtFieldValue.HasValue)
                                        {
                                            bReturnValue = false;
                                            oslMessageToDisplay = new List<string>();
                                            oslMessageToDisplay.Add(moBaton.msLoginName);
                                            oslMessageToDisplay.Add(oCTools.GetDate(CEnumerator.TimeAccuracy.Second));
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                                            DataRow oDrNew = roDsConstraintDetails.Tables[0].NewRow();
                                            oDrNew["PRE_TASK_ID"] = Convert.ToInt32(odaRow[i]["PRE_TASK_ID"].ToString());
                                            oDrNew["WARNING"] = CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay); ;

                                            roDsConstraintDetails.Tables[0].Rows.Add(oDrNew);
                                        }
                                    }
                                }
                                // A Start-Finish link needs only the predecessor's actual start
                                // date before this task can complete.
                                if (odaRow[i]["TYPE"].ToString() == "SF")
                                {
                                    oDsFieldCriteria = new DataSet();
                                    CSQLManager.MakeParm(ref oDsFieldCriteria, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, odaRow[i]["PRE_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if ((int)oCDBManager.GetFieldValue("WBS_DETAILS","ACT_START_DATE", ref dtFieldValue, oDsFieldCriteria) != -1)
                                    {
                                        if (!dtFieldValue.HasValue)
                                        {
                                            bReturnValue = false;
                                            oslMessageToDisplay = new List<string>();
                                            oslMessageToDisplay.Add(moBaton.msLoginName);
                                            oslMessageToDisplay.Add(oCTools.GetDate(CEnumerator.TimeAccuracy.Second));
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                                            DataRow oDrNew = roDsConstraintDetails.Tables[0].NewRow();
                                            oDrNew["PRE_TASK_ID"] = Convert.ToInt32(odaRow[i]["PRE_TASK_ID"].ToString());
                                            oDrNew["WARNING"] = CMsgManager.GetMessage(Modules.Task, (int)Task.Messages.TASK_CONSTRAINTS_WARNING_DESC, oslMessageToDisplay); 

                                            roDsConstraintDetails.Tables[0].Rows.Add(oDrNew);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                
                // Reached only when no exception was thrown; a missing date leaves eReturnCode at
                // NoResultReturned.
                if (bReturnValue)
                {
                    eReturnCode = ReturnCode.ParentTaskLinkingValidSuccessfully;
                }

            }
            catch (Exception oException)
            {
                // The exception text is the only message parameter, and the return code stays
                // NoResultReturned.
                oslMessageToDisplay = new List<string>();
                oslMessageToDisplay.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Task.Messages.RESULT_FOUND_UNKNOWN, oslMessageToDisplay), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
            }
            finally
            {
                //Log the module completion.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleReturn);
                // Runs after either path, so the module-return log entry is written even when an
                // exception was caught.
                oDiagnostics = null;
                oslMessageToDisplay = null;
                oCTools = null;
                oSQLToExecute = null;
                oslParameter = null;
                oCDBManager = null;
                oDsPredecessorConstraints = null;
                oDsFieldCriteria = null;
            }
            return eReturnCode;
        }

        
        // As per the currently supported scenario it is only Inheritance of details from the pre-defined Rule Set attached with the Task to user Selected Task.
        public CEnumerator.ReturnCode InheritRulesetToTask(int iRuleSetId, ref DataTable oDtErrors)
        {
            //Variable Declarations
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // InheritRulesetToTask returns SuccessCountOne when every matched task was updated,
            // SomeRecordsSuccessfullyProcessedOthersFailed when any task produced an error row,
            // and a specific code for the early exits: no rules, no link criteria, or no matching
            // tasks. Failures on one task are recorded in oDtErrors and the loop moves on to the
            // next task.
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);
            Wrench_Utilities.CDBManager oCDBManager;
            CEnumerator.ReturnCode eReturnCode = ReturnCode.NoResultReturned;

            DataSet oDsValuesInserted;
            DataSet oDsRuleSet = null;
            DataSet oDsInput = null;
            DataSet oDsIndividualTaskDetail = null;
            DataRow oDrNew = null;
            DataSet oDsExistingRules = null;

            // Set before the try so the caller always receives a table, even when validation fails
            // and the method returns early.
            oDtErrors = new DataTable();

            List<string> oSQLs;
            List<string> oSearch = null;
            int iRuleSetIdExisting = -1;
            int iTaskIdToBeUpdated = -1;
            int iTaskRevNoToBeUpdated = -1;
            int iSuccessCount = 0;
            // Never changes, so every error row written to oDtErrors carries process id 1 and is
            // told apart by task id.
            int iProcessId = 1;
            int iRuleId = 0;

            string sRuleCriteria = string.Empty;
            bool bFoundErrors = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleAccess);

                //Custom Validations can be moved here .
                if (ValidateInheritRulesetToTask(iRuleSetId) != CEnumerator.ReturnCode.ValidationSucessfull)
                {
                    // A failed validation returns NoResultReturned with oDtErrors still the empty
                    // table made above.
                    return eReturnCode;
                }


                // From here on, oDtErrors has the layout that FillProcessDetails writes into.
                oDtErrors = oCTools.CreateTableProcessDetails();
                oSQLs = new List<string>();

                //Fetch the Existing Rules.
                oSearch = new List<string>();
                oCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oSearch.Add(iRuleSetId.ToString());



                // Both queries take the rule set id. Result table 0 holds ORDER_ID and
                // TASK_LINK_CRITERIA, and result table 1 holds the rules that are copied to each
                // task.
                oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.RuleSet, (int)RuleSet.SQLStatements.WBS_TASK_RULE_SET_SELECT_CONDITIONAL, oSearch), "ORDER_ID,TASK_LINK_CRITERIA"));
                oSQLs.Add(CSQLManager.GetSQL(Modules.RuleSet, (int)RuleSet.SQLStatements.GET_RULESET, oSearch));

                oDsRuleSet = new DataSet();
                oDsRuleSet = oCDBManager.GetData(oSQLs);

                // Both result tables are needed; fewer than two gives an information message and
                // NoResultReturned.
                if (oDsRuleSet == null || oDsRuleSet.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskRule, (int)CEnumerator.TaskRule.SQLStatements.WBS_INF, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                    return eReturnCode;
                }


                // A rule set with no rule rows returns ruleSetHasNoRules before any task is
                // touched.
                if (oDsRuleSet.Tables[1].Rows.Count == 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.ruleSetHasNoRules;
                    return eReturnCode;
                }

                // This Rule Set is Attached with the Task.
                int.TryParse(oDsRuleSet.Tables[0].Rows[0]["ORDER_ID"].ToString(),out iRuleSetIdExisting);



                // The link criteria text decides which tasks receive the rules; an empty value
                // returns RuleSetHasNoRuleLinkCriteria.
                sRuleCriteria =  oDsRuleSet.Tables[0].Rows[0]["TASK_LINK_CRITERIA"].ToString() ;

                if (sRuleCriteria.Length == 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.RuleSetHasNoRuleLinkCriteria;
                    return eReturnCode;
                }

                // Each single quote in the criteria is replaced by a marker before the text is
                // passed as a SQL parameter; for example STATUS = 'OPEN' travels as STATUS =
                // *_NCS_SINGLE_QUOTES_*OPEN*_NCS_SINGLE_QUOTES_*.
                sRuleCriteria = sRuleCriteria.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                oSQLs = new List<string>();
                oSearch = new List<string>();
                oSearch.Add( sRuleCriteria);
                oSearch.Add(iRuleSetIdExisting.ToString());


                // The parameter order matters for GET_TASK_ON_RULECRITERIA: the criteria text
                // comes first, then the ORDER_ID value.
                oSQLs.Add(CSQLManager.GetSQL(Modules.Task, (int)Task.SQLStatements.GET_TASK_ON_RULECRITERIA, oSearch));

                oDsIndividualTaskDetail = new DataSet();

                oDsIndividualTaskDetail = oCDBManager.GetData(oSQLs);



                // A missing result gives an information message and NoResultReturned; an empty
                // result gives NoMatchingTasksFound.
                if (oDsIndividualTaskDetail == null || oDsIndividualTaskDetail.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskRule, (int)CEnumerator.TaskRule.SQLStatements.WBS_INF, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                    return eReturnCode;
                }

                if (oDsIndividualTaskDetail.Tables[0].Rows.Count == 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.NoMatchingTasksFound;
                    return eReturnCode;
                }


                // One schema dataset is reused for every task, so the SKIP column is added once
                // here, and only when the schema does not already have it.
                oDsInput = GetSchemaUpdateTask();

                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY")){
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                }

                for (int iRow = 0; iRow < oDsIndividualTaskDetail.Tables[0].Rows.Count; iRow++)
                {

                    // Every input table is emptied at the start of each task so rows built for the
                    // previous task are not sent with this one.
                    oDsInput.Tables["INPUT_MAIN"].Rows.Clear();
                    oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Clear();
                    oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Clear();
                    oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Clear();
                    oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Clear();

                    // Reset for each task so the match check in the rule loop sees existing rules
                    // only if they were fetched for this task.
                    oDsExistingRules = new DataSet();

                    //Task on which the Rules to be updated.
                    int.TryParse(oDsIndividualTaskDetail.Tables[0].Rows[iRow]["TASK_ID"].ToString(), out iTaskIdToBeUpdated);
                    // Each matched row gives a task id and revision number; a value that does not
                    // parse becomes 0.
                    int.TryParse(oDsIndividualTaskDetail.Tables[0].Rows[iRow]["TASK_REVNO"].ToString(), out iTaskRevNoToBeUpdated);


                    // iSuccessCount is reused here to hold the RULE_SET_ID already attached to the
                    // task; it is reset so the previous task's value is not reused.
                    iSuccessCount = 0;

                    // Now verify if the Existing Rule Set is already attached to the Individual Task
                        oDsValuesInserted = new DataSet();
                        // The attached rule set is looked up by both TASK_ID and TASK_REV_NO, both
                        // matched with equals.
                        CSQLManager.MakeParm(ref oDsValuesInserted, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, iTaskIdToBeUpdated.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsValuesInserted, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iTaskRevNoToBeUpdated.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // A -1 lookup result records an error row for the task and skips
                        // everything in the else branch, so the task gets no update.
                        if ((int)oCDBManager.GetFieldValue("WBS_TASK_RULE_SET", "RULE_SET_ID", ref iSuccessCount, oDsValuesInserted) == -1)
                        {
                            // The error text is taken from the last message on moBaton.
                            oCTools.FillProcessDetails(oDtErrors, iProcessId, string.Empty, CEnumerator.Objects.Task, iTaskIdToBeUpdated, string.Empty, CEnumerator.ReturnCode.SystemErrorDetected, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ErrProcessingFurther);
                            bFoundErrors = true;
                        }
                        else
                        {
                            // The INPUT_MAIN row uses the task id as PROCESS_ID, which ties the
                            // rule rows below to this task. SKIP_TASK_RULE_CUSTOM_PROPERTY is set
                            // to 1 on every row.
                            oDrNew = oDsInput.Tables["INPUT_MAIN"].NewRow();
                            oDrNew["PROCESS_ID"] = iTaskIdToBeUpdated;
                            oDrNew["TASK_ID"] = iTaskIdToBeUpdated;
                            oDrNew["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
                            oDsInput.Tables["INPUT_MAIN"].Rows.Add(oDrNew);
                            // AcceptChanges marks the rows added so far as unchanged.
                            oDsInput.AcceptChanges();



                            // We Need to remove the Existing attached Rule Set with the Task.
                            if (iSuccessCount > 0 && iRuleSetId != iSuccessCount)
                            {
                                // The task carries a different rule set, for example 7 while
                                // inheriting 12, so rule set 7 is queued for removal. Existing
                                // rules are not fetched in this case, so every rule of the new set
                                // goes to INPUT_RULE_CREATE.
                                oDrNew = oDsInput.Tables["INPUT_RULE_SET_REMOVE"].NewRow();
                                oDrNew["PROCESS_ID"] = iTaskIdToBeUpdated;
                                oDrNew["RULE_SET_ID"] = iSuccessCount;
                                oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Add(oDrNew);
                                oDsInput.AcceptChanges();
                            }


                            // As we needs to compare the  Existing Rules  amd the List of Rules  => if  existing rule found ( the SL No can be updated ) else (if is new add ) .
                            else if (iSuccessCount > 0)
                            {
                                // The same rule set is already attached, so the task's current
                                // rules are fetched to split the set's rules into updates and
                                // creates. When nothing is attached (0), neither branch runs and
                                // every rule is created.
                                oSQLs = new List<string>();
                                oSearch = new List<string>();
                                oSearch.Add(iTaskIdToBeUpdated.ToString());
                                oSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Task, (int)Task.SQLStatements.WBS_TASK_RULE_SELECT, oSearch), "RULE_ID"));

                                oDsExistingRules = new DataSet();
                                oDsExistingRules = oCDBManager.GetData(oSQLs);
                                
                                // If the same rule set is attached but the task has no rule rows,
                                // an error row is written and continue skips the task. Its
                                // INPUT_MAIN row is cleared at the start of the next pass.
                                if (oDsExistingRules == null || oDsExistingRules.Tables.Count == 0 || oDsExistingRules.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskRule, (int)CEnumerator.TaskRule.SQLStatements.WBS_INF, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.NoResultReturned, null);
                                    oCTools.FillProcessDetails(oDtErrors, iProcessId, string.Empty, CEnumerator.Objects.Task, iTaskIdToBeUpdated, string.Empty, CEnumerator.ReturnCode.SystemErrorDetected, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ErrProcessingFurther);
                                    bFoundErrors = true;
                                    continue;
                                }
                            }
    
                            //Fill the Edit Rules.
                            for (int iCnt = 0; iCnt < oDsRuleSet.Tables[1].Rows.Count; iCnt++)
                            {
                                // A RULE_ID that does not parse becomes 0 and is matched as 0.
                                int.TryParse(oDsRuleSet.Tables[1].Rows[iCnt]["RULE_ID"].ToString(), out iRuleId);

                                // Task Rule Alredy Exist.
                                if(oDsExistingRules != null && oDsExistingRules.Tables.Count >0 && oDsExistingRules.Tables[0].Rows.Count > 0 && oDsExistingRules.Tables[0].Select("RULE_ID = " + iRuleId).Length != 0)
                                {
                                    // Update rows set only the columns whose source value is not
                                    // empty, so an update never blanks a field the task already
                                    // has.
                                    oDrNew = oDsInput.Tables["INPUT_RULE_UPDATE"].NewRow();
                                    oDrNew["PROCESS_ID"] = iTaskIdToBeUpdated;
                                    oDrNew["RULE_ID"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_ID"];



                                if (oDsRuleSet.Tables[1].Rows[iCnt]["SL_NO"].ToString().Length > 0)
                                    {
                                        oDrNew["SL_NO"] = oDsRuleSet.Tables[1].Rows[iCnt]["SL_NO"];
                                    }

                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["RULE_DESCRIPTION"].ToString().Length > 0)
                                    {
                                        oDrNew["RULE_DESCRIPTION"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_DESCRIPTION"];
                                    }
                                    // A percentage is copied only when it is greater than zero;
                                    // for example "0" leaves the column unset while "25.5" is
                                    // copied. Text that is not numeric makes Convert.ToDecimal
                                    // throw into the catch.
                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_PERCENTAGE_RULE"].ToString().Length > 0 && Convert.ToDecimal(oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_PERCENTAGE_RULE"].ToString()) > 0)
                                    {
                                        oDrNew["COMPLETION_PERCENTAGE"] = oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_PERCENTAGE_RULE"];
                                    }
                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oDrNew["FORECAST_FINISH_DATE"] = oDsRuleSet.Tables[1].Rows[iCnt]["FORECAST_FINISH_DATE"];
                                    }
                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["PLAN_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oDrNew["PLAN_FINISH_DATE"] = oDsRuleSet.Tables[1].Rows[iCnt]["PLAN_FINISH_DATE"];
                                    }
                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["RULE_TEXT"].ToString().Length > 0)
                                    {
                                        oDrNew["RULE_TEXT"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_TEXT"];
                                    }
                                    // RULE_TEXT_INTERNAL is optional in the rule set result, so
                                    // its column is checked before it is read.
                                    if (oDsRuleSet.Tables[1].Columns.Contains("RULE_TEXT_INTERNAL") && oDsRuleSet.Tables[1].Rows[iCnt]["RULE_TEXT_INTERNAL"].ToString().Length > 0)
                                    {
                                        oDrNew["RULE_TEXT_INTERNAL"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_TEXT_INTERNAL"];
                                    }
                                    if (oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString().Length > 0 && Convert.ToDecimal(oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString()) > 0)
                                    {
                                        oDrNew["CUST_PLANNED_VALUE"] = oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_CUST_PERCENTAGE_RULE"];
                                    }
                                   

                                    // Both update and create rows get RULE_TYPE 0.
                                    oDrNew["RULE_TYPE"] = 0;

                                     oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDrNew);
                                }
                                else // New Rule , onto be inserted, irrespective of SL Number.
                                {
                                    // Create rows copy every field as it is, including empty
                                    // values, unlike the update branch.
                                    oDrNew = oDsInput.Tables["INPUT_RULE_CREATE"].NewRow();
                                    oDrNew["PROCESS_ID"] = iTaskIdToBeUpdated;
                                    oDrNew["RULE_ID"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_ID"];
                                    oDrNew["SL_NO"] = oDsRuleSet.Tables[1].Rows[iCnt]["SL_NO"];
                                    oDrNew["RULE_TYPE"] = 0;
                                    // Converted to a string, so a database null here becomes an
                                    // empty description.
                                    oDrNew["RULE_DESCRIPTION"] = oDsRuleSet.Tables[1].Rows[iCnt]["RULE_DESCRIPTION"].ToString();
                                    oDrNew["COMPLETION_PERCENTAGE"] = oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_PERCENTAGE_RULE"];
                                    oDrNew["FORECAST_FINISH_DATE"] = oDsRuleSet.Tables[1].Rows[iCnt]["FORECAST_FINISH_DATE"];
                                    oDrNew["PLAN_FINISH_DATE"] = oDsRuleSet.Tables[1].Rows[iCnt]["PLAN_FINISH_DATE"];
                                    oDrNew["CUST_PLANNED_VALUE"] = oDsRuleSet.Tables[1].Rows[iCnt]["COMPLETION_CUST_PERCENTAGE_RULE"];
                                    oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Add(oDrNew);
                                }

                            }


                            // The rule loop adds exactly one create or update row per rule, and
                            // the rule set has at least one rule. So this holds whenever the loop
                            // has finished.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0 || oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                            {
                                // The whole input dataset goes to UpdateTask in one call per task:
                                // INPUT_MAIN, any rule set removal, and the rule rows.
                                eReturnCode = UpdateTask(ref oDsInput);

                                // Any result other than SuccessCountOne counts as a failure for
                                // this task and is recorded with the last moBaton message.
                                if (eReturnCode != CEnumerator.ReturnCode.SuccessCountOne)
                                {
                                    oCTools.FillProcessDetails(oDtErrors, iProcessId, string.Empty, CEnumerator.Objects.Task, iTaskIdToBeUpdated, string.Empty, CEnumerator.ReturnCode.SystemErrorDetected, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ErrProcessingFurther);
                                    bFoundErrors = true;
                                }
                            }
                        }
                    
                }

                // Any error row, even when every task failed, gives
                // SomeRecordsSuccessfullyProcessedOthersFailed. Otherwise the result is
                // SuccessCountOne whatever the number of tasks updated.
                if (bFoundErrors)
                {
                    eReturnCode = CEnumerator.ReturnCode.SomeRecordsSuccessfullyProcessedOthersFailed;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessCountOne;
                }

            }
            catch (Exception oException)
            {
                // A caught exception sets eReturnCode to NoResultReturned, whatever the last
                // UpdateTask call returned.
                eReturnCode = ReturnCode.NoResultReturned;
                // Only the raw exception text is added here, not a formatted module message.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                //Log the module completion.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleReturn);
                // Runs on every path, including the early returns, so the module-return diagnosis
                // is always logged.
                oDiagnostics = null;
                oCDBManager = null;
                oDsValuesInserted = null;
                oDsInput = null;
                oDsIndividualTaskDetail = null;
                oDrNew = null;
                oDsExistingRules = null;
                oCTools = null;
                oDsRuleSet = null;
                oSQLs = null;
                oSearch = null;
            }
            // Each early return inside the try exits with the code set just before it, after the
            // finally block has run.
            return eReturnCode;
        }
    }
}
