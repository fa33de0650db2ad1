/*
 * Validation, time-zone and cache helpers for the partial CUtility class, all sharing the moBaton
 * context. Each method opens a CDiagnostics on moBaton, logs Entry first and logs Exit in a
 * finally block. Most report problems by adding messages to moBaton.Messages and returning false
 * or Failure. IsValidGroup and the three cache validation and write methods catch exceptions into
 * a message; the other methods let exceptions propagate. For caching, a caller fills one
 * INPUT_MAIN row of the DataSet from GetSchemaCreateCache and passes it to CreateCache.
 * CreateCache validates it through ValidateCreateCache and ValidateDataCreateCache, then updates
 * or inserts a CACHE_DETAILS row for the logged-in user.
 */
namespace PelvaNix
{
	using System;
	using System.Data;
	using Wrench_SQLBank;
	using Wrench_Shared;
	using Wrench_DataContract.Utilities;
	using Wrench_MessageBank;
	using Wrench_Utilities;
    using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// CUtility.cs
	/// Validates if the user is a valid user
	/// </summary>
	public partial class CUtility
	{
		/// <summary>
		/// This function validates if the user is a valid user
		/// </summary>
		/// <param name="sLoginName"></param>
		/// <returns></returns>
		public bool IsValidUser(string sLoginName)
		{
			// The diagnostics object is created before the try, so the finally block can log Exit
			// after every early return.
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			DataSet dsUserDetails = null;
			List<string> lstParams = null;
			// Both validity dates start at DateTime.MinValue. TryParse also gives MinValue for an
			// empty or unparsable column, and the checks below treat that as no limit on that
			// side.
			DateTime oValidFromDate = new DateTime();
			DateTime oValidToDate = new DateTime();
			DateTime oDateTime = DateTime.Now;
			bool bRetVal = false;
			List<SQL> oSQLCollection = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// sLoginName must not be null, because Equals is called on it and this method has
				// no catch. An empty name adds a message and returns false before any database
				// call.
				if (sLoginName.Equals(string.Empty))
				{
					this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_VALID_LOGIN_NAME_REQD.GetHashCode(), null));
					return bRetVal;
				}

				Wrench_Utilities.CDBManager oUtilitiesDBMgr = new CDBManager(ref this.moBaton);
				lstParams = new List<string>();
				oSQLCollection = new List<SQL>();
				dsUserDetails = new DataSet();

				lstParams.Add(sLoginName);
				// USER_SELECT is looked up by its code and run with the login name as its only
				// parameter. The first row of the first table is then read as the user's record.
				oSQLCollection.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.USER, CEnumerator.SQLCodes.USER_SELECT.GetHashCode()), Parameter = lstParams });

				dsUserDetails = oUtilitiesDBMgr.GetData(oSQLCollection);

				// A null result or a DataSet with no tables is reported as the user being
				// unavailable. The next check handles the other case, where the query ran but
				// matched no row.
				if (dsUserDetails == null || dsUserDetails.Tables.Count == 0)
				{
					this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER, MessageCodes.USER_UNAVAILABLE.GetHashCode(), null));
					return bRetVal;
				}

				if (dsUserDetails.Tables[0].Rows.Count < 1)
				{
					this.moBaton.Messages.Add(CMsgManager.GetMessage(default(CEnumerator.Modules), MessageCodes.UTILITY_USER_INVALID.GetHashCode(), null));
					return bRetVal;
				}

				//If the user is found but not valid
				if (dsUserDetails.Tables[0].Rows[0]["USERDISABLED"].ToString().Equals("1"))
				{
                    // Only the exact text "1" counts as set. A disabled user whose IS_DELETED is
                    // also "1" gets the deactivated-by-user message, with the login name as its
                    // parameter. Any other disabled user gets the deactivated-by-admin message
                    // with the stored USER_NAME.
                    if (dsUserDetails.Tables[0].Rows[0]["IS_DELETED"].ToString().Equals("1"))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(default(CEnumerator.Modules), MessageCodes.UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_USER.GetHashCode(), lstParams));
                    }
                    else
                    {
                        // A new list is built so that the admin message receives USER_NAME from
                        // the row, not the login name held in the earlier list.
                        lstParams = new List<string>();

                        lstParams.Add(dsUserDetails.Tables[0].Rows[0]["USER_NAME"].ToString());
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(default(CEnumerator.Modules), MessageCodes.UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_ADMIN.GetHashCode(), lstParams));
					}

					return bRetVal;
				}

				// The window check runs only when VALID_FROM or VALID_TO is non-empty.
				// DBNull.ToString gives an empty string, so a user with neither date skips the
				// check and is accepted.
				if (!dsUserDetails.Tables[0].Rows[0]["VALID_FROM"].ToString().Equals(string.Empty)
					|| !dsUserDetails.Tables[0].Rows[0]["VALID_TO"].ToString().Equals(string.Empty))
				{
					// TryParse reads the column text with the current culture's date format.
					DateTime.TryParse(dsUserDetails.Tables[0].Rows[0]["VALID_FROM"].ToString(), out oValidFromDate);

					DateTime.TryParse(dsUserDetails.Tables[0].Rows[0]["VALID_TO"].ToString(), out oValidToDate);

					//If validity to date is null
                    if (oValidToDate == DateTime.MinValue)
                    {
                        oValidToDate = DateTime.MaxValue; //Set to maxvalue
                    }
                    else // Validity to date is set to the last second of the date
                    {
                        // VALID_TO is made inclusive by moving it to 23:59:59 of its day. A stored
                        // midnight value therefore still accepts the user for the whole of that
                        // last day. A VALID_TO that already has a time of day is shifted by the
                        // same amount.
                        oValidToDate = oValidToDate.AddHours(23);
                        //Add the mins
                        oValidToDate = oValidToDate.AddMinutes(59);
                        //Add the seconds
                        oValidToDate = oValidToDate.AddSeconds(59);
                    }

                    // The user is rejected only when now falls before VALID_FROM or after the
                    // adjusted VALID_TO. With only VALID_TO set, VALID_FROM stays at MinValue and
                    // never blocks.
                    if (oValidFromDate > oDateTime || oValidToDate < oDateTime)
                    {
                        lstParams = new List<string>();

                        lstParams.Add(dsUserDetails.Tables[0].Rows[0]["USER_NAME"].ToString());
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(default(CEnumerator.Modules), MessageCodes.UTILITY_USER_INVALID_DELETED.GetHashCode(), lstParams));

                        return bRetVal;
                    }
				}


				bRetVal = true;
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;

				dsUserDetails = null;
				lstParams = null;
				oSQLCollection = null;
			}
			return bRetVal;
		}

		public bool IsValidTimeZone(string TimeZoneID)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			bool bRetVal = false;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// The set of installed time-zone IDs is rebuilt from the operating system's list
				// on every call. HashSet<string> uses the default ordinal, case-sensitive
				// comparer, so the ID must match exactly. A null ID is not contained, so it gets
				// the invalid-time-zone message rather than an exception.
				HashSet<string> validTz = new HashSet<string>(
					TimeZoneInfo.GetSystemTimeZones().Select(tz => tz.Id));

				if (!validTz.Contains(TimeZoneID))
				{
					this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_TIMEZONE_INVALID.GetHashCode(), null));

					return bRetVal;
				}

				bRetVal = true;
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
			}

			return bRetVal;
		}

		public bool IsValidGroup(int iGroupCode)
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			DataSet dsGroupDetails = null;
            List<string> lstParams = null;
            List<string> lstExceptions = null;
			bool bRetValue = false;
			string sSQL = string.Empty;
			int iCount = -1;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (iGroupCode <= 0)
				{
					this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GROUP, MessageCodes.VAL_GROUP_CODE_INVALID.GetHashCode(), null));
				}

				Wrench_Utilities.CDBManager oUtilitiesDBMgr = new CDBManager(ref this.moBaton);
				dsGroupDetails = new DataSet();
                lstParams = new List<string>();
                lstParams.Add(iGroupCode.ToString());

				// This GetSQL overload takes the group code as a parameter and returns SQL text
				// built from GROUP_SELECT. That text is run directly, not as a query with a
				// separate parameter list as in IsValidUser.
				sSQL = CSQLManager.GetSQL(CEnumerator.Modules.USER, CEnumerator.SQLCodes.GROUP_SELECT.GetHashCode(), lstParams);
				dsGroupDetails = oUtilitiesDBMgr.GetData(sSQL);

				// No rows leaves the result false without adding a message.
				if (dsGroupDetails == null || dsGroupDetails.Tables.Count <= 0 || dsGroupDetails.Tables[0].Rows.Count <= 0)
				{
					return bRetValue;
				}
				// The query must return a COUNT column. A value that does not parse becomes 0
				// through TryParse, and any count of 0 or below gives false; a COUNT of 1 gives
				// true.
				int.TryParse(dsGroupDetails.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);

				if (iCount <= 0)
				{
					return bRetValue;
				}

				bRetValue = true;
			}
			catch (Exception ex)
			{
				// A missing COUNT column or a database error ends up here as a
				// UTILITY_ERR_EXCEPTION message with the exception text, and false is returned.
				lstExceptions = new List<string>();
				lstExceptions.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_ERR_EXCEPTION.GetHashCode(), lstExceptions));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
				dsGroupDetails = null;
                lstParams = null;
				lstExceptions = null;
			}

			return bRetValue;
		}

		public string ConvertTimeZone(string sDateTme, TimeZoneInfo tSourceTimeZone, TimeZoneInfo tDestinationTimeZone)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			string sRetVal = sDateTme;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// TimeZoneInfo does not overload !=, so this compares references. Passing the same
				// instance returns the input string untouched. Two separate instances of one zone
				// still go through ConvertTime, which keeps the clock time.
				if (tSourceTimeZone != tDestinationTimeZone)
				{
					// Convert.ToDateTime parses with the current culture and ToString formats with
					// it too, so the layout of the output can differ from the input. An unparsable
					// string throws FormatException, which this method does not catch.
					sRetVal = TimeZoneInfo.ConvertTime(Convert.ToDateTime(sDateTme), tSourceTimeZone, tDestinationTimeZone).ToString();
				}
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
			}

			return sRetVal;
		}


		public DateTime ConvertTimeZone(DateTime dDateTime, TimeZoneInfo tSourceTimeZone, TimeZoneInfo tDestinationTimeZone)
		{
			Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			DateTime dRetVal = dDateTime;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// ConvertTime throws ArgumentException in two cases: dDateTime.Kind is Utc but the
				// source zone is not UTC, or Kind is Local but the source zone is not the local
				// zone. An Unspecified value is read as source-zone time.
				if (tSourceTimeZone != tDestinationTimeZone)
				{
					dRetVal = TimeZoneInfo.ConvertTime(dDateTime, tSourceTimeZone, tDestinationTimeZone);
				}
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
			}

			return dRetVal;
		}

		#region "Cache"
		/// <summary>
		/// This function will get the schema file for creating cache 
		/// </summary>
		/// <returns></returns>
		public DataSet GetSchemaCreateCache()
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			DataSet dsRetVal = null;
			DataTable dtInput = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				CTools oTools = new CTools(ref this.moBaton);
				dtInput = new DataTable();
				dsRetVal = new DataSet();

				// INPUT_MAIN
				dtInput.TableName = "INPUT_MAIN";

				// The columns are the ones CreateCache reads from INPUT_MAIN: CACHE_TYPE and
				// CACHE_ITEM_TYPE as integers, and CACHE_VALUE and CACHE_ITEM_ID as strings.
				oTools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_VALUE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_ITEM_ID", CEnumerator.DBManager.DataTypes.String, true);

				dsRetVal.Tables.Add(dtInput);
				// Because PROCESS_ID is the primary key, adding a second row with the same
				// PROCESS_ID is rejected by the DataTable. Only row 0 is read later.
				dsRetVal.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsRetVal.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
				dtInput = null;
			}

			return dsRetVal;
		}

		/// <summary>
		/// This function validates the data for creating cache
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateDataCreateCache(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
			string sTableName = string.Empty;
			string sNotNullColumns = string.Empty;
			string sColumnList = string.Empty;
            List<CMessage> lstMessages = null;
            List<string> lstExceptions = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// A null DataSet skips every check, adds UTILITY_CREATE_CACHE_INP_NULL and leaves
				// the result at Failure.
				if (oDsInput != null)
				{
                    // Messages from ValidateInputDataTable collect in this local list. The finally
                    // block copies them to moBaton.Messages, so they are kept even if an exception
                    // follows.
                    lstMessages = new List<CMessage>();

					if (oDsInput.Tables.Count < 1)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_INVALID_DATASET.GetHashCode(), null));

						return eRetVal;
					}

					CTools oTools = new CTools(ref this.moBaton);

					sTableName = "INPUT_MAIN";

                    // Both strings are comma-separated INPUT_MAIN column names, given to
                    // CTools.ValidateInputDataTable as its not-null list and its column list.
                    // Success depends only on that call returning true.
                    sNotNullColumns = "PROCESS_ID,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_VALUE,CACHE_ITEM_ID";

                    sColumnList = "PROCESS_ID,CACHE_TYPE,CACHE_ITEM_TYPE,CACHE_VALUE";

					if (oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITIES, ref lstMessages, ref oDsInput, sTableName, sNotNullColumns, sColumnList))
					{
						eRetVal = CEnumerator.ReturnCode.Success;
					}
				}
				else
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_CREATE_CACHE_INP_NULL.GetHashCode(), null));
				}
			}
			catch (Exception ex)
			{
				lstExceptions = new List<string>();
				lstExceptions.Add(ex.Message);
				this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_ERR_EXCEPTION.GetHashCode(), lstExceptions));
			}
			finally
			{
				if (lstMessages != null && lstMessages.Count > 0)
				{
					moBaton.Messages.AddRange(lstMessages);
				}

				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				lstExceptions = null;
				lstMessages = null;
				oDiag = null;
			}

			return eRetVal;
		}

		/// <summary>
		/// This function validates the data for creating cache
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		private CEnumerator.ReturnCode ValidateCreateCache(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
			List<string> lstExceptions = null;
			int iCacheType = -1;
			int iCacheItemType = -1;
			bool bValid = true;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				// A null DataSet, no tables, no INPUT_MAIN table or an empty INPUT_MAIN all give
				// the same UTILITY_CREATE_CACHE_INP_NULL message before any deeper check.
				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
					|| oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_CREATE_CACHE_INP_NULL.GetHashCode(), null));
					return eRetVal;
				}

				if (ValidateDataCreateCache(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					return eRetVal;
				}

				// Read the type values
				int.TryParse(oDsInput.Tables[0].Rows[0]["CACHE_TYPE"].ToString(), out iCacheType);
				// int.TryParse leaves 0 for a DBNull (empty text) or non-numeric value. Such input
				// passes the enum checks below only when 0 is a defined member.
				int.TryParse(oDsInput.Tables[0].Rows[0]["CACHE_ITEM_TYPE"].ToString(), out iCacheItemType);

				// If it's not defined in the enum, Throw an error message
				if (!System.Enum.IsDefined(typeof(CEnumerator.Utilities.CacheType), iCacheType))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_CREATE_CACHE_INV_TYPE.GetHashCode(), null));
					bValid = false;
				}

                // If it's not defined in the enum, Throw an error message
                if (!System.Enum.IsDefined(typeof(CEnumerator.Utilities.CacheItemType), iCacheItemType))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_CREATE_CACHE_ID_INV_TYPE.GetHashCode(), null));
                    bValid = false;
                }

                // Both enum checks always run, so input with two bad types gets both messages in
                // one call. Success is returned only when neither check failed.
                if (bValid)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                lstExceptions = new List<string>();
                lstExceptions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_ERR_EXCEPTION.GetHashCode(), lstExceptions));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lstExceptions = null;
                oDiag = null;
            }

			return eRetVal;
		}

		/// <summary>
		/// This function creates cache
		/// </summary>
		/// <param name="oDsInput"></param>
		/// <returns></returns>
		public CEnumerator.ReturnCode CreateCache(DataSet oDsInput)
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
			CDBManager oUtilitiesDBMgr = null;
			DataSet dsParams = null;
            List<string> lstExceptions = null;
            List<string> lstParams = null;
			string sSetClause = string.Empty;
			string sSQL = string.Empty;
			string sCacheVal = string.Empty;
			string sCacheItemId = string.Empty;
			int iCacheType = -1;
			int iCacheItmType = -1;
			int iInsertedId = -1;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
					|| oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_CREATE_CACHE_INP_NULL.GetHashCode(), null));
					return eRetVal;
				}

				// ValidateCreateCache checks the table shape, the required columns and both enum
				// types. Any failure there has already placed its messages on moBaton.
				if (ValidateCreateCache(oDsInput) == CEnumerator.ReturnCode.Failure)
				{
					return eRetVal;
				}

				// A DBNull CACHE_ITEM_ID becomes an empty string through ToString. That empty
				// string is what selects the paths below that leave out the item ID.
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_TYPE"].ToString(), out iCacheType);
				int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_ITEM_TYPE"].ToString(), out iCacheItmType);
                sCacheItemId = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_ITEM_ID"].ToString();
				sCacheVal = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CACHE_VALUE"].ToString();
                
				dsParams = new DataSet();

				// The existence filter matches msLoginName from moBaton together with the cache
				// type and item type, so each user has separate entries. CACHE_ITEM_ID joins the
				// filter only when it is non-empty.
				CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref dsParams, "CACHE_TYPE", CEnumerator.DBManager.DataTypes.Int, iCacheType.ToString(), CEnumerator.DBManager.DBOperators.Equals);
				CSQLManager.MakeParm(ref dsParams, "CACHE_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int, iCacheItmType.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                if (sCacheItemId.Length > 0)
                {
                    CSQLManager.MakeParm(ref dsParams, "CACHE_ITEM_ID", CEnumerator.DBManager.DataTypes.String, sCacheItemId, CEnumerator.DBManager.DBOperators.Equals);
                }

                oUtilitiesDBMgr = new CDBManager(ref this.moBaton);

                // The row count in CACHE_DETAILS decides between update and insert. A second save
                // with the same login, types and item ID finds a row and updates its CACHE_VALUE
                // instead of adding another row.
                if (oUtilitiesDBMgr.GetRowCount("CACHE_DETAILS", "LOGIN_NAME", dsParams) > 0)
				{
					// The parameter DataSet is replaced so that the SET clause holds only
					// CACHE_VALUE. The match values go into lstParams in this order: SET clause,
					// login, cache type, item type and, when present, item ID.
					dsParams = new DataSet();

					CSQLManager.MakeParm(ref dsParams, "CACHE_VALUE", CEnumerator.DBManager.DataTypes.String, sCacheVal, CEnumerator.DBManager.DBOperators.Equals);

                    sSetClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParams);
					lstParams = new List<string>();

					lstParams.Add(sSetClause);
					lstParams.Add(moBaton.msLoginName);
					lstParams.Add(iCacheType.ToString());
					lstParams.Add(iCacheItmType.ToString());

                    if (sCacheItemId.Length > 0)
                    {
                        lstParams.Add(sCacheItemId);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, CEnumerator.SQLCodes.CACHE_UPDATE.GetHashCode(), lstParams);
                    }
                    else
                    {
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, CEnumerator.SQLCodes.CACHE_UPDATE_EXCLUDE_ITEM_ID.GetHashCode(), lstParams);
                    }
				}
				else
				{
					// A new CONFIG_CACHE_ID is requested from GetNextId with a count of 1 only on
					// the insert path, so an update uses no identifier.
					iInsertedId = this.GetNextId(CEnumerator.Utilities.Identifiers.CONFIG_CACHE_ID, 1);

					dsParams = new DataSet();

					CSQLManager.MakeParm(ref dsParams, "CONFIG_CACHE_ID", CEnumerator.DBManager.DataTypes.Int, iInsertedId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref dsParams, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref dsParams, "CACHE_TYPE", CEnumerator.DBManager.DataTypes.Int, iCacheType.ToString(), CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref dsParams, "CACHE_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int, iCacheItmType.ToString(), CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref dsParams, "CACHE_VALUE", CEnumerator.DBManager.DataTypes.String, sCacheVal, CEnumerator.DBManager.DBOperators.Equals);
					CSQLManager.MakeParm(ref dsParams, "CACHE_ITEM_ID", CEnumerator.DBManager.DataTypes.String, sCacheItemId, CEnumerator.DBManager.DBOperators.Equals);

					sSQL = CSQLManager.GetSQL("CACHE_DETAILS ", dsParams);
				}

				// An empty sSQL runs nothing and returns Failure. Otherwise Success requires
				// ExecuteSQL to report Success.
				if (sSQL.Length > 0 && oUtilitiesDBMgr.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Success)
				{
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
			}
			catch (Exception ex)
			{
				lstExceptions = new List<string>();
				lstExceptions.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, MessageCodes.UTILITY_ERR_EXCEPTION.GetHashCode(), lstExceptions));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
				oUtilitiesDBMgr = null;
				dsParams = null;

				lstExceptions = null;
                lstParams = null;
			}

			return eRetVal;
		}

		/// <summary>
		/// This function will get the schema file for deleting cache 
		/// </summary>
		/// <returns></returns>
		public DataSet GetSchemaDeleteCache()
		{
			CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
			DataSet dsRetVal = null;
			DataTable dtInput = null;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

				CTools oTools = new CTools(ref this.moBaton);
				dtInput = new DataTable();
				dsRetVal = new DataSet();

				// INPUT_MAIN
				dtInput.TableName = "INPUT_MAIN";

				// The schema has the create schema's columns without CACHE_VALUE, and PROCESS_ID
				// is again the primary key.
				oTools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref dtInput, "CACHE_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int);
				oTools.AddInputDataColumn(ref dtInput, "CACHE_ITEM_ID", CEnumerator.DBManager.DataTypes.String, true);

				dsRetVal.Tables.Add(dtInput);
				dsRetVal.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsRetVal.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

				oDiag = null;
				dtInput = null;
			}

			return dsRetVal;
		}

		#endregion
	}
}
