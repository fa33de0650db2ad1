/*
 * Defines the input contract for managing module security and checks incoming data against it.
 * GetSchemaManageModuleSecurity returns an empty DataSet with four tables (INPUT_MAIN,
 * INPUT_USERS, INPUT_GROUPS and INPUT_SECURITY_DETAILS), each with a PROCESS_ID column.
 * ValidateDataManageModuleSecurity takes a DataSet of that shape, runs the shared table validation
 * on each table and adds the resulting messages to the shared moBaton. It returns Success only
 * when every table check passes, at least one user or group row is present and each main row has
 * at least one matching security detail row.
 */
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Wrench_FileManager;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;
using System.Security.Principal;
namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Builds the schema only, with no rows, so callers fill the returned tables before
        /// validation. The exit diagnostic runs in finally, so it is logged even if adding a column
        /// throws, in which case the exception propagates and nothing is returned.
        /// </summary>
        public DataSet GetSchemaManageModuleSecurity()
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DataSet oDsOutput = null;
            DataTable oDtTable = null;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);
                oDsOutput = new DataSet();
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "MODULE_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oDsOutput.Tables.Add(oDtTable);
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_USERS";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "LOGIN_NAME", DBManager.DataTypes.TypeVarChar, true, false, null, null, null, false, false);
                oDsOutput.Tables.Add(oDtTable);
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_GROUPS";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "GROUP_ID", DBManager.DataTypes.TypeInt, true, false, null, null, null, false, false);
                oDsOutput.Tables.Add(oDtTable);
                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_SECURITY_DETAILS";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "SECURITY_ID", DBManager.DataTypes.TypeInt, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDtTable, "VALUE", DBManager.DataTypes.TypeInt, true, false, null, null, null, false, false);
                oDsOutput.Tables.Add(oDtTable);
                // set primary Key
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                                                               oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                                                            };
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                oDtTable = null;
            }
            return oDsOutput;
        }
        /// <summary>
        /// The result starts at Failed and switches to Success only at the very end, so an early
        /// return or a caught exception leaves it Failed.
        /// </summary>
        private ReturnCode ValidateDataManageModuleSecurity(DataSet oDsInput)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            ReturnCode functionReturnValue = ReturnCode.Failed;
            DataRow[] oDrRows = null;
            // Collects messages from the table validations. They are copied into moBaton.Messages
            // only in finally, so they land after any message added directly to moBaton during the
            // run.
            List<CMessage> oMessages = null;
            List<string> oSubstitutionValues = null;
            string strTableName = string.Empty;
            string strColumnsList = string.Empty;
            string strKeyColumns = string.Empty;
            bool blnReturn = false;
            bool blnReturnDetails = false;
            bool blnReturnUser = false;
            bool blnReturnGroup = false;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Null Checking of the data set.
                if ((oDsInput != null))
                {
                    oMessages = new List<CMessage>();

                    // Validation of Incoming Dataset for the numebr of tables.
                    if (oDsInput.Tables.Count < 4)
                    {
                        //Input Dataset is missing the required data tables.
                        oMessages.Add(CMsgManager.GetMessage(Modules.WrenchCommon, 36, null));
                    }
                    // Validate main table.
                    oTools = new CTools(ref moBaton);
                    strTableName = "INPUT_MAIN";
                    strColumnsList = "PROCESS_ID,MODULE_ID";
                    strKeyColumns = "PROCESS_ID,MODULE_ID";
                    blnReturn = oTools.ValidateInputDataTable(Modules.BizLogic, ref oMessages, ref oDsInput, strTableName, strColumnsList, strKeyColumns);
                    // A missing table makes the name lookup return null, so this row count throws
                    // and the catch reports message 1 instead. With no users and no groups,
                    // blnReturn is cleared.
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                    {
                        // At least one user or group required.
                        blnReturn = false;
                        // This message goes straight to moBaton rather than oMessages. The
                        // remaining tables are still validated so their messages are gathered too.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 25));
                    }

                    // Validate Input users table
                    strTableName = "INPUT_USERS";
                    strColumnsList = "PROCESS_ID,LOGIN_NAME";
                    strKeyColumns = string.Empty;
                    blnReturnUser = oTools.ValidateInputDataTable(Modules.BizLogic, ref oMessages, ref oDsInput, strTableName, strColumnsList, strKeyColumns);
                    // Validate Input groups table
                    strTableName = "INPUT_GROUPS";
                    strColumnsList = "PROCESS_ID,GROUP_ID";
                    strKeyColumns = string.Empty;
                    blnReturnGroup = oTools.ValidateInputDataTable(Modules.BizLogic, ref oMessages, ref oDsInput, strTableName, strColumnsList, strKeyColumns);

                    // Validate Input security details table
                    for (int iMainRow = 0; iMainRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iMainRow++)
                    {
                    // The filter text is built by concatenation. For example, a main row with
                    // PROCESS_ID 7 selects detail rows with "PROCESS_ID = 7".
                    oDrRows = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("PROCESS_ID = " + oDsInput.Tables["INPUT_MAIN"].Rows[iMainRow]["PROCESS_ID"]?.ToString());
                    if (oDrRows == null || oDrRows.Length == 0)
                    {
                        // No security details selected
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 31));
                        // Returns Failed at the first main row that has no details. Finally still
                        // runs, so messages from the earlier table checks still reach moBaton, but
                        // the details table itself is never validated.
                        return functionReturnValue;
                    }
                    }

                    strTableName = "INPUT_SECURITY_DETAILS";
                    strColumnsList = "PROCESS_ID,SECURITY_ID,VALUE";
                    // Key columns are checked only when detail rows exist. Reaching this point
                    // with no detail rows is possible only when INPUT_MAIN is empty, since the
                    // loop above would otherwise have returned.
                    if ((oDsInput.Tables.Contains("INPUT_SECURITY_DETAILS")) && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count > 0)
                    {
                        strKeyColumns = "PROCESS_ID,SECURITY_ID";
                    }
                    else
                    {
                        strKeyColumns = string.Empty;
                    }
                    blnReturnDetails = oTools.ValidateInputDataTable(Modules.BizLogic, ref oMessages, ref oDsInput, strTableName, strColumnsList, strKeyColumns);
                    // All four flags must be true. The non-short-circuit & changes nothing here
                    // because every validation has already run.
                    if (blnReturn & blnReturnDetails & blnReturnUser & blnReturnGroup)
                    {
                        functionReturnValue = ReturnCode.Success;
                    }
                }
                else
                {
                    //No Data found in the Input Dataset
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 2));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one thrown for an absent table, is reported as
                // message 1 with the exception text as its substitution value, and the result
                // stays Failed.
                oSubstitutionValues = new List<string>();
                oSubstitutionValues.Add(ex.Message);
                //An unspecified error while validating the Incoming dataset: &1.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 1, oSubstitutionValues));
            }
            finally
            {
                // attach messages with exceptions
                if ((oMessages != null) && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                oTools = null;
                oMessages = null;
                oSubstitutionValues = null;
            }
            return functionReturnValue;
        }
    }
}
