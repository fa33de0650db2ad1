/*
 * Saves edits to an existing workflow team as one batch of SQL statements. UpdateWFTeamMaster
 * checks the input, runs ValidateUpdateWFTeamMaster and requires a project query to return rows.
 * It then walks the team header and each stage with its resource users and groups, escalation
 * users and groups, custom-mail users and groups and origin links. After the stages it handles the
 * linked modules and the stage links. Each child row's OPERATION_ID decides whether a statement is
 * built for it and of which kind, and every statement is appended to one list that a single
 * ExecuteSQL call runs at the end. EscapeSqlTextLiteral doubles quotes in group codes that go into
 * delete statements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Newtonsoft.Json;
using Wrench_FileManager;
using Wrench_DataContract;


namespace PelvaNix
{
    /// <summary>
    /// CMaster is the Bizlogic Class for Master
    /// </summary>    
    public partial class CMaster
    {
        /// <summary>
        ///  Updates a workflow team with its stages, resources, origin types, modules and stage links
        /// </summary>    
        public Wrench_Shared.CEnumerator.ReturnCode UpdateWFTeamMaster(Wrench_DataContract.Master.WorkFlowTeamMaster oWFTeamMaster)
        {
            // Diagnostics helper whose Start call at the top of the try is matched by an End call
            // in the finally block, so both fire on every exit path, early returns included.
            CDiagnostics clsDiagnostics;
            Wrench_Shared.CEnumerator.ReturnCode nRC;
            CDBManager clsDBManager;
            CUtility clsUtility = null;
            CTools clsTools;
            // Parameter set that is rebuilt with new DataSet() before each statement, so columns
            // from one row never leak into the next statement.
            DataSet moDataset;
            // Origin lookup result, fetched once per stage that has origin links and then searched
            // for each new origin row on that stage.
            DataSet moORGSet = null;
            DataSet moTempDset;
            DataRow[] dr;
            string sOriginIds;
            string strSQL;
            string sDate;
            int nWFTeamId;
            int nTeamStageID;
            int nProject;
            // Ordered batch of every statement this update produces; nothing reaches the database
            // until the whole list is handed to ExecuteSQL.
            List<string> aAuditSQLs;
            // Positional argument list for keyed stored statements; GetSQL fills placeholders in
            // list order, so the order of Add calls must match the statement.
            List<string> aDataset;
            List<string> sMessage = null;

            // All helpers are built over the same moBaton, which also carries the login name, the
            // client time zone and the message list used below.
            clsDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as Error, so every early return and any exception reports failure
            // unless ExecuteSQL later returns Success.
            nRC = Wrench_Shared.CEnumerator.ReturnCode.Error;
            clsDBManager = new CDBManager(ref moBaton);
            clsUtility = new CUtility(ref moBaton);
            clsTools = new CTools(ref moBaton);

            // Returns inside this try still run the finally block, so the End diagnosis is logged
            // even when validation fails.
            try
            {
                clsDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // A null payload adds message 2 and returns Error at once; no statement is built.
                if (oWFTeamMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2, null, 1));
                    return nRC;
                }
                else
                {
                    // Validation runs before any field is read; on Error the method returns
                    // without adding a message of its own here.
                    if (ValidateUpdateWFTeamMaster(oWFTeamMaster) == Wrench_Shared.CEnumerator.ReturnCode.Error)
                    {
                        return nRC;
                    }
                }


                // Nullable .Value throws InvalidOperationException when the team id or workflow id
                // is missing; the catch turns that into message 1 and the method returns Error.
                nWFTeamId = oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID.Value;
                nProject = oWFTeamMaster.wfTeamMasterInfo.WF_ID.Value;

                // One timestamp, taken at hour accuracy, is shared by every LAST_EDITED_ON value
                // in this batch, so all rows touched by one save carry the same edit time.
                sDate = clsTools.GetDate(CEnumerator.TimeAccuracy.Hours);

                //get the project details

                moTempDset = clsDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 108, new List<string> { ">", "0" }));

                // Acts as a gate: a null result, no tables or an empty first table stops the
                // update with message 237 before any statement is built.
                if (moTempDset == null || moTempDset.Tables.Count == 0 || moTempDset.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PWRLDR, 237, null, 1));
                    return nRC;
                }


                //xx_table_setup
                //WF_TEAM_PROP
                aDataset = new List<string>();

                // Header parameters: each optional team flag is added only when not null, so an
                // absent value leaves that column untouched rather than clearing it.
                moDataset = new DataSet();

                if (oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME != null)
                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_NAME", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                if (oWFTeamMaster.wfTeamMasterInfo.SHOW_ONLY_ASSIGNED_ORIGINS != null)
                    CSQLManager.MakeParm(ref moDataset, "SHOW_ONLY_ASSIGNED_ORIGINS", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamMasterInfo.SHOW_ONLY_ASSIGNED_ORIGINS.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                if (oWFTeamMaster.wfTeamMasterInfo.BYPASS_FIRST_STAGE_ON_START != null)
                    CSQLManager.MakeParm(ref moDataset, "BYPASS_FIRST_STAGE_ON_START", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamMasterInfo.BYPASS_FIRST_STAGE_ON_START.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                if (oWFTeamMaster.wfTeamMasterInfo.ALL_STAGE_RES_MANDATORY != null)
                    CSQLManager.MakeParm(ref moDataset, "ALL_STAGE_RES_MANDATORY", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamMasterInfo.ALL_STAGE_RES_MANDATORY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                // The editor name and edit time are always added, so the header SET clause is
                // never empty and the header statement is always queued.
                CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                // GetSetStatement turns the parameter rows into SET text and receives the client
                // time zone, which it uses for the date value.
                strSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataset);

                // The keyed header statement takes the SET text first and the team id second.
                aDataset.Add(strSQL);
                aDataset.Add(nWFTeamId.ToString());
                // The header statement is the first entry, so it runs before any stage or child
                // statement in the batch.
                aAuditSQLs = new List<string>();
                aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 1041, aDataset));



                //stages details.
                //xx_table_insert_update
                if (oWFTeamMaster.wfTeamStageDetails != null && oWFTeamMaster.wfTeamStageDetails.Count > 0)
                {
                    // Each stage is processed in list order, and all of its child statements are
                    // queued right after its own update.
                    for (int i = 0; i < oWFTeamMaster.wfTeamStageDetails.Count; i++)
                    {
                        // Each stage starts with an empty parameter set so that fields of the
                        // previous stage are not reused.
                        moDataset = new DataSet();

                        // The stage id is read before the operation check because every child list
                        // below is keyed by it whatever the stage's own OPERATION_ID is. The stage
                        // row itself is only updated when marked Save, while its children are
                        // processed under any mark.
                        nTeamStageID = oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.STAGE_ID.Value;

                        //changed row
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Save)
                        {
                            // WF_TEAM_PROP_DET
                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.STAGE_NAME != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.STAGE_NAME.Length > 0)
                                CSQLManager.MakeParm(ref moDataset, "STAGE_NAME", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.STAGE_NAME.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // For nullable ints, a null fails the >= 0 test, so each numeric field
                            // is written only when present and non-negative; for example
                            // PERCENT_COMP of -1 is skipped and leaves the stored value as it was.
                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_STAGE != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_STAGE >= 0)
                                CSQLManager.MakeParm(ref moDataset, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_STAGE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES >= 0)
                                CSQLManager.MakeParm(ref moDataset, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APPROVAL_OF_PARALLEL_STAGES.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // The text fields are written only when non-empty, so an empty string
                            // cannot blank out the stored accepted, rejected or more-info text.
                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ACCEPTED_TEXT != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ACCEPTED_TEXT.Length > 0)
                                CSQLManager.MakeParm(ref moDataset, "ACCEPTED ", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ACCEPTED_TEXT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.REJECTED_TEXT != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.REJECTED_TEXT.Length > 0)
                                CSQLManager.MakeParm(ref moDataset, "REJECTED", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.REJECTED_TEXT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.MOREINFO_TEXT != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.MOREINFO_TEXT.Length > 0)
                                CSQLManager.MakeParm(ref moDataset, "MOREINFO", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.MOREINFO_TEXT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.PERCENT_COMP != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.PERCENT_COMP >= 0)
                                CSQLManager.MakeParm(ref moDataset, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.PERCENT_COMP.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // LEAD_TIME_ALLOT is stored in the TIME_ALLOT column; the property and
                            // column names differ.
                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.LEAD_TIME_ALLOT != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.LEAD_TIME_ALLOT >= 0)
                                CSQLManager.MakeParm(ref moDataset, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.LEAD_TIME_ALLOT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.DEF_MAIL_INTIMATE != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.DEF_MAIL_INTIMATE >= 0)
                                CSQLManager.MakeParm(ref moDataset, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.DEF_MAIL_INTIMATE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.TRANSMITTAL_NEEDED != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.TRANSMITTAL_NEEDED >= 0)
                                CSQLManager.MakeParm(ref moDataset, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.TRANSMITTAL_NEEDED.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // ALLOW_SINGLE_RES_ONLY is written to the SINGLE_STAGE_CLOSE column.
                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY >= 0)
                                CSQLManager.MakeParm(ref moDataset, "SINGLE_STAGE_CLOSE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALLOW_SINGLE_RES_ONLY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.AUTO_ROUTE != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.AUTO_ROUTE >= 0)
                                CSQLManager.MakeParm(ref moDataset, "AUTO_ROUTE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.AUTO_ROUTE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH >= 0)
                                CSQLManager.MakeParm(ref moDataset, "ALERT_DAYS_BEFORE_PLAN_FINISH", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_BEFORE_PLAN_FINISH.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH >= 0)
                                CSQLManager.MakeParm(ref moDataset, "ALERT_DAYS_AFTER_PLAN_FINISH  ", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.ALERT_DAYS_AFTER_PLAN_FINISH.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH >= 0)
                                CSQLManager.MakeParm(ref moDataset, "RECURRING_ALERT_REQD_AFTER_PLAN_FINISH  ", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.RECURRING_ALERT_REQD_AFTER_PLAN_FINISH.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED >= 0)
                                CSQLManager.MakeParm(ref moDataset, "BLOCK_PROGRESS_IF_REF_DOC_REVISED", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.BLOCK_PROGRESS_IF_REF_DOC_REVISED.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILE_UPLOAD_MANDATORY != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILE_UPLOAD_MANDATORY >= 0)
                                CSQLManager.MakeParm(ref moDataset, "FILE_UPLOAD_MANDATORY", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILE_UPLOAD_MANDATORY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APP_STAT_CODE_MANDATORY != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APP_STAT_CODE_MANDATORY >= 0)
                                CSQLManager.MakeParm(ref moDataset, "APP_STAT_CODE_MANDATORY", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.APP_STAT_CODE_MANDATORY.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ >= 0)
                                CSQLManager.MakeParm(ref moDataset, "FILTER_ESC_MAIL_USR_USING_PRJ", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_USR_USING_PRJ.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ >= 0)
                                CSQLManager.MakeParm(ref moDataset, "FILTER_ESC_MAIL_GRP_USING_PRJ", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamStageProperties.FILTER_ESC_MAIL_GRP_USING_PRJ.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // When no stage field passed its filter, the parameter set is empty
                            // and the guard below decides whether anything is queued.
                            strSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataset);

                            // The stage update is queued only when GetSetStatement returned
                            // non-empty text, so a Save with no usable fields produces no
                            // statement.
                            if (strSQL != null && strSQL.Length > 0)
                            {
                                // The keyed stage statement takes the SET text, the team id and
                                // the stage id, in that order.
                                aDataset = new List<string>();
                                aDataset.Add(strSQL);
                                aDataset.Add(nWFTeamId.ToString());
                                aDataset.Add(nTeamStageID.ToString());

                                aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 1039, aDataset));
                            }
                        }

                        //resource_table_user_level 
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers.Count > 0)
                        {
                            // The user list mixes resource and CC users; USER_TYPE picks the
                            // target table, and any other type value is skipped.
                            for (int j = 0; j < oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers.Count; j++)
                            {
                                // USER_TYPE.Value throws when the type is null, which aborts the
                                // whole update through the catch before anything is executed.
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_TYPE.Value == (int)Wrench_Shared.CEnumerator.WFInvolvementType.Resource)
                                {
                                    //insert
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                    {
                                        // A new resource user gets team id, stage id, login name,
                                        // user id and edit stamps; SEQUENCE, SEND_MAIL and
                                        // LOCK_SEQUENCE are added only when supplied.
                                        moDataset = new DataSet();
                                        CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        // The login name is not taken from the payload but looked
                                        // up from the user id with GetUserLoginName for each new
                                        // row.
                                        CSQLManager.MakeParm(ref moDataset, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dString, GetUserLoginName(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.Value), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "USER_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        // Resource user rows are stored with GROUP_CODE -1; the CC
                                        // user insert below sets no GROUP_CODE at all.
                                        CSQLManager.MakeParm(ref moDataset, "GROUP_CODE", CEnumerator.DBManager.DataTypes.dInteger, "-1", Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);


                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEND_MAIL != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEND_MAIL", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEND_MAIL.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].LOCK_SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].LOCK_SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        // GetSQL is given the table name and the parameter set
                                        // here instead of a statement key, and builds the
                                        // statement from the parameter rows.
                                        aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_RES_DET", moDataset));

                                    }
                                    else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Save)
                                    {
                                        //update
                                        moDataset = new DataSet();

                                        // A Save on a resource user changes only the edit stamps
                                        // and whichever of SEQUENCE, SEND_MAIL and LOCK_SEQUENCE
                                        // are present; the row is located by team, stage and user
                                        // id.
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEND_MAIL != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEND_MAIL", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].SEND_MAIL.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].LOCK_SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].LOCK_SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        // The edit stamps are always present, so this SET text is
                                        // never empty and the update is always queued.
                                        strSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataset);

                                        aDataset = new List<string>();
                                        aDataset.Add(strSQL);
                                        aDataset.Add(nWFTeamId.ToString());
                                        aDataset.Add(nTeamStageID.ToString());
                                        // The keyed update takes the SET text, the team id, the
                                        // stage id and the user id, in that order.
                                        aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.ToString());

                                        aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 1042, aDataset));
                                    }
                                    else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                    {
                                        //delete

                                        aDataset = new List<string>();

                                        // The delete needs only the key: team id, stage id and
                                        // user id, in that order.
                                        aDataset.Add(nWFTeamId.ToString());
                                        aDataset.Add(nTeamStageID.ToString());

                                        aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.ToString());

                                        aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2063, aDataset));
                                    }
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_TYPE.Value == (int)Wrench_Shared.CEnumerator.WFInvolvementType.CC)
                                {
                                    // CC users support only New and Delete; a CC row marked Save
                                    // produces no statement.
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                    {
                                        moDataset = new DataSet();
                                        CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dString, GetUserLoginName(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.Value), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "USER_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        // CC user rows go to their own table and carry no
                                        // sequence, mail or lock fields.
                                        aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_CC_RES_DET", moDataset));
                                    }
                                    else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                    {
                                        //delete

                                        aDataset = new List<string>();

                                        // The CC delete uses the same team, stage and user key
                                        // order as the resource delete, but a different statement
                                        // key.
                                        aDataset.Add(nWFTeamId.ToString());
                                        aDataset.Add(nTeamStageID.ToString());

                                        aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResUsers[j].USER_ID.ToString());

                                        aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2064, aDataset));
                                    }
                                }
                            }
                        }


                        //resource group
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups.Count > 0)
                        {
                            // Group rows follow the same Resource and CC split as users, with New
                            // and Delete only; a group marked Save is skipped.
                            for (int k = 0; k < oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups.Count; k++)
                            {

                                // As with users, a null USER_TYPE throws and sends the method to
                                // the catch.
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].USER_TYPE.Value == (int)Wrench_Shared.CEnumerator.WFInvolvementType.Resource)
                                {
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                    {
                                        moDataset = new DataSet();
                                        CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        // The group code is passed unescaped as a string parameter
                                        // value here, while the delete branches pass it through
                                        // EscapeSqlTextLiteral before it enters a positional list.
                                        CSQLManager.MakeParm(ref moDataset, "GROUP_CODE", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].GROUP_CODE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);


                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].SEND_MAIL != null)
                                            CSQLManager.MakeParm(ref moDataset, "SEND_MAIL", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].SEND_MAIL.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].LOCK_SEQUENCE != null)
                                            CSQLManager.MakeParm(ref moDataset, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].LOCK_SEQUENCE.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        // The new resource group is queued for its own table with
                                        // the optional sequence, mail and lock fields added only
                                        // when present.
                                        aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_STAGE_RES_GROUP", moDataset));
                                    }
                                    else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                    {
                                        // The group delete is keyed by team id, stage id and group
                                        // code, in that order.
                                        aDataset = new List<string>();

                                        aDataset.Add(nWFTeamId.ToString());
                                        aDataset.Add(nTeamStageID.ToString());

                                        // The group code is text, so quotes are doubled before it
                                        // is placed in the statement; for example a code of AB'C
                                        // becomes AB''C.
                                        aDataset.Add(EscapeSqlTextLiteral(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].GROUP_CODE.ToString()));

                                        aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2065, aDataset));
                                    }
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].USER_TYPE.Value == (int)Wrench_Shared.CEnumerator.WFInvolvementType.CC)
                                {

                                    // A CC group insert carries only the key columns and edit
                                    // stamps.
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                    {
                                        moDataset = new DataSet();
                                        CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "GROUP_CODE", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].GROUP_CODE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                        // CC groups are written to their own table, separate from
                                        // resource groups.
                                        aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_STAGE_CC_RES_GROUP", moDataset));
                                    }
                                    else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                    {
                                        //delete

                                        aDataset = new List<string>();

                                        // The CC group delete uses the same argument order as the
                                        // resource group delete, including the escaped group code.
                                        aDataset.Add(nWFTeamId.ToString());
                                        aDataset.Add(nTeamStageID.ToString());

                                        aDataset.Add(EscapeSqlTextLiteral(oWFTeamMaster.wfTeamStageDetails[i].wfTeamResGroups[k].GROUP_CODE.ToString()));

                                        aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2066, aDataset));
                                    }
                                }
                            }
                        }


                        //escal user details 
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser.Count > 0)
                        {
                            // Escalation users support only New and Delete; any other OPERATION_ID
                            // is ignored.
                            for (int l = 0; l < oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser.Count; l++)
                            {
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                {
                                    moDataset = new DataSet();

                                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    // As for resource users, the stored login name comes from
                                    // GetUserLoginName for the user id.
                                    CSQLManager.MakeParm(ref moDataset, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dString, GetUserLoginName(oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].USER_ID.Value), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "USER_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    // ESC_DAYS and CALENDAR_ID are optional; a missing value is
                                    // left out of the insert rather than written as null.
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].ESC_DAYS != null)
                                        CSQLManager.MakeParm(ref moDataset, "ESC_DAYS", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].ESC_DAYS.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                  
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].CALENDAR_ID != null)
                                        CSQLManager.MakeParm(ref moDataset, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].CALENDAR_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    
                                    // The escalation user insert is built from the table name and
                                    // the collected parameters.
                                    aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_ESCAL_USER", moDataset));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                {
                                    // The escalation user delete is keyed by team id, stage id and
                                    // user id.
                                    aDataset = new List<string>();

                                    aDataset.Add(nWFTeamId.ToString());
                                    aDataset.Add(nTeamStageID.ToString());

                                    aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalUser[l].USER_ID.ToString());

                                    aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2073, aDataset));
                                }
                            }

                        }

                        //escal group details
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup.Count > 0)
                        {
                            // Escalation groups mirror escalation users but are keyed by group
                            // code instead of user id.
                            for (int m = 0; m < oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup.Count; m++)
                            {
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                {
                                    moDataset = new DataSet();

                                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "GROUP_CODE", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].GROUP_CODE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].ESC_DAYS != null)
                                        CSQLManager.MakeParm(ref moDataset, "ESC_DAYS", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].ESC_DAYS.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                 
                                    if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].CALENDAR_ID != null)
                                        CSQLManager.MakeParm(ref moDataset, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].CALENDAR_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    

                                    // Optional ESC_DAYS and CALENDAR_ID are included only when
                                    // supplied, as for escalation users.
                                    aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_ESCAL_GROUP", moDataset));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                {
                                    aDataset = new List<string>();

                                    aDataset.Add(nWFTeamId.ToString());
                                    aDataset.Add(nTeamStageID.ToString());

                                    // The group code is quote-escaped for the delete statement,
                                    // the same as for the other group deletes.
                                    aDataset.Add(EscapeSqlTextLiteral(oWFTeamMaster.wfTeamStageDetails[i].wfTeamEscalGroup[m].GROUP_CODE.ToString()));

                                    aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2074, aDataset));

                                }

                            }

                        }

                        //custmail user details
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser.Count > 0)
                        {
                            // Custom-mail users support New and Delete only; new rows get team,
                            // stage, looked-up login name, user id and edit stamps.
                            for (int n = 0; n < oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser.Count; n++)
                            {
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser[n].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                {
                                    moDataset = new DataSet();

                                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dString, GetUserLoginName(oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser[n].USER_ID.Value), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "USER_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser[n].USER_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    // No optional fields exist for custom-mail users, so every
                                    // insert has the same column set.
                                    aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_CUS_MAIL_RES_DET", moDataset));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser[n].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                {
                                    aDataset = new List<string>();

                                    aDataset.Add(nWFTeamId.ToString());
                                    aDataset.Add(nTeamStageID.ToString());

                                    aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResUser[n].USER_ID.ToString());

                                    // The custom-mail user delete takes team id, stage id and user
                                    // id in that order.
                                    aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2075, aDataset));


                                }
                            }
                        }

                        //custmail group details
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup.Count > 0)
                        {
                            // Custom-mail groups support New and Delete only, keyed by team, stage
                            // and group code.
                            for (int o = 0; o < oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup.Count; o++)
                            {
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup[o].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                {
                                    moDataset = new DataSet();

                                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "GROUP_CODE", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup[o].GROUP_CODE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dString, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, sDate, Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    // The custom-mail group insert passes the raw group code as a
                                    // string parameter.
                                    aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_CUS_MAIL_GROUP_DET", moDataset));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup[o].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                {
                                    //delete

                                    aDataset = new List<string>();

                                    aDataset.Add(nWFTeamId.ToString());
                                    aDataset.Add(nTeamStageID.ToString());

                                    // The custom-mail group delete receives the quote-escaped
                                    // group code as its third argument.
                                    aDataset.Add(EscapeSqlTextLiteral(oWFTeamMaster.wfTeamStageDetails[i].wfTeamCustMailResGroup[o].GROUP_CODE.ToString()));

                                    aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2076, aDataset));
                                }
                            }
                        }

                        //stage origin types
                        if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink != null && oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink.Count > 0)
                        {

                           // Duplicate origin ids are removed before joining, so the lookup is run
                           // once per stage; for example ids 5, 7, 5 become the text 5,7.
                           sOriginIds = string.Join(",", oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink.Select(x => x.ORIGIN_ID.ToString()).Distinct().ToList());

                            //source db dependency (wf_project_origin_link)
                            if (sOriginIds.Length > 0)
                            {
                                // The joined id text is the single argument of the lookup
                                // statement; the result holds one or more rows per origin with
                                // ORIGIN_ID, ORIGIN and ORIGIN_CODE columns.
                                aDataset = new List<string>();
                                aDataset.Add(sOriginIds);
                                // The lookup is run even when every origin row on the stage is a
                                // delete, which does not read it.
                                moORGSet = clsDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 201,aDataset));
                            }

                            // Each origin row is handled by its OPERATION_ID; values other than
                            // New and Delete produce nothing.
                            for (int p = 0; p < oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink.Count; p++)
                            {
                                //insert
                                if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink[p].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                                {
                                    moDataset = new DataSet();

                                    CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    CSQLManager.MakeParm(ref moDataset, "STAGE_ID", CEnumerator.DBManager.DataTypes.dInteger, nTeamStageID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    // A new origin row always gets team id, stage id and origin
                                    // id; the type and code come from the lookup result below.
                                    CSQLManager.MakeParm(ref moDataset, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink[p].ORIGIN_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                                    // DataTable.Select filters the lookup rows with an expression
                                    // such as ORIGIN_ID = 7; only the first match is used.
                                    dr = moORGSet.Tables[0].Select("ORIGIN_ID = " + oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink[p].ORIGIN_ID.ToString());

                                    // When no lookup row matches, the insert is still queued but
                                    // without WF_ORIGIN_TYPE and WF_ORIGIN.
                                    if (dr != null && dr.Length > 0)
                                    {
                                        // ORIGIN is stored as an integer origin type and
                                        // ORIGIN_CODE as the text origin, both copied from the
                                        // first matching lookup row.
                                        CSQLManager.MakeParm(ref moDataset, "WF_ORIGIN_TYPE", CEnumerator.DBManager.DataTypes.dInteger, dr[0]["ORIGIN"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                        CSQLManager.MakeParm(ref moDataset, "WF_ORIGIN", CEnumerator.DBManager.DataTypes.dString, dr[0]["ORIGIN_CODE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                                    }

                                    // One insert per new origin row is queued for the stage origin
                                    // table.
                                    aAuditSQLs.Add(CSQLManager.GetSQL("WF_TEAM_STAGE_ORIGIN_DTLS", moDataset));
                                }
                                else if (oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink[p].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                                {
                                    //delete
                                    aDataset = new List<string>();

                                    // The origin delete is keyed by team id, stage id and origin
                                    // id, so the origin stays on the team's other stages.
                                    aDataset.Add(nWFTeamId.ToString());
                                    aDataset.Add(nTeamStageID.ToString());
                                    aDataset.Add(oWFTeamMaster.wfTeamStageDetails[i].wfTeamOriginLink[p].ORIGIN_ID.ToString());

                                    // The key list for the origin delete is team id, stage id and
                                    // origin id.
                                    aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2071, aDataset));
                                }
                            }
                        }
                    }
                }


                //xx_access_table
                //WF_MODULE_MANGER
                if (oWFTeamMaster.wfTeamLinkModules != null && oWFTeamMaster.wfTeamLinkModules.Count > 0)
                {
                    // Module links belong to the team, not to a stage, and are processed after all
                    // stages in list order.
                    for (int z = 0; z < oWFTeamMaster.wfTeamLinkModules.Count; z++)
                    {
                        if (oWFTeamMaster.wfTeamLinkModules[z].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.New)
                        {
                            moDataset = new DataSet();

                            CSQLManager.MakeParm(ref moDataset, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.dInteger, nWFTeamId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);
                            // A module link row holds only the team id and module id; no edit
                            // stamps are written for it.
                            CSQLManager.MakeParm(ref moDataset, "MODULE_ID", CEnumerator.DBManager.DataTypes.dInteger, oWFTeamMaster.wfTeamLinkModules[z].MODULE_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                            // New module links are inserted through the table-name form of GetSQL.
                            aAuditSQLs.Add(CSQLManager.GetSQL("WF_MODULE_MANGER", moDataset));
                        }
                        else if (oWFTeamMaster.wfTeamLinkModules[z].OPERATION_ID == (int)Wrench_Shared.CEnumerator.Operations.Delete)
                        {
                            aDataset = new List<string>();

                            // The module unlink is keyed by team id then module id.
                            aDataset.Add(nWFTeamId.ToString());

                            aDataset.Add(oWFTeamMaster.wfTeamLinkModules[z].MODULE_ID.ToString());

                            // Modules marked anything other than New or Delete are left unchanged.
                            aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 2072, aDataset));
                        }
                    }
                }


                //xx_table_udpate
                //WF_TEAM_STAGE_LINKS
                if (oWFTeamMaster.wfTeamStageLinkDetails != null && oWFTeamMaster.wfTeamStageLinkDetails.Count > 0)
                {
                    // Stage links are only updated, never inserted or deleted here, and
                    // OPERATION_ID is not consulted.
                    for (int q = 0; q < oWFTeamMaster.wfTeamStageLinkDetails.Count; q++)
                    {
                        // Each link starts with an empty parameter set so that a blank field does
                        // not inherit the previous link's value.
                        moDataset = new DataSet();

                        //link_text
                        if (oWFTeamMaster.wfTeamStageLinkDetails[q].LINK_TEXT != null && oWFTeamMaster.wfTeamStageLinkDetails[q].LINK_TEXT.Length > 0)
                            CSQLManager.MakeParm(ref moDataset, "LINK_TEXT", CEnumerator.DBManager.DataTypes.dString, oWFTeamMaster.wfTeamStageLinkDetails[q].LINK_TEXT.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);

                        //drop_percent
                        if (oWFTeamMaster.wfTeamStageLinkDetails[q].DROP_PERCENTAGE != null)
                            CSQLManager.MakeParm(ref moDataset, "DROP_PCNT", CEnumerator.DBManager.DataTypes.dDouble, oWFTeamMaster.wfTeamStageLinkDetails[q].DROP_PERCENTAGE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.dEquals);


                        // The check relies on MakeParm adding a row to the first table for each
                        // parameter; for example a link with empty LINK_TEXT and null
                        // DROP_PERCENTAGE adds no row and queues no update.
                        if (moDataset != null && moDataset.Tables.Count > 0 && moDataset.Tables[0].Rows.Count > 0)
                        {
                            strSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataset);

                            aDataset = new List<string>();
                            aDataset.Add(strSQL);
                            aDataset.Add(nWFTeamId.ToString());
                            // The keyed link update takes the SET text, the team id and the link
                            // id, in that order.
                            aDataset.Add(oWFTeamMaster.wfTeamStageLinkDetails[q].LINK_ID.ToString());
                            aAuditSQLs.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.PWRLDR, 1040, aDataset));

                        }
                    }
                }


                // The header statement is always queued, so the list is never empty and ExecuteSQL
                // always runs; its return code becomes the method result.
                if (aAuditSQLs.Count > 0)
                    nRC = clsDBManager.ExecuteSQL(aAuditSQLs);

                // Only a Success result from ExecuteSQL leads to the write-back and the log entry;
                // any other code is returned as is.
                if (nRC == CEnumerator.ReturnCode.Success)
                {
                        // The team id written back is the same value read from the payload at the
                        // start.
                        oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_ID = nWFTeamId;
                        // The operation log entry uses the New operation, code 107, the team id
                        // and a text built from the team name.
                        LogOperation(CEnumerator.Masters.Operations.New, 107, nWFTeamId, "Workflow Team " + oWFTeamMaster.wfTeamMasterInfo.WF_TEAM_NAME + " has been created");
                        // If LogOperation throws, the catch runs with the result already Success
                        // from ExecuteSQL, so the method returns Success with an error message
                        // added.
                        nRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    
                }

            }

            catch (Exception ex)
            {
                // Any exception, including a null .Value read, is turned into message 1 carrying
                // the exception text, and the return code stays at its last value.
                sMessage = new List<string>();
                sMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PWRLDR, 1, sMessage, 1));
            }
            finally
            {
                // The End diagnosis runs on every exit path, matching the Start call made inside
                // the try.
                clsDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                // Local references are released here; the shared moBaton and its messages stay in
                // place for the caller.
                clsDiagnostics = null;
                clsDBManager = null;
                moDataset = null;
                sMessage = null;
                aAuditSQLs = null;
                clsTools = null;
                
            }

            // The result is Error unless ExecuteSQL returned Success.
            return nRC;
        }

        /// <summary>
        ///  Doubles single quotes so that a value stays a single SQL text literal
        /// </summary>    
        private static string EscapeSqlTextLiteral(string sValue)
        {
            // A null value is returned as null, and otherwise each single quote is doubled; for
            // example O'Neil becomes O''Neil, which stays one SQL text literal when wrapped in
            // quotes.
            return sValue == null ? null : sValue.Replace("'", "''");
        }
    }
}
