/*
 * Adds or removes a user group's property restriction, and builds the input schema, structure
 * checks and business checks used when creating a property set. ManagePropertyRestriction checks
 * its input, turns the first add row and the first remove row into SQL statements and runs them in
 * one batch. GetSchemaCreatePropertySet returns the empty INPUT_MAIN and ADD_PROPERTY_DTL tables a
 * caller fills. ValidateCreatePropertySet first has ValidateDataCreatePropertySet check the
 * columns of both tables, then checks the caller, the view link, name uniqueness and each property
 * detail against database lookups. Every method records failures in moBaton.Messages, and every
 * one logs a diagnostic entry and exit around its work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region PropertyIntm
        /**
             * <summary>
             * Function : ManagePropertyRestriction
             * </summary>
             * <remarks>
             * purpose: Adds and/or removes a property restriction for a user group.
             * </remarks>
             * <returns>Function/method returns the ReturnCode Success/Failure.</returns>
             * ********************* METHOD SIGNATURE  *****************************  
             * Input : oDsInput (INPUT_MAIN with GROUP_CODE, optional INPUT_ADD_PROPERTY / INPUT_REMOVE_PROPERTY)
             * Output : -- NIL --
             * *********************************************************************
             * *************** METHODS/FUNCTIONS/PROCEDURES called *****************
               1. CDiagnostics.WrenchDiagnosis
               2. CSQLManager.MakeParm
               3. CSQLManager.GetSQL
               4. CDBManager.ExecuteSQL
               5. CMsgManager.GetMessage
               6. CBaton.Messages.Add
             * ********************************************************************* 
             * **************** LOGIC OR PROCESS FOLLOWED *************************** 
               1. Validate is input dataset object is null, if so then consider it as error
               2. If Validation is success then call Validate method to check for InValid entries
               3. Generate the input SQL's (insert/delete)
               4. Execute the SQL by calling the corresponding function from DBManager
               5. Return an output for success of Sql execution
             * ********************************************************************* 
        **/


        public CEnumerator.ReturnCode ManagePropertyRestriction(DataSet oDsInput)
        {
            // The result starts as FAILURE and only becomes SUCCESS after the batch executes, so
            // every early return and the catch path report failure.
            List<string> loErrorMessage = null;
            CEnumerator.ReturnCode loRetVal = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            List<string> InsertSqlList = null;
            DataSet loDatasetSql = null;
            List<string> lValues = null;
            int lnGroupCode = -1;

            #region Try/Catch/Finally
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The input must hold at least three tables, including an INPUT_MAIN table with at
                // least one row. Otherwise message 2 is added and the method returns FAILURE
                // before any SQL is built.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || oDsInput.Tables.Contains("INPUT_MAIN") == false 
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 2), "", -1, -1, "", 1, null,
                        MessageType.ERROR);
                    return loRetVal;
                }
                // Validates the Inputs
                if (ValidateManagePropertyRestriction(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    // A failed content check returns here without adding a message of its own in
                    // this method.
                    return loRetVal;
                }
                // One list gathers the add and remove statements so that both run in a single
                // ExecuteSQL call.
                InsertSqlList = new List<string>();
                // Only the first INPUT_MAIN row supplies the group. If GROUP_CODE does not parse,
                // int.TryParse sets lnGroupCode to 0, not to the initial -1, and 0 is passed on to
                // both statements.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), out lnGroupCode);



                #region Add And Insert the Property Restriction

                // The add table is optional. When it is absent or has no rows, no add statement is
                // built; when present, only the PROPERTY_ID of its first row is used.
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY") && oDsInput.Tables["INPUT_ADD_PROPERTY"].Rows.Count > 0)
                {
                    loDatasetSql = new DataSet();

                    // The parameter set pairs PROPERTY_ID and GROUP_CODE, both typed INT with an
                    // equality operator, in that order.
                    CSQLManager.MakeParm(ref loDatasetSql, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY"].Rows[0]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref loDatasetSql, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, lnGroupCode.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    
                    // The statement text is built from the table name and the parameter set, then
                    // queued in the list.
                    InsertSqlList.Add(CSQLManager.GetSQL("PROPERTY_USER_GROUP_RESTRICTED_LIST ", loDatasetSql));
                }
                #endregion
                #region Removing Property Restriction

                // The remove table is handled like the add table: it is optional, and only its
                // first row is read.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_PROPERTY") && oDsInput.Tables["INPUT_REMOVE_PROPERTY"].Rows.Count > 0)
                {
                    loDatasetSql = new DataSet();
                    lValues = new List<string>();
                    // The values are positional: PROPERTY_ID goes in first and the group code
                    // second, so the stored statement template receives them in that order.
                    lValues.Add(oDsInput.Tables["INPUT_REMOVE_PROPERTY"].Rows[0]["PROPERTY_ID"].ToString());
                     
                    lValues.Add(lnGroupCode.ToString());
                    // The remove statement comes from stored template 2017 of the CUtility module,
                    // filled with the two values.
                    InsertSqlList.Add(CSQLManager.GetSQL(Modules.CUtility, 2017, lValues));
                }
                #endregion

                // If neither the add table nor the remove table has rows, the list is empty,
                // nothing is executed and the method returns FAILURE without adding any message.
                if (InsertSqlList.Count() > 0)
                {
                    // The add statement, when present, is queued before the remove statement, so
                    // both run in that order. Only a SUCCESS from ExecuteSQL changes the result.
                    if (new CDBManager(ref moBaton).ExecuteSQL(InsertSqlList) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        loRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }
            catch (Exception Ex)
            {
                #region Error
                // Any exception is turned into CUtility message 1, with the exception text as its
                // single argument, and the method still returns FAILURE.
                loErrorMessage = new List<string>();
                loErrorMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 1, loErrorMessage), "", -1, -1, "", 1, null,
                    MessageType.ERROR);
                #endregion
            }
            finally
            {
                // The finally block runs on every exit path, including the early returns, so every
                // entry diagnostic is matched by an exit diagnostic.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                #region Clearing up resources

                loDiag = null;
                loErrorMessage = null;
                loDatasetSql = null;
                #endregion
            }
            #endregion

            return loRetVal;
        }
        #endregion

        #region GetSchemaCreatePropertySet

        /**
         * <summary>
         * Function:GetSchemaCreatePropertySet 
         * </summary>
         * <remarks>
         * purpose: Get Schema for passing input to create Property Set
         * </remarks>
         * <returns>returns Schema Dataset</returns>
         * ********************* METHOD SIGNATURE  ***************************** 
         * Input : void
         * Output : DataSet
         * ********************************************************************* 
         * ***************** GLOBAL VARABLES / ENUMERATORS Used ***************** 
         * Global : -- NIL --
         * Enumerator Used: CEnumerator.DBManager.DataTypes
         * ********************************************************************* 
         * *************** METHODS/FUNCTIONS/PROCEDURES called ***************** 
            1. Used in the function: CDiagnostics.WrenchDiagnosis
            2. Used in the function: CTools.AddInputDataColumn
         * ********************************************************************* 
         * **************** LOGIC OR PROCESS FOLLOWED *************************** 
         1. Initialize local variables.
         2. Create the INPUT_MAIN table with the property set columns.
         3. Create the ADD_PROPERTY_DTL table with the property detail columns.
         4. Set PROCESS_ID as primary key of INPUT_MAIN.
         5. Return Schema Dataset.
         * ********************************************************************* 
        **/
        public DataSet GetSchemaCreatePropertySet()
        {
            // The method has no catch block, so an exception from the column helpers reaches the
            // caller after the finally block logs the exit.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            DataSet loDsIn = null;
            DataTable loDtIn = null;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools loTools = new CTools(ref moBaton);

                loDtIn = new DataTable();
                loDsIn = new DataSet();


                loDtIn.TableName = "INPUT_MAIN";
                // INPUT_MAIN holds the header of one property set: process id, name, view id,
                // GENO_KEY and the active flag. These match the columns
                // ValidateDataCreatePropertySet later checks for this table.
                loTools.AddInputDataColumn(ref loDtIn, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                loTools.AddInputDataColumn(ref loDtIn, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.STRING, false, false);
                loTools.AddInputDataColumn(ref loDtIn, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                loTools.AddInputDataColumn(ref loDtIn, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, false, false);
                // Only ACTIVE_PROPERTY_SET is given the extra "0" argument. This is also the one
                // INPUT_MAIN column left out of the second column list in
                // ValidateDataCreatePropertySet.
                loTools.AddInputDataColumn(ref loDtIn, "ACTIVE_PROPERTY_SET", CEnumerator.DBManager.DataTypes.INT, false, false, "0");
                loDsIn.Tables.Add(loDtIn);

                loDtIn = new DataTable();
                loDtIn.TableName = "ADD_PROPERTY_DTL";
                // ADD_PROPERTY_DTL holds one row per property value. Its PROCESS_ID is present in
                // both tables, so detail rows can be matched to a header row.
                loTools.AddInputDataColumn(ref loDtIn, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                loTools.AddInputDataColumn(ref loDtIn, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // PROPERTY_VALUE and PROPERTY_KEY_VALUE are the only columns created with true as
                // the first flag. They are also the detail columns missing from the second column
                // list in ValidateDataCreatePropertySet.
                loTools.AddInputDataColumn(ref loDtIn, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                loTools.AddInputDataColumn(ref loDtIn, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, false, false);
                loTools.AddInputDataColumn(ref loDtIn, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false);

                loDsIn.Tables.Add(loDtIn);

                // The key is set after both tables are added. It makes PROCESS_ID unique and
                // non-null within INPUT_MAIN, so a caller adding a second header with the same
                // PROCESS_ID gets a constraint exception.
                loDsIn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { loDsIn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                

            }
            finally
            {
                // Only the local references are cleared here. The built DataSet is still returned
                // to the caller.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;
                loDtIn = null;
            }
            return loDsIn;
        }
        #endregion

        #region ValidateDataCreatePropertySet

        /// <summary>
        /// Validates the Datatatble
        /// </summary> 
        /// <param name="oDsInput"></param>
        private CEnumerator.ReturnCode ValidateDataCreatePropertySet(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loRetVal = CEnumerator.ReturnCode.FAILURE;
            string lsTableName = String.Empty;
            string lsColName = String.Empty;
            string lsColName2 = String.Empty;
            List<CMessage> lMessages = null;
            List<string> lErrorMessage = null;
            bool lbRes_Main = false;
            bool lbRes_Add_PropertyDtl = false;

            #region Try/Catch/Finally
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    lMessages = new List<CMessage>();
                    // A DataSet with no tables gets message 36 and FAILURE. No table-level check
                    // is run.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUtility, 36), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.ERROR);
                        return loRetVal;
                    }
                    CTools ltools = new CTools(ref moBaton);
                    lsTableName = "INPUT_MAIN";
                    // Each table is checked against two comma-separated column lists. The second
                    // list is a subset of the first: here ACTIVE_PROPERTY_SET is missing from it.
                    lsColName = "PROCESS_ID,PROPERTY_SET_NAME,CUST_UI_VIEW_ID,GENO_KEY,ACTIVE_PROPERTY_SET";
                    lsColName2 = "PROCESS_ID,PROPERTY_SET_NAME,CUST_UI_VIEW_ID,GENO_KEY";

                    // Both tables are always validated, even when the first check fails, so the
                    // messages for both tables are collected in lMessages in a single pass.
                    lbRes_Main = ltools.ValidateInputDataTable(CEnumerator.Modules.CUtility, ref lMessages, ref oDsInput, lsTableName, lsColName, lsColName2);
                    lsTableName = "ADD_PROPERTY_DTL";
                    lsColName = "PROCESS_ID,PROPERTY_ID,PROPERTY_VALUE,PROPERTY_TYPE,PROPERTY_KEY_VALUE";
                    // For the detail table, the second list leaves out PROPERTY_VALUE and
                    // PROPERTY_KEY_VALUE.
                    lsColName2 = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
                    lbRes_Add_PropertyDtl = ltools.ValidateInputDataTable(CEnumerator.Modules.CUtility, ref lMessages, ref oDsInput, lsTableName, lsColName, lsColName2);
                    // SUCCESS needs both table checks to pass. A null DataSet instead takes the
                    // else branch and gets message 2.
                    if (lbRes_Main && lbRes_Add_PropertyDtl)
                    {
                        loRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUtility, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.ERROR);
                }
            }
            catch (Exception Ex)
            {
                #region Error
                lErrorMessage = new List<string>();
                lErrorMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUtility, 1, lErrorMessage), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.ERROR);

                #endregion
            }
            finally
            {
                // Messages collected by the table checks are copied to the baton here, so they are
                // added on every exit path, including after an exception.
                if (lMessages != null && lMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lMessages);
                }
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                #region Clearing up resources

                lErrorMessage = null;
                lMessages = null;
                loDiag = null;
                #endregion
            }
            #endregion

            return loRetVal;
        }
        #endregion

        #region ValidateCreatePropertySet

        /// <summary>
        /// Checks a property-set creation request: first the input shape, then the caller, the view
        /// link and name uniqueness, and then each property detail row against database counts. It
        /// returns SUCCESS only if every check passes. Some detail checks set res to false and
        /// continue instead of returning, so one call can add several messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreatePropertySet(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loRetVal = CEnumerator.ReturnCode.FAILURE;
            CDBManager Objdbm = null;
            DataSet loDs = null;
            DataRow[] selected = null;
            DataSet loDsData = null;
            List<string> loErrorMessage = null;
            List<string> loSqlParameter = null;
            List<string> loSelect = null;
            Boolean res = true;
            string lsCharidNotIN = string.Empty;
            string lsCharidIN = string.Empty;
            int lnLovKey = -1;
            int lnCountLOV = -1;
            int lnCustViewID = -1;
            int lnGenoKey = -1;
            int lnProcess_Count = 0;
            int lnCustUIViewLinkID = 0;

            #region Try/Catch/Finally

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                Objdbm = new CDBManager(ref moBaton);
                // At least two tables are required, and INPUT_MAIN must have a row. Table contents
                // are checked after this, in ValidateDataCreatePropertySet.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUtility, 2), "", -1, -1, "", 1, null,
                        MessageType.ERROR);
                    return loRetVal;
                }

                if (this.ValidateDataCreatePropertySet(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return loRetVal;
                }

                Objdbm = new CDBManager(ref moBaton);
                CTools ltools = new CTools(ref moBaton);

                // If a value does not parse, int.TryParse sets it to 0, replacing the initial -1.
                // The lookups below then search with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out lnCustViewID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out lnGenoKey);

                // Only a login that IsAdminUser accepts may go on; any other gets message 308.
                if (!ltools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUtility, 308), "", -1, -1, "", 1, null, MessageType.ERROR);
                    return loRetVal;
                }

                loDs = new DataSet();
                CSQLManager.MakeParm(ref loDs, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.INT, lnCustViewID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref loDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.INT, lnGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // The link id is looked up in CUSTOM_UI_VIEW_LINK by view id and GENO_KEY
                // together.
                Objdbm.GetFieldValue("CUSTOM_UI_VIEW_LINK", "CUST_UI_VIEW_LINK_ID", ref lnCustUIViewLinkID, loDs);

                // A link id of 0 or less is treated as no link for this view and GENO_KEY pair:
                // message 68 is added.
                if (lnCustUIViewLinkID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 68), "", -1, -1, "", 1, null, MessageType.ERROR);
                    return loRetVal;
                }
                loDs = new DataSet();
                CSQLManager.MakeParm(ref loDs, "CUST_UI_VIEW_LINK_ID", CEnumerator.DBManager.DataTypes.INT, lnCustUIViewLinkID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref loDs, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // The property set name must not already exist under the same link. One matching
                // row is enough to reject the request with message 69.
                if (Objdbm.GetRowCount("CUSTOM_UI_VIEW_PROPERTY_SET", "PROPERTY_SET_NAME", loDs) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 69), "", -1, -1, "", 1, null, MessageType.ERROR);
                    return loRetVal;
                }

                // With no detail rows, or no detail table at all, none of the property checks run,
                // res stays true and the request passes.
                if (oDsInput.Tables["ADD_PROPERTY_DTL"] != null && oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count > 0)
                {
                    // Anonymous types compare by value, so Distinct drops rows that repeat the
                    // same PROPERTY_ID, PROPERTY_TYPE and PROPERTY_KEY_VALUE. For example, rows
                    // (5,1,"A"), (5,1,"A") and (7,0,null) give 2 distinct rows against 3 input
                    // rows, which leads to message 300. A null PROPERTY_ID or PROPERTY_TYPE makes
                    // Field<Int32> throw, and the catch reports it.
                    if (oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Select(row => new
                    {
                        PROPERTY_ID = row.Field<Int32>("PROPERTY_ID"),
                        PROPERTY_TYPE = row.Field<Int32>("PROPERTY_TYPE"),
                        PROPERTY_KEY_VALUE = row.Field<string>("PROPERTY_KEY_VALUE")
                    }).Distinct().ToArray().Length.ToString().Equals(oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count.ToString()))
                    {
                        // The type-0 and type-1 property ids are each joined into a comma list of
                        // distinct ids. For example, rows with ids 5, 7 and 5 of type 1 give
                        // lsCharidIN "5,7".
                        lsCharidNotIN = string.Join(",", oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == 0).Select(row => row.Field<Int32>("PROPERTY_ID")).Distinct().ToArray());
                        lsCharidIN = string.Join(",", oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == 1).Select(row => row.Field<Int32>("PROPERTY_ID")).Distinct().ToArray());
                        // Detail rows whose PROPERTY_TYPE equals the PROPERTY_ELEMENT_TEXT value
                        // and whose PROPERTY_VALUE is null are rejected with message 81 before any
                        // query runs.
                        if (oDsInput.Tables["ADD_PROPERTY_DTL"].Select("PROPERTY_TYPE = " + (int)CEnumerator.PropertyType.PROPERTY_ELEMENT_TEXT + "AND PROPERTY_VALUE IS NULL").Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 81), "", -1, -1, "", 1, null,
                            MessageType.ERROR);
                            return loRetVal;
                        }

                        // lnProcess_Count counts the queries added below and is used as the
                        // minimum number of result tables expected back.
                        lnProcess_Count = 0;
                        loSelect = new List<string>();

                        if (lsCharidIN.Length > 0)
                        {
                            loSqlParameter = new List<string>();
                            loSqlParameter.Add(lsCharidIN);
                            // The first two type-1 queries are built while loSqlParameter holds
                            // only the id list.
                            loSelect.Add(CSQLManager.GetSQL(Modules.CBRMETA, 41, loSqlParameter));
                            lnProcess_Count++;

                            loSelect.Add(CSQLManager.GetSQL(Modules.CBRMETASV, 77, loSqlParameter));
                            lnProcess_Count++;

                            // The same list then grows to [ids, view id, pick-list type], so
                            // template 126 receives three values. With ids "5,7" and view 12, it
                            // gets "5,7", "12" and the PROPERTY_PICK_LIST value.
                            loSqlParameter.Add(lnCustViewID.ToString());
                            loSqlParameter.Add(((int)CEnumerator.PropertyType.PROPERTY_PICK_LIST).ToString());
                            loSelect.Add(CSQLManager.GetSQL(Modules.CUtility, 126, loSqlParameter));
                            lnProcess_Count++;
                        }

                        if (lsCharidNotIN.Length > 0)
                        {
                            loSqlParameter = new List<string>();
                            loSqlParameter.Add(lsCharidNotIN.ToString());
                            // The type-0 group uses a new list: first [ids] for template 78, then
                            // [ids, view id, element-text type] for template 126.
                            loSelect.Add(CSQLManager.GetSQL(Modules.CBRMETASV, 78, loSqlParameter));
                            lnProcess_Count++;

                            loSqlParameter.Add(lnCustViewID.ToString());
                            loSqlParameter.Add(((int)CEnumerator.PropertyType.PROPERTY_ELEMENT_TEXT).ToString());
                            loSelect.Add(CSQLManager.GetSQL(Modules.CUtility, 126, loSqlParameter));
                        }

                        // The result tables are read below by position, so the order in which
                        // queries are added here must match the order of the reads.
                        loDsData = Objdbm.GetData(loSelect, false);
                        // A missing result, fewer result tables than lnProcess_Count, or an empty
                        // first table leads to message 299 and FAILURE.
                        if (loDsData == null || loDsData.Tables.Count < lnProcess_Count || loDsData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 299), "", -1, -1, "", 1, null,
                                MessageType.ERROR);
                            return loRetVal;
                        }
                        // The counter is reset and becomes the read cursor over the result tables,
                        // advancing once for each table consumed.
                        lnProcess_Count = 0;

                        if (lsCharidIN.Length > 0)
                        {
                            // The loop walks the first result table, whose rows carry CHAR_ID and
                            // LOV_TYPE. Each CHAR_ID is matched to the detail rows that have the
                            // same PROPERTY_ID.
                            for (int lnI = 0; lnI < loDsData.Tables[lnProcess_Count].Rows.Count; lnI++)
                            {
                                selected = oDsInput.Tables["ADD_PROPERTY_DTL"].Select("PROPERTY_ID = " + loDsData.Tables[0].Rows[lnI]["CHAR_ID"].ToString());
                                for (int lnJ = 0; lnJ < selected.Length; lnJ++)
                                {
                                    // When LOV_TYPE is "1", the row must give its value as a
                                    // numeric key. Other LOV types must give a non-empty
                                    // PROPERTY_VALUE.
                                    if (loDsData.Tables[0].Rows[lnI]["LOV_TYPE"].ToString() == "1")
                                    {
                                        // A key that does not parse is set to -1. A literal key of
                                        // -1 is also rejected with message 311, because both cases
                                        // take the same branch.
                                        if (!int.TryParse(selected[lnJ]["PROPERTY_KEY_VALUE"].ToString(), out lnLovKey))
                                        {
                                            lnLovKey = -1;
                                        }

                                        if (lnLovKey == -1)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 311), "", -1, -1, "", 1, null, MessageType.ERROR);
                                            return loRetVal;
                                        }
                                    }
                                    else if (selected[lnJ]["PROPERTY_VALUE"].ToString() == string.Empty)
                                    {
                                        // DBNull.ToString() returns an empty string, so a null
                                        // PROPERTY_VALUE is rejected with message 312 just like an
                                        // empty one.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 312), "", -1, -1, "", 1, null, MessageType.ERROR);
                                        return loRetVal;
                                    }
                                }
                            }

                            // Next come two count checks against the number of distinct type-1
                            // ids. For example, ids 5 and 7 give an ActualCount of 2, and a COUNT
                            // of 1 in either table fails that check.
                            lnProcess_Count++;
                            int.TryParse(loDsData.Tables[lnProcess_Count].Rows[0]["COUNT"].ToString(), out lnCountLOV);
                            int ActualCount = oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") ==1).Select(row => row.Field<Int32>("PROPERTY_ID")).Distinct().ToArray().Length;

                            // Count mismatches add a message and clear res without returning, so
                            // both count checks can report in the same call.
                            if (lnCountLOV != ActualCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 302), "", -1, -1, "", 1, null,
                                    MessageType.ERROR);
                                res = false;
                            }
                            lnProcess_Count++;
                            int.TryParse(loDsData.Tables[lnProcess_Count].Rows[0]["COUNT"].ToString(), out lnCountLOV);
                            if (lnCountLOV != ActualCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 73), "", -1, -1, "", 1, null,
                                   MessageType.ERROR);
                                res = false;
                            }
                            // After the type-1 block the cursor points at the table after that
                            // block's last one. When both groups are present, the type-0 block
                            // therefore reads the tables that follow.
                            lnProcess_Count++;
                        }

                        if (lsCharidNotIN.Length > 0)
                        {
                            // When there are no type-1 ids, this block starts at table 0. Its
                            // first count check uses message 303, and its second reuses message
                            // 73.
                            int.TryParse(loDsData.Tables[lnProcess_Count].Rows[0]["COUNT"].ToString(), out lnCountLOV);
                            int ActualCount = oDsInput.Tables["ADD_PROPERTY_DTL"].AsEnumerable().Where(row => row.Field<int>("PROPERTY_TYPE") == 0).Select(row => row.Field<Int32>("PROPERTY_ID")).Distinct().ToArray().Length;
                            if (lnCountLOV != ActualCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 303), "", -1, -1, "", 1, null,
                                   MessageType.ERROR);
                                res = false;
                            }
                            lnProcess_Count++;
                            int.TryParse(loDsData.Tables[lnProcess_Count].Rows[0]["COUNT"].ToString(), out lnCountLOV);
                            if (lnCountLOV != ActualCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 73), "", -1, -1, "", 1, null,
                                   MessageType.ERROR);
                                res = false;
                            }
                        }

                    }
                    else
                    {
                        // Repeated identical detail rows skip all property checks and add message
                        // 300.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 300), "", -1, -1, "", 1, null,
                                      MessageType.ERROR);
                        res = false;
                    }
                }

                // res starts as true, so only a failed detail check or a count mismatch stops
                // SUCCESS once the checks above have passed.
                if (res)
                {
                    loRetVal = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception Ex)
            {
                #region Error

                // An exception anywhere, including a Field<int> cast on a null cell, becomes
                // CUtility message 1 with the exception text, and the method returns FAILURE.
                loErrorMessage = new List<string>();
                loErrorMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CUtility, 1, loErrorMessage), "", -1, -1, "", 1, null,
                    MessageType.ERROR);
                #endregion
            }
            finally
            {
                // The exit diagnostic is logged on every return path, including the many early
                // returns above.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                #region Clearing up resources

                loDiag = null;
                Objdbm = null;
                loDs = null;
                loErrorMessage = null;
                loSqlParameter = null;
                loSelect = null;
                loDsData = null;
                selected = null;
                #endregion
            }
            #endregion

            return loRetVal;

        }
        #endregion
    }
}
