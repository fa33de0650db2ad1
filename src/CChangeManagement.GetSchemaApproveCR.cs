/*
 * Defines the input layout for approving a change request and checks a caller's DataSet against
 * that same layout. GetSchemaApproveCR returns an empty DataSet holding one INPUT_MAIN table with
 * five NVarChar columns, keyed on PROCESS_ID. ValidateDataApproveCR checks a supplied DataSet for
 * that table and those columns, all of them mandatory. Both methods bracket their work with
 * diagnostic Start and Finish calls on the shared moBaton. Validation reports failures and caught
 * exceptions by adding messages to moBaton.Messages and returning a code, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CChangeManagement
    {
        #region HEADER CHANGE REQUEST
        /// <summary>
        /// The table name and column names here must stay in step with the strings in
        /// ValidateDataApproveCR, or a DataSet built from this schema would fail validation.
        /// </summary>
        public DataSet GetSchemaApproveCR()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();
            DataTable oDtInput = null;
            // There is no catch, so any error while building the schema still logs the Finish
            // diagnostic and then propagates to the caller.
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                //--Input Schema
                oDtInput = new DataTable();
                oDtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtInput, "CR_ID", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtInput, "IS_FASTTRACK", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtInput, "OBJECT_REVISE_REQUIRED", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtInput, "TASK_AUTO_SCHEDULE_REQUIRED", CEnumerator.DBManager.DataTypes.NVarChar);
                oDs.Tables.Add(oDtInput);
                // With PROCESS_ID as the primary key, adding a second row with the same PROCESS_ID
                // raises a constraint error, so each process appears at most once.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                oDtInput = null;
            }
            return oDs;
        }

        /// <summary>
        /// Returns Success only when ValidateInputDataTable returns true, Unknown when it returns
        /// false, and Exception when anything throws.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataApproveCR(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Unknown;
            string SchemaTableName = string.Empty;
            string nameProvided = string.Empty;
            string ColumnNameMandatory = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oArgList = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Null or table-less input is thrown into the catch below, so the caller gets
                // Exception plus a core message carrying the thrown message text, not an
                // exception.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, 2));
                }

                if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA_VALIDATION, 36));
                }
                oMessages = new List<CMessage> { };
                CTools oTools = new CTools(ref moBaton);

                SchemaTableName = "INPUT_MAIN";
                // Both lists name the same five columns, so every column in the schema is
                // mandatory.
                nameProvided = "PROCESS_ID,CR_ID,IS_FASTTRACK,OBJECT_REVISE_REQUIRED,TASK_AUTO_SCHEDULE_REQUIRED";
                ColumnNameMandatory = "PROCESS_ID,CR_ID,IS_FASTTRACK,OBJECT_REVISE_REQUIRED,TASK_AUTO_SCHEDULE_REQUIRED";
                //--Validation Mandatory Column Name Exist in DataTable
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.CHANGE_MANAGEMENT, ref oMessages, ref oDsInput, SchemaTableName, nameProvided, ColumnNameMandatory))
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oReturnCode = CEnumerator.ReturnCode.Exception;
                oArgList = new List<string>();
                oArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CORE, 1, oArgList));
            }
            finally
            {
                // Messages collected by the validator are copied to moBaton in the finally block,
                // so they are kept even if an exception follows the validation call.
                if (oMessages != null && oMessages.Any())
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                SchemaTableName = null;
                nameProvided = null;
                ColumnNameMandatory = null;
                oMessages = null;
                oArgList = null;
            }
            return oReturnCode;
        }
        #endregion HEADER CHANGE REQUEST
    }
}
