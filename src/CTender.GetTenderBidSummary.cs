/*
 * Reads the invitation responses of one tender into a single result set named VENDOR_LIST. The
 * tender id comes from a TENDER_ID entry in the request's object properties. Any filter criteria
 * become an extra AND clause, and both go, with the language-specific description column, into one
 * stored SQL template. The outcome is reported through moBaton: ProcessStatus becomes SUCCESS or
 * FAILURE, and a popup message is added on failure. A null request returns null at once.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Data;
using DataContract = Wrench_DataContract;
using Utilities = Wrench_Utilities;
using Shared = Wrench_Shared;
using SQLBank = Wrench_SQLBank;
using FileManager = Wrench_FileManager;
using MessageBank = Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CTender
    {

        public DataContract.Utilities.DataResponse GetTenderBidSummary
            (DataContract.Utilities.DataRequest ogetBidSummaryRequest)
        {
            // The IN trace is written at the start of try and the OUT trace in finally, so every
            // exit, including the early return, closes the trace.
            Utilities.CDiagnostics oDiagnostics = new Utilities.CDiagnostics(ref moBaton);


            CUtility oUtility = null;

            // loSQLOrder carries only the exception text for the error message, while loSQSOrder
            // carries the template's positional parameters.
            List<string> loSQLOrder = null;
            List<String> loSQSOrder = null;
            Dictionary<string, string> loSQLStatements = null;
            
            DataContract.Utilities.DataResponse ocontentVersionsResponse = null;

            string lcWhereCondition = string.Empty;
            // The id stays -1 when no usable TENDER_ID is found, and -1 is then passed to the
            // query unchanged.
            long lnTenderId = -1;
            

            Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.IN);

                if (ogetBidSummaryRequest == null)
                {
                    moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.CTENDER, 2), 
                        String.Empty, -1, -1, string.Empty, 1, null, Shared.CEnumerator.MessageType.POPUP, 
                        null, Shared.CEnumerator.ReturnCode.DATA_FETCH_FAILURE, null);
                    moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.FAILURE;
                    return ocontentVersionsResponse;
                }

                // A null objectProperties throws here, and the error is reported through the catch
                // block.
                foreach (var oDynamicObject in ogetBidSummaryRequest.objectProperties)
                {

                    // The is string test keeps ToUpper from being bound against a non-string
                    // dynamic value. Names match without regard to case, and a later TENDER_ID
                    // entry overwrites an earlier one.
                    if ((oDynamicObject.PROPERTY is string) &&
                            (((string)oDynamicObject.PROPERTY).ToUpper() == "TENDER_ID"))
                    { 
                        // Only int or long values are taken, and an int widens to long on
                        // assignment. Any other type, such as a numeric string, is ignored.
                        if(oDynamicObject.PROPERTY_VALUE is long || oDynamicObject.PROPERTY_VALUE is int)
                        {
                            lnTenderId = oDynamicObject.PROPERTY_VALUE;
                        }
                    }
                } 

               oUtility = new CUtility(ref moBaton);


                if (ogetBidSummaryRequest.filterCriteria != null
                    && ogetBidSummaryRequest.filterCriteria.Count > 0)
                {
                    lcWhereCondition = oUtility.MakeFilterCondition
                        (ogetBidSummaryRequest.filterCriteria);

                    if (lcWhereCondition.Length > 0)
                    {
                        // For example, "A = 1 OR B = 2" becomes " AND ( A = 1 OR B = 2 )", so the
                        // OR terms stay grouped under this single AND.
                        lcWhereCondition = " AND " + "( " + lcWhereCondition + " )";
                    }
                }

                loSQLStatements = new Dictionary<string, string>();
                loSQSOrder = new List<string>();
                // The positions are fixed: tender id, filter clause, then description column. An
                // empty string fills the filter slot so the description keeps its place.
                loSQSOrder.Add(lnTenderId.ToString());
            
                if (lcWhereCondition.Length > 0)
                {
                    loSQSOrder.Add(lcWhereCondition);
                }
                else
                {
                    loSQSOrder.Add(string.Empty);
                }

                loSQSOrder.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                loSQLStatements.Add("VENDOR_LIST", 
                     SQLBank.CSQLManager.GetSQL(
                         Shared.CEnumerator.Modules.CTENDER, 
                         Shared.CEnumerator.TenderAction.GET_INVITATION_RESPONSES, loSQSOrder));


                ocontentVersionsResponse = new DataContract.Utilities.DataResponse();

                ocontentVersionsResponse = new Utilities.CDBManager(ref moBaton).GetData(loSQLStatements, false, null);
                moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.SUCCESS;
           
            }
            catch (Exception exception)
            {
                loSQLOrder = new List<string>();
                loSQLOrder.Add(exception.Message);
                // The exception text is the message's one parameter. The return is null if the
                // failure came while building the SQL, or the empty response created just before
                // GetData if the query call failed.
                moBaton.Messages.Add(MessageBank.CMsgManager.GetMessage(Shared.CEnumerator.Modules.CTENDER, 1,
                    loSQLOrder, 1), String.Empty, -1, -1, string.Empty, 1, null, Shared.CEnumerator.MessageType.POPUP,
                    null, Shared.CEnumerator.ReturnCode.DATA_FETCH_FAILURE, null);
                moBaton.Messages.ProcessStatus = (int)Shared.CEnumerator.ProcessStatus.FAILURE;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Shared.CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;

                loSQLOrder = null;
                loSQSOrder = null;
                loSQLStatements = null;
                oUtility = null;
            }
            return ocontentVersionsResponse;
        }
    }    
}
