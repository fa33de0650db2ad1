/*
 * Defines the input layout for managing rule criteria and checks input against it. One method
 * builds an empty DataSet template with two tables, INPUT_MAIN and INPUT_RULE_CRITERIA_DTL, and
 * their typed columns. The other checks a caller-supplied DataSet against those same table names,
 * using hand-written comma-separated column and key lists. Both methods report problems by adding
 * messages to moBaton instead of throwing, and both log entry and exit diagnostics. Nothing in
 * this code ties the template columns to the validator's lists, so the two must be kept matching
 * by hand.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Dynamic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using System.Collections.Generic;
using Wrench_MessageBank;
using PelvaNix;
using Wrench_DataContract;
using CParameter = Wrench_FileManager.CParameter;
using CMailer = Wrench_Utilities.CMailer;
using CEnumerator = Wrench_Shared.CEnumerator;
using Wrench_Radar;
using System.Linq;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns the empty input template. If building it throws, the exception text goes into a
        /// BizLogic_WBS message 1 and the method returns null, so callers must check for null
        /// before using the tables.
        /// </summary>
        public DataSet GetSchemaManageRuleCriteria()
        {
            //Initialization
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSetInput = null;
            // A single variable is reused for both tables. Once a table has been added, the
            // DataSet holds that object, so pointing the variable at a new table leaves the first
            // one in place.
            DataTable oDataTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oCTools = new CTools(ref moBaton);
                oDataSetInput = new DataSet();

                //Main table
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                //Add column { Column Name ,Data Type ,Allow Null?, Is Pk? ,KeyName? ,CSVColumns?, MatchTableName? , MatchColumnName? }
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oCTools.AddInputDataColumn(ref oDataTable, "TASK_ID", CEnumerator.DBManager.DataTypes.Number);
                oCTools.AddInputDataColumn(ref oDataTable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Number);
                oCTools.AddInputDataColumn(ref oDataTable, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Number);
                // Only IS_PLANNED_AS_FORECAST passes the extra true argument, so the other four
                // main columns take the helper's default for it.
                oCTools.AddInputDataColumn(ref oDataTable, "IS_PLANNED_AS_FORECAST", CEnumerator.DBManager.DataTypes.Number, true);
                    
                oDataSetInput.Tables.Add(oDataTable);

                //Rule Criteria Table
                oDataTable = new DataTable();
                // A fresh DataTable is needed here because a DataTable can belong to only one
                // DataSet. Adding the first instance a second time would make Tables.Add throw.
                oDataTable.TableName = "INPUT_RULE_CRITERIA_DTL";
                //Add column { Column Name ,Data Type ,Allow Null?, Is Pk? ,KeyName? ,CSVColumns?, MatchTableName? , MatchColumnName? }
                oCTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oCTools.AddInputDataColumn(ref oDataTable, "RULE_ID", CEnumerator.DBManager.DataTypes.Number);
                oCTools.AddInputDataColumn(ref oDataTable, "REF_TYPE", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "REF_ID", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "REF_CRITERIA_DATE_TYPE", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "CRITERIA_OPERATOR", CEnumerator.DBManager.DataTypes.String, true);
                oCTools.AddInputDataColumn(ref oDataTable, "DURATION", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_OPERATOR", CEnumerator.DBManager.DataTypes.String, true);
                oCTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_REF_TYPE", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_REF_ID", CEnumerator.DBManager.DataTypes.Number, true);
                oCTools.AddInputDataColumn(ref oDataTable, "CONSTRAINT_REF_DATE_TYPE", CEnumerator.DBManager.DataTypes.Number, true);

                oDataSetInput.Tables.Add(oDataTable);

                return oDataSetInput;
            }
            catch (Exception pException)
            {
                List<string> lst = new List<string>();
                lst.Add(pException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WBS, 1, lst));
                return null;
            }
            finally
            {
                // The finally block runs after either return, so the exit diagnosis is logged on
                // both the success path and the failure path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDataTable = null;
            }
        }

        /// <summary>
        /// Returns SUCCESS only when the DataSet is non-null, has at least two tables, and both
        /// table checks pass. Every other outcome returns FAILURE with messages left on moBaton. A
        /// null input adds BizLogic_Baseline message 2.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageRuleCriteria(DataSet oDsInput)
        {
            //Initialization
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.FAILURE;
            string sTableName = string.Empty;
            string sInputColumns = string.Empty;
            string sKeyColumns = string.Empty;

            //Initialize Message List
            List<CMessage> oMessageList = null;
            List<string> sAddnlMsgParam = null;

            bool bMainResult = false;
            bool bCriteriaResult = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);


                //Validate Passed Dataset
                if (oDsInput != null)
                {
                    oMessageList = new List<CMessage>();

                    // Only the table count is checked here, not the table names. With fewer than
                    // two tables, the method adds WBS message 36 and returns FAILURE before any
                    // column check, and the finally block then appends nothing because the list is
                    // still empty.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_WBS, 36, null, (int)CEnumerator.MessageType.ERROR));
                        return oReturn;
                    }

                    CTools oCTools = new CTools(ref moBaton);

                    //Input Main Table 
                    sTableName = "INPUT_MAIN";
                    sInputColumns = "PROCESS_ID,RULE_SET_ID,CALENDAR_ID,IS_PLANNED_AS_FORECAST,TASK_ID";
                    // The key list is the input list without IS_PLANNED_AS_FORECAST.
                    sKeyColumns = "PROCESS_ID,RULE_SET_ID,CALENDAR_ID,TASK_ID";
                    bMainResult = oCTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic_Baseline, ref oMessageList, ref oDsInput, sTableName, sInputColumns, sKeyColumns);

                    //Input Rule Criteria DTL Table 
                    sTableName = "INPUT_RULE_CRITERIA_DTL";
                    sInputColumns = string.Empty;
                    sInputColumns = "PROCESS_ID,RULE_ID,REF_TYPE,REF_ID,REF_CRITERIA_DATE_TYPE,CRITERIA_OPERATOR,DURATION,CONSTRAINT_OPERATOR,CONSTRAINT_REF_TYPE,CONSTRAINT_REF_ID,CONSTRAINT_REF_DATE_TYPE";
                    sKeyColumns = string.Empty;
                    // The key is the first seven criteria columns. The four CONSTRAINT_ columns
                    // are left out of it.
                    sKeyColumns = "PROCESS_ID,RULE_ID,REF_TYPE,REF_ID,REF_CRITERIA_DATE_TYPE,CRITERIA_OPERATOR,DURATION";
                    // The second table is checked even when the first check failed, so one call
                    // gathers messages for both tables into the same list.
                    bCriteriaResult = oCTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic_Baseline, ref oMessageList, ref oDsInput, sTableName, sInputColumns, sKeyColumns);


                    // Both results are already computed, so the single ampersand works the same as
                    // && here. For example, true & false leaves oReturn at FAILURE.
                    if (bMainResult & bCriteriaResult)
                    {
                        oReturn = CEnumerator.ReturnCode.SUCCESS;
                    }



                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Baseline, 2, null, (int)CEnumerator.MessageType.ERROR));
                }


                return oReturn;
            }
            catch (Exception pException)
            {
                //Pass dynamic parameter through messages
                sAddnlMsgParam = new List<string>();
                sAddnlMsgParam.Add(pException.Message);

                // Any exception is raised before oReturn is set to SUCCESS, so this path always
                // returns FAILURE, after adding message 1 with the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Baseline, 1, sAddnlMsgParam, (int)CEnumerator.MessageType.ERROR));
                return oReturn;
            }
            finally
            {

                //Append Messages to Baton if available
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    // Messages collected by the table checks are appended here in finally, so they
                    // reach moBaton on the normal return and on the exception path alike.
                    moBaton.Messages.AddRange(oMessageList);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessageList = null;
                sInputColumns = null;
                sAddnlMsgParam = null;
            }
        }
    }
}
