/*
 * Checks a request to create meeting minutes against the stored meeting and related rows, and
 * returns Success only when every check passes. Each failed check adds an error message to
 * moBaton.Messages and clears lbIsValid, and checking goes on, so one call can report many
 * problems. The only early exits are a null request and a bad escalation duration. The method also
 * writes IS_VALID flags onto the request's actionee and non-invitee entries, so the caller gets
 * both a return code and a changed request. QuoteMinuteLoginName formats each login name before
 * the names are joined into a list that is passed to the SQL lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Meeting;

namespace PelvaNix
{
    /// <summary>
    /// This class allows you to manipulate CMeeting
    /// records in the database.
    /// </summary>
    public partial class CMeeting
    {
        /// <summary>
        /// This is a method which validates the creation of Meeting Minutes.
        /// </summary>
        /// <param name="oCreateMinute"></param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateCreateMinutes(Wrench_DataContract.Meeting.Minute oCreateMinute)
        {
            // oReturnCode starts as Unhandled and is set to Success in one place only, at the end
            // of the try block. Every other way out of the method, whether an early return or an
            // exception caught below, returns Unhandled.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Unhandled; CDBManager DBManager = null; List<string> _devParams = null; List<string> _Params = null;
            DataSet _oDs = null;
            DataSet _oDsCount = null; DataSet _oDsLogin = null; DataSet _oDstrue = null; DataSet _oDsKey = null;
            bool lbIsValid = true; int lbStatus = -1;
            int _iUser_Status = -1;
            string _sActionee = string.Empty; int _iRecurrenceCount = -1;
            int _iAccessType = -1;
            try
            {
                // The Start call made here is paired with the Finish call in the finally block.
                // The finally block runs for the early returns too, so every Start gets its
                // Finish.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                DBManager = new CDBManager(ref moBaton);
                if (oCreateMinute == null)
                {
                    // A null request is rejected with message 2 before any database work is done.
                    // The finally block still runs after this return.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);

                    return oReturnCode;
                }

                _Params = new List<string>();
                // MinuteHeader is used without a null test. If it is null, the exception goes to
                // the catch block and is reported as message 1.
                _Params.Add(oCreateMinute.MinuteHeader.MEETING_ID.ToString());

                // Reads the meeting row using SQL 2 with the meeting id. Later checks read STATUS,
                // MEETING_ACCESS_TYPE and START_TIME from row 0 of this result. If it returns no
                // rows, every check below is skipped and message 19 is reported.
                _oDs = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 2, _Params), false);
                if (_oDs != null && _oDs.Tables.Count > 0 && _oDs.Tables[0].Rows.Count > 0)
                {
                    _oDsKey = new DataSet();
                    CSQLManager.MakeParm(ref _oDsKey, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The key set holds two equality conditions, one on MEETING_ID and one on
                    // DESCRIPTION. A minute with the same description in the same meeting is
                    // counted as a duplicate. A null DESCRIPTION makes ToString throw, which is
                    // reported through the catch block.
                    CSQLManager.MakeParm(ref _oDsKey, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oCreateMinute.MinuteHeader.DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (DBManager.GetRowCount("MEETING_MINUTES", "MINUTES_ID", _oDsKey) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 120), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                        lbIsValid = false;
                    }
                    //Check if Meeting is in process
                    int.TryParse(_oDs.Tables[0].Rows[0]["STATUS"].ToString(), out lbStatus);
                    // When STATUS does not parse, TryParse sets lbStatus to 0. The status is then
                    // compared with M_in_process like any other value.
                    if (lbStatus != (int)CEnumerator.Meeting.Meeting_Process.M_in_process)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 21), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                        lbIsValid = false;
                    }

                    _Params = new List<string>();
                    _Params.Add(oCreateMinute.MinuteHeader.MEETING_ID.ToString());
                    _Params.Add(this.moBaton.msLoginName);

                    _oDsLogin = new DataSet();
                    // SQL 39 is given the meeting id and the current login name. An empty result
                    // means the current user has no row for this meeting, and message 20 is
                    // reported.
                    _oDsLogin = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 39, _Params), false);

                    if (_oDsLogin == null || _oDsLogin.Tables.Count < 1 || _oDsLogin.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 20), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                        lbIsValid = false;
                    }
                    else if (_oDsLogin.Tables[0].Rows.Count > 0)
                    {
                        // If USER_STATUS does not parse, no message is added and the check passes.
                        // Only a parsed value other than Creator is rejected.
                        if (int.TryParse(_oDsLogin.Tables[0].Rows[0]["USER_STATUS"].ToString(), out _iUser_Status))
                        {
                            if (_iUser_Status != (int)CEnumerator.Meeting.SecretaryUserStatus.Creator)
                            {
                                _Params = new List<string>();
                                _Params.Add("creating");
                                // The word "creating" is passed as a parameter into message 140.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 140, _Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                lbIsValid = false;
                            }
                        }
                    }

                    // A referenced minute goes through three checks. It must exist in
                    // MEETING_MINUTES, or message 128 is reported. No other minute of this meeting
                    // may already reference it, or message 161 is reported. It must belong to this
                    // meeting, or message 162 is reported.
                    if (oCreateMinute.MinuteHeader.REF_MINUTES_ID != null)
                    {
                        _oDsKey = new DataSet();
                        CSQLManager.MakeParm(ref _oDsKey, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.REF_MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (DBManager.GetRowCount("MEETING_MINUTES", "MINUTES_ID", _oDsKey) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 128), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }

                        _oDsKey = new DataSet();
                        // Reusing _oDsKey with fresh conditions is safe because a new DataSet is
                        // made before each set of MakeParm calls. Without that, the conditions
                        // from the previous check would add up.
                        CSQLManager.MakeParm(ref _oDsKey, "REF_MINUTES_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.REF_MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _oDsKey, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (DBManager.GetRowCount("MEETING_MINUTES", "MINUTES_ID", _oDsKey) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 161), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }

                        _Params = new List<string>();
                        _Params.Add(oCreateMinute.MinuteHeader.REF_MINUTES_ID.ToString());
                        _oDstrue = new DataSet();
                        _oDstrue = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 74, _Params), false);
                        if (_oDstrue != null && _oDstrue.Tables.Count > 0 && _oDstrue.Tables[0].Rows.Count > 0)
                        {
                            // _iRecurrenceCount is reused here to hold the referenced minute's
                            // MEETING_ID. If the value does not parse, it becomes 0, which does
                            // not match any real meeting id and so reports message 162.
                            int.TryParse(_oDstrue.Tables[0].Rows[0]["MEETING_ID"].ToString(), out _iRecurrenceCount);
                            if (_iRecurrenceCount != oCreateMinute.MinuteHeader.MEETING_ID)
                            {
                                _devParams = new List<string>();
                                _devParams.Add(_oDstrue.Tables[0].Rows[0]["MEETING_REF_NO"].ToString());
                                // The message names the meeting the referenced minute belongs to,
                                // using MEETING_REF_NO from the same row.
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 162, _devParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                lbIsValid = false;
                            }
                        }
                    }

                    if (oCreateMinute.MinuteHeader.AGENDA_ID != null)
                    {
                        _oDsKey = new DataSet();
                        CSQLManager.MakeParm(ref _oDsKey, "MEETING_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _oDsKey, "AGENDA_ID", CEnumerator.DBManager.DataTypes.Number, oCreateMinute.MinuteHeader.AGENDA_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The agenda counts as valid only if MEETING_AGENDA has a row with both
                        // this meeting id and this agenda id. An agenda from another meeting is
                        // rejected with message 138.
                        if (DBManager.GetRowCount("MEETING_AGENDA", "MEETING_ID", _oDsKey) < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 138), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }
                    }

                    if (oCreateMinute.MinuteHeader.COMPLETION_TYPE != null)
                    {
                        // Enum.IsDefined accepts only values declared in MinuteCompletionType. A
                        // number outside that set is rejected with message 154.
                        if (!Enum.IsDefined(typeof(CEnumerator.Meeting.MinuteCompletionType), oCreateMinute.MinuteHeader.COMPLETION_TYPE))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 154), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }
                    }

                    if (oCreateMinute.MinuteActionee != null && oCreateMinute.MinuteActionee.Count > 0)
                    {
                        // The SU actionees and the NS actionees are checked in two separate
                        // blocks. A request with both kinds goes through both blocks, and both can
                        // add messages.
                        if (oCreateMinute.MinuteActionee.Exists(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.SU))
                        {
                            // Names are compared after ToUpper, so the check ignores case. For
                            // example, "ann" and "ANN" count as the same person: the distinct
                            // count is 1 but the total is 2, and message 115 is reported.
                            if (oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.SU).Select(x => x.ACTIONEE.ToUpper()).Distinct().Count() == oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.SU).Select(x => x.ACTIONEE.ToUpper()).Count())
                            {
                                // Each name is formatted by QuoteMinuteLoginName and the results
                                // are joined with commas. For example, ann and bob give "N" +
                                // token + "ann" + token + "," + "N" + token + "bob" + token, where
                                // token is the marker text used in QuoteMinuteLoginName.
                                _sActionee = string.Join(",", oCreateMinute.MinuteActionee.Where(c => c.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.SU)
                                .Select(c => QuoteMinuteLoginName(c.ACTIONEE)).ToArray());
                                // Exists has already guaranteed at least one SU entry, and
                                // QuoteMinuteLoginName never returns an empty string. So the
                                // joined list here is never empty.
                                if (_sActionee.Length > 0)
                                {
                                    // If MEETING_ACCESS_TYPE does not parse, the membership check
                                    // is skipped. The due-date checks and the login lookup that
                                    // follow still run.
                                    if (int.TryParse(_oDs.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString(), out _iAccessType))
                                    {
                                        if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private || _iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                        {
                                            _Params = new List<string>();
                                            _Params.Add(oCreateMinute.MinuteHeader.MEETING_ID.ToString());
                                            _Params.Add(_sActionee);
                                            _oDsCount = new DataSet();
                                            // For PrivateandBenchDAEQcharge, a third parameter is
                                            // built from SQL 75, formatted with the meeting id and
                                            // the name list. Every apostrophe in that text is
                                            // replaced with the marker token before it is passed
                                            // on. For Private, a single space is passed instead.
                                            if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                                _Params.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 75, _Params).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            else
                                                _Params.Add(" ");
                                            // SQL 44 returns one row for each listed actionee it
                                            // accepts for this meeting. Fewer rows than SU entries
                                            // means at least one actionee is not allowed. For
                                            // example, 3 SU names and 2 rows gives message 95 for
                                            // Private meetings or message 147 for
                                            // PrivateandBenchDAEQcharge meetings.
                                            _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 44, _Params), false);
                                            if (_oDsCount != null && _oDsCount.Tables.Count > 0)
                                            {
                                                _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                                if (_iRecurrenceCount.Equals(oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.SU).ToList().Count))
                                                { }
                                                else
                                                {
                                                    if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private)
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 95), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                    }
                                                    else if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 147), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                    }
                                                    lbIsValid = false;
                                                }
                                            }
                                        }
                                    }
                                    // Once any actionee exists, a due date is required (message 93
                                    // if it is missing). The due date may not be earlier than the
                                    // meeting's START_TIME (message 141).
                                    if (oCreateMinute.MinuteHeader.DUE_DATE == null)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 93), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                        lbIsValid = false;
                                    }
                                    else
                                    {
                                        // DateTime.Parse throws if START_TIME cannot be parsed.
                                        // The exception is reported through the catch block as
                                        // message 1.
                                        if (oCreateMinute.MinuteHeader.DUE_DATE.Value < DateTime.Parse(_oDs.Tables[0].Rows[0]["START_TIME"].ToString()))
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 141), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                            lbIsValid = false;
                                        }
                                    }
                                    _Params = new List<string>();
                                    _Params.Add(_sActionee);
                                    // Looks up the joined login names with SQL 283 of the Sa_Su
                                    // module. The LOGIN_NAME column of the result is what gets
                                    // matched below.
                                    _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Sa_Su, 283, _Params), false);
                                    if (_oDsCount != null && _oDsCount.Tables.Count > 0 && _oDsCount.Tables[0].Rows.Count > 0)
                                    {
                                        _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                        // The row count is compared with the size of the whole
                                        // MinuteActionee list, not just the SU entries. When they
                                        // are equal, every entry not yet marked valid is set to
                                        // IS_VALID = 1.
                                        if (_iRecurrenceCount.Equals(oCreateMinute.MinuteActionee.Count))
                                        {
                                            // Select is lazy, so ToList is what actually runs the
                                            // assignments. Without ToList, no IS_VALID value would
                                            // change.
                                            oCreateMinute.MinuteActionee.Where(x => x.IS_VALID != 1).Select(y => y.IS_VALID = 1).ToList();
                                        }
                                        else
                                        {
                                            // Entries are flagged one by one only when no earlier
                                            // check has failed. Otherwise the flags are left as
                                            // the caller sent them.
                                            if (lbIsValid)
                                            {
                                                for (int i = 0; i < _oDsCount.Tables[0].Rows.Count; i++)
                                                {
                                                    // Matching is exact and case-sensitive, and it
                                                    // searches every actionee, not only the SU ones. If
                                                    // two entries have exactly the same name,
                                                    // SingleOrDefault throws, and the error is reported
                                                    // through the catch block.
                                                    MinuteActionee oActionee = oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE == _oDsCount.Tables[0].Rows[i]["LOGIN_NAME"].ToString()).SingleOrDefault();
                                                    if (oActionee != null)
                                                    {
                                                        oActionee.IS_VALID = 1;
                                                    }

                                                    // This runs on every pass of the loop. On each pass,
                                                    // entries not yet set to 1 are set to 0, and a later
                                                    // pass can still set them to 1. In the end, matched
                                                    // names are 1 and the rest are 0.
                                                    oCreateMinute.MinuteActionee.Where(x => x.IS_VALID != 1).Select(y => y.IS_VALID = 0).ToList();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An empty lookup result means none of the SU login names
                                        // were found. Message 175 is reported.
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 175), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                        lbIsValid = false;
                                    }
                                }
                            }
                            else
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 115), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                lbIsValid = false;
                            }
                        }
                        if (oCreateMinute.MinuteActionee.Exists(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS))
                        {
                            // Each NS actionee must pass CUtility.ValidateEmailID. If any one
                            // fails, the request is invalid.
                            CUtility oUtility = new CUtility(ref moBaton);
                            if (oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).All(x => oUtility.ValidateEmailID(x.ACTIONEE) == CEnumerator.ReturnCode.Success))
                            { }
                            else
                            {
                                // Message 144 of the Notice module is added only when
                                // Messages.Contains does not already report it. This keeps the
                                // message from appearing twice.
                                if (!this.moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Notice, 144)))
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Notice, 144), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                }
                                lbIsValid = false;
                            }
                            // This is the same case-insensitive duplicate check as for SU names.
                            // _sActionee is then overwritten with the NS list, so the SU list is
                            // no longer available after this point.
                            if (oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).Select(x => x.ACTIONEE.ToUpper()).Distinct().Count() == oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).Select(x => x.ACTIONEE.ToUpper()).Count())
                            {
                                _sActionee = string.Join(",", oCreateMinute.MinuteActionee.Where(c => c.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS)
                                .Select(c => QuoteMinuteLoginName(c.ACTIONEE)).ToArray());
                                if (_sActionee.Length > 0)
                                {
                                    if (int.TryParse(_oDs.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString(), out _iAccessType))
                                    {
                                        if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private || _iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                        {
                                            _Params = new List<string>();
                                            _Params.Add(oCreateMinute.MinuteHeader.MEETING_ID.ToString());
                                            _Params.Add(_sActionee);
                                            _oDsCount = new DataSet();
                                            // SQL 96 and SQL 95 play the same roles here for NS
                                            // actionees that SQL 75 and SQL 44 play for SU
                                            // actionees. The mismatch messages are the same, 95
                                            // and 147.
                                            if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                                _Params.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 96, _Params).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            else
                                                _Params.Add(" ");
                                            _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 95, _Params), false);
                                            if (_oDsCount != null && _oDsCount.Tables.Count > 0)
                                            {
                                                _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                                if (_iRecurrenceCount.Equals(oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).ToList().Count))
                                                { }
                                                else
                                                {
                                                    if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private)
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 95), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                    }
                                                    else if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                                    {
                                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 147), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                    }
                                                    lbIsValid = false;
                                                }
                                            }
                                        }
                                    }
                                    // When both SU and NS actionees are present, the due-date
                                    // checks run a second time and can add message 93 or 141
                                    // again.
                                    if (oCreateMinute.MinuteHeader.DUE_DATE == null)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 93), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                        lbIsValid = false;
                                    }
                                    else
                                    {
                                        if (oCreateMinute.MinuteHeader.DUE_DATE.Value < DateTime.Parse(_oDs.Tables[0].Rows[0]["START_TIME"].ToString()))
                                        {
                                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 141), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                            lbIsValid = false;
                                        }
                                    }
                                    // NS entries are marked valid only if lbIsValid is still true.
                                    // Any failure from an earlier check in the method leaves their
                                    // flags unchanged.
                                    if (lbIsValid)
                                    {
                                        List<MinuteActionee> _oMinuteActionee = oCreateMinute.MinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).ToList();
                                        if (_oMinuteActionee != null && _oMinuteActionee.Where(x => x.ACTIONEE_TYPE == (int)CEnumerator.Meeting.ActioneeType.NS).Count() > 0)
                                        {

                                            foreach (var act in _oMinuteActionee)
                                            {
                                                act.IS_VALID = 1;

                                            }
                                        }
                                    }

                                }
                            }
                            else
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 115), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                lbIsValid = false;
                            }
                        }
                    }
                    else
                    {
                        // Without any actionees, a due date is not allowed. Sending one gives
                        // message 94.
                        if (oCreateMinute.MinuteHeader.DUE_DATE != null)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 94), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }
                    }


                    if (oCreateMinute.MinuteNonInvitee != null && oCreateMinute.MinuteNonInvitee.Count > 0)
                    {
                        // Non-invitee login names must be unique, ignoring case; duplicates give
                        // message 118. Their membership check follows the SU pattern with SQL 75
                        // and SQL 44, but mismatches use messages 183 and 176.
                        if (oCreateMinute.MinuteNonInvitee.Select(x => x.LOGIN_NAME.ToUpper()).Distinct().Count() == oCreateMinute.MinuteNonInvitee.Count())
                        {
                            _sActionee = string.Join(",", oCreateMinute.MinuteNonInvitee.Select(c => QuoteMinuteLoginName(c.LOGIN_NAME)).ToArray());
                            if (_sActionee.Length > 0)
                            {
                                if (int.TryParse(_oDs.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString(), out _iAccessType))
                                {
                                    if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private || _iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                    {
                                        _Params = new List<string>();
                                        _Params.Add(oCreateMinute.MinuteHeader.MEETING_ID.ToString());
                                        _Params.Add(_sActionee);
                                        _oDsCount = new DataSet();
                                        if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                            _Params.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 75, _Params).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                        else
                                            _Params.Add(" ");
                                        _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, 44, _Params), false);
                                        if (_oDsCount != null && _oDsCount.Tables.Count > 0)
                                        {
                                            _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                            if (_iRecurrenceCount.Equals(oCreateMinute.MinuteNonInvitee.Count))
                                            { }
                                            else
                                            {
                                                if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.Private)
                                                {
                                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 183), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                }
                                                else if (_iAccessType == (Int32)CEnumerator.Meeting.MeetingAccessType.PrivateandBenchDAEQcharge)
                                                {
                                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 176), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                                }
                                                lbIsValid = false;
                                            }
                                        }
                                    }
                                }
                                _Params = new List<string>();
                                _Params.Add(_sActionee);
                                _oDsCount = new DataSet();
                                // Looks up the non-invitee names with the same SQL 283 as the SU
                                // actionees. Unlike that path, an empty result adds no error
                                // message and only sets the flags.
                                _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Sa_Su, 283, _Params), false);
                                if (_oDsCount != null && _oDsCount.Tables.Count > 0 && _oDsCount.Tables[0].Rows.Count > 0)
                                {
                                    _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                    if (!_iRecurrenceCount.Equals(oCreateMinute.MinuteNonInvitee.Count))
                                    {
                                        if (lbIsValid)
                                        {
                                            // As with the actionees, names are matched exactly and
                                            // case-sensitively. Each non-invitee found in the
                                            // result is set to 1, and every remaining entry not
                                            // set to 1 is then set to 0.
                                            for (int i = 0; i < _oDsCount.Tables[0].Rows.Count; i++)
                                            {
                                                MinuteNonInvitee oNonInvitee = oCreateMinute.MinuteNonInvitee.Where(x => x.LOGIN_NAME == _oDsCount.Tables[0].Rows[i]["LOGIN_NAME"].ToString()).SingleOrDefault();

                                                if (oNonInvitee != null)
                                                {
                                                    oNonInvitee.IS_VALID = 1;
                                                }
                                            }
                                            oCreateMinute.MinuteNonInvitee.Where(x => x.IS_VALID != 1).Select(y => y.IS_VALID = 0).ToList();
                                        }
                                    }
                                    else
                                    {
                                        // When the row count equals the number of non-invitees,
                                        // every entry is marked valid.
                                        oCreateMinute.MinuteNonInvitee.Where(x => x.IS_VALID != 1).Select(y => y.IS_VALID = 1).ToList();
                                    }
                                }
                                else
                                {
                                    // When the lookup returns no rows, every entry not already set
                                    // to 1 is set to 0, and lbIsValid stays unchanged.
                                    oCreateMinute.MinuteNonInvitee.Where(x => x.IS_VALID != 1).Select(y => y.IS_VALID = 0).ToList();
                                }
                            }

                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 118), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }
                    }

                    if (oCreateMinute.MinuteEscalations != null && oCreateMinute.MinuteEscalations.Count > 0)
                    {
                        // Escalations are checked for duplicates by exact USER_ID. The ids are
                        // joined with commas without passing through QuoteMinuteLoginName.
                        if (oCreateMinute.MinuteEscalations.Select(x => x.USER_ID).Distinct().Count() == oCreateMinute.MinuteEscalations.Count())
                        {
                            _sActionee = string.Join(",", oCreateMinute.MinuteEscalations.Select(c => c.USER_ID).ToArray());
                            if (_sActionee.Length > 0)
                            {
                                _Params = new List<string>();
                                _Params.Add(_sActionee);
                                // SQL 105 of the Sa_Su module must return one row for each
                                // escalation user. Too few rows gives message 144, and no rows at
                                // all gives message 53.
                                _oDsCount = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Sa_Su, 105, _Params), false);
                                if (_oDsCount != null && _oDsCount.Tables.Count > 0 && _oDsCount.Tables[0].Rows.Count > 0)
                                {
                                    _iRecurrenceCount = _oDsCount.Tables[0].Rows.Count;
                                    if (_iRecurrenceCount.Equals(oCreateMinute.MinuteEscalations.Count))
                                    { }
                                    else
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 144), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                        lbIsValid = false;
                                    }
                                }
                                else
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 53), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                    lbIsValid = false;
                                }

                            }

                            // Any escalation requires a due date, or message 93 is reported. This
                            // check runs even when the due date was already checked for actionees.
                            if (oCreateMinute.MinuteHeader.DUE_DATE == null)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 93), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                lbIsValid = false;
                            }

                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 143), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                            lbIsValid = false;
                        }

                        // The part of each DURATION after the decimal point is read as a fraction
                        // of 0.6. For example, 2.5 gives 0.5 / 0.6 = 0.83 and passes, while 2.75
                        // gives 0.75 / 0.6 = 1.25 and fails.
                        for (int i = 0; i < oCreateMinute.MinuteEscalations.Count; i++)
                        {
                            String[] strlist = oCreateMinute.MinuteEscalations[i].DURATION.ToString().Split('.');
                            if (strlist.Length > 1)
                            {
                                if (strlist[1] != null)
                                {
                                    if (Convert.ToDouble("0." + strlist[1]) / 0.6 > 1)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 146), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                                        // This return leaves oReturnCode as Unhandled and skips
                                        // the final lbIsValid test. Messages added earlier stay in
                                        // the list.
                                        return oReturnCode;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // If the meeting lookup finds no row, none of the other checks run. The only
                    // message reported is 19.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
                    lbIsValid = false;
                }

                // Reaching this point with lbIsValid still true means no check failed. This is the
                // only place where the result becomes Success.
                if (lbIsValid)
                {

                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try block is reported as message 1, with the
                // exception text as its parameter. The method then returns Unhandled.
                _Params = new List<string>();
                _Params.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, _Params), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorWithLog, null, CEnumerator.ReturnCode.Unhandled);
            }
            finally
            {
                // Finish is paired with the Start call at the top of the try block. The local
                // references are then set to null.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                DBManager = null;
                _Params = null;
                _devParams = null;

                _oDsCount = null;
                _oDs = null;
                _oDstrue = null;
                _oDsLogin = null;
                _oDsKey = null;
            }

            return oReturnCode;
        }

        private static string QuoteMinuteLoginName(string sValue)
        {
            // Any marker token already in the value is first turned back into an apostrophe. Then
            // every apostrophe is replaced by the token written twice. For example, o'neil becomes
            // "N" + token + "o" + token + token + "neil" + token. A null value gives "N" followed
            // by two tokens.
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            string sEscaped = (sValue ?? string.Empty).Replace(sQuote, "'").Replace("'", sQuote + sQuote);
            return "N" + sQuote + sEscaped + sQuote;
        }
    }
}
