/*
 * Builds the empty input DataSet that a timesheet update expects, and checks a filled-in copy of
 * it before use. GetSchemaUpdateTimesheet returns two tables: INPUT_MAIN, keyed on PROCESS_ID, and
 * TIME_SHEET_CUSTOM_PROPERTY, which has no key. ValidateDataUpdateTimesheet hands INPUT_MAIN to
 * CTools for column and uniqueness checks. Problems are reported as messages added to
 * moBaton.Messages, not as exceptions. Both methods wrap their work in diagnosis IN and OUT calls
 * on a CDiagnostics built from the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTimeSheet
    {

        #region UpdateTimesheet
        /// <summary>
        /// Returns a schema only, with no rows. There is no catch block, so if a column or key
        /// setup throws, the OUT trace still runs in finally and the exception reaches the caller.
        /// </summary>
        public DataSet GetSchemaUpdateTimesheet()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;

            DataSet oDSInput = null;
            DataTable oDTInput = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                oTools = new CTools(ref moBaton);
                oDSInput = new DataSet();

                oDTInput = new DataTable();
                oDTInput.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only INPUT_MAIN column whose first flag is false, and it is
                // the column later made the primary key.
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "TL_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "TL_DATE", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "REMARKS", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "START_TIME", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "END_TIME", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "DURATION", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "TASK_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "COMPLETION_PERCENT", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "BILLABLE", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "IS_OVERTIME", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "IS_BOOKING", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "SUB_ACTIVITY", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "GROUP_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);

                oDSInput.Tables.Add(oDTInput);
                // Setting the primary key makes ADO.NET mark PROCESS_ID unique and non-null, so
                // adding a second row with the same PROCESS_ID throws a ConstraintException.
                oDSInput.Tables["INPUT_MAIN"].PrimaryKey = new[] { oDSInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                // Reusing the variable does not affect INPUT_MAIN, because that table is already
                // held by oDSInput.Tables.
                oDTInput = new DataTable();
                oDTInput.TableName = "TIME_SHEET_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.NVARCHAR, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.NVARCHAR, true, false);
                oTools.AddInputDataColumn(ref oDTInput, "LOV_ID", CEnumerator.DBManager.DataTypes.INT, true, false);

                // This table gets no primary key, so several property rows may share one
                // PROCESS_ID, for example one row per CHAR_FIELD.
                oDSInput.Tables.Add(oDTInput);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oTools = null;
                oDTInput = null;
            }
            return oDSInput;
        }

        /// <summary>
        /// Returns Success only when CTools accepts INPUT_MAIN. In every other case the result
        /// stays MsgCode_RequiredVariableMissing and the reason is recorded in moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateTimesheet(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Starting from the failure code means that an early return, a null input or an
            // exception all report a failure without setting the code again.
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.MsgCode_RequiredVariableMissing;

            string sRequiredColNames = string.Empty;
            string sValidColNames = string.Empty;
            string sUniqueColumn = string.Empty;

            List<CMessage> oValidationMessage = null;
            List<string> oMsgParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                if (oDsInput != null)
                {
                    oValidationMessage = new List<CMessage>();
                    // An empty DataSet adds Utilities message 36 and returns at once. The finally
                    // block still runs, but it has no validation messages to copy.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 36));
                        return enumReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sRequiredColNames = "INPUT_MAIN";
                    // These are the same 25 columns that GetSchemaUpdateTimesheet creates for
                    // INPUT_MAIN. Only the order of IS_BOOKING and IS_OVERTIME differs, and the
                    // order does not matter for a list of names. TIME_SHEET_CUSTOM_PROPERTY is not
                    // named, so it is not checked here.
                    sValidColNames = "PROCESS_ID,TL_ID,TL_DATE,ACTIVITY_ID,ORDER_ID,DISCIPLINE_CODE,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,IDOC_ID,COMPLETION_PERCENT,TIME_ZONE_ID,BILLABLE,IS_BOOKING,IS_OVERTIME,TASK_GENO_KEY,SYSTEM_ID,DOC_INT_REV_NO,SUB_ACTIVITY,GROUP_ID,GROUP_CODE,BOOKING_CODE_ID";
                    // The uniqueness rule is passed to CTools as the text PROCESS_ID,TL_ID,
                    // alongside the primary key that the schema already places on PROCESS_ID.
                    sUniqueColumn = "PROCESS_ID,TL_ID";

                    // CTools writes its findings into oValidationMessage and may change oDsInput
                    // through the ref parameter.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oValidationMessage, ref oDsInput, sRequiredColNames, sValidColNames, sUniqueColumn, null) == true)
                    {
                        enumReturnCode = CEnumerator.ReturnCode.MsgCode_Success;
                    }                  
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of BizLogic message 1. Because Success
                // is assigned last in the try block, a throw always leaves the failure code in
                // place.
                oMsgParam = new List<string>();
                oMsgParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, oMsgParam));
            }
            finally
            {
                // Messages from CTools are gathered in a local list and copied to moBaton here.
                // They therefore reach the caller even when an exception cut validation short.
                if (oValidationMessage != null && oValidationMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oValidationMessage);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oValidationMessage = null;
                sValidColNames = null;
                oMsgParam = null;
            }
            return enumReturnCode;
        }
        #endregion
    }
}
