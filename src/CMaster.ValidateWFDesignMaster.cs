/*
 * Validates a workflow design (its stage list, its link list and how the stages are wired
 * together) before it is accepted. The checks run in two tiers. The first tier needs at least two
 * stages with no repeated names, and it gates the second. The second tier keeps going after a
 * failure, so each problem adds its own message to moBaton.Messages. Success comes back only when
 * both tiers pass, RecordNotFound when only the second tier fails, and Failure when the first tier
 * fails or anything throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// A null oWorkFlowDesignMaster throws on the first property access. The catch block turns
        /// that into a message, and the method returns Failure. Messages accumulate on moBaton
        /// rather than being returned, so callers read them there alongside the return code.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // rcode is never reassigned. It is returned only after the too-few-stages path or
            // after an exception, and both of those mean Failure.
            Wrench_Shared.CEnumerator.ReturnCode rcode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            // The diagnostics object works on the shared moBaton. The INSIDE call in the try and
            // the OUT call in finally bracket every exit, including the early returns.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Utilities.CDBManager oWDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);

            System.Data.DataSet dsResults = new System.Data.DataSet();
            DataSet dsLocal = new DataSet();
            DataSet dsAuditData = new DataSet();

            // Reused as a one-entry parameter list for messages that carry a stage name or
            // exception text. It is replaced before each such message and cleared in finally.
            List<string> duplicateStages = null;
            List<Wrench_Shared.CMessage> cMsgList = new List<Wrench_Shared.CMessage>();

            // isValidate1 records the first tier (enough stages, unique names). isValidate2
            // records every later structural check. Together they choose the return code at the
            // end.
            bool isValidate1 = true;
            bool isValidate2 = true;
            string stageName = string.Empty;
            // Holds the ID of a neighbouring stage found while checking a type 3 or type 2 stage.
            // It is overwritten before each use, so no value carries over between stages.
            int iStageID = -1;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.INSIDE);
                // Both a null list and a single-stage list stop here. Only message 115 is added,
                // the else branch with every other check is skipped, and control falls through to
                // return rcode, which is Failure.
                if ((oWorkFlowDesignMaster.wfStageDetails == null) || (oWorkFlowDesignMaster.wfStageDetails.Count < 2))
                {
                    isValidate1 = false;
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 115, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure);
                }
                else
                {

                    // Groups stages by name using ordinal string equality, so case differences
                    // count as distinct names and null names group together. For example, names A,
                    // B, A, C, C yield the keys A and C, in order of first appearance.
                    var duplicates =
                        from list in oWorkFlowDesignMaster.wfStageDetails
                        group list by new
                        {
                            list.STAGE_NAME
                        }
                        into grps
                        where grps.Count() > 1
                        select grps.Key;

                    // The query result is never null, so only the count matters. Count() runs the
                    // grouping. All repeated names are joined into one parameter, such as "(A,C)",
                    // for message 50, and the whole second tier is then skipped.
                    if (duplicates != null) { if (duplicates.Count() > 0) { isValidate1 = false; duplicateStages = new List<string>(); duplicateStages.Add("("+string.Join(",", duplicates.Select(a => a.STAGE_NAME).ToArray()) +")"); moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 50, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); } }

                    // Second-tier checks only run once stage names are known to be unique, because
                    // stages are later looked up by ID and type.
                    if (isValidate1)
                    {
                        // A null link list adds message 118 and skips the per-stage loop below.
                        // The start-stage and end-stage counts that follow still run.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails == null)
                        {
                            isValidate2 = false;
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure);
                        }
                        else
                        {
                            // Flags any source/destination pair that appears more than once. For
                            // example, two separate links from stage 1 to stage 2 add message 135
                            // once for that pair.
                            var duplicates2 =
                        from list in oWorkFlowDesignMaster.wfStageLinkDetails
                        group list by new
                        {
                            list.SOURCE_STAGE_ID,
                            list.DESTINATION_STAGE_ID
                        }
                        into grps
                        where grps.Count() > 1
                        select grps.Key;

                            if (duplicates2 != null) { if (duplicates2.Count() > 0) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 135, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); } }
                        }

                        // Together with the next line, this checks for exactly one type 1 stage.
                        // Two such stages add both 117 and 132, while zero add only 132.
                        if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_TYPE == 1).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 117, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                        if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_TYPE == 1).Count() != 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 132, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                        // At least one type 4 stage must exist, or message 131 is added. Several
                        // type 4 stages are allowed here.
                        if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_TYPE == 4).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 131, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }




                        // Per-stage link checks need the link list. When it is null, message 118
                        // has already been added above.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails != null)
                        {
                            int iStageCnt = 0;
                            // Every stage passes through the type switch, the conditional-stage
                            // branch and the accepted-text check. Nothing breaks out early, so one
                            // stage can add several messages. Each link query is a full scan of
                            // the link list.
                            while (iStageCnt < oWorkFlowDesignMaster.wfStageDetails.Count)
                            {
                                // A null STAGE_TYPE makes .Value throw, which lands in the catch
                                // block. Any type value other than 0 to 4 skips the switch but
                                // still gets the checks after it.
                                switch (oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_TYPE.Value)
                                {
                                    // A type 1 stage only needs at least one outgoing link.
                                    // Incoming links are not examined for this type.
                                    case 1:
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        break;

                                    // A type 0 stage needs at least one outgoing and at least one
                                    // incoming link. A missing incoming link reports the stage
                                    // name through message 119.
                                    case 0:
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; duplicateStages = new List<string>(); duplicateStages.Add(oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_NAME.ToString()); moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 119, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        break;

                                    // A type 3 stage needs links in both directions and at most
                                    // one incoming link (message 126). Its single predecessor is
                                    // then examined.
                                    case 3:
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; duplicateStages = new List<string>(); duplicateStages.Add(oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_NAME.ToString()); moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 119, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 126, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        // The predecessor is looked up only when exactly one link
                                        // ends at this stage. Zero or several incoming links are
                                        // already reported by the messages above.
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() == 1)
                                        {
                                            // Single() cannot throw here, because the enclosing
                                            // condition has just confirmed exactly one matching
                                            // link. The predecessor is that link's source stage.
                                            iStageID = oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Single().SOURCE_STAGE_ID.Value;
                                            // The predecessor may have only one outgoing link,
                                            // which is the one into this stage. Any more adds
                                            // message 127.
                                            if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == iStageID).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 127, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                            // The predecessor must not be a type 1 stage, or
                                            // message 128 is added.
                                            if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID.Value == iStageID && x.STAGE_TYPE.Value == 1).Count() > 0) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 128, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        }
                                        // This check runs once per type 3 stage, so two type 3
                                        // stages in a three-stage design add message 137 twice.
                                        if (oWorkFlowDesignMaster.wfStageDetails.Count() < 4) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 137, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        break;

                                    // A type 2 stage needs links in both directions and exactly
                                    // one outgoing link. More than one outgoing link adds message
                                    // 129.
                                    case 2:
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; duplicateStages = new List<string>(); duplicateStages.Add(oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_NAME.ToString()); moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 119, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 129, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        // The next stage is looked up only when this stage has
                                        // exactly one outgoing link. The checks above already flag
                                        // zero or several.
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() == 1)
                                        {
                                            // Single() is covered by the count-equals-one guard.
                                            // iStageID becomes the successor stage reached by the
                                            // only outgoing link.
                                            iStageID = oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Single().DESTINATION_STAGE_ID.Value;
                                            // For example, stage 5 of type 2 with a single link
                                            // 5→7, where stage 7 is type 3, adds message 130.
                                            if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID.Value == iStageID && x.STAGE_TYPE.Value == 3).Count() > 0) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 130, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        }
                                        break;

                                    // A type 4 stage needs links in both directions but may have
                                    // at most one outgoing link. More than one adds message 120.
                                    case 4:
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 118, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.DESTINATION_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 1) { isValidate2 = false; duplicateStages = new List<string>(); duplicateStages.Add(oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_NAME.ToString()); moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 119, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 120, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                        break;
                                }
                                // Stages with IS_COND equal to 1 get the conditional rules below.
                                // All other stages get only the single check in the else branch.
                                if (oWorkFlowDesignMaster.wfStageDetails[iStageCnt].IS_COND == 1)
                                {
                                    // The filter matches stages sharing this stage's ID, which
                                    // includes the stage itself. In effect, a conditional stage of
                                    // type 1, 2 or 4 adds message 136.
                                    if (oWorkFlowDesignMaster.wfStageDetails.Where(x => x.STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value && (x.STAGE_TYPE.Value == 1 || x.STAGE_TYPE.Value == 2 || x.STAGE_TYPE.Value == 4)).Count() > 0) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 136, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    // Counts links in either direction. For example, one incoming
                                    // and one outgoing link give 2, which passes. The destination
                                    // is compared as a nullable value, so a link with a null
                                    // destination never matches on that side.
                                    if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value || x.DESTINATION_STAGE_ID == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value).Count() < 2) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 121, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    // Together with the next line, this requires at least one
                                    // outgoing link of LINK_TYPE 0 and at least one of LINK_TYPE
                                    // 1. Each missing kind has its own message.
                                    if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value && x.LINK_TYPE == 0).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 122, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value && x.LINK_TYPE == 1).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 123, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    // A null REJECTED_TEXT or MOREINFO_TEXT adds message 124. An
                                    // empty string passes this check.
                                    if (oWorkFlowDesignMaster.wfStageDetails[iStageCnt].REJECTED_TEXT == null || oWorkFlowDesignMaster.wfStageDetails[iStageCnt].MOREINFO_TEXT == null) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 124, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    // This shares message 124 with the line above, so a stage
                                    // failing both checks gets that message twice.
                                    if (oWorkFlowDesignMaster.wfStageDetails[iStageCnt].APPROVAL_OF_STAGE == 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 124, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                    if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value && (x.LINK_TEXT == null || x.LINK_TEXT.Length < 1)).Count() < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 134, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                }
                                else
                                {
                                    // A non-conditional stage may have at most one outgoing link
                                    // of LINK_TYPE 1. Two or more add message 133.
                                    if (oWorkFlowDesignMaster.wfStageLinkDetails.Where(x => x.SOURCE_STAGE_ID.Value == oWorkFlowDesignMaster.wfStageDetails[iStageCnt].STAGE_ID.Value && x.LINK_TYPE == 1).Count() > 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 133, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }
                                }



                                // Applies to every stage regardless of type or IS_COND. A null or
                                // empty ACCEPTED_TEXT adds message 359.
                                if (oWorkFlowDesignMaster.wfStageDetails[iStageCnt].ACCEPTED_TEXT == null || oWorkFlowDesignMaster.wfStageDetails[iStageCnt].ACCEPTED_TEXT.Length < 1) { isValidate2 = false; moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 359, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure); }

                                // The only place the index advances. Every path through the body
                                // reaches this line, so the loop ends after the last stage.
                                iStageCnt++;
                            }
                        }
                    }
                    // isValidate1 can be false here only after duplicate names, which gives
                    // Failure. Otherwise the second-tier flag picks Success or RecordNotFound.
                    if (isValidate1)
                    {
                        if (isValidate2) { return Wrench_Shared.CEnumerator.ReturnCode.Success; }
                        else { return  Wrench_Shared.CEnumerator.ReturnCode.RecordNotFound; }
                    }
                    else
                    { return Wrench_Shared.CEnumerator.ReturnCode.Failure; }
                   
                }
            }
            catch (Exception ex)
            {
                // Any exception, including those from .Value above, becomes one
                // message carrying ex.Message. rcode stays Failure.
                duplicateStages = new List<string>();
                duplicateStages.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTERS, 1, duplicateStages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.Failure);

            }
            finally
            {
                // finally also runs after the returns inside the try, so the OUT diagnosis is
                // logged on every exit, including after an exception.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                duplicateStages = null;

            }

            // This line is reached only after the too-few-stages path or after the catch block,
            // and in both cases it returns Failure.
            return rcode;
        }
    }
}
