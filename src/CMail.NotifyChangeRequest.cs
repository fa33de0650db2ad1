/*
 * Builds the notification for a change request by filling the caller's mail schema DataSet; it
 * does not send anything itself. It first checks the request header and recipients. It then loads
 * the NEW_MAIL input schema into oDsMailSchema and takes the default subject and body. Next it
 * adds one main row, recipient rows for internal users (resolved to login names through a
 * user-details query) and rows for external addresses. Only the four change-request sub-operations
 * with STANDARD content produce rows; other combinations return success without this method
 * touching the DataSet. Failures are reported through messages added to moBaton and a
 * NOT_CONSTRUCTED return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;

using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;


using Microsoft.Exchange.WebServices;
using System.Web;

using System.DirectoryServices;
using MailBee.Mime;

using Msg = System.Net.Mail.MailMessage;
using Smtp = System.Net.Mail.SmtpClient;
using SmtpDeliveryMethod = System.Net.Mail.SmtpDeliveryMethod;

namespace PelvaNix
{
    public partial class CMail
    {
        //**************************************************
        // Send notification email for changal request
        //**************************************************
        private CEnumerator.ReturnCode NotifyChangeRequest(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // The ENTER call below is paired with the EXIT call in the finally block, so the exit
            // trace is written on every path, including the early validation returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            List<string> oParams = new List<string>();
            List<string> sQueryList = new List<string>();
            List<string> sList = new List<string>();
            // Starts as NOT_CONSTRUCTED and is set to GS_OK only once all rows are built, so an
            // exception anywhere in the try leaves the method returning failure.
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.NOT_CONSTRUCTED;

            int iProcessId = -1;
            int opCode = -1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            int iPriority = 1;


            DataRow drNew = null;
            string sTargetUser = string.Empty;
            DataSet foDs = null;

            string[] sTemp = new string[2];

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                oDBM = new CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                DataSet oDs = new DataSet();
                List<Int32> lInternal = new List<Int32>();
                
                // Rejects the request when the list, its header or its object IDs are missing or
                // empty, or when the sub-operation ID is below 1. The caller then gets
                // INVALID_MAIL_REQUEST in moBaton.Messages, and no schema is loaded.
                if ((oMailList == null) ||
                    (oMailList.mailHeader == null) ||
                    (oMailList.mailHeader.OBJECT_ID == null) ||
                    (oMailList.mailHeader.OBJECT_ID.Count == 0) ||
                    (oMailList.mailHeader.SUB_OPERATION_ID < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MES_BIZ_MAIL, (int)CEnumerator.Mail.Messages.INVALID_MAIL_REQUEST, null, (int)CEnumerator.MessageType.COMPLETE));
                    return CEnumerator.ReturnCode.NOT_CONSTRUCTED;
                }

                //External Mail Type Validation
                if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.STANDARD)
                {
                    // A STANDARD mail needs at least one recipient in either list. For example, no
                    // internal users plus one external address passes, while both lists null or
                    // empty fails.
                    if (((oMailList.mailInternalUsers == null) || (oMailList.mailInternalUsers.Count == 0)) &&
                        ((oMailList.mailExternalUsers == null) || (oMailList.mailExternalUsers.Count == 0)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MES_BIZ_MAIL, (int)CEnumerator.Mail.Messages.INVALID_MAIL_REQUEST, null, (int)CEnumerator.MessageType.COMPLETE));
                        return CEnumerator.ReturnCode.NOT_CONSTRUCTED;
                    }
                }

                // PROCESS_ID is nullable. Reading Value when it has none throws, which lands in
                // the catch block and returns NOT_CONSTRUCTED with a MAIL_CONSTRUCT_FAILURE
                // message.
                iProcessId = oMailList.PROCESS_ID.Value;
                opCode = oMailList.mailHeader.OPERATION_ID;

                // The header's numeric sub-operation is cast straight to the enum. A value with no
                // matching case below skips the switch and still ends in GS_OK with nothing added.
                CEnumerator.ChangeProposal.MailSubOperation enSubOperation = (CEnumerator.ChangeProposal.MailSubOperation)oMailList.mailHeader.SUB_OPERATION_ID;
                switch (enSubOperation)
                {
                    case CEnumerator.ChangeProposal.MailSubOperation.CHANGE_REQUEST_APPROVER_USER_MAIL:
                    case CEnumerator.ChangeProposal.MailSubOperation.CHANGE_REQUEST_REPORTING_USER_MAIL:
                    case CEnumerator.ChangeProposal.MailSubOperation.CHANGE_REQUEST_REVIEWER_USER_MAIL:
                    case CEnumerator.ChangeProposal.MailSubOperation.CHANGE_REQUEST_SPOC_USER_MAIL:

                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.MailContentType.STANDARD)
                        {
                            // Loads the NEW_MAIL input tables into oDsMailSchema through the ref
                            // parameter; every table lookup by name below depends on this step
                            // having run first.
                            GetInputSchema(CEnumerator.Mail.Operations.NEW_MAIL, ref oDsMailSchema);
                            // Subject and body come from GetDefaultMail using the header. If it
                            // reports NOT_CONSTRUCTED the method returns at once, after the schema
                            // load but before any row is added.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.NOT_CONSTRUCTED)
                            {
                                return CEnumerator.ReturnCode.NOT_CONSTRUCTED;
                            }

                            // Exactly one main row is added per call. Priority is always CRITICAL
                            // here, and only the first entry of OBJECT_ID is stored even when the
                            // list holds several.
                            drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIN].NewRow();
                            drNew[CDSConst.PROCESS_ID] = iProcessId;
                            drNew[CDSConst.SUBJECT] = sSubject;
                            drNew[CDSConst.MESSAGE] = sMessage;

                            drNew[CDSConst.OPERATION_ID] = opCode;
                            drNew[CDSConst.SUB_OPERATION_ID] = (int)enSubOperation;
                            drNew[CDSConst.PRIORITY] = (int)CEnumerator.MessagePriority.CRITICAL;
                            drNew[CDSConst.OBJECT_ID] = oMailList.mailHeader.OBJECT_ID[0];
                            // OBJECT_TYPE is fixed to INTERNAL_USER whatever recipients follow.
                            drNew[CDSConst.OBJECT_TYPE] = (int)CEnumerator.Mail.MailObjectType.INTERNAL_USER;
                            drNew[CDSConst.EXT_MAIL_TYPE] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            oDsMailSchema.Tables[CConst.OP_INPUT_MAIN].Rows.Add(drNew);

                            // Internal users are handled in three passes, TO, CC then BCC, each
                            // querying the database separately. A pass whose mode has no users
                            // makes no query.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                lInternal = new List<int>();

                                // Distinct removes repeated IDs within one mode only, so a user
                                // listed as both TO and CC gets a row in each mode.
                                lInternal = (from items in oMailList.mailInternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO
                                             select items.USER_ID).Distinct().ToList();

                                if (lInternal.Count > 0)
                                {
                                    foDs = new DataSet();
                                    sList = new List<string>();

                                    // The distinct IDs become one comma-separated parameter for
                                    // the GET_USER_DETAILS_BY_IDS query. For example, IDs 7, 3, 7
                                    // under TO give the list [7, 3] and the single string "7,3".
                                    sList.Add(string.Join(",", lInternal.ToList()));
                                    foDs = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SYS_UTIL, (int)CEnumerator.Utilities.Queries.GET_USER_DETAILS_BY_IDS, sList), false);

                                    // Only the first table of the result is read. A null result or
                                    // one with no tables adds no recipients and raises no error,
                                    // and IDs the query does not return simply get no row.
                                    if (foDs != null && foDs.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < foDs.Tables[0].Rows.Count; i++)
                                        {
                                            drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            drNew[CDSConst.PROCESS_ID] = iProcessId;
                                            // Recipients are stored by LOGIN_NAME, not by user ID,
                                            // so the number of rows follows what the query
                                            // returned rather than the number of IDs sent.
                                            drNew[CDSConst.LOGIN_NAME] = foDs.Tables[0].Rows[i][CDSConst.LOGIN_NAME].ToString();
                                            drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.TO;
                                            oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(drNew);
                                        }
                                    }
                                }
                                #region * CC *
                                // Same lookup as the TO pass, with the resulting rows tagged CC.
                                lInternal = new List<int>();

                                lInternal = (from items in oMailList.mailInternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC
                                             select items.USER_ID).Distinct().ToList();

                                if (lInternal.Count > 0)
                                {
                                    foDs = new DataSet();
                                    sList = new List<string>();

                                    sList.Add(string.Join(",", lInternal.ToList()));
                                    foDs = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SYS_UTIL, (int)CEnumerator.Utilities.Queries.GET_USER_DETAILS_BY_IDS, sList), false);

                                    if (foDs != null && foDs.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < foDs.Tables[0].Rows.Count; i++)
                                        {
                                            drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            drNew[CDSConst.PROCESS_ID] = iProcessId;
                                            drNew[CDSConst.LOGIN_NAME] = foDs.Tables[0].Rows[i][CDSConst.LOGIN_NAME].ToString();
                                            drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.CC;
                                            oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(drNew);
                                        }
                                    }
                                }
                                #endregion
                                #region * BCC *
                                // Same lookup again for BCC. lInternal is rebuilt in each pass, so
                                // IDs never carry over between modes.
                                lInternal = new List<int>();

                                lInternal = (from items in oMailList.mailInternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC
                                             select items.USER_ID).Distinct().ToList();

                                if (lInternal.Count > 0)
                                {
                                    foDs = new DataSet();
                                    sList = new List<string>();

                                    sList.Add(string.Join(",", lInternal.ToList()));
                                    foDs = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SYS_UTIL, (int)CEnumerator.Utilities.Queries.GET_USER_DETAILS_BY_IDS, sList), false);

                                    if (foDs != null && foDs.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < foDs.Tables[0].Rows.Count; i++)
                                        {
                                            drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].NewRow();
                                            drNew[CDSConst.PROCESS_ID] = iProcessId;
                                            drNew[CDSConst.LOGIN_NAME] = foDs.Tables[0].Rows[i][CDSConst.LOGIN_NAME].ToString();
                                            drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.BCC;
                                            oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_INTERNAL].Rows.Add(drNew);
                                        }
                                    }
                                }
                                #endregion
                            }
                            // External recipients need no lookup: each distinct address string is
                            // written as given, once per mode, in the order TO, CC, BCC.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                List<string> lExternal = new List<string>();

                                // Distinct on strings uses the default comparer, which is
                                // case-sensitive, so two addresses that differ only in letter case
                                // are kept as separate rows.
                                lExternal = (from items in oMailList.mailExternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.TO
                                             select items.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int i = 0; i < lExternal.Count; i++)
                                {
                                    drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    drNew[CDSConst.PROCESS_ID] = iProcessId;
                                    drNew[CDSConst.EXTERNAL_MAIL_ID] = lExternal[i];
                                    drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.TO;
                                    oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(drNew);
                                }

                                lExternal = new List<string>();

                                lExternal = (from items in oMailList.mailExternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC
                                             select items.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int i = 0; i < lExternal.Count; i++)
                                {
                                    drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    drNew[CDSConst.PROCESS_ID] = iProcessId;
                                    drNew[CDSConst.EXTERNAL_MAIL_ID] = lExternal[i];
                                    drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.CC;
                                    oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(drNew);
                                }

                                lExternal = new List<string>();

                                lExternal = (from items in oMailList.mailExternalUsers
                                             where items.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC
                                             select items.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int i = 0; i < lExternal.Count; i++)
                                {
                                    drNew = oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].NewRow();
                                    drNew[CDSConst.PROCESS_ID] = iProcessId;
                                    drNew[CDSConst.EXTERNAL_MAIL_ID] = lExternal[i];
                                    drNew[CDSConst.MAIL_MODE] = (int)CEnumerator.Mail.MailMode.BCC;
                                    oDsMailSchema.Tables[CConst.OP_INPUT_MAIL_RECIPIENTS_EXTERNAL].Rows.Add(drNew);
                                }
                            }
                        }

                        // Reached for the four change-request cases whether or not the content
                        // type was STANDARD; for other content types nothing is added.
                        break;
                }

                // Success is set only after every row has been added.
                oRC = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database lookups, is reported with its
                // text as the MAIL_CONSTRUCT_FAILURE parameter. Rows added to oDsMailSchema before
                // the failure stay there.
                oParams = new List<string>();
                oParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MES_BIZ_MAIL, (int)CEnumerator.Mail.Messages.MAIL_CONSTRUCT_FAILURE, oParams, (int)CEnumerator.MessageType.COMPLETE));
            }
            finally
            {
                // Runs on success, on the early returns and after the catch block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oParams = null;
                sList = null;
            }

            // GS_OK when the switch completed, otherwise NOT_CONSTRUCTED from the initial value.
            return oRC;
        }
    }
}
