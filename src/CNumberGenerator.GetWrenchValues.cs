/*
 * Builds and runs a block's stored lookup query for a numbering template, and routes schema
 * requests and template maintenance by operation. The ref-DataSet GetWrenchValues checks
 * INPUT_MAIN, loads BLOCK_DETAILS and BLOCK_LINKS in one GetData call, copies each dependent
 * block's entered value from INPUT_BLOCK_DETAILS onto its link row, then passes those rows to the
 * overload. The overload fills <<BLOCK_CODE>> markers, runs the query and returns a single-row
 * value, which the caller stores as GEN_NO. Every method logs Enter and Exit through CDiagnostics,
 * and the ReturnCode methods catch exceptions and report them as messages on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;


namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        #region CNumberGenerator
        /// <summary>
        /// Returns Failure with messages when the input or the template configuration is missing,
        /// otherwise the overload's result, with the query rows left in oDsWrenchValues. The checks
        /// before the early return don't stop at the first problem, so one bad input can add
        /// several INVALID_DATA messages.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetWrenchValues(ref DataSet oDsInput, ref DataSet oDsWrenchValues)
        {
            CDiagnostics l_rxoDiagnostics = new CDiagnostics(ref moBaton);

            // Starts at Success, so a WRENCH block whose query returns zero or several rows still
            // yields Success, and GEN_NO is then simply not written.
            Wrench_Shared.CEnumerator.ReturnCode eRC
                = Wrench_Shared.CEnumerator.ReturnCode.Success;

            DataSet l_rdsTemplate = null;
            DataRow[] l_rdrTemplateBlocks = null;
            DataRow[] l_rdrDependentBlocks = null;
            List<string> lsSQLs = null;
            List<string> lsMessage = null;

            List<string> l_rsKeys = null;
            string sDependentQuery = string.Empty;
            string sSQL = string.Empty;

            int l_riTemplateId = -1;
            int l_riBlockId = -1;
            // Int32.TryParse writes 0 on failure, so a non-numeric IS_INDEPENDENT ends up as 0 and
            // sends the block down the dependent path.
            int iIsIndependent = -1;


            try
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // Validate mandatory i/p.
                if (!(oDsInput != null &&
                    oDsInput.Tables.Count >= 2 &&
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0))
                {
                    eRC = ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                }

                // Runs even when the first check already failed and adds its own INVALID_DATA
                // message, so the same message can appear twice.
                if(ValidateDataWrenchValues(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    eRC = ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                }

                // Validate the mandatory and user provided parameters.
                if (!(Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out l_riTemplateId) &&
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"].ToString(), out l_riBlockId)))
                {
                    eRC = ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                }

                // Validate i/p.
                if (((l_riTemplateId < 0) || (l_riBlockId < 0)))
                {
                    // A non-numeric id was already turned into 0 by TryParse and passes this test,
                    // so only explicitly negative values such as "-1" reach this
                    // INVALID_TEMPLATE_INFO_KEYS message.
                    eRC = ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_TEMPLATE_INFO_KEYS));
                }

                // This is the single exit for all the checks above, so the caller gets every
                // applicable message from one call.
                if (eRC == ReturnCode.Failure)
                {
                    return eRC;
                }

                #region Prepare template queries
                // *
                // * Prepare SELECT statement of BLOCK_DETAILS and BLOCK_LINKS
                // *
                l_rsKeys = new List<string>();
                // The key list is positional, with the template id first and the block id second;
                // for example, template 4 and block 9 give ["4", "9"].
                l_rsKeys.Add(l_riTemplateId.ToString());
                l_rsKeys.Add(l_riBlockId.ToString());

                lsSQLs = new List<string>();

                lsSQLs.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC,
                    (int)Wrench_Shared.CEnumerator.SQLs.LoadTemplatebyTemplateIdandBlockId,
                    l_rsKeys));

                // A fresh list holds only the template id, because the links SQL is keyed by
                // template alone; reusing the old list would also pass the block id.
                l_rsKeys = new List<string>();
                l_rsKeys.Add(l_riTemplateId.ToString());

                lsSQLs.Add(CSQLManager.GetSQL(Modules.BIZ_LOGIC,
                    (int)Wrench_Shared.CEnumerator.SQLs.LoadTemplateBlockLinksbyTemplateId,
                    l_rsKeys));

                #endregion
                CDBManager l_rxoDBManager = new CDBManager(ref moBaton);
                // GetData's result replaces this empty DataSet and its tables are renamed by
                // position, so the block-details SQL must stay first in lsSQLs and the links SQL
                // second.
                l_rdsTemplate = new DataSet();
                // Read Mode with Out Transaction.
                l_rdsTemplate = l_rxoDBManager.GetData(lsSQLs, false);
                //to table Template Block Details
                l_rdsTemplate.Tables[0].TableName = "BLOCK_DETAILS";
                //to table Template Block Links
                l_rdsTemplate.Tables[1].TableName = "BLOCK_LINKS";

                #region populating dependent columns
                // *
                // * Capture the entered block values for the dependent blocks
                // *
                if (!l_rdsTemplate.Tables["BLOCK_LINKS"].Columns.Contains("DEPENDENT_BLOCK_VALUE"))
                {
                    // The extra column lets each link row carry the value the caller entered for
                    // its dependent block; the overload reads it by this name when filling
                    // markers.
                    l_rdsTemplate.Tables["BLOCK_LINKS"].Columns.Add(new DataColumn("DEPENDENT_BLOCK_VALUE", typeof(string)));
                }
                // Fetch whether the block is independent.
                Int32.TryParse(l_rdsTemplate.Tables["BLOCK_DETAILS"].Rows[0]["IS_INDEPENDENT"].ToString(), out iIsIndependent);

                // Check whether the block or template is independent.
                if (iIsIndependent == 0)
                {
                    // Selects the link rows for the requested block; for example, block 9 gives
                    // the filter "BLOCK_ID=9". Select returns the table's own rows, so the values
                    // written to them below land in BLOCK_LINKS.
                    l_rdrDependentBlocks = l_rdsTemplate.Tables["BLOCK_LINKS"].Select("BLOCK_ID=" + l_riBlockId);
                    if (l_rdrDependentBlocks != null ||
                        l_rdrDependentBlocks.Length != 0)
                    {
                        for (int i = 0; i < l_rdrDependentBlocks.Length; i++)
                        {
                            // Finds what the caller entered for that dependent block; if several
                            // INPUT_BLOCK_DETAILS rows share the BLOCK_ID, only the first one's
                            // BLOCK_VALUE is used.
                            l_rdrTemplateBlocks = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + l_rdrDependentBlocks[i]["DEPENDENT_BLOCK_ID"].ToString());
                            if (l_rdrTemplateBlocks == null ||
                                l_rdrTemplateBlocks.Length == 0)
                            {
                                // The first dependent block without an entered value ends the
                                // call, so the later links stay unfilled.
                                eRC = ReturnCode.Failure;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.DEPENDENT_BLOCKS_VALUES_FOR_WRENCH_VALUES_NOT_PROVIDED));
                                return eRC;
                            }
                            else
                            {
                                l_rdrDependentBlocks[i]["DEPENDENT_BLOCK_VALUE"] = l_rdrTemplateBlocks[0]["BLOCK_VALUE"];
                            }
                        }
                    }
                }
                #endregion

                // Only the first BLOCK_DETAILS row is examined, and its BLOCK_TYPE must equal
                // WRENCH ignoring case; any other type ends with WRENCH_TEMPLATE_NOT_CONFIGURED.
                if (l_rdsTemplate.Tables["BLOCK_DETAILS"].Rows[0]["BLOCK_TYPE"].ToString().ToUpper() == "WRENCH")
                {
                    // DEPENDENT_QUERY is the stored SQL text whose <<BLOCK_CODE>> markers the
                    // overload replaces with the values gathered above.
                    sDependentQuery = l_rdsTemplate.Tables["BLOCK_DETAILS"].Rows[0]["DEPENDENT_QUERY"].ToString();

                    // Validate sDependentQuery.
                    if (DBNull.Value.Equals(sDependentQuery) || sDependentQuery.Length <= 0)
                    {
                        // An empty query fails here without adding a message to moBaton.
                        eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        return eRC;
                    }

                    // Fetch the WRENCH values based on template and block id.
                    if (GetWrenchValues(l_riTemplateId, (int)l_rdsTemplate.Tables["BLOCK_DETAILS"].Rows[0]["BLOCK_ID"], iIsIndependent, sDependentQuery, l_rdrDependentBlocks, ref sSQL, ref oDsWrenchValues) != ReturnCode.Success)
                    {
                        // The overload records its own messages, so only the return code is set
                        // here.
                        eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        return eRC;
                    }

                    // Despite its name, sSQL holds the value the overload read from a one-row
                    // result, not SQL text; it stays empty when the result had zero or several
                    // rows.
                    if (sSQL.Length > 0)
                    {
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GEN_NO"))
                        {
                            // GEN_NO is added to the caller's INPUT_MAIN on demand and written
                            // only into row 0. The DataSet object is shared with the caller, so
                            // the caller sees both the column and the value.
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add(new DataColumn("GEN_NO", typeof(string)));
                        }

                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"] = sSQL;
                    }
                }
                else
                {
                    eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.WRENCH_TEMPLATE_NOT_CONFIGURED));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a missing table or column, becomes Failure
                // plus an EXCEPTION message carrying ex.Message; nothing is rethrown.
                eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.EXCEPTION, lsMessage));
            }
            finally
            {
                // Runs on every path, including the early returns inside try, so each Enter is
                // matched by an Exit.
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                l_rxoDiagnostics = null;
                l_rdsTemplate = null;
                l_rdrTemplateBlocks = null;
                l_rdrDependentBlocks = null;
                l_rsKeys = null;
                lsSQLs = null;
                lsMessage = null;
            }

            return eRC;
        }
        /// <summary>
        /// Replaces each dependent block's &lt;&lt;BLOCK_CODE&gt;&gt; marker in sQuery, strips the
        /// asterisk from "*SELECT", runs the query into oDsWrenchValues, and puts the first cell of
        /// a one-row result into rsGenNo. oDrDepBlocks is read only when iIsIndependent is 0, and
        /// its rows must then carry the DATA_TYPE, BLOCK_CODE and DEPENDENT_BLOCK_VALUE columns.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetWrenchValues(int iTemplateId, int iBlockId, int iIsIndependent, string sQuery, DataRow[] oDrDepBlocks, ref string rsGenNo, ref DataSet oDsWrenchValues)
        {
            CDiagnostics l_rxoDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager l_rxoDBManager = null;

            // Starts at Failure, unlike the caller, and turns to Success only once the query
            // returns at least one table.
            Wrench_Shared.CEnumerator.ReturnCode eRC
                    = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            string l_rsFormatedvalue = string.Empty;
            List<string> lsMessage = null;

            try
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // Validate i/p.
                if (!((iTemplateId >= 0) &&
                    (iBlockId >= 0) &&
                    (sQuery.Length > 0)))
                {
                    // The message is recorded but the method carries on, and the query outcome
                    // below decides the return code.
                    eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                }

                //format the value
                #region FormatValue
                // Form Dependent query & if avaiable
                if (iIsIndependent == 0)
                {
                    for (int i = 0; i < oDrDepBlocks.Length; i++)
                    {
                        // NUMERIC values are inserted unquoted. The trimmed text itself is used
                        // when it parses as a plain signed decimal in the invariant culture, so "
                        // -12.50 " becomes -12.50. Values such as "1,000", "1e3" or an empty value
                        // become the word NULL.
                        if (oDrDepBlocks[i]["DATA_TYPE"].ToString().ToUpper() == "NUMERIC")
                        {
                            l_rsFormatedvalue = oDrDepBlocks[i]["DEPENDENT_BLOCK_VALUE"].ToString().Trim();
                            decimal l_rdNumber;
                            if (!decimal.TryParse(l_rsFormatedvalue, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out l_rdNumber))
                            {
                                l_rsFormatedvalue = "NULL";
                            }
                        }
                        else if (oDrDepBlocks[i]["DATA_TYPE"].ToString().ToUpper() == "ALPHABET")
                        {
                            // ALPHABET values are wrapped in single quotes with each inner quote
                            // doubled, so it's becomes 'it''s'.
                            l_rsFormatedvalue = "'" + oDrDepBlocks[i]["DEPENDENT_BLOCK_VALUE"].ToString().Replace("'", "''") + "'";
                        }
                        // Replaces every occurrence of the marker, matching BLOCK_CODE
                        // case-sensitively. For example, BLOCK_CODE DEPT with the value 12 turns
                        // "WHERE D = <<DEPT>>" into "WHERE D = 12".
                        sQuery = sQuery.Replace("<<" + oDrDepBlocks[i]["BLOCK_CODE"].ToString() + ">>", l_rsFormatedvalue);
                    }
                }
                #endregion

                // Remove the "*" in front of SELECT before running the query.
                #region update the query
                l_rxoDBManager = new CDBManager(ref moBaton);

                // Matches "*SELECT" in any letter case at every position, so "*select a from t"
                // becomes "SELECT a from t".
                sQuery = Regex.Replace(sQuery,
                                "\\*SELECT", "SELECT",
                                RegexOptions.IgnoreCase
                                );

                #endregion

                // Read Mode with Out Transaction.
                oDsWrenchValues = l_rxoDBManager.GetData(sQuery, false);

                // Success needs only a returned table; a result with zero rows still counts.
                if (oDsWrenchValues != null && oDsWrenchValues.Tables.Count > 0)
                {
                    eRC = ReturnCode.Success;
                }
                // Exactly one row makes its first column the generated value: a single row holding
                // "A-0042" sets rsGenNo to "A-0042". With two or more rows, rsGenNo keeps the
                // caller's value and all rows stay in oDsWrenchValues.
                if (oDsWrenchValues.Tables[0].Rows.Count == 1)
                {
                    rsGenNo = oDsWrenchValues.Tables[0].Rows[0][0].ToString();
                    eRC = ReturnCode.Success;
                }
            }

            catch (Exception ex)
            {
                eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.EXCEPTION, lsMessage));
            }
            finally
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                l_rxoDiagnostics = null;
                l_rxoDBManager = null;
                lsMessage = null;
            }
            return eRC;
        }
        /// <summary>
        /// Picks the schema builder for the operation and returns Success only when roDsSchema ends
        /// up with at least one table. An unknown operation adds INVALID_DATA and leaves roDsSchema
        /// as it was passed in, so the final table check then applies to the caller's own DataSet.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetSchemaManageNumberingTemplate(Wrench_Shared.CEnumerator.NumberGenerator.Operations eOperation, ref DataSet roDsSchema)
        {
            CDiagnostics l_rxoDiagnostics = new CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode eRC
                    = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> lsMessage = null;

            try
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                switch (eOperation)
                {
                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Create:
                        roDsSchema = GetSchemaCreateNumberingTemplate();
                        break;

                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Update:
                        roDsSchema = GetSchemaUpdateNumberingTemplate();
                        break;

                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Delete:
                        roDsSchema = GetSchemaRemoveNumberingTemplate();
                        break;

                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                        break;
                }

                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eRC = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // eRC becomes Success only in the last step of try, so any exception leaves it at
                // Failure.
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.EXCEPTION, lsMessage));
            }
            finally
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                l_rxoDiagnostics = null;
                lsMessage = null;
            }

            return eRC;
        }
        /// <summary>
        /// Checks that an input DataSet was given, hands it to the create, update or remove routine
        /// for the operation, and returns that routine's code. A null input or an unknown operation
        /// returns Failure with INVALID_DATA, and an exception from a routine leaves eRC at its
        /// initial Failure.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageNumberingTemplate(Wrench_Shared.CEnumerator.NumberGenerator.Operations eOperation, ref DataSet oDsInput)
        {
            CDiagnostics l_rxoDiagnostics = new CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode eRC
                    = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> lsMessage = null;

            try
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                    // The finally block still logs the Exit for this early return.
                    return eRC;
                }

                switch (eOperation)
                {
                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Create:
                        eRC = CreateNumberingTemplate(ref oDsInput);
                        break;

                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Update:
                        eRC = UpdateNumberingTemplate(ref oDsInput);
                        break;

                    case Wrench_Shared.CEnumerator.NumberGenerator.Operations.Delete:
                        eRC = RemoveNumberingTemplate(ref oDsInput);
                        break;

                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                        break;
                }
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.EXCEPTION, lsMessage));
            }
            finally
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                l_rxoDiagnostics = null;
                lsMessage = null;
            }

            return eRC;
        }
        #endregion
        #region GetSchemas
        /// <summary>
        /// Builds an empty input DataSet with INPUT_MAIN, INPUT_BLOCK_DETAILS and
        /// INPUT_DEPENDENT_DETAILS, whose names and columns match the ones
        /// ValidateDataGenerateNumber checks. There is no catch, so an exception from CTools
        /// reaches the caller after the Exit is logged.
        /// </summary>
        public DataSet GetSchemaGenerateNumber()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataTable oDataTable = null;
            DataSet roDsSchema = new DataSet();

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);

                // Input Main.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, false);
                oTools.AddInputDataColumn(ref oDataTable, "TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDataTable, "CONSIDER_UNUSED_NUMBER", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);

                roDsSchema.Tables.Add(oDataTable);

                // Input Block Details.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_BLOCK_DETAILS";

                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, false);
                oTools.AddInputDataColumn(ref oDataTable, "BLOCK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDataTable, "BLOCK_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String);

                roDsSchema.Tables.Add(oDataTable);

                // Input Dependent Block Details.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_DEPENDENT_DETAILS";

                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric, false);
                oTools.AddInputDataColumn(ref oDataTable, "BLOCK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDataTable, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Numeric);
                oTools.AddInputDataColumn(ref oDataTable, "TRANS_TYPE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String);


                // Once the third table is added, INPUT_MAIN gets PROCESS_ID as its primary key, so
                // adding two INPUT_MAIN rows with the same PROCESS_ID throws a
                // ConstraintException.
                roDsSchema.Tables.Add(oDataTable);
                // PrimaryKey PROCESSID
                roDsSchema.Tables["INPUT_MAIN"].PrimaryKey =
                        new DataColumn[] { roDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);

                oDataTable = null;
                oDiagnostics = null;
            }
            return roDsSchema;
        }
        #endregion

        #region Validations
        /// <summary>
        /// Requires exactly three tables and checks each one against its expected column list, with
        /// PROCESS_ID and TEMPLATE_ID also passed as keys for INPUT_MAIN. Returns Success only when
        /// all three tables pass.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataGenerateNumber(DataSet oDsInput)
        {

            CDiagnostics l_rxoDiagnostics = new CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode eRC
                    = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            string l_rsTableName = string.Empty;
            string l_rsInputSchema = string.Empty;
            string l_rsKeys = string.Empty;

            List<CMessage> msgs = null;
            List<string> lsMessage = null;
            bool l_riMainValidated = false;
            bool l_riVelocityValidated = false;
            bool l_riRolesValidated = false;
            try
            {
                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // Both structural failures are thrown and then caught by this method's own catch,
                // so they surface as an EXCEPTION message carrying ex.Message and a Failure
                // result.
                if (oDsInput == null)
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.INVALID_DATA));
                if (oDsInput.Tables.Count != 3)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, (int)Wrench_Shared.CEnumerator.Messages.THREE_TABLE_NOT_AVAIL));
                }

                msgs = new List<CMessage>();
                CTools l_roTools = new CTools(ref moBaton);

                // Input Main.
                l_rsTableName = "INPUT_MAIN";
                l_rsInputSchema = "PROCESS_ID, TEMPLATE_ID,CONSIDER_UNUSED_NUMBER";

                l_rsKeys = "PROCESS_ID, TEMPLATE_ID";
                // All three tables are validated even when an earlier one fails, so msgs gathers
                // every table's problems in one pass.
                l_riMainValidated = l_roTools.ValidateInputDataTable(Modules.BIZ_LOGIC, ref msgs, ref oDsInput, l_rsTableName, l_rsInputSchema, l_rsKeys);

                // Input Block Details.
                l_rsTableName = "INPUT_BLOCK_DETAILS";
                l_rsInputSchema = "PROCESS_ID, BLOCK_ID, BLOCK_VALUE";

                l_riVelocityValidated = l_roTools.ValidateInputDataTable(Modules.BIZ_LOGIC, ref msgs, ref oDsInput, l_rsTableName, l_rsInputSchema);

                // Input Dependent Details.
                l_rsTableName = "INPUT_DEPENDENT_DETAILS";
                l_rsInputSchema = "PROCESS_ID, BLOCK_ID, ORDER_ID, TRANS_TYPE_CODE";

                l_riRolesValidated = l_roTools.ValidateInputDataTable(Modules.BIZ_LOGIC, ref msgs, ref oDsInput, l_rsTableName, l_rsInputSchema);

                if (l_riMainValidated)
                    if (l_riVelocityValidated)
                        if (l_riRolesValidated)
                        {
                            eRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
                        }
            }
            catch (Exception ex)
            {
                lsMessage = new List<string>();
                lsMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, (int)Wrench_Shared.CEnumerator.Messages.EXCEPTION, lsMessage));
                eRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The collected validation messages are moved to moBaton here, so they are kept
                // even when an exception ended the try early.
                if (msgs != null && msgs.Count > 0)
                    moBaton.Messages.AddRange(msgs);

                l_rxoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                l_rxoDiagnostics = null;

                l_rsTableName = null;
                l_rsInputSchema = null;
                l_rsKeys = null;

                msgs = null;
                lsMessage = null;
            }

            return eRC;
        }
        #endregion
    }
}
