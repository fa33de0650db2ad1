/*
 * Releases a project order and checks the input for changes to a project's replication servers.
 * ReleaseProject checks that INPUT_MAIN holds a numeric ORDER_ID, then calls
 * ValidateReleaseProject, which first calls ValidateDataReleaseProject. If both succeed, it sets
 * the order's status to Completed with the releasing login and time, and logs the release.
 * GetSchemaManageServerConfiguration builds the empty three-table input that
 * ValidateManageServerConfiguration expects. That method runs
 * ValidateDataManageServerConfiguration and then checks the server ids to be added against the
 * database. The validators and ReleaseProject report problems by adding messages to
 * moBaton.Messages and return Success only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using DataContract = Wrench_DataContract;
using FileMgr = Wrench_FileManager;
using static Wrench_Shared.CEnumerator.Project;

namespace PelvaNix
{
	public partial class CProjects
	{
			/// <summary>
			/// Checks whether the input data is complete in all aspects
			/// </summary>
			/// <param name="oDsInput"></param>
			/// <returns></returns>
			private CEnumerator.ReturnCode ValidateDataReleaseProject(DataSet oDsInput)
			{
				// The Start call here is paired with the End call in finally, which runs even on
				// the early returns below.
				CDiagnostics oDiag = new CDiagnostics(ref moBaton);
				// ret starts as the non-Success value (ReturnCode)(-1) and only becomes Success
				// once the table check passes, so every early return reports failure.
				CEnumerator.ReturnCode ret = (CEnumerator.ReturnCode)(-1);
				string sTableName = string.Empty;
				string sColPKey = string.Empty;
				string sColsMNull = string.Empty;
				List<CMessage> colMsgs = null;
				List<string> lstArgs = null;
				
				try
				{
					oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
					
					if (oDsInput != null)
					{
						colMsgs = new List<CMessage>();
						// A dataset with no tables gets SYSTEM message 36 and returns before any
						// table is checked; finally still runs.
						if (oDsInput.Tables.Count < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 36, null, 1));
							return ret;
						}
						
						CTools oTools = new CTools(ref moBaton);
						
						#region INPUT_MAIN
						
						// INPUT_MAIN must use PROCESS_ID and ORDER_ID both as its key and as
						// non-null columns. Problems are collected in colMsgs and copied to
						// moBaton in finally.
						sTableName = "INPUT_MAIN";
						sColPKey = "PROCESS_ID,ORDER_ID";
						sColsMNull = "PROCESS_ID,ORDER_ID";
						
						if(oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref colMsgs, ref oDsInput, sTableName, sColPKey, sColsMNull))
						{
							ret = CEnumerator.ReturnCode.Success;
						}
						#endregion
					}
					else
					{
						// Null input leaves ret at -1 and adds the project-specific "no input"
						// message.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_RELEASE_BY_PROJECTS_NO_INPUT_PASSED, null, 1));
					}
				}
				catch (Exception ex)
				{
					// The exception text becomes the argument of the generic "unsuccessful"
					// message, so the caller sees a message rather than an exception.
					lstArgs = new List<string>();
					lstArgs.Add(ex.Message);
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_ERR_UNSUCCESSFUL, lstArgs, 1));
				}
				finally
				{
					// Copying here, not in try, keeps the table-check messages even if an
					// exception or early return cut the method short.
					if (colMsgs != null && colMsgs.Count > CEnumerator.BreakPoint.BREAK_POINT_ZERO)
					{
						moBaton.Messages.AddRange(colMsgs);
					}
					oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
					
					oDiag = null;
					colMsgs = null;
					sColPKey = null;
					lstArgs = null;
				}
				
				return ret;
			}
			
			/// <summary>
			/// Checks whether the input data is complete in all aspects & whether releasing project is possible or not
			/// </summary>
			/// <param name="oDsInput"></param>
			/// <returns></returns>
			private CEnumerator.ReturnCode ValidateReleaseProject(DataSet oDsInput)
			{
				CDiagnostics oDiag = new CDiagnostics(ref moBaton);
				CDBManager oDB = null;
				CEnumerator.ReturnCode ret = (CEnumerator.ReturnCode)(-1);

				DataSet oDs = null;
				DataSet OParam = null;
				
				List<string> colMsgs = null;
				List<string> lstArgs = null;
				string StrSql = string.Empty;
				string StrSqlFilter = string.Empty;

				int nOrderID = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
				int nGenoKey = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
				int nRequireLineItems = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
				int nIntRevNo = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
				bool bSuccess = true;


				try
				{
					oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
					// The guard reads ORDER_ID from the first row only. For "42", nOrderID becomes
					// 42; for "abc", the NucleusException is thrown and the catch below turns it
					// into an "unsuccessful" message.
					if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
					{
						throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_REQUEST_IS_NOT_VALID, null, 1)));
					}
					// Any result other than Success from the data check stops the checks here.
					if (ValidateDataReleaseProject(oDsInput) != CEnumerator.ReturnCode.Success)
					{
						return ret;
					}
					lstArgs = new List<string>();
					lstArgs.Add(nOrderID.ToString());
					// Reads the order row through query 001, with the order id as its one
					// argument. Only the five columns used by the checks below are kept.
					StrSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, ProjectSQLConstants.STR_ORDER_SQL_001, lstArgs), "ORDER_ID,PROJECT_ENQUIRY,GENO_KEY,INT_REV_NO, ORDER_STATUS");
					oDs = new DataSet();
					oDB = new CDBManager(ref moBaton);
					oDs = oDB.GetData(StrSql, false);
					// No matching order row means the project cannot be released, and the method
					// stops at once.
					if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_THIS_PROJECT_IS_NOT_AVAILABLE_TO_RELEASE, null, 1));
						return ret;
					}
					// A PROJECT_ENQUIRY value of 1 blocks release with the same message. int.Parse
					// throws on an empty or non-numeric value, and the catch reports it.
					if (int.Parse(oDs.Tables[0].Rows[0][Wrench_Shared.Schema.CMasOrder.PROJECT_ENQUIRY].ToString()) == 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_THIS_PROJECT_IS_NOT_AVAILABLE_TO_RELEASE, null, 1));
						return ret;
					}
					CSecurity oSecurity = new CSecurity(ref moBaton);
					// Any answer other than Allow for RELEASE_BY_PROJECTS on this order, for the
					// current login, counts as a failure.
					if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, nOrderID, CEnumerator.Project.Security.RELEASE_BY_PROJECTS, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
					{
						bSuccess = false; //Don't return the control, as we need to check through rest of the validations and throw all the possible validation messages incuding security
					}
					// If GENO_KEY is not numeric, TryParse sets nGenoKey to 0, and that 0 is then
					// used as the filter.
					int.TryParse(oDs.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.GENO_KEY].ToString(), out nGenoKey);
					OParam = new DataSet();
					// Reads IS_LINE_ITEM_MANDATORY from DP_LEVEL_PROJECT for this GENO_KEY into
					// nRequireLineItems.
					CSQLManager.MakeParm(ref OParam, GenoDP.GENO_KEY, CEnumerator.DBManager.DataTypes.NUMBER, nGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
					oDB.GetFieldValue<int>("DP_LEVEL_PROJECT", DataPlan.SVC_DP_LEVEL_PROJECT.IS_LINE_ITEM_MANDATORY, ref nRequireLineItems, OParam);
					// A negative setting only adds a message; unlike the other checks, it does not
					// clear bSuccess.
					if (nRequireLineItems < 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_CAN_NOT_READ_IS_LINE_ITEM_MANDATORY_SETTING, null, 1));
					}
					// When the setting is 1, the order needs at least one row in ORDER_LINE_ITEMS;
					// a count of zero fails the release.
					if (nRequireLineItems == 1)
					{
						OParam = new DataSet();
						CSQLManager.MakeParm(ref OParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, nOrderID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
						if (oDB.GetRowCount("ORDER_LINE_ITEMS", Schema.SVC_ORDER_LINE_ITEMS.ORDER_ID, OParam) < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_ADD_ATLEAST_ONE_LINE_ITEM, null, 1));
							bSuccess = false;
						}
					}
					// A revision number above zero makes the release need a reopen reason from the
					// previous revision. For example, INT_REV_NO 3 looks up the ORDER_REOPEN row
					// with revision 2. StrSqlFilter is reused to hold that reason.
					int.TryParse(oDs.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.INT_REV_NO].ToString(), out nIntRevNo);
					if (nIntRevNo > 0)
					{
						OParam = new DataSet();
						CSQLManager.MakeParm(ref OParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, (nOrderID).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
						CSQLManager.MakeParm(ref OParam, RevisionProject.INT_REV_NO, CEnumerator.DBManager.DataTypes.NUMBER, (nIntRevNo - 1).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
						oDB.GetFieldValue<string>("ORDER_REOPEN", Schema.SVC_ORDER_REOPEN.REOPEN_REASON, ref StrSqlFilter, OParam);
						if (StrSqlFilter == string.Empty || StrSqlFilter.Length < 1)
						{
							moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_CAN_NOT_READ_REOPEN_REASON_SETTING, null, 1));
							bSuccess = false;
						}
					}
					// Completed or Inactive orders cannot be released. Because ReleaseProject
					// writes Completed, a second release of the same order fails here.
					if (int.Parse(oDs.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.ORDER_STATUS].ToString()) == (int)CEnumerator.ProjectOrderStatus.Completed || int.Parse(oDs.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.ORDER_STATUS].ToString()) == (int)CEnumerator.ProjectOrderStatus.Inactive)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_RELEASE_BY_PROJECTS_THIS_PROJECT_CAN_NOT_REALESE, null, 1));
						bSuccess = false;
					}

					// Every check above runs before this point, so all failure messages are
					// reported together. Success requires that none of them cleared bSuccess.
					if (bSuccess)
					{
						ret = CEnumerator.ReturnCode.Success;
					}
				}
				catch (Exception ex)
				{
					// Exceptions, including the NucleusException from the input guard, end up as
					// one "unsuccessful" message carrying the exception text.
					colMsgs = new List<string>();
					colMsgs.Add(ex.Message);
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_ERR_UNSUCCESSFUL, colMsgs, 1));					
				}
				finally
				{
					oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
					oDiag = null;
					oDB = null;
					OParam = null;
					oDs = null;
					colMsgs = null;
					lstArgs = null;
					StrSql = string.Empty;
					StrSqlFilter = string.Empty;
				}
				return ret;
			}
		/// <summary>
		/// This method is used to do Project Release
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		public CEnumerator.ReturnCode ReleaseProject(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			CTools oTools = null;

			CEnumerator.ReturnCode ret = (CEnumerator.ReturnCode)(-1);
			DataSet oDs = null;
			DataSet ODsTemp = null;
			List<string> colMsgs = null;
			List<string> lstArgs = null;
			string StrSql = string.Empty;
			string StrSqlFilter = string.Empty;
			string StrOrderNo = string.Empty;
			int nOrderID = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
			int nIntRevNo = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				// This repeats the input guard because nOrderID is needed here for the update and
				// the log. Invalid input throws into the catch below.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
				{
					throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_REQUEST_IS_NOT_VALID, null, 1)));
				}
				// Validation has already added its messages, so this path just returns -1.
				if (ValidateReleaseProject(oDsInput) != CEnumerator.ReturnCode.Success)
				{
					return ret;
				}
				oTools = new CTools(ref moBaton);

				#region Releasing the Project
				// Builds the SET values: ORDER_STATUS = Completed, RELEASED_BY = login name, and
				// RELEASED_ON = current date to the second. GetSetStatement turns them into text
				// using the client time zone. Query 1001 then receives that text and the order id.
				oDs = new DataSet();
				CSQLManager.MakeParm(ref oDs, Schema.SVC_ORDER_MASTER.ORDER_STATUS, CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.ProjectOrderStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
				CSQLManager.MakeParm(ref oDs, Schema.SVC_ORDER_MASTER.RELEASED_BY, CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
				CSQLManager.MakeParm(ref oDs, Schema.SVC_ORDER_MASTER.RELEASED_ON, CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.EQUAL);
				StrSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
				lstArgs = new List<string>();
				lstArgs.Add(StrSql);
				lstArgs.Add(nOrderID.ToString());
				StrSql = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, ProjectSQLConstants.STR_ORDER_SQL_1001, lstArgs);
				oDB = new CDBManager(ref moBaton);
				// If the built SQL is empty, no update runs, yet execution still falls through to
				// set Success.
				if (StrSql != null && StrSql.Length > 0)
				{
					// A failed update returns -1 without adding a message here.
					if (oDB.ExecuteSQL(StrSql) == CEnumerator.ReturnCode.Failed)
					{
						return ret;
					}
				}
				// Success is set before logging. An exception in the logging part still adds an
				// "unsuccessful" message, but the method returns Success.
				ret = CEnumerator.ReturnCode.Success;
				#endregion

				#region Log messages for Project Relase
				lstArgs = new List<string>();
				lstArgs.Add(nOrderID.ToString());
				// Re-reads ORDER_NO and INT_REV_NO for the log entry. If no row comes back,
				// StrOrderNo stays empty and nIntRevNo stays -1.
				StrSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, ProjectSQLConstants.STR_ORDER_SQL_001, lstArgs), "ORDER_NO,INT_REV_NO");
				ODsTemp = new DataSet();
				ODsTemp = oDB.GetData(StrSql, false);
				if (ODsTemp != null && ODsTemp.Tables.Count > 0 && ODsTemp.Tables[0].Rows.Count > 0)
				{
					int.TryParse(ODsTemp.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.INT_REV_NO].ToString(), out nIntRevNo);
					StrOrderNo = ODsTemp.Tables[0].Rows[0][Schema.SVC_ORDER_MASTER.ORDER_NO].ToString();
				}
				// For ORDER_NO "P-100", the log text is " Project 'P-100' has been released."
				StrSqlFilter = " Project " + "'" + StrOrderNo + "'" + " has been released.";
				LogOperation(CEnumerator.Project.Operations.RELEASE_BY_PROJECTS, CEnumerator.Objects.PROJECT, nOrderID, nIntRevNo, StrSqlFilter);
				#endregion
			}
			catch (Exception ex)
			{
				colMsgs = new List<string>();
				colMsgs.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_ERR_UNSUCCESSFUL, colMsgs, 1));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oDiag = null;
				oDB = null;
				oTools = null;
				oDs = null;
				ODsTemp = null;
				colMsgs = null;
				lstArgs = null;
				StrSql = string.Empty;
				StrSqlFilter = string.Empty;
			}
			return ret;
		}
		/// <summary>
		/// returns empty schema dataset
		/// </summary>
		/// <returns></returns>
		public DataSet GetSchemaManageServerConfiguration()
		{
			// Unlike the other methods here, this one has no catch, so exceptions from building
			// the tables reach the caller.
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet ret = null;
			DataTable oDt = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				CTools oTools = new CTools(ref moBaton);
				ret = new DataSet();
				oDt = new DataTable();

				// INPUT_MAIN is added first; the primary key set at the end relies on it being
				// Tables[0].
				oDt.TableName = "INPUT_MAIN";

				//Project ID
				oTools.AddInputDataColumn(ref oDt, TrnOrderLine.PROCESS_ID, CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER);
				ret.Tables.Add(oDt);
				oDt = null;

				oDt = new DataTable();

				// The add and remove tables share one layout, PROCESS_ID plus SERVER_ID, both as
				// NUMBER columns.
				oDt.TableName = "ADD_REPLICATION_SERVER";

				oTools.AddInputDataColumn(ref oDt, TrnOrderLine.PROCESS_ID, CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDt, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER);
				
				ret.Tables.Add(oDt);
				oDt = null;
				oDt = new DataTable();

				oDt.TableName = "REMOVE_REPLICATION_SERVER";

				oTools.AddInputDataColumn(ref oDt, TrnOrderLine.PROCESS_ID, CEnumerator.DBManager.DataTypes.NUMBER);
				oTools.AddInputDataColumn(ref oDt, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMBER);

				ret.Tables.Add(oDt);

				// Only INPUT_MAIN gets a primary key, and it is PROCESS_ID alone, even though the
				// validator checks PROCESS_ID,ORDER_ID as the key.
				ret.Tables[0].PrimaryKey = new DataColumn[] { ret.Tables[0].Columns[TrnOrderLine.PROCESS_ID] };

			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oDiag = null;
				oDt = null;
			}
			return ret;
		}

		/// <summary>
		/// Checks whether the input data is complete in all aspects
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateDataManageServerConfiguration(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode ret = (CEnumerator.ReturnCode)(-1);
			string sTableName = string.Empty;
			string sColPKey = string.Empty;
			string sColsMNull = string.Empty;
			List<CMessage> colMsgs = null;
			List<string> lstArgs = null;
			bool bInputMainSuccess = false;
			bool bAddReplicationServerInputSuccess = false;
			bool bRemoveReplicationServerInputSuccess = false;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				if (oDsInput != null)
				{

					colMsgs = new List<CMessage>();
					// All three tables are expected, so fewer than three gets SYSTEM message 36
					// and an immediate return.
					if (oDsInput.Tables.Count < 3)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 36, null, 1));
						return ret;
					}

					CTools oTools = new CTools(ref moBaton);

					#region INPUT_MAIN

					sTableName = "INPUT_MAIN";
					sColPKey = "PROCESS_ID,ORDER_ID";
					sColsMNull = "PROCESS_ID,ORDER_ID";

					// Each table is checked even after an earlier one fails, so all messages reach
					// colMsgs in one pass.
					bInputMainSuccess = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref colMsgs, ref oDsInput, sTableName, sColPKey, sColsMNull);
					#endregion

					#region ADD_REPLICATION_SERVER

					sTableName = "ADD_REPLICATION_SERVER";
					sColPKey = "PROCESS_ID,SERVER_ID";

					// The non-null columns are required only when the table has rows. An empty add
					// or remove table is checked with an empty mandatory list.
					if (oDsInput.Tables.Contains("ADD_REPLICATION_SERVER") && oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count > 0)
					{
						sColsMNull = "PROCESS_ID,SERVER_ID";
					}
					else
					{
						sColsMNull = string.Empty;
					}

					bAddReplicationServerInputSuccess = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref colMsgs, ref oDsInput, sTableName, sColPKey, sColsMNull);

					#endregion

					#region REMOVE_REPLICATION_SERVER

					sTableName = "REMOVE_REPLICATION_SERVER";
					sColPKey = "PROCESS_ID,SERVER_ID";

					if (oDsInput.Tables.Contains("REMOVE_REPLICATION_SERVER") && oDsInput.Tables["REMOVE_REPLICATION_SERVER"].Rows.Count > 0)
					{
						sColsMNull = "PROCESS_ID,SERVER_ID";
					}
					else
					{
						sColsMNull = string.Empty;
					}

					bRemoveReplicationServerInputSuccess = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECT, ref colMsgs, ref oDsInput, sTableName, sColPKey, sColsMNull);

					#endregion

					// The non-short-circuit & only combines results that have already been
					// computed; all three must be true for Success.
					if (bInputMainSuccess & bAddReplicationServerInputSuccess & bRemoveReplicationServerInputSuccess)
					{
						ret = CEnumerator.ReturnCode.Success;
					}
				}
				else
				{
					// Null input here uses the general "request is not valid" message, not the
					// release path's "no input" message.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_REQUEST_IS_NOT_VALID, null, 1));
				}

			}
			catch (Exception ex)
			{
				lstArgs = new List<string>();
				lstArgs.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_ERR_UNSUCCESSFUL, lstArgs, 1));
			}
			finally
			{
				if (colMsgs != null && colMsgs.Count > 0)
				{
					moBaton.Messages.AddRange(colMsgs);
				}
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oDiag = null;
				colMsgs = null;
				sColPKey = null;
				lstArgs = null;
			}

			return ret;
		}

		/// <summary>
		/// Checks whether the servers to be added exist and are not already configured for the project
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateManageServerConfiguration(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			CEnumerator.ReturnCode ret = (CEnumerator.ReturnCode)(-1);
			DataSet oDs = null;
			List<string> colMsgs = null;
			List<string> lstArgs = null;
			List<string> lstStrSql = null;
			List<string> lstParameters = null;
			int nOrderID = CEnumerator.BreakPoint.BREAK_POINT_NEGATIVE_ONE;
			bool bSuccess = true;
			string StrInClause = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
				// The same guard as in the release path, but it also requires at least three
				// tables.
				if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
				{
					throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_REQUEST_IS_NOT_VALID, null, 1)));
				}
				if (ValidateDataManageServerConfiguration(oDsInput) != CEnumerator.ReturnCode.Success)
				{
					return ret;
				}

				lstStrSql = new List<string>();
				lstArgs = new List<string>();
				oDB = new CDBManager(ref moBaton);

				// Only the add table is checked against the database; rows in the remove table get
				// no database checks here.
				if (oDsInput.Tables.Contains("ADD_REPLICATION_SERVER") && oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count > 0)
				{
					// Field<int> throws on a null or non-int SERVER_ID, and the catch below
					// reports it.
					int[] nServerIdList = oDsInput.Tables["ADD_REPLICATION_SERVER"].AsEnumerable().Select(row => row.Field<int>("SERVER_ID")).ToArray();
					// Ids 4, 7, 7 become "4,7,7". That list is the argument to both queries: the
					// server-count query and project query 21, which also gets the order id. Both
					// run in one GetData call, and each query gives back one table.
					StrInClause = string.Join(",", nServerIdList);

					lstParameters = new List<string>();
					lstParameters.Add(StrInClause);
					lstStrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WSCONFIGURATION, TrnWSConfiguration.ConfigListSQL.STR_SQL_ID_EXACT_SERVER_COUNT, lstParameters));

					lstParameters = new List<string>();
					lstParameters.Add(StrInClause);
					lstParameters.Add(nOrderID.ToString());
					lstStrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 21, lstParameters));

					oDs = new DataSet();
					oDs = oDB.GetData(lstStrSql, false);
					// A missing second table, or no row in the first, ends the check with the "no
					// servers found" message.
					if (oDs == null || oDs.Tables.Count < 2 || oDs.Tables[0].Rows.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_MANAGE_SERVER_CONFIGURATION_NO_SERVERS_FOUND_WITH_GIVEN_SERVER_IDS, null, 1));
						return ret;
					}

					// Distinct ids are compared, as strings, with the COUNT from the first table.
					// For 4, 7, 7 the distinct count is 2, so a database count of 1 fails.
					if (!(oDsInput.Tables["ADD_REPLICATION_SERVER"].AsEnumerable().Select(row => row.Field<int>("SERVER_ID")).Distinct().ToArray().Length).ToString().Equals(oDs.Tables[0].Rows[0]["COUNT"].ToString()))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_MANAGE_SERVER_CONFIGURATION_FEW_SERVERS_FOUND_ONLY_WITH_GIVEN_SERVER_IDS, null, 1));
						bSuccess = false;
					}

					// Comparing the distinct count with the row count catches repeated ids: for 4,
					// 7, 7 it compares 2 with 3.
					if (!(oDsInput.Tables["ADD_REPLICATION_SERVER"].AsEnumerable().Select(row => row.Field<int>("SERVER_ID")).Distinct().ToArray().Length).ToString().Equals(oDsInput.Tables["ADD_REPLICATION_SERVER"].Rows.Count.ToString()))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_MANAGE_SERVER_CONFIGURATION_SERVER_ID_SENT_MORE_THAN_ONCE, null, 1));
						bSuccess = false;
					}

					// The second query's COUNT must be exactly "0" as a string. Otherwise this
					// adds the same message constant as the repeated-id check. If that table has
					// no rows, the index throws into the catch.
					if (!oDs.Tables[1].Rows[0]["COUNT"].ToString().Equals("0"))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.ProjectMsgConstants.STR_ERR_MANAGE_SERVER_CONFIGURATION_SERVER_ID_SENT_MORE_THAN_ONCE, null, 1));
						bSuccess = false;
					}
				}

				// When the add table is empty, Success rests only on the data checks above.
				if (bSuccess)
				{
					ret = CEnumerator.ReturnCode.Success;
				}
			}
			catch (Exception ex)
			{
				colMsgs = new List<string>();
				colMsgs.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, CMsgManager.CommonMsgConstants.STR_ERR_UNSUCCESSFUL, colMsgs, 1));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
				oDiag = null;
				oDB = null;
				oDs = null;
				colMsgs = null;
				lstArgs = null;
				lstStrSql = null;
				lstParameters = null;
			}
			return ret;
		}
	}

}
