/*
 * Fetches stored details for one or more risks. GetRiskDetails reads risk IDs and optional section
 * numbers from the request's property list, then turns the IDs into one comma-separated string.
 * For each selected section it adds a named SQL statement from CSQLManager to a dictionary, with
 * that string as its only parameter, and runs the whole set in one CDBManager.GetData call.
 * Outcome is reported through moBaton.Messages: ProcessStatus is -1 on missing input and 1 after a
 * successful query.
 */
#region files that require references

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
#endregion

namespace PelvaNix
{
    public partial class CRiskManagement
    {

        public DataResponse GetRiskDetails(DataRequest oRiskDetailsRequest)
        {
            CDiagnostics laDiagnostics = new CDiagnostics(ref moBaton);
            List<string> laMessageParam = null;
            List<string> llSQLParams = null;
            Dictionary<string, string> laSQLList = null;
            DataResponse oDataResponse = null;
            // -1 marks "no single ID given"; any value below 1 counts as absent in the check after
            // the loop.
            long moRiskID = -1;
            List<long> laRiskIDs = null;
            List<long> laRiskIDList = null;
            // True when the request names no sections, in which case every section query is added.
            bool lbAllData = false;
            string lsRiskIDs = string.Empty;


            try
            {
                laDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InStart);

                // A null request or property list adds message 2 of the risk module, sets status
                // -1 and returns null.
                if (oRiskDetailsRequest == null || oRiskDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT, 2, null, (int)CEnumerator.SystemAction.Display), string.Empty);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                laRiskIDs = new List<long>();
                laRiskIDList = new List<long>();

                for (int i = 0; i < oRiskDetailsRequest.objectProperties.Count; i++)
                {

                    // The `is string` test skips null names; ToUpper makes the name match
                    // case-insensitive, so "risk_id" also counts.
                    if (oRiskDetailsRequest.objectProperties[i].PROPERTY is string && oRiskDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "RISK_ID")
                    {
                        if (oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            // If several long RISK_ID entries appear, the last one wins.
                            moRiskID = oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            // A List<int> value replaces any IDs gathered so far instead of
                            // appending to them.
                            laRiskIDList = new List<long>();
                            laRiskIDList = ((List<int>)oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE).ConvertAll(x => (long)x);
                        }
                        else
                        {
                            // Any other value is assumed to support ToObject, as a JSON array
                            // does. It is converted to List<long> and appended, so several such
                            // entries add up.
                            if (oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                laRiskIDList.AddRange(oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                            }

                        }
                        
                        
                    }

                    // A RISK_PROPERTIES entry with a long value selects one section by number, 1
                    // to 8, matched by the Contains checks below.
                    if (oRiskDetailsRequest.objectProperties[i].PROPERTY is string && oRiskDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "RISK_PROPERTIES" && oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        laRiskIDs.Add(oRiskDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                    }


                    


                }


                // Neither a positive single ID nor any listed ID: message 2 of the DEFECT module
                // is added, status -1, and null is returned.
                if (moRiskID < 1 && laRiskIDList.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT, 2, null, (int)CEnumerator.SystemAction.Display), string.Empty);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // A non-empty list takes priority, so a single RISK_ID given alongside it is
                // ignored. Example: list [5, 3, 5] gives "5,3", since Distinct keeps first
                // occurrences in order.
                if (laRiskIDList.Count > 0)
                {

                    lsRiskIDs = string.Join(",", laRiskIDList.Select(x => x).Distinct().ToArray());


                }
                else
                {
                    lsRiskIDs = moRiskID.ToString();
                }



                laSQLList = new Dictionary<string, string>();
                CDBManager loDBManager = new CDBManager(ref moBaton);
                oDataResponse = new DataResponse();



                // laRiskIDs was created above and is never null here, so in practice this tests
                // for an empty selector list.
                if (laRiskIDs == null || laRiskIDs.Count < 1)
                {
                    lbAllData = true;
                }



                // Selectors 1 to 7 map to SQL numbers 13 to 19. Selector numbers with no branch,
                // such as 9, add nothing; if only such numbers are sent, the dictionary stays
                // empty.
                if (laRiskIDs.Contains(1) || lbAllData)
                {

                    // Each branch builds a new parameter list, so one query's parameters are not
                    // reused by the next.
                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_PROPERTIES", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 13, llSQLParams));
                    

                }



                if (laRiskIDs.Contains(2) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_CAUSE_ANALYSIS", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 14, llSQLParams));
                    
                   
                }

                if (laRiskIDs.Contains(3) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_CONSEQUENCE_ANALYSIS", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 15, llSQLParams));

                    
                }

                if (laRiskIDs.Contains(4) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_OBJECT", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 16, llSQLParams));

                  

                }

                if (laRiskIDs.Contains(5) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_ACTION", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 17, llSQLParams));

                    


                }

                if (laRiskIDs.Contains(6) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_ACTIONEE_DTL", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 18, llSQLParams));

                   
                   
                }

                if (laRiskIDs.Contains(7) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    laSQLList.Add("RISK_NOTIFY_DTL", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 19, llSQLParams));

                }

                if (laRiskIDs.Contains(8) || lbAllData)
                {

                    llSQLParams = new List<string>();
                    llSQLParams.Add(lsRiskIDs);
                    // Selector 8 breaks the sequence and uses SQL number 45.
                    laSQLList.Add("RISK_RESPONSE_DTL", CSQLManager.GetSQL(Modules.RISK_MANAGEMENT, 45, llSQLParams));

                }



                // All chosen queries go to the database in a single call, each under its
                // dictionary key.
                oDataResponse = loDBManager.GetData(laSQLList, false, null);



                // Reached only if GetData returned without throwing.
                moBaton.Messages.ProcessStatus = 1;



            }
            catch (Exception ex)
            {

                // The exception text becomes the parameter of message 1. ProcessStatus is not
                // changed here, so it keeps whatever value it had before. The returned response is
                // null or the empty one created above, depending on where the failure happened.
                laMessageParam = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RISK_MANAGEMENT, 1, laMessageParam, (int)CEnumerator.SystemAction.Display), string.Empty);
            }
            finally
            {
                // The finally block runs on the early null returns too, so the end trace is always
                // written.
                laDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InEnd);
                laDiagnostics = null;
                laMessageParam = null;
                llSQLParams = null;
                laSQLList = null;
                laRiskIDs = null;

            }
            return oDataResponse;
        }
    }
}
