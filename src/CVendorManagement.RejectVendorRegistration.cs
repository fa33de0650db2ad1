/*
 * Rejects a vendor registration and reads a registration's details, both through the shared
 * moBaton, which collects messages and the user context. RejectVendorRegistration validates the
 * request, confirms the registration row exists, updates its header to the rejected status, queues
 * a notification mail on a background task and logs the operation. GetVendorRegistrationDetails
 * reads the registration id and the wanted property codes from a generic request, builds one
 * labelled query per section and runs them together. Both methods open and close a diagnosis
 * bracket, and every exit path, early returns included, passes through their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Returns SUCCESS only when the header update runs; every other path, including a failed
        /// update with no message of its own, leaves the initial INTERNALERROR.
        /// </summary>
        public CEnumerator.ReturnCode RejectVendorRegistration(Wrench_DataContract.VendorManagement.RejectVendorRegistration oRejectVendorRegistration)
        {
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.INTERNALERROR;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oUpdateParm = null;
            CTools oTools = null;
            List<string> msg = null;
            try
            {
                //Diagnosis call
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NONDBIN);

                //Null check
                if (null == oRejectVendorRegistration)
                {
                    // A null request is reported with message 2 of the vendor module before any
                    // database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 2, null, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
                    return oReturn;
                }

                //Validations
                if (CEnumerator.ReturnCode.INTERNALERROR == ValidateRejectVendorRegistration(oRejectVendorRegistration))
                    return oReturn;

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // Check if vendor details exist
                List<string> moParameters = new List<string>();
                // The registration id is the only parameter of the existence check.
                moParameters.Add(oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                string strGetData = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.GET_VENDOR_REGISTRATION_BY_ID);
                List<SQL> oListSql = new List<SQL>
                    {
                        new SQL { Query = strGetData, Parameter = moParameters }
                    };
                DataSet oDsVendorRegistrationDetails = new DataSet();
                // GetData is called with a list of SQL objects and false, and returns a DataSet
                // that can be null.
                oDsVendorRegistrationDetails = oDBManager.GetData(oListSql, false);

                // A null result, no table or no row all mean the registration is missing and give
                // message 64; the first row is read again later for the organisation name.
                if (null == oDsVendorRegistrationDetails || oDsVendorRegistrationDetails.Tables.Count < 1 || oDsVendorRegistrationDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 64, null, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
                    return oReturn;
                }

                oTools = new CTools(ref moBaton);
                // oUpdateParm starts as null and is passed by ref on each call, so every MakeParm
                // call builds on the same set of column values.
                CSQLManager.MakeParm(ref oUpdateParm, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oRejectVendorRegistration.vendorRegistrationHeader.REMARKS);
                // The status is stored as the integer value of the REJECTED enum member, sent as
                // text.
                CSQLManager.MakeParm(ref oUpdateParm, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.VendorManagement.Status.REJECTED).ToString());
                // The rejecting user and the last editor are both the current user from the baton.
                CSQLManager.MakeParm(ref oUpdateParm, "REJECTED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                // Both dates come from separate GetDate calls at day accuracy with format DATE_1.
                CSQLManager.MakeParm(ref oUpdateParm, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DATE_1));
                CSQLManager.MakeParm(ref oUpdateParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oUpdateParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.DAY, false, CEnumerator.Utilities.CustomDateFormat.DATE_1));

                // Turns the six column values, with the client's time zone, into one set statement
                // that becomes the first value of the update SQL.
                string strUpdateVendorManagementHeader = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oUpdateParm);

                List<string> parameterValues = new List<string>();

                // The set text is added first and the registration id second, in the order the
                // update template takes them.
                parameterValues.Add(strUpdateVendorManagementHeader);
                parameterValues.Add(oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                List<string> oListSQL = new List<string>();
                oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.UPDATE_VENDOR_REGISTRATION_HEADER, parameterValues));

                CDBManager oUpdateDBManager = new CDBManager(ref moBaton);
                // Mail, log and success happen only after the update reports SUCCESS; any other
                // result skips this block with no added message.
                if (CEnumerator.ReturnCode.SUCCESS == oUpdateDBManager.ExecuteSQL(oListSQL))
                {
                    CMail mailService = new CMail(ref moBaton);
                    Wrench_DataContract.Mail.MailList oMailList = new Wrench_DataContract.Mail.MailList();
                    Wrench_DataContract.Mail.MailRequest oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                    oMailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();

                    // One MailList entry holds a single header whose OBJECT_ID list holds just
                    // this registration id.
                    oMailList.PROCESS_ID = 1;

                    oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                    {
                        OBJECT_ID = new List<int> { oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value },
                        OPERATION_ID = (int)CEnumerator.Mail.MailOperationList.VendorRegistration,
                        SUB_OPERATION_ID = 5,
                        EXT_MAIL_TYPE = 1,
                        CONTENT_TYPE = 1,
                    };


                    oMailRequest.mailList.Add(oMailList);

                    DataSet oDsMailDetails = new DataSet();

                    // FrameMailStructure fills oDsMailDetails by ref; no mail is sent when it
                    // returns no table or no row.
                    mailService.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {

                        CBaton oMailBaton = new CBaton();
                        CUtility oUtility = new CUtility(ref moBaton);
                        // The task gets its own copy of the baton, so it does not share moBaton
                        // with the request that is finishing.
                        oMailBaton = oUtility.CopyBaton(moBaton);

                        CMail oMailThread = new CMail(ref oMailBaton);

                        // The task is started and not awaited, so the method goes on and returns
                        // without its result, and an exception inside it is not caught by the
                        // catch below.
                        new System.Threading.Tasks.Task(() => { oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ADD_MULTIPLE_USERS, ref oDsMailDetails, true, true); }).Start();
                    }

                    // Reads ORGANISATION_NAME from the row found by the existence check; a DBNull
                    // value gives an empty name in the text.
                    string strLogMessage = "Vendor registration of " + oDsVendorRegistrationDetails.Tables[0].Rows[0]["ORGANISATION_NAME"]?.ToString() + " rejected succesfully.";

                    // The operation log runs after the update, so an exception raised here lands
                    // in the catch and the method returns INTERNALERROR though the header is
                    // already rejected.
                    LogOperation(CEnumerator.VendorManagement.Operations.REJECT_VENDOR_REGISTRATION, oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value, strLogMessage, false, -1);

                    oReturn = CEnumerator.ReturnCode.SUCCESS;
                }

            }//try
            catch (Exception Ex)
            {
                msg = new List<string>();
                msg.Add(Ex.Message);
                // Any exception becomes message 1 with the exception text as its parameter, and
                // oReturn stays INTERNALERROR.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 1, msg, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
            }
            finally
            {
                // Closes the diagnosis opened at the start; this runs after the early returns too.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NONDBOUT);
                oDiag = null;
                oUpdateParm = null;
                msg = null;
                oTools = null;
            }
            return oReturn;
        }


        /// <summary>
        /// Returns the queried data with ProcessStatus SUCCESS, or null with ProcessStatus
        /// INTERNALERROR after adding a message.
        /// </summary>
        public DataResponse GetVendorRegistrationDetails(DataRequest oVendorRegistrationDetailsRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> msg = null;
            List<string> moParameterValues = null;
            Dictionary<string, string> oListSql = null;
            DataResponse oVendorRegistrationDetailsResponse = null;
            // Stays -1 unless a matching property is found, which the check below rejects.
            long oVendorRegistrationId = -1;
            List<long> oVendorRegistrationProperties = null;
            bool blnAll = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NONDBIN);

                if (null == oVendorRegistrationDetailsRequest || null == oVendorRegistrationDetailsRequest.objectProperties)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 2, null, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
                    // Unlike the reject method, the outcome is also written to ProcessStatus,
                    // since the return value alone is null.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INTERNALERROR;
                    return oVendorRegistrationDetailsResponse;
                }

                oVendorRegistrationProperties = new List<long>();
                // Scans all properties; when VENDOR_REGISTRATION_ID appears more than once, the
                // last match wins, and names are compared in upper case.
                for (int i = 0; i < oVendorRegistrationDetailsRequest.objectProperties.Count; i++)
                {
                    if (oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY is string && (oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY as string).ToUpper() == "VENDOR_REGISTRATION_ID"
                            && oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        oVendorRegistrationId = (long)oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY is string && (oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY as string).ToUpper() == "VENDOR_REGISTRATION_PROPERTIES"
                               && oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        // Each VENDOR_REGISTRATION_PROPERTIES entry adds one section code;
                        // repeated codes do not add repeated queries, since each section is
                        // checked once below.
                        oVendorRegistrationProperties.Add((long)oVendorRegistrationDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                }

                // An id of zero, a negative id or none at all is reported with the same message 2
                // as a null request.
                if (oVendorRegistrationId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 2, null, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INTERNALERROR;
                    return oVendorRegistrationDetailsResponse;
                }

                oListSql = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oVendorRegistrationDetailsResponse = new DataResponse();
                // No section codes means all four sections are read; for example, codes
                // [VENDOR_DETAILS] give one query, an empty list gives four.
                if (null == oVendorRegistrationProperties || oVendorRegistrationProperties.Count < 1)
                {
                    blnAll = true;
                }
                // Each section adds one entry under a fixed key, and each key is added at most
                // once per call, so the dictionary never meets a duplicate key.
                if (oVendorRegistrationProperties.Contains((long)CEnumerator.VendorManagement.VendorRegistrationProperties.VENDOR_DETAILS) || blnAll)           //Get vendor details
                {
                    // A fresh parameter list per section keeps each query bound to its own list
                    // holding only the id.
                    moParameterValues = new List<string>();
                    moParameterValues.Add(oVendorRegistrationId.ToString());
                    oListSql.Add("VENDOR_REGISTRATION_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.GET_VENDOR_REGISTRATION_DETAILS_BY_ID, moParameterValues));
                }

                if (oVendorRegistrationProperties.Contains((long)CEnumerator.VendorManagement.VendorRegistrationProperties.VENDOR_REGISTRATION_ATTACHMENTS) || blnAll)           //Get linked attachments              
                {
                    moParameterValues = new List<string>();
                    moParameterValues.Add(oVendorRegistrationId.ToString());
                    oListSql.Add("VENDOR_REGISTRATION_ATTACHMENT", CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.GET_VENDOR_REGISTRATION_ATTACHMENTS, moParameterValues));
                }

                if (oVendorRegistrationProperties.Contains((long)CEnumerator.VendorManagement.VendorRegistrationProperties.VENDOR_REGISTRATION_TEMPLATE) || blnAll)           //Get template properties               
                {
                    moParameterValues = new List<string>();
                    moParameterValues.Add(oVendorRegistrationId.ToString());
                    // This key is spelled VENDOR_REGISRATION_TEMPLATE_PROPERTIES; it is kept as it
                    // stands in this code.
                    oListSql.Add("VENDOR_REGISRATION_TEMPLATE_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.GET_VENDOR_REGISTRATION_TEMPLATE, moParameterValues));
                }

                if (oVendorRegistrationProperties.Contains((long)CEnumerator.VendorManagement.VendorRegistrationProperties.VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV) || blnAll)  //Get linked dropdown property values            
                {
                    moParameterValues = new List<string>();
                    moParameterValues.Add(oVendorRegistrationId.ToString());
                    oListSql.Add("VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV", CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MGMT, CEnumerator.VendorManagement.SqlIds.GET_VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV, moParameterValues));
                }

                // All chosen queries run in one GetData call, and its DataResponse is returned as
                // is.
                oVendorRegistrationDetailsResponse = oDBManager.GetData(oListSql);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;
                return oVendorRegistrationDetailsResponse;
            }
            catch (Exception Ex)
            {
                msg = new List<string>();
                msg.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MGMT, 1, msg, 1), CStrings.EMPTY_STRING, -1, -1, CStrings.EMPTY_STRING, 1, null, CEnumerator.MessageType.DIRECT, null, CEnumerator.ReturnCode.INTERNALERROR, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INTERNALERROR;
                // Callers get null on any exception, matching the early returns, with the
                // exception text in message 1.
                oVendorRegistrationDetailsResponse = null;
                return oVendorRegistrationDetailsResponse;
            }
            finally
            {
                // Runs after each return above, closing the diagnosis bracket whether the method
                // succeeds or fails.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NONDBOUT);
                oDiag = null;
                msg = null;
                moParameterValues = null;
                oListSql = null;
            }
        }
    }
}
