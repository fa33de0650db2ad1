/*
 * Certifies a COP and records the certified amounts as payment terms against its commitment, then
 * notifies users by mail. CertifyCOP validates the COP and loads its rows. It builds one update
 * that marks the COP certified and clears the rejection fields, and runs that update in a
 * transaction. It then creates one payment term per loaded row through CCost and commits. Audit
 * entries are prepared before the transaction but written only after the commit, next to the mail
 * step. SendMail picks the recipients according to the operation and hands the framed mail to a
 * background task. Every helper receives moBaton by ref, and errors are reported by adding
 * messages to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.CertificateOfPayment;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;
using Wrench_FileManager;
using Wrench_DataContract.Cost;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        #region "Public Methods"
        /// <summary>
        /// To Certify COP
        /// </summary>
        /// <param name="ocop">COP object</param>
        /// <returns>Return Code</returns>
        public CEnumerator.ReturnCode CertifyCOP(COP ocop)
        {
            //Local Parameters
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            // Tracks the transaction state so the finally block knows whether to roll back. It
            // stays Success from a successful Start until the commit resets it to Default. Any
            // return or exception in between therefore triggers a rollback.
            CEnumerator.ReturnCode eSQLReturnCode = CEnumerator.ReturnCode.Default;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CCost oCost = null;
            PaymentTerm oPaymentTerm = null;
            DataSet dsCertificationDetails;
            DataSet oDs;
            List<string> mskParameters = null;
            List<string> loSQLs = null;
            List<string> loParm = null;
            List<LogDetails> logDetails = new List<LogDetails>();
            int lnCOPId = -1;
            int lnCommitmentId = -1;
            string lsCertRefNo = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Initialize local objects
                oDBManager = new CDBManager(ref moBaton);

                //Before we proceed, validations are necessary
                if (ValidateCertifyCOP(ocop) != CEnumerator.ReturnCode.Success)
                {
                    // Validation failure returns before any transaction is opened, so the finally
                    // block has nothing to roll back.
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                    return eReturnCode;
                }

                // Reading .Value here assumes validation has already guaranteed a COP_ID. A null
                // ID would throw, and the catch would report it.
                lnCOPId = ocop.copDetails.COP_ID.Value;

                //Get the Details of COP, which is to be certified
                loParm = new List<string>();
                loParm.Add(lnCOPId.ToString());
                // The query returns one row per certifiable item. Header columns such as
                // CERTIFIED_ON, COP_REF_NO and COMMITMENT_ID are read from the first row only.
                oDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CER, 17, loParm));
                if (oDs == null || oDs.Tables.Count == 0 ||
                    oDs.Tables[0].Rows.Count == 0)
                {//No records to certify
                    CMsgManager.GetMessage(CEnumerator.Modules.CER, 3).Add(ref moBaton);
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                    return eReturnCode;
                }

                loSQLs = new List<string>();

                dsCertificationDetails = new DataSet();
                // Each MakeParm call appends a column/value pair that GetSetStatement later turns
                // into the SET clause of the certification update.
                CSQLManager.MakeParm(ref dsCertificationDetails, "COP_STATUS", CEnumerator.DBManager.DataTypes.Text, ((int)CEnumerator.COPStatus.Certified).ToString(), CEnumerator.DBManager.DBOperators.Update);
                CSQLManager.MakeParm(ref dsCertificationDetails, "CERTIFIED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Update);

                // CERTIFIED_ON is written only when it is still empty, so a COP that already has a
                // certification date keeps it. CERTIFIED_ON_SYS below is refreshed on every
                // certification.
                if (oDs.Tables[0].Rows[0]["CERTIFIED_ON"] == DBNull.Value ||
                    oDs.Tables[0].Rows[0]["CERTIFIED_ON"].ToString().Length == 0)
                {
                    CSQLManager.MakeParm(ref dsCertificationDetails, "CERTIFIED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Update);
                }

                CSQLManager.MakeParm(ref dsCertificationDetails, "CERTIFIED_ON_SYS", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Update);
                // Certifying clears any earlier rejection by writing empty values into all three
                // rejection columns.
                CSQLManager.MakeParm(ref dsCertificationDetails, "REJECTED_BY", CEnumerator.DBManager.DataTypes.Text, string.Empty, CEnumerator.DBManager.DBOperators.Update);
                CSQLManager.MakeParm(ref dsCertificationDetails, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DateTime, string.Empty, CEnumerator.DBManager.DBOperators.Update);
                CSQLManager.MakeParm(ref dsCertificationDetails, "REJECT_REMARKS", CEnumerator.DBManager.DataTypes.Varchar, string.Empty, CEnumerator.DBManager.DBOperators.Update);

                // The update SQL is built only when MakeParm produced rows. Otherwise loSQLs stays
                // empty, the update step below is skipped, and payment terms are still created.
                if (dsCertificationDetails != null && dsCertificationDetails.Tables.Count > 0 && dsCertificationDetails.Tables[0].Rows.Count > 0)
                {
                    loParm = new List<string>();
                    // The SET statement is rendered with the client time zone, followed by the COP
                    // ID, as the two parameters of the certification SQL template.
                    loParm.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCertificationDetails));
                    loParm.Add(lnCOPId.ToString());
                    loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CER, (int)CEnumerator.COPOperations.Certification, loParm));
                }

                // Audit rows are collected into logDetails here from the same parameter set used
                // for the update. LogOperation persists them only after a successful commit, so an
                // aborted certification leaves no audit entry.
                oTools.AuditChange(logDetails, CEnumerator.Objects.COP, lnCOPId, -1, (int)CEnumerator.PerformedOperations.Certify, CEnumerator.Objects.Default, -1, -1, "COP_HDR", "COP_ID", "", dsCertificationDetails);
               
                //Start the transaction
                eSQLReturnCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // Only an explicit Failed aborts here, and eSQLReturnCode is then not Success, so
                // no rollback is attempted. The commit further down runs only when Start returned
                // Success.
                if (eSQLReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    eReturnCode = CEnumerator.ReturnCode.Failed;
                    return eReturnCode;
                }

                if (loSQLs.Count > 0)
                {
                    //Update the certification details of the COP
                    if (oDBManager.ExecuteSQL(loSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        // Returning with eSQLReturnCode still Success lets the finally block roll
                        // back.
                        eReturnCode = CEnumerator.ReturnCode.Failed;
                        return eReturnCode;
                    }
                }

                // Convert.ToInt32 on the string form throws a FormatException when COMMITMENT_ID
                // is DBNull, because its ToString is empty. The catch then reports it, and the
                // finally block rolls back.
                lsCertRefNo = oDs.Tables[0].Rows[0]["COP_REF_NO"].ToString();
                lnCommitmentId = Convert.ToInt32(oDs.Tables[0].Rows[0]["COMMITMENT_ID"].ToString());

                oCost = new CCost(ref moBaton);

                // Each row becomes one payment term of the commitment. With rows (line item 7,
                // ITEM_AMOUNT 100), (line item 9, ITEM_AMOUNT 250) and (no line item,
                // CERTIFICATION_AMOUNT 500), three terms are created, for 100, 250 and 500.
                for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                {
                    oPaymentTerm = new PaymentTerm();
                    oPaymentTerm.paymentTermDetail = new PaymentTermDetail();
                    oPaymentTerm.paymentTermDetail.OBJECT_ID = lnCommitmentId;
                    oPaymentTerm.paymentTermDetail.OBJECT_TYPE = (int)CEnumerator.Objects.Commitment;
                    // Rows tied to a budget line item post their own ITEM_AMOUNT against that line
                    // item. Rows without one post CERTIFICATION_AMOUNT and leave
                    // BUDGET_LINEITEM_ID unset.
                    if (oDs.Tables[0].Rows[i]["BUDGET_LINEITEM_ID"] != DBNull.Value)
                    {
                        oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID = Convert.ToInt32(oDs.Tables[0].Rows[i]["BUDGET_LINEITEM_ID"]);
                        oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(oDs.Tables[0].Rows[i]["ITEM_AMOUNT"]);
                    }
                    else
                    {
                        oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(oDs.Tables[0].Rows[i]["CERTIFICATION_AMOUNT"]);
                    }
                    oPaymentTerm.paymentTermDetail.PAYMENT_TERM_TYPE = (int)CEnumerator.CommitmentPaymentTermType.OtherPayment;
                    // GetDate is called again for every row, so terms created across a second
                    // boundary can carry different timestamps.
                    oPaymentTerm.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Second));
                    // With COP_REF_NO "C-12" the description becomes "COP Approved:C-12".
                    oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC = "COP Approved:" + lsCertRefNo;
                    oPaymentTerm.paymentTermDetail.SKIP_COST_SECURITY = 1;
                    if (oCost.CreatePaymentTerms(oPaymentTerm) != CEnumerator.ReturnCode.Success)
                    {
                        // One failing payment term aborts the whole certification. The finally
                        // block rolls back the transaction started in this method.
                        eReturnCode = CEnumerator.ReturnCode.Failed;
                        return eReturnCode;
                    }
                }

                //Commit the transaction
                if (eSQLReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        // eSQLReturnCode is still Success after a failed commit, so the finally
                        // block also attempts a rollback.
                        oTools.TransactionErrorLogger("Method Name : CertifyCOP" + "\t" + " Transaction Commit Failed");
                        eReturnCode = CEnumerator.ReturnCode.Failed;
                        return eReturnCode;
                    }
                    // Resetting to Default marks the transaction as finished, so the finally block
                    // skips the rollback.
                    eSQLReturnCode = CEnumerator.ReturnCode.Default;
                }

                //Send Mail
                if (SendMail(lnCOPId, CEnumerator.CertificateOfPayment.Operations.Approve) != CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessWithNotification;
                }

                CUtility oUtility = new CUtility(ref moBaton);
                // Audit entries are written only now, after the commit. A logging failure is
                // reported as SuccessWithNotification rather than Failed.
                if (oUtility.LogOperation(logDetails) != CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessWithNotification;
                }

                // Reaching this point means the data is committed. The result is Success unless
                // mail or logging has already flagged a notification.
                if (eReturnCode != CEnumerator.ReturnCode.SuccessWithNotification)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            } //End of try block
            catch (Exception ex)
            {
                //Log the error message 
                mskParameters = new List<string>();
                // An exception before the commit leaves eReturnCode at Failed. The message carries
                // the exception text for the caller.
                mskParameters.Add(ex.Message);
                CMsgManager.GetMessage(CEnumerator.Modules.CER, 1, mskParameters).Add(ref moBaton);
            } //End of catch
            finally
            {
                // Rolls back only while a started transaction is still open, which covers both the
                // early returns and the exceptions after Start.
                if (eSQLReturnCode == CEnumerator.ReturnCode.Success && oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                {
                    oTools.TransactionErrorLogger("Method Name : CertifyCOP" + "\t" + " Transaction Rollback Failed");
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                mskParameters = null;
            }
            //End of finally
            return eReturnCode;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the COP's commitment info and collects the recipients for the given operation.
        /// Submit and Reject use a user query each, Certify uses the submitter, and Approve uses
        /// the submitter and the approver. It frames one mail request and hands sending to a
        /// background task. It returns Success once the request has been handed off or framing
        /// produced nothing, Failed when info or recipients are missing, and Failed after reporting
        /// an exception.
        /// </summary>
        private CEnumerator.ReturnCode SendMail(int iCOPId, CEnumerator.CertificateOfPayment.Operations eOperations)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsCommitmentInfo = null;
            DataSet oDs = null;
            int lnMailAPI = -1;
            List<string> mskParameters = null;
            List<string> loSQLs = null;
            List<string> loParms = null;
            List<MailInternalUser> moMailInternalUsers = new List<MailInternalUser>();
            List<LogDetails> logDetails = new List<LogDetails>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);

                loSQLs = new List<string>();
                loParms = new List<string>();
                loParms.Add(iCOPId.ToString());
                loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CER, 1, loParms));
                oDsCommitmentInfo = oDBManager.GetData(loSQLs);

                // Without commitment info there is nothing to address, so the method returns
                // Failed before choosing recipients.
                if (oDsCommitmentInfo == null || oDsCommitmentInfo.Tables.Count == 0 ||
                    oDsCommitmentInfo.Tables[0].Rows.Count == 0)
                {
                    //No records to fetch
                    CMsgManager.GetMessage(CEnumerator.Modules.CER, 3).Add(ref moBaton);
                    return eReturnCode;
                }


                switch (eOperations)
                {
                    case CEnumerator.CertificateOfPayment.Operations.Submit:
                        lnMailAPI = (int)CEnumerator.CertificateOfPayment.Mail.Submit;

                        #region"Get Internal Users"

                        loSQLs = new List<string>();
                        loParms = new List<string>();
                        loParms.Add(iCOPId.ToString());
                        loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CER, 13, loParms));
                        oDs = oDBManager.GetData(loSQLs);
                        // A null result or a result with no tables is a failure. An empty table is
                        // not rejected here; it leaves the recipient list empty and is caught by
                        // the check after the switch.
                        if (oDs == null || oDs.Tables.Count == 0)
                        {
                            //No records to fetch
                            CMsgManager.GetMessage(CEnumerator.Modules.CER, 3).Add(ref moBaton);
                            return eReturnCode;
                        }

                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            // Field<int> throws on a DBNull USER_ID. The catch below reports it as
                            // a mail error.
                            moMailInternalUsers.AddRange(oDs.Tables[0].AsEnumerable().Select(x => new MailInternalUser()
                            {
                                USER_ID = x.Field<int>("USER_ID"),
                                MAIL_MODE = CEnumerator.ExternalMailType.To
                            }));
                        }
                        #endregion
                        break;

                    case CEnumerator.CertificateOfPayment.Operations.Reject:
                        lnMailAPI = (int)CEnumerator.CertificateOfPayment.Mail.Reject;

                        #region"Get Internal Users"

                        loSQLs = new List<string>();
                        loParms = new List<string>();
                        loParms.Add(iCOPId.ToString());
                        loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CER, 14, loParms));
                        oDs = oDBManager.GetData(loSQLs);
                        if (oDs == null || oDs.Tables.Count == 0)
                        {
                            //No records to fetch
                            CMsgManager.GetMessage(CEnumerator.Modules.CER, 3).Add(ref moBaton);
                            return eReturnCode;
                        }

                        if (oDs.Tables[0].Rows.Count > 0)
                        {
                            moMailInternalUsers.AddRange(oDs.Tables[0].AsEnumerable().Select(x => new MailInternalUser()
                            {
                                USER_ID = x.Field<int>("USER_ID"),
                                MAIL_MODE = CEnumerator.ExternalMailType.To
                            }));
                        }
                        #endregion
                        break;

                    case CEnumerator.CertificateOfPayment.Operations.Certify:
                        lnMailAPI = (int)CEnumerator.CertificateOfPayment.Mail.Certify;

                        //Submitted User
                        if (oDsCommitmentInfo.Tables[0].Rows[0]["SUBMITTED_BY"] != DBNull.Value)
                        {
                            // Only the submitter is addressed on Certify. When SUBMITTED_BY is
                            // null nobody is added, and the empty-list check after the switch
                            // stops the mail.
                            moMailInternalUsers.Add(new MailInternalUser()
                            {
                                USER_ID = Convert.ToInt32(oDsCommitmentInfo.Tables[0].Rows[0]["SUBMITTED_BY"]),
                                MAIL_MODE = CEnumerator.ExternalMailType.To
                            });
                        }

                        break;

                    case CEnumerator.CertificateOfPayment.Operations.Approve:
                        lnMailAPI = (int)CEnumerator.CertificateOfPayment.Mail.Approve;

                        //Submitted User
                        if (oDsCommitmentInfo.Tables[0].Rows[0]["SUBMITTED_BY"] != DBNull.Value)
                        {
                            // Submitter and approver are added independently, so either can be
                            // missing. When both are null the recipient list stays empty.
                            moMailInternalUsers.Add(new MailInternalUser()
                            {
                                USER_ID = Convert.ToInt32(oDsCommitmentInfo.Tables[0].Rows[0]["SUBMITTED_BY"]),
                                MAIL_MODE = CEnumerator.ExternalMailType.To
                            });
                        }
                        //Approved By
                        if (oDsCommitmentInfo.Tables[0].Rows[0]["APPROVED_BY"] != DBNull.Value)
                        {
                            moMailInternalUsers.Add(new MailInternalUser()
                            {
                                USER_ID = Convert.ToInt32(oDsCommitmentInfo.Tables[0].Rows[0]["APPROVED_BY"]),
                                MAIL_MODE = CEnumerator.ExternalMailType.To
                            });
                        }


                        break;
                }

                // lnMailAPI remains -1 when eOperations matches none of the four cases. That case,
                // like an empty recipient list, returns Failed without framing a mail.
                if (lnMailAPI < 0 || moMailInternalUsers == null || moMailInternalUsers.Count == 0)
                {
                    CMsgManager.GetMessage(CEnumerator.Modules.CER, 3).Add(ref moBaton);
                    return eReturnCode;
                }

                #region"Mail"

                DataSet oDsMailDetails = new DataSet();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                oMailList = new MailList();
                oMailList.PROCESS_ID = 1;
                // The header ties the mail to this single COP ID. SUB_OPERATION_ID carries the
                // mail kind chosen in the switch.
                oMailList.mailHeader = new MailHeader()
                {
                    OBJECT_ID = new List<int>() { iCOPId },
                    OPERATION_ID = (int)CEnumerator.FrameworkOperation.SubContractor,
                    SUB_OPERATION_ID = lnMailAPI,
                    EXT_MAIL_TYPE = (int)CEnumerator.MailMode.HyperLink,
                    CONTENT_TYPE = (int)CEnumerator.MailContentType.Attachment
                };

                oMailList.mailInternalUsers = moMailInternalUsers;
                oMailRequest.mailList.Add(oMailList);

                CMail oMail = new CMail(ref moBaton);
                // FrameMailStructure fills oDsMailDetails through the ref parameter. If framing
                // fails or yields no rows, nothing is sent, yet the method still returns Success
                // below.
                if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                {
                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {

                        CUtility oUtility = new CUtility(ref moBaton);
                        // The background task gets its own copy of the baton instead of moBaton,
                        // which this method and its caller keep using after the hand-off.
                        CBaton bat = oUtility.CopyBaton(moBaton);
                        CMail oMailThread = new CMail(ref bat);

                        // The task is started but not awaited, so send failures or exceptions
                        // inside it never reach eReturnCode or the caller.
                        Task.Factory.StartNew(() => { oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true); });

                    }
                }
                #endregion

                eReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // Exceptions are reported under the MAIL module rather than CER, with the
                // exception text as the message parameter.
                mskParameters = new List<string>();
                mskParameters.Add(ex.Message);
                //Log the error message
                CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, mskParameters).Add(ref moBaton);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                mskParameters = null;
            }
            return eReturnCode;
        }

        #endregion

    }
}
