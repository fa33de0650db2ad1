/*
 * Moves a certificate of payment (COP) through approval, rejection and certification. ApproveCOP
 * and RejectCOP each validate the request and build one status update from a parameter DataSet.
 * They then execute it, send a notification mail and persist an audit log. ValidateRejectCOP and
 * ValidateCertifyCOP check the payload, the linked order's project, the caller's permission, and
 * that the stored status is Submitted or Returned; certification also needs a positive stored
 * amount and a passing ValidateManageCOP. Every method shares moBaton, whose Messages list
 * receives each failure, and starts its return code at GoToCatch so that any early exit reports
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.CertificateOfPayment;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        /// <summary>
        /// Approves a COP once ValidateApproveCOP passes: sets status Approved with the current
        /// user and date, executes the update, then mails and logs. Returns GoToCatch on a
        /// validation, SQL or exception failure. Returns SuccessAndPostFunctionFailed when the
        /// update ran but mail or logging failed, and Successful otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ApproveCOP(COP ocop)
        {
            // Early returns inside the try hand back this initial value, so it must stay a failure
            // code; only the end of the try upgrades it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GoToCatch;
            CDiagnostics oDiagnostics;

            CDBManager oDBManager = null;
            List<string> lstSQLQueries;
            DataSet oParams;
            CTools oTools;
            List<string> lstMessageParams;
            List<string> lstParams;
            // Filled by AuditChange before the update runs but persisted by LogOperation only
            // after ExecuteSQL succeeds, so a failed update leaves no audit entry.
            List<LogDetails> lstLogDetails = new List<LogDetails>();//audit

            int iCOP_ID = -1;
            // Created before the try so the finally block can call Finish on it even when
            // validation returns early.
            oDiagnostics = new CDiagnostics(ref moBaton);
            oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //instantiate local objects   
                oDBManager = new CDBManager(ref moBaton);

                //validate method data   
                if (ValidateApproveCOP(ocop) != CEnumerator.ReturnCode.Successful) return eReturnCode;

                // This id is the target of the update, the audited object id and the key passed to
                // SendMail.
                iCOP_ID = (int)ocop.copDetails.COP_ID;

                lstSQLQueries = new List<string>();
                oParams = new DataSet();

                // Each MakeParm call adds one column and value to oParams; together they become
                // the SET clause, so the columns written are exactly those listed here.
                CSQLManager.MakeParm(ref oParams, "COP_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.CertificateOfPayment.Status.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oParams, "APPROVED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParams, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.DateOnly), CEnumerator.DBManager.DBOperators.Equal);
                // The rejection columns are passed with empty values in the same update as the
                // approval columns.
                CSQLManager.MakeParm(ref oParams, "REJECTED_BY", CEnumerator.DBManager.DataTypes.Int, string.Empty, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParams, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DateTime, string.Empty, CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oParams, "REJECT_REMARKS", CEnumerator.DBManager.DataTypes.String, string.Empty, CEnumerator.DBManager.DBOperators.Equal);

                // If oParams ends up with no rows, no query is queued and ExecuteSQL is skipped,
                // yet auditing, mail and logging still run.
                if (oParams != null && oParams.Tables.Count > 0 && oParams.Tables[0].Rows.Count > 0)
                {
                    lstParams = new List<string>();
                    // The SET text goes first and the COP id second; GetSQL receives the
                    // parameters in this order.
                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams));
                    lstParams.Add(iCOP_ID.ToString());
                    lstSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.SQLQuery.COPUpdate, lstParams));
                }

                // Recorded as an Update on COP_HDR keyed by COP_ID, with oParams supplying the
                // changed columns; RejectCOP records the Reject operation instead.
                oTools.AuditChange(lstLogDetails, CEnumerator.Objects.CertificateOfPayment, iCOP_ID, -1,
               (int)CEnumerator.Operations.Update, CEnumerator.Objects.NA, -1, -1, "COP_HDR", "COP_ID", "", oParams, "", false);

                if (lstSQLQueries.Count > 0)
                {
                    // All queued statements go to a single ExecuteSQL call; on failure the method
                    // returns GoToCatch before any mail or audit log.
                    if (oDBManager.ExecuteSQL(lstSQLQueries) != CEnumerator.ReturnCode.Successful)
                    {
                        return eReturnCode;
                    }
                }

                // A mail failure does not undo the committed update; it only downgrades the result
                // so the caller learns a follow-up step failed.
                if (SendMail(iCOP_ID, CEnumerator.CertificateOfPayment.Operations.Approve) != CEnumerator.ReturnCode.Successful)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndPostFunctionFailed;
                }

                CUtility oUtility = new CUtility(ref moBaton);

                // Runs even when the mail failed, and either failure alone yields
                // SuccessAndPostFunctionFailed. Example: mail fails and logging succeeds, giving
                // SuccessAndPostFunctionFailed. If both succeed, eReturnCode is still GoToCatch
                // here and is turned into Successful below.
                if (oUtility.LogOperation(lstLogDetails) != CEnumerator.ReturnCode.Successful)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndPostFunctionFailed;
                }

                //if the return code is anything other than Success and PostFunctionsFailed, default it to Successful
                if (eReturnCode != CEnumerator.ReturnCode.SuccessAndPostFunctionFailed)
                    eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                //create the message for the reason the sql didn't work 
                lstMessageParams = new List<string>();
                // The exception text becomes the parameter of the ExecuteSQL message whichever
                // step threw, including validation or mail.
                lstMessageParams.Add(oException.Message); //this tells what the error was
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.ExecuteSQL, lstMessageParams));
            }
            finally
            {
                //managed code disposal    
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                // The finally block runs on every path, early returns included, so Begin and
                // Finish diagnostics stay paired.
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstMessageParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Checks a reject request in order: a non-null payload, valid input data, the project of a
        /// positive ORDER_ID, the Reject permission, the stored COP's existence, a stored status of
        /// Submitted or Returned, and non-empty remarks. Returns Successful only if every check
        /// passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRejectCOP(COP ocop)
        {
            CEnumerator.ReturnCode rcReturnCode = CEnumerator.ReturnCode.GoToCatch;
            CDiagnostics moDiagnostics;
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager moDBManager;
            DataSet odsCOP = null;

            List<string> lstMessageParams;

            List<string> lstParams;

            // Only the remarks check clears this flag, so that failure adds its message without an
            // early return, while the checks before it return at once.
            Boolean bIsValidData = true;
            int iSPID = -1;
            int iCOP_ID = -1;
            moDiagnostics = new CDiagnostics(ref moBaton);
            moDBManager = new CDBManager(ref moBaton);

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // Must precede any copDetails access; a missing payload yields the DataRequired
                // message and GoToCatch.
                if ((ocop == null) || (ocop.copDetails == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Error.DataRequired, null));
                    return rcReturnCode;
                }
                //validate data
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Successful)
                    return rcReturnCode;


                iCOP_ID = (int)ocop.copDetails.COP_ID;

                // ORDER_ID is nullable; null, zero or negative skip the project check. Example:
                // ORDER_ID 42 calls ValidateProject(42), while ORDER_ID 0 skips it.
                if (ocop.copDetails.ORDER_ID != null)
                {
                    if (ocop.copDetails.ORDER_ID > 0)
                    {
                        iSPID = (int)ocop.copDetails.ORDER_ID;
                        if (ValidateProject(iSPID) != CEnumerator.ReturnCode.Successful) return rcReturnCode;
                    }
                }

                //validate security     
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Permission is checked for this COP id and the Reject action using the login
                // name. Any result other than OKAY returns GoToCatch without adding a message
                // here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.CertificateOfPayment, iCOP_ID, CEnumerator.CertificateOfPayment.Security.Reject, moBaton.msLoginName) != CEnumerator.SecurityAccess.OKAY)
                {
                    return rcReturnCode;
                }

                lstParams = new List<string>();
                lstParams.Add(iCOP_ID.ToString());

                // The stored row is read because the status rule must be judged against database
                // state, not against the request payload.
                odsCOP = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.SQLQuery.GetCOPDetails, lstParams), false);

                // No table or no row means the COP id matched nothing, reported with the
                // GetDetails message.
                if (odsCOP == null || odsCOP.Tables.Count == 0 || odsCOP.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.GetDetails, null))
            ;
                    return rcReturnCode;
                }

                // Only Submitted or Returned COPs may be rejected. A null COP_STATUS turns into an
                // empty string, which makes Convert.ToInt32 throw FormatException; the catch below
                // reports that as an ExecuteSQL message.
                if (Convert.ToInt32(odsCOP.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPayment.Status.Submitted && Convert.ToInt32(odsCOP.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPayment.Status.Returned)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.COPReject, null));
                    return rcReturnCode;
                }

                // Remarks come from the request because RejectCOP writes them into REJECT_REMARKS;
                // null or empty text fails validation.
                if (ocop.copDetails.REJECT_REMARKS == null || ocop.copDetails.REJECT_REMARKS.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.REJECTION_REMARKS_REQUIRED, null));
                    bIsValidData = false;
                }

                if (bIsValidData)
                    rcReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                //create the message for the reason the sql didn't work 
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oException.Message); //this tells what the error was
                // The return code stays GoToCatch here because the only upgrade to Successful sits
                // at the end of the try.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.ExecuteSQL, lstMessageParams));
            }
            finally
            {
                //managed code disposal    
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                moDiagnostics = null;
                moDBManager = null;
                oUtility = null;
                lstMessageParams = null;
            }

            return rcReturnCode;
        }

        /// <summary>
        /// Rejects a COP once ValidateRejectCOP passes: sets status Rejected with the current user,
        /// date and the request's remarks, executes the update, then mails and logs. Its return
        /// codes follow the same rules as ApproveCOP.
        /// </summary>
        public CEnumerator.ReturnCode RejectCOP(COP ocop)
        {
            // Must stay a failure code, since every early return inside the try hands back this
            // value.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GoToCatch;
            CDiagnostics oDiagnostics;

            CDBManager oDBManager = null;
            List<string> lstSQLQueries;
            DataSet oParams;
            CTools oTools;
            List<string> lstMessageParams;
            List<string> lstParams;
            List<LogDetails> lstLogDetails = new List<LogDetails>();//audit

            int iCOP_ID = -1;
            oDiagnostics = new CDiagnostics(ref moBaton);
            oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //instantiate local objects   
                oDBManager = new CDBManager(ref moBaton);

                //validate method data   
                if (ValidateRejectCOP(ocop) != CEnumerator.ReturnCode.Successful) return eReturnCode;

                // The cast is reached only after ValidateRejectCOP confirmed copDetails is
                // present.
                iCOP_ID = (int)ocop.copDetails.COP_ID;

                lstSQLQueries = new List<string>();
                oParams = new DataSet();

                // Only rejection columns are written; unlike ApproveCOP, no approval columns are
                // set or emptied.
                CSQLManager.MakeParm(ref oParams, "COP_STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.CertificateOfPayment.Status.Rejected).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oParams, "REJECTED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParams, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.DateOnly), CEnumerator.DBManager.DBOperators.Equal);
                // The remarks are stored exactly as sent; validation only required them to be
                // non-empty.
                CSQLManager.MakeParm(ref oParams, "REJECT_REMARKS", CEnumerator.DBManager.DataTypes.String, ocop.copDetails.REJECT_REMARKS, CEnumerator.DBManager.DBOperators.Equal);

                if (oParams != null && oParams.Tables.Count > 0 && oParams.Tables[0].Rows.Count > 0)
                {
                    lstParams = new List<string>();
                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams));
                    lstParams.Add(iCOP_ID.ToString());
                    // The same COPUpdate query as approval, so both operations differ only in the
                    // SET columns carried by oParams.
                    lstSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.SQLQuery.COPUpdate, lstParams));
                }

                // Recorded with the Reject operation, so the audit trail tells rejections apart
                // from plain updates.
                oTools.AuditChange(lstLogDetails, CEnumerator.Objects.CertificateOfPayment, iCOP_ID, -1,
               (int)CEnumerator.Operations.Reject, CEnumerator.Objects.NA, -1, -1, "COP_HDR", "COP_ID", "", oParams, "", false);

                if (lstSQLQueries.Count > 0)
                {
                    // A failed update returns GoToCatch before mail or logging, so no audit entry
                    // or notification is produced.
                    if (oDBManager.ExecuteSQL(lstSQLQueries) != CEnumerator.ReturnCode.Successful)
                    {
                        return eReturnCode;
                    }
                }

                // The mail is requested with the Reject operation, and its failure only downgrades
                // the result.
                if (SendMail(iCOP_ID, CEnumerator.CertificateOfPayment.Operations.Reject) != CEnumerator.ReturnCode.Successful)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndPostFunctionFailed;
                }

                CUtility oUtility = new CUtility(ref moBaton);

                // Logging runs regardless of the mail result; either failure yields
                // SuccessAndPostFunctionFailed.
                if (oUtility.LogOperation(lstLogDetails) != CEnumerator.ReturnCode.Successful)
                {
                    eReturnCode = CEnumerator.ReturnCode.SuccessAndPostFunctionFailed;
                }

                //if the return code is anything other than Success and PostFunctionsFailed, default it to Successful
                if (eReturnCode != CEnumerator.ReturnCode.SuccessAndPostFunctionFailed)
                    eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                //create the message for the reason the sql didn't work 
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oException.Message); //this tells what the error was
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.ExecuteSQL, lstMessageParams));
            }
            finally
            {
                //managed code disposal    
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstMessageParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Checks a certify request: the same payload, project, permission, existence and
        /// Submitted-or-Returned status checks as rejection, with the Certify permission. It also
        /// needs a positive stored CERTIFICATION_AMOUNT and a passing ValidateManageCOP.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCertifyCOP(COP ocop)
        {
            CEnumerator.ReturnCode rcReturnCode = CEnumerator.ReturnCode.GoToCatch;
            CDiagnostics moDiagnostics;
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager moDBManager;
            DataSet odsCOP = null;

            List<string> lstMessageParams;

            List<string> lstParams;

            Boolean bIsValidData = true;
            int iSPID = -1;
            int iCOP_ID = -1;
            moDiagnostics = new CDiagnostics(ref moBaton);
            moDBManager = new CDBManager(ref moBaton);

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if ((ocop == null) || (ocop.copDetails == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Error.DataRequired, null));
                    return rcReturnCode;
                }
                //validate data
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Successful)
                    return rcReturnCode;


                iCOP_ID = (int)ocop.copDetails.COP_ID;

                if (ocop.copDetails.ORDER_ID != null)
                {
                    if (ocop.copDetails.ORDER_ID > 0)
                    {
                        iSPID = (int)ocop.copDetails.ORDER_ID;
                        if (ValidateProject(iSPID) != CEnumerator.ReturnCode.Successful) return rcReturnCode;
                    }
                }

                //validate security     
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Permission is checked for the Certify action on this COP id.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.CertificateOfPayment, iCOP_ID, CEnumerator.CertificateOfPayment.Security.Certify, moBaton.msLoginName) != CEnumerator.SecurityAccess.OKAY)
                {
                    return rcReturnCode;
                }

                lstParams = new List<string>();
                lstParams.Add(iCOP_ID.ToString());

                odsCOP = moDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.SQLQuery.GetCOPDetails, lstParams), false);

                if (odsCOP == null || odsCOP.Tables.Count == 0 || odsCOP.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.GetDetails, null))
            ;
                    return rcReturnCode;
                }

                // Certification follows the rejection rule on stored status, and a failure here
                // adds the COPReject message.
                if (Convert.ToInt32(odsCOP.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPayment.Status.Submitted && Convert.ToInt32(odsCOP.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPayment.Status.Returned)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.COPReject, null));
                    return rcReturnCode;
                }

                // The DBNull test short-circuits, so Convert.ToDecimal never sees a null. The
                // amount comes from the stored row. Example: 0.00 fails and 1500.75 passes.
                if (odsCOP.Tables[0].Rows[0]["CERTIFICATION_AMOUNT"] == DBNull.Value || Convert.ToDecimal(odsCOP.Tables[0].Rows[0]["CERTIFICATION_AMOUNT"].ToString()) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.COPCERTIFICATIONAMOUNT, null));
                    bIsValidData = false;
                }

                // Runs even after an amount failure, so the caller can receive both sets of
                // messages in one response.
                if (ValidateManageCOP(ocop) != CEnumerator.ReturnCode.Successful)
                    bIsValidData = false;

                if (bIsValidData)
                    rcReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oException)
            {
                //create the message for the reason the sql didn't work 
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oException.Message); //this tells what the error was
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Error.ExecuteSQL, lstMessageParams));
            }
            finally
            {
                //managed code disposal    
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                moDiagnostics = null;
                moDBManager = null;
                oUtility = null;
                lstMessageParams = null;
            }

            // Successful only when neither the amount check nor ValidateManageCOP cleared
            // bIsValidData.
            return rcReturnCode;
        }
    }
}
