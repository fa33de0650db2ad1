/*
 * These partial CProjects methods read project data by building numbered SQL templates with
 * CSQLManager.GetSQL, running them through CDBManager.GetData, and handing the results back in ref
 * DataSets next to a ReturnCode. Problems are reported into moBaton.Messages rather than thrown,
 * and every method pairs a Starting diagnosis with an Ending one in its finally block. Transmittal
 * types and user roles are keyed by order id or, in create mode, by login name, and resource
 * loading is keyed by order or booking. The beta-distribution input flows from
 * GetSchemaBetaDistributeResDetails, which builds the INPUT_MAIN shape, through
 * ValidateDataBetaDistributeResDetails, which checks that shape. ValidateBetaDistributeResDetails
 * then checks the stored booking values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
	public partial class CProjects
	{

		/// <summary>
		/// To returns order details with accepted transmittel type(s) linked with the sort code + This method is used for create order.
		/// </summary>
		/// <param name="iOrderId">OrderId is 0 as this is create mode.</param>
		public CEnumerator.ReturnCode GetGroupWiseTransmittalTypeLCSForProject(int iOrderId, string sLoginName, ref DataSet oDsTransTypeDetails)
		{
			// Created before the try so the finally block can log the Ending diagnosis even after
			// an early return or an exception.
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CDBManager moDbManager = null;
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsSortCodes = null;
			List<string> oParameters = null;
			List<string> oParametersUserLevel = null;
			List<string> oSQLText = null;
			// Set only when sort-code template 216 returns rows; while it stays false, an empty
			// main result triggers the fallback query 217.
			bool blnIsTransTypeMappedToProject = false;
			DataSet oDsUserGroups = null;
			// Comma-joined distinct group codes for the login; it stays empty when no login is
			// given or no group rows come back.
			string sUserLevelGroupCodeNoLCS = string.Empty;
			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);
				moDbManager = new CDBManager(ref moBaton);

                // Rejects the call only when both keys are missing, so either a positive order id
                // or a login name is enough. A null sLoginName makes .Length throw, and the catch
                // turns that into message 1 and Failure.
                if (iOrderId <= 0 && sLoginName.Length <= 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 89), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
					// Returns Failure; the finally block still runs.
					return eReturnCode;
				}

				if (sLoginName.Length > 0)
				{
					oDsUserGroups = new DataSet();
					oParametersUserLevel = new List<string>();
					oParametersUserLevel.Add(sLoginName);
					oParametersUserLevel.Add(iOrderId.ToString());
					// Template 332 takes the login and the order id, which is 0 or less in create
					// mode.
					oDsUserGroups = moDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Project, 332, oParametersUserLevel));
					// Distinct codes joined in row order, e.g. GROUP_CODE rows 5, 7, 5 give "5,7".
					if (oDsUserGroups != null && oDsUserGroups.Tables.Count > 0 && oDsUserGroups.Tables[0].Rows.Count > 0)
						sUserLevelGroupCodeNoLCS = string.Join(",", oDsUserGroups.Tables[0].AsEnumerable().Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList());

				}

				// Existing-order path; the else branch below handles create mode.
				if (iOrderId > 0)
				{
					oParameters = new List<string>();
					oSQLText = new List<string>();
					
                        // With group codes, the main query is template 159 filtered by them,
                        // followed by a sort-code lookup.
                        if (sUserLevelGroupCodeNoLCS.Length > 0)
                        {
                            oParameters.Add(iOrderId.ToString());
							oParameters.Add(sUserLevelGroupCodeNoLCS);
							oParameters.Add("0");
							oParameters.Add(sLoginName);
							oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 159, oParameters));

							// A new list so that template 216 receives only the order id and "0",
							// not the four values given to 159.
							oParameters = new List<string>();
							oParameters.Add(iOrderId.ToString());
							oParameters.Add("0");
							oDsSortCodes = new DataSet();
							// This result is used only to set the mapping flag; its rows are not
							// returned to the caller.
							oDsSortCodes = moDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Project, 216, oParameters));

							if (oDsSortCodes != null && oDsSortCodes.Tables.Count > 0 && oDsSortCodes.Tables[0].Rows.Count > 0)
							{
								blnIsTransTypeMappedToProject = true;
                            }
                        }
                        else
                        {

                            // Without group codes, template 158 receives the order id, "0" and the
                            // login, with no group list.
                            oParameters.Add(iOrderId.ToString());
                            oParameters.Add("0");
							oParameters.Add(sLoginName);
                            oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 158, oParameters));
                        }

                        // Runs the single statement collected above, either 159 or 158.
                        oDsTransTypeDetails = moDbManager.GetData(oSQLText);

						// The fallback needs both conditions: 216 found no rows (or never ran,
						// because there were no group codes) and the main query came back empty.
						if (!blnIsTransTypeMappedToProject)
						{
							
                            if (oDsTransTypeDetails == null || oDsTransTypeDetails.Tables.Count <= 0 || oDsTransTypeDetails.Tables[0].Rows.Count <= 0)
                            {
								//To populate the annonomus transmittal type in case a transmittal hasnt been defined for the project
								oParameters = new List<string>();
								// Fresh lists so that template 217 gets only the order id and "0",
								// and its result replaces the empty one.
								oSQLText = new List<string>();
								oParameters.Add(iOrderId.ToString());
								oParameters.Add("0");
								oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 217, oParameters));

								oDsTransTypeDetails = moDbManager.GetData(oSQLText);
                            }                                                           
						}
					

						// Names the first table so callers can find it by name. If GetData
						// returned null, the ref output is null but the method still reports
						// Successful.
						if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
						{
							oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
						}					
				}
				else
				{
					// Create mode: the early check guarantees a login name here.
					oParameters = new List<string>();
					oSQLText = new List<string>();
					oParameters.Add("0");

                    // The group list, or the literal "-1" in its place, becomes the second
                    // parameter of template 161 after "0".
                    if (sUserLevelGroupCodeNoLCS.Length > 0)
                    {
                        oParameters.Add(sUserLevelGroupCodeNoLCS);
                    }
  
                    else
                    {
                   
                              oParameters.Add("-1");
                    }
              
					oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 161, oParameters));

					if (oSQLText.Count > 0)
					{
						oDsTransTypeDetails = moDbManager.GetData(oSQLText);
					}

					if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
					{
						oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
					}
				}

				// An empty result still counts as success; only exceptions and the input check
				// yield Failure.
				eReturnCode = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oEx)
			{
				// The exception text becomes the parameter of message 1, and eReturnCode stays
				// Failure.
				oParameters = new List<string>();
				oParameters.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oParameters), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				moDiag = null;
				moDbManager = null;
                oDsSortCodes = null;
				oParameters = null;
				oSQLText = null;
			}
			return eReturnCode;
		}

		//Start GetProjectUserRoles
		/// <summary>
		/// To get a list of Users Linked to the Project.
		/// </summary>
		/// <param name="iOrderId">OrderId for which the Users/Roles has to be fetched.</param>
		public CEnumerator.ReturnCode GetProjectUserRoles(int iOrderId, string sLoginName, ref DataSet oDsProjectUserRoles)
		{
			// Follows the same diagnose, query and rename pattern as the transmittal lookup above.
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CDBManager moDbManager = null;
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
			List<string> oParameters = null;
			List<string> oSQLText = null;

			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);
				moDbManager = new CDBManager(ref moBaton);

				// Either key is enough, and both missing gives message 89 and Failure, as in the
				// transmittal lookup.
				if (iOrderId <= 0 && sLoginName.Length <=0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 89), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
					return eReturnCode;
				}
				
				oParameters = new List<string>();
				oSQLText = new List<string>();
                // The order id takes priority: with both keys given, only template 254 by order
                // runs and the login is ignored.
                if (iOrderId > 0)
                {
                    oParameters.Add(iOrderId.ToString());
                    oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 254, oParameters));
                }
                else
                {
                    // Create mode: template 253 is keyed by the login name alone.
                    oParameters.Add(sLoginName);
                    oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 253, oParameters));                  
                }

                oDsProjectUserRoles = moDbManager.GetData(oSQLText);

                if (oDsProjectUserRoles != null && oDsProjectUserRoles.Tables.Count > 0)
                {
                    // Callers address the roles table by this name.
                    oDsProjectUserRoles.Tables[0].TableName = "PROJECT_USER_ROLES";
                }

                // Successful whatever the row count, including zero rows.
                eReturnCode = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oEx)
			{
				oParameters = new List<string>();
				oParameters.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oParameters), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				moDiag = null;
				moDbManager = null;
				oParameters = null;
				oSQLText = null;
			}
			return eReturnCode;
		}
		//End GetProjectUserRoles

		// Start GetResourceLoadingList
		public CEnumerator.ReturnCode GetResourceLoadingList(int iOrderId, ref DataSet oDsResourceLoading)
		{
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CDBManager moDbManager = new CDBManager(ref moBaton);
			string sSQL = string.Empty;
			string sSortCodesXML = string.Empty;
			List<string> oParameters = null;
			List<string> oSQLText = new List<string>();
			List<string> oUttaMsg = null;
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);

				// Order ids below 1 give message 2 and Failure before any query runs.
				if (iOrderId < 1)
				{
					//Insufficient Input Parameters
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
					return eReturnCode;
				}

				oParameters = new List<string>();
				oParameters.Add(iOrderId.ToString());
				// Replaced by the GetData result on the next statement; unlike the other loaders,
				// no tables are renamed here.
				oDsResourceLoading = new DataSet();
				oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 207, oParameters));
				oDsResourceLoading = moDbManager.GetData(oSQLText);

				// Reported as Successful even when GetData returned no tables.
				eReturnCode = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oEx)
			{
				oUttaMsg = new List<string>();
				oUttaMsg.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oUttaMsg), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				sSQL = null;
				oParameters = null;
				oSQLText = null;
				sSortCodesXML = null;
				moDiag = null;
				moDbManager = null;
				oUttaMsg = null;
			}
			return eReturnCode;
		}
		


		/// <summary>
		/// The optional list selects which parts of the booking to load; each selected part adds
		/// one query and one table name.
		/// </summary>
		public CEnumerator.ReturnCode GetResourceLoadingDetails(
			int iBookingId, 
			ref DataSet oDsResourceLoading,
			List<CEnumerator.Project.ResourceLoadingProperties> eResourceLoadingProperties = null)
		{
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CDBManager moDbManager = new CDBManager(ref moBaton);
			string sSQL = string.Empty;
			string sSortCodesXML = string.Empty;
			List<string> oParameters = null;
			List<string> oSQLText = null;
			List<string> oUttaMsg = null;
			List<string> oTblNames = null;
			bool bLoadAllProperties = false;
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);

				// Unlike the methods above, an invalid booking id is thrown. The catch below logs
				// it through message 1, so the caller still just sees Failure.
				if (iBookingId < 1)
				{
					throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2));
				}

				// A null or empty list, or one containing None, loads every part; e.g. [Header,
				// None] loads both the header and the distribution.
				if (eResourceLoadingProperties == null ||
					eResourceLoadingProperties.Count <= 0 ||
					eResourceLoadingProperties.Contains(CEnumerator.Project.ResourceLoadingProperties.None))
				{
					bLoadAllProperties = true;
				}

				// The same one-parameter list (the booking id) feeds both templates.
				oParameters = new List<string>();
				oParameters.Add(iBookingId.ToString());
				oSQLText = new List<string>();
				oTblNames = new List<string>();

				// The order of adds fixes the table order: Header first, then Distribute.
				// oTblNames grows in step, so with only Distribute selected, table 0 is named
				// DISTRIBUTION_DTL.
				if (bLoadAllProperties || eResourceLoadingProperties.Contains(CEnumerator.Project.ResourceLoadingProperties.Header))
				{
					oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 208, oParameters));
					oTblNames.Add("RES_LOADING_HDR");
				}

                if (bLoadAllProperties || eResourceLoadingProperties.Contains(CEnumerator.Project.ResourceLoadingProperties.Distribute))
				{
					oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 209, oParameters));
					oTblNames.Add("DISTRIBUTION_DTL");
				}

				moDbManager = new CDBManager(ref moBaton);
				oDsResourceLoading = new DataSet();
				// If neither part was selected, no query runs and the caller gets an empty DataSet
				// with Successful.
				if (oSQLText != null && oSQLText.Count > 0)
				{
					oDsResourceLoading = moDbManager.GetData(oSQLText);
					// Fewer tables than requested gives message 241 and Failure; this guard keeps
					// the renaming loop from indexing past the returned tables.
					if (oDsResourceLoading == null || oDsResourceLoading.Tables.Count < oTblNames.Count)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 241), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
						return eReturnCode;
					}

					// Positional renaming relies on GetData returning tables in statement order.
					for (int iIndex2 = 0; iIndex2 < oTblNames.Count; iIndex2++)
					{
						oDsResourceLoading.Tables[iIndex2].TableName = oTblNames[iIndex2];
					}
	
				}

				eReturnCode = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oEx)
			{
				oUttaMsg = new List<string>();
				oUttaMsg.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oUttaMsg), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				sSQL = null;
				oParameters = null;
				oSQLText = null;
				sSortCodesXML = null;
				moDiag = null;
				moDbManager = null;
				oUttaMsg = null;
			}
			return eReturnCode;
		}

		/// <summary>
		/// Builds the empty input shape that callers fill before validation: an INPUT_MAIN table
		/// with integer PROCESS_ID and BOOKING_ID columns. There is no catch, so exceptions reach
		/// the caller after the Ending diagnosis is logged.
		/// </summary>
		public DataSet GetSchemaBetaDistributeResDetails()
		{
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			DataSet oDsSchema = null;
			DataTable oDtSchema = null;
			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);
				CTools moTools = new CTools(ref moBaton);
				oDsSchema = new DataSet();

				oDtSchema = new DataTable();
				oDtSchema.TableName = "INPUT_MAIN";
				moTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
				moTools.AddInputDataColumn(ref oDtSchema, "BOOKING_ID", CEnumerator.DBManager.DataTypes.Int);
				oDsSchema.Tables.Add(oDtSchema);
				// With PROCESS_ID as primary key, adding a second row with the same PROCESS_ID
				// makes the DataTable throw a ConstraintException.
				oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				moDiag = null;
				oDtSchema = null;
			}
			return oDsSchema;
		}

		/// <summary>
		/// Checks only the table shape and column rules of the input; the stored booking data is
		/// checked by ValidateBetaDistributeResDetails.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataBetaDistributeResDetails(DataSet oDsInput)
		{
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
			string sTblName = string.Empty;
			string sReqdInputCol = string.Empty;
			string sUniqInputCol = string.Empty;
			List<CMessage> oValidationMsgs = null;
			List<string> oUttaMsg = null;

			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);
				
				// A null DataSet gives Project message 2 and Failure.
				if (oDsInput != null)
				{
					// A DataSet with no tables gives ResourceScheduler message 36 instead.
					if (oDsInput.Tables.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ResourceScheduler, 36), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
						return eReturnCode;
					}
					oValidationMsgs = new List<CMessage>();

					CTools moTools = new CTools(ref moBaton);
					sTblName = "INPUT_MAIN";
					// Both columns are passed as required and as unique columns;
					// ValidateInputDataTable decides how these lists are enforced.
					sReqdInputCol = "PROCESS_ID,BOOKING_ID";
					sUniqInputCol = "PROCESS_ID,BOOKING_ID";
					// Only a true result sets Successful; otherwise the detail messages collected
					// in oValidationMsgs explain the failure.
					if (moTools.ValidateInputDataTable(CEnumerator.Modules.Project, ref oValidationMsgs, ref oDsInput, sTblName, sReqdInputCol, sUniqInputCol))
					{
						eReturnCode = CEnumerator.ReturnCode.Successful;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
				}
			}
			catch (Exception oEx)
			{
				oUttaMsg = new List<string>();
				oUttaMsg.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oUttaMsg), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				// Collected validation messages are copied to the baton in finally, so they
				// survive the failure, early-return and exception paths alike.
				if (oValidationMsgs != null && oValidationMsgs.Count > 0)
				{
					moBaton.Messages.AddRange(oValidationMsgs);
				}
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				moDiag = null;
				oValidationMsgs = null;
				sUniqInputCol = null;
				oUttaMsg = null;
			}
			return eReturnCode;
		}

		/// <summary>
		/// Checks run in order: input presence, table validation, booking lookup, security,
		/// alpha/beta, then rule-specific checks. The first failing check returns Failure.
		/// </summary>
		private CEnumerator.ReturnCode ValidateBetaDistributeResDetails(DataSet oDsInput)
		{
			CDiagnostics moDiag = new CDiagnostics(ref moBaton);
			CDBManager moDbManager = null;
			CTools moTools = new CTools(ref moBaton);
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
			List<string> oUttaMsg = null;

			List<string> oParameters = null;
			List<string> oSQLText = null;
			DataSet oDsGetBookingHourInput = null;
			int iBookingId = -1, iOrderId = -1;
			double dAlphaValue = 0, dBetaValue = 0;
			int iDistribution = -1;
			decimal decBudgetedDur = 0, decForecastDur = 0, decActualDur = 0;

			try
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Starting);
				moDbManager = new CDBManager(ref moBaton);

				//check input null or tables or rows count
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
					return eReturnCode;
				}

				//Calling Validate Input DataTable
				if (ValidateDataBetaDistributeResDetails(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					return eReturnCode;
				}

				// Only the first INPUT_MAIN row is used. A BOOKING_ID that does not parse becomes
				// 0, because TryParse writes 0 on failure.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out iBookingId);
				oDsGetBookingHourInput = new DataSet();
				oSQLText = new List<string>();
				oParameters = new List<string>();
				oParameters.Add(iBookingId.ToString());
				// Template 208 is the same header query that GetResourceLoadingDetails names
				// RES_LOADING_HDR.
				oSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 208, oParameters));
				oDsGetBookingHourInput = moDbManager.GetData(oSQLText);

				if (oDsGetBookingHourInput != null && 
					oDsGetBookingHourInput.Tables.Count > 0 && 
					oDsGetBookingHourInput.Tables[0].Rows.Count > 0)
				{
					// Each TryParse yields 0 on an empty or bad value; e.g. a blank ALPHA_VALUE
					// becomes 0 and then fails the alpha/beta check below.
					int.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
					int.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["DISTRIBUTION"].ToString(), out iDistribution);					
					double.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out dAlphaValue);
					double.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out dBetaValue);
					decimal.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out decBudgetedDur);
					decimal.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out decForecastDur);
					decimal.TryParse(oDsGetBookingHourInput.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out decActualDur);

					CSecurity oSecurityPartial = new CSecurity(ref moBaton);
					// Denied access returns Failure without adding any message in this method.
					if (oSecurityPartial.CheckSecurity(CEnumerator.Objects.Project, iOrderId, CEnumerator.Project.Security.ResourceLoading, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                    {
						return eReturnCode;
					}
					// Both shape values must be strictly positive; 0 from a failed parse is
					// rejected with message 142.
					if (dAlphaValue <= 0 || dBetaValue <= 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 142), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
						return eReturnCode;
					}
										
                    // The budgeted-hours rule needs non-blank plan start and finish dates and a
                    // positive budgeted duration. A DBNull value converts to an empty string, so
                    // null dates count as blank.
                    if (iDistribution == (int)CEnumerator.Project.DistRule.BudgetedHours)
                    {
                        if (oDsGetBookingHourInput.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length == 0 || oDsGetBookingHourInput.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 143), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }

                        if (decBudgetedDur <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 144), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }
                    }
                    else if (iDistribution == (int)CEnumerator.Project.DistRule.Forecast)
                    {
                        // The forecast rule needs a non-blank forecast finish date before any date
                        // comparison is attempted.
                        if (oDsGetBookingHourInput.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 145), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }

                        // The finish date may not be earlier than today at date precision; a
                        // finish date of today passes. A date string that does not parse makes
                        // Convert.ToDateTime throw, which ends in message 1.
                        if (Convert.ToDateTime(oDsGetBookingHourInput.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()) < Convert.ToDateTime(moTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.ddMMMyyyy)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 146), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }

                        if (decForecastDur <= 0)
                        { 
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 166), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }
                        // Some forecast work must remain: forecast 40 with actual 40 gives 0 and
                        // message 149, while forecast 40 with actual 30 passes. Other distribution
                        // rules skip these checks.
                        if (decForecastDur - decActualDur <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 149), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
                            return eReturnCode;
                        }

                    }
				}
				else
				{
					//Booking Id not valid
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 141), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
					// No header row for the booking gives message 141 and Failure.
					return eReturnCode;
				}
				// Reached only after every applicable check has passed.
				eReturnCode = CEnumerator.ReturnCode.Successful;
			}
			catch (Exception oEx)
			{
				oUttaMsg = new List<string>();
				oUttaMsg.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, oUttaMsg), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ERS, null, CEnumerator.ReturnCode.Failure, null);
			}
			finally
			{
				moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Ending);
				moDiag = null;
				oDsGetBookingHourInput = null;
				oSQLText = null;
				oParameters = null;
				moDbManager = null;
				oUttaMsg = null;
				moTools = null;
			}
			return eReturnCode;
		}
	}
}
