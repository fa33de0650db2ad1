/*
 * Validates a live comment session's resource change list before it is applied, reporting each
 * failure by adding a message to moBaton.Messages and returning Failure. Checks run in a fixed
 * order: first the session id, then the user ids on add entries (OPERATION_ID 0), which must be
 * present, unique and all matched by an Admin query. Next come the session's stored resources
 * fetched by Document query 364, which decide whether the request still leaves a RESOURCE_TYPE 2
 * user in place. Success is returned only when every check passes, and an exception becomes
 * message 1 with the result left at Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelvaNix
{
public partial class CDocument
{
/// <summary>
/// Anything but Success means the request is rejected, and the reason is the message this method
/// added to moBaton.
/// </summary>
private Wrench_Shared.CEnumerator.ReturnCode ValidateManageLiveCommentSessionResources(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
{
    Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
    // Starts as Failure so every early return and the catch path report failure without
    // reassigning it.
    Wrench_Shared.CEnumerator.ReturnCode vrReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Failure;
    Wrench_Utilities.CDBManager oDBM = null;
    List<string> vrExceptions = null;
    bool vrProceed = true;
    int vrSessionId = -1;
    DataSet oDataSet = null;
    List<string> oParams = null;
    List<int> validParticipantUserIds = new List<int>();
    List<int> DeleteParticipantUserids = new List<int>();
    // Becomes true once the request is shown to keep a RESOURCE_TYPE 2 user in the session; if it
    // is still false after the checks, message 459 is raised.
    bool sessionResourcesMandatoryFieldsMissing = false;
    List<int> OperatorUserIds = new List<int>();
    List<int> AttendeeUserids = new List<int>();
    DataSet oDataSet1 = new DataSet();


    try
    {
        oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Begin);
        oDBM = new Wrench_Utilities.CDBManager(ref moBaton);


        #region Validating the Session Id

        // A SESSION_ID that doesn't parse leaves vrSessionId at 0, which, like any value below 1,
        // fails with message 2.
        if (oLiveCommentSessions == null || oLiveCommentSessions.LiveCommentSession == null || oLiveCommentSessions.LiveCommentSessionResources == null || !int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out vrSessionId) || vrSessionId < 1)
        {
            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 2), "");
            return vrReturnCode;
        }
        #endregion

        #region Validate Mandatory Session Resources

        #region LiveCommentSessionsResources Validation

        if (oLiveCommentSessions.LiveCommentSessionResources != null)
        {
            // Adding a RESOURCE_TYPE 2 user satisfies the requirement outright, and nothing below
            // sets the flag back to false.
            if (oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0 && x.RESOURCE_TYPE == 2).ToList().Count > 0)
            {
                sessionResourcesMandatoryFieldsMissing = true;
            }

            /*RESOURCE_TYPE value must be 0-default room, 1-List of participant, 2-Facilitator, 3-Invitee*/
            if (oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0 && (x.USER_ID == null || x.USER_ID == int.MinValue)).ToList().Count > 0)
            {
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 457), "");  //There is no field USER_ID for the add operation     
                return vrReturnCode;
            }
            else
            {
                OperatorUserIds = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0).Select(x => Convert.ToInt32(x.USER_ID)).Distinct().ToList();

                // A distinct count lower than the raw count means a user is added twice, e.g. adds
                // for users 5, 5, 7 give 2 against 3 and fail with 461.
                if (OperatorUserIds != null && OperatorUserIds.Count != oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0).Select(x => Convert.ToInt32(x.USER_ID)).ToList().Count)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 461), "");
                    return vrReturnCode;
                }
                else if (OperatorUserIds != null && OperatorUserIds.Count > 0)
                {
                    oDataSet1 = new DataSet();
                    oParams = new List<string>();
                    oParams.Add(string.Join(",", OperatorUserIds));
                    // The ids go to Admin query 242 as one comma-joined parameter, and a row count
                    // that differs from the id count gives Admin message 185; a null result or one
                    // with no tables skips this check.
                    oDataSet1 = oDBM.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Admin, 242, oParams), false);
                    if (oDataSet1 != null && oDataSet1.Tables.Count > 0 && oDataSet1.Tables[0].Rows.Count != OperatorUserIds.Count)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Admin, 185), "");
                        return vrReturnCode;
                    }
                }

                // Entries with OPERATION_ID 2 supply extra user ids to the session lookup below.
                List<Wrench_DataContract.Document.LiveCommentSessionResources> liveCommentSessionResources1 = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 2).ToList();


                oDataSet = new DataSet();
                oParams = new List<string>();
                oParams.Add(vrSessionId.ToString());
                if (liveCommentSessionResources1 != null && liveCommentSessionResources1.Count > 0)
                {
                    oParams.Add(string.Join(",", liveCommentSessionResources1.Select(X => X.USER_ID).ToList()));
                }
                else
                {
                    // Without OPERATION_ID 2 entries, -1 is passed as the id list so the query
                    // still receives two parameters.
                    oParams.Add("-1");
                }
                // Rows must carry integer USER_ID and RESOURCE_TYPE columns, since Field<int>
                // reads both below.
                oDataSet = oDBM.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 364, oParams), false);
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // Stored RESOURCE_TYPE 2 users are set against the removals (OPERATION_ID 1),
                    // split into RESOURCE_TYPE 1 and RESOURCE_TYPE 2 lists.
                    validParticipantUserIds = oDataSet.Tables[0].AsEnumerable().Where(X => X.Field<int>("RESOURCE_TYPE") == 2).Select(x => x.Field<int>("USER_ID")).ToList(); // already available participant user Ids
                    DeleteParticipantUserids = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 1 && x.RESOURCE_TYPE == 1).Select(x => Convert.ToInt32(x.USER_ID)).ToList(); //Delete Participant userIds
                    AttendeeUserids = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 1 && x.RESOURCE_TYPE == 2).Select(x => Convert.ToInt32(x.USER_ID)).ToList();

                    if (!sessionResourcesMandatoryFieldsMissing)
                    {
                        if (DeleteParticipantUserids != null && DeleteParticipantUserids.Count > 0)
                        {
                            // Intersect is distinct. Example: stored {4}, type 1 removals {4},
                            // type 2 removals {9} give 1 equal to 1, Except yields {9}, and the
                            // flag is set; with type 2 removals {4} instead, Except is empty and
                            // the flag stays false.
                            if (validParticipantUserIds.Intersect(DeleteParticipantUserids).ToList().Count == validParticipantUserIds.Count)
                            {
                                if (AttendeeUserids.Except(validParticipantUserIds).ToList().Count > 0)
                                {
                                    sessionResourcesMandatoryFieldsMissing = true;
                                }
                            }
                            else
                            {
                                // Some stored RESOURCE_TYPE 2 user is not among the type 1
                                // removals.
                                sessionResourcesMandatoryFieldsMissing = true;
                            }
                        }
                        else if (validParticipantUserIds != null && validParticipantUserIds.Count > 0)
                        {
                            sessionResourcesMandatoryFieldsMissing = true;
                        }
                        else if (AttendeeUserids != null && AttendeeUserids.Count > 0)
                        {
                            sessionResourcesMandatoryFieldsMissing = true;
                        }
                    }

                    // Additional validations for Attendee master and Participant - Attendee is not conducting the same Live comment session
                    if (oLiveCommentSessions.LiveCommentSessionResources != null && oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0).ToList().Count > 0)
                    {
                        if (oDataSet.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).ToList().Intersect(OperatorUserIds).ToList().Count > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 462), "");
                            return vrReturnCode;
                        }
                    }
                }
                else
                {
                    // With no stored rows, the request must add at least one resource, otherwise
                    // message 460 is raised.
                    if (oLiveCommentSessions.LiveCommentSessionResources == null || oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == 0).ToList().Count == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 460), "");
                        return vrReturnCode;
                    }
                }

                // Reached with the flag still false when no path above confirmed a RESOURCE_TYPE 2
                // user.
                if (!sessionResourcesMandatoryFieldsMissing)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 459), "");  //Atleast one facilitator is required
                    return vrReturnCode;
                }
            }

        }
        #endregion
        // vrProceed is never changed after its declaration, so reaching here means every check
        // passed.
        if (vrProceed)
        {
            vrReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
        }


    }
    catch (Exception oException)
    {
        // The exception text is passed into message 1, and vrReturnCode keeps its Failure value.
        vrExceptions = new List<string>();
        vrExceptions.Add(oException.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 1, vrExceptions), "");
    }
    finally
    {
        // Also runs on every early return, so the End diagnosis always pairs with the Begin logged
        // on entry.
        oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
        oDiagnostics = null;
        oDBM = null;
        vrExceptions = null;
        oDataSet = null;
        oParams = null;
    }
    return vrReturnCode;
}
#endregion
}
}
