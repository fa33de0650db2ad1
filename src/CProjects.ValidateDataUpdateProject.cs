/*
 * Checks a project-update DataSet before it is used and reports every problem through the shared
 * message collection on moBaton. A null DataSet is rejected with one message. Otherwise the table
 * count is checked, and the INPUT_MAIN table is validated by CTools against a long list of
 * mandatory columns and a key of PROCESS_ID and ORDER_ID. Messages go into a local list, and the
 * finally block copies that list to moBaton. Diagnostics are recorded on entry and on exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using EnumerateBase = Wrench_Shared.CEnumerator;
using EnumerateData = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Summary description for CProjects
    /// </summary>
    public partial class CProjects
    {
        /// <summary>
        /// Returns SUCCESS only when CTools.ValidateInputDataTable accepts the input. Null input,
        /// failed validation and any exception all return FAILURE.
        /// </summary>
        private EnumerateData.ReturnCode ValidateDataUpdateProject(DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            List<string> loParam = null;
            EnumerateData.ReturnCode lnStatusCode;

            List<CMessage> loMessages = null;
            string lsTableNames = string.Empty;
            string lsMandatoryColumns = string.Empty;
            string lsUniqueColumns = string.Empty;

            // FAILURE is the default, so any path that does not reach the SUCCESS assignment
            // inside the try returns failure.
            lnStatusCode = EnumerateData.ReturnCode.FAILURE;

            try
            {
                loDiagnostics.WrenchDiagnosis(EnumerateBase.DiagnosisTrigger.OnEntry);
                if (oDsInput != null)
                {

                    // Messages gathered here are passed to moBaton only in the finally block, so
                    // they are reported even if an exception occurs later.
                    loMessages = new List<CMessage>();

                    // An empty DataSet adds a message here but does not return. Column validation
                    // below still runs and is left to report its own result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        loMessages.Add(CMsgManager.GetMessage(EnumerateBase.Modules.Bizlogic_UserRoleAssignment, 36, null));
                    }

                    CTools loTools = new CTools(ref moBaton);

                    lsTableNames = "INPUT_MAIN";

                    // The list is built from several string pieces. Every piece but the last ends
                    // with a comma, so the joined string is one comma-separated list with no empty
                    // entry between pieces.
                    lsMandatoryColumns = "PROCESS_ID,ORDER_ID,ORDER_NO,ORDER_DESCRIPTION,ORDER_SHORT_DESCRIPTION,REMARKS,START_DATE,END_DATE,CUSTOMER,PROJECT_MANAGER,PM_DESIGNATION,MAN_HOUR_RATE,AGING_DAYS,MAIL_ID,";

                    lsMandatoryColumns += "MAIL_GENO_KEY,PERCENTAGE_COMPLETED_ORDER,MAIL_PASSWORD,DELETE_MAILS,AUTO_FETCH_MAILS,ACT_DUR_BASED_ON,GENO_KEY,DOC_REV_SERIES_ID,";

                    lsMandatoryColumns += "AGEING_DAYS_HIGH,AGEING_DAYS_MEDIUM,AGEING_DAYS_LOW,CALENDAR_ID,BLOCK_MANUAL_REPLICATION,ORDER_VIEW_ALL_RESOURCES,USE_MINOR_TILL_FIRST_APPROVAL,";

                    lsMandatoryColumns += "CUSTOMER_NAME,XREF_ENABLED,IS_PACKAGE_BASED_PROGRESS,CALC_PROGRESS_BASED_ON,ALLOW_DUPLICATE_FILE_NAME,RESTRICT_TIMELOG_FOR_PROJ_RES,ALLOW_MULT_DOC_REV,RETAIN_MANUALLY_ADDED_WF_RES,CURRENCY_SYMBOL,";

                    lsMandatoryColumns += "CAN_EDIT_SCHEDULE_AFTER_APPROVAL,COMPLETE_TASK_ON_PERCENTAGE_COMPLETION,LINK_REPLY,TIME_BOOKING_MODE,ALLOW_TIME_LOG,APPROVAL_MANDATORY_FOR_MEETING,RESTRICT_EDIT_RECEIVE_BACK_DATE,TIME_BOOKING_LEVEL,";

                    lsMandatoryColumns += "DECIMAL_PRECISION,DECIMAL_PRECISION_GENERAL,IS_CONFIDENTIAL,FETCH_CORRES_AS_DRAFT,BASE_CURRENCY,INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT,SYNCH_INHERITED_CUSTOM_PROPERTY,RISK_ANALYSIS_MODE,MIN_RULE_DATE_AS_SCH_START,PF_FOLDER_ID,ENABLE_PREVIOUS_ACTUAL_VALUE,";

                    lsMandatoryColumns += "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL,BID_INVITATION_MANDATORY,TENDER_RECOMMENDATION_MANDATORY,";

                    lsMandatoryColumns += "TENDER_REMINDER_MAIL_REQUIRED,TENDER_REMINDER_MAIL_DAYS,PROJECT_INFORMATION,BIDDING_INSTRUCTION,BID_RECEIPT_ACKNOWLEDGEMENT,BID_SUBMISSION_REPLY_TEMPLATE_ID,";

                    lsMandatoryColumns += "TENDER_INVITATION_TEMPLATE_ID,TENDER_PUBLISHING_TEMPLATE_ID,TENDER_REPUBLISHING_TEMPLATE_ID,TENDER_REMINDER_TEMPLATE_ID,TENDER_CLOSURE_TEMPLATE_ID,TENDER_OBSOLETE_TEMPLATE_ID,TENDER_PO_ISSUED_TEMPLATE_ID,BLOCK_TIMELOG_EXCEED_PLANNED_TIME,ENABLE_PLANNED_PROGRESS_AS_ON,";

                    lsMandatoryColumns += "ROLE_MANDATORY_FOR_TIMESHEET,BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS,TIME_SHEET_OVER_TIME_APPROVER,IS_APPROVAL_REQURIED_FOR_OVERTIME,AUTO_REFORECAST_RULE_FORECAST_DATE,ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE,BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE,";

                    lsMandatoryColumns += "ENABLE_TIMESHEET_LOCKING,LOCKING_INTERVAL_TYPE,LOCKING_INTERVAL_VALUE,ROLLUP_WBS_WEIGHTAGE,UPDATE_RULE_ACTUAL_DATE_AS_FORECAST,XCHANGE_INCOMING_TRANS_TYPE_CODE,LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE,EMAIL_VERIFICATION_CODE,EMAIL_VERIFICATION_TYPE";

                    // These names are passed to the validator as the unique columns for
                    // INPUT_MAIN.
                    lsUniqueColumns = "PROCESS_ID,ORDER_ID";


                    // Both loMessages and oDsInput are passed by ref, so the validator can add
                    // messages to the local list that the finally block later flushes.
                    if (loTools.ValidateInputDataTable(EnumerateBase.Modules.Bizlogic_Orders, ref loMessages, ref oDsInput, lsTableNames, lsMandatoryColumns, lsUniqueColumns))
                    {
                        lnStatusCode = EnumerateData.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // On null input this message goes straight to moBaton. The finally block still
                    // runs, but loMessages is still null, so nothing more is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(EnumerateBase.Modules.Bizlogic_Orders, 2, null), "", -1, -1, "", 1, null, EnumerateBase.MessageType.Information, null, EnumerateData.ReturnCode.FAILURE, null);
                    return lnStatusCode;
                }
            }

            catch (Exception ex)
            {
                // The exception text is the only parameter given to message 1.
                loParam = new List<string>();
                loParam.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(EnumerateBase.Modules.Bizlogic_Orders, 1, loParam), "", -1, -1, "", 1, null, EnumerateBase.MessageType.Information, null, EnumerateData.ReturnCode.FAILURE, null);
                return lnStatusCode;
            }

            finally
            {
                // The finally block runs on every exit, including the early returns, so messages
                // are passed to the baton exactly once, here.
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }
                // The exit diagnosis is paired with the entry call at the top of the try block, so
                // it is recorded whether the method succeeds, fails or throws.
                loDiagnostics.WrenchDiagnosis(EnumerateBase.DiagnosisTrigger.OnExit);
                loDiagnostics = null;
                loMessages = null;
                loParam = null;
            }
            return lnStatusCode;
        }
    }
}
