//------------------------------------------------------------------------------
//----- CChecklistManager ------------------------------------------------------
//------------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Modules;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Applies a batch of checklist reassignment requests to routing triggers. It returns
        /// EXE_SUCCESSFULL only when every entry is handled. A failure returns the initial -1. An
        /// entry that is blocked by the trigger's state, or that would add a user who is already
        /// assigned, returns EXE_READ. Entries handled before a stop have already had their
        /// statements executed.
        /// </summary>
        public ReturnCode ManageReassign(List<ReassignChecklistUser> oReassignChecklistUser)
        {
            // Every early return before the final assignment hands back this -1. The exception
            // path also returns -1, because nothing else assigns the code until a blocked entry or
            // full success.
            ReturnCode ReturnCode = (ReturnCode)(-1);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oSearchParms = null;
            DataSet oDS = null;
            string sSQL = string.Empty;
            List<string> oParameter = null;
            List<string> oStringParms = null;
            List<string> sErrs = null;
            List<SQL> oSQLs = null;
            int iStatus = -1;
            int iApprovalOfStage = -1;
            int iChecklistTriggerId = -1;
            DataSet oSelectSQL = null;
            int iExt = -1;
            DataSet oDataSet = null;
            int iChecklistTriggerUser = -1;
            Wrench_Shared.CEnumerator.Checklist.Operations iChecklistStatusOperation;
            int iTriggerId = -1;
            int iOldUserId = -1;
            int iNewUserId = -1;
            List<ReassignChecklistUser> oReassignChecklistUser1 = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.StartOfMethod);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null list is a business-rule failure: a message is added and -1 is returned.
                // An empty list skips the loop and ends as EXE_SUCCESSFULL.
                if (oReassignChecklistUser == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CHECKLIST, BIZ, null), "");
                    return ReturnCode;
                }
                oReassignChecklistUser1 = new List<ReassignChecklistUser>();
                // Entries are processed in ascending OPERATION_ID order, not input order. For
                // example, a REMOVE and an APPROVE for the same trigger run in their enum order,
                // whichever way the caller listed them.
                oReassignChecklistUser1 = oReassignChecklistUser.OrderBy(x => x.OPERATION_ID).ToList();
                for (int i = 0; i < oReassignChecklistUser1.Count; i++)
                {
                    // ROUTING_ID is used as the trigger id. It is combined with the ROUTING module
                    // code in each lookup below.
                    iTriggerId = -1;
                    iTriggerId = oReassignChecklistUser1[i].ROUTING_ID;
                    iChecklistStatusOperation = (Wrench_Shared.CEnumerator.Checklist.Operations)oReassignChecklistUser1[i].OPERATION_ID;
                    // A missing old or new user becomes -1. The branches below use old user > 0
                    // versus <= 0 to separate removal and notification from a fresh approval
                    // assignment.
                    iOldUserId = (oReassignChecklistUser1[i].OLD_USER_ID != null) ? oReassignChecklistUser1[i].OLD_USER_ID.Value : -1;
                    iNewUserId = (oReassignChecklistUser1[i].NEW_USER_ID != null) ? oReassignChecklistUser1[i].NEW_USER_ID.Value : -1;

                    // A trigger id of zero or below stops the whole batch with a message and -1.
                    // Earlier entries in the sorted list stay applied.
                    if (iTriggerId < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CHECKLIST, BIZ, null), "");
                        return ReturnCode;
                    }

                    oSQLs = new List<SQL>();
                    oParameter = new List<string>();
                    oParameter.Add(iTriggerId.ToString());
                    oParameter.Add(((Int32)Modules.ROUTING).ToString());
                    // First gate: the REASSIGN_CHECKLIST query for this trigger and module. If it
                    // returns no row, or EXT does not parse, processing continues.
                    sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Operations.REASSIGN_CHECKLIST));
                    oSelectSQL = new DataSet();
                    oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                    oSelectSQL = oDBManager.GetData(oSQLs);
                    if (oSelectSQL != null && oSelectSQL.Tables.Count > 0 && oSelectSQL.Tables[0].Rows.Count > 0)
                    {
                        // A parsed EXT below 1 blocks reassignment. The method returns EXE_READ
                        // without touching this or later entries. For example, EXT "0" returns
                        // EXE_READ, and EXT "2" carries on.
                        if (int.TryParse(oSelectSQL.Tables[0].Rows[0]["EXT"].ToString(), out iExt) && iExt < 1)
                        {
                            ReturnCode = (ReturnCode)(EXE_READ);
                            return ReturnCode;
                        }
                    }

                    oSQLs = new List<SQL>();
                    oParameter = new List<string>();
                    oParameter.Add(iTriggerId.ToString());
                    // Second gate: GET_VALIDATE must return a row for the trigger. It supplies the
                    // status and the approval stage that choose which statements run.
                    sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.GET_VALIDATE));
                    oSelectSQL = new DataSet();
                    oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                    oSelectSQL = oDBManager.GetData(oSQLs);
                    // No validation row means the trigger cannot be checked. A VALIDATE message is
                    // added and -1 is returned.
                    if (oSelectSQL == null || oSelectSQL.Tables.Count < 1 || oSelectSQL.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CHECKLIST, VALIDATE, null), "");
                        return ReturnCode;
                    }
                    else
                    {
                        // int.TryParse writes 0 when parsing fails. A null or empty STATUS
                        // therefore reads as 0 and passes the status check below.
                        int.TryParse(oSelectSQL.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                        // On a failed parse this also becomes 0, not -1. The "case -1" labels
                        // below match only a stored value of -1, and an unparseable stage falls to
                        // the default branch.
                        int.TryParse(oSelectSQL.Tables[0].Rows[0]["APPROVAL_OF_STAGE"].ToString(), out iApprovalOfStage);
                    }
                    // Only a status of 0 allows changes. Any other value returns EXE_READ, for
                    // example status 1 gives EXE_READ.
                    if (iStatus != 0)
                    {
                        ReturnCode = (ReturnCode)(EXE_READ);
                        return ReturnCode;
                    }
                    #region Reassign Old User and New User
                    // Removal branch: requires an existing old user and the REMOVE operation. The
                    // parameters are trigger id, ROUTING module and old user id, in that order,
                    // matching the statements fetched below.
                    if (iOldUserId > 0 && iChecklistStatusOperation == Wrench_Shared.CEnumerator.Checklist.Operations.REMOVE)
                    {
                        oStringParms = new List<string>();
                        oParameter = new List<string>();
                        oParameter.Add(iTriggerId.ToString());
                        oParameter.Add(((Int32)Modules.ROUTING).ToString());
                        oParameter.Add(iOldUserId.ToString());
                        // The approval stage chooses the statement set. Online approval, manual
                        // approval initiated and -1 update only the user checklist status. Any
                        // other stage also runs GET_CHECKLIST_DETAIL and UPDATE_USER_CHECKLIST,
                        // with the same three parameters.
                        switch (iApprovalOfStage)
                        {
                            case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.ONLINE_APPROVAL:
                            case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.MANUAL_APPROVAL_INTIATED:
                            case -1:
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_USER_CHECKLIST_STATUS, oParameter));
                                break;
                            default:
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Operations.GET_CHECKLIST_DETAIL, oParameter));
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_USER_CHECKLIST_STATUS, oParameter));
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_USER_CHECKLIST, oParameter));
                                break;
                        }
                        // The statements run together in one ExecuteSQL call. A result of -1
                        // aborts the batch with -1.
                        if (oStringParms.Count > 0)
                        {

                            if ((Int32)oDBManager.ExecuteSQL(oStringParms) == -1)
                            {
                                return ReturnCode;
                            }
                        }
                    }

                    // Notification branch: requires an existing old user and the NOTIFICATION
                    // operation. The three branches test different operations, so at most one of
                    // them runs for an entry.
                    if (iOldUserId > 0 && iChecklistStatusOperation == Wrench_Shared.CEnumerator.Checklist.Operations.NOTIFICATION)
                    {
                        oSQLs = new List<SQL>();
                        oParameter = new List<string>();
                        oParameter.Add(iTriggerId.ToString());
                        oParameter.Add(((Int32)Modules.ROUTING).ToString());
                        // GET_DETAIL lists the users already on this trigger. It is used to reject
                        // a new user who is already present.
                        oSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Operations.GET_DETAIL), Parameter = oParameter });
                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(oSQLs);
                        // The DataTable filter compares TRIGGERED_USER_ID with the new user id as
                        // a number. A match returns EXE_READ. A missing new user becomes the
                        // filter "= -1", which matches only a stored -1.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0
                            && oDataSet.Tables[0].Select("TRIGGERED_USER_ID = " + iNewUserId).Length != 0)
                        {
                            ReturnCode = (ReturnCode)EXE_READ;
                            return ReturnCode;
                        }
                        // The parameter order here differs from the removal branch: new user,
                        // trigger id, ROUTING module, old user. The notify statements expect this
                        // order.
                        oStringParms = new List<string>();
                        oParameter = new List<string>();
                        oParameter.Add(iNewUserId.ToString());
                        oParameter.Add(iTriggerId.ToString());
                        oParameter.Add(((Int32)Modules.ROUTING).ToString());
                        oParameter.Add(iOldUserId.ToString());
                        // The same stage grouping as removal. The listed stages only update the
                        // notify status. Other stages also run UPDATE_CHECKLIST_NOTIFY_USER.
                        switch (iApprovalOfStage)
                        {
                            case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.ONLINE_APPROVAL:
                            case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.MANUAL_APPROVAL_INTIATED:
                            case -1:
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_USER_CHECKLIST_NOTIFY_STATUS, oParameter));
                                break;
                            default:
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_USER_CHECKLIST_NOTIFY_STATUS, oParameter));
                                oStringParms.Add(CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.UPDATE_CHECKLIST_NOTIFY_USER, oParameter));
                                break;
                        }
                        if (oStringParms.Count > 0)
                        {

                            if ((Int32)oDBManager.ExecuteSQL(oStringParms) == -1)
                            {
                                return ReturnCode;
                            }
                        }
                    }

                    // Approval branch: no old user (the id is -1 or zero) and the APPROVE
                    // operation. The new user is attached to every checklist assignment of the
                    // trigger.
                    if (iOldUserId <= 0 && iChecklistStatusOperation == Wrench_Shared.CEnumerator.Checklist.Operations.APPROVE)
                    {
                        oSQLs = new List<SQL>();
                        oParameter = new List<string>();
                        oParameter.Add(iTriggerId.ToString());
                        oParameter.Add(((Int32)Modules.ROUTING).ToString());
                        sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Operations.GET_DETAIL));
                        oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(oSQLs);
                        // The same duplicate-user check as the notification branch. A new user
                        // already on the trigger returns EXE_READ before any statement is built.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0
                            && oDataSet.Tables[0].Select("TRIGGERED_USER_ID = " + iNewUserId).Length != 0)
                        {
                            ReturnCode = (ReturnCode)EXE_READ;
                            return ReturnCode;
                        }

                        oSQLs = new List<SQL>();
                        oParameter = new List<string>();
                        oParameter.Add(iTriggerId.ToString());
                        oParameter.Add(((Int32)Modules.ROUTING).ToString());
                        // CHECKLIST_ASSIGN returns one row per checklist assignment of the
                        // trigger. Each row yields its own set of statements below.
                        sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.CHECKLIST_ASSIGN));
                        oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(oSQLs);
                        // With no assignment rows nothing is built or executed, and the entry
                        // counts as handled.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            // Statements from all assignment rows collect in this one list. They
                            // run in a single ExecuteSQL call after the loop.
                            oStringParms = new List<string>();
                            for (int j = 0; j < oDataSet.Tables[0].Rows.Count; j++)
                            {
                                // A CHECKLIST_TRIGGER_ID that does not parse becomes 0. That 0 is
                                // then used as the trigger id in the statements for that row.
                                int.TryParse(oDataSet.Tables[0].Rows[j]["CHECKLIST_TRIGGER_ID"].ToString(), out iChecklistTriggerId);
                                // The stage is the same for every row of this loop, so all rows
                                // take the same case.
                                switch (iApprovalOfStage)
                                {
                                    case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.ONLINE_APPROVAL:
                                    case (Int32)Wrench_Shared.CEnumerator.ApprovalStage.MANUAL_APPROVAL_INTIATED:
                                    case -1:
                                        // For these stages the existing checklist trigger is
                                        // reused. Only a CHECKLIST_TRIGGER_USERS statement is
                                        // built, pairing that trigger id with the new user.
                                        oSearchParms = new DataSet();
                                        CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_TRIGGER_ID", DBManager.DataTypes.Number, iChecklistTriggerId.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGERED_USER_ID", DBManager.DataTypes.Number,
                                                                                            iNewUserId.ToString(), DBManager.DBOperators.Equals);
                                        oStringParms.Add(CSQLManager.GetSQL("CHECKLIST_TRIGGER_USERS", oSearchParms));
                                        break;
                                    // For other stages a new checklist trigger is created for the
                                    // new user: a header, copies of the detail items, and a user
                                    // row, all under a freshly allocated id.
                                    default:
                                        oSQLs = new List<SQL>();
                                        oParameter = new List<string>();
                                        oParameter.Add(iChecklistTriggerId.ToString());
                                        // GET fetches the existing item rows for this assignment's
                                        // checklist trigger. The loop below copies them under the
                                        // new id.
                                        sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Checklist_Assign.GET));
                                        oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                                        oDS = new DataSet();
                                        oDS = oDBManager.GetData(oSQLs);
                                        // One new id is allocated per assignment row. The header,
                                        // detail and user statements below all share this id,
                                        // which ties them together.
                                        iChecklistTriggerUser = GetNextId(Wrench_Shared.CEnumerator.Checklist.Identifiers.PS_TS_CHECKLIST_TRIGGER_HDR, 1);
                                        oSearchParms = new DataSet();
                                        CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_TRIGGER_ID", DBManager.DataTypes.Number, iChecklistTriggerUser.ToString(), DBManager.DBOperators.Equals);
                                        // These header values are copied from the assignment row,
                                        // except the trigger id, status and time. A row with
                                        // CHECKLIST_ASSIGN_ID 12 and OBJECT_REV_NO 3 gives a
                                        // header carrying 12 and 3 under the new id.
                                        CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_ASSIGN_ID", DBManager.DataTypes.Number, oDataSet.Tables[0].Rows[j]["CHECKLIST_ASSIGN_ID"].ToString(), DBManager.DBOperators.Equals);
                                        // The new header always starts in PENDING status, whatever
                                        // status the copied assignment had.
                                        CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_STATUS", DBManager.DataTypes.Number, ((Int32)(Wrench_Shared.CEnumerator.Checklist.EffectiveStatus.PENDING)).ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "OBJECT_REV_NO", DBManager.DataTypes.Number,
                                                                     oDataSet.Tables[0].Rows[j]["OBJECT_REV_NO"].ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGERED_USER_ID", DBManager.DataTypes.Number,
                                                                                            iNewUserId.ToString(), DBManager.DBOperators.Equals);
                                        // The trigger time is the current time to the second,
                                        // converted to text for the parameter.
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGERED_ON", DBManager.DataTypes.DateTime,
                                                                                                   oTools.GetDate(TimeAccuracy.Second, false, CustomDateFormat.None).ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "RECURRING_ENTRY", DBManager.DataTypes.Number,
                                                                        oDataSet.Tables[0].Rows[j]["RECURRING_ENTRY"].ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGER_OBJECT_TYPE", DBManager.DataTypes.Number,
                                                                   oDataSet.Tables[0].Rows[j]["TRIGGER_OBJECT_TYPE"].ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGER_OBJECT_ID", DBManager.DataTypes.Number,
                                                                                oDataSet.Tables[0].Rows[j]["TRIGGER_OBJECT_ID"].ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "VALIDATE_EVENT", DBManager.DataTypes.Number,
                                                                           oDataSet.Tables[0].Rows[j]["VALIDATE_EVENT"].ToString(), DBManager.DBOperators.Equals);

                                        // The header statement is added before its detail and user
                                        // statements. The batch keeps the order header, details,
                                        // user for each assignment row.
                                        oStringParms.Add(CSQLManager.GetSQL("CHECKLIST_TRIGGER_HDR", oSearchParms));
                                        //-----------Check list Detail-------
                                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                        {
                                            // One detail statement is built per item row. Item id,
                                            // parent item, active flag, manual description and
                                            // rule are copied, and the trigger id is replaced with
                                            // the new id.
                                            for (int k = 0; k < oDS.Tables[0].Rows.Count; k++)
                                            {
                                                oSearchParms = new DataSet();
                                                CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_TRIGGER_ID", DBManager.DataTypes.Number, iChecklistTriggerUser.ToString(), DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_ITEM_ID", DBManager.DataTypes.Number, oDS.Tables[0].Rows[k]["CHECKLIST_ITEM_ID"].ToString(), DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oSearchParms, "PARENT_ITEM_ID", DBManager.DataTypes.Number, oDS.Tables[0].Rows[k]["PARENT_ITEM_ID"].ToString(), DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oSearchParms, "IS_ACTIVE", DBManager.DataTypes.Number, oDS.Tables[0].Rows[k]["IS_ACTIVE"].ToString(), DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oSearchParms, "MANUAL_ITEM_DESCRIPTION", DBManager.DataTypes.String, oDS.Tables[0].Rows[k]["MANUAL_ITEM_DESCRIPTION"].ToString(), DBManager.DBOperators.Equals);
                                                CSQLManager.MakeParm(ref oSearchParms, "RULE_ID", DBManager.DataTypes.Number, oDS.Tables[0].Rows[k]["RULE_ID"].ToString(), DBManager.DBOperators.Equals);
                                                oStringParms.Add(CSQLManager.GetSQL("CHECKLIST_TRIGGER_DTL", oSearchParms));
                                            }
                                        }

                                        // The new trigger is linked to the new user through
                                        // CHECKLIST_TRIGGER_USERS.
                                        oSearchParms = new DataSet();
                                        CSQLManager.MakeParm(ref oSearchParms, "CHECKLIST_TRIGGER_ID", DBManager.DataTypes.Number,
                                                                 iChecklistTriggerUser.ToString(), DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oSearchParms, "TRIGGERED_USER_ID", DBManager.DataTypes.Number,
                                                                                            iNewUserId.ToString(), DBManager.DBOperators.Equals);
                                        oStringParms.Add(CSQLManager.GetSQL("CHECKLIST_TRIGGER_USERS", oSearchParms));
                                        break;
                                }

                            }
                            if (oStringParms.Count > 0)
                            {
                                // The whole collected batch for this entry runs at once. A result
                                // of -1 returns -1 and leaves later entries unprocessed.
                                if ((Int32)oDBManager.ExecuteSQL(oStringParms) == -1)
                                {
                                    return ReturnCode;
                                }
                            }
                        }
                    }
                    #endregion
                }
                // Reached only when every entry passed its gates and every executed batch
                // succeeded.
                ReturnCode = (ReturnCode)EXE_SUCCESSFULL;
            }
            catch (Exception oException)
            {
                // An exception becomes an EXCEPTION message carrying its text. The return code
                // stays -1.
                sErrs = new List<string>();
                sErrs.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CHECKLIST, EXCEPTION, sErrs), "");
            }
            finally
            {
                // The end-of-method diagnosis runs on every exit: early returns, the exception
                // path and normal completion.
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.EndOfMethod);
                oDiagnostic = null;
                oDBManager = null;
                oTools = null;
                oSearchParms = null;
                oDS = null;
                oParameter = null;
                sErrs = null;
                oStringParms = null;
                oDataSet = null;
                oSQLs = null;
            }
            return ReturnCode;
        }
        /// <summary>
        /// Closes every checklist trigger that the auto-close query finds for a trigger object, its
        /// type, the current user and a validate event. Each one goes through CloseChecklist with
        /// the remark "Auto close". The method returns EXE_SUCCESSFULL when all closures succeed or
        /// none are found, and -1 otherwise.
        /// </summary>
        public ReturnCode AutoCloseChecklist(ChecklistAutoClosureDetail oCloseCheckList)
        {
            // This stays -1 on the null-input, failed-closure and exception paths.
            ReturnCode functionReturnCode = (ReturnCode)(-1);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            ChecklistClosureDetail oClosureDetail = null;
            string sSQL = string.Empty;
            List<string> oParameter = null;
            List<string> sErrs = null;
            List<SQL> oSQLs = null;
            try
            {

                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.StartOfMethod);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                // A null request adds a business-rule message and returns -1 without querying.
                if (oCloseCheckList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CHECKLIST, BIZ, null), "");
                    return functionReturnCode;
                }
                CDBManager oDBHandlerConnection = new CDBManager(ref moBaton);
                oParameter = new List<string>();
                // The parameter order matches what CHECKLIST_GET_AUTO_CLOSE expects: object id,
                // object type, current user id, validate event.
                oParameter.Add(oCloseCheckList.TRIGGER_OBJECT_ID.ToString());
                oParameter.Add(oCloseCheckList.TRIGGER_OBJECT_TYPE.ToString());
                // The user comes from the shared moBaton context, not from the request, so results
                // depend on who is calling.
                oParameter.Add(moBaton.iUserId.ToString());
                oParameter.Add(oCloseCheckList.VALIDATE_EVENT.ToString());
                sSQL = CSQLManager.GetSQL(Modules.CHECKLIST, (Int32)(Wrench_Shared.CEnumerator.Checklist.Operations.CHECKLIST_GET_AUTO_CLOSE));
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL() { Query = sSQL, Parameter = oParameter });
                oDS = new DataSet();
                oDS = oDBHandlerConnection.GetData(oSQLs);
                // No matching rows means nothing to close, and the method reports success.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDS.Tables[0].Rows.Count; i++)
                    {
                        oClosureDetail = new ChecklistClosureDetail();
                        // A direct cast unboxes the column value. The value must be a boxed Int32.
                        // A DBNull or another numeric type throws, is caught below, and gives -1.
                        oClosureDetail.CHECKLIST_TRIGGER_ID = (int)(oDS.Tables[0].Rows[i]["CHECKLIST_TRIGGER_ID"]);
                        // Each closure gets the same fixed remark, so auto closures can be told
                        // apart from manual ones in the stored remarks.
                        oClosureDetail.CHECKLIST_REMARKS = "Auto close";
                        // Closures run one at a time. The first one that returns -1 stops the
                        // loop, and triggers closed before it stay closed.
                        if ((Int32)CloseChecklist(oClosureDetail, false) == -1)
                        {
                            return functionReturnCode;
                        }
                    }
                }
                // Set only after every found trigger was closed without a -1 result.
                functionReturnCode = (ReturnCode)EXE_SUCCESSFULL;
            }
            catch (Exception oException)
            {
                // An exception is reported as an EXCEPTION message with its text, and the method
                // returns -1.
                sErrs = new List<string>();
                sErrs.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CHECKLIST, EXCEPTION, sErrs), "");

            }
            finally
            {
                // The end-of-method diagnosis runs on every exit path, including the null-input
                // return.
                oDiagnostic.WrenchDiagnosis(DiagnosisTrigger.EndOfMethod);
                oDiagnostic = null;
                sErrs = null;
                oDS = null;
                oClosureDetail = null;
                oParameter = null;
                oSQLs = null;
            }
            return functionReturnCode;
        }
    }
}
