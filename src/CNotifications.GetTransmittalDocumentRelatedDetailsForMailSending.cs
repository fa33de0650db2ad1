/*
 * Gathers notification data in two ways, and reports status and messages through the shared
 * moBaton instead of throwing. GetNotificationConfiguration checks the request and picks a set of
 * named SQL statements by object type and sub type. It runs them as one batch through
 * CDBManager.GetData and returns the resulting DataResponse.
 * GetTransmittalDocumentRelatedDetailsForMailSending adds data to the caller's DOC_DETAILS table:
 * it runs a batch of queries and merges their result tables by IDOC_ID. It then adds HTML link
 * columns whose query value is an encrypted set of document fields. FormatCustomPropertyLov reads
 * a configuration value, and FormattedCustomPropertyLovString turns it into the column name or SQL
 * fragment used by the incoming custom property query.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CNotifications
    {

		/// <summary>
		/// Method is to retrieve the notificaion configuration for the given object
		/// </summary>
		public DataResponse GetNotificationConfiguration(NotificationSettings oNotificationSettings)
		{
			// Each helper is built with a reference to the same moBaton, so messages, status and
			// token written by any of them land in one shared context.
			Wrench_Utilities.CDiagnostics diagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager dbManager = new Wrench_Utilities.CDBManager(ref moBaton);
			CSecurity security = new CSecurity(ref moBaton);
			CUtility utility = new CUtility(ref moBaton);
			DataResponse oDataResponse = new DataResponse();
			List<string> lstReplacements = null;
			List<string> lstparams = null;
			List<string> lstmessages = null;
			Dictionary<string, string> dictSQL = null;
			Wrench_Shared.CEnumerator.Objects oObjectType = Wrench_Shared.CEnumerator.Objects.NONE;
			string sFilterString = string.Empty;

			try
			{
				// The START mark is paired with the END mark in the finally block, so every exit,
				// including the early returns below, records both.
				diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
				// The token is set before validation, so each early return hands back a response
				// holding only this token; a successful GetData replaces the whole object further
				// down.
				oDataResponse.Token = moBaton.msToken;
				dbManager = new Wrench_Utilities.CDBManager(ref moBaton);

				//Checking the Object Request Parameter values
				if (oNotificationSettings == null)
				{
					// A missing request adds an INVALID_OBJECT_PARAMETERS error, sets FAIL and
					// returns the token-only response.
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.INVALID_OBJECT_PARAMETERS, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);
					moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAIL;
					return oDataResponse;
				}
				if (oNotificationSettings.OBJECT_TYPE == null)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.INVALID_OBJECT_PARAMETERS, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);
					moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAIL;
					return oDataResponse;
				}

				dictSQL = new Dictionary<string, string>();
				// The nullable int is cast straight to the enum, so a value that matches no case
				// below falls to the outer default and fails.
				oObjectType = (Wrench_Shared.CEnumerator.Objects)oNotificationSettings.OBJECT_TYPE.Value;
				switch (oObjectType)
				{
					// Process definitions need both OBJECT_ID and OBJECT_SUB_TYPE, because both
					// feed every statement built in this branch.
					case Wrench_Shared.CEnumerator.Objects.PROCESS_DEFINITION:
						if (oNotificationSettings.OBJECT_ID == null || oNotificationSettings.OBJECT_SUB_TYPE == null)
						{
							moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.INVALID_OBJECT_PARAMETERS, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);
							moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAIL;
							return oDataResponse;
						}
						switch ((Wrench_Shared.CEnumerator.Objects)oNotificationSettings.OBJECT_SUB_TYPE.Value)
						{
							// The details statement receives five replacements in this order:
							// object id, the PROCESS_DEFINITION code, the document actionee
							// fragment, an extra ORDER_NO column and the sub type filter; the
							// workflow branch below keeps the same order.
							case Wrench_Shared.CEnumerator.Objects.DOCUMENT:
								//Notification Detail
								lstReplacements = new List<string>();
								lstReplacements.Add(oNotificationSettings.OBJECT_ID.Value.ToString());
								lstReplacements.Add(((int)Wrench_Shared.CEnumerator.Objects.PROCESS_DEFINITION).ToString());
								lstReplacements.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_ACTIONEE_PRO_DOC));
								lstReplacements.Add(",OM.ORDER_NO");
								lstparams = new List<string>();
								lstparams.Add(oNotificationSettings.OBJECT_SUB_TYPE.Value.ToString());
								lstReplacements.Add(" AND " + Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.FILTER_STR_FOR_PRO, lstparams));
								dictSQL.Add("NOTIFICATION_CONFIG_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_CONFIG_DETAILS, lstReplacements));

								//Notification User
								lstReplacements = new List<string>();
								// This three-item list (object id, PROCESS_DEFINITION code, sub
								// type) is built once and reused for the user, group, external
								// user and actionee type statements.
								lstReplacements.Add(oNotificationSettings.OBJECT_ID.Value.ToString());
								lstReplacements.Add(((int)Wrench_Shared.CEnumerator.Objects.PROCESS_DEFINITION).ToString());
								lstReplacements.Add(oNotificationSettings.OBJECT_SUB_TYPE.Value.ToString());
								dictSQL.Add("NOTIFICATION_CONFIG_USER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_USER, lstReplacements));

								//Notification Group
								dictSQL.Add("NOTIFICATION_CONFIG_GROUP", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_GROUP, lstReplacements));

								//Notification External User
								dictSQL.Add("NOTIFICATION_CONFIG_EXTERNAL_USER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_EXTERNAL_USER, lstReplacements));

								//Notification Actionee Type
								dictSQL.Add("NOTIFICATION_CONFIG_ACTIONEE_TYPE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_ACTIONEE_TYPE, lstReplacements));

								break;
							// Workflow and lifecycle sub types share one branch, which differs
							// from DOCUMENT only in its actionee fragment and in the optional
							// triggering type filter.
							case Wrench_Shared.CEnumerator.Objects.WORKFLOW:
							case Wrench_Shared.CEnumerator.Objects.INFORMATION_LIFECYCLE_MANAGEMENT:
							case Wrench_Shared.CEnumerator.Objects.INFORMATION_LIFECYCLE_MANAGEMENT_STAGES:
							case Wrench_Shared.CEnumerator.Objects.INFORMATION_LIFECYCLE_MANAGEMENT_STAGE_ACTIONEE:
							case Wrench_Shared.CEnumerator.Objects.INFORMATION_MANAGEMENT_STRUCTURE_ACTIONEE:
								//Notification Detail
								lstReplacements = new List<string>();
								lstReplacements.Add(oNotificationSettings.OBJECT_ID.Value.ToString());
								lstReplacements.Add(((int)Wrench_Shared.CEnumerator.Objects.PROCESS_DEFINITION).ToString());
								lstReplacements.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_ACTIONEE_PRO));
								lstReplacements.Add(",OM.ORDER_NO");
								lstparams = new List<string>();
								lstparams.Add(oNotificationSettings.OBJECT_SUB_TYPE.Value.ToString());
								sFilterString = " AND " + Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.FILTER_STR_FOR_PRO, lstparams);
								// With a triggering type of, say, 3, the fifth replacement becomes
								// " AND " plus the process filter, then " AND " plus the trigger
								// filter built with 3; without one it is just the process filter.
								if (oNotificationSettings.NOTIFICATION_TRIGGERING_TYPE != null)
								{
									lstparams = new List<string>();
									lstparams.Add(oNotificationSettings.NOTIFICATION_TRIGGERING_TYPE.Value.ToString());
									lstReplacements.Add(sFilterString + " AND " + Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_TRIGGERING_CENTRALIZED_TYPE_FILTER_STR, lstparams));
								}
								else
								{
									lstReplacements.Add(sFilterString);
								}

								dictSQL.Add("NOTIFICATION_CONFIG_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_CONFIG_DETAILS, lstReplacements));

								//Notification User
								lstReplacements = new List<string>();
								lstReplacements.Add(oNotificationSettings.OBJECT_ID.Value.ToString());
								lstReplacements.Add(((int)Wrench_Shared.CEnumerator.Objects.PROCESS_DEFINITION).ToString());
								lstReplacements.Add(oNotificationSettings.OBJECT_SUB_TYPE.Value.ToString());
								dictSQL.Add("NOTIFICATION_CONFIG_USER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_USER, lstReplacements));

								//Notification Group
								dictSQL.Add("NOTIFICATION_CONFIG_GROUP", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_GROUP, lstReplacements));

								//Notification External User
								dictSQL.Add("NOTIFICATION_CONFIG_EXTERNAL_USER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_EXTERNAL_USER, lstReplacements));

								//Notification Actionee Type
								dictSQL.Add("NOTIFICATION_CONFIG_ACTIONEE_TYPE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_ACTIONEE_TYPE, lstReplacements));
								break;
							// An unsupported sub type sets FAIL without adding a message and
							// returns the token-only response.
							default:
								moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAIL;
								return oDataResponse;
						}
						break;

					// SYSTEM uses OBJECT_TYPE as its only replacement and builds three statements,
					// with no group or external user lookups.
					case Wrench_Shared.CEnumerator.Objects.SYSTEM:
						lstReplacements = new List<string>();
						lstReplacements.Add(oNotificationSettings.OBJECT_TYPE.Value.ToString());
						//Notification Detail
						dictSQL.Add("NOTIFICATION_CONFIG_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_SYS_CONFIG_DETAILS, lstReplacements));

						//Notification User
						dictSQL.Add("NOTIFICATION_CONFIG_USER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_SYSTEM_USER, lstReplacements));

						//Notification Actionee Type
						dictSQL.Add("NOTIFICATION_CONFIG_ACTIONEE_TYPE", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_NOTIFICATIONS_SYSTEM_ACTIONEE_TYPE, lstReplacements));
						break;
					// Other object types also fail silently: status FAIL, no message, token-only
					// response.
					default:
						moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.FAIL;
						return oDataResponse;
				}

				// Each branch that reaches this point has added three or five statements, so the
				// batch always runs here; the keys label each statement in the request.
				if (dictSQL.Count > 0)
				{
					oDataResponse = dbManager.GetData(dictSQL);
				}

				//Check if response object is null
				if (oDataResponse == null)
				{
					// A null result adds a NO_DATA_FOR_GIVEN_PARAMS message but leaves
					// ProcessStatus unchanged and returns null to the caller.
					lstmessages = new List<string>();
					lstmessages.Add("Notification configuration");
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.NO_DATA_FOR_GIVEN_PARAMS, lstmessages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);

					return oDataResponse;
				}

				// Sets SUCCESS for a supported request; the switch default paths set FAIL and
				// return before reaching here.
				moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.SUCCESS;
			}
			catch (Exception ex)
			{
				// The exception text is passed as the message parameter; ProcessStatus is not
				// changed here, and the method returns whatever oDataResponse held when the
				// exception occurred.
				lstmessages = new List<string>();
				lstmessages.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.GET_ALL_NOTIFICATION_ERROR, lstmessages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);
			}
			finally
			{
				// This also runs on the early returns, which keeps the diagnostics END mark
				// balanced.
				diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				diagnostics = null;
				dbManager = null;
				lstReplacements = null;
				lstmessages = null;
			}

			return oDataResponse;
		}

		/// <summary>
		/// Returns the SUCCESS code when the try block completes, and -1 when an exception is
		/// caught and recorded in moBaton.Messages. DOC_DETAILS is changed in place through the ref
		/// DataSet. When the guard below fails, nothing is queried and SUCCESS is still returned.
		/// </summary>
		public int GetTransmittalDocumentRelatedDetailsForMailSending(DataSet oDsTransInfo, string documentCustomPropertyColumnsToMap, ref DataSet transmittalDocumentRelatedDetails, ref string errorMessage)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			string distinctNeededDocumentIdsQueryFilter = string.Empty;
			string internalAtomURL = string.Empty;
			string externalAtomURL = string.Empty;
			DataSet getAdditionalDataForTransmittalDocDetailRow = new DataSet();
			List<string> lstReplacements;
			List<string> lstMessages = new List<string>();
			Wrench_Utilities.CDBManager dbManager = null;
			Wrench_Utilities.CCryptography cryptography;
			// Stays -1 unless execution reaches the end of the try block.
			int status = -1;
			int transID = 0;
			int serverID = 0;
			// The result table of each query that is added only when its condition holds: -1 when it was not added.
			int supplementTable = -1, serverTable = -1, customPropertyTable = -1, folderTable = -1;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
				dbManager = new Wrench_Utilities.CDBManager(ref moBaton);
				cryptography = new Wrench_Utilities.CCryptography(ref moBaton);

				// Work needs a first row in the transmittal table and a non-empty DOC_DETAILS
				// table; an empty or missing input skips straight to SUCCESS.
				if (oDsTransInfo != null && oDsTransInfo.Tables.Count > 0 && oDsTransInfo.Tables[0].Rows.Count > 0 && transmittalDocumentRelatedDetails != null && transmittalDocumentRelatedDetails.Tables.Count > 0 && transmittalDocumentRelatedDetails.Tables.Contains("DOC_DETAILS") && transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows.Count > 0)
				{
					// ToString on a DBNull gives an empty string, so TryParse fails and leaves 0,
					// which the > 0 checks below treat as absent.
					int.TryParse(oDsTransInfo.Tables[0].Rows[0]["TRANS_ID"].ToString(), out transID);
					int.TryParse(oDsTransInfo.Tables[0].Rows[0]["SERVER_ID"].ToString(), out serverID);

					//Defining a string params for SQL Functions
					lstReplacements = new List<string>();
					// Field<int> throws on a null or non-int IDOC_ID, which sends control to the
					// outer catch; ids 12 and 15 give "12,15". DOC_DETAILS has rows at this point,
					// so the string is never empty, and the two queries below always take result
					// indices 0 and 1.
					distinctNeededDocumentIdsQueryFilter = string.Join(",", transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].AsEnumerable().Select(r => r.Field<int>("IDOC_ID")));
					if (!string.IsNullOrWhiteSpace(distinctNeededDocumentIdsQueryFilter))
					{
						//Query for getting the distinct document VR
						lstReplacements.Add(distinctNeededDocumentIdsQueryFilter.ToString());
						// lstMessages holds SQL statements, and each statement's position becomes
						// its result table index; the code below relies on GetData returning one
						// table per statement in this order.
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_DOC_VERSION_FOR_MIN_AND_MAX_VR, lstReplacements));
						//Query for getting the document list data
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_DOC_RELATED_ATTRIBUTES, lstReplacements));
					}

					if (transID > 0)
					{
						lstReplacements = null;
						lstReplacements = new List<string>();
						lstReplacements.Add(transID.ToString());
						//Query for getting the transmittal supplement document list data
						supplementTable = lstMessages.Count;
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_SUPPLEMENT_DOC_RELATED_ATTRIBUTES, lstReplacements));
					}

					if (serverID > 0)
					{
						lstReplacements = null;
						lstReplacements = new List<string>();
						lstReplacements.Add(serverID.ToString());
						//Query for getting the transmittal incoming document list data
						serverTable = lstMessages.Count;
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_INCOMING_DOC_RELATED_ATTRIBUTES, lstReplacements));
					}
					if (transID > 0 && !string.IsNullOrWhiteSpace(documentCustomPropertyColumnsToMap))
					{
						// Clear empties whichever list was assigned last, whether initial,
						// supplement or server, before refilling it.
						lstReplacements.Clear();
						lstReplacements.Add(transID.ToString());
						lstReplacements.Add(documentCustomPropertyColumnsToMap);
						//Query for getting the transmittal supplement custom property list values
						customPropertyTable = lstMessages.Count;
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_SUPPLEMENT_DOC_CUST_PROPERTY_LOV_VALUES, lstReplacements));
					}
					if (transID > 0 && !string.IsNullOrWhiteSpace(documentCustomPropertyColumnsToMap))
					{
						lstReplacements.Clear();
						string formattedLovVal = string.Empty;
						// Reads the configuration on each call and passes the resulting column
						// name or SQL fragment as the third replacement.
						FormattedCustomPropertyLovString(ref formattedLovVal);
						lstReplacements.Add(transID.ToString());
						lstReplacements.Add(documentCustomPropertyColumnsToMap);
						lstReplacements.Add(formattedLovVal);
						//Query for getting the incoming document's custom property list values
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_INCOMING_DOC_CUST_PROPERTY_LOV_VALUES, lstReplacements));
					}
					if (!string.IsNullOrWhiteSpace(distinctNeededDocumentIdsQueryFilter))
					{
						lstReplacements = null;
						lstReplacements = new List<string>();
						lstReplacements.Add(distinctNeededDocumentIdsQueryFilter.ToString());
						//Query for getting folder details
						folderTable = lstMessages.Count;
						lstMessages.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_FOLDER_FULL_PATH, lstReplacements));
					}

					getAdditionalDataForTransmittalDocDetailRow = dbManager.GetData(lstMessages, false);
					if (getAdditionalDataForTransmittalDocDetailRow != null && getAdditionalDataForTransmittalDocDetailRow.Tables.Count > 0)
					{
						// Setting IDOC_ID as the primary key makes each Merge update rows with a
						// matching document id and append rows with new ids. Duplicate IDOC_ID
						// values make this assignment throw, which lands in the outer catch.
						transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].PrimaryKey = new DataColumn[] { transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns["IDOC_ID"] };
						//Merge document id list data with common primary key column
						if (getAdditionalDataForTransmittalDocDetailRow.Tables[0].Rows.Count > 0)
						{
							// Merge matches columns by name, so renaming OBJECT_ID lets the
							// attribute rows line up with DOC_DETAILS on the key.
							getAdditionalDataForTransmittalDocDetailRow.Tables[0].Columns["OBJECT_ID"].ColumnName = "IDOC_ID";
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(getAdditionalDataForTransmittalDocDetailRow.Tables[0]);
						}
						//Merge transmittal supplement document list data with common primary key column
						if (getAdditionalDataForTransmittalDocDetailRow.Tables.Count > 1 && getAdditionalDataForTransmittalDocDetailRow.Tables[1].Rows.Count > 0)
						{
							// Result table 1 is merged without renaming, so its columns must
							// already include IDOC_ID to match rows by key.
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(getAdditionalDataForTransmittalDocDetailRow.Tables[1]);
						}
						//Merge transmittal incoming document list data with common primary key column
						if (supplementTable >= 0 && getAdditionalDataForTransmittalDocDetailRow.Tables[supplementTable].Rows.Count > 0)
						{
							// supplementTable is 0 or more only when transID was positive and the
							// supplement query was queued.
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(getAdditionalDataForTransmittalDocDetailRow.Tables[supplementTable]);
						}
						//Getting the server configured URL for Internal and External
						if (serverTable >= 0 && getAdditionalDataForTransmittalDocDetailRow.Tables[serverTable].Rows.Count > 0)
						{
							// Only the first row of the server result is read. A DBNull URL
							// becomes an empty string, which suppresses the matching link column
							// below.
							internalAtomURL = getAdditionalDataForTransmittalDocDetailRow.Tables[serverTable].Rows[0]["INTERNAL_ATOM_URL"].ToString();
							externalAtomURL = getAdditionalDataForTransmittalDocDetailRow.Tables[serverTable].Rows[0]["EXTERNAL_ATOM_URL"].ToString();
						}
						//Merge transmittal supplement or document list custom property values with common primary key column
						if (customPropertyTable >= 0 && getAdditionalDataForTransmittalDocDetailRow.Tables[customPropertyTable].Rows.Count > 0)
						{
							// customPropertyTable is set only when transID > 0 and custom property
							// columns were given.
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(getAdditionalDataForTransmittalDocDetailRow.Tables[customPropertyTable]);
						}
						//Merge folder details data with common primary key column
						if (folderTable >= 0 && getAdditionalDataForTransmittalDocDetailRow.Tables[folderTable].Rows.Count > 0)
						{
							//Remove columns from table that hold only null values
							try
							{
								// ToArray takes a snapshot, so columns can be removed inside the
								// loop without changing the collection being enumerated. Columns
								// that are null in every row are dropped so they do not overwrite
								// values already in DOC_DETAILS. The Merge that follows uses
								// preserveChanges false and MissingSchemaAction.Ignore, so columns
								// missing from DOC_DETAILS are ignored. The empty catch swallows
								// any failure in this folder step, so links are still built.
								DataColumn[] allColumn = getAdditionalDataForTransmittalDocDetailRow.Tables[folderTable].Columns.Cast<DataColumn>().ToArray();
								foreach (DataColumn column in allColumn)
								{
									// All() returns true for a table with no rows, but this block
									// is entered only when rows exist.
									if (getAdditionalDataForTransmittalDocDetailRow.Tables[folderTable].AsEnumerable().All(dr => dr.IsNull(column)))
									{
										getAdditionalDataForTransmittalDocDetailRow.Tables[folderTable].Columns.Remove(column as DataColumn);
									}
								}

								//Adding the folder full path column to document details table using the common column
								transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Merge(getAdditionalDataForTransmittalDocDetailRow.Tables[folderTable], false, MissingSchemaAction.Ignore);
							}
							catch
							{ }
						}
					}

					//Transmittal document list - create new column (Internal_Web_Link, External_Web_Link) with the server configured URL for Internal and External respectively and also restricting users from directly browsing document, instead going through document details page
					if (transmittalDocumentRelatedDetails != null && transmittalDocumentRelatedDetails.Tables.Count > 0 && transmittalDocumentRelatedDetails.Tables.Contains("DOC_DETAILS") && transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows.Count > 0)
					{
						// These are reused across rows; each row overwrites both before use.
						string encodedConcatenatedDocDetailsString = string.Empty;
						string documenOpenLinkString = string.Empty;

						//Create a new column for placing the constructed webLink
						if (!string.IsNullOrWhiteSpace(internalAtomURL))
						{
							// Columns.Add throws DuplicateNameException if DOC_DETAILS already has
							// this column, and the outer catch records it.
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns.Add("INTERNAL_WEB_LINK", typeof(string));
						}
						if (!string.IsNullOrWhiteSpace(externalAtomURL))
						{
							transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Columns.Add("EXTERNAL_WEB_LINK", typeof(string));
						}

						// Iterates over all rows, including any that the merges appended.
						for (int row = 0; row < transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows.Count; row++)
						{
							//Get the concatenated document details row and encrypt it for restricting user from guessing document ID
							encodedConcatenatedDocDetailsString = "DocumnetID=" + transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["IDOC_ID"] + "_ATOM_RevisionNo=" + transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["INT_REV_NO"] + "_ATOM_GenoKey=-1_ATOM_ViewID=-1_ATOM_VersionNo=" + transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["VERSION_NO"];
							// For IDOC_ID 12, INT_REV_NO 2 and VERSION_NO 3, the plain text
							// carries 12, 2 and 3, with the two fixed fields at -1, joined by
							// _ATOM_ separators. It is trimmed and encrypted once, and both links
							// use the same cipher text. A missing INT_REV_NO or VERSION_NO column
							// throws into the outer catch.
							encodedConcatenatedDocDetailsString = cryptography.EncryptString(encodedConcatenatedDocDetailsString.Trim());
							if (!string.IsNullOrWhiteSpace(internalAtomURL))
							{
								// UrlEncode keeps the encrypted text valid as a query value.
								// DOC_NO becomes the visible anchor text, and the cell gets the
								// whole anchor element.
								documenOpenLinkString = "<a href=\"" + internalAtomURL + "/DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(encodedConcatenatedDocDetailsString) + "\">" + transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["DOC_NO"] + "</a>";
								transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["INTERNAL_WEB_LINK"] = documenOpenLinkString;
							}
							if (!string.IsNullOrWhiteSpace(externalAtomURL))
							{
								documenOpenLinkString = "<a href=\"" + externalAtomURL + "/DocumentDetails/DisplayDocumentDetails?DocumentID=" + HttpUtility.UrlEncode(encodedConcatenatedDocDetailsString) + "\">" + transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["DOC_NO"] + "</a>";
								transmittalDocumentRelatedDetails.Tables["DOC_DETAILS"].Rows[row]["EXTERNAL_WEB_LINK"] = documenOpenLinkString;
							}
						}
					}
				}

				// Reached both after the enrichment and when the input guard skipped all work.
				status = (int)Wrench_Shared.CEnumerator.ProcessStatus.SUCCESS;
			}
			catch (Exception ex)
			{
				// Replaces the statement list with the exception text for the message; status
				// stays -1.
				lstMessages = new List<string>();
				lstMessages.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.NotificationMessage.GET_TRANSMITTAL_DOCUMENT_LIST_RELATED_ERROR, lstMessages, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERR, null);
			}
			finally
			{
				// Runs on every exit, pairing with the START mark.
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				oDiagnostics = null;
				lstReplacements = null;
				lstMessages = null;
			}

			return status;
		}

		/// <summary>
		/// Uses a new CDBManager on each call to read FORMAT_CUST_LOV from SYS_CONFIG; the value is
		/// -1 unless GetFieldValue writes a new one.
		/// </summary>
		public int FormatCustomPropertyLov()
		{
			int FormatLov = -1;
			Wrench_Utilities.CDBManager oDbManager = new Wrench_Utilities.CDBManager(ref moBaton);
			oDbManager.GetFieldValue("SYS_CONFIG", "FORMAT_CUST_LOV", ref FormatLov);
			return FormatLov;
		}

		/// <summary>
		/// The first two cases give a bare column name and the next two give stored SQL
		/// expressions. Any value that matches none of the four, including an unset configuration,
		/// gets the default format fragment.
		/// </summary>
		public void FormattedCustomPropertyLovString(ref string Value)
		{
			switch (FormatCustomPropertyLov())
			{
				case (int)Wrench_Shared.CEnumerator.CustomPropertyLovFormatType.LOV_VALUE:
					Value = "LOV_VALUE";
					break;
				case (int)Wrench_Shared.CEnumerator.CustomPropertyLovFormatType.DESCRIPTION:
					Value = "LOV_DESCRIPTION";
					break;
				case (int)Wrench_Shared.CEnumerator.CustomPropertyLovFormatType.VALUE_WITH_DESCRIPTION:
					Value = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_INCOMING_VAL_WITH_DESC);
					break;
				case (int)Wrench_Shared.CEnumerator.CustomPropertyLovFormatType.DESCRIPTION_WITH_VALUE:
					Value = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_INCOMING_DESC_WITH_VAL);
					break;
				default:
					Value = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.NOTIFICATIONS, (int)Wrench_Shared.CEnumerator.SQL.GET_TRANS_INCOMING_DEFAULT_LOV_FORMAT);
					break;
			}
		}
	}
}
