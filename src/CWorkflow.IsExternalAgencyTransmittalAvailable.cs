/*
 * Stage and transmittal lookups that the CWorkflow partial class uses to decide what a workflow
 * run or team stage may do next. Every method brackets its work with a CDiagnostics Start/End pair
 * on the shared moBaton and drops its locals in a finally block. Queries take their parameters in
 * one of two ways: a positional string list passed to CSQLManager.GetSQL and CDBManager.GetData,
 * or criteria built with CSQLManager.MakeParm and passed to CDBManager.GetFieldValue. Only the
 * first row of the first result table is read. The two property-table fetchers report problems
 * into moBaton.Messages and return a ReturnCode, while the single-property readers that call them,
 * like the other checks, raise NucleusException instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static Wrench_Shared.CEnumerator.Letter;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using System.Data;
using PelvaNix;
using System.Web.Routing;
using static Wrench_Shared.CEnumerator.Workflow;
using static Wrench_Shared.CEnumerator.Transmittal;
using static Wrench_Shared.CEnumerator.Letter.Design;
using static Wrench_Shared.CEnumerator.Output;
using static Wrench_Shared.CEnumerator.Adjustment;
using static Wrench_Shared.CEnumerator.Commenting;
using static Wrench_Shared.CEnumerator.Field;
using static Wrench_Shared.CEnumerator.Adjustment.Design;
using SQL = Wrench_DataContract.Utilities.SQL;
using Objects = Wrench_Shared.CEnumerator.Workflow.Objects;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region "private"
        /// <summary>
        /// Looks up the current STAGE_ID for one run and routing pair in WF_RUN_STAGE_STATUS. This
        /// method has no catch, so every failure reaches the caller as a NucleusException. Ids that
        /// are not positive are rejected first, an unsuccessful lookup means the run details were
        /// not found, and a stage id below 1 means the stage details were not found. A successful
        /// call therefore always returns a positive id, never the -1 start value.
        /// </summary>
        private int GetStageId(int iRunId, int iRoutingId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = new CDBManager(ref moBaton);
            DataSet odsRunDetails = null;
            int iCurrentStg = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iRunId > 0 && iRoutingId > 0)
                {
                    // Both criteria use equality and go through the same odsRunDetails reference,
                    // so the lookup must match RUN_ID and ROUTING_ID together.
                    CSQLManager.MakeParm(ref odsRunDetails, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref odsRunDetails, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // The return code is checked before iCurrentStg. A lookup that fails is
                    // reported as missing run details, while a lookup that succeeds but yields 0
                    // or a negative value is reported as missing stage details.
                    if (oDbMgr.GetFieldValue("WF_RUN_STAGE_STATUS", "STAGE_ID", ref iCurrentStg, odsRunDetails) == CEnumerator.ReturnCode.RTN_SUCCESS)
                    {
                        if (iCurrentStg < 1)
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.STAGE_DETAILS_NOT_FOUND));
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND));
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));
            }
            finally
            {
                // The End trace runs on the normal return and on each of the three throws, so
                // Start and End always stay paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                odsRunDetails = null;
                oDbMgr = null;
                oDiag = null;
            }
            return iCurrentStg;
        }

        /// <summary>
        /// Reports whether every external agency transmittal row linked to a tracking or
        /// transmittal object has been filled in. The result is true only when the availability
        /// query returns at least one row and no row is incomplete. Any other object type runs no
        /// query and yields false. An object id of 0 or less throws, and because there is no catch,
        /// database errors also propagate.
        /// </summary>
        public Boolean IsExternalAgencyTransmittalAvailable(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            Boolean bAvailable = false;
            DataSet odsExtAgencyTransmittal = null;
            List<string> oParam = null;
            List<SQL> oSQL = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iObjectId > 0)
                {
                    // The availability query takes a single positional parameter, the object id.
                    // Both object types use the same list and differ only in which SQL text they
                    // fetch.
                    oParam = new List<string>();
                    oParam.Add(iObjectId.ToString());
                    oDbMgr = new CDBManager(ref moBaton);
                    // Only TRACKING and TRANSMITTAL are dispatched. For any other value
                    // odsExtAgencyTransmittal stays null, the guard below fails and the method
                    // returns false without touching the database.
                    if (eObjectType == CEnumerator.Objects.TRACKING)
                    {
                        oSQL = new List<SQL>();
                        oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSMITTAL, Transmittal.TRANSMITTAL_SQL.GET_TRACKING_EXT_AGENCY_TRN_AVAILABILITY), Parameter = oParam });
                        odsExtAgencyTransmittal = oDbMgr.GetData(oSQL);
                    }
                    else if (eObjectType == CEnumerator.Objects.TRANSMITTAL)
                    {
                        oSQL = new List<SQL>();
                        oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSMITTAL, Transmittal.TRANSMITTAL_SQL.GET_TRANSMITTAL_EXT_AGENCY_TRN_AVAILABILITY), Parameter = oParam });
                        odsExtAgencyTransmittal = oDbMgr.GetData(oSQL);
                    }
                    // An empty result is treated as not available rather than vacuously complete.
                    // With zero rows the Select filter below would find nothing and return true,
                    // so this guard is what keeps the answer false.
                    if (odsExtAgencyTransmittal != null && odsExtAgencyTransmittal.Tables.Count > 0 && odsExtAgencyTransmittal.Tables[0].Rows.Count > 0)
                    {
                        // A row counts as incomplete when its number is NULL or empty, or when its
                        // receipt date is NULL. For example, with three rows where one has a NULL
                        // EXT_AGENCY_TRN_RCPT_DATE, Select returns one row, the length is not 0,
                        // and the result is false. An empty receipt date is not tested, only NULL.
                        bAvailable = (odsExtAgencyTransmittal.Tables[0].Select("EXT_AGENCY_TRN_NO IS NULL OR EXT_AGENCY_TRN_RCPT_DATE IS NULL OR EXT_AGENCY_TRN_NO='' ").Length == 0);
                    }
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                odsExtAgencyTransmittal = null;
                oDbMgr = null;
                oParam = null;
                oSQL = null;
            }
            return bAvailable;
        }

        /// <summary>
        /// Reports whether the object needs an external agency transmittal at all, using the
        /// requirement queries instead of the availability ones. The dispatch, the validation of
        /// the id and the propagation of exceptions follow IsExternalAgencyTransmittalAvailable.
        /// </summary>
        public Boolean ExternalAgencyTransmittalRequired(int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            Boolean bRequired = false;
            DataSet odsExtAgencyTransmittal = null;
            List<string> oParam = null;
            List<SQL> oSQL = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iObjectId > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iObjectId.ToString());
                    oDbMgr = new CDBManager(ref moBaton);
                    if (eObjectType == CEnumerator.Objects.TRACKING)
                    {
                        oSQL = new List<SQL>();
                        oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSMITTAL, Transmittal.TRANSMITTAL_SQL.GET_TRACKING_EXT_AGENCY_TRN_REQUIREMENT), Parameter = oParam });
                        odsExtAgencyTransmittal = oDbMgr.GetData(oSQL);
                    }
                    else if (eObjectType == CEnumerator.Objects.TRANSMITTAL)
                    {
                        oSQL = new List<SQL>();
                        oSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSMITTAL, Transmittal.TRANSMITTAL_SQL.GET_TRANSMITTAL_EXT_AGENCY_TRN_REQUIREMENT), Parameter = oParam });
                        odsExtAgencyTransmittal = oDbMgr.GetData(oSQL);
                    }
                    // Only the presence of rows matters; no column is read. One or more rows means
                    // required, while no rows, or an object type that ran no query, means not
                    // required.
                    if (odsExtAgencyTransmittal != null && odsExtAgencyTransmittal.Tables.Count > 0 && odsExtAgencyTransmittal.Tables[0].Rows.Count > 0)
                    {
                        bRequired = true;
                    }
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                odsExtAgencyTransmittal = null;
                oDbMgr = null;
                oParam = null;
                oSQL = null;
            }
            return bRequired;
        }

        #region "Run Stage Properties"
        /// <summary>
        /// Fetches the stage property row for a run and routing pair and hands it back through
        /// roDtProperties. Unlike the readers that call it, this method never throws. Invalid ids,
        /// an empty result and any exception become text in moBaton.Messages, and the method
        /// returns RETURN_FAIL. roDtProperties is assigned only on success, so after a failure the
        /// caller's table is left as it was passed in.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode GetRunStageProperties(int iRunId, int iRoutingId, ref DataTable roDtProperties)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.RETURN_FAIL;
            DataSet ods = null;
            List<string> odParam = null;
            List<string> oParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iRunId > 0 && iRoutingId > 0)
                {
                    // GET_STAGE_PROPERTY_FOR_RUNID takes its parameters by position, so the run id
                    // must come before the routing id.
                    oParam = new List<string>();
                    oParam.Add(iRunId.ToString());
                    oParam.Add(iRoutingId.ToString());
                    CDBManager oDB = new CDBManager(ref moBaton);
                    ods = new DataSet();
                    ods = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_SQL.GET_STAGE_PROPERTY_FOR_RUNID, oParam));
                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        // Copy gives the caller a table of its own, so it holds its data after ods
                        // is set to null in the finally block. The table keeps every returned row,
                        // although callers read only row 0.
                        roDtProperties = ods.Tables[0].Copy();
                        retVal = Wrench_Shared.CEnumerator.ReturnCode.RTN_SUCCESS;
                    }
                    else
                    {
                        // The run is valid here but has no stage property row. This path is
                        // logged, not thrown, and the method returns RETURN_FAIL.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_RUN_STAGE, RUN_STAGE_ErrorMsg.MODULE_WORKFLOW_STAGE_INFO_NOT_FOUND, odParam));
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the SQL lookup or the query is turned into a message, so
                // callers learn of it only through the RETURN_FAIL code.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                ods = null;
                odParam = null;
                oParam = null;
            }
            return retVal;
        }

        /// <summary>
        /// Returns one integer stage property for a run and routing pair, read from row 0 of
        /// GetRunStageProperties. It starts at -1 and keeps that value for any property that has no
        /// case below. Ids that are not positive, and a failed fetch, both throw.
        /// </summary>
        private int GetRunStageProperty(Wrench_Shared.CEnumerator.Workflow.StageProperty eStageProperty, int iRunId, int iRoutingId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            int iPropertyValue = -1;
            DataTable dt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iRunId > 0 && iRoutingId > 0)
                {
                    dt = new DataTable();
                    // A failed fetch has already queued its reason in moBaton.Messages. This throw
                    // adds a general invalid-stage-details error on top of it.
                    if (GetRunStageProperties(iRunId, iRoutingId,ref dt) == CEnumerator.ReturnCode.RTN_SUCCESS)
                    {
                        switch (eStageProperty)
                        {
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.IS_EXTERNAL:
                                // IS_EXTERNAL is the only property on the run path that must
                                // parse. If it does not, the method throws instead of returning
                                // -1.
                                if (!int.TryParse(dt.Rows[0]["IS_EXTERNAL"].ToString(), out iPropertyValue))
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_ErrorMsg.MODULE_WORKFLOW_INVALID_STAGE_DETAILS));
                                break;
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.TYPE:
                                // int.TryParse sets its out value to 0 when it fails, so the
                                // explicit reset is needed. For example, a DBNull STAGE_TYPE gives
                                // the string "", TryParse returns false and sets 0, and the reset
                                // then turns that into -1. The same pattern repeats for each case
                                // below.
                                if (!int.TryParse(dt.Rows[0]["STAGE_TYPE"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.STATUS:
                                if (!int.TryParse(dt.Rows[0]["STATUS"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.RECEIPT:
                                if (!int.TryParse(dt.Rows[0]["RECEIPT_STAGE"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.HELD:
                                if (!int.TryParse(dt.Rows[0]["IS_HELD"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.APPROVAL_OF_STAGE:
                                if (!int.TryParse(dt.Rows[0]["APPROVAL_OF_STAGE"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.APPROVAL_OF_PARALLEL_STAGES:
                                if (!int.TryParse(dt.Rows[0]["APPROVAL_OF_PARALLEL_STAGES"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;

                            // The STAGE_ID read here comes from the stage property query, not from
                            // WF_RUN_STAGE_STATUS as in GetStageId. An unparseable value yields
                            // -1.
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.STAGE_ID:
                                if (!int.TryParse(dt.Rows[0]["STAGE_ID"].ToString(), out iPropertyValue))
                                    iPropertyValue = -1;
                                break;
                        }
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_ErrorMsg.MODULE_WORKFLOW_INVALID_STAGE_DETAILS));
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                dt = null;
            }
            // CONDITIONAL and any other property not handled above fall through the switch and
            // come back as -1.
            return iPropertyValue;
        }
        #endregion

        #region "Team Stage Properties"
        /// <summary>
        /// The team design counterpart of GetRunStageProperties. It looks up the properties of a
        /// stage in a workflow team's design by team id and stage id, and reports problems the same
        /// way: messages in moBaton plus RETURN_FAIL, never a throw.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode GetTeamStageProperties(int iWFTeamId, int iStageId, ref DataTable roDtProperties)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.RETURN_FAIL;
            DataSet ods = null;
            List<string> oParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iWFTeamId > 0 && iStageId > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iWFTeamId.ToString());
                    oParam.Add(iStageId.ToString());

                    CDBManager oDB = new CDBManager(ref moBaton);
                    ods = new DataSet();
                    // GET_STAGE_PROPERTY_FOR_TEAM takes its parameters by position, so the team id
                    // must come before the stage id.
                    ods = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_SQL.GET_STAGE_PROPERTY_FOR_TEAM, oParam));
                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        roDtProperties = ods.Tables[0].Copy();
                        retVal = Wrench_Shared.CEnumerator.ReturnCode.RTN_SUCCESS;
                    }
                    else
                    {
                        // No row for this team and stage. The failure is logged and the caller
                        // decides whether to throw.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, WF_STAGE_ErrorMsg.MODULE_WORKFLOW_STAGE_INFO_NOT_FOUND));
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                ods = null;
                oParam = null;
            }
            return retVal;
        }

        /// <summary>
        /// Reads one stage property from the team's workflow design instead of from a run. Apart
        /// from STAGE_ID and unlisted properties, which give -1, any value that cannot be parsed
        /// throws a run-details-not-found error with the "Stage Design" parameter. Several
        /// properties are derived from other columns, not read as they are.
        /// </summary>
        private int GetTeamStageProperty(Wrench_Shared.CEnumerator.Workflow.StageProperty eStageProperty, int iWFTeamId, int iStageId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            int iPropertyValue = -1;
            int iStageType = -1;
            DataTable dt = null;
            List<string> oMsgParam = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (iWFTeamId > 0 && iStageId > 0)
                {
                    // The workflow type is checked before any stage query. A NON_STAGE team is
                    // rejected outright, even for properties that would otherwise parse.
                    if (GetWorkflowType(iWFTeamId) == CEnumerator.Workflow.WorkflowType.NON_STAGE)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, WF_STAGE_ErrorMsg.INVALID_REQUEST_SELECT_CORRECT_FROM_DROPDOWN));

                    dt = new DataTable();
                    if (GetTeamStageProperties(iWFTeamId, iStageId, ref dt) == CEnumerator.ReturnCode.RTN_SUCCESS)
                    {
                        switch (eStageProperty)
                        {
                            // HELD has no team design value. Asking for it always throws, whatever
                            // the row holds.
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.HELD:
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, WF_STAGE_ErrorMsg.INVALID_REQUEST_SELECT_CORRECT_FROM_DROPDOWN));
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.IS_EXTERNAL:
                                // IS_EXTERNAL is not a column here. It is computed from
                                // STAGE_TYPE, and an unparseable STAGE_TYPE throws instead of
                                // defaulting.
                                if (int.TryParse(dt.Rows[0]["STAGE_TYPE"].ToString(), out iStageType))
                                {
                                    // The result is 1 when the stored stage type equals
                                    // StageType.NON_STAGE and 0 for any other parsed type.
                                    iPropertyValue = (iStageType == Convert.ToInt32(CEnumerator.Workflow.StageType.NON_STAGE)) ? 1 : 0;
                                }
                                else
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND,oMsgParam));
                                }
                                break;
                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.TYPE:
                                if (!int.TryParse(dt.Rows[0]["STAGE_TYPE"].ToString(), out iPropertyValue))
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND,oMsgParam));
                                }
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.STATUS:
                                // STATUS, like HELD, is rejected for team designs and always
                                // throws.
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, WF_STAGE_ErrorMsg.INVALID_REQUEST_SELECT_CORRECT_FROM_DROPDOWN));

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.RECEIPT:
                                if (!int.TryParse(dt.Rows[0]["RECEIPT_STAGE"].ToString(), out iPropertyValue))
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND, oMsgParam));
                                }
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.APPROVAL_OF_STAGE:
                                // The result of TryParse is ignored. An unparseable
                                // SINGLE_STAGE_CLOSE leaves 0, and that 0 is compared with
                                // SINGLE_STAGE just like a parsed value.
                                int.TryParse(dt.Rows[0]["SINGLE_STAGE_CLOSE"].ToString(), out iPropertyValue);
                                // When the stage closes as a single stage, the answer is always
                                // APPROVAL_TYPE.ALL and APPROVAL_OF_STAGE is never read. Only
                                // otherwise is APPROVAL_OF_STAGE parsed, and if it fails to parse
                                // the method throws.
                                if ((iPropertyValue == Convert.ToInt32(CEnumerator.Workflow.STAGE_CLOSURE.SINGLE_STAGE)))
                                {
                                    iPropertyValue = Convert.ToInt32(CEnumerator.Workflow.APPROVAL_TYPE.ALL);
                                }
                                else if (int.TryParse(dt.Rows[0]["APPROVAL_OF_STAGE"].ToString(), out iPropertyValue))
                                {
                                }
                                else
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND, oMsgParam));
                                }
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.APPROVAL_OF_PARALLEL_STAGES:
                                if (!int.TryParse(dt.Rows[0]["APPROVAL_OF_PARALLEL_STAGES"].ToString(), out iPropertyValue))
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND, oMsgParam));
                                }
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.STAGE_ID:
                                // STAGE_ID is the one team property that falls back to -1 instead
                                // of throwing, which matches the run path.
                                if (!int.TryParse(dt.Rows[0]["STAGE_ID"].ToString(), out iPropertyValue))
                                {
                                    iPropertyValue = -1;
                                }
                                break;

                            case Wrench_Shared.CEnumerator.Workflow.StageProperty.CONDITIONAL:
                                // CONDITIONAL is read only on the team path. GetRunStageProperty
                                // has no case for it and returns -1.
                                if (!int.TryParse(dt.Rows[0]["IS_COND"].ToString(), out iPropertyValue))
                                {
                                    oMsgParam = new List<string>();
                                    oMsgParam.Add("Stage Design");
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, ROUTING_ErrorMsg.RUN_DETAILS_NOT_FOUND, oMsgParam));
                                }
                                break;
                        }
                    }
                    else
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, WF_STAGE_ErrorMsg.MODULE_WORKFLOW_STAGE_INFO_NOT_FOUND));
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                dt = null;
                oMsgParam = null;
            }
            // Properties not listed in the switch come back as the initial -1.
            return iPropertyValue;
        }
        #endregion

        /// <summary>
        /// Reports whether progress out of a routing stage is blocked by open items, and returns
        /// the first SENT_TO value through sBlockedBy. Open progress-stage recipients for this
        /// routing are checked first, then, only if none are found, open pending-by entries for the
        /// whole run. Ids that are not positive throw, and query errors propagate.
        /// </summary>
        private Boolean IsProgressBlocked(int iRunId, int iRoutingId, ref String sBlockedBy)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            Boolean bFlag = false;
            List<string> oParam = null;
            DataSet ods = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iRunId > 0 && iRoutingId > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iRunId.ToString());
                    // There are four positional parameters in this order: run id, PROGRESS_STAGE
                    // closure type, routing id and the TX_OPEN letter status.
                    oParam.Add(Convert.ToString((Int32)CEnumerator.Workflow.ProgressClosureType.PROGRESS_STAGE));
                    oParam.Add(iRoutingId.ToString());
                    oParam.Add(Convert.ToString((Int32)Wrench_Shared.CEnumerator.Letter.LETTER_STATUS.TX_OPEN));

                    oDbMgr = new CDBManager(ref moBaton);
                    ods = new DataSet();
                    ods = oDbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_SQL.GET_WORKFLOW_OPEN_PROGRESS_RECIPIENTS, oParam));
                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        // Only the first open recipient is reported, even when several rows match.
                        sBlockedBy = ods.Tables[0].Rows[0]["SENT_TO"].ToString();
                    }
                    // sBlockedBy is passed by ref and is overwritten only when a row comes back. A
                    // non-empty value passed in by the caller therefore counts as blocked here, so
                    // pass null or empty to get an answer that comes only from the queries.
                    if (sBlockedBy != null && sBlockedBy.Length > 0)
                    {
                        bFlag = true;
                        // This early return skips the pending-by query; the finally block still
                        // runs the End trace.
                        return bFlag;
                    }
                    else
                    {
                        // The second query drops the routing id. Its three parameters are run id,
                        // the RUN pending-by type and TX_OPEN, so any open pending-by entry
                        // anywhere in the run blocks the stage.
                        oParam = new List<string>();
                        oParam.Add(iRunId.ToString());
                        oParam.Add(Convert.ToString((Int32)CEnumerator.Workflow.PendingByType.RUN));
                        oParam.Add(Convert.ToString((Int32)Wrench_Shared.CEnumerator.Letter.LETTER_STATUS.TX_OPEN));

                        if (oDbMgr == null)
                            oDbMgr = new CDBManager(ref moBaton);

                        ods = new DataSet();
                        ods = oDbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKFLOW, RUN_STAGE_SQL.GET_WORKFLOW_OPEN_PENDINGBY_BYRUNID, oParam));
                        if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                        {
                            sBlockedBy = ods.Tables[0].Rows[0]["SENT_TO"].ToString();
                        }
                        // If this query also returns no rows, sBlockedBy keeps whatever it held
                        // before and decides the result in the same way.
                        if (sBlockedBy != null && sBlockedBy.Length > 0)
                            bFlag = true;
                    }

                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                ods = null;
                oDbMgr = null;
                oParam = null;
            }
            return bFlag;
        }

        /// <summary>
        /// Closure counterpart of IsProgressBlocked, working on WF_RUN_ROUTING_HISTORY: open
        /// closure-stage recipients first, then open pending-by entries. A lookup that finds nothing
        /// (GetFieldValue's Failure) leaves the result false.
        /// </summary>
        private Boolean IsClosureBlocked(int iRunId, ref String sBlockedBy)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr;
            Boolean bFlag = false;
            DataSet ds = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iRunId > 0)
                {
                    // The closure criteria carry no routing id. An open CLOSURE_STAGE entry for
                    // any routing in the run blocks closure.
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref ds, "PROGRESS_AND_CLOSURE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((Int32)CEnumerator.Workflow.ProgressClosureType.CLOSURE_STAGE), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref ds, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((Int32)Wrench_Shared.CEnumerator.Letter.LETTER_STATUS.TX_OPEN), CEnumerator.DBManager.DBOperators.EQUAL);

                    oDbMgr = new CDBManager(ref moBaton);
                    // The return code is ignored. The result depends only on what sBlockedBy holds
                    // afterwards, including any non-empty value the caller passed in.
                    oDbMgr.GetFieldValue("WF_RUN_ROUTING_HISTORY", "SENT_TO", ref sBlockedBy, ds);

                    // Finding an open closure recipient ends the check. The finally block still
                    // runs before the method returns true.
                    if (sBlockedBy != null && sBlockedBy.Length > 0)
                    {
                        bFlag = true;
                        return bFlag;
                    }
                    else
                    {
                        // A fresh DataSet is required because MakeParm adds to the set it is
                        // given. Reusing ds would combine both PROGRESS_AND_CLOSURE criteria in a
                        // single lookup.
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "RUN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref ds, "PROGRESS_AND_CLOSURE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((Int32)CEnumerator.Workflow.ProgressClosureType.PENDING_BY), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref ds, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((Int32)Wrench_Shared.CEnumerator.Letter.LETTER_STATUS.TX_OPEN), CEnumerator.DBManager.DBOperators.EQUAL);

                        // The second lookup differs from the first only in the PENDING_BY closure
                        // type.
                        oDbMgr.GetFieldValue("WF_RUN_ROUTING_HISTORY", "SENT_TO", ref sBlockedBy, ds);
                        if (sBlockedBy != null && sBlockedBy.Length > 0)
                            bFlag = true;
                    }

                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDbMgr = null;
                ds = null;
            }
            return bFlag;
        }

        /// <summary>
        /// Reports whether a transmittal exists in the given run stage, and returns its status
        /// through eObjectStatus. The result is true only when the query returns a row whose STATUS
        /// parses as an integer. Otherwise the result is false and eObjectStatus keeps the value
        /// the caller passed in. Ids that are not positive throw, and query errors propagate.
        /// </summary>
        private Boolean IsTransmittalAvailableInStage(int iRunId, int iRoutingId, ref CEnumerator.Transmittal.ObjectStatus eObjectStatus)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            Boolean bAvailable = false;
            int iStatus = -1;
            DataSet ods = null;
            List<string> oParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (iRunId > 0 && iRoutingId > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iRunId.ToString());
                    oParam.Add(iRoutingId.ToString());

                    CDBManager oDB = new CDBManager(ref moBaton);
                    ods = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TRANSMITTAL, Transmittal.TRANSMITTAL_SQL.GET_TRANSMITTAL_STATUS_AVAILABILITY_IN_STAGE, oParam));
                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        // Only row 0 is read. A NULL or non-numeric STATUS is treated the same as
                        // no transmittal.
                        if (int.TryParse(ods.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus))
                        {
                            // The cast does not check the range. Any parsed integer becomes an
                            // ObjectStatus value, even one that matches no named member.
                            eObjectStatus = (CEnumerator.Transmittal.ObjectStatus)iStatus;
                            bAvailable = true;
                        }
                    }
                }
                else
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKFLOW, UTILITIES_ErrorMsg.INVALID_RUN_DETAILS));

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                ods = null;
                oParam = null;
            }
            // A true result guarantees that eObjectStatus was set by this call; a false result
            // says nothing about its value.
            return bAvailable;
        }

        #endregion "private"

    }
}
