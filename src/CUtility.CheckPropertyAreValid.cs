/*
 * Reads and writes UI customization data through numbered SQL templates from Wrench_SQLBank, run
 * by Wrench_Utilities.CDBManager. It loads a view by id, the default view, or the list of views
 * for a category and interface; it removes order links from a view; and it looks up user and team
 * property IDs. The public methods other than GetSchemaPropertyAreValid return a ReturnCode that
 * starts as Failed and becomes Successful only at the end of the normal path. They report problems
 * as message-bank entries on moBaton.Messages instead of throwing, while GetSchemaPropertyAreValid
 * has no catch. Each method logs MethodEntry first and MethodExit in its finally, so early returns
 * are logged too. GetSchemaPropertyAreValid builds the input shape that
 * ValidateDataPropertyAreValid checks and CheckPropertyAreValid consumes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
	public partial class CUtility
	{
		/// <summary>De-link orders from a custom UI view</summary>
		/// <param name="oDsInput">De-link request</param>
		public Wrench_Shared.CEnumerator.ReturnCode CustomUIViewOrderDeLink(DataSet oDsInput)
		{
			// Builds one template 2041 statement per INPUT_ORDER_DTL row and runs them all in a
			// single ExecuteSQL call. GENO_KEY and CUST_UI_VIEW_ID always come from the first
			// INPUT_MAIN row, so later main rows are ignored. For example, a main row with
			// GENO_KEY 7 and view 12 plus three order rows yields three statements with parameters
			// (7, 12, orderId).
			List<string> oList = null;
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

			// CDiagnostics, CDBManager and CTools all receive moBaton by ref, so they share the
			// same moBaton as this class.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

			Wrench_Utilities.CDBManager oDBManager = null;
			List<string> oArrSQL = null;

			List<string> oSQLParms = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				#region Process Input dataset

				// Check parameters
				if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					// Message 2 marks missing or malformed input: the dataset needs at least two
					// tables, and one must be INPUT_MAIN with at least one row.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				// Validate input data before process further.
				if (ValidateCustomUIViewOrderDeLink(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
					return eReturnCode;

				oArrSQL = new List<string>();
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				// When INPUT_ORDER_DTL is missing or empty, oArrSQL stays empty, nothing is
				// executed, and the method returns Failed without adding a message.
				if (oDsInput.Tables.Contains("INPUT_ORDER_DTL") && oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count > 0)
				{
					for(int i = 0; i < oDsInput.Tables["INPUT_ORDER_DTL"].Rows.Count; i++)
					{
						// A fresh list is built for each row, with values added as GENO_KEY, view
						// id, then ORDER_ID, the order in which they are handed to template 2041.
						oSQLParms = new List<string>();
						oSQLParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
						oSQLParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString());
						oSQLParms.Add(oDsInput.Tables["INPUT_ORDER_DTL"].Rows[i]["ORDER_ID"].ToString());
						oArrSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2041, oSQLParms));
					}
				}
				if (oArrSQL.Count > 0)
				{
					// Only a Successful result from ExecuteSQL changes the return code; any other
					// result leaves Failed with no message added here.
					if (oDBManager.ExecuteSQL(oArrSQL) == Wrench_Shared.CEnumerator.ReturnCode.Successful)
					{
						eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
					}
				}

				#endregion
			}
			catch (Exception oErr)
			{
				// An exception becomes message 1 carrying the exception text, and the method
				// returns Failed because eReturnCode is not changed in this path.
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				// Runs on every exit path, including the early returns, so MethodEntry is always
				// paired with MethodExit.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oList = null;
			
				oDBManager = null;
				oArrSQL = null;

				oSQLParms = null;
			}

			return eReturnCode;
		}

		/// <summary>
		/// Return the Schema of input data table to INPUT_MAIN 
		/// </summary>
		public DataSet GetSchemaPropertyAreValid()
		{
			// Returns an empty two-table dataset whose table and column names match what
			// ValidateDataPropertyAreValid checks, so a caller can fill it and pass it to
			// CheckPropertyAreValid. There is no catch, so a failure in CTools reaches the caller
			// after MethodExit is logged.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

			DataSet odsResult = null;
			DataTable odt = null;
			
			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);

				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				odt = new DataTable();
				odsResult = new DataSet();

				odt.TableName = "INPUT_MAIN";
				oTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
				oTools.AddInputDataColumn(ref odt, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
				odsResult.Tables.Add(odt);

				odt = new DataTable();
				// INPUT_PROPERTY_DTL holds one row per property to look up; CheckPropertyAreValid
				// compares PROPERTY_TYPE against PropertyType.User and PropertyType.Team.
				odt.TableName = "INPUT_PROPERTY_DTL";
				oTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
				oTools.AddInputDataColumn(ref odt, "PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
				oTools.AddInputDataColumn(ref odt, "PROPERTY_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
				odsResult.Tables.Add(odt);

				// PROCESS_ID is the primary key of INPUT_MAIN, so adding a second main row with
				// the same PROCESS_ID raises a ConstraintException. INPUT_PROPERTY_DTL gets no key
				// here.
				odsResult.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsResult.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				odt = null;
			}

			return odsResult;
		}

		/// <summary>
		/// Validate the input data for CheckPropertyAreValid.
		/// </summary>
		/// <param name="oDsInput">The dataset</param>
		/// <returns></returns> 
		private Wrench_Shared.CEnumerator.ReturnCode ValidateDataPropertyAreValid(DataSet oDsInput)
		{
			// Checks both input tables through CTools.ValidateInputDataTable, passing for each its
			// required columns and the columns treated as a unique key. Succeeds only when both
			// checks pass.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
			string sTableName = string.Empty;
			string sColumnDefinition = string.Empty;
			string sUniqueKeyDefinition = string.Empty;
			List<Wrench_Shared.CMessage> oMessages = null;
			List<string> oList = null;

			bool bViewInfo = false;
			bool bPropertyDtl = false;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				if (oDsInput != null)
				{
					// Messages from CTools are gathered here and copied to moBaton.Messages in
					// finally, so they reach the caller whether validation passes, fails or
					// throws.
					oMessages = new List<Wrench_Shared.CMessage>();
					if(oDsInput.Tables.Count < 1)
					{
						// Message 36 is used when the dataset exists but holds no tables.
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 36), "", -1, -1);
						return eReturnCode;
					}

					Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
					sTableName = "INPUT_MAIN";
					sColumnDefinition = "PROCESS_ID,GENO_KEY";
					sUniqueKeyDefinition = "PROCESS_ID,GENO_KEY";
					bViewInfo = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, ref oMessages, ref oDsInput, sTableName, sColumnDefinition, sUniqueKeyDefinition);
					sTableName = "INPUT_PROPERTY_DTL";
					sColumnDefinition = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
					sUniqueKeyDefinition = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
					// INPUT_PROPERTY_DTL is validated even when INPUT_MAIN failed, so one call
					// collects the messages for both tables.
					bPropertyDtl = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, ref oMessages, ref oDsInput, sTableName, sColumnDefinition, sUniqueKeyDefinition);

					
					if (bViewInfo && bPropertyDtl)
					{
						eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
					}
				}
				else
				{
					// A null dataset is reported with message 2, the same message the public
					// methods use for malformed input.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
				}
			}
			catch (Exception oErr)
			{
				// After this catch, the finally still flushes any messages CTools had already
				// gathered; message 1 with the exception text is added here, before the flush.
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				if (oMessages != null && oMessages.Count > 0)
				{
					moBaton.Messages.AddRange(oMessages);
				}
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oList = null;
				oMessages = null;
				oDiagnostics = null;
			} //[O]End of try/catch/finally

			return eReturnCode;
		}

		/// <summary>Check Property e.g. User, Team, JobClass, Security Group, etc. are existing or not </summary>
		/// <param name="oDsInput">The dataset</param>
		/// <returns>Success/fail code on the method</returns>
		public Wrench_Shared.CEnumerator.ReturnCode CheckPropertyAreValid(DataSet oDsInput)
		{
			// Looks up the user and team properties listed in INPUT_PROPERTY_DTL, with one query
			// per property type. The matches go into a new CUSTOM_PROPERTY_DTL table added to
			// oDsInput itself, so the caller's dataset is changed. Property types other than User
			// and Team are not queried.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
			List<string> oList = null;
			bool fExecutionResult = true;
			DataTable odtRtn = null;

			// The -1 lasts only until TryParse runs, which sets it to 0 when GENO_KEY does not
			// parse, e.g. an empty value gives 0.
			int iGenoKey = -1;

			string sUserID = string.Empty;
			string sTeamID = string.Empty;

			List<string> oSQLTags = null;
			List<string> oSQLparms = null;
			DataSet odtMultiple = null;
			DataTable odt = null;
			int iIndex = 0;
			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);

				Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				#region Validate empty data

				// Check parameters
				if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				#endregion

				#region Validate input table and columns

				// Validate Datastruture
				if (ValidateDataPropertyAreValid(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
					return eReturnCode;

				#endregion

				#region Execute the DB

				// Declare the objects
				Wrench_Utilities.CDBManager oDataManager = new Wrench_Utilities.CDBManager(ref moBaton);

				// System vriables and db parameters
				Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

				// Build list of SQL tags
				oSQLTags = new List<string>();

				// Field<Int32> needs PROPERTY_TYPE and PROPERTY_ID to be non-null integers; a null
				// or a value of another type throws, and the catch turns that into message 1.
				Int32[] userPropertyIDs = oDsInput.Tables["INPUT_PROPERTY_DTL"].AsEnumerable()
						.Where(row => row.Field<Int32>("PROPERTY_TYPE") == Convert.ToInt32(Wrench_Shared.CEnumerator.Utilities.PropertyType.User))
						.Select(row => row.Field<Int32>("PROPERTY_ID")).ToArray();

				// Joins the IDs into a comma list: user rows with PROPERTY_ID 5 and 9 give "5,9".
				// No user rows give an empty string, and then no user query is built.
				sUserID = String.Join(",", userPropertyIDs);
				if (sUserID.Length > 0)
				{
					// User property
					oSQLparms = new List<string>();
					oSQLparms.Add(iGenoKey.ToString());
					oSQLparms.Add(sUserID);
					oSQLparms.Add(Convert.ToInt32(Wrench_Shared.CEnumerator.Utilities.PropertyType.User).ToString());
					// Template 160 takes GENO_KEY, the ID list and the property type, so the same
					// template serves users and teams, told apart by the type value.
					oSQLTags.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 160, oSQLparms));
					iIndex++;
				}
					
				Int32[] teamPropertyIDs = oDsInput.Tables["INPUT_PROPERTY_DTL"].AsEnumerable()
					.Where(row => row.Field<Int32>("PROPERTY_TYPE") == Convert.ToInt32(Wrench_Shared.CEnumerator.Utilities.PropertyType.Team))
					.Select(row => row.Field<Int32>("PROPERTY_ID")).ToArray();

				sTeamID = String.Join(",", teamPropertyIDs);
				if (sTeamID.Length > 0)
				{
					// Team Property
					oSQLparms = new List<string>();
					oSQLparms.Add(iGenoKey.ToString());
					oSQLparms.Add(sTeamID);
					oSQLparms.Add(Convert.ToInt32(Wrench_Shared.CEnumerator.Utilities.PropertyType.Team).ToString());
					oSQLTags.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 160, oSQLparms));
					odtMultiple = new DataSet();
					iIndex++;
				}

				// GetData runs every query in oSQLTags. If both ID lists are empty, oSQLTags is
				// empty; when GetData then returns null or no tables, no CUSTOM_PROPERTY_DTL table
				// is added and the method still returns Successful.
				odtMultiple = oDataManager.GetData(oSQLTags, false);

				// Add result
				if (odtMultiple != null && odtMultiple.Tables.Count > 0)
				{
					// iIndex restarts at 0 and advances once per query that was added, in the same
					// order, so with only team IDs the team result is read from table 0.
					iIndex = 0;

					// Clone structure
					odt = odtMultiple.Tables[iIndex].Clone();
					odt.TableName = "CUSTOM_PROPERTY_DTL";
					oDsInput.Tables.Add(odt);

					if (sUserID.Length > 0)
					{
						odt.Merge(odtMultiple.Tables[iIndex]);
						iIndex++;
					}

					if (sTeamID.Length > 0)
					{
						odt.Merge(odtMultiple.Tables[iIndex]);
						iIndex++;
					}

					oDsInput.Merge(odt);
				}

				#endregion

				// Check execution
				if (fExecutionResult)
				{
					// Successful is returned whether or not any property matched; which ones exist
					// shows only in the rows of CUSTOM_PROPERTY_DTL.
					eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
				}
				else
				{
					eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
					oDsInput.Merge(odtRtn);
				}
			}
			catch (Exception oErr)
			{
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oList = null;

				// Lists
				oSQLTags = null;
				oSQLparms = null;
				// Datasets
				odtMultiple = null;
			}

			return eReturnCode;
		}

		/// <summary>Get Customize UI view.</summary>
		/// <param name="iGenoKey">GenoKey.</param>
		/// <param name="iUICategory">UI Category.</param>
		/// <param name="eInterface">UserInterface.</param>
		/// <param name="oDsViewInfo">OUTPUT, Dataset found.</param>
		public Wrench_Shared.CEnumerator.ReturnCode GetDefaultUICustomizationView(int iGenoKey, int iUICategory, Wrench_Shared.CEnumerator.Utilities.UserInterface eInterface, ref DataSet oDsViewInfo)
		{
			// Runs template 161 for GENO_KEY, UI category and the interface's numeric value, and
			// hands the dataset back through oDsViewInfo. Only iGenoKey is range-checked, so any
			// category value is passed through.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

			Wrench_Utilities.CDBManager oDBManager = null;
			List<string> oList = null;

			List<string> oSQLMultiple = null;
			List<string> oSQLParms = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				// Check for parameters.
				if (iGenoKey < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				oSQLMultiple = new List<string>();

				// Summary
				oSQLParms = new List<string>();
				oSQLParms.Add(iGenoKey.ToString());
				oSQLParms.Add(iUICategory.ToString());
				// The enum is sent as its integer value, e.g. a member whose value is 2 becomes
				// "2".
				oSQLParms.Add(((int)eInterface).ToString());
				oSQLMultiple.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 161, oSQLParms));

			
				// When GetData returns, oDsViewInfo is overwritten even if nothing was found, so
				// on failure the caller gets null or an empty dataset rather than the one it
				// passed in.
				oDsViewInfo = oDBManager.GetData(oSQLMultiple, false);

				if (oDsViewInfo == null || oDsViewInfo.Tables.Count < 1)
				{
					// Message 139 reports that no result set came back. A result with tables but
					// no rows still counts as success, since only the number of tables is checked.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 139), "", -1, -1);

					return eReturnCode;
				}	
				eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;			
			}
			catch (Exception oErr)
			{
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oDBManager = null;
				oList = null;
				oSQLMultiple = null;
				oSQLParms = null;
			}

			return eReturnCode;
		}

		/// <summary>Get Customize UI view (ByVewid).</summary>
		/// <param name="iViewId">ViewId.</param>
		/// <param name="oDsViewInfo">OUTPUT, Dataset found.</param>
		public Wrench_Shared.CEnumerator.ReturnCode GetUICustomizationView(int iViewId, ref DataSet oDsViewInfo)
		{
			// Loads one view by id alone through template 162, without checking any GENO_KEY link.
			// View ids below 1 are refused with message 2.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

			Wrench_Utilities.CDBManager oDBManager = null;
			List<string> oList = null;

			List<string> oSQLMultiple = null;
			List<string> oSQLParms = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				// Check for parameters.
				if (iViewId < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				oSQLMultiple = new List<string>();

				// Summary
				oSQLParms = new List<string>();
				oSQLParms.Add(iViewId.ToString());
				oSQLMultiple.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 162, oSQLParms));


				// The tables keep whatever names GetData gives them; only the two-argument
				// overload renames its results.
				oDsViewInfo = oDBManager.GetData(oSQLMultiple, false);

				if (oDsViewInfo == null || oDsViewInfo.Tables.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 139), "", -1, -1);
					return eReturnCode;
				}
				eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oErr)
			{
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oDBManager = null;
				oList = null;
				oSQLMultiple = null;
				oSQLParms = null;
			}

			return eReturnCode;
		}
		
		/// <summary>Get Customize UI view (ByVewid).</summary>
		/// <param name="iGenoKey">GenoKey.</param>
		/// <param name="iViewId">ViewId.</param>
		/// <param name="oDsViewInfo">OUTPUT, Dataset found.</param>
		public Wrench_Shared.CEnumerator.ReturnCode GetUICustomizationView(int iGenoKey, int iViewId, ref DataSet oDsViewInfo)
		{
			// Loads a view together with its link and property rows, after first confirming that
			// CUSTOM_UI_VIEW_LINK holds a row for this GENO_KEY and view id. When the count is
			// zero, message 138 is added and no data query runs.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

			Wrench_Utilities.CDBManager oDBManager = null;
			List<string> oList = null;

			List<string> oSQLMultiple = null;
			List<string> oSQLParms = null;
			DataSet odTemp = null;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				// Check for parameters.
				if (iViewId < 1 || iGenoKey < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				#region Check Dependencies

				// Check for the rows in CUSTOM_UI_VIEW_LINK table (having GENO_KEY & CUST_UI_VIEW_ID) should be exist e.g. View is not deleted
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				odTemp = new DataSet();
				// Both EqualsTo conditions are placed in odTemp for GetRowCount, so the count is
				// over rows matching the GENO_KEY and CUST_UI_VIEW_ID values given.
				Wrench_SQLBank.CSQLManager.MakeParm(ref odTemp, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iGenoKey.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);
				Wrench_SQLBank.CSQLManager.MakeParm(ref odTemp, "CUST_UI_VIEW_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, iViewId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualsTo);

				if (oDBManager.GetRowCount("CUSTOM_UI_VIEW_LINK", "CUST_UI_VIEW_ID", odTemp) == 0)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 138), "", -1, -1);

					return eReturnCode;
				}

				#endregion

				oSQLMultiple = new List<string>();

				// Summary
				oSQLParms = new List<string>();
				// The three queries go into one GetData call: template 162 with the view id, then
				// templates 124 and 125, which share the same GENO_KEY and view id list. The
				// renaming below reads their results by position in this order.
				oSQLParms.Add(iViewId.ToString());
				oSQLMultiple.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 162, oSQLParms));

				// SUmmary Link
				oSQLParms = new List<string>();
				oSQLParms.Add(iGenoKey.ToString());
				oSQLParms.Add(iViewId.ToString());
				oSQLMultiple.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 124, oSQLParms));

				// Summary Property
				oSQLMultiple.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 125, oSQLParms));

				oDsViewInfo = oDBManager.GetData(oSQLMultiple, false);

				if (oDsViewInfo == null || oDsViewInfo.Tables.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 139), "", -1, -1);
					return eReturnCode;
				}

				#region Rename to Readable

				// Renaming by index needs all three result tables. With fewer, the indexer throws
				// and the catch reports message 1, while oDsViewInfo still holds the partly
				// renamed data.
				oDsViewInfo.Tables[0].TableName = "VIEW_INFO";
				oDsViewInfo.Tables[1].TableName = "PROPERTY_SET_HEADER";
				oDsViewInfo.Tables[2].TableName = "PROPERTY_SET_DTL";
				#endregion Rename to Readable

				eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oErr)
			{
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oDBManager = null;
				oList = null;
				oSQLMultiple = null;
				oSQLParms = null;
				odTemp = null;
			}

			return eReturnCode;
		}

		/// <summary>Get Customize UI views.</summary>
		/// <param name="iGenoKey">GenoKey.</param>
		/// <param name="iUICategory">UI Category.</param>
		/// <param name="eInterface">UserInterface.</param>
		/// <param name="iOrderId">Order Id.</param>
		/// <param name="oDsViewInfo">OUTPUT, Dataset found.</param>
		public Wrench_Shared.CEnumerator.ReturnCode GetUICustomizationViewList(int iGenoKey, int iUICategory, Wrench_Shared.CEnumerator.Utilities.UserInterface eInterface, int iOrderId, ref DataSet oDsViewInfo)
		{
			// Builds the list query from template 163 for GENO_KEY, category and interface. When
			// an order id is given, that SQL text becomes the first parameter of template 164, so
			// the final statement is built from the summary query. The result is a single SQL
			// string run through GetData.
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;

			Wrench_Utilities.CDBManager oDBManager = null;
			List<string> oList = null;

			List<string> oSQLParms = null;
			string sSummarySQL = string.Empty;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
				Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

				// Check for parameters.
				if (iGenoKey < 0 && iUICategory < 0 && iOrderId < 0)
				{
					// Input is refused only when GENO_KEY, category and order id are all negative;
					// GENO_KEY -1 with category 0 still runs.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 2), "", -1, -1);
					return eReturnCode;
				}

				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				// Summary
				oSQLParms = new List<string>();
				oSQLParms.Add(iGenoKey.ToString());
				oSQLParms.Add(iUICategory.ToString());
				oSQLParms.Add(((int)eInterface).ToString());
				sSummarySQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 163, oSQLParms);

				// Add order, where applicable
				if (iOrderId > 0)
				{
					oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

					oSQLParms = new List<string>();
					// Template 164 receives the finished 163 text, GENO_KEY and category, in that
					// order. An order id of 0 or less skips this step and template 163 runs as is.
					oSQLParms.Add(sSummarySQL);
					oSQLParms.Add(iGenoKey.ToString());
					oSQLParms.Add(iUICategory.ToString());
					sSummarySQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 164, oSQLParms);
				}

				// This overload takes one SQL string rather than a list, so the dataset holds
				// whatever that single statement returns.
				oDsViewInfo = oDBManager.GetData(sSummarySQL, false);

				if (oDsViewInfo == null || oDsViewInfo.Tables.Count < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 139), "", -1, -1);

					return eReturnCode;
				}
				eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oErr)
			{
				oList = new List<string>();
				oList.Add(oErr.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_UI_CUSTOMIZATION, 1, oList), "", -1, -1);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);

				oDiagnostics = null;
				oDBManager = null;
				oList = null;
				oSQLParms = null;
			}

			return eReturnCode;
		}
	}
}
