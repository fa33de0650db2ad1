/*
 * Reads the request's property list to collect order specialisation ids and an optional list of
 * section options. It then checks that the first id maps to an order, builds a dictionary of named
 * SQL statements, and runs them together through CDBManager.GetData, so each selected section
 * comes back under its own name. Errors are recorded in moBaton.Messages instead of being thrown.
 * The method returns null when the request is missing, when no ids are supplied, or when the order
 * lookup both fails and leaves no positive id.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region GetOrderSpecialisationDetails
        public DataResponse GetOrderSpecialisationDetails(DataRequest oDataRequest)
        {
            // The Begin call here is paired with the End call in the finally block, so the
            // diagnostic bracket closes on every exit path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> lstErrMsgParms = null;
            List<string> KeyList = null;
            List<int> specList = null;
            List<int> additionalOptionsList = null; //4 is for areas 
            DataSet oWhere;

            Dictionary<string, string> dictSQLVariables = null;
            string result = string.Empty;
            int iOrderId = -1;
            // retval stays null on every early return and in the error path unless GetData had
            // already produced a response.
            DataResponse retval = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                if (oDataRequest == null)
                {
                    // A missing request is recorded as projects message 2 with ERROR status, and
                    // the method returns null without throwing.
                    moBaton.Messages.Add(CMsgManager.GetMessage(ct.WRENCHMODULE_PROJECTS, 2), "",
                        -1, -1,
                        "", 1, null, ct.MSGTYPE_ERROR, null, ct.ERROR, null);
                    moBaton.Messages.ProcessStatus = (int)ct.ERROR;
                    return retval;
                }
                // Properties are scanned in order and names are upper-cased before comparing, so
                // matching ignores case and a later duplicate entry replaces the list built from
                // an earlier one.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "ORDER_SPECIALISATION_ID")
                    {
                        // A single number becomes a one-element list, a List<int> is taken as
                        // given, and any other value is converted with ToObject into a list of
                        // ints.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            specList = new List<int>();
                            specList.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            specList = new List<int>();
                            specList = (List<int>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                specList = new List<int>();
                                specList.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }

                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "SPECIALISATION_PROPERTIES")
                    {
                        // Parsed the same way as the ids; these numbers choose which result
                        // sections are queried.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            additionalOptionsList = new List<int>();
                            additionalOptionsList.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            additionalOptionsList = new List<int>();
                            additionalOptionsList = (List<int>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                additionalOptionsList = new List<int>();
                                additionalOptionsList.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                // With no ids there is nothing to query, so null is returned without adding a
                // message or changing ProcessStatus.
                if (specList == null || specList.Count < 1)
                {
                    return retval;
                }

                //Get Order ID
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oWhere = new DataSet();
                // Only the first id is checked against ORDER_SPECIALISATION, as a CHAR equality
                // parameter; iOrderId is not read again after this check.
                CSQLManager.MakeParm(ref oWhere, "ORDER_SPECIALISATION_ID", ct.CHAR, specList[0].ToString(), ct.EQUAL);
                if (oDBManager.GetFieldValue("ORDER_SPECIALISATION", "ORDER_ID", ref iOrderId, oWhere) != ct.OK &&
                    iOrderId < 1)
                {
                    return retval;
                }

                CUtility oUtility = new CUtility(ref moBaton);

                if (specList != null && specList.Count > 0)
                {
                    // All ids are joined into one comma-separated string, so [12, 15] gives
                    // "12,15", and this string is the single key passed to every SQL template
                    // below.
                    result = String.Join(",", specList.ToArray());


                    dictSQLVariables = new Dictionary<string, string>();
                    KeyList = new List<string>();
                    // A null options list selects details, attachments, resources and the
                    // all-services areas query. Otherwise 0, 1 and 2 each add their own section,
                    // and 3 adds the plain areas query only when 4 is absent, so the two areas
                    // queries never both add the ORDER_SPECIALISATION_AREAS key. For example,
                    // [0,3] gives details and areas, [3,4] gives only the all-services areas, and
                    // an empty list adds no queries.
                    KeyList.Add(result);

                    //SQL for title, description and summary groups
                    if (additionalOptionsList == null || additionalOptionsList.Contains(0))
                        dictSQLVariables.Add("ORDER_SPECIALISATION_DETAILS", CSQLManager.GetSQL(ct.WRENCHMODULE_PROJECTS, ct.WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_DETAILS, KeyList));
                    //SQL for getting the attachments
                    if (additionalOptionsList == null || additionalOptionsList.Contains(1))
                        dictSQLVariables.Add("ORDER_SPECIALISATION_ATTACHMENTS", CSQLManager.GetSQL(ct.WRENCHMODULE_PROJECTS, ct.WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_ATTACHMENTS, KeyList));
                    //SQL for getting resources for that order specialisation
                    if (additionalOptionsList == null || additionalOptionsList.Contains(2))
                        dictSQLVariables.Add("ORDER_SPECIALISATION_RESOURCES", CSQLManager.GetSQL(ct.WRENCHMODULE_PROJECTS, ct.WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_RESOURCES, KeyList));
                    //SQL for getting the areas which is associated to the specialisation
                    if (additionalOptionsList != null && additionalOptionsList.Contains(3) && !(additionalOptionsList.Contains(4)))
                        dictSQLVariables.Add("ORDER_SPECIALISATION_AREAS", CSQLManager.GetSQL(ct.WRENCHMODULE_PROJECTS, ct.WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_AREAS, KeyList));
                    //Get the areas associated to the specialisation for ALL services
                    if (additionalOptionsList == null || additionalOptionsList.Contains(4))
                        dictSQLVariables.Add("ORDER_SPECIALISATION_AREAS", CSQLManager.GetSQL(ct.WRENCHMODULE_PROJECTS, ct.WRENCHSQL_PROJECTS_GET_ORDER_SPECIALISATION_AREAS_ALL_SERVICES, KeyList));

                    // GetData runs every named query in the dictionary, and its response replaces
                    // the empty one created here.
                    retval = new DataResponse();
                    retval = new CDBManager(ref moBaton).GetData(dictSQLVariables);
                    // OK status is set only on this path; the other early returns leave
                    // ProcessStatus as it was, except the null-request case.
                    moBaton.Messages.ProcessStatus = (int)ct.OK;
                }
            }
            catch (Exception oError)
            {
                // The exception text fills projects message 1 at ALERT level, and execution
                // continues to the final return instead of rethrowing.
                lstErrMsgParms = new List<string> { oError.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(ct.WRENCHMODULE_PROJECTS, 1,
                lstErrMsgParms, ct.ALERT), "", -1, -1,
                    "", 1, null, ct.MSGTYPE_ERROR, null, ct.ERROR, null);
            }
            finally
            {
                // Runs on every exit, including the returns inside the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                lstErrMsgParms = null;
                KeyList = null;
                dictSQLVariables = null;
            }
            return retval;
        }
        #endregion
    }
}
