/*
 * Saves a new meeting minute and its child records. It checks the input, reserves one minutes id,
 * and builds one statement per row for the header, actionees, non-invitees, attachments and
 * escalations. All statements go to the database in a single ExecuteSQL call, and each one carries
 * the same MINUTES_ID and MEETING_ID. Only when that call reports TransactionCompleted is the id
 * written back to the input, comments handled and the operation logged. Messages and diagnostics
 * go into the shared moBaton, which each helper object receives by reference. Actionees or
 * non-invitees flagged IS_VALID 0 turn a full success into PartialTransactionCompleted.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;


    using Wrench_DataContract.Meeting;

    using Wrench_MessageBank;

    using Wrench_SQLBank;

    using Wrench_Shared;

    using Wrench_Utilities;

    using static Wrench_Shared.CEnumerator;
    using Meeting = Wrench_Shared.CEnumerator.Meeting;
    using Minute = Wrench_DataContract.Meeting.Minute;

    /// <summary>
    /// Meeting related BizLogic(s)
    /// </summary>
    public partial class CMeeting
    {
        /// <summary>
        /// CreateMinute
        /// </summary>
        /// <returns>ReturnCode</returns>
        public ReturnCode CreateMinute(Minute oCreateMinute)
        {
            // Starts as Failure and stays Failure unless ExecuteSQL reports TransactionCompleted.
            // An exception before that point or an empty statement list therefore both return
            // Failure.
            ReturnCode functionReturnValue = ReturnCode.Failure;

            // The Start diagnosis is paired with the End call in the finally block, so every exit
            // path, including the early returns below, closes it.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = null;
            CTools oTool = null;
            CMeeting oMeeting = null;

            System.Data.DataSet oDataSet = null;
            List<string> sSQL = null;
            List<string> sException = null;

            // Stays -1 until GetNextId assigns it. That one value is then used for the header and
            // every child row, so they all point to the same minute.
            int iMinutesID = -1; // ERP Reference No, Minutes Id
            // Given an initial value here but replaced with a fresh list for each attachment that
            // needs a document lookup.
            List<string> sParam = new List<string>();

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref this.moBaton);
                oTool = new CTools(ref this.moBaton);

                // A null request adds Meeting message 2 to the baton and returns Failure. Because
                // the return is inside the try block, the finally block still records the End
                // diagnosis.
                if (oCreateMinute == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 2), "", -1, -1, "", 1, null, MessageType.Exception, null);
                    return ReturnCode.Failure;
                }

                // Any result other than Success stops here, before an id is reserved or any
                // statement is built.
                if (ValidateCreateMinutes(oCreateMinute) != ReturnCode.Success)
                {
                    return ReturnCode.Failure;
                }

                oMeeting = new CMeeting(ref this.moBaton);
                // Asks for one new id from the Minutes sequence. The id is taken before any
                // statement is built because every child row below needs it.
                iMinutesID = oMeeting.GetNextId(Meeting.Identifiers.Minutes, 1);

                sSQL = new List<string>();

                // The header row is built only when MinuteHeader is present. The child loops below
                // still read MinuteHeader.MEETING_ID.
                if (oCreateMinute.MinuteHeader != null)
                {
                    oDataSet = new System.Data.DataSet();
                    // Each MakeParm call adds one column and value to oDataSet. Optional fields
                    // are added only when they have a value, so a missing TITLE, DUE_DATE and so
                    // on is left out of the generated statement entirely.
                    CSQLManager.MakeParm(ref oDataSet, "MINUTES_ID", DBManager.DataTypes.Numeric, iMinutesID.ToString(), DBManager.DBOperators.Encrypted);

                    if (oCreateMinute.MinuteHeader.MEETING_ID != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "MEETING_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.MEETING_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);
                    }

                    if (!string.IsNullOrEmpty(oCreateMinute.MinuteHeader.TITLE))
                    {
                        CSQLManager.MakeParm(ref oDataSet, "TITLE", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteHeader.TITLE.ToString(), DBManager.DBOperators.Encrypted);
                    }

                    if (!string.IsNullOrEmpty(oCreateMinute.MinuteHeader.DESCRIPTION))
                    {
                        CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteHeader.DESCRIPTION.ToString(), DBManager.DBOperators.Encrypted);
                    }

                    // DUE_DATE is nullable. Calling ToString on it gives the underlying DateTime
                    // text in the current culture's format.
                    if (oCreateMinute.MinuteHeader.DUE_DATE.HasValue)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "DUE_DATE", DBManager.DataTypes.Datetime,
                                             oCreateMinute.MinuteHeader.DUE_DATE.ToString(), DBManager.DBOperators.Encrypted);
                    }

                    if (!string.IsNullOrEmpty(oCreateMinute.MinuteHeader.REMARKS))
                    {
                        CSQLManager.MakeParm(ref oDataSet, "REMARKS", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteHeader.REMARKS.ToString(), DBManager.DBOperators.Encrypted);
                    }

                    if (oCreateMinute.MinuteHeader.PRIORITY != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "PRIORITY", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.PRIORITY.ToString(),
                                             DBManager.DBOperators.Encrypted);
                    }

                    if (oCreateMinute.MinuteHeader.REF_MINUTES_ID != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "REF_MINUTES_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.REF_MINUTES_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);
                    }

                    if (oCreateMinute.MinuteHeader.AGENDA_ID != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "AGENDA_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.AGENDA_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);
                    }

                    if (oCreateMinute.MinuteHeader.COMPLETION_TYPE != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "COMPLETION_TYPE", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.COMPLETION_TYPE.ToString(),
                                             DBManager.DBOperators.Encrypted);
                    }

                    // A new header is always given STATUS 0 and a CREATED_ON timestamp at second
                    // accuracy. CREATED_BY here is the login name as text.
                    CSQLManager.MakeParm(ref oDataSet, "STATUS", DBManager.DataTypes.Numeric,
                                         Convert.ToString(0), DBManager.DBOperators.Encrypted);

                    CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", DBManager.DataTypes.Datetime,
                                         oTool.GetDate(TimeAccuracy.Second), DBManager.DBOperators.Encrypted);
                    CSQLManager.MakeParm(ref oDataSet, "CREATED_BY", DBManager.DataTypes.Text,
                                         this.moBaton.msLoginName, DBManager.DBOperators.Encrypted);

                    // GetSQL turns the collected column set into the statement for
                    // MEETING_MINUTES, which is queued until the single ExecuteSQL call.
                    sSQL.Add(CSQLManager.GetSQL("MEETING_MINUTES", oDataSet));
                }

                // Only actionees with IS_VALID equal to 1 become rows. For example, entries
                // flagged 1, 0 and null give one row. The 0 entry is reported after execution, and
                // the null entry is skipped silently.
                if (oCreateMinute.MinuteActionee != null && oCreateMinute.MinuteActionee.Count > 0)
                {

                    for (int i = 0; i < oCreateMinute.MinuteActionee.Count; i++)
                    {

                        if (oCreateMinute.MinuteActionee[i].IS_VALID != null &&
                            oCreateMinute.MinuteActionee[i].IS_VALID == 1)
                        {
                            // A new DataSet is made for each row so that columns from the previous
                            // row do not carry over.
                            oDataSet = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "MINUTES_ID", DBManager.DataTypes.Numeric, iMinutesID.ToString(), DBManager.DBOperators.Encrypted);

                            // MEETING_ID is copied from the header without a null check, unlike
                            // the header block, which adds it only when it is set.
                            CSQLManager.MakeParm(ref oDataSet, "MEETING_ID", DBManager.DataTypes.Numeric,
                                                 oCreateMinute.MinuteHeader.MEETING_ID.ToString(),
                                                 DBManager.DBOperators.Encrypted);


                            if (!string.IsNullOrEmpty(oCreateMinute.MinuteActionee[i].ACTIONEE))
                            {
                                CSQLManager.MakeParm(ref oDataSet, "ACTIONEE", DBManager.DataTypes.Text,
                                                     oCreateMinute.MinuteActionee[i].ACTIONEE.ToString(), DBManager.DBOperators.Encrypted);
                            }

                            CSQLManager.MakeParm(ref oDataSet, "STATUS", DBManager.DataTypes.Numeric,
                                                 Convert.ToString(0), DBManager.DBOperators.Encrypted);

                            // ACTIONEE_TYPE is always added, even when ACTIONEE itself was empty
                            // and left out.
                            CSQLManager.MakeParm(ref oDataSet, "ACTIONEE_TYPE", DBManager.DataTypes.Numeric,
                                                 oCreateMinute.MinuteActionee[i].ACTIONEE_TYPE.ToString(), DBManager.DBOperators.Encrypted);

                            sSQL.Add(CSQLManager.GetSQL("MEETING_MINUTES_ACTIONEE", oDataSet));
                        }
                    }
                }

                // Non-invitees use the same IS_VALID 1 filter. Entries flagged 0 are reported
                // later with message 198.
                if (oCreateMinute.MinuteNonInvitee != null && oCreateMinute.MinuteNonInvitee.Count > 0)
                {

                    for (int i = 0; i < oCreateMinute.MinuteNonInvitee.Count; i++)
                    {
                        if (oCreateMinute.MinuteNonInvitee[i].IS_VALID != null &&
                            oCreateMinute.MinuteNonInvitee[i].IS_VALID == 1)
                        {
                            oDataSet = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "MINUTES_ID", DBManager.DataTypes.Numeric, iMinutesID.ToString(), DBManager.DBOperators.Encrypted);

                            CSQLManager.MakeParm(ref oDataSet, "MEETING_ID", DBManager.DataTypes.Numeric,
                                                 oCreateMinute.MinuteHeader.MEETING_ID.ToString(),
                                                 DBManager.DBOperators.Encrypted);

                            if (!string.IsNullOrEmpty(oCreateMinute.MinuteNonInvitee[i].LOGIN_NAME))
                            {
                                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.Text,
                                                     oCreateMinute.MinuteNonInvitee[i].LOGIN_NAME.ToString(), DBManager.DBOperators.Encrypted);
                            }

                            sSQL.Add(CSQLManager.GetSQL("MEETING_MINUTES_NON_INVITEE", oDataSet));
                        }
                    }
                }


                // Attachments are not filtered by IS_VALID, so every entry in the list produces
                // one MEETING_MINUTES_ATTACHMENTS row.
                if (oCreateMinute.MinuteAttachment != null && oCreateMinute.MinuteAttachment.Count > 0)
                {
                    CDocument oDocument = new CDocument(ref this.moBaton);

                    for (int i = 0; i < oCreateMinute.MinuteAttachment.Count; i++)
                    {
                        oDataSet = new System.Data.DataSet();

                        CSQLManager.MakeParm(ref oDataSet, "MINUTES_ID", DBManager.DataTypes.Numeric, iMinutesID.ToString(), DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "MEETING_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.MEETING_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);

                        // OBJECT_ID, OBJECT_TYPE and ATTACHMENT_TYPE are always added, stored as
                        // text regardless of their source type.
                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteAttachment[i].OBJECT_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);
                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteAttachment[i].OBJECT_TYPE.ToString(),
                                             DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "ATTACHMENT_TYPE", DBManager.DataTypes.Text,
                                             oCreateMinute.MinuteAttachment[i].ATTACHMENT_TYPE.ToString(),
                                             DBManager.DBOperators.Encrypted);
                        // When ATTACHMENT_TYPE is set and OBJECT_TYPE is 0, the attachment is
                        // looked up as a document by OBJECT_ID. Its revision and version are then
                        // copied into the attachment row.
                        if (oCreateMinute.MinuteAttachment[i].ATTACHMENT_TYPE != null &&
                            oCreateMinute.MinuteAttachment[i].OBJECT_TYPE == 0)
                        {
                            System.Data.DataSet oInputDataSet = new System.Data.DataSet();

                            sParam = new List<string>();
                            sParam.Add(oCreateMinute.MinuteAttachment[i].OBJECT_ID.ToString());

                            // Runs a Document module query with OBJECT_ID as its single parameter.
                            // It executes immediately, not as part of the queued batch.
                            oInputDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.Document, 1, sParam), false);
                            // Only the first returned row is used. If the query returns no table
                            // or no rows, INT_REV_NO and VERSION_NO are left out of the attachment
                            // row.
                            if (oInputDataSet != null && oInputDataSet.Tables.Count > 0 &&
                                oInputDataSet.Tables[0].Rows.Count > 0)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "INT_REV_NO", DBManager.DataTypes.Text,
                                                     oInputDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(),
                                                     DBManager.DBOperators.Encrypted);
                                CSQLManager.MakeParm(ref oDataSet, "VERSION_NO", DBManager.DataTypes.Text,
                                                     oInputDataSet.Tables[0].Rows[0]["VERSION_NO"].ToString(),
                                                     DBManager.DBOperators.Encrypted);
                            }
                        }

                        if (!string.IsNullOrEmpty(oCreateMinute.MinuteAttachment[i].ATTACHMENT_DESCRIPTION))
                        {
                            CSQLManager.MakeParm(ref oDataSet, "ATTACHMENT_DESCRIPTION", DBManager.DataTypes.Text,
                                                 oCreateMinute.MinuteAttachment[i].ATTACHMENT_DESCRIPTION.ToString(),
                                                 DBManager.DBOperators.Encrypted);
                        }

                        // CREATED_BY here is the numeric user id from the baton, whereas the
                        // header row stores the login name as text.
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", DBManager.DataTypes.Datetime,
                                             oTool.GetDate(TimeAccuracy.Second), DBManager.DBOperators.Encrypted);
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_BY", DBManager.DataTypes.Numeric,
                                             this.moBaton.iUserId.ToString(), DBManager.DBOperators.Encrypted);

                        sSQL.Add(CSQLManager.GetSQL("MEETING_MINUTES_ATTACHMENTS", oDataSet));
                    }
                }

                // Escalation rows are not filtered by IS_VALID. Each one reserves its own id, so
                // three escalations mean three GetNextId calls on the MinutesEscalation sequence.
                if (oCreateMinute.MinuteEscalations != null && oCreateMinute.MinuteEscalations.Count > 0)
                {
                    for (int i = 0; i < oCreateMinute.MinuteEscalations.Count; i++)
                    {
                        oDataSet = new System.Data.DataSet();

                        CSQLManager.MakeParm(ref oDataSet, "MINUTES_ESCALATION_ID", DBManager.DataTypes.Numeric,
                                             oMeeting.GetNextId(Meeting.Identifiers.MinutesEscalation, 1).ToString(), DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "MINUTES_ID", DBManager.DataTypes.Numeric, iMinutesID.ToString(), DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "MEETING_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteHeader.MEETING_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "USER_ID", DBManager.DataTypes.Numeric,
                                             oCreateMinute.MinuteEscalations[i].USER_ID.ToString(),
                                             DBManager.DBOperators.Encrypted);

                        // DURATION is passed with the Currency data type.
                        CSQLManager.MakeParm(ref oDataSet, "DURATION", DBManager.DataTypes.Currency,
                                             oCreateMinute.MinuteEscalations[i].DURATION.ToString(),
                                             DBManager.DBOperators.Encrypted);

                        // The creator of an escalation is stored as CREATED_USER_ID with the
                        // numeric user id.
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_USER_ID", DBManager.DataTypes.Numeric,
                                             this.moBaton.iUserId.ToString(), DBManager.DBOperators.Encrypted);

                        CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", DBManager.DataTypes.Datetime,
                                             oTool.GetDate(TimeAccuracy.Second), DBManager.DBOperators.Encrypted);

                        sSQL.Add(CSQLManager.GetSQL("MEETING_MINUTES_ESCALATION", oDataSet));
                    }
                }

                // The whole batch is sent only when at least one statement was built. If there is
                // no header and every actionee and non-invitee was filtered out, with no
                // attachments or escalations, nothing runs and the result stays Failure without a
                // message from this method.
                if (sSQL.Count > 0 && oDBManager.ExecuteSQL(sSQL) == ReturnCode.TransactionCompleted)
                {
                    functionReturnValue = ReturnCode.TransactionCompleted;

                    // The new id is written back into the caller's object only after success, so
                    // the caller can read the saved minute's id.
                    oCreateMinute.MinuteHeader.MINUTES_ID = iMinutesID;

                    // ManageMinutesComments receives the object after MINUTES_ID has been set on
                    // its header.
                    ManageMinutesComments(oCreateMinute);

                    oMeeting = new CMeeting();
                    // The log entry converts MEETING_ID to Int32 and uses the header DESCRIPTION
                    // in its text.
                    oMeeting = new CMeeting(ref this.moBaton);
                    oMeeting.LogOperation(Meeting.Operations.AddMinutes, Convert.ToInt32(oCreateMinute.MinuteHeader.MEETING_ID), string.Concat("Minutes '", Convert.ToString(oCreateMinute.MinuteHeader.DESCRIPTION), "' has been created."));
                }

                //Check if invalid value exist
                if (oCreateMinute.MinuteActionee != null && oCreateMinute.MinuteActionee.Count > 0)
                {
                    // This check runs whether or not the batch succeeded. Message 197 is added in
                    // either case, but the result changes only from TransactionCompleted to
                    // PartialTransactionCompleted; a Failure result stays Failure.
                    if (oCreateMinute.MinuteActionee.Exists(x => x.IS_VALID != null && x.IS_VALID == 0))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 197), "", -1, -1, "", 1, null, MessageType.Exception, null);
                        if (functionReturnValue == ReturnCode.TransactionCompleted)
                        {
                            functionReturnValue = ReturnCode.PartialTransactionCompleted;
                        }
                    }

                }


                //Check if invalid value exist
                if (oCreateMinute.MinuteNonInvitee != null && oCreateMinute.MinuteNonInvitee.Count > 0)
                {
                    // Works the same way as the actionee check, using message 198. If both lists
                    // contain invalid entries, both messages are added and the result stays
                    // PartialTransactionCompleted.
                    if (oCreateMinute.MinuteNonInvitee.Exists(x => x.IS_VALID != null && x.IS_VALID == 0))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 198), "", -1, -1, "", 1, null, MessageType.Exception, null);
                        if (functionReturnValue == ReturnCode.TransactionCompleted)
                        {
                            functionReturnValue = ReturnCode.PartialTransactionCompleted;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of Meeting message 1. If the
                // exception happens after a successful ExecuteSQL, for example during comment
                // handling or logging, the method still returns TransactionCompleted.
                sException = new List<string>();
                sException.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 1, sException), "", -1, -1, "", 1, null, MessageType.Exception, null);
            }
            finally
            {
                // Runs on every exit path, including the early null and validation returns.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);

                // Local references are cleared after the End diagnosis. functionReturnValue is
                // unaffected and is returned afterwards.
                oDiag = null;
                oDBManager = null;
                sSQL = null;
                oTool = null;
                sException = null;
                oDataSet = null;
            }

            // Returns Failure, TransactionCompleted or PartialTransactionCompleted. The null-input
            // and validation paths return Failure directly from inside the try block.
            return functionReturnValue;
        }
    }
}
