/*
 * Creates one time-log entry from the first row of the caller's INPUT_MAIN table and runs the
 * follow-up work inside one database transaction. It first checks the input and calls
 * ValidateCreateTimeSheet, then reads the hourly cost, the SUBMIT_APPROVE_MODE setting and the
 * numeric time-zone id. Only after that does it begin the transaction. Within it, a new id from
 * GetNextID keys an insert into TSHT_TIME_LOGS, and the new id is written back to the caller's
 * DataSet. Depending on the mode, it then updates the linked task's actual duration, records the
 * operation through LogOperation, saves any custom properties and may call SubmitTimeSheet. The
 * finally block commits or rolls back according to the final return code, and moBaton carries the
 * session login, client time zone and user messages throughout.
 */
#region APIs

using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Reflection.Emit;
using Newtonsoft.Json.Linq;
using System.Runtime.ConstrainedExecution;
using System.Dynamic;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;

#endregion

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region TIME SHEET MANAGEMENT

        /// <summary>
        /// Returns Success only when the insert and every follow-up step succeed; any other code
        /// leaves the transaction rolled back if it was begun.
        /// </summary>
        public CEnumerator.ReturnCode CreateTimeSheet(DataSet oDsInput)
        {
            #region VARIABLE DECLARATION

            // Diagnostics are bracketed by the entry call in the try block and the exit call in
            // the finally block.
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            // Starts as ExceptionOccured so every early return, and any failed step that never
            // reassigns it, reports failure and drives the rollback branch.
            CEnumerator.ReturnCode retcode = CEnumerator.ReturnCode.ExceptionOccured;
            // Stays NoErrorOccured until the transaction is begun, so the finally block skips
            // commit and rollback for the early returns before that point, when oDBManager is
            // still null.
            CEnumerator.ReturnCode DBretcode = CEnumerator.ReturnCode.NoErrorOccured;

            CCustomProperties CcustomProp = null;

            CDBManager oDBManager = null;
            CTools oTools = null;

            DataSet oDsMain = null;
            DataSet oDsSubmit = null;
            DataSet oDsSchemaSave = null;

            int intBooking = 0;
            DataSet oDsBookingCode = null;
            DataRow oDataRowSave = null;
            DataRow[] oDataRowsSave = null;
            DataSet oDsSavedProp = null;

            List<string> oStrSQL = null;
            List<string> oLstParams = null;

            var strSQL = string.Empty;
            string strTemp = string.Empty;
            string strCreatedOn = string.Empty;
            string strLogDesc = string.Empty;

            // Holds the id from GetNextID; it becomes TL_ID of the inserted row and the OBJECT_ID
            // and PROCESS_ID used by the later steps.
            int intTimeLogId = -1;
            int intIsBooking = 0;
            int intGroupId = 0;
            // Copied from intTimeLogId after a successful insert and passed as the parameter of
            // the task lookup query.
            int intIsUpdate = -1;
            int intOrderId = 0;
            decimal decPerHourCost;
            decPerHourCost = default(decimal);
            // SUBMIT_APPROVE_MODE: 3 creates the log already approved and updates the task, and 1
            // submits it right after creation.
            int intSubmitApproveMode = 0;

            int intTemp = 0;
            int intTempValue;


            int intTimeZoneValue = 0;

            DataSet oDsSchmTask = null;
            List<string> oLstParams2 = null;
            DataSet oDsTLTaskId = null;

            int intTaskId = -1;
            int intTLTaskId = -1;
            decimal decDuration = 0m;
            // Used only when the mode is 3, to push the time log's duration into the linked task.
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);

            DataRow oDataRow = null;

            try
            {

                #endregion

                #region MAIN CODE

                // Paired with the exit call in the finally block, so it runs on every return path.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryDiagnosis);

                //Depends Upon the VALIDATIONS UPTO VALIDATE OUTPUT

                if (oDsInput == null || oDsInput.Tables.Count < 1
                    || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    //Business Rule Violations
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.QMS, 2));
                    // Returns the initial ExceptionOccured code with a business-rule message when
                    // INPUT_MAIN is absent or has no rows.
                    return retcode;
                }



                // Any other result from the validator lets processing continue; only
                // ValidationFalied stops it here, before any database work.
                if (ValidateCreateTimeSheet(oDsInput) == CEnumerator.ReturnCode.ValidationFalied)
                {
                    // Still ExceptionOccured here, with no transaction open.
                    return retcode;
                }




                oDBManager = new CDBManager(ref moBaton);
                // A blank or non-numeric ORDER_ID leaves intOrderId at 0, which is then used as
                // the filter value.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId);
                oDsMain = new DataSet();
                CSQLManager.MakeParm(ref oDsMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The cost lookup filters on the session login, not on any LOGIN_NAME supplied in
                // the input row.
                CSQLManager.MakeParm(ref oDsMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Str, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                oDBManager.GetFieldValue("ORDER_RESOURCES", "COST_PER_HOUR", ref decPerHourCost, oDsMain);
                // Read without a filter; it is read again after the insert and before the
                // auto-submit decision.
                oDBManager.GetFieldValue("CONFIG_TIMESHEET", "SUBMIT_APPROVE_MODE", ref intSubmitApproveMode);

                // A fresh DataSet so the ORDER_ID and LOGIN_NAME filters above do not leak into
                // the time-zone lookup.
                oDsMain = new DataSet();
                // An empty TIME_ZONE_ID falls back to the Id of the session's client time zone.
                if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString().Length > 0))
                {
                    CSQLManager.MakeParm(ref oDsMain, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.Str, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDsMain, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.Str, moBaton.clientTimeZone.Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // Converts the time-zone id string into TIME_ZONE_INT_ID; if nothing is found the
                // value stays 0 and TIME_ZONE is omitted from the insert below.
                oDBManager.GetFieldValue("TIME_ZONE_MASTER", "TIME_ZONE_INT_ID", ref intTimeZoneValue, oDsMain);

                // A new manager instance is created here, and the transaction and all later
                // database calls in this method go through it.
                oDBManager = new CDBManager(ref moBaton);
                DBretcode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // Only ExceptionOccured aborts here; the commit or rollback in the finally block
                // runs only if Begin returned exactly Success.
                if (DBretcode == CEnumerator.ReturnCode.ExceptionOccured)
                {
                    retcode = CEnumerator.ReturnCode.ExceptionOccured;
                    return retcode;
                }

                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // The id is taken before the insert so it can be written both to TL_ID and back
                // into the caller's input.
                intTimeLogId = GetNextID(CEnumerator.TimeSheet.Identifiers.TimeSheetId);

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"].ToString(), out intIsBooking);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"].ToString(), out intGroupId);

                // One timestamp is shared by LAST_EDITED_ON; the submit and approve timestamps
                // below are taken separately.
                strCreatedOn = oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false);

                // New parameter set that becomes the column list of the TSHT_TIME_LOGS insert.
                oDsMain = new DataSet();
                CSQLManager.MakeParm(ref oDsMain, "TL_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "TL_ID", CEnumerator.DBManager.DataTypes.Int, intTimeLogId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // GROUP_ID is added only when the input text is non-empty; non-numeric text is
                // sent as 0 because of the TryParse above.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsMain, "GROUP_ID", CEnumerator.DBManager.DataTypes.Int, intGroupId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // Booking takes priority: with IS_BOOKING = 1 the status is Generated even if the
                // mode is 3, and the submitted and approved fields are not set.
                if (intIsBooking == 1)
                {
                    CSQLManager.MakeParm(ref oDsMain, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.TimeSheet.Status.Generated).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                else if (intSubmitApproveMode == 3)
                {
                    CSQLManager.MakeParm(ref oDsMain, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.TimeSheet.Status.Submitted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsMain, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, true), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsMain, "APPROVED_BY", CEnumerator.DBManager.DataTypes.Str, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsMain, "APPROVED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, true), CEnumerator.DBManager.DBOperators.Equal);
                    strLogDesc = "Time log created with apporved status. Setting 'Automatic submission on creation' and 'Automatic approval on submission' is enabled.";
                }
                else
                {
                    // Every other case, including IS_BOOKING values other than 1 and modes 1 or 0,
                    // stores the Saved status.
                    CSQLManager.MakeParm(ref oDsMain, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.TimeSheet.Status.Saved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                // The owner of the log is the input LOGIN_NAME when present; a DBNull value falls
                // back to the session login, while CREATED_BY is always the session login.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDsMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Str, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDsMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Str, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref oDsMain, "CREATED_BY", CEnumerator.DBManager.DataTypes.Str, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // These columns are read directly from the row, so INPUT_MAIN must contain each of
                // them or the indexer throws and the catch block reports the error.
                CSQLManager.MakeParm(ref oDsMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.Str, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "REMARKS", CEnumerator.DBManager.DataTypes.Str, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oDsMain, "START_TIME", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "END_TIME", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "DURATION", CEnumerator.DBManager.DataTypes.Dec, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Booked entries also record their full DURATION as DURATION_BOOKED.
                if (intIsBooking == 1)
                {
                    CSQLManager.MakeParm(ref oDsMain, "DURATION_BOOKED", CEnumerator.DBManager.DataTypes.Dec, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                CSQLManager.MakeParm(ref oDsMain, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "COMPLETION_PERCENT", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (intTimeZoneValue > 0)
                {
                    CSQLManager.MakeParm(ref oDsMain, "TIME_ZONE", CEnumerator.DBManager.DataTypes.Int, intTimeZoneValue.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                CSQLManager.MakeParm(ref oDsMain, "BILLABLE", CEnumerator.DBManager.DataTypes.Str, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "IS_OVERTIME", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Takes the document revision from input if given; otherwise, for a positive
                // IDOC_ID, it looks up INT_REV_NO in DOC_INFO. For example, IDOC_ID "0" or "" adds
                // no revision column.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDsMain, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0 &&
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out intTempValue) && intTempValue > 0)
                {
                    oDsBookingCode = new DataSet();
                    CSQLManager.MakeParm(ref oDsBookingCode, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // If the lookup finds nothing, intTemp keeps its initial 0, and 0 is stored as
                    // the revision.
                    oDBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref intTemp, oDsBookingCode);
                    CSQLManager.MakeParm(ref oDsMain, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Int, intTemp.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                CSQLManager.MakeParm(ref oDsMain, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Str, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsMain, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, strCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // decPerHourCost is 0 when no ORDER_RESOURCES row matched.
                CSQLManager.MakeParm(ref oDsMain, "COST_PER_HOUR", CEnumerator.DBManager.DataTypes.Dec, decPerHourCost.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oDsMain, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // REQUEST_ID is optional: the column is sent only when the caller's table defines
                // it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID"))
                {
                    CSQLManager.MakeParm(ref oDsMain, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // BOOKING_CODE_ID is sent only when the column exists and parses to a positive
                // integer; for example, "0", "" or "abc" omit it.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BOOKING_CODE_ID")
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"] != null
                    && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString(), out intBooking) &&
                         intBooking > 0)
                {
                    CSQLManager.MakeParm(ref oDsMain, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // SUB_ACTIVITY is cut to its first 254 characters; a 300-character value loses its
                // last 46.
                strTemp = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"].ToString();
                if (strTemp.Length > 254)
                {
                    strTemp = strTemp.Substring(0, 254);
                }
                CSQLManager.MakeParm(ref oDsMain, "SUB_ACTIVITY", CEnumerator.DBManager.DataTypes.Str, strTemp, CEnumerator.DBManager.DBOperators.Equal);

                oStrSQL = new List<string>();
                // CSQLManager builds a single statement from the table name and the collected
                // parameters.
                oStrSQL.Add(CSQLManager.GetSQL("TSHT_TIME_LOGS", oDsMain));
                // A failed execution leaves retcode at ExceptionOccured, so the finally block
                // rolls back and no follow-up step runs.
                if (oStrSQL.Count > 0 && oDBManager.ExecuteSQL(oStrSQL) == CEnumerator.ReturnCode.ExecuteSQLSuccess)
                {
                    retcode = CEnumerator.ReturnCode.Success;
                    // Exposes the new id to the caller by adding TL_ID to their input table when
                    // it is missing.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID") == false)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("TL_ID", typeof(int));
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"] = intTimeLogId;
                    // Commits the row edit in the caller's DataSet so the new TL_ID is not left as
                    // a pending change.
                    oDsInput.AcceptChanges();
                    intIsUpdate = intTimeLogId;

                    #region Task From Time Log

                    // Only in mode 3, where the log is created already approved, the task's actual
                    // duration is updated from the time log.
                    if (intSubmitApproveMode == 3)
                    {
                        oLstParams2 = new List<string>();
                        oDsTLTaskId = new DataSet();
                        oLstParams2.Add(intIsUpdate.ToString());
                        // Fetches TASK_ID and DURATION for the new time log; only the first
                        // returned row is used.
                        oDsTLTaskId = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TSHT, (int)CEnumerator.TimeSheet.SPId.TaskIDFromTimeLog, oLstParams2), false);

                        if (oDsTLTaskId != null && oDsTLTaskId.Tables.Count > 0 && oDsTLTaskId.Tables[0].Rows.Count > 0)
                        {
                            oDsSchmTask = new DataSet();
                            oWBS.GetInputSchemaManageTask(CEnumerator.Task.Operations.Update, ref oDsSchmTask);
                            // The update is flagged to skip edit security for the task owner
                            // checks; both rows below share PROCESS_ID 1.
                            oDsSchmTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));

                            int.TryParse(oDsTLTaskId.Tables[0].Rows[0]["TASK_ID"].ToString(), out intTLTaskId);
                            decimal.TryParse(oDsTLTaskId.Tables[0].Rows[0]["DURATION"].ToString(), out decDuration);

                            // With no task id (unparseable or not positive) no rows are added, and
                            // the check below skips ManageTask.
                            if (intTLTaskId > 0)
                            {
                                oDataRow = oDsSchmTask.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = 1;
                                oDataRow["TASK_ID"] = intTLTaskId;
                                oDataRow["SKIP_EDIT_SECURITY"] = 1;
                                oDsSchmTask.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                                oDataRow = oDsSchmTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                                oDataRow["PROCESS_ID"] = 1;
                                oDataRow["ACTUAL_DURATION"] = decDuration;
                                oDsSchmTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDataRow);
                            }

                            if (oDsSchmTask != null && oDsSchmTask.Tables.Count > 0 && oDsSchmTask.Tables["INPUT_MAIN"].Rows.Count > 0)
                            {
                                // Overwrites retcode with the task result, so a Success here keeps
                                // the overall result Success.
                                retcode = oWBS.ManageTask(ref oDsSchmTask, CEnumerator.Task.Operations.Update);
                                if (retcode != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHT, (int)CEnumerator.TimeSheet.MessageId.UpdateTimesheetTaskFailed));
                                    // A failed task update is reported as ValidationFalied after
                                    // adding its message, which rolls back the insert.
                                    retcode = CEnumerator.ReturnCode.ValidationFalied;
                                    return retcode;
                                }
                            }
                        }
                    }
                    #endregion

                    // The mode 3 text, if any, is joined directly to the user's REMARKS with no
                    // separator.
                    strLogDesc += oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString();
                    // The operation is logged with the Saved status whatever status was stored; a
                    // logging failure rolls everything back.
                    if (LogOperation(CEnumerator.TimeSheet.Status.Saved, intTimeLogId, strLogDesc.ToString()) != CEnumerator.ReturnCode.Success)
                    {
                        retcode = CEnumerator.ReturnCode.ValidationFalied;
                        return retcode;
                    }

                    // Custom properties are optional and are saved only when the caller supplies a
                    // non-empty TIME_SHEET_CUSTOM_PROPERTY table.
                    if (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") &&
                        (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY")) && oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        CcustomProp = new CCustomProperties(ref moBaton);
                        oDsSchemaSave = CcustomProp.GetSchemaSaveCustomProperties();

                        oDataRowsSave = null;
                        int intObjectId;
                        // Only the OBJECT_ID of the first property row is used; rows for other
                        // object ids or object types are filtered out.
                        int.TryParse(oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows[0]["OBJECT_ID"].ToString(), out intObjectId);
                        oDataRowsSave = oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Tasks.ObjectType.Timesheet + " AND OBJECT_ID = " + intObjectId);

                        if (oDataRowsSave != null && oDataRowsSave.Length > 0)
                        {
                            oDsSavedProp = new DataSet();

                            // Merging the selected rows gives a DataSet whose first table holds
                            // only the matching properties.
                            oDsSavedProp.Merge(oDataRowsSave);

                            oDataRowSave = null;
                            // The header row ties the properties to the new time log, with
                            // revision 0.
                            oDataRowSave = oDsSchemaSave.Tables["INPUT_MAIN"].NewRow();
                            oDataRowSave["PROCESS_ID"] = 1;
                            oDataRowSave["OBJECT_ID"] = intTimeLogId;
                            oDataRowSave["OBJECT_TYPE"] = (int)CEnumerator.Tasks.ObjectType.Timesheet;
                            oDataRowSave["OBJECT_REV_NO"] = 0;

                            oDsSchemaSave.Tables["INPUT_MAIN"].Rows.Add(oDataRowSave);

                            // Each matching row becomes one INPUT_PROPERTIES row, copying
                            // CHAR_FIELD, CHAR_VALUE and LOV_ID.
                            for (int intCntr = 0; intCntr < oDsSavedProp.Tables[0].Rows.Count; intCntr++)
                            {
                                oDataRowSave = null;
                                oDataRowSave = oDsSchemaSave.Tables["INPUT_PROPERTIES"].NewRow();
                                oDataRowSave["PROCESS_ID"] = 1;
                                oDataRowSave["CHAR_FIELD"] = oDsSavedProp.Tables[0].Rows[intCntr]["CHAR_FIELD"];
                                oDataRowSave["CHAR_VALUE"] = oDsSavedProp.Tables[0].Rows[intCntr]["CHAR_VALUE"];
                                oDataRowSave["LOV_ID"] = oDsSavedProp.Tables[0].Rows[intCntr]["LOV_ID"];

                                oDsSchemaSave.Tables["INPUT_PROPERTIES"].Rows.Add(oDataRowSave);
                            }
                            oDsSchemaSave.AcceptChanges();
                            // Any failure while saving the properties is returned as
                            // ValidationFalied, which rolls back the insert.
                            if (CcustomProp.SaveCustomProperties(ref oDsSchemaSave) != CEnumerator.ReturnCode.Success)
                            {
                                retcode = CEnumerator.ReturnCode.ValidationFalied;
                                return retcode;
                            }
                        }
                    }

                    //Submit after creation
                    oDBManager.GetFieldValue("CONFIG_TIMESHEET", "SUBMIT_APPROVE_MODE", ref intSubmitApproveMode);
                    // Mode 1 submits the new log straight away through SubmitTimeSheet, inside the
                    // same transaction.
                    if (intSubmitApproveMode == 1)
                    {
                        oDsSubmit = new DataSet();
                        oDsSubmit = GetSchemaSubmitTimeSheet();
                        // If the submit schema is null or empty, no submit runs and retcode keeps
                        // the Success set after the insert.
                        if (oDsSubmit != null && oDsSubmit.Tables.Count > 0)
                        {
                            // NEED_AUTO_SUBMIT is added only when the schema lacks it, then set to
                            // 1 on the single request row.
                            if (oDsSubmit.Tables["INPUT_MAIN"].Columns.Contains("NEED_AUTO_SUBMIT") == false)
                            {
                                oDsSubmit.Tables["INPUT_MAIN"].Columns.Add("NEED_AUTO_SUBMIT", typeof(int));
                            }
                            oDataRow = null;
                            oDataRow = oDsSubmit.Tables["INPUT_MAIN"].NewRow();
                            // Both submit tables use the new time-log id as PROCESS_ID to link the
                            // request row with its detail row.
                            oDataRow["PROCESS_ID"] = intTimeLogId;
                            oDataRow["NEED_AUTO_SUBMIT"] = 1;
                            oDsSubmit.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                            oDsSubmit.AcceptChanges();

                            oDataRow = null;
                            oDataRow = oDsSubmit.Tables["SUBMIT_DTL"].NewRow();
                            oDataRow["PROCESS_ID"] = intTimeLogId;
                            oDataRow["TL_ID"] = intTimeLogId;
                            oDsSubmit.Tables["SUBMIT_DTL"].Rows.Add(oDataRow);
                            oDsSubmit.AcceptChanges();

                            if (SubmitTimeSheet(oDsSubmit) == CEnumerator.ReturnCode.Success)
                            {
                                retcode = CEnumerator.ReturnCode.Success;
                            }
                            else
                            {
                                // A failed auto-submit returns PartialError, which is not Success,
                                // so the finally block rolls back the created log as well.
                                retcode = CEnumerator.ReturnCode.PartialError;
                            }
                        }
                    }
                    else
                    {
                        // Modes other than 1 finish here with Success.
                        retcode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception exp)
            {
                // The exception text becomes a parameter of the user message; retcode keeps
                // whatever value it had when the exception was raised.
                oLstParams = new List<string>();
                oLstParams.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHT, (int)CEnumerator.TimeSheet.MessageId.CouldNotSaveTimesheetExp, oLstParams));
            }
            finally
            {
                // Commit or rollback is chosen only from retcode, and only when Begin returned
                // Success.
                if (retcode == CEnumerator.ReturnCode.Success)
                {
                    if (DBretcode == CEnumerator.ReturnCode.Success)
                    {
                        // Resetting DBretcode stops the transaction from being ended twice on this
                        // path.
                        DBretcode = CEnumerator.ReturnCode.NoErrorOccured;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed", null);
                            // A failed commit turns the result into ExceptionOccured even though
                            // every earlier step succeeded.
                            retcode = CEnumerator.ReturnCode.ExceptionOccured;
                        }
                    }
                }
                else
                {
                    if (DBretcode == CEnumerator.ReturnCode.Success)
                    {
                        DBretcode = CEnumerator.ReturnCode.NoErrorOccured;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed", null);
                            // A failed rollback also reports ExceptionOccured; this adds no user
                            // message, only the transaction error log entry.
                            retcode = CEnumerator.ReturnCode.ExceptionOccured;
                        }
                    }
                }

                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitDiagnosis);

                // The remaining lines only drop local references once diagnostics are finished.
                diag = null;
                oDBManager = null;
                oDsMain = null;
                oStrSQL = null;
                oLstParams = null;
                CcustomProp = null;
                oDsSavedProp = null;
                oDsSchemaSave = null;
                oDataRowsSave = null;
                oDataRowSave = null;
                oDataRow = null;

                oDsSubmit = null;
                oDsBookingCode = null;
                oDsTLTaskId = null;
                oDsSchmTask = null;
                oWBS = null;
            }
            // Returns the code as adjusted by the finally block, for example Success becomes
            // ExceptionOccured after a failed commit.
            return retcode;

            #endregion
        }
    }
}
#endregion
