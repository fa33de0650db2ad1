/*
 * Serves vendor registration data through one shared baton. Two list queries turn a request's
 * filter criteria and column names into a single SELECT sent through CDBManager. A manage call
 * first checks that the request comes from an admin, then runs an update or an insert for the
 * notification pool. An OTP call finds or creates a vendor registration for an authentication id,
 * generates a code and mails it in the background. Every method reports problems only as messages
 * on moBaton, and the list queries also set its ProcessStatus. Exceptions are caught and turned
 * into message 1 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Mail;
using MailRequest = Wrench_DataContract.Mail.MailRequest;
using VendorRegistration = Wrench_DataContract.VendorManagement.VendorRegistration;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Returns null rather than an empty response when the request or its objectProperties is
        /// missing, and when an exception is thrown before the response object is created. Callers
        /// must therefore check moBaton.Messages.ProcessStatus as well as the return value.
        /// </summary>
        public DataResponse GetVendorRegistrationList(DataRequest oGetVendorRegistrationList)
        {
            CDiagnostics ofDiagnostics = new CDiagnostics(ref moBaton);
            CUtility ofUtility = null;
            List<string> olParm = null;
            List<string> olSQLParameters = null;
            Dictionary<string, string> odicSQLBatchList = null;
            DataResponse oDataResponse = null;
            string msSQL = string.Empty;
            string msFilterCondition = string.Empty;
            string msFilterFields = string.Empty;

            try
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Method);
                //Validate Input
                if (oGetVendorRegistrationList == null || oGetVendorRegistrationList.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    // ProcessStatus is set along with the message because this method returns a
                    // DataResponse, not a ReturnCode, so the status is the only failure signal.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oDataResponse;
                }

                ofUtility = new CUtility(ref moBaton);

                if (oGetVendorRegistrationList.filterCriteria != null && oGetVendorRegistrationList.filterCriteria.Count > 0)
                {
                    msFilterCondition = ofUtility.MakeFilterCondition(oGetVendorRegistrationList.filterCriteria);
                    //Adding AND to the condition as it has been missed in MakeFilterCondition
                    if (msFilterCondition.Length > 0)
                    {
                        // The parentheses keep any OR inside the criteria grouped under the AND.
                        // For example, X = 1 becomes " AND ( X = 1 )".
                        msFilterCondition = " AND " + "( " + msFilterCondition + " )";
                    }
                }

                if (oGetVendorRegistrationList.filterProperties != null && oGetVendorRegistrationList.filterProperties.Count > 0)
                {
                    // Each non-null column name may hold only letters, digits, underscores and
                    // dots, because the names are joined straight into the SELECT list.
                    // A.VENDOR_NAME passes, but VENDOR NAME fails at the space; the
                    // ArgumentException then ends in the catch block with message 1 and a null
                    // response. Null entries skip this check.
                    if (oGetVendorRegistrationList.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    {
                        throw new ArgumentException("Invalid filter property name.");
                    }
                    // The joined names, such as "A,B", are later handed to FilterFields to narrow
                    // the columns the query returns.
                    msFilterFields = String.Join(",", oGetVendorRegistrationList.filterProperties);
                }

                odicSQLBatchList = new Dictionary<string, string>();
                var oDBManager = new CDBManager(ref moBaton);
                oDataResponse = new DataResponse();

                // Both branches pass exactly one SQL parameter: the wrapped condition, or an empty
                // string when there is none. They differ only in whether FilterFields narrows the
                // column list.
                if (msFilterFields.Length > 0)
                {
                    olSQLParameters = new List<string>();

                    if (msFilterCondition.Length > 0)
                    {
                        olSQLParameters.Add(msFilterCondition);
                    }
                    else
                    {
                        olSQLParameters.Add(string.Empty);
                    }

                    odicSQLBatchList.Add("VENDOR_REGISTRATION_LIST", CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, CSQLManager.SQL.SELECT_VENDOR_REGISTRATION_LIST, olSQLParameters), msFilterFields));
                }
                else
                {
                    olSQLParameters = new List<string>();
                    if (msFilterCondition.Length > 0)
                    {
                        olSQLParameters.Add(msFilterCondition);
                    }
                    else
                    {
                        olSQLParameters.Add(string.Empty);
                    }
                    odicSQLBatchList.Add("VENDOR_REGISTRATION_LIST", CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, CSQLManager.SQL.SELECT_VENDOR_REGISTRATION_LIST, olSQLParameters));
                }

                // The dictionary holds one query, so the response carries a single result under
                // the VENDOR_REGISTRATION_LIST key. Success is set whenever GetData returns
                // without throwing, even if it finds no rows.
                oDataResponse = oDBManager.GetData(odicSQLBatchList);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception oException)
            {
                olParm = new List<string>();
                olParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 1, olParm), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so this
                // Return diagnosis always pairs with the Method mark made on entry.
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                ofDiagnostics = null;
                olParm = null;
                olSQLParameters = null;
                odicSQLBatchList = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Gatekeeper for ManageVendorRegistrationNotificationPool. It returns SUCCESSFUL only when
        /// the request is non-null, passes ValidateInputData and comes from an admin login, and,
        /// for OPERATION_ID 0, when the logged-in user also exists.
        /// </summary>
        private ReturnCode ValidateManageVendorRegistrationNotificationPool(VendorRegistrationNotificationPool oManageVendorRegistrationNotificationPool)
        {
            ReturnCode oReturnCode = ReturnCode.FAILURE;
            CDiagnostics ofDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager ofDBManager = null;
            DataSet ofRefDataSet = null;
            string msSQL = string.Empty;
            List<string> olParm = null;

            try
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Method);
                ofDBManager = new CDBManager(ref moBaton);
                CTools ofTools = new CTools(ref moBaton);

                //Validate Input
                if (oManageVendorRegistrationNotificationPool == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    return oReturnCode;
                }
                CUtility ofUtility = new CUtility(ref moBaton);
                
                // This method adds no message of its own when ValidateInputData fails.
                if ((ReturnCode.FAILURE == ofUtility.ValidateInputData<VendorRegistrationNotificationPool>(oManageVendorRegistrationNotificationPool)))
                {
                    return oReturnCode;
                }

                // A non-admin login fails here, again without a message added by this method.
                if (ofTools.IsAdminUser(moBaton.msLoginName) == false)
                {
                    return oReturnCode;
                }

                ofDBManager = new CDBManager(ref moBaton);

                // When OPERATION_ID is 0, the logged-in user from moBaton.iUserId must have a row
                // in USER_MSTR. A count below 1 fails with message 59.
                if (oManageVendorRegistrationNotificationPool.OPERATION_ID == 0)
                {
                    ofRefDataSet = new DataSet();
                    CSQLManager.MakeParm(ref ofRefDataSet, "USER_ID", DataTypes.INT, moBaton.iUserId.ToString(), DBOperators.EQUAL);
                    if (ofDBManager.GetRowCount("USER_MSTR", "USER_ID", ofRefDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 59), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                        return oReturnCode;
                    }
                }

                oReturnCode = ReturnCode.SUCCESSFUL;
            }
            catch (Exception oException)
            {
                olParm = new List<string>();
                olParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 1, olParm), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
            }
            finally
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                ofDiagnostics = null;
                ofDBManager = null;
                olParm = null;
                ofRefDataSet = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Runs at most one statement. When OPERATION_ID is Update, it runs a refresh update keyed
        /// on USER_ID. When it is Add, it runs a statement built from USER_ID and IS_ACTIVE for the
        /// notification pool table.
        /// </summary>
        public ReturnCode ManageVendorRegistrationNotificationPool(VendorRegistrationNotificationPool oManageVendorRegistrationNotificationPool)
        {
            ReturnCode oReturnCode = ReturnCode.FAILURE;
            CDiagnostics ofDiagnostics = new CDiagnostics(ref moBaton);
            DataSet ofRefDataSet = null;
            string msSQL = string.Empty;
            List<string> olParm = null;
            List<string> oSQLParameterList = null;
            List<string> oSQLBatchList = null;

            try
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Method);
                
                //Validate Input
                if (oManageVendorRegistrationNotificationPool == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    return oReturnCode;
                }

                // The validator repeats the null check and adds the input, admin and user checks,
                // so nothing is written for a request that fails any of them.
                if ((ReturnCode.FAILURE == ValidateManageVendorRegistrationNotificationPool(oManageVendorRegistrationNotificationPool)))
                {
                    return oReturnCode;
                }

                oSQLBatchList = new List<string>();

                if (oManageVendorRegistrationNotificationPool.OPERATION_ID == (int)MetaOperations.Update)
                {
                    
                    oSQLParameterList = new List<string>();
                    // USER_ID is nullable. Its .Value throws when it is missing, which lands in
                    // the catch block as message 1 and returns FAILURE.
                    oSQLParameterList.Add(oManageVendorRegistrationNotificationPool.USER_ID.Value.ToString());
                    oSQLBatchList.Add(CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, CSQLManager.SQL.UPDATE_VENDOR_REGISTRATION_NOTIFICATION_POOL_REFRESH, oSQLParameterList));
                }

                if (oManageVendorRegistrationNotificationPool.OPERATION_ID == (int)MetaOperations.Add)
                {
                    ofRefDataSet = new DataSet();
                    CSQLManager.MakeParm(ref ofRefDataSet, "USER_ID", DataTypes.INT, oManageVendorRegistrationNotificationPool.USER_ID.Value.ToString(), DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref ofRefDataSet, "IS_ACTIVE", DataTypes.INT, oManageVendorRegistrationNotificationPool.IS_ACTIVE.ToString(), DBOperators.EQUAL);
                    // GetSQL builds the statement from the table name and the parameter rows
                    // collected in ofRefDataSet.
                    oSQLBatchList.Add(CSQLManager.GetSQL(SQLTABLE.VENDOR_REGISTRATION_NOTIFICATION_POOL, ofRefDataSet));
                }

                // For an OPERATION_ID that is neither Update nor Add, the batch reaches ExecuteSQL
                // empty. The outcome then depends on how ExecuteSQL treats an empty list.
                CDBManager ofDBManager = new CDBManager(ref moBaton);
                if (ofDBManager.ExecuteSQL(oSQLBatchList) == ReturnCode.FAILURE)
                {
                    return oReturnCode;
                }
                
                oReturnCode = ReturnCode.SUCCESSFUL;
            
            }
            catch (Exception oException)
            {
                olParm = new List<string>();
                olParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 1, olParm), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
            }
            finally
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                ofDiagnostics = null;
                olParm = null;
                oSQLParameterList = null;
                ofRefDataSet = null;
                oSQLBatchList = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Follows the same flow as GetVendorRegistrationList, but against the notification pool
        /// query. A null request or objectProperties returns null with ProcessStatus Failure,
        /// filter criteria become a wrapped AND clause, and validated column names narrow the
        /// SELECT.
        /// </summary>
        public DataResponse GetVendorRegistrationNotificationPool(DataRequest oGetVendorRegistrationNotificationPoolRequest)
        {
            CDiagnostics ofDiagnostics = new CDiagnostics(ref moBaton);
            CUtility ofUtility = null;
            List<string> olParm = null;
            List<string> olSQLParameters = null;
            Dictionary<string, string> odicSQLBatchList = null;
            DataResponse oDataResponse = null;
            string msSQL = string.Empty;
            string msFilterCondition = string.Empty;
            string msFilterFields = string.Empty;

            try
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Method);
                //Validate Input
                if (oGetVendorRegistrationNotificationPoolRequest == null || oGetVendorRegistrationNotificationPoolRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                    return oDataResponse;
                }

                ofUtility = new CUtility(ref moBaton);

                if (oGetVendorRegistrationNotificationPoolRequest.filterCriteria != null && oGetVendorRegistrationNotificationPoolRequest.filterCriteria.Count > 0)
                {
                    msFilterCondition = ofUtility.MakeFilterCondition(oGetVendorRegistrationNotificationPoolRequest.filterCriteria);
                    //Adding AND to the condition as it has been missed in MakeFilterCondition
                    if (msFilterCondition.Length > 0)
                    {
                        msFilterCondition = " AND " + "( " + msFilterCondition + " )";
                    }
                }
                
                if (oGetVendorRegistrationNotificationPoolRequest.filterProperties != null && oGetVendorRegistrationNotificationPoolRequest.filterProperties.Count > 0)
                {
                    // Applies the same rule as the registration list: only letters, digits,
                    // underscores and dots. Otherwise the ArgumentException goes to the catch
                    // block and the method returns null.
                    if (oGetVendorRegistrationNotificationPoolRequest.filterProperties.Any(p => p != null && !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    {
                        throw new ArgumentException("Invalid filter property name.");
                    }
                    msFilterFields = String.Join(",", oGetVendorRegistrationNotificationPoolRequest.filterProperties);
                }

                odicSQLBatchList = new Dictionary<string, string>();
                var oDBManager = new CDBManager(ref moBaton);
                oDataResponse = new DataResponse();

                if (msFilterFields.Length > 0)
                {
                    olSQLParameters = new List<string>();

                    if (msFilterCondition.Length > 0)
                    {
                        olSQLParameters.Add(msFilterCondition);
                    }
                    else
                    {
                        olSQLParameters.Add(string.Empty);
                    }

                    odicSQLBatchList.Add("VENDOR_REGISTRATION_NOTIFICATION_POOL_LIST", CSQLManager.FilterFields(
                        CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, CSQLManager.SQL.SELECT_VENDOR_REGISTRATION_NOTIFICATION_POOL_LIST, olSQLParameters), msFilterFields));
                }
                else
                {
                    olSQLParameters = new List<string>();
                    if (msFilterCondition.Length > 0)
                    {
                        olSQLParameters.Add(msFilterCondition);
                    }
                    else
                    {
                        olSQLParameters.Add(string.Empty);
                    }
                    odicSQLBatchList.Add("VENDOR_REGISTRATION_NOTIFICATION_POOL_LIST", CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, CSQLManager.SQL.SELECT_VENDOR_REGISTRATION_NOTIFICATION_POOL_LIST, olSQLParameters));
                }

                // Success is set once GetData returns, whether or not any rows came back.
                oDataResponse = oDBManager.GetData(odicSQLBatchList);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (Exception oException)
            {
                olParm = new List<string>();
                olParm.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 1, olParm), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                ofDiagnostics = null;
                olParm = null;
                olSQLParameters = null;
                odicSQLBatchList = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Ties an OTP to a vendor registration for the given authentication id, creating the
        /// registration when none is found, and then mails the code. The caller's OBJECT_ID and
        /// OBJECT_TYPE are overwritten in place.
        /// </summary>
        public ReturnCode GenerateVendorRegistrationOTP(WrenchOTP oGenerateOTP)
        {
            ReturnCode oReturnCode = ReturnCode.FAILURE;
            CDiagnostics ofDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager ofDBManager = null;
            DataSet ofRefDataSet = null;
            string msSQL = string.Empty;
            List<string> olParm = null;
            CUtility ofUtility = null;
            CMail oMailThread;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = new DataSet();
            CBaton oBatonCopy;

            try
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Method);
                ofDBManager = new CDBManager(ref moBaton);
                ofUtility = new CUtility(ref moBaton);
                CTools ofTools = new CTools(ref moBaton);

                //Validate Input
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 2), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    return oReturnCode;
                }

                ofRefDataSet = new DataSet();
                // The lookup matches OTP rows on the supplied AUTHENTICATION_ID and the
                // vendor-registration verification type.
                CSQLManager.MakeParm(ref ofRefDataSet, "AUTHENTICATION_ID", DataTypes.UUID, oGenerateOTP.AUTHENTICATION_ID, DBOperators.EQUAL);
                CSQLManager.MakeParm(ref ofRefDataSet, "OBJECT_TYPE", DataTypes.UUID, ((int)Wrench_Shared.CEnumerator.EntityOTP.VENDOR_REG_VERIFICATION).ToString(), DBOperators.EQUAL);
                int iVendorRegistrationId = 0;
                // When no matching row exists, the id stays 0 and a new registration is created
                // below. When a row exists, its OBJECT_ID is reused, and a failure to read it
                // stops with message 64. For example, a request whose OTP row holds OBJECT_ID 12
                // reuses registration 12 instead of creating another.
                if (ofDBManager.GetRowCount("WRENCH_OTP", "OBJECT_ID", ofRefDataSet) > 0 && ofDBManager.GetFieldValue<int>("WRENCH_OTP", "OBJECT_ID", ref iVendorRegistrationId, ofRefDataSet) == ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 64), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
                    return oReturnCode;
                }
                
                if (iVendorRegistrationId < 1)
                {
                    //Add the Vendor Registration Request
                    VendorRegistration oVendorRegistration = new VendorRegistration();
                    oVendorRegistration.vendorAuthentication = new GuestAuthentication();
                    oVendorRegistration.vendorAuthentication.AUTHENTICATION_ID = oGenerateOTP.AUTHENTICATION_ID;

                    // The new instance shares moBaton by reference, so messages from
                    // CreateVendorRegistration land on the same baton the caller sees.
                    CVendorManagement ofVendorManagement = new CVendorManagement(ref moBaton);
                    if (ofVendorManagement.CreateVendorRegistration(oVendorRegistration) == ReturnCode.FAILURE)
                    {
                        return oReturnCode;
                    }
                    // The id is read from the header that the create call leaves on
                    // oVendorRegistration. If the header or its id is null, this throws and ends
                    // as message 1.
                    iVendorRegistrationId = oVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value;
                }

                // The OTP is bound to the registration id, not to the OBJECT_ID the caller sent,
                // before GenerateOTP runs.
                oGenerateOTP.OBJECT_ID = iVendorRegistrationId;
                oGenerateOTP.OBJECT_TYPE = (int)Wrench_Shared.CEnumerator.EntityOTP.VENDOR_REG_VERIFICATION;
                string msOTP = string.Empty;
                // No message is added when GenerateOTP fails; the method simply returns FAILURE.
                if (ofUtility.GenerateOTP(oGenerateOTP, ref msOTP) == ReturnCode.FAILURE)
                {
                    return oReturnCode;
                }

                //Send the OTP mail
                CMail ofMail = new CMail(ref moBaton);
                ofUtility = new CUtility(ref moBaton);
                oDsMailDetails = new DataSet();
                oMailList = new MailList();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                ((ProcessRequest)oMailList).PROCESS_ID = 1;
                // The header names the registration id as its only object, so the framed mail is
                // built for that one registration.
                oMailList.mailHeader = new MailHeader()
                {
                    OBJECT_ID = new List<int>() { oGenerateOTP.OBJECT_ID },
                    OPERATION_ID = 100,
                    SUB_OPERATION_ID = 1,
                    EXT_MAIL_TYPE = 1,
                    CONTENT_TYPE = 1
                };
                oMailRequest.mailList.Add(oMailList);
                ofMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                // When the mail framework produces no rows, nothing is sent, yet the method still
                // returns SUCCESSFUL because the OTP already exists.
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    // The mail task gets a copied baton so that it does not write into moBaton
                    // after this method has returned.
                    oBatonCopy = ofUtility.CopyBaton(moBaton);
                    oMailThread = new CMail(ref oBatonCopy);
                    // The task is not awaited, so SUCCESSFUL is returned before sending finishes.
                    // Send errors appear only on the copied baton, never on moBaton.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.SEND, ref oDsMailDetails, true, true);
                    });
                }
                
                oReturnCode = ReturnCode.SUCCESSFUL;
            }
            catch (Exception oException)
            {
                olParm = new List<string>();
                olParm.Add(oException.Message);
                // Any exception, including ones thrown by the registration or OTP steps, is
                // reduced to its message and reported as message 1 with FAILURE.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, 1, olParm), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.FAILURE, null);
            }
            finally
            {
                ofDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Return);
                ofDiagnostics = null;
                ofDBManager = null;
                olParm = null;
                ofUtility = null;
            }
            return oReturnCode;
        }

    }
}
