/*
 * Saves a vendor's prequalification update and optional submission, reporting every failure as a
 * warning in moBaton.Messages plus a HardError return. ManagePrequalificationRequest reads
 * OPERATION_ID and calls UpdatePrequalificationRequest, SubmitPrequalificationRequest, or both in
 * that order. UpdatePrequalificationRequest first runs ValidateUpdatePrequalificationRequest,
 * which checks the stored detail row and fills the request's properties from the template file. It
 * then stores the uploaded file, replaces the stored properties through
 * ManagePrequalificationProperties, handles attachments, and executes the queued status and file
 * update. Each method pairs a CBaton diagnosis at entry with a FinishMethod diagnosis in finally,
 * so the second runs on every return path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Rebuilds the stored properties of one prequalification detail. It queues two purge
        /// statements, then one statement per property and one per LOV entry, and runs them all in
        /// a single ExecuteSQL batch.
        /// </summary>
        public CEnumerator.ReturnCode ManagePrequalificationProperties(VendorPrequalification oVendorPrequalification)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<String> loMsgParm = null;
            List<string> loSQL = null;
            List<string> loFilter = null;
            var ldb = default(CDBManager);
            // Starts as HardError so that every early return below reports failure. Only the final
            // step of the try block sets Successful.
            var lnRetVal = CEnumerator.ReturnCode.HardError;
            var lsErrorDetail = string.Empty;
            var lsWarningDetail = string.Empty;
            var loDs = default(DataSet);
            var loSQLs = default(List<SQL>);
            DataSet loReturnDs = default;
            var lnVendorOID = -1;
            DataSet loDataSet = default;

            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CBaton);
                ldb = new CDBManager(ref moBaton);

                // A missing request gets the invalid-parameter warning.
                // ValidateManagePrequalificationProperties is not called in that case.
                if (oVendorPrequalification is null)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                if (ValidateManagePrequalificationProperties(oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                    return lnRetVal;

                loSQL = new List<string>();
                loFilter = new List<string>();

                // The detail id is the only filter value for both purge statements and for the
                // detail lookup.
                loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                // Delete old values
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.PURGE_VENDOR_PREQUAL_PROPERTY, (List<string>)loFilter));

                loFilter = new List<string>();

                loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                // Both purge statements sit at the front of loSQL. The batch therefore clears this
                // detail's old property rows and LOV rows before any new rows are written.
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.PURGE_VENDOR_PREQUAL_PROPERTY_LOV, (List<string>)loFilter));

                loSQLs = new List<SQL>();
                loFilter = new List<string>();

                // This lookup uses a separate list, loSQLs, and runs at once through GetData. It
                // is not part of the write batch, and its result is narrowed to the TEMPLATE_ID
                // column.
                loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                // GetPrequalificationDetail
                loSQLs.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.GET_VENDOR_PREQUAL_DETAIL, loFilter), "TEMPLATE_ID")
                });

                loDataSet = new DataSet();
                loDataSet = ldb.GetData(loSQLs);

                // If the detail id matches no row, the method stops with a warning. The purge
                // statements queued above are then never executed.
                if (loDataSet is null || loDataSet.Tables.Count < 1 || loDataSet.Tables[0].Rows.Count < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                // If TEMPLATE_ID is empty or not numeric, TryParse leaves lnVendorOID at 0, and 0
                // is what the next query filters on.
                _ = int.TryParse(loDataSet.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out lnVendorOID);

                loSQLs = new List<SQL>();
                loFilter = new List<string>();

                // lnVendorOID holds the parsed TEMPLATE_ID here, not a vendor id.
                loFilter.Add(lnVendorOID.ToString());

                loSQLs.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.GET_PREQUAL_READABLE_COLUMN, loFilter)
                });

                loReturnDs = new DataSet();
                loReturnDs = ldb.GetData(loSQLs);

                // The template's readable-column query must return at least one row. Otherwise the
                // method stops with a warning before any write runs.
                if (loReturnDs is null || loReturnDs.Tables.Count < 1 || loReturnDs.Tables[0].Rows.Count < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                _ = new CDocument(ref moBaton);

                // Each property in the request adds one statement to the batch after the purges.
                // With 3 properties carrying 2 LOVs each, loSQL ends with 2 + 3 + 6 = 11
                // statements.
                for (int lnWakalaIndex = 0; lnWakalaIndex < oVendorPrequalification.vendorPrequalificationProperties.Count; ++lnWakalaIndex)
                {
                    // A fresh DataSet per row means each MakeParm call builds only this row's
                    // parameters.
                    loDs = new DataSet();
                    _ = CSQLManager.MakeParm(ref loDs, "PREQUALIFICATION_DTL_ID", CEnumerator.DBManager.DataTypes.Integer_Type, oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    _ = CSQLManager.MakeParm(ref loDs, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Integer_Type, oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    _ = CSQLManager.MakeParm(ref loDs, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.String_Type, oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.Equal);

                    // GetSQL builds the statement from the table name and the three parameter
                    // entries: detail id, property id and value.
                    loSQL.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_PROPERTY ", loDs));

                    // insert lov values
                    if (oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs is not null && oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs.Count > 0)
                    {
                        // Each LOV row repeats the detail id and property id, which ties it to the
                        // property row queued just above.
                        for (int lnLovIndex = 0; lnLovIndex < oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs.Count; ++lnLovIndex)
                        {
                            loDs = new DataSet();

                            _ = CSQLManager.MakeParm(ref loDs, "PREQUALIFICATION_DTL_ID", CEnumerator.DBManager.DataTypes.Integer_Type, oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            _ = CSQLManager.MakeParm(ref loDs, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Integer_Type, oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // When LOV_ID has no value, no LOV_ID parameter is added, so the
                            // statement leaves that column out. LOV_VALUE is always included.
                            if (oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs[lnLovIndex].LOV_ID.HasValue)
                                _ = CSQLManager.MakeParm(ref loDs, "LOV_ID", CEnumerator.DBManager.DataTypes.Integer_Type, oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs[lnLovIndex].LOV_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            _ = CSQLManager.MakeParm(ref loDs, "LOV_VALUE", CEnumerator.DBManager.DataTypes.String_Type, oVendorPrequalification.vendorPrequalificationProperties[lnWakalaIndex].vendorPrequalificationPropertyLOVs[lnLovIndex].LOV_VALUE, CEnumerator.DBManager.DBOperators.Equal);

                            loSQL.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_PROPERTY_LOV ", loDs));
                        }
                    }
                }

                // At this point loSQL always holds at least the two purge statements.
                if (loSQL.Count > 0)
                {
                    // The whole batch runs here. Only a HardError result stops the method; any
                    // other code falls through to Successful.
                    if (ldb.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.HardError)
                        return lnRetVal;
                }


                lnRetVal = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. The method then returns
                // HardError.
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorCertification, (int)CEnumerator.MODL_VENDORCERT.MSG_VENDORCERT_CERTIFICATION_MANAGE_SYSTEM_ERROR, loMsgParm, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                lnRetVal = CEnumerator.ReturnCode.HardError;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the FinishMethod diagnosis
                // always follows the CBaton one.
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishMethod);
                objDiagnostics = null;
                loMsgParm = null;
                ldb = null;

                loFilter = null;
                loSQL = null;
                loSQLs = null;
                loDs = null;
                loDataSet = null;
                loReturnDs = null;
            }

            return lnRetVal;
        }

        /// <summary>
        /// Checks that a stored prequalification can still be updated. It then loads the template
        /// file the request points to and reads its properties into the request object.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdatePrequalificationRequest(VendorPrequalification oVendorPrequalification)
        {

            // Stays HardError on every failure path, including the catch block, which does not
            // reset it.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.HardError;
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            var ldb = default(CDBManager);
            List<String> loMsgParm = null;
            CUtility _CUtility = null;
            DateTime dtSubmissionDueDate = DateTime.MinValue;
            CTools _CTools = null;
            List<string> loFilter = null;
            DataSet loDataSet = default;
            var lnStatus = -1;
            var lnTemplateOID = -1;
            DataSet loVendorPrequalDs = default;

            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CBaton);
                ldb = new CDBManager(ref moBaton);
                _CUtility = new CUtility(ref moBaton);
                _CTools = new CTools(ref moBaton);

                // Both the request and its detail must be present, because every later step reads
                // fields of the detail.
                if (oVendorPrequalification is null)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }
                if (oVendorPrequalification.vendorPrequalificationDetail is null)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }
                // A missing OPERATION_ID is set to UpdateVendorPrequal on the caller's own object.
                // This happens before ValidateInputData sees the request.
                if (oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID is null)
                {
                    oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID = (int)CEnumerator.VendorManagement.Operations.UpdateVendorPrequal;
                }

                // validate input parameters
                if (_CUtility.ValidateInputData(oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                    return lnRetVal;

                loFilter = new List<string>();
                loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                loDataSet = new DataSet();
                // The stored row for this detail supplies SUBMISSION_DUE_DATE, STATUS and
                // TEMPLATE_ID. If no row is found, the method stops with the
                // invalid-prequalification warning.
                loDataSet = ldb.GetData(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.GET_VENDOR_PREQUAL_DETAIL, loFilter));

                if (loDataSet is null || loDataSet.Tables.Count < 1 || loDataSet.Tables[0].Rows.Count < 1)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.MSG_INVALID_VENDOR_PREQUAL, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                // An empty or unparseable due date leaves dtSubmissionDueDate at
                // DateTime.MinValue. That value is earlier than now, so such a row is rejected
                // below as past due.
                DateTime.TryParse(loDataSet.Tables[0].Rows[0]["SUBMISSION_DUE_DATE"].ToString(), out dtSubmissionDueDate);

                // The due date is compared with local DateTime.Now. For example, a due date of
                // yesterday gives a negative comparison, and the warning carries that date
                // formatted as a calendar date.
                if (DateTime.Compare(dtSubmissionDueDate, DateTime.Now) < 0)
                {
                    loMsgParm = new List<string>();
                    loMsgParm.Add(_CTools.FormatDate(dtSubmissionDueDate.ToString(), CEnumerator.Utilities.CustomDateFormat.CalendarDate));

                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.MSG_SUBMISSION_DATE_PASSED, loMsgParm, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                _ = int.TryParse(loDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out lnStatus);

                // The update is allowed only while the stored status is Submitted, Ongoing or
                // Deadline. Any other value ends validation with a warning.
                if (lnStatus != (int)CEnumerator.VendorManagement.PrebidStatus.Submitted && lnStatus != (int)CEnumerator.VendorManagement.PrebidStatus.Ongoing && lnStatus != (int)CEnumerator.VendorManagement.PrebidStatus.Deadline)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.MSG_VENDORREG_INVALID_PWD_TOKEN, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }

                // The parsed template id and the request's FILE_URL are passed to
                // ManageVendorManagementTemplate, which fills loVendorPrequalDs by reference.
                _ = int.TryParse(loDataSet.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out lnTemplateOID);

                loVendorPrequalDs = new DataSet();
                if (ManageVendorManagementTemplate(oVendorPrequalification.vendorPrequalificationDetail.FILE_URL, lnTemplateOID, ref loVendorPrequalDs) == CEnumerator.ReturnCode.HardError)
                    return lnRetVal;

                // The request is passed by reference to ReadPrequalificationProperties with the
                // template data set. This step must stay before ManagePrequalificationProperties,
                // which writes the request's property list.
                if (ReadPrequalificationProperties(loVendorPrequalDs, ref oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                    return lnRetVal;

                lnRetVal = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // Any exception adds the validate-system-error warning with the exception text.
                // The method then returns HardError.
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.MSG_VENDORMANAGEMENT_VALIDATE_SYSTEM_ERROR, loMsgParm, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
            }
            finally
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishMethod);
                objDiagnostics = null;
                ldb = null;
                loMsgParm = null;
                loVendorPrequalDs = null;
                _CUtility = null;
                _CTools = null;
                loDataSet = null;
            }

            return lnRetVal;
        }

        /// <summary>
        /// Applies an update to an existing prequalification. It validates the request, stores the
        /// new file, rewrites the properties, handles attachments, updates the stored status and
        /// file id, and logs the operation.
        /// </summary>
        public CEnumerator.ReturnCode UpdatePrequalificationRequest(VendorPrequalification oVendorPrequalification)
        {
            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<String> loMsgParm = null;

            List<string> loSQL = null;
            List<string> loFilter = null;
            var ldb = default(CDBManager);
            DataSet loDataSet = default;
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.HardError;

            var lsErrorDetail = string.Empty;
            var lsWarningDetail = string.Empty;

            List<SQL> loSQLs = default;

            CDocument _CDocument = default;
            DataSet loIdnOriFileDs = null;
            var lnNewFileOID = -1;
            // Starts true and turns false only when attachment handling fails. At the end this
            // turns an otherwise good update into GeneralError instead of Successful.
            var lbPropertyReaded = true;

            try
            {
                // update the prequalification
                // attachments, properties

                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CBaton);
                ldb = new CDBManager(ref moBaton);

                if (oVendorPrequalification is null)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorCertification, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }
                // Validation must run before anything else here, since it may set OPERATION_ID and
                // fill the property list used below.
                if (ValidateUpdatePrequalificationRequest(oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                    return lnRetVal;

                _CDocument = new CDocument(ref moBaton);

                loFilter = new List<string>();
                loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                // Here the filter goes in the SQL object's Parameter field, not into GetSQL. The
                // result is narrowed to the reference number and vendor name used in the log text.
                loSQLs = new List<SQL>();
                loSQLs.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.GET_VENDOR_PREQUAL_DETAIL), "PREQUALIFICATION_REF_NO, VENDOR_NAME"),
                    Parameter = loFilter
                });

                loDataSet = new DataSet();
                loDataSet = ldb.GetData(loSQLs);

                if (loDataSet is not null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                {
                    // ManageFile returns the new file's id through lnNewFileOID. Any result other
                    // than Successful ends the update before anything is written.
                    if (_CDocument.ManageFile(CEnumerator.Document.DocumentType.VendorPrequalification, oVendorPrequalification.vendorPrequalificationDetail.FILE_NAME, oVendorPrequalification.vendorPrequalificationDetail.FILE_URL, "", 0, ref lnNewFileOID) != CEnumerator.ReturnCode.Successful)
                        return lnRetVal;

                    loSQL = new List<string>();

                    loIdnOriFileDs = new DataSet();
                    // These two parameters form the SET part of the status update: STATUS becomes
                    // Submitted and TEMPLATE_FILE_ID becomes the id returned by ManageFile.
                    _ = CSQLManager.MakeParm(ref loIdnOriFileDs, "STATUS", CEnumerator.DBManager.DataTypes.Integer_Type, ((int)CEnumerator.VendorManagement.PrebidStatus.Submitted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    _ = CSQLManager.MakeParm(ref loIdnOriFileDs, "TEMPLATE_FILE_ID", CEnumerator.DBManager.DataTypes.Integer_Type, lnNewFileOID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    loFilter = new List<string>();
                    // The filter holds two values in order: the SET clause built with the client's
                    // time zone, then the detail id.
                    loFilter.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loIdnOriFileDs));
                    loFilter.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());

                    // This update is only queued here. It runs after the properties and
                    // attachments have been handled.
                    loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORMANAGEMENT.SET_PREQUAL_STATUS_FILE, loFilter));

                    // ManagePrequalificationProperties runs its own batch. If it returns
                    // HardError, the queued status and file update is never executed.
                    if (oVendorPrequalification.vendorPrequalificationProperties is not null && oVendorPrequalification.vendorPrequalificationProperties.Count > 0)
                    {
                        if (ManagePrequalificationProperties(oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                            return lnRetVal;
                    }

                    // Any result from attachment handling other than Successful is recorded, but
                    // it does not stop the status update or the log entry.
                    if (oVendorPrequalification.vendorPrequalificationAttachments is not null && oVendorPrequalification.vendorPrequalificationAttachments.Count > 0)
                    {
                        if (ManagePrequalificationAttachment(oVendorPrequalification) != CEnumerator.ReturnCode.Successful)
                            lbPropertyReaded = false;
                    }

                }

                // This executes the status and file update queued above. A HardError here returns
                // before LogOperation.
                if (loSQL.Count > 0)
                {
                    if (ldb.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.HardError)
                        return lnRetVal;
                }

                CEnumerator.VendorManagement.Operations oOperation = CEnumerator.VendorManagement.Operations.UpdateVendorPrequal;
                // The log text has the form "Vendor <VENDOR_NAME> updated prequalification
                // <PREQUALIFICATION_REF_NO>", read from the first detail row. The new file id is
                // passed with it.
                LogOperation(oOperation, oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.Value, "Vendor " + loDataSet.Tables[0].Rows[0]["VENDOR_NAME"].ToString() + " updated prequalification " + loDataSet.Tables[0].Rows[0]["PREQUALIFICATION_REF_NO"].ToString(), bPrequalification: true, lnNewFileOID);

                // Successful only when attachments were either absent or handled without error.
                // Otherwise the result is GeneralError.
                if (lbPropertyReaded)
                    lnRetVal = CEnumerator.ReturnCode.Successful;
                else
                    lnRetVal = CEnumerator.ReturnCode.GeneralError;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised inside the called helpers, becomes a warning
                // with the exception text and a HardError result.
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorCertification, (int)CEnumerator.MODL_VENDORCERT.MSG_VENDORCERT_CERTIFICATION_MANAGE_SYSTEM_ERROR, loMsgParm, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                lnRetVal = CEnumerator.ReturnCode.HardError;
            }
            finally
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishMethod);
                objDiagnostics = null;
                loMsgParm = null;
                ldb = null;

                loFilter = null;
                loSQL = null;
            }

            return lnRetVal;
        }

        /// <summary>
        /// Dispatches on OPERATION_ID. UpdateVendorPrequal runs only the update,
        /// SubmitVendorPrequal runs only the submit, and UpdateSubmitVendorPrequal runs the update
        /// first and then the submit.
        /// </summary>
        public CEnumerator.ReturnCode ManagePrequalificationRequest(VendorPrequalification oVendorPrequalification)
        {

            CDiagnostics objDiagnostics = new CDiagnostics(ref moBaton);
            List<String> loMsgParm = null;
            var lnRetVal = CEnumerator.ReturnCode.HardError;
            var lsErrorDetail = string.Empty;
            var lsWarningDetail = string.Empty;
            var ldb = default(CDBManager);
            try
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.CBaton);
                ldb = new CDBManager(ref moBaton);

                if (oVendorPrequalification is null)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MODL_VENDORCERT.MSG_INVALID_PARAMETER, (List<string>)null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                    return lnRetVal;
                }
                // A null OPERATION_ID matches neither this branch nor the next, because a lifted
                // comparison with null is false. In that case the method does nothing and returns
                // Successful.
                if (oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID == (int)CEnumerator.VendorManagement.Operations.UpdateVendorPrequal ||
                    oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID == (int)CEnumerator.VendorManagement.Operations.UpdateSubmitVendorPrequal)
                {
                    // Only HardError stops here. A GeneralError from attachment handling still
                    // lets an UpdateSubmitVendorPrequal request go on to the submit step.
                    if (UpdatePrequalificationRequest(oVendorPrequalification) == CEnumerator.ReturnCode.HardError)
                    {
                        return lnRetVal;
                    }
                }

                // For UpdateSubmitVendorPrequal this runs after the update has finished, so the
                // submit sees the rewritten properties and status.
                if (oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID == (int)CEnumerator.VendorManagement.Operations.SubmitVendorPrequal ||
                    oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID == (int)CEnumerator.VendorManagement.Operations.UpdateSubmitVendorPrequal)
                {
                    if (SubmitPrequalificationRequest(oVendorPrequalification.vendorPrequalificationDetail) == CEnumerator.ReturnCode.HardError)
                    {
                        return lnRetVal;
                    }
                }

                // Reached when every step that ran avoided HardError, or when no branch matched
                // OPERATION_ID.
                lnRetVal = CEnumerator.ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // An exception here, for example from a missing detail object, adds the
                // manage-system-error warning and returns HardError.
                loMsgParm = new List<string>();
                loMsgParm.Add(ex.Message);
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorCertification, (int)CEnumerator.MODL_VENDORCERT.MSG_VENDORCERT_CERTIFICATION_MANAGE_SYSTEM_ERROR, loMsgParm, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.Warning);
                lnRetVal = CEnumerator.ReturnCode.HardError;
            }
            finally
            {
                objDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FinishMethod);
                objDiagnostics = null;
                loMsgParm = null;
            }

            return lnRetVal;
        }
    }
}
