/*
 * Marks a tender as obsoleted and prepares notification mails that are sent only after the
 * database update succeeds. ObsoleteTender reads the tender's reference, revision, status and
 * category. It then builds a MailRequest whose entries depend on the category: BQ tenders get one
 * or two fixed-operation mails, and e-form tenders get one mail per recipient row from a second
 * lookup. The mail is framed synchronously through CMail, but sending is wrapped in an action that
 * runs on a task after the update. The update sets the status, the obsoleting user and the time.
 * On success the audit entries are logged and a scheduled status update of the linked task is
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Web;
using System.Xml.XPath;

using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;

using Wrench_FileManager;

using Wrench_MessageBank;

using Wrench_Shared;

using Wrench_SQLBank;

using Wrench_Utilities;
using Tender = Wrench_Shared.CEnumerator.Tender;


namespace PelvaNix
{
    public partial class CTender
    {
        #region Obsolete Tender
        /// <summary>
        /// Returns Success only when ExecuteSQL reports success for the two update statements. A
        /// null argument, a failed ValidateObsoleteTender or an exception thrown before that point
        /// returns Failure.
        /// </summary>
        public CEnumerator.ReturnCode ObsoleteTender(
            Wrench_DataContract.Tender.Tender oObsoleteTender)
        {
            #region Variable Declaration
            // Starts at Failure so that each early return reports failure without setting it
            // again.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> sParam = null;
            List<string> sMessageParam = null;
            CTools oTools = null;

            // These stay -1 only when query 15 returns no row; when a column does not parse,
            // int.TryParse writes 0 instead.
            int TenderId = -1;
            int TenderStatus = -1;
            int Category = -1;

            List<string> sParamTmp = null;

            string Parms = string.Empty;

            DataSet oDsParms = new DataSet();
            string sTenderRefNo = string.Empty;

            DataSet oDsMailDetails = null;
            string MailSubject = string.Empty;
            string MailBody = string.Empty;

            MailList oMailList = null;
            MailRequest oMailRequest = null;
            // Holds the deferred send. It stays null when no mail was framed, and then nothing is
            // started after the update.
            Action oSendMail = null;

            CMail oCMail = null;
            // Base PROCESS_ID for mail entries. BQ entries use 1 and 2, and e-form entries use 1
            // plus the row index, so three recipient rows give 1, 2 and 3.
            int iProcessId = 1;
            int revNo = -1;
            List<SQL> oSQL = null;

            DataSet oDSResultSet = null;
            List<LogDetails> logDetails = new List<LogDetails>();
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oCMail = new CMail(ref moBaton);

                #region Validate Null Parameters
                // A null tender adds message 2 and returns Failure before any query runs.
                if (oObsoleteTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                            CEnumerator.Modules.TENDER, 2));
                    return ReturnCode;
                }
                #endregion

                #region Validate Parameters for Obsoleting Tender
                // On failure this returns without adding a message of its own here.
                if (ValidateObsoleteTender(oObsoleteTender) == CEnumerator.ReturnCode.Failure)
                {
                    return ReturnCode;
                }
                #endregion
                // When TENDER_ID is null, TenderId stays -1 and that value is still used as the
                // parameter for every query and update below.
                if (oObsoleteTender.tenderDetails.TENDER_ID != null)
                    TenderId = oObsoleteTender.tenderDetails.TENDER_ID.Value;

                sParamTmp = new List<string>();
                sParamTmp.Add(TenderId.ToString());
                oSQL = new List<SQL>();
                oSQL.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 15),
                    Parameter = sParamTmp
                });
                oDSResultSet = new DataSet();
                // Query 15 reads the tender header, and only the first row is used.
                oDSResultSet = oDBManager.GetData(oSQL, false);

                if (oDSResultSet != null && oDSResultSet.Tables.Count > 0 && oDSResultSet.Tables[0].Rows.Count > 0)
                {

                    sTenderRefNo = oDSResultSet.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();

                    // The revision number is later passed into the audit entry.
                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out revNo);

                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out TenderStatus);
                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["CATEGORY"].ToString(), out Category);
                }

                oDsMailDetails = new DataSet();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                if (Category == (int)Tender.TenderCategory.BQTender)
                {
                    // The sub-operation 14 mail is added only when the tender is neither Approved
                    // nor Live. The sub-operation 15 mail below is always added, so a Live tender
                    // yields one entry and a tender in any other status yields two.
                    if (TenderStatus != (int)Tender.TenderStatus.Approved && TenderStatus != (int)Tender.TenderStatus.Live)
                    {
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { TenderId },
                            OPERATION_ID = 107,
                            SUB_OPERATION_ID = 14,
                            EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.External,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Item,
                        };
                        oMailRequest.mailList.Add(oMailList);
                    }

                    oMailList = new MailList();
                    oMailList.PROCESS_ID = iProcessId + 1;
                    oMailList.mailHeader = new MailHeader
                    {
                        OBJECT_ID = new List<int> { TenderId },
                        OPERATION_ID = 107,
                        SUB_OPERATION_ID = 15,
                        EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.External,
                        CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Item,
                    };
                    oMailRequest.mailList.Add(oMailList);

                    // FrameMailStructure fills oDsMailDetails. A send is prepared only if it
                    // returns Success and the first table has at least one row.
                    if (oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                    {
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {

                            // The mail object gets the baton returned by CopyBaton instead of
                            // moBaton, so the background send does not use the baton this request
                            // keeps working with.
                            CUtility oUtility = new CUtility(ref moBaton);
                            CBaton oToRun = oUtility.CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oToRun);
                            // The send is fire-and-forget and starts only after the tender update
                            // succeeds. A mail failure never changes ReturnCode.
                            oSendMail = () => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                        }
                    }
                }
                else if (Category == (int)Tender.TenderCategory.EForm)
                {
                    // E-form tenders run queries 101 and 95 in one GetData call. The first result
                    // table supplies IS_LIVE, and the second supplies one recipient row each, with
                    // ORIGIN_ID, USER_ID and, in the live case, BID_ID.
                    sParamTmp = new List<string>();
                    sParamTmp.Add(TenderId.ToString());
                    oSQL = new List<SQL>();
                    oSQL.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 101),
                        Parameter = sParamTmp
                    });
                    oSQL.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 95),
                        Parameter = sParamTmp
                    });

                    oDSResultSet = new DataSet();
                    oDSResultSet = oDBManager.GetData(oSQL, false);
                    int IS_LIVE = 0;

                    // IS_LIVE comes from the first row of the first table, and a value that does
                    // not parse becomes 0 and takes the not-live path.
                    int.TryParse(oDSResultSet.Tables[0].Rows[0]["IS_LIVE"].ToString(), out IS_LIVE);

                    // Not-live e-forms send operation 134, sub-operation 25 mails. The else branch
                    // sends operation 136, sub-operation 29 mails that also carry the row's bid id
                    // as SUB_OBJECT_ID.
                    if (IS_LIVE == 0)
                    {

                        // As with BQ tenders, no e-form mail is queued for an Approved or Live
                        // tender. The mailList.Count guard below then skips framing entirely.
                        if (TenderStatus != (int)Tender.TenderStatus.Approved && TenderStatus != (int)Tender.TenderStatus.Live)
                        {
                            if (oDSResultSet != null && oDSResultSet.Tables.Count > 0 && oDSResultSet.Tables[1].Rows.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < oDSResultSet.Tables[1].Rows.Count; iCnt++)
                                {


                                    // Each recipient row becomes its own MailList. Its additional
                                    // information names the vendor origin and the e-form origin
                                    // type, and it is addressed To the row's USER_ID.
                                    Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
                                    dict.Add(ADDITIONAL_INFORMATION.VENDOR_ORIGIN_ID.ToString(), new List<string>() { oDSResultSet.Tables[1].Rows[iCnt]["ORIGIN_ID"].ToString() });
                                    dict.Add(ADDITIONAL_INFORMATION.ORIGIN_TYPE.ToString(), new List<string> { ((int)Tender.AdditionalInformation.FormType.EForm).ToString() });
                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = iProcessId + iCnt;
                                    oMailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { TenderId },
                                        OPERATION_ID = 134,
                                        SUB_OPERATION_ID = 25,
                                        EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.External,
                                        CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Item,
                                        ADDITIONAL_INFORMATION = dict
                                    };
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailList.mailInternalUsers.Add(new MailInternalUser()
                                    {
                                        USER_ID = Convert.ToInt32(oDSResultSet.Tables[1].Rows[iCnt]["USER_ID"]),
                                        MAIL_MODE = (int)CEnumerator.Mail.MailCustomFields.To,
                                    });
                                    oMailRequest.mailList.Add(oMailList);
                                }
                            }
                            // The conditions short-circuit left to right, so FrameMailStructure is
                            // called only when at least one entry was added.
                            if ((oMailRequest != null) && (oMailRequest.mailList != null) && (oMailRequest.mailList.Count > 0) &&
                                (oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success) &&
                                (oDsMailDetails != null) && (oDsMailDetails.Tables.Count > 0) && (oDsMailDetails.Tables[0].Rows.Count > 0))
                            {
                                CUtility oUtility = new CUtility(ref moBaton);
                                CBaton oToRun = oUtility.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oToRun);
                                oSendMail = () => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);

                            }

                        }
                    }
                    else
                    {
                        if (TenderStatus != (int)Tender.TenderStatus.Approved && TenderStatus != (int)Tender.TenderStatus.Live)
                        {
                            if (oDSResultSet != null && oDSResultSet.Tables.Count > 0 && oDSResultSet.Tables[1].Rows.Count > 0)
                            {
                                for (int iCnt = 0; iCnt < oDSResultSet.Tables[1].Rows.Count; iCnt++)
                                {
                                    int iBidId = 0;
                                    // A BID_ID that does not parse becomes 0 and is still sent as
                                    // the sub-object.
                                    int.TryParse(oDSResultSet.Tables[1].Rows[iCnt]["BID_ID"].ToString(), out iBidId);
                                    Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
                                    dict.Add(ADDITIONAL_INFORMATION.VENDOR_ORIGIN_ID.ToString(), new List<string>() { oDSResultSet.Tables[1].Rows[iCnt]["ORIGIN_ID"].ToString() });
                                    dict.Add(ADDITIONAL_INFORMATION.ORIGIN_TYPE.ToString(), new List<string> { ((int)Tender.AdditionalInformation.FormType.EForm).ToString() });
                                    oMailList = new MailList();
                                    oMailList.PROCESS_ID = iProcessId + iCnt;
                                    oMailList.mailHeader = new MailHeader
                                    {
                                        OBJECT_ID = new List<int> { TenderId },
                                        OPERATION_ID = 136,
                                        SUB_OPERATION_ID = 29,
                                        SUB_OBJECT_ID = new List<int> { iBidId },
                                        EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.External,
                                        CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Item,
                                        ADDITIONAL_INFORMATION = dict
                                    };
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    oMailList.mailInternalUsers.Add(new MailInternalUser()
                                    {
                                        USER_ID = Convert.ToInt32(oDSResultSet.Tables[1].Rows[iCnt]["USER_ID"]),
                                        MAIL_MODE = (int)CEnumerator.Mail.MailCustomFields.To,
                                    });
                                    oMailRequest.mailList.Add(oMailList);
                                }
                            }
                            if ((oMailRequest != null) && (oMailRequest.mailList != null) && (oMailRequest.mailList.Count > 0) &&
                                (oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success) &&
                                (oDsMailDetails != null) && (oDsMailDetails.Tables.Count > 0) && (oDsMailDetails.Tables[0].Rows.Count > 0))
                            {

                                CUtility oUtility = new CUtility(ref moBaton);
                                CBaton oToRun = oUtility.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oToRun);
                                oSendMail = () => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true);
                            }
                        }
                    }
                }

                // Both update statements are collected here and handed to ExecuteSQL together.
                List<string> strQuery = new List<string>();
                #region Populate variables in DataSet

                oDsParms = new DataSet();

                // These three parameters form the SET clause: status Obsoleted, the current user
                // as the obsoleting user, and the current time to second accuracy.
                CSQLManager.MakeParm(ref oDsParms, CConstants.DISPLAY_COLUMN_TENDER_STATUS,
                    CEnumerator.DBManager.DataTypes.Integer,
                    ((int)Tender.TenderStatus.Obsoleted).ToString(), CEnumerator.DBManager.DBOperators.Is);


                CSQLManager.MakeParm(ref oDsParms, CConstants.DISPLAY_COLUMN_OBSOLETED_BY,
                    CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Is);

                CSQLManager.MakeParm(ref oDsParms, CConstants.DISPLAY_COLUMN_OBSOLETED_ON,
                    CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.FurthestSecond), CEnumerator.DBManager.DBOperators.Is);

                // AuditChange receives logDetails and the same parameter set used for the update.
                // logDetails is passed to LogOperation only after ExecuteSQL succeeds.
                oTools.AuditChange(logDetails, CEnumerator.Objects.TENDER,
                   TenderId,
                   revNo,
                   Convert.ToInt32(Tender.TenderOperations.Obsolete),
                   CEnumerator.Objects.NONE,
                   -1,
                   -1,
                   CConstants.TABLE_NAME_TENDER_DTL,
                   CConstants.DISPLAY_COLUMN_TENDER_ID, "", oDsParms, "", false);

                // GetSetStatement turns the parameters into the SET text, using the client time
                // zone. Statement 1001 takes that text plus the tender id, and statement 1002
                // takes only the tender id.
                Parms = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms);
                sParam = new List<string>();
                sParam.Add(Parms);
                sParam.Add(TenderId.ToString());
                strQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 1001, sParam));

                sParam = new List<string>();
                sParam.Add(TenderId.ToString());

                strQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 1002,
                    sParam));
                #endregion

                #region Execute Query
                if (strQuery.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(strQuery) == CEnumerator.ReturnCode.Success)
                    {
                        // From here on ReturnCode is Success. An exception while starting the
                        // mail, logging or scheduling is still reported as message 1, but the
                        // method returns Success.
                        ReturnCode = CEnumerator.ReturnCode.Success;
                        if (oSendMail != null)
                            Task.Factory.StartNew(oSendMail);
                        CUtility oUtility = new CUtility(ref moBaton);
                        oUtility.LogOperation(logDetails);

                        int schdRevNo = -1;

                        oDsParms = new DataSet();
                        CSQLManager.MakeParm(ref oDsParms, CConstants.DISPLAY_COLUMN_TENDER_ID,
                           CEnumerator.DBManager.DataTypes.Integer,
                          TenderId.ToString(), CEnumerator.DBManager.DBOperators.Is);

                        // Reads the TASK_ID column of this tender's detail row into schdRevNo.
                        // Only a positive value triggers the scheduled status update of that task.
                        oDBManager.GetFieldValue<int>(CConstants.TABLE_NAME_TENDER_DTL, CConstants.DISPLAY_COLUMN_TASK_ID, ref schdRevNo, oDsParms);

                        if (schdRevNo > 0)
                        {

                            oUtility.ScheduledProcessRequest(schdRevNo, CEnumerator.Objects.TASK, (int)CEnumerator.PROCESS_OPERATION.UPDATE_STATUS, (int)CEnumerator.ExecutionAttribute.EvaluatedFallBack);
                        }

                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and ReturnCode keeps
                // whatever value it had when the exception was thrown.
                sMessageParam = new List<string>();
                sMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER,
                    1, sMessageParam));
            }
            finally
            {
                // Release resources
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                #region ReSetting Pointers
                // These locals are cleared after the exit diagnosis, which runs on every path,
                // early returns included.
                oDiagnostics = null;
                oDBManager = null;
                sParam = null;
                oTools = null;
                sMessageParam = null;

                oDsParms = null;
                sParamTmp = null;
                #endregion
            }

            return ReturnCode;
        }
        #endregion
    }
}
