/*
 * Creates a workflow team by queuing SQL statements in one list and sending them to the database
 * in a single ExecuteSQL call. CreateWFTeamMaster checks the input and takes a new team id from
 * GetNextId. It then appends statements in a fixed order: the team master row and two templated
 * statements, then for each stage a SET-based statement with its resource, escalation, custom mail
 * and origin rows, then module links and stage link statements. The shared moBaton field supplies
 * the login name and client time zone and collects error messages. On success the new id is
 * written back into the input and the creation is logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using PelvaNix;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Master;


namespace PelvaNix
{
    public partial class CMaster
    {
        #region Workflow Team

        /// <summary>
        /// Returns Successfull only when ExecuteSQL reports it. A null argument or a failed
        /// validation returns ValidationError without touching the database. The argument must
        /// carry wfTeamMasterInfo, because its fields are read without a null check. The child
        /// lists (stages, modules, stage links, and the lists inside each stage) may be null or
        /// empty, and are then skipped. An exception thrown inside the try block is caught and
        /// turned into a message in moBaton.Messages, so callers must check the return code and the
        /// messages rather than wait for an exception.
        /// </summary>
        public CEnumerator.ReturnCode CreateWFTeamMaster(WorkFlowTeamMaster oWFTeamMaster)
        {
            // The diagnostics object writes an Entry trace at the top of the try block and an Exit
            // trace in the finally block. The Exit trace is therefore written on every path that
            // reaches the try block, including the early returns for null or invalid input and the
            // catch path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as ValidationError, so the early returns and any exception thrown before
            // ExecuteSQL runs report failure. After that it changes only through the result of
            // ExecuteSQL; the later re-assignment on success writes the same value again.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ValidationError;

            // Database access object, used only at the end to run the queued statements. Each
            // helper built here receives moBaton by reference, so they all work on the same
            // moBaton instance as this method.
            CDBManager oDB = new CDBManager(ref moBaton);

            CUtility oUtility = new CUtility(ref moBaton);
            // Used once, to produce the timestamp written into the audit columns and the team
            // template values.
            CTools oTools = new CTools(ref moBaton);

            DataSet dsParams = null;
            List<string> lstSQLs = null;
            List<string> lstvalues = null;
            List<string> lstChildTables = null;


            // Holds -1 until GetNextId supplies the new team id. Every team-keyed row and
            // templated statement built below uses this value. It is copied into the caller's
            // object only after a successful execution.
            int lTeamId = -1;
            int lWFId = -1;
            string sSQL = string.Empty;
            string sParams = string.Empty;
            string sSetStatements = string.Empty;
            string sSetCondition = string.Empty;
            // Nullable so that it can be declared outside the stage loop. It is reassigned from
            // STAGE_ID at the start of each stage iteration, before any row of that stage is
            // built, so it always has a value when the stage template reads Value.
            int? lStageId = null;
            try
            {
                //Log Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Verify the table and its data
                if (oWFTeamMaster == null)
                {
                    // A null argument adds a DWF module message with an empty second argument and
                    // returns the initial ValidationError; nothing is queued or executed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DWF, 2), "");
                    return oReturnCode;
                }

                //Validate Input
                if (ValidateCreateWFTeamMaster(oWFTeamMaster) == CEnumerator.ReturnCode.ValidationError)
                {
                    // Only a ValidationError result stops the method here; any other code from
                    // ValidateCreateWFTeamMaster lets creation go on. This branch returns the
                    // initial oReturnCode, which holds the same ValidationError value.
                    return oReturnCode;
                }

                //Generate Id
                lTeamId = GetNextId(CEnumerator.Masters.Identifiers.WorkFlowTeam, 1);
                // The workflow id is read once here and reused as the last of the values for the
                // two team templates. The master row below formats WF_ID straight from the input,
                // so both carry the same number.
                lWFId = (int)oWFTeamMaster.wfTeamMasterInfo.WF_ID;
                // One timestamp, taken at minute accuracy, is shared by the master row, the team
                // templates and every child row that records LAST_EDITED_ON. All rows written for
                // this team therefore carry the same edit time, even if building the list spans a
                // minute boundary.
                string sCurTimeInUTC = oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false);

                // The order of this list is the order in which the statements are handed to
                // ExecuteSQL. The team master row is queued first, so every later statement keyed
                // on the new team id comes after it.
                lstSQLs = new List<string>();

                //WF_TEAM_MST
                dsParams = new DataSet();
                // Each MakeParm call appends one named value, with its data type and direction, to
                // dsParams as a row (the stage code below tests Tables[0].Rows for exactly this).
                // GetSQL later turns these rows into the WF_TEAM_MST statement.
                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                    CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                CSQLManager.MakeParm(ref dsParams, "WF_ID",
                   CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamMasterInfo.WF_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_NAME",
                    CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME.ToString(), CEnumerator.DBManager.DBOperators.Input);

                // A new team is always created with the NEW status, whatever the input holds; the
                // enum value is cast to int and sent as a number.
                CSQLManager.MakeParm(ref dsParams, "STATUS",
                    CEnumerator.DBManager.DataTypes.Number, ((int)(CEnumerator.TEAM_STATUS.NEW)).ToString(), CEnumerator.DBManager.DBOperators.Input);
                // The three team flags are optional. When one is null its column is left out of
                // the statement entirely rather than being sent as a null value. When it is set,
                // it is cast to int and sent as a number.
                if (oWFTeamMaster.wfTeamMasterInfo.SHOW_ONLY_ASSIGNED_ORIGINS != null)
                {
                    CSQLManager.MakeParm(ref dsParams, "SHOW_ONLY_ASSIGNED_ORIGINS",
                        CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamMasterInfo.SHOW_ONLY_ASSIGNED_ORIGINS).ToString(), CEnumerator.DBManager.DBOperators.Input);
                }
                if (oWFTeamMaster.wfTeamMasterInfo.BYPASS_FIRST_STAGE_ON_START != null)
                {
                    CSQLManager.MakeParm(ref dsParams, "BYPASS_FIRST_STAGE_ON_START",
                        CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamMasterInfo.BYPASS_FIRST_STAGE_ON_START).ToString(), CEnumerator.DBManager.DBOperators.Input);
                }
                if (oWFTeamMaster.wfTeamMasterInfo.ALL_STAGE_RES_MANDATORY != null)
                {
                    CSQLManager.MakeParm(ref dsParams, "ALL_STAGE_RES_MANDATORY",
                        CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamMasterInfo.ALL_STAGE_RES_MANDATORY).ToString(), CEnumerator.DBManager.DBOperators.Input);
                }
                // Audit columns: the session login name taken from moBaton, and the shared
                // timestamp typed as DateTime.
                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Input);

                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);


                // GetSQL with a table name builds a statement for that table from the parameter
                // rows in dsParams. dsParams is replaced with a new DataSet before each later
                // statement, so no value from one statement leaks into the next.
                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_MST, dsParams));

                // These values are positional for the two DWF templates below, in this order: team
                // id, login name, timestamp, workflow id. Reordering them changes what each
                // template placeholder receives.
                lstvalues = new List<string>();
                lstvalues.Add(lTeamId.ToString());
                lstvalues.Add(moBaton.msLoginName);
                lstvalues.Add(sCurTimeInUTC);
                lstvalues.Add(lWFId.ToString());

                // Both templates are filled from the same value list and queued right after the
                // master row. What they write is defined by the template entries they name, not in
                // this method.
                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DWF, CEnumerator.DWF_ReturnCode.WF_CreateWFTeamMst_SQL1, lstvalues));
                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DWF, CEnumerator.DWF_ReturnCode.WF_CreateWFTeam_Task_SQL, lstvalues));


                //Team Stage

                if (oWFTeamMaster.wfTeamStageDetails != null && oWFTeamMaster.wfTeamStageDetails.Count > 0)
                {
                    // Each stage adds its statements in a fixed order: the stage SET statement,
                    // resource users, resource groups, escalation users, escalation groups, custom
                    // mail users, custom mail groups, then origin links. All of them are keyed on
                    // the new team id and on this stage's id.
                    for (int index = 0; index < oWFTeamMaster.wfTeamStageDetails.Count; index++)
                    {
                        // A fresh DataSet for each stage starts the SET clause empty, so a
                        // property set on one stage is never carried into the next stage's
                        // statement.
                        dsParams = new DataSet();
                        // STAGE_ID is cast to int and kept in lStageId for every row of this
                        // stage. The stage list is used as given, with no check for repeated stage
                        // ids.
                        lStageId = (int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.STAGE_ID;
                        // Text properties are added only when they are non-null and non-empty. An
                        // empty string therefore leaves the column out of the SET clause instead
                        // of writing an empty value.
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.STAGE_NAME != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.STAGE_NAME.Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "STAGE_NAME",
                            CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_STAGE != null)
                        {
                            // Numeric stage properties need a value that is also non-negative. For
                            // example, APPROVAL_OF_STAGE = -1 is skipped just like null, while 0
                            // is written. The same null-and-negative rule applies to each numeric
                            // stage property that follows.
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_STAGE >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "APPROVAL_OF_STAGE",
                                CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_STAGE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "APPROVAL_OF_PARALLEL_STAGES",
                                CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES).ToString(), CEnumerator.DBManager.DBOperators.Input);

                            }
                        }


                        // ACCEPTED_TEXT, REJECTED_TEXT and MOREINFO_TEXT are written under the
                        // shorter names ACCEPTED, REJECTED and MOREINFO, with the same non-empty
                        // rule as STAGE_NAME.
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ACCEPTED_TEXT != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ACCEPTED_TEXT.Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "ACCEPTED ",
                            CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ACCEPTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.REJECTED_TEXT != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.REJECTED_TEXT.Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "REJECTED",
                                        CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.REJECTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.MOREINFO_TEXT != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.MOREINFO_TEXT.Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "MOREINFO",
                                        CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.MOREINFO_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.PERCENT_COMP != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.PERCENT_COMP >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "PERCENT_COMP ",
                                    CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.PERCENT_COMP.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }

                        // LEAD_TIME_ALLOT is written under the name TIME_ALLOT, not under its
                        // property name.
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.LEAD_TIME_ALLOT != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.LEAD_TIME_ALLOT >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "TIME_ALLOT ",
                                    CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.LEAD_TIME_ALLOT.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.DEF_MAIL_INTIMATE != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.DEF_MAIL_INTIMATE >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "DEF_MAIL_INTIMATE  ",
                                    CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.DEF_MAIL_INTIMATE.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.TRANSMITTAL_NEEDED != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.TRANSMITTAL_NEEDED >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "TRANSMITTAL_NEEDED ",
                                      CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.TRANSMITTAL_NEEDED.ToString(), CEnumerator.DBManager.DBOperators.Input);

                            }
                        }
                        // ALLOW_SINGLE_RES_ONLY is written under the name SINGLE_STAGE_CLOSE, not
                        // under its property name.
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "SINGLE_STAGE_CLOSE ",
                              CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.AUTO_ROUTE != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.AUTO_ROUTE >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "AUTO_ROUTE  ",
                             CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.AUTO_ROUTE.ToString(), CEnumerator.DBManager.DBOperators.Input);

                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "ALERT_DAYS_BEFORE_PLAN_FINISH  ",
                                 CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "ALERT_DAYS_AFTER_PLAN_FINISH  ",
                              CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "RECURRING_ALERT_REQD_AFTER_PLAN_FINISH  ",
                            CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "BLOCK_PROGRESS_IF_REF_DOC_REVISED  ",
                        CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILE_UPLOAD_MANDATORY != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILE_UPLOAD_MANDATORY >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "FILE_UPLOAD_MANDATORY",
                       CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILE_UPLOAD_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APP_STAT_CODE_MANDATORY != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APP_STAT_CODE_MANDATORY >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "APP_STAT_CODE_MANDATORY",
                      CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.APP_STAT_CODE_MANDATORY.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "FILTER_ESC_MAIL_USR_USING_PRJ",
                     CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ != null)
                        {
                            if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ >= 0)
                            {
                                CSQLManager.MakeParm(ref dsParams, "FILTER_ESC_MAIL_GRP_USING_PRJ",
                     CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ.ToString(), CEnumerator.DBManager.DBOperators.Input);
                            }
                        }
                        // The stage statement is queued only if at least one property passed its
                        // checks. A stage whose properties are all null, empty or negative adds no
                        // SET statement, but its resource, escalation, mail and origin rows below
                        // are still queued.
                        if (dsParams != null && dsParams.Tables.Count > 0 && dsParams.Tables[0].Rows.Count > 0)
                        {
                            // GetSetStatement turns the parameter rows into a SET clause, using
                            // the client time zone from moBaton.
                            sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParams);

                            lstvalues = new List<string>();
                            // Values for the SQL202 template, in order: the SET clause, the team
                            // id and the stage id.
                            lstvalues.Add(sSetStatements);
                            lstvalues.Add(lTeamId.ToString());
                            lstvalues.Add(lStageId.Value.ToString());

                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DWF, CEnumerator.DWF_ReturnCode.WF_CreateWFTeamMst_SQL202, lstvalues));
                        }
                        // Resource users are split by USER_TYPE: ALL goes to WF_TEAM_RES_DET and
                        // INDIVIDUAL goes to WF_TEAM_CC_RES_DET. An entry with any other USER_TYPE
                        // matches neither branch and is dropped without a message.
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers.Count > 0)
                        {
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers.Count; subindex++)
                            {
                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_TYPE == (int)CEnumerator.USER_TYPE.ALL)
                                {
                                    dsParams = new DataSet();
                                    CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                          CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                         CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    // The login name is looked up from USER_ID through
                                    // GetUserLoginName once per row, and both the name and the
                                    // numeric id are stored.
                                    CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME",
                                       CEnumerator.DBManager.DataTypes.String, GetUserLoginName((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_ID), CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "USER_ID",
                                        CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    // User rows in WF_TEAM_RES_DET carry GROUP_NOT_AVAILABLE as
                                    // their group code, cast to int and sent as a number.
                                    CSQLManager.MakeParm(ref dsParams, "GROUP_CODE",
                                       CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.NO_GROUP.GROUP_NOT_AVAILABLE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);

                                    // SEQUENCE, SEND_MAIL and LOCK_SEQUENCE are optional, and null
                                    // leaves the column out. Unlike the stage properties, negative
                                    // values are not filtered here.
                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].SEQUENCE != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "SEQUENCE",
                                              CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].SEQUENCE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].SEND_MAIL != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "SEND_MAIL",
                                             CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].SEND_MAIL).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].LOCK_SEQUENCE != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "LOCK_SEQUENCE",
                                           CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].LOCK_SEQUENCE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_RES_DET, dsParams));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_TYPE == (int)CEnumerator.USER_TYPE.INDIVIDUAL)
                                {
                                    // INDIVIDUAL users get a shorter row, with keys, login name,
                                    // user id and audit columns, but no group code, sequence,
                                    // send-mail or lock values.
                                    dsParams = new DataSet();
                                    CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                          CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                         CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME",
                                       CEnumerator.DBManager.DataTypes.String, GetUserLoginName((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_ID), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "USER_ID",
                                        CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamResUsers[subindex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);
                                    lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_CC_RES_DET, dsParams));
                                }
                            }
                        }
                        //Resource Group
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups.Count > 0)
                        {
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups.Count; subindex++)
                            {
                                // Resource groups follow the same split as users. ALL rows go to
                                // WF_TEAM_STAGE_RES_GROUP with the optional sequence, send-mail
                                // and lock values, INDIVIDUAL rows go to
                                // WF_TEAM_STAGE_CC_RES_GROUP, and any other USER_TYPE is skipped.
                                // GROUP_CODE is sent as a string here, while the user rows send a
                                // numeric group placeholder.
                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].USER_TYPE == (int)CEnumerator.USER_TYPE.ALL)
                                {
                                    dsParams = new DataSet();
                                    CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                          CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                         CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "GROUP_CODE",
                                        CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);

                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].SEQUENCE != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "SEQUENCE",
                                              CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].SEQUENCE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].SEND_MAIL != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "SEND_MAIL",
                                             CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].SEND_MAIL).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].LOCK_SEQUENCE != null)
                                    {
                                        CSQLManager.MakeParm(ref dsParams, "LOCK_SEQUENCE",
                                           CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].LOCK_SEQUENCE).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    }
                                    lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_STAGE_RES_GROUP, dsParams));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].USER_TYPE == (int)CEnumerator.USER_TYPE.INDIVIDUAL)
                                {
                                    // The INDIVIDUAL group row holds only the keys, the group code
                                    // and the audit columns.
                                    dsParams = new DataSet();
                                    CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                          CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                         CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                    CSQLManager.MakeParm(ref dsParams, "GROUP_CODE",
                                       CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamResGroups[subindex].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                    CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);
                                    lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_STAGE_CC_RES_GROUP, dsParams));
                                }
                            }
                        }
                        //Resource Group

                        //Escal Users
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser.Count > 0)
                        {
                            // Each escalation user adds one WF_TEAM_ESCAL_USER row. There is no
                            // USER_TYPE split here, so every entry in the list is written.
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser.Count; subindex++)
                            {
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                      CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                     CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME",
                                   CEnumerator.DBManager.DataTypes.String, GetUserLoginName((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].USER_ID), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "USER_ID",
                                    CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);

                                // ESC_DAYS and CALENDAR_ID are optional and left out when null.
                                // Negative values pass through unchanged.
                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].ESC_DAYS != null)
                                {
                                    CSQLManager.MakeParm(ref dsParams, "ESC_DAYS",
                                          CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].ESC_DAYS).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                }
                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].CALENDAR_ID != null)
                                {
                                    CSQLManager.MakeParm(ref dsParams, "CALENDAR_ID",
                                         CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalUser[subindex].CALENDAR_ID).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                }
                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_ESCAL_USER, dsParams));
                            }
                        }
                        //Escal Users

                        //Escal Group
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup.Count > 0)
                        {
                            // Escalation groups mirror escalation users, but are keyed by
                            // GROUP_CODE instead of a user id and login name.
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup.Count; subindex++)
                            {
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                      CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                     CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "GROUP_CODE",
                                    CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup[subindex].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);

                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup[subindex].ESC_DAYS != null)
                                {
                                    CSQLManager.MakeParm(ref dsParams, "ESC_DAYS",
                                          CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup[subindex].ESC_DAYS).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                }
                                if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup[subindex].CALENDAR_ID != null)
                                {
                                    CSQLManager.MakeParm(ref dsParams, "CALENDAR_ID",
                                         CEnumerator.DBManager.DataTypes.Number, ((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamEscalGroup[subindex].CALENDAR_ID).ToString(), CEnumerator.DBManager.DBOperators.Input);
                                }
                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_ESCAL_GROUP, dsParams));
                            }
                        }
                        //Escal Group

                        //WF_TEAM_CUS_MAIL_RES_DET
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResUser != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResUser.Count > 0)
                        {
                            // Each custom mail user adds one WF_TEAM_CUS_MAIL_RES_DET row with the
                            // looked-up login name, the user id and the audit columns, and no
                            // optional values.
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResUser.Count; subindex++)
                            {
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                      CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                     CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME",
                                   CEnumerator.DBManager.DataTypes.String, GetUserLoginName((int)oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResUser[subindex].USER_ID), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "USER_ID",
                                    CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResUser[subindex].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);



                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                    CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                    CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);
                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_CUS_MAIL_RES_DET, dsParams));
                            }
                        }
                        //WF_TEAM_CUS_MAIL_RES_DET

                        //WF_TEAM_CUS_MAIL_GROUP_DET
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResGroup != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResGroup.Count > 0)
                        {
                            // Each custom mail group adds one WF_TEAM_CUS_MAIL_GROUP_DET row,
                            // holding the group code as a string and the audit columns.
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResGroup.Count; subindex++)
                            {
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                      CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                     CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "GROUP_CODE",
                                    CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageDetails[index].wfTeamCustMailResGroup[subindex].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_BY",
                                CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Input);

                                CSQLManager.MakeParm(ref dsParams, "LAST_EDITED_ON",
                                CEnumerator.DBManager.DataTypes.DateTime, sCurTimeInUTC, CEnumerator.DBManager.DBOperators.Input);
                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_CUS_MAIL_GROUP_DET, dsParams));
                            }
                        }
                        //WF_TEAM_CUS_MAIL_GROUP_DET

                        //WF_TEAM_STAGE_ORIGIN_DTLS
                        if (oWFTeamMaster.wfTeamStageDetails[index].wfTeamOriginLink != null && oWFTeamMaster.wfTeamStageDetails[index].wfTeamOriginLink.Count > 0)
                        {
                            // One row is added for each origin link, holding the team and stage
                            // ids and the link's origin.
                            for (int subindex = 0; subindex < oWFTeamMaster.wfTeamStageDetails[index].wfTeamOriginLink.Count; subindex++)
                            {
                                // Origin rows carry no audit columns, unlike the other child rows
                                // of a stage.
                                dsParams = new DataSet();
                                CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                                      CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "STAGE_ID",
                                     CEnumerator.DBManager.DataTypes.Number, lStageId.ToString(), CEnumerator.DBManager.DBOperators.Input);
                                CSQLManager.MakeParm(ref dsParams, "ORIGIN_ID",
                                     CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamStageDetails[index].wfTeamOriginLink[subindex].ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                                lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_TEAM_STAGE_ORIGIN_DTLS, dsParams));
                            }
                        }
                        //WF_TEAM_STAGE_ORIGIN_DTLS

                    }
                }
                // Module links belong to the team rather than to a stage, so they are queued once,
                // after all stages. Each entry adds a WF_MODULE_MANGER row that pairs the team id
                // with MODULE_ID.
                if (oWFTeamMaster.wfTeamLinkModules != null && oWFTeamMaster.wfTeamLinkModules.Count > 0)
                {
                    for (int indexMdl = 0; indexMdl < oWFTeamMaster.wfTeamLinkModules.Count; indexMdl++)
                    {
                        dsParams = new DataSet();
                        CSQLManager.MakeParm(ref dsParams, "WF_TEAM_ID",
                              CEnumerator.DBManager.DataTypes.Number, lTeamId.ToString(), CEnumerator.DBManager.DBOperators.Input);

                        CSQLManager.MakeParm(ref dsParams, "MODULE_ID",
                            CEnumerator.DBManager.DataTypes.Number, oWFTeamMaster.wfTeamLinkModules[indexMdl].MODULE_ID.ToString(), CEnumerator.DBManager.DBOperators.Input);

                        lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.TableNames.WF_MODULE_MANGER, dsParams));
                    }
                }
                // Stage links are handled like stages. Only a SET clause and keys (team id and
                // LINK_ID) are sent, through the WF_CreateWFTeam_Link_SQL template.
                if (oWFTeamMaster.wfTeamStageLinkDetails != null && oWFTeamMaster.wfTeamStageLinkDetails.Count > 0)
                {
                    for (int index = 0; index < oWFTeamMaster.wfTeamStageLinkDetails.Count; index++)
                    {
                        dsParams = new DataSet();

                        // LINK_TEXT goes into the SET clause only when it is non-null and
                        // non-empty.
                        if (oWFTeamMaster.wfTeamStageLinkDetails[index].LINK_TEXT != null && oWFTeamMaster.wfTeamStageLinkDetails[index].LINK_TEXT.Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParams, "LINK_TEXT",
                              CEnumerator.DBManager.DataTypes.String, oWFTeamMaster.wfTeamStageLinkDetails[index].LINK_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }
                        // DROP_PERCENTAGE is sent as a Double under the name DROP_PCNT. It has no
                        // non-negative check, so any non-null value is written.
                        if (oWFTeamMaster.wfTeamStageLinkDetails[index].DROP_PERCENTAGE != null)
                        {
                            CSQLManager.MakeParm(ref dsParams, "DROP_PCNT",
                                    CEnumerator.DBManager.DataTypes.Double, oWFTeamMaster.wfTeamStageLinkDetails[index].DROP_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Input);
                        }

                        // A link with neither value set adds no statement. For example, an empty
                        // LINK_TEXT and a null DROP_PERCENTAGE leave dsParams without rows, so
                        // nothing is queued for that link.
                        if (dsParams != null && dsParams.Tables.Count > 0 && dsParams.Tables[0].Rows.Count > 0)
                        {
                            sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParams);

                            lstvalues = new List<string>();
                            lstvalues.Add(sSetStatements);
                            lstvalues.Add(lTeamId.ToString());
                            // Values in template order: the SET clause, the team id, then the link
                            // id.
                            lstvalues.Add((oWFTeamMaster.wfTeamStageLinkDetails[index].LINK_ID).ToString());

                            lstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DWF, CEnumerator.DWF_ReturnCode.WF_CreateWFTeam_Link_SQL, lstvalues));
                        }
                    }
                }
                // By this point the list always holds the master row and the two team templates,
                // so the database call runs whenever this line is reached.
                if (lstSQLs.Count > 0)
                {
                    // All queued statements go to the database in one call. Its return code
                    // replaces the initial ValidationError and decides whether the success steps
                    // run.
                    oReturnCode = oDB.ExecuteSQL(lstSQLs);
                }

                if (oReturnCode == CEnumerator.ReturnCode.Successfull)
                {
                    // The new id is copied into the caller's object only after a successful
                    // execution, so a failed call leaves WF_TEAM_ID as it was.
                    oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID = lTeamId;
                    // The creation is logged against the new team id, with a message text built
                    // from the team name.
                    LogOperation(CEnumerator.Masters.Operations.Create, (int)CEnumerator.Masters.Keywords.WorkFlowTeam_Keyword, lTeamId, "Workflow Team " + oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME + " has been created");
                    oReturnCode = CEnumerator.ReturnCode.Successfull;

                }
            }
            catch (Exception ex)
            {
                // The statement list is reused to carry the exception text as the message
                // argument. oReturnCode is not reset here. An exception before ExecuteSQL leaves
                // ValidationError. One thrown after a successful ExecuteSQL, for example from
                // LogOperation, leaves Successfull next to the added message.
                lstSQLs = new List<string>();
                lstSQLs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DWF, 1, lstSQLs), "");
            }
            finally
            {
                // Writes the Exit trace on every path, including the early returns and the catch
                // path, and then drops the local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                dsParams = null;
                lstSQLs = null;
                lstChildTables = null;
                oTools = null;
                dsParams = null;
            }

            return oReturnCode;
        }

        #endregion
    }
}
