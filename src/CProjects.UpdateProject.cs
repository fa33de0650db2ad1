/*
 * Applies one edit request to an existing project. The request is a DataSet whose INPUT_MAIN row
 * carries the order fields and whose optional named tables carry adds, updates and removals for
 * related settings. The method validates, reads the stored order row, snapshots the old data and
 * opens a transaction. Each present change table then goes to its Manage helper: a failure clears
 * bSuccess and a success records an action code for ManageLog. Order master and ORDER_SETTINGS
 * changes are batched and run together, follow-up steps run, and the finally block commits only on
 * Success, then sends queued mail; any other result rolls back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Utilities.CMeter;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using Task = System.Threading.Tasks.Task;

namespace PelvaNix
{
    /// <summary>
    /// This class contain all properties and methods which handle Project Module
    /// </summary>
    public partial class CProjects
    {
        /// <summary>
        /// This method is used to update the project and its related settings
        /// </summary>
        /// <param name="oDsInput">oDsInput Contains the Schema of tables Defined in GetSchemaUpdateProject</param>
        /// <returns><c>ReturnCode</c> Returns the status as Success,Failed,Warning</returns>
        public ReturnCode UpdateProject(DataSet oDsInput)
        {
            #region Local Declaration

            // The diagnosis starts at the top of the try and ends in the finally block, so every
            // exit closes it, including the early returns for validation, unknown order or failed
            // handlers.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools OTools = null;
            // OMail only frames the mail details. The actual send uses a second CMail built on the
            // baton returned by CopyBaton, kept in oMailSender until the finally block has
            // committed.
            CMail OMail = new CMail(ref moBaton);
            // Stays GeneralError through every early return; only the assignment just before the
            // catch sets Success. The finally block commits on Success alone, so any other value
            // left here at exit means rollback of an open transaction.
            ReturnCode functionReturn = ReturnCode.GeneralError;
            // Remains GeneralError until the transaction is opened. The finally block tests it
            // before committing or rolling back, so exits that happen before the transaction
            // starts, such as a failed validation or an unknown order, make no transaction call at
            // all.
            ReturnCode DBTransCode = ReturnCode.GeneralError;
            DataSet DsData = null;
            DataSet DsCNumbers = null;
            DataSet DsMailDetails = null;
            DataSet DsSql = null;
            // Filled by GetProjectOldData before any write and handed to ManageLog at the end, so
            // the log can compare pre-edit and post-edit values.
            DataSet oDsProjectOldData = null;
            DataSet DsCustomProperty = null;
            DataRow[] arrDrTemp = null;
            // Argument list reused for every templated SQL call. A new list is created before each
            // use, so arguments from one statement never carry into the next.
            List<string> SQL = null;
            // Collects every statement of the main update. Nothing in it runs until all handlers
            // have reported success; then the whole list is executed in one ExecuteSQL call.
            List<string> objDPR = null;
            // Holds the order id for the initial order lookup and is later reused for the
            // property-reference source and the exception message.
            List<string> sArguments = null;
            string sDTime = string.Empty;
            string sOrderNo = string.Empty;
            string sCustomer = string.Empty;
            // Stored PROJECT_ENQUIRY of the order, not the incoming value. It chooses how customer
            // fields are written for types 0 and 1, and every type other than 1 also gets the
            // planned-progress and project-manager resource steps.
            int iOrderType = -1;
            int iOrderId = -1;
            int iGenoKey = -1;
            int iIntRevNo = -1;
            // Cleared by any change handler that reports failure. Later handlers still run after a
            // failure, but once this is false the batch is never executed and the method returns
            // GeneralError.
            bool bSuccess = true;
            int iPropertyId = 0;
            CUtility moUtility = null;
            // Action codes handed to ManageLog at the end. It always starts with
            // PROJECT_INFO_SUCCESS; several handlers share one code, which is why some of them
            // check Contains before adding.
            List<string> sStatusCode = null;
            DataSet DsData1 = null;
            DataRow drData = null;
            // Decides whether custom properties from the input are saved; set from the optional
            // SKIP_CUSTOM_PROPERTY column.
            bool bSkipCP = false;
            // -1 stands for no value in the input. Only values of 0 or more are written to the
            // order, as traced where the column is parsed.
            int iRestrictTimelogProjRes = -1;
            // Schema used to push the new order id into each property that references project
            // explorer values, when the order number changes.
            DataSet oDsManagePropertyValChanges = null;
            DataRow oDrManagePropertyValChanges;
            // Set when any property-reference update fails, and then makes the method return early
            // with SuccessWithNotification.
            bool isEmailEnable = false;
            int iEPSId = -1;
            // Stored ENABLE_PLANNED_PROGRESS_AS_ON value read before the update. It is compared
            // with the incoming value in iIsEnableProgAsOnFlagSet to detect the flag moving from 1
            // to 0.
            int iEnablePlannedProgAsOn = -1;
            int iIsEnableProgAsOnFlagSet = -1;
            DataSet DsResult = null;
            // Root WBS id found when planned progress is switched off. A value above 0 is what
            // allows the background weightage recalculation to start after the batch has run.
            int iWBSId = -1;
            string sProgAsOnDate = string.Empty;
            CWorkBreakdownStructure OWorkBreakdownStructure = null;
            // Reassigned for each background worker, the WBS recalculation and the mail sender, so
            // neither of them is built on moBaton itself.
            CBaton CopyBaton = null;
            // Stays null unless mail details were framed with at least one row. The finally block
            // sends through it only after a successful commit, never after a rollback.
            CMail oMailSender = null;
            #endregion

            // Any exception thrown below lands in the catch, which leaves functionReturn
            // unchanged, so the finally block rolls back an open transaction.
            try
            {
                // Opens the diagnosis; the matching End call sits in the finally block.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);
                // A failed validation returns GeneralError before any database object exists. The
                // finally block then skips both commit and rollback because DBTransCode was never
                // set to Success.
                if (ValidateUpdateProject(oDsInput) != ReturnCode.Success) return functionReturn;

                #region  Initialization
                // The database manager, tools and utility helpers all receive moBaton by
                // reference; the transaction opened below belongs to this oDBManager.
                oDBManager = new CDBManager(ref moBaton);
                OTools = new CTools(ref moBaton);
                moUtility = new CUtility(ref moBaton);
                // Collects mails to send. The only entry this method adds is the project-manager
                // change notice, so when the manager is unchanged the list stays empty and no mail
                // is framed.
                Wrench_DataContract.Mail.MailRequest mailRequest = new Wrench_DataContract.Mail.MailRequest();
                mailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();
                // int.TryParse writes 0 when the text is not a number, so the -1 set in the
                // declarations is always overwritten; a blank ORDER_ID gives order 0 for the
                // lookup that follows.
                int.TryParse(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_ID.ToString()].ToString(), out iOrderId);
                DsData = new DataSet();
                arrDrTemp = null;
                SQL = new List<string>();
                sArguments = new List<string>() { iOrderId.ToString() };
                // Reads the stored order row before anything changes, limited by FilterFields to
                // six columns. These pre-edit values are compared with the input later: CUSTOMER
                // for the approval-code trigger, ORDER_NO for property references,
                // ENABLE_PLANNED_PROGRESS_AS_ON for the progress reset.
                DsData = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.GET_ORDER_MASTER, sArguments), "ORDER_NO,PROJECT_ENQUIRY,CUSTOMER,GENO_KEY,INT_REV_NO,ENABLE_PLANNED_PROGRESS_AS_ON"), false);

                // No stored row means the id does not match a project. The method reports
                // INVALID_PROJECT as an internal message and returns GeneralError before the
                // transaction is opened.
                if (DsData == null || DsData.Tables.Count < 1 || DsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, EnumerationValue.ProjectMessageID.INVALID_PROJECT), MessageType.Internal);
                    return functionReturn;
                }
                // Failed parses yield 0, so a NULL PROJECT_ENQUIRY becomes order type 0. Such an
                // order then follows the type-0 customer branch and the steps reserved for types
                // other than 1.
                int.TryParse((DsData.Tables[0].Rows[0][ORDER_MASTER.PROJECT_ENQUIRY.ToString()]).ToString(), out iOrderType);
                // GENO_KEY and INT_REV_NO are read from the stored row; a NULL in either parses to
                // 0.
                int.TryParse((DsData.Tables[0].Rows[0][ORDER_MASTER.GENO_KEY.ToString()]).ToString(), out iGenoKey);
                int.TryParse((DsData.Tables[0].Rows[0][ORDER_MASTER.INT_REV_NO.ToString()]).ToString(), out iIntRevNo);
                // Stored customer and order number are kept as text for the ordinal equality
                // checks that decide whether the approval status handler and the property
                // reference update run.
                sCustomer = DsData.Tables[0].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString();
                sOrderNo = DsData.Tables[0].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString();
                int.TryParse((DsData.Tables[0].Rows[0][ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString()]).ToString(), out iEnablePlannedProgAsOn);
                // Incoming flag value. A DBNull or empty cell gives "" and TryParse gives 0, so
                // with a stored value of 1 a missing input reads as switching the flag off.
                int.TryParse((oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString()]).ToString(), out iIsEnableProgAsOnFlagSet);
                sStatusCode = new List<string>();
                // The general info code goes in first because the order master row is always
                // updated with at least the last-edited date and user.
                sStatusCode.Add(ACTION_PERFORMED.PROJECT_INFO_SUCCESS.ToString());

                // Taken before the transaction and before any handler runs, so the snapshot holds
                // the pre-edit values that ManageLog compares against at the end.
                GetProjectOldData(oDsInput, ref oDsProjectOldData);
                #endregion
                #region DB Transaction Start

                // Opens the transaction that the finally block later commits or rolls back,
                // depending on DBTransCode and functionReturn.
                DBTransCode = oDBManager.DBTransaction(DBTransactionCode.TRANS_START);//Transaction Start
                // Returns Failure directly. In the finally block functionReturn is still
                // GeneralError and DBTransCode is Failure, so neither rollback nor commit is
                // attempted.
                if (DBTransCode == ReturnCode.Failure) return ReturnCode.Failure;


                #endregion
                #region Resource Info Handler
                // Every handler block below has one shape: if any of its input tables is present,
                // the whole input DataSet is passed once to the handler. A Failure result clears
                // bSuccess and a success adds its action code. Resources, roles, disciplines,
                // timesheet users and timesheet activities share PROJECT_RESOURCE_SUCCESS, so each
                // adds it only if absent.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_ORDER_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_ORDER_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_ORDER_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_ORDER_RESOURCES_EXTERNAL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_ORDER_RESOURCES_EXTERNAL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_ORDER_RESOURCES_EXTERNAL.ToString()))
                { if (ManageResource(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString()); } }

                #endregion Resource Info Handler
                #region User Role Handler

                // Same shared resource code. The Contains check keeps it from appearing twice
                // when, for example, both resources and user roles change in one call.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_USER_ROLE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_USER_ROLE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_USER_ROLE.ToString()))
                { if (ManageUserRoles(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString()); } }


                #endregion
                #region User Discipline Handler

                // Because only Undefined counts as failure here, a RECORD_NOT_FOUND result still
                // adds the shared resource code to the log list.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_USER_DISCIPLINE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_USER_DISCIPLINE.ToString()))
                // It answers Undefined on each refusal, RECORD_NOT_FOUND with nothing to do and SUCCESS once done (CProjects.ManageMeetingBoard).
                { if (ManageuserDiscipline(oDsInput) == ReturnCode.Undefined) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString()); } }

                #endregion User Discipline Handler
                #region Timesheet User Handler

                // Timesheet user changes also report under the shared resource code, added only
                // once.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TIMESHEET_USERS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TIMESHEET_USERS.ToString()))
                { if (ManageTimesheetUsers(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString()); } }

                #endregion
                #region Timesheet Activity Handler

                // Timesheet activity changes report under the same shared resource code.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TIMESHEET_ACTIVITY.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TIMESHEET_ACTIVITY.ToString()))
                { if (ManageTimesheetActivity(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RESOURCE_SUCCESS.ToString()); } }
                #endregion

                # region Manage Replication Server Configuration

                // Replication server configuration. Its code belongs to this block alone and each
                // block runs at most once per call, so it is added without a Contains check.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_REPLICATION_SERVER.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_REPLICATION_SERVER.ToString()))
                { if (ManageServerConfiguration(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_SERVERCONFIG_SUCCESS.ToString()); } }

                # endregion Replication Server Configuration
                #region System Handler

                // Seven tables cover systems, system resources and system vendors; all of them go
                // through a single ManageSystem call.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_SYSTEM.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_SYSTEM.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_SYSTEM.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_SYSTEM_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_SYSTEM_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_SYSTEM_VENDORS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_SYSTEM_VENDORS.ToString()))
                { if (ManageSystem(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_SYSTEM_SUCCESS.ToString()); } }

                #endregion
                #region Transmittal Type Handler

                // Transmittal type adds, updates and removals share one handler and one action
                // code.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TRANS_TYPE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_TRANS_TYPE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TRANS_TYPE.ToString()))
                { if (ManageTranstype(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_TRANSTYPE_SUCCESS.ToString()); } }

                #endregion
                #region Approval Status Code Handler

                // Besides the three status-code tables, this also fires when a non-empty input
                // CUSTOMER differs from the stored one. Example: stored "C1" and input "C2" run
                // the handler with no status-code tables present; input "" leaves it alone. The
                // comparison is ordinal, so "c1" against "C1" also counts as a change.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_APP_STATUS_CODE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_APP_STATUS_CODE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_APP_STATUS_CODE.ToString()) ||
                    ((oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString()).Length > 0 &&
                    !oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString().Equals(sCustomer)))
                {
                    // Receives the whole input, so the handler sees the new customer value in
                    // INPUT_MAIN as well as any status-code tables.
                    if (ManageApprovalStatusCode(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_APPRSTATUSCODE_SUCCESS.ToString()); }
                }

                #endregion
                #region Internal Status Code Handler
                // Internal status codes follow the same add, update and remove pattern as approval
                // codes.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_INT_STATUS_CODE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_INT_STATUS_CODE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_INT_STATUS_CODE.ToString()))
                { if (ManageInternalStatusCode(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_INTSTATUSCODE_SUCCESS.ToString()); } }

                #endregion
                #region Meeting Board Handler

                // Meeting board changes take the same single call, but the failure test is against
                // Undefined rather than Failure.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_MOM_BOARD.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_MOM_BOARD.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_MOM_BOARD.ToString()))
                {
                    // It answers Undefined on each refusal, RECORD_NOT_FOUND with nothing to do and SUCCESS once done (CProjects.ManageMeetingBoard).
                    if (ManageMeetingBoard(oDsInput) == ReturnCode.Undefined)
                    { bSuccess = false; }
                    else
                    { sStatusCode.Add(ACTION_PERFORMED.PROJECT_MEETINGBOARD_SUCCESS.ToString()); }
                }

                #endregion
                #region Project Type Handler

                // Project type changes go to ManageProjectTypes once for all three tables.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_ORDER_TYPE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_ORDER_TYPE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_ORDER_TYPE.ToString()))
                { if (ManageProjectTypes(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_ORDERTYPES_SUCCESS.ToString()); } }

                #endregion
                #region Project Reference Handler

                // Project references have only add and remove tables.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_ORDER_REF.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_ORDER_REF.ToString()))
                { if (ManageProjectReference(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_ORDERREFERENCE_SUCCESS.ToString()); } }

                #endregion
                #region Area Handler

                // Areas and their resources share one ManageArea call and one action code.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_AREA.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_AREA.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_AREA.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_AREA_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_AREA_RESOURCES.ToString()))
                { if (ManageArea(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_AREA_SUCCESS.ToString()); } }

                #endregion
                #region Lifecycle Handler

                // Lifecycle changes share PROJECT_LIFECYCLE_SUCCESS with the distribution-list
                // block further down, hence the Contains check.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_LCS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_LCS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_LCS.ToString()))
                { if (ManageLifecycle(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_LIFECYCLE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_LIFECYCLE_SUCCESS.ToString()); } }

                #endregion
                #region Doc Templates Handler
                // Document templates are only added or removed.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_DOC_TEMPLATES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_DOC_TEMPLATES.ToString()))
                { if (ManageDocTemplates(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_DOCTEMPLATE_SUCCESS.ToString()); } }
                #endregion
                #region Meeting Templates Handler
                // Meeting templates are only added or removed.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_MEETING_TEMPLATES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_MEETING_TEMPLATES.ToString()))
                { if (ManageMeetingTemplates(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_MOMTEMPLATE_SUCCESS.ToString()); } }
                #endregion
                #region Line Items Handler

                // Eight line-item tables, from add and document linking through accept, regret and
                // open, go to one ManageLineItems call.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_LINE_ITEMS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_LINE_ITEMS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_LINE_ITEMS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.LINK_LINE_ITEMS_DOCS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.DETACH_LINE_ITEMS_DOCS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ACCEPT_LINE_ITEMS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REGRET_LINE_ITEMS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.OPEN_LINE_ITEMS.ToString()))
                { if (ManageLineItems(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_LINEITEMS_SUCCESS.ToString()); } }

                #endregion
                #region Rule Handler

                // Rules and rule sets both record PROJECT_RULE_SUCCESS, each adding it only if
                // absent.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_RULE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_RULE_DTL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_RULE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_RULE_DTL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_RULE.ToString()))
                { if (ManageRule(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RULE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RULE_SUCCESS.ToString()); } }
                #endregion
                #region RuleSet Handler

                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_RULE_SET.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_RULE_SET.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_RULE_SET.ToString()))
                { if (ManageRuleSet(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_RULE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_RULE_SUCCESS.ToString()); } }
                #endregion
                #region Document Handler
                // Document attachment has a single input table.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ATTACH_DOCUMENT.ToString()))
                { if (ManageDocument(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_DOCUMENT_SUCCESS.ToString()); } }
                #endregion
                #region Correspondece Path
                // Correspondence attach, update and detach share one handler.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ATTACH_CORRESPONDENCE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_CORRESPONDENCE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.DETACH_CORRESPONDENCE.ToString()))
                { if (ManageCorrespondence(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_CORRESPONDENCE_SUCCESS.ToString()); } }
                #endregion
                #region Order View Handler

                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_ORDER_VIEW_RESOURCES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_ORDER_VIEW_RESOURCES.ToString()))
                { if (ManageOrderViewResources(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_VIEW_RESOURCE_SUCCESS.ToString()); } }

                #endregion
                #region Default File Matching Option
                // File matching options and their detail rows share one handler.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_FILE_OPTIONS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_FILE_OPTIONS_DTL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_FILE_OPTIONS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_FILE_OPTIONS_DTL.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_FILE_OPTIONS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_FILE_OPTIONS_DTL.ToString()))
                { if (ManageFileMatchingOption(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_FILE_MATCHING_OPTION_SUCCESS.ToString()); } }

                #endregion
                #region Document Distribution List
                // Distribution options for users, groups and external users. Success reuses the
                // lifecycle code, which the lifecycle block may already have added.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_LCS_DIST_OPTION_USERS.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_LCS_DIST_OPTION_GROUP.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_LCS_DIST_OPTION_USERS.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_LCS_DIST_OPTION_GROUP.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL.ToString()))
                { if (ManageOrderLifecycleDistributionOption(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_LIFECYCLE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_LIFECYCLE_SUCCESS.ToString()); } }
                #endregion
                #region Manage Approval Requirement Codes
                // No action code is added on success here, so approval requirement code changes
                // leave no entry for ManageLog; only a Failure matters.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_APR_REQ_CODES.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_APR_REQ_CODES.ToString()))
                {
                    if (ManageApprovalRequirementCode(oDsInput) == ReturnCode.Failure) { bSuccess = false; }
                }
                #endregion
                #region Manage Tender Internal Distribution List
                // Same as the approval requirement block: failure clears bSuccess, success records
                // nothing.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TENDER_INT_DIST_LIST.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TENDER_INT_DIST_LIST.ToString()))
                {
                    if (ManageTenderInternalDistributionList(oDsInput) == ReturnCode.Failure) { bSuccess = false; }
                }
                #endregion
                #region Manage Numbering
                // Numbering template changes add their code only if absent.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_DOC_NUM_TEMPLATE.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_DOC_NUM_TEMPLATE.ToString()))
                { if (ManageNumberingTemplate(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_DOC_NUM_TEMPLATE_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_DOC_NUM_TEMPLATE_SUCCESS.ToString()); } }
                #endregion
                #region TransmittalDistributionList

                // Stricter than the other handlers: any result other than Success counts as
                // failure.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL.ToString()))
                // It answers NoOperationPerformed on each refusal and Success once done (CProjects.RemoveOrderTransTypeDistributionList).
                { if (ManageOrderTransTypeDistributionList(oDsInput) != ReturnCode.Success) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_TRNS_TYPE_DIST_LIST.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_TRNS_TYPE_DIST_LIST.ToString()); } }

                #endregion TransmittalDistributionList
                #region Order TransType LCS

                // Transmittal type lifecycle links add their code only if absent.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TRANS_TYPE_LCS.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TRANS_TYPE_LCS.ToString()))
                { if (ManageTransTypeLCS(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { if (!sStatusCode.Contains(ACTION_PERFORMED.PROJECT_TENDER_TRANSTYPE_LCS_SUCCESS.ToString())) sStatusCode.Add(ACTION_PERFORMED.PROJECT_TENDER_TRANSTYPE_LCS_SUCCESS.ToString()); } }

                #endregion Order TransType LCS
                #region InformationAgeingDays

                // Ageing day changes report under their own code.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_GENO_AGEING_DAYS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_GENO_AGEING_DAYS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_GENO_AGEING_DAYS.ToString()))
                { if (ManageAgeingDays(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_AGEING_DAYS_SUCCESS.ToString()); } }

                #endregion
                #region InformationGenealogy

                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_GENEALOGY.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_GENEALOGY.ToString()) ||
                   oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_GENEALOGY.ToString()))
                { if (ManageGenealogy(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_GENEALOGY_SUCCESS.ToString()); } }

                #endregion
                #region Document Link Types
                // Runs whenever XREF_ENABLED is not DBNull, so even an empty string triggers it.
                // INPUT_MAIN must contain the XREF_ENABLED column, because the cell is indexed
                // directly and a missing column throws into the catch.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XREF_ENABLED.ToString()] != DBNull.Value
                    || oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_ORDER_DOC_LINK_TYPES.ToString()))
                { if (ManageDocLinkTypes(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_DOCLINKTYPES_MANAGE.ToString()); } }
                #endregion
                #region IPAddress
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_IP_ADDRESS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_IP_ADDRESS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_IP_ADDRESS.ToString()))
                { if (ManageProjectIPAddress(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_IP_ADDRESS.ToString()); } }
                #endregion
                #region  Man Hour Cost
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_ADD_ROLE_COST.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_UPDATE_ROLE_COST.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.INPUT_REMOVE_ROLE_COST.ToString()))
                { if (ManageRoleCost(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_ROLE_COST_SUCCESS.ToString()); } }
                #endregion
                #region Time Sheet Lock Exceptions
                // Only an Exception result counts as failure here; every other value adds the
                // action code.
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_TIMELOG_LOCK_EXCEPTIONS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.UPDATE_TIMELOG_LOCK_EXCEPTIONS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_TIMELOG_LOCK_EXCEPTIONS.ToString()))
                // It answers Exception on each refusal and Success once done (CProjects.ManageTimeSheetLockExceptions).
                { if (ManageTimeSheetLockExceptions(oDsInput) == ReturnCode.Exception) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_TIMELOG_LOCK_EXCEPTIONS_SUCCESS.ToString()); } }
                #endregion
                #region Project Rule Access Groups
                if (oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.ADD_RULE_ACCESS.ToString()) ||
                    oDsInput.Tables.Contains(EnumerationValue.ProjectInputTables.REMOVE_RULE_ACCESS.ToString()))
                { if (ManageRuleAccess(oDsInput) == ReturnCode.Failure) { bSuccess = false; } else { sStatusCode.Add(ACTION_PERFORMED.PROJECT_RULE_ACCESS_SUCCESS.ToString()); } }
                #endregion
                #region ORDER MASTER
                // Builds the SET list for ORDER_MASTER. Most columns have three cases: DBNull
                // leaves the column untouched, an empty string clears it to null or resets it to
                // "0", and other text is written as given. Some columns skip the empty case, so an
                // empty string changes nothing. Every INPUT_MAIN column read below must exist,
                // since cells are indexed by name.
                DsSql = new DataSet();
                // ORDER_NO is written only when non-empty, so an empty string cannot clear the
                // order number.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_NO.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString(), DBOperators.Set);
                }
                // The description can be changed but never cleared: an empty string is ignored.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_DESCRIPTION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_DESCRIPTION.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_DESCRIPTION.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_DESCRIPTION.ToString()].ToString(), DBOperators.Set);
                }
                // Short description: an empty string clears it to null, other text is stored,
                // DBNull leaves it as it is.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_SHORT_DESCRIPTION.ToString()].ToString(), DBOperators.Set);
                }

                // Remarks follow the same rule and clear to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.REMARKS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.REMARKS.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.REMARKS.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.REMARKS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.REMARKS.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.REMARKS.ToString()].ToString(), DBOperators.Set);
                }

                // START_DATE can be changed but not cleared, while END_DATE just below clears to
                // null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.START_DATE.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.START_DATE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.START_DATE.ToString(), DataTypes.DateTime, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.START_DATE.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.END_DATE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.END_DATE.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.END_DATE.ToString(), DataTypes.DateTime, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.END_DATE.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.END_DATE.ToString(), DataTypes.DateTime, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.END_DATE.ToString()].ToString(), DBOperators.Set);
                }

                // Customer handling depends on the stored order type. Type 0 writes CUSTOMER when
                // non-empty. Type 1 keeps CUSTOMER and CUSTOMER_NAME exclusive: a CUSTOMER value
                // nulls CUSTOMER_NAME, otherwise a CUSTOMER_NAME value nulls CUSTOMER. Any other
                // type writes neither column.
                if (iOrderType == 0)
                {
                    if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CUSTOMER.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString(), DBOperators.Set);
                    }
                }
                else if (iOrderType == 1)
                {
                    // A non-empty CUSTOMER wins even when CUSTOMER_NAME is also filled; the name
                    // is then set to null.
                    if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()] != DBNull.Value &&
                        oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CUSTOMER.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER.ToString()].ToString(), DBOperators.Set);
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CUSTOMER_NAME.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                    }
                    else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER_NAME.ToString()] != DBNull.Value &&
                        oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER_NAME.ToString()].ToString().Length > 0)
                    {
                        // Reached only when CUSTOMER is DBNull or empty, so the free-text name
                        // replaces the customer code.
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CUSTOMER_NAME.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CUSTOMER_NAME.ToString()].ToString(), DBOperators.Set);
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CUSTOMER.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                    }
                }

                // An empty PROJECT_MANAGER clears the column only for type 1. For other types an
                // empty string matches neither branch and the stored manager stays.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString().Length == 0 &&
                    iOrderType == 1)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PROJECT_MANAGER.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString().Length > 0)
                {
                    // A non-empty manager is always written; the block below may also queue a
                    // change mail for it.
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PROJECT_MANAGER.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString(), DBOperators.Set);

                    #region Resource and Project Manager Mapping
                    if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()] != DBNull.Value &&
                        oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString().Length > 0)
                    {
                        string PM = string.Empty;
                        DsCNumbers = new DataSet();
                        CSQLManager.MakeParm(ref DsCNumbers, ORDER_MASTER.ORDER_ID.ToString(), DataTypes.Number, iOrderId.ToString(), DBOperators.Set);
                        // Reads the stored manager. The UPDATE is only queued in objDPR and runs
                        // later, so this is still the value from before the edit.
                        oDBManager.GetFieldValue(GlobalTables.ORDER_MASTER.ToString(), ORDER_MASTER.PROJECT_MANAGER.ToString(), ref PM, DsCNumbers);
                        // The comparison goes through ToUpper on both sides, so "abc" replacing
                        // "ABC" queues no mail; only a real change of login does.
                        if (!PM.ToUpper().Equals(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString().ToUpper()))
                        {
                            int iUserId = -1;
                            DsCNumbers = new DataSet();
                            CSQLManager.MakeParm(ref DsCNumbers, EnumerationValue.ResourceGroupField.LOGIN_NAME.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString(), DBOperators.Set);
                            // Resolves the new manager's login name to a USER_ID for the recipient
                            // entry.
                            oDBManager.GetFieldValue(GlobalTables.USERMASTER.ToString(), USER_MASTER.USER_ID.ToString(), ref iUserId, DsCNumbers);
                            // One mail list entry per manager change; PROCESS_ID is 1 and both
                            // object and sub-object ids are the order id.
                            MailList oMailList = new MailList();
                            ((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID = 1;
                            oMailList.mailHeader = new MailHeader()
                            {
                                OBJECT_ID = new List<int>() { iOrderId },
                                SUB_OBJECT_ID = new List<int>() { iOrderId },
                                OPERATION_ID = (int)mailOperation.PROJECT_MANAGER_CHANGE,
                                SUB_OPERATION_ID = (int)mailSubOperation.SEND_MAIL,
                                EXT_MAIL_TYPE = (int)Wrench_Shared.CEnumerator.GenericStatus.SENT,
                                CONTENT_TYPE = (int)CEnumerator.ContentType.Html
                            };
                            // A single internal recipient, the new manager, with MAIL_MODE 0.
                            oMailList.mailInternalUsers = new List<MailInternalUser>()
                            {
                               new MailInternalUser(){USER_ID=iUserId,MAIL_MODE=0}
                            };
                            // Only queued here. Framing happens after the batch has run, and
                            // sending waits until the commit in the finally block.
                            mailRequest.mailList.Add(oMailList);
                        }
                    }
                    #endregion
                }

                // Designation clears to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PM_DESIGNATION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PM_DESIGNATION.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PM_DESIGNATION.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PM_DESIGNATION.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PM_DESIGNATION.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PM_DESIGNATION.ToString()].ToString(), DBOperators.Set);
                }

                // An empty man-hour rate resets to "0" rather than null.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAN_HOUR_RATE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAN_HOUR_RATE.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAN_HOUR_RATE.ToString(), DataTypes.Double, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAN_HOUR_RATE.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAN_HOUR_RATE.ToString(), DataTypes.Double, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAN_HOUR_RATE.ToString()].ToString(), DBOperators.Set);
                }

                // Aging days also resets to "0" on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGING_DAYS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGING_DAYS.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGING_DAYS.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGING_DAYS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGING_DAYS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGING_DAYS.ToString()].ToString(), DBOperators.Set);
                }

                // Mail id clears to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_ID.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_ID.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_ID.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_ID.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_ID.ToString()].ToString(), DBOperators.Set);
                }

                // MAIL_GENO_KEY clears to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_GENO_KEY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_GENO_KEY.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_GENO_KEY.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_GENO_KEY.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_GENO_KEY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_GENO_KEY.ToString()].ToString(), DBOperators.Set);
                }

                // The mail password is passed through as given; an empty string clears it to null.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_PASSWORD.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_PASSWORD.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_PASSWORD.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_PASSWORD.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MAIL_PASSWORD.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MAIL_PASSWORD.ToString()].ToString(), DBOperators.Set);
                }

                // DELETE_MAILS and AUTO_FETCH_MAILS clear to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DELETE_MAILS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DELETE_MAILS.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DELETE_MAILS.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DELETE_MAILS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DELETE_MAILS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DELETE_MAILS.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_FETCH_MAILS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_FETCH_MAILS.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AUTO_FETCH_MAILS.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_FETCH_MAILS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AUTO_FETCH_MAILS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_FETCH_MAILS.ToString()].ToString(), DBOperators.Set);
                }

                // ACT_DUR_BASED_ON resets to "0" on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ACT_DUR_BASED_ON.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ACT_DUR_BASED_ON.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ACT_DUR_BASED_ON.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ACT_DUR_BASED_ON.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ACT_DUR_BASED_ON.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ACT_DUR_BASED_ON.ToString()].ToString(), DBOperators.Set);
                }
                // GENO_KEY is written only when non-empty and is also parsed into iEPSId.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.GENO_KEY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.GENO_KEY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.GENO_KEY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.GENO_KEY.ToString()].ToString(), DBOperators.Set);
                    int.TryParse(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.GENO_KEY.ToString()].ToString(), out iEPSId);
                }
                // DOC_REV_SERIES_ID resets to "0" on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DOC_REV_SERIES_ID.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DOC_REV_SERIES_ID.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DOC_REV_SERIES_ID.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DOC_REV_SERIES_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DOC_REV_SERIES_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DOC_REV_SERIES_ID.ToString()].ToString(), DBOperators.Set);
                }
                // An empty high ageing threshold resets to "0", while the medium and low
                // thresholds just below clear to null.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_HIGH.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_HIGH.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_HIGH.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_HIGH.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_HIGH.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_HIGH.ToString()].ToString(), DBOperators.Set);
                }

                // Medium threshold clears to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_MEDIUM.ToString()].ToString(), DBOperators.Set);
                }

                // Low threshold clears to null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_LOW.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_LOW.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_LOW.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_LOW.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AGEING_DAYS_LOW.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AGEING_DAYS_LOW.ToString()].ToString(), DBOperators.Set);
                }

                // CALENDAR_ID treats "0" like an empty string: both clear the column to null.
                // Example: "0" stores null, "7" stores 7, DBNull leaves it.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALENDAR_ID.ToString()] != DBNull.Value)
                {
                    if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALENDAR_ID.ToString()].ToString().Length == 0
                        || oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALENDAR_ID.ToString()].ToString() == "0")
                    {
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CALENDAR_ID.ToString(), DataTypes.Number, null, DBOperators.Set);
                    }
                    else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALENDAR_ID.ToString()] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CALENDAR_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALENDAR_ID.ToString()].ToString(), DBOperators.Set);
                    }
                }
                
                // The flag columns from BLOCK_MANUAL_REPLICATION through
                // RETAIN_MANUALLY_ADDED_WF_RES reset to "0" on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_VIEW_ALL_RESOURCES.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString(), DataTypes.Number, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.USE_MINOR_TILL_FIRST_APPROVAL.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XREF_ENABLED.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XREF_ENABLED.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.XREF_ENABLED.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XREF_ENABLED.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.XREF_ENABLED.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XREF_ENABLED.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_PACKAGE_BASED_PROGRESS.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CALC_PROGRESS_BASED_ON.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_DUPLICATE_FILE_NAME.ToString()].ToString(), DBOperators.Set);
                }

                // DBNull keeps -1 and skips the column. Otherwise TryParse decides: "1" writes 1,
                // "" or "x" become 0 and write 0, and "-2" parses to -2, fails the test of 0 or
                // more and is not written.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RESTRICT_TIMELOG_FOR_PROJ_RES.ToString()] != DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RESTRICT_TIMELOG_FOR_PROJ_RES.ToString()].ToString(), out iRestrictTimelogProjRes);
                }
                if (iRestrictTimelogProjRes >= 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.RESTRICT_TIMELOG_FOR_PROJ_RES.ToString(), DataTypes.Number, iRestrictTimelogProjRes.ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE.ToString()].ToString(), DBOperators.Set);
                }

                // Multiple DOC Revision
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_MULT_DOC_REV.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString()] != DBNull.Value &&
                   oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString(), DataTypes.Number, "0", DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RETAIN_MANUALLY_ADDED_WF_RES.ToString()].ToString(), DBOperators.Set);
                }
                // CURRENCY_SYMBOL is written whenever it is not DBNull, so an empty string is
                // stored as empty text, not null.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CURRENCY_SYMBOL.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CURRENCY_SYMBOL.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CURRENCY_SYMBOL.ToString()].ToString(), DBOperators.Set);
                }
                // From here on most checks need Length > 0: an empty string changes nothing,
                // unlike the clear-or-reset columns above.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CAN_EDIT_SCHEDULE_AFTER_APPROVAL.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CAN_EDIT_SCHEDULE_AFTER_APPROVAL.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.CAN_EDIT_SCHEDULE_AFTER_APPROVAL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.CAN_EDIT_SCHEDULE_AFTER_APPROVAL.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_PERCENTAGE_COMPLETION.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_PERCENTAGE_COMPLETION.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.COMPLETE_TASK_ON_PERCENTAGE_COMPLETION.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.COMPLETE_TASK_ON_PERCENTAGE_COMPLETION.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LINK_REPLY.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LINK_REPLY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LINK_REPLY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LINK_REPLY.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TIME_BOOKING_MODE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_TIME_LOG.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_TIME_LOG.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_TIME_LOG.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_TIME_LOG.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.APPROVAL_MANDATORY_FOR_MEETING.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.APPROVAL_MANDATORY_FOR_MEETING.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.APPROVAL_MANDATORY_FOR_MEETING.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.APPROVAL_MANDATORY_FOR_MEETING.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RESTRICT_EDIT_RECEIVE_BACK_DATE.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RESTRICT_EDIT_RECEIVE_BACK_DATE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.RESTRICT_EDIT_RECEIVE_BACK_DATE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RESTRICT_EDIT_RECEIVE_BACK_DATE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_LEVEL.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_LEVEL.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TIME_BOOKING_LEVEL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_LEVEL.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DECIMAL_PRECISION.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION_GENERAL.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION_GENERAL.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.DECIMAL_PRECISION_GENERAL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.DECIMAL_PRECISION_GENERAL.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_CONFIDENTIAL.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_CONFIDENTIAL.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.IS_CONFIDENTIAL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_CONFIDENTIAL.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.FETCH_CORRES_AS_DRAFT.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.FETCH_CORRES_AS_DRAFT.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.FETCH_CORRES_AS_DRAFT.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.FETCH_CORRES_AS_DRAFT.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BASE_CURRENCY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BASE_CURRENCY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BASE_CURRENCY.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BASE_CURRENCY.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.SYNCH_INHERITED_CUSTOM_PROPERTY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.SYNCH_INHERITED_CUSTOM_PROPERTY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.SYNCH_INHERITED_CUSTOM_PROPERTY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.SYNCH_INHERITED_CUSTOM_PROPERTY.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RISK_ANALYSIS_MODE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RISK_ANALYSIS_MODE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.RISK_ANALYSIS_MODE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.RISK_ANALYSIS_MODE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MIN_RULE_DATE_AS_SCH_START.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MIN_RULE_DATE_AS_SCH_START.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.MIN_RULE_DATE_AS_SCH_START.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.MIN_RULE_DATE_AS_SCH_START.ToString()].ToString(), DBOperators.Set);
                }
                // PF_FOLDER_ID has no length check: any non-DBNull text, an empty string included,
                // is passed on as the number value.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PF_FOLDER_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PF_FOLDER_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PF_FOLDER_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREVIOUS_ACTUAL_VALUE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREVIOUS_ACTUAL_VALUE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ENABLE_PREVIOUS_ACTUAL_VALUE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREVIOUS_ACTUAL_VALUE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_INVITATION_MANDATORY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_INVITATION_MANDATORY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BID_INVITATION_MANDATORY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_INVITATION_MANDATORY.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_RECOMMENDATION_MANDATORY.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_RECOMMENDATION_MANDATORY.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_RECOMMENDATION_MANDATORY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_RECOMMENDATION_MANDATORY.ToString()].ToString(), DBOperators.Set);
                }

                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_MAIL_REQUIRED.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_MAIL_REQUIRED.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_REMINDER_MAIL_REQUIRED.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_MAIL_REQUIRED.ToString()].ToString(), DBOperators.Set);
                }
                // TENDER_REMINDER_MAIL_DAYS likewise has no length check.
                if(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_MAIL_DAYS.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_REMINDER_MAIL_DAYS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_MAIL_DAYS.ToString()].ToString(), DBOperators.Set);
                }
                // Text fields from PROJECT_INFORMATION to BID_RECEIPT_ACKNOWLEDGEMENT clear to
                // null on an empty string.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_INFORMATION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_INFORMATION.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PROJECT_INFORMATION.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_INFORMATION.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.PROJECT_INFORMATION.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_INFORMATION.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BIDDING_INSTRUCTION.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BIDDING_INSTRUCTION.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BIDDING_INSTRUCTION.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BIDDING_INSTRUCTION.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BIDDING_INSTRUCTION.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BIDDING_INSTRUCTION.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString()].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString(), DataTypes.VarChar, null, DBOperators.Set);
                }
                else if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_RECEIPT_ACKNOWLEDGEMENT.ToString()].ToString(), DBOperators.Set);
                }
                // Template ids from here to TENDER_PO_ISSUED_TEMPLATE_ID are written whenever they
                // are not DBNull, with no empty-string case.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_SUBMISSION_REPLY_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BID_SUBMISSION_REPLY_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BID_SUBMISSION_REPLY_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_INVITATION_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_INVITATION_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_INVITATION_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_PUBLISHING_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_PUBLISHING_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_PUBLISHING_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REPUBLISHING_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_REPUBLISHING_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REPUBLISHING_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_REMINDER_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_REMINDER_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_CLOSURE_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_CLOSURE_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_CLOSURE_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_OBSOLETE_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_OBSOLETE_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_OBSOLETE_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_PO_ISSUED_TEMPLATE_ID.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TENDER_PO_ISSUED_TEMPLATE_ID.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TENDER_PO_ISSUED_TEMPLATE_ID.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_PLANNED_TIME.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_PLANNED_TIME.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BLOCK_TIMELOG_EXCEED_PLANNED_TIME.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_PLANNED_TIME.ToString()].ToString(), DBOperators.Set);
                }
                // The new flag value is stored here; the 1-to-0 switch is detected separately
                // further down, where it resets the root WBS date.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PLANNED_PROGRESS_AS_ON.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLE_MANDATORY_FOR_TIMESHEET.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLE_MANDATORY_FOR_TIMESHEET.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ROLE_MANDATORY_FOR_TIMESHEET.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLE_MANDATORY_FOR_TIMESHEET.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_APPROVAL_REQURIED_FOR_OVERTIME.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_APPROVAL_REQURIED_FOR_OVERTIME.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.IS_APPROVAL_REQURIED_FOR_OVERTIME.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.IS_APPROVAL_REQURIED_FOR_OVERTIME.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_SHEET_OVER_TIME_APPROVER.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_SHEET_OVER_TIME_APPROVER.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.TIME_SHEET_OVER_TIME_APPROVER.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_SHEET_OVER_TIME_APPROVER.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_REFORECAST_RULE_FORECAST_DATE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_REFORECAST_RULE_FORECAST_DATE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.AUTO_REFORECAST_RULE_FORECAST_DATE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.AUTO_REFORECAST_RULE_FORECAST_DATE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_TIMESHEET_LOCKING.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_TIMESHEET_LOCKING.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ENABLE_TIMESHEET_LOCKING.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ENABLE_TIMESHEET_LOCKING.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_TYPE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_TYPE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LOCKING_INTERVAL_TYPE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_TYPE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_VALUE.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_VALUE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LOCKING_INTERVAL_VALUE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LOCKING_INTERVAL_VALUE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLLUP_WBS_WEIGHTAGE.ToString()] != DBNull.Value
                    && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLLUP_WBS_WEIGHTAGE.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ROLLUP_WBS_WEIGHTAGE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ROLLUP_WBS_WEIGHTAGE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST.ToString()] != DBNull.Value
                    && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST.ToString()].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.UPDATE_RULE_ACTUAL_DATE_AS_FORECAST.ToString()].ToString(), DBOperators.Set);
                }
                // XCHANGE_INCOMING_TRANS_TYPE_CODE is written whenever not DBNull, empty text
                // included.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XCHANGE_INCOMING_TRANS_TYPE_CODE.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.XCHANGE_INCOMING_TRANS_TYPE_CODE.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.XCHANGE_INCOMING_TRANS_TYPE_CODE.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE.ToString()].ToString(), DBOperators.Set);
                }
                // The archive columns are optional in INPUT_MAIN. Columns.Contains guards them,
                // unlike every column above, which must be present.
                if(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Columns.Contains(ORDER_MASTER.LAST_ARCHIVED_BY.ToString()) &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LAST_ARCHIVED_BY.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LAST_ARCHIVED_BY.ToString(), DataTypes.Number, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LAST_ARCHIVED_BY.ToString()].ToString(), DBOperators.Set);
                }
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Columns.Contains(ORDER_MASTER.LAST_ARCHIVED_ON.ToString()) &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LAST_ARCHIVED_ON.ToString()] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LAST_ARCHIVED_ON.ToString(), DataTypes.DateTime, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.LAST_ARCHIVED_ON.ToString()].ToString(), DBOperators.Set);
                }
                // Last-edited date and user are always set, so the SET list holds at least these
                // two parameters on every call.
                CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LAST_EDITED_ON.ToString(), DataTypes.DateTime, OTools.GetDate(TimeAccuracy.DaySecond_LocalTime), DBOperators.Set);
                CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.LAST_EDITED_BY.ToString(), DataTypes.VarChar, moBaton.msLoginName, DBOperators.Set);

                objDPR = new List<string>();
                sDTime = string.Empty;
                // Turns the collected parameters into a SET clause using the client time zone; an
                // empty result adds no UPDATE.
                sDTime = CSQLManager.GetSetStatement(moBaton.clientTimeZone, DsSql);
                if (sDTime.Length > 0)
                {
                    SQL = new List<string>();
                    SQL.Add(sDTime);
                    // UPDATE_ORDER_MASTER takes the SET clause first and the order id second.
                    SQL.Add(iOrderId.ToString());
                    objDPR.Add(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.UPDATE_ORDER_MASTER, SQL));
                }
                // Only the exact text "1" queues the WBS replication block; "0" or any other value
                // queues nothing here and leaves WBS rows as they are.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.BLOCK_MANUAL_REPLICATION.ToString()].ToString().Equals("1"))
                {
                    SQL = new List<string>();
                    SQL.Add(iOrderId.ToString());
                    objDPR.Add(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.UPDATE_BLOCK_REPLICATION_WBS, SQL));
                }
                // A non-empty drive root path is also pushed to WBS, with the order id followed by
                // the path.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.WRENCH_DRIVE_ROOT_PATH.ToString()] != DBNull.Value &&
                       oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.WRENCH_DRIVE_ROOT_PATH.ToString()].ToString().Length > 0)
                {
                    SQL = new List<string>();
                    SQL.Add(iOrderId.ToString());
                    SQL.Add(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.WRENCH_DRIVE_ROOT_PATH.ToString()].ToString());
                    objDPR.Add(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.UPDATE_ALTERNATE_DRIVE_CONFIG_WBS, SQL));
                }
                // The planned-progress reset and the project-manager resource step run for every
                // stored order type except 1.
                if (iOrderType != 1)
                {
                    // Fires when the stored flag is 1 and the incoming flag parsed to 0, which
                    // includes a DBNull or empty input. It clears the root WBS progress-as-on date
                    // and leaves iWBSId set for the background recalculation.
                    if (iEnablePlannedProgAsOn == 1 && iIsEnableProgAsOnFlagSet == 0)
                    {
                        DsData1 = new DataSet();
                        SQL = new List<string>();
                        SQL.Add(iOrderId.ToString());
                        // Fetches the root WBS row of the order, limited to WBS_ID and
                        // PROGRESS_AS_ON_DATE.
                        DsData1 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue
                            .ProjectSQLs.GET_ROOT_WBS, SQL), "WBS_ID,PROGRESS_AS_ON_DATE"), false);
                        if (DsData1 != null && DsData1.Tables.Count > 0 && DsData1.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(DsData1.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId);
                            sProgAsOnDate = DsData1.Tables[0].Rows[0]["PROGRESS_AS_ON_DATE"].ToString();
                            // A missing or zero id skips the reset; the later recalculation is
                            // then skipped too, since it also needs an id above 0.
                            if (iWBSId > 0)
                            {
                                // DsSql is replaced here, but the order master SET clause was
                                // already turned into text, so that queued statement is not
                                // affected.
                                DsSql = new DataSet();
                                // An empty string is passed as the new PROGRESS_AS_ON_DATE value.
                                CSQLManager.MakeParm(ref DsSql, WORKBREAKDOWN_STRUCTURE.PROGRESS_AS_ON_DATE.ToString(), DataTypes.DateTime, string.Empty, DBOperators.Set);
                                sDTime = string.Empty;
                                sDTime = CSQLManager.GetSetStatement(moBaton.clientTimeZone, DsSql);
                                SQL = new List<string>();
                                SQL.Add(sDTime);
                                SQL.Add(iWBSId.ToString());
                                // The statement text comes from the progress records module rather
                                // than the projects module, and joins the same batch.
                                objDPR.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROGRESSRECORDS, CEnumerator.EnumerationValue.ProgressRecordsSQLs.UPDATE_WBS, SQL));
                            }
                        }
                    }
                    // Makes sure a non-empty project manager is also a resource of the order.
                    if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()] != DBNull.Value &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString().Length > 0)
                    {
                        DsCNumbers = new DataSet();
                        CSQLManager.MakeParm(ref DsCNumbers, EnumerationValue.ResourceGroupField.LOGIN_NAME.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString(), DBOperators.Set);
                        CSQLManager.MakeParm(ref DsCNumbers, ORDER_MASTER.ORDER_ID.ToString(), DataTypes.Number, iOrderId.ToString(), DBOperators.Set);
                        // Counts ORDER_RESOURCES rows for this login and order. Only a count of 0
                        // queues the new row, so saving the same manager twice adds nothing.
                        if (oDBManager.GetRowCount(GlobalTables.ORDER_RESOURCES.ToString(), EnumerationValue.ResourceGroupField.LOGIN_NAME.ToString(), DsCNumbers) == 0)
                        {
                            SQL = new List<string>();

                            DsSql = new DataSet();
                            CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_ID.ToString(), DataTypes.Number, iOrderId.ToString(), DBOperators.Set);
                            CSQLManager.MakeParm(ref DsSql, EnumerationValue.ResourceGroupField.LOGIN_NAME.ToString(), DataTypes.VarChar, oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString(), DBOperators.Set);
                            // The manager resource gets complete permission for both WBS and
                            // project editing.
                            CSQLManager.MakeParm(ref DsSql, EnumerationValue.ResourceGroupField.EDIT_WBS.ToString(), DataTypes.Number, ((int)EnumerationValue.WorkBreakdownStructurePermission.COMPLETE_PERMISSION).ToString(), DBOperators.Set);
                            CSQLManager.MakeParm(ref DsSql, EnumerationValue.ResourceGroupField.EDIT_PROJECT.ToString(), DataTypes.Number, ((int)EnumerationValue.ProjectPermission.COMPLETE_PERMISSION).ToString(), DBOperators.Set);
                            // The table-and-parameters overload builds the statement for the new
                            // ORDER_RESOURCES row from DsSql.
                            objDPR.Add(CSQLManager.GetSQL(GlobalTables.ORDER_RESOURCES.ToString(), DsSql));


                            DsCNumbers = new DataSet();
                            // Reads AUTO_ADD_USER_ROLE from CONFIG_ORDER with no filter
                            // parameters. iPropertyId starts at 0, so ADD_USER_ROLE is queued for
                            // the manager only when the read returns 1.
                            oDBManager.GetFieldValue("CONFIG_ORDER", ORDER_MASTER.AUTO_ADD_USER_ROLE.ToString(), ref iPropertyId, DsCNumbers);
                            if (iPropertyId == 1)
                            {
                                SQL = new List<string>();
                                SQL.Add(iOrderId.ToString());
                                SQL.Add(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.PROJECT_MANAGER.ToString()].ToString());
                                objDPR.Add(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.ADD_USER_ROLE, SQL));
                            }
                        }
                    }
                }
                // The DataTableCollection name indexer yields null when the table is absent, so a
                // request without ORDER_SETTINGS skips this whole block.
                if (oDsInput.Tables["ORDER_SETTINGS"] != null && oDsInput.Tables["ORDER_SETTINGS"].Rows.Count > 0)
                {
                    DsCNumbers = new DataSet();
                    CSQLManager.MakeParm(ref DsCNumbers, ORDER_MASTER.ORDER_ID.ToString(), DataTypes.Number, iOrderId.ToString(), DBOperators.Set);
                    // No stored settings row means a new row is built with ORDER_ID; otherwise an
                    // UPDATE is built from the same fields.
                    if (oDBManager.GetRowCount("ORDER_SETTINGS", ORDER_MASTER.ORDER_ID.ToString(), DsCNumbers) == 0)
                    {
                        DsSql = new DataSet();
                        CSQLManager.MakeParm(ref DsSql, ORDER_MASTER.ORDER_ID.ToString(), DataTypes.Number, iOrderId.ToString(), DBOperators.Set);
                        // On this insert path a field is included only when non-empty; missing
                        // fields are left to the table.
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()] != DBNull.Value &&
                            oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString()].ToString(), DBOperators.Set);
                        }
                        // On insert, a missing or empty approval level falls back to Single_Level.
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString()].ToString(), DBOperators.Set);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString(), DataTypes.Number, ((int)TimesheetApprovalLevelCode.Single_Level).ToString(), DBOperators.Set);
                        }
                        // Also on insert, the resource-booking block defaults to "0".
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()].ToString(), DBOperators.Set);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString(), DataTypes.Number, "0", DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIME_ZONE.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIME_ZONE.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.TIME_ZONE.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIME_ZONE.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()].ToString(), DBOperators.Set);
                        }

                        // Queues the new settings row in the same batch as the order master
                        // update.
                        objDPR.Add(CSQLManager.GetSQL("ORDER_SETTINGS", DsSql));
                    }
                    else
                    {
                        // The update path writes every field that is not DBNull, empty strings
                        // included; only XCHANGE_USE_SOURCE_TRANS_NO also needs a non-empty value.
                        // There are no defaults here, so absent fields keep their stored values.
                        DsSql = new DataSet();
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_TASK.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIMESHEET_APPROVAL_LEVEL.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIME_ZONE.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.TIME_ZONE.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.TIME_ZONE.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.BID_EVAL_OTP_EXPIRY_DUR_MIN.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.RETAIN_WF_RES_ON_REV.ToString()].ToString(), DBOperators.Set);
                        }
                        if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()] != DBNull.Value &&
                           oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref DsSql, ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString(), DataTypes.Number, oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.XCHANGE_USE_SOURCE_TRANS_NO.ToString()].ToString(), DBOperators.Set);
                        }

                        sDTime = string.Empty;
                        sDTime = CSQLManager.GetSetStatement(moBaton.clientTimeZone, DsSql);
                        // An empty SET clause means no settings field was supplied, and no UPDATE
                        // is queued.
                        if (sDTime.Length > 0)
                        {
                            SQL = new List<string>();
                            SQL.Add(sDTime);
                            SQL.Add(iOrderId.ToString());
                            // UPDATE_ORDER_SETTINGS takes the SET clause and then the order id.
                            objDPR.Add(CSQLManager.GetSQL(Modules.PROJECTS, EnumerationValue.ProjectSQLs.UPDATE_ORDER_SETTINGS, SQL));
                        }
                    }
                }
                // A failed handler stops the method here with GeneralError, before the batch runs,
                // and the finally block rolls back.
                if (!bSuccess) return functionReturn;
                // All queued statements run in one call; a non-Success result returns GeneralError
                // and leads to rollback. An empty batch is not executed.
                if (objDPR.Count > 0 && oDBManager.ExecuteSQL(objDPR) != ReturnCode.Success) { return functionReturn; }

                #region Mailing Feature
                // Mail details are framed only after the batch has succeeded, from whatever
                // mailRequest collected.
                if (mailRequest != null && mailRequest.mailList != null
            && mailRequest.mailList.Count > 0)
                {
                    DsMailDetails = new DataSet();
                    // FrameMailStructure fills DsMailDetails. A non-Success result or an empty
                    // first table means no sender is kept and no mail goes out.
                    if (OMail.FrameMailStructure(mailRequest, ref DsMailDetails) == ReturnCode.Success)
                    {
                        if (DsMailDetails != null && DsMailDetails.Tables.Count > 0 && DsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            // The sender is built on the baton returned by CopyBaton rather than
                            // on moBaton.
                            CopyBaton = moUtility.CopyBaton(moBaton);
                            CMail OMailThread = new CMail(ref CopyBaton);
                            // Sent only after the update is committed (see finally).
                            oMailSender = OMailThread;
                        }
                    }
                }
                #endregion
                #region Generate project work flow
                // The recalculation repeats the reset condition and also needs the root WBS id
                // found earlier.
                if (iOrderType != 1)
                {
                    if (iEnablePlannedProgAsOn == 1 && iIsEnableProgAsOnFlagSet == 0 && iWBSId > 0)
                    {
                        // A separate CWorkBreakdownStructure on its own copied baton runs on a
                        // task that nothing awaits, so the method moves on without its result.
                        CopyBaton = moUtility.CopyBaton(moBaton);
                        OWorkBreakdownStructure = new CWorkBreakdownStructure(ref CopyBaton);
                        Task.Factory.StartNew(() =>
                        {
                            // UpdateWBSPercentage runs only when CalculateCustomerWeightage does
                            // not return Failure.
                            if (OWorkBreakdownStructure.CalculateCustomerWeightage(iWBSId) != ReturnCode.Failure)
                            {
                                OWorkBreakdownStructure.UpdateWBSPercentage(iWBSId);
                            }
                        });
                    }
                }
                #endregion Generate project work flow
                #region Managing Creation Property

                // Property references are refreshed only when a non-empty ORDER_NO differs from
                // the stored one by ordinal comparison; an unchanged or empty number skips this
                // block.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString().Length > 0 && !oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString().Equals(sOrderNo))
                {
                    sArguments = new List<string>();
                    sArguments.Add(PropertyReferenceSources.EXPLORER.ToString());
                    DsResult = new DataSet();
                    // Gets the property references registered for the EXPLORER source.
                    DsResult = oDBManager.GetData(CSQLManager.GetSQL(Modules.RECORDPROFILE, EnumerationValue.ManagePropertyValueChangeSQLs.GET_PROPERTY_REF_INFO, sArguments), false);
                    if (DsResult != null && DsResult.Tables.Count > 0 && DsResult.Tables[0].Rows.Count > 0)
                    {
                        moUtility = new CUtility(ref moBaton);
                        oDsManagePropertyValChanges = new DataSet();
                        // The schema DataSet is created once before the loop, so rows accumulate:
                        // with three references the calls see one, two and three rows, with
                        // PROCESS_IDs 1 to i and PROPERTY_VALUE set to the order id.
                        oDsManagePropertyValChanges = moUtility.GetSchemaManagePropertyValueChanges();
                        for (int i = 0; i < DsResult.Tables[0].Rows.Count; i++)
                        {
                            oDrManagePropertyValChanges = oDsManagePropertyValChanges.Tables[InputTables.INPUT_MAIN.ToString()].NewRow();
                            oDrManagePropertyValChanges[FileExplorerEnumeration.ProcessID.PROCESS_ID.ToString()] = (i + 1);
                            // Convert.ToInt32 throws on a DBNull PROPERTY_ID, which sends control
                            // to the catch.
                            oDrManagePropertyValChanges[EnumerationValue.PropertyReferenceInfoFields.PROPERTY_ID.ToString()] = Convert.ToInt32(DsResult.Tables[0].Rows[i][EnumerationValue.PropertyReferenceInfoFields.PROPERTY_ID.ToString()]);
                            oDrManagePropertyValChanges[EnumerationValue.PropertyReferenceInfoFields.PROPERTY_VALUE.ToString()] = iOrderId.ToString();
                            oDsManagePropertyValChanges.Tables[InputTables.INPUT_MAIN.ToString()].Rows.Add(oDrManagePropertyValChanges);
                            oDsManagePropertyValChanges.AcceptChanges();
                            // The loop goes on after a failure; the flag only records that at
                            // least one update failed.
                            if ((moUtility.ManagePropertyValueChanges(oDsManagePropertyValChanges) != ReturnCode.Success) && (!isEmailEnable))
                            {
                                isEmailEnable = true;
                            }
                        }
                        if (isEmailEnable == true)
                        {
                            // Returns SuccessWithNotification. The finally block commits on
                            // Success only, so the transaction is rolled back and the steps after
                            // this point do not run.
                            functionReturn = ReturnCode.SuccessWithNotification;
                            return functionReturn;
                        }
                    }
                }
                #endregion

                #region Free-up resource when project level resource booking mode is enabled or turned ON
                // A non-empty TIME_BOOKING_MODE also frees resource loading details. The (int)
                // cast unboxes the cell, so the column must hold Int32 values; a Failure result
                // returns GeneralError.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()] != DBNull.Value && oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()].ToString().Length > 0)
                {
                    if (RemoveResourceLoadingDetails(iOrderId, (int)(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.TIME_BOOKING_MODE.ToString()])) == ReturnCode.Failure) return functionReturn;
                }
                #endregion

                #region Manage Custom Propeties

                // The optional SKIP_CUSTOM_PROPERTY column set to exactly "1" skips custom
                // property saving; a missing column or any other value saves them.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Columns.Contains("SKIP_CUSTOM_PROPERTY") &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 &&
                    oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    bSkipCP = true;
                }
                else
                {
                    bSkipCP = false;
                }
                // Needs the ORDER_CUSTOM_PROPERTY table with at least one row.
                if (!bSkipCP && oDsInput.Tables.Contains(InputTables.ORDER_CUSTOM_PROPERTY.ToString()) && oDsInput.Tables[InputTables.ORDER_CUSTOM_PROPERTY.ToString()].Rows.Count > 0)
                {
                    CCustomProperties OCustomProperty = new CCustomProperties(ref moBaton);
                    DsCustomProperty = OCustomProperty.GetSchemaSaveCustomProperties();
                    arrDrTemp = null;
                    // Keeps only rows for this project, with object type PROJECT and OBJECT_ID
                    // equal to the order id; rows for other objects in the table are ignored.
                    arrDrTemp = oDsInput.Tables[InputTables.ORDER_CUSTOM_PROPERTY.ToString()].Select("OBJECT_TYPE = " + (int)CustomPropertyObjectType.PROJECT + " AND OBJECT_ID = " + iOrderId);
                    if (arrDrTemp != null && arrDrTemp.Length > 0)
                    {
                        DsResult = new DataSet();
                        // Merge copies the selected rows into a new DataSet, so they are read from
                        // its first table below.
                        DsResult.Merge(arrDrTemp);

                        drData = null;
                        // One header row with PROCESS_ID 1 identifies the project as object and
                        // type.
                        drData = DsCustomProperty.Tables[InputTables.INPUT_MAIN.ToString()].NewRow();
                        drData[InputMainTable.PROCESS_ID.ToString()] = 1;
                        drData[InputMainTable.OBJECT_ID.ToString()] = iOrderId;
                        drData[InputMainTable.OBJECT_TYPE.ToString()] = (int)CustomPropertyObjectType.PROJECT;
                        DsCustomProperty.Tables[InputTables.INPUT_MAIN.ToString()].Rows.Add(drData);

                        // Each selected row becomes a property row with the same PROCESS_ID 1,
                        // copying CHAR_FIELD, CHAR_VALUE and LOV_ID.
                        for (int i = 0; i < DsResult.Tables[0].Rows.Count; i++)
                        {
                            drData = null;
                            drData = DsCustomProperty.Tables[InputTables.INPUT_PROPERTIES.ToString()].NewRow();
                            drData[InputMainTable.PROCESS_ID.ToString()] = 1;
                            drData[InputPropertiesTable.CHAR_FIELD.ToString()] = DsResult.Tables[0].Rows[i][InputPropertiesTable.CHAR_FIELD.ToString()];
                            drData[InputPropertiesTable.CHAR_VALUE.ToString()] = DsResult.Tables[0].Rows[i][InputPropertiesTable.CHAR_VALUE.ToString()];
                            drData[InputPropertiesTable.LOV_ID.ToString()] = DsResult.Tables[0].Rows[i][InputPropertiesTable.LOV_ID.ToString()];
                            DsCustomProperty.Tables[InputTables.INPUT_PROPERTIES.ToString()].Rows.Add(drData);
                        }
                        DsCustomProperty.AcceptChanges();
                        // A save failure returns GeneralError, so the whole update is rolled back.
                        if (OCustomProperty.SaveCustomProperties(ref DsCustomProperty) != ReturnCode.Success)
                        {
                            return functionReturn;
                        }
                    }
                }
                #endregion

                #region Project Number Generation
                // Runs whenever ORDER_NO is non-empty, even when it equals the stored number.
                if (oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()] != DBNull.Value &&
                 oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString().Length > 0)
                {
                    CNumberGenerator OCNumbers = new CNumberGenerator(ref moBaton);

                    // Updates the number generation status for the project module with this order
                    // id.
                    if (OCNumbers.UpdateNumberGenerationStatus(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString(), (int)NumberGenreationModule.PROJECT, iOrderId, false) != ReturnCode.Success)
                    {
                        // A failed status update does not stop the method; the remaining steps
                        // still run.
                        functionReturn = ReturnCode.SuccessWithNotification;
                    }
                    // Marks deleted numbers for the same module; as with the status update, a
                    // failure does not stop later steps.
                    if (OCNumbers.MarkDeletedNumbers(oDsInput.Tables[InputTables.INPUT_MAIN.ToString()].Rows[0][ORDER_MASTER.ORDER_NO.ToString()].ToString(), (int)NumberGenreationModule.PROJECT) != ReturnCode.Success)
                    {
                        functionReturn = ReturnCode.SuccessWithNotification;
                    }
                }
                #endregion

                #region TOBEMODIFIED

                // Holds the ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING setting, or -1 when the
                // table or value is absent.
                int iXchangeBatchModCount = -1;
                if (oDsInput.Tables["ORDER_SETTINGS"] != null && oDsInput.Tables["ORDER_SETTINGS"].Rows.Count > 0)
                {
                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()] != DBNull.Value &&
                        oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()].ToString().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["ORDER_SETTINGS"].Rows[0][ProjectConfigurationFields.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString()].ToString(), out iXchangeBatchModCount);
                    }
                }

                // Only a value of 1 removes non-project resources; "0", an empty cell or a missing
                // table skip it.
                if (iXchangeBatchModCount == 1)
                {
                    if ((RemoveNonProjectResources(iOrderId) == ReturnCode.Failure))
                    {
                        functionReturn = ReturnCode.SuccessWithNotification;
                    }
                }

                #endregion

                #region Manage Log

                // Writes the log from the old snapshot and the collected action codes; its result
                // is not checked.
                ManageLog(oDsInput, oDsProjectOldData, sStatusCode);

                #endregion

                // Reached only when no earlier return happened; this is the only place Success is
                // set.
                functionReturn = ReturnCode.Success;

                #endregion
            }
            catch (Exception ex)
            {
                arrDrTemp = null;
                // The exception text becomes the message argument. functionReturn keeps its value,
                // so an open transaction is rolled back in the finally block.
                sArguments = new List<string>();
                sArguments.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, EnumerationValue.ProjectMessageID.PROJECT_INFO_NOT_UPDATED, sArguments), MessageType.Internal);
            }
            finally
            {
                #region Transaction
                // Commit only for an exact Success; every other value, SuccessWithNotification
                // included, takes the rollback path.
                if (functionReturn == ReturnCode.Success)
                {
                    // DBTransCode is Success only when the transaction was actually opened.
                    if (DBTransCode == ReturnCode.Success)
                    {
                        // Reset before the commit attempt so the transaction is never ended twice.
                        DBTransCode = ReturnCode.GeneralError;
                        if (oDBManager.DBTransaction(DBTransactionCode.TRANS_COMMIT) != ReturnCode.Success)
                        {
                            // A failed commit is logged and turns the result into GeneralError; no
                            // mail is sent.
                            OTools.TransactionErrorLogger("Method Name : UpdateProject" + "\t" + " Transaction Commit Failed");
                            functionReturn = ReturnCode.GeneralError;
                        }
                        else if (oMailSender != null)
                        {
                            // Mail goes out on a background task only after a successful commit;
                            // nothing awaits it.
                            Task.Factory.StartNew(() => { oMailSender.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref DsMailDetails, true, true); });
                        }
                    }
                }
                else
                {
                    // Rollback is attempted only when a transaction was opened.
                    if (DBTransCode == ReturnCode.Success)
                    {
                        DBTransCode = ReturnCode.GeneralError;
                        if (oDBManager.DBTransaction(DBTransactionCode.TRANS_ROLLBACK) != ReturnCode.Success)
                        {
                            // A failed rollback is logged and the result becomes GeneralError.
                            OTools.TransactionErrorLogger("Method Name : UpdateProject" + "\t" + " Transaction Rollback Failed");
                            functionReturn = ReturnCode.GeneralError;
                        }
                    }
                }
                // Closes the diagnosis opened at the start of the try.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                drData = null;
                DsSql = null;
                DsCustomProperty = null;
                arrDrTemp = null;
                SQL = null;
                sArguments = null;
                DsData = null;
                DsCNumbers = null;
                moUtility = null;
                sStatusCode = null;
                objDPR = null;
                DsData1 = null;
            }
                #endregion
                // Returns the value settled by the try and finally blocks: Success only after a
                // committed update.
                return functionReturn;
        }

        }
    }
