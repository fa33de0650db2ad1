/*
 * Builds the outgoing notification for a master-process event by adding rows to the caller's mail
 * schema dataset: one main row with subject, body and object data, plus recipient rows.
 * NotifyMaster first checks the mail list, then maps the header's sub-operation to one of three
 * handled events. For each of them it loads the schema through GetInputSchema and the subject and
 * body through GetDefaultMail, then writes the INPUT_MAIN row. Internal recipients arrive as user
 * IDs and are resolved to login names by one database query per mail mode, while external
 * recipients are copied as address strings. Failures are recorded in moBaton's message list
 * instead of being thrown, and the result comes back as a Success or Failure return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Mail;



namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Fills the ref dataset oDsMailSchema for one mail list and returns Success or Failure.
        /// The caller shares the dataset, so any rows added here stay in it, including rows written
        /// before a later failure, because nothing removes them.
        /// </summary>
        private CEnumerator.ReturnCode NotifyMaster(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created outside the try so the finally block can log the exit event on every path,
            // including the early returns inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); //Diagnosis
            CDBManager oDBManager = null;
            DataRow oDr = null;            
            // Starts as Failure and is set to Success only as the last step of the try, so every
            // early return and every caught exception reports Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            // Placeholder values that are replaced from the mail list before any row is written.
            // The early returns all happen before the replacement, so -1 and 1 never reach the
            // schema.
            int iOperationId = -1;
            int iProcessId =1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // Holds the arguments for the failure message text; only the catch block fills it.
            List<string> sArgName = new List<string>();
            // Filter list passed to CSQLManager.GetSQL. Each recipient query rebuilds it with a
            // single comma-joined entry.
            List<string> Filters = new List<string>();
            DataSet oDsQryOutput = null;

            // Set from the header's SUB_OPERATION_ID; selects which switch case builds the rows.
            CEnumerator.Masters.MailSubOperations eMailSubOperation;
            // Distinct internal user IDs for one mail mode at a time; reassigned for To, Cc and
            // Bcc in turn.
            List<int> oListId = null;
            // Distinct external addresses for one mail mode at a time; reassigned for To, Cc and
            // Bcc in turn, like oListId.
            List<string> oListMill = null;

            try
            {
                // Entry is logged inside the try, and the matching exit is logged in the finally
                // block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);//Diagnosis
                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                CTools ctool = new CTools(ref moBaton);
                DataSet oDs = new DataSet();
                List<int> oUserIdlist = new List<int>();

                // Rejects a mail list that has no header, no object ID or a sub-operation below 1
                // before anything else is read from it. The OBJECT_ID count check guarantees that
                // OBJECT_ID[0], used for the main row, exists.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0  || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Messages.MAILTOMASTER_INSUFFICIENT_MAIL_INFO_FAILURE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }

                // Only content type 1 needs recipients. The list is rejected only when both the
                // internal and the external lists are null or empty, so one non-empty list is
                // enough. Other content types skip this check, and the cases below also skip row
                // building for them.
                if (oMailList.mailHeader.CONTENT_TYPE == 1)
                {
                    if (oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0)
                    {
                        if (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Messages.MAILTOMASTER_INSUFFICIENT_MAIL_INFO_FAILURE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            return eReturnCode;
                        }
                    }
                }

                // PROCESS_ID is nullable. Reading Value when it holds nothing throws
                // InvalidOperationException, and the catch turns that into a MAILTOMASTER_FAILURE
                // message and a Failure result.
                iProcessId = oMailList.PROCESS_ID.Value;
                iOperationId = oMailList.mailHeader.OPERATION_ID;
                // The cast does not check the number against the enum. A sub-operation ID with no
                // matching member therefore passes through the switch without entering a case, and
                // the method returns Success without writing any rows.
                eMailSubOperation = (CEnumerator.Masters.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // All three handled cases build the same rows from the RingSubmit schema. They
                // differ only in the SUB_OPERATION_ID written and in the order of GetInputSchema
                // and GetDefaultMail, so a change to row or recipient handling has to be made in
                // each case.
                switch (eMailSubOperation)
                {
                    case CEnumerator.Masters.MailSubOperations.ProcessSubmitted:
                        // For any content type other than 1, this case writes nothing and the
                        // method still ends in Success.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The schema is requested before the default text. When GetDefaultMail
                            // fails, the caller's dataset has therefore already gone through
                            // GetInputSchema.
                            GetInputSchema(CEnumerator.Mail.Operations.RingSubmit, ref oDsMailSchema);
                            // A Failure here returns immediately without adding a message of its
                            // own; the finally block still logs the exit.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failure)
                            {
                                return eReturnCode;
                            }

                            // Tables are looked up by the enum member's name, for example
                            // "INPUT_MAIN". DataTableCollection returns null for a missing name,
                            // so the schema must contain that table; otherwise NewRow throws and
                            // the catch reports failure.
                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].NewRow();

                            oDr["PROCESS_ID"] = iProcessId;
                            oDr["SUBJECT"] = sSubject;
                            oDr["MESSAGE"] = sMessage;
                            oDr["OPERATION_ID"] = iOperationId;
                            oDr["SUB_OPERATION_ID"] = (int)eMailSubOperation;
                            oDr["PRIORITY"] = 0;
                            // Only the first object ID is written. With OBJECT_ID holding 40 and
                            // 41, the main row gets 40, and this method writes 41 nowhere.
                            oDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            // OBJECT_TYPE is fixed to RING, and PRIORITY above is fixed to 0,
                            // whatever the header holds.
                            oDr["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.RING;
                            oDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            // The main row is added before any recipients. A failure while
                            // resolving recipients therefore leaves this main row in the dataset
                            // with some or none of its recipients.
                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows.Add(oDr);

                            //Get the user list from Ring id for internal users.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // Internal recipients are handled per mode in the order To, Cc,
                                // Bcc. Each mode keeps only distinct user IDs, and users whose
                                // MAIL_MODE is none of the three are never picked up.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                // A mode with no users sends no query at all, so the SQL is never
                                // built with an empty ID string.
                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    // The IDs become one comma-separated filter value. For
                                    // example, users 12, 7 and 12 under To give the distinct list
                                    // [12, 7] and the string "12,7".
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    // Rows are read only from the first table of the result, and
                                    // each is expected to carry a LOGIN_NAME column.
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    // A null result, or a dataset with no tables, adds no
                                    // recipients for this mode and raises no error.
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        // One recipient row is written per returned row, so the
                                        // count follows the query result, not the number of IDs.
                                        // Three IDs that match two rows give two recipients.
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            // A DBNull login name becomes an empty string through
                                            // ToString, so that row is still added.
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            // The mode comes from this branch, not from the query
                                            // row.
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }                                    
                                }

                                // Cc repeats the To steps with its own query. A user listed under
                                // both To and Cc is queried twice and gets one row for each mode,
                                // because de-duplication works only within a mode.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));                                    
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }

                                // Bcc is the last internal mode, so internal recipients cost at
                                // most three database round trips per mail, one per non-empty
                                // mode.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }                                
                            }

                            // External recipients need no lookup. Each distinct address string is
                            // written directly as EXTERNAL_MAIL_ID.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                oListMill = new List<string>();
                                // Distinct compares strings exactly, so two addresses that differ
                                // only in letter case both become rows.
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                // When no external user has this mode, the list is empty and the
                                // loop adds nothing.
                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                // An address listed under both To and Cc yields one row per mode,
                                // since each mode is filtered separately.
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                // External users whose MAIL_MODE is not To, Cc or Bcc fall through
                                // all three filters and produce no row.
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                            }

                        }
                        // Ends this case; control goes to the Success assignment after the switch.
                        break;

                    // Builds the same main and recipient rows as ProcessSubmitted; only the
                    // SUB_OPERATION_ID value written differs.
                    case CEnumerator.Masters.MailSubOperations.ProcessReady:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // As in the first case, the schema is loaded before the default text
                            // is fetched.
                            GetInputSchema(CEnumerator.Mail.Operations.RingSubmit, ref oDsMailSchema);
                            // Returns Failure with no message added here; the exit is still logged
                            // in the finally block.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failure)
                            {
                                return eReturnCode;
                            }

                            // Requires an INPUT_MAIN table in the schema, found by name; a missing
                            // table leads to an exception handled by the catch.
                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].NewRow();

                            oDr["PROCESS_ID"] = iProcessId;
                            oDr["SUBJECT"] = sSubject;
                            oDr["MESSAGE"] = sMessage;
                            oDr["OPERATION_ID"] = iOperationId;
                            // Written from the switched value, so a reader of the row can tell
                            // this case apart from the others.
                            oDr["SUB_OPERATION_ID"] = (int)eMailSubOperation;
                            oDr["PRIORITY"] = 0;
                            // Uses only the first object ID, whose presence the opening check
                            // guarantees.
                            oDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDr["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.RING;
                            oDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            // Added before recipients are resolved, so a later exception leaves
                            // this row in place.
                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows.Add(oDr);

                            //Get the user list from Ring id for internal users.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // The To users come first; their distinct IDs decide whether a
                                // query is sent.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    // The IDs are joined into one filter entry, for example [3, 9]
                                    // becomes "3,9".
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    // Without a result table, this mode contributes no rows and
                                    // the method continues.
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        // Each result row becomes one internal recipient, whatever
                                        // the number of IDs sent.
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }

                                // Cc users get their own query, so a user in both To and Cc
                                // receives two rows.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }

                                // Bcc users get the third query; a mode with no users skips its
                                // query.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }
                            }

                            // External addresses are written as given, without any database
                            // lookup.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                // One row per distinct To address; an empty list adds none.
                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                // One row per distinct Cc address, with the mode taken from this
                                // branch.
                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                // The Bcc filter is the last one; other mode values produce no
                                // external row.
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }
                            }
                        }
                        // Ends the ProcessReady case; the Success assignment follows.
                        break;

                    // Builds the same rows again, but here GetDefaultMail runs first, so a failure
                    // returns before GetInputSchema is called.
                    case CEnumerator.Masters.MailSubOperations.ProcessReassigned:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // Because the schema has not been requested yet, a Failure here leaves
                            // the caller's dataset as it was passed in by this case.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failure)
                            {
                                return eReturnCode;
                            }
                            // Called only after the default subject and message were obtained.
                            GetInputSchema(CEnumerator.Mail.Operations.RingSubmit, ref oDsMailSchema);

                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].NewRow();

                            oDr["PROCESS_ID"] = iProcessId;
                            oDr["SUBJECT"] = sSubject;
                            oDr["MESSAGE"] = sMessage;
                            oDr["OPERATION_ID"] = iOperationId;
                            oDr["SUB_OPERATION_ID"] = (int)eMailSubOperation;
                            oDr["PRIORITY"] = 0;
                            // The main row again takes only OBJECT_ID[0].
                            oDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDr["OBJECT_TYPE"] = (int)CEnumerator.ObjectType.RING;
                            oDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            // The main row is added before any recipient lookup, as in the other
                            // cases.
                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIN.ToString()].Rows.Add(oDr);

                            //Get the user list from Ring id for internal users.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // To users are resolved first; duplicate IDs collapse into one
                                // query entry.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    // One query per non-empty mode; its first table supplies the
                                    // login names.
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        // The number of recipient rows equals the number of rows
                                        // the query returns.
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }                                        
                                }

                                // Cc is handled separately, so the same user can appear once under
                                // To and once under Cc.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));                                    
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }

                                // Bcc is the last internal mode; if it is empty, no query is sent.
                                oListId = new List<int>();
                                oListId = oMailList.mailInternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.USER_ID).Distinct().ToList();

                                if (oListId.Count > 0)
                                {
                                    oDsQryOutput = new DataSet();
                                    Filters = new List<string>();
                                    Filters.Add(String.Join(",", oListId.Distinct().ToList()));
                                    oDsQryOutput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.QueryList.RING_GET_MASTER_MAIL_INFO, Filters), false);
                                    if (oDsQryOutput != null && oDsQryOutput.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDsQryOutput.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                            oDr["PROCESS_ID"] = iProcessId;
                                            oDr["LOGIN_NAME"] = oDsQryOutput.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                            oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(oDr);
                                        }
                                    }
                                }
                            }

                            // External users are skipped entirely when the list is null or empty;
                            // the opening check ensured at least one of the two lists has entries.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.To)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                // Each distinct To address becomes one EXTERNAL_MAIL_ID row.
                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.To;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Cc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                // Cc addresses are written with the Cc mode, separately from To.
                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Cc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                                // Bcc addresses are filtered last; exact string comparison decides
                                // what counts as a duplicate.
                                oListMill = new List<string>();
                                oListMill = oMailList.mailExternalUsers
                                            .Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.Bcc)
                                            .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();


                                for (int i = 0; i < oListMill.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                    oDr["PROCESS_ID"] = iProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = oListMill[i];
                                    oDr["MAIL_MODE"] = (int)CEnumerator.Mail.Bcc;
                                    oDsMailSchema.Tables[CEnumerator.Tables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(oDr);
                                }

                            }
                        }
                        // Ends the ProcessReassigned case; sub-operations outside the three
                        // handled cases reach here with no rows written.
                        break;
                }

                // Reached only when no early return and no exception occurred, which includes a
                // sub-operation that matched no case.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception text becomes the single argument of the MAILTOMASTER_FAILURE
                // message, and eReturnCode stays Failure. Rows added before the exception are left
                // in oDsMailSchema.
                sArgName = new List<string>();
                sArgName.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CEnumerator.Messages.MAILTOMASTER_FAILURE, sArgName, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {

                // Runs on every path: normal completion, each early return inside the try, and
                // after the catch.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);//Diagnosis
                // Releases local references; the return value set earlier is not affected.
                oDiagnostics = null;                
                sArgName = null;
                Filters = null;
            }
            // Success only when the try finished normally; otherwise Failure, with the reason
            // recorded in moBaton.Messages except after a failed GetDefaultMail, where no message
            // is added here.
            return eReturnCode;
        }

        
    }
}
