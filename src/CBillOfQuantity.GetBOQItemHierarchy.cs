/*
 * Looks up bill-of-quantity items by ID. It collects the IDs from the request's BOQ_ITEM_ID
 * property, joins them into a comma-separated string and passes that string as the only parameter
 * to SQL statement 30 of the BILLOFQUANTITY module. It runs the query through CDBManager and
 * copies the result rows into the response's DataList. Failures are added as messages to the
 * shared moBaton. Diagnostics are logged in on entry and logged off in the finally block.
 */
using System;
#region using reference
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

#endregion




namespace PelvaNix
{
    public partial class CBillOfQuantity
    {

        /// <summary>
        /// Returns NONE_INT on every early exit and on any exception. EXECUTION_SUCCESS is set only
        /// after the query result has been assigned to oDataResponse.
        /// </summary>
        public CEnumerator.ReturnCode GetBOQItemHierarchy(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.NONE_INT;
            CDiagnostics nMDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility cUtility = new CUtility(ref moBaton);


            List<string> sortandrange = null;
            List<string> sqlParams = null;
            List<int> BOQITEMID = null;
            Dictionary<string, string> dictSQLs;
            string sFilterConditionString = string.Empty;
            string columns = string.Empty;
            string SQL = string.Empty;
            string result = string.Empty;

            try
            {
                // The matching Log_Off is in the finally block, so it runs for the early returns
                // inside this try as well.
                nMDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LogIn);

                if (oDataRequest == null)
                {
                    // A missing request gets a COMMON-module message and sets ProcessStatus to -1.
                    // The ID check below adds a message but leaves ProcessStatus as it is.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2, null, 1), "", -1, -1, "", 1, null,
                                       CEnumerator.MessageType.NONE_INT, null,
                                       CEnumerator.ReturnCode.APP_ERROR, null);
                    moBaton.Messages.ProcessStatus = -1;

                    return enmReturnCode;
                }

                // Every property is scanned. Each matching branch builds a new list, so if the
                // request has several BOQ_ITEM_ID entries, the last one wins.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    oDataRequest.objectProperties[i].PROPERTY.ToUpper();

                    if ((oDataRequest.objectProperties[i].PROPERTY is string) && (oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "BOQ_ITEM_ID"))
                    {
                        // A single numeric ID becomes a one-element list, so 42 becomes [42].
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            BOQITEMID = new List<int>();
                            BOQITEMID.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {

                            BOQITEMID = new List<int>();
                            BOQITEMID = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<Int64>>() is List<Int64>)
                        {
                            BOQITEMID = new List<int>();
                            BOQITEMID.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }

                    }

                }

                // Reached when no BOQ_ITEM_ID property was present or its value matched none of
                // the shapes above.
                if (BOQITEMID == null || BOQITEMID.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, 2, null, 1), "", -1, -1, "", 1, null,
                  CEnumerator.MessageType.NONE_INT, null,
                  CEnumerator.ReturnCode.APP_ERROR, null);
                    return enmReturnCode;
                }


                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterConditionString = cUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // If MakeFilterCondition returns an empty string, sFilterConditionString stays
                    // empty instead of becoming a bare " AND ( )".
                    if (sFilterConditionString.Length > 0)
                        sFilterConditionString = " AND " + "( " + sFilterConditionString + " )";
                }

                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                {
                    columns = string.Join(",", oDataRequest.filterProperties.ToArray());

                }
                if (BOQITEMID != null && BOQITEMID.Count > 0)
                {

                    // For example, [3, 7, 12] becomes "3,7,12", which is the single entry in
                    // sqlParams.
                    result = string.Join(",", BOQITEMID.ToArray());

                    sqlParams = new List<string>();

                    sqlParams.Add(result);
                    SQL = CSQLManager.GetSQL(CEnumerator.Modules.BILLOFQUANTITY, 30, sqlParams);
                    dictSQLs = new Dictionary<string, string>();
                    dictSQLs.Add("BOQ_ITEMS", SQL);
                    // GetData receives the statement under the key "BOQ_ITEMS", and only its
                    // DataList is kept.
                    oDataResponse.DataList = oDBManager.GetData(dictSQLs, false, null).DataList;
                    enmReturnCode = CEnumerator.ReturnCode.EXECUTION_SUCCESS;
                }



            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter to BILLOFQUANTITY message 1. The
                // return code stays NONE_INT.
                sortandrange = new List<string>();
                sortandrange.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLOFQUANTITY, 1, sortandrange, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.NONE_INT, null, CEnumerator.ReturnCode.APP_ERROR, null);
            }
            finally
            {
                nMDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Log_Off);
                nMDiag = null;
                oDBManager = null;
                sortandrange = null;
                sqlParams = null;
                dictSQLs = null;
                cUtility = null;
            }

            return enmReturnCode;
        }

    }





}
