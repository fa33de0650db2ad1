/*
 * Builds the customization data for one UI screen by reading a screen id, item category, object
 * type and requested data options from the request properties. When a positive screen id is given,
 * it first looks up that screen's type and parent. It then gathers a dictionary of named SQL
 * queries and runs them in a single data call that fills the response. Which queries are gathered
 * depends on the requested options and on whether the screen, or its parent, has the Page type.
 * Errors go to the shared baton's messages, and the finally block always writes the outcome into
 * its ProcessStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.WorkflowAssignment;

namespace PelvaNix
{
    /// <summary>
    /// Objective: UI Customization
    /// </summary>
    public partial class CUICustomization
    {
        /// <summary>
        /// Returns Success only after the queries have run and the response has been filled; every
        /// other path returns GeneralError and leaves a message on moBaton.
        /// </summary>
        public ReturnCode GetUIDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            // Starts as GeneralError so that each early return, and any exception caught below,
            // reports failure without setting the code again.
            ReturnCode lnRC = ReturnCode.GeneralError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            List<string> sysMsg = null;
            List<string> parms = null;
            List<int> UIDataOptions = null;
            Dictionary<string, string> oSQLCategory = null;
            DataSet oSQLParms = null;
            DataSet temp = null;
            string strFilterCriteria = string.Empty;
            string UIItemCategory = string.Empty;
            // The -1 values mean "not supplied". DisplayName is never reassigned, so the item
            // queries always receive "-1" for it.
            int UIId = -1;
            int DisplayName = -1;
            int UIItemCategoryId = -1;
            int ObjectType = -1;
            int iUIType = -1;
            int intPUIId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UI_CUSTOMIZATION, 2, null));//Missing DataRequest
                    return lnRC;
                }

                // Property names are compared in upper case, so "ui_id" also matches. When a name
                // repeats, the later entry wins. A value of any other type leaves the -1 default
                // in place, and a long outside the int range makes Convert.ToInt32 throw into the
                // catch below.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            UIId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_ITEM_CATEGORY")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            UIItemCategoryId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "OBJECT_TYPE")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            ObjectType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                    // UI_PROPERTIES accepts a single number, a List<int>, or a value that converts
                    // with ToObject to a list. Any of these makes UIDataOptions non-null, so only
                    // the listed option categories are built.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "UI_PROPERTIES")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            UIDataOptions = new List<int>();
                            UIDataOptions.Add(Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE));
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                        {
                            UIDataOptions = new List<int>();
                            UIDataOptions = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                UIDataOptions = new List<int>();
                                UIDataOptions.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                // The request goes on if either a screen id or an object type was given. For
                // example, ObjectType = 7 with no UI_ID passes this check, skips the lookup, and
                // keeps iUIType at -1, so the non-Page query variants are used.
                if(ObjectType < 0 && UIId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UI_CUSTOMIZATION, 2, null)); //Missing UI Id and object type
                    return lnRC;
                }

                // A UI_ID of 0 gets past the check above but not this one, so no lookup happens
                // and iUIType and intPUIId stay at -1.
                if (UIId > 0)
                {
                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    temp = oDBManager.GetData(CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 1, parms));
                    // A missing result set or an empty first table means the id matches no screen,
                    // and the request stops with GeneralError.
                    if (temp == null || temp.Tables.Count == 0 || temp.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UI_CUSTOMIZATION, 2, null)); //Invalid UI Id
                        return lnRC;
                    }
                    iUIType = Convert.ToInt32(temp.Tables[0].Rows[0]["UI_TYPE"].ToString());
                    // PARENT_UI_ID can be NULL for a screen without a parent. In that case
                    // intPUIId stays -1 and the parent-items lookup below is skipped.
                    if (temp.Tables[0].Rows[0]["PARENT_UI_ID"] != DBNull.Value)
                    {
                        intPUIId = Convert.ToInt32(temp.Tables[0].Rows[0]["PARENT_UI_ID"].ToString());
                    }
                }


                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // A non-empty condition is wrapped as " AND ( ... )" so it can be appended to
                    // a WHERE clause.
                    strFilterCriteria = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (strFilterCriteria.Length > 0)
                    {
                        strFilterCriteria = " AND " + "( " + strFilterCriteria + " )";
                    }
                }



                // The category becomes a SQL fragment only when it is positive and a defined
                // UIItemCategory member. For example, 3 gives " AND UI_ITEM_CATEGORY = 3" if 3 is
                // defined; otherwise the fragment stays empty and items of every category are
                // returned.
                if (UIItemCategoryId > 0 && Enum.IsDefined(typeof(UICustomization.UIItemCategory), UIItemCategoryId))
                {
                  UIItemCategory = " AND UI_ITEM_CATEGORY = " + UIItemCategoryId;
                }


                // Each key names one result in the combined response. Every key is added at most
                // once per call because each block runs at most once.
                oSQLCategory = new Dictionary<string, string>();
                // A null option list means no options were requested, so every category below is
                // built.
                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.UI_HEADER_DETAILS))
                {
                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    parms.Add(oTool.GetLanguageSpecificField("UI_DESCRIPTION"));
                    oSQLCategory.Add("UI_HEADER", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 2, parms));
                }
                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.UI_ITEM_DETAILS))
                {
                    // A Page-type screen uses query 4 limited to container items; any other type,
                    // including the -1 left when no lookup ran, uses query 5.
                    if (iUIType == (int)UICustomization.UITypes.Page)
                    {
                        parms = new List<string>();
                        parms.Add(UIId.ToString());
                        parms.Add(oTool.GetLanguageSpecificField("UI_ITEM_DISPLAY_NAME"));
                        parms.Add(DisplayName.ToString());
                        parms.Add(ObjectType.ToString());
                        // The fifth parameter is raw SQL text, made of the category fragment plus
                        // a fixed item-type condition, which the query text receives as given.
                        parms.Add(UIItemCategory + " AND UI_ITEM_TYPE = " + ((int)UICustomization.UIItemTypes.Container).ToString());
                        oSQLCategory.Add("UI_ITEMS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 4, parms));
                    }
                    else
                    {
                        parms = new List<string>();
                        parms.Add(UIId.ToString());
                        parms.Add(oTool.GetLanguageSpecificField("UI_ITEM_DISPLAY_NAME"));
                        parms.Add(DisplayName.ToString());
                        parms.Add(ObjectType.ToString());
                        parms.Add(UIItemCategory);
                        oSQLCategory.Add("UI_ITEMS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 5, parms));
                    }
                }

                // Object links are keyed only by the screen id.
                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.UI_OBJECT_LINKS))
                {

                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    oSQLCategory.Add("UI_OBJECT_LINKS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 6, parms));
                }


                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.PARENT_UI_DETAILS))
                {
                    // For a Page-type screen, the "parent" items are the screen's own container
                    // items. Unlike the UI_ITEMS query, a NULL UI_ITEM_TYPE is counted as 0 here.
                    if (iUIType == (int)UICustomization.UITypes.Page)
                    {
                        parms = new List<string>();
                        parms.Add(UIId.ToString());
                        parms.Add(oTool.GetLanguageSpecificField("UI_ITEM_DISPLAY_NAME"));
                        parms.Add(DisplayName.ToString());
                        parms.Add(ObjectType.ToString());
                        parms.Add(UIItemCategory + " AND ISNULL(UI_ITEM_TYPE,0) = " + ((int)UICustomization.UIItemTypes.Container).ToString());
                        oSQLCategory.Add("PARENT_UI_ITEMS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 4, parms));
                    }
                    else if (intPUIId > 0)
                    {
                        // Looks up the parent screen's type. A screen without a parent keeps
                        // intPUIId at -1 and has no parent items, so this block is skipped.
                        oSQLParms = new DataSet();
                        CSQLManager.MakeParm(ref oSQLParms, "UI_ID", DBManager.DataTypes.Integer, intPUIId.ToString(), DBManager.DBOperators.Equal);
                        // iUIType is passed by ref, so after this call it holds the parent's type
                        // instead of the screen's. The default-values query chosen further down
                        // reads this overwritten value.
                        if (oDBManager.GetFieldValue<int>("UI_MASTER", "UI_TYPE", ref iUIType, oSQLParms) != ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UI_CUSTOMIZATION, 2, null)); //Invalid UI Id
                            return lnRC;
                        }
                        // The parent's type decides between query 4, limited to containers, and
                        // query 5. Both receive intPUIId in place of the screen's id.
                        if (iUIType == (int)UICustomization.UITypes.Page)
                        {
                            parms = new List<string>();
                            parms.Add(intPUIId.ToString());
                            parms.Add(oTool.GetLanguageSpecificField("UI_ITEM_DISPLAY_NAME"));
                            parms.Add(DisplayName.ToString());
                            parms.Add(ObjectType.ToString());
                            parms.Add(UIItemCategory + " AND ISNULL(UI_ITEM_TYPE,0) = " + ((int)UICustomization.UIItemTypes.Container).ToString());
                            oSQLCategory.Add("PARENT_UI_ITEMS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 4, parms));
                        }
                        else
                        {
                            parms = new List<string>();
                            parms.Add(intPUIId.ToString());
                            parms.Add(oTool.GetLanguageSpecificField("UI_ITEM_DISPLAY_NAME"));
                            // Query 5 receives the same five parameters on the parent path as it
                            // receives for the screen itself.
                            parms.Add(DisplayName.ToString());
                            parms.Add(ObjectType.ToString());
                            parms.Add(UIItemCategory);
                            oSQLCategory.Add("PARENT_UI_ITEMS", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, 5, parms));
                        }
                    }
                }


                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.UI_ITEM_DEFAULT_VALUES))
                {
                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    parms.Add(UIItemCategory);
                    // A Page-type screen uses the multi-row default-values query and any other
                    // type uses the single-row one. This reads iUIType after any overwrite by the
                    // parent lookup.
                    oSQLCategory.Add("UI_ITEM_DEFAULT_VALUES", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, iUIType == (int)UICustomization.UITypes.Page ? (int)UICustomization.SQLs.UI_ITEM_DEFAULT_VALUES_FOR_MULTIROW : (int)UICustomization.SQLs.UI_ITEM_DEFAULT_VALUES_FOR_SINGLEROW, parms));
                }

                if (UIDataOptions == null || UIDataOptions.Contains((int)UICustomization.UIDataOptions.UI_FILTER_CRITERIA))
                {
                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    parms.Add(UIItemCategory);
                    // Filter criteria and their values are two separate results, taken from the
                    // same screen id and category fragment.
                    oSQLCategory.Add("UI_FILTER_CRITERIA", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, (int)UICustomization.SQLs.UI_FILTER_CRITERIA, parms));

                    parms = new List<string>();
                    parms.Add(UIId.ToString());
                    parms.Add(UIItemCategory);
                    oSQLCategory.Add("UI_FILTER_CRITERIA_VALUES", CSQLManager.GetSQL(Modules.UI_CUSTOMIZATION, (int)UICustomization.SQLs.UI_FILTER_CRITERIA_VALUES, parms));
                }

                // All collected queries are passed in one call, and the DataList it returns
                // becomes the response's data. A null oDataResponse would throw here and end in
                // the catch with GeneralError.
                oDataResponse.DataList = oDBManager.GetData(oSQLCategory).DataList;          
                lnRC = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the parameter of message 1. lnRC keeps its
                // GeneralError value.
                sysMsg = new List<string>();
                sysMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.UI_CUSTOMIZATION, 1, sysMsg));
            }
            finally
            {
                // A finally block also runs on the early returns, so ProcessStatus is set and
                // diagnostics are finished on every exit path, with the status matching the value
                // returned.
                moBaton.Messages.ProcessStatus = (int)lnRC;
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                sysMsg = null; parms = null; oSQLCategory = null; oUtility = null;
            }
            return lnRC;
        }
    }

}
