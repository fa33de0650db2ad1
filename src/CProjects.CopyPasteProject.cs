/*
 * Copies chosen configuration groups of a source project into a new project or into an existing
 * one. Each group is read from the source with its own GetProjectDetails call and reshaped into
 * input DataSets that come from schema helpers. For a new project, CreateProject runs first and
 * outside the transaction. A transaction is then opened, and a first UpdateProject call adds
 * header records whose RULE_SET_ID, ORD_SYS_ID and EMAIL_ADDRESS_ID are read back from that same
 * input set. Rules, system resources and distribution lists built from those ids go through
 * per-item Manage calls and a second UpdateProject call, and the finally block commits or rolls
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Copies the configuration of project iProjectID into a destination project. When
        /// INPUT_MAIN carries a DESTINATION_ORDER_ID the copy goes into that existing project;
        /// otherwise a new project is created first from the source's general settings. Returns
        /// Failed on any validation or step failure, and all writes after the transaction starts
        /// are committed or rolled back together.
        /// </summary>
        public CEnumerator.ReturnCode CopyPasteProject(int iProjectID, DataSet oDsInput, List<CEnumerator.Project.ProjectProperties> eProjectProperties = null)
        {
            // Destination project id. It is written as ORDER_ID, and as PROCESS_ID on every update
            // input row. It takes the parsed DESTINATION_ORDER_ID when the caller gives one, or
            // the ORDER_ID that CreateProject writes back on the create path. Every write step
            // comes after one of those two assignments, so -1 is only the value before either has
            // run.
            int iCopiedProjID = -1;
            // Source project's GENO_KEY, parsed only on the create path. It is the key for the
            // mandatory custom property check and becomes OBJECT_ID on every copied custom
            // property row. int.TryParse leaves 0 when the column is empty or not numeric. It
            // stays -1 when copying into an existing project, where no custom property rows are
            // built.
            int iCopiedGenoKey = -1;

            // Today's date at day accuracy. It is filled only in the rules pass, where each rule's
            // plan and forecast finish dates are compared against it to decide whether they are
            // copied.
            DateTime dtDate;
            // Parsed plan finish date of one source rule. Only its comparison with dtDate matters;
            // when the date is copied, the original column value is written, not this parsed
            // value.
            DateTime dBaseLineDate;
            DateTime dForecastDate;

            // Diagnosis is started at the top of the try and ended in the finally block, so every
            // call is bracketed by both triggers whichever return path it takes. The baton is
            // passed by reference, as it is to every helper object created in this method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Created only after project creation, just before the transaction starts. The finally
            // block uses it only while eStartedTrans is Successful, and that value comes from this
            // object's own StartTrans call.
            CDBManager oDBManager = null;
            // Created at the start of the try and created again before the rules pass. It supplies
            // CompileSQL for rule-set names placed in filter strings, GetDate for the rule date
            // cut-off, and the transaction error logger used when a commit or rollback fails.
            CTools oTools = null;

            // Starts as Failed and is what every early return hands back. The method therefore
            // reports success only when it reaches the assignment after the second UpdateProject
            // call, and the finally block can still turn that into Failed if the commit fails.
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.Failed;
            // Result of starting the transaction. The finally block commits or rolls back only
            // while this equals Successful. Every path that ends the transaction first sets it to
            // Failed, so the same transaction is not committed or rolled back a second time.
            CEnumerator.ReturnCode eStartedTrans = default(CEnumerator.ReturnCode);

            // Scratch list of property groups passed to GetProjectDetails. Almost every read
            // replaces it with a fresh one- or two-member list, so each call returns only the
            // tables of the group being copied. The one exception is the destination resource
            // read, which uses the caller's full list.
            var eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
            CCustomProperties oCustomProperty = null;
            // Holds the source details of whichever group is being copied. Each block assigns a
            // new DataSet before it queries, so tables read for one group are not carried into the
            // next block.
            DataSet oDsProject = null;
            // Destination-side details. It holds the full destination detail set when resources
            // are compared, and the destination's own rules when rule-set names are checked for
            // duplicates.
            DataSet oDsInputProj = null;
            // Input for CreateProject, built from GetSchemaCreateProject only on the create path.
            // CreateProject writes the new ORDER_ID back into its INPUT_MAIN row, where this
            // method reads it.
            DataSet oDsInputCreateProject = null;
            // Input for the first UpdateProject call. After that call, its ADD_RULE_SET,
            // ADD_SYSTEM and ADD_ORDER_RESOURCES_EXTERNAL rows are read again for RULE_SET_ID,
            // ORD_SYS_ID and EMAIL_ADDRESS_ID, which this method never sets itself. Its
            // ADD_TRANS_TYPE and ADD_LCS rows are read again for the codes copied into them.
            DataSet oDsInputUpdateProject = null;
            // Input for the second UpdateProject call. It is built from the same schema map once
            // the first call has produced the rule-set ids that rules and rule details need.
            DataSet oDsUpdateProject = null;
            DataSet oDsLinkedProjectDetails = null;
            DataSet oDsCustomProperties = null;
            DataSet oDsProjectDetails = null;
            // Per-item input for one trans type distribution call or trans type lifecycle call. It
            // is cloned from a schema set, so each call starts with empty tables of the right
            // shape.
            DataSet oDsTransType = null;
            DataSet oDsManageTransTypeDistList = null;
            // Copy of the source rule tables. It is taken after rule sets that already exist on an
            // existing destination have been removed, and the second pass reads rules and
            // attribute rows from it by rule-set name.
            DataSet oDsRules = null;
            // Serves first as the bulk area import input. Later it is the per-area resource input,
            // cloned from the ManageArea schema for each area that has resources.
            DataSet oDsManageArea = null;
            DataSet oDsManageAreaSchema = null;
            DataSet oDsManageSystem = null;
            DataSet oDsManageSystemSchema = null;
            DataSet oDsManageTransTypeLCS = null;
            DataSet oDsManageFileMatchingOption = null;
            DataSet oDsFileMatchingOption = null;
            DataSet oDsManageOrderLCSDistOption = null;
            DataSet oDsGetCreatedByGenoDtl = null;
            DataSet oDsResources = null;
            DataSet oDsSystemResources = null;
            DataSet oDsSystemVendors = null;
            // Distinct RULE_SET_ID values of the remaining source rules. One ADD_RULE_SET row is
            // built for each value.
            DataTable dtRuleSetDetails = null;
            DataRow oDr = null;
            DataRow rowInputProj = null;
            DataRow oDrAddRuleSet = null;
            DataRow oDrAddDetails = null;
            DataRow oDrAddRules = null;
            DataRow oDrAddRuleDetails = null;
            DataRow oDrAddCustRuleDetails = null;
            DataRow oDrAddSetting = null;
            DataRow oDrAddTransType = null;
            DataRow oDrAddSystem = null;
            DataRow oDrAddTransTypeMail = null;
            DataRow oDrAddTransTypeAuto = null;
            DataRow oDrAddFileMatching = null;
            DataRow oDrManageArea = null;
            DataRow oDrAddLCS = null;
            DataRow oDrManageSystem = null;
            DataRow oDrAddOrderDist = null;
            DataRow oDrAddOrderDistGrp = null;
            DataRow oDrAddOrderDistExt = null;
            DataRow oDrAddOrderDistLCS = null;
            DataRow[] rowsRuleSet = null;
            DataRow[] rowsRuleDetails = null;
            DataRow[] rowsRule = null;
            DataRow[] rowsCustomRule = null;
            DataRow[] rowsInputProj = null;
            DataRow[] rowsRoleExt = null;
            DataRow[] rowsProp = null;
            DataRow[] view = null;

            var strSQL = string.Empty;
            List<string> lstTemp = null;
            // Schema codes for GetSchemaUpdateProject: one slot per requested property plus two
            // extra slots. It starts empty and is sized only after the caller's property list has
            // been expanded with implied groups.
            var iUOMMap = new int[] { };
            // Single-entry map that limits the schema of the IP address update to the IP_Addresses
            // group.
            int[] iUpdateOptions = null;
            // Count of USERS_IN_GROUP rows for one login and group. It decides whether that user's
            // role is copied.
            int iRows = -1;
            // DOC_REV_SERIES_ID parsed only to test whether it is positive. The row itself
            // receives the original column value.
            int iTempID = -1;
            // 1-based serial given to each area row in table order. It becomes that area's
            // SL_NO_ORDER_AREA and its children's parent serial.
            int iSerialNO = -1;
            // Parsed START_SERIAL_NO of one transmittal type. Values of zero or less, including
            // unparsable ones, are sent as DBNull.
            long lStartSerialNo = -1;
            // Existing destination id taken from DESTINATION_ORDER_ID. Any value below 1 selects
            // the create path. Any value above 0 selects the update-only settings path and the
            // rule-set name check.
            int iReferenceSystemID = -1;
            // Source XREF_ENABLED. It is parsed only on the create path and is written only into
            // the IP address update row.
            int iXrefEnabled = -1;
            // Results of the SQL statements 301 and 302, both built for the source project. They
            // supply the role rows to add and the role rows to remove.
            DataSet oDsResDetails = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Diagnosis_Started);

                oTools = new CTools(ref moBaton);

                // A negative source id, a missing input set, or an INPUT_MAIN table without rows
                // is treated as a caller error and thrown, so the catch block records it as a
                // message.
                if (iProjectID < 0 || oDsInput is null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The exception is caught by the catch block below, which records ex.Message
                    // inside message 1. At this point nothing has been written and no transaction
                    // is open, so the finally block has nothing to roll back.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }

                // A Failed validation returns before anything is read or written. This method adds
                // no message of its own in that case.
                if (ValidateCopyPasteProject(iProjectID, oDsInput) is CEnumerator.ReturnCode.Failed)
                {
                    return eRc;
                }
                // An empty DESTINATION_ORDER_ID means "create a new project"; a value that does
                // not parse leaves iReferenceSystemID at -1 and also takes the create path.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_ORDER_ID"].ToString().Length > 0)
                {
                    // int.TryParse writes 0 to its out value when parsing fails. An unparsable id
                    // therefore gives 0, which is still below 1 and takes the create path.
                    // iCopiedProjID briefly holds that same 0 until CreateProject's id replaces
                    // it.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_ORDER_ID"].ToString(), out iReferenceSystemID);
                    // Set here so that, on the existing-destination path, every later input row is
                    // keyed by the destination id without waiting for a creation step.
                    iCopiedProjID = iReferenceSystemID;
                }

                // Everything in this block only builds the input for CreateProject; nothing is
                // written until CreateProject runs below.
                if (iReferenceSystemID < 1)
                {
                    // The first read asks only for GeneralSettings, which supplies ORDER_DETAILS.
                    // If this read fails or ORDER_DETAILS is empty, the copy stops here. Later
                    // group reads differ: a failure there only skips that group.
                    eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.GeneralSettings);

                    oCustomProperty = new CCustomProperties(ref moBaton);
                    if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) is CEnumerator.ReturnCode.Failed)
                    {
                        return eRc;
                    }

                    if (oDsProject is null || !oDsProject.Tables.Contains("ORDER_DETAILS") || oDsProject.Tables["ORDER_DETAILS"] is null || oDsProject.Tables["ORDER_DETAILS"].Rows.Count < 1)
                    {
                        // Same message text as the caller-input error above. It is added directly
                        // because no exception is thrown on this path.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), "", -1, -1, "");
                        return eRc;
                    }

                    // The source GENO_KEY is reused as the object id of the copied custom property
                    // rows, and XREF_ENABLED is carried into the later options update.
                    int.TryParse(oDsProject.Tables["ORDER_DETAILS"].Rows[0]["GENO_KEY"].ToString(), out iCopiedGenoKey);
                    int.TryParse(oDsProject.Tables["ORDER_DETAILS"].Rows[0]["XREF_ENABLED"].ToString(), out iXrefEnabled);

                    // The SKIP_CUSTOM_PROPERTY column is added when the schema lacks it. No value
                    // is assigned to it on this path, so the main create row carries DBNull in
                    // that column.
                    oDsInputCreateProject = GetSchemaCreateProject();
                    if (!oDsInputCreateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDsInputCreateProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }

                    // Created now but added to ORDER_SETTINGS only inside the Options block, and
                    // only when the source has an ORDER_SETTINGS row. Otherwise it is simply
                    // discarded.
                    oDrAddSetting = oDsInputCreateProject.Tables["ORDER_SETTINGS"].NewRow();

                    // Main CreateProject row. Every optional group below writes into it before it
                    // is added to INPUT_MAIN, and the variable is then reused for the child rows.
                    rowInputProj = oDsInputCreateProject.Tables["INPUT_MAIN"].NewRow();

                    // Every row of the CreateProject input uses PROCESS_ID 1: the main row, the
                    // settings row, the custom property rows and both status code tables.
                    rowInputProj["PROCESS_ID"] = 1;
                    // ORDER_NO, ORDER_DESCRIPTION, START_DATE and END_DATE come from the caller's
                    // INPUT_MAIN. Every other general field is taken from the source ORDER_DETAILS
                    // row.
                    rowInputProj["ORDER_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"];
                    rowInputProj["ORDER_DESCRIPTION"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_DESCRIPTION"];
                    rowInputProj["ORDER_SHORT_DESCRIPTION"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["ORDER_SHORT_DESCRIPTION"];
                    rowInputProj["REMARKS"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["REMARKS"];
                    rowInputProj["START_DATE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"];
                    rowInputProj["END_DATE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"];
                    rowInputProj["CUSTOMER"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["CUSTOMER"];
                    rowInputProj["PROJECT_MANAGER"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["PROJECT_MANAGER"];
                    rowInputProj["PM_DESIGNATION"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["PM_DESIGNATION"];
                    rowInputProj["REV_SERIES_ID"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["REV_SERIES_ID"];
                    // Progress is set rather than copied, so the new project starts at 0 percent
                    // whatever the source has reached.
                    rowInputProj["PERCENTAGE_COMPLETED_PROJ"] = 0;
                    rowInputProj["PROJECT_ENQUIRY"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["PROJECT_ENQUIRY"];
                    rowInputProj["GENO_KEY"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["GENO_KEY"];
                    // The source column ORDER_VIEW_ALL_RESOURCES feeds the input column
                    // PROJECT_VIEW_ALL_RESOURCES; the names differ between the two sets.
                    rowInputProj["PROJECT_VIEW_ALL_RESOURCES"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["ORDER_VIEW_ALL_RESOURCES"];
                    rowInputProj["CUSTOMER_NAME"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["CUSTOMER_NAME"];
                    // Taken from ORDER_DETAILS here. When Options is requested, it is overwritten
                    // from PROJECT_SETTINGS further down.
                    rowInputProj["TIME_BOOKING_LEVEL"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["TIME_BOOKING_LEVEL"];
                    rowInputProj["IS_CONFIDENTIAL"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["IS_CONFIDENTIAL"];
                    rowInputProj["BASE_CURRENCY"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["BASE_CURRENCY"];
                    rowInputProj["XCHANGE_INCOMING_TRANS_TYPE_CODE"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"];
                    // Without a property list (the default) no property group is copied, custom
                    // properties included.
                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Custom_Properties) != true)
                    {
                        // This check reads custom properties by object type Projects and the
                        // source GENO_KEY. The copy further down reads them by object type Orders
                        // and the source project id. The return code is ignored here, and only the
                        // contents of the returned set decide.
                        oCustomProperty.GetCustomProperties(CEnumerator.Objects.Projects, iCopiedGenoKey, 0, ref oDsCustomProperties);

                        if (oDsCustomProperties != null && oDsCustomProperties.Tables.Count > 0 && oDsCustomProperties.Tables[0].Rows.Count > 0)
                        {
                            // When custom properties are not copied, a mandatory, non-obsolete
                            // property on the source blocks the copy, because the new project
                            // would be created without a required value.
                            rowsRuleSet = oDsCustomProperties.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0");
                            if (rowsRuleSet.Length > 0)
                            {
                                // Message 204 is added and Failed returned before CreateProject
                                // runs, so nothing has been written yet.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 204), "", -1, -1, "");
                                return eRc;
                            }
                        }
                    }
                    // GetProjectDetails is re-queried for each property group with a fresh
                    // collated list, so oDsProject only holds the tables for the current group.
                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Options) == true)
                    {
                        // Options and GeneralSettings are requested together because MAN_HOUR_RATE
                        // below is read from the ORDER_DETAILS table of this same result, while
                        // every other field comes from PROJECT_SETTINGS.
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Options);
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.GeneralSettings);
                        oDsProject = new DataSet();
                        // A failed read here is not reported. The Options fields are left at their
                        // schema defaults and the copy continues.
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0)
                            {
                                if (oDsProject.Tables.Contains("PROJECT_SETTINGS") && oDsProject.Tables["PROJECT_SETTINGS"] != null && oDsProject.Tables["PROJECT_SETTINGS"].Rows.Count > 0)
                                {
                                    // The settings below are copied field by field from row 0 of
                                    // PROJECT_SETTINGS. Only DOC_REV_SERIES_ID is filtered before
                                    // it is copied.
                                    rowInputProj["RESTRICT_TIMELOG_FOR_PROJ_RES"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RESTRICT_TIMELOG_FOR_PROJ_RES"];
                                    rowInputProj["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"];
                                    rowInputProj["ALLOW_MULT_DOC_REV"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_MULT_DOC_REV"];
                                    rowInputProj["RETAIN_MANUALLY_ADDED_WF_RES"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RETAIN_MANUALLY_ADDED_WF_RES"];
                                    rowInputProj["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"];
                                    rowInputProj["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"];
                                    rowInputProj["RESTRICT_EDIT_RECEIVE_BACK_DATE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"];
                                    rowInputProj["AGING_DAYS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGING_DAYS"];
                                    rowInputProj["ACT_DUR_BASED_ON"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ACT_DUR_BASED_ON"];
                                    rowInputProj["ALLOW_DUPLICATE_FILE_NAME"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"];
                                    // int.TryParse gives 0 for an empty or non-numeric value, so a
                                    // DBNull series id is also skipped by the check below.
                                    int.TryParse(oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DOC_REV_SERIES_ID"].ToString(), out iTempID);
                                    // A series id of zero or less is left unset so the schema
                                    // default applies instead of an invalid reference.
                                    if (iTempID > 0)
                                    {
                                        rowInputProj["DOC_REV_SERIES_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DOC_REV_SERIES_ID"];
                                    }
                                    rowInputProj["BLOCK_MANUAL_REPLICATION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BLOCK_MANUAL_REPLICATION"];
                                    rowInputProj["IS_PACKAGE_BASED_PROGRESS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"];
                                    rowInputProj["CALC_PROGRESS_BASED_ON"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALC_PROGRESS_BASED_ON"];
                                    rowInputProj["CALENDAR_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALENDAR_ID"];
                                    rowInputProj["CURRENCY_SYMBOL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CURRENCY_SYMBOL"];
                                    rowInputProj["APPROVAL_MANDATORY_FOR_MEETING"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"];
                                    // Overwrites the TIME_BOOKING_LEVEL taken from ORDER_DETAILS
                                    // above. When Options is requested, the PROJECT_SETTINGS value
                                    // is therefore the one sent to CreateProject.
                                    rowInputProj["TIME_BOOKING_LEVEL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TIME_BOOKING_LEVEL"];
                                    rowInputProj["TIME_BOOKING_MODE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TIME_BOOKING_MODE"];
                                    rowInputProj["ALLOW_TIME_LOG"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_TIME_LOG"];
                                    rowInputProj["DECIMAL_PRECISION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DECIMAL_PRECISION"];
                                    rowInputProj["DECIMAL_PRECISION_GENERAL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DECIMAL_PRECISION_GENERAL"];
                                    rowInputProj["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"];
                                    rowInputProj["SYNCH_INHERITED_CUSTOM_PROPERTY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["SYNCH_INHERITED_CUSTOM_PROPERTY"];
                                    rowInputProj["MIN_RULE_DATE_AS_SCH_START"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MIN_RULE_DATE_AS_SCH_START"];
                                    // MAN_HOUR_RATE is the only field in this block read from
                                    // ORDER_DETAILS rather than PROJECT_SETTINGS.
                                    rowInputProj["MAN_HOUR_RATE"] = oDsProject.Tables["ORDER_DETAILS"].Rows[0]["MAN_HOUR_RATE"];
                                    rowInputProj["ENABLE_PREVIOUS_ACTUAL_VALUE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ENABLE_PREVIOUS_ACTUAL_VALUE"];
                                    rowInputProj["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"];
                                    rowInputProj["BID_INVITATION_MANDATORY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_INVITATION_MANDATORY"];
                                    rowInputProj["TENDER_RECOMMENDATION_MANDATORY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"];
                                    rowInputProj["TENDER_REMINDER_MAIL_REQUIRED"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"];
                                    rowInputProj["TENDER_REMINDER_MAIL_DAYS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_MAIL_DAYS"];
                                    rowInputProj["PROJECT_INFORMATION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["PROJECT_INFORMATION"];
                                    rowInputProj["BIDDING_INSTRUCTION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BIDDING_INSTRUCTION"];
                                    rowInputProj["BID_RECEIPT_ACKNOWLEDGEMENT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"];
                                    rowInputProj["BID_SUBMISSION_REPLY_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"];
                                    rowInputProj["TENDER_INVITATION_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"];
                                    rowInputProj["TENDER_PUBLISHING_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"];
                                    rowInputProj["TENDER_REPUBLISHING_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"];
                                    rowInputProj["TENDER_REMINDER_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"];
                                    rowInputProj["TENDER_CLOSURE_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"];
                                    rowInputProj["TENDER_OBSOLETE_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"];
                                    rowInputProj["TENDER_PO_ISSUED_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"];
                                    rowInputProj["ENABLE_PLANNED_PROGRESS_AS_ON"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ENABLE_PLANNED_PROGRESS_AS_ON"];
                                    rowInputProj["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"];
                                    rowInputProj["IS_APPROVAL_REQURIED_FOR_OVERTIME"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["IS_APPROVAL_REQURIED_FOR_OVERTIME"];
                                    rowInputProj["TIME_SHEET_OVER_TIME_APPROVER"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER"];
                                    rowInputProj["AUTO_REFORECAST_RULE_FORECAST_DATE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AUTO_REFORECAST_RULE_FORECAST_DATE"];
                                    rowInputProj["ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE"];
                                    rowInputProj["BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE"];
                                    rowInputProj["ENABLE_TIMESHEET_LOCKING"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ENABLE_TIMESHEET_LOCKING"];
                                    rowInputProj["LOCKING_INTERVAL_TYPE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["LOCKING_INTERVAL_TYPE"];
                                    rowInputProj["LOCKING_INTERVAL_VALUE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["LOCKING_INTERVAL_VALUE"];
                                    rowInputProj["ROLLUP_WBS_WEIGHTAGE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"];
                                    rowInputProj["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"];
                                    rowInputProj["LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE"];

                                    // The ORDER_SETTINGS row is added only when the source has
                                    // one, so CreateProject receives either zero or one settings
                                    // row.
                                    if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("ORDER_SETTINGS") && oDsProject.Tables["PROJECT_SETTINGS"] != null && oDsProject.Tables["ORDER_SETTINGS"].Rows.Count > 0)
                                    {
                                        oDrAddSetting["PROCESS_ID"] = 1;
                                        oDrAddSetting["ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT"];
                                        oDrAddSetting["ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT"];
                                        oDrAddSetting["ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT"];
                                        oDrAddSetting["ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT"];
                                        oDrAddSetting["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY"];
                                        oDrAddSetting["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY"];
                                        oDrAddSetting["ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE"];
                                        oDrAddSetting["ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG"];
                                        oDrAddSetting["ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING"];
                                        oDrAddSetting["BLOCK_TIMESHEET_WITHOUT_TASK"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_TASK"];
                                        oDrAddSetting["TIMESHEET_APPROVAL_LEVEL"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["TIMESHEET_APPROVAL_LEVEL"];
                                        oDrAddSetting["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"];
                                        oDrAddSetting["XCHANGE_USE_SOURCE_TRANS_NO"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"];
                                        oDrAddSetting["TIME_ZONE"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["TIME_ZONE"];
                                        oDrAddSetting["BID_EVAL_OTP_EXPIRY_DUR_MIN"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"];
                                        oDrAddSetting["RETAIN_WF_RES_ON_REV"] = oDsProject.Tables["ORDER_SETTINGS"].Rows[0]["RETAIN_WF_RES_ON_REV"];
                                        oDsInputCreateProject.Tables["ORDER_SETTINGS"].Rows.Add(oDrAddSetting);
                                    }
                                }
                            }
                        }
                    }
                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Additional_Settings) == true)
                    {
                        // Additional_Settings has no read of its own here. Its fields come from
                        // the PROJECT_SETTINGS table that an Options read returns.
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Options);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("PROJECT_SETTINGS") && oDsProject.Tables["PROJECT_SETTINGS"] != null && oDsProject.Tables["PROJECT_SETTINGS"].Rows.Count > 0)
                            {
                                rowInputProj["AGEING_DAYS_HIGH"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_HIGH"];
                                rowInputProj["AGEING_DAYS_MEDIUM"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_MEDIUM"];
                                rowInputProj["AGEING_DAYS_LOW"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_LOW"];
                                // Mail account fields, MAIL_PASSWORD included, are copied exactly
                                // as stored on the source project.
                                rowInputProj["MAIL_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_ID"];
                                rowInputProj["MAIL_PASSWORD"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_PASSWORD"];
                                rowInputProj["MAIL_GENO_KEY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_GENO_KEY"];
                                rowInputProj["DELETE_MAILS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DELETE_MAILS"];
                                rowInputProj["LINK_REPLY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["LINK_REPLY"];
                                rowInputProj["AUTO_FETCH_MAILS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AUTO_FETCH_MAILS"];
                                rowInputProj["FETCH_CORRES_AS_DRAFT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["FETCH_CORRES_AS_DRAFT"];
                                // CALENDAR_ID is taken here only when Options did not already set
                                // it, so the Options value wins when both groups are requested.
                                if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Options) != true)
                                {
                                    rowInputProj["CALENDAR_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALENDAR_ID"];
                                }
                            }
                        }
                    }
                    // The main row is added only after every optional group has written into it;
                    // rowInputProj is reused for child rows below.
                    oDsInputCreateProject.Tables["INPUT_MAIN"].Rows.Add(rowInputProj);
                    // AcceptChanges marks the main row and the settings row as unchanged. Custom
                    // property and status code rows added after this point stay in the Added
                    // state.
                    oDsInputCreateProject.AcceptChanges();

                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Custom_Properties) == true)
                    {
                        // Custom properties are read by object type Orders and the source project
                        // id, not by GENO_KEY as in the mandatory check. A failed read skips the
                        // custom property copy without a message.
                        oDsCustomProperties = new DataSet();
                        if (oCustomProperty.GetCustomProperties(CEnumerator.Objects.Orders, iProjectID, 0, ref oDsCustomProperties) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsCustomProperties != null && oDsCustomProperties.Tables.Count > 0 && oDsCustomProperties.Tables[0].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsCustomProperties.Tables[0].Rows.Count; iRow++)
                                {
                                    // LOV_TYPE "1" properties hold list-of-value selections in the
                                    // second table, joined by CHAR_ID, and each selection becomes
                                    // its own row; other types copy CHAR_VALUE directly.
                                    if (oDsCustomProperties.Tables[0].Rows[iRow]["LOV_TYPE"].ToString().Equals("1"))
                                    {
                                        if (oDsCustomProperties.Tables.Count > 1 && oDsCustomProperties.Tables[1].Rows.Count > 0)
                                        {
                                            // Selections are matched by CHAR_ID in the second
                                            // table. For example, a list property with two
                                            // selected values yields two rows with the same
                                            // CHAR_FIELD and different LOV_IDs.
                                            view = oDsCustomProperties.Tables[1].Select("CHAR_ID = " + oDsCustomProperties.Tables[0].Rows[iRow]["CHAR_ID"]);
                                            if (view != null && view.Length > 0)
                                            {
                                                for (int iCustPropRow = 0; iCustPropRow < view.Length; iCustPropRow++)
                                                {
                                                    rowInputProj = oDsInputCreateProject.Tables["ORDER_CUSTOM_PROPERTY"].NewRow();
                                                    rowInputProj["PROCESS_ID"] = 1;
                                                    // Every copied custom property row uses OBJECT_TYPE
                                                    // 10 and the source GENO_KEY as OBJECT_ID, whether
                                                    // it holds a list selection or a plain value.
                                                    rowInputProj["OBJECT_TYPE"] = 10;
                                                    rowInputProj["OBJECT_ID"] = iCopiedGenoKey;
                                                    rowInputProj["CHAR_FIELD"] = oDsCustomProperties.Tables[0].Rows[iRow]["FIELD_NAME"];
                                                    // List rows carry only LOV_ID. CHAR_VALUE is left
                                                    // unset on them.
                                                    rowInputProj["LOV_ID"] = view[iCustPropRow]["LOV_ID"];
                                                    oDsInputCreateProject.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Add(rowInputProj);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        rowInputProj = oDsInputCreateProject.Tables["ORDER_CUSTOM_PROPERTY"].NewRow();
                                        rowInputProj["PROCESS_ID"] = 1;
                                        rowInputProj["OBJECT_TYPE"] = 10;
                                        rowInputProj["OBJECT_ID"] = iCopiedGenoKey;
                                        rowInputProj["CHAR_FIELD"] = oDsCustomProperties.Tables[0].Rows[iRow]["FIELD_NAME"];
                                        // Plain rows carry CHAR_VALUE and leave LOV_ID unset, the
                                        // reverse of the list rows.
                                        rowInputProj["CHAR_VALUE"] = oDsCustomProperties.Tables[0].Rows[iRow]["CHAR_VALUE"];
                                        oDsInputCreateProject.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Add(rowInputProj);
                                    }
                                }
                            }
                        }
                    }

                    // Approval_Code copies status codes into the create input's
                    // ADD_APP_STATUS_CODE table, so it only has an effect on the create path. The
                    // separate ApprovalCode member later copies APR_REQ_CODE rows through
                    // UpdateProject on both paths.
                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Approval_Code) == true)
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Approval_Code);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("APP_CODE_DETAILS") && oDsProject.Tables["APP_CODE_DETAILS"] != null && oDsProject.Tables["APP_CODE_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["APP_CODE_DETAILS"].Rows.Count; iRow++)
                                {
                                    // One ADD_APP_STATUS_CODE row is built for each source
                                    // APP_CODE_DETAILS row, with all six descriptive fields copied
                                    // unchanged.
                                    rowInputProj = oDsInputCreateProject.Tables["ADD_APP_STATUS_CODE"].NewRow();
                                    rowInputProj["PROCESS_ID"] = 1;
                                    rowInputProj["APP_STAT_CODE"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["APP_STAT_CODE"];
                                    rowInputProj["DESCRIPTION"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["DESCRIPTION"];
                                    rowInputProj["CLIENT_CODE"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["CLIENT_CODE"];
                                    rowInputProj["PERCENTAGE_APPROVAL"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["PERCENTAGE_APPROVAL"];
                                    rowInputProj["FIRST_ANTICIPATED"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["FIRST_ANTICIPATED"];
                                    rowInputProj["REVISION_REQUIRED"] = oDsProject.Tables["APP_CODE_DETAILS"].Rows[iRow]["REVISION_REQUIRED"];
                                    oDsInputCreateProject.Tables["ADD_APP_STATUS_CODE"].Rows.Add(rowInputProj);
                                }
                            }
                        }
                    }
                    // Internal status codes are also copied only on the create path, into
                    // ADD_INT_STATUS_CODE, with PROCESS_ID 1 like the other create rows.
                    if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Internal_Status_Code) == true)
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Internal_Status_Code);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("INT_STATUS_CODE_DETAILS") && oDsProject.Tables["INT_STATUS_CODE_DETAILS"] != null && oDsProject.Tables["INT_STATUS_CODE_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["INT_STATUS_CODE_DETAILS"].Rows.Count; iRow++)
                                {
                                    rowInputProj = oDsInputCreateProject.Tables["ADD_INT_STATUS_CODE"].NewRow();
                                    rowInputProj["PROCESS_ID"] = 1;
                                    rowInputProj["INT_STATUS_CODE"] = oDsProject.Tables["INT_STATUS_CODE_DETAILS"].Rows[iRow]["INT_STATUS_CODE"];
                                    rowInputProj["INT_STATUS_DESC"] = oDsProject.Tables["INT_STATUS_CODE_DETAILS"].Rows[iRow]["INT_STATUS_DESC"];
                                    rowInputProj["REVISION_REQUIRED"] = oDsProject.Tables["INT_STATUS_CODE_DETAILS"].Rows[iRow]["REVISION_REQUIRED"];
                                    oDsInputCreateProject.Tables["ADD_INT_STATUS_CODE"].Rows.Add(rowInputProj);
                                }
                            }
                        }
                    }
                }

                // Separate test on the same condition. The input built above is sent only when no
                // existing destination was given; on the other path oDsInputCreateProject is still
                // null.
                if (iReferenceSystemID < 1)
                {
                    // CreateProject receives the source id as well as the input set. A Failed
                    // result returns before any transaction is opened, so this method has nothing
                    // to roll back.
                    if (CreateProject(oDsInputCreateProject, iProjectID) is CEnumerator.ReturnCode.Failed)
                    {
                        return eRc;
                    }
                    // CreateProject writes the new ORDER_ID back into its input set; it is also
                    // stored on the caller's oDsInput so the caller can read the created id.
                    int.TryParse(oDsInputCreateProject.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iCopiedProjID);
                    // The column is added to the caller's INPUT_MAIN when missing, and
                    // AcceptChanges is then called on the caller's set. The caller's DataSet is
                    // therefore changed in place and carries the new id afterwards.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("ORDER_ID", typeof(int));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = iCopiedProjID;
                    oDsInput.AcceptChanges();
                }
                // The transaction starts only after CreateProject, so project creation itself is
                // not rolled back by a failure in the later copy steps.
                oDBManager = new CDBManager(ref moBaton);
                // If the transaction does not start, the method returns Failed. eStartedTrans is
                // then not Successful, so the finally block neither commits nor rolls back.
                eStartedTrans = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.StartTrans);
                if (eStartedTrans is CEnumerator.ReturnCode.Failed)
                {
                    return eRc;
                }

                // IP address ranges are sent in a separate UpdateProject call, scoped to the
                // IP_Addresses schema only.
                if (eProjectProperties?.Contains(CEnumerator.Project.ProjectProperties.Options) == true)
                {
                    // The map has a single entry, so GetSchemaUpdateProject is asked for an
                    // IP-address schema only, kept apart from the main update set built later.
                    iUpdateOptions = new int[1];
                    iUpdateOptions[0] = (int)CEnumerator.Project.ProjectProperties.IP_Addresses;

                    oDsInputUpdateProject = GetSchemaUpdateProject(iUpdateOptions);
                    if (!oDsInputUpdateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDsInputUpdateProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }

                    oDr = oDsInputUpdateProject.Tables["INPUT_MAIN"].NewRow();

                    // In update inputs PROCESS_ID is the destination id on every row, whereas the
                    // create input used 1.
                    oDr["PROCESS_ID"] = iCopiedProjID;
                    oDr["ORDER_ID"] = iCopiedProjID;
                    // On the existing-destination path iXrefEnabled was never parsed, so -1 is
                    // written here.
                    oDr["XREF_ENABLED"] = iXrefEnabled;
                    // SKIP_CUSTOM_PROPERTY is set to 1 in the main row of every update input this
                    // method builds.
                    oDr["SKIP_CUSTOM_PROPERTY"] = 1;
                    oDsInputUpdateProject.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                    eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.IP_Addresses);

                    oDsProjectDetails = new DataSet();
                    // IP ranges are always read from the source. A failed or empty read still
                    // sends this update, with the main row only.
                    if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProjectDetails, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                    {
                        if (oDsProjectDetails != null && oDsProjectDetails.Tables.Count > 0 && oDsProjectDetails.Tables.Contains("ORDER_IP_ADDRESS_DTLS") && oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"] != null && oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows.Count > 0)
                        {
                            for (int iRow = 0; iRow < oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows.Count; iRow++)
                            {
                                oDr = oDsInputUpdateProject.Tables["ADD_IP_ADDRESS"].NewRow();
                                oDr["PROCESS_ID"] = iCopiedProjID;
                                // Each IP field is converted to a string, so a DBNull source value
                                // becomes an empty string.
                                oDr["IP_ADDRESS_TYPE"] = oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows[iRow]["IP_ADDRESS_TYPE"].ToString();
                                oDr["IP_ADDRESS_START"] = oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows[iRow]["IP_ADDRESS_START"].ToString();
                                oDr["IP_ADDRESS_END"] = oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows[iRow]["IP_ADDRESS_END"].ToString();
                                oDr["DESCRIPTION"] = oDsProjectDetails.Tables["ORDER_IP_ADDRESS_DTLS"].Rows[iRow]["DESCRIPTION"].ToString();
                                oDsInputUpdateProject.Tables["ADD_IP_ADDRESS"].Rows.Add(oDr);
                            }
                        }
                    }

                    // This UpdateProject call runs inside the transaction. A failure in any later
                    // step therefore rolls it back together with the rest.
                    if (UpdateProject(oDsInputUpdateProject) is CEnumerator.ReturnCode.Failed)
                    {
                        return eRc;
                    }
                    // The set is emptied here. It is rebuilt from the full schema map below, since
                    // this block runs only when a property list is present.
                    oDsInputUpdateProject = new DataSet();
                }

                // With no property list, the Options IP step above has not run either. Only
                // project creation happens, or nothing at all for an existing destination, before
                // the method reaches success and commits.
                if (eProjectProperties != null)
                {
                    // A newly created project always records a reference back to its source
                    // through the CopyDetails group.
                    if (iReferenceSystemID < 1 && !eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.CopyDetails))
                    {
                        // Adding to eProjectProperties changes the caller's list, because the same
                        // list object is used here. The caller will see CopyDetails and any
                        // implied groups added below.
                        eProjectProperties.Add(CEnumerator.Project.ProjectProperties.CopyDetails);
                    }
                    // Options implies type list, file matching and document number templates;
                    // Transmittal implies transmittal type settings and, with lifecycle settings,
                    // the status distribution options.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Options))
                    {
                        if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TypeList))
                        {
                            eProjectProperties.Add(CEnumerator.Project.ProjectProperties.TypeList);
                        }
                        if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.FileMatchingOptionSettings))
                        {
                            eProjectProperties.Add(CEnumerator.Project.ProjectProperties.FileMatchingOptionSettings);
                        }
                        if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.DocumentNumberTemplateList))
                        {
                            eProjectProperties.Add(CEnumerator.Project.ProjectProperties.DocumentNumberTemplateList);
                        }
                    }

                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Transmittal))
                    {
                        if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransmittalTypeSettings))
                        {
                            eProjectProperties.Add(CEnumerator.Project.ProjectProperties.TransmittalTypeSettings);
                        }
                        // LCSDistOptionSettings is implied by Transmittal only when
                        // LifecycleSettings is requested as well.
                        if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LCSDistOptionSettings) && eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LifecycleSettings))
                        {
                            eProjectProperties.Add(CEnumerator.Project.ProjectProperties.LCSDistOptionSettings);
                        }
                    }

                    // LifecycleSettings implies OrderLifecycleDistSettings whether or not
                    // Transmittal is requested.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LifecycleSettings)
                        && !eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderLifecycleDistSettings))
                    {
                        eProjectProperties.Add(CEnumerator.Project.ProjectProperties.OrderLifecycleDistSettings);
                    }

                    // The schema map has two extra slots beyond the property list: one for
                    // Custom_Properties when systems are copied, one for OrderWBS when resources
                    // are copied. Unused slots stay 0.
                    iUOMMap = new int[eProjectProperties.Count + 2];

                    for (int index = 0; index < eProjectProperties.Count; index++)
                    {
                        // Additional_Settings maps to schema code 34, and both resource kinds
                        // share code 2, written only once so the schema is not requested twice.
                        // For example, OrderResources at index 3 and Extended_Resources at index 5
                        // give 2 at index 3 and 0 at index 5.
                        if (eProjectProperties[index] is CEnumerator.Project.ProjectProperties.Additional_Settings)
                        {
                            iUOMMap[index] = 34;
                        }
                        else if (eProjectProperties[index] is CEnumerator.Project.ProjectProperties.OrderResources)
                        {
                            if (!iUOMMap.Contains(2))
                            {
                                iUOMMap[index] = 2;
                            }
                        }
                        else if (eProjectProperties[index] is CEnumerator.Project.ProjectProperties.Extended_Resources)
                        {
                            if (!iUOMMap.Contains(2))
                            {
                                iUOMMap[index] = 2;
                            }
                        }
                        else
                        {
                            // Every other group is written as its integer enum value, so the codes
                            // in the map follow the enum's numbering apart from the special cases
                            // above.
                            iUOMMap[index] = (int)eProjectProperties[index];
                        }
                    }

                    if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Custom_Properties) && eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.SystemList))
                    {
                        // Slot Count receives Custom_Properties when systems are copied without
                        // custom properties, so that code is still requested from
                        // GetSchemaUpdateProject.
                        iUOMMap[eProjectProperties.Count] = (int)CEnumerator.Project.ProjectProperties.Custom_Properties;
                    }

                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderResources) && !iUOMMap.Contains(3))
                    {
                        // The last slot receives OrderWBS when resources are copied and no slot
                        // already holds 3.
                        iUOMMap[eProjectProperties.Count + 1] = (int)CEnumerator.Project.ProjectProperties.OrderWBS;
                    }

                    // The same map builds the second update set later, so both update sets come
                    // from one set of codes.
                    oDsInputUpdateProject = GetSchemaUpdateProject(iUOMMap);
                    if (!oDsInputUpdateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDsInputUpdateProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }

                    // Main row of the first update. For a new project it carries only the ids and
                    // the skip flag; for an existing destination, the settings below are written
                    // into it.
                    oDr = oDsInputUpdateProject.Tables["INPUT_MAIN"].NewRow();

                    oDr["PROCESS_ID"] = iCopiedProjID;
                    oDr["ORDER_ID"] = iCopiedProjID;
                    if (oDsInputUpdateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDr["SKIP_CUSTOM_PROPERTY"] = 1;
                    }

                    // For an existing destination the settings are applied through this update
                    // row, since no CreateProject input was built.
                    if (iReferenceSystemID > 0)
                    {
                        // The existing-destination copy of Options writes fewer fields than the
                        // create path. It leaves out the ORDER_SETTINGS row, MAN_HOUR_RATE and the
                        // fields from ENABLE_PLANNED_PROGRESS_AS_ON onward, and copies
                        // ROLE_MANDATORY_FOR_TIMESHEET, which the create path does not.
                        if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Options))
                        {
                            eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                            eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Options);
                            oDsProject = new DataSet();
                            // Only Options is requested here, since no ORDER_DETAILS field is read
                            // on this path. A failed read leaves these fields unset without a
                            // message.
                            if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                            {
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("PROJECT_SETTINGS") && oDsProject.Tables["PROJECT_SETTINGS"] != null && oDsProject.Tables["PROJECT_SETTINGS"].Rows.Count > 0)
                                {
                                    oDr["RESTRICT_TIMELOG_FOR_PROJ_RES"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RESTRICT_TIMELOG_FOR_PROJ_RES"];
                                    oDr["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"];
                                    oDr["ALLOW_MULT_DOC_REV"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_MULT_DOC_REV"];
                                    oDr["RETAIN_MANUALLY_ADDED_WF_RES"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RETAIN_MANUALLY_ADDED_WF_RES"];
                                    oDr["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"];
                                    oDr["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"];
                                    oDr["RESTRICT_EDIT_RECEIVE_BACK_DATE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"];
                                    oDr["AGING_DAYS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGING_DAYS"];
                                    oDr["ACT_DUR_BASED_ON"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ACT_DUR_BASED_ON"];
                                    oDr["ALLOW_DUPLICATE_FILE_NAME"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"];
                                    // Same rule as on the create path: a series id that is not
                                    // positive, empty or non-numeric is left unset.
                                    int.TryParse(oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DOC_REV_SERIES_ID"].ToString(), out iTempID);
                                    if (iTempID > 0)
                                    {
                                        oDr["DOC_REV_SERIES_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DOC_REV_SERIES_ID"];
                                    }
                                    oDr["BLOCK_MANUAL_REPLICATION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BLOCK_MANUAL_REPLICATION"];
                                    oDr["IS_PACKAGE_BASED_PROGRESS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"];
                                    oDr["CALC_PROGRESS_BASED_ON"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALC_PROGRESS_BASED_ON"];
                                    oDr["CALENDAR_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALENDAR_ID"];
                                    oDr["CURRENCY_SYMBOL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CURRENCY_SYMBOL"];
                                    oDr["APPROVAL_MANDATORY_FOR_MEETING"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"];
                                    oDr["TIME_BOOKING_LEVEL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TIME_BOOKING_LEVEL"];
                                    oDr["TIME_BOOKING_MODE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TIME_BOOKING_MODE"];
                                    oDr["ALLOW_TIME_LOG"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_TIME_LOG"];
                                    oDr["DECIMAL_PRECISION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DECIMAL_PRECISION"];
                                    oDr["DECIMAL_PRECISION_GENERAL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DECIMAL_PRECISION_GENERAL"];
                                    oDr["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"];
                                    oDr["SYNCH_INHERITED_CUSTOM_PROPERTY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["SYNCH_INHERITED_CUSTOM_PROPERTY"];
                                    oDr["MIN_RULE_DATE_AS_SCH_START"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MIN_RULE_DATE_AS_SCH_START"];
                                    oDr["ENABLE_PREVIOUS_ACTUAL_VALUE"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ENABLE_PREVIOUS_ACTUAL_VALUE"];
                                    oDr["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"];
                                    oDr["BID_INVITATION_MANDATORY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_INVITATION_MANDATORY"];
                                    oDr["TENDER_RECOMMENDATION_MANDATORY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"];
                                    oDr["TENDER_REMINDER_MAIL_REQUIRED"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"];
                                    oDr["TENDER_REMINDER_MAIL_DAYS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_MAIL_DAYS"];
                                    oDr["PROJECT_INFORMATION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["PROJECT_INFORMATION"];
                                    oDr["BIDDING_INSTRUCTION"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BIDDING_INSTRUCTION"];
                                    oDr["BID_RECEIPT_ACKNOWLEDGEMENT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"];
                                    oDr["BID_SUBMISSION_REPLY_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"];
                                    oDr["TENDER_INVITATION_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"];
                                    oDr["TENDER_PUBLISHING_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"];
                                    oDr["TENDER_REPUBLISHING_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"];
                                    oDr["TENDER_REMINDER_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"];
                                    oDr["TENDER_CLOSURE_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"];
                                    oDr["TENDER_OBSOLETE_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"];
                                    oDr["TENDER_PO_ISSUED_TEMPLATE_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"];
                                    oDr["ROLE_MANDATORY_FOR_TIMESHEET"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"];
                                }
                            }
                        }

                        // Additional_Settings fields again come from PROJECT_SETTINGS of an
                        // Options read, now written into the update row for the existing
                        // destination.
                        if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Additional_Settings))
                        {
                            eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                            eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Options);
                            oDsProject = new DataSet();
                            if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                            {
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("PROJECT_SETTINGS") && oDsProject.Tables["PROJECT_SETTINGS"] != null && oDsProject.Tables["PROJECT_SETTINGS"].Rows.Count > 0)
                                {
                                    oDr["AGEING_DAYS_HIGH"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_HIGH"];
                                    oDr["AGEING_DAYS_MEDIUM"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_MEDIUM"];
                                    oDr["AGEING_DAYS_LOW"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AGEING_DAYS_LOW"];
                                    oDr["MAIL_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_ID"];
                                    oDr["MAIL_PASSWORD"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_PASSWORD"];
                                    oDr["MAIL_GENO_KEY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["MAIL_GENO_KEY"];
                                    oDr["DELETE_MAILS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["DELETE_MAILS"];
                                    oDr["LINK_REPLY"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["LINK_REPLY"];
                                    oDr["AUTO_FETCH_MAILS"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["AUTO_FETCH_MAILS"];
                                    oDr["FETCH_CORRES_AS_DRAFT"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["FETCH_CORRES_AS_DRAFT"];
                                    // CALENDAR_ID follows the same precedence as on the create
                                    // path: the Options value is kept when both groups are
                                    // requested.
                                    if (!eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Options))
                                    {
                                        oDr["CALENDAR_ID"] = oDsProject.Tables["PROJECT_SETTINGS"].Rows[0]["CALENDAR_ID"];
                                    }
                                }
                            }
                        }
                    }
                    // The main row is added after both optional blocks, on either path.
                    // AcceptChanges then marks it unchanged before any child rows are added.
                    oDsInputUpdateProject.Tables["INPUT_MAIN"].Rows.Add(oDr);
                    oDsInputUpdateProject.AcceptChanges();

                    // Areas are not sent through the update set. They are written at once by
                    // BulkImportArea inside the transaction, so they exist before the first
                    // UpdateProject call.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.AREA_SETTINGS))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.AREA_SETTINGS);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("AREA_DETAILS") && oDsProject.Tables["AREA_DETAILS"] != null && oDsProject.Tables["AREA_DETAILS"].Rows.Count > 0)
                            {
                                // Areas are renumbered 1..n by row order, and each child's parent
                                // link is rewritten to the parent's new serial so the bulk import
                                // can rebuild the tree without the source ids. For example, area
                                // row 2 with ORD_AREA_ID 40 gets serial 2, and every row whose
                                // PARENT_ORD_AREA_ID is 40 gets parent serial 2.
                                if (!oDsProject.Tables["AREA_DETAILS"].Columns.Contains("SL_NO_ORDER_AREA"))
                                {
                                    // The serial columns are added only to the in-memory result.
                                    // They carry the new numbering into the import rows built
                                    // below.
                                    oDsProject.Tables["AREA_DETAILS"].Columns.Add("SL_NO_ORDER_AREA", typeof(int));
                                }
                                if (!oDsProject.Tables["AREA_DETAILS"].Columns.Contains("PARENT_SL_NO_ORDER_AREA"))
                                {
                                    oDsProject.Tables["AREA_DETAILS"].Columns.Add("PARENT_SL_NO_ORDER_AREA", typeof(int));
                                }
                                // Each row's children get their parent serial when that row's turn
                                // comes, so the result does not depend on whether a parent is
                                // listed before or after its children. A row whose parent is not
                                // in the table keeps DBNull as its parent serial.
                                for (int iRow = 0; iRow < oDsProject.Tables["AREA_DETAILS"].Rows.Count; iRow++)
                                {
                                    iSerialNO = iRow + 1;
                                    oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["SL_NO_ORDER_AREA"] = iSerialNO;
                                    // The filter compares PARENT_ORD_AREA_ID numerically with this
                                    // row's ORD_AREA_ID, which is placed into the expression as
                                    // text.
                                    rowsInputProj = oDsProject.Tables["AREA_DETAILS"].Select("PARENT_ORD_AREA_ID = " + oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["ORD_AREA_ID"]);
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        // ForEach runs immediately, so the lambda uses the current
                                        // iSerialNO rather than a later value.
                                        rowsInputProj.ToList().ForEach(r => r.SetField("PARENT_SL_NO_ORDER_AREA", iSerialNO));
                                    }
                                }
                                oDsProject.AcceptChanges();
                                // The bulk import input has one INPUT_MAIN row keyed by the
                                // destination id and one INPUT_AREA_DTL row per source area, in
                                // the same order as the serials.
                                oDsManageArea = GetSchemaBulkImportArea();
                                oDrManageArea = oDsManageArea.Tables["INPUT_MAIN"].NewRow();
                                oDrManageArea["PROCESS_ID"] = iCopiedProjID;
                                oDrManageArea["ORDER_ID"] = iCopiedProjID;
                                oDsManageArea.Tables["INPUT_MAIN"].Rows.Add(oDrManageArea);
                                for (int iRow = 0; iRow < oDsProject.Tables["AREA_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDrManageArea = oDsManageArea.Tables["INPUT_AREA_DTL"].NewRow();
                                    oDrManageArea["PROCESS_ID"] = iCopiedProjID;
                                    oDrManageArea["SL_NO_ORDER_AREA"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["SL_NO_ORDER_AREA"];
                                    oDrManageArea["PARENT_SL_NO_ORDER_AREA"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["PARENT_SL_NO_ORDER_AREA"];
                                    oDrManageArea["AREA_CODE"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["AREA_CODE"];
                                    oDrManageArea["AREA_DESCRIPTION"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["AREA_DESCRIPTION"];
                                    oDrManageArea["FILTER_TASK_RES_AREA"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["FILTER_TASK_RES_AREA"];
                                    oDrManageArea["WF_TEAM_ID"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["WF_TEAM_ID"];
                                    oDrManageArea["WEIGHTAGE"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["WEIGHTAGE"];
                                    oDsManageArea.Tables["INPUT_AREA_DTL"].Rows.Add(oDrManageArea);
                                }
                                oDsManageArea.AcceptChanges();
                                // A failed import returns Failed, and the finally block rolls back
                                // everything written since the transaction started, including the
                                // IP update.
                                if (BulkImportArea(oDsManageArea) is CEnumerator.ReturnCode.Failed)
                                {
                                    return eRc;
                                }
                            }
                        }

                    }

                    // Boards go into the first update set with NEXT_SERIAL_NO and IS_DEFAULT taken
                    // from the source as they are.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.BoardsSettings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.BoardsSettings);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("BOARDS_DETAILS") && oDsProject.Tables["BOARDS_DETAILS"] != null && oDsProject.Tables["BOARDS_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["BOARDS_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_MOM_BOARD"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["BOARD_CODE"] = oDsProject.Tables["BOARDS_DETAILS"].Rows[iRow]["BOARD_CODE"];
                                    oDr["NEXT_SERIAL_NO"] = oDsProject.Tables["BOARDS_DETAILS"].Rows[iRow]["NEXT_SERIAL_NO"];
                                    oDr["IS_DEFAULT"] = oDsProject.Tables["BOARDS_DETAILS"].Rows[iRow]["IS_DEFAULT"];
                                    oDsInputUpdateProject.Tables["ADD_MOM_BOARD"].Rows.Add(oDr);
                                }
                            }
                        }

                    }
                    // Logins that have the view-resources setting on the source are added to the
                    // destination by login name only.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.VIEW_CURRENT_USER_PROJ_RES))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.VIEW_CURRENT_USER_PROJ_RES);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("VIEW_RESOURCES_DETAILS") && oDsProject.Tables["VIEW_RESOURCES_DETAILS"] != null && oDsProject.Tables["VIEW_RESOURCES_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["VIEW_RESOURCES_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_ORDER_VIEW_RESOURCES"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["LOGIN_NAME"] = oDsProject.Tables["VIEW_RESOURCES_DETAILS"].Rows[iRow]["LOGIN_NAME"];
                                    oDsInputUpdateProject.Tables["ADD_ORDER_VIEW_RESOURCES"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Document templates are linked by TEMPLATE_ID alone; no other template fields
                    // are copied.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.DocumentTemplatesSettings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.DocumentTemplatesSettings);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TEMPLATE_DETAILS") && oDsProject.Tables["TEMPLATE_DETAILS"] != null && oDsProject.Tables["TEMPLATE_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["TEMPLATE_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_DOC_TEMPLATES"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["TEMPLATE_ID"] = oDsProject.Tables["TEMPLATE_DETAILS"].Rows[iRow]["TEMPLATE_ID"];
                                    oDsInputUpdateProject.Tables["ADD_DOC_TEMPLATES"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Resources are compared between source and destination. Unlike the other
                    // groups, a failed or empty read on either side returns Failed and rolls back.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderResources))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.OrderResources);

                        oDsProject = new DataSet();
                        oDsResDetails = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) is CEnumerator.ReturnCode.Failed)
                        {
                            return eRc;
                        }

                        // A missing resource list on either the source or the destination aborts
                        // the whole copy, unlike the other groups, which are skipped when empty.
                        if (oDsProject is null || oDsProject.Tables.Count < 1 || !oDsProject.Tables.Contains("ORDER_RESOURCES") || oDsProject.Tables["ORDER_RESOURCES"] is null || oDsProject.Tables["ORDER_RESOURCES"].Rows.Count < 1)
                        {
                            return eRc;
                        }

                        // The destination is read with the full, already expanded property list
                        // rather than a single-group list. Only its ORDER_RESOURCES table is used,
                        // and it must have at least one row.
                        if (GetProjectDetails(iCopiedProjID, moBaton.msLoginName, ref oDsInputProj, eProjectProperties) is CEnumerator.ReturnCode.Failed)
                        {
                            return eRc;
                        }

                        if (oDsInputProj is null || oDsInputProj.Tables.Count < 1 || !oDsInputProj.Tables.Contains("ORDER_RESOURCES") || oDsInputProj.Tables["ORDER_RESOURCES"] is null || oDsInputProj.Tables["ORDER_RESOURCES"].Rows.Count < 1)
                        {
                            return eRc;
                        }

                        lstTemp = new List<string>();
                        lstTemp.Add(iProjectID.ToString());
                        // SQL 301 is built for the source project id. Its rows supply LOGIN_NAME,
                        // USER_GROUP_ID and BUDGETED_DURATION for the role rows.
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 301, lstTemp);

                        oDsResDetails = oDBManager.GetData(strSQL);
                        for (int i = 0; i < oDsProject.Tables["ORDER_RESOURCES"].Rows.Count; i++)
                        {
                            // A source user who is already an active resource on the destination
                            // is updated; a user who is not there is added only if not disabled in
                            // the source.
                            rowsInputProj = oDsInputProj.Tables["ORDER_RESOURCES"].Select("LOGIN_NAME ='" + oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"] + "' AND USERDISABLED = 0 ");
                            if (rowsInputProj != null && rowsInputProj.Length > 0)
                            {
                                oDr = oDsInputUpdateProject.Tables["UPDATE_ORDER_RESOURCES"].NewRow();
                                oDr["PROCESS_ID"] = iCopiedProjID;
                                oDr["LOGIN_NAME"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"];
                                oDr["EDIT_WBS"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_WBS"];
                                oDr["ALLOW_TIMELOG"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["ALLOW_TIMELOG"];
                                oDr["POSITION_CODE"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["POSITION_CODE"];
                                oDr["MAIL_FETCH_ON"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["MAIL_FETCH_ON"];
                                // The source column B_DURATION_ORG feeds BUDGETED_DURATION in both
                                // the update rows and the add rows.
                                oDr["BUDGETED_DURATION"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["B_DURATION_ORG"];
                                oDr["EDIT_PROJECT"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_PROJECT"];
                                oDr["CALENDAR_ID"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["CALENDAR_ID"];
                                oDr["COST_PER_HOUR"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["COST_PER_HOUR"];
                                oDr["EDIT_CST_BUDGET"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_BUDGET"];
                                oDr["EDIT_CST_CMTMNT"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CMTMNT"];
                                oDr["EDIT_CST_CHG_ORD"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CHG_ORD"];
                                oDr["APPR_REJ_CST_CHG_ORD"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["APPR_REJ_CST_CHG_ORD"];
                                oDr["EDIT_CST_CR"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CR"];
                                oDr["VIEW_CST"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["VIEW_CST"];
                                oDsInputUpdateProject.Tables["UPDATE_ORDER_RESOURCES"].Rows.Add(oDr);
                            }
                            else if (oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["USERDISABLED"].ToString().Equals("0"))
                            {
                                oDr = oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES"].NewRow();
                                oDr["PROCESS_ID"] = iCopiedProjID;
                                oDr["LOGIN_NAME"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["LOGIN_NAME"];
                                oDr["EDIT_WBS"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_WBS"];
                                oDr["ALLOW_TIMELOG"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["ALLOW_TIMELOG"];
                                oDr["POSITION_CODE"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["POSITION_CODE"];
                                oDr["MAIL_FETCH_ON"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["MAIL_FETCH_ON"];
                                oDr["BUDGETED_DURATION"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["B_DURATION_ORG"];
                                oDr["EDIT_PROJECT"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_PROJECT"];
                                oDr["CALENDAR_ID"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["CALENDAR_ID"];
                                oDr["COST_PER_HOUR"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["COST_PER_HOUR"];
                                oDr["EDIT_CST_BUDGET"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_BUDGET"];
                                oDr["EDIT_CST_CMTMNT"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CMTMNT"];
                                oDr["EDIT_CST_CHG_ORD"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CHG_ORD"];
                                oDr["APPR_REJ_CST_CHG_ORD"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["APPR_REJ_CST_CHG_ORD"];
                                oDr["EDIT_CST_CR"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["EDIT_CST_CR"];
                                oDr["VIEW_CST"] = oDsProject.Tables["ORDER_RESOURCES"].Rows[i]["VIEW_CST"];
                                oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES"].Rows.Add(oDr);
                            }
                        }
                        // Role rows are built only when the schema map produced an ADD_USER_ROLE
                        // table.
                        if (oDsInputUpdateProject.Tables.Contains("ADD_USER_ROLE"))
                        {
                            if (oDsResDetails != null && oDsResDetails.Tables.Count > 0 && oDsResDetails.Tables[0].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsResDetails.Tables[0].Rows.Count; iRow++)
                                {
                                    oDsGetCreatedByGenoDtl = new DataSet();
                                    // The parameter set matches USERS_IN_GROUP on the login as a
                                    // string and on GROUP_CODE as a long, taken from the role
                                    // row's USER_GROUP_ID.
                                    CSQLManager.MakeParm(ref oDsGetCreatedByGenoDtl, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oDsResDetails.Tables[0].Rows[iRow]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDsGetCreatedByGenoDtl, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Long, oDsResDetails.Tables[0].Rows[iRow]["USER_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // A role is copied only while the user still belongs to that
                                    // group.
                                    iRows = oDBManager.GetRowCount("USERS_IN_GROUP", "GROUP_CODE", oDsGetCreatedByGenoDtl);
                                    // Example: a login no longer in that group gives a count of 0,
                                    // so its role row is not built.
                                    if (iRows > 0)
                                    {
                                        oDr = oDsInputUpdateProject.Tables["ADD_USER_ROLE"].NewRow();
                                        oDr["PROCESS_ID"] = iCopiedProjID;
                                        oDr["LOGIN_NAME"] = oDsResDetails.Tables[0].Rows[iRow]["LOGIN_NAME"];
                                        oDr["USER_GROUP_ID"] = oDsResDetails.Tables[0].Rows[iRow]["USER_GROUP_ID"];
                                        oDr["BUDGETED_DURATION"] = oDsResDetails.Tables[0].Rows[iRow]["BUDGETED_DURATION"];
                                        oDsInputUpdateProject.Tables["ADD_USER_ROLE"].Rows.Add(oDr);
                                    }
                                }
                            }
                        }
                        lstTemp = new List<string>();
                        oDsResDetails = new DataSet();
                        lstTemp.Add(iProjectID.ToString());
                        // SQL 302 is also built for the source project id. Each returned row
                        // becomes a REMOVE_USER_ROLE row for the destination, carrying its login
                        // and group.
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 302, lstTemp);

                        oDsResDetails = oDBManager.GetData(strSQL);
                        // Removal rows are built only when the schema map produced a
                        // REMOVE_USER_ROLE table.
                        if (oDsInputUpdateProject.Tables.Contains("REMOVE_USER_ROLE"))
                        {
                            if (oDsResDetails != null && oDsResDetails.Tables.Count > 0 && oDsResDetails.Tables[0].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsResDetails.Tables[0].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["REMOVE_USER_ROLE"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["LOGIN_NAME"] = oDsResDetails.Tables[0].Rows[iRow]["LOGIN_NAME"];
                                    oDr["USER_GROUP_ID"] = oDsResDetails.Tables[0].Rows[iRow]["USER_GROUP_ID"];
                                    oDsInputUpdateProject.Tables["REMOVE_USER_ROLE"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Rules))
                    {

                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Rules);

                        oDsProject = new DataSet();
                        // The source rules are read once. If the read fails or returns no
                        // RULE_DETAILS rows, no rule sets are added and oDsRules stays null, which
                        // later skips the whole rules pass.
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("RULE_DETAILS") && oDsProject.Tables["RULE_DETAILS"] != null && oDsProject.Tables["RULE_DETAILS"].Rows.Count > 0)
                            {
                                // When copying into an existing project, rule sets whose name
                                // already exists there are dropped so they are not duplicated.
                                if (iReferenceSystemID > 0)
                                {
                                    eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                                    eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Rules);
                                    oDsInputProj = new DataSet();
                                    // The destination's existing rules are read by
                                    // iReferenceSystemID, the id the caller gave.
                                    if (GetProjectDetails(iReferenceSystemID, moBaton.msLoginName, ref oDsInputProj, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                                    {
                                        if (oDsInputProj != null && oDsInputProj.Tables.Count > 0 && oDsInputProj.Tables.Contains("RULE_DETAILS") && oDsInputProj.Tables["RULE_DETAILS"] != null && oDsInputProj.Tables["RULE_DETAILS"].Rows.Count > 0)
                                        {
                                            for (int iRow = 0; iRow < oDsInputProj.Tables["RULE_DETAILS"].Rows.Count; iRow++)
                                            {
                                                // Each destination rule-set name goes through
                                                // CompileSQL before it is placed in the quoted
                                                // filter. Every source row carrying that name is
                                                // removed, so the whole rule set and all of its
                                                // rules are dropped.
                                                rowsRuleSet = oDsProject.Tables["RULE_DETAILS"].Select("RULE_SET_NAME ='" + oTools.CompileSQL(oDsInputProj.Tables["RULE_DETAILS"].Rows[iRow]["RULE_SET_NAME"].ToString()) + "'");
                                                if (rowsRuleSet != null && rowsRuleSet.Length > 0)
                                                {
                                                    rowsRuleSet.ToList().ForEach(r => oDsProject.Tables["RULE_DETAILS"].Rows.Remove(r));
                                                }
                                            }
                                        }
                                    }
                                }
                                oDsProject.AcceptChanges();
                                oDsRules = new DataSet();

                                dtRuleSetDetails = new DataTable();
                                // The unfiltered copy keeps all rule rows for the second pass,
                                // which attaches rules to the rule-set ids created by the first
                                // UpdateProject call.
                                oDsRules = oDsProject.Copy();
                                // The copy is taken after the name-based removal, so a dropped
                                // rule set adds no rules in the second pass either.
                                oDsRules.AcceptChanges();
                                oDsProject.Tables["RULE_DETAILS"].DefaultView.Sort = "RULE_SET_ID ASC";
                                // One rule set is created per distinct RULE_SET_ID, taking its
                                // header fields from the first matching rule row.
                                dtRuleSetDetails = oDsProject.Tables["RULE_DETAILS"].DefaultView.ToTable(true, new string[] { "RULE_SET_ID" });
                                dtRuleSetDetails.AcceptChanges();
                                if (dtRuleSetDetails != null && dtRuleSetDetails.Rows.Count > 0)
                                {
                                    // Example: rule rows with RULE_SET_ID 7, 7 and 3 give a sorted
                                    // distinct table of 3 and 7, and so two ADD_RULE_SET rows in
                                    // that order.
                                    for (int iRow = 0; iRow < dtRuleSetDetails.Rows.Count; iRow++)
                                    {
                                        // Rule rows for the set are selected by numeric
                                        // RULE_SET_ID. Only the first row's header fields are used
                                        // for the new rule set.
                                        rowsRuleDetails = oDsProject.Tables["RULE_DETAILS"].Select("RULE_SET_ID = " + dtRuleSetDetails.Rows[iRow]["RULE_SET_ID"]);
                                        if (rowsRuleDetails != null && rowsRuleDetails.Length > 0)
                                        {
                                            oDrAddRuleSet = oDsInputUpdateProject.Tables["ADD_RULE_SET"].NewRow();
                                            oDrAddRuleSet["PROCESS_ID"] = iCopiedProjID;
                                            oDrAddRuleSet["RULE_SET_NAME"] = rowsRuleDetails[0]["RULE_SET_NAME"];
                                            oDrAddRuleSet["TASK_LINK_CRITERIA_DISPLAY"] = rowsRuleDetails[0]["TASK_LINK_CRITERIA_DISPLAY"];
                                            oDrAddRuleSet["TASK_LINK_CRITERIA"] = rowsRuleDetails[0]["TASK_LINK_CRITERIA"];
                                            oDrAddRuleSet["RULE_SET_TYPE"] = rowsRuleDetails[0]["RULE_SET_TYPE"];
                                            oDrAddRuleSet["PROGRESS_VALUE_TYPE"] = rowsRuleDetails[0]["PROGRESS_VALUE_TYPE"];
                                            oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows.Add(oDrAddRuleSet);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Transmittal))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Transmittal);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) is CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TRANSMITTAL_DETAILS") && oDsProject.Tables["TRANSMITTAL_DETAILS"] != null && oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDrAddTransType = oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].NewRow();
                                    oDrAddTransType["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddTransType["TRANS_TYPE_CODE"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["TRANS_TYPE_CODE"];
                                    oDrAddTransType["NUM_TEMPLATE_ID"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["NUM_TEMPLATE_ID"];
                                    oDrAddTransType["REV_REQ_EXT_AGENCY_DOCS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["REV_REQ_EXT_AGENCY_DOCS"];
                                    oDrAddTransType["IS_CLIENT_DOC_NO_MANDATORY"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["IS_CLIENT_DOC_NO_MANDATORY"];
                                    // Several source columns are named differently from the input
                                    // columns: IS_CONVERT_RPT_TO_PDF, DISTRIBUTIONOPTION,
                                    // IS_OVERRIDE_DISTRIBUTIONOPTION and
                                    // REQ_MAIL_ATTCH_DISTR_USERS.
                                    oDrAddTransType["CONVERT_RPT_TO_PDF"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["IS_CONVERT_RPT_TO_PDF"];
                                    // long.TryParse gives 0 for an empty or non-numeric value, so
                                    // such values also end up as DBNull.
                                    long.TryParse(oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["START_SERIAL_NO"].ToString(), out lStartSerialNo);
                                    // A start serial of zero or less is stored as null rather than
                                    // as a value.
                                    if (lStartSerialNo > 0)
                                    {
                                        oDrAddTransType["START_SERIAL_NO"] = lStartSerialNo;
                                    }
                                    else
                                    {
                                        oDrAddTransType["START_SERIAL_NO"] = DBNull.Value;
                                    }
                                    // LAST_GENERATED_NO is carried over from the source unchanged.
                                    oDrAddTransType["LAST_GENERATED_NO"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["LAST_GENERATED_NO"];
                                    oDrAddTransType["IS_LCS_MANDATORY"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["IS_LCS_MANDATORY"];
                                    oDrAddTransType["DISTR_OPTION"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["DISTRIBUTIONOPTION"];
                                    oDrAddTransType["OVERRIDE_DISTR_OPTION"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["IS_OVERRIDE_DISTRIBUTIONOPTION"];
                                    oDrAddTransType["REQ_MAIL_ATTACH_DISTR_USERS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["REQ_MAIL_ATTCH_DISTR_USERS"];
                                    oDrAddTransType["ROUTE_ON_RELEASE"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ROUTE_ON_RELEASE"];
                                    oDrAddTransType["AGING_DAYS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["AGING_DAYS"];
                                    oDrAddTransType["FILTER_RESOURCES"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["FILTER_RESOURCES"];
                                    oDrAddTransType["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ALLOW_MULT_TRANS_FOR_SAME_DOC_REV"];
                                    oDrAddTransType["SEND_MAILS_IN_BCC"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["SEND_MAILS_IN_BCC"];
                                    oDrAddTransType["REPORT_TEMPLATE_ID"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["REPORT_TEMPLATE_ID"];
                                    oDrAddTransType["TRANS_CATEGORY"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["TRANS_CATEGORY"];
                                    oDrAddTransType["CAN_OVERRIDE_DISTRIBUTION_LIST"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["CAN_OVERRIDE_DISTRIBUTION_LIST"];
                                    oDrAddTransType["AUTOMATIC_LIVE_COMMENTS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["AUTOMATIC_LIVE_COMMENTS"];
                                    oDrAddTransType["REF_DOC_DET_IN_COVERSHEET"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["REF_DOC_DET_IN_COVERSHEET"];
                                    oDrAddTransType["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"];
                                    oDrAddTransType["RELEASE_MAIL_MODE"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["RELEASE_MAIL_MODE"];
                                    oDrAddTransType["IS_TRANS_REPORT_MANDATORY"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["IS_TRANS_REPORT_MANDATORY"];
                                    oDrAddTransType["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"];
                                    oDrAddTransType["ALLOW_DOC_WITH_TRANS_LCS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ALLOW_DOC_WITH_TRANS_LCS"];
                                    oDrAddTransType["ALLOW_DOC_WITH_SAME_LCS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ALLOW_DOC_WITH_SAME_LCS"];
                                    oDrAddTransType["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"];
                                    // The transmittal email address and password are copied
                                    // exactly as stored on the source.
                                    oDrAddTransType["EMAIL_ADDRESS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["EMAIL_ADDRESS"];
                                    oDrAddTransType["EMAIL_PWD"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["EMAIL_PWD"];
                                    oDrAddTransType["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["ENABLE_OTP_AUTH_IN_TRANSMITTAL_DIST_LINK"];
                                    oDrAddTransType["WRENCH_XCHANGE_ENABLED"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["WRENCH_XCHANGE_ENABLED"];
                                    oDrAddTransType["DISTRIBUTION_LINK_EXPIRY_DAYS"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["DISTRIBUTION_LINK_EXPIRY_DAYS"];
                                    oDrAddTransType["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"] = oDsProject.Tables["TRANSMITTAL_DETAILS"].Rows[iRow]["RESTRICT_TRANSMITTAL_VISIBLITY_TO_USER"];

                                    oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows.Add(oDrAddTransType);
                                }
                            }
                            // Mail templates are keyed by TRANS_TYPE_CODE, and the source
                            // MAIL_OPERATION_ID feeds OPERATION_ID.
                            if (oDsProject != null && oDsProject.Tables.Count > 1 && oDsProject.Tables.Contains("ORDER_TRANS_TYPE_MAIL_TMPL") && oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"] != null && oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows.Count; iRow++)
                                {
                                    oDrAddTransTypeMail = oDsInputUpdateProject.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].NewRow();
                                    oDrAddTransTypeMail["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddTransTypeMail["TRANS_TYPE_CODE"] = oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows[iRow]["TRANS_TYPE_CODE"];
                                    oDrAddTransTypeMail["OPERATION_ID"] = oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows[iRow]["MAIL_OPERATION_ID"];
                                    oDrAddTransTypeMail["MAIL_TMPL_ID"] = oDsProject.Tables["ORDER_TRANS_TYPE_MAIL_TMPL"].Rows[iRow]["MAIL_TMPL_ID"];
                                    oDsInputUpdateProject.Tables["ADD_TRANS_TYPE_MAIL_TMPL"].Rows.Add(oDrAddTransTypeMail);
                                }
                            }
                            if (oDsProject != null && oDsProject.Tables.Count > 2 && oDsProject.Tables.Contains("TRANS_AUTO_GEN_VALUES") && oDsProject.Tables["TRANS_AUTO_GEN_VALUES"] != null && oDsProject.Tables["TRANS_AUTO_GEN_VALUES"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["TRANS_AUTO_GEN_VALUES"].Rows.Count; iRow++)
                                {
                                    oDrAddTransTypeAuto = oDsInputUpdateProject.Tables["ADD_TRANS_AUTO_GEN_VALUES"].NewRow();
                                    oDrAddTransTypeAuto["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddTransTypeAuto["TRANS_TYPE_CODE"] = oDsProject.Tables["TRANS_AUTO_GEN_VALUES"].Rows[iRow]["TRANS_TYPE_CODE"];
                                    oDrAddTransTypeAuto["BLK_ID"] = oDsProject.Tables["TRANS_AUTO_GEN_VALUES"].Rows[iRow]["BLK_ID"];
                                    oDrAddTransTypeAuto["START_SERIAL_NO"] = oDsProject.Tables["TRANS_AUTO_GEN_VALUES"].Rows[iRow]["START_SERIAL_NO"];
                                    oDsInputUpdateProject.Tables["ADD_TRANS_AUTO_GEN_VALUES"].Rows.Add(oDrAddTransTypeAuto);
                                }
                            }
                        }
                    }
                    // Lifecycle statuses go into ADD_LCS. After the first update, their
                    // STATUS_CODE values drive the lifecycle distribution step.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LifecycleSettings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.LifecycleSettings);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("LCS_DETAILS") && oDsProject.Tables["LCS_DETAILS"] != null && oDsProject.Tables["LCS_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["LCS_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDrAddLCS = oDsInputUpdateProject.Tables["ADD_LCS"].NewRow();
                                    oDrAddLCS["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddLCS["STATUS_CODE"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["STATUS_CODE"];
                                    // Convert.ToInt32 runs only when the value is not empty,
                                    // because the || short-circuits. An empty or non-positive
                                    // series becomes DBNull.
                                    if (oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["REV_SERIES_ID"].ToString() == string.Empty
                                        || Convert.ToInt32(oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["REV_SERIES_ID"].ToString()) < 1)
                                    {
                                        oDrAddLCS["REV_SERIES_ID"] = DBNull.Value;
                                    }
                                    else
                                    {
                                        oDrAddLCS["REV_SERIES_ID"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["REV_SERIES_ID"];
                                    }
                                    oDrAddLCS["ESTIMATED_EFFORT"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["ESTIMATED_EFFORT"];
                                    // Empty descriptions and empty trans type codes are sent as
                                    // DBNull rather than as empty strings.
                                    if (oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["STATUS_DESC"].ToString() != string.Empty)
                                    {
                                        oDrAddLCS["STATUS_DESC"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["STATUS_DESC"];
                                    }
                                    else
                                    {
                                        oDrAddLCS["STATUS_DESC"] = DBNull.Value;
                                    }
                                    if (oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["TRANS_TYPE_CODE"].ToString() != string.Empty)
                                    {
                                        oDrAddLCS["TRANS_TYPE_CODE"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["TRANS_TYPE_CODE"];
                                    }
                                    else
                                    {
                                        oDrAddLCS["TRANS_TYPE_CODE"] = DBNull.Value;
                                    }
                                    oDrAddLCS["STATUS_CODE"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["STATUS_CODE"];
                                    oDrAddLCS["AGING_DAYS"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["AGING_DAYS"];
                                    // The source column USE_EXT_REV_SERIES feeds
                                    // USE_EXISTING_REV_SERIES.
                                    oDrAddLCS["USE_EXISTING_REV_SERIES"] = oDsProject.Tables["LCS_DETAILS"].Rows[iRow]["USE_EXT_REV_SERIES"];
                                    oDsInputUpdateProject.Tables["ADD_LCS"].Rows.Add(oDrAddLCS);
                                }
                            }
                        }
                    }
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TypeList))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.TypeList);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TYPE_DETAILS") && oDsProject.Tables["TYPE_DETAILS"] != null && oDsProject.Tables["TYPE_DETAILS"].Rows.Count > 0)
                            {
                                // OLD_ORDER_ITEM_ID is added when the schema lacks it, so each new
                                // type row can carry its source ORD_ITEM_ID.
                                if (!oDsInputUpdateProject.Tables["ADD_ORDER_TYPE"].Columns.Contains("OLD_ORDER_ITEM_ID"))
                                {
                                    oDsInputUpdateProject.Tables["ADD_ORDER_TYPE"].Columns.Add("OLD_ORDER_ITEM_ID", typeof(int));
                                }
                                for (int iRow = 0; iRow < oDsProject.Tables["TYPE_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDrAddDetails = oDsInputUpdateProject.Tables["ADD_ORDER_TYPE"].NewRow();
                                    oDrAddDetails["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddDetails["ITEM_NAME"] = oDsProject.Tables["TYPE_DETAILS"].Rows[iRow]["ITEM_NAME"];
                                    oDrAddDetails["ORDER_TYPE_ID"] = oDsProject.Tables["TYPE_DETAILS"].Rows[iRow]["ORDER_TYPE_ID"];
                                    oDrAddDetails["SITE_NAME"] = oDsProject.Tables["TYPE_DETAILS"].Rows[iRow]["SITE_NAME"];
                                    // The source item and system ids are kept alongside the new
                                    // rows, which lets later steps relate new records to the
                                    // source ones.
                                    oDrAddDetails["OLD_ORDER_ITEM_ID"] = oDsProject.Tables["TYPE_DETAILS"].Rows[iRow]["ORD_ITEM_ID"];
                                    oDsInputUpdateProject.Tables["ADD_ORDER_TYPE"].Rows.Add(oDrAddDetails);
                                }
                            }
                        }

                    }
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.SystemList))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.SystemList);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("SYSTEM_DETAILS") && oDsProject.Tables["SYSTEM_DETAILS"] != null && oDsProject.Tables["SYSTEM_DETAILS"].Rows.Count > 0)
                            {
                                // OLD_ORDER_SYS_ID is added when the schema lacks it, so each new
                                // system row can carry its source ORD_SYS_ID.
                                if (!oDsInputUpdateProject.Tables["ADD_SYSTEM"].Columns.Contains("OLD_ORDER_SYS_ID"))
                                {
                                    oDsInputUpdateProject.Tables["ADD_SYSTEM"].Columns.Add("OLD_ORDER_SYS_ID", typeof(int));
                                }
                                for (int iRow = 0; iRow < oDsProject.Tables["SYSTEM_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDrAddSystem = oDsInputUpdateProject.Tables["ADD_SYSTEM"].NewRow();
                                    oDrAddSystem["PROCESS_ID"] = iCopiedProjID;
                                    oDrAddSystem["SYSTEM_CODE"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["SYSTEM_CODE"];
                                    // PART_ID is set only when the source value is not empty;
                                    // otherwise the row keeps its default.
                                    if (oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["PART_ID"].ToString().Length > 0)
                                    {
                                        oDrAddSystem["PART_ID"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["PART_ID"];
                                    }
                                    oDrAddSystem["UOM"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["UOM"];
                                    oDrAddSystem["QTY"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["QTY"];
                                    oDrAddSystem["FILTER_TASK_RES_SYSTEM"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["FILTER_TASK_RES_SYSTEM"];
                                    oDrAddSystem["WF_TEAM_ID"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["WF_TEAM_ID"];
                                    // PARENT_ORD_SYS_ID is copied as the source's own id, while
                                    // the source ORD_SYS_ID travels in OLD_ORDER_SYS_ID.
                                    oDrAddSystem["PARENT_ORD_SYS_ID"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["PARENT_ORD_SYS_ID"];
                                    oDrAddSystem["OLD_ORDER_SYS_ID"] = oDsProject.Tables["SYSTEM_DETAILS"].Rows[iRow]["ORD_SYS_ID"];
                                    oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows.Add(oDrAddSystem);
                                }
                            }
                        }

                    }
                    // ApprovalCode is a different member from Approval_Code. It copies
                    // APR_REQ_CODE values through the update and runs on both paths.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ApprovalCode))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.ApprovalCode);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("APR_REQ_CODE_DETAILS") && oDsProject.Tables["APR_REQ_CODE_DETAILS"] != null && oDsProject.Tables["APR_REQ_CODE_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["APR_REQ_CODE_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_APR_REQ_CODES"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["APR_REQ_CODE"] = oDsProject.Tables["APR_REQ_CODE_DETAILS"].Rows[iRow]["APR_REQ_CODE"];
                                    oDsInputUpdateProject.Tables["ADD_APR_REQ_CODES"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Meeting templates are linked by TEMPLATE_ID alone.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.MeetingTemplateList))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.MeetingTemplateList);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("MEETING_TEMPLATE_DETAILS") && oDsProject.Tables["MEETING_TEMPLATE_DETAILS"] != null && oDsProject.Tables["MEETING_TEMPLATE_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["MEETING_TEMPLATE_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_MEETING_TEMPLATES"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["TEMPLATE_ID"] = oDsProject.Tables["MEETING_TEMPLATE_DETAILS"].Rows[iRow]["TEMPLATE_ID"];
                                    oDsInputUpdateProject.Tables["ADD_MEETING_TEMPLATES"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Document number templates keep their internal, client and vendor type flags.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.DocumentNumberTemplateList))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.DocumentNumberTemplateList);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("DOC_NUM_TEMPLATES") && oDsProject.Tables["DOC_NUM_TEMPLATES"] != null && oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_DOC_NUM_TEMPLATE"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["DOC_NUM_TEMPLATE_ID"] = oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows[iRow]["DOC_NUM_TEMPLATE_ID"];
                                    oDr["IS_INTERNAL_TYPE"] = oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows[iRow]["IS_INTERNAL_TYPE"];
                                    oDr["IS_CLIENT_TYPE"] = oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows[iRow]["IS_CLIENT_TYPE"];
                                    oDr["IS_VENDOR_TYPE"] = oDsProject.Tables["DOC_NUM_TEMPLATES"].Rows[iRow]["IS_VENDOR_TYPE"];
                                    oDsInputUpdateProject.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Additional_Settings also copies per-GENO_KEY ageing days through a
                    // Geno_Ageing_Days read on both paths, in addition to the project-level ageing
                    // fields set earlier.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Additional_Settings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.Geno_Ageing_Days);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("AGEING_DAYS_DETAILS") && oDsProject.Tables["AGEING_DAYS_DETAILS"] != null && oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_GENO_AGEING_DAYS"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["GENO_KEY"] = oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows[iRow]["GENO_KEY"];
                                    oDr["AGEING_DAYS_LOW"] = oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows[iRow]["AGEING_DAYS_LOW"];
                                    oDr["AGEING_DAYS_MEDIUM"] = oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows[iRow]["AGEING_DAYS_MEDIUM"];
                                    oDr["AGEING_DAYS_HIGH"] = oDsProject.Tables["AGEING_DAYS_DETAILS"].Rows[iRow]["AGEING_DAYS_HIGH"];
                                    oDsInputUpdateProject.Tables["ADD_GENO_AGEING_DAYS"].Rows.Add(oDr);
                                }
                            }

                        }
                    }
                    // External resources are read through an OrderResources request, and
                    // ORDER_RESOURCES_EXT is looked for in that result.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Extended_Resources))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.OrderResources);

                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("ORDER_RESOURCES_EXT") && oDsProject.Tables["ORDER_RESOURCES_EXT"] != null && oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["EMAIL_NAME"] = oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows[iRow]["EMAIL_NAME"];
                                    oDr["EMAIL_ADDRESS"] = oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows[iRow]["EMAIL_ADDRESS"];
                                    oDr["DESIGNATION"] = oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows[iRow]["DESIGNATION"];
                                    oDr["COMPANY"] = oDsProject.Tables["ORDER_RESOURCES_EXT"].Rows[iRow]["COMPANY"];
                                    // After the first update, these rows are searched by
                                    // EMAIL_ADDRESS to fill EMAIL_ADDRESS_ID in the external
                                    // distribution rows.
                                    oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Add(oDr);
                                }
                            }

                        }
                    }
                    // File matching options are saved at once, with one ManageFileMatchingOption
                    // call per header, inside the transaction and before the first update.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.FileMatchingOptionSettings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.FileMatchingOptionSettings);

                        oDsProject = new DataSet();
                        // The schema is fetched once. Clone copies its structure without rows,
                        // giving each header an empty set.
                        oDsManageFileMatchingOption = GetSchemaManageFileMatchingOption();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("FILE_MATCHING_HDR") && oDsProject.Tables["FILE_MATCHING_HDR"] != null && oDsProject.Tables["FILE_MATCHING_HDR"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["FILE_MATCHING_HDR"].Rows.Count; iRow++)
                                {
                                    oDsFileMatchingOption = new DataSet();
                                    oDsFileMatchingOption = oDsManageFileMatchingOption.Clone();
                                    oDrAddFileMatching = oDsFileMatchingOption.Tables["INPUT_MAIN"].NewRow();
                                    // Each file matching header is saved by its own
                                    // ManageFileMatchingOption call; PROCESS_ID links the header
                                    // and detail rows within one call.
                                    oDrAddFileMatching["PROCESS_ID"] = iRow + 1;
                                    oDrAddFileMatching["ORDER_ID"] = iCopiedProjID;
                                    oDsFileMatchingOption.Tables["INPUT_MAIN"].Rows.Add(oDrAddFileMatching);
                                    oDrAddFileMatching = oDsFileMatchingOption.Tables["ADD_FILE_OPTIONS"].NewRow();
                                    oDrAddFileMatching["PROCESS_ID"] = iRow + 1;
                                    oDrAddFileMatching["FILE_MATCHING_DESC"] = oDsProject.Tables["FILE_MATCHING_HDR"].Rows[iRow]["FILE_MATCHING_DESC"];
                                    oDsFileMatchingOption.Tables["ADD_FILE_OPTIONS"].Rows.Add(oDrAddFileMatching);
                                    if (oDsProject != null && oDsProject.Tables.Count > 1 && oDsProject.Tables.Contains("FILE_MATCHING_DTL") && oDsProject.Tables["FILE_MATCHING_DTL"] != null && oDsProject.Tables["FILE_MATCHING_DTL"].Rows.Count > 0)
                                    {
                                        // Detail rows are picked by the header's FILE_MATCHING_ID,
                                        // placed into the filter as a number.
                                        rowsProp = oDsProject.Tables["FILE_MATCHING_DTL"].Select("FILE_MATCHING_ID = " + oDsProject.Tables["FILE_MATCHING_HDR"].Rows[iRow]["FILE_MATCHING_ID"]);
                                        if (rowsProp != null && rowsProp.Length > 0)
                                        {
                                            for (int iRowProp = 0; iRowProp < rowsProp.Length; iRowProp++)
                                            {
                                                oDrAddFileMatching = oDsFileMatchingOption.Tables["ADD_FILE_OPTIONS_DTL"].NewRow();
                                                oDrAddFileMatching["PROCESS_ID"] = iRow + 1;
                                                // FILE_MATCHING_ID is set to 0 in detail rows. They
                                                // are tied to their header through PROCESS_ID within
                                                // the same call.
                                                oDrAddFileMatching["FILE_MATCHING_ID"] = 0;
                                                oDrAddFileMatching["PROPERTY_NAME"] = rowsProp[iRowProp]["PROPERTY_NAME"];
                                                oDrAddFileMatching["PROPERTY_CAPTION"] = rowsProp[iRowProp]["PROPERTY_CAPTION"];
                                                oDrAddFileMatching["IS_BASIC"] = rowsProp[iRowProp]["IS_BASIC"];
                                                oDrAddFileMatching["IS_CUST_PROPERTY"] = rowsProp[iRowProp]["IS_CUST_PROPERTY"];
                                                oDrAddFileMatching["FROM_POSITION"] = rowsProp[iRowProp]["FROM_POSITION"];
                                                oDrAddFileMatching["FROM_CHARACTER"] = rowsProp[iRowProp]["FROM_CHARACTER"];
                                                oDrAddFileMatching["TO_POSITION"] = rowsProp[iRowProp]["TO_POSITION"];
                                                oDrAddFileMatching["TO_CHARACTER"] = rowsProp[iRowProp]["TO_CHARACTER"];
                                                oDrAddFileMatching["NO_OF_CHARACTER"] = rowsProp[iRowProp]["NO_OF_CHARACTER"];
                                                oDsFileMatchingOption.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Add(oDrAddFileMatching);
                                            }
                                        }
                                    }
                                    // A single failed call returns Failed, and the rollback also
                                    // covers headers saved by earlier iterations.
                                    if (ManageFileMatchingOption(oDsFileMatchingOption) is CEnumerator.ReturnCode.Failed)
                                    {
                                        return eRc;
                                    }
                                }
                            }
                        }
                    }
                    // ADD_ORDER_REF records the source project id against the destination. For a
                    // new project, this group was added to the list above.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.CopyDetails))
                    {
                        oDrAddDetails = oDsInputUpdateProject.Tables["ADD_ORDER_REF"].NewRow();
                        oDrAddDetails["PROCESS_ID"] = iCopiedProjID;
                        oDrAddDetails["REF_ORDER_ID"] = iProjectID;
                        oDsInputUpdateProject.Tables["ADD_ORDER_REF"].Rows.Add(oDrAddDetails);
                    }

                    // Genealogy rows keep the source GENO_KEY, WF_TEAM_ID and ORD_LCS_ID values
                    // unchanged.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.GenealogyDetlSettings))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.GenealogyDetlSettings);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("GENEALOGY_DETAILS") && oDsProject.Tables["GENEALOGY_DETAILS"] != null && oDsProject.Tables["GENEALOGY_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["GENEALOGY_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["ADD_GENEALOGY"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["GENO_KEY"] = oDsProject.Tables["GENEALOGY_DETAILS"].Rows[iRow]["GENO_KEY"];
                                    oDr["WF_TEAM_ID"] = oDsProject.Tables["GENEALOGY_DETAILS"].Rows[iRow]["WF_TEAM_ID"];
                                    oDr["ORD_LCS_ID"] = oDsProject.Tables["GENEALOGY_DETAILS"].Rows[iRow]["ORD_LCS_ID"];
                                    oDsInputUpdateProject.Tables["ADD_GENEALOGY"].Rows.Add(oDr);
                                }
                            }
                        }
                    }
                    // Role cost rows keep the source group, cost, currency and overtime rate.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.UpdateESAPRateRole))
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.UpdateESAPRateRole);
                        oDsProject = new DataSet();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("ROLE_COST_DETAILS") && oDsProject.Tables["ROLE_COST_DETAILS"] != null && oDsProject.Tables["ROLE_COST_DETAILS"].Rows.Count > 0)
                            {
                                for (int iRow = 0; iRow < oDsProject.Tables["ROLE_COST_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDr = oDsInputUpdateProject.Tables["INPUT_ADD_ROLE_COST"].NewRow();
                                    oDr["PROCESS_ID"] = iCopiedProjID;
                                    oDr["GROUP_ID"] = oDsProject.Tables["ROLE_COST_DETAILS"].Rows[iRow]["GROUP_ID"];
                                    oDr["COST"] = oDsProject.Tables["ROLE_COST_DETAILS"].Rows[iRow]["COST"];
                                    oDr["CURRENCY_ID"] = oDsProject.Tables["ROLE_COST_DETAILS"].Rows[iRow]["CURRENCY_ID"];
                                    oDr["OVERTIME_RATE"] = oDsProject.Tables["ROLE_COST_DETAILS"].Rows[iRow]["OVERTIME_RATE"];
                                    oDsInputUpdateProject.Tables["INPUT_ADD_ROLE_COST"].Rows.Add(oDr);
                                }

                            }
                        }

                    }
                    // AcceptChanges marks every row of the first update set unchanged just before
                    // the call.
                    oDsInputUpdateProject.AcceptChanges();
                    // The first update creates the header records; ADD_RULE_SET and ADD_SYSTEM
                    // rows then carry the new ids (RULE_SET_ID, ORD_SYS_ID) used by the dependent
                    // steps below.
                    if (UpdateProject(oDsInputUpdateProject) is CEnumerator.ReturnCode.Failed)
                    {
                        return eRc;
                    }

                    // A second update set built from the same schema map carries rules and rule
                    // details that need those new ids.
                    oDsUpdateProject = GetSchemaUpdateProject(iUOMMap);
                    if (!oDsUpdateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDsUpdateProject.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }

                    // Main row of the second update, keyed by the destination id and with
                    // SKIP_CUSTOM_PROPERTY 1 like the first.
                    oDr = oDsUpdateProject.Tables["INPUT_MAIN"].NewRow();

                    oDr["PROCESS_ID"] = iCopiedProjID;
                    oDr["ORDER_ID"] = iCopiedProjID;
                    if (oDsUpdateProject.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        oDr["SKIP_CUSTOM_PROPERTY"] = 1;
                    }
                    oDsUpdateProject.Tables["INPUT_MAIN"].Rows.Add(oDr);
                    oDsUpdateProject.AcceptChanges();

                    // Area resources are copied only when both areas and resources are requested.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.AREA_SETTINGS) && eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderResources))
                    {
                        oDsProject = new DataSet();
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.AREA_SETTINGS);
                        // Area resources are looked up from the source by area code and attached
                        // to the destination area with the same code.
                        if (GetProjectDetails(iCopiedProjID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("AREA_DETAILS") && oDsProject.Tables["AREA_DETAILS"] != null && oDsProject.Tables["AREA_DETAILS"].Rows.Count > 0)
                            {
                                oDsManageArea = new DataSet();
                                oDsManageAreaSchema = new DataSet();
                                // The schema is fetched once and cloned for each area that has
                                // resources.
                                oDsManageAreaSchema = GetSchemaManageArea();
                                for (int iRow = 0; iRow < oDsProject.Tables["AREA_DETAILS"].Rows.Count; iRow++)
                                {
                                    oDsResources = new DataSet();
                                    lstTemp = new List<string>();
                                    lstTemp.Add(Convert.ToString(iProjectID));
                                    lstTemp.Add(oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["AREA_CODE"].ToString());
                                    // SQL 139 takes the source id and the area code. ORD_AREA_ID
                                    // below comes from the destination read, so the two are joined
                                    // by area code.
                                    oDsResources = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 139, lstTemp));

                                    if (oDsResources != null && oDsResources.Tables.Count > 0 && oDsResources.Tables[0].Rows.Count > 0)
                                    {
                                        // Each area with at least one resource row gets its own
                                        // ManageArea call with PROCESS_ID iRow + 1. Areas without
                                        // resources are skipped and no call is made for them.
                                        oDsManageArea = new DataSet();
                                        oDsManageArea = oDsManageAreaSchema.Clone();
                                        oDrManageArea = oDsManageArea.Tables["INPUT_MAIN"].NewRow();
                                        oDrManageArea["PROCESS_ID"] = iRow + 1;
                                        oDrManageArea["ORDER_ID"] = iCopiedProjID;
                                        oDsManageArea.Tables["INPUT_MAIN"].Rows.Add(oDrManageArea);
                                        for (int iRowres = 0; iRowres < oDsResources.Tables[0].Rows.Count; iRowres++)
                                        {
                                            oDrManageArea = oDsManageArea.Tables["ADD_AREA_RESOURCES"].NewRow();
                                            oDrManageArea["PROCESS_ID"] = iRow + 1;
                                            oDrManageArea["ORD_AREA_ID"] = oDsProject.Tables["AREA_DETAILS"].Rows[iRow]["ORD_AREA_ID"];
                                            oDrManageArea["USER_GROUP_ID"] = oDsResources.Tables[0].Rows[iRowres]["USER_GROUP_ID"];
                                            oDrManageArea["LOGIN_NAME"] = oDsResources.Tables[0].Rows[iRowres]["LOGIN_NAME"];
                                            oDrManageArea["RESOURCE_TYPE"] = oDsResources.Tables[0].Rows[iRowres]["RESOURCE_TYPE"];
                                            oDsManageArea.Tables["ADD_AREA_RESOURCES"].Rows.Add(oDrManageArea);
                                        }
                                        if (ManageArea(oDsManageArea) is CEnumerator.ReturnCode.Failed)
                                        {
                                            return eRc;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The rules pass needs rule sets in the first update set and source rule rows.
                    // When no source rules were read, oDsRules is null and the pass is skipped.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Rules) && oDsInputUpdateProject != null && oDsInputUpdateProject.Tables.Count > 0 && oDsInputUpdateProject.Tables.Contains("ADD_RULE_SET") && oDsInputUpdateProject.Tables["ADD_RULE_SET"] != null
                        && oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows.Count > 0 && oDsRules != null && oDsRules.Tables.Count > 0 && oDsRules.Tables["RULE_DETAILS"].Rows.Count > 0)
                    {
                        // OLD_RULE_ID and the RULE_SET_ID columns are added when the schema lacks
                        // them.
                        if (!oDsUpdateProject.Tables["ADD_RULE"].Columns.Contains("OLD_RULE_ID"))
                        {
                            oDsUpdateProject.Tables["ADD_RULE"].Columns.Add("OLD_RULE_ID", typeof(int));
                        }
                        if (!oDsUpdateProject.Tables["ADD_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
                        {
                            oDsUpdateProject.Tables["ADD_RULE_DTL"].Columns.Add("RULE_SET_ID", typeof(int));
                        }
                        if (!oDsUpdateProject.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Contains("RULE_SET_ID"))
                        {
                            oDsUpdateProject.Tables["ADD_CUSTOM_RULE_DTL"].Columns.Add("RULE_SET_ID", typeof(int));
                        }
                        oTools = new CTools(ref moBaton);
                        // If the date text does not parse, dtDate stays DateTime.MinValue. Every
                        // parsed rule date then counts as later, so all of them are copied.
                        DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Day), out dtDate);
                        for (int i = 0; i < oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows.Count; i++)
                        {
                            // Each new rule set is matched to source rules by name through
                            // CompileSQL. For example, a set named Design picks up every source
                            // rule row whose RULE_SET_NAME is Design, together with the
                            // RULE_SET_ID the first update produced.
                            rowsRuleDetails = oDsRules.Tables["RULE_DETAILS"].Select("RULE_SET_NAME = '" + oTools.CompileSQL(oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_NAME"].ToString()) + "'");
                            if (rowsRuleDetails != null && rowsRuleDetails.Length > 0)
                            {
                                for (int iRow = 0; iRow < rowsRuleDetails.Length; iRow++)
                                {
                                    // Rows with an empty RULE_DESCRIPTION are skipped and add
                                    // neither a rule nor attribute rows.
                                    if (rowsRuleDetails[iRow]["RULE_DESCRIPTION"].ToString().Length > 0)
                                    {
                                        oDrAddRules = oDsUpdateProject.Tables["ADD_RULE"].NewRow();
                                        oDrAddRules["PROCESS_ID"] = iCopiedProjID;
                                        // RULE_SET_ID is read from the first update's ADD_RULE_SET
                                        // row; this method never assigns it itself.
                                        oDrAddRules["RULE_SET_ID"] = oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_ID"];
                                        oDrAddRules["RULE_DESCRIPTION"] = rowsRuleDetails[iRow]["RULE_DESCRIPTION"];
                                        oDrAddRules["RULE_TEXT"] = rowsRuleDetails[iRow]["RULE_TEXT"];
                                        oDrAddRules["RULE_TEXT_INTERNAL"] = rowsRuleDetails[iRow]["RULE_TEXT_INTERNAL"];
                                        oDrAddRules["COMPLETION_PERCENTAGE_RULE"] = rowsRuleDetails[iRow]["COMPLETION_PERCENTAGE_RULE"];
                                        oDrAddRules["APPLY_ONLY_WHILE_ROUTING"] = rowsRuleDetails[iRow]["APPLY_ONLY_WHILE_ROUTING"];
                                        oDrAddRules["COMPLETION_CUST_PERCENTAGE_RULE"] = rowsRuleDetails[iRow]["COMPLETION_CUST_PERCENTAGE_RULE"];
                                        if (rowsRuleDetails[iRow]["PLAN_FINISH_DATE"].ToString().Length > 0)
                                        {
                                            if (DateTime.TryParse(rowsRuleDetails[iRow]["PLAN_FINISH_DATE"].ToString(), out dBaseLineDate))
                                            {
                                                // Plan and forecast dates are copied only when they
                                                // are later than today, so past dates are not
                                                // carried into the new rules.
                                                if (dtDate < dBaseLineDate)
                                                {
                                                    // Because the comparison is strict, a value exactly
                                                    // equal to dtDate is left unset too.
                                                    oDrAddRules["PLAN_FINISH_DATE"] = rowsRuleDetails[iRow]["PLAN_FINISH_DATE"];
                                                }
                                            }
                                        }
                                        if (rowsRuleDetails[iRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                                        {
                                            if (DateTime.TryParse(rowsRuleDetails[iRow]["FORECAST_FINISH_DATE"].ToString(), out dForecastDate))
                                            {
                                                if (dtDate < dForecastDate)
                                                {
                                                    oDrAddRules["FORECAST_FINISH_DATE"] = rowsRuleDetails[iRow]["FORECAST_FINISH_DATE"];
                                                }
                                            }
                                        }
                                        // OLD_RULE_ID keeps the source RULE_ID next to the new
                                        // rule.
                                        oDrAddRules["OLD_RULE_ID"] = rowsRuleDetails[iRow]["RULE_ID"];
                                        oDsUpdateProject.Tables["ADD_RULE"].Rows.Add(oDrAddRules);
                                        if (oDsRules.Tables.Count > 1 && oDsRules.Tables.Contains("RULE_ATTRIBUTE_DETAILS") & oDsRules.Tables["RULE_ATTRIBUTE_DETAILS"].Rows.Count > 0)
                                        {
                                            // Attribute rows for the rule are split by IS_CUSTOM:
                                            // rows with 0 go to ADD_RULE_DTL and rows with 1 go to
                                            // ADD_CUSTOM_RULE_DTL. Both kinds carry the rule's
                                            // description and the new RULE_SET_ID rather than a
                                            // rule id.
                                            rowsRule = oDsRules.Tables["RULE_ATTRIBUTE_DETAILS"].Select("RULE_ID = " + rowsRuleDetails[iRow]["RULE_ID"] + "AND IS_CUSTOM = 0");
                                            if (rowsRule != null && rowsRule.Length > 0)
                                            {
                                                for (int iRowRule = 0; iRowRule < rowsRule.Length; iRowRule++)
                                                {
                                                    oDrAddRuleDetails = oDsUpdateProject.Tables["ADD_RULE_DTL"].NewRow();
                                                    oDrAddRuleDetails["PROCESS_ID"] = iCopiedProjID;
                                                    oDrAddRuleDetails["ATTRIBUTE_ID"] = rowsRule[iRowRule]["ATTRIBUTE_ID"];
                                                    oDrAddRuleDetails["ATTRIBUTE_VALUE"] = rowsRule[iRowRule]["ATTRIBUTE_VALUE"];
                                                    oDrAddRuleDetails["RULE_DESCRIPTION"] = rowsRuleDetails[iRow]["RULE_DESCRIPTION"];
                                                    oDrAddRuleDetails["RULE_SET_ID"] = oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_ID"];
                                                    oDsUpdateProject.Tables["ADD_RULE_DTL"].Rows.Add(oDrAddRuleDetails);
                                                }
                                            }
                                            rowsCustomRule = oDsRules.Tables["RULE_ATTRIBUTE_DETAILS"].Select("RULE_ID = " + rowsRuleDetails[iRow]["RULE_ID"] + "AND IS_CUSTOM = 1");
                                            if (rowsCustomRule != null && rowsCustomRule.Length > 0)
                                            {
                                                for (int iRowCustRule = 0; iRowCustRule < rowsCustomRule.Length; iRowCustRule++)
                                                {
                                                    oDrAddCustRuleDetails = oDsUpdateProject.Tables["ADD_CUSTOM_RULE_DTL"].NewRow();
                                                    oDrAddCustRuleDetails["PROCESS_ID"] = iCopiedProjID;
                                                    oDrAddCustRuleDetails["RULE_DESCRIPTION"] = rowsRuleDetails[iRow]["RULE_DESCRIPTION"];
                                                    oDrAddCustRuleDetails["OBJECT_TYPE"] = rowsCustomRule[iRowCustRule]["OBJECT_TYPE"];
                                                    oDrAddCustRuleDetails["CONSIDER_ALL_LOV"] = rowsCustomRule[iRowCustRule]["CONSIDER_ALL_LOV"];
                                                    oDrAddCustRuleDetails["CLASS_ID"] = rowsCustomRule[iRowCustRule]["CLASS_ID"];
                                                    // The custom attribute's ATTRIBUTE_ID feeds CHAR_ID.
                                                    oDrAddCustRuleDetails["CHAR_ID"] = rowsCustomRule[iRowCustRule]["ATTRIBUTE_ID"];
                                                    // An empty LOV_ID becomes DBNull, whereas an empty
                                                    // ATTRIBUTE_VALUE leaves VALUE unset.
                                                    if (rowsCustomRule[iRowCustRule]["LOV_ID"].ToString().Length > 0)
                                                    {
                                                        oDrAddCustRuleDetails["LOV_ID"] = rowsCustomRule[iRowCustRule]["LOV_ID"];
                                                    }
                                                    else
                                                    {
                                                        oDrAddCustRuleDetails["LOV_ID"] = DBNull.Value;
                                                    }
                                                    if (rowsCustomRule[iRowCustRule]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                                                    {
                                                        oDrAddCustRuleDetails["VALUE"] = rowsCustomRule[iRowCustRule]["ATTRIBUTE_VALUE"];
                                                    }
                                                    oDrAddCustRuleDetails["RULE_SET_ID"] = oDsInputUpdateProject.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_ID"];
                                                    oDsUpdateProject.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Add(oDrAddCustRuleDetails);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Systems are taken from the first update set, where ADD_SYSTEM rows now carry
                    // the destination ORD_SYS_ID.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.SystemList)
                        && oDsInputUpdateProject != null && oDsInputUpdateProject.Tables.Count > 0 && oDsInputUpdateProject.Tables.Contains("ADD_SYSTEM")
                        && oDsInputUpdateProject.Tables["ADD_SYSTEM"] != null && oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows.Count > 0)
                    {
                        oDsManageSystemSchema = new DataSet();
                        oDsManageSystemSchema = GetSchemaManageSystem();
                        for (int iRow = 0; iRow < oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows.Count; iRow++)
                        {
                            // System resources and vendors are copied only when resources are
                            // copied too.
                            if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderResources))
                            {
                                oDsSystemResources = new DataSet();
                                lstTemp = new List<string>();
                                lstTemp.Add(Convert.ToString(iProjectID));
                                lstTemp.Add(oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows[iRow]["SYSTEM_CODE"].ToString());
                                // SQL 140 and 141 both take the source id and the system code from
                                // lstTemp, and return resources and vendors for that system.
                                oDsSystemResources = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 140, lstTemp));
                                oDsManageSystem = new DataSet();
                                oDsManageSystem = oDsManageSystemSchema.Clone();
                                oDrManageSystem = oDsManageSystem.Tables["INPUT_MAIN"].NewRow();
                                // PROCESS_ID is iRow + 1, tying the rows of one call together.
                                oDrManageSystem["PROCESS_ID"] = iRow + 1;
                                oDrManageSystem["ORDER_ID"] = iCopiedProjID;
                                oDsManageSystem.Tables["INPUT_MAIN"].Rows.Add(oDrManageSystem);

                                if (oDsSystemResources != null && oDsSystemResources.Tables.Count > 0 && oDsSystemResources.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRowres = 0; iRowres < oDsSystemResources.Tables[0].Rows.Count; iRowres++)
                                    {
                                        oDrManageSystem = oDsManageSystem.Tables["ADD_SYSTEM_RESOURCES"].NewRow();
                                        oDrManageSystem["PROCESS_ID"] = iRow + 1;
                                        oDrManageSystem["ORD_SYS_ID"] = oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows[iRow]["ORD_SYS_ID"];
                                        oDrManageSystem["USER_GROUP_ID"] = oDsSystemResources.Tables[0].Rows[iRowres]["USER_GROUP_ID"];
                                        oDrManageSystem["LOGIN_NAME"] = oDsSystemResources.Tables[0].Rows[iRowres]["LOGIN_NAME"];
                                        oDsManageSystem.Tables["ADD_SYSTEM_RESOURCES"].Rows.Add(oDrManageSystem);
                                    }
                                }
                                oDsSystemVendors = new DataSet();
                                oDsSystemVendors = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 141, lstTemp));
                                if (oDsSystemVendors != null && oDsSystemVendors.Tables.Count > 0 && oDsSystemVendors.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRowres = 0; iRowres < oDsSystemVendors.Tables[0].Rows.Count; iRowres++)
                                    {
                                        oDrManageSystem = oDsManageSystem.Tables["ADD_SYSTEM_VENDORS"].NewRow();
                                        oDrManageSystem["PROCESS_ID"] = iRow + 1;
                                        oDrManageSystem["ORD_SYS_ID"] = oDsInputUpdateProject.Tables["ADD_SYSTEM"].Rows[iRow]["ORD_SYS_ID"];
                                        oDrManageSystem["VENDOR_CODE"] = oDsSystemVendors.Tables[0].Rows[iRowres]["VENDOR_CODE"];
                                        oDsManageSystem.Tables["ADD_SYSTEM_VENDORS"].Rows.Add(oDrManageSystem);
                                    }
                                }
                                oDsManageSystem.AcceptChanges();
                                // ManageSystem is called for each system even when no resource or
                                // vendor rows were found; such a call carries only the INPUT_MAIN
                                // row.
                                if (ManageSystem(oDsManageSystem) is CEnumerator.ReturnCode.Failed)
                                {
                                    return eRc;
                                }
                            }
                        }
                    }
                    // Trans type distribution lists are built per ADD_TRANS_TYPE row of the first
                    // update and saved with one ManageOrderTransTypeDistributionList call each,
                    // even when no distribution rows match.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransmittalTypeSettings) && oDsInputUpdateProject != null
                        && oDsInputUpdateProject.Tables.Contains("ADD_TRANS_TYPE") && oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.TransmittalTypeSettings);
                        oDsProject = new DataSet();
                        oDsManageTransTypeDistList = new DataSet();
                        // The schema is fetched once and cloned for each trans type.
                        oDsManageTransTypeDistList = GetSchemaManageTransTypeDistributionList();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            for (int iRow = 0; iRow < oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows.Count; iRow++)
                            {
                                oDsTransType = oDsManageTransTypeDistList.Clone();
                                oDrAddTransType = oDsTransType.Tables["INPUT_MAIN"].NewRow();
                                oDrAddTransType["PROCESS_ID"] = (iRow + 1);
                                oDrAddTransType["ORDER_ID"] = iCopiedProjID;
                                oDsTransType.Tables["INPUT_MAIN"].Rows.Add(oDrAddTransType);

                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TRANS_TYPE_DIST_USER_DTL") && oDsProject.Tables["TRANS_TYPE_DIST_USER_DTL"] != null && oDsProject.Tables["TRANS_TYPE_DIST_USER_DTL"].Rows.Count > 0)
                                {
                                    // User, group and external distribution rows are selected by
                                    // the type's TRANS_TYPE_CODE, placed in quotes in the filter.
                                    rowsInputProj = oDsProject.Tables["TRANS_TYPE_DIST_USER_DTL"].Select("TRANS_TYPE_CODE = '" + oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows[iRow]["TRANS_TYPE_CODE"] + "'");
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                        {
                                            oDrAddOrderDist = oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].NewRow();
                                            oDrAddOrderDist["PROCESS_ID"] = (iRow + 1);
                                            oDrAddOrderDist["LOGIN_NAME"] = rowsInputProj[iRowInputProj]["LOGIN_NAME"];
                                            oDrAddOrderDist["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                            oDrAddOrderDist["TRANS_TYPE_CODE"] = rowsInputProj[iRowInputProj]["TRANS_TYPE_CODE"];
                                            oDrAddOrderDist["USER_SL_NO"] = rowsInputProj[iRowInputProj]["USER_SL_NO"];
                                            oDrAddOrderDist["NO_OF_COPIES"] = rowsInputProj[iRowInputProj]["NO_OF_COPIES"];
                                            oDrAddOrderDist["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                            oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Add(oDrAddOrderDist);
                                        }
                                    }
                                }
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TRANS_TYPE_DIST_USER_GROUP_DTL") && oDsProject.Tables["TRANS_TYPE_DIST_USER_GROUP_DTL"] != null && oDsProject.Tables["TRANS_TYPE_DIST_USER_GROUP_DTL"].Rows.Count > 0)
                                {
                                    rowsInputProj = oDsProject.Tables["TRANS_TYPE_DIST_USER_GROUP_DTL"].Select("TRANS_TYPE_CODE = '" + oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows[iRow]["TRANS_TYPE_CODE"] + "'");
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                        {
                                            oDrAddOrderDistGrp = oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].NewRow();
                                            oDrAddOrderDistGrp["PROCESS_ID"] = (iRow + 1);
                                            oDrAddOrderDistGrp["GROUP_CODE"] = rowsInputProj[iRowInputProj]["GROUP_CODE"];
                                            oDrAddOrderDistGrp["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                            oDrAddOrderDistGrp["TRANS_TYPE_CODE"] = rowsInputProj[iRowInputProj]["TRANS_TYPE_CODE"];
                                            oDrAddOrderDistGrp["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                            oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Add(oDrAddOrderDistGrp);
                                        }
                                    }
                                }
                                // External recipients are matched to the newly added external
                                // resources by email address; without a match EMAIL_ADDRESS_ID
                                // stays unset.
                                if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Extended_Resources) && oDsInputUpdateProject != null
                                    && oDsInputUpdateProject.Tables.Contains("ADD_ORDER_RESOURCES_EXTERNAL") && oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                                {
                                    if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TRANS_TYPE_DIST_USER_EXT_DTL") && oDsProject.Tables["TRANS_TYPE_DIST_USER_EXT_DTL"] != null && oDsProject.Tables["TRANS_TYPE_DIST_USER_EXT_DTL"].Rows.Count > 0)
                                    {
                                        rowsInputProj = oDsProject.Tables["TRANS_TYPE_DIST_USER_EXT_DTL"].Select("TRANS_TYPE_CODE = '" + oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows[iRow]["TRANS_TYPE_CODE"] + "'");
                                        if (rowsInputProj != null && rowsInputProj.Length > 0)
                                        {
                                            for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                            {
                                                oDrAddOrderDistExt = oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].NewRow();
                                                oDrAddOrderDistExt["PROCESS_ID"] = (iRow + 1);
                                                oDrAddOrderDistExt["TRANS_TYPE_CODE"] = rowsInputProj[iRowInputProj]["TRANS_TYPE_CODE"];
                                                oDrAddOrderDistExt["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                                oDrAddOrderDistExt["USER_SL_NO"] = rowsInputProj[iRowInputProj]["USER_SL_NO"];
                                                oDrAddOrderDistExt["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                                // When several external resources share an address,
                                                // the first match's EMAIL_ADDRESS_ID is used.
                                                rowsRoleExt = oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Select("EMAIL_ADDRESS = '" + rowsInputProj[iRowInputProj]["EMAIL_ADDRESS"] + "'");
                                                if (rowsRoleExt != null && rowsRoleExt.Length > 0)
                                                {
                                                    oDrAddOrderDistExt["EMAIL_ADDRESS_ID"] = rowsRoleExt[0]["EMAIL_ADDRESS_ID"];
                                                }
                                                oDsTransType.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Add(oDrAddOrderDistExt);
                                            }
                                        }
                                    }
                                }
                                if (ManageOrderTransTypeDistributionList(oDsTransType) is CEnumerator.ReturnCode.Failed)
                                {
                                    return eRc;
                                }
                            }
                        }

                    }
                    // Lifecycle status links per trans type: one ManageTransTypeLCS call is made
                    // for each ADD_TRANS_TYPE row, with status rows selected by TRANS_TYPE_CODE.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LCSDistOptionSettings)
                        && oDsInputUpdateProject != null && oDsInputUpdateProject.Tables.Contains("ADD_TRANS_TYPE") && oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows.Count > 0)
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.LCSDistOptionSettings);
                        oDsProject = new DataSet();
                        oDsManageTransTypeLCS = new DataSet();
                        oDsManageTransTypeLCS = GetSchemaManageTransTypeLCS();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            for (int iRow = 0; iRow < oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows.Count; iRow++)
                            {
                                oDsTransType = new DataSet();
                                oDsTransType = oDsManageTransTypeLCS.Clone();
                                oDrAddTransType = oDsTransType.Tables["INPUT_MAIN"].NewRow();
                                oDrAddTransType["PROCESS_ID"] = (iRow + 1);
                                oDrAddTransType["ORDER_ID"] = iCopiedProjID;
                                oDsTransType.Tables["INPUT_MAIN"].Rows.Add(oDrAddTransType);
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("TRANS_TYPE_LCS_DTL") && oDsProject.Tables["TRANS_TYPE_LCS_DTL"] != null && oDsProject.Tables["TRANS_TYPE_LCS_DTL"].Rows.Count > 0)
                                {
                                    rowsInputProj = oDsProject.Tables["TRANS_TYPE_LCS_DTL"].Select("TRANS_TYPE_CODE = '" + oDsInputUpdateProject.Tables["ADD_TRANS_TYPE"].Rows[iRow]["TRANS_TYPE_CODE"] + "'");
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                        {
                                            oDrAddTransType = oDsTransType.Tables["ADD_TRANS_TYPE_LCS"].NewRow();
                                            oDrAddTransType["PROCESS_ID"] = (iRow + 1);
                                            oDrAddTransType["STATUS_CODE"] = rowsInputProj[iRowInputProj]["STATUS_CODE"];
                                            oDrAddTransType["TRANS_TYPE_CODE"] = rowsInputProj[iRowInputProj]["TRANS_TYPE_CODE"];
                                            oDsTransType.Tables["ADD_TRANS_TYPE_LCS"].Rows.Add(oDrAddTransType);
                                        }
                                    }
                                }
                                if (ManageTransTypeLCS(oDsTransType) is CEnumerator.ReturnCode.Failed)
                                {
                                    return eRc;
                                }
                            }
                        }
                    }
                    // Lifecycle distribution options are built per ADD_LCS row, matched by
                    // STATUS_CODE, and saved with one ManageOrderLifecycleDistributionOption call
                    // each.
                    if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderLifecycleDistSettings)
                        && oDsInputUpdateProject != null && oDsInputUpdateProject.Tables.Contains("ADD_LCS") && oDsInputUpdateProject.Tables["ADD_LCS"].Rows.Count > 0)
                    {
                        eProjectPropertiesCollated = new List<CEnumerator.Project.ProjectProperties>();
                        eProjectPropertiesCollated.Add(CEnumerator.Project.ProjectProperties.OrderLifecycleDistSettings);
                        oDsProject = new DataSet();
                        oDsManageOrderLCSDistOption = new DataSet();
                        oDsManageOrderLCSDistOption = GetSchemaManageOrderLifecycleDistributionOption();
                        if (GetProjectDetails(iProjectID, moBaton.msLoginName, ref oDsProject, eProjectPropertiesCollated) == CEnumerator.ReturnCode.Successful)
                        {
                            for (int iRow = 0; iRow < oDsInputUpdateProject.Tables["ADD_LCS"].Rows.Count; iRow++)
                            {
                                oDsLinkedProjectDetails = new DataSet();
                                oDsLinkedProjectDetails = oDsManageOrderLCSDistOption.Clone();
                                oDrAddOrderDistLCS = oDsLinkedProjectDetails.Tables["INPUT_MAIN"].NewRow();
                                oDrAddOrderDistLCS["PROCESS_ID"] = (iRow + 1);
                                oDrAddOrderDistLCS["ORDER_ID"] = iCopiedProjID;
                                oDsLinkedProjectDetails.Tables["INPUT_MAIN"].Rows.Add(oDrAddOrderDistLCS);
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("LCS_DIST_OPTION_USER_DTL") && oDsProject.Tables["LCS_DIST_OPTION_USER_DTL"] != null && oDsProject.Tables["LCS_DIST_OPTION_USER_DTL"].Rows.Count > 0)
                                {
                                    rowsInputProj = oDsProject.Tables["LCS_DIST_OPTION_USER_DTL"].Select("STATUS_CODE = '" + oDsInputUpdateProject.Tables["ADD_LCS"].Rows[iRow]["STATUS_CODE"] + "'");
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                        {
                                            oDrAddOrderDist = oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].NewRow();
                                            oDrAddOrderDist["PROCESS_ID"] = (iRow + 1);
                                            oDrAddOrderDist["LOGIN_NAME"] = rowsInputProj[iRowInputProj]["LOGIN_NAME"];
                                            oDrAddOrderDist["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                            oDrAddOrderDist["STATUS_CODE"] = rowsInputProj[iRowInputProj]["STATUS_CODE"];
                                            oDrAddOrderDist["USER_SL_NO"] = rowsInputProj[iRowInputProj]["USER_SL_NO"];
                                            oDrAddOrderDist["NO_OF_COPIES"] = rowsInputProj[iRowInputProj]["NO_OF_COPIES"];
                                            oDrAddOrderDist["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                            oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Add(oDrAddOrderDist);
                                        }
                                    }
                                }
                                if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("LCS_DIST_OPTION_USER_GROUP_DTL") && oDsProject.Tables["LCS_DIST_OPTION_USER_GROUP_DTL"] != null && oDsProject.Tables["LCS_DIST_OPTION_USER_GROUP_DTL"].Rows.Count > 0)
                                {
                                    rowsInputProj = oDsProject.Tables["LCS_DIST_OPTION_USER_GROUP_DTL"].Select("STATUS_CODE = '" + oDsInputUpdateProject.Tables["ADD_LCS"].Rows[iRow]["STATUS_CODE"] + "'");
                                    if (rowsInputProj != null && rowsInputProj.Length > 0)
                                    {
                                        for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                        {
                                            oDrAddOrderDistGrp = oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].NewRow();
                                            oDrAddOrderDistGrp["PROCESS_ID"] = (iRow + 1);
                                            oDrAddOrderDistGrp["GROUP_CODE"] = rowsInputProj[iRowInputProj]["GROUP_CODE"];
                                            oDrAddOrderDistGrp["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                            oDrAddOrderDistGrp["STATUS_CODE"] = rowsInputProj[iRowInputProj]["STATUS_CODE"];
                                            oDrAddOrderDistGrp["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                            oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Add(oDrAddOrderDistGrp);
                                        }
                                    }
                                }
                                if (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Extended_Resources) && oDsInputUpdateProject != null
                                    && oDsInputUpdateProject.Tables.Contains("ADD_ORDER_RESOURCES_EXTERNAL") && oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Rows.Count > 0)
                                {
                                    if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables.Contains("LCS_DIST_OPTION_USER_EXT_DTL") && oDsProject.Tables["LCS_DIST_OPTION_USER_EXT_DTL"] != null && oDsProject.Tables["LCS_DIST_OPTION_USER_EXT_DTL"].Rows.Count > 0)
                                    {
                                        rowsInputProj = oDsProject.Tables["LCS_DIST_OPTION_USER_EXT_DTL"].Select("STATUS_CODE = '" + oDsInputUpdateProject.Tables["ADD_LCS"].Rows[iRow]["STATUS_CODE"] + "'");
                                        if (rowsInputProj != null && rowsInputProj.Length > 0)
                                        {
                                            for (int iRowInputProj = 0; iRowInputProj < rowsInputProj.Length; iRowInputProj++)
                                            {
                                                oDrAddOrderDistExt = oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].NewRow();
                                                oDrAddOrderDistExt["PROCESS_ID"] = (iRow + 1);
                                                oDrAddOrderDistExt["STATUS_CODE"] = rowsInputProj[iRowInputProj]["STATUS_CODE"];
                                                oDrAddOrderDistExt["USER_TYPE"] = rowsInputProj[iRowInputProj]["USER_TYPE"];
                                                oDrAddOrderDistExt["USER_SL_NO"] = rowsInputProj[iRowInputProj]["USER_SL_NO"];
                                                oDrAddOrderDistExt["DIST_LIST_ID"] = rowsInputProj[iRowInputProj]["DIST_LIST_ID"];
                                                // External users are resolved to the new external
                                                // resources by email address, as in the trans type
                                                // distribution step.
                                                rowsRoleExt = oDsInputUpdateProject.Tables["ADD_ORDER_RESOURCES_EXTERNAL"].Select("EMAIL_ADDRESS = '" + rowsInputProj[iRowInputProj]["EMAIL_ADDRESS"] + "'");
                                                if (rowsRoleExt != null && rowsRoleExt.Length > 0)
                                                {
                                                    oDrAddOrderDistExt["EMAIL_ADDRESS_ID"] = rowsRoleExt[0]["EMAIL_ADDRESS_ID"];
                                                }
                                                oDsLinkedProjectDetails.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Add(oDrAddOrderDistExt);
                                            }
                                        }
                                    }
                                }
                                if (ManageOrderLifecycleDistributionOption(oDsLinkedProjectDetails) is CEnumerator.ReturnCode.Failed)
                                {
                                    return eRc;
                                }
                            }
                        }
                    }
                    // The second update sends the rules and rule details. The area, system and
                    // distribution calls above have already been made inside the same transaction.
                    oDsUpdateProject.AcceptChanges();

                    if (UpdateProject(oDsUpdateProject) is CEnumerator.ReturnCode.Failed)
                    {
                        return eRc;
                    }
                }
                // Reached only when every requested step succeeded. Any Failed return or exception
                // before this point leaves eRc Failed.
                eRc = CEnumerator.ReturnCode.Successful;

                // eStartedTrans is cleared before committing so the finally block does not commit
                // or roll back a second time.
                if (eStartedTrans is CEnumerator.ReturnCode.Successful)
                {
                    eStartedTrans = CEnumerator.ReturnCode.Failed;

                    // If the commit fails, the error is logged and Failed is returned directly.
                    // eStartedTrans is already Failed, so the finally block does not attempt a
                    // rollback.
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTrans) is not CEnumerator.ReturnCode.Successful)
                    {
                        oTools.TransactionErrorLogger("Method Name : CopyPasteProject" + "\t" + " Transaction Commit Failed");
                        return CEnumerator.ReturnCode.Failed;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception message is added inside message 1. eRc keeps its value, so the
                // finally block rolls back when a transaction was open.
                lstTemp = new List<string>();
                lstTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, lstTemp), "", -1, -1, "");
            }
            finally
            {

                if (eRc is CEnumerator.ReturnCode.Successful)
                {
                    // Commit the transaction if and only if it has been opened here.
                    if (eStartedTrans is CEnumerator.ReturnCode.Successful)
                    {
                        eStartedTrans = CEnumerator.ReturnCode.Failed;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTrans) is not CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Commit Failed");
                            eRc = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Rollback the transaction if and only if it has been opened here.
                    if (eStartedTrans is CEnumerator.ReturnCode.Successful)
                    {
                        // This branch handles every Failed return and every exception raised after
                        // the transaction started.
                        eStartedTrans = CEnumerator.ReturnCode.Failed;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollbackTrans) is not CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Rollback Failed");
                            eRc = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Diagnosis_Ended);

                // The locals are only set to null here; none of them is disposed.
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oCustomProperty = null;
                oDsProject = null;
                oDsInputCreateProject = null;
                oDsUpdateProject = null;
                oDsInputUpdateProject = null;
                oDsProjectDetails = null;
                oDsCustomProperties = null;
                oDsTransType = null;
                oDsManageTransTypeDistList = null;
                oDsRules = null;
                oDsInputProj = null;
                oDsManageArea = null;
                oDsManageAreaSchema = null;
                oDsManageSystem = null;
                oDsManageSystemSchema = null;
                oDsManageTransTypeLCS = null;
                oDsManageFileMatchingOption = null;
                oDsFileMatchingOption = null;
                oDsManageOrderLCSDistOption = null;
                oDsLinkedProjectDetails = null;
                oDsGetCreatedByGenoDtl = null;
                oDsResDetails = null;
                oDsResources = null;
                oDsSystemResources = null;
                oDsSystemVendors = null;
                dtRuleSetDetails = null;
                oDr = null;
                rowInputProj = null;
                oDrAddRuleSet = null;
                oDrAddDetails = null;
                oDrAddRules = null;
                oDrAddRuleDetails = null;
                oDrAddCustRuleDetails = null;
                oDrAddSetting = null;
                oDrAddTransType = null;
                oDrAddSystem = null;
                oDrAddTransTypeMail = null;
                oDrAddTransTypeAuto = null;
                oDrAddFileMatching = null;
                oDrManageArea = null;
                oDrAddLCS = null;
                oDrManageSystem = null;
                oDrAddOrderDist = null;
                oDrAddOrderDistGrp = null;
                oDrAddOrderDistExt = null;
                oDrAddOrderDistLCS = null;

                rowsRuleSet = null;
                rowsRuleDetails = null;
                rowsRule = null;
                rowsCustomRule = null;
                rowsProp = null;
                rowsRoleExt = null;
                rowsInputProj = null;
                view = null;

                lstTemp = null;
                eProjectPropertiesCollated = null;
                iUOMMap = null;
                iUpdateOptions = null;
            }
            // Returned after the finally block, so a failed commit or rollback there turns the
            // result into Failed.
            return eRc;
        }
    }
}
