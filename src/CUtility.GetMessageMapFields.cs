/*
 * Reads workflow and server settings from the database, and builds and checks the input tables for
 * a message interpreter, all as CUtility methods sharing the moBaton field. Each method logs start
 * and end diagnosis calls. Four of the five methods report errors by adding a message to moBaton
 * instead of throwing. The lookups return a ReturnCode and pass results back through ref
 * parameters, starting from Exception and setting Success only at the end of a good path.
 * GetSchemaMessageInterpreter builds the three-table DataSet that ValidateDataMessageInterpreter
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CUtility
	{
		/// <summary>
		/// Looks up two mail link flags for a workflow operation. A negative operation or a null or
		/// empty result returns Exception with no message and the ref values unchanged; only a
		/// thrown error records its text on moBaton.
		/// </summary>
		public CEnumerator.ReturnCode GetWebLinkSetting(CEnumerator.Workflow.Operations eOperation, ref int iEnableLinkInIntMail, ref int iEnableLinkInExtMail)
		{
			var loDiagnostics = new CDiagnostics(ref moBaton);
			var lbReturnCode = CEnumerator.ReturnCode.Exception;
			//--Declaration

			var loDataSet = new DataSet();

			List<string> loParam = null;
			List<string> loSqlArgs = null;

			//--End Declaration

			try
			{
				var moTools = new CTools(ref moBaton);
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfProc);

				//--General dependent checking
				if (eOperation < 0)
				{
					// Returning here still runs the finally block, so the end diagnosis is logged
					// for this exit too.
					return lbReturnCode;
				}
				//--Instantiate the classes

				var loDatabase = new CDBManager(ref moBaton);

				//--Prepare the parameters
				loSqlArgs = new List<string>();
				loParam = new List<string>();
				// The enum's numeric value is the only argument to Workflow query 107; an
				// operation of 3, for example, becomes "3".
				loParam.Add(((int)eOperation).ToString());

				//--Retrieve the Sql
				loSqlArgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 107, loParam));
				loDataSet = new DataSet();
				loDataSet = loDatabase.GetData(loSqlArgs, false);

				// Only the first row of the first table is read; any further rows are ignored.
				if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
				{
					// TryParse sets the caller's value to 0 when the text is not an integer, for
					// example the empty string from a DBNull cell, and Success is still returned
					// in that case.
					int.TryParse(loDataSet.Tables[0].Rows[0]["ENABLE_LINK_IN_INT_MAIL"].ToString(), out iEnableLinkInIntMail);
					int.TryParse(loDataSet.Tables[0].Rows[0]["ENABLE_LINK_IN_EXT_MAIL"].ToString(), out iEnableLinkInExtMail);
					lbReturnCode = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				moBaton.Messages.Add(ex.Message);
			}
			finally
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProc);
				new CTools(ref moBaton);
				loDiagnostics = null;
				loDataSet = null;
				loSqlArgs = null;
				loParam = null;
			}
			return lbReturnCode;
		}

		/// <summary>
		/// Fetches both feed addresses for a server. Any failure, including a non-positive id, is
		/// reported as Exception with its message recorded on the baton.
		/// </summary>
		public CEnumerator.ReturnCode GetAtomURL(int iServerId, ref string sInternalAtomURL, ref string sExternalAtomURL)
		{
			var loDiagnostics = new CDiagnostics(ref moBaton);
			var lbReturnCode = CEnumerator.ReturnCode.Exception;
			//--Declaration

			DataSet loDsParam = null;

			//--End Declaration

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfProc);

				//--General dependent checking
				if (iServerId <= 0)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2, null, 1));
				}
				//--Instantiate the classes

				var loDatabase = new CDBManager(ref moBaton);

				//--Prepare the parameters
				loDsParam = new DataSet();
				// One SERVER_ID equality condition is built here and reused for both column reads
				// below.
				CSQLManager.MakeParm(ref loDsParam, "SERVER_ID", CEnumerator.DBManager.DataTypes.Integer, iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				// A server that is not found is a failure: GetFieldValue answers Failure when no row matches, as CDocument.CopyToVault compares on SERVER_MST (Exception is never given).
				if (loDatabase.GetFieldValue<string>("SERVER_MST", "INTERNAL_ATOM_URL", ref sInternalAtomURL, loDsParam) == CEnumerator.ReturnCode.Failure)
				{
					// Throwing inside the try sends control to the catch, which records this
					// message and leaves the result as Exception; in that case the external
					// address is never read.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 222, null, 1));
				}
				if (loDatabase.GetFieldValue<string>("SERVER_MST", "EXTERNAL_ATOM_URL", ref sExternalAtomURL, loDsParam) == CEnumerator.ReturnCode.Failure)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 223, null, 1));
				}
				lbReturnCode = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				moBaton.Messages.Add(ex.Message);
			}
			finally
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProc);
				loDiagnostics = null;
				loDsParam = null;
			}
			return lbReturnCode;
		}

		/// <summary>
		/// Fetches the mapping fields for an object type. Fields are matched on FIELD_ID when T is
		/// int, and on the language-specific display-name column for any other T.
		/// </summary>
		public CEnumerator.ReturnCode GetMessageMapFields<T>(int iObjectType, T[] Fields, ref DataSet oDsMailMapFields)
		{
			var lbReturnCode = CEnumerator.ReturnCode.Exception;
			var loDiagnostics = new CDiagnostics(ref moBaton);
			var loDatabase = new CDBManager(ref moBaton);
			new CUtility(ref moBaton);
			//--Declaration

			List<string> loParam = null;
			List<string> loSqlArgs = null;
			string lsSql = string.Empty;

			//--End Declaration

			var loTools = new CTools(ref moBaton);

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfProc);

				//--Prepare the parameters
				loSqlArgs = new List<string>();
				// Query 77 gets four arguments in this order: the object type, the column to match
				// on, the joined field list and the display-name column.
				loSqlArgs.Add(iObjectType.ToString());
				if (typeof(T) == typeof(int))
				{
					loSqlArgs.Add("FIELD_ID");
				}
				else
				{
					loSqlArgs.Add(loTools.GetLanguageSpecificField("FIELD_NAME_DISPLAY"));
				}
				// The values are joined with bare commas, so int fields 3 and 7 give "3,7". An
				// empty array gives an empty string, and a null array makes Join throw, which the
				// catch reports.
				loSqlArgs.Add(string.Join<T>(",", Fields));
				loSqlArgs.Add(loTools.GetLanguageSpecificField("FIELD_NAME_DISPLAY"));

				//--Retrieve the Sql
				lsSql = CSQLManager.GetSQL(CEnumerator.Modules.Utility, 77, loSqlArgs);
				oDsMailMapFields = loDatabase.GetData(lsSql, false);

				// A null, tableless or rowless result returns Exception without a message, and
				// oDsMailMapFields keeps whatever GetData returned.
				if (oDsMailMapFields == null || oDsMailMapFields.Tables.Count <= 0 || oDsMailMapFields.Tables[0].Rows.Count <= 0)
				{
					lbReturnCode = CEnumerator.ReturnCode.Exception;
					return lbReturnCode;
				}

				if (oDsMailMapFields.Tables.Count > 0)
				{
					// Callers find the result under the table name MAIL_MAP_FIELDS.
					oDsMailMapFields.Tables[0].TableName = "MAIL_MAP_FIELDS";
				}
				lbReturnCode = CEnumerator.ReturnCode.Success;
			}
			catch (Exception ex)
			{
				lbReturnCode = CEnumerator.ReturnCode.Exception;
				loParam = new List<string>();
				loParam.Add(ex.Message);
				// The exception text is wrapped in Utility message 1 and recorded as an Error
				// entry.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, loParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
			}
			finally
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProc);
				loDiagnostics = null;
				loDatabase = null;
				loParam = null;
				loSqlArgs = null;
			}
			return lbReturnCode;
		}

		/// <summary>
		/// Builds the empty input DataSet with the tables INPUT_MAIN, INPUT_OBJECTS and
		/// INPUT_PROPERTIES, all with integer columns. There is no catch, so any error reaches the
		/// caller after the end diagnosis is logged.
		/// </summary>
		public DataSet GetSchemaMessageInterpreter()
		{
			var loDiagnostics = new CDiagnostics(ref moBaton);
			//--Declaration

			DataSet loDsSchema = null;
			DataTable loDtSchema = null;

			//--End Declaration

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfProc);

				var loTools = new CTools(ref moBaton);
				loDtSchema = new DataTable();
				loDsSchema = new DataSet();

				loDtSchema.TableName = "INPUT_MAIN";
				// The fourth argument is false for PROCESS_ID, OBJECT_TYPE, OBJECT_ID and
				// FIELD_ID, and true for the remaining columns.
				loTools.AddInputDataColumn(ref loDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "RESPONSE", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loDsSchema.Tables.Add(loDtSchema);

				// A new DataTable is needed for each table because a DataTable can belong to only
				// one DataSet.
				loDtSchema = new DataTable();
				loDtSchema.TableName = "INPUT_OBJECTS";
				loTools.AddInputDataColumn(ref loDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
				loDsSchema.Tables.Add(loDtSchema);

				loDtSchema = new DataTable();
				loDtSchema.TableName = "INPUT_PROPERTIES";
				loTools.AddInputDataColumn(ref loDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loTools.AddInputDataColumn(ref loDtSchema, "FIELD_ID", CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
				loDsSchema.Tables.Add(loDtSchema);

				// Only INPUT_MAIN gets a primary key, so adding two rows with the same PROCESS_ID
				// there raises a constraint error, while the other tables accept repeats.
				loDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProc);
				loDiagnostics = null;
				loDtSchema = null;
			}
			return loDsSchema;
		}

		/// <summary>
		/// Checks a message interpreter input DataSet table by table and returns Success only when
		/// all three tables pass. A failed check returns Exception, the same code as a thrown
		/// error.
		/// </summary>
		public CEnumerator.ReturnCode ValidateDataMessageInterpreter(DataSet oDsInput)
		{
			var loDiagnostics = new CDiagnostics(ref moBaton);
			var lbReturnCode = CEnumerator.ReturnCode.Exception;
			//--Declaration

			string lsTableName = string.Empty;
			string lsColumns = string.Empty;
			string lsUniqueColumns = string.Empty;
			List<CMessage> loMessages = null;
			List<string> loParam = null;
			bool lbMainValid = false;
			bool lbObjectsValid = false;
			bool lbPropertiesValid = false;

			//--End Declaration

			try
			{
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfProc);

				//--General dependent checking
				if (oDsInput == null)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2, null, 1));
				}
				// Fewer than three tables is rejected with Utility message 36 before any table is
				// validated.
				if (oDsInput.Tables.Count < 3)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 36, null, 1));
				}

				loMessages = new List<CMessage>();
				var loTools = new CTools(ref moBaton);

				lsTableName = "INPUT_MAIN";
				lsColumns = "PROCESS_ID, WF_TEAM_ID, OBJECT_TYPE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE";
				lsUniqueColumns = "PROCESS_ID, OBJECT_TYPE";
				// INPUT_MAIN must be unique on the pair PROCESS_ID and OBJECT_TYPE. It is
				// validated under the Utility module, while the other two tables use Objects.
				lbMainValid = loTools.ValidateInputDataTable(CEnumerator.Modules.Utility, ref loMessages, ref oDsInput, lsTableName, lsColumns, lsUniqueColumns, null);

				lsTableName = "INPUT_OBJECTS";
				lsColumns = "PROCESS_ID,OBJECT_ID,ROUTING_ID,ROUTING_SUB_ID";
				// Uniqueness for INPUT_OBJECTS and INPUT_PROPERTIES is checked only when the input
				// also holds a non-empty INPUT_WF_MAIL_TABLE_DTLS table, which
				// GetSchemaMessageInterpreter does not create; otherwise an empty unique list is
				// passed.
				if (oDsInput.Tables.Contains("INPUT_WF_MAIL_TABLE_DTLS") && oDsInput.Tables["INPUT_WF_MAIL_TABLE_DTLS"].Rows.Count > 0)
				{
					lsUniqueColumns = "PROCESS_ID,OBJECT_ID";
				}
				else
				{
					lsUniqueColumns = string.Empty;
				}
				lbObjectsValid = loTools.ValidateInputDataTable(CEnumerator.Modules.Objects, ref loMessages, ref oDsInput, lsTableName, lsColumns, lsUniqueColumns, null);

				lsTableName = "INPUT_PROPERTIES";
				lsColumns = "PROCESS_ID,FIELD_ID";
				if (oDsInput.Tables.Contains("INPUT_WF_MAIL_TABLE_DTLS") && oDsInput.Tables["INPUT_WF_MAIL_TABLE_DTLS"].Rows.Count > 0)
				{
					lsUniqueColumns = "PROCESS_ID,FIELD_ID";
				}
				else
				{
					lsUniqueColumns = string.Empty;
				}
				lbPropertiesValid = loTools.ValidateInputDataTable(CEnumerator.Modules.Objects, ref loMessages, ref oDsInput, lsTableName, lsColumns, lsUniqueColumns, null);

				// All three validations have already run, so messages for every table are gathered
				// before the result is decided.
				if (lbMainValid & lbObjectsValid & lbPropertiesValid)
				{
					lbReturnCode = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				loParam = new List<string>();
				loParam.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, loParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
				lbReturnCode = CEnumerator.ReturnCode.Exception;
			}
			finally
			{
				// Collected validation messages are copied to moBaton in the finally block, so
				// they are kept even when an exception stops validation part way.
				if (loMessages != null && loMessages.Count > 0)
				{
					moBaton.Messages.AddRange(loMessages);
				}
				loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfProc);
				loDiagnostics = null;
				lsTableName = null;
				lsColumns = null;
				lsUniqueColumns = null;
				loMessages = null;
				loParam = null;
			}
			return lbReturnCode;
		}
	}
}
