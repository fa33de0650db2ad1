/*
 * Serves gateway calls that read user and user-group data and that create, update or remove user
 * groups and update user display pictures, all in one shared frame. Each call puts a fresh CBaton
 * into the instance field moBaton and builds CAccessControl, CDiagnostics and the inner
 * PelvaNix.CMaster on it, so every helper for that request gets the same baton. Diagnosis starts,
 * then ManageLogin checks the request token. A result of UnhandledException returns at once;
 * otherwise the inner CMaster does the work. The finally block always stops diagnosis, runs
 * ManageScheduledProcess and lets ExitHandler build the ProcessDetails attached to the response,
 * even after the early return.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using PelvaNix;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {

        #region Wrench System

        #region UserMaster

        /// <summary>
        /// Returns user data by checking the token and then copying only the DataList from the
        /// inner CMaster.GetUserDetails result; the token and process details of that inner
        /// response are not carried over. The response is created before the try so the finally
        /// block can always attach ProcessDetails to it.
        /// </summary>
        public DataResponse GetUserDetails(DataRequest oDataRequest)
        {

            // Replaces the instance-wide baton for this request; the helpers built on the next
            // lines all receive this new baton.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            string sToken = string.Empty;
            ReturnCode oReturnCode = ReturnCode.UnhandledException;

            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<string> oException = null;
            DataResponse oCRADARDataResponse = new DataResponse();
            PelvaNix.CMaster olMaster = null;
            bool connectionVia = false;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                // The caller's token is echoed back unchanged unless the rejection branch below
                // blanks it.
                oCRADARDataResponse.Token = oDataRequest.Token;
                // ManageLogin sets connectionVia through ref, and on rejection that flag decides
                // whether the echoed token is cleared. Only UnhandledException counts as a
                // rejection here; any other code lets the call go on.
                oReturnCode = oCAccessControl.ManageLogin(oCRADARDataResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        oCRADARDataResponse.Token = string.Empty;
                    }
                    // Returning inside try still runs the finally block, so ProcessDetails is
                    // attached even for a rejected token; unlike the write methods, this path sets
                    // no ProcessStatus.
                    return oCRADARDataResponse;
                }
                // Built only after login passes, on the same baton as the access-control and
                // diagnostics helpers.
                olMaster = new PelvaNix.CMaster(ref moBaton);
                // A read carries no per-item id, so a fixed ProcessId of 1 is used; the write
                // methods take PROCESS_ID from each item instead.
                moBaton.Messages.ProcessId = 1;
                oCRADARDataResponse.DataList = olMaster.GetUserDetails(oDataRequest).DataList;
                // Reached only if the inner call did not throw; the catch below does not set a
                // status of its own.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // GetMessage takes a list of strings, so the exception text is wrapped in one
                // before message 1 of the AccessControl module is logged at the BizLogic layer; no
                // DataList is copied on this path.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));                
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);
                CTools oCTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                // Sits in finally, so it runs on every exit: success, rejected token or exception.
                oCUtility.ManageScheduledProcess();
                // ExitHandler receives the list by ref and may fill or replace it, so the response
                // reads the variable only after this call.
                oCTools.ExitHandler(null, ref oProcessDetails);

                oCRADARDataResponse.ProcessDetails = oProcessDetails;


                // De-Initialize Pointers.

                oCDiagnostics = null;
                oDataRequest = null;
                oCAccessControl = null;
                oProcessDetails = null;
            }
            return oCRADARDataResponse;
        }

        /// <summary>
        /// Applies each display-picture item in order through the inner CMaster and lists every
        /// item that returns Successfull as an ObjectInfo pairing IMAGE_FILE_ID with PROCESS_ID.
        /// Example: three items returning Successfull, Failure, Successfull give two ObjectInfo
        /// entries and a final ProcessStatus of Successfull, because each pass overwrites the
        /// status with that item's result.
        /// </summary>
        public ProcessResponse UpdateUserProfileDisplayPicture(Wrench_DataContract.Master.UserDisplayPictureRequest oUserDisplayPictureRequest)
        {
            ReturnCode oReturnCode = ReturnCode.UnhandledException;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Unlike the read methods, the inner CMaster here is created before the token is
            // checked.
            PelvaNix.CMaster olMaster = new PelvaNix.CMaster(ref moBaton);

            string sToken = string.Empty;


            List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
            ProcessResponse oUserDisplayPictureResponse = new ProcessResponse();
            List<string> oException = null;
            CTools oCTools;

            bool connectionVia = false;

            int i = 0;
            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                oUserDisplayPictureResponse.Token = oUserDisplayPictureRequest.Token;
                oReturnCode = oCAccessControl.ManageLogin(oUserDisplayPictureResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        oUserDisplayPictureResponse.Token = string.Empty;
                    }
                    // The rejection code itself becomes the status, so the caller sees
                    // UnhandledException rather than Failure; finally still runs after this
                    // return.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;

                    return oUserDisplayPictureResponse;
                }
                oCTools = new CTools(ref moBaton);

                // An empty list skips the loop, so ObjectInfo stays null and the loop sets no
                // status.
                for (i = 0; i < oUserDisplayPictureRequest.userDisplayPicture.Count; i++)
                {
                    // Set on the shared baton before the inner call, so the baton holds the
                    // current item's id while that item is processed. If PROCESS_ID has no value,
                    // the cast throws and the catch ends the loop.
                    moBaton.Messages.ProcessId = (int)oUserDisplayPictureRequest.userDisplayPicture[i].PROCESS_ID;

                    oReturnCode = olMaster.UpdateUserProfileDisplayPicture(oUserDisplayPictureRequest.userDisplayPicture[i]);

                    // Failed items are left out of ObjectInfo, so a caller can tell which items
                    // worked by matching the ProcessId values that come back.
                    if ( oReturnCode == ReturnCode.Successfull) {
                        // Created on the first success only, so ObjectInfo stays null when no item
                        // succeeds.
                        if ( oUserDisplayPictureResponse.ObjectInfo == null)
                        {
                            oUserDisplayPictureResponse.ObjectInfo = new List<ObjectInfo>();
                        }

                        // Convert.ToInt32 throws if either id can't become an int; by then this
                        // item is already updated, yet the catch marks the whole call Failure.
                        oUserDisplayPictureResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oUserDisplayPictureRequest.userDisplayPicture[i].IMAGE_FILE_ID),
                            ProcessId = Convert.ToInt32(oUserDisplayPictureRequest.userDisplayPicture[i].PROCESS_ID.Value)
                        }); 
                    }

                    // Overwritten on every pass, so after the loop it holds only the last item's
                    // result, not a summary.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop: earlier items stay applied, later ones are never
                // attempted, and the status becomes Failure.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
               
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);

                CTools oTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();

                // The ProcessDetails list is read only after ExitHandler, which takes it by ref,
                // has finished with it.
                oTools.ExitHandler(null, ref ProcessDetails);
                oUserDisplayPictureResponse.ProcessDetails = ProcessDetails;

                // Deinitialize The Pointer
                oCAccessControl = null;
                oCDiagnostics = null;
                olMaster = null;
                ProcessDetails = null;
            }
            return oUserDisplayPictureResponse;
        }
        #endregion UserMaster

        #region UserGroupMaster


        /// <summary>
        /// Creates each user-group item in order; every item whose create returns Successfull is
        /// listed in ObjectInfo with GROUP_CODE as ObjectId and PROCESS_ID as ProcessId.
        /// </summary>
        public ProcessResponse CreateUserGroupMaster(UserGroupMasterRequest oUserGroupMasterRequest)
        {
            ReturnCode oReturnCode = ReturnCode.UnhandledException;

            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster olMaster = new PelvaNix.CMaster(ref moBaton);

            string sToken = string.Empty;

            List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
            ProcessResponse ouserGroupMasterResponse = new ProcessResponse();
            List<string> oException = null;
            bool connectionVia = false;

            int i = 0;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                ouserGroupMasterResponse.Token = oUserGroupMasterRequest.Token;
                oReturnCode = oCAccessControl.ManageLogin(ouserGroupMasterResponse.Token, ref connectionVia,  true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        ouserGroupMasterResponse.Token = string.Empty;
                    }
                    // The rejection code is kept as the status before the early return, and
                    // finally still attaches ProcessDetails.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;

                    return ouserGroupMasterResponse;
                }

                CTools oCTools = new CTools(ref moBaton);
                // An empty userGroupMaster list runs no creates, so ObjectInfo stays null.
                for (i = 0; i < oUserGroupMasterRequest.userGroupMaster.Count; i++)
                {
                    // If PROCESS_ID has no value, this cast throws and the catch stops the
                    // remaining items.
                    moBaton.Messages.ProcessId = (int)oUserGroupMasterRequest.userGroupMaster[i].PROCESS_ID;

                    oReturnCode = olMaster.CreateUserGroupMaster(oUserGroupMasterRequest.userGroupMaster[i]);

                    // Only successful creates are reported; a failed item leaves no trace in
                    // ObjectInfo apart from possibly being the last status.
                    if (oReturnCode == ReturnCode.Successfull)
                    {
                        if (ouserGroupMasterResponse.ObjectInfo == null)
                        {
                            ouserGroupMasterResponse.ObjectInfo = new List<ObjectInfo>();
                        }

                        // GROUP_CODE.Value is read after the create already ran, so an item with
                        // no GROUP_CODE throws here and the whole call is marked Failure although
                        // that group was created.
                        ouserGroupMasterResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oUserGroupMasterRequest.userGroupMaster[i].GROUP_CODE.Value),
                            ProcessId = Convert.ToInt32(oUserGroupMasterRequest.userGroupMaster[i].PROCESS_ID.Value)
                        });
                    }

                    // Overwritten per item. Example: results Successfull then Failure leave
                    // Failure, although one group was created and listed.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception ex)
            {
                // Items created before the exception are not undone; the status becomes Failure.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;

            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);

                CTools oTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();

                // The response takes ProcessDetails only after ExitHandler has filled the list
                // through ref.
                oTools.ExitHandler(null, ref ProcessDetails);
                ouserGroupMasterResponse.ProcessDetails = ProcessDetails;

                // Deinitialize The Pointer
                oCAccessControl = null;
                oCDiagnostics = null;
                olMaster = null;
                ProcessDetails = null;
            }
            return ouserGroupMasterResponse;
        }

        /// <summary>
        /// Updates each user-group item in order; unlike create, nothing goes into ObjectInfo, so
        /// the response reports only the last item's status plus ProcessDetails. Example: two items
        /// returning Successfull then Failure end with status Failure and no record of which item
        /// failed.
        /// </summary>
        public ProcessResponse UpdateUserGroupMaster(UserGroupMasterRequest oUserGroupMasterRequest)
        {
            ReturnCode oReturnCode = ReturnCode.UnhandledException;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster olMaster = new PelvaNix.CMaster(ref moBaton);

            string sToken = string.Empty;


            List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
            ProcessResponse ouserGroupMasterResponse = new ProcessResponse();
            List<string> oException = null;
            bool connectionVia = false;

            int i = 0;
            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                ouserGroupMasterResponse.Token = oUserGroupMasterRequest.Token;
                oReturnCode = oCAccessControl.ManageLogin(ouserGroupMasterResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        ouserGroupMasterResponse.Token = string.Empty;
                    }
                    // The rejection code becomes the status before returning; the finally block
                    // still runs.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;

                    return ouserGroupMasterResponse;
                }
                CTools oCTools = new CTools(ref moBaton);

                // With an empty userGroupMaster list, no update runs and the loop sets no status.
                for (i = 0; i < oUserGroupMasterRequest.userGroupMaster.Count; i++)
                {
                    // Set before the item's update; if PROCESS_ID has no value, the cast throws
                    // and later items are skipped.
                    moBaton.Messages.ProcessId = (int)oUserGroupMasterRequest.userGroupMaster[i].PROCESS_ID;

                    oReturnCode = olMaster.UpdateUserGroupMaster(oUserGroupMasterRequest.userGroupMaster[i]);

                    // Only the last item's result survives the loop.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; updates already applied stay, and the status is
                // forced to Failure.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
               
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);

                CTools oTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();

                // ExitHandler builds the list through ref before the response takes it.
                oTools.ExitHandler(null, ref ProcessDetails);
                ouserGroupMasterResponse.ProcessDetails = ProcessDetails;

                // Deinitialize The Pointer
                oCAccessControl = null;
                oCDiagnostics = null;
                olMaster = null;
                ProcessDetails = null;
            }
            return ouserGroupMasterResponse;
        }

        /// <summary>
        /// Removes each user-group item in order through the inner CMaster; like update, it returns
        /// no ObjectInfo, so the final ProcessStatus reflects only the last item handled.
        /// </summary>
        public ProcessResponse RemoveUserGroupMaster(UserGroupMasterRequest oUserGroupMasterRequest)
        {
            ReturnCode oReturnCode = ReturnCode.UnhandledException;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster olMaster = new PelvaNix.CMaster(ref moBaton);

            string sToken = string.Empty;


            List<ProcessDetail> ProcessDetails = new List<ProcessDetail>();
            ProcessResponse ouserGroupMasterResponse = new ProcessResponse();
            List<string> oException = null;
            bool connectionVia = false;

            int i = 0;
            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                ouserGroupMasterResponse.Token = oUserGroupMasterRequest.Token;
                oReturnCode = oCAccessControl.ManageLogin(ouserGroupMasterResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        ouserGroupMasterResponse.Token = string.Empty;
                    }
                    // A rejected token stores its code as the status and returns, and the finally
                    // block still runs.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;

                    return ouserGroupMasterResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // No removals happen for an empty list, and the loop then sets no status.
                for (i = 0; i < oUserGroupMasterRequest.userGroupMaster.Count; i++)
                {
                    // The item's PROCESS_ID goes on the baton before its removal; a missing value
                    // makes the cast throw.
                    moBaton.Messages.ProcessId = (int)oUserGroupMasterRequest.userGroupMaster[i].PROCESS_ID;

                    oReturnCode = olMaster.RemoveUserGroupMaster(oUserGroupMasterRequest.userGroupMaster[i]);

                    // Each pass overwrites the status, so a failed removal followed by a
                    // successful one ends as Successfull.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }

            }
            catch (Exception ex)
            {
                // Removals done before the exception remain; the remaining items are not
                // attempted.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);

                CTools oTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();

                // The response reads ProcessDetails only after ExitHandler has finished with the
                // list.
                oTools.ExitHandler(null, ref ProcessDetails);
                ouserGroupMasterResponse.ProcessDetails = ProcessDetails;

                // Deinitialize The Pointer
                oCAccessControl = null;
                oCDiagnostics = null;
                olMaster = null;
                ProcessDetails = null;
            }
            return ouserGroupMasterResponse;
        }


        /// <summary>
        /// Lists user groups in the same way as GetUserDetails: the token is checked, the whole
        /// request goes to the inner CMaster, and only its DataList is copied back.
        /// </summary>
        public DataResponse GetUserGroupMasterList(DataRequest oGetUserGroupMasterRequest)
        {

            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            string sToken = string.Empty;
            ReturnCode oReturnCode = ReturnCode.UnhandledException;

            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<string> oException = null;
            DataResponse oCRADARDataResponse = new DataResponse();
            PelvaNix.CMaster olMaster = null;
            bool connectionVia = false;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                oCRADARDataResponse.Token = oGetUserGroupMasterRequest.Token;
                oReturnCode = oCAccessControl.ManageLogin(oCRADARDataResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        oCRADARDataResponse.Token = string.Empty;
                    }
                    // The finally block still attaches ProcessDetails, but no ProcessStatus is set
                    // on this rejection path.
                    return oCRADARDataResponse;
                }
                olMaster = new PelvaNix.CMaster(ref moBaton);
                // A fixed ProcessId of 1 is used because this read has no per-item id.
                moBaton.Messages.ProcessId = 1;
                // If the inner call throws, the Successfull status on the next line is never set
                // and no DataList is copied.
                oCRADARDataResponse.DataList = olMaster.GetUserGroupMasterList(oGetUserGroupMasterRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // The exception text is logged as AccessControl message 1 at the BizLogic layer,
                // and the response returns without data.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));               
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);
                CTools oCTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // ExitHandler fills the list by ref, so it is attached only after this call.
                oCTools.ExitHandler(null, ref oProcessDetails);

                oCRADARDataResponse.ProcessDetails = oProcessDetails;


                // De-Initialize Pointers.

                oCDiagnostics = null;
                oCAccessControl = null;
                oProcessDetails = null;
            }
            return oCRADARDataResponse;
        }
        /// <summary>
        /// Returns the details of user groups by the same steps as GetUserGroupMasterList, except
        /// that the inner call is GetUserGroupDetails; the request is passed through whole and only
        /// DataList comes back.
        /// </summary>
        public DataResponse GetUserGroupDetails(DataRequest oGetUserGroupMasterRequest)
        {

            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            string sToken = string.Empty;
            ReturnCode oReturnCode = ReturnCode.UnhandledException;

            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<string> oException = null;
            DataResponse oCRADARDataResponse = new DataResponse();
            PelvaNix.CMaster olMaster = null;
            bool connectionVia = false;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StartDiagnosis);

                oCRADARDataResponse.Token = oGetUserGroupMasterRequest.Token;
                // connectionVia, set through ref, decides whether a rejected call sends back an
                // empty token.
                oReturnCode = oCAccessControl.ManageLogin(oCRADARDataResponse.Token, ref connectionVia, true, Modules.UnKnown, SubModules.UnKnown);
                if (oReturnCode == ReturnCode.UnhandledException)
                {
                    // if Token is Authentic then no need to reassign the Token, Otherwise Reassign with New Token
                    if (connectionVia)
                    {
                        // No Authentic Token Found
                        // Token is Generated and stored with Relevent, Re-Assign it.
                        oCRADARDataResponse.Token = string.Empty;
                    }
                    // Early return without a ProcessStatus; ProcessDetails is still attached in
                    // finally.
                    return oCRADARDataResponse;
                }
                olMaster = new PelvaNix.CMaster(ref moBaton);
                // The same fixed ProcessId of 1 as the other read methods.
                moBaton.Messages.ProcessId = 1;
                oCRADARDataResponse.DataList = olMaster.GetUserGroupDetails(oGetUserGroupMasterRequest).DataList;
                // Set only when the inner call returns without throwing.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // On an exception the message is logged, no DataList is copied, and no status is
                // set here.
                oException = new List<string>();
                oException.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.AccessControl, 1, oException, (int)SystemLayers.BizLogic));               
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.StopDiagnosis);
                CTools oCTools = new CTools(ref moBaton);

                // Managing System for Scheduled Task
                PelvaNix.CUtility oCUtility = new PelvaNix.CUtility(ref moBaton);
                oCUtility.ManageScheduledProcess();
                // ExitHandler takes the list by ref, so the response reads it only after this
                // call.
                oCTools.ExitHandler(null, ref oProcessDetails);

                oCRADARDataResponse.ProcessDetails = oProcessDetails;


                // De-Initialize Pointers.

                oCDiagnostics = null;
                oCAccessControl = null;
                oProcessDetails = null;
            }
            return oCRADARDataResponse;
        }
        #endregion UserGroupMaster
        #endregion Wrench System
    }
}
