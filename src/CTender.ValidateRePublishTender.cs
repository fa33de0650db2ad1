/*
 * Checks whether an existing tender may be republished, adding a message to the shared moBaton for
 * each failed rule. It returns Success only when every check passes, and BizErr otherwise. It
 * loads the tender's status, bid submission date and order ID, then checks PUBLISHTENDER access on
 * that order's project. It then requires one of six statuses, a submission date not before today
 * and at least one vendor, and looks up each vendor's default user and external mail ID. Most
 * failures only clear bValidCheck so all reasons are gathered in one call, while null input, input
 * rejected by ValidateInputData, denied access, a zero admin count and exceptions end it early.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Project;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// Callers learn why validation failed from moBaton.Messages; the return code only says
        /// pass or fail.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRePublishTender(Tender oRePublishTender)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oToolBox = new CTools(ref moBaton);
            // Starts as BizErr so every early return and the catch block report failure without
            // setting it again.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.BizErr;
            List<string> slMessageArgs = null;
            CUtility oBizUtility = null;
            // -1 marks a value never read, but int.TryParse writes 0 when a column fails to parse,
            // so an unparsable status or order ID becomes 0, not -1.
            int iPrevStatus = -1;
            int iOrderID = -1, iTenderID = 0;
            int iVendorStatus = -1;
            int iDefaultUserID = -1;
            string sExtMailID = string.Empty;
            string sOriginCode = string.Empty;
            string sOriginName = string.Empty;
            List<string> slSQLParameter = null;
            List<SQL> loSqlPackage = null;
            DataSet loDs = null;
            DataSet loDsVendorDet = null;
            Boolean bValidCheck = true;
            // Stays MinValue when no tender row is found; DateTime.TryParse also gives MinValue on
            // a parse failure.
            DateTime dtSubmissionDate = DateTime.MinValue;
            string sSQLId = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                oDBManager = new CDBManager(ref moBaton);
                oBizUtility = new CUtility(ref moBaton);

                if (oRePublishTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgInvalidInput, null), System.Reflection.MethodInfo.GetCurrentMethod().Name);

                    return iRetVal;
                }

                if (oBizUtility.ValidateInputData(oRePublishTender) == CEnumerator.ReturnCode.BizErr)
                {
                    return iRetVal;
                }
                // A null TENDER_ID leaves iTenderID at 0, and that 0 is still passed to every
                // query below.
                if (oRePublishTender.tenderDetails.TENDER_ID != null)
                {
                    iTenderID = (int)oRePublishTender.tenderDetails.TENDER_ID;
                }
                #region Get Details of Publish Tender

                slSQLParameter = new List<string>();
                slSQLParameter.Add(iTenderID.ToString());
                loSqlPackage = new List<SQL>();
                // Here the value travels in the package's Parameter list, whereas the admin user
                // check below hands it straight to GetSQL.
                loSqlPackage.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.SqlSelGetPublishTender), Parameter = slSQLParameter });

                loDs = new DataSet();
                loDs = oDBManager.GetData(loSqlPackage);

                // Only the first row is read; with no table or row the status and order ID stay
                // -1, and that order ID still goes into the security check.
                if (loDs != null && loDs.Tables.Count > 0)
                {
                    if (loDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDs.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iPrevStatus);
                        DateTime.TryParse(loDs.Tables[0].Rows[0]["BID_SUBMISSION_DATE"].ToString(), out dtSubmissionDate);
                        int.TryParse(loDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    }
                }
                CSecurity oSec = new CSecurity(ref moBaton);

                // Access is checked on the project of the order that the tender row names; on
                // denial this method returns BizErr without adding a message of its own.
                if (oSec.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, iOrderID,
                                                                    CEnumerator.Project.Security.PUBLISHTENDER,
                                                                    moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                {
                    return iRetVal;
                }
                #endregion Get Details of Publish Tender

                #region Validate Tender and Validate Tender Vendors

                {
                    //Only published tender validations shd be called
                    if (iPrevStatus == (int)CEnumerator.TenderStatus.BID_OPENED || iPrevStatus == (int)CEnumerator.TenderStatus.BID_REOPENED || iPrevStatus == (int)CEnumerator.TenderStatus.BID_SUBMISSION || iPrevStatus == (int)CEnumerator.TenderStatus.BID_VALIDITY || iPrevStatus == (int)CEnumerator.TenderStatus.BID_BUDGETED || iPrevStatus == (int)CEnumerator.TenderStatus.BID_AWARDED)
                    {
                        
                        // Today's date is taken at date accuracy, formatted as DD_MM_YYYY and
                        // converted back. A submission date on any earlier day fails, while one
                        // falling on today passes.
                        if (dtSubmissionDate < Convert.ToDateTime(oToolBox.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgRePublishTenderSubmissionDateCheck, null), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                            bValidCheck = false;
                        }
                        // The vendor count is checked only for the six allowed statuses; with an
                        // empty list the vendor loop below also does nothing.
                        if (oRePublishTender != null && oRePublishTender.tenderVendor.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgCheckForVendorCount, null), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                            bValidCheck = false;
                        }
                    }
                    else
                    {
                        // Any other status, including -1 when no tender row was found, is reported
                        // with the text from GetTenderStatusDescription.
                        slSQLParameter = new List<string>();
                        slSQLParameter.Add(GetTenderStatusDescription(iPrevStatus));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgCheckForPublishTenderStatus, slSQLParameter), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                        bValidCheck = false;
                    }

                    #region Check Admin User Rowcount
                    oDBManager = new CDBManager(ref moBaton);
                    oToolBox = new CTools(ref moBaton);

                    DataSet loDsAdminUser = new System.Data.DataSet();

                    slSQLParameter = new List<string>();
                    slSQLParameter.Add(iTenderID.ToString());

                    // The tender ID is bound by GetSQL itself here, so the resulting text is sent
                    // with no Parameter list.
                    sSQLId = CSQLManager.GetSQL(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.SqlCheckAdminUser, slSQLParameter);

                    loSqlPackage = new List<SQL>();
                    loSqlPackage.Add(new SQL { Query = sSQLId });

                    loDsAdminUser = new DataSet();
                    loDsAdminUser = oDBManager.GetData(loSqlPackage);

                    // Stops only when a row exists and its COUNT column reads exactly "0"; an
                    // empty result lets validation go on. Messages already added stay in moBaton,
                    // but the vendor checks are skipped and BizErr is returned.
                    if(loDsAdminUser != null && loDsAdminUser.Tables.Count>0 && loDsAdminUser.Tables[0].Rows.Count>0 && loDsAdminUser.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgDefaultUserCheck, null), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                        return iRetVal;
                    }
                    #endregion Check Admin User Rowcount

                    // Every vendor is checked even after a failure, so one call can report
                    // problems for several vendors.
                    for (int iCtr = 0; iCtr < oRePublishTender.tenderVendor.Count; iCtr++)
                    {
                        slSQLParameter = new List<string>();
                        // .Value on a null ORIGIN_ID throws, which the catch block turns into the
                        // breaking-error message and BizErr.
                        slSQLParameter.Add((oRePublishTender.tenderVendor[iCtr].ORIGIN_ID).Value.ToString());
                        slSQLParameter.Add(iTenderID.ToString());

                        loSqlPackage = new List<SQL>();
                        loSqlPackage.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.SqlSelGetVendorDet), Parameter = slSQLParameter });

                        loDsVendorDet = new DataSet();
                        loDsVendorDet = oDBManager.GetData(loSqlPackage);

                        iVendorStatus = -1;
                        iDefaultUserID = -1;
                        sExtMailID = string.Empty;
                        sOriginCode = string.Empty;
                        sOriginName = string.Empty;

                        // When the query returns no table at all, neither check below runs and the
                        // vendor passes.
                        if (loDsVendorDet != null && loDsVendorDet.Tables.Count > 0)
                        {
                            if (loDsVendorDet.Tables[0].Rows.Count > 0)
                            {
                                // iVendorStatus, iDefaultUserID, sExtMailID and the origin fields
                                // are reset per vendor, so when a vendor's query returns no
                                // row the default user check below fails for that vendor.
                                int.TryParse(loDsVendorDet.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out iVendorStatus);
                                int.TryParse(loDsVendorDet.Tables[0].Rows[0]["DEFAULT_USER_ID"].ToString(), out iDefaultUserID);

                                sExtMailID = loDsVendorDet.Tables[0].Rows[0]["EXT_MAIL_ID"].ToString();
                                sOriginCode = loDsVendorDet.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                                sOriginName = loDsVendorDet.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();
                            }

                            // A missing, unparsable, zero or negative DEFAULT_USER_ID fails the
                            // vendor. The argument joins code and name, so code V01 and name North
                            // give "V01(North)".
                            if(iDefaultUserID <= 0)
                            {                                
                                slSQLParameter = new List<string>();
                                slSQLParameter.Add(sOriginCode + "(" + sOriginName + ")");

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgCheckForAdminUser, slSQLParameter), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                                bValidCheck = false;
                                // Skips the mail check, so a vendor gets at most one message per
                                // call.
                                continue;
                            }

                            // DBNull turns into an empty string through ToString, so a null
                            // EXT_MAIL_ID fails here as well.
                            if (sExtMailID.Length == 0)
                            {
                                slSQLParameter = new List<string>();
                                slSQLParameter.Add(sOriginCode + "(" + sOriginName + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgCheckForExternalMailID, slSQLParameter), System.Reflection.MethodInfo.GetCurrentMethod().Name);
                                bValidCheck = false;
                                continue;
                            }
                        }
                    }

                    // Success is set only here, after every vendor has been checked and no rule
                    // has cleared bValidCheck.
                    if(bValidCheck)
                        iRetVal = CEnumerator.ReturnCode.Success;
                }
                #endregion  Validate Tender and Validate Tender Vendors
            }
            catch (Exception ex)
            {
                // Any exception thrown above lands here; iRetVal stays BizErr and the exception
                // text becomes the message argument.
                slMessageArgs = new List<string>();
                slMessageArgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTENDER, (int)CEnumerator.CTender.MsgBizBreakingError, slMessageArgs), System.Reflection.MethodInfo.GetCurrentMethod().Name);
            }
            finally
            {
                // Runs on every path, the early returns included, so each BeginMethod diagnosis is
                // paired with EndMethod.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                slMessageArgs = null;
            }

            return iRetVal;
        }
    }
}
