using System.Data;
using System.Linq;
using Wrench_Shared;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using SecurityLevel = Wrench_Shared.CEnumerator.SecurityLevel;

namespace PelvaNix.Tests
{
    /// <summary>Job 3, security: ManageSecurity refuses what it cannot store, and says why.</summary>
    public class SecurityTests
    {
        [Fact]
        public void ManageSecurityRefusesNoInputAndALevelItDoesNotManage()
        {
            CBaton oBaton = new CBaton();
            DataSet oNone = null;
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oNone));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            oBaton = new CBaton();
            DataSet oInput = new DataSet();
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Org, ref oInput));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oInput));
        }
    }
}
