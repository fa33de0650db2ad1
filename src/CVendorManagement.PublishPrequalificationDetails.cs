/*
 * Publishes a vendor prequalification. The validation method checks the header against a chain of
 * database rules and records the first failure as a message on the shared moBaton. After it
 * passes, the publish method builds update statements for the header and for each detail row, and
 * runs them all in one ExecuteSQL call. Notification mails are framed for each detail row while
 * the statements are built, but they are dispatched on a background task only after the updates
 * succeed. Both methods report failure by returning FAILURE with a message on moBaton, and they
 * turn exceptions into messages rather than rethrowing them.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_DataContract.Master;
using Wrench_DataContract.Mail;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.VendorManagement;
using Wrench_DataContract.Utilities;


namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region "Prequalification Issue Start"

        /// <summary>
        /// Code is used to publish the prequalification
        /// </summary>
        /// <param name="oVendorPrequalificationHeader">object of Vendor PrequalificationHeader</param>
        /// <returns></returns>

        public CEnumerator.ReturnCode PublishPrequalificationDetails(VendorPrequalificationHeader oVendorPrequalificationHeader)
        {
            // iReturn starts as FAILURE, so every early return reports failure; only the final
            // step after logging sets SUCCESS.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> sErrorList = null;
            List<string> sqlParameter = null;
            CTools oCTools = null;
            DataSet oDataSet = null;
            List<string> sValueList = null;
            DataSet oDataSetPrequalDtl = null;
            DataSet oDsMailDetails = null;
            string sMessageText = string.Empty;
            // iProcessID numbers the mail entries from 1 and goes up by one per detail row, so
            // each MailList framed into the shared mail dataset has its own PROCESS_ID.
            int iProcessID = 1;
            List<SQL> aSqlMaster = null;
            CMail oMailThreadEntryMail;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                if (oVendorPrequalificationHeader == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 2), "");
                    return iReturn;
                }

                // The validation method adds its own message to moBaton, so a failure here only
                // needs to return.
                if (ValidatePublishPrequalificationDetails(oVendorPrequalificationHeader) == CEnumerator.ReturnCode.FAILURE)
                    return iReturn;

                // sValueList collects every update statement; nothing is written to the database
                // until ExecuteSQL runs the whole list further down.
                sValueList = new List<string>();
                oDataSet = new DataSet();
                // The header update sets STATUS to PUBLISHED and PUBLISHED_ON to the current date
                // with time; GetSetStatement turns this parameter dataset into the SET part of
                // query 1001 and is given the client time zone.
                CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.VendorManagement.Status.PUBLISHED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDataSet, "PUBLISHED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.DayWithTime), CEnumerator.DBManager.DBOperators.EQUALS);
                sqlParameter = new List<string>();
                sqlParameter.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                // Query 1001 takes its two parameters in order: the SET statement first, then the
                // prequalification id.
                sqlParameter.Add(oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                sValueList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PREQUALIFICATION, 1001, sqlParameter));

                sqlParameter = new List<string>();

                aSqlMaster = new List<SQL>();
                sqlParameter.Add(oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                oDataSetPrequalDtl = new DataSet();
                // Query 2 is run with the prequalification id and returns the detail rows that are
                // updated and mailed below.
                aSqlMaster.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.PREQUALIFICATION, 2), Parameter = sqlParameter });
                oDataSetPrequalDtl = oDBManager.GetData(aSqlMaster);

                //Update Prequalification detail status
                if (oDataSetPrequalDtl != null && oDataSetPrequalDtl.Tables.Count > 0 && oDataSetPrequalDtl.Tables[0].Rows.Count > 0)
                {
                    // The reference number comes from the first detail row and only feeds the log
                    // text; if no rows come back, no detail updates or mails are built and the log
                    // text has an empty reference.
                    sMessageText = oDataSetPrequalDtl.Tables[0].Rows[0]["PREQUALIFICATION_REF_NO"].ToString();
                    oDsMailDetails = new DataSet();
                    // A single CMail instance frames the mails for all rows, each call adding to
                    // oDsMailDetails through the ref parameter.
                    CMail oMailThreadEntryVendor = new CMail(ref moBaton);
                    for (int i = 0; i < oDataSetPrequalDtl.Tables[0].Rows.Count; i++)
                    {
                        oDataSet = new DataSet();
                        // Detail rows get STATUS set to PUBLISHED through query 1002, keyed by
                        // PREQUALIFICATION_DTL_ID; unlike the header, no PUBLISHED_ON is set.
                        CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.VendorManagement.Status.PUBLISHED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        sqlParameter = new List<string>();
                        sqlParameter.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                        sqlParameter.Add(oDataSetPrequalDtl.Tables[0].Rows[i]["PREQUALIFICATION_DTL_ID"].ToString());
                        sValueList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PREQUALIFICATION, 1002, sqlParameter));

                        // Each row gets a new MailRequest holding one MailList whose header
                        // targets that detail id; for three detail rows the PROCESS_IDs are 1, 2
                        // and 3.
                        MailList oMailList = new MailList();
                        MailRequest oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        oMailList.PROCESS_ID = iProcessID;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int>() { Convert.ToInt32(oDataSetPrequalDtl.Tables[0].Rows[i]["PREQUALIFICATION_DTL_ID"]) },
                            OPERATION_ID = (int)CEnumerator.Mail.Operations.PREQUALIFICATION,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.VENDOR_PREQUALIFICATION,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.Types.Normal,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentTypes.UPDATE

                        };
                        oMailRequest.mailList.Add(oMailList);
                        oMailThreadEntryVendor.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                        iProcessID++;
                    }
                }

                // All header and detail updates go through one ExecuteSQL call; on failure the
                // method returns before any mail is dispatched or the operation is logged.
                if (sValueList.Count > 0 && oDBManager.ExecuteSQL(sValueList) == CEnumerator.ReturnCode.FAILURE)
                {
                    return iReturn;
                }

                // Mails are dispatched only if framing produced at least one row in the first
                // table.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oCUtility = new CUtility(ref moBaton);
                    // The background CMail is built on the baton returned by CopyBaton rather than
                    // on moBaton, which this method and its caller keep using after the task
                    // starts.
                    CBaton threadBaton = oCUtility.CopyBaton(moBaton);
                    oMailThreadEntryMail = new CMail(ref threadBaton);
                    // The task is not awaited: the method goes on to log and return SUCCESS
                    // without waiting for the mails, and a mail failure does not change iReturn.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThreadEntryMail.MailOperationsBulk(CEnumerator.Mail.Operations.ENTRY, ref oDsMailDetails);
                        return;
                    });
                }

                // The publish operation is logged only after the database updates have succeeded.
                LogOperation(CEnumerator.VendorManagement.Operations.PUBLISH, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, "PreQualification '" + sMessageText + "' has been published.");
                iReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception, including one from reading PREQUALIFICATION_ID.Value, becomes
                // message 1 carrying the exception text, and the method returns FAILURE.
                sErrorList = new List<string>();
                sErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 1, sErrorList));
            }
            finally
            {
                // The EXIT diagnosis runs on every path, early returns included, pairing with the
                // ENTER call made at the start.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oDBManager = null;
                sValueList = null;
                oCTools = null;
                sErrorList = null;
                oDataSet = null;
                aSqlMaster = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Code is validate to publish the prequalification
        /// </summary>
        /// <param name="oVendorPrequalificationHeader">object of Vendor PrequalificationHeader</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidatePublishPrequalificationDetails(VendorPrequalificationHeader oVendorPrequalificationHeader)
        {
            // Same pattern as the publish method: FAILURE is the default, and each failed rule
            // adds a message and returns at once, so only the first broken rule is reported.
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> sErrorList = null;
            DataSet oDataSet = null;
            CUtility oCUtility = null;
            DateTime SubmissionDueDate = DateTime.MinValue;
            // This label is passed with every validation message below as their message text.
            string sMessageText = "Prequalification pulish";
            List<string> sqlParameter = null;
            DataSet oDataSetPrequal = null;
            int iFileCount = -1;
            List<SQL> aSqlMaster = null;
            string sRefNo = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                oDBManager = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);

                if (oVendorPrequalificationHeader == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 2), "");
                    return iReturn;
                }

                // OPERATION_ID is defaulted to PUBLISH before ValidateInputData receives the
                // header, so a caller that leaves it unset is validated as a publish.
                if (!oVendorPrequalificationHeader.OPERATION_ID.HasValue)
                {
                    oVendorPrequalificationHeader.OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.PUBLISH;
                }

                if (oCUtility.ValidateInputData(oVendorPrequalificationHeader) == CEnumerator.ReturnCode.FAILURE)
                    return iReturn;


                //check for Transations
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // The caller must hold the PUBLISH right on this prequalification for their login
                // name; any result other than ALLOWED fails without adding a message here.
                if (oCSecurity.CheckSecurity(CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, CEnumerator.VendorManagement.Security.PUBLISH, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                    return iReturn;

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The reference number is read once for use in every later message; the return
                // value is not checked, so sRefNo stays empty if the read fails.
                oDBManager.GetFieldValue<string>("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_REF_NO", ref sRefNo, oDataSet);

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.VendorManagement.Status.PUBLISHED).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // A header row that matches both this id and the PUBLISHED status means it was
                // already published, which gives message 11.
                if (oDBManager.GetRowCount("VENDOR_PREQUALIFICATION_HDR", "PREQUALIFICATION_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 11), sMessageText, (int)CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, sRefNo);
                    return iReturn;
                }



                //validation for detail records
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // At least one detail row must exist for this prequalification; otherwise message
                // 12 is added.
                if (oDBManager.GetRowCount("VENDOR_PREQUALIFICATION_DTL", "PREQUALIFICATION_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 12), sMessageText, (int)CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, sRefNo);
                    return iReturn;
                }

                //validation for Due Date
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "PREQUALIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // Publishing is refused with message 13 if the due date is already past, for
                // example a due date of yesterday; a due date later today passes. If the due date
                // cannot be read, this check is skipped.
                if (oDBManager.GetFieldValue("VENDOR_PREQUALIFICATION_HDR", "SUBMISSION_DUE_DATE", ref SubmissionDueDate, oDataSet) == CEnumerator.ReturnCode.SUCCESS
                    && DateTime.Compare(SubmissionDueDate, DateTime.Now) < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 13), sMessageText, (int)CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, sRefNo);
                    return iReturn;
                }

                //validation for Published       
                sqlParameter = new List<string>();

                aSqlMaster = new List<SQL>();
                sqlParameter.Add(oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                oDataSetPrequal = new DataSet();
                // Query 1 returns a CNT column; any count above zero blocks publishing with
                // message 16. No rows or a non-numeric CNT let the check pass.
                aSqlMaster.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.PREQUALIFICATION, 1, null), Parameter = sqlParameter });
                oDataSetPrequal = oDBManager.GetData(aSqlMaster);

                if (oDataSetPrequal != null && oDataSetPrequal.Tables.Count > 0 && oDataSetPrequal.Tables[0].Rows.Count > 0
                    && int.TryParse(oDataSetPrequal.Tables[0].Rows[0]["CNT"].ToString(), out iFileCount)
                    && iFileCount > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 16), sMessageText, (int)CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, sRefNo);
                    return iReturn;
                }

                //validation for Eval files
                sqlParameter = new List<string>();

                aSqlMaster = new List<SQL>();
                sqlParameter.Add(oVendorPrequalificationHeader.PREQUALIFICATION_ID.ToString());
                oDataSetPrequal = new DataSet();
                // Query 55 returns a FILE_ID; the check fails with message 67 only when it parses
                // to a value below 1, such as 0. No rows or a non-numeric value let it pass.
                // iFileCount is reused from the previous check.
                aSqlMaster.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.PREQUALIFICATION, 55, null), Parameter = sqlParameter });
                oDataSetPrequal = oDBManager.GetData(aSqlMaster);

                if (oDataSetPrequal != null && oDataSetPrequal.Tables.Count > 0 && oDataSetPrequal.Tables[0].Rows.Count > 0
                    && int.TryParse(oDataSetPrequal.Tables[0].Rows[0]["FILE_ID"].ToString(), out iFileCount)
                    && iFileCount < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 67), sMessageText, (int)CEnumerator.Objects.PREQUALIFICATION, oVendorPrequalificationHeader.PREQUALIFICATION_ID.Value, sRefNo);
                    return iReturn;
                }
                // SUCCESS is set only after every rule above has passed, in the order listed.
                iReturn = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                sErrorList = new List<string>();
                sErrorList.Add(ex.Message);
                // Exceptions are reported as message 1 with the exception text, and the method
                // returns FAILURE, which the publish method treats like any failed rule.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PREQUALIFICATION, 1, sErrorList));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oCDiagnostics = null;
                oDBManager = null;
                sErrorList = null;
                oDataSet = null;
                oCUtility = null;
                oDataSetPrequal = null;
                aSqlMaster = null;
            }
            return iReturn;
        }
        #endregion
    }
}
