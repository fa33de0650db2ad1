/*
 * Reads a change-request list request, turns its filter criteria and requested extra columns into
 * parameters for one stored query, and runs that query into oDataResponse.DataList under the name
 * CR_LIST. Failures are not thrown to the caller. They are recorded in moBaton.Messages and the
 * return code stays UnHandledException, while success sets ProcessStatus to 1 and returns Success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region "Business_Methods"

        /// <summary>
        /// Get a list of Change Requests to show the Grid
        /// </summary>
        public CEnumerator.ReturnCode GetCRList(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as a failure code and becomes Success only at the end of the try block, so
            // the early return and the catch path both report UnHandledException.
            var enRetCode = CEnumerator.ReturnCode.UnHandledException;

            /* Create Diagnostics object to diagnose the performance */
            CDiagnostics poDiag = new CDiagnostics(ref moBaton);

            /* Create Utility objects to perform utility methods */
            CDBManager poDBManager = new CDBManager(ref moBaton);
            CUtility poUtility = new CUtility(ref moBaton);

            /* Declare List objects */
            List<string> poCondition = null;
            List<string> poParameter = null;
            List<int> pnCR_List = null;
            List<SQLClass> poSQL = null;
            string psFilterCondition = string.Empty;
            try
            {
                /* Diagnosis must be called at the beginning of Try block */
                poDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // A missing request or property list records message 2 and returns before any
                // query is built, and the finally block still closes the diagnosis.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, 2, null, 1), string.Empty);
                    return enRetCode;
                }
                /* Diagnosis must be called at the beginning of Try block */
                poDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // Property names are matched without regard to case, unknown names are ignored,
                // and a repeated CR_PROPERTIES entry replaces the earlier list.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("CR_ID"))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            int pnCR_ID = (int)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }

                    }

                    else if ((oDataRequest.objectProperties[i].PROPERTY is string) && (oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("CR_PROPERTIES")))
                    {
                        // CR_PROPERTIES selects which result sets to build. A single int or long
                        // becomes a one-item list, a List<int> is used as given, and any other
                        // value, such as a JSON array like [0], is converted with ToObject into a
                        // list of ints.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            pnCR_List = new List<int>();
                            pnCR_List.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            pnCR_List = new List<int>();
                            pnCR_List = oDataRequest.objectProperties[i].PROPERTY_VALUE as List<int>;
                        }
                        else if ((oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>()) is List<long>)
                        {
                            pnCR_List = new List<int>();
                            pnCR_List.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                poUtility = new CUtility(ref moBaton);

                // Criteria are turned into a condition and wrapped so it can be appended to the
                // query, so a condition X = 1 becomes " AND ( X = 1 )". An empty result leaves the
                // filter empty.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    psFilterCondition = poUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (psFilterCondition.Length > 0)
                    {
                        psFilterCondition = " AND " + "( " + psFilterCondition + " )";
                    }
                }

                poSQL = new List<SQLClass>();

                // The query template takes two parameters in this order: the filter condition
                // first and the extra column list second.
                poParameter = new List<string>();
                poParameter.Add(psFilterCondition.ToString());

                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                {
                    // Each requested column name must be non-empty and hold only letters, digits,
                    // underscores and dots, or the exception is caught below and recorded as a
                    // message. Valid names are joined with a leading comma, so A and B.C become
                    // ",A,B.C".
                    if (oDataRequest.filterProperties.Any(p => p == null || p.Length == 0 || !p.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')))
                    {
                        throw new ArgumentException("Invalid filter property name.");
                    }
                    poParameter.Add("," + String.Join(",", oDataRequest.filterProperties.ToArray()) + "");
                }
                else
                {
                    poParameter.Add(String.Empty);
                }

                // With no CR_PROPERTIES list the CR_LIST query is always added. With a list it is
                // added only when the list contains 0, so a list of just 1 produces no query.
                if (pnCR_List == null || pnCR_List.Contains(0))
                {
                    poSQL.Add(new SQLClass
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 18, poParameter),
                        TableName = "CR_LIST"
                    });
                }

                // When no query was added, oDataResponse.DataList keeps whatever the caller passed
                // in.
                if (poSQL.Count > 0)
                {
                    oDataResponse.DataList = poDBManager.GetData(poSQL, false).DataList;
                }


                moBaton.Messages.ProcessStatus = 1;
                enRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept, passed as the single parameter of message 1.
                poCondition = new List<string>();
                poCondition.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, 1, poCondition, 1), string.Empty);
            }
            finally
            {
                /* Diagnosis must be called before return call inside try block or at the end of finally block */
                poDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                poDiag = null;
                poDBManager = null;
                poUtility = null;

                poCondition = null;
                poParameter = null;
                poSQL = null;
                pnCR_List = null;
            }
            return enRetCode;
        }

        #endregion



    }
}
