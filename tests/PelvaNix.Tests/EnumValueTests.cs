using System.Data;
using System.Linq;
using Wrench_Shared;
using Xunit;
using Link = Wrench_Shared.CEnumerator.Link;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Values that one caller sets and another reads (issue 12, item 2), each through the job that rests on it.</summary>
    public class EnumValueTests
    {
        /// <summary>Job 7: a link's distribution option is stored as the number the host passes (13: the reference documents).</summary>
        [Fact]
        public void LinkKeepsTheDistributionOptionItWasGiven()
        {
            CUtility oUtility = LinkTests.SignedIn(11000, out CBaton oBaton);
            DataSet oInput = LinkTests.DocumentLinkInput(oUtility, new[] { 1100001 }, 0, 1);
            oInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(1, 13);
            Assert.True(oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));

            DataSet oDetails = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetLinkDetails((int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"], ref oDetails));
            Assert.Equal(13, System.Convert.ToInt32(oDetails.Tables["LINK_DIST_OPTIONS"].Rows.Cast<DataRow>().Single()["DIST_OPTION"]));
        }
    }
}
