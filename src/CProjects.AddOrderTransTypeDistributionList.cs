/*
 * Adds distribution entries to one order and checks the input for removing them, both working
 * through the shared moBaton, which carries diagnostics and the messages sent upstream.
 * AddOrderTransTypeDistributionList reads the order ID from INPUT_MAIN and runs
 * ValidateAddOrderTransTypeDistributionList. It then turns each row of up to three optional input
 * tables into one SQL statement and runs the whole list in a single ExecuteSQL call.
 * ValidateDataRemoveOrderTransTypeDistributionList checks INPUT_MAIN and three optional removal
 * tables through CTools.ValidateInputDataTable. It gathers every column problem before reporting a
 * single result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        // //Order routing \\ //

        public CEnumerator.ReturnCode AddOrderTransTypeDistributionList(System.Data.DataSet oDsInput)
        {
            // The Enter call here and the Exit call in the finally block bracket the method, so
            // the Exit is logged on every path, including the early return and the catch.
            CDiagnostics DoCommonDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failure and changes only to Success after a successful ExecuteSQL or to
            // Warning when no rows produced SQL, so every failed check and every exception returns
            // Failure.
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;
            DataSet oLocalDs = null;
            System.Collections.Generic.List<string> stringValues = null;
            System.Collections.Generic.List<string> sqlList = null;
            // -1 is only a starting value; the guard below either overwrites it through TryParse
            // or throws, so no statement is ever built with -1.
            int iOrderID = -1;

            try
            {
                DoCommonDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                //check if oDsInput is valid
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !(Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID)))
                {
                    // The request is rejected if the DataSet is null, has fewer than two tables,
                    // lacks INPUT_MAIN, has no INPUT_MAIN rows, or has a first-row ORDER_ID that
                    // is not an Int32 (for example "12a" or an empty value). The throw is caught
                    // by the catch below, which turns it into a Projects message and leaves the
                    // result as Failure.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2));
                }

                //validate input data so as not to insert bad data into database
                if (ValidateAddOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // Returns Failure before any SQL is built or the database manager is created;
                    // whatever the validator reported is already on moBaton.
                    return eReturnValue;
                }

                //at this point input DS is valid. go ahead with insertion.
                sqlList = new System.Collections.Generic.List<string>();
                // The database manager is created only once input has passed both checks, so
                // rejected requests never reach it.
                oDBManager = new CDBManager(ref moBaton);

                //INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION
                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"))
                {
                    if (oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                    {
                        // Each row becomes exactly one statement. ORDER_ID comes from INPUT_MAIN,
                        // not from the row, so every statement in this call targets the same
                        // order.
                        for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count; iCounter++)
                        {
                            // A new DataSet for each row keeps the previous row's parameters from
                            // being carried into this statement.
                            oLocalDs = new DataSet();
                            // Every value is passed as a string through ToString, so a DBNull cell
                            // becomes an empty string, and a missing column throws into the catch
                            // block and fails the whole call before anything runs.
                            CSQLManager.MakeParm(ref oLocalDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_ID", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["LOGIN_NAME"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["USER_TYPE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["USER_SL_NO"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["NO_OF_COPIES"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["DIST_LIST_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            // The statement is only queued here; nothing reaches the database
                            // until every table has been processed.
                            sqlList.Add(CSQLManager.GetSQL("ORDER_TRANS_DISTRIBUTION", oLocalDs));
                        }
                    }
                }

                //INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP
                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"))
                {
                    if (oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                    {
                        for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count; iCounter++)
                        {
                            // Group rows carry GROUP_CODE in place of the login, serial number and
                            // copy count used for individual users, and they build their SQL
                            // against a different table.
                            oLocalDs = new DataSet();
                            CSQLManager.MakeParm(ref oLocalDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["GROUP_CODE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["USER_TYPE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["DIST_LIST_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            // Group statements are appended after the individual-user statements,
                            // so the list keeps the order user rows, then group rows, then
                            // external rows.
                            sqlList.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_ORDER_GROUP", oLocalDs));
                        }
                    }
                }

                //INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL
                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"))
                {
                    if (oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count > 0)
                    {
                        for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count; iCounter++)
                        {
                            // External rows identify the recipient by EMAIL_ADDRESS_ID instead of
                            // a login name, and have no copy count.
                            oLocalDs = new DataSet();
                            CSQLManager.MakeParm(ref oLocalDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderID.ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["DIST_LIST_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["EMAIL_ADDRESS_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["USER_TYPE"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oLocalDs, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["USER_SL_NO"].ToString(),
                                CEnumerator.DBManager.DBOperators.Equal);
                            // A table that is absent or has zero rows adds nothing, so the list
                            // can end up anywhere from empty to the sum of the three tables' row
                            // counts.
                            sqlList.Add(CSQLManager.GetSQL("ORDER_TRANS_DISTRIBUTION_EXT", oLocalDs));
                        }
                    }
                }

                //check if sqlList contains any sql, if it does execute using LIST version of executeSQL, if it doesn't set return value to warning
                if (sqlList.Count > 0)
                {
                    // at this point values of sqlList are good to go into database. execute query
                    if (oDBManager.ExecuteSQL(sqlList) == CEnumerator.ReturnCode.Success)
                    {
                        // The whole list goes in one ExecuteSQL call. Any result other than
                        // Success leaves the method returning Failure, and the statements are not
                        // retried one by one.
                        eReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Warning means the input passed both checks but none of the three tables had
                    // rows, for example INPUT_MAIN plus one empty distribution table. No database
                    // call is made.
                    eReturnValue = CEnumerator.ReturnCode.Warning;
                }

            }
            catch (Exception exception)
            {
                // Any exception, including the guard's NucleusException, a missing column, or a
                // failure inside GetSQL or ExecuteSQL, becomes Projects message 1 carrying the
                // exception text, and the method returns Failure.
                stringValues = new List<string>();
                stringValues.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, stringValues), "",
                    -1, -1);
            }
            finally
            {
                DoCommonDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                DoCommonDiag = null;
                oDBManager = null;
                oLocalDs = null;
                stringValues = null;
                sqlList = null;
            }

            return eReturnValue;
        }
        
        /// <summary>
        /// Succeeds only when INPUT_MAIN and all three removal tables pass
        /// CTools.ValidateInputDataTable. Each table's messages go into oCMessages, which the
        /// finally block copies to moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveOrderTransTypeDistributionList(System.Data.DataSet oDsInput)
        {
            CDiagnostics DoCommonDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.Failure;
            string sExpectedTableSequence = string.Empty;
            string sExpectedColumnSequence = string.Empty;
            string sExpectedDataTypeSequence = string.Empty;
            List<CMessage> oCMessages = null;
            List<string> sStringValues = null;
            bool bMainTableValidation = false;
            bool bAddDistributionListValidation = false;
            bool bRemoveDistributionValidation = false;
            bool bRemoveDistributionGroupValidation = false;

            try
            {
                DoCommonDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // A null DataSet skips every table check and adds Projects message 2, the same
                // message the add method uses for bad input.
                if (oDsInput != null)
                {
                    // oCMessages will store all the invalid column information generated by validation methods inoder to send it upstream
                    oCMessages = new List<CMessage>();

                    // validation0: validate input DS. It should contain atleast 2 tables
                    if (oDsInput.Tables.Count < 2)
                    {
                        // Fewer than two tables stops validation early with Common message 36; the
                        // finally block still runs, but oCMessages is empty at this point, so only
                        // this message is added.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36), "", -1, -1);
                        return eReturnValue;
                    }

                    // One CTools instance serves all four table checks; each call receives
                    // oCMessages by ref and can append to it.
                    CTools DoCommonToolsOperations = new CTools(ref moBaton);

                    // validation1: Validate INPUT_MAIN
                    sExpectedTableSequence = "INPUT_MAIN";
                    sExpectedColumnSequence = "PROCESS_ID,ORDER_ID";
                    sExpectedDataTypeSequence = "PROCESS_ID,ORDER_ID";
                    // INPUT_MAIN always gets the full data-type sequence, so its PROCESS_ID and
                    // ORDER_ID are type-checked whatever the other tables hold.
                    bMainTableValidation = DoCommonToolsOperations.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oCMessages, ref oDsInput, sExpectedTableSequence, sExpectedColumnSequence, sExpectedDataTypeSequence, null);

                    //INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST
                    sExpectedTableSequence = "INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST";
                    sExpectedColumnSequence = "PROCESS_ID,TRANS_TYPE_CODE,DIST_LIST_ID";
                    // The column sequence is passed in every case, but the data-type sequence is
                    // emptied when this table is absent or has no rows, so a type sequence is
                    // supplied only for a populated table.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST"].Rows.Count > 0)
                    {
                        sExpectedDataTypeSequence = "PROCESS_ID,TRANS_TYPE_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        sExpectedDataTypeSequence = string.Empty;
                    }
                    // The result of checking INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST is stored in
                    // bAddDistributionListValidation and takes part in the final test below.
                    bAddDistributionListValidation = DoCommonToolsOperations.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oCMessages, ref oDsInput, sExpectedTableSequence, sExpectedColumnSequence, sExpectedDataTypeSequence, null);

                    //INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION
                    sExpectedTableSequence = "INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION";
                    sExpectedColumnSequence = "PROCESS_ID,LOGIN_NAME,TRANS_TYPE_CODE,DIST_LIST_ID";
                    // The same present-and-non-empty test decides whether a data-type sequence is
                    // passed for the per-user removal table, whose columns include LOGIN_NAME.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                    {
                        sExpectedDataTypeSequence = "PROCESS_ID,LOGIN_NAME,TRANS_TYPE_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        sExpectedDataTypeSequence = string.Empty;
                    }
                    bRemoveDistributionValidation = DoCommonToolsOperations.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oCMessages, ref oDsInput, sExpectedTableSequence, sExpectedColumnSequence, sExpectedDataTypeSequence, null);

                    //INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP
                    sExpectedTableSequence = "INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP";
                    sExpectedColumnSequence = "PROCESS_ID,GROUP_CODE,TRANS_TYPE_CODE,DIST_LIST_ID";
                    // The group removal table follows the same pattern, with GROUP_CODE in place
                    // of LOGIN_NAME.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                    {
                        sExpectedDataTypeSequence = "PROCESS_ID,GROUP_CODE,TRANS_TYPE_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        sExpectedDataTypeSequence = string.Empty;
                    }
                    bRemoveDistributionGroupValidation = DoCommonToolsOperations.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oCMessages, ref oDsInput, sExpectedTableSequence, sExpectedColumnSequence, sExpectedDataTypeSequence, null);

                    // All four checks run even after an earlier one fails, so one call reports
                    // problems from every table. Success needs all four to return true.
                    if (bMainTableValidation && bAddDistributionListValidation && bRemoveDistributionValidation && bRemoveDistributionGroupValidation)
                    {
                        eReturnValue = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null input gets Projects message 2 and returns Failure without any table
                    // checks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2), "", -1, -1);
                }
            }
            catch (Exception exception)
            {
                sStringValues = new List<string>();
                sStringValues.Add(exception.Message);

                // An exception from any table check ends validation with Projects message 1
                // carrying the exception text. Any messages already in oCMessages are still added
                // in the finally block.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, sStringValues),
                    "", -1, -1);
            }
            finally
            {
                // The gathered column messages reach moBaton whether validation passed, failed or
                // threw. Per the note below, they must be added before the Exit diagnosis.
                if (oCMessages != null && oCMessages.Count > 0)
                {
                    // This finally block is important. Place this block above exit() logging. Inside this block is where we add the messages
                    // compiled in validation and sent them to moBaton.Messages which in turn sends it upstream, as required.
                    moBaton.Messages.AddRange(oCMessages);
                }

                DoCommonDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                DoCommonDiag = null;
                oCMessages = null;
                sExpectedColumnSequence = null;
                sStringValues = null;
            }

            return eReturnValue;
        }
    }
}
