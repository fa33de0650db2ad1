/*
 * Builds distribution SQL for one order from a DataSet and runs it as one batch, and also checks
 * the input tables used to remove such distribution options. AddOrderLifecycleDistributionOption
 * reads ORDER_ID from INPUT_MAIN. It turns each row of up to three optional tables (users, groups,
 * external users) into a statement from CSQLManager.GetSQL, then passes the whole list to
 * CDBManager.ExecuteSQL. Both methods report problems by adding messages to the shared moBaton
 * rather than throwing. Both bracket their work with CDiagnostics entry and exit calls, and the
 * exit call sits in finally so it runs on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    #region CProjects Definition

    public partial class CProjects
    {
        #region AddOrderLifecycleDistributionOption
        /// <summary>
        /// Returns Failure by default, Success only when ExecuteSQL reports Success, and
        /// BreakSilent when none of the three row tables has any rows. Any exception, including the
        /// validation one thrown below, is caught here and never reaches the caller.
        /// </summary>
        public CEnumerator.ReturnCode AddOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet moDsOutMessage = null;
            List<string> alParms = null;
            List<string> alSQLList = null;
            // Stays -1 until TryParse succeeds; the parsed value is then reused as ORDER_ID for
            // every generated statement.
            int intOrderId = -1;

            try
            {
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // Data Validation

                if (!(oDsInput != null
                    && oDsInput.Tables.Count >= 2
                    && oDsInput.Tables.Contains("INPUT_MAIN")
                    && oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1
                    && Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId)
                    ))
                {
                    // Thrown when there are fewer than two tables, INPUT_MAIN is missing or empty,
                    // or the first row's ORDER_ID is not an Int32 (for example "abc", or DBNull,
                    // whose ToString is empty). Only the first INPUT_MAIN row is read. This
                    // method's own catch handles the throw, records a Common message 1 and leaves
                    // the result at Failure.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2, null, (int)CEnumerator.MessageType.Error));
                }

                // A failed check returns Failure before any SQL is built; the finally block still
                // logs the exit point.
                if (ValidateAddOrderLifecycleDistributionOption(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enmReturnCode;
                }

                // Collects every statement so that all rows from all three tables go to the
                // database in a single ExecuteSQL call.
                alSQLList = new List<string>();

                moDBManager = new CDBManager(ref moBaton);

                // Each row table is optional; a missing or empty table adds no statements.
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count; i++)
                    {
                        // A fresh DataSet for each row keeps parameters from the previous row out
                        // of this row's statement.
                        moDsOutMessage = new DataSet();
                        // ORDER_ID comes from INPUT_MAIN, not from the row, so every statement
                        // targets the same order. Values are passed as strings with a declared
                        // data type.
                        CSQLManager.MakeParm(ref moDsOutMessage, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["USER_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["USER_SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["NO_OF_COPIES"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // One ORDER_LCS_USER_DISTRIBUTION statement per user row, carrying login,
                        // user type, serial number, copy count and list id.
                        alSQLList.Add(CSQLManager.GetSQL("ORDER_LCS_USER_DISTRIBUTION", moDsOutMessage));

                    }
                }
                // Group rows supply GROUP_CODE in place of login, serial number and copy count.
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count; i++)
                    {
                        moDsOutMessage = new DataSet();
                        CSQLManager.MakeParm(ref moDsOutMessage, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["USER_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        alSQLList.Add(CSQLManager.GetSQL("ORDER_LCS_USER_GROUP_DISTRIBUTION", moDsOutMessage));

                    }
                }
                // External rows carry EMAIL_ADDRESS_ID and USER_SL_NO but no copy count.
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count; i++)
                    {
                        moDsOutMessage = new DataSet();
                        CSQLManager.MakeParm(ref moDsOutMessage, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["EMAIL_ADDRESS_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["USER_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref moDsOutMessage, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["USER_SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        alSQLList.Add(CSQLManager.GetSQL("ORDER_LCS_USER_DISTRIBUTION_EXT", moDsOutMessage));

                    }
                }
                // Statements are ordered users, then groups, then external. For example, two user
                // rows and one group row give three statements in that order.
                if (alSQLList.Count > 0)
                {
                    // Any result other than Success from ExecuteSQL leaves the return code at
                    // Failure.
                    if (moDBManager.ExecuteSQL(alSQLList) == CEnumerator.ReturnCode.Success)
                    {
                        enmReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // With no rows to write, nothing is executed and no message is added;
                    // BreakSilent tells the caller this case apart from a failure.
                    enmReturnCode = CEnumerator.ReturnCode.BreakSilent;
                }
            }
            catch (Exception IgnoreEx)
            {
                // The exception text becomes the single parameter of Common message 1, so the
                // caller sees why it failed through moBaton.
                alParms = new List<string>();
                alParms.Add(IgnoreEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, alParms, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // The exit diagnosis runs on the validation return, on the normal path and after a
                // caught exception alike.
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                moDiagnosis = null;
                moDBManager = null;
                moDsOutMessage = null;
                alParms = null;
                alSQLList = null;
            }

            return enmReturnCode;
        }
        #endregion
        /// <summary>
        /// Returns Success only when INPUT_MAIN and all three removal tables pass
        /// ValidateInputDataTable. Validation messages gather in a local list and are copied to
        /// moBaton in finally, so they still reach the caller when an exception interrupts the
        /// checks.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Failure;
            string strModuleCode = "";
            string strInputColumns = "";
            string strRequiredColumns = "";
            List<CMessage> oMessageList = null;
            List<string> alParms = null;
            bool blnMainModuleValidated = false;
            bool blnListsModuleValidated = false;
            bool blnUsersModuleValidated = false;
            bool blnGroupsModuleValidated = false;
            try
            {
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                if (oDsInput != null)
                {
                    oMessageList = new List<CMessage>();

                    // Fewer than two tables is rejected at once with DlpManagement message 36. The
                    // message list is still empty at this point, so finally adds nothing more.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DlpManagement, 36, null, 1));
                        return CEnumerator.ReturnCode.Failure;
                    }

                    Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);

                    // INPUT_MAIN always has PROCESS_ID and ORDER_ID as required columns, whatever
                    // the other tables hold.
                    strModuleCode = "INPUT_MAIN";
                    strInputColumns = "PROCESS_ID,ORDER_ID";
                    strRequiredColumns = "PROCESS_ID,ORDER_ID";
                    blnMainModuleValidated = moTools.ValidateInputDataTable(CEnumerator.Modules.Common, ref oMessageList, ref oDsInput, strModuleCode, strInputColumns, strRequiredColumns, null);

                    strModuleCode = "INPUT_REMOVE_LCS_DIST_OPTION";
                    strInputColumns = "PROCESS_ID,STATUS_CODE,DIST_LIST_ID";
                    // Columns are passed as required only when this table exists and has rows;
                    // otherwise the required list is empty.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION"].Rows.Count > 0)
                    {
                        strRequiredColumns = "PROCESS_ID,STATUS_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        strRequiredColumns = "";
                    }

                    // Each result is stored and the checks are combined only at the end. All four
                    // tables are therefore checked and report their messages in one pass, even
                    // after an earlier one fails.
                    blnListsModuleValidated = moTools.ValidateInputDataTable(CEnumerator.Modules.Common, ref oMessageList, ref oDsInput, strModuleCode, strInputColumns, strRequiredColumns, null);

                    strModuleCode = "INPUT_REMOVE_LCS_DIST_OPTION_USERS";
                    strInputColumns = "PROCESS_ID,LOGIN_NAME,STATUS_CODE,DIST_LIST_ID";
                    // The users table follows the same rule, adding LOGIN_NAME to the columns it
                    // checks.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                    {
                        strRequiredColumns = "PROCESS_ID,LOGIN_NAME,STATUS_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        strRequiredColumns = "";
                    }
                    blnUsersModuleValidated = moTools.ValidateInputDataTable(CEnumerator.Modules.Common, ref oMessageList, ref oDsInput, strModuleCode, strInputColumns, strRequiredColumns, null);

                    strModuleCode = "INPUT_REMOVE_LCS_DIST_OPTION_GROUP";
                    strInputColumns = "PROCESS_ID,GROUP_CODE,STATUS_CODE,DIST_LIST_ID";
                    // The group table follows the same rule, with GROUP_CODE in place of
                    // LOGIN_NAME.
                    if (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                    {
                        strRequiredColumns = "PROCESS_ID,GROUP_CODE,STATUS_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        strRequiredColumns = "";
                    }
                    blnGroupsModuleValidated = moTools.ValidateInputDataTable(CEnumerator.Modules.Common, ref oMessageList, ref oDsInput, strModuleCode, strInputColumns, strRequiredColumns, null);

                    // A single false flag leaves the result at Failure, while the messages from
                    // every table are still kept.
                    if (blnMainModuleValidated && blnListsModuleValidated && blnUsersModuleValidated && blnGroupsModuleValidated)
                        enmReturnCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // A null DataSet adds Common message 2 and returns Failure without running any
                    // table check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 2, null, (int)CEnumerator.MessageType.Error));
                }
            }
            catch (Exception IgnoreEx)
            {
                alParms = new List<string>();
                alParms.Add(IgnoreEx.Message);
                // Exceptions become Common message 1 carrying their text; the return code stays
                // Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, alParms, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // Copies the collected validation messages to moBaton on every path after the list
                // was created, including early returns and caught exceptions.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }

                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                moDiagnosis = null;
                oMessageList = null;
                strInputColumns = null;
                alParms = null;
            }

            return enmReturnCode;
        }
    }
    #endregion
}
