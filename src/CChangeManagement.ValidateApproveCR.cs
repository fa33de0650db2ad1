/*
 * Decides whether the change proposal named by CR_ID in the INPUT_MAIN table of the passed DataSet
 * may be approved, and returns Success or Failure. It reports problems through moBaton.Messages
 * and through rows in a PROCESS_DETAILS table that it adds to the caller's DataSet when that table
 * is absent. The proposal is checked in a fixed order: existence, security, status, category and
 * workflow stage (skipped on fast-track), mandatory custom properties, then configuration flags.
 * After that come the linked objects, their change requests and their checkouts, fetched in one
 * batch. Each linked object then goes through type-specific rules for documents, parts and ECOs,
 * followed by rules that apply to every type. The moBaton field is shared with the rest of the
 * partial class and carries the login name and the message list that every failure row quotes
 * from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Validates whether a change proposal may be approved. Most failures add a message, record
        /// a row in PROCESS_DETAILS and clear bFlag so that later checks still run and every
        /// problem is reported together. Only a few stop early: a missing status row, a failed
        /// category lookup, a status outside SubmittedDraft or RequestForChange, a category rule
        /// breach, and an open request on the proposal. Success is returned only when bFlag is
        /// still true at the end.
        /// </summary>
        public CEnumerator.ReturnCode ValidateApproveCR(DataSet oDsInput)
        {
            // Diagnosis is entered here with the Production trigger on the next steps and left
            // with the Exit trigger in the finally block, so both calls bracket every path through
            // the method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // The database manager is created only inside the try block, after the entry
            // diagnosis, and every query in this method goes through this single instance.
            CDBManager oDBManager = null;
            CWorkflow oWorkflow = null;

            // The result starts as Failure and is set to Success in only one place, at the end,
            // when bFlag is still true. Because of this, every early return inside the try block
            // hands back Failure without setting it again.
            CEnumerator.ReturnCode enRetVal = CEnumerator.ReturnCode.Failure;
            DataSet dsTemp = null;
            DataSet dsOutStatus = null;
            DataSet dsApprove = null;
            DataSet dsCheckoutsAndChangeRequests = null;
            DataSet dsCheckPartsCnt = null;
            DataSet dsCNCount = null;
            DataSet dsDocRev = null;
            // This local is assigned only when PROCESS_DETAILS has to be created here. Every later
            // write goes through oDsInput.Tables["PROCESS_DETAILS"], so a table the caller already
            // supplied is used as is.
            DataTable dtProcesDetails = null;
            DataRow drWFInputMain = null;
            List<string> lstIn = null;
            List<string> lstQuery = null;
            List<string> lstMsg = null;

            string sTemp = String.Empty;
            string sTemp2 = String.Empty;
            string sTemp3 = String.Empty;
            string sMessage = String.Empty;

            int nCRRefNo = -1;
            int nProcessId = -1;
            int nIsFasttrack = -1;
            // nPartCount first receives the IS_CR_REQ_PART configuration value. Inside the object
            // loop it is reset to 0 and reused for PART_COUNT from the part-count and BOM queries.
            int nPartCount = -1;
            int ownerTypeId = -1;
            int nObjectCount = -1;
            int nCatTemp = -1;
            int nStatus = -1;
            int nCategory = -1;
            int nObjectType = -1;
            // nObjectId receives the REV_PART_ON_BOM_REV configuration value and nothing else; the
            // current object's id lives in nDocIdOut.
            int nObjectId = -1;
            int nObjOutStatus = -1;
            int nDocIdOut = -1;
            int nCheckoutStatusId = -1;
            int nInputDocId = -1;
            int nThisDocCnt = -1;
            int nThisOutStatus = -1;
            int nPartStatus = -1;
            int nPartCount2 = -1;
            int nConfigCnt = -1;
            // nCNCount receives the REL_PART_ON_DOC_REL configuration value. The CN_COUNT column
            // read later in the loop goes into nNewStattus instead.
            int nCNCount = -1;
            int nObjectStatus = -1;
            int nNewStattus = -1;

            bool bRelAssPart = false;
            bool bRevAssPart = false;
            bool bCRReq = false;
            // bFlag collects the outcome of every non-stopping check. Any failing check clears it
            // and validation continues, so one call can add several messages before the final test
            // turns the flag into the return code.
            bool bFlag = true;

            try
            {
                // The Production trigger marks entry; the matching Exit call in finally runs even
                // when an early return or an exception leaves the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Production);
                oDBManager = new CDBManager(ref moBaton);

                // The exception thrown here is caught by the catch block below. The caller
                // therefore receives Failure, with message 2's text wrapped into message 1, not an
                // exception.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN"))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 2));
                }

                // A failure from the input-data check returns before PROCESS_DETAILS is created,
                // so no process rows are written for it; the finally block still runs.
                if (this.ValidateDataApproveCR(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    enRetVal = CEnumerator.ReturnCode.Failure;
                    return enRetVal;
                }

                // PROCESS_DETAILS is created when absent because every failure branch below writes
                // into it. The table returned by CreateTableProcessDetails replaces the one built
                // on the lines just above it.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    dtProcesDetails = new DataTable();
                    dtProcesDetails.TableName = "PROCESS_DETAILS";
                    dtProcesDetails = oTools.CreateTableProcessDetails();
                    // Adding the table to oDsInput lets the caller read every failure row after
                    // this method returns, because the rows are written into the caller's own
                    // DataSet.
                    oDsInput.Tables.Add(dtProcesDetails);
                }

                // TryParse leaves 0 on unparsable input. A bad CR_ID therefore becomes 0 and fails
                // the existence check below instead of throwing.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_ID"].ToString(), out nCRRefNo);
                // Only row 0 of INPUT_MAIN is read, and any further rows are ignored. If
                // INPUT_MAIN had no rows at this point, Rows[0] would throw, and the catch block
                // would turn that into Failure with message 1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nProcessId);
                // TryParse stores 0 when it fails, so a blank or unparsable IS_FASTTRACK becomes
                // 0. That value takes the full non-fast-track path, and it also satisfies the
                // nIsFasttrack == 0 condition of the header-sheet check further down.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FASTTRACK"].ToString(), out nIsFasttrack);

                dsTemp = new DataSet();
                // MakeParm fills dsTemp with a single CR_ID equals filter, which GetRowCount
                // applies to the proposal master table.
                CSQLManager.MakeParm(ref dsTemp, "CR_ID", CEnumerator.DBManager.DataTypes.IntType, nCRRefNo.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                // A missing proposal does not return here. The security and later checks still run
                // against the id and add their own messages.
                if (oDBManager.GetRowCount(CPLMEnumerator.QueryObject.CR_MST.ToString(), CPLMEnumerator.QueryObject.CR_ID.ToString(), dsTemp) == 0)
                {
                    // Message 67 is added without a PROCESS_DETAILS row. This check, like the
                    // status and category lookups, reports only through the message list.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 67), String.Empty, -1, -1, String.Empty, 1);
                    bFlag = false;
                }

                // dsTemp is rebuilt because the previous filter DataSet has already been used. The
                // new one carries the same CR_ID condition for the reference-number lookup.
                dsTemp = new DataSet();
                CSQLManager.MakeParm(ref dsTemp, "CR_ID", CEnumerator.DBManager.DataTypes.IntType, nCRRefNo.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                // sTemp receives CR_REF_NO. It is the object name written into every
                // proposal-level PROCESS_DETAILS row below. The return code of this lookup is not
                // checked.
                oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CR_MST.ToString(), CPLMEnumerator.QueryObject.CR_REF_NO.ToString(), ref sTemp, dsTemp);

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The check asks for Update access on the proposal for the current login. A
                // refusal clears bFlag but does not return, so the status, workflow and object
                // checks still run and report their own problems.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.ChangeRequest, nCRRefNo, CEnumerator.ChangeProposal.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    sTemp2 = String.Empty;
                    sTemp2 = "CR Approve";
                    // The text added to the process details uses the last message in the list. On
                    // a security failure, that is whatever the security check added.
                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                    // enRetVal already holds Failure here. The overall result comes from bFlag
                    // being cleared on the next line.
                    enRetVal = CEnumerator.ReturnCode.Failure;
                    bFlag = false;
                }

                // The status, category and workflow checks are skipped for fast-track proposals.
                // Any IS_FASTTRACK value other than 1, including an unparsable one left at -1,
                // takes the full path.
                if (nIsFasttrack != 1)
                {
                    lstQuery = new List<string>();
                    lstIn = new List<string>();

                    lstIn.Add(nCRRefNo.ToString());
                    // FilterFields trims the CR_Status_Use2 query to STATUS and CR_CATEGORY, the
                    // only two columns read from row 0 below.
                    lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Status_Use2, lstIn), "STATUS,CR_CATEGORY"));
                    dsOutStatus = oDBManager.GetData(lstQuery);
                    // A null DataSet, no table or no row all lead to message 57 and an immediate
                    // Failure, with no PROCESS_DETAILS row.
                    if (dsOutStatus == null || dsOutStatus.Tables.Count == 0 || dsOutStatus.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 57), String.Empty, -1, -1, String.Empty, 1);
                        bFlag = false;
                        return enRetVal;
                    }

                    // Blank or unparsable STATUS and CR_CATEGORY become 0 through TryParse. A
                    // category of 0 is still passed to the lookup below.
                    int.TryParse(dsOutStatus.Tables[0].Rows[0]["STATUS"].ToString(), out nStatus);
                    int.TryParse(dsOutStatus.Tables[0].Rows[0]["CR_CATEGORY"].ToString(), out nCategory);

                    dsTemp = new DataSet();
                    CSQLManager.MakeParm(ref dsTemp, "CATEGORY_ID", CEnumerator.DBManager.DataTypes.IntType, nCategory.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                    // The category's APPROVE_CR_WITHOUT_SUBMISSION flag is read into nCatTemp. A
                    // failed lookup reuses message 57, the same message as a missing status row.
                    if (oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CR_CATEGORY_MSTR.ToString(), CPLMEnumerator.QueryObject.APPROVE_CR_WITHOUT_SUBMISSION.ToString(), ref nCatTemp, dsTemp) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 57), String.Empty, -1, -1, String.Empty, 1);
                        bFlag = false;
                        return enRetVal;
                    }
                    // The status test runs before the category rule. A proposal in any other
                    // status stops here with message 91 and no process row, even when its category
                    // would also reject it.
                    if ((nStatus != (int)CPLMEnumerator.CR.Status.SubmittedDraft) && (nStatus != (int)CPLMEnumerator.CR.Status.RequestForChange))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 91), String.Empty, -1, -1, String.Empty, 1);
                        bFlag = false;
                        return enRetVal;
                    }
                    // APPROVE_CR_WITHOUT_SUBMISSION = 0 means this category cannot approve from
                    // SubmittedDraft. Only RequestForChange is accepted.
                    if (nCatTemp == 0)
                    {
                        // Worked example: when nCatTemp is 0 and the status is SubmittedDraft,
                        // this adds message 92 and a process row, then returns. Any non-zero
                        // nCatTemp accepts both SubmittedDraft and RequestForChange.
                        if (nStatus != (int)CPLMEnumerator.CR.Status.RequestForChange)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 92), String.Empty, -1, -1, String.Empty, 1);
                            sTemp2 = String.Empty;
                            sTemp2 = "CR Approve";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                            bFlag = false;
                            return enRetVal;
                        }
                    }
                    // The workflow object is created only on the non-fast-track path, so oWorkflow
                    // stays null on fast-track calls.
                    oWorkflow = new CWorkflow(ref moBaton);
                    // The stage check runs only when a workflow is attached. Without one, approval
                    // is not tied to any user assignment.
                    if (oWorkflow.GetObjectWF(CEnumerator.Objects.ChangeRequest, nCRRefNo, true) > 0)
                    {
                        lstIn = new List<string>();
                        lstIn.Add(nCRRefNo.ToString());
                        // The stage query takes three parameters in this order: the proposal id,
                        // the literal "DCR" and the login name.
                        lstIn.Add("DCR");
                        lstIn.Add(moBaton.msLoginName);
                        dsApprove = null;
                        // This looks up the stage assigned to the current login for this proposal.
                        // No row means the user has no approval stage, and message 49 is added.
                        dsApprove = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Queries.Get_Users_Assigned_Stage, lstIn), "STAGE_TYPE,ROUTING_SUB_ID,ROUTING_ID,RUN_ID"));
                        if (dsApprove == null || dsApprove.Tables.Count == 0 || dsApprove.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 49), String.Empty, -1, -1, String.Empty, 1);
                            sTemp2 = String.Empty;
                            sTemp2 = "CR Approve";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                            bFlag = false;
                        }
                        else
                        {
                            // RUN_ID, ROUTING_ID and ROUTING_SUB_ID are stored in variables whose
                            // names do not match. They hold the workflow run and routing keys only
                            // for the request built below.
                            int.TryParse(dsApprove.Tables[0].Rows[0]["RUN_ID"].ToString(), out ownerTypeId);
                            int.TryParse(dsApprove.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out nObjectCount);
                            int.TryParse(dsApprove.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out nObjectStatus);

                            dsCheckPartsCnt = new DataSet();
                            // A workflow completion request is built and only validated, not
                            // executed. This lets the workflow's own rules reject the approval
                            // early.
                            oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.Complete, ref dsCheckPartsCnt);
                            drWFInputMain = dsCheckPartsCnt.Tables["INPUT_MAIN"].NewRow();
                            // PROCESS_ID is fixed to 1 in this request. It is not taken from
                            // nProcessId in the caller's input.
                            drWFInputMain["PROCESS_ID"] = 1;
                            drWFInputMain["RUN_ID"] = ownerTypeId;
                            drWFInputMain["ROUTING_ID"] = nObjectCount;
                            drWFInputMain["ROUTING_SUB_ID"] = nObjectStatus;
                            drWFInputMain["ROUTING_COMMENTS"] = "Workflow completed. Change Proposal Approved.";
                            dsCheckPartsCnt.Tables["INPUT_MAIN"].Rows.Add(drWFInputMain);
                            // AUTO_CLOSE_CHECKLIST is added only if the schema lacks it, so the
                            // assignment on the next line never hits a missing column.
                            if (!dsCheckPartsCnt.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST")) { dsCheckPartsCnt.Tables["INPUT_MAIN"].Columns.Add("AUTO_CLOSE_CHECKLIST", typeof(int)); }
                            dsCheckPartsCnt.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"] = 1;

                            // No message is added in this branch. The process row quotes the last
                            // entry in moBaton.Messages at this point.
                            if (oWorkflow.ValidateWFOperations(CEnumerator.Workflow.Operations.Complete, ref dsCheckPartsCnt) != CEnumerator.ReturnCode.Success)
                            {
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }
                        }
                    }
                }

                // Mandatory custom properties are checked on both the fast-track and the normal
                // path, before any linked object is examined.
                CCustomProperties oCustomProperties = new CCustomProperties(ref moBaton);
                if (oCustomProperties.CheckMandatoryCustomProperties(nCRRefNo, 0, CEnumerator.Objects.ChangeRequest, -1) == CEnumerator.ReturnCode.Failure)
                {
                    // Message 75 comes from the CustomProperties module, not the ChangeRequest
                    // module used by the other checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties, 75), String.Empty, -1, -1, String.Empty, 1);
                    sTemp2 = String.Empty;
                    sTemp2 = "CR Approve";
                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                    bFlag = false;
                }

                // A failed config read leaves the flag false, so the related rule is off.
                if (oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CONFIG_CR.ToString(), CPLMEnumerator.QueryObject.IS_CR_REQ_PART.ToString(), ref nPartCount, null) == CEnumerator.ReturnCode.Success)
                {
                    // Only the exact value 1 turns the rule on; 0, -1 or any other value leaves
                    // bCRReq false.
                    if (nPartCount == 1)
                    {
                        bCRReq = true;
                    }
                }

                // Only a value of exactly 1 sets bRelAssPart. That flag is used only together with
                // bCRReq in the document part-count rule.
                if (oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CONFIG_PART.ToString(), CPLMEnumerator.QueryObject.REL_PART_ON_DOC_REL.ToString(), ref nCNCount, null) == CEnumerator.ReturnCode.Success)
                {
                    if (nCNCount == 1)
                    {
                        bRelAssPart = true;
                    }
                }

                // Only a value of exactly 1 sets bRevAssPart. That flag is used only together with
                // bCRReq in the part BOM rule.
                if (oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CONFIG_PART.ToString(), CPLMEnumerator.QueryObject.REV_PART_ON_BOM_REV.ToString(), ref nObjectId, null) == CEnumerator.ReturnCode.Success)
                {
                    if (nObjectId == 1)
                    {
                        bRevAssPart = true;
                    }
                }

                // The result is not checked. nConfigCnt stays -1 on failure, which disables the
                // header-sheet rule.
                oDBManager.GetFieldValue(CPLMEnumerator.QueryObject.CONFIG_CR.ToString(), CPLMEnumerator.QueryObject.REV_HDR_SHT_WITH_DOCS.ToString(), ref nConfigCnt, null);

                lstQuery = new List<string>();
                lstIn = new List<string>();

                // A fresh parameter list is built for each query in the batch. Each GetSQL call
                // therefore receives only the proposal id.
                lstIn.Add(nCRRefNo.ToString());
                // Relations are ordered by object type, descending. All three queries are sent in
                // one batch, and the checks below rely on the result order: relations, then
                // requests, then checkouts.
                lstQuery.Add(CSQLManager.MakeOrder(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Select_Relations_Out, lstIn), "OBJECT_ID,OBJECT_TYPE,OBJECT_NAME,OBJECT_STATUS,OBJECT_NEXT_REVISION,OBJECT_CHECK_OUT_STATUS,NEXT_USER_REV_NO_VALUE,NEXT_USER_REV_NO_INDEX"), CPLMEnumerator.QueryObject.OBJECT_TYPE.ToString(), CEnumerator.DBManager.OrderBy.Descending));
                lstIn = new List<string>();
                lstIn.Add(nCRRefNo.ToString());
                lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Select_Changerequests_Out, lstIn), "OBJECT_ID,OBJECT_TYPE,OBJECT_NAME,REQUEST_ID,REQUEST_STATUS"));
                lstIn = new List<string>();
                lstIn.Add(nCRRefNo.ToString());
                lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Get_Checkouts_Out, lstIn), "OBJECT_ID,OBJECT_TYPE,IS_CHECKEDOUT"));
                dsCheckoutsAndChangeRequests = oDBManager.GetData(lstQuery);
                // This guard looks only at the relations result. Worked example: a proposal with
                // no linked objects gets message 95 on the normal path, or 37 on fast-track.
                // Execution still goes on to the request check below.
                if (dsCheckoutsAndChangeRequests == null || dsCheckoutsAndChangeRequests.Tables.Count == 0 || dsCheckoutsAndChangeRequests.Tables[0].Rows.Count == 0)
                {
                    // The message depends on the mode. Fast-track uses message 37 and the normal
                    // path uses 95, so both modes report "no linked objects" in their own wording.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, (nIsFasttrack == 1) ? 37 : 95), String.Empty, -1, -1, String.Empty, 1);
                    sTemp2 = String.Empty;
                    sTemp2 = "CR Approve";
                    // This row is written against the proposal id and its reference number, not
                    // against any linked object.
                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                    bFlag = false;
                }
                // Tables[1] is read here although the guard only proves Tables.Count > 0. The
                // batch sends three queries, so the change-request result is expected at index 1.
                // If the relations result was empty, this block still runs when request rows
                // exist, and the loop below simply has no rows to visit.
                if ((dsCheckoutsAndChangeRequests != null) && (dsCheckoutsAndChangeRequests.Tables.Count > 0) && (dsCheckoutsAndChangeRequests.Tables[1].Rows.Count > 0))
                {
                    // Any open request on the proposal stops validation at once. No per-object
                    // checks run.
                    if (dsCheckoutsAndChangeRequests.Tables[1].Select("REQUEST_STATUS = " + ((int)CPLMEnumerator.CR.Request_Status.Open).ToString()).Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 94), String.Empty, -1, -1, String.Empty, 1);
                        sTemp2 = String.Empty;
                        sTemp2 = "CR Approve";
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                        bFlag = false;
                        return enRetVal;
                    }
                    // At least one request must be Complete before any linked object is checked.
                    if (dsCheckoutsAndChangeRequests.Tables[1].Select("REQUEST_STATUS = " + ((int)CPLMEnumerator.CR.Request_Status.Complete).ToString()).Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 38), String.Empty, -1, -1, String.Empty, 1);
                        sTemp2 = String.Empty;
                        sTemp2 = "CR Approve";
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                        bFlag = false;
                    }
                    else
                    {
                        // Each linked object is checked on its own. The per-row fields are reset
                        // first so that a blank column in this row cannot carry over a value from
                        // the previous row. For example, an empty OBJECT_ID leaves nDocIdOut at -1
                        // instead of the last object's id.
                        for (int j = 0; j < dsCheckoutsAndChangeRequests.Tables[0].Rows.Count; j++)
                        {
                            nDocIdOut = -1;
                            nObjOutStatus = -1;
                            nObjectType = -1;
                            nCheckoutStatusId = -1;
                            // nPartCount and nPartCount2 are reset to 0, not -1. If the count
                            // query returns no row, both stay equal and the part-count mismatch
                            // check passes.
                            nPartCount = 0;
                            nPartCount2 = 0;
                            nInputDocId = 0;
                            nThisDocCnt = -1;
                            nPartStatus = -1;
                            nNewStattus = -1;
                            nThisOutStatus = -1;
                            sMessage = String.Empty;
                            // DBNull.ToString() gives an empty string, so a null column skips the
                            // parse and keeps the -1 set just above.
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_TYPE"].ToString().Length > 0)
                            {
                                int.TryParse(dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_TYPE"].ToString(), out nObjectType);
                            }
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_STATUS"].ToString().Length > 0)
                            {
                                int.TryParse(dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_STATUS"].ToString(), out nObjOutStatus);
                            }
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_CHECK_OUT_STATUS"].ToString().Length > 0)
                            {
                                int.TryParse(dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_CHECK_OUT_STATUS"].ToString(), out nCheckoutStatusId);
                            }
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_ID"].ToString().Length > 0)
                            {
                                int.TryParse(dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out nDocIdOut);
                            }
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_NAME"].ToString().Length > 0)
                            {
                                sMessage = dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_NAME"].ToString();
                            }
                            // sTemp3 holds the description of the object's type. It is used only
                            // as a replacement value in message 18.
                            sTemp3 = oTools.GetObjectDescription((CEnumerator.Objects)nObjectType, false);
                            // Message 116 passes the object type and id as context, but the
                            // process row is still written against the proposal id and reference
                            // number.
                            if (dsCheckoutsAndChangeRequests.Tables[1].Select(string.Format("REQUEST_STATUS = {0} AND OBJECT_ID = {1} AND OBJECT_TYPE = {2}", (int)CPLMEnumerator.CR.Request_Status.Open, nDocIdOut, nObjectType)).Length > 0)
                            {
                                // The Prevalidatecp context string and the object type and id go
                                // with this message, unlike most messages here, which pass empty
                                // context and -1.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 116, null, 1), CPLMEnumerator.ModuleCallContractCalledFrom.Prevalidatecp.ToString(), nObjectType, nDocIdOut, String.Empty, 1);
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nCRRefNo, sTemp, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }
                            // Only Document, Part and ECO get type-specific rules. Every other
                            // type goes straight to the checks after this chain that apply to
                            // every object.
                            if (nObjectType == (int)CEnumerator.Objects.Document)
                            {
                                // A linked document must be in Released status. Any other value,
                                // including -1 left by a blank column, adds message 39.
                                if (nObjOutStatus != (int)CPLMEnumerator.Document.Status.Released)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 39), String.Empty, -1, -1, String.Empty, 1);
                                    sTemp2 = String.Empty;
                                    sTemp2 = "CR Approve";
                                    // From here on, process rows carry the linked object's id and
                                    // name (nDocIdOut, sMessage), while the object type argument
                                    // stays ChangeRequest.
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                    bFlag = false;
                                }
                                // A checkout status of 1 means this document is checked out.
                                // Approval is blocked until it is checked in.
                                if (nCheckoutStatusId == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 40), String.Empty, -1, -1, String.Empty, 1);
                                    sTemp2 = String.Empty;
                                    sTemp2 = "CR Approve";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                    bFlag = false;
                                }
                                // The part-count rule applies only when the configuration requires
                                // parts on the proposal (IS_CR_REQ_PART = 1) and releasing a
                                // document also releases its parts (REL_PART_ON_DOC_REL = 1).
                                if (bCRReq == true)
                                {
                                    if (bRelAssPart == true)
                                    {
                                        // New lists are built so that this query gets exactly two
                                        // parameters: the proposal id, then the document id.
                                        lstQuery = new List<string>();
                                        lstIn = new List<string>();
                                        lstIn.Add(nCRRefNo.ToString());
                                        lstIn.Add(nDocIdOut.ToString());
                                        lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Check_Parts_Count, lstIn), "PART_COUNT,CR_COUNT"));
                                        dsCheckPartsCnt = oDBManager.GetData(lstQuery);
                                        if (dsCheckPartsCnt != null && dsCheckPartsCnt.Tables.Count > 0 && dsCheckPartsCnt.Tables[0].Rows.Count > 0)
                                        {
                                            if (dsCheckPartsCnt.Tables[0].Rows[0]["PART_COUNT"].ToString().Length > 0)
                                            {
                                                int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["PART_COUNT"].ToString(), out nPartCount); // Referenced part count
                                            }
                                            if (dsCheckPartsCnt.Tables[0].Rows[0]["CR_COUNT"].ToString().Length > 0)
                                            {
                                                int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["CR_COUNT"].ToString(), out nPartCount2); // Parts CR Count
                                            }
                                        }
                                        // Every part referenced by the document must also be on
                                        // this proposal. For example, 3 referenced parts with only
                                        // 2 on the proposal gives 3 != 2, and message 41 is added.
                                        if (nPartCount != nPartCount2)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 41), String.Empty, -1, -1, String.Empty, 1);
                                            sTemp2 = String.Empty;
                                            sTemp2 = "CR Approve";
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                            bFlag = false;
                                        }
                                    }
                                }
                                // Header-sheet revision runs only on the normal path (IS_FASTTRACK
                                // = 0) when REV_HDR_SHT_WITH_DOCS is 1.
                                if (nConfigCnt == 1 && nIsFasttrack == 0)
                                {
                                    dsCheckPartsCnt = new DataSet();
                                    lstIn = new List<string>();
                                    lstIn.Add(nDocIdOut.ToString());
                                    // This GetData call takes a single SQL string with no
                                    // FilterFields. Only the IDOC_ID column of the first row is
                                    // read.
                                    dsCheckPartsCnt = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Get_IDOC_ID, lstIn));
                                    if (dsCheckPartsCnt != null && dsCheckPartsCnt.Tables.Count > 0 && dsCheckPartsCnt.Tables[0].Rows.Count > 0)
                                    {
                                        // A blank IDOC_ID keeps nInputDocId at its per-row 0. That
                                        // fails the nInputDocId > 0 test, and the header-sheet
                                        // count is skipped.
                                        if (dsCheckPartsCnt.Tables[0].Rows[0]["IDOC_ID"].ToString().Length > 0)
                                        {
                                            int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["IDOC_ID"].ToString(), out nInputDocId);
                                        }
                                        // When the document has a distinct input document, that
                                        // document must itself appear on this proposal at least
                                        // once. A count below 1 rejects it.
                                        if ((nInputDocId > 0) && (nInputDocId != nDocIdOut))
                                        {
                                            dsCheckPartsCnt = new DataSet();
                                            lstIn = new List<string>();
                                            lstIn.Add(nDocIdOut.ToString());
                                            lstIn.Add(nCRRefNo.ToString());
                                            // The parameter order is reversed compared with the
                                            // part-count query: the document id first, then the
                                            // proposal id.
                                            dsCheckPartsCnt = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Cnt_From_DocDefSheets, lstIn));
                                            if (dsCheckPartsCnt != null && dsCheckPartsCnt.Tables.Count > 0 && dsCheckPartsCnt.Tables[0].Rows.Count > 0)
                                            {
                                                if (dsCheckPartsCnt.Tables[0].Rows[0]["CR_COUNT"].ToString().Length > 0)
                                                {
                                                    int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["CR_COUNT"].ToString(), out nThisDocCnt);
                                                }
                                            }
                                            // nThisDocCnt is reset to -1 per row. When the count
                                            // query returns nothing for a document, the check
                                            // fails.
                                            if (nThisDocCnt < 1)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 51), String.Empty, -1, -1, String.Empty, 1);
                                                sTemp2 = String.Empty;
                                                sTemp2 = "CR Approve";
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                                bFlag = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (nObjectType == (int)CEnumerator.Objects.Part)
                            {
                                // BOM checks run only when parts are required on the proposal and
                                // REV_PART_ON_BOM_REV is 1.
                                if (bCRReq == true)
                                {
                                    if (bRevAssPart == true)
                                    {
                                        dsCheckPartsCnt = new DataSet();
                                        lstQuery = new List<string>();
                                        lstIn = new List<string>();
                                        lstIn.Add(nCRRefNo.ToString());
                                        lstIn.Add(nDocIdOut.ToString());
                                        // The BOM query takes the proposal id and the part id, and
                                        // only PART_STATUS and PART_COUNT are kept.
                                        lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Check_Bom_Count_On_Third_Config_Set, lstIn), "PART_STATUS,PART_COUNT"));
                                        dsCheckPartsCnt = oDBManager.GetData(lstQuery);
                                        if (dsCheckPartsCnt != null && dsCheckPartsCnt.Tables.Count > 0 && dsCheckPartsCnt.Tables[0].Rows.Count > 0)
                                        {
                                            if (dsCheckPartsCnt.Tables[0].Rows[0]["PART_COUNT"].ToString().Length > 0)
                                            {
                                                int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["PART_COUNT"].ToString(), out nPartCount); // BOM Count
                                            }
                                            if (dsCheckPartsCnt.Tables[0].Rows[0]["PART_STATUS"].ToString().Length > 0)
                                            {
                                                int.TryParse(dsCheckPartsCnt.Tables[0].Rows[0]["PART_STATUS"].ToString(), out nPartStatus); // Part status
                                            }
                                            // A released part with a BOM count of 0 is rejected
                                            // with message 42.
                                            if (nPartStatus == (int)(CPLMEnumerator.BOM.Status.Released) && nPartCount == 0)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 42), String.Empty, -1, -1, String.Empty, 1);
                                                sTemp2 = String.Empty;
                                                sTemp2 = "CR Approve";
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                                bFlag = false;
                                            }
                                            // The part's own status from the relations row must
                                            // equal the BOM Released value, or message 43 is
                                            // added. This test sits inside the query-result guard,
                                            // so it runs only when both configuration flags are
                                            // set and the BOM query returns a row.
                                            if (nObjOutStatus != (int)CPLMEnumerator.BOM.Status.Released)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 43), String.Empty, -1, -1, String.Empty, 1);
                                                sTemp2 = String.Empty;
                                                sTemp2 = "CR Approve";
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                                bFlag = false;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (nObjectType == (int)CEnumerator.Objects.ECO)
                            {
                                // An ECO must be in ECN Released status. Unlike the part rules,
                                // this depends on no configuration flag.
                                if (nObjOutStatus != (int)CPLMEnumerator.ECN.Status.Released)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 44), String.Empty, -1, -1, String.Empty, 1);
                                    sTemp2 = String.Empty;
                                    sTemp2 = "CR Approve";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                    bFlag = false;
                                }
                            }
                            // Every linked object must have at least one change request row. A
                            // missing one gives message 113 for that object.
                            if (dsCheckoutsAndChangeRequests.Tables[1].Select(String.Concat("OBJECT_ID = ", nDocIdOut.ToString(), " AND OBJECT_TYPE = ", nObjectType.ToString())).Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 113, null, 1), String.Empty, -1, -1, String.Empty, 1);
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }
                            // This repeats the open-request test done above for the same object
                            // and type, so a single open request adds both message 116 and message
                            // 47.
                            if (dsCheckoutsAndChangeRequests.Tables[1].Select(String.Concat("OBJECT_ID = ", nDocIdOut.ToString(), " AND OBJECT_TYPE = ", nObjectType.ToString(), " AND REQUEST_STATUS = ", ((int)CPLMEnumerator.CR.Request_Status.Open).ToString())).Length > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 47), String.Empty, -1, -1, String.Empty, 1);
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }

                            // A missing next revision is tested with DBNull.Value instead of an
                            // empty string. This is because the column value is compared directly,
                            // not through ToString().
                            if (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["OBJECT_NEXT_REVISION"] == DBNull.Value)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 34), String.Empty, -1, -1, String.Empty, 1);
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve. " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }

                            // The change-note count is queried for every linked object regardless
                            // of type, using the proposal id, object id and object type in that
                            // order.
                            dsCNCount = new DataSet();
                            lstQuery = new List<string>();
                            lstIn = new List<string>();
                            lstIn.Add(nCRRefNo.ToString());
                            lstIn.Add(nDocIdOut.ToString());
                            lstIn.Add(nObjectType.ToString());
                            lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.ChangeRequest, (int)CPLMEnumerator.CR.CR_Check_CN_Count, lstIn));
                            dsCNCount = oDBManager.GetData(lstQuery);
                            if (dsCNCount != null && dsCNCount.Tables.Count > 0 && dsCNCount.Tables[0].Rows.Count > 0)
                            {
                                if (dsCNCount.Tables[0].Rows[0]["CN_COUNT"].ToString().Length > 0)
                                {
                                    // nNewStattus is reset per row. When CN_COUNT is blank,
                                    // it stays at -1.
                                    int.TryParse(dsCNCount.Tables[0].Rows[0]["CN_COUNT"].ToString(), out nNewStattus);
                                }

                                // Worked example: CN_COUNT of 2 gives nNewStattus 2, which is
                                // greater than 0. Message 18 is then added with "Change Note", the
                                // type description and the object name as its three replacement
                                // values.
                                if (nNewStattus > 0)
                                {
                                    lstMsg = new List<string>();
                                    lstMsg.Add("Change Note");
                                    lstMsg.Add(sTemp3);
                                    lstMsg.Add(sMessage);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 18, lstMsg), String.Empty, -1, -1, String.Empty, 1);
                                    sTemp2 = String.Empty;
                                    sTemp2 = "CR Approve";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                    bFlag = false;
                                }
                            }

                            dsApprove = new DataSet();
                            lstQuery = new List<string>();
                            lstIn = new List<string>();
                            lstIn.Add(nDocIdOut.ToString());
                            lstIn.Add(nObjectType.ToString());
                            // The details query comes from the ECO module and runs for every
                            // object type, keyed by object id and type. Only STATUS is kept.
                            lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ECO, (int)ECN.ECO.Select_eco_Details, lstIn), "STATUS"));
                            dsApprove = oDBManager.GetData(lstQuery);
                            if (dsApprove != null && dsApprove.Tables.Count > 0 && dsApprove.Tables[0].Rows.Count > 0)
                            {
                                if (dsApprove.Tables[0].Rows[0]["STATUS"].ToString().Length > 0)
                                {
                                    // nThisOutStatus is also reset per row. A blank STATUS
                                    // leaves it at -1.
                                    int.TryParse(dsApprove.Tables[0].Rows[0]["STATUS"].ToString(), out nThisOutStatus);
                                }
                                // Only a STATUS of exactly 2 adds message 50. A blank status (-1)
                                // or any other value passes.
                                if (nThisOutStatus == 2)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 50), String.Empty, -1, -1, String.Empty, 1);
                                    sTemp2 = String.Empty;
                                    sTemp2 = "CR Approve";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                    bFlag = false;
                                }
                            }

                            // The checkout table is checked with Tables.Count > 2 so a missing
                            // third result set is skipped instead of throwing.
                            if ((dsCheckoutsAndChangeRequests.Tables.Count > 2) && (dsCheckoutsAndChangeRequests.Tables[2].Select(String.Concat("OBJECT_ID = ", nDocIdOut.ToString(), " AND OBJECT_TYPE = ", nObjectType.ToString(), " AND IS_CHECKEDOUT = 1")).Length > 0))
                            {
                                // Message 48 is the checkout failure for any object type, separate
                                // from the document-only message 40 driven by the relations row's
                                // checkout column.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 48), String.Empty, -1, -1, String.Empty, 1);
                                sTemp2 = String.Empty;
                                sTemp2 = "CR Approve";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], nProcessId, sTemp2, CEnumerator.Objects.ChangeRequest, nDocIdOut, sMessage, CEnumerator.ReturnCode.Failure, "Failed to Approve " + moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.BusinessError);
                                bFlag = false;
                            }

                            #region Check if there are > 1 docs will same revision
                            lstIn = new List<string>();
                            lstIn.Add(nDocIdOut.ToString());
                            // The same-revision lookup runs for every linked object, not only
                            // documents, using just the object id.
                            dsDocRev = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CPLMEnumerator.Document.Doc_Counts_DescInName_SAME_Rev, lstIn));
                            // The revision clash check applies only when the document's type does
                            // not allow multiple documents with the same revision.
                            // ALLOW_MULT_DOC_REV is compared as the text "1".
                            if ((dsDocRev != null) && (dsDocRev.Tables.Count > 0) && (dsDocRev.Tables[0].Rows.Count > 0) && (!dsDocRev.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals(1.ToString())))
                            {
                                // Both the next user revision value and its index must be present.
                                // If either is missing, the check cannot run, and message 211 is
                                // added instead.
                                if ((dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["NEXT_USER_REV_NO_VALUE"] != null && dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["NEXT_USER_REV_NO_VALUE"].ToString().Length > 0)
                                    && (dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["NEXT_USER_REV_NO_INDEX"] != null && dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["NEXT_USER_REV_NO_INDEX"].ToString().Length > 0))
                                {
                                    CDocument oDoc = new CDocument(ref moBaton);
                                    // Only NEXT_USER_REV_NO_VALUE is passed to the existence
                                    // check; the index column is only required to be present. A
                                    // true result adds message 209.
                                    if (oDoc.IsUserRevisionExits(nDocIdOut, dsCheckoutsAndChangeRequests.Tables[0].Rows[j]["NEXT_USER_REV_NO_VALUE"].ToString()))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 209), String.Empty, -1, -1, String.Empty, 1);
                                        // Message 209 and message 211 below clear bFlag without
                                        // writing a PROCESS_DETAILS row, unlike the other
                                        // per-object failures.
                                        bFlag = false;
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 211), String.Empty, -1, -1, String.Empty, 1);
                                    bFlag = false;
                                }
                            }
                            #endregion
                        }
                    }
                }
                else
                {
                    // Message 113 is added when no change request rows exist at all for the
                    // proposal.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 113, null, 1), String.Empty, -1, -1, String.Empty, 1);
                    // This branch also runs when the batch returned null, so a missing result can
                    // add message 95 above and message 113 here in the same call.
                    bFlag = false;
                }
                // bFlag is still true only if no check cleared it and no early return was taken,
                // so this is the only place that sets Success.
                if (bFlag)
                {
                    enRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // Any exception becomes a Failure with the exception text in message 1, so callers
                // always get a return code instead of an exception.
                enRetVal = CEnumerator.ReturnCode.Failure;
                // The catch writes no PROCESS_DETAILS row. Messages and rows added before the
                // exception stay in moBaton and in the caller's DataSet.
                lstMsg = new List<string>();
                lstMsg.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeRequest, 1, lstMsg), String.Empty, -1, -1, String.Empty, 1);
            }
            finally
            {
                // The Exit diagnosis runs after early returns as well, because a return inside the
                // try block still executes this finally block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Clearing these locals does not touch the returned code or the PROCESS_DETAILS
                // table. That table is still held by the caller's DataSet.
                oDiag = null;
                oTools = null;
                oDBManager = null;
                oWorkflow = null;
                dsTemp = null;
                dsOutStatus = null;
                dsApprove = null;
                dsCheckoutsAndChangeRequests = null;
                dsCheckPartsCnt = null;
                dsCNCount = null;
                lstQuery = null;
                lstIn = null;
                lstMsg = null;
                sTemp = string.Empty;
                sTemp2 = string.Empty;
                sTemp3 = string.Empty;
                sMessage = string.Empty;
                // Only the local reference is dropped here. A table created above remains attached
                // to oDsInput with all the rows written into it.
                dtProcesDetails = null;
            }
            // Reached after normal completion or after the catch block. Early returns inside the
            // try block have already delivered their Failure value.
            return enRetVal;
        }
    }
}
