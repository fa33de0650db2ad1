/*
 * Resumes and comments on meeting minutes by building SQL statements from parameter DataSets
 * through CSQLManager and running them with CDBManager. ResumeMinute and CommentingMinutes are the
 * entry points. Each rejects null input, runs its validator, queues history statements (plus a
 * status statement for resume), reads the minute DESCRIPTION for the audit log, executes the
 * queue, and then calls ManageMinutesComments to add a comment row. ValidateCommentMinutes
 * requires the minute to exist and be closed, then checks the current user's flag row and
 * invitation row. All four methods share the moBaton context: user identity comes from it (the
 * guest authentication id when bIsGuestLogin is set), and errors are appended to moBaton.Messages
 * rather than thrown. Every method answers with a ReturnCode of Success or Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Meeting;
using System.IO.Compression;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// This method will resume the minutes based on the minute identifier
        /// </summary>
        /// <param name="oResumeMinute">Minute business entity</param>
        /// <returns>Returns the ReturnCode of the method execution 1-success 0/-1 failure</returns>
        public CEnumerator.ReturnCode ResumeMinute(Minute oResumeMinute)
        {
            // Starts as Failure and is set to Success only once the statements have executed.
            // Every early return, and every exception raised before that point, therefore reports
            // Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // The diagnostics object shares moBaton by reference. The finally block writes the
            // Exiting record, so the early returns inside the try are also closed off after the
            // Entering record written below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                // Database access and date helpers are built per call from the same moBaton, so
                // they see the same user and client time zone as this CMeeting.
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                List<String> oInParam;
                List<String> oSQLStmts = new List<string>();
                DataSet oParsDataSet;
                DataSet oExistsDataSet;
                String sSQLStmt = String.Empty;
                String sMeetingDesc = String.Empty;
                String sMinuteDesc = String.Empty;

                // A null entity gets the generic missing-parameter message (Meeting module,
                // message 2) with -1 in the two record slots. The minute-specific errors in
                // ValidateCommentMinutes instead pass the Minutes message type and the minute id
                // there.
                if (oResumeMinute == null)
                {
                    //error message "Unable to continue due to missing input parameter."
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                                    CEnumerator.Modules.Meeting,
                                                    2,
                                                    null,
                                                    1
                                                  ),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.Failure,
                            null
                        );
                    // Returns Failure without touching the database.
                    return eReturnCode;
                }

                //validate the resume minutes                
                if (ValidateResumeMinutes(oResumeMinute) == CEnumerator.ReturnCode.Failure)
                {
                    // When validation fails, nothing is built or executed and Failure is returned.
                    return eReturnCode;
                }
                else
                {
                    // Both statements go into one list and are handed to ExecuteSQL together: the
                    // status change first, then the history entry.
                    oSQLStmts = new List<string>();
                    //insert the minutes status
                    oParsDataSet = new DataSet();
                    // The SET clause for the status statement has a single column, STATUS, set to
                    // the numeric value of CStatus.APPROVED. A resumed minute is therefore written
                    // with the approved status.
                    CSQLManager.MakeParm(
                                            ref oParsDataSet,
                                            "STATUS",
                                            CEnumerator.DBManager.DataTypes.Number,
                                            ((int)CStatus.APPROVED).ToString(),
                                            CEnumerator.DBManager.DBOperators.Equalto
                                    );

                    // GetSetStatement turns the parameter DataSet into SET text using the client
                    // time zone held in moBaton. That text becomes the first entry of the
                    // template's parameter list.
                    sSQLStmt = CSQLManager.GetSetStatement(
                                                moBaton.clientTimeZone,
                                                oParsDataSet
                                            );

                    // InsertMinuteStatus takes two values in this order: the SET text, then the
                    // minute id as a string.
                    List<string> lstParams = new List<string>();
                    lstParams.Add(sSQLStmt);
                    lstParams.Add(oResumeMinute.MinuteHeader.MINUTES_ID.ToString());


                    //Add the minute item into the sql query with params.
                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.Queries.InsertMinuteStatus, lstParams));

                    //insert the minutes history
                    oParsDataSet = new DataSet();
                    // The history row is built from a fresh DataSet so none of the status
                    // statement's columns carry over. Its STATUS is the numeric value of
                    // CCode.LOW, not APPROVED.
                    CSQLManager.MakeParm(
                                            ref oParsDataSet,
                                            "STATUS",
                                            CEnumerator.DBManager.DataTypes.Number,
                                            ((int)CCode.LOW).ToString(),
                                            CEnumerator.DBManager.DBOperators.Equalto
                                    );
                    // ACTION_TAKEN_ON is the value CTools.GetDate returns at minute accuracy in
                    // the DateOnly format, passed as a DateTime parameter.
                    CSQLManager.MakeParm(
                                            ref oParsDataSet,
                                            "ACTION_TAKEN_ON",
                                            CEnumerator.DBManager.DataTypes.DateTime,
                                            oTools.GetDate(
                                                            CEnumerator.TimeAccuracy.minute,
                                                            false,
                                                            CEnumerator.Utilities.CustomDateFormat.DateOnly
                                                        ),
                                            CEnumerator.DBManager.DBOperators.Equalto
                                    );
                    // ACTION_TAKEN is added only when comments are present. With null or empty
                    // comments, the history SET clause holds just STATUS and ACTION_TAKEN_ON, so
                    // the column is left out rather than set to an empty string.
                    if (!string.IsNullOrEmpty(oResumeMinute.MinuteHeader.COMMENTS))
                    {
                        CSQLManager.MakeParm(
                                                ref oParsDataSet,
                                                "ACTION_TAKEN",
                                                CEnumerator.DBManager.DataTypes.Char,
                                                oResumeMinute.MinuteHeader.COMMENTS.ToString(),
                                                CEnumerator.DBManager.DBOperators.Equalto
                                        );
                    }
                    sSQLStmt = CSQLManager.GetSetStatement(
                                                moBaton.clientTimeZone,
                                                oParsDataSet
                                            );
                    // InsertMinuteHistory takes three values: the SET text, the minute id, and the
                    // acting user. The user is the guest authentication id for guest logins and
                    // the login name otherwise.
                    lstParams = new List<string>();
                    lstParams.Add(sSQLStmt);
                    lstParams.Add(oResumeMinute.MinuteHeader.MINUTES_ID.ToString());
                    lstParams.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);

                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.Queries.InsertMinuteHistory, lstParams));

                    //Get the description for meeting minutes 
                    oExistsDataSet = new DataSet();
                    // The description is looked up by MINUTES_ID in MEETING_MINUTES before the
                    // statements run. It is used only in the log message written on success.
                    CSQLManager.MakeParm(ref oExistsDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oResumeMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    oDBManager.GetFieldValue<String>("MEETING_MINUTES", "DESCRIPTION", ref sMinuteDesc, oExistsDataSet);

                    //save the meeting minutes                                                
                    if (oSQLStmts.Count > 0)
                    {
                        // Both statements run in a single ExecuteSQL call. The list holds two
                        // entries at this point, so the count check above lets it through.
                        if (oDBManager.ExecuteSQL(oSQLStmts) == CEnumerator.ReturnCode.Success)
                        {
                            // After the status and history are written, the comment row is added
                            // through ManageMinutesComments. Its ReturnCode is not tested here, so
                            // the Success set next does not depend on it. CommentingMinutes, by
                            // contrast, requires both to succeed.
                            ManageMinutesComments(oResumeMinute);
                            // Success is set before LogOperation. An exception thrown by logging
                            // is caught below and adds an error message, yet the method still
                            // returns Success.
                            eReturnCode = CEnumerator.ReturnCode.Success;
                            // The log entry is keyed by MEETING_ID converted with Convert.ToInt32.
                            // It names the minute description and moBaton.sUserName, not the login
                            // name written into the history row.
                            LogOperation(CEnumerator.Meeting.Operations.ResumeMinutes, Convert.ToInt32(oResumeMinute.MinuteHeader.MEETING_ID), "Minutes '" + sMinuteDesc + "' is resume by '" + moBaton.sUserName + "'.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                //error message "An error occurred on"
                List<String> sStrLst = new List<String>();
                // Any exception, including one from a null MinuteHeader, becomes the generic
                // message 1 with the exception text as its only argument. The exception is not
                // rethrown.
                sStrLst.Add(e.Message);
                moBaton.Messages.Add(
                                                        CMsgManager.GetMessage(
                                                                CEnumerator.Modules.Meeting,
                                                                1,
                                                                sStrLst,
                                                                1
                                                                ),
                                                        "",
                                                        -1,
                                                        -1,
                                                        "",
                                                        1,
                                                        null,
                                                        CEnumerator.MessageType.Error,
                                                        null,
                                                        CEnumerator.ReturnCode.Failure,
                                                        null
                            );
            }
            finally
            {
                // Runs on every exit path, including the returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
            }

            // Reached after a normal fall-through or after the catch. The value is Success only
            // when execution succeeded.
            return eReturnCode;
        }

        /// <summary>
        /// This method will validate the comment minutes details
        /// </summary>
        /// <param name="oCommentMinute">Minute Business entity</param>
        /// <returns>Returns the ReturnCode of the method execution 1-success 0/-1 failure</returns>
        public CEnumerator.ReturnCode ValidateCommentMinutes(Minute oCommentMinute)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // Failure is the default. Success is set only at the very end, when none of the
            // rejection branches fired.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                List<String> oSQLStmts = null;
                List<String> oInParam = null;
                DataSet oDataSet = null;
                DataSet oResultSet = null;

                // bValidInput starts true and any rejecting branch clears it. The user checks are
                // an if/else-if chain, so at most one of their error messages is added.
                bool bValidInput = true;

                // iStatus, iChecked and iComentStatus receive parsed USER_STATUS, flag STATUS and
                // MINUTES_STATUS values. int.TryParse writes 0 to its out argument when parsing
                // fails, so these -1 starting values do not survive a failed parse.
                int iStatus = -1;
                int iChecked = -1;

                String sMeetingDesc = string.Empty;
                int iComentStatus = -1;

                // Same generic missing-parameter handling as in the other methods; the database is
                // not queried.
                if (oCommentMinute == null)
                {
                    //error message "Unable to continue due to missing input parameter."
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                                    CEnumerator.Modules.Meeting,
                                                    2,
                                                    null,
                                                    1
                                                  ),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.Failure,
                            null
                        );
                    return CEnumerator.ReturnCode.Failure;
                }

                oSQLStmts = new List<String>();
                oInParam = new List<String>();

                // GetMinuteDetails takes a single value: the minute id.
                oInParam.Add(oCommentMinute.MinuteHeader.MINUTES_ID.ToString());
                oResultSet = new DataSet();

                //Get meeting minute details
                oResultSet = oDBManager.GetData(
                                                CSQLManager.GetSQL(
                                                                    CEnumerator.Modules.Meeting,
                                                                    (int)CEnumerator.Queries.GetMinuteDetails,
                                                                    oInParam
                                                                    )
                                                        );

                // No result set, no tables, or no rows all mean the minute does not exist. Message
                // 26 is tied to the Minutes message type and the minute id, with an empty
                // description because none has been read yet.
                if (oResultSet == null || (oResultSet != null && (oResultSet.Tables.Count < 1 || oResultSet.Tables[0].Rows.Count < 1)))
                {
                    //error message "Unable to continue Meeting Minute '\\@2' does not exist. Please contact system administrator."
                    moBaton.Messages.Add(
                           CMsgManager.GetMessage(
                                                      CEnumerator.Modules.Meeting,
                                                      26,
                                                      null,
                                                      1
                                                      ),
                           "",
                           (int)CEnumerator.MeetingMessages.Minutes,
                           oCommentMinute.MinuteHeader.MINUTES_ID.Value,
                           "",
                           1,
                           null,
                           CEnumerator.MessageType.Error,
                           null,
                           CEnumerator.ReturnCode.Failure,
                           null
                       );
                    return CEnumerator.ReturnCode.Failure;
                }

                //Read DataSet for further validation for the MINUTES INFO
                sMeetingDesc = oResultSet.Tables[0].Rows[0]["DESCRIPTION"].ToString(); //Meeting Description                
                // DESCRIPTION and MINUTES_STATUS come from the first row only. A MINUTES_STATUS
                // that does not parse becomes 0 and is compared as 0 below.
                int.TryParse(oResultSet.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out iComentStatus);//Minutes Status

                // Only a minute whose status equals the Closed code may be commented. Any other
                // status is rejected with MINUTES_NOT_CLOSED_FOR_COMMENTING, which carries the
                // meeting description read above.
                if (iComentStatus != (int)CEnumerator.Meeting.CommonCode.Closed)
                {
                    //error message "Unable to comment the minute \""+ sMeetingDesc +"\". The meeting minute '\\@1' has not closed. Please close the mnute before commenting."
                    moBaton.Messages.Add(
                           CMsgManager.GetMessage(
                                                      CEnumerator.Modules.Meeting,
                                                      (int)CEnumerator.Meeting.Messages.MINUTES_NOT_CLOSED_FOR_COMMENTING,
                                                      null,
                                                      1
                                                      ),
                           "",
                           (int)CEnumerator.MeetingMessages.Minutes,
                           oCommentMinute.MinuteHeader.MINUTES_ID.Value,
                           sMeetingDesc,
                           1,
                           null,
                           CEnumerator.MessageType.Error,
                           null,
                           CEnumerator.ReturnCode.Failure,
                           null
                       );
                    return CEnumerator.ReturnCode.Failure;
                }

                // Two lookups are sent together in one GetData call. The checks below read table 0
                // as the flag result and table 1 as the invitation result, so the statements must
                // stay in this order.
                oSQLStmts = new List<String>();
                oInParam = new List<String>();

                //get the current user's flags for the minutes
                oInParam.Add("N*_NCS_SINGLE_QUOTES_*" + (moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName)+ "*_NCS_SINGLE_QUOTES_*");
                oInParam.Add(oCommentMinute.MinuteHeader.MINUTES_ID.ToString());
                oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.Queries.GetEmailFlagValues, oInParam));

                //include invited check whether the current user is invited and whether the user is AO
                oInParam = new List<String>();
                // CheckInvitedUser is keyed by the MEETING_ID taken from the minute-detail row
                // read earlier, not from the input entity, followed by the user.
                oInParam.Add(oResultSet.Tables[0].Rows[0]["MEETING_ID"].ToString());
                oInParam.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);
                oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.Queries.CheckInvitedUser, oInParam));

                //commit the sql statements
                oResultSet = oDBManager.GetData(oSQLStmts);

                //To prevent ouy of bound exception 
                if (oResultSet == null || (oResultSet!=null && oResultSet.Tables.Count == 2 && oResultSet.Tables[0].Rows.Count == 0 && oResultSet.Tables[1].Rows.Count == 0))
                {
                    //error message "Minutes cannot be commented by user '\\@2'. You are not invited for the meeting ID '\\@3'."
                    moBaton.Messages.Add(
                           CMsgManager.GetMessage(
                                                      CEnumerator.Modules.Meeting,
                                                      (int)CEnumerator.Meeting.Messages.UNINVITED_USER_COMMENT,
                                                      null,
                                                      1
                                                      ),
                           "",
                           (int)CEnumerator.MeetingMessages.Minutes,
                           oCommentMinute.MinuteHeader.MINUTES_ID.Value,
                           sMeetingDesc,
                           1,
                           null,
                           CEnumerator.MessageType.Error,
                           null,
                           CEnumerator.ReturnCode.Failure,
                           null
                       );
                    // Uninvited case: no result at all, or exactly two tables that are both empty,
                    // e.g. a user with neither a flag row nor an invitation row. When the result
                    // has a table count other than two, this branch and the next are both skipped.
                    bValidInput = false;
                }
                else if (oResultSet.Tables.Count == 2 && oResultSet.Tables[1].Rows.Count > 0 && oResultSet.Tables[0].Rows.Count == 0 && 
                                int.TryParse(oResultSet.Tables[1].Rows[0]["USER_STATUS"].ToString(), out iStatus) &&
                                iStatus != (int)CEnumerator.UserStatus.Active)
                {
                    // Inactive case: the user has an invitation row but no flag row, and
                    // USER_STATUS parses to a value other than Active. The word "commenting" fills
                    // the action placeholder of INACTIVE_ADMIN_CANT_COMMENT. If USER_STATUS does
                    // not parse, this branch is skipped; with table 0 empty, the next branch is
                    // too, and the user passes.
                    oInParam = new List<string>();
                    oInParam.Add("commenting");

                    //error message "Minutes cannot be '\\@1' by user '\\@2'. You are not invited for the meeting ID '\\@3'."
                    moBaton.Messages.Add(
                           CMsgManager.GetMessage(
                                                      CEnumerator.Modules.Meeting,
                                                      (int)CEnumerator.Meeting.Messages.INACTIVE_ADMIN_CANT_COMMENT,
                                                      oInParam,
                                                      1
                                                      ),
                           "",
                           (int)CEnumerator.MeetingMessages.Minutes,
                           oCommentMinute.MinuteHeader.MINUTES_ID.Value,
                           sMeetingDesc,
                           1,
                           null,
                           CEnumerator.MessageType.Error,
                           null,
                           CEnumerator.ReturnCode.Failure,
                           null
                       );
                    bValidInput = false;
                }
                else if (oResultSet.Tables[0].Rows.Count > 0 && int.TryParse(oResultSet.Tables[0].Rows[0]["STATUS"].ToString(), out iChecked) &&
                                iChecked == (int)CEnumerator.Meeting.CommonCode.Checked)
                {
                    //error message "Unable to edit minutes '\\@1' by user '\\@2'. The minutes were checked."
                    moBaton.Messages.Add(
                          CMsgManager.GetMessage(
                                                     CEnumerator.Modules.Meeting,
                                                     (int)CEnumerator.Meeting.Messages.CHECK_MINUTE_CHECKED,
                                                     oInParam,
                                                     1
                                                     ),
                          "",
                          (int)CEnumerator.MeetingMessages.Minutes,
                          oCommentMinute.MinuteHeader.MINUTES_ID.Value,
                          sMeetingDesc,
                          1,
                          null,
                          CEnumerator.MessageType.Error,
                          null,
                          CEnumerator.ReturnCode.Failure,
                          null
                      );
                    // Checked case: a flag row exists and its STATUS equals the Checked code,
                    // which blocks commenting whatever the invitation table holds. If the result
                    // has no tables at all, reading Tables[0] in this condition throws, and the
                    // catch turns it into the generic error.
                    bValidInput = false;
                }

                // Examples that pass: a flag row whose STATUS is not Checked, with or without
                // invitation rows; or an empty flag table alongside an invitation row whose
                // USER_STATUS is Active.
                if (bValidInput)
                    eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                //error message "An error occurred on"
                List<String> sStrLst = new List<String>();
                // Exceptions are reported as the generic message 1 with the exception text, and
                // Failure is returned.
                sStrLst.Add(e.Message);
                moBaton.Messages.Add(
                                                        CMsgManager.GetMessage(
                                                                CEnumerator.Modules.Meeting,
                                                                1,
                                                                sStrLst,
                                                                1
                                                                ),
                                                        "",
                                                        -1,
                                                        -1,
                                                        "",
                                                        1,
                                                        null,
                                                        CEnumerator.MessageType.Error,
                                                        null,
                                                        CEnumerator.ReturnCode.Failure,
                                                        null
                            );
            }
            finally
            {
                // Runs on every exit, including each early return above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// This method will comment the minutes based on the user.
        /// </summary>
        /// <param name="oManageCommentMinute">Minute business entity</param>
        /// <returns>Returns the ReturnCode of the method execution 1-success 0/-1 failure</returns>
        public CEnumerator.ReturnCode CommentingMinutes(Minute oManageCommentMinute)
        {
            // Stays Failure unless both the history statement and the comment insert succeed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                
                DataSet oParsDataSet;
                List<String> oInParam;
                String sSQLStmt = string.Empty;
                String sMinuteDesc = string.Empty;
                List<String> oSQLStmts;
                DataSet oExistsDataSet;

                if (oManageCommentMinute == null)
                {
                    //error message "Unable to continue due to missing input parameter."
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                                    CEnumerator.Modules.Meeting,
                                                    2,
                                                    null,
                                                    1
                                                  ),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.Failure,
                            null
                        );
                    // Returns before validation or any database work when the entity is null.
                    return CEnumerator.ReturnCode.Failure;
                }

                //validate the comment minutes
                if (ValidateCommentMinutes(oManageCommentMinute) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;
                else
                {
                    // Unlike ResumeMinute, no status statement is queued. Commenting adds only a
                    // comment-history entry and leaves the minute status as it is.
                    oSQLStmts = new List<string>();
                    oParsDataSet = new DataSet();

                    //Action taken on current time
                    CSQLManager.MakeParm(ref oParsDataSet,
                                         "ACTION_TAKEN_ON",
                                         CEnumerator.DBManager.DataTypes.DateTime,
                                         oTools.GetDate(CEnumerator.TimeAccuracy.minute, false, CEnumerator.Utilities.CustomDateFormat.DateOnly),
                                         CEnumerator.DBManager.DBOperators.Equalto
                                           );

                    // With null or empty comments, ACTION_TAKEN is omitted from the SET text
                    // entirely.
                    if (!string.IsNullOrEmpty(oManageCommentMinute.MinuteHeader.COMMENTS))
                    {
                        CSQLManager.MakeParm(ref oParsDataSet,
                                             "ACTION_TAKEN",
                                             CEnumerator.DBManager.DataTypes.Char,
                                             oManageCommentMinute.MinuteHeader.COMMENTS.ToString(),
                                             CEnumerator.DBManager.DBOperators.Equalto
                                               );
                    }
                    // Converted with the client time zone from moBaton, as in ResumeMinute.
                    sSQLStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParsDataSet);

                    //insert the meeting minutes history
                    oInParam = new List<String>();
                    // InsertMinuteCommentHistory takes the SET text, the minute id and the acting
                    // user, in that order. This is the same shape as InsertMinuteHistory in
                    // ResumeMinute.
                    oInParam.Add(sSQLStmt);
                    oInParam.Add(oManageCommentMinute.MinuteHeader.MINUTES_ID.ToString());
                    oInParam.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);

                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.Queries.InsertMinuteCommentHistory, oInParam));

                    //Get the description for meeting minutes 
                    oExistsDataSet = new DataSet();
                    // The description is read by MINUTES_ID only to build the log text written on
                    // success.
                    CSQLManager.MakeParm(ref oExistsDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oManageCommentMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                    oDBManager.GetFieldValue<String>("MEETING_MINUTES", "DESCRIPTION", ref sMinuteDesc, oExistsDataSet);



                    //save the meeting minutes                                                
                    if (oSQLStmts.Count > 0)
                    {
                        // The && short-circuits, so ManageMinutesComments runs only after the
                        // history statement has executed successfully. If the comment insert then
                        // fails, the history statement has already been executed by the earlier
                        // call, and Failure is returned.
                        if (oDBManager.ExecuteSQL(oSQLStmts) == CEnumerator.ReturnCode.Success &&
                            //manage the minutes comments
                            ManageMinutesComments(oManageCommentMinute) == CEnumerator.ReturnCode.Success)
                        {
                            // As in ResumeMinute, Success is set before logging. A logging
                            // exception therefore still leaves Success, with an error message
                            // added.
                            eReturnCode = CEnumerator.ReturnCode.Success;
                            // The log is keyed by the entity's MEETING_ID converted with
                            // Convert.ToInt32.
                            LogOperation(CEnumerator.Meeting.Operations.CommentMinutes, Convert.ToInt32(oManageCommentMinute.MinuteHeader.MEETING_ID), "Minutes '" + sMinuteDesc + "' comments has been updated.");
                        }
                    }
                 }
            }
            catch (Exception e)
            {
                //error message "An error occurred on"
                List<String> sStrLst = new List<String>();
                // Exceptions are caught, reported as the generic message 1 with their text, and
                // not rethrown.
                sStrLst.Add(e.Message);
                moBaton.Messages.Add(
                                                        CMsgManager.GetMessage(
                                                                CEnumerator.Modules.Meeting,
                                                                1,
                                                                sStrLst,
                                                                1
                                                                ),
                                                        "",
                                                        -1,
                                                        -1,
                                                        "",
                                                        1,
                                                        null,
                                                        CEnumerator.MessageType.Error,
                                                        null,
                                                        CEnumerator.ReturnCode.Failure,
                                                        null
                            );
            }
            finally
            {
                // Exit diagnostics are recorded on every path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// This method will add the comment of the current user for the meeting minutes
        /// </summary>
        /// <param name="oManageCommentMinute">Minute business entity</param>
        /// <returns>Returns the ReturnCode of the method execution 1-success 0/-1 failure</returns>
        public CEnumerator.ReturnCode ManageMinutesComments(Minute oManageCommentMinute)
        {
            // Public, and also called by ResumeMinute and CommentingMinutes after their own
            // statements run. It does no checks of its own beyond the null test.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                DataSet oParsDataSet;

                List<String> oInParam;
                List<String> oSQLStmts = new List<string>();
                int iCommentID = -1;

                if (oManageCommentMinute == null)
                {
                    //error message "Unable to continue due to missing input parameter."
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                                    CEnumerator.Modules.Meeting,
                                                    2,
                                                    null,
                                                    1
                                                  ),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.Failure,
                            null
                        );
                    // Returns Failure before an identifier is requested.
                    return CEnumerator.ReturnCode.Failure;
                }

                // A separate CMeeting on the same moBaton is created to call GetNextId for the
                // comment identifier, passing 1 as the second argument.
                CMeeting oCommon = new CMeeting(ref moBaton);
                //get the next comment identifier
                iCommentID = oCommon.GetNextId(CEnumerator.Meeting.Identifiers.CommentID, 1);

                oSQLStmts = new List<string>();
                oParsDataSet = new DataSet();
                // COMMENT_ID, MINUTES_ID and MEETING_ID are Number parameters passed as strings.
                // The meeting id comes from the entity here, whereas ValidateCommentMinutes reads
                // it from the database.
                CSQLManager.MakeParm(ref oParsDataSet, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Number, iCommentID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref oParsDataSet, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oManageCommentMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                CSQLManager.MakeParm(ref oParsDataSet, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oManageCommentMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                // COMMENTS is optional. With null or empty comments, the statement is built
                // without that column.
                if (!string.IsNullOrEmpty(oManageCommentMinute.MinuteHeader.COMMENTS))
                {
                    CSQLManager.MakeParm(ref oParsDataSet, "COMMENTS", CEnumerator.DBManager.DataTypes.Char, oManageCommentMinute.MinuteHeader.COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                }
                // OPERATION_TYPE is filled from the entity's OPERATION_ID, so the caller decides
                // which operation the comment records.
                CSQLManager.MakeParm(ref oParsDataSet, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Number, oManageCommentMinute.MinuteHeader.OPERATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                // USER_ID is typed Char because a guest's authentication id is text. For other
                // users it is the numeric iUserId as a string, not the login name used in the
                // history statements.
                CSQLManager.MakeParm(ref oParsDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Char,
                    moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equalto);
                // COMMENTED_ON uses the same GetDate call as ACTION_TAKEN_ON in the history
                // statements.
                CSQLManager.MakeParm(ref oParsDataSet,
                                         "COMMENTED_ON",
                                         CEnumerator.DBManager.DataTypes.DateTime,
                                         oTools.GetDate(CEnumerator.TimeAccuracy.minute, false, CEnumerator.Utilities.CustomDateFormat.DateOnly),
                                         CEnumerator.DBManager.DBOperators.Equalto
                                           );
                // This GetSQL overload builds the statement from a table name and the parameter
                // DataSet instead of a numbered query template.
                oSQLStmts.Add(CSQLManager.GetSQL("MEETING_MINUTES_COMMENTS", oParsDataSet));

                //save the comments                
                if (oSQLStmts.Count > 0)
                {
                    // Success only when ExecuteSQL reports Success. A Failure there adds no
                    // message within this method.
                    if (oDBManager.ExecuteSQL(oSQLStmts) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception e)
            {
                //error message "An error occurred on"
                List<String> sStrLst = new List<String>();
                // Exceptions, including those from GetNextId, are reported as the generic message
                // 1 with their text.
                sStrLst.Add(e.Message);
                moBaton.Messages.Add(
                                                        CMsgManager.GetMessage(
                                                                CEnumerator.Modules.Meeting,
                                                                1,
                                                                sStrLst,
                                                                1
                                                                ),
                                                        "",
                                                        -1,
                                                        -1,
                                                        "",
                                                        1,
                                                        null,
                                                        CEnumerator.MessageType.Error,
                                                        null,
                                                        CEnumerator.ReturnCode.Failure,
                                                        null
                            );
            }
            finally
            {
                // Exit diagnostics are recorded whether the method returned early, succeeded or
                // caught an exception.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
            }

            return eReturnCode;
        }
    }
}
