/*
 * Builds and runs the queries that return a project's RFI types and their user groups from a
 * DataRequest. The request's property list supplies the project id, a flag limiting rows to the
 * logged-in user, and an optional list of group codes, while its filter criteria become one shared
 * AND clause. Each selected group code adds one named SQL from the module's SQL bank to a
 * dictionary, and all of them run in one CDBManager.GetData call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        public DataResponse GetProjectRFITypes(DataRequest oDataRequest)
        {
            // Created before the try so the finally block can log the method end on every path,
            // including the early null-request return.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CUtility oUtility = null;
            List<string> oParams = null;
            List<string> oSQLs = null;
            Dictionary<string, string> oSqlPairs = null;
            DataResponse oDataResponse = null;
            string sFilter = string.Empty;
            string sFilterGroup = string.Empty;
            List<int> oFilterGroups = null;
            // Stays -1 when no ORDER_ID property of type long is supplied, and that -1 is still
            // passed to the queries.
            long lProjectID = -1;
            long lFilterGroupLogin = 0;
            string sUserGroupWhere = string.Empty;
            CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // A null request returns null with ProcessStatus -1.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 2, null), "");
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                oTools = new CTools(ref moBaton);

                //begin extract filtered properties
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Names are matched case-insensitively through ToUpper, and values that are
                    // not long leave the defaults in place. If a name repeats, the last matching
                    // entry wins.
                    if (oDataRequest.objectProperties[i].PROPERTY is String && oDataRequest.objectProperties[i].PROPERTY_VALUE is long
                        && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
                    {
                        lProjectID = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (oDataRequest.objectProperties[i].PROPERTY is String && oDataRequest.objectProperties[i].PROPERTY_VALUE is long
                        && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "FILTER_USER_GROUP")
                    {
                        
                        lFilterGroupLogin = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }

                    //filter results by group
                    if (oDataRequest.objectProperties[i].PROPERTY is String
                        && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "RFI_PROPERTIES")
                    {
                    
                         // Once RFI_PROPERTIES is present, only the listed group codes are
                         // queried. For example, [6] runs only the user-group query, and a list
                         // with neither 0 nor 6 leaves the SQL dictionary empty.
                         oFilterGroups = new List<int>();
                        if(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oFilterGroups.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                        
                    }
                }
                //end extract filtered properties

                oUtility = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilter.Length > 0)
                    {
                        // Criterion X becomes " AND ( X )", so it joins a condition as one grouped
                        // term.
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                    
                }

                oSqlPairs = new Dictionary<string, string>();
                // Group code 0, or no group list at all, selects the RFI type query.
                if (oFilterGroups == null || oFilterGroups.Contains(0))
                {
                    oParams = new List<string>();
                    oParams.Add(lProjectID.ToString());
                    sUserGroupWhere = sFilter;
                    // Only the value 1 narrows rows to those with no RFI type id or a login name
                    // equal to the current user. The name sits between two copies of the same
                    // marker string.
                    if (lFilterGroupLogin == 1) //show only entries for the logged-in user
                    {
                        sUserGroupWhere = sUserGroupWhere + " AND " + "(  ORTG.RFI_TYPE_ID IS NULL " + "OR ORG.LOGIN_NAME =" + "*_ZENDAVO_SINGLE_QUOTES_*" + moBaton.msLoginName + "*_ZENDAVO_SINGLE_QUOTES_*" + " )";
                    }
                    //filter usergroup here
                    if (sUserGroupWhere.Length > 0)
                    {
                        oParams.Add(sUserGroupWhere);
                    }
                    else
                    {
                        // An empty slot is still added, so the parameter count and order stay the
                        // same whether or not a filter exists.
                        oParams.Add(string.Empty);
                    }
                    oParams.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                    oSqlPairs.Add("ORDER_RFI_TYPES", CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, 289, oParams));
                    
                }
                // Group code 6 selects the user-group query. It gets the plain filter, without the
                // logged-in-user restriction.
                if (oFilterGroups == null || oFilterGroups.Contains(6))
                {
                    oParams = new List<string>();
                    oParams.Add(lProjectID.ToString());
                    if (sFilter.Length > 0)
                    {
                        oParams.Add(sFilter);
                    }
                    else
                    {
                        oParams.Add(string.Empty);
                    }
                    oSqlPairs.Add("ORDER_RFI_TYPE_USER_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, 290, oParams));
                }

                oDataResponse = new DataResponse();
                // All selected queries go to the database in one call, keyed by result-set name,
                // and the result replaces the empty response.
                oDataResponse = new CDBManager(ref moBaton).GetData(oSqlPairs, false);
                
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1. ProcessStatus is not set
                // to 1, and the response returned is whatever was assigned before the failure,
                // possibly null.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 1, oParams), "");

            }
            finally
            {
                // Runs on every path, logging the method end before the local references are
                // cleared.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oParams = null;
                oSQLs = null;
                oSqlPairs = null;
                oUtility = null;
                oFilterGroups = null;
                oTools = null;

            }

            return oDataResponse;

        }
    }
}
