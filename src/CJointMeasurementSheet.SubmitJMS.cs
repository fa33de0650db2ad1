/*
 * Submits a joint measurement sheet. SubmitJMS first runs ValidateSubmitJMS, which loads the
 * sheet, the caller's employee record, the parent order and the sheet's job lines, checks them and
 * adds messages to moBaton.Messages. Some failures return at once, while order-status and per-line
 * problems are collected so that one call reports them all. Only when validation succeeds does
 * SubmitJMS set the sheet to status 1 with the submitter and time. It then mails the users
 * returned by a follow-up query on a background task and writes an audit log entry. Both methods
 * share moBaton, which supplies the user id, login name, time zone and the message list that
 * callers read.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CJointMeasurementSheet
    {
        #region Private Methods
        /// <summary>
        /// Returns SUCCESS only when every check passes; otherwise it returns FAILED with messages
        /// on moBaton explaining why. Checks before the line loop return at once, except the order
        /// status and detail-row count, which clear blnValidate so that later checks still run and
        /// report.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSubmitJMS(JMS ojms)
        {
            // FAILED is the default, so each early return and the catch path report failure
            // without setting it.
            CEnumerator.ReturnCode processResult = CEnumerator.ReturnCode.FAILED;
            CUtility oUtility = null;
            CDiagnostics oDiag = null;
            CDBManager oDBManager = null;
            DataSet oDS = null;
            DataSet odsEquipTrn = null;
            DataSet odsJobTrn = null;
            DataSet odsJMSItem = null;
            DataSet odsSubmittedData = null;
            DataRow[] rows;
            List<string> sqlData = null;
            string sOrderStatus = string.Empty;
            string oStrSql = string.Empty;

            // Collects non-fatal failures. Each failed line check sets it false, but the loop
            // continues so every offending item gets its own message.
            bool blnValidate = true;

            int EmpId = -1;
            int iOrderJMSId = -1;
            int iOrderId = -1;
            int iOrderStatus = -1;
            int iProjectEnquiry = -1;
            int iJMSId = -1;
            int iJMSStatus = -1;
            int iOrigin = -1;
            int iOriginId = -1;
            // Number of decimals used when the remaining committed quantity is placed in the
            // SUBMITTEDQTYMORETHANCOMMITTED message.
            int decimalplace = 2;
            decimal qty;

            try
            {
                oDiag = new CDiagnostics(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                #region Validate Input Object
                // validate input object
                if (ojms == null || ojms.jmsDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.INVALIDINPUT));
                    return processResult;
                }

                // perform basic validation
                if (oUtility.ValidateInputData(ojms) != CEnumerator.ReturnCode.SUCCESS) { return processResult; }

                // perform Business validation
                if (ojms != null && ojms.jmsDetails.JMS_ID.HasValue && ojms.jmsDetails.JMS_ID.Value > 0)
                {
                    sqlData = new List<string>();
                    sqlData.Add(ojms.jmsDetails.JMS_ID.ToString());
                    // Query 1 of the JMS module loads the header row for the given id. ORDER_ID,
                    // COMMITMENT_ID and JMS_STATUS feed the later lookups.
                    odsJMSItem = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.JMS, 1, sqlData), false);
                    if (odsJMSItem != null && odsJMSItem.Tables.Count > 0 && odsJMSItem.Tables[0].Rows.Count > 0)
                    {
                        iJMSId = ojms.jmsDetails.JMS_ID.Value;
                        int.TryParse(odsJMSItem.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(odsJMSItem.Tables[0].Rows[0]["COMMITMENT_ID"].ToString(), out iOrderJMSId);
                        int.TryParse(odsJMSItem.Tables[0].Rows[0]["JMS_STATUS"].ToString(), out iJMSStatus);
                        int.TryParse(odsJMSItem.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.JOBCARDITEMNOTEXIST));
                        return processResult;
                    }
                }
                // When JMS_ID is missing or not positive, the lookup above is skipped and
                // iJMSStatus keeps -1, so the request stops here with the approved-not-modifiable
                // message. Only status 0 passes.
                if (iJMSStatus != 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.JOBCARDAPPROVEDNOTOBEMODIFIED));
                    return processResult;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Checks the Approve right on the JobCard object for this sheet id. A denial
                // returns FAILED without adding a message in this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.JobCard, iJMSId, CEnumerator.JointMeasurementSheet.Security.Approve, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted) { return processResult; }

                sqlData = new List<string>();
                sqlData.Add(moBaton.iUserId.ToString());
                // Query 114 of the Employee module is keyed on the logged-in user id. If no row is
                // found, the user has no origin and submission stops.
                odsEquipTrn = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Employee, 114, sqlData), false);
                if (odsEquipTrn != null && odsEquipTrn.Tables.Count > 0 && odsEquipTrn.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsEquipTrn.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
                    int.TryParse(odsEquipTrn.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out EmpId);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.ORIGINNOTSELECTED));
                    return processResult;
                }

                oDS = new DataSet();
                sqlData = new List<string>();
                sqlData.Add(iOrderId.ToString());
                // FilterFields narrows the order query to four columns, and only PROJECT_ENQUIRY
                // and ORDER_STATUS are read below. iOrderId is still -1 here if ORDER_ID did not
                // parse.
                oDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORD, 1, sqlData), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);
                if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.EQUIPMENTDETAILSINVALID));
                    return processResult;
                }
                else
                {
                    int.TryParse(oDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);
                    // Status 1 is reported as an unapproved order. The text inserted into the
                    // message is NOTAPPROVED when PROJECT_ENQUIRY is 0 and NEGOTIATED otherwise.
                    // Validation continues so that line errors are also reported.
                    if (iOrderStatus == 1)
                    {
                        sOrderStatus = CMsgManager.GetMessage(CEnumerator.Modules.ORD, iProjectEnquiry == 0 ? (int)CEnumerator.Order.MsgId.NOTAPPROVED : (int)CEnumerator.Order.MsgId.NEGOTIATED).ToString();
                        sqlData = new List<string>();
                        sqlData.Add(sOrderStatus);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.JOBCARDORDERNOTAPPROVED, sqlData));
                        blnValidate = false;
                    }
                }

                odsSubmittedData = new DataSet();
                CSQLManager.MakeParm(ref odsSubmittedData, "JMS_ID", CEnumerator.DBManager.DataTypes.INT, iJMSId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // Counts JMS_ITEM_ID values in JMS_DTL for this sheet. A count of zero means the
                // sheet has no items, which is reported but does not stop validation.
                if (oDBManager.GetRowCount("JMS_DTL", "JMS_ITEM_ID", odsSubmittedData) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.EMPTY));
                    blnValidate = false;
                }

                sqlData = new List<string>();
                sqlData.Add(iOrderJMSId.ToString());
                sqlData.Add(iJMSId.ToString());
                // Query 7 takes the commitment id and the sheet id and returns the job lines
                // checked below. An empty result stops validation.
                odsJobTrn = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.JMS, 7, sqlData), false);
                if (odsJobTrn == null || odsJobTrn.Tables.Count == 0 || odsJobTrn.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.JOBCARDEMPTY));
                    return processResult;
                }

                // Only rows carrying a JMS_ITEM_ID are checked.
                rows = odsJobTrn.Tables[0].Select("JMS_ITEM_ID IS NOT NULL");
                for (int searchTerm = 0; searchTerm < rows.Length; searchTerm++)
                {
                    // This branch handles a line whose submitted quantity is absent or not
                    // positive. If the line has a positive COMMITMENT_BOQ_ID, its balance is
                    // checked; otherwise PMCQTYNOTEXIST is reported.
                    if (rows[searchTerm]["SUBMITTED_QTY"] == DBNull.Value || Convert.ToDecimal(rows[searchTerm]["SUBMITTED_QTY"].ToString()) <= 0)
                    {
                        if (rows[searchTerm]["COMMITMENT_BOQ_ID"] != DBNull.Value && Convert.ToDecimal(rows[searchTerm]["COMMITMENT_BOQ_ID"].ToString()) > 0)
                        {
                            sqlData = new List<string>();
                            sqlData.Add(rows[searchTerm]["COMMITMENT_BOQ_ID"].ToString());
                            // The reference ids are split on commas and trimmed, and only values
                            // that parse as long are kept. For example, "12, x, 7" becomes "12,7".
                            // When the field is null an empty filter is passed. When no part
                            // parses, an empty filter is passed as well.
                            string sRefIds = rows[searchTerm]["JMS_REF_JMS_ID"] == DBNull.Value ? "" : string.Join(",", rows[searchTerm]["JMS_REF_JMS_ID"].ToString().Split(',').Select(sRefId => sRefId.Trim()).Where(sRefId => long.TryParse(sRefId, out long iRefId)));
                            // The fragment is the second argument of query 10 and limits the
                            // balance lookup to the referenced sheet ids. With no ids, the query
                            // is not limited by sheet.
                            sqlData.Add(sRefIds == "" ? "" : " AND JH.JMS_ID IN(" + sRefIds + ")");
                            oStrSql = CSQLManager.GetSQL(CEnumerator.Modules.JMS, 10, sqlData);
                            odsSubmittedData = oDBManager.GetData(oStrSql, false);
                            // Fails when either BAL_QTY or JMS_BAL_QTY is below the absolute
                            // submitted quantity. For example, a submitted -8 against BAL_QTY 5
                            // gives 5 < 8, which reports SUBMITTEDQTYEXCEEDED. If the balance
                            // query returns no row, no error is raised.
                            if (odsSubmittedData != null && odsSubmittedData.Tables.Count > 0 && odsSubmittedData.Tables[0].Rows.Count > 0 && (Convert.ToDecimal(odsSubmittedData.Tables[0].Rows[0]["BAL_QTY"].ToString()) < Math.Abs(Convert.ToDecimal(rows[searchTerm]["SUBMITTED_QTY"].ToString())) || Convert.ToDecimal(odsSubmittedData.Tables[0].Rows[0]["JMS_BAL_QTY"].ToString()) < Math.Abs(Convert.ToDecimal(rows[searchTerm]["SUBMITTED_QTY"].ToString()))))
                            {
                                // Line messages carry the caller name, the JobCard object type and
                                // ITEM_SLNO, so each one points at the offending line.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.SUBMITTEDQTYEXCEEDED), "ValidateManageJMS", (int)CEnumerator.Objects.JobCard, Convert.ToInt32(rows[searchTerm]["ITEM_SLNO"].ToString()), "");
                                blnValidate = false;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.PMCQTYNOTEXIST), "ValidateManageJMS", (int)CEnumerator.Objects.JobCard, Convert.ToInt32(rows[searchTerm]["ITEM_SLNO"].ToString()));
                            blnValidate = false;
                        }
                    }
                    // A line with no work description is reported whatever its quantity.
                    if (rows[searchTerm]["WORK_DESCRIPTION"] == DBNull.Value)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.WORKSPECNOTENTERED), "ValidateManageJMS", (int)CEnumerator.Objects.JobCard, Convert.ToInt32(rows[searchTerm]["ITEM_SLNO"].ToString()));
                        blnValidate = false;
                    }
                    // Compares the committed quantity with the quantity other sheets already took
                    // plus the sum of SUBMITTED_QTY over all lines in this result that share the
                    // same BOQ_ITEM_ID. Example: COMMITMENT_QTY 100, OTH_JMS_QTY 60 and lines
                    // summing to 50 give 100 < 110, so the error fires. A null or zero commitment
                    // skips the check.
                    if (rows[searchTerm]["COMMITMENT_QTY"] != DBNull.Value && Convert.ToDecimal(rows[searchTerm]["COMMITMENT_QTY"].ToString()) > 0 && Convert.ToDecimal(rows[searchTerm]["COMMITMENT_QTY"].ToString()) < (Convert.ToDecimal(rows[searchTerm]["OTH_JMS_QTY"].ToString()) + Convert.ToDecimal(odsJobTrn.Tables[0].Compute("SUM(SUBMITTED_QTY)", "BOQ_ITEM_ID = " + rows[searchTerm]["BOQ_ITEM_ID"].ToString()))))
                    {
                        // The message shows what is still available, rounded to two places: 100 -
                        // 60 = 40 in the example above.
                        qty = Convert.ToDecimal(rows[searchTerm]["COMMITMENT_QTY"].ToString()) - Convert.ToDecimal(rows[searchTerm]["OTH_JMS_QTY"].ToString());
                        sqlData = new List<string>();
                        sqlData.Add(decimal.Round(qty, decimalplace).ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.SUBMITTEDQTYMORETHANCOMMITTED, sqlData), "ValidateManageJMS", (int)CEnumerator.Objects.JobCard, Convert.ToInt32(rows[searchTerm]["ITEM_SLNO"].ToString()));
                        blnValidate = false;
                    }
                }
                // Reaching here means no early return happened, but success still needs every
                // collected check to have passed.
                if (blnValidate)
                    processResult = CEnumerator.ReturnCode.SUCCESS;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception becomes an EXCEPTION message with its text, and FAILED is
                // returned.
                sqlData = new List<string>();
                sqlData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.EXCEPTION, sqlData));
            }
            finally
            {
                // Writes the exit diagnostic on every path, including the early returns inside the
                // try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBManager = null;
                oUtility = null;
                sqlData = null;
            }
            return processResult;
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Returns FAILED without touching the database when validation fails, leaving the
        /// validation messages on moBaton. Otherwise it returns the result of the status update,
        /// and SUCCESS once that update has run, whether or not mail is sent.
        /// </summary>
        public CEnumerator.ReturnCode SubmitJMS(JMS ojms)
        {
            DataSet oDsMailDetails;
            CMail oMailThread;

            CEnumerator.ReturnCode processResult = CEnumerator.ReturnCode.FAILED;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            MailList oMailList = null;
            MailRequest objMailrequest = null;

            List<LogDetails> oLogDetailsList;
            DataSet odsData, odsParamters;
            List<string> sqlData = null;
            List<string> oInserts = null;

            // Process id placed on the mail list and passed on to FrameMailStructure.
            int iProcessType = 1;
            CEnumerator.ReturnCode processValidation;

            try
            {
                oDBManager = new CDBManager(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                // validations
                processValidation = ValidateSubmitJMS(ojms);
                if (processValidation != CEnumerator.ReturnCode.SUCCESS) { return processResult; }
                #region Submit JMS
                odsParamters = new DataSet();
                // The SET clause gives status 1, the current user as submitter and the current
                // time to the minute in SQL format. GetSetStatement also receives the client time
                // zone.
                CSQLManager.MakeParm(ref odsParamters, "JMS_STATUS", CEnumerator.DBManager.DataTypes.INT, (1).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsParamters, "SUBMITTED_BY", CEnumerator.DBManager.DataTypes.INT, (moBaton.iUserId).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsParamters, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Minutes, false, CEnumerator.Utilities.CustomDateFormat.SQL), CEnumerator.DBManager.DBOperators.EQUALTO);
                sqlData = new List<string>();
                sqlData.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParamters));
                sqlData.Add(ojms.jmsDetails.JMS_ID.ToString());
                oInserts = new List<string>();
                // Statement 1001 of the JMS module takes the SET clause and the sheet id.
                oInserts.Add(CSQLManager.GetSQL(CEnumerator.Modules.JMS, 1001, sqlData));
                if (oInserts.Count > 0)
                {
                    // The result of ExecuteSQL drives everything after it. Any value other than
                    // SUCCESS skips mail and audit and is returned as it is.
                    processResult = oDBManager.ExecuteSQL(oInserts);
                }
                if (processResult == CEnumerator.ReturnCode.SUCCESS)
                {
                    sqlData = new List<string>();
                    sqlData.Add(ojms.jmsDetails.JMS_ID.ToString());
                    // Query 8 returns the users to notify for this sheet, and each USER_ID becomes
                    // a TO recipient. With no rows, no mail is framed, but the audit entry is
                    // still written.
                    odsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.JMS, 8, sqlData), false);
                    if(odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                    {
                        objMailrequest = new MailRequest();
                        objMailrequest.mailList = new List<MailList>();
                        oDsMailDetails = new DataSet();
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = iProcessType;
                        oMailList.mailHeader = new MailHeader();
                        // The header ties the mail to this sheet id as a JMS forward operation
                        // with the JMS approval external mail type.
                        oMailList.mailHeader.OBJECT_ID = new List<int> { ojms.jmsDetails.JMS_ID.Value };
                        oMailList.mailHeader.OPERATION_ID = Convert.ToInt32(CEnumerator.Objects.JMS);
                        oMailList.mailHeader.SUB_OPERATION_ID = Convert.ToInt32(CEnumerator.Mail.Operations.FORWARD);
                        oMailList.mailHeader.EXT_MAIL_TYPE = Convert.ToInt32(CEnumerator.EXTMAIL.JMSAPPROVAL);
                        oMailList.mailHeader.CONTENT_TYPE = Convert.ToInt32(CEnumerator.MAILTYPE.OTHERTEXT);
                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        for (int i = 0; i < odsData.Tables[0].Rows.Count; i++)
                        {
                            oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(odsData.Tables[0].Rows[i]["USER_ID"].ToString()), MAIL_MODE = Convert.ToInt32(CEnumerator.Mail.Recipient.TO) });
                        }
                        objMailrequest.mailList.Add(oMailList);
                        CMail oMail = new CMail(ref moBaton);
                        // FrameMailStructure fills oDsMailDetails. Mail is sent only when framing
                        // succeeds and yields at least one row.
                        if (oMail.FrameMailStructure(objMailrequest, ref oDsMailDetails) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                // send mail on a separate thread
                                CUtility oMailUtility = new CUtility(ref moBaton);
                                // The background task uses a CMail built on the baton returned by
                                // CopyBaton, not on moBaton itself. The task is not awaited, so
                                // this method can return before sending finishes, and exceptions
                                // thrown inside the task do not reach the catch below.
                                CBaton newbaton = oMailUtility.CopyBaton(moBaton);
                                oMailThread = new CMail(ref newbaton);
                                Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SEND, ref oDsMailDetails, true, true));
                            }
                        }

                    }
                    oLogDetailsList = new List<LogDetails>();
                    // Records a RECOMMEND audit operation for the sheet under the JobCard object.
                    // The list filled by AuditChange is then written by LogOperation.
                    oTools.AuditChange(oLogDetailsList, CEnumerator.Objects.JobCard, ojms.jmsDetails.JMS_ID.Value, -1, (int)CEnumerator.Enums.LogOperation.RECOMMEND, CEnumerator.Objects.None);
                    CUtility oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(oLogDetailsList);
                    // Success here does not depend on whether mail was framed or sent.
                    processResult = CEnumerator.ReturnCode.SUCCESS;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception adds an EXCEPTION message. If it is raised after ExecuteSQL
                // returned SUCCESS, processResult already holds SUCCESS and is returned as such.
                sqlData = new List<string>();
                sqlData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.JMS, (int)CEnumerator.JointMeasurementSheet.MsgId.EXCEPTION, sqlData));
            }
            finally
            {
                // The exit diagnostic is written on every path, including the early return after
                // failed validation.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                sqlData = null;
            }
            return processResult;
        }
        #endregion
    }
}
