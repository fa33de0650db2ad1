/*
 * Builds one batch of SQL statements from a workflow run's current routing data and executes it in
 * a single call. The run id first yields the object type, object id and team id, and the team id
 * yields the team name. Five queries are then read together. Their rows become statements for
 * WF_RUN_STAGE_RES_LIST_PRES, WF_RUN_STAGE_CC_RES_LIST_PRES, WF_RUN_STAGE_STATUS_PRES and
 * WF_RUN_ROUTING_HISTORY_REV, with the statements from SQL ids 2023 and 2024 placed between them.
 * Every failure is posted to moBaton.Messages and returns ReturnCode.False; True comes back only
 * when ExecuteSQL reports success for the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using Microsoft.CSharp;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_FileManager;
using Newtonsoft.Json;

namespace PelvaNix
{
	public partial class CWorkflow
	{
		//saveoldroutingdetails
		Wrench_Shared.CEnumerator.ReturnCode SaveOldRoutingDetails(int iRunId)
		{
			// The diagnostics object is created before the try so the finally block can always log
			// the End trigger, including on the early returns inside the try.
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDBMgr = null;
			List<string> ExcMsg = null;
			List<string> Sqls = null;
			List<string> oParams = null;
			// Ds receives the five result sets read in one GetData call; the code reads them by
			// position, so table n is taken to be the answer to the n-th statement added to Sqls.
			DataSet Ds = null;
			DataSet RoutingDs = null;
			int iId = -1;
            // Result starts as False, so every early return and the invalid run id branch report
            // failure unless the batch later runs.
            CEnumerator.ReturnCode Result = CEnumerator.ReturnCode.False;
            string sObjType = string.Empty;
            string sTeam = string.Empty;
            int iObjectId = -1;
            int iTeamId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Run ids below 1 are rejected with Workflow message 2; no database work is done,
                // and the method falls through to return False.
                if (iRunId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                }
                else
                {
                    oDBMgr = new CDBManager(ref this.moBaton);
                    oParams = new List<string>();
                    oParams.Add(iRunId.ToString());
                    // SQL id 1 takes the run id as its only parameter, and FilterFields is given
                    // the column list, so only OBJECT_TYPE, OBJECT_ID and WF_TEAM_ID are read from
                    // the first row.
                    DataSet dsObj = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 1, oParams), "OBJECT_TYPE,OBJECT_ID,WF_TEAM_ID"), false);
                    // If this lookup returns no rows, the block is skipped and processing
                    // continues with sObjType empty, iObjectId -1, iTeamId -1 and sTeam empty, and
                    // those values feed every later query and parameter.
                    if (dsObj != null && dsObj.Tables.Count > 0 && dsObj.Tables[0].Rows.Count > 0)
                    {
                        // A null OBJECT_TYPE becomes an empty string instead of throwing.
                        sObjType = (dsObj.Tables[0].Rows[0]["OBJECT_TYPE"] != DBNull.Value) ? dsObj.Tables[0].Rows[0]["OBJECT_TYPE"].ToString() : "";
                        // A null id column converts to an empty string through ToString, so
                        // TryParse fails and the run is abandoned with Workflow message 150; for
                        // example WF_TEAM_ID of DBNull stops here even when OBJECT_ID is 42.
                        if (!int.TryParse(dsObj.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId) || !int.TryParse(dsObj.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 150), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return Result;
                        }
                        // RoutingDs serves only as the filter set for the team lookup: one
                        // WF_TEAM_ID equality condition.
                        RoutingDs = new DataSet();
                        CSQLManager.MakeParm(ref RoutingDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Number, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // GetFieldValue fills sTeam by reference with WF_TEAM_NAME from
                        // WF_TEAM_MST; sTeam is only used later as WF_TEAM_NAME in the routing
                        // history rows.
                        if (oDBMgr.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref sTeam, RoutingDs) == CEnumerator.ReturnCode.False)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 150), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            return Result;
                        }
                    }
                    // These four statements all take the run id, and their order decides the table
                    // index each result set gets: 38 becomes Tables[0], 39 Tables[1], 37 Tables[2]
                    // and 48 Tables[3].
                    Sqls = new List<string>();
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 38, oParams));
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 39, oParams));
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 37, oParams));
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 48, oParams));
                    oParams = null;

                    // SQL id 40 takes object id then object type, in that order, and its result
                    // becomes Tables[4], the source of the stored CYCLE value.
                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    oParams.Add(sObjType);
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 40, oParams));
                    oParams = null;

                    Ds = oDBMgr.GetData(Sqls, false);
                    // The later loops index Tables[0] through Tables[4] directly, so fewer than
                    // five tables ends the run with Workflow message 134 before any statement is
                    // built.
                    if (Ds == null || Ds.Tables.Count < 5)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 134), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                        return Result;
                    }
                    // Sqls is rebuilt from scratch here and from now on holds the write batch, not
                    // the read queries.
                    Sqls = new List<string>();
                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    oParams.Add(sObjType);
                    // The statement from SQL id 2023, keyed by object id and type, goes first,
                    // ahead of the per-row statements built from Tables[0].
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2023, oParams));
                    oParams = null;
                    // GetNextId is called once, before the loop, so every row built from Tables[0]
                    // carries this same WF_RES_PRES_ID value.
                    iId = GetNextId(CEnumerator.Workflow.Identifiers.ePresStageResReview, 1);
                    for (int i = 0; i < Ds.Tables[0].Rows.Count; i++)
                    {
                        // Each row gets a new parameter set; reusing one would carry the previous
                        // row's parameters into the next statement.
                        DataSet dsDb = new DataSet();
                        CSQLManager.MakeParm(ref dsDb, "WF_RES_PRES_ID", CEnumerator.DBManager.DataTypes.Number, iId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // FROM_SERVER_ID comes from moBaton.iServerId, not from the query result.
                        CSQLManager.MakeParm(ref dsDb, "FROM_SERVER_ID", CEnumerator.DBManager.DataTypes.Number, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, sObjType, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // STAGE_ID, LOGIN_NAME, SEQUENCE, SEND_MAIL, PLAN_DATE and LOCK_SEQUENCE
                        // come from the row; a DBNull column arrives as an empty string, since
                        // ToString is applied directly.
                        CSQLManager.MakeParm(ref dsDb, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[0].Rows[i]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, Ds.Tables[0].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "SEQUENCE", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[0].Rows[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[0].Rows[i]["SEND_MAIL"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "PLAN_DATE", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[0].Rows[i]["PLAN_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[0].Rows[i]["LOCK_SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Number, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // GetSQL with a table name and a parameter set builds one statement for
                        // WF_RUN_STAGE_RES_LIST_PRES from the parameters given above.
                        Sqls.Add(CSQLManager.GetSQL("WF_RUN_STAGE_RES_LIST_PRES", dsDb));
                        dsDb = null;
                    }

                    // The statement from SQL id 2024 is placed after all Tables[0] rows and before
                    // the Tables[1] rows, so it runs at that point in the batch.
                    oParams = new List<string>();
                    oParams.Add(iObjectId.ToString());
                    oParams.Add(sObjType);
                    Sqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 2024, oParams));
                    oParams = null;

                    // Tables[1] supplies STAGE_ID and LOGIN_NAME; object, run and team values come
                    // from the method's own variables, and each row yields one
                    // WF_RUN_STAGE_CC_RES_LIST_PRES statement.
                    for (int i = 0; i < Ds.Tables[1].Rows.Count; i++)
                    {
                        DataSet dsDb = new DataSet();
                        CSQLManager.MakeParm(ref dsDb, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, sObjType, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[1].Rows[i]["STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, Ds.Tables[1].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsDb, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Number, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        Sqls.Add(CSQLManager.GetSQL("WF_RUN_STAGE_CC_RES_LIST_PRES", dsDb));
                        dsDb = null;
                    }

                    // Unlike the other loops, this one passes the whole row from Tables[3] to
                    // MakeParm instead of naming columns, so the columns of that result set make
                    // up the WF_RUN_STAGE_STATUS_PRES statement.
                    for (int i = 0; i < Ds.Tables[3].Rows.Count; i++)
                    {
                        DataSet dsStgStatus = new DataSet();
                        CSQLManager.MakeParm(ref dsStgStatus, Ds.Tables[3].Rows[i]);
                        Sqls.Add(CSQLManager.GetSQL("WF_RUN_STAGE_STATUS_PRES", dsStgStatus));
                        dsStgStatus = null;
                    }

                    // The new cycle is one above the stored one: a stored CYCLE of 2 gives 3,
                    // while a null or non-numeric value makes TryParse leave 0, giving 1.
                    int iCycle = 0;
                    // Rows[0] is read without a row count check, so an empty Tables[4] throws here
                    // and the catch block reports it.
                    int.TryParse(Ds.Tables[4].Rows[0]["CYCLE"].ToString(), out iCycle);
                    iCycle++;
                    // Each Tables[2] row becomes one WF_RUN_ROUTING_HISTORY_REV statement; all
                    // rows share the one cycle value computed above.
                    for (int i = 0; i < Ds.Tables[2].Rows.Count; i++)
                    {
                        DataSet dsMRes = new DataSet();
                        CSQLManager.MakeParm(ref dsMRes, "CYCLE", CEnumerator.DBManager.DataTypes.Number, iCycle.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // SL_NO is the zero-based loop index, so three history rows get 0, 1 and 2
                        // within the new cycle.
                        CSQLManager.MakeParm(ref dsMRes, "SL_NO", CEnumerator.DBManager.DataTypes.Number, i.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, sObjType, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Number, iTeamId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "CLIP", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["CLIP"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "RUN_ID", CEnumerator.DBManager.DataTypes.Number, iRunId.ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SENT_TO_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["SENT_TO_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // SEQUENCE is passed with the String data type in this loop, while the
                        // Tables[0] loop passes its SEQUENCE column as Number.
                        CSQLManager.MakeParm(ref dsMRes, "SEQUENCE", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "PLAN_DATE", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["PLAN_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "STAGE_NAME", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["STAGE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SENT_TO", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["SENT_TO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // SENT_TO and SENTTO, like SENT_BY and SENTBY further down, are separate
                        // columns each copied from the same-named column of the row.
                        CSQLManager.MakeParm(ref dsMRes, "SENTTO", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["SENTTO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "USER_NAME", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["USER_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SENT_BY", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["SENT_BY"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SENTBY", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["SENTBY"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SENT_DATE", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["SENT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "STATUS", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["STATUS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTING_COMMENTS", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "REASSIGN_DETAILS", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["REASSIGN_DETAILS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["LAST_EDITED_ON"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "REQUEST", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["REQUEST"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "FROM_STAGE_NAME", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["FROM_STAGE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["PERCENT_USER_COMPLETED"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "USER_PERCENT_DESC", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["USER_PERCENT_DESC"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "DUR_HH_MM", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["DUR_HH_MM"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "TIME_SPENT_FORMAT", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["TIME_SPENT_FORMAT"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "FROM_ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["FROM_ROUTING_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "FROM_ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["FROM_ROUTING_SUB_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "FROM_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["FROM_STAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ROUTE_SUB_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // CHECK_OUT_DURATION and HOLD_DURATION are the only values here passed as
                        // Decimal; the other numeric columns use Number.
                        CSQLManager.MakeParm(ref dsMRes, "CHECK_OUT_DURATION", CEnumerator.DBManager.DataTypes.Decimal, Ds.Tables[2].Rows[i]["CHECK_OUT_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "GUIDED_UNGUIDED", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["GUIDED_UNGUIDED"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "PROGRESS_MODE", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["PROGRESS_MODE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "RESPONSE", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["RESPONSE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "USR_ACCESS", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["USR_ACCESS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["LAST_EDITED_BY"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ALERT_DATE", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["ALERT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "DUE_DATE", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["DUE_DATE"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ALERT_STATUS", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ALERT_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "SEND_MAIL", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["SEND_MAIL"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTE_STATUS", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ROUTE_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "HELD_ON", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["HELD_ON"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "HOLD_DURATION", CEnumerator.DBManager.DataTypes.Decimal, Ds.Tables[2].Rows[i]["HOLD_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "IS_READ", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["IS_READ"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "HELD_DETAILS", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["HELD_DETAILS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "IS_REDIRECTED", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["IS_REDIRECTED"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "WF_ON_HOLD", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["WF_ON_HOLD"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        // WF_TEAM_NAME comes from the earlier WF_TEAM_MST lookup, not from
                        // Tables[2], so it is the same for every history row.
                        CSQLManager.MakeParm(ref dsMRes, "WF_TEAM_NAME", CEnumerator.DBManager.DataTypes.String, sTeam, CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["OPERATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "OPERATION_ON", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["OPERATION_ON"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "IS_FORWARDED", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["IS_FORWARDED"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["INT_USER_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "VERSION_NO", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["VERSION_NO"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "RECEIVERS_COMMENTS", CEnumerator.DBManager.DataTypes.String, Ds.Tables[2].Rows[i]["RECEIVERS_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, Ds.Tables[2].Rows[i]["CLOSED_ON"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "ROUTING_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["ROUTING_COMMENTS_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "RECEIVERS_COMMENTS_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["RECEIVERS_COMMENTS_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        CSQLManager.MakeParm(ref dsMRes, "RESPONSE_ID", CEnumerator.DBManager.DataTypes.Number, Ds.Tables[2].Rows[i]["RESPONSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEquals);
                        Sqls.Add(CSQLManager.GetSQL("WF_RUN_ROUTING_HISTORY_REV", dsMRes));
                        dsMRes = null;
                    }
                    // The statements from ids 2023 and 2024 are always added, so Sqls is never
                    // empty at this point.
                    if (Sqls != null && Sqls.Count > 0)
                    {
                        // The whole batch goes to ExecuteSQL in one call; when it fails, Wrench
                        // message 26 is posted and Result stays False.
                        if (oDBMgr.ExecuteSQL(Sqls) != CEnumerator.ReturnCode.True)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench, 26), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                            Result = CEnumerator.ReturnCode.False;
                        }
                        else
                        {
                            // True is returned only on this path, after every statement in the
                            // batch has been handed to ExecuteSQL with success.
                            Result = CEnumerator.ReturnCode.True;
                        }
                    }
                }
            }
            catch (Exception Exc)
            {
                // The exception text is passed as the single parameter of Workflow message 1, so
                // the user message carries Exc.Message; the exception itself is not rethrown.
                ExcMsg = new List<string>();
                ExcMsg.Add(Exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 1, ExcMsg), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.False, null);
                Result = CEnumerator.ReturnCode.False;
            }
            finally
            {
                // The finally block also runs on the early returns inside the try, so every Start
                // trigger logged above gets its matching End trigger.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                ExcMsg = null;
                Sqls = null;
                oParams = null;
                oDBMgr = null;
                oDiag = null;
                Ds = null;
            }
            // Result holds True only when the batch ran; the invalid run id, failed lookups, short
            // result sets and exceptions all leave it False.
            return Result;
        }
	}
}
