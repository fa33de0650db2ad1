/*
 * Answers a control-settings request for one object type: it reads the type, sub-type, parent
 * object, config ids and a list-of-values flag from the request properties, checks them, and then
 * finds the configuration tables that apply. It reads the current values from those tables and
 * renames each result table after its config table. It then runs a "Settings" query, and a
 * "CONFIGURATION_LOVS" query if asked, and gives each setting row its current value and, where a
 * lookup is set, a display text. Every rejection adds a message to moBaton and returns an empty
 * DataResponse; only a full run sets ProcessStatus to 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region GetControlSettings

        public DataResponse GetControlSettings(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oCDBManager = new CDBManager(ref this.moBaton);
            DataResponse oDataResponse = new DataResponse();
            DataSet oDataSet = null;
            DataSet oDataSetTemp = null;
            DataSet oDataSetTemp2 = null;
            List<string> oParamsSQLTemp = null;
            List<string> sPropertiesInterim = null;
            List<string> sTableList = null;
            List<string> oListSQLParamsTemp = null;
            // Keys become entries in the response's DataList; the post-processing loop skips the
            // "CONFIGURATION_LOVS" key by name, so these key strings must stay in step with it.
            Dictionary<string, string> dctSQL = new Dictionary<string, string>();

            List<List<BaseDataType>> oKeyNameVals = null;
            List<List<BaseDataType>> oKeyNameVals2 = null;
            List<int> oListOfPossibles = null;
            List<int> oListOfPossibles2 = null;
            // -1 marks "not supplied" for the three int inputs and for lId; later branches test
            // against -1 or 0.
            int iObject = -1;
            int iNewObject = -1;
            int iNewObjectParentID = -1;
            long lId = -1;
            bool blLovOnly = false;
            string sFilter = string.Empty;
            string sWhere = string.Empty;
            string sInPlaceField = string.Empty;
            string sInPlaceFieldValue = string.Empty;

            try
            {
                // The matching EndMethod call sits in finally, so it runs on every exit, including
                // the early returns inside this try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                oCDBManager = new CDBManager(ref this.moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int iCount = 0; iCount < oDataRequest.objectProperties.Count; iCount++)
                    {
                        // Property names are matched case-insensitively through ToUpper, so
                        // "object_type_id" counts the same as "OBJECT_TYPE_ID".
                        if (oDataRequest.objectProperties[iCount].PROPERTY is string && oDataRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("OBJECT_TYPE_ID"))
                        {
                            if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is int)
                            {
                                // Convert.ToInt32 throws OverflowException for a long outside the
                                // int range; the catch block turns that into a general message.
                                iObject = Convert.ToInt32(oDataRequest.objectProperties[iCount].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is List<long> || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is List<int>)
                            {
                                // Each element is converted to int, so both List<int> and
                                // List<long> are accepted.
                                oListOfPossibles = ((System.Collections.IEnumerable)oDataRequest.objectProperties[iCount].PROPERTY_VALUE).Cast<object>().Select(o => Convert.ToInt32(o)).ToList();
                            }
                            else
                            {
                                // Other value shapes go through ToObject; if neither a List<long>
                                // nor a List<int> comes back, continue drops this property, and
                                // since names are exclusive no later check is missed.
                                if (!(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                                {
                                    if (!(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<int>>() is List<int>))
                                    {
                                        continue;
                                    }
                                }
                                oListOfPossibles = new List<int>();
                                // The list is always read back as List<int>, even when only the
                                // List<long> test passed.
                                oListOfPossibles.AddRange(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }

                        if (oDataRequest.objectProperties[iCount].PROPERTY is string && oDataRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("OBJECT_SUB_TYPE_ID"))
                        {
                            if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is int)
                            {
                                // Only a scalar sub-type is accepted; for type 10 this value is
                                // replaced later from the parent row.
                                iNewObject = Convert.ToInt32(oDataRequest.objectProperties[iCount].PROPERTY_VALUE);
                            }
                        }

                        if (oDataRequest.objectProperties[iCount].PROPERTY is string && oDataRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("OBJECT_ID"))
                        {
                            if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is int)
                            {
                                iNewObjectParentID = Convert.ToInt32(oDataRequest.objectProperties[iCount].PROPERTY_VALUE);
                            }
                        }

                        if (oDataRequest.objectProperties[iCount].PROPERTY is string && oDataRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("CONFIG_ID"))
                        {
                            // A string CONFIG_ID is accepted too; a non-numeric string makes
                            // Convert.ToInt32 throw FormatException, which ends in the catch
                            // block.
                            if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is int || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is long || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is string)
                            {
                                lId = Convert.ToInt32(oDataRequest.objectProperties[iCount].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is List<long> || oDataRequest.objectProperties[iCount].PROPERTY_VALUE is List<int>)
                            {
                                // A CONFIG_ID list takes priority over a scalar lId in every
                                // branch below.
                                oListOfPossibles2 = ((System.Collections.IEnumerable)oDataRequest.objectProperties[iCount].PROPERTY_VALUE).Cast<object>().Select(o => Convert.ToInt32(o)).ToList();
                            }
                            else
                            {
                                if (!(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                                {
                                    if (!(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<int>>() is List<int>))
                                    {
                                        continue;
                                    }
                                }
                                oListOfPossibles2 = new List<int>();
                                oListOfPossibles2.AddRange(oDataRequest.objectProperties[iCount].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }

                        if (oDataRequest.objectProperties[iCount].PROPERTY is string && oDataRequest.objectProperties[iCount].PROPERTY.ToString().ToUpper().Equals("LOVREQUIRED"))
                        {
                            // Only a real bool switches the list-of-values query on; any other
                            // type leaves it false.
                            if (oDataRequest.objectProperties[iCount].PROPERTY_VALUE is bool)
                            {
                                blLovOnly = Convert.ToBoolean(oDataRequest.objectProperties[iCount].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // The scalar type must be a member of CEnumerator.Objects even when a type list
                // was also given; otherwise the whole request is rejected with no data.
                if (!System.Enum.IsDefined(typeof(CEnumerator.Objects), iObject))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2), string.Empty, -1, -1, string.Empty, 1);
                    return oDataResponse;
                }

                if (oListOfPossibles != null && oListOfPossibles.Count > 0)
                {
                    for (int iCount = 0; iCount < oListOfPossibles.Count; iCount++)
                    {
                        if (!System.Enum.IsDefined(typeof(CEnumerator.Objects), oListOfPossibles[iCount]))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2), string.Empty, -1, -1, string.Empty, 1);
                            return oDataResponse;
                        }
                        // Types 10 and 20 need the single-parent lookup below, which works only
                        // from the scalar iObject, so they are refused inside a list.
                        if (oListOfPossibles[iCount] == 20 || oListOfPossibles[iCount] == 10)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2), string.Empty, -1, -1, string.Empty, 1);
                            return oDataResponse;
                        }
                    }
                }

                // For types 10 and 20 the parent given by OBJECT_ID must exist; e.g. iObject 10
                // and OBJECT_ID 42 run CONFIGURATION query 3 with ["42"], and an empty result
                // rejects the request.
                if (iObject == 20 || iObject == 10)
                {
                    sTableList = new List<string>();
                    oParamsSQLTemp = new List<string>();
                    sTableList.Add(iNewObjectParentID.ToString());
                    if (iObject == 10)
                    {
                        oParamsSQLTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONFIGURATION, 3, sTableList));
                    }
                    else if (iObject == 20)
                    {
                        oParamsSQLTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.CONFIGURATION_SETUP, 246, sTableList));
                    }
                    oDataSetTemp = oCDBManager.GetData(oParamsSQLTemp);
                    if (oDataSetTemp == null || oDataSetTemp.Tables.Count < 1 || oDataSetTemp.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2), string.Empty, -1, -1, string.Empty, 1);
                        return oDataResponse;
                    }
                    if (iObject == 10)
                    {
                        // For type 10 the sub-type comes from the OBJECT column of the parent's
                        // first row, and this overrides any OBJECT_SUB_TYPE_ID from the request.
                        iNewObject = Convert.ToInt32(oDataSetTemp.Tables[0].Rows[0]["OBJECT"].ToString());
                    }
                }

                sTableList = new List<string>();
                oDataSetTemp = new DataSet();
                // && binds tighter than ||, so this means lId > 0 or a non-empty CONFIG_ID list;
                // e.g. CONFIG_ID [3,7] passes "3,7" to query 239.
                if (lId > 0 || oListOfPossibles2 != null && oListOfPossibles2.Count > 0)
                {
                    if (oListOfPossibles2 != null && oListOfPossibles2.Count > 0)
                    {
                        sTableList.Add(string.Join(",", oListOfPossibles2.ToArray()));
                        // Only the config-id paths wrap the query in MakeDistinct; the object-type
                        // paths use query 225 as it is.
                        oDataSetTemp = oCDBManager.GetData(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 239, sTableList), 0, string.Empty));
                    }
                    else
                    {
                        sTableList.Add(lId.ToString());
                        oDataSetTemp = oCDBManager.GetData(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 239, sTableList), 0, string.Empty));
                    }
                }
                else if (oListOfPossibles != null && oListOfPossibles.Count > 0)
                {
                    // With a type list, the comma-joined ids take the place of the single type,
                    // and the sub-type is passed as the second parameter.
                    sTableList.Add(string.Join(",", oListOfPossibles.ToArray()));
                    sTableList.Add(iNewObject.ToString());
                    oDataSetTemp = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 225, sTableList));
                }
                else
                {
                    sTableList.Add(iObject.ToString());
                    sTableList.Add(iNewObject.ToString());
                    oDataSetTemp = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 225, sTableList));
                }

                // Only a missing result set is rejected here; a first table with zero rows goes on
                // and builds no value queries.
                if (oDataSetTemp == null || oDataSetTemp.Tables.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 217), string.Empty, -1, -1, string.Empty, 1);
                    return oDataResponse;
                }

                oListSQLParamsTemp = new List<string>();
                oParamsSQLTemp = new List<string>();
                // One value query is built per config table row, in row order; the names collected
                // alongside are used later to name the result tables by index.
                for (int iCount = 0; iCount < oDataSetTemp.Tables[0].Rows.Count; iCount++)
                {
                    oListSQLParamsTemp.Add(oDataSetTemp.Tables[0].Rows[iCount]["CONFIG_TABLE_NAME"].ToString());

                    sTableList = new List<string>();
                    sTableList.Add(oDataSetTemp.Tables[0].Rows[iCount]["CONFIG_TABLE_NAME"].ToString());
                    switch (iObject)
                    {
                        case 10:
                        case 20:
                        case 38:
                            // Types 10, 20 and 38 read only the parent's row, through its primary
                            // key field; e.g. key field F and parent 42 give "F = " + marker +
                            // "42" + marker, with the quote marker standing in for literal quotes.
                            sInPlaceField = this.GetObjectPrimaryKeyField((CEnumerator.Objects)iObject);
                            sWhere = sInPlaceField + " = " + "*_NCS_SINGLE_QUOTES_*" + iNewObjectParentID.ToString() + "*_NCS_SINGLE_QUOTES_*";
                            sTableList.Add(sWhere);
                            break;
                        default:
                            // Other types read the whole table, but later only its first row
                            // supplies values.
                            sWhere = "1 = 1";
                            sTableList.Add(sWhere);

                            break;
                    }
                    oParamsSQLTemp.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 227, sTableList));
                }

                oDataSet = oCDBManager.GetData(oParamsSQLTemp);
                // The result must hold exactly one table per config table name, or the renaming
                // below would put names on the wrong tables.
                if (oDataSet == null || oDataSet.Tables.Count != oListSQLParamsTemp.Count)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 217), string.Empty, -1, -1, string.Empty, 1);
                    return oDataResponse;
                }

                for (int incr = 0; incr < oListSQLParamsTemp.Count; incr++)
                {
                    // After renaming, a setting row can find its table by name through element 5.
                    oDataSet.Tables[incr].TableName = oListSQLParamsTemp[incr];
                }

                // A parent OBJECT_ID picks queries 266 or 236, which take the config table name
                // from each row along with the type and sub-type.
                if (iNewObjectParentID > 0)
                {
                    for (int iCount = 0; iCount < oDataSetTemp.Tables[0].Rows.Count; iCount++)
                    {
                        if (oListOfPossibles2 != null && oListOfPossibles2.Count > 0)
                        {
                            sTableList = new List<string>() { (int)iObject + "", iNewObject + "", "" + oDataSetTemp.Tables[0].Rows[iCount]["CONFIG_TABLE_NAME"].ToString() + "", string.Join(",", oListOfPossibles2.ToArray()) };
                            dctSQL.Add("Settings", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 266, sTableList));
                        }
                        else
                        {
                            sTableList = new List<string>();
                            sTableList.Add((int)iObject + "");
                            sTableList.Add(iNewObject + "");
                            sTableList.Add("" + oDataSetTemp.Tables[0].Rows[iCount]["CONFIG_TABLE_NAME"].ToString());
                            // The operator and value travel as a pair: CONFIG_ID 5 gives "=", "5";
                            // no CONFIG_ID leaves lId at -1 and gives ">", "-1".
                            sTableList.Add((lId > 0 ? "=" : ">"));
                            sTableList.Add("" + lId + "");
                            dctSQL.Add("Settings", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 236, sTableList));
                        }
                    }
                }
                else if (oListOfPossibles2 != null && oListOfPossibles2.Count > 0)
                {
                    sTableList = new List<string>();
                    // The same operator pair is built from iObject here: -1 gives ">", "-1", and
                    // any set type gives "=" with that type.
                    sTableList.Add(iObject != -1 ? "=" : ">");
                    sTableList.Add(iObject + "");
                    sTableList.Add(iNewObject + "");
                    sTableList.Add(string.Join(",", oListOfPossibles2.ToArray()));
                    dctSQL.Add("Settings", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 265, sTableList));
                }
                else if (oListOfPossibles != null && oListOfPossibles.Count > 0)
                {
                    // A type list feeds query 224 with the comma-joined ids in the place where the
                    // single-type branch below passes iObject.
                    sTableList = new List<string>();
                    sTableList.Add(string.Join(",", oListOfPossibles.ToArray()));
                    sTableList.Add(iNewObject + "");
                    sTableList.Add((lId > 0 ? "=" : ">"));
                    sTableList.Add("" + lId + "");
                    dctSQL.Add("Settings", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 224, sTableList));
                }
                else
                {
                    sTableList = new List<string>();
                    sTableList.Add(iObject + "");
                    sTableList.Add(iNewObject + "");
                    sTableList.Add((lId > 0 ? "=" : ">"));
                    sTableList.Add("" + lId + "");
                    dctSQL.Add("Settings", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 224, sTableList));
                }

                // The list-of-values query follows the same choice as the settings branches, but
                // without a parent case: CONFIG_ID list, then type list, then single type.
                if (blLovOnly)
                {
                    if (oListOfPossibles2 != null && oListOfPossibles2.Count > 0)
                    {
                        sTableList = new List<string>();
                        sTableList.Add(iObject != -1 ? "=" : ">");
                        sTableList.Add(iObject + "");
                        sTableList.Add(iNewObject + "");
                        sTableList.Add(string.Join(",", oListOfPossibles2.ToArray()));
                        dctSQL.Add("CONFIGURATION_LOVS", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 267, sTableList));
                    }
                    else if (oListOfPossibles != null && oListOfPossibles.Count > 0)
                    {
                        sTableList = new List<string>();
                        sTableList.Add(string.Join(",", oListOfPossibles.ToArray()));
                        sTableList.Add(iNewObject + "");
                        sTableList.Add((lId > 0 ? "=" : ">"));
                        sTableList.Add("" + lId + "");
                        dctSQL.Add("CONFIGURATION_LOVS", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 242, sTableList));
                    }
                    else
                    {
                        sTableList = new List<string>();
                        sTableList.Add(iObject + "");
                        sTableList.Add(iNewObject + "");
                        sTableList.Add((lId > 0 ? "=" : ">"));
                        sTableList.Add("" + lId + "");
                        dctSQL.Add("CONFIGURATION_LOVS", CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 242, sTableList));
                    }
                }

                // Runs every collected query and returns them as DataList entries; the loop below
                // post-processes every entry except "CONFIGURATION_LOVS".
                oDataResponse = oCDBManager.GetData(dctSQL);

                for (int iPair = 0; iPair < oDataResponse.DataList.Values.Count; iPair++)
                {
                    KeyValuePair<string, List<List<BaseDataType>>> pairs = oDataResponse.DataList.ElementAt(iPair);
                    if (pairs.Key.Equals("CONFIGURATION_LOVS"))
                    {
                        continue;
                    }
                    oKeyNameVals = pairs.Value;
                    oKeyNameVals2 = new List<List<BaseDataType>>();
                    for (int iCount = 0; iCount < oKeyNameVals.Count; iCount++)
                    {
                        // Each setting row is a list of BaseDataType read by position: 3 is a
                        // column name, 5 a config table name, 6 the value, 7 the display text, 13
                        // a lookup table and 14 a lookup field.
                        List<BaseDataType> oListAdding = oKeyNameVals[iCount];
                        if (!(oListAdding is null))
                        {
                            // The value is filled only when the named table came back, has at
                            // least one row and has the named column; otherwise the row keeps
                            // whatever element 6 held.
                            if (oDataSet.Tables.Contains(oListAdding[5].Value.ToString()) &&
                                oDataSet.Tables[oListAdding[5].Value.ToString()].Rows.Count > 0 &&
                                oDataSet.Tables[oListAdding[5].Value.ToString()].Columns.Contains(oListAdding[3].Value.ToString()))
                            {
                                BaseDataType blDataType = oListAdding[6];
                                // The value comes from the first row of the renamed result table,
                                // the one for the parent object when the type is 10, 20 or 38.
                                blDataType.Value = oDataSet.Tables[oListAdding[5].Value.ToString()].Rows[0][oListAdding[3].Value.ToString()];
                                // The display lookup runs only when the value, the lookup table
                                // and the lookup field are all non-empty.
                                if (oListAdding[6].Value != null && oListAdding[6].Value.ToString().Length > 0 &&
                                    oListAdding[13].Value != null && oListAdding[13].Value.ToString().Length > 0 &&
                                    oListAdding[14].Value != null && oListAdding[14].Value.ToString().Length > 0)
                                {
                                    oDataSetTemp2 = new DataSet();
                                    sInPlaceFieldValue = string.Empty;
                                    // The lookup field in element 14 becomes a VARCHAR parameter
                                    // holding the setting's value, and the lookup table's primary
                                    // key fields form the filter for GetFieldValue.
                                    CSQLManager.MakeParm(ref oDataSetTemp2, oListAdding[14].Value, CEnumerator.DBManager.DataTypes.VARCHAR, oListAdding[6].Value.ToString());
                                    sFilter = this.GetTableKeyFields(oListAdding[13].Value, CEnumerator.Utilities.KeyFieldType.PRIMARY);
                                    oCDBManager.GetFieldValue<string>(oListAdding[13].Value, sFilter, ref sInPlaceFieldValue, oDataSetTemp2);
                                    // An empty lookup result leaves element 7 as it came from the
                                    // settings query.
                                    if (sInPlaceFieldValue != null && sInPlaceFieldValue.Length > 0)
                                    {
                                        oListAdding[7].Value = sInPlaceFieldValue;
                                    }
                                }
                            }
                            // Matched and unmatched rows are both kept; only null rows are left
                            // out of the rebuilt list.
                            oKeyNameVals2.Add(oListAdding);
                        }
                    }
                    // The entry is swapped for the rebuilt list so that the response carries the
                    // filled rows without the null ones.
                    oDataResponse.DataList.Remove(pairs.Key);
                    oDataResponse.DataList.Add(pairs.Key, oKeyNameVals2);
                }

                // The status is set only when every step above has finished; early returns and
                // exceptions leave it unchanged here.
                this.moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text goes in as the parameter of general message 1; the method
                // still returns oDataResponse as it was when the throw happened.
                sPropertiesInterim = new List<string>() { ex.Message };
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, sPropertiesInterim), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                oCDBManager = null;
                sTableList = null;
                sPropertiesInterim = null;
                dctSQL = null;
            }

            return oDataResponse;
        }

        #endregion GetControlSettings
    }
}
