/*
 * Builds and runs the queries that list the items of one personal folder, plus an optional total
 * count or grouped count, and returns them as a DataResponse keyed PF_DETAILS, PF_COUNT and, when
 * a count comes back, PF_TOTAL_GROUPED_COUNT. GetObjectPersonalFolderDetails_1 first reads paging,
 * count and field-list options from the request and turns any filter criteria into a SQL condition
 * through oUtility. It then loads the folder row to learn its object type, subtype, view mode and
 * stored rule, and fetches characteristic column lists and project-security switches. A switch on
 * the object type fills one positional argument list, gets a base SQL and a count SQL from
 * CSQLManager, and may wrap both for project security before adding paging, sorting, field
 * filtering, temp-table staging or grouping. User and date tags are substituted last, just before
 * the first two queued queries run together; IsPlainSqlField drops group-by and sort-by entries
 * that are not plain column names.
 */
#region NameSpaces
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
#endregion
namespace PelvaNix
{
    #region CPersonalFolder
    public partial class CPersonalFolder
    {
        #region GetObjectPersonalFolderDetails
        /// <summary>
        /// Returns null without running a query when rule generation fails, when the folder row is
        /// missing, when a configuration read fails in the object type 0 branch, when the
        /// transmittal access query fails, or when the object type or subtype matches no branch.
        /// Errors go to moBaton.Messages rather than out of the method, because the catch block
        /// turns any exception into PersonalFolder message 1. moBaton.Messages.ProcessStatus is set
        /// to 1 only after the queries have run.
        /// </summary>
        public DataResponse GetObjectPersonalFolderDetails_1(DataRequest oDataRequest)
        {
            #region Local Variables
            // Token written in place of every single quote in SQL fragments that are later passed
            // as arguments of another SQL text from CSQLManager: the stored rule, the
            // characteristic lists, the origin and visibility conditions, and whole queries handed
            // to the project-security wrappers. Only the replacement is done in this method.
            const string sSQ = "*_NCS_SINGLE_QUOTES_*";
            // Joins a main folder query to its child-item query. It starts with a CRLF and padding
            // spaces, so the two SELECT texts stay on separate lines inside the combined
            // statement.
            const string sUnionAll = "UNION ALL \r\n                                                    ";
            // Folder id from the FOLDER_ID request property. If it is absent the value stays -1,
            // the folder lookup finds no row, and the method returns null. It is also part of the
            // temp table name and an argument of most SQL texts.
            int iCustPfdId = -1;
            // Page size or row limit from ROW_COUNT. Only a positive value produces the TOP
            // fragment, but the raw value is passed to MakeDistinct and MakePageWise in every
            // branch.
            int iRowCount = -1;
            // Page number from PAGE_COUNT. A value above zero selects the ROW_NUMBER paging
            // wrappers; zero or the default -1 selects the unpaged, row-limited query.
            int iPageNo = -1;
            // Defaults to true, so a count query is queued unless the request sends GET_COUNT as
            // the bool false. Object type 24 queues its count regardless of this flag.
            bool bReturnTotalCount = true;
            // Set by any branch that staged its rows in the session temp table. The count step
            // then counts that table and drops it in the same batch, instead of running the count
            // SQL.
            bool bDroppingRequired = false;
            // SQL condition produced by GenerateRuleText from the request's filter criteria. Once
            // wrapped as an AND clause it is appended to both the base and the count queries, or
            // handed to GetCustomPersonalFolderSQL by some system-criteria branches.
            string sCondition = string.Empty;
            string sRuleHuman = string.Empty;
            // Comma-separated list of the columns the caller wants back. When it is non-empty,
            // every branch narrows the query with CSQLManager.FilterFields and appends the default
            // sort column if the caller did not list it.
            string sFilterFields = string.Empty;
            // Validated ORDER BY list. When it is empty, each branch picks its own default, such
            // as LAST_EDITED_ON DESC, CREATED_ON DESC, SEND_ON DESC, DATE_SENT DESC, DELETED_ON
            // DESC or ITEM_ID DESC.
            string sSortByFields = "";
            // ' TOP n' fragment. It is passed only to GetCustomPersonalFolderSQL, so only
            // system-criteria folders receive it in this form.
            string sRowCountSql = string.Empty;
            // Base item query and its matching count query. Every branch builds both from one
            // argument list, so the two share the same criteria, restrictions and appended
            // condition.
            string sSQL = string.Empty;
            string sCountSQL = string.Empty;
            // Characteristic column list read from the first lookup query. It keeps a leading
            // comma so it can be appended directly after an existing select list.
            string sCharsIDs = string.Empty;
            // Stored folder rule, quote-escaped and wrapped in parentheses. When it is empty, each
            // branch substitutes 1=0 or 1=1.
            string sCriteria = string.Empty;
            // Predicate used instead of the criteria for view modes 1 and 3, and for folders
            // without a rule. It is 1=0, which no row satisfies, except in object type 24 with a
            // positive system criteria id, where it is 1=1.
            string sSelectTopCount = string.Empty;
            // LEVEL value from the validation query that only object type 0 runs. It is passed
            // unchanged to PersonalFolder SQL 43.
            string level = string.Empty;
            // Area-level column pairs, one pair for each level from 0 to MAX_LEVEL. They are
            // appended after the characteristic columns for object types 0, 1, 13, 19, 21, 24 and
            // 73.
            string msFields = string.Empty;
            string originCode = string.Empty;
            // Origin filter SQL. It is built only for object type 0 when origin-wise document
            // access is restricted and the user's origin letter is not I.
            string sOriginSql = string.Empty;
            string sOriginDesc = string.Empty;
            // Restriction text from GetUserOrigin. Object types 0 and 19 pass it as an argument
            // unless the user's origin is 3, in which case an empty string is passed instead.
            string sOriginRestriction = string.Empty;
            // Group-by columns that passed IsPlainSqlField. Null or empty means no grouped query
            // is built and PF_COUNT keeps the plain count.
            List<string> oGroupByFields = null;
            DataSet ds = null;
            DataResponse oDataResponse = null;
            // Maps the response keys PF_DETAILS and PF_COUNT to the first two queued queries. Any
            // further queries in sqlArray are not executed.
            Dictionary<string, string> oSqlKeyValueMapping = null;
            // Records entry to this method at the start of the try block and exit in finally, so
            // the exit entry is written on every return path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oPersonalFolderDetailsDS = null;
            DataSet oCharsIDDS = null;
            DataSet oDriveByPhaseDS = null;
            DataSet oOriginDataDS = null;
            DataSet oDataParameters = null;
            List<string> oErr = null;
            List<string> oStrings = null;
            List<string> oStrings1 = null;
            // Holds the lookup batch for characteristics and security switches first. It is then
            // cleared and reused for the output queries: index 0 is the item query, and index 1 is
            // the count or grouped query.
            List<string> sqlArray = null;
            // Receives the data SQL at index 0 and the count SQL at index 1 from
            // GetCustomPersonalFolderSQL. It is shared by every system-criteria branch, and only
            // the first two entries are read.
            List<string> oSQLs = new List<string>();
            List<string> oChildStrings = null;
            // Copy of the base query's argument list, taken before the column entry is removed.
            // The child-item query can then be built from the same SQL text with only the
            // predicate slot changed.
            List<string> oChildSQLParams = null;
            List<string> oSubjectStrings = null;
            string[] arrFilterFields = null;
            string[] arrFilterFields1 = null;
            int iObjectType = -1;
            int iViewMode = -1;
            // Project-security switches read from the user query. ENABLE_PROJ_SECURITY 1 wraps
            // queries in a project-security SQL text, and SHOW_PROJ_INDEPENDENT_DOCS 1 or 0 picks
            // which wrapper. Both stay -1 when the query returns no row, which leaves every query
            // unwrapped.
            int ENABLE_PROJ_SECURITY = -1;
            int SHOW_PROJ_INDEPENDENT_DOCS = -1;
            int iObjectSubType = -1;
            // System criteria id. -1 means none, and a stored 0 is mapped to -1 too. Any other
            // value makes most branches take their SQL from GetCustomPersonalFolderSQL instead of
            // the object type's own numbered SQL texts.
            int iSysCriteriaId = -1;
            int iDispCustLovDesc = -1;
            int iMaxLevel = -1;
            int access = -1;
            // Numeric origin used for the origin filter. It stays -1 for an origin letter other
            // than I, V, C or O.
            int orginNumericCode = -1;
            int cust_criteria_id = -1;
            // Origin value from GetUserOrigin. 3 suppresses the origin restriction argument for
            // object types 0 and 19.
            int iOrigin = -1;
            // Tag that a template may contain for the current user. After all queries are built,
            // every occurrence in the queued and grouped queries is replaced with
            // moBaton.sUserName for object type 3 and with the login name for other types.
            string sUserTag = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.WBS.ToString() + "_#WRENCH_TAG_END#_";
            // Tag replaced in every final query by sTodayDate. Like the user tag, it is resolved
            // only after all wrappers have been applied.
            string sTodayDateTag = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.MyDay.ToString() + "_#WRENCH_TAG_END#_";
            // Today's date as text at date-only accuracy, taken once so that every query in the
            // call uses the same value.
            string sTodayDate = oTools.GetDate(CEnumerator.TimeAccuracy.DATE_ONLY);
            CUtility oUtility = new CUtility(ref moBaton);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
            string sTransDetailsDroppingCode = string.Empty;
            // Temp table fragments. They are all derived from the folder and user ids a little
            // further down and are used only by the staging branches.
            string sTempTable = string.Empty;
            string sIntoTempTable = string.Empty;
            string sSelectFromTempTable = string.Empty;
            string sTempCountAndDropSQL = string.Empty;
            string sCountChildsSQL = string.Empty;
            string sFilterChildSQL = string.Empty;
            string msWBSLevelFields = string.Empty;
            // WBS level display style. It stays 0 if the configuration read fails, and 0 selects
            // WBS SQL 356.
            int cmWBSLevelDspStyle = 0;
            // Stays 0 unless RESTRICT_DOC_VISIBLITY_TO_USER reads as 1, so only an explicit 1 adds
            // the user visibility condition.
            int restricDocvisibilityToUser = 0;
            string sUserVisibilityCondition = string.Empty;
            string sProjectEnabledCondition = string.Empty;
            string sGroupByFieldsString = string.Empty;
            string sGroupedResult = string.Empty;
            string transmittalAccessQuery = string.Empty;
            string sSubjectCondition = string.Empty;
            // For object type 0 with filter fields, entries shaped CHAR_..._000 go to sCharIDs and
            // all other entries to sNonCharIDs. sJoin and sCharsColumns then add the
            // characteristic values back after the temp table is filled.
            string sCharIDs = string.Empty;
            string sNonCharIDs = string.Empty;
            string sJoin = string.Empty;
            string sCharsColumns = string.Empty;
            #endregion

            try
            {
                // Diagnosis entry is logged inside the try block, so the matching exit in finally
                // always follows it, including on the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Options arrive as name and value pairs. Names are compared upper-cased, so
                // folder_id and FOLDER_ID match the same option, and a later duplicate overwrites
                // an earlier one. A value of any other type is ignored: an int sent for ROW_COUNT
                // leaves the default -1 in place.
                for (int iProp = 0; iProp < oDataRequest.objectProperties.Count; iProp++)
                {
                    if (oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "FOLDER_ID" && oDataRequest.objectProperties[iProp].PROPERTY_VALUE is long)
                    {
                        // Convert.ToInt32 throws OverflowException for a long outside int range.
                        // The catch block then reports it as message 1 and the method returns
                        // null.
                        iCustPfdId = System.Convert.ToInt32((long)oDataRequest.objectProperties[iProp].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "ROW_COUNT" && oDataRequest.objectProperties[iProp].PROPERTY_VALUE is long)
                    {
                        iRowCount = System.Convert.ToInt32((long)oDataRequest.objectProperties[iProp].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "PAGE_COUNT" && oDataRequest.objectProperties[iProp].PROPERTY_VALUE is long)
                    {
                        iPageNo = System.Convert.ToInt32((long)oDataRequest.objectProperties[iProp].PROPERTY_VALUE);
                    }
                    else if (oDataRequest.objectProperties[iProp].PROPERTY.ToUpper() == "GET_COUNT" && oDataRequest.objectProperties[iProp].PROPERTY_VALUE is bool)
                    {
                        // GET_COUNT is honoured only when it arrives as a bool. False suppresses
                        // the count query in every branch except object type 24.
                        bReturnTotalCount = oDataRequest.objectProperties[iProp].PROPERTY_VALUE;
                    }
                }

                // Each filter property may hold several comma-separated names. Every trimmed name
                // must contain only letters, digits, underscores and dots, so 'DOC.TITLE, STATUS'
                // passes but 'TITLE DESC' fails. An empty piece such as the middle one in 'A,,B'
                // passes, because All is true for an empty string. The exception is caught below,
                // reported as message 1, and a null response is returned.
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Any(p => p != null && p.Split(',').Any(f => !f.Trim().All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))))
                    throw new ArgumentException("Invalid filter property name.");
                // The list is joined back with commas after the check above. sFilterFields
                // therefore keeps the caller's spacing, and later exact-string checks against it
                // see that spacing.
                if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                    sFilterFields = string.Join(",", oDataRequest.filterProperties);
                if (oDataRequest.groupByProperties != null && oDataRequest.groupByProperties.Count > 0)
                    oGroupByFields = oDataRequest.groupByProperties.Where(f => IsPlainSqlField(f, false)).ToList();
                if (oDataRequest.sortByProperties != null && oDataRequest.sortByProperties.Count > 0)
                    sSortByFields = string.Join(",", oDataRequest.sortByProperties.Where(f => f != null).SelectMany(f => f.Split(',')).Where(f => IsPlainSqlField(f, true)));
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // GetSchemaRuleText supplies the empty tables that GenerateRuleText reads.
                    // Table 0 receives one row per criterion, and table 1 receives the criterion's
                    // key values, linked to it by SL_NO.
                    ds = oUtility.GetSchemaRuleText();
                    for (int i = 0; i < oDataRequest.filterCriteria.Count; i++)
                    {
                        DataRow dr = ds.Tables[0].NewRow();
                        // Operation 8 and the folder id are stamped on every criterion row.
                        // iCustPfdId is already set at this point because the property loop ran
                        // first.
                        dr["OPERATION_ID"] = 8;
                        dr["OBJECT_ID"] = iCustPfdId;
                        // SL_NO is the key that ties this row to its key-value rows in table 1, so
                        // two criteria sharing an SL_NO would share their key values.
                        dr["SL_NO"] = oDataRequest.filterCriteria[i].SL_NO;
                        dr["OPERATOR"] = oDataRequest.filterCriteria[i].OPERATOR;
                        dr["PROPERTY_ID"] = oDataRequest.filterCriteria[i].PROPERTY;
                        dr["PROPERTY_TYPE"] = oDataRequest.filterCriteria[i].PROPERTY_TYPE;
                        // Empty strings are not written, so PROPERTY_VALUE and the three condition
                        // columns keep the default of a new row when the caller leaves them blank.
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[i].PROPERTY_VALUE))
                        {
                            dr["PROPERTY_VALUE"] = oDataRequest.filterCriteria[i].PROPERTY_VALUE;
                        }
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[i].CONDITION_START1))
                        {
                            dr["CONDITION1"] = oDataRequest.filterCriteria[i].CONDITION_START1;
                        }
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[i].CONDITION_START2))
                        {
                            dr["CONDITION2"] = oDataRequest.filterCriteria[i].CONDITION_START2;
                        }
                        if (!string.IsNullOrEmpty(oDataRequest.filterCriteria[i].CONDITION_END2))
                        {
                            dr["CONDITION3"] = oDataRequest.filterCriteria[i].CONDITION_END2;
                        }
                        ds.Tables[0].Rows.Add(dr);
                        // A criterion with three key values adds three rows to table 1, each
                        // carrying that criterion's SL_NO.
                        if (oDataRequest.filterCriteria[i].PROPERTY_KEY_VALUE != null && oDataRequest.filterCriteria[i].PROPERTY_KEY_VALUE.Count > 0)
                        {
                            for (int k = 0; k < oDataRequest.filterCriteria[i].PROPERTY_KEY_VALUE.Count; k++)
                            {
                                DataRow drKeyValues = ds.Tables[1].NewRow();
                                drKeyValues["SL_NO"] = oDataRequest.filterCriteria[i].SL_NO;
                                drKeyValues["PROPERTY_KEY_VALUE"] = oDataRequest.filterCriteria[i].PROPERTY_KEY_VALUE[k];
                                ds.Tables[1].Rows.Add(drKeyValues);
                            }
                        }
                    }
                    // GenerateRuleText fills sCondition with SQL and sRuleHuman with readable
                    // text. On failure the method returns null before the folder is even read.
                    if ((int)oUtility.GenerateRuleText(CEnumerator.Objects.PersonalFolder, ds, ref sCondition, ref sRuleHuman, CEnumerator.Utilities.RuleType.PersonalFolder) == (int)CEnumerator.ReturnCode.NC_FAILURE)
                        return oDataResponse;
                }

                // ROW_COUNT 25 gives ' TOP 25'. Zero or an absent value leaves the fragment empty.
                if (iRowCount > 0)
                {
                    sRowCountSql = " TOP " + iRowCount;
                }

                oStrings = new List<string>();
                oStrings.Add(iCustPfdId.ToString());
                // Common SQL 50, given the folder id, loads the folder definition row whose
                // columns drive every later choice.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Common, 50, oStrings);
                if (sSQL.Length > 0)
                {
                    oPersonalFolderDetailsDS = new DataSet();
                    oPersonalFolderDetailsDS = oDBManager.GetData(sSQL, false);
                    // A missing folder is reported as PersonalFolder message 66 and ends the call
                    // with null.
                    if (oPersonalFolderDetailsDS == null || oPersonalFolderDetailsDS.Tables.Count == 0 || oPersonalFolderDetailsDS.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 66, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NC_FAILURE, null);
                        return oDataResponse;
                    }
                    // int.TryParse writes 0 when parsing fails. An unreadable OBJECT_TYPE or
                    // VIEW_MODE therefore behaves as object type 0 or view mode 0, not as -1.
                    int.TryParse(oPersonalFolderDetailsDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                    int.TryParse(oPersonalFolderDetailsDS.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewMode);

                    // The stored rule is quote-escaped because it travels as an argument of a SQL
                    // text, and it is parenthesised so that it combines as one predicate. An empty
                    // rule stays empty so the branches can substitute their own default.
                    sCriteria = oPersonalFolderDetailsDS.Tables[0].Rows[0]["RULE_INTERNAL"].ToString();
                    sCriteria = sCriteria.Replace("'", sSQ);
                    if (sCriteria.Length > 0)
                    {
                        sCriteria = "(" + sCriteria + ")";
                    }
                    // OBJECT_SUB_TYPE only matters for object types 0 and 1. An unreadable value
                    // becomes 0, which object type 0 handles like -1.
                    int.TryParse(oPersonalFolderDetailsDS.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                    // SYS_CRITERIA_ID stays -1 when it is NULL or empty. A stored 0, or text that
                    // fails to parse and so becomes 0, is turned back into -1, so every "no system
                    // criteria" case ends up as -1.
                    if (oPersonalFolderDetailsDS.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != System.DBNull.Value && oPersonalFolderDetailsDS.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oPersonalFolderDetailsDS.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iSysCriteriaId);
                        if (iSysCriteriaId == 0)
                        {
                            iSysCriteriaId = -1;
                        }
                    }
                    // A positive custom criteria id replaces the folder's rule with
                    // CUST_CRITERIA_INTERNAL from PERSONAL_FOLDER_CUSTOM_CRITERIA. The new rule is
                    // escaped and wrapped in the same way.
                    if (oPersonalFolderDetailsDS.Tables[0].Rows[0]["CUST_CRITERIA_ID"] != System.DBNull.Value && oPersonalFolderDetailsDS.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oPersonalFolderDetailsDS.Tables[0].Rows[0]["CUST_CRITERIA_ID"].ToString(), out cust_criteria_id);
                        if (cust_criteria_id > 0)
                        {
                            oDataParameters = new DataSet();
                            // The parameter set restricts the lookup to the row whose
                            // CUST_CRITERIA_ID equals the folder's value.
                            CSQLManager.MakeParm(ref oDataParameters, "CUST_CRITERIA_ID", CEnumerator.DBManager.DataTypes.Integer, cust_criteria_id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            oDBManager.GetFieldValue<string>("PERSONAL_FOLDER_CUSTOM_CRITERIA", "CUST_CRITERIA_INTERNAL", ref sCriteria, oDataParameters);
                            sCriteria = sCriteria.Replace("'", sSQ);
                            if (sCriteria.Length > 0)
                            {
                                sCriteria = "(" + sCriteria + ")";
                            }
                        }
                    }
                }

                // The batch built below runs as one GetData call and is read back by table index,
                // so the order of the Add calls decides what each table holds. Table 0 holds
                // characteristics and table 1 the user settings. Table 2 holds either the
                // validation LEVEL for object type 0 or subject characteristics for object type 13
                // with system criteria.
                oStrings = new List<string>();
                sqlArray = new List<string>();
                sSQL = string.Empty;

                // The characteristic lookup is given 5 for object type 6 and 0 for object type 19.
                // Every other type is passed through unchanged.
                if (iObjectType == 6)
                {
                    oStrings.Add("5");
                }
                else if (iObjectType == 19)
                {
                    oStrings.Add("0");
                }
                else
                {
                    oStrings.Add(iObjectType.ToString());
                }
                // A failed read of DISP_CUST_LOV_DESC throws a NucleusException carrying message
                // 67. The catch block reports it under message 1, and the method returns null.
                if ((int)oDBManager.GetFieldValue<int>("SYS_CONFIG", "DISP_CUST_LOV_DESC", ref iDispCustLovDesc, null) == (int)CEnumerator.ReturnCode.NC_FAILURE)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 67, null, 1));
                }
                // This is the first query of the batch, so its CHAR_LIST ends up in table 0.
                sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CustomFields, 19, oStrings));
                oStrings.Clear();
                oStrings.Add(moBaton.msLoginName);
                // Common SQL 2 for the login is the second query, so table 1 supplies
                // ENABLE_PROJ_SECURITY and SHOW_PROJ_INDEPENDENT_DOCS. The same SQL is reused
                // later, narrowed with FilterFields, to read the origin codes.
                sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, 2, oStrings));

                // Only object type 0 adds the validation query with arguments GD and 0. Its LEVEL
                // column is read as table 2.
                if (iObjectType == 0)
                {
                    oStrings = new List<string>();
                    oStrings.Add("GD");
                    oStrings.Add("0");
                    sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.Validate, 1, oStrings));
                }

                // Object type 13 with system criteria adds a second characteristic query with
                // argument 0. Its CHAR_LIST is appended to sCharsIDs.
                if (iSysCriteriaId != -1 && iObjectType == 13)
                {
                    oStrings = new List<string>();
                    oStrings.Add("0");
                    sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CustomFields, 19, oStrings));
                }
                if (sqlArray.Count > 0)
                {
                    oCharsIDDS = new DataSet();
                    oCharsIDDS = oDBManager.GetData(sqlArray, false);
                    // CHAR_LIST 'C1,C2' becomes ',C1,C2', ready to follow a column list. An empty
                    // list stays empty, so no stray comma reaches the select.
                    if (oCharsIDDS != null && oCharsIDDS.Tables.Count > 0 && oCharsIDDS.Tables[0].Rows.Count > 0)
                    {
                        sCharsIDs = oCharsIDDS.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                        if (sCharsIDs.Length > 0)
                        {
                            sCharsIDs = sCharsIDs.Replace("'", sSQ);
                            sCharsIDs = "," + sCharsIDs;
                        }
                    }
                    // If the user query returns no row, both switches stay -1, and no
                    // project-security wrapper is applied anywhere below.
                    if (oCharsIDDS != null && oCharsIDDS.Tables.Count > 1 && oCharsIDDS.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(oCharsIDDS.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out ENABLE_PROJ_SECURITY);
                        int.TryParse(oCharsIDDS.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out SHOW_PROJ_INDEPENDENT_DOCS);
                    }
                    // For object type 13 the subject list follows the main list. Main 'C1,C2' and
                    // subject 'S1' give ',C1,C2,S1', and an empty main list gives ',S1'.
                    if (iObjectType == 13 && oCharsIDDS != null && oCharsIDDS.Tables.Count > 2 && oCharsIDDS.Tables[2].Rows.Count > 0)
                    {
                        string subject_char_list = oCharsIDDS.Tables[2].Rows[0]["CHAR_LIST"].ToString();
                        if (subject_char_list.Length > 0)
                        {
                            subject_char_list = subject_char_list.Replace("'", sSQ);
                            if (sCharsIDs.Length > 0)
                            {
                                sCharsIDs = sCharsIDs + "," + subject_char_list;
                            }
                            else
                            {
                                sCharsIDs = "," + subject_char_list;
                            }
                        }
                    }
                    // For other object types, table 2 can only come from the validation query,
                    // because the type 0 and type 13 conditions never hold together.
                    if (iObjectType != 13 && oCharsIDDS != null && oCharsIDDS.Tables.Count > 2 && oCharsIDDS.Tables[2].Rows.Count > 0)
                    {
                        level = oCharsIDDS.Tables[2].Rows[0]["LEVEL"].ToString();
                    }
                }

                // Area-level columns use alias OAC for object type 1 and ORDER_AREA for object
                // type 0 and for object type 13 with system criteria. Both read MAX_LEVEL from
                // PersonalFolder SQL 97.
                if (iObjectType == 1)
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 97, null);
                    oDriveByPhaseDS = new DataSet();
                    oDriveByPhaseDS = oDBManager.GetData(sSQL, false);
                    if (oDriveByPhaseDS.Tables[0].Rows.Count > 0)
                    {
                        // MAX_LEVEL 2 makes count run 0, 1 and 2 and adds three pairs, the first
                        // being ', OAC.LEVEL_0 AREA_LEVEL_0, OAC.LEVEL_DESC_0 AREA_DESC_LEVEL_0'.
                        // An unparsable MAX_LEVEL becomes 0 and still adds level 0.
                        int.TryParse(oDriveByPhaseDS.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);
                        for (int count = 0; count <= iMaxLevel; count++)
                        {
                            msFields = msFields + ", OAC.LEVEL_" + count + " AREA_LEVEL_" + count
                                + ", OAC.LEVEL_DESC_" + count + " AREA_DESC_LEVEL_" + count;
                        }
                    }
                }
                else if (iObjectType == 0 || (iSysCriteriaId != -1 && iObjectType == 13))
                {
                    // This SQL 97 text remains in sSQL. A later system-criteria call that does not
                    // return success leaves it there.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 97, null);
                    oDriveByPhaseDS = new DataSet();
                    oDriveByPhaseDS = oDBManager.GetData(sSQL, false);
                    if (oDriveByPhaseDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDriveByPhaseDS.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);
                        for (int count = 0; count <= iMaxLevel; count++)
                        {
                            msFields = msFields + ", ORDER_AREA.LEVEL_" + count + " AREA_LEVEL_" + count
                                + ", ORDER_AREA.LEVEL_DESC_" + count + " AREA_DESC_LEVEL_" + count;
                        }
                    }
                }

                // The criteria condition becomes ' AND  ( cond ) ' and is appended as it stands to
                // the end of the base and count texts. It therefore only works where those texts
                // end in a clause that an AND term can extend.
                if (sCondition.Length > 0)
                    sCondition = " AND " + " ( " + sCondition + " ) ";
                // sqlArray is reused for the output queries, so the lookup queries must not remain
                // in it. Index 0 must be the item query when the switch adds its first entry.
                sqlArray.Clear();

                // For folder 42 and user 7 the name is [#TEMP_42_7]. The # prefix makes it a SQL
                // Server local temporary table, visible only to the session that created it.
                sTempTable = "[#TEMP_" + iCustPfdId + "_" + moBaton.iUserId + "]";
                sIntoTempTable = " INTO " + sTempTable;
                sSelectFromTempTable = "SELECT * FROM " + sTempTable;
                // Used as the count query when a branch staged its rows in the temp table. It
                // counts the table and then drops it if tempdb still has it, all in one batch, so
                // the count reflects the filtered, distinct rows that were paged.
                sTempCountAndDropSQL = "SELECT COUNT(1) TOTAL_COUNT FROM " + sTempTable + ";IF OBJECT_ID ('TEMPDB.." + sTempTable + "') IS NOT NULL DROP TABLE " + sTempTable;

                // Only object type 0 with subtype 0 or -1 splits the requested fields. For
                // 'TITLE,CHAR_12_000,STATUS', sCharIDs becomes 'CHAR_12_000' and sNonCharIDs
                // becomes 'TITLE,STATUS'. A name must both start with CHAR_ and end with _000 to
                // be treated as a characteristic column.
                if (sFilterFields.Length > 0 && iObjectType == 0)
                {
                    if (iObjectSubType == 0 || iObjectSubType == -1)
                    {
                        arrFilterFields = sFilterFields.Split(',');
                        for (int i = 0; arrFilterFields.Length > i; i++)
                        {
                            if (arrFilterFields[i].StartsWith("CHAR_") && arrFilterFields[i].EndsWith("_000"))
                            {
                                if (sCharIDs.Length == 0)
                                    sCharIDs = "" + arrFilterFields[i];
                                else
                                    sCharIDs += "," + arrFilterFields[i];
                            }
                            else
                            {
                                if (sNonCharIDs.Length == 0)
                                    sNonCharIDs = "" + arrFilterFields[i];
                                else
                                    sNonCharIDs += "," + arrFilterFields[i];
                            }
                        }
                        // For [#TEMP_42_7] this gives '[#TEMP_42_7] LEFT JOIN
                        // CUSTOM_DOC_CHAR_DETAILS CDCD ON CDCD.OBJECT_ID = [#TEMP_42_7].ITEM_ID'
                        // with columns '[#TEMP_42_7].*,CHAR_12_000'. Characteristic values are
                        // thus joined to the staged rows by item id, and the left join keeps items
                        // that have no characteristic row.
                        if (sCharIDs.Length > 0)
                        {
                            sJoin = sTempTable + " LEFT JOIN CUSTOM_DOC_CHAR_DETAILS CDCD ON CDCD.OBJECT_ID = " + sTempTable + ".ITEM_ID";
                            sCharsColumns = sTempTable + ".*," + sCharIDs;
                        }
                    }
                }
                // Snapshot of the requested fields taken before any default sort column is
                // appended, so later Contains checks test the caller's own list. The comparison is
                // exact, so ' CREATED_ON' with a leading space does not count as CREATED_ON.
                arrFilterFields1 = sFilterFields.Split(',');
                // Prefixed to every SELECT ... INTO the temp table. SELECT INTO fails when the
                // table already exists, which happens after an earlier call in the same session
                // that staged rows but did not queue the count-and-drop step.
                sTransDetailsDroppingCode = "IF OBJECT_ID('TEMPDB.." + sTempTable + "') IS NOT NULL DROP TABLE " + sTempTable + ";\n";

                // Fills iOrigin, sOriginDesc and sOriginRestriction for the login. Object types 0
                // and 19 use the results.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iOrigin, ref sOriginDesc, ref sOriginRestriction);

                // Each case fills oStrings by position for its own SQL texts, so adding, removing
                // or reordering an Add shifts every later placeholder. An object type without a
                // case leaves sqlArray empty, and the method then returns null without running a
                // query.
                switch (iObjectType)
                {
                    case 0:
                        // Failure to read RESTRICT_ORIGIN_WISE_DOC_ACCESS ends the call with
                        // message 65 and a null response.
                        if (oDBManager.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref access, null) != CEnumerator.ReturnCode.NC_SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 65, null, 1), "", -1, -1, "", 1, null,
                                CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NC_FAILURE, null);
                            return oDataResponse;
                        }
                        // When origin-wise access is on, the user's discipline and origin codes
                        // are read through Common SQL 2, narrowed to those two columns. No row
                        // means message 68 and a null response.
                        if (access == 1)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(moBaton.msLoginName);
                            oOriginDataDS = new DataSet();
                            oOriginDataDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Common, 2, oStrings), "DISPLN_CODE,ORIGIN_CODE"), false);
                            if (oOriginDataDS == null || oOriginDataDS.Tables.Count <= 0 || oOriginDataDS.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 68, null, 1), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NC_FAILURE, null);
                                return oDataResponse;
                            }

                            originCode = oOriginDataDS.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();
                            switch (originCode)
                            {
                                case "I":
                                    orginNumericCode = 3;
                                    break;
                                case "V":
                                    orginNumericCode = 1;
                                    break;
                                case "C":
                                    orginNumericCode = 0;
                                    break;
                                case "O":
                                    orginNumericCode = 2;
                                    break;
                            }
                            // Origin 3 gets no origin SQL, so sOriginSql stays empty. The other
                            // origins build Notifier SQL 72 from the discipline code and the
                            // numeric origin.
                            if (orginNumericCode != 3)
                            {
                                oStrings = new List<string>();
                                oStrings.Add(oOriginDataDS.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                                oStrings.Add(orginNumericCode.ToString());
                                sOriginSql = CSQLManager.GetSQL(CEnumerator.Modules.Notifier, 72, oStrings);
                            }
                        }

                        // A failed read is treated as if the setting were off, and the method
                        // continues instead of returning.
                        if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref restricDocvisibilityToUser, null) != CEnumerator.ReturnCode.NC_SUCCESS)
                        {
                            restricDocvisibilityToUser = 0; //If the field retrieval fails, restrict_doc_visiblity is set to 0.
                        }
                        // With user visibility on, Document SQL 351 for the login becomes a
                        // condition. When project security is also on, Document SQL 352 on
                        // DOC_INFO.ORDER_ID is built first and nested into it. Both are escaped
                        // because they travel as arguments.
                        if (restricDocvisibilityToUser == 1)
                        {
                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings.Add("DOC_INFO.ORDER_ID");
                                oStrings.Add(moBaton.msLoginName);
                                sProjectEnabledCondition = CSQLManager.GetSQL(CEnumerator.Modules.Document, 352, oStrings);
                                sProjectEnabledCondition = sProjectEnabledCondition.Replace("'", sSQ);
                            }
                            oStrings = new List<string>();
                            oStrings.Add(moBaton.msLoginName);
                            oStrings.Add(sProjectEnabledCondition);
                            sUserVisibilityCondition = CSQLManager.GetSQL(CEnumerator.Modules.Document, 351, oStrings);
                            sUserVisibilityCondition = sUserVisibilityCondition.Replace("'", sSQ);
                        }

                        // Subtypes 0 and -1 share PersonalFolder SQL 43 and 44. Subtypes 1 to 8
                        // have their own branches below, and any other subtype queues nothing, so
                        // the method returns null.
                        if (iObjectSubType == 0 || iObjectSubType == -1)
                        {
                            oStrings = new List<string>();
                            // ' 1=0 ' is false for every row. It replaces the criteria for folders
                            // without a rule or system criteria, and for view modes 1 and 3.
                            sSelectTopCount = " 1=0 ";
                            // The full characteristic list is included only when no filter fields
                            // were requested. With filter fields, whether or not characteristic
                            // columns were among them, only the area-level columns are passed.
                            if (sCharIDs.Length > 0)
                            {
                                oStrings.Add(msFields);
                            }
                            else if (sFilterFields.Length > 0)
                            {
                                oStrings.Add(msFields);
                            }
                            else
                                oStrings.Add(sCharsIDs + msFields);
                            oStrings.Add(iCustPfdId.ToString());
                            // An empty rule without system criteria becomes 1=0, so nothing
                            // matches through the rule. With system criteria it becomes 1=1, which
                            // excludes nothing.
                            if (sCriteria.Length == 0 && iSysCriteriaId == -1)
                                sCriteria = sSelectTopCount;
                            else if (sCriteria.Length == 0 && iSysCriteriaId != -1)
                                sCriteria = "1=1";

                            // View modes add two arguments. Mode 0 gives the criteria and the
                            // folder id, mode 2 the criteria and -1, mode 1 gives 1=0 and the
                            // folder id, and mode 3 gives 1=0 and -1. Any other mode adds neither,
                            // so every later argument moves up two places.
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }

                            // The list is now the columns, folder id, predicate, folder id or -1,
                            // and login.
                            oStrings.Add(moBaton.msLoginName);

                            // With system criteria the SQL comes from GetCustomPersonalFolderSQL,
                            // which receives the TOP fragment, the list so far and sCondition. If
                            // it does not return success, sSQL and sCountSQL keep their earlier
                            // values.
                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0)
                                    {
                                        sSQL = oSQLs[0];
                                    }
                                    if (oSQLs.Count > 1)
                                    {
                                        sCountSQL = oSQLs[1];
                                    }
                                }
                            }
                            else
                            {
                                // Without system criteria the list grows to twelve entries for
                                // PersonalFolder SQL 43. After the login come an empty slot,
                                // LEVEL, the escaped condition, the escaped origin SQL, the origin
                                // restriction (empty for origin 3), the user visibility condition
                                // and the subject condition.
                                oStrings.Add(string.Empty);
                                oStrings.Add(level);
                                oStrings.Add(sCondition.Replace("'", sSQ));
                                oStrings.Add(sOriginSql.Replace("'", sSQ));

                                // Origin 3 passes an empty restriction, in the same position as
                                // the restriction text, so later positions do not move.
                                if (iOrigin == 3)
                                {
                                    oStrings.Add("");
                                }
                                else
                                {
                                    oStrings.Add(sOriginRestriction);
                                }

                                oStrings.Add(sUserVisibilityCondition);
                                // The subject condition comes from Document SQL 393 when
                                // project-independent documents are shown, and from 392 when they
                                // are not. Any other switch value leaves it empty. Without project
                                // security the slot gets an empty string.
                                if (ENABLE_PROJ_SECURITY == 1)
                                {
                                    oSubjectStrings = new List<string>();
                                    oSubjectStrings.Add(moBaton.msLoginName);
                                    if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                    {
                                        sSubjectCondition = CSQLManager.GetSQL(CEnumerator.Modules.Document, 393, oSubjectStrings);
                                    }
                                    else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                    {
                                        sSubjectCondition = CSQLManager.GetSQL(CEnumerator.Modules.Document, 392, oSubjectStrings);
                                    }

                                    oStrings.Add(sSubjectCondition.Replace("'", sSQ));
                                }
                                else
                                {
                                    oStrings.Add("");
                                }

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 43, oStrings);
                                // When CUSTOM_CHAR_MSTR has fewer than 300 CHAR_ID rows, the WITH
                                // (FORCESCAN) table hint is removed from the item query. The count
                                // query keeps whatever hint its own text has.
                                if (oDBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null) < 300)
                                {
                                    sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                                }
                                // The count SQL takes the same list minus the column entry, LEVEL
                                // and the condition. After RemoveAt(0) the criteria sits at index
                                // 1 and is escaped. The first RemoveAt(5) drops LEVEL and the
                                // second drops the condition that moved into its place. What
                                // remains is folder id, criteria, folder id or -1, login, empty
                                // slot, origin SQL, restriction, visibility and subject.
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                oStrings.RemoveAt(5);
                                oStrings.RemoveAt(5);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 44, oStrings);
                                // The condition is also appended in raw form after both texts, in
                                // addition to the escaped copy passed as an argument of SQL 43.
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            // In this subtype, project security wraps only the system-criteria
                            // queries, and not for system criteria 6 and 11; the template path
                            // carries its subject condition as an argument instead. The whole
                            // query is escaped and becomes argument 0 of Document SQL 46 or 45,
                            // with the login as argument 1.
                            if (ENABLE_PROJ_SECURITY == 1 && iSysCriteriaId != -1 && iSysCriteriaId != 6 && iSysCriteriaId != 11)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            // The grouped query counts ITEM_ID for each combination of group
                            // columns over the distinct rows. For 'STATUS' it reads 'SELECT STATUS
                            // ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (...)G GROUP BY STATUS'. With
                            // filter fields the inner query is narrowed first, so those fields
                            // must include ITEM_ID and the group columns for the query to run.
                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // Without filter fields the whole distinct result is used. Paging
                            // numbers rows with ROW_NUMBER over the sort fields plus a key column;
                            // the key gives tied rows a fixed order, so consecutive pages neither
                            // repeat nor skip rows. MakePageWise receives the numbered query
                            // together with the page size and page number.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    // System criteria 11 sorts by SEND_ON by default and breaks
                                    // ties on OBJECT_ID instead of ITEM_ID. Other folders default
                                    // to LAST_EDITED_ON when paging and to CREATED_ON otherwise.
                                    if (iSysCriteriaId != 11)
                                    {
                                        if (sSortByFields.Length == 0)
                                        {
                                            sSortByFields = " LAST_EDITED_ON DESC";
                                        }
                                        // MakeDistinct gets 0 here because the distinct query is
                                        // only the inner source of the numbered wrapper. The final
                                        // MakeOrder then applies the same sort fields to the page.
                                        sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                            + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                    }
                                    else
                                    {
                                        if (sSortByFields.Length == 0)
                                        {
                                            sSortByFields = " SEND_ON DESC";
                                        }
                                        sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,OBJECT_ID) AS ROWNUM,* FROM ("
                                            + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                    }
                                }
                                else if (iSysCriteriaId != 11)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    // Without paging, MakeDistinct receives iRowCount rather than
                                    // 0, and MakeOrder then orders the result by the sort fields.
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " SEND_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else
                            {
                                // With filter fields, the list is first passed through
                                // oWBS.GetTaskDelayFields, and the list it returns is what
                                // FilterFields applies below.
                                sFilterFields = oWBS.GetTaskDelayFields(sFilterFields);
                                if (iPageNo > 0)
                                {
                                    if (iSysCriteriaId != 11)
                                    {
                                        // A default sort column that the caller did not request is
                                        // appended to the field list. The ORDER BY of the numbered
                                        // wrapper refers to it, and a narrowed inner query without
                                        // that column could not be sorted by it.
                                        if (sSortByFields.Length == 0)
                                        {
                                            sSortByFields = " LAST_EDITED_ON DESC";
                                            if (!arrFilterFields1.Contains("LAST_EDITED_ON"))
                                            {
                                                sFilterFields += ",LAST_EDITED_ON";
                                            }
                                        }
                                        // Requested characteristic columns are not taken from the
                                        // base query. Rows are staged with the non-characteristic
                                        // fields only, then joined to CUSTOM_DOC_CHAR_DETAILS on
                                        // ITEM_ID and paged. Because sFilterFields is reset to
                                        // sNonCharIDs here, LAST_EDITED_ON is appended again when
                                        // it is the default sort column.
                                        if (sCharIDs.Length > 0)
                                        {
                                            sFilterFields = sNonCharIDs;
                                            if (sSortByFields == " LAST_EDITED_ON DESC" && !arrFilterFields1.Contains("LAST_EDITED_ON"))
                                                sFilterFields += ",LAST_EDITED_ON";
                                            // The batch drops the old temp table, copies the
                                            // narrowed distinct rows into it, and then pages over
                                            // the join of that table with the characteristic
                                            // details. The three statements are joined by
                                            // semicolons into one queued query.
                                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                                + "SELECT " + sCharsColumns + " FROM " + sJoin + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                        }
                                        else
                                        {
                                            // Same staging without characteristic columns: the
                                            // numbered wrapper reads every column of the temp
                                            // table.
                                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                        }
                                        // Makes the count step count and drop the temp table
                                        // instead of running the count SQL.
                                        bDroppingRequired = true;
                                    }
                                    else
                                    {
                                        // For system criteria 11 the default sort column is
                                        // SEND_ON, appended to the field list when the caller did
                                        // not request it.
                                        if (sSortByFields.Length == 0)
                                        {
                                            sSortByFields = " SEND_ON DESC";
                                            if (!arrFilterFields1.Contains("SEND_ON"))
                                            {
                                                sFilterFields += ",SEND_ON";
                                            }
                                        }
                                        if (sCharIDs.Length > 0)
                                        {
                                            sFilterFields = sNonCharIDs;
                                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                                + "SELECT " + sCharsColumns + " FROM " + sJoin + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                        }
                                        else
                                        {
                                            // Paging over staged rows for system criteria 11
                                            // orders tied rows by OBJECT_ID, matching the
                                            // unfiltered branch for the same criteria.
                                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,OBJECT_ID) AS ROWNUM,* FROM ("
                                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                        }
                                        bDroppingRequired = true;
                                    }
                                }
                                else if (iSysCriteriaId != 11)
                                {
                                    // With filter fields but no paging, the query is narrowed,
                                    // made distinct with the row limit and ordered. No temp table
                                    // is used, so bDroppingRequired stays false.
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                        if (!arrFilterFields1.Contains("CREATED_ON"))
                                        {
                                            sFilterFields += ",CREATED_ON";
                                        }
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " SEND_ON DESC";
                                        if (!arrFilterFields1.Contains("SEND_ON"))
                                        {
                                            sFilterFields += ",SEND_ON";
                                        }
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            // bDroppingRequired is true only after a staging branch, and then the
                            // count comes from the staged table, which is dropped in the same
                            // batch. Otherwise the count SQL is made distinct with -1 and its
                            // select list is replaced by COUNT(1) TOTAL_COUNT.
                            if (bReturnTotalCount)
                            {
                                if (bDroppingRequired)
                                {
                                    sqlArray.Add(sTempCountAndDropSQL);
                                }
                                else
                                {
                                    sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                                }
                            }
                        }
                        else if (iObjectSubType == 1)
                        {
                            // Subtypes 1 to 4 share PersonalFolder SQL 74 and 75 and differ only
                            // in the pair of fixed values added after the view-mode arguments;
                            // here the pair is 4 and 1. None of subtypes 1 to 8 stage rows in the
                            // temp table.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            oStrings.Add(sCharsIDs);
                            oStrings.Add(iCustPfdId.ToString());
                            // Unlike subtypes 0 and -1, an empty rule becomes 1=0 here even when
                            // system criteria are set.
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            // The list for SQL 74 is the characteristic columns, folder id,
                            // predicate, folder id or -1, the fixed pair, the escaped origin SQL
                            // and, on the template path, the user id.
                            oStrings.Add("4");
                            oStrings.Add("1");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            // GetCustomPersonalFolderSQL gets an empty condition here, and the
                            // condition is appended only on the template path. On this subtype's
                            // system-criteria path the request's filter criteria therefore do not
                            // reach the query.
                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                // The user id is added only on the template path. SQL 75 then
                                // receives the same list without the column entry, with the
                                // criteria at index 1 escaped.
                                oStrings.Add(moBaton.iUserId.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 74, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 75, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            // Project security wraps both queries whenever it is on, system
                            // criteria or not. It uses Document SQL 46 when project-independent
                            // documents are shown and 45 when they are not; any other switch value
                            // leaves the queries unwrapped.
                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            // Grouping is built after the security wrapper, so it groups the
                            // wrapped query text.
                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // Every default sort in this subtype is CREATED_ON DESC, whether or
                            // not the result is paged.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                // Paging with filter fields narrows the query directly inside the
                                // numbered wrapper, without staging.
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            // The count is the plain count SQL made distinct, because nothing was
                            // staged.
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 2)
                        {
                            // Subtype 2 passes 6 and 2 as its fixed pair. Otherwise it follows
                            // subtype 1, including SQL 74 and 75 and the condition appended only
                            // on the template path.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            oStrings.Add(sCharsIDs);
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                // For view mode 0 with rule '(STATUS = 1)' and folder 42, the two
                                // arguments added here are '(STATUS = 1)' and '42'.
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            oStrings.Add("6");
                            oStrings.Add("2");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            if (iSysCriteriaId != -1)
                            {
                                // The list passed on the system-criteria path ends with the origin
                                // SQL; the user id is not added on this path.
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                oStrings.Add(moBaton.iUserId.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 74, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 75, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                // With filter fields and an empty sort, CREATED_ON is both the
                                // ROW_NUMBER sort and, when missing from the request, an extra
                                // selected column.
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            // Only GET_COUNT decides whether this subtype queues a count, so a
                            // call that pages without it receives PF_DETAILS alone.
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 3)
                        {
                            // Subtype 3 uses the fixed pair 1 and 3 with SQL 74 and 75.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            oStrings.Add(sCharsIDs);
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            oStrings.Add("1");
                            oStrings.Add("3");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            if (iSysCriteriaId != -1)
                            {
                                // The system-criteria result replaces both texts only on success;
                                // on failure the earlier values remain and still pass through the
                                // wrappers below.
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                oStrings.Add(moBaton.iUserId.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 74, oStrings);
                                oStrings.RemoveAt(0);
                                // After the column entry is removed, index 1 is the criteria, so
                                // this escape targets the rule. For view modes 1 and 3 that slot
                                // holds 1=0, which contains no quotes.
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 75, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // The unfiltered paged and unpaged branches differ only in wrapping:
                            // the paged one numbers rows over the sort fields plus ITEM_ID before
                            // MakePageWise.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                // With page size 20 and page 3, MakePageWise receives the numbered
                                // query together with 20 and 3, and MakeOrder then sorts that page
                                // by the same fields.
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            // The count is taken over the count SQL, not over the narrowed item
                            // query, so requested fields do not change the total.
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 4)
                        {
                            // Subtype 4 uses the fixed pair 0 and 4 with SQL 74 and 75.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            oStrings.Add(sCharsIDs);
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            oStrings.Add("0");
                            oStrings.Add("4");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                // The user id becomes the last argument of SQL 74, after the
                                // origin SQL. SQL 75 sees it one position earlier because the
                                // column entry is removed.
                                oStrings.Add(moBaton.iUserId.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 74, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 75, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            // When groups are requested, the grouped query is built here but
                            // queued only at the end, where it replaces the last queued query.
                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                // Unpaged with filter fields: the query is narrowed, made distinct
                                // with iRowCount and ordered, all as one queued query.
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 5)
                        {
                            // Subtypes 5 and 6 name each characteristic twice: once from
                            // CUSTOM_OBJECT_CHAR_DETAILS, and once from MAIN_DOC_COCD with a
                            // MAIN_DOC_ alias prefix, so the two sets of columns get distinct
                            // names.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            if (sCharsIDs.Length > 0)
                            {
                                if (sCharsIDs.StartsWith(","))
                                {
                                    // The leading comma is removed so that splitting yields no
                                    // empty name. This change to sCharsIDs lasts for the rest of
                                    // the call.
                                    sCharsIDs = sCharsIDs.TrimStart(',');
                                }
                                oStrings.Add("," + string.Join(",", sCharsIDs.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray()) + "," + string.Join(",", sCharsIDs.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                            }
                            else
                            {
                                oStrings.Add(sCharsIDs);
                            }
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            // Subtype 5 passes 11 and 5 as its fixed pair.
                            oStrings.Add("11");
                            oStrings.Add("5");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                // SQL 78 and 79 take no user id, unlike 74 and 75, so the list
                                // ends with the origin SQL.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 78, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 79, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            // The wrapper gets the whole query escaped, including the doubled
                            // characteristic columns, so their aliases reach the outer query as
                            // they are.
                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // Default sorts here are CREATED_ON DESC, and the ROW_NUMBER key is
                            // ITEM_ID, as in subtypes 1 to 4.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            // The count SQL built from SQL 79 is reduced to COUNT(1) TOTAL_COUNT
                            // after being made distinct with -1.
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 6)
                        {
                            // Subtype 6 builds the same doubled characteristic list as subtype 5
                            // and uses the same SQL 78 and 79. Only the fixed pair differs, 10 and
                            // 6.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            if (sCharsIDs.Length > 0)
                            {
                                if (sCharsIDs.StartsWith(","))
                                {
                                    sCharsIDs = sCharsIDs.TrimStart(',');
                                }
                                // Because sCharsIDs was stripped of its leading comma above, it
                                // must not be reused unchanged as a plain appended list later in
                                // the call.
                                oStrings.Add("," + string.Join(",", sCharsIDs.Split(',').Select(c => "CUSTOM_OBJECT_CHAR_DETAILS." + c).ToArray()) + "," + string.Join(",", sCharsIDs.Split(',').Select(c => "MAIN_DOC_COCD." + c + " MAIN_DOC_" + c).ToArray()));
                            }
                            else
                            {
                                oStrings.Add(sCharsIDs);
                            }
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            oStrings.Add("10");
                            oStrings.Add("6");
                            oStrings.Add(sOriginSql.Replace("'", sSQ));

                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                // No user id is added before SQL 78; the escape at index 1 again
                                // targets the criteria after the column entry is removed.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 78, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 79, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // Filter fields and paging follow the same four-way choice as subtype
                            // 5: filtered or not, paged or not.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 7)
                        {
                            // Subtype 7 adds the single fixed value 7 and no origin SQL, and uses
                            // PersonalFolder SQL 76 and 77.
                            oStrings = new List<string>();
                            sSelectTopCount = "1=0";
                            oStrings.Add(sCharsIDs);
                            oStrings.Add(iCustPfdId.ToString());
                            if (sCriteria.Length == 0)
                                sCriteria = sSelectTopCount;
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sCriteria);
                                oStrings.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add(iCustPfdId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                                oStrings.Add("-1");
                            }
                            // The list for SQL 76 is the characteristic columns, folder id,
                            // predicate, folder id or -1, and 7. SQL 77 receives it without the
                            // first entry.
                            oStrings.Add("7");

                            if (iSysCriteriaId != -1)
                            {
                                if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                                {
                                    if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                    if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                                }
                            }
                            else
                            {
                                // Without system criteria, the condition is appended to both texts
                                // after the escape of the criteria for the count.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 76, oStrings);
                                oStrings.RemoveAt(0);
                                oStrings[1] = oStrings[1].Replace("'", sSQ);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 77, oStrings);
                                sSQL = sSQL + sCondition;
                                sCountSQL = sCountSQL + sCondition;
                            }

                            // Project security wraps with Document SQL 46 or 45, as in subtypes 1
                            // to 6.
                            if (ENABLE_PROJ_SECURITY == 1)
                            {
                                oStrings = new List<string>();
                                oStrings1 = new List<string>();
                                oStrings.Add(sSQL.Replace("'", sSQ));
                                oStrings.Add(moBaton.msLoginName);
                                oStrings1.Add(sCountSQL.Replace("'", sSQ));
                                oStrings1.Add(moBaton.msLoginName);
                                if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                                }
                                else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                    sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                                }
                            }

                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // Sorting and paging match subtypes 1 to 6, with CREATED_ON as the
                            // default and ITEM_ID as the tie key.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " CREATED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                    if (!arrFilterFields1.Contains("CREATED_ON"))
                                    {
                                        sFilterFields += ",CREATED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        else if (iObjectSubType == 8)
                        {
                            // Subtype 8 has its own argument shape: the language-specific
                            // OBJECT_TYPE_DESC column name first, then a single predicate.
                            oStrings = new List<string>();
                            oStrings.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                            sSelectTopCount = "1=0";
                            // The stored rule is ignored here. Only view mode 0 receives 1=1;
                            // modes 1, 2 and 3 receive 1=0, and any other mode adds nothing.
                            sCriteria = "1=1";
                            if (iViewMode == 0)
                            {
                                oStrings.Add(sCriteria);
                            }
                            else if (iViewMode == 2)
                            {
                                oStrings.Add(sSelectTopCount);
                            }
                            else if (iViewMode == 1)
                            {
                                oStrings.Add(sSelectTopCount);
                            }
                            else if (iViewMode == 3)
                            {
                                oStrings.Add(sSelectTopCount);
                            }

                            // Logins other than ADMIN see only rows whose FID.DELETED_BY is their
                            // own user id. The comparison is exact, so a login spelled admin is
                            // treated as a different user.
                            if (moBaton.msLoginName != "ADMIN")
                            {
                                sCondition = sCondition + " AND " + " ( FID.DELETED_BY=" + moBaton.iUserId + " ) ";
                            }

                            // SQL 135 receives the column name and the predicate; SQL 136 receives
                            // only the predicate after the first entry is removed.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 135, oStrings);
                            oStrings.RemoveAt(0);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 136, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;

                            // This subtype has no system-criteria path and no project-security
                            // wrapper.
                            if (oGroupByFields != null && oGroupByFields.Count > 0)
                            {
                                sGroupByFieldsString = string.Join(",", oGroupByFields);
                                if (sFilterFields.Length > 0)
                                {
                                    sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                                else
                                {
                                    sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                        " GROUP BY " + sGroupByFieldsString;
                                }
                            }
                            // The default sort is DELETED_ON DESC in every branch of this subtype.
                            if (sFilterFields.Length == 0)
                            {
                                if (iPageNo > 0)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " DELETED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " DELETED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " DELETED_ON DESC";
                                    if (!arrFilterFields1.Contains("DELETED_ON"))
                                    {
                                        sFilterFields += ",DELETED_ON";
                                    }
                                }
                                // Paged with filter fields, the row numbers are ordered by the
                                // sort fields alone, without the ITEM_ID key that the other
                                // branches of this subtype add.
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " DELETED_ON DESC";
                                    if (!arrFilterFields1.Contains("DELETED_ON"))
                                    {
                                        sFilterFields += ",DELETED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            // The count covers SQL 136 plus the condition, including the
                            // DELETED_BY term added for users other than ADMIN.
                            if (bReturnTotalCount)
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        break;

                    // Object type 2 uses PersonalFolder SQL 45 and 46 and has no project-security
                    // wrapper. Its default sort in every branch is ITEM_ID DESC.
                    case 2:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        // System criteria receive the list as built above, and no condition is
                        // passed, so the request's filter criteria apply only on the template
                        // path.
                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // SQL 46 receives the list minus the column entry, with the criteria
                            // escaped at index 1.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 45, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 46, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // With no fields requested, paging uses ITEM_ID both as the default sort
                        // and as the tie key.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            // ITEM_ID is appended to the requested fields when it is the default
                            // sort, so the wrapper can order by it.
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 3 adds the login after the view-mode arguments. On the
                    // system-criteria path it passes sCondition to GetCustomPersonalFolderSQL.
                    case 3:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        // Object type 3 is also the type whose user tag is later filled with
                        // moBaton.sUserName rather than the login.
                        oStrings.Add(moBaton.msLoginName);

                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 47, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 48, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }
                        // Project security wraps with Document SQL 48 or 47, except for system
                        // criteria 15.
                        if (ENABLE_PROJ_SECURITY == 1 && iSysCriteriaId != 15)
                        {
                            oStrings = new List<string>();
                            oStrings1 = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 48, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 48, oStrings1);
                            }
                            else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 47, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 47, oStrings1);
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // All default sorts in this type are ITEM_ID DESC.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 4 uses PersonalFolder SQL 49 and 50 and project-security
                    // Document SQL 50 or 49.
                    case 4:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }

                        // No condition is passed to GetCustomPersonalFolderSQL here, and the
                        // condition is appended only on the template path.
                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 49, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 50, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }
                        // The wrappers receive the escaped query and the login;
                        // SHOW_PROJ_INDEPENDENT_DOCS 1 selects Document SQL 50 and 0 selects 49.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings1 = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 50, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 50, oStrings1);
                            }
                            else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 49, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 49, oStrings1);
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Field filtering and paging follow the same four branches as object type
                        // 3, with ITEM_ID as the default sort.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 5 uses PersonalFolder SQL 51 and 52.
                    case 5:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }

                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // SQL 52 receives the same list without the column entry, criteria
                            // escaped.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 51, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 52, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }
                        // Project security wraps both queries with Document SQL 51 whatever
                        // SHOW_PROJ_INDEPENDENT_DOCS holds.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1 = new List<string>();
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 51, oStrings);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 51, oStrings1);
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 6 uses PersonalFolder SQL 53 and 54.
                    case 6:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }

                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 53, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 54, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }
                        // Project security always uses Document SQL 52 for this type, regardless
                        // of the independent-documents switch.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1 = new List<string>();
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 52, oStrings);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 52, oStrings1);
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 1 reads WBS_LEVEL_DISPLAY_STYLE without checking the return
                    // code. Style 1 selects WBS SQL 357, and any other value, including the 0 left
                    // by a failed read, selects 356; both are built with the alias prefix 'WD.'.
                    case 1:
                        oDBManager.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref cmWBSLevelDspStyle, null);
                        oStrings = new List<string>();
                        oStrings.Add("WD.");
                        switch (cmWBSLevelDspStyle)
                        {
                            case 0: msWBSLevelFields = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 356, oStrings); break;
                            case 1: msWBSLevelFields = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 357, oStrings); break;
                            default: msWBSLevelFields = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 356, oStrings); break;
                        }

                        // The column entry carries both the characteristic and the area-level
                        // columns. View modes add only one predicate here, without a folder id, so
                        // the list so far is columns, folder id and predicate.
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs + msFields);
                        oStrings.Add(iCustPfdId.ToString());
                        // As in object type 0, an empty rule becomes 1=0 without system criteria
                        // and 1=1 with them.
                        if (sCriteria.Length == 0 && iSysCriteriaId == -1) sCriteria = sSelectTopCount;
                        else if (sCriteria.Length == 0 && iSysCriteriaId != -1) sCriteria = "1=1";
                        if (iViewMode == 0) oStrings.Add(sCriteria);
                        else if (iViewMode == 2) oStrings.Add(sCriteria);
                        else if (iViewMode == 1) oStrings.Add(sSelectTopCount);
                        else if (iViewMode == 3) oStrings.Add(sSelectTopCount);

                        // On the system-criteria path, an empty slot and the login complete the
                        // list, and sCondition goes into GetCustomPersonalFolderSQL. The condition
                        // is also appended below, after the if.
                        if (iSysCriteriaId != -1)
                        {
                            oStrings.Add("");
                            oStrings.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // Subtype 1 fills slot 3 with PersonalFolder SQL 90, and other
                            // subtypes leave it empty. The login and the escaped WBS level columns
                            // follow, giving six arguments for SQL 57.
                            if (iObjectSubType == 1)
                                oStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 90));
                            else
                                oStrings.Add("");
                            oStrings.Add(moBaton.msLoginName);
                            oStrings.Add(msWBSLevelFields.Replace("'", sSQ));
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 57, oStrings);
                            // The copy is taken before RemoveAt, so it keeps the column entry and
                            // the child query can reuse all six arguments.
                            oChildSQLParams = new List<string>(oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            // SQL 58 receives five arguments: folder id, escaped predicate, slot
                            // 3, login and WBS level columns.
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 58, oStrings);
                        }
                        // Both paths get the condition appended here, so the system-criteria path
                        // receives it twice: once as an argument and once in the text.
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        // For view modes 0 and 1 without system criteria, a child-item query is
                        // added with UNION ALL. Slot 2, the predicate, is replaced by
                        // PersonalFolder SQL 134 built on WD.TASK_ID, SQL 57 is built again with
                        // the condition, and the count is extended the same way with SQL 58. Both
                        // parts of each union must return the same columns.
                        if (iSysCriteriaId == -1)
                        {
                            if (iViewMode == 0 || iViewMode == 1)
                            {
                                oChildStrings = new List<string>();
                                oChildStrings.Add("WD.TASK_ID");
                                sFilterChildSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 134, oChildStrings);
                                // Index 2 is the predicate slot because the list starts with the
                                // columns and the folder id.
                                oChildSQLParams[2] = sFilterChildSQL;
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 57, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sSQL = sSQL + sUnionAll + sCountChildsSQL;
                                // Removing the column entry moves the child filter from index 2 to
                                // index 1, matching the layout SQL 58 expects.
                                oChildSQLParams.RemoveAt(0);
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 58, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sCountSQL = sCountSQL + sUnionAll + sCountChildsSQL;
                            }
                        }

                        // Project security uses Document SQL 54 for both queries, skipped for
                        // system criteria 10 and 12. The independent-documents switch is not
                        // consulted for this type.
                        if (ENABLE_PROJ_SECURITY == 1 && iSysCriteriaId != 10 && iSysCriteriaId != 12)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1 = new List<string>();
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 54, oStrings);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 54, oStrings1);
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                // For system criteria 12, 'OBJECT_ID AS ITEM_ID' is added to the
                                // filter fields unless already present, so COUNT(ITEM_ID) has a
                                // column to count.
                                if (iSysCriteriaId == 12 && !sFilterFields.Contains("OBJECT_ID AS ITEM_ID"))
                                {
                                    sFilterFields += ",OBJECT_ID AS ITEM_ID";
                                }
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") +
                                    ")G GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") +
                                    ")G GROUP BY " + sGroupByFieldsString;
                            }
                        }

                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                // System criteria 12 defaults to SEND_ON and breaks ties on
                                // OBJECT_ID; other criteria default to LAST_EDITED_ON and break
                                // ties on ITEM_ID.
                                if (iSysCriteriaId != 12)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " LAST_EDITED_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " SEND_ON DESC";
                                    }
                                    sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,OBJECT_ID) AS ROWNUM,* FROM ("
                                        + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                }
                            }
                            else if (iSysCriteriaId != 12)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " LAST_EDITED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " SEND_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else
                        {
                            // As in object type 0, requested fields go through GetTaskDelayFields
                            // before FilterFields uses them.
                            sFilterFields = oWBS.GetTaskDelayFields(sFilterFields);
                            if (iPageNo > 0)
                            {
                                if (iSysCriteriaId != 12)
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = " LAST_EDITED_ON DESC";
                                        if (!arrFilterFields1.Contains("LAST_EDITED_ON"))
                                        {
                                            sFilterFields += ",LAST_EDITED_ON";
                                        }
                                    }
                                    // Filtered paging stages the distinct rows in the temp table,
                                    // dropping any old copy first, and pages over the table. The
                                    // count then reads and drops that table.
                                    sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                        + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                        + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                    bDroppingRequired = true;
                                }
                                else
                                {
                                    if (sSortByFields.Length == 0)
                                    {
                                        sSortByFields = "SEND_ON DESC";
                                        if (!arrFilterFields1.Contains("SEND_ON"))
                                        {
                                            sFilterFields += ",SEND_ON";
                                        }
                                    }
                                    sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                        + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,OBJECT_ID) AS ROWNUM,* FROM ("
                                        + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                    bDroppingRequired = true;
                                }
                            }
                            else if (iSysCriteriaId != 12)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " LAST_EDITED_ON DESC";
                                    if (!arrFilterFields1.Contains("LAST_EDITED_ON"))
                                    {
                                        sFilterFields += ",LAST_EDITED_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " SEND_ON DESC";
                                    if (!arrFilterFields1.Contains("SEND_ON"))
                                    {
                                        sFilterFields += ",SEND_ON";
                                    }
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        // The count comes from the temp table when rows were staged, otherwise
                        // from the distinct count SQL.
                        if (bReturnTotalCount)
                        {
                            if (bDroppingRequired)
                            {
                                sqlArray.Add(sTempCountAndDropSQL);
                            }
                            else
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        break;

                    // Object type 13 wraps a non-empty rule in another pair of parentheses, so
                    // '(A)' becomes '((A))', which SQL evaluates the same way.
                    case 13:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length > 0)
                        {
                            sCriteria = "(" + sCriteria + ")";
                        }
                        if (sCriteria.Length == 0 && iSysCriteriaId == -1)
                            sCriteria = sSelectTopCount;
                        else if (sCriteria.Length == 0 && iSysCriteriaId != -1)
                            sCriteria = "1=1";
                        if (iViewMode == 0) oStrings.Add(sCriteria);
                        else if (iViewMode == 2) oStrings.Add(sCriteria);
                        else if (iViewMode == 1) oStrings.Add(sSelectTopCount);
                        else if (iViewMode == 3) oStrings.Add(sSelectTopCount);

                        if (iSysCriteriaId != -1)
                        {
                            // For system criteria, the area-level columns are placed right after
                            // the characteristic list: the column entry, equal to sCharsIDs,
                            // becomes sCharsIDs plus msFields, or msFields alone when there is no
                            // characteristic list. Two empty slots follow.
                            if (!string.IsNullOrEmpty(sCharsIDs))
                            {
                                oStrings[0] = oStrings[0].Replace(sCharsIDs, sCharsIDs + msFields);
                            }
                            else
                            {
                                oStrings[0] = msFields;
                            }
                            oStrings.Add("");
                            oStrings.Add("");
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // Without system criteria, the transmittal access query from oUtility
                            // becomes the fourth argument. If it cannot be built, the method
                            // returns null.
                            if ((int)oUtility.GetTransmittalAccessQuery((int)CEnumerator.Objects.PersonalFolder, ref transmittalAccessQuery) == (int)CEnumerator.ReturnCode.NC_FAILURE)
                                return oDataResponse;
                            oStrings.Add(transmittalAccessQuery);
                            // The copy keeps the column entry and the access query, so the child
                            // part applies the same access rule.
                            oChildSQLParams = new List<string>(oStrings);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 59, oStrings);

                            // The CHAR_ID row count is read once and used to remove FORCESCAN from
                            // both the item and the count query when it is below 300.
                            int chars_table_count = oDBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null);
                            if (chars_table_count < 300)
                            {
                                sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                            }

                            // SQL 60 receives folder id, escaped predicate and access query.
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 60, oStrings);

                            if (chars_table_count < 300)
                            {
                                sCountSQL = sCountSQL.Replace("WITH (FORCESCAN)", "");
                            }
                        }
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        // The child part for view modes 0 and 1 uses PersonalFolder SQL 134 built
                        // on TM.TRANS_ID in the predicate slot, and is joined with UNION ALL to
                        // both queries.
                        if (iSysCriteriaId == -1)
                        {
                            if (iViewMode == 0 || iViewMode == 1)
                            {
                                oChildStrings = new List<string>();
                                oChildStrings.Add("TM.TRANS_ID");
                                sFilterChildSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 134, oChildStrings);
                                oChildSQLParams[2] = sFilterChildSQL;
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 59, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sSQL = sSQL + sUnionAll + sCountChildsSQL;
                                oChildSQLParams.RemoveAt(0);
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 60, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sCountSQL = sCountSQL + sUnionAll + sCountChildsSQL;
                            }
                        }

                        // Project security uses Document SQL 61 when independent documents are
                        // shown and 55 when they are not.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1 = new List<string>();
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 61, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 61, oStrings1);
                            }
                            else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 55, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 55, oStrings1);
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Paging defaults to LAST_EDITED_ON, and the unpaged list defaults to
                        // ITEM_ID DESC, so the two views of one folder sort differently.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " LAST_EDITED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " LAST_EDITED_ON DESC";
                                if (!arrFilterFields1.Contains("LAST_EDITED_ON"))
                                {
                                    sFilterFields += ",LAST_EDITED_ON";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 16 has no column entry: the list starts with the folder id, so
                    // index 1 already holds the criteria.
                    case 16:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // The user id is added only on the template path, and PersonalFolder
                            // SQL 62 receives the same list, user id included, because nothing is
                            // removed.
                            oStrings.Add(moBaton.iUserId.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 61, oStrings);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 62, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Default sorts here are ITEM_ID DESC throughout.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 8 uses PersonalFolder SQL 55 and 56 and has no project-security
                    // wrapper.
                    case 8:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // SQL 56 gets the list without the column entry, criteria escaped.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 55, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 56, oStrings);
                            sSQL = sSQL + sCondition;
                            sCountSQL = sCountSQL + sCondition;
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 39 passes the login where most types pass the folder id, in view
                    // modes 0, 1 and 2. View mode 3 passes -1.
                    case 39:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0 && iSysCriteriaId == -1)
                            sCriteria = sSelectTopCount;
                        else if (sCriteria.Length == 0 && iSysCriteriaId != -1)
                            sCriteria = "1=1";
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        if (iSysCriteriaId != -1)
                        {
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // The template path adds the language-specific DESCRIPTION column name
                            // as the last argument before PersonalFolder SQL 91 and 92.
                            oStrings.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 91, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 92, oStrings);
                        }
                        // The condition is appended after either path, so system-criteria folders
                        // of this type also get it.
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        // Project security uses Document SQL 402 when independent documents are
                        // shown and 401 when they are not.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1 = new List<string>();
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 402, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 402, oStrings1);
                            }
                            else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 401, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 401, oStrings1);
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Paging defaults to CREATED_ON, and the unpaged list defaults to ITEM_ID
                        // DESC.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " CREATED_ON DESC";
                                if (!arrFilterFields1.Contains("CREATED_ON"))
                                {
                                    sFilterFields += ",CREATED_ON";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 24 passes no folder id after the column entry; the predicate
                    // pair follows directly.
                    case 24:
                        oStrings = new List<string>();
                        oStrings.Add(sCharsIDs + msFields);
                        // The fallback predicate is 1=1 when a positive system criteria id is set
                        // and 1=0 otherwise, so view modes 1 and 3 pass 1=1 for system-criteria
                        // folders.
                        if (iSysCriteriaId > 0)
                        {
                            sSelectTopCount = "1=1";
                        }
                        else
                        {
                            sSelectTopCount = "1=0";
                        }
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            oStrings.Add(sCriteria);
                            oStrings.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add(iCustPfdId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            oStrings.Add(sSelectTopCount);
                            oStrings.Add("-1");
                        }
                        // Both paths add the login before building the SQL, so
                        // GetCustomPersonalFolderSQL and PersonalFolder SQL 99 see the same list.
                        if (iSysCriteriaId != -1)
                        {
                            oStrings.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, "") == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            oStrings.Add(moBaton.msLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 99, oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 100, oStrings);
                        }
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Every branch of this type stages its rows in the temp table and pages
                        // over it, even without filter fields or paging. bDroppingRequired is
                        // therefore always set, and the count-and-drop query is queued regardless
                        // of GET_COUNT.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " DATE_SENT DESC";
                                }
                                // The two branches without filter fields call FilterFields with
                                // the empty field list and add no leading drop statement.
                                sqlArray.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                    + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                bDroppingRequired = true;
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                    + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                    + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                                bDroppingRequired = true;
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                // DATE_SENT and ITEM_ID are both appended when missing, because
                                // the numbering sorts by DATE_SENT and breaks ties on ITEM_ID.
                                sSortByFields = " DATE_SENT DESC";
                                if (!arrFilterFields1.Contains("DATE_SENT"))
                                {
                                    sFilterFields += ",DATE_SENT";
                                }
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            bDroppingRequired = true;
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                // The default sort here is ITEM_ID DESC, yet DATE_SENT is also
                                // appended when missing.
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                                if (!arrFilterFields1.Contains("DATE_SENT"))
                                {
                                    sFilterFields += ",DATE_SENT";
                                }
                            }
                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            bDroppingRequired = true;
                        }
                        // This type queues the count without checking bReturnTotalCount.
                        if (bDroppingRequired)
                        {
                            sqlArray.Add(sTempCountAndDropSQL);
                        }
                        else
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;

                    // Object type 21 follows the object type 1 pattern: a combined column entry,
                    // one predicate per view mode, and a UNION ALL child part for view modes 0 and
                    // 1.
                    case 21:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs + msFields);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0) oStrings.Add(sCriteria);
                        else if (iViewMode == 2) oStrings.Add(sCriteria);
                        else if (iViewMode == 1) oStrings.Add(sSelectTopCount);
                        else if (iViewMode == 3) oStrings.Add(sSelectTopCount);

                        // On the system-criteria path, two empty slots and then the login complete
                        // the list. The condition is passed in and appended again below.
                        if (iSysCriteriaId != -1)
                        {
                            oStrings.Add("");
                            oStrings.Add("");
                            oStrings.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // The template path adds the login and uses PersonalFolder SQL 112 and
                            // 113.
                            oStrings.Add(moBaton.msLoginName);
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 112, oStrings);
                            oChildSQLParams = new List<string>(oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 113, oStrings);
                        }
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        // The child part puts PersonalFolder SQL 134 built on MH.MEETING_ID into
                        // the predicate slot.
                        if (iSysCriteriaId == -1)
                        {
                            if (iViewMode == 0 || iViewMode == 1)
                            {
                                oChildStrings = new List<string>();
                                oChildStrings.Add("MH.MEETING_ID");
                                sFilterChildSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 134, oChildStrings);
                                oChildSQLParams[2] = sFilterChildSQL;
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 112, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sSQL = sSQL + sUnionAll + sCountChildsSQL;
                                oChildSQLParams.RemoveAt(0);
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 113, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sCountSQL = sCountSQL + sUnionAll + sCountChildsSQL;
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        // Paging defaults to CREATED_ON; the unpaged list defaults to ITEM_ID
                        // DESC.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " CREATED_ON DESC";
                                if (!arrFilterFields1.Contains("CREATED_ON"))
                                {
                                    sFilterFields += ",CREATED_ON";
                                }
                            }
                            // Only filtered paging stages rows in the temp table, and the count
                            // then comes from it.
                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            bDroppingRequired = true;
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            if (bDroppingRequired)
                            {
                                sqlArray.Add(sTempCountAndDropSQL);
                            }
                            else
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        break;

                    // Object type 73 mirrors object type 21 with PersonalFolder SQL 118 and 119
                    // and child key RA.RISK_ACTION_ID.
                    case 73:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs + msFields);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0)
                            sCriteria = sSelectTopCount;
                        if (iViewMode == 0) oStrings.Add(sCriteria);
                        else if (iViewMode == 2) oStrings.Add(sCriteria);
                        else if (iViewMode == 1) oStrings.Add(sSelectTopCount);
                        else if (iViewMode == 3) oStrings.Add(sSelectTopCount);

                        // The system-criteria path adds one empty slot and the login, and passes
                        // the condition in.
                        if (iSysCriteriaId != -1)
                        {
                            oStrings.Add("");
                            oStrings.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // The template path adds nothing after the predicate, so SQL 118
                            // receives three arguments and SQL 119 two.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 118, oStrings);
                            oChildSQLParams = new List<string>(oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 119, oStrings);
                        }
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        // The child filter replaces the predicate at index 2 of the copied list
                        // before SQL 118 is built again.
                        if (iSysCriteriaId == -1)
                        {
                            if (iViewMode == 0 || iViewMode == 1)
                            {
                                oChildStrings = new List<string>();
                                oChildStrings.Add("RA.RISK_ACTION_ID");
                                sFilterChildSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 134, oChildStrings);
                                oChildSQLParams[2] = sFilterChildSQL;
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 118, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sSQL = sSQL + sUnionAll + sCountChildsSQL;
                                oChildSQLParams.RemoveAt(0);
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 119, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sCountSQL = sCountSQL + sUnionAll + sCountChildsSQL;
                            }
                        }

                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            if (sFilterFields.Length > 0)
                            {
                                sGroupedResult = "SELECT  " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                            else
                            {
                                sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                    " GROUP BY " + sGroupByFieldsString;
                            }
                        }
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " CREATED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " CREATED_ON DESC";
                                if (!arrFilterFields1.Contains("CREATED_ON"))
                                {
                                    sFilterFields += ",CREATED_ON";
                                }
                            }
                            // Filtered paging stages rows and sets the flag that turns the count
                            // into count-and-drop.
                            sqlArray.Add(sTransDetailsDroppingCode + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, sIntoTempTable)
                                + ";" + CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + " ,ITEM_ID) AS ROWNUM,* FROM ("
                                + sSelectFromTempTable + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            bDroppingRequired = true;
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            if (bDroppingRequired)
                            {
                                sqlArray.Add(sTempCountAndDropSQL);
                            }
                            else
                            {
                                sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                            }
                        }
                        break;

                    // Object type 19 uses PersonalFolder SQL 124 and 125 on its template path,
                    // with the origin restriction as the fourth argument.
                    case 19:
                        oStrings = new List<string>();
                        sSelectTopCount = "1=0";
                        oStrings.Add(sCharsIDs + msFields);
                        oStrings.Add(iCustPfdId.ToString());
                        if (sCriteria.Length == 0 && iSysCriteriaId == -1)
                            sCriteria = sSelectTopCount;
                        else if (sCriteria.Length == 0 && iSysCriteriaId != -1)
                            sCriteria = "1=1";
                        if (iViewMode == 0) oStrings.Add(sCriteria);
                        else if (iViewMode == 2) oStrings.Add(sCriteria);
                        else if (iViewMode == 1) oStrings.Add(sSelectTopCount);
                        else if (iViewMode == 3) oStrings.Add(sSelectTopCount);

                        if (iSysCriteriaId != -1)
                        {
                            oStrings.Add("");
                            oStrings.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iSysCriteriaId, sRowCountSql, oStrings, ref oSQLs, sCondition) == CEnumerator.ReturnCode.NC_SUCCESS)
                            {
                                if (oSQLs.Count > 0) sSQL = oSQLs[0];
                                if (oSQLs.Count > 1) sCountSQL = oSQLs[1];
                            }
                        }
                        else
                        {
                            // Origin 3 passes an empty restriction; any other origin passes
                            // GetUserOrigin's restriction text.
                            if (iOrigin == 3)
                            {
                                oStrings.Add("");
                            }
                            else
                            {
                                oStrings.Add(sOriginRestriction);
                            }
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 124, oStrings);
                            // The copy includes the restriction, so the child part on
                            // DOC_INFO.IDOC_ID is restricted the same way.
                            oChildSQLParams = new List<string>(oStrings);
                            oStrings.RemoveAt(0);
                            oStrings[1] = oStrings[1].Replace("'", sSQ);
                            sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 125, oStrings);
                        }
                        sSQL = sSQL + sCondition;
                        sCountSQL = sCountSQL + sCondition;

                        if (iSysCriteriaId == -1)
                        {
                            if (iViewMode == 0 || iViewMode == 1)
                            {
                                oChildStrings = new List<string>();
                                oChildStrings.Add("DOC_INFO.IDOC_ID");
                                sFilterChildSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 134, oChildStrings);
                                oChildSQLParams[2] = sFilterChildSQL;
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 124, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sSQL = sSQL + sUnionAll + sCountChildsSQL;
                                oChildSQLParams.RemoveAt(0);
                                sCountChildsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PersonalFolder, 125, oChildSQLParams);
                                sCountChildsSQL = sCountChildsSQL + sCondition;
                                sCountSQL = sCountSQL + sUnionAll + sCountChildsSQL;
                            }
                        }

                        // Project security uses Document SQL 46 or 45, the same wrappers as object
                        // type 0 subtypes 1 to 7.
                        if (ENABLE_PROJ_SECURITY == 1)
                        {
                            oStrings = new List<string>();
                            oStrings1 = new List<string>();
                            oStrings.Add(sSQL.Replace("'", sSQ));
                            oStrings.Add(moBaton.msLoginName);
                            oStrings1.Add(sCountSQL.Replace("'", sSQ));
                            oStrings1.Add(moBaton.msLoginName);
                            if (SHOW_PROJ_INDEPENDENT_DOCS == 1)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46, oStrings1);
                            }
                            else if (SHOW_PROJ_INDEPENDENT_DOCS == 0)
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings);
                                sCountSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, 45, oStrings1);
                            }
                        }

                        // Grouping here always uses the unfiltered query, even when filter fields
                        // are set.
                        if (oGroupByFields != null && oGroupByFields.Count > 0)
                        {
                            sGroupByFieldsString = string.Join(",", oGroupByFields);
                            sGroupedResult = "SELECT " + sGroupByFieldsString + " ,COUNT(ITEM_ID) AS GROUPED_COUNT FROM (" + CSQLManager.MakeDistinct(sSQL, 0, "") + ")G" +
                                " GROUP BY " + sGroupByFieldsString;
                        }
                        // Paging defaults to LAST_EDITED_ON; the unpaged list defaults to ITEM_ID
                        // DESC.
                        if (sFilterFields.Length == 0)
                        {
                            if (iPageNo > 0)
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " LAST_EDITED_ON DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                    + CSQLManager.MakeDistinct(sSQL, 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                            else
                            {
                                if (sSortByFields.Length == 0)
                                {
                                    sSortByFields = " ITEM_ID DESC";
                                }
                                sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(sSQL, iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                            }
                        }
                        else if (iPageNo > 0)
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " LAST_EDITED_ON DESC";
                                if (!arrFilterFields1.Contains("LAST_EDITED_ON"))
                                {
                                    sFilterFields += ",LAST_EDITED_ON";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY " + sSortByFields + ",ITEM_ID) AS ROWNUM,* FROM ("
                                + CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), 0, "") + ") ROW_NUM", iRowCount, iPageNo), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        else
                        {
                            if (sSortByFields.Length == 0)
                            {
                                sSortByFields = " ITEM_ID DESC";
                                if (!arrFilterFields1.Contains("ITEM_ID"))
                                {
                                    sFilterFields += ",ITEM_ID";
                                }
                            }
                            sqlArray.Add(CSQLManager.MakeOrder(CSQLManager.MakeDistinct(CSQLManager.FilterFields(sSQL, sFilterFields), iRowCount, ""), sSortByFields, CEnumerator.DBManager.OrderBy.ASC));
                        }
                        if (bReturnTotalCount)
                        {
                            sqlArray.Add(CSQLManager.FilterFields(CSQLManager.MakeDistinct(sCountSQL, -1, ""), "COUNT(1) TOTAL_COUNT"));
                        }
                        break;
                }

                // Tags are replaced only after every wrapper has been applied, so tags brought in
                // by any SQL text, including the security wrappers, are covered.
                if (sqlArray.Count > 0)
                {
                    for (int iLoop = 0; iLoop <= sqlArray.Count - 1; iLoop++)
                    {
                        // Object type 3 substitutes moBaton.sUserName for the user tag; all other
                        // types use the login name.
                        if (iObjectType == 3)
                        {
                            sqlArray[iLoop] = sqlArray[iLoop].Replace(sUserTag, moBaton.sUserName);
                        }
                        else
                        {
                            sqlArray[iLoop] = sqlArray[iLoop].Replace(sUserTag, moBaton.msLoginName);
                        }
                        // Each queued query gets the date computed once at the start, so data and
                        // count agree even across midnight.
                        sqlArray[iLoop] = sqlArray[iLoop].Replace(sTodayDateTag, sTodayDate);
                    }

                    // With grouping, the last queued query is removed and the grouped query, after
                    // the same tag substitution, is added in its place, so PF_COUNT returns one
                    // row per group.
                    if (oGroupByFields != null && oGroupByFields.Count > 0 && sGroupedResult.Length > 0)
                    {
                        sqlArray.RemoveAt(sqlArray.Count - 1);
                        if (iObjectType == 3)
                        {
                            sGroupedResult = sGroupedResult.Replace(sUserTag, moBaton.sUserName);
                        }
                        else
                        {
                            sGroupedResult = sGroupedResult.Replace(sUserTag, moBaton.msLoginName);
                        }
                        sGroupedResult = sGroupedResult.Replace(sTodayDateTag, sTodayDate);
                        sqlArray.Add(sGroupedResult);
                    }
                    // Only the first two queued queries run: index 0 as PF_DETAILS and index 1,
                    // when present, as PF_COUNT, both through one GetData call.
                    oDataResponse = new DataResponse();
                    oSqlKeyValueMapping = new Dictionary<string, string>();
                    oSqlKeyValueMapping.Add("PF_DETAILS", sqlArray[0]);
                    if (sqlArray.Count > 1)
                        oSqlKeyValueMapping.Add("PF_COUNT", sqlArray[1]);
                    oDataResponse = oDBManager.GetData(oSqlKeyValueMapping, false, null);

                    // The extra table is added whenever PF_COUNT came back; without grouping its
                    // total stays 0.
                    if (oDataResponse.DataList != null && oDataResponse.DataList.Count > 0 && oDataResponse.DataList.ContainsKey("PF_COUNT"))
                    {
                        List<List<BaseDataType>> dataRecords = oDataResponse.DataList["PF_COUNT"];
                        int iTotalGroupedCount = 0;
                        // With groups A of 3 rows and B of 5 rows, the GROUPED_COUNT fields add up
                        // to 8, the total across all groups.
                        if (oGroupByFields != null && oGroupByFields.Count > 0 && sGroupedResult.Length > 0)
                        {
                            for (int rec = 0; rec < dataRecords.Count(); rec++)
                            {
                                for (int field = 0; field < dataRecords[rec].Count(); field++)
                                {
                                    if (dataRecords[rec][field].FieldName == "GROUPED_COUNT")
                                    {
                                        iTotalGroupedCount += dataRecords[rec][field].Value;
                                    }
                                }
                            }
                        }
                        // The total is built as a one-row DataSet and converted by oUtility so
                        // that it has the same record shape as the other response lists, then
                        // added under PF_TOTAL_GROUPED_COUNT.
                        DataTable dtGroupedCount = new DataTable("PF_TOTAL_GROUPED_COUNT");
                        DataColumn dcTotalGroupedCount = new DataColumn("TOTAL_GROUPED_COUNT", typeof(int));
                        dtGroupedCount.Columns.Add(dcTotalGroupedCount);
                        DataRow drTotalGroupedCount = dtGroupedCount.NewRow();
                        drTotalGroupedCount["TOTAL_GROUPED_COUNT"] = iTotalGroupedCount;
                        dtGroupedCount.Rows.Add(drTotalGroupedCount);
                        DataSet dsGroupedTotalCount = new DataSet();
                        dsGroupedTotalCount.Tables.Add(dtGroupedCount);
                        DataResponse oGroupedCountDataResponse = new DataResponse();
                        oGroupedCountDataResponse = oUtility.ConvertDataSetToDataResponse(dsGroupedTotalCount);
                        oDataResponse.DataList.Add("PF_TOTAL_GROUPED_COUNT", oGroupedCountDataResponse.DataList["PF_TOTAL_GROUPED_COUNT"]);
                    }
                    // Set only after the queries have run; early returns and exceptions leave the
                    // status unchanged.
                    moBaton.Messages.ProcessStatus = 1;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the ArgumentException for bad filter names and the
                // NucleusException from the configuration read, is reported as PersonalFolder
                // message 1 with the exception text. The method then returns whatever
                // oDataResponse held, which is null if execution had not started.
                oErr = new List<string>();
                oErr.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PersonalFolder, 1, oErr, 1), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NC_FAILURE, null);
            }
            finally
            {
                // Exit diagnosis runs on every path, including the early returns inside the try
                // block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oPersonalFolderDetailsDS = null;
                oCharsIDDS = null;
                oDBManager = null;
                oErr = null;
                sqlArray = null;
                oStrings = null;
                oSQLs = null;
                oStrings1 = null;
                oOriginDataDS = null;
                oTools = null;
                oUtility = null;
                oWBS = null;
            }
            // Null for every early exit and for object types or subtypes that queued nothing;
            // otherwise the executed response with any grouped total added.
            return oDataResponse;
        }

        /// <summary>
        /// Accepts a trimmed name that starts with a letter or underscore and continues with
        /// letters, digits, underscores or dots. With bAllowDirection, one trailing ASC or DESC
        /// after whitespace is also allowed, matched case-insensitively. 'doc.TITLE desc' passes
        /// only when direction is allowed, while '1COL', 'A-B', an empty string and null all fail.
        /// </summary>
        private static bool IsPlainSqlField(string sField, bool bAllowDirection)
        {
            if (sField == null)
                return false;
            string sPattern = bAllowDirection ? @"^[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?$" : @"^[A-Za-z_][A-Za-z0-9_.]*$";
            // Trimming first lets ' TITLE' pass, while callers keep the untrimmed text they
            // tested.
            return Regex.IsMatch(sField.Trim(), sPattern, RegexOptions.IgnoreCase);
        }
        #endregion
    }
    #endregion
}
