/*
 * Handles three vendor-management requests against the database through the shared baton
 * (moBaton), which carries messages, process status and the client time zone. Each public method
 * follows the same shape: start diagnostics, validate the input, build condition or SET datasets
 * with CSQLManager.MakeParm, run them through CDBManager, and end diagnostics in finally so Cease
 * pairs with Initiate on every return. Submitting a prequalification updates the request row, then
 * reads it back to write a log entry. The authentication check probes the guest authentication and
 * OTP tables and returns a one-row status table. Register index management adds, edits or deletes
 * an index row, attaching an encrypted registration link when the chosen template has a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {

        #region "PUBLIC METHODS"

        /// <summary>
        /// Implements the Logic for Submit Action .
        /// </summary>
        /// <param name="oVendorPrequalification">Prequalification detail</param>
        /// <returns>
        /// 1 - Successful execution of function.
        /// Any other value (typecast with ReturnCode), the function has error.
        /// </returns>
        public CEnumerator.ReturnCode SubmitPrequalificationRequest(Wrench_DataContract.VendorManagement.VendorPrequalificationDetail oVendorPrequalification)
        {
            // Created outside the try so the finally block can always call Cease on it; Initiate
            // at the start of the try marks the other end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> oTrace = null;
            List<string> arrSQL = null;
            List<string> arrParams = null;
            CDBManager oDBMgr = null;

            // Starts as Failure so every early return reports failure; only the final step of the
            // try sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;


            string strMessage = string.Empty;

            DataSet oReturn = null;
            List<SQL> arrObjSQL = null;
            DataSet odatasetmailparam = null;

            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initiate);

                oDBMgr = new CDBManager(ref moBaton);

                #region "Parameter validation"
                // A null detail is reported as a required-parameter message and returns Failure
                // without touching the database.
                if (oVendorPrequalification == null)
                {
                    // REQUIRED PARAMETER
                    moBaton.Messages.Add(
                            // Message
                CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null),
                            // Code File
                "CVendorManagement.cs/VendorPrequalification",
                null, null, "",
                            // Customer ID
                1);

                    return eReturnCode;  // failure
                }

                // The field checks in ValidateSubmitPrequalificationRequest must pass before any
                // update is built.
                if (ValidateSubmitPrequalificationRequest(oVendorPrequalification) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;  // failure
                #endregion

                arrSQL = new List<string>();

                odatasetmailparam = new DataSet();

                // This dataset becomes the SET clause: STATUS is written as the integer value of
                // the Submited enum member.
                CSQLManager.MakeParm(ref odatasetmailparam, "STATUS", CEnumerator.DBManager.DataTypes.Int,
                                        ((int)CEnumerator.VendorManagement.PrequalificationStatus.Submited).ToString(),
                                        CEnumerator.DBManager.DBOperators.Equal);

                // SUBMITTED_ON takes the current date at date accuracy, so each submission writes
                // the day it happened.
                CSQLManager.MakeParm(ref odatasetmailparam, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DateTimeOffset,
                        oTools.GetDate(CEnumerator.TimeAccuracy.Date, false),
                        CEnumerator.DBManager.DBOperators.Equal);

                arrParams = new List<string>();
                // The SET statement is rendered using the client time zone from the baton; the
                // detail id is the second positional parameter of the
                // UpdatePrequalificationRequestDetail template.
                arrParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odatasetmailparam));
                arrParams.Add(oVendorPrequalification.PREQUALIFICATION_DTL_ID.ToString());
                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT,
                    CEnumerator.VendorManagement.DBQueries.UpdatePrequalificationRequestDetail, arrParams));

                if (arrSQL.Count > 0)
                {
                    // A failed update returns Failure before the read-back and the log entry.
                    if (oDBMgr.ExecuteSQL(arrSQL) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                }

                arrObjSQL = new List<SQL>();
                // A fresh list is needed because the read-back query takes the detail id as its
                // only positional parameter; reusing the old list would pass the SET statement
                // first.
                arrParams = new List<string>();

                // PREQUALIFICATION_DTL_ID 
                arrParams.Add(oVendorPrequalification.PREQUALIFICATION_DTL_ID.ToString());

                SQL oSQL = new SQL();
                // FilterFields narrows the detail query to the two columns the log message uses.
                oSQL.Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT,
                    CEnumerator.VendorManagement.DBQueries.LogGetPrequalificationRequestDetail, arrParams), "PREQUALIFICATION_REF_NO, VENDOR_NAME");

                arrObjSQL.Add(oSQL);
                oReturn = new DataSet();
                oReturn = oDBMgr.GetData(arrObjSQL);

                // If the read-back yields no table or no row, the method reports failure even
                // though the status update has already been executed.
                if (oReturn == null || oReturn.Tables.Count < 1 || oReturn.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                            // Message
                    CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null),
                            // Code File
                    "CVendorManagement.cs/SubmitPrequalificationRequest",
                    null, null, "",
                            // Customer ID
                    1);

                    return eReturnCode;  // failure

                }

                // Example: reference REF1 and vendor V1 give "Prequalification 'REF1' has been
                // submited by vendor V1."
                strMessage = "Prequalification '" + oReturn.Tables[0].Rows[0]["PREQUALIFICATION_REF_NO"].ToString() + "' has been submited by vendor " +
                    oReturn.Tables[0].Rows[0]["VENDOR_NAME"].ToString() + ".";

                // Logged under the SubmitVendor operation against the detail id, which is cast to
                // int.
                LogOperation(CEnumerator.VendorManagement.Operations.SubmitVendor, (int)oVendorPrequalification.PREQUALIFICATION_DTL_ID, strMessage, true);

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception message is passed as the trace argument to the message text, and
                // Failure is returned.
                List<string> arrTrace = new List<string>();
                arrTrace.Add(ex.Message);

                moBaton.Messages.Add(
                        // Message
                CMsgManager.GetMessage(CEnumerator.Modules.GEOGRAPHICAL_DATA, 1, arrTrace),
                        // Code File
                "CVendorManagement.cs/SubmitPrequalificationRequest",
                        // Customer ID
                1);

                return eReturnCode;
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Cease);
                oDiagnostics = null;
                oTrace = null;
                oDBMgr = null;
                arrParams = null;
                arrSQL = null;
                arrObjSQL = null;
                odatasetmailparam = null;
                oTools = null;
                oReturn = null;
                odatasetmailparam = null;

            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns a DataResponse wrapping one table with a single STATUS value: OTP_Verified when
        /// a matching guest authentication row exists, Pending_OTP_Verification when only an OTP
        /// row exists, otherwise 0. ProcessStatus ends as 1 on success and -1 on any failure.
        /// </summary>
        public DataResponse GetAuthenticationStatus(DataAuthenticationRequest oGetAuthenticationStatus)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr = null;
            List<string> oTrace = null;

            DataResponse oReturn = null;

            CUtility oUtility = null;
            string stAuthenticationId = string.Empty;
            DataSet dscond = null;
            int status = 0;
            DataTable dt = null;

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initiate);

                // Created before validation, so every early return and the catch hand back a
                // non-null but empty response.
                oReturn = new DataResponse();
                oDBMgr = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                // A null request is turned into an exception so it goes through the catch path,
                // which records the message and sets ProcessStatus to -1.
                if (oGetAuthenticationStatus == null)
                {
                    // Make Exception police fail safe.
                    // Even if underlying method did not throw error in exception police,
                    // We need to use this class which is based on Exception police
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.LMS, 2, null, 1));
                }

                // For prequalification guests with an OBJECT_ID, the prequalification detail row
                // must exist; a count of zero ends with message 60 and ProcessStatus -1. A null
                // OBJECT_ID skips this check.
                if (oGetAuthenticationStatus.OBJECT_TYPE == (int)CEnumerator.VendorManagement.GuestAccessTypes.PreQualification)
                {
                    if (oGetAuthenticationStatus.OBJECT_ID != null)
                    {
                        dscond = new DataSet();
                        CSQLManager.MakeParm(ref dscond, "PREQUALIFICATION_DTL_ID", CEnumerator.DBManager.DataTypes.Int,
                            oGetAuthenticationStatus.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBMgr.GetRowCount("VENDOR_PREQUALIFICATION_DTL", "PREQUALIFICATION_DTL_ID", dscond) == 0)
                        {
                            moBaton.Messages.Add(
                                    // Message
                            CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 60, null),
                                    // Code File
                            "CGuestUserManagement.cs/GetAuthenticationStatus",
                            null, null, "",
                                    // Customer ID
                            1);
                            moBaton.Messages.ProcessStatus = -1;
                            return oReturn;
                        }
                    }
                }

                // Property names are matched without regard to case, and null names fail the type
                // test and are skipped. If several entries match, the last string value wins. A
                // null objectProperties collection throws and is handled by the catch.
                foreach (var objectProperty in oGetAuthenticationStatus.objectProperties)
                {
                    if (objectProperty.PROPERTY is string && objectProperty.PROPERTY.ToUpper().Equals("AUTHENTICATION_ID"))
                    {
                        if (objectProperty.PROPERTY_VALUE is string)
                        {
                            stAuthenticationId = objectProperty.PROPERTY_VALUE;
                        }
                    }
                }
                // A missing or empty authentication id stops here with ProcessStatus -1 and no
                // status table.
                if (string.IsNullOrEmpty(stAuthenticationId))
                {
                    moBaton.Messages.Add(
                           // Message
                    CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null),
                           // Code File
                   "CVendorManagement.cs/GetAuthenticationStatus",
                           // Customer ID
                   1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oReturn;
                }
                dscond = new DataSet();
                // For prequalification requests, the OBJECT_TYPE condition is the integer value of
                // GuestState.Verified. Other types filter on the request's own OBJECT_TYPE.
                if (oGetAuthenticationStatus.OBJECT_TYPE == (int)CEnumerator.VendorManagement.GuestAccessTypes.PreQualification)
                {
                    CSQLManager.MakeParm(ref dscond, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int,
                  ((int)CEnumerator.VendorManagement.GuestState.Verified).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref dscond, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int,
                    oGetAuthenticationStatus.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref dscond, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String,
                        stAuthenticationId, CEnumerator.DBManager.DBOperators.Equal);
                // A match needs both the object type condition and the authentication id.
                if (oDBMgr.GetRowCount("GUEST_USER_AUTHENTICATION", "OBJECT_ID", dscond) > 0)
                {
                    status = (int)CEnumerator.VendorManagement.AuthenticationStatus.OTP_Verified;
                }
                else
                {
                    // A new dataset drops the object type condition, so the OTP lookup filters on
                    // the authentication id alone.
                    dscond = new DataSet();
                    CSQLManager.MakeParm(ref dscond, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String,
                        stAuthenticationId, CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBMgr.GetRowCount("WRENCH_OTP", "OBJECT_ID", dscond) > 0)
                    {
                        status = (int)CEnumerator.VendorManagement.AuthenticationStatus.Pending_OTP_Verification;
                    }
                }
                // The table is named after the AUTHENTICATION_STATUS enum member. Status stays 0
                // when neither lookup matched.
                dt = new DataTable(CEnumerator.VendorManagement.AuthenticationStatus.AUTHENTICATION_STATUS.ToString());
                dt.Columns.Add("STATUS", typeof(System.Int32));
                dt.Rows.Add(status);

                dscond = new DataSet();
                // dscond is reused here only as the carrier of the result table for conversion.
                dscond.Tables.Add(dt);

                oReturn = oUtility.ConvertDataSetToDataResponse(dscond);

                // Success is flagged only after the response is built.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // Log Trace
                oTrace = new List<string>();
                oTrace.Add(ex.Message);

                moBaton.Messages.Add(
                        // Message
                CMsgManager.GetMessage(CEnumerator.Modules.LMS, 1, oTrace),
                        // Code File
                "CGuestUserManagement.cs/GetAuthenticationStatus",
                        // Customer ID
                1);
                // Any exception, including the null-request one, ends with ProcessStatus -1 and
                // the empty response created earlier.
                moBaton.Messages.ProcessStatus = -1;

                return oReturn;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Cease);

                oDiagnostics = null;
                oDBMgr = null;
                oTrace = null;
                oUtility = null;
                dscond = null;
                dt = null;
            }
            return oReturn;
        }


        /// <summary>
        /// Implements the Data Access logic
        /// </summary>
        /// <param name="oVendorRegisterIndex">VendorRegisterIndex object to Manage</param>
        /// <returns>
        /// <para>1-Successfully added/updated/deleted Vendor Register Index.</para>
        /// <para>-1-Error occurs in select/update/delete action.</para>
        /// </returns>
        public CEnumerator.ReturnCode ManageVendorRegisterIndex(Wrench_DataContract.VendorManagement.VendorRegisterIndex oVendorRegisterIndex)
        {
            // Failure by default. Success is set only after the queries run, or when there is
            // nothing to run.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oTrace = null;
            List<string> arrQueries = null;
            List<string> arrParameters = null;
            // Stays -1 until chosen. Add draws a new id, Edit takes the supplied id, and Delete
            // reads the supplied id later.
            int iVendorRegisterIndexId = -1;

            DataSet oDatasetParameters = null;

            CMaster oMaster = null;

            // Starts at -1, so a registration link is built only when the template lookup yields a
            // positive file id.
            int templateFileId = -1;

            DataSet dsTracker = null;

            string encryptedToken = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initiate);
                oDBManager = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);

                oMaster = new CMaster(ref moBaton);

                #region "Parameter validation"
                // A null request returns Failure with a required-parameter message before any
                // database work.
                if (oVendorRegisterIndex == null)
                {
                    // REQUIRED PARAMETER
                    moBaton.Messages.Add(
                            // Message
                    CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null, 1),
                            // Code File
                    "CVendorManagement.cs/ManageVendorRegisterIndex",
                    null,
                    null,
                    "",
                            // Customer ID
                    1);

                    return eReturnCode;  // failure
                }
                // The field checks in ValidateManageVendorRegisterIndex must pass before any id is
                // drawn or any query is built.
                if (ValidateManageVendorRegisterIndex(oVendorRegisterIndex) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;  // failure
                #endregion
                #region Functional Processing
                arrQueries = new System.Collections.Generic.List<string>();

                oDatasetParameters = new DataSet();
                if (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Add)
                {
                    // Drawing the id first matters because the registration link below embeds it.
                    iVendorRegisterIndexId = oMaster.GetNextId(CEnumerator.Masters.Identifiers.VENDOR_REGISTER_INDEX);

                }
                else if (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Edit)
                {
                    iVendorRegisterIndexId = oVendorRegisterIndex.VENDOR_REGISTER_INDEX_ID;
                }
                // For Add or Edit with a positive TEMPLATE_ID, TEMPLATE_ID goes into the same
                // dataset used for the insert or SET, so it is stored along with the other fields.
                if (oVendorRegisterIndex.TEMPLATE_ID > 0 && (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Add || oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Edit))
                {
                    CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.TEMPLATE_ID.ToString(),
                      CEnumerator.DBManager.DataTypes.Int, oVendorRegisterIndex.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // A separate dataset serves as the lookup condition, keeping
                    // oDatasetParameters for the write.
                    dsTracker = new DataSet();

                    CSQLManager.MakeParm(ref dsTracker, CEnumerator.VendorManagement.Parameters.TEMPLATE_ID.ToString(),
                      CEnumerator.DBManager.DataTypes.Int, oVendorRegisterIndex.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Reads FILE_ID from TEMPLATE_HEADER for the template. A failed lookup returns
                    // Failure before anything is written.
                    if (oDBManager.GetFieldValue<int>(CEnumerator.Logistics.Table.TEMPLATE_HEADER.ToString(), CEnumerator.Logistics.Parameters.FILE_ID.ToString(), ref templateFileId, dsTracker) == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                    if (templateFileId > 0)
                    {
                        encryptedToken = string.Empty;
                        // The token is a JSON object keyed by the enum member names. For example,
                        // file 12 and index 40 give
                        // {"FileId":"12","VendorRegistrationIndexId":"40"}.
                        encryptedToken = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>()
                            {
                            { CEnumerator.Logistics.Parameters.FileId.ToString(), templateFileId.ToString() },
                            { CEnumerator.VendorManagement.Parameters.VendorRegistrationIndexId.ToString(), iVendorRegisterIndexId.ToString() },
                            });
                        CCryptography oCrypto = new CCryptography(ref moBaton);

                        // The token is encrypted, then URL-encoded, so the ciphertext can stand as
                        // the UIFilters query value of the relative registration path.
                        encryptedToken = oCrypto.EncryptString(encryptedToken);
                        encryptedToken = "VendorManagement/VendorRegistration/DisplayVendorRegistrationUI?UIFilters=" + System.Web.HttpUtility.UrlEncode(encryptedToken);
                        CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.REGISTER_URL.ToString(), CEnumerator.DBManager.DataTypes.String, encryptedToken, CEnumerator.DBManager.DBOperators.Equal);
                        // Also written back onto the request object so the caller can read the
                        // link.
                        oVendorRegisterIndex.REGISTER_URL = encryptedToken;
                    }
                }
                if (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Add)
                {
                    // The insert carries the new id, name and remarks, plus TEMPLATE_ID and
                    // REGISTER_URL when the template block added them.
                    CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.VENDOR_REGISTER_INDEX_ID.ToString(),
                    CEnumerator.DBManager.DataTypes.Int, iVendorRegisterIndexId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.REGISTER_NAME.ToString(),
                      CEnumerator.DBManager.DataTypes.String, oVendorRegisterIndex.REGISTER_NAME, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.REMARKS.ToString(),
                      CEnumerator.DBManager.DataTypes.String, oVendorRegisterIndex.REMARKS, CEnumerator.DBManager.DBOperators.Equal);

                    // The statement is built from the table name and the whole accumulated
                    // parameter set.
                    arrQueries.Add(CSQLManager.GetSQL(CEnumerator.VendorManagement.Table.VENDOR_REGISTER_INDEX.ToString(), oDatasetParameters));
                }
                else if (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Edit)
                {
                    // On Edit, only non-null name and remarks are added, so a null leaves that
                    // column out of the SET. An empty string is non-null and is included.
                    if (oVendorRegisterIndex.REMARKS != null)
                    {
                        CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.REMARKS.ToString(),
                        CEnumerator.DBManager.DataTypes.String, oVendorRegisterIndex.REMARKS, CEnumerator.DBManager.DBOperators.Equal);

                    }
                    if (oVendorRegisterIndex.REGISTER_NAME != null)
                    {
                        CSQLManager.MakeParm(ref oDatasetParameters, CEnumerator.VendorManagement.Parameters.REGISTER_NAME.ToString(),
                        CEnumerator.DBManager.DataTypes.String, oVendorRegisterIndex.REGISTER_NAME, CEnumerator.DBManager.DBOperators.Equal);
                    }

                    // Rows exist only if a template, name or remarks was supplied. Otherwise no
                    // update is queued and the method still reports Success.
                    if (oDatasetParameters != null && oDatasetParameters.Tables.Count > 0 && oDatasetParameters.Tables[0].Rows.Count > 0)
                    {
                        arrParameters = new List<string>();

                        // The SET statement comes first and the index id second, matching the
                        // positional parameters of the UpdateVendorRegisterIndex template.
                        arrParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDatasetParameters));
                        arrParameters.Add(iVendorRegisterIndexId.ToString());
                        arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOGISTICS, CEnumerator.VendorManagement.DBQueries.UpdateVendorRegisterIndex, arrParameters));
                    }
                }
                else if (oVendorRegisterIndex.OPERATION_ID == (int)CEnumerator.VendorManagement.VendorRegisterIndexOperation.Delete)
                {
                    // Parsing an int's own string always succeeds, so this simply copies the
                    // supplied id.
                    int.TryParse(oVendorRegisterIndex.VENDOR_REGISTER_INDEX_ID.ToString(), out iVendorRegisterIndexId);
                    arrParameters = new List<string>();
                    arrParameters.Add(iVendorRegisterIndexId.ToString());
                    // The delete statement takes the index id as its only positional parameter.
                    arrQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOGISTICS, CEnumerator.VendorManagement.DBQueries.DeleteVendorRegisterIndex, arrParameters));
                }
                // An operation id that matches none of Add, Edit or Delete leaves the list empty
                // and reaches Success without any database work.
                if (arrQueries != null && arrQueries.Count > 0)
                {
                    // All queued statements go to the database in a single ExecuteSQL call.
                    if (oDBManager.ExecuteSQL(arrQueries) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        return eReturnCode;
                    }
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }




                #endregion
            }
            catch (Exception oGenericException)
            {
                // Log Trace
                oTrace = new System.Collections.Generic.List<string>();
                oTrace.Add(oGenericException.Message);

                // The exception message is passed as the trace argument, and Failure is returned.
                moBaton.Messages.Add(
                        // Message
                CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 1, oTrace),
                        // Code File
                "CVendorManagement.cs/ManageVendorRegisterIndex",
                        // Customer ID
                1);

                return eReturnCode;  // failure
            }
            finally
            {
                // Runs on every exit, including the validation and lookup returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Cease);
                oDiagnostics = null;
                oDBManager = null;
                arrQueries = null;
                oTrace = null;
                arrParameters = null;
                oMaster = null;
                dsTracker = null;
                oDatasetParameters = null;

            }
            return eReturnCode;  // Function success
        }
        #endregion
    }
}
