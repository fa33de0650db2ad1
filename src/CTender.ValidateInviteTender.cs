/*
 * Two tender operations on one partial class: SubmitTender marks a tender as submitted when its
 * stored status is 1, and ValidateInviteTender checks a tender and its chosen vendors before they
 * are invited. Both read the same tender row through query 15 of the Tender module, keyed only by
 * tender id. Both build their helpers from the shared moBaton and report problems by adding
 * messages to moBaton.Messages. They return GeneralError on failure, including when an exception
 * is caught and turned into message 1. SubmitTender writes its audit log and the scheduled process
 * request only after the update succeeds. ValidateInviteTender goes on checking the remaining
 * vendors after one fails, so every vendor problem is reported in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using EnumMessage = Wrench_Shared.CEnumerator.Message;
using EnumObject = Wrench_Shared.CEnumerator.Objects;
using EnumModule = Wrench_Shared.CEnumerator.Modules;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Security.Cryptography;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;
namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Method to Submit Tender.
        /// </summary>
        /// <param name="oSubmitTender"></param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode SubmitTender(Wrench_DataContract.Tender.Tender oSubmitTender)
        {
            // The status starts as GeneralError and only a successful ExecuteSQL sets Success, so
            // every early return reports failure.
            CEnumerator.ReturnCode enReturnStatus = ReturnCode.GeneralError;
            CDiagnostics oTraceEntry = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParameters = null;
            List<string> oSubmitTenderParameters = null;
            CTools oTools = null;
            // It stays -1 when TENDER_ID is null, and the lookup below then runs with "-1" as its
            // parameter.
            int iTenderId = -1;
            int iOldStatus = -1;
            int iNewStatus = -1;
            int iTaskId = -1;
            DataSet oSubmitParams = null;
            string sLogDetails = string.Empty;
            DataSet oParams = new DataSet();
            string sTenderCode = null;
            DataSet oGetTenderDetails = null;
            List<SQL> olstSQL = null;
            // AuditChange fills this list, and it is only written out by LogOperation after the
            // update has succeeded.
            List<LogDetails> stuLogDetails = new List<LogDetails>();
            CUtility oUtility;
            try
            {
                // The Start trace is paired with Stop in the finally block, so it is closed on
                // every exit, early returns included.
                oTraceEntry.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                //
                oTools = new CTools(ref moBaton);
                //
                if (oSubmitTender == null)
                {
                    // A null request gets message 2. The finally block still runs because the
                    // return is inside the try.
                    moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, 2));
                    return enReturnStatus;
                }
                else
                {
                    //Input Validation
                    if (ValidateSubmitTender(oSubmitTender) == ReturnCode.GeneralError)
                    {
                        // No message is added here; any explanation has to come from
                        // ValidateSubmitTender itself.
                        return enReturnStatus;
                    }
                    // TENDER_ID is nullable, hence the check before the cast.
                    if (oSubmitTender.tenderDetails.TENDER_ID != null)
                    {
                        iTenderId = (int)oSubmitTender.tenderDetails.TENDER_ID;
                    }
                    //
                    oSubmitTenderParameters = new List<string>();
                    // Query 15 takes the tender id as its single parameter; the list is replaced
                    // later for the update template.
                    oSubmitTenderParameters.Add(iTenderId.ToString());
                    //
                    //Gets Old details
                    olstSQL = new List<SQL>();
                    olstSQL.Add(new SQL() { Query = CSQLManager.GetSQL(EnumModule.Tender, 15),Parameter=oSubmitTenderParameters });
                    //
                    oGetTenderDetails = new DataSet();
                    oGetTenderDetails = oDBManager.GetData(olstSQL, false);
                    //
                    //Checks for old status
                    if (oGetTenderDetails != null && oGetTenderDetails.Tables.Count > 0)
                    {
                        if (oGetTenderDetails.Tables[0].Rows.Count > 0)
                        {
                            DataRow oRow = oGetTenderDetails.Tables[0].Rows[0];
                            sTenderCode = oRow["TENDER_REF_NO"].ToString();
                            // int.TryParse writes 0 on failure, so an empty or DBNull status ends
                            // as 0, not -1, and does not pass the check for 1.
                            int.TryParse(oRow["TENDER_STATUS"].ToString(), out iOldStatus);
                            // INT_REV_NO is stored in iNewStatus, which is passed to AuditChange
                            // as the value after the tender id.
                            int.TryParse(oRow["INT_REV_NO"].ToString(), out iNewStatus);
                        }
                    }
                    //
                    if (iOldStatus == 1)
                    {
                        // These three parameters form the SET part of the update: status
                        // SUBMITTED, CREATED_BY the current user id, and CREATED_ON the current
                        // time to the millisecond in database format.
                        CSQLManager.MakeParm(ref oSubmitParams, "TENDER_STATUS", CEnumerator.DBManager.DataTypes.STRING, ((int)Wrench_Shared.CEnumerator.Tender.TenderStatus.SUBMITTED).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oSubmitParams, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oSubmitParams, "CREATED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, oTools.GetDate(CEnumerator.TimeAccuracy.MILLISECONDS, false, CEnumerator.Utilities.CustomDateFormat.DATABASE_DATETIME), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);

                        //Log information
                        oTools.AuditChange(stuLogDetails, EnumObject.Tender, iTenderId, iNewStatus, (int)CEnumerator.Tender.TeamLogOperations.TENDER_SUBMITTED,
                            EnumObject.UNDEFINED, -1, -1, "TENDER_DTL", "TENDER_ID", string.Empty, oSubmitParams, string.Empty, false);
                        // The set clause is rendered with the client time zone. It must be built
                        // after all three MakeParm calls and before template 1001 is filled.
                        sLogDetails = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oSubmitParams);
                        //
                        oSubmitTenderParameters = new List<string>();
                        // oParameters is only created inside this branch. For any other old status
                        // it stays null, so the update below is skipped and GeneralError is
                        // returned without a message.
                        oParameters = new List<string>();
                        //
                        oSubmitTenderParameters.Add(sLogDetails);
                        // The parameter order matters for template 1001: the set clause goes first
                        // and the tender id second.
                        oSubmitTenderParameters.Add(iTenderId.ToString());
                        oParameters.Add(CSQLManager.GetSQL(EnumModule.Tender, 1001, oSubmitTenderParameters));

                    }

                    // This guard also covers an update that was never built because the old status
                    // was not 1.
                    if (oParameters != null && oParameters.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(oParameters) == CEnumerator.ReturnCode.Success)
                        {
                            // Success is set before logging and the task lookup, so an exception
                            // in the steps below leaves Success as the return value but still adds
                            // message 1.
                            enReturnStatus = ReturnCode.Success;

                            ///log the operation.
                            oUtility = new CUtility(ref moBaton);
                            // The audit entries collected before the update are written only now,
                            // after the database change has been applied.
                            oUtility.LogOperation(stuLogDetails);

                            oParams = new DataSet();
                            //
                            CSQLManager.MakeParm(ref oParams, "TENDER_ID", CEnumerator.DBManager.DataTypes.STRING, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                            // TASK_ID is read from TENDER_DTL by TENDER_ID. The scheduled request
                            // below runs only when a positive id comes back.
                            oDBManager.GetFieldValue<int>("TENDER_DTL", "TASK_ID", ref iTaskId, oParams);

                            ///calls bizlogic to perform necessary operations required for transaction
                            ///scheduled process request and hub task request.
                            if (iTaskId > 0)
                                oUtility.ScheduledProcessRequest(iTaskId, EnumObject.Tender, (int)CEnumerator.Utilities.ScheduleProcessActions.SUBMIT);
                        }
                    }

                }
            }
            catch (Exception oExp)
            {
                // The exception text is the single parameter of message 1, and the status keeps
                // whatever value it had when the exception was raised.
                oParameters = new List<string>();
                oParameters.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, 1, oParameters));
            }
            finally
            {
                // The Stop trace runs on every exit, including the early returns and the catch
                // path.
                oTraceEntry.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oTraceEntry = null;
                oDBManager = null;
                oParameters = null;
                oTools = null;
                oSubmitTenderParameters = null;
                oSubmitParams = null;
                oParams = null;
                oGetTenderDetails = null;
                olstSQL = null;
            }

            // The result is Success only when the update ran without error.
            return enReturnStatus;

        }
        /// <summary>
        /// Method to Validate InviteTender.
        /// </summary>
        /// <param name="oInviteTender"></param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateInviteTender(Wrench_DataContract.Tender.Tender oInviteTender)
        {
            CDiagnostics oTraceEntry = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode enReturnStatus = ReturnCode.GeneralError;
            List<string> olstParameters = null;
            CUtility oUtility = null;
            int iTenderStatus = -1;
            int iOrderId = -1;
            int iTenderId = -1;
            int iVendorStatus = -1;
            int iVendorUserId = -1;
            string sVendorEmail = string.Empty;
            string sVendorCode = string.Empty;
            string sVendorName = string.Empty;
            List<SQL> olstSQL = null;
            DataSet oGetTenderDetails;
            DataSet oGetVendorDetails;
            // It starts true and any vendor that fails a check clears it. Success is returned only
            // if it is still true after every vendor has been checked.
            bool bValidationStatus = true;
            try
            {
                oTraceEntry.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                // oUtility is needed here for ValidateInputData, so it is created before the null
                // check.
                oUtility = new CUtility(ref moBaton);

                //new object
                if (oInviteTender == null)
                {
                    // A null request gets message 2, the same message SubmitTender uses.
                    moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, 2));
                    return enReturnStatus;
                }
                else
                {
                    //Input Validation
                    if (oUtility.ValidateInputData(oInviteTender) == ReturnCode.GeneralError)
                    { return enReturnStatus; }
                    //
                    if (oInviteTender.tenderDetails.TENDER_ID != null)
                    { iTenderId = (int)oInviteTender.tenderDetails.TENDER_ID; }
                    //
                    olstParameters = new List<string>();
                    // This is the same lookup as in SubmitTender. A null TENDER_ID is sent as "-1"
                    // and finds no row.
                    olstParameters.Add(iTenderId.ToString());
                    //
                    olstSQL = new List<SQL>();
                    olstSQL.Add(new SQL() { Query = CSQLManager.GetSQL(EnumModule.Tender, 15), Parameter = olstParameters });
                    //
                    oGetTenderDetails = new DataSet();
                    oGetTenderDetails = oDBManager.GetData(olstSQL, false);

                    // Unlike SubmitTender, a missing tender row is reported with message 3 before
                    // any permission check.
                    if (oGetTenderDetails == null || oGetTenderDetails.Tables.Count < 1 || oGetTenderDetails.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, 3));
                        return enReturnStatus;
                    }
                    //
                    if (oGetTenderDetails != null && oGetTenderDetails.Tables.Count > 0)
                    {
                        if (oGetTenderDetails.Tables[0].Rows.Count > 0)
                        {
                            DataRow oRow = oGetTenderDetails.Tables[0].Rows[0];
                            // If parsing fails, both values become 0. An order id of 0 is then
                            // passed to the project security check.
                            int.TryParse(oRow["TENDER_STATUS"].ToString(), out iTenderStatus);
                            int.TryParse(oRow["ORDER_ID"].ToString(), out iOrderId);
                        }
                    }
                    //check operation permissions
                    if (CanUserDoThisOperation(iTenderId, Wrench_Shared.CEnumerator.Tender.TeamOperationsPermission.ISSUE_TENDER) == ReturnCode.GeneralError)
                    {
                        // The permission check uses ISSUE_TENDER for this tender. No message is
                        // added here when it fails.
                        return enReturnStatus;
                    }
                    ///check project security
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // Project security is checked against the ORDER_ID read above, and anything
                    // short of AllowedAll for ADD_TENDER stops validation.
                    if (oSecurity.CheckSecurity(EnumObject.Project, iOrderId, Wrench_Shared.CEnumerator.Project.Security.ADD_TENDER, moBaton.msLoginName) != CEnumerator.SecurityAccess.AllowedAll) { return enReturnStatus; }
                    //check whether the status is else
                    if (iTenderStatus == (int)Wrench_Shared.CEnumerator.Tender.TenderStatus.CLOSED || iTenderStatus == (int)Wrench_Shared.CEnumerator.Tender.TenderStatus.SUBMITTED)
                    {
                        // A tender that is CLOSED or SUBMITTED cannot be issued again. This is
                        // checked only after the permission checks have passed.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(EnumModule.Tender, (int)CEnumerator.Message.CANNOT_ISSUE_TENDER));
                        return enReturnStatus;
                    }

                    //user must be atleast select one vendor.
                    if (oInviteTender.tenderVendor == null || oInviteTender.tenderVendor.Count <= 0)
                    {
                        // An empty or null vendor list fails before any vendor lookup runs.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(EnumModule.Tender, (int)CEnumerator.Message.VENDOR_NOT_FOUND));
                        return enReturnStatus;
                    }
                    //
                    for (int iCount = 0; iCount < oInviteTender.tenderVendor.Count; iCount++)
                    {
                        iVendorStatus = -1;
                        iVendorUserId = -1;
                        sVendorEmail = string.Empty;
                        sVendorCode = string.Empty;
                        sVendorName = string.Empty;
                        olstParameters = new List<string>();
                        //
                        olstParameters.Add((oInviteTender.tenderVendor[iCount].ORIGIN_ID).Value.ToString());
                        olstParameters.Add(iTenderId.ToString());
                        //
                        olstSQL = new List<SQL>();
                        // Query 20 takes the vendor id first and the tender id second.
                        olstSQL.Add(new SQL() { Query = CSQLManager.GetSQL(EnumModule.Tender, 20), Parameter = olstParameters });
                        //
                        oGetVendorDetails = new DataSet();
                        oGetVendorDetails = oDBManager.GetData(olstSQL, false);
                        //
                        if (oGetVendorDetails != null && oGetVendorDetails.Tables.Count > 0)
                        {
                            if (oGetVendorDetails.Tables[0].Rows.Count > 0)
                            {
                                DataRow oRow = oGetVendorDetails.Tables[0].Rows[0];
                                // Only statuses 0 and 9 are accepted by the check below. A vendor
                                // with no row keeps -1.
                                int.TryParse(oRow["VENDOR_STATUS"].ToString(), out iVendorStatus);
                                int.TryParse(oRow["DEFAULT_USER_ID"].ToString(), out iVendorUserId);
                                sVendorEmail = oRow["EXT_MAIL_ID"].ToString();
                                sVendorCode = oRow["ORIGIN_CODE"].ToString();
                                sVendorName = oRow["ORIGIN_NAME"].ToString();
                            }
                        }
                        // The vendor values are reset per iteration, so when a vendor's lookup
                        // returns no row its status stays -1 and fails this check.
                        if (!(iVendorStatus == 0 || iVendorStatus == 9))
                        {
                            olstParameters = new List<string>();
                            // The label has the form CODE(NAME). For a vendor with no row, both
                            // parts are empty, giving "()".
                            olstParameters.Add(sVendorCode + "(" + sVendorName + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, (int)EnumMessage.VENDOR_CANT_BE_SELECTED, olstParameters));
                            bValidationStatus = false;
                            // continue skips the user and email checks, so a vendor with an
                            // unaccepted status gets exactly one message.
                            continue;
                        }

                        //user may not exist for a vendor.
                        if (iVendorUserId <= 0)
                        {
                            // The user and email checks do not skip each other, so one vendor with
                            // no user and no mail id gets two messages.
                            olstParameters = new List<string>();
                            olstParameters.Add(sVendorCode + "(" + sVendorName + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, (int)EnumMessage.VENDOR_USER_NOT_FOUND, olstParameters));
                            bValidationStatus = false;
                        }
                        //the internal tender mail is mandatory to proceed further
                        if (sVendorEmail.Length == 0)
                        {
                            // An empty EXT_MAIL_ID adds INTERNAL_EMAIL_NA for this vendor.
                            olstParameters = new List<string>();
                            olstParameters.Add(sVendorCode + "(" + sVendorName + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, (int)EnumMessage.INTERNAL_EMAIL_NA, olstParameters));
                            bValidationStatus = false;
                        }
                    }
                    //
                    if (bValidationStatus)
                        enReturnStatus = ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // The exception text becomes the single parameter of message 1, and the status
                // stays GeneralError.
                olstParameters = new List<string>();
                olstParameters.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(EnumModule.Tender, 1, olstParameters));
            }
            finally
            {
                oTraceEntry.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oTraceEntry = null;
                olstParameters = null;
            }
            // The result is Success only when every check passed and the vendor loop cleared no
            // flag.
            return enReturnStatus;
        }
    }
}
