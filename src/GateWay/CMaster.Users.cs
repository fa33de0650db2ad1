/*
 * Exposes gateway entry points that administer users and look up user and workflow-stage data,
 * each wrapping a call into the PelvaNix.CMaster business class. Every method starts a fresh
 * CBaton in the shared moBaton field and builds access-control and diagnostics helpers around it.
 * It then records process entry, copies the caller's token onto the response and validates it with
 * ManageLogin before doing any work. Write methods walk their request's list in order, putting
 * each item's process id on the baton and storing each item's return code as ProcessStatus; read
 * methods use ProcessId 1 and return only the business layer's DataList. Exceptions thrown in the
 * try block become a queued message on the baton, and the finally block records process exit, runs
 * ManageScheduledProcess(false) and ExitHandler, and attaches the timing list to the response as
 * ProcessDetails.
 */
#region NAMESPACES
using System;
using System.Collections.Generic;

using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
#endregion

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        /// <summary>
        /// GetUnGuidedWorkflowStageDetails
        /// </summary>
        /// <param name="oGetUnGuidedWFStageDetails"></param>
        /// <returns></returns>
        public DataResponse GetUnGuidedWorkflowStageDetails(DataRequest oGetUnGuidedWFStageDetails)
        {
            // Initialize the Baton
            moBaton = new CBaton();
            // ManageLogin sets this by ref; when the login check fails and it comes back true, the
            // token is wiped from the response before returning.
            Boolean isAccessTokenRequired = false;

            
            // Built only after moBaton is replaced, so diagnostics work against this request's
            // baton rather than the one left by the previous call.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();            
            // Left null until the token check passes, so the business object is only created for a
            // request whose token was accepted.
            PelvaNix.CMaster oCMaster = null;
            List<string> lstMessageParam = null;            
            // Passed by ref to ExitHandler in the finally block, which may fill or replace it;
            // whatever it holds afterwards becomes the response's ProcessDetails.
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            
            // Receives the same baton by reference, so anything ManageLogin records lands on the
            // baton that the finally block later hands to ExitHandler.
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);

            // Every exit from this block, including the early return after a failed login, still
            // runs the finally block, so process exit and timing details are always recorded.
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oDataResponse.Token = oGetUnGuidedWFStageDetails.Token;               

                // check the token validity
                if (oCAccessControl.ManageLogin(oDataResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    // Only when ManageLogin reports ErrorPage and sets this flag is the token
                    // cleared, so the caller does not get back the token it sent.
                    if (isAccessTokenRequired)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    // Returns with DataList unset; the finally block runs first and attaches
                    // ProcessDetails to this same response object before the caller receives it.
                    return oDataResponse;
                }

                // Trigger the Biz component to get the Ungguided workflow stage details.
                oCMaster = new PelvaNix.CMaster(ref moBaton);                
                // A fixed ProcessId of 1 marks the call as a data fetch; the write methods of this
                // class take the id from each request item instead.
                moBaton.Messages.ProcessId = 1; // Data Fetch mode

                // Only the DataList is taken from the business layer's response, so the token and
                // ProcessDetails set on this gateway response are kept; no ProcessStatus is
                // written on success.
                oDataResponse.DataList = oCMaster.GetUnGuidedWorkflowStageDetails(oGetUnGuidedWFStageDetails).DataList;
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                // The exception text is the single parameter of message 1 of the ErrorHanding
                // module, queued on the baton as a BizLogic message; the caller gets a response
                // with no DataList instead of an exception, and this method leaves ProcessStatus
                // unset.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
            }
            finally
            {
                // Closes the diagnosis opened with ProcessEnter; it runs on success, on a rejected
                // token and after a caught exception alike.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                // Called with false before ExitHandler on every path, the same closing sequence
                // each method of this class ends with.
                oCUtility.ManageScheduledProcess(false);
                // Takes the timing list by reference, so it must run before the next line for
                // ProcessDetails to get the list as ExitHandler leaves it.
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oDataResponse.ProcessDetails = lstTimeElapsed;

                // Clearing these locals does not affect the response, which keeps its own
                // reference to the timing list assigned just above.
                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            // Reached after the finally block on the normal and caught-exception paths; the early
            // return inside try hands back this same object.
            return oDataResponse;
        }        
                
        /// <summary>
        /// CreateUser
        /// </summary>
        /// <param name="oUserRequest"></param>
        /// <returns></returns>
        public ProcessResponse CreateUser(UserRequest oUserRequest)
        {
            // Initialize the Baton
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ErrorPage;
            // Replaces the shared moBaton; each helper below receives it by reference, so their
            // construction has to follow this line.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Unlike the read methods, the business object is created before the token check, but
            // it is only called once ManageLogin has passed.
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstMessageParam = null;            
                        
            Boolean isAccessTokenRequired = false;
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oProcessResponse.Token = oUserRequest.Token;               

                // check the token validity
                if (oCAccessControl.ManageLogin(oProcessResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // oReturnCode still holds its initial ErrorPage here, so a rejected token
                    // reports ErrorPage's integer value as the process status.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                    return oProcessResponse;
                }

                // create tools object
                CTools oCTools = new CTools(ref moBaton);
                                
                // Items run in request order against the same baton; an empty oUser list skips the
                // loop, leaving ObjectInfo null and ProcessStatus unset by this method.
                for (int iCnt = 0; iCnt < oUserRequest.oUser.Count; iCnt++)
                {
                    // assign pid in moBaton
                    moBaton.Messages.ProcessId = oUserRequest.oUser[iCnt].PROCESS_ID.Value;

                    // The item's PROCESS_ID is already on the shared baton, so the business call
                    // runs under that id; a throw here stops the loop and leaves earlier users
                    // created.
                    oReturnCode = oCMaster.CreateUser(oUserRequest.oUser[iCnt]);

                    // Only Success and Failure produce an ObjectInfo entry; any other return code
                    // still updates ProcessStatus below but adds no entry for that user.
                    if (oReturnCode == CEnumerator.ReturnCode.Success || oReturnCode == CEnumerator.ReturnCode.Failure)
                    {
                        // The list is made on the first qualifying item, so ObjectInfo stays null
                        // when no item returns Success or Failure.
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // Pairs the user's id with its process id, both converted to int; a user
                        // with USER_ID 42 under PROCESS_ID 7 is reported as ObjectId 42, ProcessId
                        // 7.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = System.Convert.ToInt32(oUserRequest.oUser[iCnt].userInfo.USER_ID.Value), ProcessId = System.Convert.ToInt32(oUserRequest.oUser[iCnt].PROCESS_ID.Value) });
                    }
                    // Overwritten on each pass, so after the loop it holds only the last item's
                    // code; two users returning Success then Failure leave the status at Failure.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                }
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                // Overrides whatever status the last completed item set, so a throw on any item
                // reports Failure for the whole request.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                // Runs on every path, including the early return after a rejected token, so even a
                // refused request carries ProcessDetails.
                oProcessResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// UpdateUser
        /// </summary>
        /// <param name="oUserRequest"></param>
        /// <returns></returns>
        public ProcessResponse UpdateUser(UserRequest oUserRequest)
        {
            // Initialize the Baton
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ErrorPage;
            // Helpers built after this line share the new baton; this method follows CreateUser's
            // steps but calls UpdateUser per item and returns no ObjectInfo.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstMessageParam = null;
            
            Boolean isAccessTokenRequired = false;
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oProcessResponse.Token = oUserRequest.Token;               

                // check the token validity
                if (oCAccessControl.ManageLogin(oProcessResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // A rejected token reports the integer value of ErrorPage, the code
                    // oReturnCode was initialised with.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                    return oProcessResponse;
                }

                // create tools object
                CTools oCTools = new CTools(ref moBaton);
                                
                // Each user is updated independently. A throw part way leaves earlier updates in
                // place, and the catch sets ProcessStatus to Failure.
                for (int iCnt = 0; iCnt < oUserRequest.oUser.Count; iCnt++)
                {
                    // assign pid in moBaton
                    moBaton.Messages.ProcessId = oUserRequest.oUser[iCnt].PROCESS_ID.Value;

                    // Each user's result replaces the previous ProcessStatus on the next line, so
                    // only the last item's result survives in the response status.
                    oReturnCode = oCMaster.UpdateUser(oUserRequest.oUser[iCnt]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                }
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                // Marks the whole request as Failure even when earlier items had returned Success.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oProcessResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// RemoveUser
        /// </summary>
        /// <param name="oUserRequest"></param>
        /// <returns></returns>
        public ProcessResponse RemoveUser(UserRequest oUserRequest)
        {
            // Initialize the Baton
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ErrorPage;
            // Same setup as CreateUser; the loop below checks each item's process id before using
            // it and reports every removal in ObjectInfo.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstMessageParam = null;            
                        
            Boolean isAccessTokenRequired = false;
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oProcessResponse.Token = oUserRequest.Token;               

                // check the token validity
                // Login is from single page and gateway page
                if (oCAccessControl.ManageLogin(oProcessResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // oReturnCode is still ErrorPage here, so that value becomes the process
                    // status of a refused request.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                    return oProcessResponse;
                }

                // create tools object
                CTools oCTools = new CTools(ref moBaton);
                
                // For an empty oUser list nothing is removed, ObjectInfo stays null and
                // ProcessStatus is not set by this method.
                for (int iCnt = 0; iCnt < oUserRequest.oUser.Count; iCnt++)
                {
                    // assign pid in moBaton
                    if (oUserRequest.oUser[iCnt].PROCESS_ID != null)
                    {
                        // Put on the shared baton before the business call so RemoveUser runs
                        // under this item's process id.
                        moBaton.Messages.ProcessId = oUserRequest.oUser[iCnt].PROCESS_ID.Value;
                    }

                    else
                    {
                        // An item without a process id queues message 27 of the Master module and
                        // ends the request at once; users before it stay removed, and
                        // ProcessStatus keeps the last removed item's code, or stays unset if this
                        // is the first item.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 27), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                        // The finally block still runs on this return, so ProcessDetails is
                        // attached and ObjectInfo entries for earlier items remain in the
                        // response.
                        return oProcessResponse;
                    }
                    // The return code is kept only for ProcessStatus below; it does not decide
                    // whether an ObjectInfo entry is added.
                    oReturnCode = oCMaster.RemoveUser(oUserRequest.oUser[iCnt]);

                    // Unlike CreateUser, an entry is added whatever RemoveUser returned, so
                    // ObjectInfo lists every item reached, successful or not.
                    if (oProcessResponse.ObjectInfo == null)
                    {
                        oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                    }
                    // For two items with USER_ID 10 and 11, ObjectInfo ends with two entries in
                    // request order, the second item's code being the final ProcessStatus.
                    oProcessResponse.ObjectInfo.Add(new ObjectInfo { ObjectId = System.Convert.ToInt32(oUserRequest.oUser[iCnt].userInfo.USER_ID.Value), ProcessId = System.Convert.ToInt32(oUserRequest.oUser[iCnt].PROCESS_ID.Value) });
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                }
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                // This catch takes message 1 from the Master module rather than from ErrorHanding
                // as the other methods of this class do, with the exception text as its parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                // A throw on any item reports Failure for the request, overriding the status of
                // items already removed.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oProcessResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// ResetPassword
        /// </summary>
        /// <param name="oUserPasswordRequest"></param>
        /// <returns></returns>
        public ProcessResponse ResetPassword(UserPasswordRequest oUserPasswordRequest)
        {
            // Initialize the Baton
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ErrorPage;
            // Follows CreateUser's steps but loops over UserPasswords instead of oUser and returns
            // no ObjectInfo.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstMessageParam = null;            
                        
            Boolean isAccessTokenRequired = false;
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oProcessResponse.Token = oUserPasswordRequest.Token;               

                // check the token validity
                // Login is from single page and gateway page
                if (oCAccessControl.ManageLogin(oProcessResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                    return oProcessResponse;
                }

                // create tools objcect
                CTools oCTools = new CTools(ref moBaton);
                                
                // An empty UserPasswords list resets nothing and leaves ProcessStatus unset by
                // this method.
                for (int iCnt = 0; iCnt < oUserPasswordRequest.UserPasswords.Count; iCnt++)
                {
                    // assign pid in moBaton
                    moBaton.Messages.ProcessId = oUserPasswordRequest.UserPasswords[iCnt].PROCESS_ID.Value;

                    // The item's PROCESS_ID is already on the baton; the reset result then
                    // replaces ProcessStatus, so a later Success hides an earlier Failure in the
                    // final status.
                    oReturnCode = oCMaster.ResetPassword(oUserPasswordRequest.UserPasswords[iCnt]);
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                }
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                // Any throw during the loop reports Failure, overriding the status left by earlier
                // resets.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oProcessResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// ManageUsersInGroup
        /// </summary>
        /// <param name="oUserGroupRequest"></param>
        /// <returns></returns>
        public ProcessResponse ManageUsersInGroup(GroupUsersRequest oUserGroupRequest)
        {
            // Initialize the Baton
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ErrorPage;
            // Follows the same steps again, iterating USER_GROUP entries and handing each entry
            // whole to the business layer's ManageUsersInGroup.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> lstMessageParam = null;
                        
            Boolean isAccessTokenRequired = false;
            try
            {
                // initially set the control in Diagnostics Stop Atchform
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response class.
                oProcessResponse.Token = oUserGroupRequest.Token;               

                // check the token validity
                // Login is from single page and gateway page
                if (oCAccessControl.ManageLogin(oProcessResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                    return oProcessResponse;
                }

                // create tools objcect
                CTools oCTools = new CTools(ref moBaton);
                                
                // Entries are processed one at a time in request order; a throw on one leaves
                // earlier entries applied and skips the rest.
                for (int iCnt = 0; iCnt < oUserGroupRequest.USER_GROUP.Count; iCnt++)
                {
                    // assign pid in moBaton
                    moBaton.Messages.ProcessId = oUserGroupRequest.USER_GROUP[iCnt].PROCESS_ID.Value;

                    oReturnCode = oCMaster.ManageUsersInGroup(oUserGroupRequest.USER_GROUP[iCnt]);
                    // Only the last entry's return code remains as ProcessStatus once the loop
                    // ends.
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(oReturnCode);
                }
            }
            catch (Exception ex)
            {
                // handle page level exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
                // A throw on any entry reports Failure for the whole request, whatever earlier
                // entries returned.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oProcessResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                oCMaster = null;
                oCAccessControl = null;                
                lstTimeElapsed = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// GetUser
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetUser(DataRequest oDataRequest)
        {
            // Initialize the Baton
            moBaton = new CBaton();
            // The baton-sharing helpers are built after the new baton exists; GetUser then repeats
            // GetUserList step for step.
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            List<string> lstMessageParam = null;           
           
            bool isAccessTokenRequired = false;

            try
            {
                // initially set the control in Diagnostics Stop
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response object.
                oDataResponse.Token = oDataRequest.Token;

                // check the token validity
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                // Create an Object to Access the Business Logic Layer
                oCMaster = new PelvaNix.CMaster(ref moBaton);
                // Same data-fetch ProcessId as the other read methods of this class.
                moBaton.Messages.ProcessId = 1; // Data Fetch mode

                // Calls the business layer's GetUserList with the full request, the same call the
                // GetUserList method below makes, so both gateway methods return the same DataList
                // for the same request.
                oDataResponse.DataList = oCMaster.GetUserList(oDataRequest).DataList;
                // Set to 1 only after the fetch returns; a throw skips this line and the catch
                // sets no status.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                //handle page level Exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                // The exception text is queued as message 1 of the ErrorHanding module, and the
                // response goes back without a DataList.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oDataResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                // Nulling the parameter clears only this method's local reference; the caller's
                // request object is untouched, and oCMaster is not cleared in this block.
                oDataRequest = null;
                oAccessControl = null;                
                lstTimeElapsed = null;

            }
            return oDataResponse;
        }

        /// <summary>
        /// GetUserList
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetUserList(DataRequest oDataRequest)
        {
            // Initialize the Baton
            moBaton = new CBaton();
            // Same helper construction as GetUser, each built after moBaton is replaced so they
            // share this request's baton.
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<ProcessDetail> lstTimeElapsed = new List<ProcessDetail>();
            List<string> lstMessageParam = null;           
           
            bool isAccessTokenRequired = false;

            try
            {
                // initially set the control in Diagnostics Stop
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnter);

                // assign the access / security token received into response object.
                oDataResponse.Token = oDataRequest.Token;

                // check the token validity
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref isAccessTokenRequired, true) == CEnumerator.ReturnCode.ErrorPage)
                {
                    if (isAccessTokenRequired)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                // Create an Object to Access the Business Logic Layer
                oCMaster = new PelvaNix.CMaster(ref moBaton);
                // Data-fetch mode, as in the other read methods.
                moBaton.Messages.ProcessId = 1; // Data Fetch mode

                oDataResponse.DataList = oCMaster.GetUserList(oDataRequest).DataList;
                // The status of 1 is written directly rather than taken from a return code, and
                // only when the fetch returned without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                //handle page level Exception
                lstMessageParam = new List<string>();
                lstMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ErrorHanding, 1, lstMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.BizLogic, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessExit);
                CTools oCTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);                
                oCUtility.ManageScheduledProcess(false);
                oCTools.ExitHandler(null, ref lstTimeElapsed);
                oDataResponse.ProcessDetails = lstTimeElapsed;

                oCDiagnostics = null;
                // Only the local parameter reference is cleared; the caller still holds its
                // request object.
                oDataRequest = null;
                oAccessControl = null;                
                lstTimeElapsed = null;

            }
            return oDataResponse;
        }
    }
}
