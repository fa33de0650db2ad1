/*
 * Works out which permission field name to check, and which denial message to show, for one action
 * on one kind of object at one security level. The object kind comes from the name of the type
 * that declares the action's type. The action comes from its name string, taken through
 * GetSecurityTypeName, and both then pick cases in nested string switches. Org and Master requests
 * are folded into the workflow table, and GENEALOGY requests into the object tables, before any
 * lookup. The field name is returned and the message is written back through the ref parameter.
 * Document actions whose field depends on status are handed to GetSecurityAccessFieldBasedOnStatus
 * with the object id, and a diagnostics Begin/End pair brackets every call.
 */
using Newtonsoft.Json;
using System;
using System.Resources;
using System.Web;
using static Wrench_Shared.CConstant;
using static Wrench_Shared.CEnumerator;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using SecurityLevel = Wrench_Shared.CEnumerator.SecurityLevel;

namespace PelvaNix
{
    public partial class CSecurity
    {

        #region Security functions

        /// <summary>
        /// Maps a security level, an action and the object type to the name of the permission field
        /// to check, and sets the denial message through sMessage. For WORKFLOW, an action with no
        /// mapping throws. For any other level, an unmatched level, object or action returns an
        /// empty string and leaves sMessage as the caller passed it, so callers must handle an
        /// empty field name.
        /// </summary>
        private string GetSecurityAccessFields<T>(SecurityLevel eSecrurityLevel, T eSecurityType, ref string sMessage, int iLevelRelatedId, int iObjectId = 0)
        {
            // The diagnostics object is created before the try block so that the finally block can
            // always close the Begin/End pair it opens.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            // Holds the object kind parsed from the name of the type that declares the action's
            // type. At the workflow level it picks the message variants, and at every other level
            // it drives the outer switch. TryParse assigns this variable whether or not it
            // succeeds, so the Objects.None start value is never read. As a precondition, the
            // action's type must be nested in a type whose name spells an Objects member exactly,
            // since the generic TryParse compares case-sensitively. A non-nested action type has
            // no ReflectedType, so reading its Name fails before any parse.
            Objects eEntityTypeBaton = Objects.None;
            // Stays empty unless a case assigns it. That empty value is the method's only signal
            // of "no field" on every path that returns without a match, including the by-action
            // default at the workflow level. A caller that tests only for a non-empty name
            // therefore sees an unmapped action and a refused Org or Master action the same way.
            string sUserAccess = string.Empty;
            // Declared outside the workflow block so that the by-action default branch can still
            // reach the action's name and put it into message 269 after the switch has failed to
            // match it.
            string sSecurityType = string.Empty;

            // Everything up to both returns runs inside this try, but nothing here catches an
            // exception. A failed parse, a GetMessage failure, the cast of message 40, an unknown
            // workflow action and any error from the status lookup all leave the method unchanged.
            // They pass only through the finally block, which logs End.
            try
            {
                // This Begin call is paired with the End call in the finally block, which runs on
                // every exit from the method, including thrown exceptions and the early return for
                // status-based document actions.
                objDiag.WrenchDiagnosis(DiagnosisTrigger.Begin);

                // Get enum
                if (!Enum.TryParse(eSecurityType.GetType().ReflectedType.Name, out eEntityTypeBaton))
                {
                    // This message is shared with the throw for an unknown workflow action, so the
                    // text alone does not tell the two failures apart.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NONE, 2));
                }

                // Rights on an object type (CheckObjectTypeSecurity) and on a master item are kept per action for
                // every object type, as the workflow level keeps them; a genealogy node keeps the rights of its objects.
                bool bByAction = eSecrurityLevel == SecurityLevel.Org || eSecrurityLevel == SecurityLevel.Master;
                // eSecrurityLevel is a value parameter, so rewriting it changes only this call's
                // copy and never the caller's level. bByAction keeps the one fact the rewrite
                // would erase, namely that the caller asked at Org or Master level, and the
                // workflow default reads it later. Example: Master with action Edit on a snag kind
                // follows the workflow table and yields CAN_EDIT with message 68, exactly as a
                // WORKFLOW request would.
                if (bByAction)
                {
                    // From here on, an Org or Master request can only be told apart from a
                    // WORKFLOW one through bByAction. All three levels therefore return the same
                    // field names, and differ only in what happens to an action that has no label.
                    eSecrurityLevel = SecurityLevel.WORKFLOW;
                }
                else if (eSecrurityLevel == SecurityLevel.GENEALOGY)
                {
                    // A GENEALOGY request then uses the OBJECT tables below. Example: a document
                    // at GENEALOGY asking Edit reaches the status-based branch with iObjectId, and
                    // a drawing at GENEALOGY asking Copy gets CAN_COPY with message 65. No level
                    // is rewritten to SECTION, MODULE or ORDER, so those tables serve only callers
                    // that pass those levels directly.
                    eSecrurityLevel = SecurityLevel.OBJECT;
                }

                //Get the Security model
                if (SecurityLevel.WORKFLOW == eSecrurityLevel)
                {
                    // Actions are matched by the SecurityTypes spelling of their value
                    // (GetSecurityTypeName); an action with none falls through to the default branch.
                    sSecurityType = GetSecurityTypeName(eSecurityType);
                    // The case labels are nameof strings, so only the bare member name counts and
                    // matching is ordinal and case-sensitive. A member named Create in any enum
                    // lands in the first group, while EDIT_SUBMITTAL and Edit_Submittal are
                    // distinct labels. Two labels in one switch that yield the same string fail to
                    // compile. An alias whose member name is already listed therefore needs no new
                    // label, and adding one would not build.
                    switch (sSecurityType)
                    {
                        // Five spellings reach one decision, which depends only on the parsed
                        // object kind and not on which label matched. Example: CREATE_SUBMITTAL on
                        // a submittal kind gives CAN_ADD and message 66. Create with the object
                        // kind ISSUES gives CAN_EDIT and message 68, the same pair an Edit request
                        // on that kind returns.
                        case nameof(SecurityTypes.Create):
                        // Processing (creating) a transmittal is the Create right of the transmittal object type.
                        case nameof(CEnumerator.Transmittal.Security.ProcessTransmittal):
                        // Updating a transmittal of current revisions (TRANSMITTED_DOCUMENTS) asks what creating one asks (ProcessTransmittal, CTransmittal.ValidateCreateTransmittal).
                        case nameof(CEnumerator.Transmittal.Security.TRANSMITTED_DOCUMENTS):
                        case nameof(CEnumerator.Submittal.Security.CREATE_SUBMITTAL):
                        // Inserting a BOQ item (ManageBOQ's add) is the Create right of the bill of quantities object type.
                        case nameof(CEnumerator.BillOfQuantity.Security.Insert):
                            
                            // Snagging, issues and both NCR types have no separate add permission
                            // in this level. Creating one of them is checked against the edit
                            // field and uses the edit message.
                            if (eEntityTypeBaton != Objects.SNAGGING && eEntityTypeBaton != Objects.ISSUES && eEntityTypeBaton != Objects.NCR_QUALITY && eEntityTypeBaton != Objects.NCR_SAFETY)
                            {
                                // CAN_ADD is also the field the OBJECT tables return for Create on
                                // documents, projects, tasks, drawings, parts, BOQs and forms. The
                                // messages differ: projects and tasks pass 66 as here, while
                                // documents, drawings, parts, BOQs and forms pass 96. The same add
                                // request can therefore show a different denial text depending on
                                // the level it is asked at.
                                sUserAccess = "CAN_ADD";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 66).ToString();
                            }
                            else
                            {
                                // Both values are written together. The caller receives the edit
                                // field and the same message an Edit request would produce, so a
                                // later check on CAN_EDIT cannot tell whether the user was
                                // creating or editing a snag, issue or NCR.
                                sUserAccess = "CAN_EDIT";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                            }
                            
                            break;
                              
                        // Risk create and edit share the generic edit field at this level.
                        // RISK_MANAGEMENT checks them against its own field only at MODULE level.
                        case nameof(SecurityTypes.Edit):
                        case nameof(SecurityTypes.EditRisk):
                        case nameof(SecurityTypes.CreateRisk):
                        // Editing a submittal is the Edit right of the submittal object type.
                        case nameof(CEnumerator.Submittal.Security.EDIT_SUBMITTAL):
                        // This label and EDIT_SUBMITTAL above it are separate strings, because the
                        // switch compares case-sensitively. Both must stay listed for either
                        // spelling to map to CAN_EDIT. Removing one sends that spelling to the
                        // default branch, which throws at WORKFLOW and refuses with message 269 at
                        // Org or Master.
                        case nameof(CEnumerator.Submittal.Security.Edit_Submittal):
                        // Updating or detaching a submittal's files (ADD_OR_EDIT_SUBMITTALS) is the Edit right of the submittal object type,
                        // which attaching them (AttachSubmittalFiles) asks as EDIT_SUBMITTAL.
                        case nameof(CEnumerator.Submittal.Security.ADD_OR_EDIT_SUBMITTALS):
                        // Registering a submittal's file from an existing file (RegisterSubmittalFiles) adds a file to the submittal, which
                        // AttachSubmittalFiles asks as EDIT_SUBMITTAL: the same Edit right.
                        case nameof(CEnumerator.Submittal.Security.ADD_FILE_FROM_EXISTING_FILE):
                        // Modifying an object (a package, a risk register) is its Edit right, as Masters.Security's Modify is EDIT;
                        // CheckModify (a checklist rule) and xModify (a snag group) are spellings of the same right.
                        case nameof(CEnumerator.Package.Security.Modify):
                        case nameof(CEnumerator.Masters.Security.CheckModify):
                        // The edit right UpdateCustomCharMaster names for a characteristic (EDIT_RIGHT).
                        case nameof(CEnumerator.Masters.Security.EDIT_RIGHT):
                        case nameof(CEnumerator.SnagList.Security.xModify):
                        // Removing a notification rule on snags, issues, NCRs or risks (ValidateRemoveNotificationConfiguration's AddEdit) is that type's Edit right.
                        case nameof(CEnumerator.SnagList.Security.AddEdit):
                        // Writing on the distribution list master section (UpdateDLMaster) is the Edit right of the masters, beside
                        // the VIEW its create and the DEL its remove ask of them.
                        case nameof(CEnumerator.Masters.Security.APPLICATIONS_DISTRIBUTION_LIST_MASTER):
                        // Modifying a tender's management team (ManageTenderBidEvaluators) is the project object type's Edit right.
                        case nameof(CEnumerator.Project.Security.MODIFY_TENDER_MANAGEMENT_TEAM):
                        // Setting up a project's RFI types (ManageProjectRFITypes asks the RFI right, read-write) is the project object type's Edit right.
                        case nameof(CEnumerator.Project.Security.RFI):
                        // Managing a project's tenders (ValidateReviseTender, on the object type Order) is the same Edit right.
                        case nameof(CEnumerator.Project.Security.ProjectTenderManagement):
                        // Updating a vendor prequalification's information is the Edit right of vendor management.
                        case nameof(CEnumerator.VendorManagement.Security.UpdatePrequalificationInfo):

                            // Every label in this group returns CAN_EDIT whatever the object kind.
                            // Example: Modify with the object kind RFI_DOC gives CAN_EDIT with
                            // message 67, and Modify with any other kind, such as a package, gives
                            // CAN_EDIT with message 68.
                            sUserAccess = "CAN_EDIT";
                            // The permission field is the same for every object type here. Only
                            // the message differs for RFI_DOC.
                            if (eEntityTypeBaton != Objects.RFI_DOC)
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                            }
                            else
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 67).ToString();
                            }

                            break;

                        // All five labels give CAN_DELETE. Only the message varies: 69 when the
                        // object kind is BOM and 70 otherwise. Example: TRANSMITT_OPERATIONS on a
                        // transmittal kind gives CAN_DELETE with message 70, and Full on a snag
                        // kind gives the same pair.
                        case nameof(SecurityTypes.Delete):
                        // Removing a submittal in authoring is the Delete right of the submittal object type.
                        case nameof(CEnumerator.Submittal.Security.REMOVE_IN_AUTH):
                        // The full snag list access RemoveSnagGroup asks to remove a snag group is the Delete right, as RemoveNCRGroup asks Delete of an NCR group.
                        case nameof(CEnumerator.SnagList.Security.Full):
                        // Removing an issue group (ValidateRemoveIssueGroup's TASK_MAKE) asks the same, as removing a snag or an NCR group does.
                        case nameof(CEnumerator.IssueList.Security.TASK_MAKE):
                        // Removing a transmittal (ValidateRemoveTransmittal's TRANSMITT_OPERATIONS, its only caller, CTransmittal.RemoveTransmittal) is the Delete right of the transmittal object type.
                        case nameof(CEnumerator.Transmittal.Security.TRANSMITT_OPERATIONS):

                            sUserAccess = "CAN_DELETE";
                            // The object-level Delete cases elsewhere in this method use other
                            // messages: 113 for documents, drawings, parts and forms, and 70 for
                            // projects, tasks and BOQs. The BOM variant here exists only at the
                            // workflow level.
                            if (eEntityTypeBaton == Objects.BOM)
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 69).ToString();
                            }
                            else
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 70).ToString();
                            }

                            break;

                        // Every label here gives CAN_VIEW with message 64, with no variant per
                        // object kind. ViewCost maps to the general view field at this level,
                        // while the EVM_COST module case maps the same name to VIEW_CST with
                        // message 241. A cost view is therefore checked against different fields
                        // at WORKFLOW and MODULE level.
                        case nameof(SecurityTypes.View):
                        case nameof(SecurityTypes.ViewCost):
                        // Viewing the work orders (certificates of payment) of a project is the View right of the project type.
                        case nameof(CEnumerator.Project.Security.WO_SEC_View):
                        // Reading a class's characteristic links (GetCustomClassCharLinkList/Details pass Operations.View with it) is the masters' View right.
                        case nameof(CEnumerator.Masters.Security.CustomPropertyTemplate):
                        // Reading a risk (Risk.Security.READ) is the View right of risk objects.
                        case nameof(CEnumerator.Risk.Security.READ):
                        // Setting a notification rule on a project's snags, issues, NCRs or risks (ValidateCreateNotificationConfiguration) asks the View right of that type.
                        case nameof(CEnumerator.SnagList.Security.SnagListView):
                        case nameof(CEnumerator.IssueList.Security.IssueListView):
                        case nameof(CEnumerator.NCRSafety.Security.NCRSafetyView):
                        case nameof(CEnumerator.NCRQuality.Security.NCRQualityView):
                        // The R label below compares only the string "R". SnagList.Security.R,
                        // which the SNAGGING and ISSUES module cases name, lands here too when
                        // asked at WORKFLOW, Org or Master level. There it gives CAN_VIEW with
                        // message 64, not the module's edit field.
                        case nameof(CEnumerator.Risk.Security.RiskView):
                        // Changing such a rule (ValidateUpdateNotificationConfiguration) asks its read right, R, which is the View right too.
                        case nameof(CEnumerator.NCRSafety.Security.R):

                            sUserAccess = "CAN_VIEW";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                            break;

                        // Approve and Complete are checked against the same completion field. Only
                        // the message depends on the object type.
                        case nameof(SecurityTypes.Approve):
                        // Example: Complete with the object kind COP gives CAN_COMPLETE with
                        // message 72. ApproveOwnRights with the kind TASK gives CAN_COMPLETE with
                        // message 71. COMPLETE_SUBMITTAL on a submittal kind falls through to
                        // message 73, the same message the Release case below uses.
                        case nameof(SecurityTypes.Complete):
                        // Approving (or rejecting) time logs as their approver (CTimeSheet.ValidateApprove's ApproveOwnRights) is the timesheet's Approve right.
                        case nameof(CEnumerator.TimeSheet.Security.ApproveOwnRights):
                        // Completing a submittal is the Complete right of the submittal object type.
                        case nameof(CEnumerator.Submittal.Security.COMPLETE_SUBMITTAL):

                            sUserAccess = "CAN_COMPLETE";
                            if (eEntityTypeBaton == Objects.JMS || eEntityTypeBaton == Objects.TASK || eEntityTypeBaton == Objects.CHANGE_NOTE)
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 71).ToString();
                            }
                            else if(eEntityTypeBaton == Objects.COP)
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 72).ToString();
                            }
                            else
                            {
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 73).ToString();
                            }

                            break;
                        // Releasing a transmittal (ValidateRelease's RELEASE) is the release right of its object type, CAN_RELEASE, the field
                        // a transmittal's group rights keep for it (CSecurity.GetSecurityAccessFieldID), as a document's Release is at the object level.
                        case nameof(SecurityTypes.Release):
                        // Releasing a transmittal of current revisions (ValidateRelease's RELEASE_PUBLIC, CTransmittal.ValidateRelease) is that release right too.
                        case nameof(CEnumerator.Transmittal.Security.RELEASE_PUBLIC):

                            // CAN_RELEASE with message 73 is also what the document table returns
                            // for both Approve and Release, and what the BOQ object table returns
                            // for Release. A release check on these kinds therefore resolves to
                            // one field name at WORKFLOW and OBJECT level.
                            sUserAccess = "CAN_RELEASE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 73).ToString();

                            break;
                        // Copying (PersonalFolderCopy's CanCopyPersonalFolder) is the copy right, CAN_COPY, as a genealogy node keeps it for its objects.
                        case nameof(SecurityTypes.Copy):

                            // Only the bare Copy action maps here. The document copy variants
                            // CopyWorkInProgress, CopyTransmittalReleased and
                            // CopyWorkFlowCompleted have no label at this level. They reach the
                            // default, which refuses with message 269 under Org or Master and
                            // throws under WORKFLOW.
                            sUserAccess = "CAN_COPY";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 65).ToString();

                            break;
                        case nameof(SecurityTypes.Print):
                             
                            // This fixed field applies only when the level is WORKFLOW, Org or
                            // Master. A document's Print at OBJECT or GENEALOGY level goes to the
                            // status-based lookup instead. The print variants PrintWorkInProgress,
                            // PrintTransmittalReleased and PrintWorkFlowCompleted have no label
                            // here.
                            sUserAccess = "CAN_PRINT";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 74).ToString();

                            break;

                        case nameof(SecurityTypes.ByPass):
                             
                            // The same CAN_BYPASS and message 75 pair appears in the document,
                            // drawing, part and BOQ object tables. A ByPass check on these kinds
                            // therefore yields one field at WORKFLOW and OBJECT level. A task at
                            // OBJECT level has no ByPass label and returns empty.
                            sUserAccess = "CAN_BYPASS";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 75).ToString();

                            break;

                        case nameof(SecurityTypes.ReassignResource):

                            // Resource reassignment keeps CAN_REASSIGN_RESOURCES with message 76
                            // in the document, drawing, part and BOQ tables as well. The three
                            // finer reassign actions further down each have their own field and
                            // message.
                            sUserAccess = "CAN_REASSIGN_RESOURCES";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 76).ToString();

                            break;

                        case nameof(SecurityTypes.ReDirect):

                            sUserAccess = "CAN_REDIRECT";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 77).ToString();

                            break;
                         
                        case nameof(SecurityTypes.Regret):

                            // Regret, ManageTaskCode, IdeationModerator, AdminTimeLogs,
                            // AddToWrench, Share and AdministerSession have labels only in this
                            // workflow table. Asked at OBJECT, MODULE or SECTION level, they match
                            // no case, and the method returns an empty field with sMessage left as
                            // passed.
                            sUserAccess = "CAN_REGRET";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 78).ToString();

                            break;

                        case nameof(SecurityTypes.ManageTaskCode):

                            sUserAccess = "CAN_MANAGE_TASKCODE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 79).ToString();

                            break;

                        case nameof(SecurityTypes.IdeationModerator):

                            sUserAccess = "CAN_MODERATOR";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 80).ToString();

                            break;
                        // The field is the same in both branches. Only the message depends on
                        // whether the object is a document, drawing or BOM.
                        case nameof(SecurityTypes.StartWorkFlow):
                              
                            // Example: a StartWorkFlow request with the object kind DOC gives
                            // message 81, and one with the kind TASK gives message 82. The object
                            // tables keep the same split: 81 for documents and drawings, and 82
                            // for tasks, parts and BOQs.
                            if (eEntityTypeBaton == Objects.DOC || eEntityTypeBaton == Objects.DWG || eEntityTypeBaton == Objects.BOM)
                            {
                                sUserAccess = "CAN_START_WORKFLOW";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 81).ToString();
                            }
                            else
                            {
                                sUserAccess = "CAN_START_WORKFLOW";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 82).ToString();
                            }

                            break;

                        case nameof(SecurityTypes.AdminTimeLogs):

                            sUserAccess = "CAN_ADMIN_TIME_LOGS";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 83).ToString();

                            break;

                        case nameof(SecurityTypes.Submit):
                        // Submitting a submittal is the Submit right of the submittal object type.
                        case nameof(CEnumerator.Submittal.Security.SUBMIT_SUBMITTAL):

                            // Submit and SUBMIT_SUBMITTAL share CAN_SUBMIT with message 84. The
                            // joint measurement sheet and certificate of payment submits in the
                            // project object table are different member names with their own
                            // fields, CAN_SUBMIT_JMS and CAN_SUBMIT_COP. They do not match this
                            // case.
                            sUserAccess = "CAN_SUBMIT";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 84).ToString();

                            break;

                        case nameof(SecurityTypes.FlushWorkflow):

                            // The same CAN_FLUSH_WORKFLOW and message 85 pair is returned by the
                            // document, task and drawing object tables. The part and BOQ object
                            // tables have no FlushWorkflow label, so a flush asked on those kinds
                            // at OBJECT level returns an empty field.
                            sUserAccess = "CAN_FLUSH_WORKFLOW";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 85).ToString();

                            break;
                        case nameof(SecurityTypes.Publish):

                            // Publish shares message 86 with the tender module case, which returns
                            // PUBLISH_TENDER instead. PublishTender in the project object table is
                            // a different member name and resolves to CAN_PUBLISH_TENDER with
                            // message 222.
                            sUserAccess = "CAN_PUBLISH";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 86).ToString();

                            break;

                        case nameof(SecurityTypes.TransmitOldRevision):
                        // This label, TransmitOldRevision and REFERENCE_DOCUMENTS all yield
                        // CAN_TRANSMIT_OLD_REVISION with message 87. TRANSMITTED_DOCUMENTS, in the
                        // Create group, yields CAN_ADD. Updating a transmittal is therefore
                        // checked against different fields depending on which of the two actions
                        // the caller passes.
                        case nameof(CEnumerator.Transmittal.Security.SetTransmittalRevisionForOldDocuments):
                        // Updating a transmittal of older revisions (REFERENCE_DOCUMENTS) asks what creating one asks (CTransmittal.ValidateCreateTransmittal).
                        case nameof(CEnumerator.Transmittal.Security.REFERENCE_DOCUMENTS):

                            sUserAccess = "CAN_TRANSMIT_OLD_REVISION";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 87).ToString();

                            break;
                        // Create and Edit of each cost item (budget, commitment, change order,
                        // change request) share one edit field.
                        case nameof(SecurityTypes.EditBudget):
                        // The EVM_COST module case maps EditBudget and CreateBudget to
                        // EDIT_CST_BUDGET with the same message 88. BUDGET_EDIT has no label
                        // there, so at MODULE level it returns an empty field, while here it
                        // resolves to CAN_EDIT_CST_BUDGET.
                        case nameof(SecurityTypes.CreateBudget):
                        // BUDGET_EDIT (payment terms of a budget line item) is the EditBudget right.
                        case nameof(CEnumerator.Cost.Security.BUDGET_EDIT):

                            sUserAccess = "CAN_EDIT_CST_BUDGET";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 88).ToString();

                            break;

                        case nameof(SecurityTypes.EditCommitment):
                        case nameof(SecurityTypes.CreateCommitment):

                            // Example: CreateCommitment here gives CAN_EDIT_CST_CMTMNT with
                            // message 89. At MODULE level for the EVM_COST kind, the same action
                            // gives EDIT_CST_CMTMNT with the same message 89.
                            sUserAccess = "CAN_EDIT_CST_CMTMNT";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 89).ToString();

                            break;

                        case nameof(SecurityTypes.EditChangeOrder):
                        case nameof(SecurityTypes.CreateChangeOrder):

                            sUserAccess = "CAN_EDIT_CST_CHG_ORD";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 90).ToString();

                            break;

                        // Change-order approval has its own field rather than being folded into
                        // the change-order edit field. It is CAN_APPR_REJ_CST_CHG_ORD here and
                        // APPR_REJ_CST_CHG_ORD at MODULE level, both with message 91.
                        case nameof(SecurityTypes.ApproveRejectChangeOrder):

                            sUserAccess = "CAN_APPR_REJ_CST_CHG_ORD";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 91).ToString();

                            break;
                        // These two names are distinct from RaiseChangeRequest and
                        // ApproveChangeRequest, which the document table maps. Neither of those
                        // has a label in this table, so asked at WORKFLOW they throw, and asked at
                        // Org or Master they are refused with message 269.
                        case nameof(SecurityTypes.EditChangeRequest):
                        case nameof(SecurityTypes.CreateChangeRequest):

                            sUserAccess = "CAN_EDIT_CST_CR";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 92).ToString();

                            break;

                        case nameof(SecurityTypes.Replace):

                            // CAN_REPLACE with message 93 is also what the part object table gives
                            // for Part.Security.ReplacePart. Plain Replace has no label in that
                            // table, so on a part at OBJECT level it returns an empty field.
                            sUserAccess = "CAN_REPLACE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 93).ToString();

                            break;

                        case nameof(SecurityTypes.AddToWrench):

                            sUserAccess = "CAN_ADD_TO_WRENCH";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 94).ToString();

                            break;

                        case nameof(SecurityTypes.Share):

                            sUserAccess = "CAN_SHARE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 95).ToString();

                            break;

                        case nameof(SecurityTypes.Obsolete):

                            // The document table maps Obsolete to the same field and message, and
                            // the tender module maps it to OBSOLETE_TENDER with the same message
                            // 97. HandleObsolete is a separate action with its own field.
                            sUserAccess = "CAN_OBSOLETE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 97).ToString();

                            break;

                        case nameof(SecurityTypes.Revise):

                            // Revise gives CAN_REVISE here and in the document table. The part and
                            // BOQ object tables send it to CAN_RAISE_CHANGE, and the tender module
                            // sends it to REVISE_TENDER. All of these use message 144, so only the
                            // field tells them apart.
                            sUserAccess = "CAN_REVISE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                            break;

                        case nameof(SecurityTypes.AdministerSession):

                            sUserAccess = "CAN_ADMIN_SESSION";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 256).ToString();

                            break;

                        case nameof(SecurityTypes.ReassignSelf):

                            // ReassignSelf, ReassignAdd and ReassignRemove keep the same three
                            // fields with messages 258, 259 and 260 in the document, project,
                            // drawing, part and BOQ tables. These checks therefore resolve alike
                            // at WORKFLOW and OBJECT level. A task has no such labels.
                            sUserAccess = "CAN_REASSIGN_SELF";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                            break;

                        case nameof(SecurityTypes.ReassignAdd):

                            sUserAccess = "CAN_REASSIGN_ADD";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                            break;

                        case nameof(SecurityTypes.ReassignRemove):

                            sUserAccess = "CAN_REASSIGN_REMOVE";
                            sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                            break;

                        // Unlike the other levels, the workflow level treats an unknown action as
                        // an error rather than returning an empty field.
                        default:

                            // An object type or master item has no field for such an action: its check refuses, naming the right.
                            if (bByAction)
                            {
                                // Example: a Master-level request for ManageBOQ, which has no
                                // workflow label, sets message 269 with the list argument
                                // "ManageBOQ", and the method returns the still-empty sUserAccess.
                                // The refusal is carried only by that empty result and the
                                // message, since no field is named.
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 269, new System.Collections.Generic.List<string> { sSecurityType }).ToString();
                                // Leaves only the switch. Control reaches the return below with
                                // sUserAccess still empty, so an Org or Master request never
                                // throws for an unknown action.
                                break;
                            }
                            // Reached only when the caller's level was WORKFLOW itself. The
                            // exception leaves the method after the finally block has logged End,
                            // and sMessage keeps whatever the caller passed, because no case has
                            // assigned it.
                            throw new NucleusException(CMsgManager.GetMessage(Modules.NONE, 2));

                    }

                    // Every workflow-level path that does not throw returns here. The object-kind
                    // tables below are never consulted for WORKFLOW, Org or Master requests, even
                    // for kinds such as documents whose object table maps many more actions.
                    return sUserAccess;
                }
                else
                {
                    // From here on, an action with no case leaves sUserAccess empty, and the empty
                    // value is returned rather than thrown.
                    string securityModel = GetSecurityTypeName(eSecurityType);

                    // Object kinds without a case here, such as COP, JMS, CHANGE_NOTE, BOM or
                    // RFI_DOC, which only the workflow table names, fall out of this switch. They
                    // return an empty field with sMessage unchanged at every non-workflow level.
                    switch (eEntityTypeBaton)
                    {
                        // The document kind maps at MODULE, OBJECT and SECTION level. At ORDER or
                        // any other level it matches neither condition and breaks with an empty
                        // field.
                        case Objects.DOC:

                            // MODULE and OBJECT levels use the same document field table.
                            if (eSecrurityLevel == SecurityLevel.MODULE || eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    // Create for a document yields CAN_ADD with message 96. The
                                    // same Create at WORKFLOW level on a document gives CAN_ADD
                                    // with message 66, so the field agrees across levels while the
                                    // denial text does not.
                                    case nameof(SecurityTypes.Create):

                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();

                                        break;

                                    // The field and message here match the workflow-level Obsolete
                                    // case.
                                    case nameof(SecurityTypes.Obsolete):

                                        sUserAccess = "CAN_OBSOLETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 97).ToString();

                                        break;

                                    case nameof(SecurityTypes.Revoke):

                                        // Revoke has labels only here and in the part table, both
                                        // CAN_REVOKE with message 98. At WORKFLOW level it has no
                                        // label, so it reaches the default.
                                        sUserAccess = "CAN_REVOKE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 98).ToString();

                                        break;

                                    // As at the workflow level, where a document's rights (CSecurity.ManageWorkflowSecurity) take the same field.
                                    case nameof(SecurityTypes.Revise):

                                        sUserAccess = "CAN_REVISE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                                        break;

                                    // A document's approval (ValidateRelease) is its release.
                                    case nameof(SecurityTypes.Approve):
                                    // A document's Approve here yields CAN_RELEASE. The same
                                    // Approve at WORKFLOW level yields CAN_COMPLETE, so a
                                    // document's approval is checked against different fields
                                    // depending on the level passed.
                                    case nameof(SecurityTypes.Release):

                                        sUserAccess = "CAN_RELEASE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 73).ToString();

                                        break;

                                    case nameof(SecurityTypes.CancelOthersCheckOut):

                                        // Several of the document actions from here on have no
                                        // workflow label, among them CancelOthersCheckOut,
                                        // ConvertToPDF, EditWorkInProgress and the print and scan
                                        // request actions. To get a field for them, callers must
                                        // ask at MODULE, OBJECT or GENEALOGY level.
                                        sUserAccess = "CAN_CANCEL_OTHERS_CHECKOUT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 99).ToString();

                                        break;

                                    case nameof(SecurityTypes.ConvertToPDF):

                                        sUserAccess = "CAN_CONVERTTO_PDF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 100).ToString();

                                        break;

                                    case nameof(SecurityTypes.ByPass):

                                        sUserAccess = "CAN_BYPASS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 75).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReDirect):

                                        sUserAccess = "CAN_REDIRECT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 77).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignResource):

                                        sUserAccess = "CAN_REASSIGN_RESOURCES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 76).ToString();

                                        break;

                                    case nameof(SecurityTypes.RaiseChangeRequest):

                                        // The drawing and part tables map RaiseChangeRequest to
                                        // the same CAN_RAISE_CHANGE field but with message 144,
                                        // the Revise message. For documents it takes message 101.
                                        sUserAccess = "CAN_RAISE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 101).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveChangeRequest):

                                        sUserAccess = "CAN_APPROVE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 102).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditWorkInProgress):

                                        // The WorkInProgress, TransmittalReleased and
                                        // WorkFlowCompleted labels of edit, view, copy and print
                                        // each return a fixed field. The plain Edit, View, Copy
                                        // and Print actions go through the status-based lookup at
                                        // the end of this switch instead.
                                        sUserAccess = "CAN_EDIT_WORK_IN_PROGRESS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 103).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditTransmittalReleased):

                                        // Message 104 is also the one the SECTION-level document
                                        // Edit case uses, paired there with
                                        // USER_ACCESS_EDIT_TRANSMITTAL_RELEASED.
                                        sUserAccess = "CAN_EDIT_TRANSMITTAL_RELEASED";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 104).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditWorkFlowCompleted):

                                        sUserAccess = "CAN_EDIT_WORKFLOW_COMPLETED";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 105).ToString();

                                        break;

                                    case nameof(SecurityTypes.HandleOldRevisions):

                                        sUserAccess = "CAN_HANDLE_OLD_REV";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 106).ToString();

                                        break;

                                    // Print and scan requests come in three pairs, each with its
                                    // own field: send uses messages 114 and 115, handle uses 107
                                    // and 108, and approve uses 109 and 110.
                                    case nameof(SecurityTypes.HandlePrintRequest):

                                        sUserAccess = "CAN_HANDLE_PR";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 107).ToString();

                                        break;

                                    case nameof(SecurityTypes.HandleScanRequest):

                                        sUserAccess = "CAN_HANDLE_SR";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 108).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApprovePrintRequest):

                                        sUserAccess = "CAN_APPROVE_PRINT_REQUEST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 109).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveScanRequest):

                                        sUserAccess = "CAN_APPROVE_SCAN_REQUEST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 110).ToString();

                                        break;

                                    case nameof(SecurityTypes.UpdateApprovalStatusCode):

                                        sUserAccess = "CAN_UPDATE_APP_STAT_CODE";
                                        // UpdateApprovalStatusCode uses message 111 through
                                        // ToString. The internal variant further down uses message
                                        // 40 through a cast, so the two status-code rights reach
                                        // their messages differently.
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 111).ToString();

                                        break;

                                    case nameof(SecurityTypes.HandleObsolete):

                                        // HandleObsolete and Obsolete are separate labels, with
                                        // separate fields and messages (112 and 97). Granting one
                                        // field does not answer the other check.
                                        sUserAccess = "CAN_HANDLE_OBSELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 112).ToString();

                                        break;

                                    case nameof(SecurityTypes.StartWorkFlow):

                                        sUserAccess = "CAN_START_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 81).ToString();

                                        break;

                                    case nameof(SecurityTypes.Delete):
                                        // A document's delete uses message 113, as drawings, parts
                                        // and forms do at OBJECT level. Projects, tasks and BOQs
                                        // use 70 instead.
                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();

                                        break;

                                    case nameof(SecurityTypes.SendPrintRequest):

                                        sUserAccess = "CAN_SEND_PRINT_REQUEST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 114).ToString();

                                        break;

                                    case nameof(SecurityTypes.SendScanRequest):

                                        sUserAccess = "CAN_SEND_SCAN_REQUEST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 115).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddRelatedFiles):

                                        // At SECTION level the same action returns
                                        // USER_ACCESS_ATTACHMENT with the same message 116, and
                                        // ReplaceRemoveRelatedFile shares that field there. In
                                        // this table the two actions have separate fields.
                                        sUserAccess = "CAN_ADD_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 116).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddCommentsMarkUps):

                                        // At SECTION level this action becomes
                                        // USER_ACCESS_COMMENT_MARKUP with message 117 for
                                        // documents, and USER_ACCESS_COMMENT_MARKUP_MANDATORY with
                                        // message 141 for drawings.
                                        sUserAccess = "CAN_ADD_COMMENTS_MARKUPS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 117).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewSpecter):

                                        // AddSpecter is not a fixed label in this table. It goes
                                        // to the status-based lookup, so viewing and adding
                                        // specter are resolved by different routes for the same
                                        // document.
                                        sUserAccess = "CAN_VIEW_SPECTOR";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 118).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewRelatedFiles):

                                        sUserAccess = "CAN_VIEW_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 119).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewCommentsMarkups):

                                        sUserAccess = "CAN_VIEW_COMMENTS_MARKUPS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 120).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReplaceRemoveRelatedFile):

                                        sUserAccess = "CAN_REPLACE_REMOVE_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 121).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReplaceRemoveCommentsMarkups):

                                        sUserAccess = "CAN_REPLACE_REMOVE_MARKUPS_COMMENTS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 122).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewWorkInProgress):

                                        sUserAccess = "CAN_VIEW_WORK_IN_PROGRESS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 123).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewTransmittalReleased):

                                        sUserAccess = "CAN_VIEW_TRANSMITTAL_RELEASED";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 124).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewWorkFlowCompleted):

                                        sUserAccess = "CAN_VIEW_WORKFLOW_COMPLETED";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 125).ToString();

                                        break;

                                    case nameof(SecurityTypes.CopyWorkInProgress):

                                        sUserAccess = "CAN_COPY_WIP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 126).ToString();

                                        break;

                                    // Copying a transmittal-released document and a
                                    // workflow-completed one are governed by one shared field and
                                    // message.
                                    case nameof(SecurityTypes.CopyTransmittalReleased):

                                        sUserAccess = "CAN_COPY_TRANSREL_WFCOMP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 127).ToString();

                                        break;

                                    case nameof(SecurityTypes.CopyWorkFlowCompleted):

                                        // Keeping both labels lets either member name resolve to
                                        // the shared field. Removing one would send that name to
                                        // the empty result at this level.
                                        sUserAccess = "CAN_COPY_TRANSREL_WFCOMP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 127).ToString();

                                        break;

                                    case nameof(SecurityTypes.PrintWorkInProgress):

                                        sUserAccess = "CAN_PRINT_WIP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 128).ToString();

                                        break;

                                    // Printing follows the same rule as copying:
                                    // transmittal-released and workflow-completed share one field
                                    // and message.
                                    case nameof(SecurityTypes.PrintTransmittalReleased):

                                        sUserAccess = "CAN_PRINT_TRANSREL_WFCOMP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 129).ToString();

                                        break;

                                    case nameof(SecurityTypes.PrintWorkFlowCompleted):

                                        sUserAccess = "CAN_PRINT_TRANSREL_WFCOMP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 129).ToString();

                                        break;

                                    case nameof(SecurityTypes.AllowStamping):

                                        sUserAccess = "CAN_STAMP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 130).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageSecurity):

                                        // CAN_MANAGE_SECURITY with message 131 is also returned
                                        // for ManageSecurity in the project, drawing, part and BOQ
                                        // object tables. The workflow table has no label for it,
                                        // so it cannot be asked at WORKFLOW, Org or Master level
                                        // without being refused or thrown.
                                        sUserAccess = "CAN_MANAGE_SECURITY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 131).ToString();

                                        break;
                                    case nameof(SecurityTypes.UpdateInternalApprovalStatusCode):
                                        sUserAccess = "CAN_UPDATE_INT_APP_STAT_CODE";
                                        // This message is cast instead of converted with ToString
                                        // like the others, so it throws if the stored message is
                                        // not a string.
                                        sMessage = (string)CMsgManager.GetMessage(Modules.NONE, 40);

                                        break;

                                    case nameof(SecurityTypes.AssignCheckList):
                                        // Drawings map AssignCheckList to the same
                                        // CAN_ASSIGN_CHEKLIST and message 132 pair. Tasks reach
                                        // that pair through Task.Security.SetChecklist.
                                        sUserAccess = "CAN_ASSIGN_CHEKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 132).ToString();

                                        break;

                                    case nameof(SecurityTypes.UpdateMultipleCheckList):
                                        // Drawings map UpdateMultipleCheckList to the same pair.
                                        // Tasks reach CAN_UPDATE_MULT_CHECKLIST with message 133
                                        // through Task.Security.MANAGE_CHECKLIST.
                                        sUserAccess = "CAN_UPDATE_MULT_CHECKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 133).ToString();

                                        break;

                                    case nameof(SecurityTypes.FlushWorkflow):
                                        sUserAccess = "CAN_FLUSH_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 85).ToString();

                                        break;

                                    case nameof(SecurityTypes.UpdateCommentCode):

                                        sUserAccess = "CAN_UPDATE_COMMENT_CODE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 253).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignSelf):

                                        sUserAccess = "CAN_REASSIGN_SELF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignAdd):

                                        sUserAccess = "CAN_REASSIGN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignRemove):

                                        sUserAccess = "CAN_REASSIGN_REMOVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                                        break;

                                    // For these actions the field depends on the document's
                                    // current status. They are resolved by iObjectId and the
                                    // result is returned directly; the finally block still runs.
                                    case nameof(SecurityTypes.Edit):
                                    // Example: View on a document at GENEALOGY level is first
                                    // rewritten to OBJECT. It then arrives here and returns
                                    // whatever GetSecurityAccessFieldBasedOnStatus resolves for
                                    // iObjectId. Callers that leave iObjectId at its default pass
                                    // 0 on to that lookup.
                                    case nameof(SecurityTypes.View):
                                    // Copy and Print for documents depend on status here, while at
                                    // WORKFLOW level they map to the fixed CAN_COPY and CAN_PRINT.
                                    case nameof(SecurityTypes.Copy):
                                    // CheckOut has labels only here and in the SECTION tables of
                                    // documents and drawings. At WORKFLOW level it reaches the
                                    // default.
                                    case nameof(SecurityTypes.CheckOut):
                                    case nameof(SecurityTypes.Print):
                                    // AddSpecter, AddSquadCheckComments and AddClientComments also
                                    // have fixed USER_ACCESS_ fields at SECTION level. The same
                                    // action therefore resolves from a fixed field there and by
                                    // status here.
                                    case nameof(SecurityTypes.AddSpecter):
                                    case nameof(SecurityTypes.AddSquadCheckComments):
                                    case nameof(SecurityTypes.AddClientComments):

                                        // The ref message is passed straight through, so the
                                        // status lookup sets sMessage itself. This switch writes
                                        // no message for these actions, and sUserAccess is not
                                        // consulted on this path.
                                        return GetSecurityAccessFieldBasedOnStatus(eSecurityType, iObjectId, ref sMessage);
                                }
                            else if (eSecrurityLevel == SecurityLevel.SECTION)
                                switch (securityModel)
                                {
                                    // SECTION fields carry a USER_ACCESS_ prefix rather than the
                                    // CAN_ prefix of the object table. They reuse the object
                                    // table's message numbers, such as 64, 104, 116, 117 and 121.
                                    case nameof(SecurityTypes.View):
                                        sUserAccess = "USER_ACCESS_VIEW_DOC";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                                        break;

                                    case nameof(SecurityTypes.Edit):
                                        // At SECTION level a document's plain Edit is not split by
                                        // status. It always goes to this one field.
                                        sUserAccess = "USER_ACCESS_EDIT_TRANSMITTAL_RELEASED";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 104).ToString();

                                        break;

                                    case nameof(SecurityTypes.CheckOut):
                                        // Drawings at SECTION level return the same field and
                                        // message for CheckOut.
                                        sUserAccess = "USER_ACCESS_CHECKIN_CHECKOUT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 134).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddRelatedFiles):
                                        sUserAccess = "USER_ACCESS_ATTACHMENT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 116).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReplaceRemoveRelatedFile):
                                        // Adding related files and replacing or removing them
                                        // share USER_ACCESS_ATTACHMENT at this level and differ
                                        // only in message (116 and 121). The one field answers
                                        // both checks.
                                        sUserAccess = "USER_ACCESS_ATTACHMENT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 121).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddCommentsMarkUps):
                                        sUserAccess = "USER_ACCESS_COMMENT_MARKUP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 117).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddSpecter):
                                        sUserAccess = "USER_ACCESS_SPECTER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 135).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddSquadCheckComments):
                                        sUserAccess = "USER_ACCESS_SQUADCHECK";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 136).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddClientComments):
                                        sUserAccess = "USER_ACCESS_CLIENT_COMMENTS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 137).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddReferenceDocuments):
                                        // AddReferenceDocuments is a document-only SECTION label.
                                        // Drawings use ReferDocument, with USER_ACCESS_REFER and
                                        // message 143, instead.
                                        sUserAccess = "USER_ACCESS_REFER_DOCUMENT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 138).ToString();

                                        break;

                                }

                            // A SECTION action outside these labels, such as Create, Delete or
                            // Copy on a document, leaves the field empty.
                            break;

                        // Projects have a MODULE part made of three separate checks and a large
                        // OBJECT table. At SECTION or ORDER level nothing matches, and the field
                        // comes back empty.
                        case Objects.PROJECT:

                            // These are separate if statements, not else-if. Only one can match
                            // because both compare the same string.
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                if (securityModel == nameof(SecurityTypes.Edit))
                                {
                                    // EDIT_PROJECT is also what the WBS module case returns for
                                    // Approve. A WBS approval at MODULE level is therefore checked
                                    // against the same field as a project edit.
                                    sUserAccess = "EDIT_PROJECT";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                }

                                if (securityModel == nameof(SecurityTypes.ManageBOQ))
                                {
                                    // ManageBOQ gives MANAGE_BOQ with message 139 at both MODULE
                                    // and OBJECT level for projects. Only the OBJECT table also
                                    // accepts CONSULTANT_ADMIN for that field.
                                    sUserAccess = "MANAGE_BOQ";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 139).ToString();
                                }

                                // CheckTenderObjectSecurity's project right for the tender actions with none of their own (Modify,
                                // Full, ADD_AND_EDIT_TENDERS): changing a tender, the tender module's Edit right.
                                if (securityModel == nameof(CEnumerator.Project.Security.TENDERER))
                                {
                                    // The tender module's own Edit returns the same EDIT_TENDER
                                    // field with message 68, so this project-level TENDERER check
                                    // and a tender-kind Edit resolve identically.
                                    sUserAccess = "EDIT_TENDER";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                }
                            }
                            else if (eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):

                                        // Message 66 for a project Create matches the
                                        // workflow-level add message, not the 96 of the document,
                                        // drawing, part, BOQ and forms tables.
                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 66).ToString();

                                        break;

                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "CAN_EDIT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();

                                        break;

                                    case nameof(SecurityTypes.Delete):

                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 70).ToString();

                                        break;

                                    case nameof(SecurityTypes.Approve):

                                        sUserAccess = "CAN_APPROVE";
                                        // For projects, Approve has its own CAN_APPROVE field with
                                        // message 71. That is the message the workflow table gives
                                        // JMS, TASK and CHANGE_NOTE kinds on Complete.
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 71).ToString();

                                        break;

                                    case nameof(SecurityTypes.View):
                                    // Listing a project's RFIs (GetRFIList's ViewRFI) is the project's View right, as its RFI right is its Edit.
                                    case nameof(CEnumerator.Project.Security.ViewRFI):
                                        sUserAccess = "CAN_VIEW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageSecurity):

                                        sUserAccess = "CAN_MANAGE_SECURITY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 131).ToString();

                                        break;

                                    case nameof(SecurityTypes.CreateTender):
                                    // TenderRFTCreator, TenderPreMeetingCreator and ADD_TENDER all
                                    // resolve, with CreateTender, to one CAN_ADD_TENDER field. The
                                    // field alone does not separate the tender categories these
                                    // names stand for.
                                    case nameof(CEnumerator.Project.Security.TenderRFTCreator):
                                    // DraftTender's right to create a tender of category REOI, as TenderRFTCreator is for RFT.
                                    case nameof(CEnumerator.Project.Security.TenderPreMeetingCreator):
                                    // InviteTender's right to add a tender (CAN_ADD_TENDER).
                                    case nameof(CEnumerator.Project.Security.ADD_TENDER):
                                        // Message 216 starts a run of tender messages. The create,
                                        // edit, delete, view, obsolete, revise and publish tender
                                        // cases use 216 to 222 in that order.
                                        sUserAccess = "CAN_ADD_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 216).ToString();
                                        break;

                                    case nameof(SecurityTypes.EditTender):
                                    // UpdateTenderSettings' rights to update a tender (of a proposed or an existing contract): the right to edit tenders.
                                    case nameof(CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_TENDER):
                                    case nameof(CEnumerator.Project.Security.UPDATE_EXISTING_CONTRACT_TENDER):
                                    // Its rights for a category-2 tender, whose settings it guards as a site visit's: the same right.
                                    case nameof(CEnumerator.Project.Security.UPDATE_PROPOSED_CONTRACT_SITEVISIT):
                                    case nameof(CEnumerator.Project.Security.UPDATE_EXISTING_CONTRACT_SITEVISIT):
                                    // ValidateSubmitTender's rights to submit a tender of category 1 or 2 (a reverse tender): a change of the tender.
                                    case nameof(CEnumerator.Project.Security.TenderSubmit):
                                    // Both submit names resolve to CAN_EDIT_TENDER with message
                                    // 217. A user who may edit tenders therefore passes the submit
                                    // check as well.
                                    case nameof(CEnumerator.Project.Security.RevTenderSubmit):
                                        sUserAccess = "CAN_EDIT_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 217).ToString();
                                        break;

                                    case nameof(SecurityTypes.DeleteTender):
                                        sUserAccess = "CAN_DELETE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 218).ToString();
                                        break;

                                    case nameof(SecurityTypes.ViewTender):
                                        sUserAccess = "CAN_VIEW_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 219).ToString();
                                        break;

                                    case nameof(SecurityTypes.ObsoleteTender):
                                    // ValidateObsoleteTender's rights to obsolete a tender of category 1 (cost) or 2 (tech).
                                    case nameof(CEnumerator.Project.Security.ManageCostTender):
                                    case nameof(CEnumerator.Project.Security.ManageTechTender):
                                        sUserAccess = "CAN_OBSOLETE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 220).ToString();
                                        break;

                                    case nameof(SecurityTypes.ReviseTender):
                                        sUserAccess = "CAN_REVISE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 221).ToString();
                                        break;

                                    case nameof(SecurityTypes.PublishTender):
                                        sUserAccess = "CAN_PUBLISH_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 222).ToString();
                                        break;

                                    // The joint measurement sheet cases use messages 228 to 233 in
                                    // this order: create, edit, delete, view, submit and approve.
                                    // Only create has an alias, isJMSCreate.
                                    case nameof(SecurityTypes.CreateJointMeasurementSheet):
                                    // ValidateManageJMS names the project right to add a sheet isJMSCreate.
                                    case nameof(CEnumerator.Project.Security.isJMSCreate):
                                        sUserAccess = "CAN_ADD_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 228).ToString();
                                        break;

                                    case nameof(SecurityTypes.EditJointMeasurementSheet):
                                        sUserAccess = "CAN_EDIT_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 229).ToString();
                                        break;

                                    case nameof(SecurityTypes.DeleteJointMeasurementSheet):
                                        sUserAccess = "CAN_DELETE_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 230).ToString();
                                        break;

                                    case nameof(SecurityTypes.ViewJointMeasurementSheet):
                                        sUserAccess = "CAN_VIEW_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 231).ToString();
                                        break;

                                    case nameof(SecurityTypes.SubmitJointMeasurementSheet):
                                        sUserAccess = "CAN_SUBMIT_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 232).ToString();
                                        break;

                                    case nameof(SecurityTypes.ApproveJointMeasurementSheet):
                                        sUserAccess = "CAN_APPROVE_JMS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 233).ToString();
                                        break;

                                    // The RFI cases use messages 235 to 240 for add, edit, delete,
                                    // view, manage and send. Project.Security.ViewRFI and RFI do
                                    // not land here: ViewRFI resolves to CAN_VIEW in this table,
                                    // and RFI to CAN_EDIT at the workflow level.
                                    case nameof(SecurityTypes.CreateRequestForInformation):

                                        sUserAccess = "CAN_ADD_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 235).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditRequestForInformation):
                                        sUserAccess = "CAN_EDIT_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 236).ToString();

                                        break;

                                    case nameof(SecurityTypes.DeleteRequestForInformation):

                                        sUserAccess = "CAN_DELETE_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 237).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewRequestForInformation):
                                        sUserAccess = "CAN_VIEW_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 238).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageRequestForInformation):

                                        sUserAccess = "CAN_MANAGE_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 239).ToString();

                                        break;
                                    case nameof(SecurityTypes.SendRequestForInformation):

                                        sUserAccess = "CAN_SEND_RFI";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 240).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageResourceBooking):

                                        sUserAccess = "CAN_MANAGE_RESOURCE_BOOKING";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 245).ToString();

                                        break;

                                    // The reverse bidding cases use messages 247 to 252 for view,
                                    // add, edit, delete, cancel and manage, each with its own
                                    // field.
                                    case nameof(SecurityTypes.ViewReverseBidding):
                                        sUserAccess = "CAN_VIEW_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 247).ToString();

                                        break;

                                    case nameof(SecurityTypes.CreateReverseBidding):

                                        sUserAccess = "CAN_ADD_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 248).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditReverseBidding):

                                        sUserAccess = "CAN_EDIT_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 249).ToString();

                                        break;

                                    case nameof(SecurityTypes.RemoveReverseBidding):

                                        sUserAccess = "CAN_DELETE_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 250).ToString();

                                        break;

                                    case nameof(SecurityTypes.CancelReverseBidding):

                                        sUserAccess = "CAN_CANCEL_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 251).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageReverseBidding):

                                        sUserAccess = "CAN_MANAGE_REVERSE_BID";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 252).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignSelf):

                                        sUserAccess = "CAN_REASSIGN_SELF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignAdd):

                                        sUserAccess = "CAN_REASSIGN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignRemove):

                                        sUserAccess = "CAN_REASSIGN_REMOVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                                        break;

                                    // MODIFY_TENDER_MANAGEMENT_TEAM at WORKFLOW level goes to
                                    // CAN_EDIT, not to this field. Assigning evaluators is
                                    // therefore checked differently depending on which action and
                                    // level a caller uses.
                                    case nameof(SecurityTypes.AssignBidEvaluators):

                                        sUserAccess = "CAN_ASSIGN_BID_EVALUATORS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 261).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageBOQ):
                                    // CheckSpecialisationObjectSecurity's consultant admin of the project, who holds every right on its
                                    // specialisations' BOQs: the project's right to manage BOQs.
                                    case nameof(CEnumerator.Project.Security.CONSULTANT_ADMIN):
                                        sUserAccess = "MANAGE_BOQ";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 139).ToString();
                                        break;
                                    // The certificate of payment cases use messages 262 to 268 for
                                    // add, edit, delete, view, submit, approve and certify. At the
                                    // workflow level, Complete on a COP kind takes CAN_COMPLETE
                                    // with message 72 instead.
                                    case nameof(SecurityTypes.CreateCertificateOfPayment):
                                        sUserAccess = "CAN_ADD_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 262).ToString();
                                        break;
                                    case nameof(SecurityTypes.EditCertificateOfPayment):
                                        sUserAccess = "CAN_EDIT_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 263).ToString();
                                        break;
                                    case nameof(SecurityTypes.DeleteCertificateOfPayment):
                                        sUserAccess = "CAN_DELETE_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 264).ToString();
                                        break;
                                    case nameof(SecurityTypes.ViewCertificateOfPayment):
                                        sUserAccess = "CAN_VIEW_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 265).ToString();
                                        break;
                                    case nameof(SecurityTypes.SubmitCertificateOfPayment):
                                        sUserAccess = "CAN_SUBMIT_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 266).ToString();
                                        break;
                                    case nameof(SecurityTypes.ApproveCertificateOfPayment):
                                        sUserAccess = "CAN_APPROVE_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 267).ToString();
                                        break;
                                    case nameof(SecurityTypes.CertifyCertificateOfPayment):
                                        sUserAccess = "CAN_CERTIFY_COP";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 268).ToString();
                                        break;
                                }

                            break;

                        // A task genealogy node keeps the rights to make, edit, view and delete the tasks under it, and to start and flush their workflow.
                        case Objects.TASK:

                            // Tasks map only at OBJECT level, which GENEALOGY also reaches. A task
                            // asked at MODULE, SECTION or ORDER level returns an empty field.
                            if (eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):
                                    // Creating a subtask (ValidateReviseTask asks it of each task it revises) is the Create right of the task object type.
                                    case nameof(CEnumerator.Task.Security.CreateSubtask):
                                        // Create and CreateSubtask share the add field with
                                        // message 66, which matches what the workflow table gives
                                        // a task Create.
                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 66).ToString();
                                        break;
                                    case nameof(SecurityTypes.Edit):
                                    // Setting the spread of a task's booking (ValidateManageResDistributionDetails asks ApplyBaseline) is editing the task, as BaselineWBS asks the WBS's Edit right.
                                    case nameof(CEnumerator.Task.Security.ApplyBaseline):
                                        sUserAccess = "CAN_EDIT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                        break;
                                    case nameof(SecurityTypes.View):
                                    // A manager's view of a task (ValidateManageTaskEventLog, for a user who is not its active workflow user) is its View right, as Project's WO_SEC_View is.
                                    case nameof(CEnumerator.Task.Security.Manager_View):
                                        sUserAccess = "CAN_VIEW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();
                                        break;
                                    case nameof(SecurityTypes.Delete):
                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 70).ToString();
                                        break;
                                    case nameof(SecurityTypes.StartWorkFlow):
                                        sUserAccess = "CAN_START_WORKFLOW";
                                        // Tasks use message 82 for StartWorkFlow. The workflow
                                        // table does the same for any kind other than documents,
                                        // drawings and BOMs.
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 82).ToString();
                                        break;
                                    // Flushing a task's run (ValidateFlushWF, as RemoveTask removes it) is the flush right a document node keeps.
                                    case nameof(SecurityTypes.FlushWorkflow):
                                        sUserAccess = "CAN_FLUSH_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 85).ToString();
                                        break;
                                    // Attaching related files to a task (ValidateCreateRelatedFile, CWorkBreakdownStructure.AttachRelatedFile) is the right
                                    // AddRelatedFiles is on a document: adding related files.
                                    case nameof(CEnumerator.Task.Security.AttachRelatedItem):
                                        sUserAccess = "CAN_ADD_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 116).ToString();
                                        break;
                                    // Maintaining the check points of a task's checklist (ValidateManageManualCheckpointAssignment) is the
                                    // right a document's MAINTAIN_CHECKPOINTS is there: updating its checklists.
                                    case nameof(CEnumerator.Task.Security.MANAGE_CHECKLIST):
                                        sUserAccess = "CAN_UPDATE_MULT_CHECKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 133).ToString();
                                        break;
                                    // Setting a checklist on a task (ValidateManageManualChecklistAssignment) is the right SetChecklist is on a
                                    // document in the same check: assigning checklists.
                                    case nameof(CEnumerator.Task.Security.SetChecklist):
                                        sUserAccess = "CAN_ASSIGN_CHEKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 132).ToString();
                                        break;
                                }

                            // Task actions outside these labels, such as ByPass, ReDirect or the
                            // three reassign actions, return an empty field at OBJECT level, even
                            // though the workflow table maps them.
                            break;

                        case Objects.WBS:

                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                if (securityModel == nameof(SecurityTypes.Edit))
                                {
                                    // EDIT_WBS is the only WBS-specific field. At OBJECT or
                                    // SECTION level a WBS returns an empty field for any action,
                                    // and at MODULE level only Edit and Approve map.
                                    sUserAccess = "EDIT_WBS";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                }

                                // At module level, WBS approval is checked against the project
                                // edit field, not a WBS field.
                                if (securityModel == nameof(SecurityTypes.Approve))
                                {
                                    sUserAccess = "EDIT_PROJECT";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                }
                            }

                            break;

                        case Objects.DWG:

                            // Drawings have no MODULE-level mapping; at that level every action
                            // returns an empty field.
                            if (eSecrurityLevel == SecurityLevel.SECTION)
                                switch (securityModel)
                                {
                                    // The drawing SECTION fields match the document SECTION fields
                                    // for check-out, related files, specter, squad-check and
                                    // client comments. View, Edit and AddReferenceDocuments have
                                    // no drawing label here.
                                    case nameof(SecurityTypes.CheckOut):
                                        sUserAccess = "USER_ACCESS_CHECKIN_CHECKOUT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 134).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddRelatedFiles):
                                        sUserAccess = "USER_ACCESS_ATTACHMENT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 116).ToString();

                                        break;

                                    // Drawings use the mandatory comment/markup field and its own
                                    // message, unlike documents at SECTION level.
                                    case nameof(SecurityTypes.AddCommentsMarkUps):
                                        sUserAccess = "USER_ACCESS_COMMENT_MARKUP_MANDATORY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 141).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddSpecter):
                                        sUserAccess = "USER_ACCESS_SPECTER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 135).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddSquadCheckComments):
                                        sUserAccess = "USER_ACCESS_SQUADCHECK";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 136).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddClientComments):
                                        sUserAccess = "USER_ACCESS_CLIENT_COMMENTS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 137).ToString();

                                        break;

                                    case nameof(SecurityTypes.LinkDocument):
                                        // LinkDocument and ReferDocument exist only in this
                                        // drawing SECTION table. Asked for any other kind or
                                        // level, they return an empty field, and at WORKFLOW they
                                        // reach the default.
                                        sUserAccess = "USER_ACCESS_LINK";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 142).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReferDocument):
                                        sUserAccess = "USER_ACCESS_REFER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 143).ToString();

                                        break;
                                }
                            else if (eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    // Unlike documents, a drawing's Edit, View and Copy resolve
                                    // here to fixed fields rather than through the status-based
                                    // lookup. Print has no label for drawings.
                                    case nameof(SecurityTypes.Create):

                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();

                                        break;

                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "CAN_EDIT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();

                                        break;

                                    case nameof(SecurityTypes.Delete):

                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();

                                        break;

                                    case nameof(SecurityTypes.View):
                                        sUserAccess = "CAN_VIEW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                                        break;

                                    case nameof(SecurityTypes.Copy):

                                        sUserAccess = "CAN_COPY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 65).ToString();

                                        break;

                                    case nameof(SecurityTypes.RaiseChangeRequest):

                                        sUserAccess = "CAN_RAISE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignResource):

                                        sUserAccess = "CAN_REASSIGN_RESOURCES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 76).ToString();

                                        break;

                                    case nameof(SecurityTypes.StartWorkFlow):

                                        sUserAccess = "CAN_START_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 81).ToString();

                                        break;

                                    case nameof(SecurityTypes.ByPass):

                                        sUserAccess = "CAN_BYPASS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 75).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReDirect):

                                        sUserAccess = "CAN_REDIRECT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 77).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageSecurity):

                                        sUserAccess = "CAN_MANAGE_SECURITY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 131).ToString();

                                        break;

                                    case nameof(SecurityTypes.AssignCheckList):
                                        sUserAccess = "CAN_ASSIGN_CHEKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 132).ToString();

                                        break;

                                    case nameof(SecurityTypes.UpdateMultipleCheckList):
                                        sUserAccess = "CAN_UPDATE_MULT_CHECKLIST";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 133).ToString();

                                        break;

                                    case nameof(SecurityTypes.FlushWorkflow):
                                        sUserAccess = "CAN_FLUSH_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 85).ToString();

                                        break;

                                    case nameof(SecurityTypes.AddRelatedFiles):

                                        // Drawing related-file rights reuse the document OBJECT
                                        // fields and messages (116, 119 and 121), so one field
                                        // name serves both kinds.
                                        sUserAccess = "CAN_ADD_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 116).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewRelatedFiles):

                                        sUserAccess = "CAN_VIEW_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 119).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReplaceRemoveRelatedFile):

                                        sUserAccess = "CAN_REPLACE_REMOVE_RELATED_FILES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 121).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignSelf):

                                        sUserAccess = "CAN_REASSIGN_SELF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignAdd):

                                        sUserAccess = "CAN_REASSIGN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignRemove):

                                        sUserAccess = "CAN_REASSIGN_REMOVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                                        break;
                                }

                            break;

                        case Objects.PART:

                            // Parts resolve through this table at OBJECT and GENEALOGY level, and
                            // at SECTION level only for Edit. MODULE and ORDER requests return an
                            // empty field.
                            if (eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):

                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();

                                        break;

                                    case nameof(SecurityTypes.Edit):
                                    // Updating a part (Part.Security.Update: detaching its documents, CDocument.ExtractPdfComment's "write access to the Part") is its Edit right.
                                    case nameof(CEnumerator.Part.Security.Update):
                                    // Revoking a change request's request on a part asks its READ_EDIT (CChangeManagement.RevokeRequest), where AcceptRequest asks Edit.
                                    case nameof(CEnumerator.Part.Security.READ_EDIT):
                                        sUserAccess = "CAN_EDIT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();

                                        break;

                                    case nameof(SecurityTypes.Delete):

                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();

                                        break;

                                    case nameof(SecurityTypes.Approve):

                                        // Part approval gets CAN_APPROVE with its own message 140.
                                        // Projects use 71 for the same field, and a BOQ Complete
                                        // uses 163.
                                        sUserAccess = "CAN_APPROVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 140).ToString();

                                        break;

                                    case nameof(SecurityTypes.Release):

                                        sUserAccess = "CAN_Release";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 73).ToString();

                                        break;

                                    // For parts, Revise is checked against the raise-change field,
                                    // the same field used by RaiseChangeRequest below.
                                    case nameof(SecurityTypes.Revise):

                                        sUserAccess = "CAN_RAISE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                                        break;

                                    // The case label follows the member name as spelled in
                                    // SecurityTypes. The other object types use the Obsolete
                                    // member instead.
                                    case nameof(SecurityTypes.Obselete):

                                        sUserAccess = "CAN_OBSOLETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 97).ToString();

                                        break;

                                    case nameof(SecurityTypes.Revoke):

                                        sUserAccess = "CAN_REVOKE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 98).ToString();

                                        break;

                                    case nameof(SecurityTypes.Reject):

                                        // Reject has a label only in this table. For other kinds
                                        // it returns an empty field, and at WORKFLOW it reaches
                                        // the default.
                                        sUserAccess = "CAN_REJECT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 145).ToString();

                                        break;

                                    // Replacing a part's number (ReplacePart, ValidateReplacePart) is the part's Replace right, CAN_REPLACE as SecurityTypes.Replace is.
                                    case nameof(CEnumerator.Part.Security.ReplacePart):

                                        sUserAccess = "CAN_REPLACE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 93).ToString();

                                        break;

                                    case nameof(SecurityTypes.CreateBOM):

                                        // The BOM cases of the part table use messages 146 to 151
                                        // for add, edit, complete, release, remove and view.
                                        sUserAccess = "CAN_ADD_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 146).ToString();

                                        break;

                                    case nameof(SecurityTypes.EditBOM):

                                        sUserAccess = "CAN_EDIT_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 147).ToString();

                                        break;

                                    case nameof(SecurityTypes.CompleteBOM):

                                        sUserAccess = "CAN_COMPLETE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 148).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReleaseBOM):

                                        sUserAccess = "CAN_RELEASE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 149).ToString();

                                        break;

                                    case nameof(SecurityTypes.RemoveBOM):

                                        sUserAccess = "CAN_REMOVE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 150).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewBOM):

                                        sUserAccess = "CAN_VIEW_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 151).ToString();

                                        break;

                                    case nameof(SecurityTypes.ViewOldRevisions):

                                        sUserAccess = "CAN_VIEW_OLD_REVISIONS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 152).ToString();

                                        break;

                                    case nameof(SecurityTypes.RaiseChangeRequest):

                                        sUserAccess = "CAN_RAISE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                                        break;

                                    // Change note and change request approvals keep separate
                                    // fields for the part and for its BOM. The messages are 153
                                    // for the part CN, 154 for the part CR, 155 for the BOM CR and
                                    // 160 for the BOM CN.
                                    case nameof(SecurityTypes.ApproveCNRequestOfPart):

                                        sUserAccess = "CAN_APP_REJ_CN_REQUEST_PART";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 153).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveCRRequestOfPart):

                                        sUserAccess = "CAN_APP_REJ_CR_REQUEST_PART";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 154).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveCRRequestOfBOM):

                                        sUserAccess = "CAN_APP_REJ_CR_REQUEST_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 155).ToString();

                                        break;

                                    // Fast-track revision also splits by target. FastTrackOnPart
                                    // uses message 156 and FastTrackOnBOM uses 159, while the BOQ
                                    // table's FastTrack reaches the BOM field with message 164.
                                    case nameof(SecurityTypes.FastTrackOnPart):

                                        sUserAccess = "CAN_FAST_TRACK_REVISE_PART";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 156).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignResource):

                                        sUserAccess = "CAN_REASSIGN_RESOURCES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 76).ToString();

                                        break;

                                    case nameof(SecurityTypes.StartWorkFlow):

                                        sUserAccess = "CAN_START_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 82).ToString();

                                        break;

                                    case nameof(SecurityTypes.ByPass):

                                        sUserAccess = "CAN_BYPASS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 75).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReDirect):

                                        sUserAccess = "CAN_REDIRECT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 77).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageSecurity):

                                        sUserAccess = "CAN_MANAGE_SECURITY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 131).ToString();

                                        break;

                                    case nameof(SecurityTypes.CanCreateSpecial):

                                        sUserAccess = "CAN_CREATE_SPECIAL";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 157).ToString();

                                        break;

                                    case nameof(SecurityTypes.CanCreateFrom):

                                        sUserAccess = "CAN_CREATE_FROM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 158).ToString();

                                        break;

                                    case nameof(SecurityTypes.FastTrackOnBOM):

                                        sUserAccess = "CAN_FAST_TRACK_REVISE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 159).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveCNRequestOfBOM):

                                        sUserAccess = "CAN_APP_REJ_CN_REQUEST_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 160).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReviseBOM):

                                        sUserAccess = "CAN_REVISE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 161).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignSelf):

                                        sUserAccess = "CAN_REASSIGN_SELF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignAdd):

                                        sUserAccess = "CAN_REASSIGN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignRemove):

                                        sUserAccess = "CAN_REASSIGN_REMOVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                                        break;
                                }
                            else if (eSecrurityLevel == SecurityLevel.SECTION && securityModel == nameof(SecurityTypes.Edit))
                            {
                                // SECTION-level part access is one field. Any action other than
                                // Edit returns an empty field there.
                                sUserAccess = "USR_ACCESS_PART";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 162).ToString();
                            }

                            break;

                        case Objects.BOQ:

                            // At SECTION level only Edit maps, to USR_ACCESS with message 147, the
                            // message the part table gives EditBOM.
                            if (eSecrurityLevel == SecurityLevel.SECTION)
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "USR_ACCESS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 147).ToString();

                                        break;
                                }
                            else if (eSecrurityLevel == SecurityLevel.OBJECT)
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):

                                        sUserAccess = "CAN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();

                                        break;

                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "CAN_EDIT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();

                                        break;

                                    // For BOQ, Complete is checked against the approve field.
                                    case nameof(SecurityTypes.Complete):

                                        sUserAccess = "CAN_APPROVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 163).ToString();

                                        break;

                                    case nameof(SecurityTypes.Delete):

                                        sUserAccess = "CAN_DELETE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 70).ToString();

                                        break;

                                    case nameof(SecurityTypes.Release):

                                        sUserAccess = "CAN_RELEASE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 73).ToString();

                                        break;

                                    case nameof(SecurityTypes.View):
                                        sUserAccess = "CAN_VIEW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                                        break;

                                    case nameof(SecurityTypes.FastTrack):

                                        // The BOQ's FastTrack and ApproveRejectCNRequest reuse the
                                        // part table's BOM fields. Fast track takes its own
                                        // message 164, while the CN approval shares message 160.
                                        sUserAccess = "CAN_FAST_TRACK_REVISE_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 164).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveRejectCNRequest):

                                        sUserAccess = "CAN_APP_REJ_CN_REQUEST_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 160).ToString();

                                        break;

                                    case nameof(SecurityTypes.ApproveRejectCRRequest):

                                        // The CR approval takes message 165 here, not the 155 the
                                        // part table uses with the same field. The denial text
                                        // therefore depends on whether a BOQ or a part is checked.
                                        sUserAccess = "CAN_APP_REJ_CR_REQUEST_BOM";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 165).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignResource):

                                        sUserAccess = "CAN_REASSIGN_RESOURCES";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 76).ToString();

                                        break;

                                    case nameof(SecurityTypes.StartWorkFlow):

                                        sUserAccess = "CAN_START_WORKFLOW";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 82).ToString();

                                        break;

                                    case nameof(SecurityTypes.ByPass):

                                        sUserAccess = "CAN_BYPASS";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 75).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReDirect):

                                        sUserAccess = "CAN_REDIRECT";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 77).ToString();

                                        break;

                                    case nameof(SecurityTypes.ManageSecurity):

                                        sUserAccess = "CAN_MANAGE_SECURITY";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 131).ToString();

                                        break;

                                    case nameof(SecurityTypes.Revise):

                                        // As for parts, a BOQ's Revise is checked against the
                                        // raise-change field with message 144. The BOQ table has
                                        // no RaiseChangeRequest label of its own.
                                        sUserAccess = "CAN_RAISE_CHANGE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignSelf):

                                        sUserAccess = "CAN_REASSIGN_SELF";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 258).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignAdd):

                                        sUserAccess = "CAN_REASSIGN_ADD";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 259).ToString();

                                        break;

                                    case nameof(SecurityTypes.ReassignRemove):

                                        sUserAccess = "CAN_REASSIGN_REMOVE";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 260).ToString();

                                        break;
                                }

                            break;

                        // Forms do not check the security level, so the same four mappings apply
                        // at MODULE, OBJECT and SECTION.
                        case Objects.FORMS:

                            switch (securityModel)
                            {
                                case nameof(SecurityTypes.Create):

                                    sUserAccess = "CAN_ADD";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();

                                    break;

                                case nameof(SecurityTypes.Edit):
                                    sUserAccess = "CAN_EDIT";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();

                                    break;

                                case nameof(SecurityTypes.Delete):

                                    sUserAccess = "CAN_DELETE";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();

                                    break;

                                case nameof(SecurityTypes.View):
                                    sUserAccess = "CAN_VIEW";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();

                                    break;
                            }

                            break;

                        case Objects.EVM_COST:
                            // Module-level cost fields have no CAN_ prefix, unlike the
                            // workflow-level cost fields. Create and Edit share a field, as they
                            // do at the workflow level.
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                if (securityModel == nameof(SecurityTypes.EditBudget) || securityModel == nameof(SecurityTypes.CreateBudget))
                                {
                                    sUserAccess = "EDIT_CST_BUDGET";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 88).ToString();
                                }

                                // Example: CreateCommitment at MODULE level gives EDIT_CST_CMTMNT
                                // with message 89. At WORKFLOW level it gives CAN_EDIT_CST_CMTMNT
                                // with the same message.
                                if (securityModel == nameof(SecurityTypes.EditCommitment) || securityModel == nameof(SecurityTypes.CreateCommitment))
                                {
                                    sUserAccess = "EDIT_CST_CMTMNT";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 89).ToString();
                                }

                                if (securityModel == nameof(SecurityTypes.EditChangeOrder) ||
                                    securityModel == nameof(SecurityTypes.CreateChangeOrder))
                                {
                                    sUserAccess = "EDIT_CST_CHG_ORD";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 90).ToString();
                                }

                                if (securityModel == nameof(SecurityTypes.ApproveRejectChangeOrder))
                                {
                                    sUserAccess = "APPR_REJ_CST_CHG_ORD";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 91).ToString();
                                }

                                if (securityModel == nameof(SecurityTypes.EditChangeRequest) || securityModel == nameof(SecurityTypes.CreateChangeRequest))
                                {
                                    sUserAccess = "EDIT_CST_CR";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 92).ToString();
                                }

                                // ViewCost is the only read check in this table. At WORKFLOW level
                                // the same action resolves to the general CAN_VIEW.
                                if (securityModel == nameof(SecurityTypes.ViewCost))
                                {
                                    sUserAccess = "VIEW_CST";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 241).ToString();
                                }
                            }

                            // An EVM_COST request at OBJECT, SECTION or ORDER level matches
                            // nothing and returns an empty field.
                            break;

                        case Objects.RISK_MANAGEMENT:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                if (securityModel == nameof(SecurityTypes.EditRisk) || securityModel == nameof(SecurityTypes.CreateRisk))
                                {
                                    sUserAccess = "EDIT_RISK";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 166).ToString();
                                }
                            }

                            break;

                        // Snagging, issues and both NCR types map Create and Edit to one edit
                        // field, and only at MODULE level.
                        case Objects.SNAGGING:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                // The module keeps no read field: reading its list on a project (R, ValidateUpdateNotificationConfiguration) asks its one right.
                                if (securityModel == nameof(SecurityTypes.Edit) || securityModel == nameof(SecurityTypes.Create) || securityModel == nameof(CEnumerator.SnagList.Security.R))
                                {
                                    // Example: R for a snag kind at MODULE level gives EDIT_SNAG
                                    // with message 167. At WORKFLOW level the same R gives
                                    // CAN_VIEW with message 64.
                                    sUserAccess = "EDIT_SNAG";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 167).ToString();
                                }
                            }

                            break;

                        case Objects.ISSUES:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                // The module keeps no read field: reading its list on a project (R, ValidateUpdateNotificationConfiguration) asks its one right.
                                if (securityModel == nameof(SecurityTypes.Edit) || securityModel == nameof(SecurityTypes.Create) || securityModel == nameof(CEnumerator.SnagList.Security.R))
                                {
                                    // The label is named through SnagList.Security.R, but it
                                    // compares only the string "R". Any enum member named R that
                                    // reaches this case therefore matches.
                                    sUserAccess = "EDIT_ISSUE";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 168).ToString();
                                }
                            }

                            break;

                        case Objects.NCR_QUALITY:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                // The NCR modules accept only Edit and Create. R for an NCR kind
                                // at MODULE level returns an empty field, unlike snags and issues.
                                if (securityModel == nameof(SecurityTypes.Edit) || securityModel == nameof(SecurityTypes.Create))
                                {
                                    sUserAccess = "EDIT_NCR_QUALITY";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 169).ToString();
                                }
                            }

                            break;

                        case Objects.NCR_SAFETY:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                if (securityModel == nameof(SecurityTypes.Edit) || securityModel == nameof(SecurityTypes.Create))
                                {
                                    sUserAccess = "EDIT_NCR_SAFETY";
                                    sMessage = CMsgManager.GetMessage(Modules.NONE, 170).ToString();
                                }
                            }

                            break;

                        case Objects.BOQ_TREE:
                            
                            // BOQ tree fields carry a _BOQ suffix. They reuse the generic messages
                            // 96, 68, 113 and 64 of the create, edit, delete and view cases.
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):
                                        sUserAccess = "CAN_ADD_BOQ";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();
                                        break;
                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "CAN_EDIT_BOQ";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                        break;
                                    case nameof(SecurityTypes.Delete):
                                        sUserAccess = "CAN_REMOVE_BOQ";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();
                                        break;
                                    case nameof(SecurityTypes.View):
                                        sUserAccess = "CAN_VIEW_BOQ";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();
                                        break;
                                }
                            }

                            break;
                        // A project specialisation's rights on its BOQ (CheckSpecialisationObjectSecurity, at the order level): the
                        // BOQ rights a specialisation's resources are given (CAN_*_BOQ, as the BOQ tree's module case reads them); its
                        // edit of a reduction, which CheckBOQObjectSecurity also asks for a BOQ's other actions, is the BOQ edit.
                        case Objects.SPECIALISATION:
                            // This is the only case that reads the ORDER level. EDIT_REDUCTION at
                            // any other level, or any other action at ORDER, returns an empty
                            // field.
                            if (eSecrurityLevel == SecurityLevel.ORDER && securityModel == nameof(CEnumerator.Specialisation.Security.EDIT_REDUCTION))
                            {
                                sUserAccess = "CAN_EDIT_BOQ";
                                sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                            }

                            break;
                        // Module-level tender fields have no CAN_ prefix. The PROJECT OBJECT table
                        // uses CAN_*_TENDER names for the same actions.
                        case Objects.TENDER:
                            if (eSecrurityLevel == SecurityLevel.MODULE)
                            {
                                switch (securityModel)
                                {
                                    case nameof(SecurityTypes.Create):
                                        // The tender module messages reuse the generic 96, 68,
                                        // 113, 64, 97, 144 and 86, not the 216 to 222 run of the
                                        // project tender cases.
                                        sUserAccess = "ADD_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 96).ToString();
                                        break;
                                    case nameof(SecurityTypes.Edit):
                                        sUserAccess = "EDIT_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 68).ToString();
                                        break;
                                    case nameof(SecurityTypes.Delete):
                                        sUserAccess = "DELETE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 113).ToString();
                                        break;
                                    case nameof(SecurityTypes.View):
                                        sUserAccess = "VIEW_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 64).ToString();
                                        break;
                                    case nameof(SecurityTypes.Obsolete):
                                        sUserAccess = "OBSOLETE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 97).ToString();
                                        break;
                                    case nameof(SecurityTypes.Revise):
                                        sUserAccess = "REVISE_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 144).ToString();
                                        break;
                                    case nameof(SecurityTypes.Publish):
                                        sUserAccess = "PUBLISH_TENDER";
                                        sMessage = CMsgManager.GetMessage(Modules.NONE, 86).ToString();
                                        break;
                                }
                            }

                            break;
                    }

                    // Returns an empty string when no case matched; callers must treat that as "no
                    // field found" rather than a granted permission.
                    return sUserAccess;
                }
            }
            finally
            {
                // End runs after the return value is fixed, whether the method returns a field,
                // returns empty or throws. An exception raised by End itself would replace any
                // exception already leaving the method.
                objDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                // Clearing the reference has no effect after End has run; the object is not used
                // again in this method.
                objDiag = null;
            }
        }
        #endregion

    }
}
