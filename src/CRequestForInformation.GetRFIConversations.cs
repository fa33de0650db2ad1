/*
 * Reads the conversations of one request for information. It takes the request id and an optional
 * list of property groups from the request's property entries, then checks view security. It then
 * builds up to three named queries for the details, the conversations and their attachments, and
 * runs them together to fill the response's DataList. The result code starts as read-invalid and
 * becomes read-success only after the data is loaded; the finally block copies it to the message
 * status on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using DataContract = Wrench_DataContract.RequestForInformation;
using DataContractEnums = Wrench_Shared.CEnumerator.RequestForInformation;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;
using DLL_MsgBank = Wrench_MessageBank;
using DLL_SQLBank = Wrench_SQLBank;
using Wrench_DataContract.RequestForInformation;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region RFI
        public CEnumerator.ReturnCode GetRFIConversations(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {

            // Every early return and any caught exception leave this invalid code in place, so
            // only a full pass reports success.
            CEnumerator.ReturnCode eApiRetcode = CEnumerator.ReturnCode.base_apiReadInvalid;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            List<string> oParam = null;
            List<string> oParams = null;
            List<int> oFieldGroupToSelect = null;

            Dictionary<string, string> oMappedSQLs = null;
            string sFilterCondition = string.Empty;

            int iRFIId = -1;
            try
            {

                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null request is rejected with message 2 before any property is read.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(DLL_MsgBank.CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, 2, null));
                    return eApiRetcode;
                }
            

                // Property names are matched case-insensitively through ToUpper, and a later
                // matching entry overwrites an earlier one. RFI_ID is taken only when its value is
                // an int or a long. A long outside the int range makes Convert.ToInt32 throw,
                // which the catch turns into message 1.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "RFI_ID")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                            {
                                iRFIId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);

                            }
                        }
                    }
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        // RFI_PROPERTIES accepts one int or long, a List<int> used as given, or
                        // any other value converted through ToObject into a list; the last
                        // accepted entry decides the groups.
                        if (((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "RFI_PROPERTIES")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                            {
                                oFieldGroupToSelect = new List<int>();
                                oFieldGroupToSelect.Add(Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE));
                            }
                            else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                            {
                                oFieldGroupToSelect = new List<int>();
                                oFieldGroupToSelect = (List<int>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                            else if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                oFieldGroupToSelect = new List<int>();
                                oFieldGroupToSelect.AddRange((dynamic)oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }              
                        }
                    }
                }

                // A missing or non-integer id keeps the default -1 and is refused here. For
                // example, RFI_ID sent as the string "5" is skipped by the type test above, so
                // iRFIId stays -1 and message 2 is added.
                if (iRFIId < 1)
                {
                    moBaton.Messages.Add(DLL_MsgBank.CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, 2, null));
                    return eApiRetcode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A denied check returns the invalid code without adding a message of its own
                // here.
                if (oSecurity.CheckSecurity<CEnumerator.RequestForInformation.Security>(CEnumerator.Objects.RequestForInformation, iRFIId, CEnumerator.RequestForInformation.Security.View, moBaton.msLoginName, true) != CEnumerator.SecurityAccess.Allow) { return eApiRetcode; };


                // The filter is wrapped as " AND ( ... )" so it can be appended to the
                // conversation and attachment clauses. If it comes back empty, nothing is
                // appended, and the details query never uses it.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                oMappedSQLs = new Dictionary<string, string>();

                // A null group list selects all three queries. Otherwise each query is added when
                // the list holds All or its own group. For example, a list holding only
                // Conversations yields just the RFI_CONVERSATIONS entry.
                if(oFieldGroupToSelect == null || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.All) || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.Base))
                {                
                    oParam = new List<string>();                
                    // The query template reads these values by position: the id clause, two
                    // language-specific field names, then the current user's id.
                    oParam.Add(" AND RH.RFI_ID = " + iRFIId);
                    oParam.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oParam.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                    oParam.Add(moBaton.iUserId.ToString());


                    oMappedSQLs.Add("RFI_DETAILS", DLL_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLs.GetConversationListQuery, oParam));
                }

                if (oFieldGroupToSelect == null || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.All) || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.Conversations))
                {
                    oParam = new List<string>();              
                    // Appointment conversations are kept only when SEND_BY is set. Both shared
                    // conversation types are left out, and the caller's filter is joined in before
                    // these conditions.
                    oParam.Add(" AND RH.RFI_ID = " + iRFIId + sFilterCondition + string.Format(" AND ((CONVERSATION_TYPE = {0} AND SEND_BY IS NOT NULL) OR  CONVERSATION_TYPE != {0})", ((int)CEnumerator.RequestForInformation.ConversationType.Appointment).ToString()) +
                        string.Format(" AND CONVERSATION_TYPE NOT IN({0},{1})", ((int)CEnumerator.RequestForInformation.ConversationType.SharedOwnConversation).ToString(), ((int)CEnumerator.RequestForInformation.ConversationType.SharedParticipantConversation).ToString()));


                    oMappedSQLs.Add("RFI_CONVERSATIONS", DLL_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLs.GetRFIConversationsQuery, oParam));
                }

                if (oFieldGroupToSelect == null || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.All) || oFieldGroupToSelect.Contains((int)CEnumerator.RequestForInformation.RFIProperties.ConveresationAttachments))
                {
                    oParam = new List<string>();
                    // This builds the same clause as the conversation query, so attachments are
                    // read for the same set of conversations that is listed.
                    oParam.Add(" AND RH.RFI_ID = " + iRFIId + sFilterCondition + string.Format(" AND ((CONVERSATION_TYPE = {0} AND SEND_BY IS NOT NULL) OR  CONVERSATION_TYPE != {0})", ((int)CEnumerator.RequestForInformation.ConversationType.Appointment).ToString()) +
                        string.Format(" AND CONVERSATION_TYPE NOT IN({0},{1})", ((int)CEnumerator.RequestForInformation.ConversationType.SharedOwnConversation).ToString(), ((int)CEnumerator.RequestForInformation.ConversationType.SharedParticipantConversation).ToString()));

                    oMappedSQLs.Add("RFI_CONVERSATION_ATTACHMENTS", DLL_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.RequestForInformation, (int)CEnumerator.RequestForInformation.SQLs.GetRFIConversationsAttachmentsQuery, oParam));
                }

                // All mapped queries go to the database in one GetData call, and its DataList
                // replaces whatever the response held.
                oDataResponse.DataList = oCDBManager.GetData(oMappedSQLs).DataList;

                eApiRetcode = CEnumerator.ReturnCode.base_apiReadSuccess;

            }
            catch (Exception Ex)
            {
                // The exception text is passed as the parameter of message 1, and the result stays
                // read-invalid.
                oParams = new List<string>();
                oParams.Add(Ex.Message);
                moBaton.Messages.Add(DLL_MsgBank.CMsgManager.GetMessage(CEnumerator.Modules.RequestForInformation, 1, oParams));

            }
            finally
            {
                // Setting the status here, rather than at each return, keeps it equal to the
                // returned code on every path.
                moBaton.Messages.ProcessStatus = (int)eApiRetcode;

                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oCDBManager = null;
                oParam = null;
                oParams = null;
                oMappedSQLs = null;
                oUtility = null;
            }
            return eApiRetcode;
        }

        #endregion

    }
}
