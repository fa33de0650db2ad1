/*
 * Turns a mail request into rows for sending, and lists mails for an object. NotifyMail checks the
 * MailList header and fills oDsMailSchema for notification and submittal mails of content type 1.
 * It adds one INPUT_MAIN row, looks up login names for internal users by To, Cc and Bcc mode, and
 * adds external addresses as given. All rows share one tagged process id. GetMailList turns a
 * filter DataSet into an SQL clause, picks a query by whether an object id is given, and names the
 * result table. Both methods report errors through moBaton.Messages and return a code instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.DirectoryServices;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using System.IO.Compression;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CMail
    {

        /// <summary>
        /// INPUT instructions will be formed
        /// </summary>
        /// <param name="oMailList"></param>        
        /// <param name="oDsMailSchema">DataSet for Input Format</param>
        /// <returns>Returns a DataSet containing all INPUT</returns>
        private Wrench_Shared.CEnumerator.ReturnCode NotifyMail(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Enter is logged at the start of the try and exit in the finally, so both are logged
            // even when the method returns early from inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMail oCProjectMail = null;

            List<string> strParam = new List<string>();
            List<string> OslthtmlMessage = new List<string>();
            List<string> EmailtoList = new List<string>();

            // Starts as failure, so early returns and caught exceptions give failure; only the
            // assignment after the switch turns it into success.
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailure;
            int iOperationId = -1;

            string sMessageSubject = string.Empty;
            string sMessageContent = string.Empty;
            int iProcessId = 1;

            DataRow dr = null;
            string sMessage = "";
            List<int> oLstIntUsers = null;
            List<string> oLstStrengths = null;
            string sScope = "";
            DataSet dsUser = null;
            string[] sStatId = new string[2];

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEnter);

                // The same manager runs the login-name query for each of the three internal mail
                // modes.
                oDBManager = new CDBManager(ref moBaton);

                CUtility oCUtility = new CUtility(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                // A second CMail on the same baton, used here only to load the send-mail input
                // schema into oDsMailSchema.
                oCProjectMail = new CMail(ref moBaton);
                DataSet oDsMailOutPut = new DataSet();
                List<int> lstObjectIds = new List<int>();

                // A null list, null header, null or empty OBJECT_ID list, or a sub operation below
                // 1 adds the eObjectIdEmpty message and returns failure. The finally block still
                // runs.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                   CEnumerator.Modules.MAIL,
                   (int)Wrench_MessageBank.CMsgNo.eObjectIdEmpty,
                   null, (int)CEnumerator.MessageType.eFailure));
                    return returnCode;

                }
                else
                {

                    iOperationId = (int)oMailList.mailHeader.OPERATION_ID;

                    iProcessId = (int)oMailList.PROCESS_ID;
                    // Appends the digits "1" and "0" to the process id, e.g. 7 gives "710" and
                    // then 710, and -5 gives -510. If the joined text no longer fits an int, e.g.
                    // 300000000 gives "30000000010", TryParse fails and the untagged id is kept.
                    iProcessId = int.TryParse(iProcessId.ToString() + 1.ToString() + 0.ToString(), out int iTaggedId) ? iTaggedId : iProcessId;

                    // Only notification and submittal sub operations build rows. Any other value
                    // leaves the switch with nothing added and still returns success.
                    switch (((CEnumerator.Mail.MailSubOperation)oMailList.mailHeader.SUB_OPERATION_ID))
                    {
                        case CEnumerator.Mail.MailSubOperation.eNotificationMail:
                        case CEnumerator.Mail.MailSubOperation.eSubmittalMail:
                            // Content types other than 1 add nothing to oDsMailSchema but still
                            // reach the success assignment.
                            if (oMailList.mailHeader.CONTENT_TYPE == 1)
                            {
                                // The row code below needs this schema to hold INPUT_MAIN and both
                                // recipient tables with the columns it writes. A missing table or
                                // column throws and is caught as failure.
                                oCProjectMail.GetInputSchema(CEnumerator.Mail.Operations.eSendMail, ref oDsMailSchema);
                                // Subject and content come from the header. On failure this method
                                // returns failure without adding a message of its own.
                                if ((int)GetDefaultMail(oMailList.mailHeader, ref sMessageSubject, ref sMessageContent) == (int)CEnumerator.ReturnCode.eFailure)
                                {
                                    return returnCode;
                                }
                                // If either subject or content is empty, no main row and no
                                // recipient rows are added, yet the method still returns success.
                                if (!string.IsNullOrEmpty(sMessageSubject) && !string.IsNullOrEmpty(sMessageContent))
                                {
                                    // Every row built from here on carries the same PROCESS_ID,
                                    // which ties the recipient rows to this main row.
                                    dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].NewRow();
                                    dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                    dr[CEnumerator.Mail.MailHeaders.SUBJECT.ToString()] = sMessageSubject;
                                    dr[CEnumerator.Mail.MailHeaders.MESSAGE.ToString()] = sMessageContent;
                                    dr[CEnumerator.Mail.MailHeaders.OPERATION_ID.ToString()] = iOperationId;
                                    dr[CEnumerator.Mail.MailHeaders.PRIORITY.ToString()] = (int)CEnumerator.Mail.MailPriority.eLow;
                                    // Only the first object id is stored, even when the header
                                    // lists more.
                                    dr[CEnumerator.Mail.MailHeaders.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                    // The object type is fixed as project document, whatever the
                                    // header holds.
                                    dr[CEnumerator.Mail.MailHeaders.OBJECT_TYPE.ToString()] = (int)CEnumerator.Mail.MailObjectType.eProject_Document;
                                    dr[CEnumerator.Mail.MailHeaders.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    dr[CEnumerator.Mail.MailHeaders.SUB_OPERATION_ID.ToString()] = oMailList.mailHeader.SUB_OPERATION_ID;
                                    oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIN.ToString()].Rows.Add(dr);

                                    // Mail modes 0, 1 and 2 are read in three passes. Entries with
                                    // any other MAIL_MODE are skipped.
                                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                    {
                                        // 0(To), 1(Cc), 2(Bcc)
                                        #region to 
                                        oLstIntUsers = new List<int>();
                                        // Ids are made distinct within one mode only, so a user
                                        // listed as both To and Cc gets a row in each mode.
                                        oLstIntUsers = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eTo).Select(x => x.USER_ID).Distinct().ToList();
                                        if (oLstIntUsers.Count > 0)
                                        {
                                            dsUser = new DataSet();
                                            oLstStrengths = new List<string>();
                                            // The distinct ids go to the query as one comma-joined
                                            // argument, e.g. users 3, 7 and 9 give "3,7,9".
                                            oLstStrengths.Add(string.Join(",", oLstIntUsers.ToList()));
                                            dsUser = oDBManager.GetData(CSQLManager.GetSQL(
                                            Wrench_Shared.CEnumerator.Modules.ADMINISTRATION,
                                            (int)CEnumerator.Administration.SubOperations.ePermittedUserLoginNames,
                                            oLstStrengths), false);

                                            // One recipient row is added per row the query
                                            // returns. Ids the query does not match add no
                                            // recipient, and only the first result table is read.
                                            if (dsUser != null && dsUser.Tables.Count > 0)
                                            {
                                                for (int index = 0; index < dsUser.Tables[0].Rows.Count; index++)
                                                {
                                                    dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                    dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                                    // A DBNull login name becomes an empty string
                                                    // through ToString.
                                                    dr[CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()] = dsUser.Tables[0].Rows[index][CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()].ToString();
                                                    dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eTo;
                                                    oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dr);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region cc
                                        // Same lookup as the To pass, but it adds the Cc users
                                        // with mode Cc.
                                        oLstIntUsers = new List<int>();
                                        oLstIntUsers = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eCc).Select(x => x.USER_ID).Distinct().ToList();
                                        if (oLstIntUsers.Count > 0)
                                        {
                                            dsUser = new DataSet();
                                            oLstStrengths = new List<string>();
                                            oLstStrengths.Add(string.Join(",", oLstIntUsers.ToList()));
                                            dsUser = oDBManager.GetData(CSQLManager.GetSQL(
                                            Wrench_Shared.CEnumerator.Modules.ADMINISTRATION,
                                            (int)CEnumerator.Administration.SubOperations.ePermittedUserLoginNames,
                                            oLstStrengths), false);

                                            if (dsUser != null && dsUser.Tables.Count > 0)
                                            {
                                                for (int index = 0; index < dsUser.Tables[0].Rows.Count; index++)
                                                {
                                                    dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                    dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                                    dr[CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()] = dsUser.Tables[0].Rows[index][CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()].ToString();
                                                    dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eCc;
                                                    oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dr);
                                                }
                                            }
                                        }
                                        #endregion

                                        #region bcc
                                        // Same lookup again for Bcc users. dsUser and
                                        // oLstStrengths are rebuilt for each mode, so results
                                        // never carry over between passes.
                                        oLstIntUsers = new List<int>();
                                        oLstIntUsers = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eBcc).Select(x => x.USER_ID).Distinct().ToList();
                                        if (oLstIntUsers.Count > 0)
                                        {
                                            dsUser = new DataSet();
                                            oLstStrengths = new List<string>();
                                            oLstStrengths.Add(string.Join(",", oLstIntUsers.ToList()));
                                            dsUser = oDBManager.GetData(CSQLManager.GetSQL(
                                            Wrench_Shared.CEnumerator.Modules.ADMINISTRATION,
                                            (int)CEnumerator.Administration.SubOperations.ePermittedUserLoginNames,
                                            oLstStrengths), false);

                                            if (dsUser != null && dsUser.Tables.Count > 0)
                                            {
                                                for (int index = 0; index < dsUser.Tables[0].Rows.Count; index++)
                                                {
                                                    dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                    dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                                    dr[CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()] = dsUser.Tables[0].Rows[index][CEnumerator.User.UserHeaders.LOGIN_NAME.ToString()].ToString();
                                                    dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eBcc;
                                                    oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dr);
                                                }
                                            }
                                        }
                                        #endregion
                                    }

                                    // External recipients need no database lookup. Each address is
                                    // stored as given, one row per distinct address and mode.
                                    if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                    {
                                        // 0(To), 1(Cc), 2(Bcc)
                                        #region to 
                                        EmailtoList = new List<string>();
                                        // Distinct compares the address strings exactly, so the
                                        // same address in different letter case is added twice.
                                        EmailtoList = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eTo).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int index = 0; index < EmailtoList.Count; index++)
                                        {
                                            dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                            dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                            dr[CEnumerator.Mail.MailHeaders.EXTERNAL_MAIL_ID.ToString()] = EmailtoList[index];
                                            dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eTo;
                                            oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dr);
                                        }
                                        #endregion

                                        #region cc
                                        // The Cc pass reuses EmailtoList with a fresh filter, so
                                        // To addresses are not carried into it.
                                        EmailtoList = new List<string>();
                                        EmailtoList = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eCc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int index = 0; index < EmailtoList.Count; index++)
                                        {
                                            dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                            dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                            dr[CEnumerator.Mail.MailHeaders.EXTERNAL_MAIL_ID.ToString()] = EmailtoList[index];
                                            dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eCc;
                                            oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dr);
                                        }
                                        #endregion

                                        #region bcc
                                        // Bcc is built last. An address given in all three modes
                                        // appears three times, once with each mode value.
                                        EmailtoList = new List<string>();
                                        EmailtoList = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailIMEMode.eBcc).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int index = 0; index < EmailtoList.Count; index++)
                                        {
                                            dr = oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                            dr[CEnumerator.Mail.MailHeaders.PROCESS_ID.ToString()] = iProcessId;
                                            dr[CEnumerator.Mail.MailHeaders.EXTERNAL_MAIL_ID.ToString()] = EmailtoList[index];
                                            dr[CEnumerator.Mail.MailHeaders.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailIMEMode.eBcc;
                                            oDsMailSchema.Tables[CEnumerator.Mail.MailTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dr);
                                        }
                                        #endregion
                                    }
                                }
                            }
                            break;
                    }
                }
                // Also reached when the sub operation or content type built no rows, so success
                // does not mean a main row exists.
                returnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception oException)
            {
                // The exception text goes in as the parameter of the generic failure message, and
                // returnCode stays failure.
                OslthtmlMessage = new List<string>();
                OslthtmlMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                CEnumerator.Modules.MAIL,
                (int)Wrench_MessageBank.CMsgNo.eFailure,
                OslthtmlMessage,
                (int)CEnumerator.MessageType.eFailure));
            }
            finally
            {
                // Exit is logged on every path, including the validation and GetDefaultMail early
                // returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                oDiagnostics = null;
                #region Object Destruction

                OslthtmlMessage = null;
                oCProjectMail = null;
                oLstStrengths = null;
                #endregion
            }
            return returnCode;
        }

        public Wrench_Shared.CEnumerator.ReturnCode GetMailList(int iObjectType, int iObjectId, DataSet oDsFilterCondition, ref DataSet oDsMailOutPut)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays failure unless the query completes; the negative object type check and any
            // exception both leave it unchanged.
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.eFailure;
            CDBManager oDBManager = null;
            List<string> OSLMessage = null;
            List<string> oSqlStrements = null;
            List<string> tablenames = null;
            List<string> oSQLParam = null;
            CUtility oCUtility = null;
            string sActivityFilter = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.eEnter);

                // Zero is accepted. Only negative types throw, and the catch below turns that into
                // a failure code plus a NOTIFICATION message carrying the exception text.
                if (iObjectType < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)CMsgNo.eObjectType, null));
                }

                oCUtility = new CUtility(ref moBaton);

                // A filter is built only when the first filter table has rows; a null, tableless
                // or empty DataSet gives no filter.
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > 0
                    && oDsFilterCondition.Tables[0].Rows.Count > 0)
                {
                    sActivityFilter = oCUtility.MakeFilterCondition(oDsFilterCondition);
                }
                else
                {
                    sActivityFilter = string.Empty;
                }
                // A filter not already starting with "and" is wrapped so it can be appended to the
                // query's WHERE clause. For example, "STATUS = 2" becomes " AND ( STATUS = 2 ) ".
                // Case and leading spaces are ignored in this check.
                if (sActivityFilter.Length > 0 && !sActivityFilter.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
                {
                    sActivityFilter = " AND ( " + sActivityFilter + " ) ";
                }

                oSqlStrements = new List<string>();

                tablenames = new List<string>();

                // An object id above zero selects the scoped query, with parameters in the order
                // type, id, filter, login. Zero or less selects the grid query with type, filter,
                // login, so the order must match each SQL template.
                if (iObjectId > 0)
                {
                    oSQLParam = new List<string>();
                    oSQLParam.Add(iObjectType.ToString());
                    oSQLParam.Add(iObjectId.ToString());
                    oSQLParam.Add(sActivityFilter);
                    // The current login name is passed last, so the query can use the calling
                    // user.
                    oSQLParam.Add(moBaton.msLoginName);
                    oSqlStrements.Add(CSQLManager.GetSQL(
                                   CEnumerator.Modules.NOTIFICATION,
                                   (int)CEnumerator.Mail.SubOperation.eGetMailList_GridScopeValid,
                                   oSQLParam));
                }
                else
                {
                    oSQLParam = new List<string>();
                    oSQLParam.Add(iObjectType.ToString());
                    oSQLParam.Add(sActivityFilter);
                    oSQLParam.Add(moBaton.msLoginName);
                    oSqlStrements.Add(CSQLManager.GetSQL(
                                   CEnumerator.Modules.NOTIFICATION,
                                   (int)CEnumerator.Mail.SubOperation.eGetMailList_Grid,
                                   oSQLParam));
                }

                // One table name per statement, in the same order. The renaming below relies on
                // GetData returning tables in statement order.
                tablenames.Add(CEnumerator.Mail.MailTables.MAIL_LIST.ToString());
                // The caller's DataSet reference is replaced, first by an empty set and then by
                // the query result.
                oDsMailOutPut = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                oDsMailOutPut = oDBManager.GetData(oSqlStrements, false);

                // A null or tableless result skips renaming but still returns success, so callers
                // must check oDsMailOutPut themselves.
                if (oDsMailOutPut != null && oDsMailOutPut.Tables.Count > 0)
                {
                    for (int i = 0; i < tablenames.Count; i++)
                    {
                        // If GetData returns fewer tables than names, this index throws and the
                        // catch reports failure.
                        oDsMailOutPut.Tables[i].TableName = tablenames[i];
                    }
                }

                returnCode = Wrench_Shared.CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception oException)
            {
                // Errors here are reported under the NOTIFICATION module, while NotifyMail reports
                // under MAIL.
                OSLMessage = new List<string>();
                OSLMessage.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                CEnumerator.Modules.NOTIFICATION,
                (int)Wrench_MessageBank.CMsgNo.eFailure,
                OSLMessage,
                (int)CEnumerator.MessageType.eFailure));
            }
            finally
            {
                // Exit is logged even when the negative object type check threw.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                #region Variable Destruction

                OSLMessage = null;
                oDBManager = null;
                oDiagnostics = null;
                oSQLParam = null;
                oSqlStrements = null;
                #endregion
            }
            return returnCode;
        }

    }
}
