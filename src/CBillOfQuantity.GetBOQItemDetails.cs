/*
 * Fetches details for the items of one bill of quantities (BOQ) and fills oDataResponse.DataList
 * with one table per requested section. It first works out the BOQ id and order specialisation id
 * from whichever of BOQ_ID, ORDER_SPECIALISATION_ID or BOQ_ITEM_ID the request supplies. It then
 * checks view permission on that BOQ and builds a single SQL filter fragment from the request's
 * criteria and item ids. Each requested section gets its own query, and the queries all run in one
 * batch. When item details are returned, their numeric columns are rounded to the BOQ
 * specialisation's general decimal precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_SQLBank;
using System.Data;
using Wrench_MessageBank;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.OleDb;
using System.DirectoryServices;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        /// <summary>
        /// Returns Success only when the whole flow finishes; on any early exit or exception it
        /// returns Error and leaves its reason in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode GetBOQItemDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as Error so that every early return reports failure without setting it again.
            CEnumerator.ReturnCode xRetVal = CEnumerator.ReturnCode.Error;
            DataResponse oCommonResponse;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            CCustomProperties oCustomProperties = null;
            List<string> xMessageParams = null;
            List<string> xData = null;
            List<int> oDataTypes = null;
            List<int> oxItemIDs = null;
            Dictionary<string, string> oSqlArray = null;
            string xSQL = string.Empty;
            DataSet oDataSet;
            string xCharFilter = string.Empty;
            string xAreaFilter = string.Empty;
            string xCharProperties = string.Empty;
            string xIDs = string.Empty;
            // Ids start at -1, meaning "not known yet"; every later test uses "< 1" or "> 0", so 0
            // is treated as unknown as well.
            int xOrderSpecializationID = -1;
            int xSpecializationID = -1;
            int xBoqID = -1;
            int xDecimalPrecision = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BL_Method_Start);

                oDBManager = new CDBManager(ref moBaton);
                // A null request is reported as a validation error and stops the method before any
                // property is read.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oFILES, 2), MessageType: CEnumerator.MessageType.oERROR);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.HasValidationErrors;
                    return xRetVal;
                }
                // Property names are matched case-insensitively through ToUpper; if a name appears
                // twice, the later entry overwrites the earlier one.
                foreach (ObjectProperty item in oDataRequest.objectProperties)
                {
                    // BOQ_ID and ORDER_SPECIALISATION_ID count only when their values are boxed
                    // int or long; any other value type leaves the id at -1.
                    if (item.PROPERTY != null && item.PROPERTY is string && ((string)item.PROPERTY).ToUpper() == "BOQ_ID" && (item.PROPERTY_VALUE is long || item.PROPERTY_VALUE is int))
                        xBoqID = Convert.ToInt32(item.PROPERTY_VALUE);
                    if (item.PROPERTY != null && item.PROPERTY is string && ((string)item.PROPERTY).ToUpper() == "ORDER_SPECIALISATION_ID" && (item.PROPERTY_VALUE is long || item.PROPERTY_VALUE is int))
                        xOrderSpecializationID = Convert.ToInt32(item.PROPERTY_VALUE);
                    if (item.PROPERTY != null && item.PROPERTY is string && ((string)item.PROPERTY).ToUpper() == "BOQ_ITEM_ID")
                    {
                        // BOQ_ITEM_ID may be a single number, a List<int>, or a value converted
                        // through ToObject; for example, a JSON array [5,7] becomes item ids 5 and
                        // 7.
                        if (item.PROPERTY_VALUE is long || item.PROPERTY_VALUE is int)
                            oxItemIDs = new List<int> { (int)item.PROPERTY_VALUE };
                        else if (item.PROPERTY_VALUE is List<int>)
                            oxItemIDs = (List<int>)item.PROPERTY_VALUE;
                        else if (item.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oxItemIDs = new List<int>();
                            oxItemIDs.AddRange(item.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                    if (item.PROPERTY != null && item.PROPERTY is string && ((string)item.PROPERTY).ToUpper() == "BOQ_PROPERTIES")
                    {
                        // BOQ_PROPERTIES picks which result sections to build and accepts the same
                        // shapes; if it is absent, oDataTypes stays null, which later means "all
                        // default sections".
                        if (item.PROPERTY_VALUE is long || item.PROPERTY_VALUE is int)
                            oDataTypes = new List<int> { (int)item.PROPERTY_VALUE};
                        else if (item.PROPERTY_VALUE is List<int>)
                            oDataTypes = (List<int>)item.PROPERTY_VALUE;
                        else if (item.PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oDataTypes = new List<int>();
                            oDataTypes.AddRange(item.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // At least one identifier is required; a request holding only an empty BOQ_ITEM_ID
                // list fails here with message 2.
                if (xOrderSpecializationID < 1 && xBoqID < 1)
                {
                    if (oxItemIDs == null || oxItemIDs.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oBILLOFQUANTITY, 2), MessageType: CEnumerator.MessageType.oERROR);
                        return xRetVal;
                    }
                }
                // Without a BOQ id, the BOQ is looked up from the first item id only. A failed
                // lookup is fatal only when no order specialisation id was supplied either.
                if (xBoqID<1 && oxItemIDs != null && oxItemIDs.Count > 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.oDTYPE_LongInteger, oxItemIDs[0].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetFieldValue<int>("BOQ_ITEM_DTL", "BOQ_ID", ref xBoqID, oDataSet) != CEnumerator.ReturnCode.Success && xOrderSpecializationID<1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oBILLOFQUANTITY, 45), MessageType: CEnumerator.MessageType.oERROR);
                        return xRetVal;
                    }
                }
                // The order specialisation is read from BOQ_HDR when it was not supplied; the
                // custom property section needs it later.
                if (xOrderSpecializationID < 1 && xBoqID>0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "BOQ_ID", CEnumerator.DBManager.DataTypes.oDTYPE_LongInteger, xBoqID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetFieldValue<int>("BOQ_HDR", "ORDER_SPECIALISATION_ID", ref xOrderSpecializationID, oDataSet) != CEnumerator.ReturnCode.Success && xOrderSpecializationID<1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oBILLOFQUANTITY, 45), MessageType: CEnumerator.MessageType.oERROR);
                        return xRetVal;
                    }
                }

                // Permission is checked against the resolved BOQ id; an unauthorized user gets
                // Error, and this method adds no message of its own.
                var oSecurity = new CSecurity(ref moBaton);
                if (oSecurity.CheckSecurity<CEnumerator.BillOfQuantity.Security>(CEnumerator.Objects.oBILLOFQUANTITY, xBoqID, CEnumerator.BillOfQuantity.Security.oBOQ_VIEW, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Authorized)
                    return xRetVal;

                oUtility = new CUtility(ref moBaton);
                // The criteria are wrapped as " AND ( ... )" so the fragment can be appended
                // directly to a WHERE clause in the SQL templates.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    xCharFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (xCharFilter.Length > 0)
                        xCharFilter = " AND " + "( " + xCharFilter + " )";
                }
                if (oDataRequest.filterProperties != null)
                {
                    // Keeps numeric area ids from AREA_ properties; for example, "area_12" and
                    // "AREA_x" give "12", because the prefix is matched after upper-casing and
                    // non-numbers are dropped.
                    xAreaFilter = string.Join(",", oDataRequest.filterProperties.Where(x => x.ToUpper().StartsWith("AREA_")).Select(x => x.ToUpper().Replace("AREA_", "")).Where(x => long.TryParse(x, out _)).ToList());
                    // CHAR_ properties are kept in their original case and only when they contain
                    // nothing but letters, digits and underscores; they later choose which custom
                    // property columns are returned.
                    xCharProperties = string.Join(",", oDataRequest.filterProperties.Where(x => x.ToUpper().StartsWith("CHAR_") && Regex.IsMatch(x, "^[A-Za-z0-9_]+$")).ToList());
                }
                if (oxItemIDs != null && oxItemIDs.Count > 0)
                {
                    // For example, item ids [5,7] add " AND BID.BOQ_ITEM_ID IN( 5,7 )" to the
                    // filter.
                    xIDs = string.Join(",", oxItemIDs.ToArray());
                    xCharFilter += " AND BID.BOQ_ITEM_ID IN( " + xIDs + " )";
                }
                if(xBoqID>0)
                    xCharFilter += " AND BID.BOQ_ID = " + xBoqID;
                // With no explicit item ids, the matching ids are fetched first using the full
                // filter. The filter is then replaced by a plain IN list, so the criteria are not
                // applied twice. When nothing matches, " AND 1 = 0" makes every later query return
                // no rows.
                if(oxItemIDs==null || xIDs.Length == 0)
                {
                    xData = new List<string>();
                    xData.Add(xBoqID.ToString());
                    xData.Add(xCharFilter);
                    List<int> xFilteredItemIDs = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemIDPriceBook, xData), false).Tables[0].AsEnumerable().Select(r => r.Field<int>(0)).ToList();
                    if (xFilteredItemIDs != null && xFilteredItemIDs.Count > 0)
                    {
                        xIDs = string.Join(",", xFilteredItemIDs.ToArray());
                        xCharFilter = " AND BID.BOQ_ITEM_ID IN(" + xIDs + ")";
                    }
                    else
                        xCharFilter = " AND 1 = 0";
                }
                // Keys added here become the table names in DataList. The first four queries share
                // xData, whose order of filter, BOQ id and language-specific DESCRIPTION column is
                // positional for their SQL templates.
                oSqlArray = new Dictionary<string, string>();
                xData = new List<string>();
                xData.Add(xCharFilter);
                xData.Add(xBoqID.ToString());
                xData.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                // Each default section is built when oDataTypes is null or contains that section's
                // enum value.
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMDETAILS))
                    oSqlArray.Add("BOQ_ITEM_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemPriceBook, xData));
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMIMAGES))
                    oSqlArray.Add("BOQ_ITEM_IMAGES", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemImagesPriceBook, xData));
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMATTACHMENTS))
                    oSqlArray.Add("BOQ_ITEM_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemAttachmentsPriceBook, xData));
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMRATESPLITUP))
                    oSqlArray.Add("BOQ_ITEM_RATESPLITUP", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemRatesSplitup, xData));
                // The area quantity query takes only the filter, narrowed by BIAQ.ORD_AREA_ID when
                // AREA_ ids were given.
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMAREAQTY))
                {
                    xData = new List<string>();
                    if (xAreaFilter.Length > 0)
                        xData.Add(xCharFilter + " AND BIAQ.ORD_AREA_ID IN(" + xAreaFilter + ")");
                    else
                        xData.Add(xCharFilter);
                    oSqlArray.Add("BOQ_ITEM_AREA_QTY", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemAreaQty, xData));
                }
                // Unlike the other sections, usage is built only when oWCS is requested
                // explicitly, never by default.
                if (oDataTypes != null && oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oWCS))
                {
                    xData = new List<string>();
                    xData.Add(xCharFilter);
                    oSqlArray.Add("BOQ_ITEM_USAGE", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemUsageWithoutStock, xData));
                }
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oLINKEDTASKS))
                {
                    xData = new List<string>();
                    xData.Add(xCharFilter);
                    oSqlArray.Add("LINKED_TASKS", CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQItemLinkedTasksPriceBook, xData));
                }

                // Custom properties need a non-empty item id list, so they are skipped when
                // neither the request nor the BOQ lookup produced ids.
                if (oDataTypes == null || oDataTypes.Contains((int)CEnumerator.BillOfQuantity.itemProjProperties.oITEMCUSTOMPROPERTY))
                {
                    if (xIDs.Length > 0)
                    {
                        oDataSet = new DataSet();
                        // The result of this lookup is not checked, so xSpecializationID stays -1
                        // if it fails.
                        CSQLManager.MakeParm(ref oDataSet, "ORDER_SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.oDTYPE_LongInteger, xOrderSpecializationID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDBManager.GetFieldValue<int>("ORDER_SPECIALISATION", "SPECIALISATION_ID", ref xSpecializationID, oDataSet);

                        xData = new List<string>();
                        xData.Add(((Int32)(CEnumerator.Objects.oSPECIALISATION)).ToString());
                        xData.Add(xSpecializationID.ToString());
                        xData.Add(((Int32)(CEnumerator.Objects.oBILLOFQUANTITY)).ToString());
                        DataSet xData1 = null;
                        // Reads the custom property field definitions for the specialisation and
                        // BOQ object, trimmed to the two CHAR field columns; only the first row is
                        // used.
                        xData1 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.oCUSTOMPROPERTIES, (int)CEnumerator.CustomProperties.Sqls.oCustomPropertiesByObject,
                            xData), "CHAR_FIELD_CONVERTED,CHAR_FIELD"), false);
                        // Goes on only when the converted field list is non-empty, which means at
                        // least one custom property is defined.
                        if (xData1 != null && xData1.Tables.Count > 0 && xData1.Tables[0].Rows.Count > 0 && xData1.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString().Length > 0)
                        {
                            oCustomProperties = new CCustomProperties(ref moBaton);
                            xData = new List<string>();
                            xData.Add(((Int32)(CEnumerator.Objects.oSPECIALISATION)).ToString());
                            xData.Add(xSpecializationID.ToString());
                            xData.Add(((Int32)(CEnumerator.Objects.oBILLOFQUANTITY)).ToString());
                            // Parameters are positional: object type, specialisation id, object
                            // type, item ids, converted fields, selected columns, and the custom
                            // object table name.
                            xData.Add(xIDs);
                            xData.Add(xData1.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString());
                            // Requested CHAR_ properties limit the columns; otherwise every
                            // CHAR_FIELD column is returned.
                            if (xCharProperties.Length > 0)
                                xData.Add(xCharProperties);
                            else
                                xData.Add(xData1.Tables[0].Rows[0]["CHAR_FIELD"].ToString());
                            xData.Add(oCustomProperties.GetCustomObjectTableName((int)CEnumerator.Objects.oBILLOFQUANTITY, false));
                            oSqlArray.Add("BOQ_ITEM_CUSTOM_PROPERTY", CSQLManager.GetSQL(CEnumerator.Modules.oCUSTOMPROPERTIES, (int)CEnumerator.CustomProperties.Sqls.getFilteredProperties, xData));
                        }
                    }
                }
             
                 // All the collected queries run in one GetData call, and its DataList replaces
                 // any list already on the response.
                 if (oSqlArray != null && oSqlArray.Count>0)
                {
                    oDataResponse.DataList = oDBManager.GetData(oSqlArray, false, null).DataList;
                    // Precision handling runs only when the item details section came back.
                    if (oDataResponse!=null && oDataResponse.DataList!=null && oDataResponse.DataList.Count>0 && oDataResponse.DataList.Keys.Contains("BOQ_ITEM_DETAILS"))
                    {
                        oDataSet = new DataSet();
                        xData = new List<string>() { xBoqID.ToString() };
                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.oBILLOFQUANTITY, (int)CEnumerator.BillOfQuantity.SQLIdentities.GetBOQSpecialisationDetailsV1, xData), false);
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // A missing or non-numeric DECIMAL_PRECISION_GENERAL leaves
                            // xDecimalPrecision at 0, because TryParse writes 0 when it fails.
                            int.TryParse(oDataSet.Tables[0].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString(), out xDecimalPrecision);
                        }
                        else
                        {
                            // Without specialisation details the method returns Error even though
                            // DataList has already been filled.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oBILLOFQUANTITY, 2), MessageType: CEnumerator.MessageType.oERROR);
                            return xRetVal;
                        }
                        CUtility oUtil = new CUtility(ref moBaton);
                        // Each entry names a result table and the comma-separated columns in it to
                        // be adjusted to xDecimalPrecision.
                        oUtil.ManagePrecission(oDataResponse, xDecimalPrecision, new Dictionary<string, List<string>>() {
                            { "BOQ_ITEM_DETAILS", ("RATE,TAX_PERCENTAGE,TAX_AMOUNT,ESTIMATED_RATE,TOTAL_AMOUNT,QTY").Split(',').ToList()},
                            { "BOQ_ITEM_RATESPLITUP", ("BOQ_ITEM_RATE,BOQ_ITEM_TAX_AMOUNT,BOQ_ITEM_TAX_PERCENTAGE,RATE_WITH_TAX").Split(',').ToList()},
                            { "BOQ_ITEM_AREA_QTY", ("QTY").Split(',').ToList()},
                        });
                    }
                }
                // Success is set only here, after every section and the precision step have
                // finished.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.HasSuccess;
                xRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, and the method falls
                // through to return Error.
                xMessageParams = new List<string>();
                xMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.oBILLOFQUANTITY, 1, xMessageParams), MessageType: CEnumerator.MessageType.oERROR);
            }
            finally
            {
                // The end-of-method diagnosis runs on every path, early returns included, pairing
                // with the start call made at the top of the try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BL_Method_Ends);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                xMessageParams = null;
                xData = null;
                oSqlArray = null;
                oUtility = null;
            }
            return xRetVal;
        }
    }
}
