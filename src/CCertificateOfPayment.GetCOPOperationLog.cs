/*
 * Reads the operation log of a certificate of payment and validates the input for creating a new
 * certificate. GetCOPOperationLog takes the certificate id from the request properties, checks
 * view rights, appends any caller filter and fills the response with log rows in ascending
 * LOG_TIME order. ValidateCreateCOP runs its checks in order: input presence, mandatory fields,
 * the order through ValidateProject, project security, commitment, reference number, currency and
 * certified date. Each method reports problems by adding messages to the shared moBaton message
 * list and returns RecordNotFound unless it reaches Success, with diagnosis calls on entry and in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract.CertificateOfPayment;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        #region COP_OPERATION_LOG
        /// <summary>
        /// Returns Success only after a valid id, granted access and a completed query; the rows go
        /// into oDataResponse.DataList, and every failure path leaves the response untouched.
        /// </summary>
        public CEnumerator.ReturnCode GetCOPOperationLog(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as RecordNotFound, so each early return and each caught exception reports
            // that code; only the last statement of the try block sets Success.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.RecordNotFound;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> oErrorMessage = new List<string>();
            List<string> olstRetValues = null;
            Dictionary<string, string> olstFilterCriteria = null;
            string strWhereClause = string.Empty;
            // The -1 sentinel stays below 1 unless a COP_ID property with an integer value is
            // found, and the check after the loop rejects that case.
            int iROrderId = -1;

            try
            {

                //Start diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SubScreen);

                //Check whether the Input object is null
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_INPUT, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                // Scans every property rather than stopping at the first match, so if several
                // COP_ID entries carry integer values, the last one wins.
                for (int iCtr = 0; iCtr < oDataRequest.objectProperties.Count; iCtr++)
                {
                    if (oDataRequest.objectProperties[iCtr].PROPERTY is string)
                    {
                        // The property name is upper-cased before the comparison, so "cop_id" and
                        // "Cop_Id" also match.
                        if (((string)oDataRequest.objectProperties[iCtr].PROPERTY).ToUpper() == "COP_ID")
                        {
                            // Only boxed int or Int64 values are taken; a string such as "42" or a
                            // decimal is ignored and leaves the id at -1.
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is int)
                            {
                                // Convert.ToInt32 throws OverflowException for an Int64 outside
                                // the int range, and the catch below reports it as a technical
                                // error.
                                iROrderId = Convert.ToInt32(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // A missing, zero or negative id gets the same INVALID_INPUT message as a null
                // request.
                if (iROrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_INPUT, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                //security check

                CSecurity oSecirity = new CSecurity(ref moBaton);
                // Requires the ViewContract right on the certificate object itself for the
                // logged-in user; a denial returns RecordNotFound without adding a message here.
                CEnumerator.SecurityAccess iSecStatus = oSecirity.CheckSecurity<CEnumerator.CertificateOfPayment.Security>(CEnumerator.Objects.CertificateOfPayment, iROrderId, CEnumerator.CertificateOfPayment.Security.ViewContract, moBaton.msLoginName, false);
                if (iSecStatus != CEnumerator.SecurityAccess.Granted)
                    return iRetVal;

                //Prepare filter query text
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count() > 0)
                {
                    // An empty string from the filter builder adds nothing, so the query then
                    // keeps only the certificate-id condition.
                    strWhereClause = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (strWhereClause.Length > 0)
                    {
                        // The parentheses keep an OR inside the caller's filter tied to the base
                        // condition; for example "A=1 OR B=2" becomes " AND ( A=1 OR B=2 )".
                        strWhereClause = " AND " + "( " + strWhereClause + " )";
                    }
                }

                olstFilterCriteria = new Dictionary<string, string>();
                olstRetValues = new List<string>();
                // The query text takes its values by position, so the id must be added before the
                // where clause.
                olstRetValues.Add(iROrderId.ToString());
                olstRetValues.Add(strWhereClause);
                // The dictionary key names the result set, and the query is wrapped with an
                // ascending sort on LOG_TIME so entries come back oldest first.
                olstFilterCriteria.Add("COP_OPERATION_LOG", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.CertificateOfPayment, CEnumerator.CertificateOfPayment.COPQueries.GetOperationLog, olstRetValues), "LOG_TIME", CEnumerator.DBManager.OrderBy.Ascending));

                oDataResponse.DataList = oDBManager.GetData(olstFilterCriteria).DataList;
                iRetVal = CEnumerator.ReturnCode.Success;

            }
            catch (Exception exp)
            {
                oErrorMessage = new List<string>();
                oErrorMessage.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.TECHNICAL_ERROR, oErrorMessage, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);

            }
            finally
            {
                // This runs in finally, so ProcessStatus receives the returned code on every path,
                // early returns included; the two validators below do not set it.
                moBaton.Messages.ProcessStatus = (int)iRetVal;

                //End diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Progress);
                //clear memory
                oDiagnostics = null;
                oDBManager = null;
                oErrorMessage = null;
                olstRetValues = null;
                olstFilterCriteria = null;
                oUtility = null;
            }
            return iRetVal;
        }
        #endregion

        #region validations
        /// <summary>
        /// Loads the project record for the order and fails if it is missing or its status is
        /// Completed; it returns Success only when neither applies.
        /// </summary>
        private CEnumerator.ReturnCode ValidateProject(int iOrderID)
        {
            // Stays RecordNotFound on every failure, including an exception, because Success is
            // assigned only at the end of the try block.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.RecordNotFound;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet odsRetVal = null;
            List<string> olsErrorMessage = null;
            List<string> olstRetValues = null;
            string strErrorMessage = string.Empty;
            bool binValidationStatus = true;
            int iOrderStatus = -1;
            int iIsProjectEnquiry = -1;

            try
            {
                //Start diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SubScreen);

                odsRetVal = new DataSet();
                olstRetValues = new List<string>();
                olstRetValues.Add(iOrderID.ToString());

                // FilterFields limits the select list to five columns, and this method reads only
                // PROJECT_ENQUIRY and ORDER_STATUS.
                odsRetVal = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project, CEnumerator.Project.ProjectQueries.GetRecord, olstRetValues), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS,DECIMAL_PRECISION_GENERAL"));

                // A null data set, a missing table or an empty first table all count as an unknown
                // order id.
                if (odsRetVal == null || odsRetVal.Tables.Count < 1 || odsRetVal.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_ORDER_ID, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                // If parsing fails, for example on an empty value from a database null, TryParse
                // sets the variable to 0 and not to -1.
                int.TryParse(odsRetVal.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iIsProjectEnquiry);

                //order status check
                int.TryParse(odsRetVal.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iOrderStatus);

                if (iOrderStatus == (int)CEnumerator.OrderStatusType.Completed)
                {
                    // Chooses the word for the message: PROJECT when the flag equals the Project
                    // value, and ENQUIRY for any other value, including the 0 from a failed parse.
                    string strOrderType = CMsgManager.GetMessage(CEnumerator.Modules.Project, iIsProjectEnquiry == (int)CEnumerator.IsProjectEnquiry.Project ? (int)CEnumerator.Project.Messages.PROJECT : (int)CEnumerator.Project.Messages.ENQUIRY, null, CEnumerator.MessageResourceType.FILE_CONTENT).ToString();
                    olsErrorMessage = new List<string>();
                    olsErrorMessage.Add(strOrderType);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_OPERATION_ON_COMPLETED_ORDER, olsErrorMessage, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    binValidationStatus = false;
                }

                // Only the completed-status check can clear the flag here, so any project that was
                // found and is not completed passes.
                if (binValidationStatus)
                    iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exp)
            {
                olsErrorMessage = new List<string>();
                olsErrorMessage.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.TECHNICAL_ERROR, olsErrorMessage, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //End diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Progress);
                //clear memory
                oDiagnostics = null;
                oDBManager = null;
                olsErrorMessage = null;
                oUtility = null;
            }

            return iRetVal;
        }
        /// <summary>
        /// Checks a certificate before it is created. The early checks return at once on failure,
        /// while the checks from the reference number onward all run, so one call can report
        /// several problems.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateCOP(COP ocop)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.RecordNotFound;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet odsRetVal = null;
            List<string> olsErrorMessage = null;
            string strErrorMessage = string.Empty;
            bool binValidationStatus = true;
            int iOrderId = -1;
            int iCommitmentId = -1;

            try
            {

                //Start diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SubScreen);

                if (ocop == null || ocop.copDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_INPUT, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    // Returns before the operation id is set, so a null certificate or null
                    // details leave the object unchanged.
                    return iRetVal;
                }

                // Marks the record as a create, as ValidateManageCOP reads it (no stored
                // certificate is looked up for a create).
                ocop.copDetails.OPERATION_ID = (int)CEnumerator.OperationType.Create;

                //Validate mandatory properties of the object class
                if (oUtility.ValidateInputData(ocop) != CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }

                //Validate ORDER ID and copy to a local property for getting Security
                if (ocop.copDetails.ORDER_ID != null && ocop.copDetails.ORDER_ID > 0)
                {
                    // A null or non-positive ORDER_ID skips project validation and leaves iOrderId
                    // at -1, which then goes to the security check below.
                    iOrderId = ocop.copDetails.ORDER_ID.Value;
                    if (ValidateProject(iOrderId) != CEnumerator.ReturnCode.Success)
                    {
                        return iRetVal;
                    }
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // This check uses the CertificateOfPayment right on the Project object for the
                // order, not a right on the certificate itself as in the log reader.
                CEnumerator.SecurityAccess iSecStatus = oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.CertificateOfPayment, moBaton.msLoginName, false);
                if (iSecStatus != CEnumerator.SecurityAccess.Granted)
                    return iRetVal;

                //Check for the commitment id

                odsRetVal = new DataSet();
                // COMMITMENT_ID.Value throws InvalidOperationException when the id is null, and
                // the catch block reports it as a technical error.
                CSQLManager.MakeParm(ref odsRetVal, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.NumberType, ocop.copDetails.COMMITMENT_ID.Value.ToString());

                // The commitment id must exist in COST_COMMITMENT; any result other than Success
                // stops validation immediately with INVALID_COMMITMENT_ID.
                if (oDBManager.GetFieldValue("COST_COMMITMENT", "COMMITMENT_ID", ref iCommitmentId, odsRetVal) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_COMMITMENT_ID, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }

                //Validate Ref No
                if (ocop.copDetails.COP_REF_NO == null || ocop.copDetails.COP_REF_NO.Length == 0)
                {
                    // From here on, a failed check adds its message and clears binValidationStatus
                    // but does not return, so the checks that follow still run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.REF_NO_GENERATION_FAILED, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    binValidationStatus = false;
                }
                else
                {

                    odsRetVal = new DataSet();
                    CSQLManager.MakeParm(ref odsRetVal, "COP_REF_NO", CEnumerator.DBManager.DataTypes.StringType, ocop.copDetails.COP_REF_NO.ToString());

                    // Any existing COP_HDR row with the same reference number counts as a
                    // duplicate.
                    if (oDBManager.GetRowCount("COP_HDR", "COP_ID", odsRetVal) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.DUPLICATE_REF_NO, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        binValidationStatus = false;
                    }

                }

                //Validate currency Id
                if (ocop.copDetails.CURRENCY_ID != null)
                {
                    odsRetVal = new DataSet();
                    // A currency id is required; it must match at least one CURRENCY_MASTER row,
                    // and a null id gets its own mandatory-field message.
                    CSQLManager.MakeParm(ref odsRetVal, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.NumberType, ocop.copDetails.CURRENCY_ID.ToString());

                    if (oDBManager.GetRowCount("CURRENCY_MASTER", "CURRENCY_ID", odsRetVal) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_CURRENCY_ID, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        binValidationStatus = false;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.CURRENCY_ID_IS_MANDATORY, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    binValidationStatus = false;
                }

                if (ocop.copDetails.CERTIFIED_ON != null)
                {
                    DateTime dtpCOPDate;
                    // Takes today's date at date accuracy; if the formatted string does not parse,
                    // TryParse leaves dtpCOPDate at DateTime.MinValue.
                    DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.CustomDateFormat1), out dtpCOPDate);

                    // The certified date must fall before today; with today as the 10th, a
                    // certificate dated the 10th or later is rejected and one dated the 9th
                    // passes.
                    if (ocop.copDetails.CERTIFIED_ON.Value >= dtpCOPDate)
                    {
                        // DateTime.MinValue is exempt and treated as no date given, so it never
                        // triggers INVALID_COP_CERTIFIED_DATE.
                        if (ocop.copDetails.CERTIFIED_ON.Value != DateTime.MinValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.INVALID_COP_CERTIFIED_DATE, null, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            binValidationStatus = false;
                        }
                    }
                }

                // Success requires that every accumulated check passed; the early checks have
                // already returned RecordNotFound if they failed.
                if (binValidationStatus)
                    iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exp)
            {
                olsErrorMessage = new List<string>();
                olsErrorMessage.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CertificateOfPayment, (int)CEnumerator.CertificateOfPayment.Messages.TECHNICAL_ERROR, olsErrorMessage, CEnumerator.MessageResourceType.FILE_CONTENT), "", -1, -1, "", (int)CEnumerator.MessageProcess.Technical, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //End diagnosis and timings
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Progress);
                //clear memory
                oDiagnostics = null;
                oDBManager = null;
                olsErrorMessage = null;
                oUtility = null;
            }

            return iRetVal;
        }
        #endregion
    }
}
