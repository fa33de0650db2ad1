/*
 * Builds the mail input DataSet for one notification request. It checks the header, loads the
 * WrenchXchange input schema and fetches the default subject and body, then writes one main row
 * for the first object identifier. It then appends internal recipient rows, whose login names come
 * from a database lookup, and external recipient rows taken straight from the request. Each
 * recipient group is split by mail mode in the fixed order To, CC, BCC, with duplicates removed
 * within each mode. Errors go to moBaton.Messages instead of being thrown, and an ENTER/LEAVE
 * diagnostic trace brackets the whole call.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Linq;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Notification Operations
        /// <summary>
        /// Fills the mail input schema for a WrenchXchange sending notification.
        /// The request must carry a header with at least one object identifier and a valid sub operation.
        /// For the sending sub operation with the normal content type, the default subject and message are fetched
        /// and the main input row is added with the process, operation and object details.
        /// Internal recipients are resolved to their login names per mail mode (To, CC, BCC),
        /// external recipients are added with their e-mail addresses per mail mode.
        /// </summary>
        /// <param name="oMailList">The mail request holding the header and the recipients.</param>
        /// <param name="oDsMailSchema">The mail input schema to fill.</param>
        /// <returns>Success when the schema was prepared, otherwise Failure.</returns>
        private CEnumerator.ReturnCode NotifyWrenchXchange(MailList oMailList, ref DataSet oDsMailSchema
                                                     )
        {
            #region Variable Declarations
            // Created before the try block so the finally block can always write the LEAVE trace
            // that pairs with the ENTER trace written at the start of the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oResult = new List<string>();
            List<string> asDefParams = null;
            List<string> asParamConfig = new List<string>();

            // Starts as Failure and is set to Success only as the last step of the try, so the
            // early return after GetDefaultMail and any caught exception both report Failure.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failure;

            int liData = -1;
            string lsDefSubj = string.Empty;
            string lsDefMsg = string.Empty;
            // Overwritten from the request once validation passes; every row written below carries
            // this same process id, which links recipient rows to the main row.
            int liProcessId = 1;
            DataRow olInputMainRow = null;
            string lsEmailIds = string.Empty;
            DataSet loInternalUserDS = null;

            string[] strArr = new string[2];

            #endregion Variable Declarations



            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                oDBManager = new CDBManager(ref moBaton);
                CUtility objCUtility = new CUtility(ref moBaton);
                CTools objCTools = new CTools(ref moBaton);
                DataSet moDataSet = new DataSet();

                List<int> lstOutInputMain = new List<int>();

                // The checks short-circuit left to right, so each nested member is read only after
                // its parent is known to be non-null. A header with an empty OBJECT_ID list or a
                // SUB_OPERATION_ID of 0 or less is rejected before anything touches the schema.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Reports invalid parameters through the shared message list; the return below
                    // still passes through the finally block, so the LEAVE trace is written.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CMessageCodes.WXC_INVALID_PARAMETERS, null, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", 1);
                    return CEnumerator.ReturnCode.Failure;
                }

                // PROCESS_ID is nullable and is read with .Value, so a request without a process
                // id throws here; the catch block then reports it as an internal error and the
                // method returns Failure.
                liProcessId = oMailList.PROCESS_ID.Value;
                liData = oMailList.mailHeader.OPERATION_ID;
                // The integer is cast without a range check. Any value that is not the sending sub
                // operation falls through to the default case, leaves the schema untouched and
                // still returns Success.
                CEnumerator.WrenchXchange.MailSubOperations mailSubOperationType = (CEnumerator.WrenchXchange.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                switch (mailSubOperationType)
                {
                    case CEnumerator.WrenchXchange.MailSubOperations.PROC_WRENCHXCHANGE_SENDING:
                        {
                            #region Notification
                            // Other content types, or a missing one, skip the whole block: the
                            // schema is not even loaded, yet the method still returns Success.
                            if (oMailList.mailHeader.CONTENT_TYPE != null && oMailList.mailHeader.CONTENT_TYPE == 1)//normal PS content type 
                            {
                                // Fills oDsMailSchema with the tables that the NewRow calls below
                                // index by name, so it has to run before any row is created.
                                GetInputSchema(CEnumerator.Mail.Operations.WRENCHXCHANGE, ref oDsMailSchema);
                                {
                                    // GetDefaultMail fills the subject and message through its ref
                                    // parameters. Only an explicit Failure aborts; any other
                                    // return code goes on to build rows. On Failure the schema is
                                    // already loaded but holds no rows.
                                    switch (GetDefaultMail(oMailList.mailHeader, ref lsDefSubj, ref lsDefMsg))
                                    {
                                        case CEnumerator.ReturnCode.Failure:
                                            return rc;
                                        default:
                                            // Exactly one main row is written per call. Only
                                            // OBJECT_ID[0] is stored, so a header listing ids 12
                                            // and 15 produces a row for 12 alone. Priority is
                                            // fixed at 0 and the object type is fixed at tethered
                                            // parts.
                                            olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIN].NewRow();
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_SUBJECT] = lsDefSubj;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_MESSAGE] = lsDefMsg;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_OPERATION] = liData;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_SUB_OPERATION] = (int)mailSubOperationType;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_PRIORITY] = 0;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_OBJECT_TYPE] = (int)CEnumerator.ObjectTypes.OBJECT_TETHERED_PARTS;
                                            olInputMainRow[CSchemaTables_Mail.COLUMN_EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                            // The main row is added before any recipient row;
                                            // recipient rows refer back to it only through the
                                            // shared process id.
                                            oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIN].Rows.Add(olInputMainRow);

                                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                            {
                                                List<int> internalUserIds = new List<int>();

                                                #region To Users

                                                // Distinct applies within one mode only, so one user
                                                // can appear in several modes. For example, entries
                                                // (5,To), (5,To), (7,CC), (5,CC) give To ids {5} and
                                                // CC ids {7,5}.
                                                internalUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO).Select(x => x.USER_ID).Distinct().ToList();
                                                if (internalUserIds.Count > 0)
                                                {
                                                    loInternalUserDS = new DataSet();

                                                    // All ids for the mode are joined into one
                                                    // comma-separated string, for example "7,5", and
                                                    // passed as a single query parameter, so one query
                                                    // runs per mode rather than per user.
                                                    asDefParams = new List<string>
                                                    {
                                                        string.Join(",", internalUserIds.ToList())
                                                    };

                                                    // One recipient row is added for each row the query
                                                    // returns. The number of recipients therefore
                                                    // follows the query result: an id the query does not
                                                    // return produces no row and no error.
                                                    loInternalUserDS = oDBManager.GetData(CSQLManager.GetSQL(CSQLModules.GENERAL_QUERIES, CSQLContextIds.QUERY_GET_USERS_ADMIN_ROLES_BY_IDS, asDefParams), false);
                                                    // A null result or a DataSet with no tables skips
                                                    // this mode silently, and the remaining modes are
                                                    // still processed.
                                                    if (loInternalUserDS != null && loInternalUserDS.Tables.Count > 0)
                                                    {
                                                        for (int iCounter = 0; iCounter < loInternalUserDS.Tables[0].Rows.Count; iCounter++)
                                                        {
                                                            // The same row variable that held the main row is
                                                            // reused; the main row has already been added to its
                                                            // table, so reassigning the variable does not affect
                                                            // it.
                                                            olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                            // A DBNull LOGIN_NAME becomes an empty string
                                                            // through ToString, so such a row is still added,
                                                            // with a blank login name.
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_LOGIN_NAME] = loInternalUserDS.Tables[0].Rows[iCounter]["LOGIN_NAME"].ToString();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.TO;

                                                            oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(olInputMainRow);

                                                        }
                                                    }
                                                }
                                                #endregion

                                                #region CC Users

                                                // Same lookup as the To group, run separately for
                                                // users whose mail mode is CC; an id present in both
                                                // groups gets one row in each.
                                                internalUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.USER_ID).Distinct().ToList();
                                                if (internalUserIds.Count > 0)
                                                {
                                                    loInternalUserDS = new DataSet();

                                                    asDefParams = new List<string>
                                                    {
                                                        string.Join(",", internalUserIds.ToList())
                                                    };

                                                    // Each mode issues its own query even when the id
                                                    // lists overlap, so a user listed under To and CC is
                                                    // looked up twice.
                                                    loInternalUserDS = oDBManager.GetData(CSQLManager.GetSQL(CSQLModules.GENERAL_QUERIES, CSQLContextIds.QUERY_GET_USERS_ADMIN_ROLES_BY_IDS, asDefParams), false);
                                                    if (loInternalUserDS != null && loInternalUserDS.Tables.Count > 0)
                                                    {
                                                        for (int iCounter = 0; iCounter < loInternalUserDS.Tables[0].Rows.Count; iCounter++)
                                                        {
                                                            olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_LOGIN_NAME] = loInternalUserDS.Tables[0].Rows[iCounter]["LOGIN_NAME"].ToString();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.CC;

                                                            oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(olInputMainRow);

                                                        }
                                                    }
                                                }
                                                #endregion

                                                #region BCC Users

                                                // Same lookup again for BCC users; this is the last
                                                // internal group, so its rows follow the To and CC
                                                // rows in the internal recipients table.
                                                internalUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.USER_ID).Distinct().ToList();
                                                if (internalUserIds.Count > 0)
                                                {
                                                    loInternalUserDS = new DataSet();

                                                    asDefParams = new List<string>
                                                    {
                                                        string.Join(",", internalUserIds.ToList())
                                                    };

                                                    loInternalUserDS = oDBManager.GetData(CSQLManager.GetSQL(CSQLModules.GENERAL_QUERIES, CSQLContextIds.QUERY_GET_USERS_ADMIN_ROLES_BY_IDS, asDefParams), false);
                                                    if (loInternalUserDS != null && loInternalUserDS.Tables.Count > 0)
                                                    {
                                                        for (int iCounter = 0; iCounter < loInternalUserDS.Tables[0].Rows.Count; iCounter++)
                                                        {
                                                            olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_LOGIN_NAME] = loInternalUserDS.Tables[0].Rows[iCounter]["LOGIN_NAME"].ToString();
                                                            olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.BCC;

                                                            oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(olInputMainRow);

                                                        }
                                                    }
                                                }
                                                #endregion

                                            }

                                            // External recipients need no database lookup: each
                                            // address from the request is written as given, with
                                            // no format check, and it is written even when the
                                            // internal group above was empty.
                                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                            {
                                                List<string> externalUserEmails = new List<string>();

                                                #region To External User Emails

                                                externalUserEmails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                                
                                                // An empty list for this mode simply leaves the loop
                                                // without adding rows.
                                                for (int iCounter = 0; iCounter < externalUserEmails.Count; iCounter++)
                                                {
                                                    olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_EXTERNAL_MAIL_ID] = externalUserEmails[iCounter];
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.TO;

                                                    oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(olInputMainRow);
                                                    
                                                }
                                                #endregion

                                                #region CC External User Emails

                                                // CC addresses are filtered on their own, so an
                                                // address given as both To and CC yields two rows
                                                // that differ only in mail mode.
                                                externalUserEmails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                                for (int iCounter = 0; iCounter < externalUserEmails.Count; iCounter++)
                                                {
                                                    olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_EXTERNAL_MAIL_ID] = externalUserEmails[iCounter];
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.CC;

                                                    oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(olInputMainRow);
                                                    
                                                }
                                                #endregion

                                                #region BCC External User Emails

                                                // BCC addresses are the last group written, after To
                                                // and CC, into the same external recipients table.
                                                externalUserEmails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                                for (int iCounter = 0; iCounter < externalUserEmails.Count; iCounter++)
                                                {
                                                    olInputMainRow = oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_PROCESS_ID] = liProcessId;
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_EXTERNAL_MAIL_ID] = externalUserEmails[iCounter];
                                                    olInputMainRow[CSchemaTables_Mail.COLUMN_MAIL_MODE] = (int)CEnumerator.Mail.MailMode.BCC;

                                                    oDsMailSchema.Tables[CSchemaConfigTable.TABLE_NAME_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(olInputMainRow);
                                                }
                                                #endregion
                                            }
                                            // Leaves the inner switch on GetDefaultMail's return
                                            // code; the break further down then leaves the sending
                                            // case of the outer switch.
                                            break;
                                    }
                                }
                            }
                            break;
                            #endregion
                        }
                    // Sub operations other than sending fall here and reach the Success assignment
                    // with nothing added to the schema.
                    default: break;
                }

                // Reached whenever no early return or exception occurred, including the paths that
                // added no rows at all.
                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception objException)
            {
                // The exception text is wrapped in a list and passed as the message parameter. rc
                // stays Failure, but rows already added to oDsMailSchema before the exception stay
                // in the caller's DataSet.
                oResult = new List<string>();
                oResult.Add(objException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, (int)CMessageCodes.WXC_INTERNAL_ERROR, oResult, (int)CEnumerator.MessageType.ERROR), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit, including both early returns, so the LEAVE trace always
                // pairs with the ENTER trace written at the start of the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LEAVE);
                oDiagnostics = null;
                oResult = null;
                asParamConfig = null;
            }
            // Returns Success only when the try block ran to its end; every other path returns
            // Failure.
            return rc;
        }
        #endregion Notification Operations
    }
}
