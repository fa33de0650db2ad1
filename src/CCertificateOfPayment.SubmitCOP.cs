/*
 * Carries certificate-of-payment records through removal and submission, and validates them for
 * approval. Each public operation first calls its private validator, which checks for null input,
 * runs the generic input check, applies any project and access-right checks, and, for remove and
 * submit, reads the stored status through query 0001. Validators add messages to moBaton.Messages
 * and return Failure, and the public method then stops. Otherwise the public method builds a list
 * of SQL statements, records audit details, executes the list, and then writes the log. Every
 * method shares moBaton with its helpers, wraps its body so any exception becomes message 1 with
 * the exception text, and records diagnostic entry and exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Web;
using static Wrench_Shared.CEnumerator.CertificateOfPayment;
using System.Security.Policy;
using CertificateOfPayment = Wrench_DataContract.CertificateOfPayment;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        /// <summary>
        /// Returns Success only when the COP is present, passes ValidateInputData, the login holds
        /// ManageCertificateOfPayment on that COP id, and its stored status is PendingSubmission or
        /// Rejected.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveCOP(CertificateOfPayment.COP ocop)
        {
            // Starts as Failure so every early return reports failure; only the last branch sets
            // Success.
            CEnumerator.ReturnCode lorReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            DataSet loDataSet = null;
            List<string> oErrorList = null;
            List<string> loIndication = null;

            bool lbProceed = true;
            int liCOPId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Check if ocop is null
                if (ocop == null || ocop.copDetails == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 2)
                    );
                    // A return inside the try still runs the finally block, so the exit diagnosis
                    // is recorded on every path.
                    return lorReturnCode;
                }

                // Validate input data
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }

                // If COP_ID has no value, reading .Value throws, and the catch below reports it as
                // message 1 with the exception text.
                liCOPId = ocop.copDetails.COP_ID.Value;

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Check ACL
                if (oSecurity.CheckSecurity<CEnumerator.CertificateOfPayment.Security>(CEnumerator.Objects.CertificateOfPayment, liCOPId, CEnumerator.CertificateOfPayment.Security.ManageCertificateOfPayment, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return lorReturnCode;
                }

                loIndication = new List<string>();
                loIndication.Add(liCOPId.ToString());                
                // Query 0001 takes the COP id as its only indication value; the first row of the
                // first table supplies the stored COP_STATUS.
                loDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COP, 0001, loIndication));    

                if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 3)
                    );
                    return lorReturnCode;
                }
                // The status is read through ToString and then Convert.ToInt32. For example, a
                // stored Submitted status matches neither allowed value, so message 6 is added and
                // Failure is returned.
                if (Convert.ToInt32(loDataSet.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPaymentStatus.PendingSubmission
                    && Convert.ToInt32(loDataSet.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPaymentStatus.Rejected)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 6)
                    );
                    return lorReturnCode;
                }
                if (lbProceed)
                {
                    lorReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // The exception text is passed as the message argument list, so module COP message
                // 1 can show what went wrong.
                oErrorList = new List<string>();
                oErrorList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COP, 1, oErrorList)
                );
            }
            finally
            {
                // The helpers are set to null here, on both the normal and the early-return path,
                // after the exit diagnosis is written.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oErrorList = null;
            }
            return lorReturnCode;
        }

        /// <summary>
        /// Deletes a COP after ValidateRemoveCOP passes, running six delete statements as one
        /// ExecuteSQL call. It returns Failure if validation or execution fails, and Success
        /// otherwise.
        /// </summary>
        public CEnumerator.ReturnCode RemoveCOP(CertificateOfPayment.COP ocop)
        {
            CEnumerator.ReturnCode lorReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);

            List<string> oErrorList = null;
            List<string> loSQL = null;
            List<string> loIndication = null;
            List<LogDetails> loLogDetails = new List<LogDetails>();

            int liCOPId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The manager is created inside the try, so a failure while constructing it is
                // reported as message 1 and not thrown to the caller.
                oDBManager = new CDBManager(ref moBaton);
                // Validate input data
                if (ValidateRemoveCOP(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }

                // ValidateRemoveCOP has already dereferenced ocop.copDetails.COP_ID, so reaching
                // this line means the value is present.
                liCOPId = ocop.copDetails.COP_ID.Value;

                loSQL = new List<string>();
                loIndication = new List<string>();
                loIndication.Add(liCOPId.ToString());
                // All six statements share the same single indication value, the COP id. They are
                // queued from 2006 down to 2001, and ExecuteSQL receives them in exactly this
                // order.
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2006, loIndication));                
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2005, loIndication));                
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2004, loIndication));                
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2003, loIndication));                
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2002, loIndication));                
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 2001, loIndication));
                // Adds a Delete entry for COP_HDR keyed by COP_ID to loLogDetails before the SQL
                // runs, with no change data. The entry is only written by LogOperation after
                // ExecuteSQL succeeds, so a failed delete writes no log.
                oTools.AuditChange(loLogDetails, CEnumerator.Objects.CertificateOfPayment, liCOPId, -1, (int)CEnumerator.CertificateOfPayment.Operations.Delete, CEnumerator.Objects.Task, -1, -1, "COP_HDR", "COP_ID", "", null);
                if (loSQL.Count > 0 && oDBManager.ExecuteSQL(loSQL) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }
                // Success is returned once the SQL has run; the result of LogOperation does not
                // change it here.
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.LogOperation(loLogDetails);
                lorReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                oErrorList = new List<string>();
                oErrorList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COP, 1, oErrorList)
                );
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oErrorList = null;
            }
            return lorReturnCode;
        }

        /// <summary>
        /// Returns Success only when the COP passes input, project and Submit-right checks, its
        /// stored status is PendingSubmission or Rejected, its stored amount is above zero, and
        /// ValidateManageCOP succeeds.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSubmitCOP(CertificateOfPayment.COP ocop)
        {
            CEnumerator.ReturnCode lorReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet loDataSet = null; 

            List<string> oErrorList = null;
            List<string> loIndication = null;

            bool lbProceed = true;
            int liCOPId = -1;
            int liProjId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Check if ocop is null
                if (ocop == null || ocop.copDetails == null)
                {
                    // The null-input message comes from the COPApproval module, while the other
                    // messages here come from COP.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COPApproval, 2)
                    );
                    return lorReturnCode;
                }

                // Validate input data
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }

                liCOPId = ocop.copDetails.COP_ID.Value;

                // Writes Submit into the caller's object before the remaining checks, so
                // ValidateManageCOP receives ocop with OPERATION_ID already set to Submit.
                ocop.copDetails.OPERATION_ID = (int)CEnumerator.CertificateOfPayment.Operations.Submit;

                // The project is checked only for a positive ORDER_ID. A null, zero or negative
                // value skips ValidateProject and leaves liProjId at -1.
                if (ocop.copDetails.ORDER_ID.HasValue && ocop.copDetails.ORDER_ID.Value > 0)
                {
                    liProjId = ocop.copDetails.ORDER_ID.Value; //User can only submit COP for the current project, because the Project default a value during initialisation
                    if (ValidateProject(liProjId) != CEnumerator.ReturnCode.Success)
                    {
                        return lorReturnCode;
                    }
                }
                // The Submit right is checked on the COP id itself, not on the project.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Check ACL
                if (oSecurity.CheckSecurity<CEnumerator.CertificateOfPayment.Security>(CEnumerator.Objects.CertificateOfPayment, liCOPId, CEnumerator.CertificateOfPayment.Security.Submit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return lorReturnCode;
                }
                
                loIndication = new List<string>();
                loIndication.Add(liCOPId.ToString());
                // Uses the same query 0001 as removal; this time both COP_STATUS and
                // CERTIFICATION_AMOUNT are read from its first row.
                loDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COP, 0001, loIndication));

                if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 3)
                    );
                    return lorReturnCode;
                }
                if (Convert.ToInt32(loDataSet.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPaymentStatus.PendingSubmission
                    && Convert.ToInt32(loDataSet.Tables[0].Rows[0]["COP_STATUS"].ToString()) != (int)CEnumerator.CertificateOfPaymentStatus.Rejected)
                {
                    // The status rule matches ValidateRemoveCOP, but a mismatch reports message 14
                    // instead of 6.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 14)
                    );
                    return lorReturnCode;
                }

                // Validate for the Amount Amore than RM0.00
                if (loDataSet.Tables[0].Rows[0]["CERTIFICATION_AMOUNT"] == DBNull.Value || Convert.ToDecimal(loDataSet.Tables[0].Rows[0]["CERTIFICATION_AMOUNT"].ToString()) <= 0)
                {
                    // A missing or non-positive amount does not return early. For example, an
                    // amount of 0.00 adds message 33 and sets lbProceed to false,
                    // ValidateManageCOP still runs and may add its own messages, and the result is
                    // Failure.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COP, 33)
                    );
                    lbProceed = false;
                }

                // Validate the Input
                if (ValidateManageCOP(ocop) != CEnumerator.ReturnCode.Success)
                {
                    // Clearing lbProceed, instead of returning, lets the amount and
                    // ValidateManageCOP messages be reported together in one call.
                    lbProceed = false;
                }

                if (lbProceed)
                {
                    lorReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                oErrorList = new List<string>();
                oErrorList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COP, 1, oErrorList)
                );
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oErrorList = null;
            }
            return lorReturnCode;
        }

        /// <summary>
        /// Moves a validated COP to Submitted, then sends the submit mail and writes the log.
        /// Success means everything completed. SuccessWithNotification means the update ran but the
        /// mail or the log reported a problem. Failure means validation, execution or an exception
        /// stopped it.
        /// </summary>
        public CEnumerator.ReturnCode SubmitCOP(CertificateOfPayment.COP ocop)
        {
            CEnumerator.ReturnCode lorReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);

            DataSet loDataSet; 
            List<string> oErrorList = null;
            List<string> loIndication = null;
            List<string> loParam = null;
            List<LogDetails> loLogDetails = new List<LogDetails>(); 

            int liCOPId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                // Validate input data
                if (ValidateSubmitCOP(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }

                liCOPId = ocop.copDetails.COP_ID.Value;
                loIndication = new List<string>();


                // Each MakeParm call adds a column name, type and value to loDataSet. The three
                // rejection fields are set to empty strings, so resubmitting a rejected COP clears
                // its earlier rejection details.
                loDataSet = new DataSet();

                CSQLManager.MakeParm(ref loDataSet, "COP_STATUS", CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.CertificateOfPaymentStatus.Submitted).ToString());
                // The submitter is the numeric user id from moBaton, stored as a string parameter,
                // and the timestamp comes from CTools at millisecond accuracy.
                CSQLManager.MakeParm(ref loDataSet, "SUBMITTED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref loDataSet, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond));
                CSQLManager.MakeParm(ref loDataSet, "REJECTED_BY", CEnumerator.DBManager.DataTypes.String, string.Empty);
                CSQLManager.MakeParm(ref loDataSet, "REJECTED_ON", CEnumerator.DBManager.DataTypes.Date, string.Empty);
                CSQLManager.MakeParm(ref loDataSet, "REJECT_REMARKS", CEnumerator.DBManager.DataTypes.Char, string.Empty);

                // The statement is built only if MakeParm produced at least one row. Otherwise
                // loIndication stays empty and the ExecuteSQL call below is skipped.
                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                {
                    loParam = new List<string>();
                    // Template 1001 receives two values in order: the SET clause, built from the
                    // parameters with the client time zone, and then the COP id.
                    loParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataSet));
                    loParam.Add(liCOPId.ToString());
                    loIndication.Add(CSQLManager.GetSQL(CEnumerator.Modules.COP, 1001, loParam));
                }
                // Unlike removal, the audit entry receives the parameter DataSet, so the logged
                // Submit operation carries the columns being changed.
                oTools.AuditChange(loLogDetails, CEnumerator.Objects.CertificateOfPayment, liCOPId, -1,
                                                 (int)CEnumerator.CertificateOfPayment.Operations.Submit, CEnumerator.Objects.Task,
                                                 -1, -1, "COP_HDR", "COP_ID", "", loDataSet);
                // Despite its name, loIndication now holds complete SQL statements, which are
                // executed as one list.
                if (loIndication.Count > 0 && oDBManager.ExecuteSQL(loIndication) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }
                // The status update has already been executed at this point, so a failed mail only
                // lowers the result to SuccessWithNotification and does not undo the update.
                if (SendMail(liCOPId, CEnumerator.CertificateOfPayment.Operations.Submit) != CEnumerator.ReturnCode.Success)
                {
                    lorReturnCode = CEnumerator.ReturnCode.SuccessWithNotification;
                }
                CUtility oUtility = new CUtility(ref moBaton);
                if (oUtility.LogOperation(loLogDetails) != CEnumerator.ReturnCode.Success)
                {
                    lorReturnCode = CEnumerator.ReturnCode.SuccessWithNotification;
                }
                // Sets Success only when neither the mail nor the log step lowered the result. For
                // example, a failed mail with a successful log still returns
                // SuccessWithNotification.
                if (lorReturnCode != CEnumerator.ReturnCode.SuccessWithNotification)
                {
                    lorReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception e)
            {
                // An exception thrown after ExecuteSQL, for example while sending mail or logging,
                // returns Failure even though the status update has already run.
                oErrorList = new List<string>();
                oErrorList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COP, 1, oErrorList)
                );
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oErrorList = null;
            }
            return lorReturnCode;
        }

        /// <summary>
        /// Follows the same sequence as ValidateSubmitCOP, but checks the Approve right. It does
        /// not read the stored status or amount, and it does not set OPERATION_ID. It returns
        /// Success only when all of its checks and ValidateManageCOP pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateApproveCOP(CertificateOfPayment.COP ocop)
        {
            CEnumerator.ReturnCode lorReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            List<string> oErrorList = null;


            bool lbProceed = true;
            int liCOPId = -1;
            int liProjId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Check if ocop is null
                if (ocop == null || ocop.copDetails == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COPApproval, 2)
                    );
                    return lorReturnCode;
                }

                // Validate input data
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return lorReturnCode;
                }
                liCOPId = ocop.copDetails.COP_ID.Value;

                // Same project rule as in submission: ValidateProject runs only for a positive
                // ORDER_ID.
                if (ocop.copDetails.ORDER_ID.HasValue && ocop.copDetails.ORDER_ID.Value > 0)
                {
                    liProjId = ocop.copDetails.ORDER_ID.Value; //User can only submit COP for the current project, because the Project default a value during initialisation
                    if (ValidateProject(liProjId) != CEnumerator.ReturnCode.Success)
                    {
                        return lorReturnCode;
                    }
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Check ACL
                if (oSecurity.CheckSecurity<CEnumerator.CertificateOfPayment.Security>(CEnumerator.Objects.CertificateOfPayment, liCOPId, CEnumerator.CertificateOfPayment.Security.Approve, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return lorReturnCode;
                }

                // Validate the Input
                if (ValidateManageCOP(ocop) != CEnumerator.ReturnCode.Success)
                {
                    lbProceed = false;
                }

                if (lbProceed)
                {
                    lorReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                oErrorList = new List<string>();
                oErrorList.Add(e.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.COP, 1, oErrorList)
                );
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oErrorList = null;
            }
            return lorReturnCode;
        }
    }
}
