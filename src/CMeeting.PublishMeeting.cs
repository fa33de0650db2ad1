/*
 * Publishes a meeting by setting its status to Approved, and counts the meeting action items for a
 * login name. PublishMeeting checks and validates the meeting, then reads its reference number.
 * Next it runs one update built from a SET clause plus the meeting id, and finally logs the
 * publish under that reference number. GetMeetingActionItemsCount takes the login name from the
 * request properties and runs a single keyed query. Both methods report problems by adding
 * messages to moBaton.Messages instead of throwing, and each is wrapped by diagnostic start and
 * stop calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Web;
using System.Web.Security;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMeeting
    {
		#region "Data Operation"
        public CEnumerator.ReturnCode PublishMeeting(Wrench_DataContract.Meeting.Meeting oPublishMeeting)
        {
			// Local declarations
			CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.OperationFailed;
			// Diagnostics start inside the try and stop in the finally, so the stop call runs on
			// every exit, including the early returns.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			CDBManager oDBManager = null;
			List<String> oErrorList = null;
			List<String> aoSQLStatements = null;
			List<String> aoParameterList = null;
			// Stays true unless the update fails, and only then does the return code become
			// OperationOk.
			bool bFilesPublished = true;
			string updateMeetingUpdatedDateTime = string.Empty;
            DataSet oData = null;
			DataSet oParameterSet = null;
            try
            {
				// Add the diagnostic code
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				// Initialize operation variables
				oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // Check for null objects
                if (oPublishMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 2));
                    // Returning here yields the OperationFailed value set at declaration; the
                    // finally block still runs.
                    return eReturnCode;
                }

				// Validate the data.
				if (ValidatePublishMeeting(oPublishMeeting) == CEnumerator.ReturnCode.OperationFailed)
				{
					// Only an OperationFailed result stops the publish; any other validation code
					// lets it continue.
					return eReturnCode;
				}

				// Initialize the lists
				aoSQLStatements = new List<String>();
				aoParameterList = new List<String>();

				// The meeting id is the sole parameter of query 2, whose fields are narrowed to
				// MEETING_REF_NO for the log message later.
				aoParameterList.Add(oPublishMeeting.meetingHeader.MEETING_ID.ToString());

				aoSQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Meeting, 2, aoParameterList),
					CDataLib.Fields.MEETING_REF_NO.ToString()));

				// Fetch the meeting
				oData = oDBManager.GetData(aoSQLStatements, false);
				// The list is replaced so that the fetch statement is not sent again with the
				// update.
				aoSQLStatements = new List<String>();

				// Update the meeting status
				oParameterSet = new DataSet();
				// The parameter set holds one STATUS field with the integer value of Approved,
				// which GetSetStatement turns into the SET text using the client time zone.
				CSQLManager.MakeParm(ref oParameterSet, CDataLib.Fields.STATUS.ToString(),
					CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Meeting.States.Approved).ToString());
	            // Build the update status SQL
				updateMeetingUpdatedDateTime = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParameterSet);

				// Build the SQL statement
				aoParameterList = new List<String>();
				// Position matters: the SET text goes first and the meeting id second, matching
				// the parameter order of statement 1002.
				aoParameterList.Add(updateMeetingUpdatedDateTime);
				aoParameterList.Add(oPublishMeeting.meetingHeader.MEETING_ID.ToString());

				// Build the SQL statement
				aoSQLStatements.Add(CSQLManager.GetSQL(Modules.Meeting, 1002, aoParameterList));

	            // Execute the SQL statements
	            if (aoSQLStatements.Count > 0)
	            {
		            if (oDBManager.ExecuteSQL(aoSQLStatements) == CEnumerator.ReturnCode.OperationOk)
		            {
						// Log the change
			            LogOperation(CEnumerator.Meeting.Operations.Publish, Convert.ToInt32(oPublishMeeting.meetingHeader.MEETING_ID), "Meeting '" + oData.Tables[0].Rows[0][CDataLib.Fields.MEETING_REF_NO.ToString()].ToString() + "' has been published.");
		            }
		            else
		            {
			            // A failed execute adds no message here; the method just returns
			            // OperationFailed.
			            bFilesPublished = false;
		            }
	            }

				// Flag operation as successful
				if (bFilesPublished)
				{
					eReturnCode = CEnumerator.ReturnCode.OperationOk;
				}
			}
            catch (Exception oException)
            {
				oErrorList = new List<string>();
				oErrorList.Add(oException.Message);
                // The exception text becomes the parameter of meeting message 1, and the return
                // code stays OperationFailed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Meeting, 1, oErrorList));
            }
			finally
			{
				// Add the diagnostic code
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
				// Clean up
				oDiagnostics = null;
				oDBManager = null;
				aoSQLStatements = null;
				aoParameterList = null;
				oErrorList = null;
				oData = null;
			}

			// Return result
			return eReturnCode;
		}
		#endregion
		#region "Metadata"
		#region "Meeting Members"
		/// <summary>
		/// Returns the query result for the login name found in the request, or null when the
		/// request is null or an exception occurs.
		/// </summary>
		public DataResponse GetMeetingActionItemsCount(DataRequest oRequest)
		{
			// Local declarations
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			DataResponse oDataResponse = null;
			List<String> oErrorList = null;
			Dictionary<String, String> oSQLCommands = null;
			List<String> aoParameterList = new List<String>();
			string sLoginName = string.Empty;
			try
			{
				// Add the diagnostic code
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

				// Check for null objects
				if (oRequest == null)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2));
					return oDataResponse;
				}

				// Property names are upper-cased before comparison. The scan stops at the first
				// LOGIN_NAME entry, so later duplicates are ignored, and a non-string value leaves
				// the login name empty.
				if (oRequest.objectProperties != null)
				{
					for (int i = 0; i < oRequest.objectProperties.Count; i++)
					{
						if (oRequest.objectProperties[i].PROPERTY is String && oRequest.objectProperties[i].PROPERTY.ToUpper() == CDataLib.Fields.LOGIN_NAME.ToString())
						{
							if (oRequest.objectProperties[i].PROPERTY_VALUE is String)
							{
								sLoginName = (String)oRequest.objectProperties[i].PROPERTY_VALUE;
							}
							break;
						}
						else if (oRequest.objectProperties[i].PROPERTY is String && oRequest.objectProperties[i].PROPERTY.ToUpper() == "bAllowDirtyReads")
						{
							if (oRequest.objectProperties[i].PROPERTY_VALUE is String)
							{
								bool bAllowDirtyReads = oRequest.objectProperties[i].PROPERTY_VALUE;
							}
							break;
						}
					}
				}

				oSQLCommands = new Dictionary<String, String>();
				// Without a matching property, an empty string is passed to query 73.
				aoParameterList.Add(sLoginName);
				oSQLCommands.Add("MeetingActionItemsCount", CSQLManager.GetSQL(Modules.Meeting, 73, aoParameterList));
				// The result is keyed by "MeetingActionItemsCount", the name given to the
				// statement.
				oDataResponse = new CDBManager(ref moBaton).GetData(oSQLCommands, true);
			}
			catch (Exception oException)
			{
				oErrorList = new List<string>();
				oErrorList.Add(oException.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oErrorList));
			}
			finally
			{
				// Add the diagnostic code
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);

				// Clean up
				oDiagnostics = null;
				oSQLCommands = null;
				oErrorList = null;
				aoParameterList = null;
			}
			return oDataResponse;
		}
		#endregion
		#endregion
	}
}
