/*
 * Validates and applies add, update and remove changes to an order's role-cost rows, and also
 * reads an order's row, writes an operation-log entry and reads an order's start and end dates.
 * ManageRoleCost checks the input shape and runs ValidateManageRoleCost. It then turns every
 * remove, add and update row into SQL and passes the whole list to one ExecuteSQL call. All
 * methods share the moBaton set by the constructor: diagnostics and database managers are built
 * from it, and problems are reported by adding messages to moBaton.Messages. Row ids from the
 * input tables that go into query templates are first normalised by ToIdText.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Linq;
using System.Data.SqlTypes;
using System.Globalization;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Validation
        /// <summary>
        /// Returns Success only when the input shape, ValidateDataManageRoleCost and the database
        /// checks on the add and update tables all pass; every other outcome returns GenericError
        /// with one or more messages added to moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRoleCost(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.GenericError;
            List<string> asDBParams = null;
            List<string> oGroupMatch = null;

            // These hold normalised ids, one per input row in row order, so duplicates stay in the
            // lists and are joined into the query text as they are.
            List<string> lstroleCostId = new List<string>();
            List<string> lstroleCostIdUpdate = new List<string>();

            string sRoleCostId = string.Empty;
            string sRoleCostIdUpdate = string.Empty;

            DataSet roDataSet = null;


            DataTable all_records = null;
            

            int orderid = -1;
            // count and tasksCount hold the COUNT values read from the first and second result
            // tables of the add-row query; int.TryParse sets them to 0 when the text is not an
            // integer.
            int count = -1;
            int tasksCount = -1;
            // Each flag starts true and stays true when its table is absent, empty, or the query
            // returns nothing to check.
            bool addIsSucess = true;
            bool updateIsSucess = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);

                // INPUT_MAIN must exist with at least one row, and the set must hold at least
                // three tables in total; otherwise the NucleusException is caught below and turned
                // into a message.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_MAIN.ToString()) || oDsInput.Tables[CEnumerator.Inputs.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 2));
                }

                // GenericError from the data check ends validation before any database query is
                // run.
                if (ValidateDataManageRoleCost(oDsInput) == CEnumerator.ReturnCode.GenericError)
                {
                    return lRetVal;
                }
                // If ORDER_ID is not an integer, int.TryParse sets orderid to 0, not the initial
                // -1.
                int.TryParse(oDsInput.Tables[CEnumerator.Inputs.INPUT_MAIN.ToString()].Rows[0]["ORDER_ID"].ToString(), out orderid);

                if (oDBMgr == null)
                {
                    oDBMgr = new CDBManager(ref moBaton);
                }
                if (oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()))
                {
                    if (oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows.Count > 0)
                    {
                        // A GROUP_ID that is empty, DBNull or not an integer makes ToIdText throw;
                        // the catch block then reports it and validation returns GenericError.
                        for (int iCon = 0; iCon < oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows.Count; iCon++)
                        {
                            lstroleCostId.Add(ToIdText(oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["GROUP_ID"]));
                        }

                        // For GROUP_ID values 7, 9 and 9 the joined text is "7,9,9".
                        sRoleCostId = string.Join(",", lstroleCostId);

                        asDBParams = new List<string>();
                        oGroupMatch = new List<string>();
                        oGroupMatch.Add(sRoleCostId);
                        // The first query receives only the joined id list; the COUNT in its first
                        // row is compared below with the number of distinct GROUP_IDs.
                        asDBParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.ATTACHMENTS, 54, oGroupMatch));

                        // oGroupMatch is reused, so the second template receives two values: the
                        // same id list at index 0 and the order id at index 1.
                        oGroupMatch.Add(orderid.ToString());
                        asDBParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 292, oGroupMatch));

                        // Both queries go to one GetData call; the checks read the first result
                        // table for the first query and the second result table for the second.
                        roDataSet = oDBMgr.GetData(asDBParams);
                        if (roDataSet != null && roDataSet.Tables.Count > 0)
                        {
                            if (roDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(roDataSet.Tables[0].Rows[0]["COUNT"].ToString(), out count);
                                all_records = new DataTable();
                                // A distinct projection of GROUP_ID; for input 7, 9, 9 it has two
                                // rows.
                                all_records = oDsInput.Tables["INPUT_ADD_ROLE_COST"].DefaultView.ToTable(true, "GROUP_ID");
                                // With input 7, 9, 9 and a database COUNT of 2, this check passes,
                                // but the duplicate check below still fails because 2 distinct ids
                                // differ from 3 rows.
                                if (count != all_records.Rows.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 409));
                                    addIsSucess = false;
                                }
                                // Any positive COUNT from the second query rejects the additions
                                // with message 412.
                                int.TryParse(roDataSet.Tables[1].Rows[0]["COUNT"].ToString(), out tasksCount);
                                if (tasksCount > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 412));
                                    addIsSucess = false;
                                }
                                // Catches duplicate GROUP_IDs in the input. Both this check and
                                // the count check add message 409, so one bad set can add it
                                // twice.
                                if (all_records.Rows.Count != oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 409));
                                    addIsSucess = false;
                                }
                            }
                        }
                    }
                }

                if (oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()))
                {
                    if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows.Count > 0)
                    {
                        for (int iCon = 0; iCon < oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows.Count; iCon++)
                        {
                            // As with additions, an ORDER_GROUP_ID that is not an integer throws
                            // in ToIdText and ends validation with GenericError.
                            lstroleCostIdUpdate.Add(ToIdText(oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["ORDER_GROUP_ID"]));
                        }

                        sRoleCostIdUpdate = string.Join(",", lstroleCostIdUpdate);

                        asDBParams = new List<string>();
                        oGroupMatch = new List<string>();
                        oGroupMatch.Add(sRoleCostIdUpdate);
                        // Only the joined ORDER_GROUP_ID list is passed to this query.
                        asDBParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 293, oGroupMatch));


                        roDataSet = oDBMgr.GetData(asDBParams);
                        if (roDataSet != null && roDataSet.Tables.Count > 0)
                        {
                            // The duplicate check below runs only when this query's first table
                            // has at least one row.
                            if (roDataSet.Tables[0].Rows.Count > 0)
                            {
                                all_records = new DataTable();
                                all_records = oDsInput.Tables["INPUT_UPDATE_ROLE_COST"].DefaultView.ToTable(true, "ORDER_GROUP_ID");

                                // For ORDER_GROUP_ID values 15 and 15 the distinct table has 1 row
                                // against 2 input rows, so message 412 is added.
                                if (all_records.Rows.Count != oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 412));
                                    updateIsSucess = false;
                                }
                            }
                        }
                    }
                }

                // Both flags must still be true; otherwise lRetVal keeps its GenericError value.
                if (addIsSucess && updateIsSucess)
                {
                    lRetVal = CEnumerator.ReturnCode.Success;
                }
                
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the parameter of ORDERS message 1 instead of
                // being rethrown.
                asDBParams = new List<string>();
                asDBParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 1, asDBParams));

                return lRetVal;
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so every
                // Entry diagnosis above is paired with an Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBMgr = null;
                asDBParams = null;
                asDBParams = null;
                oDiagnostics = null;
                roDataSet = null;
                oGroupMatch = null;
                all_records = null;
            }
            return lRetVal;
        }

        /// <summary>
        /// Converts a cell value to plain integer text for use in query templates. The result holds
        /// only an optional minus sign and digits.
        /// </summary>
        private static string ToIdText(object oValue)
        {
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 0042 "
            // gives "42". Convert.ToString returns an empty string for null and DBNull, and
            // long.Parse then throws FormatException. Values outside the long range throw
            // OverflowException.
            return long.Parse(Convert.ToString(oValue), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Manage Role Cost
        /// <summary>
        /// Returns Success after all statements run, Nothing when no input row produced a
        /// statement, and GenericError on any validation, build or execution failure.
        /// </summary>
        public CEnumerator.ReturnCode ManageRoleCost(DataSet oDsInput)
        {
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.GenericError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> asDBParams = null;
            List<string> oGroupMatch = null;
            List<string> asFinalSQL = null;


            DataSet loDS = null;
            int orderid = -1;
            int roleCostId = -1;

            string xFilter = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBMgr = new CDBManager(ref moBaton);

               
                // This repeats the shape check in ValidateManageRoleCost, so a malformed set fails
                // here before validation runs.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_MAIN.ToString()) || oDsInput.Tables[CEnumerator.Inputs.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 2));
                }

                // ValidateManageRoleCost returns only Success or GenericError; its messages are
                // already in moBaton.Messages when this returns.
                if (ValidateManageRoleCost(oDsInput) == CEnumerator.ReturnCode.GenericError)
                {
                    return lRetVal;
                }

                // As in validation, a non-integer ORDER_ID becomes 0.
                int.TryParse(oDsInput.Tables[CEnumerator.Inputs.INPUT_MAIN.ToString()].Rows[0]["ORDER_ID"].ToString(), out orderid);
                
                // Statements are collected in this order: removals, then additions, then updates.
                // Nothing is executed until every row has been turned into SQL. So a row whose id
                // makes ToIdText throw means this call executes none of the statements.
                asFinalSQL = new List<string>();
                if (oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_REMOVE_ROLE_COST.ToString()))
                {
                    if (oDsInput.Tables[CEnumerator.Inputs.INPUT_REMOVE_ROLE_COST.ToString()].Rows.Count > 0)
                    {
                        for (int iCon = 0; iCon < oDsInput.Tables[CEnumerator.Inputs.INPUT_REMOVE_ROLE_COST.ToString()].Rows.Count; iCon++)
                        {
                            // Each removed row gets its own ORDERS 2167 statement, built from that
                            // row's normalised ORDER_GROUP_ID.
                            oGroupMatch = new List<string>();
                            oGroupMatch.Add(ToIdText(oDsInput.Tables[CEnumerator.Inputs.INPUT_REMOVE_ROLE_COST.ToString()].Rows[iCon]["ORDER_GROUP_ID"]));
                            asFinalSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 2167, oGroupMatch));
                        }

                    }

                }
                if (oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()))
                {
                    if (oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows.Count > 0)
                    {
                        for (int iCon = 0; iCon < oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows.Count; iCon++)
                        {
                            // GetNextId is called once per added row, so each inserted
                            // ORDER_GROUP_ID value differs from the others built in this loop.
                            roleCostId = GetNextId(CEnumerator.Project.Identifiers.ORDER_GROUP_ID);

                            /// Get variable for the query
                            loDS = new DataSet();
                            CSQLManager.MakeParm(ref loDS, "ORDER_GROUP_ID", CEnumerator.DBManager.DataTypes.DBBigInt, roleCostId.ToString());
                            CSQLManager.MakeParm(ref loDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.DBBigInt, orderid.ToString());
                            // GROUP_ID, COST and OVERTIME_RATE are passed as their raw cell text
                            // through typed parameters, not through ToIdText.
                            CSQLManager.MakeParm(ref loDS, "GROUP_ID", CEnumerator.DBManager.DataTypes.DBBigInt, oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["GROUP_ID"].ToString());
                            CSQLManager.MakeParm(ref loDS, "COST", CEnumerator.DBManager.DataTypes.DBDecimal, oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["COST"].ToString());
                            CSQLManager.MakeParm(ref loDS, "OVERTIME_RATE", CEnumerator.DBManager.DataTypes.DBDecimal, oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["OVERTIME_RATE"].ToString());
                            // DBNull.ToString() is empty, so both a DBNull and an empty
                            // CURRENCY_ID leave the column out of the insert.
                            if (oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["CURRENCY_ID"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref loDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.DBBigInt, oDsInput.Tables[CEnumerator.Inputs.INPUT_ADD_ROLE_COST.ToString()].Rows[iCon]["CURRENCY_ID"].ToString());
                            }
                            asFinalSQL.Add(CSQLManager.GetSQL(CEnumerator.Tables.ORDER_GROUP.ToString(), loDS));

                        }
                    }
                }

                if (oDsInput.Tables.Contains(CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()))
                {
                    if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows.Count > 0)
                    {
                        for (int iCon = 0; iCon < oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows.Count; iCon++)
                        {
                            /// Get variable for the query
                            loDS = new DataSet();
                            // Each of COST, CURRENCY_ID and OVERTIME_RATE follows the same
                            // three-way rule. Non-empty text is sent as the value, as in "12.5".
                            // An empty string that is not DBNull is sent as a parameter with a
                            // null value. DBNull leaves the field out of loDS, so the update does
                            // not touch that column.
                            if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["COST"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref loDS, "COST", CEnumerator.DBManager.DataTypes.DBDecimal, oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["COST"].ToString());
                            }
                            else if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["COST"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref loDS, "COST", CEnumerator.DBManager.DataTypes.DBBigInt, null);
                            }
                            if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["CURRENCY_ID"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref loDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.DBBigInt, oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["CURRENCY_ID"].ToString());
                            }
                            else if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["CURRENCY_ID"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref loDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.DBBigInt, null);
                            }
                            if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["OVERTIME_RATE"].ToString().Length > 0)
                            {
                                CSQLManager.MakeParm(ref loDS, "OVERTIME_RATE", CEnumerator.DBManager.DataTypes.DBDecimal, oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["OVERTIME_RATE"].ToString());
                            }
                            else if (oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["OVERTIME_RATE"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref loDS, "OVERTIME_RATE", CEnumerator.DBManager.DataTypes.DBBigInt, null);
                            }
                            // The set clause is built from whichever parameters were added above,
                            // using the client time zone held on the baton.
                            xFilter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDS);

                            oGroupMatch = new List<string>();
                            oGroupMatch.Add(xFilter);
                            oGroupMatch.Add(ToIdText(oDsInput.Tables[CEnumerator.Inputs.INPUT_UPDATE_ROLE_COST.ToString()].Rows[iCon]["ORDER_GROUP_ID"]));
                            // ORDERS 1052 receives the set clause at index 0 and the row's
                            // normalised ORDER_GROUP_ID at index 1.
                            asFinalSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 1052, oGroupMatch));
                        }
                    }
                }




                // The list is empty only when the remove, add and update tables are all absent or
                // have no rows.
                if (asFinalSQL.Count > 0)
                {
                    // The whole list, removals through updates, is passed to one ExecuteSQL call;
                    // any result other than Success adds DBMANAGER message 26 and returns
                    // GenericError.
                    if (oDBMgr.ExecuteSQL(asFinalSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26));
                        return lRetVal;
                    }
                    lRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // Nothing tells the caller that validation passed but there was no work to do.
                    lRetVal = CEnumerator.ReturnCode.Nothing;
                }
            }
            catch (Exception oEx)
            {
                // As in validation, the exception text becomes the parameter of ORDERS message 1
                // and GenericError is returned.
                asDBParams = new List<string>();
                asDBParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 1, asDBParams));
                return lRetVal;
            }
            finally
            {
                oDBMgr = null;
                asDBParams = null;
                asFinalSQL = null;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oGroupMatch = null;
                loDS = null;
            }
            return lRetVal;
        }
        #endregion
        #region Retrieve Functions 

        /// <summary>
        /// Keeps the caller's baton; every method here builds its diagnostics and database managers
        /// from it and reports problems through its Messages list.
        /// </summary>
        public CProjects(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Fetches back the properties of an Object in a Collection.
        /// </summary>
        /// <returns>A fresh datatable copy of the object that contains latest object data.
        /// </returns>
        public DataTable GetProperties(int iObjectId)
        {
            // Unlike the other methods, this one has no catch block. Its NucleusExceptions and any
            // database exceptions reach the caller after the finally block has logged the Exit.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager roDatabase = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            List<string> asFinalSQL = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 are rejected before any query runs.
                if (iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 2));
                }

                /// Get variable for the query
                asFinalSQL = new List<string>();
                asFinalSQL.Add(iObjectId.ToString());
                // ORDERS query 1 takes the object id as its only value; GetProjectDates uses the
                // same query, narrowed to three fields.
                oDataSet = roDatabase.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 1, asFinalSQL));

                // A missing result throws message 154, so a normal return always has at least one
                // row in the first table.
                if (oDataSet == null || oDataSet.Tables.Count <= 0 || oDataSet.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 154));
                }
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                asFinalSQL = null;
                oDiagnostic = null;
                roDatabase = null;
            }
            // Only the first result table is returned; the caller owns it after this point.
            return oDataSet.Tables[0];

        }
        #endregion

        #region Operation Logic
        /// <summary>
        /// Writes one row to ORDER_OPERATION_LOG and returns Success, or GenericError with a
        /// message added to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Project.Operations eOperation, CEnumerator.Objects eObject, int iObjectId, int iRevisionNo, string sDescription)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oStatement = null;
            string msSQL = string.Empty;
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.GenericError;
            int lNextId = -1;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Revision 0 is accepted, but object ids must be at least 1.
                if (iObjectId < 1 || iRevisionNo < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 2));
                    return lRetVal;
                }

                CDBManager oDbManager = new CDBManager(ref moBaton);
                // The new log id is taken before the parameters are built and becomes
                // OPERATION_ID.
                lNextId = GetNextId(CEnumerator.Project.Identifiers.OPERATION_LOG_ID);

                //Get variables for the query 
                CSQLManager.MakeParm(ref oStatement, "OPERATION_ID", CEnumerator.DBManager.DataTypes.DBBigInt, lNextId.ToString());
                // Enum arguments are stored as their integer values, so an operation member whose
                // value is 3 is written as "3".
                CSQLManager.MakeParm(ref oStatement, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.DBBigInt, ((int)eOperation).ToString());
                CSQLManager.MakeParm(ref oStatement, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.DBBigInt, ((int)eObject).ToString());
                CSQLManager.MakeParm(ref oStatement, "OBJECT_ID", CEnumerator.DBManager.DataTypes.DBBigInt, iObjectId.ToString());
                CSQLManager.MakeParm(ref oStatement, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DBString, moBaton.msLoginName);
                // The log time comes from CTools.GetDate at minute accuracy.
                CSQLManager.MakeParm(ref oStatement, "LOG_TIME", CEnumerator.DBManager.DataTypes.DBDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Minutes));
                CSQLManager.MakeParm(ref oStatement, "DESCRIPTION", CEnumerator.DBManager.DataTypes.DBString, sDescription);
                CSQLManager.MakeParm(ref oStatement, "REVISION_NO", CEnumerator.DBManager.DataTypes.DBBigInt, iRevisionNo.ToString());
                CSQLManager.MakeParm(ref oStatement, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.DBString, moBaton.msWorkStationID);

                ///Get the insert statement 
                msSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Tables.ORDER_OPERATION_LOG.ToString(), oStatement);

                /// Execute Statement
                if (oDbManager.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Success)
                {
                    // A failed insert adds DBMANAGER message 26 and keeps GenericError.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26));
                    return lRetVal;
                }

                lRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // Unlike the other methods, this adds the raw exception text without wrapping it
                // in ORDERS message 1; lRetVal stays GenericError.
                moBaton.Messages.Add(oException.Message);
            }

            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oStatement = null;
                oTools = null;
            }

            return lRetVal;
        }
        #endregion


        #region Project Dates

        /// <summary>
        /// Gets the project start and finish dates based on project id
        /// </summary>
        /// <param name="iProjectId">Id of the project to get the dates for</param>
        /// <param name="dStartDate">Project start date</param>
        /// <param name="dEndDate">Project Finish date</param>
        /// <returns>Success/Failure</returns>
        public CEnumerator.ReturnCode GetProjectDates(int iProjectId, ref DateTime dStartDate, ref DateTime dEndDate)
        {

            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lRetVal = CEnumerator.ReturnCode.GenericError;
            DataSet oDataSet = null;
            string msSQL = string.Empty;

            List<string> asDBParams = null;


            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 return GenericError without touching the ref arguments.
                if (iProjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 2));
                    return lRetVal;
                }
                CDBManager oDbManager = new CDBManager(ref moBaton);

                asDBParams = new List<string>();
                asDBParams.Add(iProjectId.ToString());
                // Narrows ORDERS query 1 to the three fields read below.
                msSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, 1, asDBParams), "DEAD_LINE_ORDER,END_DATE,START_DATE");

                oDataSet = oDbManager.GetData(msSQL);
                // A null result or one with no tables adds DBMANAGER message 26; a table with no
                // rows is reported separately as ORDERS message 221.
                if (oDataSet == null || oDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26));
                    return lRetVal;
                }
                if (oDataSet.Tables[0].Rows.Count > 0)
                {
                    // DateTime.TryParse writes to its out argument even when parsing fails,
                    // setting it to DateTime.MinValue. So both ref arguments are overwritten here,
                    // and an unreadable date comes back as MinValue. Parsing uses the current
                    // culture.
                    DateTime.TryParse(oDataSet.Tables[0].Rows[0][CEnumerator.ProjectFields.START_DATE.ToString()].ToString(), out dStartDate);
                    DateTime.TryParse(oDataSet.Tables[0].Rows[0][CEnumerator.ProjectFields.END_DATE.ToString()].ToString(), out dEndDate);
                    // A DEAD_LINE_ORDER of 1 forces dEndDate to DateTime.MinValue, and an empty
                    // value skips this check. Non-integer text makes int.Parse throw, and the
                    // catch returns GenericError. The ref dates have already been overwritten by
                    // then.
                    if (oDataSet.Tables[0].Rows[0]["DEAD_LINE_ORDER"].ToString().Length > 0 && (int.Parse(oDataSet.Tables[0].Rows[0]["DEAD_LINE_ORDER"].ToString()) == 1))
                    {
                        dEndDate = DateTime.MinValue;
                    }
                    lRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // The order id matched no row, so the ref dates keep the caller's values.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 221));
                    return lRetVal;
                }
            }
            catch (Exception exc)
            {
                // Parse and database exceptions become ORDERS message 1 with the exception text,
                // and GenericError is returned.
                asDBParams = new List<string>();
                asDBParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 1, asDBParams));
                return lRetVal;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostic = null;
                oDataSet = null;
                asDBParams = null;
            }

            return lRetVal;
        }//method closure



        #endregion

    }//class closure
}//namespace closure
