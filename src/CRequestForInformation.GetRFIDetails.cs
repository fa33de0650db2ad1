/*
 * Fetches the detail datasets of one RFI for the calling user. GetRFIDetails reads the RFI id and
 * an optional dataset selector from the request's property list, then runs the operation
 * permission check and, if that check leaves the proceed flag set, the object security check. It
 * builds one SQL condition and reuses it for every requested dataset, adding one named SQL text
 * per dataset to a dictionary. All the queries go to the database manager in a single GetData
 * call, and its DataList becomes the response. Errors add messages to moBaton.Messages, and the
 * finally block copies the return code into ProcessStatus and logs function exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;

using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;


namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Returns Failed on every early exit and on any exception. Returns Success only after the
        /// chosen queries have been built and their data placed in oDataResponse.DataList.
        /// </summary>
        public CEnumerator.ReturnCode GetRFIDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Holds Failed until the last step of the try block, so every return before that point
            // reports failure.
            CEnumerator.ReturnCode _enumResult = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            List<string> lstArgs = null;
            List<string> sqlArgsList = null;
            List<int> dataSetRequiredList = null;
            Dictionary<string, string> sqlQueryDictionary = null;

            string sqlCondition = string.Empty;
            // Stays -1 unless an RFI_ID property with an int or long value is found, and the check
            // below rejects anything under 1.
            int objectId = -1;
            int startMsgCount = -1;
            // Passed by ref into CanUserDoThisOperation, and its value after that call decides
            // whether CheckSecurity runs.
            bool isProceedToGetRFIDetails = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2));
                    return _enumResult;
                }

                // Scans every property. Names are compared after ToUpper, so "rfi_id" matches too,
                // and a later duplicate overwrites an earlier one.
                for (int iProp = 0; iProp < oDataRequest.objectProperties.Count; iProp++)
                {
                    if (oDataRequest.objectProperties[iProp].PROPERTY is string && oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "RFI_ID")
                    {
                        // Only int or long values are taken, so a string such as "5" leaves
                        // objectId at -1 and the request fails below. A long outside the int range
                        // makes Convert.ToInt32 throw, which the catch block turns into message 1.
                        if (oDataRequest.objectProperties[iProp].PROPERTY_VALUE is long || oDataRequest.objectProperties[iProp].PROPERTY_VALUE is int)
                        {
                            objectId = Convert.ToInt32(oDataRequest.objectProperties[iProp].PROPERTY_VALUE);
                        }
                    }

                    // RFI_PROPERTIES picks which datasets to return. Without it
                    // dataSetRequiredList stays null, and null means every dataset below is
                    // queried.
                    if (oDataRequest.objectProperties[iProp].PROPERTY is string && oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "RFI_PROPERTIES")
                    {
                        if (oDataRequest.objectProperties[iProp].PROPERTY_VALUE is long || oDataRequest.objectProperties[iProp].PROPERTY_VALUE is int)
                        {
                            dataSetRequiredList = new List<int>();
                            // A single number becomes a one-element list, so a value of 2 returns
                            // only the recipients dataset.
                            dataSetRequiredList.Add((int)oDataRequest.objectProperties[iProp].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[iProp].PROPERTY_VALUE is List<int>)
                        {
                            dataSetRequiredList = new List<int>();
                            dataSetRequiredList = oDataRequest.objectProperties[iProp].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iProp].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            dataSetRequiredList = new List<int>();
                            dataSetRequiredList.AddRange(oDataRequest.objectProperties[iProp].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // Covers both a missing RFI_ID and a non-positive one, and uses the same message
                // number 2 as a null request.
                if (objectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 2));
                    return _enumResult;
                }

                // The message count is recorded so that message 16 is added only when
                // CanUserDoThisOperation reports refusal without adding a message of its own,
                // which avoids a duplicate.
                startMsgCount = moBaton.Messages.Count;
                if (!CanUserDoThisOperation(objectId, CEnumerator.RequestForInformation.Operations.GetRFIDetails, ref isProceedToGetRFIDetails))
                {
                    if (startMsgCount == moBaton.Messages.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 16));
                    }
                    return _enumResult;
                }

                if (isProceedToGetRFIDetails)
                {
                    // Any result other than Valid returns Failed without adding a message here.
                    if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.RFI, objectId, CEnumerator.RequestForInformation.Security.Access, moBaton.msLoginName) != CEnumerator.SecurityAccess.Valid)
                        return _enumResult;
                }

                // The filter SQL from MakeFilterCondition is wrapped as " AND ( ... )", so an OR
                // inside it cannot widen the RFI id condition; "A OR B" becomes " AND ( A OR B )".
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sqlCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sqlCondition.Length > 0)
                    {
                        sqlCondition = " AND " + "( " + sqlCondition + " )";
                    }
                }
                // For objectId 42 with a filter this gives "AND RH.RFI_ID = 42 AND ( ... )". Every
                // dataset query below takes this text as its first argument.
                sqlCondition = "AND RH.RFI_ID = " + objectId + sqlCondition;

                // Keys are response dataset names. Each block below uses a different key, so Add
                // never meets a duplicate.
                sqlQueryDictionary = new Dictionary<string, string>();

                // Each block runs when the selector is null or contains its index. The indices
                // used are 0–5 and 7–9; 6 and any other number select nothing. For example [0,4]
                // yields only RFI_DETAILS and RFI_CONVERSATIONS, and an empty list sends an empty
                // dictionary to GetData.
                if (dataSetRequiredList == null || dataSetRequiredList.Contains(0))
                {
                    // doGet_RFI_DETAILS
                    lstArgs = new List<string>();
                    lstArgs.Add(sqlCondition);
                    // The arguments are positional for the GET_RFI_DETAILS template: condition,
                    // two language-specific column names, then the current user id.
                    lstArgs.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    lstArgs.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                    lstArgs.Add(moBaton.iUserId.ToString());
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_DETAILS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_DETAILS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(1))
                {
                    // doGet_RFI_OBJECTS
                    lstArgs = new List<string>();
                    lstArgs.Add(sqlCondition);
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_OBJECTS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_OBJECTS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(2))
                {
                    // doGet_RFI_RECIPIENTS
                    lstArgs = new List<string>();
                    lstArgs.Add(sqlCondition);
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_RECIPIENTS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_RECIPIENTS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(3))
                {
                    // doGet_RFI_REFFERENCES
                    lstArgs = new List<string>();
                    lstArgs.Add(sqlCondition);
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_REFFERENCES.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_REFFERENCES, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(4))
                {
                    // doGet_RFI_CONVERSATIONS
                    lstArgs = new List<string>();
                    // Adds visibility rules for conversations. Conversation and ResolvedRFA rows
                    // are always kept. Plan rows are kept only when SEND_BY is set or the current
                    // user is a To recipient of this RFI.
                    lstArgs.Add(sqlCondition + string.Format(@" AND ((CONVERSATION_TYPE = {1}
                                            AND (SEND_BY IS NOT NULL OR EXISTS(SELECT 1 FROM RFI_RECIPIENTS RR WHERE RR.RFI_ID = RH.RFI_ID AND RR.RECIPIENT_TYPE = {3} AND RR.USER_ID = {4})))
                                            OR CONVERSATION_TYPE IN({0},{2}))", (int)CEnumerator.RequestForInformation.ConversationType.Conversation, (int)CEnumerator.RequestForInformation.ConversationType.Plan, (int)CEnumerator.RequestForInformation.ConversationType.ResolvedRFA, (int)CEnumerator.RequestForInformation.RecipientType.To, moBaton.iUserId));
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_CONVERSATIONS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_CONVERSATIONS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(5))
                {
                    // doGet_RFI_CONVERSATION_ATTACHMENTS
                    lstArgs = new List<string>();
                    // Uses the same visibility rule as the conversation list, so attachments are
                    // returned only for conversations the user can see.
                    lstArgs.Add(sqlCondition + string.Format(@" AND ((CONVERSATION_TYPE = {1}
                                            AND (SEND_BY IS NOT NULL OR EXISTS(SELECT 1 FROM RFI_RECIPIENTS RR WHERE RR.RFI_ID = RH.RFI_ID AND RR.RECIPIENT_TYPE = {3} AND RR.USER_ID = {4})))
                                            OR CONVERSATION_TYPE IN({0},{2}))", (int)CEnumerator.RequestForInformation.ConversationType.Conversation, (int)CEnumerator.RequestForInformation.ConversationType.Plan, (int)CEnumerator.RequestForInformation.ConversationType.ResolvedRFA, (int)CEnumerator.RequestForInformation.RecipientType.To, moBaton.iUserId));
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_CONVERSATION_ATTACHMENTS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_CONVERSATION_ATTACHMENTS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(7))
                {
                    // doGet_RFI_FORWARDS
                    lstArgs = new List<string>();
                    // Forward and InternalForward entries are visible when the user created them,
                    // created their parent conversation, or is a recipient of either. They use the
                    // GET_RFI_CONVERSATIONS template but are stored under the RFI_FORWARDS key.
                    lstArgs.Add(sqlCondition + string.Format(@" AND (RFIC.CONVERSATION_TYPE IN({0},{1})
                                            AND (RFIC.CREATED_BY = {2}
												OR EXISTS(SELECT 1 FROM RFI_CONVERSATIONS PR WHERE PR.CREATED_BY = {2} AND PR.RFI_CONVERSATION_ID = RFIC.PARENT_RFI_CONVERSATION_ID) 
												OR EXISTS(SELECT 1 FROM RFI_CONVERSATION_RECIPIENTS RCR WHERE RCR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RCR.USER_ID = {2})
                                                OR EXISTS(SELECT 1 FROM RFI_CONVERSATION_RECIPIENTS RCR WHERE RCR.RFI_CONVERSATION_ID = RFIC.PARENT_RFI_CONVERSATION_ID AND RCR.USER_ID = {2})))", (int)CEnumerator.RequestForInformation.ConversationType.Forward, (int)CEnumerator.RequestForInformation.ConversationType.InternalForward, moBaton.iUserId));
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_FORWARDS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_CONVERSATIONS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(8))
                {
                    // doGet_RFI_FORWARD_ATTACHMENTS
                    lstArgs = new List<string>();
                    // Applies the same forward visibility to attachments, through the attachment
                    // template, under RFI_FORWARD_ATTACHMENTS.
                    lstArgs.Add(sqlCondition + string.Format(@" AND (CONVERSATION_TYPE IN({0},{1})
                                            AND (RFIC.CREATED_BY = {2}
												OR EXISTS(SELECT 1 FROM RFI_CONVERSATIONS PR WHERE PR.CREATED_BY = {2} AND PR.RFI_CONVERSATION_ID = RFIC.PARENT_RFI_CONVERSATION_ID) 
												OR EXISTS(SELECT 1 FROM RFI_CONVERSATION_RECIPIENTS RCR WHERE RCR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RCR.USER_ID = {2})
                                                OR EXISTS(SELECT 1 FROM RFI_CONVERSATION_RECIPIENTS RCR WHERE RCR.RFI_CONVERSATION_ID = RFIC.PARENT_RFI_CONVERSATION_ID AND RCR.USER_ID = {2})))", (int)CEnumerator.RequestForInformation.ConversationType.Forward, (int)CEnumerator.RequestForInformation.ConversationType.InternalForward, moBaton.iUserId));
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_FORWARD_ATTACHMENTS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_CONVERSATION_ATTACHMENTS, lstArgs));
                }

                if (dataSetRequiredList == null || dataSetRequiredList.Contains(9))
                {
                    // doGet_RFI_FORWARDED_RECIPIENTS
                    lstArgs = new List<string>();
                    // This rule is narrower than the forward list: only the creator of the forward
                    // or one of its direct recipients qualifies, and parent-conversation links are
                    // not considered.
                    lstArgs.Add(sqlCondition + string.Format(@" AND (RFIC.CONVERSATION_TYPE IN({0},{1})
                                            AND (RFIC.CREATED_BY = {2} OR EXISTS(SELECT 1 FROM RFI_CONVERSATION_RECIPIENTS RCR WHERE RCR.RFI_CONVERSATION_ID = RFIC.RFI_CONVERSATION_ID AND RCR.USER_ID = {2})))", (int)CEnumerator.RequestForInformation.ConversationType.Forward, (int)CEnumerator.RequestForInformation.ConversationType.InternalForward, moBaton.iUserId));
                    sqlQueryDictionary.Add(CGlobal.ResponseDatasetName.RFI_FORWARDED_RECIPIENTS.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.RFI, (int)CEnumerator.RequestForInformation.SQLs.GET_RFI_RECIPIENT_DETAILS, lstArgs));
                }

                // All selected queries go to the database in one call, and the returned DataList
                // replaces the response's DataList.
                oDataResponse.DataList = oDbManager.GetData(sqlQueryDictionary).DataList;

                _enumResult = CEnumerator.ReturnCode.Success;
                return _enumResult;
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument of RFI message 1, and the method returns
                // Failed.
                sqlArgsList = new List<string>();
                sqlArgsList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, sqlArgsList));
                return _enumResult;
            }
            finally
            {
                // Runs on every exit, including the early returns, so ProcessStatus always matches
                // the returned code.
                moBaton.Messages.ProcessStatus = (int)_enumResult;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiagnostics = null;
                oDbManager = null;
                sqlArgsList = null;
                lstArgs = null;
                sqlQueryDictionary = null;
                oUtility = null;
            }
        }
    }
}
