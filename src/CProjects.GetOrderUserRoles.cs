/*
 * Fetches the user roles for one order. ORDER_ID and USER_ID values are read from the request's
 * properties. Any filter criteria and user IDs are turned into an extra SQL condition joined with
 * AND. That condition and the order ID fill the GET_ORDER_USER_ROLES query, which the database
 * manager runs. Success and errors are reported through moBaton's message list and ProcessStatus
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using DS = System.Data;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Methods...

        /// <param name="oDataRequest">DataRequest Object</param>
        /// <returns>DataResponse Object</returns>
        public Wrench_DataContract.Utilities.DataResponse GetOrderUserRoles(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {

            #region Variables...

            // The Exiting diagnosis in the finally block runs on every path out, including the
            // early return for a null request.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = null;
            List<string> MsgParams = null;
            List<string> sParameterList = null;
            Dictionary<string, string> dicSQL = null;
            List<int> nivUserIDs = null;

            string sFilterCondition = string.Empty;
            string sCommaSepratedvalue = string.Empty;
            // Stays -1 when no ORDER_ID property holds a long, and is still passed to the query as
            // "-1".
            long nivOrderID = -1;

            #endregion Variables...

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);

                if (oDataRequest == null)
                {
                    // The response has not been created yet, so a null request returns null along
                    // with this error and a status of -1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_BizLogic, (int)CEnumerator.BizLogicMessage.NULL_DATA, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNKNOWN_ERROR, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                //
                // Get the Required Key values from Data Request Object...
                //

                for (int iDataReq = 0; iDataReq < oDataRequest.objectProperties.Count; iDataReq++)
                {
                    // Names are compared after ToUpper, so "order_id" also matches; if a name
                    // appears more than once, the last matching entry wins.
                    if (oDataRequest.objectProperties[iDataReq].PROPERTY is string && oDataRequest.objectProperties[iDataReq].PROPERTY.ToString().ToUpper() == "ORDER_ID")
                    {
                        if (oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE is long)
                        {
                            nivOrderID = oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE;
                        }
                    }
                    // A USER_ID may hold a single long, a List<int>, or a value that its ToObject
                    // call converts to a list; each matching entry replaces any list built from an
                    // earlier one.
                    if (oDataRequest.objectProperties[iDataReq].PROPERTY is string && oDataRequest.objectProperties[iDataReq].PROPERTY.ToString().ToUpper() == "USER_ID")
                    {
                        if (oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE is long)
                        {
                            nivUserIDs = new List<int>();
                            // The cast narrows the long to int before it goes into the list.
                            nivUserIDs.Add((int)oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE is List<int>)
                        {
                            nivUserIDs = new List<int>();
                            nivUserIDs = oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            nivUserIDs = new List<int>();
                            nivUserIDs.AddRange(oDataRequest.objectProperties[iDataReq].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }


                //
                // Get the Filter Values from FilterCriteria...
                //

                oUtility = new CUtility(ref this.moBaton);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDataResponse = new Wrench_DataContract.Utilities.DataResponse();

                // Example: if MakeFilterCondition returns "X = 1", the condition becomes " AND ( X
                // = 1 )"; an empty result leaves the condition empty.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }


                // Example: user IDs 4 and 7 append " AND UM.USER_ID IN(4,7)" after any filter
                // condition; a null or empty list adds nothing.
                if (nivUserIDs != null && nivUserIDs.Count > 0)
                {
                    sCommaSepratedvalue = string.Join(",", nivUserIDs.ToArray());
                    sFilterCondition = sFilterCondition + " AND UM.USER_ID IN(" + sCommaSepratedvalue + ")";
                }

                dicSQL = new Dictionary<string, string>();

                // GetSQL takes its values by position, so the order ID must come first and the
                // condition second.
                sParameterList = new List<string>();
                sParameterList.Add(nivOrderID.ToString());
                sParameterList.Add(sFilterCondition);

                // The filled query text is stored under the key ORDER_USER_ROLES, and the whole
                // dictionary goes to GetData.
                dicSQL.Add("ORDER_USER_ROLES", CSQLManager.GetSQL(CEnumerator.Modules.DB_BizLogic, CQueryConstants.GET_ORDER_USER_ROLES, sParameterList));

                oDataResponse = oDBManager.GetData(dicSQL);

                // ProcessStatus is set to 1 only after the query has run without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                MsgParams = new List<string>();
                MsgParams.Add(oException.Message);
                // The exception text is logged as an error but ProcessStatus is left as it was;
                // the method then returns oDataResponse as it stood, which is null if the failure
                // came before it was created.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DB_BizLogic, (int)CEnumerator.BizLogicMessage.EXCEPTION, MsgParams, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.UNKNOWN_ERROR, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
                oDiagnostics = null;
                MsgParams = null;
                sParameterList = null;
                dicSQL = null;
                oUtility = null;
            }
            return oDataResponse;
        }
        #endregion Methods...
    }
}
