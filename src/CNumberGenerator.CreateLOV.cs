/*
 * Validates and stores a new list-of-values entry for a value block in a number-generator
 * template, and defines and checks the input shape for updating one. CreateLOV checks the input
 * shape, then calls ValidateCreateLOV, which calls ValidateDataCreateLOV and then runs a
 * permission check, block lookups, dependent-block checks and a duplicate check. If all pass,
 * CreateLOV takes a new id from GetNextId, builds a parameter set for NGEN_LIST_VALUE, executes
 * the built statement and writes the id back into INPUT_MAIN. Each method reports problems by
 * adding to the shared moBaton.Messages. A caught exception becomes an MSGIDX_INCOMPLETE message,
 * so callers receive Fail rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        #region Create LOV

        /// <summary>
        /// Returns Success only if every check leaves llValidationSucceeded true. Most checks keep
        /// running after a failure, so one call can report several problems. A missing input shape,
        /// a failed ValidateDataCreateLOV, or a missing block ends the method at once.
        /// </summary>
        CEnumerator.ReturnCode ValidateCreateLOV(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnReturn = CEnumerator.ReturnCode.Fail;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDsResults = null, oDsSQLs = null;
            DataRow[] oDrArray = null;
            List<String> aParametersList = null, aParameterSQLs=null, aParms = null;
            List<Wrench_DataContract.Utilities.SQL> aDependencySQLs = null;
            String lsDependentBlockType = String.Empty;
            Int32 lnTemplateId = -1, lnBlockId = -1, lnBlockLength=-1, lnCount = -1;
            Boolean llValidationSucceeded = true, llInvalidDataType = false, llNotFound = false, llLengthExceeded = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Basic Data Validation

                // At least two tables are required, and INPUT_MAIN must have a row. The
                // NucleusException thrown here is caught below and turned into a message, so the
                // method returns Fail.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                            (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_IN_DATA));
                }

                // ValidateDataCreateLOV is expected to add its own messages, so nothing is added
                // here before returning Fail.
                if (ValidateDataCreateLOV(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return lnReturn;
                }

                #endregion

                #region Security Check

                // Check Process Authorization
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // A denied process permission only clears the success flag. The remaining checks
                // still run, so their messages are still collected.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.OBJ_PROCESS, (int)CEnumerator.NumberGenerator.Process.PROCESS_CREATE_LOV, CEnumerator.Masters.Security.PERMISSION_VIEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    llValidationSucceeded = false;
                }

                #endregion // Security Check

                #region Basic Data Validation

                // If parsing fails, TryParse sets the out value to 0 and not the -1 initializer.
                // For example, an empty TEMPLATE_ID looks the block up with template 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out lnTemplateId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"].ToString(), out lnBlockId);

                aParametersList = new List<String>();
                aParametersList.Add(lnTemplateId.ToString());
                aParametersList.Add(lnBlockId.ToString());

                aParms = new List<String>();
                // Both queries are built from the same template and block id list and sent in one
                // GetData call. The first result table holds the block's own details and the
                // second holds the blocks it depends on.
                aParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.NumberGen, (int)CBizSQLManager.Indices.NUM_GET_DOMAIN_SINGLE_BLOCK_DETAILS,aParametersList));
                aParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.NumberGen, (int)CBizSQLManager.Indices.NUM_GET_DOMAIN_SINGLE_BLOCK_DEPENDENCIES,aParametersList));

                oDBManager = new CDBManager(ref moBaton);
                oDsResults = new DataSet();
                oDsResults = oDBManager.GetData(aParms);

                // The result tables are named so the code below can refer to them by name. Naming
                // happens only when both tables came back.
                if (oDsResults != null && oDsResults.Tables.Count > 1)
                {
                    oDsResults.Tables[0].TableName = "BLOCK_DET";
                    oDsResults.Tables[1].TableName = "DEPENDENT_BLOCK_DET";
                }

                // Without a block row, none of the later checks has anything to compare against,
                // so the method returns Fail at once with a block-not-found message.
                if (oDsResults == null || oDsResults.Tables.Count < 1 || oDsResults.Tables["BLOCK_DET"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                  (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_BLK_NOT_EXISTS));
                    return lnReturn;
                }

                // Only a value block may own a list of values. A block of any other type fails,
                // but checking continues.
                if (oDsResults.Tables["BLOCK_DET"].Rows[0]["BLOCK_TYPE"].ToString() != CEnumerator.NumberGenerator.BlockType.VALUE_BLOCK.ToString())
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                  (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INV_BLK_TYPE_FOR_LOV));
                    llValidationSucceeded = false;
                }

                oTools = new CTools(ref moBaton);

                // Numeric blocks need a numeric VALUE. Other data types skip this test, and the
                // length check still applies to them.
                if (oDsResults.Tables["BLOCK_DET"].Rows[0]["DATA_TYPE"].ToString().Equals(CEnumerator.NumberGenerator.DataType.NUMBER.ToString()))
                {
                    if (!(oTools.IsNumeric(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"])))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                    (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INV_BLK_VAL_FOR_NT));
                        llValidationSucceeded = false;
                    }
                }

                // If LENGTH does not parse, lnBlockLength becomes 0, and any non-empty value then
                // fails the next check.
                int.TryParse(oDsResults.Tables["BLOCK_DET"].Rows[0]["LENGTH"].ToString(), out lnBlockLength);

                // Compares the text length of VALUE with the block length. For example, LENGTH 5
                // with VALUE "123456" gives 6 > 5, which adds the length message.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"].ToString().Length > lnBlockLength)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_LEN_VAL_EXCEEDED));
                    llValidationSucceeded = false;
                }

                #endregion // Basic Data Validation

                #region Dependent Block Level

                // Adds a column that holds, for each dependent block, the value the caller
                // supplied. The column feeds the checks and the query parameters below.
                if (!oDsResults.Tables["DEPENDENT_BLOCK_DET"].Columns.Contains("DEPENDENT_BLOCK_VALUE"))
                {
                    oDsResults.Tables["DEPENDENT_BLOCK_DET"].Columns.Add("DEPENDENT_BLOCK_VALUE", typeof(String));
                }

                aDependencySQLs = new List<Wrench_DataContract.Utilities.SQL>();

                oDsSQLs = new DataSet();
                // The parameter set starts with template, block and value, and one
                // DEPENDENT_BLOCK_VALUE_n entry is added per matched dependent block. The finished
                // set is used for the duplicate check after the loop.
                CSQLManager.MakeParm(ref oDsSQLs, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                           lnTemplateId.ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsSQLs, "BLOCK_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                           lnBlockId.ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsSQLs, "VALUE", CEnumerator.DBManager.DataTypes.TEXT,
                                           oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);

                // Checks every dependency recorded for the block against the caller's
                // INPUT_DEPENDENT_BLOCK_DETAILS rows. The flags set here are reported once each
                // after the loop, not once per row.
                for (int lnIndex = 0; lnIndex < oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows.Count; lnIndex++)
                {
                    // Finds the input rows whose BLOCK_ID equals this dependency's block id. Only
                    // the first match is used.
                    oDrArray = oDsInput.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].Select("BLOCK_ID =" + oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_ID"]);
                    lsDependentBlockType = oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["BLOCK_TYPE"].ToString();

                    if (oDrArray != null && oDrArray.Length > 0)
                    {
                        oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_VALUE"] = oDrArray[0]["VALUE"];

                        // For a numeric dependent block, a non-numeric supplied value sets the
                        // invalid-data-type flag.
                        if (oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DATA_TYPE"].ToString().Equals(CEnumerator.NumberGenerator.DataType.NUMBER.ToString()))
                        {
                            if (!(oTools.IsNumeric(oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_VALUE"])))
                            {
                                llInvalidDataType=true;
                                llValidationSucceeded = false;
                            }
                        }

                        // The dependency row's own LENGTH replaces lnBlockLength. A value that
                        // does not parse becomes 0.
                        int.TryParse(oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["LENGTH"].ToString(), out lnBlockLength);

                        // Date blocks are exempt from the length limit. Every other dependent type
                        // must fit its LENGTH.
                        if (lsDependentBlockType != CEnumerator.NumberGenerator.BlockType.DATE_BLOCK.ToString()
                            && oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_VALUE"].ToString().Length > lnBlockLength)
                        {
                            llLengthExceeded = true;
                            llValidationSucceeded = false;
                        }

                        // Parameter names are numbered from the dependency row's position plus
                        // one, so row 0 gives DEPENDENT_BLOCK_VALUE_1. A skipped, unmatched row
                        // leaves a gap in the numbering.
                        lnCount = lnIndex + 1;
                        CSQLManager.MakeParm(ref oDsSQLs, "DEPENDENT_BLOCK_VALUE_" + lnCount.ToString(), CEnumerator.DBManager.DataTypes.TEXT,
                                                   oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_VALUE"].ToString(),
                                                   CEnumerator.DBManager.DBOperators.Nothing);

                        // A value block's value must be one its own list holds in this template;
                        // the count of such list values is checked after the loop.
                        if (lsDependentBlockType == CEnumerator.NumberGenerator.BlockType.VALUE_BLOCK.ToString())
                        {
                            aDependencySQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.NumberGen, (int)CBizSQLManager.Indices.NUM_GET_DOMAIN_LOV_VALUE_COUNT),
                                Parameter = new List<String> { lnTemplateId.ToString(), oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_ID"].ToString(), oDsResults.Tables["DEPENDENT_BLOCK_DET"].Rows[lnIndex]["DEPENDENT_BLOCK_VALUE"].ToString() } });
                        }
                    }
                    else
                    {
                        // A recorded dependency with no supplied value fails validation. It is
                        // reported once after the loop.
                        llNotFound = true;
                        llValidationSucceeded = false;
                    }
                }

                // The three dependency flags are turned into messages here so that each kind of
                // problem appears only once, however many rows hit it.
                if (llNotFound)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                    (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INV_DEP_BLK_DETAILS));
                    llValidationSucceeded = false;
                }

                if (llInvalidDataType)
                {
                    // The message text takes "dependent block" as its parameter.
                    aParameterSQLs = new List<String>();
                    aParameterSQLs.Add("dependent block");

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                          (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_DATATYPE_FOR_BLK, aParameterSQLs));

                    llValidationSucceeded = false;
                }


                if (llLengthExceeded)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_LEN_DEP_BLK_EXCEEDED));
                    llValidationSucceeded = false;
                }

                #endregion // Dependent Block Level

                // One count query for each dependent value block that the caller gave a value for;
                // with none, this check is skipped.
                if (aDependencySQLs.Count > 0)
                {
                    oDsResults = new DataSet();
                    // Each queued query returns one count table, in the order the queries were
                    // added.
                    oDsResults = oDBManager.GetData(aDependencySQLs);
                    if (oDsResults != null && oDsResults.Tables.Count > 0)
                    {
                        for (int lnIndex = 0; lnIndex < oDsResults.Tables.Count; lnIndex++)
                        {
                            // Only the first cell of each table is read. A count of "0" means the
                            // supplied value is not in that dependent value block's list.
                            if (oDsResults.Tables[lnIndex].Rows[0][0].ToString().Equals("0"))
                            {
                                moBaton.Messages.Add(
                                      CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_DEPENDENCIES));
                                llValidationSucceeded = false;
                            }
                        }
                    }
                }

                // Counts NGEN_LIST_VALUE rows that match the template, block, value and dependent
                // values gathered above. Any positive count means the same entry already exists,
                // so it is reported as a duplicate.
                if (oDBManager.GetRowCount("NGEN_LIST_VALUE", "NGEN_LIST_ID", oDsSQLs) > 0)
                {
                    moBaton.Messages.Add(
                          CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                    (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_DUPLICATE_LOV));
                    llValidationSucceeded = false;
                }

                // Success is set only here, after every check has run and none cleared the flag.
                if (llValidationSucceeded)
                {
                    lnReturn = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of the incomplete message, and lnReturn
                // stays Fail.
                aParameterSQLs = new List<String>();
                aParameterSQLs.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_INCOMPLETE, aParameterSQLs));
            }
            finally
            {
                // The exit diagnosis runs in finally, so it pairs with the entry call on every
                // path, including early returns and caught exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDsResults = null;
                oDsSQLs = null;
                oDrArray = null;
                aParameterSQLs = null;
                aParametersList = null;
                aParms = null;
                aDependencySQLs = null;
            }

            return lnReturn;
        }

        /// <summary>
        /// Creates one list-of-values entry. On success it returns Success and writes the new
        /// NGEN_LIST_ID into the first INPUT_MAIN row, adding the column if needed. If validation
        /// fails or the statement does not succeed, it returns Fail and the input is left
        /// unchanged.
        /// </summary>
        public CEnumerator.ReturnCode CreateLOV(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnReturn = CEnumerator.ReturnCode.Fail;
            CDBManager oDBManager = null;
            DataSet oDsSQL = null, oDsData = null;
            DataTable oDBTable = null;
            List<String> aParams = null;
            String lsSQL = String.Empty;
            String lsParamGenIdName = String.Empty;
            String lsParamValueName = String.Empty;
            Int32 lnGeneratedLOVId = -1;

            Int32 lnBlockId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                #region Basic Data Validation

                // The same shape check as in ValidateCreateLOV. It is repeated here so the
                // INPUT_MAIN reads below never run on an empty table.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                            (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_IN_DATA));
                }

                // All business validation happens in ValidateCreateLOV. Any failure has already
                // been added to moBaton.Messages.
                if (ValidateCreateLOV(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return lnReturn;
                }

                #endregion // Basic Data Validation


                // A BLOCK_ID that does not parse becomes 0 here. Validation has already looked up
                // the block with the same parsed value.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"].ToString(), out lnBlockId);

                // The new id is requested before the statement is built, because it becomes the
                // NGEN_LIST_ID column value.
                lnGeneratedLOVId = GetNextId(CEnumerator.NumberGenerator.Identifiers.INDEX_LOV, 1);

                oDsData = new DataSet();
                oDBManager = new CDBManager(ref moBaton);

                // Each MakeParm call adds one named, typed column value to oDsData, which later
                // becomes the NGEN_LIST_VALUE statement.
                CSQLManager.MakeParm(ref oDsData, "NGEN_LIST_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                      lnGeneratedLOVId.ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsData, "BLOCK_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                           lnBlockId.ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsData, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                           oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(),
                                           CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsData, "VALUE", CEnumerator.DBManager.DataTypes.TEXT,
                                           oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                CSQLManager.MakeParm(ref oDsData, "DESCRIPTION", CEnumerator.DBManager.DataTypes.TEXT,
                                          oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);


                // Dependent values are optional here. Without the dependent table or its rows,
                // only the main columns are stored.
                if (oDsInput.Tables.Contains("INPUT_DEPENDENT_BLOCK_DETAILS")
                                                    && oDsInput.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].Rows.Count > 0)
                {

                    // Sorting by BLOCK_ID and copying the view with ToTable fixes the numbering
                    // order. For example, input block ids 7 and 3 give 3 as _1 and 7 as _2.
                    oDsInput.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].DefaultView.Sort = "BLOCK_ID ASC";

                    oDBTable = new DataTable();
                    oDBTable = oDsInput.Tables["INPUT_DEPENDENT_BLOCK_DETAILS"].DefaultView.ToTable();

                    // A new parameter set is built for each row, so the link lookup sees only this
                    // block pair.
                    for (int lnIndex = 0; lnIndex < oDBTable.Rows.Count; lnIndex++)
                    {
                        oDsSQL = null;
                        oDsSQL = new DataSet();

                        CSQLManager.MakeParm(ref oDsSQL, "BLOCK_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                                       lnBlockId.ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                        CSQLManager.MakeParm(ref oDsSQL, "DEPENDENT_BLOCK_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                                       oDBTable.Rows[lnIndex]["BLOCK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);

                        // Stores a dependent value only if NGEN_BLOCK_LINKS has a row linking this
                        // block to that dependent block. Unlinked input rows are skipped.
                        if (oDBManager.GetRowCount("NGEN_BLOCK_LINKS", "BLOCK_ID", oDsSQL) > 0)
                        {
                            // The suffix follows the sorted position, not the block id. If block 3
                            // in the example above is unlinked, block 7 is still stored as _2.
                            lsParamGenIdName = "DEPENDENT_BLOCK_ID_" + (lnIndex + 1);
                            CSQLManager.MakeParm(ref oDsData, lsParamGenIdName, CEnumerator.DBManager.DataTypes.INTEGER,
                                                                       oDBTable.Rows[lnIndex]["BLOCK_ID"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);

                            lsParamValueName = "DEPENDENT_BLOCK_VALUE_" + (lnIndex + 1);
                            CSQLManager.MakeParm(ref oDsData, lsParamValueName, CEnumerator.DBManager.DataTypes.TEXT,
                                                                   oDBTable.Rows[lnIndex]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Nothing);
                        }

                    }
                }

                // The statement for NGEN_LIST_VALUE is built from the table name and every
                // parameter gathered in oDsData.
                lsSQL = CSQLManager.GetSQL("NGEN_LIST_VALUE", oDsData);

                if (oDBManager.ExecuteSQL(lsSQL) == CEnumerator.ReturnCode.Success)
                {
                    lnReturn = CEnumerator.ReturnCode.Success;
                    // The new id is written back only after the statement succeeds, so the caller
                    // can read it from INPUT_MAIN.
                    if (!(oDsInput.Tables["INPUT_MAIN"].Columns.Contains("NGEN_LIST_ID")))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("NGEN_LIST_ID", typeof(int));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"] = lnGeneratedLOVId;
                }

            }
            catch (Exception exc)
            {
                // Any exception, including the NucleusException above, becomes an incomplete
                // message, and lnReturn stays Fail.
                aParams = new List<String>();
                aParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_INCOMPLETE, aParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsData = null;
                oDsSQL = null;
                oDBTable = null;
                aParams = null;
            }

            return lnReturn;
        }
        #endregion


        #region Update LOV

        /// <summary>
        /// Builds the expected input shape for an update: a single INPUT_MAIN table with four
        /// columns, keyed on PROCESS_ID. The columns match the allowed list that
        /// ValidateDataUpdateLOV enforces.
        /// </summary>
        public DataSet GetSchemaUpdateLOV()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = new DataSet();
            DataTable aDTX = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                aDTX = new DataTable();
                aDTX.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref aDTX,
                                                                              "PROCESS_ID",
                                                                        CEnumerator.DBManager.DataTypes.INTEGER
                                                                       );
                // NGEN_LIST_ID is added with two extra false arguments, which the other columns
                // here do not pass.
                oTools.AddInputDataColumn(ref aDTX,
                                                                              "NGEN_LIST_ID",
                                                                        CEnumerator.DBManager.DataTypes.INTEGER,
                                                                        false,false);
                oTools.AddInputDataColumn(ref aDTX,
                                                                              "VALUE",
                                                                        CEnumerator.DBManager.DataTypes.TEXT
                                                                       );
                oTools.AddInputDataColumn(ref aDTX,
                                                                               "DESCRIPTION",
                                                                        CEnumerator.DBManager.DataTypes.TEXT
                                                                       );
                oDsSchema.Tables.Add(aDTX);

                // Making PROCESS_ID the primary key means each process id can appear in only one
                // row of this schema.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] 
                { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {

                // There is no catch block here, so an exception reaches the caller after the exit
                // diagnosis has run.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                aDTX = null;
                oDiagnostics = null;
            }


            return oDsSchema;

        }
        /// <summary>
        /// Checks only the shape of update input: exactly one table, checked by
        /// ValidateInputDataTable against the allowed and mandatory column lists. Returns Success
        /// only when that call returns true.
        /// </summary>
        CEnumerator.ReturnCode ValidateDataUpdateLOV(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnReturn = CEnumerator.ReturnCode.Fail;

            String lsInMainTable = String.Empty;
            String lsAllowedColumns = String.Empty;
            String lsMandatoryColumns = String.Empty;

            List<CMessage> aResultMessages = null;
            List<String> aParams = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                            (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_IN_DATA));
                }

                // Any input with a table count other than one, whether zero or several, throws.
                // The throw is caught below and reported as incomplete.
                if (oDsInput.Tables.Count != 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                  (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_ERR_INVALID_IN_DATA));
                }

                aResultMessages = new List<CMessage>();

                CTools oTools = new CTools(ref moBaton);

                lsInMainTable = "INPUT_MAIN";
                // Both lists are comma-separated column names. PROCESS_ID and NGEN_LIST_ID are
                // required, while VALUE and DESCRIPTION are allowed but optional.
                lsAllowedColumns = "PROCESS_ID,NGEN_LIST_ID,VALUE,DESCRIPTION";
                lsMandatoryColumns = "PROCESS_ID,NGEN_LIST_ID";

                // The tool collects its findings in aResultMessages rather than adding them to the
                // baton directly.
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.NumberGen, ref aResultMessages, ref oDsInput, lsInMainTable,
                                                                          lsAllowedColumns, lsMandatoryColumns))
                {
                    lnReturn = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception exc)
            {
                aParams = new List<String>();
                aParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NumberGen,
                                                                (int)CEnumerator.NumberGenerator.MessageIndices.MSGIDX_INCOMPLETE, aParams));
            }
            finally
            {
                // The collected messages are moved to the baton in finally, so they are kept even
                // if an exception was caught after validation began.
                if (aResultMessages != null && aResultMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(aResultMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;

                lsInMainTable = null;
                lsAllowedColumns = null;
                lsMandatoryColumns = null;
                aResultMessages = null;
                aParams = null;

            }

            return lnReturn;
        }
        #endregion
    }
}
