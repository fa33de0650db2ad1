/*
 * Checks and carries out the submission of a vendor registration, and checks whether one may be
 * rejected. Each method runs inside a partial class that shares moBaton, and failures are reported
 * by adding coded VENDOR_RECRUITMENT messages to moBaton.Messages. The submit path calls its
 * validator first and then re-reads the registration header. It sets the status to PendingApproval
 * with editor and timestamps, starts a background notification mail unless the registration had
 * been Returned, and logs the operation. Each method returns (ReturnCode)(-1) on failure, and any
 * exception in its body becomes message 01 rather than propagating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Mail;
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
        #region PUBLIC METHODS
        /// <summary>
        /// Validates a request to submit vendor registration.
        /// </summary>
        /// <param name="oSubmitVendorRegistration">Request to validate.</param>
        public CEnumerator.ReturnCode ValidateSubmitVendorRegistration(VendorRegistration oSubmitVendorRegistration)
        {
            // Starts at (ReturnCode)(-1), a non-Success value, so every early return and the catch
            // path report failure; only the Open/Returned branch of the status switch sets
            // Success.
            CEnumerator.ReturnCode oReturnCode = (CEnumerator.ReturnCode)(-1);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            string lsSQL = string.Empty;
            List<string> loErrorDetails = null;
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            List<string> loParameter = null;
            DataSet odsResults = null;
            List<SQL> oLstSQL = null;
            int lnTemplateId = -1;
            int lnStatus = -1;


            try
            {
                #region FUNCTIONALITY

                // Entry trace; the matching exit trace sits in finally, so it is written even on
                // the early returns below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodEntry);

                oCDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // Only the request itself is null-checked. A null vendorRegistrationHeader, or a
                // VENDOR_REGISTRATION_ID with no value (Nullable.Value throws), raises an
                // exception that ends in the catch with message 01.
                if (oSubmitVendorRegistration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 02, null));
                    return oReturnCode;
                }

                // Queries 13, 12 and 49 each take only the registration ID and go to the database
                // in one GetData call. The result tables are read by position: table 0 is the
                // header row with TEMPLATE_ID and STATUS, table 1 must have rows, and table 2
                // carries a CNT value, so the order of these adds must match those indices.
                loParameter = new List<string> { oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 13);

                oLstSQL = new List<Wrench_DataContract.Utilities.SQL>()
                {
                    new Wrench_DataContract.Utilities.SQL{Query=lsSQL,Parameter=loParameter},
                };

                loParameter = new List<string> { oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 12);

                oLstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = lsSQL, Parameter = loParameter });

                loParameter = new List<string> { oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 49);

                oLstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = lsSQL, Parameter = loParameter });

                odsResults = new DataSet();

                odsResults = oCDBManager.GetData(oLstSQL);

                // Message 64 is added when there is no result, no header row, or no rows in table
                // 1; the conditions short-circuit left to right.
                if (odsResults == null|| odsResults.Tables.Count<1 || odsResults.Tables[0].Rows.Count < 1|| odsResults.Tables[1].Rows.Count<1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 64, null));
                    return oReturnCode;
                }

                // int.TryParse sets the out value to 0 on failure, so an empty or non-numeric
                // TEMPLATE_ID turns the initial -1 into 0. For example, TEMPLATE_ID "0" or ""
                // yields 0 and is rejected below with message 28.
                int.TryParse(odsResults.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(),out lnTemplateId);
                int.TryParse(odsResults.Tables[0].Rows[0]["STATUS"].ToString(), out lnStatus);

                // A positive CNT in table 2 blocks submission with message 33; this test runs
                // before the template and status checks, so it wins when several apply.
                if( odsResults.Tables[2].Rows.Count>0 && odsResults.Tables[2].Rows[0]["CNT"] != null && Convert.ToInt32(odsResults.Tables[2].Rows[0]["CNT"].ToString())>0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 33, null));
                    return oReturnCode;
                }

                // A registration needs a template ID above zero before its status is considered.
                if (lnTemplateId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 28, null));
                    return oReturnCode;
                }

                // Only registrations in Open or Returned status may be submitted; any other parsed
                // status, PendingApproval included, adds message 29.
                switch (lnStatus)
                {
                    case (int)CEnumerator.VendorManagement.Status.Open:
                    case (int)CEnumerator.VendorManagement.Status.Returned:
                        {
                            if (odsResults.Tables[1].Rows.Count==0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 30, null));
                                return oReturnCode;
                            }
                            else
                            {
                                // Success is reached only with a positive template, a zero or
                                // absent CNT, a header row, rows in table 1 and an Open or
                                // Returned status.
                                oReturnCode = CEnumerator.ReturnCode.Success;
                            }
                        }
                        break;
                    default:
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 29, null));
                            return oReturnCode;
                        }
                }

                #endregion
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the detail of message 01; oReturnCode keeps its
                // failure value.
                loErrorDetails = new List<string> { Ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 01, loErrorDetails));
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodExit);
                oDiagnostics = null;
                oCDBManager = null;
                loErrorDetails = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Submits a vendor registration request.
        /// </summary>
        /// <param name="oSubmitVendorRegistration">Vendor registration info.</param>
        public CEnumerator.ReturnCode SubmitVendorRegistration(VendorRegistration oSubmitVendorRegistration)
        {
            // Captured by the task lambda below, so the mail send runs on this instance after the
            // method returns.
            CMail oMailThread;
            CEnumerator.ReturnCode oReturnCode = (CEnumerator.ReturnCode)(-1);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsParameters = null;
            DataSet odsResults = null;
            CTools oTools = null;
            List<string> loErrorDetails = null;
            List<string> loSQL = null;
            List<string> loParameters = null;
            List<SQL> oLstSQL = null;
            CBaton oBaton = null;
            string lsSQL = string.Empty;
            string lsCondition = string.Empty;
            string Desc = string.Empty;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
          
            int lnStatus = -1;

            try
            {
                #region FUNCTIONALITY

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodEntry);

                // A null request returns here with message 02, before the validator can add its
                // own copy.
                if (oSubmitVendorRegistration== null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 02, null));
                    return oReturnCode;
                }

                // The validator adds its own messages, so this path returns failure without adding
                // one.
                if (ValidateSubmitVendorRegistration(oSubmitVendorRegistration) != CEnumerator.ReturnCode.Success)
                {
                    return oReturnCode;
                }

                
                CDBManager oCDBManager = new CDBManager(ref moBaton);

                // Query 13 is run again on its own, so table 0 is the header row. STATUS is read
                // before the update changes it.
                loParameters = new List<string> { oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 13);

                oLstSQL = new List<Wrench_DataContract.Utilities.SQL>()
                {
                    new Wrench_DataContract.Utilities.SQL{Query=lsSQL,Parameter=loParameters},
                };

                odsResults = new DataSet();

                odsResults = oCDBManager.GetData(oLstSQL);

                if (odsResults == null || odsResults.Tables.Count < 1 || odsResults.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 64, null));
                    return oReturnCode;
                }

                // Keeps the pre-submission status, because the update below sets PendingApproval.
                // For example, a registration sent back as Returned keeps lnStatus equal to
                // Returned here, and the mail step is skipped for it.
                int.TryParse(odsResults.Tables[0].Rows[0]["STATUS"].ToString(), out lnStatus);

                oTools = new CTools(ref moBaton);

                // MakeParm appends to odsParameters through ref, starting from null. Four column
                // assignments are collected: STATUS set to PendingApproval, LAST_EDITED_BY set to
                // the current user ID, and two minute-accuracy timestamps. GetSetStatement then
                // turns them into one SET clause using the client time zone.
                CSQLManager.MakeParm(ref odsParameters, "STATUS", CEnumerator.DBManager.DataTypes.LONGINTEGER, ((int)CEnumerator.VendorManagement.Status.PendingApproval).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                CSQLManager.MakeParm(ref odsParameters, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.LONGINTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref odsParameters, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.InMinutes, false, CEnumerator.Utilities.CustomDateFormat.Null), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref odsParameters, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.InMinutes, false, CEnumerator.Utilities.CustomDateFormat.Null), CEnumerator.DBManager.DBOperators.EQUAL);
               
                lsCondition = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParameters);

                // Query 1003 is built with the SET clause and the registration ID as substitution
                // values, so the text is complete before ExecuteSQL runs, unlike the
                // Query/Parameter pairs used for reads.
                loParameters = new List<string> { lsCondition, oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                loSQL = new List<string>
                {
                    CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 1003, loParameters)
                };

                CDBManager oCDBMgr = new CDBManager(ref moBaton);
                // Mail, logging and the Success result all depend on this update succeeding; on
                // any other result the method returns failure without adding a message here.
                if (oCDBMgr.ExecuteSQL(loSQL) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                {
                    // A first submission from Open sends the Submitted notification; a
                    // resubmission after Returned does not.
                    if (lnStatus!=(int)CEnumerator.VendorManagement.Status.Returned)
                    {
                        CMail oCMail = new CMail(ref moBaton);
                        oMailList = new MailList();
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        // One mail entry is built under the vendor-management process as a
                        // Notification/Submitted operation. Its object list holds only this
                        // registration ID, and it is marked NEW with inline content.
                        oMailList.PROCESS_ID = (int)CEnumerator.Mail.Process.VENDOR_MANAGEMENT;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int> { oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value },
                            OPERATION_ID = (int)CEnumerator.Mail.Operations.Notification,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperations.Submitted,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.NEW,
                            CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.Inline
                        };
                        oMailRequest.mailList.Add(oMailList);


                        oDsMailDetails = new DataSet();
                        // FrameMailStructure fills oDsMailDetails through ref; a send is started
                        // only when it produced at least one row in its first table.
                        oCMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);

                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            oBaton = new CBaton();
                            CUtility oCUtility = new CUtility(ref moBaton);
                            // The background sender is built on the baton returned by CopyBaton,
                            // not on moBaton itself.
                            oBaton = oCUtility.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBaton);
                            // The task is not awaited, so the send runs after this method may have
                            // returned. Its outcome does not change the return code, and its
                            // exceptions are not caught by the catch below.
                            Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true));
                        }
                    }
                  
                    // ORGANISATION_NAME comes from the query 13 header row. A null or DBNull value
                    // becomes an empty name inside the sentence, and the text is passed to
                    // LogOperation as the operation description.
                    Desc = "Vendor registration of "+ odsResults.Tables[0].Rows[0]["ORGANISATION_NAME"]?.ToString()+ " submitted succesfully.";
                    LogOperation(CEnumerator.VendorManagement.Operations.Submit_Vendor_Registration, oSubmitVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value, Desc, false);

                    // Success is set only after the update and the logging call have completed
                    // without an exception.
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }

                #endregion
            }
            catch (Exception Ex)
            {
                // The exception message becomes the detail of message 01, and the result stays
                // (ReturnCode)(-1).
                loErrorDetails = new List<string> { Ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 01, loErrorDetails));
            }
            finally
            {
                // The exit trace is written on every path, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodExit);
                oDiagnostics = null;
                odsParameters = null;
                loErrorDetails = null;
                oTools = null;
                
            }
            return oReturnCode;
        }
        /// <summary>
        /// Validates a request to reject vendor registration.
        /// </summary>
        /// <param name="oRejectVendorRegistration">Request to validate.</param>
        public CEnumerator.ReturnCode ValidateRejectVendorRegistration(RejectVendorRegistration oRejectVendorRegistration)
        {
            CEnumerator.ReturnCode oReturnCode = (CEnumerator.ReturnCode)(-1);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            string lsSQL = string.Empty;
            List<string> loErrorDetails = null;
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();
            List<string> loParameter = null;
            DataSet odsResults = null;
            List<SQL> oLstSQL = null;
            int lnStatus = -1;


            try
            {
                #region FUNCTIONALITY

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodEntry);

                oCDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // A null request returns message 02 before the header or its ID is touched.
                if (oRejectVendorRegistration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 02, null));
                    return oReturnCode;
                }

                // Only query 13 is needed, and only its header row is checked.
                loParameter = new List<string> { oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString() };

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_RECRUITMENT, 13);

                oLstSQL = new List<Wrench_DataContract.Utilities.SQL>()
                {
                    new Wrench_DataContract.Utilities.SQL{Query=lsSQL,Parameter=loParameter},
                };

                odsResults = new DataSet();

                odsResults = oCDBManager.GetData(oLstSQL);

                // An empty or missing header result adds message 64.
                if (odsResults == null || odsResults.Tables.Count < 1 || odsResults.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 64, null));
                    return oReturnCode;
                }
                // A login name of exactly "ADMIN" skips the permission check. Any other user needs
                // CanReject granted on this registration object; otherwise the method returns
                // failure and adds no message of its own here.
                if (moBaton.msLoginName != "ADMIN")
                {

                    CSecurity objSecurity = new CSecurity(ref moBaton);
                    if (objSecurity.CheckSecurity(CEnumerator.Objects.VENDOR_REGISTRATION, oRejectVendorRegistration.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value, CEnumerator.VendorManagement.Security.CanReject, moBaton.msLoginName) !=
                                    Wrench_Shared.CEnumerator.SecurityAccess.Granted)
                    {
                        return oReturnCode;
                    }
                }
                
               
                // The status is read only after the permission check passes. Only PendingApproval,
                // the status that SubmitVendorRegistration sets, may be rejected; any other value,
                // including 0 from a failed parse, adds message 37.
                int.TryParse(odsResults.Tables[0].Rows[0]["STATUS"].ToString(), out lnStatus);
                if (lnStatus != (int)CEnumerator.VendorManagement.Status.PendingApproval )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 37, null));
                    return oReturnCode;
                }

               

                else
                {
                    // Success requires a header row, the permission check passed or skipped, and a
                    // PendingApproval status.
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }

                #endregion
            }
            catch (Exception Ex)
            {
                // Any exception becomes message 01 with its text as detail, and oReturnCode keeps
                // its failure value.
                loErrorDetails = new List<string> { Ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_RECRUITMENT, 01, loErrorDetails));
            }
            finally
            {
                // Runs on every exit path, so the exit trace pairs with the entry trace.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DebugMethodExit);
                oDiagnostics = null;
                oCDBManager = null;
                loErrorDetails = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
