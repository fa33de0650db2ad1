/*
 * Checks a requested type master update and permanently removes a type master, both reporting
 * problems by adding messages to the shared moBaton. Each helper object is built with moBaton by
 * reference, so messages and login data flow through that one object. The validator keeps running
 * after most failures so that every problem is reported in one pass. It returns
 * SuccessfulOperation only if no check failed. Removal runs ValidateRemoveTypeMaster first, then
 * reads the type code, executes the removal SQL and logs the operation only after the database
 * reports success.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{

	public partial class CMaster
	{
        /// <summary>
        /// Gets its result from a run of checks: input shape, security, header presence, the stored
        /// record, the distribution list, the transmittal template and the mail templates. Early
        /// returns happen only for bad input, denied security or a missing header; after that each
        /// failure just clears isValid.
        /// </summary>
        private ReturnCode ValidateUpdateTypeMaster(TypeMasters oTypeMasters)
		{
			// Stays Unsuccessful on every early return and in the catch; it changes only at the
			// end when isValid is still true.
			ReturnCode returnStatus = ReturnCode.Unsuccessful;

			// Objects instantiation section
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			// All helpers share moBaton by reference, so any messages they add go to the same list
			// the caller reads.
			CDBManager oDBManager = new CDBManager(ref moBaton);
			CTools oTools = new CTools(ref moBaton);
			CSecurity oSecurityBLL = new CSecurity(ref moBaton);

			// DataSet Definition Section
			System.Data.DataSet ds = new System.Data.DataSet();
			DataSet dsTemp = new DataSet();
			DataSet dsTemplate = new DataSet();

			// Variables declaration section
			List<string> lstParams = null;
			List<string> lstProcessParameters = null;
			// Receives the messages from the general input check; they are copied into moBaton
			// only when that check fails.
			List<CMessage> lstMessages = new List<CMessage>();
			bool isValid = true;
			string sOperations = string.Empty;

			int nCategory = -1;
			try
			{

				////==-- wrench diagnosis - start
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

				//////==-- validations start
				//==-- general iput parameter validations - start
				if (!oTools.ValidateInputData(oTypeMasters, ref lstMessages))
				{
					// Input messages are merged only on failure, and the method stops here without
					// running the remaining checks.
					if (lstMessages != null && lstMessages.Count > 0) { moBaton.Messages.AddRange(lstMessages); }
					return returnStatus;
				}

				// Security Validation Type Master => MasterSecurity 
				if (oSecurityBLL.CheckSecurity(Objects.MasterType, Convert.ToInt32(Security.UpdateType), Masters.Security.Update, moBaton.msLoginName) != SecurityAccess.AuthorizationOK)
				{
					// A denied security check returns without this method adding any message of
					// its own.
					return returnStatus;
				}

				// Returns at once, because every later check reads fields of TypeMasterHeader.
				if (oTypeMasters == null || oTypeMasters.TypeMasterHeader == null)
				{
					isValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.NoTypeMaster), MessageType.Error);
					return returnStatus;
				}
				// A missing or negative TYPE_ID is recorded but does not stop the method, so the
				// database lookup below still runs with that value as text.
				if (oTypeMasters.TypeMasterHeader.TYPE_ID == null || oTypeMasters.TypeMasterHeader.TYPE_ID < 0)
				{
					isValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.NoTypeMaster), MessageType.Error);
				}

				ds = new System.Data.DataSet();

				//==-- Check DB data

				lstProcessParameters = new List<string>();
				lstProcessParameters.Add(oTypeMasters.TypeMasterHeader.TYPE_ID.ToString());
				// Loads the stored record for this TYPE_ID; no table or no row marks the update
				// invalid.
				ds = oDBManager.GetData(CSQLManager.GetSQL(Modules.MasterType, ConstProcs.RESID_TYPE_MASTER_DETAILS, lstProcessParameters), false);
				if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
				{
					isValid = false;
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.FetchTypeMasterFailed), MessageType.Error);
				}
				else
				{
					// Set only when a row exists; int.TryParse writes 0 into nCategory if CATEGORY
					// does not parse.
					int.TryParse(ds.Tables[0].Rows[0]["CATEGORY"].ToString(), out nCategory);
				}

				//==-- DISTRIBUTION_LIST validation - start
				dsTemp = new System.Data.DataSet();
				// The parameter is built from the raw value, but it is used only when DIST_LIST_ID
				// is present and greater than zero; null, zero or negative IDs skip the lookup.
				CSQLManager.MakeParm(ref dsTemp, "DIST_LIST_ID", DBManager.DataTypes.NumberType, oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString(), DBManager.DBOperators.EqualOperator);
				if (oTypeMasters.TypeMasterHeader.DIST_LIST_ID != null)
				{
					if (Convert.ToInt32(oTypeMasters.TypeMasterHeader.DIST_LIST_ID.ToString()) > 0)
					{
						// A row count of zero means no DISTRIBUTION_LIST_MSTR row has this ID.
						if (oDBManager.GetRowCount("DISTRIBUTION_LIST_MSTR", "DIST_LIST_ID", dsTemp) <= 0)
						{
							isValid = false;
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.DistributionListIDInvalid), MessageType.Error);
						}

					}
				}

				//==-- DISTRIBUTION_LIST validation - end
				//==-- START - TEMPLATE VALIDATION - validate template only if BATCH Transmittal

				if (oTypeMasters.TypeMasterHeader.CATEGORY == (Int32)TypeCategory.Standard)
				{
					// The transmittal template check applies only to the Standard category.
					dsTemp = new System.Data.DataSet();
					CSQLManager.MakeParm(ref dsTemp, "TEMPLATE_ID", DBManager.DataTypes.NumberType, oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString(), DBManager.DBOperators.EqualOperator);
					CSQLManager.MakeParm(ref dsTemp, "OBJECT_TYPE", DBManager.DataTypes.NumberType, "13", DBManager.DBOperators.EqualOperator);
					if (oTypeMasters.TypeMasterHeader.TEMPLATE_ID != null)
					{
						if (Convert.ToInt32(oTypeMasters.TypeMasterHeader.TEMPLATE_ID.ToString()) > 0)
						{
							// check if template ID is in Template Table and already assinged to another TYPE Template
							if (oDBManager.GetRowCount("TRANSMITTAL_TEMPLATE", "TEMPLATE_ID", dsTemp) > 0)
							{
								isValid = false;
								moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.TemplateAlreadyAssigned), MessageType.Error);
							}
						}
					}
				}
				//==--END TRANSMITTAL Template validation

				// MAIL TEMPLATE VALIDATION - Start
				if (oTypeMasters.TypeMasterHeader.CATEGORY == (Int32)TypeCategory.Standard || oTypeMasters.TypeMasterHeader.CATEGORY == (Int32)TypeCategory.StandardWithMailNotification)
				{
					// validate on add or update
					if (oTypeMasters.TypeMasterMailTemplates != null)
					{
						// Only mail template entries whose OPERATION_ID is 0 take part in both
						// mail checks below.
						if (oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == 0).Count() > 0)             
						{
							// Builds a distinct comma list of their TYPE_OPERATION_IDs. Example:
							// entries with 3, 3 and 8 give "3,8".
							sOperations = string.Join(",", oTypeMasters.TypeMasterMailTemplates
														.Where(x => x.OPERATION_ID == 0)
														.Select(x => x.TYPE_OPERATION_ID.ToString())
														.Distinct().ToList());

							if (sOperations.Length > 0)
							{
								lstProcessParameters = new List<string>();
								lstProcessParameters.Add(sOperations);
								lstProcessParameters.Add(oTypeMasters.TypeMasterHeader.CATEGORY.ToString());

								// The query gets the operation list and the category. Any row it
								// returns counts as a failure.
								dsTemplate = oDBManager.GetData(CSQLManager.GetSQL(Modules.MasterType, ConstProcs.RESID_TYPE_MASTER_RETRIEVE_OPERATION_MAIL_TEMPLATE, lstProcessParameters), false);
								if (dsTemplate != null && dsTemplate.Tables.Count > 0 && dsTemplate.Tables[0].Rows.Count > 0)
								{
									isValid = false;
									lstParams = new List<string>();

									// Reads the int column "item" from each returned row. Example:
									// rows 3 and 8 give the parameter "(3,8)".
									lstParams.Add("(" + string.Join(",", dsTemplate.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
									moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.TypeWithNoTemplateOperationMailAssign, lstParams), MessageType.Error);
								}
							}

						}
					}

					//Not more than one operation to assign a mail template.
					if (oTypeMasters.TypeMasterMailTemplates != null)
					{
						// Groups the OPERATION_ID 0 entries by TYPE_OPERATION_ID and OPERATION_ID;
						// a group with more than one entry means a repeated TYPE_OPERATION_ID.
						// Example: entries 5, 5 and 9 give one duplicate group, for 5.
						if ((from g in(oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == 0)
										.GroupBy(i => new
										{
											i.TYPE_OPERATION_ID,
											MAIL_OPERATION_ID = i.OPERATION_ID
										}))
								where g.Count() > 1
								select g.Key).Count() > 0)
						{
							isValid = false;
							lstParams = new List<string>();

							// The message lists each duplicated TYPE_OPERATION_ID. Example: two
							// duplicated types 5 and 7 give "Mail Operation (5,7)".
							lstParams.Add("Mail Operation (" + string.Join(",",
								(from g in(oTypeMasters.TypeMasterMailTemplates.Where(x => x.OPERATION_ID == 0)
											.GroupBy(i => new
											{
												i.TYPE_OPERATION_ID,
												MAIL_OPERATION_ID = i.OPERATION_ID
											}))
								 where g.Count() > 1
								 select g.Key).Select(a => a.TYPE_OPERATION_ID.ToString()).ToArray()) + ")");
							// Reported as an error with the duplicated IDs; validation continues
							// to the final isValid check.
							moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.TypeHasMoreThanOneDocumentOperationForAMailOperation, lstParams), MessageType.Error);

						}
                    
					}
				}
				// MAIL TEMPLATE VALIDATION - End

				//==-- Check completed, return control

				if (isValid)
				{
					// Reached only when no check above cleared isValid.
					returnStatus = ReturnCode.SuccessfulOperation;
				}
			}
			catch (Exception ex)
			{
				// Any exception is reported as a critical error carrying ex.Message, and
				// returnStatus keeps its Unsuccessful value.
				lstParams = new List<string>();
				lstParams.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.CriticalError, lstParams), MessageType.Error);
			}
			finally
			{
				// Runs on early returns and exceptions too, so every Start diagnosis call is
				// paired with Finish.
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Finish);

				oDiagnostics = null;
				oDBManager = null;
				oTools = null;
				oSecurityBLL = null;
				lstParams = null;
				lstProcessParameters = null;
				lstMessages = null;
				ds = null;
				dsTemp = null;
				dsTemplate = null;
			}
			return returnStatus;
		}


		/// <summary>
		/// Permanently removes a Type Master.
		/// </summary>
		/// <param name="oTypeMasters">TypeMasters Datacontract</param>
		/// <returns>Result of the type delete.</returns>
		public ReturnCode RemoveTypeMaster(TypeMasters oTypeMasters)
		{
			//==-- Instantiate Required Objects

			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			ReturnCode returnStatus = ReturnCode.Unsuccessful;
			CDBManager oDBManager = new CDBManager(ref moBaton);

			// DataSet Definition
			DataSet dsParams = null;

			// Variables declaration section
			List<string> lstParams = null;
			List<string> lstProcessParameters = null;
			List<string> sqlList = null;

			int nTypeMasterID = -1;
			string sTypeMasterCode = string.Empty;

			try
			{
				//==-- Wrench diagnosis - start

				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

				//==-- Validate input parameters etc

				if (oTypeMasters == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.NoTypeMaster), MessageType.Error);
					return returnStatus;
				}

				if (ValidateRemoveTypeMaster(oTypeMasters) == ReturnCode.Unsuccessful) { return returnStatus; }

				//==-- Instantiate Objects and variables
				nTypeMasterID = (Int32)oTypeMasters.TypeMasterHeader.TYPE_ID;

				// The cast of TYPE_ID above throws if it is null; that exception lands in the
				// catch below as a critical error.
				dsParams = new DataSet();

				CSQLManager.MakeParm(ref dsParams, "TYPE_ID", DBManager.DataTypes.NumberType, nTypeMasterID.ToString(), DBManager.DBOperators.EqualOperator);
				// The type code is read before the removal SQL runs, and the log message below
				// uses it.
				oDBManager.GetFieldValue<String>("TYPE_MSTR", "TYPE_CODE", ref sTypeMasterCode, dsParams);


				sqlList = new List<string>();
				lstProcessParameters = new List<string>();

				lstProcessParameters.Add(nTypeMasterID.ToString());

				// The removal is a single SQL statement built from the TYPE_ID, passed as a
				// one-item list to ExecuteSQL.
				sqlList.Add(CSQLManager.GetSQL(Modules.MasterType, ConstProcs.RESID_TYPE_MASTER_REMOVE_TYPE, lstProcessParameters));

				if (sqlList.Count > 0)
				{
					// Logs only when ExecuteSQL reports SuccessfulOperation. Example: code "ABC"
					// gives the text "Type Master ABC has been removed".
					if (oDBManager.ExecuteSQL(sqlList) == ReturnCode.SuccessfulOperation)
					{
						returnStatus = ReturnCode.SuccessfulOperation;
						LogOperation(Masters.Operations.Removed, (int)Objects.Types, nTypeMasterID, "Type Master " + sTypeMasterCode + " has been removed");
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions become a CriticalError message and the method returns Unsuccessful.
				lstParams = new List<string>();
				lstParams.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterType, (int)Preloaded_ErrorMsgs.CriticalError, lstParams), MessageType.Error);
			}
			finally
			{
				// Always closes the diagnosis started in the try, including after the early
				// returns.
				oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Finish);
				oDiagnostics = null;
				oDBManager = null;
				lstParams = null;
				lstProcessParameters = null;
				sqlList = null;

				dsParams = null;
			}
			return returnStatus;
		}
	}
}
