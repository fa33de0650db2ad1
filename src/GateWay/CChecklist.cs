/*
 * Routes checklist requests (queries, create, update and remove of checklists and rules,
 * assignments, triggers, closure and bulk import) through login checking into a business class of
 * the same short name. Each public method begins by placing a new baton in the shared field and
 * passing that field by ref to the access-control, diagnostics, business, tools and utility
 * objects it creates, so they all work with the baton of the current call. Query methods keep only
 * the DataList of the business result, under a fixed ProcessId of 1. Every write method except
 * BulkImportChecklist walks its request's item list and tags the baton with each item's PROCESS_ID
 * before handing that item down. Some of these loops also collect ids of successful items in
 * ObjectInfo.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_DataContract.Checklist;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Gateway front for PelvaNix.CChecklist. That business class has the same short name,
    /// so it is always written fully qualified here. Every public method has the same shape: a
    /// fresh baton, a Process_Start diagnosis, a login check, a hand-off to the business layer, and
    /// a finally block that logs Process_End and fills ProcessDetails. Exceptions raised inside the
    /// try are not rethrown. Their message goes into the baton and the partly filled response is
    /// returned.
    /// </summary>
    public class CChecklist
    {
        /// <summary>
        /// Holds the baton of the call in progress. Each public method overwrites it on entry and
        /// then hands it by ref to every collaborator it creates. A later call on the same instance
        /// replaces whatever baton an earlier call left here.
        /// </summary>
        private CBaton moBaton;

        /// <summary>
        /// Fetches checklists for the request. On success only the DataList of the business-layer
        /// result is kept; Token comes from the request and ProcessDetails comes from the exit
        /// handler. On login rejection or on an exception, DataList stays unset because its
        /// assignment is never reached.
        /// </summary>
        public DataResponse GetCheckLists(DataRequest getCheckListRequest)
        {
            // The new baton has to be in the field before the objects below are constructed,
            // because each one receives this field by ref.
            moBaton = new CBaton();
            // ManageLogin fills this through its ref parameter. It is only read when the login
            // check fails, to decide whether the echoed token is wiped.
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            // Starts at RETURN_CODE_FAIL so the login-rejection branch can report failure without
            // assigning it first. In the query methods nothing changes it afterwards.
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                // This call sits inside the try, so an exception from the start diagnosis is
                // caught like any other, and the finally block still logs Process_End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                // The token is echoed before the login check, so a successful call returns the
                // caller's own token unchanged.
                getCheckListResponse.Token = getCheckListRequest.Token;

                // Only a RETURN_CODE_FAIL result counts as rejection; any other return code lets
                // the call go on. The module and submodule arguments are both ANY, so no
                // checklist-specific module is named in this check.
                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    // If the check failed but mfAuthenticated came back true, the echoed token is
                    // blanked so the caller does not get it back. If mfAuthenticated is false, the
                    // token is returned as it was sent.
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    // Stores the still-initial RETURN_CODE_FAIL on the baton as the outcome of a
                    // rejected call.
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    // A return inside the try still runs the finally block first. A rejected call
                    // therefore gets Process_End logged, and ProcessDetails is set on this same
                    // object before the caller receives it.
                    return getCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                // Query methods set a fixed ProcessId of 1 instead of taking one from the request.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business result, and the rest of that object is
                // dropped. If the business call returns null, reading DataList throws, and the
                // catch turns that into a baton message.
                getCheckListResponse.DataList = oCheckList.GetCheckLists(getCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                // In the query methods the catch adds only the message and leaves ProcessStatus as
                // it was. The write methods also set it to Failure.
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                // Process_End is logged before the utility and exit-handler calls, and all of them
                // work on the same baton.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                // A second CTools is created here because the one declared in the try block is out
                // of scope in finally. That one may also never have been created if login failed
                // or an exception came earlier.
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Every public method in this class makes this same call with false, between the
                // end diagnosis and the exit handler.
                oUtility.ManageScheduledProcess(false);
                // ExitHandler gets the list by ref, so it may fill it or put a different list in
                // the variable. The response is assigned afterwards, so it receives whichever list
                // the variable holds at that point.
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                // Clearing these locals does not affect the response. ProcessDetails keeps its own
                // reference to the list assigned just above.
                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            // This return is reached on success and after a caught exception. The login-rejection
            // path has already returned the same object from inside the try.
            return getCheckListResponse;
        }

        /// <summary>
        /// Same flow as GetCheckLists, forwarding to the business GetCheckListDetails. Only
        /// DataList is copied back, and ProcessStatus is set only when login is rejected.
        /// </summary>
        public DataResponse GetCheckListDetails(DataRequest getCheckListDetailsRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse dataResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                // The token is copied first, so every exit path (success, rejection or exception)
                // returns a response whose token was either echoed or deliberately blanked.
                dataResponse.Token = getCheckListDetailsRequest.Token;

                // Same rejection rule as the other methods: only RETURN_CODE_FAIL stops the call.
                if (moAccessControl.ManageLogin(dataResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    // The finally block still runs before this return, so ProcessDetails is
                    // attached even for a rejected caller.
                    return dataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // If the business call throws, DataList is never set, and the caller gets a
                // response with only Token and ProcessDetails.
                dataResponse.DataList = oCheckList.GetCheckListDetails(getCheckListDetailsRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                // No Failure status is stored here. A caller who needs to tell an error from an
                // empty result has to look at ProcessDetails.
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // The exit handler runs after the end diagnosis and ManageScheduledProcess, in the
                // same order as every other method here.
                oTools.ExitHandler(null, ref processDetails);
                dataResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Creates each checklist in request.checklist in order, with one business call per item.
        /// ObjectInfo gets CHECKLIST_ID and PROCESS_ID for each item whose call returned SUCCESS or
        /// PASS. Items are not undone as a group: if item 3 of 5 throws, items 1 and 2 have already
        /// been handed down, ObjectInfo lists those that succeeded, and items 4 and 5 are never
        /// attempted.
        /// </summary>
        public ProcessResponse CreateCheckList(ChecklistRequest checklistRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                // Echoed before the login check, exactly as in the query methods.
                oCreateCheckListResponse.Token = checklistRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    // The rejection path stores RETURN_CODE_FAIL. An exception later in the method
                    // stores Failure instead, so the two cases can be told apart on the baton.
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // A null checklist list throws on Count and ends in the catch with Failure. An
                // empty list runs no iterations, so ObjectInfo stays null and the gateway sets no
                // ProcessStatus after login.
                for (; iIndex < checklistRequest.checklist.Count; iIndex++)
                {
                    // PROCESS_ID.Value throws if this item's PROCESS_ID is null, which ends the
                    // loop through the catch. Otherwise the baton carries this item's id while the
                    // business call runs.
                    moBaton.Messages.ProcessId = checklistRequest.checklist[iIndex].PROCESS_ID.Value;
                    int Action = (int)checklistRequest.checklist[iIndex].checklistHeader.OPERATION_ID;
                    // The business CreateChecklist receives the whole item, and its return code
                    // alone decides whether the item is reported back.
                    processStatus = oCheckList.CreateChecklist(checklistRequest.checklist[iIndex]);

                    // SUCCESS and PASS both count as created. Any other code leaves the item out
                    // of ObjectInfo but does not stop the loop.
                    if (processStatus == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS || processStatus == CEnumerator.ReturnCode.RETURN_CODE_PASS)
                    {
                        // ObjectInfo is created only on the first success, so a request with no
                        // successful item returns it as null rather than as an empty list.
                        if (oCreateCheckListResponse.ObjectInfo == null)
                        {
                            oCreateCheckListResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // CHECKLIST_ID is read after the business call returns, so the reported id
                        // is whatever the header holds at that point. ProcessId cannot come from a
                        // null PROCESS_ID here, because Value was already read for this item at
                        // the top of the iteration.
                        oCreateCheckListResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(checklistRequest.checklist[iIndex].checklistHeader.CHECKLIST_ID),
                            ProcessId = Convert.ToInt32(checklistRequest.checklist[iIndex].PROCESS_ID)
                        });
                    }
                    // This is overwritten on every iteration, so after the loop the baton holds
                    // the last item's code. For statuses SUCCESS, FAIL and PASS, it ends as PASS.
                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                // The message from the exception goes onto the baton, and the loop ends without
                // attempting the remaining items.
                moBaton.Messages.Add(p_oEx.Message);
                // Write methods mark the whole process as Failure on an exception, replacing the
                // code of the last item that finished. Failure is a different enum member from the
                // RETURN_CODE_FAIL used for login rejection.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            // Returns the same object on success and after an exception. After an exception,
            // ObjectInfo still holds the entries added before the failing item.
            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Updates each item in order. ObjectInfo gets an entry only when the item's first
        /// checklistItemDetails entry has OPERATION_ID 0 and the update returned SUCCESS or PASS.
        /// The reported id is that detail's CHECKLIST_ITEM_ID, not the checklist id.
        /// </summary>
        public ProcessResponse UpdateCheckList(ChecklistRequest checklistRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            // Declared at method level and reset on each pass. -1 is the value meaning that no
            // detail was present to read OPERATION_ID from.
            int Action = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < checklistRequest.checklist.Count; iIndex++)
                {
                    // Resetting here keeps an item without details from inheriting the previous
                    // item's Action of 0, which would then index checklistItemDetails[0] on a null
                    // or empty list.
                    Action = -1;
                    moBaton.Messages.ProcessId = checklistRequest.checklist[iIndex].PROCESS_ID.Value;
                    // The update runs before Action is read, so OPERATION_ID is taken from the
                    // item as it stands after the business call.
                    processStatus = oCheckList.UpdateChecklist(checklistRequest.checklist[iIndex]);

                    // Only the first detail is looked at. Details with OPERATION_IDs 0 and 2 give
                    // Action 0; a null or empty list leaves Action at -1.
                    if (checklistRequest.checklist[iIndex].checklistItemDetails != null && checklistRequest.checklist[iIndex].checklistItemDetails.Count > 0)
                    {
                        Action = (int)checklistRequest.checklist[iIndex].checklistItemDetails[0].OPERATION_ID;
                    }

                    // Any Action other than 0, including the -1 default, means no ObjectInfo entry
                    // even when the update succeeded.
                    if (Action == 0)
                    {
                        if (processStatus == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS || processStatus == CEnumerator.ReturnCode.RETURN_CODE_PASS)
                        {
                            if (oCreateCheckListResponse.ObjectInfo == null)
                            {
                                oCreateCheckListResponse.ObjectInfo = new List<ObjectInfo>();
                            }
                            // Indexing [0] cannot go out of range here, because Action is 0 only
                            // when the details list had at least one entry.
                            oCreateCheckListResponse.ObjectInfo.Add(new ObjectInfo()
                            {
                                ObjectId = Convert.ToInt32(checklistRequest.checklist[iIndex].checklistItemDetails[0].CHECKLIST_ITEM_ID),
                                ProcessId = Convert.ToInt32(checklistRequest.checklist[iIndex].PROCESS_ID)
                            });
                        }
                    }

                    // Written after the ObjectInfo step, so the final baton status is the last
                    // item's update result whatever its Action was.
                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Removes each item in request order. No ObjectInfo is produced, so the caller learns
        /// about individual outcomes only through ProcessDetails. After the loop the baton status
        /// is that of the last item.
        /// </summary>
        public ProcessResponse RemoveCheckList(ChecklistRequest checklistRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // An empty list removes nothing and leaves ProcessStatus as it was after login. A
                // null list goes to the catch with Failure.
                for (; iIndex < checklistRequest.checklist.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistRequest.checklist[iIndex].PROCESS_ID.Value;
                    // Each item is removed by its own business call. A FAIL result does not stop
                    // the loop; only an exception does.
                    processStatus = oCheckList.RemoveChecklist(checklistRequest.checklist[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                // Items removed before the exception stay removed as far as this method is
                // concerned; nothing here reverses them.
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Applies each entry of checklistRuleFilter through the business method of the same name.
        /// Apart from the list it walks, the flow matches RemoveCheckList, and no ObjectInfo is
        /// returned.
        /// </summary>
        public ProcessResponse ManageChecklistRuleFilter(ChecklistRuleFilterRequest checklistRuleFilterRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRuleFilterRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // The loop walks checklistRuleFilter, not checklist, so a request that fills only
                // the other lists does nothing here.
                for (; iIndex < checklistRuleFilterRequest.checklistRuleFilter.Count; iIndex++)
                {
                    // As in the other loops, a null PROCESS_ID throws on Value and ends the run
                    // with Failure.
                    moBaton.Messages.ProcessId = checklistRuleFilterRequest.checklistRuleFilter[iIndex].PROCESS_ID.Value;
                    // The return code of each filter call replaces the previous one, and only the
                    // last one survives on the baton.
                    processStatus = oCheckList.ManageChecklistRuleFilter(checklistRuleFilterRequest.checklistRuleFilter[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }
        
        /// <summary>
        /// Creates rules one at a time. ObjectInfo reports the RULE_ID from each successful item's
        /// checklistRuleHeader, using the same SUCCESS-or-PASS test as CreateCheckList.
        /// </summary>
        public ProcessResponse CreateCheckListRule(ChecklistRuleRequest checklistRuleRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRuleRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // A null checklistRule list throws on Count and an empty one runs no iterations;
                // in both cases ObjectInfo is left null.
                for (; iIndex < checklistRuleRequest.checklistRule.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistRuleRequest.checklistRule[iIndex].PROCESS_ID.Value;
                    // The whole rule item goes to the business layer, and its return code drives
                    // the ObjectInfo step below.
                    processStatus = oCheckList.CreateCheckListRule(checklistRuleRequest.checklistRule[iIndex]);

                    // A result other than SUCCESS or PASS silently leaves the rule out of
                    // ObjectInfo. The baton status is the only trace of it from this method.
                    if (processStatus == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS || processStatus == CEnumerator.ReturnCode.RETURN_CODE_PASS)
                    {
                        if (oCreateCheckListResponse.ObjectInfo == null)
                        {
                            oCreateCheckListResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // RULE_ID is read after the create call returns, so the value reported is
                        // whatever the header holds once the business call is done.
                        oCreateCheckListResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(checklistRuleRequest.checklistRule[iIndex].checklistRuleHeader.RULE_ID),
                            ProcessId = Convert.ToInt32(checklistRuleRequest.checklistRule[iIndex].PROCESS_ID)
                        });
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Updates each rule through the business layer in order. Unlike UpdateCheckList, it builds
        /// no ObjectInfo at all, whatever the outcome.
        /// </summary>
        public ProcessResponse UpdateCheckListRule(ChecklistRuleRequest checklistRuleRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRuleRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < checklistRuleRequest.checklistRule.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistRuleRequest.checklistRule[iIndex].PROCESS_ID.Value;
                    // Each rule is handed down whole. A FAIL result from one rule does not prevent
                    // the next from being attempted.
                    processStatus = oCheckList.UpdateCheckListRule(checklistRuleRequest.checklistRule[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                // An exception stops the loop, so later rules in the list are not updated.
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Removes rules in list order. The result for each rule lands on the baton in turn, so
        /// only the last one remains as ProcessStatus.
        /// </summary>
        public ProcessResponse RemoveCheckListRule(ChecklistRuleRequest checklistRuleRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistRuleRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < checklistRuleRequest.checklistRule.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistRuleRequest.checklistRule[iIndex].PROCESS_ID.Value;
                    // The business RemoveCheckListRule receives the full rule item, not only its
                    // header.
                    processStatus = oCheckList.RemoveCheckListRule(checklistRuleRequest.checklistRule[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                // Failure replaces the last item's code, so even if earlier rules were removed,
                // the final status reports failure.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Returns checklist rules for the request, keeping only DataList from the business result.
        /// It follows the GetCheckLists flow, including the fixed ProcessId of 1.
        /// </summary>
        public DataResponse GetCheckListRules(DataRequest getCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                getCheckListResponse.Token = getCheckListRequest.Token;

                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return getCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                // The fixed ProcessId of 1 is set after login succeeds, so a rejected call leaves
                // it at the new baton's initial value.
                moBaton.Messages.ProcessId = 1;
                // A null business result makes this line throw, and the catch leaves DataList
                // unset.
                getCheckListResponse.DataList = oCheckList.GetCheckListRules(getCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return getCheckListResponse;
        }

        /// <summary>
        /// Returns checklist criteria through the business GetCheckListCriteria. Only DataList is
        /// passed back, and an exception leaves ProcessStatus as it was.
        /// </summary>
        public DataResponse GetCheckListCriteria(DataRequest getCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                getCheckListResponse.Token = getCheckListRequest.Token;

                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return getCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The request object is forwarded unchanged. Any filtering it carries is up to the
                // business layer.
                getCheckListResponse.DataList = oCheckList.GetCheckListCriteria(getCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return getCheckListResponse;
        }

        /// <summary>
        /// Applies each entry of checklistUserGroups through the business
        /// ManageCheckListUserGroupLink. No ObjectInfo is built, and the baton keeps the last
        /// entry's status.
        /// </summary>
        public ProcessResponse ManageCheckListUserGroupLink(ChecklistUserGroupRequest checklistUserGrpRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistUserGrpRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // A null checklistUserGroups throws on Count and goes to the catch. An empty list
                // makes no business calls.
                for (; iIndex < checklistUserGrpRequest.checklistUserGroups.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistUserGrpRequest.checklistUserGroups[iIndex].PROCESS_ID.Value;
                    // Each link entry is passed whole, and its result overwrites the previous one.
                    processStatus = oCheckList.ManageCheckListUserGroupLink(checklistUserGrpRequest.checklistUserGroups[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Runs automatic assignment for each transaction header. ObjectInfo gets
        /// CHECKLIST_ASSIGN_ID and PROCESS_ID for each header whose call returned SUCCESS or PASS.
        /// </summary>
        public ProcessResponse ManageAutoChecklistAssignment(ChecklistTransactionRequest checklistAutoAssignmentRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistAutoAssignmentRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // The loop walks checklistTransaction. A null list ends in the catch with Failure.
                for (; iIndex < checklistAutoAssignmentRequest.checklistTransaction.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistAutoAssignmentRequest.checklistTransaction[iIndex].PROCESS_ID.Value;
                    // Only checklistTransactionHeader is passed, with null as the second argument.
                    // No other part of the transaction item is forwarded from here.
                    processStatus = oCheckList.ManageAutoChecklistAssignment(checklistAutoAssignmentRequest.checklistTransaction[iIndex].checklistTransactionHeader, null);

                    // The same SUCCESS-or-PASS test as the create methods decides whether the
                    // assignment is reported.
                    if (processStatus == CEnumerator.ReturnCode.RETURN_CODE_SUCCESS || processStatus == CEnumerator.ReturnCode.RETURN_CODE_PASS)
                    {
                        if (oCreateCheckListResponse.ObjectInfo == null)
                        {
                            oCreateCheckListResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // CHECKLIST_ASSIGN_ID is read from the header after the business call
                        // returns. ProcessId reuses PROCESS_ID, which was already read with Value
                        // for this item, so it is not null here.
                        oCreateCheckListResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(checklistAutoAssignmentRequest.checklistTransaction[iIndex].checklistTransactionHeader.CHECKLIST_ASSIGN_ID),
                            ProcessId = Convert.ToInt32(checklistAutoAssignmentRequest.checklistTransaction[iIndex].PROCESS_ID)
                        });
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Runs manual assignment for each transaction header. Nothing is reported in ObjectInfo,
        /// so the outcome per item shows up only in ProcessDetails.
        /// </summary>
        public ProcessResponse ManageManualChecklistAssignment(ChecklistTransactionRequest checklistManualAssignmentRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checklistManualAssignmentRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < checklistManualAssignmentRequest.checklistTransaction.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checklistManualAssignmentRequest.checklistTransaction[iIndex].PROCESS_ID.Value;
                    // Only the header is passed, and the business overload used here takes no
                    // second argument, unlike the automatic assignment call.
                    processStatus = oCheckList.ManageManualChecklistAssignment(checklistManualAssignmentRequest.checklistTransaction[iIndex].checklistTransactionHeader);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                // As in the other write methods, the exception message is kept and the whole call
                // is marked Failure.
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Returns assigned checklists for the request through the business GetAssignedChecklists.
        /// Only DataList is copied back.
        /// </summary>
        public DataResponse GetAssignedChecklists(DataRequest getAssignCheckListDetRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse dataResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                dataResponse.Token = getAssignCheckListDetRequest.Token;

                if (moAccessControl.ManageLogin(dataResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return dataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is the only field taken from the business result. Token and
                // ProcessDetails come from this method.
                dataResponse.DataList = oCheckList.GetAssignedChecklists(getAssignCheckListDetRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                dataResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Assigns checkpoints manually. Unlike the checklist assignment methods, it hands down
        /// each item's checklistTransactionDetails rather than its header.
        /// </summary>
        public ProcessResponse ManageManualCheckpointAssignment(ChecklistTransactionRequest checkpointManualAssignmentRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = checkpointManualAssignmentRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < checkpointManualAssignmentRequest.checklistTransaction.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = checkpointManualAssignmentRequest.checklistTransaction[iIndex].PROCESS_ID.Value;
                    // Passes checklistTransactionDetails, so the header of each transaction item
                    // is not forwarded from here.
                    processStatus = oCheckList.ManageManualCheckpointAssignment(checkpointManualAssignmentRequest.checklistTransaction[iIndex].checklistTransactionDetails);

                    // The last item's code is left on the baton unless an exception later replaces
                    // it with Failure.
                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Updates triggered checklists, passing each transaction item whole to the business
        /// UpdateTriggeredChecklist. It returns no ObjectInfo.
        /// </summary>
        public ProcessResponse UpdateTriggeredChecklist(ChecklistTransactionRequest updateTriggerCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = updateTriggerCheckListRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < updateTriggerCheckListRequest.checklistTransaction.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = updateTriggerCheckListRequest.checklistTransaction[iIndex].PROCESS_ID.Value;
                    // The full transaction item is forwarded, header and details together, unlike
                    // the assignment methods above, which pass only one of them.
                    processStatus = oCheckList.UpdateTriggeredChecklist(updateTriggerCheckListRequest.checklistTransaction[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                // A failing item stops the loop, and the items before it keep whatever the
                // business layer did with them.
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Closes each checklist listed in checklistClosureDetails through the business
        /// CloseChecklist. No ObjectInfo is built.
        /// </summary>
        public ProcessResponse CloseChecklist(ChecklistClosureRequest closeCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = closeCheckListRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                // A null checklistClosureDetails throws on Count and goes to the catch. An empty
                // list closes nothing.
                for (; iIndex < closeCheckListRequest.checklistClosureDetails.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = closeCheckListRequest.checklistClosureDetails[iIndex].PROCESS_ID.Value;
                    // Each closure entry is passed with false and null as the second and third
                    // arguments; this method never passes any other values for them.
                    processStatus = oCheckList.CloseChecklist(closeCheckListRequest.checklistClosureDetails[iIndex],false,null);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Runs automatic closure for each entry of checklistAutoClosureDetails. The flow matches
        /// CloseChecklist, except that the business method takes only the entry.
        /// </summary>
        public ProcessResponse AutoCloseChecklist(ChecklistAutoClosureRequest autocloseCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            ProcessResponse oCreateCheckListResponse = new ProcessResponse();
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            int iIndex = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                oCreateCheckListResponse.Token = autocloseCheckListRequest.Token;

                if (moAccessControl.ManageLogin(oCreateCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        oCreateCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return oCreateCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                iIndex = 0;
                for (; iIndex < autocloseCheckListRequest.checklistAutoClosureDetails.Count; iIndex++)
                {
                    moBaton.Messages.ProcessId = autocloseCheckListRequest.checklistAutoClosureDetails[iIndex].PROCESS_ID.Value;
                    // Each closure result replaces the previous one on the baton.
                    processStatus = oCheckList.AutoCloseChecklist(autocloseCheckListRequest.checklistAutoClosureDetails[iIndex]);

                    moBaton.Messages.ProcessStatus = (int)processStatus;
                }

            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                oCreateCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }

            return oCreateCheckListResponse;
        }

        /// <summary>
        /// Returns triggered checklists for the request through the business
        /// GetTriggeredCheckLists, keeping only DataList.
        /// </summary>
        public DataResponse GetTriggeredCheckLists(DataRequest getTriggerCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                getCheckListResponse.Token = getTriggerCheckListRequest.Token;

                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return getCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // If this call throws, the message is stored, ProcessStatus is untouched, and the
                // caller gets no DataList.
                getCheckListResponse.DataList = oCheckList.GetTriggeredCheckLists(getTriggerCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return getCheckListResponse;
        }

        /// <summary>
        /// Imports checklists in one business call for the whole request, rather than looping over
        /// items here. The response object is the one the business layer returns, with the caller's
        /// token and this gateway's ProcessDetails written onto it.
        /// </summary>
        public ProcessResponse BulkImportChecklist(ChecklistRequest oChecklistRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            // The token is kept in a local instead of on the response, because the response object
            // is replaced by the business result below.
            string token = string.Empty;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            // One ProcessId is used for the whole import, since the items are not handed down one
            // by one.
            int processId = 1;
            ProcessResponse bulkImportResponse = new ProcessResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                // Unlike the other methods, the token is not copied onto the response before
                // login, so a rejected call never echoes it.
                token = oChecklistRequest.Token;

                if (moAccessControl.ManageLogin(token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    // The request token was never put on this response, so neither branch returns
                    // it. If mfAuthenticated is true, Token is set to an empty string; otherwise
                    // it keeps whatever ProcessResponse starts with.
                    if (mfAuthenticated)
                    {
                        bulkImportResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return bulkImportResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = processId;
                // The business result replaces the response object outright. If the call throws,
                // this assignment does not happen, and the caller gets the initial instance
                // without the token.
                bulkImportResponse = oCheckList.BulkImportChecklist(oChecklistRequest);
                // Token is written after the replacement, so the caller's token ends up on the
                // result whatever the business layer put there.
                bulkImportResponse.Token = token;
            }
            catch (Exception p_oEx)
            {
                // No ProcessStatus is set here, unlike in the other write methods, so the baton
                // keeps whatever status it had when the exception was thrown.
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                // ProcessDetails goes onto whichever object bulkImportResponse refers to now: the
                // business result on success, or the initial instance after a rejection or an
                // exception.
                bulkImportResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return bulkImportResponse;
        }

        /// <summary>
        /// Returns checklist history for the request through the business GetCheckListHistory. Only
        /// DataList is passed back.
        /// </summary>
        public DataResponse GetCheckListHistory(DataRequest getCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                getCheckListResponse.Token = getCheckListRequest.Token;

                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return getCheckListResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The request is forwarded as is; the DataList comes back unchanged from the
                // business result.
                getCheckListResponse.DataList = oCheckList.GetCheckListHistory(getCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return getCheckListResponse;
        }

        /// <summary>
        /// Returns common trigger checklists through the business GetCommonTriggerCheckList,
        /// following the same query flow and fixed ProcessId as GetCheckLists.
        /// </summary>
        public DataResponse GetCommonTriggerCheckList(DataRequest oCommonTriggerCheckListRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse getCheckListResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                getCheckListResponse.Token = oCommonTriggerCheckListRequest.Token;

                if (moAccessControl.ManageLogin(getCheckListResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        getCheckListResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return getCheckListResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // A null business result throws here, and the catch leaves DataList unset and
                // ProcessStatus unchanged.
                getCheckListResponse.DataList = oCheckList.GetCommonTriggerCheckList(oCommonTriggerCheckListRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                getCheckListResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return getCheckListResponse;
        }

        /// <summary>
        /// Returns the status of triggered items through the business GetTriggredItemStatus. Only
        /// DataList is copied, and the token is echoed or blanked as in the other queries.
        /// </summary>
        public DataResponse GetTriggredItemStatus(DataRequest getCheckListDetailsRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse dataResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                dataResponse.Token = getCheckListDetailsRequest.Token;

                if (moAccessControl.ManageLogin(dataResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return dataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The method name is passed through as written; the business class exposes it
                // under the same spelling.
                dataResponse.DataList = oCheckList.GetTriggredItemStatus(getCheckListDetailsRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                dataResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Returns trigger details for checklists through the business GetCheckListTriggerDetails,
        /// using the same query flow as the other DataResponse methods.
        /// </summary>
        public DataResponse GetCheckListTriggerDetails(DataRequest getCheckListTriggerDetailsRequest)
        {
            moBaton = new CBaton();
            bool mfAuthenticated = false;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CChecklist oCheckList = new PelvaNix.CChecklist(ref moBaton);
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            CEnumerator.ReturnCode processStatus = CEnumerator.ReturnCode.RETURN_CODE_FAIL;
            DataResponse dataResponse = new DataResponse();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_Start);
                dataResponse.Token = getCheckListTriggerDetailsRequest.Token;

                if (moAccessControl.ManageLogin(dataResponse.Token, ref mfAuthenticated, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.RETURN_CODE_FAIL)
                {
                    if (mfAuthenticated)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)processStatus;

                    return dataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // DataList is the only part of the business result kept. Errors leave it unset and
                // add a message to the baton.
                dataResponse.DataList = oCheckList.GetCheckListTriggerDetails(getCheckListTriggerDetailsRequest).DataList;
            }
            catch (Exception p_oEx)
            {
                moBaton.Messages.Add(p_oEx.Message);
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Process_End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref processDetails);
                // Every path that reaches the try, including rejection and exceptions, gets
                // ProcessDetails attached here before the response is returned.
                dataResponse.ProcessDetails = processDetails;

                moAccessControl = null;
                oDiag = null;
                oCheckList = null;
                processDetails = null;
            }
            return dataResponse;
        }
    }
}
