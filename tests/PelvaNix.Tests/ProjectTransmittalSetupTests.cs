using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 20, project transmittal set-up: a group-wise transmittal type for a type the project has not set up is refused.</summary>
    public class ProjectTransmittalSetupTests
    {
        [Fact]
        public void GroupWiseTransmittalTypeNotSetUpForTheProjectIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(8450);
            int iOrderId = PlanningTests.PutProject(84500, "TRN-84500");
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE) VALUES ({0}, 'TRA')", Parameter = new List<string> { iOrderId.ToString() } } });
            CProjects oProjects = new CProjects(ref oBaton);

            DataSet oInput = oProjects.GetSchemaManageGroupWiseTransmittalTypeForProject();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, "TRX", 1);
            ReturnCode eResult = oProjects.ManageGroupWiseTransmittalTypeForProject(oInput);

            string sMessages = string.Join(" | ", oBaton.Messages);
            Assert.True(eResult == ReturnCode.Failure, sMessages);
            Assert.Contains("The transmittal type TRX is not set up for the project.", sMessages);
        }

        /// <summary>
        /// Job 20: two transmittal types set up on a project created from the start through ManageTranstype are read back by
        /// GetProjectDetails (TRANSMITTAL_DETAILS), and a status code of the project's lifecycle given to both through ManageTransTypeLCS
        /// is read back (TRANS_TYPE_LCS_DTL), and each given to a user group (ManageGroupWiseTransmittalTypeForProject, ManageGroupWiseSubmittalTypeForProject for the submittal type), the transmittal type taken from it again (ManageGroupWiseTransTypeForProject); a type named twice in one request is refused.
        /// </summary>
        [Fact]
        public void TransmittalTypesSetUpForAProjectAreReadBack()
        {
            CBaton oBaton = ProjectTests.SignedIn(41000);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(41000, oBaton), TestSession.Unique("P20"));
            string sCode = TestSession.Unique("T");
            TestSession.Query("INSERT INTO TRANSMITTAL_TYPE_MSTR (TRANS_TYPE_ID, TRANS_CODE, TRANS_DESC, CATEGORY) VALUES ((SELECT coalesce(max(TRANS_TYPE_ID), 0) + 1 FROM TRANSMITTAL_TYPE_MSTR), {0}, {0}, 1), ((SELECT coalesce(max(TRANS_TYPE_ID), 0) + 2 FROM TRANSMITTAL_TYPE_MSTR), {1}, {1}, 0) RETURNING TRANS_TYPE_ID", sCode + "A", sCode + "B");
            string sTemplate = TestSession.Scalar("INSERT INTO NGEN_TEMPLATE_MASTER (TEMPLATE_ID, TEMPLATE_CODE) VALUES ((SELECT coalesce(max(TEMPLATE_ID), 0) + 1 FROM NGEN_TEMPLATE_MASTER), {0}) RETURNING TEMPLATE_ID", sCode).ToString();
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet Types(params string[] asCodes)
            {
                DataSet oInput = ProjectTests.ProjectInput(oProjects.GetSchemaManageTranstype(), iOrderId);
                foreach (string sType in asCodes)
                {
                    DataRow oRow = oInput.Tables["ADD_TRANS_TYPE"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["TRANS_TYPE_CODE"] = sType;
                    oRow["NUM_TEMPLATE_ID"] = int.Parse(sTemplate);
                    oRow["AGING_DAYS"] = 7;
                    oInput.Tables["ADD_TRANS_TYPE"].Rows.Add(oRow);
                }
                return oInput;
            }

            Assert.True(oProjects.ManageTranstype(Types(sCode + "A", sCode + "B")) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            DataSet oDetails = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            Assert.Equal(sCode + "A|" + sCode + "B", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"].ToString())));

            TestSession.Query("INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE) VALUES ({0}) RETURNING STATUS_CODE", sCode + "S");
            TestSession.Query("INSERT INTO ORDER_LCS (ORDER_ID, STATUS_CODE) VALUES ({0}::int, {1}) RETURNING ORDER_ID", iOrderId.ToString(), sCode + "S");
            DataSet oLcs = ProjectTests.ProjectInput(oProjects.GetSchemaManageTransTypeLCS(), iOrderId);
            oLcs.Tables["ADD_TRANS_TYPE_LCS"].Rows.Add(1, sCode + "S", sCode + "A");
            oLcs.Tables["ADD_TRANS_TYPE_LCS"].Rows.Add(1, sCode + "S", sCode + "B");
            Assert.True(oProjects.ManageTransTypeLCS(oLcs) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.TransTypeLcs }));
            Assert.Equal(sCode + "A " + sCode + "S|" + sCode + "B " + sCode + "S", string.Join("|", oDetails.Tables["TRANS_TYPE_LCS_DTL"].Rows.Cast<DataRow>().Select(r => r["TRANS_TYPE_CODE"] + " " + r["STATUS_CODE"])));

            string sGroup = TestSession.Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ({0}) RETURNING GROUP_CODE", sCode).ToString();
            DataSet oGroupWise = oProjects.GetSchemaManageGroupWiseTransmittalTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oGroupWise.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Add(1, sCode + "B", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseTransmittalTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            oGroupWise = oProjects.GetSchemaManageGroupWiseSubmittalTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oGroupWise.Tables["INPUT_SUBMITTAL_TYPE_CODE_ADD"].Rows.Add(1, sCode + "A", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseSubmittalTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            Assert.Equal(sGroup + "|" + sGroup, string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["GROUP_CODE"].ToString())));
            oGroupWise = oProjects.GetSchemaManageGroupWiseTransTypeForProject();
            oGroupWise.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oGroupWise.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Add(1, sCode + "B", int.Parse(sGroup));
            Assert.True(oProjects.ManageGroupWiseTransTypeForProject(oGroupWise) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.ResponseLetters }));
            Assert.Equal(sGroup + "|", string.Join("|", oDetails.Tables["TRANSMITTAL_DETAILS"].Rows.Cast<DataRow>().Select(r => r["GROUP_CODE"].ToString())));

            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTranstype(Types(sCode + "C", sCode + "C")));
            Assert.Contains("A transmittal type is named twice, or is already set up for the project.", oBaton.Messages.Select(m => m.ToString()));
        }
    }
}
