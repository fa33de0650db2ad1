/*
 * Checks a proposed update to one workflow team against the request and the database, writes
 * nothing, and reports through moBaton.Messages. Control runs in a fixed order: input and access
 * checks, then the stored team row, which supplies the workflow id that every later stage, link
 * and routing lookup uses. Each stage in the request is matched to that workflow, then its user,
 * group, escalation, customer-mail and origin lists are checked in turn. Links and modules follow.
 * One flag, cleared by any collected problem, decides the final result, and several working
 * variables are reused across all these steps.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_MessageBank;
using System.Web;
using System.Linq;
using Master = Wrench_DataContract.Master;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Validates an update to an existing workflow team and returns SUCCESS only when every
        /// check passes; otherwise it returns DB_FAILED. Problems go to moBaton.Messages. A missing
        /// team, missing workflow, name clash, missing stage list, unknown stage, missing link list
        /// or unknown link stops the method at once. Duplicate, invalid-user, calendar, group,
        /// origin and module problems are collected, so one call can report several of them.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateWFTeamMaster(Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            // Starts as failure so every early return, and the catch path, report DB_FAILED
            // without setting it again. Only the final check changes it to SUCCESS.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.DB_FAILED;
            // Created outside the try block so the finally block can reach it on every path.
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            // One database manager serves every lookup and row count in this method.
            CDBManager DBMgr = new CDBManager(ref moBaton);
            // Used only for the generic input check on the whole request.
            CTools tools = new CTools(ref moBaton);
            CSecurity sec = new CSecurity(ref moBaton);
            // oDs holds the stored team row. oDs1 is reused for each list lookup and for the name
            // and module counts, oDs2 for the workflow row and later the routing lookups, oDs3 for
            // the workflow's stage ids and oDs4 for its link ids.
            DataSet oDs = new DataSet();
            DataSet oDs1 = new DataSet();
            DataSet oDs2 = new DataSet();
            DataSet oDs3 = new DataSet();
            DataSet oDs4 = new DataSet();
            DataSet oDs5 = new DataSet();
            // Message arguments, rebuilt as a new list before each message that carries ids, so
            // values from an earlier message never reach the next one.
            List<string> sMsgInfo = null;
            // Replacement values for CSQLManager.GetSQL, rebuilt before each query so each query
            // gets only its own values.
            List<string> parms = null;
            // Filled by the generic input check and copied to the baton only when that check
            // fails.
            List<CMessage> aoMsgs = new List<CMessage>();
            // Starts true and is cleared by every recorded problem. It alone decides whether
            // SUCCESS is returned at the end.
            Boolean blnValidate = true;
            // Holds a comma-separated id list. The same variable is reused for user ids, group
            // codes, calendar ids and origin ids, each time overwritten just before the lookups
            // that read it.
            string strUserIds = string.Empty;
            // Both ids stay -1 until read. iWFTeamId comes from the request and iWFId from the
            // stored team row.
            int iWFId = -1;
            int iWFTeamId = -1;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIZ);
                // Messages from the generic input check are copied onto the baton before
                // returning, so the caller sees why the request was refused.
                if (!tools.ValidateInputData(oWFTeamMaster, ref aoMsgs))
                {
                    // The list is passed by ref, so the called method may replace it. The null
                    // check covers that before the copy.
                    if (aoMsgs != null && aoMsgs.Count > 0) { moBaton.Messages.AddRange(aoMsgs); }
                    // Nothing else has run yet, so only the input-check messages are reported.
                    return iRetVal;
                }
                // The check targets the team object type, passes -1 instead of this team's id, and
                // asks for the ADD permission, so it tests a general right rather than one tied to
                // this team.
                CSecurity uSrSec = new CSecurity(ref moBaton);
                // When access is not OK the method returns DB_FAILED without adding a message of
                // its own here.
                if (uSrSec.CheckSecurity(CEnumerator.Objects.TECS_WF_TEAM_MST, -1, CEnumerator.Workflow.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.OK)
                {
                    return iRetVal;
                }
                // WF_TEAM_ID is a nullable value and .Value throws when it is empty. That
                // exception lands in the catch below and is reported as UnknownError.
                iWFTeamId = oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value;
                // The stored team row is fetched with two values: the team id first, then
                // moBaton.iServerId.
                parms = new List<string>();
                parms.Add(iWFTeamId.ToString());
                parms.Add(moBaton.iServerId.ToString());
                oDs = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetExistWFTeamId, parms));
                // No row means no team matches those values, so the update is refused at once with
                // the WFTeamId message.
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                {
                    blnValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFTeamId, null, 1));
                    return iRetVal;
                }
                else
                {
                    // WF_ID is read from the stored team row and written back onto the request, so
                    // any WF_ID the caller sent is replaced. All later stage and link checks use
                    // the workflow the team already belongs to.
                    iWFId = Convert.ToInt32(oDs.Tables[0].Rows[0]["WF_ID"].ToString());
                    oWFTeamMaster.wfTeamMasterInfo.WF_ID = iWFId;
                    parms = new List<string>();
                    parms.Add(iWFId.ToString());
                    // Confirms that the workflow taken from the team row still has a row of its
                    // own.
                    oDs2 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetExistWFId, parms));
                    // A team whose workflow has no row stops here, before any name, stage or link
                    // check.
                    if (oDs2 == null || oDs2.Tables.Count == 0 || oDs2.Tables[0].Rows.Count == 0)
                    {
                        blnValidate = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFId, null, 1));
                        return iRetVal;
                    }
                    // A null or empty name skips the uniqueness check completely.
                    if (oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME != null && oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME.Length > 0)
                    {
                        // A fresh DataSet, so only the two filters below apply to this count.
                        oDs1 = new DataSet();
                        CSQLManager.MakeParm(ref oDs1, "WF_TEAM_NAME", CEnumerator.DBManager.DataTypes.STRING, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                        // The NOT_EQUAL on the team's own id excludes the row being updated, so a
                        // team that keeps its current name does not clash with itself.
                        CSQLManager.MakeParm(ref oDs1, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                        // Counts other teams holding the proposed name. For example, renaming team
                        // 12 to a name already used by team 9 gives a count of 1 and a clash,
                        // while team 12 keeping its own name gives 0.
                        if (DBMgr.GetRowCount("WF_TEAM_MST", "WF_TEAM_NAME", oDs1) > 0)
                        {
                            blnValidate = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFTeamNameUniue, null, 1));
                            // Returning here means no stage, link or module problem is reported in
                            // the same call.
                            return iRetVal;
                        }
                    }
                    // When no stages are sent, the whole stage block is skipped, including every
                    // user, group, calendar and origin check.
                    if (oWFTeamMaster.wfTeamStageDetails != null && oWFTeamMaster.wfTeamStageDetails.Count > 0)
                    {
                        parms = new List<string>();
                        parms.Add(iWFId.ToString());
                        // oDs3 holds the workflow's stage ids. It is read once and searched for
                        // each stage in the request.
                        oDs3 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetExistStageIdFromWF, parms));
                        // The workflow must have at least one stage once stages are sent. An empty
                        // result is reported with the WFId message rather than a stage message.
                        if (oDs3 == null || oDs3.Tables.Count == 0 || oDs3.Tables[0].Rows.Count == 0)
                        {
                            blnValidate = false;
                            // This stop happens before any stage in the request is examined.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFId, null, 1));
                            return iRetVal;
                        }
                        // Each stage reads wfTeamStageProperties.STAGE_ID.Value, so an exception
                        // here, such as from a null wfTeamStageProperties, ends in the catch with
                        // UnknownError.
                        for (int j = 0; j < oWFTeamMaster.wfTeamStageDetails.Count; j++)
                        {
                            // The filter is built from an integer, so it needs no quoting. The
                            // first stage that does not belong to the workflow stops validation,
                            // and later stages are not checked.
                            if (oDs3.Tables[0].Select("STAGE_ID = " + oWFTeamMaster.wfTeamStageDetails[j].wfTeamStageProperties.STAGE_ID.Value.ToString()).Length == 0)
                            {
                                blnValidate = false;
                                parms = new List<string>();
                                // The failing stage id is passed into the StageId message.
                                parms.Add(oWFTeamMaster.wfTeamStageDetails[j].wfTeamStageProperties.STAGE_ID.Value.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.StageId, parms, 1));
                                return iRetVal;
                            }
                            // Responsible users are checked for duplicates, then existence, then
                            // calendar, then routing, in that order.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamResUsers != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamResUsers.Count > 0)
                            {
                                // Groups the responsible users by USER_ID and keeps only the keys
                                // that occur more than once. For example, users 5, 7, 5, 5 yield
                                // one key, reported as "User ID (5)".
                                var duplicateResUsers = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamResUsers
                                                  group i by new
                                                  {
                                                      i.USER_ID
                                                  }
                                    into g where g.Count() > 1 select g.Key);
                                // The query is deferred, so Count() and the Select below each run
                                // the grouping again over the same list.
                                if (duplicateResUsers != null && duplicateResUsers.Count() > 0)
                                {
                                    // A duplicate is recorded but does not stop the stage, so its
                                    // lookups below still run.
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    sMsgInfo.Add("User ID ("+ string.Join(",", duplicateResUsers.Select(a => a.USER_ID).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // Distinct sends each id once. For example, users 5, 7, 5 become
                                // "5,7". The query returns, in its "item" column, the ids that
                                // fail the check.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamResUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                                // After Distinct, any non-empty list gives a non-empty string, so
                                // this only skips the lookup when there are no users at all.
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    // The whole distinct list goes in as one replacement value.
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsers, parms));
                                    // Any returned row means at least one listed user failed. The
                                    // ids in the message come from the result rows, not from the
                                    // request.
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        // Field<int> needs the "item" column to hold non-null
                                        // integers. Any other type throws, and that is reported
                                        // through the catch.
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                                // validating InvalideUsersCalendar
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // Uses the same full, distinct user list as the lookup above.
                                    // A failure there does not skip this lookup.
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsersCalendar, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.wfTeamResInvalidCalendar, sMsgInfo, 1));
                                    }
                                }
                                // From here strUserIds holds only users whose OPERATION_ID is 0.
                                // Only those are checked against the team and stage routing.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamResUsers.Where(x => x.OPERATION_ID == 0).Select(x => x.USER_ID.ToString()).Distinct().ToList());
                                // For example, users 5 and 7 with OPERATION_ID 0 and user 9 with
                                // OPERATION_ID 1 give "5,7". If no user has OPERATION_ID 0 the
                                // string is empty and the routing lookup is skipped.
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // The routing check is scoped to this team and to the current
                                    // stage's id.
                                    parms.Add(iWFTeamId.ToString());
                                    // The third value is the current stage's id, read again from
                                    // the request.
                                    parms.Add(oWFTeamMaster.wfTeamStageDetails[j].wfTeamStageProperties.STAGE_ID.Value.ToString());
                                    oDs2 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserOperation, parms));
                                    // Any returned row raises one InvalideOperationRoute message,
                                    // with no id list.
                                    if (oDs2 != null && oDs2.Tables.Count > 0 && oDs2.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalideOperationRoute, null, 1));
                                    }
                                }
                            }
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamResGroups != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamResGroups.Count > 0)
                            {
                                // Groups are compared by GROUP_CODE alone, so two rows with the
                                // same code count as duplicates whatever their other fields hold.
                                var duplicateGroups = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamResGroups
                                                         group i by new
                                                         {
                                                             i.GROUP_CODE
                                                         }
                                    into g where g.Count() > 1 select g.Key);
                                // As with users, a duplicate is recorded and the remaining group
                                // lookups still run.
                                if (duplicateGroups != null && duplicateGroups.Count() > 0)
                                {
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    // For example, codes 3, 3 and 8 give the argument "Group Code
                                    // (3)".
                                    sMsgInfo.Add("Group Code ("+ string.Join(",", duplicateGroups.Select(a => a.GROUP_CODE).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // Unlike the user block, the wrong-group lookup and the routing
                                // lookup both use only groups whose OPERATION_ID is 0.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamResGroups.Where(x => x.OPERATION_ID == 0).Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());
                                // For example, codes 3, 3 and 8 with OPERATION_ID 0 plus code 4
                                // with OPERATION_ID 1 give "3,8", and code 4 is not looked up at
                                // all.
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfWrongGroup, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        // The returned "item" column is read as int, so the
                                        // reported group codes come from the lookup result.
                                        sMsgInfo.Add("Group Code ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        // Invalid group codes are reported with the InvalidUserId
                                        // message and a "Group Code" label.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                                // This uses the same OPERATION_ID 0 group list as the lookup
                                // above.
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    parms.Add(iWFTeamId.ToString());
                                    parms.Add(oWFTeamMaster.wfTeamStageDetails[j].wfTeamStageProperties.STAGE_ID.Value.ToString());
                                    // Takes the group list, the team id and the stage id, in the
                                    // same shape as the user routing lookup.
                                    oDs2 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidGroupOperation, parms));
                                    if (oDs2 != null && oDs2.Tables.Count > 0 && oDs2.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        // Raises one InvalideOperationRouteGroup message, with no
                                        // code list.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalideOperationRouteGroup, null, 1));
                                    }
                                }
                            }
                            // Escalation users get the duplicate, user and calendar checks, plus a
                            // check on their own CALENDAR_ID values, but no routing check.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalUser != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalUser.Count > 0)
                            {
                                var duplicateEscalUsers = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalUser
                                                  group i by new
                                                  {
                                                      i.USER_ID
                                                  }
                                    into g where g.Count() > 1 select g.Key);
                                if (duplicateEscalUsers != null && duplicateEscalUsers.Count() > 0)
                                {
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    sMsgInfo.Add("User ID ("+ string.Join(",", duplicateEscalUsers.Select(a => a.USER_ID).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // Escalation users are checked in full, whatever their
                                // OPERATION_ID.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalUser.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // Same invalid-user lookup as for responsible users, run on
                                    // the full escalation list.
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsers, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsersCalendar, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.wfTeamResInvalidCalendar, sMsgInfo, 1));
                                    }
                                }
                                // Here strUserIds holds calendar ids, not user ids. Any returned
                                // row raises one message that lists no ids.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalUser.Select(x => x.CALENDAR_ID.ToString()).Distinct().ToList());
                                // For example, three escalation users sharing calendar 4 give "4",
                                // so that calendar is looked up once.
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetCalendarMaster, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserCalendarId, null, 1));
                                    }
                                }
                            }
                            // Escalation groups get the duplicate, wrong-group and calendar-id
                            // checks, but no routing check.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalGroup != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalGroup.Count > 0)
                            {
                                var duplicateEscalGroups = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalGroup
                                                   group i by new
                                                   {
                                                       i.GROUP_CODE
                                                   }
                                    into g where g.Count() > 1 select g.Key);
                                if (duplicateEscalGroups != null && duplicateEscalGroups.Count() > 0)
                                {
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    // Duplicate escalation group codes are listed in the message
                                    // the same way as responsible group codes.
                                    sMsgInfo.Add("Group Code ("+ string.Join(",", duplicateEscalGroups.Select(a => a.GROUP_CODE).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // Escalation groups are checked in full, whatever their
                                // OPERATION_ID.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalGroup.Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // The full distinct code list is used, since escalation groups
                                    // are not filtered by OPERATION_ID.
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfWrongGroup, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("Group Code ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                                // Here strUserIds holds the escalation groups' calendar ids. Any
                                // returned row raises one message without a list.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamEscalGroup.Select(x => x.CALENDAR_ID.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // The same calendar lookup as for escalation users, now on the
                                    // groups' calendar ids.
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetCalendarMaster, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserCalendarId, null, 1));
                                    }
                                }
                            }
                            // Customer-mail users get the duplicate, user and user-calendar
                            // checks, but not the calendar-id check done for escalation users.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResUser != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResUser.Count > 0)
                            {
                                // This variable exists only in this block, so reusing the name
                                // from the escalation block causes no clash.
                                var duplicateEscalUsers = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResUser
                                                           group i by new
                                                           {
                                                               i.USER_ID
                                                           }
                                    into g where g.Count() > 1 select g.Key);
                                if (duplicateEscalUsers != null && duplicateEscalUsers.Count() > 0)
                                {
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    sMsgInfo.Add("User ID ("+ string.Join(",", duplicateEscalUsers.Select(a => a.USER_ID).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // The full distinct list of customer-mail users feeds both lookups
                                // below.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResUser.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsers, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfInvalideUsersCalendar, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("User ID ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.wfTeamResInvalidCalendar, sMsgInfo, 1));
                                    }
                                }
                            }
                            // Customer-mail groups get only the duplicate and wrong-group checks.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResGroup != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResGroup.Count > 0)
                            {
                                // Scoped to this block, like the customer-mail user query above.
                                var duplicateEscalGroups = (from i in oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResGroup
                                                            group i by new
                                                            {
                                                                i.GROUP_CODE
                                                            }
                                    into g where g.Count() > 1 select g.Key);
                                if (duplicateEscalGroups != null && duplicateEscalGroups.Count() > 0)
                                {
                                    blnValidate = false;
                                    sMsgInfo = new List<string>();
                                    sMsgInfo.Add("Group Code ("+ string.Join(",", duplicateEscalGroups.Select(a => a.GROUP_CODE).ToArray()) +")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.DuplicateRow, sMsgInfo, 1));
                                }
                                // Every customer-mail group is included, whatever its
                                // OPERATION_ID.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamCustMailResGroup.Select(x => x.GROUP_CODE.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetListOfWrongGroup, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        sMsgInfo = new List<string>();
                                        sMsgInfo.Add("Group Code ("+ string.Join(",", oDs1.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) +")");
                                        // As for the other group lists, invalid codes are reported
                                        // with the InvalidUserId message.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidUserId, sMsgInfo, 1));
                                    }
                                }
                            }
                            // Origin links are only run through the origin lookup. No duplicate
                            // check is made on them.
                            if (oWFTeamMaster.wfTeamStageDetails[j].wfTeamOriginLink != null && oWFTeamMaster.wfTeamStageDetails[j].wfTeamOriginLink.Count > 0)
                            {
                                // Here strUserIds holds origin ids. Any row returned by the lookup
                                // raises one InvalideOriginId message.
                                strUserIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[j].wfTeamOriginLink.Select(x => x.ORIGIN_ID.ToString()).Distinct().ToList());
                                if (strUserIds.Length > 0)
                                {
                                    parms = new List<string>();
                                    parms.Add(strUserIds);
                                    // The distinct origin ids go in as one value. For example,
                                    // origins 2, 2 and 6 give "2,6".
                                    oDs1 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetWorkOriginMaster, parms));
                                    if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                    {
                                        blnValidate = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalideOriginId, null, 1));
                                    }
                                }
                            }
                        }
                    }
                    // validate wfTeamStageLinkDetails
                    if (oWFTeamMaster.wfTeamStageLinkDetails != null && oWFTeamMaster.wfTeamStageLinkDetails.Count > 0)
                    {
                        // The workflow's links are read once, outside the loop, and every link in
                        // the request is matched against that single result.
                        parms = new List<string>();
                        // The lookup uses the workflow id taken from the stored team row, not any
                        // id from the request.
                        parms.Add(iWFId.ToString());
                        oDs4 = DBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.GetExistLinkIdFromWF, parms));
                        // A workflow without links rejects any link list and returns with the WFId
                        // message.
                        if (oDs4 == null || oDs4.Tables.Count == 0 || oDs4.Tables[0].Rows.Count == 0)
                        {
                            // Reached only when links were sent. No message about a particular
                            // link is added here.
                            blnValidate = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFId, null, 1));
                            return iRetVal;
                        }
                        // Link checks run after every stage, so stage problems already recorded
                        // stay in the messages even when a link check returns early.
                        for (int l = 0; l < oWFTeamMaster.wfTeamStageLinkDetails.Count; l++)
                        {
                            // A missing id or an id below 1 adds a message, and the loop moves
                            // on to the next link.
                            if (!oWFTeamMaster.wfTeamStageLinkDetails[l].LINK_ID.HasValue || oWFTeamMaster.wfTeamStageLinkDetails[l].LINK_ID.Value < 1)
                            {
                                blnValidate = false;
                                // The WFTeamLinkId message carries no link id, so each such link
                                // adds an identical message.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFTeamLinkId, null, 1));
                                // Skipping also avoids the membership check below, which reads
                                // LINK_ID.Value and would throw on a missing id.
                                continue;
                            }
                            // Each link must belong to the team's workflow. The first link that
                            // does not stops validation.
                            if (oDs4.Tables[0].Select("LINK_ID = " + oWFTeamMaster.wfTeamStageLinkDetails[l].LINK_ID.Value.ToString()).Length == 0)
                            {
                                // Links after this one are not checked.
                                blnValidate = false;
                                parms = new List<string>();
                                // The failing link id goes into the WFMasterLinkId message.
                                parms.Add(oWFTeamMaster.wfTeamStageLinkDetails[l].LINK_ID.Value.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.WFMasterLinkId, parms, 1));
                                return iRetVal;
                            }

                        }
                    }
                    // validate wfTeamLinkModules
                    if (oWFTeamMaster.wfTeamLinkModules != null && oWFTeamMaster.wfTeamLinkModules.Count > 0)
                    {
                        // Problems with modules are collected rather than stopping the loop, so
                        // every module row is visited.
                        for (int k = 0; k < oWFTeamMaster.wfTeamLinkModules.Count; k++)
                        {
                            // Only module rows whose OPERATION_ID is 0 are checked. Other rows
                            // pass through unchecked.
                            if (oWFTeamMaster.wfTeamLinkModules[k].OPERATION_ID == 0)
                            {
                                parms = new List<string>();
                                // MODULE_ID.Value throws for a missing module id, ending in the
                                // catch. This parms list is the argument for both messages in this
                                // iteration.
                                parms.Add(oWFTeamMaster.wfTeamLinkModules[k].MODULE_ID.Value.ToString());
                                // check mode_id is right
                                if (!Enum.IsDefined(typeof(CEnumerator.Objects), oWFTeamMaster.wfTeamLinkModules[k].MODULE_ID.Value))
                                {
                                    // An undefined module id is recorded, but the in-use count
                                    // below still runs for the same module.
                                    blnValidate = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.InvalidModuleSelect, parms, 1));
                                }
                                // check the module is already linked to this team
                                oDs1 = new DataSet();
                                // A fresh DataSet per module, so only this team and this module
                                // filter the count.
                                CSQLManager.MakeParm(ref oDs1, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT, iWFTeamId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDs1, "MODULE_ID", CEnumerator.DBManager.DataTypes.INT, oWFTeamMaster.wfTeamLinkModules[k].MODULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // Any existing WF_MODULE_MANGER row for this team and module
                                // counts as the module already being in use.
                                if (DBMgr.GetRowCount("WF_MODULE_MANGER", "WF_TEAM_ID", oDs1) > 0)
                                {
                                    // For example, adding module 15 to team 12 when
                                    // WF_MODULE_MANGER already holds a row for team 12 and module
                                    // 15 gives a count of 1 and the ModuleIsInUse message.
                                    blnValidate = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.ModuleIsInUse, parms, 1));
                                }
                            }
                        }
                    }
                    // blnValidate is only ever set to false, never back to true. Any collected
                    // problem therefore keeps the result at DB_FAILED, even when processing
                    // reaches the end.
                    if (blnValidate)
                    {
                        // Reached only when no early return, no exception and no collected problem
                        // occurred.
                        iRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed into the UnknownError message. The result stays
                // DB_FAILED, because no exception can occur after SUCCESS is set.
                sMsgInfo = new List<string>(); sMsgInfo.Add(ex.Message);
                // Messages already added before the exception stay on the baton alongside this
                // one.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.XAMW_BIZ, (int)CEnumerator.UnknownError, sMsgInfo, 1));
            }
            finally
            {
                // The finally block also runs on the early returns, so the FINISH diagnosis always
                // follows the BIZ diagnosis started above.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);
                // Clearing these locals does not change iRetVal, which is returned after this
                // block.
                Diag = null;
                DBMgr = null;
                tools = null;
                sMsgInfo = null;
                oDs1 = null;
                oDs2 = null;
                oDs3 = null;
                oDs4 = null;
                oDs5 = null;
                oDs = null;
            }
            // A run that passes through the catch, or ends with a collected problem, returns
            // DB_FAILED here. Only a clean run returns SUCCESS.
            return iRetVal;
        }
    }
}
