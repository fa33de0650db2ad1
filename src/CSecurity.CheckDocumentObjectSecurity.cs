/*
 * Works out what access one login has to one document for one requested document right, returning
 * a CEnumerator.SecurityAccess value. The checks run as a cascade of levels: per-document rights,
 * rules for externally created correspondence, creator-group and active-users-group grants
 * switched on in SYS_CONFIG, workflow route rights and stage-restricted document types,
 * order-level project security, and finally network-level rights found through the document's
 * genealogy key. Partial_Admin is carried as the "not yet decided" value that passes to the next
 * level, while Full_Admin or No_Access usually ends the search with an early return. Every refusal
 * that explains itself adds a message to the shared moBaton.Messages collection, and the same
 * moBaton is handed by ref to each helper object the method creates. The genealogy key in
 * iDocOwnerGenoId and the workflow flag bIsAllowedTask are filled by earlier levels and read by
 * later ones, so the order of the levels matters.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Modules = Wrench_Shared.CEnumerator.Modules;


namespace PelvaNix
{
    public partial class CSecurity 
    {
        /// <summary>
        /// Requires iObjectId of at least 1 and a non-blank sLoginName, otherwise a
        /// NucleusException is thrown; a null sLoginName fails on Trim with a
        /// NullReferenceException. Lookups that return DBM_FAILURE, or that are checked against
        /// DBM_SUCCESS, also throw NucleusException. Refusals do not throw: they return No_Access
        /// and usually leave a message in moBaton.Messages, which the caller can read.
        /// </summary>
        public CEnumerator.SecurityAccess CheckDocumentObjectSecurity(Int32 iObjectId, CEnumerator.Document.Security eSecurityType, String sLoginName)
        {
        
            // Created before the try block so the finally block can always call the Stop diagnosis
            // that pairs with the Start call inside the try.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CWorkflow oWfLocal;
            CDBManager oDBManager;
            // Starts as Partial_Admin because the network-level check further down runs only while
            // the value is still Partial_Admin. For Can_Bookmark the whole block that begins at
            // the first eSecurityType test is skipped, so this starting value reaches that check
            // unchanged.
            CEnumerator.SecurityAccess eRightBits = CEnumerator.SecurityAccess.Partial_Admin;
            // Only read in the right-bit checks, where a document status of Draft or Final decides
            // whether the stage-restricted document type rules apply.
            CEnumerator.Document.Status eDocStatus = CEnumerator.Document.Status.Draft;

            #region Declarations

            // Serves as the filter for each GetFieldValue and GetRowCount call. Conditions are
            // appended to it with MakeParm, and several appended conditions are combined, as the
            // stage lookup with three parameters shows. For that reason each new query starts from
            // a fresh DataSet, so that conditions from the previous query are not carried along.
            System.Data.DataSet oDataSet;
            // Filled by IsActiveUser with the user's workflow tasks. Its first table is filtered
            // by STATUS to find open inbox rows.
            System.Data.DataSet odsWorkFlowTasks;
            System.Data.DataSet oDataSet31;
            System.Data.DataSet oDataSet32;

            List<String> arrParams;
            List<String> arrParams30;

            // -1 means the genealogy key has not been looked up yet. The lookup near the end of
            // the method runs only while the value is still -1, so a key found by an earlier level
            // is reused.
            int iDocOwnerGenoId = -1;
            // Filled by GetObjectLinkedWF. It is used as the route for the workflow-level rights
            // and the active-users-group query, and as RUN_ID in the routing-history check at the
            // end.
            int iStaticRouteId = -1;
            int iStaticRunStageId = -1;
            // Both values start at 0 because Int32.TryParse writes 0 when parsing fails. The check
            // that follows then treats an unparsable stage or routing id the same as a missing
            // one.
            int iActiveRoutingStageId = 0;
            int iActiveRoutingId = 0;
            // Only a value of exactly 1, read from IS_EXTERNAL, turns a Partial_Admin Can_Open
            // into Full_Admin.
            int iExternalStage = 0;
            // The return code of the CORR_SOURCE read is not checked. The comparison that follows
            // uses whatever value the variable holds afterwards, which is -1 if the read left it
            // untouched.
            int iCorrespondenceSource = -1;
            // Holds values from the network-document rows. When a cell is empty, the parse is
            // skipped and the value from the previous row is kept, so a later row can reuse an
            // earlier row's id or status.
            int iNetworkDocId = -1;
            // These are configuration switches read from SYS_CONFIG without checking the return
            // code. Only a value of exactly 1 enables the matching group permission check.
            int iEnableUserGroupPermissionCreatedBy = -1;
            int iEnableUserGroupPermission = -1;
            int iDocStatus = -1;
            int iEnableProjectSecurity = -1;
            int iOrderId = -1;
            int iNetworkDocStatus = -1;

            // sGroupId is filled by ref from GetSecurityAccess and feeds the violation messages.
            // sGenoString holds the genealogy string that is also shown in those messages.
            String sDocAuthor = String.Empty;
            String sGroupId = String.Empty;
            String sUserGroupId = String.Empty;
            String sSql = String.Empty;
            String sGenoString = String.Empty;
            String sDocNumber = String.Empty;

            // Passed by ref to CheckWrenchCorrespondenceViewCopySecurity. If that method leaves
            // the message with a Length of 0, it supplied no explanation, and a default message is
            // added in its place.
            CMessage oCorrMsg = new CMessage(""); ;
            // iMessagesLast is the message count when the call starts. When a network document
            // grants Full_Admin, every message added after that point is removed, so a late grant
            // leaves no stale refusal messages behind.
            int iMessagesCount = 0;
            int iMessagesLast = 0;
            // Set to true only when the user is an active user of the document's linked workflow.
            // It is later needed both for the Can_Request_Requestion grant and for any
            // Can_Delete_Running_Document result other than a silent No_Access.
            bool bIsAllowedTask = false;

            #endregion

            try
            {
                #region Diagnostics

                // Starts the diagnosis that the finally block stops, so Start and Stop stay paired
                // even when a return or an exception leaves the try block early.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #endregion
               
                // Ids below 1 and names made only of whitespace are rejected before any database
                // work is done.
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API));
                }

                #region Variable Initialization
                oDBManager = new CDBManager(ref moBaton);

                CTools oReferenceInfoTool = new CTools(ref moBaton);
                // This snapshot is taken after validation. For example, if 4 messages already
                // exist at this point, the cleanup on a network-document grant removes only
                // messages added from index 4 onward, and messages added by earlier calls survive.
                iMessagesLast = moBaton.Messages.Count;
                #endregion

                // Can_Bookmark skips every document-level, correspondence, group and workflow
                // check. It still passes through the order-level project security check, the
                // genealogy lookup and the network-level checks below.
                if (eSecurityType != CEnumerator.Document.Security.Can_Bookmark)
                {
                    // Changes on Settins Level Security Bits should only be effected when the possible status of the object is IO

                    #region Check Singleton Settings Level Security Bits which require O because of the possible IO status of the document
                    if (eSecurityType == CEnumerator.Document.Security.Can_Cancel_Checked_Out_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Sign_Posted_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Set_Item_Applicability
                        || eSecurityType == CEnumerator.Document.Security.Can_Modify_Checked_Out_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Delete_Checked_Out_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Relink_External_Files
                        || eSecurityType == CEnumerator.Document.Security.Can_Move_Checked_Out_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Publish_Document
                        || eSecurityType == CEnumerator.Document.Security.Can_Set_Reply_Due_Date
                        || eSecurityType == CEnumerator.Document.Security.Can_Delete_Attached_Drawing
                        || eSecurityType == CEnumerator.Document.Security.Can_Manage_Comments)
                    {
                        // Reads DOC_STATUS for the document. DBM_FAILURE is treated as an unknown
                        // document and throws.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDataSet) == CDefinitions.DBM_FAILURE)
                        {

                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchDocument, CDefinitions.DOC_FAIL_OBJECT));
                        }

                        // The extra gate applies only when the status is incoming official. For
                        // any other status, these rights continue to the general checks like any
                        // other right.
                        if (iDocStatus == CDefinitions.DOC_STATUS_INCOMING_OFFICIAL)
                        {
                            // On this path the key is still at its -1 start value, so the
                            // genealogy lookup always runs here.
                            if (iDocOwnerGenoId == -1)
                            {
                                CGenealogy oGenealogy = new CGenealogy(ref moBaton);
                                iDocOwnerGenoId = oGenealogy.GetObjectGenokey(CEnumerator.Objects.Document, iObjectId);
                            }


                            // A key below 1 means the document could not be placed in the
                            // genealogy. Access is refused with a dependency message, because no
                            // network-level rule can be evaluated without that key.
                            if (iDocOwnerGenoId < 1)
                            {
                                eRightBits = CEnumerator.SecurityAccess.No_Access;
                                CTools oTools = new CTools(ref moBaton);
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_INCORRECT_DEPENDENCY_ON_OBJECT), "", -1, -1, "", 1, null);
                                return eRightBits;
                            }
                            else
                            {

                                // Checks Can_Move_Object at the network level, whatever right was
                                // asked for. Full_Admin here does not end the method: it only lets
                                // the request continue to the general checks, which overwrite
                                // eRightBits. Any other result refuses at once.
                                eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.EntireNetwork, CEnumerator.Document.Security.Can_Move_Object, sLoginName, ref sGroupId, iDocOwnerGenoId, iObjectId);
                                if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                                {
                                    eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                                }
                                else
                                {
                                    // Fetches the genealogy string only so it can be named in the
                                    // violation message. If that read does not succeed, the method
                                    // throws instead of refusing silently.
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                    if (oDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sGenoString, oDataSet) != CDefinitions.DBM_SUCCESS)
                                    {

                                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_FAIL_GENOKEY_STRING));
                                    }
                                    arrParams = new List<string>();
                                    arrParams.Add(sGroupId);
                                    arrParams.Add(sGenoString);

                                    // The violation message is added only when Contains finds no
                                    // equal message already present. Repeated checks on the same
                                    // document and group therefore do not stack identical
                                    // messages.
                                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams)))
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams), "", -1, -1, "", 1, null);
                                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                                    return eRightBits;
                                }

                            }
                        }
                    }
                    #endregion

                    // Changes to Comment Manage Security Right Bit to be enabled for external users---
                    if (eSecurityType == CEnumerator.Document.Security.Can_Manage_Comments)
                    {
                        // Comment management is decided entirely by the dedicated check and
                        // returns at once, for sLoginName.
                        eRightBits = this.CheckCommentManageSecurity(iObjectId, sLoginName);
                        return eRightBits;
                    }
                    // ----------- End of Changes to CanManageComment Security Bit ---------------

                    #region Check Level 1 (General) Security

                    oDataSet = new DataSet();
                    // Reads DOC_NO, which is later named in the document-level violation message.
                    // DBM_FAILURE throws, so an unknown document never reaches the rights lookup.
                    CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    if ((oDBManager.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref sDocNumber, oDataSet)) == CDefinitions.DBM_FAILURE)
                    {

                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchDocument, CDefinitions.DOC_FAIL_OBJECT));

                    }

                    // Looks up the requested right at the document level, with iObjectId passed as
                    // both the object and the document. Full_Admin and No_Access decide at once.
                    // Partial_Admin continues to the correspondence, group and workflow levels.
                    eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.EntireDocument, eSecurityType, sLoginName, ref sGroupId, iObjectId, iObjectId);

                    if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                    {
                        return eRightBits;
                    }
                    else if (eRightBits == CEnumerator.SecurityAccess.No_Access)
                    {
                        CTools oTools = new CTools(ref moBaton);
                        arrParams = new List<string>();
                        arrParams.Add(sGroupId);
                        arrParams.Add(sDocNumber);
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION_DOCUMENT, arrParams), "", -1, -1, "", 1, null);
                        return eRightBits;
                    }

                    //Correspondence created by an external user is checked on the correspondence view and copy rights.
                    if (eSecurityType == CEnumerator.Document.Security.Can_View
                        || eSecurityType == CEnumerator.Document.Security.Can_Request_Correspondence)
                    {
                        // Only correspondence whose CORR_SOURCE equals the external-user-created
                        // value is handed to the correspondence view and copy check. Other
                        // documents skip this block.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                        oDBManager.GetFieldValue<int>("DOC_CORRESPONDENCE", "CORR_SOURCE", ref iCorrespondenceSource, oDataSet);
                        if (iCorrespondenceSource == (int)CDefinitions.CORRESPONDENCE_SOURCE_CONSTANT.EXTERNAL_USER_CREATED)
                        {
                            // The correspondence check can grant or refuse outright. Any other
                            // result falls through to the creator-group check with that value in
                            // eRightBits.
                            eRightBits = CheckWrenchCorrespondenceViewCopySecurity(iObjectId, sLoginName, ref oCorrMsg, eSecurityType);
                            if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                            {
                                return eRightBits;
                            }
                            else if (eRightBits == CEnumerator.SecurityAccess.No_Access)
                            {
                                // When the correspondence check refused without giving a reason, a
                                // default message chosen by the requested right is added.
                                // Otherwise the message it supplied is passed on.
                                if (oCorrMsg.Length == 0)
                                {
                                    CTools oTools = new CTools(ref moBaton);
                                    if (eSecurityType == CEnumerator.Document.Security.Can_View)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, 62), "", -1, -1, "", 1, null);
                                    }
                                    else if (eSecurityType == CEnumerator.Document.Security.Can_Request_Correspondence)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, 63), "", -1, -1, "", 1, null);
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, 62), "", -1, -1, "", 1, null);
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(oCorrMsg, "", -1, -1, "", 1, null);
                                }
                                return eRightBits;
                            }
                        }
                    }

                    #region Level4 (Application Security Check for CreatorGroup)
                    // The creator-group permission applies only to Can_View and
                    // Can_Request_Correspondence, and only when CREATOR_USERS_GROUP_PERMISSION is
                    // 1.
                    if (eSecurityType == CEnumerator.Document.Security.Can_View
                        || eSecurityType == CEnumerator.Document.Security.Can_Request_Correspondence)
                    {
                        arrParams30 = new List<string>();
                        sSql = string.Empty;
                        oDBManager.GetFieldValue<int>("SYS_CONFIG", "CREATOR_USERS_GROUP_PERMISSION", ref iEnableUserGroupPermissionCreatedBy, null);
                        if (iEnableUserGroupPermissionCreatedBy == 1)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                            oDBManager.GetFieldValue<string>("DOC_INFO", "CREATED_BY", ref sDocAuthor, oDataSet);
                            // The comparison ignores case, so the document's creator always gets
                            // Full_Admin for these two rights. For example, a login of "ABC"
                            // matches a CREATED_BY value of "abc".
                            if (string.Compare(sLoginName, sDocAuthor, true) == 0)
                            {
                                eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                                return eRightBits;
                            }

                            // Resolves the login's group into sUserGroupId for the query below.
                            // Failure throws rather than refusing.
                            if (GetGroupId(ref sUserGroupId, sLoginName) != CDefinitions.DBM_SUCCESS)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API));
                            }

                            oDataSet32 = new DataSet();
                            arrParams30 = new List<string>();
                            sSql = string.Empty;
                            arrParams30.Add(iObjectId.ToString());
                            arrParams30.Add(sUserGroupId);
                            // The query receives the document id and the user's group id. A null
                            // result or a result with no tables throws. No rows, or an empty
                            // CHECK_USER in the first row, simply means no grant, and the method
                            // continues.
                            sSql = CSQLManager.GetSQL(Modules.WrenchApplicationFramework, 31, arrParams30);
                            oDataSet32 = oDBManager.GetData(sSql, false);
                            if (oDataSet32 == null || oDataSet32.Tables.Count <= 0)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API));
                            }

                            if (oDataSet32.Tables[0].Rows.Count > 0 && oDataSet32.Tables[0].Rows[0]["CHECK_USER"].ToString().Length > 0)
                            {
                                eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                                return eRightBits;
                            }
                        }
                    }
                    #endregion

                    #endregion

                    #region /// SecurityAccess based Checks ///

                    oWfLocal = new CWorkflow(ref moBaton);
                    // A result above 0 means the document is linked to a workflow, and the route
                    // and run stage ids are filled. Documents without a linked workflow skip every
                    // workflow and right-bit check in this region.
                    if (oWfLocal.GetObjectLinkedWF(CEnumerator.Objects.Document, iObjectId, ref iStaticRouteId, ref iStaticRunStageId) > 0)
                    {
                        odsWorkFlowTasks = new DataSet();
                        // Users who are active in the workflow take the inbox path. All others
                        // take the else branch, which runs the active-users-group and right-bit
                        // checks.
                        if (oWfLocal.IsActiveUser(iObjectId, CEnumerator.Objects.Document, sLoginName, ref odsWorkFlowTasks, true))
                        {
                            // Check if its an Inbox Items
                            bIsAllowedTask = true;
                            // Only task rows whose STATUS equals the open-inbox value count. If an
                            // active user has no such row, nothing in this branch changes
                            // eRightBits, and the method continues to the order-level checks.
                            if (odsWorkFlowTasks != null && odsWorkFlowTasks.Tables.Count > 0 && odsWorkFlowTasks.Tables[0].Rows.Count > 0
                                && odsWorkFlowTasks.Tables[0].Select("STATUS=" + Convert.ToString(CDefinitions.INBOX_SQL_QUERY_FOROPEN)).Length != 0)
                            {
                                if(eSecurityType != CEnumerator.Document.Security.Can_Open_WF_Appendix)
                                {
                                    // Re-evaluates the requested right against the workflow route,
                                    // so a route can grant or refuse a right the document level
                                    // left undecided.
                                    eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.WorkflowRoute, eSecurityType, sLoginName, ref sGroupId, iStaticRouteId, 0);
                                }
                                else
                                {
                                    // Can_Open_WF_Appendix is looked up on the route only while
                                    // the document is a draft. For any other status, eRightBits
                                    // keeps the value left by the earlier levels.
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                    if ((oDBManager.GetFieldValue<int>("DOC_INFO", "DOC_STATUS", ref iDocStatus, oDataSet)) == CDefinitions.DBM_FAILURE)
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchDocument, CDefinitions.DOC_FAIL_OBJECT));
                                    }

                                    if (iDocStatus == (int)CDefinitions.DOC_STATUS.DOC_STATUS_DRAFT)
                                    {
                                        eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.WorkflowRoute, eSecurityType, sLoginName, ref sGroupId, iStaticRouteId, 0);
                                    }
                                }

                                // A requisition request that the route leaves at Partial_Admin is
                                // turned into a refusal. It then gets the inbox message and
                                // returns just below, so only an explicit Full_Admin from the
                                // route lets it pass.
                                if (eSecurityType == CEnumerator.Document.Security.Can_Request_Requestion && eRightBits == CEnumerator.SecurityAccess.Partial_Admin)
                                {
                                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                                }

                                if (eSecurityType == CEnumerator.Document.Security.Can_Open && eRightBits == CEnumerator.SecurityAccess.Partial_Admin) // allowed to view if External User as Next in Route
                                {
                                    // The condition above guarantees at least one open row.
                                    // CopyToDataTable needs that, because it throws on an empty
                                    // set of rows. Only the first open row's stage and routing ids
                                    // are used.
                                    DataTable oTblActiveStageInfo = odsWorkFlowTasks.Tables[0].Select("STATUS=" + Convert.ToString(CDefinitions.INBOX_SQL_QUERY_FOROPEN)).CopyToDataTable();
                                    Int32.TryParse(oTblActiveStageInfo.Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iActiveRoutingStageId);
                                    Int32.TryParse(oTblActiveStageInfo.Rows[0]["ROUTING_ID"].ToString(), out iActiveRoutingId);
                                    // Both ids must be positive; a zero from a failed parse
                                    // throws. The IS_EXTERNAL flag is read for that stage and
                                    // routing with the not-approved status, and a failed read also
                                    // throws.
                                    if (iActiveRoutingStageId > 0 && iActiveRoutingId > 0)
                                    {
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActiveRoutingStageId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActiveRoutingId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, CDefinitions.LC_STATUS_NOT_APPROVED.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        oDBManager = new CDBManager(ref moBaton);
                                        if (oDBManager.GetFieldValue<int>("WF_RUN_STAGE_STATUS", "IS_EXTERNAL", ref iExternalStage, oDataSet) != CDefinitions.DBM_SUCCESS)
                                        {
                                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchWorkFlow, CDefinitions.WORK_ERR_FAIL_WORK_ROUTING_INFO));
                                        }
                                    }
                                    else
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchWorkFlow, CDefinitions.WORK_ERR_FAIL_WORK_ROUTING_INFO));
                                    }
                                    if (iExternalStage == 1)
                                    {
                                        eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                                    }
                                }

                                // No_Access from the route ends the request with the inbox message
                                // for every right except Can_View and Can_Request_Correspondence.
                                // Those two keep No_Access and go on to be checked against the
                                // network documents.
                                if (eRightBits == CEnumerator.SecurityAccess.No_Access && eSecurityType != CEnumerator.Document.Security.Can_View && eSecurityType != CEnumerator.Document.Security.Can_Request_Correspondence)
                                {
                                    arrParams = new List<string>();
                                    arrParams.Add(sGroupId);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_INBOX_OBJECT, arrParams), "", -1, -1, "", 1, null);
                                    return eRightBits;
                                }
                                // Full_Admin from the route is final. Partial_Admin leaves this
                                // branch and continues to the order-level and network checks.
                                if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                                {
                                    return eRightBits;
                                }
                            }
                        }
                        else
                        {
                            #region Level4 (Application Security Check for ActiveUsersGroup
                         
                            // Reached only by users who are not active in the linked workflow. The
                            // active-users-group permission can grant Can_View or
                            // Can_Request_Correspondence when the document level left them at
                            // Partial_Admin and ACTIVE_USERS_GROUP_PERMISSION is 1.
                            if(eSecurityType == CEnumerator.Document.Security.Can_View || eSecurityType == CEnumerator.Document.Security.Can_Request_Correspondence)
                            {
                                if (eRightBits == CEnumerator.SecurityAccess.Partial_Admin)
                                {
                                    oDBManager.GetFieldValue<int>("SYS_CONFIG", "ACTIVE_USERS_GROUP_PERMISSION", ref iEnableUserGroupPermission, null);
                                    if (iEnableUserGroupPermission == 1)
                                    {
                                        if (GetGroupId(ref sUserGroupId, sLoginName) != CDefinitions.DBM_SUCCESS)
                                        {
                                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API));
                                        }

                                        arrParams30 = new List<string>();
                                        sSql = string.Empty;
                                        oDataSet32 = new DataSet();
                                        // Unlike the creator-group query, this one receives the
                                        // linked route id instead of the document id, along with
                                        // the user's group id. A non-empty CHECK_USER in the first
                                        // row grants Full_Admin.
                                        arrParams30.Add(iStaticRouteId.ToString());
                                        arrParams30.Add(sUserGroupId);
                                        sSql = CSQLManager.GetSQL(Modules.WrenchApplicationFramework, CDefinitions.SQL_ID_CHECK_ACTIVE_USERS_GROUP_FOR_OBJECT_SECURITY, arrParams30);
                                        oDataSet32 = oDBManager.GetData(sSql, false);
                                        if (oDataSet32 == null || oDataSet32.Tables.Count <= 0)
                                        {
                                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API));
                                        }

                                        if (oDataSet32.Tables[0].Rows.Count > 0 && oDataSet32.Tables[0].Rows[0]["CHECK_USER"].ToString().Length > 0)
                                        {
                                            eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                                            return eRightBits;
                                        }
                                    }
                                }
                            }
                            #endregion

                            #region /// RightBit based Checks ///
                            // These rights can be refused by stage-level document type rules. This
                            // applies only on a linked workflow where the user is not active, and
                            // only while the document is a draft or final.
                            if (eSecurityType == CEnumerator.Document.Security.Can_Propagate_Delete
                                || eSecurityType == CEnumerator.Document.Security.Can_Cancel_Checked_Out_Document
                                || eSecurityType == CEnumerator.Document.Security.Can_Delete_Attached_Drawing
                                || eSecurityType == CEnumerator.Document.Security.Can_Set_Reply_Due_Date
                                || eSecurityType == CEnumerator.Document.Security.Can_Delete_Document
                                || eSecurityType == CEnumerator.Document.Security.Can_Set_Item_Applicability
                                || eSecurityType == CEnumerator.Document.Security.Can_Sign_Posted_Document)
                            {
                                CGenealogy oGenealogy = new CGenealogy(ref moBaton);
                                // Overwrites any earlier key with a fresh lookup. A key below 1
                                // refuses with the dependency message, as at the other genealogy
                                // checks.
                                iDocOwnerGenoId = oGenealogy.GetObjectGenokey(CEnumerator.Objects.Document, iObjectId);
                                if (iDocOwnerGenoId < 1)
                                {
                                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                                    arrParams = new List<string>();
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_INCORRECT_DEPENDENCY_ON_OBJECT), "", -1, -1, "", 1, null);
                                    return eRightBits;
                                }

                                CDocument oDocument = new CDocument(ref moBaton);
                                eDocStatus = oDocument.GetStatus(iObjectId);
                                if (eDocStatus == CEnumerator.Document.Status.Draft || eDocStatus == CEnumerator.Document.Status.Final)
                                {
                                    // Can_Propagate_Delete is refused when the owner's genealogy
                                    // key has a DP_LEVEL_STAGE_RES_DOC_TYPES row for the
                                    // assign-router-to-stage type. The document's own DOC_TYPE is
                                    // read first only to pick the message.
                                    if (eSecurityType == CEnumerator.Document.Security.Can_Propagate_Delete )
                                    {
                                        oDBManager = new CDBManager(ref moBaton);
                                        arrParams30 = new List<string>(); 
                                        arrParams30.Add(iObjectId.ToString());
                                        DataSet oDataSet30 = new DataSet();
                                        // FilterFields limits the single-document select to
                                        // IDOC_ID, DOC_TYPE and FILE_ID. No tables or no rows
                                        // throws, so a missing document is reported as an error
                                        // rather than as a refusal.
                                        oDataSet30 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WrenchDocument, CDefinitions.SQL_ID_DOCUMENT_SELECT_SINGLE, arrParams30), "IDOC_ID,DOC_TYPE,FILE_ID"), false);
                                        if (oDataSet30 == null || oDataSet30.Tables.Count < 1 || oDataSet30.Tables[0].Rows.Count < 1)
                                        {
                                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchDocument, CDefinitions.DOC_FAIL_SELECT));
                                        }
                                        int iDocType = 0;
                                        int.TryParse(oDataSet30.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocType);

                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, CDefinitions.SEC_DOC_TYPE_ASSIGN_ASSROUTER_TO_STAGE_NORB.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", oDataSet) > 0)
                                        {
                                            eRightBits = CEnumerator.SecurityAccess.No_Access;

                                            // DOC_TYPE 1 and 2 each get their own message. Any
                                            // other type, or an unparsable one read as 0, is still
                                            // refused but adds no message.
                                            if (iDocType == 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_PROPAGATE_DELETE_OR_MODIFY_BITS_SET), "", -1, -1, "", 1, null);
                                            }
                                            else if(iDocType == 2)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_PROPAGATE_DELETE_OR_MODIFY_BITS_SET_SPM), "", -1, -1, "", 1, null);
                                            }
                                             

                                            return eRightBits;
                                        }

                                    }
                                    else if (eSecurityType == CEnumerator.Document.Security.Can_Set_Item_Applicability || eSecurityType == CEnumerator.Document.Security.Can_Set_Reply_Due_Date)
                                    {
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, CDefinitions.SEC_DOC_TYPE_ROADMAP_NORB.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        oDBManager = new CDBManager(ref moBaton);
                                        if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", oDataSet) > 0)
                                        {
                                            eRightBits = CEnumerator.SecurityAccess.No_Access;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_CANCEL_CHECKED_OUT_OR_MODIFY_BITS_SET), "", -1, -1, "", 1, null);
                                            return eRightBits;
                                        }
                                    }
                                    else if (eSecurityType == CEnumerator.Document.Security.Can_Sign_Posted_Document || eSecurityType == CEnumerator.Document.Security.Can_Delete_Attached_Drawing)
                                    {
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, CDefinitions.SEC_DOC_TYPE_ZDOK_POST_NORB.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        oDBManager = new CDBManager(ref moBaton);
                                        if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", oDataSet) > 0)
                                        {
                                            eRightBits = CEnumerator.SecurityAccess.No_Access;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_CANCEL_CHECKED_OUT_OR_MODIFY_BITS_SET), "", -1, -1, "", 1, null);
                                            return eRightBits;
                                        }
                                    }

                                    // Cancelling a checked-out document is refused when the
                                    // genealogy key has a row for the assign-routers type. It uses
                                    // the same message as the two checks above.
                                    if (eSecurityType == CEnumerator.Document.Security.Can_Cancel_Checked_Out_Document)
                                    {

                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        CSQLManager.MakeParm(ref oDataSet, "DOC_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, CDefinitions.SEC_DOC_TYPE_ASSIGN_ASSROUTERS_NORB.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                                        oDBManager = new CDBManager(ref moBaton);
                                        if (oDBManager.GetRowCount("DP_LEVEL_STAGE_RES_DOC_TYPES", "DOC_TYPE", oDataSet) > 0)
                                        {
                                            eRightBits = CEnumerator.SecurityAccess.No_Access;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_CANCEL_CHECKED_OUT_OR_MODIFY_BITS_SET), "", -1, -1, "", 1, null);
                                            return eRightBits;
                                        }
                                    }
                                }
                            }
                            #endregion  /// RightBit based Checks ///
                        }
                    }

                    #endregion

                    #region Level 3 + Level 5 to Level 2 (Workflow Security for user routed) to temporarily allow all those security bits which can be set at Level 1 only but should also happen through workflow
                    // A requisition request from a user routed in the linked workflow that has
                    // come through every check above without a refusal is granted here. Workflow
                    // routing stands in for a right that would otherwise exist only at Level 1.
                    if (eSecurityType == CEnumerator.Document.Security.Can_Request_Requestion && bIsAllowedTask)
                    {
                        eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                        return eRightBits;
                    }
                    #endregion
                }

                // Order-level project security applies to every right except Can_View and
                // Can_Request_Correspondence, including Can_Bookmark. It is switched per user by
                // ENABLE_PROJ_SECURITY in USER_MSTR, and a failed read of that flag throws.
                if (eSecurityType != CEnumerator.Document.Security.Can_View
                    && eSecurityType != CEnumerator.Document.Security.Can_Request_Correspondence)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName, (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    if (oDBManager.GetFieldValue<int>("USER_MSTR", "ENABLE_PROJ_SECURITY", ref iEnableProjectSecurity, oDataSet) != CDefinitions.DBM_SUCCESS)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_FAIL_GENOKEY_STRING));
                    }

                    if (iEnableProjectSecurity == 1)
                    {

                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                        // A failed ORDER_ID read throws. An ORDER_ID of 0 or less means the
                        // document belongs to no order, and the check passes.
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iOrderId, oDataSet) != CDefinitions.DBM_SUCCESS)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_FAIL_GENOKEY_STRING));
                        }

                        if (iOrderId > 0)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                            CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName, (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                            // When the document has an order, the login must appear in
                            // ORDER_RESOURCES for that order. With no matching row, access is
                            // refused, and the order-level message is added only once.
                            if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                            {
                                eRightBits = CEnumerator.SecurityAccess.No_Access;
                                if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION_ORDER_LEVEL)))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION_ORDER_LEVEL), "", -1, -1, "", 1, null);
                                }
                                return eRightBits;
                            }
                        }
                    }
                }

                // Looks up the key only if no earlier level has done so. The branches above that
                // stored a key below 1 have already returned, so a reused key is always positive.
                if (iDocOwnerGenoId == -1)
                {
                    CGenealogy oGenealogy = new CGenealogy(ref moBaton);

                    iDocOwnerGenoId = oGenealogy.GetObjectGenokey(CEnumerator.Objects.Document, iObjectId);

                }
                if (iDocOwnerGenoId < 1)
                {
                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                    CTools oTools = new CTools(ref moBaton);
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_INCORRECT_DEPENDENCY_ON_OBJECT), "", -1, -1, "", 1, null);
                    return eRightBits;
                }

                // A running document can be deleted only by an active user of its linked workflow.
                // Otherwise the request is refused here without a message, before the network
                // level can grant it.
                if (eSecurityType == CEnumerator.Document.Security.Can_Delete_Running_Document && bIsAllowedTask == false)
                {
                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                    return eRightBits;
                }

                #region Level 2 (Entire Network etc) Security
                // Only an undecided request is sent to the network level, with the owner's
                // genealogy key and the document id. No_Access can reach this point only for
                // Can_View and Can_Request_Correspondence coming from the workflow route, and it
                // skips this lookup.
                if (eRightBits == CEnumerator.SecurityAccess.Partial_Admin)
                {
                    eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.EntireNetwork, eSecurityType, sLoginName, ref sGroupId, iDocOwnerGenoId, iObjectId);

                }

                // A network-level grant is final. The other outcomes continue below, and a failure
                // to read the genealogy string throws.
                if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                {
                    return eRightBits;
                }

                if (eRightBits == CEnumerator.SecurityAccess.No_Access || eRightBits == CEnumerator.SecurityAccess.Partial_Admin)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iDocOwnerGenoId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    if (oDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sGenoString, oDataSet) != CDefinitions.DBM_SUCCESS)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchObjectSecurity, CDefinitions.SECURITY_FAIL_GENOKEY_STRING));
                    }

                    // Security bits that are granted through the workflow settings
                    if (eRightBits == CEnumerator.SecurityAccess.Partial_Admin)
                    {
                        if (eSecurityType == CEnumerator.Document.Security.Can_Print_Image)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Print_Image, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_Download_Image)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Download_Image, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_Delete_Running_Document)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Delete_Running_Document, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_Review)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Review, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_Review_Markups)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Review_Markups, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_Mark_Or_Store_Markups)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_Mark_Or_Store_Markups, sLoginName, false);
                            return eRightBits;
                        }
                        if (eSecurityType == CEnumerator.Document.Security.Can_VIew_Commented_Markups)
                        {
                            eRightBits = this.CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.Can_View_Commented_Markups, sLoginName, false);
                            return eRightBits;
                        }
                    }

                    // Every other right refuses here with the violation message. Only Can_View and
                    // Can_Request_Correspondence go on to the network-document, secured-genealogy
                    // and routing-history checks below.
                    if (eSecurityType != CEnumerator.Document.Security.Can_View
                        && eSecurityType != CEnumerator.Document.Security.Can_Request_Correspondence)
                    {
                        eRightBits = CEnumerator.SecurityAccess.No_Access;
                        arrParams = new List<string>();
                        arrParams.Add(sGroupId);
                        arrParams.Add(sGenoString);
                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams)))
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams), "", -1, -1, "", 1, null);
                        return eRightBits;
                    }

                    // can view and request correspondence are checked against the network documents
                    if (eSecurityType == CEnumerator.Document.Security.Can_View
                        || eSecurityType == CEnumerator.Document.Security.Can_Request_Correspondence)
                    {
                        if (eRightBits == CEnumerator.SecurityAccess.Partial_Admin || eRightBits == CEnumerator.SecurityAccess.No_Access)
                        {
                            arrParams30 = new List<string>();
                            sSql = string.Empty;
                            oDataSet31 = new DataSet();
                            arrParams30.Add(iObjectId.ToString());
                            // The query takes the document id and returns rows with IDOC_ID,
                            // DOC_STATUS and DOC_NO. A null result or no tables throws, while zero
                            // rows skips the loop and goes straight to the secured-genealogy
                            // check.
                            sSql = CSQLManager.GetSQL(Modules.WrenchDocument, CDefinitions.SQL_ID_NETWORK_DOCUMENT_VIEWER_INFO, arrParams30);
                            oDataSet31 = oDBManager.GetData(sSql, false);
                            if (oDataSet31 == null || oDataSet31.Tables.Count <= 0)
                            {

                                throw new NucleusException(CMsgManager.GetMessage(Modules.WrenchDocument, CDefinitions.SQL_ERR_IN_GET_DATA));

                            }
                            if (oDataSet31.Tables[0].Rows.Count > 0)
                            {
                                for (int iLoop = 0; iLoop < oDataSet31.Tables[0].Rows.Count; iLoop++)
                                {
                                    if (oDataSet31.Tables[0].Rows.Count > 0 && oDataSet31.Tables[0].Rows[iLoop]["IDOC_ID"].ToString().Length > 0)
                                        int.TryParse(oDataSet31.Tables[0].Rows[iLoop]["IDOC_ID"].ToString(), out iNetworkDocId);

                                    if (oDataSet31.Tables[0].Rows.Count > 0 && oDataSet31.Tables[0].Rows[iLoop]["DOC_STATUS"].ToString().Length > 0)
                                        int.TryParse(oDataSet31.Tables[0].Rows[iLoop]["DOC_STATUS"].ToString(), out iNetworkDocStatus);

                                    if (oDataSet31.Tables[0].Rows.Count > 0 && oDataSet31.Tables[0].Rows[iLoop]["DOC_STATUS"].ToString().Length > 0)
                                        sDocNumber = oDataSet31.Tables[0].Rows[iLoop]["DOC_NO"].ToString();

                                    if (iNetworkDocId != -1)
                                    {
                                        // For a draft row, the network-level rights of the
                                        // original document's genealogy key are checked again. For
                                        // any other row, the correspondence view and copy check
                                        // runs on that row's document id, with a fresh message
                                        // object each time.
                                        if (iNetworkDocStatus == CDefinitions.DOC_STATUS_DRAFT)
                                        {
                                            eRightBits = this.GetSecurityAccess(CEnumerator.SecurityLevel.EntireNetwork, eSecurityType, sLoginName, ref sGroupId, iDocOwnerGenoId, iObjectId);
                                        }
                                        else
                                        {
                                            oCorrMsg = new CMessage("");
                                            eRightBits = CheckWrenchCorrespondenceViewCopySecurity(iNetworkDocId, sLoginName, ref oCorrMsg, eSecurityType);
                                        }


                                        // The first row that grants Full_Admin ends the method.
                                        // Each RemoveAt uses the same index, because later
                                        // messages shift down. For example, with iMessagesLast 4
                                        // and 7 messages, three removals at index 4 clear indexes
                                        // 4 to 6.
                                        if (eRightBits == CEnumerator.SecurityAccess.Full_Admin)
                                        {
                                            iMessagesCount = moBaton.Messages.Count;
                                            for (int msgCount = 0; msgCount < (iMessagesCount - iMessagesLast); msgCount++)
                                            {
                                                moBaton.Messages.RemoveAt(iMessagesLast);
                                            }

                                            return eRightBits;
                                        }
                                    }// end of Idoc_id !=-1
                                }// end ofr Loop for network document groups
                                // Only the result of the last row checked decides the outcome
                                // here. No_Access refuses with the violation message, while
                                // Partial_Admin falls through to the secured-genealogy check.
                                if (eRightBits == CEnumerator.SecurityAccess.No_Access)
                                {
                                    eRightBits = CEnumerator.SecurityAccess.No_Access;
                                    arrParams = new List<string>();
                                    arrParams.Add(sGroupId);
                                    arrParams.Add(sGenoString);
                                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams)))
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams), "", -1, -1, "", 1, null);
                                    return eRightBits;
                                }
                            }
                        }
                    }

                    // Only Can_View and Can_Request_Correspondence reach this point. A genealogy
                    // key that IsSecuredGenealogy rejects ends the request with the violation
                    // message.
                    CGenealogy oSecuredGenealogy = new CGenealogy(ref moBaton);
                    if (oSecuredGenealogy.IsSecuredGenealogy(iDocOwnerGenoId) == false)
                    {
                        eRightBits = CEnumerator.SecurityAccess.No_Access;
                        arrParams = new List<string>();
                        arrParams.Add(sGroupId);
                        arrParams.Add(sGenoString);

                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams)))
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams), "", -1, -1, "", 1, null);

                        return eRightBits;
                    }

                    oDataSet = new DataSet();
                    // Grants the request when the routing history of the run held in
                    // iStaticRouteId has a review-and-approve entry sent to this login.
                    // iStaticRouteId is still -1 if no workflow lookup ever set it.
                    CSQLManager.MakeParm(ref oDataSet, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iStaticRouteId.ToString(), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    CSQLManager.MakeParm(ref oDataSet, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString(CDefinitions.ROUTE_SUBTYPE_REVIEW_AND_APPROVE), (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    CSQLManager.MakeParm(ref oDataSet, "SENT_TO", CEnumerator.DBManager.DataTypes.STRING, sLoginName, (CEnumerator.DBManager.DBOperators)CDefinitions.DBM_SQL_EQUAL);
                    if (oDBManager.GetRowCount("WF_RUN_ROUTING_HISTORY", "SENT_TO", oDataSet) > 0)
                    {
                        // Granted State
                        eRightBits = CEnumerator.SecurityAccess.Full_Admin;
                    }
                    else 
                    {
                        
                        // Not granted security bit.
                        eRightBits = CEnumerator.SecurityAccess.No_Access;
                        arrParams = new List<string>();
                        arrParams.Add(sGroupId);
                        arrParams.Add(sGenoString);

                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams)))
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WrenchApplicationFramework, CDefinitions.WRENCH_SECURITY_VIOLATION, arrParams), "", -1, -1, "", 1, null);
                    }
                }
                #endregion

                // Returns the routing-history decision: either Full_Admin, or No_Access with the
                // violation message added at most once.
                return eRightBits;
            }

            finally
            {

                #region Diagnostics

                // Runs for every return and exception, so each Start diagnosis recorded above is
                // matched by a Stop.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                #endregion

                #region Dispose Object Variables
                // Clears the local references after the return value has been computed, so it has
                // no effect on the result that is returned.
                odsWorkFlowTasks = null;
                oDiag = null;
                oDBManager = null;
                oWfLocal = null;
                oDataSet = null;
                oDataSet31 = null;
                oDataSet32 = null;
                arrParams30 = null;
                arrParams = null;
                oCorrMsg = null;
                #endregion
            }
        }
    }
}
