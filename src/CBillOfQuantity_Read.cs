/*
 * Reads the item list of one bill of quantity (BOQ) for a data request and fills a DataResponse
 * with the items' details. GetBOQList first reads typed values from the request's properties. It
 * resolves the BOQ id, from the order specialisation if needed, and checks view permission. It
 * then builds an extra SQL condition from the filter criteria and fetch mode and runs the item
 * list query, paged if asked. The resulting item ids go to GetBOQItemDetails, which writes into
 * the same response; a pivoted rate split-up table and a total count may be added after that.
 * Failures are reported through moBaton.Messages rather than thrown, and ProcessStatus becomes 1
 * only when the try block runs to its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;


using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Radar;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        /// <summary>
        /// Returns oResponse in every path; the early returns hand it back empty, and only the
        /// null-request case sets ProcessStatus to -1.
        /// </summary>
        public DataResponse GetBOQList(DataRequest oDataRequest)
        {
            // The entry diagnosis here pairs with the exit diagnosis in the finally block, which
            // also runs on the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataResponse oResponse = new DataResponse();
            DataResponse oDataResponse = null;
            DataRequest oDataRequest_BOQItem;
            DataSet oDataSet;
            DataSet oDataSet_Temp;
            List<string> moParameters = null;
            List<string> filterProperties = null;
            List<int> detailsToGetList = null;
            List<int> boqIdList = null;

            Dictionary<string, string> oStoredProceduresList = null;

            string lcDynCondition = string.Empty;
            string lcPivotPropertyString = string.Empty;
            string lcSQL = string.Empty;
            // Every numeric input starts at -1, meaning not supplied; later checks test for values
            // below 1 or above 0 rather than for presence.
            int ln_ORDER_SPECIALISATION_ID = -1;
            int ln_BOQ_ID = -1;
            int ln_BOQ_ITEM_ID = -1;
            int ln_ROW_COUNT = -1;
            int ln_PAGE_NUMBER = -1;
            int ln_IS_TOTAL_COUNT_REQUIRED = -1;
            int ln_FETCH_MODE = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // With no request there is nothing to read, so a general message is logged and the
                // empty response is returned.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, 2, null), "", -1, -1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                // Keys are compared upper-cased, so "boq_id" and "BOQ_ID" match alike; if a key
                // appears twice, the last accepted value wins because each match overwrites the
                // variable.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    string p_key = oDataRequest.objectProperties[i].PROPERTY.ToUpper();

                    if (p_key == "BOQ_ID")
                    {
                        // Only long or int values are taken for the ids; a string such as "12" is
                        // ignored and the id stays -1.
                        if ((oDataRequest.objectProperties[i].PROPERTY_VALUE is long) || (oDataRequest.objectProperties[i].PROPERTY_VALUE is int))
                        {
                            ln_BOQ_ID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "ORDER_SPECIALISATION_ID")
                    {
                        if ((oDataRequest.objectProperties[i].PROPERTY_VALUE is long) || (oDataRequest.objectProperties[i].PROPERTY_VALUE is int))
                        {
                            ln_ORDER_SPECIALISATION_ID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "BOQ_ITEM_ID")
                    {
                        if ((oDataRequest.objectProperties[i].PROPERTY_VALUE is long) || (oDataRequest.objectProperties[i].PROPERTY_VALUE is int))
                        {
                            ln_BOQ_ITEM_ID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "ROW_COUNT")
                    {
                        // Paging and mode values are taken from any value whose string form is
                        // non-empty, so both 25 and "25" give 25 through Convert.ToInt32.
                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            ln_ROW_COUNT = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "PAGE_NUMBER")
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            ln_PAGE_NUMBER = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "IS_TOTAL_COUNT_REQUIRED")
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            ln_IS_TOTAL_COUNT_REQUIRED = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    if (p_key == "FETCH_MODE")
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            ln_FETCH_MODE = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    // BOQ_PROPERTIES may be a single number, which becomes a one-item list, a
                    // List<int> used as is, or another value converted through ToObject into a
                    // list of ints.
                    if ((oDataRequest.objectProperties[i].PROPERTY is string) && (oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "BOQ_PROPERTIES"))
                    {
                        if ((oDataRequest.objectProperties[i].PROPERTY_VALUE is long) || (oDataRequest.objectProperties[i].PROPERTY_VALUE is int))
                        {
                            detailsToGetList = new List<int>();
                            detailsToGetList.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            detailsToGetList = new List<int>();
                            detailsToGetList = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                detailsToGetList = new List<int>();
                                detailsToGetList.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                // At least one of the two ids is needed; without either, BOQ message 2 is logged
                // and ProcessStatus is left unset.
                if ((ln_ORDER_SPECIALISATION_ID < 1) && (ln_BOQ_ID < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQ, 2, null), "", -1, -1);

                    return oResponse;
                }

                // Only when BOQ_ID is missing is it looked up in BOQ_HDR by
                // ORDER_SPECIALISATION_ID; if both are given, BOQ_ID wins and the order
                // specialisation is not used.
                if ((ln_BOQ_ID < 1) && (ln_ORDER_SPECIALISATION_ID > 0))
                {
                    oDataSet_Temp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet_Temp, "ORDER_SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Int, ln_ORDER_SPECIALISATION_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue<int>("BOQ_HDR", "BOQ_ID", ref ln_BOQ_ID, oDataSet_Temp);
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // A denied or other non-Allow result returns the empty response without adding a
                // message here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.BOQ, ln_BOQ_ID, CEnumerator.BillOfQuantity.Security.ViewBOQ, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow) return oResponse;

                if ((oDataRequest.filterCriteria != null) && (oDataRequest.filterCriteria.Count > 0))
                {
                    // The filter text is wrapped as " AND ( ... )" so it can be appended to the
                    // item query's existing conditions; an empty result adds nothing.
                    lcDynCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (lcDynCondition.Length > 0)
                    {
                        lcDynCondition = " AND " + "( " + lcDynCondition + " )";
                    }
                }

                // Mode 1 keeps top-level items with no parent, mode 2 keeps direct children of
                // BOQ_ITEM_ID, and mode 3 widens the filtered items through a recursive query; any
                // other value adds no condition.
                if (ln_FETCH_MODE > 0)
                {
                    if (ln_FETCH_MODE == 1)
                    {
                        lcDynCondition += " AND " + "( " + "BID." + "BOQ_PARENT_ITEM_ID" + " " + "IS NULL" + ")";
                    }
                    else if (ln_FETCH_MODE == 2)
                    {
                        lcDynCondition += " AND " + "( " + "BID." + "BOQ_PARENT_ITEM_ID" + " = " + ln_BOQ_ITEM_ID + ")";
                    }
                    else if (ln_FETCH_MODE == 3)
                    {
                        // Mode 3 first runs the ordinary item list with the filter, so the
                        // recursive query starts from the items that match it.
                        moParameters = new List<string>();
                        moParameters.Add(ln_BOQ_ID.ToString());
                        moParameters.Add(lcDynCondition);

                        lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemList, moParameters);

                        //---READ
                        oDataSet = oDBManager.GetData(lcSQL);

                        // The first column of each row is read as an int item id.
                        boqIdList = oDataSet.Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList();

                        if ((boqIdList != null) && (boqIdList.Count > 0))
                        {
                            moParameters = new List<string>();
                            moParameters.Add(string.Join(",", boqIdList.ToArray()));

                            lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemList_Recursive, moParameters);

                            //---READ
                            oDataSet = oDBManager.GetData(lcSQL);

                            // If the recursive query returns no rows, lcDynCondition keeps the
                            // plain filter from before; otherwise it is replaced outright. For
                            // example, if the filter matches items 7 and 9 and the recursive query
                            // returns 7, 9 and 12, the condition becomes " AND BID.BOQ_ITEM_ID
                            // IN(7,9,12)".
                            if ((oDataSet != null) && (oDataSet.Tables.Count > 0) && (oDataSet.Tables[0].Rows.Count > 0))
                            {
                                boqIdList = oDataSet.Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList();

                                if ((boqIdList != null) && (boqIdList.Count > 0))
                                {
                                    lcDynCondition = " AND " + "BID" + "." + "BOQ_ITEM_ID" + " IN(" + string.Join(",", boqIdList.ToArray()) + ")";
                                }
                                else
                                {
                                    lcDynCondition = string.Empty;
                                }
                            }
                        }
                    }
                }

                // Parameters go in the same order as the earlier item queries, BOQ id first and
                // then the condition. When ROW_COUNT and PAGE_NUMBER are both positive, the query
                // below is numbered by BOQ_ITEM_ID and then BOQ_PARENT_ITEM_ID and passed to
                // MakePageWise; for example, 20 and 3 ask for the third block of 20 rows.
                moParameters = new List<string>();
                moParameters.Add(ln_BOQ_ID.ToString());
                moParameters.Add(lcDynCondition);

                lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemList, moParameters);

                //Limit Number Of Rows
                if ((ln_ROW_COUNT > 0) && (ln_PAGE_NUMBER > 0))
                {
                    //MSSQL
                    lcSQL = CSQLManager.MakePageWise("SELECT " + "ROW_NUMBER() OVER (ORDER BY " + "BOQ_ITEM_ID" + "," + "BOQ_PARENT_ITEM_ID" + ")" + " " + "AS ROWNUM" + "," + "*" + " " + "FROM " + "(" + lcSQL + ")" + " " + "ROW_NUM", ln_ROW_COUNT, ln_PAGE_NUMBER);
                }

                //---READ
                oDataSet = oDBManager.GetData(lcSQL);

                // If no items are found, the response stays empty but ProcessStatus is still set
                // to 1, and no total count is computed.
                if ((oDataSet != null) && (oDataSet.Tables.Count > 0) && (oDataSet.Tables[0].Rows.Count > 0))
                {
                    // These ids cover only the current page when paging is on, so the details, the
                    // split-up and the next steps are limited to that page.
                    boqIdList = oDataSet.Tables[0].AsEnumerable().Select(r => r.Field<int>("BOQ_ITEM_ID")).ToList();

                    // A second request is built for GetBOQItemDetails that carries the resolved
                    // BOQ id and the item id list instead of the caller's raw properties.
                    oDataRequest_BOQItem = new DataRequest();
                    oDataRequest_BOQItem.objectProperties.Add(new ObjectProperty { PROPERTY = "BOQ_ID", PROPERTY_VALUE = ln_BOQ_ID });
                    oDataRequest_BOQItem.objectProperties.Add(new ObjectProperty { PROPERTY = "BOQ_ITEM_ID", PROPERTY_VALUE = boqIdList });

                    if (detailsToGetList != null)
                    {
                        // The requested detail codes and the caller's filterProperties are passed
                        // through only when present.
                        oDataRequest_BOQItem.objectProperties.Add(new ObjectProperty { PROPERTY = "BOQ_PROPERTIES", PROPERTY_VALUE = detailsToGetList });
                    }

                    if ((oDataRequest.filterProperties != null) && (oDataRequest.filterProperties.Count > 0))
                    {
                        oDataRequest_BOQItem.filterProperties = oDataRequest.filterProperties;
                    }

                    // GetBOQItemDetails fills oResponse by reference; on any result other than
                    // Success, the partly filled response is returned without setting
                    // ProcessStatus.
                    if (GetBOQItemDetails(oDataRequest_BOQItem, ref oResponse) != CEnumerator.ReturnCode.Success) return oResponse;

                    // Call Rate SplitUp Function

                    if ((boqIdList != null) && (detailsToGetList != null) && (detailsToGetList.Contains(6)))
                    {
                        // The rate split-up is added only when detail code 6 was requested. Its
                        // pivot columns come from filterProperties that start with RATE_, RATETAX_
                        // or RATETAXRATE_ in any case and contain only letters, digits,
                        // underscores and dots. With no filterProperties, the column string stays
                        // empty.
                        if (oDataRequest.filterProperties != null)
                        {
                            lcPivotPropertyString = string.Join(",", oDataRequest.filterProperties.Where(x => x.ToUpper().StartsWith("RATE_") || x.ToUpper().StartsWith("RATETAX_") || x.ToUpper().StartsWith("RATETAXRATE_")).Where(x => x.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.')).ToList());
                        }

                        moParameters = new List<string>();
                        moParameters.Add(string.Join(",", boqIdList.ToArray()));

                        oStoredProceduresList = new Dictionary<string, string>();
                        // The split-up query for the listed item ids is passed through
                        // FilterFields with the pivot column string and named so that its result
                        // can be found under the same key.
                        oStoredProceduresList.Add("BOQ_ITEM_RATESPLITUP_PIVOTED", CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemRateSplitup, moParameters), lcPivotPropertyString));

                        //---READ
                        oDataResponse = oDBManager.GetData(oStoredProceduresList);

                        // The table is copied from the helper response into oResponse under the
                        // same key.
                        oResponse.DataList.Add("BOQ_ITEM_RATESPLITUP_PIVOTED", oDataResponse.DataList["BOQ_ITEM_RATESPLITUP_PIVOTED"]);
                    }

                    // The count uses the unpaged item query with the same condition, so it counts
                    // every matching item and not just the current page.
                    if(ln_IS_TOTAL_COUNT_REQUIRED > 0)
                    {
                        moParameters = new List<string>();
                        moParameters.Add(ln_BOQ_ID.ToString());
                        moParameters.Add(lcDynCondition);

                        // Single quotes in the inner query are replaced with the
                        // *_NCS_SINGLE_QUOTES_* token before the text is passed as a parameter
                        // into the count statement.
                        lcSQL = CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemList, moParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*");

                        moParameters = new List<string>();
                        moParameters.Add(lcSQL);

                        oStoredProceduresList = new Dictionary<string, string>();
                        oStoredProceduresList.Add("TOTAL_COUNT", CSQLManager.GetSQL(CEnumerator.Modules.BOQ, (int)CEnumerator.BillOfQuantity.Operations.GetBOQItemList_TotalCount, moParameters));

                        //---READ
                        oDataResponse = oDBManager.GetData(oStoredProceduresList);

                        oResponse.DataList.Add("TOTAL_COUNT", oDataResponse.DataList["TOTAL_COUNT"]);
                    }
                }

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception Ex)
            {
                // The exception message is passed as the argument of BOQ message 1; ProcessStatus
                // is not set to 1 on this path.
                filterProperties = new List<string>();
                filterProperties.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQ, 1, filterProperties), "", -1, -1);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the entry and exit diagnoses
                // always pair up.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                filterProperties = null;
                moParameters = null;
                oStoredProceduresList = null;
                oUtility = null;

                oDataSet = null;
            }

            return oResponse;
        }
    }
}
