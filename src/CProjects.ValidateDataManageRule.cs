/*
 * Checks an incoming DataSet for a projects rule-management request by passing its tables, one at
 * a time, to CTools.ValidateInputDataTable. Each call gets a table name and a comma-separated
 * column list, and all calls add to one shared message list. INPUT_MAIN is checked whenever input
 * is given. Each optional add, update or remove table is checked only when it exists and has rows.
 * The result is Successful only if every check that ran returned true; otherwise it stays
 * NotExecuted, and all collected messages end up on moBaton.Messages.
 */
using System;
using Newtonsoft.Json;
using Microsoft.Exchange.WebServices.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CProjects 
    {
        /// <summary>
        /// Returns NotExecuted unless every validation passes; the caller reads any details from
        /// moBaton.Messages rather than from the return value.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageRule(DataSet odsInputData)
        {
            // Diagnostics is built on the shared moBaton so that the StartMethod and EndMethod
            // traces below belong to the same request context.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            List<CMessage> oMessages = null;
            CEnumerator.ReturnCode rReturnCode = CEnumerator.ReturnCode.NotExecuted;
            string sTableNameMainIn = string.Empty;
            string sErrorDescription = string.Empty;
            string sKeyColumn = string.Empty;
            // One flag per optional table; the numbering skips 4 and is not in table order (flag 2
            // belongs to ADD_CUSTOM_RULE_DTL, flag 8 to REMOVE_CUSTOM_RULE_DTL).
            bool oTableModuleValidationOK; bool oTableModuleValidationOK1; bool oTableModuleValidationOK2;
            bool oTableModuleValidationOK3; bool oTableModuleValidationOK5;
            bool oTableModuleValidationOK6; bool oTableModuleValidationOK7; bool oTableModuleValidationOK8;
            // All flags start true so that an absent or empty table cannot fail the final test.
            // For example, if only ADD_RULE is sent, the other seven flags stay true and the
            // outcome rests on INPUT_MAIN and ADD_RULE alone.
            oTableModuleValidationOK = oTableModuleValidationOK5 = oTableModuleValidationOK3 = oTableModuleValidationOK1 = true;
            oTableModuleValidationOK2 = oTableModuleValidationOK6 = oTableModuleValidationOK7 = oTableModuleValidationOK8 = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                if (odsInputData != null )
                {
                    // The message list exists only when input is given; for null input it stays
                    // null and the finally block skips it.
                    oMessages = new List<CMessage>();
                    int InputTableCount = odsInputData.Tables.Count;
                    oTools = new CTools(ref moBaton);
                    sTableNameMainIn = "INPUT_MAIN";
                    sKeyColumn = "PROCESS_ID,ORDER_ID";
                    sErrorDescription = "PROCESS_ID,ORDER_ID";
                    // INPUT_MAIN is checked unconditionally, unlike the tables below, so a request
                    // carrying only rule tables is still judged on INPUT_MAIN.
                    bool oDataSetValidationOK = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, sErrorDescription);

                    // The && chain short-circuits: the table is looked up before its Rows are
                    // read, and an empty table is skipped exactly like a missing one.
                    if (odsInputData.Tables.Contains("ADD_RULE") && odsInputData.Tables["ADD_RULE"] != null && odsInputData.Tables["ADD_RULE"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "ADD_RULE";
                        // The second list names the columns passed to the validator for this
                        // table, while the third holds only the identifying subset used for error
                        // description.
                        sKeyColumn = "PROCESS_ID,RULE_SET_ID,RULE_DESCRIPTION,RULE_TEXT,RULE_TEXT_INTERNAL,COMPLETION_PERCENTAGE_RULE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,APPLY_ONLY_WHILE_ROUTING,COMPLETION_CUST_PERCENTAGE_RULE";
                        sErrorDescription = "PROCESS_ID,RULE_SET_ID,RULE_DESCRIPTION";
                        oTableModuleValidationOK = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, sErrorDescription);
                    }
                    if (odsInputData.Tables.Contains("ADD_RULE_DTL") && odsInputData.Tables["ADD_RULE_DTL"] != null && odsInputData.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "ADD_RULE_DTL";
                        sKeyColumn = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_DESCRIPTION";
                        sErrorDescription = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_DESCRIPTION";
                        oTableModuleValidationOK1 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, sErrorDescription);
                    }
                    // Update tables are keyed by RULE_ID, whereas add tables carry RULE_SET_ID and
                    // RULE_DESCRIPTION because the rule has no ID yet.
                    if (odsInputData.Tables.Contains("UPDATE_RULE") && odsInputData.Tables["UPDATE_RULE"] != null && odsInputData.Tables["UPDATE_RULE"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "UPDATE_RULE";
                        sKeyColumn = "PROCESS_ID,RULE_ID,RULE_DESCRIPTION,RULE_TEXT,RULE_TEXT_INTERNAL,COMPLETION_PERCENTAGE_RULE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,APPLY_ONLY_WHILE_ROUTING,SL_NO,COMPLETION_CUST_PERCENTAGE_RULE";
                        sErrorDescription = "PROCESS_ID,RULE_ID";
                        oTableModuleValidationOK3 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, sErrorDescription);
                    }
                    if (odsInputData.Tables.Contains("UPDATE_RULE_DTL") && odsInputData.Tables["UPDATE_RULE_DTL"] != null && odsInputData.Tables["UPDATE_RULE_DTL"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "UPDATE_RULE_DTL";
                        sKeyColumn = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_ID";
                        sErrorDescription = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_ID";
                        oTableModuleValidationOK5 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, sErrorDescription);
                    }
                    if (odsInputData.Tables.Contains("REMOVE_RULE") && odsInputData.Tables["REMOVE_RULE"] != null && odsInputData.Tables["REMOVE_RULE"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "REMOVE_RULE";
                        sKeyColumn = "PROCESS_ID,RULE_ID";
                        sErrorDescription = "PROCESS_ID,RULE_ID";
                        oTableModuleValidationOK6 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, null);
                    }
                    if (odsInputData.Tables.Contains("REMOVE_RULE_DTL") && odsInputData.Tables["REMOVE_RULE_DTL"] != null && odsInputData.Tables["REMOVE_RULE_DTL"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "REMOVE_RULE_DTL";
                        // The spaces after the commas are passed to the validator exactly as
                        // written in this list.
                        sKeyColumn = "PROCESS_ID,RULE_ID, ATTRIBUTE_ID";
                        sErrorDescription = "PROCESS_ID,RULE_ID, ATTRIBUTE_ID";
                        oTableModuleValidationOK7 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, null);
                    }

                    // Custom-rule tables follow the same guard and call pattern as the tables
                    // above.
                    if (odsInputData.Tables.Contains("ADD_CUSTOM_RULE_DTL") && odsInputData.Tables["ADD_CUSTOM_RULE_DTL"] != null && odsInputData.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "ADD_CUSTOM_RULE_DTL";
                        sKeyColumn = "PROCESS_ID,RULE_DESCRIPTION,RULE_ID,OBJECT_TYPE,CONSIDER_ALL_LOV,CLASS_ID,CHAR_ID,LOV_ID,VALUE";
                        sErrorDescription = "PROCESS_ID,OBJECT_TYPE,CLASS_ID,CHAR_ID";
                        oTableModuleValidationOK2 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, null);
                    }
                    if (odsInputData.Tables.Contains("REMOVE_CUSTOM_RULE_DTL") && odsInputData.Tables["REMOVE_CUSTOM_RULE_DTL"] != null && odsInputData.Tables["REMOVE_CUSTOM_RULE_DTL"].Rows.Count > 0)
                    {
                        sTableNameMainIn = "REMOVE_CUSTOM_RULE_DTL";
                        sKeyColumn = "PROCESS_ID,RULE_ID,OBJECT_TYPE,CLASS_ID,CHAR_ID";
                        sErrorDescription = "PROCESS_ID,RULE_ID,OBJECT_TYPE,CLASS_ID,CHAR_ID,";
                        oTableModuleValidationOK8 = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref oMessages, ref odsInputData, sTableNameMainIn, sKeyColumn, null);
                    }

                    // A single false from any check that ran leaves rReturnCode at NotExecuted;
                    // nothing here reports which table failed, only the messages do.
                    if (oDataSetValidationOK && oTableModuleValidationOK && oTableModuleValidationOK1 && oTableModuleValidationOK3 &&
                            oTableModuleValidationOK5 && oTableModuleValidationOK6 && oTableModuleValidationOK7 && oTableModuleValidationOK2 && oTableModuleValidationOK8)
                    {
                        rReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // Null input adds message 2 of the PROJECTS module directly to the baton and
                    // returns NotExecuted without calling any validator.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }
            }
            catch (Exception oException)
            {
                // Only the exception text is kept. The assignment to Successful is the last step
                // in the try block, so any exception leaves the result at NotExecuted.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {

                // The finally block runs on success, failure and exception alike, so messages
                // gathered before an exception still reach the baton, after the exception text.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);
                // EndMethod closes the StartMethod trace even when validation throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oMessages = null;
                oDiagnostics = null;
                oTools = null;
            }
            // Callers must treat anything other than Successful as failed validation.
            return rReturnCode;
        }
    }
}
