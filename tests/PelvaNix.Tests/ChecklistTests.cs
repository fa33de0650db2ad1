using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Checklist;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 39: checklists made through the gateway once ADMIN holds the Create right on checklists (Objects.Masters, master level),
    /// read back through GetCheckListDetails and renamed through UpdateCheckList (Edit right); a second checklist of the same name is refused.
    /// </summary>
    public class ChecklistTests
    {
        /// <summary>ADMIN is given a right on checklists at the master level, where the check asks it of every login.</summary>
        private static void Grant(string sToken, params CEnumerator.Masters.Security[] aeRights)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oInput = null;
            oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Master, ref oInput);
            oInput.Tables["INPUT_MAIN"].Rows.Add("1", "356");
            oInput.Tables["INPUT_USERS"].Rows.Add("1", "ADMIN");
            foreach (CEnumerator.Masters.Security eRight in aeRights)
            {
                oInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", ((int)eRight).ToString(), "1");
            }
            Assert.Equal(ReturnCode.Success, oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Master, ref oInput));
        }

        private static ChecklistRequest Checklist(string sToken, int? iId, string sName)
        {
            return new ChecklistRequest
            {
                Token = sToken,
                checklist = new List<Checklist> { new Checklist
                {
                    PROCESS_ID = 1,
                    checklistHeader = new ChecklistHeader { CHECKLIST_ID = iId, OPERATION_ID = 0, RECURRING_TYPE = 0, CHECKLIST_HEADER = sName + " header", CHECKLIST_FOOTER = "footer" },
                    checklistItemDetails = new List<ChecklistItemDetail> { new ChecklistItemDetail { CHECKLIST_ITEM_ID = iId, ITEM_DESCRIPTION = sName, OPERATION_ID = 0 } }
                } }
            };
        }

        private static ChecklistTransactionRequest Assignment(string sToken, int iChecklist, int iObject, int? iAssignment, CEnumerator.Operations eOperation)
        {
            return new ChecklistTransactionRequest { Token = sToken, checklistTransaction = new List<ChecklistTransaction> { new ChecklistTransaction
            {
                PROCESS_ID = 1,
                checklistTransactionHeader = new ChecklistTransactionHeader { CHECKLIST_ASSIGN_ID = iAssignment, CHECKLIST_ID = iChecklist, OBJECT_ID = iObject, OBJECT_TYPE = 0, OPERATION_ID = (int)eOperation }
            } } };
        }

        [Fact]
        public void ChecklistsCreatedAreReadBackRenamedAndANameTwiceIsRefused()
        {
            string sToken = TestSession.Open(23000);
            Grant(sToken, CEnumerator.Masters.Security.CREATE, CEnumerator.Masters.Security.Edit);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            string sFirst = TestSession.Unique("CL"), sSecond = TestSession.Unique("CL");
            ProcessResponse oFirst = oGateway.CreateCheckList(Checklist(sToken, null, sFirst));
            TestSession.AssertSucceeded(oFirst);
            TestSession.AssertSucceeded(oGateway.CreateCheckList(Checklist(sToken, null, sSecond)));
            long lId = oFirst.ObjectInfo[0].ObjectId;

            DataResponse oRead = oGateway.GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_ID", lId), ("CHECKLIST_PROPERTIES", 0L), ("CHECKLIST_PROPERTIES", 1L)));
            Assert.Contains(oRead.DataList["CHECKLIST_ITEM_DETAILS"], r => sFirst.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            List<List<BaseDataType>> oList = oGateway.GetCheckLists(new DataRequest { Token = sToken }).DataList["CHECKLIST"];
            Assert.Contains(oList, r => sSecond.Equals(TestSession.Field(r, "ITEM_DESCRIPTION")));

            ProcessResponse oAgain = oGateway.CreateCheckList(Checklist(sToken, null, sFirst));
            Assert.NotEqual((int)ReturnCode.Success, oAgain.ProcessDetails[0].ProcessStatus);
            Assert.Contains("A checklist item with this description already exists.", oAgain.ProcessDetails.SelectMany(d => d.Errors));

            ChecklistRequest oRename = Checklist(sToken, (int)lId, sFirst);
            oRename.checklist[0].checklistItemDetails = null;
            oRename.checklist[0].checklistHeader.CHECKLIST_HEADER = sFirst + " renamed";
            TestSession.AssertSucceeded(oGateway.UpdateCheckList(oRename));
            Assert.Equal(sFirst + " renamed", TestSession.Scalar("SELECT CHECKLIST_HEADER FROM CHECKLIST_MASTER WHERE CHECKLIST_ID = {0}", lId.ToString()));
        }
    

        /// <summary>
        /// Job 40: a checklist of job 39 is assigned by hand to a registered document (the SetChecklist right on its genealogy node),
        /// read back through GetAssignedChecklists; removing an assignment that does not exist is refused.
        /// </summary>
        [Fact]
        public void ChecklistAssignedToADocumentIsReadBack()
        {
            string sToken = TestSession.Open(38000);
            Grant(sToken, CEnumerator.Masters.Security.CREATE);
            GateWay.CChecklist oGateway = new GateWay.CChecklist();
            ProcessResponse oCreated = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oCreated);
            int iChecklist = (int)oCreated.ObjectInfo[0].ObjectId;
            ProcessResponse oOther = oGateway.CreateCheckList(Checklist(sToken, null, TestSession.Unique("CL")));
            TestSession.AssertSucceeded(oOther);
            int iOther = (int)oOther.ObjectInfo[0].ObjectId;

            new DocumentTests();
            CDocument oDocument = DocumentTests.SignedIn(38001, out CBaton oBaton);
            DataSet oInput = DocumentTests.AddInput(oDocument, TestSession.Unique("DOC").Replace(' ', '-'));
            Assert.Equal(ReturnCode.Success, oDocument.AddDocument(ref oInput));
            int iDoc = System.Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oGrant = null;
            oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant);
            oGrant.Tables["INPUT_MAIN"].Rows.Add(1, 2, 0, 0, System.DBNull.Value);
            oGrant.Tables["INPUT_USERS"].Rows.Add(1, "ADMIN");
            oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)CEnumerator.Document.Security.SetChecklist, 1);
            Assert.Equal(ReturnCode.Success, oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant));

            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(Assignment(sToken, iChecklist, iDoc, null, CEnumerator.Operations.Save)));
            TestSession.AssertSucceeded(oGateway.ManageManualChecklistAssignment(Assignment(sToken, iOther, iDoc, null, CEnumerator.Operations.Save)));

            DataResponse oRead = oGateway.GetAssignedChecklists(TestSession.Request(sToken, ("OBJECT_ID", (long)iDoc), ("OBJECT_TYPE", 0L)));
            Assert.Contains(oRead.DataList["ASSIGN_HEADER"], r => iChecklist.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));
            Assert.Contains(oRead.DataList["ASSIGN_HEADER"], r => iOther.ToString().Equals(System.Convert.ToString(TestSession.Field(r, "CHECKLIST_ID"))));

            ProcessResponse oUnknown = oGateway.ManageManualChecklistAssignment(Assignment(sToken, iChecklist, iDoc, 999999999, CEnumerator.Operations.Delete));
            Assert.Contains("The checklist assignment was not found.", oUnknown.ProcessDetails.SelectMany(d => d.Errors));
        }
    }
}
