/*
 * Retrieves details for one or more risk actions. The method reads the request's property list to
 * collect either a single action id or a list of ids, plus optional section selectors. It builds
 * one SQL statement per selected section (action, actionee details, notify details) with
 * CSQLManager.GetSQL. All of them run in one CDBManager.GetData call. Outcome and errors are
 * reported through the shared moBaton message list and its ProcessStatus, so callers should
 * inspect moBaton as well as the returned response.
 */
using System;
using System.DirectoryServices;
using System.Collections.Generic;
using System.Linq;
using System.Web.Configuration;

using System.Data;
using System.Data.SqlClient;


using Wrench_SQLBank;
using Wrench_MessageBank;
using CMsgManager = Wrench_MessageBank.CMsgManager;

using Wrench_Utilities;
using CProcessLog = Wrench_Utilities.CProcessLog;

using Wrench_FileManager;

using Wrench_Radar;

using Wrench_DataContract;
using CEnumerator = Wrench_Shared.CEnumerator;
using CBaton = Wrench_Shared.CBaton;
using CMessages = Wrench_Shared.CMessages;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        /// <summary>
        /// Returns null when the request or its properties are missing or no usable id is supplied;
        /// in those cases the reason is only in moBaton.Messages.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetRiskActionDetails(Wrench_DataContract.Utilities.DataRequest oRiskActionDetailsRequest)
        {
            // Entry diagnosis here is paired with the EXIT diagnosis in the finally block, so both
            // run on every path, including early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<String> lsMessageParameters = null;
            List<String> lsDBParameters = null;
            Dictionary<String, String> loSQLParam = null;

           Wrench_DataContract.Utilities.DataResponse oRiskActionDetailsResponse = null;

            string sSQL = string.Empty;
            string sWhere = string.Empty;
            string sOrderby = string.Empty;

            // -1 marks "no single id given"; any value below 1 is later treated as absent.
            long lRiskActionId = -1;

            List<Int64> lstGetQueryType = null;
            List<Int64> lstRiskActionId = null;
            // Comma-separated distinct ids from the list form; when it stays empty the single id
            // is used instead.
            string lActionIds = string.Empty;

            // Set when no section selector was supplied, so all three sections are queried.
            bool bQryAll = false;

            try
            {
                oDiag.WrenchDiagnosis();

                // Is the service reading an invalid namespace?
                if (oRiskActionDetailsRequest == null || oRiskActionDetailsRequest.objectProperties == null)
                {
                    /*--------------------------------------/
                    // ERROR:  MISSING PARAMETER(S): 
                    /--------------------------------------*/

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT, CRiskManagement.RISK_CONTROL_SCREEN_CODES_CALLERROR.MISSING_PARAM),
                                            "", CProcessLog.ERR_NAMESPACE_NOT_DEF);
                    // Status is set before returning so callers can tell this failure apart from
                    // success.
                    moBaton.Messages.ProcessStatus = CProcessLog.ERR_NAMESPACE_NOT_DEF;
                    return oRiskActionDetailsResponse;
                }

                lstGetQueryType = new List<long>();
                lstRiskActionId = new List<Int64>();

                for (int counter = 0; counter < oRiskActionDetailsRequest.objectProperties.Count; counter++)
                {
                    // Property names are matched case-insensitively against the enum member's
                    // name.
                    if (oRiskActionDetailsRequest.objectProperties[counter].PROPERTY is string && ((string)oRiskActionDetailsRequest.objectProperties[counter].PROPERTY).ToUpper() == Convert.ToString(CRiskManagement.RISK_ACTION_COLUMNS.RISK_ACTION_ID).ToUpper())
                    {
                        if (oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE is long)
                        {
                            // A repeated single-id property overwrites the earlier one, so the
                            // last one wins.
                            lRiskActionId = Convert.ToInt64(oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE);
                        }
                        else if (oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE.ToObject<List<Int64>>() is List<Int64>)
                        {
                            // List-form ids accumulate across repeated properties rather than
                            // replacing each other.
                            lstRiskActionId.AddRange(oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE.ToObject<List<Int64>>());
                        }
                    }

                    // Section selectors are recorded only when the value is a long; other value
                    // types are silently ignored.
                    if (oRiskActionDetailsRequest.objectProperties[counter].PROPERTY is string && ((string)oRiskActionDetailsRequest.objectProperties[counter].PROPERTY).ToUpper() == Convert.ToString(CRiskManagement.RISK_METADATA_COLUMNS.RISK_ACTION_PROPERTIES).ToUpper())
                    {
                        if (oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE is long)
                        {
                            lstGetQueryType.Add(Convert.ToInt64(oRiskActionDetailsRequest.objectProperties[counter].PROPERTY_VALUE));
                        }
                    }
                }

                // Example: id left at -1 and an empty list fails here, while id 0 with list [4]
                // passes because the list has entries.
                if (lRiskActionId < 1 && lstRiskActionId.Count < 1)
                {
                    /*--------------------------------------/
                    // ERROR:MISSING REQUIRED PARAMETER(S)
                    /--------------------------------------*/

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_CONTROL, CRiskManagement.RISK_CONTROL_SCREEN_CODES.MISSING_REQ_PARAM),
                                            "", CProcessLog.ERR_NAMESPACE_NOT_DEF);
                    moBaton.Messages.ProcessStatus = CProcessLog.ERR_NAMESPACE_NOT_DEF;
                    return oRiskActionDetailsResponse;
                }

                if (lstRiskActionId.Count > 0)
                {
                    // Example: ids [5, 3, 5] become "5,3"; duplicates are dropped and first-seen
                    // order is kept.
                    lActionIds = string.Join(",", lstRiskActionId.Select(x=> x).Distinct().ToArray());
                }

                loSQLParam = new Dictionary<string, string>();
                CDBManager _oDB = new CDBManager(ref moBaton);

                // This empty response is what gets returned if an exception occurs before GetData
                // completes.
                oRiskActionDetailsResponse = new Wrench_DataContract.Utilities.DataResponse();
                // The list is never null at this point, so in practice only the empty check
                // decides bQryAll.
                if (lstGetQueryType == null || lstGetQueryType.Count < 1)
                {
                    bQryAll = true;
                }

                //running query for each of the types
                if (lstGetQueryType.Contains(Convert.ToInt64(CRiskManagement.RISK_METADATA_COLUMNS.RISK_ACTION)) || bQryAll)
                {
                    lsDBParameters = new List<string>();
                    // The list form takes precedence: with single id 7 and list [5], the query
                    // receives "5" and 7 is ignored.
                    lsDBParameters.Add(String.IsNullOrEmpty(lActionIds) ? lRiskActionId.ToString() : lActionIds);
                    // The section name is the dictionary key, so each result set can be identified
                    // by section in the response; each section is added at most once.
                    loSQLParam.Add(Convert.ToString(CRiskManagement.RISK_METADATA_COLUMNS.RISK_ACTION), CSQLManager.GetSQL(CEnumerator.Modules.RISK_MANAGEMENT, CRiskManagement.QUERY_TYPE.RISK_ACTION, lsDBParameters));
                }
                if (lstGetQueryType.Contains(Convert.ToInt64(CRiskManagement.RISK_METADATA_COLUMNS.RISK_ACTIONEE_DTL)) || bQryAll)
                {
                    lsDBParameters = new List<string>();
                    lsDBParameters.Add(String.IsNullOrEmpty(lActionIds) ? lRiskActionId.ToString() : lActionIds);
                    loSQLParam.Add(Convert.ToString(CRiskManagement.RISK_METADATA_COLUMNS.RISK_ACTIONEE_DTL), CSQLManager.GetSQL(CEnumerator.Modules.RISK_MANAGEMENT, CRiskManagement.QUERY_TYPE.RISK_ACTIONEE_DTL, lsDBParameters));
                }
                if (lstGetQueryType.Contains(Convert.ToInt64(CRiskManagement.RISK_METADATA_COLUMNS.RISK_NOTIFY_DTL)) || bQryAll)
                {
                    lsDBParameters = new List<string>();
                    lsDBParameters.Add(String.IsNullOrEmpty(lActionIds) ? lRiskActionId.ToString() : lActionIds);
                    loSQLParam.Add(Convert.ToString(CRiskManagement.RISK_METADATA_COLUMNS.RISK_NOTIFY_DTL), CSQLManager.GetSQL(CEnumerator.Modules.RISK_MANAGEMENT, CRiskManagement.QUERY_TYPE.RISK_NOTIFY_DTL, lsDBParameters));
                }

                // All collected queries run in one call, and its result replaces the empty
                // response.
                oRiskActionDetailsResponse = _oDB.GetData(loSQLParam);
                // Success is set only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = CProcessLog.SUCCESSFUL;
            }
            catch (Exception ex)
            {
                // The exception text becomes a parameter of the general error message;
                // ProcessStatus is not updated in this branch.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT, CRiskManagement.RISK_CONTROL_SCREEN_CODES.GENERAL_ERROR, lsMessageParameters),
                                        "", CProcessLog.ERR_NAMESPACE_NOT_DEF);
            }
            finally 
            {
                // Exit diagnosis runs on every path, including the early returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                lsMessageParameters = null;
                lsDBParameters = null;
                loSQLParam = null;
                lstGetQueryType = null;
                lstRiskActionId = null;
            }
            // Yields null on validation failure or an exception before the response was created,
            // an empty response on a later exception, and GetData's result otherwise.
            return oRiskActionDetailsResponse;
        }
    }
}
