/*
 * Fetches the vendor list for one order. It reads ORDER_ID and CATEGORY_ID from the request's
 * name/value properties and turns any filter criteria into an extra SQL condition. It then gets
 * stored query 63 filled with those three values, runs it, and copies the resulting rows into the
 * response. Problems are reported through moBaton.Messages instead of being thrown.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using PelvaNix;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns Successfull only after the query has run; missing properties, an order id below
        /// 1, or any exception all return Error.
        /// </summary>
        public CEnumerator.ReturnCode GetCommitmentVendorList(DataRequest oDataRequest, ref DataResponse odataResponse)
        {
            var returnValue = CEnumerator.ReturnCode.Error;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);


            CDBManager odbmanager = null;
            List<string> sMessage = null;

            List<string> objectList = null;

            long lOrderID = -1;
            long lCategoryID = -1;
            CUtility oCUtility = new CUtility(ref moBaton);
            string sFilter = string.Empty;
            List<SQLClass> oSQLCommands = null;


            #region Try Catch Block
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassEntry);

                odbmanager = new CDBManager(ref moBaton);
                oSQLCommands = new List<SQLClass>();

                // With no properties there can be no order id, so it stops before any query is
                // built.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Data, 2, null, 1));
                    return returnValue;
                }

                for (int iIndex = 0; iIndex < oDataRequest.objectProperties.Count; iIndex++)
                {

                    // The name match ignores case, but the value must already be a boxed long, so
                    // an int holding the same number is skipped and the id stays -1.
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && (oDataRequest.objectProperties[iIndex].PROPERTY).ToString().ToUpper().Equals("ORDER_ID") && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long)
                    {
                        lOrderID = oDataRequest.objectProperties[iIndex].PROPERTY_VALUE;
                    }

                    // A missing or non-long CATEGORY_ID leaves -1, which is passed to the query
                    // unchecked; if a name repeats, the last matching entry wins.
                    if (oDataRequest.objectProperties[iIndex].PROPERTY is string && (oDataRequest.objectProperties[iIndex].PROPERTY).ToString().ToUpper().Equals("CATEGORY_ID") && oDataRequest.objectProperties[iIndex].PROPERTY_VALUE is long)
                    {
                        lCategoryID = oDataRequest.objectProperties[iIndex].PROPERTY_VALUE;
                    }



                }
                // Catches both a missing ORDER_ID (still -1) and zero or negative ids.
                if (lOrderID <1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Data, 2, null, 1));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Error;
                    return returnValue;
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilter = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    // An empty condition adds nothing, so the query's filter slot receives an
                    // empty string.
                    if (sFilter.Length > 0)
                    {
                        // Example: a condition "A = 1 OR B = 2" becomes " AND ( A = 1 OR B = 2 )".
                        // The leading space keeps it apart from the preceding SQL, and the
                        // brackets stop the OR from loosening the query's own conditions.
                        sFilter = " AND " + "( " + sFilter + " )";
                    }
                }


                // GetSQL receives the order id, the category id and then the filter, in this
                // order.
                objectList = new List<string>();
                objectList.Add(lOrderID.ToString());
                objectList.Add(lCategoryID.ToString());
                objectList.Add(sFilter);
                oSQLCommands.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Data, 63, objectList),
                    FilterCriteria = sFilter,
                    TableName = "COMMITMENT_VENDOR_LIST"
                });

                if (oSQLCommands.Count > 0)
                {

                    // Only the DataList of the result is kept in the response.
                    odataResponse.DataList = odbmanager.GetData(oSQLCommands, false).DataList;
                }

                returnValue = CEnumerator.ReturnCode.Successfull;
            }
            #endregion
            #region Exception Catch Block
            catch (Exception ex)
            {

                // The exception text is passed as the message argument, and returnValue stays
                // Error.
                sMessage = new List<string>();
                sMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Data, 1, sMessage, 1));

            }
            #endregion
            #region Finally Block
            finally
            {
                // This runs on every exit, including the early returns, so ProcessStatus always
                // matches the returned code.
                moBaton.Messages.ProcessStatus = (int)returnValue;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassExit);
                oDiagnostics = null;

                //Nulling
                odbmanager = null;
                sMessage = null;
                objectList = null;
                oSQLCommands = null;
                oCUtility = null;
            }
            #endregion

            return returnValue;
        }

    }
}
