/*
 * Handles OTP-based password creation for vendor prequalification on the shared moBaton context.
 * GenerateVendorPrequalificationOTP loads the stored prequalification email for an object and
 * compares it with the supplied authentication id. If they match, it generates an OTP through
 * CUtility, frames a mail with CMail and starts a background task to send it.
 * CreateVendorPrequalificationPassword first runs the private validator, which checks the password
 * and the OTP. It then looks up the OTP record and, for a project-tank object, swaps in the linked
 * vendor and creates a guest password for it. Every method reports problems by adding a message to
 * moBaton and returning Failure, and each one catches exceptions and turns them into a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Mail;
using CDBManager = Wrench_Utilities.CDBManager;
using CMailBox = Wrench_Utilities.CMailBox;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using CTools = Wrench_Utilities.CTools;
using CValidate = Wrench_Utilities.CValidate;

namespace PelvaNix
{
    public partial class CVendorManagement
    {

        #region Methods
        /// <summary>
        /// Generates OTP for Authorization for Vendor Prequalification
        /// </summary>
        /// <param name="oWrenchOTP"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GenerateVendorPrequalificationOTP(WrenchOTP oWrenchOTP)
        {
            // Starts as Failure so every early return and the catch path report failure; only the
            // assignment after the mail step sets Success.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            // The diagnostics object records entry here and exit in the finally block, so the exit
            // trace runs even when an early return leaves the try.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            string sPassword = string.Empty;
            List<string> lstMessagePlaceholders = null;

            CUtility oUtility = null;

            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;

            #region Validate Mail ID
            List<string> lstMailParameters = null;
            DataSet oDsDBResult = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBMgr = new CDBManager(ref moBaton);

                oUtility = new CUtility(ref moBaton);

                CTools oTools = new CTools(ref moBaton);

                // Checked before any member of oWrenchOTP is read; a null request gets message 2
                // of the vendor module.
                if (oWrenchOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 2));
                    return oReturnCode;
                }

                lstMailParameters = new List<string>();
                oDsDBResult = new DataSet();
                // The SQL template is filled with two positional parameters: the object id as text
                // and an empty string in the second slot.
                lstMailParameters.Add(Convert.ToString(oWrenchOTP.OBJECT_ID));
                lstMailParameters.Add(string.Empty);

                // FilterFields is given the EMAIL field, and only that column of the first row is
                // read below.
                oDsDBResult = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CVendorManagement_SQLIndexes.SEL_VENDOR_PREQUAL_MAIL, lstMailParameters), PRO_VENDOR_PREQUALIFICATION.EMAIL), false);

                // A null dataset, a missing table or an empty table all mean no prequalification
                // record exists, and each is reported with message 34.
                if (oDsDBResult == null || oDsDBResult.Tables.Count < 1 || oDsDBResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 34));
                    return oReturnCode;
                }

                if (!oDsDBResult.Tables[0].Rows[0][PRO_VENDOR_PREQUALIFICATION.EMAIL].ToString().ToUpper().Equals(oWrenchOTP.AUTHENTICATION_ID.ToUpper()))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 49));
                    return oReturnCode;
                }

                // GenerateOTP writes the password through the ref argument. Its failure returns
                // Failure without adding a message in this method.
                if (CEnumerator.ReturnCode.Failure == oUtility.GenerateOTP(oWrenchOTP, ref sPassword))
                {
                    return oReturnCode;
                }

                CMail oMail = new CMail(ref moBaton);

                oMailList = new MailList();
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();

                // The request carries a single MailList whose header targets only this object id,
                // under the vendor-prequalification operation and the alert sub-operation.
                oMailList.PROCESS_ID = (int)CEnumerator.ProjectType.VendorPrequalification;
                oMailList.mailHeader = new MailHeader() { OBJECT_ID = new List<int>() { oWrenchOTP.OBJECT_ID }, OPERATION_ID = (int)CEnumerator.Operations.VendorPrequalification, SUB_OPERATION_ID = (int)CEnumerator.SubOp.Alert, EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailType.NoContext, CONTENT_TYPE = (int)CEnumerator.MailContentType.Internal };
                oMailRequest.mailList.Add(oMailList);
                oDsMailDetails = new DataSet();

                // FrameMailStructure fills oDsMailDetails by reference. If it yields no rows, no
                // mail is sent, but the method still returns Success.
                oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    oUtility = new CUtility(ref moBaton);
                    // The background sender is built on the baton returned by CopyBaton rather
                    // than on moBaton itself, so it does not share the caller's CMail instance.
                    CBaton oBaton = oUtility.CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref oBaton);
                    // The task is started and never awaited, so the method does not wait for the
                    // send, and the mail's outcome cannot change oReturnCode.
                    Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true));
                }
                #endregion

                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                lstMessagePlaceholders = new List<string>();
                lstMessagePlaceholders.Add(oExp.Message);
                // The exception text becomes the placeholder of message 1, and oReturnCode keeps
                // its initial Failure value.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 1, lstMessagePlaceholders));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                lstMessagePlaceholders = null;
                oUtility = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Validates password and OTP for Create Vendor Prequalification Password
        /// </summary>
        /// <param name="oCreatePassword"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateCreateVendorPrequalificationPassword(OTPAuthentication oCreatePassword)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lstMessagePlaceholders = null;
            CUtility oUtility = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;

            #region Wrapper
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oUtility = new CUtility(ref moBaton);

                #region Required Checks
                // Uses Project-module message numbers, unlike the OTP generator above, which uses
                // VendorManagement numbers.
                if (oCreatePassword == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2));
                    return oReturnCode;
                }

                // A null or empty password is rejected with message 205 before the OTP is checked,
                // so no OTP validation call is made for it.
                if (string.IsNullOrEmpty(oCreatePassword.PASSWORD))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 205));
                    return oReturnCode;
                }
                #endregion

                #region Validate OTP
                // The whole request object goes to ValidateOTP. A Failure result returns without
                // adding a message here.
                if (CEnumerator.ReturnCode.Failure == oUtility.ValidateOTP(oCreatePassword))
                {
                    return oReturnCode;
                }
                #endregion

                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                lstMessagePlaceholders = new List<string>();
                lstMessagePlaceholders.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, lstMessagePlaceholders));
                oReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                lstMessagePlaceholders = null;
            }
            #endregion
            return oReturnCode;
        }
        /// <summary>
        /// Creates password for Create Vendor Prequalification 
        /// </summary>
        /// <param name="oCreatePassword"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateVendorPrequalificationPassword(OTPAuthentication oCreatePassword)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lstMessagePlaceholders = null, lstParameters = null, lstQuery = null;
            CDBManager oDBManager = null;
            DataSet oDsDBResult = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<SQL> loSQLs = null;
            int iProjectId = -1;
            DataSet oDsDBResultVendor = null;

            #region Wrapper
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                #region Required Checks
                if (oCreatePassword == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2));
                    return oReturnCode;
                }
                #endregion

                #region Validation
                // Runs the password and OTP checks before any database lookup, so an invalid
                // request never reaches the vendor queries.
                if (CEnumerator.ReturnCode.Failure == ValidateCreateVendorPrequalificationPassword(oCreatePassword))
                {
                    return oReturnCode;
                }

                #region validate OTP exists

                // The parameters are added in order: authentication id first, then the OTP,
                // matching the positional slots of the due-date OTP query.
                lstParameters = new List<string>();
                lstParameters.Add(oCreatePassword.AUTHENTICATION_ID);
                lstParameters.Add(oCreatePassword.OTP);

                loSQLs = new List<SQL>();
                loSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CProject_SQLIndexes.SEL_DUE_DATE_OTP), Parameter = lstParameters });

                oDsDBResult = new DataSet();
                oDsDBResult = oDBManager.GetData(loSQLs, false);

                // The vendor and password steps run only when the lookup returns at least one row,
                // and only the first row is read.
                if (oDsDBResult != null && oDsDBResult.Tables.Count > 0 && oDsDBResult.Tables[0].Rows.Count > 0)
                {
                    // Only an OTP record whose object type is Project_Tank continues. Any other
                    // type is rejected with message 15.
                    if (Convert.ToInt32(oDsDBResult.Tables[0].Rows[0][PRJ_WORK_PACKAGE.OBJECT_TYPE]) == Convert.ToInt32(CEnumerator.Object.Project_Tank))
                    {
                        // int.TryParse sets iProjectId to 0 when the value does not parse, so the
                        // initial -1 is replaced either way before it reaches the vendor query.
                        int.TryParse(oDsDBResult.Tables[0].Rows[0][PRJ_WORK_PACKAGE.OBJECT_ID].ToString(), out iProjectId);

                        #region Find vendor id

                        lstParameters = new List<string>();
                        lstQuery = new List<string>();

                        oDsDBResultVendor = new DataSet();

                        lstParameters.Add(Convert.ToString(iProjectId));
                        // The project id fills the link query, which is narrowed through
                        // FilterFields to VENDOR_ID, the only column read afterwards.
                        lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CVendorManagement_SQLIndexes.SEL_PROJECT_VENDOR_LINK, lstParameters), PRJ_PROJECT_VENDOR_LINK.VENDOR_ID));

                        oDsDBResultVendor = oDBManager.GetData(lstQuery, false);

                        // A project with no linked vendor is reported with message 34, the same
                        // message used when no prequalification email is found.
                        if (oDsDBResultVendor == null || oDsDBResultVendor.Tables.Count < 1 || oDsDBResultVendor.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 34));
                            return oReturnCode;
                        }

                        // The caller's object is changed in place: its type and id are switched
                        // from the project to the first linked vendor, and that is the object
                        // CreateGuestPassword receives.
                        oCreatePassword.OBJECT_TYPE = Convert.ToInt32(CEnumerator.Object.Vendor);
                        oCreatePassword.OBJECT_ID = Convert.ToInt32(oDsDBResultVendor.Tables[0].Rows[0][PRJ_PROJECT_VENDOR_LINK.VENDOR_ID]);
                        #endregion
                        CUtility oUtility = new CUtility(ref moBaton);
                        // A failure from CreateGuestPassword returns Failure without adding a
                        // message in this method.
                        if (CEnumerator.ReturnCode.Failure == oUtility.CreateGuestPassword(oCreatePassword))
                        {
                            return oReturnCode;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, 15));
                        return oReturnCode;
                    }
                }
                #endregion
                #endregion
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                lstMessagePlaceholders = new List<string>();
                lstMessagePlaceholders.Add(oExp.Message);
                // Exceptions here are reported under the Project module's message 1, with the
                // exception text as the placeholder.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, lstMessagePlaceholders));
                oReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                lstMessagePlaceholders = null;
                oDBManager = null;
                lstQuery = null;
                lstParameters = null;
                oDsDBResult = null;
                oDsDBResultVendor = null;
            }
            #endregion
            return oReturnCode;
        }
        #endregion
    }
}
