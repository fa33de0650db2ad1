using System;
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
    /// <summary>Job 17, projects: created from the DataSet of GetSchemaCreateProject and read back.</summary>
    public class ProjectTests
    {
        internal static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        internal static DataSet NewProjectInput(CProjects oProjects, string sOrderNo)
        {
            DataSet oInput = oProjects.GetSchemaCreateProject();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["ORDER_NO"] = sOrderNo;
            oRow["ORDER_DESCRIPTION"] = "Project " + sOrderNo;
            oRow["START_DATE"] = new DateTime(2026, 1, 5);
            oRow["END_DATE"] = new DateTime(2026, 12, 18);
            oRow["GENO_KEY"] = 1;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            oInput.AcceptChanges();
            return oInput;
        }

        internal static int OrdersNumbered(string sOrderNo)
        {
            CBaton oBaton = new CBaton();
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_NO = {0}", Parameter = new List<string> { sOrderNo } } }, false);
            return oFound.Tables[0].Rows.Count;
        }

        [Fact]
        public void ProjectWithoutOrderNumberIsRefusedAndOnlyKeyColumnsAreDemanded()
        {
            CBaton oBaton = SignedIn(9401);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9401");
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"] = "";

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            List<string> oMessages = oBaton.Messages.Select(m => m.ToString()).ToList();
            Assert.Contains(oMessages, m => m.Contains("ORDER_NO") && m.Contains("INPUT_MAIN"));
            Assert.DoesNotContain(oMessages, m => m.Contains("ORDER_SHORT_DESCRIPTION") || m.Contains("CUSTOMER_NAME"));
            Assert.Equal(0, OrdersNumbered(""));
        }

        [Fact]
        public void ProjectEndingBeforeItStartsIsRefused()
        {
            CBaton oBaton = SignedIn(9402);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9402");
            oInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"] = new DateTime(2025, 12, 1);

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("end date"));
            Assert.Equal(0, OrdersNumbered("PRJ-9402"));
        }
        [Fact]
        public void ProjectWithANumberInUseIsRefused()
        {
            PlanningTests.PutProject(94030, "PRJ-9403");
            CBaton oBaton = SignedIn(9403);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-9403");

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("with this number already exists"));
            Assert.Equal(1, OrdersNumbered("PRJ-9403"));
        }

        /// <summary>
        /// CreateProject checks AddProject on the genealogy node (GENO_KEY) of its input, a genealogy-level right
        /// (SecurityTests grants it); no one has been given it here, so the project is refused and not written.
        /// </summary>
        [Fact]
        public void ProjectCreationIsRefusedByTheProjectRightCheck()
        {
            CBaton oBaton = SignedIn(8050);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oInput = NewProjectInput(oProjects, "PRJ-8050");

            Assert.Equal(ReturnCode.Failure, oProjects.CreateProject(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("You have not been given the right to add on the genealogy level"));
            Assert.Equal(0, OrdersNumbered("PRJ-8050"));
        }
    }
}
