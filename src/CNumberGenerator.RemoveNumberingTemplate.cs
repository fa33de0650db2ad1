/*
 * Clears a numbering template's links by building one batch of SQL statements keyed by its
 * template ID. It also supplies the empty three-table input used for template updates, and
 * validates such an update in layers. RemoveNumberingTemplate checks its input, collects
 * statements from the SQL bank in a fixed order, and hands the whole list to the database manager
 * in one ExecuteSQL call. ValidateUpdateNumberingTemplate first checks the table shape, then calls
 * ValidateDataUpdateNumberingTemplate for column checks, then checks security, references, code
 * uniqueness and ValidateNumberingTemplate, returning at the first failure. The methods returning
 * a ReturnCode report problems through moBaton.Messages instead of letting exceptions out. Every
 * method logs entry and exit through CDiagnostics bound to the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
	public partial class CNumberGenerator
	{
		/// <summary>
		/// Returns Success only when the input checks, ValidateRemoveNumberingTemplate and the
		/// batch execution all pass. Each other path returns Failure, with its reason in
		/// moBaton.Messages or left to the validator. oDsInput must hold an INPUT_MAIN table whose
		/// first row carries TMPL_ID.
		/// </summary>
		public Wrench_Shared.CEnumerator.ReturnCode RemoveNumberingTemplate(ref DataSet oDsInput)
		{
			// The diagnostics object logs Entry below and Exit in the finally block, so Exit is
			// logged even on the early return after validation or after an exception.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode returnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
			DataSet oDsParams = null;
			string sSQL = string.Empty;
			int nTmplId = -1;
			List<string> sMessageParams = null;
			List<string> lstParamValues = null;
			List<string> lstSQL = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				//validate input
				if (!(oDsInput != null && oDsInput.Tables.Count >= 1 && oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1))
				{
					// A null dataset, zero tables or an empty INPUT_MAIN lands here. A dataset
					// without a table named INPUT_MAIN makes the name indexer return null and the
					// Rows access throw, which the catch below also turns into Failure.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					// The exception is thrown inside the try, so it never reaches the caller: the
					// catch wraps its text into NUM_GEN message 1 and adds that to
					// moBaton.Messages.
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2));
				}

				//validate the input
				if (ValidateRemoveNumberingTemplate(ref oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
				{
					// No message is added here; any explanation comes from
					// ValidateRemoveNumberingTemplate itself.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return returnValue;
				}

				//make local variables
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TMPL_ID"].ToString(), out nTmplId);

				//delete statements
				lstSQL = new List<string>();
				// The first eight statements take only the template ID as their single value, so
				// this one list is shared by all of them.
				lstParamValues = new List<string>();
				lstParamValues.Add(nTmplId.ToString());
				// The list order is the order handed to ExecuteSQL, so keep any new entry in
				// position relative to the statements it follows.
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2003, lstParamValues));//revert document nums
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2004, lstParamValues));//reset cor hdr doc num id to 0
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2001, lstParamValues));//revert part nums
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2002, lstParamValues));
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2005, lstParamValues));
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2006, lstParamValues));
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2007, lstParamValues));
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2008, lstParamValues));
				sSQL = String.Empty;
				// A fresh DataSet is created before each SET clause so that only the columns named
				// in this block go into it.
				oDsParams = new DataSet();
				// DOC_NUM_TMPL_ID gets a null value and CAN_CHANGE_NUM_LOGIC the string 1, both
				// typed NUMBER, with IS_EQUAL_TO passed for each.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "DOC_NUM_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CAN_CHANGE_NUM_LOGIC", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

				// GetSetStatement turns the parameter dataset into SQL text and also takes the
				// client time zone from moBaton.
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				// A new value list is needed because statements 1004 to 1011 take two values in
				// this order: the generated SET text first, then the template ID.
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1004, lstParamValues));//update doc num gen logic

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// Same SET columns as for statement 1004, applied here through statement 1005.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "DOC_NUM_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CAN_CHANGE_NUM_LOGIC", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1005, lstParamValues));//update doc num gen logic header

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// This block sets PROJECT_NUM_TMPL_ID to null instead of the document template
				// column, again together with CAN_CHANGE_NUM_LOGIC 1.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "PROJECT_NUM_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CAN_CHANGE_NUM_LOGIC", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1006, lstParamValues));//update corr num gen logic header

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// Unlike the other blocks, DOC_NUM_TEMPLATE_ID is set to 0 instead of null, and
				// CAN_CHANGE_NUM_LOGIC is not part of the clause.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "DOC_NUM_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1007, lstParamValues));//update num template doc

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// Only CORR_NUM_TEMPLATE, set to null, goes into this clause.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CORR_NUM_TEMPLATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1008, lstParamValues));//update num tmpl corr

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// Statements 1009 and 1010 receive identical SET text built from PART_NUM_TMPL_ID
				// null and CAN_CHANGE_NUM_LOGIC 1; only the bank statement differs.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "PART_NUM_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CAN_CHANGE_NUM_LOGIC", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1009, lstParamValues));//update part num gen logic header

				sSQL = String.Empty;
				oDsParams = new DataSet();
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "PART_NUM_TMPL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CAN_CHANGE_NUM_LOGIC", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);

				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1010, lstParamValues));//update part num gen logic header

				sSQL = String.Empty;
				oDsParams = new DataSet();
				// CN_TEMP_ID set to null is the only column for the last statement of the batch.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "CN_TEMP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams);
				lstParamValues = new List<string>();
				lstParamValues.Add(sSQL);
				lstParamValues.Add(nTmplId.ToString());
				lstSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1011, lstParamValues));//update cnt gen link

				//execute the statements
				Wrench_Utilities.CDBManager oDBm = new Wrench_Utilities.CDBManager(ref moBaton);
				// All sixteen statements, eight plain and eight with SET clauses, go to the
				// database in a single ExecuteSQL call. A non-Success result adds DATABASE message
				// 26 and returns Failure without throwing.
				if (oDBm.ExecuteSQL(lstSQL) != Wrench_Shared.CEnumerator.ReturnCode.Success)
				{
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, 26));
				}
			}
			catch (Exception ex)
			{
				// Any exception, including the one thrown for bad input above, ends here and
				// becomes NUM_GEN message 1 carrying the exception text.
				returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
				sMessageParams = new List<string>();
				sMessageParams.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1, sMessageParams));
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDsParams = null;
				sMessageParams = null;
				lstParamValues = null;
				lstSQL = null;
			}
			return returnValue;
		}

		/// <summary>Returns the Schema Dataset for the UpdateNumberingTemplate</summary>
		/// <returns>Blank Schema Dataset for UpdateNumberingTemplate</returns>
		/// <remarks>Prototype of the Input Document UpdateNumberingTemplate they provide necessary input to accomplish a specific task</remarks>
		public DataSet GetSchemaUpdateNumberingTemplate()
		{
			// Builds an empty three-table dataset that callers fill for an update. Its table and
			// column names match those checked by ValidateDataUpdateNumberingTemplate.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			DataSet oDataSet = new DataSet();
			DataTable oDataTable = null;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				oDataTable = new DataTable();
				oDataTable.TableName = "INPUT_MAIN";
				// PROCESS_ID is added with an extra false argument in each of the three tables,
				// unlike every other column.
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, false);
				oTools.AddInputDataColumn(ref oDataTable, "TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "TEMPLATE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
				oTools.AddInputDataColumn(ref oDataTable, "TEMPLATE_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
				oTools.AddInputDataColumn(ref oDataTable, "MODULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oDataSet.Tables.Add(oDataTable);

				oDataTable = new DataTable();
				// One row per block; START_NO, END_NO and NEXT_NO are typed INT while the other
				// numeric columns use NUMBER.
				oDataTable.TableName = "INPUT_BLOCK_DETAILS";
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, false);
				oTools.AddInputDataColumn(ref oDataTable, "BLOCK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "POSITION", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "IS_INDEPENDENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "START_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
				oTools.AddInputDataColumn(ref oDataTable, "END_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
				oTools.AddInputDataColumn(ref oDataTable, "SEPERATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "DISPLAY_ORDER", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "DEPENDENT_QUERY", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
				oTools.AddInputDataColumn(ref oDataTable, "MAPPING_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
				oTools.AddInputDataColumn(ref oDataTable, "NEXT_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT); //#1005: NEXT NO OFFSET
				oTools.AddInputDataColumn(ref oDataTable, "REVERSE_MAPPING_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR);
				oDataSet.Tables.Add(oDataTable);

				oDataTable = new DataTable();
				// Each row pairs a BLOCK_ID with a DEPENDENT_BLOCK_ID.
				oDataTable.TableName = "INPUT_BLOCK_LINKS";
				oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, false);
				oTools.AddInputDataColumn(ref oDataTable, "BLOCK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDataTable, "DEPENDENT_BLOCK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER);
				// Once this last table is added, INPUT_MAIN gets PROCESS_ID as its primary key.
				// Adding two INPUT_MAIN rows with the same PROCESS_ID then throws a
				// ConstraintException, while the other two tables have no key and accept
				// duplicates.
				oDataSet.Tables.Add(oDataTable);

				//now add the primary keys
				oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				// There is no catch in this method, so a failure while building the schema
				// propagates to the caller after Exit is logged.
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDataTable = null;
				oDiag = null;
			}
			return oDataSet;
		}

		/// <summary>This method will serve the same purpose as the Validate CRUD Functions does for regular Biz Objects</summary>
		/// <remarks>This method should be called from UpdateNumberingTemplate to centralize all related validations</remarks>
		/// <param name="oDsInput">Dataset as input</param>
		/// <returns>Returns success or failure based on the validations</returns>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateDataUpdateNumberingTemplate(DataSet oDsInput)
		{
			// Starts from Failure so that only the combined check at the end of the try can turn
			// the result into Success.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			string sTableName = string.Empty;
			string sInputColumns = string.Empty;
			string sCheckNullCols = string.Empty;
			List<Wrench_Shared.CMessage> oMsgCol = null;
			List<string> oParams = null;
			bool blnIsValid = false;
			bool blnIsValidBlock = false;
			bool blnIsValidLink = false;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				//check input
				if (oDsInput == null)
				{
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2));
				}

				//we need to have 3 tables in the input dataset
				if (oDsInput.Tables.Count != 3)
				{
					// Exactly three tables are required. This throw and the null check above both
					// happen inside the try, so the catch turns them into NUM_GEN message 1
					// instead of letting them reach the caller.
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DATABASE, 36));
				}

				//create the collection to pass on as reference
				oMsgCol = new List<Wrench_Shared.CMessage>();
				// oMsgCol is passed by reference to all three ValidateInputDataTable calls, so
				// messages from every table collect in one list.
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				//INPUT_MAIN
				sTableName = "INPUT_MAIN";
				sInputColumns = "PROCESS_ID, TEMPLATE_ID, TEMPLATE_CODE, TEMPLATE_DESC, MODULE_ID";
				sCheckNullCols = "PROCESS_ID, TEMPLATE_ID";
				// Each table is validated even when an earlier one fails, so one call reports
				// problems from all three tables together. sInputColumns lists the expected
				// columns and sCheckNullCols is passed as the null-check list.
				blnIsValid = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.NUM_GEN, ref oMsgCol, ref oDsInput, sTableName, sInputColumns, sCheckNullCols);

				//INPUT_BLOCK_DETAILS
				sTableName = "INPUT_BLOCK_DETAILS";
				sInputColumns = "PROCESS_ID, BLOCK_ID, POSITION, IS_INDEPENDENT, START_NO, END_NO, SEPERATOR, DISPLAY_ORDER, DEPENDENT_QUERY, MAPPING_FIELD, NEXT_NO, REVERSE_MAPPING_FIELD ";
				//#1005: NEXT NO OFFSET
				sCheckNullCols = "PROCESS_ID, BLOCK_ID, POSITION, IS_INDEPENDENT, SEPERATOR, DISPLAY_ORDER";
				// START_NO, END_NO, DEPENDENT_QUERY, MAPPING_FIELD, NEXT_NO and
				// REVERSE_MAPPING_FIELD are expected but left out of the null-check list.
				blnIsValidBlock = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.NUM_GEN, ref oMsgCol, ref oDsInput, sTableName, sInputColumns, sCheckNullCols);

				//INPUT_BLOCK_LINKS
				sTableName = "INPUT_BLOCK_LINKS";
				sInputColumns = "PROCESS_ID, BLOCK_ID, DEPENDENT_BLOCK_ID";
				// The links table is validated without a null-check list.
				blnIsValidLink = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.NUM_GEN, ref oMsgCol, ref oDsInput, sTableName, sInputColumns);

				//did we pass all the validations
				if (blnIsValid && blnIsValidBlock && blnIsValidLink)
				{
					// Success requires all three tables to pass.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				oParams = new List<string>();
				oParams.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1, oParams));
				returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			}
			finally
			{
				//append oMsgCol to Baton message collection
				if (oMsgCol != null && oMsgCol.Count > 0)
				{
					// The collected messages are appended in finally, so messages gathered before
					// an exception still reach moBaton.
					moBaton.Messages.AddRange(oMsgCol);
				}
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				sTableName = null;
				sInputColumns = null;
				sCheckNullCols = null;
				oMsgCol = null;
				oParams = null;
			}
			return returnValue;
		}

		/// <summary>This method validates the input and the business rules for updating a numbering template</summary>
		/// <returns>Success/ Failure</returns>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateNumberingTemplate(ref DataSet oDsInput)
		{
			// Checks run in a fixed order and return at the first failure: table shape, column
			// validation, write permission, whether the template is already referenced, code
			// uniqueness, then the block-level ValidateNumberingTemplate.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			Wrench_Utilities.CDBManager oDBm = null;
			CSecurity oSec = new CSecurity(ref moBaton);
			DataSet oDsParams = null;
			DataSet oDsCount = null;
			List<string> sMessageParams = null;
			List<string> sValues = null;
			string sSQL = String.Empty;
			int nTemplateId = -1;
			try
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
				//validate input
				if (!(oDsInput != null && oDsInput.Tables.Count == 3 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1 && oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") && oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count >= 1))
				{
					// INPUT_MAIN and INPUT_BLOCK_DETAILS must exist with at least one row each.
					// The count of three requires a third table, but its name and rows are not
					// checked here.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2));
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return returnValue;
				}

				//validate the input
				if (ValidateDataUpdateNumberingTemplate(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
				{
					// ValidateDataUpdateNumberingTemplate has already added its own messages, so
					// none is added here.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return returnValue;
				}

				//check business rule
				//check user valid to use this method
				if (oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.NumberGenerator, 45, Wrench_Shared.CEnumerator.Masters.Security.IsWrite, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Granted)
				{
					// The login name in moBaton must get Granted write access on the
					// NumberGenerator object for 45. Any other result fails with SECURITY message
					// 173.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, 173));
					return returnValue;
				}

				//check referenced
				oDsParams = new DataSet();
				// Only the first INPUT_MAIN row is used; its TEMPLATE_ID becomes an equality
				// filter.
				Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_EQUAL_TO);
				oDBm = new Wrench_Utilities.CDBManager(ref moBaton);
				// Any row in NGEN_NUMBER_DETAILS that carries this TEMPLATE_ID stops the update
				// with NUM_GEN message 22.
				if (oDBm.GetRowCount("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", oDsParams) > 0)
				{
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 22));
					return returnValue;
				}

				//check unique code
				if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out nTemplateId))
				{
					// A TEMPLATE_ID that does not parse as an integer is reported with the same
					// input message, NUM_GEN 2.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 2));
					return returnValue;
				}
				sValues = new List<string>();
				sValues.Add(nTemplateId.ToString());
				// Single quotes in the code are doubled before going into the SQL text. A code
				// such as AB'C is passed as AB''C and so stays inside its string literal.
				sValues.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_CODE"].ToString().Replace("'", "''"));
				// Bank statement 22 receives the parsed template ID and the escaped code; the CNT
				// column of its result is read below.
				sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 22, sValues);
				oDsCount = new DataSet();
				oDsCount = oDBm.GetData(sSQL);
				// A CNT above zero fails with NUM_GEN message 50. A null result, no tables or no
				// rows lets this check pass.
				if (oDsCount != null && oDsCount.Tables.Count > 0 && oDsCount.Tables[0].Rows.Count > 0 && Convert.ToInt32(oDsCount.Tables[0].Rows[0]["CNT"].ToString()) > 0)
				{
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 50));
					return returnValue;
				}

				//now we look at the details of the numbering template
				if (ValidateNumberingTemplate(ref oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
				{
					// ValidateNumberingTemplate adds its own messages, so only the Failure result
					// is set here.
					returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
					return returnValue;
				}
				// Success is reached only after every check above has passed.
				returnValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				sMessageParams = new List<string>();
				sMessageParams.Add(ex.Message);
				// An exception from any step, such as a database error or a CNT value that is not
				// numeric, becomes NUM_GEN message 1 with the exception text.
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NUM_GEN, 1, sMessageParams));
				returnValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			}
			finally
			{
				oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
				oDiag = null;
				oDBm = null;
				oSec = null;
				oDsParams = null;
				oDsCount = null;
				sMessageParams = null;
				sValues = null;
			}
			return returnValue;

		}


	}

}
