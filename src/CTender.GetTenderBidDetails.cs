/*
 * Provides two readers on the partial CTender class that build stored SQL from a request and
 * return the rows through CDBManager.GetData. GetPOList reads a tender id and optional filter
 * criteria and fetches one PO_LIST result set. GetTenderBidDetails reads a tender id and an
 * optional selection of bid properties, then adds one statement per selected property; the
 * selection may arrive as a single number, a typed list or a convertible JSON value. Without a
 * selection, both of its result sets are loaded. Both methods queue messages on the shared
 * moBaton, set ProcessStatus from the VareNumbers constants, and return null when they stop early
 * or fail before the data call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Newtonsoft.Json.Linq;

namespace PelvaNix
{
    public partial class CTender
    {

        #region ReportDetails
        /// <summary>
        /// Returns the PO_LIST result set for one tender, narrowed by any filter criteria in the
        /// request.
        /// </summary>
        public DataResponse GetPOList(DataRequest oGetPOListRequest)
        {
            /*
            Purpose					: This method is used to Get the PO List
            Parameters              : 
            Return Value			: Object(POList)
            */
            // Step -1 - Instantiate the diagnostics, failure return and others
            CDiagnostics oDiagnostics = null;
            DataResponse oGetPOListResponse = null; // Failure return - null object, Success return - business object that is updated
            List<string> lsMessageParameters = null;
            try
            {
                // Diagnostics are created inside the try, and the finally block uses them to log
                // the end on every exit path, early return included.
                oDiagnostics = new CDiagnostics(ref this.moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_START);
                // Stays -1 unless a long TENDER_ID is found. It is not checked afterwards, so "-1"
                // reaches the query when the property is missing.
                long tenderId = -1;
                CTools utilities = new CTools(ref this.moBaton);
                // Only a null request is rejected here. objectProperties is not tested, so a null
                // list throws on Count and ends in the catch as a system error.
                if (oGetPOListRequest == null)
                {
                    //what do you want if there is no input request. create and send a message and return
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                        CEnumerator.Modules.TENDER,
                                        (int)CEnumerator.MessageCodeTender.PARAM_OBJECT_ISNULL),
                                        string.Empty,
                                        (int)CEnumerator.VareNumbers.NOT_USED,
                                        (int)CEnumerator.VareNumbers.NOT_USED,
                                        string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.VareNumbers.STATUS_FAILURE;
                    return oGetPOListResponse; // return the fail result
                }
                // Names are matched upper-cased, and a repeated TENDER_ID overwrites the earlier
                // one. Only long values are accepted here, whereas GetTenderBidDetails also takes
                // int.
                for (int i = 0; i < oGetPOListRequest.objectProperties.Count; i++)
                {
                    if (oGetPOListRequest.objectProperties[i].PROPERTY != null
                        && oGetPOListRequest.objectProperties[i].PROPERTY is string
                        && oGetPOListRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID")
                    {
                        if (oGetPOListRequest.objectProperties[i].PROPERTY_VALUE != null
                            && oGetPOListRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {

                            tenderId = oGetPOListRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }
                CUtility oUtility = new CUtility(ref moBaton);
                string whereCondition = string.Empty;
                if (oGetPOListRequest.filterCriteria != null && oGetPOListRequest.filterCriteria.Count > 0)
                {
                    // A non-empty clause is wrapped for appending to the stored WHERE clause; for
                    // example, "PO_NO = 5" becomes " AND ( PO_NO = 5 )".
                    whereCondition = oUtility.MakeFilterCondition(oGetPOListRequest.filterCriteria);
                    if (whereCondition.Length > 0)
                    {
                        whereCondition = " AND " + "( " + whereCondition + " )";
                    }
                }
                Dictionary<string, string> dctData = new Dictionary<string, string>();
                List<string> lsParams = new List<string>();
                // The PO_LIST statement takes the tender id first and the filter clause or an
                // empty string second, e.g. ["42",""].
                lsParams.Add(tenderId.ToString());
                if (whereCondition.Length > 0)
                {
                    lsParams.Add(whereCondition);
                }
                else
                {
                    lsParams.Add(string.Empty);
                }
                dctData.Add("PO_LIST", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjectCode.PO_LIST, lsParams));

                oGetPOListResponse = new DataResponse();

                CDBManager oTenderDBManager = new CDBManager(ref this.moBaton);
                // GetData's response replaces the empty one created just above. The success status
                // is set only after GetData returns without throwing.
                oGetPOListResponse = oTenderDBManager.GetData(dctData, false);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.VareNumbers.STATUS_SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the SYSTEM_ERROR message sent to the
                // console log channel. The response stays null if the failure came before GetData.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                            CEnumerator.Modules.TENDER,
                                            (int)CEnumerator.MessageCode.SYSTEM_ERROR,
                                            lsMessageParameters,
                                            (int)CEnumerator.DisplayChannel.CONSOLE_LOG),
                                            string.Empty, //ErrorInView
                                            (int)CEnumerator.VareNumbers.NOT_USED,
                                            (int)CEnumerator.VareNumbers.NOT_USED, 
                                            string.Empty); //©FunctionName //Message type Not Set
            }
            finally
            {
                // Logs the end on every exit, including the early return for a null request.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                lsMessageParameters = null;
            }
            return oGetPOListResponse; // Success return - business object that is updated
        }
        #endregion

        #region GetTenderBidDetails
        /// <summary>
        /// Returns bid result sets for one tender, limited to the bid properties the caller
        /// selects.
        /// </summary>
        public DataResponse GetTenderBidDetails(DataRequest oGetTenderBidDetailsRequest)
        {
            /*
            Purpose					: This method is used to Get the Tender Bid Details
            Parameters              : 
            Return Value			: Object(Tender Bid Details)
            */
            // Step -1 - Instantiate the diagnostics, failure return and others
            CDiagnostics oDiagnostics = null;
            List<string> lsMessageParameters = null;
            DataResponse oGetTenderBidDetailsResponse = null; // Failure return - null object, Success return - business object that is updated
            try
            {
                oDiagnostics = new CDiagnostics(ref this.moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_START);
                // Stays -1 unless a long or int TENDER_ID is found, and it is not checked
                // afterwards. Alongside it, a null bidProperties means no selection, which later
                // loads both result sets.
                long tenderId = -1;
                string filterCondition = string.Empty;
                List<int> bidProperties = null;

                CTools utilities = new CTools(ref this.moBaton);
                // A null request or property list is rejected with PARAM_OBJECT_ISNULL and
                // STATUS_FAILURE, and null is returned.
                if (oGetTenderBidDetailsRequest == null || oGetTenderBidDetailsRequest.objectProperties == null)
                {
                    //what do you want if there is no input request. create and send a message and return
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                        CEnumerator.Modules.TENDER,
                                        (int)CEnumerator.MessageCodeTender.PARAM_OBJECT_ISNULL),
                                        string.Empty,
                                        (int)CEnumerator.VareNumbers.NOT_USED,
                                        (int)CEnumerator.VareNumbers.NOT_USED,
                                        string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.VareNumbers.STATUS_FAILURE;
                    return oGetTenderBidDetailsResponse; // return the fail result
                }
                for (int i = 0; i < oGetTenderBidDetailsRequest.objectProperties.Count; i++)
                {
                    if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY != null
                        && oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY is string
                        && oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID")
                    {
                        // Accepts a long or an int; an int widens to long on assignment. A value
                        // of any other type leaves tenderId at -1.
                        if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE != null
                            && (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE is long 
                            || oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE is int))
                        {
                            tenderId = oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY != null
                        && oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY is string
                        && oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_BID_PROPERTIES")
                    {
                        // A single number becomes a one-element selection cast to int; for
                        // example, 2 becomes [2]. Each occurrence of this property replaces any
                        // earlier selection.
                        if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE is long
                        || oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            bidProperties = new List<int>();
                            bidProperties.Add((int)oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            bidProperties = new List<int>();
                            bidProperties = oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            bidProperties = new List<int>();
                            bidProperties.AddRange(oGetTenderBidDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                CUtility oUtility = new CUtility(ref moBaton);
                if (oGetTenderBidDetailsRequest.filterCriteria != null && oGetTenderBidDetailsRequest.filterCriteria.Count > 0)
                {
                    // A non-empty clause is wrapped as " AND ( ... )"; an empty result leaves
                    // filterCondition empty.
                    filterCondition = oUtility.MakeFilterCondition(oGetTenderBidDetailsRequest.filterCriteria);
                    if (filterCondition.Length > 0)
                    {
                        filterCondition = " AND " + "( " + filterCondition + " )";
                    }
                }
                Dictionary<string, string> dctData = new Dictionary<string, string>();

                CDBManager oTenderDBManager = new CDBManager(ref this.moBaton);

                // With no selection, both blocks run; otherwise membership decides. For example, a
                // selection holding only TenderBidProperty.BID adds just the BID_ATTACHMENTS
                // entry, and an empty selection adds none, so GetData receives an empty
                // dictionary.
                if (bidProperties == null || bidProperties.Contains((int)CEnumerator.TenderBidProperty.ATTACHMENT))
                {
                    // Both statements take the tender id first and the filter clause or an empty
                    // string second, e.g. ["42",""].
                    List<string> lsParams = new List<string>();
                    lsParams.Add(tenderId.ToString());
                    if (filterCondition.Length > 0)
                    {
                        lsParams.Add(filterCondition);
                    }
                    else
                    {
                        lsParams.Add(string.Empty);
                    }
                    dctData.Add("BID_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjectCode.BID_DETAILS, lsParams));
                }
                if (bidProperties == null || bidProperties.Contains((int)CEnumerator.TenderBidProperty.BID))
                {
                    List<string> lsParams = new List<string>();
                    lsParams.Add(tenderId.ToString());
                    if (filterCondition.Length > 0)
                    {
                        lsParams.Add(filterCondition);
                    }
                    else
                    {
                        lsParams.Add(string.Empty);
                    }
                    dctData.Add("BID_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.ObjectCode.BID_ATTACHMENT, lsParams));
                }

                // Runs every added statement in one call. The success status is set only after
                // GetData returns without throwing.
                oGetTenderBidDetailsResponse = oTenderDBManager.GetData(dctData, false);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.VareNumbers.STATUS_SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the SYSTEM_ERROR message for the
                // console log channel. The response stays null if the failure came before GetData.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                                            CEnumerator.Modules.TENDER,
                                            (int)CEnumerator.MessageCode.SYSTEM_ERROR,
                                            lsMessageParameters,
                                            (int)CEnumerator.DisplayChannel.CONSOLE_LOG),
                                            string.Empty, //ErrorInView
                                            (int)CEnumerator.VareNumbers.NOT_USED,
                                            (int)CEnumerator.VareNumbers.NOT_USED,
                                            string.Empty); //©FunctionName //Message type Not Set
            }
            finally
            {
                // Logs the end on every exit, the early return included.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_END);
                oDiagnostics = null;
                lsMessageParameters = null;
            }
            return oGetTenderBidDetailsResponse; // Success return - business object that is updated
        }
        #endregion
    }

}
