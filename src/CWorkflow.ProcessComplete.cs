/*
 * Marks a workflow run as finished in one pass: it validates the input row, finds or stores the
 * routing comment as message content, then queues SQL updates that close the run, its routing, its
 * assignments, its open objects and its revision and package revision records. The revision
 * numbers written by the last two updates come from GetRevisionDetails, which must succeed before
 * anything is executed. All queued statements go to the database in one ExecuteSQL call, and only
 * after that does the code refresh progress and activate robos for the completion stage. Every
 * early return and every exception yields ReturnCode.Failure, with a message added to
 * moBaton.Messages on most failure paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Configuration;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region ProcessComplete

        /// <summary>
        /// Reads RUN_ID, ROUTING_ID, ROUTING_SUB_ID and ROUTING_COMMENTS from the first row of
        /// INPUT_MAIN and returns Success only when the batched updates, the percentage update and
        /// every robo activation that must succeed have all gone through; oDsInput may be changed
        /// in place by gaining ROUTING_COMMENTS_ID.
        /// </summary>
        private CEnumerator.ReturnCode ProcessComplete(DataSet oDsInput)
        {
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);

            CDBManager oDBM = null;
            List<string> sParams = null;

            DataSet odsComments = null;
            List<string> sSQLs = new List<string>();
            List<int> iRobosActivate = new List<int>();

            DataSet odsRevs = null;
            DataTable odsWFTeamDetails;
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            int iNotesId = -1;
            int iNotesContentId = -1;
            int iWFStageId = -1;
            int iTeamId = -1;
            string sTimeStamp = string.Empty;
            string sSQLSet = string.Empty;
            bool bRoboInActivate = false;
            int iIntRevNo = -1;
            int iUserRevNo = -1;
            int iVersionNo = -1;

            CUtility oUtilj = new CUtility(ref moBaton);

            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null dataset, a missing INPUT_MAIN table or an empty table throws here; the
                // catch below turns this into a logged message and a Failure return, so callers
                // never see the exception.
                if ((oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0))
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2)));
                }

                // int.TryParse writes 0 into its out variable when parsing fails, so an empty or
                // non-numeric RUN_ID leaves iRunId at 0 rather than its initial -1;
                // GetRevisionDetails later rejects a run id of 0 or below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);

                oDBM = new CDBManager(ref moBaton);

                iNotesId = -1;
                // A DBNull value converts to an empty string, so a null comment column counts as
                // no comment and iNotesId stays -1, leaving RECEIVERS_COMMENTS_ID out of the
                // routing update.
                if (string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString()) == false)
                {
                    // A positive ROUTING_COMMENTS_ID already on the input row is reused as is, so
                    // calling again with the same dataset stores no second copy of the comment; a
                    // non-numeric value makes int.Parse throw into the catch block.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID") && string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) == false &&
                        int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                    {
                        iNotesId = int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                    }
                    else
                    {
                        odsComments = new DataSet();
                        sParams = new List<string>();
                        // The first parameter is the comment's length and the second its text with
                        // each single quote doubled so it can sit inside a quoted SQL literal; for
                        // example, a comment of it's gives length 4 and text it''s.
                        sParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                        sParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Replace("'", "''"));
                        odsComments = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 175, sParams), false);
                        if (odsComments != null && odsComments.Tables.Count > 0 && odsComments.Tables[0].Rows.Count > 0)
                        {
                            // The first row returned supplies the note id; if MESSAGE_CONTENT_ID
                            // cannot be parsed, iNotesId becomes 0 and the write-back below is
                            // skipped.
                            int.TryParse(odsComments.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out iNotesId);
                        }
                        else
                        {
                            // No stored content was returned, so a new id is drawn and the comment
                            // is inserted into MESSAGE_CONTENT_MASTER, tied to the run id with the
                            // workflow object type.
                            iNotesContentId = GetNextId(CEnumerator.Workflow.Identifiers.MESSAGE_CONTENT);
                            DataSet odsMesageContent = new DataSet();
                            CSQLManager.MakeParm(ref odsMesageContent, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNotesContentId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref odsMesageContent, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref odsMesageContent, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, iRunId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref odsMesageContent, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Objects.WORKFLOW).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            if (oDBM.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", odsMesageContent)) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BITM,26), "", -1, -1, "", (int)CEnumerator.Tools.RMSG);
                                // Returning here leaves the workflow untouched, since none of the
                                // run, routing or revision updates have been queued or run yet.
                                return CEnumerator.ReturnCode.Failure;
                            }
                            else
                            {
                                iNotesId = iNotesContentId;
                                oUtilj.ScheduledProcessRequest(iNotesContentId, CEnumerator.Objects.WORKFLOW, 3, 0);
                            }
                        }
                        // Saving the id back onto the input row lets ActivateRobos, which receives
                        // oDsInput, and any later call with the same dataset see the stored
                        // comment; AcceptChanges marks the row unchanged after the edit.
                        if (iNotesId > 0)
                        {
                            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID") == false)
                            {
                                oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                            }
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"] = iNotesId;
                            oDsInput.AcceptChanges();
                        }
                    }
                }

                // One timestamp is taken and shared by every update below, so the run, routing,
                // assignment and revision records all carry the same edit and close time.
                sTimeStamp = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.DATETIMESECOND, true, CEnumerator.Utilities.CustomDateFormat.None);

                sParams = null;


                //Complete workflow run.
                odsComments = null;
                // odsComments is reset to null before each group of MakeParm calls so each SET
                // clause is built only from its own columns, and each finished statement is
                // appended to sSQLs rather than run at once.
                CSQLManager.MakeParm(ref odsComments, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Workflow.RunStatus.COMPLETED).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "PERCENTAGE_PROGRESS", CEnumerator.DBManager.DataTypes.NUMBER, "100", CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                sSQLSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone,odsComments);
                sParams = new List<string>();
                sParams.Add(sSQLSet);
                sParams.Add(iRunId.ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1002, sParams));

                //Set Routing as complete
                odsComments = null;
                CSQLManager.MakeParm(ref odsComments, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.CollaborationOperations.SET_COMPLETE).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "OPERATION_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Workflow.RoutingStatus.ACTIVE).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // RECEIVERS_COMMENTS_ID is only set when a comment was supplied and an id was
                // found or stored; without a comment iNotesId is still -1 and the column is left
                // out.
                if (iNotesId != -1)
                    CSQLManager.MakeParm(ref odsComments, "RECEIVERS_COMMENTS_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNotesId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.NUMBER, "100", CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "CLOSED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                sSQLSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsComments);
                sParams = new List<string>();
                sParams.Add(sSQLSet);
                sParams.Add(iRunId.ToString());
                sParams.Add(iRoutingId.ToString());
                sParams.Add(iRoutingSubId.ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1004, sParams));

                //Set Assignment to complete
                odsComments = null;
                CSQLManager.MakeParm(ref odsComments, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Workflow.AssignmentStatus.COMPLETED).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.NUMBER, "100", CEnumerator.DBManager.DBOperators.EQUALTO);
                sSQLSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone,odsComments);
                sParams = new List<string>();
                sParams.Add(sSQLSet);
                sParams.Add(iRunId.ToString());
                sParams.Add(0.ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1009, sParams));

                //Make open objects as closed
                sParams = new List<string>();
                sParams.Add(iRunId.ToString());
                sParams.Add(iRoutingId.ToString());
                // This statement takes no SET clause, only the run and routing ids.
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 2029, sParams));

                    //Update VC's revisions for complete workflow
                odsRevs = new DataSet();
                iIntRevNo = -1;
                iUserRevNo = -1;
                iVersionNo = -1;
                // A Failure here returns before any queued statement has run. Success can still
                // come with zero rows, in which case all three revision numbers stay -1.
                if (GetRevisionDetails(iRunId, ref odsRevs) != CEnumerator.ReturnCode.Failure)
                {
                    if (odsRevs.Tables[0].Rows.Count > 0)
                    {
                        // Each number is parsed separately; an empty INT_USER_REV_NO or VERSION_NO
                        // parses to 0, which passes the >= 0 checks below and is written as 0. For
                        // example, INT_REV_NO 5 with a null VERSION_NO writes INT_REV_NO 5 and
                        // VERSION_NO 0.
                        int.TryParse(odsRevs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                        int.TryParse(odsRevs.Tables[0].Rows[0]["INT_USER_REV_NO"].ToString(), out iUserRevNo);
                        int.TryParse(odsRevs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                    }
                }
                else
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                odsComments = null;
                CSQLManager.MakeParm(ref odsComments, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.Workflow.RevisionStatus.COMPLETED).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "CLOSED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                // INT_REV_NO is written unconditionally, so when no revision row exists it is set
                // to -1, while the user revision and version columns are left out because they are
                // also -1.
                CSQLManager.MakeParm(ref odsComments, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                if (iUserRevNo >= 0)
                {
                    CSQLManager.MakeParm(ref odsComments, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                if (iVersionNo >= 0)
                {
                    CSQLManager.MakeParm(ref odsComments, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMBER, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                sSQLSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsComments);
                sParams = new List<string>();
                sParams.Add(sSQLSet);
                sParams.Add(iRunId.ToString());
                sParams.Add(iRoutingId.ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1003, sParams));

                    //Update packages rev status to complete as well
                odsComments = null;
                // The package revision update repeats the revision SET columns but takes its
                // status from a literal instead of the RevisionStatus enum, and passes 0 as its
                // second key like the assignment update.
                CSQLManager.MakeParm(ref odsComments, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, 4.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "CLOSED_ON", CEnumerator.DBManager.DataTypes.TEMPORAL, sTimeStamp, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref odsComments, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                if (iUserRevNo >= 0)
                {
                    CSQLManager.MakeParm(ref odsComments, "INT_USER_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, iUserRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                if (iVersionNo >= 0)
                {
                    CSQLManager.MakeParm(ref odsComments, "VERSION_NO", CEnumerator.DBManager.DataTypes.NUMBER, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                sSQLSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsComments);
                sParams = new List<string>();
                sParams.Add(sSQLSet);
                sParams.Add(iRunId.ToString());
                sParams.Add(0.ToString());
                sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1006, sParams));

                // All six queued statements are sent together in queue order; on failure nothing
                // after this point runs, so progress and robos are left untouched.
                oReturn = oDBM.ExecuteSQL(sSQLs);
                if (oReturn == CEnumerator.ReturnCode.Failure)
                {
                    return oReturn;
                }


                // The stage and team lookups happen only after the run is closed; iTeamId stays -1
                // when GetWFRunDetails returns null or no rows.
                iWFStageId = GetStageId(iRunId, iRoutingId);

                odsWFTeamDetails = new DataTable();
                odsWFTeamDetails = GetWFRunDetails(iRunId);
                if (odsWFTeamDetails != null && odsWFTeamDetails.Rows.Count > 0)
                {
                    int.TryParse(odsWFTeamDetails.Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                }
                //Update percentage
                if (UpdatePercentage(iRunId, -1, CEnumerator.Workflow.Operations.SET_COMPLETE) == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }

                // Call for available devices to activate
                if (RobosAvailable(iRunId, iTeamId, iWFStageId, CEnumerator.Workflow.RobosActivateOn.COMPLETE, ref iRobosActivate))
                {
                    for (int iUniqueId = 0; iUniqueId < iRobosActivate.Count; iUniqueId++)
                    {
                        // A failed activation aborts the loop only when ActivateRobos leaves
                        // bRoboInActivate false; the same flag variable is passed by ref for every
                        // id in the list.
                        if (ActivateRobos(iRobosActivate[iUniqueId], iRunId, iRoutingId, ref bRoboInActivate, CEnumerator.Workflow.RobosActivateOn.COMPLETE, oDsInput) == CEnumerator.ReturnCode.Failure && !bRoboInActivate)
                        {
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                oReturn = CEnumerator.ReturnCode.Success;
                return oReturn;
            }
            catch (Exception Ex)
            {
                sParams = new List<string>();
                sParams.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sParams), "", -1, -1, "");
                oReturn = CEnumerator.ReturnCode.Failure;
                return oReturn;
            }
            finally
            {
                // Runs after every return path, including the early ones, so the diagnosis end is
                // recorded whenever the start was.
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sParams = null;
                oDBM = null;
                oDsInput = null;
                odsComments = null;
                sSQLs = null;
                odsWFTeamDetails = null;
                iRobosActivate = null;
                oDebug = null;
                odsRevs = null;
            }
        }
        #endregion

        #region RevisionDetails

        /// <summary>
        /// Loads the revision rows for a run into the caller's dataset through ref and returns
        /// Success when at least one table comes back, even if it holds no rows, so callers must
        /// check the row count as ProcessComplete does; a run id of zero or below, a null result or
        /// a result with no tables adds a message and returns Failure.
        /// </summary>
        private CEnumerator.ReturnCode GetRevisionDetails(int iRunId, ref DataSet oDsRevisionData)
        {
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDebug = new CDiagnostics(ref moBaton);

            CDBManager oDBM = new CDBManager(ref moBaton);
            List<string> sParams = null;
            List<string> sStrings = null;

            try
            {
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A run id that failed to parse upstream arrives as 0 and is rejected here before
                // any query.
                if (iRunId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "", (int)CEnumerator.Tools.RMSG);
                    return oReturn;
                }

                oDBM = new CDBManager(ref moBaton);

                sParams = new List<string>();
                sParams.Add(iRunId.ToString());
                // The caller's dataset reference is replaced by the query result, so on the
                // no-table path below the caller may be left holding null.
                oDsRevisionData = oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 86, sParams),false);
                sStrings = new List<string>();
                // The word revision fills the placeholder of the common message 3 raised when no
                // data comes back.
                sStrings.Add("revision");
                if (oDsRevisionData == null || oDsRevisionData.Tables.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 3, sStrings), "", -1, -1, "", (int)CEnumerator.Tools.RMSG);
                    return oReturn;
                }

                oReturn = CEnumerator.ReturnCode.Success;
                return oReturn;
            }
            catch (Exception Ex)
            {
                // Exceptions are reported through module message 1 with the exception text and
                // turned into a Failure return.
                sStrings = new List<string>();
                sStrings.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sStrings), "", -1, -1, "");
                oReturn = CEnumerator.ReturnCode.Failure;
                return oReturn;
            }
            finally
            {
                // Closes the diagnosis started above on every return path, including the early
                // rejection of an invalid run id.
                oDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDebug = null;
                oDBM = null;
                sParams = null;
                sStrings = null;
            }
        }


        #endregion RevisionDetails
    }
}
