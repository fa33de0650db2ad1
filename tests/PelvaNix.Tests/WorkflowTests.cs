using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using Operations = Wrench_Shared.CEnumerator.Workflow.Operations;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using Delegation = Wrench_DataContract.Mail.Delegation;

namespace PelvaNix.Tests
{
    /// <summary>A document routed through a released workflow team by CWorkflow as the host calls it.</summary>
    public class WorkflowTests
    {
        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>The operation's input on the shape GetInputSchema gives it, with one INPUT_MAIN row of the given values.</summary>
        private static DataSet Input(CWorkflow oWorkflow, Operations eOperation, params (string, object)[] aoMain)
        {
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetInputSchema(eOperation, ref oInput));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            foreach ((string sColumn, object oValue) in aoMain)
            {
                oRow[sColumn] = oValue;
            }
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oInput;
        }

        /// <summary>ADMIN may run workflows on the documents of genealogy node 2, the node DocumentTests files them under.</summary>
        private static void GrantWorkflowRight(CBaton oBaton)
        {
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.iDocWorkflow);
        }

        [Fact]
        public void DocumentStartedOnAReleasedWorkflowHasItsRunAndFirstRouting()
        {
            string sToken = TestSession.Open(28000);
            int iTeamId = MasterSetupTests.NewTeam(sToken, Unique("Team"));
            AssertSucceeded(new GateWay.CMaster().ReleaseWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}", iTeamId.ToString())) } } } }));
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(28001, out CBaton oBaton);
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("WF"));
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            GrantWorkflowRight(oBaton);

            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource);
            // The start is committed and its assignment mail saved for its resource (mail operation 54, Operations.Route, whose
            // link settings WORKFLOW #107 reads). The run is kept under the document code (DOC) that CMail.GetMailSendApproveRejectButton reads it by, so the
            // mail link seeks the open routing entries sent to the workspace (SENT_TO_WS 2), which nothing writes.
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal("The routing details were not found.", Messages(oBaton));
            string sRunId = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1} AND OBJECT_TYPE = 'DOC'", iDocId.ToString(), iTeamId.ToString()).ToString();
            string sMails = "SELECT string_agg(R.MAIL_TO || ':' || B.SUBJECT, ' | ' ORDER BY B.MAIL_ID) FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = {0} AND B.OBJECT_TYPE = 0 AND B.OPERATION_ID = 54";
            Assert.Equal("ADMIN:Document " + Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()) + " has been assigned to you in its workflow by Administrator.", Scalar(sMails, iDocId.ToString()));
            // A second start on the document, which has its run, is refused (WORKFLOW 28).
            oBaton.Messages.Clear();
            DataSet oAgain = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Again"), ("MAIL_REQUIRED", 0));
            oAgain.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAgain));
            Assert.Contains("A workflow has already been started on the document.", Messages(oBaton));
            // An operation given no INPUT_MAIN is refused with its text (PRJ 2, inside PRJ 1's caught failure).
            oBaton.Messages.Clear();
            DataSet oNoInput = new DataSet();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oNoInput));
            Assert.Equal("The workflow operation failed: The input of the workflow operation is missing.", Messages(oBaton));
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            DataRow oSent = Assert.Single(oRouting.Tables[0].AsEnumerable());
            Assert.Equal(("ADMIN", "ADMIN", 1, "Please check"), (oSent["SENT_BY"].ToString(), oSent["SENT_TO"].ToString(), Convert.ToInt32(oSent["SENT_TO_STAGE_ID"]), oSent["ROUTING_COMMENTS"].ToString()));
            DataSet oSentItems = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetSentItems("ADMIN", 0, "", ref oSentItems));
            Assert.Equal(iDocId, Convert.ToInt32(Assert.Single(oSentItems.Tables[0].Select("RUN_ID = " + sRunId))["OBJECT_ID"]));
            // A row count above 0 keeps that many (its "TOP n" field list is a LIMIT).
            Assert.Equal(ReturnCode.Success, oWorkflow.GetSentItems("ADMIN", 1, "", ref oSentItems));
            Assert.Single(oSentItems.Tables[0].AsEnumerable());
            Assert.Equal(ReturnCode.Success, oWorkflow.GetSentItems("ADMIN", 10, "", 1, ref oSentItems, " AND WFRH.RUN_ID = " + sRunId));
            Assert.Equal(iDocId, Convert.ToInt32(Assert.Single(oSentItems.Tables[0].AsEnumerable())["OBJECT_ID"]));
            DataResponse oResources = oWorkflow.GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "LOGIN_NAME", PROPERTY_VALUE = "ADMIN", OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String } } });
            Assert.Equal(new[] { ("Check", "ADMIN"), ("Approve", "ADMIN") }, oResources.DataList["WF_RESOURCE_LIST"].Where(r => Field(r, "RUN_ID").ToString() == sRunId).Select(r => (Field(r, "STAGE_NAME").ToString(), Field(r, "LOGIN_NAME").ToString())));
            Assert.Null(oWorkflow.GetWFRunStageResourceList(null));
            Assert.Contains("missing a required value", Messages(oBaton));
            Assert.Equal(iTeamId, Convert.ToInt32(Scalar("SELECT DOC_WF_TEAM_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString())));
            // The routed document counts in the workspace of the login it was sent to and by (MOD_WRENCH #62 reads runs under DOC).
            Assert.Equal(ReturnCode.Success, oDocument.GetDocumentWorkspaceCount("ADMIN", "", "IDOC_ID = " + iDocId, ref oRouting));
            Assert.Equal(("1", "1"), (oRouting.Tables[0].Rows[0]["ACTIONS_COUNT"].ToString(), oRouting.Tables[0].Rows[0]["FORWARD_COUNT"].ToString()));

            // The comment log of the document: its routings with their comments, their cycles, and one routing's details.
            DataResponse oLog = oWorkflow.GetWFCommentLogList(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = (long)iDocId }, new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = 0L } } });
            List<BaseDataType> oLogged = Assert.Single(oLog.DataList["WF_COMMENT_LOG_LIST"]);
            Assert.Equal((sRunId, 1, "Please check"), (Field(oLogged, "RUN_ID").ToString(), Convert.ToInt32(Field(oLogged, "CYCLE")), Field(oLogged, "ROUTING_COMMENTS").ToString()));
            DataResponse oCycles = oWorkflow.GetWFCommentLogList(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = (long)iDocId }, new ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = 0L }, new ObjectProperty { PROPERTY = "OBJECT_PROPERTIES", PROPERTY_VALUE = 2 } } });
            Assert.Equal(sRunId, Field(Assert.Single(oCycles.DataList["WF_COMMENT_LOG_LIST_CYCLES"]), "RUN_ID").ToString());
            DataResponse oLogDetails = oWorkflow.GetWFCommentLogDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "ROUTING_ID", PROPERTY_VALUE = Convert.ToInt64(Field(oLogged, "ROUTING_ID")) }, new ObjectProperty { PROPERTY = "WF_OPERATION_ID", PROPERTY_VALUE = Convert.ToInt64(Field(oLogged, "WF_OPERATION_ID")) }, new ObjectProperty { PROPERTY = "SENT_DATE", PROPERTY_VALUE = Convert.ToDateTime(Field(oLogged, "SENT_DATE")) } } });
            Assert.True(oLogDetails != null && oLogDetails.DataList.ContainsKey("WF_COMMENT_LOG_DETAILS"), Messages(oBaton));
            Assert.Equal(("ADMIN", "Please check"), (Field(Assert.Single(oLogDetails.DataList["WF_COMMENT_LOG_DETAILS"]), "SENT_TO").ToString(), Field(oLogDetails.DataList["WF_COMMENT_LOG_DETAILS"][0], "ROUTING_COMMENTS").ToString()));
            Assert.Null(oWorkflow.GetWFCommentLogDetails(null));
            // Operations 4, 5 and 6 read the routing's entries (4 and 5 at their sent date) with their comments; 11 only entries of that operation.
            foreach (long lOperation in new[] { 4L, 5L, 6L, 11L })
            {
                DataResponse oOperationDetails = oWorkflow.GetWFCommentLogDetails(new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "ROUTING_ID", PROPERTY_VALUE = Convert.ToInt64(Field(oLogged, "ROUTING_ID")) }, new ObjectProperty { PROPERTY = "WF_OPERATION_ID", PROPERTY_VALUE = lOperation }, new ObjectProperty { PROPERTY = "SENT_DATE", PROPERTY_VALUE = Convert.ToDateTime(Field(oLogged, "SENT_DATE")) } } });
                Assert.True(oOperationDetails != null, Messages(oBaton));
                List<List<BaseDataType>> oEntries = oOperationDetails.DataList != null && oOperationDetails.DataList.ContainsKey("WF_COMMENT_LOG_DETAILS") ? oOperationDetails.DataList["WF_COMMENT_LOG_DETAILS"] : new List<List<BaseDataType>>();
                Assert.Equal(lOperation == 11L ? "" : "ADMIN/Please check", string.Join(";", oEntries.Select(e => Field(e, "SENT_TO") + "/" + Field(e, "ROUTING_COMMENTS"))));
            }

            // Routing on to the approve stage locks the run and is refused: ValidateSend routes a document only when it is
            // Confirmed or Obsolete, and a new document is WorkInProgress. The routing stays open at the check stage.
            DataSet oRoute = RouteToApprove(oWorkflow, sRunId, oSent);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ROUTE, ref oRoute));
            Assert.Contains("cannot be routed on in its present status", Messages(oBaton));

            // Confirmed through UpdateDocument, the document passes the status check and the stage, mandatory-details, link and
            // checklist checks behind it, and a run with no BOM view links past the BOM check (WORKFLOW #6@CWorkflow.ValidateSend): it is routed on.
            SetStatus(oBaton, iDocId.ToString(), (int)CEnumerator.Document.Status.Confirmed);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ROUTE, ref oRoute) != ReturnCode.Failure, Messages(oBaton));
            // Past the commit the route reads the stage resources (ModGeneric #5@CWorkflow.GetSentItems) and the routed object (OWM #1), and its
            // mail, about the run's object, is saved for the stage's resource; as the start's, its link finds no entry sent to the workspace.
            Assert.Equal("The routing details were not found.", Messages(oBaton));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = {0} AND B.OBJECT_TYPE = 0 AND B.OPERATION_ID = 54 AND R.MAIL_TO = 'ADMIN'", iDocId.ToString())));
            // The check stage's routing is closed and the document waits at the approve stage, read back by GetRoutingDetails.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT STAGE_ID FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STATUS = 0", sRunId)));
            // Its entry is no longer among the document's active stages (WF_RUN_STAGES, WORKFLOW #2029@CWorkflow.ProcessRoute).
            Assert.Equal("0", Scalar("SELECT string_agg(IS_ACTIVE::text, ',') FROM WF_RUN_STAGES WHERE RUN_ID = {0} AND SENT_TO_STAGE_ID = 1", sRunId).ToString());
            DataSet oRouted = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouted));
            Assert.Contains(oRouted.Tables[0].AsEnumerable(), r => Convert.ToInt32(r["SENT_TO_STAGE_ID"]) == 2 && r["SENT_TO"].ToString() == "ADMIN" && r["SENT_BY"].ToString() == "ADMIN");
            // The send is written to the operation log, one row per entry it opened (WORKFLOW #1/#7/#9@CWorkflow.LogOperation).
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM OPERATION_LOG WHERE RUN_ID = {0} AND DESCRIPTION LIKE '%sent to the stage ''Approve''.'", sRunId)));

            // The run, started (Active), may be held only while its document is pending or active: a confirmed one is refused.
            oBaton.Messages.Clear();
            DataSet oHold = Input(oWorkflow, Operations.RUN_HOLD, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "On hold"));
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_HOLD, ref oHold));
            Assert.Equal("The Document cannot be held, resumed or forwarded in its present status.", Messages(oBaton));

            // Completed at the approve stage (the design's end stage), the run is complete at 100% and the routing is closed,
            // read back by GetRoutingDetails, with no message (its input names no resource to mail). A second completion is refused.
            oBaton.Messages.Clear();
            DataRow oAtApprove = oRouted.Tables[0].AsEnumerable().Last(r => Convert.ToInt32(r["SENT_TO_STAGE_ID"]) == 2);
            DataSet oComplete = Input(oWorkflow, Operations.RUN_COMPLETE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oAtApprove["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oAtApprove["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Approved"));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_COMPLETE, ref oComplete) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal("", Messages(oBaton));
            Assert.Equal(("4", "100.00"), (Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString(), Scalar("SELECT PERCENTAGE_PROGRESS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString()));
            DataSet oCompleted = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oCompleted));
            Assert.Equal(1, Convert.ToInt32(oCompleted.Tables[0].Select("ROUTING_SUB_ID = " + oAtApprove["ROUTING_SUB_ID"]).Single()["STATUS"]));
            // The completion is written to the operation log (WORKFLOW #5/#7@CWorkflow.LogOperation) with the document and the stage it was completed in.
            Assert.Equal("Document  " + Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()) + " is Completed by user ADMIN in the stage Approve", Scalar("SELECT DESCRIPTION FROM OPERATION_LOG WHERE RUN_ID = {0} AND ROUTING_SUB_ID = {1} AND DESCRIPTION LIKE '%Completed%'", sRunId, oAtApprove["ROUTING_SUB_ID"].ToString()).ToString());
            oBaton.Messages.Clear();
            oComplete = Input(oWorkflow, Operations.RUN_COMPLETE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oAtApprove["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oAtApprove["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Again"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_COMPLETE, ref oComplete));
            Assert.Equal("The workflow run is not active: it is closed or cancelled.", Messages(oBaton));
            // Nor is the ended run forwarded (WORKFLOW 8@CWorkflow.ValidateForward).
            oBaton.Messages.Clear();
            DataSet oLate = Input(oWorkflow, Operations.RUN_FORWARD, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oAtApprove["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oAtApprove["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Late"));
            oLate.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, DBNull.Value);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oLate));
            Assert.Equal("The workflow run is not active: it is closed or cancelled.", Messages(oBaton));
        }

        /// <summary>
        /// A GetWFRunStageResourceList filter on a number column: MakeFilterCondition writes RUN_ID = N'...', which PostgreSQL
        /// compares as SQL Server does through the T-SQL comparison operators of db/schema.sql; it finds the run and not its neighbour. Each spelling of one operator filters alike.
        /// </summary>
        [Fact]
        public void StageResourceListFilteredOnANumberColumnFindsThatRunOnly()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(Open(66900), ref bIdle));
            string sRunId = Scalar("INSERT INTO WF_RUN (RUN_ID) SELECT greatest(coalesce(max(RUN_ID), 0) + 1, 66900001) FROM WF_RUN RETURNING RUN_ID").ToString();
            Scalar("INSERT INTO WF_RUN (RUN_ID) VALUES ({0}::int + 1)", sRunId);
            Scalar("INSERT INTO WF_RUN_STAGE_RES_LIST (RUN_ID, STAGE_ID, LOGIN_NAME, SEQUENCE) VALUES ({0}::int, 1, 'ADMIN', 1), ({0}::int + 1, 1, 'ADMIN', 1)", sRunId);
            DataResponse oResources = new CWorkflow(ref oBaton).GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = sRunId, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } });
            Assert.True(oResources != null, Messages(oBaton));
            Assert.Equal(sRunId, Field(Assert.Single(oResources.DataList["WF_RESOURCE_LIST"]), "RUN_ID").ToString());

            // Each spelling of one operator reads alike: EQUALS is EqualTo's "=", BeginsWith is Starting's LIKE 'x%' (they had built nothing).
            string sLogin = Unique("R2");
            Scalar("INSERT INTO WF_RUN_STAGE_RES_LIST (RUN_ID, STAGE_ID, LOGIN_NAME, SEQUENCE) VALUES ({0}::int, 1, {1}, 2), ({0}::int + 1, 1, {1}, 2)", sRunId, sLogin + "X");
            oResources = new CWorkflow(ref oBaton).GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> {
                new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = sRunId, OPERATOR = (int)CEnumerator.Utilities.Operator.EQUALS, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER },
                new FilterCriteria { CONDITION_START1 = "AND", PROPERTY = "LOGIN_NAME", PROPERTY_VALUE = sLogin, OPERATOR = (int)CEnumerator.Utilities.Operator.BeginsWith, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String } } });
            Assert.True(oResources != null, Messages(oBaton));
            Assert.Equal(sLogin + "X", Field(Assert.Single(oResources.DataList["WF_RESOURCE_LIST"]), "LOGIN_NAME").ToString());

            // An operator no spelling has is refused with its text (Operations 198, which had none).
            new CWorkflow(ref oBaton).GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = sRunId, OPERATOR = 40, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } });
            Assert.Contains("The operator of a filter condition is not valid.", Messages(oBaton));
        }

        /// <summary>A stage resource list asked with a filter operator that has no spelling is refused with its text and a failed process status.</summary>
        [Fact]
        public void StageResourceListWithAnUnknownOperatorEndsFailed()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(Open(66901), ref bIdle));
            new CWorkflow(ref oBaton).GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = "1", OPERATOR = 40, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } });
            Assert.Contains("The operator of a filter condition is not valid.", Messages(oBaton));
            Assert.Equal((int)ReturnCode.Failure, oBaton.Messages.ProcessStatus);
        }

        /// <summary>
        /// The comment log details of a routing asked for cycle 0, which no query reads, are an empty answer without error; asked
        /// with a filter operator that has no spelling, they are refused with its text and a failed process status.
        /// </summary>
        [Fact]
        public void CommentLogDetailsOfCycleZeroAreEmptyAndAnUnknownOperatorEndsFailed()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(Open(66902), ref bIdle));
            List<ObjectProperty> oCycleZero = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "ROUTING_ID", PROPERTY_VALUE = 1L }, new ObjectProperty { PROPERTY = "WF_OPERATION_ID", PROPERTY_VALUE = 6L }, new ObjectProperty { PROPERTY = "CYCLE", PROPERTY_VALUE = 0L } };
            Assert.NotNull(new CWorkflow(ref oBaton).GetWFCommentLogDetails(new DataRequest { objectProperties = oCycleZero }));
            Assert.Equal("", Messages(oBaton));
            Assert.Equal((int)ReturnCode.Success, oBaton.Messages.ProcessStatus);
            new CWorkflow(ref oBaton).GetWFCommentLogDetails(new DataRequest { objectProperties = oCycleZero.Take(2).ToList(), filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "SENT_TO", PROPERTY_VALUE = "ADMIN", OPERATOR = 40, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.String } } });
            Assert.Contains("The operator of a filter condition is not valid.", Messages(oBaton));
            Assert.Equal((int)ReturnCode.Failure, oBaton.Messages.ProcessStatus);
        }

        /// <summary>
        /// Once the team is changed, CProjects.RefreshWorkflow finds each of the project's documents running on
        /// the team whose open stage lacks the team stage's new user (PROJECTS #29-#33, DB_BIZLOGIC #125-#128/#33) and hands
        /// them to WFProcess EW_REFRESHWORKFLOW (modify stage resources), which passes its checks and stops in
        /// ProcessModifyStageResource; an input without its project is refused.
        /// </summary>
        [Fact]
        public void ProjectWorkflowRefreshGivesRunningDocumentsTheTeamsNewResources()
        {
            string sToken = TestSession.Open(63600);
            int iTeamId = MasterSetupTests.NewTeam(sToken, Unique("Team"));
            AssertSucceeded(new GateWay.CMaster().ReleaseWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}", iTeamId.ToString())) } } } }));
            CBaton oAdmin = ProjectTests.SignedIn(63601);
            int iOrderId = ProjectTests.CreatedProject(oAdmin, ProjectTests.ProjectNode(63600, oAdmin), Unique("P"));
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(63602, out CBaton oBaton);
            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            List<string> asRunIds = new List<string>();
            GrantWorkflowRight(oBaton);
            string[] asDocNos = { Unique("RF"), Unique("RF") };
            foreach (string sDocNo in asDocNos)
            {
                DataSet oAdd = DocumentTests.AddInput(oDocument, sDocNo);
                Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
                int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
                TestSession.Query("UPDATE DOC_INFO SET ORDER_ID = {0}::int WHERE IDOC_ID = {1}::int RETURNING IDOC_ID", iOrderId.ToString(), iDocId.ToString());
                DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
                oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource);
                oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource);
                // The second document is started through WFProcess, which runs the operation per process and writes its status back.
                Assert.True((asRunIds.Count == 0 ? oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) : oWorkflow.WFProcess(Operations.RUN_ASSIGN, ref oAssign)) != ReturnCode.Failure, Messages(oBaton));
                Assert.True(asRunIds.Count == 0 || Convert.ToInt32(oAssign.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"]) != (int)ReturnCode.Failure);
                asRunIds.Add(Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1}", iDocId.ToString(), iTeamId.ToString()).ToString());
            }

            // The team's first stage is given the runs' ADMIN and a second user.
            string sNewUser = Unique("RF");
            int iNewUser = NewUser(sNewUser);
            TestSession.Query("INSERT INTO WF_TEAM_RES_DET (WF_TEAM_ID, STAGE_ID, USER_ID, SEQUENCE) VALUES ({0}::int, 1, {1}::int, 1), ({0}::int, 1, {2}::int, 2) RETURNING WF_TEAM_ID", iTeamId.ToString(), Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", "ADMIN").ToString(), iNewUser.ToString());

            oBaton.Messages.Clear();
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oRefresh = ProjectTests.ProjectInput(oProjects.GetSchemaRefreshWorkflow(), iOrderId);
            Assert.True(oProjects.RefreshWorkflow(ref oRefresh) == ReturnCode.Success, Messages(oBaton));
            // The stage-resource change (ProcessModifyStageResource, WORKFLOW #20109-#20130@CWorkflow.ProcessModifyStageResource) gives each running document's stage the new user.
            Assert.Equal(asDocNos.Length, Convert.ToInt64(Scalar("SELECT count(DISTINCT RUN_ID) FROM WF_RUN_STAGE_RES_LIST WHERE LOGIN_NAME = {0}", sNewUser)));

            oBaton.Messages.Clear();
            DataSet oEmpty = oProjects.GetSchemaRefreshWorkflow();
            Assert.Equal(ReturnCode.Error, oProjects.RefreshWorkflow(ref oEmpty));
            Assert.NotEmpty(Messages(oBaton));
        }

        /// <summary>
        /// A released team and a new document (its add input given to fnAdd first) that ADMIN may run workflows on, not yet started.
        /// </summary>
        private static (CDocument, CWorkflow, CBaton, int, int, DataSet) Ready(int iLoginId, Action<CDocument, DataSet> fnAdd = null)
        {
            string sToken = TestSession.Open(iLoginId);
            int iTeamId = MasterSetupTests.NewTeam(sToken, Unique("Team"));
            AssertSucceeded(new GateWay.CMaster().ReleaseWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}", iTeamId.ToString())) } } } }));
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(iLoginId + 1, out CBaton oBaton);
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("WF"));
            fnAdd?.Invoke(oDocument, oAdd);
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            GrantWorkflowRight(oBaton);
            return (oDocument, new CWorkflow(ref oBaton), oBaton, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]), iTeamId, oAdd);
        }

        /// <summary>The RUN_ROUTE input that sends the run's routing entry oSent on to the approve stage (2), to ADMIN as its resource and its owner.</summary>
        internal static DataSet RouteToApprove(CWorkflow oWorkflow, string sRunId, DataRow oSent)
        {
            DataSet oRoute = Input(oWorkflow, Operations.RUN_ROUTE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])));
            DataRow oStage = oRoute.Tables["INPUT_STAGES"].NewRow();
            oStage["PROCESS_ID"] = 1;
            oStage["STAGE_ID"] = 2;
            oStage["ROUTING_COMMENTS"] = "Checked, please approve";
            oRoute.Tables["INPUT_STAGES"].Rows.Add(oStage);
            // The stage's resource, its owner (ValidateDataSend asks every stage routed to for one).
            foreach (CEnumerator.Workflow.ResourceType eType in new[] { CEnumerator.Workflow.ResourceType.OwnerRole })
            {
                DataRow oResource = oRoute.Tables["INPUT_RESOURCES"].NewRow();
                oResource["PROCESS_ID"] = 1;
                oResource["STAGE_ID"] = 2;
                oResource["LOGIN_NAME"] = "ADMIN";
                oResource["RESOURCE_TYPE"] = (int)eType;
                oResource["SEQUENCE"] = 1;
                oRoute.Tables["INPUT_RESOURCES"].Rows.Add(oResource);
            }
            return oRoute;
        }

        /// <summary>A document started on a released team (as the routing test starts one; fnReady given it first), with its run id.</summary>
        internal static (CDocument, CWorkflow, CBaton, int, string) Started(int iLoginId, Action<CDocument, DataSet> fnAdd = null, Action<CBaton, int> fnReady = null)
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, int iTeamId, DataSet _) = Ready(iLoginId, fnAdd);
            fnReady?.Invoke(oBaton, iDocId);
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource);
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) != ReturnCode.Failure, Messages(oBaton));
            string sRunId = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1}", iDocId.ToString(), iTeamId.ToString()).ToString();
            // The start is logged against the routing it opened (WORKFLOW #2@CWorkflow.LogOperation).
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM OPERATION_LOG L JOIN WF_RUN_STAGE_STATUS S ON S.ROUTING_ID = L.ROUTING_ID AND S.RUN_ID = L.RUN_ID WHERE L.RUN_ID = {0}", sRunId)));
            return (oDocument, oWorkflow, oBaton, iDocId, sRunId);
        }

        /// <summary>The document's status written by UpdateDocument, the entry that writes it.</summary>
        internal static void SetStatus(CBaton oBaton, string sDocId, int iStatus)
        {
            DataSet oUpdate = new CDocument(ref oBaton).GetSchemaUpdateDocument();
            DataRow oRow = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = "1";
            oRow["IDOC_ID"] = sDocId;
            oRow["DOC_STATUS"] = iStatus.ToString();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oRow);
            Assert.True(new CDocument(ref oBaton).UpdateDocument(oUpdate) == ReturnCode.Success, Messages(oBaton));
        }

        /// <summary>A document started on a released team, set to a status, with its run's routing (GetRoutingDetails).</summary>
        private static (CWorkflow, CBaton, string, DataSet) StartedAt(int iLoginId, CEnumerator.Document.Status eStatus)
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(iLoginId);
            SetStatus(oBaton, iDocId.ToString(), (int)eStatus);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            return (oWorkflow, oBaton, sRunId, oRouting);
        }

        [Fact]
        public void ObsoleteFlushesTheDocumentsRunningWorkflow()
        {
            // Registered without its file (IS_PHYSICAL_FILE_AVAILABLE 0), as the revise of Revoke then makes the new revision's file record.
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(63700, (d, a) => a.Tables["INPUT_MAIN"].Rows[0]["IS_PHYSICAL_FILE_AVAILABLE"] = 0);
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.Obsolete);
            oBaton.Messages.Clear();
            DataSet oObsolete = oDocument.GetSchemaObsolete();
            oObsolete.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "Superseded");
            Assert.True(oDocument.Obsolete(oObsolete) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("", Messages(oBaton));

            // The run is flushed: its routing entries are closed (GetRoutingDetails), it ends with no progress, and its routing is
            // kept as the object's first cycle (SaveOldRoutingDetails); the flush is logged. The document is obsolete.
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal(new[] { 1 }, oRouting.Tables[0].AsEnumerable().Select(r => Convert.ToInt32(r["STATUS"])).Distinct());
            Assert.Equal(("4", "0.00"), (Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString(), Scalar("SELECT PERCENTAGE_PROGRESS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString()));
            Assert.Equal(("1", "Check", "Please check"), (Scalar("SELECT max(CYCLE) FROM WF_RUN_ROUTING_HISTORY_REV WHERE RUN_ID = {0}", sRunId).ToString(), Scalar("SELECT STAGE_NAME FROM WF_RUN_ROUTING_HISTORY_REV WHERE RUN_ID = {0} AND SL_NO = 0", sRunId).ToString(), Scalar("SELECT ROUTING_COMMENTS FROM WF_RUN_ROUTING_HISTORY_REV WHERE RUN_ID = {0} AND SL_NO = 0", sRunId).ToString()));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT count(*) FROM WF_RUN_STAGE_RES_LIST_PRES WHERE RUN_ID = {0}", sRunId)));
            Assert.Null(Scalar("SELECT RUN_ID FROM WF_RUN_STAGES WHERE RUN_ID = {0}", sRunId));
            Assert.NotNull(Scalar("SELECT DESCRIPTION FROM OPERATION_LOG WHERE RUN_ID = {0} AND DESCRIPTION LIKE '%Flushed%'", sRunId));
            DataSet oDetails = null;
            Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal((((int)CEnumerator.Document.Status.Obsolete).ToString(), "Superseded"), (oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_STATUS"].ToString(), oDetails.Tables["DOC_DETAILS"].Rows[0]["OBSOLETE_COMMENTS"].ToString()));

            // An obsolete document is not made obsolete again.
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oDocument.Obsolete(oObsolete));
            Assert.Contains("released or obsoleted", Messages(oBaton));

            // Revoked (with the right to handle obsolete documents on the node, the one right CSecurity.GetSecurityAccessFieldBasedOnStatus asks of an obsolete
            // document), it is revised back to the status it had when made obsolete: both revisions are listed, the obsolete one
            // kept with the revoke's comment.
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.Obsolete, (int)CEnumerator.Document.Security.HandleObsolete);
            DataSet oRevoke = oDocument.GetSchemaRevoke();
            oRevoke.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "Needed again");
            oBaton.Messages.Clear();
            Assert.True(oDocument.Revoke(oRevoke) == ReturnCode.Success, Messages(oBaton));
            DataSet oRevisions = null;
            Assert.True(oDocument.GetDocumentRevisions(new[] { iDocId }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "0/" + (int)CEnumerator.Document.Status.Obsolete + "/0", "1/" + oDetails.Tables["DOC_DETAILS"].Rows[0]["STATUS_ON_OBSOLETE"] + "/1" }, oRevisions.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Select(r => r["INT_REV_NO"] + "/" + r["DOC_STATUS"] + "/" + r["IS_CURRENT"]));
            Assert.StartsWith("Revoked from obsolete status", oRevisions.Tables["DOC_DETAILS"].Rows[0]["REVISION_REMARKS"].ToString());
            Assert.Equal("Needed again", Scalar("SELECT REVOKE_COMMENTS FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
        }

        [Fact]
        public void ActiveDocumentsRunIsHeldResumedAndForwarded()
        {
            // An active document passes RUN_HOLD's status rule (only pending or active ones are held) and its recipient holds
            // the open routing step (ProcessHold: the routing held by him, the entry's held details, a WF_RUN_HELD row).
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet oRouting) = StartedAt(63702, CEnumerator.Document.Status.Active);
            DataRow oSent = oRouting.Tables[0].Rows[0];
            oBaton.Messages.Clear();
            DataSet oHold = Input(oWorkflow, Operations.RUN_HOLD, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "On hold"));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_HOLD, ref oHold) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal(("1", "ADMIN"), (Scalar("SELECT IS_HELD FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString(), Scalar("SELECT HELD_BY FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString()));
            Assert.EndsWith("for On hold", Scalar("SELECT HELD_DETAILS FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString());
            // A second hold is refused: the stage is on hold already.
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_HOLD, ref oHold));
            Assert.Equal("The workflow stage is on hold already, held by ADMIN.", Messages(oBaton));

            // Nor is its stage held (RUN_DE_ACTIVATE_STAGE reads the run, BIZ_WORKFLOW #3): only a sequential workflow's, a type
            // GetWorkflowType never answers; an unknown run is refused.
            oBaton.Messages.Clear();
            DataSet oHoldStage = Input(oWorkflow, Operations.RUN_DE_ACTIVATE_STAGE, ("RUN_ID", int.Parse(sRunId)), ("STAGE_ID", 1));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_DE_ACTIVATE_STAGE, ref oHoldStage));
            Assert.Equal("Holding a stage is possible only on a sequential workflow: this workflow is not sequential.", Messages(oBaton));
            oBaton.Messages.Clear();
            oHoldStage.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"] = 999999;
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_DE_ACTIVATE_STAGE, ref oHoldStage));
            Assert.Equal("The workflow run was not found, or the type of its object is not known.", Messages(oBaton));

            // RUN_RESUME reads the run's object (BIZ #1@CWorkflow.ValidateRegret) and resumes only an approved or released document.
            oBaton.Messages.Clear();
            DataSet oResume = Input(oWorkflow, Operations.RUN_RESUME, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Resumed"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_RESUME, ref oResume));
            Assert.Equal("The Document is not in a state that allows this workflow operation.", Messages(oBaton));
            // An approved one (DOC_STATUS 1, as CDocument.ValidateDeleteAssoDocument reads it) is resumed by the user who held it (ProcessResume: the
            // routing no longer held, the hold's duration and end kept on its entry and its WF_RUN_HELD row).
            // (UpdateDocument writes it; an active document is edited with the work-in-progress right, CSecurity.GetSecurityAccessFieldBasedOnStatus.)
            string sDoc = Scalar("SELECT OBJECT_ID FROM WF_RUN WHERE RUN_ID = {0}::int", sRunId).ToString();
            SetStatus(oBaton, sDoc, 1);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_RESUME, ref oResume) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal(("0", ""), (Scalar("SELECT IS_HELD FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString(), Scalar("SELECT coalesce(HELD_BY, '') FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString()));
            Assert.Contains(" To : ", Scalar("SELECT HELD_DETAILS FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString());
            Assert.NotNull(Scalar("SELECT HELD_TO FROM WF_RUN_HELD WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()));
            // A resume of a routing no longer held is refused (BIZ 52).
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_RESUME, ref oResume));
            Assert.Equal("The workflow of the document is not on hold: only a held workflow is resumed.", Messages(oBaton));
            // Made active again through UpdateDocument, which edits a document of status 1 (transmittal released) with that status's right.
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.EditTransmittalReleased);
            SetStatus(oBaton, sDoc, (int)CEnumerator.Document.Status.Active);
            GrantOnNode(oBaton, 2, "ADMIN", -(int)CEnumerator.Document.Security.EditTransmittalReleased);

            // Acknowledging has its own status rule: only a draft or revised document is acknowledged.
            oBaton.Messages.Clear();
            DataSet oAck = Input(oWorkflow, Operations.RUN_ACK, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Seen"));
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_ACK, ref oAck));
            Assert.Equal("The Document cannot be acknowledged in its present status.", Messages(oBaton));

            // The routing passes ValidateForward's status rule and CanForward (its entry's PROGRESS_MODE, WORKFLOW #30@CWorkflow.GetWFResources);
            // a forward to the user himself is refused and nothing is written.
            oBaton.Messages.Clear();
            DataSet oForward = Input(oWorkflow, Operations.RUN_FORWARD, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "For you"));
            oForward.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, DBNull.Value);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward));
            Assert.StartsWith("The document cannot be forwarded to yourself (", Messages(oBaton));
            // Nor is one planned for another user in the past, nor one whose alert date has passed (WF_MsgId 6 and 5 of ValidateForward).
            string sOther = Unique("FWD");
            // (An id of this test's range, apart from the serial ids other classes' users take and the ids CreateUser counts out.)
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES (70812, {0}, {0}) RETURNING USER_ID", sOther);
            oForward.Tables["INPUT_RESOURCES"].Rows[0]["LOGIN_NAME"] = sOther;
            oForward.Tables["INPUT_RESOURCES"].Rows[0]["PLAN_DATE"] = DateTime.Today.AddDays(-1);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward));
            Assert.Equal("The plan date of a resource is in the past.", Messages(oBaton));
            oForward.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"] = DateTime.Today.AddDays(-1);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward));
            Assert.Equal("The alert date of the forward is in the past.", Messages(oBaton));
            // Nor one to a disabled user (LOGIN 1@CWorkflow.ValidateForward).
            Query("UPDATE USER_MSTR SET USERDISABLED = 1 WHERE LOGIN_NAME = {0} RETURNING USER_ID", sOther);
            oForward.Tables["INPUT_MAIN"].Rows[0]["ALERT_DATE"] = DBNull.Value;
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward));
            Assert.Equal("The user " + sOther + " is disabled: work is not forwarded to a disabled user.", Messages(oBaton));
            Assert.Equal(oRouting.Tables[0].Rows.Count, Convert.ToInt64(Scalar("SELECT count(*) FROM WF_RUN_ROUTING_HISTORY WHERE RUN_ID = {0}", sRunId)));
            // A forward to an enabled user is written (ProcessForward: the entry marked forwarded, WF #2, a new entry of the routing
            // sent to him, and the routing's entry count, WF #4/#3@CWorkflow.ProcessForward), read back by GetRoutingDetails.
            Query("UPDATE USER_MSTR SET USERDISABLED = 0 WHERE LOGIN_NAME = {0} RETURNING USER_ID", sOther);
            oForward.Tables["INPUT_RESOURCES"].Rows[0]["PLAN_DATE"] = DateTime.Today.AddDays(2);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward) != ReturnCode.Failure, Messages(oBaton));
            DataSet oForwarded = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oForwarded));
            Assert.Equal(oRouting.Tables[0].Rows.Count + 1, oForwarded.Tables[0].Rows.Count);
            Assert.Single(oForwarded.Tables[0].Select("SENT_TO = '" + sOther + "' AND ROUTING_ID = " + oSent["ROUTING_ID"]));
            // A delegation's hand-over of the forwarded step (RUN_DELEGATION, as IsScheduledReassignAvailable builds it, its check not
            // skipped) asks the reassign rights (CSecurity.GetSecurityAccessFields: CAN_REASSIGN_REMOVE, CAN_REASSIGN_RESOURCES) and is refused without them.
            DataRow oToOther = oForwarded.Tables[0].Select("SENT_TO = '" + sOther + "' AND ROUTING_ID = " + oSent["ROUTING_ID"])[0];
            DataSet oHandOver = Input(oWorkflow, Operations.RUN_DELEGATION, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oToOther["ROUTING_ID"])),
                ("ROUTING_SUB_ID", Convert.ToInt32(oToOther["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Delegated"), ("REASSIGN_TYPE", (int)CEnumerator.Workflow.ReassignType.Forward));
            oHandOver.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", DBNull.Value, DBNull.Value, DBNull.Value);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_DELEGATION, ref oHandOver));
            Assert.StartsWith("You have not been given the right to reassign remove on the genealogy level DOCUMENTS.", Messages(oBaton));
            // With the rights (CWorkflow.ValidateModifyStageResource: DeleteResources, ReassignResources) the step is handed to the delegate with success
            // (ProcessModifyStageResource): the forwardee's entry is closed as reassigned, a new entry and a mail are sent to ADMIN.
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.DeleteResources, (int)CEnumerator.Document.Security.ReassignResources);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_DELEGATION, ref oHandOver));
            DataSet oHanded = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oHanded));
            Assert.Equal(2, oHanded.Tables[0].Select("SENT_TO = 'ADMIN' AND ROUTING_ID = " + oSent["ROUTING_ID"]).Length);
            Assert.Equal(((int)CEnumerator.Workflow.ResourceStatus.Unrouted).ToString(), oHanded.Tables[0].Select("SENT_TO = '" + sOther + "'").Single()["STATUS"].ToString());
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = {0}::int AND B.OPERATION_ID = 54 AND R.MAIL_TO = 'ADMIN' AND B.MESSAGE LIKE 'Delegated%'", sDoc)));

            // Nor is its routing closed (RUN_CLOSE reads the run's object, BIZ #1@CWorkflow.ValidateCloseRoute: only a document under design or review),
            // nor sent on by hand from a stage that does not route on by itself (RUN_ROUTING_MANUALLY: its team stage's AUTO_ROUTE).
            oBaton.Messages.Clear();
            DataSet oClose = Input(oWorkflow, Operations.RUN_CLOSE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Closed"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_CLOSE, ref oClose));
            Assert.Equal("The Document is not in a state that allows this workflow operation.", Messages(oBaton));
            oBaton.Messages.Clear();
            DataSet oSend = Input(oWorkflow, Operations.RUN_ROUTING_MANUALLY, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ROUTING_MANUALLY, ref oSend));
            Assert.Equal("The stage does not route on by itself: automatic routing is not enabled for it.", Messages(oBaton));
        }

        [Fact]
        public void ForwardToALoginThatIsNoUserIsRefused()
        {
            // ValidateForward reads each recipient's USERDISABLED: a login with no user row is refused (LOGIN 2@CWorkflow.ValidateForward) and
            // nothing is written, as for a disabled one.
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet oRouting) = StartedAt(72720, CEnumerator.Document.Status.Active);
            DataRow oSent = oRouting.Tables[0].Rows[0];
            oBaton.Messages.Clear();
            DataSet oForward = Input(oWorkflow, Operations.RUN_FORWARD, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "For you"));
            oForward.Tables["INPUT_RESOURCES"].Rows.Add(1, Unique("NOUSER"), 1, DBNull.Value);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_FORWARD, ref oForward));
            Assert.Equal("The user the work is forwarded to is not found.", Messages(oBaton));
            DataSet oAfter = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oAfter));
            Assert.Equal(oRouting.Tables[0].Rows.Count, oAfter.Tables[0].Rows.Count);
        }

        [Fact]
        public void StageResourceAddedWithAPastPlanDateIsRefused()
        {
            // RUN_MODIFYSTAGERESOURCE (ValidateModifyStageResource) refuses a resource planned before today (WORKFLOW 114) after the
            // stage's resource checks have passed, and nothing is written; planned later, the resource is added.
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int _, string sRunId) = Started(72730);
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.DeleteResources, (int)CEnumerator.Document.Security.ReassignResources);
            string sNew = Unique("RES");
            NewUser(sNew, 72731);
            oBaton.Messages.Clear();
            DataSet oModify = Input(oWorkflow, Operations.RUN_MODIFYSTAGERESOURCE, ("RUN_ID", int.Parse(sRunId)), ("STAGE_ID", 2), ("ROUTING_COMMENTS", "Added"), ("MAIL_REQUIRED", 0));
            DataRow oRow = oModify.Tables["INPUT_RESOURCES"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["ROUTING_SUB_ID"] = 3;
            oRow["LOGIN_NAME"] = sNew;
            oRow["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.Resource;
            oRow["ADD_UPDATE_DELETE_REOPEN"] = (int)CEnumerator.AddUpdateDelete.Add;
            oRow["SEQUENCE"] = 2;
            oRow["PLAN_DATE"] = DateTime.Today.AddDays(-1);
            oModify.Tables["INPUT_RESOURCES"].Rows.Add(oRow);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_MODIFYSTAGERESOURCE, ref oModify));
            Assert.Equal("The plan date of a resource is before today.", Messages(oBaton));
            Func<string> fnResources = () => string.Join(",", oWorkflow.GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = sRunId, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } })
                .DataList["WF_RESOURCE_LIST"].Select(r => Field(r, "STAGE_ID") + "/" + Field(r, "LOGIN_NAME")).OrderBy(x => x));
            Assert.Equal("1/ADMIN,2/ADMIN", fnResources());
            // Planned from tomorrow, the same resource is added to the stage.
            oModify.Tables["INPUT_RESOURCES"].Rows[0]["PLAN_DATE"] = DateTime.Today.AddDays(1);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_MODIFYSTAGERESOURCE, ref oModify) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1/ADMIN,2/ADMIN,2/" + sNew, fnResources());
            // The rights are taken back: the node's documents are shared with the other tests, which give them where they need them.
            GrantOnNode(oBaton, 2, "ADMIN", -(int)CEnumerator.Document.Security.DeleteResources, -(int)CEnumerator.Document.Security.ReassignResources);
        }

        [Fact]
        public void RoutingOfATeamStageWithResponsesIsNotClosedWithoutOneNorSentOnByHand()
        {
            // RUN_CLOSE and RUN_ROUTING_MANUALLY read the run's team, stage and object from the routing's stage properties
            // (BIZLOGIC_WORKFLOW #1): a team stage that has responses asks a close for one (BIZ 204), and refuses a send by hand
            // on a stage that routes on by itself (BizLogic 7@CWorkflow.ValidateAutoSend).
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet oRouting) = StartedAt(71820, CEnumerator.Document.Status.UnderReview);
            DataRow oSent = oRouting.Tables[0].Rows[0];
            Query("INSERT INTO WF_TEAM_STAGE_RESPONSE_DET (WF_TEAM_ID, STAGE_ID, RESPONSE_ID) SELECT R.WF_TEAM_ID, S.STAGE_ID, 1 FROM WF_RUN_STAGE_STATUS S JOIN WF_RUN R ON R.RUN_ID = S.RUN_ID WHERE S.ROUTING_ID = {0}::int RETURNING WF_TEAM_ID", oSent["ROUTING_ID"].ToString());
            oBaton.Messages.Clear();
            DataSet oClose = Input(oWorkflow, Operations.RUN_CLOSE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Closed"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_CLOSE, ref oClose));
            Assert.Equal("Give a response: the workflow step asks for one to be closed.", Messages(oBaton));
            Assert.Equal(oSent["STATUS"].ToString(), Scalar("SELECT STATUS FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = {0} AND ROUTING_SUB_ID = {1}", oSent["ROUTING_ID"].ToString(), oSent["ROUTING_SUB_ID"].ToString()).ToString());
            Query("UPDATE WF_TEAM_STAGE_DET SET AUTO_ROUTE = 1 WHERE WF_TEAM_ID = (SELECT WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}::int) RETURNING WF_TEAM_ID", sRunId);
            oBaton.Messages.Clear();
            DataSet oSend = Input(oWorkflow, Operations.RUN_ROUTING_MANUALLY, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ROUTING_MANUALLY, ref oSend));
            Assert.Equal("The response exists already.", Messages(oBaton));

            // With no responses it is sent on by hand to the stage its link leads to, to that stage's resources of the run (WF #131),
            // through ProcessRoute as a send; the attempt is counted on the routing (WORKFLOW #28@CWorkflow.IsWFDocumentFileUploaded). As RUN_ROUTE's, its
            // mail's link finds no entry sent to the workspace.
            Query("DELETE FROM WF_TEAM_STAGE_RESPONSE_DET WHERE WF_TEAM_ID = (SELECT WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}::int) RETURNING WF_TEAM_ID", sRunId);
            oBaton.Messages.Clear();
            oSend = Input(oWorkflow, Operations.RUN_ROUTING_MANUALLY, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ROUTING_MANUALLY, ref oSend) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal("The routing details were not found. | The routing details were not found.", Messages(oBaton));
            Assert.Equal(("2", "1"), (Scalar("SELECT STAGE_ID FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0} AND STATUS = 0", sRunId).ToString(), Scalar("SELECT AUTO_CLOSE_ATTEMPT FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}", oSent["ROUTING_ID"].ToString()).ToString()));
            DataSet oRouted = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouted));
            Assert.Contains(oRouted.Tables[0].AsEnumerable(), r => Convert.ToInt32(r["SENT_TO_STAGE_ID"]) == 2 && r["SENT_TO"].ToString() == "ADMIN" && Convert.ToInt32(r["ROUTE_SUB_TYPE"]) == (int)CEnumerator.Workflow.ResourceType.Resource);
        }

        [Fact]
        public void StageResourceUpdateOfAnEntryTheOpenStageLacksIsRefused()
        {
            // RUN_MODIFYSTAGERESOURCE's check (CanModifyStageResource, CWorkflow.CanModifyStageResource) finds no acted-on entry of the open stage
            // under the routing sub id an UPDATE names: the change is refused with that message, not carried out.
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet _) = StartedAt(84400, CEnumerator.Document.Status.Active);
            DataSet oModify = Input(oWorkflow, Operations.RUN_MODIFYSTAGERESOURCE, ("RUN_ID", int.Parse(sRunId)), ("STAGE_ID", 1), ("ROUTING_COMMENTS", "Updated"), ("MAIL_REQUIRED", 0));
            DataRow oResource = oModify.Tables["INPUT_RESOURCES"].NewRow();
            oResource["PROCESS_ID"] = 1;
            oResource["ROUTING_SUB_ID"] = 999;
            oResource["LOGIN_NAME"] = "ADMIN";
            oResource["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.Resource;
            oResource["ADD_UPDATE_DELETE_REOPEN"] = (int)CEnumerator.Workflow.ModifyStageResource.UPDATE;
            oModify.Tables["INPUT_RESOURCES"].Rows.Add(oResource);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_MODIFYSTAGERESOURCE, ref oModify));
            Assert.Equal("The resource to be updated has no entry in the stage.", Messages(oBaton));
        }

        [Fact]
        public void RoutingEntryOfADocumentUnderReviewIsClosed()
        {
            // RUN_CLOSE closes the entry (BIZ #1004@CWorkflow.ProcessCloseRoute: notified, with its comment and closing time), and the entry leaves
            // the document's active stages (BIZ #1021@CWorkflow.ProcessCloseRoute, which had no text); a second close is refused.
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet oRouting) = StartedAt(76340, CEnumerator.Document.Status.UnderReview);
            DataRow oSent = oRouting.Tables[0].Rows[0];
            oBaton.Messages.Clear();
            DataSet oClose = Input(oWorkflow, Operations.RUN_CLOSE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Closed"));
            // While its user has the document checked out, the entry is not closed (BIZ 31@CWorkflow.ValidateCloseRoute, which had no text).
            string sFile = Scalar("UPDATE FILE_INDEX SET IS_CHECKEDOUT = 1, COUT_BY = 'ADMIN' WHERE FILE_ID = (SELECT D.FILE_ID FROM DOC_INFO D JOIN WF_RUN R ON R.OBJECT_ID = D.IDOC_ID WHERE R.RUN_ID = {0}) RETURNING FILE_ID", sRunId).ToString();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_CLOSE, ref oClose));
            Assert.Equal("The document, or a document of the task, is checked out by you: check it in before closing the routing entry.", Messages(oBaton));
            Scalar("UPDATE FILE_INDEX SET IS_CHECKEDOUT = 0, COUT_BY = NULL WHERE FILE_ID = {0}::int RETURNING FILE_ID", sFile);
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_CLOSE, ref oClose));
            Assert.Equal("1 1 0", Scalar("SELECT H.STATUS || ' ' || (H.CLOSED_ON IS NOT NULL)::int || ' ' || S.IS_ACTIVE FROM WF_RUN_ROUTING_HISTORY H JOIN WF_RUN_STAGES S ON S.ROUTING_ID = H.ROUTING_ID AND S.ROUTING_SUB_ID = H.ROUTING_SUB_ID WHERE H.ROUTING_ID = {0} AND H.ROUTING_SUB_ID = {1}", oSent["ROUTING_ID"].ToString(), oSent["ROUTING_SUB_ID"].ToString()).ToString());
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal(1, Convert.ToInt32(oRouting.Tables[0].Rows[0]["STATUS"]));
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_CLOSE, ref oClose));
            Assert.Equal("Administrator is not an available resource of this workflow step.", Messages(oBaton));
        }

        [Fact]
        public void RoutingMessagesOfOneDocumentAreHandedBack()
        {
            // GetWFRoutingMessages copies the routing subject and message GetRoutingMessages builds for one object back onto its
            // input, and answers with the success that CMail.UpdateBatchMailId compares (ReturnCode.Proceed had been Continue, so nothing was copied).
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(72180);
            DataSet oInput = oWorkflow.GetSchemaWFRoutingMessages();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, (int)CEnumerator.Objects.DOCUMENT, (int)CEnumerator.GlobalOperation.Offhold, Convert.ToInt32(Scalar("SELECT WF_TEAM_ID FROM WF_RUN WHERE RUN_ID = {0}", sRunId)), 1, 1, 0, "");
            oInput.Tables["INPUT_OBJECTS"].Rows.Add(1, iDocId, Convert.ToInt32(Scalar("SELECT ROUTING_ID FROM WF_RUN_STAGE_STATUS WHERE RUN_ID = {0}", sRunId)), 1, 0);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.GetWFRoutingMessages(ref oInput) == ReturnCode.Success, Messages(oBaton));
            DataRow oMain = oInput.Tables["INPUT_MAIN"].Rows[0];
            Assert.Equal(("For your information.", true), (oMain["ROUTE_SUBJECT"].ToString(), oMain["ROUTE_MESSAGE"].ToString().Contains(Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()).ToString())));
            // Its message reads the link settings (WORKFLOW #107), as the route's mail does, with nothing to tell. An input with no operation is refused.
            Assert.Equal("", Messages(oBaton));
            oMain["OPERATION"] = DBNull.Value;
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oWorkflow.GetWFRoutingMessages(ref oInput));
            Assert.StartsWith("Column OPERATION of input table INPUT_MAIN", Messages(oBaton));
        }

        /// <summary>
        /// GetRoutingMessagesBulk called without its optional additional information (as its signature allows) builds its
        /// routing mail as for no team and no destination stage, and does not fail.
        /// </summary>
        [Fact]
        public void BulkRoutingMessagesAreBuiltWithoutAdditionalInformation()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(77430), ref bIdle));
            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            DataSet oInput = oWorkflow.GetSchemaRoutingMessagesBulk();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, 5, (int)WorkflowTrackingWrenchObjectType.MM, 1, 7);
            string sSubject = string.Empty, sMessage = string.Empty;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingMessagesBulk(ref oInput, ref sSubject, ref sMessage));
            Assert.Equal("", Messages(oBaton));
        }

        [Fact]
        public void DraftDocumentsOpenRoutingIsAcknowledged()
        {
            // A draft document's open routing (STATUS 0, not yet acted on) passes ValidateAcknowledge's status rules and its
            // recipient acknowledges it (ProcessAcknowledge: the routing completed, STATUS 1, with its operation).
            (CWorkflow oWorkflow, CBaton oBaton, string sRunId, DataSet oRouting) = StartedAt(65100, CEnumerator.Document.Status.Draft);
            DataRow oSent = oRouting.Tables[0].Rows[0];
            oBaton.Messages.Clear();
            DataSet oAck = Input(oWorkflow, Operations.RUN_ACK, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Seen"));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ACK, ref oAck) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal(("1", ((int)CEnumerator.Operations.ACKNOWLEDGEMENT).ToString()), (Scalar("SELECT STATUS FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString(), Scalar("SELECT OPERATION_ID FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString()));
            // One naming a routing the run does not have is refused: its stage is not found (BIZLOGIC_RUN_STAGE 3, WORKFLOW 136).
            oBaton.Messages.Clear();
            DataSet oUnknown = Input(oWorkflow, Operations.RUN_ACK, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", 999999999), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Seen"));
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_ACK, ref oUnknown));
            Assert.Equal("The stage of the workflow run was not found. | The stage properties of the workflow routing could not be read.", Messages(oBaton));
            // So is a second acknowledgement, the routing no longer open (WORKFLOW 161).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_ACK, ref oAck));
            Assert.Equal("The workflow step has been acted on already: only a step not yet acted on is acknowledged.", Messages(oBaton));
        }

        /// <summary>
        /// A draft document's open routing is not acknowledged by its recipient while another user has the document checked out:
        /// ValidateAcknowledge refuses it with its message (WORKFLOW 53@CWorkflow.ValidateAcknowledge, as for a task's document), and the routing stays open.
        /// </summary>
        [Fact]
        public void AcknowledgementOfADocumentCheckedOutByAnotherUserIsRefusedWithItsMessage()
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, int iTeamId, DataSet oAdd) = Ready(77410, (oDoc, oInput) =>
            {
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDoc, "to acknowledge");
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "ack.txt";
            });
            CBaton oRecipient = PlanningTests.SignedInAs(77412, out string sRecipient, true);
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, sRecipient, 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource);
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) != ReturnCode.Failure, Messages(oBaton));
            string sRunId = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1}", iDocId.ToString(), iTeamId.ToString()).ToString();
            SetStatus(oBaton, iDocId.ToString(), (int)CEnumerator.Document.Status.Draft);
            DataSet oCheckOut = oDocument.GetSchemaCheckOut(), oXref = null;
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]), "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));

            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            DataRow oSent = oRouting.Tables[0].Select("SENT_TO = '" + sRecipient + "'").Single();
            CWorkflow oRecipients = new CWorkflow(ref oRecipient);
            DataSet oAck = Input(oRecipients, Operations.RUN_ACK, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Seen"));
            Assert.NotEqual(ReturnCode.Success, oRecipients.WFOperations(Operations.RUN_ACK, ref oAck));
            Assert.Equal("The document cannot be acknowledged while a file of it is checked out by another user.", Messages(oRecipient));
            Assert.Equal("0", Scalar("SELECT STATUS FROM WF_RUN_STAGE_STATUS WHERE ROUTING_ID = {0}::int", oSent["ROUTING_ID"].ToString()).ToString());
        }

        [Fact]
        public void CompletionNamingARoutingTheRunDoesNotHaveIsRefusedAtItsStage()
        {
            // ValidateComplete finds no stage properties for a routing the run does not have (WORKFLOW 136): the stage's checks
            // are skipped (137) and the completion refused with their messages, not with an exception's text; the mandatory
            // details of the routing step are not found either (89@CWorkflow.GetDefaultMailMessage).
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int _, string sRunId) = Started(72710);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            oBaton.Messages.Clear();
            DataSet oComplete = Input(oWorkflow, Operations.RUN_COMPLETE, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", 999999999), ("ROUTING_SUB_ID", Convert.ToInt32(oRouting.Tables[0].Rows[0]["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Done"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_COMPLETE, ref oComplete));
            Assert.Equal("The stage of the workflow run was not found. | The stage properties of the workflow routing could not be read. | The workflow team or the stage of the run could not be read."
                + " | The details of the workflow run or of its routing step could not be read.", Messages(oBaton));
        }

        [Fact]
        public void RoutingEntryAndStageResourceDetailsAreUpdatedWithinTheirRules()
        {
            // RUN_UPDATE_ROUTING_DETAILS sets an entry's read flag (WORKFLOW #1004@CWorkflow.ProcessUpdateRoutingDetails), read back by GetRoutingDetails: read (1)
            // and back to not read (0, which a new entry carries); a flag out of that range is refused.
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int _, string sRunId) = Started(71664);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            DataRow oSent = oRouting.Tables[0].Rows[0];
            ReturnCode fnUpdate(params (string sColumn, string sValue)[] aoValues)
            {
                oBaton.Messages.Clear();
                DataSet oUpdate = Input(oWorkflow, Operations.RUN_UPDATE_ROUTING_DETAILS, ("RUN_ID", int.Parse(sRunId)));
                foreach ((string sColumn, string sValue) in aoValues)
                {
                    oUpdate.Tables["INPUT_ROUTING_DETAILS"].Rows.Add(1, oSent["ROUTING_ID"], oSent["ROUTING_SUB_ID"], sColumn, sValue);
                }
                return oWorkflow.WFOperations(Operations.RUN_UPDATE_ROUTING_DETAILS, ref oUpdate);
            }
            string fnEntry(string sColumns) => Scalar("SELECT " + sColumns + " FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = {0} AND ROUTING_SUB_ID = {1}", oSent["ROUTING_ID"].ToString(), oSent["ROUTING_SUB_ID"].ToString()).ToString();
            foreach (int iFlag in new[] { 1, 0, 2 })
            {
                Assert.Equal(iFlag < 2 ? ReturnCode.Success : ReturnCode.Failure, fnUpdate(("IS_READ", iFlag.ToString())));
                Assert.Equal(iFlag < 2 ? "" : "The read flag of a routing entry is 0 (not read) or 1 (read).", Messages(oBaton));
                Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
                Assert.Equal(iFlag < 2 ? iFlag : 0, Convert.ToInt32(oRouting.Tables[0].Rows[0]["IS_READ"]));
            }
            // Its alert status is 0 (red) or 1 (green), the range CWorkflow.GetSchemaDelegation gives it (AlertStatus had RED 2 and GREEN 1, so every status was refused).
            // The start wrote it 0, as the route and forward write a new entry's (AlertStatus.Ongoing had been 3).
            Assert.Equal("0", fnEntry("ALERT_STATUS"));
            foreach (int iAlert in new[] { 1, 2 })
            {
                Assert.Equal(iAlert < 2 ? ReturnCode.Success : ReturnCode.Failure, fnUpdate(("ALERT_STATUS", iAlert.ToString())));
                Assert.Equal(iAlert < 2 ? "" : "The alert status of a routing entry is 0 (red) or 1 (green).", Messages(oBaton));
                Assert.Equal("1", fnEntry("ALERT_STATUS"));
            }
            // Its user percentage and the note on it (USER_PERCENT_DESC, a column the routing history lacked: a database error); one over 100 is refused.
            Assert.Equal(ReturnCode.Failure, fnUpdate(("PERCENT_USER_COMPLETED", "150")));
            Assert.Equal("The percentage a user has completed of a routing entry is a whole number from 0 to 100.", Messages(oBaton));
            Assert.True(fnUpdate(("PERCENT_USER_COMPLETED", "40"), ("USER_PERCENT_DESC", "Half checked")) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("40.00/Half checked", fnEntry("PERCENT_USER_COMPLETED || '/' || USER_PERCENT_DESC"));
            // Its check-out duration (WORKFLOW #1018@CWorkflow.ProcessUpdateRoutingDetails).
            Assert.True(fnUpdate(("CHECK_OUT_DURATION", "2.5")) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("2.50", fnEntry("CHECK_OUT_DURATION"));

            // Its resource details set a stage resource's sequence and plan date, checked against the stage's resources (WORKFLOW
            // #1@CWorkflow.ValidateUpdateRoutingDetails, where the runs' query had answered, "Cannot find column [LOGIN_NAME]") and written to the run's
            // resource list (#53/#1015@CWorkflow.ProcessUpdateRoutingDetails), read back by GetWFRunStageResourceList; a user who is not one is refused.
            string sPlan = DateTime.Today.AddDays(9).ToString("yyyy-MM-dd");
            foreach (string sLogin in new[] { "ADMIN", "NOBODY" })
            {
                oBaton.Messages.Clear();
                DataSet oUpdate = Input(oWorkflow, Operations.RUN_UPDATE_ROUTING_DETAILS, ("RUN_ID", int.Parse(sRunId)));
                oUpdate.Tables["INPUT_RESOURCE_DETAILS"].Rows.Add(1, 2, sLogin, "SEQUENCE", "2");
                oUpdate.Tables["INPUT_RESOURCE_DETAILS"].Rows.Add(1, 2, sLogin, "PLAN_DATE", sPlan);
                Assert.Equal(sLogin == "ADMIN" ? ReturnCode.Success : ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_UPDATE_ROUTING_DETAILS, ref oUpdate));
                Assert.Equal(sLogin == "ADMIN" ? "" : "The user is not a resource of the stage in this workflow run.", Messages(oBaton));
            }
            DataResponse oResources = oWorkflow.GetWFRunStageResourceList(new DataRequest { filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "RUN_ID", PROPERTY_VALUE = sRunId, OPERATOR = (int)CEnumerator.Utilities.Operator.EqualTo, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } } });
            Assert.Equal(new[] { "1/1/", "2/2/" + sPlan }, oResources.DataList["WF_RESOURCE_LIST"].Select(r => Field(r, "STAGE_ID") + "/" + Field(r, "SEQUENCE") + "/" + (Field(r, "PLAN_DATE") == null ? "" : Convert.ToDateTime(Field(r, "PLAN_DATE")).ToString("yyyy-MM-dd"))).OrderBy(x => x));
        }

        /// <summary>
        /// A start whose first stage goes to a user who delegates his work from today (ManageDelegation, an action delegation) hands his step
        /// to the delegate at once (ProcessAssign's scheduled reassignment, WORKFLOW #14) and still gives the caller the new run and routing
        /// on its input, as every start does.
        /// </summary>
        [Fact]
        public void StartOnAResourceWhoDelegatesHandsTheStepOverAndGivesBackTheRun()
        {
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int iDocId, int iTeamId, DataSet _) = Ready(72760);
            string sAway = Unique("AWAY"), sDelegate = Unique("DELEGATE");
            int iAway = NewUser(sAway, 72761), iDelegate = NewUser(sDelegate, 72762);
            Delegation oAway = NewDelegation(iAway, iDelegate, DateTime.Today, DateTime.Today.AddDays(3));
            oAway.delegationDetails.IS_ACTION = "1";
            Assert.True(new CDelegation(ref oBaton).ManageDelegation(oAway) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, sAway, 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource);
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) != ReturnCode.Failure, Messages(oBaton));
            string sRunId = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1}", iDocId.ToString(), iTeamId.ToString()).ToString();
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal(new[] { sAway + ":" + (int)CEnumerator.Workflow.ResourceStatus.Unrouted, sDelegate + ":0" }, oRouting.Tables[0].AsEnumerable().Select(r => r["SENT_TO"] + ":" + r["STATUS"]).OrderBy(x => x));
            Assert.True(oAssign.Tables["INPUT_MAIN"].Columns.Contains("RUN_ID") && oAssign.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_ID"), Messages(oBaton));
            Assert.Equal((sRunId, oRouting.Tables[0].Rows[0]["ROUTING_ID"].ToString()), (oAssign.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), oAssign.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString()));
        }

        [Fact]
        public void WorkflowIsNotStartedOnATeamNotReleased()
        {
            int iTeamId = MasterSetupTests.NewTeam(TestSession.Open(28002), Unique("Team"));
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(28003, out CBaton oBaton);
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("WF"));
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            GrantWorkflowRight(oBaton);

            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource);
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign));
            Assert.Contains("is not active", Messages(oBaton));
            Assert.Null(Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0}", iDocId.ToString()));
        }

        /// <summary>
        /// ValidateAssign refuses a start whose resources are planned before today (WORKFLOW 114) or whose plan dates go back along
        /// their sequence (81), and one on a document whose file is checked out (31); no run is written.
        /// </summary>
        [Fact]
        public void WorkflowIsNotStartedOnPastOrUnorderedPlanDatesOrACheckedOutDocument()
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, int iTeamId, DataSet oAdd) = Ready(70810, (oDoc, oInput) =>
            {
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDoc, "under review");
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "review.txt";
            });
            Func<DateTime, DateTime, string> fnStart = (dtFirst, dtSecond) =>
            {
                oBaton.Messages.Clear();
                DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
                oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 1, (int)CEnumerator.Workflow.ResourceType.Resource, 1, dtFirst);
                oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", 2, (int)CEnumerator.Workflow.ResourceType.Resource, 2, dtSecond);
                Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign));
                return Messages(oBaton);
            };
            Assert.Equal("The plan date of a resource is before today.", fnStart(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(2)));
            Assert.Equal("The plan dates of the resources go back along their sequence: a resource is planned before the one ahead of it.", fnStart(DateTime.Today.AddDays(3), DateTime.Today.AddDays(1)));

            DataSet oCheckOut = oDocument.GetSchemaCheckOut(), oXref = null;
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]), "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("The document, or a document of the task, is checked out: check it in first.", fnStart(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2)));
            Assert.Null(Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0}", iDocId.ToString()));
        }

        /// <summary>
        /// A sequential start with no resources on a team that bypasses its first stage is refused by the resource check
        /// (ValidateNextStageResource, WFL 156), not by an exception on the missing first-stage resources; no run is written.
        /// </summary>
        [Fact]
        public void SequentialStartWithNoResourcesOnABypassingTeamIsRefusedByTheResourceCheck()
        {
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int iDocId, int iTeamId, DataSet _) = Ready(77420);
            AssertSucceeded(new GateWay.CMaster().UpdateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = TestSession.Open(77422), wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = Convert.ToInt32(Scalar("SELECT WF_ID FROM WF_TEAM_MST WHERE WF_TEAM_ID = {0}", iTeamId.ToString())), BYPASS_FIRST_STAGE_ON_START = 1 } } } }));
            oBaton.Messages.Clear();
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("APPROVAL_OF_STAGE", (int)CEnumerator.Workflow.StageApprovalType.Sequential), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign));
            Assert.Equal("The stage has no resources: give it at least one before the workflow is started or sent on.", Messages(oBaton));
            Assert.Null(Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0}", iDocId.ToString()));
        }

        private static int NewUser(string sLogin, int iUserId = 0)
        {
            // A fixed user id leaves the user id sequence that other tests draw on as it was.
            return Convert.ToInt32(iUserId == 0 ? Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0}) RETURNING USER_ID", sLogin)
                : Scalar("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME) VALUES ({1}::int, {0}, {0}) RETURNING USER_ID", sLogin, iUserId.ToString()));
        }

        /// <summary>The delegation's mails (operation 144) as "recipient: subject", once the background save has written the given count of them.</summary>
        private static string DelegationMails(int iDelegationId, int iExpected)
        {
            string sFrom = " FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OPERATION_ID = 144 AND B.OBJECT_ID = {0}::int";
            for (int i = 0; i < 50 && Convert.ToInt32(Scalar("SELECT COUNT(*)" + sFrom, iDelegationId.ToString())) < iExpected; i++)
            {
                System.Threading.Thread.Sleep(200);
            }
            return Scalar("SELECT string_agg(R.MAIL_TO || ': ' || B.SUBJECT, '|' ORDER BY B.SUB_OPERATION_ID, R.MAIL_TO)" + sFrom, iDelegationId.ToString()) as string;
        }

        private static Delegation NewDelegation(int iFromUser, int iToUser, DateTime dtFrom, DateTime dtTo)
        {
            return new Delegation
            {
                delegationDetails = new DelegationDetails { OPERATION_ID = 1, DELEGATION_ITEM_ID = 1, FROM_USER = iFromUser, FROM_DATE = dtFrom, TO_DATE = dtTo, COMMENTS = "Away" },
                delegationResources = new List<DelegationResources> { new DelegationResources { OPERATION_ID = 1, USER_ID = iToUser } }
            };
        }

        [Fact]
        public void DelegationsAreMadeListedAndCancelled()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(60900), ref bIdle));
            CDelegation oDelegation = new CDelegation(ref oBaton);
            int iAway = NewUser(Unique("AWAY")), iAlsoAway = NewUser(Unique("AWAY")), iDelegate = NewUser(Unique("DELEGATE"));

            // One that begins tomorrow and one that began today; their mails are framed on the internal-mail schema (SendMail), with no warning.
            Delegation oLater = NewDelegation(iAway, iDelegate, DateTime.Today.AddDays(1), DateTime.Today.AddDays(5));
            Assert.True(oDelegation.ManageDelegation(oLater) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("", Messages(oBaton));
            Delegation oNow = NewDelegation(iAlsoAway, iDelegate, DateTime.Today, DateTime.Today.AddDays(3));
            Assert.True(oDelegation.ManageDelegation(oNow) == ReturnCode.Success, Messages(oBaton));
            Func<Dictionary<int, (int, int, string)>> fnList = () =>
            {
                DataResponse oList = new DataResponse();
                Assert.True(oDelegation.GetDelegationList(new DataRequest(), ref oList) == ReturnCode.Success, Messages(oBaton));
                return oList.DataList["DELEGATION_LIST"].Where(r => new[] { iAway, iAlsoAway }.Contains(Convert.ToInt32(Field(r, "FROM_USER"))))
                    .ToDictionary(r => Convert.ToInt32(Field(r, "DELEGATION_ID")), r => (Convert.ToInt32(Field(r, "FROM_USER")), Convert.ToInt32(Field(r, "STATUS")), Field(r, "DELEGATED_TO").ToString()));
            };
            Dictionary<int, (int, int, string)> oListed = fnList();
            string sDelegate = Scalar("SELECT LOGIN_NAME FROM USER_MSTR WHERE USER_ID = {0}", iDelegate.ToString()).ToString();
            Assert.Equal((iAway, 9, sDelegate), oListed[oLater.delegationDetails.DELEGATION_ID.Value]);
            Assert.Equal((iAlsoAway, 9, sDelegate), oListed[oNow.delegationDetails.DELEGATION_ID.Value]);
            // Made by ADMIN, each mails the delegate (sub-operation 1) and the user whose work it is (2), saved on a background task.
            Assert.Equal(sDelegate + ": Work delegated to you|" + Scalar("SELECT LOGIN_NAME FROM USER_MSTR WHERE USER_ID = {0}", iAway.ToString()) + ": Your work was delegated",
                DelegationMails(oLater.delegationDetails.DELEGATION_ID.Value, 2));

            // The same user cannot delegate twice for overlapping dates, nor a period that ends before it starts.
            Assert.Equal(ReturnCode.Failure, oDelegation.ManageDelegation(NewDelegation(iAway, iDelegate, DateTime.Today.AddDays(2), DateTime.Today.AddDays(8))));
            Assert.Contains("already delegates this work", Messages(oBaton));
            Assert.Equal(ReturnCode.Failure, oDelegation.ManageDelegation(NewDelegation(iAway, iDelegate, DateTime.Today.AddDays(9), DateTime.Today.AddDays(7))));
            Assert.Contains("ends before it starts", Messages(oBaton));

            // Cancelled before it begins a delegation is gone; once begun it stays, cancelled, and is not cancelled twice.
            Assert.True(oDelegation.ManageDelegationHistory(new Wrench_DataContract.Delegation.DelegationHistory { DELEGATION_ID = oNow.delegationDetails.DELEGATION_ID.Value, OBJECT_ID = 1, OBJECT_TYPE = 0, DELEGATED_USER_ID = iDelegate }) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDelegation.CancelDelegation(oLater) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDelegation.CancelDelegation(oNow) == ReturnCode.Success, Messages(oBaton));
            oListed = fnList();
            Assert.Equal(new[] { oNow.delegationDetails.DELEGATION_ID.Value }, oListed.Keys);
            Assert.Equal(7, oListed[oNow.delegationDetails.DELEGATION_ID.Value].Item2);
            // The begun one's cancel mails its delegate and its user with the sheet of the work handed on under it attached (sub-operation 4).
            string sAlsoAway = Scalar("SELECT LOGIN_NAME FROM USER_MSTR WHERE USER_ID = {0}", iAlsoAway.ToString()).ToString();
            Assert.Equal(sDelegate + ": Work delegated to you|" + sAlsoAway + ": Your work was delegated|" + sAlsoAway + ": A delegation was cancelled|" + sDelegate + ": A delegation was cancelled",
                DelegationMails(oNow.delegationDetails.DELEGATION_ID.Value, 4));
            Assert.Equal("4:1:1,4:1:1", Scalar("SELECT string_agg(B.SUB_OPERATION_ID || ':' || B.HAS_ATTACHMENT || ':' || (SELECT COUNT(*) FROM MAIL_ATTACHMENTS A WHERE A.MAIL_ID = B.MAIL_ID), ',') FROM MAIL_BOX B"
                + " WHERE B.OPERATION_ID = 144 AND B.OBJECT_ID = {0}::int AND B.SUBJECT LIKE '%cancelled'", oNow.delegationDetails.DELEGATION_ID.Value.ToString()));
            Assert.Equal(ReturnCode.Failure, oDelegation.CancelDelegation(oNow));
            Assert.Contains("has been cancelled", Messages(oBaton));
        }

        /// <summary>An update of a delegation not yet begun that only adds a delegate (no detail field given) keeps both delegates, as the list shows.</summary>
        [Fact]
        public void DelegationUpdatedWithOnlyANewDelegateListsBothDelegates()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(60901), ref bIdle));
            CDelegation oDelegation = new CDelegation(ref oBaton);
            string sDelegate = Unique("DELEGATE"), sSecond = Unique("DELEGATE");
            int iDelegate = NewUser(sDelegate, 60902), iSecond = NewUser(sSecond, 60903);
            Delegation oLater = NewDelegation(NewUser(Unique("AWAY"), 60904), iDelegate, DateTime.Today.AddDays(1), DateTime.Today.AddDays(5));
            Assert.True(oDelegation.ManageDelegation(oLater) == ReturnCode.Success, Messages(oBaton));
            Delegation oAdded = new Delegation
            {
                delegationDetails = new DelegationDetails { OPERATION_ID = 2, DELEGATION_ID = oLater.delegationDetails.DELEGATION_ID },
                delegationResources = new List<DelegationResources> { new DelegationResources { OPERATION_ID = 1, USER_ID = iSecond } }
            };
            Assert.True(oDelegation.ManageDelegation(oAdded) == ReturnCode.Success, Messages(oBaton));
            DataResponse oList = new DataResponse();
            Assert.True(oDelegation.GetDelegationList(new DataRequest(), ref oList) == ReturnCode.Success, Messages(oBaton));
            string sDelegatedTo = Field(oList.DataList["DELEGATION_LIST"].Single(r => Convert.ToInt32(Field(r, "DELEGATION_ID")) == oLater.delegationDetails.DELEGATION_ID.Value), "DELEGATED_TO").ToString();
            Assert.Equal(new[] { sDelegate, sSecond }.OrderBy(s => s), sDelegatedTo.Split(',').OrderBy(s => s));
        }
        /// <summary>
        /// ValidateFlushWF refuses to flush a task's run while a document related to the task is checked out (WORKFLOW #4@CWorkflow.ValidateFlushWF,
        /// WFENGINE 5@CWorkflow.ValidateFlushWF): the run goes on; checked in again, the run is flushed.
        /// </summary>
        [Fact]
        public void TaskRunIsNotFlushedWhileADocumentOfTheTaskIsCheckedOut()
        {
            CBaton oBaton = PlanningTests.SignedInAs(72740, out string sUser, true);
            int iWBSId = PlanningTests.WBSForTasks(oBaton, sUser, 72741, 72740, "FCO");
            int iTeamId = ChangeRequestTests.ReleasedTeam(72744);
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref oBaton);
            PlanningTests.GrantTaskRights(72745, 72750, sUser, CEnumerator.Task.Security.View, CEnumerator.Task.Security.DELETE, CEnumerator.Task.Security.START_WORKFLOW, CEnumerator.Task.Security.FLUSH_WORKFLOW);
            Assert.True(PlanningTests.CreateTask(oWBS, iWBSId, "Review", 72750, out int iTaskId, (oRow, oInput) => oRow["WF_TEAM_ID"] = iTeamId) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oWBS.StartWorkFlow(PlanningTests.StartInput(oWBS, iTaskId, sUser)) == ReturnCode.Success, Messages(oBaton));
            string sRunId = PlanningTests.RunOf(iTaskId);

            // A document with its file, related to the task and checked out.
            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(72746, out CBaton oDocBaton);
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("FCO").Replace(' ', '-'));
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = DocumentTests.TempFile(oDocument, "under review");
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "review.txt";
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oDocBaton));
            Assert.True(PlanningTests.RelateDocument(oWBS, iTaskId, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"])) == ReturnCode.Success, Messages(oBaton));
            DataSet oCheckOut = oDocument.GetSchemaCheckOut(), oXref = null;
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]), "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oDocBaton));

            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            oBaton.Messages.Clear();
            DataSet oFlush = Input(oWorkflow, Operations.RUN_FLUSH, ("RUN_ID", int.Parse(sRunId)));
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_FLUSH, ref oFlush));
            Assert.Equal("The workflow of the task cannot be flushed while documents of it are checked out: check them in first.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString());

            DataSet oUndo = oDocument.GetSchemaUndoCheckOut();
            oUndo.Tables["INPUT_MAIN"].Rows.Add(1, Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            Assert.True(oDocument.UndoCheckOutDocument(ref oUndo) == ReturnCode.Success, Messages(oDocBaton));
            oBaton.Messages.Clear();
            oFlush = Input(oWorkflow, Operations.RUN_FLUSH, ("RUN_ID", int.Parse(sRunId)));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_FLUSH, ref oFlush) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("4", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString());
        }

            [Fact]
        public void FlushCalledDirectlyNeedsTheFlushRightAndThenEndsTheRun()
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(67050);
            oBaton.Messages.Clear();
            DataSet oFlush = Input(oWorkflow, Operations.RUN_FLUSH, ("RUN_ID", int.Parse(sRunId)));
            Assert.NotEqual(ReturnCode.Success, oWorkflow.WFOperations(Operations.RUN_FLUSH, ref oFlush));
            Assert.Contains("the right to flush workflow", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString());

            // Document.Security.FLUSH_WORKFLOW is the FlushWorkflow right (CAN_FLUSH_WORKFLOW) of the document's genealogy node.
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.FLUSH_WORKFLOW);
            oBaton.Messages.Clear();
            oFlush = Input(oWorkflow, Operations.RUN_FLUSH, ("RUN_ID", int.Parse(sRunId)));
            Assert.True(oWorkflow.WFOperations(Operations.RUN_FLUSH, ref oFlush) == ReturnCode.Success, Messages(oBaton));
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal(new[] { 1 }, oRouting.Tables[0].AsEnumerable().Select(r => Convert.ToInt32(r["STATUS"])).Distinct());
            Assert.Equal("4", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}", sRunId).ToString());

            // An ended run is not resumed (BIZ 34@CWorkflow.ValidateRegret, the validators' "not in progress").
            oBaton.Messages.Clear();
            DataRow oSent = oRouting.Tables[0].Rows[0];
            DataSet oResume = Input(oWorkflow, Operations.RUN_RESUME, ("RUN_ID", int.Parse(sRunId)), ("ROUTING_ID", Convert.ToInt32(oSent["ROUTING_ID"])), ("ROUTING_SUB_ID", Convert.ToInt32(oSent["ROUTING_SUB_ID"])), ("ROUTING_COMMENTS", "Resumed"));
            Assert.Equal(ReturnCode.Failure, oWorkflow.WFOperations(Operations.RUN_RESUME, ref oResume));
            Assert.Equal("The workflow run is not active: it is closed or cancelled.", Messages(oBaton));
        }

        [Fact]
        public void RouteHandsEachResourceRowTheEntryWrittenForIt()
        {
            // ProcessRoute writes a stage's entries resources first (RESOURCE_TYPE descending) and gives each input resource row back
            // the routing id and sub id of the entry sent to that row's user, whatever the order of the rows (a CC user named first).
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(78300);
            SetStatus(oBaton, iDocId.ToString(), (int)CEnumerator.Document.Status.Confirmed);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            string sCc = Unique("CC");
            NewUser(sCc, 78310);
            DataSet oRoute = RouteToApprove(oWorkflow, sRunId, oRouting.Tables[0].Rows[0]);
            object[] aoOwner = oRoute.Tables["INPUT_RESOURCES"].Rows[0].ItemArray;
            oRoute.Tables["INPUT_RESOURCES"].Rows.Clear();
            DataRow oCc = oRoute.Tables["INPUT_RESOURCES"].NewRow();
            oCc["PROCESS_ID"] = 1;
            oCc["STAGE_ID"] = 2;
            oCc["LOGIN_NAME"] = sCc;
            oCc["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.Cc;
            oRoute.Tables["INPUT_RESOURCES"].Rows.Add(oCc);
            oRoute.Tables["INPUT_RESOURCES"].Rows.Add(aoOwner);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ROUTE, ref oRoute) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal(new[] { sCc, "ADMIN" }, oRoute.Tables["INPUT_RESOURCES"].Rows.Cast<DataRow>()
                .Select(r => oRouting.Tables[0].Select("ROUTING_ID = " + r["ROUTING_ID"] + " AND ROUTING_SUB_ID = " + r["ROUTING_SUB_ID"]).Single()["SENT_TO"].ToString()));
        }

        [Fact]
        public void RouteKeepsTheCommentsOfTheRoutedProcessesStage()
        {
            // An input whose stages table also holds another process's stage: the entry of the stage routed to takes the comment of
            // this process's stage row (ProcessRoute filters INPUT_STAGES by the process), and that row is given its comment's id.
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = Started(78320);
            SetStatus(oBaton, iDocId.ToString(), (int)CEnumerator.Document.Status.Confirmed);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            DataSet oRoute = RouteToApprove(oWorkflow, sRunId, oRouting.Tables[0].Rows[0]);
            foreach (string sTable in new[] { "INPUT_MAIN", "INPUT_STAGES", "INPUT_RESOURCES" })
            {
                oRoute.Tables[sTable].Rows[0]["PROCESS_ID"] = 2;
            }
            DataRow oOther = oRoute.Tables["INPUT_STAGES"].NewRow();
            oOther["PROCESS_ID"] = 1;
            oOther["STAGE_ID"] = 2;
            oOther["ROUTING_COMMENTS"] = "Comment of another process";
            oRoute.Tables["INPUT_STAGES"].Rows.InsertAt(oOther, 0);
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ROUTE, ref oRoute) != ReturnCode.Failure, Messages(oBaton));
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal("Checked, please approve", oRouting.Tables[0].Select("SENT_TO_STAGE_ID = 2").Single()["ROUTING_COMMENTS"].ToString());
            Assert.Equal("Checked, please approve", Scalar("SELECT MESSAGE_CONTENT FROM MESSAGE_CONTENT_MASTER WHERE MESSAGE_CONTENT_ID = {0}::int", oRoute.Tables["INPUT_STAGES"].Select("PROCESS_ID = 2").Single()["ROUTING_COMMENTS_ID"].ToString()));
        }

        [Fact]
        public void CcUsersAddedToARunStageAreCheckedAgainstItsCcList()
        {
            // RUN_MODIFYSTAGERESOURCE adds CC users to the open stage (ADD_UPDATE_DELETE_REOPEN 0): one whose login name has an
            // apostrophe is looked up in the stage's lists like any other, and each is marked manually added, as neither is a CC
            // user of the stage yet: the stage's own resource ADMIN too.
            (CDocument _, CWorkflow oWorkflow, CBaton oBaton, int _, string sRunId) = Started(78340);
            string sCc = "O'" + Unique("CC");
            NewUser(sCc, 78350);
            foreach (string sLogin in new[] { sCc, "ADMIN" })
            {
                DataSet oModify = Input(oWorkflow, Operations.RUN_MODIFYSTAGERESOURCE, ("RUN_ID", int.Parse(sRunId)), ("STAGE_ID", 1), ("ROUTING_COMMENTS", "For your information"), ("MAIL_REQUIRED", 0));
                DataRow oResource = oModify.Tables["INPUT_RESOURCES"].NewRow();
                oResource["PROCESS_ID"] = 1;
                oResource["LOGIN_NAME"] = sLogin;
                oResource["RESOURCE_TYPE"] = (int)CEnumerator.Workflow.ResourceType.Cc;
                oResource["ADD_UPDATE_DELETE_REOPEN"] = 0;
                oModify.Tables["INPUT_RESOURCES"].Rows.Add(oResource);
                oBaton.Messages.Clear();
                Assert.True(oWorkflow.WFOperations(Operations.RUN_MODIFYSTAGERESOURCE, ref oModify) == ReturnCode.Success, Messages(oBaton));
            }
            Assert.Equal("ADMIN:1," + sCc + ":1", Scalar("SELECT string_agg(LOGIN_NAME || ':' || MANUALLY_ADDED, ',' ORDER BY LOGIN_NAME) FROM WF_RUN_STAGE_CC_RES_LIST WHERE RUN_ID = {0}::int AND STAGE_ID = 1", sRunId));
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            Assert.Equal((int)CEnumerator.Workflow.ResourceType.Cc, Convert.ToInt32(oRouting.Tables[0].Select("SENT_TO = '" + sCc.Replace("'", "''") + "'").Single()["ROUTE_SUB_TYPE"]));
        }

        /// <summary>
        /// The routing details of a stage linked on to two stages, a mail mapped (CUtility.AddMailMappingDetails) for the first
        /// only: each stage's mail in MAIL_DETAILS (CollectInfoForRouting) is its own, none for the second.
        /// </summary>
        [Fact]
        public void StageWithoutAMailMappingGetsNoneOfTheStageBeforeIt()
        {
            string sToken = TestSession.Open(28700);
            MasterSetupTests.Grant(sToken, CEnumerator.Objects.Workflow, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Edit);
            WorkFlowDesignMaster oDesign = new WorkFlowDesignMaster
            {
                PROCESS_ID = 1,
                wfMasterInfo = new WorkFlowDesignMasterInfo { WF_NAME = Unique("WF"), FILE_ID = 0 },
                wfStageDetails = new List<WorkFlowDesignStageDetails>
                {
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 1, STAGE_NAME = "Check", STAGE_TYPE = 1, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 2, ACCEPTED_TEXT = "Checked" },
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 2, STAGE_NAME = "Review", STAGE_TYPE = 4, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 2, ACCEPTED_TEXT = "Reviewed" },
                    new WorkFlowDesignStageDetails { OPERATION_ID = 1, STAGE_ID = 3, STAGE_NAME = "Approve", STAGE_TYPE = 4, IS_COND = 0, APPROVAL_OF_STAGE = 0, LEAD_TIME_ALLOT = 3, ACCEPTED_TEXT = "Approved" }
                },
                wfStageLinkDetails = new List<WorkFlowDesignStageLinkDetails>
                {
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 4, SOURCE_STAGE_ID = 1, DESTINATION_STAGE_ID = 2, LINK_TYPE = 0, LINK_TEXT = "To review" },
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 5, SOURCE_STAGE_ID = 1, DESTINATION_STAGE_ID = 3, LINK_TYPE = 0, LINK_TEXT = "To approve" },
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 6, SOURCE_STAGE_ID = 2, DESTINATION_STAGE_ID = 1, LINK_TYPE = 1, LINK_TEXT = "Returned" },
                    new WorkFlowDesignStageLinkDetails { OPERATION_ID = 1, LINK_ID = 7, SOURCE_STAGE_ID = 3, DESTINATION_STAGE_ID = 1, LINK_TYPE = 1, LINK_TEXT = "Returned" }
                }
            };
            AssertSucceeded(new GateWay.CMaster().CreateWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            AssertSucceeded(new GateWay.CMaster().ReleaseWFDesignMaster(new WorkFlowDesignMasterRequest { Token = sToken, wfDesignMaster = new List<WorkFlowDesignMaster> { oDesign } }));
            WorkFlowTeamMaster oTeam = new WorkFlowTeamMaster
            {
                PROCESS_ID = 1,
                wfTeamMasterInfo = new WfTeamMasterInfo { WF_ID = oDesign.wfMasterInfo.WF_ID, WF_TEAM_NAME = Unique("Team") },
                wfTeamStageDetails = new[] { 1, 2, 3 }.Select(i => new WfTeamStageDetail { wfTeamStageProperties = new WfTeamStageProperties { STAGE_ID = i, OPERATION_ID = 1 } }).ToList()
            };
            AssertSucceeded(new GateWay.CMaster().CreateWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { oTeam } }));
            int iTeamId = oTeam.wfTeamMasterInfo.WF_TEAM_ID.Value;
            AssertSucceeded(new GateWay.CMaster().ReleaseWFTeamMaster(new WorkFlowTeamMasterRequest { Token = sToken, wfTeamMaster = new List<WorkFlowTeamMaster> { new WorkFlowTeamMaster { PROCESS_ID = 1, wfTeamMasterInfo = new WfTeamMasterInfo { WF_TEAM_ID = iTeamId, WF_ID = oDesign.wfMasterInfo.WF_ID } } } }));

            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(28701, out CBaton oBaton);
            DataSet oMapping = new DataSet();
            DataTable oMain = oMapping.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "WF_TEAM_ID", "OBJECT_TYPE", "SUBJECT", "MESSAGE", "SUBJECT_BULK", "MESSAGE_BULK", "SOURCE_STAGE_ID", "DESTINATION_STAGE_ID", "RESPONSE", "CONTENT_TYPE", "WF_MAIL_TYPE" })
            {
                oMain.Columns.Add(sColumn);
            }
            oMain.Rows.Add("1", iTeamId.ToString(), "0", "Please review", "Review it", "", "", "1", "2", "1", "0", "1");
            oMapping.Tables.Add("INPUT_PROPERTIES").Columns.AddRange(new[] { new DataColumn("PROCESS_ID"), new DataColumn("SL_NO"), new DataColumn("FIELD_ID") });
            Assert.True(new CUtility(ref oBaton).AddMailMappingDetails(oMapping) == ReturnCode.Success, Messages(oBaton));
            DataSet oAdd = DocumentTests.AddInput(oDocument, Unique("WF"));
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            GrantWorkflowRight(oBaton);
            CWorkflow oWorkflow = new CWorkflow(ref oBaton);
            DataSet oAssign = Input(oWorkflow, Operations.RUN_ASSIGN, ("WF_ID", iTeamId), ("OBJECT_ID", iDocId), ("OBJECT_TYPE", (int)CEnumerator.Objects.iDoc), ("ROUTING_COMMENTS", "Please check"), ("MAIL_REQUIRED", 0));
            foreach (int iStage in new[] { 1, 2, 3 })
            {
                oAssign.Tables["INPUT_RESOURCES"].Rows.Add(1, "ADMIN", iStage, (int)CEnumerator.Workflow.ResourceType.Resource);
            }
            Assert.True(oWorkflow.WFOperations(Operations.RUN_ASSIGN, ref oAssign) != ReturnCode.Failure, Messages(oBaton));
            string sRunId = Scalar("SELECT RUN_ID FROM WF_RUN WHERE OBJECT_ID = {0} AND WF_TEAM_ID = {1}", iDocId.ToString(), iTeamId.ToString()).ToString();
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));

            DataSet oDetails = null;
            oBaton.Messages.Clear();
            Assert.True(oWorkflow.CollectInfoForRouting(Convert.ToInt32(Assert.Single(oRouting.Tables[0].AsEnumerable())["ROUTING_ID"]), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "2:Please review:Review it", "3::" }, oDetails.Tables["MAIL_DETAILS"].AsEnumerable().Select(r => r["STAGE_ID"] + ":" + r["SUBJECT"] + ":" + r["MESSAGE"]));
        }
    }
}
