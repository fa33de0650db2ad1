/*
 * Reads meeting type data for CMeeting: one method fetches the record for a single id taken from
 * the request's property list, the other runs a list search narrowed by optional filter criteria.
 * Both follow the same pattern. They start a diagnostics trace on the shared baton and validate
 * the request, posting an insufficient-parameters message with ProcessStatus -1 on bad input. They
 * then build a one-entry map from a key to SQL taken from the SQL bank, hand it to
 * CDBManager.GetData and set ProcessStatus to 1. An exception becomes an exception-occurred
 * message carrying ex.Message, with ProcessStatus left untouched, and the trace is ended in
 * finally.
 */
using System;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Returns the GetData result for one meeting type id, or null when the request, its
        /// property list or a usable id is missing.
        /// </summary>
        public DataResponse GetMeetingTypeOperationLinkDetails(DataRequest oMeetingTypeDetailsRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lsParameters = null;
            List<string> lsFilter = null;
            Dictionary<string, string> loSQLCollection = null;
            DataResponse getMeetingTypeDetailsResponse = null;
            // -1 acts as "not found"; any value below 1 is rejected after the scan.
            long lMEETING_TYPE_ID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                if (oMeetingTypeDetailsRequest == null ||
                    oMeetingTypeDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                        (int)CMsgNoHub.MessageNumber.INSUFFICIENT_PARAMETERS_ENTERED),
                        string.Empty, -1,
                        -1,
                        "", 1,
                        null, CEnumerator.MessageType.Info, null);

                    moBaton.Messages.ProcessStatus = -1;

                    return getMeetingTypeDetailsResponse;
                }

                // Takes the first property whose name matches MEETING_TYPE_ID in any letter case
                // and whose value is a boxed long. For example, PROPERTY "meeting_type_id" with
                // PROPERTY_VALUE 42L yields 42, but the same value boxed as an int is skipped,
                // leaving -1 and failing the check below.
                for (int i = 0; i < oMeetingTypeDetailsRequest.objectProperties.Count; i++)
                {
                    if (oMeetingTypeDetailsRequest.objectProperties[i].PROPERTY is string &&
                        (oMeetingTypeDetailsRequest.objectProperties[i].PROPERTY as string).ToUpper() == "MEETING_TYPE_ID" &&
                        oMeetingTypeDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lMEETING_TYPE_ID = (long)oMeetingTypeDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        break;
                    }
                }

                // Catches both a missing id and a supplied id of zero or less.
                if (lMEETING_TYPE_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                        (int)CMsgNoHub.MessageNumber.INSUFFICIENT_PARAMETERS_ENTERED),
                        string.Empty, -1,
                        -1,
                        "", 1,
                        null, CEnumerator.MessageType.Info, null);

                    moBaton.Messages.ProcessStatus = -1;

                    return getMeetingTypeDetailsResponse;
                }

                lsFilter = new List<string>();
                // The id is passed as text in the filter list that GetSQL uses to build the
                // MEETING_TYPE_DETAILS statement.
                lsFilter.Add(lMEETING_TYPE_ID.ToString());

                loSQLCollection = new Dictionary<string, string>();
                loSQLCollection.Add("MEETING_TYPE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CSQLBankMeta.CommandID.MEETING_TYPE_DETAILS, lsFilter));

                getMeetingTypeDetailsResponse = new DataResponse();
                // The DataResponse created just above is replaced by whatever GetData returns for
                // the keyed SQL collection.
                getMeetingTypeDetailsResponse = oDBManager.GetData(loSQLCollection);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lsParameters = new List<string>();
                lsParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                    (int)CMsgNoHub.MessageNumber.EXCEPTION_OCCURRED, lsParameters),
                    string.Empty, -1,
                    -1,
                    "", 1,
                    null, CEnumerator.MessageType.Info, null);
            }
            finally
            {
                // Because this runs in finally, the End trace is written on the early returns and
                // after exceptions as well as on success.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                lsParameters = null;
                lsFilter = null;
                loSQLCollection = null;
            }

            return getMeetingTypeDetailsResponse;
        }

        /// <summary>
        /// Returns the GetData result of the meeting type list search, or null when the request
        /// itself is null; a request with no filter criteria searches without extra conditions.
        /// </summary>
        public DataResponse GetMeetingTypeOperationLinkList(DataRequest getMeetingTypeListRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> lsParameters = null;
            List<string> lsFilter = null;
            Dictionary<string, string> loSQLCollection = null;
            DataResponse getMeetingTypeListResponse = null;
            string sFilterCondition = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oUtility = new CUtility(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                if (getMeetingTypeListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_TYPE,
                        (int)CMsgNoHub.MessageNumber.INSUFFICIENT_PARAMETERS_ENTERED),
                        string.Empty, -1,
                        -1,
                        "", 1,
                        null, CEnumerator.MessageType.Info, null);

                    moBaton.Messages.ProcessStatus = -1;

                    return getMeetingTypeListResponse;
                }

                if (getMeetingTypeListRequest.filterCriteria != null &&
                    getMeetingTypeListRequest.filterCriteria.Count > 0)
                {
                    // MakeFilterCondition turns the criteria into a condition string; an empty
                    // result adds nothing to the query.
                    sFilterCondition = oUtility.MakeFilterCondition(getMeetingTypeListRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // For example, a condition X becomes " AND ( X )", so the parentheses keep
                        // any OR inside X from escaping the added AND.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                loSQLCollection = new Dictionary<string, string>();
                lsFilter = new List<string>();
                // The filter list always holds exactly one entry, an empty string when there is no
                // condition, so GetSQL receives the same number of parameters on every call.
                if (sFilterCondition.Length > 0)
                {
                    lsFilter.Add(sFilterCondition);
                }
                else
                {
                    lsFilter.Add(string.Empty);
                }
                loSQLCollection.Add("MEETING_TYPE", CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CSQLBankMeta.CommandID.MEETING_TYPE_LIST_SEARCH, lsFilter));

                getMeetingTypeListResponse = new DataResponse();
                getMeetingTypeListResponse = oDBManager.GetData(loSQLCollection);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // Only the exception text is passed to the message, and the method then returns
                // whatever response was assigned before the failure, normally null.
                lsParameters = new List<string>();
                lsParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING_TYPE,
                    (int)CMsgNoHub.MessageNumber.EXCEPTION_OCCURRED, lsParameters),
                    string.Empty, -1,
                    -1,
                    "", 1,
                    null, CEnumerator.MessageType.Info, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                lsParameters = null;
                lsFilter = null;
                loSQLCollection = null;
                oUtility = null;
            }

            return getMeetingTypeListResponse;
        }
    }
}
