/*
 * Builds, checks and applies the input for attaching, regrouping and detaching correspondence on
 * one project, whose id is read from ORDER_ID, and also builds a one-table schema for project
 * retrieval. A caller takes an empty DataSet from GetSchemaManageCorrespondence, fills INPUT_MAIN
 * with one row plus any of the attach, update and detach tables, and passes it to
 * ManageCorrespondence. That method calls ValidateManageCorrespondence, which first calls
 * ValidateDataManageCorrespondence for column and key checks and then checks the database. The
 * validating and managing methods turn problems, including caught exceptions, into messages on the
 * shared moBaton and return a ReturnCode. Detach, attach and update statements are gathered in one
 * list and run together by a single ExecuteSQL call at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// This method gets schema of dataset required to
        /// manage correspondence of a project. 
        /// </summary>
        /// <returns>Dataset withaa schema.</returns>
        public DataSet GetSchemaManageCorrespondence()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSSchema = null;
            DataTable oDTSchema = null;

            try
            {
                // Diagnostics bracket the method: PreConsole runs here and PostConsole runs in the
                // finally block. This method has no catch, so an exception while building the
                // schema still triggers PostConsole and then reaches the caller.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PreConsole);
                CTools otools = new CTools(ref moBaton);
                oDSSchema = new DataSet();

                //Table INPUT_MAIN
                oDTSchema = new DataTable();
                // INPUT_MAIN carries the process id and the project id; ManageCorrespondence reads
                // ORDER_ID from its first row only.
                oDTSchema.TableName = CData.Tables.INPUT_MAIN;
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.PROCESS_ID,
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.ORDER_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false);
                oDSSchema.Tables.Add(oDTSchema);
                // The variable is cleared after each Add so the next table starts from a fresh
                // DataTable and the finished table is reachable only through the DataSet.
                oDTSchema = null;

                //Table ATTACH_CORRESPONDENCE
                oDTSchema = new DataTable();
                // Each row here names one correspondence to link to the project, together with the
                // group caption stored for that link.
                oDTSchema.TableName = CData.Tables.ATTACH_CORRESPONDENCE;
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.PROCESS_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.CORR_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.GROUP_CAPTION, 
                    CEnumerator.DBManager.DataTypes.NVARCHAR, true , false);
                oDSSchema.Tables.Add(oDTSchema);
                oDTSchema = null;

                //Table UPDATE_CORRESPONDENCE
                oDTSchema = new DataTable();
                // For updates, EXT_GROUP_CAPTION picks which existing links change and
                // NEW_GROUP_CAPTION is the caption written; ManageCorrespondence handles an empty
                // value in either column separately.
                oDTSchema.TableName = CData.Tables.UPDATE_CORRESPONDENCE;
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.PROCESS_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.EXT_GROUP_CAPTION, 
                    CEnumerator.DBManager.DataTypes.NVARCHAR, true , false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.NEW_GROUP_CAPTION, 
                    CEnumerator.DBManager.DataTypes.NVARCHAR, true , false);
                oDSSchema.Tables.Add(oDTSchema);
                oDTSchema = null;

                //Table DETACH_CORRESPONDENCE
                oDTSchema = new DataTable();
                // Detach rows carry the same three columns as attach rows, because
                // ManageCorrespondence matches an existing link on correspondence id, project id
                // and caption.
                oDTSchema.TableName = CData.Tables.DETACH_CORRESPONDENCE;
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.PROCESS_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.CORR_ID, 
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.GROUP_CAPTION, 
                    CEnumerator.DBManager.DataTypes.NVARCHAR, true , false);
                oDSSchema.Tables.Add(oDTSchema);

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID, so the DataTable rejects a
                // second row with the same PROCESS_ID (for example two rows with PROCESS_ID 1),
                // while the other three tables may hold any number of rows.
                oDSSchema.Tables[CData.Tables.INPUT_MAIN].PrimaryKey = 
                    new DataColumn[] { oDSSchema.Tables[CData.Tables.INPUT_MAIN].Columns[CData.ColumnNames.PROCESS_ID] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PostConsole);
                oDiag = null;
                oDTSchema = null;
            }
            // This return is reached only when no exception was thrown; otherwise the exception
            // leaves the method after the finally block.
            return oDSSchema;
        }

        /// <summary>
        /// This method is used to validate the dataset required
        /// to manage correspondence.
        /// </summary>
        /// <param name="oDsInput">Input dataset.</param>
        /// <returns>Return Code.</returns>
        private CEnumerator.ReturnCode ValidateDataManageCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The result starts as FunctionError and becomes Success only when all four table
            // checks pass.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FunctionError;
            string lsTableName = string.Empty;
            string lsColumns = string.Empty;
            string lsKeys = string.Empty;
            List<CMessage> lMails = null;
            List<string> loParam = null;
            // One flag per table lets every table be checked in turn, so messages for all faulty
            // tables are collected instead of stopping at the first failure.
            bool rcInputMain = false;
            bool rcAddCorrespondence = false;
            bool rcUpdateCorrespondence =false;
            bool rcDetachCorrespondence = false;
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PreConsole);
                if (oDsInput != null)
                {
                    // lMails gathers the messages produced by ValidateInputDataTable and is copied
                    // to moBaton in the finally block.
                    lMails = new List<CMessage>();
                    // With fewer than four tables, the method adds COMMON message 36 and returns
                    // FunctionError at once. The finally block still runs, but lMails is empty at
                    // that point.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 36), CONST_PROC, -1,
                            -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        return rc;
                    }

                    //Validate input dataset
                    CTools otools = new CTools(ref moBaton);
                    lsTableName = CData.Tables.INPUT_MAIN;
                    lsColumns = CData.ColumnNames.PROCESS_ID + "," +CData.ColumnNames.ORDER_ID ;
                    // INPUT_MAIN is always validated with both PROCESS_ID and ORDER_ID as keys,
                    // whatever rows it holds.
                    lsKeys = CData.ColumnNames.PROCESS_ID + "," +CData.ColumnNames.ORDER_ID ;
                    rcInputMain = otools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, 
                        ref lMails, ref oDsInput, lsTableName, lsColumns, lsKeys);

                    lsTableName = CData.Tables.ATTACH_CORRESPONDENCE;
                    lsColumns = CData.ColumnNames.PROCESS_ID + "," + CData.ColumnNames.CORR_ID + "," +
                        CData.ColumnNames.GROUP_CAPTION ;
                    // Keys are passed only when the attach table exists and has rows. A missing or
                    // empty table is still validated for its columns, but with an empty key list.
                    if (oDsInput.Tables.Contains(CData.Tables.ATTACH_CORRESPONDENCE)
                        && oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows.Count > 0)
                    {
                        lsKeys = CData.ColumnNames.PROCESS_ID + "," +CData.ColumnNames.CORR_ID ;
                    }
                    else
                    {
                        lsKeys = string.Empty;
                    }
                    rcAddCorrespondence = otools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, 
                        ref lMails, ref oDsInput, lsTableName, lsColumns, lsKeys);

                    lsTableName = CData.Tables.UPDATE_CORRESPONDENCE;
                    lsColumns = CData.ColumnNames.PROCESS_ID + "," + CData.ColumnNames.EXT_GROUP_CAPTION + "," 
                        + CData.ColumnNames.NEW_GROUP_CAPTION ;
                    
                    if (oDsInput.Tables.Contains(CData.Tables.UPDATE_CORRESPONDENCE)
                        && oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows.Count > 0)
                    {
                        // Update rows are keyed on PROCESS_ID alone, unlike attach and detach
                        // rows, which add CORR_ID.
                        lsKeys = CData.ColumnNames.PROCESS_ID ;
                    }
                    else
                    {
                        lsKeys = string.Empty;
                    }

                    rcUpdateCorrespondence = otools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS,
                        ref lMails, ref oDsInput, lsTableName, lsColumns, lsKeys);

                    lsTableName = CData.Tables.DETACH_CORRESPONDENCE;
                    lsColumns = CData.ColumnNames.PROCESS_ID + "," + CData.ColumnNames.CORR_ID + "," 
                        + CData.ColumnNames.GROUP_CAPTION ;
                    // The same rule applies to detach rows: keys PROCESS_ID and CORR_ID when rows
                    // exist, otherwise an empty key list.
                    if (oDsInput.Tables.Contains(CData.Tables.DETACH_CORRESPONDENCE)
                        && oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows.Count > 0)
                    {
                        lsKeys = CData.ColumnNames.PROCESS_ID + "," +CData.ColumnNames.CORR_ID;
                    }
                    else
                    {
                        lsKeys = string.Empty;
                    }
                    rcDetachCorrespondence = otools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS,
                        ref lMails, ref oDsInput, lsTableName, lsColumns, lsKeys);

                    // Success requires every one of the four checks to have returned true.
                    if (rcInputMain && rcAddCorrespondence && rcUpdateCorrespondence && rcDetachCorrespondence)
                        rc = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // A null dataset yields PROJECTS message 2 and leaves the result as
                    // FunctionError.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), CONST_PROC, -1, -1,
                            string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes PROJECTS message 1, carrying the exception text, and the
                // method returns FunctionError.
                loParam = new List<string>();
                loParam.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loParam),
                    CONST_PROC, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);

            }
            finally
            {
                // Collected messages are added here so they reach moBaton even when an exception
                // cut the table checks short.
                if (lMails != null && lMails.Count > 0)
                    moBaton.Messages.AddRange(lMails);

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PostConsole);
                oDiag = null;

                lMails = null;
                lsColumns = null;
                loParam = null;
            }
            return rc;
        }

        /// <summary>
        /// This method is used to validate the dataset,
        /// the project and the correspondences
        /// before managing correspondences of the project
        /// in database
        /// </summary>
        /// <param name="oDsInput">Input Dataset.</param>
        /// <returns>Return Code</returns>
        private CEnumerator.ReturnCode ValidateManageCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager odb = null;
            // The result stays FunctionError unless every check below passes; the early returns
            // keep that value.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FunctionError;
            DataSet odsSQL = null;
            DataSet odsData = null;
            List<string> loParam = null;
            List<string> loAttachParams = null;
            List<string> loSQLGetData = null;
            int ParamMatchCount = -1;
            int DbMatchCount = -1;
            string lsValidParams = string.Empty;
            string lsKeys = string.Empty;
            int ProjectID = -1;
            bool allCorrespondencesValid = true;
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PreConsole);

                // The guard needs a dataset with at least three tables, an INPUT_MAIN table with
                // at least one row, and an ORDER_ID in row 0 that parses as an int. The
                // NucleusException thrown here is caught by this method's own catch and reported
                // as PROJECTS message 1.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || 
                    !oDsInput.Tables.Contains(CData.Tables.INPUT_MAIN) ||
                    oDsInput.Tables[CData.Tables.INPUT_MAIN].Rows.Count <1 || 
                    !int.TryParse(oDsInput.Tables[CData.Tables.INPUT_MAIN].Rows[0][CData.ColumnNames.ORDER_ID].ToString(),
                    out ProjectID))
                {
                    throw new NucleusException(
                        CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }

                //Validate column name and data type of input dataset
                if ((int)ValidateDataManageCorrespondence(oDsInput) == (int)CEnumerator.ReturnCode.FunctionError)
                    return rc;

                //Validate project existence
                odb = new CDBManager(ref moBaton);
                odsSQL = new DataSet();
                // The project exists when ORDER_MASTER has at least one row whose ORDER_ID equals
                // the parsed id. A count of 0 adds PROJECTS message 247 and returns FunctionError.
                CSQLManager.MakeParm(ref odsSQL, CData.ColumnNames.ORDER_ID, CEnumerator.DBManager.DataTypes.INT,
                    ProjectID.ToString());
                ParamMatchCount = odb.GetRowCount(CData.Tables.ORDER_MASTER, CData.ColumnNames.ORDER_ID, odsSQL);
                if (ParamMatchCount < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 247), CONST_PROC, -1, -1,
                            string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    return rc;
                }

                //Validate correspondence existance in case of attaching correspondence
                if (oDsInput.Tables.Contains(CData.Tables.ATTACH_CORRESPONDENCE)
                    && oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows.Count > 0)
                {
                    // The loop builds two forms of the attached ids. For ids 5, 7, 5,
                    // lsValidParams becomes "5,7,5" and loAttachParams joins to "CORR_ID= 5 OR
                    // CORR_ID= 7 OR CORR_ID= 5", with CORR_ID being the column-name constant's
                    // text.
                    loAttachParams = null;
                    loAttachParams = new List<string>();

                    for (int i = 0; i < oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows.Count; i++)
                    {
                        if (lsValidParams.Length == 0)
                        {
                            lsValidParams = oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][
                                CData.ColumnNames.CORR_ID].ToString();
                        }
                        else
                        {
                            lsValidParams += "," + oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][
                                CData.ColumnNames.CORR_ID].ToString();
                        }
                        loAttachParams.Add(CData.ColumnNames.CORR_ID + "= " + oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][
                                CData.ColumnNames.CORR_ID].ToString());
                    }
                    lsKeys = string.Join(" OR ", loAttachParams);
                    loParam = new List<string>();
                    loParam.Add(lsValidParams);
                    loSQLGetData = new List<string>();
                    // CORRESPONDENCE statement 111 gets the comma list, and PROJECTS statement 89
                    // gets the OR condition and the project id. Both run in one GetData call,
                    // whose result must hold one table per statement, in this order.
                    loSQLGetData.Add(CSQLManager.GetSQL(CEnumerator.Modules.CORRESPONDENCE,
                        111, loParam));
                    loParam = new List<string>();
                    loParam.Add(lsKeys);
                    loParam.Add(ProjectID.ToString());
                    loSQLGetData.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 89, loParam));

                    odsData = new DataSet();
                    odsData = odb.GetData(loSQLGetData);
                    // A null result or fewer than two result tables adds COMMON message 26 and
                    // returns FunctionError.
                    if (odsData == null || odsData.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26), CONST_PROC, -1, -1,
                            string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        return rc;
                    }

                    // The first count must equal the number of distinct input ids. With ids 5, 7,
                    // 5 the distinct count is 2, so a database count of 2 passes and 1 adds
                    // message 314. If COUNT does not parse, TryParse sets DbMatchCount to 0. The
                    // two values are compared as strings.
                    int.TryParse(odsData.Tables[0].Rows[0]["COUNT"].ToString(), out DbMatchCount);
                    if (!oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].AsEnumerable().Select(
                        row => row.Field<int>(CData.ColumnNames.CORR_ID)).Distinct().ToArray().Length.ToString().Equals(DbMatchCount.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 314), CONST_PROC, -1, -1,
                                string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        allCorrespondencesValid = false;                        
                    }

                    // A second count above zero adds message 359. Both count checks run, so a
                    // single call can report both 314 and 359.
                    int.TryParse(odsData.Tables[1].Rows[0]["COUNT"].ToString(), out DbMatchCount);
                    if (DbMatchCount > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 359), CONST_PROC, -1, -1,
                            string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        allCorrespondencesValid = false;
                    }                    
                }
                // When no attach rows are given, passing the project check alone is enough for
                // Success.
                if (allCorrespondencesValid)
                    rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                loParam = new List<string>();
                loParam.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loParam),
                    CONST_PROC, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PostConsole);
                oDiag = null;

                odb = null;
                odsSQL = null;
                odsData = null;
                loParam = null;
                loSQLGetData = null;
                loAttachParams = null;
            }
            return rc;
        }

        /// <summary>
        /// This method is used for attach/update/delete correspondences
        /// to /from project.
        /// </summary>
        /// <param name="oDsInput">Input parameters.</param>
        /// <returns>Return Code.</returns>
        public CEnumerator.ReturnCode ManageCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager odb = null;
            // The result stays FunctionError on every early return and on any exception; Success
            // or BREError is set only at the end.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FunctionError;
            CDocument oCorr = null;
            DataSet odsSQL = null;
            DataSet odsData = null;
            DataSet odsDelink = null;
            DataRow oDelinkRow = null;
            List<string> loParam = null;
            List<string> loSQLToExecute = null;
            string lsParentCorrID = string.Empty;
            string lsFilteredSQL = string.Empty;
            int ProjectID = -1;
            bool lbDelinked = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PreConsole);

                // Unlike the validator's guard, this one requires all four tables. It reads the
                // project id from row 0 of INPUT_MAIN, and its NucleusException is caught below as
                // PROJECTS message 1.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains(CData.Tables.INPUT_MAIN) ||
                    oDsInput.Tables[CData.Tables.INPUT_MAIN].Rows.Count <1 || 
                    !int.TryParse(oDsInput.Tables[CData.Tables.INPUT_MAIN].Rows[0][CData.ColumnNames.ORDER_ID].ToString(),
                    out ProjectID))
                {
                    throw new NucleusException(
                        CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }

                //Validate input dataset
                if ((int)ValidateManageCorrespondence(oDsInput) == (int)CEnumerator.ReturnCode.FunctionError)
                    return rc;

                //Manage correspondence of the project
                loSQLToExecute = new List<string>();
                //Detach correspondences from the project
                odb = new CDBManager(ref moBaton);
                // Each detach row is first looked up in ORDER_CORRESPONDENCE by correspondence id,
                // project id and caption, and the lookup decides between queuing SQL and delinking
                // at once.
                if (oDsInput.Tables.Contains(CData.Tables.DETACH_CORRESPONDENCE)
                    && oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows.Count; i++)
                    {
                        odsSQL = new DataSet();
                        CSQLManager.MakeParm(ref odsSQL, CData.ColumnNames.CORR_ID, CEnumerator.DBManager.DataTypes.INT,
                            oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID].ToString());
                        CSQLManager.MakeParm(ref odsSQL, CData.ColumnNames.ORDER_ID, CEnumerator.DBManager.DataTypes.INT,
                            ProjectID.ToString());
                        // A blank caption, whether an empty string or DBNull (DBNull.ToString()
                        // gives ""), is matched by passing the text "NULL" with the EQUALS
                        // operator instead of the empty value.
                        if (oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.GROUP_CAPTION].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref odsSQL, CData.ColumnNames.GROUP_CAPTION, CEnumerator.DBManager.DataTypes.STRING,
                                "NULL", CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref odsSQL, CData.ColumnNames.GROUP_CAPTION, CEnumerator.DBManager.DataTypes.STRING,
                                oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.GROUP_CAPTION].ToString());
                        }

                        //Detach correspondence
                        if (odb.GetRowCount(CData.Tables.ORDER_CORRESPONDENCE, CData.ColumnNames.CORR_ID, odsSQL) > 0)
                        {
                            loParam = new List<string>();
                            loParam.Add(ProjectID.ToString());
                            loParam.Add(oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID].ToString());

                            if (oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.GROUP_CAPTION].ToString().Length == 0)
                            {
                                loSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 2062, loParam));
                            }
                            else
                            {
                                loParam.Add(oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.GROUP_CAPTION].ToString().Replace("'", "''"));
                                loSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 2054, loParam));
                            }

                        }
                        else
                        {
                            //De-link correespondence
                            oCorr = new CDocument(ref moBaton);
                            odsDelink = new DataSet();
                            //Get parent corr id and group corr id
                            loParam = new List<string>();
                            loParam.Add(oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID].ToString());
                            // CORRESPONDENCE statement 55 is narrowed by FilterFields to
                            // PARENT_CORR_ID and GROUP_CORR_ID, the two values the delink input
                            // needs.
                            lsFilteredSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORRESPONDENCE,
                                55, loParam), CData.ColumnNames.PARENT_CORR_ID + "," + CData.ColumnNames.GROUP_CORR_ID);
                            odsData = new DataSet();
                            odsData = odb.GetData(lsFilteredSQL);
                            // A missing row adds COMMON message 26 and returns FunctionError.
                            // Delinks already performed in earlier loop passes remain, and nothing
                            // queued is run.
                            if (odsData == null || odsData.Tables.Count == 0 || odsData.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26), CONST_PROC, -1, -1,
                                    string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                                return rc;
                            }

                            // The delink input is built on CDocument's own schema, and the checks
                            // that follow make sure it has an INPUT_MAIN table before a row is
                            // added.
                            odsDelink = oCorr.GetSchemaDelinkCorrespondence();
                            if (odsDelink == null || odsDelink.Tables.Count == 0 || !odsDelink.Tables.Contains(CData.Tables.INPUT_MAIN))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26), CONST_PROC, -1, -1,
                                    string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                                return rc;
                            }

                            // One row with PROCESS_ID 1 carries the looked-up parent and group ids
                            // together with the correspondence id from the detach row.
                            oDelinkRow = odsDelink.Tables[CData.Tables.INPUT_MAIN].NewRow();
                            oDelinkRow[CData.ColumnNames.PROCESS_ID] = 1;
                            oDelinkRow[CData.ColumnNames.PARENT_CORR_ID] = odsData.Tables[0].Rows[0][CData.ColumnNames.PARENT_CORR_ID];                            
                            oDelinkRow[CData.ColumnNames.CORR_ID] = oDsInput.Tables[CData.Tables.DETACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID];
                            oDelinkRow[CData.ColumnNames.GROUP_CORR_ID] = odsData.Tables[0].Rows[0][CData.ColumnNames.GROUP_CORR_ID];
                            odsDelink.Tables[CData.Tables.INPUT_MAIN].Rows.Add(oDelinkRow);
                            // If the delink does not return Success, the method returns
                            // FunctionError immediately and the queued statements are never run.
                            if (oCorr.DeLinkCorrespondence(odsDelink) != CEnumerator.ReturnCode.Success)
                            {
                                return rc;
                            }
                            // This flag is read at the end to decide the result when no SQL was
                            // queued.
                            lbDelinked = true;
                        }
                    }
                }
                
                //Attach correspondences to the project
                if (oDsInput.Tables.Contains(CData.Tables.ATTACH_CORRESPONDENCE)
                    && oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows.Count > 0)
                {
                    // For each attach row, the correspondence's INT_REV_NO is fetched through
                    // statement 44, narrowed to that one field, so it can be stored with the new
                    // link.
                    for (int i = 0; i < oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows.Count; i++)
                    {
                        loParam = new List<string>();
                        loParam.Add(oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID].ToString());
                        lsFilteredSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORRESPONDENCE,
                            44, loParam), CData.ColumnNames.INT_REV_NO);
                        odsSQL = new DataSet();
                        odsSQL = odb.GetData(lsFilteredSQL);
                        // No result row adds COMMON message 26 and returns FunctionError; queued
                        // statements are dropped, but delinks done above stay done.
                        if (odsSQL == null || odsSQL.Tables.Count < 1 || odsSQL.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26), CONST_PROC, -1, -1,
                                string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                            return rc;
                        }

                        // Four parameters describe the new link: the project id, the
                        // correspondence id, the caption as given, and the fetched INT_REV_NO.
                        odsData = new DataSet();
                        CSQLManager.MakeParm(ref odsData, CData.ColumnNames.ORDER_ID, CEnumerator.DBManager.DataTypes.INT,
                            ProjectID.ToString());
                        CSQLManager.MakeParm(ref odsData, CData.ColumnNames.CORR_ID, CEnumerator.DBManager.DataTypes.INT,
                            oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.CORR_ID].ToString());
                        CSQLManager.MakeParm(ref odsData, CData.ColumnNames.GROUP_CAPTION, CEnumerator.DBManager.DataTypes.STRING,
                            oDsInput.Tables[CData.Tables.ATTACH_CORRESPONDENCE].Rows[i][CData.ColumnNames.GROUP_CAPTION].ToString());
                        CSQLManager.MakeParm(ref odsData, CData.ColumnNames.INT_REV_NO, CEnumerator.DBManager.DataTypes.INT,
                            odsSQL.Tables[0].Rows[0][CData.ColumnNames.INT_REV_NO].ToString());

                        // The statement for ORDER_CORRESPONDENCE is built from these four
                        // parameters and queued after any detach statements.
                        loSQLToExecute.Add(CSQLManager.GetSQL(CData.Tables.ORDER_CORRESPONDENCE, odsData));
                    }
                }

                //Update correspondences of the project
                if (oDsInput.Tables.Contains(CData.Tables.UPDATE_CORRESPONDENCE)
                    && oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows.Count; i++)
                    {
                        odsData = new DataSet();
                        // A non-empty new caption is passed as text; an empty one is passed as
                        // null instead of an empty string.
                        if(oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows[i][CData.ColumnNames.NEW_GROUP_CAPTION].ToString().Length > 0)
                        {
                           CSQLManager.MakeParm(ref odsData, CData.ColumnNames.GROUP_CAPTION, CEnumerator.DBManager.DataTypes.STRING,
                            oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows[i][CData.ColumnNames.NEW_GROUP_CAPTION].ToString());
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref odsData, CData.ColumnNames.GROUP_CAPTION, CEnumerator.DBManager.DataTypes.STRING,
                            null);
                        }
                        

                        // lsParentCorrID is reused here to hold the text GetSetStatement builds
                        // from odsData and the client time zone; each row overwrites it.
                        lsParentCorrID = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsData);

                        loParam = new List<string>();
                        loParam.Add(lsParentCorrID);
                        loParam.Add(ProjectID.ToString());


                        // A non-empty existing caption selects statement 1019, which also gets
                        // that caption with single quotes doubled. An empty one selects statement
                        // 1020, which gets only the set text and the project id.
                        if (oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows[i][CData.ColumnNames.EXT_GROUP_CAPTION].ToString().Length > 0)
                        {
                            loParam.Add(oDsInput.Tables[CData.Tables.UPDATE_CORRESPONDENCE].Rows[i][CData.ColumnNames.EXT_GROUP_CAPTION].ToString().Replace("'", "''"));
                            loSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 1019, loParam));
                        }
                        else
                        {
                            loSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 1020, loParam));
                        }
                    }
                }

                //Execute sql here
                if (loSQLToExecute.Count > 0)
                {
                    if (odb.ExecuteSQL(loSQLToExecute) == CEnumerator.ReturnCode.Success)
                    {
                        rc = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                    rc = lbDelinked ? CEnumerator.ReturnCode.Success : CEnumerator.ReturnCode.BREError;
            }
            catch (Exception ex)
            {
                // Any exception, including the guard's NucleusException, becomes PROJECTS message
                // 1 with the exception text, and the method returns FunctionError.
                loParam = new List<string>();
                loParam.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loParam),
                    CONST_PROC, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // PostConsole runs on every exit, including the early returns inside the loops.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PostConsole);
                oDiag = null;

                odb = null;
                odsSQL = null;
                odsData = null;
                odsDelink = null;
                loParam = null;
                loSQLToExecute = null;
                oCorr = null;
            }
            return rc;
        }

        /// <summary>
        /// This method gets schema of dataset required for
        /// project retrieval. 
        /// </summary>
        /// <returns>Dataset withaa schema.</returns>
        public DataSet GetSchemaCompleteProject()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSSchema = null;
            DataTable oDTSchema = null;

            try
            {
                // As in the correspondence schema, diagnostics bracket the build, and any
                // exception reaches the caller after PostConsole.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PreConsole);
                CTools otools = new CTools(ref moBaton);
                oDSSchema = new DataSet();

                //Table INPUT_MAIN
                oDTSchema = new DataTable();
                // Project retrieval needs only INPUT_MAIN, with the same two integer columns used
                // by the correspondence schema.
                oDTSchema.TableName = CData.Tables.INPUT_MAIN;
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.PROCESS_ID,
                    CEnumerator.DBManager.DataTypes.INT, false);
                otools.AddInputDataColumn(ref oDTSchema, CData.ColumnNames.ORDER_ID,
                    CEnumerator.DBManager.DataTypes.INT, false);
                oDSSchema.Tables.Add(oDTSchema);

                // PROCESS_ID is the primary key, so the table accepts at most one row per process
                // id.
                oDSSchema.Tables[CData.Tables.INPUT_MAIN].PrimaryKey =
                    new DataColumn[] { oDSSchema.Tables[CData.Tables.INPUT_MAIN].Columns[CData.ColumnNames.PROCESS_ID] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PostConsole);
                oDiag = null;
                oDTSchema = null;
            }
            return oDSSchema;
        }
    }
}
