/*
 * Turns a document notification request into input rows in a DataSet the caller passes by
 * reference. NotifyDocument checks the request and picks a branch from the sub-operation and the
 * content type. It then asks GetInputSchema to prepare the input tables and GetDefaultMail for the
 * subject and body, and adds one header row plus recipient rows that all carry the same process
 * id. Internal recipients are resolved from user ids to login names through one database query per
 * mail mode that has ids, while external addresses are copied straight from the request. The
 * outcome goes back through the return code, and failure messages are added to the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_DataContract;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract.Mail;
using System.Data.SqlClient;
using System.Net.Mail;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;
using System.Security;
using Microsoft.Identity.Client;

namespace PelvaNix
{
    public partial class CMail
    {
        #region "Internal Methods"
        /// <summary>
        /// Builds the input rows for one document notification mail in oDsMailSchema: one header
        /// row in INPUT_MAIN, internal recipient rows resolved to login names, and for approve or
        /// reject also external recipient rows. Returns eOK when the switch completes, including
        /// when the sub-operation matches no case or the content type matches no branch, in which
        /// case nothing is added. Returns eNotOK on failed validation, on a failed default mail
        /// lookup, or on an exception, which is reported to moBaton.Messages rather than rethrown.
        /// </summary>
        private CEnumerator.ReturnCode NotifyDocument(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try block, so the finally block can always use it for the exit
            // diagnosis. An exception thrown by this constructor itself would leave the method,
            // because the catch only covers the try body.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Stays null until the try block creates it. One instance serves every recipient
            // lookup made during the call.
            CDBManager loDBMgr = null;

            // loParameters carries only the exception text to the failure message. loParameters1
            // carries the single joined id string handed to each recipient query and is rebuilt
            // before every query.
            List<string> loParameters = new List<string>();
            List<string> loParameters1 = new List<string>();
            // Holds the distinct internal user ids of one mail mode at a time. It is reassigned
            // for To, then Cc, then Bcc, so one list never mixes modes.
            List<int> loLst = null;
            // Holds the distinct external addresses of one mail mode at a time and is reassigned
            // for each mode, in the same way as loLst.
            List<string> loLstString = null;
            // Starts as eNotOK so every early return and the catch path report failure; it becomes
            // eOK only after the switch finishes.
            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.eNotOK;
            // Replaced by the header's OPERATION_ID once validation passes, and that value is
            // copied unchanged into whichever header row this call adds.
            int liOperation = (int)CEnumerator.MailOperation.eUnknown;
            // Both strings are filled by GetDefaultMail through ref parameters. Only one case runs
            // per call, so they are written at most once before a header row uses them.
            string lsSubject = string.Empty;
            string lsMessage = string.Empty;
            // Overwritten from oMailList.PROCESS_ID once validation passes, so this starting value
            // never reaches a row.
            int liprocess_id = 1;
            // Reused for the header row and for every recipient row. Each NewRow call hands back a
            // separate row, so pointing this variable at a new one does not disturb rows already
            // added to a table.
            DataRow ldrow = null;
            string lsMailFileType = string.Empty;
            // Receives the result of each recipient query and is replaced by the next one, so each
            // loop reads only the result for its own mode.
            DataSet ldsMail = null;
            string[] lsGetData = new string[2];
            // Declared outside the try block but assigned only after validation, so no path reads
            // it before the header checks pass.
            CEnumerator.Document.MailSubOperation enSubOperation;
            try
            {
                // The entry diagnosis is the first step of the try body and is matched by the exit
                // diagnosis in the finally block.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eMethodEntry);
                // Receives the same moBaton reference as the diagnostics object, and is built
                // before validation, so even a rejected request creates it.
                loDBMgr = new CDBManager(ref moBaton);
                CUtility loUtility = new CUtility(ref moBaton);
                CTools loTools = new CTools(ref moBaton);
                // Validate if everything to Notify Document is there.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null ||
                    oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Every case reads OBJECT_ID[0] and casts SUB_OPERATION_ID to the
                    // sub-operation enum, so an empty OBJECT_ID list or a sub-operation below 1 is
                    // rejected here, before any of that runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eMail, 2, null, 1), "", -1, -1, "", (int)CEnumerator.MailDetailsLevel.eRegularMail, null, CEnumerator.MessageType.eFromCMail, null, CEnumerator.ReturnCode.eNotOK, null);
                    // Nothing has changed leRetVal yet, so this returns eNotOK. GetInputSchema has
                    // not run either, so oDsMailSchema is left exactly as the caller passed it.
                    return leRetVal;
                }

                // An HTML mail with no internal and no external recipients is refused up front.
                // Other content types go ahead without recipients and may produce a header row
                // with no recipient rows.
                if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                {
                    // Either list alone is enough to pass, and an empty list counts the same as a
                    // null one. For example, a null internal list together with one external To
                    // address passes this check.
                    if ((oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) && (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                    {
                        // Uses the same message id as the header validation above, so the message
                        // alone does not show which of the two checks failed.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eMail, 2, null, 1), "", -1, -1, "", (int)CEnumerator.MailDetailsLevel.eRegularMail, null, CEnumerator.MessageType.eFromCMail, null, CEnumerator.ReturnCode.eNotOK, null);
                        // Like the earlier rejection, this returns eNotOK and leaves oDsMailSchema
                        // untouched.
                        return leRetVal;
                    }
                }
                // The explicit cast means PROCESS_ID may be a wider or nullable type. A null value
                // would throw here and be reported through the catch block.
                liprocess_id = (int)oMailList.PROCESS_ID;
                // Read without any range check. The same value goes into OPERATION_ID of whichever
                // header row this call adds.
                liOperation = oMailList.mailHeader.OPERATION_ID;
                // The cast does not check that the value is a defined member. A number that
                // matches no case skips the switch and still returns eOK with nothing added.
                enSubOperation = (CEnumerator.Document.MailSubOperation)oMailList.mailHeader.SUB_OPERATION_ID;
                // Each case body calls GetInputSchema before GetDefaultMail and before any NewRow.
                // Because the schema call sits inside the branches, a sub-operation or content
                // type that matches no branch leaves oDsMailSchema untouched by this method.
                switch (enSubOperation)
                {
                    // Approve and reject share one body. They are the only sub-operations that add
                    // Cc and Bcc recipients and external recipients; the other cases add internal
                    // To recipients only.
                    case CEnumerator.Document.MailSubOperation.eApprove:
                    // Reject shares the approve body, so the stored sub-operation id is the only
                    // value that tells their header rows apart.
                    case CEnumerator.Document.MailSubOperation.eReject:
                        
                        // Approve and reject build rows only for HTML content. For any other
                        // content type the method adds nothing and still returns eOK.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // The input tables are set up before any row is created from them, so
                            // the NewRow calls below depend on this call coming first.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // If the default subject and message cannot be produced, the method
                            // returns eNotOK before any row is added.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // GetInputSchema has already run on oDsMailSchema, so the caller
                                // gets back whatever that call left in it. This method adds no
                                // rows and no message of its own on this path.
                                return leRetVal;
                            }
                            // Unlike the other cases, approve and reject add the header row even
                            // when the subject or message comes back empty, because there is no
                            // empty-string check here.
                            ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                            // Every recipient row below gets the same liprocess_id, and that
                            // column is the only one tying the recipients to this header row.
                            ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                            // Stored as GetDefaultMail returned it. This method does no trimming
                            // or length check on the subject or the message.
                            ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                            ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                            ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                            // Written from the cast enum rather than the raw header value. The two
                            // are equal, since the enum was cast from that value.
                            ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = (int)enSubOperation;
                            // Every case in this method sets the priority to eNotSpecified, and
                            // nothing in the request can change it.
                            ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                            // Only the first object id gets a header row. Any further ids in
                            // OBJECT_ID are ignored by this method.
                            ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                            // The object type is fixed to eNonProject in every case, whatever
                            // object OBJECT_ID[0] names.
                            ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                            // Copied from the header as given. This method does not check it
                            // against any set of allowed values.
                            ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            // The header row is added before any recipient is looked up. A lookup
                            // that throws therefore leaves this header in the table with only the
                            // recipients resolved so far.
                            oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);


                            // Internal recipients are handled as three separate lookups, for To,
                            // Cc and Bcc. Each one groups the user ids of that mode so the
                            // database is queried at most once per mode.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                loLst = new List<int>();
                                // Distinct stops a user listed twice in the same mode from
                                // producing duplicate rows. A user listed under two modes still
                                // gets one row in each.
                                loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                // Skipping an empty list keeps the query from running at all.
                                // Without this check, a request with no To entries would pass an
                                // empty string "" to the query.
                                if (loLst.Count>0)
                                {
                                    ldsMail = new DataSet();
                                    // A fresh list, so the query receives exactly one argument:
                                    // the joined ids for this mode.
                                    loParameters1 = new List<string>();
                                    // The ids are passed as one comma-separated string, for
                                    // example users 7, 12 and 7 become "7,12". The second Distinct
                                    // has no further effect because the list is already distinct.
                                    loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                    // One round trip resolves all the To ids of this call. GetSQL
                                    // is given the query id and the one-item argument list, and
                                    // GetData runs what it returns.
                                    ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                    // A null result or an empty DataSet adds no rows and is not
                                    // treated as an error. Ids the query does not return are
                                    // dropped without any message.
                                    if (ldsMail != null && ldsMail.Tables.Count > 0)
                                    {
                                        // Only the first table of the result is read. Any further
                                        // tables in the DataSet are ignored.
                                        for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                        {
                                            // Recipient rows are created from
                                            // INPUT_MAIL_RECIPIENTS_INTERNAL, which GetInputSchema
                                            // prepared earlier in this branch.
                                            ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                            // Only LOGIN_NAME is read from the result, so the
                                            // query must return a column with exactly that name. A
                                            // DBNull value becomes an empty string through
                                            // ToString.
                                            ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            // The mode is set from the branch, not from the query
                                            // result, because every row the query returns belongs
                                            // to the mode that was asked for.
                                            ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                            // Rows are added in the order the query returns them,
                                            // and that order need not match the order of the ids
                                            // in the request.
                                            oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                        }
                                    }
                                }

                                // Same lookup as the To block, but for Cc. Each mode gets its own
                                // query, so the row order is all To, then all Cc, then all Bcc.
                                loLst = new List<int>();
                                // The filter runs again over the full internal list, so the Cc
                                // pass does not depend on anything the To pass did.
                                loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.Cc).Select(x => x.USER_ID).Distinct().ToList();
                                // Same guard as for To: when there are no Cc ids, no Cc query
                                // runs.
                                if (loLst.Count>0)
                                {
                                    ldsMail = new DataSet();
                                    loParameters1 = new List<string>();
                                    // For example, Cc ids 3, 5 and 3 become the single argument
                                    // "3,5".
                                    loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                    // The same query id as the To lookup. Only the ids passed to
                                    // it differ.
                                    ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                    // A null or table-less result adds no Cc rows and raises no
                                    // message.
                                    if (ldsMail != null && ldsMail.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                        {
                                            ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                            ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            // Every row of this loop is tagged Cc, whatever the
                                            // query result contains.
                                            ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.Cc;
                                            oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                        }
                                    }
                                }

                                // Bcc internal recipients, resolved the same way as To and Cc.
                                loLst = new List<int>();
                                // An internal entry whose MAIL_MODE is none of To, Cc or Bcc
                                // matches no filter, so it never produces a row.
                                loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.Bcc).Select(x => x.USER_ID).Distinct().ToList();
                                if (loLst.Count>0)
                                {
                                    ldsMail = new DataSet();
                                    loParameters1 = new List<string>();
                                    loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                    // This is the third and last internal lookup, so approve or
                                    // reject issues at most three recipient queries in one call.
                                    ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                    if (ldsMail != null && ldsMail.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                        {
                                            ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                            ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            // Tagged Bcc for every row this loop adds.
                                            ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.Bcc;
                                            oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                        }
                                    }
                                }
                            }
                            // External addresses are copied as given, with no database lookup.
                            // Distinct removes exact duplicate strings only, so addresses that
                            // differ in letter case are kept as separate rows.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                loLstString = new List<string>();
                                // A null or empty EXTERNAL_EMAIL_ID is not filtered out and would
                                // produce a row of its own.
                                loLstString = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                // Loops over the distinct addresses only. For example, To entries
                                // "a@x", "b@x" and "a@x" give two rows.
                                for (int i = 0; i < loLstString.Count; i++)
                                {
                                    ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                    // The address is stored exactly as given, with no trimming or
                                    // format check.
                                    ldrow[CTable.Mail.Col.EXTERNAL_MAIL_ID] = loLstString[i];
                                    ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                    oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(ldrow);
                                }

                                // External Cc addresses. A value listed under both To and Cc
                                // produces a row for each mode.
                                loLstString = new List<string>();
                                // Filters the full external list again, this time for Cc,
                                // independently of the To pass.
                                loLstString = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.Cc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < loLstString.Count; i++)
                                {
                                    ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                    ldrow[CTable.Mail.Col.EXTERNAL_MAIL_ID] = loLstString[i];
                                    // Every external row of this loop is tagged Cc.
                                    ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.Cc;
                                    oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(ldrow);
                                }
                                // External Bcc addresses, handled the same way as To and Cc.
                                loLstString = new List<string>();
                                // As with internal users, an external entry whose mode is outside
                                // To, Cc and Bcc is never selected.
                                loLstString = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.Bcc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < loLstString.Count; i++)
                                {
                                    ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                    ldrow[CTable.Mail.Col.EXTERNAL_MAIL_ID] = loLstString[i];
                                    ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.Bcc;
                                    // This is the last table write for approve and reject.
                                    oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(ldrow);
                                }
                            }
                        }
                        // Reached after approve or reject whether or not any rows were added. The
                        // code after the switch then sets eOK.
                        break;
                    // Secured mail, late approval, hold, resume and withdraw all share one layout.
                    // HTML builds the rows directly. ForceBoth switches the header to plain text
                    // first and then builds the same rows. PlainText adds nothing here.
                    case CEnumerator.Document.MailSubOperation.eSecuredMail:
                        // Only HTML, ForceBoth and PlainText are tested. Any other CONTENT_TYPE
                        // falls past all three branches to the break and adds nothing.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // Runs only once the HTML branch has been chosen, so a secured mail
                            // with an untested content type never touches oDsMailSchema.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // The header is passed unchanged here, so GetDefaultMail sees the HTML
                            // content type.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // As in approve and reject, this failure keeps whatever
                                // GetInputSchema set up and adds no rows.
                                return leRetVal;
                            }
                            // In this case and the cases that share its layout, an empty subject
                            // or message skips the header row and the recipients alike, yet the
                            // method still returns eOK.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                // Reached only when both strings are non-empty. For example, a
                                // non-empty subject with an empty message skips this row and every
                                // recipient below it.
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                // Only the first object id is used, as in approve and reject.
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Here the raw header value is written, while approve and reject
                                // write the cast enum. The two hold the same number.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                // The header row stays even when none of the To ids resolves to a
                                // login name.
                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                // Only internal To recipients are added here. Cc, Bcc and external
                                // entries in oMailList are ignored for this sub-operation.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Only MAIL_MODE To entries are selected, so a request that
                                    // lists users only under Cc gets a header row with no
                                    // recipient rows.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // The same user query as approve and reject, issued at
                                        // most once for this case.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // The result column is read by the literal name
                                                // "LOGIN_NAME", while the target column is named
                                                // through CTable.Mail.Col.LOGIN_NAME.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }

                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceBoth)
                        {
                            // This changes the caller's header object itself, not a copy. The
                            // caller sees ePlainText after the call, and GetDefaultMail reads the
                            // plain-text setting. A second call with the same header lands in the
                            // PlainText branch, which adds nothing.
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.Action.ePlainText;
                            // The schema is prepared only after CONTENT_TYPE has been changed, but
                            // it does not take the header, so the order matters only for
                            // GetDefaultMail.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // The lsSubject and lsMessage produced here are what the header row
                            // stores, so a ForceBoth request ends with one plain-text header row,
                            // not an HTML one as well.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // On this failure CONTENT_TYPE has already been switched to
                                // ePlainText, and it stays that way for the caller even though
                                // eNotOK is returned.
                                return leRetVal;
                            }
                            // The same empty-string check as in the HTML branch. Failing it leaves
                            // CONTENT_TYPE changed and adds no rows.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The raw header value again. It is unaffected by the CONTENT_TYPE
                                // change above.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                // The header is now plain text, but recipient resolution is the
                                // same as in the HTML branch.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // To entries only, as in the HTML branch, so Cc and Bcc users
                                    // are dropped here too.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // One query for all the To ids, using the same query id as
                                        // every other internal lookup in this method.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // A DBNull login name becomes an empty string
                                                // through ToString and still gets a row.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.ePlainText)
                        {
                            // No change in content yet so sending as same via "Notify Document" Operation.
                        }
                        // Ends the secured mail case. The code after the switch still sets eOK
                        // when this case added no row.
                        break;
                    // Late approval follows the same layout as secured mail. Only the
                    // sub-operation id stored in the header row differs.
                    case CEnumerator.Document.MailSubOperation.eLateApproval:
                        // Late approval tests the same three content types in the same order as
                        // secured mail.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // The schema is prepared only inside the chosen branch, so this case
                            // changes nothing for a content type it does not test.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // A failed default mail returns eNotOK without adding a header or
                                // recipient row.
                                return leRetVal;
                            }
                            // Both strings must be non-empty, or the rest of this branch is
                            // skipped and the call still ends in eOK.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The late approval id is written here from the header, which is
                                // what distinguishes these rows from secured mail rows.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                // The header row is added first, so the recipient rows that follow
                                // can share its process id.
                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Distinct on the To ids: for example, ids 8, 8 and 2 give the
                                    // list of 8 and 2.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // That list of 8 and 2 would be passed as the single
                                        // argument "8,2".
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // Only the login name is copied from the result; the
                                                // mode and process id come from this method.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceBoth)
                        {
                            // This overwrites the caller's CONTENT_TYPE, with the same effect as
                            // in the secured mail case.
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.Action.ePlainText;
                            // Runs after CONTENT_TYPE has been overwritten. The header is not
                            // passed to it, so only GetDefaultMail sees the change.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // GetDefaultMail now receives the plain-text content type for late
                            // approval.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // Returning here leaves the caller's CONTENT_TYPE set to
                                // ePlainText.
                                return leRetVal;
                            }
                            // The same non-empty check on subject and message as the HTML branch.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Stored from the raw header, which still holds the late approval
                                // id after the content type change.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Only To entries, as in the other late approval branch.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // At most one query for this branch.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // Every row added here is tagged To.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.ePlainText)
                        {

                        }
                        // The plain-text branch is empty, so a late approval sent as plain text
                        // reaches this break with nothing added and still returns eOK.
                        break;
                    // Hold follows the same layout as secured mail.
                    case CEnumerator.Document.MailSubOperation.eOnHold:
                        // Hold repeats the three content-type branches used by secured mail and
                        // late approval.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // Prepares the input tables before any NewRow call in this branch.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // A failure here returns before any row is created.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // Returns eNotOK with no header row for the hold notice.
                                return leRetVal;
                            }
                            // An empty subject or message skips the header and every recipient for
                            // the hold notice.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Carries the hold sub-operation id from the header into the
                                // stored row.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                // Added before the recipient lookup, so the header exists even if
                                // that lookup fails.
                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // To entries only. Cc, Bcc and external recipients of a hold
                                    // request are not used.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // The joined To ids go to the same user query used by
                                        // every case.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // The login name from the query result becomes the
                                                // recipient key, not the user id.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceBoth)
                        {
                            // This overwrites the caller's CONTENT_TYPE before the default mail is
                            // built.
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.Action.ePlainText;
                            // Runs after CONTENT_TYPE has been set to ePlainText for the hold
                            // notice.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // GetDefaultMail builds the hold text from the header, which now shows
                            // plain text.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // The changed CONTENT_TYPE remains on the caller's header after
                                // this early return.
                                return leRetVal;
                            }
                            // Same empty-string check as in the HTML branch.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The hold id from the header, unchanged by the content type
                                // switch.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Only To recipients are looked up here as well.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // One query for all the distinct To ids of the hold
                                        // notice.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // A DBNull login name becomes an empty string
                                                // through ToString.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.ePlainText)
                        {

                        }
                        // Ends the hold case. Any content type other than HTML or ForceBoth adds
                        // nothing.
                        break;
                    // Resume follows the same layout as secured mail.
                    case CEnumerator.Document.MailSubOperation.eResume:
                        // Resume repeats the same three content-type branches.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // The input tables are prepared first, as every NewRow in this branch
                            // needs them.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // Returns early if the default subject and message cannot be produced.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // No row is added for the resume notice on this path.
                                return leRetVal;
                            }
                            // Both strings must be non-empty for the header and recipients to be
                            // added.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Stores the resume sub-operation id straight from the header.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                // The header row goes in before the recipient lookup.
                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Duplicate To ids collapse to one, so each user gets at most
                                    // one To row.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count>0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // One round trip resolves every To id of the resume
                                        // notice.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // The login name read from the result is the only
                                                // value taken from the query.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceBoth)
                        {
                            // This overwrites the caller's CONTENT_TYPE before the default mail is
                            // built.
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.Action.ePlainText;
                            // Runs after CONTENT_TYPE has been switched to plain text.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // GetDefaultMail builds the resume text for the plain-text content
                            // type.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // This failure still leaves the caller's CONTENT_TYPE changed.
                                return leRetVal;
                            }
                            // The same non-empty check on subject and message as the HTML branch.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The resume id, written from the raw header value.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // To entries only; the other modes are dropped for resume.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // Same query id and argument shape as every other internal
                                        // lookup.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // Each result row becomes one To recipient row.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }                                    
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.ePlainText)
                        {

                        }
                        // Ends the resume case with nothing added for plain text.
                        break;

                    // Withdraw-rerouting follows the same layout as secured mail.
                    case CEnumerator.Document.MailSubOperation.eWithdrawRerouting:
                        // Withdraw-rerouting repeats the same three content-type branches.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceHTML)
                        {
                            // The schema call must come before any NewRow in this branch.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // A failure here returns before the withdraw header exists.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // Returns eNotOK without a header row.
                                return leRetVal;
                            }
                            // An empty subject or message skips the header and the recipients.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // Stores the withdraw-rerouting id from the header.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                // Added before recipients, so it survives a failing lookup.
                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // Only To users are collected for this notice.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // At most one query resolves all of them.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // The login name from the result becomes the
                                                // recipient's key.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }                                    
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.eForceBoth)
                        {
                            // This overwrites the caller's CONTENT_TYPE before the default mail is
                            // built.
                            oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.Action.ePlainText;
                            // Prepared after CONTENT_TYPE has been switched to plain text.
                            GetInputSchema(CEnumerator.Mail.Operations.eInput, ref oDsMailSchema);
                            // GetDefaultMail now reads the plain-text setting for the withdraw
                            // notice.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.eNotOK)
                            {
                                // The early return keeps the changed CONTENT_TYPE on the caller's
                                // header.
                                return leRetVal;
                            }
                            // The same empty-string check on subject and message.
                            if (!string.IsNullOrEmpty(lsSubject) && !string.IsNullOrEmpty(lsMessage))
                            {
                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].NewRow();

                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                ldrow[CTable.Mail.Col.SUBJECT] = lsSubject;
                                ldrow[CTable.Mail.Col.MESSAGE] = lsMessage;
                                ldrow[CTable.Mail.Col.OPERATION_ID] = liOperation;
                                ldrow[CTable.Mail.Col.PRIORITY] = (int)CEnumerator.MailPriority.eNotSpecified;
                                ldrow[CTable.Mail.Col.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                ldrow[CTable.Mail.Col.OBJECT_TYPE] = (int)CEnumerator.Document.DocType.eNonProject;
                                ldrow[CTable.Mail.Col.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The withdraw-rerouting id, written from the raw header value.
                                ldrow[CTable.Mail.Col.SUB_OPERATION_ID] = oMailList.mailHeader.SUB_OPERATION_ID;

                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIN].Rows.Add(ldrow);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    loLst = new List<int>();
                                    // To only, as in every branch outside approve and reject.
                                    loLst = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.ToRCCMailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                    if (loLst.Count > 0)
                                    {
                                        ldsMail = new DataSet();
                                        loParameters1 = new List<string>();
                                        loParameters1.Add(string.Join(",", loLst.Distinct().ToList()));
                                        // A single query for the distinct To ids.
                                        ldsMail = loDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.eSQL, (int)CEnumerator.SQLs.eGetInternalUsersEmailIDByUserIDs, loParameters1));

                                        if (ldsMail != null && ldsMail.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < ldsMail.Tables[0].Rows.Count; i++)
                                            {
                                                ldrow = oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                ldrow[CTable.Mail.Col.PROCESS_ID] = liprocess_id;
                                                // A DBNull value still yields a row with an empty
                                                // login name.
                                                ldrow[CTable.Mail.Col.LOGIN_NAME] = ldsMail.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                ldrow[CTable.Mail.Col.MAIL_MODE] = (int)CEnumerator.ToRCCMailMode.To;
                                                oDsMailSchema.Tables[CTable.Mail.Table.INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(ldrow);
                                            }
                                        }
                                    }                                    
                                }
                            }

                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.Action.ePlainText)
                        {
                            // No change in content yet so sending as same via "Notify Document" Operation.
                        }
                        // Last case of the switch; plain text adds nothing here.
                        break;
                }
                // Reached for every sub-operation and content type that did not return early,
                // including the combinations that added no rows.
                leRetVal = CEnumerator.ReturnCode.eOK;
            }
            catch (Exception loEx)
            {
                // Any exception is turned into a message carrying the exception text and is not
                // rethrown. Rows already added to oDsMailSchema before the failure stay in it.
                loParameters = new List<string>();
                // Only Message is passed, so the stack trace and any inner exception do not reach
                // the reported message.
                loParameters.Add(loEx.Message);
                // Message id 1 here and id 2 for rejected requests let the caller tell a
                // construction failure from an invalid request. leRetVal is still eNotOK at this
                // point.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.eMail, 1, loParameters, 1), "", -1, -1, "", (int)CEnumerator.MailDetailsLevel.eRegularMail, null, CEnumerator.MessageType.eFromCMail, null, CEnumerator.ReturnCode.eNotOK, null);
            }
            finally
            {

                // Runs on every path, including the early returns inside the try block, so each
                // entry diagnosis is paired with an exit diagnosis.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eMethodExit);
                // Cleared after the exit diagnosis and not used again before the method returns.
                loDiag = null;
                // Cleared after the catch block, if it ran, has already handed the list to
                // GetMessage.
                loParameters = null;
                // Cleared along with the other parameter list; the method does not read it again.
                loParameters1 = null;

            }
            // Normal completion arrives here with eOK and the catch path with eNotOK. Early
            // returns inside the try block leave before this line.
            return leRetVal;
        }
        #endregion
    }
}
