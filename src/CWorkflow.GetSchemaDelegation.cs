/*
 * Builds empty, typed ADO.NET DataSets that describe the input tables each CWorkflow operation
 * accepts, with one private builder per operation plus the public GetSchemaDelegation. Every
 * builder follows the same sequence: create a CDiagnostics on the shared moBaton and open a
 * diagnosis, create a CTools on the same baton, add one DataTable per input section through
 * AddInputDataColumn, register each table in the DataSet, then make PROCESS_ID the primary key of
 * INPUT_MAIN. The closing diagnosis runs in a finally block, so it fires whether or not a table
 * build throws. Only the routing-details builder also fills rows.
 */
using System;
using System.Data;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Workflow;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CWorkflow
	{
		#region Private

		/// <summary>
		/// Schema for changing a stage's resources: an INPUT_MAIN header keyed by PROCESS_ID and an
		/// INPUT_RESOURCES table that gets no primary key, so several resource rows may share a
		/// PROCESS_ID. It differs from the delegation schema in two ways. The header carries
		/// STAGE_ID instead of ROUTING_ID and ROUTING_SUB_ID. The resource rows add ROUTING_SUB_ID,
		/// RESOURCE_TYPE, ADD_UPDATE_DELETE_REOPEN and BATCH_DELEGATION_ID.
		/// </summary>
		private DataSet GetSchemaModifyStageResources()
		{
			// The diagnostics object and, below, the CTools helper both receive the instance field
			// moBaton by ref, so they work on the field itself rather than on a local copy of its
			// reference.
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable loInputFormulaTable;
			try {
				// Opens the diagnosis with the default trigger; the matching End call sits in the
				// finally block, so the pair closes even when AddInputDataColumn or the key
				// assignment throws.
				loDiag.WrenchDiagnosis();

				CTools loTools       = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				// PROCESS_ID is the only INPUT_MAIN column given two positional flags, and it
				// later becomes the table's primary key.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",          DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",              DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "STAGE_ID",            DataTypes.Int);
				// ROUTING_COMMENTS passes bDoRequiredFieldValidation as false by name, while its
				// neighbours rely on positional flags or the helper's defaults; the delegation
				// schema passes a positional true for the same column instead.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_COMMENTS",    DataTypes.String, bDoRequiredFieldValidation: false);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "MAIL_REQUIRED",       DataTypes.Int,    true);
				// REASSIGN_TYPE here and RESOURCE_TYPE in INPUT_RESOURCES are the only columns in
				// this method given sDefaultValue, both "0"; the delegation schema declares
				// REASSIGN_TYPE with no default.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "REASSIGN_TYPE",       DataTypes.Int,    true, sDefaultValue: "0");
				loInputSchema.Tables.Add(loInputFormulaTable);

				// The same local is reused for the next table; the first table stays reachable
				// through loInputSchema.Tables, so overwriting the variable loses nothing.
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_RESOURCES";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "LOGIN_NAME",                DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RESOURCE_TYPE",             DataTypes.Int,    true,  sDefaultValue: "0");
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ADD_UPDATE_DELETE_REOPEN",  DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "SEQUENCE",                  DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PLAN_DATE",                 DataTypes.Date,   true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "DELEGATION_ID",             DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "BATCH_DELEGATION_ID",       DataTypes.Int,    true);
				loInputSchema.Tables.Add(loInputFormulaTable);

				// Under standard DataTable rules, setting PrimaryKey makes PROCESS_ID unique and
				// non-null in INPUT_MAIN. A caller adding a second header row with the same
				// PROCESS_ID, or one with a null PROCESS_ID, therefore gets a constraint
				// exception. The key is set after both tables are added; if INPUT_MAIN had not
				// been added, the name lookup would return null and this line would throw.
				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey      = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				// Runs even when the try block throws; in that case the exception propagates after
				// this block and the return below is skipped. The null assignments only drop local
				// references.
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}
		/// <summary>
		/// The only public builder here: a header with RUN_ID, ROUTING_ID and ROUTING_SUB_ID, plus
		/// INPUT_RESOURCES listing LOGIN_NAME, SEQUENCE, PLAN_DATE and DELEGATION_ID per row.
		/// Unlike the stage-resources schema it has no RESOURCE_TYPE or add/update/delete column,
		/// and no column gets an sDefaultValue.
		/// </summary>
		public DataSet GetSchemaDelegation()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                loTools                   = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int);
				// ROUTING_COMMENTS gets a positional true here, where the stage-resources and
				// redirect schemas pass bDoRequiredFieldValidation: false, so the helper may treat
				// this column differently between operations.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_COMMENTS",          DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "MAIL_REQUIRED",             DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "REASSIGN_TYPE",             DataTypes.Int,    true);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_RESOURCES";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "LOGIN_NAME",                DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "SEQUENCE",                  DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PLAN_DATE",                 DataTypes.Date,   true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "DELEGATION_ID",             DataTypes.Int,    true);
				loInputSchema.Tables.Add(loInputFormulaTable);

				// Same key rule as the other builders: at most one INPUT_MAIN row per PROCESS_ID,
				// while INPUT_RESOURCES stays unkeyed.
				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey      = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}
		/// <summary>
		/// Redirect takes the widest input: besides the header it declares INPUT_STAGES,
		/// INPUT_RESOURCES, INPUT_ROBOS and INPUT_MAIL, five tables in all. Stage and resource rows
		/// both carry STAGE_ID, and every table repeats PROCESS_ID. Only INPUT_MAIN gets a primary
		/// key, so the other four tables may hold any number of rows per process.
		/// </summary>
		private DataSet GetSchemaReDirect()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                loTools                   = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_STAGES";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "STAGE_ID",                  DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "TASK_FOR_NEXT_STAGE",       DataTypes.String, true);
				// TASK_FOR_NEXT_STAGE and its _CC_USER companion are both strings with a
				// positional true, while ROUTING_COMMENTS in the same table passes
				// bDoRequiredFieldValidation: false.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "TASK_FOR_NEXT_STAGE_CC_USER",DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_COMMENTS",          DataTypes.String, bDoRequiredFieldValidation: false);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_RESOURCES";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "STAGE_ID",                  DataTypes.Int);
				// LOGIN_NAME is declared with bDoRequiredFieldValidation: false here, whereas the
				// other builders in this file pass a positional true for LOGIN_NAME.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "LOGIN_NAME",                DataTypes.String, bDoRequiredFieldValidation: false);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RESOURCE_TYPE",             DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "SEQUENCE",                  DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PLAN_DATE",                 DataTypes.Date,   true);
				// EXTERNAL_OPERATION_ID appears only in this schema's resource table.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "EXTERNAL_OPERATION_ID",     DataTypes.Int,    true);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputFormulaTable = new DataTable();
				// Each INPUT_ROBOS row pairs a ROBOS_ID with one PARAM_ID and its PARAM_VAL, held
				// as a string whatever the value's kind, so three parameters for one ROBOS_ID take
				// three rows.
				loInputFormulaTable.TableName = "INPUT_ROBOS";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROBOS_ID",                  DataTypes.Int, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PARAM_ID",                  DataTypes.Int, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PARAM_VAL",                 DataTypes.String, true);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputFormulaTable = new DataTable();
				// INPUT_MAIL carries a subject and content per PROCESS_ID; since no key is set on
				// it, nothing in the schema limits a process to a single mail row.
				loInputFormulaTable.TableName = "INPUT_MAIL";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "MAIL_SUBJECT",              DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "MAIL_CONTENT",              DataTypes.String, true);
				loInputSchema.Tables.Add(loInputFormulaTable);


				// Only the header is keyed, so duplicate PROCESS_ID values remain allowed in the
				// four detail tables.
				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey      = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}
		/// <summary>
		/// Regret and resume build identical schemas: a single INPUT_MAIN with RUN_ID, ROUTING_ID,
		/// ROUTING_SUB_ID and ROUTING_COMMENTS, and no detail tables. Each method builds its own
		/// table, so a change to one does not carry over to the other.
		/// </summary>
		private DataSet GetSchemaRegret()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                loTools               = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_COMMENTS",          DataTypes.String, bDoRequiredFieldValidation: false);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey   = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}
		/// <summary>
		/// Same columns and flags as GetSchemaRegret, built independently of it.
		/// </summary>
		private DataSet GetSchemaResume()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                loTools               = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_COMMENTS",          DataTypes.String, bDoRequiredFieldValidation: false);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}
		/// <summary>
		/// Smallest schema: only PROCESS_ID and RUN_ID in INPUT_MAIN, so the input identifies a
		/// process and run and nothing more.
		/// </summary>
		private DataSet GetSchemaFlush()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable            loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                        loTools                 = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}

		/// <summary>
		/// Header-only schema like regret and resume, but with an integer OPERATION_TYPE in place
		/// of ROUTING_COMMENTS.
		/// </summary>
		private DataSet GetSchemaClearOutbox()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable            loInputFormulaTable;
			try {
				loDiag.WrenchDiagnosis();

				CTools                        loTools                 = new CTools(ref moBaton);
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                    DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "OPERATION_TYPE",            DataTypes.Int);
				loInputSchema.Tables.Add(loInputFormulaTable);

				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
			} finally {
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loInputFormulaTable    = null;
				loDiag                 = null;
			}
			return loInputSchema;
		}

		/// <summary>
		/// Builds three input tables (header, routing details and resource details) plus two
		/// catalogue tables whose rows are filled here. The detail tables use a name/value layout:
		/// each row carries a COLUMN_NAME and a string VALUE. The catalogue tables list COLUMN_NAME
		/// entries with a DATA_TYPE label and MIN_VALUE/MAX_VALUE bounds, so the listed names and
		/// their ranges travel inside the returned DataSet.
		/// </summary>
		private DataSet GetSchemaUpdateRoutingDetails()
		{
			CDiagnostics         loDiag          = new CDiagnostics(ref moBaton);
			DataSet              loInputSchema   = new DataSet();
			DataTable            loInputFormulaTable;
			DataTable            loOutputFormulaTable;
			// Separate locals for the input tables, the catalogue tables and the row being filled;
			// all of them are nulled in finally.
			DataRow loInputFormulaRow;

			try {
				loDiag.WrenchDiagnosis();

				CTools loTools = new CTools(ref moBaton);

				#region INPUT_MAIN
				loInputFormulaTable = new DataTable();
				loInputFormulaTable.TableName = "INPUT_MAIN";
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",            DataTypes.Int, true, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "RUN_ID",                DataTypes.Int);
				loInputSchema.Tables.Add(loInputFormulaTable);
				#endregion

				#region INPUT_ROUTING_DETAILS
				loInputFormulaTable   = new DataTable();
				loInputFormulaTable.TableName = "INPUT_ROUTING_DETAILS";
				// Routing detail rows are addressed by PROCESS_ID, ROUTING_ID and ROUTING_SUB_ID,
				// and one row sets one named value, so updating three fields on one routing takes
				// three rows.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_ID",                DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "ROUTING_SUB_ID",            DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "COLUMN_NAME",               DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "VALUE",                     DataTypes.String, true);
				loInputSchema.Tables.Add(loInputFormulaTable);
				#endregion

				#region INPUT_RESOURCE_DETAILS
				loInputFormulaTable   = new DataTable();
				loInputFormulaTable.TableName = "INPUT_RESOURCE_DETAILS";
				// Resource detail rows are addressed by STAGE_ID and LOGIN_NAME instead of routing
				// ids; otherwise they mirror the routing detail layout.
				loTools.AddInputDataColumn(ref loInputFormulaTable, "PROCESS_ID",                DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "STAGE_ID",                  DataTypes.Int,    true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "LOGIN_NAME",                DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "COLUMN_NAME",               DataTypes.String, true);
				loTools.AddInputDataColumn(ref loInputFormulaTable, "VALUE",                     DataTypes.String, true);
				loInputSchema.Tables.Add(loInputFormulaTable);
				#endregion

				#region _ROUTING_DETAILS_COLUMNS

				// Catalogue tables are created with the same AddInputDataColumn helper as the
				// input tables, and all five of their columns are declared as DataTypes.String, so
				// bounds are stored in string-typed columns.
				loOutputFormulaTable   = new DataTable();
				loOutputFormulaTable.TableName = "_ROUTING_DETAILS_COLUMNS";
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "COLUMN_NAME",      DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "DATA_TYPE",        DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "DESCRIPTION",      DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "MIN_VALUE",        DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "MAX_VALUE",        DataTypes.String, true);
				loInputSchema.Tables.Add(loOutputFormulaTable);

				#endregion

				#region _RESOURCE_DETAILS_COLUMNS

				loOutputFormulaTable   = new DataTable();
				loOutputFormulaTable.TableName = "_RESOURCE_DETAILS_COLUMNS";
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "COLUMN_NAME",      DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "DATA_TYPE",        DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "DESCRIPTION",      DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "MIN_VALUE",        DataTypes.String, true);
				loTools.AddInputDataColumn(ref loOutputFormulaTable, "MAX_VALUE",        DataTypes.String, true);
				loInputSchema.Tables.Add(loOutputFormulaTable);

				#endregion

				// The key is set before any rows are added, and only INPUT_MAIN gets one; the
				// catalogue tables have none, so nothing here prevents a COLUMN_NAME from being
				// listed twice.
				loInputSchema.Tables["INPUT_MAIN"].PrimaryKey   = new DataColumn[] { loInputSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};

				#region INIT ROUTING_DETAILS DATACOLUMNS
				// NewRow gives the row this table's columns, but the row only joins the table at
				// Rows.Add; a row that is filled and never added would not appear in the returned
				// schema.
				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "CHECK_OUT_DURATION";
				// DATA_TYPE is a free-text label such as Decimal(18,2) or Integer, not a .NET
				// type. MIN_VALUE "0" with MAX_VALUE DBNull leaves CHECK_OUT_DURATION bounded
				// below only.
				loInputFormulaRow["DATA_TYPE"]    = "Decimal(18,2)";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = "0";
				loInputFormulaRow["MAX_VALUE"]    = DBNull.Value;
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "IS_READ";
				loInputFormulaRow["DATA_TYPE"]    = "Integer";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = "0";
				// IS_READ, like ALERT_STATUS below, is an integer limited to the range 0 through
				// 1.
				loInputFormulaRow["MAX_VALUE"]    = "1";
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "PERCENT_USER_COMPLETED";
				loInputFormulaRow["DATA_TYPE"]    = "Integer";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = "0";
				// PERCENT_USER_COMPLETED spans 0 to 100 inclusive; a value of 101 falls outside
				// the bounds listed here.
				loInputFormulaRow["MAX_VALUE"]    = "100";
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "USER_PERCENT_DESC";
				loInputFormulaRow["DATA_TYPE"]    = "String";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = DBNull.Value;
				// USER_PERCENT_DESC is a string with both bounds set to DBNull, so the catalogue
				// gives it no range.
				loInputFormulaRow["MAX_VALUE"]    = DBNull.Value;
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "STATUS";
				loInputFormulaRow["DATA_TYPE"]    = "Integer";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = "0";
				// The upper bound for STATUS is computed from the ResourceStatus enum rather than
				// written out: with N members it is N - 1, so 5 members give 4. It follows along
				// when members are added or removed, and it equals the highest status only if the
				// members run 0, 1, 2 and so on without gaps. The integer result goes into a
				// column declared as DataTypes.String.
				loInputFormulaRow["MAX_VALUE"]    = (Enum.GetValues(typeof(ResourceStatus)).Length-1);
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "ALERT_STATUS";
				loInputFormulaRow["DATA_TYPE"]    = "Integer";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				loInputFormulaRow["MIN_VALUE"]    = "0";
				loInputFormulaRow["MAX_VALUE"]    = "1";
				loInputSchema.Tables["_ROUTING_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);
				#endregion

				#region INIT RESOURCE_DETAILS DATACOLUMNS
				loInputFormulaRow                 = loInputSchema.Tables["_RESOURCE_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "SEQUENCE";
				loInputFormulaRow["DATA_TYPE"]    = "Integer";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				// SEQUENCE starts at 1 with no upper bound; the bound is assigned as the integer
				// 1, where the routing rows use string literals such as "0".
				loInputFormulaRow["MIN_VALUE"]    = 1;
				loInputFormulaRow["MAX_VALUE"]    = DBNull.Value;
				loInputSchema.Tables["_RESOURCE_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);

				loInputFormulaRow                 = loInputSchema.Tables["_RESOURCE_DETAILS_COLUMNS"].NewRow();
				loInputFormulaRow["COLUMN_NAME"]  = "PLAN_DATE";
				loInputFormulaRow["DATA_TYPE"]    = "Date";
				loInputFormulaRow["DESCRIPTION"]  = DBNull.Value;
				// PLAN_DATE carries a Date label and no bound in either direction.
				loInputFormulaRow["MIN_VALUE"]    = DBNull.Value;
				loInputFormulaRow["MAX_VALUE"]    = DBNull.Value;
				loInputSchema.Tables["_RESOURCE_DETAILS_COLUMNS"].Rows.Add(loInputFormulaRow);
				#endregion
			} finally {
				// Closes the diagnosis even if a table or row step threw, then drops the four
				// local references.
				loDiag.WrenchDiagnosis(DiagnosisTrigger.End);
				loDiag                 = null;
				loInputFormulaTable    = null;
				loOutputFormulaTable   = null;
				loInputFormulaRow      = null;
			}
			return loInputSchema;
		}
		#endregion
	}
}
