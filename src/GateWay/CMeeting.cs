/*
 * Exposes the gateway entry points for meeting work. Each entry point builds a fresh CBaton and
 * passes it by ref to the diagnostics, access-control, meeting and tool objects, so they all
 * record messages and status in one place. Every method follows the same order: a GateWay
 * diagnosis, a token check through ManageLogin that returns early on Break, a call into the core
 * PelvaNix.CMeeting, then a finally block. That block logs the return diagnosis, runs
 * ManageScheduledProcess(false) and copies ExitHandler's process details into the response.
 * ManageMeeting processes a batch, dispatching each item by its operation id and collecting
 * created ids, new minutes and mail details.
 */
using Wrench_DataContract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Gateway wrapper around the core PelvaNix.CMeeting. Each public method validates the caller's
    /// token, delegates the work to the core class, and shapes the reply, including the process
    /// details gathered on exit.
    /// </summary>
    public class CMeeting
    {
        /// <summary>
        /// Per-call baton that carries messages, ProcessId and ProcessStatus. Every public method
        /// replaces it on entry. The objects built afterwards receive it by ref, so messages and
        /// statuses written inside them end up on this one baton.
        /// </summary>
        Wrench_Shared.CBaton moBaton;

        /// <summary>
        /// Create/Update meeting
        /// </summary>
        /// <param name="meetingRequest"></param>
        public Wrench_DataContract.Meeting.MeetingReponse ManageMeeting(Wrench_DataContract.Meeting.MeetingRequest meetingRequest)
        {
            // The baton has to be replaced before the helpers below are constructed, because each
            // helper is handed this instance by ref.
            moBaton = new Wrench_Shared.CBaton();

            // Set by ManageLogin. When the login check breaks and this is true, the token echoed
            // back in the response is cleared.
            Boolean lbTokenCreated = false;
            String sbBillDate = string.Empty;
            String sbBillDateSince = string.Empty;
            String sbBillDatePeriod = string.Empty;
            Wrench_DataContract.Meeting.MeetingReponse objMeetingResponse = new Wrench_DataContract.Meeting.MeetingReponse();

            Wrench_Utilities.CTools loTools;
            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);

            Wrench_Shared.CEnumerator.Meeting.Operations leOperation = default(Wrench_Shared.CEnumerator.Meeting.Operations);
            // Starts at DataNotFound. That is the status reported when the login check breaks
            // before any item runs.
            Wrench_Shared.CEnumerator.ReturnCode leOperationStatus = Wrench_Shared.CEnumerator.ReturnCode.DataNotFound;
            Int32 lnOperationId = 0;

            Int32 lnIndex = 0;

            System.Data.DataSet loTmpDataSet = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            List<String> loRules = new List<string>();

            List<Wrench_DataContract.Meeting.OutputMinute> loOutputMinutes = null;

            try
            {
                // Opens the GateWay diagnosis. The matching GateWayReturn call in finally runs on
                // every exit path, including the early returns.
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);

                loOutputMinutes = new List<Wrench_DataContract.Meeting.OutputMinute>();
                loTmpDataSet = new System.Data.DataSet();

                PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);

                // The request token is copied onto the response first, because ManageLogin reads
                // it from there and the response is what goes back to the caller.
                objMeetingResponse.Token = meetingRequest.Token;


                // A Break result ends the call before any item is touched. Because the return sits
                // inside try, the finally block still runs, so ProcessDetails is filled even on
                // this path.
                if (loAcctrl.ManageLogin(objMeetingResponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { objMeetingResponse.Token = String.Empty; }
                    moBaton.Messages.ProcessStatus = (int)leOperationStatus;
                    return objMeetingResponse;
                }

                loTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null meeting list throws here. The catch below turns that into a Failure
                // status with the exception text.
                for (lnIndex = 0; lnIndex < meetingRequest.meeting.Count; lnIndex++)
                {
                    // ProcessId is switched per item, so the statuses and messages written while
                    // handling this item go to this item's process id.
                    moBaton.Messages.ProcessId = (Int32)(meetingRequest.meeting[lnIndex].PROCESS_ID);
                    lnOperationId = (Int32)(meetingRequest.meeting[lnIndex].meetingHeader.OPERATION_ID);

                    // TryParse on the numeric string accepts any integer, so values that no enum
                    // member defines are rejected by the IsDefined check as well.
                    if (System.Enum.TryParse<Wrench_Shared.CEnumerator.Meeting.Operations>(lnOperationId.ToString(), out leOperation) == false
                        || System.Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Meeting.Operations), leOperation) == false)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (int)Wrench_Shared.ResourceCodes.B003, null, 1));
                        // The batch status becomes Failure even if earlier items succeeded.
                        moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        // An unknown operation ends the whole batch at once. Items already handled
                        // keep their effects and their statuses.
                        return objMeetingResponse;
                    }

                    switch (leOperation)
                    {
                        case Wrench_Shared.CEnumerator.Meeting.Operations.Create:
                            // Create items report their ids only when CreateMeeting returns
                            // Success. Failed creates add nothing to the response.
                            leOperationStatus = loMeeting.CreateMeeting(meetingRequest.meeting[lnIndex]);
                            if(leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                // The list is created lazily. OutputCreateMeetings stays null when
                                // no create in the batch succeeds.
                                if(objMeetingResponse.OutputCreateMeetings == null)
                                {
                                    objMeetingResponse.OutputCreateMeetings = new List<Wrench_DataContract.Meeting.OutputCreateMeeting>();
                                }

                                // MEETING_ID is read from the request item after CreateMeeting has
                                // run, not from any value returned by the call.
                                objMeetingResponse.OutputCreateMeetings.Add(new Wrench_DataContract.Meeting.OutputCreateMeeting() 
                                { 
                                    MEETING_ID= Convert.ToInt32(meetingRequest.meeting[lnIndex].meetingHeader.MEETING_ID),
                                    PROCESS_ID = Convert.ToInt32(meetingRequest.meeting[lnIndex].PROCESS_ID)                                
                                });
                            }
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Edit:
                            // For an Edit item, new minutes are reported and mail details
                            // collected only after UpdateMeeting returns Success.
                            leOperationStatus = loMeeting.UpdateMeeting(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                if (meetingRequest.meeting[lnIndex].minutes != null)
                                {
                                    if (objMeetingResponse.OutputCreateMinutes == null)
                                    {
                                        // Created as soon as any successful Edit carries a minutes
                                        // list. So the response can hold an empty
                                        // OutputCreateMinutes list when no minute qualifies.
                                        objMeetingResponse.OutputCreateMinutes = new List<Wrench_DataContract.Meeting.OutputMinutes>();
                                    }

                                    // A fresh list per item keeps each meeting's minutes in its
                                    // own group rather than mixing them across items.
                                    loOutputMinutes = new List<Wrench_DataContract.Meeting.OutputMinute>();

                                    for (Int32 lnItr = 0; lnItr < meetingRequest.meeting[lnIndex].minutes.Count; lnItr++)
                                    {
                                        // Only minutes whose header OPERATION_ID equals 10 are
                                        // reported. The value is read through .Value, so a header
                                        // without one throws and the whole batch ends in the catch
                                        // as a Failure.
                                        if(meetingRequest.meeting[lnIndex].minutes[lnItr].MinuteHeader.OPERATION_ID.Value == 10)
                                        {
                                            loOutputMinutes.Add(new Wrench_DataContract.Meeting.OutputMinute() { MINUTE_ID = meetingRequest.meeting[lnIndex].minutes[lnItr].MinuteHeader.MINUTES_ID.Value });
                                        }
                                    }
                                    // A group is added only when at least one minute qualified.
                                    // For example, an edit with three minutes of which none match
                                    // adds no group.
                                    if(loOutputMinutes.Count > 0)
                                    {
                                        objMeetingResponse.OutputCreateMinutes.Add(new Wrench_DataContract.Meeting.OutputMinutes()
                                        {
                                            PROCESS_ID = Convert.ToInt32(meetingRequest.meeting[lnIndex].PROCESS_ID),
                                            MEETING_ID = Convert.ToInt32(meetingRequest.meeting[lnIndex].meetingHeader.MEETING_ID),
                                            outputMinutes = loOutputMinutes

                                        });
                                    }

                                }

                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);

                            }
                                break;
                        case Wrench_Shared.CEnumerator.Meeting.Operations.Delete:
                            // Delete, Close, MarkAttendance, UnMarkAttendance and ManageQuickNotes
                            // only record the status and do not call CollectMailDetails.
                            leOperationStatus = loMeeting.RemoveMeeting(meetingRequest.meeting[lnIndex]);
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Schedule:
                            // Schedule, Process, Accept, Decline, Processed and ReAssign follow
                            // the Edit pattern: CollectMailDetails runs only when the operation
                            // returns Success.
                            leOperationStatus = loMeeting.ScheduleMeeting(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                                break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Process:
                            leOperationStatus = loMeeting.ProcessMeeting(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                                break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Close:
                            leOperationStatus = loMeeting.CloseMeeting(meetingRequest.meeting[lnIndex]);
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Accept:
                            leOperationStatus = loMeeting.MeetingAccept (meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Decline:
                            leOperationStatus = loMeeting.MeetingDecline(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                            break;
                        case Wrench_Shared.CEnumerator.Meeting.Operations.MarkAttendance:
                            leOperationStatus = loMeeting.MarkAttendance(meetingRequest.meeting[lnIndex]);
                            break;
                        case Wrench_Shared.CEnumerator.Meeting.Operations.UnMarkAttendance:
                            leOperationStatus = loMeeting.UnMarkAttendance(meetingRequest.meeting[lnIndex]);
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.ManageQuickNotes:
                            leOperationStatus = loMeeting.ManageQuickNotes(meetingRequest.meeting[lnIndex]);
                            break;

                        case Wrench_Shared.CEnumerator.Meeting.Operations.Processed:
                            // The Processed operation is carried out by ApproveMeeting.
                            leOperationStatus = loMeeting.ApproveMeeting(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                            break;
                        case Wrench_Shared.CEnumerator.Meeting.Operations.ReAssign:
                            leOperationStatus = loMeeting.ReAssignMeeting(meetingRequest.meeting[lnIndex]);
                            if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success)
                            {
                                //Mails, Process, ProcessMails
                                loMeeting.CollectMailDetails(meetingRequest.meeting[lnIndex]);
                            }
                            break;
                        case Wrench_Shared.CEnumerator.Meeting.Operations.View:
                            // View performs no work here. Setting DataNotFound also clears any
                            // Success left over from the previous item, so the mail step below is
                            // skipped.
                            leOperationStatus = Wrench_Shared.CEnumerator.ReturnCode.DataNotFound;
                            break;
                    }

                    // Mail details are gathered only after a successful operation. A View item
                    // runs no operation and sets DataNotFound, so it gets no mails.
                    if (leOperationStatus == Wrench_Shared.CEnumerator.ReturnCode.Success && meetingRequest.meeting[lnIndex].meetingMails != null)
                    {
                        // Every call appends into the same loTmpDataSet by ref, so mail rows from
                        // all items in the batch pile up in one DataSet. The per-mail return value
                        // is ignored.
                        for (Int32 lnItr = 0; lnItr < meetingRequest.meeting[lnIndex].meetingMails.Count; lnItr++)
                            loMeeting.GetMeetingMail(meetingRequest.meeting[lnIndex].meetingMails[lnItr]
                                                                    , ref loTmpDataSet);
                    }

                    // Records this item's outcome against the ProcessId set at the top of the
                    // iteration.
                    moBaton.Messages.ProcessStatus = (int)leOperationStatus;

                }
                // The rows are converted once, after the whole batch. With no tables,
                // meetingMailDetails is left unset instead of becoming an empty list.
                if (loTmpDataSet != null && loTmpDataSet.Tables.Count > 0)
                {
                    objMeetingResponse.meetingMailDetails = loTools.DataSetToList(loTmpDataSet);
                }
            }

            catch (Exception ex)
            {
                // The raw exception text is stored as the message, and every remaining item in the
                // batch is skipped.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                // A new CTools is built because loTools may never have been assigned, either when
                // the login check returns early or when an exception is thrown before the loop.
                loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs on every exit, after the return diagnosis.
                loUtility.ManageScheduledProcess(false);
                // ExitHandler fills loProcess by ref. The list is then attached to the response
                // before the local reference is dropped.
                loTools.ExitHandler(null, ref loProcess);

                objMeetingResponse.ProcessDetails = loProcess;
                // Clearing the locals does not affect the response, which still holds its own
                // references to the collected lists.
                loDiagnose = null;
                loTools = null;
                loMeeting = null;
                loProcess = null;
                loOutputMinutes = null;
                loTmpDataSet = null;
            }
            // Reached after a normal finish or after the catch. In both cases the response carries
            // whatever was collected before the stop.
            return objMeetingResponse;
        }

        /// <summary>
        /// Get Meeting / Meeting Details
        /// </summary>
        /// <param name="getMeeting"></param>
        /// <returns></returns>
        public Wrench_DataContract.Utilities.DataResponse GetMeetingDetails(Wrench_DataContract.Meeting.GetMeeting getMeeting)        
        {
            // Same gateway pattern as ManageMeeting, for a single read that delegates to the core
            // GetMeetingDetails.
            moBaton = new Wrench_Shared.CBaton();

            Boolean lbTokenCreated = false;
            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse loTaskResponse = new Wrench_DataContract.Utilities.DataResponse();

            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);
            List<String> loRules = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            String lsTrace = String.Empty;
            PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);
            try
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);

                // Echoed before the login check, as in ManageMeeting. The token is blanked only if
                // the check breaks after creating it.
                loTaskResponse.Token = getMeeting.Token;

                if (loAcctrl.ManageLogin(loTaskResponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { loTaskResponse.Token = String.Empty; }
                    return loTaskResponse;
                }

                // ProcessId is fixed at 1 for this single read, so baton messages are recorded
                // under that id.
                moBaton.Messages.ProcessId = 1;

                // Only DataList is taken from the core result. Any other fields it carries are
                // dropped.
                loTaskResponse.DataList = loMeeting.GetMeetingDetails(getMeeting).DataList;
            }

            #region ExceptionandProcessExit
            catch (Exception ex)
            {
                // The exception text goes in as the single rule of the B002 message. ProcessStatus
                // is not changed in this catch.
                loRules = new List<string>();
                loRules.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (Int32)Wrench_Shared.ResourceCodes.B002, loRules, 1));
            }
            finally
            {
                // Runs on every exit, including the early login return, so ProcessDetails is
                // always filled.
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTools.ExitHandler(null, ref loProcess);
                loTaskResponse.ProcessDetails = loProcess;
                loDiagnose = null;
                loMeeting = null;
                loAcctrl = null;
                loProcess = null;
            }
            #endregion

            return loTaskResponse;
        }
        
        public Wrench_DataContract.Utilities.DataResponse GetMinutesDetails(Wrench_DataContract.Meeting.GetMinute getMinute)
        {
            // Mirrors GetMeetingDetails but calls the core GetMinutesDetails and does not set a
            // ProcessId.
            moBaton = new Wrench_Shared.CBaton();

            Boolean lbTokenCreated = false;
            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse loTaskResponse = new Wrench_DataContract.Utilities.DataResponse();

            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);
            List<String> loRules = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            String lsTrace = String.Empty;
            PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);
            try
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);

                loTaskResponse.Token = getMinute.Token;

                if (loAcctrl.ManageLogin(loTaskResponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { loTaskResponse.Token = String.Empty; }
                    return loTaskResponse;
                }
                
                // As with the other reads, only DataList is copied from the core result.
                loTaskResponse.DataList = loMeeting.GetMinutesDetails(getMinute).DataList;
            }

            #region ExceptionandProcessExit
            catch (Exception ex)
            {
                // A thrown error becomes a B002 message carrying the exception text, and the
                // response returns with whatever DataList was set, if any.
                loRules = new List<string>();
                loRules.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (Int32)Wrench_Shared.ResourceCodes.B002, loRules, 1));
            }
            finally
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTools.ExitHandler(null, ref loProcess);
                loTaskResponse.ProcessDetails = loProcess;
                loDiagnose = null;
                loMeeting = null;
                loAcctrl = null;
                loProcess = null;
            }
            #endregion
            return loTaskResponse;
        }

        /// <summary>
        /// Get meeting action items count 
        /// </summary>
        /// <param name="oRequest"></param>
        /// <returns></returns>
        public Wrench_DataContract.Utilities.DataResponse GetMeetingActionItemsCount(Wrench_DataContract.Utilities.DataRequest oRequest)
        {
            // Same read pattern, delegating the action-item count to the core class with the
            // caller's generic DataRequest.
            moBaton = new Wrench_Shared.CBaton();

            Boolean lbTokenCreated = false;
            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse loTaskResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);
            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);
            List<String> loRules = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            String lsTrace = String.Empty;
            System.Data.DataSet loIDataSet = new System.Data.DataSet();
            try
            {
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);

                loTaskResponse.Token = oRequest.Token;


                if (loAcctrl.ManageLogin(loTaskResponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { loTaskResponse.Token = String.Empty; }
                    return loTaskResponse;
                }
                // The count result reaches the caller only through DataList.
                loTaskResponse.DataList = loMeeting.GetMeetingActionItemsCount(oRequest).DataList;
            }

            #region ExceptionandProcessExit
            catch (Exception ex)
            {
                loRules = new List<string>();
                loRules.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (Int32)Wrench_Shared.ResourceCodes.B002, loRules, 1));
            }
            finally
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTools.ExitHandler(null, ref loProcess);
                loTaskResponse.ProcessDetails = loProcess;
                loDiagnose = null;
                loMeeting = null;
                loAcctrl = null;
                loProcess = null;
            }
            #endregion
            return loTaskResponse;
        }


        /// <summary>
        /// Collects mail rows for each requested mail entry into one DataSet and returns them as a
        /// list.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetMeetingMails(Wrench_DataContract.Meeting.GetMeetingMails getMeetingMails)
        {
            // Starts at -1 and is reset to 0 when the loop starts.
            Int32 lnIndex = -1;
            moBaton = new Wrench_Shared.CBaton();
            Boolean lbTokenCreated = false;
            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse loTaskResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);
            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);
            List<String> loRules = null;
            Wrench_Utilities.CTools loTools;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            string lsTrace = String.Empty;
            Wrench_Shared.CEnumerator.ReturnCode leOperationStatus = Wrench_Shared.CEnumerator.ReturnCode.DataNotFound;
            // Shared across all iterations. GetMeetingMail receives it by ref and adds its rows to
            // it.
            System.Data.DataSet loTmpDataSet = new System.Data.DataSet();

            try
            {
                loTools = new Wrench_Utilities.CTools(ref moBaton);
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);
                loTaskResponse.Token = getMeetingMails.Token;

                if (loAcctrl.ManageLogin(loTaskResponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { loTaskResponse.Token = String.Empty; }
                    return loTaskResponse;
                }

                // An empty list skips the loop, and an empty DataSet is still converted below. A
                // null list throws and is handled as a Failure.
                for (lnIndex = 0; lnIndex < getMeetingMails.meetingMails.Count; lnIndex++)
                {
                    // Each mail entry sets its own ProcessId, so the status written after the call
                    // belongs to that entry.
                    moBaton.Messages.ProcessId = (Int32)(getMeetingMails.meetingMails[lnIndex].PROCESS_ID);

                    leOperationStatus = loMeeting.GetMeetingMail(getMeetingMails.meetingMails[lnIndex], ref loTmpDataSet);

                    moBaton.Messages.ProcessStatus = (int)leOperationStatus;
                }

                // Unlike ManageMeeting, the conversion runs without checking for tables, so
                // DataList is set even when no rows were found.
                loTaskResponse.DataList = loTools.DataSetToList(loTmpDataSet);
            }

            #region ExceptionandProcessExit
            catch (Exception ex)
            {
                loRules = new List<string>();
                loRules.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (Int32)Wrench_Shared.ResourceCodes.B002, loRules, 1));
                // The only read method here that also marks the status as Failure when an
                // exception is thrown.
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                // Rebuilt because the assignment inside try may not have run when an exception is
                // thrown early.
                loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTools.ExitHandler(null, ref loProcess);
                loTaskResponse.ProcessDetails = loProcess;
                loDiagnose = null;
                loMeeting = null;
                loAcctrl = null;
                loTmpDataSet = null;
                loProcess = null;
            }
            #endregion
            return loTaskResponse;
        }


        /// <summary>
        /// Runs the core escalation for one user id. The reply carries the token and process
        /// details; the outcome goes only into the baton's ProcessStatus.
        /// </summary>
        public Wrench_DataContract.Meeting.MeetingEscalationReponse ProcessMomEscalation(Wrench_DataContract.Meeting.MeetingEscalation meetingEscalation)
        {
            moBaton = new Wrench_Shared.CBaton();

            Boolean lbTokenCreated = false;

            Wrench_Utilities.CDiagnostics loDiagnose = new Wrench_Utilities.CDiagnostics(ref moBaton);
            PelvaNix.CAccessControl loAcctrl = new CAccessControl(ref moBaton);
            PelvaNix.CMeeting loMeeting = new PelvaNix.CMeeting(ref moBaton);
            List<String> loRules = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> loProcess = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            string lsTrace = String.Empty;
            Wrench_Shared.CEnumerator.ReturnCode leOperationStatus = Wrench_Shared.CEnumerator.ReturnCode.DataNotFound;
            System.Data.DataSet loTmpDataSet = new System.Data.DataSet();

            Wrench_DataContract.Meeting.MeetingEscalationReponse EscalationReponse = new Wrench_DataContract.Meeting.MeetingEscalationReponse();

            try
            {
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWay);

                EscalationReponse.Token = meetingEscalation.Token;


                if (loAcctrl.ManageLogin(EscalationReponse.Token, ref lbTokenCreated, true, Wrench_Shared.CEnumerator.Modules.All, Wrench_Shared.CEnumerator.SubModules.All, false) == Wrench_Shared.CEnumerator.ReturnCode.Break)
                {
                    if (lbTokenCreated) { EscalationReponse.Token = String.Empty; }
                    // On a broken login the status stays DataNotFound, the initial value, because
                    // no escalation was attempted.
                    moBaton.Messages.ProcessStatus = (int)leOperationStatus;
                    return EscalationReponse;
                }

                // Only USER_ID is passed on. No other field of the request reaches the core call.
                leOperationStatus = loMeeting.ProcessMomEscalation(meetingEscalation.USER_ID);
                moBaton.Messages.ProcessStatus = (int)leOperationStatus;

            }
            #region ExceptionandProcessExit
            catch (Exception ex)
            {
                loRules = new List<string>();
                loRules.Add(ex.Message);
                // The exception text is wrapped in a B002 message, and the ProcessStatus set
                // before the throw, if any, is left as it was.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, (Int32)Wrench_Shared.ResourceCodes.B002, loRules, 1));
            }
            finally
            {
                loDiagnose.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.GateWayReturn);
                Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTools.ExitHandler(null, ref loProcess);
                EscalationReponse.ProcessDetails = loProcess;
                loDiagnose = null;
                loMeeting = null;
                loAcctrl = null;
            }
            #endregion

            return EscalationReponse;
        }

    }
}
