/*
 * Decides whether a workflow run may be forwarded or put on hold. It returns ReturnCode.Success
 * only when every check passes and ReturnCode.Empty otherwise, and records each rejection as an
 * error in moBaton.Messages. Both validators read the run, routing and sub-routing ids from the
 * first INPUT_MAIN row, require the run to be in process, find the run's object type and id, and
 * check that the object's module reports a state that allows the operation. ValidateForward then
 * checks the alert date, the routing's CanForward rule, each recipient in INPUT_RESOURCES, project
 * membership and the forward purpose. ValidateHold instead checks the stage's held flag and lets
 * CanUserDoThisOperation give the final result.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using io = System.IO;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Shared;
using em = System.Net.Mail;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;

namespace PelvaNix
{
    /// <summary>
    /// Defines the CWorkflow class
    /// </summary>
    public partial class CWorkflow
    {
        #region "Validation"

        /// <summary>
        /// Determines whether forward operation can be performed
        /// </summary>
        /// <param name="oDsInput">
        /// Dataset with input params
        /// </param>
        private CEnumerator.ReturnCode ValidateForward(DataSet oDsInput)
        {
            // Every early return below passes back Empty, and the finally block still runs for
            // each of them, so the MethodEnd diagnosis is logged on every path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> asValues = null;
            DataSet oDsTemp = null;
            CDocument oDocument = null;
            CWorkBreakdownStructure oWbs = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.Objects iObjectType = CEnumerator.Objects.None;
            // iReturnCode is assigned only once, at the end of the try block, so any rejection or
            // exception leaves the result at Empty.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Empty;
            int iRunId = 0;
            int iObjectTypeId = -1;
            int iRoutingId = 0;
            int iRoutingSubId = 0;
            int iIsUserDisabled = 0;
            int iObjectId = -1;
            bool bStatus = false;
            // bCanForward stays true unless a recipient check in the resource loop fails; it is
            // the last gate before Success.
            bool bCanForward = true;
            string sUserName = string.Empty;
            string sObjectType = string.Empty;
            string sSQL = string.Empty;
            DateTime dtAlertDate;
            // iOrderId stays -1 unless the document or task branch finds an order; the
            // project-resource check later runs only for values above zero.
            int iOrderId = -1;
            List<string> sUsers = null;
            string sProjectOrders = string.Empty;
            DataSet oDsProjectOrder = null;
            CProjects oProjects = null;
            DataSet oDsPurpose = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                // Only a null dataset is handled here; a dataset without an INPUT_MAIN table or
                // without rows throws on the next step and ends in the catch block.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.DataCorrupt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }
                // All three ids must parse as integers. The || chain stops at the first failure,
                // and a DBNull value becomes an empty string through ToString and so fails the
                // parse.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.DataCorrupt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // Validation goes on only for runs whose status from GetWFRunStatus is InProcess.
                if (GetWFRunStatus(iRunId) != CEnumerator.Workflow.Status.InProcess)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_NotInProcess), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                oDsTemp = new DataSet();
                // oDsTemp holds the RUN_ID = iRunId filter shared by the two WF_RUN lookups that
                // follow.
                CSQLManager.MakeParm(ref oDsTemp, "RUN_ID", CEnumerator.DBManager.DataTypes.INT, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // This CDBManager serves the object lookups and the document order lookup; it is
                // replaced for each recipient in the loop below.
                oDBManager = new CDBManager(ref moBaton);

                // Find OBJECT_ID outside if (DCN# 17)
                if (oDBManager.GetFieldValue<string>("WF_RUN", "OBJECT_TYPE", ref sObjectType, oDsTemp) != CEnumerator.ReturnCode.Success ||
                    !(int.TryParse(CSQLManager.GetObjectTypeId(sObjectType).ToString(), out iObjectTypeId) && iObjectTypeId >= 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_ObjectInvalid), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // A failed OBJECT_ID read or a negative id gets the same Run_ObjectInvalid message
                // as a bad type.
                if (oDBManager.GetFieldValue<int>("WF_RUN", "OBJECT_ID", ref iObjectId, oDsTemp) != CEnumerator.ReturnCode.Success ||
                    iObjectId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_ObjectInvalid), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // The id is cast straight to the Objects enum; a value with no matching case below
                // falls through the switch with bStatus still false.
                iObjectType = (CEnumerator.Objects)iObjectTypeId;

                // Each case sets bStatus to whether the object is in a state that allows
                // forwarding; the Document and WBSTask cases also look up iOrderId for the
                // project-membership check after the loop.
                switch (iObjectType)
                {
                    #region Document
                    case CEnumerator.Objects.Document:

                        oDocument = new CDocument(ref moBaton);

                        // The current login must pass the document's external-access check first;
                        // the refusal message gets "forward" as its argument and validation stops.
                        if (!oDocument.IsDocumentAccessibleToExternalUsers(iObjectId, moBaton.msLoginName))
                        {
                            asValues = new List<string>();
                            asValues.Add("forward");  //DCN1018
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Document, (int)CEnumerator.DocMsgId.CannotEditExDocAccess, asValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                            return iReturnCode;
                        }

                        // Documents may be forwarded while Pending or Active. GetStatus is called
                        // once per comparison, so it can be queried twice.
                        if (oDocument.GetStatus(iObjectId) == CEnumerator.Document.Status.Pending ||
                            oDocument.GetStatus(iObjectId) == CEnumerator.Document.Status.Active)
                        {
                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                        }

                        // Get the project id
                        oDsTemp = new DataSet();
                        // The filter dataset is rebuilt with IDOC_ID so that the order lookup
                        // reads DOC_INFO for this document rather than WF_RUN.
                        CSQLManager.MakeParm(ref oDsTemp, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // A failed order lookup adds a DataCorrupt message but does not stop
                        // validation; if iOrderId is left at zero or below, the project-resource
                        // check is skipped for this document.
                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref iOrderId, oDsTemp) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.DataCorrupt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                            // continue
                        }
                        break;
                    #endregion Document
                    #region WBS Tasks
                    case CEnumerator.Objects.WBSTask:
                        oWbs = new CWorkBreakdownStructure(ref moBaton);

                        // Tasks may be forwarded while in Propose, InDesign or Review.
                        if (oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.Propose ||
                            oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.InDesign ||
                            oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.Review)
                        {
                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                        }

                        // Get the project id
                        sUsers = new List<string>();
                        // The task id is the single argument passed into the
                        // GetProjectOrdersForResources SQL, whose result is narrowed to the
                        // ORDER_ID field.
                        sUsers.Add(iObjectId.ToString());
                        sProjectOrders = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBSBook, (int)CEnumerator.WBS_SQLId.GetProjectOrdersForResources, sUsers), "ORDER_ID");
                        oDsProjectOrder = new DataSet();
                        oDsProjectOrder = oDBManager.GetData(sProjectOrders, false);

                        // Only the first returned row is used. With no rows iOrderId stays -1, and
                        // an unparseable value sets it to 0 through TryParse; in both cases the
                        // project-resource check is skipped.
                        if (oDsProjectOrder != null && oDsProjectOrder.Tables.Count > 0 && oDsProjectOrder.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsProjectOrder.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        }
                        break;
                    #endregion WBS Tasks
                    #region Change Proposals
                    case CEnumerator.Objects.CP:
                        CChangeManagement oCRChangeManagement = new CChangeManagement(ref moBaton);
                        // Change proposals pass only when InProcess, and change notes only when
                        // Pending.
                        bStatus = oCRChangeManagement.GetStatus_CR(iObjectId) == CEnumerator.ChangeProposal.Status.InProcess;
                        break;
                    #endregion Change Proposals
                    #region Change Notes
                    case CEnumerator.Objects.CN:
                        CChangeManagement oCNChangeManagement = new CChangeManagement(ref moBaton);
                        bStatus = oCNChangeManagement.GetStatus_CN(iObjectId) == CEnumerator.ChangeNote.Status.Pending;
                        break;
                    #endregion Change Notes
                    #region Minutes Of Meeting
                    case CEnumerator.Objects.ActionItem:
                        CMinutesOfMeeting oAIMOM = new CMinutesOfMeeting(ref moBaton);
                        // Action items pass only while InComplete; parts and product structures
                        // pass only while InEdit.
                        bStatus = oAIMOM.GetStatus_ActionItem(iObjectId) == CEnumerator.ActionItem.Status.InComplete;
                        break;
                    #endregion Minutes Of Meeting
                    #region Part
                    case CEnumerator.Objects.Part:
                        CPart oICPart = new CPart(ref moBaton);
                        bStatus = oICPart.GetStatus(iObjectId) == CEnumerator.Part.Status.InEdit;
                        break;
                    #endregion Part
                    #region Product Structure
                    case CEnumerator.Objects.ProductStructure:
                        CProductStructure oICProductStructure = new CProductStructure(ref moBaton);
                        bStatus = oICProductStructure.GetStatus(iObjectId) == CEnumerator.ProductStructure.Status.InEdit;
                        break;
                    #endregion Product Structure
                    #region S880Request
                    // These three object types get no state check, so bStatus stays false and the
                    // check after the switch rejects them.
                    case CEnumerator.Objects.S880Request:
                        break;
                    #endregion S880Request
                    #region S880Task
                    case CEnumerator.Objects.S880Task:
                        break;
                    #endregion S880Task
                    #region Business Case
                    case CEnumerator.Objects.BusinessCase:
                        break;
                    #endregion Business Case
                }


                // Objects of type CE are exempt from the state check; no case sets bStatus for
                // them, so without this exemption they would always be rejected. Any other type
                // that leaves bStatus false gets Run_ObjectInvalidState.
                if (!bStatus && iObjectType != CEnumerator.Objects.CE)  // not required for ECN
                {
                    sUsers = new List<string>();
                    // Convert.ToString on the enum gives its member name, or the plain number for
                    // a value with no named member.
                    sUsers.Add(System.Convert.ToString(iObjectType));
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_ObjectInvalidState, sUsers), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // ALERT_DATE is optional: if the column is absent, DBNull or empty, no date check
                // is made.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ALERT_DATE") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"].ToString().Length > 0)
                {
                    // The TryParse result is ignored. Text that does not parse leaves dtAlertDate
                    // at DateTime.MinValue, which is earlier than now and so is rejected as an
                    // invalid hold-until date.
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"].ToString(), out dtAlertDate);

                    // The comparison includes the time of day against the local clock; a date
                    // given without a time parses as midnight, so today's date alone already
                    // fails.
                    if (!(dtAlertDate >= DateTime.Now))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.HoldUntilDtInvalidInput), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        return iReturnCode;
                    }
                }

                // Can forward
                if (!CanForward(iRunId, iRoutingId, iRoutingSubId))
                {
                    // CanForward decides from the run, routing and sub-routing ids whether this
                    // stage may be forwarded; the refusal names the object type through
                    // GetObjectDescription.
                    sUsers = new List<string>();
                    sUsers.Add(oTools.GetObjectDescription(iObjectType, false));
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.User_CantForward_ObjectInFlow, sUsers), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // A fresh CTools instance serves the date and description calls made inside the
                // recipient loop.
                oTools = new CTools(ref moBaton);

                // sUsersNames collects every recipient login read so far, including the one that
                // ends the loop, and feeds the project-resource check after the loop.
                List<string> sUsersNames = new List<string>();
                // Recipients are checked in row order and the loop stops at the first failure. The
                // project and purpose checks still run afterwards and may add their own messages,
                // but the result stays Empty. With no INPUT_RESOURCES rows the loop does nothing
                // and bCanForward stays true.
                for (int iLoopVar = 0; iLoopVar < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; iLoopVar++)
                {
                    sUsersNames.Add(oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["LOGIN_NAME"].ToString());

                    #region User is Disabled
                    oDsTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING,
                                                        oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // A new CDBManager is made for each recipient; the last one made is also used
                    // later for the forward purpose count.
                    oDBManager = new CDBManager(ref moBaton);
                    // If the lookup fails, for example because the login does not exist, the
                    // recipient is reported as not found and the forward is refused.
                    if (oDBManager.GetFieldValue<int>("USER_MSTR", "USERDISABLED", ref iIsUserDisabled, oDsTemp) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Login, (int)CEnumerator.Login_MsgId.UserNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        bCanForward = false;
                        break;
                    }

                    // USERDISABLED equal to 1 marks a disabled account; any other value counts as
                    // enabled.
                    if (iIsUserDisabled == 1)
                    {
                        sUsers = new List<string>();
                        sUsers.Add(oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["LOGIN_NAME"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Login, (int)CEnumerator.Login_MsgId.UserDisabled, sUsers), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        bCanForward = false;
                        break;
                    }

                    #endregion User is Disabled

                    // A user may not forward to themselves. string.Equals here is ordinal and
                    // case-sensitive, so the same login typed in a different letter case is not
                    // matched.
                    if (string.Equals(moBaton.msLoginName, oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["LOGIN_NAME"].ToString()))
                    {
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING,
                                                            oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // The display name is read only for the message text. If the read fails, a
                        // UserNotFound message is added as well, and the name may stay empty,
                        // which leaves just "'s" in the text.
                        if (oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, oDsTemp) !=
                            CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Login, (int)CEnumerator.Login_MsgId.UserNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        }

                        sUsers = new List<string>();
                        sUsers.Add(oTools.GetObjectDescription(iObjectType, false));
                        // The second message argument is the possessive form of the display name,
                        // so a name X appears as "X's".
                        sUsers.Add(sUserName + "'s");
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.User_CantForwardSelf, sUsers), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        bCanForward = false;
                        break;
                    }

                    // PLAN_DATE is optional for each recipient; DBNull skips the check.
                    if (oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["PLAN_DATE"] != System.DBNull.Value)
                    {
                        // Convert.ToDateTime throws on text that is not a date, so such input ends
                        // in the catch block instead of getting a plan-date message.
                        DateTime? dtForwardDate = System.Convert.ToDateTime(oDsInput.Tables["INPUT_RESOURCES"].Rows[iLoopVar]["PLAN_DATE"].ToString());
                        // The current time comes from CTools.GetDate as text and is converted the
                        // same way; a plan date earlier than it is rejected.
                        DateTime dtToday = System.Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false));

                        // Comparing the nullable date with a DateTime uses the lifted operator;
                        // the value cannot be null here because DBNull was ruled out above.
                        if (dtForwardDate < dtToday) //DCN1134
                        {                            
                            moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Resource_IncorrectPlanDate), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                            bCanForward = false;
                            break;
                        }
                    }
                }

                //DCN#822
                if (iObjectType == CEnumerator.Objects.Document || iObjectType == CEnumerator.Objects.WBSTask)
                {
                    // Project membership is checked only for documents and WBS tasks, because only
                    // those cases look up iOrderId.
                    oProjects = new CProjects(ref moBaton);

                    if (sUsersNames != null && sUsersNames.Count > 0)
                    {
                        // When an order is known, the collected recipients must be resources of
                        // that project; otherwise the method returns Empty without adding a
                        // message of its own here.
                        if (iOrderId > 0 &&
                            !oProjects.IsProjectResource(sUsersNames, iOrderId))
                        {
                            return iReturnCode;
                        }
                    }
                }

                // The value may be empty or DBNull, but the column itself must exist, because it
                // is read without a Columns.Contains check; a missing column throws and ends in
                // the catch block.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"].ToString().Length > 0)
                {
                    oDsPurpose = new DataSet();
                    // The filter matches the given purpose id together with IS_ACTIVE = 1, so an
                    // inactive or unknown purpose counts zero rows and is rejected.
                    CSQLManager.MakeParm(ref oDsPurpose, "FORWARD_PURPOSE_ID", CEnumerator.DBManager.DataTypes.INT,
                                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORWARD_PURPOSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsPurpose, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.INT,
                                    "1", CEnumerator.DBManager.DBOperators.EqualTo);

                    if(oDBManager.GetRowCount("FORWARD_PURPOSE_MASTER", "FORWARD_PURPOSE_ID", oDsPurpose) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.ForwardPurPose), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        return iReturnCode;
                    }
                }

                // If bCanForward is false here, a recipient check failed and already recorded its
                // message, so the result stays Empty.
                if (bCanForward)
                {
                    iReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception, including missing tables or columns and unparseable plan dates,
                // is reported with its message text and leaves the result at Empty.
                sUsers = new List<string>();
                sUsers.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Exception, sUsers), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each MethodStart diagnosis
                // is paired with a MethodEnd.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDBManager = null;
                oDiagnostics = null;
                asValues = null;
                oDsTemp = null;
                oDocument = null;
                oWbs = null;
                oTools = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// Determines whether hold operation can be performed
        /// </summary>
        /// <param name="oDsInput">
        /// Dataset with input params
        /// </param>
        private CEnumerator.ReturnCode ValidateHold(DataSet oDsInput)
        {
            // Same early-return pattern as ValidateForward: any rejection returns Empty. When
            // every check passes, the result comes from CanUserDoThisOperation and is not set to
            // Success here.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.Objects iObjectType = CEnumerator.Objects.None;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Empty;
            DataSet oDsTemp = null;
            DataTable oDtRunDetails = null;
            DataTable oDt = null;
            CWorkBreakdownStructure oWbs = null;
            CDocument oDocument = null;
            List<string> asValues = null;
            List<string> sSQLInput = null;
            int iRunId = 0;
            int iObjectId = 0;
            int iObjectTypeId = -1;
            int iRoutingId = 0;
            int iRoutingSubId = 0;
            bool bStatus = false;
            string sHeldUser = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.DataCorrupt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }
                // The ids are parsed the same way as for forwarding, from the first INPUT_MAIN
                // row.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.DataCorrupt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                if (GetWFRunStatus(iRunId) != CEnumerator.Workflow.Status.InProcess)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_NotInProcess), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // The object id and type are read through the GETOBJECTDETAILSFORRUN SQL, with the
                // run id as its only argument, narrowed to OBJECT_ID and OBJECT_TYPE.
                sSQLInput = new List<string>();
                sSQLInput.Add(iRunId.ToString());
                oDsTemp = new CDBManager(ref moBaton).GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_SQLId.GETOBJECTDETAILSFORRUN, sSQLInput), "OBJECT_ID,OBJECT_TYPE"), false);

                // A null result, an empty table or an unparseable id gives Run_ObjectNotFound. A
                // negative type id is not rejected here; it simply matches no case below.
                if (oDsTemp == null || oDsTemp.Tables.Count <= 0 || oDsTemp.Tables[0].Rows.Count <= 0 ||
                    !int.TryParse(oDsTemp.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId) ||
                    !int.TryParse(CSQLManager.GetObjectTypeId(oDsTemp.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out iObjectTypeId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_ObjectNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                iObjectType = (CEnumerator.Objects)iObjectTypeId;

                // The allowed states per object type match those used for forwarding. There is no
                // external-access check, no order lookup and no CE exemption, so every object type
                // without a case here is refused.
                switch (iObjectType)
                {
                    #region Document
                    case CEnumerator.Objects.Document:
                        oDocument = new CDocument(ref moBaton);

                        if (oDocument.GetStatus(iObjectId) == CEnumerator.Document.Status.Pending ||
                            oDocument.GetStatus(iObjectId) == CEnumerator.Document.Status.Active)
                        {
                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                        }

                        break;
                    #endregion Document
                    #region WBS Tasks
                    case CEnumerator.Objects.WBSTask:

                        oWbs = new CWorkBreakdownStructure(ref moBaton);

                        if (oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.Propose ||
                            oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.InDesign ||
                            oWbs.GetStatus_Task(iObjectId) == CEnumerator.Task.Status.Review)
                        {
                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                        }

                        break;
                    #endregion WBS Tasks
                    #region Change Proposals
                    case CEnumerator.Objects.CP:
                        CChangeManagement oCRChangeManagement = new CChangeManagement(ref moBaton);
                        bStatus = oCRChangeManagement.GetStatus_CR(iObjectId) == CEnumerator.ChangeProposal.Status.InProcess;
                        break;
                    #endregion Change Proposals
                    #region Change Notes
                    case CEnumerator.Objects.CN:
                        CChangeManagement oCNChangeManagement = new CChangeManagement(ref moBaton);
                        bStatus = oCNChangeManagement.GetStatus_CN(iObjectId) == CEnumerator.ChangeNote.Status.Pending;
                        break;
                    #endregion Change Notes
                    #region Minutes Of Meeting
                    case CEnumerator.Objects.ActionItem:
                        CMinutesOfMeeting oAIMOM = new CMinutesOfMeeting(ref moBaton);
                        bStatus = oAIMOM.GetStatus_ActionItem(iObjectId) == CEnumerator.ActionItem.Status.InComplete;
                        break;
                    #endregion Minutes Of Meeting
                    #region Part
                    case CEnumerator.Objects.Part:
                        CPart oICPart = new CPart(ref moBaton);
                        bStatus = oICPart.GetStatus(iObjectId) == CEnumerator.Part.Status.InEdit;
                        break;
                    #endregion Part
                    #region Product Structure
                    case CEnumerator.Objects.ProductStructure:
                        CProductStructure oICProductStructure = new CProductStructure(ref moBaton);
                        bStatus = oICProductStructure.GetStatus(iObjectId) == CEnumerator.ProductStructure.Status.InEdit;
                        break;
                    #endregion Product Structure
                    #region S880Request
                    // These types get no state check, so bStatus stays false and the hold is
                    // refused below.
                    case CEnumerator.Objects.S880Request:
                        break;
                    #endregion S880Request
                    #region S880Task
                    case CEnumerator.Objects.S880Task:
                        break;
                    #endregion S880Task
                    #region Business Case
                    case CEnumerator.Objects.BusinessCase:
                        break;
                        #endregion Business Case
                }

                if (!bStatus)
                {
                    sSQLInput = new List<string>();
                    sSQLInput.Add(System.Convert.ToString(iObjectType));
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_ObjectInvalidState, sSQLInput), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // oDt receives the stage properties for this run and routing id; the IS_HELD flag
                // is read from its first row.
                if (GetRunStageProperties(iRunId, iRoutingId, ref oDt) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.API_RoutingDetailsNotFound), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                    return iReturnCode;
                }

                // Is Run in process
                oDtRunDetails = GetWFRunDetails(iRunId);

                // Run Status from WF_RUN
                if (oDtRunDetails.Rows[0]["STATUS"] != System.DBNull.Value && System.Convert.ToInt32(oDtRunDetails.Rows[0]["STATUS"]) == (int)(CEnumerator.Workflow.Status.InProcess))
                {
                    // A stage counts as already held only when IS_HELD is 1 and GetStageHeldUser
                    // returns a non-blank name. If the flag is set but no holder is found, the
                    // request goes on to CanUserDoThisOperation. int.Parse throws on a non-numeric
                    // IS_HELD, which ends in the catch block.
                    if (int.Parse(oDt.Rows[0]["IS_HELD"].ToString()) == 1 && GetStageHeldUser(iRunId, iRoutingId, ref sHeldUser) == CEnumerator.ReturnCode.Success && sHeldUser.Trim().Length > 0)
                    {
                        asValues = new List<string>();
                        asValues.Add(sHeldUser.Trim());
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Stage_AlreadyOnHold, asValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                        return iReturnCode;
                    }
                    else
                    {
                        // The permission check for the Hold operation gives the final return code.
                        iReturnCode = CanUserDoThisOperation(iRunId, iRoutingId, iRoutingSubId, CEnumerator.Workflow.Operations.Hold);
                    }
                }
                else
                {
                    // Reached when STATUS in the run details is DBNull or not InProcess, even
                    // though GetWFRunStatus passed earlier; the result stays Empty.
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Run_InvalidProcess), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
                }
            }
            catch (Exception oEx)
            {
                // Any exception, such as an empty run details table, is reported with its message
                // text and leaves the result at Empty.
                asValues = new List<string>();
                asValues.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.WF_MsgId.Exception, asValues), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Empty, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the MethodEnd diagnosis is
                // always logged.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDt = null;
                oDsTemp = null;
                oDtRunDetails = null;
                sSQLInput = null;
                oDiagnostics = null;
                oDocument = null;
                asValues = null;
                oWbs = null;
            }
            return iReturnCode;
        }
        #endregion //"Validation"
    }
}
