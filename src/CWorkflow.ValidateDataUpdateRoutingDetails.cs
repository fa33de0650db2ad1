/*
 * Checks a workflow input DataSet before routing details are updated and before a stage is
 * activated or deactivated, returning VALID or INVALID. Both methods first pass each expected
 * table to CTools.ValidateInputDataTable, giving the table name, a column list and a second column
 * list, and combine the boolean results. The routing-details method then inspects
 * COLUMN_NAME/VALUE pairs row by row, while the stage method checks cross-table relations between
 * processes, stages and resources. Validation messages are gathered in a local list and appended
 * to moBaton.Messages in the finally block, so callers read them there after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using PelvaNix;

namespace PelvaNix
{
    /// <summary>
    /// CWorkflow Class contains all process workflow related logic for Wrench Application
    /// </summary>
    public partial class CWorkflow
    {
        #region validations

        /// <summary>
        /// Used For Validating Data for Updating Routing Details
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataUpdateRoutingDetails(DataSet odsInputData)
        {
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            // Starts as INVALID and is set to VALID only once every check has passed, so a null
            // input, a failed table check or an exception all leave INVALID.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.INVALID;
            List<CMessage> oMessages = null;
            List<string> oParams = null;
            string strTablesMapping = string.Empty;
            string strColumnsMapping = string.Empty;
            string strValColumn = string.Empty;
            bool blnIsTablesValid = false;
            bool blnRoutingDetailsValid = false;
            bool blnResourceDetailsValid = false;
            // Cleared by any failed row check in either loop and never set back to true, so one
            // bad row makes the whole call INVALID.
            bool IsValid = true;


            int result = -1;
            int percentComplete = -1;
            int TaskTimeout = -1;
            int ResourceStatus = -1;
            decimal CurrentHours = -1;

            DateTime valPlanDate;
            DateTime stageProcessDate;

            DataRow oDatarow = null;

            try
            {
                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodOrFunctionEntry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();

                    // Fewer than three tables only adds message 18; execution continues, and the
                    // per-table checks below decide the result.
                    if (odsInputData.Tables.Count < 3)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 18));
                    }

                    oTools = new CTools(ref moBaton);

                    strTablesMapping = "INPUT_MAIN";
                    strColumnsMapping = "PROCESS_ID,RUN_ID";
                    strValColumn = "PROCESS_ID,RUN_ID";
                    // Each table check is run even if an earlier one failed, so messages for all
                    // three tables are collected in one pass.
                    blnIsTablesValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);

                    strTablesMapping = "INPUT_ROUTING_DETAILS";
                    strColumnsMapping = "PROCESS_ID,ROUTING_ID,ROUTING_SUB_ID,COLUMN_NAME,VALUE";
                    strValColumn = "";
                    blnRoutingDetailsValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);

                    strTablesMapping = "INPUT_RESOURCE_DETAILS";
                    strColumnsMapping = "PROCESS_ID,STAGE_ID,LOGIN_NAME,COLUMN_NAME,VALUE";
                    strValColumn = "";
                    blnResourceDetailsValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);

                    // Row-level checks run only when all three tables passed, because the loops
                    // index the tables and columns by name.
                    if (blnIsTablesValid && blnRoutingDetailsValid && blnResourceDetailsValid)
                    {
                        // Every routing row is checked and the loop never exits early, so each bad
                        // pair adds its own message.
                        for (int rtCnt = 0; rtCnt < odsInputData.Tables["INPUT_ROUTING_DETAILS"].Rows.Count; rtCnt++)
                        {
                            oDatarow = odsInputData.Tables["INPUT_ROUTING_DETAILS"].Rows[rtCnt];
                            // Only rows with both a non-empty COLUMN_NAME and a non-empty VALUE
                            // reach the switch; rows with an empty name are skipped without any
                            // message.
                            if (oDatarow["COLUMN_NAME"] != DBNull.Value && oDatarow["COLUMN_NAME"].ToString().Length > 0 &&
                                oDatarow["VALUE"] != DBNull.Value && oDatarow["VALUE"].ToString().Length > 0)
                            {
                                switch (oDatarow["COLUMN_NAME"].ToString())
                                {
                                    case "IS_READ":

                                        // The value must parse as an int inside the IsRead enum
                                        // range from IS_NEW_TASK to IS_READ inclusive; non-numeric
                                        // text and out-of-range numbers give the same message 192.
                                        if (int.TryParse(oDatarow["VALUE"].ToString(), out result))
                                        {
                                            if (!(result >= (int)Wrench_Shared.CEnumerator.Workflow.IsRead.IS_NEW_TASK && result <= (int)Wrench_Shared.CEnumerator.Workflow.IsRead.IS_READ))
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 192));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 192));
                                            IsValid = false;
                                        }
                                        break;

                                    case "CHECK_OUT_DURATION":

                                        // Any non-negative decimal is accepted, so "0" and "2.5"
                                        // pass, while "-0.5" and "abc" both add message 193.
                                        if (decimal.TryParse(oDatarow["VALUE"].ToString(), out CurrentHours))
                                        {
                                            if (CurrentHours < 0)
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 193));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 193));
                                            IsValid = false;
                                        }

                                        break;

                                    case "PERCENT_USER_COMPLETED":

                                        // Accepted range is 0 to 100 inclusive, so "100" passes
                                        // and "101" or "50%" add message 194.
                                        if (int.TryParse(oDatarow["VALUE"].ToString(), out percentComplete))
                                        {
                                            if (!(percentComplete >= 0 && percentComplete <= 100))
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 194));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 194));
                                            IsValid = false;
                                        }

                                        break;

                                    case "STATUS":

                                        if (int.TryParse(oDatarow["VALUE"].ToString(), out ResourceStatus))
                                        {
                                            // The upper bound is the number of ResourceStatus
                                            // members minus one; with four members, 0 to 3 pass
                                            // and 4 adds message 195.
                                            if (!(ResourceStatus >= 0 && ResourceStatus <= Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Workflow.ResourceStatus)).Length - 1))
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 195));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 195));
                                            IsValid = false;
                                        }

                                        break;

                                    case "ALERT_STATUS":

                                        if (int.TryParse(oDatarow["VALUE"].ToString(), out result))
                                        {
                                            // The value must lie between ALERTSTATUS_RED and
                                            // ALERTSTATUS_GREEN inclusive, compared as the enum's
                                            // int values.
                                            if (!(result >= (int)Wrench_Shared.CEnumerator.Workflow.AlertStatus.ALERTSTATUS_RED && result <= (int)Wrench_Shared.CEnumerator.Workflow.AlertStatus.ALERTSTATUS_GREEN))
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 196));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 196));
                                            IsValid = false;
                                        }

                                        break;
                                    // Any non-empty value is accepted for this column without
                                    // further checks.
                                    case "USER_PERCENT_DESC":
                                        break;
                                    // A column name outside the handled set adds message 83 with
                                    // the column name as its parameter and marks the input
                                    // invalid.
                                    default:
                                        oParams = new List<String>();
                                        oParams.Add(oDatarow["COLUMN_NAME"].ToString());
                                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 83, oParams));
                                        IsValid = false;

                                        break;
                                }
                            }
                            else if (oDatarow["COLUMN_NAME"] != DBNull.Value && oDatarow["COLUMN_NAME"].ToString().Length > 0)
                            {
                                if (oDatarow["COLUMN_NAME"] == DBNull.Value || oDatarow["VALUE"].ToString().Length == 0)
                                {
                                    // Of the named columns, only STATUS must carry a value; an
                                    // empty STATUS adds message 198, and empty values for other
                                    // columns are accepted without a message.
                                    if (oDatarow["COLUMN_NAME"].ToString() == "STATUS")
                                    {
                                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 198));
                                        IsValid = false;
                                    }
                                }
                            }
                        }

                        // Unlike the routing loop, this loop stops at the first row after which
                        // IsValid is false, so later resource rows may go unchecked.
                        for (int rCnt = 0; rCnt < odsInputData.Tables["INPUT_RESOURCE_DETAILS"].Rows.Count; rCnt++)
                        {
                            oDatarow = odsInputData.Tables["INPUT_RESOURCE_DETAILS"].Rows[rCnt];
                            // DBNull converts to an empty string with ToString, so null names or
                            // values fail this length test and skip the switch.
                            if (oDatarow["COLUMN_NAME"].ToString().Length > 0 &&
                                oDatarow["VALUE"].ToString().Length > 0)
                            {
                                switch (oDatarow["COLUMN_NAME"].ToString())
                                {
                                    case "SEQUENCE":

                                        // SEQUENCE must parse as an int of at least 1; "0", "-3"
                                        // and non-numeric text all add message 197.
                                        if (int.TryParse(oDatarow["VALUE"].ToString(), out TaskTimeout))
                                        {
                                            if (!(TaskTimeout >= 1))
                                            {
                                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 197));
                                                IsValid = false;
                                            }
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 197));
                                            IsValid = false;
                                        }
                                        break;

                                    case "PLAN_DATE":

                                        // Both the value and the date from GetDate must parse, and
                                        // the value must not be earlier than midnight of that
                                        // date; any time on that day passes, while the day before
                                        // fails with message 114.
                                        if (DateTime.TryParse(oDatarow["VALUE"].ToString(), out valPlanDate) &&
                                            DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.DATEONLY), out stageProcessDate) &&
                                            valPlanDate >= Convert.ToDateTime(stageProcessDate.ToString("yyyy/MMM/dd 00:00:00")))
                                        {
                                        }
                                        else
                                        {
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 114));
                                            IsValid = false;
                                        }

                                        break;

                                    // Only SEQUENCE and PLAN_DATE are recognised here; any other
                                    // name adds message 83 carrying that name.
                                    default:
                                        {
                                            oParams = new List<String>();
                                            oParams.Add(oDatarow["COLUMN_NAME"].ToString());
                                            oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 83, oParams));
                                            IsValid = false;
                                            break;
                                        }
                                }
                            }

                            // Because IsValid also carries failures from the routing loop, a
                            // routing failure makes this loop stop after the first resource row.
                            if (!IsValid)
                            {
                                break;
                            }
                        }

                    }

                    // All three table flags are checked again alongside IsValid, since the loops
                    // are skipped when a table check fails and IsValid then stays true.
                    if (blnIsTablesValid && blnRoutingDetailsValid && blnResourceDetailsValid && IsValid)
                    {
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.VALID;
                    }

                }
                else
                {
                    // A null DataSet is reported straight to moBaton as an ERROR message, since
                    // the local message list is never created on this path.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR,
                        null, Wrench_Shared.CEnumerator.ReturnCode.INVALID);
                }
            }
            catch (Exception e1)
            {
                // Only the exception text is recorded; eReturnCode keeps INVALID because VALID is
                // set only as the last step of the try block.
                moBaton.Messages.Add(e1.Message);
            }
            finally
            {
                // Runs on every path, including after an exception, so messages gathered before a
                // failure still reach moBaton together with the exception text.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                // Pairs with the entry diagnosis logged at the start, so entry and exit are both
                // traced whatever the outcome.
                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodOrFunctionExit);

                oMessages = null;
                oParams = null;
                oDiagn = null;
                oTools = null;
                oDatarow = null;
            }

            return eReturnCode;
        }


        /// <summary>
        /// Used For Validating Data for Activating or Deactivating Stage
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataActivateDeActivateStage(DataSet odsInputData, Wrench_Shared.CEnumerator.Workflow.Operations eOperationType)
        {

            // Mirrors the routing validator: the same message gathering, finally-block flush and
            // INVALID default, but with checks chosen by eOperationType.
            CTools oTools = null;
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.INVALID;
            DataRow[] ostage = null;
            List<CMessage> oMessages = null;
            string strTablesMapping = string.Empty;
            string strColumnsMapping = string.Empty;
            string strValColumn = string.Empty;
            bool blnIsTablesValid = false;
            bool blnStageValid = false;
            bool blnResourceValid = false;
            bool blnMailValid = false;
            // Counts processes whose stage has no ASSOCIATEDWITH resource; a single message is
            // added however many are found.
            int errorExist = 0;
            int pid = -1;
            try
            {
                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodOrFunctionEntry);
                if (odsInputData != null)
                {
                    oMessages = new List<CMessage>();

                    // Only an empty table collection adds message 18 here, and execution still
                    // continues to the table checks.
                    if (odsInputData.Tables.Count == 0)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 18));
                    }

                    oTools = new CTools(ref moBaton);

                    strTablesMapping = "INPUT_MAIN";
                    strColumnsMapping = "PROCESS_ID,RUN_ID,STAGE_ID";
                    strValColumn = "PROCESS_ID,RUN_ID,STAGE_ID";
                    // Validating Input Data Tables returns true only if Input table is valid otherwise False.
                    blnIsTablesValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);

                    // Only stage activation checks the stage, resource and mail tables; every
                    // other operation needs only a valid INPUT_MAIN.
                    if (eOperationType == Wrench_Shared.CEnumerator.Workflow.Operations.ACTIVATE_STAGE)
                    {
                        strTablesMapping = "INPUT_STAGES";
                        strColumnsMapping = "PROCESS_ID,STAGE_ID,TASK_FOR_NEXT_STAGE,TASK_FOR_NEXT_STAGE_CC_USER,ROUTING_COMMENTS";
                        strValColumn = "PROCESS_ID,STAGE_ID,ROUTING_COMMENTS";
                        blnStageValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);
                        // Duplicate checks run only when INPUT_STAGES passed its own check, so the
                        // PROCESS_ID column can be filtered.
                        if (blnStageValid)
                        {
                            for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
                            {
                                // The parse result is not checked, so a PROCESS_ID that does not
                                // parse is looked up as 0.
                                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out pid);
                                // Each process may have at most one stage row; two INPUT_STAGES
                                // rows with PROCESS_ID 5 add message 191 and end the scan.
                                if (odsInputData.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + pid.ToString()).Length > 1)
                                {
                                    blnStageValid = false;
                                    oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 191));
                                    break;
                                }
                            }
                        }

                        strTablesMapping = "INPUT_RESOURCES";
                        strColumnsMapping = "PROCESS_ID,STAGE_ID,LOGIN_NAME,RESOURCE_TYPE,SEQUENCE,PLAN_DATE";
                        strValColumn = "PROCESS_ID,STAGE_ID,LOGIN_NAME";
                        // The resource table is checked even when the stage check failed, so its
                        // messages are still reported.
                        blnResourceValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, strValColumn);

                        // The relation check needs all three earlier tables to be valid, because
                        // it reads columns from each of them.
                        if (blnIsTablesValid && blnStageValid && blnResourceValid)
                        {
                            for (int i = 0; i < odsInputData.Tables["INPUT_MAIN"].Rows.Count; i++)
                            {
                                // Processes with no matching stage row are skipped here and cause
                                // no error.
                                ostage = odsInputData.Tables["INPUT_STAGES"].Select("PROCESS_ID=" + odsInputData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString());
                                if (ostage != null && ostage.Length > 0)
                                {
                                    // Uses only the first matching stage, which the duplicate
                                    // check above limits to one, and requires at least one
                                    // resource on that STAGE_ID whose RESOURCE_TYPE equals
                                    // ASSOCIATEDWITH.
                                    if (odsInputData.Tables["INPUT_RESOURCES"].Select("STAGE_ID=" + ostage[0]["STAGE_ID"] + " AND RESOURCE_TYPE=" + (int)Wrench_Shared.CEnumerator.Workflow.StageResourceTypes.ASSOCIATEDWITH).Length <= 0)
                                    {
                                        errorExist = errorExist + 1;
                                        blnResourceValid = false;
                                    }
                                }
                            }
                            // One message 158 is added whether one process or several lack an
                            // associated resource.
                            if (errorExist > 0)
                            {
                                oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 158));
                            }
                        }

                        strTablesMapping = "INPUT_MAIL";
                        strColumnsMapping = "PROCESS_ID,MAIL_SUBJECT,MAIL_CONTENT";
                        // The mail table is passed null for the second column list, unlike the
                        // other tables, and its result must also be true for activation to be
                        // VALID.
                        blnMailValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref odsInputData, strTablesMapping, strColumnsMapping, null);

                        if (blnIsTablesValid && blnStageValid && blnResourceValid && blnMailValid)
                        {
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.VALID;
                        }

                    }
                    else
                    {
                        // For operations other than activation, the result rests only on the
                        // INPUT_MAIN check with PROCESS_ID, RUN_ID and STAGE_ID.
                        if (blnIsTablesValid)
                        {
                            eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.VALID;
                        }
                    }


                }
                else
                {
                    // Same null-input handling as the routing validator: an ERROR message goes
                    // straight to moBaton, and INVALID is returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2),
                        string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERROR,
                        null, Wrench_Shared.CEnumerator.ReturnCode.INVALID);
                }
            }
            catch (Exception e1)
            {
                moBaton.Messages.Add(e1.Message);
            }
            finally
            {
                // Flushes collected messages to moBaton on every path, so callers see table,
                // relation and exception messages together.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodOrFunctionExit);

                // Clears the local references once the messages have been copied to moBaton and
                // the exit diagnosis has been logged.
                oMessages = null;
                ostage = null;
                oDiagn = null;
                oTools = null;
            }

            return eReturnCode;
        }
        #endregion validations
    }
}
