/*
 * Fetches recommendation data for a tender revision and lets the caller pick which result sets to
 * load. The tender id, revision number and an optional list of section numbers are read from the
 * request's properties, and the filter criteria become an AND clause. One stored SQL statement is
 * added per selected section, then a single CDBManager.GetData call runs them all; with no section
 * list, both sections are loaded. Errors are queued as messages on the shared moBaton under the
 * Logistics module, and null is returned whenever the method stops early or fails before the data
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Web;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static System.Net.WebRequestMethods;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CTender
    {
        public DataResponse GetRecommendationDetails(DataRequest oGetRecommendationDetailsRequest)
        {
            // Created before the try so the finally block can log the exit on every path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oErrorBody = null;
            List<string> oQueryList = null;
            Dictionary<string, string> oStatements = null;
            DataResponse oGetRecommendationDetailsResponse = null;
            string sFilterCondition = string.Empty;
            // Both stay -1 when their property is missing or not a long. Neither is checked
            // afterwards, so "-1" is what the queries then receive.
            long iTenderID = -1;
            long iIntRevNo = -1;
            CUtility oUtility = null;
            CTools oTools = new CTools(ref moBaton);
            // Null means no section selection was sent, which the checks below read as "load every
            // section".
            List<int> filter = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // Only a null request or property list is rejected here. An empty property list
                // passes and leads to queries built with the default -1 ids.
                if ((oGetRecommendationDetailsRequest == null) ||
                    (oGetRecommendationDetailsRequest.objectProperties == null) )
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.Logistics, 2, null, 1),
                        string.Empty,
                        -1,
                        -1,
                        string.Empty,
                        1,
                        null,
                        MessageType.Blocking,
                        null,
                        ReturnCode.ProcessingError
                        );
                    moBaton.Messages.ProcessStatus = -1;
                    return oGetRecommendationDetailsResponse;
                }

                // Names are matched upper-cased, and a repeated name overwrites the value read
                // earlier.
                for (int i = 0; i < oGetRecommendationDetailsRequest.objectProperties.Count; i++)
                {
                    if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY is string 
                        &&
                        string.Equals(oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY.ToUpper(), "TENDER_ID"))
                    {
                        if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iTenderID = oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY is string
                        &&
                        string.Equals(oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY.ToUpper(), "INT_REV_NO"))
                    {
                        if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iIntRevNo = oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY is string
                        &&
                        string.Equals(oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY.ToUpper(), "RECOMMENDATION_PROPERTIES"))
                    {
                        // The conversion to a list of longs serves only as the type test; the ints
                        // actually kept come from the second conversion. If
                        // RECOMMENDATION_PROPERTIES appears twice, the later list replaces the
                        // earlier one rather than adding to it.
                        if (oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            filter = new List<int>();
                            filter.AddRange(oGetRecommendationDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);
                if (oGetRecommendationDetailsRequest.filterCriteria != null &&
                    oGetRecommendationDetailsRequest.filterCriteria.Count > 0)
                {
                    // A non-empty clause is wrapped as " AND ( ... )" so the stored statements can
                    // append it; an empty result stays empty.
                    sFilterCondition = oUtility.MakeFilterCondition(oGetRecommendationDetailsRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                oStatements = new Dictionary<string, string>();

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // Section 1 adds RECOMMENDATION_VENDORS from statement 38. For example, a
                // selection of [2] skips this block, while no list or [1, 2] includes it.
                if(filter == null || filter.Contains(1))
                {
                    // Both statements take the same positional list: tender id, revision number,
                    // then the filter clause or an empty string, e.g. ["42","3",""].
                    oQueryList = new List<string>();
                    oQueryList.Add(iTenderID.ToString());
                    oQueryList.Add(iIntRevNo.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oQueryList.Add(sFilterCondition);
                    }
                    else
                    {
                        oQueryList.Add(string.Empty);
                    }
                    oStatements.Add("RECOMMENDATION_VENDORS", CSQLManager.GetSQL(Modules.Logistics, 38, oQueryList));
                }

                // Section 2 adds RECOMMENDATION_ATTACHMENTS from statement 39. A selection
                // containing neither 1 nor 2 leaves the dictionary empty, and GetData is still
                // called with it.
                if (filter == null || filter.Contains(2))
                {
                    oQueryList = new List<string>();
                    oQueryList.Add(iTenderID.ToString());
                    oQueryList.Add(iIntRevNo.ToString());
                    if (sFilterCondition.Length > 0)
                    {
                        oQueryList.Add(sFilterCondition);
                    }
                    else
                    {
                        oQueryList.Add(string.Empty);
                    }
                    oStatements.Add("RECOMMENDATION_ATTACHMENTS", CSQLManager.GetSQL(Modules.Logistics, 39, oQueryList));
                }

                oGetRecommendationDetailsResponse = oDBManager.GetData(
                    oStatements,
                    false,
                    null
                );
                // The success status is set only once GetData has returned without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1. The response stays null
                // if the failure came before GetData.
                oErrorBody = new List<string>();
                oErrorBody.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.Logistics, 1, oErrorBody, 1),
                    string.Empty,
                    -1,
                    -1,
                    string.Empty,
                    1,
                    null,
                    MessageType.Blocking,
                    null,
                    ReturnCode.ProcessingError
                    );
            }
            finally
            {
                // Logs the exit on every path, the early return included.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oTools = null;
                oErrorBody = null;
                oQueryList = null;
                oStatements = null;
                oUtility = null;
            }
            return oGetRecommendationDetailsResponse;
        }
    }
}
