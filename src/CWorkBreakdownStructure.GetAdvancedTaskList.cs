/*
 * Builds and runs one SQL query that returns the task list of a work breakdown structure, in the
 * order chosen by a mode setting. The request's properties are read into local settings, and its
 * filter criteria become an extra AND clause. The CONFIG_WBS display style picks the SQL fragment
 * that renders the WBS name. Mode 1 combines a calendar-window query and a pending-task query,
 * mode 2 uses one date-bounded query, and the text stored under TASK_LIST is then passed to
 * GetData. The outcome is reported through moBaton.Messages.ProcessStatus, with messages added on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// To sort the task in user's defined order and return the task list
        /// </summary>
        /// <param name="ogetAdvancedTaskList"></param>
        /// <returns></returns>
        public DataResponse GetAdvancedTaskList(DataRequest ogetAdvancedTaskList)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oCUtility = null;
            List<string> sValues = null;
            List<string> sFormatParms = null;
            Dictionary<string, string> soSql = null;
            DataResponse response = null;
            string sConditions = string.Empty;

            //added for get advanced task list
            long iSortBy = -1;
            long iStartFrom = -1;
            long iWBSID = -1;
            long iLevel = -1;
            DateTime dSortDate = DateTime.MinValue;
            DateTime dWeekStart = DateTime.MinValue;
            DateTime dWeekEnd = DateTime.MinValue;
            DateTime dDate = DateTime.MinValue;
            string sDate = string.Empty;
            CTools oCTools = new CTools(ref moBaton);
            DataSet oWBSDataSet = new DataSet();
            int iOrderID = -1;
            CUtility oCalendar = new CUtility(ref moBaton);
            string sOuter_Condition = string.Empty;
            string sUnion_Summary = string.Empty;
            string sUnion_Detail = string.Empty;
            int iWBSLevelDisplay = -1;
            string sWBSSQL = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTERMETHOD);
                oDBManager = new CDBManager(ref moBaton);

                // A null request adds a message, sets ProcessStatus to -1 and returns null before
                // any query is built.
                if (ogetAdvancedTaskList == null)
                {                    
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WBS, 2, null, 1), "");                    
                    moBaton.Messages.ProcessStatus = -1;
                    return response;
                }                

                // Property names match regardless of case, but a value is taken only when its
                // boxed type is exactly long (or DateTime for ACTUAL_DATE). An int value is
                // therefore ignored and the default -1 remains, and when a name appears twice the
                // later entry wins.
                for (int iproperty = 0; iproperty < ogetAdvancedTaskList.objectProperties.Count; iproperty++)
                {
                    if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY is string)
                    {
                        if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY.ToString().ToUpper().Equals("PURPOSE"))
                        {
                            if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE is long)
                            {
                                iSortBy = Convert.ToInt64(ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE);
                            }
                        }

                        if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY.ToString().ToUpper().Equals("PLAN_CONDITION"))
                        {
                            if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE is long)
                            {
                                iLevel = Convert.ToInt64(ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE);
                            }
                        }

                        if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY.ToString().ToUpper().Equals("WBS_ID"))
                        {
                            if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE is long)
                            {
                                iWBSID = Convert.ToInt64(ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE);
                            }
                        }

                        if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY.ToString().ToUpper().Equals("SHOW_PENDING"))
                        {
                            if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE is long)
                            {
                                iStartFrom = Convert.ToInt64(ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE);
                            }
                        }

                        if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY.ToString().ToUpper().Equals("ACTUAL_DATE"))
                        {
                            if (ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE is DateTime)
                            {
                                dSortDate = Convert.ToDateTime(ogetAdvancedTaskList.objectProperties[iproperty].PROPERTY_VALUE);
                                // The date is kept as invariant text, so 5 March 2024 at 14:30
                                // becomes "2024/03/05 14:30:00". If ACTUAL_DATE is absent, sDate
                                // stays empty and is still passed to the mode 2 template.
                                sDate = dSortDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }

                oCUtility = new CUtility(ref moBaton);
                if (ogetAdvancedTaskList.filterCriteria != null && ogetAdvancedTaskList.filterCriteria.Count > 0)
                {
                    // A non-empty condition from the filter criteria is wrapped so it can be
                    // appended to a WHERE clause; for example "X = 1" becomes " AND ( X = 1 )".
                    sConditions = oCUtility.MakeFilterCondition(ogetAdvancedTaskList.filterCriteria);
                    if (sConditions.Length > 0)
                    {
                        sConditions = " AND " + "( " + sConditions + " )";
                    }
                }

                soSql = new Dictionary<string, string>();
                sFormatParms = new List<string>();

                //21 Aug 2014 [CONFIG_WBS - new column added for WBS display format] - start
                oDBManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplay, null);               
                sFormatParms = new List<string>();               
                sFormatParms.Add("WD.");

                // Any display style other than 1 selects the same template as style 0. The chosen
                // fragment is built with the "WD." prefix and is later passed into every task
                // query.
                switch (iWBSLevelDisplay)
                {    
                    //add only last secondary WBS name
                    case 0:                       
                        sWBSSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 356, sFormatParms);
                        break;    
                    //add complete WBS path
                    case 1:                        
                        sWBSSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 357, sFormatParms);
                        break;  
                    default:                       
                        sWBSSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 356, sFormatParms);
                        break;
                }

                //21 Aug 2014 [CONFIG_WBS - new column added for WBS display format] - end

                switch (iSortBy)
                {
                    // Mode 1 runs only with a positive WBS id; otherwise sOuter_Condition stays
                    // empty and that empty text is still stored and sent to GetData. Any PURPOSE
                    // other than 1 or 2 ends the same way.
                    case 1:
                        if (iWBSID > 0)
                        {
                            oWBSDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oWBSDataSet, "WBS_ID", CEnumerator.DBManager.DataTypes.LONG, iWBSID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // The order of the WBS header decides which calendar is used, and
                            // PLAN_CONDITION is cast to int to choose the period around the
                            // current time, taken at minute accuracy.
                            oDBManager.GetFieldValue<int>("WBS_HEADER", "ORDER_ID", ref iOrderID, oWBSDataSet);
                            dDate = Convert.ToDateTime(oCTools.GetDate(CEnumerator.TimeAccuracy.MINUTE));
                            oCalendar.GetCalenderStartEnd(iOrderID, dDate, (int)iLevel, ref dWeekStart, ref dWeekEnd);

                            // The summary query needs both window bounds; a DateTime.MinValue
                            // bound on either side means no calendar period was found, and that
                            // query is skipped.
                            if (dWeekStart != DateTime.MinValue && dWeekEnd != DateTime.MinValue)
                            {
                                sFormatParms = new List<string>();
                                //Current calender dates
                                sFormatParms.Add(iWBSID.ToString());
                                // Bounds are written with milliseconds, so a week starting 4 March
                                // 2024 at midnight is passed as "2024/03/04 00:00:00.000".
                                sFormatParms.Add(dWeekStart.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                sFormatParms.Add(dWeekEnd.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                if (sConditions.Length > 0)
                                {
                                    // Empty text is added when there is no filter, so the
                                    // template's parameter positions stay fixed: id, start, end,
                                    // filter, WBS fragment.
                                    sFormatParms.Add(sConditions);
                                }
                                else
                                {
                                    sFormatParms.Add(string.Empty);
                                }
                                // Single quotes in the WBS fragment are replaced by a marker text
                                // before the fragment is passed as a parameter.
                                sFormatParms.Add(sWBSSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                sUnion_Summary = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 336, sFormatParms);
                                sOuter_Condition = sUnion_Summary;
                            }

                            // When SHOW_PENDING is positive, the pending query replaces the
                            // summary query here. It is joined to the summary query just below if
                            // a window was also found.
                            if (iStartFrom > 0)
                            {
                                sFormatParms = new List<string>();
                                sFormatParms.Add(iWBSID.ToString());
                                if (sConditions.Length > 0)
                                {
                                    sFormatParms.Add(sConditions);
                                }
                                else
                                {
                                    sFormatParms.Add(string.Empty);
                                }
                                sFormatParms.Add(sWBSSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                                sUnion_Detail = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 337, sFormatParms);
                                sOuter_Condition = sUnion_Detail;
                            }

                            if (dWeekStart != DateTime.MinValue && dWeekEnd != DateTime.MinValue && iStartFrom > 0)
                            {
                                // UNION removes rows found by both queries, so a task in the
                                // current period that is also pending appears once. Both templates
                                // must return the same columns in the same order.
                                sOuter_Condition = sUnion_Summary + " UNION " + sUnion_Detail;
                            }
                        }
                        break;

                    // Mode 2 checks neither the WBS id nor the date, so -1 and an empty date reach
                    // the template when those properties were missing or of the wrong type.
                    case 2:
                        sFormatParms = new List<string>();
                        sFormatParms.Add(iWBSID.ToString());
                        sFormatParms.Add(sDate);
                        if (sConditions.Length > 0)
                        {
                            sFormatParms.Add(sConditions);
                        }
                        else
                        {
                            sFormatParms.Add(string.Empty);
                        }
                        sFormatParms.Add(sWBSSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        sOuter_Condition = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WBS, 390, sFormatParms);
                        break;
                }

                soSql.Add("TASK_LIST", sOuter_Condition);

                response = new DataResponse();
                // A fresh CDBManager is created for the read; the one made at entry was used only
                // for the CONFIG_WBS and WBS_HEADER lookups.
                oDBManager = new CDBManager(ref moBaton);
                response = oDBManager.GetData(soSql, false, null);

                // Success is set only after GetData returns. An exception from GetData leaves
                // response as the empty DataResponse created just above, while an earlier
                // exception leaves it null.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.PROCESS_SUCCESS;
            }
            catch (Exception oEx)
            {
                // Failures are reported rather than thrown: ProcessStatus becomes -1 and the
                // exception text is added as a message.
                moBaton.Messages.ProcessStatus = -1;
                sValues = new List<string>();
                sValues.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WBS, 1, sValues, 1), "");                
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early return for a null
                // request.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXITMETHOD);
                oDiag = null;
                oDBManager = null;
                sValues = null;
                sFormatParms = null;
                oCUtility = null;
            }
            return response;
        }
    }
}
