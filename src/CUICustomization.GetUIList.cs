/*
 * Returns the screens available for an object and the current user as two tables, UI_LIST and
 * DEFAULT_UI. GetUIList reads its ids from the request properties, looks up the user's primary
 * group and runs one list query. When object links are given, it also runs one UNION ALL query
 * built from them and merges those rows in. A screen is kept only if the STATUS values of all its
 * rows add up to 0. DEFAULT_UI holds the top-priority default rows, or the top-priority rows when
 * no row is marked default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUICustomization
    {
        /// <summary>
        /// Callers pass UI_ID or OBJECT_TYPE, plus any of UI_TYPE, OBJECT_ID (a number or a
        /// List&lt;Int32&gt;), UI_ITEM_CATEGORY, STATUS and UIObjectLinks. When a list is fetched,
        /// the result replaces oDataResponse.DataList.
        /// </summary>
        public CEnumerator.ReturnCode GetUIList(Wrench_DataContract.Utilities.DataRequest oDataRequest, ref Wrench_DataContract.Utilities.DataResponse oDataResponse)
        {
            // Starts as ErrorWithMsg, so the catch block and the finally block report failure;
            // only reaching the end of the try block sets SuccessWithData.
            CEnumerator.ReturnCode lProcessReturn = CEnumerator.ReturnCode.ErrorWithMsg;
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            DataSet dsList = null;
            DataSet dsPrimaryGroup = null;
            DataSet dsResponse = null;
            List<String> oParmList = null;
            List<String> oFieldList = null;
            List<String> lListOfStrings = null;
            String lUIList = string.Empty;
            String lUIObjList = string.Empty;
            String lSQL = string.Empty;
            String lFilter = string.Empty;
            // Each id below stays -1 when the request does not supply it, and later checks treat
            // -1 as absent.
            int lUIId = -1;
            // Holds the UI_ITEM_CATEGORY value.
            int lMenuParent = -1;
            int lObjectId = -1;
            int lUIType = -1;
            int lUIObjType = -1;
            int lGroupId = -1;
            // STATUS defaults to 0, so a request without it takes the status-filtering path below
            // as if 0 had been sent.
            int lUIStatus = 0;
            List<Int32> oListObj = null;
            List<Wrench_DataContract.UICustomization.UIObjectLinks> lUIObjectLinks = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // On this early return the finally block still sets ProcessStatus to ErrorWithMsg,
                // which matches the returned code.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.ErrorWithMsg;
                }
                // Names are compared in upper case, so "ui_id" matches "UI_ID". When a name
                // repeats, the later value wins. Values of other types, such as the text "5", are
                // ignored and leave the field at its default.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    //Get the value of UI_ID which is to be evaluated
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_ID".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lUIId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    //Get the value of UI_TYPE that can be used to filter the condition 
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_TYPE".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lUIType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    //Get the value of OBJECT_ID which is to be evaluated
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_ID".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lObjectId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<Int32>)
                        {
                            oListObj = (List<Int32>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    //Get the value of OBJECT_TYPE that can be used to filter the condition 
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_TYPE".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lUIObjType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    //Get the value of UI_ITEM_CATEGORY that can be used to filter the condition 
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_ITEM_CATEGORY".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lMenuParent = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    //Get the value of STATUS that can be used to filter the condition 
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "STATUS".ToUpper())
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || 
                            oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            lUIStatus = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    //Get the UI object links that can be used to process additional conditions 
                    if (oDataRequest.objectProperties[i].PROPERTY is string &&
                        oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UIObjectLinks".ToUpper())
                    {
                        // Links in any other form are ignored and leave lUIObjectLinks null.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<Wrench_DataContract.UICustomization.UIObjectLinks>)
                        {
                            lUIObjectLinks = (List<Wrench_DataContract.UICustomization.UIObjectLinks>)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                }
                // Rejects a request that has neither a UI id nor an object type. It also rejects
                // one that carries both a non-empty OBJECT_ID list and non-empty object links.
                if ((lUIObjType < 0 && lUIId < 0) ||
                    (oListObj != null && oListObj.Count > 0 && lUIObjectLinks != null && lUIObjectLinks.Count > 0))
                {
                    //condition of filter value
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.ErrorWithMsg;
                }
                // The criteria are wrapped as " AND ( ... )" so they can follow the query's own
                // conditions. An empty result from MakeFilterCondition adds nothing.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lFilter = oUtil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lFilter.Length > 0)
                    {
                        lFilter = " AND " + "( " + lFilter + " )";
                    }
                }
                // A list [3, 7, 9] becomes "3,7,9". Without a list, the single OBJECT_ID is used,
                // or "-1" when none was given.
                if (oListObj != null && oListObj.Count > 0)
                {
                    lUIObjList = string.Join(",", oListObj.ToArray());
                }
                else
                {
                    lUIObjList = lObjectId.ToString();
                }
                // Finds the current user's primary group in USERS_IN_GROUP. Any result other than
                // SuccessWithData, such as a user with no primary group, ends the call before any
                // list query runs.
                dsPrimaryGroup = new DataSet(); //Get primary Group LIst
                CSQLManager.MakeParm(ref dsPrimaryGroup, "USER_ID", CEnumerator.DBManager.DataTypes.BigInt, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsPrimaryGroup, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.BigInt, "1", CEnumerator.DBManager.DBOperators.Equal);
                if (oDB.GetFieldValue<Int32>("USERS_IN_GROUP", "GROUP_CODE", ref lGroupId, dsPrimaryGroup) != CEnumerator.ReturnCode.SuccessWithData)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.ErrorWithMsg;
                }
                // Only exactly -1 skips these clauses. They follow the caller's filter and come
                // before the status clause added below, and the link queries reuse the same
                // lFilter.
                if (lUIType != -1)
                {
                    lFilter = lFilter + " AND UI_TYPE = " + lUIType;
                }
                if (lMenuParent != -1)
                {
                    lFilter = lFilter + " AND UI_ITEM_CATEGORY = " + lMenuParent;
                }

                // The parameters for SEL_UI_LIST_FOR_OBJECT_AND_GROUP go in this order: UI id,
                // language-specific description field, object list, object type, user id, primary
                // group, filter.
                lListOfStrings = new List<string>();
                lListOfStrings.Add(lUIId.ToString());
                lListOfStrings.Add(oTools.GetLanguageSpecificField("UI_DESCRIPTION"));
                lListOfStrings.Add(lUIObjList);
                lListOfStrings.Add(lUIObjType.ToString());
                lListOfStrings.Add(moBaton.iUserId.ToString());
                lListOfStrings.Add(lGroupId.ToString());
                lListOfStrings.Add(lFilter);
                dsList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, CEnumerator.SQLCommandIndex_UI_CUSTOMIZATION.SEL_UI_LIST_FOR_OBJECT_AND_GROUP, lListOfStrings), false);

                //Get the Active Status of all UI, 1 - InActive, 0 - Active
                if (lUIStatus == 0 &&
                    dsList != null && dsList.Tables.Count > 0 && dsList.Tables[0].Rows.Count > 0)
                {
                    // Groups rows by UI_ID and sums STATUS. For example, UI 5 with statuses 0 and
                    // 0 sums to 0 and is kept, while UI 8 with statuses 0 and 1 sums to 1 and is
                    // dropped. A null or non-int UI_ID or STATUS makes Field<int> throw, and the
                    // catch block reports it.
                    var groups = dsList.Tables[0].AsEnumerable()
                    .GroupBy(r => r.Field<int>("UI_ID"))
                    .Select(G => new { UI_ID = G.Key, Status = G.Sum(r => r.Field<int>("STATUS")) })
                    .ToList();
                    lUIList = string.Join(",", groups.Where(x => x.Status == 0).Select(c => c.UI_ID));
                    // The kept ids restrict only the link queries built below, through lFilter;
                    // dsList itself is not changed here. When no id is kept, " AND 1 = 0" makes
                    // those queries return no rows.
                    lFilter = lFilter + (lUIList.Length > 0 ? " AND UI.UI_ID IN(" + lUIList + ")" : " AND 1 = 0");
                }

                //Get UIs from UI Objects
                if (lUIObjectLinks != null && lUIObjectLinks.Count > 0)
                {
                    // Each link adds one or two queries, so oFieldList is never empty when the
                    // UNION ALL below runs.
                    oFieldList = new List<string>();
                    for (int i = 0; i < lUIObjectLinks.Count; i++)
                    {
                        // Links with a parent id use SEL_UI_OBJECT_OF_USER with the parent's id
                        // and type. Links without one use SEL_UI_FOR_OBJECT_AND_USER.
                        if (lUIObjectLinks[i].PARENT_OBJECT_ID != null)
                        {
                            // For OBJECT_TYPE 20, the link's OBJECT_ID is looked up as a USER_ID
                            // to find that user's primary group, and the result overwrites
                            // lGroupId. A failed lookup ends the whole call with ErrorWithMsg,
                            // even though the main list was already fetched.
                            if (lUIObjectLinks[i].OBJECT_TYPE == 20)
                            {
                                //Get Details of Group Memeber
                                dsPrimaryGroup = new DataSet();
                                CSQLManager.MakeParm(ref dsPrimaryGroup, "USER_ID", CEnumerator.DBManager.DataTypes.BigInt, lUIObjectLinks[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsPrimaryGroup, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.BigInt, "1", CEnumerator.DBManager.DBOperators.Equal);
                                if (oDB.GetFieldValue<Int32>("USERS_IN_GROUP", "GROUP_CODE", ref lGroupId, dsPrimaryGroup) != CEnumerator.ReturnCode.SuccessWithData)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return CEnumerator.ReturnCode.ErrorWithMsg;
                                }
                                lListOfStrings = new List<string>();
                                lListOfStrings.Add(lUIId.ToString());
                                lListOfStrings.Add(oTools.GetLanguageSpecificField("UI_DESCRIPTION"));
                                lListOfStrings.Add(lUIObjectLinks[i].PARENT_OBJECT_ID.ToString());
                                lListOfStrings.Add(lUIObjectLinks[i].PARENT_OBJECT_TYPE.ToString());
                                lListOfStrings.Add(lGroupId.ToString());
                                // The group id and the fixed value 52 take the places where the
                                // next query puts the link's object id and object type.
                                lListOfStrings.Add("52");
                                lListOfStrings.Add(lFilter);
                                oFieldList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, CEnumerator.SQLCommandIndex_UI_CUSTOMIZATION.SEL_UI_OBJECT_OF_USER, lListOfStrings));
                            }
                            lListOfStrings = new List<string>();
                            lListOfStrings.Add(lUIId.ToString());
                            lListOfStrings.Add(oTools.GetLanguageSpecificField("UI_DESCRIPTION"));
                            lListOfStrings.Add(lUIObjectLinks[i].PARENT_OBJECT_ID.ToString());
                            lListOfStrings.Add(lUIObjectLinks[i].PARENT_OBJECT_TYPE.ToString());
                            lListOfStrings.Add(lUIObjectLinks[i].OBJECT_ID.ToString());
                            lListOfStrings.Add(lUIObjectLinks[i].OBJECT_TYPE.ToString());
                            lListOfStrings.Add(lFilter);
                            oFieldList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, CEnumerator.SQLCommandIndex_UI_CUSTOMIZATION.SEL_UI_OBJECT_OF_USER, lListOfStrings));
                        }
                        else
                        {
                            // This is the same group lookup as in the parent branch, but the
                            // resulting query has no parent id or type, so it takes five
                            // parameters instead of seven.
                            if (lUIObjectLinks[i].OBJECT_TYPE == 20)
                            {
                                //Get Details of Group Memeber
                                dsPrimaryGroup = new DataSet();
                                CSQLManager.MakeParm(ref dsPrimaryGroup, "USER_ID", CEnumerator.DBManager.DataTypes.BigInt, lUIObjectLinks[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref dsPrimaryGroup, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.BigInt, "1", CEnumerator.DBManager.DBOperators.Equal);
                                if (oDB.GetFieldValue<Int32>("USERS_IN_GROUP", "GROUP_CODE", ref lGroupId, dsPrimaryGroup) != CEnumerator.ReturnCode.SuccessWithData)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return CEnumerator.ReturnCode.ErrorWithMsg;
                                }
                                lListOfStrings = new List<string>();
                                lListOfStrings.Add(lUIId.ToString());
                                lListOfStrings.Add(oTools.GetLanguageSpecificField("UI_DESCRIPTION"));
                                lListOfStrings.Add(lGroupId.ToString());
                                lListOfStrings.Add("52");
                                lListOfStrings.Add(lFilter);
                                oFieldList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, CEnumerator.SQLCommandIndex_UI_CUSTOMIZATION.SEL_UI_FOR_OBJECT_AND_USER, lListOfStrings));
                            }
                            lListOfStrings = new List<string>();
                            lListOfStrings.Add(lUIId.ToString());
                            lListOfStrings.Add(oTools.GetLanguageSpecificField("UI_DESCRIPTION"));
                            lListOfStrings.Add(lUIObjectLinks[i].OBJECT_ID.ToString());
                            lListOfStrings.Add(lUIObjectLinks[i].OBJECT_TYPE.ToString());
                            lListOfStrings.Add(lFilter);
                            oFieldList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UICUSTOMIZATION, CEnumerator.SQLCommandIndex_UI_CUSTOMIZATION.SEL_UI_FOR_OBJECT_AND_USER, lListOfStrings));
                        }
                    }
                    // All link queries run as one statement joined by UNION ALL, so each one must
                    // return the same column layout. Duplicate rows are kept.
                    lSQL = string.Join(" UNION ALL ", oFieldList.ToArray());
                    dsResponse = oDB.GetData(lSQL, false);
                    // Link rows are merged only when STATUS is 0; for any other STATUS the query
                    // still runs, but its rows are dropped. Merge appends them to dsList's first
                    // table. When the main query found nothing, they become dsList.
                    if (lUIStatus == 0 &&
                        dsResponse != null && dsResponse.Tables.Count > 0 && dsResponse.Tables[0].Rows.Count > 0)
                    {
                        if (dsList != null && dsList.Tables.Count > 0 && dsList.Tables[0].Rows.Count > 0)
                        {
                            dsList.Tables[0].Merge(dsResponse.Tables[0]);
                        }
                        else
                        {
                            dsList = dsResponse;
                        }
                    }
                }
                // This runs whatever STATUS was, so a screen that has any row with a nonzero
                // STATUS, from either source, is left out of UI_LIST. Rows that share a UI_ID are
                // summed together even when they came from different queries.
                if (dsList != null)
                {
                    var groups = dsList.Tables[0].AsEnumerable()
                   .GroupBy(r => r.Field<int>("UI_ID"))
                   .Select(G => new { UI_ID = G.Key, Status = G.Sum(r => r.Field<int>("STATUS")) })
                   .ToList();
                    lUIList = string.Join(",", groups.Where(x => x.Status == 0).Select(c => c.UI_ID));
                    dsResponse = new DataSet();
                    // Clone copies only the schema. The new table therefore starts empty and then
                    // receives every row of each kept UI, including repeated rows for the same
                    // UI_ID.
                    dsResponse = dsList.Clone();
                    DataRow[] rows = lUIList.Length > 0 ? dsList.Tables[0].Select("UI_ID IN(" + lUIList + ")") : new DataRow[0];
                    for (int i = 0; i < rows.Length; i++)
                        dsResponse.Tables[0].Rows.Add(rows[i].ItemArray);
                    dsResponse.Tables[0].TableName = "UI_LIST";
                    // DEFAULT_UI gets the same columns as UI_LIST and is filled with copies of
                    // UI_LIST rows.
                    DataTable dtDefaultUI = dsResponse.Tables[0].Clone();
                    dtDefaultUI.TableName = "DEFAULT_UI";
                    dsResponse.Tables.Add(dtDefaultUI);
                    // Among rows with IS_DEFAULT = 1, only those with the highest PRIORITY are
                    // copied, ties included. For example, defaults with priorities 2, 5 and 5 give
                    // both priority-5 rows.
                    if (dsResponse.Tables[0].Select("IS_DEFAULT = 1").Length > 0) //Get Default UI from list
                    {
                        rows = dsResponse.Tables[0].Select("IS_DEFAULT = 1 AND PRIORITY = " + dsResponse.Tables[0].Compute("max(PRIORITY)", "IS_DEFAULT = 1").ToString());
                        for (int i = 0; i < rows.Length; i++)
                            dsResponse.Tables[1].Rows.Add(rows[i].ItemArray);
                    }
                    else if (dsResponse.Tables[0].Rows.Count > 0)
                    {
                        //Pick the UI with the highest priority if none of the UIs are default.
                        rows = dsResponse.Tables[0].Select("PRIORITY = " + dsResponse.Tables[0].Compute("max(PRIORITY)", string.Empty).ToString());
                        for (int i = 0; i < rows.Length; i++)
                            dsResponse.Tables[1].Rows.Add(rows[i].ItemArray);
                    }
                    // Both tables go to the caller. When dsList is null, DataList keeps its
                    // previous value and the call still reports SuccessWithData.
                    oDataResponse.DataList = oUtil.ConvertDataSetToDataResponse(dsResponse).DataList;
                }

                // This is also reached when no screen matched, so an empty UI_LIST still counts as
                // a success.
                lProcessReturn = CEnumerator.ReturnCode.SuccessWithData;
            }
            catch (Exception eFailure)
            {
                // The exception text becomes the parameter of message 1, and lProcessReturn stays
                // ErrorWithMsg.
                oParmList = new List<string>();
                oParmList.Add(eFailure.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UICUSTOMIZATION, 1, oParmList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // This also runs on the early returns, so ProcessStatus always equals the returned
                // code.
                moBaton.Messages.ProcessStatus = (int)lProcessReturn;
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                oDB = null;
                oParmList = null;
                lListOfStrings = null;
                oUtil = null;
            }
            return lProcessReturn;
        }
    }
}
