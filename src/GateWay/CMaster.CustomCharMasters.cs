/*
 * Gateway entry points that create, update and remove CustomChar master records, create and update
 * CustomChar class master records, and return CustomChar master lists and details. Every public
 * method replaces the moBaton field with a new CBaton and passes it by reference to
 * CAccessControl, CDiagnostics, the PelvaNix.CMaster worker, CTools and CUtility, so they all
 * record messages and status on the same per-call baton. Each call starts diagnostics, checks the
 * request token with ManageLogin, then hands each list item (write methods) or the whole request
 * (read methods) to PelvaNix.CMaster. A finally block ends diagnostics, calls
 * ManageScheduledProcess(false) and ExitHandler, and copies the gathered process details into the
 * response, even after an early return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Data.SqlClient;
using System.Diagnostics;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;
using Wrench_DataContract.Master;
using Microsoft.Exchange.WebServices.Data;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Master Object Processor
    /// </summary>
    public partial class CMaster
    {
        #region CUSTOMCHAR
        /// <summary>
        /// Create CustomcharMaster
        /// </summary>
        /// <param name="oCustomCharMasterRequest">Object of CustomCharMasterRequest Contract</param>
        /// <returns>Process Response</returns>
        public ProcessResponse CreateCustomCharMaster(CustomCharMasterRequest oCustomCharMasterRequest)
        {
            // Starts as Fail so that a token rejected by ManageLogin below is reported as Fail;
            // the loop overwrites it with each item's result.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Fail;
            // The baton is a field, so it is replaced here before any helper is built; every
            // object created afterwards in this call receives this instance by reference.
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            // Filled by ExitHandler in the finally block and then attached to the response.
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> asParams = null;
            // Set by ManageLogin through ref and only read when the login check fails.
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCustomCharMasterRequest.Token;
                // ManageLogin checks the token copied from the request; on Fail the method returns
                // early, but the finally block still runs, so the response still carries process
                // details.
                if (objAccessControl.ManageLogin(oProcessResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    // When the failed check involved a new login, the caller receives an empty
                    // token instead of the one it sent.
                    if (bNewLogin)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                    return oProcessResponse;
                }
                CTools objTools = new CTools(ref moBaton);
                // Items are handled one at a time in list order; an empty list skips the loop, so
                // no status is written here and ObjectInfo stays null.
                for (int i = 0; i < oCustomCharMasterRequest.oCustomCharMaster.Count; i++)
                {
                    // Tags the baton messages that follow with this item's PROCESS_ID; an
                    // exception here or in any later step ends the whole loop in the catch, and
                    // items processed before it are not undone by this method.
                    moBaton.Messages.ProcessId = oCustomCharMasterRequest.oCustomCharMaster[i].PROCESS_ID.Value;
                    iRetCode = oMaster.CreateCustomCharMaster(oCustomCharMasterRequest.oCustomCharMaster[i]);
                    // Only successful items are reported back; with three items where the second
                    // fails, ObjectInfo lists the first and third.
                    if (iRetCode == CEnumerator.ReturnCode.Success)
                    {
                        // ObjectInfo is created lazily, so it stays null when no item succeeds.
                        if (oProcessResponse.ObjectInfo == null)
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        // CHAR_ID and PROCESS_ID are taken from the request item, not from the
                        // worker's return value; Convert.ToInt32 can throw for a value that does
                        // not fit an Int32, which lands in the catch.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo
                        { ObjectId = Convert.ToInt32(oCustomCharMasterRequest.oCustomCharMaster[i].CHAR_ID.Value), ProcessId = Convert.ToInt32(oCustomCharMasterRequest.oCustomCharMaster[i].PROCESS_ID.Value) }
                        );
                    }
                    // Status is overwritten on every pass, so after the loop it reflects only the
                    // last item: Success then Fail ends at Fail even though ObjectInfo already
                    // lists the first item.
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the parameter of the M_MASTER message, which is
                // logged on the baton as an Error entry.
                asParams = new List<string>();
                asParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
                    // This method sets Failure only here; every other status it writes comes from
                    // iRetCode.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Every exit path, including the early login return and the catch, passes through
                // here, and diagnostics are closed before the scheduled-process and exit handling.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Called once per request whatever the outcome, including a rejected token.
                oUtility.ManageScheduledProcess(false);
                // ExitHandler receives the list by ref and may replace it, so the response must
                // read oProcessDetails after this call, not before.
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                // Clearing these locals only drops references; the response already holds the
                // process details list, so it is unaffected.
                objAccessControl = null;
                oDiagnostics = null;
                oMaster = null;
                oProcessDetails = null;
            }
            // Reached after the loop or the catch; the early login return has already left through
            // the finally block.
            return oProcessResponse;
        }

        /// <summary>
        /// Update CustomCharMaster
        /// </summary>
        /// <param name="oCustomCharMasterRequest">Object of CustomCharMasterRequest Contract</param>
        /// <returns>Process Response</returns>
        public ProcessResponse UpdateCustomCharMaster(CustomCharMasterRequest oCustomCharMasterRequest)
        {
            // Same Fail default as in CreateCustomCharMaster: it is the status reported when the
            // token check fails.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Fail;
            // A new baton per call, shared by reference with every helper created below.
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> asParams = null;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCustomCharMasterRequest.Token;
                // Same token check as the create path; the token is cleared only for a failed new
                // login, and the finally block still fills ProcessDetails.
                if (objAccessControl.ManageLogin(oProcessResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                    return oProcessResponse;
                }
                CTools objTools = new CTools(ref moBaton);
                // Items are updated in list order; unlike creation, no ObjectInfo is added, so the
                // response carries only the token and process details.
                for (int i = 0; i < oCustomCharMasterRequest.oCustomCharMaster.Count; i++)
                {
                    // Tags baton messages for this item before the worker call.
                    moBaton.Messages.ProcessId = oCustomCharMasterRequest.oCustomCharMaster[i].PROCESS_ID.Value;
                    iRetCode = oMaster.UpdateCustomCharMaster(oCustomCharMasterRequest.oCustomCharMaster[i]);
                    // Overwritten per item, so the last item's result is the reported status; an
                    // empty list leaves it unset in this block.
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                }
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
                    // An exception stops the loop; updates made for earlier items are not rolled
                    // back by this method, and the status becomes Failure.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler may replace the list, which is why the response reads it only on the
                // next line.
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oMaster = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Remove CustomCharMaster
        /// </summary>
        /// <param name="oCustomCharMasterRequest">Object of CustomCharMasterRequest Contract</param>
        /// <returns>Process Response</returns>
        public ProcessResponse RemoveCustomCharMaster(CustomCharMasterRequest oCustomCharMasterRequest)
        {
            // Fail is the status reported if the token check below rejects the request.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Fail;
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> asParams = null;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCustomCharMasterRequest.Token;
                // Removal goes through the same login check as create and update, with the same
                // early return through finally.
                if (objAccessControl.ManageLogin(oProcessResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                    return oProcessResponse;
                }
                CTools objTools = new CTools(ref moBaton);
                // Each item is removed in list order and no ObjectInfo is returned; the final
                // status is that of the last item, so Success, Success, Fail ends as Fail.
                for (int i = 0; i < oCustomCharMasterRequest.oCustomCharMaster.Count; i++)
                {
                    // Messages logged by the worker for this item carry its PROCESS_ID.
                    moBaton.Messages.ProcessId = oCustomCharMasterRequest.oCustomCharMaster[i].PROCESS_ID.Value;
                    iRetCode = oMaster.RemoveCustomCharMaster(oCustomCharMasterRequest.oCustomCharMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                }
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
                    // An exception aborts the remaining removals; this method does not undo the
                    // ones already done.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // Must run before the next line, because ExitHandler may hand back a different
                // list.
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oMaster = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Get CustomCharMaster List
        /// </summary>
        /// <param name="oDataRequest">Object of DataRequest Contract</param>
        /// <returns>Data Response</returns>
        public DataResponse GetCustomCharMasterList(DataRequest oDataRequest)
        {
            // Read methods also start a new baton; no return-code variable is kept because the
            // status is set directly.
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            // The worker is created only after the token check succeeds.
            PelvaNix.CMaster oMaster = null;
            List<string> asParams = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string sWhereClause = string.Empty;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDataResponse.Token = oDataRequest.Token;
                // On a failed check this path returns without setting a process status, unlike the
                // write methods, which set Fail first.
                if (objAccessControl.ManageLogin(oDataResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oMaster = new PelvaNix.CMaster(ref moBaton);
                // The whole read is tagged with the single process id 1.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the worker's result; a null result throws here and
                // goes to the catch, leaving DataList unset.
                oDataResponse.DataList = oMaster.GetCustomCharMasterList(oDataRequest).DataList;
                // Success is written only after the data list has been assigned.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                // The catch logs the message but sets no status, so the baton keeps whatever
                // status it had before the failing step.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler may replace the list, so the response reads it afterwards.
                oTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oProcessDetails = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Get CustomCharMaster Details
        /// </summary>
        /// <param name="oDataRequest">Object of DataRequest Contract</param>
        /// <returns>Data Response</returns>
        public DataResponse GetCustomCharMasterDetails(DataRequest oDataRequest)
        {
            // Same flow as GetCustomCharMasterList, with the request handed to the worker's
            // GetCustomCharMasterDetails instead.
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMaster = null;
            List<string> asParams = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            string sSearchCondition = string.Empty;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDataResponse.Token = oDataRequest.Token;
                // Same token check; on failure the response is returned with no data list and no
                // status set.
                if (objAccessControl.ManageLogin(oDataResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oMaster = new PelvaNix.CMaster(ref moBaton);
                // Tagged with the single process id 1, as in the list read.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the worker's result; a null result throws and is
                // logged by the catch.
                oDataResponse.DataList = oMaster.GetCustomCharMasterDetails(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                // As in the list read, the exception is logged but no status is set.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // Fills oProcessDetails before the response reads it on the next line.
                oTools.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oProcessDetails = null;
            }

            return oDataResponse;
        }
        #endregion

        #region CUSTOMCHARCLASS
        /// <summary>
        /// Create CustomCharClassMaster
        /// </summary>
        /// <param name="oCustomCharClassMasterRequest">Object of CustomcharclassMasterRequest Contract</param>
        /// <returns>Process Response</returns>
        public ProcessResponse CreateCustomCharClassMaster(CustomCharClassMasterRequest oCustomCharClassMasterRequest)
        {
            // Fail is the status reported when the token check below rejects the request.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Fail;
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> asParams = null;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCustomCharClassMasterRequest.Token;
                // Same token check as the CustomChar methods, with the same early return through
                // finally.
                if (objAccessControl.ManageLogin(oProcessResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                    return oProcessResponse;
                }
                CTools objTools = new CTools(ref moBaton);
                // Class items are created in list order; an empty list leaves ObjectInfo null and
                // writes no status here.
                for (int i = 0; i < oCustomCharClassMasterRequest.oCustomCharClassMaster.Count; i++)
                {
                    // Tags baton messages for this item before the worker call.
                    moBaton.Messages.ProcessId = oCustomCharClassMasterRequest.oCustomCharClassMaster[i].PROCESS_ID.Value;
                    iRetCode = oMaster.CreateCustomCharClassMaster(oCustomCharClassMasterRequest.oCustomCharClassMaster[i]);
                    // Only successful creations are reported; with items A and B where B fails,
                    // ObjectInfo holds A alone.
                    if (iRetCode == CEnumerator.ReturnCode.Success)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        // The object id here is CLASS_ID rather than CHAR_ID, paired with the
                        // item's PROCESS_ID; a value that does not fit an Int32 throws into the
                        // catch.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo
                        { ObjectId = Convert.ToInt32(oCustomCharClassMasterRequest.oCustomCharClassMaster[i].CLASS_ID.Value), ProcessId = Convert.ToInt32(oCustomCharClassMasterRequest.oCustomCharClassMaster[i].PROCESS_ID.Value) }
                        );
                    }
                    // Overwritten per item, so the final status is the last item's result, even
                    // when earlier items succeeded.
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                }
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
                    // An exception ends the loop; earlier creations remain in ObjectInfo and the
                    // status becomes Failure.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler may replace the list, so the response reads it only afterwards.
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oMaster = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Update CustomCharClassMaster
        /// </summary>
        /// <param name="oCustomCharClassMasterRequest">Object of CustomcharclassMasterRequest Contract</param>
        /// <returns>Process Response</returns>
        public ProcessResponse UpdateCustomCharClassMaster(CustomCharClassMasterRequest oCustomCharClassMasterRequest)
        {
            // Fail is reported if the token check rejects the request.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Fail;
            moBaton = new CBaton();
            CAccessControl objAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> asParams = null;
            Boolean bNewLogin = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCustomCharClassMasterRequest.Token;
                // Same login check and early return as the other write methods.
                if (objAccessControl.ManageLogin(oProcessResponse.Token, ref bNewLogin, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, false) == CEnumerator.ReturnCode.Fail)
                {
                    if (bNewLogin)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                    return oProcessResponse;
                }
                CTools objTools = new CTools(ref moBaton);
                // Class items are updated in list order with no ObjectInfo returned.
                for (int i = 0; i < oCustomCharClassMasterRequest.oCustomCharClassMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = oCustomCharClassMasterRequest.oCustomCharClassMaster[i].PROCESS_ID.Value;
                    // Each class item is handed to the worker with the shared baton already tagged
                    // by its PROCESS_ID.
                    iRetCode = oMaster.UpdateCustomCharClassMaster(oCustomCharClassMasterRequest.oCustomCharClassMaster[i]);
                    // The reported status is the last item's result; an empty list leaves it unset
                    // here.
                    moBaton.Messages.ProcessStatus = (int)iRetCode;
                }
            }
            catch (Exception oException)
            {
                asParams = new List<string>();
                asParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, (int)CEnumerator.Master.M_MASTER, asParams, (int)CEnumerator.LogType.Error), "",
                    -1, -1, "", (int)CEnumerator.LogType.Error);
                    // An exception stops the remaining updates and sets Failure; earlier updates
                    // are not undone by this method.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Done);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // Must precede the next line, because ExitHandler may hand back a different list.
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                objAccessControl = null;
                oDiagnostics = null;
                oMaster = null;
                oProcessDetails = null;
            }
            // Returned after the loop or the catch, carrying the request's token and the process
            // details gathered in finally.
            return oProcessResponse;
        }
        #endregion
        }
}
