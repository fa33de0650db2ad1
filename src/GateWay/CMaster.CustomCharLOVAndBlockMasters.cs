/*
 * Authenticates a request token, then hands custom character class, custom character LOV and block
 * master operations to PelvaNix.CMaster and wraps the outcome in a response. Each method replaces
 * the shared moBaton field with a fresh CBaton and passes it by ref to access control,
 * diagnostics, the master logic and the exit tools, so they all record messages, process ids and
 * statuses on one object. Write methods loop over the request items. They set the baton's
 * ProcessId before each delegated call and its ProcessStatus after it. Read methods make one call
 * under ProcessId 1. Every method runs the same finally sequence, even after a rejected login or
 * an exception: it closes diagnostics, runs scheduled processing and collects process details into
 * the response.
 */
using System;
using Wrench_DataContract;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        #region CustomCharClassMaster
        /// <summary>
        /// Removes each custom character class item in the request, in list order. Returns a
        /// ProcessResponse that carries the token and the process details gathered at exit.
        /// Per-item outcomes are recorded on the baton and are not returned as values.
        /// </summary>
        public ProcessResponse RemoveCustomCharClassMaster(CustomCharClassMasterRequest oCustomCharClassMasterRequest)
        {
            ReturnCode lnReturnCode = ReturnCode.Abort;
            // A new baton per call keeps messages and statuses from an earlier call on this
            // instance out of this one. A ref argument cannot be kept in a field, so each helper
            // below can only hold the baton the field refers to when it is constructed. That is
            // why the helpers are built after this assignment.
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);
            // Built before the login check, so it exists even when login is rejected, and it is
            // cleared in finally.
            PelvaNix.CMaster lnMaster = new PelvaNix.CMaster(ref moBaton);
            // Filled by ExitHandler in finally and attached to the response there, so it must
            // exist before the try, even when login fails.
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<String> olstParam = null;
            // Set by ManageLogin through ref so that a token rejected because it expired can be
            // told apart from other rejections.
            Boolean lbExpired = false;
            Int32 lnProcessSetIndx = 0;
            try
            {
                // Paired with the Out call in finally, which runs on every exit path, including
                // the early return after a rejected login.
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oProcessResponse.Token = oCustomCharClassMasterRequest.Token;
                // The assignment inside the condition keeps ManageLogin's code so the Abort branch
                // can copy it into ProcessStatus. Any other code lets processing continue. License
                // validation is requested together with the token check.
                if ((lnReturnCode = lnACL.ManageLogin(oProcessResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        // An expired token is blanked in the response. A token rejected for
                        // another reason is echoed back unchanged.
                        oProcessResponse.Token = String.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                    // The finally block still runs after this return, so the response gets its
                    // ProcessDetails before the caller receives it.
                    return oProcessResponse;
                }
                CTools tool = new CTools(ref moBaton);
                // Items are handled in list order, and an empty list makes no delegated call and
                // sets no status here. A non-Normal result does not stop the loop, so the next
                // item is still attempted. A null list throws on Count and is reported through the
                // catch.
                for (lnProcessSetIndx = 0; lnProcessSetIndx < oCustomCharClassMasterRequest.oCustomCharClassMaster.Count; lnProcessSetIndx++)
                {
                    // PROCESS_ID.Value throws when the id is null. That ends the loop and goes to
                    // the catch with Failure status, so later items are not processed. The id is
                    // set before the call, so the baton names this item while the master logic
                    // runs.
                    moBaton.Messages.ProcessId = oCustomCharClassMasterRequest.oCustomCharClassMaster[lnProcessSetIndx].PROCESS_ID.Value;
                    lnReturnCode = lnMaster.RemoveCustomCharClassMaster(oCustomCharClassMasterRequest.oCustomCharClassMaster[lnProcessSetIndx]);
                    // Holds only this item's result and is overwritten in the next iteration,
                    // under the next item's ProcessId.
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                }
            }
            catch (Exception loEx)
            {
                // The exception text becomes the single parameter of the MASTER module message,
                // which is added to the baton as an Error with ReturnCode.Abort. The exception is
                // not rethrown, so the caller learns of it only through ProcessDetails.
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
                // Failure replaces whatever status the last processed item had set.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools wrenchLog = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                // Scheduled processing runs on every exit, including after a rejected login or an
                // exception, and before the exit details are collected.
                lnUtility.ManageScheduledProcess();

                // ExitHandler takes the list by ref and may fill or replace it from the baton. The
                // response is assigned afterwards, so it holds whatever list ExitHandler left.
                wrenchLog.ExitHandler(null, ref olProcessDetails);

                oProcessResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                lnMaster = null;
                // Clearing the local does not affect the response, which already holds its own
                // reference to the list.
                olProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Returns the custom character class list for a DataRequest after a login check, copying
        /// only DataList from the master result. Token and process details are set the same way as
        /// in the write methods.
        /// </summary>
        public DataResponse GetCustomCharClassList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster lnMaster = null;
            List<String> olstParam = null;
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            Boolean lbExpired = false;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oDataResponse.Token = oDataRequest.Token;
                // Unlike the write methods, this check keeps no return code and sets no
                // ProcessStatus when the login is rejected.
                if ((lnACL.ManageLogin(oDataResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oDataResponse.Token = String.Empty;
                    }
                    return oDataResponse;
                }
                // Constructed only after login succeeds, so a rejected login never builds the
                // master object.
                lnMaster = new PelvaNix.CMaster(ref moBaton);
                // A read runs as one process, so the fixed id 1 takes the place of per-item ids.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the master's DataResponse. Its Token and
                // ProcessDetails are replaced by the ones this method sets.
                oDataResponse.DataList = lnMaster.GetCustomCharClassList(oDataRequest).DataList;
                // Set only when the call returns normally. An exception skips this line, and the
                // catch below does not set a status.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Normal;
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                // The error reaches the caller only through ProcessDetails, and no DataList is
                // assigned on this path.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools wrenchLog = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                lnUtility.ManageScheduledProcess();

                wrenchLog.ExitHandler(null, ref olProcessDetails);
                oDataResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                olProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion
        #region CustomCharLOVMaster
        /// <summary>
        /// Applies each custom character LOV item to the master logic in list order. It uses the
        /// same login, per-item status and exit steps as the other write methods in this file.
        /// </summary>
        public ProcessResponse ManageCustomCharLOVMaster(CustomCharLOVMasterRequest oCustomCharLOVMasterRequest)
        {
            ReturnCode lnReturnCode = ReturnCode.Abort;
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster lnMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<String> olstParam = null;
            Boolean lbExpired = false;
            Int32 lnProcessSetIndx = 0;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oProcessResponse.Token = oCustomCharLOVMasterRequest.Token;
                if ((lnReturnCode = lnACL.ManageLogin(oProcessResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oProcessResponse.Token = String.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                    return oProcessResponse;
                }
                CTools tool = new CTools(ref moBaton);
                // The loop reads customCharLOVMaster, which is the request's own list field. A
                // missing list throws on Count and is reported as Failure by the catch.
                for (lnProcessSetIndx = 0; lnProcessSetIndx < oCustomCharLOVMasterRequest.customCharLOVMaster.Count; lnProcessSetIndx++)
                {
                    moBaton.Messages.ProcessId = oCustomCharLOVMasterRequest.customCharLOVMaster[lnProcessSetIndx].PROCESS_ID.Value;
                    // The result is not checked here. Success or failure is recorded only through
                    // the ProcessStatus set next.
                    lnReturnCode = lnMaster.ManageCustomCharLOVMaster(oCustomCharLOVMasterRequest.customCharLOVMaster[lnProcessSetIndx]);
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                }
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                // Uses the MASTER module message with the exception text as its parameter, as in
                // the character class methods.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools lnTool = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs even when the loop ended early because of an exception, so scheduled
                // processing does not depend on every item succeeding.
                lnUtility.ManageScheduledProcess();

                lnTool.ExitHandler(null, ref olProcessDetails);

                oProcessResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                lnMaster = null;
                olProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Reads custom character LOV data using a request type of its own. The whole request goes
        /// to the master logic, and its DataList is returned under a single process id.
        /// </summary>
        public DataResponse GetCustomCharLOVMaster(GetCustomCharLOVMasterRequest oGetCustomCharLOVMasterRequest)
        {
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster lnMaster = null;
            List<String> olstParam = null;
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            Boolean lbExpired = false;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oDataResponse.Token = oGetCustomCharLOVMasterRequest.Token;
                if ((lnACL.ManageLogin(oDataResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oDataResponse.Token = String.Empty;
                    }
                    return oDataResponse;
                }
                // Built only after login succeeds, matching the other read methods.
                lnMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Any other fields of the master's response are dropped; only DataList is copied
                // into the response built here.
                oDataResponse.DataList = lnMaster.GetCustomCharLOVMaster(oGetCustomCharLOVMasterRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Normal;
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools lnTool = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                lnUtility.ManageScheduledProcess();

                lnTool.ExitHandler(null, ref olProcessDetails);
                oDataResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                olProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion
        #region BlockMaster
        /// <summary>
        /// Creates each block in the request. For every item the master reports as Normal, it adds
        /// the item's BLOCK_ID and PROCESS_ID to ObjectInfo so the caller can match created blocks
        /// to the items it sent.
        /// </summary>
        public ProcessResponse CreateBlockMaster(BlockMasterRequest oBlockMasterRequest)
        {
            ReturnCode lnReturnCode = ReturnCode.Abort;
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster lnMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<String> olstParam = null;
            Boolean lbExpired = false;
            Int32 lnProcessSetIndx = 0;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oProcessResponse.Token = oBlockMasterRequest.Token;
                if ((lnReturnCode = lnACL.ManageLogin(oProcessResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oProcessResponse.Token = String.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                    return oProcessResponse;
                }
                CTools tool = new CTools(ref moBaton);
                for (lnProcessSetIndx = 0; lnProcessSetIndx < oBlockMasterRequest.blockMaster.Count; lnProcessSetIndx++)
                {
                    // Set before the create call, so the baton names this item while the block is
                    // created.
                    moBaton.Messages.ProcessId = oBlockMasterRequest.blockMaster[lnProcessSetIndx].PROCESS_ID.Value;
                    lnReturnCode = lnMaster.CreateBlockMaster(oBlockMasterRequest.blockMaster[lnProcessSetIndx]);
                    // Only Normal counts as success. Any other code skips ObjectInfo for this item
                    // but still records its status below.
                    if (lnReturnCode == ReturnCode.Normal)
                    {
                        // The list is created on the first success, so ObjectInfo stays null when
                        // no item succeeds. Example: take items with PROCESS_ID 1 and 2, where
                        // only the second returns Normal and has BLOCK_ID 40. ObjectInfo then
                        // holds one entry, with ObjectId 40 and ProcessId 2.
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // BLOCK_ID is read from the request item only after the create call
                        // returns. A null BLOCK_ID or PROCESS_ID, or a value Convert cannot fit
                        // into an Int32, throws. That ends the loop through the catch, and entries
                        // added for earlier items stay in ObjectInfo.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oBlockMasterRequest.blockMaster[lnProcessSetIndx].BLOCK_ID.Value),
                            ProcessId = Convert.ToInt32(oBlockMasterRequest.blockMaster[lnProcessSetIndx].PROCESS_ID.Value)
                        });
                    }
                    // Set for every item, whether or not it was added to ObjectInfo.
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                }
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                // The exception text is the message parameter. The response keeps any ObjectInfo
                // gathered before the throw.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools lnTool = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs after the whole loop has finished or been aborted, never between items.
                lnUtility.ManageScheduledProcess();

                lnTool.ExitHandler(null, ref olProcessDetails);

                oProcessResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                lnMaster = null;
                olProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Updates each block in the request in list order. Unlike CreateBlockMaster it returns no
        /// ObjectInfo, so per-item results are visible only through the baton's statuses and
        /// ProcessDetails.
        /// </summary>
        public ProcessResponse UpdateBlockMaster(BlockMasterRequest oBlockMasterRequest)
        {
            ReturnCode lnReturnCode = ReturnCode.Abort;
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster lnMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<String> olstParam = null;
            Boolean lbExpired = false;
            Int32 lnProcessSetIndx = 0;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oProcessResponse.Token = oBlockMasterRequest.Token;
                if ((lnReturnCode = lnACL.ManageLogin(oProcessResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oProcessResponse.Token = String.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                    return oProcessResponse;
                }
                CTools tool = new CTools(ref moBaton);
                for (lnProcessSetIndx = 0; lnProcessSetIndx < oBlockMasterRequest.blockMaster.Count; lnProcessSetIndx++)
                {
                    // A null PROCESS_ID throws here and stops the remaining updates.
                    moBaton.Messages.ProcessId = oBlockMasterRequest.blockMaster[lnProcessSetIndx].PROCESS_ID.Value;
                    // The result is recorded as status only. A non-Normal code does not stop the
                    // loop.
                    lnReturnCode = lnMaster.UpdateBlockMaster(oBlockMasterRequest.blockMaster[lnProcessSetIndx]);
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                }
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools lnTool = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                lnUtility.ManageScheduledProcess();

                lnTool.ExitHandler(null, ref olProcessDetails);

                oProcessResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                lnMaster = null;
                olProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Removes each block in the request using the same per-item loop and exit steps as
        /// UpdateBlockMaster.
        /// </summary>
        public ProcessResponse RemoveBlockMaster(BlockMasterRequest oBlockMasterRequest)
        {
            ReturnCode lnReturnCode = ReturnCode.Abort;
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster lnMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<String> olstParam = null;
            Boolean lbExpired = false;
            Int32 lnProcessSetIndx = 0;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oProcessResponse.Token = oBlockMasterRequest.Token;
                if ((lnReturnCode = lnACL.ManageLogin(oProcessResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oProcessResponse.Token = String.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                    return oProcessResponse;
                }
                CTools tool = new CTools(ref moBaton);
                for (lnProcessSetIndx = 0; lnProcessSetIndx < oBlockMasterRequest.blockMaster.Count; lnProcessSetIndx++)
                {
                    moBaton.Messages.ProcessId = oBlockMasterRequest.blockMaster[lnProcessSetIndx].PROCESS_ID.Value;
                    // Each item is removed in its own call. Items before a failing or throwing one
                    // keep whatever result their call had.
                    lnReturnCode = lnMaster.RemoveBlockMaster(oBlockMasterRequest.blockMaster[lnProcessSetIndx]);
                    moBaton.Messages.ProcessStatus = (int)lnReturnCode;
                }
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                // Looks up its error message under the BLOCK module, while the other methods in
                // this file use MASTER.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BLOCK, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools lnTool = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                lnUtility.ManageScheduledProcess();

                lnTool.ExitHandler(null, ref olProcessDetails);

                oProcessResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                lnMaster = null;
                olProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Returns the block master list for a DataRequest, following the same login,
        /// single-process and exit steps as GetCustomCharClassList.
        /// </summary>
        public DataResponse GetBlockMasterList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl lnACL = new CAccessControl(ref moBaton);
            CDiagnostics lnDiag = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster lnMaster = null;
            List<String> olstParam = null;
            List<ProcessDetail> olProcessDetails = new List<ProcessDetail>();
            Boolean lbExpired = false;
            try
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                // The token is echoed first, so the response carries it even when login is
                // rejected, unless it is blanked below as expired.
                oDataResponse.Token = oDataRequest.Token;
                if ((lnACL.ManageLogin(oDataResponse.Token, ref lbExpired, bValidateLicense: true)) == ReturnCode.Abort)
                {
                    if (lbExpired)
                    {
                        oDataResponse.Token = String.Empty;
                    }
                    return oDataResponse;
                }
                lnMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the master's DataResponse.
                oDataResponse.DataList = lnMaster.GetBlockMasterList(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Normal;
            }
            catch (Exception loEx)
            {
                olstParam = new List<String>();
                olstParam.Add(loEx.Message);
                // No ProcessStatus is set here, so the error is seen through the message that
                // ExitHandler turns into ProcessDetails.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, olstParam, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, ReturnCode.Abort, null);
            }
            finally
            {
                lnDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                CTools wrenchLog = new CTools(ref moBaton);
                PelvaNix.CUtility lnUtility = new PelvaNix.CUtility(ref moBaton);
                lnUtility.ManageScheduledProcess();

                wrenchLog.ExitHandler(null, ref olProcessDetails);
                // Assigned after ExitHandler, so the response holds the list as ExitHandler left
                // it.
                oDataResponse.ProcessDetails = olProcessDetails;
                lnACL = null;
                lnDiag = null;
                olProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion
    }
}
