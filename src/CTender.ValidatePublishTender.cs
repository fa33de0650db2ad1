/*
 * Decides whether a stored tender may be published, returning Failure at the first blocking
 * condition and Success only when no check fails. It first reads the stored tender row once, then
 * checks team permission and project security, then branches on the stored category: tender events
 * check status, the invitation mandatory flag, the submission date and the request's vendor list,
 * while approval events check negotiation status, order membership, order status, dates, award and
 * bid decrement bounds. Both paths then require nonzero stored line item and vendor counts.
 * Finally each vendor in the request is checked against invitee data, and there failures pile up
 * messages instead of stopping. Every failure reason is added to moBaton.Messages as a critical
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Tender;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CTender
    {
        #region Private Variables
        #endregion

        #region Publish Tender

        /// <summary>
        /// This method is used to validate the publish tender details.
        /// </summary>
        /// <param name="oPublishTender">Publish tender.</param>
        /// <returns>rc</returns>
        public ReturnCode ValidatePublishTender(Wrench_DataContract.Tender.Tender oPublishTender)
        {
            // oDiag is created outside the try so the finally block can log the exit trace on
            // every path, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CTools oTools = new CTools(ref moBaton);

            // rc starts as Failure, so every early return inside the try reports Failure; only the
            // last check after the vendor loop switches it to Success.
            ReturnCode rc = ReturnCode.Failure;
            List<string> oMsgParams = null;
            CUtility oUtil = null;
            // These -1 values remain only when the tender row is missing; when the row exists but
            // a column fails to parse, TryParse overwrites the variable with 0.
            int iTenderStatus = -1;
            int iOrderID = -1;
            int iTenderId = -1;
            int iVendorStatus = -1;
            int iOriginMasterId = -1;
            int iBidEventType = -1;
            string sEmailId = string.Empty;
            string sOriginCode = string.Empty;
            string sOriginName = string.Empty;
            List<string> oParameters = null;
            List<SQL> oSQLs = null;
            DataSet oData = null, oDS = null, dsVendor = null;
            // isValidate lets the vendor loop report every bad vendor in one pass before the
            // method turns that into Failure at the end.
            bool isValidate = true;
            // new DateTime() is DateTime.MinValue, which is also what DateTime.TryParse writes on
            // failure, so a missing date counts as earlier than today and fails the date checks.
            DateTime dtBidSubmissionDate = new DateTime();
            DateTime dtBidStartDate = new DateTime();
            DateTime dtBidEndDate = new DateTime();
            int bidInvitationMandtry = -1;
            DataSet dsTenderMaster = null;
            DataSet dsTenderUnit = null;
            DataSet dsTenderUnitCnt = null;
            string szTenderUnitQuery = string.Empty;
            int iplannedStart = -1;
            int iAward = -1;
            decimal maxBidDecrement = 0;
            decimal minBidDecrement = 0;

            try
            {
                
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                
                oDBM = new CDBManager(ref moBaton);
                oUtil = new CUtility(ref moBaton);

                // A null request is rejected here, before ValidateInputData runs and before
                // tenderDetails is read.
                if (oPublishTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 2),
                        "", -1, -1, "", 1, null, MessageType.Critical);
                    return rc;
                }
                if (oUtil.ValidateInputData<Wrench_DataContract.Tender.Tender>(oPublishTender) == ReturnCode.Failure)
                    return rc;

                // With no TENDER_ID, iTenderId stays -1 and every later query is run with "-1" as
                // the tender id.
                if (oPublishTender.tenderDetails.TENDER_ID != null) { iTenderId = oPublishTender.tenderDetails.TENDER_ID.Value; }
                oParameters = new List<string>();
                oParameters.Add(iTenderId.ToString());
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(Modules.Tenders, (int)Wrench_SQLBank.CEnumerator.Tender.TenderDetails),
                    Parameter = oParameters
                });
                dsTenderMaster = new DataSet();
                dsTenderMaster = oDBM.GetData(oSQLs);
                // Only the first row of the first table is read; with no row, status, order id and
                // category keep their -1 values and the decrements stay 0.
                if (dsTenderMaster != null && dsTenderMaster.Tables.Count > 0 && dsTenderMaster.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(dsTenderMaster.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    DateTime.TryParse(dsTenderMaster.Tables[0].Rows[0]["BID_SUBMISSION_DATE"].ToString(), out dtBidSubmissionDate);
                    DateTime.TryParse(dsTenderMaster.Tables[0].Rows[0]["BID_START_DATE"].ToString(), out dtBidStartDate);
                    DateTime.TryParse(dsTenderMaster.Tables[0].Rows[0]["BID_END_DATE"].ToString(), out dtBidEndDate);
                    Int32.TryParse(dsTenderMaster.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    Int32.TryParse(dsTenderMaster.Tables[0].Rows[0]["CATEGORY"].ToString(), out iBidEventType);
                    Int32.TryParse(dsTenderMaster.Tables[0].Rows[0]["SESSION_TIME"].ToString(), out iAward);
                    Decimal.TryParse(dsTenderMaster.Tables[0].Rows[0]["MAX_BID_DECREMENT"].ToString(), out maxBidDecrement);
                    Decimal.TryParse(dsTenderMaster.Tables[0].Rows[0]["MIN_BID_DECREMENT"].ToString(), out minBidDecrement);
                }

                //validate team privileges
                if (CanUserDoThisOperation(iTenderId, Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.POST_TENDERS_TO_VENDORS) == ReturnCode.Failure)
                    return rc;

                //check logged-in user has security to publish this tender
                if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Tender)
                {
                    // Security is checked on the order id as a PROJECT object, with the action
                    // chosen by category; a category that is neither Tender nor Approval skips
                    // both security checks.
                    if (new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(Objects.PROJECT, iOrderID, Wrench_Shared.CEnumerator.Project.Security.ORDER_POST_TENDERS_TO_VENDORS, moBaton.msLoginName) != SecurityAccess.HasAccess)
                        return rc;
                }
                else if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Approval)
                {
                    if (new CSecurity(ref moBaton).CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(Objects.PROJECT, iOrderID, Wrench_Shared.CEnumerator.Project.Security.ORDER_POST_APPROVALS_TO_PARTICIPANTS, moBaton.msLoginName) != SecurityAccess.HasAccess)
                        return rc;
                }

                // A category that is neither 1 nor 2 skips both specific blocks and goes straight
                // to the common line item and vendor checks.
                if (iBidEventType == 1)//Tender
                {
                    #region Tender specific
                    oParameters = new List<string>();
                    oParameters.Add(iTenderId.ToString());
                    oSQLs = new List<SQL>();
                    oSQLs.Add(new SQL
                    {
                        Query = CSQLManager.GetSQL(Modules.Tenders, (int)Wrench_SQLBank.CEnumerator.Tender.ConfirmationInvitationMandatory),
                        Parameter = oParameters
                    });
                    dsTenderUnit = new DataSet();
                    dsTenderUnit = oDBM.GetData(oSQLs);
                    if (dsTenderUnit != null && dsTenderUnit.Tables.Count > 0 && dsTenderUnit.Tables[0].Rows.Count > 0)
                    {
                        // bidInvitationMandtry stays -1 when no row comes back; only the value 1
                        // turns on the stricter invitation rules, both here and in the vendor
                        // loop.
                        Int32.TryParse(dsTenderUnit.Tables[0].Rows[0]["BID_INVITATION_MANDATORY"].ToString(), out bidInvitationMandtry);
                    }
                    //Tender cannot be published in these states
                    switch (iTenderStatus)
                    {
                        // Statuses 1, 5, 11 and 10 stop publishing with message 43, which names
                        // the status through GetTenderStatusDescription; any other status
                        // continues.
                        case 1:
                        case 5:
                        case 11:
                        case 10:
                            oMsgParams = new List<string>();
                            oMsgParams.Add(GetTenderStatusDescription(iTenderStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 43, oMsgParams),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                            return rc;
                        default:
                            break;
                    }
                    //validate tender has atleast one vendor other than issuing company, if issuing company invitation was mandated
                    if (bidInvitationMandtry == 1 && iTenderStatus == 2)
                    {
                        // Status 2 passes the switch above, but when invitations are mandatory it
                        // fails here with message 42.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 42),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    //validate publish date
                    if (dtBidSubmissionDate < Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Day)))
                    {
                        // The stored submission date is compared with the current date at day
                        // accuracy; a date of yesterday is earlier and fails, while today passes
                        // because equal is not less.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 44),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }

                    //validate if atleast one vendor added
                    if (oPublishTender != null && oPublishTender.tenderVendor.Count <= 0)
                    {
                        // This checks the vendor list sent in the request; the common vendor check
                        // further down separately counts the vendors stored for the tender id.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 38),
                             "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    #endregion
                }
                else if (iBidEventType == 2)//Approval
                {
                    #region Approval specific
                    //Approvals can be published only in Negotiation state
                    if (iTenderStatus != (int)Wrench_Shared.CEnumerator.IDCTenderStatus.NEGOTIATION)
                    {
                        // Any status other than NEGOTIATION, including -1 from a missing row, is
                        // rejected with message 129 naming that status.
                        oMsgParams = new List<string>();
                        oMsgParams.Add(GetTenderStatusDescription(iTenderStatus));
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 129, oMsgParams),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }

                    oData = new DataSet();
                    // MakeParm adds each filter column, type, value and operator to oData, which
                    // GetRowCount then uses as its match conditions.
                    CSQLManager.MakeParm(ref oData, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Long,
                        iOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equality); //order id
                    CSQLManager.MakeParm(ref oData, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                        moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equality); //login name

                    // Fewer than one ORDER_RESOURCES row for this order and login name means the
                    // current user is not on the order, and message 118 is raised.
                    if (oDBM.GetRowCount(Wrench_Shared.CEnumerator.DBTables.ORDER_RESOURCES.ToString(), "LOGIN_NAME", oData) < 1) // RFQ not owned by user.
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 118),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }

                    //get order status
                    oData = new DataSet();
                    CSQLManager.MakeParm(ref oData, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Long,
                        iOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equality);
                    // The order's ORDER_STATUS is written by reference into iplannedStart and
                    // compared with CLOSED just below.
                    oDBM.GetFieldValue<int>(Wrench_Shared.CEnumerator.DBTables.ORDER_MASTER.ToString(),
                        "ORDER_STATUS", ref iplannedStart, oData);

                    //Validate associated project is not closed.
                    if (iplannedStart == (int)Wrench_Shared.CEnumerator.IDC.OrderStatus.CLOSED) 
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 119),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    //Validate if start date is not in past.
                    if (dtBidStartDate < Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Day)))
                    {
                        // The approval start date must not be before today; as with the submission
                        // date, a start date equal to today passes.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 120),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    //Validate if start date is not gretaer than end date.
                    if (dtBidStartDate > dtBidEndDate)
                    {
                        // Only a start date later than the end date fails, so equal start and end
                        // dates pass.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 121),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    //validate award value greater than zero
                    if (iAward <= 0) {
                        // iAward holds the parsed SESSION_TIME column; a value of 0 from a bad
                        // parse or -1 from a missing row both fail here.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 133),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    //validate criteria minimum bid decrement lesser than maximum bid decrement
                    if (maxBidDecrement <= minBidDecrement)
                    {
                        // The maximum decrement must be strictly above the minimum: 5 and 2 pass,
                        // while 5 and 5 fail, as does a missing row where both stay 0.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 141),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                        return rc;
                    }
                    #endregion Approval specific
                }
                
                #region common line item checks
                //validate atleast one line item is added to tender.

                oDBM = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                dsTenderUnitCnt = new DataSet();
                oParameters = new List<string>();
                oParameters.Add(iTenderId.ToString());
                // Unlike the earlier queries, the tender id goes straight into GetSQL here, so the
                // SQL object carries no Parameter list.
                szTenderUnitQuery = CSQLManager.GetSQL(Modules.Tenders, (int)Wrench_SQLBank.CEnumerator.Tender.TenderLineItemCnt, oParameters);
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL
                {
                    Query = szTenderUnitQuery
                });
                dsTenderUnitCnt = new DataSet();
                dsTenderUnitCnt = oDBM.GetData(oSQLs);
                if (dsTenderUnitCnt != null && dsTenderUnitCnt.Tables.Count > 0 && dsTenderUnitCnt.Tables[0].Rows.Count > 0)
                {
                    // COUNT is compared as the string "0". An empty result passes this check, and
                    // a zero count with any other category still returns Failure but adds no
                    // message.
                    if (dsTenderUnitCnt.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Tender)//Tender
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 60),
                                     "", -1, -1, "", 1, null, MessageType.Critical);
                        }
                        else if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Approval) { //Approval
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 130),
                                    "", -1, -1, "", 1, null, MessageType.Critical);
                        }
                        return rc;
                    }
                }
                #endregion common line item checks

                #region common vendor checks

                //validate atleast valid one vendor is added to that tender
                oDBM = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                dsVendor = new DataSet();
                oParameters = new List<string>();
                oParameters.Add(iTenderId.ToString());
                szTenderUnitQuery = CSQLManager.GetSQL(Modules.Tenders, (int)Wrench_SQLBank.CEnumerator.Tender.TenderVendorCnt, oParameters);
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL
                {
                    Query = szTenderUnitQuery
                });
                dsVendor = new DataSet();
                dsVendor = oDBM.GetData(oSQLs);
                if (dsVendor != null && dsVendor.Tables.Count > 0 && dsVendor.Tables[0].Rows.Count > 0)
                {
                    // This has the same shape as the line item check: zero stored vendors fails
                    // with message 139 or 140 by category, and an empty result passes.
                    if (dsVendor.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Tender)//Tender
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 139),
                                    "", -1, -1, "", 1, null, MessageType.Critical);
                        }
                        else if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Approval) //Approval
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 140),
                                    "", -1, -1, "", 1, null, MessageType.Critical);
                        }
                        return rc;
                    }
                }
                #endregion common vendor checks

                #region vendor checks
                // For approvals, and for any other category, an empty request vendor list skips
                // this loop, because only the tender branch required it to be non-empty.
                if (oPublishTender != null)
                {
                    // Each vendor in the request is looked up by its ORIGIN_ID together with the
                    // tender id, and the invitee row drives the status and contact checks.
                    for (int i = 0; i < oPublishTender.tenderVendor.Count; i++)
                    {
                        oParameters = new List<string>();
                        oParameters.Add(oPublishTender.tenderVendor[i].ORIGIN_ID.Value.ToString());
                        oParameters.Add(iTenderId.ToString());
                        oSQLs = new List<SQL>();
                        oSQLs.Add(new SQL
                        {
                            Query = CSQLManager.GetSQL(Modules.Tenders, (int)Wrench_SQLBank.CEnumerator.Tender.ValidateInvitees),
                            Parameter = oParameters
                        });
                        oDS = new DataSet();
                        oDS = oDBM.GetData(oSQLs);
                        // If the invitee query returns no row, the status, contact id, e-mail,
                        // code and name stay at -1 and empty, so the vendor fails the status
                        // and contact checks.
                        iVendorStatus = -1;
                        iOriginMasterId = -1;
                        sEmailId = string.Empty;
                        sOriginCode = string.Empty;
                        sOriginName = string.Empty;
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDS.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out iVendorStatus);
                            Int32.TryParse(oDS.Tables[0].Rows[0]["DEFAULT_USER_ID"].ToString(), out iOriginMasterId);
                            sEmailId = oDS.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                            sOriginCode = oDS.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                            sOriginName = oDS.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
                        }


                        if (iBidEventType == (int)Wrench_Shared.CEnumerator.IDC.Category.Tender) //Tender
                        {
                            // When invitations are mandatory, only INVITED, CONFIRMED or
                            // ISSUINGCOMPANY are accepted; otherwise WAITING is also allowed. A
                            // failed status check uses continue, so that vendor's contact checks
                            // are skipped.
                            if (bidInvitationMandtry == 1)
                            {
                                //validate invitation status added in all tender vendor other than first vendor
                                if (iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.INVITED &&
                                    iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.CONFIRMED &&
                                    iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.ISSUINGCOMPANY)
                                {
                                    oMsgParams = new List<string>();
                                    oMsgParams.Add(sOriginCode + "(" + sOriginName + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 45, oMsgParams),
                                        "", -1, -1, "", 1, null, MessageType.Critical);
                                    isValidate = false;
                                    continue;
                                }
                            }
                            else
                            {
                                //validate invitation status added in all tender vendor
                                if (iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.WAITING &&
                                    iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.INVITED &&
                                    iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.CONFIRMED &&
                                    iVendorStatus != (int)Wrench_Shared.CEnumerator.IDCTenderVendorStatus.ISSUINGCOMPANY)
                                {
                                    // Message 46 gets the vendor label as "code(name)" plus the
                                    // status description, while message 45 above gets only the
                                    // label.
                                    oMsgParams = new List<string>();
                                    oMsgParams.Add(sOriginCode + "(" + sOriginName + ")");
                                    oMsgParams.Add(GetVendorStatusDescription(iVendorStatus));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 46, oMsgParams),
                                        "", -1, -1, "", 1, null, MessageType.Critical);
                                    isValidate = false;
                                    continue;
                                }
                            }
                        }

                        // The contact checks run for every category, but for approvals they are
                        // the only vendor checks. A DEFAULT_USER_ID of zero, below zero or
                        // unparsable fails here.
                        if (iOriginMasterId <= 0)
                        {
                            oMsgParams = new List<string>();
                            oMsgParams.Add(sOriginCode + "(" + sOriginName + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 39, oMsgParams),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                            isValidate = false;
                        }
                        // A database null in EXT_MAIL_ID turns into an empty string through
                        // ToString, so a missing e-mail fails here; a vendor can fail both this
                        // check and the one above.
                        if (sEmailId.Length == 0)
                        {
                            oMsgParams = new List<string>();
                            oMsgParams.Add(sOriginCode + "(" + sOriginName + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 40, oMsgParams),
                                "", -1, -1, "", 1, null, MessageType.Critical);
                            isValidate = false;
                        }
                    }
                }
                #endregion vendor checks

                // Success is set only when no vendor in the loop cleared isValidate.
                if (isValidate)
                    rc = ReturnCode.Success;
            }

            #region Catch
            catch (Exception exc)
            {
                // Any exception becomes message 1 with the exception text as its parameter, and rc
                // stays Failure.
                oMsgParams = new List<string>();
                oMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tenders, 1, oMsgParams),
                    "", -1, -1, "", 1, null, MessageType.Critical);
            }
            #endregion Catch

            #region Finally
            finally
            {
                // The finally block runs on every exit, including each early return, so the exit
                // trace always pairs with the entry trace.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oMsgParams = null;
            }
            #endregion Finally

            return rc;
        }
        #endregion Publish Tender
    }
}
