/*
 * Reads a transmittal distribution list for an order and checks the input tables for project
 * creation. Both methods share the instance's moBaton, from which they build CDiagnostics,
 * CDBManager and CTools helpers, and both bracket their work with matching operational start and
 * end diagnosis calls. GetTransDistributionList builds two SQL statements, runs them in one
 * GetData call and returns a DataSet whose first two tables are renamed USERS and GROUPS, throwing
 * NucleusException on bad input or on a short result. ValidateDataCreateProject passes each
 * expected table to CTools.ValidateInputDataTable, gathers that call's messages into one list and
 * copies them to moBaton.Messages at the end. It returns Success only when every table check
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using System.Data;
using Wrench_MessageBank;
using System.Data.SqlTypes;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// This function is used to get TransDistributionList.
        /// </summary>
        /// <param name="iOrderId">Mandatory Int.Order Id</param>
        /// <param name="sTransTypeCode">Mandatory String.Transmittal Type Code</param>
        /// <returns>Dataset : oProjectResultDataSet</returns>
        public DataSet GetTransDistributionList(Int32 iOrderId, String sTransTypeCode)
        {
            // Every helper is built from the shared moBaton, so diagnostics and database calls
            // here are tied to the caller's context.
            CDiagnostics oDiagnostics;
            DataSet oResultDataSet = null;
            CDBManager oDbManager;
            List<string> oParameters = null;
            List<string> sSQLs = new List<string>();
            // Both helpers are created before the try block, so the finally block can always call
            // oDiagnostics and clear them.
            oDiagnostics = new CDiagnostics(ref moBaton);
            oDbManager = new CDBManager(ref moBaton);
            oResultDataSet = null;
            try
            {
                // Note: Required for Stored Procedure Profiler
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ShowOperationalStart);

                // A zero or negative order id, or a code that is empty or only spaces, such as "
                // ", is rejected before any SQL is built. Trim is called directly on
                // sTransTypeCode, so the caller must pass a non-null string.
                if (iOrderId < 1 || sTransTypeCode.Trim().Length == 0)
                {
                    // {0}- Missing Required Input Parameter(s).
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, (Int16)CEnumerator.ProjectMessage_1.BCGEN_INP_001));
                }

                // The first statement gets the order id and the transmittal type code as its two
                // parameters, in that order, and the second statement below gets the same two
                // values.
                oParameters = new List<string>();
                oParameters.Add(iOrderId.ToString());
                oParameters.Add(sTransTypeCode);
                // The statement is added first, so its result is expected as table 0, which is
                // then named USERS.
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (Int16)CEnumerator.ProjectSql.CO_09_010, oParameters));

                // A fresh list is used here instead of the one already added, so the parameters of
                // the first statement are kept as they were.
                oParameters = new List<string>();
                oParameters.Add(iOrderId.ToString());
                oParameters.Add(sTransTypeCode);
                // The second statement is expected to fill table 1, which is named GROUPS.
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (Int16)CEnumerator.ProjectSql.CO_09_011, oParameters));
                
                // Both statements go to GetData in one list, so the caller gets a single DataSet
                // with one table per statement.
                oResultDataSet = oDbManager.GetData(sSQLs);

                // At least two tables are needed before the rename. A null DataSet, or one with a
                // single table, goes to the else branch and throws instead of returning a partial
                // result.
                if (oResultDataSet != null && oResultDataSet.Tables.Count > 1)
                {
                    // The position-based rename lets callers find the tables as USERS and GROUPS
                    // instead of by index.
                    oResultDataSet.Tables[0].TableName = "USERS";
                    oResultDataSet.Tables[1].TableName = "GROUPS";
                }
                else
                {
                    // Failed to retrieve Distribution List.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, (Int16)CEnumerator.ProjectMessage_1.BCGEN_033));
                }
            }
            finally
            {
                // Note: Required for Stored Procedure Profiler
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ShowOperationalEnd);

                // These locals are cleared after the try block has run. oResultDataSet is not
                // cleared, so the return below still sees the filled DataSet.
                oParameters = null;
                oDiagnostics = null;
                oDbManager = null;
                sSQLs = null;
            }
            // The method only gets here without an exception, so the caller gets either a DataSet
            // with USERS and GROUPS tables or a thrown NucleusException.
            return oResultDataSet;
        }

        /// <summary>
        /// Starts from Failure and switches to Success only when all six table checks pass.
        /// Problems are reported through moBaton.Messages, not by throwing. A null oDsInput returns
        /// Failure with no message added.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreateProject(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            String sTableNames = string.Empty;
            String sRequiredFields = string.Empty;
            String sPrimaryKeys = string.Empty;
            StringBuilder oStringBuilder = null;
            // Shared by every ValidateInputDataTable call through ref, so messages from all table
            // checks build up and are appended to moBaton.Messages together in the finally block.
            List<CMessage> oMessageList = null;
            List<String> oParameters = null;
            // One flag for each table check. The two optional status tables set their flags to
            // true when absent, so they never block Success in that case.
            Boolean blnTableValidated = false;
            Boolean blnTableValidatedResource = false;
            Boolean blnTableValidatedType = false;
            Boolean blnTableValidatedExt = false;
            Boolean blnTableValidatedStat = false;
            Boolean blnTableValidatedInt = false;
            int iProj = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ShowOperationalStart);
                if (oDsInput != null)
                {
                    oMessageList = new List<CMessage>();
                    // Only the number of tables is checked here, not their names. A DataSet with
                    // just INPUT_MAIN and ORDER_TYPE, which is 2 tables, fails with a client
                    // message, while three tables with other names pass this test.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UI, (Int16)CEnumerator.UiMessage_1.BCGEN_036), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Client, null);
                        // This early return still runs the finally block, which ends the
                        // diagnosis. The message list is still empty at this point, so nothing
                        // more is added.
                        return oReturnCode;
                    }
                    else
                    {
                        // If INPUT_MAIN is missing or has no rows, this line throws. The catch
                        // block then turns that into a technical-exception message, and the method
                        // returns Failure.
                        oTools = new CTools(ref moBaton);
                        // Project Main table
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProj);
                        StringBuilder oStbCols = new StringBuilder();
                        oStringBuilder = new StringBuilder();
                        // INPUT_MAIN is checked against its long list of required columns. Its key
                        // list of PROCESS_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY and START_DATE
                        // is always passed.
                        sTableNames = "INPUT_MAIN";

                        oStbCols.Append("PROCESS_ID,ORDER_NO,ORDER_DESCRIPTION,ORDER_SHORT_DESCRIPTION,REMARKS,START_DATE,END_DATE,CUSTOMER,PROJECT_MANAGER,");
                        oStbCols.Append("PM_DESIGNATION,MAN_HOUR_RATE,AGING_DAYS,MAIL_ID,MAIL_GENO_KEY,PERCENTAGE_COMPLETED_PROJ,MAIL_PASSWORD,DELETE_MAILS,");
                        oStbCols.Append("AUTO_FETCH_MAILS,ACT_DUR_BASED_ON,PROJECT_ENQUIRY,GENO_KEY,DOC_REV_SERIES_ID,AGEING_DAYS_HIGH,AGEING_DAYS_MEDIUM,");
                        oStbCols.Append("AGEING_DAYS_LOW,CALENDAR_ID,BLOCK_MANUAL_REPLICATION,PROJECT_VIEW_ALL_RESOURCES,CUSTOMER_NAME,IS_PACKAGE_BASED_PROGRESS,");
                        oStbCols.Append("CALC_PROGRESS_BASED_ON,RESTRICT_TIMELOG_FOR_PROJ_RES,ALLOW_MULT_DOC_REV,RETAIN_MANUALLY_ADDED_WF_RES,CURRENCY_SYMBOL,");
                        oStbCols.Append("CAN_EDIT_SCHEDULE_AFTER_APPROVAL,COMPLETE_TASK_ON_PERCENTAGE_COMPLETION,LINK_REPLY,TIME_BOOKING_MODE,ALLOW_TIME_LOG,");
                        oStbCols.Append("APPROVAL_MANDATORY_FOR_MEETING,RESTRICT_EDIT_RECEIVE_BACK_DATE,TIME_BOOKING_LEVEL,DECIMAL_PRECISION,DECIMAL_PRECISION_GENERAL,IS_CONFIDENTIAL,");
                        oStbCols.Append("FETCH_CORRES_AS_DRAFT,BASE_CURRENCY,INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT,SYNCH_INHERITED_CUSTOM_PROPERTY,RISK_ANALYSIS_MODE,MIN_RULE_DATE_AS_SCH_START,PF_FOLDER_ID,ENABLE_PREVIOUS_ACTUAL_VALUE,");
                        oStbCols.Append("ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL,BID_INVITATION_MANDATORY,TENDER_RECOMMENDATION_MANDATORY,");
                        oStbCols.Append("TENDER_REMINDER_MAIL_REQUIRED,TENDER_REMINDER_MAIL_DAYS,PROJECT_INFORMATION,BIDDING_INSTRUCTION,BID_RECEIPT_ACKNOWLEDGEMENT,BID_SUBMISSION_REPLY_TEMPLATE_ID,");
                        oStbCols.Append("TENDER_INVITATION_TEMPLATE_ID,TENDER_PUBLISHING_TEMPLATE_ID,TENDER_REPUBLISHING_TEMPLATE_ID,TENDER_REMINDER_TEMPLATE_ID,TENDER_CLOSURE_TEMPLATE_ID,");
                        oStbCols.Append("TENDER_OBSOLETE_TEMPLATE_ID,TENDER_PO_ISSUED_TEMPLATE_ID,ENABLE_PLANNED_PROGRESS_AS_ON,ROLE_MANDATORY_FOR_TIMESHEET,BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS,");
                        oStbCols.Append("IS_APPROVAL_REQURIED_FOR_OVERTIME,TIME_SHEET_OVER_TIME_APPROVER,AUTO_REFORECAST_RULE_FORECAST_DATE,ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE,BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE, ENABLE_TIMESHEET_LOCKING,LOCKING_INTERVAL_TYPE,LOCKING_INTERVAL_VALUE,");
                        oStbCols.Append("ROLLUP_WBS_WEIGHTAGE,UPDATE_RULE_ACTUAL_DATE_AS_FORECAST,LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE,XCHANGE_INCOMING_TRANS_TYPE_CODE");
                        sRequiredFields = oStbCols.ToString();

                        oStringBuilder.Append("PROCESS_ID,ORDER_NO,ORDER_DESCRIPTION,GENO_KEY,START_DATE");
                        sPrimaryKeys = oStringBuilder.ToString();

                        // Each table check below runs whatever this result is, so one call reports
                        // the problems of every table rather than stopping at the first one.
                        blnTableValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);
                        
                        // Project Resource table
                        StringBuilder oStbColsOp = new StringBuilder();
                        oStringBuilder = new StringBuilder();
                        sTableNames = "PROJECT_VIEW_RESOURCES";
                        oStbColsOp.Append("PROCESS_ID,LOGIN_NAME");
                        sRequiredFields = oStbColsOp.ToString();
                        // For the optional child tables, key columns are passed only when the
                        // table has rows. For example, ORDER_TYPE with 2 rows is checked with
                        // PROCESS_ID and ORDER_TYPE_ID as keys, while an empty ORDER_TYPE is
                        // checked with an empty key list.
                        if (oDsInput.Tables["PROJECT_VIEW_RESOURCES"] != null && oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows.Count > 0)
                        {
                            oStringBuilder.Append("PROCESS_ID,LOGIN_NAME");
                            sPrimaryKeys = oStringBuilder.ToString();
                        }
                        else
                        {
                            sPrimaryKeys = string.Empty;
                        }
                        blnTableValidatedResource = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);

                        // Project Type table
                        StringBuilder oStbColsOpc = new StringBuilder();
                        // The required columns include LINE_ITEM_NAME and SITE_NAME, but the key
                        // is only PROCESS_ID with ORDER_TYPE_ID.
                        oStringBuilder = new StringBuilder();
                        sTableNames = "ORDER_TYPE";
                        oStbColsOpc.Append("PROCESS_ID,ORDER_TYPE_ID,LINE_ITEM_NAME,SITE_NAME");
                        sRequiredFields = oStbColsOpc.ToString();
                        if (oDsInput.Tables["ORDER_TYPE"] != null && oDsInput.Tables["ORDER_TYPE"].Rows.Count > 0)
                        {
                            oStringBuilder.Append("PROCESS_ID,ORDER_TYPE_ID");
                            sPrimaryKeys = oStringBuilder.ToString();
                        }
                        else
                        {
                            sPrimaryKeys = string.Empty;
                        }
                        blnTableValidatedType = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);

                        // Extended custom Properties
                        StringBuilder oStbColsEx = new StringBuilder();
                        oStringBuilder = new StringBuilder();
                        sTableNames = "ORDER_CUSTOM_PROPERTY";
                        oStbColsEx.Append("PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID");
                        sRequiredFields = oStbColsEx.ToString();
                        // Custom properties use a four-part key, PROCESS_ID, OBJECT_ID,
                        // OBJECT_TYPE and CHAR_FIELD. CHAR_VALUE and LOV_ID are required but are
                        // not part of the key.
                        if (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            oStringBuilder.Append("PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD");
                            sPrimaryKeys = oStringBuilder.ToString();
                        }
                        else
                        {
                            sPrimaryKeys = string.Empty;
                        }
                        blnTableValidatedExt = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);

                        // Approval Status Additional Column
                        if(oDsInput.Tables.Contains("ADD_APP_STATUS_CODE"))
						{
                            StringBuilder oStbColsStAdd = new StringBuilder();
                            oStringBuilder = new StringBuilder();
                            sTableNames = "ADD_APP_STATUS_CODE";
                            oStbColsStAdd.Append("PROCESS_ID,APP_STAT_CODE,DESCRIPTION,CLIENT_CODE,PERCENTAGE_APPROVAL,FIRST_ANTICIPATED,REVISION_REQUIRED");
                            sRequiredFields = oStbColsStAdd.ToString();
                            if (oDsInput.Tables["ADD_APP_STATUS_CODE"] != null && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                            {
                                oStringBuilder.Append("PROCESS_ID,APP_STAT_CODE");
                                sPrimaryKeys = oStringBuilder.ToString();
                            }
                            else
                            {
                                sPrimaryKeys = string.Empty;
                            }
                            blnTableValidatedStat = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);
						}
                        else
                        {
                            blnTableValidatedStat = true;
						}

                        // IntStatusCode Additional Column
                        if (oDsInput.Tables.Contains("ADD_INT_STATUS_CODE"))
                        {
                            StringBuilder oStbColsIntAdd = new StringBuilder();
                            oStringBuilder = new StringBuilder();
                            sTableNames = "ADD_INT_STATUS_CODE";
                            oStbColsIntAdd.Append("PROCESS_ID,INT_STATUS_CODE,INT_STATUS_DESC,REVISION_REQUIRED");
                            sRequiredFields = oStbColsIntAdd.ToString();
                            if (oDsInput.Tables["ADD_INT_STATUS_CODE"] != null && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                            {
                                oStringBuilder.Append("PROCESS_ID,INT_STATUS_CODE");
                                sPrimaryKeys = oStringBuilder.ToString();
                            }
                            else
                            {
                                sPrimaryKeys = string.Empty;
                            }
                            blnTableValidatedInt = oTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oMessageList, ref oDsInput, sTableNames, sRequiredFields, sPrimaryKeys, null);
                        }
                        else
                        {
                            blnTableValidatedInt = true;
                        }

                        // All six flags must be true. If any one check fails, oReturnCode stays
                        // Failure, and that check's messages are already in oMessageList.
                        if (blnTableValidated && blnTableValidatedResource && blnTableValidatedType && blnTableValidatedExt && blnTableValidatedStat && blnTableValidatedInt)
                        {
                            oReturnCode = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                // Any exception from table access or validation is caught here and added as a
                // client message with the exception text as its parameter. The method then returns
                // the Failure it started with.
                oParameters = new List<string>();
                oParameters.Add(oException.Message);
                // {0} - Techincal Exception  :{ 1}.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (Int16)CEnumerator.ProjectMessage_1.BCGEN_001, oParameters), "", -1, -1, "", (Int32)CEnumerator.MessageSource.Client, null);
            }
            finally
            {
                // This runs on every path, including after an exception. Messages gathered before
                // the failure therefore still reach moBaton.Messages, next to any
                // technical-exception message.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ShowOperationalEnd);
                oDiagnostics = null;
                oTools = null;
                oMessageList = null;
                sRequiredFields = null;
                oStringBuilder = null;
                oParameters = null;
            }
            // The result is Success only if the final check passed. A null input, a short table
            // count or a caught exception all leave Failure.
            return oReturnCode;
        }
    }
}
