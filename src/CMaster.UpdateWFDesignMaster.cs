/*
 * Saves edits to an existing workflow design by collecting SQL statements into one list and
 * running them in a single ExecuteSQL call. The first statement always updates the workflow's
 * master row, keyed by its WF_ID. Stage rows and then link rows follow, each turned into an add,
 * modify or delete statement according to its OPERATION_ID. Every statement is keyed by the same
 * workflow id read from wfMasterInfo. A success is written to the operation log, while null input,
 * failed validation and exceptions leave Failure as the result and add a message to
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using System.Data.OleDb;
using System.Data;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when ExecuteSQL reports Success. It returns Failure for a null
        /// argument, for a failed ValidateUpdateWFDesignMaster call, for a failed batch, and for
        /// any exception thrown before the batch runs. No statement reaches the database until
        /// every stage and link row has been turned into SQL, so an exception while building the
        /// list means nothing is executed.
        /// </summary>
        public CEnumerator.ReturnCode UpdateWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // The diagnostics object records an entry mark at the start of the try block and an
            // exit mark in the finally block, so both marks are written on every path, early
            // returns included.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
             // Starting at Failure lets the early returns and the catch block report failure
             // without setting the code themselves.
             CEnumerator.ReturnCode nRetCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            DataSet oParmDS = null;
            List<string> oParmList = null;
            List<string> oSqlList = null;
            List<string> oSqlList1 = null;
            int nFormID =  -1;
            string sLoginURL = string.Empty;
            string sSQL = string.Empty;

            try
            {
                // Runs before the null check, so a call with a null argument still gets both the
                // entry mark and the exit mark.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ConstructorEntry);

                // A null design adds message 2 of the BizLogic module and returns Failure before
                // any field is read.
                if (oWorkFlowDesignMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), "");
                    return nRetCode;
                }
                // Validation runs before WF_ID is read or any SQL is built. A failed validation
                // returns Failure, and this method adds no message of its own.
                if (ValidateUpdateWFDesignMaster(oWorkFlowDesignMaster) == CEnumerator.ReturnCode.Failure)
                {
                    return nRetCode;
                }

                // This single id keys the master update and is written into every stage and link
                // statement, so all rows in one save belong to the same workflow.
                nFormID = (int)oWorkFlowDesignMaster.wfMasterInfo.WF_ID;
                oSqlList = new List<string>();
                oSqlList1 = new List<string>();
                // This DataSet holds only the master's SET values. It is turned into a clause at
                // the SET-statement step, before the stage loop replaces it.
                oParmDS = new DataSet();
                // The name is sent only when it is non-null and non-empty. An empty WF_NAME
                // therefore leaves the stored name out of the SET clause instead of blanking it.
                if (oWorkFlowDesignMaster.wfMasterInfo.WF_NAME != null && oWorkFlowDesignMaster.wfMasterInfo.WF_NAME.Length > 0)
                {
                    CSQLManager.MakeParm(ref oParmDS, "WF_NAME", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfMasterInfo.WF_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // ZOOM_PIXEL and FILE_ID are included only when they hold a value, so omitted
                // fields are not part of the update.
                if (oWorkFlowDesignMaster.wfMasterInfo.ZOOM_PIXEL != null)
                {
                    CSQLManager.MakeParm(ref oParmDS, "ZOOM_PIXEL", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfMasterInfo.ZOOM_PIXEL.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                if (oWorkFlowDesignMaster.wfMasterInfo.FILE_ID != null)
                {
                    CSQLManager.MakeParm(ref oParmDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfMasterInfo.FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }
                // The login name and the current time are sent on every save, whatever other
                // fields are present, so the SET clause is never empty.
                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);
                // LOCKED_BY and LOCKED_ON are passed with a null value on every master update,
                // alongside the edit stamp.
                CSQLManager.MakeParm(ref oParmDS, "LOCKED_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oParmDS, "LOCKED_ON", CEnumerator.DBManager.DataTypes.Date, null, CEnumerator.DBManager.DBOperators.Equals);

                oSqlList1 = new List<string>();
                // The SET clause is built with the client's time zone. The parameter list passed
                // to query 1036 is the SET clause followed by the workflow id, in that order.
                oSqlList1.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,oParmDS));
                oSqlList1.Add(nFormID.ToString());
                // The master statement is added first, so it precedes every stage and link
                // statement in the batch.
                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1036,oSqlList1));


                // A null stage list is skipped. Each item is handled by its OPERATION_ID, and an
                // item whose id is not Add, Modify or Delete adds no statement.
                if (oWorkFlowDesignMaster.wfStageDetails != null)
                {
                    for (int row = 0; row < oWorkFlowDesignMaster.wfStageDetails.Count; row++)
                    {
                        // The Add path sends a full set of required columns plus any optional ones
                        // that hold a value. Its statement is built from the parameters alone,
                        // with no SET clause or key list.
                        if (oWorkFlowDesignMaster.wfStageDetails[row].OPERATION_ID == (int)CEnumerator.Masters.Operations.Add)
                        {
                            // A fresh DataSet per row keeps parameters from an earlier row, or
                            // from the master, out of this row's statement.
                            oParmDS = new DataSet();
                            // WF_ID comes from the master, not from the stage item, so an added
                            // stage always joins the workflow being saved.
                            CSQLManager.MakeParm(ref oParmDS, "WF_ID", CEnumerator.DBManager.DataTypes.Integer, nFormID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "STAGE_NAME", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "IS_COND", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].IS_COND.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_STAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // The parallel-approval count is sent only when it holds a value.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_PARALLEL_STAGES != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_PARALLEL_STAGES.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // The three status texts are each sent only when non-null and
                            // non-empty. An empty ACCEPTED_TEXT is omitted rather than stored as
                            // an empty string.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT.Length > 0)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "ACCEPTED", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT.Length > 0)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "REJECTED", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT.Length > 0)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "MOREINFO", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // On Add, a missing lead time is sent as "0". The Modify path instead
                            // omits TIME_ALLOT and leaves the stored value unchanged.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].LEAD_TIME_ALLOT != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].LEAD_TIME_ALLOT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oParmDS, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // Like TIME_ALLOT, a missing PERCENT_COMP becomes "0" on Add but is
                            // omitted on Modify.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].PERCENT_COMP != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].PERCENT_COMP.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oParmDS, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.Integer, "0", CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // DEF_MAIL_INTIMATE and STAGE_TYPE are sent unconditionally on Add,
                            // while the Modify path checks each for a value first.
                            CSQLManager.MakeParm(ref oParmDS, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].DEF_MAIL_INTIMATE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].STAGE_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // The time is read again for each row, so statements in one save need
                            // not carry identical LAST_EDITED_ON values.
                            CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);
                            if (oWorkFlowDesignMaster.wfStageDetails[row].IS_RECEIPT_STAGE != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "RECEIPT_STAGE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].IS_RECEIPT_STAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].TRANSMITTAL_NEEDED != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].TRANSMITTAL_NEEDED.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // ALLOW_SINGLE_RES_ONLY is stored under the column name
                            // SINGLE_STAGE_CLOSE. Renaming either side breaks this mapping on both
                            // the Add and Modify paths.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].ALLOW_SINGLE_RES_ONLY != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "SINGLE_STAGE_CLOSE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALLOW_SINGLE_RES_ONLY.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].AUTO_ROUTE != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "AUTO_ROUTE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].AUTO_ROUTE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_BEFORE_PLAN_FINISH != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "ALERT_DAYS_BEFORE_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_BEFORE_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_AFTER_PLAN_FINISH != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "ALERT_DAYS_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            if (oWorkFlowDesignMaster.wfStageDetails[row].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "RECURRING_ALERT_REQD_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            // The table name and parameter set alone produce the statement for a
                            // new stage row, which joins the batch in input order.
                            oSqlList.Add(CSQLManager.GetSQL("WF_STAGE_DET", oParmDS));
                        }
                        else
                        {
                            // Modify sends only the fields that carry a value, plus the edit
                            // stamp. The row is located by workflow id and STAGE_ID through query
                            // 1037.
                            if (oWorkFlowDesignMaster.wfStageDetails[row].OPERATION_ID == (int)CEnumerator.Masters.Operations.Modify)
                            {
                                oParmDS = new DataSet();
                                // The stage name is updated only when non-empty, so a blank name
                                // in a Modify item keeps the stored name.
                                if (oWorkFlowDesignMaster.wfStageDetails[row].STAGE_NAME != null && oWorkFlowDesignMaster.wfStageDetails[row].STAGE_NAME.Length > 0)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "STAGE_NAME", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].IS_COND != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "IS_COND", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].IS_COND.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_STAGE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_STAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_PARALLEL_STAGES != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].APPROVAL_OF_PARALLEL_STAGES.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT.Length > 0)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "ACCEPTED", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].ACCEPTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT.Length > 0)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "REJECTED", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].REJECTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT != null && oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT.Length > 0)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "MOREINFO", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageDetails[row].MOREINFO_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                // Unlike Add, a null lead time or completion percentage is simply
                                // left out here, so the existing column value stays.
                                if (oWorkFlowDesignMaster.wfStageDetails[row].LEAD_TIME_ALLOT != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].LEAD_TIME_ALLOT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].PERCENT_COMP != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].PERCENT_COMP.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].DEF_MAIL_INTIMATE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].DEF_MAIL_INTIMATE.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].STAGE_TYPE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].STAGE_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                // The edit stamp is added unconditionally, so even a Modify item
                                // with no other fields yields a non-empty SET clause.
                                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);
                                if (oWorkFlowDesignMaster.wfStageDetails[row].IS_RECEIPT_STAGE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "RECEIPT_STAGE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].IS_RECEIPT_STAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].TRANSMITTAL_NEEDED != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].TRANSMITTAL_NEEDED.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].ALLOW_SINGLE_RES_ONLY != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "SINGLE_STAGE_CLOSE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALLOW_SINGLE_RES_ONLY.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].AUTO_ROUTE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "AUTO_ROUTE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].AUTO_ROUTE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_BEFORE_PLAN_FINISH != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "ALERT_DAYS_BEFORE_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_BEFORE_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_AFTER_PLAN_FINISH != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "ALERT_DAYS_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].ALERT_DAYS_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageDetails[row].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "RECURRING_ALERT_REQD_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageDetails[row].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                // A new list per statement keeps earlier rows' SET clauses and ids
                                // from accumulating in the arguments for query 1037.
                                oSqlList1 = new List<string>();
                                oSqlList1.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,oParmDS));
                                oSqlList1.Add(nFormID.ToString());
                                // STAGE_ID.Value throws when the item has no stage id. The catch
                                // block then reports the exception and no statement in the batch
                                // runs.
                                oSqlList1.Add(oWorkFlowDesignMaster.wfStageDetails[row].STAGE_ID.Value.ToString());
                                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1037,oSqlList1));
                            }
                            else
                            {
                                // Delete needs no field values: only the workflow id and the stage
                                // id, in that order, are passed to query 2057.
                                if (oWorkFlowDesignMaster.wfStageDetails[row].OPERATION_ID == (int)CEnumerator.Masters.Operations.Delete)
                                {
                                    oSqlList1 = new List<string>();
                                    oSqlList1.Add(nFormID.ToString());
                                    oSqlList1.Add(oWorkFlowDesignMaster.wfStageDetails[row].STAGE_ID.Value.ToString());
                                    oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2057,oSqlList1));
                                }
                            }
                        }
                    }
                }
                // Links are processed after all stages. A link added in this save that refers to a
                // stage added in the same save therefore sits after that stage's statement in the
                // batch.
                if (oWorkFlowDesignMaster.wfStageLinkDetails != null)
                {
                    for (int i = 0; i < oWorkFlowDesignMaster.wfStageLinkDetails.Count; i++)
                    {
                        // An added link takes its WF_ID from the master, while the caller supplies
                        // both stage ids and LINK_ID.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails[i].OPERATION_ID == (int)CEnumerator.Masters.Operations.Add)
                        {
                            oParmDS = new DataSet();
                            CSQLManager.MakeParm(ref oParmDS, "WF_ID", CEnumerator.DBManager.DataTypes.Integer, nFormID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].SOURCE_STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].DESTINATION_STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "LINK_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // LINK_TEXT is checked only for null, so an empty string is still
                            // sent, unlike the stage text fields, which also require a non-zero
                            // length.
                            if (oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TEXT != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "LINK_TEXT", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            CSQLManager.MakeParm(ref oParmDS, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // The drop percentage is always part of an added link. A missing value
                            // is passed as an empty string under the lowercase key drop_pcnt.
                            if (oWorkFlowDesignMaster.wfStageLinkDetails[i].DROP_PERCENTAGE != null)
                            {
                                CSQLManager.MakeParm(ref oParmDS, "drop_pcnt", CEnumerator.DBManager.DataTypes.Decimal, oWorkFlowDesignMaster.wfStageLinkDetails[i].DROP_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oParmDS, "drop_pcnt", CEnumerator.DBManager.DataTypes.Decimal, string.Empty, CEnumerator.DBManager.DBOperators.Equals);
                            }
                            CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);

                            // The table name and parameter set alone produce the statement for a
                            // new link row.
                            oSqlList.Add(CSQLManager.GetSQL("WF_LINK_DET", oParmDS));
                        }
                        else
                        {
                            // Modify updates a link located by workflow id and LINK_ID through
                            // query 1038, sending only the stage ids, text and type that hold
                            // values.
                            if (oWorkFlowDesignMaster.wfStageLinkDetails[i].OPERATION_ID == (int)CEnumerator.Masters.Operations.Modify)
                            {
                                oParmDS = new DataSet();
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].SOURCE_STAGE_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].SOURCE_STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].DESTINATION_STAGE_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].DESTINATION_STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TEXT != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "LINK_TEXT", CEnumerator.DBManager.DataTypes.String, oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TYPE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Integer, oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                // drop_pcnt is always part of a link Modify: a null
                                // DROP_PERCENTAGE is sent as an empty string rather than omitted,
                                // unlike the other optional link fields.
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].DROP_PERCENTAGE != null)
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "drop_pcnt", CEnumerator.DBManager.DataTypes.Decimal, oWorkFlowDesignMaster.wfStageLinkDetails[i].DROP_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oParmDS, "drop_pcnt", CEnumerator.DBManager.DataTypes.Decimal, string.Empty, CEnumerator.DBManager.DBOperators.Equals);
                                }
                                
                                // The edit stamp is added for every link Modify, so the SET clause
                                // built below is never empty.
                                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equals);
                                oSqlList1 = new List<string>();
                                // The arguments for query 1038 are the SET clause, the workflow id
                                // and the link id, in that order.
                                oSqlList1.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,oParmDS));
                                oSqlList1.Add(nFormID.ToString());
                                // LINK_ID.Value throws for a link without an id, which sends
                                // control to the catch block before anything is executed.
                                oSqlList1.Add(oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_ID.Value.ToString());
                                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1038,oSqlList1));
                            }
                            else
                            {
                                // Link Delete passes only the workflow id and the link id to query
                                // 2058. Links with any other OPERATION_ID are ignored.
                                if (oWorkFlowDesignMaster.wfStageLinkDetails[i].OPERATION_ID == (int)CEnumerator.Masters.Operations.Delete)
                                {
                                    oSqlList1 = new List<string>();
                                    oSqlList1.Add(nFormID.ToString());
                                    oSqlList1.Add(oWorkFlowDesignMaster.wfStageLinkDetails[i].LINK_ID.Value.ToString());
                                    oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2058,oSqlList1));
                                }
                            }
                        }
                    }
                }
                if (oSqlList.Count > 0)
                {
                    // The whole list goes to the database in one call: master first, then stages
                    // and then links in input order. Its return code becomes the method's result.
                    nRetCode = oDBMgr.ExecuteSQL(oSqlList);
                }
                // Logging happens only after a successful batch. If LogOperation throws, nRetCode
                // already holds Success from ExecuteSQL, so the method still returns Success after
                // the catch block adds its message.
                if (nRetCode == CEnumerator.ReturnCode.Success)
                {
                    // The id used for the update is written back onto the caller's master info
                    // object.
                    oWorkFlowDesignMaster.wfMasterInfo.WF_ID = nFormID;
                    // The log text embeds WF_NAME as given. For a design named "Review" it reads
                    // "Workflow Design Review has been updated", and with a null name the text
                    // reads "Workflow Design  has been updated".
                    LogOperation(CEnumerator.Masters.Operations.Modify, 105, nFormID, "Workflow Design " + oWorkFlowDesignMaster.wfMasterInfo.WF_NAME + " has been updated");
                    nRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // The exception message is the only parameter for message 1 of the BizLogic
                // module. The stack trace and exception type are not kept.
                List<string> parameters = new List<string>();
                parameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1,parameters), "");
            }
            finally
            {
                // Runs on every exit, including the early returns for null input and failed
                // validation, so the exit mark always pairs with the entry mark.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ConstructorExit);

                // The locals are set to null once the method no longer needs them.
                oDiag = null;
                oDBMgr = null;
                oParmDS = null;
                oParmList = null;
                oSqlList = null;
                oTool = null;
            }
            // Reached after the try block or the catch block. It returns Failure unless ExecuteSQL
            // returned Success.
            return nRetCode;
        }
	}
}
