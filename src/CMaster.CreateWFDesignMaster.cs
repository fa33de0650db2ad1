/*
 * Creates a workflow design by turning the caller's object into a list of insert statements and
 * handing them to one ExecuteSQL call: first the master row, then one row per stage, then one row
 * per stage link. Before any statement is built, the input is null-checked and validated, a new
 * workflow id is taken from GetNextId, and the next free object id is worked out from the highest
 * stage and link ids. Each row's values are gathered as parameters in a fresh DataSet and turned
 * into a statement by CSQLManager.GetSQL. Only when the batch returns Success is the new id
 * written back to the caller's object and the creation logged. Failures are reported through
 * moBaton.Messages and the method returns Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Variable Declaration


        #endregion

        #region Members

        #region WFDesign

        /// <summary>
        /// Method to create a new WorkFlow Design Master.
        /// </summary>
        /// <param name="oWorkFlowDesignMaster">WorkFlowDesignMaster Data Object to save</param>
        /// <returns>Return an Enum</returns>
        public CEnumerator.ReturnCode CreateWFDesignMaster(WorkFlowDesignMaster oWorkFlowDesignMaster)
        {
            // The diagnostics, database manager and tools objects all share the session's moBaton,
            // so messages and session values such as the login name and server id come from the
            // same place.
            CDiagnostics Diagnostics = new CDiagnostics(ref moBaton);
            // The method starts as Failure, so every early return and every exception path hands
            // back Failure unless ExecuteSQL later reports otherwise.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager DBManager = new CDBManager(ref moBaton);
            CUtility Utility = new CUtility(ref moBaton);
            CTools Tools = new CTools(ref moBaton);

            DataSet oDataSet = null;
            // Collects the statements in the order they must run: the master row first, then the
            // stage rows, then the link rows.
            List<string> moArgumentList = null;
            List<string> SQLList = null;
            int nWFId = -1;
            string sFileName = string.Empty;
            string sSubFolder = string.Empty;
            int nMaxStageId = 0;
            // Both maxima start at -1, so a missing stage or link list cannot raise the result
            // above what the other list gives.
            int nMaxLinkId = -1;
            int nStageId = -1;

            try
            {
                // The matching End call sits in the finally block, so it also runs after the early
                // returns below.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // A null request adds an ObjectPassedIsNull message and returns Failure before any
                // id is requested.
                if (oWorkFlowDesignMaster == null)
                {
                    moBaton.Messages.Add(
                     CMsgManager.GetMessage(CEnumerator.Modules.Masters,
                     (int)CEnumerator.Masters.MsgIds.ObjectPassedIsNull,
                     null,
                     (int)CEnumerator.ObjectType.CWorkFlowDesignMaster)
                     );
                    return ReturnCode;
                }

                // Validation adds its own messages. Here the method only stops when the result is
                // Failure.
                if (ValidateCreateWFDesignMaster(oWorkFlowDesignMaster) == CEnumerator.ReturnCode.Failure)
                {
                    return ReturnCode;
                }

                // The workflow id is only requested after validation passes, so rejected input
                // never asks for an id.
                nWFId = GetNextId(CEnumerator.Masters.Identifiers.WFIdNo, (int)CEnumerator.IdentifierType.ZeroD);

                //Calculate Stage Id
                if (oWorkFlowDesignMaster.wfStageDetails != null)
                {
                    // Max over nullable STAGE_ID values skips nulls. The result is read with
                    // Value, so an empty list or a list whose ids are all null throws, and the
                    // catch block reports it.
                    nStageId = ((from t in oWorkFlowDesignMaster.wfStageDetails select t.STAGE_ID).Max()).Value;
                }
                if (oWorkFlowDesignMaster.wfStageLinkDetails != null)
                {
                    // The link maximum falls back to -1 when every LINK_ID is null, which keeps it
                    // from outranking real stage ids.
                    nMaxLinkId = ((from t in oWorkFlowDesignMaster.wfStageLinkDetails select t.LINK_ID).Max()) ?? -1;
                }
                // The larger of the two maxima wins. For example, stage ids up to 5 and link ids
                // up to 8 give 8; stage ids up to 7 and link ids up to 3 give 7.
                if (nMaxLinkId > nStageId)
                {
                    nMaxStageId = nMaxLinkId;
                }
                else
                {
                    nMaxStageId = nStageId;
                }
                // The next object id is one past the highest id in use, so with the 8 above
                // NEXT_OBJ_ID is stored as 9.
                nMaxStageId = nMaxStageId + 1;
                moArgumentList = new List<string>();

                oDataSet = new DataSet();
                // Every parameter here uses the Assignment operator, and GetSQL builds the master
                // row's statement from the whole set of them.
                CSQLManager.MakeParm(ref oDataSet, "WF_ID", CEnumerator.DBManager.DataTypes.Number, (nWFId).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                // WF_NAME is read with ToString, so a null name, or a null wfMasterInfo, throws
                // and is reported through the catch block.
                CSQLManager.MakeParm(ref oDataSet, "WF_NAME", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfMasterInfo.WF_NAME.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                // The server id comes from the session, not from the caller's data.
                CSQLManager.MakeParm(ref oDataSet, "SERVER_ID", CEnumerator.DBManager.DataTypes.Number, (moBaton.iServerId).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                CSQLManager.MakeParm(ref oDataSet, "NEXT_OBJ_ID", CEnumerator.DBManager.DataTypes.Number, (nMaxStageId).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                // A new design is always stored with STATUS 0, whatever the caller sent.
                CSQLManager.MakeParm(ref oDataSet, "STATUS", CEnumerator.DBManager.DataTypes.Number, (0).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                CSQLManager.MakeParm(ref oDataSet, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfMasterInfo.FILE_ID).ToString(), CEnumerator.DBManager.DBOperators.Assignment);

                //Zoom
                if (oWorkFlowDesignMaster.wfMasterInfo.ZOOM_PIXEL != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "ZOOM_PIXEL", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfMasterInfo.ZOOM_PIXEL).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDataSet, "ZOOM_PIXEL", CEnumerator.DBManager.DataTypes.Number, (100).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                }

                // LAST_EDITED_BY is taken from the session login, not from the request.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Character, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                // The date is fetched with full time accuracy through the tools object. It is
                // fetched again for each stage and link row, not once for the whole batch.
                CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, Tools.GetDate(CEnumerator.TimeAccuracy.FULLTIMEDATE, false, CEnumerator.Utilities.CustomDateFormat.WRENCH_FULL_DATE_TIME_FINANCIAL_YEAR), CEnumerator.DBManager.DBOperators.Assignment);

                // The master statement goes into the list before any stage or link statement.
                moArgumentList.Add(CSQLManager.GetSQL("WF_MST", oDataSet));

                // One WF_STAGE_DET row is added for each stage, and each row keeps the stage's own
                // STAGE_ID rather than a new number.
                for (int t = 0; t < (oWorkFlowDesignMaster.wfStageDetails.Count); t++)
                {
                    // A new DataSet is made for each row so that no parameter from the previous
                    // stage carries over into this one.
                    oDataSet = new DataSet();

                    CSQLManager.MakeParm(ref oDataSet, "WF_ID", CEnumerator.DBManager.DataTypes.Number, (nWFId).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    CSQLManager.MakeParm(ref oDataSet, "STAGE_ID", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    CSQLManager.MakeParm(ref oDataSet, "STAGE_NAME", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfStageDetails[t].STAGE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    // IS_COND, APPROVAL_OF_STAGE and STAGE_TYPE are always written, with no
                    // default when they are null.
                    CSQLManager.MakeParm(ref oDataSet, "IS_COND", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].IS_COND).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    CSQLManager.MakeParm(ref oDataSet, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].APPROVAL_OF_STAGE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    //Approval for parallel stages

                    if (oWorkFlowDesignMaster.wfStageDetails[t].APPROVAL_OF_PARALLEL_STAGES != null)
                    {
                        // A missing parallel-stage approval is stored as 0.
                        CSQLManager.MakeParm(ref oDataSet, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].APPROVAL_OF_PARALLEL_STAGES).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    { CSQLManager.MakeParm(ref oDataSet, "APPROVAL_OF_PARALLEL_STAGES", CEnumerator.DBManager.DataTypes.Number, (0).ToString(), CEnumerator.DBManager.DBOperators.Assignment); }


                    // Each of the three response texts has a fixed fallback when it is null: "OK",
                    // "REJECTED" and "MORE INFO".
                    if (oWorkFlowDesignMaster.wfStageDetails[t].ACCEPTED_TEXT != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "ACCEPTED", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfStageDetails[t].ACCEPTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDataSet, "ACCEPTED", CEnumerator.DBManager.DataTypes.Character, ("OK").ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    if (oWorkFlowDesignMaster.wfStageDetails[t].REJECTED_TEXT != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "REJECTED", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfStageDetails[t].REJECTED_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDataSet, "REJECTED", CEnumerator.DBManager.DataTypes.Character, ("REJECTED").ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].MOREINFO_TEXT != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "MOREINFO", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfStageDetails[t].MOREINFO_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDataSet, "MOREINFO", CEnumerator.DBManager.DataTypes.Character, ("MORE INFO").ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    // Lead time and percent complete fall back to 0 when they are null.
                    if (oWorkFlowDesignMaster.wfStageDetails[t].LEAD_TIME_ALLOT != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].LEAD_TIME_ALLOT).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    { CSQLManager.MakeParm(ref oDataSet, "TIME_ALLOT", CEnumerator.DBManager.DataTypes.Number, (0).ToString(), CEnumerator.DBManager.DBOperators.Assignment); }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].PERCENT_COMP != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].PERCENT_COMP).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    { CSQLManager.MakeParm(ref oDataSet, "PERCENT_COMP", CEnumerator.DBManager.DataTypes.Number, (0).ToString(), CEnumerator.DBManager.DBOperators.Assignment); }

                    // The mail option falls back to 1 rather than 0 when it is null.
                    if (oWorkFlowDesignMaster.wfStageDetails[t].DEF_MAIL_INTIMATE != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].DEF_MAIL_INTIMATE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    else
                    { CSQLManager.MakeParm(ref oDataSet, "DEF_MAIL_INTIMATE", CEnumerator.DBManager.DataTypes.Number, (1).ToString(), CEnumerator.DBManager.DBOperators.Assignment); }

                    CSQLManager.MakeParm(ref oDataSet, "STAGE_TYPE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].STAGE_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);


                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Character, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, Tools.GetDate(CEnumerator.TimeAccuracy.FULLTIMEDATE, false, CEnumerator.Utilities.CustomDateFormat.WRENCH_FULL_DATE_TIME_FINANCIAL_YEAR), CEnumerator.DBManager.DBOperators.Assignment);

                    // From here on, each stage option that is null is left out of that row's
                    // statement entirely instead of being given a value.
                    if (oWorkFlowDesignMaster.wfStageDetails[t].IS_RECEIPT_STAGE != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "RECEIPT_STAGE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].IS_RECEIPT_STAGE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    if (oWorkFlowDesignMaster.wfStageDetails[t].TRANSMITTAL_NEEDED != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "TRANSMITTAL_NEEDED", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].TRANSMITTAL_NEEDED).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].ALLOW_SINGLE_RES_ONLY != null)
                    {
                        // ALLOW_SINGLE_RES_ONLY is stored under the column name
                        // SINGLE_STAGE_CLOSE.
                        CSQLManager.MakeParm(ref oDataSet, "SINGLE_STAGE_CLOSE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].ALLOW_SINGLE_RES_ONLY).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].AUTO_ROUTE != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "AUTO_ROUTE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].AUTO_ROUTE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].ALERT_DAYS_BEFORE_PLAN_FINISH != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "ALERT_DAYS_BEFORE_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].ALERT_DAYS_BEFORE_PLAN_FINISH).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }
                    if (oWorkFlowDesignMaster.wfStageDetails[t].ALERT_DAYS_AFTER_PLAN_FINISH != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "ALERT_DAYS_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].ALERT_DAYS_AFTER_PLAN_FINISH).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    if (oWorkFlowDesignMaster.wfStageDetails[t].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH != null)
                    {
                        CSQLManager.MakeParm(ref oDataSet, "RECURRING_ALERT_REQD_AFTER_PLAN_FINISH", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageDetails[t].RECURRING_ALERT_REQD_AFTER_PLAN_FINISH).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                    }

                    // The stage statement is added after all of its optional parameters, so the
                    // row holds only the options that were set.
                    moArgumentList.Add(CSQLManager.GetSQL("WF_STAGE_DET", oDataSet));
                }

                // Links are optional. When the list is null, no link rows are added, and the batch
                // holds only the master and stage statements.
                if (oWorkFlowDesignMaster.wfStageLinkDetails != null)
                {
                    for (int t = 0; t < (oWorkFlowDesignMaster.wfStageLinkDetails.Count); t++)
                    {
                        oDataSet = new DataSet();

                        // Each link row is keyed by the new workflow id plus the caller's source,
                        // destination and link ids, which are stored as given.
                        CSQLManager.MakeParm(ref oDataSet, "WF_ID", CEnumerator.DBManager.DataTypes.Number, nWFId.ToString(), CEnumerator.DBManager.DBOperators.Assignment);

                        //ALL Link Fields
                        CSQLManager.MakeParm(ref oDataSet, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageLinkDetails[t].SOURCE_STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        CSQLManager.MakeParm(ref oDataSet, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageLinkDetails[t].DESTINATION_STAGE_ID).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        CSQLManager.MakeParm(ref oDataSet, "LINK_ID", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageLinkDetails[t].LINK_ID).ToString(), CEnumerator.DBManager.DBOperators.Assignment);

                        // Link text is optional. When it is null, the column is left out of that
                        // link's row.
                        if (oWorkFlowDesignMaster.wfStageLinkDetails[t].LINK_TEXT != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "LINK_TEXT", CEnumerator.DBManager.DataTypes.Character, oWorkFlowDesignMaster.wfStageLinkDetails[t].LINK_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        }
                        CSQLManager.MakeParm(ref oDataSet, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Number, (oWorkFlowDesignMaster.wfStageLinkDetails[t].LINK_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        if (oWorkFlowDesignMaster.wfStageLinkDetails[t].DROP_PERCENTAGE != null)
                        {
                            // The drop percentage is sent as Decimal under the lower-case name
                            // drop_pcnt, and only when it is set.
                            CSQLManager.MakeParm(ref oDataSet, "drop_pcnt", CEnumerator.DBManager.DataTypes.Decimal, (oWorkFlowDesignMaster.wfStageLinkDetails[t].DROP_PERCENTAGE).ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        }



                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Character, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Assignment);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, Tools.GetDate(CEnumerator.TimeAccuracy.FULLTIMEDATE, false, CEnumerator.Utilities.CustomDateFormat.WRENCH_FULL_DATE_TIME_FINANCIAL_YEAR), CEnumerator.DBManager.DBOperators.Assignment);
                        // Each link statement is added after all the stage statements.
                        moArgumentList.Add(CSQLManager.GetSQL("WF_LINK_DET", oDataSet));
                    }
                }

                // The master statement is always in the list by this point, so the check does not
                // skip the batch.
                if (moArgumentList.Count > 0)
                {
                    // All the queued statements go to the database manager in one call, and its
                    // return code becomes the method's result.
                    ReturnCode = DBManager.ExecuteSQL(moArgumentList);
                }

                if (ReturnCode == CEnumerator.ReturnCode.Success)
                {
                    // The new id is written back into the caller's object only after a successful
                    // save, so callers can read it from there.
                    oWorkFlowDesignMaster.wfMasterInfo.WF_ID = nWFId;

                    // The log entry passes the fixed value 105, the new id and a message built
                    // from the workflow name. It runs only after a successful save.
                    LogOperation(CEnumerator.Masters.Operations.Create,
                                 105,
                                 nWFId,
                                 "Workflow Design " + oWorkFlowDesignMaster.wfMasterInfo.WF_NAME + " has been created");
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception objException)
            {
                // The list is reused to carry the exception text into the ExceptionOccured
                // message. ReturnCode keeps whatever value it held when the exception was thrown.
                SQLList = new List<string>();
                SQLList.Add(objException.Message);
                moBaton.Messages.Add(
                   CMsgManager.GetMessage(CEnumerator.Modules.Masters,
                   (int)CEnumerator.Masters.MsgIds.ExceptionOccured,
                   SQLList,
                   (int)CEnumerator.ObjectType.CWorkFlowDesignMaster));
            }
            finally
            {
                // End is logged on every path, matching the Start logged at entry.
                Diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                Diagnostics = null;
                DBManager = null;
                oDataSet = null;
                SQLList = null;
                moArgumentList = null;
                sFileName = null;
                Tools = null;
            }
            // The result is Success only when ExecuteSQL reported it. Every other path returns
            // Failure or the code ExecuteSQL gave back.
            return ReturnCode;
        }
        #endregion
        #endregion
    }
}
