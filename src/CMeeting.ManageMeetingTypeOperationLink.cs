/*
 * Validates and applies a batch of links between a meeting type, a meeting operation and a mail
 * template. Each entry's OPERATION_ID marks it as a delete or a create, and entries with any other
 * value are ignored. ManageMeetingTypeOperationLink runs ValidateManageMeetingTypeOperationLink
 * first and stops if it fails. It then builds delete statements followed by insert statements and
 * runs them together in one ExecuteSQL call. Both methods report problems by adding failure
 * messages to the shared moBaton.Messages and returning a ReturnCode rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Contact_Constants = Wrench_Shared.CEnumerator.Contact;
using Wrench_DataContract.Meeting;
using static Wrench_Shared.CEnumerator;
using Microsoft.Exchange.WebServices.Data;
using System.DirectoryServices;
using System.Web.Services.Description;
using Wrench_DataContract.Mail;
using System.Net.Mail;
using System.ComponentModel.DataAnnotations;
using System.Web;


namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Checks the create entries of a batch before any SQL is run. Several failures can be
        /// reported in one call because the loop keeps going after a problem. The row-count checks,
        /// though, return at the first mismatch. Delete entries are only used to excuse a create
        /// that would otherwise clash with a link already stored.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageMeetingTypeOperationLink(List<MeetingTypeMailOperationlink> oLiMeetingTypeMailOperationlink)
        {
            // Starts as Failure, so every early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int lngCount;
            List<string> liErrorMessages = null;
            DataSet oDataSet = null;
            List<string> oLiErrorMessages = null;
            List<string> oLiSQL = null;
            DataSet oNewMeetingTypeData = null;
            List<MeetingTypeMailOperationlink> liCreateMeetingTypeMailOperationlink = new List<MeetingTypeMailOperationlink>();
            // Cleared by any duplicate or invalid-operation finding. Only a true value at the end
            // turns the result into Success.
            bool blnRowsFound = true;
            List<int> liMeetingType = new List<int>();
            List<int> liMeetingTemplate = new List<int>();
            // Output slot for GetFieldValue. A value above zero is read as a link already stored
            // for the looked-up pair.
            int lngValue = -1;
            // Makes sure the duplicate message is added at most once, whether the duplicate is
            // found inside the request or against the database.
            bool isDuplicateInAPIResult = false;
            try
            {
                // Logs the function start. The finally block logs the matching end on every exit
                // path, early returns included.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                CDBManager oDBManager = new CDBManager(ref moBaton);

                if (oLiMeetingTypeMailOperationlink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MISSING_DATA), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                    return lReturnCode;
                }

                // Only CreateNewMeeting entries are validated here. A batch holding only deletes
                // skips the whole block and returns Success.
                liCreateMeetingTypeMailOperationlink = oLiMeetingTypeMailOperationlink.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateNewMeeting).ToList();
                if (liCreateMeetingTypeMailOperationlink != null && liCreateMeetingTypeMailOperationlink.Count > 0)
                {
                    // Counts entries that are unique on template, meeting operation and meeting
                    // type. For example, three entries where two share all three ids give 2
                    // distinct against a count of 3, which is reported as a duplicate.
                    if (liCreateMeetingTypeMailOperationlink.Select(x => new { x.MEETING_TEMPLATE_ID, x.MEETING_OPERATION_ID, x.MEETING_TYPE_ID }).Distinct().Count() != liCreateMeetingTypeMailOperationlink.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_TEMPLATE_TYPE_DUPLICATE_FOUND), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                        blnRowsFound = false;
                        isDuplicateInAPIResult = true;
                    }

                    for (lngCount = 0; lngCount < liCreateMeetingTypeMailOperationlink.Count; lngCount++)
                    {
                        // check if same meeting type and operation already in db
                        oNewMeetingTypeData = new DataSet();
                        CSQLManager.MakeParm(ref oNewMeetingTypeData, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, liCreateMeetingTypeMailOperationlink[lngCount].MEETING_TYPE_ID.ToString());
                        CSQLManager.MakeParm(ref oNewMeetingTypeData, "MEETING_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, liCreateMeetingTypeMailOperationlink[lngCount].MEETING_OPERATION_ID.ToString());
                        // Looks up the stored MAIL_TEMPLATE_ID for this meeting type and meeting
                        // operation pair. The template id is not part of the lookup, so any stored
                        // template for the pair counts as a clash.
                        oDBManager.GetFieldValue("MEETING_TYPE_MAIL_OPERATION_LINK", "MAIL_TEMPLATE_ID", ref lngValue, oNewMeetingTypeData);
                        if (lngValue > 0)
                        {
                            // A clash with a stored row is allowed when the same request also
                            // deletes that meeting type and meeting operation pair.
                            // ManageMeetingTypeOperationLink queues deletes before inserts, so the
                            // stored row is gone before the new one is added.
                            if (!oLiMeetingTypeMailOperationlink.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Delete && x.MEETING_TYPE_ID == liCreateMeetingTypeMailOperationlink[lngCount].MEETING_TYPE_ID && x.MEETING_OPERATION_ID == liCreateMeetingTypeMailOperationlink[lngCount].MEETING_OPERATION_ID) && !isDuplicateInAPIResult)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_TEMPLATE_TYPE_DUPLICATE_FOUND), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                                blnRowsFound = false;
                                isDuplicateInAPIResult = true;
                            }
                        }
                        // MEETING_OPERATION_ID must be a defined value of the Meeting.Operations
                        // enum. This check runs for every create entry, even after a duplicate was
                        // found.
                        if (!Enum.IsDefined(typeof(CEnumerator.Meeting.Operations), liCreateMeetingTypeMailOperationlink[lngCount].MEETING_OPERATION_ID))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMM_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_MANAGE_MEETING_INVALID_OPERATION_ID), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                            blnRowsFound = false;
                        }
                    }

                    // run query by joining meeting id and template type in one query separated by commma
                    liMeetingType = liCreateMeetingTypeMailOperationlink.Select(x => x.MEETING_TYPE_ID.Value).Distinct().ToList();
                    // Takes the distinct ids so they can be compared with row counts below. For
                    // example, meeting types 3, 3 and 5 become 3 and 5, joined as "3,5". A null id
                    // makes Nullable.Value throw, and the catch turns that into an exception
                    // message.
                    liMeetingTemplate = liCreateMeetingTypeMailOperationlink.Select(x => x.MEETING_TEMPLATE_ID.Value).Distinct().ToList();
                    oLiSQL = new List<string>();
                    oLiErrorMessages = new List<string>();
                    oLiErrorMessages.Add(string.Join(",", liMeetingType));
                    // Each query gets a single comma-joined id list as its argument.
                    // oLiErrorMessages here just carries those SQL arguments.
                    oLiSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Sqls.auiBizLogic.Meeting.aui_MeetingSQLs.sqlMC_GET_MISSING_MEETING_TYPE, oLiErrorMessages));
                    oLiErrorMessages = new List<string>();
                    oLiErrorMessages.Add(string.Join(",", liMeetingTemplate));
                    oLiSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Sqls.auiBizLogic.Meeting.aui_MeetingSQLs.sqlMC_GET_MISSING_MAIL_TEMPLATE_TYPE, oLiErrorMessages));
                    oDataSet = new DataSet();
                    // Both queries go to one GetData call. Table 0 answers the meeting-type query
                    // and table 1 answers the mail-template query, in the order they were added.
                    oDataSet = oDBManager.GetData(oLiSQL, false);
                    if (oDataSet != null)
                    {
                        // Table 0 must return exactly one row per distinct meeting type id. For
                        // example, 2 ids with 1 row returned fails with the invalid meeting type
                        // message and returns straight away.
                        if (oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count != liMeetingType.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MEETING_TYPE_INVALID), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                            return lReturnCode;
                        }
                        // Same rule for templates: table 1 must return one row per distinct
                        // template id. A mismatch returns Failure.
                        if (oDataSet.Tables.Count > 0 && oDataSet.Tables[1].Rows.Count != liMeetingTemplate.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_TEMPLATE_INVALID), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                            return lReturnCode;
                        }
                    }

                }
                // Reached only when neither row-count check returned early. Any duplicate or
                // invalid-operation finding kept this false.
                if (blnRowsFound)
                {
                    lReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception from lookups, SQL building or Nullable.Value becomes one failure
                // message holding the exception text. The result stays Failure.
                liErrorMessages = new List<string>();
                liErrorMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_EXCEPTION, liErrorMessages), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oLiErrorMessages = null;
                liErrorMessages = null;
                oLiSQL = null;
                oDataSet = null;
                oNewMeetingTypeData = null;
            }
            return lReturnCode;
        }
        /// <summary>
        /// Applies a batch once it passes validation. Deletes are queued before inserts so that a
        /// link can be replaced within one request. The result is Success only when at least one
        /// statement was queued and ExecuteSQL reports success.
        /// </summary>
        public CEnumerator.ReturnCode ManageMeetingTypeOperationLink(List<MeetingTypeMailOperationlink> oLiMeetingTypeMailOperationlink)
        {
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            List<string> liErrorMessages = null;
            List<string> oLiSQL = null;
            List<string> oLiErrorMessages = null;
            List<MeetingTypeMailOperationlink> liCreateMeetingTypeMailOperationlink = new List<MeetingTypeMailOperationlink>();
            List<MeetingTypeMailOperationlink> liCampaignOpenTypeMailOperationlink = new List<MeetingTypeMailOperationlink>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionStart);
                oDBManager = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                // This guard comes before validation, which repeats the same null check.
                if (oLiMeetingTypeMailOperationlink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MISSING_DATA), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
                    return lReturnCode;
                }

                // Validation has already added its own messages, so nothing more is reported here
                // on failure.
                if (ValidateManageMeetingTypeOperationLink(oLiMeetingTypeMailOperationlink) == CEnumerator.ReturnCode.Failure)
                {
                    return lReturnCode;
                }

                CMeeting oCMeeting = new CMeeting(ref moBaton);
                oLiSQL = new List<string>();
                // delete query with selective mail template
                liCampaignOpenTypeMailOperationlink = oLiMeetingTypeMailOperationlink.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Delete).ToList();
                if (liCampaignOpenTypeMailOperationlink != null)
                {
                    for (int i = 0; i < liCampaignOpenTypeMailOperationlink.Count; i++)
                    {
                        oLiErrorMessages = new List<string>();
                        // The delete statement is keyed on meeting type and meeting operation
                        // only. It removes the pair's link whatever template it points to.
                        oLiErrorMessages.Add(liCampaignOpenTypeMailOperationlink[i].MEETING_TYPE_ID.ToString());
                        oLiErrorMessages.Add(liCampaignOpenTypeMailOperationlink[i].MEETING_OPERATION_ID.ToString());
                        oLiSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Sqls.auiBizLogic.Meeting.aui_MeetingSQLs.sqlMC_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_DELETE, oLiErrorMessages));
                    }
                }

                // Insert query
                liCreateMeetingTypeMailOperationlink = oLiMeetingTypeMailOperationlink.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateNewMeeting).ToList();

                if (liCreateMeetingTypeMailOperationlink != null && liCreateMeetingTypeMailOperationlink.Count > 0)
                {
                    for (int i = 0; i < liCreateMeetingTypeMailOperationlink.Count; i++)
                    {
                        // Uses a new parameter DataSet for each entry, so every insert carries
                        // only its own three values.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Number, liCreateMeetingTypeMailOperationlink[i].MEETING_TYPE_ID.ToString());
                        CSQLManager.MakeParm(ref oDataSet, "MEETING_OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, liCreateMeetingTypeMailOperationlink[i].MEETING_OPERATION_ID.ToString());
                        // The entry's MEETING_TEMPLATE_ID is stored in the table's
                        // MAIL_TEMPLATE_ID column.
                        CSQLManager.MakeParm(ref oDataSet, "MAIL_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Number, liCreateMeetingTypeMailOperationlink[i].MEETING_TEMPLATE_ID.ToString());
                        // Builds the insert from the table name and the parameter set. This
                        // overload takes no SQL-bank id.
                        oLiSQL.Add(CSQLManager.GetSQL("MEETING_TYPE_MAIL_OPERATION_LINK", oDataSet));
                    }

                }

                // An empty statement list leaves the result as Failure without adding a message.
                // This happens when no entry is a delete or a create.
                if (oLiSQL.Count > 0)
                {
                    // Every delete and insert goes in one ExecuteSQL call. Whether a failure
                    // part-way rolls back the earlier statements depends on CDBManager.
                    if (oDBManager.ExecuteSQL(oLiSQL) == CEnumerator.ReturnCode.Success)
                    {
                        lReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }

            }
            catch (Exception e)
            {
                liErrorMessages = new List<string>();
                liErrorMessages.Add(e.Message);
                // Exceptions are reported with the same exception message id that validation uses.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MODULE, (int)Wrench_Messages.auiBizLogic.Meeting.aui_MeetingMessages.resMC_VALIDATE_MANAGE_MEETING_TYPE_MAIL_OPERATIONLINK_MAIL_EXCEPTION, liErrorMessages), "", -1, -1, "", 1, null, MessageType: CEnumerator.MessageType.Failure);
            }
            finally
            {
                // Logs the function end on every exit, including the null-input and
                // failed-validation returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                oDiagnostics = null;
                oDBManager = null;
                oLiSQL = null;
                liErrorMessages = null;
                oLiErrorMessages = null;
                oDataSet = null;
            }

            return lReturnCode;
        }
    }
}
