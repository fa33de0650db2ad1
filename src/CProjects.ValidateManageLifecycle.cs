/*
 * Validates a lifecycle change request for an order in three optional parts, read from the
 * ADD_LCS, UPDATE_LCS and REMOVE_LCS tables of the input set. After a shape check and a call to
 * ValidateDataManageLifecycle, each part that has rows queues SQL bank statements, runs them in
 * one GetData call, and compares the result tables with the input rows. Most failed checks add an
 * error message and clear a shared validity flag but let validation go on, so one call can report
 * several problems. An unusable query result, an earlier failure or any caught exception ends the
 * method with NoValidData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;

using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Sections run in the order add, update, remove. A call with none of the three tables, or
        /// with all of them empty, returns Success once the shape check passes and
        /// ValidateDataManageLifecycle does not return NoValidData.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageLifecycle(DataSet oDsInput)
        {
            var noDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager noDBManager = null;

            // Starts as NoValidData, so every early return and the catch path report failure
            // without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode noReturn = CEnumerator.ReturnCode.NoValidData;
            DataSet noDs = null;
            List<string> noMessageParms = null;
            List<string> noParms = null;
            List<string> noSQLs = null;

            string sStatusCodes = string.Empty;
            string sRevSeriesIds = string.Empty;

            // Filled by the TryParse inside the input check and then used as the order id
            // parameter in every query below.
            int iDefOrderID = -1;
            // Receives the first cell of the last ADD_LCS result table; only a value above 0
            // counts as a hit.
            int iDefProjectId = -1;
            // Counts the statements queued for the current section, so the result check can demand
            // that many tables and can find the last one.
            int iCount = 0;
            // Shared by all three sections. Each failed check sets it false without stopping the
            // run, so later checks still add their messages.
            bool bIsValid = true;

            DataSet oDsExistingStatusCodes = null;
            DataRow[] oRows = null;

            string sSQL = string.Empty;

            // Parsed per row from the input or, in updates, partly from the stored lifecycle row.
            // TryParse leaves 0 when a value is missing or not numeric.
            int iUseExistingRev = 0,
                iRevSeriesId = 0;
            // Keep messages 185 and 186 to at most one each per section even when many rows break
            // the rule; both are reset before each row loop.
            bool bRevSeriesIfRevSeriesIdExist = false,
                bTooManyRevSeries = false;

            try
            {
                noDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterMethod);

                // ORDER_ID is parsed inside the condition, so a missing or non-numeric id fails
                // here instead of becoming 0. At least four tables are required.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iDefOrderID))
                {
                    // Thrown inside the try, so the catch reports it as message 1 carrying this
                    // text and the method returns NoValidData.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Project_BizLogic, 2, noMessageParms, 1));
                }

                // Row-level data checks run before any database work. A failure there returns at
                // once and adds no message in this method.
                if (ValidateDataManageLifecycle(oDsInput) == CEnumerator.ReturnCode.NoValidData)
                {
                    return noReturn;
                }

                noDBManager = new CDBManager(ref moBaton);

                // Each section runs only when its table is present and has rows, and all three can
                // run in one call.
                if (oDsInput.Tables.Contains("ADD_LCS") && oDsInput.Tables["ADD_LCS"].Rows.Count > 0)
                {
                    // Compares the number of distinct STATUS_CODE values with the row count, as
                    // strings. For example, codes A, B, A give 2 against 3, so the else branch
                    // rejects the add with message 343.
                    if (oDsInput.Tables["ADD_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_LCS"].Rows.Count.ToString()))
                    {
                        // Wraps each status code in the marker text shown and joins the results
                        // with commas into one parameter for the statements below.
                        sStatusCodes = string.Join(",", oDsInput.Tables["ADD_LCS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("STATUS_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray());
                        // Distinct non-null REV_SERIES_ID values. For example, rows with 5, 5 and
                        // null give {5} and the parameter "5". An empty list skips the rev series
                        // query and its check.
                        var iRev = oDsInput.Tables["ADD_LCS"].AsEnumerable().Select(row => row.Field<int?>("REV_SERIES_ID")).Distinct().ToArray();
                        iRev = iRev.Where(removeValue => removeValue != null).ToArray();
                        sRevSeriesIds = String.Join(",", iRev);

                        noParms = new List<string>();
                        noParms.Add(sStatusCodes);
                        noSQLs = new List<string>();
                        // Project_SQLBank statement 40 is queued first, so its COUNT comes back in
                        // result table 0.
                        noSQLs.Add(CSQLManager.GetSQL(Modules.Project_SQLBank, 40, noParms));
                        iCount++;

                        // Statement 42 is queued only when some rev series id was given. This
                        // moves Project_BizLogic statement 27 from table 1 to table 2, and iCount
                        // tracks the shift.
                        if (sRevSeriesIds.Length > 0)
                        {
                            noParms = new List<string>();
                            noParms.Add(sRevSeriesIds);
                            noSQLs.Add(CSQLManager.GetSQL(Modules.Project_SQLBank, 42, noParms));
                            iCount++;
                        }

                        //Check if status codes already exist in the project
                        noParms = new List<string>();
                        noParms.Add(sStatusCodes);
                        noParms.Add(iDefOrderID.ToString());
                        noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 27, noParms));
                        iCount++;

                        noDs = new DataSet();
                        // All queued statements run in one call and come back as separate tables
                        // in queue order.
                        noDs = noDBManager.GetData(noSQLs, false);

                        // Fewer tables than statements, or an empty first table, stops the whole
                        // validation with message 26 instead of running a partial check.
                        if (noDs == null || noDs.Tables.Count < iCount || noDs.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Module_Null_Blank, 26, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                            return noReturn;
                        }

                        // The COUNT from statement 40 must equal the number of distinct codes
                        // being added, otherwise message 299.
                        if (!oDsInput.Tables["ADD_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(noDs.Tables[0].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 299, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                            bIsValid = false;
                        }

                        // In this branch, table 1 holds the result of statement 42. Its COUNT must
                        // equal the number of distinct ids, otherwise message 300.
                        if (sRevSeriesIds.Length > 0)
                        {
                            //Check if the rev series ids exist
                            if (!iRev.Length.ToString().Equals(noDs.Tables[1].Rows[0]["COUNT"].ToString()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 300, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                                bIsValid = false;
                            }
                        }

                        //Check if the status codes already exist
                        int.TryParse(noDs.Tables[iCount - 1].Rows[0][0].ToString(), out iDefProjectId);
                        // The parsed first cell of the statement 27 result decides this check. A
                        // positive value fails with 343. An empty or non-numeric cell leaves 0 and
                        // passes.
                        if (iDefProjectId > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 343, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                            bIsValid = false;
                        }

                        bRevSeriesIfRevSeriesIdExist = false;
                        bTooManyRevSeries = false;
                        // Every ADD_LCS row is checked for the rev series rule. Each message is
                        // added at most once, but every row is still read.
                        for (int row = 0; row < oDsInput.Tables["ADD_LCS"].Rows.Count; row++)
                        {
                            int.TryParse(oDsInput.Tables["ADD_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"].ToString(), out iUseExistingRev);
                            int.TryParse(oDsInput.Tables["ADD_LCS"].Rows[row]["REV_SERIES_ID"].ToString(), out iRevSeriesId);

                            // Exactly one of REV_SERIES_ID and USE_EXISTING_REV_SERIES must be
                            // positive. For example, (5, 0) and (0, 1) pass, while (5, 1) and (0,
                            // 0) add message 185.
                            if ((iRevSeriesId > 0 && iUseExistingRev > 0) || (iRevSeriesId == 0 && iUseExistingRev == 0))
                            {
                                if(!bRevSeriesIfRevSeriesIdExist)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 185, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                                    bIsValid = false;
                                    bRevSeriesIfRevSeriesIdExist = true;
                                }                                
                            }

                            // A USE_EXISTING_REV_SERIES value above 1 adds message 186, so only 0
                            // and 1 pass this check.
                            if (iUseExistingRev > 1 && !bTooManyRevSeries)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 186, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                                bIsValid = false;
                                bTooManyRevSeries = true;
                            }
                        }
                    }
                    else
                    {
                        // Reached only when ADD_LCS repeats a status code. None of the add queries
                        // run in that case.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 343, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }
                }

                // Unlike the add section, this section does not reject duplicate status codes. The
                // distinct count is used only in the comparison below.
                if (oDsInput.Tables.Contains("UPDATE_LCS") && oDsInput.Tables["UPDATE_LCS"].Rows.Count > 0)
                {
                    sStatusCodes = string.Join(",", oDsInput.Tables["UPDATE_LCS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("STATUS_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray());

                    // REV_SERIES_ID is read here as a string rather than as a nullable int, and
                    // nulls are removed after Distinct.
                    var sRevs = oDsInput.Tables["UPDATE_LCS"].AsEnumerable().Select(row => row.Field<string>("REV_SERIES_ID")).Distinct().ToArray();
                    sRevs = sRevs.Where(removeValue => removeValue != null).ToArray();
                    sRevSeriesIds = string.Join(",", sRevs);

                    // Restarts the count for this section's own queue, in which Project_BizLogic
                    // statement 27 comes first and fills table 0.
                    iCount = 0;

                    //Build SQL
                    noParms = new List<string>();
                    noParms.Add(sStatusCodes);
                    noParms.Add(iDefOrderID.ToString());
                    noSQLs = new List<string>();
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 27, noParms));
                    iCount++;

                    if (sRevSeriesIds.Length > 0)
                    {
                        noParms = new List<string>();
                        noParms.Add(sRevSeriesIds);
                        noSQLs.Add(CSQLManager.GetSQL(Modules.Project_SQLBank, 42, noParms));
                        iCount++;
                    }

                    noDs = null;
                    noDs = new DataSet();
                    noDs = noDBManager.GetData(noSQLs, false);

                    // The same guard as in the add section, now checked against this section's
                    // iCount of 1 or 2.
                    if (noDs == null || noDs.Tables.Count < iCount || noDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Module_Null_Blank, 26, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        return noReturn;
                    }

                    // Here table 0 comes from statement 27, which also takes the order id. Its
                    // COUNT must equal the number of distinct codes being updated, otherwise
                    // message 299.
                    if (!oDsInput.Tables["UPDATE_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(noDs.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 299, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }

                    if (sRevSeriesIds.Length > 0)
                    {
                        //Check if the rev series ids exist
                        if (!sRevs.Length.ToString().Equals(noDs.Tables[1].Rows[0]["COUNT"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 300, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                            bIsValid = false;
                        }
                    }

                    //Get Existing Status and Rev Series  
                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    // Statement 85 is cut down to the three columns the row loop needs, giving the
                    // order's stored lifecycle rows.
                    sSQL = CSQLManager.GetSQL(Modules.Project_BizLogic, 85, noParms);
                    sSQL = CSQLManager.FilterFields(sSQL, "REV_SERIES_ID,USE_EXT_REV_SERIES,STATUS_CODE");
                    oDsExistingStatusCodes = null;
                    oDsExistingStatusCodes = new DataSet();
                    oDsExistingStatusCodes = noDBManager.GetData(sSQL, false);

                    // An order with no stored lifecycle rows stops validation with message 26.
                    if (oDsExistingStatusCodes == null || oDsExistingStatusCodes.Tables.Count < 0 || oDsExistingStatusCodes.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Module_Null_Blank, 26, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        return noReturn;
                    }

                    bRevSeriesIfRevSeriesIdExist = false;
                    bTooManyRevSeries = false;
                    for (int row = 0; row < oDsInput.Tables["UPDATE_LCS"].Rows.Count; row++)
                    {
                        // Rows that give neither USE_EXISTING_REV_SERIES nor REV_SERIES_ID are
                        // skipped, so the rev series rule applies only to rows that set at least
                        // one of them.
                        if (oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"] != DBNull.Value || oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"] != DBNull.Value)
                        {
                            // Finds the stored row for this status code. Quotes are doubled so
                            // that a code containing ' still forms a valid DataTable filter
                            // expression.
                            oRows = oDsExistingStatusCodes.Tables[0].Select("STATUS_CODE = '" + oDsInput.Tables["UPDATE_LCS"].Rows[row]["STATUS_CODE"].ToString().Replace("'", "''") + "'");

                            // A value the row leaves out is taken from the stored row, so the rule
                            // is judged on the combined pair. For example, a stored REV_SERIES_ID
                            // of 7 updated with only USE_EXISTING_REV_SERIES 1 is judged as (7, 1)
                            // and fails with 185.
                            if (oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"] != DBNull.Value && oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"] != DBNull.Value)
                            {
                                int.TryParse(oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"].ToString(), out iUseExistingRev);
                                int.TryParse(oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"].ToString(), out iRevSeriesId);                                
                            }
                            else if (oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"] == DBNull.Value && oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"] != DBNull.Value)
                            {
                                int.TryParse(oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"].ToString(), out iRevSeriesId);                                

                                //Take the existing use-existing-series setting
                                if (oRows != null && oRows.Length > 0)
                                {
                                    int.TryParse(oRows[0]["USE_EXT_REV_SERIES"].ToString(), out iUseExistingRev);
                                }
                            }
                            else if (oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"] != DBNull.Value && oDsInput.Tables["UPDATE_LCS"].Rows[row]["REV_SERIES_ID"] == DBNull.Value)
                            {
                                int.TryParse(oDsInput.Tables["UPDATE_LCS"].Rows[row]["USE_EXISTING_REV_SERIES"].ToString(), out iUseExistingRev);

                                //Take the existing rev series id
                                if (oRows != null && oRows.Length > 0)
                                {
                                    int.TryParse(oRows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesId);
                                }

                            }

                            // The same limits as in the add loop, checked in the other order: 186
                            // for a use-existing value above 1, then 185 when both values or
                            // neither value is set.
                            if (iUseExistingRev > 1 && !bTooManyRevSeries)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 186, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                                bIsValid = false;
                                bTooManyRevSeries = true;
                            }

                            if ((iRevSeriesId > 0 && iUseExistingRev > 0) || (iRevSeriesId == 0 && iUseExistingRev == 0))
                            {
                                if (!bRevSeriesIfRevSeriesIdExist)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 185, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                                    bIsValid = false;
                                    bRevSeriesIfRevSeriesIdExist = true;
                                }
                            }
                        }
                    }
                }

                // Removal queues six statements. Statement 27 takes the codes and then the order
                // id, while 41, 42, 43, 204 and 283 take the order id first.
                if (oDsInput.Tables.Contains("REMOVE_LCS") && oDsInput.Tables["REMOVE_LCS"].Rows.Count > 0)
                {
                    sStatusCodes = string.Join(",", oDsInput.Tables["REMOVE_LCS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("STATUS_CODE") + "*_NCS_SINGLE_QUOTES_*").ToArray());

                    //Build SQL
                    noParms = new List<string>();
                    noParms.Add(sStatusCodes);
                    noParms.Add(iDefOrderID.ToString());
                    noSQLs = new List<string>();
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 27, noParms));

                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    noParms.Add(sStatusCodes);
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 41, noParms));

                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    noParms.Add(sStatusCodes);
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 42, noParms));

                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    noParms.Add(sStatusCodes);
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 43, noParms));

                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    noParms.Add(sStatusCodes);
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 204, noParms));

                    noParms = new List<string>();
                    noParms.Add(iDefOrderID.ToString());
                    noParms.Add(sStatusCodes);
                    noSQLs.Add(CSQLManager.GetSQL(Modules.Project_BizLogic, 283, noParms));

                    noDs = null;
                    noDs = new DataSet();
                    noDs = noDBManager.GetData(noSQLs, false);

                    // Needs at least five result tables and a row in table 0, otherwise message 26
                    // and an immediate return.
                    if (noDs == null || noDs.Tables.Count < 5 || noDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Module_Null_Blank, 26, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        return noReturn;
                    }

                    // The statement 27 COUNT must equal the number of distinct codes being
                    // removed, otherwise message 299.
                    if (!oDsInput.Tables["REMOVE_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length.ToString().Equals(noDs.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 299, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }

                    // Any row returned by statement 41, 42 or 43 blocks the removal with message
                    // 36, 37 or 38. Each check is reported on its own.
                    if (noDs.Tables[1].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 36, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }
                    if (noDs.Tables[2].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 37, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }
                    if (noDs.Tables[3].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 38, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }
                    // Statement 204 blocks removal with message 134 when its first cell equals the
                    // string "1". This compares the cell object itself, not its text.
                    if (noDs.Tables[4].Rows.Count > 0 && noDs.Tables[4].Rows[0][0].Equals("1"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 134, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }

                    // Statement 283 blocks removal with message 400 when the text of its first
                    // cell is "1".
                    if (noDs.Tables[5].Rows.Count > 0 && noDs.Tables[5].Rows[0][0].ToString() == "1")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 400, (List<string>)null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
                        bIsValid = false;
                    }
                }

                // Reached only when no section returned early. Any cleared flag leaves the result
                // at NoValidData.
                if (bIsValid)
                {
                    noReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 carrying the exception text. This includes the
                // shape error above and failures while reading query results.
                noMessageParms = new List<string>();
                noMessageParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Project_BizLogic, 1, noMessageParms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.NoValidData, null);
            }
            finally
            {
                // Runs on every path, including early returns, so each EnterMethod diagnosis gets
                // a matching ExitMethod.
                noDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitMethod);
                noDiagnostics = null;
                noDBManager = null;
                noDs = null;
                noMessageParms = null;
                noParms = null;
                noSQLs = null;
            }

            return noReturn;
        }
    }
}
