/*
 * Fetches workflow resource rows, either for a filter made of order, system, area code and drawing
 * key, or for a correspondence or task object whose own fields supply that filter. It also answers
 * smaller workflow questions: whether a team may be used in a module, a run's or team's status, an
 * object's workflow team, whether a run's owner can forward, and who holds a run stage. The object
 * overload of GetWFResources reads the object's fields and its earlier run, checks the order's
 * retain-on-revision setting, and then calls the filter overload. That overload either loads the
 * earlier run's resources or builds extra AND clauses for the main resource query. Each method
 * makes its own CDBManager and shares only moBaton; GetWFResources and GetStageHeldUser record
 * problems in moBaton.Messages and return a code, while the other methods throw NucleusException
 * to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Get Method
        /// <summary>
        /// To fetch WF Resources
        /// </summary>
        /// <param name="iOrderId"></param>
        /// <param name="iAreaCodeId"></param>
        /// <param name="iSystemId"></param>
        /// <param name="iDocGenoKey"></param>
        /// <param name="iWFTeamId"></param>
        /// <param name="oDsWFResource"></param>
        /// <returns></returns>
        public ReturnCode GetWFResources(int iOrderId, int iAreaCodeId, int iSystemId, int iDocGenoKey, int iWFTeamId, ref DataSet oDsWFResource, bool bIncludeStagesWithoutResource = false, bool bShowPrevWFRes = false, int iWfPrevRunID = -1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as GeneralError and only becomes Success after a resource query call returns,
            // so early returns and caught exceptions both report GeneralError.
            ReturnCode enReturn = ReturnCode.GeneralError;

            #region Local Declaration
            CDBManager moDBManager;
            List<string> oParam = null;
            string sTemp = string.Empty;
            string sSQL = string.Empty;

            // Both filter flags default to -1, so a system or area clause is added only when the
            // order setting read below sets the flag to exactly 1.
            int iAreaCodeFilter = -1;
            int iSystemFilter = -1;
            DataSet oDs = null;
            DataSet oDsDocs = null;
            #endregion
            // The End diagnosis sits in finally, so it is logged on every exit, including the
            // early validation return.
            try
            {
                // Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);

                moDBManager = new CDBManager(ref moBaton);

                //validate the input parameters
                if (iWFTeamId <= 0)
                {
                    // WF Team id should not be zero/negative.
                    // Invalid input.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                    // Returning inside try still runs the finally block.
                    return enReturn;
                }

                //Get the data based on the followng filter
                // order - mandatory
                // system - pick from system module, if not so, pick from order
                // area code - pick from area code, if not mentioned, pick from order & system both system and area code

                oDs = new DataSet();

                //WRENCH_11950
                // Checking if these filter is enabled or not in config
                CSQLManager.MakeParm(ref oDs, SQLBank.USP_Params.ORD_AREA_ID, DBManager.DataTypes.Int32, iAreaCodeId.ToString(), DBManager.DBOperators.EqualTo);
                // Reads the area's FILTER_TASK_RES_AREA flag into iAreaCodeFilter; the parameter
                // is built even when iAreaCodeId is zero or negative.
                moDBManager.GetFieldValue(SQLBank.ORDER_AREA.tbl, SQLBank.ORDER_AREA.flds.FILTER_TASK_RES_AREA, ref iAreaCodeFilter, oDs);

                // A new DataSet is made so the area parameter built above is not reused in the
                // system lookup.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, SQLBank.USP_Params.ORD_SYS_ID, DBManager.DataTypes.Int32, iSystemId.ToString(), DBManager.DBOperators.EqualTo);
                moDBManager.GetFieldValue(SQLBank.ORDER_SYSTEM.tbl, SQLBank.ORDER_SYSTEM.flds.FILTER_TASK_RES_SYSTEM, ref iSystemFilter, oDs);

                //Order ID
                if (iOrderId > 0)
                {
                    // sTemp collects clauses that each begin with " AND ", and the joined text
                    // becomes the last parameter of the main resource query; for example, order 12
                    // plus system 5 with its flag at 1 gives " AND TEAM_RES.ORDER_ID = 12 AND
                    // OSR.ORD_SYS_ID = 5".
                    sTemp = sTemp + " AND TEAM_RES.ORDER_ID = " + iOrderId;
                }

                //SYSTEM
                if (iSystemId > 0 && iSystemFilter == 1)
                {
                    // The system clause needs both a positive id and the system's filter flag set
                    // to 1; otherwise resources are not narrowed by system.
                    sTemp = sTemp + " AND OSR.ORD_SYS_ID = " + iSystemId;
                }

                //AREA CODE
                if (iAreaCodeId > 0 && iAreaCodeFilter == 1)
                {
                    // The area clause follows the same rule, using the area's own flag.
                    sTemp = sTemp + " AND OAR.ORD_AREA_ID = " + iAreaCodeId;
                }

                //TYPICAL DRAWING
                if (iDocGenoKey > 0)
                {
                    // Bug 22600
                    oParam = new List<string>();
                    oParam.Add(iDocGenoKey.ToString());
                    // The drawing key is first looked up with CORRLIB query 7; the GENO_KEY clause
                    // is added only when that lookup returns at least one row, so an unknown key
                    // adds no drawing filter.
                    oDs = moDBManager.GetData(CSQLManager.GetSQL(Modules.CORRLIB, 7, oParam), false);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        sTemp = sTemp + " AND DRP.GENO_KEY = " + iDocGenoKey;
                    }
                }

                // Both the flag and a positive earlier run id are needed; with either missing, the
                // normal filtered query runs instead.
                if (bShowPrevWFRes && iWfPrevRunID > 0)
                {
                    oParam = new List<string> { iWfPrevRunID.ToString() };
                    string wfResSQL = CSQLManager.GetSQL(Modules.WORKFLOW, 181, oParam);
                    // This branch ignores sTemp and every filter above and loads the resources
                    // recorded for the earlier run through workflow query 181.
                    oDsWFResource = moDBManager.GetData(wfResSQL, false);
                    // Success is set once the query call returns, whether or not it produced rows.
                    enReturn = ReturnCode.Success;
                }
                else
                {
                    // The query parameters are positional: team, order, system, area, drawing key,
                    // include flag, then the clause text, so this order must match the template.
                    oParam = new List<string>();
                    oParam.Add(iWFTeamId.ToString());
                    oParam.Add(iOrderId.ToString());
                    oParam.Add(iSystemId.ToString());
                    oParam.Add(iAreaCodeId.ToString());
                    oParam.Add(iDocGenoKey.ToString());
                    // The boolean goes to the query as the text "1" or "0".
                    if (bIncludeStagesWithoutResource)
                        oParam.Add("1");
                    else
                        oParam.Add("0");
                    oParam.Add(sTemp);
                    sSQL = CSQLManager.GetSQL(Modules.WORKFLOW, 89, oParam);
                    oDsWFResource = moDBManager.GetData(sSQL, false);
                    enReturn = ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Exceptions are not rethrown; the message goes to moBaton and the method returns
                // GeneralError.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiag = null;
                moDBManager = null;
                oParam = null;
                oDs = null;
                oDsDocs = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Works out order, system, area, drawing key and revision from a correspondence or task
        /// and decides whether its earlier run's resources should be shown. It then hands
        /// everything to the filter overload, and returns Success only if that call does.
        /// </summary>
        public ReturnCode GetWFResources(int iObjectId, int iObjectType, int iWFTeamId, ref DataSet oDsWFResource, bool bIncludeStagesWithoutResource = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode enReturn = ReturnCode.GeneralError;

            #region Local Declaration
            CDBManager moDBManager;
            List<string> oParam = null;
            string sTemp = string.Empty;
            string sSQL = string.Empty;
            // These -1 defaults are passed on unchanged when the object row is missing or the type
            // is neither correspondence nor task, and the filter overload adds no clause for ids
            // of zero or below.
            int iOrderId = -1;
            int iAreaCodeId = -1;
            int iSystemId = -1;
            int iGenoKey = -1;
            int iRevNo = -1;
            DataSet oDs = null;
            DataSet oDsRunID = null;
            DataSet oDsOrderSet = null;

            // The order setting is read as a byte and then widened into TaskWFResOnRevention.
            byte TaskWFResOnReventionValue = 0;

            // -1 here means the setting was not read; only a value of 1 enables showing earlier
            // resources.
            int TaskWFResOnRevention = -1;
            int TaskRunRevNo = -1;
            bool IsRunIDExist = false;
            // Stays -1 unless workflow query 180 returns a row, which keeps the filter overload
            // off its earlier-run branch.
            int nPrevReWFRunID = -1;
            bool bShowPreviousWFResource = false;
            #endregion
            try
            {
                // Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);

                moDBManager = new CDBManager(ref moBaton);

                //validate the input parameters
                if (iObjectId <= 0 || iWFTeamId <= 0 || iObjectType < 0)
                {
                    // higher modules passing incorrect objectdid/ wfteamid/objecttype                                 
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                    return enReturn;
                }

                // Only correspondence and task objects resolve fields; any other type reaches the
                // final call with just the team id set.
                if (iObjectType == ((int)Objects.CORRESPONDENCE))
                {
                    oParam = new List<string>();
                    oParam.Add(iObjectId.ToString());
                    // FilterFields narrows the CORR query 1 selection to the five DOC_INFO columns
                    // read below.
                    oDs = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.CORR, 1, oParam), SQLBank.DOC_INFO.flds.ORDER_ID + "," + SQLBank.DOC_INFO.flds.GENO_KEY + "," + SQLBank.DOC_INFO.flds.AREACODE_ID + "," + SQLBank.DOC_INFO.flds.SYSTEM_ID + "," + SQLBank.DOC_INFO.flds.INT_REV_NO), true);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // A blank ORDER_ID leaves -1; a non-blank value that is not a number makes
                        // TryParse set 0, which the filter overload also treats as no order.
                        if (!oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.ORDER_ID].ToString().Trim().Equals(string.Empty))
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.ORDER_ID].ToString(), out iOrderId);

                        // GENO_KEY has no blank check, so an empty value parses to 0 and no
                        // drawing clause is built.
                        int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.GENO_KEY].ToString(), out iGenoKey);

                        // The area code is skipped when it is DBNull or empty text.
                        if ((oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.AREACODE_ID]) != DBNull.Value && oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.AREACODE_ID].ToString().Length > 0)
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.AREACODE_ID].ToString(), out iAreaCodeId);

                        if (!oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.SYSTEM_ID].ToString().Trim().Equals(string.Empty))
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.SYSTEM_ID].ToString(), out iSystemId);

                        // The current internal revision is later compared with the earlier run's
                        // revision.
                        int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.INT_REV_NO].ToString(), out iRevNo);

                        // Query 180 is given the object id, the workflow type code for
                        // correspondence and the team id; only the first row's INT_REV_NO and
                        // RUN_ID are used.
                        oParam = new List<string> { iObjectId.ToString(), CSQLManager.GetObjectTypeCode(Objects.CORRESPONDENCE, Modules.WORKFLOW), iWFTeamId.ToString() };
                        oDsRunID = moDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, 180, oParam), false);

                        if (oDsRunID != null && oDsRunID.Tables.Count > 0 && oDsRunID.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsRunID.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out TaskRunRevNo);
                            int.TryParse(oDsRunID.Tables[0].Rows[0]["RUN_ID"].ToString(), out nPrevReWFRunID);
                            IsRunIDExist = true;
                        }

                        // For correspondence, the order setting is read only when a positive order
                        // id was found; otherwise TaskWFResOnRevention stays -1.
                        if (iOrderId > 0)
                        {
                            oDsOrderSet = new DataSet();
                            CSQLManager.MakeParm(ref oDsOrderSet, SQLBank.USP_Params.ORDER_ID, DBManager.DataTypes.Int32, iOrderId.ToString(), DBManager.DBOperators.EqualTo);
                            moDBManager.GetFieldValue(SQLBank.ORDER_SETTINGS.tbl, SQLBank.ORDER_SETTINGS.flds.RETAIN_WF_RES_ON_REV, ref TaskWFResOnReventionValue, oDsOrderSet);
                            TaskWFResOnRevention = System.Convert.ToInt32(TaskWFResOnReventionValue);
                        }

                        // Bug 22600 -WLF-TASK COMPLETION
                        if (TaskWFResOnRevention == 1)
                        {
                            // Earlier resources are shown only for the revision right after the
                            // earlier run; for example, a run at revision 2 with the document now
                            // at 3 gives true, while a document at 4 gives false.
                            if (IsRunIDExist && iRevNo == (TaskRunRevNo + 1))
                            {
                                bShowPreviousWFResource = true;
                            }
                        }
                    }
                }
                else if (iObjectType == ((int)Objects.TASK))
                {
                    //Get the details of the Task
                    //WRENCH 77151 - Show previous WF resource to the user in WLF or in WF settings.
                    oParam = new List<string>();
                    oParam.Add(iObjectId.ToString());
                    // Task query 146 returns one row carrying order, system, area, drawing key and
                    // task revision, read below under column names from several table constants.
                    oDs = moDBManager.GetData(CSQLManager.GetSQL(Modules.TASK, 146, oParam), false); 
                    //Bug 79209: While updating the value, query to insert the to_do_list item is failing.
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // Unlike the correspondence branch, ORDER_ID is parsed with no blank
                        // check, so an empty value gives 0.
                        int.TryParse(oDs.Tables[0].Rows[0][SQLBank.CFG_TASK_TYPE.fld.ORDER_ID].ToString(), out iOrderId);

                        if (!oDs.Tables[0].Rows[0][SQLBank.WBS_ORDER_SYS_LINK.fld.SYSTEM_ID].ToString().Trim().Equals(string.Empty))
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.WBS_ORDER_SYS_LINK.fld.SYSTEM_ID].ToString(), out iSystemId);

                        if (!oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.AREACODE_ID].ToString().Trim().Equals(string.Empty))
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.DOC_INFO.flds.AREACODE_ID].ToString(), out iAreaCodeId);

                        if (!oDs.Tables[0].Rows[0][SQLBank.WBS_TYPICAL.flds.DOC_GENO_KEY].ToString().Trim().Equals(string.Empty))
                            int.TryParse(oDs.Tables[0].Rows[0][SQLBank.WBS_TYPICAL.flds.DOC_GENO_KEY].ToString(), out iGenoKey);

                        // The task revision plays the role of the document revision in the check
                        // below.
                        int.TryParse(oDs.Tables[0].Rows[0][SQLBank.WBS_DETAILS.flds.TASK_REVNO].ToString(), out iRevNo);

                        oParam = new List<string> { iObjectId.ToString(), CSQLManager.GetObjectTypeCode(Objects.TASK, Modules.WORKFLOW), iWFTeamId.ToString() };
                        // Same earlier-run lookup as for correspondence, using the task's workflow
                        // type code.
                        oDsRunID = moDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, 180, oParam), false);

                        if (oDsRunID != null && oDsRunID.Tables.Count > 0 && oDsRunID.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsRunID.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out TaskRunRevNo);
                            int.TryParse(oDsRunID.Tables[0].Rows[0]["RUN_ID"].ToString(), out nPrevReWFRunID);
                            IsRunIDExist = true;
                        }
                    }

                    //Check the Order Level Task Owner Settings
                    oDsOrderSet = new DataSet();
                    // Unlike the correspondence branch, the setting is read even when no task row
                    // was found, so iOrderId may be -1 or 0 here.
                    CSQLManager.MakeParm(ref oDsOrderSet, SQLBank.USP_Params.ORDER_ID, DBManager.DataTypes.Int32, iOrderId.ToString(), DBManager.DBOperators.EqualTo);
                    moDBManager.GetFieldValue(SQLBank.ORDER_SETTINGS.tbl, SQLBank.ORDER_SETTINGS.flds.RETAIN_WF_RES_ON_REV, ref TaskWFResOnReventionValue, oDsOrderSet);
                    TaskWFResOnRevention = System.Convert.ToInt32(TaskWFResOnReventionValue);

                    // Bug 22600 -WLF-TASK COMPLETION
                    if ((TaskWFResOnRevention == 1) && IsRunIDExist && iRevNo == (TaskRunRevNo + 1))
                    {
                        bShowPreviousWFResource = true;
                    }

                }

                // The resolved values, the decision and the earlier run id are passed
                // positionally; messages from the inner call are already in moBaton.
                if (GetWFResources(iOrderId, iAreaCodeId, iSystemId, iGenoKey, iWFTeamId, ref oDsWFResource, bIncludeStagesWithoutResource, bShowPreviousWFResource, nPrevReWFRunID) == ReturnCode.Success)
                {
                    enReturn = ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDiag = null;
                moDBManager = null;
                oParam = null;
                oDs = null;
            }
            return enReturn;
        }
        #endregion
        #region Validation

        /// <summary>
        /// Bug 97590 - SQLI126 - WORKFLOW_90 - USER MODULE - WF TEAM MAINTENANCE - ADDING A WORKFLOW TEAM TO A NEW MODULE ID
        /// To check is the WF team is available in the module module. 
        /// </summary>
        /// <param name="iWFTeamId">WFTeamId</param>
        /// <param name="eObjects">Object</param>
        /// <returns></returns>
        public bool WFAvailableInModule(int iWFTeamId, Objects eObjects)
        {
            //Logger
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Returns true when the module has no team entries at all, or when this team is among
            // its entries; a team id of zero or below throws after the finally block runs.
            CDBManager oDBManager = new CDBManager(ref moBaton);
            bool bReturn = false;
            int nSeqId = -1;
            DataSet oDataset = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iWFTeamId > 0)
                {
                    // The first lookup counts WF_MODULE_MANGER rows for the module id alone, to
                    // see whether the module restricts teams at all.
                    CSQLManager.MakeParm(ref oDataset, SQLBank.WF_MODULE_MANGER.flds.MODULE_ID, DBManager.DataTypes.Int32, Convert.ToInt32(eObjects).ToString(), DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount(SQLBank.WF_MODULE_MANGER.tbl, SQLBank.WF_MODULE_MANGER.flds.WF_TEAM_ID, oDataset) > 0)
                    {
                        // The DataSet is cleared so the second lookup is built from fresh
                        // parameters, the team id and the module id.
                        oDataset = null;
                        CSQLManager.MakeParm(ref oDataset, SQLBank.WF_TEAM_MST_flds.WF_TEAM_ID, DBManager.DataTypes.Int32, iWFTeamId.ToString(), DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDataset, SQLBank.WF_MODULE_MANGER.flds.MODULE_ID, DBManager.DataTypes.Int32, Convert.ToInt32(eObjects).ToString(), DBManager.DBOperators.EqualTo);
                        // True only when the read reports Success and yields a positive team id;
                        // any other result leaves false.
                        if (oDBManager.GetFieldValue(SQLBank.WF_MODULE_MANGER.tbl, SQLBank.WF_MODULE_MANGER.flds.WF_TEAM_ID, ref nSeqId, oDataset) == ReturnCode.Success && nSeqId > 0)
                        {
                            bReturn = true;
                        }
                    }
                    else
                        bReturn = true;
                    
                }
                else
                {
                    // higher modules passing incorrect wfteamid                                    
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDBManager = null;
                oDataset = null;
                oDiag = null;
            }
            return bReturn;
        }

        #endregion
        #region Private Method

        /// <summary>
        /// To get wf run status
        /// </summary>
        /// <param name="iRunId"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.Workflow.Status GetWFRunStatus(int iRunId)
        {
            //Logger
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // Draft is never returned by default: with a positive run id the method either casts
            // the stored status or throws.
            Workflow.Status enReturn = Wrench_Shared.CEnumerator.Workflow.Status.Draft;
            DataSet oDataset = null;
            int nWFRunStatus = -1;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iRunId > 0)
                {
                    CSQLManager.MakeParm(ref oDataset, SQLBank.WF_RUN_flds.RUN_ID, DBManager.DataTypes.Int32, iRunId.ToString(), DBManager.DBOperators.EqualTo);
                    // A read that is not Success throws message 3; a Success that still leaves -1
                    // throws message 11.
                    if (oDBManager.GetFieldValue(SQLBank.WF_RUN.tbl, SQLBank.WF_RUN_flds.STATUS, ref nWFRunStatus, oDataset) == ReturnCode.Success)
                    {
                        if (nWFRunStatus != -1)
                        {
                            // The stored integer is cast straight to the enum without checking its
                            // range.
                            enReturn = (Workflow.Status)nWFRunStatus;
                        }
                        else
                        {
                            throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 11, null));
                        }
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    // higher modules passing incorrect wf runid                                    
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDataset = null;
                oDBManager = null;
                oDiag = null;
            }
            return enReturn;
        }

        /// <summary>
        /// To get wf team status
        /// </summary>
        /// <param name="iWFTeamId"></param>
        /// <returns></returns>
        private Wrench_Shared.CEnumerator.Workflow.TeamStatus GetWFTeamStatus(int iWFTeamId)
        {
            //Logger
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // As with run status, CheckedIn is never returned by default: every path either casts
            // the stored team status or throws.
            Workflow.TeamStatus enReturn = Wrench_Shared.CEnumerator.Workflow.TeamStatus.CheckedIn;
            DataSet oDataset = null;
            int nWFTeamStatus = -1;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iWFTeamId > 0)
                {
                    CSQLManager.MakeParm(ref oDataset, SQLBank.WF_TEAM_MST_flds.WF_TEAM_ID, DBManager.DataTypes.Int32, iWFTeamId.ToString(), DBManager.DBOperators.EqualTo);
                    // The failure messages match GetWFRunStatus: message 3 for a failed read and
                    // message 11 when the value stays -1.
                    if (oDBManager.GetFieldValue(SQLBank.WF_TEAM_MST.tbl, SQLBank.WF_TEAM_MST.flds.STATUS, ref nWFTeamStatus, oDataset) == ReturnCode.Success)
                    {
                        if (nWFTeamStatus != -1)
                        {
                            enReturn = (Workflow.TeamStatus)nWFTeamStatus;
                        }
                        else
                        {
                            throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 11, null));
                        }
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    // higher modules passing incorrect wf teamid                                    
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDataset = null;
                oDiag = null;
                oDBManager = null;
            }
            return enReturn;
        }

        /// <summary>
        ///To get workflow id by object
        /// </summary>
        /// <param name="eObjectType"></param>
        /// <param name="iObjectId"></param>
        /// <returns></returns>
        public int GetObjectWF(Objects eObjectType, int iObjectId, bool bStartedWFOnly = true)
        {
            //Logger
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The result is a positive team id, or 0 when none is found; invalid ids and failed
            // run reads throw instead.
            int nReturn = -1;
            int nWFID = -1;
            DataSet oDataset = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iObjectId > 0)
                {
                    //Get WfRun wf team id to check id wf id is less then zero
                    CSQLManager.MakeParm(ref oDataset, SQLBank.WF_RUN_flds.OBJECT_ID, DBManager.DataTypes.Int32, iObjectId.ToString(), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataset, SQLBank.WF_RUN_flds.OBJECT_TYPE, DBManager.DataTypes.String, CSQLManager.GetObjectTypeCode(eObjectType, Modules.WORKFLOW), DBManager.DBOperators.EqualTo);
                    // An object with no run row has no team yet (the read of a missing row answers Failure);
                    // only a run row whose team cannot be read is a failure.
                    if ((new CDBManager(ref moBaton)).GetRowCount(SQLBank.WF_RUN.tbl, SQLBank.WF_RUN_flds.WF_TEAM_ID, oDataset) == 0
                        || (new CDBManager(ref moBaton)).GetFieldValue(SQLBank.WF_RUN.tbl, SQLBank.WF_RUN_flds.WF_TEAM_ID, ref nWFID, oDataset) != ReturnCode.GeneralError)
                    {
                        //if for the wf team id is less then zero recheck with in respective objects to get the value
                        if (nWFID < 1 && !bStartedWFOnly)
                        {
                            if (eObjectType == Objects.CORRESPONDENCE)
                            {
                                oDataset = new DataSet();
                                // The correspondence lookup filters DOC_INFO by the literal column
                                // name IDOC_ID.
                                CSQLManager.MakeParm(ref oDataset, "IDOC_ID", DBManager.DataTypes.Int32, iObjectId.ToString(), DBManager.DBOperators.EqualTo);
                                //Issue Reported in Bug Id - WRENCH_15097
                                new CDBManager(ref moBaton).GetFieldValue(SQLBank.DOC_INFO.tbl, SQLBank.DOC_INFO.flds.DOC_WF_TEAM_ID, ref nWFID, oDataset);
                            }
                            else if (eObjectType == Objects.TASK)
                            {
                                oDataset = new DataSet();
                                CSQLManager.MakeParm(ref oDataset, SQLBank.WBS_DETAILS.flds.TASK_ID, DBManager.DataTypes.Int32, iObjectId.ToString(), DBManager.DBOperators.EqualTo);
                                new CDBManager(ref moBaton).GetFieldValue(SQLBank.WBS_DETAILS.tbl, SQLBank.WBS_DETAILS.flds.WF_TEAM_ID, ref nWFID, oDataset);
                            }
                            else if (eObjectType == Objects.PART)
                            {
                                oDataset = new DataSet();
                                CSQLManager.MakeParm(ref oDataset, SQLBank.CAD_LIT_PART_LINK.flds.PART_ID, DBManager.DataTypes.Int32, iObjectId.ToString(), DBManager.DBOperators.EqualTo);
                                // Parts read WORK_FLOW_TEAM_ID from PART_MASTER, filtered by the
                                // part id.
                                new CDBManager(ref moBaton).GetFieldValue(SQLBank.PART_MASTER.tbl, SQLBank.PART_MASTER.flds.WORK_FLOW_TEAM_ID, ref nWFID, oDataset);
                            }
                        }
                    }
                    else
                    {
                        // WF Tables have not been updated to have a wf team id for this object                                   
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 3, null));
                    }

                    // Zero and negative ids, including the -1 left when nothing was found, are all
                    // returned as 0.
                    if (nWFID > 0)
                        nReturn = nWFID;
                    else
                        nReturn = 0;
                }
                else
                {
                    // higher modules passing incorrect objectid                                    
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDataset = null;
                oDiag = null;
            }
            return nReturn;
        }

        /// <summary>
        /// To check if the wf owner can forward the wf
        /// </summary>
        /// <param name="iRunId"></param>
        /// <param name="iRouteId"></param>
        /// <param name="iSubRouteId"></param>
        /// <returns></returns>
        private bool CanForward(int iRunId, int iRouteId, int iSubRouteId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            bool bReturn = false;
            DataSet oDataset;
            List<string> oParam;
            int iSubRouteProgressMode;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // All three ids must be positive; otherwise message 2 is thrown.
                if (iRunId > 0 && iRouteId > 0 && iSubRouteId > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iRunId.ToString());
                    oParam.Add(iRouteId.ToString());
                    oParam.Add(iSubRouteId.ToString());
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    oDataset = new DataSet();
                    // Workflow query 30 takes the run, route and sub-route ids in that order.
                    oDataset = oDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, 30, oParam), false);
                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row's PROGRESS_MODE is used; text that does not parse
                        // becomes 0.
                        int.TryParse(oDataset.Tables[0].Rows[0]["PROGRESS_MODE"].ToString(), out iSubRouteProgressMode);
                        // Forwarding is allowed for every progress mode except WithoutOwnerAction.
                        if (iSubRouteProgressMode != (int)Workflow.Route.SubRoute.ProgressMode.WithoutOwnerAction)
                        {
                            bReturn = true;
                        }
                    }
                    else
                    {
                        // WF Tables have not been updated to contain required information                                   
                        throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    // higher modules passing incorrect input values                                  
                    throw new NucleusException(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDataset = null;
                oDiag = null;
                oParam = null;
            }
            return bReturn;
        }

        /// <summary>
        /// To return the user who allocated the wf stage
        /// </summary>
        /// <param name="iRunId"></param>
        /// <param name="iRoutingId"></param>
        /// <param name="rHeldBy"></param>
        /// <returns></returns>
        private ReturnCode GetStageHeldUser(int iRunId, int iRoutingId, ref string rHeldBy)
        {
            //Logger
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Returns GeneralError for invalid ids or a failed read, Fail when the stage holder is
            // blank, and Success with the trimmed holder name.
            ReturnCode enReturn = ReturnCode.GeneralError;
            DataSet oDataSet = null;
            string sHeldBy = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (iRunId > 0 && iRoutingId > 0)
                {
                    CSQLManager.MakeParm(ref oDataSet, SQLBank.WF_RUN_STAGE_STATUS_flds.RUN_ID, DBManager.DataTypes.Int32, iRunId.ToString(), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDataSet, SQLBank.WF_RUN_STAGE_STATUS_flds.ROUTING_ID, DBManager.DataTypes.Int32, iRoutingId.ToString(), DBManager.DBOperators.EqualTo);
                    // Only GeneralError counts as a failed read; any other code goes on to the
                    // blank check on sHeldBy.
                    if (((new CDBManager(ref moBaton)).GetFieldValue(SQLBank.WF_RUN_STAGE_STATUS.tbl, SQLBank.WF_RUN_STAGE_STATUS_flds.HELD_BY, ref sHeldBy, oDataSet)) != ReturnCode.GeneralError)
                    {
                        if (sHeldBy != null && sHeldBy.Trim().Length > 0)
                        {
                            // rHeldBy is changed only on success, so callers keep their own value
                            // on any other result.
                            rHeldBy = sHeldBy.Trim();
                            enReturn = ReturnCode.Success;
                        }
                        else
                        {
                            // Error in system - the routing has no value specified for update
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 141, null));
                            enReturn = ReturnCode.Fail;
                        }
                    }
                    else
                    {
                        // WF Tables have not been updated to contain required information                                   
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    // higher modules passing incorrect input values                                  
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are recorded in moBaton rather than rethrown, and the method returns
                // GeneralError.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                //Logger
                oDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                oDataSet = null;
                oDiag = null;
            }
            return enReturn;
        }


        #endregion
    }
}
