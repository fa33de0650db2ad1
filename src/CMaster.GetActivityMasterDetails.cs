/*
 * Loads activity master data for a list of activity ids and puts the resulting data list into the
 * caller's response. The request's property list supplies the ids and, optionally, which sections
 * to load. Each chosen section adds one query from the SQL bank under its own dictionary key, and
 * all of them run in a single database call. Failures go onto the shared moBaton message list with
 * a BusinessError code, and function profiling is logged at the start and end of every call.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region getting values from activity master
        /// <summary>
        /// Returns DataFound when the queries were built and run, and BusinessError when no ids
        /// were given or anything threw. Because oDataResponse is passed by ref, the caller's
        /// response object receives the data list.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetActivityMasterDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest, ref Wrench_DataContract.Utilities.DataResponse oDataResponse)
        {
            // BusinessError stays as the result for the empty-id return and the catch path, since
            // only the end of the try block switches it to DataFound.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.BusinessError;
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            List<string> oParams = null;
            List<string> oSQLContionStrings = null;
            Dictionary<string, string> oSQLDict = null;
            // Starting as an empty list lets the count check below treat a missing ACTIVITY_ID the
            // same as an empty one.
            List<int> nActivityId = new List<int>();
            // Null here means no ACTIVITY_PROPERTIES was sent, which the section checks below read
            // as "load every section".
            List<int> nActivityRequestedId = null;
            string sActivityRequestedIdList = string.Empty;
            try
            {
                // starts function profiling...
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionProfilingStarts);
                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                // The exception is caught by this method's own catch, so a null request ends as
                // message 1 wrapping this text plus BusinessError, not as an exception to the
                // caller.
                if (oDataRequest == null)
                {
                    //Generate Error log
                    throw (new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Wrench_Common, 2, null)));
                }
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    // Each matching property replaces the list set earlier, so a name sent twice
                    // keeps the last value that fit one of the branches. A value fitting no branch
                    // leaves the earlier list in place.
                    for (int j = 0; j < oDataRequest.objectProperties.Count; j++)
                    {
                        string propertyName = string.Empty;
                        propertyName = Convert.ToString(oDataRequest.objectProperties[j].PROPERTY);

                        if (propertyName == "ACTIVITY_ID")
                        {
                            if (oDataRequest.objectProperties[j].PROPERTY_VALUE is long || oDataRequest.objectProperties[j].PROPERTY_VALUE is int)
                            {
                                nActivityId = new List<int>();
                                nActivityId.Add((int)oDataRequest.objectProperties[j].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[j].PROPERTY_VALUE is List<int>)
                            {
                                nActivityId = new List<int>();
                                nActivityId = ((List<int>)oDataRequest.objectProperties[j].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[j].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                nActivityId = new List<int>();
                                nActivityId.AddRange(oDataRequest.objectProperties[j].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                        if (propertyName == "ACTIVITY_PROPERTIES")
                        {
                            if (oDataRequest.objectProperties[j].PROPERTY_VALUE is long || oDataRequest.objectProperties[j].PROPERTY_VALUE is int)
                            {
                                nActivityRequestedId = new List<int>();
                                nActivityRequestedId.Add((int)oDataRequest.objectProperties[j].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[j].PROPERTY_VALUE is List<int>)
                            {
                                nActivityRequestedId = new List<int>();
                                nActivityRequestedId = ((List<int>)oDataRequest.objectProperties[j].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[j].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                nActivityRequestedId = new List<int>();
                                nActivityRequestedId.AddRange(oDataRequest.objectProperties[j].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }



                    }
                }
                // Without at least one id the IN clause would be empty, so the method returns
                // early with module message 2. The finally block still logs the end of profiling.
                if (nActivityId == null || nActivityId.Count < 1)
                {
                    //Generate Error log 
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PelvaNix, 2,
                            null));
                    return oReturnCode;
                }

                // For ids [5, 9] this yields " AND ACTIVITY_ID IN(5,9)". The same condition goes
                // to every section query below.
                sActivityRequestedIdList = " AND ACTIVITY_ID IN(" + string.Join(",", nActivityId.ToArray()) + ")";

                oSQLDict = new Dictionary<string, string>();
                oSQLContionStrings = new List<string>();
                oSQLContionStrings.Add(sActivityRequestedIdList);


                // Section codes map as 0 master, 1 details, 2 discipline, 3 order type and 4
                // workflow. Codes outside 0 to 4 are ignored, and duplicate codes add a section
                // only once because each check runs once.
                if (nActivityRequestedId == null || nActivityRequestedId.Contains(0))
                {
                    oSQLDict.Add("ACTIVITY_MASTER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PelvaNix, 212, oSQLContionStrings));

                }
                if (nActivityRequestedId == null || nActivityRequestedId.Contains(1))
                {
                    oSQLDict.Add("ACTIVITY_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PelvaNix, 213, oSQLContionStrings));

                }
                if (nActivityRequestedId == null || nActivityRequestedId.Contains(2))
                {
                    oSQLDict.Add("ACTIVITY_DISCIPLINE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PelvaNix, 214, oSQLContionStrings));

                }
                if (nActivityRequestedId == null || nActivityRequestedId.Contains(3))
                {
                    oSQLDict.Add("ACTIVITY_ORDER_TYPE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PelvaNix, 215, oSQLContionStrings));

                }
                if (nActivityRequestedId == null || nActivityRequestedId.Contains(4))
                {
                    oSQLDict.Add("ACTIVITY_WORKFLOW", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PelvaNix, 216, oSQLContionStrings));

                }
                // If ACTIVITY_PROPERTIES held none of 0 to 4, nothing is queried. The response's
                // DataList is then left as the caller passed it, yet the method still reports
                // DataFound and Success.
                if (oSQLDict.Count() > 0)
                {
                    oDataResponse.DataList = oDBMgr.GetData(oSQLDict).DataList;
                }

                oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DataFound;
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of message 1. The return code is
                // left at BusinessError and nothing is rethrown.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                //Generate Error Log
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PelvaNix, 1, oParams));
            }
            finally
            {
                // ends function profiling...
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.FunctionProfilingEnds);
                // This block runs on the early return as well, so the profiling-end entry is
                // written on every path out of the method.
                oDiag = null;
                oDBMgr = null;
                oParams = null;
                oSQLContionStrings = null;
            }

            return oReturnCode;
        }
        #endregion getting values from activity master

    }
}
