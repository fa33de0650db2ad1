/*
 * Creates one task row in a work breakdown structure and then attaches what the caller sent with
 * it. The first row of INPUT_MAIN drives the path: the parent task supplies level, status and
 * inherited flags, an adjacent task or the parent decides the SLNO slot, and the creating user's
 * origin can fill in origin codes before the WBS_DETAILS insert parameters are gathered. The
 * position statement, insert, parent update and external link go to the database as one batch.
 * Number-generator updates, ManageTaskLevel and custom properties follow in the same transaction.
 * The new TASK_ID is then written back into the caller's input so the follow-up helpers can find
 * the task. A local, iDBTransCode, records whether a transaction is open; each commit or rollback
 * clears it first, and the finally block reads it together with iRetCode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Task = System.Threading.Tasks.Task;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Creates one work breakdown structure task from the first row of INPUT_MAIN and returns
        /// gkSuccess, gkWarning or gkErrorCode. The task row, the parent update and the external
        /// link are written in one transaction. Custom properties are saved in that same
        /// transaction. Each follow-up step after that runs in its own transaction. A failed
        /// follow-up step is rolled back on its own and reported as a warning, and the task itself
        /// is kept.
        /// </summary>
        private CEnumerator.ReturnCode CreateTask(ref DataSet roDsInput)
        {
            // The helpers are all built on the shared moBaton, so messages they add land in the
            // same list that the caller reads after this method returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Used only after the insert batch, to report each document number that was used
            // against the new task id.
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            // Left null until the end, where it is built on a copy of the baton rather than on
            // moBaton.
            CChecklist oChecklist = null;
            CCustomProperties oCustomProperty;
            // Starting at gkErrorCode means any path that leaves before the explicit success
            // assignment is treated as a failure by the finally block, so an open transaction is
            // rolled back.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.gkErrorCode;
            // None is neither gkSuccess nor gkErrorCode. The finally block commits or rolls back
            // only when this value is gkSuccess, so None means no transaction has been opened yet.
            CEnumerator.ReturnCode iDBTransCode = CEnumerator.ReturnCode.None;
            // A root task never reads a parent row, so it keeps Defined, and the parent-revision
            // step later in the method, which needs Progressing, cannot run for it.
            CEnumerator.Task.Status iStatus = CEnumerator.Task.Status.Defined;
            List<string> gsParameters = new List<string>();
            List<string> gsParm = new List<string>();
            List<string> lsParm = new List<string>();
            List<string> lsParam = null;
            // Collects the message text of each follow-up step that fails. Its contents become the
            // parameter of the final warning message.
            List<string> lsExecutedRules = null;
            DataTable gd = new DataTable();
            DataSet gdsData = null;
            DataSet gdsDuration = null;
            DataSet ds = null;
            DataSet lslParmameter = null;
            DataSet ldPROP = null;
            DataSet dsLinkedDocsDetails = null;
            DataSet dsDocDetails = null;
            DataSet oDataset = null;
            DataRow dRow = null;
            DataRow dr = null;
            DataColumn dc = null;
            DataSet lsjParmameter = null;
            string lsCreatedBy = string.Empty;
            string lslDate;
            int iRetval = -1;
            int iDocGenoKey = -1;
            int iTaskID = -1;
            int iTaskLevel = -1;
            int iSlno = -1;
            int iKey = -1;
            int iTaskGenoKey = -1;
            int iSummaryTask = 0;
            int iRevisionNo = 0;
            int isprojectedprogress = 0;
            int iAutoSchedule = 0;
            // These five flags start true. Each follow-up step clears one when it fails, and at
            // the end any false flag turns a gkSuccess result into gkWarning.
            bool createTask = true;
            bool attachWorkFlow = true;
            bool createRS = true;
            bool assignTask = true;
            bool Inheret_rules = true;
            // Set by a complete forecast or plan date pair, or by a rule set or rule step
            // returning gkSuccess. When true, query 1066 runs after the transactions.
            bool Result = false;
            List<SQL> lsSql = null;
            string lsProcess = string.Empty;
            int curSummTask = -1;
            int TaskCounter = 0;
            CUtility oUtility = new CUtility(ref moBaton);
            int originid = 0;
            // Stays -1 unless the USER_MST lookup by login name sets it, and that value is then
            // passed to query 431 as it stands.
            int iUserId = -1;
            // Nullable so that the DP_LEVEL_DOC lookup can hand back a missing value. A failed
            // lookup is replaced by -1.
            int? OriginID = -1;
            string OriginType = string.Empty;
            string OriginCode = string.Empty;
            DataSet dataset = null;
            try
            {
                // Paired with the MethodExit trace in the finally block, which runs on every exit,
                // including early returns and exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                // The emptiness check looks at the first table by position, while the rest of the
                // method reads INPUT_MAIN by name.
                if (roDsInput == null || roDsInput.Tables.Count == 0 || roDsInput.Tables[0].Rows.Count == 0 )
                {
                    // Message 2 of the WBS module covers both empty input and a bad WBS_ID. No
                    // message level is passed here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 2, null));

                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                    return iRetCode;
                }else if (!int.TryParse(roDsInput.Tables[0].Rows[0]["WBS_ID"].ToString(), out iKey) || iKey <= 0)
                {
                    // WBS_ID must parse to a positive integer. It becomes iKey, which keys query
                    // 36 for root tasks, query 1004 and query 1066.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 2, null));

                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                    return iRetCode;
                }

                // New instances replace the ones made at declaration. Both share the same baton.
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Both validators must return gkSuccess. Any other code, including gkWarning, is
                // handed straight back to the caller, and nothing has been written yet.
                iRetCode = ValidateDataCreateTask(roDsInput);

                if (iRetCode != CEnumerator.ReturnCode.gkSuccess)
                    return iRetCode;

                iRetCode = ValidateCreateTask(roDsInput);

                if (iRetCode != CEnumerator.ReturnCode.gkSuccess)
                    return iRetCode;

                // The transaction begins only after both validations pass, so the early returns
                // above have nothing to roll back. Any return from here until the commit leaves
                // iDBTransCode at gkSuccess, and the finally block then rolls the transaction back
                // because iRetCode is not gkSuccess.
                iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // When Begin fails, iDBTransCode holds gkErrorCode, so the finally block neither
                // commits nor rolls back.
                if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                {
                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                    return iRetCode;
                }

                // This id is used for the WBS_DETAILS row, the external link, the custom
                // properties, the TASK_ID written back into the input and every follow-up step.
                iTaskID = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.WBS_TASK_ID);
                // A missing, zero or non-numeric PARENT_ID parses to 0, which makes the task a
                // root task everywhere below.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out int iParentId);
                // The parsed revision is used later for the custom properties and the creation log
                // entry. The insert itself uses the raw text.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_REVNO"].ToString(), out iRevisionNo);
                // A non-numeric IS_SUMMARY parses as 0, so the task is treated as a leaf for the
                // projected-progress rule and the document auto-link step.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iSummaryTask);

                // A child task is one level below its parent. A root task (PARENT_ID missing, zero
                // or non-numeric) is level 0. Example: a parent at level 2 gives the new task
                // level 3.
                if (iParentId > 0)
                {
                    lsParam = new List<string>(); lsParam.Add(iParentId.ToString());
                    lsSql = new List<SQL>();
                    // FilterFields restricts query 4 to the four parent columns read below.
                    lsSql.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 4), "TASK_LEVEL,STATUS,IS_PROJECTED_PROGRESS,AUTO_SCHEDULE_ENABLED"), Parameter = lsParam });
                    ds = oDBManager.GetData(lsSql, false);
                    // A parent id that matches no task is rejected before anything is written.
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        // Message 515 is also used when an adjacent task has no SLNO.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 515, null));
                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                        return iRetCode;
                    }

                    // A non-numeric TASK_LEVEL parses as 0, so the new task ends up at level 1.
                    int.TryParse(ds.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                    // The parent's status is kept so that a Progressing parent can be revised
                    // after the task is committed. If parsing fails, iStatus is set to the enum's
                    // default value.
                    Enum.TryParse<CEnumerator.Task.Status>(ds.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                    int.TryParse(ds.Tables[0].Rows[0]["IS_PROJECTED_PROGRESS"].ToString(), out isprojectedprogress);
                    // The parent's auto-schedule flag is used further down when the input leaves
                    // AUTO_SCHEDULE_ENABLED empty.
                    int.TryParse(ds.Tables[0].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), out iAutoSchedule);

                    iTaskLevel = iTaskLevel + 1;
                    // Non-summary tasks always take the parent's projected-progress flag and
                    // ignore the input. A summary task keeps its own value unless it is null.
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"] == System.DBNull.Value || iSummaryTask == 0)
                    {
                        // The inherited value is written into the caller's input row, so the
                        // caller sees it after this method returns, and the insert reads it from
                        // there.
                        roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"] = isprojectedprogress;
                    }

                }
                else
                {
                    // Root tasks skip the parent read, so iAutoSchedule stays 0 and the
                    // auto-schedule column is set only when the input supplies it.
                    iTaskLevel = 0;
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"] == System.DBNull.Value || iSummaryTask == 0)
                    {
                        // Root tasks take the flag from the CONFIG_WBS setting instead of from a
                        // parent.
                        oDBManager.GetFieldValue("CONFIG_WBS", "PROJECTED_PROGRESS", ref isprojectedprogress);
                        // The return code of the CONFIG_WBS read is not checked before its value
                        // is written into the input row.
                        roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"] = isprojectedprogress;
                    }
                }

                // This parameter set is used only for the adjacent-task SLNO lookup. A fresh set
                // is built later for the insert.
                lslParmameter = new DataSet();

                // An adjacent task id is used only when it is a positive integer. Otherwise the
                // task is appended under its parent.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"] != DBNull.Value &&
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"].ToString(), out int px) && px > 0)
                {
                    // The adjacent task is matched on TASK_ID using the raw input text, which was
                    // already checked to parse as a positive integer.
                    CSQLManager.MakeParm(ref lslParmameter, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // An adjacent task with no SLNO in WBS_DETAILS stops creation before anything
                    // is written.
                    if (oDBManager.GetFieldValue("WBS_DETAILS", "SLNO", ref iSlno, lslParmameter) != CEnumerator.ReturnCode.gkSuccess)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 515, null));

                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                        return iRetCode;
                    }
                    // AFTER_BEFORE_ADJACENT_TASK equal to 0 places the task after the adjacent
                    // task, at the highest SLNO returned for it plus one. Any other value keeps
                    // the adjacent task's own SLNO, so the new task takes that slot. An empty
                    // value also keeps the adjacent SLNO.
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["AFTER_BEFORE_ADJACENT_TASK"].ToString().Length > 0 && int.Parse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["AFTER_BEFORE_ADJACENT_TASK"].ToString()) == 0)
                    {
                        new List<string>();
                        // Query 89 is keyed by the adjacent task id and is read through its
                        // MAX_SLNO column.
                        gsParameters = new List<string>
                        {
                            roDsInput.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"].ToString()
                        };

                        lsSql = new List<SQL>();
                        lsSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 89), Parameter = gsParameters });

                        // A null result, no tables or zero rows all fail the call here. Only a
                        // null MAX_SLNO inside a returned row is tolerated.
                        gdsData = oDBManager.GetData(lsSql, false);
                        if (gdsData != null && gdsData.Tables.Count > 0 && gdsData.Tables[0].Rows.Count > 0)
                        {
                            if (gdsData.Tables[0].Rows[0]["MAX_SLNO"] != DBNull.Value)
                            {
                                int.TryParse(gdsData.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iSlno);
                            }
                        }
                        else
                        {
                            // Message 26 of the area code module is used for every data-access
                            // failure in this method, including the failed insert batch.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AREA_CODE_MANAGEMENT, 26, null));

                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                            return iRetCode;
                        }
                        // Example: if query 89 returns MAX_SLNO 7, the new task gets SLNO 8. If
                        // MAX_SLNO is null, iSlno keeps the adjacent task's SLNO and still gets
                        // one added.
                        iSlno = iSlno + 1;
                    }
                }
                else
                {
                    // With no adjacent task, query 36 is keyed by the parent task, or by the
                    // structure itself for a root task, and the new task goes one past the SLNO it
                    // returns.
                    if (iParentId > 0)
                    {
                        new List<string>();
                        gsParameters = new List<string>
                        {
                            iParentId.ToString()
                        };
                        lsSql = new List<SQL>();
                        // Parent case: query 36 is keyed by the parent id, so the new task follows
                        // the SLNO returned for that parent.
                        lsSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 36), Parameter = gsParameters });
                    }
                    else
                    {
                        new List<string>();
                        gsParameters = new List<string>
                        {
                            iKey.ToString()
                        };
                        lsSql = new List<SQL>();
                        // Root case: the same query 36 is keyed by the structure id instead.
                        lsSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 36), Parameter = gsParameters });
                    }

                    gdsData = oDBManager.GetData(lsSql, false);
                    // Only a missing dataset or one with no tables fails. A table with zero rows
                    // leaves iSlno at -1, and the new task gets SLNO 0.
                    if (gdsData != null && gdsData.Tables.Count > 0)
                    {
                        if (gdsData.Tables[0].Rows.Count > 0)
                        {
                            // If query 36 returns no rows, iSlno stays at its initial value of -1
                            // and becomes 0 after the increment below. A non-numeric SLNO makes
                            // TryParse set it to 0, so it becomes 1.
                            int.TryParse(gdsData.Tables[0].Rows[0]["SLNO"].ToString(), out iSlno);
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AREA_CODE_MANAGEMENT, 26, null));

                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                        return iRetCode;
                    }
                    iSlno = iSlno + 1;
                }

                // Query 1004 is the first statement in the batch and receives the structure id and
                // the chosen SLNO. This means it runs before the insert of the new row in the same
                // ExecuteSQL call.
                gsParameters = new List<string>
                {
                    iKey.ToString(),
                    iSlno.ToString()
                };
                // A fresh batch starts here, and earlier lookup lists are dropped. The statements
                // added from now on run together in one ExecuteSQL call.
                lsSql = new List<SQL>();
                lsSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 1004), Parameter = gsParameters });

                // CREATED_BY and CREATED_ON may be supplied by the caller. When a column is absent
                // or null, the current login and the current time are used instead. The same
                // values are also written as LAST_EDITED_BY and LAST_EDITED_ON.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("CREATED_BY") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_BY"] != DBNull.Value)
                {
                    // A supplied CREATED_BY is stored exactly as given and is also used below to
                    // look up the creating user's origin.
                    lsCreatedBy = roDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_BY"].ToString();
                }
                else
                {
                    lsCreatedBy = moBaton.msLoginName;
                }

                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("CREATED_ON") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"] != DBNull.Value)
                {
                    lslDate = roDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString();
                }
                else
                {
                    // The fallback timestamp comes from CTools as text and is passed as a DATE
                    // parameter for both the created and last-edited columns.
                    lslDate = oTools.GetDate(CEnumerator.TimeAccuracy.TimeforPATH, false);
                }
                
                // A non-numeric GENO_KEY parses as 0. That 0 is then used in the DP_LEVEL_DOC
                // lookup below.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iTaskGenoKey);
                // When ORGIN_NAME_CODE is present but empty, it is filled from the origin of the
                // creating user. The user is looked up by the login name chosen above, not
                // necessarily the current login.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORGIN_NAME_CODE"))
                {
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"] == DBNull.Value || roDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString().Length == 0)
                    {
                        lslParmameter = new DataSet();
                        // The user is looked up by login name in USER_MSTR. The return code is not
                        // checked, so a missing user leaves iUserId at -1 unless the lookup
                        // changed it.
                        CSQLManager.MakeParm(ref lslParmameter, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, lsCreatedBy, CEnumerator.DBManager.DBOperators.EQUALS);
                        oDBManager.GetFieldValue("USER_MSTR", "USER_ID", ref iUserId, lslParmameter);

                        // This empty DataSet is replaced right away by the result of query 431.
                        dataset = new DataSet();
                        gsParameters = new List<string>
                        {
                            iUserId.ToString()
                        };
                        // Query 431 of the user management module takes the user id and must
                        // return ORIGIN_ID, ORIGIN_TYPE and ORIGIN_CODE columns.
                        dataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.USER_MANAGEMENT, 431, gsParameters), false);
                        if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
                        {
                            // A non-numeric or missing ORIGIN_ID parses as 0, which leaves both
                            // origin strings empty.
                            int.TryParse(dataset.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out originid);
                            // ORIGIN_TYPE and ORIGIN_CODE are read only when the user has a
                            // positive origin id. Otherwise both stay empty strings.
                            if (originid > 0)
                            {

                                OriginType = dataset.Tables[0].Rows[0]["ORIGIN_TYPE"].ToString();
                                OriginCode = dataset.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                            }

                            // When the input gives a document origin code, the user's origin code
                            // is copied only if that code equals the user's origin type.
                            if (!string.IsNullOrEmpty(roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString()))
                            {
                                // The match is an exact string comparison. When it fails,
                                // ORGIN_NAME_CODE stays empty.
                                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString() == OriginType)
                                {
                                    roDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"] = OriginCode;
                                    // AcceptChanges commits the edited input row, so the values
                                    // read back below include the filled-in origin codes.
                                    roDsInput.AcceptChanges();
                                }
                            }
                            else
                            {

                                // Without a document origin code, the code stored for this
                                // GENO_KEY in DP_LEVEL_DOC decides. A failed lookup counts as -1.
                                // The user's origin code is applied when the stored code matches
                                // the origin type, or when it is missing or negative.
                                // DOC_ORGIN_CODE is filled in only when the stored code is below
                                // 1.
                                lslParmameter = new DataSet();
                                // The DOC_ORIGIN_CODE stored for this GENO_KEY is compared below
                                // with the user's origin type.
                                CSQLManager.MakeParm(ref lslParmameter, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, iTaskGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                                if (oDBManager.GetFieldValue("DP_LEVEL_DOC", "DOC_ORIGIN_CODE", ref OriginID, lslParmameter) != CEnumerator.ReturnCode.gkSuccess)
                                    OriginID = -1;
                                // Example: with OriginType "5", a stored code of 5 matches, so
                                // only ORGIN_NAME_CODE is set. A stored code of -1 sets both
                                // columns. A stored code of 0 with OriginType "5" matches none of
                                // the three tests, so nothing changes.
                                if (OriginID.ToString() == OriginType || OriginID == null || OriginID < 0)
                                {
                                    roDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"] = OriginCode;
                                    // Within this branch a value below 1 is either the -1 from a
                                    // failed lookup or a stored 0 whose text matched the origin
                                    // type.
                                    if (OriginID < 1)
                                    {
                                        roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"] = OriginType;
                                    }
                                    roDsInput.AcceptChanges();
                                }
                               
                            }
                        }
                    }
                }

                // IS_SUMMARY and PARENT_ID are parsed again from the input row before the insert
                // parameters are built.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iSummaryTask);
                // The origin block above does not touch these two columns, so the values parsed
                // here match the earlier parse.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out iParentId);

                // A new parameter set for the WBS_DETAILS insert. Each MakeParm call adds one
                // column name, type, value and operator that GetSQL later turns into the insert.
                lslParmameter = new DataSet();
                CSQLManager.MakeParm(ref lslParmameter, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "WBS_ID", CEnumerator.DBManager.DataTypes.INT, iKey.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The DataRow indexer throws when a named column is absent. Every column read here
                // without a Contains check must therefore exist in INPUT_MAIN; otherwise the catch
                // block fails the call and rolls back.
                CSQLManager.MakeParm(ref lslParmameter, "TASK_NAME", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // GENO_KEY is passed as the raw input text, not the parsed iTaskGenoKey.
                CSQLManager.MakeParm(ref lslParmameter, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (iParentId > 0)
                {
                    // A root task gets no PARENT_ID parameter, so the insert does not set that
                    // column.
                    CSQLManager.MakeParm(ref lslParmameter, "PARENT_ID", CEnumerator.DBManager.DataTypes.INT, iParentId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                // The SLNO chosen above is written here after query 1004 has already received the
                // same value earlier in the batch.
                CSQLManager.MakeParm(ref lslParmameter, "SLNO", CEnumerator.DBManager.DataTypes.INT, iSlno.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // Example: a parent at level 2 gives 3 here, and a root task gives 0.
                CSQLManager.MakeParm(ref lslParmameter, "TASK_LEVEL", CEnumerator.DBManager.DataTypes.INT, iTaskLevel.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "TASK_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The raw TASK_REVNO text is stored, while the parsed iRevisionNo is used later
                // for custom properties and the log.
                CSQLManager.MakeParm(ref lslParmameter, "TASK_REVNO", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_REVNO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "PRIORITY", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PRIORITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "IS_MILESTONE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_MILESTONE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "IS_CUST_SCH", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_CUST_SCH"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // An empty IS_SUMMARY is stored as 0, so it is never left unset.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString().Length == 0)
                    CSQLManager.MakeParm(ref lslParmameter, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                else
                    CSQLManager.MakeParm(ref lslParmameter, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Like most mandatory columns here, the value is passed as text even when empty.
                // How an empty string is stored depends on MakeParm and the database.
                CSQLManager.MakeParm(ref lslParmameter, "CONTRIBUTION_TO_PROJECT", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // A new task's outstanding duration starts equal to its budgeted duration.
                CSQLManager.MakeParm(ref lslParmameter, "OUTSTANDING_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // CHECKLIST_ID, SYSTEM_ID and AREACODE_ID are always passed, empty or not.
                CSQLManager.MakeParm(ref lslParmameter, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "AREACODE_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // Every new task is stored as Defined, whatever status the input carries.
                CSQLManager.MakeParm(ref lslParmameter, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Task.Status.Defined).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // Weightage and quantity columns go in unconditionally. Only PROGRESS_VALUE_TYPE
                // below is skipped when empty.
                CSQLManager.MakeParm(ref lslParmameter, "CAPTURE_WEIGHTAGE_AS", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["WEIGHTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "BUDGETED_QUANTITY", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "UOM", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["UOM"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // An empty CONTRIBUTION_TOWARDS, CUST_WEIGHTAGE or BOOK_RESOURCE is stored as 0
                // rather than omitted.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TOWARDS"].ToString().Length == 0)
                    CSQLManager.MakeParm(ref lslParmameter, "CONTRIBUTION_TOWARDS", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                else
                    CSQLManager.MakeParm(ref lslParmameter, "CONTRIBUTION_TOWARDS", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TOWARDS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Conversion factor and as-built quantity are passed as decimals with no empty
                // check.
                CSQLManager.MakeParm(ref lslParmameter, "CONVERSION_FACTOR", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONVERSION_FACTOR"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "AS_BUILT_QUANTITY", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["AS_BUILT_QUANTITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // PROGRESS_VALUE_TYPE is optional: an empty value adds no parameter, so the insert
                // leaves the column to its table default.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"].ToString().Length == 0)
                    CSQLManager.MakeParm(ref lslParmameter, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                else
                    CSQLManager.MakeParm(ref lslParmameter, "CUST_WEIGHTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // BUDGETED_COST is always passed, unlike the forecast and actual cost columns
                // further down, which are optional.
                CSQLManager.MakeParm(ref lslParmameter, "BUDGETED_COST", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_COST"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // NEXT_MAND_DATE is taken from the forecast finish date.
                CSQLManager.MakeParm(ref lslParmameter, "NEXT_MAND_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // From here, most columns follow one rule: a parameter is added only when the
                // input text is non-empty, so empty values are left out of the insert.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "ALPHA_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "BETA_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "BETA_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "BETA_INTERVAL", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // The internal status code and internal revision request are strings, added only
                // when present.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_STATUS_CODE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "REV_REQ_INTERNAL", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ_INTERNAL"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Each date pair is written only when both ends are present, so a lone start or
                // finish date is dropped. A forecast or plan pair sets Result, which triggers
                // query 1066 once the task is committed.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0 && roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                {
                    // Forecast dates are written as a pair. This pair also feeds NEXT_MAND_DATE
                    // above, which is passed even when the pair is skipped.
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Result = true;
                }

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"].ToString().Length > 0 && roDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"].ToString().Length > 0)
                {
                    // Interim dates are stored as a pair like the others but do not set Result, so
                    // they alone do not trigger query 1066.
                    CSQLManager.MakeParm(ref lslParmameter, "INTR_START_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref lslParmameter, "INTR_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"].ToString().Length > 0 && roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"].ToString().Length > 0)
                {
                    // The constraint pair also writes who set it, and that value never comes from
                    // the input.
                    CSQLManager.MakeParm(ref lslParmameter, "CONSTRAINT_START", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref lslParmameter, "CONSTRAINT_FINISH", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // The constraint author is always the current login, even when CREATED_BY was
                    // supplied.
                    CSQLManager.MakeParm(ref lslParmameter, "CONSTRAINT_CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALS);
                }

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"].ToString().Length > 0 && roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length > 0)
                {
                    // The plan pair sets Result just as the forecast pair does.
                    CSQLManager.MakeParm(ref lslParmameter, "PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref lslParmameter, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Result = true;
                }

                // The document columns from here to APR_REQ_CODE are always passed, even when
                // empty, unlike the optional columns above.
                CSQLManager.MakeParm(ref lslParmameter, "IS_DOCUMENTTASK", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DOCUMENTTASK"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "DOC_NO\t", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "SHEET_NO", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // These two origin values are read after the origin block, so they carry any codes
                // filled in from the creating user.
                CSQLManager.MakeParm(ref lslParmameter, "DOC_ORGIN_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "ORGIN_NAME_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "DOC_CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_CREATED_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The last-edited and created columns share lsCreatedBy and lslDate, so a new row
                // starts with both pairs equal.
                CSQLManager.MakeParm(ref lslParmameter, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, lsCreatedBy, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, lslDate, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, lsCreatedBy, CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lslParmameter, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, lslDate, CEnumerator.DBManager.DBOperators.EQUALS);
                // Every new task is stored with status update method 0, whatever the input holds.
                CSQLManager.MakeParm(ref lslParmameter, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EQUALS);

                // BUDGETED_DURATION is optional here, while OUTSTANDING_DURATION above is always
                // passed with the same text.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_COST"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_COST", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_COST"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_QUANTITY", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_DURATION"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_COST"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "ACTUAL_COST", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_COST"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "ACTUAL_QUANTITY", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "WBS_CODE", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLANNING_MODE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "PLANNING_MODE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PLANNING_MODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "IGNORE_CHILD_SUMMARY_WEIGHTAGE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // PART_GENO_KEY is the one optional column here that also checks the column
                // exists, so input without it is accepted.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PART_GENO_KEY") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "PART_GENO_KEY", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // The server id comes from the baton, not from the input.
                CSQLManager.MakeParm(ref lslParmameter, "SERVER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                else
                    CSQLManager.MakeParm(ref lslParmameter, "BOOK_RESOURCE", CEnumerator.DBManager.DataTypes.INT, "0", CEnumerator.DBManager.DBOperators.EQUALS);

                // The stored EDIT_ACTUAL later decides, in CompleteTask, whether a summary task
                // can be completed as a child.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EDIT_ACTUAL"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "EDIT_ACTUAL", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["EDIT_ACTUAL"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["LOADING_TYPE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "LOADING_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["LOADING_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["WEEK"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "WEEK", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["WEEK"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["MONTH_END"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "MONTH_END", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["MONTH_END"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "EARLY_START_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_PERCENT"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "EARLY_PERCENT", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_PERCENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "LATE_START_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_PERCENT"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "LATE_PERCENT", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_PERCENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // An explicit AUTO_SCHEDULE_ENABLED wins. If the input is empty, the column is set
                // only when the parent has the flag at 1. Otherwise it is left out of the insert.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "AUTO_SCHEDULE_ENABLED", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                else if (iAutoSchedule == 1)
                    CSQLManager.MakeParm(ref lslParmameter, "AUTO_SCHEDULE_ENABLED", CEnumerator.DBManager.DataTypes.INT, iAutoSchedule.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Calendar and constraint type are optional integers.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_TYPE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "CONSTRAINT_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_DATE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "CONSTRAINT_DATE", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // PREDECESSORS and MSP_TASK_ID are stored as text when present.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["PREDECESSORS"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "PREDECESSORS", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["PREDECESSORS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["MSP_TASK_ID"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "MSP_TASK_ID", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_MAIN"].Rows[0]["MSP_TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // An empty IS_INACTIVE adds no parameter, so the insert does not set the column.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_INACTIVE"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "IS_INACTIVE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_INACTIVE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["TOTAL_FLOAT"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "TOTAL_FLOAT", CEnumerator.DBManager.DataTypes.DECIMAL, roDsInput.Tables["INPUT_MAIN"].Rows[0]["TOTAL_FLOAT"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // By this point IS_PROJECTED_PROGRESS has been resolved from the parent, the
                // configuration or the input.
                CSQLManager.MakeParm(ref lslParmameter, "IS_PROJECTED_PROGRESS", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PROJECTED_PROGRESS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // FORECAST_DISTRIBUTE_FROM and the activity ids are optional like the columns
                // above.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "FORECAST_DISTRIBUTE_FROM", CEnumerator.DBManager.DataTypes.DATE, roDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0)
                    CSQLManager.MakeParm(ref lslParmameter, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // The insert statement is built from the parameters gathered above. Optional
                // columns whose input is empty get no parameter, so they are not set by this
                // statement.
                lsSql.Add(new SQL { Query = CSQLManager.GetSQL("WBS_DETAILS", lslParmameter) });

                // The parent is always marked as a summary. When the new task is itself a summary
                // task, the parent's WBS_CODE_COUNTER is also raised by one. That value is a SQL
                // expression, so it is evaluated by the database, and a null counter counts as 0.
                if (iParentId > 0)
                {
                    // A separate parameter set is used for the parent update, and it is turned
                    // into a SET clause rather than an insert.
                    lslParmameter = new DataSet();
                    // IS_SUMMARY is set to 1 on the parent every time a child is added, even when
                    // it is already 1.
                    CSQLManager.MakeParm(ref lslParmameter, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INT, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                    // The comparison is on trimmed text, so " 1" counts and anything else, such as
                    // empty or "2", does not raise the counter.
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString().Trim().Equals("1"))
                    {
                        CSQLManager.MakeParm(ref lslParmameter, "WBS_CODE_COUNTER", CEnumerator.DBManager.DataTypes.INT, "ISNULL(WBS_CODE_COUNTER,0) + 1", CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    // GetSetStatement receives the client time zone together with the parameters
                    // and returns the SET text that becomes the first parameter of query 1003.
                    lsProcess = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lslParmameter);
                    gsParameters = new List<string>();
                    gsParameters.Add(lsProcess);
                    gsParameters.Add(iParentId.ToString());
                    // Query 1003 takes the SET text and the parent id, so it updates only that
                    // parent.
                    lsSql.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 1003, gsParameters) });
                }

                // Only the first row of INPUT_TASK_EXTERNAL_LINK is stored, linked to the new task
                // id. Its empty fields are left out.
                if (roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"] != null && roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows.Count > 0)
                {
                    // The link row gets the new task id, which is why it must come after GetNextId
                    // and go into the same batch as the insert.
                    lslParmameter = new DataSet();
                    CSQLManager.MakeParm(ref lslParmameter, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["EXT_LINK_ID"].ToString().Length > 0)
                        CSQLManager.MakeParm(ref lslParmameter, "EXT_LINK_ID", CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["EXT_LINK_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["EXT_LINK_TYPE"].ToString().Length > 0)
                        CSQLManager.MakeParm(ref lslParmameter, "EXT_LINK_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["EXT_LINK_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["REF_OBJECT_ID"].ToString().Length > 0)
                        CSQLManager.MakeParm(ref lslParmameter, "REF_OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["REF_OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["REF_OBJECT_TYPE"].ToString().Length > 0)
                        CSQLManager.MakeParm(ref lslParmameter, "REF_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_TASK_EXTERNAL_LINK"].Rows[0]["REF_OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // The link insert is the last statement in the batch, after the position
                    // statement, the task insert and any parent update.
                    lsSql.Add(new SQL { Query = CSQLManager.GetSQL("WBS_TASK_EXTERNAL_LINKS", lslParmameter) });
                }

                // The position statement, task insert, parent update and external link run
                // together in the open transaction. Any failure returns, and the finally block
                // rolls all of them back.
                if (oDBManager.ExecuteSQL(lsSql) != CEnumerator.ReturnCode.gkSuccess)
                {
                    // A failed batch adds message 26 and returns gkErrorCode. The finally block
                    // then rolls back the open transaction.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AREA_CODE_MANAGEMENT, 26, null));

                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;

                    return iRetCode;
                }
                // Each document number that was used is reported to the number generator against
                // the new task id. These calls run inside the open transaction, and their return
                // values are not checked.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length > 0)
                {
                    // The length check is made on the untrimmed text, so a value made only of
                    // spaces passes and is sent as an empty string after Trim.
                    oNumberGenerator.UpdateNumberGenerationStatus(roDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim(), 0, iTaskID);
                }
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString().Length > 0)
                {
                    oNumberGenerator.UpdateNumberGenerationStatus(roDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString().Trim(), 0, iTaskID);
                }
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString().Length > 0)
                {
                    oNumberGenerator.UpdateNumberGenerationStatus(roDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString().Trim(), 0, iTaskID);
                }

                // A failure here returns, and the finally block rolls back the task insert.
                iRetCode = ManageTaskLevel(iTaskID, CEnumerator.Task.Operations.Create);

                // ManageTaskLevel runs inside the same transaction as the insert, so its failure
                // undoes the task row as well.
                if (iRetCode != CEnumerator.ReturnCode.gkSuccess)
                    return iRetCode;

                // Custom property rows with OBJECT_TYPE 10 take priority over copying properties
                // from the source object. Field<int> throws on a null OBJECT_TYPE, and the catch
                // block then fails the call.
                bool custProperiesExist = roDsInput.Tables["TASK_CUSTOM_PROPERTY"] != null && roDsInput.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0
                    && roDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Any(row => 10 == row.Field<int>("OBJECT_TYPE"));
                if (custProperiesExist)
                {
                    // The custom property helper is built on the shared baton, so its messages
                    // reach the caller.
                    oCustomProperty = new CCustomProperties(ref moBaton);
                    dsLinkedDocsDetails = new DataSet();
                    dsDocDetails = new DataSet();
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iTaskGenoKey);
                    // The save schema must have at least two tables, since the code below fills
                    // INPUT_MAIN and INPUT_PROPERTIES.
                    dsLinkedDocsDetails = oCustomProperty.GetSchemaSaveCustomProperties();
                    if (dsLinkedDocsDetails == null || dsLinkedDocsDetails.Tables.Count < 2)
                    {
                        // Message 51 of the origin management module reports both a bad schema and
                        // a failed save in this branch.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORIGIN_MANAGEMENT, 51, null));
                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                        return iRetCode;
                    }

                    // Only rows whose OBJECT_ID equals this task's GENO_KEY are used. If none
                    // match, CopyToDataTable throws, and the catch block then fails the call.
                    dsDocDetails.Merge(roDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable()
                        .Where(row => row.Field<int>("OBJECT_TYPE") == 10 && row.Field<int>("OBJECT_ID") == iTaskGenoKey).CopyToDataTable<DataRow>());

                    dr = null;
                    dr = dsLinkedDocsDetails.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID is copied from the input, while OBJECT_ID switches from the
                    // GENO_KEY used for filtering to the new task id.
                    dr["PROCESS_ID"] = roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    dr["OBJECT_ID"] = iTaskID;
                    // Properties are saved against the new task id with OBJECT_TYPE 1 and the
                    // input revision number.
                    dr["OBJECT_TYPE"] = 1;
                    dr["OBJECT_REV_NO"] = iRevisionNo;
                    dsLinkedDocsDetails.Tables["INPUT_MAIN"].Rows.Add(dr);
                    // Only four columns are copied into INPUT_PROPERTIES, so any other columns in
                    // the supplied rows are dropped. Duplicate rows are kept, because the distinct
                    // flag is false.
                    dsLinkedDocsDetails.Tables["INPUT_PROPERTIES"].Merge(new DataView(dsDocDetails.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                    dsLinkedDocsDetails.AcceptChanges();
                    // Only gkErrorCode counts as failure. A warning from the save lets creation
                    // continue inside the open transaction.
                    if (oCustomProperty.SaveCustomProperties(ref dsLinkedDocsDetails) == CEnumerator.ReturnCode.gkErrorCode)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORIGIN_MANAGEMENT, 51, null));
                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                        return iRetCode;
                    }
                }
                else
                {

                    // When no properties are given, the ones stored for the GENO_KEY are read with
                    // query 33 and copied onto the new task at revision 0. Finding none is not an
                    // error.
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iTaskGenoKey);
                    // Query 33 takes GENO_KEY, 1, PROCESS_ID and 1 as its four parameters. Its
                    // result is merged whole into INPUT_PROPERTIES.
                    ldPROP = new DataSet();
                    gsParameters = new List<string>
                    {
                        iTaskGenoKey.ToString(),
                        1.ToString(),
                       roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(),
                        1.ToString()
                    };
                    ldPROP = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ORIGIN_MANAGEMENT, 33, gsParameters), false);
                    if (ldPROP != null && ldPROP.Tables.Count > 0 && ldPROP.Tables[0].Rows.Count > 0)
                    {
                        oCustomProperty = new CCustomProperties(ref moBaton);
                        dsLinkedDocsDetails = new DataSet();
                        dsDocDetails = new DataSet();
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iTaskGenoKey);
                        // The schema is fetched again here because this branch is independent of
                        // the supplied-properties branch above.
                        dsLinkedDocsDetails = oCustomProperty.GetSchemaSaveCustomProperties();
                        if (dsLinkedDocsDetails == null || dsLinkedDocsDetails.Tables.Count < 2)
                        {
                            // This branch reports a bad schema with message 267 of the user
                            // management module, unlike the branch above.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER_MANAGEMENT, 267, null));
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }

                        dr = null;
                        dr = dsLinkedDocsDetails.Tables["INPUT_MAIN"].NewRow();
                        dr["PROCESS_ID"] = roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        dr["OBJECT_ID"] = iTaskID;
                        dr["OBJECT_TYPE"] = 1;
                        // Copied properties are saved at revision 0, while supplied properties use
                        // the input revision number.
                        dr["OBJECT_REV_NO"] = 0;
                        dsLinkedDocsDetails.Tables["INPUT_MAIN"].Rows.Add(dr);
                        // Unlike the supplied-properties branch, no column filtering happens here.
                        // The query result's columns are merged as they are.
                        dsLinkedDocsDetails.Tables["INPUT_PROPERTIES"].Merge(ldPROP.Tables[0]);
                        dsLinkedDocsDetails.AcceptChanges();
                        // A failed save here returns gkErrorCode without adding a message of its
                        // own, and the finally block rolls back.
                        if (oCustomProperty.SaveCustomProperties(ref dsLinkedDocsDetails) == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                    }
                }

                // TASK_ID is added to the input row because the helpers below receive roDsInput
                // and need the new task's id.
                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("TASK_ID"))
                {
                    // The column is added only when missing, so input that already carries TASK_ID
                    // has that value overwritten.
                    dc = new DataColumn("TASK_ID", typeof(int));
                    roDsInput.Tables["INPUT_MAIN"].Columns.Add(dc);
                }
                dRow = roDsInput.Tables["INPUT_MAIN"].Rows[0];
                dRow["TASK_ID"] = iTaskID;
                // AcceptChanges commits the row edit, so the helpers below read TASK_ID as the
                // current value.
                roDsInput.AcceptChanges();

                // This point is reached only when every step of the main transaction succeeded.
                iRetCode = CEnumerator.ReturnCode.gkSuccess;
                if (iRetCode == CEnumerator.ReturnCode.gkSuccess)
                {
                    if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                    {
                        // iDBTransCode is cleared before the commit is attempted. If the commit
                        // fails, the finally block then neither commits nor rolls back a second
                        // time.
                        iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                        // End commits the main transaction. After this the task row exists even if
                        // a later follow-up step fails.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                    }
                }
                else
                {
                    if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                    {
                        iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                        // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                    }
                }

                // From here on every optional step follows the same pattern: begin a transaction,
                // run the step, then commit on success or roll back on failure. A failure clears
                // that step's flag and adds its message to lsExecutedRules instead of failing the
                // whole call. Only a failure to begin, commit or roll back returns gkErrorCode.
                if (iRetCode == CEnumerator.ReturnCode.gkSuccess)
                {
                    // The list starts empty here. Its count decides which warning text is built at
                    // the end.
                    lsExecutedRules = new List<string>();
                    // A child added under a Progressing parent makes the parent be revised. If the
                    // revision fails, the task is kept and only a warning is returned.
                    if (iParentId > 0 && iStatus == CEnumerator.Task.Status.Progressing)
                    {

                        // Each follow-up step opens its own transaction. A failed Begin returns
                        // gkErrorCode even though the task itself is already committed.
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                        // ReviseTask receives the parent id and an empty DataTable. Only its
                        // gkSuccess return keeps this step's changes.
                        if (ReviseTask(iParentId, ref gd, false, false, false, false, false, CEnumerator.Task.RevisePurpose.Revision) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // Revising the parent clears createTask and records message 604. The
                            // task already committed stays in place.
                            createTask = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 604, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    // A workflow is attached only when WF_TEAM_ID is a number. A non-numeric value
                    // skips the step without a warning.
                    if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"] != DBNull.Value)
                    {
                        // The parsed team id is not used here. AssignWF reads the team from
                        // roDsInput itself, which now includes the new TASK_ID.
                        if (int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out int iteam))
                        {
                            iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                            if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                            {
                                iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                return iRetCode;
                            }
                            // AssignWF gets the whole input dataset. Its result decides commit or
                            // rollback of this step only.
                            if (AssignWF(roDsInput) == CEnumerator.ReturnCode.gkSuccess)
                            {
                                if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                                {
                                    iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                    {
                                        oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                        return iRetCode;
                                    }
                                }
                            }
                            else
                            {
                                // Message 588 is recorded for a failed workflow attachment and
                                // also for a failed resource assignment below.
                                attachWorkFlow = false;
                                lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 588, null).ToString());
                                if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                                {
                                    iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                    // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                    {
                                        oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                        iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                        return iRetCode;
                                    }
                                }
                            }
                        }
                    }

                    // Resources are added when either the resource table or the access-resource
                    // table has rows.
                    if ((roDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE") && roDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count > 0) || (roDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE") && roDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count > 0))
                    {
                        // Resources get their own transaction, so a failure here does not undo the
                        // workflow attached above.
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                        // AddTaskResource receives the whole input and picks up both resource
                        // tables from it.
                        if (AddTaskResource(roDsInput) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // Clearing assignTask turns the final result into gkWarning.
                            assignTask = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 588, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    if (roDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_CREATE") && roDsInput.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Count > 0)
                    {
                        // Related items are attached only when the table exists and has rows.
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                        // AttachRelatedItem works from the new TASK_ID carried in roDsInput.
                        if (AttachRelatedItem(roDsInput) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // A failed related-item attachment clears attachWorkFlow and records
                            // message 593. Either way, the final result becomes gkWarning.
                            attachWorkFlow = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 593, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    // Rule sets and rules are processed whenever their tables exist, even when
                    // empty. Any result other than gkErrorCode is committed. Only gkSuccess sets
                    // Result.
                    if (roDsInput.Tables.Contains("INPUT_RULE_SET_CREATE"))
                    {
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }

                        // The result is kept so that it can both set Result and decide commit or
                        // rollback.
                        var iRetVal = CreateTaskRuleSet(roDsInput);

                        if (iRetVal == CEnumerator.ReturnCode.gkSuccess)
                        {
                            Result = true;
                        }

                        // Example: gkWarning from CreateTaskRuleSet commits the step without
                        // setting Result, and no flag is cleared, so it does not make the call
                        // return a warning.
                        if (iRetVal != CEnumerator.ReturnCode.gkErrorCode)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // Rule set and rule failures both clear createRS and record message
                            // 601.
                            createRS = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 601, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    if (roDsInput.Tables.Contains("INPUT_RULE_CREATE"))
                    {
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }

                        // Rules follow the rule sets in a separate transaction, so a rule failure
                        // keeps any committed rule sets.
                        var iRetVal = CreateTaskRule(roDsInput);

                        if (iRetVal == CEnumerator.ReturnCode.gkSuccess)
                        {
                            Result = true;
                        }

                        if (iRetVal != CEnumerator.ReturnCode.gkErrorCode)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // A second failure adds another copy of message 601 to
                            // lsExecutedRules, which then holds two entries.
                            createRS = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 601, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    if (roDsInput.Tables.Contains("INPUT_TASK_LINKED_WBS_CREATE") && roDsInput.Tables["INPUT_TASK_LINKED_WBS_CREATE"].Rows.Count > 0)
                    {
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                        // Task linking uses INPUT_TASK_LINKED_WBS_CREATE from the input.
                        if (TaskLinking(roDsInput) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // A failed link clears attachWorkFlow and records message 603.
                            attachWorkFlow = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 603, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                    }

                    if (roDsInput.Tables.Contains("INPUT_TASK_RELATED_FILE_CREATE") && roDsInput.Tables["INPUT_TASK_RELATED_FILE_CREATE"].Rows.Count > 0)
                    {
                        iDBTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                        if (iDBTransCode == CEnumerator.ReturnCode.gkErrorCode)
                        {
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                            return iRetCode;
                        }
                        // Related files are attached last among the transactional steps.
                        if (AttachRelatedFile(roDsInput) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }
                        else
                        {
                            // A failed file attachment records the same message 593 as a failed
                            // related-item attachment.
                            attachWorkFlow = false;
                            lsExecutedRules.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 593, null).ToString());
                            if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                            {
                                iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                                // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                                    iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                                    return iRetCode;
                                }
                            }
                        }

                    }

                    // Documents are linked automatically only for non-summary tasks. A failed
                    // UpdateTask here adds a message but does not turn the result into a warning.
                    if (iSummaryTask != 1)
                    {
                        // The document helper is built on the shared baton, so its messages reach
                        // the caller.
                        var ltask = new CDocument(ref moBaton);

                        // AutoLinkDocument fills oDataset with the documents to link. Only its
                        // gkSuccess return clears no flag.
                        if (ltask.AutoLinkDocument(roDsInput, ref oDataset) == CEnumerator.ReturnCode.gkSuccess)
                        {
                            // A successful call that finds no documents links nothing and adds no
                            // warning.
                            if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                            {
                                lsjParmameter = new DataSet();
                                // The empty DataSet made on the line above is replaced by the
                                // update-task schema.
                                lsjParmameter = GetSchemaUpdateTask();
                                dRow = null;
                                dRow = lsjParmameter.Tables["INPUT_MAIN"].NewRow();
                                // The update request uses PROCESS_ID 1. Each document found is
                                // linked as LINK_TYPE 0 and OBJECT_TYPE 0 with weight 1.
                                dRow["PROCESS_ID"] = 1;
                                // Only PROCESS_ID and TASK_ID are set on the main row, so the
                                // update adds related items and changes no task fields.
                                dRow["TASK_ID"] = iTaskID;
                                lsjParmameter.Tables["INPUT_MAIN"].Rows.Add(dRow);
                                lsjParmameter.AcceptChanges();
                                // One related-item row is added for each returned document, keyed
                                // by its IDOC_ID.
                                for (int i = 0; i < oDataset.Tables[0].Rows.Count; i++)
                                {
                                    dRow = null;
                                    dRow = lsjParmameter.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].NewRow();
                                    dRow["PROCESS_ID"] = 1;
                                    dRow["LINK_TYPE"] = 0;// Link
                                    dRow["OBJECT_ID"] = oDataset.Tables[0].Rows[i]["IDOC_ID"];
                                    dRow["OBJECT_TYPE"] = 0;// Documents Register
                                    dRow["WEIGHTAGE"] = 1;
                                    lsjParmameter.Tables["INPUT_TASK_RELATED_ITEMS_CREATE"].Rows.Add(dRow);

                                }
                                lsjParmameter.AcceptChanges();

                                // No transaction is begun around this call here. A failure adds
                                // message 244 but leaves the flags, and so the result, unchanged.
                                if (UpdateTask(ref lsjParmameter) != CEnumerator.ReturnCode.gkSuccess)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 244, null));
                                }
                            }
                        }
                        else
                        {
                            // Inheret_rules is cleared without adding a message, which leads to
                            // the generic warning 378 when no other step failed.
                            Inheret_rules = false;
                        }
                    }
                }

                // Query 1066 runs outside any transaction opened here, and its result is not
                // checked.
                if (Result)
                {
                    gsParameters = new List<string>();
                    gsParm = new List<string>();
                    gsParm.Add(iTaskID.ToString());
                    gsParameters.Add(iKey.ToString());
                    // Query 243 for the new task id is built as SQL text and passed as the second
                    // parameter of query 1066, after the structure id.
                    gsParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 243, gsParm));

                    oDBManager.ExecuteSQL(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 1066, gsParameters));
                }

                // Logging and rule inheritance run after every transaction above has been
                // committed or rolled back, even when a step failed.
                LogOperation(CEnumerator.LogOperations.CREATE, CEnumerator.Objects.WBS_TASK, iTaskID, iRevisionNo, "Task created.");

                // ADD TASK RULESET AND RULES
                InheritRulesetToTask(iTaskID);

                // Both branches make the same ParentTask update request.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SUMMARY_TASK_UPDATION") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SUMMARY_TASK_UPDATION"].ToString().Equals("1"))
                {
                    // The parent-task update is queued through CUtility for the new task.
                    oUtility.ScheduledProcessRequest(iTaskID, CEnumerator.Objects.WBS_TASK, (int)Wrench_Shared.CEnumerator.UpdateType.ParentTask, 0);

                }
                else
                {
                    oUtility.ScheduledProcessRequest(iTaskID, CEnumerator.Objects.WBS_TASK, (int)Wrench_Shared.CEnumerator.UpdateType.ParentTask, 0);
                }
                // The checklist runs on a background task with a copy of the baton, so it does not
                // share moBaton with this call. The task is not awaited, and its exceptions are
                // not observed here.
                oUtility = new CUtility(ref moBaton);
                // CopyBaton gives the background checklist its own baton, so its messages and
                // state do not mix with this call's baton.
                var global = oUtility.CopyBaton(moBaton);
                oChecklist = new CChecklist(ref global);

                // The lambda captures iTaskID, which is not changed after this point, so the
                // checklist runs for the task just created.
                Task.Factory.StartNew(() => oChecklist.ProcessCheckList(iTaskID, (int)CEnumerator.Objects.WBS_TASK, true));
            
            if (iRetCode == CEnumerator.ReturnCode.gkSuccess)
                {
                    // Any cleared step flag turns success into gkWarning. For example, if AssignWF
                    // fails but everything else succeeds, attachWorkFlow is false and the caller
                    // gets gkWarning, while the task stays committed.
                    iRetCode = (createTask && attachWorkFlow && createRS && assignTask && Inheret_rules) ? CEnumerator.ReturnCode.gkSuccess : CEnumerator.ReturnCode.gkWarning;
                    // Reached only when at least one step flag was cleared.
                    if (iRetCode == CEnumerator.ReturnCode.gkWarning)
                    {
                        lsParam = new List<string>();
                        // An empty list here can only come from the document auto-link failure,
                        // since each other flag is cleared together with a message.
                        if (lsExecutedRules != null && lsExecutedRules.Count > 0)
                        {
                            // A single failure message is passed through as the parameter on its
                            // own. Several messages are joined with line breaks under the heading
                            // from message 607. Summary tasks use message 367 and other tasks use
                            // message 123.
                            if (lsExecutedRules.Count == 1)
                            {
                                lsParam.Add(lsExecutedRules[0]);
                                if (iSummaryTask == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 367, lsParam));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 123, lsParam));
                                }

                            }
                            else
                            {
                                // The heading from message 607 is joined directly to the first
                                // failure message. Example: failures A and B give the heading,
                                // then A, a line break and B.
                                lsParam.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 607, null).ToString() + String.Join("\r\n", lsExecutedRules));
                                if (iSummaryTask == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 367, lsParam));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 123, lsParam));
                                }
                            }
                        }
                        else
                        {
                            // This is the warning when no step left a message. Inheret_rules is
                            // the only flag cleared here without adding one, so it is the case
                            // where AutoLinkDocument did not succeed.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 378, null));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1 of the WBS module.
                lsParam = new List<string>(); lsParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAK_DOWN_STRUCTURE, 1, lsParam));

                // Setting gkErrorCode makes the finally block roll back any transaction still open
                // when the exception occurred.
                iRetCode = CEnumerator.ReturnCode.gkErrorCode;
            }
            finally
            {
                // This commits or rolls back a transaction still open because of an early return
                // or an exception. Success commits it, and anything else rolls it back.
                if (iRetCode == CEnumerator.ReturnCode.gkSuccess)
                {
                    // Commits only when the result is gkSuccess and a transaction is still marked
                    // open. Every commit path above clears the flag first, so a transaction is
                    // never ended twice.
                    if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                    {
                        iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                        // A failed commit here sets iRetCode to gkErrorCode, which changes the
                        // returned value only when the try block did not already return.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.gkSuccess)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Commit Failed", null);
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                        }
                    }
                }
                else
                {
                    // Any non-success result with an open transaction, whether an early return or
                    // an exception, is rolled back here.
                    if (iDBTransCode == CEnumerator.ReturnCode.gkSuccess)
                    {
                        iDBTransCode = CEnumerator.ReturnCode.gkErrorCode;
                        // EEROR IN THE PROCESS. ROLLBACK THE TRANSACTION.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.gkSuccess)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageTask" + "\t" + " Transaction Rollback Failed", null);
                            iRetCode = CEnumerator.ReturnCode.gkErrorCode;
                        }
                    }
                }

                // The exit trace runs on every path, including early returns and exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);

                // The references are cleared here, including on early returns.
                oDiagnostics = null;
                oDBManager = null;
                oCustomProperty = null;
                dsLinkedDocsDetails = null;
                dsDocDetails = null;
                dRow = null;
                oTools = null;
                gdsData = null;
                gdsDuration = null;
                ds = null;
                lsExecutedRules = null;
                dc = null;
                dr = null;
                lslParmameter = null;
                ldPROP = null;
                gsParameters = null;
                lsParm = null;
                lsParam = null;
                dataset = null;
                lsSql = null;
                oNumberGenerator = null;
                lsProcess = null;
                oDataset = null;
            }

            // Reached when the try block runs to its end or after the catch block. A return inside
            // the try has already set its value, because C# evaluates the return value before the
            // finally block runs.
            return iRetCode;
        }
    }
}
