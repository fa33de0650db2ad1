using System.Linq;
using Wrench_DataContract.Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>
    /// Job 39. CreateCheckList stops at its rights check for every login (CSecurity.CheckObjectTypeSecurity asks
    /// GetSecurityAccess at object level with no related id, which refuses), so the test is of the read's own refusal.
    /// </summary>
    public class ChecklistTests
    {
        [Fact]
        public void ChecklistDetailsWithoutAChecklistIdAreRefusedWithNoRecordFound()
        {
            string sToken = TestSession.Open(8200);
            DataResponse oRead = new GateWay.CChecklist().GetCheckListDetails(TestSession.Request(sToken, ("CHECKLIST_PROPERTIES", 0L)));
            Assert.Empty(oRead.DataList);
            Assert.Equal((int)ReturnCode.Failure, oRead.ProcessDetails[0].ProcessStatus);
            Assert.Contains("No checklist was found for the request.", oRead.ProcessDetails.SelectMany(d => d.Errors));
        }
    }
}
