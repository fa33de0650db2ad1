/*
 * Validates and stores links between a custom UI genealogy view and a set of orders, and builds
 * the empty input schema the caller fills for this. CustomUIViewOrderLink checks the input's basic
 * shape and runs ValidateCustomUIViewOrderLink, which calls ValidateDataCustomUIViewOrderLink for
 * column rules and then queries the database. Only when validation succeeds does it build one SQL
 * statement per order row and run them all together. The DeLink validators check the same two
 * input tables plus the admin rule. All methods share moBaton: problems are appended to its
 * Messages list and returned as ReturnCode.Failure rather than thrown.
 */
namespace PelvaNix
{
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;
    using Wrench_Utilities;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_MessageBank;
    using Wrench_DataContract;
    using System;
    using static Wrench_Shared.CEnumerator;

    /// <summary>
    /// Class CUtility.
    /// </summary>
    public partial class CUtility
    {
        //ES-2727 - Genealogy Views - View Order link
        private ReturnCode ValidateDataCustomUIViewOrderLink(DataSet oDsInput)
        {
            CDiagnostics monDiagnostic = new CDiagnostics(ref this.moBaton);
            // Starts as Failure and only turns Successful when both table checks pass, so a null
            // input, an empty table collection or a caught exception all return Failure.
            ReturnCode lnReturn = ReturnCode.Failure;
            string lsMustExistColumns = string.Empty;
            string lsOptionalColumns = string.Empty;
            string lsNullableColumns = string.Empty;
            // Collects the messages from the table validations; finally copies them into
            // moBaton.Messages after any exception message added by catch, so that message comes
            // first.
            List<CMessage> oMessagesTemp = null;
            List<string> loParameters = null;
            bool lbValid = false;
            bool lbValid2 = false;

            try
            {
                // Each method pairs this Enter call with an Exit call in finally, so the exit is
                // logged on early returns and after caught exceptions as well.
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                if (oDsInput != null)
                {
                    oMessagesTemp = new List<CMessage>();
                    // With no tables at all, message 36 is reported and the method returns at
                    // once; finally still runs, but the temporary list is still empty then.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 36, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                        return lnReturn;
                    }

                    CTools moTools = new CTools(ref this.moBaton);

                    //Validate INPUT_MAIN
                    lsMustExistColumns = "INPUT_MAIN";
                    lsNullableColumns = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";
                    lsOptionalColumns = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";
                    // The value in lsMustExistColumns is the table name, while the nullable and
                    // optional lists name every column of that table. Both validations run before
                    // either result is tested, so problems in both tables are reported in one
                    // pass.
                    lbValid = moTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGC, ref oMessagesTemp, ref oDsInput, lsMustExistColumns, lsNullableColumns, lsOptionalColumns);

                    //Validate INPUT_ORDER_DTL
                    lsMustExistColumns = "INPUT_ORDER_DTL";
                    lsNullableColumns = "PROCESS_ID,ORDER_ID";
                    lsOptionalColumns = "PROCESS_ID,ORDER_ID";
                    lbValid2 = moTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGC, ref oMessagesTemp, ref oDsInput, lsMustExistColumns, lsNullableColumns, lsOptionalColumns);

                    // Example: INPUT_MAIN passes and INPUT_ORDER_DTL fails, so lbValid is true and
                    // lbValid2 false; Failure is returned and the second table's messages reach
                    // moBaton in finally.
                    if (lbValid && lbValid2)
                    {
                        lnReturn = ReturnCode.Successful;
                    }
                }
                else
                {
                    // A null data set gets message 2, the same message the callers use for a
                    // missing or empty INPUT_MAIN.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 2, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 with the exception text as its only parameter,
                // and the method returns Failure instead of rethrowing.
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 1, loParameters, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                //LOG ERROR
                if (oMessagesTemp != null && oMessagesTemp.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessagesTemp);
                }
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loParameters = null;
                oMessagesTemp = null;
                monDiagnostic = null;
            }
            return lnReturn;
        }

        //ES-2727 - Genealogy Views - View Order link
        private ReturnCode ValidateCustomUIViewOrderLink(DataSet oDsInput)
        {
            CDiagnostics monDiagnostic = new CDiagnostics(ref this.moBaton);
            // Stays Failure unless every check passes. lbReturn below starts true and each failing
            // check clears it without returning, so later checks still run and all their messages
            // are gathered in one call.
            ReturnCode lnReturn = ReturnCode.Failure;
            CDBManager moDBManager = null;
            CTools moTools = null;
            bool lbReturn = true;
            DataTable dtbl = null;
            int lnUIViewID = -1;
            int lnGenoKey = -1;
            DataSet ldsParms = null;
            string lsDefaultGenealogy = string.Empty;
            List<string> olParams = null;
            List<string> lsParms = null;
            List<string> ls = null;
            DataSet ldsOut = null;
            DataRow[] lDr;

            try
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                moDBManager = new CDBManager(ref this.moBaton);
                moTools = new CTools(ref moBaton);

                //ValidateInputTables

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Needs a non-null set with at least two tables and a non-empty INPUT_MAIN;
                    // otherwise message 2 is added and the method returns before the column
                    // checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 2, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return lnReturn;
                }

                //ValidateData
                if (ValidateDataCustomUIViewOrderLink(oDsInput) != ReturnCode.Successful)
                {
                    // Column problems were already added to moBaton.Messages by the data
                    // validation, so nothing more is reported here.
                    return lnReturn;
                }

                //VALIDATE DATAset
                moDBManager = new CDBManager(ref moBaton);
                dtbl = new DataTable();
                // Only the first INPUT_MAIN row is read. Int32.TryParse sets the out value to 0
                // when parsing fails, replacing the -1 start value: a null CUST_UI_VIEW_ID gives
                // an empty string from ToString and so 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out lnUIViewID);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out lnGenoKey);
                ldsParms = new DataSet();
                CSQLManager.MakeParm(ref ldsParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The genealogy string is looked up by GENO_KEY; it labels every process-detail
                // row written below.
                moDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref lsDefaultGenealogy, ldsParms);
                if (String.IsNullOrEmpty(lsDefaultGenealogy))
                {
                    // A missing or empty genealogy string stops validation with message 275 and no
                    // process-detail row, since those rows need that string.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 275, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return lnReturn;
                }

                // dtbl collects one row per failed check. When the input has no PROCESS_DETAILS
                // table, the new table is added to it right away; otherwise a separate table is
                // made and its rows are brought into the input by the Merge on failure.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    dtbl = moTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtbl);
                }
                else
                {
                    dtbl = moTools.CreateTableProcessDetails();
                }

                //CHECK IF LOGIN USER HAS NO ACCESS ON THIS METHOD
                if (!moTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Non-admin users get message 320, but validation continues so the remaining
                    // problems are listed too.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 320, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    // The process-detail row carries the text of the message just added, read as
                    // the last entry of moBaton.Messages, so the Add must come directly before
                    // this call.
                    moTools.FillProcessDetails(dtbl, lnGenoKey, "View Order Link", CEnumerator.Objects.CustomUIGenealogy, lnGenoKey, lsDefaultGenealogy, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Data);
                    lbReturn = false;
                }

                // Both queries below receive the same parameters in this order: geno key first,
                // view id second.
                olParams = new List<string>();
                olParams.Add(lnGenoKey.ToString());
                olParams.Add(lnUIViewID.ToString());

                lsParms = new List<string>();
                // The first query is filtered to CUST_UI_VIEW_NAME and its result is read as
                // Tables[0]; the second, filtered to ORDER_ID and ORDER_NO, is read as Tables[1]
                // in the order loop below.
                lsParms.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGC, 165, olParams), "CUST_UI_VIEW_NAME"));
                lsParms.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGC, 166, olParams), "ORDER_ID,ORDER_NO"));

                ldsOut = new DataSet();
                ldsOut = moDBManager.GetData(lsParms, false);
                // No row from the first query for this geno key and view id gives message 124 and
                // a process-detail row.
                if (ldsOut.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 124, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    moTools.FillProcessDetails(dtbl, lnGenoKey, "View Order Link", CEnumerator.Objects.CustomUIGenealogy, lnGenoKey, lsDefaultGenealogy, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Data);
                    lbReturn = false;
                }

                //CHECK IF ORDER ALREADY MAPPED

                olParams = new List<string>();
                // The order ids are joined into one comma-separated list of distinct values, so
                // ids 5, 5 and 7 become "5,7". Field<int> throws on a null ORDER_ID, which ends in
                // the catch block with message 1.
                olParams.Add(string.Join(",", oDsInput.Tables["INPUT_ORDER_DTL"].AsEnumerable().Select(row => row.Field<int>("ORDER_ID")).Distinct().ToArray()));

                lsParms = new List<string>();
                // Statement 202 of the UTILITY module takes that list as its only parameter.
                lsParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 202, olParams));
                DataSet dsCustomUIViewOrderLink = new DataSet();

                // The row count from statement 202 is compared with the number of input rows, not
                // the number of distinct ids: with input ids 5, 5 and 7 the list holds two ids,
                // yet a match needs three returned rows. A mismatch gives message 130.
                if (moDBManager.GetData(lsParms, false).Tables[0].Rows.Count != oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 130, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    moTools.FillProcessDetails(dtbl, lnGenoKey, "View Order Link", CEnumerator.Objects.CustomUIGenealogy, lnGenoKey, lsDefaultGenealogy, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Data);
                    lbReturn = false;
                }

                if (oDsInput.Tables.Contains("INPUT_ORDER_DTL") && oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count > 0)
                {
                    // Each input order is looked up in the second result table; every match adds
                    // message 125 with that row's ORDER_NO, so a repeated id gives repeated
                    // messages.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count; i++)
                    {
                        // The Select filter is built by text concatenation, for example
                        // "ORDER_ID=7".
                        lDr = ldsOut.Tables[1].Select("ORDER_ID=" + oDsInput.Tables["INPUT_ORDER_DTL"].Rows[i]["ORDER_ID"].ToString());

                        if (lDr != null && lDr.Length > 0)
                        {
                            ls = new List<string>();
                            ls.Add(lDr[0]["ORDER_NO"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 125, ls, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                            moTools.FillProcessDetails(dtbl, lnGenoKey, "View Order Link", CEnumerator.Objects.CustomUIGenealogy, lnGenoKey, lsDefaultGenealogy, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Data);
                            lbReturn = false;
                        }
                    }
                }

                // Successful only if no check above cleared lbReturn.
                if (lbReturn)
                {
                    lnReturn = ReturnCode.Successful;
                }
                else
                {
                    lnReturn = ReturnCode.Failure;

                    // On failure the collected process-detail rows are merged into the input data
                    // set, so the caller can read why each check failed.
                    oDsInput.Merge(dtbl);

                }
            }
            catch (Exception ex)
            {
                ls = new List<string>();
                ls.Add(ex.Message);
                // An exception becomes message 1 with its text and the method returns Failure;
                // process-detail rows gathered before it are not merged.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 1, ls, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every path, including the early returns above.
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //DESTROY OBJECTS
                monDiagnostic = null;
                moDBManager = null;
                ls = null;
                moTools = null;
                ldsParms = null;
                olParams = null;
                lsParms = null;
                ldsOut = null;
            }
            return lnReturn;
        }

        //ES-2727 - Genealogy Views - View Order link
        /// <summary>
        /// Links the given orders to a custom UI genealogy view.
        /// </summary>
        /// <param name="oDsInput">The input data set.</param>
        /// <returns>ReturnCode.</returns>
        public ReturnCode CustomUIViewOrderLink(DataSet oDsInput)
        {
            List<string> olMessagesTemp = null;
            // Successful only when at least one statement was built and ExecuteSQL reports
            // success; a failed execution adds no message in this method.
            ReturnCode lnReturn = ReturnCode.Failure;
            CDiagnostics monDiagnostic = new CDiagnostics(ref this.moBaton);
            CDBManager moDBManager = null;
            List<string> ls = null;
            DataSet ldsParm = null;

            try
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Same shape check as in validation, repeated so this method fails fast with
                // message 2 before any validation work.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 2, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return lnReturn;
                }

                //Validate input
                if (ValidateCustomUIViewOrderLink(oDsInput) == ReturnCode.Failure) //Some messages returned
                {
                    // Validation has already added its messages and, for checks after the
                    // genealogy lookup, merged process-detail rows into the input.
                    return lnReturn;
                }

                // ls collects one SQL statement per order row; all of them go to ExecuteSQL in a
                // single call below.
                ls = new List<string>();
                moDBManager = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("INPUT_ORDER_DTL") && oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count > 0)
                {
                    //Insert the new entry
                    for (int i = 0; i < oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count; i++)
                    {
                        // A new parameter set for each row keeps the three parameters from piling
                        // up across rows.
                        ldsParm = new DataSet();
                        // GENO_KEY and CUST_UI_VIEW_ID come as raw text from the first INPUT_MAIN
                        // row, not from the values parsed in validation, so every statement shares
                        // them and only ORDER_ID changes. Example: geno key 10, view 3 and order
                        // rows 5 and 7 give two statements, one for order 5 and one for order 7.
                        CSQLManager.MakeParm(ref ldsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref ldsParm, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref ldsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ORDER_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The statement text comes from the named template
                        // CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK filled with these parameters.
                        ls.Add(CSQLManager.GetSQL("CUSTOM_UI_GENEALOGY_VIEW_ORDER_LINK", ldsParm));
                    }
                }

                //Execute SQL String
                if (ls.Count > 0 && moDBManager.ExecuteSQL(ls) == CEnumerator.ReturnCode.Successful)
                {
                    lnReturn = ReturnCode.Successful;
                }


            }
            catch (Exception ex)
            {
                olMessagesTemp = new List<string>();
                olMessagesTemp.Add(ex.Message);
                // An exception becomes message 1 with its text; the method then returns Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 1, olMessagesTemp, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                //DESTROY OBJECTS
                monDiagnostic = null;
                olMessagesTemp = null;
                moDBManager = null;
                ls = null;
                ldsParm = null;

            }
            return lnReturn;
        }


        //ES-2727 - Genealogy Views - View Order link
        /// <summary>
        /// Gets the schema custom UI view mapping.
        /// </summary>
        /// <returns>DataSet.</returns>
        public DataSet GetSchemaCustomUIViewOrderDeLink()
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            // Returns a data set with two empty tables, INPUT_MAIN and INPUT_ORDER_DTL, all
            // columns Int, matching the tables and columns the data validators check.
            DataSet ldsSchema = null;
            DataTable lodtSchemaTable = null;

            // There is no catch here: an exception while building the schema reaches the caller,
            // while finally still logs the Exit diagnosis.
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools moTools = new CTools(ref moBaton);

                lodtSchemaTable = new DataTable();
                ldsSchema = new DataSet();


                //Table --  "INPUT_MAIN"
                lodtSchemaTable.TableName = "INPUT_MAIN";

                // Each column is added through CTools with the same flags; only the name and type
                // differ.
                moTools.AddInputDataColumn(ref lodtSchemaTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref lodtSchemaTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref lodtSchemaTable, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);

                ldsSchema.Tables.Add(lodtSchemaTable);


                //Table --  "INPUT_ORDER_DTL"
                lodtSchemaTable = new DataTable();
                // A new DataTable is needed for the second table, because a DataTable already
                // added to one DataSet cannot be added again.
                lodtSchemaTable.TableName = "INPUT_ORDER_DTL";

                moTools.AddInputDataColumn(ref lodtSchemaTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref lodtSchemaTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);

                ldsSchema.Tables.Add(lodtSchemaTable);

                // With PROCESS_ID as primary key, INPUT_MAIN rejects rows with a duplicate or null
                // PROCESS_ID once filled; INPUT_ORDER_DTL has no key, so repeated ORDER_ID rows
                // are accepted.
                ldsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { ldsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiagnostics = null;
                lodtSchemaTable = null;
            }
            return ldsSchema;
        }


        //ES-2727 - Genealogy Views - View Order link
        private ReturnCode ValidateDataCustomUIViewOrderDeLink(DataSet oDsInput)
        {
            CDiagnostics monDiagnostic = new CDiagnostics(ref this.moBaton);
            // Applies the same two table checks as the link-side data validation and returns
            // Successful only when both pass.
            ReturnCode lnReturn = ReturnCode.Failure;
            string lsMustExistColumns = string.Empty;
            string lsOptionalColumns = string.Empty;
            string lsNullableColumns = string.Empty;
            List<CMessage> oMessagesTemp = null;
            List<string> loParameters = null;
            bool lbValid = false;
            bool lbValid2 = false;

            try
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                if (oDsInput != null)
                {
                    oMessagesTemp = new List<CMessage>();
                    // An input with no tables gets message 36 and returns at once; finally still
                    // runs with an empty temporary list.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 36, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                        return lnReturn;
                    }

                    CTools moTools = new CTools(ref this.moBaton);

                    //Validate INPUT_MAIN
                    lsMustExistColumns = "INPUT_MAIN";
                    lsNullableColumns = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";
                    lsOptionalColumns = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";
                    // INPUT_MAIN is checked with PROCESS_ID, GENO_KEY and CUST_UI_VIEW_ID; both
                    // tables are validated before either result is tested, so all column problems
                    // are reported together.
                    lbValid = moTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGC, ref oMessagesTemp, ref oDsInput, lsMustExistColumns, lsNullableColumns, lsOptionalColumns);

                    //Validate INPUT_ORDER_DTL
                    lsMustExistColumns = "INPUT_ORDER_DTL";
                    lsNullableColumns = "PROCESS_ID,ORDER_ID";
                    lsOptionalColumns = "PROCESS_ID,ORDER_ID";
                    lbValid2 = moTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGC, ref oMessagesTemp, ref oDsInput, lsMustExistColumns, lsNullableColumns, lsOptionalColumns);

                    if (lbValid && lbValid2)
                    {
                        lnReturn = ReturnCode.Successful;
                    }
                }
                else
                {
                    // A null data set gets message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 2, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                }
            }
            catch (Exception ex)
            {
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 1, loParameters, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                //LOG ERROR
                if (oMessagesTemp != null && oMessagesTemp.Count > 0)
                {
                    // Table validation messages are added after any exception message from catch.
                    moBaton.Messages.AddRange(oMessagesTemp);
                }
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loParameters = null;
                oMessagesTemp = null;
                monDiagnostic = null;
            }
            return lnReturn;
        }

        //ES-2727 - Genealogy Views - View Order Delink
        private ReturnCode ValidateCustomUIViewOrderDeLink(DataSet oDsInput)
        {
            CDiagnostics monDiagnostic = new CDiagnostics(ref this.moBaton);
            // Checks the input shape, the column rules, that a genealogy string exists for the
            // geno key, and that the login user is an admin; unlike the link validator it runs no
            // order queries.
            ReturnCode lnReturn = ReturnCode.Failure;
            CTools moTools = null;
            List<string> loParameters = null;
            bool lbReturn = true;
            DataTable dtbl = null;
            int lnUIViewID = -1;
            int lnGenoKey = -1;
            DataSet ldsParms = null;
            string lsDefaultGenealogy = string.Empty;

            try
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CDBManager moDBManager = new CDBManager(ref this.moBaton);
                moTools = new CTools(ref moBaton);

                //ValidateInputTables

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Needs a non-null set with at least two tables and a non-empty INPUT_MAIN;
                    // otherwise message 2 and an early return.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 2, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return lnReturn;
                }

                //ValidateData
                if (ValidateDataCustomUIViewOrderDeLink(oDsInput) != ReturnCode.Successful)
                {
                    // The data validation has already reported its column problems.
                    return lnReturn;
                }

                //VALIDATE DATAset
                moDBManager = new CDBManager(ref moBaton);
                dtbl = new DataTable();
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out lnUIViewID);
                // Only the first INPUT_MAIN row is read; a value that does not parse becomes 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out lnGenoKey);
                ldsParms = new DataSet();
                CSQLManager.MakeParm(ref ldsParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Int, lnGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                moDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref lsDefaultGenealogy, ldsParms);
                // A missing or empty genealogy string stops validation with message 275 and no
                // process-detail row.
                if (String.IsNullOrEmpty(lsDefaultGenealogy))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 275, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    return lnReturn;
                }

                // When the input lacks PROCESS_DETAILS the new table is added at once; otherwise
                // its rows reach the input through the Merge on failure.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    dtbl = moTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtbl);
                }
                else
                {
                    dtbl = moTools.CreateTableProcessDetails();
                }

                //CHECK IF LOGIN USER HAS NO ACCESS ON THIS METHOD
                if (!moTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Non-admin users get message 321 and a process-detail row; this is the only
                    // check that clears lbReturn in this method.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 321, null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
                    moTools.FillProcessDetails(dtbl, lnGenoKey, "View Order Link", CEnumerator.Objects.CustomUIGenealogy, lnGenoKey, lsDefaultGenealogy, CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Data);
                    lbReturn = false;
                }

                if (lbReturn)
                {
                    lnReturn = ReturnCode.Successful;
                }
                else
                {
                    lnReturn = ReturnCode.Failure;

                    // On failure the process-detail row is merged into the input so the caller can
                    // read it.
                    oDsInput.Merge(dtbl);

                }
            }
            catch (Exception ex)
            {
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                // An exception becomes message 1 with its text, and Failure is returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGC, 1, loParameters, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                monDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //DESTROY OBJECTS
                monDiagnostic = null;
                loParameters = null;
                moTools = null;
                ldsParms = null;
            }
            return lnReturn;
        }
        //ES-2727 -- End - Genealogy Views - View Order link
    }
}
