/*
 * Checks and carries out the removal of distribution entries tied to an order's transaction types,
 * where entries are given as rows of several input tables keyed by the order id in INPUT_MAIN. The
 * entry method, ManageOrderTransTypeDistributionList, runs the removal before the add step. The
 * removal method first calls the validation method. That method confirms the order exists and
 * compares distinct input values against counts returned by SQL bank queries. The removal method
 * then turns each input row into SQL bank statements and runs them as one batch. All three methods
 * report problems by adding messages to the shared moBaton rather than throwing.
 */
#region Using Directives

using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using PelvaNix;
using Wrench_SQLBank;
using Wrench_Radar;

#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Remove Order Trans Types, Distribution Lists
        /// <summary>
        /// Returns Success only when every check passes. Every refusal, including a caught
        /// exception, leaves NoOperationPerformed, which is the exact value
        /// RemoveOrderTransTypeDistributionList tests for. A failed count check adds a message and
        /// clears isValid without returning, so one call reports every mismatch it finds.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveOrderTransTypeDistributionList(DataSet oDsInput)
        {
            //Set Diagnostics
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDB = null;
            List<String> oParams = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoOperationPerformed;
            DataSet oDsLocalData = null;
            List<String> oSQLs = null;
            List<String> oParms = null;
            List<String> oLogins = null;
            String strTransTypes = String.Empty;
            String strDistList = String.Empty;
            Int32 intOrderId=-1;
            // Both counters are reused by every comparison below. Int32.TryParse writes 0 into its
            // target when the text does not parse, so an unreadable query result counts as zero.
            Int32 intDistinctRowCount = -1;
            Int32 intTotalRowCount = -1;
            Boolean isValid = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfSubroutine);
                // The input needs at least two tables, INPUT_MAIN among them, and an ORDER_ID in
                // the first INPUT_MAIN row that parses as Int32. Other INPUT_MAIN rows are
                // ignored. The throw is caught below, so the caller sees NoOperationPerformed and
                // message 1 rather than an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // The data check answers Failure on each refusal and Success otherwise (CProjects.AddOrderTransTypeDistributionList).
                if (ValidateDataRemoveOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                oDB = new CDBManager(ref moBaton);
                oParms = new List<string>();
                oDsLocalData = new DataSet();
                // The parsed order id becomes an equality parameter for the ORDER_MASTER row count
                // below.
                CSQLManager.MakeParm(ref oDsLocalData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                //Check Order ID in ORDER_MASTER
                if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsLocalData) < 1)
                {
                    // An order id with no ORDER_MASTER row stops validation at once with message
                    // 282, so none of the count checks run.
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 282), CEnumerator.MessageType.Message);
                    return oReturnCode;
                }
                // This block runs only when the login-based removal table is present and has rows.
                // An absent or empty table skips it entirely.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                {
                    oLogins = new List<string>();
                    // Every LOGIN_NAME, repeated or empty ones included, is wrapped in the marker
                    // text and joined with commas into one string. That string is the single
                    // argument of statement 8.
                    oLogins.Add(string.Join(",", oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*")));
                    // The first cell of the first result table is taken as the database's count
                    // for these logins. Indexing Rows[0] throws when the query returns no rows,
                    // and the catch reports that.
                    Int32.TryParse(oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ProjectBankHelper, 8, oLogins), false).Tables[0].Rows[0][0].ToString(), out intTotalRowCount);
                    // Counts the distinct non-empty login names in the input. Example: logins A,
                    // B, A and an empty one give 2, so the database count must also be 2 or
                    // message 270 is added.
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["LOGIN_NAME"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);
                    if (intTotalRowCount != intDistinctRowCount)
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectBankHelper, 270), CEnumerator.MessageType.Message);
                    }
                    // Trans type codes are wrapped the same way but de-duplicated before joining.
                    // Together with the order id they fill statement 24.
                    var oStrArr = oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("TRANS_TYPE_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray();
                    //Remove trans types
                    strTransTypes = string.Join(",", oStrArr);

                    oSQLs = new List<string>();
                    oSQLs.Add(strTransTypes);
                    oSQLs.Add(intOrderId.ToString());
                    oParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 24, oSQLs));
                    // DIST_LIST_ID is read as a nullable int, and a null becomes an empty string
                    // here. The next line drops those, so the joined list holds only real ids,
                    // each once.
                    string[] oStrArray = oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => (row.Field<int?>("DIST_LIST_ID")).ToString()).Distinct().ToArray();
                    oStrArray = oStrArray.Where(removevalue => !string.IsNullOrEmpty(removevalue)).ToArray();
                    //Remove Dist List
                    strDistList = string.Join(",", oStrArray);

                    oSQLs = new List<string>();
                    oSQLs.Add(strDistList);
                    oParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.ProjectBankHelper, 74, oSQLs));

                    DataSet oTempDistTransType = new DataSet();
                    // Both statements go to the database in one call. Result table 0 is read as
                    // the trans type count and table 1 as the distribution list count, matching
                    // the order in which the statements were added to oParms.
                    oTempDistTransType = oDB.GetData(oParms, false);

                    //validate no of distinct rows  with result after removing trans type.
                    Int32.TryParse(oTempDistTransType.Tables[0].Rows[0][0].ToString(), out intTotalRowCount);
                    // The comparison uses the distinct non-empty trans type codes in the input
                    // rows. A mismatch adds message 289.
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["TRANS_TYPE_CODE"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);

                    if (intTotalRowCount != intDistinctRowCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 289), CEnumerator.MessageType.Message);
                        isValid = false;
                    }

                    //validate no of distinct rows  with result after removing dist list.
                    Int32.TryParse(oTempDistTransType.Tables[1].Rows[0][0].ToString(), out intTotalRowCount);
                    // ToString on a DBNull cell gives an empty string. Rows without a distribution
                    // list are therefore left out of this count, just as they were left out of the
                    // id list sent to statement 74.
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);

                    if (intTotalRowCount != intDistinctRowCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectBankHelper, 271), CEnumerator.MessageType.Message);
                        isValid = false;
                    }
                }
                // Group rows go through the same three checks as login rows. GROUP_CODE takes the
                // place of LOGIN_NAME, statement 54 takes the place of statement 8, and message
                // 272 reports a count mismatch.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                {
                    oLogins = new List<string>();
                    // Group codes are joined as plain numbers without the marker text.
                    // Field<Int32> throws on a DBNull GROUP_CODE, which ends validation through
                    // the catch with NoOperationPerformed.
                    oLogins.Add(string.Join(",", oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row.Field<Int32>("GROUP_CODE"))));
                    Int32.TryParse(oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ProjectBankHelper, 54, oLogins), false).Tables[0].Rows[0][0].ToString(), out intTotalRowCount);
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["GROUP_CODE"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);

                      if (intTotalRowCount != intDistinctRowCount)
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectBankHelper, 272), CEnumerator.MessageType.Message);
                    }
                    var oStrArr = oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("TRANS_TYPE_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray();
                    strTransTypes = string.Join(",", oStrArr);
                    // oParms is replaced because it still holds the two statements from the login
                    // block. If they were kept, GetData would run four statements, and Tables[0]
                    // and Tables[1] would answer the login rows instead of the group rows.
                    oParms = new List<string>();
                    oSQLs = new List<string>();
                    oSQLs.Add(strTransTypes);
                    oSQLs.Add(intOrderId.ToString());
                    oParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 24, oSQLs));
                    string[] oStrArray = oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => (row.Field<Int32?>("DIST_LIST_ID")).ToString()).Distinct().ToArray();
                    oStrArray = oStrArray.Where(removevalue => !string.IsNullOrEmpty(removevalue)).ToArray();
                    strDistList = string.Join(",", oStrArray);
                    oSQLs = new List<string>();
                    oSQLs.Add(strDistList);
                    oParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.ProjectBankHelper, 74, oSQLs));

                    DataSet oTempDistTransType = new DataSet();

                    oTempDistTransType = oDB.GetData(oParms, false);

                    //validate no of distinct rows  with result after removing trans type.
                    Int32.TryParse(oTempDistTransType.Tables[0].Rows[0][0].ToString(), out intTotalRowCount);
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["TRANS_TYPE_CODE"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);

                    if (intTotalRowCount != intDistinctRowCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 289), CEnumerator.MessageType.Message);
                        isValid = false;
                    }

                    //validate no of distinct rows  with result after removing dist list.
                    Int32.TryParse(oTempDistTransType.Tables[1].Rows[0][0].ToString(), out intTotalRowCount);
                    Int32.TryParse(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out intDistinctRowCount);

                    if (intTotalRowCount != intDistinctRowCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectBankHelper, 271), CEnumerator.MessageType.Message);
                        isValid = false;
                    }
                } 
                // isValid stays true only when no check above added a message. This is the single
                // place where Success is set.
                if (isValid)
                { oReturnCode = CEnumerator.ReturnCode.Success; }
            }

            catch (Exception Ex)
            {
                // Any exception, including the input check's own NucleusException, is reported as
                // message 1 carrying its text. oReturnCode stays NoOperationPerformed.
                oParams = new List<string>();
                oParams.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oParams), CEnumerator.MessageType.Message);
            }

            finally
            {

                // The finally block also runs on every early return, so the end-of-subroutine
                // diagnosis is logged once per call on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfSubroutine);
                oDiag = null;
                oDB = null;
                oParams = null;
                oSQLs = null;
                oParms = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Builds SQL bank statements from the rows of four removal tables and runs them in a
        /// single ExecuteSQL call, but only after validation succeeds. The result is Success when
        /// the batch succeeds, Invalid when no row produced a statement, and NoOperationPerformed
        /// for any other outcome.
        /// </summary>
        public CEnumerator.ReturnCode RemoveOrderTransTypeDistributionList(DataSet oDsInput)
        {
            //Set Diagnostics
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDB = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoOperationPerformed;
            List<String> oParms= null;
            List<String> oSQLs = null;
            List<String> oSQLParams = null;
            Int32 intOrderId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfSubroutine);
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }
                // Validation answers only Success or NoOperationPerformed, so this equality test
                // is enough to stop on any refusal.
                if (ValidateRemoveOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.NoOperationPerformed)
                {
                    return oReturnCode;
                }



                // oSQLParams gathers statements from all four tables in the order the tables are
                // read here, which is the order they reach ExecuteSQL.
                oSQLParams = new List<string>();
                oDB = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST"].Rows.Count > 0)
                {
                    // Each row of this table yields three statements, 2141, 2142 and 2143, all
                    // sharing the arguments order id, trans type code and distribution list id.
                    // Example: two rows give six statements.
                    for (int intRow = 0; intRow < oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST"].Rows.Count; intRow++)
                    {
                        // A fresh argument list per row keeps one row's values out of the next
                        // row's statements.
                        oSQLs = new List<String>();

                        oSQLs.Add(intOrderId.ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST"].Rows[intRow]["TRANS_TYPE_CODE"].ToString());
                        // ToString on a DBNull cell gives an empty string, which is passed to the
                        // SQL bank unchanged.
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST"].Rows[intRow]["DIST_LIST_ID"].ToString());

                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2141, oSQLs));
                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2142, oSQLs));
                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2143, oSQLs));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                {
                    for (int intRow = 0; intRow < oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count; intRow++)
                    {
                        oSQLs = new List<String>();

                        oSQLs.Add(intOrderId.ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[intRow]["TRANS_TYPE_CODE"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[intRow]["LOGIN_NAME"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[intRow]["DIST_LIST_ID"].ToString());

                        // One statement per login row, with its arguments in the order order id,
                        // trans type code, login name, distribution list id.
                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2134, oSQLs));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                {
                    for (int intRow = 0; intRow < oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count; intRow++)
                    {
                       
                        oSQLs = new List<String>();

                        oSQLs.Add(intOrderId.ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[intRow]["TRANS_TYPE_CODE"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[intRow]["GROUP_CODE"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[intRow]["DIST_LIST_ID"].ToString());

                        // Group rows put the group code in the third position, where login rows
                        // put the login name.
                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2135, oSQLs));
                    }
                }
                // This table and INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST take no part in the count
                // checks of the validation method. Each external row passes its email address id
                // as the fourth argument.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL") && oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count > 0)
                {
                    for (int intRow = 0; intRow < oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count; intRow++)
                    {
                        oSQLs = new List<String>();
                        oSQLs.Add(intOrderId.ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[intRow]["TRANS_TYPE_CODE"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[intRow]["DIST_LIST_ID"].ToString());
                        oSQLs.Add(oDsInput.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[intRow]["EMAIL_ADDRESS_ID"].ToString());

                        oSQLParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2127, oSQLs));
                    }
                }

                // When every removal table is absent or empty the result is Invalid, not
                // NoOperationPerformed, so ManageOrderTransTypeDistributionList goes on to its add
                // step. A failed batch leaves NoOperationPerformed, which stops that method.
                if (oSQLParams.Count > 0)
                {
                    if (oDB.ExecuteSQL(oSQLParams) == CEnumerator.ReturnCode.Success)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    oReturnCode = CEnumerator.ReturnCode.Invalid;
                }
            }

            catch (Exception Ex)
            {
                oParms = new List<string>();
                oParms.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oParms), CEnumerator.MessageType.Message);
            }

            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfSubroutine);
                oDiag = null;
                oDB = null;
                oParms = null;
                oSQLs = null;
                oSQLParams = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Runs the removal step and then the add step on the same input DataSet. Each step runs
        /// only when at least one of its tables exists, and a refusal from either step ends the
        /// call with NoOperationPerformed.
        /// </summary>
        public CEnumerator.ReturnCode ManageOrderTransTypeDistributionList(DataSet oDsInput)
        {
            //Set Diagnostics
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoOperationPerformed;
            List<String> oParms;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfSubroutine);

                // This check does not parse ORDER_ID. The removal step does, and it reports a bad
                // id through its own catch, which also stops this method.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                #region Remove Order Trans Type, Dist List, Group, External Recepient
                // Contains is true even for a table with no rows. In that case the removal step
                // builds no statements, returns Invalid, and this method continues.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DIST_LIST") || oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION") || oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") || oDsInput.Tables.Contains("INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"))
                {
                    // Only NoOperationPerformed stops here. Invalid and Success both fall through
                    // to the add step.
                    if (RemoveOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.NoOperationPerformed)
                    {
                        return oReturnCode;
                    }
                }
                #endregion

                #region Add Order Trans Type, Dist List, Group, External Recepient
                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION") || oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") || oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"))
                {
                    // The add answers Failure on each refusal, Warning with no rows and Success once written (CProjects.AddOrderTransTypeDistributionList).
                    if (AddOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.Failure)
                    {
                        return oReturnCode;
                    }
                }
                #endregion
                // Success is reached whenever no step that ran refused. An input with neither
                // removal nor add tables also ends here without touching the database.
                oReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text is reported as message 1, and oReturnCode stays
                // NoOperationPerformed.
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oParms), CEnumerator.MessageType.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfSubroutine);
                oDiag = null;
                oParms = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
