/*
 * Validates minutes before they are reopened or rejected, and loads the details of a meeting's
 * minutes. Each method logs MethodBegin at its start and MethodEnd in its finally block. Each
 * opens a CDBManager on the shared moBaton and reports problems by adding to moBaton.Messages
 * rather than throwing. The validators run every check and collect every failure message. They
 * return BOOLTrue only when nothing failed, and NotSet for null input, a failed check or a caught
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.XPath;
using PelvaNix;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;

using Wrench_DataContract;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using System.Data.SqlClient;

namespace PelvaNix
{
	#region CMeeting CLASS

	public partial class CMeeting
	{
        #region "METHODS"

        #region "ValidateReopenMinutes"

        #region "ValidateReopenMinutes"
        /// <summary>
        ///     This method will check minute data. Any wrong data  will raise an error.     
        /// </summary>
        public CEnumerator.ReturnCode ValidateReopenMinutes(Minute oReOpenMinute)
        {
            /* Diagnosis Handling */
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The MethodEnd call in the finally block pairs with this one, so both are logged even
            // on the early return for a null minute.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            // Stays NotSet unless the final check finds bMeetingValidated still true; the caller
            // cannot tell a validation failure from an exception by this value alone.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NotSet;
            CDBManager oDatabaseManager = null;

            /* Safety handling */
            List<string> oErrorParams;
            List<string> oParams;
            // Starts true and is only ever cleared, so a later passing check cannot undo an
            // earlier failure, and several messages can pile up in one call.
            bool bMeetingValidated = true;
            DataSet oData = null;
            DataSet oUserTypeData = null;
            int iStatus = -1;
            string sDescription = string.Empty;

            // Any exception thrown inside this block, including from the queries, is turned into a
            // message by the catch below instead of reaching the caller.
            try
            {
                oDatabaseManager = new CDBManager(ref moBaton);

                /* Blank/incorrect data validation */
                if (oReOpenMinute == null)
                {
                    // A null minute gets a single message and NotSet; no query is run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MsgMeeting.mnErrorInvalid));
                    return eRetCode;
                }

                /* Obtain required data */
                oErrorParams = new List<string>();
                oParams = new List<string>();
                oParams.Add(oReOpenMinute.MinuteHeader.MINUTES_ID.ToString());
                // The minute id is the only parameter to the GetMinuteDetails query; only the
                // first returned row is read below.
                oData = oDatabaseManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetMinuteDetails, oParams));

                // A null DataSet, a DataSet with no tables or an empty first table all fall to the
                // else branch and its no-data message.
                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                {
                    sDescription = oData.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    // If STATUS is not an integer, for example an empty string from a null column,
                    // TryParse sets iStatus to 0 rather than leaving -1, and that 0 is what gets
                    // compared below.
                    int.TryParse(oData.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);

                    // Reopening needs the minute to be in WaitingForReOpening; any other status
                    // adds a critical message, but the access check below still runs.
                    if(iStatus != (int)CEnumerator.MinuteStatus.WaitingForReOpening)
                    {
                        // Each failure message in this method carries the mnReopenMinutes422
                        // action code, the minute id and the description read from the row.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteMeeting.mnReopenMinutes422, null, (int)CEnumerator.MessageType.Critical), "", (int)CEnumerator.MsgAction.mnReopenMinutes422, oReOpenMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                        bMeetingValidated = false;
                    }

                    oParams = new List<string>();
                    oParams.Add(oReOpenMinute.MinuteHeader.MINUTES_ID.ToString());
                    // The login name is wrapped on both sides in the same marker string;
                    // GetMinutesDetails passes the login name without it.
                    oParams.Add("*_NCS_SINGLE_QUOTES_*" + moBaton.msLoginName + "*_NCS_SINGLE_QUOTES_*");
                    oUserTypeData = new DataSet();

                    // This assignment replaces the empty DataSet made above, so a null result from
                    // GetData still reaches the null test that follows.
                    oUserTypeData = oDatabaseManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetUserType, oParams));

                    // Any returned row counts as access; a null result or no rows adds
                    // mnMeetingSaveAccess and fails validation.
                    if (oUserTypeData == null || oUserTypeData.Tables.Count < 1 || oUserTypeData.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MsgAction.mnMeetingSaveAccess, null, (int)CEnumerator.MessageType.Critical), "", (int)CEnumerator.MsgAction.mnReopenMinutes422, oReOpenMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                        bMeetingValidated = false;
                    }
                }
                else
                {
                    // sDescription is still empty here, because no row was read to fill it.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.mnNoData), "", (int)CEnumerator.MsgAction.mnReopenMinutes422, oReOpenMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                    bMeetingValidated = false;
                }

                if (bMeetingValidated)
                {
                    eRetCode = CEnumerator.ReturnCode.BOOLTrue;
                }
            }
            catch (Exception ex)
            {
                // ex.Message goes into the generic mnGeneric message; eRetCode stays NotSet
                // because it is set only as the last step of the try block.
                oErrorParams = new List<string>();
                oErrorParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteValidate.mnGeneric, oErrorParams));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiagnostics = null;
                oDatabaseManager = null;
                oErrorParams = null;
                oUserTypeData = null;
            }

            /* Report Result */
            return eRetCode;
        }
        #endregion

        #endregion

		#region "GetMinutesDetails"
		/// <summary>
		///     This method will get minute details. 
		/// </summary>
		public CEnumerator.ReturnCode GetMinutesDetails(int iMeetingId, 
                                                        ref DataResponse oMinutestDetails)
		{
			/* Diagnosis Handling */
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode eRetCode  = CEnumerator.ReturnCode.NotSet;
			CDBManager oDatabaseManager = null;

			/* Safety handling */
			List<string> oErrorParams = null;
            List<string> oDataParams = null;
            Dictionary<string, string> oRequirements = null;

			try
			{
                oDatabaseManager = new CDBManager(ref moBaton);
                
				/* Blank/incorrect data validation */
                if (iMeetingId <= 0)
				{
					// A meeting id of zero or less is refused before any SQL is built; NotSet is
					// returned.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MsgMeeting.mnErrorInvalid));
					return eRetCode;
				}

                oRequirements = new Dictionary<string, string>();
                oDataParams = new List<string>();

                // The same two-item list, meeting id then login name, is passed to all four
                // queries below.
                oDataParams.Add(iMeetingId.ToString()); /* meeting id */
                oDataParams.Add(moBaton.msLoginName); /* login name */

                // The keys label the result sets; all four queries are handed to GetData in one
                // call.
                oRequirements.Add("MINUTES_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.LoadMinutesOfMeeting, oDataParams));
                oRequirements.Add("MINUTES_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetMinutesAttachments, oDataParams));
                oRequirements.Add("MINUTES_ESCALATION", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetEscalationResults, oDataParams));
                oRequirements.Add("MINUTES_COMMENTS", CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetItemComments, oDataParams));

                // The caller's reference is set to this empty DataResponse first, so if GetData
                // throws, the caller is left holding it instead of its earlier value.
                oMinutestDetails = new DataResponse();
                oMinutestDetails = oDatabaseManager.GetData(oRequirements, false);

				// BOOLTrue is set once GetData returns without an exception; the content of the
				// response is not inspected.
				eRetCode = CEnumerator.ReturnCode.BOOLTrue;
			}
			catch (Exception ex)
			{
				oErrorParams = new List<string>();
				oErrorParams.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteValidate.mnGeneric, oErrorParams));
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
				oDiagnostics = null;
                oDatabaseManager = null;
                oErrorParams = null;
                oRequirements = null;
                oDataParams = null;
			}

            /* Report Result */
			return eRetCode;
        }

        #endregion

        #region "ValidateRejectMinutes"

		#region "ValidateRejectMinutes"
		/// <summary>
		///     This method will check minute data. Any wrong data   will raise an error.     
		/// </summary>
		public CEnumerator.ReturnCode ValidateRejectMinutes(Minute oRejectMinute)
		{
			/* Diagnosis Handling */
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodBegin);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NotSet;
            CDBManager oDatabaseManager = null;

			/* Safety handling */
			List<string> oErrorParams;
			List<string> oParams;
            DataSet oData = null;
            DataSet oMeetingData = null;
            DataSet oUserTypeData = null;
            int iMinuteStatus = -1;
			int iMeetingStatus = -1;
            // Same pattern as in ValidateReopenMinutes: starts true, is cleared by any failed
            // check, and every check still runs after a failure.
            bool bMeetingValidated = true;
            string sDescription = string.Empty;

			try
			{
                oDatabaseManager = new CDBManager(ref moBaton);

				/* Blank/incorrect data validation */
				if(oRejectMinute == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MsgMeeting.mnErrorInvalid));
				    return eRetCode;
				}

			    /* Obtain required data */
                oErrorParams = new List<string>();
			    oParams = new List<string>();
			    oParams.Add(oRejectMinute.MinuteHeader.MINUTES_ID.ToString());
                // FilterFields is given the columns MEETING_ID, STATUS, REMARKS and DESCRIPTION;
                // the code below reads DESCRIPTION, STATUS and MEETING_ID.
                oData = oDatabaseManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetMinuteDetails, oParams), "MEETING_ID,STATUS,REMARKS,DESCRIPTION"));
                if (oData != null && oData.Tables.Count > 0 && oData.Tables[0].Rows.Count > 0)
                {
                    sDescription = oData.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    // As in ValidateReopenMinutes, an unparsable STATUS becomes 0 and not -1.
                    int.TryParse(oData.Tables[0].Rows[0]["STATUS"].ToString(), out iMinuteStatus);

                    // Rejecting needs the minute to be WaitingForApproval; any other status adds a
                    // critical message and checking continues.
                    if (iMinuteStatus != (int)CEnumerator.MinuteStatus.WaitingForApproval)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteMeeting.mnRejectMinutes422, null, (int)CEnumerator.MessageType.Critical), "", (int)CEnumerator.MsgAction.mnRejectMinutes422, oRejectMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                        bMeetingValidated = false;
                    }

                    oParams = new List<string>();
                    // The meeting id comes from the stored minute row, not from the request
                    // object, so the meeting and access checks use the database's link.
                    oParams.Add(oData.Tables[0].Rows[0]["MEETING_ID"].ToString());
                    oMeetingData = oDatabaseManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.GetMeeting, oParams), "MEETING_ID,STATUS"));


                    // When the meeting query returns no row, this check adds no message and leaves
                    // bMeetingValidated as it was.
                    if (oMeetingData != null && oMeetingData.Tables.Count > 0 && oMeetingData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oMeetingData.Tables[0].Rows[0]["STATUS"].ToString(), out iMeetingStatus);
                        // The parent meeting must be Open; a failure uses the mnDeleteMinute
                        // message text with the reject action code.
                        if (iMeetingStatus != (int)CEnumerator.MeetingStatus.Open)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteMeeting.mnDeleteMinute, null, (int)CEnumerator.MessageType.Critical), "", (int)CEnumerator.MsgAction.mnRejectMinutes422, oRejectMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                            bMeetingValidated = false;
                        }
                    }
                

			        // Access here is a row count, not the GetUserType query: three equality
			        // parameters on meeting id, user type EmployeeCoLeadOrSecretory and login
			        // name.
			        oUserTypeData = new DataSet();
                    CSQLManager.MakeParm(ref oUserTypeData, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer, oData.Tables[0].Rows[0]["MEETING_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oUserTypeData, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.UserType.EmployeeCoLeadOrSecretory).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oUserTypeData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);

			        // Fewer than one matching MEETING_USERS row means the user lacks that role in
			        // this meeting; validation fails with mnMeetingSaveAccess.
			        if(oDatabaseManager.GetRowCount("MEETING_USERS", "LOGIN_NAME", oUserTypeData) < 1)
			        {
			            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MsgAction.mnMeetingSaveAccess, null, (int)CEnumerator.MessageType.Critical), "", (int)CEnumerator.MsgAction.mnRejectMinutes422, oRejectMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
			            bMeetingValidated = false;
			        }
                }
                else
                {
                    // Reached when the minute row is missing; the meeting and access checks are
                    // skipped, and only this message is added.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.mnNoData), "", (int)CEnumerator.MsgAction.mnRejectMinutes422, oRejectMinute.MinuteHeader.MINUTES_ID.Value, sDescription, (int)CEnumerator.LoggingMode.General);
                    bMeetingValidated = false;
                }

			    // Only a run in which no check cleared the flag returns BOOLTrue.
			    if (bMeetingValidated)
			    {
			        eRetCode = CEnumerator.ReturnCode.BOOLTrue;
			    }
			}
			catch (Exception ex)
			{
				oErrorParams = new List<string>();
				oErrorParams.Add(ex.Message);
				// Errors are reported through mnGeneric with ex.Message, as in the other two
				// methods.
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CEnumerator.MinuteValidate.mnGeneric, oErrorParams));
			}
			finally
			{
				// Runs on every path, including the early return for a null minute.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
				oDiagnostics = null;
                oDatabaseManager = null;
                oErrorParams = null;
                oParams = null;
                oData = null;
                oMeetingData = null;
                oUserTypeData = null;
			}

            /* Report Result */
			return eRetCode;
		}
		#endregion
		#endregion
		#endregion

	}

	#endregion
}
