/*
 * Validates a genealogy maintenance request for one project (order) held in a DataSet before it is
 * saved. It reads ORDER_ID and PROCESS_ID from INPUT_MAIN and runs ValidateDataManageGenealogy
 * first. It then loads the project's stored genealogy and rewrites each ADD_GENEALOGY row's
 * ORD_LCS_ID through matching status codes in ADD_LCS. Next it builds a projected final genealogy
 * by applying the remove, add and update tables, and checks that GENO_KEY/LCS pairs stay unique.
 * Batched count queries then confirm that referenced keys, teams, LCS ids and genealogy ids exist.
 * Errors go to moBaton.Messages, and the method returns OK only if every check passed.
 */
namespace PelvaNix
{
    #region using....
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using System.Linq;
    #endregion

    #region comments..
    /// <summary>
    /// OPS Project Maintenance -  Genealogy 
    /// </summary>
    #endregion
    public partial class CProjects
    {
    /// <summary>
    ///  Validate Manage Genealogy.
    /// </summary>
    /// <param name="oDsInput"></param>
    /// <returns></returns>
    private CEnumerator.ReturnCode ValidateManageGenealogy(DataSet oDsInput)
    {
        // Starts performance diagnostics; the matching END call in the finally block closes it on
        // every exit path, including early returns.
        CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
        CDBManager clsDBHelper = null;
        // Starts as NOT_OK so that every early return and the catch path report failure without
        // setting it again.
        CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.NOT_OK;
        DataSet oDSSQLReturn = null;
        DataSet oDsGeno = null;
        List<string> oLstErrorMessage = null;
        List<string> oLstSQLs = null;
        List<string> olstParameters = null;
        string sGenoKeys = string.Empty;
        string sTeamIDs = string.Empty;
        string sLcs = string.Empty;
        string sGenoId = string.Empty;
        string sResolvedBizRule = string.Empty;
        int iProcessId = -1;
        int iPrjId = -1;
        // Reused by every count check below; int.TryParse sets it to 0 when a COUNT value cannot
        // be parsed, so an unreadable count is treated as a mismatch wherever the expected count
        // is non-zero.
        int iCnt = -1;
        int iMaxGenoId = -1;
        // Checks keep running after a failure so that all applicable messages are collected in one
        // pass; only this flag decides the final OK.
        bool blnValid = true;
        string sLCSIDs = string.Empty;
        DataSet oDSStatuses = null;
        DataRow[] drLog = null;
        DataRow[] dRLogAdd = null;
        try
        {
            clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PERFORMANCE);
            // A missing or empty INPUT_MAIN or a non-numeric ORDER_ID throws message 2, which the
            // catch below turns into a logged error and a NOT_OK result.
            if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iPrjId))
            {
                throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 2).ToString());
            }
            // PROCESS_ID is optional here; if it does not parse, TryParse leaves iProcessId at 0,
            // and that value is written into the literal PROCESS_ID column of the next query.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);
            // Field-level checks run first; a failure returns before any database work is done.
            if (ValidateDataManageGenealogy(oDsInput) == CEnumerator.ReturnCode.NOT_OK)
            {
                return enumReturnCode;
            }
            clsDBHelper = new CDBManager(ref moBaton);
            olstParameters = new List<string>();
            olstParameters.Add(iPrjId.ToString());
            oLstSQLs = new List<string>();
            // Loads the project's current genealogy rows with a fixed column list. The process id
            // is embedded as a literal PROCESS_ID column, so the rows line up with input rows when
            // merged below.
            oLstSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PA_OPERATIONS_PAGE, 238, olstParameters), "" + iProcessId + " AS PROCESS_ID,ORDER_GENO_ID,ORDER_ID,GENO_KEY,WF_TEAM_ID,ORD_LCS_ID"));
            oDSSQLReturn = new DataSet();
            oDSSQLReturn = clsDBHelper.GetData(oLstSQLs, false);
            // The LCS remapping only runs when the request adds both LCS records and genealogy
            // rows.
            if (oDsInput.Tables.Contains("ADD_LCS") && oDsInput.Tables.Contains("ADD_GENEALOGY") && oDsInput.Tables["ADD_LCS"].Rows.Count > 0 && oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
            {
                // Collects distinct positive ORD_LCS_IDs. For example, rows with 5, 5, 0, null and
                // 9 give "5,9", because a null fails the lifted "> 0" comparison.
                sLCSIDs = string.Join(",",
            oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable().Where(row => row.Field<int?>("ORD_LCS_ID") > 0
            && row.Field<int?>("ORD_LCS_ID") != null).Select(row => row.Field<int?>("ORD_LCS_ID")).Distinct().ToArray());
                if (sLCSIDs.Length > 0)
                {
                    oLstSQLs = new List<string>();
                    olstParameters = new List<string>();
                    olstParameters.Add(sLCSIDs);
                    // Query 285 receives the id list; its result is read below through ORD_LCS_ID
                    // and STATUS_CODE columns.
                    oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PA_OPERATIONS_PAGE, 285, olstParameters));
                    oDSStatuses = new DataSet();
                    oDSStatuses = clsDBHelper.GetData(oLstSQLs, false);
                    if (oDSStatuses != null && oDSStatuses.Tables.Count > 0 && oDSStatuses.Tables[0].Rows.Count > 0)
                    {
                        // For each added row, this finds the status code of its current LCS, then
                        // the ADD_LCS row with the same STATUS_CODE, and takes that row's
                        // ORD_LCS_ID. This changes the caller's ADD_GENEALOGY table in place, so
                        // the later checks and the caller both see the new ids.
                        for (int iCount = 0; iCount < oDsInput.Tables["ADD_GENEALOGY"].Rows.Count; iCount++)
                        {
                            drLog = null;
                            if (oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"].ToString() != null &&
                                oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"].ToString().Length > 0 &&
                                oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"].ToString() != "0")
                            {
                                drLog = oDSStatuses.Tables[0].Select("ORD_LCS_ID=" + oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"].ToString());
                            }
                            if (drLog != null && drLog.Length > 0)
                            {
                                dRLogAdd = oDsInput.Tables["ADD_LCS"].Select("STATUS_CODE='" + drLog[0]["STATUS_CODE"].ToString() + "'");
                                oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"] = dRLogAdd[0]["ORD_LCS_ID"].ToString();
                            }
                            else
                            {
                                // Rows whose LCS is empty, "0" or absent from the status query are
                                // reset to 0, which later checks treat the same as "no LCS".
                                oDsInput.Tables["ADD_GENEALOGY"].Rows[iCount]["ORD_LCS_ID"] = 0;
                            }
                        }
                    }
                }
                sLCSIDs = String.Empty;
            }

            // Builds the projected final genealogy in oDSSQLReturn only when the project already
            // has stored rows. With none, this block and the uniqueness check that follows are
            // skipped, and only the ADD/UPDATE checks apply.
            if (oDSSQLReturn != null && oDSSQLReturn.Tables.Count > 0 && oDSSQLReturn.Tables[0].Rows.Count > 0)
            {
                #region Remove from sqlreturn.
                if (oDsInput.Tables.Contains("REMOVE_GENEALOGY") && oDsInput.Tables["REMOVE_GENEALOGY"].Rows.Count > 0)
                {
                    // Distinct ids to remove; a null ORDER_GENO_ID becomes an empty string.
                    string[] strOrderGenoIDs = oDsInput.Tables["REMOVE_GENEALOGY"].AsEnumerable().Select(row =>
                    row.Field<int?>("ORDER_GENO_ID") + "").Distinct().ToArray();
                    for (int iRow = 0; iRow < strOrderGenoIDs.Length; iRow++)
                    {
                        DataRow[] drRows = oDSSQLReturn.Tables[0].Select("ORDER_GENO_ID = " + strOrderGenoIDs[iRow] + "");
                        if (drRows != null && drRows.Length > 0)
                        {
                            // Only the first row matching each id is removed from the projected
                            // table; the database is untouched.
                            oDSSQLReturn.Tables[0].Rows.Remove(drRows[0]);
                        }
                    }
                }
                #endregion

                #region Add from input.
                if (oDsInput.Tables.Contains("ADD_GENEALOGY") && oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
                {
                    // No primary key is set yet, so Merge appends every input row rather than
                    // matching existing ones. Added rows usually lack ORDER_GENO_ID and ORDER_ID,
                    // which the steps below fill.
                    oDSSQLReturn.Tables[0].Merge(oDsInput.Tables["ADD_GENEALOGY"]);
                    // Sorting descending puts the highest ORDER_GENO_ID first, because DataTable
                    // sorting places nulls lowest. If that value is not a boxed int, the "as" cast
                    // gives null and the maximum falls back to 0.
                    iMaxGenoId = oDSSQLReturn.Tables[0].Select("", "ORDER_GENO_ID DESC")[0]["ORDER_GENO_ID"] as int? ?? 0;
                    for (int iRow = 0; iRow < oDSSQLReturn.Tables[0].Rows.Count; iRow++)
                    {
                        if (oDSSQLReturn.Tables[0].Rows[iRow]["ORDER_GENO_ID"] == DBNull.Value)
                        {
                            // Gives null-id rows temporary ids above the current maximum. For
                            // example, with a maximum of 40, a null row at index 7 gets 48; row
                            // indexes differ, so the assigned ids cannot collide with each other
                            // or with existing ones.
                            oDSSQLReturn.Tables[0].Rows[iRow]["ORDER_GENO_ID"] = iMaxGenoId + (iRow + 1);
                        }
                    }
                }
                #endregion

                #region Update from input.
                // The key is set only after every row has an id, so the UPDATE merge matches rows
                // by ORDER_GENO_ID and overwrites their columns instead of appending new rows.
                oDSSQLReturn.Tables[0].PrimaryKey = new DataColumn[] { oDSSQLReturn.Tables[0].Columns["ORDER_GENO_ID"] };
                if (oDsInput.Tables.Contains("UPDATE_GENEALOGY") && oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count > 0)
                {
                    oDSSQLReturn.Tables[0].Merge(oDsInput.Tables["UPDATE_GENEALOGY"]);
                }
                #endregion

                #region Replace for non existing in PROJECT_GENEALOGY.
                // Rows that came from the input tables have no ORDER_ID; they take the current
                // project id so the projection is complete.
                for (int iRow = 0; iRow < oDSSQLReturn.Tables[0].Rows.Count; iRow++)
                {
                    if (oDSSQLReturn.Tables[0].Rows[iRow]["ORDER_ID"] == DBNull.Value)
                    {
                        oDSSQLReturn.Tables[0].Rows[iRow]["ORDER_ID"] = iPrjId;
                    }
                }
                #endregion
            }
            #region Validate again PROJECT_GENEALOGY to compare with input.
            if (oDSSQLReturn != null && oDSSQLReturn.Tables.Count > 0 && oDSSQLReturn.Tables[0].Rows.Count > 0)
            {
                // Builds one "GENO_KEY,project,LCS" string per row with a non-null key, e.g.
                // "12,7,0" for key 12 and a null LCS. Fewer distinct strings than rows means two
                // rows share a key and LCS, or a row has a null key.
                string[] strGenoKeys = oDSSQLReturn.Tables[0].AsEnumerable().Where(row => (row.Field<int?>("GENO_KEY") >= 0)
            ).Select(row =>
            (row.Field<int>("GENO_KEY") + "," + iPrjId + "," + (row.Field<int?>("ORD_LCS_ID") > 0 ?
            row.Field<int?>("ORD_LCS_ID") : 0))
            ).Distinct().ToArray();

                if (oDSSQLReturn.Tables[0].Rows.Count != strGenoKeys.Length)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                    blnValid = false;
                }
                else
                {
                    // Runs the same count comparison with WF_TEAM_ID prepended, only after the
                    // key/LCS check has passed.
                    string[] strTeamIDs = oDSSQLReturn.Tables[0].AsEnumerable().Where(row => (row.Field<int?>("GENO_KEY") >= 0)
                    ).Select(row =>
                    (row.Field<int>("WF_TEAM_ID") + "," + row.Field<int>("GENO_KEY") + "," + iPrjId + "," + (row.Field<int?>("ORD_LCS_ID") > 0 ?
                    row.Field<int?>("ORD_LCS_ID") : 0))).Distinct().ToArray();

                    if (oDSSQLReturn.Tables[0].Rows.Count != strTeamIDs.Length)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                        blnValid = false;
                    }
                }
            }
            #endregion
            #region Validate genealogy's from ADD_GENEALOGY data table.


            // The ADD checks send up to four queries in one GetData call. Result tables follow
            // query order: 0 counts existing geno keys, 1 existing teams, 2 stored duplicates of
            // key/project/LCS, and 3 project LCS ids (added only when any LCS is present).
            if (oDsInput.Tables.Contains("ADD_GENEALOGY") && oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
            {
                // Get GENO_KEY to check whether it is existing or not.
                string[] strGenoKeys = oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int?>("GENO_KEY") + "").Distinct().ToArray();
                // For example, "12,15"; a null GENO_KEY adds an empty entry to the list.
                sGenoKeys = String.Join(",", strGenoKeys);
                // Get TEAM_ID to check whether it is existing or not.
                oLstSQLs = new List<string>();
                olstParameters = new List<string>();
                olstParameters.Add(sGenoKeys);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 102, olstParameters));

                string[] strTeamIDs = oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int?>("WF_TEAM_ID") + "").Distinct().ToArray();
                sTeamIDs = String.Join(",", strTeamIDs);
                olstParameters = new List<string>();
                olstParameters.Add(sTeamIDs);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 161, olstParameters));


                // Check for duplicates with same LCS and Genokey.
                string[] strValidation = (from DataRow row in oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable()
                                          where row.Field<int?>("GENO_KEY") >= 0
                                          select $"(GENO_KEY = {row.Field<int>("GENO_KEY")} AND ORDER_ID = {iPrjId} " +
                                                         $"AND ISNULL(ORD_LCS_ID,0)=ISNULL({(row.Field<int?>("ORD_LCS_ID") > 0 ? row.Field<int?>("ORD_LCS_ID") : 0)},0))")
                                          .Distinct()
                                          .ToArray();

                // Each condition is wrapped in parentheses, so joining with a bare "OR" still
                // yields valid SQL such as "(...)OR(...)". sGenoKeys now holds this condition, not
                // the key list.
                sGenoKeys = String.Join("OR", strValidation);

                olstParameters = new List<string>();
                olstParameters.Add(sGenoKeys);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PA_OPERATIONS_PAGE, 239, olstParameters));

                // These are the remapped LCS ids, because the loop above has already rewritten
                // ADD_GENEALOGY.
                string[] strLcs = oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable().Where(row => row.Field<int?>("ORD_LCS_ID") > 0 && row.Field<int?>("ORD_LCS_ID") != null).Select(row =>
                row.Field<int?>("ORD_LCS_ID") + "").Distinct().ToArray();
                sLcs = string.Join(",", strLcs);
                if (sLcs.Length > 0)
                {
                    olstParameters = new List<string>();
                    olstParameters.Add(iPrjId.ToString());
                    olstParameters.Add(sLcs);
                    oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PA_OPERATIONS_PAGE, 281, olstParameters));
                }
                oDsGeno = new DataSet();
                oDsGeno = clsDBHelper.GetData(oLstSQLs, false);
                // Validation with SQLs.
                if (oDsGeno == null || oDsGeno.Tables.Count < oLstSQLs.Count())
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_HELPER, 26).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                    return enumReturnCode;
                }
                else
                {
                    // Checks for duplicates inside the request: distinct "GENO_KEY,LCS" strings
                    // against the row count, compared as strings. Two rows with key 12, one with
                    // LCS null and one with 0, both map to "12,0" and fail the check. Message 398
                    // is added only once, because the projection check may already have added it.
                    if (!(oDsInput.Tables["ADD_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int>("GENO_KEY") + ","
                + (row.Field<int?>("ORD_LCS_ID") > 0 ?
                row.Field<int?>("ORD_LCS_ID") : 0) + "").Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_GENEALOGY"].Rows.Count.ToString())))
                    {
                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                        }
                        blnValid = false;
                    }
                    if (oDsGeno.Tables.Count > 0 && oDsGeno.Tables[0].Rows.Count > 0)
                    {
                        // The number of keys found must equal the number of distinct requested
                        // keys, so every added GENO_KEY must already exist.
                        int.TryParse(oDsGeno.Tables[0].Rows[0]["COUNT"].ToString(), out iCnt);
                        if (iCnt != strGenoKeys.Length)
                        {
                            oLstErrorMessage = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 44).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                    if (oDsGeno.Tables.Count > 1 && oDsGeno.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(oDsGeno.Tables[1].Rows[0]["COUNT"].ToString(), out iCnt);
                        if (iCnt != strTeamIDs.Length)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 111).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                    if (oDsGeno.Tables.Count > 2 && oDsGeno.Tables[2].Rows.Count > 0)
                    {
                        // Any stored row with the same key, project and LCS means the addition
                        // would duplicate existing genealogy.
                        int.TryParse(oDsGeno.Tables[2].Rows[0]["COUNT"].ToString(), out iCnt);
                        if (iCnt > 0)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            }
                            blnValid = false;
                        }
                    }
                    if (oDsGeno.Tables.Count > 3 && oDsGeno.Tables[3].Rows.Count > 0)
                    {
                        int.TryParse(oDsGeno.Tables[3].Rows[0]["COUNT"].ToString(), out iCnt);
                        // Query 281 receives the project id and the LCS list; its count must equal
                        // the number of distinct LCS ids sent, otherwise message 399 is added.
                        if (iCnt != strLcs.Length)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 399).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                }
            }
            #endregion Validate genealogy's from ADD_GENEALOGY data table.

            #region Validate genealogy's from UPDATE_GENEALOGY data table.
            // The UPDATE checks mirror the ADD ones, except that the third query checks the
            // ORDER_GENO_IDs through query 240. Here an empty first result table is also treated
            // as a query failure.
            if (oDsInput.Tables.Contains("UPDATE_GENEALOGY") && oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count > 0)
            {
                // Get GENO_KEY to check whether it is existing or not.
                string[] strGenoKeys = oDsInput.Tables["UPDATE_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int>("GENO_KEY") + "").Distinct().ToArray();
                sGenoKeys = String.Join(",", strGenoKeys);
                // Get TEAM_ID to check whether it is existing or not.
                oLstSQLs = new List<string>();
                olstParameters = new List<string>();
                olstParameters.Add(sGenoKeys);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 102, olstParameters));

                string[] strTeamIDs = oDsInput.Tables["UPDATE_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int?>("WF_TEAM_ID") + "").Distinct().ToArray();
                sTeamIDs = String.Join(",", strTeamIDs);
                olstParameters = new List<string>();
                olstParameters.Add(sTeamIDs);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 161, olstParameters));

                // Check for duplicate GENOs already existing in the Project.
                string[] strGenoIDs = oDsInput.Tables["UPDATE_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int?>("ORDER_GENO_ID") + "").Distinct().ToArray();
                sGenoId = String.Join(",", strGenoIDs);
                olstParameters = new List<string>();
                olstParameters.Add(sGenoId);
                oLstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PA_OPERATIONS_PAGE, 240, olstParameters));
                oDsGeno = new DataSet();
                oDsGeno = clsDBHelper.GetData(oLstSQLs, false);
                // Validation with SQLs.
                if (oDsGeno == null || oDsGeno.Tables.Count < 1 || oDsGeno.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_HELPER, 26).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                    return enumReturnCode;
                }
                else
                {
                    // Uses the same in-request duplicate rule as the ADD branch: each
                    // "GENO_KEY,LCS" pair may appear only once among the update rows.
                    if (!(oDsInput.Tables["UPDATE_GENEALOGY"].AsEnumerable().Select(row =>
                row.Field<int>("GENO_KEY") + ","
                + (row.Field<int?>("ORD_LCS_ID") > 0 ?
                row.Field<int?>("ORD_LCS_ID") : 0) + "").Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count.ToString())))
                    {
                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 398).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                        }
                        blnValid = false;
                    }
                    if (oDsGeno.Tables.Count > 0 && oDsGeno.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsGeno.Tables[0].Rows[0]["COUNT"].ToString(), out iCnt);
                        if (iCnt != strGenoKeys.Length)
                        {
                            oLstErrorMessage = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 44).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                    if (oDsGeno.Tables.Count > 1 && oDsGeno.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(oDsGeno.Tables[1].Rows[0]["COUNT"].ToString(), out iCnt);
                        if (iCnt != strTeamIDs.Length)
                        {
                            oLstErrorMessage = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONS_GENEALOGY_PAGE, 111).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                    if (oDsGeno.Tables.Count > 2 && oDsGeno.Tables[2].Rows.Count > 0)
                    {
                        int.TryParse(oDsGeno.Tables[2].Rows[0]["COUNT"].ToString(), out iCnt);
                        // The count from query 240 must equal the number of distinct
                        // ORDER_GENO_IDs sent, otherwise message 193 is added.
                        if (iCnt != strGenoIDs.Length)
                        {
                            oLstErrorMessage = new List<string>();
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE, 193).ToString(), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
                            blnValid = false;
                        }
                    }
                }
            }
            #endregion Validate genealogy's from UPDATE_GENEALOGY data table.
            // Reached only when no check returned early; success still needs every check to have
            // left the flag set.
            if (blnValid)
            {
                enumReturnCode = CEnumerator.ReturnCode.OK;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including the guard's thrown message 2, is wrapped into message 1
            // with its text, and the result stays NOT_OK.
            oLstErrorMessage = new List<string>();
            oLstErrorMessage.Add(ex.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PA_OPERATIONS_PAGE,
                1, oLstErrorMessage, 1), string.Empty, -1, -1, string.Empty, 1, null,
                CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NOT_OK, null);
        }
        finally
        {
            // The END diagnosis also runs after early returns, because those returns pass through
            // finally.
            clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
            clsDiagnostics = null;
            clsDBHelper = null;
            oLstErrorMessage = null;
            oLstSQLs = null;
            olstParameters = null;
            oDSSQLReturn = null;
            oDsGeno = null;
            oDSStatuses = null;
            drLog = null;
            dRLogAdd = null;
        }
        return enumReturnCode;
    }
    }
}
