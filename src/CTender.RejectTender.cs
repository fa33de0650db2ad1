/*
 * Validates and records a vendor's rejection of a tender invitation. ValidateRejectTender reads
 * three result sets in one batch and applies date, category, tender-status and vendor-status rules
 * in order. It stops at the first broken rule, adding one error message to moBaton.Messages.
 * RejectTender calls it before changing anything, then sets the vendor status to Rejected with a
 * single update statement. After a successful update it queues a notification mail on a background
 * task and logs the operation. Every method starts from Failure, and each catch block turns an
 * exception into message 1 carrying the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns Success only when every rule passes. Each failing rule adds exactly one message
        /// and returns Failure at once, so the caller sees only the first broken rule. The rules
        /// are checked in this order: bid submission closed, then online-only checks (status,
        /// invitation expiry, bid start), then the tender status, then the vendor status.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateRejectTender(Wrench_DataContract.Tender.Bid oBid) 
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Failure is the default, so every early return and the catch block report Failure
            // without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDBManager oSQL = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> oEventLogParams = null;
            List<string> oDBParameters = null;
            List<Wrench_DataContract.Utilities.SQL> oSQLsReject = null;
            int iTenderId = -1;
            int iTenderStatus = -1;
            int iVendorStatus = -1;
            int iOriginId = -1;
            int iTenderCategory = -1;
            DataSet dsValidateReject = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartOfMethod);
                oSQL = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);

                //to check data object value is null
                if (oBid == null)
                {
                    // Message 2 reports a missing bid object.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                //to check data context is valid
                if (ValidateDataRejectTender(oBid) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    // No message is added at this point, so any message for this failure has to
                    // come from ValidateDataRejectTender.
                    return oReturnValue;
                }

                // A null bidHeader throws here and is reported through the catch block. A missing
                // tender or origin ID leaves the -1 default, which is then passed to the queries
                // as the text "-1".
                if (oBid.bidHeader.TENDER_ID != null)
                {
                    iTenderId = (int)oBid.bidHeader.TENDER_ID;
                }

                if (oBid.bidHeader.ORIGIN_ID != null)
                {
                    iOriginId = (int)oBid.bidHeader.ORIGIN_ID;
                }

                // Each query gets its own new list. The SQL object holds a reference to the list
                // it was given, so adding to a shared list would also change the earlier query's
                // parameters.
                oDBParameters = new List<string>();
                oDBParameters.Add(iTenderId.ToString());

                // The three queries run together in one GetData call. The checks below read the
                // results by position: table 0 from query 15, table 1 from query 20 and table 2
                // from query 121. Keep the order of the Add calls in step with those indexes.
                oSQLsReject = new List<Wrench_DataContract.Utilities.SQL>();

                oSQLsReject.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 15),
                    Parameter = oDBParameters
                });

                oDBParameters = new List<string>();
                // Query 20 receives the origin ID before the tender ID.
                oDBParameters.Add(iOriginId.ToString());
                oDBParameters.Add(iTenderId.ToString());

                oSQLsReject.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 20),
                    Parameter = oDBParameters
                });

                oDBParameters = new List<string>();
                oDBParameters.Add(iTenderId.ToString());

                oSQLsReject.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 121),
                    Parameter = oDBParameters
                });

                dsValidateReject = new DataSet();

                // The empty DataSet created just above is replaced by GetData's result.
                dsValidateReject = oSQL.GetData(oSQLsReject);

                // Fails with message 3 when the result is null, has no tables, or any of its first
                // three tables is present but empty. A result with fewer than three tables still
                // passes if the tables it has contain rows. A later read of a missing table then
                // throws and is reported through the catch block.
                if (dsValidateReject == null
                    || dsValidateReject.Tables.Count == 0
                    || (dsValidateReject != null && dsValidateReject.Tables.Count > 0 && dsValidateReject.Tables[0].Rows.Count == 0)
                    || (dsValidateReject != null && dsValidateReject.Tables.Count > 1 && dsValidateReject.Tables[1].Rows.Count == 0)
                    || (dsValidateReject != null && dsValidateReject.Tables.Count > 2 && dsValidateReject.Tables[2].Rows.Count == 0))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 3), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                // The flag is compared as text, so only "1" blocks the rejection with message 107.
                // A NULL flag becomes an empty string through ToString and passes.
                if (dsValidateReject.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1")
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 107), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                // int.TryParse writes 0 to its out variable when the text does not parse. A NULL
                // or non-numeric TENDER_STATUS or CATEGORY therefore becomes 0, not the -1
                // default.
                if (dsValidateReject != null && dsValidateReject.Tables.Count > 0 && dsValidateReject.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsValidateReject.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    int.TryParse(dsValidateReject.Tables[0].Rows[0]["CATEGORY"].ToString(), out iTenderCategory);

                    // The rescinded/completed, expiry and start-date rules apply only to Online
                    // tenders. A tender of any other category goes straight to the status check
                    // below.
                    if (iTenderCategory == (int)Wrench_Shared.CEnumerator.Tender.Category.Online)
                    {
                        // An online tender that is Rescinded or Completed fails with message 150.
                        if (iTenderStatus == (int)Wrench_Shared.CEnumerator.Tender.Status.Rescinded 
                                || iTenderStatus == (int)Wrench_Shared.CEnumerator.Tender.Status.Completed)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 150), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }

                        // An invitation whose INVITATION_EXPIRE_ON is earlier than the current
                        // time from GetDate (bClientTimeZone: false) fails with message 156. A
                        // NULL expiry never counts as expired. For example, an expiry of 10:00
                        // checked at 10:05 fails. Both values are parsed from text with
                        // DateTime.Parse.
                        if (dsValidateReject.Tables[2].Rows[0]["INVITATION_EXPIRE_ON"] != DBNull.Value 
                                && DateTime.Parse(dsValidateReject.Tables[2].Rows[0]["INVITATION_EXPIRE_ON"].ToString()) < DateTime.Parse(oTools.GetDate(
                                                            bClientTimeZone: false)))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 156), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }

                        // Once BID_START_DATE has passed, an online tender can no longer be
                        // rejected (message 151). For example, a start of 09:00 checked at 09:30
                        // fails. This date has no DBNull check, so a NULL value gives an empty
                        // string, and DateTime.Parse on it throws into the catch block.
                        if (DateTime.Parse(dsValidateReject.Tables[0].Rows[0]["BID_START_DATE"].ToString()) < DateTime.Parse(oTools.GetDate(
                                                            bClientTimeZone: false)))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 151), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }
                    }
                }

                // For every category the tender must be Published, Opened or Reopened. Any other
                // status fails with message 64.
                if (iTenderStatus != (int)Wrench_Shared.CEnumerator.Tender.Status.Published
                        && iTenderStatus != (int)Wrench_Shared.CEnumerator.Tender.Status.Opened
                        && iTenderStatus != (int)Wrench_Shared.CEnumerator.Tender.Status.Reopened)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 64), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                // VENDOR_STATUS comes from table 1, the result of query 20 for this origin and
                // tender. It stays -1 only if that table is missing or has no rows.
                if (dsValidateReject != null && dsValidateReject.Tables.Count > 1 && dsValidateReject.Tables[1].Rows.Count > 0)
                {
                    int.TryParse(dsValidateReject.Tables[1].Rows[0]["VENDOR_STATUS"].ToString(), out iVendorStatus);
                }

                // Only an Invited vendor passes straight through. Submitted fails with message 67.
                // Rejected fails with 68 for Manual and 154 for Online. Accepted fails with 66 for
                // Manual and 153 for Online. Any other vendor status passes, and so does Rejected
                // or Accepted on a tender that is neither Manual nor Online.
                if (iVendorStatus != (int)Wrench_Shared.CEnumerator.Tender.VendorStatus.Invited)
                {
                    if (iVendorStatus == (int)Wrench_Shared.CEnumerator.Tender.VendorStatus.Submitted)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 67), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                        return oReturnValue;
                    }

                    if (iVendorStatus == (int)Wrench_Shared.CEnumerator.Tender.VendorStatus.Rejected)
                    {
                        if (iTenderCategory == (int)Wrench_Shared.CEnumerator.Tender.Category.Manual)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 68), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }
                        else if (iTenderCategory == (int)Wrench_Shared.CEnumerator.Tender.Category.Online)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 154), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }
                    }

                    if (iVendorStatus == (int)Wrench_Shared.CEnumerator.Tender.VendorStatus.Accepted)
                    {
                        if (iTenderCategory == (int)Wrench_Shared.CEnumerator.Tender.Category.Manual)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 66), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }
                        else if (iTenderCategory == (int)Wrench_Shared.CEnumerator.Tender.Category.Online)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 153), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                            return oReturnValue;
                        }
                    }
                }

                // Reached only when no rule above returned early.
                oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                return oReturnValue;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and the result stays
                // Failure.
                oEventLogParams = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 1, oEventLogParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                return oReturnValue;
            }
            finally
            {
                // The finally block runs after every return, including the early ones, so the
                // EndOfMethod diagnosis is always recorded.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDiagnostics = null;
                oEventLogParams = null;
                oDBParameters = null;
                oTools = null;
                oSQL = null;
                oSQLsReject = null;
                dsValidateReject = null;
            }
        }

        /// <summary>
        /// Changes the invitation of the vendor given by ORIGIN_ID on tender TENDER_ID to Rejected.
        /// The result becomes Success as soon as the update statement succeeds. The mail and the
        /// log entry come after that, so an exception thrown during either one is reported through
        /// the catch block but the method still returns Success.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RejectTender(Wrench_DataContract.Tender.Bid oBid)
        {
            Wrench_Shared.CEnumerator.ReturnCode oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oSQL = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> oDBParameters = null;
            List<string> oEventLogParams = null;
            List<string> oSQLsUpdate = null;
            CMail oMail = null;
            CMail oMailThread;
            int iTenderId = -1;
            int iOriginId = -1;
            int iTenderStatus = -1;
            int iTenderIntRevNo = -1;
            DataSet oDsUpdate = null;
            DataSet oDsTender = null;
            string sTenderRefNo = string.Empty;
            string sUserTimeUpdate = string.Empty;
            DataSet oDsMailDetails = null;
            List<Wrench_DataContract.Utilities.SQL> oSQLs = null;
            int iProcessId = 1;
            Wrench_DataContract.Mail.MailList oMailList;
            Wrench_DataContract.Mail.MailRequest oMailRequest;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartOfMethod);
                oSQL = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);
                oMail = new CMail(ref moBaton);

                if (oBid == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                // ValidateRejectTender runs its own queries and adds its own messages. Nothing is
                // read or written here unless it passes.
                if (ValidateRejectTender(oBid) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return oReturnValue;
                }

                if (oBid.bidHeader.TENDER_ID != null)
                {
                    iTenderId = (int)oBid.bidHeader.TENDER_ID;
                }

                if (oBid.bidHeader.ORIGIN_ID != null)
                {
                    iOriginId = (int)oBid.bidHeader.ORIGIN_ID;
                }

                oDBParameters = new List<string>();
                oDBParameters.Add(iTenderId.ToString());

                oSQLs = new List<Wrench_DataContract.Utilities.SQL>();

                oSQLs.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 15),
                    Parameter = oDBParameters
                });

                oDsTender = new DataSet();

                // Query 15 is run again on its own, only to get TENDER_REF_NO and INT_REV_NO for
                // the log entry. If it returns no row, the reference number stays empty and the
                // revision stays -1.
                oDsTender = oSQL.GetData(oSQLs);

                if (oDsTender != null && oDsTender.Tables.Count > 0 && oDsTender.Tables[0].Rows.Count > 0)
                {
                    sTenderRefNo = oDsTender.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    int.TryParse(oDsTender.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    int.TryParse(oDsTender.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iTenderIntRevNo);
                }

                // The parameter rows set VENDOR_STATUS to the numeric value of
                // VendorStatus.Rejected and INVITATION_ACCEPTED_ON to the text of
                // DateTime.MinValue. GetSetStatement turns these rows, together with the client
                // time zone, into the SET clause text.
                oDsUpdate = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsUpdate, "VENDOR_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, ((int)Wrench_Shared.CEnumerator.Tender.VendorStatus.Rejected).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Update);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsUpdate, "INVITATION_ACCEPTED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, System.DateTime.MinValue.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Update);

                sUserTimeUpdate = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpdate);

                // Statement 1007 is filled in by GetSQL with three values in this order: the SET
                // clause text, the tender ID and the origin ID. The finished statement is passed
                // to ExecuteSQL as plain text.
                oDBParameters = new List<string>();
                oSQLsUpdate = new List<string>();
                oDBParameters.Add(sUserTimeUpdate);
                oDBParameters.Add(iTenderId.ToString());
                oDBParameters.Add(iOriginId.ToString());
                oSQLsUpdate.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Tender, 1007, oDBParameters));

                // The list always holds the single statement 1007 here, so this branch is always
                // taken.
                if (oSQLsUpdate.Count > 0)
                {
                    // If ExecuteSQL does not return Success, no mail is sent and nothing is
                    // logged. The method returns Failure without adding a message of its own.
                    if (oSQL.ExecuteSQL(oSQLsUpdate) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;

                        // One MailList with PROCESS_ID 1 is built for the tender ID, with
                        // sub-operation 18, external mail type and static content. The
                        // substitutions carry the vendor's origin ID, the Organisation origin type
                        // and the literal status text "Rejected".
                        oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                        oMailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();

                        oDsMailDetails = new DataSet();

                        Dictionary<string, List<string>> hSubstitutions = new Dictionary<string, List<string>>();

                        hSubstitutions.Add("VENDOR_ORIGIN_ID", new List<string> { iOriginId.ToString() });
                        hSubstitutions.Add("ORIGIN_TYPE", new List<string> { ((int)Wrench_Shared.CEnumerator.OriginType.Organisation).ToString() });

                        hSubstitutions.Add("VENDOR_STATUS", new List<string> { "Rejected" });

                        oMailList = new Wrench_DataContract.Mail.MailList();
                        oMailList.PROCESS_ID = iProcessId;
                        oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader
                        {
                            OBJECT_ID = new List<int>() { iTenderId },
                            OPERATION_ID = (int)Wrench_Shared.CEnumerator._Modules.Tender,
                            SUB_OPERATION_ID = 18,
                            EXT_MAIL_TYPE = (int)Wrench_Shared.CEnumerator.Mail.External,
                            CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.Content.StaticContent,
                            ADDITIONAL_INFORMATION = hSubstitutions

                        };

                        oMailRequest.mailList.Add(oMailList);

                        // The mail is queued only when FrameMailStructure succeeds and produces at
                        // least one row. Otherwise the rejection still stands and Success is
                        // returned.
                        if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oUtility = new CUtility(ref moBaton);
                                // The background task uses the baton returned by CopyBaton and a
                                // CMail of its own, not this request's moBaton. The task is
                                // started but not awaited, so the method returns without waiting
                                // for the mail. An exception inside the task does not reach this
                                // method's catch block.
                                var moBatonThread = oUtility.CopyBaton(moBaton);
                                oMailThread = new CMail(ref moBatonThread);
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.Create, ref oDsMailDetails, bFailureMailRequired: true, isFromThread: true);
                                });
                            }
                        }

                        // The log entry is written whether or not a mail was queued. For example,
                        // a reference number of T-01 gives "Tender 'T-01' has been rejected.",
                        // logged with the tender ID and INT_REV_NO.
                        LogOperation(Wrench_Shared.CEnumerator.Tender.Operations.Reject, "Tender '" + sTenderRefNo + "' has been rejected.", iTenderId, iTenderIntRevNo);
                    }
                }

                return oReturnValue;
            }
            catch (Exception ex)
            {
                // The result may already be Success if the exception came after the update
                // statement succeeded.
                oEventLogParams = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 1, oEventLogParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                return oReturnValue;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDiagnostics = null;
                oEventLogParams = null;
                oSQL = null;
                oDBParameters = null;
                oSQLsUpdate = null;
                oDsTender = null;
                oDsUpdate = null;
            }
        }

        /// <summary>
        /// Checks only that the bid is non-null and passes CUtility.ValidateInputData, without
        /// touching the database. Its catch block takes message 1 from the Bid module, not the
        /// Tender module. No StartOfMethod diagnosis is recorded here, only the EndOfMethod one in
        /// the finally block.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataCreateBid(Wrench_DataContract.Tender.Bid oBid)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> oEventLogParams = null;
            CUtility oUtil = null;

            try
            {
                oUtil = new CUtility(ref moBaton);

                //to check data object value is null
                if (oBid == null)
                {
                    // Message 2 reports a missing bid, the same message the reject methods use.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oReturnValue;
                }

                //to check data context is valid
                if (oUtil.ValidateInputData<Wrench_DataContract.Tender.Bid>(oBid) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    // No message is added here, so any message for this failure has to come from
                    // ValidateInputData.
                    return oReturnValue;
                }

                oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                return oReturnValue;
            }
            catch (Exception ex)
            {
                oEventLogParams = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Bid, 1, oEventLogParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                oReturnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                return oReturnValue;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDiagnostics = null;
                oEventLogParams = null;
                oUtil = null;
            }
        }
    }
}
