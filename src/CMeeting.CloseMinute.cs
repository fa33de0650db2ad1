/*
 * Closes or cancels a set of meeting minutes, and checks whether a cancel may go ahead, using
 * numbered HINDSIGHT SQL templates and the shared moBaton context. CloseMinute and CancelMinute
 * take the same path. Each rejects a null request and runs a validator, then queues a status
 * update for the minute plus one update per child row whose STATUS is 0. Each then reads the
 * minute's description and executes the queue in one ExecuteSQL call. On success they call
 * ManageMinutesComments and log the operation, and CloseMinute may also close the parent meeting
 * through CloseMeeting. Failures add messages to moBaton.Messages and return Failed.
 */
using System;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Returns Completed only when the queued SQL executes and, where reached, CloseMeeting
        /// does not fail; every other exit returns Failed. The finally block runs on early returns
        /// too, so the EXIT diagnosis is recorded on every return path.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CloseMinute(Wrench_DataContract.Meeting.Minute oCloseMinute)
        {
            // Starts as Failed, so early returns and caught exceptions report failure unless the
            // success branch has already set Completed.
            Wrench_Shared.CEnumerator.ReturnCode xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager _oDB = null;
            System.Collections.Generic.List<string> _oErrorParams = null;
            System.Collections.Generic.List<string> _oSQLs = null;
            string _sCmd = string.Empty;
            System.Collections.Generic.List<string> _oParams = null;

            System.Data.DataSet _oOldDataSet = null;
            System.Data.DataSet _oParam = null;

            int _iNewStatus = -1;
            int _iMeetingId = -1;
            string _sMinuteDescription = string.Empty;
            int _iOldStatus = -1;
            int _iCloseOnAllItemClose = -1;
            int _iOldPublish = -1;
            try
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);
                _oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                new Wrench_Utilities.CTools(ref moBaton);
                // 1.  Validate Close status request
                // 1.1 If request payload does not convert into DataContract, then throw error
                if (oCloseMinute == null)
                {
                    // A null request adds message 2 and returns Failed before any database work;
                    // the finally block still records the EXIT diagnosis.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                   2,
                                                                                   null),
                                                                                   "");
                    return xeReturnCode;
                }
                // ValidateCloseMinutes decides whether closing may proceed; on Failed nothing is
                // queued or executed.
                if (ValidateCloseMinutes(oCloseMinute) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return xeReturnCode;
                }
                // _oSQLs collects every write so they reach the database in a single ExecuteSQL
                // call after the reads below; nothing is written before that call.
                _oSQLs = new System.Collections.Generic.List<string>();
                // External
                _oParam = new System.Data.DataSet();
                // The minute's SET clause comes from a one-parameter DataSet holding STATUS =
                // CLOSED, with moBaton.clientTimeZone passed to GetSetStatement.
                Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.Minute.Statuses.CLOSED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                _sCmd = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, _oParam);
                _oParams = new System.Collections.Generic.List<string>();
                _oParams.Add(_sCmd);
                // A null MINUTES_ID becomes -1 here and in every later use, so template 1004 and
                // the queries below receive "-1" rather than an empty value.
                _oParams.Add((oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                _oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 1004, _oParams));

                _oParams = new System.Collections.Generic.List<string>();
                _oParams.Add((oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                // Template 9 for this minute is narrowed to the STATUS and ACTIONEE columns; each
                // returned row can add at most one item update.
                _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 9, _oParams), "STATUS,ACTIONEE"), false);
                if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < _oOldDataSet.Tables[0].Rows.Count; i++)
                    {
                        // int.TryParse leaves 0 when parsing fails, so an empty or non-numeric
                        // STATUS counts as 0 and that row also gets an update.
                        int.TryParse(_oOldDataSet.Tables[0].Rows[i]["STATUS"].ToString(), out _iOldStatus);
                        // Only rows with STATUS 0 move to ACTIVE; for example, rows with statuses
                        // 0, 1, 0 queue two 1012 statements, each keyed by the minute id and that
                        // row's ACTIONEE.
                        if (_iOldStatus == 0)
                        {
                            // Transition item to Active status
                            _oParam = new System.Data.DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.Item.Statuses.ACTIVE).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            _sCmd = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, _oParam);
                            _oParams = new System.Collections.Generic.List<string>();
                            _oParams.Add(_sCmd);
                            _oParams.Add((oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                            // ACTIONEE goes through ToString, so a database null becomes an empty
                            // string in the statement.
                            _oParams.Add(_oOldDataSet.Tables[0].Rows[i]["ACTIONEE"].ToString());
                            _oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 1012, _oParams));
                        }
                    }
                }

                _oParam = new System.Data.DataSet();
                // The description is read before any write so the log text can name the minutes;
                // GetFieldValue's return code is not checked, so the log uses whatever
                // _sMinuteDescription holds afterwards, starting from empty.
                Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "MINUTES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, (oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                _oDB.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref _sMinuteDescription, _oParam);

                // The list always holds at least the 1004 statement here, so the outcome rests on
                // ExecuteSQL; if it does not return Completed, comments, meeting closing and
                // logging are skipped and Failed is returned.
                if (_oSQLs.Count > 0 && _oDB.ExecuteSQL(_oSQLs) == Wrench_Shared.CEnumerator.ReturnCode.Completed)
                {
                    // Comments are handled only after the writes succeed, and the call's result is
                    // not checked.
                    ManageMinutesComments(oCloseMinute);

                    _oParams = new System.Collections.Generic.List<string>();
                    _oParams.Add((oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                    _oOldDataSet = new System.Data.DataSet();
                    // Template 49 returns a CNT column; the meeting-closing branch is entered only
                    // when the first row's CNT is below 1, and a missing row skips it.
                    _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 49, _oParams), false);
                    if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                    {
                        // A non-numeric CNT parses to 0 and so also enters the branch.
                        int.TryParse(_oOldDataSet.Tables[0].Rows[0]["CNT"].ToString(), out _iOldPublish);
                        if (_iOldPublish < 1)
                        {
                            // only parent record query
                            _oParams = new System.Collections.Generic.List<string>();
                            _oParams.Add((oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                            _oOldDataSet = new System.Data.DataSet();
                            // Template 23 for this minute, limited to STATUS and
                            // CLOSE_ON_ALL_ITEM_CLOSE, is read after ExecuteSQL has returned.
                            _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 23, _oParams), "STATUS,CLOSE_ON_ALL_ITEM_CLOSE"), false);
                            if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(_oOldDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out _iOldStatus);
                                int.TryParse(_oOldDataSet.Tables[0].Rows[0]["CLOSE_ON_ALL_ITEM_CLOSE"].ToString(), out _iCloseOnAllItemClose);
                                // The meeting is closed only when the minute's STATUS is not
                                // CLOSED and CLOSE_ON_ALL_ITEM_CLOSE is exactly 1; a flag of 0, 2
                                // or an unparsable value leaves the meeting alone.
                                if (_iOldStatus != (int)Wrench_Shared.CEnumerator.Minute.Statuses.CLOSED && _iCloseOnAllItemClose == 1)
                                {
                                    _oParam = new System.Data.DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "MINUTES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, (oCloseMinute.MinuteHeader.MINUTES_ID ?? -1).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                                    // The meeting id comes from the MEETING_MINUTES row, not from
                                    // the request header; if this lookup does not return
                                    // Completed, the meeting step is skipped and the method still
                                    // succeeds.
                                    if (_oDB.GetFieldValue<int>("MEETING_MINUTES", "MEETING_ID", ref _iMeetingId, _oParam) == Wrench_Shared.CEnumerator.ReturnCode.Completed)
                                    {
                                        // Close Meeting
                                        Wrench_DataContract.Meeting.Meeting _oMeeting = new Wrench_DataContract.Meeting.Meeting();
                                        // CloseMeeting receives a Meeting whose header carries
                                        // only the UPDATE operation and the looked-up MEETING_ID.
                                        Wrench_DataContract.Meeting.MeetingHeader _oMeetingHeader = new Wrench_DataContract.Meeting.MeetingHeader();
                                        _oMeetingHeader.OPERATION_ID = (int)Wrench_Shared.CEnumerator.Meeting.Operations.UPDATE;

                                        _oMeetingHeader.MEETING_ID = _iMeetingId;
                                        _oMeeting.meetingHeader = _oMeetingHeader;
                                        // A failing CloseMeeting makes this method return Failed
                                        // even though the minute and item updates have already
                                        // executed, and no log entry is written.
                                        if (CloseMeeting(_oMeeting) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                                            return xeReturnCode;

                                    }
                                }
                            }
                        }
                    }

                    // Completed is set before LogOperation, so an exception thrown while logging
                    // is reported as message 1 yet the method still returns Completed.
                    xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
                    // The log entry is keyed by the request's MEETING_ID, or -1 when absent, and
                    // quotes the description read before the writes.
                    LogOperation(Wrench_Shared.CEnumerator.Meeting.Operations.CLOSE_MINUTE, System.Convert.ToInt32((oCloseMinute.MinuteHeader.MEETING_ID ?? -1)), "Minutes '" + _sMinuteDescription + "' has been closed.");
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 carrying only ex.Message; it is not rethrown, so
                // callers learn of it through the return code and the message list.
                _oErrorParams = new System.Collections.Generic.List<string>();
                _oErrorParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                               1,
                                                                               _oErrorParams),
                                                                               "");
            }
            finally
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                _oDiagnostics = null;
                _oDB = null;
                _oSQLs = null;
                _oParams = null;
                _oOldDataSet = null;
                _oErrorParams = null;
                _oParam = null;
            }
            return xeReturnCode;
        }

        /// <summary>
        /// Checks a cancel request against the stored minute and the current login. Returns
        /// Completed only if the minute exists, is not already CANCELLED, and template 26 returns a
        /// row for this minute and user. When the minute exists both checks run, so one call can
        /// add messages 167 and 169 together.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateCancelMinutes(Wrench_DataContract.Meeting.Minute oCancelMinute)
        {
            Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDBManager _oDB = null;
            System.Collections.Generic.List<string> _oErrorParams = null;
            System.Collections.Generic.List<string> _oParams = null;
            // Starts true; a failed check clears it while the later checks still run and add their
            // own messages.
            bool xbSuccess = true;

            System.Data.DataSet _oOldDataSet = null;
            System.Data.DataSet _oUserDetails = null;
            int _iOldStatus = -1;
            string _sMinuteDescription = string.Empty;
            try
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);
                _oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                // 1.  Validate Cancel request
                // 1.1 If request payload does not convert into DataContract, then throw error
                if (oCancelMinute == null)
                {
                    // A null request adds message 2 and returns Failed without querying the
                    // database.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                   2,
                                                                                   null),
                                                                                   "");
                    return xeReturnCode;
                }

                _oParams = new System.Collections.Generic.List<string>();
                _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                // Template 23 is read unfiltered here because DESCRIPTION is needed for the
                // messages as well as STATUS.
                _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 23, _oParams), false);
                if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                {
                    _sMinuteDescription = _oOldDataSet.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    int.TryParse(_oOldDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out _iOldStatus);
                    // An already cancelled minute adds message 167 with the minute id and
                    // description, but does not stop the user check below.
                    if (_iOldStatus == (int)Wrench_Shared.CEnumerator.Minute.Statuses.CANCELLED)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                       167,
                                                                                       null),
                                                                                        "Failed to Cancel minutes",
                                                                                        43,
                                                                                        (int)(oCancelMinute.MinuteHeader.MINUTES_ID ?? -1),
                                                                                        _sMinuteDescription);
                        xbSuccess = false;
                    }

                    _oParams = new System.Collections.Generic.List<string>();
                    _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                    // The minute id is passed first, then the login name wrapped on both sides in
                    // the marker string that template 26 receives.
                    _oParams.Add("*_ZENDAVO_SINGLE_QUOTES_*" + moBaton.msLoginName + "*_ZENDAVO_SINGLE_QUOTES_*");
                    _oUserDetails = new System.Data.DataSet();
                    _oUserDetails = _oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 26, _oParams), false);
                    // A null DataSet, no table or no row from template 26 counts as no match and
                    // adds message 169.
                    if (_oUserDetails == null || _oUserDetails.Tables.Count < 1 || _oUserDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                       169,
                                                                                       null),
                                                                                        "Failed to Cancel minutes",
                                                                                        43,
                                                                                        (int)(oCancelMinute.MinuteHeader.MINUTES_ID ?? -1),
                                                                                        _sMinuteDescription);
                        xbSuccess = false;
                    }
                }
                else
                {
                    // With no row for the minute, message 26 is added with an empty description,
                    // since none could be read, and no further checks run.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                   26,
                                                                                   null),
                                                                                   "Failed to Cancel minutes",
                                                                                   43,
                                                                                   (int)(oCancelMinute.MinuteHeader.MINUTES_ID ?? -1),
                                                                                   "");
                    xbSuccess = false;
                }

                if (xbSuccess)
                {
                    //validation successful
                    xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
                }
            }
            catch (Exception ex)
            {
                _oErrorParams = new System.Collections.Generic.List<string>();
                _oErrorParams.Add(ex.Message);
                // Completed is assigned only as the last step of the try block, so any exception
                // here leaves the result Failed and adds message 1 with ex.Message.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                               1,
                                                                               _oErrorParams),
                                                                               "");
            }
            finally
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                _oDiagnostics = null;
                _oDB = null;
                _oErrorParams = null;
                _oParams = null;
                _oUserDetails = null;
                _oOldDataSet = null;
            }
            return xeReturnCode;
        }

        /// <summary>
        /// Cancels a minute along the same path as CloseMinute, with ValidateCancelMinutes as the
        /// gate, CANCELLED as the minute's status and items with STATUS 0 moved to INACTIVE. There
        /// is no meeting-level follow-up. Returns Completed only when the queued SQL executes.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CancelMinute(Wrench_DataContract.Meeting.Minute oCancelMinute)
        {
            Wrench_Shared.CEnumerator.ReturnCode xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            Wrench_Utilities.CDiagnostics _oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager _oDB = null;
            System.Data.DataSet _oParam = null;
            System.Data.DataSet _oOldDataSet = null;
            System.Collections.Generic.List<string> _oSQLs = null;
            System.Collections.Generic.List<string> _oParams = null;
            System.Collections.Generic.List<string> _oErrorParams = null;

            string _sCmd = string.Empty;
            int _iOldStatus = -1;
            string _sMinuteDescription = string.Empty;
            int _iOldPublish = -1;
            int _iOldMeetingID = -1;
            int _iCloseOnAllItemClose = -1;
            try
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);
                _oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                new Wrench_Utilities.CTools(ref moBaton);
                // 1.  Validate Close status request
                // 1.1 If request payload does not convert into DataContract, then throw error
                if (oCancelMinute == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                                   2,
                                                                                   null),
                                                                                   "");
                    return xeReturnCode;
                }
                // ValidateCancelMinutes adds its own messages; a Failed result returns before any
                // SQL is queued.
                if (ValidateCancelMinutes(oCancelMinute) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return xeReturnCode;
                }



                _oSQLs = new System.Collections.Generic.List<string>();
                // External
                _oParam = new System.Data.DataSet();
                // The same 1004 template as in closing is used, with the SET clause carrying
                // STATUS = CANCELLED instead.
                Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.Minute.Statuses.CANCELLED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                _sCmd = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, _oParam);
                _oParams = new System.Collections.Generic.List<string>();
                _oParams.Add(_sCmd);
                _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                _oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 1004, _oParams));

                _oParams = new System.Collections.Generic.List<string>();
                _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                // Template 9 is narrowed to STATUS and ACTIONEE as in CloseMinute, although only
                // STATUS is used below.
                _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 9, _oParams), "STATUS,ACTIONEE"), false);
                if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < _oOldDataSet.Tables[0].Rows.Count; i++)
                    {
                        int.TryParse(_oOldDataSet.Tables[0].Rows[i]["STATUS"].ToString(), out _iOldStatus);
                        // As in CloseMinute, STATUS 0, including an empty or unparsable value,
                        // selects the row.
                        if (_iOldStatus == 0)
                        {
                            // Transition item to InActive status
                            _oParam = new System.Data.DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.Item.Statuses.INACTIVE).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            _sCmd = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, _oParam);
                            _oParams = new System.Collections.Generic.List<string>();
                            _oParams.Add(_sCmd);
                            _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                            // Template 1005 takes only the SET clause and the minute id, not the
                            // row's ACTIONEE, so two matching rows queue two identical statements.
                            _oSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 1005, _oParams));
                        }
                    }
                }

                _oParam = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref _oParam, "MINUTES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, (oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                // The description is read before the writes so the cancel log can quote it; the
                // lookup's return code is not checked.
                _oDB.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref _sMinuteDescription, _oParam);

                // The 1004 statement is always queued, so the result depends on ExecuteSQL; on
                // anything but Completed, comments and logging are skipped and Failed is returned.
                if (_oSQLs.Count > 0 && _oDB.ExecuteSQL(_oSQLs) == Wrench_Shared.CEnumerator.ReturnCode.Completed)
                {
                    // Comments are handled only after the writes succeed, and the call's result is
                    // not checked.
                    ManageMinutesComments(oCancelMinute);

                    _oParams = new System.Collections.Generic.List<string>();
                    _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                    _oOldDataSet = new System.Data.DataSet();
                    _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 10, _oParams), false);
                    if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(_oOldDataSet.Tables[0].Rows[0]["CNT"].ToString(), out _iOldPublish);
                        if (_iOldPublish < 1)
                        {
                            // only parent record query
                            _oParams = new System.Collections.Generic.List<string>();
                            _oParams.Add((oCancelMinute.MinuteHeader.MINUTES_ID ?? -1).ToString());
                            _oOldDataSet = new System.Data.DataSet();
                            _oOldDataSet = _oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.HINDSIGHT, 23, _oParams), "STATUS,CLOSE_ON_ALL_ITEM_CLOSE"), false);
                            if (_oOldDataSet != null && _oOldDataSet.Tables.Count > 0 && _oOldDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(_oOldDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out _iOldStatus);
                                int.TryParse(_oOldDataSet.Tables[0].Rows[0]["CLOSE_ON_ALL_ITEM_CLOSE"].ToString(), out _iCloseOnAllItemClose);
                            }
                        }
                    }

                    // Completed is set before LogOperation, so an exception thrown while logging
                    // is reported as message 1 yet the method still returns Completed.
                    xeReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Completed;
                    // The log entry uses the request's MEETING_ID, or -1 when absent, and the
                    // description read before the writes.
                    LogOperation(Wrench_Shared.CEnumerator.Meeting.Operations.CANCEL_MINUTE, System.Convert.ToInt32((oCancelMinute.MinuteHeader.MEETING_ID ?? -1)), "Minutes '" + _sMinuteDescription + "' has been canceled.");

                }
            }
            catch (Exception ex)
            {
                // Exceptions are caught, turned into message 1 with ex.Message and not rethrown;
                // the return code stays Failed unless the success branch already set Completed.
                _oErrorParams = new System.Collections.Generic.List<string>();
                _oErrorParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.HINDSIGHT,
                                                                               1,
                                                                               _oErrorParams),
                                                                               "");
            }
            finally
            {
                _oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                _oDiagnostics = null;
                _oDB = null;
                _oSQLs = null;
                _oParams = null;
                _oOldDataSet = null;
                _oErrorParams = null;
                _oParam = null;
            }
            return xeReturnCode;
        }
    }
}
