/*
 * Fetches the details of one prequalification process, optionally limited to chosen result sets.
 * The request's object properties supply the prequalification id and an optional list of
 * result-table numbers, and filter criteria become an AND clause through CUtility. The same two
 * tokens (the id and the clause) feed up to two stored SQL templates: PROCESS_DETAILS for number 1
 * and PROCESS_PROPERTIES for number 2. CDBManager runs the selected templates in one call. Status
 * and any error message go to the shared moBaton, using ReturnCode.I on success and ReturnCode.E
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        public DataResponse GetPrequalificationProcessDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;

            List<string> lsParameters = null;

            List<string> lsSQLParameters = null;
            Dictionary<string, string> loSQLCommands = null;
            DataResponse oDataResponse = null;

            string lsFilterCondition = string.Empty;

            // This stays -1 when no PREQUALIFICATION_ID with a long value is supplied. No range
            // check follows, so -1 is then the id that goes into the SQL tokens.
            long llPrequalificationId = -1;

            // Null means "return every result set". A list limits the output to the numbers it
            // contains.
            List<int> llResultTableNumbers = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.I);

                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUST, 2, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.E;
                    return oDataResponse;
                }


                // Look for Object Properties
                for (int lnCtr = 0; lnCtr < oDataRequest.objectProperties.Count; lnCtr++)
                {
                    // The two property names are tested in an if/else chain. For each name, the
                    // last matching entry in the list is the one that takes effect.
                    if (oDataRequest.objectProperties[lnCtr].PROPERTY is string && (oDataRequest.objectProperties[lnCtr].PROPERTY).ToUpper() == "PREQUALIFICATION_ID")
                    {
                        if (oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE is long)
                        {
                            llPrequalificationId = oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE;
                        }
                    }
                    else if (oDataRequest.objectProperties[lnCtr].PROPERTY is string && (oDataRequest.objectProperties[lnCtr].PROPERTY).ToUpper() == "PROCESS_PREQUALIFICATION_PROPERTIES")
                    {
                        // The value is converted to a list of longs only for this test, and then
                        // converted again to a list of ints for storage. For example, [1, 2]
                        // produces llResultTableNumbers {1, 2}.
                        if (oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            // A new list is made for each match, so a later
                            // PROCESS_PREQUALIFICATION_PROPERTIES entry replaces an earlier one
                            // instead of adding to it.
                            llResultTableNumbers = new List<int>();
                            llResultTableNumbers.AddRange(oDataRequest.objectProperties[lnCtr].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);

                // Filter Criteria Processing
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The clause is wrapped as " AND ( ... )" only when MakeFilterCondition
                    // returns text. Otherwise the token becomes an empty string.
                    lsFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (lsFilterCondition.Length > 0)
                    {
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )";
                    }
                }

                // SQL Processing
                loSQLCommands = new Dictionary<string, string>();
                lsSQLParameters = new List<string>();

                // The token positions are fixed: index 0 is the id and index 1 is the filter
                // clause or an empty string. Both templates below receive this same list.
                lsSQLParameters.Add(llPrequalificationId.ToString());

                if (lsFilterCondition.Length > 0)
                {
                    lsSQLParameters.Add(lsFilterCondition);
                }
                else
                {
                    lsSQLParameters.Add(string.Empty);
                }

                // Selection examples: null runs both queries; [2] runs only PROCESS_PROPERTIES; an
                // empty list [] runs neither, so GetData receives an empty dictionary.
                if (llResultTableNumbers == null || llResultTableNumbers.Contains(1))
                    loSQLCommands.Add("PROCESS_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CUST, 44, lsSQLParameters));

                if (llResultTableNumbers == null || llResultTableNumbers.Contains(2))
                    loSQLCommands.Add("PROCESS_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.CUST, 37, lsSQLParameters));

                oDataResponse = new DataResponse();

                // call database 
                oDataResponse = new CDBManager(ref moBaton).GetData(loSQLCommands);
                // ReturnCode.I is recorded only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.I;
            }
            catch (Exception oException)
            {
                // The exception message becomes the replacement token for message 1 of the CUST
                // module.
                lsParameters = new List<string>();
                lsParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUST, 1, lsParameters, 1));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.E;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.O);

                // remove references
                oDiagnostics = null;
                lsParameters = null;

                lsSQLParameters = null;
                loSQLCommands = null;
                oUtility = null;
                llResultTableNumbers = null;
            }

            return oDataResponse;
        }
    }
}
