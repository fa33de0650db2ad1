using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Xunit;
using Objects = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 5: control settings and the recent-items list, as the host calls them.</summary>
    public class SettingsTests
    {
        private static CBaton SignedIn(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return oBaton;
        }

        private static List<int> RecentProjects(CUtility oUtility)
        {
            DataResponse oList = oUtility.GetRecentList(new DataRequest());
            return oList.DataList["RecentList"].Where(r => (int)Field(r, "OBJECT_TYPE") == (int)Objects.PROJECTS).Select(r => (int)Field(r, "OBJECT_ID")).ToList();
        }

        private static object Field(List<BaseDataType> oRow, string sName)
        {
            return oRow.First(f => string.Equals(f.FieldName, sName, System.StringComparison.OrdinalIgnoreCase)).Value;
        }

        [Fact]
        public void RecentListKeepsTheLatestOpenedObjectsFirst()
        {
            CBaton oBaton = SignedIn(9200);
            CUtility oUtility = new CUtility(ref oBaton);
            foreach (int iProject in new[] { 920001, 920002, 920001 })
            {
                Assert.Equal(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = iProject, OBJECT_TYPE = (int)Objects.PROJECTS, GROUP_TYPE = 1 }));
            }
            List<int> lstRecent = RecentProjects(oUtility);
            Assert.Equal(new[] { 920001, 920002 }, lstRecent.Take(2));
            Assert.Single(lstRecent, 920001);
        }

        [Fact]
        public void RecentListRefusesAnUnknownObjectTypeAndKeepsOnlyTheConfiguredLength()
        {
            CBaton oBaton = SignedIn(9201);
            CUtility oUtility = new CUtility(ref oBaton);
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = 920100, OBJECT_TYPE = -12345, GROUP_TYPE = 1 }));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("object type"));

            for (int iProject = 920101; iProject <= 920107; iProject++)
            {
                Assert.Equal(ReturnCode.Success, oUtility.ManageRecentList(new RecentList { OBJECT_ID = iProject, OBJECT_TYPE = (int)Objects.PROJECTS, GROUP_TYPE = 1 }));
            }
            Assert.Equal(new[] { 920107, 920106, 920105, 920104, 920103 }, RecentProjects(oUtility));
        }
    }
}
