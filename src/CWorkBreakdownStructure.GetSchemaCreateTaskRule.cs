/*
 * Checks the input DataSets for creating a task, pasting a task and creating task rules, and
 * builds the empty DataSet layout that callers fill for task-rule creation. Each validator follows
 * the same path: log entry, reject a null DataSet, warn on a low table count, then call
 * Tools.ValidateInputDataTable once per table with a comma-joined list of allowed columns and a
 * list of mandatory columns. Each call shares one local message list. The finally block appends
 * that list to moBaton.Messages and logs exit. The result starts as Defaulted and becomes
 * Successful only when every tracked table check returns true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

using CMsgMgr = Wrench_MessageBank.CMsgManager;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using Tools = Wrench_Utilities.CTools;

#region WorkBreakdownStructure
namespace PelvaNix
{
	public partial class CWorkBreakdownStructure
	{
		#region Declaration Section

	
		#endregion

		/// <summary>
		/// Validates the Input Dataset for Create Task Method
		/// </summary>
		/// <param name="oDsInputData">DataSet <br></br>
		/// The complete Input data passed as <see cref="DataSet"/> input.</param>
		/// <returns>ReturnCode.Successful if the input is valid <br></br> ReturnCode.Defaulted otherwise.</returns>
		private ReturnCode ValidateDataCreateTask(DataSet oDsInputData)
		{
			// Created before the try block so the finally block can always log MethodExit. It is
			// bound by ref to the shared moBaton, which also receives every message this method
			// produces.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			string sTableName = string.Empty;
			string sAllColumnsSemiColonSep = string.Empty;
			string sMandatoryColumnsSemiColonSep = string.Empty;
			// Stays Defaulted on null input, on an exception, or when either table check fails;
			// only a full pass overwrites it.
			ReturnCode oReturnCode = ReturnCode.Defaulted;
			// Stays null when the DataSet itself is null, so the finally block then has nothing to
			// append.
			List<CMessage> oMsgs = null;
			List<string> lstMessageDetails = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);
				//Check if the Input is a valid DataSet.
				if (oDsInputData != null)
				{
					oMsgs = new List<CMessage>();
					// A low table count only adds a DSHDRCNT message and does not stop validation.
					// The return code depends only on the two table checks below, so a DataSet
					// with just two valid tables can still return Successful while carrying this
					// message.
					if (oDsInputData.Tables.Count < 4)
					{
						oMsgs.Add(CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,(int)WBSMessages.DSHDRCNT,null, (int)ValidationCategories.Initial));
					}
					// Validate the Input Dataset.
					Tools oTools = new Tools(ref moBaton);
					// Variables to hold the errors
					StringBuilder sbAllColumn = new StringBuilder();

					#region INPUT_MAIN

					sTableName = "INPUT_MAIN";
					sbAllColumn.Append("PROCESS_ID," +
										"WBS_ID," +
										"TASK_NAME," +
										"GENO_KEY," +
										"PARENT_ID," +
										"TASK_CODE," +
										"TASK_REVNO," +
										"REMARKS," +
										"WF_TEAM_ID," +
										"CONTRIBUTION_TO_PROJECT," +
										"CHECKLIST_ID," +
										"SYSTEM_ID," +
										"AREACODE_ID,");

					sbAllColumn.Append("PRIORITY," +
										"IS_MILESTONE," +
										"IS_CUST_SCH," +
										"CUST_WEIGHTAGE," +
										"BUDGETED_COST," +
										"FORECAST_START_DATE," +
										"FORECAST_FINISH_DATE," +
										"INTR_START_DATE," +
										"INTR_FINISH_DATE," +
										"PLAN_START_DATE," +
										"PLAN_FINISH_DATE," +
										"CONSTRAINT_START," +
										"CONSTRAINT_FINISH," +
										"IS_DOCUMENTTASK,");

					sbAllColumn.Append("DOC_GENO_KEY," +
										"DOC_NO," +
										"SHEET_NO," +
										"CLIENT_DOC_NO," +
										"VENDOR_DOC_NO," +
										"DOC_CREATED_ON," +
										"DOC_ORGIN_CODE," +
										"ORGIN_NAME_CODE," +
										"APR_REQ_CODE," +
										"PART_GENO_KEY," +
										"ADJACENT_TASK_ID," +
										"AFTER_BEFORE_ADJACENT_TASK,");

					sbAllColumn.Append("WEIGHTAGE," +
										"BUDGETED_QUANTITY," +
										"UOM," +
										"CONTRIBUTION_TOWARDS," +
										"CONVERSION_FACTOR," +
										"AS_BUILT_QUANTITY," +
										"PROGRESS_VALUE_TYPE," +
										"ALPHA_VALUE," +
										"BETA_VALUE," +
										"BETA_DISTRIBUTION_TYPE," +
										"BETA_INTERVAL," +
										"INT_STATUS_CODE," +
										"REV_REQ_INTERNAL,");

					sbAllColumn.Append("IS_SUMMARY," +
										"CAPTURE_WEIGHTAGE_AS," +
										"BUDGETED_DURATION," +
										"FORECAST_DURATION," +
										"FORECAST_COST," +
										"FORECAST_QUANTITY," +
										"ACTUAL_DURATION," +
										"ACTUAL_COST," +
										"ACTUAL_QUANTITY,");

					sbAllColumn.Append("WBS_CODE," +
										"PLANNING_MODE," +
										"IGNORE_CHILD_SUMMARY_WEIGHTAGE," +
										"BOOK_RESOURCE," +
										"EDIT_ACTUAL," +
										"LOADING_TYPE, " +
										"WEEK," +
										"MONTH_END," +
										"DISTRIBUTION_DATE,");

					sbAllColumn.Append("EARLY_START_DATE," +
										"EARLY_FINISH_DATE," +
										"EARLY_PERCENT," +
										"LATE_START_DATE," +
										"LATE_FINISH_DATE," +
										"LATE_PERCENT," +
										"DOC_WF_TEAM_ID," +
										"IS_PROJECTED_PROGRESS,");

					sbAllColumn.Append("AUTO_SCHEDULE_ENABLED," +
										"CALENDAR_ID," +
										"CONSTRAINT_TYPE," +
										"CONSTRAINT_DATE," +
										"PREDECESSORS," +
										"MSP_TASK_ID," +
										"IS_INACTIVE," +
										"TOTAL_FLOAT," +
										"CHECK_IN_REQUIRED," +
										"FORECAST_DISTRIBUTE_FROM," +
										"ACTIVITY_ID,"+
										"SUB_ACTIVITY_ID");

					// The variable holds a comma-joined string, and it is passed to the table
					// check together with the mandatory list.
					sAllColumnsSemiColonSep = sbAllColumn.ToString();
					// Six columns that must be present, all taken from the full list above.
					sMandatoryColumnsSemiColonSep = "PROCESS_ID," +
													"WBS_ID," +
													"TASK_NAME," +
													"GENO_KEY," +
													"IS_DOCUMENTTASK," +
													"TASK_REVNO";

					// Messages from this check go into oMsgs by ref, and the bool it returns is
					// half of the success condition.
					bool blnInputMain = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure,
					ref oMsgs,
					ref oDsInputData, sTableName,
					sAllColumnsSemiColonSep,
					sMandatoryColumnsSemiColonSep.ToString());
					#endregion
					#region INPUT_TASK_CUSTOM_PROPERTY

					// The mandatory list is reset so the value for INPUT_MAIN cannot carry over to
					// the custom-property table.
					sMandatoryColumnsSemiColonSep = string.Empty;
					StringBuilder sbColumns = new StringBuilder();
					sTableName = "TASK_CUSTOM_PROPERTY";
					sbColumns.Append("PROCESS_ID," +
										"OBJECT_ID," +
										"OBJECT_TYPE," +
										"CHAR_FIELD," +
										"CHAR_VALUE," +
										"LOV_ID");
					// The DataTableCollection indexer returns null for a missing name, so this
					// guards the Rows access. Key columns are required only when rows exist, so a
					// missing or empty custom-property table is checked with no mandatory columns.
					if (oDsInputData.Tables["TASK_CUSTOM_PROPERTY"] != null && oDsInputData.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0)
					{
						sMandatoryColumnsSemiColonSep = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
					}
					else
					{
						sMandatoryColumnsSemiColonSep = string.Empty;
					}

					sAllColumnsSemiColonSep = sbColumns.ToString();

					#region OTHER_FIELDS

					// The second table result, which is combined with blnInputMain below.
					bool blnTheRest = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure,
					ref oMsgs,
					ref oDsInputData, sTableName,
					sAllColumnsSemiColonSep,
					sMandatoryColumnsSemiColonSep.ToString());
					#endregion

					#endregion

					// Both tables must pass. For example, INPUT_MAIN true and TASK_CUSTOM_PROPERTY
					// false leaves the result Defaulted.
					if (blnInputMain && blnTheRest)
					{
						oReturnCode = ReturnCode.Successful;
					}
				}
				else
				{
					// A null DataSet is reported straight to moBaton because oMsgs was never
					// created on this path.
					this.moBaton.Messages.Add
					(
						//msg Dataset should not be null
						CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
										(int)WBSMessages.DSNULL,
										null,
										(int)ValidationCategories.Initial)
					);
				}
			}
			catch (Exception ex)
			{
				// The exception text becomes the detail of a VALDTCRTTASK message. The result
				// stays Defaulted because the Successful assignment is the last step of the try
				// block.
				lstMessageDetails = new List<string>();
				lstMessageDetails.Add(ex.Message.ToString());
				this.moBaton.Messages.Add
				(
				CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
										(int)WBSMessages.VALDTCRTTASK,
										lstMessageDetails,
										(int)ValidationCategories.Initial)
				);
			}
			finally
			{
				// Messages collected before an exception are still delivered here, because this
				// block runs on every path.
				if (oMsgs != null && oMsgs.Count > 0)
				{
					moBaton.Messages.AddRange(oMsgs);
				}
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
				oDiagnostics = null;
				lstMessageDetails = null;
				oMsgs = null;
			}
			return oReturnCode;
		}

		/// <summary>
		/// Validates a paste request. INPUT_MAIN needs PROCESS_ID, TASK_ID, CUT_COPY and WBS_ID,
		/// and PARENT_ID is optional. INPUT_PASTE_OPTIONS needs both of its columns. It returns
		/// Successful only when both checks pass, and Defaulted otherwise.
		/// </summary>
		private ReturnCode ValidateDataPasteTask(DataSet oDsInput)
		{
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);	

			ReturnCode oReturnCode = ReturnCode.Defaulted;
			string sAllColumn = string.Empty;
			string sTableName = string.Empty;
			string sMandatory = string.Empty;
			List<CMessage> oMsgs = null;
			bool blnInputMain = false;
			bool blnInputPaste = false;

			try
			{
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);
				//Check if the Input is a valid DataSet.
				if (oDsInput != null)
				{
					Tools oTools = new Tools(ref moBaton);
					oMsgs = new List<CMessage>();
					// Two tables are expected here, unlike four for task creation. As before, a
					// shortfall only adds a message.
					if (oDsInput.Tables.Count < 2)
					{
						oMsgs.Add(CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,(int)WBSMessages.DSHDRCNT,null, (int)ValidationCategories.Initial));
					}
					sTableName = "INPUT_MAIN";
					sAllColumn = "PROCESS_ID," +
						"TASK_ID," +
						"CUT_COPY," +
						"WBS_ID," +
						"PARENT_ID";
					sMandatory = "PROCESS_ID," +
						"TASK_ID," +
						"CUT_COPY," +
						"WBS_ID";

					 // Both results are declared before the try block, so a table check that never
					 // runs leaves its flag false.
					 blnInputMain = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure,
						ref oMsgs,
						ref oDsInput, sTableName,
						sAllColumn,
						sMandatory.ToString());

					// Cleared and then set at once for the next table, so the previous table's
					// list is never reused.
					sMandatory = string.Empty;
					sTableName = "INPUT_PASTE_OPTIONS";
					sAllColumn = "PROCESS_ID," +
						"OPTIONS";
					sMandatory = "PROCESS_ID," +
						"OPTIONS";

					 // The options table is checked with every column mandatory, whether or not it
					 // has rows.
					 blnInputPaste = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure,
						ref oMsgs,
						ref oDsInput, sTableName,
						sAllColumn,
						sMandatory.ToString());

					if (blnInputMain && blnInputPaste)
					{
						oReturnCode = ReturnCode.Successful;
					}
				}
				else
				{
					// Input Dataset cannot be null.
                    this.moBaton.Messages.Add(
                    CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
                                          (int)WBSMessages.DSNULL,
                                          null,
                                          (int)ValidationCategories.Initial));
					// Returning from inside try still runs the finally block, which logs exit.
					// oMsgs is null here, so nothing is appended.
					return oReturnCode;
				}
			}
			catch (Exception ex)
			{
				List<string> details = new List<string>();
				details.Add(ex.Message);
                // Exceptions are reported under the same VALDTCRTTASK code that the create-task
                // validator uses.
                this.moBaton.Messages.Add(
                CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
                                      (int)WBSMessages.VALDTCRTTASK,
                                      details,
                                      (int)ValidationCategories.Initial));
			}
			finally
			{
				if (oMsgs != null && oMsgs.Count > 0)
				{
					moBaton.Messages.AddRange(oMsgs);
				}
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
				oDiagnostics = null;
				oMsgs = null;
			}
			return oReturnCode;
		}

        #region CreateTaskRule
        /// <summary>
        /// Returns a new DataSet with five empty tables in a fixed order: INPUT_MAIN,
        /// INPUT_RULE_SET, INPUT_RULE_DTL, INPUT_RULE_CRITERIA_DTL and TASK_RULE_CUSTOM_PROPERTY.
        /// Callers fill these tables. There is no catch block, so a failure while building
        /// propagates to the caller after the finally block logs exit.
        /// </summary>
        public DataSet GetSchemaCreateTaskRule()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataTable oDTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry); 

					#region INPUT_MAIN

					oDTable = new DataTable();
					oDTable.TableName = "INPUT_MAIN";
					// One Tools instance is created in the first region and reused to add the
					// columns of every later table.
					Tools oMyComUtils = new Tools(ref moBaton);
					oMyComUtils.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, true, true);
					oMyComUtils.AddInputDataColumn(ref oDTable, "TASK_ID", CEnumerator.DBManager.DataTypes.String);
					// Each table must be added to the DataSet before oDTable is pointed at a new
					// table, or the finished table would be lost.
					oDataSet.Tables.Add(oDTable);

                #endregion INPUT_MAIN

                #region INPUT_RULE_SET

                oDTable = new DataTable();
                oDTable.TableName = "INPUT_RULE_SET";
                oMyComUtils.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.String);
                oDataSet.Tables.Add(oDTable);

                #endregion INPUT_RULE_SET

                #region INPUT_RULE_DTL

                oDTable = new DataTable();
                oDTable.TableName = "INPUT_RULE_DTL";
                oMyComUtils.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "RULE_TYPE", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "RULE_ID", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "SL_NO", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.String, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "STAGE_NAME", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "USER_REV_NO", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "INT_APPR_STATUS_CODE", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.Decimal, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date, true);
                oDataSet.Tables.Add(oDTable);

                #endregion INPUT_RULE_DTL

                #region INPUT_RULE_CRITERIA_DTL

                oDTable = new DataTable();
                oDTable.TableName = "INPUT_RULE_CRITERIA_DTL";
                oMyComUtils.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "RULE_ID", CEnumerator.DBManager.DataTypes.String, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "CRITERIA_TYPE", CEnumerator.DBManager.DataTypes.String, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "CRITERIA_CODE", CEnumerator.DBManager.DataTypes.NString, true);
                oDataSet.Tables.Add(oDTable);

                #endregion INPUT_RULE_CRITERIA_DTL

                #region INPUT_TASK_CUSTOM_PROPERTY

                oDTable = new DataTable();
                // This name matches the custom-property table that ValidateDataCreateTaskRule
                // looks up, so a filled schema passes that lookup.
                oDTable.TableName = "TASK_RULE_CUSTOM_PROPERTY";
                oMyComUtils.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String);
                oMyComUtils.AddInputDataColumn(ref oDTable, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.NString);
                oMyComUtils.AddInputDataColumn(ref oDTable, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.NString, true);
                oMyComUtils.AddInputDataColumn(ref oDTable, "LOV_ID", CEnumerator.DBManager.DataTypes.String, true);
                oDataSet.Tables.Add(oDTable);

                #endregion INPUT_TASK_CUSTOM_PROPERTY

                // Setting PrimaryKey makes PROCESS_ID unique and non-null in INPUT_MAIN. A filled
                // schema can therefore hold at most one row per PROCESS_ID, and adding a duplicate
                // throws.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                // Only local references are cleared. The tables stay reachable through the
                // returned DataSet.
                oDTable = null;
            }
            return oDataSet;
        }

        /// <summary>
        /// Validates a task-rule creation request. INPUT_MAIN needs PROCESS_ID and TASK_ID.
        /// INPUT_RULE_CREATE and TASK_RULE_CUSTOM_PROPERTY need their key columns only when they
        /// have rows. The return code depends on the first two checks, and the custom-property
        /// check reports only through messages.
        /// </summary>
        private ReturnCode ValidateDataCreateTaskRule(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            ReturnCode oReturnCode = ReturnCode.Defaulted;
            bool blnInputMain = false;
            bool blnRmvDcmLt = false;
            List<CMessage> oMsgs = null;
            List<string> lstMessageDetails = null;
            string sTableName = string.Empty;
            string sAllColumns = string.Empty;
            string sMandatoryColumns = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);
                //Check if the Input is a valid DataSet.
                if (oDsInput != null)
                {
                    oMsgs = new List<CMessage>();
                    // As in the paste validator, fewer than two tables adds a DSHDRCNT message
                    // without blocking the checks that follow.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMsgs.Add(CMsgMgr.GetMessage(Modules.WorkBreakdownStructure, (int)WBSMessages.DSHDRCNT, null, (int)ValidationCategories.Initial));
                    }

                    Tools oTools = new Tools(ref moBaton);
                    #region INPUT_MAIN

                    sTableName = "INPUT_MAIN";
                    sAllColumns = "PROCESS_ID,TASK_ID";
                    sMandatoryColumns = "PROCESS_ID,TASK_ID";
                    // Both INPUT_MAIN columns are mandatory, so a row without TASK_ID makes this
                    // check return false.
                    blnInputMain = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure,ref oMsgs,ref oDsInput, sTableName, sAllColumns.ToString(),sMandatoryColumns.ToString());

                    #endregion

                    #region INPUT_RULE_CREATE

                    sMandatoryColumns = string.Empty;
                    sTableName = "INPUT_RULE_CREATE";
                    sAllColumns = "PROCESS_ID,RULE_TYPE,RULE_ID,SL_NO,RULE_DESCRIPTION,COMPLETION_PERCENTAGE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE,"+
                                    "SCHEDULE_CODE,EARNED_VALUE,PARENT_RULE_ID,PLANNED_VALUE,FORECASTED_VALUE,CUST_PLANNED_VALUE,REMARKS,LATE_FINISH_DATE,EARLY_FINISH_DATE,PREVIOUS_ACTUAL_VALUE";
                    // Tables.Contains is checked first, so a missing table is never indexed. For
                    // example, if INPUT_RULE_CREATE is present but has zero rows, the mandatory
                    // list stays empty.
                    if (oDsInput.Tables.Contains("INPUT_RULE_CREATE") && oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                    {
                        sMandatoryColumns = "PROCESS_ID,RULE_TYPE,SL_NO";
                    }
                    // This flag holds the INPUT_RULE_CREATE result and is the second half of the
                    // success condition.
                    blnRmvDcmLt = oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure, ref oMsgs,ref oDsInput, sTableName, sAllColumns.ToString(),sMandatoryColumns.ToString());

                    #endregion

                    #region INPUT_TASK_CUSTOM_PROPERTY

                    // The mandatory list is reset before the custom-property table, so the
                    // rule-create list cannot carry over.
                    sMandatoryColumns = string.Empty;
                    sTableName = "TASK_RULE_CUSTOM_PROPERTY";
                    sAllColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                    if (oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        sMandatoryColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                    }
                    else
                    {
                        sMandatoryColumns = string.Empty;
                    }
                    // The returned bool is not kept. A failure in this table only adds messages to
                    // oMsgs and never changes the return code.
                    oTools.ValidateInputDataTable(Modules.WorkBreakdownStructure, ref oMsgs, ref oDsInput, sTableName, sAllColumns.ToString(), sMandatoryColumns.ToString());

                    #endregion


                    // Success requires INPUT_MAIN and INPUT_RULE_CREATE to pass. For example, true
                    // and true gives Successful, even with custom-property errors recorded.
                    if (blnInputMain && blnRmvDcmLt )
                    {
                        oReturnCode = ReturnCode.Successful;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add
                    (
                        //msg Dataset should not be null
                        CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
                                        (int)WBSMessages.DSNULL,
                                        null,
                                        (int)ValidationCategories.Initial)
                    );
                }
            }
            catch (Exception ex)
            {
                lstMessageDetails = new List<string>();
                lstMessageDetails.Add(ex.Message.ToString());
                this.moBaton.Messages.Add
                (
                CMsgMgr.GetMessage(Modules.WorkBreakdownStructure,
                                        (int)WBSMessages.VALDTCRTTASK,
                                        lstMessageDetails,
                                        (int)ValidationCategories.Initial)
                );
            }
            finally
            {
                // Messages from all three table checks, including the custom-property check, reach
                // moBaton here, even when an exception cut validation short.
                if (oMsgs != null && oMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgs);
                }
                oMsgs = null;
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                lstMessageDetails = null;
            }
            return oReturnCode;
        }
        #endregion
	}
}
#endregion
