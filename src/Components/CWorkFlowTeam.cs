/*
 * Keeps workflow teams, their members by role and their linked origins. One Read call runs eight
 * queries, and their table order is the order the detail method maps into the team's lists. Saving
 * writes the team row first, then rebuilds its members and origins in one Execute batch. That
 * batch deletes every existing member and origin row and inserts only the listed ones that are not
 * marked Delete.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// The workflow teams (WF_TEAM_MSTR) with their members (WF_TEAM_MEMBERS: users and groups as
    /// responsible RES, escalation ESCAL or custom mail MAIL) and linked origins (WF_TEAM_ORIGINS).
    /// </summary>
    public class CWorkFlowTeam : CDBoc
    {
        /// <summary>Every team.</summary>
        public DataSet GetWorkFlowTeamData()
        {
            return Read("SELECT * FROM WF_TEAM_MSTR ORDER BY TEAM_NAME");
        }

        /// <summary>A team of a plant (-1: of any) with its members and origins, or null.</summary>
        public WorkFlowTeam GetWorkFlowTeamDetails(int iTramSeqID, int iPlantId)
        {
            // The text ends in "AND " so each query below can add its own condition. {1} takes the
            // member type text RES, ESCAL or MAIL.
            const string MEMBERS = "SELECT USER_ID, GROUP_CODE FROM WF_TEAM_MEMBERS WHERE TEAM_SEQ_ID = {0} AND MEMBER_TYPE = {1} AND ";
            // The result tables come back in this order: 0 the team, 1 to 3 the users for RES,
            // ESCAL and MAIL, 4 to 6 the groups in the same order, and 7 the origins. The indexes
            // below depend on it.
            DataSet oData = Read(Sql("SELECT * FROM WF_TEAM_MSTR WHERE TEAM_SEQ_ID = {0} AND " + Match("PLANT_ID", 1), iTramSeqID, iPlantId),
                Sql(MEMBERS + "USER_ID IS NOT NULL", iTramSeqID, "RES"), Sql(MEMBERS + "USER_ID IS NOT NULL", iTramSeqID, "ESCAL"), Sql(MEMBERS + "USER_ID IS NOT NULL", iTramSeqID, "MAIL"),
                Sql(MEMBERS + "GROUP_CODE IS NOT NULL", iTramSeqID, "RES"), Sql(MEMBERS + "GROUP_CODE IS NOT NULL", iTramSeqID, "ESCAL"), Sql(MEMBERS + "GROUP_CODE IS NOT NULL", iTramSeqID, "MAIL"),
                Sql("SELECT ORIGIN_ID FROM WF_TEAM_ORIGINS WHERE TEAM_SEQ_ID = {0}", iTramSeqID));
            // This is null when no team matches the id and plant, and then no member list is
            // filled.
            WorkFlowTeam oTeam = ToObject<WorkFlowTeam>(oData.Tables[0]);
            if (oTeam != null)
            {
                oTeam.wfTeamResUsers = ToList<WfTeamResUsers>(oData.Tables[1]);
                oTeam.wfTeamEscalUsers = ToList<WfTeamEscalUsers>(oData.Tables[2]);
                oTeam.wfTeamCustMailUsers = ToList<WfTeamCustMailUsers>(oData.Tables[3]);
                oTeam.wfTeamResGroups = ToList<WfTeamResGroups>(oData.Tables[4]);
                oTeam.wfTeamEscalGroups = ToList<WfTeamEscalGroups>(oData.Tables[5]);
                oTeam.wfTeamCustMailGroups = ToList<WfTeamCustMailGroups>(oData.Tables[6]);
                oTeam.wfTeamOrgLinks = ToList<WfTeamOrgLinks>(oData.Tables[7]);
            }
            return oTeam;
        }

        /// <summary>
        /// Adds (no TEAM_SEQ_ID) or changes a team and sets its members and origins to the listed
        /// ones (those with OPERATION_ID Delete left out). Returns the TEAM_SEQ_ID, or -1.
        /// </summary>
        public int SaveWorkFlowTeam(WorkFlowTeam oWorkFlowTeam)
        {
            // The team row is saved first because its id, new or existing, is the key of every
            // member and origin row inserted after it.
            int iTeam = Save("WF_TEAM_MSTR", "TEAM_SEQ_ID", oWorkFlowTeam.TEAM_SEQ_ID, false, ("TEAM_NAME", oWorkFlowTeam.TEAM_NAME), ("PLANT_ID", oWorkFlowTeam.PLANT_ID));
            // If the team save fails, the method returns -1 and member and origin rows are left as
            // they were.
            if (iTeam <= 0)
            {
                return -1;
            }
            int iDelete = (int)CEnumerator.Action.DELETE;
            const string USER = "INSERT INTO WF_TEAM_MEMBERS (TEAM_SEQ_ID, MEMBER_TYPE, USER_ID) VALUES ({0}, {1}, {2})";
            const string GROUP = "INSERT INTO WF_TEAM_MEMBERS (TEAM_SEQ_ID, MEMBER_TYPE, GROUP_CODE) VALUES ({0}, {1}, {2})";
            // Both deletes come before the inserts, so the result is exactly the listed set. For
            // example, RES users 5 and 9 with 9 marked Delete leave only user 5 as RES.
            List<SQL> oStatements = new List<SQL> { Sql("DELETE FROM WF_TEAM_MEMBERS WHERE TEAM_SEQ_ID = {0}", iTeam), Sql("DELETE FROM WF_TEAM_ORIGINS WHERE TEAM_SEQ_ID = {0}", iTeam) };
            // A null list counts as empty. Since the deletes above still run, that role ends up
            // with no members at all.
            oStatements.AddRange((oWorkFlowTeam.wfTeamResUsers ?? new List<WfTeamResUsers>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(USER, iTeam, "RES", x.USER_ID)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamEscalUsers ?? new List<WfTeamEscalUsers>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(USER, iTeam, "ESCAL", x.USER_ID)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamCustMailUsers ?? new List<WfTeamCustMailUsers>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(USER, iTeam, "MAIL", x.USER_ID)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamResGroups ?? new List<WfTeamResGroups>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(GROUP, iTeam, "RES", x.GROUP_CODE)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamEscalGroups ?? new List<WfTeamEscalGroups>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(GROUP, iTeam, "ESCAL", x.GROUP_CODE)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamCustMailGroups ?? new List<WfTeamCustMailGroups>()).Where(x => x.OPERATION_ID != iDelete).Select(x => Sql(GROUP, iTeam, "MAIL", x.GROUP_CODE)));
            oStatements.AddRange((oWorkFlowTeam.wfTeamOrgLinks ?? new List<WfTeamOrgLinks>()).Where(x => x.OPERATION_ID != iDelete)
                .Select(x => Sql("INSERT INTO WF_TEAM_ORIGINS (TEAM_SEQ_ID, ORIGIN_ID) VALUES ({0}, {1})", iTeam, x.ORIGIN_ID)));
            // A negative batch result gives -1. Otherwise the method returns the team id.
            return Execute(oStatements) < 0 ? -1 : iTeam;
        }
    }
}
