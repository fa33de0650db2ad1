/*
 * Defines, checks and applies an edit to one time request passed as a DataSet whose INPUT_MAIN
 * table carries the fields. A caller gets the empty INPUT_MAIN shape from
 * GetSchemaUpdateTimeRequest, fills its first row, and passes it to UpdateTimeRequest.
 * UpdateTimeRequest checks the shape, runs ValidateUpdateTimeRequest (which chains
 * ValidateDataUpdateTimeRequest and ValidateTimeRequest), turns the row into a parameter set,
 * builds one statement from SQL template 1009 and executes it. The delete half here supplies only
 * a two-column schema and its structural check. The validation and update methods report problems
 * by adding messages to moBaton.Messages and returning ERROR, and every method brackets its work
 * with Start and End diagnostics calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region UpdateTimeRequest
        /// <summary>
        /// Builds the update input shape: a DataSet holding one table, INPUT_MAIN, with PROCESS_ID
        /// typed INT and every other field typed STRING, ids and times included. This lets a field
        /// hold an empty string, which UpdateTimeRequest treats differently from DBNull when it
        /// converts fields to INT, DATETIME or FLOAT parameters. There is no catch block, so an
        /// exception from the column helper propagates after the finally block logs the diagnostics
        /// end.
        /// </summary>
        public DataSet GetSchemaUpdateTimeRequest()
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            DataSet oDSReturn = null;
            DataTable dtInputMain = null;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oLoclaTools = new CTools(ref moBaton);
                oDSReturn = new DataSet();
                // INPUT_MAIN STARTS HERE
                dtInputMain = new DataTable();
                dtInputMain.TableName = "INPUT_MAIN";

                oLoclaTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "REQUEST_ID", CEnumerator.DBManager.DataTypes.INT, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "REQUEST_TYPE", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "START_TIME", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "END_TIME", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "DURATION", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "TASK_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "IDOC_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.STRING, true);
                // TIME_ZONE is part of the shape and of the validated column list, but
                // UpdateTimeRequest builds its SET clause with moBaton.clientTimeZone, not this
                // field.
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "TIME_ZONE", CEnumerator.DBManager.DataTypes.STRING, true);

                oDSReturn.Tables.Add(dtInputMain);
                // PROCESS_ID alone is the primary key, so the DataTable itself rejects a duplicate
                // or null PROCESS_ID; the validation key list also names REQUEST_ID.
                oDSReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { oDSReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                dtInputMain = null;
                
            }
            return oDSReturn;
        }

        /// <summary>
        /// Checks that the DataSet matches the INPUT_MAIN shape by handing the table name, full
        /// column list and key list to CTools.ValidateInputDataTable, and returns SUCCESSFUL only
        /// when that call returns true. A null DataSet gets message BIZLOGIC 2 and a DataSet with
        /// no tables gets CORE 36; both return ERROR.
        /// </summary>
        CEnumerator.ReturnCode ValidateDataUpdateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.ERROR;

            string sTable = string.Empty;
            string sColumnList = string.Empty;
            string sKeyList = string.Empty;
            List<CMessage> liErrors = null;
            List<string> oParam = null;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput != null)
                {
                    liErrors = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 36, null, 1), "", -1, -1, "");
                        return CEnumerator.ReturnCode.ERROR;
                    }
                    CTools oTools = new CTools(ref moBaton);

                    // Validate INPUT_MAIN
                    sTable = "INPUT_MAIN";
                    // This list must stay in step with the columns added in
                    // GetSchemaUpdateTimeRequest, since it is what ValidateInputDataTable checks
                    // the table against.
                    sColumnList = "PROCESS_ID,REQUEST_ID,REQUEST_TYPE,ACTIVITY_ID,ORDER_ID,ORIGIN_ID,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,PARENT_TASK_ID,IDOC_ID,DOC_INT_REV_NO,TIME_ZONE";
                    sKeyList = "PROCESS_ID,REQUEST_ID";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref liErrors,
                                                         ref oDsInput, sTable, sColumnList, sKeyList))
                    {
                        enReturn = CEnumerator.ReturnCode.SUCCESSFUL;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "");
                }
            }
            catch (Exception oExp)
            {
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                // Any exception becomes message BIZLOGIC 1 carrying the exception text, and ERROR
                // is returned once the finally block has run.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParam, 1), "", -1, -1, "");
                return enReturn;
            }
            finally
            {
                // Errors gathered by ValidateInputDataTable are copied to moBaton.Messages here,
                // so they reach the caller on every exit path, including the early return and the
                // exception branch.
                if (liErrors != null && liErrors.Count > 0)
                {
                    moBaton.Messages.AddRange(liErrors);
                }
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                liErrors = null;
                
                sColumnList = null;
                oParam = null;
            }
            return enReturn;
        }
        /// <summary>
        /// Full pre-update check. It confirms that INPUT_MAIN exists and has a first row whose
        /// REQUEST_ID parses as an int, then runs the structural check and ValidateTimeRequest with
        /// that id, stopping at the first ERROR. Only a result equal to ERROR stops it, so any
        /// other code from those calls lets the check continue to SUCCESSFUL.
        /// </summary>
        CEnumerator.ReturnCode ValidateUpdateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.ERROR;
            List<string> oParam = null;
            int iReqID = -1;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The short-circuiting || order matters: each test guards the next, so Rows[0] is
                // read only after the table and a row are known to exist. For example, a
                // REQUEST_ID of "17" sets iReqID to 17, while "" or "abc" fails TryParse and
                // yields BIZLOGIC 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                        || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), out iReqID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "");
                    return enReturn;
                }
                // ValidateTimeRequest receives the parsed id only after the column and key check
                // has passed, so it never sees a table that failed ValidateDataUpdateTimeRequest.
                if (ValidateDataUpdateTimeRequest(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return enReturn;
                }
                if (ValidateTimeRequest(oDsInput, false, iReqID) == CEnumerator.ReturnCode.ERROR)
                {
                    return enReturn;
                }
                enReturn = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception oExp)
            {
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParam, 1), "", -1, -1, "");
                return enReturn;
            }
            finally
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                oParam = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Applies the update for the request named by REQUEST_ID in the first INPUT_MAIN row; any
        /// further rows are ignored. It repeats the shape and REQUEST_ID check to get iReqID, runs
        /// ValidateUpdateTimeRequest, maps the row to parameters in oDS1, and executes the single
        /// statement built from SQL template 1009. It returns SUCCESSFUL only when ExecuteSQL does.
        /// </summary>
        public CEnumerator.ReturnCode UpdateTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.ERROR;
            CDBManager oDBManager = null;
            List<string> oSqlColumns = null;
            List<string> oSqlList = null;
            List<string> oParam = null;
            string sSQL = string.Empty;
            DataSet oDS2 = null;
            int iIDocID = 0;
            int iIntRevNo = 0;
            int iReqID = -1;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                // Same gate as in ValidateUpdateTimeRequest; it is repeated because iReqID there
                // is local to that method, and this one needs the parsed id for the statement.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                        || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), out iReqID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "");
                    return enReturn;
                }
                if (ValidateUpdateTimeRequest(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return enReturn;
                }

                // The edit timestamp is taken once, to the minute, before any parameter is built,
                // and is later written as LAST_EDITED_ON.
                var time = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Minute, true);

                DataSet oDS1 = new DataSet();
                // A DBNull field never adds a parameter. ACTIVITY_ID, REMARKS, START_TIME,
                // END_TIME and DURATION are added whenever they are not DBNull, even when empty.
                // Each id field below is passed as an INT value when it is a non-empty string, and
                // through the MakeParm overload that takes no value when it is an empty string.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDS1, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString());
                }
                // Example: ORDER_ID "305" adds ORDER_ID with the text "305" as an INT, ORDER_ID ""
                // adds ORDER_ID through the no-value overload, and a DBNull ORDER_ID adds nothing.
                // ORIGIN_ID, SUB_ACTIVITY_ID, TASK_ID, IDOC_ID and PARENT_TASK_ID follow the same
                // three-way pattern.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDS1, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString());
                }
                // START_TIME and END_TIME go in as DATETIME parameters from their string form;
                // GetSetStatement later receives moBaton.clientTimeZone together with them.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDS1, "START_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString());
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDS1, "END_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString());
                }
                // DURATION arrives as a string and is passed as a FLOAT parameter.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"] != DBNull.Value)
                {
                    CSQLManager.MakeParm(ref oDS1, "DURATION", CEnumerator.DBManager.DataTypes.FLOAT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString());
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "TASK_ID", CEnumerator.DBManager.DataTypes.INT);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.INT);
                }
                // DOC_INT_REV_NO has a fourth case after the usual three: it can be looked up
                // instead of being left out.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDS1, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString());
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString() == string.Empty)
                {
                    CSQLManager.MakeParm(ref oDS1, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.INT);
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"] == DBNull.Value
                                && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] != DBNull.Value
                                && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString().Length > 0
                                && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocID)
                                && iIDocID > 0)
                {
                    // The lookup filter lives in its own DataSet, oDS2, so the IDOC_ID filter
                    // stays apart from the update parameters gathered in oDS1.
                    oDS2 = new DataSet();
                    CSQLManager.MakeParm(ref oDS2, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());
                    // iIntRevNo starts at 0 and is filled by reference, so 0 is the value passed
                    // on if the lookup leaves it unchanged.
                    oDBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iIntRevNo, oDS2);
                    CSQLManager.MakeParm(ref oDS1, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, iIntRevNo.ToString());

                }

                // These three parameters are added on every update regardless of input: STATUS set
                // to 1, LAST_EDITED_BY from moBaton.iUserId, and LAST_EDITED_ON from the time
                // captured above.
                CSQLManager.MakeParm(ref oDS1, "STATUS", CEnumerator.DBManager.DataTypes.INT, 1.ToString());
                CSQLManager.MakeParm(ref oDS1, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString());
                CSQLManager.MakeParm(ref oDS1, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, time.ToString());
                oSqlColumns = new List<string>();
                // GetSetStatement turns all of oDS1 into one SET clause text using the client time
                // zone. That text goes first in oSqlColumns and the request id second, which is
                // the order in which template 1009 receives them.
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS1);

                oSqlColumns.Add(sSQL);
                oSqlColumns.Add(iReqID.ToString());

                oSqlList = new List<string>();
                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1009, oSqlColumns));
                // oSqlList always holds exactly one statement at this point, so the outcome
                // depends only on ExecuteSQL; any result other than SUCCESSFUL leaves enReturn at
                // ERROR.
                if (oSqlList.Count > 0 && oDBManager.ExecuteSQL(oSqlList) == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    enReturn = CEnumerator.ReturnCode.SUCCESSFUL;
                }

            }
            catch (Exception oExp)
            {
                // Exceptions raised while building parameters, during the lookup or during
                // execution become BIZLOGIC 1 with the exception text, and ERROR is returned.
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParam, 1), "", -1, -1, "");
                return enReturn;
            }
            finally
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                oDBManager = null;

                oParam = null;
                sSQL = null;
                oDS2 = null;
                oSqlColumns = null;
                oSqlList = null;
            }
            return enReturn;
        }
        #endregion UpdateTimeRequest

        #region DeleteTimeRequest
        /// <summary>
        /// Builds the delete input shape: INPUT_MAIN with PROCESS_ID, added with two extra flags,
        /// and REQUEST_ID, with PROCESS_ID as the primary key. Unlike the update schema, REQUEST_ID
        /// is typed INT here. As in the update schema, there is no catch block, so exceptions
        /// propagate after the diagnostics end is logged.
        /// </summary>
        public DataSet GetSchemaDeleteTimeRequest()
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            DataSet oDSReturn = new DataSet();
            DataTable dtInputMain = null;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oLoclaTools = new CTools(ref moBaton);

                // INPUT_MAIN STARTS HERE
                dtInputMain = new DataTable();
                dtInputMain.TableName = "INPUT_MAIN";

                oLoclaTools.AddInputDataColumn(ref dtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, true, true);
                oLoclaTools.AddInputDataColumn(ref dtInputMain, "REQUEST_ID", CEnumerator.DBManager.DataTypes.INT);

                oDSReturn.Tables.Add(dtInputMain);
                oDSReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { oDSReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                dtInputMain = null;

            }
            return oDSReturn;
        }
        /// <summary>
        /// Structural check for a delete. It follows the same flow as
        /// ValidateDataUpdateTimeRequest, with both the column list and the key list limited to
        /// PROCESS_ID and REQUEST_ID. A null DataSet yields BIZLOGIC 2, a DataSet without tables
        /// yields CORE 36, and SUCCESSFUL is returned only when ValidateInputDataTable returns
        /// true.
        /// </summary>
        CEnumerator.ReturnCode ValidateDataDeleteTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oLocal = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.ERROR;

            string sTable = string.Empty;
            string sColumnList = string.Empty;
            string sKeyList = string.Empty;
            List<CMessage> liErrors = null;
            List<string> oParam = null;
            try
            {
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput != null)
                {
                    liErrors = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 36, null, 1), "", -1, -1, "");
                        return CEnumerator.ReturnCode.ERROR;
                    }
                    CTools oTools = new CTools(ref moBaton);

                    // Validate INPUT_MAIN
                    sTable = "INPUT_MAIN";
                    // The column list matches the two columns added in GetSchemaDeleteTimeRequest;
                    // both lists must change together.
                    sColumnList = "PROCESS_ID,REQUEST_ID";
                    sKeyList = "PROCESS_ID,REQUEST_ID";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref liErrors,
                                                         ref oDsInput, sTable, sColumnList, sKeyList))
                    {
                        enReturn = CEnumerator.ReturnCode.SUCCESSFUL;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "");
                }
            }
            catch (Exception oExp)
            {
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                // Any exception becomes BIZLOGIC 1 with its message, and ERROR is returned once
                // the finally block has run.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParam, 1), "", -1, -1, "");
                return enReturn;
            }
            finally
            {
                // Errors collected by ValidateInputDataTable reach moBaton.Messages here, on every
                // exit path, including the exception branch.
                if (liErrors != null && liErrors.Count > 0)
                {
                    moBaton.Messages.AddRange(liErrors);
                }
                oLocal.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oLocal = null;
                liErrors = null;

                sColumnList = null;
                oParam = null;
            }
            return enReturn;
        }
        #endregion DeleteTimeRequest

    }
}
