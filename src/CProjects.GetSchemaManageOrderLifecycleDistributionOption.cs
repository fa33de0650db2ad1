/*
 * Builds and checks the DataSet that carries input for an order lifecycle distribution option. The
 * schema method returns an empty template of eight named input tables. The validator looks up
 * three of those tables by the same names and hands each one to CTools.ValidateInputDataTable.
 * Both methods share moBaton: it is passed by reference to CDiagnostics and CTools, and its
 * Messages list is where every validation or error message ends up.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using System.IO.Compression;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract;
using PelvaNix;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Transactions;
namespace PelvaNix
{
    public partial class CProjects
    {
        #region Order Lifecycle Distribution Option
        /// <summary>
        /// Returns a new DataSet with eight empty tables, each holding a PROCESS_ID column. No rows
        /// are added, so callers receive only the column layout to fill in.
        /// </summary>
        public System.Data.DataSet GetSchemaManageOrderLifecycleDistributionOption()
        {
            // The diagnostics object brackets the method, with a Start record here and an
            // EndSuccess record in the finally block.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDtInput = null;
            // There is no catch block, so an exception thrown while building the tables leaves the
            // method without a return value, yet the finally block still records EndSuccess.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTool = new CTools(ref moBaton);
                oDsInput = new DataSet();

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                // AddInputDataColumn receives the table by reference and appends one column per
                // call, so columns appear in the order of these calls.
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);


                oDsInput.Tables.Add(oDtInput);
                // The table now belongs to the DataSet; clearing the local before the next block
                // ensures the following columns go into a new table rather than this one.
                oDtInput = null;

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_ADD_LCS_DIST_OPTION_USERS";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                // In this table the fourth argument is true only for USER_SL_NO and NO_OF_COPIES;
                // elsewhere it is true only for USER_SL_NO in the external add table. Its meaning
                // is defined inside CTools.
                oTool.AddInputDataColumn(ref oDtInput, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                oDtInput = new DataTable();
                // Has the same shape as the users table but keys on GROUP_CODE, and it has no
                // USER_SL_NO or NO_OF_COPIES columns.
                oDtInput.TableName = "INPUT_ADD_LCS_DIST_OPTION_GROUP";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_LCS_DIST_OPTION";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_LCS_DIST_OPTION_USERS";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);
                oDtInput = null;

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_LCS_DIST_OPTION_GROUP";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);

                oDtInput = new DataTable();
                // External users are identified by EMAIL_ADDRESS_ID instead of LOGIN_NAME.
                oDtInput.TableName = "INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "USER_TYPE", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "USER_SL_NO", CEnumerator.DBManager.DataTypes.Int, true, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);

                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL";
                oTool.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "STATUS_CODE", CEnumerator.DBManager.DataTypes.NChar, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oTool.AddInputDataColumn(ref oDtInput, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Int, false, false, null, null, null, false, false, 0);
                oDsInput.Tables.Add(oDtInput);

                // This is set after all tables are added, and only INPUT_MAIN gets a key. ADO.NET
                // then makes PROCESS_ID unique and non-null there, so adding two main rows with
                // the same PROCESS_ID throws.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSuccess);
                oDiag = null;
                oDtInput = null;
            }
            // Returned only when every table was built; the finally block has already cleared the
            // diagnostics object and the local table reference.
            return oDsInput;
        }
        /// <summary>
        /// The result starts as KwsUnexpectedError and becomes KwsOK only when all three table
        /// checks pass. Every other path, including null input, too few tables or an exception,
        /// returns the error code.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAddOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.KwsUnexpectedError;
            string sInputTable, sMandatoryFields, sAtLeastOneOfFields;
            // All three strings start empty so each is defined before the try block.
            sInputTable = sMandatoryFields = sAtLeastOneOfFields = string.Empty;
            List<Wrench_Shared.CMessage> oColMessage = null;
            List<string> oColMessageParameter = null;
            bool blnInputDataTableOk = false;
            bool blnUsersDataTableOk = false;
            bool blnGroupDataTableOk = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null DataSet adds CProjects message 2 and skips all validation, leaving the
                // error code in place.
                if (oDsInput != null)
                {
                    oColMessage = new List<CMessage>();
                    // The method needs at least two tables; for example, a DataSet holding only
                    // INPUT_MAIN adds CTools message 36 and returns early. The finally block still
                    // runs and records diagnostics.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTools, 36, null, 1));
                        return enumReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sInputTable = "INPUT_MAIN";
                    sMandatoryFields = "PROCESS_ID,ORDER_ID";
                    sAtLeastOneOfFields = "PROCESS_ID,ORDER_ID";
                    // For the main table the mandatory list and the at-least-one list are
                    // identical.
                    blnInputDataTableOk = oTools.ValidateInputDataTable(CEnumerator.Modules.CProjects, ref oColMessage, ref oDsInput, sInputTable, sMandatoryFields, sAtLeastOneOfFields);

                    sInputTable = "INPUT_ADD_LCS_DIST_OPTION_USERS";
                    sMandatoryFields = "PROCESS_ID,LOGIN_NAME,USER_TYPE,STATUS_CODE,USER_SL_NO,NO_OF_COPIES,DIST_LIST_ID";
                    // The mandatory list is always passed in full. The at-least-one list is filled
                    // only when this table exists and has rows; otherwise an empty string is
                    // passed. For example, a DataSet whose users table has zero rows is checked
                    // with an empty at-least-one list. How that empty list is treated is decided
                    // by ValidateInputDataTable.
                    if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                    {
                        // This list leaves out USER_SL_NO and NO_OF_COPIES, the two columns built
                        // with a true fourth argument in the schema.
                        sAtLeastOneOfFields = "PROCESS_ID,LOGIN_NAME,USER_TYPE,STATUS_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        sAtLeastOneOfFields = string.Empty;
                    }

                    // Each check runs whether or not the earlier ones passed, so messages from all
                    // three tables accumulate in oColMessage before any result is combined.
                    blnUsersDataTableOk = oTools.ValidateInputDataTable(CEnumerator.Modules.CProjects, ref oColMessage, ref oDsInput, sInputTable, sMandatoryFields, sAtLeastOneOfFields);

                    sInputTable = "INPUT_ADD_LCS_DIST_OPTION_GROUP";
                    sMandatoryFields = "PROCESS_ID,GROUP_CODE,USER_TYPE,STATUS_CODE,DIST_LIST_ID";
                    // This applies the same rule as for users: the at-least-one list is non-empty
                    // only when the group table exists and holds rows.
                    if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                    {
                        sAtLeastOneOfFields = "PROCESS_ID,GROUP_CODE,USER_TYPE,STATUS_CODE,DIST_LIST_ID";
                    }
                    else
                    {
                        sAtLeastOneOfFields = string.Empty;
                    }

                    blnGroupDataTableOk = oTools.ValidateInputDataTable(CEnumerator.Modules.CProjects, ref oColMessage, ref oDsInput, sInputTable, sMandatoryFields, sAtLeastOneOfFields);


                    // Only the main, add-users and add-group tables take part in this result. The
                    // remove and external tables from the schema are not examined by this method.
                    if ((blnInputDataTableOk && (blnUsersDataTableOk && blnGroupDataTableOk)))
                    {
                        enumReturnCode = CEnumerator.ReturnCode.KwsOK;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, 2, null, 1));

                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of CProjects message 1. The
                // return code keeps its initial error value.
                oColMessageParameter = new List<string>();
                oColMessageParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, 1, oColMessageParameter, 1));
            }
            finally
            {
                // Messages gathered by CTools are copied to moBaton here so they survive every
                // exit path, including the early return. After an exception they appear after the
                // exception message.
                if (oColMessage != null && oColMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oColMessage);
                }

                // EndSuccess is recorded on every exit from this method, whether or not validation
                // passed.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSuccess);
                oDiag = null;
                oColMessage = null;
                sMandatoryFields = null;
                oColMessageParameter = null;
            }
            return enumReturnCode;
        }
        #endregion
    }
}
