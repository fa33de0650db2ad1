/*
 * Serves risk-consequence lookups and per-user popup messages for CMaster, with every method
 * reporting errors through the shared moBaton object. The consequence readers and GetMessageToUser
 * pass a numbered masters-queries template and a list of string values to CSQLManager.GetSQL, then
 * run the result through CDBManager.GetData. The consequence readers also set
 * moBaton.Messages.ProcessStatus to -1 on bad input and to 1 on success. CreateMessageToUser runs
 * ValidateCreateMessageToUser before it reserves ids, then builds one MESSAGE_QUEUE insert per
 * recipient and sends them all to ExecuteSQL in one call. UpdateMessageToUserStatus builds its
 * single update only when a popup status is supplied.
 */
using System;                                 
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Collections.Generic;                           
using System.Data;
using System.ComponentModel.Design;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using Exchange = Microsoft.Exchange.WebServices;
using Microsoft.Identity.Client;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using PelvaNix;


namespace PelvaNix
{
    public partial class CMaster
    {
        #region Consequences


        /// <summary>
        /// Returns the rows for one consequence id taken from the request's objectProperties. The
        /// result is null when the request or its properties are missing, when no usable id is
        /// found, or when an exception is thrown before GetData returns.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetRiskConsequenceDetails(Wrench_DataContract.Utilities.DataRequest oRiskConsequenceDetailsRequest)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessage = null;
            List<string> oconditions = null;
            Dictionary<string, string> oParams = null;
            string sSQL = string.Empty;
            string sConsequenceID = string.Empty;
            long iConsequenceID = -1;

            DataResponse oRetVal = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._20400_1);
                // objectProperties must be non-null because the loop below reads its Count.
                if (oRiskConsequenceDetailsRequest == null || oRiskConsequenceDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oRetVal;
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._20400_2);
                // The first property whose name upper-cases to RISK_CONSEQUENCE_ID and whose value
                // is a boxed long wins. A value stored as an int fails the is long test, so the id
                // stays -1.
                for (int iCount = 0; iCount < oRiskConsequenceDetailsRequest.objectProperties.Count; iCount++)
                {
                    if (
                        oRiskConsequenceDetailsRequest.objectProperties[iCount].PROPERTY is string && 
                        oRiskConsequenceDetailsRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper() == "RISK_CONSEQUENCE_ID" && 
                        oRiskConsequenceDetailsRequest.objectProperties[iCount].PROPERTY_VALUE is long)
                    {
                        iConsequenceID = oRiskConsequenceDetailsRequest.objectProperties[iCount].PROPERTY_VALUE;
                        break;
                    }
                }


                // This rejects both the not-found case (-1) and a found but non-positive id. For
                // example, a property holding 0L is matched by the loop, then rejected here with
                // the module 32400 message.
                if (iConsequenceID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._32400_MASTERS_AND_TARGET_VALUES, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oRetVal;
                }

                oconditions = new List<string>();
                oconditions.Add(iConsequenceID.ToString());
                oParams = new Dictionary<string, string>();
                // Template 225 receives the id as its only value. The query is paired with the key
                // RISK_CONSEQUENCE_DETAILS in the dictionary given to GetData.
                oParams.Add("RISK_CONSEQUENCE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules._1200_MASTERS_QUERIES, 225, oconditions));

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oRetVal = new DataResponse();
                // The empty DataResponse is replaced by whatever GetData returns. ProcessStatus
                // becomes 1 only if GetData does not throw.
                oRetVal = oDBManager.GetData(oParams);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // On an exception, ProcessStatus keeps its previous value and oRetVal holds
                // whatever was last assigned, usually null.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._20400_3);
                oDiagnostics = null;
                oMessage = null;
                oconditions = null;
                oParams = null;

            }
            return oRetVal;
        }
        /// <summary>
        /// Returns risk consequences from template 226, narrowed by the request's optional
        /// filterCriteria.
        /// </summary>
        public DataResponse GetRiskConsequenceList(DataRequest getRiskConsequenceListRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oCUtility = null;
            List<string> oMessage = null;
            List<string> oconditions = null;
            Dictionary<string, string> oParams = null;
            string sSQL = string.Empty;
            string sFilterCondition = string.Empty;

            DataResponse oRetVal = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._20200_1);
                if (getRiskConsequenceListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oRetVal;
                }

                oCUtility = new CUtility(ref moBaton);
                // A non-empty filter is wrapped so it can follow the template's own conditions.
                // For example, a condition text X becomes " AND ( X )".
                if (getRiskConsequenceListRequest.filterCriteria != null && getRiskConsequenceListRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oCUtility.MakeFilterCondition(getRiskConsequenceListRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }
                oParams = new Dictionary<string, string>();
                oconditions = new List<string>();
                // Template 226 always receives exactly one value. That value is an empty string
                // when there is no filter, so the unfiltered query is produced.
                if (sFilterCondition.Length > 0)
                {
                    oconditions.Add(sFilterCondition);
                }
                else
                {
                    oconditions.Add(string.Empty);
                }
                oParams.Add("RISK_CONSEQUENCE", CSQLManager.GetSQL(CEnumerator.Modules._1200_MASTERS_QUERIES, 226, oconditions));
                oRetVal = new DataResponse();
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                oRetVal = oCDBManager.GetData(oParams);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // An exception adds the generic module 1200 error and leaves ProcessStatus
                // unchanged.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._20200_3);
                oDiagnostics = null;
                oMessage = null;
                oconditions = null;
                oParams = null;
                oCUtility = null;
            }
            return oRetVal;
        }

        #endregion

       

        #region MessageToUser

        /// <summary>
        /// Queues one message row per recipient in ListOfUsers. The result is eFAILURE unless the
        /// combined insert reaches ExecuteSQL, in which case its return code is passed back
        /// unchanged.
        /// </summary>
        public CEnumerator.ReturnCode CreateMessageToUser(Wrench_DataContract.Master.MessageToUsers omessageToUsers)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.eFAILURE;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);

            DataSet odata = null;
            List<string> oMessage = null;
            List<string> osql = null;

            string sUserName = string.Empty;
            string sLoginName = string.Empty;
            int iStartRowID = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._100_0_1);
                if (omessageToUsers == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 2));
                    return iReturnCode;
                }

                // Validation must come first: it rejects a null or empty ListOfUsers, whose Count
                // is read on the next line.
                if (ValidateCreateMessageToUser(omessageToUsers) == CEnumerator.ReturnCode.eFAILURE)
                {
                    return iReturnCode;
                }

                // The call asks for as many ids as there are recipients, and each row gets the
                // start value plus its loop index. For example, a start of 500 with three users
                // gives MESSAGE_ID 500, 501 and 502.
                iStartRowID = GetNextId(CEnumerator.Masters.Identifiers.MessageToUsersId, omessageToUsers.ListOfUsers.Count);
                osql = new List<string>();
                for (int iCount = 0; iCount < omessageToUsers.ListOfUsers.Count; iCount++)
                {
                    // Each recipient gets a fresh DataSet so its parameters do not accumulate onto
                    // the previous recipient's row.
                    odata = new DataSet();
                    CSQLManager.MakeParm(ref odata, "MESSAGE_ID", CEnumerator.DBManager.DataTypes.eINTEGER, (iCount + iStartRowID).ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);
                    // LOGIN_NAME is looked up from the recipient's user id, while SENT_TO_USER_ID
                    // below stores the raw id itself.
                    CSQLManager.MakeParm(ref odata, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.eVARCHAR, GetUserLoginName(omessageToUsers.ListOfUsers[iCount]), CEnumerator.DBManager.DBOperators.eEqualTo);
                    CSQLManager.MakeParm(ref odata, "SUBJECT", CEnumerator.DBManager.DataTypes.eVARCHAR, omessageToUsers.SUBJECT, CEnumerator.DBManager.DBOperators.eEqualTo);
                    CSQLManager.MakeParm(ref odata, "POPUP_MESSAGE", CEnumerator.DBManager.DataTypes.eVARCHAR, omessageToUsers.MESSAGE, CEnumerator.DBManager.DBOperators.eEqualTo);
                    // POPUP_STATUS and DISPLAY_MODE are nullable and are added as columns only
                    // when a value is supplied.
                    if (omessageToUsers.POPUP_STATUS != null)
                    {
                        CSQLManager.MakeParm(ref odata, "POPUP_STATUS", CEnumerator.DBManager.DataTypes.eINTEGER, omessageToUsers.POPUP_STATUS.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);
                    }
                    if (omessageToUsers.DISPLAY_MODE != null)
                    {
                        CSQLManager.MakeParm(ref odata, "DISPLAY_MODE", CEnumerator.DBManager.DataTypes.eINTEGER, omessageToUsers.DISPLAY_MODE.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);
                    }
                    // The sender's login name and user id come from the current moBaton session,
                    // not from the request.
                    CSQLManager.MakeParm(ref odata, "SENT_BY", CEnumerator.DBManager.DataTypes.eVARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.eEqualTo);
                    // The timestamp is taken inside the loop to second accuracy, so rows in one
                    // batch can carry different SENT_ON values.
                    CSQLManager.MakeParm(ref odata, "SENT_ON", CEnumerator.DBManager.DataTypes.eDATETIME, oCTools.GetDate(CEnumerator.TimeAccuracy.eSecond), CEnumerator.DBManager.DBOperators.eEqualTo);
                    CSQLManager.MakeParm(ref odata, "SENT_TO_USER_ID", CEnumerator.DBManager.DataTypes.eINTEGER, omessageToUsers.ListOfUsers[iCount].ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);
                    CSQLManager.MakeParm(ref odata, "SENT_BY_USER_ID", CEnumerator.DBManager.DataTypes.eINTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);

                    // One insert statement per recipient is added to osql.
                    osql.Add(CSQLManager.GetSQL("MESSAGE_QUEUE", odata));
                }

                if (osql.Count > 0)
                {
                    // All inserts go to ExecuteSQL in one list, and its return code becomes the
                    // method's result.
                    iReturnCode = oDBManager.ExecuteSQL(osql);
                }
            }
            catch (Exception ex)
            {
                // An exception adds the generic error and leaves iReturnCode at eFAILURE unless
                // ExecuteSQL had already returned.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._100_0_2);
                oDiagnostics = null;
                oDBManager = null;
                odata = null;
                oMessage = null;

                osql = null;
                oCTools = null;
            }
            return iReturnCode;
        }
        /// <summary>
        /// Returns eOK only when both ValidateInputData and the recipient-list check pass;
        /// otherwise it returns eFAILURE with messages added to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateMessageToUser(Wrench_DataContract.Master.MessageToUsers omessageToUsers)
        {
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.eFAILURE;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);

            DataSet odataIn = new DataSet();
            DataSet odataOut = new DataSet();

            DataSet oParams = new DataSet();
            DataSet odatarow = new DataSet();

            List<string> oMessage = null;
            List<CMessage> oCMessageList = new List<CMessage>();
            Boolean IsValidData = true;
            string sFieldList = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._100_0_0_1);
                // ValidateInputData reports its findings through oCMessageList. They are copied to
                // moBaton only when the list holds at least one message.
                if (!oCTools.ValidateInputData(omessageToUsers, ref oCMessageList))
                {
                    if (oCMessageList != null && oCMessageList.Count > 0)
                    {
                        moBaton.Messages.AddRange(oCMessageList);
                    }
                    return iRetVal;
                }

                // An absent or empty recipient list adds message 203 and fails validation.
                if (omessageToUsers.ListOfUsers == null || omessageToUsers.ListOfUsers.Count == 0)
                {
                    IsValidData = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 203));
                }

                if (IsValidData)
                {
                    iRetVal = CEnumerator.ReturnCode.eOK;
                }
            }
            catch (Exception ex)
            {
                // An exception leaves iRetVal at eFAILURE, so the caller stops.
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._100_0_0_2);
                oDiagnostics = null;
                oDBManager = null;
                odatarow = null;
                odataIn = null;
                odataOut = null;
                oParams = null;
                oMessage = null;
                oCMessageList = null;

                oCTools = null;
            }
            return iRetVal;
        }
        /// <summary>
        /// Returns the message rows for the login name of the current moBaton session.
        /// </summary>
        public DataResponse GetMessageToUser(DataRequest odataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // oRetVal starts as an empty DataResponse, so callers get a non-null object even if an
            // exception occurs before GetData returns.
            DataResponse oRetVal = new DataResponse();
            List<string> oMessage = null;
            List<string> osql = null;
            Dictionary<string, string> oParams = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._1000_1);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oParams = new Dictionary<string, string>();
                osql = new List<string>();
                // Template 250 receives the session login name as its only value.
                osql.Add(moBaton.msLoginName.ToString());
                oParams.Add("USER_MESSAGE", CSQLManager.GetSQL(CEnumerator.Modules._1200_MASTERS_QUERIES, 250, osql));
                oRetVal = oDBManager.GetData(oParams);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._1000_2);
                oDiagnostics = null;
                oMessage = null;
                osql = null;
            }
            return oRetVal;
        }
        /// <summary>
        /// Sets the popup status of the message identified by MESSAGE_ID. Only POPUP_STATUS can be
        /// changed here.
        /// </summary>
        public CEnumerator.ReturnCode UpdateMessageToUserStatus(Wrench_DataContract.Master.MessageToUsers omessageToUsers)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.eFAILURE;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);

            DataSet odata = null;
            List<string> oMessage = null;
            List<string> osql = null;
            List<string> oSQLList = null;

            string sUserName = string.Empty;
            string sLoginName = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._110_0_1);
                if (omessageToUsers == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 2));
                    return iReturnCode;
                }
                
                oSQLList = new List<string>();
                osql = new List<string>();
                odata = new DataSet();
                // When POPUP_STATUS is null, no parameter is added and the fresh DataSet has no
                // tables. The check below then fails, nothing is executed, and eFAILURE is
                // returned.
                if (omessageToUsers.POPUP_STATUS != null)
                {
                    CSQLManager.MakeParm(ref odata, "POPUP_STATUS", CEnumerator.DBManager.DataTypes.eINTEGER, omessageToUsers.POPUP_STATUS.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqualTo);
                }

                if (odata != null && odata.Tables.Count > 0 && odata.Tables[0].Rows.Count > 0)
                {
                    // Order matters here: the SET clause built with the client time zone goes
                    // first and the message id second, matching the two values handed to template
                    // 1063.
                    osql.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odata));  // Set statement
                    osql.Add(omessageToUsers.MESSAGE_ID.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules._1200_MASTERS_QUERIES, 1063, osql));
                   }
                if (oSQLList.Count > 0)
                {
                    // The update's return code from ExecuteSQL becomes the method's result.
                    iReturnCode = oDBManager.ExecuteSQL(oSQLList);
                }

            }
            catch (Exception ex)
            {
                oMessage = new List<string>();
                oMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules._1200_MASTERS_QUERIES, 1, oMessage, subId: 1));
                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger._110_0_2);
                oDiagnostics = null;
                oDBManager = null;
                odata = null;
                oMessage = null;
                oSQLList = null;
            }
            return iReturnCode;
        }
        #endregion
    }
}
