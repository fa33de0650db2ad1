/*
 * Builds the empty input DataSets that callers fill, and applies three order changes from them:
 * reopening an order, linking users to disciplines and removing them, and adding, updating or
 * removing meeting boards. Each GetSchema method returns tables whose names and columns match what
 * the matching operation reads back. Each operation first calls its validator. It then queues SQL
 * text built by CSQLManager into one list and passes that list to CDBManager.ExecuteSQL in a
 * single call. All of them share moBaton for diagnostics, messages, the login name and the client
 * time zone, and they report exceptions as messages on moBaton instead of rethrowing them.
 */
#region Using

using Wrench_Utilities;
using Wrench_Shared;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using System.Linq;
using static Wrench_Shared.CEnumerator;
using static PelvaNix.CProjects;
using Newtonsoft.Json;
using Microsoft.Exchange.WebServices.Data;


#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns one INPUT_MAIN table with PROCESS_ID, ORDER_ID and REOPEN_REMARKS.
        /// REOPEN_REMARKS is the only column given the extra true argument. Unlike the other two
        /// schemas, no primary key is set on INPUT_MAIN here.
        /// </summary>
        public DataSet GetSchemaReopenProject()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTableRoot;

            // There is no catch block, so an exception while the columns are built goes to the
            // caller. The finally block still records the exit diagnosis.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                CTools oTools = new CTools(ref moBaton);
                oDataSet = new DataSet();
                oDataTableRoot = new DataTable();

                oDataTableRoot.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "REOPEN_REMARKS", CEnumerator.DBManager.DataTypes.STRING, true);
                
                oDataSet.Tables.Add(oDataTableRoot);

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null; oDataTableRoot = null; 
            }

            return oDataSet;
        }

        /// <summary>
        /// Reopens one order by queuing an ORDER_REOPEN record and a master update that sets
        /// ORDER_STATUS to 0 and raises INT_REV_NO by one. Both statements are sent in one batch.
        /// Example: an order at INT_REV_NO 3 gets a reopen record carrying 3, and its master row
        /// moves to 4.
        /// </summary>
        public CEnumerator.ReturnCode ReopenProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = null;
            CTools oCTools = null;
            // Undefined is returned after a validation error, a failed batch or a caught
            // exception. Only a successful batch changes it to SUCCESS.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Undefined;
            DataSet oDs = null, oDsParms = null;
            List<string> oLstDebugInfo = null  ,oLstSQL = null, oLstSetSql = null;
            string sSQL = string.Empty;
            string sGetFields = string.Empty;
            int nOrderId = -1, nIntRevNo = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBMngr = new CDBManager(ref moBaton);

                // Only an ERROR result stops the method here, and it returns Undefined rather than
                // ERROR. Any other validator result lets the method go on.
                if (ValidateReopenProject(oDsInput) == CEnumerator.ReturnCode.ERROR) {
                    return nReturnCode;
                }

                // If ORDER_ID does not parse, TryParse leaves nOrderId at 0, and every query below
                // then uses order 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderId);

                oLstSetSql = new List<string>();
                oLstSetSql.Add(nOrderId.ToString());

                oDs = new DataSet();
                sGetFields = " ORDER_ID,ORDER_NO,INT_REV_NO,REV_SERIES_ID";
                oDs = oDBMngr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PRJ_Master, 1, oLstSetSql),sGetFields),false);

                oCTools = new CTools(ref moBaton);
                oLstSQL = new List<string>();

                oDsParms = new DataSet();
                // The reopen record takes the reason from REOPEN_REMARKS, the revision series and
                // revision number from the read above, the login name from moBaton and the current
                // time to the second.
                CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "REOPEN_REASON", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REOPEN_REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDs.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "REOPENED_BY", CEnumerator.DBManager.DataTypes.STRING,moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "REOPENED_ON", CEnumerator.DBManager.DataTypes.DATETIME,oCTools.GetDate(CEnumerator.TimeAccuracy.SECONDS), CEnumerator.DBManager.DBOperators.EqualTo);
                oLstSQL.Add(CSQLManager.GetSQL("ORDER_REOPEN", oDsParms));

                // Example: INT_REV_NO "3" parses to 3, so the update writes 4. A value that does
                // not parse becomes 0, so the update writes 1.
                int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nIntRevNo);

                oDsParms = new DataSet();
                CSQLManager.MakeParm(ref oDsParms, "ORDER_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, 0.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, (nIntRevNo+1).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Turns the two parameters into assignment text, using the client time zone. Query
                // 1001 takes that text as its first value and the order ID as its second.
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms) ;

                oLstSetSql = new List<string>();
                oLstSetSql.Add(sSQL);
                oLstSetSql.Add(nOrderId.ToString());

                oLstSQL.Add(CSQLManager.GetSQL(Modules.PRJ_Master, 1001, oLstSetSql));

                // The reopen record and the master update go to ExecuteSQL together. If the call
                // does not return SUCCESS, nothing is logged and Undefined is returned.
                if (oDBMngr.ExecuteSQL(oLstSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return nReturnCode;
                }

                // The REOPEN_PROJECT operation is logged only after the batch succeeds.
                LogOperation(CEnumerator.Project.Operations.REOPEN_PROJECT, CEnumerator.Objects.DRAFT_PROJECT, nOrderId, 0, "Project reopened.");
                nReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }

            catch (Exception v_error)
            {
                // The exception text is wrapped in message 1 of PRJ_Master and added to moBaton.
                // It is not rethrown, so the caller must check the return code and messages.
                oLstDebugInfo = new List<string>();
                oLstDebugInfo.Add(v_error.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRJ_Master, 1, oLstDebugInfo), string.Empty, -1, -1);

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // Setting oDsInput to null clears only this method's copy of the reference. The
                // caller's DataSet is untouched.
                oDiag = null; oDBMngr = null; oCTools = null;
                oDs = null; oDsInput = null; oDsParms = null;
                oLstSetSql = null; oLstSQL = null;
                sSQL = null;
                oLstDebugInfo = null;

            }

            return nReturnCode;
        }

        /// <summary>
        /// Builds INPUT_MAIN plus ADD_USER_DISCIPLINE and REMOVE_USER_DISCIPLINE tables. Each row
        /// of the last two pairs a LOGIN_NAME with a DISCIPLINE_CODE.
        /// </summary>
        public DataSet GetSchemaManageUserDisciplie()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTableRoot;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                CTools oTools = new CTools(ref moBaton);

                oDataSet = new DataSet();
                oDataTableRoot = new DataTable();

                oDataTableRoot.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER);

                oDataSet.Tables.Add(oDataTableRoot);

                oDataTableRoot = new DataTable();
                oDataTableRoot.TableName = "ADD_USER_DISCIPLINE";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDataTableRoot, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING);

                oDataSet.Tables.Add(oDataTableRoot);

                oDataTableRoot = new DataTable();
                oDataTableRoot.TableName = "REMOVE_USER_DISCIPLINE";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDataTableRoot, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING);

                oDataSet.Tables.Add(oDataTableRoot);

                // Keying INPUT_MAIN on PROCESS_ID makes the table reject a second row with the
                // same PROCESS_ID. The operations read only row 0.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null; oDataTableRoot = null; 
            }

            return oDataSet;
        }

        /// <summary>
        /// Removes and adds user-discipline pairs for the order in INPUT_MAIN row 0, in one batch.
        /// It returns SUCCESS, RECORD_NOT_FOUND when there is nothing to write, or Undefined
        /// otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ManageuserDiscipline(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Undefined;
            DataSet oDsParms = null;
            List<string> oLstDebugInfo = null, oLstSetSql = null, oLstSQL = null;
            string sSQL = string.Empty, sSetFilter = string.Empty;


            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBMngr = new CDBManager(ref moBaton);

                if (ValidateManageUserDiscipline(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return nReturnCode;
                }

                oLstSQL = new List<string>();

                // The DataSet's string indexer returns null for a table name it does not have, so
                // a missing table is skipped instead of throwing.
                if (oDsInput.Tables["REMOVE_USER_DISCIPLINE"] != null && oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count > 0)
                {

                    for (int nCtr = 0; nCtr < oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows.Count; nCtr++)
                    {

                        oLstSetSql = new List<string>();
                        // ORDER_ID is passed as the raw text from INPUT_MAIN row 0, without
                        // parsing. Query 2029 gets the order ID, login name and discipline code in
                        // that order.
                        oLstSetSql.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        oLstSetSql.Add(oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows[nCtr]["LOGIN_NAME"].ToString());
                        oLstSetSql.Add(oDsInput.Tables["REMOVE_USER_DISCIPLINE"].Rows[nCtr]["DISCIPLINE_CODE"].ToString());
                        oLstSQL.Add(CSQLManager.GetSQL(Modules.PRJ_Master, 2029, oLstSetSql));

                    }

                }

                // Deletes are queued before inserts. A pair that is both removed and added in one
                // request is therefore deleted first and then inserted again.
                if (oDsInput.Tables["ADD_USER_DISCIPLINE"] != null && oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count > 0)
                {
                    for (int nCtr = 0; nCtr < oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows.Count; nCtr++)
                    {
                        // A fresh parameter set is made for each row, so values from the previous
                        // row never reach the next insert.
                        oDsParms = new DataSet();
                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows[nCtr]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParms, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_USER_DISCIPLINE"].Rows[nCtr]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        oLstSQL.Add(CSQLManager.GetSQL("ORDER_RES_DISCIPLINE", oDsParms));
                    }

                }

                // If neither table has rows, RECORD_NOT_FOUND is returned and the database is not
                // called. If the batch fails, Undefined is returned.
                if (oLstSQL.Count > 0)
                { 
                    if (oDBMngr.ExecuteSQL(oLstSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.RECORD_NOT_FOUND;
                }

            }

            catch (Exception v_error)
            {

                oLstDebugInfo = new List<string>();
                oLstDebugInfo.Add(v_error.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRJ_Master, 1, oLstDebugInfo), string.Empty, -1, -1);

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null; oDBMngr = null;
                oDsInput = null; oDsParms = null;
                oLstSetSql = null; oLstSQL = null;
                sSQL = null; 
                oLstDebugInfo = null;
            }

            return nReturnCode;
        }

        /// <summary>
        /// Builds INPUT_MAIN plus ADD_MOM_BOARD, UPDATE_MOM_BOARD and REMOVE_MOM_BOARD. Rows in the
        /// add and update tables carry a BOARD_CODE with NEXT_SERIAL_NO and IS_DEFAULT, while
        /// remove rows carry only BOARD_CODE.
        /// </summary>
        public DataSet GetSchemaManageMeetingBoard()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTableRoot;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                CTools oTools = new CTools(ref moBaton);

                oDataSet = new DataSet();
                oDataTableRoot = new DataTable();

                oDataTableRoot.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER);

                oDataSet.Tables.Add(oDataTableRoot);

                oDataTableRoot = new DataTable();
                oDataTableRoot.TableName = "ADD_MOM_BOARD";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "BOARD_CODE", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDataTableRoot, "NEXT_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER,true);
                oTools.AddInputDataColumn(ref oDataTableRoot, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER,true);
                
                oDataSet.Tables.Add(oDataTableRoot);

                oDataTableRoot = new DataTable();
                oDataTableRoot.TableName = "UPDATE_MOM_BOARD";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "BOARD_CODE", CEnumerator.DBManager.DataTypes.STRING);
                oTools.AddInputDataColumn(ref oDataTableRoot, "NEXT_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, true);
                oTools.AddInputDataColumn(ref oDataTableRoot, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, true);

                oDataSet.Tables.Add(oDataTableRoot);

                oDataTableRoot = new DataTable();
                oDataTableRoot.TableName = "REMOVE_MOM_BOARD";

                oTools.AddInputDataColumn(ref oDataTableRoot, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                oTools.AddInputDataColumn(ref oDataTableRoot, "BOARD_CODE", CEnumerator.DBManager.DataTypes.STRING);

                oDataSet.Tables.Add(oDataTableRoot);

                // As in the discipline schema, PROCESS_ID is the key of INPUT_MAIN, so duplicate
                // process rows are refused when they are added.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null; oDataTableRoot = null;
            }

            return oDataSet;
        }

        /// <summary>
        /// Applies board removals, then additions, then updates for one order, all as one
        /// ExecuteSQL batch. The return codes follow ManageuserDiscipline: SUCCESS,
        /// RECORD_NOT_FOUND when no statement was built, and Undefined otherwise.
        /// </summary>
        public CEnumerator.ReturnCode ManageMeetingBoard(DataSet oDsInput)
        {
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Undefined;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr = null;
            List<string> oLstDebugInfo = null, oLstSetSql = null, oLstSQL = null;
            string sSQL = string.Empty, sSetFilter = string.Empty;
            DataSet oDsParms = new DataSet();
            int nOrderID = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBMngr = new CDBManager(ref moBaton);

                // The input must have at least four tables, including INPUT_MAIN with at least one
                // row. The exception thrown here is caught below, so the caller receives Undefined
                // and a message, not the exception.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PRJ_Master, 2));
                }

                if (ValidateManageMeetingBoard(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return nReturnCode;
                }

                // ORDER_ID is parsed once, and the parsed value is used in every statement. Text
                // that does not parse becomes 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID);

                oLstSQL = new List<string>();

                if (oDsInput.Tables.Contains("REMOVE_MOM_BOARD") && oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count > 0)
                {
                    for (int nCtr = 0; nCtr < oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count; nCtr++)
                    {
                        oLstSetSql = new List<string>();
                        oLstSetSql.Add(nOrderID.ToString());
                        oLstSetSql.Add(oDsInput.Tables["REMOVE_MOM_BOARD"].Rows[nCtr]["BOARD_CODE"].ToString());
                        // Query 2035 takes the order ID and the board code, in that order, once
                        // per removed board.
                        oLstSQL.Add(CSQLManager.GetSQL(Modules.PRJ_Master, 2035, oLstSetSql));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_MOM_BOARD") && oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count > 0)
                {
                    for (int nCtr = 0; nCtr < oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count; nCtr++)
                    {
                        oDsParms = new DataSet();

                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParms, "BOARD_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ADD_MOM_BOARD"].Rows[nCtr]["BOARD_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParms, "NEXT_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_MOM_BOARD"].Rows[nCtr]["NEXT_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // An IS_DEFAULT left as DBNull is inserted as 0. NEXT_SERIAL_NO has no
                        // such default and is passed as its text, which is empty for DBNull.
                        if (oDsInput.Tables["ADD_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"] == DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["ADD_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        oLstSQL.Add(CSQLManager.GetSQL("ORDER_MOM_BOARD", oDsParms));
                    }

                }

                // Each update row sets only the fields it supplies. A field left as DBNull is left
                // out of the update.
                if (oDsInput.Tables.Contains("UPDATE_MOM_BOARD") && oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count > 0)
                {
                    for (int nCtr = 0; nCtr < oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count; nCtr++)
                    {
                        oDsParms = new DataSet();
                        sSetFilter = string.Empty;

                        // NEXT_SERIAL_NO has three cases. Non-empty text is sent as it is. Empty
                        // text that is not DBNull is sent as 0. DBNull adds no parameter. This
                        // check does not trim, so a value of spaces takes the first branch.
                        if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["NEXT_SERIAL_NO"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "NEXT_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["NEXT_SERIAL_NO"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        else if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["NEXT_SERIAL_NO"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "NEXT_SERIAL_NO", CEnumerator.DBManager.DataTypes.NUMBER, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        // IS_DEFAULT is trimmed before the check. A value such as "  " is not
                        // DBNull, so it adds the parameter with a null value, while DBNull adds
                        // nothing.
                        if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        else if(oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.NUMBER, null, CEnumerator.DBManager.DBOperators.EqualTo);
                        }

                        // The update is queued only when the parameter set has rows. A row with
                        // both fields as DBNull produces no update statement.
                        if (oDsParms != null && oDsParms.Tables.Count > 0 && oDsParms.Tables[0].Rows.Count > 0)
                        {
                            sSetFilter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms);

                            oLstSetSql = new List<string>();
                            oLstSetSql.Add(sSetFilter.ToString());
                            oLstSetSql.Add(oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["BOARD_CODE"].ToString());
                            oLstSetSql.Add(nOrderID.ToString());

                            // Query 1006 takes the assignment text, the board code and the order
                            // ID, in that order.
                            oLstSQL.Add(CSQLManager.GetSQL(Modules.PRJ_Master, 1006, oLstSetSql));
                        }
                        if (oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["IS_DEFAULT"].ToString().Trim() == "1")
                        {
                            oLstSetSql = new List<string>();
                            oLstSetSql.Add(oDsInput.Tables["UPDATE_MOM_BOARD"].Rows[nCtr]["BOARD_CODE"].ToString());
                            oLstSetSql.Add(nOrderID.ToString());

                            oLstSQL.Add(CSQLManager.GetSQL(Modules.PRJ_Master, 1021, oLstSetSql));
                        }


                    }
                }

                // If no remove, add or update statement was built, RECORD_NOT_FOUND is returned
                // without touching the database.
                if (oLstSQL.Count > 0)
                {
                    if (oDBMngr.ExecuteSQL(oLstSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        nReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.RECORD_NOT_FOUND;
                }

            }

            catch (Exception v_error)
            {
                oLstDebugInfo = new List<string>();
                oLstDebugInfo.Add(v_error.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRJ_Master, 1, oLstDebugInfo), string.Empty, -1, -1);

            }

            finally
            {
                oDBMngr = null;
                oLstSQL = null;
                oLstSetSql = null;
                sSQL = null;
                oLstDebugInfo = null;
                oDsParms = null;
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                sSetFilter = null;
            }

            return nReturnCode;
        }


    }
}
