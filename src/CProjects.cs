/*
 * Part of the CProjects class that reads and writes project data through CDBManager, using SQL
 * text built by CSQLManager or by string concatenation. One method finds a task's order, runs
 * resource-pool and user-group queries, and builds a per-login, per-group table that splits pooled
 * durations across the matched rows. The other methods choose task-type queries from the login's
 * primary group, the order and user settings, run order queries, and insert or delete links
 * between custom LOV entries and an order. Every method relies on the shared moBaton field: it is
 * handed by reference to the helpers each method creates, and caught exceptions are reported as
 * entries in its Messages collection instead of being rethrown. The methods returning ReturnCode
 * wrap their work in diagnostics Start and End calls, with End in a finally block so it also runs
 * on early returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Projects;
using static Wrench_Shared.CEnumerator;
using System.Data.SqlClient;


namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Shared by every method here: each passes it by reference to the CDBManager, CDiagnostics
        /// and other helpers it creates. Caught exceptions and failed lookups are reported by
        /// adding entries to its Messages collection.
        /// </summary>
        CBaton moBaton;

        #region Functions for Duty Tasks generation

        /// <summary>
        /// Get total duration , no of resource to a task
        /// </summary>
        public int Get_Task_Users_Duration(int iTaskId, string sLoginName, ref DataTable roDtTaskResDetails, int iGenoKey, bool bIsDocTask)
        {
            // Returns 1 once the result table is built and -1 on any failure. roDtTaskResDetails
            // is only replaced after the order lookup and the resource queries return data, so on
            // those early returns the caller's table is left as it was.
            int iRetVal = -1;
            List<string> lstQueries = new List<string>();
            DataSet odsTaskResDetails = new DataSet();
            DataSet odsOrderId = null;
            int iOrderId = -1;
            try
            {
                CDBManager oDBManager = new CDBManager(ref moBaton);

                // Finds the order that owns the task by joining the task's WBS detail row to its
                // WBS header; only the first returned row is read below.
                string sOrderIdSql = @"SELECT WH.ORDER_ID FROM WBS_HEADER WH
                                INNER JOIN WBS_DETAILS WD ON WH.WBS_ID= WD.WBS_ID
                                WHERE WD.TASK_ID=" + iTaskId.ToString();

                odsOrderId = oDBManager.GetData(sOrderIdSql, false);
                // A null result, or one without tables, ends the method with -1 before any
                // resource queries run.
                if (odsOrderId == null || odsOrderId.Tables.Count == 0)
                {
                    iRetVal = -1;
                    return iRetVal;
                }
                // TryParse sets iOrderId to 0 when ORDER_ID cannot be parsed, for example when it
                // is DBNull and ToString gives an empty string. The later queries then filter on
                // ORDER_ID = 0 instead of failing.
                int.TryParse(odsOrderId.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                // Turns the login into a quoted SQL literal for the IN lists below. Embedded
                // quotes are doubled and null becomes an empty name, so ab'c becomes 'ab''c'.
                sLoginName = "'" + (sLoginName ?? string.Empty).Replace("'", "''") + "'";

                // Document tasks with a positive iGenoKey get five queries, and their result
                // tables are read later by index. Table 0 is the group pool with durations and
                // table 1 the user pool with durations. Table 2 holds the login's groups that are
                // in the group pool when the login is not in the user pool, table 3 the login's
                // groups when it is in the user pool, and table 4 its groups when it is in neither
                // pool view. Reordering these Add calls breaks the Tables[n] reads.
                if (iGenoKey > 0 && bIsDocTask != false)
                {
                    lstQueries.Add(@"SELECT GROUP_CODE,DURATION FROM DP_LEVEL_DOC_GRP_RESOURCE_POOL WHERE GENO_KEY="
                      + iGenoKey.ToString() + " ORDER BY GROUP_CODE ");

                    lstQueries.Add(@"SELECT LOGIN_NAME,DURATION FROM DP_LEVEL_DOC_RESOURCE_POOL WHERE GENO_KEY="
                                    + iGenoKey.ToString() + " ORDER BY LOGIN_NAME ");
                    // In tables 2 to 4, each UNION takes group membership from ORDER_RES_GROUP for
                    // this order. It falls back to USERS_IN_GROUP only when the login has no
                    // ORDER_RES_GROUP row for the order, so order-specific groups replace the
                    // general ones rather than adding to them.
                    lstQueries.Add(@"SELECT OG.LOGIN_NAME,OG.USER_GROUP_ID as GROUP_CODE,UGM.GROUP_DESC FROM ORDER_RES_GROUP OG
                    INNER JOIN USER_GROUP_MSTR UGM ON OG.USER_GROUP_ID=UGM.GROUP_CODE
                    INNER JOIN DP_LEVEL_DOC_GRP_RESOURCE_POOL GRP ON GRP.GROUP_CODE=OG.USER_GROUP_ID AND GENO_KEY=" + iGenoKey.ToString() + @"
                    WHERE OG.LOGIN_NAME IN (" + sLoginName + @") AND ORDER_ID= " + iOrderId + @"
                    AND NOT EXISTS (SELECT LOGIN_NAME FROM DP_LEVEL_DOC_RESOURCE_POOL URP
                    WHERE GENO_KEY=" + iGenoKey.ToString() + @" AND URP.LOGIN_NAME=OG.LOGIN_NAME )
                    UNION 
                    SELECT UG.LOGIN_NAME,UG.GROUP_CODE,UGM.GROUP_DESC FROM USERS_IN_GROUP UG
                    INNER JOIN USER_GROUP_MSTR UGM ON UG.GROUP_CODE=UGM.GROUP_CODE
                    INNER JOIN DP_LEVEL_DOC_GRP_RESOURCE_POOL GRP ON GRP.GROUP_CODE=UG.GROUP_CODE AND GENO_KEY=" + iGenoKey.ToString() + @"
                    WHERE UG.LOGIN_NAME IN (" + sLoginName + @") AND NOT EXISTS(
                    SELECT OG.LOGIN_NAME  FROM ORDER_RES_GROUP OG WHERE OG.LOGIN_NAME=UG.LOGIN_NAME AND ORDER_ID=" + iOrderId + ")" +
                        @" ORDER BY LOGIN_NAME ");

                    lstQueries.Add(@"SELECT OG.LOGIN_NAME,OG.USER_GROUP_ID as GROUP_CODE,UGM.GROUP_DESC FROM ORDER_RES_GROUP OG
                    INNER JOIN USER_GROUP_MSTR UGM ON OG.USER_GROUP_ID=UGM.GROUP_CODE
                    INNER JOIN DP_LEVEL_DOC_RESOURCE_POOL URP ON URP.LOGIN_NAME=OG.LOGIN_NAME AND GENO_KEY=" + iGenoKey.ToString() + @"
                    WHERE OG.LOGIN_NAME IN (" + sLoginName + @") AND ORDER_ID=" + iOrderId + @"
                    UNION 
                    SELECT UG.LOGIN_NAME,UG.GROUP_CODE,UGM.GROUP_DESC FROM USERS_IN_GROUP UG
                    INNER JOIN USER_GROUP_MSTR UGM ON UG.GROUP_CODE=UGM.GROUP_CODE
                    INNER JOIN DP_LEVEL_DOC_RESOURCE_POOL URP ON URP.LOGIN_NAME=UG.LOGIN_NAME AND GENO_KEY=" + iGenoKey.ToString() + @"
                    WHERE UG.LOGIN_NAME IN (" + sLoginName + @") AND NOT EXISTS(
                    SELECT OG.LOGIN_NAME  FROM ORDER_RES_GROUP OG WHERE OG.LOGIN_NAME=UG.LOGIN_NAME AND ORDER_ID=" + iOrderId + ")" +
                        @" ORDER BY LOGIN_NAME");
                    lstQueries.Add(@"SELECT OG.LOGIN_NAME,OG.USER_GROUP_ID as GROUP_CODE,UGM.GROUP_DESC FROM ORDER_RES_GROUP OG
                    INNER JOIN USER_GROUP_MSTR UGM ON OG.USER_GROUP_ID=UGM.GROUP_CODE
                    WHERE OG.LOGIN_NAME IN (" + sLoginName + @") AND ORDER_ID=" + iOrderId + @"
                    AND NOT EXISTS(SELECT VRP.LOGIN_NAME FROM VIEW_DP_LEVEL_DOC_RESOURCE_POOL VRP WHERE VRP.LOGIN_NAME=OG.LOGIN_NAME AND GENO_KEY=" + iGenoKey.ToString() + @")
                    UNION 
                    SELECT UG.LOGIN_NAME,UG.GROUP_CODE,UGM.GROUP_DESC FROM USERS_IN_GROUP UG
                    INNER JOIN USER_GROUP_MSTR UGM ON UG.GROUP_CODE=UGM.GROUP_CODE
                    WHERE UG.LOGIN_NAME IN (" + sLoginName + @") AND NOT EXISTS(
                    SELECT OG.LOGIN_NAME  FROM ORDER_RES_GROUP OG WHERE OG.LOGIN_NAME=UG.LOGIN_NAME AND ORDER_ID=" + iOrderId + @")
                    AND NOT EXISTS(SELECT VRP.LOGIN_NAME FROM VIEW_DP_LEVEL_DOC_RESOURCE_POOL VRP WHERE VRP.LOGIN_NAME=UG.LOGIN_NAME AND GENO_KEY=" + iGenoKey.ToString() + @")
                    ORDER BY LOGIN_NAME ");
                }
                else
                {
                    // Other tasks need only the login's groups, with the same preference for
                    // order-specific groups over USERS_IN_GROUP. This becomes table 0, and every
                    // row built from it later gets a DURATION of 0.
                    lstQueries.Add(@"SELECT OG.LOGIN_NAME,OG.USER_GROUP_ID as GROUP_CODE,UGM.GROUP_DESC
                    FROM ORDER_RES_GROUP OG
                    INNER JOIN USER_GROUP_MSTR UGM ON OG.USER_GROUP_ID=UGM.GROUP_CODE
                    WHERE OG.LOGIN_NAME IN (" + sLoginName + @") AND ORDER_ID = " + iOrderId + @"
                    UNION
                    SELECT UG.LOGIN_NAME,UG.GROUP_CODE,UGM.GROUP_DESC
                    FROM USERS_IN_GROUP UG
                    INNER JOIN USER_GROUP_MSTR UGM ON UG.GROUP_CODE=UGM.GROUP_CODE
                    WHERE UG.LOGIN_NAME IN (" + sLoginName + @") AND 
                    NOT EXISTS (SELECT OG.LOGIN_NAME FROM ORDER_RES_GROUP OG WHERE OG.LOGIN_NAME=UG.LOGIN_NAME AND ORDER_ID =" + iOrderId + @" ) ");
                }
                // All queries go to GetData in one call, and the code below relies on the result
                // tables following the order in which the queries were added.
                if (lstQueries != null && lstQueries.Count > 0)
                {
                    odsTaskResDetails = oDBManager.GetData(lstQueries, false);
                }
                if (odsTaskResDetails == null || odsTaskResDetails.Tables.Count == 0)
                {
                    iRetVal = -1;
                    return iRetVal;
                }
                // The result table is keyed on TASK_ID, LOGIN_NAME and GROUP_CODE, so adding the
                // same login and group twice for this task would throw a constraint exception.
                // Every add below is therefore preceded by a Select on login and group.
                roDtTaskResDetails = new DataTable();
                roDtTaskResDetails.Columns.Add("TASK_ID", typeof(int));
                roDtTaskResDetails.Columns.Add("LOGIN_NAME", typeof(string));
                roDtTaskResDetails.Columns.Add("DURATION", typeof(double));
                roDtTaskResDetails.Columns.Add("GROUP_CODE", typeof(string));
                roDtTaskResDetails.Columns.Add("GROUP_DESC", typeof(string));
                roDtTaskResDetails.Columns.Add("ACTUAL_DURATION", typeof(double));
                roDtTaskResDetails.PrimaryKey = new DataColumn[]
                { roDtTaskResDetails.Columns["TASK_ID"], roDtTaskResDetails.Columns["LOGIN_NAME"], roDtTaskResDetails.Columns["GROUP_CODE"] };

                // These scratch values are reused for each pool row. Each loop resets them, so a
                // row with no duration or no matching rows yields a duration of 0 instead of the
                // previous row's value.
                double dTot_Dur = 0;
                double dDur = 0;
                int iTot_users = 0;
                string sLogin_name = string.Empty;
                string sGroup_Code = string.Empty;

                if (iGenoKey > 0 && bIsDocTask != false)
                {

                    if (odsTaskResDetails != null && odsTaskResDetails.Tables.Count > 0)
                    {

                        // Group pass: each group's pooled duration is split evenly among the rows
                        // in table 2 for that group. For example, a group duration of 10 matched
                        // by 3 rows gives 10 / 3 = 3.333, stored rounded to 3.33, while a duration
                        // of 0 or no matching rows leaves 0. The pass is skipped when table 2 is
                        // empty.
                        if (odsTaskResDetails.Tables[2].Rows.Count > 0)
                        {
                            foreach (DataRow loRow in odsTaskResDetails.Tables[0].Rows)
                            {
                                dDur = 0;
                                dTot_Dur = 0;
                                iTot_users = 0;
                                // Quotes in the group code are doubled so that the DataTable
                                // filter expression stays valid.
                                DataRow[] dr = odsTaskResDetails.Tables[2].Select("GROUP_CODE='" + loRow["GROUP_CODE"].ToString().Replace("'", "''") + "'");
                                double.TryParse(loRow["DURATION"].ToString(), out dTot_Dur);
                                iTot_users = dr.Length;
                                if (iTot_users > 0 && dTot_Dur > 0d)
                                {
                                    dDur = dTot_Dur / iTot_users;
                                }
                                foreach (DataRow loNewRow in dr)
                                {
                                    sLogin_name = loNewRow["LOGIN_NAME"].ToString();
                                    // Skips a login and group pair already in the result, which
                                    // keeps the earlier duration and avoids the primary-key
                                    // violation.
                                    if (roDtTaskResDetails.Select("LOGIN_NAME='" + sLogin_name.Replace("'", "''") + "' and GROUP_CODE='" + loRow["GROUP_CODE"]?.ToString().Replace("'", "''") + "'").Length == 0)
                                    {
                                        DataRow loDataRow = roDtTaskResDetails.NewRow();
                                        loDataRow["TASK_ID"] = iTaskId;
                                        loDataRow["LOGIN_NAME"] = sLogin_name;
                                        loDataRow["DURATION"] = Math.Round(dDur, 2);
                                        loDataRow["GROUP_CODE"] = loRow["GROUP_CODE"];
                                        loDataRow["GROUP_DESC"] = loNewRow["GROUP_DESC"];
                                        loDataRow["ACTUAL_DURATION"] = 0;
                                        roDtTaskResDetails.Rows.Add(loDataRow);
                                    }
                                }

                            }
                            // AcceptChanges marks the added rows as unchanged, so the caller sees
                            // them as current rows rather than pending additions.
                            roDtTaskResDetails.AcceptChanges();
                        }
                        // User pass: each pooled user's duration is split across the groups that
                        // user has in table 3, so a user with a duration of 8 in two groups gets 4
                        // in each. Pairs already added by the group pass keep their group-pass
                        // duration, because the group pass runs first.
                        if (odsTaskResDetails.Tables[3].Rows.Count > 0)
                        {
                            foreach (DataRow loRow in odsTaskResDetails.Tables[1].Rows)
                            {
                                dDur = 0;
                                iTot_users = 0;
                                dTot_Dur = 0;
                                DataRow[] dr = odsTaskResDetails.Tables[3].
                                    Select("LOGIN_NAME='" + loRow["LOGIN_NAME"].ToString().Replace("'", "''") + "'");
                                double.TryParse(loRow["DURATION"].ToString(), out dTot_Dur);
                                iTot_users = dr.Length;
                                if (iTot_users > 0 && dTot_Dur > 0d)
                                {
                                    dDur = dTot_Dur / iTot_users;
                                }
                                // The login comes from the pool row, while the group code and
                                // description come from each matching table 3 row.
                                sLogin_name = loRow["LOGIN_NAME"].ToString();
                                foreach (DataRow loNewRow in dr)
                                {
                                    if (roDtTaskResDetails.Select("LOGIN_NAME='" + sLogin_name.Replace("'", "''") + "' and GROUP_CODE='" + loNewRow["GROUP_CODE"]?.ToString().Replace("'", "''") + "'").Length == 0)
                                    {
                                        DataRow loDataRow = roDtTaskResDetails.NewRow();
                                        loDataRow["TASK_ID"] = iTaskId;
                                        loDataRow["LOGIN_NAME"] = sLogin_name;
                                        loDataRow["DURATION"] = Math.Round(dDur, 2);
                                        loDataRow["GROUP_CODE"] = loNewRow["GROUP_CODE"];
                                        loDataRow["GROUP_DESC"] = loNewRow["GROUP_DESC"];
                                        loDataRow["ACTUAL_DURATION"] = 0;
                                        roDtTaskResDetails.Rows.Add(loDataRow);
                                    }
                                }
                                roDtTaskResDetails.AcceptChanges();
                            }
                        }
                        // Logins that are in neither pool still get one row per group with
                        // DURATION 0, so they appear in the result without a share of any pool.
                        if (odsTaskResDetails.Tables[4].Rows.Count > 0)
                        {
                            foreach (DataRow loRow in odsTaskResDetails.Tables[4].Rows)
                            {
                                sLogin_name = loRow["LOGIN_NAME"].ToString();
                                if (roDtTaskResDetails.Select("LOGIN_NAME='" + sLogin_name.Replace("'", "''") + "' and GROUP_CODE='" + loRow["GROUP_CODE"]?.ToString().Replace("'", "''") + "'").Length == 0)
                                {
                                    DataRow loDataRow = roDtTaskResDetails.NewRow();
                                    loDataRow["TASK_ID"] = iTaskId;
                                    loDataRow["LOGIN_NAME"] = sLogin_name;
                                    loDataRow["DURATION"] = 0;
                                    loDataRow["GROUP_CODE"] = loRow["GROUP_CODE"];
                                    loDataRow["GROUP_DESC"] = loRow["GROUP_DESC"];
                                    loDataRow["ACTUAL_DURATION"] = 0;
                                    roDtTaskResDetails.Rows.Add(loDataRow);
                                }
                            }
                            roDtTaskResDetails.AcceptChanges();
                        }
                    }
                }
                else if (odsTaskResDetails.Tables[0].Rows.Count > 0)
                {
                    // Non-document path: one row per login and group from table 0, all with
                    // DURATION 0. ACTUAL_DURATION starts at 0 on every path.
                    foreach (DataRow loRow in odsTaskResDetails.Tables[0].Rows)
                    {
                        sLogin_name = loRow["LOGIN_NAME"].ToString();
                        if (roDtTaskResDetails.Select("LOGIN_NAME='" + sLogin_name.Replace("'", "''") + "' and GROUP_CODE='" + loRow["GROUP_CODE"]?.ToString().Replace("'", "''") + "'").Length == 0)
                        {
                            DataRow loDataRow = roDtTaskResDetails.NewRow();
                            loDataRow["TASK_ID"] = iTaskId;
                            loDataRow["LOGIN_NAME"] = sLogin_name;
                            loDataRow["DURATION"] = 0;
                            loDataRow["GROUP_CODE"] = loRow["GROUP_CODE"];
                            loDataRow["GROUP_DESC"] = loRow["GROUP_DESC"];
                            loDataRow["ACTUAL_DURATION"] = 0;
                            roDtTaskResDetails.Rows.Add(loDataRow);
                        }
                    }
                    roDtTaskResDetails.AcceptChanges();
                }
                // This line is also reached when no branch adds rows, so an empty table with the
                // full column set is returned with 1.
                roDtTaskResDetails.AcceptChanges();
                iRetVal = 1;
            }
            catch (Exception ex)
            {
                // Any exception, including one from reading an absent row or table, is recorded as
                // a critical message carrying its text, and the method then returns -1.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 1, new List<string> { ex.Message }), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
            }
            return iRetVal;
        }


        /// <summary>
        /// Chooses a task-type query and returns its result with the first table renamed
        /// TRANS_TYPE_DETAILS. With a positive order it queries by the order plus the login's
        /// primary group when one is found, and falls back to an order-only query when that returns
        /// no rows. Without an order, it picks a query from the login's settings. It returns
        /// FunctionSuccess whenever validation passes and no exception occurs, even if no query
        /// ran.
        /// </summary>
        public ReturnCode GetGroupWiseTransTypeForProject_Temp(int iOrderId, string sLoginName, ref DataSet oDsTransTypeDetails, Int32 iCategory = 0)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBMgr = null;
            ReturnCode loRetCode = ReturnCode.OperationFailed;
            DataSet loComboData = null;
            DataSet loSetting = null;
            List<string> optionValues = null;
            List<string> parameters = null;
            List<string> loQueryList = null;
            int iGroupCode = -1;
            int iEnableProjSecurityVal = -1;
            int iShowProjIndependentDocs = -1;
            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                loDBMgr = new CDBManager(ref moBaton);

                // A validation failure returns OperationFailed straight away; the finally block
                // still ends the diagnostics.
                if (ValidateGetGroupWiseTransTypeForProject(iOrderId, sLoginName) != ReturnCode.Success)
                {
                    return loRetCode;
                }

                // Looks up the group in the login's USERS_IN_GROUP row with IS_PRIMARY = 1.
                // iGroupCode starts at -1, and a value of 0 or less later selects the queries
                // without a group.
                if (sLoginName.Length > 0)
                {
                    loComboData = null;
                    loComboData = new DataSet();
                    CSQLManager.MakeParm(ref loComboData, "LOGIN_NAME", DBManager.DataTypes.CHARACTER, sLoginName, DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref loComboData, "IS_PRIMARY", DBManager.DataTypes.NUMERIC, "1", DBManager.DBOperators.EqualTo);
                    loDBMgr.GetFieldValue("USERS_IN_GROUP", "GROUP_CODE", ref iGroupCode, loComboData);
                }

                if (iOrderId > 0)
                {
                    parameters = new List<string>();
                    loQueryList = new List<string>();

                    // With a primary group the group-filtered query is used, otherwise the one
                    // without a group. Both receive the literal "0,1" as a parameter and the login
                    // name last.
                    if (iGroupCode > 0)
                    {
                        parameters.Add(iOrderId.ToString());
                        parameters.Add(iGroupCode.ToString());
                        parameters.Add("0,1");
                        parameters.Add(sLoginName);
                        loQueryList.Add(CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.SP_TASK_TYPE_DTLS_PROJ_GID_NEW, parameters));
                    }
                    else
                    {
                        parameters.Add(iOrderId.ToString());
                        parameters.Add("0,1");
                        parameters.Add(sLoginName);
                        loQueryList.Add(CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.SP_TASK_TYPE_DTLS_PROJ_NEW, parameters));
                    }
                    oDsTransTypeDetails = loDBMgr.GetData(loQueryList, false);
                    // A null result, no tables or an empty first table triggers the broader query,
                    // which uses only the order and "0,1". Its result replaces the first one even
                    // if it also comes back empty.
                    if (oDsTransTypeDetails == null || oDsTransTypeDetails.Tables.Count <= 0 || oDsTransTypeDetails.Tables[0].Rows.Count <= 0)
                    {
                        parameters = new List<string>();
                        loQueryList = new List<string>();
                        parameters.Add(iOrderId.ToString());
                        parameters.Add("0,1");
                        loQueryList.Add(CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.SP_TASK_TYPE_DTLS_PROJ, parameters));
                        oDsTransTypeDetails = loDBMgr.GetData(loQueryList, false);
                    }
                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        // Callers find the rows under TRANS_TYPE_DETAILS; the rename only affects
                        // the first table.
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }
                }
                else
                {
                    parameters = new List<string>();
                    loSetting = new DataSet();
                    parameters.Add(sLoginName);
                    // Without an order, the login's settings decide which count query runs. Both
                    // flags start at -1 and keep that value if no settings row comes back, while
                    // TryParse sets a flag to 0 when a present value cannot be parsed.
                    loSetting = loDBMgr.GetData(CSQLManager.GetSQL((int)Modules.GENERAL_SETTINGS, (int)NmGENERAL_SETTINGS.EnmQueries.GET_USR_SETTINGS, parameters), false);

                    if (loSetting != null && loSetting.Tables.Count > 0 && loSetting.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loSetting.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurityVal);
                        int.TryParse(loSetting.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocs);
                    }
                    parameters = new List<string>();
                    loQueryList = new List<string>();
                    // Security off, or security on with project-independent documents shown, uses
                    // one query; security on with them hidden uses the other. Any other
                    // combination, such as both flags left at -1, runs no query, so
                    // oDsTransTypeDetails keeps whatever the caller passed in and its first table
                    // is still renamed. The group code is passed as it is, including -1.
                    if (iEnableProjSecurityVal == 0 || (iEnableProjSecurityVal == 1 && iShowProjIndependentDocs == 1))
                    {
                        parameters.Add(iGroupCode.ToString());
                        parameters.Add(iCategory.ToString());
                        parameters.Add(sLoginName);
                        loQueryList.Add(CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.SP_TASK_TYPE_DTLS_GID_COUNT, parameters));
                    }
                    else if (iEnableProjSecurityVal == 1 && iShowProjIndependentDocs == 0)
                    {
                        parameters.Add(iGroupCode.ToString());
                        parameters.Add(iCategory.ToString());
                        parameters.Add(sLoginName);
                        loQueryList.Add(CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.SP_TASK_TYPE_DTLS_GID_COUNT_1, parameters));
                    }
                    if (loQueryList.Count > 0)
                    {
                        oDsTransTypeDetails = loDBMgr.GetData(loQueryList, false);
                    }
                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }

                }
                loRetCode = ReturnCode.FunctionSuccess;
            }
            catch (Exception ex)
            {
                optionValues = new List<string>();
                optionValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 1, optionValues), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
            }
            finally
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                loDiag = null;
                loDBMgr = null;
                loComboData = null;
                loSetting = null;
                optionValues = null;
                parameters = null;
                loQueryList = null;
            }
            return loRetCode;
        }

        /// <summary>
        /// Runs the CHK_ORDER_EXIST query for a list of order ids joined into one comma-separated
        /// parameter, so [5, 7, 9] becomes "5,7,9". A null or tableless result records message 242
        /// and returns OperationFailed, while any tables, even empty ones, count as
        /// FunctionSuccess. A null list throws inside the try and is reported as a critical
        /// message.
        /// </summary>
        public ReturnCode GetOrderSystem(List<int> iLstOrderId, ref DataSet OdsOrderDetails)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBMgr = null;
            ReturnCode loRetCode = ReturnCode.OperationFailed;
            List<string> loOptValues = null;
            string lsQuery = string.Empty;
            List<string> lotTmpList = null;

            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                loDBMgr = new CDBManager(ref moBaton);
                lotTmpList = new List<string>();
                lotTmpList.Add(string.Join(",", iLstOrderId.ToArray()));



                lsQuery = CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.CHK_ORDER_EXIST, lotTmpList);
                OdsOrderDetails = loDBMgr.GetData(lsQuery, false);
                if (OdsOrderDetails == null || OdsOrderDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 242), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
                    return loRetCode;
                }

                loRetCode = ReturnCode.FunctionSuccess;
            }
            catch (Exception ex)
            {
                loOptValues = new List<string>();
                loOptValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 1, loOptValues), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
            }
            finally
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                loDiag = null;
                loDBMgr = null;
                loOptValues = null;
                lsQuery = null;
            }
            return loRetCode;

        }

        /// <summary>
        /// This parameterless overload runs CHK_ALL_ORDER_EXIST with no arguments and applies the
        /// same result checks and messages as the list overload.
        /// </summary>
        public ReturnCode GetOrderSystem(ref DataSet OdsOrderDetails)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBMgr = null;
            ReturnCode loRetCode = ReturnCode.OperationFailed;
            List<string> loOptValues = null;
            string lsQuery = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                loDBMgr = new CDBManager(ref moBaton);

                lsQuery = CSQLManager.GetSQL((int)Modules.PROJECT_MANAGEMENT, (int)NmPROJECT_MANAGEMENT.EnmProjects.CHK_ALL_ORDER_EXIST);

                OdsOrderDetails = loDBMgr.GetData(lsQuery, false);
                if (OdsOrderDetails == null || OdsOrderDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 242), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
                    return loRetCode;
                }

                loRetCode = ReturnCode.FunctionSuccess;
            }
            catch (Exception ex)
            {
                loOptValues = new List<string>();
                loOptValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.PROJECT_MANAGEMENT, 1, loOptValues), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
            }
            finally
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                loDiag = null;
                loDBMgr = null;
                loOptValues = null;
                lsQuery = null;
            }
            return loRetCode;

        }

        #endregion

        /// <summary>
        /// Applies LOV link changes for one order. Each entry with the INSERT operation becomes a
        /// statement built from a parameter set, each DELETE entry becomes a stored query, and
        /// other operation values are ignored. All statements go to ExecuteSQL in a single call,
        /// and its ReturnCode is returned.
        /// </summary>
        public ReturnCode ManageCustomCharLOVProjectLink(CustomCharLOVProjectLink oCustomCharLOVProjectLink)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            ReturnCode loRetCode = ReturnCode.OperationFailed;
            CDBManager loDBMgr = new CDBManager(ref moBaton);
            CUtility loUtility = new CUtility(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            DataSet loResultDs = null;
            List<string> loOptValues = null;
            List<string> loQueries = null;
            List<string> loOption = null;
            string lsEncrypCustomEmailPass = string.Empty;
            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Start);

                // A null argument records a critical message and returns OperationFailed before
                // validation runs.
                if (oCustomCharLOVProjectLink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.GENERAL_SETTINGS, 2), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
                    return loRetCode;
                }


                if (ValidateManageCustomCharLOVProjectLink(oCustomCharLOVProjectLink) == ReturnCode.OperationFailed)
                {
                    return loRetCode;
                }


                loQueries = new List<string>();
                // Statements are collected in list order, so an insert followed by a delete of the
                // same LOV is sent in that order.
                for (int i = 0; i < oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs.Count; i++)
                {
                    //Insert
                    if (oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs[i].OPERATION_ID == (int)CLoginInfo.ActionType.INSERT)
                    {
                        // A fresh DataSet for each INSERT entry keeps one entry's LOV_ID and
                        // ORDER_ID parameters out of the next; GetSQL builds the statement from
                        // the CUSTOM_PROJECT_LOV name and this set.
                        loResultDs = new DataSet();
                        CSQLManager.MakeParm(ref loResultDs, "LOV_ID", DBManager.DataTypes.NUMERIC, (oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs[i].LOV_ID).ToString(), DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loResultDs, "ORDER_ID", DBManager.DataTypes.NUMERIC, (oCustomCharLOVProjectLink.ORDER_ID.Value).ToString(), DBManager.DBOperators.EqualTo);
                        loQueries.Add(CSQLManager.GetSQL("CUSTOM_PROJECT_LOV", loResultDs));
                    }//Delete
                    else if (oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs[i].OPERATION_ID == (int)CLoginInfo.ActionType.DELETE)
                    {
                        // The DELETE query receives LOV_ID and then ORDER_ID as positional
                        // options. Value throws if either has no value, and the catch then reports
                        // it.
                        loOption = new List<string>();
                        loOption.Add((oCustomCharLOVProjectLink.customCharLOVProjectLinkLOVs[i].LOV_ID.Value).ToString());
                        loOption.Add((oCustomCharLOVProjectLink.ORDER_ID.Value).ToString());
                        loQueries.Add(CSQLManager.GetSQL((int)Modules.GENERAL_SETTINGS, (int)NmGENERAL_SETTINGS.EnmQueries.DELETE_CUSTOM_CHR_PROJECT_LOV, loOption));
                    }
                }
                // With no INSERT or DELETE entries nothing is executed, and loRetCode stays
                // OperationFailed.
                if (loQueries.Count > 0)
                {
                    loRetCode = loDBMgr.ExecuteSQL(loQueries);
                }
                if (loRetCode == ReturnCode.Success)
                {
                    loRetCode = ReturnCode.Success;

                }
            }
            catch (Exception ex)
            {
                loOptValues = new List<string>();
                loOptValues.Add(ex.Message);
                // Exceptions here are reported under the GENERAL_SETTINGS module, unlike the
                // project-module messages used by the methods above.
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.GENERAL_SETTINGS, 1, loOptValues), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.OperationFailed, null);
            }
            finally
            {
                // Diagnostics End runs on every exit, including the early returns for null or
                // invalid input.
                loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                loDiag = null;
                loDBMgr = null;
                loResultDs = null;
                loOptValues = null;
                loQueries = null;
            }

            return loRetCode;
        }



    }

}
