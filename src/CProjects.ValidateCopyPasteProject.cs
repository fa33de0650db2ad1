/*
 * Works out where an added or updated order system sits in a level hierarchy and prepares
 * copy-paste project input, recording failures in the shared moBaton.Messages list. For an added
 * system, ManageSystemLevel derives the level from the parent row and adds LEVEL_n and
 * LEVEL_DESC_n columns to ORDER_SYSTEM when a deeper level first appears. It then fills the
 * caller's parameter set with the ancestor path plus the new code and its description, which
 * GetSystemDescription reads from PART_GROUP_MSTR. For an updated system, it rewrites that
 * system's own level column directly. On the copy-paste side, GetSchemaCopyPasteProject builds the
 * INPUT_MAIN table, and ValidateCopyPasteProject first runs ValidateDataCopyPasteProject on that
 * table and then checks that the source and any destination order exist in ORDER_MASTER. Every
 * method starts diagnosis inside its try and stops it in finally, so start and stop stay paired on
 * every exit path.
 */
#region Directives
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using ExchangeEWS = Microsoft.Exchange.WebServices.Data;
using MsIdentificationClient = Microsoft.Identity.Client;

using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
#endregion

namespace PelvaNix {
    public partial class CProjects {

                /// <summary>
                /// Insert the Ordering for the Add/Update System contained in oDs in the Package Table
                /// according to the Level
                /// </summary>
                /// <param name="oDsInput"></param>
                /// <param name="oDsParams"></param>
                /// <returns>Execution return code</returns>
                private CEnumerator.ReturnCode ManageSystemLevel(DataSet oDsInput, ref DataSet oDsParams, Int32 iCounter) {
                        // iCounter indexes the same row position in both ADD_SYSTEM and
                        // UPDATE_SYSTEM, so it must be valid in each of those tables that has
                        // rows. Otherwise the row access throws and the catch below logs it. The
                        // add branch only creates columns and fills the caller's oDsParams through
                        // ref. The update branch executes its statement itself.
                        var oDiagnostics = new CDiagnostics(ref moBaton);
                        CDBManager oDBManager = null;
                        // Starts as ExceptionError so that every early return reports failure.
                        // Only the assignment after both branches marks success.
                        CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.ExceptionError;
                        List<string> sMessageParams = null;
                        List<string> sParams = null;
                        List<string> sSQL = new List<string>();
                        string sSQLTemp = string.Empty;
                        DataSet oDs = null;
                        DataSet oDsUpdate = null;
                        // -1 is a sentinel. When no parent is looked up, the increment after the
                        // add lookup turns it into level 0.
                        Int32 iNewLevel = -1;
                        Int32 iMaxLevel = -1;
                        string sOrderMasterSQL = string.Empty;
                        Int32 iParentID = -1;
                        Int32 iMyOrderSystemID = -1;

                        try {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                                oDBManager = new CDBManager(ref moBaton);

                                //--Manage the Add System
                                if (oDsInput.Tables["ADD_SYSTEM"] != null && oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0) {
                                        // The added system's code becomes the value stored in its
                                        // own LEVEL_n column.
                                        sOrderMasterSQL = oDsInput.Tables["ADD_SYSTEM"].Rows[iCounter]["SYSTEM_CODE"].ToString();

                                        //--Get Parent Ord_Sys_ID --
                                        Int32.TryParse(oDsInput.Tables["ADD_SYSTEM"].Rows[iCounter]["PARENT_ORD_SYS_ID"].ToString(), out iParentID);
                                        // Int32.TryParse sets iParentID to 0 when
                                        // PARENT_ORD_SYS_ID is empty or not a number. That
                                        // overwrites the initial -1, skips this lookup and makes
                                        // the system a root.
                                        if (iParentID > 0) {
                                                oDs = new DataSet();
                                                CSQLManager.MakeParm(ref oDs, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.Int32, iParentID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                if (oDBManager.GetFieldValue<Int32>("ORDER_SYSTEM", "LEVEL", ref iNewLevel, oDs) != CEnumerator.ReturnCode.Successful) {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 240), "", -1, -1, "");
                                                        return enReturnCode;
                                                }
                                        }

                                        // A root system (no parent) leaves iNewLevel at -1, so it
                                        // becomes level 0; a parent not found ends the add; a child
                                        // of a level-2 parent becomes level 3.
                                        iNewLevel++;

                                        //--Get Level Max From order_system
                                        sSQLTemp = string.Empty;
                                        // Reads MAX_LEVEL from the first row of the query result.
                                        // With no rows iMaxLevel stays -1, and a row whose value
                                        // does not parse gives 0 through TryParse.
                                        sSQLTemp = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_MGR, 137);
                                        oDs = new DataSet();
                                        oDs = oDBManager.GetData(sSQLTemp, false);
                                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0) {
                                                Int32.TryParse(oDs.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out iMaxLevel);
                                        }

                                        // Example: MAX_LEVEL is 2 and the parent is at level 2, so
                                        // iNewLevel is 3. LEVEL_3 is created as a 100-character
                                        // string column and LEVEL_DESC_3 as a 400-character one.
                                        // Only an ExceptionError return aborts; any other return
                                        // code lets the method continue.
                                        if (iNewLevel > iMaxLevel) {
                                                //--Add column into table order_system
                                                if (oDBManager.CreateColumn("ORDER_SYSTEM", "LEVEL_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, "100", "", false) == CEnumerator.ReturnCode.ExceptionError) {
                                                        return enReturnCode;
                                                }

                                                if (oDBManager.CreateColumn("ORDER_SYSTEM", "LEVEL_DESC_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, "400", "", false) == CEnumerator.ReturnCode.ExceptionError) {
                                                        return enReturnCode;
                                                }
                                        }

                                        // The computed level goes into the caller's parameter set
                                        // whether or not the hierarchy query below returns rows.
                                        CSQLManager.MakeParm(ref oDsParams, "LEVEL", CEnumerator.DBManager.DataTypes.Int32, iNewLevel.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                        //--Get the actual hierarchy
                                        sSQLTemp = string.Empty;
                                        // The hierarchy query is built with the parent id, which
                                        // is 0 for a root.
                                        sParams = new List<string>();
                                        sParams.Add(iParentID.ToString());
                                        sSQLTemp = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_MGR, 138, sParams);
                                        oDs = new DataSet();
                                        oDs = oDBManager.GetData(sSQLTemp, false);
                                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0) {
                                                // Copies the first result row's LEVEL_0 to
                                                // LEVEL_(n-1) columns and their descriptions, so the
                                                // new system repeats its parent's path. For
                                                // iNewLevel 2 that is LEVEL_0, LEVEL_1, LEVEL_DESC_0
                                                // and LEVEL_DESC_1. A root (level 0) copies nothing,
                                                // and if the query returns no rows the ancestor
                                                // parameters are simply left out.
                                                for (int i = 0; i <= (iNewLevel - 1); i++) {
                                                        CSQLManager.MakeParm(ref oDsParams, "LEVEL_" + i.ToString(), CEnumerator.DBManager.DataTypes.String, oDs.Tables[0].Rows[0]["LEVEL_" + i.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                        CSQLManager.MakeParm(ref oDsParams, "LEVEL_DESC_" + i.ToString(), CEnumerator.DBManager.DataTypes.String, oDs.Tables[0].Rows[0]["LEVEL_DESC_" + i.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                }
                                        }

                                        // The new system's own code and its PART_GROUP_MSTR
                                        // description fill the column for its level.
                                        CSQLManager.MakeParm(ref oDsParams, "LEVEL_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, sOrderMasterSQL, CEnumerator.DBManager.DBOperators.EqualTo);
                                        CSQLManager.MakeParm(ref oDsParams, "LEVEL_DESC_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, GetSystemDescription(sOrderMasterSQL), CEnumerator.DBManager.DBOperators.EqualTo);
                                }

                                //--Manage the Update System
                                if (oDsInput.Tables["UPDATE_SYSTEM"] != null && oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0) {
                                        // Runs independently of the add branch. If both tables
                                        // have rows, both branches run, and the level computed for
                                        // the add is replaced by the stored level read below.
                                        sOrderMasterSQL = oDsInput.Tables["UPDATE_SYSTEM"].Rows[iCounter]["SYSTEM_CODE"].ToString();

                                        //--Get Ord_Sys_ID --
                                        Int32.TryParse(oDsInput.Tables["UPDATE_SYSTEM"].Rows[iCounter]["ORD_SYS_ID"].ToString(), out iMyOrderSystemID);
                                        // An ORD_SYS_ID that is empty, unparseable or not positive
                                        // skips the lookup. oDsUpdate then stays null, nothing is
                                        // executed and the method still returns Successful.
                                        if (iMyOrderSystemID > 0) {
                                                oDs = new DataSet();
                                                CSQLManager.MakeParm(ref oDs, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.Int32, iMyOrderSystemID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                                // On failure iNewLevel keeps its prior value (-1, or
                                                // the level computed for an add), so the update is
                                                // abandoned after the message is logged.
                                                if (oDBManager.GetFieldValue<Int32>("ORDER_SYSTEM", "LEVEL", ref iNewLevel, oDs) != CEnumerator.ReturnCode.Successful) {
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 231), "", -1, -1, "");
                                                        return enReturnCode;
                                                }

                                                // An empty system code adds no SET parameters, so no
                                                // statement is built for this row.
                                                if (sOrderMasterSQL.Length > 0) {
                                                        // Only the column for the system's stored level is
                                                        // rewritten. Example: a system stored at level 1
                                                        // gets new LEVEL_1 and LEVEL_DESC_1 values, and its
                                                        // other level columns are untouched.
                                                        CSQLManager.MakeParm(ref oDsUpdate, "LEVEL_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, sOrderMasterSQL, CEnumerator.DBManager.DBOperators.EqualTo);
                                                        CSQLManager.MakeParm(ref oDsUpdate, "LEVEL_DESC_" + iNewLevel, CEnumerator.DBManager.DataTypes.String, GetSystemDescription(sOrderMasterSQL), CEnumerator.DBManager.DBOperators.EqualTo);
                                                }
                                        }

                                        if (oDsUpdate != null && oDsUpdate.Tables.Count > 0 && oDsUpdate.Tables[0].Rows.Count > 0) {
                                                // The SET clause is generated from oDsUpdate using
                                                // the client time zone. The SQL for id 1029 then
                                                // receives that clause and the system id, in that
                                                // order.
                                                sSQLTemp = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpdate);
                                                sParams = new List<string>();
                                                sParams.Add(sSQLTemp.ToString());
                                                sParams.Add(iMyOrderSystemID.ToString());
                                                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC_MGR, 1029, sParams));

                                                // sSQL is a fresh list per call and only one
                                                // statement is added before this point, so this
                                                // check always holds here.
                                                if (sSQL.Count > 0) {
                                                        if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful) {
                                                                return enReturnCode;
                                                        }
                                                }
                                        }
                                }

                                enReturnCode = CEnumerator.ReturnCode.Successful;
                        } catch (Exception exc) {
                                sMessageParams = new List<string>();
                                sMessageParams.Add(exc.Message);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 1, sMessageParams), "", -1, -1, "");
                        } finally {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopProcess);
                                oDiagnostics = null;
                                sSQL = null;
                                oDBManager = null;
                                oDs = null;
                                sMessageParams = null;
                                sParams = null;
                                oDsUpdate = null;
                        }
                        return enReturnCode;
                }
                
                /// <summary>
                /// Retrive the System Description according to the sSystemCode
                /// </summary>
                /// <param name="sSystemCode"></param>
                /// <returns>Return the System Description</returns>
                private string GetSystemDescription(string sSystemCode) {
                        // Returns an empty string for a blank code. Otherwise it returns
                        // GROUP_DESC from the PART_GROUP_MSTR row whose GROUP_CODE matches, read
                        // through the ref argument. There is no catch, so a null code or a lookup
                        // exception reaches the caller's handler.
                        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                        string sDescription = string.Empty;

                        try {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                                // The trim is used only for this test; the untrimmed code is what
                                // gets queried. A code of spaces returns empty without touching
                                // the database.
                                if (sSystemCode.Trim().Length == 0) {
                                        return sDescription;
                                }

                                DataSet oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.String, sSystemCode, CEnumerator.DBManager.DBOperators.EqualTo);

                                CDBManager oDBmanager = new CDBManager(ref moBaton);

                                // The lookup's return code is not examined, so the result is
                                // whatever sDescription holds after the call, which starts out
                                // empty.
                                oDBmanager.GetFieldValue<string>("PART_GROUP_MSTR", "GROUP_DESC", ref sDescription, oDs);
                        } finally {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopProcess);
                                oDiagnostics = null;
                        }
                        return sDescription;
                }
                #region Copy Paste Project
                /// <summary>
                /// Get The Schema System for the copy paste project
                /// </summary>
                /// <returns>Dataset </returns>
                public System.Data.DataSet GetSchemaCopyPasteProject() {
                        // Builds the one-table input schema that callers fill and pass to
                        // ValidateCopyPasteProject. There is no catch, so an exception from the
                        // column helper propagates after diagnosis stops.
                        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                        DataSet oDsSchemaProject = null;
                        DataTable oDtbl = null;

                        try {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                                CTools oTools = new CTools(ref moBaton);

                                oDsSchemaProject = new DataSet();

                                //-Set schema of the project to copy
                                oDtbl = new DataTable();

                                // The table name must be exactly INPUT_MAIN, because both
                                // validators look the table up by that name.
                                oDtbl.TableName = "INPUT_MAIN";

                                // PROCESS_ID is passed false where every other column is passed
                                // true.
                                oTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int32, false);
                                oTools.AddInputDataColumn(ref oDtbl, "ORDER_NO", CEnumerator.DBManager.DataTypes.String, true);
                                oTools.AddInputDataColumn(ref oDtbl, "ORDER_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true);
                                oTools.AddInputDataColumn(ref oDtbl, "START_DATE", CEnumerator.DBManager.DataTypes.DateTime, true);
                                oTools.AddInputDataColumn(ref oDtbl, "END_DATE", CEnumerator.DBManager.DataTypes.DateTime, true);
                                oTools.AddInputDataColumn(ref oDtbl, "DESTINATION_ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, true);

                                oDsSchemaProject.Tables.Add(oDtbl);
                                // Making PROCESS_ID the primary key means the DataTable rejects a
                                // second row with the same PROCESS_ID or a row without one.
                                oDsSchemaProject.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchemaProject.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                        } finally {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopProcess);
                                oDiagnostics = null;
                                oDtbl = null;
                        }
                        return oDsSchemaProject;
                }

                /// <summary>
                /// Validate Data for Copy Paste Project
                /// </summary>
                /// <param name="oDsInput"></param>
                /// <returns></returns>
                public CEnumerator.ReturnCode ValidateDataCopyPasteProject(DataSet oDsInput) {
                        // Returns ExceptionError without any message when oDsInput is null. If
                        // INPUT_MAIN or its DESTINATION_ORDER_ID column is missing, or the table
                        // has no rows, the lookup below throws and is logged as message 1.
                        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                        CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.ExceptionError;
                        string sTableName = string.Empty;
                        string sColumnsFields = string.Empty;
                        string sRequiredColumnsFields = string.Empty;
                        StringBuilder oColumnsNames = null;
                        List<CMessage> oMessageList = null;
                        List<string> sMessageParams = null;

                        try {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);
                                //-Check the Input Table Info
                                if (oDsInput != null) {
                                        oMessageList = new List<CMessage>();

                                        // An empty DataSet is reported with the CPE_HELPER message
                                        // 36 rather than a BIZ_LOGIC_MGR message.
                                        if (oDsInput.Tables.Count < 1) {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CPE_HELPER, 36), "", -1, -1, "");
                                                return enReturnCode;
                                        }

                                        CTools oTools = new CTools(ref moBaton);
                                        StringBuilder oSrt = new StringBuilder();
                                        oColumnsNames = new StringBuilder();
                                        //--Add Columns among Selected Option
                                        sTableName = "INPUT_MAIN";
                                        // These five names are the checked column list passed to
                                        // ValidateInputDataTable. DESTINATION_ORDER_ID is not
                                        // among them and is only read directly here.
                                        oSrt.Append("PROCESS_ID,ORDER_NO,ORDER_DESCRIPTION,START_DATE,END_DATE");

                                        sColumnsFields = oSrt.ToString();

                                        // Only the first row's destination decides which columns
                                        // are required for all rows. A DBNull value converts to an
                                        // empty string, which counts as "no destination". With no
                                        // destination, PROCESS_ID, ORDER_NO, ORDER_DESCRIPTION and
                                        // START_DATE are required; with one, only PROCESS_ID is.
                                        // END_DATE is never required.
                                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_ORDER_ID"].ToString().Length == 0) {
                                                //--Required Field if No Selected 
                                                oColumnsNames.Append("PROCESS_ID,ORDER_NO,ORDER_DESCRIPTION,START_DATE");
                                        } else {
                                                oColumnsNames.Append("PROCESS_ID");
                                        }

                                        sRequiredColumnsFields = oColumnsNames.ToString();

                                        //--Check Input Data				
                                        if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZ_LOGIC_MGR, ref oMessageList, ref oDsInput, sTableName, sColumnsFields, sRequiredColumnsFields))
                                                enReturnCode = CEnumerator.ReturnCode.Successful;
                                }
                        } catch (Exception exc) {
                                sMessageParams = new List<string>();
                                sMessageParams.Add(exc.Message);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 1, sMessageParams), "", -1, -1, "");
                        } finally {
                                // The validator's collected messages are appended in finally, so
                                // they reach moBaton even after an exception.
                                if (oMessageList != null && oMessageList.Count > 0) {
                                        moBaton.Messages.AddRange(oMessageList);
                                }
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopProcess);
                                oDiagnostics = null;
                                oMessageList = null;
                                sRequiredColumnsFields = null;
                                oColumnsNames = null;
                                sMessageParams = null;
                        }
                        return enReturnCode;
                }

                /// <summary>
                ///  Validate Copy Paste Project
                /// </summary>
                /// <param name="oDsInput">dataset</param>
                /// <param name="iProjectID">iProjectID to Copy</param>
                /// <returns>Return the execution code</returns>
                public CEnumerator.ReturnCode ValidateCopyPasteProject(Int32 iProjectID, DataSet oDsInput) {
                        // Checks run in a fixed order: mandatory input, then column validation,
                        // then the source order, then the optional destination. The first failure
                        // ends the method with ExceptionError.
                        CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                        CDBManager oDBManager = null;
                        CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.ExceptionError;
                        DataSet oDs = null;
                        List<string> sMessageParams = null;

                        try {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);
                                //--Check Mandatory Filed
                                if (iProjectID < 0 || oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) {
                                        // This exception is caught by the method's own catch. Its
                                        // text from message 2 is then logged as the parameter of
                                        // message 1.
                                        throw new Wrench_Shared.NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 2));
                                }

                                //-Check for data Validation
                                if (CEnumerator.ReturnCode.Successful != ValidateDataCopyPasteProject(oDsInput)) {
                                        return enReturnCode;
                                }

                                //-Check if ORDER_ID COPY/Destination Exists
                                oDBManager = new CDBManager(ref moBaton);
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, iProjectID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // The source project must have at least one ORDER_MASTER row with
                                // this ORDER_ID. The same message 11 is used for a missing
                                // destination, so the message alone does not say which order was
                                // not found.
                                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) < 1) {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 11), "", -1, -1, "");
                                        return enReturnCode;
                                }

                                // The destination is optional and is checked only when the first
                                // row's value is non-empty. The raw string is passed as the Int32
                                // parameter value.
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_ORDER_ID"].ToString().Length > 0) {
                                        oDs = new DataSet();
                                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int32, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                        if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) < 1) {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 11), "", -1, -1, "");
                                                return enReturnCode;
                                        }
                                }
                                enReturnCode = CEnumerator.ReturnCode.Successful;
                        } catch (Exception exc) {
                                sMessageParams = new List<string>();
                                sMessageParams.Add(exc.Message);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC_MGR, 1, sMessageParams), "", -1, -1, "");
                        } finally {
                                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StopProcess);
                                oDiagnostics = null;
                                oDBManager = null;
                        }
                        return enReturnCode;
                }

                #endregion Copy Paste Project
    }
}
