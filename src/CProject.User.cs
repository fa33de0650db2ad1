/*
 * Builds and checks the DataSet used to add, update and remove user roles on an order.
 * GetSchemaManageUserRoles returns four empty tables for a caller to fill: INPUT_MAIN,
 * ADD_USER_ROLE, UPDATE_USER_ROLE and REMOVE_USER_ROLE. ValidateDataManageUserRoles checks a
 * filled set of that shape table by table through CTools.ValidateInputDataTable. Validation
 * messages are gathered in a local list and copied to moBaton.Messages at the end. The return code
 * is Success only when all four tables pass.
 */
using MsgBank = Wrench_MessageBank.CMsgManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// This method will provide the Schema of Manage User Roles
        /// </summary>
        /// <returns>The Data Set which has the Tables for Manage Users Roles</returns>
        public System.Data.DataSet GetSchemaManageUserRoles()
        {
            // Entry and Exit diagnostics pair through try/finally. There is no catch, so an
            // exception while building tables reaches the caller after Exit is logged.
            Wrench_Utilities.CDiagnostics Diag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet moDs = null;
            System.Data.DataTable moDt = null;
            try
            {
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                Wrench_Utilities.CTools objTool = new Wrench_Utilities.CTools(ref moBaton);

                moDs = new System.Data.DataSet();
                moDt = new System.Data.DataTable();
                moDt.TableName = "INPUT_MAIN";
                objTool.AddInputDataColumn(ref moDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                moDs.Tables.Add(moDt);

                // moDt is pointed at a new table for each section; the previous table already
                // belongs to moDs.
                moDt = null;
                moDt = new System.Data.DataTable();
                moDt.TableName = "ADD_USER_ROLE";
                objTool.AddInputDataColumn(ref moDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "USER_GROUP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, false, false, null, null, null, false, false, 0);
                // BUDGETED_DURATION is the only Float column and the only one whose first flag
                // argument is true. ADD and UPDATE share the same four columns, while
                // REMOVE_USER_ROLE has no duration column.
                objTool.AddInputDataColumn(ref moDt, "BUDGETED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, true, false, null, null, null, false, false, 0);
                moDs.Tables.Add(moDt);

                moDt = null;
                moDt = new System.Data.DataTable();
                moDt.TableName = "UPDATE_USER_ROLE";
                objTool.AddInputDataColumn(ref moDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "USER_GROUP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "BUDGETED_DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Float, true, false, null, null, null, false, false, 0);
                moDs.Tables.Add(moDt);

                moDt = null;
                moDt = new System.Data.DataTable();
                moDt.TableName = "REMOVE_USER_ROLE";
                objTool.AddInputDataColumn(ref moDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "USER_GROUP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, false, false, null, null, null, false, false, 0);
                objTool.AddInputDataColumn(ref moDt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, false, false, null, null, null, false, false, 0);
                moDs.Tables.Add(moDt);

                // Making PROCESS_ID the key of INPUT_MAIN means a second INPUT_MAIN row with the
                // same PROCESS_ID throws a ConstraintException. The other tables have no key, so
                // they accept duplicate rows.
                moDs.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { moDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;
                moDt = null;
            }
            return moDs;
        }

        /// <summary>
        /// This method will validate the input data set
        /// </summary>
        /// <param name="oDsInput">Data Set which the caller need to pass which has the schema of the GetSchemaManageUserRoles</param>
        /// <returns>Return type of the Function. Whether the process is success or failure or nothing</returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageUserRoles(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics Diag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Failure is the default, so the null input, the too-few-tables return and any
            // exception all report Failure.
            Wrench_Shared.CEnumerator.ReturnCode enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            string strTablename = string.Empty;
            string strColumns = string.Empty;
            string strReferCols = string.Empty;
            System.Collections.Generic.List<Wrench_Shared.CMessage> moMessages = null;
            System.Collections.Generic.List<string> moPlaceHolders = null;
            bool blnReturn1 = false;
            bool blnReturn2 = false;
            bool blnReturn3 = false;
            bool blnReturn4 = false;

            try
            {
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    // Messages from the table checks collect here and are moved to moBaton in
                    // finally. They are published even if a later check throws; on the early
                    // return just below the list is still empty.
                    moMessages = new System.Collections.Generic.List<Wrench_Shared.CMessage>();
                    // Only the table count is checked here. Whether the four tables have the
                    // expected names is left to the per-table checks.
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(MsgBank.GetMessage(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_User_Messages.PR_INVALID_INPUT_PARAM));
                        return enRetValue;
                    }
                    Wrench_Utilities.CTools objTool = new Wrench_Utilities.CTools(ref moBaton);

                    strTablename = "INPUT_MAIN";
                    strColumns = "PROCESS_ID,ORDER_ID";
                    strReferCols = "PROCESS_ID,ORDER_ID";
                    // INPUT_MAIN is always checked with both columns as the reference list,
                    // whatever its row count.
                    blnReturn1 = objTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.ApexBL, ref moMessages, ref oDsInput, strTablename, strColumns, strReferCols);

                    strTablename = "ADD_USER_ROLE";
                    strColumns = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME,BUDGETED_DURATION";
                    // For each action table, the reference column list is passed only when the
                    // table exists and has rows. An absent or empty table is checked with an empty
                    // list.
                    if (oDsInput.Tables.Contains("ADD_USER_ROLE") && oDsInput.Tables["ADD_USER_ROLE"].Rows.Count > 0)
                    {
                        strReferCols = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME";
                    }
                    else
                    {
                        strReferCols = string.Empty;
                    }
                    blnReturn2 = objTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.ApexBL, ref moMessages, ref oDsInput, strTablename, strColumns, strReferCols);

                    strTablename = "UPDATE_USER_ROLE";
                    strColumns = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME,BUDGETED_DURATION";
                    // Same rule as ADD_USER_ROLE, applied to UPDATE_USER_ROLE.
                    if (oDsInput.Tables.Contains("UPDATE_USER_ROLE") && oDsInput.Tables["UPDATE_USER_ROLE"].Rows.Count > 0)
                    {
                        strReferCols = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME";
                    }
                    else
                    {
                        strReferCols = string.Empty;
                    }
                    blnReturn3 = objTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.ApexBL, ref moMessages, ref oDsInput, strTablename, strColumns, strReferCols);

                    strTablename = "REMOVE_USER_ROLE";
                    strColumns = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME";
                    // Same rule again. REMOVE_USER_ROLE's column list omits BUDGETED_DURATION,
                    // matching its schema.
                    if (oDsInput.Tables.Contains("REMOVE_USER_ROLE") && oDsInput.Tables["REMOVE_USER_ROLE"].Rows.Count > 0)
                    {
                        strReferCols = "PROCESS_ID,USER_GROUP_ID,LOGIN_NAME";
                    }
                    else
                    {
                        strReferCols = string.Empty;
                    }
                    blnReturn4 = objTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.ApexBL, ref moMessages, ref oDsInput, strTablename, strColumns, strReferCols);

                    // All four checks run regardless of earlier results, so messages for every
                    // faulty table are collected in one pass. Success needs all four to be true;
                    // for example, a failing UPDATE_USER_ROLE alone makes the result Failure.
                    if (blnReturn1 && blnReturn2 && blnReturn3 && blnReturn4)
                    {
                        enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null input produces PR_INVALID_INPUT, while a non-null set with fewer than
                    // four tables produces PR_INVALID_INPUT_PARAM.
                    moBaton.Messages.Add(MsgBank.GetMessage(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_User_Messages.PR_INVALID_INPUT));
                }
            }
            catch (System.Exception objException)
            {
                // The exception text becomes the placeholder of PR_EXCEPTION, and enRetValue stays
                // at Failure.
                moPlaceHolders = new System.Collections.Generic.List<string>();
                moPlaceHolders.Add(objException.Message);
                moBaton.Messages.Add(MsgBank.GetMessage(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_User_Messages.PR_EXCEPTION, moPlaceHolders, 1));
            }
            finally
            {
                // Runs on every path, including the early return for too few tables and after an
                // exception, so collected messages always reach moBaton.
                if (moMessages != null && moMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(moMessages);
                }
                Diag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                Diag = null;
                moMessages = null;
                strColumns = null;
                moPlaceHolders = null;
            }
            return enRetValue;
        }
    }
}
