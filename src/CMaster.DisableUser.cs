/*
 * Disables a user account and runs the checks that decide whether the disable may go ahead.
 * DisableUser reads the request and calls ValidateDisableUser, which checks the caller's rights
 * and origin access and blocks the disable if the user is a default or super user. DisableUser
 * then builds one or two SQL statements, depending on whether personal data is cleared, and runs
 * them together. After that it writes an audit entry and force-releases every login session of the
 * user. Both methods report problems by adding messages to the shared moBaton and return a
 * ReturnCode instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{

	/// <summary>
	/// Implements master functions.
	/// </summary>
	public partial class CMaster
	{
		#region "-- Local Variables --"
		#endregion

		#region Operations

		#region DisableUser Function
		/// <summary>
		/// Disable the user, it will take USER_ID from oDisableUser
		/// </summary>
		/// <param name="oDisableUser"></param>
		/// <returns></returns>
		public Wrench_Shared.CEnumerator.ReturnCode DisableUser(Wrench_DataContract.Master.DisableUser oDisableUser)
		{
			Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = null;
			string sSQL = string.Empty;
			// Starts as Failure, so every early return below reports Failure unless the audit step
			// has already changed it to Warning.
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;


			List<string> sMessage = null;
			List<string> sParams = null;
			// Holds the identifier from GetNextId. It is used only to build the anonymised user
			// name and the log description.
			int iSQL = -1;
			int iUserId = -1;
			bool bClearPersonalData = false;
			List<string> sSQLList = null;
			DataSet dsData = null;
			DataSet dsTemp = null;

			string sUserName = string.Empty;
			string sFieldName = string.Empty;
			string sLoginName = string.Empty;
			
			List<string> AuditChange = null;
			string sauMessages = string.Empty;

			#region Constants

			CAccessControl ocAccessControl = null;

			// Filled from each session row in turn during the session release loop.
			int iLoginId = -1;


			#endregion

			try
			{
				// The matching End trigger is in the finally block, so it also runs after the
				// early returns inside this try.
				oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

				// USER_ID is nullable, so this check must come before .Value is read below. A
				// missing id and an id below 1 both produce message 2.
				if (oDisableUser == null || oDisableUser.USER_ID == null)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 2, null, 1));
					return eRetVal;
				}
				iUserId = oDisableUser.USER_ID.Value;

				//Optional
				if (oDisableUser.CLEAR_PERSONAL_DATA != null)
				{
					// CLEAR_PERSONAL_DATA is nullable. When it is null, the flag stays false and
					// the lighter disable path runs.
					bClearPersonalData = oDisableUser.CLEAR_PERSONAL_DATA.Value;
				}

				//Add User ID Validation
				if (iUserId < 1)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 2, null, 1));
					return eRetVal;
				}

				//Validate UserId
				if (ValidateDisableUser(iUserId) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
					{ return eRetVal; }

				// Created only after input and rights validation have passed, so rejected requests
				// never open a DB manager here.
				oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

				//Get Login Name 
				sParams = new List<string>();
				sParams.Add(oDisableUser.USER_ID.ToString());
				// Template 114 is the same user lookup that ValidateDisableUser already ran. Here
				// it is read again to get the login name that the session release needs.
				dsTemp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 114, sParams));

				if (dsTemp == null || dsTemp.Tables.Count == 0 || dsTemp.Tables[0].Rows.Count == 0)
				{
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 406, null, 1));
					return eRetVal;
				}

				string USER_NAME = dsTemp.Tables[0].Rows[0]["USER_NAME"].ToString();
				// Kept for the session query near the end. It must be read now, before the update
				// replaces the user's name.
				sLoginName = dsTemp.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

				//Start SQL List
				sSQLList = new List<string>();


				//FLow: DisableUSer - Clear Personal Data
				if (bClearPersonalData == true)
				{
					// The new identifier makes the replacement name. For example, 17 gives
					// USER_NAME "User17" and the log text "User17 disabled.".
					iSQL = GetNextId(Wrench_Shared.CEnumerator.Masters.Identifiers.DisabledUserID);

					
					//Update USER_MSTR
					dsData = new DataSet();
					// Each MakeParm with a null value adds a column to the SET list below so that
					// the column is cleared. Columns given a value are overwritten instead.
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "EXT_MAIL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					#region Set Image field to NULL
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "IMAGE_FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					#endregion


					



					//Clear Password and others...
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "PASSWORD", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ADD1", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ADD2", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ADD3", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "ADD4", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "CITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "PIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "PHONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "MOBILE_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "COUNTRY_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "MOBILE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "NATIONALITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "FAX", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);


					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "USER_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, "User" + iSQL, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					// The same three disable columns (USERDISABLED, DISABLED_BY, DISABLED_ON) are
					// also set in the other branch, so both paths mark the account the same way.
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "USERDISABLED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);


					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "EXT_MAIL_PWD", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "SIGN_FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					
					
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "INITIAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					// Records the id of the caller, taken from moBaton, not the id of the user
					// being disabled.
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DISABLED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DISABLED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Date), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);


					sParams = new List<string>();
					// For template 1014 the first parameter is the SET text built from dsData and
					// the second is the user id. The else branch passes the same two items in the
					// same order.
					sParams.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsData));
					sParams.Add(iUserId.ToString());

					sSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 1014, sParams));


					//Insert USER_LOG
					dsData = new DataSet();
					// dsData is replaced by a new DataSet, so the log insert contains only the
					// DESCRIPTION column and none of the cleared fields.
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, "User" + iSQL + " disabled.", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					sParams = new List<string>();
					sParams.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsData));
					sParams.Add(iUserId.ToString());
					// The same value 88 is passed to LogOperation below and to CheckSecurity in
					// ValidateDisableUser.
					sParams.Add(88.ToString());

					sSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 1067, sParams));
				}

				#region Flow :: DisableUser - Not Clear Personal Data
				else
				{
					// dsData has not been assigned on this path and is still null when it is
					// passed by ref to MakeParm.
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "USERDISABLED", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DISABLED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
					Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DISABLED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Date), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

					sParams = new List<string>();
					sParams.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsData));
					sParams.Add(iUserId.ToString());

					sSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 1014, sParams));
				}
				#endregion


				#region Log Operation

				if (sSQLList.Count > 0)
				{
					// All queued statements go to ExecuteSQL in one call. If it fails, the method
					// returns Failure before any auditing or session release.
					if (oDBManager.ExecuteSQL(sSQLList) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						return eRetVal;
				}
				
				#region Logging
				// Records the disable flag changing from 0 to 1 before the audit entries are
				// collected from moBaton.
				oTools.AuditChange("USER_MSTR", "IS_USER_DISABLED", "0", "1", string.Empty);

				AuditChange = moBaton.AuditChange;
				// Joins the entries with spaces and drops one trailing semicolon. For example,
				// "a;" and "b;" become "a; b;" and then "a; b".
				sauMessages = string.Join(" ", AuditChange.ToArray());
				if (!string.IsNullOrEmpty(sauMessages) && (sauMessages.EndsWith(";")))
				{
					sauMessages = sauMessages.Remove(sauMessages.Length - 1, 1);
				}

				// If no audit text is left after the join, no audit log is written and eRetVal is
				// left unchanged.
				if (!string.IsNullOrEmpty(sauMessages))
				{
					// If writing the audit entry fails, the result becomes Warning and a message
					// is added, but the method carries on. The session release below keeps that
					// Warning instead of setting Success at the end.
					if (LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.Disable, 88, oDisableUser.USER_ID.Value, sauMessages) != Wrench_Shared.CEnumerator.ReturnCode.Success)
					{
						eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Warning;
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 206, null, 1));
					}
				}
				#endregion


				#region User Session Release
				sParams = new List<string>();
				sParams.Add(sLoginName.ToString());
				// Looks up the login rows by the login name read before the update, using template
				// 22 of the KernelAuthManager module.
				dsTemp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernelAuthManager, 22, sParams));//select login information

				if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
				{
					for (int iCount = 0; iCount < dsTemp.Tables[0].Rows.Count; iCount++)
					{
						// If LOGIN_ID does not parse, TryParse sets iLoginId to 0 and that value
						// is passed to the release call.
						Int32.TryParse(dsTemp.Tables[0].Rows[iCount]["LOGIN_ID"].ToString(), out iLoginId);

						ocAccessControl = new CAccessControl(ref moBaton);

						// Each session is logged out with the Forced type. The first failed
						// release stops the loop, and the method returns whatever eRetVal holds
						// then: Failure, or Warning if audit logging failed.
						if (ocAccessControl.ReleaseUsedLicense(iLoginId, Wrench_Shared.CEnumerator.AccessControl.LogOutType.Forced) != Wrench_Shared.CEnumerator.ReturnCode.Success)
						{
							return eRetVal;
						}
					}
				}

				// Success is set only once every step has finished, and it never replaces a
				// Warning from the audit step.
				if (eRetVal != Wrench_Shared.CEnumerator.ReturnCode.Warning)
					eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;

				#endregion

				#endregion

			}
			catch (Exception ex)
			{
				sMessage = new List<string>();
				sMessage.Add(ex.Message);
				// The exception text goes into a Common module message. eRetVal keeps its current
				// value, so an exception after the audit step can still return Warning.
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 1, sMessage, 1));
			}
			finally
			{
				oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
				oDiagnosis = null;
				oDBManager = null;
				sMessage = null;
				sParams = null;
				sSQLList = null;
			}
			return eRetVal;
		}

		/// <summary>
		/// Validation to Disable The User
		/// 1. User Id is Invalid
		/// 
		/// 2. Origin Wise Rights of the logged in user (When SYS_CONFIG enables Origin wise user account, not for Admin)
		/// 3. User is Default User of an Origin.
		/// 
		/// 4. User is Super User.
		/// 5. User is Default User of User Groups.
		/// </summary>
		/// <param name="iUserId"></param>
		/// <returns></returns>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateDisableUser(int iUserId)
		{
			// Failure is kept unless every check passes and the final block sets Success.
			Wrench_Shared.CEnumerator.ReturnCode eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
			Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
			CSecurity ocSecurity = new CSecurity(ref moBaton);

			DataSet ds = new DataSet();
			DataSet dsTemp = new DataSet();
			DataSet dsData = null;
			List<string> sMessage = null;
			List<string> sParam = null;

			bool bValidation = true;
			string sLoginName = string.Empty;
			string sUserName = string.Empty;
			string sSQL = string.Empty;
			string sFieldName = string.Empty;
			string sOriginName = string.Empty;
			int iOrigin = -1;
			int iOriginId = -1;
			int iDisableOriginWiseUser = -1;

			try
			{
				oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

				#region Admin Security
				// A caller who is not an admin needs Delete security on the User object. If access
				// is denied, the method returns with no message added here.
				if (oTools.IsAdminUser(moBaton.msLoginName) == false)
				{
					if (new CSecurity(ref moBaton).CheckSecurity(Wrench_Shared.CEnumerator.Objects.User, 88, Wrench_Shared.CEnumerator.Masters.Security.Delete, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allowed)
						return eRetVal;
				}
				#endregion Admin Security

				#region Check the UserId is Exists or not

				sParam = new List<string>();
				sParam.Add(iUserId.ToString());
				// The same template 114 lookup as in DisableUser. An unknown id ends validation at
				// once with message 3, naming "User ID".
				dsTemp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 114, sParam));

				if (dsTemp == null || dsTemp.Tables.Count == 0 || dsTemp.Tables[0].Rows.Count == 0)
				{
					bValidation = false;
					sMessage = new List<string>();
					sMessage.Add("User ID");
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 3, sMessage, 1));
					return eRetVal;
				}

				sLoginName = dsTemp.Tables[0].Rows[0]["LOGIN_NAME"].ToString();
				sUserName = dsTemp.Tables[0].Rows[0]["USER_NAME"].ToString();
				// If ORIGIN or ORIGIN_ID does not parse, TryParse sets the value to 0, and the
				// origin checks below then search for 0.
				Int32.TryParse(dsTemp.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);
				Int32.TryParse(dsTemp.Tables[0].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);
				#endregion

				#region If the LOGIN Name is not Admin then check for Origin Wise Rights
				// Separate from the IsAdminUser check above: only the login name "ADMIN", in any
				// letter case, skips the origin-rights checks.
				if (moBaton.msLoginName.ToUpper().Equals("ADMIN") == false)
				{
					// Origin rights are checked only when the SYS_CONFIG value read here equals 1.
					oDBManager.GetFieldValue<int>("SYS_CONFIG", "ENABLE_ORIGIN_WISE_USER_ACCOUNT", ref iDisableOriginWiseUser, null);
					if (iDisableOriginWiseUser == 1)
					{
						#region Validate Origin Wise Rights
						sParam = new List<string>();
						sParam.Add(3.ToString());
						sParam.Add(moBaton.iUserId.ToString());
						// Template 295 receives the value 3 and the caller's id, and returns the
						// origins the caller may act on.
						sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 295, sParam);
						ds = oDBManager.GetData(sSQL);

						if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
						{
							bValidation = false;
							moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 287, null, 1));
						}
						else if (ds.Tables[0].Select("ORIGIN = " + iOrigin.ToString()).Length == 0)
						{
							bValidation = false;
							moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 453, null, 1));
						}
						else if (ds.Tables[0].Select("ORIGIN_ID = " + iOriginId.ToString()).Length == 0)
						{
							bValidation = false;
							moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 454, null, 1));
						}
						#endregion
					}
				}
				#endregion

				#region Origin Id Validation

				#region Orgin Name Validation
				dsData = new DataSet();
				// The filter is DEFAULT_USER_ID equal to the user being disabled, and it is used
				// for both the row count and the origin-name lookup.
				Wrench_SQLBank.CSQLManager.MakeParm(ref dsData, "DEFAULT_USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);

				// A user named as DEFAULT_USER_ID of an origin cannot be disabled. A found name
				// blocks the disable and is shown in the message. An empty name means the user is
				// not a default user of any origin, as does no origin at all (no row is no fault).
				if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", dsData) > 0 && oDBManager.GetFieldValue<string>("ORIGIN", "ORIGIN_NAME", ref sOriginName, dsData) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
				{
					bValidation = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 46, null, 1));
				}
				else if (sOriginName != null && sOriginName.Length > 0)
				{
					bValidation = false;
					sParam = new List<string>();
					sParam.Add(sOriginName);
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 472, sParam, 1));
				}
				#endregion

				#endregion Origin Id Validation

				#region User is Super User
				//User is in the Super User Group
				sParam = new List<string>();
				sParam.Add(sLoginName);

				// Template 113 is looked up by login name. Any returned row blocks the disable and
				// adds messages 55 and 234.
				dsTemp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 113, sParam));

				if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
				{
					bValidation = false;
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 55, null, 1));
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 234, null, 1));
				}
				#endregion User is Super User

				#region User is Default User
				//User is Default User
				sParam = new List<string>();
				sParam.Add(iUserId.ToString());

				// Template 278 is looked up by user id. Each row names a group that has this user
				// as its default user.
				dsTemp = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 278, sParam));
				
				if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
				{
					//Only add the User is the Super User message till it's raised
					if (!moBaton.Messages.Contains(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 55, null, 1).Text))
					{
						moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 55, null, 1));
					}

					bValidation = false;
					sMessage = new List<string>();
					sMessage.Add(sUserName);
					// Joins the GROUP_DESC values with commas. For example, groups "Sales" and
					// "Ops" give "Sales,Ops" in message 231.
					sMessage.Add(string.Join(",", dsTemp.Tables[0].AsEnumerable().Select(s => s.Field<string>("GROUP_DESC").ToString()).ToArray<string>()));			//Get the Comma separated GROUP_DESC 
					moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 231, sMessage, 1));		//Assigned user to User Group.
				}
				#endregion User is Default User

				#region Final Return 
				// The checks after the user lookup only clear bValidation instead of returning.
				// This lets every problem found add its message before the single Failure result.
				if(bValidation == true)
				{ eRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success; }
				#endregion Final Return
			}
			catch (Exception ex)
			{
				sMessage = new List<string>();
				sMessage.Add(ex.Message);
				// An exception here is reported with module KernalAccessManager code 1, and the
				// result stays Failure.
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.KernalAccessManager, 1, sMessage, 1));
			}
			finally
			{
				// Runs on every path out of the try, including the early returns after the
				// security check and the user lookup.
				oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
				oDiagnosis = null;
				oDBManager = null;
				oTools = null;
				sMessage = null;
				sParam = null;
				ds = null;
				dsTemp = null;
			}

			return eRetVal;
		}
		#endregion DisableUser
		#endregion
	}
}
