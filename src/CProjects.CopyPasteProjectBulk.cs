/*
 * Builds the DataSet input shape for a bulk project copy and runs that copy one process row at a
 * time. It also builds and checks the input for copying a project rule set. CopyPasteProjectBulk
 * pulls each row's input out with GetSingleProcessInputData and rebuilds it on a clone of
 * GetSchemaCopyPasteProject. It passes the row to CopyPasteProject, writes the status, message and
 * ORDER_ID back onto the caller's dataset, and reports progress through UpdateBulkOperation.
 * ValidateCopyPasteProjectRule first runs ValidateDataCopyPasteProjectRule, then the database and
 * security checks. All methods report through the shared moBaton.Messages and mark BLStart/BLEnd
 * diagnosis around their work.
 */
namespace PelvaNix
{
    public partial class CProjects
    {

        /// <summary>
        /// Returns an empty input set: INPUT_MAIN holds one row per project to copy, and
        /// PROJECT_PROPERTIES lists property codes against a PROCESS_ID. There is no catch, so an
        /// exception while building columns reaches the caller, but the finally still records
        /// BLEnd.
        /// </summary>
        public System.Data.DataSet GetSchemaCopyPasteProjectBulk()
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            System.Data.DataSet loDS = null;
            System.Data.DataTable loDT = null;
            try
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLStart);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref this.moBaton);

                loDS = new System.Data.DataSet();

                loDT = new System.Data.DataTable();
                loDT.TableName = "INPUT_MAIN";
                loTools.
                    AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    false, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "SOURCE_ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "ORDER_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "ORDER_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "END_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "DESTINATION_ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    true, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "BULK_OPERATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    true, false, null, null, null, false, false);
                loDS.Tables.Add(loDT);

                // PROJECT_PROPERTIES gets no primary key, so one PROCESS_ID may appear in several
                // rows, one per property code.
                loDT = new System.Data.DataTable();
                loDT.TableName = "PROJECT_PROPERTIES";
                loTools.
                    AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    false, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "PROPERTY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    true, false, null, null, null, false, false);
                loDS.Tables.Add(loDT);

                // With PROCESS_ID as the key, the DataTable rejects a second row with the same id.
                // If the caller's INPUT_MAIN keeps this key, the Merge in CopyPasteProjectBulk
                // updates the matching row instead of appending a new one.
                loDS.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] {
                    loDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
            }
            finally
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLEnd);
                loDiag = null;
                loDT = null;
            }
            return loDS;
        }

        /// <summary>
        /// Copies each INPUT_MAIN row as its own project and returns the result of the last
        /// CopyPasteProject call. The aggregate status worked out after the loop only goes to the
        /// bulk operation record.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CopyPasteProjectBulk(System.Data.DataSet roDsInput)
        {
            PelvaNix.CUtility loLogic = new PelvaNix.CUtility(ref this.moBaton);
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode loRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnknownError;
            try
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLStart);
                // The input needs a non-empty INPUT_MAIN with a PROCESS_ID column. Otherwise
                // Common message 2 is added and UnknownError is returned before any copy or bulk
                // update.
                if (roDsInput == null ||
                    !roDsInput.Tables.Contains("INPUT_MAIN") ||
                    roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 ||
                    !roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 2));
                    loRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnknownError;
                    return loRetVal;
                }
                else
                {
                    Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref this.moBaton);

                    // Provides the target table for the per-row PROCESS_DETAILS merge further
                    // down, which indexes roDsInput.Tables["PROCESS_DETAILS"] directly.
                    if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        System.Data.DataTable loTable = new System.Data.DataTable();
                        loTable = loTools.CreateTableProcessDetails();
                        roDsInput.Tables.Add(loTable);
                    }

                    // Read once, so any rows that merging adds to INPUT_MAIN during the loop don't
                    // extend the iteration.
                    int liTotalCount = roDsInput.Tables["INPUT_MAIN"].Rows.Count;

                    // A value of -1 means no bulk tracking; progress and status updates run only
                    // when the id is above 0.
                    int liBulkOperationID = -1;

                    System.Data.DataSet loDsBulkOperation = null;
                    System.Data.DataRow loDr = null;

                    if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        // Only row 0's BULK_OPERATION_ID is read, so one call reports to a single
                        // bulk operation. A non-numeric or empty value makes TryParse yield 0. The
                        // TOTAL_COUNT update below is still sent, but later progress and status
                        // updates are skipped.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out liBulkOperationID);

                        loDsBulkOperation = new System.Data.DataSet();
                        loDsBulkOperation = loLogic.GetSchemaBulkOperation();
                        loDr = loDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID 1 identifies the single row of this bulk-operation request
                        // and has no link to the input's process ids.
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = liBulkOperationID;
                        loDr["TOTAL_COUNT"] = liTotalCount;

                        loDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);

                        // TOTAL_COUNT is recorded before any copy starts. For example, with three
                        // input rows it is set to 3, and PROCESS_COUNT then goes 1, 2, 3.
                        loLogic.UpdateBulkOperation(loDsBulkOperation);
                    }

                    // Fetched once outside the loop. Each row gets its own Clone, which copies the
                    // tables and columns but no rows, so every copy starts from an empty
                    // INPUT_MAIN.
                    System.Data.DataSet loDsSchema = this.GetSchemaCopyPasteProject();

                    for (int i = 0; i < liTotalCount; i++)
                    {
                        string lsProcessMessage = string.Empty;

                        int liSourceOrderID = -1;
                        int liProcessID = -1;
                        int lProperty = -1;

                        System.Data.DataSet loDS = new System.Data.DataSet();
                        System.Data.DataSet loOutDS = new System.Data.DataSet();
                        System.Collections.Generic.List<Wrench_Shared.CEnumerator.Project.ProjectProperties> loPropertyList = new System.Collections.Generic.List<Wrench_Shared.CEnumerator.Project.ProjectProperties>();

                        // loDS holds only this process id's input. The code below reads its
                        // INPUT_MAIN row 0 and any PROJECT_PROPERTIES rows it carries.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out liProcessID);
                        loDS = loTools.GetSingleProcessInputData<System.Data.DataSet>(liProcessID, roDsInput, true);

                        // An empty or DBNull SOURCE_ORDER_ID turns into an empty string, and
                        // TryParse then gives 0.
                        int.TryParse(loDS.Tables["INPUT_MAIN"].Rows[0]["SOURCE_ORDER_ID"].ToString(), out liSourceOrderID);

                        loOutDS = new System.Data.DataSet();
                        loOutDS = loDsSchema.Clone();
                        // Only PROCESS_ID, ORDER_NO, ORDER_DESCRIPTION, START_DATE and END_DATE
                        // are carried into the rebuilt row. The source order is passed to
                        // CopyPasteProject as a separate argument.
                        loDr = loOutDS.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = liProcessID;
                        loDr["ORDER_NO"] = loDS.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"];
                        loDr["ORDER_DESCRIPTION"] = loDS.Tables["INPUT_MAIN"].Rows[0]["ORDER_DESCRIPTION"];
                        loDr["START_DATE"] = loDS.Tables["INPUT_MAIN"].Rows[0]["START_DATE"];
                        loDr["END_DATE"] = loDS.Tables["INPUT_MAIN"].Rows[0]["END_DATE"];

                        loOutDS.Tables["INPUT_MAIN"].Rows.Add(loDr);

                        // Property codes are gathered only when the single-process set has rows in
                        // PROJECT_PROPERTIES.
                        if (loDS.Tables.Count > 1 && loDS.Tables["PROJECT_PROPERTIES"].Rows.Count > 0)
                        {
                            for (int x = 0; x < loDS.Tables["PROJECT_PROPERTIES"].Rows.Count; x++)
                            {
                                int.TryParse(loDS.Tables["PROJECT_PROPERTIES"].Rows[x]["PROPERTY"].ToString(), out lProperty);
                                // Each code must be a defined ProjectProperties value, and repeats
                                // are dropped, so codes 2, 2, 5 become the list 2, 5.
                                if (System.Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Project.ProjectProperties), lProperty))
                                {
                                    if (!loPropertyList.Contains((Wrench_Shared.CEnumerator.Project.ProjectProperties)lProperty))
                                    {
                                        loPropertyList.Add((Wrench_Shared.CEnumerator.Project.ProjectProperties)lProperty);
                                    }
                                }
                                else
                                {
                                    // An undefined code ends the whole batch at once. Rows already
                                    // copied stay copied, later rows are not processed, and the
                                    // final status and bulk-operation steps are skipped.
                                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 203));
                                    return loRetVal;
                                }
                            }
                        }

                        // With bulk tracking, CopyPasteProject receives the rebuilt loOutDS;
                        // without it, it receives loDS in the caller's own column shape.
                        if (liBulkOperationID > 0)
                        {
                            loRetVal = this.CopyPasteProject(liSourceOrderID, loOutDS, loPropertyList);

                            loDsBulkOperation = new System.Data.DataSet();
                            loDsBulkOperation = loLogic.GetSchemaBulkOperation();
                            loDr = loDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = 1;
                            loDr["BULK_OPERATION_ID"] = liBulkOperationID;
                            // Counts rows handled so far, including the current one, whether or
                            // not its copy succeeded.
                            loDr["PROCESS_COUNT"] = (i + 1);

                            loDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);

                            loLogic.UpdateBulkOperation(loDsBulkOperation);
                        }
                        else
                        {
                            loRetVal = this.CopyPasteProject(liSourceOrderID, loDS, loPropertyList);
                        }

                        lsProcessMessage = string.Empty;
                        // Fills lsProcessMessage with the messages for this process id; the text
                        // is stored in _NUCLEUS_ERROR_MESSAGE_ below.
                        loTools.ManageMessage(liProcessID, ref lsProcessMessage);

                        this.moBaton.Messages.ProcessId = liProcessID;

                        // The status columns are added only when missing. The status is stored as
                        // the return code's integer value, which is what the Select filter after
                        // the loop compares against.
                        if (!loDS.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            loDS.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                        }
                        loDS.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)loRetVal;

                        if (!loDS.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        {
                            loDS.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                        }
                        loDS.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = lsProcessMessage;

                        if (!loDS.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                        {
                            loDS.Tables["INPUT_MAIN"].Columns.Add("ORDER_ID", typeof(int));
                        }
                        // ORDER_ID is copied only when the rebuilt set has that column, and the
                        // int cast expects CopyPasteProject to have filled it.
                        if (loOutDS.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                        {
                            loDS.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = (int)loOutDS.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"];
                        }

                        // Writing each row back keeps status, message and ORDER_ID on the caller's
                        // INPUT_MAIN. The failure count after the loop is read from there.
                        roDsInput.Tables["INPUT_MAIN"].Merge(loDS.Tables["INPUT_MAIN"]);
                        if (loDS.Tables.Contains("PROCESS_DETAILS"))
                        {
                            roDsInput.Tables["PROCESS_DETAILS"].Merge(loDS.Tables["PROCESS_DETAILS"]);
                        }

                        // Once any row fails, ProcessStatus is set to UnknownError, and no later
                        // success in this loop resets it.
                        if (loRetVal == Wrench_Shared.CEnumerator.ReturnCode.UnknownError)
                        {
                            this.moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.UnknownError;
                        }
                    }

                    // Every branch below assigns liStatus, so this starting value is never
                    // reported.
                    int liStatus = -5;
                    System.Data.DataRow[] loDRFail = null;
                    // Examples: 3 rows with 1 failure give SaveSuccessPartialError; 3 failures out
                    // of 3 give UnknownError; no failures give Success.
                    loDRFail = roDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)Wrench_Shared.CEnumerator.ReturnCode.Success).ToString());
                    if (loDRFail.Length != 0)
                    {
                        if (loDRFail.Length == roDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            liStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.UnknownError;
                        }
                        else
                        {
                            liStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.SaveSuccessPartialError;
                        }
                    }
                    else
                    {
                        liStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }

                    // This last bulk update records the aggregate status once every row has been
                    // handled.
                    if (liBulkOperationID > 0)
                    {
                        loDsBulkOperation = new System.Data.DataSet();
                        loDsBulkOperation = loLogic.GetSchemaBulkOperation();
                        loDr = loDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = liBulkOperationID;
                        loDr["PROCESS_STATUS"] = liStatus;

                        loDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);

                        loLogic.UpdateBulkOperation(loDsBulkOperation);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The raw exception text is added to the messages, and the method returns whatever
                // loRetVal last held.
                this.moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLEnd);
                loDiag = null;
            }
            return loRetVal;
        }

        /// <summary>
        /// Returns an empty single-table input for copying a rule set. Its four columns match the
        /// column lists checked in ValidateDataCopyPasteProjectRule.
        /// </summary>
        public System.Data.DataSet GetSchemaCopyPasteProjectRule()
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            System.Data.DataSet loDS = null;
            System.Data.DataTable loDT = null;
            try
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLStart);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref this.moBaton);

                loDS = new System.Data.DataSet();

                loDT = new System.Data.DataTable();
                loDT.TableName = "INPUT_MAIN";
                loTools.
                    AddInputDataColumn(ref loDT, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    false, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    false, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int,
                    false, false, null, null, null, false, false);
                loTools.
                    AddInputDataColumn(ref loDT, "RULE_SET_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                    true, false, null, null, null, false, false);
                loDS.Tables.Add(loDT);

                loDS.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] {
                    loDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
            }
            finally
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLEnd);
                loDiag = null;
                loDT = null;
            }
            return loDS;
        }

        /// <summary>
        /// Checks the input's shape and required values and returns Success only when
        /// ValidateInputDataTable passes. A null input returns UnknownError without adding any
        /// message.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateDataCopyPasteProjectRule(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode loRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnknownError;

            string lsInputXSDStructure = string.Empty;
            string lsColumnsToBeValidated = string.Empty;
            string lsEmptyColumns = string.Empty;

            System.Collections.Generic.List<Wrench_Shared.CMessage> loMessages = null;
            System.Collections.Generic.List<string> loParams = null;

            try
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLStart);
                if (oDsInput != null)
                {
                    loMessages = new System.Collections.Generic.List<Wrench_Shared.CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RuleManagement, 36));
                        return loRetVal;
                    }

                    Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref this.moBaton);

                    System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

                    lsInputXSDStructure = "INPUT_MAIN";

                    // RULE_SET_NAME is checked as a column but left out of lsEmptyColumns.
                    // ValidateCopyPasteProjectRule skips its name check when the name is empty.
                    strBuilder.Append("PROCESS_ID,ORDER_ID,RULE_SET_ID,RULE_SET_NAME");
                    lsColumnsToBeValidated = strBuilder.ToString();

                    strBuilder = new System.Text.StringBuilder();
                    strBuilder.Append("PROCESS_ID,ORDER_ID,RULE_SET_ID");
                    lsEmptyColumns = strBuilder.ToString();

                    // ValidateInputDataTable puts its messages into loMessages rather than
                    // straight onto the baton.
                    if (loTools.
                        ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Project, ref loMessages, ref oDsInput, lsInputXSDStructure,
                        lsColumnsToBeValidated, lsEmptyColumns, null))
                    {
                        loRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (System.Exception ex)
            {
                loParams = new System.Collections.Generic.List<string>();
                loParams.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 1, loParams));
            }
            finally
            {
                // The messages are copied in the finally, so they are reported whether validation
                // passed, failed or threw.
                if (loMessages != null && loMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(loMessages);
                }
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLEnd);
                loDiag = null;
                loMessages = null;
                lsColumnsToBeValidated = null;
                loParams = null;
            }
            return loRetVal;
        }

        /// <summary>
        /// The checks run in order: input structure, field validation, that the order exists, that
        /// the rule set exists, that the new name is not already used on the order, then security.
        /// The first failure returns UnknownError.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateCopyPasteProjectRule(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Shared.CEnumerator.ReturnCode loRetVal = Wrench_Shared.CEnumerator.ReturnCode.UnknownError;

            Wrench_Utilities.CDBManager loDB = null;
            PelvaNix.CUtility loLogic = new PelvaNix.CUtility(ref this.moBaton);
            PelvaNix.CSecurity loSecurity = null;

            System.Data.DataSet loDs = null;
            System.Collections.Generic.List<string> loParams = null;

            int liOrderID = -1;
            int liRuleSetID = -1;
            try
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLStart);
                // The thrown NucleusException is caught below and reported as Project message 1,
                // with the exception text as its parameter.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 2));
                }

                // Only UnknownError counts as failure here; any other return code lets the checks
                // continue.
                if (ValidateDataCopyPasteProjectRule(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.UnknownError)
                {
                    return loRetVal;
                }

                loDB = new Wrench_Utilities.CDBManager(ref this.moBaton);

                // Only row 0 is checked, so a multi-row input is validated by its first row alone.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liOrderID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out liRuleSetID);

                // Checking Source is existed or not
                loDs = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.
                        MakeParm(ref loDs, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, liOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                // Counts ORDER_MASTER rows with ORDER_ID equal to the input id; a count of 0 adds
                // Project message 11.
                if (loDB.GetRowCount("ORDER_MASTER", "ORDER_ID", loDs) == 0)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 11));
                    return loRetVal;
                }

                // Checking Source rule set is existed or not
                loDs = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.
                        MakeParm(ref loDs, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, liRuleSetID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                // The rule set is looked up by RULE_SET_ID alone, not by the order it belongs to.
                if (loDB.GetRowCount("ORDER_RULE_SET_MSTR", "RULE_SET_ID", loDs) == 0)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 93));
                    return loRetVal;
                }

                // Checking rule set is existed or not
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_NAME"].ToString().Length > 0)
                {
                    // A name counts as taken when the same order already has a rule set with that
                    // RULE_SET_NAME; a match adds Project message 40.
                    loDs = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.
                            MakeParm(ref loDs, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, liOrderID.ToString(),
                            Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.
                            MakeParm(ref loDs, "RULE_SET_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_NAME"].ToString(),
                            Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    if (loDB.GetRowCount("ORDER_RULE_SET_MSTR", "RULE_SET_ID", loDs) > 0)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 40));
                        return loRetVal;
                    }
                }

                // The login name is upper-cased before comparing, so "admin" and "Admin" also skip
                // the security check.
                loSecurity = new PelvaNix.CSecurity(ref this.moBaton);
                // if user is Admin, don't check security
                if (!this.moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    // The user needs SaveChanges access on the order. Any result other than
                    // Granted returns UnknownError without adding a message here.
                    if (loSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Project.Security>(Wrench_Shared.CEnumerator.Objects.Project, liOrderID,
                        Wrench_Shared.CEnumerator.Project.Security.SaveChanges, this.moBaton.msLoginName) !=
                        Wrench_Shared.CEnumerator.SecurityAccess.Granted)
                    {
                        return loRetVal;
                    }
                }
                // Reached only when every check passed; the finally still runs after this return.
                return Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception ex)
            {
                loParams = new System.Collections.Generic.List<string>();
                loParams.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 1, loParams));
            }
            finally
            {
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.BLEnd);
                loDiag = null;
                loDB = null;
                loDs = null;
                loParams = null;
                loSecurity = null;
            }
            return loRetVal;
        }
    }
}
