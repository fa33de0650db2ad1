/*
 * Sends the pending tender reminder mails, checks whether a login name may administer a given
 * tender, and validates a bid before it is accepted. All three methods report problems by adding
 * messages to the shared moBaton rather than by throwing. The reminder method reads the pending
 * rows first, then sends one mail per row. It queues one status update per row and runs all the
 * updates together at the end. The administration check tries up to three database tests in a
 * fixed order and stops at the first one that matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Web.Services;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// This function sends the pending tender reminder mails and marks the reminders as sent.
        /// </summary>
        /// <returns>1:Success/-1:Error</returns>
        public ReturnCode ProcessTenderReminderNotification()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oErrorList = null;
            List<string> oSQL = null;
            // Starts as CodingError, so the failed save and the catch path both return
            // CodingError; only the end of the try sets Success.
            ReturnCode retVal = ReturnCode.CodingError;
            string strTenderCount = string.Empty;
            CMail oMail = null;
            string strInternalUserList = string.Empty;
            string strPMList = string.Empty;
            DataSet odsPMMail = null;
            DataSet odsPM = null;
            MailRequest mailRequest = new MailRequest();
            DataSet odsParms = null;
            List<string> lstWhereCond = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oMail = new CMail(ref moBaton);

                // Query 22 supplies the pending rows. The loop reads TENDER_ID, USER_ID and
                // ORIGIN_ID from each row.
                oSQL.Add(CSQLManager.GetSQL(Modules.BIZLOGIC, 22));

                odsPM = new DataSet();
                odsPM = oDBManager.GetData(oSQL, bDistinct: false);
                oSQL = new List<string>();
                
                // A null result, no tables or no rows skip the loop, leave oSQL empty and end in
                // Success without any database write.
                if (odsPM != null && odsPM.Tables.Count > 0 && odsPM.Tables[0].Rows.Count > 0)
                {
                    mailRequest.mailList = new List<MailList>();
                    for(int i = 0; i < odsPM.Tables[0].Rows.Count; i++)
                    {
                        // The list is rebuilt on every pass, so each FrameMailStructure call
                        // carries only the current row's mail. PROCESS_ID is i + 1, giving 1, 2, 3
                        // for three rows.
                        mailRequest.mailList = new List<MailList>();
                        mailRequest.mailList.Add(new MailList
                        {
                            PROCESS_ID = i + 1,
                            mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int> { Convert.ToInt32(odsPM.Tables[0].Rows[i]["TENDER_ID"].ToString()) },
                                OPERATION_ID = 104, 
                                SUB_OPERATION_ID = 10, 
                                EXT_MAIL_TYPE = 1, 
                                CONTENT_TYPE = 1 
                            },
                            mailInternalUsers = new List<MailInternalUser> { new MailInternalUser {
                            // The value goes through ToString before conversion, so a DBNull
                            // becomes an empty string. Convert.ToInt32 then throws a
                            // FormatException, which ends the whole run in the catch.
                            USER_ID = Convert.ToInt32(odsPM.Tables[0].Rows[i]["USER_ID"].ToString()), 
                            MAIL_MODE = 0 } }
                        });

                        odsPMMail = new DataSet();
                        oMail.FrameMailStructure(mailRequest, ref odsPMMail);
                        // Mail is sent only when framing produced rows. The result of
                        // MailOperationsBulk is not checked, so a failed send still reaches the
                        // status update below.
                        if (odsPMMail != null && odsPMMail.Tables.Count > 0 && odsPMMail.Tables[0].Rows.Count > 0)
                        {
                            oMail.MailOperationsBulk(Mail.Operations.Transmit, ref odsPMMail, bFailureMailRequired: true,  isFromThread: false);
                        }
                        // The update for this row is queued whether or not a mail was framed or
                        // sent. Its parameters are the SET clause, then the tender ID, then the
                        // origin ID, in the order query 1007 takes them.
                        lstWhereCond = new List<string>();
                        odsParms = new DataSet();
                        CSQLManager.MakeParm(ref odsParms, "REMINDER_MAIL_STATUS", DBManager.DataTypes.Int, "1", DBManager.DBOperators.Equal);
                        lstWhereCond.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsParms));
                        lstWhereCond.Add(odsPM.Tables[0].Rows[i]["TENDER_ID"].ToString());
                        lstWhereCond.Add(odsPM.Tables[0].Rows[i]["ORIGIN_ID"].ToString());
                        oSQL.Add(CSQLManager.GetSQL(Modules.BIZLOGIC, 1007, lstWhereCond));
                    }
                }

                // All queued updates run in one ExecuteSQL call after the loop. If an exception
                // stops the loop partway, mails already sent for earlier rows keep
                // REMINDER_MAIL_STATUS unchanged.
                if (oSQL.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQL) != ReturnCode.Success)
                    {
                        // The message reports a failed save, and the method returns the initial
                        // CodingError.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BASECLASS, (int)BaseClassMessages.ERR_DATA_SAVE, null), "", -1, -1, "",
                            (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                        return retVal;
                    }
                }
                retVal = ReturnCode.Success;
                return retVal;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of exception message 1, and the
                // method falls through to return CodingError.
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.EXCEPTION, 1, oErrorList), "", -1, -1, "",
                    (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oErrorList = null;
                oSQL = null;
                odsPM = null;
                oMail = null;
            }
            return retVal;
        }

        /// <summary>
        /// Returns a response whose DataList holds one ADMINISTRATIVE_SETTING row, with STATUS 1
        /// when access is found and 0 otherwise. It returns null when the request is missing or
        /// lacks a valid order ID and login name.
        /// </summary>
        public DataResponse IsTenderAdministrativeUser(DataRequest ogetTenderAdministrationSettings)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oErrorList = null;
            DataResponse response = null;
            DataSet odsParms = null; string strParm = string.Empty; string strLoginName = string.Empty;
            long intOrderId = -1; DataRow odr = null; DataSet odsGetResult = null; CTools objCtools = new CTools(ref moBaton);
            
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if (ogetTenderAdministrationSettings == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, 2), string.Empty, -1, -1, string.Empty,
                        (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.CodingError;
                    return response;
                }
                // A later property with the same name overwrites an earlier one. Property names
                // are compared in upper case, so "order_id" also matches.
                for (int i = 0; i < ogetTenderAdministrationSettings.objectProperties.Count; i++)
                {
                    if (ogetTenderAdministrationSettings.objectProperties[i].PROPERTY is string && ogetTenderAdministrationSettings.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
                    {
                        // Only a boxed long is accepted. An int value fails the "is long" test and
                        // leaves intOrderId at -1, which the check below then rejects.
                        if (ogetTenderAdministrationSettings.objectProperties[i].PROPERTY_VALUE is long)
                            intOrderId = (long)ogetTenderAdministrationSettings.objectProperties[i].PROPERTY_VALUE;
                    }
                    else if (ogetTenderAdministrationSettings.objectProperties[i].PROPERTY is string && ogetTenderAdministrationSettings.objectProperties[i].PROPERTY.ToUpper() == "LOGIN_NAME")
                    {
                        if (ogetTenderAdministrationSettings.objectProperties[i].PROPERTY_VALUE is string)
                            strLoginName = (string)ogetTenderAdministrationSettings.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                // Both values must be present: an order ID of at least 1 and a non-empty login
                // name. Otherwise the method sets CodingError and returns null.
                if (intOrderId < 1 || strLoginName.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, 2), string.Empty, -1, -1, string.Empty,
                        (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.CodingError;
                    return response;
                }

                DataSet odsResult = new DataSet();
                DataTable dtAdministrativeSetting = new DataTable("ADMINISTRATIVE_SETTING");
                dtAdministrativeSetting.Columns.Add("STATUS", typeof(int));
                odsResult.Tables.Add(dtAdministrativeSetting);
                CDBManager objDB = new CDBManager(ref moBaton);
                response = new DataResponse();

                /*Check whether the user is the Tender Manager of the tender*/
                odsParms = new DataSet();
                CSQLManager.MakeParm(ref odsParms, "ORDER_ID", DBManager.DataTypes.Int, intOrderId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref odsParms, "PROJECT_MANAGER", DBManager.DataTypes.Str, strLoginName, DBManager.DBOperators.Equal);
                // First test: the login name is stored as PROJECT_MANAGER on ORDER_MASTER for this
                // order. A match returns STATUS 1 at once.
                if (objDB.GetRowCount("ORDER_MASTER", "PROJECT_MANAGER", odsParms) > 0)
                {
                    dtAdministrativeSetting.Rows.Add(dtAdministrativeSetting.NewRow());
                    dtAdministrativeSetting.Rows[dtAdministrativeSetting.Rows.Count - 1]["STATUS"] = 1;
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
                    response.DataList = objCtools.DataSetToList(odsResult);
                    return response;
                }

                /*Check whether the user has the Modify Tender permission in Tender Resources*/
                odsParms = new DataSet();
                CSQLManager.MakeParm(ref odsParms, "ORDER_ID", DBManager.DataTypes.Int, intOrderId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref odsParms, "EDIT_PROJECT", DBManager.DataTypes.Int, "1", DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref odsParms, "LOGIN_NAME", DBManager.DataTypes.Str, strLoginName, DBManager.DBOperators.Equal);
                // Second test: the login name has a row in ORDER_RESOURCES for this order with
                // EDIT_PROJECT equal to 1.
                if (new CDBManager(ref moBaton).GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", odsParms) > 0)
                {
                    dtAdministrativeSetting.Rows.Add(dtAdministrativeSetting.NewRow());
                    dtAdministrativeSetting.Rows[dtAdministrativeSetting.Rows.Count - 1]["STATUS"] = 1;
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
                    response.DataList = objCtools.DataSetToList(odsResult);
                    return response;
                }

                /*Check whether the logged in user is an administrator*/
                objCtools = new CTools(ref moBaton);
                // Third test: this checks the baton's own login name, not the requested one, for
                // admin rights. If msLoginName is null, ToUpper throws and the method ends in the
                // catch.
                if (objCtools.IsAdminUser((moBaton.msLoginName as string).ToUpper()))
                {
                    odsParms = new DataSet();
                    CSQLManager.MakeParm(ref odsParms, "ORDER_ID", DBManager.DataTypes.Int, intOrderId.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref odsParms, "LOGIN_NAME", DBManager.DataTypes.Str, strLoginName, DBManager.DBOperators.Equal);
                    // For an admin, any ORDER_RESOURCES row for the order and login name is
                    // enough, whatever its EDIT_PROJECT value.
                    if (new CDBManager(ref moBaton).GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", odsParms) > 0)
                    {
                        dtAdministrativeSetting.Rows.Add(dtAdministrativeSetting.NewRow());
                        dtAdministrativeSetting.Rows[dtAdministrativeSetting.Rows.Count - 1]["STATUS"] = 1;
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
                        response.DataList = objCtools.DataSetToList(odsResult);
                        return response;
                    }
                }

                // This is reached only when none of the three tests matched. The row is still
                // returned, with STATUS 0.
                dtAdministrativeSetting.Rows.Add(dtAdministrativeSetting.NewRow());
                dtAdministrativeSetting.Rows[dtAdministrativeSetting.Rows.Count - 1]["STATUS"] = 0;

                objCtools = new CTools(ref moBaton);
                response.DataList = objCtools.DataSetToList(odsResult);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WEB, (int)CMessages.MSG_TENDERS_OPERATIONS_MISSING_PERMISSIONS, null), string.Empty, -1, -1, "",
                    (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                // Even with a STATUS 0 row in the response, ProcessStatus is CodingError and a
                // missing-permission message is added.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.CodingError;
            }
            catch (Exception ex)
            {
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                // Response may be null or partly built here, depending on where the exception was
                // thrown. It is returned as it stands.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, 1, oErrorList), "", -1, -1, "",
                    (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oErrorList = null;
            }
            return response;
        }

        /// <summary>
        /// Returns Success only when the bid is not null and ValidateInputData returns anything
        /// other than CodingError. Any other outcome returns CodingError.
        /// </summary>
        private ReturnCode ValidateDataAcceptTender(Bid oBid)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode retVal = ReturnCode.CodingError;
            List<string> oErrorList = null;
            CUtility oUtility = null;

            try
            {
                oUtility = new CUtility(ref moBaton);
                if (oBid == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZLOGIC, 2), string.Empty, -1, -1, string.Empty,
                        (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                    return retVal;
                }

                // Only a CodingError result stops the bid here, so every other return code from
                // ValidateInputData counts as valid.
                if (oUtility.ValidateInputData(oBid) == ReturnCode.CodingError)
                {
                    return retVal;
                }

                retVal = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 1, oErrorList), "", -1, -1, "",
                    (int)CConstants.ERROR_LEVEL, null, CEnumerator.MessageType.Error);
                // This resets the result explicitly to CodingError, because an exception could in
                // principle follow the Success assignment.
                retVal = ReturnCode.CodingError;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oErrorList = null;
                oUtility = null;
            }
            return retVal;
        }
    }
}
