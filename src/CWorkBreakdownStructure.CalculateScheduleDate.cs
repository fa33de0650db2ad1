/*
 * Reads and updates a task's related files, flags task delays, computes proposed schedule dates,
 * and builds an empty input schema for work breakdown criteria. UpdateRelatedFile validates the
 * input and then works row by row: it either registers a new file through CDocument.ManageFile or
 * reuses an existing FILE_ID, then builds a SET clause and runs one update per row. GetTaskDelay
 * adds DataTable expression columns IS_DELAYED and DELAY_REASON, and GetTaskDelayFields widens a
 * requested field list so the columns those expressions need get selected. ManageAutoSchedule
 * loads a task with its relations, adds the NEW_* columns and calls CalculateScheduleDate for each
 * distinct task id, which fills those columns. Most methods report failure by adding to
 * moBaton.Messages and returning ReturnCodeNone, while GetRelatedFileDetails throws
 * NucleusException instead.
 */
namespace PelvaNix
{
	#region NameSpaces
	using System;
	using System.Data;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using Wrench_Utilities;
	using Wrench_Radar;
	using Wrench_Shared;
	using Wrench_MessageBank;
	using Wrench_SQLBank;
	using Wrench_FileManager;
	using Wrench_DataContract;
	using Utilities = Wrench_DataContract.Utilities;
	#endregion //NameSpaces

	public partial class CWorkBreakdownStructure
	{
		#region Misc Internal Methods

		/// <summary>
		/// Function to update related file for Task
		/// </summary>
		/// <param name="roDsInput"> DataSet containing following Tables 
		/// <br></br> INPUT_MAIN			- 1 row required 
		/// <br></br> INPUT_TASK_RELATED_FILE_UPDATE - MANDATORY - N rows</param>
		/// <returns>ReturnCode</returns>
		private CEnumerator.ReturnCode UpdateRelatedFile(DataSet roDsInput)
		{
			// Diagnostics are opened here and closed in the finally block, so the EndFn trace runs
			// on every exit path, including early returns.
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			CDBManager loDBMan;
			// Stays ReturnCodeNone until every row has been processed, so each early return below
			// reports failure with this value.
			CEnumerator.ReturnCode lenmRetCode = CEnumerator.ReturnCode.ReturnCodeNone;
			DataSet loDsSql = null;
			List<string> lsMessageParam;
			List<string> _sqlParams;
			string lsUpdateQuery = string.Empty;
			int liTaskId = -1;
			List<Utilities.SQL> loSQLs = null;
			// The id of the file for the current row, filled either by ManageFile through ref or
			// parsed from FILE_ID.
			int fileId = 0;
			int liPurposeId = -1;
			CDocument loDoc = new CDocument(ref moBaton);
			CTools _tools = new CTools(ref moBaton);
			// The GPS values are only assigned when their columns exist, and column presence is
			// the same for every row, so a missing column leaves the value at 0 for all rows.
			Decimal lfLatitude = 0;
			Decimal lfLongitude = 0;
			float lfAltitude = 0;
			// Null unless the table has a GPS_LOCATION column.
			string fileLocation = null;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);

				//check if any data is passed
				if (roDsInput == null || roDsInput.Tables.Count < 2) //one table has to be input main and other has be multi row table
				{
					// The message is added to the shared baton, and the caller sees only
					// ReturnCodeNone.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.InputDataMandatoryError, null, (int)CEnumerator.MessageType.Error));
					return lenmRetCode;
				}

				//Validate Data
				if (ValidateDataUpdateRelatedFile(roDsInput) != CEnumerator.ReturnCode.Success)
					return lenmRetCode;

				//Business Logic Validation
				if (ValidateUpdateRelatedFile(roDsInput) != CEnumerator.ReturnCode.Success)
					return lenmRetCode;

				//--------------------------Processing

				int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskId);

				// A single database manager is reused for the update of every row.
				loDBMan = new CDBManager(ref moBaton);
				loSQLs = new List<Utilities.SQL>();

				// Each row is executed on its own, so when a later row fails, the updates of
				// earlier rows have already been run by ExecuteSQL.
				for (int i = 0; i < roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows.Count; i++)
				{

					// Reset so that a row whose FILE_ID does not parse cannot inherit the id of
					// the previous row.
					fileId = 0;

					// A non-empty FILE_URL means a new file is registered and its id comes back
					// from ManageFile. Otherwise the row refers to an existing file through
					// FILE_ID.
					if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_URL"].ToString().Trim().Length > 0)
					{
						// The latitude, longitude and altitude columns are only read when
						// GPS_LOCATION is present as well.
						if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Columns.Contains(CEnumerator.DataColumn.GPS_LOCATION.ToString()))
						{
							if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Columns.Contains(CEnumerator.DataColumn.GPS_LATITUDE.ToString()))
							{
								// TryParse yields 0 for empty, DBNull or malformed text, so a bad
								// coordinate becomes 0 rather than an error.
								Decimal.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["GPS_LATITUDE"].ToString(), out Decimal latit);
								lfLatitude = latit;
							}
							if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Columns.Contains(CEnumerator.DataColumn.GPS_LONGITUDE.ToString()))
							{
								Decimal.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["GPS_LONGITUDE"].ToString(), out Decimal longit);
								lfLongitude = longit;
							}
							if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Columns.Contains(CEnumerator.DataColumn.GPS_ALTITUDE.ToString()))
							{
								float.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["GPS_ALTITUDE"].ToString(), out float alti);
								lfAltitude = alti;
							}

							// A DBNull cell is not null, so this branch still runs for it and
							// ToString gives an empty string rather than null.
							if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["GPS_LOCATION"] != null)
								fileLocation = roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["GPS_LOCATION"].ToString();
							else
								fileLocation = null;
						}
						else
						{
							fileLocation = null;
						}


						// IS_ENCRYPTED goes through int.Parse, which throws on empty or
						// non-numeric text, and the catch below turns that into OperationFailed. A
						// -1 from ManageFile stops processing for all remaining rows.
						if ((int)loDoc.ManageFile(CEnumerator.Document.DocumentType.TaskFile,
										roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_NAME"].ToString(),
										roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_URL"].ToString(),
										roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["SOURCE_FILE_LOCATION"].ToString(),
										int.Parse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["IS_ENCRYPTED"].ToString()),
										ref fileId,
										sGpsLocation: fileLocation,
										dGpsLatitude: lfLatitude,
										dGpsLongitude: lfLongitude,
										fGpsAltitude: lfAltitude) == -1)
						{
							return lenmRetCode;
						}
					}
					else
					{
						// When FILE_ID is empty or not numeric, fileId stays 0 and FILE_ID is left
						// out of the SET clause.
						int.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["FILE_ID"].ToString(), out fileId);
					}

					// TryParse sets 0 on failure, which the PURPOSE_ID check below treats as "do
					// not update".
					int.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["PURPOSE_ID"].ToString(), out liPurposeId);

					// A new parameter set per row, so values from one row never leak into the SET
					// clause of the next.
					loDsSql = new DataSet();

					// FILE_ID is only set when a positive id was obtained.
					if (fileId > 0)
						CSQLManager.MakeParm(ref loDsSql, CEnumerator.DataColumn.FILE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, fileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

					// PURPOSE_ID is written only when the cell is not DBNull and parses to a
					// positive number. For example, "0" or "abc" leaves the stored purpose
					// unchanged.
					if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["PURPOSE_ID"] != DBNull.Value && liPurposeId > 0)
						CSQLManager.MakeParm(ref loDsSql, CEnumerator.DataColumn.PURPOSE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["PURPOSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

					// DBNull skips REMARKS, but an empty string is still written, which clears the
					// stored remark.
					if (roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["REMARKS"] != DBNull.Value)
						CSQLManager.MakeParm(ref loDsSql, CEnumerator.DataColumn.REMARKS.ToString(), CEnumerator.DBManager.DataTypes.STRING, roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

					// The two audit fields are added for every row, so each update records who
					// edited the row and when, even if nothing else changes.
					CSQLManager.MakeParm(ref loDsSql, CEnumerator.DataColumn.LAST_EDITED_BY.ToString(), CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
					// The current date at minute accuracy, formatted for SQL Server.
					CSQLManager.MakeParm(ref loDsSql, CEnumerator.DataColumn.LAST_EDITED_ON.ToString(), CEnumerator.DBManager.DataTypes.DATE, _tools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.MSSQLFormat), CEnumerator.DBManager.DBOperators.Equal);

					// Turns the collected parameters into SET text, using the client time zone.
					lsUpdateQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDsSql);

					if (lsUpdateQuery.Length > 0)
					{

						// GetSQL receives the parameters in order: the SET text first, then the
						// related file id that selects the row to update.
						_sqlParams = new List<string>();
						_sqlParams.Add(lsUpdateQuery);
						// If RELATED_FILE_ID is missing or not numeric, 0 is sent as the id.
						int.TryParse(roDsInput.Tables["INPUT_TASK_RELATED_FILE_UPDATE"].Rows[i][CEnumerator.DataColumn.RELATED_FILE_ID.ToString()].ToString(), out int liRelatedFileId);
						_sqlParams.Add(liRelatedFileId.ToString());

						// A new list per row, so ExecuteSQL runs only the statement for the
						// current row.
						loSQLs = new List<Utilities.SQL>();
						loSQLs.Add(new Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.SQLs.CWorkBreakdownStructure.UpdateTaskRelatedFileDb, _sqlParams) });

						if (loDBMan.ExecuteSQL(loSQLs) != CEnumerator.ReturnCode.Success)
						{
							// A failed update adds RecordUpdateError from the Common module and
							// stops processing the remaining rows.
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.MessageNos.Common.RecordUpdateError, null, (int)CEnumerator.MessageType.Error));
							return lenmRetCode;
						}
					}
				}

				//Return
				lenmRetCode = CEnumerator.ReturnCode.Success;
				// Success is reached only after every row has been handled without an early
				// return.
				return lenmRetCode;
			}
			catch (Exception _ex)
			{
				// The exception text is passed as a message parameter so it appears in the
				// OperationFailed message.
				lsMessageParam = new List<string>();
				lsMessageParam.Add(_ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.OperationFailed, lsMessageParam, (int)CEnumerator.MessageType.Error));
				return lenmRetCode;
			}
			finally
			{
				// The finally block runs after the return value is fixed, so clearing these locals
				// does not change the result.
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				loDBMan = null;
				loDsSql = null;
				_sqlParams = null;
				lsMessageParam = null;
				_tools = null;
				loDoc = null;
			}
		}

		/// <summary>
		/// Function to Get Task related files by Task id
		/// </summary>
		/// <param name="iTaskId"> TaskId </param>
		/// <param name="iTaskRevNo"> Task Revision No</param>
		/// <returns>DataSet containing following Table</returns>
		/// <br></br> TABLE_RELATED_FILES - contains following fields with all information about an task
		/// TaskID
		/// TaskRevNo
		/// RelatedFileId
		/// File_Url
		/// PurposeID
		/// PurposeName
		/// AddedBy
		/// AddedByName
		/// AddedOn
		/// LastEditedBy
		/// LastEditedByName
		/// LastEditedOn
		/// Remarks
		private DataSet GetRelatedFileDetails(int iTaskId, int iTaskRevNo = -1, bool bAllowDirtyReads = false)
		{
			// Unlike the other methods here, this one has no catch block: validation and fetch
			// failures surface to the caller as NucleusException.
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);

			DataSet loDs = null;
			List<string> psParams;
			List<string> psSQLs;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);

				//Validate Data
				if (iTaskId < 1)
				{
					// A task id below 1 is rejected before any database access.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.InputDataMandatoryError, null));
				}

				CDBManager loDBMan = new CDBManager(ref moBaton);

				psSQLs = new List<string>();
				psParams = new List<string>();

				// The task id is the only parameter passed to the GetRelatedFileDetails SQL.
				psParams.Add(iTaskId.ToString());

				psSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.SQLs.CWorkBreakdownStructure.GetRelatedFileDetails, psParams));

				// bAllowDirtyReads is forwarded unchanged to GetData.
				loDs = loDBMan.GetData(psSQLs, bAllowDirtyReads);

				if (loDs == null || loDs.Tables.Count < 1)
				{
					// A null result, or one with no tables, raises RecordUpdateError, so a
					// successful return always has at least one table.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.MessageNos.Common.RecordUpdateError, null));
				}
			}
			finally
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				psSQLs = null;
				psParams = null;
			}

			return loDs;
		}

		/// <summary>
		/// Function get Task delay based on activity status and plan vs actual update
		/// </summary>
		/// <param name="roDsTasks"> roDsTasks input and output</param>
		/// <br></br> Expected Input - Task ID, task_status,  Plan_start, forecast_start, Plan_percent, forecast_percent, actual_Percent, forecast_start, act_start
		/// <br></br>	Expected output new fields - is_delayed  with data 1 -> Delayed not started, 2 -> Delayed behind schedule 0 -> not delayed
		/// delay_reason - text
		/// <returns>roDsTasks is input and output where output contains new fields , is_delayed and delay_reason</returns>
		public CEnumerator.ReturnCode GetTaskDelay(ref DataSet roDsTasks)
		{
			// Stays ReturnCodeNone when any required column is missing, and in that case no
			// message is added.
			CEnumerator.ReturnCode lenmRetCode = CEnumerator.ReturnCode.ReturnCodeNone;
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			CTools _tools = new CTools(ref moBaton);
			string today = string.Empty;
			List<string> lsMessageParam;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);


				// All seven source columns must exist in the first table, because the expressions
				// below refer to them by name.
				if (roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.TASK_STATUS.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.PLANNED_PERCENT.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.FORECAST_PERCENT.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.PERCENT_COMPLETED.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.FORECAST_START_DATE.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.ACT_START_DATE.ToString())
					&& roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.PLAN_START_DATE.ToString()))
				{


					// An expression column cannot be added under a name that already exists, so
					// the old IS_DELAYED is removed first. DELAY_REASON refers to IS_DELAYED in its
					// expression, so it is removed before IS_DELAYED and rebuilt after it.
					if (roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.IS_DELAYED.ToString()))
					{
						if (roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.DELAY_REASON.ToString()))
						{
							roDsTasks.Tables[0].Columns.Remove(CEnumerator.DataColumn.DELAY_REASON.ToString());
						}
						roDsTasks.Tables[0].Columns.Remove(CEnumerator.DataColumn.IS_DELAYED.ToString());
					}

					// A snapshot taken at call time and embedded as a literal, so the expression
					// column does not follow the clock afterwards.
					today = _tools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.MSSQLFormat);

					// A TASK_STATUS of 4 always gives 0. When any percent is above 0, the result
					// is 2 if the forecast percent (when a forecast start exists) or else the
					// planned percent is above PERCENT_COMPLETED. Otherwise the expected start is
					// taken from FORECAST_START_DATE, falling back to PLAN_START_DATE. That gives
					// 1 if the task is unstarted and the expected start is before today, or if it
					// started after its expected start.
					string lfieldValue = "IIF   (TASK_STATUS <>4 " +
										"                                    ,IIF    ( PERCENT_COMPLETED > 0 OR FORECAST_PERCENT > 0 OR PLANNED_PERCENT > 0" +
										"                                            , IIF   (FORECAST_START_DATE IS NOT NULL " +
										"                                                    , IIF   (FORECAST_PERCENT > PERCENT_COMPLETED, 2, 0) " +
										"                                                    , IIF   (PLANNED_PERCENT > PERCENT_COMPLETED, 2, 0))" +
										"                                            , IIF   (ACT_START_DATE IS NULL" +
										"                                                    , IIF   (ISNULL(FORECAST_START_DATE,PLAN_START_DATE) IS NOT NULL " +
										"                                                           , IIF   (ISNULL(FORECAST_START_DATE,PLAN_START_DATE) < '" + today + "',1,0)" +
										"                                                           , 0)" +
										"                                                    , IIF   (ISNULL(FORECAST_START_DATE,PLAN_START_DATE) IS NOT NULL " +
										"                                                           , IIF   (ISNULL(FORECAST_START_DATE,PLAN_START_DATE) < ACT_START_DATE,1,0)" +
										"                                                           , 0)))" +
										"                                   , 0)";

					// The column is computed by the DataTable from the other columns. For example,
					// status 1, PLANNED_PERCENT 40, PERCENT_COMPLETED 25 and no forecast start
					// gives 40 > 25, so the value is 2.
					roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.IS_DELAYED.ToString(), typeof(int), lfieldValue);

					// DELAY_REASON can still exist here when IS_DELAYED was absent at entry, and
					// it must be dropped before it can be added again.
					if (roDsTasks.Tables[0].Columns.Contains(CEnumerator.DataColumn.DELAY_REASON.ToString()))
					{
						roDsTasks.Tables[0].Columns.Remove(CEnumerator.DataColumn.DELAY_REASON.ToString());
					}

					// Maps 1 and 2 to reason text. Both 0 and any other value give an empty
					// string.
					lfieldValue = @"IIF(IS_DELAYED = 0 , '',
                                IIF(IS_DELAYED = 1,'Delayed: Task not started as planned',
                                    IIF(IS_DELAYED = 2,'Delayed: Actual Progress is behind plan','')))";

					roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.DELAY_REASON.ToString(), typeof(string), lfieldValue);


					// Success is set only inside the column check, so a table missing any required
					// column returns ReturnCodeNone.
					lenmRetCode = CEnumerator.ReturnCode.Success;

				}
			}
			catch (Exception _ex)
			{
				lsMessageParam = new List<string>();
				lsMessageParam.Add(_ex.Message);
				// Errors are reported under the TaskProgress module rather than WorkBreakdown.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TaskProgress, (int)CEnumerator.MessageNos.TaskProgress.OperationFailed, lsMessageParam, (int)CEnumerator.MessageType.Error));
				return lenmRetCode;
			}
			finally
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				lsMessageParam = null;
				_tools = null;
			}
			return lenmRetCode;
		}

		/// <summary>
		/// Returns the comma-separated field list, extended with the seven columns GetTaskDelay
		/// needs whenever IS_DELAYED or DELAY_REASON is requested. A blank list is returned
		/// unchanged.
		/// </summary>
		public string GetTaskDelayFields(string sFieldList)
		{
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);
				if (sFieldList.Trim().Length > 0)
				{
					// Contains is a substring test. For example, a list holding
					// NEW_PLAN_START_DATE already counts as containing PLAN_START_DATE, so that
					// column is not appended.
					if (sFieldList.Contains(CEnumerator.DataColumn.IS_DELAYED.ToString()) || sFieldList.Contains(CEnumerator.DataColumn.DELAY_REASON.ToString()))
					{
						if (!sFieldList.Contains(CEnumerator.DataColumn.TASK_STATUS.ToString()))
						{
							// For example, "TASK_ID,IS_DELAYED" grows to end with
							// ",TASK_STATUS,FORECAST_START_DATE,PLAN_START_DATE,ACT_START_DATE,PLANNED_PERCENT,FORECAST_PERCENT,PERCENT_COMPLETED".
							sFieldList += "," + CEnumerator.DataColumn.TASK_STATUS.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.FORECAST_START_DATE.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.FORECAST_START_DATE.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.PLAN_START_DATE.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.PLAN_START_DATE.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.ACT_START_DATE.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.ACT_START_DATE.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.PLANNED_PERCENT.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.PLANNED_PERCENT.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.FORECAST_PERCENT.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.FORECAST_PERCENT.ToString();
						}
						if (!sFieldList.Contains(CEnumerator.DataColumn.PERCENT_COMPLETED.ToString()))
						{
							sFieldList += "," + CEnumerator.DataColumn.PERCENT_COMPLETED.ToString();
						}
					}

				}
			}
			finally
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
			}
			return sFieldList;
		}


		/// <summary>
		/// Function to Manages auto schedule based on task id - by input or auto calc
		/// </summary>
		/// <param name="iTaskId">TaskId</param>
		/// <param name="iDuration">Duration - optional </param>
		/// <param name="sStartDate">Start Date - optional</param>
		/// <param name="sFinishDate">Finish Date - optional</param>
		/// <param name="roDsTasks">dataSet contains roDsTasks.Tables["Tables"]</param>
		/// <returns>Success or fail</returns>
		public CEnumerator.ReturnCode ManageAutoSchedule(int iTaskId, int iDuration, string sStartDate, string sFinishDate, ref DataSet roDsTasks)
		{
			// The caller's roDsTasks is always replaced, and it returns holding the schedule data
			// the database supplied.
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			CDBManager loDBMan = null;
			CEnumerator.ReturnCode lenmRetCode = CEnumerator.ReturnCode.ReturnCodeNone;
			List<string> lsMessageParam;
			List<string> lsParams;
			string lsSqlInput = string.Empty;
			DataTable ldt = new DataTable();
			// Holds the id of the task processed last in the loop.
			int liTaskID = 0;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);

				//Validate Data
				if (iTaskId < 1)
				{
					// A task id below 1 is rejected before roDsTasks is touched.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.InputDataMandatoryError, null, (int)CEnumerator.MessageType.Error));
					return lenmRetCode;
				}

				//get all data for task - related to all relationship and tasks where column fields are belong to 
				loDBMan = new CDBManager(ref moBaton);
				// Any dataset passed in by the caller is discarded here.
				roDsTasks = new DataSet();

				lsParams = new List<string>();
				lsParams.Add(iTaskId.ToString());

				lsSqlInput = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.SQLs.CWorkBreakdownStructure.GetTaskAndRelations, lsParams);

				// Fetches the task together with the tasks it is related to, one row per task and
				// relation.
				roDsTasks = loDBMan.GetData(lsSqlInput, false); //Get auto schedule and relation from DB

				// A null result, or one with no tables, skips all calculation and still ends in
				// Success.
				if (roDsTasks != null && roDsTasks.Tables.Count > 0)
				{

					if (roDsTasks.Tables[0].Rows.Count > 0)
					{
						//add new columns with calc for duration , start date and end date
						roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.NEW_BUDGETED_DURATION.ToString(), typeof(int));
						// These result columns must exist before CalculateScheduleDate runs,
						// because it writes into them. WARNING is added but is not filled here.
						roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.NEW_PLAN_START_DATE.ToString(), typeof(DateTime));
						roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.NEW_PLAN_FINISH_DATE.ToString(), typeof(DateTime));
						roDsTasks.Tables[0].Columns.Add(CEnumerator.DataColumn.WARNING.ToString(), typeof(string));


						//Based on number of tasks returned by select query execute the below logic for each task id
						ldt = new System.Data.DataView(roDsTasks.Tables[0])
									 .ToTable(true, new string[] { CEnumerator.DataColumn.TASK_ID.ToString() });

						for (int i = 0; i < ldt.Rows.Count; i++)
						{
							// Only the requested task receives the caller's duration and dates in
							// manual mode. Related tasks are calculated with bManualInput false,
							// which writes nothing, so their NEW_* cells stay DBNull.
							if (Convert.ToInt32(ldt.Rows[i][CEnumerator.DataColumn.TASK_ID.ToString()].ToString()) == iTaskId)
							{
								if (CalculateScheduleDate(iTaskId, iDuration, sStartDate, sFinishDate, ref roDsTasks, true) != CEnumerator.ReturnCode.Success)
									return lenmRetCode;
								liTaskID = iTaskId;
							}
							else
							{
								if (CalculateScheduleDate(Convert.ToInt32(ldt.Rows[i][CEnumerator.DataColumn.TASK_ID.ToString()].ToString()), 0, "", "", ref roDsTasks, false) != CEnumerator.ReturnCode.Success)
									return lenmRetCode;

								int.TryParse(ldt.Rows[i][CEnumerator.DataColumn.TASK_ID.ToString()].ToString(), out liTaskID);
							}
						}
					}
					else
					{
						//has no relationship
						roDsTasks = new DataSet();
						// With no relation rows, the plain task is fetched instead and calculated
						// in manual mode.
						lsParams = new List<string>();
						lsParams.Add(iTaskId.ToString());

						lsSqlInput = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.SQLs.CWorkBreakdownStructure.GetTask, lsParams);

						roDsTasks = loDBMan.GetData(lsSqlInput, false); //Get auto schedule and relation from DB
						// A task that does not exist still ends in Success, with no calculation
						// done.
						if (roDsTasks != null && roDsTasks.Tables.Count > 0 && roDsTasks.Tables[0].Rows.Count > 0)
						{
							if (CalculateScheduleDate(iTaskId, iDuration, sStartDate, sFinishDate, ref roDsTasks, true) != CEnumerator.ReturnCode.Success)
								return lenmRetCode;
						}

					}
				}

				//Return
				lenmRetCode = CEnumerator.ReturnCode.Success;
				// Reached after every distinct task calculated successfully, or when there was
				// nothing to calculate.
				return lenmRetCode;
			}
			catch (Exception _ex)
			{
				lsMessageParam = new List<string>();
				lsMessageParam.Add(_ex.Message);
				// Any exception, including one raised inside a query, is reported as
				// OperationFailed.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.OperationFailed, lsMessageParam, (int)CEnumerator.MessageType.Error));
				return lenmRetCode;
			}
			finally
			{
				// EndFn is logged on every path, including the early returns.
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				lsMessageParam = null;
				lsParams = null;
				loDBMan = null;

			}
		}

		/// <summary>
		/// Function to Sets calculation of schedule based on WBS Duration field and tasks repoeted change 
		/// </summary>
		/// <param name="iTaskId">TaskID</param>
		/// <param name="iDuration">Duration if manual mode</param>
		/// <param name="sStartDate">Start Date if manual mode</param>
		/// <param name="sFinishDate">Finish Date if manual mode</param>
		/// <param name="roDsTasks">roDsTasks will contain new cols NEW_BUDGETED_DURATION, NEW_PLAN_START_DATE, NEW_PLAN_FINISH_DATE</param>
		/// <param name="bManualInput">Manual  if true</param>
		/// <returns>Messages[] if fails</returns>
		public CEnumerator.ReturnCode CalculateScheduleDate(int iTaskId, int iDuration, string sStartDate, string sFinishDate, ref DataSet roDsTasks, bool bManualInput = false)
		{
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode lenmRetCode = CEnumerator.ReturnCode.ReturnCodeNone;
			List<string> lsMessageParam;
			double ldDuration = 0;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);
				// Several rows can share a task id, one per relation, and each of them receives
				// the same computed values.
				DataRow[] rowsTaskTable = roDsTasks.Tables[0].Select($"{CEnumerator.DataColumn.TASK_ID.ToString()} = {iTaskId.ToString()}");
				// MinValue marks "not computed", so the write loop leaves the matching column
				// untouched.
				DateTime lsStart = DateTime.MinValue;
				DateTime lsEnd = DateTime.MinValue;

				if (bManualInput)
				{


					// Implementation of Logic here of what can be entered Finish Date, Start Date , Duration and corr. logic applied to update 
					if (sStartDate.Trim().Length > 0 && sFinishDate.Trim().Length > 0)
					{
						ldDuration = (Convert.ToDateTime(sFinishDate) - Convert.ToDateTime(sStartDate)).TotalDays;
						lsStart = Convert.ToDateTime(sStartDate);
						lsEnd = Convert.ToDateTime(sFinishDate);
					}
					else if (sStartDate.Trim().Length > 0 && sFinishDate.Trim().Length <= 0)
					{
						// With only a start date, an iDuration above 0 wins. Otherwise
						// BUDGETED_DURATION of the first matched row is used, and an empty or
						// non-numeric value throws, which is reported as OperationFailed.
						if (iDuration > 0)
						{
							ldDuration = iDuration;
							lsStart = Convert.ToDateTime(sStartDate);
							lsEnd = Convert.ToDateTime(sStartDate).AddDays(iDuration);
						}
						else
						{
							ldDuration = Convert.ToInt32(rowsTaskTable[0]["BUDGETED_DURATION"].ToString());
							lsStart = Convert.ToDateTime(sStartDate);
							lsEnd = Convert.ToDateTime(sStartDate).AddDays(Convert.ToInt32(rowsTaskTable[0]["BUDGETED_DURATION"].ToString()));
						}
					}
					else if (sStartDate.Trim().Length <= 0 && sFinishDate.Trim().Length > 0)
					{
						// With only a finish date, the start is counted backwards. For example,
						// iDuration 5 puts the start five days before the finish.
						if (iDuration > 0)
						{
							ldDuration = iDuration;
							lsStart = Convert.ToDateTime(sFinishDate).AddDays(iDuration * -1);
							lsEnd = Convert.ToDateTime(sFinishDate);
						}
						else
						{
							ldDuration = Convert.ToInt32(rowsTaskTable[0]["BUDGETED_DURATION"].ToString());
							lsStart = Convert.ToDateTime(sFinishDate).AddDays(Convert.ToInt32(rowsTaskTable[0]["BUDGETED_DURATION"].ToString()) * -1);
							lsEnd = Convert.ToDateTime(sFinishDate);
						}
					}
					else if (sStartDate.Trim().Length <= 0 && sFinishDate.Trim().Length <= 0)
					{
						// With no dates and no positive iDuration, nothing is computed and the
						// method returns Success without changing any row.
						if (iDuration > 0)
						{
							ldDuration = iDuration;
							// The plan start comes from the first matched row. If there is no
							// matching row, indexing throws and the error is reported as
							// OperationFailed.
							lsStart = Convert.ToDateTime(rowsTaskTable[0]["PLAN_START_DATE"].ToString());
							lsEnd = Convert.ToDateTime(rowsTaskTable[0]["PLAN_START_DATE"].ToString()).AddDays(iDuration);
						}
					}
				}

				for (int i = 0; i < rowsTaskTable.Length; i++)
				{
					// A zero or negative duration, such as a finish before the start, is not
					// written. Convert.ToInt32 rounds halves to even, so 10.5 becomes 10 and 11.5
					// becomes 12.
					if (ldDuration > 0)
					{
						// The duration is converted to a whole number of days, so a fractional
						// span (dates with a time part) is rounded.
						rowsTaskTable[i]["NEW_BUDGETED_DURATION"] = Convert.ToInt32(ldDuration);
					}

					// Skipped when no start was computed, so an existing NEW_PLAN_START_DATE value
					// stays as it was.
					if (lsStart != DateTime.MinValue)
					{
						rowsTaskTable[i]["NEW_PLAN_START_DATE"] = lsStart;
					}

					// Likewise skipped when no finish was computed.
					if (lsEnd != DateTime.MinValue)
					{
						rowsTaskTable[i]["NEW_PLAN_FINISH_DATE"] = lsEnd;
					}
				}

				// Success is returned even when nothing was written, for example when bManualInput
				// is false.
				lenmRetCode = CEnumerator.ReturnCode.Success;
				return lenmRetCode;
			}
			catch (Exception _ex)
			{
				lsMessageParam = new List<string>();
				lsMessageParam.Add(_ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_WorkBreakdown, (int)CEnumerator.MessageNos.WorkBreakdown.OperationFailed, lsMessageParam, (int)CEnumerator.MessageType.Error));
				return lenmRetCode;
			}
			finally
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				lsMessageParam = null;

			}
		}

		#endregion

		#region WBS Schema Creation Methods

		/// <summary>
		/// Function to Get  Summary and Detailed WBS Critiera Input Schema
		/// </summary>
		/// <returns>DataSet with following tables containing required input schema fields <br></br>
		/// INPUT_MAIN - Contains Process Id if multiple process to be operated</br>
		/// INPUT_KEYVALUE - Contains Process ID and Property Key Value
		/// </returns>
		public DataSet GetSchemaWBSCriteria()
		{
			// Builds only column definitions, with no rows, and has no catch block, so any error
			// from AddInputDataColumn propagates to the caller.
			CTools loTools = new CTools(ref moBaton);
			CDiagnostics linstDiag = new CDiagnostics(ref moBaton);
			DataSet ldsWbsOut = new DataSet();
			DataTable ldtEach = null;

			try
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFn);


				// INPUT_MAIN holds one criteria row for each process, property and condition set.
				ldtEach = new DataTable();


				ldtEach.TableName = "INPUT_MAIN";

				// PROCESS_ID is the only column in this table added with an extra trailing flag.
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.WBS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROPERTY_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.OPERATOR.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROPERTY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.STRING, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.CONDITION1.ToString(), CEnumerator.DBManager.DataTypes.STRING, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.CONDITION2.ToString(), CEnumerator.DBManager.DataTypes.STRING, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.CONDITION3.ToString(), CEnumerator.DBManager.DataTypes.STRING, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.SL_NO.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.RANGE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				// The first table is added before the name ldtEach is reused for the second table.
				ldsWbsOut.Tables.Add(ldtEach);

				ldtEach = new DataTable();
				// INPUT_KEYVALUE shares PROCESS_ID and SL_NO with INPUT_MAIN.
				ldtEach.TableName = "INPUT_KEYVALUE";

				// Unlike the other columns, this PROCESS_ID is added without the trailing boolean
				// arguments.
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.INT);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.SL_NO.ToString(), CEnumerator.DBManager.DataTypes.INT, true);
				loTools.AddInputDataColumn(ref ldtEach, CEnumerator.DataColumn.PROPERTY_KEY_VALUE.ToString(), CEnumerator.DBManager.DataTypes.STRING, true);

				ldsWbsOut.Tables.Add(ldtEach);



			}
			finally
			{
				linstDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFn);
				linstDiag = null;
				ldtEach = null;
			}
			// The result holds exactly two empty tables, INPUT_MAIN and INPUT_KEYVALUE.
			return ldsWbsOut;
		}
		#endregion
	}
}
