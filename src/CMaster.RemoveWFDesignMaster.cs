/*
 * Deletes a workflow design master record after validating it. RemoveWFDesignMaster rejects a null
 * argument and calls ValidateRemoveWFDesignMaster. It then builds three delete statements keyed on
 * the workflow ID, runs them through one ExecuteSQL call and logs the removal on success. The
 * validator checks input annotations, Modify permission on the workflow designer, a usable ID,
 * that the design exists, that no other user holds its lock and that no team members reference it.
 * Both methods report problems by appending messages to the shared moBaton, return FAILURE, and
 * trace entry and exit through CDiagnostics in finally blocks.
 */
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

using System;
using System.Data;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Cryptography;
using System.Security;
using System.ComponentModel.DataAnnotations;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Web.Services;
using Microsoft.Exchange.WebServices.Data;

using Wrench_DataContract;
using Wrench_DataContract.Master;
namespace PelvaNix
{
    /// <summary>
    /// Business logic layer.
    /// </summary>
    public partial class CMaster
    {
        /// <summary>
        /// Returns SUCCESS only when validation passes and the delete batch returns SUCCESS; every
        /// other path, including a caught exception, leaves RetVal at FAILURE with messages on
        /// moBaton.
        /// </summary>
        public CEnumerator.ReturnCode RemoveWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAILURE;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<String> oMessageParm = null;
            List<string> oParams = null;
            List<String> oUserDefinedParms = null;
            // Holds -1 until the ID is read from the validated argument.
            Int32 iWFID = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                if (oWorkFlowDesignMaster == null)
                {
                    // Checked here so the validator is never reached with a null argument.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.OBJECT_IS_NULL));
                    return RetVal;
                }
                // The validator adds its own messages, so none are added here on failure.
                if (ValidateRemoveWFDesignMaster(oWorkFlowDesignMaster) == CEnumerator.ReturnCode.FAILURE)
                {
                    return RetVal;
                }
                // Validation has already rejected a null WF_ID, so .Value does not throw here.
                iWFID = oWorkFlowDesignMaster.wfMasterInfo.WF_ID.Value;
                oParams = new List<string>();
                oUserDefinedParms = new List<string>();
                // This single-element list, holding the ID as text, fills all three SQL templates.
                oUserDefinedParms.Add(iWFID.ToString());

                // Statements are queued as states, then owners, then the master row, so the master
                // row is deleted last.
                oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (Int32)CConstants.SQL.DELETE_WORKFLOW_STATES_MASTER, oUserDefinedParms));
                oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (Int32)CConstants.SQL.DELETE_WORKFLOW_OWNERS, oUserDefinedParms));
                oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (Int32)CConstants.SQL.DELETE_WORKFLOW_MASTER, oUserDefinedParms));

                if(oParams.Count > 0)
                {
                    // All three statements go to one ExecuteSQL call, and its return code decides
                    // the outcome.
                    RetVal = oDBManager.ExecuteSQL(oParams);
                }
                if (RetVal == CEnumerator.ReturnCode.SUCCESS)
                {
                    oWorkFlowDesignMaster.wfMasterInfo.WF_ID = iWFID;
                    // The log text takes WF_NAME from the caller's object, not from the database
                    // row.
                    LogOperation(CEnumerator.Masters.Operations.WorkFlowDesign, (Int32)CConstants.OPERATIONS.WFDESIGNS_DELETED, iWFID, "Workflow Design " + oWorkFlowDesignMaster.wfMasterInfo.WF_NAME + " has been removed");
                    RetVal = CEnumerator.ReturnCode.SUCCESS;                    
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of SYSTEM_ERROR, and RetVal stays
                // FAILURE.
                oMessageParm = new List<string>();
                oMessageParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.SYSTEM_ERROR, oMessageParm));
            }
            finally
            {
                // Runs on every exit, including the early returns, so each IN trace is paired with
                // an OUT.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oDBManager = null;
                oMessageParm = null;
                oParams = null;
                oUserDefinedParms = null;
            }
            return RetVal;
        }
        /// <summary>
        /// Returns SUCCESS only if every check passes. The input, security, ID and existence checks
        /// return at the first failure. The lock and team-member checks both run, and each can add
        /// a message, so the caller sees both problems at once.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet moDataSet = new DataSet();
            DataSet moDataSetForTeamMbrs = new DataSet();
            DataSet moDataSetForChildMbrs = new DataSet();
            List<String> oMessages = null;
            List<string> oParams = null;
            List<CMessage> oValidationMessageList = new List<CMessage>();
            Boolean bIsValid = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                // Annotation-based validation; its messages are copied to moBaton only when some
                // were produced.
                if (!oTools.ValidateInputData<WorkFlowDesignMaster>(oWorkFlowDesignMaster, ref oValidationMessageList))
                {
                    if (oValidationMessageList != null && oValidationMessageList.Count > 0)
                    {
                        moBaton.Messages.AddRange(oValidationMessageList);
                    }
                    return RetVal;
                }

                CSecurity oSec = new CSecurity(ref moBaton);
                // Passes -1 as the object ID and checks Modify rights for the current login name;
                // any result other than GRANTED ends validation.
                if (oSec.CheckSecurity<CEnumerator.Workflow.Security>(CEnumerator.Objects.WorkflowDesigner, -1, CEnumerator.Workflow.Security.Modify, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return RetVal;
                }

                // An ID below the BACK_END_MODULE_CODE constant is handled like a missing ID and
                // reported as OBJECT_IS_NULL.
                if (oWorkFlowDesignMaster == null || oWorkFlowDesignMaster.wfMasterInfo == null
                    || (oWorkFlowDesignMaster.wfMasterInfo.WF_ID == null || oWorkFlowDesignMaster.wfMasterInfo.WF_ID < (Int32)CConstants.SYSTEM_OBJECTS.BACK_END_MODULE_CODE))
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.OBJECT_IS_NULL));
                    return RetVal;
                }

                oParams = new List<string>();
                oParams.Add(oWorkFlowDesignMaster.wfMasterInfo.WF_ID.Value.ToString());
                // Fetches the design's base row by ID; a null set, no tables or no rows means the
                // design does not exist.
                moDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (Int32)CConstants.SQL.GET_WORKFLOW_DESIGN_BASE_ITEMS_FOR_DELETION, oParams));
                if (moDataSet == null || moDataSet.Tables.Count == 0 || moDataSet.Tables[0].Rows.Count == 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.OBJECT_NOT_FOUND));
                    return RetVal;
                }
                // Blocks deletion only when LOCKED_BY holds a non-empty name that differs from the
                // current login; a lock held by the caller, a null or an empty value passes. For
                // example, a lock held by user A fails for caller B but passes for A.
                if (moDataSet.Tables[0].Rows[0]["LOCKED_BY"] != DBNull.Value &&
                    moDataSet.Tables[0].Rows[0]["LOCKED_BY"].ToString().Length > 0
                    && !moDataSet.Tables[0].Rows[0]["LOCKED_BY"].ToString().Equals(moBaton.msLoginName))
                {
                    bIsValid = false;
                    oMessages = new List<String>();
                    // LOCKED_BY and LOCKED_ON fill the OBJECT_LOCKED message in that order.
                    oMessages.Add(moDataSet.Tables[0].Rows[0]["LOCKED_BY"].ToString());
                    oMessages.Add(moDataSet.Tables[0].Rows[0]["LOCKED_ON"].ToString());
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.OBJECT_LOCKED, oMessages));
                }                
                moDataSetForTeamMbrs = new DataSet();
                // Builds an INT equality filter on WF_ID for counting rows in WF_TEAM_MST.
                CSQLManager.MakeParm(ref moDataSetForTeamMbrs, "WF_ID", CEnumerator.DBManager.DataTypes.INT, oWorkFlowDesignMaster.wfMasterInfo.WF_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Any team row that references the workflow blocks deletion.
                if (oDBManager.GetRowCount("WF_TEAM_MST", "WF_ID", moDataSetForTeamMbrs) > 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.WF_IS_ASSOCIATED_WITH_TEAM_MBRS));
                }

                // bIsValid is false here if the lock check, the team check or both failed.
                if (bIsValid)
                {
                    RetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oEx)
            {
                oMessages = new List<String>();
                oMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, (Int32)CConstants.MESSAGES.SYSTEM_ERROR, oMessages));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oMessages = null;
                oParams = null;
                moDataSet = null;
                moDataSetForTeamMbrs = null;
                moDataSetForChildMbrs = null;
            }
            return RetVal;
        }
    }
}
