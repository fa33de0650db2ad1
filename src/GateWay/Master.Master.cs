/*
 * Exposes master-data and cost-code operations at the gateway level: each public method checks the
 * caller's token, hands the request to the business-layer PelvaNix.CMaster, and copies the result
 * into a response contract. Every method first replaces the shared moBaton field with a fresh
 * baton. It then builds its diagnostics, access-control, tools and business objects around that
 * same baton, so the messages and process status they record collect in one place. The order of
 * steps is fixed: diagnostics Start, ManageLogin, stamp the baton's ProcessId, then the business
 * call. A caught exception becomes a baton message rather than being rethrown. Each finally block
 * closes diagnostics and runs ExitHandler to turn the baton's content into the response's
 * ProcessDetails, so refused and failed calls also return details.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
        /// Per-call state: reassigned at the top of each public method, and every helper built in
        /// that call receives this baton, which is how their messages and status reach ExitHandler
        /// together.
        /// </summary>
        private Wrench_Shared.CBaton moBaton;

        /// <summary>
        /// Turns the request's nested lists into a DataSet and runs a single write through
        /// ManageSingleProcess with the request's MasterId and Operation; once that call returns,
        /// the response object is the one the business layer built.
        /// </summary>
        public MasterDataResponse ManageMaster(MasterDataRequest masterDataRequest)
        {
            // Must come first, because every object constructed below is handed this baton.
            moBaton = new CBaton();
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            MasterDataResponse response = new MasterDataResponse();
            DataSet CallSPInput = new DataSet();
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            CTools moWrenchTools = new CTools(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            // Index of the DataTable being filled; it matches the table just added because tables
            // are only added inside the loop below.
            int iTableVariableCount = 0;
            // Row index within the current table, reset to 0 for each new table.
            int iRowCount = 0;
            bool isNullToken = false;
            List<string> lstReplacements = new List<string>();
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The token is echoed back so the client keeps it; a refused login with
                // isNullToken set blanks it instead.
                string sToken = masterDataRequest.Token;
                response.Token = sToken;
                // ManageLogin reports a null token through the ref flag, separately from the
                // failure code it returns.
                int iLoginFlag = (int)moAccessControl.ManageLogin(sToken, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        response.Token = string.Empty;
                    }
                    // Returning inside try still runs finally, and because response is an object,
                    // the ProcessDetails set there still reach the caller.
                    return response;
                }
                // Set after the login check and before the business call; the cost-code methods
                // instead take the id from each item's PROCESS_ID.
                moBaton.Messages.ProcessId = 1;
                int iMasterId = masterDataRequest.MasterId;
                int iOperation = masterDataRequest.Operation;
                // Each outer item becomes one DataTable and each inner dictionary one row keyed by
                // column name. For example, [[{A:1},{A:2,B:3}],[{C:4}]] gives table 0 with columns
                // A and B and two rows, where row 0's B is DBNull. It also gives table 1 with
                // column C and one row.
                foreach (List<Dictionary<string, object>> biglst in masterDataRequest.InputMasterData)
                {

                    // Tables are added without a name, so only the first is renamed below and the
                    // rest keep their default names.
                    CallSPInput.Tables.Add();
                    iRowCount = 0;
                    foreach (Dictionary<string, object> lst in biglst)
                    {

                        // An empty dictionary still adds a row with every cell DBNull, so each
                        // table has exactly one row per dictionary.
                        CallSPInput.Tables[iTableVariableCount].Rows.Add();
                        foreach (KeyValuePair<string, object> kvp in lst)
                        {
                            // A column is created the first time its key appears, and rows added
                            // earlier to the same table get DBNull in it. Every column is typed
                            // string, whatever the type of the incoming values.
                            if (!CallSPInput.Tables[iTableVariableCount].Columns.Contains(kvp.Key.ToString()))
                            {
                                CallSPInput.Tables[iTableVariableCount].Columns.Add(kvp.Key.ToString(), typeof(string));
                            }
                            // iRowCount addresses the row just added, since rows are added only in
                            // this loop.
                            CallSPInput.Tables[iTableVariableCount].Rows[iRowCount][kvp.Key.ToString()] = kvp.Value;
                        }
                        iRowCount++;
                    }
                    iTableVariableCount++;
                }
                // With an empty InputMasterData the DataSet has no tables, and it is passed on
                // without an INPUT_MAIN table.
                if (CallSPInput.Tables.Count > 0)
                {
                    // Only the first inner list is named INPUT_MAIN, so the order of the outer
                    // list decides which table is the main input.
                    CallSPInput.Tables[0].TableName = "INPUT_MAIN";
                }
                // The DataSet goes by ref, and the returned object replaces response;
                // ProcessDetails are attached to that returned object in finally.
                response = moBizMaster.ManageSingleProcess(ref CallSPInput, iMasterId, iOperation);
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // The exception text is the only replacement value for message 1 of the Master
                // module, tagged with 7 and the request's MasterId. It is recorded on the baton
                // rather than rethrown, so the caller gets an ordinary response.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstReplacements), "", 7, masterDataRequest.MasterId);
            }
            finally

            {
                // Closes the diagnostics opened at Start on every exit path, including the early
                // return after a refused login.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                List<string> lstStringsReplacements = new List<string>();
                // As its twins: the login refusal and a caught failure reach the response too (the list and tools were declared for it).
                moWrenchTools.ExitHandler(null, ref oProcessDetailList);
                // Unlike the other methods here, this finally block does not call
                // ManageScheduledProcess before ExitHandler.
                response.ProcessDetails = oProcessDetailList;
                moAccessControl = null;
                CallSPInput = null;
                moBizMaster = null;
                lstReplacements = null;
            }
            return response;
        }
        /// <summary>
        /// Checks the token, then returns only the DataList of the business layer's GetMasterData
        /// result; the Token and ProcessDetails come from this method instead.
        /// </summary>
        public DataResponse GetMasterData(GetMasterDataRequest getMasterDataRequest)
        {
            moBaton = new CBaton();
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools moWrenchTools = new CTools(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            bool isNullToken = false;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            DataResponse dataResponse = new DataResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The token is echoed into the response before the login check, so it survives
                // unless ManageLogin flags it as null.
                dataResponse.Token = getMasterDataRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(dataResponse.Token, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    // Finally still runs after this return, so a refused call also gets
                    // ProcessDetails.
                    return dataResponse;
                }


                moBaton.Messages.ProcessId = 1;
                // Any other member of the business result is dropped here.
                dataResponse.DataList = moBizMaster.GetMasterData(getMasterDataRequest).DataList;
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // Same message 1 of the Master module as ManageMaster, tagged with 7 and the
                // request's MasterId.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstReplacements), "", 7, getMasterDataRequest.MasterId);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // A separate tools object built on the same baton does the exit handling.
                CTools moTools = new CTools(ref moBaton);
                List<string> lstStringsReplacements = new List<string>();
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs on every exit path before ExitHandler, so anything it records on the baton
                // is included in ProcessDetails.
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                dataResponse.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moAccessControl = null;
                // Clearing the local variable after the copy leaves dataResponse.ProcessDetails
                // intact, because only the variable's reference is removed.
                oProcessDetailList = null;
                moBizMaster = null;
                lstReplacements = null;

            }
            return dataResponse;
        }

        /// <summary>
        /// Same flow as GetMasterData, but delegates to the business GetMasterList and keeps only
        /// its DataList.
        /// </summary>
        public DataResponse GetMasterList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools moWrenchTools = new CTools(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            bool isNullToken = false;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            DataResponse dataResponse = new DataResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                dataResponse.Token = oDataRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(dataResponse.Token, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    return dataResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business result; tokens and details are set by
                // this method.
                dataResponse.DataList = moBizMaster.GetMasterList(oDataRequest).DataList;
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // Unlike the by-master methods, errors here are tagged with -1, -1, because this
                // request has no single master id to attach.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstReplacements), "", -1, -1);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                List<string> lstStringsReplacements = new List<string>();
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                dataResponse.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moAccessControl = null;
                oProcessDetailList = null;
                moBizMaster = null;
                lstReplacements = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Same flow as GetMasterList, delegating to the business GetMasterDetails and keeping only
        /// its DataList.
        /// </summary>
        public DataResponse GetMasterDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools moWrenchTools = new CTools(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            bool isNullToken = false;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            DataResponse dataResponse = new DataResponse();

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                dataResponse.Token = oDataRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(dataResponse.Token, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    return dataResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the business result.
                dataResponse.DataList = moBizMaster.GetMasterDetails(oDataRequest).DataList;
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // Errors here are tagged -1, -1, as in GetMasterList.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstReplacements), "", -1, -1);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                List<string> lstStringsReplacements = new List<string>();
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                dataResponse.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moAccessControl = null;
                oProcessDetailList = null;
                moBizMaster = null;
                lstReplacements = null;
            }
            return dataResponse;
        }
        /// <summary>
        /// Takes the token as a separate argument rather than from the request. On business success
        /// it maps the MASTER_HEADER and MASTER_DTL tables of the filled DataSet into typed lists.
        /// </summary>
        public GetMasterConfigDataResponse GetMasterConfigData(string sToken, GetMasterConfigDataRequest getMasterDetailsRequest)
        {
            moBaton = new CBaton();
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CTools moWrenchTools = new CTools(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            GetMasterConfigDataResponse response = new GetMasterConfigDataResponse();
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            // Both ids stay -1 until they are read from the request after a successful login.
            int iHeaderOrDetails = -1;
            int iMasterId = -1;
            DataSet moMasterDataSet = null;
            bool IsNullToken = false;
            // Stamped on the baton before the business call, like the fixed 1 used by the other
            // read methods.
            int iProcessId = 1;
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                response.Token = sToken;
                int iLoginFlag = (int)moAccessControl.ManageLogin(sToken, ref IsNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (IsNullToken)
                    {
                        response.Token = string.Empty;
                    }
                    return response;
                }
                iMasterId = getMasterDetailsRequest.MasterId;
                iHeaderOrDetails = getMasterDetailsRequest.HeaderOrDetails;

                // Created empty and filled by the business call through the ref argument.
                moMasterDataSet = new DataSet();

                moBaton.Messages.ProcessId = iProcessId;
                // Mapping happens only when the business call returns Success; any other code
                // takes the failure branch.
                if (moBizMaster.GetMasterConfigData(iHeaderOrDetails, iMasterId, ref moMasterDataSet) == CEnumerator.ReturnCode.Success)
                {
                    PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                    // Details start as an empty list, so a successful call always returns a
                    // non-null masterDetails. masterHeader stays null when MASTER_HEADER is
                    // missing or has no rows.
                    response.masterDetails = new List<MasterDetails>();
                    // The Contains check is needed because the name indexer returns null for an
                    // absent table. The row check stops an empty table from replacing the list
                    // with an empty mapping.
                    if (moMasterDataSet.Tables.Contains("MASTER_HEADER") && moMasterDataSet.Tables["MASTER_HEADER"].Rows.Count > 0)
                    {
                        response.masterHeader = new List<MasterHeader>();
                        // DataSetMapper builds one MasterHeader per row of the table.
                        response.masterHeader = new DataSetMapper().GetObjectFromTable<MasterHeader>(moMasterDataSet.Tables["MASTER_HEADER"]);
                    }
                    if (moMasterDataSet.Tables.Contains("MASTER_DTL") && moMasterDataSet.Tables["MASTER_DTL"].Rows.Count > 0)
                    {
                        response.masterDetails = new List<MasterDetails>();
                        response.masterDetails = new DataSetMapper().GetObjectFromTable<MasterDetails>(moMasterDataSet.Tables["MASTER_DTL"]);
                    }
                    // Status is recorded on the baton on both branches, so ExitHandler sees the
                    // outcome of the business call.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
                }
                else
                {
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                    // Returns with masterHeader null and masterDetails null; finally still
                    // attaches ProcessDetails.
                    return response;
                }
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // Same Master-module message 1 with 7 and the request's MasterId as the other
                // by-master methods.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, lstReplacements), "", 7, getMasterDetailsRequest.MasterId);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                // Here the tools object created at the top does the exit handling, after
                // ManageScheduledProcess.
                moWrenchTools.ExitHandler(null, ref oProcessDetailList);
                response.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moWrenchTools = null;
                oProcessDetailList = null;
                moAccessControl = null;
                lstReplacements = null;
                moBizMaster = null;
            }
            return response;
        }

        /// <summary>
        /// Checks the token, then returns the DataList of the business GetCostCodeDetails. Errors
        /// use message 1 of the MasterService module rather than the Master module.
        /// </summary>
        public DataResponse GetCostCodeDetails(DataRequest oGetCostCodeDetails)
        {
            moBaton = new CBaton();
            bool IsNullToken = false;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse dataResponse = new DataResponse();
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            string sStackDetails = string.Empty;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dataResponse.Token = oGetCostCodeDetails.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(dataResponse.Token, ref IsNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (IsNullToken)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    return dataResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the business result.
                dataResponse.DataList = moBizMaster.GetCostCodeDetails(oGetCostCodeDetails).DataList;
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                // Tagged -1, -1, as for the list reads.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterService, 1, lstReplacements), "", -1, -1);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                dataResponse.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moAccessControl = null;
                oProcessDetailList = null;
                moBizMaster = null;
            }
            return dataResponse;
        }

        /// <summary>
        /// Same flow as GetCostCodeDetails, delegating to the business GetCostCodeList.
        /// </summary>
        public DataResponse GetCostCodeList(DataRequest getCostCodeListRequest)
        {
            moBaton = new CBaton();
            bool IsNullToken = false;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse dataResponse = new DataResponse();
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<string> lstReplacements = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dataResponse.Token = getCostCodeListRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(dataResponse.Token, ref IsNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (IsNullToken)
                    {
                        dataResponse.Token = string.Empty;
                    }
                    return dataResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the business result.
                dataResponse.DataList = moBizMaster.GetCostCodeList(getCostCodeListRequest).DataList;
            }
            catch (Exception moException)
            {
                lstReplacements = new List<string>();
                lstReplacements.Add(moException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterService, 1, lstReplacements), "", -1, -1);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                dataResponse.ProcessDetails = oProcessDetailList;
                oCDiagnostics = null;
                moAccessControl = null;
                oProcessDetailList = null;
                moBizMaster = null;
            }
            return dataResponse;
        }
        /// <summary>
        /// Creates each cost code in the request in turn and collects an ObjectInfo for every
        /// successful one. The overall ProcessStatus is whatever the last item returned.
        /// </summary>
        public ProcessResponse CreateCostCode(CostCodeMasterRequest oCostCodeRequest)
        {
            moBaton = new CBaton();
            bool isNullToken = false;
            string sStackDetails = string.Empty;
            string sSourceTable = string.Empty;
            string sHeader = string.Empty;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            // Starts as Failure, so a refused login reports Failure as the process status.
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.Failure;
            List<OutputCreateCostCode> lstPCObjids = new List<OutputCreateCostCode>();
            List<string> lstStringReplacements = new List<string>();
            int iIndex = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCostCodeRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(oProcessResponse.Token, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // Unlike the read methods, a refused login here records an explicit Failure
                    // status on the baton before returning.
                    moBaton.Messages.ProcessStatus = (int)enumReturnCode;
                    return oProcessResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                // Example: three items returning Success, Failure, Success leave two ObjectInfo
                // entries and a ProcessStatus of Success. An empty list runs no pass, so
                // ObjectInfo stays null and no status is set inside the loop.
                for (iIndex = 0; iIndex < oCostCodeRequest.costCodeMasters.Count; iIndex++)
                {
                    // PROCESS_ID is nullable, and .Value throws InvalidOperationException on a
                    // null id. That ends the loop in the catch, with earlier items already
                    // processed and later ones skipped.
                    moBaton.Messages.ProcessId = oCostCodeRequest.costCodeMasters[iIndex].PROCESS_ID.Value;
                    enumReturnCode = moBizMaster.CreateCostCode(oCostCodeRequest.costCodeMasters[iIndex]);
                    if (enumReturnCode == CEnumerator.ReturnCode.Success)
                    {
                        // Created lazily, so ObjectInfo is null when no item succeeds.
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // The ids are read from the item after CreateCostCode returns, pairing
                        // each created cost code with its process id.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo() { ObjectId = System.Convert.ToInt32(oCostCodeRequest.costCodeMasters[iIndex].COST_CODE_ID), ProcessId = System.Convert.ToInt32(oCostCodeRequest.costCodeMasters[iIndex].PROCESS_ID) });
                    }
                    // Overwritten on each pass, so only the last item's result survives.
                    moBaton.Messages.ProcessStatus = (int)enumReturnCode;
                }
            }
            catch (Exception ex)
            {
                // The raw exception message goes onto the baton, unlike the read methods'
                // formatted module message, and the status is forced to Failure.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                oProcessResponse.ProcessDetails = oProcessDetailList;
                moAccessControl = null;
                oCDiagnostics = null;
                moBizMaster = null;
                oProcessDetailList = null;
            }
            return oProcessResponse;
        }
            /// <summary>
            /// Runs the same per-item loop as CreateCostCode with the business UpdateCostCode, but
            /// returns no ObjectInfo.
            /// </summary>
            public ProcessResponse UpdateCostCode(CostCodeMasterRequest oCostCodeRequest)
        {
            moBaton = new CBaton();
            bool isNullToken = false;
            string sStackDetails = string.Empty;
            string sSourceTable = string.Empty;
            string sHeader = string.Empty;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster moBizMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> lstStringReplacements = new List<string>();
            int iIndex = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oCostCodeRequest.Token;
                int iLoginFlag = (int)moAccessControl.ManageLogin(oProcessResponse.Token, ref isNullToken);

                if (iLoginFlag == (int)CEnumerator.ReturnCode.Failure)
                {
                    if (isNullToken)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // A refused login records the initial Failure status, as in CreateCostCode.
                    moBaton.Messages.ProcessStatus = (int)enumReturnCode;
                    return oProcessResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                for (iIndex = 0; iIndex < oCostCodeRequest.costCodeMasters.Count; iIndex++)
                {
                    // A null PROCESS_ID throws here and ends the loop in the catch, with earlier
                    // items already updated.
                    moBaton.Messages.ProcessId = oCostCodeRequest.costCodeMasters[iIndex].PROCESS_ID.Value;
                    enumReturnCode = moBizMaster.UpdateCostCode(oCostCodeRequest.costCodeMasters[iIndex]);
                    // The last item's result wins; an earlier failure is not visible in the final
                    // status.
                    moBaton.Messages.ProcessStatus = (int)enumReturnCode;
                }
            }
            catch (Exception ex)
            {
                // The raw exception message is recorded, and the status is forced to Failure.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools moTools = new CTools(ref moBaton);
                PelvaNix.CUtility moBizUtility = new PelvaNix.CUtility(ref moBaton);
                moBizUtility.ManageScheduledProcess(false);
                moTools.ExitHandler(null, ref oProcessDetailList);
                oProcessResponse.ProcessDetails = oProcessDetailList;
                moAccessControl = null;
                oCDiagnostics = null;
                moBizMaster = null;
                oProcessDetailList = null;
            }
            return oProcessResponse;
        }
    }
}
