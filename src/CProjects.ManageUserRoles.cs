/*
 * Applies removals, additions and budget-duration updates of user group and login pairs for one
 * order, all read from an input DataSet. ManageUserRoles first checks the input's shape and reads
 * the order id from the first row of the main table. It then calls ValidateManageUserRoles, which
 * itself calls ValidateDataManageUserRoles and stops on FAIL. The validator joins the requested
 * pairs into OR-joined WHERE fragments and compares the counts that come back from the queries
 * with the number of pairs, adding any problems to moBaton.Messages. After validation, one
 * statement per requested change is queued (deletes, then inserts, then updates) and the whole
 * list is sent in a single ExecuteSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    /// <summary>
    /// Summary description for ProjectsDetail.
    /// </summary> 

    public partial class CProjects
    {
        #region "Declarations"
        #endregion "Declarations"

        #region "SupportFunctions"
        /// <summary>
        /// Doubles each single quote so a login name can be placed inside a quoted SQL literal
        /// built by concatenation; for example O'Neil becomes O''Neil. A null input gives null back
        /// through the null-conditional operator.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return sValue?.Replace("'", "''");
        }

        /// <summary>
        /// Returns SUCCESS only when every check passes. Otherwise it returns FAIL with reasons
        /// added to moBaton.Messages. Several checks only clear bDoesNotExist rather than
        /// returning, so one call can report more than one problem. Early returns happen only when
        /// data validation fails or a query comes back empty.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageUserRoles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new(ref moBaton);
            CDBManager oDB = null;

            // Starts as FAIL, so every path that does not reach the final flag check, including a
            // caught exception, returns FAIL.
            CEnumerator.ReturnCode ioRefReturnCode = CConstants.FAIL;

            DataSet oDataSet = null;

            List<string> olParm = null;
            List<string> olSQL = null;
            List<string> olSetStatementParams = null;

            string sUserGroupsCondition = string.Empty;
            string sUserGroupsInnerCondition = string.Empty;

            int iOrderId = CConstants.INVALID_ID;
            // If the COUNT text cannot be parsed, TryParse sets this to 0, and that value does not
            // trigger the duplicate-in-database message.
            int iAddedCount = CConstants.INVALID_ID;

            // Cleared by any check that fails without returning; only a flag that is still true at
            // the end yields SUCCESS.
            bool bDoesNotExist = true;


            try
            {
                // Set Wrench Diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Check whether the incoming dataset contains rows or not.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains(CConstants.TABLE_INPUT_MAIN) ||
                oDsInput.Tables[CConstants.TABLE_INPUT_MAIN].Rows.Count < CConstants.ONE || !Int32.TryParse(oDsInput.Tables[CConstants.TABLE_INPUT_MAIN].Rows[CConstants.NO][CColumns.COLUMN_ORDER_ID].ToString(), out iOrderId))
                {
                    // If the dataset doesn't contain any rows, then set message into the baton.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_UNABLE_TO_PROCESS, null, CConstants.ONE));
                }

                // Validate input Data.
                if (ValidateDataManageUserRoles(oDsInput) == CConstants.FAIL)
                {
                    // Returns FAIL before any database query is issued.
                    return ioRefReturnCode;
                }

                oDB = new CDBManager(ref moBaton);

                // Pairs to add are first checked for duplicates within the request itself; the
                // database is queried only when none are found.
                if (oDsInput.Tables.Contains(CTable.UPDATES.ADD_USER_ROLE) && oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows.Count > CConstants.NO)
                {
                    // Validate duplcate combination of user group id and login name in input dataset.
                    string[] sUserGroupsArray = oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].AsEnumerable()
                    .Select(row => string.Concat(row.Field<int>(CColumns.COLUMN_USER_GROUP_ID), row.Field<string>(CColumns.COLUMN_LOGIN_NAME)))
                    .Distinct().ToArray();

                    // Compares the number of distinct group-id-plus-login keys with the row count.
                    // For example, three rows in which two have the same pair give two distinct
                    // keys, so 2 is not equal to 3 and the request is rejected as a duplicate.
                    if (!sUserGroupsArray.Length.ToString().Equals(oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows.Count.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_UNABLE_TO_ADD_DUPLICATE_RESOURCE, null, CConstants.ONE));
                        bDoesNotExist = false;
                    }
                    else
                    {
                        // Builds one "(USER_GROUP_ID=n AND LOGIN_NAME=…)" fragment per row and
                        // joins them with OR. For example, rows (5, amy) and (7, bob) give two
                        // bracketed fragments separated by " OR ". This condition is passed to
                        // query 18.
                        sUserGroupsArray = oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].AsEnumerable()
                            .Select(row => string.Concat(@"(USER_GROUP_ID=", row.Field<int>(CColumns.COLUMN_USER_GROUP_ID), @" AND LOGIN_NAME=", CConstants.SINGLE_QUOTE_ENDS, EscapeSqlLiteral(row.Field<string>(CColumns.COLUMN_LOGIN_NAME)), CConstants.SINGLE_QUOTE_ENDS, @")")).ToArray();
                        sUserGroupsCondition = string.Join(@" OR ", sUserGroupsArray);

                        // Get Condition for where clause to get the Group Data.
                        sUserGroupsArray = oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].AsEnumerable()
                        .Select(row => string.Concat(@"(GROUP_CODE=", row.Field<int>(CColumns.COLUMN_USER_GROUP_ID), @" AND LOGIN_NAME=", CConstants.SINGLE_QUOTE_ENDS, EscapeSqlLiteral(row.Field<string>(CColumns.COLUMN_LOGIN_NAME)), CConstants.SINGLE_QUOTE_ENDS, @")")).ToArray();
                        sUserGroupsInnerCondition = string.Join(@" OR ", sUserGroupsArray);

                        olSetStatementParams = new List<string>();
                        olSetStatementParams.Add(sUserGroupsInnerCondition);

                        olSQL = new List<string>();
                        // Query 27's result becomes table 0 and query 18's becomes table 1. The
                        // COUNT checks below read the tables by index, so this order must be kept.
                        olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN, 27, olSetStatementParams));            // Get count of valid user groups and users.


                        olSetStatementParams = new List<string>();
                        olSetStatementParams.Add(sUserGroupsCondition);
                        // The order id is passed as the second parameter of query 18, after the
                        // pair condition.
                        olSetStatementParams.Add(iOrderId.ToString());
                        olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 18, olSetStatementParams));          // Get Assigned ORG resources.



                        oDataSet = new DataSet();
                        oDataSet = oDB.GetData(olSQL, false);
                        // Both result tables must be present and the first must have a row,
                        // because both COUNT values are read from row 0 below.
                        if (oDataSet == null || oDataSet.Tables.Count < CConstants.TWO || oDataSet.Tables[CConstants.NO].Rows.Count < CConstants.ONE)
                        {
                            // If the dataset is empty then return error.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAELEMENT, CMessage.D26.MSG_OPERATION_FAILED, null, CConstants.ONE));
                            return ioRefReturnCode;
                        }

                        // Query 27's COUNT must equal the number of requested pairs. For example,
                        // three pairs with a COUNT of 2 means one group and login combination was
                        // not found. The values are compared as strings.
                        if (!sUserGroupsArray.Length.ToString().Equals(oDataSet.Tables[CConstants.NO].Rows[CConstants.NO]["COUNT"].ToString()))
                        {
                            // If the user groups and User IDs are not valid then add error.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_INVALID_USER_GROUP_AND_USER, null, CConstants.ONE));
                            bDoesNotExist = false;
                        }

                        // A nonzero COUNT from query 18 means at least one requested pair is
                        // already assigned to this order, so inserting it would clash with an
                        // existing row.
                        _ = int.TryParse(oDataSet.Tables[CConstants.ONE].Rows[CConstants.NO]["COUNT"].ToString(), out iAddedCount);
                        if (iAddedCount > CConstants.NO)
                        {
                            // If combination of user group id and login id is duplicate at database level then show message and return
                            // otherwise primary key error will be thrown.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_UNABLE_TO_ADD_DUPLICATE_RESOURCE, null, CConstants.ONE));
                            bDoesNotExist = false;
                        }
                    }

                }
                // Pairs to update are only checked for existence on the order, using query 18
                // alone, so its result is table 0 here.
                if (oDsInput.Tables.Contains(CTable.UPDATES.UPDATE_USER_ROLE) && oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows.Count > CConstants.NO)
                {
                    string[] sUserGroupsArray = oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].AsEnumerable()
                        .Select(row => string.Concat(@"(USER_GROUP_ID=", row.Field<int>(CColumns.COLUMN_USER_GROUP_ID), @" AND LOGIN_NAME=", CConstants.SINGLE_QUOTE_ENDS, EscapeSqlLiteral(row.Field<string>(CColumns.COLUMN_LOGIN_NAME)), CConstants.SINGLE_QUOTE_ENDS, @")")).ToArray();
                    sUserGroupsCondition = string.Join(@" OR ", sUserGroupsArray);


                    olSetStatementParams = new List<string>();
                    olSetStatementParams.Add(sUserGroupsCondition);
                    olSetStatementParams.Add(iOrderId.ToString());

                    olSQL = new List<string>();
                    olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 18, olSetStatementParams));

                    oDataSet = new DataSet();
                    oDataSet = oDB.GetData(olSQL, false);
                    if (oDataSet == null || oDataSet.Tables.Count < CConstants.ONE || oDataSet.Tables[CConstants.NO].Rows.Count < CConstants.ONE)
                    {
                        // If the dataset is empty then return error.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAELEMENT, CMessage.D26.MSG_OPERATION_FAILED, null, CConstants.ONE));
                        return ioRefReturnCode;
                    }

                    // Distinct pairs are compared here, not rows. Two update rows for (5, amy)
                    // give a distinct length of 1, which matches a COUNT of 1 when that pair
                    // exists once.
                    string[] sDistinctUserGroupsArray = oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].AsEnumerable()
                    .Select(row => string.Concat(row.Field<int>(CColumns.COLUMN_USER_GROUP_ID), row.Field<string>(CColumns.COLUMN_LOGIN_NAME)))
                    .Distinct().ToArray();

                    if (!sDistinctUserGroupsArray.Length.ToString().Equals(oDataSet.Tables[CConstants.NO].Rows[CConstants.NO]["COUNT"].ToString()))
                    {
                        // If the user groups and User IDs are not valid then add error.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_INVALID_USER_GROUP_AND_USER, null, CConstants.ONE));
                        bDoesNotExist = false;
                    }
                }



                // If bDoesNotExist is true, then all validation has been passed.
                if (bDoesNotExist)
                {
                    // Reached with the flag still true only when none of the checks above cleared
                    // it.
                    ioRefReturnCode = CConstants.SUCCESS;
                }

            }
            catch (Exception oEx)
            {
                // The NucleusException thrown for malformed input also lands here, so its message
                // is reported as the parameter of a system-error message and the method returns
                // FAIL.
                olParm = new List<string>();
                olParm.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_SYSTEM_ERROR, olParm, CConstants.ONE));
            }
            finally
            {
                // Finalize the Wrench Diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);

                oDiag = null;
                oDB = null;

                oDataSet = null;

                olParm = null;
                olSetStatementParams = null;
                olSQL = null;
            }


            return ioRefReturnCode;
        }
        #endregion "SupportFunctions"

        #region "Methods"
        /// <summary>
        /// This is the main function of the Project Details, that manages the Resources of a project that includes removal,
        /// editing, updating and insertion of project level resources.
        /// </summary> 
        /// <param name="oDsInput"></param> 
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageUserRoles(DataSet oDsInput)
        {
            CDiagnostics oDiag = new(ref moBaton);
            CDBManager oDB = null;

            // Stays FAIL unless ExecuteSQL succeeds or there turns out to be nothing to save.
            CEnumerator.ReturnCode ioRefReturnCode = CConstants.FAIL;

            DataSet oDataSet = null;

            List<string> olParm = null;
            List<string> olParamList = null;
            List<string> olSQL = null;

            // Holds the SET clause built for each update row.
            string sUpdate = string.Empty;
            int iOrderId = CConstants.INVALID_ID;

            try
            {
                // Set Wrench Diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Check whether the incoming dataset contains rows or not.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains(CConstants.TABLE_INPUT_MAIN) ||
                oDsInput.Tables[CConstants.TABLE_INPUT_MAIN].Rows.Count < CConstants.ONE || !Int32.TryParse(oDsInput.Tables[CConstants.TABLE_INPUT_MAIN].Rows[CConstants.NO][CColumns.COLUMN_ORDER_ID].ToString(), out iOrderId))
                {
                    // If the dataset doesn't contain any rows, then set message into the baton.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_ERR_UNABLE_TO_PROCESS, null, CConstants.ONE));
                }

                // Validate input Data.
                if (ValidateManageUserRoles(oDsInput) == CConstants.FAIL)
                {
                    // A validation failure returns before any statement is built, so no change
                    // from the request is executed.
                    return ioRefReturnCode;
                }


                // Every delete, insert and update is collected in this list and sent together in
                // the single ExecuteSQL call at the end.
                olSQL = new List<string>();
                oDB = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains(CTable.UPDATES.REMOVE_USER_ROLE) && oDsInput.Tables[CTable.UPDATES.REMOVE_USER_ROLE].Rows.Count > CConstants.NO)
                {
                    // Builds one delete statement per removal row from template 2028. Its
                    // parameters, in order, are the order id, the escaped login and the group id.
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CTable.UPDATES.REMOVE_USER_ROLE].Rows.Count; iIndex++)
                    {
                        olParamList = new List<string>();

                        olParamList.Add(iOrderId.ToString());
                        // The login is escaped because the template embeds it as a literal; the
                        // group id is passed through as its text form.
                        olParamList.Add(EscapeSqlLiteral(oDsInput.Tables[CTable.UPDATES.REMOVE_USER_ROLE].Rows[iIndex][CColumns.COLUMN_LOGIN_NAME].ToString()));
                        olParamList.Add(oDsInput.Tables[CTable.UPDATES.REMOVE_USER_ROLE].Rows[iIndex][CColumns.COLUMN_USER_GROUP_ID].ToString());

                        olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2028, olParamList));                // Delete Resource.
                    }
                }

                // Insert statements are queued after all deletes.
                if (oDsInput.Tables.Contains(CTable.UPDATES.ADD_USER_ROLE) && oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows.Count > CConstants.NO)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows.Count; iIndex++)
                    {
                        // A fresh DataSet for each row keeps each insert's parameters separate
                        // from the previous row's.
                        oDataSet = new DataSet();

                        _ = CSQLManager.MakeParm(ref oDataSet, CColumns.COLUMN_ORDER_ID, CEnumerator.DBManager.DataTypes.RDBMSInteger, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        _ = CSQLManager.MakeParm(ref oDataSet, CColumns.COLUMN_USER_GROUP_ID, CEnumerator.DBManager.DataTypes.RDBMSInteger, oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows[iIndex][CColumns.COLUMN_USER_GROUP_ID].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        _ = CSQLManager.MakeParm(ref oDataSet, CColumns.COLUMN_LOGIN_NAME, CEnumerator.DBManager.DataTypes.RDBMSVarChar, oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows[iIndex][CColumns.COLUMN_LOGIN_NAME].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // The budgeted duration is passed as text but typed as a float parameter;
                        // the four parameters form the insert into ORDER_RES_GROUP.
                        _ = CSQLManager.MakeParm(ref oDataSet, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.RDBMSFloat, oDsInput.Tables[CTable.UPDATES.ADD_USER_ROLE].Rows[iIndex]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        olSQL.Add(CSQLManager.GetSQL("ORDER_RES_GROUP", oDataSet));             // Add Resource.
                    }
                }

                if (oDsInput.Tables.Contains(CTable.UPDATES.UPDATE_USER_ROLE) && oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows.Count > CConstants.NO)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows.Count; iIndex++)
                    {
                        // A fresh parameter set per row; a row that adds no parameter produces no
                        // update statement.
                        oDataSet = new DataSet();

                        // Non-empty text sets the duration to that value.
                        if (oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows[iIndex]["BUDGETED_DURATION"].ToString().Length > CConstants.NO)
                        {
                            _ = CSQLManager.MakeParm(ref oDataSet, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.RDBMSFloat, oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows[iIndex]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        else if (!oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows[iIndex]["BUDGETED_DURATION"].Equals(DBNull.Value))
                        {
                            _ = CSQLManager.MakeParm(ref oDataSet, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.RDBMSFloat, (string)null, CEnumerator.DBManager.DBOperators.EQUAL);
                        }

                        // Only rows that produced a parameter get an update, through template
                        // 1004. Its parameters, in order, are the SET clause, the escaped login,
                        // the order id and the group id.
                        if (oDataSet != null && oDataSet.Tables.Count > CConstants.NO && oDataSet.Tables[CConstants.NO].Rows.Count > CConstants.NO)
                        {
                            // The SET clause is built using the client time zone held on the
                            // baton.
                            sUpdate = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);

                            olParamList = new List<string>();

                            olParamList.Add(sUpdate);
                            olParamList.Add(EscapeSqlLiteral(oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows[iIndex][CColumns.COLUMN_LOGIN_NAME].ToString()));
                            olParamList.Add(iOrderId.ToString());
                            olParamList.Add(oDsInput.Tables[CTable.UPDATES.UPDATE_USER_ROLE].Rows[iIndex][CColumns.COLUMN_USER_GROUP_ID].ToString());

                            olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1004, olParamList));
                        }
                    }
                }

                // When nothing was queued, for example when the only update rows have DBNull
                // durations, no database call is made and COMPLETED_WITH_NOTHING_TO_SAVE is
                // returned.
                if (olSQL.Count > CConstants.NO)
                {
                    // Any result other than SUCCESS from ExecuteSQL leaves the return code at
                    // FAIL.
                    if (oDB.ExecuteSQL(olSQL) == CConstants.SUCCESS)
                    {
                        ioRefReturnCode = CConstants.SUCCESS;
                    }
                }
                else
                {
                    ioRefReturnCode = CConstants.COMPLETED_WITH_NOTHING_TO_SAVE;
                }

            }
            catch (Exception oEx)
            {
                // Exceptions are not rethrown; their message becomes the parameter of a
                // system-error message, and FAIL is returned.
                olParm = new List<string>();
                olParm.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMessage.B10.MSG_SYSTEM_ERROR, olParm, CConstants.ONE));
            }
            finally
            {
                // Finalize the Wrench Diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);

                oDiag = null;
                oDB = null;

                oDataSet = null;

                olParm = null;
                olParamList = null;
                olSQL = null;
            }


            return ioRefReturnCode;
        }


        #endregion "Methods
    }
}
