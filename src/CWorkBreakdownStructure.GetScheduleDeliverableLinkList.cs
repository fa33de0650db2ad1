/*
 * Builds and runs one query that lists task links for a single WBS. The request properties supply
 * the WBS id, a mode value (read from FILTER_LIST into llPersonID) and two lists of column names.
 * Names that are not plain identifiers are dropped, and the rest become equality join conditions
 * between the WDS/WDD and CTCDS/CTCDD aliases. The mode selects SQL template 410, 412 or both
 * joined with UNION ALL, and the DB manager runs the result under the key LINK_TASK_DETAILS.
 * Errors are recorded in moBaton's messages.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Mode 1 builds only template 410, and only when join conditions exist. Mode 2 builds only
        /// 412. Mode 3 builds both. Any other mode leaves the query string empty.
        /// </summary>
        public DataResponse GetScheduleDeliverableLinkList(DataRequest oDataRequest)
        {
            CDiagnostics DiagObj = new CDiagnostics(ref moBaton);
            List<string> loMsgParams = null;
            List<string> loOrderBy1 = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = null;
            long llWBSID = -1;
            CTools oTools = new CTools(ref moBaton);
            string lsFinalQuery = string.Empty;
            List<string> loOrderBy2 = new List<string>();
            List<string> loOrderBy3 = new List<string>();
            string lsJoinConditions = string.Empty;
            string lsSelectCondTaskLinkCTS = string.Empty;
            string lsJoinConditionsCTS = string.Empty;
            string lsAttachmentsConditions = string.Empty;
            CUtility oCTSUtils = null;
            string lsFilterConditions = string.Empty;
            long llPersonID = 0;

            try
            {
                DiagObj.WrenchDiagnosis();

                CDBManager oDBManager = new CDBManager(ref moBaton);

                // Check for valid dataRequest
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2, null), string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NOT_OK;
                    // A null request returns a null response with status NOT_OK.
                    return oDataResponse;
                }
                // Each property is matched by upper-cased name, so a repeated name overwrites the
                // earlier value. A WBS_ID that is not a long is ignored and leaves the id at -1.
                for (int liCount = 0; liCount < oDataRequest.objectProperties.Count; liCount++)
                {
                    if (oDataRequest.objectProperties[liCount].PROPERTY is string)
                    {
                        if (oDataRequest.objectProperties[liCount].PROPERTY.ToUpper().ToString() == "FILTER_LIST" && oDataRequest.objectProperties[liCount].PROPERTY_VALUE is long)
                        {
                            llPersonID = (long)oDataRequest.objectProperties[liCount].PROPERTY_VALUE;
                        }
                        if (oDataRequest.objectProperties[liCount].PROPERTY.ToUpper().ToString() == "WBS_ID" && oDataRequest.objectProperties[liCount].PROPERTY_VALUE is long)
                        {
                            llWBSID = (long)oDataRequest.objectProperties[liCount].PROPERTY_VALUE;
                        }
                        if (oDataRequest.objectProperties[liCount].PROPERTY.ToUpper().ToString() == "FIELD_NAME" && oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>() is List<string>)
                        {
                            loOrderBy2 = new List<string>();
                            loOrderBy2.AddRange(oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>());
                        }
                        if (oDataRequest.objectProperties[liCount].PROPERTY.ToUpper().ToString() == "CUSTOM_FIELD_NAME" && oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>() is List<string>)
                        {
                            loOrderBy3 = new List<string>();
                            loOrderBy3.AddRange(oDataRequest.objectProperties[liCount].PROPERTY_VALUE.ToObject<List<string>>());
                        }
                    }
                }
                // A missing, zero or negative id is rejected with the same message as a null
                // request.
                if (llWBSID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2, null), string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NOT_OK;
                    return oDataResponse;
                }
                CUtility oUtils = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The wrapping lets the fragment follow the join text or stand alone in
                    // template 412. For example, "X = 1" becomes " AND ( X = 1 )".
                    lsFilterConditions = oUtils.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lsFilterConditions.Length > 0)
                    {
                        lsFilterConditions = " AND " + "( " + lsFilterConditions + " )";
                    }
                }

                #region WBS FIELD BASED DB ALEIGN

                if (loOrderBy2 != null && loOrderBy2.Count > 0)
                {
                    // Only names matching the identifier pattern reach the SQL text. For example,
                    // "PHASE" is kept and "A;B" is removed. If every name is removed, no standard
                    // join text is built.
                    loOrderBy2.RemoveAll(lsName => !IsSafeSqlIdentifier(lsName));
                    for (int i = 0; i < loOrderBy2.Count; i++)
                    {
                        if (i == 0)
                        {
                            // For ["CODE","PHASE"], the result is " AND WDS.CODE = WDD.CODE   AND
                            // WDS.PHASE = WDD.PHASE ".
                            lsJoinConditions = " AND WDS." + loOrderBy2[i] + " = " + "WDD." + loOrderBy2[i] + " ";
                        }
                        else
                        {
                            lsJoinConditions = lsJoinConditions + "  AND WDS." + loOrderBy2[i] + " = " + "WDD." + loOrderBy2[i] + " ";
                        }
                    }
                }

                #endregion WBS FIELD BASED DB ALEIGN

                #region WBS CUSTOM FIELD BASED DB ALEIGN

                // This test runs before invalid names are removed. A list whose names are all
                // invalid therefore still fetches the select fragment at the end of this block.
                if (loOrderBy3 != null && loOrderBy3.Count > 0)
                {
                    loOrderBy3.RemoveAll(lsName => !IsSafeSqlIdentifier(lsName));
                    for (int i = 0; i < loOrderBy3.Count; i++)
                    {
                        if (i == 0)
                        {
                            lsJoinConditionsCTS = " AND CTCDS." + loOrderBy3[i] + " = " + "CTCDD." + loOrderBy3[i] + " ";
                        }
                        else
                        {
                            lsJoinConditionsCTS = lsJoinConditionsCTS + "  AND CTCDS." + loOrderBy3[i] + " = " + "CTCDD." + loOrderBy3[i] + " ";
                        }
                    }
                    if (!string.IsNullOrEmpty(lsJoinConditions))
                    {
                        // Custom-field conditions always come after any standard-field conditions.
                        lsJoinConditions += lsJoinConditionsCTS;
                    }
                    else
                    {
                        lsJoinConditions = lsJoinConditionsCTS;
                    }
                    lsSelectCondTaskLinkCTS = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 411); //GET_TASK_DETAILS_SELECT_COND_CTS
                }

                #endregion WBS CUSTOM FIELD BASED DB ALEIGN

                if (!string.IsNullOrEmpty(lsJoinConditions))
                {
                    // Template 410 takes three parameters in order: the WBS id, the select
                    // fragment (empty without custom fields), and the join text followed by the
                    // filter.
                    if (llPersonID == 1 || llPersonID == 3)
                    {
                        loMsgParams = new List<string>();
                        loMsgParams.Add(llWBSID.ToString());
                        loMsgParams.Add(lsSelectCondTaskLinkCTS);
                        loMsgParams.Add(lsJoinConditions + lsFilterConditions);
                        lsFinalQuery = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 410, loMsgParams);
                    }
                }
                // This branch does not depend on the join text. Template 412 receives only the WBS
                // id and the filter fragment.
                if (llPersonID == 2 || llPersonID == 3)
                {
                    loMsgParams = new List<string>();
                    loMsgParams.Add(llWBSID.ToString());
                    loMsgParams.Add(lsFilterConditions);

                    // In mode 3 this is empty when no join conditions were built, so template 412
                    // is then used alone, without UNION ALL.
                    if (!string.IsNullOrEmpty(lsFinalQuery))
                    {
                        lsFinalQuery = lsFinalQuery + " UNION ALL " + CSQLManager.GetSQL(CEnumerator.Modules.WBS, 412, loMsgParams);
                    }
                    else
                    {
                        lsFinalQuery = (CSQLManager.GetSQL(CEnumerator.Modules.WBS, 412, loMsgParams));
                    }
                }
                // In mode 1 without join conditions, or with a mode outside 1 to 3, the query
                // passed here is an empty string.
                Dictionary<string, string> loConstructedGetQuery = new Dictionary<string, string>();
                loConstructedGetQuery.Add("LINK_TASK_DETAILS", lsFinalQuery);
                oDataResponse = new DataResponse();
                // This replaces the empty response created just above. If GetData throws, the
                // method returns that empty response instead.
                oDataResponse = oDBManager.GetData(loConstructedGetQuery);
                // Status becomes OK only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.OK;
            }
            catch (Exception loEx)
            {
                loMsgParams = new List<string>();
                loMsgParams.Add(loEx.Message);
                // The exception text is passed as the parameter of message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, loMsgParams), string.Empty);
            }
            finally
            {
                // Timing is logged and diagnostics are unregistered on every path, including both
                // early returns.
                DiagObj.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LOG_TIME_AND_UNREGISTER);
                DiagObj = null; loMsgParams = null; loOrderBy1 = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns true only for non-empty names that start with a letter or underscore and
        /// continue with letters, digits or underscores. For example, "COL_2" passes, while "2COL"
        /// and "A.B" fail.
        /// </summary>
        private static bool IsSafeSqlIdentifier(string asName)
        {
            return !string.IsNullOrEmpty(asName) && Regex.IsMatch(asName, "^[A-Za-z_][A-Za-z0-9_]*$");
        }
    }
}
