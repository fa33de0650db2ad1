/*
 * Records reviewers' responses to package documents and completes packages, and builds and
 * validates the input DataSets those steps take. A caller gets an empty schema from a GetSchema
 * method, fills it, and passes it by ref to ManagePackageDocsResponse or CompletePackage. Each of
 * those checks the input, runs validation, and reads the package's current VERSION_NO. It then
 * queues SQL strings in one list and runs them in a single ExecuteSQL call. Follow-up steps
 * (ClosePackage, SendPackageMail, LogOperation) run only after that call succeeds. All methods
 * report through the shared moBaton messages and bracket their work with diagnostics entry and
 * exit calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using System.Web;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CPackage
    {
		/// <summary>
		/// Returns an empty input DataSet with two tables: INPUT_MAIN, which holds the package and
		/// sub id for a process, and INPUT_RESPONSE, which holds the response and comments for each
		/// document. PROCESS_ID is added with both flags false, while the other columns pass true
		/// and false. There is no catch, so an exception thrown while the columns are built reaches
		/// the caller after the finally block logs the exit.
		/// </summary>
		public DataSet GetSchemaManagePackageDocsResponse()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet oDsOutput = new DataSet();
			DataTable oDt = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);

				CTools oCTools = new CTools(ref moBaton);

				oDt = new DataTable();
				oDt.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oCTools.AddInputDataColumn(ref oDt, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
                oCTools.AddInputDataColumn(ref oDt, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
				oDsOutput.Tables.Add(oDt);

				oDt = new DataTable();
				oDt.TableName = "INPUT_RESPONSE";
				oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oCTools.AddInputDataColumn(ref oDt, "IDOC_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
                oCTools.AddInputDataColumn(ref oDt, "RESPONSE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
				oCTools.AddInputDataColumn(ref oDt, "COMMENTS", CEnumerator.DBManager.DataTypes.TEXT, true, false);
				oDsOutput.Tables.Add(oDt);

				// Only INPUT_MAIN gets a key, so INPUT_RESPONSE may hold many rows for one
				// PROCESS_ID. Adding a second INPUT_MAIN row with the same PROCESS_ID throws a
				// ConstraintException from the DataTable.
				oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				// Runs on every exit, including when an exception passes through, so each entry
				// diagnosis at the start is paired with an exit.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				oDt = null;
			}

			return oDsOutput;
		}

		/// <summary>
		/// Checks that the DataSet is present and has tables, then validates INPUT_MAIN and
		/// INPUT_RESPONSE against their required fields and key lists. It returns FAILURE if either
		/// table fails or an exception occurs. Validation messages are gathered in a local list and
		/// copied to moBaton only in the finally block.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataManagePackageDocsResponse(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SUCCESS;
			string sTableName = string.Empty;
			string sInputFieldList = string.Empty;
			string sInputPrimaryKeyList = string.Empty;
			List<CMessage> oMsgRetVal = null;
			List<string> sMessageParam = null;
			bool bWorkFlowInputValidation = true;
			bool bResponseWorkFlowValidation = true;
			
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);

				//Check if the input dataset is null
				if (oDsInput == null)
				{
					// The throw is caught below, so the caller sees Package message 1 carrying
					// this exception's message text, and the method returns FAILURE.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 2));
				}

				//check if the input dataset has tables
				if (oDsInput.Tables.Count < 1)
				{
					// This only checks that at least one table exists. Whether INPUT_MAIN and
					// INPUT_RESPONSE are both present is left to ValidateInputDataTable.
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Validation, 36));
				}

				oMsgRetVal = new List<CMessage>();
				CTools oCTools = new CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                sInputFieldList = "PROCESS_ID, PACKAGE_ID, PACKAGE_SUB_ID";
                // The key list for INPUT_MAIN names all three fields, although the schema's
                // PrimaryKey holds PROCESS_ID alone.
                sInputPrimaryKeyList = "PROCESS_ID, PACKAGE_ID, PACKAGE_SUB_ID";
                bWorkFlowInputValidation = oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_COMMON__Package, ref oMsgRetVal,
					ref oDsInput, sTableName, sInputFieldList, sInputPrimaryKeyList);

				sTableName = "INPUT_RESPONSE";
				sInputFieldList = "PROCESS_ID, IDOC_ID, RESPONSE, COMMENTS";
				sInputPrimaryKeyList = "PROCESS_ID, IDOC_ID";
				// The second table is validated even when the first one failed, so messages are
				// collected for both before the results are combined.
				bResponseWorkFlowValidation = oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_COMMON__Package, ref oMsgRetVal,
					ref oDsInput, sTableName, sInputFieldList, sInputPrimaryKeyList);

				
				if (!bWorkFlowInputValidation || !bResponseWorkFlowValidation)
				{
					eReturnCode = CEnumerator.ReturnCode.FAILURE;
				}
			}
			catch (Exception e)
			{
				eReturnCode = CEnumerator.ReturnCode.FAILURE;
				sMessageParam = new List<string>();
				sMessageParam.Add(e.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
						1, sMessageParam));

			}
			finally
			{
				// The messages are copied even after an exception, so any gathered before the
				// throw still reach the baton.
				if (oMsgRetVal != null && oMsgRetVal.Count > 0)
				{
					moBaton.Messages.AddRange(oMsgRetVal);
				}

				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				sTableName = null;
				sInputFieldList = null;
				sInputPrimaryKeyList = null;
				oMsgRetVal = null;
				sMessageParam = null;
			}
			return eReturnCode;
		}

		public CEnumerator.ReturnCode ManagePackageDocsResponse(ref DataSet oDsInput)
		{
			// Starts as FAILURE, so every early return reports failure. SUCCESS is set only at the
			// end of the try block.
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oCDBManager = null;
			List<string> oMessageParam = null;
			List<string> sSqlValues = null;
			List<string> sSQLList = null;
			string sFieldParam = string.Empty;
			int iPackageId = -1;
			int iCurrentStage = -1;
			int iResponse = -1;
			string sMailToBeSent = "";
			DataSet oDsFieldInfo = null;
            DataSet oDsPackageDocs = null;
            bool bAddCommitResponse = false;
            bool bCompleteResponse = false;
            try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);
				// At least two tables and one INPUT_MAIN row are required. Only INPUT_MAIN row 0
				// is ever read, for PACKAGE_ID and PACKAGE_SUB_ID. For example, a DataSet holding
				// only INPUT_MAIN fails here with Package message 2.
				if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
							2));
					return eReturnCode;
				}

				if (ValidateManagePackageDocsResponse(oDsInput) == CEnumerator.ReturnCode.FAILURE)
				{
					return eReturnCode;
				}

				// If PACKAGE_ID does not parse, TryParse sets iPackageId to 0, and every later
				// query runs for package 0.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out iPackageId);

				oDsFieldInfo = new DataSet();
				oCDBManager = new CDBManager(ref moBaton);
                
				sSQLList = new List<string>();
				CSQLManager.MakeParm(ref oDsFieldInfo, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.INT, iPackageId.ToString());
				// Reads VERSION_NO from PACKAGE_HDR for this PACKAGE_ID into iCurrentStage. That
				// value is the stage used in every queued statement. If the read fails, message 69
				// is added before anything is queued.
				if (oCDBManager.GetFieldValue<int>("PACKAGE_HDR", "VERSION_NO", ref iCurrentStage, oDsFieldInfo) !=
						CEnumerator.ReturnCode.SUCCESS)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
							69));
					return eReturnCode;
				}
				
                // Each INPUT_RESPONSE row can queue up to two statements. oDsFieldInfo is
                // recreated per row, so each SET clause holds only that row's fields.
                for (int i = 0; i < oDsInput.Tables["INPUT_RESPONSE"].Rows.Count; i++)
				{
					oDsFieldInfo = new DataSet();

					// A non-null RESPONSE first queues statement 1013 for the package, stage and
					// document, and then adds RESPONSE to the SET fields. A DBNull IDOC_ID makes
					// Convert.ToInt32 throw InvalidCastException, and the catch turns that into
					// FAILURE.
					if (oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["RESPONSE"] != DBNull.Value)
					{
						sSqlValues = new List<string>();
						sSqlValues.Add(iPackageId.ToString());
						sSqlValues.Add(iCurrentStage.ToString());
						sSqlValues.Add(Convert.ToInt32(oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["IDOC_ID"]).ToString());
						sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1013, sSqlValues));
						CSQLManager.MakeParm(ref oDsFieldInfo, "RESPONSE", CEnumerator.DBManager.DataTypes.INT,
								oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["RESPONSE"].ToString());
					}

					if (oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["COMMENTS"] != DBNull.Value)
					{
						CSQLManager.MakeParm(ref oDsFieldInfo, "COMMENTS", CEnumerator.DBManager.DataTypes.TEXT,
								oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["COMMENTS"].ToString());
					}

					// Statement 1006 is queued only when RESPONSE or COMMENTS was set. A row with
					// both null adds nothing. The values go in this order: SET clause, package,
					// stage, INPUT_MAIN row 0 PACKAGE_SUB_ID, then IDOC_ID.
					if (oDsFieldInfo != null && oDsFieldInfo.Tables.Count > 0 && oDsFieldInfo.Tables[0].Rows.Count > 0)
					{
						sSqlValues = new List<string>();
						sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));

						sSqlValues.Add(iPackageId.ToString());
						sSqlValues.Add(iCurrentStage.ToString());
						sSqlValues.Add(Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_SUB_ID"]).ToString());
                        sSqlValues.Add(Convert.ToInt32(oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["IDOC_ID"]).ToString());
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1006, sSqlValues));

                        // When only COMMENTS was given, RESPONSE is DBNull, its ToString is empty,
                        // and TryParse sets iResponse to 0. Each row overwrites iResponse, so no
                        // earlier row's value carries over.
                        int.TryParse(oDsInput.Tables["INPUT_RESPONSE"].Rows[i]["RESPONSE"].ToString(), out iResponse);
                        if (iResponse == (int)CEnumerator.PackageResponse.RequestRevision)
                        {
                            bAddCommitResponse = true;
                        }
                        // Both flags only ever turn on. A single matching row among many sets them
                        // for the whole call, and they decide the revision block and the
                        // ClosePackage call below.
                        bCompleteResponse |= iResponse == (int)CEnumerator.Package.DocResponse.COMPLETE;
                    }
				}

				// A request for revision queues a move to the next version after the per-document
				// updates. For example, with iCurrentStage 3 the status becomes Ongoing and
				// VERSION_NO becomes 4 through statements 1002 and 1008. Users are then copied,
				// and statements 3002, 3003, 1003, 1009 and 1010 are queued in this order.
				if (bAddCommitResponse)
				{
                    sSqlValues = new List<string>();
                    sSqlValues.Add(iPackageId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 3002, sSqlValues));

                    oDsFieldInfo = new DataSet();
                    CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT,
							((int)CEnumerator.Package.Statuses.Ongoing).ToString());

					CSQLManager.MakeParm(ref oDsFieldInfo, "VERSION_NO", CEnumerator.DBManager.DataTypes.INT,
							(iCurrentStage + 1).ToString());
                    sSqlValues = new List<string>();
                    sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));

                    sSqlValues.Add(iPackageId.ToString());
					sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1002, sSqlValues));

					
					sSqlValues = new List<string>();
                    sSqlValues.Add(iPackageId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 3003, sSqlValues));

                    oDsFieldInfo = new DataSet();
                    CSQLManager.MakeParm(ref oDsFieldInfo, "VERSION_NO", CEnumerator.DBManager.DataTypes.INT,
                            (iCurrentStage + 1).ToString());
                    sSqlValues = new List<string>();
                    sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));

                    sSqlValues.Add(iPackageId.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1008, sSqlValues));


                    sSqlValues = new List<string>();
                    oDsPackageDocs = new DataSet();
                    sSqlValues.Add(iPackageId.ToString());
                    sSqlValues.Add(iCurrentStage.ToString());
                    sSqlValues.Add(((int)CEnumerator.Package.Operations.AdminRecipient).ToString() + "," +
                            ((int)CEnumerator.Package.Operations.TopLevelApprover).ToString() + "," +
                            ((int)CEnumerator.Package.Operations.SecondLevelApprover).ToString());
					// This user query runs at once through GetData rather than being queued. It
					// therefore reads the current stage's admin-recipient and approver rows before
					// any queued update has run.
					sFieldParam = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
							28, sSqlValues), "LOGIN_NAME,TYPE,PACKAGE_SUB_ID");
					oDsPackageDocs = oCDBManager.GetData(sFieldParam, false);

					// Queues one 3004 statement per user, carrying the new version, package,
					// current stage, login, type and a sub id. GetNextPackageSubId is called once
					// per row while the list is still being built, before any queued statement
					// runs. If GetData returned no table, indexing Tables[0] throws and the method
					// returns FAILURE.
					for (int iperIndex = 0; iperIndex < oDsPackageDocs.Tables[0].Rows.Count; iperIndex++)
					{
                        sSqlValues = new List<string>();
						sSqlValues.Add((iCurrentStage + 1).ToString());
						sSqlValues.Add(iPackageId.ToString());
						sSqlValues.Add(iCurrentStage.ToString());
                        sSqlValues.Add(oDsPackageDocs.Tables[0].Rows[iperIndex]["LOGIN_NAME"].ToString());
                        sSqlValues.Add(oDsPackageDocs.Tables[0].Rows[iperIndex]["TYPE"].ToString());
                        sSqlValues.Add(GetNextPackageSubId(iPackageId, 1).ToString());
						sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
								3004, sSqlValues));
					}

					oDsFieldInfo = new DataSet();
					// Sets STATUS New on the admin-recipient rows of the new version. For example,
					// with stage 3 the version filter is 4.
					CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT,
							((int)CEnumerator.Package.Statuses.New).ToString());
                    sSqlValues = new List<string>();
                    sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));

                    sSqlValues.Add(iPackageId.ToString());
					sSqlValues.Add((iCurrentStage + 1).ToString());
					sSqlValues.Add(((int)CEnumerator.Package.Operations.AdminRecipient).ToString());
					sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1003, sSqlValues));

                    // Statements 1009 and 1010 both take only the package and the current stage.
                    sSqlValues = new List<string>();
                    sSqlValues.Add(iPackageId.ToString());
                    sSqlValues.Add(iCurrentStage.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1009, sSqlValues));

                    sSqlValues = new List<string>();
                    sSqlValues.Add(iPackageId.ToString());
                    sSqlValues.Add(iCurrentStage.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1010, sSqlValues));
                }

                // All queued statements run in one ExecuteSQL call. An empty list, meaning no
                // response or comment values and no revision, skips the database call. If
                // execution fails, ClosePackage and the mail are not attempted.
                if (sSQLList.Count > 0)
                {
                    if (oCDBManager.ExecuteSQL(sSQLList) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return eReturnCode;
                    }
                }
                // ClosePackage runs only after a COMPLETE response. It gets the current, not the
                // incremented, stage and the sub id as text. Its failure returns FAILURE even
                // though the SQL list has already run.
                if (bCompleteResponse && ClosePackage(oCDBManager, iPackageId, iCurrentStage,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_SUB_ID"].ToString()) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }
                if (bAddCommitResponse)
                {
                    // A mail failure lowers the result to PARTIAL_SUCCESS instead of FAILURE,
                    // because the database changes are already made.
                    if (SendPackageMail(iPackageId, CEnumerator.Package.Operations.RequestRevision, ref sMailToBeSent) ==
                        CEnumerator.ReturnCode.FAILURE)
                    {
                        eReturnCode = CEnumerator.ReturnCode.PARTIAL_SUCCESS;
                    }
                }

                // The MAIL_IDS column is added to the caller's INPUT_MAIN on every path that gets
                // this far, even when no mail was sent. The value stays DBNull unless ids were
                // returned, for example "15,16".
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS", typeof(string));
                }
                if (sMailToBeSent.Length > 0)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = sMailToBeSent;
                }

                // This keeps a PARTIAL_SUCCESS from the mail step. Any other state that reaches
                // here becomes SUCCESS.
                if (eReturnCode != CEnumerator.ReturnCode.PARTIAL_SUCCESS)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
			catch (Exception exc)
			{
				// Any exception, including one from Convert.ToInt32 or a missing table, gives
				// FAILURE and Package message 1 carrying the exception text.
				eReturnCode = CEnumerator.ReturnCode.FAILURE;
				oMessageParam = new List<string>();
				oMessageParam.Add(exc.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
						1, oMessageParam));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				oMessageParam = null;
				oCDBManager = null;
				sSqlValues = null;
				oDsFieldInfo = null;
				sSQLList = null;
                oDsPackageDocs = null;
			}

			return eReturnCode;
		}
		
		/// <summary>
		/// Returns an empty input DataSet with INPUT_MAIN alone, holding PROCESS_ID and PACKAGE_ID,
		/// keyed on PROCESS_ID so a process id can appear only once.
		/// </summary>
		public DataSet GetSchemaCompletePackage()
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			DataSet oDsOutput = new DataSet();
			DataTable oDt = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);

				CTools oCTools = new CTools(ref moBaton);

				oDt = new DataTable();
				oDt.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
				oCTools.AddInputDataColumn(ref oDt, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.INT, true, false);
				oDsOutput.Tables.Add(oDt);

				oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				oDt = null;
			}

			return oDsOutput;
		}

		/// <summary>
		/// Checks that the DataSet is present and has tables, then validates INPUT_MAIN with
		/// PROCESS_ID and PACKAGE_ID as both required fields and key list. Messages gathered during
		/// validation are copied to moBaton in the finally block, even after an exception.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataCompletePackage(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SUCCESS;
			string sTableName = string.Empty;
			string sInputFieldList = string.Empty;
			string sInputPrimaryKeyList = string.Empty;
			List<CMessage> oMsgRetVal = null;
			List<string> sMessageParam = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);

				//Check if the input dataset is null
				if (oDsInput == null)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 2));
				}

				//check if the input dataset has tables
				if (oDsInput.Tables.Count < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Validation, 36));
				}

				oMsgRetVal = new List<CMessage>();
				CTools oCTools = new CTools(ref moBaton);

				sTableName = "INPUT_MAIN";
				sInputFieldList = "PROCESS_ID, PACKAGE_ID";
				sInputPrimaryKeyList = "PROCESS_ID, PACKAGE_ID";
				if (!oCTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_COMMON__Package, ref oMsgRetVal,
						ref oDsInput, sTableName, sInputFieldList, sInputPrimaryKeyList))
				{
					eReturnCode = CEnumerator.ReturnCode.FAILURE;
				}
			}
			catch (Exception e)
			{
				eReturnCode = CEnumerator.ReturnCode.FAILURE;
				sMessageParam = new List<string>();
				sMessageParam.Add(e.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
						1, sMessageParam));
			}
			finally
			{
				if (oMsgRetVal != null && oMsgRetVal.Count > 0)
				{
					moBaton.Messages.AddRange(oMsgRetVal);
				}

				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				sTableName = null;
				sInputFieldList = null;
				sInputPrimaryKeyList = null;
				oMsgRetVal = null;
				sMessageParam = null;
			}
			return eReturnCode;
		}
        
        /// <summary>
        /// Moves a package to its closed state through three queued updates run together, then logs
        /// the close. A log failure gives PARTIAL_SUCCESS, because the updates are already made.
        /// </summary>
        public CEnumerator.ReturnCode CompletePackage(ref DataSet oDsInput)
		{
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oCDBManager = null;
			CTools oCTools = null;
			List<string> oMessageParam = null;
			List<string> sSQLList = null;
			List<string> sSqlValues = null;
			List<string> sSQL = null;
			string sCommentsSuccessString = string.Empty;
			int iPackageId = -1;
			int iCurrentStage = -1;
			string sPackageNumber = string.Empty;
			DataSet oDsFieldInfo = null;
			DataSet oRs = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods);
				// Unlike the response path, one table is enough here, but it must be INPUT_MAIN
				// with at least one row. Only row 0 is read.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
					oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
							2));
					return eReturnCode;
				}

				if (ValidateCompletePackage(oDsInput) == CEnumerator.ReturnCode.FAILURE)
				{
					return eReturnCode;
				}

				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out iPackageId);

				oDsFieldInfo = new DataSet();
				oCDBManager = new CDBManager(ref moBaton);
				sSqlValues = new List<string>();
				sSQLList = new List<string>();
				sSQL = new List<string>();
				oRs = new DataSet();
				sSqlValues.Add(iPackageId.ToString());
				// Query 4 is limited to VERSION_NO and PACKAGE_NUMBER and runs at once. The
				// version feeds the queued updates and the number feeds the log text.
				sSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
						4, sSqlValues), "VERSION_NO, PACKAGE_NUMBER"));
				oRs = oCDBManager.GetData(sSQL);

				// A missing package row adds message 69 and returns FAILURE before any update is
				// queued.
				if (oRs == null || oRs.Tables.Count <= 0 || oRs.Tables[0].Rows.Count <= 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
							69));
					return eReturnCode;
				}

				// An unparseable VERSION_NO leaves iCurrentStage at 0, and the updates below then
				// target stage 0.
				int.TryParse(oRs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iCurrentStage);
				sPackageNumber = oRs.Tables[0].Rows[0]["PACKAGE_NUMBER"].ToString();
                
				sSQLList = new List<string>();
				oCTools = new CTools(ref moBaton);

				oDsFieldInfo = new DataSet();
				sSqlValues = new List<string>();
				// Statement 1015 sets STATUS Completed and COMPLETED_ON for this package, stage,
				// the literal 0 and the current login. Statement 1014 sets Published with the same
				// values except the login.
				CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT,
						((int)CEnumerator.Package.Statuses.Completed).ToString());
				CSQLManager.MakeParm(ref oDsFieldInfo, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
						oCTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true), CEnumerator.DBManager.DBOperators.Equals);
				sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));
				sSqlValues.Add(iPackageId.ToString());
				sSqlValues.Add(iCurrentStage.ToString());
				sSqlValues.Add(0.ToString());
				sSqlValues.Add(moBaton.msLoginName);
				sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1015, sSqlValues));

				oCTools = new CTools(ref moBaton);

				oDsFieldInfo = new DataSet();
				sSqlValues = new List<string>();
				CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT,
						((int)CEnumerator.Package.Statuses.Published).ToString());
				CSQLManager.MakeParm(ref oDsFieldInfo, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
						oCTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true), CEnumerator.DBManager.DBOperators.Equals);
				sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));
				sSqlValues.Add(iPackageId.ToString());
				sSqlValues.Add(iCurrentStage.ToString());
				sSqlValues.Add(0.ToString());
				sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1014, sSqlValues));

				oDsFieldInfo = new DataSet();
				oCTools = new CTools(ref moBaton);
				// The last update uses statement 1002, the same one the revision path uses with
				// only a package id. Here it sets STATUS Closed, the completed and last-edited
				// fields and TRANS_ID.
				CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT,
						((int)CEnumerator.Package.Statuses.Closed).ToString());
				CSQLManager.MakeParm(ref oDsFieldInfo, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.TEXT,
						moBaton.msLoginName);
				CSQLManager.MakeParm(ref oDsFieldInfo, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
						oCTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true), CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref oDsFieldInfo, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.TEXT,
						moBaton.msLoginName);
				CSQLManager.MakeParm(ref oDsFieldInfo, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
						oCTools.GetDate(CEnumerator.TimeAccuracy.DateTime, true), CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref oDsFieldInfo, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT,
					oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString());
				sSqlValues = new List<string>();
				sSqlValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo));
				sSqlValues.Add(iPackageId.ToString());
				sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1002,
						sSqlValues));
				
				// The three updates run as one list. On failure the method returns FAILURE and
				// LogOperation is never called.
				if (oCDBManager.ExecuteSQL(sSQLList) != CEnumerator.ReturnCode.SUCCESS)
				{
					return eReturnCode;
				}

				// For example, a package number "PK-7" gives " Package 'PK-7' has been completed."
				// The text keeps its leading space.
				sCommentsSuccessString = " Package '" + sPackageNumber + "' has been completed.";
				if (LogOperation(CEnumerator.Package.Operations.Close, iPackageId, iCurrentStage, sCommentsSuccessString) ==
						CEnumerator.ReturnCode.FAILURE)
				{
					eReturnCode = CEnumerator.ReturnCode.PARTIAL_SUCCESS;
				}
				else
				{
					eReturnCode = CEnumerator.ReturnCode.SUCCESS;
				}
            }
			catch (Exception exc)
			{
				eReturnCode = CEnumerator.ReturnCode.FAILURE;
				oMessageParam = new List<string>();
				oMessageParam.Add(exc.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_COMMON__Package,
						1, oMessageParam));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Methods | CEnumerator.DiagnosisTrigger.Out);
				oDiag = null;
				oMessageParam = null;
				sSQLList = null;
				oCDBManager = null;
				sSqlValues = null;
				oDsFieldInfo = null;
				oRs = null;
				sSQL = null;
				oCTools = null;
            }

			return eReturnCode;
		}
	}
}
