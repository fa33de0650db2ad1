/*
 * Checks a request to change the attachments of a set of meeting minutes and reports every rule it
 * breaks, without changing any data. Entries are split by OPERATION_ID: those with 26 go through
 * the existing-attachment checks and those with 25 through the new-attachment checks. Each check
 * runs SQL texts from CSQLManager through a CDBManager, and each failure adds a message to
 * moBaton.Messages and clears a shared success flag. Checking carries on after a failure, so the
 * caller gets all messages from one call. Diagnostics are logged on entry and again in finally on
 * every exit path.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Wrench_DataContract.Document;
    using Wrench_DataContract.Meeting;
    using Wrench_FileManager;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    using static Wrench_Shared.CEnumerator;
    using static Wrench_Shared.CEnumerator.DBManager;

    /// <summary>
    /// This Class will provide the functionality to
    /// Meeting All Business Logic Functionalities..
    /// </summary>
    public partial class CMeeting
    {


        /// <summary>
        /// Returns Success only when no check has failed, and Error otherwise. On Error the reasons
        /// are left in moBaton.Messages for the caller to read. A null request adds one message and
        /// returns at once.
        /// </summary>
        public CEnumerator.ReturnCode ValidateMinutesAttachment(Wrench_DataContract.Meeting.Minute oMinuteAttachment)
        {
            // Created before the try block so that the finally block can always log the method
            // exit.
            CDiagnostics cdiagnostic = new CDiagnostics(ref this.moBaton);
            // Starts as Error, so the early return and the catch path both report failure. Only
            // the end of the try block can change it to Success.
            CEnumerator.ReturnCode lrc = CEnumerator.ReturnCode.Error;
            CDBManager loBC = null;
            DataSet ldsParams = null;
            List<string> MsgParam = null;
            List<string> oElem = null;
            List<string> sqllist = null;
            // Starts true and is only ever set to false. Later checks still run after one fails,
            // so their messages are gathered in the same call.
            bool lbSuccess = true;
            DataSet loMinutesInfo = null;
            // Keeps the value -1 when no minutes row is read or MINUTES_STATUS does not parse.
            int liMeetingMinutesStatus = -1;
            DataSet loAttendees = null;
            // Stays -1 when MINUTES_ID is null or its text is not an integer, and the queries
            // below then receive "-1" as the minutes id.
            int liMINUTES_ID = -1;
            string lsDesc = string.Empty;
            DataSet loMinAttach = null;
            DataSet ldsEXistFileCount = null;
            string sObjectId = string.Empty;
            string sDocId = string.Empty;
            string sActionItemId = string.Empty;
            // Tells which result table of the batched lookup holds the action-item rows. It is 0
            // when no id query was added, 1 when one was added, and 2 when both were. Example:
            // document ids and action-item ids both present gives 1 and then 2; only action-item
            // ids gives 1.
            int liAttachments = 0;
            SubObject objSubObj = new SubObject();
            List<SubObject> lstSubObj = new List<SubObject>();
            List<MinuteAttachment> lstEmailExist = null;
            List<MinuteAttachment> lstNewDoc = null;
            DataSet ldsStatus = null;

            try
            {
                cdiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);
                loBC = new CDBManager(ref this.moBaton);
                CDocument loCommon = new CDocument(ref moBaton);

                // This check comes before any use of MinuteHeader or MinuteAttachment.
                if (oMinuteAttachment == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 2), "");
                    return lrc;
                }

                // The id is read through its text and TryParse, so a value that is not numeric
                // leaves liMINUTES_ID at -1 instead of throwing.
                if (oMinuteAttachment.MinuteHeader.MINUTES_ID != null)
                {
                    if (oMinuteAttachment.MinuteHeader.MINUTES_ID != null)
                    {
                        if (oMinuteAttachment.MinuteHeader.MINUTES_ID != null)
                            int.TryParse(oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString(), out liMINUTES_ID);
                    }
                }

                lstEmailExist = new List<MinuteAttachment>();
                lstNewDoc = new List<MinuteAttachment>();

                // Entries whose OPERATION_ID is neither 26 nor 25 fall into neither list and are
                // not checked.
                lstEmailExist = oMinuteAttachment.MinuteAttachment.Where(x => x.OPERATION_ID == 26).ToList();
                lstNewDoc = oMinuteAttachment.MinuteAttachment.Where(x => x.OPERATION_ID == 25).ToList();

                /* Work On Attachment Exists */
                if (lstEmailExist != null && lstEmailExist.Count > 0)
                {
                    MsgParam = new List<string>();
                    MsgParam.Add(liMINUTES_ID.ToString());
                    // Query 23 returns the minutes row; only MINUTES_STATUS from its first row is
                    // used here. When no row comes back, message 26 is recorded and the status
                    // stays -1.
                    loMinutesInfo = loBC.GetData(CSQLManager.GetSQL(Modules.MINUTES, 23, MsgParam), false);
                    if (loMinutesInfo != null && loMinutesInfo.Tables.Count > 0 && loMinutesInfo.Tables[0].Rows.Count > 0)
                        int.TryParse(loMinutesInfo.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out liMeetingMinutesStatus);
                    else
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 26), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value);
                        lbSuccess = false;
                    }

                    // Finalised and Closed minutes reject changes to existing attachments, each
                    // with its own message. lsDesc is still empty at this point, so these messages
                    // carry no description.
                    if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eFinalised)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 194), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                        lbSuccess = false;
                    }
                    else if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eClosed)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 195), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                        lbSuccess = false;
                    }

                    // Builds six values for query 92. They are the minutes id, the comma-joined
                    // document ids, the DOCUMENT module code, the comma-joined ids of NONE-typed
                    // entries, the NONE module code and the current user id. Example: document
                    // entries 7 and 9 and no NONE entries give "7,9" in the second place and "-1"
                    // in the fourth.
                    MsgParam = new List<string>();
                    MsgParam.Add(liMINUTES_ID.ToString());
                    if (lstEmailExist.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.DOCUMENT).ToList().Count > 0)
                        MsgParam.Add(String.Join(",", lstEmailExist.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.DOCUMENT).ToList().Select(x => x.OBJECT_ID)));
                    else
                        MsgParam.Add("-1");
                    MsgParam.Add(((int)CEnumerator.MODULE.DOCUMENT).ToString());
                    if (lstEmailExist.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.NONE).ToList().Count > 0)
                        MsgParam.Add(String.Join(",", lstEmailExist.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.NONE).ToList().Select(x => x.OBJECT_ID)));
                    else
                        MsgParam.Add("-1");
                    MsgParam.Add(((int)CEnumerator.MODULE.NONE).ToString());
                    MsgParam.Add(this.moBaton.iUserId.ToString());

                    ldsStatus = loBC.GetData(CSQLManager.GetSQL(Modules.MINUTES, 92, MsgParam), false);
                    // The request fails only when the first row's IS_EXISTS reads exactly "1". No
                    // rows, or any other value, lets it pass.
                    if (ldsStatus != null && ldsStatus.Tables.Count > 0 && ldsStatus.Tables[0].Rows.Count > 0 && ldsStatus.Tables[0].Rows[0]["IS_EXISTS"].ToString() == "1")
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 193), "Failed to remove attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                        lbSuccess = false;
                    }
                }
                /* End Work On Attachment Exists */


                /* Work On New Attachment */
                if (lstNewDoc != null && lstNewDoc.Count > 0)
                {
                    // oElem collects several SQL texts that run in one GetData call. The code
                    // below reads Tables[0] as the minutes row, Tables[1] as documents and
                    // Tables[liAttachments] as action items. It therefore relies on the tables
                    // coming back in the order the texts are added.
                    oElem = new List<string>();
                    sqllist = new List<string>();

                    MsgParam = new List<string>();
                    MsgParam.Add(oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString());
                    // The minutes query goes first, so its row is always at table index 0.
                    oElem.Add(CSQLManager.GetSQL(Modules.MINUTES, 23, MsgParam));

                    List<MinuteAttachment> lstNewDocEml = lstNewDoc.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.DOCUMENT).ToList();
                    if (lstNewDocEml != null && lstNewDocEml.Count > 0)
                    {
                        // The ids are joined with commas. The test that follows adds a document
                        // query only when the joined text is more than commas.
                        sDocId = String.Join(",", lstNewDocEml.Select(x => x.OBJECT_ID).ToArray());
                        if (sDocId.TrimStart(',').Length > 0)
                        {
                            MsgParam = new List<string>();
                            MsgParam.Add(sDocId);
                            oElem.Add(CSQLManager.GetSQL(Modules.DOCUMENT, 252, MsgParam));
                            liAttachments = 1;
                        }

                        // Compares the number of ids with the number of distinct ids. Example: ids
                        // 4, 4, 5 give 3 against 2, so message 439 is recorded. The duplicate ids
                        // are still included in the query text.
                        if (lstNewDocEml.Select(x => x.OBJECT_ID).ToList().Count != lstNewDocEml.Select(x => x.OBJECT_ID).Distinct().ToList().Count)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, 439), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                            lbSuccess = false;
                        }
                    }

                    List<MinuteAttachment> lstNewTAsk = lstNewDoc.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.NONE).ToList();
                    if (lstNewTAsk != null && lstNewTAsk.Count > 0)
                    {
                        sActionItemId = String.Join(",", lstNewTAsk.Where(x => x.OBJECT_TYPE == (int)CEnumerator.MODULE.NONE).Select(x => x.OBJECT_ID).ToArray());
                        if (sActionItemId.TrimStart(',').Length > 0)
                        {
                            MsgParam = new List<string>();
                            MsgParam.Add(sActionItemId);
                            oElem.Add(CSQLManager.GetSQL(Modules.DOCUMENT, 12, MsgParam));
                            // Becomes 2 when a document query is already in the batch, placing
                            // action items at table index 2; otherwise it becomes 1.
                            liAttachments = (liAttachments == 0) ? 1 : 2;
                        }

                        if (lstNewTAsk.Select(x => x.OBJECT_ID).ToList().Count != lstNewTAsk.Select(x => x.OBJECT_ID).Distinct().ToList().Count)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, 439), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                            lbSuccess = false;
                        }
                    }

                    loMinutesInfo = new DataSet();
                    loMinAttach = new DataSet();
                    // Runs the minutes, document and action-item queries in one call. The row
                    // counts and the minutes row are read from this result below.
                    loMinutesInfo = loBC.GetData(oElem, false);
                    oElem = new List<string>();
                    MsgParam = new List<string>();
                    MsgParam.Add(liMINUTES_ID.ToString());
                    // Query 91 takes the minutes id, then the action-item ids, then the document
                    // ids, with "-1" for an empty group. This order differs from the one used for
                    // query 92.
                    if (sActionItemId.Length > 0)
                    {
                        MsgParam.Add(sActionItemId);
                    }
                    else
                    {
                        MsgParam.Add("-1");
                    }
                    if (sDocId.Length > 0)
                    {
                        MsgParam.Add(sDocId);
                    }
                    else
                    {
                        MsgParam.Add("-1");
                    }
                    oElem.Add(CSQLManager.GetSQL(Modules.MINUTES, 91, MsgParam));

                    loMinAttach = loBC.GetData(oElem, false);
                    // Any row returned here fails the request. Each row becomes a SubObject with
                    // its id, type and number, and all of them go into one message 192 so the
                    // caller can list them. int.Parse throws on a non-numeric id or type, which
                    // lands in the catch block.
                    if (loMinAttach != null && loMinAttach.Tables.Count > 0 && loMinAttach.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < loMinAttach.Tables[0].Rows.Count; i++)
                        {
                            objSubObj = new SubObject();
                            objSubObj.SubObjectId = int.Parse(loMinAttach.Tables[0].Rows[i]["OBJECT_ID"].ToString());
                            objSubObj.SubObjectType = int.Parse(loMinAttach.Tables[0].Rows[i]["OBJECT_TYPE"].ToString());
                            objSubObj.SubObjectDesc = loMinAttach.Tables[0].Rows[i]["OBJECT_NO"].ToString();
                            lstSubObj.Add(objSubObj);
                        }
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 192), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, "", 1, CMsgManager.GetMessage(Modules.MINUTES, 192).Code, subObjects: lstSubObj);
                        lbSuccess = false;
                    }

                    // If fewer document rows come back than were requested, some ids do not exist.
                    // This check also applies when the lookup returns no rows at all.
                    if (sDocId.TrimStart(',').Length > 0 && loMinutesInfo != null && loMinutesInfo.Tables.Count > 0 && Convert.ToInt32(loMinutesInfo.Tables[1].Rows.Count) != lstNewDocEml.Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 14), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                        lbSuccess = false;
                    }
                    // Compares the action-item rows found with the number of action-item entries
                    // requested, duplicates included. Example: documents 7 and 9 plus action item
                    // 3 give tables minutes, documents and action items, so liAttachments is 2 and
                    // Tables[2] must have 1 row.
                    if (sActionItemId.TrimStart(',').Length > 0 && loMinutesInfo != null && loMinutesInfo.Tables.Count > liAttachments - 1 && Convert.ToInt32(loMinutesInfo.Tables[liAttachments].Rows.Count) != lstNewTAsk.Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TASK, 29), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                        lbSuccess = false;
                    }

                    /* Check on Minutes Status*/
                    if (loMinutesInfo != null && loMinutesInfo.Tables.Count > 0 && loMinutesInfo.Tables[0].Rows.Count > 0)
                    {
                        lsDesc = loMinutesInfo.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                        int.TryParse(loMinutesInfo.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out liMeetingMinutesStatus);
                        // Finalised and Closed use messages 100 and 196 here, not the 194 and 195
                        // used for existing attachments.
                        if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eFinalised)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 100), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                            lbSuccess = false;
                        }
                        else if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eClosed)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 196), "", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                            lbSuccess = false;
                        }
                        else if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eTransmitted ||
                                 liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eRetracted)
                        {
                            ldsParams = new DataSet();
                            CSQLManager.MakeParm(ref ldsParams, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, loMinutesInfo.Tables[0].Rows[0]["MEETING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref ldsParams, "USER_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CRadarEnumerator.eAttendeesType.Secretary).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref ldsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                            if (loBC.GetRowCount("MEETING_USERS", "LOGIN_NAME", ldsParams) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 103), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                                lbSuccess = false;
                            }
                        }
                        else
                        {
                            // For every other status, query 39 looks up the current login among
                            // the meeting's attendees. Any row returned lets the request pass
                            // without the status-specific checks below.
                            oElem = new List<string>();
                            oElem.Add(loMinutesInfo.Tables[0].Rows[0]["MEETING_ID"].ToString());
                            oElem.Add(this.moBaton.msLoginName);
                            loAttendees = new DataSet();
                            loAttendees = loBC.GetData(CSQLManager.GetSQL(Modules.MINUTES, 39, oElem), false);
                            if (loAttendees == null || loAttendees.Tables.Count < 1 || loAttendees.Tables[0].Rows.Count < 1)
                            {
                                // For the amended statuses, a non-attendee must be an actionee on
                                // these minutes. Guest logins are matched by
                                // sGuestAuthenticationId and others by login name. GetFieldValue
                                // writes into liMINUTES_ID by reference, and nothing after this
                                // point reads that variable.
                                if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eAmendedTransmitted ||
                                    liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eAmendedRetracted ||
                                    liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eAmendedDraft)
                                {
                                    ldsParams = new DataSet();
                                    CSQLManager.MakeParm(ref ldsParams, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ldsParams, "ACTIONEE", CEnumerator.DBManager.DataTypes.String, this.moBaton.bIsGuestLogin == true ? this.moBaton.sGuestAuthenticationId : this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                                    if (loBC.GetFieldValue<int>("MEETING_MINUTES_ACTIONEE", "MINUTES_ID", ref liMINUTES_ID, ldsParams) != CEnumerator.ReturnCode.Success)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 104), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                                        lbSuccess = false;
                                    }
                                }
                                else if (liMeetingMinutesStatus == (int)Wrench_Shared.CEnumerator.DocumentStatus.eUpdateInProgress)
                                {
                                    ldsParams = new DataSet();
                                    CSQLManager.MakeParm(ref ldsParams, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, loMinutesInfo.Tables[0].Rows[0]["MEETING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ldsParams, "USER_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CRadarEnumerator.eAttendeesType.Secretary).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref ldsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                                    if (loBC.GetRowCount("MEETING_USERS", "LOGIN_NAME", ldsParams) < 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 104), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                                        lbSuccess = false;
                                    }
                                }
                                else
                                {
                                    // For any remaining status, a non-attendee passes only when
                                    // query 57 returns at least one row for this minutes id;
                                    // otherwise message 134 is recorded.
                                    oElem = new List<string>();
                                    oElem.Add(oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString());
                                    loMinAttach = new DataSet();
                                    loMinAttach = loBC.GetData(CSQLManager.GetSQL(Modules.MINUTES, 57, oElem), false);
                                    if (loMinAttach == null || loMinAttach.Tables.Count < 1 || loMinAttach.Tables[0].Rows.Count < 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 134), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value, lsDesc);
                                        lbSuccess = false;
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        // No minutes row came back from the batched lookup, so none of the status
                        // or user checks could run.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 26), "Failed to Attachment minutes", (int)CEnumerator.MODULE.MINUTES, oMinuteAttachment.MinuteHeader.MINUTES_ID.Value);
                        lbSuccess = false;
                    }
                }
                /* End Work On New Attachment */

                if (lbSuccess)
                    lrc = CEnumerator.ReturnCode.Success;
                // Returns Success only if neither block cleared lbSuccess, including when both
                // entry lists were empty.
                return lrc;
            }
            catch (Exception ex)
            {
                // The exception text is passed into message 1, and lrc is still Error at this
                // point.
                MsgParam = new List<string>();
                MsgParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MINUTES, 1, MsgParam), "");
                return lrc;
            }
            finally
            {
                // Runs after every return, including the null-request return and the catch path,
                // so each entry log has a matching exit log.
                cdiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                cdiagnostic = null;
                loBC = null;
                MsgParam = null;
                loAttendees = null;
                lstEmailExist = null;
                ldsStatus = null;
            }
        }
    }
}
