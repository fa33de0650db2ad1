/*
 * These CMail members handle mail housekeeping. ExternalMailOperations collects mail ids through
 * templated SQL and passes each one to ProcessExternalMail. DeleteMail and ChangeFolder each run
 * one templated statement for a single mail and the current login.
 * UpdateBatchMailIdTimeSheetReject groups rejected time-log mails by login and queues the SQL to
 * create one notification mail per group. It runs that SQL in a single call and then requests
 * scheduling for each new mail. Every method wraps its work in INBOUND and OUTBOUND diagnosis
 * calls, takes the server id, login name and client time zone from the shared moBaton, and reports
 * errors through moBaton.Messages as well as the returned code.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;
using System.Runtime.Remoting.Activation;
using System.Security.Cryptography;
using System.Web;

namespace PelvaNix
{
    public partial class CMail
    {
        #region INTERNAL_FUNCTIONS

        /// <summary>
        /// Three modes are chosen from the arguments. An iMailId of -1 sweeps the mails of this
        /// server and its administrators' servers. Any other iMailId with a non-empty login
        /// collects that user's mails. A positive iMailId is also processed on its own after the
        /// collected list. An iMailId of 0, or a negative value other than -1, with an empty login
        /// collects nothing, processes nothing and returns SUCCESS.
        /// </summary>
        public CEnumerator.ReturnCode ExternalMailOperations(int iMailId, string sLoginName, CEnumerator.Mail.MailOperationType eMailOperationType, CEnumerator.Mail.ExternalMailType eExtMailProcType,
            string sFromEmailId = "", string sFromEmailPwd = "", bool bFailureMailRequired = true, string sAccessKey = "", Int32 iAccessKeyType = -1)
        {
            DataSet dsMailLink;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> sSqlFragments;
            List<string> sLocalSql;
            int iMailBoxId = -1;
            // Set when any single ProcessExternalMail call does not return SUCCESS. At the end
            // this turns a SUCCESS into PARTIAL_SUCCESS.
            bool bOperationFailed = false;
            DateTime dtExpiryDate;
            // Default look-back window in days. It is used when neither the common setting nor the
            // user setting is positive.
            int iExpiryDays = 1;
            int iCommonExpireDays = 0;
            int iUserExpiryDays = 0;
            DataSet dsParams;
            string sSQLAdmins = string.Empty;
            string sServerIdFilter = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INBOUND_BIZLOGIC);
                oDbManager = new CDBManager(ref moBaton);

                dsParams = null;
                // The common expiry setting is read with no parameter set. It replaces the default
                // only when it is positive, so a value of 0 or a negative value keeps 1 day.
                oDbManager.GetFieldValue("CONFIG_MAIL", "EXT_MAIL_EXPIRY_DAYS", ref iCommonExpireDays, dsParams);
                if (iCommonExpireDays > 0)
                {
                    iExpiryDays = iCommonExpireDays;
                }

                sSqlFragments = new List<string>();


                if (iMailId == -1)
                {
                    sLocalSql = new List<string>();
                    sLocalSql.Add(moBaton.iServerId.ToString());
                    // Reads the administrator rows for this server. Each SERVER_ID returned widens
                    // the MAIL_ID filter built below.
                    sSQLAdmins = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.CommonFunctionalities.GET_ALL_ADMINISTRATORS, sLocalSql), "SERVER_ID");
                    dsMailLink = new DataSet();
                    dsMailLink = oDbManager.GetData(sSQLAdmins, false);
                    // The filter opens a parenthesis with a LIKE clause for this server's id
                    // followed by "0", and each administrator row adds an OR clause. For server 5
                    // with administrators 7 and 9, the closed result reads AND (MB.MAIL_ID LIKE
                    // '50%' OR MB.MAIL_ID LIKE '70%' OR MB.MAIL_ID LIKE '90%').
                    sServerIdFilter = string.Format(" AND (MB.MAIL_ID LIKE '{0}{1}%'", moBaton.iServerId.ToString(), "0");
                    if (dsMailLink != null && dsMailLink.Tables.Count > 0 && dsMailLink.Tables[0].Rows.Count > 0)
                    {
                        for (Int32 iIndex = 0; iIndex < dsMailLink.Tables[0].Rows.Count; iIndex++)
                        {
                            sServerIdFilter = string.Format(" {0} OR MB.MAIL_ID LIKE '{1}{2}%'", sServerIdFilter, dsMailLink.Tables[0].Rows[iIndex]["SERVER_ID"].ToString(), "0");
                        }
                    }
                    // The closing parenthesis must come after the loop, because the opening one is
                    // written in the first clause. With no administrator rows it closes the single
                    // own-server clause.
                    sServerIdFilter += ")";
                    DateTime dtExclSendTime = DateTime.Now;
                    // Mails older than this cutoff fall outside the window. With iExpiryDays = 3
                    // and a current date of the 10th, the cutoff is the 7th. It is written as
                    // yyyy/MM/dd in invariant culture so the SQL text does not depend on the
                    // server locale.
                    dtExpiryDate = dtExclSendTime.AddDays((iExpiryDays * -1));
                    // Only INCOMING and OUTGOING external types add a query. Any other value
                    // leaves sSqlFragments empty, so the sweep does nothing.
                    if (eExtMailProcType == CEnumerator.Mail.ExternalMailType.INCOMING)
                    {
                        sLocalSql = new List<string>();
                        sLocalSql.Add(dtExpiryDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        sLocalSql.Add(sServerIdFilter);
                        // The sweep templates take the cutoff date first and the server filter
                        // second. The field list is cut down to MAIL_ID and passed through
                        // MakeDistinct.
                        sSqlFragments.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.EXTERNAL_MAILS, sLocalSql), "MAIL_ID"), 0, ""));
                    }
                    else if (eExtMailProcType == CEnumerator.Mail.ExternalMailType.OUTGOING)
                    {
                        sLocalSql = new List<string>();
                        sLocalSql.Add(dtExpiryDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        sLocalSql.Add(sServerIdFilter);
                        sSqlFragments.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.EXT_MAILS_OUT, sLocalSql), "MAIL_ID"), 0, ""));
                    }
                }
                else if (sLoginName != string.Empty)
                {
                    dsParams = null;
                    CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName);
                    // The user's own expiry setting is read by LOGIN_NAME. A positive value
                    // overrides both the default and the common setting, so the precedence is
                    // user, then common, then 1 day.
                    oDbManager.GetFieldValue("USER_MSTR", "EXT_MAIL_EXPIRY_DAYS", ref iUserExpiryDays, dsParams);
                    if (iUserExpiryDays > 0)
                    {
                        iExpiryDays = iUserExpiryDays;
                    }
                    DateTime dtExclSendTime = DateTime.Now;
                    dtExpiryDate = dtExclSendTime.AddDays((iExpiryDays * -1));
                    // For an INCOMING operation the external type picks between two templates. An
                    // OUTGOING operation always uses the pending-mail template, whatever the
                    // external type.
                    if (eMailOperationType == CEnumerator.Mail.MailOperationType.INCOMING)
                    {
                        if (eExtMailProcType == CEnumerator.Mail.ExternalMailType.INCOMING)
                        {
                            sLocalSql = new List<string>();
                            sLocalSql.Add(sLoginName);
                            sLocalSql.Add(dtExpiryDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            // The per-user templates take the login name first and the cutoff date
                            // second, which is the reverse of the sweep templates' order.
                            sSqlFragments.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.INCOMING_EXT_MAILS, sLocalSql), "MAIL_ID"));
                        }
                        else if (eExtMailProcType == CEnumerator.Mail.ExternalMailType.OUTGOING)
                        {
                            sLocalSql = new List<string>();
                            sLocalSql.Add(sLoginName);
                            sLocalSql.Add(dtExpiryDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            sSqlFragments.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.OUTGOING_EXT_MAILS, sLocalSql), "MAIL_ID"));
                        }
                    }
                    else if (eMailOperationType == CEnumerator.Mail.MailOperationType.OUTGOING)
                    {
                        sLocalSql = new List<string>();
                        sLocalSql.Add(sLoginName);
                        sLocalSql.Add(dtExpiryDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        sSqlFragments.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.PENDING_EXT_MAILS, sLocalSql), "MAIL_ID"));
                    }
                }

                // Every gathered query is run together, and each returned MAIL_ID row becomes one
                // ProcessExternalMail call.
                if (sSqlFragments != null && sSqlFragments.Count > 0)
                {
                    dsMailLink = new DataSet();
                    dsMailLink = oDbManager.GetData(sSqlFragments);
                    if ((dsMailLink == null || dsMailLink.Tables.Count == 0 || dsMailLink.Tables[0].Rows.Count == 0) && iMailId < 1)
                    {
                        // Returning here is done only when no positive iMailId is waiting for the
                        // single-mail step below.
                        return CEnumerator.ReturnCode.SUCCESS;
                    }

                    // The loop checks for a null or table-less result itself. It can be reached
                    // with such a result when a positive iMailId skipped the early return above.
                    for (Int32 iIndex = 0; dsMailLink != null && dsMailLink.Tables.Count > 0 && iIndex < dsMailLink.Tables[0].Rows.Count; iIndex++)
                    {
                        // If MAIL_ID does not parse, TryParse sets iMailBoxId to 0, and that value
                        // is what gets passed on.
                        int.TryParse(dsMailLink.Tables[0].Rows[iIndex]["MAIL_ID"].ToString(), out iMailBoxId);

                        // A failed mail does not stop the loop. Only the flag records it, so the
                        // remaining mails are still processed.
                        if (ProcessExternalMail(iMailBoxId, sFromEmailId, sFromEmailPwd, bFailureMailRequired, sAccessKey, iAccessKeyType) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            bOperationFailed = true;
                        }
                    }
                }

                // The explicit mail is processed last, using the same sender, failure-mail and
                // access-key arguments as the collected mails.
                if (iMailId > 0)
                {
                    if (ProcessExternalMail(iMailId, sFromEmailId, sFromEmailPwd, bFailureMailRequired, sAccessKey, iAccessKeyType) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        bOperationFailed = true;
                    }
                }
                // This is reached only when the try block completes. An exception leaves FAILURE
                // in place and adds its text to the baton messages.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // The finally block also runs on the early SUCCESS return, so the OUTBOUND
                // diagnosis call is made on every path out of the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUTBOUND_BIZLOGIC);
                dsMailLink = null;
                oDbManager = null;
                oDiag = null;
                sSqlFragments = null;
                sLocalSql = null;
            }
            // Only a completed run can be downgraded. A FAILURE caused by an exception stays
            // FAILURE even if some mails also failed.
            if (eReturnCode == CEnumerator.ReturnCode.SUCCESS && bOperationFailed == true)
            {
                eReturnCode = CEnumerator.ReturnCode.PARTIAL_SUCCESS;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Deletes the Mail permanently when the operation is a delete from the Trashbox,
        /// otherwise moves the Mail to the Trashbox.
        /// </summary>
        public CEnumerator.ReturnCode DeleteMail(CEnumerator.Mail.Operations eOperation, int iMailId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> sSQL, sSqlFragments;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INBOUND_BIZLOGIC);
                //----validation checks
                if (iMailId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailMessages.INVALIDMAIL));
                    return eReturnCode;
                }
                //----end of validation checks
                sSqlFragments = new List<string>();

                // DELETE_FROM_TRASH picks the permanent-delete template, and every other operation
                // value picks DELETE_TO_TRASH. Both templates take the mail id and then the
                // current login name.
                if (eOperation == CEnumerator.Mail.Operations.DELETE_FROM_TRASH)
                {
                    sSQL = new List<string>();
                    sSQL.Add(iMailId.ToString());
                    sSQL.Add(moBaton.msLoginName);
                    sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.DELETE_FROM_TRASH, sSQL));
                }
                else
                {
                    sSQL = new List<string>();
                    sSQL.Add(iMailId.ToString());
                    sSQL.Add(moBaton.msLoginName);
                    sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.DELETE_TO_TRASH, sSQL));
                }

                CDBManager oDbManager = new CDBManager(ref moBaton);
                // Only a FAILURE return is treated as an error here. Any other code from
                // ExecuteSQL leads on to SUCCESS.
                if (oDbManager.ExecuteSQL(sSqlFragments) == CEnumerator.ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOBAL, 26));
                    return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUTBOUND_BIZLOGIC);
                oDiag = null;
                sSQL = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// The mail that is selected while the foldr is in Trash is changed to the target folder
        /// </summary>
        public CEnumerator.ReturnCode ChangeFolder(int iMailId, int iFolderId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> sSQL;
            DataSet dsParams;
            string sSQLStatement = string.Empty;
            string sUpdateFields = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INBOUND_BIZLOGIC);
                //----validation checks
                if (iMailId < 1 || iFolderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailMessages.INVALIDMAIL));
                    return eReturnCode;
                }
                //----end of validation checks
                dsParams = new DataSet();
                // The single FOLDER_ID parameter is turned into SET text by GetSetStatement, which
                // also receives the client time zone.
                CSQLManager.MakeParm(ref dsParams, "FOLDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iFolderId.ToString());
                sUpdateFields = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParams);
                sSQL = new List<string>();
                // The template's arguments are positional: the SET text, then the mail id, then
                // the current login name.
                sSQL.Add(sUpdateFields);
                sSQL.Add(iMailId.ToString());
                sSQL.Add(moBaton.msLoginName);
                sSQLStatement = CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.CHANGE_FOLDER_DELETED_MAIL, sSQL);

                CDBManager oDbManager = new CDBManager(ref moBaton);
                if (oDbManager.ExecuteSQL(sSQLStatement) == CEnumerator.ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOBAL, 26));
                    return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                dsParams = null;
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUTBOUND_BIZLOGIC);
                oDiag = null;
                sSQL = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Takes an INPUT_MAIN table with a string MAIL_ID column and uses its TL_ID column as
        /// well. For each login that appears on more than one looked-up row, it reserves a new mail
        /// id and writes it into BATCH_MAIL_ID of the matching input rows. It queues the update,
        /// mail insert, link and pending-flag SQL for that group, runs all of it in one call and
        /// then requests scheduling. It returns FAILURE for bad input, NO_CHANGE when the lookup is
        /// empty and SUCCESS when nothing needs batching.
        /// </summary>
        public CEnumerator.ReturnCode UpdateBatchMailIdTimeSheetReject(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            CUtility oUtilManager = new CUtility(ref moBaton);
            CTools oTools;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            Dictionary<string, KeyValuePair<Int32, List<string>>> dictionaryMailIdStore;
            DataSet dsMailLink = null;
            DataSet dsLinkData = null;
            DataRow[] drTlDetails = null;
            List<string> sSqlFragments;
            List<string> sLocalSql;
            string sIds = string.Empty;
            // The first element is the default subject prefix, which is replaced by SUBJECT_PREFIX
            // from the mail configuration when that value is not null.
            String[] sMailManager = { "WRENCH : ", "" };
            Int32 iNotifyMailId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INBOUND_BIZLOGIC);
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID") == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailMessages.INVALID_INPUT));
                    return eReturnCode;
                }
                oDbManager = new CDBManager(ref moBaton);
                oUtilManager = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                // The empty catch keeps the default prefix when the configuration query returns no
                // table or no row.
                try
                {
                    dsLinkData = new DataSet();
                    dsLinkData = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.LOAD_MAIL_CONFIG), false);
                    if (dsLinkData.Tables[0].Rows[0]["SUBJECT_PREFIX"] != DBNull.Value)
                    {
                        sMailManager[0] = dsLinkData.Tables[0].Rows[0]["SUBJECT_PREFIX"].ToString();
                    }
                }
                catch { }

                // The column is added when missing so that the BATCH_MAIL_ID assignment further
                // down cannot fail on an absent column.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_ID") == false)
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("BATCH_MAIL_ID", typeof(int));
                }

                // row.Field<string> needs MAIL_ID to be a string column. Empty ids and ids with
                // any non-digit character are dropped, and duplicates are removed. Input "12",
                // "12", "ab", "" yields just "12", and sIds then reads "12" or, for example,
                // "12,15".
                string[] sArrMailIds = oDsInput.Tables["INPUT_MAIN"]
                        .AsEnumerable()
                        .Where(row => !string.IsNullOrEmpty(row.Field<string>("MAIL_ID")))
                        .Select(row => row["MAIL_ID"] as string)
                        .Where(sMailId => sMailId.All(char.IsDigit))
                        .Distinct()
                        .ToArray();

                sIds = string.Join(",", sArrMailIds);
                sSqlFragments = new List<string>();
                sLocalSql = new List<string>();
                sLocalSql.Add(sIds);
                sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (Int32)CEnumerator.Mail.MailFunctionals.GET_ACCESSKEY_BATCH_COPY, sLocalSql));
                dsMailLink = oDbManager.GetData(sSqlFragments);
                // A null result, or a first table with no rows, means there is nothing to batch,
                // and the method returns NO_CHANGE.
                if (dsMailLink == null || (dsMailLink != null && dsMailLink.Tables.Count > 0 && dsMailLink.Tables[0].Rows.Count == 0))
                {
                    return CEnumerator.ReturnCode.NO_CHANGE;
                }

                dictionaryMailIdStore = new Dictionary<string, KeyValuePair<Int32, List<string>>>();
                for (int iIndex = 0; iIndex < dsMailLink.Tables[0].Rows.Count; iIndex++)
                {
                    // The MAIL_ID/TL_ID match includes the current row itself. The condition that
                    // decides grouping is the second one: the login must appear on more than one
                    // row. Example: login A on rows (12,T1) and (15,T2) is grouped; login B on a
                    // single row is skipped and gets no batch mail.
                    drTlDetails = dsMailLink.Tables[0].Select("MAIL_ID = " + dsMailLink.Tables[0].Rows[iIndex]["MAIL_ID"].ToString() + " AND TL_ID = " + dsMailLink.Tables[0].Rows[iIndex]["TL_ID"].ToString());

                    if (drTlDetails != null && drTlDetails.Length > 0 &&
                            dsMailLink.Tables[0].Select("LOGIN_NAME = '" + oTools.CompileSQL(dsMailLink.Tables[0].Rows[iIndex]["LOGIN_NAME"].ToString()) + "'").Length > 1)
                    {
                        // The first qualifying row for a login reserves one new mail id through
                        // GetNextId. Later rows for the same login only append their MAIL_ID to
                        // that login's list.
                        if (dictionaryMailIdStore.ContainsKey(drTlDetails[0]["LOGIN_NAME"].ToString()))
                        {
                            dictionaryMailIdStore[drTlDetails[0]["LOGIN_NAME"].ToString()].Value.Add(dsMailLink.Tables[0].Rows[iIndex]["MAIL_ID"].ToString());
                        }
                        else
                        {
                            iNotifyMailId = GetNextId(CEnumerator.Mail.Identifier.MAIL, 1);
                            dictionaryMailIdStore.Add(drTlDetails[0]["LOGIN_NAME"].ToString(),
                                    new KeyValuePair<Int32, List<string>>(iNotifyMailId, new List<string> { dsMailLink.Tables[0].Rows[iIndex]["MAIL_ID"].ToString() }));
                        }
                    }
                }
                // Accepting changes here marks the rows unchanged. The BATCH_MAIL_ID values
                // written below therefore remain as pending row modifications in the caller's
                // dataset, which is passed by ref.
                oDsInput.AcceptChanges();

                sSqlFragments = new List<string>();
                if (dictionaryMailIdStore.Count > 0)
                {
                    // ElementAt walks the dictionary's own order. Because the dictionary is not
                    // modified inside the loop, the same index returns the same entry on every
                    // call.
                    for (int iIndexRow = 0; iIndexRow < dictionaryMailIdStore.Count; iIndexRow++)
                    {
                        iNotifyMailId = dictionaryMailIdStore.ElementAt(iIndexRow).Value.Key;
                        sIds = string.Join(",", dictionaryMailIdStore.ElementAt(iIndexRow).Value.Value);
                        //update back the batch id back to the request tables to map them along
                        foreach (var oRow in oDsInput.Tables["INPUT_MAIN"].Select("MAIL_ID IN (" + sIds + ")"))
                        {
                            // The id is assigned as a string, and DataRow converts it to the int
                            // type of the BATCH_MAIL_ID column.
                            oRow["BATCH_MAIL_ID"] = iNotifyMailId.ToString();
                        }

                        dsLinkData = new DataSet();
                        // UPDATE_MAIL_ID receives the SET text for BATCH_MAIL_ID and the group's
                        // comma-separated mail ids.
                        CSQLManager.MakeParm(ref dsLinkData, "BATCH_MAIL_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNotifyMailId.ToString());
                        sLocalSql = new List<string>();
                        sLocalSql.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsLinkData));
                        sLocalSql.Add(sIds.ToString());
                        sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (Int32)CEnumerator.Mail.MailFunctionals.UPDATE_MAIL_ID, sLocalSql));

                        // The distinct TL_ID values of this group's input rows are used to fetch
                        // the rows shown in the notification table. A missing TL_ID column throws,
                        // and the outer catch turns that into FAILURE.
                        string[] sArrTLIds = oDsInput.Tables["INPUT_MAIN"].Select("MAIL_ID IN (" + sIds + ")").AsEnumerable().Select(row => Convert.ToString(row["TL_ID"])).Distinct().ToArray();
                        dsLinkData = new DataSet();
                        sLocalSql = new List<string>();
                        sLocalSql.Add(string.Join(",", sArrTLIds));
                        dsLinkData = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailFunctionals.GET_TIMESHEET_TASK_ID_REPLACED, sLocalSql), false);
                        // An empty detail lookup stops the whole method with NO_RECIPIENTS and
                        // FAILURE. Because no SQL has run yet, the fragments queued for earlier
                        // groups are discarded as well.
                        if (dsLinkData == null || (dsLinkData != null && dsLinkData.Tables.Count > 0 && dsLinkData.Tables[0].Rows.Count == 0))
                        {
                            sLocalSql = new List<string>();
                            sLocalSql.Add("time log");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAIL, (int)CEnumerator.Mail.MailMessages.NO_RECIPIENTS, sLocalSql));
                            return eReturnCode;
                        }

                        string[] sSubjectMessage = new string[2];
                        sSubjectMessage[0] = "Time logs rejected.";
                        // The body holds a heading line, an HTML table of the fetched rows and a
                        // small grey footer with the batch mail id. It is then wrapped in a pre
                        // element that sets the font.
                        sSubjectMessage[1] = "The following time logs are rejected</br>" + oTools.CreateHTMLTable(dsLinkData.Tables[0], true) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iNotifyMailId.ToString() + "</p>";
                        sSubjectMessage[1] = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sSubjectMessage[1] + "</pre>";
                        //insert a mail, pick sender as the current user

                        dsLinkData = new DataSet();
                        // The MAIL_BOX insert uses the reserved id, with the current login as
                        // sender, the prefixed subject, the send time at minute accuracy and zero
                        // priority, attachment and pop status. OPERATION_ID comes from GetHashCode
                        // on the TIMESHEET_REJECT value, which for an int-backed enum equals its
                        // numeric value.
                        CSQLManager.MakeParm(ref dsLinkData, "MAIL_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNotifyMailId.ToString());
                        CSQLManager.MakeParm(ref dsLinkData, "MAIL_FROM", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName);
                        CSQLManager.MakeParm(ref dsLinkData, "SUBJECT", CEnumerator.DBManager.DataTypes.STRING, sMailManager[0] + sSubjectMessage[0]);
                        CSQLManager.MakeParm(ref dsLinkData, "MESSAGE", CEnumerator.DBManager.DataTypes.STRING, sSubjectMessage[1]);
                        CSQLManager.MakeParm(ref dsLinkData, "DATE_SENT", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE));
                        CSQLManager.MakeParm(ref dsLinkData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Modules.MAIL).ToString());
                        CSQLManager.MakeParm(ref dsLinkData, "PRIORITY", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                        CSQLManager.MakeParm(ref dsLinkData, "HAS_ATTACHMENT", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                        CSQLManager.MakeParm(ref dsLinkData, "POP_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                        CSQLManager.MakeParm(ref dsLinkData, "OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, CEnumerator.ScheduleType.TIMESHEET_REJECT.GetHashCode().ToString());
                        sSqlFragments.Add(CSQLManager.GetSQL("MAIL_BOX", dsLinkData));

                        dsLinkData = null;
                        sLocalSql = new List<string>();
                        sLocalSql.Add(iNotifyMailId.ToString());
                        // Only the first mail id of the group is passed to INSERT_BATCH_MAIL_ID,
                        // together with the new batch id.
                        sLocalSql.Add(dictionaryMailIdStore.ElementAt(iIndexRow).Value.Value.First());
                        sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (Int32)CEnumerator.Mail.MailFunctionals.INSERT_BATCH_MAIL_ID, sLocalSql));

                        sLocalSql = new List<string>();
                        sLocalSql.Add(iNotifyMailId.ToString());
                        sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (Int32)CEnumerator.Mail.MailFunctionals.MAKE_MASTERMINDED, sLocalSql));

                        //Mark All Replaced Time logs EXT_MAIL_PENDING = 0
                        dsLinkData = new DataSet();
                        // The pending-flag update is applied to the same comma-separated mail-id
                        // list that received the batch id.
                        CSQLManager.MakeParm(ref dsLinkData, "EXT_MAIL_PENDING", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                        sLocalSql = new List<string>();
                        sLocalSql.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsLinkData));
                        sLocalSql.Add(sIds.ToString());
                        sSqlFragments.Add(CSQLManager.GetSQL(CEnumerator.Modules.MAIL, (Int32)CEnumerator.Mail.MailFunctionals.MARK_EXT_MAIL_PENDING, sLocalSql));
                    }
                }
                //	execute the sqlfrags
                if (sSqlFragments.Count > 0)
                {
                    oDbManager = new CDBManager(ref moBaton);
                    if (oDbManager.ExecuteSQL(sSqlFragments) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOBAL, 26));
                        return CEnumerator.ReturnCode.FAILURE;
                    }
                    // Each batch mail is requested for scheduling once its inserts are stored.
                    foreach (KeyValuePair<string, KeyValuePair<Int32, List<string>>> oBatch in dictionaryMailIdStore)
                    {
                        // Scheduling is requested only after the SQL succeeds, using the reserved
                        // mail id, the TIMELINK object and the value 4.
                        oUtilManager.ScheduledProcessRequest(oBatch.Value.Key, CEnumerator.Objects.TIMELINK, 4);
                    }
                }
                // If no login had more than one row, the dictionary is empty and nothing is
                // executed, yet SUCCESS is still returned.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // FAILURE is set explicitly here because the return code may have been changed
                // earlier in the try block.
                eReturnCode = CEnumerator.ReturnCode.FAILURE;
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                dsLinkData = null;
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUTBOUND_BIZLOGIC);
                oDiag = null;
                oDbManager = null;
                sSqlFragments = null;
                sIds = string.Empty;
                dsMailLink = null;
                dictionaryMailIdStore = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
