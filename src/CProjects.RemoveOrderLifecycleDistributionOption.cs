/*
 * Removes lifecycle distribution settings from an order and then adds new ones, reading both from
 * tables in an input DataSet. ManageOrderLifecycleDistributionOption is the entry point. It runs
 * the removal when any remove table is present, then AddOrderLifecycleDistributionOption when any
 * add table is present, and stops at the first Failure. Before deleting anything, the removal runs
 * ValidateRemoveOrderLifecycleDistributionOption. That check confirms the order exists and that
 * the logins, group codes, status codes and distribution list ids in the user and group tables
 * match counts read from the database. Each method reports problems by adding messages to
 * moBaton.Messages and returns a ReturnCode rather than letting exceptions escape.
 */
#region USING DIRECTIVES

using Wrench_Shared ;
using Wrench_Utilities ;
using Wrench_MessageBank ;
using Wrench_SQLBank ;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;


#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
                /// <summary>
        /// This method validates the RemoveOrderLifecycleDistributionOption
        /// </summary>
        /// <param name="oDsInput">DataSet oDsInput</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateRemoveOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            // Each method brackets its work with BeginLogging and EndLogging on a CDiagnostics
            // tied to moBaton; EndLogging sits in finally, so it also runs on every early return
            // below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failure and only becomes Success at the end when no check has cleared
            // blValidate, so early returns and caught exceptions all report Failure.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oData = null;
            List<string> oErrList = null;
            List<string> oParamList = null;
            List<string> oSQLList = null;

            string statusVal = string.Empty;
            string removeVal = string.Empty;
            int OrderId = -1;
            // intRSCount holds a count read from the database and intRemoveCount the matching
            // count of distinct non-empty input values; each check below compares the pair.
            int intCount = -1, intRSCount = -1, intRemoveCount = -1;
            Boolean blValidate = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginLogging);
                // The input must hold at least two tables, one of them INPUT_MAIN, whose first row
                // has an ORDER_ID that parses as an int. The NucleusException thrown here is
                // caught by this method's own catch, which turns it into a message and returns
                // Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CBEProject.ORDER_ID].ToString(), out OrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.VALIDATION_FAILED));
                }
                // A Failure here returns at once, before any database work is done.
                if (ValidateDataRemoveOrderLifecycleDistributionOption(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                oSQLList = new List<string>();
                // oData first carries the ORDER_ID equal to OrderId filter for the row count
                // below; later it is reused to hold query results.
                oData = new DataSet();
                CSQLManager.MakeParm(ref oData, CBEProject.ORDER_ID, CEnumerator.DBManager.DataTypes.INT, OrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                intCount = oDBManager.GetRowCount("ORDER_MASTER", CBEProject.ORDER_ID, oData);
                // A missing order ends validation immediately, without running the user and group
                // checks, which also pass OrderId to the status lookup.
                if (intCount < 1)
                {
                    blValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.RECORD_NOT_EXISTS), string.Empty, -1, -1, string.Empty, 1);
                    return oReturnCode;
                }
                // The user checks run only when this table exists and has rows; an absent or empty
                // table skips them without clearing blValidate.
                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows.Count > 0)
                {
                    oParamList = new List<string>();
                    // Every login, including duplicates and empty ones, is wrapped in the quote
                    // marker tokens, and all of them are joined with commas into a single
                    // parameter.
                    oParamList.Add(string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CBEProject.LOGIN_NAME) + "*_NCS_SINGLE_QUOTES_*").ToArray())); //Users to be removed
                    oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, CEnumerator.ProjectSQLs.GET_ADDED_USER_COUNT_MULTIPLE_FOXO, oParamList), false);
                    // The first cell of the first result table is the count found; if it does not
                    // parse, TryParse sets intRSCount to 0.
                    int.TryParse(oData.Tables[0].Rows[0][0].ToString(), out intRSCount);
                    // Counts distinct logins whose text is non-empty; a DBNull login prints as
                    // empty and is skipped. Example: logins a, b, a and an empty one give 2, so
                    // the query must return 2 or LCS_USR_MISS is added.
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => row[CBEProject.LOGIN_NAME]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    // A mismatch adds a message but does not return, so the status and list checks
                    // still run and every problem is reported in one pass.
                    if (intRSCount != intRemoveCount)
                    {
                        blValidate = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, CBEMessages.LCS_USR_MISS), string.Empty, -1, -1, string.Empty, 1);
                    }
                    // Status codes are de-duplicated after wrapping, so a repeated code appears
                    // once in the parameter.
                    statusVal = string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CBEProject.STATUS_CODE) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray()); //Status code to be removed
                    oParamList = new List<string>();
                    oParamList.Add(statusVal);
                    // The status lookup takes the status list first and OrderId second; this order
                    // must match the parameter positions of the template.
                    oParamList.Add(OrderId.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.GET_VALID_STATUS_BY_LIFECYCLE, oParamList)); // Valid Status code based on LifeCycle.

                    // Adding string.Empty turns each nullable id into text, so a null id becomes
                    // an empty string and is filtered out. Example: ids 5, null and 5 give the
                    // parameter 5.
                    removeVal = string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => string.Empty + row.Field<int?>(CBEProject.DIST_LIST_ID)).Distinct().Where(removevalue => removevalue != string.Empty).ToArray()); //Dist List Id to be removed
                    oParamList = new List<string>();
                    oParamList.Add(removeVal);
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, CEnumerator.ProjectSQLs.VALIDATE_DISTRIBUTION_LIST, oParamList));

                    // Both queries go through one GetData call. Result table 0 answers the status
                    // query and table 1 answers the distribution list query, following the order
                    // in which they were added to oSQLList.
                    DataSet dsValidate = new DataSet();
                    dsValidate = oDBManager.GetData(oSQLList, false);
                    
                    int.TryParse(dsValidate.Tables[0].Rows[0][0].ToString(), out intRSCount);
                    // Compared with result table 0: the number of distinct non-empty status codes
                    // in the input.
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => row[CBEProject.STATUS_CODE]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    if (intRSCount != intRemoveCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.LIFECYCLE_STATUS_NOT_EXISTS), string.Empty, -1, -1, string.Empty, 1);
                        blValidate = false;
                    }
                    int.TryParse(dsValidate.Tables[1].Rows[0][0].ToString(), out intRSCount);
                    // Compared with result table 1. Distinct compares the boxed ids by value, so
                    // two rows with id 5 count once, and DBNull ids are dropped as empty text.
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].AsEnumerable().Select(row => row[CBEProject.DIST_LIST_ID]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    if (intRSCount != intRemoveCount)
                    {
                        blValidate = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, CBEMessages.LCS_DISTRIBUTION_LIST_MISS), string.Empty, -1, -1, string.Empty, 1);
                    }
                }
              
                // The group table is checked the same way as the user table, with group codes in
                // place of logins; it runs whether or not the user checks failed.
                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows.Count > 0) 
                {
                    oParamList = new List<string>();
                    // Group codes are read as non-nullable ints, so a null group code throws here,
                    // and the catch block reports it.
                    oParamList.Add(string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => row.Field<int>(CBEProject.GROUP_CODE)).ToArray())); //Group Code to be removed
                    oData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, CEnumerator.ProjectSQLs.VALIDATE_USER_GROUP, oParamList), false);
                    int.TryParse(oData.Tables[0].Rows[0][0].ToString(), out intRSCount);
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => row[CBEProject.GROUP_CODE]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    if (intRSCount != intRemoveCount)
                    {
                        blValidate = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, CBEMessages.LCS_GRP_MISS), string.Empty, -1, -1, string.Empty, 1);
                    }
                    // oSQLList still holds the two queries from the user block; clearing it keeps
                    // result tables 0 and 1 aligned with the group queries built below.
                    oSQLList.Clear();
                    statusVal = string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>(CBEProject.STATUS_CODE) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray());
                    oParamList = new List<string>();
                    oParamList.Add(statusVal);
                    oParamList.Add(OrderId.ToString());
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.GET_VALID_STATUS_BY_LIFECYCLE, oParamList));

                    removeVal = string.Join(",", oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => string.Empty + row.Field<int?>(CBEProject.DIST_LIST_ID)).Distinct().Where(removevalue => removevalue != string.Empty).ToArray());
                    oParamList = new List<string>();
                    oParamList.Add(removeVal);
                    oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, CEnumerator.ProjectSQLs.VALIDATE_DISTRIBUTION_LIST, oParamList));

                    DataSet dsValidate = new DataSet();
                    dsValidate = oDBManager.GetData(oSQLList, false);

                    int.TryParse(dsValidate.Tables[0].Rows[0][0].ToString(), out intRSCount);
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => row[CBEProject.STATUS_CODE]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    if (intRSCount != intRemoveCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.LIFECYCLE_STATUS_NOT_EXISTS), string.Empty, -1, -1, string.Empty, 1);
                        blValidate = false;
                    }
                    int.TryParse(dsValidate.Tables[1].Rows[0][0].ToString(), out intRSCount);
                    int.TryParse((oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].AsEnumerable().Select(row => row[CBEProject.DIST_LIST_ID]).ToArray().Where(removeValue => removeValue.ToString() != string.Empty).Distinct().Count()).ToString(), out intRemoveCount);
                    if (intRSCount != intRemoveCount)
                    {
                        blValidate = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, CBEMessages.LCS_DISTRIBUTION_LIST_MISS), string.Empty, -1, -1, string.Empty, 1);
                    }
                }
                // blValidate stays true only when the order exists and every count comparison in
                // the user and group blocks matched.
                if (blValidate) 
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including the NucleusException raised for bad input, becomes a
                // message built from its text, and the method returns the unchanged Failure.
                oErrList = new List<string>();
                oErrList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 1, oErrList), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogging);
                oDiagnostics = null;
                oDBManager = null;
                oErrList = null;
                oParamList = null;
                oSQLList = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// This method is used to delete Order Life Cycle Distribution Option
        /// </summary>
        /// <param name="oDsInput">DataSet oDsInput</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode RemoveOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oErrList = null;
            List<string> oParamList = null;
            List<string> oSQLList = null;
            int OrderId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginLogging);
                // Same input rule as the validator. OrderId is parsed here because every delete
                // statement takes it as its first parameter.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][CBEProject.ORDER_ID].ToString(), out OrderId))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.VALIDATION_FAILED));
                }
                // Validation re-checks the input and the order and adds its own messages; on
                // Failure nothing is deleted.
                if (ValidateRemoveOrderLifecycleDistributionOption(oDsInput)==CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                // Delete statements from every input table collect in oSQLList and are run
                // together by one ExecuteSQL call at the end.
                oSQLList = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                // The validator does not inspect this table or the external users table; it reads
                // only the user and group tables.
                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION].Rows.Count; iIndex++)
                    {
                        // A new list is built for each row. Its order of OrderId, status code and
                        // distribution list id is the parameter order both templates below
                        // receive.
                        oParamList = new List<string>();
                        oParamList.Add(OrderId.ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION].Rows[iIndex][CBEProject.STATUS_CODE].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION].Rows[iIndex][CBEProject.DIST_LIST_ID].ToString());
                        // Each row adds two statements that share the same parameters, with the
                        // email list removal queued before the distribution removal.
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.REMOVE_ORDER_MASTER_EMAIL_LIST, oParamList));
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.REMOVE_ORDER_LIFECYCLE_DISTRIBUTION, oParamList));
                    }
                }

                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows.Count; iIndex++)
                    {
                        // User rows pass OrderId, status code, login name and distribution list
                        // id, in that order. Values come from ToString, so a DBNull becomes an
                        // empty string.
                        oParamList = new List<string>();
                        oParamList.Add(OrderId.ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows[iIndex][CBEProject.STATUS_CODE].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows[iIndex][CBEProject.LOGIN_NAME].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS].Rows[iIndex][CBEProject.DIST_LIST_ID].ToString());

                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS, oParamList));
                    }                  
                }

                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows.Count; iIndex++)
                    {
                        // Group rows pass OrderId, status code, group code and distribution list
                        // id, in that order.
                        oParamList = new List<string>();
                        oParamList.Add(OrderId.ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows[iIndex][CBEProject.STATUS_CODE].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows[iIndex][CBEProject.GROUP_CODE].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP].Rows[iIndex][CBEProject.DIST_LIST_ID].ToString());                       
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_GROUPS, oParamList));
                    }
                }
                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL) && oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL].Rows.Count; iIndex++)
                    {
                        // External user rows pass OrderId, status code, distribution list id and
                        // then email address id, so here the list id comes third rather than last.
                        oParamList = new List<string>();
                        oParamList.Add(OrderId.ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL].Rows[iIndex][CBEProject.STATUS_CODE].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL].Rows[iIndex][CBEProject.DIST_LIST_ID].ToString());
                        oParamList.Add(oDsInput.Tables[CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL].Rows[iIndex][CBEProject.EMAIL_ADDRESS_ID].ToString());
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, CEnumerator.ProjectSQLs.REMOVE_ORDER_LIFECYCLE_DISTRIBUTION_USERS_EXTERNAL, oParamList));
                    }
                }
                // With no statements queued, the method reports NoChange. Example: remove tables
                // that are present but all empty, with validation passing, give NoChange, which
                // Manage does not treat as Failure.
                if (oSQLList.Count > 0)
                {
                    // If ExecuteSQL returns anything but Success, oReturnCode stays Failure.
                    if (oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.Success)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                    {
                    oReturnCode = CEnumerator.ReturnCode.NoChange;
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are turned into a message and the method returns Failure, as in the
                // validator.
                oErrList = new List<string>();
                oErrList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 1, oErrList), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogging);
                oDiagnostics = null;
                oDBManager = null;
                oErrList = null;
                oParamList = null;
                oSQLList = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// This method is used to manage Order Life Cycle Distribution Option
        /// </summary>
        /// <param name="oDsInput">DataSet oDsInput</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ManageOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oErrList = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginLogging);
                // Unlike the other two methods, this check does not parse ORDER_ID; the removal
                // does that when it runs.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CBEMessages.VALIDATION_FAILED));
                }
                // The presence of any remove table, even an empty one, triggers the removal. Only
                // Failure stops here, so NoChange falls through to the add step.
                if (oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS) || oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_GROUP) || oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION) || oDsInput.Tables.Contains(CBEProject.INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL))
                {
                    if (RemoveOrderLifecycleDistributionOption(oDsInput) == CEnumerator.ReturnCode.Failure)
                        return oReturnCode;
                }
                // Adds run after removals, so the removal batch has already been passed to
                // ExecuteSQL when AddOrderLifecycleDistributionOption starts; a Failure here only
                // returns and does not reverse that batch.
                if (oDsInput.Tables.Contains(CBEProject.INPUT_ADD_LCS_DIST_OPTION_USERS) || oDsInput.Tables.Contains(CBEProject.INPUT_ADD_LCS_DIST_OPTION_GROUP) || oDsInput.Tables.Contains(CBEProject.INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL))
                {
                    if (AddOrderLifecycleDistributionOption(oDsInput) == CEnumerator.ReturnCode.Failure)
                        return oReturnCode;
                }
                // Reached when neither step returned Failure, including when the input held none
                // of the remove or add tables.
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // Exceptions, including the NucleusException for bad input, become a message, and
                // the method returns Failure.
                oErrList = new List<string>();
                oErrList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 1, oErrList), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndLogging);
                oDiagnostics = null;
                oErrList = null;
            }
            return oReturnCode;
        }
    }
}
