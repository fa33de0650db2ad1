/*
 * Fills a caller-supplied DataSet with the input rows for one timesheet notification mail, as a
 * private member of the partial CMail class. The header is checked first, then PROCESS_ID is
 * turned into a tagged id that is stamped on every row written. A switch on the sub-operation
 * picks a branch that loads an input schema through a second CMail instance and takes the subject
 * and message from GetDefaultMail on the current instance. HTML branches then write one main row
 * and recipient rows. Internal user ids are resolved to login names by one database query per mail
 * mode, while external addresses are only deduplicated per mode. Problems go into moBaton.Messages
 * rather than being thrown, and every exit passes through a finally block that logs the RET
 * diagnosis.
 */
using System;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Radar;
using System.Data;
using Wrench_DataContract;
using System.Runtime.Remoting.Messaging;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Wrench_DataContract.Mail;
namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Builds the mail input dataset for one timesheet notification. SUB_OPERATION_ID and
        /// CONTENT_TYPE of the header decide which input schema is loaded into oDsMailSchema. For
        /// HTML it adds one main row plus one row per resolved internal recipient and per distinct
        /// external address, in each of the TO, CC and BCC modes. It returns NoValue for invalid
        /// input, when GetDefaultMail finds no default mail (it answers Failure, as CMail.NotifyMaster and
        /// CMail.NotifyDelegateRequest compare it), or on an exception; those problems are
        /// reported through moBaton.Messages. Otherwise it returns True, even when no row was
        /// added.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode NotifyTimesheet(Wrench_DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Bound to the shared baton. Its Begin call at the start of the try and its RET call
            // in the finally block bracket every path out of the method, including the validation
            // return and the GetDefaultMail returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Declared outside the try so it is in scope for the whole method. It is created
            // before validation, and the same instance serves every login name lookup made during
            // the call.
            Wrench_Utilities.CDBManager oDB = null;
            // Stays NoValue until the last statement of the try sets it to True. So the validation
            // return, each GetDefaultMail Failure return and the catch block all hand back NoValue
            // without assigning it.
            Wrench_Shared.CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.NoValue;
            // Holds the single parameter for each login name query. The list is rebuilt before
            // every query, so parameters never carry over from one mail mode to the next.
            List<string> oParams = new List<string>();
            // A second CMail that shares moBaton with this instance. It is used only for
            // GetInputSchema, while GetDefaultMail is called on the current instance.
            CMail oCMail = null;
            // A placeholder only. The header's OPERATION_ID replaces it right after validation,
            // and no row is written before that point.
            int _operationId = (int) Wrench_Shared.CEnumerator.ReturnCode.NoValue;
            // Filled by reference from GetDefaultMail. It starts empty, so if GetDefaultMail
            // leaves it unset, the emptiness check in every branch skips all rows.
            string _subject = string.Empty;
            // Filled by reference from GetDefaultMail, together with _subject. Both must be
            // non-empty before any row is written.
            string _message = string.Empty;
            // Overwritten from PROCESS_ID before any row is written, so the starting value 1 never
            // reaches the dataset.
            int _processId = 1;
            // One variable is reused for every row in all three tables. Each NewRow call comes
            // from the table the row is then added to, so the row always has that table's columns.
            DataRow _row = null;
            // Distinct internal user ids for the one mail mode being processed. It is rebuilt for
            // TO, CC and BCC in turn.
            List<int> _user = null;
            // Distinct external addresses for the one mail mode being processed. It is rebuilt for
            // TO, CC and BCC in turn.
            List<string> _mails = null;
            try
            {

                // Logged before validation, so a rejected input still produces a Begin and RET
                // pair.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // Created inside the try, so a failure while building it is caught and reported as
                // Mail module message 1.
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
                oCMail = new CMail(ref moBaton);
                // Holds the result of the latest login name query. Each mode's query replaces it,
                // so rows from one mode's result are never read again for another mode.
                DataSet odsInternalUserMail = new DataSet();
                // The guard rejects a missing list, a missing header, a null or empty OBJECT_ID
                // list, and a SUB_OPERATION_ID of zero or below. For example, SUB_OPERATION_ID 0
                // is rejected here. A positive value with no matching case passes the guard and is
                // handled by the switch.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Records Mail module message 2 with no parameters as an Exception-type
                    // message. The return that follows yields NoValue, and the finally block still
                    // runs.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Exception, null, CEnumerator.ReturnCode.NoValue, null);
                    return ReturnCode;
                }
                // Copied unchanged into the OPERATION_ID column of every HTML main row. The text
                // branch never writes it.
                _operationId = oMailList.mailHeader.OPERATION_ID;
                // Reads PROCESS_ID through the ProcessRequest type. If PROCESS_ID holds no value,
                // .Value throws, and the catch block reports it and returns NoValue before any
                // schema is loaded.
                _processId = ((Wrench_DataContract.Utilities.ProcessRequest)oMailList).PROCESS_ID.Value;
                // Appends the digits "10" to the decimal form of the process id, so 42 becomes
                // "4210" and then 4210, and -5 becomes -510. The result must fit in an int. Any id
                // above 21474836 gives more than 2147483647; such an id is kept as given, so each
                // mail keeps its own id.
                _processId = int.TryParse(_processId + "1" + "0", out int iTaggedId) ? iTaggedId : _processId;
                // The cast to the enum checks nothing. Any positive id that passed the guard
                // becomes a MailSubOperations value, whether or not the switch has a case for it.
                CEnumerator.TimeSheet.MailSubOperations _subOperation = (CEnumerator.TimeSheet.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;
                // The switch has no default. A sub-operation outside the listed cases loads no
                // schema, writes no row, and the method still returns True.
                switch (_subOperation)
                {
                    // COR_EMAIL, COR_CLIENT and COR_VENDOR share this one branch. The only trace
                    // of which one was requested is the SUB_OPERATION_ID copied into the main row.
                    case CEnumerator.TimeSheet.MailSubOperations.COR_EMAIL:
                    case CEnumerator.TimeSheet.MailSubOperations.COR_CLIENT:
                    case CEnumerator.TimeSheet.MailSubOperations.COR_VENDOR:
                        //HTML
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.HTML)
                        {
                            // Loads the SaveDispositions schema into the caller's dataset. The
                            // branch needs the INPUT_MAIN, INPUT_MAIL_RECIPIENTS_INTERNAL and
                            // INPUT_MAIL_RECIPIENTS_EXTERNAL tables from it by name. If one is
                            // missing, the later NewRow call throws and the catch block returns
                            // NoValue.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.SaveDispositions, ref oDsMailSchema);
                            // If GetDefaultMail answers Failure (no default mail), the method ends with NoValue. At
                            // that point the schema has been loaded but no row has been added.
                            if (GetDefaultMail(oMailList.mailHeader, ref _subject, ref _message) == CEnumerator.ReturnCode.Failure)
                            {
                                // Returns the untouched NoValue. This path adds no message of its
                                // own to moBaton.
                                return ReturnCode;
                            }
                            // Both strings must be non-empty. If GetDefaultMail returns anything
                            // other than Failure but leaves either string empty, the main row and
                            // all recipients are skipped. The method then returns True with the
                            // schema loaded and no rows.
                            if (!string.IsNullOrEmpty(_subject) && !string.IsNullOrEmpty(_message))
                            {
                                // Every column is addressed by the ToString of an enum member.
                                // Each member name must therefore match a column name in the
                                // loaded schema, or the indexer throws and the catch block returns
                                // NoValue.
                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                // Writes the tagged id; a PROCESS_ID of 42 is written as 4210.
                                // Every recipient row below carries the same value, and that
                                // shared value is the only link between them and this main row.
                                _row[CEnumerator.Mail.Main.PROCESS_ID.ToString()] = _processId;
                                _row[CEnumerator.Mail.Main.SUBJECT.ToString()] = _subject;
                                _row[CEnumerator.Mail.Main.MESSAGE.ToString()] = _message;
                                _row[CEnumerator.Mail.Main.OPERATION_ID.ToString()] = _operationId;
                                // Priority is fixed at 0 in every HTML branch, whatever the header
                                // holds.
                                _row[CEnumerator.Mail.Main.PRIORITY.ToString()] = 0;
                                // Only the first object id is used. For OBJECT_ID [15, 16], 15 is
                                // written and 16 is ignored. The guard has already ensured that
                                // index 0 exists.
                                _row[CEnumerator.Mail.Main.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                // Written as COR_EMAIL for all three COR sub-operations that share
                                // this branch.
                                _row[CEnumerator.Mail.Main.OBJECT_TYPE.ToString()] = (int)CEnumerator.TimeSheet.MailObject.COR_EMAIL;
                                _row[CEnumerator.Mail.Main.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Copied from the header. This is the same number the later
                                // branches write as (int)_subOperation, because _subOperation was
                                // cast from this field.
                                _row[CEnumerator.Mail.Main.SUB_OPERATION_ID.ToString()] = oMailList.mailHeader.SUB_OPERATION_ID;
                                // The row is added only after all of its columns are set, so
                                // nothing half-filled enters INPUT_MAIN.
                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(_row);
                                //Internal Users
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    // Reset before each mode's query.
                                    _user = new List<int>();
                                    // Keeps only TO-mode users, one entry per USER_ID. For users 7
                                    // (TO), 3 (TO), 7 (TO) and 9 (CC), this yields 7 and 3.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.USER_ID).Distinct().ToList();
                                    // With no TO users, no query runs and no TO recipient rows are
                                    // written.
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        // Joins the distinct ids with commas, so ids 7 and 3
                                        // become one string such as 7,3. That string is the only
                                        // parameter the SQL text receives.
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // CSQLManager.GetSQL builds the SQL text for the Timesheet
                                        // module from the GETTIMESHEET_WEEKLY_STATUS process id
                                        // and the joined ids, and oDB runs it. Only the first
                                        // table of the result is read.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        // A null result or one with no tables skips this mode
                                        // silently. No message is recorded, and the method can
                                        // still return True.
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            // Writes one recipient row per result row, not per
                                            // requested id. An id with no result row adds nothing,
                                            // and duplicate result rows add duplicate recipients.
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                // Reads a result column with the same LOGIN_NAME
                                                // name as the recipient column. A DBNull value
                                                // becomes an empty string through ToString. If the
                                                // column is absent, the indexer throws and the catch
                                                // returns NoValue, leaving earlier rows in the
                                                // caller's dataset.
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                // The mode is written from the constant of this
                                                // block, not from the request entry, so every login
                                                // returned by the TO query is filed as TO.
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    // Reset before each mode's query.
                                    _user = new List<int>();
                                    // The CC filter runs over the full internal list again. A user
                                    // listed as both TO and CC is queried twice and receives two
                                    // rows, one per mode.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // This is the second query of the call when TO users
                                        // existed. Each mode that has users adds one database
                                        // round trip, so a call makes at most three of these
                                        // queries.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                // Filed as CC for every login this query returns.
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // The BCC filter works like the TO and CC ones. An entry whose
                                    // MAIL_MODE matches none of the three modes is never looked up
                                    // or written.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // This is the third and last possible lookup for this
                                        // branch. The result replaces odsInternalUserMail from the
                                        // CC query.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                // Filed as BCC for every login this query returns.
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                }
                                //External Users
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    // Reset before each external mode.
                                    _mails = new List<string>();
                                    // External TO addresses are deduplicated with default string
                                    // equality, which compares exactly. Two entries that differ
                                    // only in letter case both survive and each gets a row.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    // External recipients skip the database entirely. Each
                                    // distinct address is written as given, with no lookup or
                                    // format check.
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        // The EXTERNAL_EMAIL_ID property of the request entry is
                                        // stored in the EXTERNAL_MAIL_ID column of the schema.
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // The CC filter runs over the full external list again. An
                                    // address listed under both TO and CC gets one row in each
                                    // mode.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // The BCC filter works like the TO and CC ones. Entries with
                                    // any other MAIL_MODE are dropped without a message.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                }
                            }
                        }
                        // A CONTENT_TYPE other than HTML reaches this break without loading a
                        // schema or writing rows, and the method still returns True.
                        break;
                    // Follows the same steps as the COR branch. It differs only in writing
                    // TIMESHEET_EMAIL as OBJECT_TYPE.
                    case CEnumerator.TimeSheet.MailSubOperations.TIMESHEET_EMAIL_SEND:
                        //HTML
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.HTML)
                        {
                            // The schema is loaded before GetDefaultMail runs. So the caller's
                            // dataset holds the schema even when the Failure return below ends the
                            // call with NoValue.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.SaveDispositions, ref oDsMailSchema);
                            // A Failure result returns NoValue with the SaveDispositions schema
                            // loaded and no rows added.
                            if (GetDefaultMail(oMailList.mailHeader, ref _subject, ref _message) == CEnumerator.ReturnCode.Failure)
                            {
                                return ReturnCode;
                            }
                            // An empty subject or message skips the main row and every recipient
                            // row, and the result is still True.
                            if (!string.IsNullOrEmpty(_subject) && !string.IsNullOrEmpty(_message))
                            {
                                // The main row is built and added before any recipient row, so
                                // INPUT_MAIN is filled first whenever recipients exist.
                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                _row[CEnumerator.Mail.Main.PROCESS_ID.ToString()] = _processId;
                                _row[CEnumerator.Mail.Main.SUBJECT.ToString()] = _subject;
                                _row[CEnumerator.Mail.Main.MESSAGE.ToString()] = _message;
                                _row[CEnumerator.Mail.Main.OPERATION_ID.ToString()] = _operationId;
                                _row[CEnumerator.Mail.Main.PRIORITY.ToString()] = 0;
                                // Only the first OBJECT_ID is written. Any further ids in the list
                                // are ignored.
                                _row[CEnumerator.Mail.Main.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                // TIMESHEET_EMAIL is the object type this branch shares with the
                                // TIMESHEET_EMAIL and BUS_UNIT_SERVICE_MAIL branches.
                                _row[CEnumerator.Mail.Main.OBJECT_TYPE.ToString()] = (int)CEnumerator.TimeSheet.MailObject.TIMESHEET_EMAIL;
                                _row[CEnumerator.Mail.Main.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Taken from the header here, while the next two branches write
                                // the same number from _subOperation.
                                _row[CEnumerator.Mail.Main.SUB_OPERATION_ID.ToString()] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(_row);
                                //Internal Users
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    _user = new List<int>();
                                    // Filters for TO and collapses repeated user ids, so each user
                                    // is listed once in the query for this mode.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // Uses the same query process id and module as every other
                                        // internal lookup in this method. Only the joined id list
                                        // changes between calls.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            // Walks the first result table and adds one TO
                                            // recipient row per returned login.
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // A user listed under both TO and CC is queried again here and
                                    // receives a separate CC row.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The CC lookup replaces the TO result held in
                                        // odsInternalUserMail.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // BCC users are gathered the same way. Users with any other
                                    // MAIL_MODE are left out of all three lookups.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The last of up to three lookups for this branch.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                }
                                //External Users
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    _mails = new List<string>();
                                    // External TO addresses are collapsed to distinct values, and
                                    // each value becomes one row with no database call.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // CC addresses are deduplicated only among themselves. An
                                    // address under both TO and CC still gets a row in each mode.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // BCC addresses are handled the same way and filed under BCC.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                }
                            }
                        }
                        // A CONTENT_TYPE other than HTML leaves this sub-operation with nothing
                        // loaded, and the result is still True.
                        break;
                    // This is the only sub-operation that also handles TEXT content, through the
                    // else branch at its end.
                    case CEnumerator.TimeSheet.MailSubOperations.TIMESHEET_EMAIL:
                        //HTML
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.HTML)
                        {
                            // Loads the SaveDispositions schema for HTML. The text path below
                            // loads SaveBatch instead.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.SaveDispositions, ref oDsMailSchema);
                            // A Failure result returns NoValue after the schema is already in the
                            // caller's dataset.
                            if (GetDefaultMail(oMailList.mailHeader, ref _subject, ref _message) == CEnumerator.ReturnCode.Failure)
                            {
                                return ReturnCode;
                            }
                            // Both strings must be non-empty. Otherwise the branch writes nothing
                            // and the method returns True.
                            if (!string.IsNullOrEmpty(_subject) && !string.IsNullOrEmpty(_message))
                            {
                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                _row[CEnumerator.Mail.Main.PROCESS_ID.ToString()] = _processId;
                                _row[CEnumerator.Mail.Main.SUBJECT.ToString()] = _subject;
                                _row[CEnumerator.Mail.Main.MESSAGE.ToString()] = _message;
                                _row[CEnumerator.Mail.Main.OPERATION_ID.ToString()] = _operationId;
                                // SUB_OPERATION_ID is written from the enum value, which equals
                                // the header field it was cast from. The order of these
                                // assignments does not matter, because the row is added only after
                                // the last one.
                                _row[CEnumerator.Mail.Main.SUB_OPERATION_ID.ToString()] = (int)_subOperation;
                                _row[CEnumerator.Mail.Main.PRIORITY.ToString()] = 0;
                                // Writes only the first OBJECT_ID. Later ids in the list do not
                                // appear in any row.
                                _row[CEnumerator.Mail.Main.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                // Object type TIMESHEET_EMAIL, the same as the previous branch.
                                _row[CEnumerator.Mail.Main.OBJECT_TYPE.ToString()] = (int)CEnumerator.TimeSheet.MailObject.TIMESHEET_EMAIL;
                                _row[CEnumerator.Mail.Main.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(_row);
                                //Internal Users
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    _user = new List<int>();
                                    // Distinct TO users. Each mode is looked up separately, so one
                                    // user can appear under several modes.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The same GETTIMESHEET_WEEKLY_STATUS lookup as the other
                                        // branches, keyed by the joined ids of this mode.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            // One TO row per returned login, whatever the number
                                            // of ids sent.
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // Distinct CC users, taken again from the full internal list.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)Wrench_Shared.CEnumerator.Mail.MailMode.CC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The CC lookup result replaces the TO result in
                                        // odsInternalUserMail.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // Distinct BCC users. Entries with other modes are never
                                    // looked up.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // This can be the third query of the call. Each mode with
                                        // no users skips its query.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                }
                                //External Users
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    _mails = new List<string>();
                                    // External TO addresses are deduplicated by exact string match
                                    // and written without a lookup.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // CC addresses are deduplicated separately from the TO ones.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // BCC addresses are deduplicated separately from the TO and CC
                                    // ones.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                }
                            }
                        }
                        // A CONTENT_TYPE that is neither HTML nor TEXT reaches here with no schema
                        // loaded, and the result is True.
                        break;
                    // Follows the HTML steps of the TIMESHEET_EMAIL branch and has no TEXT path.
                    // Other content types load nothing and still return True.
                    case CEnumerator.TimeSheet.MailSubOperations.BUS_UNIT_SERVICE_MAIL:
                        //HTML
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.HTML)
                        {
                            // The SaveDispositions schema has to provide the main table and both
                            // recipient tables that this branch fills.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.SaveDispositions, ref oDsMailSchema);
                            // A Failure result ends the call with NoValue after the schema has
                            // been loaded.
                            if (GetDefaultMail(oMailList.mailHeader, ref _subject, ref _message) == CEnumerator.ReturnCode.Failure)
                            {
                                return ReturnCode;
                            }
                            // An empty subject or message means no row is written, and the result
                            // is still True.
                            if (!string.IsNullOrEmpty(_subject) && !string.IsNullOrEmpty(_message))
                            {
                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                _row[CEnumerator.Mail.Main.PROCESS_ID.ToString()] = _processId;
                                _row[CEnumerator.Mail.Main.SUBJECT.ToString()] = _subject;
                                _row[CEnumerator.Mail.Main.MESSAGE.ToString()] = _message;
                                _row[CEnumerator.Mail.Main.OPERATION_ID.ToString()] = _operationId;
                                // Writes the BUS_UNIT_SERVICE_MAIL value itself. Together with
                                // OBJECT_TYPE, this is what tells the main row apart from a
                                // TIMESHEET_EMAIL main row.
                                _row[CEnumerator.Mail.Main.SUB_OPERATION_ID.ToString()] = (int)_subOperation;
                                _row[CEnumerator.Mail.Main.PRIORITY.ToString()] = 0;
                                // Only the first entry of OBJECT_ID is used.
                                _row[CEnumerator.Mail.Main.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                // Shares OBJECT_TYPE TIMESHEET_EMAIL with the two timesheet
                                // branches, so the object type alone does not identify this
                                // sub-operation.
                                _row[CEnumerator.Mail.Main.OBJECT_TYPE.ToString()] = (int)CEnumerator.TimeSheet.MailObject.TIMESHEET_EMAIL;
                                _row[CEnumerator.Mail.Main.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(_row);
                                //Internal Users
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    _user = new List<int>();
                                    // Distinct TO users for the first of up to three lookups.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The lookup for TO users. A null or tableless result
                                        // skips this mode with no message.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // Distinct CC users. A user who is also TO gets a second row.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The CC lookup replaces the TO result.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                    _user = new List<int>();
                                    // Distinct BCC users. Users with an unmatched mode are left
                                    // out.
                                    _user = (from x in oMailList.mailInternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.USER_ID).Distinct().ToList();
                                    if (_user.Count > 0)
                                    {
                                        odsInternalUserMail = new DataSet();
                                        oParams = new List<string>();
                                        oParams.Add(string.Join(",", _user.ToList<int>()));
                                        // The BCC lookup, the last query this branch can make.
                                        odsInternalUserMail = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Timesheet, (int)CEnumerator.TimeSheet.TimesheetProcesses.GETTIMESHEET_WEEKLY_STATUS, oParams));
                                        if (odsInternalUserMail != null && odsInternalUserMail.Tables.Count > 0)
                                        {
                                            for (int _c = 0; _c < odsInternalUserMail.Tables[0].Rows.Count; _c++)
                                            {
                                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                _row[CEnumerator.Mail.InternalRecipients.PROCESS_ID.ToString()] = _processId;
                                                _row[CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()] = odsInternalUserMail.Tables[0].Rows[_c][CEnumerator.Mail.InternalRecipients.LOGIN_NAME.ToString()].ToString();
                                                _row[CEnumerator.Mail.InternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(_row);
                                            }
                                        }
                                    }
                                }
                                //External Users
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    _mails = new List<string>();
                                    // External TO addresses. Duplicate strings collapse into one
                                    // row.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // External CC addresses, deduplicated on their own.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                    _mails = new List<string>();
                                    // External BCC addresses, deduplicated on their own.
                                    _mails = (from x in oMailList.mailExternalUsers where x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int _c = 0; _c < _mails.Count; _c++)
                                    {
                                        _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        _row[CEnumerator.Mail.ExternalRecipients.PROCESS_ID.ToString()] = _processId;
                                        _row[CEnumerator.Mail.ExternalRecipients.EXTERNAL_MAIL_ID.ToString()] = _mails[_c];
                                        _row[CEnumerator.Mail.ExternalRecipients.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(_row);
                                    }
                                }
                            }
                        }
                        //Text
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.TEXT)
                        {
                            // Loads the SaveBatch schema rather than SaveDispositions. Only this
                            // text path writes to a batch-shaped INPUT_MAIN.
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.SaveBatch, ref oDsMailSchema);
                            // Subject and message come from GetDefaultMail for text mail too. A
                            // Failure result ends the method after the SaveBatch schema has
                            // already been loaded.
                            if (GetDefaultMail(oMailList.mailHeader, ref _subject, ref _message) == CEnumerator.ReturnCode.Failure)
                            {
                                return ReturnCode;
                            }
                            // The same emptiness rule as the HTML paths: if either string is
                            // empty, no row is written and the result is True.
                            if (!string.IsNullOrEmpty(_subject) && !string.IsNullOrEmpty(_message))
                            {
                                // The main row of the batch schema gets only four columns here.
                                // OPERATION_ID, OBJECT_ID, PRIORITY and the other HTML columns are
                                // not set.
                                _row = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                // Carries the same tagged process id as the HTML paths would.
                                _row[CEnumerator.Mail.Main.PROCESS_ID.ToString()] = _processId;
                                _row[CEnumerator.Mail.Main.SUBJECT.ToString()] = _subject;
                                _row[CEnumerator.Mail.Main.MESSAGE.ToString()] = _message;
                                // BATCH_MAIL_ID is named through the Batch enum but set on the
                                // INPUT_MAIN row. The SaveBatch schema's main table must have a
                                // column of that name, or the indexer throws and the catch returns
                                // NoValue.
                                _row[CEnumerator.Mail.Batch.BATCH_MAIL_ID.ToString()] = 0;
                                // Text mail gets this single main row. No internal or external
                                // recipient rows are added, even when the request lists
                                // recipients.
                                oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(_row);
                            }
                        }
                        // Ends the TIMESHEET_EMAIL case for HTML, TEXT and any other content type
                        // alike.
                        break;
                }
                // Reached by every path that did not return early. This includes an unmatched
                // sub-operation, an unmatched content type, an empty subject or message, and
                // lookups that found nothing.
                ReturnCode = CEnumerator.ReturnCode.True;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of Mail module message 1.
                List<string> _exceptionParams = new List<string>();
                _exceptionParams.Add(ex.Message);
                // Recorded as an Exception-type message with a NoValue code. Rows added before the
                // throw are not removed from the caller's dataset, so a NoValue result can come
                // with a partly filled oDsMailSchema.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, _exceptionParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Exception, null, CEnumerator.ReturnCode.NoValue, null);
                // Returns NoValue, because ReturnCode is set to True only as the last step of the
                // try. The finally block runs after this return value is fixed.
                return ReturnCode;
            }
            finally
            {
                // Logs the RET diagnosis on every exit path, after the return value has been
                // chosen.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.RET);
                // Clears only the method's local references. oDsMailSchema is left as is, so the
                // caller keeps whatever schema and rows were written.
                oDiag = null;
                oParams = null;
                oCMail = null;
            }
            // Reached only when the try completes, so the value returned here is always True.
            return ReturnCode;
        }
    }
}
