/*
 * Applies edits to meeting minutes and deletes them by collecting SQL statements in one list and
 * passing the whole list to a single ExecuteSQL call. UpdateMinute turns the header fields into a
 * SET clause. It turns each actionee, non-invitee and escalation entry into a delete, insert or
 * update according to its OPERATION_ID. On success it handles comments, reads the description and
 * logs the change. RemoveMinute queues deletes for the minutes and their related rows, then logs
 * the removal. Both methods report problems through moBaton.Messages and return UnknownError
 * unless the batch reports Normal.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Linq;
using System.Data;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Updates MinuteHeaders
        /// </summary>
        /// <param name="oUpdateMinute">Parameter Minute</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode UpdateMinute(Wrench_DataContract.Meeting.Minute oUpdateMinute)
        {
            // The result stays UnknownError on every path except the one where the batch runs and
            // returns Normal, so early returns and caught exceptions report UnknownError unless
            // the success branch was already reached.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnknownError;
            // The diagnostics object is created outside the try so the finally block can always
            // close the trace, including after the early returns below.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oUpdateMinuteDataSet = null;
            DataSet oInviteDataSet = null;
            List<String> oMessages = null;
            List<String> asUser = null;
            List<String> sqlCommands = null;
            List<Wrench_DataContract.Meeting.MinuteActionee> oMinuteActionee = null;
            List<Wrench_DataContract.Meeting.MinuteNonInvitee> oMinuteNonInvitee = null;
            List<Wrench_DataContract.Meeting.MinuteActionee> asActioneeUsers = null;
            List<Wrench_DataContract.Meeting.MinuteNonInvitee> asNonInviteeUsers = null;
            List<Wrench_DataContract.Meeting.MinuteEscalation> oNewUserDuration = null;
            List<Wrench_DataContract.Meeting.MinuteEscalation> asDelUsers = null;
            List<Wrench_DataContract.Meeting.MinuteEscalation> asUpdateUsers = null;
            string sFilter = String.Empty;
            string sDesc = string.Empty;
            CMeeting oBizLogic = null;
            CTools oTools = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                oBizLogic = new CMeeting(ref moBaton);
                oTools = new CTools(ref moBaton);
                //Validation on MinuteHeader
                if(oUpdateMinute == null)
                {
                    // A null minute adds a required-parameter error and returns at once; no SQL is
                    // built, and the finally block still runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.Messages.REQUIRED_PARAM_NULL, null, (int)CEnumerator.MessageType.Error));
                    return eReturnCode;
                }
                // Only an UnknownError result from ValidateUpdateMinutes stops the update here;
                // any other return code lets it continue, and no message is added at this point.
                if (ValidateUpdateMinutes(oUpdateMinute) == CEnumerator.ReturnCode.UnknownError)
                {
                    return eReturnCode;
                }
                //Updating MinuteHeaders
                sqlCommands = new List<string>();
                // Each header field becomes a parameter only when it has a value, so null fields
                // stay out of the SET clause. DESCRIPTION is the one field checked with
                // IsNullOrEmpty: an empty description is skipped, while an empty TITLE or REMARKS
                // string is still included.
                oUpdateMinuteDataSet = new DataSet();
                if (oUpdateMinute.MinuteHeader.TITLE != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "TITLE", CEnumerator.DBManager.DataTypes.CHAR, oUpdateMinute.MinuteHeader.TITLE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if(!String.IsNullOrEmpty(oUpdateMinute.MinuteHeader.DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.CHAR, oUpdateMinute.MinuteHeader.DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if(oUpdateMinute.MinuteHeader.DUE_DATE != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "DUE_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oUpdateMinute.MinuteHeader.DUE_DATE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if (oUpdateMinute.MinuteHeader.REMARKS != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "REMARKS", CEnumerator.DBManager.DataTypes.CHAR, oUpdateMinute.MinuteHeader.REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if(oUpdateMinute.MinuteHeader.PRIORITY != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "PRIORITY", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.PRIORITY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if (oUpdateMinute.MinuteHeader.AGENDA_ID != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "AGENDA_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.AGENDA_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                if (oUpdateMinute.MinuteHeader.COMPLETION_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "COMPLETION_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.COMPLETION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                sFilter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oUpdateMinuteDataSet);
                asUser = new List<String>();
                asUser.Add(sFilter);
                // The template arguments are positional: the SET clause first, then MINUTES_ID.
                asUser.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                // When the header produced no SET clause, no header update is queued, and the
                // lists below can still change the minutes.
                if (sFilter.Length > 0)
                {
                    sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.UPDATE_MINUTES, asUser));
                }
                // The delete-all command is added before any escalation command this method queues
                // later, so in the list it comes ahead of the per-entry escalation deletes,
                // inserts and updates.
                if (oUpdateMinute.MinuteHeader.IS_DELETE_ALL_ESCALATIONS)
                {
                    asUser = new List<String>();
                    asUser.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                    sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_ESCALATION, asUser));
                }
                
                //Update Minute Attachment
                if ((oUpdateMinute.MinuteAttachment != null) && (oUpdateMinute.MinuteAttachment.Count > 0) && ((ManageMinutesAttachment(oUpdateMinute)) == CEnumerator.ReturnCode.UnknownError))
                {
                    // Attachments go through ManageMinutesAttachment directly rather than through
                    // the queued list, and only when that list is non-empty. An UnknownError from
                    // it returns here, before ExecuteSQL, so none of the queued commands run.
                    return eReturnCode;
                }
                ////Update Minute Actionee
                if (oUpdateMinute.MinuteActionee != null && oUpdateMinute.MinuteActionee.Count > 0)
                {
                    // Actionee entries with OPERATION_ID 9 each become two deletes keyed by
                    // MINUTES_ID and ACTIONEE: one for the actionee row and one for its
                    // assignments. Entries whose OPERATION_ID is neither 9 nor 8 produce no
                    // command.
                    oMinuteActionee = new List<Wrench_DataContract.Meeting.MinuteActionee>();
                    oMinuteActionee = oUpdateMinute.MinuteActionee.Where(x => x.OPERATION_ID == 9).ToList();
                    if (oMinuteActionee != null)
                    {
                        for (int iActionee = 0; iActionee < oMinuteActionee.Count; iActionee++)
                        {
                            asUser = new List<String>();
                            asUser.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                            asUser.Add(oMinuteActionee[iActionee].ACTIONEE.ToString());
                            sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_MINUTES_ACTIONEE, asUser));
                            sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_MINUTES_ASSIGNMENTS, asUser));
                        }
                    }

                    // Entries with OPERATION_ID 8 become new rows, queued after all the deletes
                    // above, so in the list every actionee delete for this minute comes before
                    // every actionee insert.
                    asActioneeUsers = new List<Wrench_DataContract.Meeting.MinuteActionee>();
                    asActioneeUsers = oUpdateMinute.MinuteActionee.Where(x => x.OPERATION_ID == 8).ToList();

                    if (asActioneeUsers != null)
                    {
                        for (int iActionee = 0; iActionee < asActioneeUsers.Count; iActionee++)
                        {
                            // A fresh DataSet for each entry keeps the parameters of one row from
                            // carrying into the next.
                            oInviteDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oInviteDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "MEETING_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // ACTIONEE is left out when it is null or empty, while MINUTES_ID,
                            // MEETING_ID, STATUS and ACTIONEE_TYPE are always set.
                            if (!String.IsNullOrEmpty(asActioneeUsers[iActionee].ACTIONEE))
                            {
                                CSQLManager.MakeParm(ref oInviteDataSet, "ACTIONEE", CEnumerator.DBManager.DataTypes.CHAR, asActioneeUsers[iActionee].ACTIONEE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            // Each new actionee row always starts with STATUS 0.
                            CSQLManager.MakeParm(ref oInviteDataSet, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, Convert.ToString(0), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "ACTIONEE_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, asActioneeUsers[iActionee].ACTIONEE_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                            // This GetSQL overload builds the statement for the
                            // MEETING_MINUTES_ACTIONEE table from the parameter set rather than
                            // from a numbered template.
                            sqlCommands.Add(CSQLManager.GetSQL("MEETING_MINUTES_ACTIONEE", oInviteDataSet));
                        }

                    }
                }
                ////Update Minute NonInvitee
                if (oUpdateMinute.MinuteNonInvitee != null && oUpdateMinute.MinuteNonInvitee.Count > 0)
                {
                    oMinuteNonInvitee = new List<Wrench_DataContract.Meeting.MinuteNonInvitee>();
                    // Non-invitees follow the same pattern keyed by LOGIN_NAME. OPERATION_ID 9
                    // queues one delete per entry with MINUTES_ID and LOGIN_NAME.
                    oMinuteNonInvitee = oUpdateMinute.MinuteNonInvitee.Where(x => x.OPERATION_ID == 9).ToList();
                    if (oMinuteNonInvitee != null)
                    {
                        for (int iOpIndex = 0; iOpIndex < oMinuteNonInvitee.Count; iOpIndex++)
                        {
                            asUser = new List<String>();
                            asUser.Add(oUpdateMinute.MinuteHeader.MINUTES_ID.ToString());
                            asUser.Add(oMinuteNonInvitee[iOpIndex].LOGIN_NAME.ToString());
                            sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_MINUTES_NONINVITEE, asUser));
                        }
                    }

                    asNonInviteeUsers = new List<Wrench_DataContract.Meeting.MinuteNonInvitee>();
                    // OPERATION_ID 8 queues a MEETING_MINUTES_NON_INVITEE row for each entry,
                    // placed after all the non-invitee deletes.
                    asNonInviteeUsers = oUpdateMinute.MinuteNonInvitee.Where(x => x.OPERATION_ID == 8).ToList();

                    if (asNonInviteeUsers != null)
                    {
                        for (int ioperation = 0; ioperation < asNonInviteeUsers.Count; ioperation++)
                        {
                            oInviteDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oInviteDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "MEETING_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // LOGIN_NAME is omitted when null or empty, leaving only MINUTES_ID
                            // and MEETING_ID in that row.
                            if (!String.IsNullOrEmpty(asNonInviteeUsers[ioperation].LOGIN_NAME))
                            {
                                CSQLManager.MakeParm(ref oInviteDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.CHAR, asNonInviteeUsers[ioperation].LOGIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            sqlCommands.Add(CSQLManager.GetSQL("MEETING_MINUTES_NON_INVITEE", oInviteDataSet));
                        }
                    }
                }
                ////Update Minute Escalation
                if (oUpdateMinute.MinuteEscalations != null && oUpdateMinute.MinuteEscalations.Count > 0)
                {
                    oNewUserDuration = new List<Wrench_DataContract.Meeting.MinuteEscalation>();
                    // Escalation entries with OPERATION_ID 34 are deleted by their own
                    // MINUTES_ESCALATION_ID, not by MINUTES_ID, so each one must carry the id of
                    // an escalation row.
                    oNewUserDuration = oUpdateMinute.MinuteEscalations.Where(x => x.OPERATION_ID == 34).ToList();
                    if (oNewUserDuration != null)
                    {
                        for (int inewescalation = 0; inewescalation < oNewUserDuration.Count; inewescalation++)
                        {
                            asUser = new List<String>();
                            asUser.Add(oNewUserDuration[inewescalation].MINUTES_ESCALATION_ID.ToString());
                            sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_MINUTES_ESCALATION, asUser));
                        }
                    }

                    asDelUsers = new List<Wrench_DataContract.Meeting.MinuteEscalation>();
                    // Entries with OPERATION_ID 33 become new MEETING_MINUTES_ESCALATION rows.
                    asDelUsers = oUpdateMinute.MinuteEscalations.Where(x => x.OPERATION_ID == 33).ToList();
                    if (asDelUsers != null)
                    {
                        for (int iOpIndex = 0; iOpIndex < asDelUsers.Count; iOpIndex++)
                        {
                            oInviteDataSet = new DataSet();
                            
                            // GetNextId is called once per new row with a count of 1, so each row
                            // gets its own MINUTES_ESCALATION_ID. The ids are fetched while the
                            // list is being built, before any queued command runs.
                            CSQLManager.MakeParm(ref oInviteDataSet, "MINUTES_ESCALATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oBizLogic.GetNextId(CEnumerator.Meeting.Identifiers.MEETING_MINUTES_ESCALATION, 1).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "MEETING_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, asDelUsers[iOpIndex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "DURATION", CEnumerator.DBManager.DataTypes.TIMESPAN, asDelUsers[iOpIndex].DURATION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // CREATED_USER_ID comes from the session in moBaton, not from the
                            // entry. CREATED_ON is the current time from CTools.GetDate, accurate
                            // to the second and in the US custom format.
                            CSQLManager.MakeParm(ref oInviteDataSet, "CREATED_USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref oInviteDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, false, CEnumerator.Utilities.CustomDateFormat.US), CEnumerator.DBManager.DBOperators.EQUALS);
                            sqlCommands.Add(CSQLManager.GetSQL("MEETING_MINUTES_ESCALATION", oInviteDataSet));
                        }
                    }

                    asUpdateUsers = new List<Wrench_DataContract.Meeting.MinuteEscalation>();
                    asUpdateUsers = oUpdateMinute.MinuteEscalations.Where(x => x.OPERATION_ID == 35).ToList();
                    if (asUpdateUsers != null)
                    {
                        for (int iOpIndex = 0; iOpIndex < asUpdateUsers.Count; iOpIndex++)
                        {
                            // OPERATION_ID 35 entries change only USER_ID and DURATION, and each
                            // is included only when it is not null.
                            oInviteDataSet = new DataSet();
                            if(asUpdateUsers[iOpIndex].USER_ID != null)
                            {
                                CSQLManager.MakeParm(ref oInviteDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, asUpdateUsers[iOpIndex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            if(asUpdateUsers[iOpIndex].DURATION != null)
                            {
                                CSQLManager.MakeParm(ref oInviteDataSet, "DURATION", CEnumerator.DBManager.DataTypes.TIMESPAN, asUpdateUsers[iOpIndex].DURATION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            // A new DataSet has no tables until MakeParm runs. An entry with both
                            // values null therefore fails this check and queues no update.
                            if (oInviteDataSet != null && oInviteDataSet.Tables.Count > 0 && oInviteDataSet.Tables[0].Rows.Count > 0)
                            {
                                // sFilter and asUser are reused here. The header update's SQL
                                // string was already added to the list, so overwriting these
                                // variables does not alter it. The arguments are the SET clause
                                // and then MINUTES_ESCALATION_ID.
                                sFilter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oInviteDataSet);
                                asUser = new List<String>();
                                asUser.Add(sFilter);
                                asUser.Add(asUpdateUsers[iOpIndex].MINUTES_ESCALATION_ID.ToString());
                                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.UPDATE_MINUTES_ESCALATION, asUser));
                            }
                        }
                        
                    }
                }

                //Executes SQL commands
                if (sqlCommands.Count > 0 && oDBManager.ExecuteSQL(sqlCommands) == CEnumerator.ReturnCode.Normal)
                {
                    // Normal is set before the follow-up steps. An exception from
                    // ManageMinutesComments, the description read or LogOperation therefore still
                    // returns Normal, with the catch adding the error message. When nothing was
                    // queued, ExecuteSQL is never called and UnknownError is returned.
                    eReturnCode = CEnumerator.ReturnCode.Normal;

                    // Comments are handled outside the batch and only after ExecuteSQL has
                    // reported Normal.
                    ManageMinutesComments(oUpdateMinute);
                    oUpdateMinuteDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oUpdateMinuteDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // The description is read after the update, so the log names the minutes by
                    // their new description when one was sent.
                    oDBManager.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref sDesc, oUpdateMinuteDataSet);
                    // The log entry uses the MEETING_ID from the incoming header rather than a
                    // value read from the database.
                    LogOperation(CEnumerator.Meeting.Operations.MODIFY_MINUTE, Convert.ToInt32(oUpdateMinute.MinuteHeader.MEETING_ID), "Minutes '" + sDesc + "' has been updated.");
                }
            }
            catch (Exception exc)
            {
                // Any exception becomes an INTERNAL_EXC_OCCURED message with the exception text as
                // its only token, and the method falls through to return the current result.
                oMessages = new List<String>();
                oMessages.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.Messages.INTERNAL_EXC_OCCURED, oMessages, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // The trace is closed on every exit path, including the early returns inside the
                // try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                sqlCommands = null;
                asUser = null;
                oMinuteActionee = null;
                oMinuteNonInvitee = null;
                asActioneeUsers = null;
                asNonInviteeUsers = null;
                oMessages = null;
                oUpdateMinuteDataSet = null;
                asUpdateUsers = null;
                oTools = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// To delete MinuteHeader Info
        /// </summary>
        /// <param name="oRemoveMinute">Parameter Minute</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode RemoveMinute(Wrench_DataContract.Meeting.Minute oRemoveMinute)
        {
            // As in UpdateMinute, only a Normal result from the batch replaces the UnknownError
            // default.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.UnknownError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> asList = null;
            List<String> sqlCommands = null;
            List<String> iParams = null;
            string sDesc = string.Empty;
            DataSet oMinutesDataSet = null;
            try
            {
                // The database manager is created before the null check, so it exists even when
                // the method returns early.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                //Validation on MinuteHeader
                if (oRemoveMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.Messages.REQUIRED_PARAM_NULL, null, (int)CEnumerator.MessageType.Error));
                    return eReturnCode;
                }
                // Only an UnknownError from ValidateDeleteMinutes stops the removal, and no
                // message is added at this point.
                if (ValidateDeleteMinutes(oRemoveMinute) == CEnumerator.ReturnCode.UnknownError)
                {
                    return eReturnCode;
                }
                //Delete MinuteHeader Info
                sqlCommands = new List<string>();
                iParams = new List<String>();
                iParams.Add(oRemoveMinute.MinuteHeader.MINUTES_ID.ToString());
                // All six deletes take the same single argument, MINUTES_ID. Assignments,
                // escalations, actionees, non-invitees and comments are queued first and the
                // minutes row last, so every delete of related rows comes before the minutes
                // delete in the list.
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_ASSIGNMENTS, iParams));
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_ESCALATIONS, iParams));
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_ACTIONEE, iParams));
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_NONINVITEES, iParams));
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_ALL_MINUTES_COMMENTS, iParams));
                sqlCommands.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.SPId.DELETE_MINUTES, iParams));
                oMinutesDataSet = new DataSet();
                CSQLManager.MakeParm(ref oMinutesDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRemoveMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The description is read before the batch runs because the log text needs it and
                // the batch ends by deleting the minutes themselves.
                oDBManager.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref sDesc, oMinutesDataSet);

                //Executes SQL commands
                if (sqlCommands.Count > 0 && oDBManager.ExecuteSQL(sqlCommands) == CEnumerator.ReturnCode.Normal)
                {
                    // Six commands are always queued, so the count check always passes and success
                    // depends only on ExecuteSQL.
                    eReturnCode = CEnumerator.ReturnCode.Normal;
                    // The removal is logged against the MEETING_ID from the incoming header, using
                    // the description read before the deletes.
                    LogOperation(CEnumerator.Meeting.Operations.REMOVE_MINUTE, Convert.ToInt32(oRemoveMinute.MinuteHeader.MEETING_ID), "Minutes '" + sDesc + "' has been removed.");
                }
            }
            catch (Exception exc)
            {
                // The exception text becomes the only token of the internal-error message. The
                // result stays UnknownError unless the exception came from LogOperation after
                // success was already set.
                asList = new List<String>();
                asList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_MINUTES, (int)CEnumerator.Meeting.Messages.INTERNAL_EXC_OCCURED, asList, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // The trace is closed here on every path, including the early returns after the
                // null check and the validation.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                sqlCommands = null;
                asList = null;
                oMinutesDataSet = null;
                iParams = null;
            }

            return eReturnCode;
        }
        
    }
}
