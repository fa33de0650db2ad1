/*
 * Loads the data behind a work breakdown structure (its header, the resources and rule sets of one
 * task revision, and the paged or full task list) and checks whether an approved structure may be
 * reopened. Each method has the same shape: it logs Enter, rejects a non-positive id, builds
 * parameter lists, gets numbered SQL text from CSQLManager.GetSQL, runs the queries as one batch
 * through CDBManager.GetData, checks how many tables came back, and logs Exit in a finally block.
 * All helpers receive the shared moBaton by ref, which also supplies the login name, the client
 * time zone and the message list. The four DataSet loaders throw NucleusException on bad input or
 * missing tables. ValidateReopenWBS reports problems through moBaton.Messages and a return code
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.DirectoryServices;
using System.Data.SqlClient;
using Wrench_FileManager;
using System.Data;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region private functions


        /// <summary>
        /// Runs the single header query of the structure (query 1 of the structure module) with the
        /// id as its only parameter and returns the DataSet unchanged. There is no catch, so a
        /// NucleusException or a database error reaches the caller once the finally block has
        /// logged Exit.
        /// </summary>
        private DataSet GetWBSHeaderDetails(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsWBSHeaderDetails = null;
            List<string> oParameter = null;
            List<string> oQueryLst = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Ids of 0 or below are rejected before any database object is created.
                if (iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 2));
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oParameter = new List<string>();
                oQueryLst = new List<string>();
                oParameter.Add(iWBSId.ToString());
                // The id goes into GetSQL itself, so the list handed to GetData holds only
                // finished SQL text.
                oQueryLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 1, oParameter));
                oDsWBSHeaderDetails = oDBManager.GetData(oQueryLst, true);
                // Only a null result or one with no tables is an error. A table with zero rows is
                // returned as is, so callers must handle a missing header row themselves.
                if (oDsWBSHeaderDetails == null || oDsWBSHeaderDetails.Tables.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                }
            }
            
            finally
            {
                // This runs on success and on throw alike, so every Enter is paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParameter = null;
                oQueryLst = null;
            }
            return oDsWBSHeaderDetails;
        }


        /// <summary>
        /// Returns two tables, or three when bEntireDataRequired is true. The first comes from
        /// query 208 and the second from query 210. When entire data is wanted, 209 and 211 are
        /// UNIONed onto them and query 22 adds a third table. Each query carries its task id and
        /// revision as a separate parameter list on its SQL object, not through GetSQL.
        /// </summary>
        private DataSet GetTaskResourceDetails(int iTaskId, int iTaskRevNo, bool bEntireDataRequired = true, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSTaskResourceDetails = new DataSet();
            List<string> oParameter = null;
            string sql = string.Empty;
            List<SQL> oQueryLst = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // The task id must be 1 or more, but revision 0 is accepted; only negative
                // revisions are rejected.
                if (iTaskId < 1 || iTaskRevNo < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 2));
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oParameter = new List<string>();


                oParameter.Add(iTaskId.ToString());
                oParameter.Add(iTaskRevNo.ToString());
                sql = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 208);
                // UNION requires 208 and 209 to return the same number of compatible columns, and
                // it drops duplicate rows across the two parts.
                if (bEntireDataRequired == true)
                {
                    sql = sql + " UNION " + CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 209);
                }
                oQueryLst = new List<SQL>();
                oQueryLst.Add(new SQL { Query = sql, Parameter = oParameter });

                oParameter = new List<string>();
                oParameter.Add(iTaskId.ToString());
                oParameter.Add(iTaskRevNo.ToString());
                sql = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 210);
                if (bEntireDataRequired == true)
                {
                    sql = sql + " UNION " + CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 211);
                }
                oQueryLst.Add(new SQL { Query = sql, Parameter = oParameter });



                // With bEntireDataRequired false this table is never requested, so callers must
                // not read Tables[2] in that case.
                if (bEntireDataRequired == true)
                {
                    oParameter = new List<string>();
                    oParameter.Add(iTaskId.ToString());
                    oParameter.Add(iTaskRevNo.ToString());
                    sql = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 22);
                    oQueryLst.Add(new SQL { Query = sql, Parameter = oParameter });
                }


                oDSTaskResourceDetails = oDBManager.GetData(oQueryLst, bAllowDirtyReads);
                // Fewer than two tables is an error even when three were requested, so a result
                // with only two is still returned.
                if (oDSTaskResourceDetails == null || oDSTaskResourceDetails.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                }
            }
            
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParameter = null;
                oQueryLst = null;
            }
            return oDSTaskResourceDetails;
        }


        /// <summary>
        /// First reads the template field names from query 367 and joins them with commas. Those
        /// names are passed as an extra column parameter to queries 206 and 207. That first result
        /// is ordered by PLAN_DATE_ORDER ascending. Query 221 then adds a second table, and query
        /// 186 adds a third when entire data is wanted. Before returning, the attribute values in
        /// table 1 whose data type parses to 3 are converted from the server's local time zone to
        /// the client's.
        /// </summary>
        private DataSet GetRuleSetDetails(int iTaskId, int iTaskRevNo, bool bEntireDataRequired = true, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsRuleSetDetails = null;
            DataSet oDSTemplateFields = null;
            List<string> oParameter = null;
            string sql1 = string.Empty;
            string sFldNames = string.Empty;
            int iDataType = 0;
            List<SQL> oQueryLst = null;
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 2));
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);

                oParameter = new List<string>();
                oParameter.Add(iTaskId.ToString());
                // The parameter list is passed both to GetSQL and as the SQL object's Parameter,
                // and the same list instance is reused in the next two lines.
                sql1 = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 367, oParameter);
                oQueryLst = new List<SQL>();
                oQueryLst.Add(new SQL { Query = sql1, Parameter = oParameter });
                // This empty DataSet is replaced on the next line by the GetData result.
                oDSTemplateFields = new DataSet();
                oDSTemplateFields = oDBManager.GetData(oQueryLst, false);
                // With no template rows, sFldNames stays empty. For example, rows A and B give
                // "A,B".
                if (oDSTemplateFields.IsNotEmpty() == true && oDSTemplateFields.Tables[0].Rows.Count > 0)
                {
                    string[] strNoEditAccessFields = oDSTemplateFields.Tables[0].AsEnumerable().Select(x => x.Field<string>("FIELD_NAME")).ToArray();
                    sFldNames = string.Join(",", strNoEditAccessFields);
                }

                oParameter = new List<string>();
                oParameter.Add(iTaskId.ToString());
                // The leading comma lets the names follow an existing column list, so "A,B" is
                // passed as ",A,B". An empty string is passed when there are none, so the
                // placeholder is still filled.
                if (sFldNames.Length > 0)
                {
                    oParameter.Add("," + sFldNames);
                }
                else
                {
                    oParameter.Add(string.Empty);
                }
                sql1 = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 206, oParameter);
                // Query 207 gets the same extra-column parameter as 206, which keeps the column
                // counts of both sides of the UNION equal.
                if (bEntireDataRequired == true)
                {
                    oParameter = new List<string>();
                    oParameter.Add(iTaskId.ToString());
                    oParameter.Add(iTaskRevNo.ToString());
                    if (sFldNames.Length > 0)
                    {
                        oParameter.Add("," + sFldNames);
                    }
                    else
                    {
                        oParameter.Add(string.Empty);
                    }
                    sql1 = sql1 + " UNION " + CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 207, oParameter);
                }
                oQueryLst = new List<SQL>();
                // The new list drops the template-field query, so only the ordered rule query, 221
                // and optionally 186 reach GetData. Unlike the other entries, this one sets no
                // Parameter list; its values were given to GetSQL.
                oQueryLst.Add(new SQL { Query = CSQLManager.MakeOrder(sql1, "PLAN_DATE_ORDER", CEnumerator.DBManager.OrderBy.ASC) });

                oParameter = new List<string>();
                oParameter.Add(iTaskId.ToString());
                oParameter.Add(iTaskRevNo.ToString());
                // The third parameter is whatever column name GetLanguageSpecificField returns for
                // ATTRIBUTE_NAME.
                oParameter.Add(oTools.GetLanguageSpecificField("ATTRIBUTE_NAME"));
                sql1 = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 221, oParameter);
                oQueryLst.Add(new SQL { Query = sql1 });

                if (bEntireDataRequired == true)
                {
                    oParameter = new List<string>();
                    oParameter.Add(iTaskId.ToString());
                    oParameter.Add(iTaskRevNo.ToString());
                    sql1 = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 186, oParameter);
                    oQueryLst.Add(new SQL { Query = sql1, Parameter = oParameter });
                }

                oDsRuleSetDetails = oDBManager.GetData(oQueryLst, bAllowDirtyReads);
                // At least two tables are required, because the conversion below works on
                // Tables[1].
                if (oDsRuleSetDetails == null || oDsRuleSetDetails.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                }

                if (oDsRuleSetDetails.Tables[1].Rows.Count > 0)
                {
                    // The conversion is skipped entirely unless both columns are present.
                    if (oDsRuleSetDetails.Tables[1].Columns.Contains("ATTRIBUTE_DATA_TYPE") && oDsRuleSetDetails.Tables[1].Columns.Contains("ATTRIBUTE_VALUE"))
                    {
                        for (int j = 0; j < oDsRuleSetDetails.Tables[1].Rows.Count; j++)
                        {
                            // A failed parse sets iDataType to 0, so a value left over from the
                            // previous row never carries into this one.
                            int.TryParse(oDsRuleSetDetails.Tables[1].Rows[j]["ATTRIBUTE_DATA_TYPE"].ToString(), out iDataType);
                            if (iDataType == 3 && oDsRuleSetDetails.Tables[1].Rows[j]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                            {
                                // The converted string is written back into the row, so the
                                // returned DataSet holds client-zone values for these rows.
                                oDsRuleSetDetails.Tables[1].Rows[j]["ATTRIBUTE_VALUE"] = CSQLManager.ConvertTimeZone(oDsRuleSetDetails.Tables[1].Rows[j]["ATTRIBUTE_VALUE"].ToString(), TimeZoneInfo.Local, moBaton.clientTimeZone);
                            }
                        }
                    }
                }
            }
            
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParameter = null;
                oQueryLst = null;
                oDSTemplateFields = null;
            }
            return oDsRuleSetDetails;
        }


        /// <summary>
        /// Builds and runs the task list query for one structure. It first runs a batch of four
        /// lookups: two LEVEL fragments from query 1 of the resource module, and the maximum area
        /// and system levels from queries 160 and 202. From these it builds extra level columns.
        /// Next it chooses a display-style column set and works out whether any of eight fields
        /// need to be read. It then picks one of three main queries (8, 122 or 7), optionally pages
        /// it, and batches it after query 6 and before query 116. When GetFilterCondition yields
        /// task ids, they are loaded into #TASK_LIST before the batch runs.
        /// </summary>
        private DataSet GetTaskList(int iWBSId, List<string> sFieldNames, bool bResourcewiseDetailsRequired
            , DataSet oDsWbsFilter, DataSet oDsCriteria, int iRowCount = 0, int iPageNumber = 0, bool bAllowDirtyReads = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDSTaskList = null;
            DataSet oDs = null;
            DataSet oDsTemplateFields = null;
            List<string> oParameter = null;
            List<string> oSqlLst = null;
            string sFilterWhereClause = string.Empty;
            string sQuery = string.Empty;
            string receF = string.Empty;
            string receESF = string.Empty;
            string sReqField = string.Empty;
            string sReqEField = string.Empty;
            string sReqESField = string.Empty;
            string sTableJoin = string.Empty;
            string sJoinFilter = string.Empty;
            string sPropertyIds = string.Empty;
            int iWBSLevel = -1;
            int iMaxAreaLevel = -1;
            string sMergeRecord = string.Empty;
            string sSystemMergeRecord = string.Empty;
            string sLevelDataQuery = string.Empty;
            int iWbsLevelDisplayStyle = 0;
            string[] strFieldsFormWF = null;
            bool bNoEditAccessFieldExists = false;
            DataTable dtTaskIdList = null;
            string sqlTaskIdTemp = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 2));
                }
                oDBManager = new CDBManager(ref moBaton);

                oSqlLst = new List<string>();
                oParameter = new List<string>();
                oParameter.Add("GT");
                // Queries 1 and 2 of this batch both use query 1 of the resource module, with the
                // arguments "GT",1 and "GD",0. Their LEVEL values are concatenated in that order.
                oParameter.Add(1.ToString());
                oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_RESOURCE, 1, oParameter));
                oParameter = new List<string>();

                oParameter.Add("GD");
                oParameter.Add(0.ToString());
                oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_RESOURCE, 1, oParameter));

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 160, oParameter));

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 202, oParameter));

                oDs = oDBManager.GetData(oSqlLst);
                if (oDs == null || oDs.Tables.Count < 3)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                }
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    sLevelDataQuery = oDs.Tables[0].Rows[0]["LEVEL"].ToString();
                }
                if (oDs.Tables[1].Rows.Count > 0)
                {
                    sLevelDataQuery = sLevelDataQuery + oDs.Tables[1].Rows[0]["LEVEL"].ToString();
                }


                if (oDs.Tables[2].Rows.Count > 0)
                {
                    // A MAX_LEVEL that does not parse becomes 0, so the level 0 pair is still
                    // added. A MAX_LEVEL of 1 appends ", OA.LEVEL_0 AREA_LEVEL_0, OA.LEVEL_DESC_0
                    // AREA_DESC_LEVEL_0, OA.LEVEL_1 AREA_LEVEL_1, OA.LEVEL_DESC_1
                    // AREA_DESC_LEVEL_1".
                    int.TryParse(oDs.Tables[2].Rows[0]["MAX_LEVEL"].ToString(), out iMaxAreaLevel);

                    for (int i = 0; i <= iMaxAreaLevel; i++)
                    {
                        sMergeRecord = sMergeRecord + ", OA.LEVEL_" + i + " AREA_LEVEL_" + i + ", OA.LEVEL_DESC_" + i + " AREA_DESC_LEVEL_" + i;
                    }
                    sLevelDataQuery = sLevelDataQuery + sMergeRecord;
                }

                if (oDs.Tables[3].Rows.Count > 0)
                {
                    // This works like the area levels, but uses the OS columns and SYSTEM_
                    // aliases. The loop bound is inclusive, so MAX_LEVEL n yields n+1 pairs.
                    int.TryParse(oDs.Tables[3].Rows[0]["MAX_LEVEL"].ToString(), out iWBSLevel);

                    for (int k = 0; k <= iWBSLevel; k++)
                    {
                        sSystemMergeRecord = sSystemMergeRecord + ", OS.LEVEL_" + k + " SYSTEM_LEVEL_" + k + ", OS.LEVEL_DESC_" + k + " SYSTEM_DESC_LEVEL_" + k;
                    }
                    sLevelDataQuery = sLevelDataQuery + sSystemMergeRecord;

                }


                // Any display style other than 1, including 0 and unknown values, selects query
                // 356. Both queries get the "WD." prefix.
                oDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsLevelDisplayStyle);
                oParameter = new List<string>();
                oParameter.Add("WD.");
                switch (iWbsLevelDisplayStyle)
                {
                    case 0:
                        sReqField = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 356, oParameter);
                        break;
                    case 1:
                        sReqField = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 357, oParameter);
                        break;
                    default:
                        sReqField = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 356, oParameter);
                        break;
                }

                strFieldsFormWF = new List<string>() { "DOC_LCS_CODE", "DOC_USER_REV_NO_VALUE", "DOC_APPR_STAT_DESC", "DOC_APPR_STATUS_CODE", "DOC_CLIENT_CODE", "PREV_DOC_APPR_STAT_CODE", "PREV_DOC_CLIENT_CODE", "PREV_DOC_APPR_STAT_DESC" }.ToArray();
                if (oDsCriteria.IsNotEmpty() && oDsCriteria.Tables[0].Rows.Count > 0)
                {
                    oParameter = new List<string>();
                    sPropertyIds = string.Join(",", oDsCriteria.Tables[0].AsEnumerable().Select(r => r.Field<int>("PROPERTY_ID")));
                    // Single quotes are written as the *_NCS_SINGLE_QUOTES_* token. For example,
                    // property ids 4 and 7 give " AND PROPERTY_ID IN (4,7) AND FIELD_NAME IN ("
                    // followed by the eight names, each wrapped in the token and separated by
                    // commas.
                    sTableJoin = " AND PROPERTY_ID IN (" + sPropertyIds + ") AND FIELD_NAME IN (*_NCS_SINGLE_QUOTES_*" + string.Join("*_NCS_SINGLE_QUOTES_*,*_NCS_SINGLE_QUOTES_*", strFieldsFormWF) + "*_NCS_SINGLE_QUOTES_*)";
                    oParameter.Add(sTableJoin);
                    oSqlLst = new List<string>();
                    oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_DOCUMENT, 315, oParameter));
                    oDsTemplateFields = oDBManager.GetData(oSqlLst);
                    if (oDsTemplateFields.IsNotEmpty() && oDsTemplateFields.Tables[0].Rows.Count > 0)
                    {
                        // Any matching row is enough to keep the extra part of the main query,
                        // even when no requested field is among the eight.
                        bNoEditAccessFieldExists = true;
                    }
                }


                oSqlLst = new List<string>();

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                oParameter.Add(moBaton.msLoginName.ToString());
                sReqEField = CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 6, oParameter);

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                oParameter.Add(sLevelDataQuery);
                // Fills the join text, the WHERE clause and the task-id table. sJoinFilter becomes
                // the third main-query parameter, and sFilterWhereClause is appended after
                // MakeDistinct.
                GetFilterCondition(oDsWbsFilter, oDsCriteria, ref sJoinFilter, ref sFilterWhereClause, ref dtTaskIdList);
                oParameter.Add(sJoinFilter);

                oParameter.Add(sReqField.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                if (!(sFieldNames.Select(x => x).Intersect(strFieldsFormWF).Any()) && !bNoEditAccessFieldExists)
                {
                    // "AND 1=0" is never true, so whatever clause of the main query this parameter
                    // lands in returns no rows. That happens only when no requested field is among
                    // the eight and no template field was found.
                    oParameter.Add("AND 1=0");
                }
                else
                {
                    oParameter.Add("");
                }
                // Only the requested fields are kept by FilterFields. Because Contains below tests
                // this joined string, any field name that merely includes CURRENT_STAGE_RESOURCES
                // also selects query 122.
                sReqESField = string.Join(",", sFieldNames);

                // A page number of 0 or below returns all rows. A positive page wraps the filtered
                // query in ROW_NUMBER ordered by TASK_ID and passes iRowCount and iPageNumber to
                // MakePageWise.
                if (iPageNumber > 0)
                {
                    // The resource-wise flag takes priority over the CURRENT_STAGE_RESOURCES
                    // check, so query 8 wins when both apply.
                    if (bResourcewiseDetailsRequired == true)
                    {
                        receESF = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 8, oParameter), sReqESField);
                        sQuery = CSQLManager.MakeDistinct(receESF) + sFilterWhereClause;
                        receESF = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY TASK_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sQuery) + ") ROW_NUM", iRowCount, iPageNumber);
                        receF = sReqEField + ";" + receESF;
                        oSqlLst.Add(receF);
                    }
                    else if (sReqESField.Contains("CURRENT_STAGE_RESOURCES"))
                    {
                        receESF = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 122, oParameter), sReqESField);
                        sQuery = CSQLManager.MakeDistinct(receESF) + sFilterWhereClause;
                        receESF = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY TASK_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sQuery) + ") ROW_NUM", iRowCount, iPageNumber);
                        receF = sReqEField + ";" + receESF;
                        oSqlLst.Add(receF);
                    }
                    else
                    {
                        receESF = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 7, oParameter), sReqESField);
                        sQuery = CSQLManager.MakeDistinct(receESF) + sFilterWhereClause;
                        receESF = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY TASK_ID) AS ROWNUM,* FROM (" + CSQLManager.MakeDistinct(sQuery) + ") ROW_NUM", iRowCount, iPageNumber);
                        receF = sReqEField + ";" + receESF;
                        oSqlLst.Add(receF);
                    }
                }
                else
                {
                    if (bResourcewiseDetailsRequired == true)
                    {
                        receF = sReqEField + ";" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 8, oParameter), sReqESField)) + sFilterWhereClause;
                        oSqlLst.Add(receF);

                    }
                    else if (sReqESField.Contains("CURRENT_STAGE_RESOURCES"))
                    {
                        receF = sReqEField + ";" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 122, oParameter), sReqESField)) + sFilterWhereClause;
                        oSqlLst.Add(receF);
                    }
                    else
                    {
                        receF = sReqEField + ";" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 7, oParameter), sReqESField)) + sFilterWhereClause;
                        oSqlLst.Add(receF);
                    }
                }

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                // Query 116 is the last entry in the batch, so its table follows the tables of
                // query 6 and the main query.
                oSqlLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 116, oParameter));


                if (dtTaskIdList.IsNotEmpty() && dtTaskIdList.Rows.Count > 0)
                {
                    oParameter = new List<string>();
                    oParameter.Add("#TASK_LIST");
                    sqlTaskIdTemp = CSQLManager.GetSQL(CEnumerator.Modules.CORE_DOCUMENT, 2095, oParameter);
                    if (oDBManager.ExecuteSQL(sqlTaskIdTemp) != CEnumerator.ReturnCode.Success)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                    }
                    if (oDBManager.ExecuteSQL(dtTaskIdList, "#TASK_LIST", true) != CEnumerator.ReturnCode.Success)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                    }
                }

                oDSTaskList = oDBManager.GetData(oSqlLst, bAllowDirtyReads);
                // Only zero tables is an error. The caller receives however many tables the batch
                // produced.
                if (oDSTaskList == null || oDSTaskList.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26));
                }

            }
            
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oSqlLst = null;
                oParameter = null;
                oDs = null;
            }
            return oDSTaskList;
        }


        /// <summary>
        /// Returns Success only when the login has Edit access to the structure, its STATUS is
        /// Approved and its ORDER_STATUS is not Closed. Failures add error messages to
        /// moBaton.Messages rather than throwing. Exceptions are caught and reported as message 1
        /// with the exception text. The early returns still pass through the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReopenWBS(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDs = null;
            List<string> oParameter = null;
            List<string> oSqlLst = null;
            string sql = string.Empty;
            bool bIsValid = true;
            int iWbsStatus = -1;
            int iWbsOrderStatus = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return eReturnCode;
                }


                CSecurity oSecurity = new CSecurity(ref moBaton);

                // A denied security check marks the result invalid but adds no message of its own.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.WORKBREAKDOWNSTRUCTURE, iWBSId, CEnumerator.WorkBreakdownStructure.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    bIsValid = false;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oParameter = new List<string>();
                oParameter.Add(iWBSId.ToString());
                // This reuses header query 1, narrowed by FilterFields to STATUS and ORDER_STATUS.
                sql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 1, oParameter), "STATUS,ORDER_STATUS");
                oDs = oDBManager.GetData(sql);
                if (oDs == null || oDs.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_DOCUMENT, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    bIsValid = false;
                    return eReturnCode;
                }

                if (oDs.Tables[0].Rows.Count > 0)
                {
                    // A status that does not parse becomes 0 and is then compared with Approved
                    // and Closed like any other value.
                    int.TryParse(oDs.Tables[0].Rows[0]["STATUS"].ToString(), out iWbsStatus);
                    int.TryParse(oDs.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iWbsOrderStatus);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 558), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    bIsValid = false;
                    return eReturnCode;
                }

                // The status and order checks both run, so a structure that fails both gets two
                // messages.
                if (iWbsStatus != (int)CEnumerator.WBSStatus.Approved)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 20), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    bIsValid = false;
                }

                if (iWbsOrderStatus == (int)CEnumerator.ordStatus.Closed)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 14), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                }


                if (bIsValid == true)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            
            catch (Exception ex)
            {
                // The list is reused to carry the exception text as the argument of message 1.
                oSqlLst = new List<string>();
                oSqlLst.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE_WORKBREAKDOWN_STRUCTURE, 1, oSqlLst), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDs = null;
                oSqlLst = null;
                oParameter = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
