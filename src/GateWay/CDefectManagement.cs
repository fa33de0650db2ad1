/*
 * Wraps snag, issue and NCR operations, a dashboard read and an operation log read around the
 * business class PelvaNix.CDefectManagement, checking the session first and shaping its result
 * into a response. Every helper a method builds takes the current moBaton by ref, and finally
 * turns the baton into ProcessDetails through CTools.ExitHandler. Group calls and the update,
 * remove and process calls loop over the request list with one business call per record, while
 * CreateSnag, CreateIssue and CreateNCR pass the whole request to one call and return the business
 * layer's response. Read calls copy only DataList and tag the work as process 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PelvaNix;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix
{
    namespace GateWay
    {
        /// <summary>
        /// Gateway for snag, issue and NCR records and their groups. Every public method has the
        /// same shape: a fresh baton, a session and module-rights check, the business call, then in
        /// finally the End trace, scheduled processing and the process details on the response. No
        /// exception leaves a public method through the try body. Each call returns a response,
        /// with any failure carried as a baton message.
        /// </summary>
        public class CDefectManagement
        {
            /// <summary>
            /// Holds the messages, process id and status of the call in progress. Each public
            /// method assigns a fresh CBaton first, so the field never keeps state from an earlier
            /// call into the next one, and every helper built during a call gets that call's baton.
            /// </summary>
            CBaton moBaton;

            /// <summary>
            /// Creates each snag group in request order under DM rights. The PPA flag from
            /// configuration is stamped on each header before its business call. Each group that
            /// comes back Created or Updated is listed in ObjectInfo with its group id and process
            /// id.
            /// </summary>
            public ProcessResponse CreateSnagGroup(SnagGroupRequest oSnagGroupRequest)
            {
                // The baton is replaced before any helper is built, because each helper below
                // receives moBaton by ref when it is constructed. Built any earlier, they would be
                // handed the previous call's baton.
                moBaton = new CBaton();
                // Only ManageLogin can change this flag, through its ref parameter, and the
                // refused-login branch is the only place in this method that reads it. Starting it
                // at false means a refused call returns the caller's token unless ManageLogin asks
                // for a refresh.
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                // TryParse leaves the out value false when the setting is missing or not a
                // boolean, so PPA counts as off unless the configuration spells out true.
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // Created before the try so that the refused-login return, the catch and finally
                // all work on this one object. It is never replaced in this method, so ObjectInfo
                // entries added in the loop are still on it when an exception cuts the loop short.
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                // Starts empty. Finally passes it to ExitHandler by ref and attaches whatever list
                // comes back to the response, so until then it holds nothing the caller will see.
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    // The Start trace is the first step inside the try and runs after every helper
                    // exists, so each Start traced here is followed by the End trace in finally,
                    // whether the call then succeeds, is refused or throws.
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    // A null request makes this line throw NullReferenceException. The catch
                    // records the message, and the response goes back with no token, no ObjectInfo
                    // and process details from finally.
                    oResponse.Token = oSnagGroupRequest.Token;

                    // The token is checked together with module WII and submodule DM rights. All
                    // snag calls use DM, issue calls use IM, NCR calls use NCR, and the dashboard
                    // uses IM.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // Only ReturnCode.Failed stops the call. Any other login result lets
                    // processing continue.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        // When ManageLogin sets blnRefreshToken, the caller gets an empty token
                        // back. Otherwise the token it sent is returned unchanged.
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        // The login result becomes the process status. The return still goes
                        // through finally, so a refused call also gets the End trace, scheduled
                        // processing and process details.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    // CTools is created only after the login check has passed, so a refused call
                    // never reaches an operation-code lookup and never reads snagGroups.
                    CTools cTools = new CTools(ref moBaton);

                    // Records are handled one at a time in request order, with one business call
                    // each. This method rolls nothing back, so a failure part way leaves earlier
                    // records as the business layer left them. An empty list makes no business
                    // call, and a null list throws on Count into the catch.
                    for (intRecords = 0; intRecords < oSnagGroupRequest.snagGroups.Count; intRecords++)
                    {
                        // PROCESS_ID.Value throws when a record has no process id. The catch then
                        // keeps the message and skips every later record, while the records
                        // already handled stay processed.
                        moBaton.Messages.ProcessId = oSnagGroupRequest.snagGroups[intRecords].PROCESS_ID.Value;                        
                        // OPERATION_ID.Value throws the same way for a header without an operation
                        // id. This happens after ProcessId has been set, so the failure is
                        // reported against that record's process id.
                        Int32 intOperationId = oSnagGroupRequest.snagGroups[intRecords].snagGroupHeader.OPERATION_ID.Value;
                        // The lookup runs after ProcessId is set and before the business call. An
                        // exception from it is therefore reported under this record's process id,
                        // and the record is never sent to the business layer.
                        _ = cTools.GetOperationCode(OperationType.SnagGroup, intOperationId);

                        // Boolean.TryParse ignores case and surrounding whitespace. "true" or "
                        // True " gives PPAFlag.Yes, while "1", "yes", an empty value or a missing
                        // key leave blnIsPPAEnabled false and give PPAFlag.No. The flag goes on
                        // the header before the business call so that call sees it.
                        oSnagGroupRequest.snagGroups[intRecords].snagGroupHeader.IS_PPA_ENABLED = blnIsPPAEnabled == true ? PPAFlag.Yes : PPAFlag.No;
                        // The code returned here decides two things: whether the group is listed
                        // in ObjectInfo, and the status written at the end of the iteration.
                        // Created and Updated are the only codes that list it. Any other code is
                        // still recorded as the status, and the loop moves on.
                        eReturnCode = biz.CreateSnagGroup(oSnagGroupRequest.snagGroups[intRecords]);

                        if (eReturnCode == ReturnCode.Created || eReturnCode == ReturnCode.Updated)
                        {
                            // ObjectInfo is created only when the first record comes back Created
                            // or Updated. If no record reaches either result, ObjectInfo stays
                            // null rather than being an empty list. With three groups where only
                            // the second is created, it holds one entry.
                            if (oResponse.ObjectInfo == null)
                            {
                                oResponse.ObjectInfo = new List<ObjectInfo>();
                            }
                            // SNAG_GROUP_ID is read from the header after biz.CreateSnagGroup has
                            // run on that same object, so any id the business layer wrote into it
                            // is the one reported. Convert.ToInt32 turns a null id into 0, and a
                            // value outside the Int32 range throws into the catch.
                            oResponse.ObjectInfo.Add(new ObjectInfo
                            {
                                ObjectId = Convert.ToInt32(oSnagGroupRequest.snagGroups[intRecords].snagGroupHeader.SNAG_GROUP_ID),
                                ProcessId = Convert.ToInt32(oSnagGroupRequest.snagGroups[intRecords].PROCESS_ID)
                            });
                        }

                        // ProcessId was set at the top of this iteration, so the status written
                        // here belongs to the same record.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    // Any exception ends the try block. Only its message is kept in the baton, and
                    // the response built so far is still returned with process details attached.
                    moBaton.Messages.Add(exp.Message);
                    // Failure replaces the status the last finished record left. A run that stops
                    // on the third of five groups reports Failure, even though the first two were
                    // created and are still listed in ObjectInfo.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    // End is traced on every exit path, including a refused login and a caught
                    // exception.
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    // A new CTools is made here because cTools is declared inside try and is out
                    // of scope in finally.
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    // Scheduled processing runs on every exit path, and it runs before the exit
                    // handler builds the process details.
                    utl.ManageScheduledProcess();

                    // ExitHandler takes the list by ref and may hand back a different list
                    // instance, so the assignment to ProcessDetails must follow it.
                    oTools.ExitHandler(null, ref lstProcessDetail);
                    // The early return inside try has already picked oResponse as the result, but
                    // finally still runs before control leaves. Because oResponse is a reference,
                    // the ProcessDetails set here reach the caller on every path: success, refused
                    // login and caught exception.
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    // oResponse.ProcessDetails already holds the list reference, so clearing this
                    // local does not empty the details the caller receives.
                    lstProcessDetail = null;
                }

                // Reached when the loop has finished or the catch has handled an exception. The
                // refused-login path has already returned the same oResponse from inside the try,
                // after finally ran.
                return oResponse;
            }

            /// <summary>
            /// Updates each snag group in request order under DM rights. The status left in the
            /// baton after the loop is the one from the last record handled.
            /// </summary>
            public ProcessResponse UpdateSnagGroup(SnagGroupRequest oSnagGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // No ObjectInfo is built in this method, unlike CreateSnagGroup. A successful
                // response therefore carries only the caller's token and the process details that
                // finally attaches.
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagGroupRequest.Token;

                    // Updates are checked against the same WII module and DM submodule pair as
                    // snag group creation, so this call takes the same rights argument as
                    // CreateSnagGroup.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // Only Failed stops the updates. Any other login result carries on into the
                    // loop, and nothing else in this method looks at the login result again.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // With an empty snagGroups list the loop body never runs. Neither ProcessId
                    // nor ProcessStatus is written in that case, and the baton keeps the values a
                    // new CBaton starts with.
                    for (intRecords = 0; intRecords < oSnagGroupRequest.snagGroups.Count; intRecords++)
                    {
                        // A group with no PROCESS_ID throws here, before its operation id is read.
                        // The baton's ProcessId then still holds the previous group's id when the
                        // catch runs, or the starting value if this is the first group.
                        moBaton.Messages.ProcessId = oSnagGroupRequest.snagGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oSnagGroupRequest.snagGroups[intRecords].snagGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.SnagGroup, intOperationId);

                        // No PPA flag is stamped on updates. Only the create calls for snag groups
                        // and snags set IS_PPA_ENABLED.
                        eReturnCode = biz.UpdateSnagGroup(oSnagGroupRequest.snagGroups[intRecords]);
                        // Each iteration overwrites the status. With three groups whose calls
                        // return Updated, Updated and Failed, the baton is left with Failed under
                        // the third group's process id, and that Failed does not stop the loop.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Any exception writes Failure here, whether it came from a missing id, the
                    // operation lookup or the business call. This is a different ReturnCode member
                    // from the Failed that a refused login writes.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each snag group in request order under DM rights. One business call is made
            /// per group, and an exception stops the remaining groups.
            /// </summary>
            public ProcessResponse RemoveSnagGroup(SnagGroupRequest oSnagGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                // The business object is constructed before the login check, so its constructor
                // runs for every call, including calls that are then refused.
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagGroupRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // A refused remove returns before snagGroups is read. Nothing is removed, and
                    // even a request whose list is null gets a plain Failed status rather than an
                    // exception message.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);                    

                    // Groups are removed in list order. If the second of three throws, the first
                    // stays removed and the third is never attempted, because the catch sits
                    // outside the loop.
                    for (intRecords = 0; intRecords < oSnagGroupRequest.snagGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oSnagGroupRequest.snagGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oSnagGroupRequest.snagGroups[intRecords].snagGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.SnagGroup, intOperationId);

                        // The result is recorded as the status but not tested, so a group whose
                        // removal returns Failed does not stop the groups after it. Only an
                        // exception ends the loop early.
                        eReturnCode = biz.RemoveSnagGroup(oSnagGroupRequest.snagGroups[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Only the exception's message is kept in the baton. Its type and stack trace
                    // are not recorded anywhere in this method.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Returns the snag group list from the business layer under DM rights. Only DataList
            /// is passed through.
            /// </summary>
            public DataResponse GetSnagGroupList(DataRequest oGetSnagGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                // Built before the try so that the refused-login return, the catch and finally all
                // share it. This method never replaces it, so every exit path returns this same
                // object.
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagGroupRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // The Failed written in this branch is the only status this read method writes
                    // itself. On the success and exception paths ProcessStatus is left as the
                    // helpers and the business layer left it in the baton.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // This call makes a single business request, so it carries the fixed process
                    // id 1 rather than an id taken from the request.
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList is copied from the business result, so the token returned is
                    // the one the caller sent, and the process details come from this method's
                    // finally.
                    oDataResponse.DataList = biz.GetSnagGroupList(oGetSnagGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // No status is written here, unlike the looping write calls. DataList also
                    // stays unset when the business call threw, because the assignment never ran.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    // End is traced on the refused, successful and exception paths alike, after
                    // the Start that opened the try.
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Returns snag group details under DM rights as one process with id 1.
            /// </summary>
            public DataResponse GetSnagGroupDetails(DataRequest oGetSnagGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagGroupRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // Reading snag group details needs the same WII and DM rights as creating,
                    // updating or removing snag groups.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // ProcessId 1 is set only after a successful login. A refused call therefore
                    // reports Failed under the process id a new baton starts with, not under 1.
                    moBaton.Messages.ProcessId = 1;
                    // Only DataList is taken from the business result. Token and process details
                    // are set by this method.
                    oDataResponse.DataList = biz.GetSnagGroupDetails(oGetSnagGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // If GetSnagGroupDetails returns null, reading its DataList throws
                    // NullReferenceException, and that message is recorded here like any other
                    // exception.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    // Scheduled processing runs here on every exit, including a refused login, so
                    // a plain read can trigger it just as a write call does.
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Creates snags under DM rights with a single business call for the whole request.
            /// Input is validated first, and only the first list entry is stamped with the PPA
            /// flag.
            /// </summary>
            public ProcessResponse CreateSnag(SnagListRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;
                // Access control, diagnostics and the business object are built before validation.
                // Each of them gets this call's baton, even when validation then throws and
                // nothing else runs.
                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                // This CUtility is used for validation. It is built outside the try with the
                // current baton, and it is a separate instance from the one finally builds for
                // scheduled processing.
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                try
                {
                    // Validation runs before the Start trace and before the login check. If it
                    // throws, neither of them runs and nothing reaches the business layer. The
                    // catch keeps the message, and finally still traces End.
                    oUtility.ValidateInputData(oSnagRequest);
                    // Start is traced only after validation passes. A request that fails
                    // validation therefore produces an End trace in finally with no Start before
                    // it.
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    // The token is copied only after validation, so a request that fails
                    // validation gets back a response whose Token was never set from the request.
                    oResponse.Token = oSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Only the first entry of snagLists is stamped with the PPA flag. An empty
                    // list throws ArgumentOutOfRangeException here, and the catch handles it
                    // before any business call is made.
                    oSnagRequest.snagLists[0].snagHeader.IS_PPA_ENABLED = blnIsPPAEnabled == true ? PPAFlag.Yes : PPAFlag.No;

                    // The business layer returns its own ProcessResponse, which replaces the
                    // object built above. The token copied before the login check goes with it, so
                    // it is set again on the next line. If this call throws, the original object
                    // stays in oResponse and that is what gets returned.
                    oResponse = biz.CreateSnag(oSnagRequest);
                    // The response now comes from the business layer, so the caller's token is
                    // copied back onto it.
                    oResponse.Token = oSnagRequest.Token;
                }
                catch (Exception exp)
                {
                    // No status is written here. A failed create keeps whatever status validation,
                    // the login check or the business layer left in the baton, and the added
                    // message is this method's only record of the error.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                    oUtility = null;
                }

                // Returns the business layer's response carrying the caller's token, or the
                // locally built response when anything threw before biz.CreateSnag returned.
                return oResponse;
            }

            /// <summary>
            /// Updates each snag list entry in request order under DM rights. Each entry needs
            /// PROCESS_ID and an OPERATION_ID on its header.
            /// </summary>
            public ProcessResponse UpdateSnag(SnagListRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // This response is never replaced, unlike in CreateSnag. Entries updated before a
                // failure are therefore reported only through process details, since no per-entry
                // result is added to the response.
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each snagLists entry is one record and gets one UpdateSnag call, in list
                    // order. Three entries mean three business calls, and an exception in the
                    // second leaves the third untouched.
                    for (intRecords = 0; intRecords < oSnagRequest.snagLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oSnagRequest.snagLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oSnagRequest.snagLists[intRecords].snagHeader.OPERATION_ID.Value;
                        // Snag entries are looked up under OperationType.Snag, while the snag
                        // group calls use OperationType.SnagGroup for the same kind of header id.
                        _ = cTools.GetOperationCode(OperationType.Snag, intOperationId);

                        // UpdateSnag gets no PPA flag. Among the snag list calls, only CreateSnag
                        // sets IS_PPA_ENABLED, and it sets it only on the first entry.
                        eReturnCode = biz.UpdateSnag(oSnagRequest.snagLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Failure overwrites the last entry's status. ProcessId keeps the id of the
                    // entry being handled, or the previous entry's id when the failing entry had
                    // no PROCESS_ID to read.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each snag list entry in request order under DM rights. An exception ends the
            /// loop, and entries already removed stay removed.
            /// </summary>
            public ProcessResponse RemoveSnag(SnagListRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // Never reassigned in this method, so the object created here is the one returned
                // on every path, with ProcessDetails attached in finally.
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // A refused login returns before snagLists is touched. A request with a null
                    // list therefore still comes back with Failed, not with an exception message.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // A null snagLists throws on the first Count test, before any removal. The
                    // catch reports it as Failure, and the baton's ProcessId keeps its starting
                    // value.
                    for (intRecords = 0; intRecords < oSnagRequest.snagLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oSnagRequest.snagLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oSnagRequest.snagLists[intRecords].snagHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.Snag, intOperationId);

                        // The whole entry goes to the business layer. This method itself reads
                        // only the entry's PROCESS_ID and the header's OPERATION_ID.
                        eReturnCode = biz.RemoveSnag(oSnagRequest.snagLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Entries removed before the exception stay removed, and nothing in this
                    // method records how many were done before it stopped.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Snag status request under DM rights. It reports one process per log, numbered by
            /// position.
            /// </summary>
            public ProcessResponse UpdateSnagStatus(SnagProcessLogRequest oSnagProcessLogRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagProcessLogRequest.Token;

                    // Status changes are checked against the same WII and DM pair as the other
                    // snag writes.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each log goes to biz.ProcessSnag, the same business method ProcessSnag
                    // calls. The two gateway methods differ only in how the process id is chosen:
                    // here it comes from the log's position, there from the log's own PROCESS_ID.
                    for (intRecords = 0; intRecords < oSnagProcessLogRequest.snagProcessLogs.Count; intRecords++)
                    {
                        // Process ids here are numbered by position from 1, so three logs are
                        // reported as 1, 2 and 3.
                        moBaton.Messages.ProcessId = intRecords + 1;
                        // No operation code is looked up and no field of the log is read here, so
                        // a log lacking PROCESS_ID is still passed on to the business layer.
                        eReturnCode = biz.ProcessSnag(oSnagProcessLogRequest.snagProcessLogs[intRecords]);
                        // With two logs whose calls return Updated and then Failed, the status
                        // left in the baton is Failed under process id 2. That Failed does not
                        // stop the loop.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Failure is written under the position id of the log being processed when the
                    // exception occurred, for example 3 if the third call threw.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Returns the snag list under DM rights. The token sent is returned unless the login
            /// check blanks it.
            /// </summary>
            public DataResponse GetSnagList(DataRequest oGetSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                // The read response is built outside the try, so the refused, successful and
                // exception paths all return this same object.
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // Because the id is fixed at 1, a successful list read names process 1 in its
                    // details, whatever the request contains.
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList is kept from the business response. If the call throws,
                    // DataList keeps the value the new DataResponse started with.
                    oDataResponse.DataList = biz.GetSnagList(oGetSnagRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The catch keeps the message and lets the method return normally. The caller
                    // receives the response with process details instead of an exception.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns snag details under DM rights as one process with id 1.
            /// </summary>
            public DataResponse GetSnagDetails(DataRequest oGetSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    // Any login result other than Failed goes on to the details read. On that path
                    // this method does not look at the refresh flag.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // The request is passed to the business layer unchanged. This method reads
                    // only its Token, for the response and the login check.
                    oDataResponse.DataList = biz.GetSnagDetails(oGetSnagRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The message is the only sign of the error: DataList stays unset and no
                    // status is written here.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns snag counts by status under DM rights. Only DataList is taken from the
            /// business result.
            /// </summary>
            public DataResponse GetSnagListStatusCount(DataRequest oGetSnagListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    // Token is read inside the try, so a null request is caught here. It still
                    // gets process details, and no token is set on the response.
                    oDataResponse.Token = oGetSnagListRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // The counts reach the caller only through DataList. The gateway neither
                    // totals them nor changes their shape.
                    oDataResponse.DataList = biz.GetSnagListStatusCount(oGetSnagListRequest).DataList;
                }
                catch (Exception exp)
                {
                    // An exception leaves DataList unset and records only the message. No status
                    // is written here.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns snag status counts by origin under DM rights as one process with id 1.
            /// </summary>
            public DataResponse GetOriginWiseSnagStatusCount(DataRequest oGetSnagListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagListRequest.Token;

                    // Counts by origin are guarded by the same WII and DM pair as the plain snag
                    // status counts.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // As in the other read calls, the process id is fixed at 1 because one
                    // business call serves the whole request.
                    moBaton.Messages.ProcessId = 1;

                    // The business method receives the whole DataRequest unchanged, and only
                    // DataList of its result is returned to the caller.
                    oDataResponse.DataList = biz.GetOriginWiseSnagStatusCount(oGetSnagListRequest).DataList;
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Passes each snag process log to the business layer in request order under DM rights.
            /// Each log is tracked by its own PROCESS_ID.
            /// </summary>
            public ProcessResponse ProcessSnag(SnagProcessLogRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // An empty snagProcessLogs list makes no business call and leaves ProcessId
                    // and ProcessStatus as the new baton set them. A null list throws on Count and
                    // ends as Failure.
                    for (intRecords = 0; intRecords < oSnagRequest.snagProcessLogs.Count; intRecords++)
                    {
                        // Each log carries its own PROCESS_ID, which is read with .Value and
                        // throws into the catch when absent. No operation code is looked up for
                        // process logs.
                        moBaton.Messages.ProcessId = oSnagRequest.snagProcessLogs[intRecords].PROCESS_ID.Value;

                        // Unlike UpdateSnagStatus, which numbers logs 1, 2, 3 by position, this
                        // method reports each log under its own PROCESS_ID. Logs carrying 40 and
                        // 41 are reported as 40 and 41.
                        eReturnCode = biz.ProcessSnag(oSnagRequest.snagProcessLogs[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // A log without PROCESS_ID fails before its business call, so it is never
                    // processed, the status becomes Failure and the logs after it are skipped.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Snag notification under DM rights. The business result's DataList is returned as one
            /// process with id 1.
            /// </summary>
            public DataResponse NotifySnag(DataRequest oGetSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetSnagRequest.Token;

                    // Notification is guarded by the same WII and DM rights as reading snags.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.DM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // The notify result reaches the caller only through DataList. Nothing here
                    // inspects it or turns it into a status.
                    oDataResponse.DataList = biz.NotifySnag(oGetSnagRequest).DataList;
                }
                catch (Exception exp)
                {
                    // As with the other reads, an exception writes no status and leaves DataList
                    // unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            // Issue Management
            public ProcessResponse CreateIssueGroup(IssueGroupRequest oIssueGroupRequest)
            {
                // CreateIssueGroup: creates each issue group in request order under IM rights, and
                // reports those that come back Created or Updated in ObjectInfo. Unlike snag
                // groups, no PPA flag is stamped.
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                // Every helper here is constructed after the baton assignment above, and each
                // takes moBaton by ref.
                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueGroupRequest.Token;

                    // Issue groups are checked against the IM submodule rather than the DM
                    // submodule used for snag groups.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Groups are created one by one in list order. A group that returns neither
                    // Created nor Updated is left out of ObjectInfo but does not stop the groups
                    // after it.
                    for (intRecords = 0; intRecords < oIssueGroupRequest.IssueGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oIssueGroupRequest.IssueGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oIssueGroupRequest.IssueGroups[intRecords].issueGroupHeader.OPERATION_ID.Value;
                        // The lookup uses OperationType.IssueGroup and runs after ProcessId is
                        // set, so an exception from it is reported against this group.
                        _ = cTools.GetOperationCode(OperationType.IssueGroup, intOperationId);

                        // Nothing is stamped on the header before this call, unlike snag group
                        // creation, so IS_PPA_ENABLED is not touched by this method.
                        eReturnCode = biz.CreateIssueGroup(oIssueGroupRequest.IssueGroups[intRecords]);

                        // PROCESS_ID has already been read with .Value in this iteration, so by
                        // the time ObjectInfo is filled it is known to be present, and
                        // Convert.ToInt32 yields that same number.
                        if (eReturnCode == ReturnCode.Created || eReturnCode == ReturnCode.Updated)
                        {
                            // ObjectInfo stays null unless at least one issue group returns
                            // Created or Updated. Callers must handle null as well as a filled
                            // list.
                            if (oResponse.ObjectInfo == null)
                            {
                                oResponse.ObjectInfo = new List<ObjectInfo>();
                            }
                            // ISSUE_GROUP_ID is read after biz.CreateIssueGroup has run on the
                            // same header, so an id filled in by that call is the one reported. A
                            // null id becomes 0 through Convert.ToInt32.
                            oResponse.ObjectInfo.Add(new ObjectInfo
                            {
                                ObjectId = Convert.ToInt32(oIssueGroupRequest.IssueGroups[intRecords].issueGroupHeader.ISSUE_GROUP_ID),
                                ProcessId = Convert.ToInt32(oIssueGroupRequest.IssueGroups[intRecords].PROCESS_ID)
                            });
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Groups created before the exception keep their ObjectInfo entries. The
                    // caller therefore receives both their ids and the Failure status in one
                    // response.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Updates each issue group in request order under IM rights. Each group needs
            /// PROCESS_ID and a header OPERATION_ID.
            /// </summary>
            public ProcessResponse UpdateIssueGroup(IssueGroupRequest oIssueGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // Never replaced in this method, so this object carries the caller's token back,
                // unless the refresh flag blanked it on a refused login.
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueGroupRequest.Token;

                    // Issue group updates need the IM submodule, as issue group creation does.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    for (intRecords = 0; intRecords < oIssueGroupRequest.IssueGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oIssueGroupRequest.IssueGroups[intRecords].PROCESS_ID.Value;
                        // A null issueGroupHeader throws NullReferenceException here, before the
                        // lookup. That ends the loop for this group and for every group after it.
                        Int32 intOperationId = oIssueGroupRequest.IssueGroups[intRecords].issueGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.IssueGroup, intOperationId);

                        eReturnCode = biz.UpdateIssueGroup(oIssueGroupRequest.IssueGroups[intRecords]);
                        // The status is overwritten for every group, so after the loop it reflects
                        // only the last group's update result.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Failure marks the whole call, although groups updated before the exception
                    // keep their changes.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each issue group in request order under IM rights. An exception stops the
            /// remaining groups.
            /// </summary>
            public ProcessResponse RemoveIssueGroup(IssueGroupRequest oIssueGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueGroupRequest.Token;

                    // Removal is checked against IM, the same submodule as the other issue group
                    // calls.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // A null IssueGroups list throws on Count and is reported as Failure with
                    // nothing removed.
                    for (intRecords = 0; intRecords < oIssueGroupRequest.IssueGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oIssueGroupRequest.IssueGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oIssueGroupRequest.IssueGroups[intRecords].issueGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.IssueGroup, intOperationId);

                        // A Failed result from one removal is recorded but does not stop the loop.
                        // Only an exception does.
                        eReturnCode = biz.RemoveIssueGroup(oIssueGroupRequest.IssueGroups[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // The status alone does not show where in the list the exception came from.
                    // The process id left in the baton points to the group being handled, unless
                    // that group had no PROCESS_ID.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Returns the issue group list under IM rights as one process with id 1.
            /// </summary>
            public DataResponse GetIssueGroupList(DataRequest oGetIssueGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueGroupRequest.Token;

                    // Listing issue groups needs IM rights, not the DM rights used by the snag
                    // group list.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // The process id is 1 on a successful list read, whatever the request holds.
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList of the business result is used. A null result makes this line
                    // throw into the catch.
                    oDataResponse.DataList = biz.GetIssueGroupList(oGetIssueGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The caller still gets the response, with the caller's token and the message
                    // carried in the process details.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Returns issue group details under IM rights. Only DataList is passed through.
            /// </summary>
            public DataResponse GetIssueGroupDetails(DataRequest oGetIssueGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueGroupRequest.Token;

                    // Details reads use IM rights, as the issue group list does.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // Process id 1 is set before the business call, so any message from that call
                    // is reported under process 1.
                    moBaton.Messages.ProcessId = 1;
                    // If this call throws, the assignment never happens and DataList keeps its
                    // starting value.
                    oDataResponse.DataList = biz.GetIssueGroupDetails(oGetIssueGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // Only the message is recorded here. ProcessStatus is left as the baton holds
                    // it.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Creates issues under IM rights with a single business call for the whole request.
            /// The response comes from the business layer.
            /// </summary>
            public ProcessResponse CreateIssue(IssueListRequest oIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;
                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();

                try
                {
                    // Unlike CreateSnag, no input validation runs here, so the Start trace and the
                    // login check are the first steps of the try.
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueRequest.Token;

                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // As in CreateSnag, the returned ProcessResponse replaces the local one, so
                    // the token has to be copied onto it again below. Unlike CreateSnag, no PPA
                    // flag is stamped on the request before this call.
                    oResponse = biz.CreateIssue(oIssueRequest);
                    // Restores the caller's token on the response object returned by the business
                    // layer.
                    oResponse.Token = oIssueRequest.Token;
                }
                catch (Exception exp)
                {
                    // A failure writes no status here. The caller sees the exception only as a
                    // message in the process details of the locally built response.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    // When biz.CreateIssue returned normally, ProcessDetails is set on the
                    // business layer's response and replaces any details it already carried.
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                // Returns the business response with the caller's token on success, or the local
                // response when the call was refused or threw.
                return oResponse;
            }

            /// <summary>
            /// Updates each issue list entry in request order under IM rights, with one business
            /// call per entry.
            /// </summary>
            public ProcessResponse UpdateIssue(IssueListRequest oIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueRequest.Token;

                    // Issue updates are guarded by the IM submodule rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each IssueLists entry gets its own ProcessId and one UpdateIssue call, in
                    // list order.
                    for (intRecords = 0; intRecords < oIssueRequest.IssueLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oIssueRequest.IssueLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oIssueRequest.IssueLists[intRecords].issueHeader.OPERATION_ID.Value;
                        // Issue entries are looked up under OperationType.Issue, while issue
                        // groups use OperationType.IssueGroup.
                        _ = cTools.GetOperationCode(OperationType.Issue, intOperationId);

                        eReturnCode = biz.UpdateIssue(oIssueRequest.IssueLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Failure overwrites the last entry's status. Entries updated before the
                    // exception keep their changes.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each issue list entry in request order under IM rights. Entries before a
            /// failure stay removed.
            /// </summary>
            public ProcessResponse RemoveIssue(IssueListRequest oIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueRequest.Token;

                    // A refused remove returns before IssueLists is read, so nothing is removed.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // An empty IssueLists list makes no business call, and the baton keeps the
                    // process id and status a new baton starts with.
                    for (intRecords = 0; intRecords < oIssueRequest.IssueLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oIssueRequest.IssueLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oIssueRequest.IssueLists[intRecords].issueHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.Issue, intOperationId);

                        // The removal result is recorded but not tested, so a Failed entry does
                        // not stop the entries after it.
                        eReturnCode = biz.RemoveIssue(oIssueRequest.IssueLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Only the message is kept. The exception's type and stack trace are not
                    // recorded.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Issue status request under IM rights. It reports one process per log, numbered by
            /// position from 1.
            /// </summary>
            public ProcessResponse UpdateIssueStatus(IssueProcessLogRequest oIssueProcessLogRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oIssueProcessLogRequest.Token;

                    // Issue status changes are checked against IM rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each log goes to biz.ProcessIssue, the same business method ProcessIssue
                    // calls. Here the process id is the log's position rather than its own
                    // PROCESS_ID.
                    for (intRecords = 0; intRecords < oIssueProcessLogRequest.issueProcessLogs.Count; intRecords++)
                    {
                        // Ids are numbered by position from 1: the first log is 1, the fifth is 5.
                        moBaton.Messages.ProcessId = intRecords + 1;

                        // No operation code is looked up and no field of the log is read here, so
                        // logs lacking PROCESS_ID are still processed.
                        eReturnCode = biz.ProcessIssue(oIssueProcessLogRequest.issueProcessLogs[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // The position id stays as the baton's ProcessId, so if the fourth log throws,
                    // Failure is reported under 4.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Returns the issue list under IM rights as one process with id 1.
            /// </summary>
            public DataResponse GetIssueList(DataRequest oGetIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueRequest.Token;

                    // Listing issues requires IM rights.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList crosses back to the caller. Any token or details on the
                    // business response are dropped.
                    oDataResponse.DataList = biz.GetIssueList(oGetIssueRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The catch adds the message and lets finally attach the details. No status is
                    // written.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns issue details under IM rights. Only DataList is taken from the business
            /// result.
            /// </summary>
            public DataResponse GetIssueDetails(DataRequest oGetIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueRequest.Token;

                    // IM rights guard issue details, as they guard the issue list.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // Set after the login check, so only a call that reaches the business layer is
                    // tagged as process 1.
                    moBaton.Messages.ProcessId = 1;

                    // The business call's own response object is discarded once its DataList has
                    // been read.
                    oDataResponse.DataList = biz.GetIssueDetails(oGetIssueRequest).DataList;
                }
                catch (Exception exp)
                {
                    // No status is written on an exception, and DataList stays unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns issue counts by status under IM rights.
            /// </summary>
            public DataResponse GetIssueListStatusCount(DataRequest oGetIssueListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueListRequest.Token;

                    // Issue counts use IM rights. The matching snag counts use DM, and the NCR
                    // counts use NCR.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // Counts reach the caller only through DataList.
                    oDataResponse.DataList = biz.GetIssueListStatusCount(oGetIssueListRequest).DataList;
                }
                catch (Exception exp)
                {
                    // A failed count leaves DataList unset and writes no status.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns issue status counts by origin under IM rights.
            /// </summary>
            public DataResponse GetOriginWiseIssueStatusCount(DataRequest oGetIssueListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueListRequest.Token;

                    // Origin-wise issue counts are checked against IM, like the plain issue
                    // counts.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList is kept from the business result.
                    oDataResponse.DataList = biz.GetOriginWiseIssueStatusCount(oGetIssueListRequest).DataList;
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Passes each issue process log to the business layer in request order under IM
            /// rights, tracked by its own PROCESS_ID.
            /// </summary>
            public ProcessResponse ProcessIssue(IssueProcessLogRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagRequest.Token;

                    // Processing issue logs requires IM rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // An empty issueProcessLogs list makes no business call. A null list throws on
                    // Count and is reported as Failure.
                    for (intRecords = 0; intRecords < oSnagRequest.issueProcessLogs.Count; intRecords++)
                    {
                        // A log with no PROCESS_ID makes .Value throw, and the logs after it are
                        // skipped.
                        moBaton.Messages.ProcessId = oSnagRequest.issueProcessLogs[intRecords].PROCESS_ID.Value;

                        // Each log is reported under its own PROCESS_ID, unlike UpdateIssueStatus,
                        // which numbers logs by position.
                        eReturnCode = biz.ProcessIssue(oSnagRequest.issueProcessLogs[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Logs processed before the exception are not undone, and later logs are not
                    // attempted.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Issue notification under IM rights. The business result's DataList is returned as
            /// one process with id 1.
            /// </summary>
            public DataResponse NotifyIssue(DataRequest oGetIssueRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetIssueRequest.Token;

                    // Issue notification is checked against IM rights.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.IM);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // The notify result reaches the caller only through DataList.
                    oDataResponse.DataList = biz.NotifyIssue(oGetIssueRequest).DataList;
                }
                catch (Exception exp)
                {
                    // An exception writes no status here and leaves DataList unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            //NCR Code
            public ProcessResponse CreateNCRGroup(NCRGroupRequest oNCRGroupRequest)
            {
                // CreateNCRGroup: creates each NCR group in request order under NCR rights. Groups
                // that come back Created or Updated are listed in ObjectInfo, and no PPA flag is
                // stamped.
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                // Helpers are built after the baton assignment, and each is given moBaton by ref.
                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRGroupRequest.Token;

                    // NCR calls are checked against the NCR submodule rather than DM or IM.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // NCR groups are created one by one in list order. A group that returns
                    // neither Created nor Updated is left out of ObjectInfo without stopping later
                    // groups.
                    for (intRecords = 0; intRecords < oNCRGroupRequest.nCRGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oNCRGroupRequest.nCRGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oNCRGroupRequest.nCRGroups[intRecords].nCRGroupHeader.OPERATION_ID.Value;
                        // The lookup uses OperationType.NCRGroup and runs after ProcessId is set,
                        // so a failure in it is reported against this group.
                        _ = cTools.GetOperationCode(OperationType.NCRGroup, intOperationId);

                        // No PPA flag is stamped before this call, unlike snag group creation.
                        eReturnCode = biz.CreateNCRGroup(oNCRGroupRequest.nCRGroups[intRecords]);

                        if (eReturnCode == ReturnCode.Created || eReturnCode == ReturnCode.Updated)
                        {
                            // ObjectInfo is built lazily, so an NCR group request in which nothing
                            // is created or updated returns it as null.
                            if (oResponse.ObjectInfo == null)
                            {
                                oResponse.ObjectInfo = new List<ObjectInfo>();
                            }
                            // NCR_GROUP_ID is read from the header after biz.CreateNCRGroup has
                            // run on it, so the reported id is whatever the header holds after the
                            // call. A null id becomes 0.
                            oResponse.ObjectInfo.Add(new ObjectInfo
                            {
                                ObjectId = Convert.ToInt32(oNCRGroupRequest.nCRGroups[intRecords].nCRGroupHeader.NCR_GROUP_ID),
                                ProcessId = Convert.ToInt32(oNCRGroupRequest.nCRGroups[intRecords].PROCESS_ID)
                            });
                        }

                        // Status is written for every group, whether or not the group was listed
                        // in ObjectInfo.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // NCR groups created before the exception stay in ObjectInfo, alongside the
                    // Failure status.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Updates each NCR group in request order under NCR rights. Each group needs
            /// PROCESS_ID and a header OPERATION_ID.
            /// </summary>
            public ProcessResponse UpdateNCRGroup(NCRGroupRequest oNCRGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRGroupRequest.Token;

                    // Updates are checked against NCR rights, as creation is.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each NCR group gets its own ProcessId and one UpdateNCRGroup call, in list
                    // order.
                    for (intRecords = 0; intRecords < oNCRGroupRequest.nCRGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oNCRGroupRequest.nCRGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oNCRGroupRequest.nCRGroups[intRecords].nCRGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.NCRGroup, intOperationId);

                        // No ObjectInfo is built for updates, so the response carries only the
                        // token and the process details.
                        eReturnCode = biz.UpdateNCRGroup(oNCRGroupRequest.nCRGroups[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Groups updated before the exception keep their changes, while Failure covers
                    // the whole call.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each NCR group in request order under NCR rights. An exception stops the
            /// remaining groups.
            /// </summary>
            public ProcessResponse RemoveNCRGroup(NCRGroupRequest oNCRGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRGroupRequest.Token;

                    // Removal needs NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // A null nCRGroups list throws on Count and becomes Failure before any
                    // removal.
                    for (intRecords = 0; intRecords < oNCRGroupRequest.nCRGroups.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oNCRGroupRequest.nCRGroups[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oNCRGroupRequest.nCRGroups[intRecords].nCRGroupHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.NCRGroup, intOperationId);

                        // A Failed result is recorded but does not end the loop. Only an exception
                        // does.
                        eReturnCode = biz.RemoveNCRGroup(oNCRGroupRequest.nCRGroups[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Only the exception's message is kept in the baton.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Returns the NCR group list under NCR rights as one process with id 1.
            /// </summary>
            public DataResponse GetNCRGroupList(DataRequest oGetNCRGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRGroupRequest.Token;

                    // NCR group lists use NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // Process id 1 tags this single business read.
                    moBaton.Messages.ProcessId = 1;

                    // If GetNCRGroupList returns null, reading DataList throws into the catch.
                    oDataResponse.DataList = biz.GetNCRGroupList(oGetNCRGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // No status is written on an exception, and DataList stays unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Returns NCR group details under NCR rights. Only DataList is passed through.
            /// </summary>
            public DataResponse GetNCRGroupDetails(DataRequest oGetNCRGroupRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRGroupRequest.Token;

                    // Details reads use the same NCR rights as the NCR group list.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;
                    // Only DataList is copied back. The rest of the business response is
                    // discarded.
                    oDataResponse.DataList = biz.GetNCRGroupDetails(oGetNCRGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The message is recorded, and the response still goes back with process
                    // details.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Creates NCRs under NCR rights with a single business call for the whole request,
            /// whose response replaces the local one.
            /// </summary>
            public ProcessResponse CreateNCR(NCRListRequest oNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;
                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();

                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRRequest.Token;

                    // NCR creation is checked against NCR rights, and no validation step runs
                    // before it, unlike CreateSnag.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // The returned ProcessResponse replaces the local one and loses the caller's
                    // token until the next line sets it again. If the call throws, the first
                    // response object is the one returned.
                    oResponse = biz.CreateNCR(oNCRRequest);
                    // Restores the caller's token on the response object returned by the business
                    // layer.
                    oResponse.Token = oNCRRequest.Token;
                }
                catch (Exception exp)
                {
                    // No status is written here, so the exception appears only as a message in the
                    // details of the local response.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    // On success this sets ProcessDetails on the business layer's response,
                    // replacing any details it carried.
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                // Returns the business response on success, or the local response when the call
                // was refused or threw.
                return oResponse;
            }

            /// <summary>
            /// Updates each NCR list entry in request order under NCR rights, with one business
            /// call per entry.
            /// </summary>
            public ProcessResponse UpdateNCR(NCRListRequest oNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRRequest.Token;

                    // NCR list updates need NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each nCRLists entry is one record with one UpdateNCR call, in list order.
                    for (intRecords = 0; intRecords < oNCRRequest.nCRLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oNCRRequest.nCRLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oNCRRequest.nCRLists[intRecords].nCRHeader.OPERATION_ID.Value;
                        // NCR entries are looked up under OperationType.NCR, while NCR groups use
                        // OperationType.NCRGroup.
                        _ = cTools.GetOperationCode(OperationType.NCR, intOperationId);

                        eReturnCode = biz.UpdateNCR(oNCRRequest.nCRLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Entries updated before the exception keep their changes.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }

            /// <summary>
            /// Removes each NCR list entry in request order under NCR rights. Entries before a
            /// failure stay removed.
            /// </summary>
            public ProcessResponse RemoveNCR(NCRListRequest oNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRRequest.Token;

                    // Removal is checked against the NCR submodule.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // A refused login returns before this loop, and an empty nCRLists list skips
                    // it. In either case no removal happens.
                    for (intRecords = 0; intRecords < oNCRRequest.nCRLists.Count; intRecords++)
                    {
                        moBaton.Messages.ProcessId = oNCRRequest.nCRLists[intRecords].PROCESS_ID.Value;
                        Int32 intOperationId = oNCRRequest.nCRLists[intRecords].nCRHeader.OPERATION_ID.Value;
                        _ = cTools.GetOperationCode(OperationType.NCR, intOperationId);

                        // A Failed removal is only recorded, and the loop goes on to the next
                        // entry.
                        eReturnCode = biz.RemoveNCR(oNCRRequest.nCRLists[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Entries removed before the exception stay removed.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// NCR status request under NCR rights. It reports one process per log, numbered by
            /// position from 1.
            /// </summary>
            public ProcessResponse UpdateNCRStatus(NCRProcessLogRequest oNCRProcessLogRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oNCRProcessLogRequest.Token;

                    // NCR status changes need NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // Each log goes to biz.ProcessNCR, the same business method ProcessNCR calls,
                    // but each is numbered by its position rather than by its own PROCESS_ID.
                    for (intRecords = 0; intRecords < oNCRProcessLogRequest.nCRProcessLogs.Count; intRecords++)
                    {
                        // Ids are numbered by position from 1, matching the order of
                        // nCRProcessLogs in the request.
                        moBaton.Messages.ProcessId = intRecords + 1;

                        // No operation code is looked up and no field of the log is read before
                        // this call.
                        eReturnCode = biz.ProcessNCR(oNCRProcessLogRequest.nCRProcessLogs[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Failure is reported under the position of the log being processed, for
                    // example 2 if the second call threw.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// Returns the NCR list under NCR rights as one process with id 1.
            /// </summary>
            public DataResponse GetNCRList(DataRequest oGetNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRRequest.Token;

                    // Listing NCRs requires NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // The process id is fixed at 1 for this single read.
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList is kept. A null business result throws into the catch.
                    oDataResponse.DataList = biz.GetNCRList(oGetNCRRequest).DataList;
                }
                catch (Exception exp)
                {
                    // An exception writes no status and leaves DataList unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns NCR details under NCR rights. Only DataList is taken from the business
            /// result.
            /// </summary>
            public DataResponse GetNCRDetails(DataRequest oGetNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRRequest.Token;

                    // NCR details need the same NCR rights as the NCR list.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    // Set only after a successful login, so refused calls are not tagged as
                    // process 1.
                    moBaton.Messages.ProcessId = 1;

                    // The request is passed on unchanged, and only DataList comes back.
                    oDataResponse.DataList = biz.GetNCRDetails(oGetNCRRequest).DataList;
                }
                catch (Exception exp)
                {
                    // Only the message is recorded, and the response still returns normally.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns NCR counts by status under NCR rights.
            /// </summary>
            public DataResponse GetNCRListStatusCount(DataRequest oGetNCRListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRListRequest.Token;

                    // NCR counts use NCR rights, while issue counts use IM and snag counts use DM.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // Counts reach the caller only through DataList.
                    oDataResponse.DataList = biz.GetNCRListStatusCount(oGetNCRListRequest).DataList;
                }
                catch (Exception exp)
                {
                    // A failed count writes no status and leaves DataList unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Returns NCR status counts by origin under NCR rights.
            /// </summary>
            public DataResponse GetOriginWiseNCRStatusCount(DataRequest oGetNCRListRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRListRequest.Token;

                    // Origin-wise NCR counts are checked against NCR, like the plain NCR counts.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList of the business result is returned.
                    oDataResponse.DataList = biz.GetOriginWiseNCRStatusCount(oGetNCRListRequest).DataList;
                }
                catch (Exception exp)
                {
                    // The message is recorded, and no status is written.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Passes each NCR process log to the business layer in request order under NCR rights,
            /// tracked by its own PROCESS_ID.
            /// </summary>
            public ProcessResponse ProcessNCR(NCRProcessLogRequest oSnagRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oResponse = new ProcessResponse();
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                int intRecords = 0;
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oResponse.Token = oSnagRequest.Token;

                    // Processing NCR logs requires NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);

                    // An empty nCRProcessLogs list makes no business call. A null one throws on
                    // Count and is reported as Failure.
                    for (intRecords = 0; intRecords < oSnagRequest.nCRProcessLogs.Count; intRecords++)
                    {
                        // A log without PROCESS_ID throws at .Value, and the NCR logs after it are
                        // left unprocessed.
                        moBaton.Messages.ProcessId = oSnagRequest.nCRProcessLogs[intRecords].PROCESS_ID.Value;

                        // Each log is reported under its own PROCESS_ID, unlike UpdateNCRStatus,
                        // which numbers logs by position.
                        eReturnCode = biz.ProcessNCR(oSnagRequest.nCRProcessLogs[intRecords]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception exp)
                {
                    moBaton.Messages.Add(exp.Message);
                    // Logs processed before the exception are not undone, and later logs are not
                    // attempted.
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oResponse;
            }
            /// <summary>
            /// NCR notification under NCR rights. The business result's DataList is returned as one
            /// process with id 1.
            /// </summary>
            public DataResponse NotifyNCR(DataRequest oGetNCRRequest)
            {
                moBaton = new CBaton();
                Boolean blnRefreshToken = false;
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.SubModule), out Boolean blnSubModulePPA);
                _ = Boolean.TryParse(CConfiguration.GetValue(ConfigurationKeys.IsPPAEnabled), out Boolean blnIsPPAEnabled);
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics diagnostic = new CDiagnostics(ref moBaton);
                PelvaNix.CDefectManagement biz = new PelvaNix.CDefectManagement(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                ReturnCode eReturnCode;

                eReturnCode = ReturnCode.Failed;
                List<String> lstExecuteStatus = new List<String>();
                DataResponse oDataResponse = new DataResponse();
                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    oDataResponse.Token = oGetNCRRequest.Token;

                    // NCR notification is checked against NCR rights.
                    eReturnCode = oAccessControl.ManageLogin(oDataResponse.Token, ref blnRefreshToken,
                        true, Modules.WII, SubModules.NCR);

                    if (eReturnCode == ReturnCode.Failed)
                    {
                        if (blnRefreshToken)
                        {
                            oDataResponse.Token = String.Empty;
                        }

                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools cTools = new CTools(ref moBaton);
                    moBaton.Messages.ProcessId = 1;

                    // The notify result reaches the caller only through DataList.
                    oDataResponse.DataList = biz.NotifyNCR(oGetNCRRequest).DataList;
                }
                catch (Exception exp)
                {
                    // An exception writes no status and leaves DataList unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    CTools oTools = new CTools(ref moBaton);

                    PelvaNix.CUtility utl = new PelvaNix.CUtility(ref moBaton);
                    utl.ManageScheduledProcess();

                    oTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    oAccessControl = null;
                    diagnostic = null;
                    biz = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            //Dashboard
            public DataResponse GetDefectDashboardDetails(DataRequest oGetDefectDashboardRequest)
            {
                // GetDefectDashboardDetails: returns dashboard data under IM rights. It follows
                // the same order as the other calls: fresh baton, login check, one business
                // request with process id 1, then in finally the End trace, scheduled processing
                // and process details.
                moBaton = new CBaton();
                // Only ManageLogin can set this flag, through its ref parameter. The refused-login
                // branch is where it is read.
                Boolean refreshToken = false;
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                // Each helper takes this call's baton by ref and is built right after the baton
                // assignment above.
                var accessControl = new CAccessControl(ref moBaton);
                var diagnostic = new CDiagnostics(ref moBaton);
                var defectManagement = new PelvaNix.CDefectManagement(ref moBaton);

                // Starts empty and is passed to ExitHandler by ref in finally. Whatever list comes
                // back is attached to the response.
                var processDetails = new List<ProcessDetail>();
                var response = new DataResponse();
                var eReturnCode = ReturnCode.Failed;

                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    response.Token = oGetDefectDashboardRequest.Token;

                    // Dashboard access is checked against the IM submodule rights, not DM or NCR.
                    eReturnCode = accessControl.ManageLogin(response.Token, ref refreshToken,
                        true, Modules.WII, SubModules.IM);

                    // Only Failed stops the call. Other login results continue to the dashboard
                    // read.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        // The token is blanked only when ManageLogin set refreshToken; otherwise
                        // the caller's token is returned.
                        response.Token = refreshToken ? String.Empty : response.Token;
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return response;
                    }

                    var tools = new CTools(ref moBaton);
                    // This call makes a single business request, tagged with the fixed process id
                    // 1.
                    moBaton.Messages.ProcessId = 1;

                    // Only DataList is taken from the business response. A null result throws into
                    // the catch.
                    response.DataList = defectManagement.GetDefectDashboardDetails(oGetDefectDashboardRequest).DataList;
                }
                catch (Exception exp)
                {
                    // An exception writes no status and leaves DataList unset.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    var tools = new CTools(ref moBaton);

                    var utility = new PelvaNix.CUtility(ref moBaton);
                    utility.ManageScheduledProcess();

                    tools.ExitHandler(null, ref processDetails);
                    // The response is a reference, so these details also reach a caller that left
                    // through the early return above.
                    response.ProcessDetails = processDetails;
                }

                // Returned after finally on the success and exception paths. The refused path has
                // already returned this same object.
                return response;
            }

            //Log
            public DataResponse GetLogOperation(DataRequest oGetSnagGroupRequest)
            {
                // GetLogOperation: returns the operation log. The login check here carries no
                // module or submodule, and the rest follows the same order as the other read
                // calls.
                moBaton = new CBaton();
                Boolean refreshToken = false;
                
                _ = String.Empty;
                _ = String.Empty;
                _ = String.Empty;

                // The helpers get this call's baton by ref, as in the other methods.
                var accessControl = new CAccessControl(ref moBaton);
                var diagnostic = new CDiagnostics(ref moBaton);
                var biz = new PelvaNix.CDefectManagement(ref moBaton);

                var processDetails = new List<ProcessDetail>();
                var response = new DataResponse();
                var eReturnCode = ReturnCode.Failed;

                try
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.Start);
                    response.Token = oGetSnagGroupRequest.Token;

                    // This overload is given only the token and the refresh flag, with no module
                    // or submodule, unlike every other call in this class.
                    eReturnCode = accessControl.ManageLogin(response.Token, ref refreshToken);

                    // A refused login returns the response with Failed status and, when the
                    // refresh flag was set, an empty token.
                    if (eReturnCode == ReturnCode.Failed)
                    {
                        response.Token = refreshToken ? String.Empty : response.Token;
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return response;
                    }

                    var tools = new CTools(ref moBaton);
                    // This call makes a single business request, tagged with the fixed process id
                    // 1.
                    moBaton.Messages.ProcessId = 1;

                    // If GetLogOperation returns null, reading DataList throws into the catch.
                    response.DataList = biz.GetLogOperation(oGetSnagGroupRequest).DataList;
                }
                catch (Exception exp)
                {
                    // Only the message is recorded, and no status is written.
                    moBaton.Messages.Add(exp.Message);
                }
                finally
                {
                    diagnostic.WrenchDiagnosis(DiagnosisTrigger.End);
                    var tools = new CTools(ref moBaton);

                    var utility = new PelvaNix.CUtility(ref moBaton);
                    utility.ManageScheduledProcess();

                    tools.ExitHandler(null, ref processDetails);
                    // Set in finally so the details are attached on the refused-login and
                    // exception paths as well.
                    response.ProcessDetails = processDetails;
                }

                // The same response object is returned on every path, with process details
                // attached in finally.
                return response;
            }
        }
    }
}
