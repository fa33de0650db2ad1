/*
 * Manages the STATUS_CODE / TRANS_TYPE_CODE pairs of one order, using a three-table input DataSet
 * whose layout GetSchemaManageTransTypeLCS describes. ManageTransTypeLCS is the public entry
 * point. It calls ValidateManageTransTypeLCS, which first runs ValidateDataManageTransTypeLCS for
 * column checks and then queries the database to confirm the order, the codes and that the pairs
 * to add are new. Only after both pass does it turn each remove row and each add row into a SQL
 * statement and run the whole list in one ExecuteSQL call. Every method reports problems by adding
 * messages to moBaton.Messages and returns a ReturnCode, so callers read those messages to learn
 * why Failure came back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        //	-----------------------------------------------
        //	Routine	GetSchemaManageTransTypeLCS
        //
        //	Description:	Returns the input schema for ManageTransTypeLCS.

        public DataSet GetSchemaManageTransTypeLCS()
        {
            //   PROCESSING

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Declared outside the try so the finally block can drop the table reference; the
            // DataSet itself goes back to the caller and is not cleared.
            DataSet oDsOutput = null;
            DataTable oTable = null;

            // There is no catch, so an exception from the tools reaches the caller after the
            // finally block has logged the end of the routine.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfFunction);

                CTools oTool = new CTools(ref moBaton);
                oDsOutput = new DataSet();

                oTable = new DataTable();
                // These table names must match the strings the validation and processing routines
                // look up; renaming one here breaks those lookups.
                oTable.TableName = "INPUT_MAIN";
                // The integer keys are added with required-field validation switched off, while
                // the code columns below use the tool's default for that flag.
                oTool.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, bDoRequiredFieldValidation: false);
                oTool.AddInputDataColumn(ref oTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, bDoRequiredFieldValidation: false);
                oDsOutput.Tables.Add(oTable);

                oTable = new DataTable();
                // ADD_TRANS_TYPE_LCS and REMOVE_TRANS_TYPE_LCS have the same three columns; each
                // row names one STATUS_CODE / TRANS_TYPE_CODE pair for the process.
                oTable.TableName = "ADD_TRANS_TYPE_LCS";
                oTool.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, bDoRequiredFieldValidation: false);
                oTool.AddInputDataColumn(ref oTable, "STATUS_CODE");
                oTool.AddInputDataColumn(ref oTable, "TRANS_TYPE_CODE");
                oDsOutput.Tables.Add(oTable);

                oTable = new DataTable();
                oTable.TableName = "REMOVE_TRANS_TYPE_LCS";
                oTool.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, bDoRequiredFieldValidation: false);
                oTool.AddInputDataColumn(ref oTable, "STATUS_CODE");
                oTool.AddInputDataColumn(ref oTable, "TRANS_TYPE_CODE");
                oDsOutput.Tables.Add(oTable);

                // Set prim keys
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                            };

                // The PROCESS_ID primary key makes INPUT_MAIN reject a second row with the same
                // PROCESS_ID. The two pair tables have no key and accept duplicate rows, so
                // ValidateManageTransTypeLCS checks the add table for duplicates itself.
                return oDsOutput;
            }
            finally
            {
                // Runs on every exit, including an exception, so the start and end diagnosis calls
                // stay paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFunction);
                oDiag = null;
                oTable = null;
            }
        }



        //	-----------------------------------------------
        //	Routine	ValidateDataManageTransTypeLCS
        //
        //	Description:	Routine used to validate the data integrity of the input data for     
        //                  ManageTransTypeLCS All data and field validations are performed here.
        //                  This routine also make sure that all data required for processing the method is provided.

        private CEnumerator.ReturnCode ValidateDataManageTransTypeLCS(DataSet oDsInput)
        {
            //   PROCESSING

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Instantiate Tools
            CTools oTool = new CTools(ref moBaton);

            // Starts as Failure and becomes Success only when all three table validations pass;
            // every early return and the catch hand back this initial value.
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.Failure;
            string sTable = string.Empty;
            string sRequiredColumns = string.Empty;
            string sImmutableColumns = string.Empty;

            // Collects the messages from the three ValidateInputDataTable calls; the finally block
            // copies them into moBaton.Messages, so they are reported whether the routine returns
            // or throws.
            List<CMessage> oMessages = null;

            List<string> slTokens = null;

            // One flag per table lets all three validations run even after an earlier one fails,
            // so the caller sees every problem in one pass.
            bool bInputMainValid = false;
            bool bAddTransTypeLCSValid = false;
            bool bRemoveTransTypeLCSValid = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfFunction);

                //   Input Validation

                // Are there tables

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // Check Count
                    if (oDsInput.Tables.Count < 3)
                    {
                        // A dataset with fewer than three tables cannot hold INPUT_MAIN and both
                        // pair tables, so it fails before any per-table check; this message goes
                        // straight to moBaton, not through oMessages.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONVERTOR_WORKFLOW, 36), returnCode: CEnumerator.ReturnCode.Failure);
                        return oRc;
                    }

                    // Input Main

                    sTable = "INPUT_MAIN";

                    // Required columns
                    sRequiredColumns = "PROCESS_ID,ORDER_ID";

                    // Immutable columns 
                    sImmutableColumns = "PROCESS_ID,ORDER_ID";

                    // Validate table
                    bInputMainValid = oTool.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC,
                                              ref oMessages, ref oDsInput,
                                              sTable,
                                              sRequiredColumns,
                                              sImmutableColumns);

                    // Add_Trans_Type_LCS

                    sTable = "ADD_TRANS_TYPE_LCS";

                    // Required columns
                    sRequiredColumns = "PROCESS_ID,STATUS_CODE,TRANS_TYPE_CODE";

                    // Immutable columns are named only when the add table has rows; for a missing
                    // or empty table the list is cleared and only the required columns are passed.
                    if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"] != null && oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows.Count > 0)
                    {
                        // Immutable columns
                        sImmutableColumns = "PROCESS_ID,STATUS_CODE,TRANS_TYPE_CODE";
                    }
                    else
                    {
                        sImmutableColumns = string.Empty;
                    }

                    // Validate table
                    bAddTransTypeLCSValid = oTool.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC,
                                              ref oMessages, ref oDsInput,
                                              sTable,
                                              sRequiredColumns,
                                              sImmutableColumns);


                    // Remove_Trans_Type_LCS

                    sTable = "REMOVE_TRANS_TYPE_LCS";

                    // Required columns
                    sRequiredColumns = "PROCESS_ID,STATUS_CODE,TRANS_TYPE_CODE";

                    // Same rule as for the add table: with no rows, no immutable columns are
                    // passed.
                    if (oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"] != null && oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"].Rows.Count > 0)
                    {
                        // Immutable columns
                        sImmutableColumns = "PROCESS_ID,STATUS_CODE,TRANS_TYPE_CODE";
                    }
                    else
                    {
                        sImmutableColumns = string.Empty;
                    }

                    // Validate table
                    bRemoveTransTypeLCSValid = oTool.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC,
                                              ref oMessages, ref oDsInput,
                                              sTable,
                                              sRequiredColumns,
                                              sImmutableColumns);

                    // All three flags must be true; one failing table leaves oRc at Failure.
                    if (bInputMainValid && bAddTransTypeLCSValid && bRemoveTransTypeLCSValid)
                    {
                        oRc = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null dataset gets the BIZLOGIC no-input message and returns Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), returnCode: CEnumerator.ReturnCode.Failure);
                }

                return oRc;
            }
            catch (Exception ex)
            {
                // The exception text becomes the token of message 1, so the failure is reported
                // through moBaton and not rethrown.
                slTokens = new List<string>();
                slTokens.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, slTokens),
                                                              returnCode: CEnumerator.ReturnCode.Failure);
                return oRc;
            }
            finally
            {
                // Appending here, not inside the try, means messages gathered before an exception
                // are still reported.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFunction);

                slTokens = null;
                oMessages = null;
                oDiag = null;
            }
        }



        ///	-----------------------------------------------
        ///	Routine	ValidateManageTransTypeLCS
        ///
        ///	Description:  Validates the input for ManageTransTypeLCS against the database
        ///
        ///	Parameters:	[oDsInput] - Input dataset
        private CEnumerator.ReturnCode ValidateManageTransTypeLCS(DataSet oDsInput)
        {
            //   PROCESSING

            const string sSingleQuotes = "*_ZENDAVO_SINGLE_QUOTES_*";

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.Failure;

            CDBManager oDbManager = null;

            List<string> slTokens = null;
            // Holds the queries sent together in one GetData call; their order sets the order of
            // the result tables, which the checks below read by index 0 to 5.
            List<string> slSqlAll = null;
            string sStatusCodes = string.Empty;
            string sTransTypeCodes = string.Empty;
            // Stays -1 until parsed; int.TryParse sets it to 0 when the ORDER_ID text does not
            // parse.
            int iOrderId = -1;

            DataSet oDsOut = null;
            int iResults = -1;

            // Each failed check clears this flag instead of returning, so later checks still run
            // and add their messages; Success is decided once at the end.
            bool bSuccess = true;

            string sOrClause = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfFunction);

                oDbManager = new CDBManager(ref moBaton);

                // Validate input

                // Check for counts != 0

                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This check needs all three tables, while ManageTransTypeLCS accepts a
                    // dataset with one; a dataset with one or two tables passes there and stops
                    // here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), returnCode: CEnumerator.ReturnCode.Failure);
                    return oRc;
                }

                // Validate data integrity of input dataset

                if (ValidateDataManageTransTypeLCS(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // The column validator has already added its own messages, so this path adds
                    // none.
                    return oRc;
                }

                //   Check existence

                oDbManager = new CDBManager(ref moBaton);

                // Only the first INPUT_MAIN row is read; any further rows are ignored here.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                // The database checks cover only pairs being added. When ADD_TRANS_TYPE_LCS is
                // missing or empty, bSuccess stays true and the routine returns Success without
                // any query. Rows in REMOVE_TRANS_TYPE_LCS are not checked against the database.
                if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"] != null && oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows.Count > 0)
                {
                    //unique check
                    if ((oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable()
                                        .Select(row => new
                                        {
                                            MethodKey = row.Field<string>("STATUS_CODE"),
                                            ArtworkType = row.Field<string>("TRANS_TYPE_CODE"),
                                        }).Distinct().ToArray()).Length.ToString().Equals(oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows.Count.ToString()))
                    {
                        // Reached only when every add row has a different STATUS_CODE /
                        // TRANS_TYPE_CODE pair. The check compares the distinct pair count with
                        // the row count: rows (A,X), (A,X), (B,Y) give 2 against 3 and go to
                        // message 358. Each status is then prefixed with N, wrapped in the
                        // sSingleQuotes marker and made distinct, so statuses A, A, B become two
                        // entries.
                        string[] arrayStatuses = oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable()
                                         .Select(row => "N" + sSingleQuotes + row.Field<string>("STATUS_CODE") + sSingleQuotes).Distinct().ToArray();
                        // The joined list is passed as a single token to the status queries below.
                        sStatusCodes = string.Join(",", arrayStatuses);

                        // Built the same way as the status list, so codes X, X, Y become two
                        // entries.
                        string[] arrayTransTypes = oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable()
                                         .Select(row => "N" + sSingleQuotes + row.Field<string>("TRANS_TYPE_CODE") + sSingleQuotes).Distinct().ToArray();
                        sTransTypeCodes = string.Join(",", arrayTransTypes);

                        // Make sure that the ORDER_ID actually exists

                        slTokens = new List<string>();
                        // The parsed order id is used here, so an ORDER_ID that does not parse is
                        // sent as 0.
                        slTokens.Add(iOrderId.ToString());

                        slSqlAll = new List<string>();
                        // Result table 0: a COUNT used to confirm that the order exists.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.USER_INTERFACE, 34, slTokens));

                        // Make sure trans type codes exist

                        slTokens = new List<string>();
                        slTokens.Add(sTransTypeCodes);

                        // Result table 1: a COUNT compared with the number of distinct trans type
                        // codes entered.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.USER_INTERFACE, 31, slTokens));

                        // Count of trans type codes for the order

                        slTokens = new List<string>();
                        slTokens.Add(sTransTypeCodes);
                        slTokens.Add(iOrderId.ToString());

                        // Result table 2: a COUNT for the entered trans type codes that also takes
                        // the order id as its second token.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 24, slTokens));

                        // Make sure status codes exist

                        slTokens = new List<string>();
                        slTokens.Add(sStatusCodes);

                        // Result table 3: a COUNT compared with the number of distinct status
                        // codes entered.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.USER_INTERFACE, 40, slTokens));

                        // Count of status codes for the order

                        slTokens = new List<string>();
                        slTokens.Add(sStatusCodes);
                        slTokens.Add(iOrderId.ToString());

                        // Result table 4: a COUNT for the entered status codes that also takes the
                        // order id.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 27, slTokens));


                        oDsOut = new DataSet();


                        // Check whether the pairs already exist


                        string[] sPkgArray = oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable().Select(row => "(" +
                                           "TRANS_TYPE_CODE=" + sSingleQuotes + row.Field<string>("TRANS_TYPE_CODE") + sSingleQuotes +
                                           " AND STATUS_CODE =" + sSingleQuotes + row.Field<string>("STATUS_CODE") + sSingleQuotes +
                                           ")").ToArray();

                        sPkgArray = sPkgArray.Where(removeValue => removeValue != sSingleQuotes + sSingleQuotes).ToArray();

                        // Each add row becomes a parenthesised TRANS_TYPE_CODE and STATUS_CODE
                        // condition, and the conditions are joined with OR: two rows give (c1) OR
                        // (c2), so one query covers every pair.
                        sOrClause = string.Join(" OR ", sPkgArray);


                        slTokens = new List<string>();
                        slTokens.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        // The OR clause gets one more pair of parentheses before it becomes the
                        // second token of query 193.
                        slTokens.Add("(" + sOrClause + ")");
                        // Result table 5: a COUNT of matching pairs already stored for the order.
                        slSqlAll.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 193, slTokens));

                        // The six queries are sent in one GetData call and are read back as six
                        // tables, in the order they were added.
                        oDsOut = oDbManager.GetData(slSqlAll, false);

                        // Check order

                        if (oDsOut == null || oDsOut.Tables.Count < 6 || oDsOut.Tables[0].Rows.Count < 1)
                        {
                            // With fewer than six tables, or an empty first table, the counts
                            // below cannot be read, so this path returns at once instead of only
                            // clearing bSuccess.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONVERTOR_WORKFLOW, 26), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                            return oRc;
                        }

                        // A count below one, including text that does not parse and leaves 0,
                        // means the order was not found.
                        int.TryParse(oDsOut.Tables[0].Rows[0]["COUNT"].ToString(), out iResults);
                        if (iResults < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 11), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }

                        // Check trans type codes against what comes back and what was entered
                        int.TryParse(oDsOut.Tables[1].Rows[0]["COUNT"].ToString(), out iResults);

                        // The entered codes are made distinct before counting, so entries X, X, Y
                        // expect a COUNT of 2; a COUNT of 1 adds message 288.
                        if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable().Select(row => row.Field<string>("TRANS_TYPE_CODE")).Distinct().ToArray().Length != iResults)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 288), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }

                        // Check trans type codes for the order against what comes back

                        int.TryParse(oDsOut.Tables[2].Rows[0]["COUNT"].ToString(), out iResults);
                        // The same distinct count is compared with table 2, whose query also takes
                        // the order id.
                        if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable().Select(row => row.Field<string>("TRANS_TYPE_CODE")).Distinct().ToArray().Length != iResults)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 362), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }

                        // Check status codes

                        int.TryParse(oDsOut.Tables[3].Rows[0]["COUNT"].ToString(), out iResults);
                        // Distinct status codes entered are compared with table 3; statuses A, A,
                        // B expect a COUNT of 2.
                        if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length != iResults)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 299), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }

                        // Check count of status codes that apply to order

                        int.TryParse(oDsOut.Tables[4].Rows[0]["COUNT"].ToString(), out iResults);
                        // The same distinct status count is compared with table 4, whose query
                        // also takes the order id.
                        if (oDsInput.Tables["ADD_TRANS_TYPE_LCS"].AsEnumerable().Select(row => row.Field<string>("STATUS_CODE")).Distinct().ToArray().Length != iResults)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 384), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }

                        // Check that the pair already exists


                        int.TryParse(oDsOut.Tables[5].Rows[0]["COUNT"].ToString(), out iResults);
                        // The count covers all pairs in the OR clause together, so one stored
                        // match is enough to fail the add.
                        if (iResults > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 384), returnCode: CEnumerator.ReturnCode.Failure);
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        // Duplicate pairs in the add table skip all database checks; only this
                        // message is added.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 358), returnCode: CEnumerator.ReturnCode.Failure);
                        bSuccess = false;
                    }
                }

                // bSuccess is still true when no add rows were given or when every check passed.
                if (bSuccess)
                {
                    oRc = CEnumerator.ReturnCode.Success;
                }
                return oRc;
            }
            catch (Exception ex)
            {
                slTokens = new List<string>();
                slTokens.Add(ex.Message);
                // Exceptions, such as those from GetData or from reading a result table with no
                // rows, are reported as message 1 with the exception text, and Failure is
                // returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONVERTOR_WORKFLOW, 1, slTokens),
                                                                  returnCode: CEnumerator.ReturnCode.Failure);
                return oRc;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFunction);
                oDiag = null;
                oDbManager = null;
                slTokens = null;

                slSqlAll = null;

                oDsOut = null;
            }
        }

        ///	-----------------------------------------------
        ///	Routine	ManageTransTypeLCS
        ///
        ///	Description:	Removes and adds status code / transmittal type pairs for an order.

        ///	Parameters:	[oDsInput] - Input dataset
        public CEnumerator.ReturnCode ManageTransTypeLCS(DataSet oDsInput)
        {
            //   PROCESSING
            List<string> slTokens = null;
            // Becomes Success only when ExecuteSQL succeeds, or NoDataReturned when there is
            // nothing to run.
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;

            DataSet oDsInSql = null;
            List<string> slSqlAndParmsInsert = null;

            string sStatusCode = string.Empty;
            string sTransTypeCode = string.Empty;

            int iOrderId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfFunction);

                // Validate input

                // Check for counts != 0

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This guard only requires INPUT_MAIN with a row; the three-table check
                    // happens inside ValidateManageTransTypeLCS.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONVERTOR_WORKFLOW, 2), returnCode: CEnumerator.ReturnCode.Failure);
                    return oRc;
                }

                // Validate data integrity of input dataset
                if (ValidateManageTransTypeLCS(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // Validation has already added its messages, and nothing reaches the database
                    // when it fails.
                    return oRc;
                }

                // Remove statements are added to this list before insert statements, so they come
                // first in what is passed to ExecuteSQL.
                slSqlAndParmsInsert = new List<string>();

                //   Check existence

                oDbManager = new CDBManager(ref moBaton);

                // As in validation, an ORDER_ID that does not parse becomes 0; the order-exists
                // check ran only if add rows were present.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                if (oDsInput.Tables.Contains("REMOVE_TRANS_TYPE_LCS") && oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"].Rows.Count > 0)
                {
                    // Each remove row becomes one statement from query 2104, with tokens in the
                    // order status code, order id, trans type code; changing that order changes
                    // which value fills which token.
                    for (int iElmtCnt = 0; iElmtCnt < oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"].Rows.Count; iElmtCnt++)
                    {
                        sTransTypeCode = oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"]
                                                 .Rows[iElmtCnt]["TRANS_TYPE_CODE"].ToString();

                        sStatusCode = oDsInput.Tables["REMOVE_TRANS_TYPE_LCS"]
                                                                .Rows[iElmtCnt]["STATUS_CODE"].ToString();

                        //	Build the tokens
                        slTokens = new List<string>();
                        slTokens.Add(sStatusCode);
                        slTokens.Add(iOrderId.ToString());
                        slTokens.Add(sTransTypeCode);

                        slSqlAndParmsInsert.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2104, slTokens));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_TRANS_TYPE_LCS") && oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows.Count > 0)
                {
                    for (int iElmtCnt = 0; iElmtCnt < oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows.Count; iElmtCnt++)
                    {
                        // Build parm list
                        oDsInSql = new DataSet();
                        // A new parameter set is built for each add row, so one row's values never
                        // mix with another's. The order id goes in as an integer and both codes as
                        // strings, each with the Equal operator.
                        CSQLManager.MakeParm(ref oDsInSql, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        CSQLManager.MakeParm(ref oDsInSql, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows[iElmtCnt]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        CSQLManager.MakeParm(ref oDsInSql, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_TRANS_TYPE_LCS"].Rows[iElmtCnt]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // GetSQL builds the statement from the table name and this row's parameter
                        // set.
                        slSqlAndParmsInsert.Add(CSQLManager.GetSQL("ORDER_TRANSMITTAL_TYPES_LCS " , oDsInSql));
                    }
                }

                // With no rows in either pair table the list is empty and nothing runs, so the
                // caller gets NoDataReturned rather than Success.
                if (slSqlAndParmsInsert.Count > 0)
                {
                    // Every statement goes to the database in this one ExecuteSQL call; any result
                    // other than Success leaves oRc at Failure.
                    if (oDbManager.ExecuteSQL(slSqlAndParmsInsert) == CEnumerator.ReturnCode.Success)
                    {
                        oRc = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    oRc = CEnumerator.ReturnCode.NoDataReturned;
                }

                return oRc;
            }
            catch (Exception ex)
            {
                slTokens = new List<string>();
                slTokens.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CONVERTOR_WORKFLOW, 1, slTokens),
                                                                  returnCode: CEnumerator.ReturnCode.Failure);
                return oRc;
            }
            finally
            {
                // Ends the diagnosis on every path and drops the local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFunction);
                oDiag = null;
                oDbManager = null;
                slTokens = null;
                slSqlAndParmsInsert = null;
                oDsInSql = null;
            }
        }


    }
}
