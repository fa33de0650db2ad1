/*
 * Chooses the mail template for a batch of workflow routing rows and has CMail fill in the
 * notification's subject and body. GetRoutingMessagesBulk validates INPUT_MAIN, reads OPERATION
 * and OBJECT_TYPE from its first row, and reads an optional team id and destination stage from the
 * additional-information dictionary. It then gathers the distinct positive ROUTING_ID values and
 * the distinct OBJECT_ID values of all rows. A switch on operation and object type (MM, MT or ST)
 * fills a MailHeader with OPERATION_ID, SUB_OPERATION_ID, content type and extra entries, and
 * CMail.GetDefaultMail turns that header into sSubject and sMessage through its ref parameters.
 * Exceptions are caught and their messages added to moBaton.Messages, the baton every helper here
 * is built on, so the call returns RC.Failed instead of RC.Done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;

using Newtonsoft.Json;

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Radar;

using Wrench_DataContract.Mail;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using RC = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region =========== GetRoutingMessagesBulk ===========
        /// <summary>
        /// Build the routing notification subject and body for the given operation and object type
        /// </summary>
        /// <param name="oDsSchema">User passes a Dataset in the following schema:<br/>
        /// Table: INPUT_MAIN<br/>
        /// Column(string): OPERATION<br/>
        /// Column(string): OBJECT_TYPE<br/>
        /// Column(int): OBJECT_ID<br/>
        /// Column(int): ROUTING_ID</param>
        /// <param name="sSubject">Email message subject line</param>
        /// <param name="sMessage">Email message body</param>
        /// <param name="addtionalInfo">The optional inforamtion, user passes a dictionary in the following schema:<br/>
        /// WF_TEAM_ID - optional. 1: OSD Team, 2: STP Team<br/>
        /// SOURCE_STAGE_ID - optional, source stage id<br/>
        /// DESTINATION_STAGE_ID - optional, destination stage id<br/>
        /// </param>
        /// <returns>1 if success, else -1</returns>
        public RC GetRoutingMessagesBulk(ref DataSet oDsSchema, ref string sSubject,
            ref string sMessage, Dictionary<string, List<string>> addtionalInfo = null)
        {
            // The diagnostics object and the mail object both receive moBaton by reference, so
            // they act on the same baton as this method. Messages they add therefore reach the
            // same Messages list the catch block writes to.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // CMail is the only helper whose work reaches the outputs. Its GetDefaultMail writes
            // the subject and body back through the two ref strings.
            CMail oMail = new CMail(ref moBaton);

            // The result starts as Failed, so both the early return after failed validation and
            // any exception leave the caller with RC.Failed. Only the assignment after the switch
            // turns it into RC.Done.
            RC iRC = RC.Failed;
            CTools oTools;
            CUtility oUtility;
            // Both codes come from the first INPUT_MAIN row only. OPERATION and OBJECT_TYPE in
            // later rows are never compared, so the whole batch is treated as one operation on one
            // object type.
            int iOperationC;
            int iObjectTypeC;
            // A fresh header is built inside each matching branch. When the operation or object
            // type matches no branch, it stays null and GetDefaultMail is not called at all.
            MailHeader mailHeader = null;
            // This list is built from ROUTING_ID values further down. It is passed as the header's
            // OBJECT_ID in every case except SendoutTask (0), which uses the OBJECT_ID column
            // values instead.
            List<int> lstObjectId = new List<int>();
            // -1 means no team was given. Every "iWFTeamId == 1" test below then takes the
            // non-team-1 template id.
            int? iWFTeamId = -1;

            // This list is built from the OBJECT_ID column of every row. SendoutTask (0) sends it
            // as the header's OBJECT_ID, cases 1 to 4, 17 and 18 send it as SUB_OBJECT_ID, and
            // case 9 does not send it.
            List<int> lstSubObjectId = new List<int>();
            // -1 means no destination stage was given. In ReceiveTask for team 1, -1 falls through
            // to the 120/121 sub-operation.
            int? iDestStageId = -1;

            // Everything from validation to the template call sits inside this try block. Any
            // exception thrown by parsing, by a DataRow field read or by the mail call therefore
            // ends in the catch block below.
            try
            {
                // The entry diagnosis is recorded before validation. Because the exit diagnosis is
                // in the finally block, every call logs both, even one that fails validation.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Validation runs before any row access, so Rows[0] below relies on it to reject
                // an empty INPUT_MAIN.
                if (ValidateDataRoutingMessagesBulk(oDsSchema) == RC.Failed)
                    return iRC;
                oTools = new CTools(ref moBaton);

                // A non-numeric OPERATION parses to 0 and is handled as SendoutTask. The same
                // applies to OBJECT_TYPE, which then matches no object-type branch.
                int.TryParse(oDsSchema.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out iOperationC);
                oUtility = new CUtility(ref moBaton);

                #region =========== Process AdditionalInformation ===========
                // When this dictionary is non-empty, all three keys must be present, because the
                // indexer throws KeyNotFoundException for a missing key. A null list or an empty
                // list under a key is accepted and leaves the default of -1.
                if (addtionalInfo != null && addtionalInfo.Count > 0)
                {
                    // addtionalInfo Contains Key: WF_TEAM_ID
                    if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                        // Only the first value of each list is used; int.Parse throws on a
                        // non-numeric entry, the catch block records the message and the method
                        // returns RC.Failed.
                        iWFTeamId = addtionalInfo["WF_TEAM_ID"].ConvertAll<int>(int.Parse).FirstOrDefault();
                    }
                    // Contains key: DESTINATION_STAGE_ID
                    if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                        // ConvertAll parses every entry before FirstOrDefault picks the first one.
                        // A list such as ["2", "x"] therefore still throws, even though only 2
                        // would be used.
                        iDestStageId = addtionalInfo["DESTINATION_STAGE_ID"].ConvertAll<int>(int.Parse).FirstOrDefault();
                    }
                    // Contains key: SOURCE_STAGE_ID
                    // check iSrcStageId - not in use so no validation
                    if (addtionalInfo["SOURCE_STAGE_ID"] != null && addtionalInfo["SOURCE_STAGE_ID"].Count > 0)
                    {
                        // The parsed value is not used further, but a non-numeric entry still
                        // throws and fails the whole call.
                        int iSrcStageId = addtionalInfo["SOURCE_STAGE_ID"].ConvertAll<int>(int.Parse).FirstOrDefault();
                    }
                }
                else
                {
                    // This replacement gives the switch a dictionary whose three keys always
                    // exist. The indexer lookups below then find a null list instead of throwing.
                    // The parameter is not passed by ref, so the caller's own dictionary, whether
                    // null or empty, is left as it was.
                    addtionalInfo = new Dictionary<string, List<string>>()
                    {
                        { "WF_TEAM_ID", null },
                        { "DESTINATION_STAGE_ID", null },
                        { "SOURCE_STAGE_ID", null }
                    };
                }
                #endregion

                CDBManager db = new CDBManager(ref moBaton);

                lstObjectId = new List<int>();
                // From here on, the switch compares this code with the integer values of
                // WorkflowTrackingWrenchObjectType MM, MT and ST. Any other value selects no
                // branch within a case.
                int.TryParse(oDsSchema.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectTypeC);
                // Operation 0 leaves lstObjectId empty, so SendoutTask headers carry the OBJECT_ID
                // column values instead of routing ids. Rows with ROUTING_ID of 0 or less are
                // dropped, and duplicates collapse. For example, routing ids 5, 5, 0 and 7 give
                // [5, 7].
                if (iOperationC != 0) {
                    // Field<int> throws if ROUTING_ID is DBNull or is not typed as int, so the
                    // column must be an int column with no nulls.
                    lstObjectId = oDsSchema.Tables["INPUT_MAIN"].AsEnumerable()
                        .Where(row => row.Field<int>("ROUTING_ID") > 0)
                        .Select(row => row.Field<int>("ROUTING_ID"))
                        .Distinct().ToList();
                }

                // Unlike the routing ids, the object ids are kept whatever the operation and
                // whatever their sign. For example, a single row with OBJECT_ID 0 yields [0].
                lstSubObjectId = new List<int>();
                // Every row contributes its OBJECT_ID, with duplicates removed and first-seen
                // order kept. For example, 3, 3 and 9 give [3, 9]. A DBNull value throws here.
                lstSubObjectId = oDsSchema.Tables["INPUT_MAIN"].AsEnumerable()
                    .Select(row => row.Field<int>("OBJECT_ID"))
                    .Distinct().ToList();


                // The operation and object type together select the template through OPERATION_ID
                // and SUB_OPERATION_ID. An operation with no case, or an object type other than
                // MM, MT or ST, leaves sSubject and sMessage unchanged and still returns RC.Done.
                switch (iOperationC) {
                    #region  ========= SendoutTask | 14/28
                    // Send-out uses operation 28 for team 1 and 14 otherwise. The sub-operations
                    // are 102/35 for MM, 103/36 for MT and 60/57 for ST. For example, team 2 with
                    // MT gives 14/36. This case sets neither SUB_OBJECT_ID nor the header's
                    // OBJECT_TYPE property; the object type travels only inside
                    // ADDITIONAL_INFORMATION.
                    case 0:
                        {
                            // New: 35 - Workstream created and sent out.
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstSubObjectId;
                                // iWFTeamId holds a value on every path, either -1 or the first
                                // parsed entry, so this lifted comparison on the nullable int is
                                // never a comparison with null.
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 102 : 35;
                                // Every case except 9 asks for HTML content. Case 9 is the only
                                // one that requests plain text.
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                // The object type is sent again as a one-element text list under
                                // OBJECT_TYPE. For example, if MM's integer value were 1, the list
                                // would be ["1"].
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                // This branch is reached only when addtionalInfo is non-null.
                                // Unlike the other cases, it copies the key's list even when that
                                // list is null or empty.
                                if (addtionalInfo.Keys.Contains("DESTINATION_STAGE_ID")) {
                                    // When the caller gave no dictionary, the replacement built
                                    // above holds a null list under this key. In that case the
                                    // header receives a DESTINATION_STAGE_ID entry whose value is
                                    // null.
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // Whatever this call returns, the method goes on to set RC.Done.
                                // Only an exception escaping it changes the result to Failed.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                // For MT the send-out ids are 28/103 for team 1 and 14/36 for any
                                // other team value, including the default of -1.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstSubObjectId;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 103 : 36;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo.Keys.Contains("DESTINATION_STAGE_ID")) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                // For ST the send-out ids are 28/60 for team 1 and 14/57
                                // otherwise. As in the MM and MT branches, the destination stage
                                // is copied but does not change the ids.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstSubObjectId;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 60 : 57;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo.Keys.Contains("DESTINATION_STAGE_ID")) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }

                            // Each case ends with break after at most one of its three object-type
                            // branches has run, so at most one header is built and sent to
                            // GetDefaultMail per call.
                            break;
                        }
                    #endregion

                    #region  ========= ReceiveTask | 14/38
                    // The receive case sets OBJECT_ID to the routing ids, SUB_OBJECT_ID to the
                    // object ids and OBJECT_TYPE to the parsed code. For example, rows with
                    // ROUTING_ID 5, 5, 7 and OBJECT_ID 3, 4, 9 give OBJECT_ID [5, 7] and
                    // SUB_OBJECT_ID [3, 4, 9].
                    case 1:
                        {
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                // Traced for team 1 with destination stage 3: this line picks 104,
                                // and the check below replaces it with 120. For team 2 with
                                // destination stage 1 it picks 39, and the stage is not consulted.
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 104 : 39;
                                // For team 1, the destination stage overrides the sub-operation
                                // chosen on the previous line. Stages 1 and 2 keep 104, and any
                                // other stage, including -1, uses 120.
                                if (iWFTeamId == 1) {
                                    if (iDestStageId == 1 || iDestStageId == 2) {
                                        mailHeader.SUB_OPERATION_ID = 104;
                                    }
                                    else {
                                        mailHeader.SUB_OPERATION_ID = 120;
                                    }
                                }
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                // The list is passed by reference, so the header shares it with
                                // the caller's dictionary.
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    // Only a non-empty list is forwarded, so the replacement
                                    // dictionary's null entry adds nothing here. This is unlike
                                    // the SendoutTask branches, which copy the entry regardless.
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                // For MT the ids are 28/105 or 28/121 for team 1, depending on the
                                // destination stage, and 14/40 for any other team.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 105 : 40;
                                // This follows the same stage rule as MM: stages 1 and 2 keep 105,
                                // and any other stage uses 121.
                                if (iWFTeamId == 1) {
                                    if (iDestStageId == 1 || iDestStageId == 2) {
                                        mailHeader.SUB_OPERATION_ID = 105;
                                    }
                                    else {
                                        mailHeader.SUB_OPERATION_ID = 121;
                                    }
                                }
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                // For ST the ids are 28/61 for team 1 and 14/58 otherwise. Unlike
                                // MM and MT, no destination-stage check follows, so team 1 always
                                // gets 61 here.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 28 : 14;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 61 : 58;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }

                            break;
                        }
                    #endregion ========= ReceiveTask | 15/38

                    #region  ========= Track | 15/37
                    // Track always uses operation 15, with sub-operation 37 for MM, 38 for MT and
                    // 63 for ST. The team id does not affect these ids.
                    case 2:
                        {
                            //
                            // iDestStageId is not relevant for Track, if no Dest Stage Id pass lstRoutingIds as is
                            // 

                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                // Track and the later cases also set SUB_OBJECT_ID and
                                // OBJECT_TYPE, in the same way as ReceiveTask.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OPERATION_ID = 15;
                                mailHeader.SUB_OPERATION_ID = 37;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // The team id is sent as text. When no team was given, this is
                                // "-1".
                                mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                // This header carries OBJECT_TYPE, DESTINATION_STAGE_ID when a
                                // non-empty stage list was given, and WF_TEAM_ID, in that order.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OPERATION_ID = 15;
                                mailHeader.SUB_OPERATION_ID = 38;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // As in the MM branch, a call without a team sends ["-1"] here
                                // rather than omitting the key.
                                mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OPERATION_ID = 15;
                                mailHeader.SUB_OPERATION_ID = 63;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // Unlike MM and MT, the ST Track header carries no WF_TEAM_ID
                                // entry.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            break;
                        }
                    #endregion

                    #region  ========= Claim | 64/45/46/70
                    // Claim uses fixed template ids with no team dependency.
                    case 3:
                        {
                            // MM claims map to 64/45. The MT and ST branches below differ only in
                            // sub-operation, using 46 and 70.
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 64;
                                mailHeader.SUB_OPERATION_ID = 45;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // Claim headers carry no WF_TEAM_ID entry. Only OBJECT_TYPE and,
                                // when a non-empty list was given, DESTINATION_STAGE_ID reach the
                                // template call.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 64;
                                mailHeader.SUB_OPERATION_ID = 46;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 64;
                                mailHeader.SUB_OPERATION_ID = 70;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            break;
                        }
                    #endregion

                    #region  ========= Action | 21/22/47/48/59/62
                    // Action is the only case in which the team changes OPERATION_ID itself,
                    // choosing between 21 and 22. The other team-dependent cases, SendoutTask and
                    // ReceiveTask, switch only between 28 and 14.
                    case 4:
                        {
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                // The team selects both the operation and the sub-operation: team
                                // 1 gets 21/106, and any other value gets 22/47.
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 21 : 22;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 106 : 47;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // The parsed team id is sent as text. For example, a caller list
                                // ["1", "2"] sends ["1"], and no list sends ["-1"].
                                mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 21 : 22;
                                // MT actions use 21/107 for team 1 and 22/48 for any other team
                                // value.
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 107 : 48;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                // ST actions use 21/62 for team 1 and 22/59 otherwise. The Action
                                // case is the only one where the ST branch also forwards
                                // WF_TEAM_ID, matching its MM and MT branches.
                                mailHeader.OPERATION_ID = iWFTeamId == 1 ? 21 : 22;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 62 : 59; // 62 is an extra option not used now
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", new List<string>() { iWFTeamId.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }

                            break;
                        }
                    #endregion

                    #region  ========= Send_Back | 65/96/97/98/99/100/101
                    // Cases 5 to 8 build nothing. The outputs stay as passed in, and the method
                    // returns RC.Done.
                    case 5:
                        {

                            // A Send_Back operation (5) leaves sSubject and sMessage exactly as
                            // the caller passed them in.
                            break;
                        }
                    #endregion

                    #region ========= Patch_DOI | 67/42/43/44
                    case 6:
                        {
                            break;
                        }
                    #endregion

                    #region ========= Patch_DOI | 88/42/43/44
                    case 7:
                        {
                            break;
                        }
                    #endregion

                    #region ========= Patch_DOI | 90/42/43/44
                    case 8:
                        {
                            break;
                        }
                    #endregion

                    #region  ========= SendoutTask | 65/96/98/100/101
                    // Operation 9 uses plain-text content and, unlike the other cases, adds no
                    // DESTINATION_STAGE_ID. It uses lstObjectId, which holds the distinct positive
                    // ROUTING_ID values.
                    case 9:
                        {
                            // New: Sent from new workstream created or imported.
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                // The re-send case fixes OPERATION_ID at 65 and uses
                                // sub-operations 99/96 for MM, 100/97 for MT and 101/98 for ST,
                                // each choosing on team 1 versus any other team. The header has no
                                // SUB_OBJECT_ID, so the OBJECT_ID column values are not sent.
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 65;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 99 : 96;
                                // Only this case asks for plain text, so a template chosen here
                                // receives ContentType_Plain_Text.
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Plain_Text;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                // The only extra entry is OBJECT_TYPE. Neither the destination
                                // stage nor the team id is forwarded from case 9.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT)
                            {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 65;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 100 : 97;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Plain_Text;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST)
                            {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 65;
                                mailHeader.SUB_OPERATION_ID = iWFTeamId == 1 ? 101 : 98;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Plain_Text;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }

                            break;
                        }
                    #endregion


                    #region ======== 17/Resume ========
                    // Resume fixes OPERATION_ID at 14 and uses sub-operations 124, 125 and 126 for
                    // MM, MT and ST. The team id does not change these ids.
                    case 17:
                        {
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 124;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                // The caller's raw WF_TEAM_ID list is forwarded here, not the
                                // parsed iWFTeamId.
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    // Every entry of the raw list is forwarded. A caller list
                                    // ["1", "2"] sends both values, while the parsed iWFTeamId is
                                    // 1. With no team given, the key is left out entirely, whereas
                                    // Track sends ["-1"].
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 125;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    // As for MM, WF_TEAM_ID appears only when the caller supplied
                                    // a non-empty list.
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 126;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    // The ST Resume branch forwards the same two optional entries
                                    // as MM and MT, so the three branches differ only in
                                    // sub-operation.
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            break;
                        }
                    #endregion

                    #region =========== On Hold | 25 | opid_change/subopid_change | Object_id, object_type, opid, subopid, content_type, wf_team_id
                    // On Hold uses fixed operation 14 with sub-operations 127 to 129, independent
                    // of the team.
                    case 18:
                        {
                            // On Hold forwards the same optional DESTINATION_STAGE_ID and raw
                            // WF_TEAM_ID lists as Resume. Only the sub-operation number tells the
                            // two cases apart.
                            if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MM) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 127;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                // For MM the template is 14/127. The MT and ST branches below use
                                // 128 and 129.
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.MT) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 128;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            else if (iObjectTypeC == (int)Wrench_DataContract.Mail.WorkflowTrackingWrenchObjectType.ST) {
                                mailHeader = new Wrench_DataContract.Mail.MailHeader();
                                mailHeader.OBJECT_ID = lstObjectId;
                                mailHeader.SUB_OBJECT_ID = lstSubObjectId;
                                mailHeader.OBJECT_TYPE = iObjectTypeC;
                                mailHeader.OPERATION_ID = 14;
                                mailHeader.SUB_OPERATION_ID = 129;
                                mailHeader.CONTENT_TYPE = (int)MessageContentType.ContentType_Html;
                                mailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                mailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeC.ToString() });
                                if (addtionalInfo["DESTINATION_STAGE_ID"] != null && addtionalInfo["DESTINATION_STAGE_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", addtionalInfo["DESTINATION_STAGE_ID"]);
                                }
                                if (addtionalInfo["WF_TEAM_ID"] != null && addtionalInfo["WF_TEAM_ID"].Count > 0) {
                                    mailHeader.ADDITIONAL_INFORMATION.Add("WF_TEAM_ID", addtionalInfo["WF_TEAM_ID"]);
                                }
                                oMail.GetDefaultMail(mailHeader, ref sSubject, ref sMessage);
                            }
                            // Operation codes with no case, such as 10 to 16 or anything above 18,
                            // skip the switch and still reach RC.Done with the outputs untouched.
                            break;
                        }
                    #endregion


                }

                // Done is set only when the switch finishes without throwing, whether or not a
                // template was applied.
                iRC = RC.Done;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. The message goes to moBaton.Messages and the caller
                // sees RC.Failed.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early return after failed
                // validation.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oTools = new CTools(ref moBaton);
                // Clearing these references ends the method's use of the helpers. It does not
                // affect iRC, which has already been decided by this point.
                oDiag = null;
                oMail = null;
            }

            // The value returned is RC.Done when the switch completed, whether or not a template
            // was applied. It is RC.Failed after failed validation or a caught exception.
            return iRC;
        }

        #endregion GetRoutingMessages

    }
}
