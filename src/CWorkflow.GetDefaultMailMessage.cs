/*
 * Builds the subject and HTML body of workflow notification mails for one object, and checks that
 * a routing stage's mandatory items are present. GetDefaultMailMessage picks display labels and a
 * lookup query by object type, reads one row and turns the label/value pairs into a vertical HTML
 * table. It then chooses the subject by workflow operation and sometimes rewrites the body.
 * ValidateMandatoryStageDetails reads a run's object and the stage's mandatory flags, counts
 * linked and referred items for tasks or child items for documents, and lists every missing item
 * in a message. Both methods share the moBaton context, record user-facing messages in its
 * Messages list instead of throwing, and start from a Failed return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Newtonsoft.Json;

namespace PelvaNix
{
    using headers = Dictionary<string, List<string>>;

    public partial class CWorkflow
    {
        /// <summary>
        /// Fills rsSubject and rsMailContent for one workflow event on object iObjectId of type
        /// eObjectType. sTargetStageName, sPurpose, the resource lists and iWfTeamId matter only to
        /// the operations that read them below. Both ref outputs are written only on the success
        /// path at the end, so on any failure the caller's values stay as they were.
        /// </summary>
        private CEnumerator.ReturnCode GetDefaultMailMessage(CEnumerator.Workflow.Operations eOperation, string sCurrStageName,
                    CEnumerator.Objects eObjectType, int iObjectId, ref string rsSubject, ref string rsMailContent, string sTargetStageName = "",
                    string sPurpose = "", string sAddedResource = "", string sRemovedResource = "", int iWfTeamId = -1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failed so every early return and the catch path report failure. Only the
            // last step of the try switches it to Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet odsData = new DataSet();
            DataTable odtAttachmentDetails = new DataTable();
            CDBManager oDBManager;
            // Holds the single lookup query chosen by object type. GetData takes this list and
            // returns one DataSet.
            List<string> oParams = new List<string>();
            List<string> oParamList, oList;
            Dictionary<string, string> odicNotificationContents;
            CTools oTools;

            string sMailContent = string.Empty;
            // Display labels for the notification table, used as dictionary keys. Each object type
            // fills only the labels it shows, and the rest stay empty.
            string sKeyTag_Type = string.Empty;
            string sKeyTag_ObjectNumber = string.Empty;
            string sKeyTag_ObjectDesc = string.Empty;
            string sKeyTag_ProjectNumber = string.Empty;
            string sKeyTag_ProjectDesc = string.Empty;
            string sKeyTag_CurrentStageName = string.Empty;
            string sKeyTag_GroupDesc = string.Empty;
            string sKeyTag_AreaDesc = string.Empty;
            string sKeyTag_DocNo = string.Empty;
            string sKeyTag_ClientDocNo = string.Empty;
            string sKeyTag_InternalWebAccessLink = string.Empty;
            string sKeyTag_ExternalWebAccessLink = string.Empty;
            string sKeyTag_Revision = string.Empty;
            string sKeyTag_RemovedResource = string.Empty;
            string sKeyTag_AddedResource = string.Empty;
            string sKeyTag_OriginName = string.Empty;
            string sSubject = string.Empty;
            string sUserName = string.Empty;
            string sDocNo = string.Empty;

            // Set to 1 by every supported object type and left at 0 by the default case. It gates
            // the data lookup and the whole body build.
            int iObjectType = 0;
            int[] arrObjectId;
            // Web access flags filled by GetWebLinkSetting. A link row is added only when its flag
            // is 1, so the -1 start leaves both links out when the setting call does not succeed.
            int iInternalWAStatus = -1;
            int iExternalWAStatus = -1;

            try
            {
                // Paired with the EndFunction call in finally, which also runs when the try
                // returns early.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                sUserName = moBaton.sUserName;

                // The object id is the only parameter passed to each type's query below.
                oList = new List<string>();
                oList.Add(iObjectId.ToString());

                // Picks labels and a query per type. Types such as DCR set only the type and
                // number labels, so their tables have fewer rows; Part and BOM share the same
                // labels but use different queries.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.Document:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "DOCUMENT NUMBER";
                        sKeyTag_ObjectDesc = "DOCUMENT DESCRIPTION";
                        sKeyTag_Revision = "REVISION NUMBER";
                        sKeyTag_OriginName = "ORIGIN NAME";
                        sKeyTag_ProjectNumber = "PROJECT ID";
                        sKeyTag_ProjectDesc = "PROJECT DESCRIPTION";
                        sKeyTag_CurrentStageName = "COMPLETED STAGE";
                        sKeyTag_InternalWebAccessLink = "INTERNAL WEBACCESS LINK";
                        sKeyTag_ExternalWebAccessLink = "EXTERNAL WEBACCESS LINK";
                        sKeyTag_RemovedResource = "USERS REMOVED";
                        sKeyTag_AddedResource = "USERS ASSIGNED";

                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.LibraryWS, 10, oList));
                        iObjectType = 1;
                        break;
                    case CEnumerator.Objects.DCN:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "DCN NUMBER";
                        sKeyTag_ObjectDesc = "DCN DESCRIPTION";
                        sKeyTag_ProjectNumber = "PROJECT ID";
                        sKeyTag_ProjectDesc = "PROJECT DESCRIPTION";
                        sKeyTag_CurrentStageName = "COMPLETED STAGE";

                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Change, 1, oList));
                        iObjectType = 1;
                        break;
                    case CEnumerator.Objects.DCR:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "DCR NUMBER";

                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Change, 2, oList));
                        iObjectType = 1;
                        break;
                    case CEnumerator.Objects.Task:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "TASK NAME";
                        sKeyTag_ProjectNumber = "PROJECT ID";
                        sKeyTag_ProjectDesc = "PROJECT DESCRIPTION";
                        sKeyTag_CurrentStageName = "COMPLETED STAGE";
                        sKeyTag_GroupDesc = "SYSTEM DESCRIPTION";
                        sKeyTag_AreaDesc = "AREA DESCRIPTION";
                        sKeyTag_DocNo = "DOCUMENT NUMBER";
                        sKeyTag_ClientDocNo = "CLIENT DOCUMENT NUMBER";
                        sKeyTag_InternalWebAccessLink = "INTERNAL WEBACCESS LINK";
                        sKeyTag_ExternalWebAccessLink = "EXTERNAL WEBACCESS LINK";
                        sKeyTag_RemovedResource = "USERS REMOVED";
                        sKeyTag_AddedResource = "USERS ASSIGNED";

                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgmt, 5, oList));
                        iObjectType = 1;
                        break;
                    case CEnumerator.Objects.Part:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "PART NUMBER";
                        sKeyTag_ObjectDesc = "PART DESCRIPTION";
                        sKeyTag_CurrentStageName = "COMPLETED STAGE";
                        
                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, 2, oList));
                        iObjectType = 1;
                        break;
                    case CEnumerator.Objects.BOM:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "PART NUMBER";
                        sKeyTag_ObjectDesc = "PART DESCRIPTION";
                        sKeyTag_CurrentStageName = "COMPLETED STAGE";

                        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BOM, 1, oList));
                        iObjectType = 1;
                        break;
                  
                    case CEnumerator.Objects.Meeting:
                        sKeyTag_Type = "TYPE";
                        sKeyTag_ObjectNumber = "MEETING REF NO";
                        sKeyTag_ObjectDesc = "SUBJECT";

                        // The field list aliases the meeting columns as Object_Number and
                        // Object_Desc, the column names the shared code below reads for every
                        // type.
                        oParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, 2, oList)
                            , "MEETING_REF_NO Object_Number, SUBJECT Object_Desc"));
                        iObjectType = 1;
                        break;
                    // An unsupported type only records a message and falls through with
                    // iObjectType 0. No lookup runs, the body stays empty, and the subject switch
                    // below still runs.
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow
                                            , 2, null, 1));
                        break;
                }

                if (iObjectType == 1)
                {
                    // The check below guards only against a missing DataSet or a missing table. A
                    // table with no rows instead ends in the catch, because Rows[0] is read next.
                    odsData = oDBManager.GetData(oParams);
                    if (odsData == null || odsData.Tables.Count < 1)
                    {
                        oParamList = new List<string>();
                        oParamList.Add(eObjectType.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Notification
                            , 3, oParamList, 1));

                        // Returns Failed with the ref outputs untouched; finally still runs.
                        return eReturnCode;
                    }
                    // Label-to-value pairs that become the table rows. Add throws on a repeated
                    // key, and any throw here ends in the catch with Failed, so the labels added
                    // for one type must all differ.
                    odicNotificationContents = new Dictionary<string, string>();

                    // The type row uses the description from CTools, while the subjects below
                    // mostly use the enum name.
                    odicNotificationContents.Add(sKeyTag_Type, oTools.GetObjectDescription(eObjectType, true));
                    odicNotificationContents.Add(sKeyTag_ObjectNumber, odsData.Tables[0].Rows[0]["Object_Number"].ToString());

                    // Kept for the Initiate subject. It stays empty when no lookup ran.
                    sDocNo = odsData.Tables[0].Rows[0]["Object_Number"].ToString();

                    // Task has no description label, so its Object_Desc column is never read.
                    if (eObjectType != CEnumerator.Objects.Task)
                    {
                        odicNotificationContents.Add(sKeyTag_ObjectDesc, odsData.Tables[0].Rows[0]["Object_Desc"].ToString());
                    }

                    // This row and the project rows below are added only when the query returned
                    // that column, so one block serves queries with different column sets.
                    if (odsData.Tables[0].Columns.Contains("Object_Revision"))
                    {
                        odicNotificationContents.Add(sKeyTag_Revision, odsData.Tables[0].Rows[0]["Object_Revision"].ToString());
                    }

                    // Origin name is shown only for documents, even when another type's query
                    // returns the column.
                    if (odsData.Tables[0].Columns.Contains("ORIGIN_NAME")&& eObjectType== CEnumerator.Objects.Document)
                    {
                        odicNotificationContents.Add(sKeyTag_OriginName, odsData.Tables[0].Rows[0]["ORIGIN_NAME"].ToString());
                    }

                    if (odsData.Tables[0].Columns.Contains("OrderNumber"))
                    {
                        odicNotificationContents.Add(sKeyTag_ProjectNumber, odsData.Tables[0].Rows[0]["OrderNumber"].ToString());
                    }

                    if (odsData.Tables[0].Columns.Contains("OrderName"))
                    {
                        odicNotificationContents.Add(sKeyTag_ProjectDesc, odsData.Tables[0].Rows[0]["OrderName"].ToString());
                    }

                    // An empty or blank stage name, or a type with no stage label (DCR), adds no
                    // "completed stage" row.
                    if (sCurrStageName.Trim().Length > 0 && sKeyTag_CurrentStageName.Length > 0)
                    {
                        odicNotificationContents.Add(sKeyTag_CurrentStageName, sCurrStageName);
                    }

                    // The task query must return these four columns. Reading a missing column
                    // throws, which ends in the catch with Failed.
                    if (eObjectType == CEnumerator.Objects.Task)
                    {
                        odicNotificationContents.Add(sKeyTag_GroupDesc, odsData.Tables[0].Rows[0]["GROUP_DESC"].ToString());
                        odicNotificationContents.Add(sKeyTag_AreaDesc, odsData.Tables[0].Rows[0]["AREA_DESCRIPTION"].ToString());
                        odicNotificationContents.Add(sKeyTag_DocNo, odsData.Tables[0].Rows[0]["DOC_NO"].ToString());
                        odicNotificationContents.Add(sKeyTag_ClientDocNo, odsData.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString());
                    }

                    // Resource change lists appear only for tasks and documents during a Resource
                    // operation, and each list appears only when it is non-empty.
                    if (eObjectType == CEnumerator.Objects.Task || eObjectType == CEnumerator.Objects.Document)
                    {
                        if (eOperation == CEnumerator.Workflow.Operations.Resource)
                        {
                            if (sRemovedResource.Length > 0)
                            {
                                odicNotificationContents.Add(sKeyTag_RemovedResource, sRemovedResource);
                            }

                            if (sAddedResource.Length > 0)
                            {
                                odicNotificationContents.Add(sKeyTag_AddedResource, sAddedResource);
                            }
                        }
                    }

                    CUtility oUtility = new CUtility(ref moBaton);

                    /* code to Get Link Setting */
                    if (eObjectType == CEnumerator.Objects.Task || eObjectType == CEnumerator.Objects.Document)
                    {
                        // Links are considered only when the link setting can be read for this
                        // operation, and only for tasks and documents.
                        if (oUtility.GetWebLinkSetting(eOperation, ref iInternalWAStatus
                                                    , ref iExternalWAStatus) == CEnumerator.ReturnCode.Success)
                        {
                            // GenerateWebLink takes an array of ids. With this single id, row 0
                            // holds this object's URLs, and a failed or empty result adds no link
                            // rows.
                            arrObjectId = new int[] { iObjectId };
                            if (oUtility.GenerateWebLink(
                                    arrObjectId
                                    , eObjectType
                                    , ref odtAttachmentDetails) == CEnumerator.ReturnCode.Success && odtAttachmentDetails != null && odtAttachmentDetails.Rows.Count > 0)
                            {
                                if (iInternalWAStatus == 1)
                                {
                                    odicNotificationContents.Add(sKeyTag_InternalWebAccessLink, odtAttachmentDetails.Rows[0]["INTERNAL_ATOM_URL"].ToString());
                                }

                                if (iExternalWAStatus == 1)
                                {
                                    odicNotificationContents.Add(sKeyTag_ExternalWebAccessLink, odtAttachmentDetails.Rows[0]["EXTERNAL_ATOM_URL"].ToString());
                                }
                            }
                        }
                    }/* code to Get Link Setting */

                    // A fresh CTools renders the table. The same variable is used again by the
                    // Assign subject below.
                    oTools = new CTools(ref moBaton);

                    // The vertical HTML table of the dictionary becomes the mail body. Later cases
                    // may wrap it or replace it.
                    sMailContent = oTools.CreateHTMLTableVertical(odicNotificationContents);

                    if (eObjectType == CEnumerator.Objects.Task || eObjectType == CEnumerator.Objects.Document)
                    {
                        if (eOperation == CEnumerator.Workflow.Operations.Resource && sPurpose.Length > 0)
                        {
                            // For resource changes the purpose text leads the body, separated from
                            // the table by one line break.
                            sMailContent = sPurpose + "<br/>" + sMailContent;
                        }
                    }
                }

                // Chooses the subject by operation, whether or not a body was built. Operations
                // not listed leave the subject empty and still return Success.
                switch (eOperation)
                {
                    case CEnumerator.Workflow.Operations.Initiate:
                        oParamList = new List<string>();
                        // One parameter joins type and number. For example, Document and ABC-1
                        // give "Document, 'ABC-1'", and the number part is '' when no lookup ran.
                        oParamList.Add(eObjectType.ToString() + ", '" + sDocNo + "'");
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 18, oParamList, 1);
                        break;
                    case CEnumerator.Workflow.Operations.Revise:
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 5, null, 1);
                        break;
                    case CEnumerator.Workflow.Operations.Progress:
                        oParamList = new List<string>();
                        oParamList.Add(eObjectType.ToString());
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 19, oParamList, 1);
                        break;
                    case CEnumerator.Workflow.Operations.Reject:
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 6, null, 1);
                        break;
                    case CEnumerator.Workflow.Operations.Spoilback:
                        oParamList = new List<string>();
                        oParamList.Add(eObjectType.ToString());
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 20, oParamList, 1);
                        break;
                    case CEnumerator.Workflow.Operations.Assign:
                        // A team id of 1 selects the short subject, message 58, with type, number
                        // and user. Any other value, including the default -1, selects message 23,
                        // which also carries the current and target stage names.
                        if (iWfTeamId == 1)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(oTools.GetObjectDescription(eObjectType, true));
                            // Object_Number is read straight from the fetched row, so without a
                            // fetched row this case ends in the catch with Failed.
                            oParamList.Add(odsData.Tables[0].Rows[0]["Object_Number"].ToString());
                            oParamList.Add(sUserName);
                            sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 58, oParamList, 1);
                        }
                        else
                        {
                            oParamList = new List<string>();
                            oParamList.Add(oTools.GetObjectDescription(eObjectType, true));
                            oParamList.Add(odsData.Tables[0].Rows[0]["Object_Number"].ToString());
                            oParamList.Add(sCurrStageName);
                            oParamList.Add(sTargetStageName);
                            oParamList.Add(sUserName);
                            sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 23, oParamList, 1);
                        }  
                        break;
                    case CEnumerator.Workflow.Operations.Resource:
                        // Built inline instead of from the message bank. For example, Task and T-7
                        // give "Task, 'T-7' workflow resources changed."
                        sSubject = eObjectType.ToString() + ", '" + odsData.Tables[0].Rows[0]["Object_Number"].ToString() + "' workflow resources changed.";
                        break;
                    case CEnumerator.Workflow.Operations.ForwardConfirm:
                        oParamList = new List<string>();
                        oParamList.Add(eObjectType.ToString());
                        oParamList.Add(sTargetStageName);
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail, 56, oParamList, 1);
                        // Forward confirmations end with a sign-off naming the current user.
                        sMailContent = sMailContent + "<br/><br/>Regards,<br/>" + sUserName;
                        break;
                    case CEnumerator.Workflow.Operations.Acknowledge:
                        oParamList = new List<string>();
                        oParamList.Add(eObjectType.ToString());
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                            , 47, oParamList, 1);
                        // The subject text is repeated as the opening line of the body, above the
                        // table.
                        sMailContent = sSubject + "<br/><br/>" + sMailContent;
                        break;
                    case CEnumerator.Workflow.Operations.Lapse:
                        // Lapse replaces the table body with message-bank text. Only the exact
                        // sPurpose "AutoSendFailure" selects messages 48 and 49; any other value
                        // selects 50 and 51. Both bodies are filled with stage, type and number.
                        if (sPurpose == "AutoSendFailure")
                        {
                            sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail, 48, null, 1);
                            oParamList = new List<string>();
                            oParamList.Add(sCurrStageName);
                            oParamList.Add(eObjectType.ToString());
                            oParamList.Add(odsData.Tables[0].Rows[0]["Object_Number"].ToString());
                            sMailContent = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                                , 49, oParamList, 1);
                        }
                        else
                        {
                            oParamList = new List<string>();
                            oParamList.Add(sCurrStageName);
                            sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                                , 50, oParamList, 1);
                            oParamList = new List<string>();
                            oParamList.Add(sCurrStageName);
                            oParamList.Add(eObjectType.ToString());
                            oParamList.Add(odsData.Tables[0].Rows[0]["Object_Number"].ToString());
                            sMailContent = CMsgManager.GetMessage(CEnumerator.Modules.Mail
                                , 51, oParamList, 1);
                        }
                        break;
                    case CEnumerator.Workflow.Operations.AcknowledgeReceipt:
                        sSubject = CMsgManager.GetMessage(CEnumerator.Modules.Mail, 59, null, 1);
                        // The table is wrapped between a removal notice and a sign-off, and both
                        // name the current user.
                        sMailContent = "A " + eObjectType.ToString() + " has been removed from your workspace as it was acknowledged by " + sUserName + "<br/> <br/>" + sMailContent + "<br/><br/>Regards,<br/>" + sUserName;
                        break;
                }

                // The ref outputs are set only here, after every earlier step has succeeded.
                rsMailContent = sMailContent;
                rsSubject = sSubject;

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Only the raw exception text is recorded. eReturnCode stays Failed and the ref
                // outputs keep their old values.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns, and closes the diagnostic
                // scope opened at the start.
                odsData = null;
                odtAttachmentDetails = null;
                odicNotificationContents = null;
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiag = null;
                oDBManager = null;
                oList = null;
                oParams = null;
                oTools = null;
                oParamList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Checks whether the stage reached by iRoutingId in run iRunId has all its mandatory
        /// items. It returns Success when everything required is present, Failed when something is
        /// missing or a lookup fails, and None when the run's object is neither a task nor a
        /// document. Missing items are reported in moBaton.Messages as message 98 with a
        /// comma-joined list.
        /// </summary>
        private CEnumerator.ReturnCode ValidateMandatoryStageDetails(int iRunId, int iRoutingId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager;
            List<string> oMessageParams = null;
            List<string> oParams = null;
            List<string> oList = null;
            DataSet oRunDetails = null;
            DataSet odsLinks = null;
            DataTable odtWFPath = null;
            DataTable odtFilteredLinks = null;
            string sFields = string.Empty;
            string sMandatoryStageName = string.Empty;
            string sMandatoryStageDetails = string.Empty;
            // Strips the trailing comma each list entry leaves. For example, "specters,squad check
            // files," becomes "specters,squad check files".
            char[] trimChars = { ','};
            // The first is set when at least one LINK_TYPE 0 row exists, the second when at least
            // one row of another link type exists.
            bool bIsOLinkChecked = false;
            bool bIsRLinkChecked = false;
            // Starts true and is cleared by any missing item. It alone decides between Failed and
            // Success at the end.
            bool bIsValidated = true;
            // iAttachmentCount is reused for every parsed count column. int.TryParse sets it to 0
            // for an empty or unparsable value, which then counts as missing.
            int iAttachmentCount = 0,iLinkCount=0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);
                // Both ids must be positive. Zero or negative ids fail before any database work.
                if (iRunId <= 0 || iRoutingId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow,2, null, 1));
                    return eReturnCode;
                }
                oList = new List<string>();
                oList.Add(iRunId.ToString());
                // The run row's object id and type pick the branch and the child query below.
                sFields = "OBJECT_ID,OBJECT_TYPE,WF_TEAM_ID";

                oDBManager = new CDBManager(ref moBaton);

                oRunDetails = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1, oList), sFields));
                // No run row means Failed with message 89.
                if (oRunDetails == null||oRunDetails.Tables.Count<=0|| oRunDetails.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 89, null, 1));
                    return eReturnCode;
                }

                oList = new List<string>();
                oList.Add(iRunId.ToString());
                oList.Add(iRoutingId.ToString());
                // One flag column per mandatory item. A flag takes effect only when its text is
                // exactly "1".
                sFields = @"USER_ACCESS_ATTACHMENT_MANDATORY, USER_ACCESS_CLIENT_COMMENTS_MANDATORY, USER_ACCESS_COMMENT_MARKUP_MANDATORY,
                                USER_ACCESS_SPECTER_MANDATORY, USER_ACCESS_SQUADCHECK_MANDATORY, 
                                USER_ACCESS_LINK_MANDATORY, USER_ACCESS_REFER_MANDATORY, USER_ACCESS_REFER_DOCUMENT_MANDATORY,USER_ACCESS_INT_APPR_STATUS_CODE_MANDATORY";

                // Row 0 of this stage query carries every flag read below.
                odtWFPath = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 3, oList),sFields)).Tables[0];
                if (odtWFPath == null || odtWFPath.Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 89, null, 1));
                    return eReturnCode;
                }

                oParams = new List<string>();
                // The run's OBJECT_TYPE text is compared with the workflow code for Task first,
                // then with the one for Document.
                if (oRunDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString() == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Workflow))
                {
                    oList = new List<string>();
                    oList.Add(oRunDetails.Tables[0].Rows[0]["OBJECT_ID"].ToString());
                    oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.LibraryWS, 87, oList)); //Linked & Referred Document Counts

                    odsLinks = oDBManager.GetData(oParams); 
                    // With no link rows both flags stay false, so any mandatory link or reference
                    // check below fails.
                    if (odsLinks != null && odsLinks.Tables.Count > 0 && odsLinks.Tables[0].Rows.Count > 0)
                    {
                        // Select is run once to test for linked rows, and again to copy them,
                        // because CopyToDataTable needs at least one row.
                        if (odsLinks.Tables[0].Select("LINK_TYPE=0").Any())
                        {
                            odtFilteredLinks = odsLinks.Tables[0].Select("LINK_TYPE=0").CopyToDataTable();
                            iLinkCount = odtFilteredLinks.Rows.Count;                                                       
                        }
                        if (iLinkCount > 0)
                        {
                            bIsOLinkChecked = true;
                        }
                        // Any row not of LINK_TYPE 0 counts as referred. For example, 5 rows with
                        // 2 of type 0 give iLinkCount 2, so both flags are set; 2 rows both of
                        // type 0 would set only the linked flag.
                        if(iLinkCount < odsLinks.Tables[0].Rows.Count)
                        {
                            bIsRLinkChecked = true;
                        }
                    }
                    if (odtWFPath.Rows[0]["USER_ACCESS_LINK_MANDATORY"].ToString() == "1" && !bIsOLinkChecked)
                    {
                        sMandatoryStageName = sMandatoryStageName + "linked documents" + ",";
                        bIsValidated = false;
                    }
                    if (odtWFPath.Rows[0]["USER_ACCESS_REFER_MANDATORY"].ToString() == "1" && !bIsRLinkChecked)
                    {
                        sMandatoryStageName = sMandatoryStageName + "referred documents" + ",";
                        bIsValidated = false;
                    }
                    // Link shortfalls get their own message 98, separate from the per-item message
                    // further down, so a task can receive two such messages.
                    if (sMandatoryStageName.Length > 0)
                    {
                        sMandatoryStageName = sMandatoryStageName.TrimEnd(trimChars).ToString();
                        oMessageParams = new List<string>();
                        oMessageParams.Add(sMandatoryStageName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 98, oMessageParams, 1));
                    }
                }
                else if (oRunDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString() == CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.Workflow))
                {
                    oList = new List<string>();
                    oList.Add(oRunDetails.Tables[0].Rows[0]["OBJECT_ID"].ToString());
                    oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.LibraryWS, 86, oList));  //Vistable Children
                    odsLinks = oDBManager.GetData(oParams);
                    // For documents every returned child row is checked; the loop below scans this
                    // copy.
                    odtFilteredLinks = odsLinks.Tables[0].Copy();
                }
                else
                {
                    // Other object types have no mandatory checks and return None, not Success.
                    eReturnCode = CEnumerator.ReturnCode.None;
                    return eReturnCode;
                }
                // For a task only the LINK_TYPE 0 rows are scanned. When there are none,
                // odtFilteredLinks stays null and the per-item checks are skipped.
                if (odtFilteredLinks != null && odtFilteredLinks.Rows.Count > 0)
                {

                    // Each row is tested against every enabled flag. The Contains test lists each
                    // item name once, however many rows lack it.
                    for (int i = 0; i < odtFilteredLinks.Rows.Count; i++)
                    {
                        if (odtWFPath.Rows[0]["USER_ACCESS_ATTACHMENT_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["ATTACHMENT_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("Related Files"))
                            {
                                sMandatoryStageDetails = sMandatoryStageDetails + "Related Files" + ",";
                            }
                        }
                        // Client comments count as missing only when both CLIENT_COMMENTS_COUNT
                        // and CLIENT_COMMENTS_TRANS_COUNT are zero. A nonzero first count skips
                        // the second read.
                        if (odtWFPath.Rows[0]["USER_ACCESS_CLIENT_COMMENTS_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["CLIENT_COMMENTS_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0)
                            {
                                int.TryParse(odtFilteredLinks.Rows[i]["CLIENT_COMMENTS_TRANS_COUNT"].ToString(), out iAttachmentCount);
                                if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("client comments"))
                                {
                                    sMandatoryStageDetails = sMandatoryStageDetails + "client comments" + ",";
                                }
                            }
                        }
                        // Comments or markups count as missing only when both COMMENT_COUNT and
                        // MARKUP_COUNT are zero.
                        if (odtWFPath.Rows[0]["USER_ACCESS_COMMENT_MARKUP_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["COMMENT_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0)
                            {
                                int.TryParse(odtFilteredLinks.Rows[i]["MARKUP_COUNT"].ToString(), out iAttachmentCount);
                                if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("comments/markups"))
                                {
                                    sMandatoryStageDetails = sMandatoryStageDetails + "comments/markups" + ",";
                                }
                            }
                        }
                        if (odtWFPath.Rows[0]["USER_ACCESS_SPECTER_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["SPECTER_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("specters"))
                            {
                                sMandatoryStageDetails = sMandatoryStageDetails + "specters" + ",";
                            }
                        }
                        if (odtWFPath.Rows[0]["USER_ACCESS_SQUADCHECK_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["SQUADCHECK_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("squad check files"))
                            {
                                sMandatoryStageDetails = sMandatoryStageDetails + "squad check files" + ",";
                            }
                        }
                        if (odtWFPath.Rows[0]["USER_ACCESS_REFER_DOCUMENT_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["REFER_DOC_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("reference documents"))
                            {
                                sMandatoryStageDetails = sMandatoryStageDetails + "reference documents" + ",";
                            }
                        }
                        if (odtWFPath.Rows[0]["USER_ACCESS_INT_APPR_STATUS_CODE_MANDATORY"].ToString() == "1")
                        {
                            int.TryParse(odtFilteredLinks.Rows[i]["INTR_APPR_STAT_DOC_COUNT"].ToString(), out iAttachmentCount);
                            if (iAttachmentCount == 0 && !sMandatoryStageDetails.Contains("Internal Approval Status Code"))
                            {
                                sMandatoryStageDetails = sMandatoryStageDetails + "Internal Approval Status Code" + ",";
                            }
                        }
                }
                }
                // For example, two rows where one has ATTACHMENT_COUNT 0 and both have
                // SPECTER_COUNT 0 build "Related Files,specters,", which is trimmed to "Related
                // Files,specters".
                if (sMandatoryStageDetails.Length > 0)
                {
                    sMandatoryStageDetails = sMandatoryStageDetails.TrimEnd(trimChars).ToString();
                    oMessageParams = new List<string>();
                    oMessageParams.Add(sMandatoryStageDetails);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 98, oMessageParams, 1));
                    bIsValidated = false;
                }

                // Any shortfall from the link checks or the per-item loop gives Failed; otherwise
                // the stage passes with Success.
                if(!bIsValidated)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // The exception text is wrapped in workflow message 1 before it is recorded. The
                // return code stays Failed.
                oMessageParams = new List<string>();
                oMessageParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 1, oMessageParams, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                odsLinks = null;
                odtWFPath = null;
                oRunDetails = null;
                odtFilteredLinks = null;
                oDiag = null;
                oDBManager = null;
                oMessageParams = null;
                oParams = null;
                oList = null;
            }
            return eReturnCode;
        }
    }
}
