/*
 * Wraps business-layer CMaster calls for approver lists, risk categories, risk consequences and
 * defect categories in one shared request envelope. Each method first replaces the moBaton field,
 * then builds access control, diagnostics and the business CMaster on it. It checks the login
 * token, does the work, and in finally closes diagnostics, marks the scheduled process done and
 * gathers ProcessDetails through CTools.ExitHandler. The Get methods copy back one DataList and
 * report errors as a GateWay message. The Create, Update and Remove methods loop over a list of
 * items and set ProcessId and ProcessStatus on the baton for each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelvaNix;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
	public partial class CMaster
	{
		/// <summary>
		/// Returns the approver list from the business layer's DataList, plus the ProcessDetails
		/// collected on exit; if login fails or an exception occurs, DataList stays unset and only
		/// the token and details come back.
		/// </summary>
		public DataResponse GetTimeSheetApproverUserList(DataRequest oDataRequest)
        {
            // moBaton is an instance field, so each call overwrites it; it must be replaced before
            // the helpers below are built, because they all receive it by ref.
            moBaton = new CBaton();

            // Set by ManageLogin through ref; it decides below whether the caller's token is
            // blanked out of the response.
            Boolean blnClosePoolConnection = false;

            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oResponse = new DataResponse();
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> values = null;

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            string strBILinesCode = string.Empty;

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);

            try
            {
                // Opens a diagnostics scope that the EpicCheckerExit call in finally closes, so
                // the pair stays balanced on every path, including the early return and
                // exceptions.
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oDataRequest.Token;
                // Only a MigrationFailure result stops the request; any other return code from
                // ManageLogin lets processing go on.
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    // When ManageLogin asks for the pool connection to be closed, the response
                    // carries an empty token instead of echoing the caller's one.
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    // Returning here still runs finally, so ExitHandler fills ProcessDetails on
                    // this object before the caller receives it.
                    return oResponse;                    
                }

                // A fixed ProcessId of 1 is set on the baton before the business call. Only the
                // DataList is taken from the business response, and any other fields it carries
                // are dropped.
                moBaton.Messages.ProcessId = 1;

                // Call the Biz logic to process the request
                oResponse.DataList = oMaster.GetTimeSheetApproverUserList(oDataRequest).DataList;

            }
            catch (Exception oException)
            {
                // The exception text goes in as the single substitution value for GateWay message
                // 1.
                values = new List<string>();
                values.Add(oException.Message);
                // The formatted text is logged as an Error with return code BatchProcessFailure.
                // Nothing is rethrown, so the caller learns of the failure only through
                // ProcessDetails.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GateWay, 1, values), "",
                        -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error,
                        null, CEnumerator.ReturnCode.BatchProcessFailure, null);
            }
            finally
            {
                // Runs whether the try block finished, returned early or threw.
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);

                // These are built on the current moBaton, so they see the messages and status that
                // the try or catch block left on it.
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // Wrap up pool connection, and messages from Baton
                oTool.ExitHandler(null, ref processDetails);
                // Assigned only after ExitHandler, because ExitHandler takes the list by ref and
                // may fill or replace it.
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oCDiagnostics = null;
                oMaster = null;
                oAccessControl = null;
                // Resetting the local does not touch the list already stored in
                // oResponse.ProcessDetails, so the caller still receives it.
                processDetails = null;
            }

            // The DataList is set only on success; after a login failure or an exception it stays
            // as the new DataResponse left it.
            return oResponse;
        }

        #region Risk

        #region Risk Category

		/// <summary>
		/// Removes each risk category in the request one at a time and returns only the token and
		/// ProcessDetails. The per-item outcomes reach the caller only through what the baton's
		/// messages give to ExitHandler.
		/// </summary>
		public ProcessResponse RemoveRiskCategory(RiskCategoryMasterRequest oRemoveRiskCategoryRequest)
        {
            // Same envelope as the other methods: a fresh baton per call, shared by reference with
            // every helper built below.
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;


            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
			// Starts as ProcessFailed so that the login-failure branch has a status to record
			// before any item is handled.
			var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

			try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);
                
                oResponse.Token = oRemoveRiskCategoryRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    // On login failure the baton status becomes ProcessFailed, which ExitHandler
                    // then sees in finally.
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;
                }

                CTools oTool = new CTools(ref moBaton);

                counter = 0;

                // Items are processed in list order. With an empty list the body never runs and
                // ProcessStatus keeps whatever the new baton started with.
                for(counter = 0 ; counter < oRemoveRiskCategoryRequest.riskCategoryMaster.Count; counter++)
                {
                    // PROCESS_ID is nullable; a missing value makes .Value throw
                    // InvalidOperationException, which the catch turns into status Failure and
                    // which skips all later items.
                    moBaton.Messages.ProcessId = oRemoveRiskCategoryRequest.riskCategoryMaster[counter].PROCESS_ID.Value;
                    // Items already removed are not rolled back if a later item throws.
                    enReturnCode = oMaster.RemoveRiskCategory(oRemoveRiskCategoryRequest.riskCategoryMaster[counter]);
                    // ProcessStatus is overwritten on each pass, so after the loop it holds the
                    // last item's code: for three items returning success, success and
                    // ProcessFailed, the final status is ProcessFailed.
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                }
            }
            catch (Exception oException)
            {
                // Only the raw exception text is recorded, and the status is set to Failure.
                moBaton.Messages.Add(oException.Message);
                // Failure replaces whatever status the last completed item had set.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Closes the diagnostics scope opened at the top of try on every exit path.
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // Gathers the baton's messages and state into processDetails, which is why
                // ProcessStatus has to be set before this point.
                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                // The list reference already lives in oResponse, so clearing the local does not
                // empty the response.
                processDetails = null;
            }

            // Carries the token, possibly blanked, and ProcessDetails; ObjectInfo is never set by
            // this method.
            return oResponse;
        }

        #endregion
        #region Risk Consequence

        /// <summary>
        /// Creates each risk consequence in the request in order. For every item whose business
        /// call returns ObjectCreated, it adds an ObjectInfo pairing that item's
        /// RISK_CONSEQUENCE_ID with its PROCESS_ID, so the caller can match new IDs to request
        /// items.
        /// </summary>
        public ProcessResponse CreateRiskConsequence(RiskConsequenceMasterRequest oCreateRiskConsequenceRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;


            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);                                

                oResponse.Token = oCreateRiskConsequenceRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    // Login failure leaves ProcessFailed as the baton status and adds no
                    // ObjectInfo.
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;                    
                }

                CTools oTool = new CTools(ref moBaton);
                
                counter = 0;

                // Each pass sets ProcessId, calls the business create, records any created object,
                // then sets ProcessStatus, so the final status reflects the last item.
                for (counter = 0; counter < oCreateRiskConsequenceRequest.riskConsequenceMaster.Count; counter++)
                {
                    // A null PROCESS_ID throws here, before the create call, and ends the loop
                    // through the catch block.
                    moBaton.Messages.ProcessId = oCreateRiskConsequenceRequest.riskConsequenceMaster[counter].PROCESS_ID.Value;
                    // The ID for ObjectInfo is read from this same request item after the call, so
                    // it is whatever value that item holds once the business create returns.
                    enReturnCode = oMaster.CreateRiskConsequence(oCreateRiskConsequenceRequest.riskConsequenceMaster[counter]);
                    // Only ObjectCreated counts; any other code, including success codes of
                    // another kind, adds nothing to ObjectInfo.
                    if (enReturnCode == CEnumerator.ReturnCode.ObjectCreated)
                    {
                        // The list is created on the first created item, so ObjectInfo stays null
                        // when no item is created; callers must allow for null, not just an empty
                        // list.
                        if (oResponse.ObjectInfo == null)
                        {
                            oResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // Example: items with PROCESS_ID 1 and 2 where only the second returns
                        // ObjectCreated give one ObjectInfo, with ProcessId 2 and that item's
                        // consequence ID.
                        oResponse.ObjectInfo.Add(new ObjectInfo
                        {
                            ObjectId = Convert.ToInt32(oCreateRiskConsequenceRequest.riskConsequenceMaster[counter].RISK_CONSEQUENCE_ID),
                            ProcessId = Convert.ToInt32(oCreateRiskConsequenceRequest.riskConsequenceMaster[counter].PROCESS_ID)
                        });
                    }                          
                  
                    // Set after ObjectInfo is handled, so a status is recorded for every item,
                    // created or not.
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;                    
                }
            }
            catch (Exception oException)
            {
                // Objects created before an exception stay in ObjectInfo, even though the status
                // becomes Failure.
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // By this point ProcessStatus holds either the last item's code or Failure, and
                // ExitHandler turns it into ProcessDetails.
                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                processDetails = null;
            }
                        
            // The same response object that finally changed, so it carries ProcessDetails and any
            // ObjectInfo gathered before an exception.
            return oResponse;
        }
        
        /// <summary>
        /// Updates each risk consequence in request order. The response holds only the token and
        /// ProcessDetails, and ProcessStatus ends as the last item's return code or Failure.
        /// </summary>
        public ProcessResponse UpdateRiskConsequence(RiskConsequenceMasterRequest oUpdateRiskConsequenceRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;


            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oUpdateRiskConsequenceRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;
                }

                CTools oTool = new CTools(ref moBaton);

                counter = 0;

                // An empty list leaves the status unset by this loop; a null PROCESS_ID on any
                // item stops the loop at that item.
                for (counter = 0; counter < oUpdateRiskConsequenceRequest.riskConsequenceMaster.Count; counter++)
                {
                    moBaton.Messages.ProcessId = oUpdateRiskConsequenceRequest.riskConsequenceMaster[counter].PROCESS_ID.Value;
                    // Earlier updates stay applied if a later item fails or throws.
                    enReturnCode = oMaster.UpdateRiskConsequence(oUpdateRiskConsequenceRequest.riskConsequenceMaster[counter]);
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                processDetails = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Removes each risk consequence in request order, like RemoveRiskCategory, with the status
        /// ending as the last item's code or Failure.
        /// </summary>
        public ProcessResponse RemoveRiskConsequence(RiskConsequenceMasterRequest oRemoveRiskConsequenceRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;


            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oRemoveRiskConsequenceRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;
                }

                CTools oTool = new CTools(ref moBaton);

                counter = 0;

                // Each item's ProcessId is put on the baton before its business call, so messages
                // logged during that call are tied to that item.
                for (counter = 0; counter < oRemoveRiskConsequenceRequest.riskConsequenceMaster.Count; counter++)
                {
                    moBaton.Messages.ProcessId = oRemoveRiskConsequenceRequest.riskConsequenceMaster[counter].PROCESS_ID.Value;
                    enReturnCode = oMaster.RemoveRiskConsequence(oRemoveRiskConsequenceRequest.riskConsequenceMaster[counter]);
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                processDetails = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Returns risk consequence details as the business layer's DataList, passing the whole
        /// request through. It uses the same login, error and exit handling as the other Get
        /// methods.
        /// </summary>
        public DataResponse GetRiskConsequenceDetails(DataRequest oGetRiskConsequenceDetails)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;

            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oResponse = new DataResponse();
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> values = null;

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            string strBILinesCode = string.Empty;

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oGetRiskConsequenceDetails.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    return oResponse;
                }

                // The same fixed ProcessId of 1 as the other Get methods; the request's own items
                // carry no process id here.
                moBaton.Messages.ProcessId = 1;

                // Call the Biz logic to process the request
                oResponse.DataList = oMaster.GetRiskConsequenceDetails(oGetRiskConsequenceDetails).DataList;

            }
            catch (Exception oException)
            {
                values = new List<string>();
                values.Add(oException.Message);
                // Errors are logged through GateWay message 1 with BatchProcessFailure, not as the
                // raw text the Create, Update and Remove methods add.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GateWay, 1, values), "",
                        -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error,
                        null, CEnumerator.ReturnCode.BatchProcessFailure, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // Wrap up pool connection, and messages from Baton
                oTool.ExitHandler(null, ref processDetails);
                // ProcessDetails is filled even on login failure or an exception, since this runs
                // in finally.
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oCDiagnostics = null;
                oMaster = null;
                oAccessControl = null;
                processDetails = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Returns the risk consequence list from the business layer's DataList. An exception
        /// leaves DataList unset and is logged as a GateWay error message.
        /// </summary>
        public DataResponse GetRiskConsequenceList(DataRequest oGetRiskConsequenceListRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;

            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oResponse = new DataResponse();
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> values = null;

            List<ProcessDetail> processDetails = new List<ProcessDetail>();

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oGetRiskConsequenceListRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    return oResponse;
                }

                // Set before the business call, so messages it adds to the baton carry this
                // ProcessId.
                moBaton.Messages.ProcessId = 1;

                // Call the Biz logic to process the request
                oResponse.DataList = oMaster.GetRiskConsequenceList(oGetRiskConsequenceListRequest).DataList;

            }
            catch (Exception oException)
            {
                values = new List<string>();
                values.Add(oException.Message);
                // The exception is swallowed here, and the response still goes back with
                // ProcessDetails from finally.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GateWay, 1, values), "",
                        -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error,
                        null, CEnumerator.ReturnCode.BatchProcessFailure, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // Wrap up pool connection, and messages from Baton
                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oCDiagnostics = null;
                oMaster = null;
                oAccessControl = null;
                processDetails = null;
            }

            return oResponse;
        }
        #endregion

        #region Defect Category
        /// <summary>
        /// Creates each defect category in the request in order. It records an ObjectInfo with the
        /// item's DEFECT_CATEGORY_ID and PROCESS_ID only for items returning ObjectCreated, in the
        /// same way as CreateRiskConsequence.
        /// </summary>
        public ProcessResponse CreateDefectCategory(DefectCategoryRequest oDefectCategoryRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;


            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oDefectCategoryRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;
                }

                CTools oTool = new CTools(ref moBaton);

                counter = 0;

                // Items are handled one at a time in list order; an exception stops the loop, and
                // earlier creations stay done and stay in ObjectInfo.
                for (counter = 0; counter < oDefectCategoryRequest.defectCategories.Count; counter++)
                {
                    moBaton.Messages.ProcessId = oDefectCategoryRequest.defectCategories[counter].PROCESS_ID.Value;
                    enReturnCode = oMaster.CreateDefectCategory(oDefectCategoryRequest.defectCategories[counter]);
                    // Any result other than ObjectCreated leaves ObjectInfo untouched, so it can
                    // stay null for the whole request.
                    if (enReturnCode == CEnumerator.ReturnCode.ObjectCreated)
                    {
                        if (oResponse.ObjectInfo == null)
                        {
                            oResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // DEFECT_CATEGORY_ID is read from the request item after the create call,
                        // so the ObjectId is the value that item holds after the call.
                        oResponse.ObjectInfo.Add(new ObjectInfo
                        {
                            ObjectId = Convert.ToInt32(oDefectCategoryRequest.defectCategories[counter].DEFECT_CATEGORY_ID),
                            ProcessId = Convert.ToInt32(oDefectCategoryRequest.defectCategories[counter].PROCESS_ID)
                        });
                    }

                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                processDetails = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Updates each defect category in request order and returns only the token and
        /// ProcessDetails, with no ObjectInfo.
        /// </summary>
        public ProcessResponse UpdateDefectCategory(DefectCategoryRequest oDefectCategoryRequest)
        {
            moBaton = new CBaton();

            Boolean blnClosePoolConnection = false;
            var strBILinesCode = string.Empty;
            var strCurrentRevision = string.Empty;
            var strProposedRevision = string.Empty;

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            var enReturnCode = CEnumerator.ReturnCode.ProcessFailed;
            List<string> values = new List<string>();

            int counter = 0;
            ProcessResponse oResponse = new ProcessResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicChecker);

                oResponse.Token = oDefectCategoryRequest.Token;
                if (oAccessControl.ManageLogin(oResponse.Token,
                        ref blnClosePoolConnection) == CEnumerator.ReturnCode.MigrationFailure)
                {
                    oResponse.Token = blnClosePoolConnection ? string.Empty : oResponse.Token;
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                    return oResponse;
                }

                CTools oTool = new CTools(ref moBaton);

                counter = 0;

                // A null PROCESS_ID on any item throws at the next line, ends the loop through the
                // catch and leaves earlier updates in place.
                for (counter = 0; counter < oDefectCategoryRequest.defectCategories.Count; counter++)
                {
                    moBaton.Messages.ProcessId = oDefectCategoryRequest.defectCategories[counter].PROCESS_ID.Value;
                    // The status below is overwritten on each pass, so only the last item's code
                    // reaches ExitHandler unless an exception sets Failure.
                    enReturnCode = oMaster.UpdateDefectCategory(oDefectCategoryRequest.defectCategories[counter]);
                    moBaton.Messages.ProcessStatus = (int)enReturnCode;
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EpicCheckerExit);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);

                // Manage scheduled process status to conclude that the ongoing process is completed
                oUtility.ManageScheduledProcess(false);

                // Runs after ManageScheduledProcess, so the details include whatever state that
                // call left on the baton.
                oTool.ExitHandler(null, ref processDetails);
                oResponse.ProcessDetails = processDetails;

                // Clear the null and unused object(s)
                oAccessControl = null;
                oCDiagnostics = null;
                oMaster = null;
                processDetails = null;
            }

            // Returned after finally has set ProcessDetails; the token is blank only if
            // ManageLogin asked for the pool connection to be closed.
            return oResponse;
        }
        #endregion
        #endregion
    }
}
