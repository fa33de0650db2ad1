/*
 * Serves list-of-values (LOV) work for the number generator, plus one delete-flag update for
 * generated numbers. Each public method starts a CDiagnostics trace, checks its input DataSet,
 * builds SQL text through CSQLManager.GetSQL from module query ids and string values, and runs it
 * through CDBManager using the shared moBaton context. Failures are not thrown to callers: they
 * are queued on moBaton.Messages and reported as ReturnCode.Failure. The GetSchema methods
 * describe the DataSet shape each operation expects. The private ValidateData methods check an
 * incoming DataSet against that same shape through CTools before any database call, and RemoveLOV
 * adds a write-permission check through ValidateRemoveLOV before its delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.OutputType;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        /// <summary>
        /// Mark selected numbers as Deleted from Database
        /// </summary>
        /// <param name="sGeneratedNumbers"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode MarkDeletedNumbers(string sGeneratedNumbers, int iObjectType)
        {
            // Flags the given generated numbers of one object type as deleted unless
            // IsNumberAlreadyUsed reports them as used. In that case nothing is written and
            // Success is still returned. Anything thrown below becomes module message 1 carrying
            // the exception text, and the method returns Failure.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            // Stays Failure unless one of the two success branches below sets it, so early returns
            // and caught exceptions both report Failure.
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDsInput = null;
            List<string> lstMessage = null;
            List<string> lstValues = null;
            string sSQL = string.Empty;
            string sSetStatement = string.Empty;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                // Only null or empty input is rejected here, with message 2; a whitespace-only
                // string passes on to the usage check.
                if (sGeneratedNumbers == null || string.IsNullOrEmpty(sGeneratedNumbers) || sGeneratedNumbers.Length == 0)
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null),
                        "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null
                    );
                    // Returns before IsNumberAlreadyUsed runs, so empty input causes no lookup;
                    // the finally block still closes the trace.
                    return oRet;
                }

                // Check if Number already used
                if (!IsNumberAlreadyUsed(iObjectType, sGeneratedNumbers))
                {
                    // Forming DataSet
                    oDsInput = new DataSet();
                    // One parameter row meaning IS_DELETED = 1, the only column this update
                    // changes.
                    CSQLManager.MakeParm(ref oDsInput, "IS_DELETED", DataTypes.Integer, "1", DBOperators.Equal);

                    // Turns the parameter DataSet into the SET text of the update, passing the
                    // client time zone from moBaton along with it.
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInput);

                    // Order matters: index 0 is the SET text, index 1 the numbers string and index
                    // 2 the object type as text.
                    lstValues = new List<string>();
                    lstValues.Add(sSetStatement);
                    lstValues.Add(sGeneratedNumbers);
                    lstValues.Add(iObjectType.ToString());

                    // The SET list is written into the statement; the number and the object type are bound.
                    sSQL = CSQLManager.GetSQL(Modules.NUMBER_GENERATOR, (int)NumberGenerator.SQL.MarkNumbersAsDeleted, lstValues.GetRange(0, 1));

                    CDBManager oDBMgr = new CDBManager(ref moBaton);
                    // The single SQL entry carries all three lstValues items, in order, as its
                    // Parameter list. Any return code other than Failure counts as success here,
                    // so a non-Failure warning result still leads to Success.
                    if (oDBMgr.ExecuteSQL(new List<Wrench_DataContract.Utilities.SQL> { new Wrench_DataContract.Utilities.SQL { Query = sSQL, Parameter = lstValues } }) != Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        oRet = ReturnCode.Success;
                    }
                }
                else
                {
                    // Numbers already in use are left untouched but the call still reports
                    // Success, so the return code alone does not show whether rows were flagged.
                    oRet = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from GetSQL or the database layer, ends here:
                // module message 1 gets the exception text and oRet keeps Failure.
                lstMessage = new List<string> { ex.Message };
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, lstMessage),
                    "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null
                );
            }
            finally
            {
                // Runs on every exit, including the early return for empty input, so each Begin
                // trace is paired with a Finish.
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                oDsInput = null;
                lstMessage = null;
                lstValues = null;
            }
            return oRet;
        }

        /// <summary>
        /// Fetches the LOV rows for one template block, filtered by the values the caller supplies
        /// for the blocks it depends on. It first runs two queries (block details and block links),
        /// then builds a filter from INPUT_BLOCK_DETAILS when the block is dependent. Finally it
        /// runs the LOV query and returns its result in oDsLovDetails with a copy of the links
        /// table appended. A missing dependent value, missing block data or an exception gives
        /// Failure with a queued message.
        /// </summary>
        public ReturnCode GetLovDetails(DataSet oDsInput, ref DataSet oDsLovDetails)
        {
            //Diagnose
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;

            ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDsDbOutput = null;
            DataTable oDtLinks = null;
            DataRow[] oDrDependentBlock = null;

            List<string> lstMessage = null;
            List<string> lstQueries = null;
            List<string> lstValues = null;
            string sWhereClause = string.Empty;
            // Both ids start at -1 and stay -1 if INPUT_MAIN lacks the column, while a present but
            // unparseable value makes int.TryParse set them to 0.
            int iTemplateId = -1;
            int iBlockId = -1;
            int iCounter = 0;
            int iDependentBlockNo = 0;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                //Validation for Mandatory Input parameters
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables.Contains("INPUT_MAIN") == false
                     || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add
                     (
                            CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null),
                            "", -1, -1, "", 1, null,
                            MessageType.Error, null, ReturnCode.Failure
                     );
                }

                //Mandatory validations 
                if (ValidateDataGetLovDetails(oDsInput) != ReturnCode.Success)
                {
                    // ValidateDataGetLovDetails has already queued its own messages, so this
                    // return adds none.
                    return oRet;
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TEMPLATE_ID"))
                {
                    // Only the first INPUT_MAIN row is read; any further rows are ignored.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BLOCK_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"].ToString(), out iBlockId);
                }
                            
                // Database operations for input datasets

                lstValues = new List<string>() { iTemplateId.ToString(), iBlockId.ToString()};
                // Both queries get the same two values, template id then block id. They are sent
                // together so that one GetData call returns them as table 0 and table 1.
                lstQueries = new List<string>();
                // Query to Fetch Block Details
                lstQueries.Add(CSQLManager.GetSQL(Modules.NUMBER_GENERATOR, (int)NumberGenerator.SQL.GetBlockDetails, lstValues));
                // Query to Fetch Block Dependencies
                lstQueries.Add(CSQLManager.GetSQL(Modules.NUMBER_GENERATOR, (int)NumberGenerator.SQL.GetBlockDependencies, lstValues));

                oDsDbOutput = new DataSet();
                oDBMgr = new CDBManager(ref moBaton);

                //fetch whether block is independent and its dependencies
                oDsDbOutput = oDBMgr.GetData(lstQueries, false);

                // Needs both result tables and at least one block-detail row; otherwise message 53
                // is queued and Failure returned. This check also keeps the Rows[0] read below
                // from running on an empty table.
                if (oDsDbOutput == null || oDsDbOutput.Tables.Count < 2 || oDsDbOutput.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                            CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 53, null),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            MessageType.Error,
                            null,
                            ReturnCode.Failure
                            );
                    return oRet;
                }

                // Post Data Base operations for Fetch Block Data
                oDsDbOutput.Tables[0].TableName = "BLOCK_DETAILS";
                // The renames let later code and the caller reach the tables by name; the copy
                // appended to the output keeps the BLOCK_LINKS name.
                oDsDbOutput.Tables[1].TableName = "BLOCK_LINKS";

                // Added when the query does not return it, so each link row can carry the value
                // the caller supplied for its dependent block.
                if (!oDsDbOutput.Tables["BLOCK_LINKS"].Columns.Contains("DEPENDENT_BLOCK_VALUE"))
                {
                    oDsDbOutput.Tables["BLOCK_LINKS"].Columns.Add("DEPENDENT_BLOCK_VALUE", typeof(string));
                }
                //check if block is independent
                if (
                    oDsDbOutput.Tables["BLOCK_DETAILS"].Rows[0]["IS_INDEPENDENT"].ToString().Equals("0")
                    && oDsDbOutput.Tables["BLOCK_LINKS"] != null
                    && oDsDbOutput.Tables["BLOCK_DETAILS"].Rows.Count > 0)
                {
                    // get the block value for all the dependent links and add it to the output dataset
                    for (iCounter = 0; iCounter < oDsDbOutput.Tables["BLOCK_LINKS"].Rows.Count; iCounter++)
                    {
                        // Filtering runs only for a block whose IS_INDEPENDENT reads as the text
                        // 0; any other value skips it and leaves sWhereClause empty. Each link
                        // row's DEPENDENT_BLOCK_ID is matched against BLOCK_ID in the caller's
                        // INPUT_BLOCK_DETAILS, and only the first matching row is used.
                        oDrDependentBlock = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID = " + oDsDbOutput.Tables["BLOCK_LINKS"].Rows[iCounter]["DEPENDENT_BLOCK_ID"]);

                        // Every link needs a caller-supplied value; a single missing dependency
                        // stops the whole call with message 35 and Failure.
                        if (oDrDependentBlock == null || oDrDependentBlock.Length < 1)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 35, null),
                                "",
                                -1,
                                -1,
                                "",
                                1,
                                null,
                                MessageType.Error,
                                null,
                                ReturnCode.Failure
                                );
                            return oRet;
                        }

                        // Writes the caller's value back into the link row, so the returned links
                        // table shows which value was used for each dependency.
                        oDsDbOutput.Tables["BLOCK_LINKS"].Rows[iCounter]["DEPENDENT_BLOCK_VALUE"] = oDrDependentBlock[0]["BLOCK_VALUE"];

                        // filter the lov values on the dependent block values
                        iDependentBlockNo++;
                        // Suffix numbers follow link row order, counting from 1. For two links
                        // with values X and Y the clause becomes AND
                        // DEPENDENT_BLOCK_VALUE_1=q(X)AND DEPENDENT_BLOCK_VALUE_2=q(Y), where q is
                        // QuoteLovFilterValue; the pieces are joined with no separator between
                        // them.
                        if (sWhereClause.Length == 0)
                        {
                            // The clause holds the value as literal text wrapped by
                            // QuoteLovFilterValue. A value containing the marker text throws there
                            // and ends in the catch below with Failure.
                            sWhereClause = "AND DEPENDENT_BLOCK_VALUE_" + iDependentBlockNo + "=" + QuoteLovFilterValue(oDrDependentBlock[0]["BLOCK_VALUE"]);
                        }
                        else
                        {
                            sWhereClause = sWhereClause + "AND DEPENDENT_BLOCK_VALUE_" + iDependentBlockNo + "=" + QuoteLovFilterValue(oDrDependentBlock[0]["BLOCK_VALUE"]);
                        }
                    }
                }

                //execute query to get the lov value
                lstValues = new List<string>() { iTemplateId.ToString(), iBlockId.ToString(), sWhereClause };
                // The LOV query takes three values: template id, block id and the filter clause,
                // which is empty for an independent block.
                lstQueries = new List<string>();

                // Query to Fetch Block Lov Data               
                lstQueries.Add(CSQLManager.GetSQL(Modules.NUMBER_GENERATOR, (int)NumberGenerator.SQL.GetBlockLovData, lstValues));
                // Replaces whatever DataSet the caller passed in by ref; a null result leaves
                // oDsLovDetails null and still reaches Success.
                oDsLovDetails = oDBMgr.GetData(lstQueries, false);

                if (oDsLovDetails != null && oDsLovDetails.Tables.Count > 0)
                {
                    oDtLinks = new DataTable();
                    // A DataTable can belong to only one DataSet, so the links table is copied
                    // before being added; adding the original, still owned by oDsDbOutput, would
                    // throw.
                    oDtLinks = oDsDbOutput.Tables["BLOCK_LINKS"].Copy();
                    oDsLovDetails.Tables.Add(oDtLinks);
                }

                // Also reached when the LOV query returned nothing, so Success does not imply that
                // any LOV rows exist.
                oRet = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in module message 1, and oRet keeps Failure.
                lstMessage = new List<string> { ex.Message };
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, lstMessage),
                    "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null
                );
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                oDBMgr = null;
                lstQueries = null;
                lstMessage = null;
                lstValues = null;
                oDtLinks = null;
                oDsDbOutput = null;
                oDrDependentBlock = null;
            }
            return oRet;
        }

        /// <summary>
        /// Wraps a value in the marker text *_NCS_SINGLE_QUOTES_* and replaces each apostrophe with
        /// two markers. For O'Brien the result is the marker, O, two markers, Brien, then the
        /// marker. Null or DBNull becomes an empty string through Convert.ToString, giving two
        /// adjacent markers. Input that already holds _NCS_SINGLE_QUOTES_ throws NucleusException
        /// with message 2.
        /// </summary>
        private static string QuoteLovFilterValue(object oValue)
        {
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            string sValue = Convert.ToString(oValue);
            if (sValue.IndexOf("_NCS_SINGLE_QUOTES_", StringComparison.Ordinal) >= 0)
            {
                throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
            }
            return sQuote + sValue.Replace("'", sQuote + sQuote) + sQuote;
        }

        /// <summary>
        /// Describes the input GetLovDetails expects. INPUT_MAIN holds PROCESS_ID, TEMPLATE_ID and
        /// BLOCK_ID, and INPUT_BLOCK_DETAILS holds PROCESS_ID, BLOCK_ID and BLOCK_VALUE, one row
        /// per dependent block value. With no catch, a failure while building reaches the caller as
        /// an exception after the Finish trace.
        /// </summary>
        public DataSet GetSchemaGetLovDetails()
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable oDtSchema = null;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);
                CTools oTools = new CTools(ref moBaton);

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "TEMPLATE_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "BLOCK_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);

                oDsSchema.Tables.Add(oDtSchema);

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_BLOCK_DETAILS";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "BLOCK_ID", DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "BLOCK_VALUE", DataTypes.String, true, false, null, null, null, false, false, 0);

                oDsSchema.Tables.Add(oDtSchema);

                // Set after both tables are added and covers only PROCESS_ID, so the DataTable
                // accepts one INPUT_MAIN row per process id.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);
                oDtSchema = null;
                oDiagnose = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Function validates data in dataset before database call
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataGetLovDetails(DataSet oDsInput)
        {
            // Checks that the DataSet has exactly two tables and that INPUT_MAIN and
            // INPUT_BLOCK_DETAILS match their expected columns through
            // CTools.ValidateInputDataTable. Both tables are checked even when the first fails, so
            // the caller gets every finding in one pass; Success needs both.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            string sExpectedDttable = string.Empty;
            string sExpectedDtcolumns = string.Empty;
            string sExpectedDtPrimaryKeys = string.Empty;
            List<CMessage> outmessages = null;
            List<string> messages = null;
            bool bIsMainValidated = false;
            bool bIsDetailsValidated = false;

            try
            {
                //Diagnose
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                // Null input and a wrong table count throw, landing in the catch below as message
                // 1 that wraps the thrown text.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
                }

                // Exactly two: an extra table fails even when both expected tables are present.
                if (oDsInput.Tables.Count != 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.COMMON_ERRORS_MODULE, 36, null));
                }

                outmessages = new List<CMessage>();
                CTools oCommonToolsObject = new CTools(ref moBaton);

                sExpectedDttable = "INPUT_MAIN";
                sExpectedDtcolumns = "PROCESS_ID,TEMPLATE_ID,BLOCK_ID";
                sExpectedDtPrimaryKeys = "PROCESS_ID,TEMPLATE_ID,BLOCK_ID ";
                // Findings go into outmessages rather than moBaton and are moved over in finally.
                bIsMainValidated = oCommonToolsObject.ValidateInputDataTable(Modules.NUMBER_GENERATOR, ref outmessages, ref oDsInput, sExpectedDttable, sExpectedDtcolumns, sExpectedDtPrimaryKeys);

                sExpectedDttable = "INPUT_BLOCK_DETAILS";
                sExpectedDtcolumns = "PROCESS_ID, BLOCK_ID, BLOCK_VALUE";
                sExpectedDtPrimaryKeys = string.Empty;
                bIsDetailsValidated = oCommonToolsObject.ValidateInputDataTable(Modules.NUMBER_GENERATOR, ref outmessages, ref oDsInput, sExpectedDttable, sExpectedDtcolumns, sExpectedDtPrimaryKeys);

                if (bIsMainValidated && bIsDetailsValidated)
                {
                    oRet = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                messages = new List<string> { ex.Message };
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, messages),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    MessageType.Error,
                    null,
                    ReturnCode.Failure
                    );
            }
            finally
            {
                // Runs on every path, so validation findings reach moBaton even when a later step
                // threw.
                if (outmessages != null && outmessages.Count > 0)
                {
                    moBaton.Messages.AddRange(outmessages);
                }
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                sExpectedDttable = null;
                sExpectedDtcolumns = null;
                sExpectedDtPrimaryKeys = null;
                outmessages = null;
                messages = null;
            }
            return oRet;
        }

        /// <summary>
        /// Describes RemoveLOV's input: a single INPUT_MAIN table with PROCESS_ID and NGEN_LIST_ID,
        /// keyed on PROCESS_ID.
        /// </summary>
        public DataSet GetSchemaRemoveLOV()
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable oDtSchema = null;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);
                CTools oTools = new CTools(ref moBaton);

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "NGEN_LIST_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);

                oDsSchema.Tables.Add(oDtSchema);

                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);
                oDtSchema = null;
                oDiagnose = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Function validates data in dataset before database call
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataRemoveLOV(DataSet oDsInput)
        {
            // Same pattern as ValidateDataGetLovDetails, applied to RemoveLOV's input: exactly one
            // table, INPUT_MAIN with PROCESS_ID and NGEN_LIST_ID, checked through CTools with its
            // findings moved to moBaton in finally.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            string sExpectedDttable = string.Empty;
            string sExpectedDtcolumns = string.Empty;
            string sExpectedDtPrimaryKeys = string.Empty;
            List<CMessage> outmessages = null;
            List<string> messages = null;
            CTools oCommonToolsObject = null;

            try
            {
                //Diagnose
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
                }

                // A second table in the input is rejected here with common error 36, even if
                // INPUT_MAIN itself is valid.
                if (oDsInput.Tables.Count != 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.COMMON_ERRORS_MODULE, 36, null));
                }

                outmessages = new List<CMessage>();
                oCommonToolsObject = new CTools(ref moBaton);

                sExpectedDttable = "INPUT_MAIN";
                sExpectedDtcolumns = "PROCESS_ID,NGEN_LIST_ID";
                sExpectedDtPrimaryKeys = "PROCESS_ID, NGEN_LIST_ID";
                if (oCommonToolsObject.ValidateInputDataTable(Modules.NUMBER_GENERATOR, ref outmessages, ref oDsInput, sExpectedDttable, sExpectedDtcolumns, sExpectedDtPrimaryKeys))
                {
                    oRet = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                messages = new List<string> { ex.Message };
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, messages),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    MessageType.Error,
                    null,
                    ReturnCode.Failure
                    );
            }
            finally
            {
                if (outmessages != null && outmessages.Count > 0)
                {
                    moBaton.Messages.AddRange(outmessages);
                }
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                sExpectedDttable = null;
                sExpectedDtcolumns = null;
                sExpectedDtPrimaryKeys = null;
                outmessages = null;
                messages = null;
                oCommonToolsObject = null;
            }
            return oRet;
        }

        /// <summary>
        /// Function validates the input data set and checks write access
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveLOV(DataSet oDsInput)
        {
            // Gate for RemoveLOV: checks the shape, then the data through ValidateDataRemoveLOV,
            // then write permission. Only a security answer of Yes gives Success; any other answer
            // returns Failure without a message from this method.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            List<string> messages = null;
            try
            {
                //Diagnose
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                //Validation for Mandatory Input parameters
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false
                     || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Thrown into this method's own catch, so the outcome is message 1 wrapping
                    // the text of message 2, with Failure.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
                }

                //Mandatory validations 
                if (ValidateDataRemoveLOV(oDsInput) == ReturnCode.Failure)
                {
                    return oRet;
                }

                // Reached for any data-validation result other than Failure.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Asks for WRITE on the CLIENT object with id 44 for the login name held in
                // moBaton.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.CLIENT, 44, CEnumerator.Masters.Security.WRITE, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Yes)
                {
                    oRet = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                messages = new List<string> { ex.Message };
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, messages),
                    "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null
                );
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                messages = null;
            }
            return oRet;
        }

        /// <summary>
        /// Deletes one LOV entry identified by NGEN_LIST_ID from the first INPUT_MAIN row.
        /// Validation and the permission check run in ValidateRemoveLOV first. Query 2009 is then
        /// built with the id as its only value and executed as plain text, and the method returns
        /// Success only when ExecuteSQL does.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveLOV(DataSet oDsInput)
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            List<string> lstMessage = null;
            List<string> lstValues = null;

            string sSQL = string.Empty;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                //Validation for Mandatory Input parameters
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false
                     || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The same shape check runs again inside ValidateRemoveLOV; here a failure is
                    // thrown and turned into message 1 by this method's catch.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
                }

                //Mandatory validations 
                if (ValidateRemoveLOV(oDsInput) == ReturnCode.Failure)
                {
                    return oRet;
                }

                lstValues = new List<string>();
                // Only the first row's id is used, and extra rows in INPUT_MAIN are ignored; a
                // DBNull id becomes an empty string.
                lstValues.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"].ToString());

                sSQL = CSQLManager.GetSQL(Modules.NUMBER_GENERATOR, 2009, lstValues);

                CDBManager oDBMgr = new CDBManager(ref moBaton);
                // Unlike MarkDeletedNumbers, only an exact Success counts here; any other code
                // leaves Failure.
                if (oDBMgr.ExecuteSQL(sSQL) == ReturnCode.Success)
                {
                    oRet = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                lstMessage = new List<string> { ex.Message };
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, lstMessage),
                    "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null
                );
            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                lstMessage = null;
                lstValues = null;
            }
            return oRet;
        }

        /// <summary>
        /// Describes the create-LOV input checked by ValidateDataCreateLOV. INPUT_MAIN holds the
        /// block plus its new VALUE and DESCRIPTION, and INPUT_DEPENDENT_BLOCK_DETAILS holds a
        /// VALUE per dependent BLOCK_ID.
        /// </summary>
        public DataSet GetSchemaCreateLOV()
        {
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable oDtSchema = null;
            try
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);
                CTools oTools = new CTools(ref moBaton);

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "TEMPLATE_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "BLOCK_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "VALUE", DataTypes.String, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "DESCRIPTION", DataTypes.String, false, false, null, null, null, false, false, 0);

                oDsSchema.Tables.Add(oDtSchema);
                oDtSchema = null;

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_DEPENDENT_BLOCK_DETAILS";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "BLOCK_ID", DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtSchema, "VALUE", DataTypes.String, false, false, null, null, null, false, false, 0);

                oDsSchema.Tables.Add(oDtSchema);

                // Keyed on PROCESS_ID only, set once both tables are in the DataSet; no key is set
                // on the dependent table.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);
                oDtSchema = null;
                oDiagnose = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Function validates data in dataset before database call
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataCreateLOV(DataSet oDsInput)
        {
            // Checks a two-table create-LOV input: INPUT_MAIN with all five columns, also passed
            // as the key list, and INPUT_DEPENDENT_BLOCK_DETAILS. Both checks always run, Success
            // needs both, and findings move to moBaton in finally.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRet = Wrench_Shared.CEnumerator.ReturnCode.Failure;

            string sExpectedDttable = string.Empty;
            string sExpectedDtcolumns = string.Empty;
            string sExpectedDtPrimaryKeys = string.Empty;
            List<CMessage> outmessages = null;
            List<string> messages = null;
            bool bIsMainValidated = false;
            bool bIsUserValidated = false;

            try
            {
                //Diagnose
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Begin);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 2, null));
                }

                // Exactly two tables are required even when the block has no dependencies, so an
                // empty dependent table must still be sent.
                if (oDsInput.Tables.Count != 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.COMMON_ERRORS_MODULE, 36, null));
                }

                outmessages = new List<CMessage>();
                CTools oCommonToolsObject = new CTools(ref moBaton);

                sExpectedDttable = "INPUT_MAIN";
                sExpectedDtcolumns = "PROCESS_ID,TEMPLATE_ID,BLOCK_ID,VALUE,DESCRIPTION";
                sExpectedDtPrimaryKeys = "PROCESS_ID,TEMPLATE_ID,BLOCK_ID,VALUE,DESCRIPTION";
                bIsMainValidated = oCommonToolsObject.ValidateInputDataTable(Modules.NUMBER_GENERATOR, ref outmessages, ref oDsInput, sExpectedDttable, sExpectedDtcolumns, sExpectedDtPrimaryKeys);

                sExpectedDttable = "INPUT_DEPENDENT_BLOCK_DETAILS";
                sExpectedDtcolumns = "PROCESS_ID,BLOCK_ID,VALUE";
                // The key list for the dependent table is passed only when the table exists and
                // has rows. For an absent or empty table it is empty, so such a table is not held
                // to any key columns.
                if (oDsInput.Tables.Contains("INPUT_DEPENDENT_BLOCK_DETAILS") && oDsInput.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].Rows.Count > 0)
                {
                    sExpectedDtPrimaryKeys = "PROCESS_ID,BLOCK_ID,VALUE";
                }
                else
                {
                    sExpectedDtPrimaryKeys = string.Empty;
                }
                // The result joins bIsMainValidated below; each call adds its own findings to the
                // shared outmessages list.
                bIsUserValidated = oCommonToolsObject.ValidateInputDataTable(Modules.NUMBER_GENERATOR, ref outmessages, ref oDsInput, sExpectedDttable, sExpectedDtcolumns, sExpectedDtPrimaryKeys);

                if (bIsMainValidated && bIsUserValidated)
                {
                    oRet = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                messages = new List<string> { ex.Message };
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.NUMBER_GENERATOR, 1, messages),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    MessageType.Error,
                    null,
                    ReturnCode.Failure
                    );
            }
            finally
            {
                if (outmessages != null && outmessages.Count > 0)
                {
                    moBaton.Messages.AddRange(outmessages);
                }
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.Finish);

                oDiagnose = null;
                sExpectedDttable = null;
                sExpectedDtcolumns = null;
                sExpectedDtPrimaryKeys = null;
                outmessages = null;
                messages = null;
            }
            return oRet;
        }
    }
}
